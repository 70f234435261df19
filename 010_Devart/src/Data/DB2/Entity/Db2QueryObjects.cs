/*
 * DB2 pieces of the query and DML pipeline: the DB2 SELECT statement, the store type names that
 * CASTs use (Db2EntityTypeMappings), the parameter types of the model's primitive kinds, the state
 * of a DML statement with its literal formatter (ReturningContext).
 */
using System;
using System.Data;
using System.Text;
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity
{
  /// <summary>
  /// A DB2 SELECT: row limits as OFFSET n ROWS / FETCH FIRST n ROWS ONLY.
  /// </summary>
  internal class Db2SelectStatement : SelectStatement
  {
    private readonly Db2SqlGenerator generator;

    public Db2SelectStatement(Db2SqlGenerator generator)
    {
      this.generator = generator;
    }
  }

  /// <summary>
  /// DB2 parameter types of the model's primitive kinds.
  /// </summary>
  internal class DB2PrimitiveTypeProvider : PrimitiveTypeProvider
  {
    internal static readonly DB2PrimitiveTypeProvider Instance = new DB2PrimitiveTypeProvider();

    public override DbType GetDbType(PrimitiveTypeKind kind)
    {
      switch (kind)
      {
        case PrimitiveTypeKind.Binary: return DbType.Binary;
        case PrimitiveTypeKind.Boolean: return DbType.Int16;
        case PrimitiveTypeKind.Byte:
        case PrimitiveTypeKind.SByte:
        case PrimitiveTypeKind.Int16: return DbType.Int16;
        case PrimitiveTypeKind.Int32: return DbType.Int32;
        case PrimitiveTypeKind.Int64: return DbType.Int64;
        case PrimitiveTypeKind.DateTime: return DbType.DateTime;
        case PrimitiveTypeKind.Time: return DbType.Time;
        case PrimitiveTypeKind.DateTimeOffset: return DbType.DateTimeOffset;
        case PrimitiveTypeKind.Decimal: return DbType.Decimal;
        case PrimitiveTypeKind.Double: return DbType.Double;
        case PrimitiveTypeKind.Single: return DbType.Single;
        case PrimitiveTypeKind.Guid: return DbType.Binary;
        default: return DbType.String;
      }
    }
  }

  /// <summary>
  /// State of a DB2 DML statement; literals of the native mode are written by the DB2 formatter.
  /// </summary>
  internal class ReturningContext : DmlStatementContext
  {
    private readonly Db2LiteralFormatter formatter;

    public ReturningContext(StringBuilder sql, ModificationCommandTree tree, bool batched, Db2VersionInfo version)
      : base(sql, tree, batched)
    {
      formatter = new Db2LiteralFormatter(version);
    }

    public override string FormatLiteral(ArgumentExpression value)
    {
      if (value.Value == null || value.Value == DBNull.Value)
        return "NULL";
      return formatter.FormatLiteral(value);
    }
  }

}

namespace Devart.Data.DB2
{
  using global::Devart.Common.Entity;
  using global::Devart.Data.DB2.Entity;

  /// <summary>
  /// DB2 store type names of the model's types, as written in CAST.
  /// </summary>
  internal class Db2EntityTypeMappings : TypeMappingBase
  {
    internal static readonly Db2EntityTypeMappings Default = new Db2EntityTypeMappings();

    public override string GetStoreTypeName(ColumnInfo type)
    {
      TypedExpression typed = type as TypedExpression;
      int length = typed != null && typed.ValueLength > 0 ? typed.ValueLength : 0;
      switch ((DB2EntityDbType)type.DatabaseSpecificType)
      {
        case DB2EntityDbType.Char: return "CHAR(" + (length > 0 ? length : 1) + ")";
        case DB2EntityDbType.Graphic: return "GRAPHIC(" + (length > 0 ? length : 1) + ")";
        case DB2EntityDbType.VarGraphic: return "VARGRAPHIC(" + (length > 0 ? length : 16336) + ")";
        case DB2EntityDbType.Clob: return "CLOB";
        case DB2EntityDbType.DbClob: return "DBCLOB";
        case DB2EntityDbType.Blob: return "BLOB";
        case DB2EntityDbType.Date: return "DATE";
        case DB2EntityDbType.DecFloat: return "DECFLOAT";
        case DB2EntityDbType.Xml: return "XML";
      }
      switch (type.PrimitiveTypeKind)
      {
        case PrimitiveTypeKind.String: return "VARCHAR(" + (length > 0 ? length : 32672) + ")";
        case PrimitiveTypeKind.Binary: return "VARCHAR(" + (length > 0 ? length : 32672) + ") FOR BIT DATA";
        case PrimitiveTypeKind.Boolean:
        case PrimitiveTypeKind.Byte:
        case PrimitiveTypeKind.SByte:
        case PrimitiveTypeKind.Int16: return "SMALLINT";
        case PrimitiveTypeKind.Int32: return "INTEGER";
        case PrimitiveTypeKind.Int64: return "BIGINT";
        case PrimitiveTypeKind.Single: return "REAL";
        case PrimitiveTypeKind.Double: return "DOUBLE";
        case PrimitiveTypeKind.Decimal:
          if (typed != null && typed.Precision > 0)
            return "DECIMAL(" + typed.Precision + "," + typed.Scale + ")";
          return "DECIMAL(31,8)";
        case PrimitiveTypeKind.DateTime: return "TIMESTAMP";
        case PrimitiveTypeKind.Time: return "TIME";
        case PrimitiveTypeKind.DateTimeOffset: return "TIMESTAMP WITH TIME ZONE";
        case PrimitiveTypeKind.Guid: return "CHAR(16) FOR BIT DATA";
        default: return null;
      }
    }
  }
}
