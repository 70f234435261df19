/*
 * What the data tools need to know about a DB2 data source: quoting and separators are fixed, the
 * product, version, default catalog and default schema are read from the open connection.
 */
using System;
using Microsoft.VisualStudio.Data;

namespace Devart.Data.DB2.Vs.DDEX
{
  internal class DB2DataSourceInformation : DataSourceInformation
  {
    public DB2DataSourceInformation(DataConnection connection)
      : base(connection)
    {
      AddProperty("DataSourceProduct", "DB2");
      AddProperty("IdentifierOpenQuote", "\"");
      AddProperty("IdentifierCloseQuote", "\"");
      AddProperty("CatalogSeparator", ".");
      AddProperty("SchemaSeparator", ".");
      AddProperty("ParameterPrefix", "@");
      AddProperty("SupportsAnsi92Sql", true);
      AddProperty("SupportsQuotedIdentifierParts", true);
    }

    /// <summary>
    /// Without a connection, or for any other property, the value is null.
    /// </summary>
    protected override object RetrieveValue(string propertyName)
    {
      if (Connection == null)
        return null;
      DB2Connection conn = Connection.GetLockedProviderObject() as DB2Connection;
      try
      {
        switch (propertyName)
        {
          case "DataSourceName":
            return new DB2ConnectionStringBuilder(conn.ConnectionString).Server;
          case "DataSourceVersion":
            return conn.ServerVersion;
          case "DefaultCatalog":
            return conn.Database;
          case "DefaultSchema":
            using (DB2Command cmd = new DB2Command("SELECT CURRENT SCHEMA FROM SYSIBM.SYSDUMMY1", conn))
              return Convert.ToString(cmd.ExecuteScalar()).TrimEnd();
          default:
            return base.RetrieveValue(propertyName);
        }
      }
      finally
      {
        Connection.UnlockProviderObject();
      }
    }
  }
}
