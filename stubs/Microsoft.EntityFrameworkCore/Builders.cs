/* Stand-in for more of the EF Core 2.2 API the DB2 provider uses: the model builder of the history table,
   the relational builder and property extensions, type mapper look-ups that throw, the plain value
   generators, the null-compensated expression, the raw-SQL query generator and the annotation code
   generator of design time. Only what the DB2 provider calls; not EF Core itself. */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Metadata.Internal;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Metadata.Conventions;
using Microsoft.EntityFrameworkCore.Query.Expressions;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace Microsoft.EntityFrameworkCore
{
  /* Builds a model of entity types named after their CLR types. */
  public class ModelBuilder
  {
    private readonly Model model = new Model();

    public ModelBuilder(ConventionSet conventions)
    {
      Conventions = conventions;
    }

    public virtual ConventionSet Conventions { get; }
    public virtual IMutableModel Model => model;

    public virtual EntityTypeBuilder<TEntity> Entity<TEntity>() where TEntity : class
    {
      var entityType = model.FindEntityType(typeof(TEntity).FullName) ?? new EntityType(typeof(TEntity), model, ConfigurationSource.Explicit);
      return new EntityTypeBuilder<TEntity>(entityType);
    }

    public virtual ModelBuilder Entity<TEntity>(Action<EntityTypeBuilder<TEntity>> buildAction) where TEntity : class
    {
      buildAction(Entity<TEntity>());
      return this;
    }
  }

  public static class RelationalEntityTypeBuilderExtensions
  {
    public static EntityTypeBuilder<TEntity> ToTable<TEntity>(this EntityTypeBuilder<TEntity> entityTypeBuilder, string name) where TEntity : class
    {
      entityTypeBuilder.Metadata.Relational().TableName = name;
      return entityTypeBuilder;
    }

    public static EntityTypeBuilder<TEntity> ToTable<TEntity>(this EntityTypeBuilder<TEntity> entityTypeBuilder, string name, string schema) where TEntity : class
    {
      var annotations = entityTypeBuilder.Metadata.Relational();
      annotations.TableName = name;
      annotations.Schema = schema;
      return entityTypeBuilder;
    }
  }

  /* Facts about a property that follow from its entity type's keys, indexes, foreign keys and annotations. */
  public static class PropertyExtensions
  {
    public static int? GetMaxLength(this IProperty property) => (int?)property["MaxLength"];

    public static ValueConverter GetValueConverter(this IProperty property) => (ValueConverter)property["ValueConverter"];

    public static Type GetProviderClrType(this IProperty property) => (Type)property["ProviderClrType"];

    public static bool IsPrimaryKey(this IProperty property) =>
      property.DeclaringEntityType.FindPrimaryKey()?.Properties.Contains(property) == true;

    public static bool IsForeignKey(this IProperty property) =>
      property.DeclaringEntityType.GetForeignKeys().Any(fk => fk.Properties.Contains(property));

    public static bool IsIndex(this IProperty property) =>
      property.DeclaringEntityType.GetIndexes().Any(index => index.Properties.Contains(property));

    /* The principal property that a foreign key property refers to, followed to its end; null when it
       is in no foreign key. */
    public static IProperty FindPrincipal(this IProperty property)
    {
      IProperty principal = null;
      var current = property;
      var seen = new HashSet<IProperty>();
      while (seen.Add(current))
      {
        var foreignKey = current.DeclaringEntityType.GetForeignKeys().FirstOrDefault(fk => fk.Properties.Contains(current));
        if (foreignKey == null)
          break;
        current = foreignKey.PrincipalKey.Properties[foreignKey.Properties.ToList().IndexOf(current)];
        principal = current;
      }
      return principal;
    }
  }
}

namespace Microsoft.EntityFrameworkCore.Storage
{
  /* Mappings that must exist: a missing one is an error. */
  public static class RelationalTypeMapperExtensions
  {
    public static RelationalTypeMapping GetMapping(this IRelationalTypeMapper typeMapper, IProperty property) =>
      typeMapper.FindMapping(property) ?? throw new InvalidOperationException("No mapping to a relational type can be found for property '" + property.DeclaringEntityType.Name + "." + property.Name + "' with the CLR type '" + property.ClrType.Name + "'.");

    public static RelationalTypeMapping GetMapping(this IRelationalTypeMapper typeMapper, Type clrType) =>
      typeMapper.FindMapping(clrType) ?? throw new InvalidOperationException("No mapping to a relational type can be found for the CLR type '" + clrType.Name + "'.");

    public static RelationalTypeMapping GetMapping(this IRelationalTypeMapper typeMapper, string typeName) =>
      typeMapper.FindMapping(typeName) ?? throw new InvalidOperationException("No mapping to a relational type can be found for the store type '" + typeName + "'.");
  }
}

namespace Microsoft.EntityFrameworkCore.ValueGeneration
{
  public class TemporaryGuidValueGenerator : ValueGenerator
  {
    public override bool GeneratesTemporaryValues => true;
    protected override object NextValue() => Guid.NewGuid();
  }

  /* A new GUID as text. */
  public class StringValueGenerator : ValueGenerator
  {
    private readonly bool generateTemporaryValues;

    public StringValueGenerator(bool generateTemporaryValues)
    {
      this.generateTemporaryValues = generateTemporaryValues;
    }

    public override bool GeneratesTemporaryValues => generateTemporaryValues;
    protected override object NextValue() => Guid.NewGuid().ToString();
  }

  /* The 16 bytes of a new GUID. */
  public class BinaryValueGenerator : ValueGenerator
  {
    private readonly bool generateTemporaryValues;

    public BinaryValueGenerator(bool generateTemporaryValues)
    {
      this.generateTemporaryValues = generateTemporaryValues;
    }

    public override bool GeneratesTemporaryValues => generateTemporaryValues;
    protected override object NextValue() => Guid.NewGuid().ToByteArray();
  }
}

namespace Microsoft.EntityFrameworkCore.Query.Expressions
{
  /* A member access on an optional navigation that yields null instead of failing. */
  public class NullCompensatedExpression : Expression
  {
    public NullCompensatedExpression(Expression operand)
    {
      Operand = operand;
    }

    public virtual Expression Operand { get; }
    public override ExpressionType NodeType => ExpressionType.Extension;
    public override Type Type => Operand.Type;

    protected override Expression VisitChildren(ExpressionVisitor visitor)
    {
      var operand = visitor.Visit(Operand);
      return operand == Operand ? this : new NullCompensatedExpression(operand);
    }
  }
}

namespace Microsoft.EntityFrameworkCore.Query.Sql.Internal
{
  /* The SQL of FromSql as given, its arguments as parameters. */
  public class FromSqlNonComposedQuerySqlGenerator : DefaultQuerySqlGenerator
  {
    private readonly string sql;
    private readonly Expression arguments;

    public FromSqlNonComposedQuerySqlGenerator(QuerySqlGeneratorDependencies dependencies, SelectExpression selectExpression, string sql, Expression arguments)
      : base(dependencies, selectExpression)
    {
      this.sql = sql;
      this.arguments = arguments;
    }

    public override Expression VisitSelect(SelectExpression selectExpression)
    {
      Visit(new FromSqlExpression(sql, arguments, selectExpression.Alias, null));
      return selectExpression;
    }
  }
}

namespace Microsoft.EntityFrameworkCore.Design
{
  public interface IAnnotationCodeGenerator
  {
    bool IsHandledByConvention(IModel model, IAnnotation annotation);
  }

  /* Every annotation is written out; none is left to a convention. */
  public class AnnotationCodeGenerator : IAnnotationCodeGenerator
  {
    public virtual bool IsHandledByConvention(IModel model, IAnnotation annotation) => false;
  }
}
