namespace Devart.Common.Entity
{
  internal class CommandTreeExpression { }
  internal abstract class ModificationCommandTree : CommandTree { }
  internal class DbModificationCommand : ModificationCommandTree { public override DbCommandTreeKind Kind { get { return DbCommandTreeKind.Delete; } } }
  internal class UpdateCommand : DbModificationCommand { }
  internal class InsertCommand : ModificationCommandTree { public override DbCommandTreeKind Kind { get { return DbCommandTreeKind.Insert; } } }
  internal abstract class ModificationClause { }
  internal abstract class i : ModificationClause { }
  internal class LiteralValue { }
  internal class SqlFragment { }
  internal class ScriptContext { }
  internal abstract class ExpressionContext { }
  internal class SqlBuilder : IStatementWriter { public void WriteStatement(ScriptContext c, ExpressionContext e) {} }
  internal class SelectStatement : IStatementWriter { public void WriteStatement(ScriptContext c, ExpressionContext e) {} }
  internal class Symbol { }
  internal abstract class FunctionTranslatorBase { }
  internal delegate IStatementWriter FunctionTranslator(ExpressionContext context, FunctionExpression function);
  internal delegate IStatementWriter AggregateTranslator(ExpressionContext context, AggregateCall aggregate);
  internal abstract class TypeMappingBase { }
  internal abstract class CommandBuilder { }
  internal abstract class PrimitiveTypeProvider { }
  internal abstract class BatchCommand : System.Data.Common.DbCommand { }
  internal abstract class CommandResult { }
  internal class er { }
  internal class ReturningContext : er { }
  internal abstract class CommandTreeHandlerBase { }
  internal abstract class ExpressionTranslatorBase { }
  internal class NullCommand : DbCommandBase { }
  internal class EdmCanonicalFunction : FunctionExpression { }
}
namespace Devart.Data.DB2.Entity
{
  internal class Db2SelectStatement : Devart.Common.Entity.SelectStatement { }
  internal class DB2PrimitiveTypeProvider : Devart.Common.Entity.PrimitiveTypeProvider { }
}
namespace Devart.Data.DB2
{
  internal class Db2EntityTypeMappings : Devart.Common.Entity.TypeMappingBase { }
}
