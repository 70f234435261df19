/*
 * Base SQL generator for Entity Framework Core updates, adding argument checks and overridable
 * hooks around the standard INSERT, UPDATE and DELETE text. Each statement is followed by the
 * statement terminator unless a subclass turns it off. When a spatial service is registered and
 * any column being written is spatial, the UPDATE SET list is built here so that parameter
 * placeholders go through an overridable hook. Delete operations can also append an affected-count
 * select, which changes the result set mapping returned to the framework.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JetBrains.Annotations;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;

namespace Devart.Common.Entity
{
	internal abstract class EntityUpdateSqlGenerator : UpdateSqlGenerator
	{
		[CanBeNull]
		protected IRelationalTypeMapper typeMapper;

		private ProviderVersionBase generationHelper;

		protected abstract string GetTypeName([NotNull] PrimitiveTypeKind kind);

		public EntityUpdateSqlGenerator(UpdateSqlGeneratorDependencies dependencies, IRelationalTypeMapper typeMapper)
			: base(dependencies)
		{
			this.typeMapper = typeMapper;
			// The mapper must be an EntityTypeMapper2; any other type makes the cast throw. Its
			// Storage is kept as the generation helper.
			GenerationHelper = ((EntityTypeMapper2)(object)typeMapper).Storage;
		}

		protected override void AppendInsertCommand(StringBuilder commandStringBuilder, [NotNull] string name, [CanBeNull] string schema, [NotNull] IReadOnlyList<ColumnModification> writeOperations)
		{
			ArgumentValidator.ThrowIfNull(commandStringBuilder, "commandStringBuilder");
			ArgumentValidator.ThrowIfNullOrWhiteSpace(name, "name");
			ArgumentValidator.ThrowIfNull(writeOperations, "writeOperations");
			// Header, VALUES keyword and value list are written in SQL order. The terminator
			// follows only when AppendTerminatorAfterInsert allows it.
			AppendInsertCommandHeader(commandStringBuilder, name, schema, writeOperations);
			AppendValuesHeader(commandStringBuilder, writeOperations);
			AppendValues(commandStringBuilder, writeOperations);
			if (AppendTerminatorAfterInsert)
			{
				commandStringBuilder.Append(SqlGenerationHelper.StatementTerminator).AppendLine();
			}
		}

		protected override void AppendValues(StringBuilder commandStringBuilder, IReadOnlyList<ColumnModification> operations)
		{
			ArgumentValidator.ThrowIfNull(commandStringBuilder, "commandStringBuilder");
			ArgumentValidator.ThrowIfNull(operations, "operations");
			base.AppendValues(commandStringBuilder, operations);
		}

		protected virtual bool AppendTerminatorAfterInsert
		{
			get
			{
				return true;
			}
		}

		protected override void AppendUpdateCommand(StringBuilder commandStringBuilder, [NotNull] string name, [CanBeNull] string schema, [NotNull] IReadOnlyList<ColumnModification> writeOperations, [NotNull] IReadOnlyList<ColumnModification> conditionOperations)
		{
			ArgumentValidator.ThrowIfNull(commandStringBuilder, "commandStringBuilder");
			ArgumentValidator.ThrowIfNullOrWhiteSpace(name, "name");
			ArgumentValidator.ThrowIfNull(writeOperations, "writeOperations");
			ArgumentValidator.ThrowIfNull(conditionOperations, "conditionOperations");
			AppendUpdateCommandHeader(commandStringBuilder, name, schema, writeOperations);
			AppendWhereClause(commandStringBuilder, conditionOperations);
			if (AppendTerminatorAfterUpdate)
			{
				commandStringBuilder.Append(SqlGenerationHelper.StatementTerminator).AppendLine();
			}
		}

		protected override void AppendUpdateCommandHeader(StringBuilder commandStringBuilder, [NotNull] string name, [CanBeNull] string schema, [NotNull] IReadOnlyList<ColumnModification> operations)
		{
			ArgumentValidator.ThrowIfNull(commandStringBuilder, "commandStringBuilder");
			ArgumentValidator.ThrowIfNullOrWhiteSpace(name, "name");
			ArgumentValidator.ThrowIfNull(operations, "operations");
			// The custom path is taken only if a spatial service is registered and at least one
			// column is spatial. Otherwise the base class builds the header.
			if (EntitySpatialServices.HasDefault && operations.Any((ColumnModification o) => IsSpatialColumn(o)))
			{
				commandStringBuilder.Append("UPDATE ");
				SqlGenerationHelper.DelimitIdentifier(commandStringBuilder, name, schema);
				commandStringBuilder.Append(" SET ");
				bool isFirst = true;
				foreach (ColumnModification column in operations)
				{
					if (isFirst)
					{
						isFirst = false;
					}
					else
					{
						// Comma and equals text come from the registered operator format, so
						// spacing follows the provider.
						commandStringBuilder.Append(ProviderRegistry.GetSqlOperatorFormat().GetComma());
					}
					SqlGenerationHelper.DelimitIdentifier(commandStringBuilder, column.ColumnName);
					commandStringBuilder.Append(ProviderRegistry.GetSqlOperatorFormat().GetEqual());
					// Columns without a current-value parameter are written inline as SQL
					// literals; the rest get a placeholder built from their parameter name.
					if (!column.UseCurrentValueParameter)
					{
						AppendSqlLiteral(commandStringBuilder, column.Value, column.Property);
					}
					else
					{
						string placeholder = SqlGenerationHelper.GenerateParameterNamePlaceholder(column.ParameterName);
						AppendParameterPlaceholder(placeholder, commandStringBuilder, column);
					}
				}
			}
			else
			{
				base.AppendUpdateCommandHeader(commandStringBuilder, name, schema, operations);
			}
		}

		protected virtual bool AppendTerminatorAfterUpdate
		{
			get
			{
				return true;
			}
		}

		[NotNull]
		public override ResultSetMapping AppendDeleteOperation([NotNull] StringBuilder commandStringBuilder, [NotNull] ModificationCommand command, int commandPosition)
		{
			ArgumentValidator.ThrowIfNull(commandStringBuilder, "commandStringBuilder");
			ArgumentValidator.ThrowIfNull(command, "command");
			// Only condition columns go into the WHERE clause; written and read columns are
			// ignored for a delete.
			ColumnModification[] conditionOperations = command.ColumnModifications.Where((ColumnModification o) => o.IsCondition).ToArray();
			AppendDeleteCommand(commandStringBuilder, command.TableName, command.Schema, (IReadOnlyList<ColumnModification>)conditionOperations);
			// With the affected-count select, the framework reads the count from this statement's
			// result set (LastInResultSet). Without it, NoResultSet tells the framework to expect
			// none.
			if (RequiresAffectedCountSelect)
			{
				AppendSelectAffectedCountCommand(commandStringBuilder, command.TableName, command.Schema, commandPosition);
				return ResultSetMapping.LastInResultSet;
			}
			return ResultSetMapping.NoResultSet;
		}

		protected override void AppendDeleteCommand(StringBuilder commandStringBuilder, [NotNull] string name, [CanBeNull] string schema, [NotNull] IReadOnlyList<ColumnModification> conditionOperations)
		{
			ArgumentValidator.ThrowIfNull(commandStringBuilder, "commandStringBuilder");
			ArgumentValidator.ThrowIfNullOrWhiteSpace(name, "name");
			ArgumentValidator.ThrowIfNull(conditionOperations, "conditionOperations");
			AppendDeleteCommandHeader(commandStringBuilder, name, schema);
			AppendWhereClause(commandStringBuilder, conditionOperations);
			if (AppendTerminatorAfterDelete)
			{
				commandStringBuilder.Append(SqlGenerationHelper.StatementTerminator).AppendLine();
			}
		}

		protected virtual bool AppendTerminatorAfterDelete
		{
			get
			{
				return true;
			}
		}

		public virtual bool IsDeleteColumn(ColumnModification column)
		{
			return true;
		}

		public virtual bool HasOriginalValue(ColumnModification column)
		{
			object originalValue = column.OriginalValue;
			// Both null and DBNull count as having no original value.
			return originalValue != null && originalValue != DBNull.Value;
		}

		protected static bool IsSpatialColumn(ColumnModification column)
		{
			if (!EntitySpatialServices.HasDefault)
			{
				return false;
			}
			// A column is spatial if its property's CLR type, with Nullable unwrapped, is a
			// spatial type, or if its current value is a provider value the service accepts. Both
			// tests need a registered service.
			return column.Property != null && EntitySpatialServices.Default.IsAllowedClrType(ClrTypeHelpers.GetNonNullableType(column.Property.ClrType)) || (column.Value != null && EntitySpatialServices.Default.IsAllowedProviderValue(column.Value));
		}

		[NotNull]
		protected virtual void AppendParameterPlaceholder([NotNull] string placeholder, StringBuilder commandStringBuilder, ColumnModification column)
		{
			// Subclasses override this to wrap spatial parameters, for example in a conversion
			// call; the default writes the bare placeholder.
			commandStringBuilder.Append(placeholder);
		}

		private void AppendSqlLiteral(StringBuilder commandStringBuilder, object value, [CanBeNull] IProperty property)
		{
			RelationalTypeMapping mapping = null;
			if (property != null)
			{
				// The property's own mapping is preferred, so configured column types shape the
				// literal. The value's CLR type is used only when there is no property or no
				// mapping for it.
				mapping = Dependencies.TypeMappingSource.FindMapping(property);
			}
			if (mapping == null)
			{
				mapping = Dependencies.TypeMappingSource.GetMappingForValue(value);
			}
			commandStringBuilder.Append(mapping.GenerateProviderValueSqlLiteral(value));
		}

		protected virtual bool RequiresAffectedCountSelect
		{
			get
			{
				return false;
			}
		}

		protected bool IsKeyColumn(ColumnModification column)
		{
			return column.IsKey;
		}

		protected bool IsKeyReadOnly(ColumnModification column)
		{
			// True for a key column that is read back after the statement but not written by it.
			return column.IsKey && !column.IsWrite && column.IsRead;
		}

		protected string GetColumnName(ColumnModification column)
		{
			return column.ColumnName;
		}

		protected virtual void AppendSeparator([NotNull] StringBuilder commandStringBuilder)
		{
			// Multiline formats separate with a line break, others with one space.
			// AppendSeparatorIfRequired writes a break in multiline mode and nothing otherwise.
			if (ProviderRegistry.GetSqlOperatorFormat().GetMultilineStatements())
			{
				commandStringBuilder.AppendLine();
			}
			else
			{
				commandStringBuilder.Append(' ');
			}
		}

		protected void AppendSeparatorIfRequired(StringBuilder commandStringBuilder)
		{
			if (ProviderRegistry.GetSqlOperatorFormat().GetMultilineStatements())
			{
				AppendSeparator(commandStringBuilder);
			}
		}

		internal ProviderVersionBase GenerationHelper
		{
			get
			{
				return generationHelper;
			}
			private set
			{
				generationHelper = value;
			}
		}
	}
}
