using System;
using System.Data;
using System.Data.Common;
using Devart.Common.Web.Providers;

namespace Devart.Data.DB2.Web.Providers
{
  public class DB2DatabaseManager : DbDatabaseManager
  {    
    public DB2DatabaseManager(string connectionString) : base(connectionString) 
    { 
    }

    public override string SchemaName 
    {      
      get 
      {
        // Current Schema from the connection string is used when it is set; otherwise the user id
        // serves as the schema name.
        if (!string.IsNullOrEmpty(stringBuilder["Current Schema"] as string))
          return stringBuilder["Current Schema"] as string;
        return stringBuilder["user id"] as string;

      } 
    }

    public override object ReadField(IDataReader reader, int i, DbType dbType)
    {
      switch (dbType)
      {
        // Guids are stored as character strings and parsed back here. A null or non-string value
        // makes the Guid constructor throw.
        case DbType.Guid:
          string strValue = reader.GetValue(i) as string;
          return new Guid(strValue);

        default:
          return reader.GetValue(i);
      }

    }

    protected override System.Data.Common.DbProviderFactory providerFactory
    {
      get 
      { 
        return DB2ProviderFactory.Instance; 
      }
    }

    protected override string GetParameterPlaceHolder()
    {
      return "@";
    }
    protected override string FormatParameterName(string name)
    {
      if (!name.StartsWith("@"))
        return "@" + name;
      else
        return name;
    }

    protected override void ApplyParameterInfo(DbParameter parameter, DbType dbType, object value)
    {
      DB2Parameter param = (DB2Parameter)parameter;

      switch (dbType)
      {
        // Booleans are stored as SMALLINT 0 or 1, matching the IsConfirmed check constraint.
        case DbType.Boolean:
          param.DB2Type = DB2Type.SmallInt;
          param.Value = (bool)value ? 1 : 0;
          break;

        case DbType.Binary:
          param.DB2Type = DB2Type.Blob;
          param.Value = value;
          break;

        // Guids are sent as CHAR in the default "D" format, which is 36 characters with hyphens.
        case DbType.Guid:
          param.DB2Type = DB2Type.Char;
          param.Value = ((Guid)value).ToString();
          break;
        default:
          param.DbType = dbType;
          param.Value = value;
          break;
      }

    }

    internal override bool CheckTableExist(string tableName)
    {
      OpenConnectionIfNeeded();

      // The schema restriction array is catalog, schema, table, type. Only the schema and table
      // are restricted.
      return Connection.GetSchema("Tables", new string[4] { null, SchemaName, tableName, null }).Rows.Count > 0;
    }

    internal override DataTable GetColumns(string tableName)
    {
      OpenConnectionIfNeeded();

      return Connection.GetSchema("Columns", new string[3] { null, SchemaName, tableName });
    }

    /// <summary>
    /// Uses another manager's connection without opening it first, so that connection must already
    /// be open.
    /// </summary>
    internal bool CheckTableExist(DbDatabaseManager dbManager, string tableName)
    {
      return dbManager.Connection.GetSchema("Tables", new string[4] { null, SchemaName, tableName, null }).Rows.Count > 0;
    }


  }

}
