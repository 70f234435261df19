/*
 * Rewrites EF Core query expressions and migration operations for DB2. Two Relinq visitors use the
 * query's parameter name-to-value map. One folds parameter-versus-null equality tests into
 * constant truth values or IS NULL checks. The other flattens IN lists built from constants,
 * parameters, list initializers and arrays, splitting nulls out into an IS NULL alternative.
 * Migrations run in a fixed order: operations go through a DB2 operation builder into provider
 * objects, then through a DB2 inspector into a script, and each runnable statement becomes one
 * migration command.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Devart;
using Devart.Data;
using Devart.Data.DB2;
using Devart.Common.Entity;
using Devart.Common.Entity.Migrations;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Query.Expressions;
using Microsoft.EntityFrameworkCore.Query.Internal;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Microsoft.EntityFrameworkCore.Update;
using Microsoft.Extensions.DependencyInjection;
using Remotion.Linq.Parsing;
namespace Devart.Common.Entity
{
	/// <summary>
	/// Folds == and != comparisons in which one side is a parameter with a known value, so nulls
	/// are decided before SQL is built; for example p == null with p bound to null becomes a
	/// constant true.
	/// </summary>
	internal class NullComparisonVisitor : RelinqExpressionVisitor
	{
		/// <summary>
		/// Parameter name to value map; comparisons on names missing from it are left as they are.
		/// </summary>
		private IReadOnlyDictionary<string, object> parameterValues;

		public NullComparisonVisitor(IReadOnlyDictionary<string, object> parameterValues)
		{
			this.parameterValues = parameterValues;
		}

		protected override Expression VisitBinary(BinaryExpression binaryExpr)
		{
			// Only equality and inequality are rewritten; every other binary node goes to the base
			// visitor, which also visits its operands.
			if (binaryExpr.NodeType == ExpressionType.Equal || binaryExpr.NodeType == ExpressionType.NotEqual)
			{
				// Both operands go through StripCasts before the parameter and constant checks,
				// which therefore look at the inner expressions.
				Expression left = ExpressionExtensions.StripCasts(binaryExpr.Left);
				Expression right = ExpressionExtensions.StripCasts(binaryExpr.Right);
				string parameterName = null;
				Expression other = null;
				// The left side is tried first, so if both sides are parameters the left one's
				// value is used and the right side becomes the other operand.
				if (ExpressionExtensions.TryGetParameterName(left, out parameterName))
				{
					other = right;
				}
				else if (ExpressionExtensions.TryGetParameterName(right, out parameterName))
				{
					other = left;
				}
				if (!string.IsNullOrEmpty(parameterName) && this.parameterValues.TryGetValue(parameterName, out object parameterValue))
				{
					if (ExpressionExtensions.TryGetConstantValue(other, out object constantValue))
					{
						// Both null: == folds to true and != to false.
						if (parameterValue == null && constantValue == null)
						{
							if (binaryExpr.NodeType == ExpressionType.Equal)
							{
								return ExpressionFactory.AlwaysTrue();
							}
							return ExpressionFactory.AlwaysFalse();
						}
						// Exactly one side null: == folds to false and != to true; when both are
						// non-null nothing is folded and the node reaches the base visit below.
						if ((parameterValue == null && constantValue != null) || (parameterValue != null && constantValue == null))
						{
							if (binaryExpr.NodeType == ExpressionType.Equal)
							{
								return ExpressionFactory.AlwaysFalse();
							}
							return ExpressionFactory.AlwaysTrue();
						}
					}
					else if (parameterValue == null)
					{
						// Null parameter against a non-constant operand becomes IS NULL for == and
						// NOT IS NULL for !=; a non-null parameter against a non-constant is left
						// unchanged.
						if (binaryExpr.NodeType == ExpressionType.Equal)
						{
							return ExpressionFactory.IsNull(other);
						}
						return ExpressionFactory.Not(ExpressionFactory.IsNull(other));
					}
				}
			}
			return base.VisitBinary(binaryExpr);
		}

		protected override Expression VisitExtension(Expression node)
		{
			// Null-compensated nodes are returned as they are, without visiting their children.
			if (node is NullCompensatedExpression)
			{
				return node;
			}
			return base.VisitExtension(node);
		}
	}
	/// <summary>
	/// Rewrites IN lists by expanding constant and parameter collections into separate values and
	/// moving nulls into an IS NULL test on the operand.
	/// </summary>
	internal class InExpressionVisitor : RelinqExpressionVisitor
	{
		private readonly IReadOnlyDictionary<string, object> parameterValues;

		public InExpressionVisitor(IReadOnlyDictionary<string, object> parameterValues)
		{
			this.parameterValues = parameterValues;
		}

		/// <summary>
		/// Set once any IN value was taken from a parameter's value and never reset, so it covers
		/// every IN visited by this instance.
		/// </summary>
		public bool ExpandedParameters { get; private set; }

		protected override Expression VisitExtension(Expression node)
		{
			if (!(node is InExpression inExpression))
			{
				return base.VisitExtension(node);
			}
			// An IN whose Values is null goes to the base visitor unchanged.
			if (inExpression.Values != null)
			{
				IReadOnlyList<Expression> expandedValues = ExpandValues(inExpression.Values);
				IReadOnlyList<Expression> nonNullValues = FilterNonNullValues(expandedValues);
				// Any value dropped by the filter makes the result an OR of IN over the kept
				// values and IS NULL on the operand; for example x IN (1, NULL) becomes x IN (1)
				// OR x IS NULL, which is then visited again.
				if (expandedValues.Count != nonNullValues.Count)
				{
					return Visit(Expression.OrElse(CreateInExpression(inExpression.Operand, nonNullValues), new IsNullExpression(inExpression.Operand)));
				}
				// No values dropped: a non-empty list rebuilds the IN, and an empty one, such as a
				// parameter bound to an empty list, folds to false.
				if (nonNullValues.Count > 0)
				{
					return CreateInExpression(inExpression.Operand, nonNullValues);
				}
				return ExpressionFactory.AlwaysFalse();
			}
			return base.VisitExtension(node);
		}

		/// <summary>
		/// Virtual hook so a subclass can build its own IN node from the operand and the rewritten
		/// values.
		/// </summary>
		protected virtual Expression CreateInExpression(Expression operand, IReadOnlyList<Expression> values)
		{
			return new InExpression(operand, values);
		}

		/// <summary>
		/// Flattens IN values: constants and parameters found in the map go through AddValues,
		/// while list initializers and array creations recurse into their element expressions; an
		/// item of any other kind is not added.
		/// </summary>
		private IReadOnlyList<Expression> ExpandValues(IEnumerable<Expression> values)
		{
			// A null sequence throws here rather than on the enumeration below.
			ArgumentValidator.ThrowIfNull(values, "inExpressionValues");
			List<Expression> list = new List<Expression>(values.Count());
			foreach (Expression item in values)
			{
				if (ExpressionExtensions.TryGetConstantValue(item, out object constantValue))
				{
					AddValues(constantValue, item, list);
					continue;
				}
				if (ExpressionExtensions.TryGetParameterName(item, out string parameterName) && parameterValues.TryGetValue(parameterName, out object parameterValue))
				{
					ExpandedParameters = true;
					AddValues(parameterValue, item, list);
					continue;
				}
				if (item is ListInitExpression listInitExpression)
				{
					list.AddRange(ExpandValues(listInitExpression.Initializers.SelectMany((ElementInit init) => init.Arguments)));
					continue;
				}
				if (item is NewArrayExpression newArrayExpression)
				{
					list.AddRange(ExpandValues(newArrayExpression.Expressions));
				}
			}
			return list;
		}

		/// <summary>
		/// Adds one value or, for a collection, one literal per element; a value that is not
		/// IEnumerable keeps its original expression.
		/// </summary>
		private static void AddValues(object value, Expression expression, List<Expression> values)
		{
			if (!(value is IEnumerable enumerable))
			{
				values.Add(expression);
				return;
			}
			// The converter is present only when the expression is a ParameterExpression2 whose
			// mapping has one.
			ValueConverter converter = ((expression as ParameterExpression2)?.Mapping)?.Converter;
			Type type = value.GetType();
			// Strings and byte arrays are enumerable but stand for a single value, so the
			// expression itself is kept.
			if (type == typeof(string) || type == typeof(byte[]))
			{
				values.Add(expression);
				return;
			}
			// Null elements are left out of the literals and stand as one null constant below; each
			// remaining element is run through the parameter mapping's converter when there is one,
			// then wrapped as a literal typed from the converted value.
			ValueExpression[] valueExpressions = enumerable.Cast<object>()
				.Where((object v) => v != null)
				.Select((object v) => converter == null ? v : converter.ConvertToProvider(v))
				.Select((object v) => ValueExpression.Create(v, ClrTypeHelpers.GetPrimitiveTypeKind(v.GetType()), 0, v.GetType()))
				.ToArray();
			// ValueConverted is set only on literals that went through the converter.
			if (converter != null)
			{
				foreach (ValueExpression valueExpression in valueExpressions)
				{
					valueExpression.ValueConverted = true;
				}
			}
			// For a parameter bound to [1, null, 2] this adds literals 1 and 2, then one null
			// constant below.
			values.AddRange(valueExpressions);
			// A null element is kept as one null constant, so the caller adds IS NULL for it.
			if (enumerable.Cast<object>().Any((object v) => v == null))
				values.Add(Expression.Constant(null));
		}

		/// <summary>
		/// Keeps non-null constants and parameters whose mapped value is non-null; null constants,
		/// unknown parameters and other expression kinds are dropped, which VisitExtension detects
		/// by the count difference.
		/// </summary>
		private IReadOnlyList<Expression> FilterNonNullValues(IEnumerable<Expression> values)
		{
			List<Expression> list = new List<Expression>(values.Count());
			foreach (Expression item in values)
			{
				if (ExpressionExtensions.TryGetConstantValue(item, out object constantValue) && constantValue != null)
				{
					list.Add(item);
				}
				else if (ExpressionExtensions.TryGetParameterName(item, out string parameterName) && parameterValues.TryGetValue(parameterName, out object parameterValue) && parameterValue != null)
				{
					list.Add(item);
				}
			}
			return list;
		}
	}
}
namespace Devart.Data.DB2.Entity
{
	internal class Db2QueryCompilationContext : RelationalQueryCompilationContext
	{
		public Db2QueryCompilationContext(QueryCompilationContextDependencies dependencies, Microsoft.EntityFrameworkCore.Query.Internal.ILinqOperatorProvider linqOperatorProvider, IQueryMethodProvider queryMethodProvider, bool trackQueryResults)
			: base(dependencies, linqOperatorProvider, queryMethodProvider, trackQueryResults)
		{
		}

		/// <summary>
		/// Reports 128 as the maximum number of parameters for one DB2 query.
		/// </summary>
		public override int ParameterLimit
		{
			get
			{
				return 128;
			}
		}
	}
}
namespace Devart.Common.Entity
{
	/// <summary>
	/// PrimitiveTypeKind predicates used by DB2 column handling.
	/// </summary>
	internal static class Db2ColumnDefinition
	{
		/// <summary>
		/// True for the signed and unsigned byte kinds and for Int16, Int32 and Int64; decimal and
		/// floating kinds return false.
		/// </summary>
		public static bool IsInteger(this PrimitiveTypeKind kind)
		{
			return kind == PrimitiveTypeKind.Int32 || kind == PrimitiveTypeKind.Int64 || kind == PrimitiveTypeKind.Int16 || kind == PrimitiveTypeKind.Byte || kind == PrimitiveTypeKind.SByte;
		}

		public static bool IsSpatial(this PrimitiveTypeKind kind)
		{
			return kind == PrimitiveTypeKind.Geometry || kind == PrimitiveTypeKind.Geography;
		}
	}
}
namespace Devart.Data.DB2.Entity.Migrations
{
	/// <summary>
	/// Supplies the DB2 inspector and operation builder; both casts require the version to be a
	/// Db2VersionInfo, and any other version type throws InvalidCastException.
	/// </summary>
	internal class Db2MigrationSqlGenerator : MigrationsSqlGeneratorBase
	{
		internal Db2MigrationSqlGenerator(IModel model, IRelationalCommandBuilderFactory commandFactory, ISqlGenerationHelper sqlGenerator, IRelationalTypeMapper typeMapper, DateTime timestamp)
			: base(model, commandFactory, sqlGenerator, typeMapper, timestamp)
		{
		}

		protected override EntityTypeMapper CreateSqlScriptBuilder(ProviderVersionBase version)
		{
			return new DB2DatabaseInspector((Db2VersionInfo)version);
		}

		protected override MigrationSqlBuilder CreateOperationTranslator(ProviderVersionBase version)
		{
			return new Db2MigrationOperationBuilder((Db2VersionInfo)version, Model, TypeMapper, Timestamp);
		}
	}
}
namespace Devart.Common.Entity.Migrations
{
	internal abstract class MigrationsSqlGeneratorBase
	{
		private IRelationalCommandBuilderFactory commandBuilderFactory;

		private ISqlGenerationHelper sqlGenerationHelper;

		/// <summary>
		/// Command factory, SQL generator and type mapper must be non-null; the model and timestamp
		/// are stored without checks.
		/// </summary>
		internal MigrationsSqlGeneratorBase(IModel model, IRelationalCommandBuilderFactory commandFactory, ISqlGenerationHelper sqlGenerator, IRelationalTypeMapper typeMapper, DateTime timestamp)
		{
			ArgumentValidator.ThrowIfNull(commandFactory, "commandFactory");
			ArgumentValidator.ThrowIfNull(sqlGenerator, "sqlGenerator");
			ArgumentValidator.ThrowIfNull(typeMapper, "typeMapper");
			commandBuilderFactory = commandFactory;
			sqlGenerationHelper = sqlGenerator;
			TypeMapper = typeMapper;
			Model = model;
			Timestamp = timestamp;
		}

		protected abstract MigrationSqlBuilder CreateOperationTranslator(ProviderVersionBase version);

		protected abstract EntityTypeMapper CreateSqlScriptBuilder(ProviderVersionBase version);

		/// <summary>
		/// Runs in order: translate operations into provider objects, turn them into a script for
		/// the same version, then emit one command per runnable statement.
		/// </summary>
		public IReadOnlyList<MigrationCommand> GenerateCommands(IEnumerable<MigrationOperation> migrationOperations, ProviderVersionBase version)
		{
			if (migrationOperations == null)
			{
				throw new ArgumentNullException("migrationOperations");
			}
			MigrationSqlBuilder translator = CreateOperationTranslator(version);
			List<ProviderObjectBase> list = translator.Generate(migrationOperations);
			ScriptWriter script = CreateSqlScriptBuilder(version).CreateScript(list);
			// Timestamp is replaced with the translator's migration time after Generate, so it
			// reflects the latest GenerateCommands call.
			Timestamp = translator.GetMigrationTime();
			MigrationCommandListBuilder migrationCommandListBuilder = CreateCommandListBuilder(script.GetRunnableStatements().Count);
			foreach (SqlStatement item in script.GetRunnableStatements())
			{
				// Each statement's text is passed in the Name of a TableReference and ended as its
				// own command.
				TableReference command = new TableReference();
				command.Name = item.Text;
				AppendCommand(migrationCommandListBuilder, command);
			}
			return BuildCommandList(migrationCommandListBuilder);
		}

		internal DateTime Timestamp { get; private set; }

		protected IModel Model { get; private set; }

		protected IRelationalTypeMapper TypeMapper { get; private set; }

		private MigrationCommandListBuilder CreateCommandListBuilder(int capacity)
		{
			return new MigrationCommandListBuilder(commandBuilderFactory);
		}

		private void AppendCommand(MigrationCommandListBuilder builder, TableReference command)
		{
			builder.Append(command.Name).EndCommand();
		}

		private IReadOnlyList<MigrationCommand> BuildCommandList(MigrationCommandListBuilder builder)
		{
			return builder.GetCommandList();
		}
	}
}
namespace Devart.Data.DB2.Entity.Migrations
{
	internal class Db2MigrationOperationBuilder : MigrationSqlBuilder
	{
		internal Db2MigrationOperationBuilder(ProviderVersionBase version, IModel model, IRelationalTypeMapper typeMapper, DateTime migrationTime)
			: base(version, model, typeMapper, migrationTime)
		{
		}

		/// <summary>
		/// The old name is normalized as a whole, while the new name's schema part is discarded and
		/// only the quoted bare name is set; for example S.T2 gives a quoted T2.
		/// </summary>
		protected override ProviderObjectBase GenerateRenameTable(RenameTableOperation operation)
		{
			RenameTableSqlOperation rename = GetCommandFactory().NewRenameTable();
			rename.SetOldName(NormalizeName(operation.Name));
			SplitName(operation.NewName, out string schema, out string name);
			rename.SetNewName(QuoteIdentifier(name));
			return rename;
		}

		protected override ColumnDefinition CreateColumnDefinition(ColumnSpec column, bool flag1, bool flag2, bool flag3, bool flag4)
		{
			// The base definition is cast to DB2ColumnDefinition so the column's CLR type can be
			// attached.
			DB2ColumnDefinition definition = (DB2ColumnDefinition)base.CreateColumnDefinition(column, flag1, flag2, flag3, flag4);
			definition.SetClrType(column.GetClrType());
			return definition;
		}

		protected override string GetDefaultLiteral(ColumnDefinition definition, PrimitiveTypeKind kind, int size)
		{
			// Guid columns get no default literal; every other kind defers to the base.
			if (kind == PrimitiveTypeKind.Guid)
			{
				return null;
			}
			return base.GetDefaultLiteral(definition, kind, size);
		}

		protected override string IdentityAnnotationName
		{
			get
			{
				return "Devart.Data.DB2:Autoincrement";
			}
		}

		protected override ProviderObjectBase GenerateCreateIndex(CreateIndexOperation operation)
		{
			CreateIndexSqlOperation create = (CreateIndexSqlOperation)base.GenerateCreateIndex(operation);
			ServerSetting index = (ServerSetting)create.GetIndex();
			// The created index's name is schema-qualified from its table, as are the renamed and
			// dropped names below, so all three use the same form.
			index.SetName(QualifyIndexName(index.GetName(), index.GetTable()));
			return create;
		}

		protected override ProviderObjectBase GenerateRenameIndex(RenameIndexOperation operation)
		{
			RenameIndexSqlOperation rename = (RenameIndexSqlOperation)base.GenerateRenameIndex(operation);
			rename.SetOldName(QualifyIndexName(rename.GetOldName(), rename.GetTable()));
			rename.SetNewName(QualifyIndexName(rename.GetNewName(), rename.GetTable()));
			return rename;
		}

		protected override ProviderObjectBase GenerateDropIndex(DropIndexOperation operation)
		{
			OptionListAction drop = (OptionListAction)base.GenerateDropIndex(operation);
			drop.SetIndexName(QualifyIndexName(drop.GetIndexName(), drop.GetTableName()));
			return drop;
		}

		/// <summary>
		/// Prefixes an unqualified index name with its table's quoted schema; for index IX_A on
		/// table S.T the single dot sits at 1, so the result joins the quoted S with IX_A.
		/// </summary>
		private string QualifyIndexName(string indexName, string tableName)
		{
			if (indexName.IndexOf(".") < 0)
			{
				int dot = tableName.IndexOf(".");
				// The table name must contain exactly one dot, neither first nor last; otherwise,
				// or if the index name already contains a dot, the name is returned unchanged.
				if (dot > 0 && dot + 1 < tableName.Length && dot == tableName.LastIndexOf("."))
				{
					SplitName(tableName, out string schema, out string name);
					if (!string.IsNullOrEmpty(schema))
					{
						return JoinName(QuoteIdentifier(schema), indexName);
					}
				}
			}
			return indexName;
		}

		protected override ValueLiteralFormatter CreateLiteralFormatter()
		{
			return new Db2LiteralFormatter(Db2Version);
		}

		protected override EntityMetadataReader CreateOptions()
		{
			return new DB2SqlProvider(Db2Version);
		}

		protected override EntitySqlGenerator CreateTableBuilderFactory()
		{
			return DB2EntityMetadata.Instance;
		}

		protected override EntityProviderInfo CreateCommandFactory()
		{
			return DB2ProviderServices.Instance;
		}

		protected override EntityScriptBuilder CreateBatchCollection()
		{
			// The script generator is built from the options object, which must be a
			// DB2SqlProvider or the cast throws.
			return new DB2ScriptGenerator((DB2SqlProvider)GetOptions());
		}

		protected override void OnGenerationCompleted()
		{
		}

		protected override string QuoteIdentifier(string name)
		{
			return Db2NameHelper.FormatIdentifier(name);
		}

		protected override string UnquoteIdentifier(string name)
		{
			// Unquoting goes through Db2NameHelper.FormatName, the counterpart of FormatIdentifier
			// used for quoting.
			return Db2NameHelper.FormatName(name);
		}

		private Db2VersionInfo Db2Version
		{
			get
			{
				// Connection info is cast to Db2VersionInfo each time it is read; the literal
				// formatter and SQL provider above both depend on it.
				return (Db2VersionInfo)GetConnectionInfo();
			}
		}
	}
}
