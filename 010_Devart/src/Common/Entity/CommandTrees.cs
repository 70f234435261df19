/*
 * The provider's command trees beside QueryCommandTree and FunctionCommandTree: the root of a
 * translated query (CommandTreeExpression), the base of the modification trees of INSERT, UPDATE
 * and DELETE (009's statement classes) with their target binding, the set clause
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
  internal abstract class AssignmentClause : ModificationClause
  {
  }

  /// <summary>
  /// INSERT, UPDATE or DELETE on a target table: the base of 009's InsertStatement, UpdateStatement
  /// and DeleteStatement (built as InsertCommand, UpdateCommand and DbModificationCommand).
  /// HasBody tells whether values are read back.
  /// </summary>
  internal abstract class ModificationCommandTree : CommandTree
  {
    private readonly List<ParameterReferenceExpression> parameters = new List<ParameterReferenceExpression>();

    protected ModificationCommandTree(ExpressionBinding target)
    {
      Target = target;
    }

    public ExpressionBinding Target { get; private set; }

    public List<ParameterReferenceExpression> Parameters
    {
      get { return parameters; }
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
