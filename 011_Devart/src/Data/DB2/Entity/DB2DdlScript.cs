/*
 * DB2's side of the DDL action model: its DDL settings (DB2SqlProvider), statement sink
 * (DB2ScriptGenerator), description and action factories (DB2EntityMetadata.Instance,
 * DB2ProviderServices.Instance), the writer that turns actions into DB2 statements (DB2DatabaseInspector)
 * and its script (DB2DdlScript), which is also the history table's initialization script. Names reach the
 * writer already quoted; values of the data operations reach it already written as literals by
 * the migrations builder.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity
{
  /// <summary>
  /// DB2 names of tables, constraints and indexes are up to 128 bytes long on every server kind;
  /// DB2 has one identity column per table, made only for key columns here, and drops foreign keys
  /// by name.
  /// </summary>
  internal class DB2SqlProvider : EntityMetadataReader
  {
    /// <summary>
    /// The one limit returned for identifiers, constraint names and index names alike.
    /// </summary>
    private const int NameLength = 128;

    public DB2SqlProvider(ProviderVersionBase version)
    {
      this.Version = version;
    }

    public ProviderVersionBase Version { get; private set; }

    public override int MaxIdentifierLength { get { return NameLength; } }
    public override int MaxConstraintNameLength { get { return NameLength; } }
    public override int MaxIndexNameLength { get { return NameLength; } }
    public override bool CanDropForeignKeys { get { return true; } }
    public override bool DropForeignKeysEnabled { get { return true; } }
    public override bool IncludeSchemaName { get { return true; } }

    /// <summary>
    /// With both answers false, identity columns are limited to one per table and only on key
    /// columns.
    /// </summary>
    public override bool AllowsNonKeyIdentity() { return false; }
    public override bool AllowsManyIdentityColumns() { return false; }
    public override bool KeepsPrincipalTableSchema() { return true; }
    public override bool KeepsIndexTableSchema() { return true; }
    public override bool PutsNewIndexInTableSchema() { return true; }
    public override bool PutsDroppedIndexInTableSchema() { return true; }
  }

  /// <summary>
  /// Passes the DB2 settings to the base builder, which receives statements under the limits and
  /// rules they report.
  /// </summary>
  internal class DB2ScriptGenerator : EntityScriptBuilder
  {
    public DB2ScriptGenerator(DB2SqlProvider settings)
      : base(settings)
    {
    }
  }

  /// <summary>
  /// A DB2 column of a table description; SetClrType records the column's CLR type.
  /// </summary>
  internal class DB2ColumnDefinition : ColumnDefinition
  {
    public System.Type ClrType { get; private set; }

    public void SetClrType(System.Type value)
    {
      this.ClrType = value;
    }
  }

  /// <summary>
  /// The description factory; columns are DB2ColumnDefinition and indexes ServerSetting objects.
  /// </summary>
  internal class DB2EntityMetadata : EntitySqlGenerator
  {
    /// <summary>
    /// A single shared factory; it holds no fields, so every caller can use the same instance.
    /// </summary>
    internal static readonly DB2EntityMetadata Instance = new DB2EntityMetadata();

    public override ColumnDefinition NewColumn()
    {
      return new DB2ColumnDefinition();
    }

    /// <summary>
    /// Indexes are described by ServerSetting objects, which the writer reads through
    /// ProviderSettingBase (IsUnique, Name, Table, Columns).
    /// </summary>
    public override ProviderSettingBase NewIndex()
    {
      return new ServerSetting();
    }
  }

  /// <summary>
  /// The action factory.
  /// </summary>
  internal class DB2ProviderServices : EntityProviderInfo
  {
    internal static readonly DB2ProviderServices Instance = new DB2ProviderServices();
  }

  /// <summary>
  /// A DB2 script: its run passes over the SQLSTATEs that a statement lists (42704, an undefined
  /// object, on DROP). The history table needs no preparation on DB2: CREATE TABLE of a table in
  /// a schema that does not exist creates the schema implicitly, so its script has no statements.
  /// </summary>
  internal class DB2DdlScript : ScriptWriter
  {
    /// <summary>
    /// The numeric form of SQLSTATE 42704. Statements added with this code have that error passed
    /// over when the script runs.
    /// </summary>
    internal const int UndefinedObject = 42704;

    public DB2DdlScript(Db2VersionInfo version)
    {
      this.Version = version;
    }

    public Db2VersionInfo Version { get; private set; }

    /// <summary>
    /// Only DB2BulkException errors are examined, and their SQLSTATE must parse as an int. For
    /// example, "42704" becomes 42704 and is skipped if the statement listed it. A state containing
    /// letters fails TryParse and is never skipped, and neither is any other exception type.
    /// </summary>
    protected override bool IsIgnorable(SqlStatement statement, System.Exception exception)
    {
      DB2BulkException error = exception as DB2BulkException;
      int code;
      return error != null && int.TryParse(error.SqlState, out code) && statement.ErrorCodes.Contains(code);
    }
  }

  /// <summary>
  /// Writes the DDL actions as DB2 statements.
  /// </summary>
  internal class DB2DatabaseInspector : EntityTypeMapper
  {
    private readonly Db2VersionInfo version;

    public DB2DatabaseInspector(Db2VersionInfo version)
    {
      this.version = version;
    }

    /// <summary>
    /// Each writer holds the script it is created with, and every statement it writes is appended
    /// there.
    /// </summary>
    protected override DbExpressionVisitor CreateWriter(ScriptWriter script)
    {
      return new Writer(script);
    }

    protected override ScriptWriter NewScript()
    {
      return new DB2DdlScript(this.version);
    }

    private sealed class Writer : BaseDbVisitor
    {
      private readonly ScriptWriter script;

      public Writer(ScriptWriter script)
      {
        this.script = script;
      }

      /// <summary>
      /// Statements added without codes have an empty ErrorCodes list, so IsIgnorable never matches
      /// them.
      /// </summary>
      private void Add(string sql, params int[] errorCodes)
      {
        this.script.AddStatement(sql, errorCodes);
      }

      /// <summary>
      /// A null list counts as empty. For example, ["A", "B"] gives "A, B".
      /// </summary>
      private static string List(IEnumerable<string> names)
      {
        return string.Join(", ", (names ?? Enumerable.Empty<string>()).ToArray());
      }

      /// <summary>
      /// name type [NOT NULL] [GENERATED ALWAYS AS (...) | DEFAULT ...]; the store type of an
      /// identity column already carries its identity clause.
      /// </summary>
      private static string Column(ColumnDefinition column)
      {
        // For example, name ID, store type INTEGER, not nullable, default 0 gives "ID INTEGER NOT
        // NULL DEFAULT 0". When both a computed expression and a default are set, only the
        // GENERATED clause is written.
        StringBuilder sql = new StringBuilder();
        sql.Append(column.Name).Append(' ').Append(column.StoreType);
        if (!column.IsNullable)
          sql.Append(" NOT NULL");
        if (!string.IsNullOrEmpty(column.ComputedExpression))
          sql.Append(" GENERATED ALWAYS AS (").Append(column.ComputedExpression).Append(')');
        else if (!string.IsNullOrEmpty(column.DefaultExpression))
          sql.Append(" DEFAULT ").Append(column.DefaultExpression);
        return sql.ToString();
      }

      private static string Constraint(string name)
      {
        // A null or empty name yields nothing, leaving the constraint unnamed in the statement.
        // "FK_A" yields "CONSTRAINT FK_A "; the trailing space joins it to the keyword that
        // follows.
        return string.IsNullOrEmpty(name) ? string.Empty : "CONSTRAINT " + name + " ";
      }

      /// <summary>
      /// DB2 has no SET DEFAULT rule; such a key gets NO ACTION.
      /// </summary>
      private static string OnDelete(KeyDefinition rule)
      {
        // Only members c, d and e get their own rule; every other value of KeyDefinition falls to
        // NO ACTION.
        switch (rule)
        {
          case KeyDefinition.c:
            return " ON DELETE CASCADE";
          case KeyDefinition.d:
            return " ON DELETE RESTRICT";
          case KeyDefinition.e:
            return " ON DELETE SET NULL";
          default:
            return " ON DELETE NO ACTION";
        }
      }

      private static string ForeignKey(TableDefinition foreignKey)
      {
        // For example, a key named FK_O on CUSTOMER_ID referencing CUSTOMERS (ID) with rule c
        // gives "CONSTRAINT FK_O FOREIGN KEY (CUSTOMER_ID) REFERENCES CUSTOMERS (ID) ON DELETE
        // CASCADE".
        return Constraint(foreignKey.GetName()) + "FOREIGN KEY (" + List(foreignKey.GetItems()) + ") REFERENCES " +
          foreignKey.GetTableName() + " (" + List(foreignKey.GetColumns()) + ")" + OnDelete(foreignKey.GetUniqueKey());
      }

      /// <summary>
      /// The literal text NULL becomes IS NULL, because "= NULL" never matches a row in SQL. For
      /// example, columns [ID, NAME] with row values ["1", "NULL"] give "ID = 1 AND NAME IS NULL".
      /// Only the exact uppercase text is treated this way.
      /// </summary>
      private static string Condition(string[] columns, string[,] values, int row)
      {
        List<string> parts = new List<string>();
        for (int i = 0; i < columns.Length; i++)
        {
          string value = values[row, i];
          parts.Add(value == "NULL" ? columns[i] + " IS NULL" : columns[i] + " = " + value);
        }
        return string.Join(" AND ", parts.ToArray());
      }

      public override void Visit(CreateTableCommand action)
      {
        TableDescription table = action.GetTable();
        // Column definitions come first, then the primary key, unique constraints and foreign
        // keys, all in one comma-separated list inside a single CREATE TABLE.
        List<string> parts = table.GetColumns().Select(Column).ToList();
        if (table.PrimaryKey != null)
          parts.Add(Constraint(table.PrimaryKey.GetName()) + "PRIMARY KEY (" + List(table.PrimaryKey.GetItems()) + ")");
        foreach (ProviderSettingBase unique in table.GetUniqueConstraints())
          parts.Add(Constraint(unique.Name) + "UNIQUE (" + List(unique.Columns) + ")");
        foreach (TableDefinition foreignKey in table.GetForeignKeys())
          parts.Add(ForeignKey(foreignKey));
        this.Add("CREATE TABLE " + table.GetName() + " (" + string.Join(", ", parts.ToArray()) + ")");
      }

      public override void Visit(ThreeLabelBoolAction action)
      {
        // The 42704 code lets the drop of a table that does not exist pass instead of stopping the
        // script.
        this.Add("DROP TABLE " + action.Name, DB2DdlScript.UndefinedObject);
      }

      public override void Visit(RenameTableSqlOperation action)
      {
        this.Add("RENAME TABLE " + action.GetOldName() + " TO " + action.GetNewName());
      }

      public override void Visit(AddColumnCommand action)
      {
        this.Add("ALTER TABLE " + action.GetTable() + " ADD COLUMN " + Column(action.GetColumn()));
      }

      /// <summary>
      /// The type, the null rule and the default are each set by their own statement.
      /// </summary>
      public override void Visit(AlterColumnCommand action)
      {
        ColumnDefinition column = action.GetColumn();
        ColumnDefinition old = action.GetOldColumn();
        // When the old column is null, all three statements are written. For example, changing
        // VARCHAR(50) NULL to VARCHAR(100) NOT NULL with the same default gives SET DATA TYPE and
        // SET NOT NULL, but no default statement.
        string alter = "ALTER TABLE " + action.GetTable() + " ALTER COLUMN " + column.Name;
        if (old == null || old.StoreType != column.StoreType)
          this.Add(alter + " SET DATA TYPE " + column.StoreType);
        if (old == null || old.IsNullable != column.IsNullable)
          this.Add(alter + (column.IsNullable ? " DROP NOT NULL" : " SET NOT NULL"));
        // Identity columns skip this step, since their identity clause is carried in the store
        // type. An empty new default writes DROP DEFAULT.
        if (!column.IsIdentity && (old == null || old.DefaultExpression != column.DefaultExpression))
          this.Add(alter + (string.IsNullOrEmpty(column.DefaultExpression) ? " DROP DEFAULT" : " SET DEFAULT " + column.DefaultExpression));
      }

      public override void Visit(DropColumnCommand action)
      {
        this.Add("ALTER TABLE " + action.GetTable() + " DROP COLUMN " + action.GetColumn());
      }

      public override void Visit(RenameColumnCommand action)
      {
        this.Add("ALTER TABLE " + action.GetTable() + " RENAME COLUMN " + action.GetOldName() + " TO " + action.GetNewName());
      }

      public override void Visit(AddPrimaryKeyCommand action)
      {
        BasicEntity key = action.GetPrimaryKey();
        this.Add("ALTER TABLE " + key.GetTable() + " ADD " + Constraint(key.GetName()) + "PRIMARY KEY (" + List(key.GetItems()) + ")");
      }

      public override void Visit(ThreeTextAction action)
      {
        // Without a key name the key is dropped as DROP PRIMARY KEY; with one, as a named
        // constraint.
        this.Add("ALTER TABLE " + action.Table + (string.IsNullOrEmpty(action.KeyName) ? " DROP PRIMARY KEY" : " DROP CONSTRAINT " + action.KeyName));
      }

      public override void Visit(AddForeignKeyCommand action)
      {
        TableDefinition foreignKey = action.GetForeignKey();
        this.Add("ALTER TABLE " + foreignKey.GetTable() + " ADD " + ForeignKey(foreignKey));
      }

      public override void Visit(ItemListAction action)
      {
        // Listed with 42704, so dropping a constraint that is already gone does not stop the
        // script.
        this.Add("ALTER TABLE " + action.TableName + " DROP CONSTRAINT " + action.Name, DB2DdlScript.UndefinedObject);
      }

      public override void Visit(CreateIndexSqlOperation action)
      {
        ProviderSettingBase index = action.GetIndex();
        this.Add("CREATE " + (index.IsUnique ? "UNIQUE " : string.Empty) + "INDEX " + index.Name + " ON " + index.Table + " (" + List(index.Columns) + ")");
      }

      public override void Visit(OptionListAction action)
      {
        // Unlike the table, constraint and schema drops, this statement lists no ignorable code.
        this.Add("DROP INDEX " + action.GetIndexName());
      }

      public override void Visit(RenameIndexSqlOperation action)
      {
        this.Add("RENAME INDEX " + action.GetOldName() + " TO " + action.GetNewName());
      }

      /// <summary>
      /// Shared by CREATE and ALTER SEQUENCE. For example, GetDepth 1, GetParentId null,
      /// GetModifiedId 100 and GetIsDeleted false give " INCREMENT BY 1 NO MINVALUE MAXVALUE 100 NO
      /// CYCLE".
      /// </summary>
      private static string SequenceOptions(VersionedRecord sequence)
      {
        StringBuilder sql = new StringBuilder();
        sql.Append(" INCREMENT BY ").Append(sequence.GetDepth());
        sql.Append(sequence.GetParentId().HasValue ? " MINVALUE " + sequence.GetParentId().Value : " NO MINVALUE");
        sql.Append(sequence.GetModifiedId().HasValue ? " MAXVALUE " + sequence.GetModifiedId().Value : " NO MAXVALUE");
        sql.Append(sequence.GetIsDeleted() ? " CYCLE" : " NO CYCLE");
        return sql.ToString();
      }

      public override void Visit(CreateSequenceCommand action)
      {
        VersionedRecord sequence = action.GetSequence();
        // GetVersion supplies the START WITH value; ALTER below omits it and RESTART uses it
        // instead.
        this.Add("CREATE SEQUENCE " + sequence.GetName() + " START WITH " + sequence.GetVersion() + SequenceOptions(sequence));
      }

      public override void Visit(AlterSequenceCommand action)
      {
        VersionedRecord sequence = action.GetSequence();
        this.Add("ALTER SEQUENCE " + sequence.GetName() + SequenceOptions(sequence));
      }

      public override void Visit(RestartSequenceCommand action)
      {
        VersionedRecord sequence = action.GetSequence();
        this.Add("ALTER SEQUENCE " + sequence.GetName() + " RESTART WITH " + sequence.GetVersion());
      }

      public override void Visit(SequenceDropCommand action)
      {
        // RESTRICT makes DB2 refuse the drop while other objects depend on the sequence.
        this.Add("DROP SEQUENCE " + action.Name + " RESTRICT");
      }

      public override void Visit(CodeActiveAction action)
      {
        // The action's SQL text is added unchanged as one statement.
        this.Add(action.Code);
      }

      public override void Visit(RequiredTextAction action)
      {
        this.Add("CREATE SCHEMA " + action.Name);
      }

      public override void Visit(DropSchemaCommand action)
      {
        // RESTRICT makes DB2 refuse to drop a schema that still contains objects; a missing schema
        // is passed over through 42704.
        this.Add("DROP SCHEMA " + action.Name + " RESTRICT", DB2DdlScript.UndefinedObject);
      }

      public override void Visit(CommentCommand action)
      {
        // Text goes into the script as a comment, not as a statement to run.
        this.script.AddComment(action.CommentText);
      }

      public override void Visit(NameTableAction action)
      {
        // All rows become one multi-row INSERT. For example, a 2x2 table [1, 'a'], [2, 'b'] gives
        // "VALUES (1, 'a'), (2, 'b')". Without Names there is no column list, so values follow the
        // table's column order.
        string[,] values = action.NameTable;
        List<string> rows = new List<string>();
        for (int row = 0; row < values.GetLength(0); row++)
        {
          List<string> items = new List<string>();
          for (int column = 0; column < values.GetLength(1); column++)
            items.Add(values[row, column]);
          rows.Add("(" + string.Join(", ", items.ToArray()) + ")");
        }
        string columns = action.Names != null ? " (" + List(action.Names) + ")" : string.Empty;
        this.Add("INSERT INTO " + action.GetValue() + columns + " VALUES " + string.Join(", ", rows.ToArray()));
      }

      public override void Visit(AliasedNameTableAction action)
      {
        // Writes one UPDATE per row of Table. Names and Table select the row through Condition,
        // while Aliases and AliasTable supply the new values of the same row index.
        for (int row = 0; row < action.Table.GetLength(0); row++)
        {
          List<string> sets = new List<string>();
          for (int column = 0; column < action.Aliases.Length; column++)
            sets.Add(action.Aliases[column] + " = " + action.AliasTable[row, column]);
          this.Add("UPDATE " + action.GetValue() + " SET " + string.Join(", ", sets.ToArray()) + " WHERE " + Condition(action.Names, action.Table, row));
        }
      }

      public override void Visit(ValueTableAction action)
      {
        // Writes one DELETE per row, each matching its key columns through Condition, so a NULL
        // key value is compared with IS NULL.
        for (int row = 0; row < action.ValueTable.GetLength(0); row++)
          this.Add("DELETE FROM " + action.GetValue() + " WHERE " + Condition(action.Values, action.ValueTable, row));
      }
    }
  }
}
