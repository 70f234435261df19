/*
 * The provider's command trees beside QueryCommandTree and FunctionCommandTree: the root of a
 * translated query (CommandTreeExpression), the modification trees of INSERT, UPDATE and DELETE
 * with their target binding, predicate, set clauses and returning projection, the set clause
 * (ModificationClause/PropertyAssignment) and the literal a formatter writes.
 */
using System;
using System.Collections.Generic;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Root of a translated query or function body, with the type of each result column.
  /// </summary>
  internal class CommandTreeExpression
  {
    public CommandTreeExpression(EntityExpression expression, List<ColumnInfo> resultColumns)
    {
      Expression = expression;
      ResultColumns = resultColumns;
    }

    public EntityExpression Expression { get; set; }

    /// <summary>
    /// Primitive and store type of each result column in order, for the typed data reader.
    /// </summary>
    public List<ColumnInfo> ResultColumns { get; private set; }
  }

  internal partial class QueryCommandTree
  {
    private List<ParameterReferenceExpression> parameters;
  }

  internal partial class FunctionCommandTree
  {
    private JoinedSetExpression command;
  }

  /// <summary>
  /// A set clause (assignment) of INSERT or UPDATE.
  /// </summary>
  internal abstract class ModificationClause
  {
  }

  /// <summary>
  /// Base of the assignment clauses.
  /// </summary>
  internal abstract class i : ModificationClause
  {
  }

  /// <summary>
  /// INSERT, UPDATE or DELETE on a target table. f() is the target binding, b() the returning
  /// projection (null when nothing is read back), h() tells whether there is one, g() the kind.
  /// </summary>
  internal abstract class ModificationCommandTree : CommandTree
  {
    private readonly List<ParameterReferenceExpression> parameters = new List<ParameterReferenceExpression>();

    protected ModificationCommandTree(ExpressionBinding target, EntityExpression returning)
    {
      Target = target;
      Returning = returning;
    }

    public ExpressionBinding Target { get; private set; }
    public EntityExpression Returning { get; set; }

    public List<ParameterReferenceExpression> Parameters
    {
      get { return parameters; }
    }

    public ExpressionBinding f()
    {
      return Target;
    }

    public EntityExpression b()
    {
      return Returning;
    }

    public bool h()
    {
      return Returning != null;
    }

    public DbCommandTreeKind g()
    {
      return Kind;
    }

    /// <summary>
    /// A statement that reads back values has a result, so it cannot run inside a batch.
    /// </summary>
    public override bool HasBody
    {
      get { return Returning != null; }
    }
  }

  /// <summary>
  /// DELETE: the target rows chosen by a predicate. The batch executor may replace the predicate
  /// (e.g. by an IN list of several deletes).
  /// </summary>
  internal class DbModificationCommand : ModificationCommandTree
  {
    private EntityExpression predicate;

    public DbModificationCommand(ExpressionBinding target, EntityExpression predicate, EntityExpression returning)
      : base(target, returning)
    {
      this.predicate = predicate;
    }

    public EntityExpression GetPredicate()
    {
      return predicate;
    }

    public void SetPredicate(EntityExpression value)
    {
      predicate = value;
    }

    public override DbCommandTreeKind Kind
    {
      get { return DbCommandTreeKind.Delete; }
    }
  }

  /// <summary>
  /// UPDATE: predicate plus set clauses.
  /// </summary>
  internal class UpdateCommand : DbModificationCommand
  {
    public UpdateCommand(ExpressionBinding target, EntityExpression predicate, List<ModificationClause> setClauses, EntityExpression returning)
      : base(target, predicate, returning)
    {
      SetClauses = setClauses;
    }

    public List<ModificationClause> SetClauses { get; private set; }

    public override DbCommandTreeKind Kind
    {
      get { return DbCommandTreeKind.Update; }
    }
  }

  /// <summary>
  /// INSERT: set clauses.
  /// </summary>
  internal class InsertCommand : ModificationCommandTree
  {
    public InsertCommand(ExpressionBinding target, List<ModificationClause> setClauses, EntityExpression returning)
      : base(target, returning)
    {
      SetClauses = setClauses;
    }

    public List<ModificationClause> SetClauses { get; private set; }

    public override DbCommandTreeKind Kind
    {
      get { return DbCommandTreeKind.Insert; }
    }
  }

  /// <summary>
  /// A value with its type as a literal formatter writes it.
  /// </summary>
  internal interface LiteralValue
  {
    object Value { get; }
    PrimitiveTypeKind TypeKind { get; }
    int StoreType { get; }
  }

  /// <summary>
  /// The result of translating one EF command tree: the provider's tree and the parameters it uses.
  /// </summary>
  internal class SqlFragment
  {
    public CommandTree Tree { get; set; }
    public List<ParameterReferenceExpression> Parameters { get; set; }
  }
}
