/*
 * Maps entity parameter types onto DB2 parameters and converts their values on the way in and out.
 * ConfigureParameter picks a DB2Type from the DbType and the facet's DB2EntityDbType and records
 * that entity type on the parameter. PrepareParameterValues then rewrites Guid, boolean and small
 * integer values into the forms it assigns before execution. RestoreParameterValues turns output
 * values back into Guid, bool, byte or sbyte afterwards. Both value passes read the
 * DB2EntityDbType and PrimitiveTypeKind stored earlier, so configuration must come first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Devart.Common;
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity
{
  internal class Db2ParameterTypeMapper : CommandBuilder
  {
    protected override DbParameterBase CreateParameter()
    {
      return new Db2Parameter();
    }

    protected override DbType GetGuidDbType(DbParameterBase parameter, ColumnInfo facets)
    {
      return DbType.Guid;
    }

    protected override DbType GetByteDbType(DbParameterBase parameter, ColumnInfo facets)
    {
      // The parameter itself is set to Int16, while Byte is returned to the caller.
      parameter.DbType = DbType.Int16;
      return DbType.Byte;
    }

    protected override DbType GetSByteDbType(DbParameterBase parameter, ColumnInfo facets)
    {
      parameter.DbType = DbType.Int16;
      return DbType.SByte;
    }

    protected override void ConfigureParameter(DbParameterBase parameter, object edmValue, DbType dbType, ColumnInfo facets)
    {
      // DatabaseSpecificType is read as a DB2EntityDbType and stored on the parameter together
      // with the primitive kind, for the later prepare and restore passes.
      DB2EntityDbType entityDbType = (DB2EntityDbType)facets.DatabaseSpecificType;

      Db2Parameter dBParameter = (Db2Parameter)parameter;
      dBParameter.PrimitiveTypeKind = facets.PrimitiveTypeKind;
      dBParameter.DB2EntityDbType = entityDbType;

      // Byte, SByte, Guid, DateTime and Boolean each return early, so only String and the
      // remaining types reach the DbType assignment at the end.
      if (dbType == DbType.Byte ||
        dbType == DbType.SByte)
      {
        dBParameter.DB2Type = DB2Type.SmallInt;
        return;
      }

      if (dbType == DbType.Guid)
      {
        dBParameter.DB2Type = DB2Type.Binary;
        // Guids are sent as 16 bytes of binary.
        dBParameter.Size = 16;
        return;
      }

      if (dbType == DbType.DateTime)
      {
        // Only a Date store type maps to DB2 Date; any other DateTime column is sent as Timestamp.
        switch (entityDbType)
        {
          case DB2EntityDbType.Date:
            dBParameter.DB2Type = DB2Type.Date;
            break;
          default:
            dBParameter.DB2Type = DB2Type.Timestamp;
            break;
        }
        return;
      }

      if (dbType == DbType.Boolean)
      {
        // The Default and SmallInt store types are normalised to SmallintAsBoolean;
        // PrepareParameterValues later sets the DB2 type from it.
        switch (entityDbType)
        {
          case DB2EntityDbType.Default:
          case DB2EntityDbType.SmallintAsBoolean:
          case DB2EntityDbType.SmallInt:
            dBParameter.DB2EntityDbType = DB2EntityDbType.SmallintAsBoolean;
            break;
          case DB2EntityDbType.YesNoCharAsBoolean:
            dBParameter.DB2EntityDbType = DB2EntityDbType.YesNoCharAsBoolean;
            break;
        }
        return;
      }

      if (dbType == DbType.String)
      {
        // Clob and DbClob store types get their own DB2Type; other strings only receive
        // DbType.String below.
        switch (entityDbType)
        {
          case DB2EntityDbType.Clob:
            dBParameter.DB2Type = DB2Type.Clob;
            break;
          case DB2EntityDbType.DbClob:
            dBParameter.DB2Type = DB2Type.DbClob;
            break;
          default:
            break;
        }
      }

      parameter.DbType = dbType;
      return;
    }

    protected override DbParameterBase FindMatchingParameter(List<DbParameterBase> parametersSoFar, DbParameterBase parameter)
    {
      var param = (Db2Parameter)parameter;
      foreach (Db2Parameter pmt in parametersSoFar)
      {
        // Returns the first earlier parameter with the same DB2Type, Direction, Size and value,
        // compared with object.Equals, or null when none matches.
        if (pmt.DB2Type == param.DB2Type &&
          pmt.Direction == param.Direction &&
          pmt.Size == param.Size &&
          object.Equals(pmt.Value, param.Value))
          return pmt;
      }
      return null;
    }

    public override List<DbParameterBase> CreateParameters(JoinedSetExpression expression)
    {
      List<DbParameterBase> ret = new List<DbParameterBase>();

      foreach (ParameterReferenceExpression pr in expression.ProjectedColumns())
      {
        Db2Parameter parameter = (Db2Parameter)CreateParameter();

        parameter.PrimitiveTypeKind = pr.GetTypeKind();
        parameter.ParameterName = pr.ParameterName;

        pr.GetTypeUsage();

        // Facets are applied before Direction is set from the expression's Mode.
        ApplyFacets(parameter, pr);

        parameter.Direction = GetParameterDirection(pr.Mode);

        ret.Add(parameter);
      }

      return ret;
    }

    public override void PrepareParameterValues(IEnumerable<System.Data.Common.DbParameter> parameters, VersionInfo versionInfo)
    {
      foreach (System.Data.Common.DbParameter pmt in parameters)
      {
        Db2Parameter dbParameter = pmt as Db2Parameter;
        if (dbParameter != null)
        {
          switch (dbParameter.DB2EntityDbType)
          {
            case DB2EntityDbType.Guid:
              // A Guid value becomes its 16-byte array, and the type is set to Binary even when
              // the value is null or not a Guid.
              if (dbParameter.Value != null && dbParameter.Value is Guid)
                dbParameter.Value = ((Guid)dbParameter.Value).ToByteArray();
              dbParameter.DB2Type = DB2Type.Binary;
              break;
            case DB2EntityDbType.SmallintAsBoolean:
              // Bool values become 1 or 0 for a SMALLINT; YesNoCharAsBoolean below uses Y or N in
              // a CHAR.
              if (dbParameter.Value != null && dbParameter.Value is bool)
                dbParameter.Value = ((bool)dbParameter.Value) ? 1 : 0;
              dbParameter.DB2Type = DB2Type.SmallInt;
              break;
            case DB2EntityDbType.YesNoCharAsBoolean:
              if (dbParameter.Value != null && dbParameter.Value is bool)
                dbParameter.Value = ((bool)dbParameter.Value) ? "Y" : "N";
              dbParameter.DB2Type = DB2Type.Char;
              break;
            case DB2EntityDbType.SmallInt:
              {
                // Byte and SByte values are widened with Convert.ToInt16, so a byte 200 becomes
                // the short 200.
                switch (dbParameter.PrimitiveTypeKind)
                {
                  case PrimitiveTypeKind.Byte:
                  case PrimitiveTypeKind.SByte:
                    // A null or DBNull value is left as it is, so it is stored as NULL.
                    if (dbParameter.Value != null && !(dbParameter.Value is DBNull))
                      dbParameter.Value = Convert.ToInt16(dbParameter.Value);
                    break;
                }
              }
              break;
            default:
              break;
          }
        }
      }
    }

    public override void RestoreParameterValues(IEnumerable<System.Data.Common.DbParameter> parameters, VersionInfo versionInfo)
    {
      foreach (System.Data.Common.DbParameter pmt in parameters)
      {
        Db2Parameter dbParameter = pmt as Db2Parameter;
        // Only InputOutput and Output parameters holding a real value are converted back; input
        // parameters keep the forms set by PrepareParameterValues.
        if (dbParameter != null
          && dbParameter.Value != null
          && !(dbParameter.Value is DBNull)
          && ((dbParameter.Direction == System.Data.ParameterDirection.InputOutput) ||
              (dbParameter.Direction == System.Data.ParameterDirection.Output)
           )
          )
          switch (dbParameter.DB2EntityDbType)
          {
            case DB2EntityDbType.Guid:
              {
                // Each failed check continues with the next parameter and leaves this value
                // unchanged; only a 16-byte binary array is turned back into a Guid.
                if (dbParameter.DB2Type != DB2Type.Binary)
                  continue;
                if (!(dbParameter.Value is byte[]))
                  continue;
                byte[] buffer = dbParameter.Value as byte[];
                if (buffer.Length != 16)
                  continue;
                dbParameter.Value = new Guid(buffer);
                break;
              }
            case DB2EntityDbType.SmallintAsBoolean:
              {
                // Only an Int32 is read back: non-zero gives true, 0 gives false.
                if (!(dbParameter.Value is Int32))
                  continue;

                var val = (Int32)dbParameter.Value;
                dbParameter.Value = val != 0;
                break;
              }
            case DB2EntityDbType.YesNoCharAsBoolean:
              {
                if (!(dbParameter.Value is string))
                  continue;

                var val = (string)dbParameter.Value;
                // Only exactly Y gives true; N or any other string gives false.
                dbParameter.Value = val == "Y";
                break;
              }
            default:
              {
                switch (dbParameter.PrimitiveTypeKind)
                {
                  // Other entity types convert Byte or SByte kinds back with Convert, which throws
                  // OverflowException for an out-of-range value such as 300 for a byte.
                  case PrimitiveTypeKind.Byte:
                    dbParameter.Value = Convert.ToByte(dbParameter.Value);
                    break;
                  case PrimitiveTypeKind.SByte:
                    dbParameter.Value = Convert.ToSByte(dbParameter.Value);
                    break;
                }
              }
              break;
          }
      }
    }

    /// <summary>
    /// One shared instance, created when the type is initialised.
    /// </summary>
    internal static Db2ParameterTypeMapper Instance = new Db2ParameterTypeMapper();

    /// <summary>
    /// Creates a parameter with the given name, DB2Type and direction, appends it to Parameters and
    /// returns it so the caller can set its value.
    /// </summary>
    public Db2Parameter AddParameter(DB2Type dbType, System.Data.ParameterDirection direction, string name)
    {
      Db2Parameter par = new Db2Parameter();

      par.ParameterName = name;
      par.DB2Type = dbType;
      par.Direction = direction;

      Parameters.Add(par);
      return par;
    }

    public override string ParameterPrefix
    {
      get
      {
        return "@";
      }
    }
  }
}
