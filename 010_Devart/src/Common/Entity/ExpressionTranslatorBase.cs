/*
 * First half of the query pipeline: ExpressionTranslatorBase walks an EF command tree
 * (System.Data.Common.CommandTrees) and builds the provider's own expression model from it, and
 * CommandTreeHandlerBase turns a whole DbCommandTree (query, insert, update, delete, function)
 * into the provider's CommandTree with its parameters. The dialect's translator
 * (Db2ExpressionTranslator) overrides single steps.
 */
using System;
using System.Collections.Generic;
using System.Data.Common.CommandTrees;
using System.Data.Metadata.Edm;
using System.Linq;
using EdmTypeKind = System.Data.Metadata.Edm.PrimitiveTypeKind;
using EfKind = System.Data.Common.CommandTrees.DbExpressionKind;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Translates EF expressions into the provider's expression model.
  /// </summary>
  internal abstract class ExpressionTranslatorBase : DbExpressionVisitor<EntityExpression>
  {
    private readonly ProviderManifest manifest;
    private ExpressionVisitState state = ExpressionVisitState.None;
    private ExpressionBinding target;

    protected ExpressionTranslatorBase(ProviderManifest manifest)
    {
      this.manifest = manifest;
    }

    protected ProviderManifest Manifest
    {
      get { return manifest; }
    }

    protected VersionInfo ServerVersion
    {
      get { return manifest.GetVersionInfo(); }
    }

    /// <summary>
    /// Invariant name of the provider whose store functions the translator accepts.
    /// </summary>
    protected abstract string ProviderName { get; }

    /// <summary>
    /// The part of the query being translated.
    /// </summary>
    protected ExpressionVisitState State
    {
      get { return state; }
    }

    protected virtual SqlFragment CreateSqlFragment()
    {
      return new SqlFragment();
    }

    #region Command trees

    /// <summary>
    /// Translates a whole command tree.
    /// </summary>
    public SqlFragment Translate(DbCommandTree tree)
    {
      // A dialect can override CreateSqlFragment to return its own fragment type; the translator
      // fills its Parameters and Tree here.
      SqlFragment fragment = CreateSqlFragment();
      // Clear the modification target left by an earlier tree. Otherwise a property of a variable
      // that happens to share the old target's name would resolve to that old table's columns in
      // Visit(DbPropertyExpression).
      target = null;
      // Parameters are built from the tree's declared parameters before any node is visited. Each
      // one gets its kind, size and facets from its TypeUsage.
      fragment.Parameters = tree.Parameters
        .Select(p => CreateParameter(p.Key, p.Value))
        .ToList();
      if (tree is DbQueryCommandTree)
      {
        DbQueryCommandTree query = (DbQueryCommandTree)tree;
        EntityExpression root = query.Query.Accept(this);
        // The query's result type supplies the column types the reader expects, one ColumnInfo per
        // row property, or a single one for a primitive result.
        fragment.Tree = new QueryCommandTree(new CommandTreeExpression(root, GetResultColumns(query.Query.ResultType)), fragment.Parameters);
      }
      else if (tree is DbInsertCommandTree)
      {
        DbInsertCommandTree insert = (DbInsertCommandTree)tree;
        // C# evaluates arguments left to right, so TranslateTarget sets the target field before
        // the set clauses and the returning expression are visited. Those clauses depend on it to
        // map properties to the target table's columns.
        fragment.Tree = new InsertCommand(TranslateTarget(insert.Target), TranslateSetClauses(insert.SetClauses), TranslateReturning(insert.Returning));
      }
      else if (tree is DbUpdateCommandTree)
      {
        DbUpdateCommandTree update = (DbUpdateCommandTree)tree;
        // The target is translated first and kept in a local, because the predicate and set
        // clauses resolve properties of the target variable through the field TranslateTarget
        // sets.
        ExpressionBinding target = TranslateTarget(update.Target);
        fragment.Tree = new UpdateCommand(target, TranslatePredicate(update.Predicate), TranslateSetClauses(update.SetClauses), TranslateReturning(update.Returning));
      }
      else if (tree is DbDeleteCommandTree)
      {
        DbDeleteCommandTree delete = (DbDeleteCommandTree)tree;
        ExpressionBinding target = TranslateTarget(delete.Target);
        // A delete has only a target and a predicate. The base modification command type carries
        // it.
        fragment.Tree = new DbModificationCommand(target, TranslatePredicate(delete.Predicate));
      }
      else if (tree is DbFunctionCommandTree)
      {
        DbFunctionCommandTree function = (DbFunctionCommandTree)tree;
        JoinedSetExpression command = TranslateFunction(function.EdmFunction);
        CommandTreeExpression body = null;
        // A function command with no result type gets a null body, so nothing describes result
        // columns for it.
        if (function.ResultType != null)
          body = new CommandTreeExpression(null, GetResultColumns(function.ResultType));
        fragment.Tree = new FunctionCommandTree(command, body);
      }
      else
        throw new NotSupportedException(string.Format("Command tree '{0}' is not supported.", tree.GetType().Name));
      // Insert, update and delete trees carry their own parameter list, so the translated
      // parameters are appended to it as well. A query tree received the same list through its
      // constructor.
      if (fragment.Tree is ModificationCommandTree)
        ((ModificationCommandTree)fragment.Tree).Parameters.AddRange(fragment.Parameters);
      return fragment;
    }

    private ParameterReferenceExpression CreateParameter(string name, TypeUsage type)
    {
      int size;
      // The size out value is discarded after construction. Only the kind and size go to the
      // constructor, and facets are applied afterwards.
      PrimitiveTypeKind kind = ResolvePrimitiveType(type, out size);
      ParameterReferenceExpression parameter = new ParameterReferenceExpression(name, kind, size);
      ApplyFacets(parameter, type);
      return parameter;
    }

    /// <summary>
    /// Type of each column of a query result (a collection of rows or of a primitive).
    /// </summary>
    private List<ColumnInfo> GetResultColumns(TypeUsage resultType)
    {
      // With a result type that is neither a row nor a primitive (after unwrapping a collection),
      // the list comes back empty.
      List<ColumnInfo> columns = new List<ColumnInfo>();
      TypeUsage element = resultType;
      // A query result is usually a collection, so its element type is examined. A non-collection
      // type is examined directly.
      CollectionType collection = resultType.EdmType as CollectionType;
      if (collection != null)
        element = collection.TypeUsage;
      RowType row = element.EdmType as RowType;
      if (row != null)
      {
        // One entry per row property, in property order. A property of non-primitive type adds a
        // null entry, because CreateTypeMapping returns null for it.
        foreach (EdmProperty property in row.Properties)
          columns.Add(CreateTypeMapping(property.TypeUsage));
      }
      else if (element.EdmType is PrimitiveType)
        columns.Add(CreateTypeMapping(element));
      return columns;
    }

    private ColumnInfo CreateTypeMapping(TypeUsage type)
    {
      // Null marks a column with no primitive store type, such as a nested row or entity.
      if (!(type.EdmType is PrimitiveType))
        return null;
      int size;
      PrimitiveTypeKind kind = ResolvePrimitiveType(type, out size);
      return new TypeMapping(kind, size);
    }

    /// <summary>
    /// The target table of a modification; its columns stand for the properties of its variable.
    /// </summary>
    private ExpressionBinding TranslateTarget(DbExpressionBinding target)
    {
      // The cast assumes the target expression is a scan of an entity set; any other expression
      // kind throws InvalidCastException. The binding is kept in the field so that later property
      // references to its variable become the table's columns.
      this.target = new ExpressionBinding(TranslateTable((DbScanExpression)target.Expression), target.VariableName);
      return this.target;
    }

    private EntityExpression TranslatePredicate(DbExpression predicate)
    {
      // The predicate is visited in the Filter state. Afterwards the state goes back to None
      // rather than to a saved value, which matches the top-level call from Translate.
      state = ExpressionVisitState.Filter;
      try
      {
        return predicate == null ? null : predicate.Accept(this);
      }
      finally
      {
        state = ExpressionVisitState.None;
      }
    }

    private List<ModificationClause> TranslateSetClauses(IList<DbModificationClause> clauses)
    {
      // The previous state is saved and restored in finally, so an exception inside a clause still
      // leaves the state as it was.
      ExpressionVisitState saved = state;
      state = ExpressionVisitState.Modification;
      try
      {
        // ToList forces every clause to be translated while the Modification state is set. A lazy
        // sequence would be evaluated later, outside that state.
        return clauses.Select(c => TranslateModificationClause(c)).ToList();
      }
      finally
      {
        state = saved;
      }
    }

    private EntityExpression TranslateReturning(DbExpression returning)
    {
      // The returning expression is visited in whatever state is current, which is None when
      // called from Translate.
      return returning == null ? null : returning.Accept(this);
    }

    /// <summary>
    /// Translates a set clause into a PropertyAssignment.
    /// </summary>
    public virtual ModificationClause TranslateModificationClause(DbModificationClause clause)
    {
      DbSetClause setClause = clause as DbSetClause;
      // Only DbSetClause is handled; any other clause type throws.
      if (setClause == null)
        throw new NotSupportedException("Unexpected DbModificationClause.");
      // The property side usually refers to the target variable, so it becomes the target table's
      // ColumnDefinition rather than a PropertyExpression.
      return new PropertyAssignment(setClause.Property.Accept(this), setClause.Value.Accept(this));
    }

    /// <summary>
    /// Translates the store function of a function command (a stored procedure call): its schema,
    /// name and parameters in order.
    /// </summary>
    public virtual JoinedSetExpression TranslateFunction(EdmFunction function)
    {
      // The SSDL Schema value becomes the schema, with an empty string treated as no schema. The
      // StoreFunctionNameAttribute value becomes the name, falling back to the EDM function name.
      // The function's CommandTextAttribute is passed through the IColumnSpec interface.
      JoinedSetExpression result = JoinedSetExpression.Create();
      string schema = GetMetadataValue(function, "Schema");
      string storeName = GetMetadataValue(function, "StoreFunctionNameAttribute");
      ((IColumnSpec)result).SetSchemaName(string.IsNullOrEmpty(schema) ? null : schema);
      ((FunctionExpression)result).SetTableName(string.IsNullOrEmpty(storeName) ? function.Name : storeName);
      ((IColumnSpec)result).SetTableName(function.CommandTextAttribute);
      // Parameters are added in the order the function declares them, so positions match the store
      // procedure's signature. Each carries its direction, kind, size and facets.
      foreach (FunctionParameter parameter in function.Parameters)
      {
        int size;
        PrimitiveTypeKind kind = ResolvePrimitiveType(parameter.TypeUsage, out size);
        ParameterReferenceExpression reference = new ParameterReferenceExpression(parameter.Name, kind, size);
        // Direction is stored in Mode through the mapping of ToConstraintKind. A reader of the
        // parameter must decode it the same way.
        reference.Mode = ToConstraintKind(parameter.Mode);
        ApplyFacets(reference, parameter.TypeUsage);
        result.Children().Add(reference);
      }
      return result;
    }

    /// <summary>
    /// Parameter direction carried in the ConstraintKind slot: None = In, PrimaryKey = Out,
    /// ForeignKey = InOut, Index = ReturnValue.
    /// </summary>
    private static ConstraintKind ToConstraintKind(ParameterMode mode)
    {
      switch (mode)
      {
        case ParameterMode.Out:
          return ConstraintKind.PrimaryKey;
        case ParameterMode.InOut:
          return ConstraintKind.ForeignKey;
        case ParameterMode.ReturnValue:
          return ConstraintKind.Index;
        default:
          return ConstraintKind.None;
      }
    }

    #endregion

    #region Types

    /// <summary>
    /// The provider's primitive kind of a type usage; size receives the database-specific type
    /// (0 here; a dialect fills it).
    /// </summary>
    protected virtual PrimitiveTypeKind ResolvePrimitiveType(TypeUsage typeUsage, out int size)
    {
      // The base always reports the default size. Non-primitive types map to the Default kind.
      size = TypedExpression.DefaultSize;
      PrimitiveType primitive = typeUsage.EdmType as PrimitiveType;
      if (primitive == null)
        return PrimitiveTypeKind.Default;
      return ToPrimitiveTypeKind(primitive.PrimitiveTypeKind);
    }

    internal static PrimitiveTypeKind ToPrimitiveTypeKind(EdmTypeKind kind)
    {
      // The mapping goes by member name. For example, an EDM kind named Int32 becomes the provider
      // kind named Int32 only if that enum declares a member of that name; otherwise Enum.Parse
      // throws ArgumentException.
      return (PrimitiveTypeKind)Enum.Parse(typeof(PrimitiveTypeKind), kind.ToString());
    }

    private static void ApplyFacets(TypedExpression expression, TypeUsage type)
    {
      Facet facet;
      // Each facet is copied only when present and of the expected runtime type. A MaxLength whose
      // value is not an int, for instance, leaves ValueLength unchanged.
      if (type.Facets.TryGetValue("MaxLength", false, out facet) && facet.Value is int)
        expression.ValueLength = (int)facet.Value;
      if (type.Facets.TryGetValue("Unicode", false, out facet) && facet.Value is bool)
        expression.IsUnicode = (bool)facet.Value;
      if (type.Facets.TryGetValue("FixedLength", false, out facet) && facet.Value is bool)
        expression.IsFixedLength = (bool)facet.Value;
      // Precision and Scale facets are bytes in the EDM metadata, so an int value would be skipped
      // here.
      if (type.Facets.TryGetValue("Precision", false, out facet) && facet.Value is byte)
        expression.Precision = (byte)facet.Value;
      if (type.Facets.TryGetValue("Scale", false, out facet) && facet.Value is byte)
        expression.Scale = (byte)facet.Value;
    }

    private T Typed<T>(T expression, TypeUsage type) where T : TypedExpression
    {
      // Only primitive values carry a store type; a row or entity keeps the Default kind.
      if (!(type.EdmType is PrimitiveType))
        return expression;
      int size;
      // The size from ResolvePrimitiveType is stored as DatabaseSpecificType, so a dialect
      // override of ResolvePrimitiveType decides it for every typed node.
      expression.PrimitiveTypeKind = ResolvePrimitiveType(type, out size);
      expression.DatabaseSpecificType = size;
      ApplyFacets(expression, type);
      return expression;
    }

    private static string GetMetadataValue(MetadataItem item, string name)
    {
      MetadataProperty property;
      // Null is returned when the property is missing, when its value is null, and when the value
      // is not a string.
      if (item.MetadataProperties.TryGetValue(name, false, out property) && property.Value != null)
        return property.Value as string;
      return null;
    }

    #endregion

    #region Translation steps the dialect may override

    /// <summary>
    /// A comparison or logical node after its operands are translated.
    /// </summary>
    protected virtual EntityExpression TranslateBinaryExpression(BinaryExpression expression)
    {
      // And, Or and comparison nodes pass through this hook after both operands are translated.
      // The base returns the node unchanged, and a dialect can return a replacement.
      return expression;
    }

    public virtual EntityExpression TranslateLimit(DbLimitExpression expression)
    {
      // Argument and limit are visited in the current state. Visit(DbLimitExpression) casts the
      // result to LimitExpression, so an override must return that type or a subclass.
      return new LimitExpression(expression.Argument.Accept(this), expression.Limit.Accept(this), expression.WithTies);
    }

    public virtual EntityExpression TranslateIsNull(DbIsNullExpression expression)
    {
      return new IsNullExpression(expression.Argument.Accept(this));
    }

    /// <summary>
    /// True when a string comparison should ignore case (neither side is a plain constant of
    /// another case rule); both sides are then wrapped the same way.
    /// </summary>
    protected bool UseCaseInsensitiveComparison(EntityExpression left, EntityExpression right)
    {
      // The result is false only when either operand is a NullExpression. For example, comparing a
      // column to a NULL constant gives false, and comparing two columns gives true.
      return !(left is NullExpression) && !(right is NullExpression);
    }

    /// <summary>
    /// Wraps a string operand in UPPER() when the comparison ignores case.
    /// </summary>
    protected EntityExpression MakeCaseInsensitiveExpression(EntityExpression expression, bool caseInsensitive)
    {
      if (!caseInsensitive)
        return expression;
      // A ColumnInfo operand passes its DatabaseSpecificType to the ToUpper call. Any other
      // operand gets the default size.
      ColumnInfo info = expression as ColumnInfo;
      CanonicalFunctionCall upper = new CanonicalFunctionCall("ToUpper", new List<EntityExpression> { expression },
        PrimitiveTypeKind.String, info == null ? TypedExpression.DefaultSize : info.DatabaseSpecificType);
      return upper;
    }

    /// <summary>
    /// "a &lt;&gt; b" where b may be NULL: nothing to add for a store comparison; hook for dialects.
    /// </summary>
    protected void ProcessInEqualComparison(BinaryExpression expression, ref EntityExpression converted)
    {
    }

    /// <summary>
    /// With CaseInsensitiveLike, a LIKE produced from a StartsWith/EndsWith/Contains comparison
    /// compares both sides in upper case.
    /// </summary>
    protected void ProcessCaseInsensitiveLikeExpressions(BinaryExpression expression, ref EntityExpression converted)
    {
    }

    /// <summary>
    /// A comparison with an IS EMPTY operand keeps its operands; nothing to patch for DB2.
    /// </summary>
    protected void PatchDbIsEmptyExpression(BinaryExpression expression, ref EntityExpression converted)
    {
    }

    #endregion

    #region Visitor

    public override EntityExpression Visit(DbExpression expression)
    {
      // This is the fallback for every node kind without its own override. It also receives the
      // reference, type-test and navigation kinds routed to it below, and throws with the kind
      // name.
      throw new NotSupportedException(string.Format("The expression '{0}' is not supported.", expression.ExpressionKind));
    }

    public override EntityExpression Visit(DbAndExpression expression)
    {
      return TranslateBinaryExpression(new AndExpression(expression.Left.Accept(this), expression.Right.Accept(this)));
    }

    public override EntityExpression Visit(DbOrExpression expression)
    {
      // An Or node is a plain BinaryExpression with the Or kind, while And has its own
      // AndExpression type. Both go through TranslateBinaryExpression.
      return TranslateBinaryExpression(new BinaryExpression(DbExpressionKind.Or, expression.Left.Accept(this), expression.Right.Accept(this)));
    }

    public override EntityExpression Visit(DbComparisonExpression expression)
    {
      // ToKind maps the EF comparison kind (Equals, LessThan and so on) to the provider enum
      // member of the same name.
      DbExpressionKind kind = ToKind(expression.ExpressionKind);
      return TranslateBinaryExpression(new BinaryExpression(kind, expression.Left.Accept(this), expression.Right.Accept(this)));
    }

    public override EntityExpression Visit(DbNotExpression expression)
    {
      // Not is wrapped directly and does not pass through TranslateBinaryExpression.
      return new NotExpression(expression.Argument.Accept(this));
    }

    public override EntityExpression Visit(DbIsNullExpression expression)
    {
      return TranslateIsNull(expression);
    }

    public override EntityExpression Visit(DbLikeExpression expression)
    {
      // An escape given as a DbNullExpression is treated as no escape at all, so
      // LikeExpression.Create receives null instead of a NullExpression.
      EntityExpression escape = expression.Escape is DbNullExpression ? null : expression.Escape.Accept(this);
      return LikeExpression.Create(expression.Argument.Accept(this), expression.Pattern.Accept(this), escape);
    }

    public override EntityExpression Visit(DbArithmeticExpression expression)
    {
      List<EntityExpression> arguments = expression.Arguments.Select(a => a.Accept(this)).ToList();
      // The node is created with the Default kind and size 0, and Typed then sets its kind, store
      // type and facets from the expression's result type.
      return Typed(new ArithmeticExpression(ToKind(expression.ExpressionKind), arguments, PrimitiveTypeKind.Default, 0), expression.ResultType);
    }

    public override EntityExpression Visit(DbCaseExpression expression)
    {
      List<EntityExpression> when = expression.When.Select(e => e.Accept(this)).ToList();
      List<EntityExpression> then = expression.Then.Select(e => e.Accept(this)).ToList();
      // The When and Then lists are translated separately but keep the same positions, so the nth
      // When pairs with the nth Then. Else is always visited.
      return Typed(new CaseExpression(when, then, expression.Else.Accept(this), PrimitiveTypeKind.Default, 0), expression.ResultType);
    }

    public override EntityExpression Visit(DbCastExpression expression)
    {
      return Typed(new CastExpression(expression.Argument.Accept(this)), expression.ResultType);
    }

    public override EntityExpression Visit(DbConstantExpression expression)
    {
      // The raw EF value is kept. Its store type comes from the result type through Typed, not
      // from the value's CLR type.
      return Typed(new ConstantExpression(expression.Value, PrimitiveTypeKind.Default, 0), expression.ResultType);
    }

    public override EntityExpression Visit(DbNullExpression expression)
    {
      return Typed(new NullExpression(), expression.ResultType);
    }

    public override EntityExpression Visit(DbParameterReferenceExpression expression)
    {
      return Typed(new ParameterReferenceExpression(expression.ParameterName), expression.ResultType);
    }

    public override EntityExpression Visit(DbVariableReferenceExpression expression)
    {
      return new VariableReferenceExpression(expression.VariableName);
    }

    public override EntityExpression Visit(DbPropertyExpression expression)
    {
      DbVariableReferenceExpression variable = expression.Instance as DbVariableReferenceExpression;
      // A property of the modification target's variable is resolved to the target table's column
      // with the same property name. This is how set clauses and predicates of insert, update and
      // delete refer to real columns.
      if (target != null && variable != null && variable.VariableName == target.VariableName)
      {
        // The match is by property name, which TranslateTable used as the column name. If nothing
        // matches, the code falls through to an ordinary PropertyExpression.
        ColumnDefinition column = ((TableDefinition)target.Expression).GetColumnList().FirstOrDefault(c => c.PropertyName == expression.Property.Name);
        if (column != null)
          return column;
      }
      // The instance is translated recursively, so a chain such as v.Address.City becomes nested
      // PropertyExpressions.
      PropertyExpression property = new PropertyExpression(expression.Property.Name, expression.Instance.Accept(this));
      EdmProperty edmProperty = expression.Property as EdmProperty;
      // Nullability is copied only from EDM properties. Other members keep the PropertyExpression
      // default.
      if (edmProperty != null)
        property.IsNullable = edmProperty.Nullable;
      return Typed(property, expression.ResultType);
    }

    public override EntityExpression Visit(DbScanExpression expression)
    {
      return TranslateTable(expression);
    }

    /// <summary>
    /// A table: schema and name from the SSDL (Schema and Table attributes, or the set name) and
    /// its columns with their flags.
    /// </summary>
    private TableDefinition TranslateTable(DbScanExpression expression)
    {
      EntitySetBase set = expression.Target;
      // A non-empty DefiningQuery makes the set a DefiningQueryTable carrying that SQL text,
      // instead of a plain table.
      string definingQuery = GetMetadataValue(set, "DefiningQuery");
      TableDefinition table = string.IsNullOrEmpty(definingQuery) ? new TableDefinition() : new DefiningQueryTable(definingQuery);
      string schema = GetMetadataValue(set, "Schema");
      string name = GetMetadataValue(set, "Table");
      table.SchemaName = string.IsNullOrEmpty(schema) ? null : schema;
      // An empty or missing Table value falls back to the entity set's name. An empty Schema
      // becomes null, not an empty string.
      table.TableName = string.IsNullOrEmpty(name) ? set.Name : name;
      EntityType type = set.ElementType as EntityType;
      if (type != null)
      {
        foreach (EdmProperty member in type.Properties)
        {
          // Columns are added in the entity type's property order and named after the properties.
          // Visit(DbPropertyExpression) relies on this naming to find target columns.
          ColumnDefinition column = (ColumnDefinition)table.AddColumn(member.Name);
          Typed(column, member.TypeUsage);
          column.IsNullable = member.Nullable;
          // A column is a primary key when its name is among the type's key members.
          column.IsPrimaryKey = type.KeyMembers.Contains(member.Name);
          Facet generated;
          // StoreGeneratedPattern is compared as text. Identity and Computed set the matching
          // flag, and any other value, or no facet, leaves both false.
          string pattern = member.TypeUsage.Facets.TryGetValue("StoreGeneratedPattern", false, out generated) && generated.Value != null
            ? generated.Value.ToString() : null;
          column.IsIdentity = pattern == "Identity";
          column.IsComputed = pattern == "Computed";
          Facet defaultValue;
          // A string default is quoted with embedded quotes doubled, so O'Brien becomes
          // 'O''Brien'. Other values use the invariant culture, so 1.5 stays 1.5 whatever the
          // thread culture.
          if (member.TypeUsage.Facets.TryGetValue(FacetNames.DefaultValue, false, out defaultValue) && defaultValue.Value != null)
            column.DefaultValue = defaultValue.Value is string
              ? "'" + ((string)defaultValue.Value).Replace("'", "''") + "'"
              : Convert.ToString(defaultValue.Value, System.Globalization.CultureInfo.InvariantCulture);
        }
      }
      return table;
    }

    public override EntityExpression Visit(DbFilterExpression expression)
    {
      // The input is translated before the state changes, so only the predicate is visited in the
      // Filter state.
      EntityExpression input = expression.Input.Expression.Accept(this);
      ExpressionVisitState saved = state;
      state = ExpressionVisitState.Filter;
      try
      {
        EntityExpression predicate = expression.Predicate.Accept(this);
        // The predicate is bound to the input's variable name so that later steps can link
        // references in it to the filtered source.
        return new FilterExpression(new ColumnInitializer(predicate, expression.Input.VariableName), input);
      }
      finally
      {
        state = saved;
      }
    }

    private ExpressionBinding Bind(DbExpressionBinding binding)
    {
      return new ExpressionBinding(binding.Expression.Accept(this), binding.VariableName);
    }

    public override EntityExpression Visit(DbProjectExpression expression)
    {
      // The input binding is translated before the Projection state is set. Only the projection
      // itself is visited in that state.
      RowsetExpression result = new RowsetExpression(DbExpressionKind.Project, Bind(expression.Input));
      ExpressionVisitState saved = state;
      state = ExpressionVisitState.Projection;
      try
      {
        result.Projection = expression.Projection.Accept(this);
      }
      finally
      {
        state = saved;
      }
      return result;
    }

    private void AddSortKeys(List<SortKey> keys, IList<DbSortClause> clauses)
    {
      // Sort keys are visited in the Sort state, and the caller's state comes back even if a key
      // fails.
      ExpressionVisitState saved = state;
      state = ExpressionVisitState.Sort;
      try
      {
        foreach (DbSortClause clause in clauses)
          keys.Add(new SortKey(clause.Expression.Accept(this), clause.Ascending, clause.Collation));
      }
      finally
      {
        state = saved;
      }
    }

    public override EntityExpression Visit(DbSortExpression expression)
    {
      OrderByExpression result = new OrderByExpression(Bind(expression.Input));
      AddSortKeys(result.SortOrder, expression.SortOrder);
      return result;
    }

    public override EntityExpression Visit(DbSkipExpression expression)
    {
      // A skip carries its own sort order, because skipping rows needs a defined order.
      SkipSource result = new SkipSource(Bind(expression.Input));
      AddSortKeys(result.SortOrder, expression.SortOrder);
      // The count is visited after the sort keys, in the caller's state.
      result.Count = expression.Count.Accept(this);
      return result;
    }

    public override EntityExpression Visit(DbLimitExpression expression)
    {
      // A limit over a skip is rendered with it, as one skip and take.
      LimitExpression limit = (LimitExpression)TranslateLimit(expression);
      // Only a limit whose argument is directly a SkipSource is merged. For example, Skip(10)
      // followed by Take(5) becomes one SkipTakeExpression, while a limit over anything else stays
      // a LimitExpression.
      SkipSource skip = limit.Argument as SkipSource;
      return skip == null ? (EntityExpression)limit : new SkipTakeExpression(skip, limit);
    }

    public override EntityExpression Visit(DbDistinctExpression expression)
    {
      return new ElementExpression(DbExpressionKind.Distinct, expression.Argument.Accept(this));
    }

    public override EntityExpression Visit(DbElementExpression expression)
    {
      return new ElementExpression(DbExpressionKind.Element, expression.Argument.Accept(this));
    }

    public override EntityExpression Visit(DbIsEmptyExpression expression)
    {
      // IsEmpty is expressed as NOT EXISTS over the translated argument, so an empty argument
      // yields true.
      return new NotExpression(new ExistsExpression(expression.Argument.Accept(this)));
    }

    public override EntityExpression Visit(DbUnionAllExpression expression)
    {
      return new UnionAllExpression(expression.Left.Accept(this), expression.Right.Accept(this));
    }

    public override EntityExpression Visit(DbIntersectExpression expression)
    {
      return new IntersectExpression(expression.Left.Accept(this), expression.Right.Accept(this));
    }

    public override EntityExpression Visit(DbExceptExpression expression)
    {
      return new ExceptExpression(expression.Left.Accept(this), expression.Right.Accept(this));
    }

    public override EntityExpression Visit(DbCrossJoinExpression expression)
    {
      // Every input of the cross join is bound in order, keeping each one's variable name.
      return new CrossJoinExpression(expression.Inputs.Select(b => Bind(b)).ToList());
    }

    public override EntityExpression Visit(DbJoinExpression expression)
    {
      // Both inputs are bound before the state changes, so only the join condition is visited in
      // the Filter state.
      List<ExpressionBinding> inputs = new List<ExpressionBinding> { Bind(expression.Left), Bind(expression.Right) };
      ExpressionVisitState saved = state;
      state = ExpressionVisitState.Filter;
      try
      {
        return new JoinExpression(ToKind(expression.ExpressionKind), inputs, expression.JoinCondition.Accept(this));
      }
      finally
      {
        state = saved;
      }
    }

    public override EntityExpression Visit(DbApplyExpression expression)
    {
      // Both sides are visited in the current state and wrapped with their variable names. ToKind
      // maps the EF apply kind to the provider enum member of the same name.
      EntityExpression input = expression.Input.Expression.Accept(this);
      EntityExpression apply = expression.Apply.Expression.Accept(this);
      return new BinaryExpression2(ToKind(expression.ExpressionKind),
        new ColumnInitializer(input, expression.Input.VariableName),
        new ColumnInitializer(apply, expression.Apply.VariableName));
    }

    public override EntityExpression Visit(DbGroupByExpression expression)
    {
      // The group variable name is passed separately from the input variable name, because
      // aggregates refer to the group while keys refer to input rows.
      GroupByExpression result = new GroupByExpression(new ExpressionBinding(expression.Input.Expression.Accept(this), expression.Input.VariableName), expression.Input.GroupVariableName);
      // The result row's properties name the output columns, with the keys first and the
      // aggregates after them. The cast assumes a collection of rows.
      RowType row = (RowType)((CollectionType)expression.ResultType.EdmType).TypeUsage.EdmType;
      ExpressionVisitState saved = state;
      state = ExpressionVisitState.GroupBy;
      try
      {
        int index = 0;
        foreach (DbExpression key in expression.Keys)
          result.Keys.Add(new KeyValuePair<string, EntityExpression>(row.Properties[index++].Name, key.Accept(this)));
        foreach (DbAggregate aggregate in expression.Aggregates)
        {
          DbFunctionAggregate functionAggregate = aggregate as DbFunctionAggregate;
          if (functionAggregate == null)
            throw new NotSupportedException("Group aggregates are not supported.");
          // A function from the Edm namespace is marked canonical, so later stages can render it
          // by its canonical name instead of as a store function.
          bool canonical = functionAggregate.Function.NamespaceName == "Edm";
          List<EntityExpression> arguments = aggregate.Arguments.Select(a => a.Accept(this)).ToList();
          result.Aggregates.Add(new KeyValuePair<string, AggregateCall>(row.Properties[index++].Name,
            new AggregateCall(functionAggregate.Function.Name, canonical, arguments, functionAggregate.Distinct)));
        }
      }
      finally
      {
        state = saved;
      }
      return result;
    }

    public override EntityExpression Visit(DbNewInstanceExpression expression)
    {
      RowType row = expression.ResultType.EdmType as RowType;
      List<ColumnInitializer> initializers = new List<ColumnInitializer>();
      if (row != null)
      {
        // Arguments and row properties are paired by position, so the nth argument becomes the
        // column named by the nth property.
        for (int index = 0; index < expression.Arguments.Count; index++)
          initializers.Add(new ColumnInitializer(expression.Arguments[index].Accept(this), row.Properties[index].Name));
        return new NewInstanceExpression(initializers);
      }
      if (expression.ResultType.EdmType is CollectionType)
      {
        // A collection constructor: each element becomes one row of a UNION ALL.
        foreach (DbExpression argument in expression.Arguments)
          initializers.Add(new ColumnInitializer(argument.Accept(this), "X"));
        return new NewInstanceExpression(initializers);
      }
      // Any result type other than a row or a collection throws here.
      throw new NotSupportedException("Only row and collection constructors are supported.");
    }

    public override EntityExpression Visit(DbQuantifierExpression expression)
    {
      // ANY(input, p) = EXISTS(filter(input, p)); ALL(input, p) = NOT EXISTS(filter(input, NOT p)).
      EntityExpression input = expression.Input.Expression.Accept(this);
      // The predicate is visited in the current state; no Filter state is set for a quantifier.
      EntityExpression predicate = expression.Predicate.Accept(this);
      if (expression.ExpressionKind == EfKind.All)
        predicate = new NotExpression(predicate);
      FilterExpression filter = new FilterExpression(new ColumnInitializer(predicate, expression.Input.VariableName), input);
      EntityExpression exists = new ExistsExpression(filter);
      // For All, the predicate is negated inside and the EXISTS outside. So All over an empty
      // input yields NOT EXISTS of nothing, which is true.
      return expression.ExpressionKind == EfKind.All ? (EntityExpression)new NotExpression(exists) : exists;
    }

    public override EntityExpression Visit(DbFunctionExpression expression)
    {
      List<EntityExpression> arguments = expression.Arguments.Select(a => a.Accept(this)).ToList();
      EdmFunction function = expression.Function;
      FunctionExpression result;
      // Functions in the Edm namespace become canonical calls that keep their EDM name. Every
      // other namespace becomes a store function call.
      if (function.NamespaceName == "Edm")
        result = new CanonicalFunctionCall(function.Name, arguments, PrimitiveTypeKind.Default, 0);
      else
      {
        string storeName = GetMetadataValue(function, "StoreFunctionNameAttribute");
        string schema = GetMetadataValue(function, "Schema");
        // Both flags hold only when the metadata value equals a boxed true. A missing property or
        // any other value counts as false.
        bool builtIn = function.MetadataProperties.Contains("BuiltInAttribute") && Equals(function.MetadataProperties["BuiltInAttribute"].Value, true);
        bool niladic = function.MetadataProperties.Contains("NiladicFunctionAttribute") && Equals(function.MetadataProperties["NiladicFunctionAttribute"].Value, true);
        // A built-in store function is emitted without a schema even when one is declared. The
        // name falls back to the EDM function name when no store name is set.
        result = new StoreFunctionCall(string.IsNullOrEmpty(storeName) ? function.Name : storeName,
          builtIn ? null : schema, builtIn, niladic, arguments);
      }
      // The call's result kind, store type and facets come from the expression's result type,
      // after the arguments were translated.
      return Typed(result, expression.ResultType);
    }

    public override EntityExpression Visit(DbTreatExpression expression) { return Visit((DbExpression)expression); }
    public override EntityExpression Visit(DbIsOfExpression expression) { return Visit((DbExpression)expression); }
    public override EntityExpression Visit(DbOfTypeExpression expression) { return Visit((DbExpression)expression); }
    public override EntityExpression Visit(DbRefExpression expression) { return Visit((DbExpression)expression); }
    public override EntityExpression Visit(DbRefKeyExpression expression) { return Visit((DbExpression)expression); }
    public override EntityExpression Visit(DbDerefExpression expression) { return Visit((DbExpression)expression); }
    public override EntityExpression Visit(DbEntityRefExpression expression) { return Visit((DbExpression)expression); }
    public override EntityExpression Visit(DbRelationshipNavigationExpression expression) { return Visit((DbExpression)expression); }

    private static DbExpressionKind ToKind(EfKind kind)
    {
      // The mapping goes by member name, as ToPrimitiveTypeKind does, so every EF kind passed here
      // needs a same-named member in the provider enum.
      return (DbExpressionKind)Enum.Parse(typeof(DbExpressionKind), kind.ToString());
    }

    #endregion
  }

  /// <summary>
  /// Turns EF command trees into the provider's command trees through the dialect's translator.
  /// </summary>
  internal abstract class CommandTreeHandlerBase
  {
    private readonly ProviderManifest manifest;

    protected CommandTreeHandlerBase(ProviderManifest manifest)
    {
      this.manifest = manifest;
    }

    protected ProviderManifest Manifest
    {
      get { return manifest; }
    }

    protected abstract ExpressionTranslatorBase GetTranslator();

    /// <summary>
    /// The dialect supplies the translator, and the fragment's Tree is returned while its separate
    /// parameter list is dropped. A translator keeps its target and state fields between the steps
    /// of one Translate call.
    /// </summary>
    public CommandTree Convert(DbCommandTree commandTree)
    {
      // A null tree is rejected here, before any translator is created.
      if (commandTree == null)
        throw new ArgumentNullException("commandTree");
      return GetTranslator().Translate(commandTree).Tree;
    }
  }

  /// <summary>
  /// An entity set read through the SQL query the store model defines for it (a DefiningQuery).
  /// </summary>
  internal class DefiningQueryTable : TableDefinition
  {
    public DefiningQueryTable(string sql)
    {
      Sql = sql;
    }

    /// <summary>
    /// The SQL text comes from the store model's DefiningQuery value and is read in place of a
    /// table name.
    /// </summary>
    public string Sql { get; private set; }
  }

  /// <summary>
  /// A call of an EDM canonical function (Edm.ToUpper, Edm.Year...).
  /// </summary>
  internal class CanonicalFunctionCall : EdmCanonicalFunction
  {
    public CanonicalFunctionCall(string name, List<EntityExpression> arguments, PrimitiveTypeKind kind, int type)
      : base(name, arguments, kind, type)
    {
    }
  }

  /// <summary>
  /// A call of a store function; built-in functions have no schema, niladic ones no parentheses.
  /// </summary>
  internal class StoreFunctionCall : FunctionExpression
  {
    /// <summary>
    /// A built-in function is passed a null schema by Visit(DbFunctionExpression). The result kind
    /// starts as Default with size 0 until Typed sets it.
    /// </summary>
    public StoreFunctionCall(string name, string schema, bool builtIn, bool niladic, List<EntityExpression> arguments)
      : base(name, arguments, PrimitiveTypeKind.Default, 0)
    {
      Schema = schema;
      IsBuiltIn = builtIn;
      IsNiladic = niladic;
    }

    public string Schema { get; private set; }
    public bool IsBuiltIn { get; private set; }
    public bool IsNiladic { get; private set; }
  }

  /// <summary>
  /// Base of the canonical function calls; FunctionName() is the EDM name. A canonical function is
  /// built in, in the Edm namespace, and never niladic (the function translator reads these flags).
  /// </summary>
  internal abstract class EdmCanonicalFunction : FunctionExpression
  {
    protected EdmCanonicalFunction(string name, List<EntityExpression> arguments, PrimitiveTypeKind kind, int type)
      : base(name, arguments, kind, type)
    {
    }

    /// <summary>
    /// Returns the Label() of the underlying function expression, which is the name given to the
    /// constructor.
    /// </summary>
    public string FunctionName()
    {
      return Label();
    }

    /// <summary>
    /// These constant members describe every canonical call the same way: Edm namespace, canonical,
    /// built in and never niladic.
    /// </summary>
    public string NamespaceName
    {
      get { return "Edm"; }
    }

    public bool IsCanonical
    {
      get { return true; }
    }

    public bool IsBuiltIn
    {
      get { return true; }
    }

    public bool IsNiladic
    {
      get { return false; }
    }
  }
}
