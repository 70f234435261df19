/*
 * Answers schema queries for the database provider. The Functions and FunctionParameters
 * collections are built here by calling the server's catalog procedures. Every other collection
 * goes to the native connection, and the result is then reshaped: DataTypes gets standard column
 * names, the parameter marker format is rewritten, and rows are appended that announce the two
 * extra collections and their restrictions. The base class receives an XML metadata stream read
 * from an embedded resource.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Reflection;
using System.Resources;
using Devart.Common;
using Devart.Data.DB2.Devart.Data.Keywords;

namespace Devart.Data.DB2
{
  internal class DB2MetaDataProvider : SchemaProviderBase
  {
    private const StringComparison NameComparison = StringComparison.InvariantCultureIgnoreCase;

    public DB2MetaDataProvider(string providerName, string providerVersion)
      : base(DB2MetaDataProvider.GetMetaDataStream(), providerName, providerVersion)
    {
    }

    /// <summary>
    /// Collection names are compared ignoring case. Functions and FunctionParameters return before
    /// the session cast, so they never use internalConnection.
    /// </summary>
    public override DataTable GetSchema2(DbConnection connection, InternalConnection internalConnection, string collectionName, string[] restrictions)
    {
      CommonUtils.a((IDbConnection) connection);
      if (string.Equals(collectionName, MetaDataCollectionNames.Functions, StringComparison.InvariantCultureIgnoreCase))
        return this.GetFunctions(connection, restrictions);
      if (string.Equals(collectionName, MetaDataCollectionNames.FunctionParameters, StringComparison.InvariantCultureIgnoreCase))
        return this.GetFunctionParameters(connection, restrictions);
      ConnectionSession session = (ConnectionSession) internalConnection;
      // Empty restriction strings are set to null in the caller's own array, so the native
      // provider reads them as no filter.
      if (restrictions != null)
      {
        for (int index = 0; index < restrictions.Length; ++index)
        {
          if (string.IsNullOrEmpty(restrictions[index]))
            restrictions[index] = (string) null;
        }
      }
      DataTable schema = ((DbConnection) session.GetNativeConnection()).GetSchema(collectionName, restrictions);
      if (string.Equals(collectionName, MetaDataCollectionNames.DataTypes, StringComparison.InvariantCultureIgnoreCase))
      {
        // The native DataTypes table uses its own column names. These standard columns are added
        // and filled from them row by row, so both sets of names appear in the result. IsBestMatch
        // is true for every row.
        schema.Columns.Add("TypeName", typeof (string));
        schema.Columns.Add("IsLong", typeof (bool));
        schema.Columns.Add("ProviderDbType", typeof (int));
        schema.Columns.Add("DataType", typeof (string));
        schema.Columns.Add("IsBestMatch", typeof (bool));
        schema.Columns.Add("ColumnSize", typeof (int));
        schema.Columns.Add("IsFixedLength", typeof (bool));
        schema.Columns.Add("CreateParameters", typeof (string));
        foreach (DataRow row in (InternalDataCollectionBase) schema.Rows)
        {
          row["TypeName"] = row["SQL_TYPE_NAME"];
          row["IsLong"] = (object) DataTypeHelper.IsLargeObjectType(row["SQL_TYPE_NAME"].ToString());
          row["ProviderDbType"] = row["PROVIDER_TYPE"];
          row["DataType"] = row["FRAMEWORK_TYPE"];
          row["IsBestMatch"] = (object) true;
          row["ColumnSize"] = row["COLUMN_SIZE"];
          row["IsFixedLength"] = (object) DataTypeHelper.IsFixedLengthType(row["SQL_TYPE_NAME"].ToString());
          row["CreateParameters"] = row["CREATE_PARAMS"];
        }
      }
      if (string.Equals(collectionName, MetaDataCollectionNames.DataSourceInformation, StringComparison.InvariantCultureIgnoreCase) && schema.Columns.Contains("ParameterMarkerFormat"))
      {
        // The native column is read-only, and assigning to a read-only column throws, so the flag
        // is cleared first. Every row gets "{0}", which puts the bare parameter name in the
        // marker.
        schema.Columns["ParameterMarkerFormat"].ReadOnly = false;
        foreach (DataRow row in (InternalDataCollectionBase) schema.Rows)
          row["ParameterMarkerFormat"] = (object) "{0}";
      }
      // The counts 3 and 4 match the number of Restrictions rows added for each collection below.
      if (string.Equals(collectionName, MetaDataCollectionNames.MetaDataCollections, StringComparison.InvariantCultureIgnoreCase))
      {
        DataRow row1 = schema.NewRow();
        row1["CollectionName"] = (object) MetaDataCollectionNames.Functions;
        row1["NumberOfRestrictions"] = (object) 3;
        schema.Rows.Add(row1);
        DataRow row2 = schema.NewRow();
        row2["CollectionName"] = (object) MetaDataCollectionNames.FunctionParameters;
        row2["NumberOfRestrictions"] = (object) 4;
        schema.Rows.Add(row2);
      }
      // Functions takes catalog, schema and name, and FunctionParameters adds parameter name.
      // Every restriction except the catalog defaults to "%".
      if (string.Equals(collectionName, MetaDataCollectionNames.Restrictions, StringComparison.InvariantCultureIgnoreCase))
      {
        DataRow row1 = schema.NewRow();
        row1["CollectionName"] = (object) MetaDataCollectionNames.Functions;
        row1["RestrictionName"] = (object) "CATALOG_NAME";
        row1["RestrictionNumber"] = (object) 1;
        schema.Rows.Add(row1);
        DataRow row2 = schema.NewRow();
        row2["CollectionName"] = (object) MetaDataCollectionNames.Functions;
        row2["RestrictionName"] = (object) "SCHEMA_NAME";
        row2["RestrictionDefault"] = (object) "%";
        row2["RestrictionNumber"] = (object) 2;
        schema.Rows.Add(row2);
        DataRow row3 = schema.NewRow();
        row3["CollectionName"] = (object) MetaDataCollectionNames.Functions;
        row3["RestrictionName"] = (object) "PROC_NAME";
        row3["RestrictionDefault"] = (object) "%";
        row3["RestrictionNumber"] = (object) 3;
        schema.Rows.Add(row3);
        DataRow row4 = schema.NewRow();
        row4["CollectionName"] = (object) MetaDataCollectionNames.FunctionParameters;
        row4["RestrictionName"] = (object) "CATALOG_NAME";
        row4["RestrictionNumber"] = (object) 1;
        schema.Rows.Add(row4);
        DataRow row5 = schema.NewRow();
        row5["CollectionName"] = (object) MetaDataCollectionNames.FunctionParameters;
        row5["RestrictionName"] = (object) "SCHEMA_NAME";
        row5["RestrictionDefault"] = (object) "%";
        row5["RestrictionNumber"] = (object) 2;
        schema.Rows.Add(row5);
        DataRow row6 = schema.NewRow();
        row6["CollectionName"] = (object) MetaDataCollectionNames.FunctionParameters;
        row6["RestrictionName"] = (object) "PROC_NAME";
        row6["RestrictionDefault"] = (object) "%";
        row6["RestrictionNumber"] = (object) 3;
        schema.Rows.Add(row6);
        DataRow row7 = schema.NewRow();
        row7["CollectionName"] = (object) MetaDataCollectionNames.FunctionParameters;
        row7["RestrictionName"] = (object) "PARM_NAME";
        row7["RestrictionDefault"] = (object) "%";
        row7["RestrictionNumber"] = (object) 4;
        schema.Rows.Add(row7);
      }
      return schema;
    }

    /// <summary>
    /// If the resource is absent, this returns null and the base constructor receives that null.
    /// </summary>
    private static Stream GetMetaDataStream()
    {
      return Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.Data.DB2.xml");
    }

    /// <summary>
    /// Restrictions map by position: 0 is catalog, 1 is schema and 2 is function name. They are
    /// copied into four slots, so missing trailing positions read as null. An array longer than
    /// four makes CopyTo throw.
    /// </summary>
    private DataTable GetFunctions(DbConnection connection, string[] restrictions)
    {
      DataTable table = new DataTable("Functions");
      table.Columns.Add("FUNCTION_CATALOG", typeof (string));
      table.Columns.Add("FUNCTION_SCHEMA", typeof (string));
      table.Columns.Add("FUNCTION_NAME", typeof (string));
      table.Columns.Add("REMARKS", typeof (string));
      string[] strArray = new string[4];
      if (restrictions != null)
        restrictions.CopyTo((Array) strArray, 0);
      using (DB2Command command = (DB2Command) connection.CreateCommand())
      {
        // An empty schema or name becomes a database null, which the procedure reads as no filter.
        // Any other value is unquoted first.
        command.SetCommandText("CALL SYSIBM.SQLFUNCTIONS(@CATALOG, @SCHEMA, @NAME, NULL)");
        command.GetParameters().a("@CATALOG", (object) DB2MetaDataProvider.GetCatalogName(connection, strArray[0]));
        command.GetParameters().a("@SCHEMA", string.IsNullOrEmpty(strArray[1]) ? (object) (string) null : (object) DataTypeHelper.Unquote(strArray[1]));
        command.GetParameters().a("@NAME", string.IsNullOrEmpty(strArray[2]) ? (object) (string) null : (object) DataTypeHelper.Unquote(strArray[2]));
        using (DB2DataReader reader = command.ExecuteDb2Reader())
        {
          while (reader.Read())
          {
            DataRow row = table.NewRow();
            row["FUNCTION_CATALOG"] = reader.GetValueByName("FUNCTION_CAT");
            row["FUNCTION_SCHEMA"] = reader.GetValueByName("FUNCTION_SCHEM");
            row["FUNCTION_NAME"] = reader.GetValueByName("FUNCTION_NAME");
            row["REMARKS"] = reader.GetValueByName("REMARKS");
            table.Rows.Add(row);
          }
        }
      }
      return table;
    }

    /// <summary>
    /// Takes four positional restrictions (catalog, schema, function, parameter) with the same null
    /// and unquoting rules as GetFunctions. Unlike GetFunctions, it lets the adapter create the
    /// columns from the procedure's result set.
    /// </summary>
    private DataTable GetFunctionParameters(DbConnection connection, string[] restrictions)
    {
      DataTable dataTable = new DataTable("FunctionParameters");
      string[] strArray = new string[4];
      if (restrictions != null)
        restrictions.CopyTo((Array) strArray, 0);
      using (DB2Command command = (DB2Command) connection.CreateCommand())
      {
        command.SetCommandText("CALL SYSIBM.SQLFUNCTIONCOLS(@CATALOG, @SCHEMA, @FUNCTION, @PARAMETER, NULL)");
        command.GetParameters().a("@CATALOG", (object) DB2MetaDataProvider.GetCatalogName(connection, strArray[0]));
        command.GetParameters().a("@SCHEMA", string.IsNullOrEmpty(strArray[1]) ? (object) (string) null : (object) DataTypeHelper.Unquote(strArray[1]));
        command.GetParameters().a("@FUNCTION", string.IsNullOrEmpty(strArray[2]) ? (object) (string) null : (object) DataTypeHelper.Unquote(strArray[2]));
        command.GetParameters().a("@PARAMETER", string.IsNullOrEmpty(strArray[3]) ? (object) (string) null : (object) DataTypeHelper.Unquote(strArray[3]));
        new DB2DataAdapter(command).Fill(dataTable);
      }
      // The renames need the procedure to return these exact column names. The type columns are
      // renamed to match the DataTypes naming.
      dataTable.Columns["FUNCTION_CAT"].ColumnName = "FUNCTION_CATALOG";
      dataTable.Columns["FUNCTION_SCHEM"].ColumnName = "FUNCTION_SCHEMA";
      dataTable.Columns["DATA_TYPE"].ColumnName = "SQL_TYPE";
      dataTable.Columns["TYPE_NAME"].ColumnName = "SQL_TYPE_NAME";
      dataTable.Columns.Add("PROVIDER_TYPE", typeof (short));
      dataTable.Columns.Add("PROVIDER_TYPE_NAME", typeof (string));
      // Each SQL type name is parsed into the provider's type enum. PROVIDER_TYPE stores the
      // enum's numeric value and PROVIDER_TYPE_NAME its name.
      foreach (DataRow dataRow in (InternalDataCollectionBase) dataTable.Rows)
      {
        DB2Type db2Type = DataTypeMapper.ParseTypeName(dataRow["SQL_TYPE_NAME"] as string);
        dataRow["PROVIDER_TYPE"] = (object) Convert.ToInt16((object) db2Type);
        dataRow["PROVIDER_TYPE_NAME"] = (object) db2Type.ToString();
      }
      return dataTable;
    }

    /// <summary>
    /// Returns null, meaning no catalog filter, when no catalog is given, or when the catalog
    /// equals connection.Database exactly and the server type is not "AS". Otherwise an unquoted
    /// name is upper-cased and a quoted one is passed unchanged. The equality check is
    /// case-sensitive: with Database "SAMPLE", the catalog "sample" does not match and comes back
    /// as "SAMPLE", while "SAMPLE" itself yields null.
    /// </summary>
    private static string GetCatalogName(DbConnection connection, string catalog)
    {
      return catalog == null || catalog == connection.Database && ((DB2Connection) connection).GetServerType() != "AS" ? (string) null : (!catalog.StartsWith("\"") ? catalog.ToUpper() : catalog);
    }
  }
}
