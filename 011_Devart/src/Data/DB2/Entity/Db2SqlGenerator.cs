/*
 * Generates DB2-flavored SQL on top of RelationalSqlGenerator. Typed literal values are rendered
 * as CAST expressions with DB2 type names. Factory overrides plug in the DB2 function translator,
 * literal formatter and naming rules. Two accessors downcast the base storage and formatter to
 * their DB2 types.
 */
using System;
using Microsoft.EntityFrameworkCore.Query.Expressions;
using Microsoft.EntityFrameworkCore.Query.Sql;
using Microsoft.EntityFrameworkCore.Storage;
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity {

  internal class Db2SqlGenerator : RelationalSqlGenerator {

    public Db2SqlGenerator(QuerySqlGeneratorDependencies dependencies, SelectExpression selectExpression, ProviderVersionBase version)
      : base(dependencies, selectExpression, version) {
    }

    /// <summary>
    /// Left empty so no TOP clause is emitted; row limiting comes only from GenerateLimitOffset.
    /// </summary>
    protected override void GenerateTop(SelectExpression selectExpression) {
    }

    protected override void GenerateLimitOffset(SelectExpression selectExpression) {
      base.GenerateLimitOffset(selectExpression);
    }

    /// <summary>
    /// Binary and string values are written without a cast. Every other supported kind becomes
    /// CAST(&lt;value&gt; AS &lt;TYPE&gt;) with the type name upper-cased, so an Int32 value gives
    /// CAST(&lt;value&gt; AS INTEGER).
    /// </summary>
    protected override void AppendNode(IRelationalCommandBuilder commandBuilder, object value, IKindedValue type) {
      string typeName = null;
      switch (type.PrimitiveKind()) {
        case PrimitiveTypeKind.Binary:
          VisitObject(commandBuilder, value);
          return;
        case PrimitiveTypeKind.String:
          VisitObject(commandBuilder, value);
          return;
        case PrimitiveTypeKind.Time:
          typeName = "time";
          break;
        case PrimitiveTypeKind.DateTime:
          typeName = "timestamp";
          break;
        case PrimitiveTypeKind.DateTimeOffset:
          // The exception is thrown before anything is appended, so the builder is left unchanged.
          if (!GetConnectionInfo().SupportsOffset)
            throw new NotSupportedException("DateTimeOffset is not supported by the connected DB2 server.");
          typeName = "timestamp with time zone";
          break;
        case PrimitiveTypeKind.Single:
          typeName = "real";
          break;
        case PrimitiveTypeKind.Double:
          typeName = "float";
          break;
        case PrimitiveTypeKind.Decimal:
          typeName = "decfloat";
          break;
        case PrimitiveTypeKind.Byte:
        case PrimitiveTypeKind.SByte:
        case PrimitiveTypeKind.Int16:
          typeName = "smallint";
          break;
        case PrimitiveTypeKind.Int32:
          typeName = "integer";
          break;
        case PrimitiveTypeKind.Int64:
          typeName = "bigint";
          break;
        // Booleans share SMALLINT with the small integer kinds.
        case PrimitiveTypeKind.Boolean:
          typeName = "smallint";
          break;
        case PrimitiveTypeKind.Guid:
          // The SupportsIdentity flag chooses between two 16-byte forms, BINARY(16) and CHAR(16)
          // FOR BIT DATA.
          if (GetConnectionInfo().SupportsIdentity)
            typeName = "BINARY(16)";
          else
            typeName = "CHAR(16) FOR BIT DATA";
          break;
        // Any kind not listed throws before output is written.
        default:
          throw new NotSupportedException(string.Format("Casting to '{0}' is not supported.", type.PrimitiveKind()));
      }
      commandBuilder.Append("CAST(");
      VisitObject(commandBuilder, value);
      commandBuilder.Append(" AS ");
      commandBuilder.Append(typeName.ToUpperInvariant());
      commandBuilder.Append(")");
    }

    protected override EdmFunctionGenerator CreateCollector() {
      return new Db2FunctionTranslator(this);
    }

    protected override ValueLiteralFormatter CreateColumnMapper() {
      return new Db2LiteralFormatter(GetConnectionInfo());
    }

    protected override NameTransformer CreateMemberMapper() {
      return Db2SqlNaming.Instance;
    }

    public override int GetPrecedence {
      get { return 128; }
    }

    /// <summary>
    /// The cast throws InvalidCastException if the stored object is not a Db2VersionInfo.
    /// </summary>
    internal Db2VersionInfo GetConnectionInfo() {
      return (Db2VersionInfo)GetStorage;
    }

    /// <summary>
    /// The cast throws InvalidCastException if the base formatter is not a Db2LiteralFormatter.
    /// </summary>
    internal Db2LiteralFormatter GetSqlDialect() {
      return (Db2LiteralFormatter)ExpressionHelper;
    }
  }
}
