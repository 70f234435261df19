/*
 * Provides the DB2 dialect of the script generator. It turns one column alteration into separate
 * SET DATA TYPE, nullability and default statements, plus a REORG call for the default server
 * type. It writes computed columns and tablespace suffixes, uses RENAME TABLE and RENAME INDEX,
 * and turns every constraint drop into DROP PRIMARY KEY. It enables sequences and adds
 * AUTHORIZATION from configuration to CREATE SCHEMA. Drops of tables, foreign keys and schemas add
 * error code 42704 to the statement being written, before the Visit method ends it.
 */
namespace Devart.Data.DB2.Entity
{
	using System.Text;
	using global::Devart.Common.Entity;
	using global::Devart.Data.DB2.Entity.Configuration;

	internal class Db2SqlGenerator2 : SqlGeneratorBase
	{
		internal Db2SqlGenerator2(Db2VersionInfo versionInfo) : base(versionInfo)
		{
		}

		/// <summary>
		/// The cast throws InvalidCastException for any column that is not a Db2ColumnDefinition.
		/// Three statements follow, each ended separately. Example: a non-nullable column Qty of
		/// DECIMAL(10,2) with no default gives "… ALTER COLUMN Qty SET DATA TYPE DECIMAL(10,2)",
		/// then "… SET NOT NULL", then "… SET DEFAULT NULL".
		/// </summary>
		public override void VisitAlterColumn(ProcedureNode action)
		{
			Db2ColumnDefinition column = (Db2ColumnDefinition)action.GetColumn();

			WriteAlterTable(action.GetTableName());
			GetWriter().Append(AlterColumnKeyword());
			GetWriter().Append(column.GetName());
			GetWriter().Append(" SET DATA TYPE ");
			GetWriter().Append(column.ServerType);
			EndStatement();

			WriteAlterTable(action.GetTableName());
			GetWriter().Append(AlterColumnKeyword());
			GetWriter().Append(column.GetName());
			GetWriter().Append(column.IsNullable ? " DROP NOT NULL" : " SET NOT NULL");
			EndStatement();

			WriteAlterTable(action.GetTableName());
			GetWriter().Append(AlterColumnKeyword());
			GetWriter().Append(column.GetName());
			GetWriter().Append(" SET DEFAULT ");
			GetWriter().Append(column.DefaultValue == null ? "NULL" : column.DefaultValue);
			EndStatement();

			// Adds a fourth statement only when the target is the default server type.
			ReorgTable(action.GetTableName());
		}

		/// <summary>
		/// A computed expression returns early, so that column gets no default, nullability or
		/// check. NOT NULL is written only for non-nullable columns, and nullable ones write
		/// nothing. Checks are always written inline here, whatever SupportsInlineCheck returns.
		/// Example: "Total DECIMAL GENERATED ALWAYS AS (Qty * Price)".
		/// </summary>
		protected override void WriteColumnDefinition(StoreColumn storeColumn)
		{
			Db2ColumnDefinition column = (Db2ColumnDefinition)storeColumn;
			GetWriter().Append(column.GetName());
			GetWriter().Append(" ");
			GetWriter().Append(column.ServerType);

			if (!string.IsNullOrEmpty(column.GetComputedExpression()))
			{
				GetWriter().Append(" GENERATED ALWAYS AS (");
				GetWriter().Append(column.GetComputedExpression());
				GetWriter().Append(")");
				return;
			}

			if (column.DefaultValue != null)
			{
				GetWriter().Append(" DEFAULT ");
				GetWriter().Append(column.DefaultValue);
			}
			if (!column.IsNullable)
			{
				GetWriter().Append(" ");
				GetWriter().Append(NullabilityText(column.IsNullable));
			}
			if (string.IsNullOrEmpty(column.CheckConstraintExpression) && string.IsNullOrEmpty(column.CheckConstraintColumnRestriction))
			{
				return;
			}
			if (!string.IsNullOrEmpty(column.CheckConstraintName))
			{
				GetWriter().Append(" CONSTRAINT ");
				GetWriter().Append(column.CheckConstraintName);
			}
			GetWriter().Append(" CHECK (");
			if (!string.IsNullOrEmpty(column.CheckConstraintExpression))
			{
				GetWriter().Append(column.CheckConstraintExpression);
			}
			else
			{
				GetWriter().Append(column.GetName());
				GetWriter().Append(" ");
				GetWriter().Append(column.CheckConstraintColumnRestriction);
			}
			GetWriter().Append(")");
		}

		/// <summary>
		/// The trailing spaces are needed because the base writes the column text directly after
		/// these keywords.
		/// </summary>
		protected override string AddKeyword()
		{
			return "ADD ";
		}

		protected override string AlterColumnKeyword()
		{
			return "ALTER COLUMN ";
		}

		protected override string DropColumnKeyword()
		{
			return "DROP COLUMN ";
		}

		/// <summary>
		/// For any other server type nothing is written and no statement is added.
		/// </summary>
		private void ReorgTable(string tableName)
		{
			if (GetVersionInfo().ServerType != Db2TargetKind.Default)
			{
				return;
			}
			GetWriter().Append("CALL SYSPROC.ADMIN_CMD('REORG TABLE ");
			GetWriter().Append(tableName);
			GetWriter().Append("')");
			EndStatement();
		}

		/// <summary>
		/// Example: tablespace TS1 and index tablespace IX1 give " IN TS1 INDEX IN IX1"; all empty
		/// settings give an empty suffix. 120 is only the builder's starting capacity.
		/// </summary>
		protected override string CreateTableSuffix(TableNode action)
		{
			DB2DatabaseTable table = (DB2DatabaseTable)action.Table;
			StringBuilder suffix = new StringBuilder(120);
			if (!string.IsNullOrEmpty(table.Tablespace))
			{
				suffix.Append(" IN ");
				suffix.Append(table.Tablespace);
			}
			if (!string.IsNullOrEmpty(table.IndexTablespace))
			{
				suffix.Append(" INDEX IN ");
				suffix.Append(table.IndexTablespace);
			}
			if (!string.IsNullOrEmpty(table.LongTablespace))
			{
				suffix.Append(" LONG IN ");
				suffix.Append(table.LongTablespace);
			}
			if (table.NotLoggedInitially)
			{
				suffix.Append(" NOT LOGGED INITIALLY");
			}
			return suffix.ToString();
		}

		/// <summary>
		/// The error code is added to the statement the writer still holds, before VisitDropTable
		/// ends it.
		/// </summary>
		protected override void WriteDropTable(DbTableNode action)
		{
			base.WriteDropTable(action);
			GetWriter().GetStatement().ErrorCodes.Add(42704);
		}

		protected override void WriteRenameTable(SequenceNode action)
		{
			GetWriter().Append("RENAME TABLE ");
			GetWriter().Append(action.GetName());
			GetWriter().Append(" TO ");
			GetWriter().Append(action.GetNewName());
		}

		/// <summary>
		/// The constraint name is ignored, so every constraint drop becomes "ALTER TABLE T", a line
		/// break, then "DROP PRIMARY KEY".
		/// </summary>
		protected override void WriteDropConstraintName(string constraintName)
		{
			GetWriter().Append("DROP PRIMARY KEY");
		}

		protected override void WriteDropForeignKey(string tableName, string foreignKeyName)
		{
			base.WriteDropForeignKey(tableName, foreignKeyName);
			GetWriter().GetStatement().ErrorCodes.Add(42704);
		}

		protected override void WriteCreateIndex(ValueHolderBase index)
		{
			base.WriteCreateIndex(index);
		}

		protected override void AppendRenameIndex(ExtendedPropertyNode action)
		{
			GetWriter().Append("RENAME INDEX ");
			GetWriter().Append(action.GetName());
			GetWriter().Append(" TO ");
			GetWriter().Append(action.GetNewName());
		}

		/// <summary>
		/// Overriding the base throw makes these four sequence operations work in DB2, using the
		/// shared Write*Sequence helpers.
		/// </summary>
		public override void VisitCreateSequence(PrimaryKeyNode action)
		{
			WriteCreateSequence(action.GetSequence());
			EndStatement();
		}

		public override void VisitAlterSequence(CheckNode action)
		{
			WriteAlterSequence(action.GetSequence());
			EndStatement();
		}

		public override void VisitRestartSequence(DefaultNode action)
		{
			WriteRestartSequence(action.GetSequence(), true);
			EndStatement();
		}

		public override void VisitDropSequence(NullableNode action)
		{
			WriteDropSequence(action);
			EndStatement();
		}

		protected override string CreateKeyword()
		{
			return "CREATE SCHEMA";
		}

		/// <summary>
		/// AUTHORIZATION is added only when the configured value is non-empty, and it is read from
		/// configuration on each call.
		/// </summary>
		protected override void WriteCreateSchema(string schemaName)
		{
			base.WriteCreateSchema(schemaName);
			if (!string.IsNullOrEmpty(DB2EntityProviderConfig.Instance.DatabaseScript.Schema.Authorization))
			{
				GetWriter().Append(" AUTHORIZATION ");
				GetWriter().Append(DB2EntityProviderConfig.Instance.DatabaseScript.Schema.Authorization);
			}
		}

		protected override string DropKeyword()
		{
			return "DROP SCHEMA";
		}

		/// <summary>
		/// Example: schema S gives "DROP SCHEMA S RESTRICT", with error code 42704 added to the
		/// statement.
		/// </summary>
		protected override void WriteDropSchema(string schemaName)
		{
			base.WriteDropSchema(schemaName);
			GetWriter().Append(" RESTRICT");
			GetWriter().GetStatement().ErrorCodes.Add(42704);
		}

		protected override TransientErrorDetectorBase CreateResult()
		{
			return new DB2ErrorDetector(GetVersionInfo());
		}

		/// <summary>
		/// The cast holds because the only constructor takes a Db2VersionInfo.
		/// </summary>
		private Db2VersionInfo GetVersionInfo()
		{
			return (Db2VersionInfo)Provider;
		}
	}
}
