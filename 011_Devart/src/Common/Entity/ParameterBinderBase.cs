/*
 * Maps entity primitive kinds onto ADO.NET DbType values for provider parameters, keeps a
 * per-binder list of parameters with unique generated names, and prepares spatial parameter
 * values. SetParameterDbType first calls DetermineDbType, which forces the direction to Input and
 * picks a DbType. For Byte, SByte, Guid and DateTimeOffset it delegates to virtual resolvers. The
 * chosen type then goes to ApplyParameterValue, which providers override to set their own type
 * details. The spatial helpers either convert a value through EntitySpatialServices.Default or,
 * for a null value, store a sentinel code through IKindedValue.DatabaseSpecificType2.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using Devart.Common;

namespace Devart.Common.Entity {

  internal abstract class ParameterBinderBase {

    /// <summary>
    /// A parameter named like "p3_srid" takes its value from the SRID of the parameter named "p3";
    /// see SetDependentSpatialSrid.
    /// </summary>
    internal const string SridSuffix = "_srid";
    /// <summary>
    /// Stored through DatabaseSpecificType2 when a geometry value is null, so the parameter still
    /// records a type code.
    /// </summary>
    internal const int NullGeometrySrid = 8001;
    /// <summary>
    /// The geography counterpart of NullGeometrySrid, used by PrepareGeographyParameter.
    /// </summary>
    internal const int NullGeographySrid = 8002;
    /// <summary>
    /// Counter behind generated names; each attempt in GenerateParameterName advances it, so a
    /// number is never offered twice by the same binder.
    /// </summary>
    protected int parameterIndex;

    protected abstract DbParameterBase FindMatchingParameter(List<DbParameterBase> parameters, DbParameterBase parameter);
    protected abstract DbParameterBase CreateParameter();
    public abstract void ConvertToProviderValues(IEnumerable<System.Data.Common.DbParameter> parameters, ProviderVersionBase metadata);
    public abstract void ConvertFromProviderValues(IEnumerable<System.Data.Common.DbParameter> parameters, ProviderVersionBase metadata);

    #region Parameters Access API

    public ParameterBinderBase() {
      parameters = new List<DbParameterBase>();
    }

    public List<DbParameterBase> GetParameterList() {
      return parameters;
    }
    List<DbParameterBase> parameters;

    /// <summary>
    /// Base prefix is ":"; the DB2 binder returns "@".
    /// </summary>
    public virtual string GetParameterPrefix() {
      return ":";
    }

    /// <summary>
    /// Tries "p" plus the counter until no listed parameter has that name. For example, with the
    /// counter at 0 and "p0" already listed, it returns "p1" and leaves the counter at 2. The
    /// invariant culture keeps the digits unlocalized.
    /// </summary>
    protected virtual string GenerateParameterName() {
      string parameterName;
      do {
        parameterName = "p" + parameterIndex.ToString(CultureInfo.InvariantCulture);
        parameterIndex++;
      }
      while (GetParameterList().Any(p => p.ParameterName == parameterName));
      return parameterName;
    }

    internal void SetParameterDbType(DbParameterBase parameter, IKindedValue dataType) {
      // DetermineDbType must run first because it also sets Direction and usually
      // parameter.DbType, which ApplyParameterValue may then refine.
      DbType dbType = DetermineDbType(parameter, dataType);
      ApplyParameterValue(parameter, parameter.Value, dbType, dataType);
    }

    /// <summary>
    /// Base behaviour sends a Guid as its string text with an AnsiString type; every other kind
    /// just gets the chosen DbType.
    /// </summary>
    protected virtual void ApplyParameterValue(DbParameterBase parameter, object correctedvalue, DbType dbType, IKindedValue dataType) {
      if (dbType == DbType.Guid) {
        if (correctedvalue != null && correctedvalue is Guid)
          parameter.Value = ((Guid)correctedvalue).ToString();
        parameter.DbType = DbType.AnsiString;
      } else {
        parameter.DbType = dbType;
      }
    }

    protected DbType DetermineDbType(DbParameterBase parameter, IKindedValue dataType) {
      if (parameter == null)
        throw new ArgumentNullException("parameter");
      if (dataType == null)
        throw new ArgumentNullException("typeUsage");

      parameter.Direction = ParameterDirection.Input;
      // DateTime2 marks "no case matched", because no case here assigns it; any kind not listed
      // reaches the throw below.
      var dbType = DbType.DateTime2;
      switch (dataType.PrimitiveKind()) {
        case PrimitiveTypeKind.String:
          dbType = DbType.String;
          parameter.DbType = dbType;
          break;
        case PrimitiveTypeKind.Int32:
          dbType = DbType.Int32;
          parameter.DbType = dbType;
          break;
        case PrimitiveTypeKind.Int64:
          dbType = DbType.Int64;
          parameter.DbType = dbType;
          break;
        case PrimitiveTypeKind.Double:
          dbType = DbType.Double;
          parameter.DbType = dbType;
          break;
        case PrimitiveTypeKind.Decimal:
          dbType = DbType.Decimal;
          parameter.DbType = dbType;
          break;
        case PrimitiveTypeKind.DateTime:
          dbType = DbType.DateTime;
          parameter.DbType = dbType;
          break;
        case PrimitiveTypeKind.Int16:
          dbType = DbType.Int16;
          parameter.DbType = dbType;
          break;
        // Byte, SByte, Guid and DateTimeOffset go through virtual resolvers. An override may set
        // parameter.DbType to one type and return another, as the DB2 binder does for bytes.
        case PrimitiveTypeKind.Byte:
          dbType = ResolveByteDbType(parameter, dataType);
          break;
        case PrimitiveTypeKind.SByte:
          dbType = ResolveSByteDbType(parameter, dataType);
          break;
        case PrimitiveTypeKind.Single:
          dbType = DbType.Single;
          parameter.DbType = dbType;
          break;
        case PrimitiveTypeKind.Time:
          dbType = DbType.Time;
          parameter.DbType = dbType;
          break;
        case PrimitiveTypeKind.Binary:
          dbType = DbType.Binary;
          parameter.DbType = dbType;
          break;
        case PrimitiveTypeKind.Boolean:
          dbType = DbType.Boolean;
          parameter.DbType = dbType;
          break;
        case PrimitiveTypeKind.Guid:
          dbType = ResolveGuidDbType(parameter, dataType);
          break;
        case PrimitiveTypeKind.DateTimeOffset:
          dbType = ResolveDateTimeOffsetDbType(parameter, dataType);
          break;
      }
      if (dbType == DbType.DateTime2) {
        throw ExceptionFactory.ExprNotSupportedUnknownEnum(dataType);
      }
      return dbType;
    }
    protected virtual DbType ResolveGuidDbType(DbParameterBase parameter, IKindedValue dataType) {
      parameter.DbType = DbType.Guid;
      return parameter.DbType;
    }

    /// <summary>
    /// Allows the provider-specific implementation to determine the correct DbType for a byte and can also perform other byte related parameter configuration.
    /// </summary>
    /// <param name="parameter">The prepared parameter.</param>
    protected virtual DbType ResolveByteDbType(DbParameterBase parameter, IKindedValue dataType) {
      parameter.DbType = DbType.Byte;
      return parameter.DbType;
    }

    /// <summary>
    /// Allows the provider-specific implementation to determine the correct DbType for a sbyte and can also perform other sbyte related parameter configuration.
    /// </summary>
    /// <param name="parameter">The prepared parameter.</param>
    protected virtual DbType ResolveSByteDbType(DbParameterBase parameter, IKindedValue dataType) {
      parameter.DbType = DbType.SByte;
      return parameter.DbType;
    }

    /// <summary>
    /// Allows the provider-specific implementation to determine the correct DbType for a datetimeoffset and can also perform other datetimeoffset related parameter configuration.
    /// </summary>
    /// <param name="parameter">The prepared parameter.</param>
    protected virtual DbType ResolveDateTimeOffsetDbType(DbParameterBase parameter, IKindedValue dataType) {
      parameter.DbType = DbType.DateTimeOffset;
      return parameter.DbType;
    }

    /// <summary>
    /// The parameter must implement IKindedValue for the null branch cast to succeed. Only a null
    /// identity value takes the sentinel path here; the geography variant also treats DBNull that
    /// way.
    /// </summary>
    protected static void PrepareSpatialParameter(System.Data.Common.DbParameter dbParameter) {
      var value = SpatialValueHelpers.IdentityValue(dbParameter.Value);
      if (value == null) {
        ((IKindedValue)dbParameter).DatabaseSpecificType2(NullGeometrySrid);
      } else {
        dbParameter.Value = EntitySpatialServices.Default.ConvertToDbValue(value);
        dbParameter.DbType = EntitySpatialServices.Default.DbType;
      }
    }

    protected static void PrepareGeographyParameter(System.Data.Common.DbParameter dbParameter) {
      var value = SpatialValueHelpers.IdentityValue(dbParameter.Value);
      if (value == null || value == DBNull.Value) {
        ((IKindedValue)dbParameter).DatabaseSpecificType2(NullGeographySrid);
      } else {
        ConvertSpatialParameterValue(dbParameter);
      }
    }

    /// <summary>
    /// Replaces the value with the spatial service's database form and sets its DbType, without any
    /// null check of its own.
    /// </summary>
    internal static void ConvertSpatialParameterValue(System.Data.Common.DbParameter dbParameter) {
      var value = SpatialValueHelpers.IdentityValue(dbParameter.Value);
      dbParameter.Value = EntitySpatialServices.Default.ConvertToDbValue(value);
      dbParameter.DbType = EntitySpatialServices.Default.DbType;
    }

    /// <summary>
    /// Finds the first parameter whose name equals this one minus the "_srid" suffix, e.g.
    /// "p3_srid" looks up "p3". It throws if the suffix or the source is missing. An SRID of 0 or
    /// -1 leaves this parameter's value unchanged.
    /// </summary>
    internal static void SetDependentSpatialSrid(System.Data.Common.DbParameter dbParameter, IEnumerable<System.Data.Common.DbParameter> parameters) {
      if (!dbParameter.ParameterName.EndsWith(SridSuffix)) {
        throw new InvalidOperationException(string.Format("Invalid DependentSpatialSrid parameter name '{0}'.", dbParameter.ParameterName));
      }
      var sourceParameter = dbParameter.ParameterName.Remove(dbParameter.ParameterName.Length - SridSuffix.Length);
      System.Data.Common.DbParameter propertyParameter = null;
      foreach (System.Data.Common.DbParameter p in parameters) {
        if (p.ParameterName != sourceParameter) {
          continue;
        }
        propertyParameter = p;
        break;
      }
      if (propertyParameter == null) {
        throw new InvalidOperationException(string.Format("Invalid source in DependentSpatialSrid parameter '{0}'.", dbParameter.ParameterName));
      }
      var srid = SpatialValueHelpers.GetSpatialReferenceId(propertyParameter.Value);
      if (srid != 0 && srid != -1)
        dbParameter.Value = srid;
    }

    #endregion
  }
}
