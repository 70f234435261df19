/*
 * Specializes parameter binding for DB2. During binding, the resolvers here widen Byte and SByte
 * to Int16 and leave Guid unset. ApplyParameterValue then records the primitive kind and type code
 * on the DB2EntityParameter and picks a DB2Type. Before execution, ConvertToProviderValues
 * rewrites values by type code: Guids become 16 bytes, booleans become 1/0 or "Y"/"N", and small
 * integers are widened. After execution, ConvertFromProviderValues reverses these for output
 * parameters. The shared Instance holds one parameter list and one name counter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Devart.Common.Entity;
using Devart.Data.DB2;

namespace Devart.Data.DB2.Entity {
  internal class DB2ParameterBinder : ParameterBinderBase {

    public DB2ParameterBinder() : base() {
    }

    protected override global::Devart.Common.DbParameterBase CreateParameter() {
      return new DB2EntityParameter();
    }

    /// <summary>
    /// Unlike the base, parameter.DbType is not set here; ApplyParameterValue binds the Guid as
    /// Binary instead.
    /// </summary>
    protected override System.Data.DbType ResolveGuidDbType(global::Devart.Common.DbParameterBase parameter, IKindedValue metadataType) {
      return DbType.Guid;
    }

    /// <summary>
    /// The parameter gets Int16, but Byte is returned so ApplyParameterValue can still see the
    /// original kind and choose SmallInt.
    /// </summary>
    protected override System.Data.DbType ResolveByteDbType(global::Devart.Common.DbParameterBase parameter, IKindedValue metadataType) {
      ((System.Data.Common.DbParameter)parameter).DbType = DbType.Int16;
      return DbType.Byte;
    }

    protected override System.Data.DbType ResolveSByteDbType(global::Devart.Common.DbParameterBase parameter, IKindedValue metadataType) {
      ((System.Data.Common.DbParameter)parameter).DbType = DbType.Int16;
      return DbType.SByte;
    }

    protected override void ApplyParameterValue(global::Devart.Common.DbParameterBase parameterBase, object correctedvalue, DbType dbType, IKindedValue dataType) {
      // The type code comes from the metadata's Ordinal, and the parameter must be a
      // DB2EntityParameter or the cast throws.
      var db2EntityDbType = (Db2TypeCode)dataType.Ordinal();
      var parameter = (DB2EntityParameter)parameterBase;
      parameter.PrimitiveTypeKind = dataType.PrimitiveKind();
      parameter.DB2EntityDbType = db2EntityDbType;
      // These early returns skip the final DbType assignment, keeping whatever DbType the
      // resolvers set.
      if (dbType == DbType.Byte || dbType == DbType.SByte) {
        parameter.DB2Type = Data.DB2.DB2Type.SmallInt;
        return;
      }
      // A Guid is 16 bytes, hence the fixed size of 0x10.
      if (dbType == DbType.Guid) {
        parameter.DB2Type = Data.DB2.DB2Type.Binary;
        parameter.Size = 0x10;
        return;
      }
      // A Char type code binds a DateTime as Date; every other code binds it as Timestamp.
      if (dbType == DbType.DateTime) {
        switch (db2EntityDbType) {
          case Db2TypeCode.Char:
            parameter.DB2Type = Data.DB2.DB2Type.Date;
            break;
          default:
            parameter.DB2Type = Data.DB2.DB2Type.Timestamp;
            break;
        }
        return;
      } else if (dbType == DbType.Boolean) {
        if ((db2EntityDbType == Db2TypeCode.Smallint) || (db2EntityDbType == Db2TypeCode.Integer)) {
          parameter.DB2EntityDbType = Db2TypeCode.YesNoChar;
        } else if (db2EntityDbType == Db2TypeCode.Boolean) {
          parameter.DB2EntityDbType = Db2TypeCode.Boolean;
        }
        return;
      } else if (dbType == DbType.String) {
        if (db2EntityDbType == Db2TypeCode.Blob) {
          parameter.DB2Type = Data.DB2.DB2Type.Clob;
        } else if (db2EntityDbType == Db2TypeCode.VarBinary) {
          parameter.DB2Type = Data.DB2.DB2Type.DbClob;
        }
      }

      ((System.Data.Common.DbParameter)parameter).DbType = dbType;
    }

    /// <summary>
    /// Returns the first listed parameter with the same DB2Type, direction, size and value; the
    /// static Equals tolerates null values. Every list entry must be a DB2EntityParameter for the
    /// foreach cast.
    /// </summary>
    protected override global::Devart.Common.DbParameterBase FindMatchingParameter(System.Collections.Generic.List<global::Devart.Common.DbParameterBase> parameters, global::Devart.Common.DbParameterBase parameter) {
      var db2Parameter = (DB2EntityParameter)parameter;
      foreach (DB2EntityParameter p in parameters) {
        if (p.DB2Type == db2Parameter.DB2Type &&
          p.Direction == db2Parameter.Direction &&
          p.Size == db2Parameter.Size &&
          Equals(p.Value, db2Parameter.Value)
          )
          return p;
      }
      return null;
    }

    /// <summary>
    /// Parameters that are not DB2EntityParameter are skipped; the rest are rewritten in place
    /// according to their type code.
    /// </summary>
    public override void ConvertToProviderValues(IEnumerable<System.Data.Common.DbParameter> parameters, ProviderVersionBase metadata) {
     foreach (var p in parameters) {
       var parameter = p as DB2EntityParameter;
       if (parameter != null) {
         var db2EntityDbType = parameter.DB2EntityDbType;
         switch (db2EntityDbType) {
           // A Guid value becomes its 16-byte array form and is sent as Binary.
           case Db2TypeCode.DbClobMax:
             if (parameter.Value != null && parameter.Value is Guid)
               parameter.Value = ((Guid)parameter.Value).ToByteArray();
             parameter.DB2Type = Data.DB2.DB2Type.Binary;
             break;
           case Db2TypeCode.YesNoChar:
             // The bool is sent as a number, true as 1 and false as 0.
             if (parameter.Value != null && parameter.Value is bool)
               parameter.Value = (bool)parameter.Value ? 1 : 0;
             parameter.DB2Type = Data.DB2.DB2Type.SmallInt;
             break;
           case Db2TypeCode.Boolean:
             if (parameter.Value != null && parameter.Value is bool)
               parameter.Value = (bool)parameter.Value ? "Y" : "N";
             parameter.DB2Type = Data.DB2.DB2Type.Char;
             break;
           // Byte and SByte values bound against an integer column are widened to Int16 to match
           // their SMALLINT binding; a null or DBNull value stays NULL.
           case Db2TypeCode.Integer:
             if ((parameter.PrimitiveTypeKind == PrimitiveTypeKind.Byte || parameter.PrimitiveTypeKind == PrimitiveTypeKind.SByte) && parameter.Value != null && !(parameter.Value is DBNull)) {
               parameter.Value = Convert.ToInt16(parameter.Value);
             }
             break;
         }
       }
      }
    }

    /// <summary>
    /// Only Output and InputOutput parameters with a non-null value are converted back.
    /// </summary>
    public override void ConvertFromProviderValues(IEnumerable<System.Data.Common.DbParameter> parameters, ProviderVersionBase metadata) {
      foreach (var p in parameters) {
        var parameter = p as DB2EntityParameter;
        if (parameter != null && parameter.Value != null && !(parameter.Value is DBNull) 
          && (parameter.Direction == ParameterDirection.InputOutput || parameter.Direction == ParameterDirection.Output)) {
          var db2EntityDbType = parameter.DB2EntityDbType;
          switch (db2EntityDbType) {
            case Db2TypeCode.DbClobMax:
              if (parameter.DB2Type == Data.DB2.DB2Type.Binary && parameter.Value is byte[]) {
                var bytes = parameter.Value as byte[];
                // A byte array of the wrong length is left as it is rather than passed to the Guid
                // constructor, which would throw.
                if (bytes.Length != 16)
                  continue;
                parameter.Value = new Guid(bytes);
              }
              break;
            case Db2TypeCode.YesNoChar:
              // Only a boxed int is turned back into a bool; nonzero means true.
              if (parameter.Value is int) {
                var boolValue = (int)parameter.Value;
                parameter.Value = boolValue != 0;
              }
              break;
            case Db2TypeCode.Boolean:
              if (parameter.Value is string) {
                var str = (string)parameter.Value;
                // Only "Y" gives true; any other string gives false.
                parameter.Value = str == "Y";
              }
              break;
            default:
              // Narrows widened values back; Convert throws OverflowException when the value is
              // out of range, e.g. 300 for Byte.
              switch (parameter.PrimitiveTypeKind) {
                case PrimitiveTypeKind.Byte:
                  parameter.Value = Convert.ToByte(parameter.Value);
                  break;
                case PrimitiveTypeKind.SByte:
                  parameter.Value = Convert.ToSByte(parameter.Value);
                  break;
              }
              break;
          }
        }
      }
    }

    /// <summary>
    /// Adds the parameter to this binder's list without checking whether the name is already in
    /// use.
    /// </summary>
    public DB2EntityParameter AddDb2Parameter(DB2Type type, ParameterDirection direction, string name) {
      var parameter = new DB2EntityParameter {
        ParameterName = name,
        DB2Type = type,
        Direction = direction
      };
      GetParameterList().Add(parameter);
      return parameter;
    }

    public override string GetParameterPrefix() {
      return "@";
    }

    /// <summary>
    /// A single shared binder, so its parameter list and name counter are shared by every caller
    /// that uses Instance.
    /// </summary>
    internal static DB2ParameterBinder Instance = new DB2ParameterBinder();
  }
}
