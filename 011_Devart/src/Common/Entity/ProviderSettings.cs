/*
 * Small shared pieces of the EF Core provider that its callers name but that had no file: the
 * function-mapping attribute on DB2Functions, the host kinds of HostDetector, the query flags,
 * the SRID handling of the spatial services, the naming switches of ProviderRegistry, the
 * option holders of DatabaseCreatorOptions and InsertOptions, and the expression kinds that
 * ExpressionExtensions compares.
 */
using System;
using System.Linq.Expressions;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Maps a stub method of a functions class to a server function: the namespace of the store
  /// functions and the function name, e.g. ("Devart.Data.DB2", "ACOS").
  /// </summary>
  [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
  internal sealed class ServerFunctionAttribute : Attribute
  {
    private readonly string namespaceName;
    private readonly string functionName;

    public ServerFunctionAttribute(string namespaceName, string functionName)
    {
      this.namespaceName = namespaceName;
      this.functionName = functionName;
    }

    public string NamespaceName
    {
      get { return this.namespaceName; }
    }

    public string FunctionName
    {
      get { return this.functionName; }
    }
  }

  /// <summary>
  /// The kind of process hosting the provider. Undefined means "not yet detected".
  /// </summary>
  internal enum ConfigDefaults
  {
    Undefined,
    UnknownMono,
    EntityDeveloper,
    EdmGen,
    EntityFramework,
    DotNet,
    DotNetEntityFramework,
    DotNetEntityFramework6,
    Other
  }

  /// <summary>
  /// Bit flags of QueryOptions; Default has no bit set.
  /// </summary>
  [Flags]
  internal enum QueryFlag
  {
    Default = 0,
    DefaultSelectGeneration = 1
  }

  /// <summary>
  /// How a spatial value's SRID is written: not at all, as part of the value, or as a separate
  /// argument.
  /// </summary>
  internal enum SridHandling
  {
    a,
    b,
    c
  }

  /// <summary>
  /// Switches of the generated default names of keys, indexes and constraints. The accessor
  /// methods are the ones the migrations builder and conventions read.
  /// </summary>
  internal class ValueConverterRegistry
  {
    public bool AddTableNameInDefaultIndexName { get; set; }

    public bool RemoveSchemaFromDefaultConstraintName { get; set; }

    public bool TruncateLongDefaultNames { get; set; }

    public bool TruncateAllLongNames { get; set; }

    public bool UseHashedNames { get; set; }

    internal bool GetAddTableNameInDefaultIndexName()
    {
      return this.AddTableNameInDefaultIndexName;
    }

    internal bool GetRemoveSchemaFromDefaultConstraintName()
    {
      return this.RemoveSchemaFromDefaultConstraintName;
    }

    internal bool TruncatesDefaultNames()
    {
      return this.TruncateLongDefaultNames || this.TruncateAllLongNames;
    }

    internal bool GetTruncateAllLongNames()
    {
      return this.TruncateAllLongNames;
    }
  }

  /// <summary>
  /// Whether errors of dropping foreign keys are ignored when the database is deleted.
  /// </summary>
  internal class IgnoreOptions
  {
    public bool IsEnabled { get; set; }
  }

  /// <summary>
  /// Base of the insert settings; InsertOptions holds the values.
  /// </summary>
  internal abstract class InsertOptionsBase
  {
  }

  /// <summary>
  /// Root of the provider's small metadata records (NamedEntity, VersionedRecord).
  /// </summary>
  internal abstract class EntityBase
  {
  }

  /// <summary>
  /// The expression kinds that ExpressionExtensions.IsKind/IsAnyKind compare.
  /// </summary>
  internal enum DbExpressionKind
  {
    Alias, All, And, Any, Case, Cast, Coalesce, Constant, Divide, Equals, Function, GreaterThan,
    GreaterThanOrEquals, In, IsNull, LessThan, LessThanOrEquals, Like, Minus, Modulo, Multiply,
    NewInstance, Not, NotEquals, Null, Nullable, Or, ParameterReference, Plus, Property,
    PropertyAlias, Sql, UnaryMinus, Other
  }

  /// <summary>
  /// Typed dispatch for the provider's own SQL expression nodes.
  /// </summary>
  internal interface IEntityExpressionVisitor
  {
    Expression Visit(CastExpression cast);
    Expression Visit(ValueExpression value);
    Expression Visit(FunctionExpression function);
    Expression Visit(LikeExpression like);
    Expression Visit(NullExpression nullExpression);
    Expression Visit(ParameterExpression2 parameter);
    Expression Visit(TableExpression table);
  }

  /// <summary>
  /// A function call whose schema, routine name and result type are set after it is made.
  /// </summary>
  internal interface IParameterizedFunction
  {
    System.Collections.Generic.List<Expression> Expressions();
    void SetSchema(string value);
    void SetRoutineName(string value);
    void SetResultType(string value);
  }

  /// <summary>
  /// Provider options that give the server version the services were built for.
  /// </summary>
  internal interface ProviderOptions2 : Microsoft.EntityFrameworkCore.Infrastructure.ISingletonOptions
  {
    ProviderVersionBase GetServerVersion();
  }
}
