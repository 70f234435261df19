/*
 * The provider side of the shared SSIS components. Each provider supplies one helper (its names,
 * the source editor, icons, identifier quoting, the schema of a query or table and the mapping of
 * a schema row to a pipeline data type); the shared source, destination and connection manager
 * bases reach the provider only through it. Also acquires the open connection a component works
 * on and formats the components' messages.
 */
using System;
using System.Data;
using System.Drawing;
using System.Globalization;
using Devart.SSIS.Common.Design;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Devart.SSIS.Common
{
  internal abstract class ComponentHelper
  {
    /// <summary>
    /// Message for a column whose provider type has no pipeline data type; {0} is the type and
    /// {1} the column.
    /// </summary>
    protected const string UnsupportedTypeMessage = "The data type {0} of the column {1} is not supported.";

    public abstract string ProviderName { get; }

    public abstract string ConnectionType { get; }

    public abstract string Identifier { get; }

    public abstract string Description { get; }

    public abstract int SortOrder { get; }

    public abstract string ShortName { get; }

    /// <summary>
    /// The connection type the provider's connection manager registers, e.g. "DevartDB2".
    /// </summary>
    protected string ConnectionTypeName
    {
      get { return "Devart" + ProviderName; }
    }

    protected string ComponentIdentifier
    {
      get { return "Devart.SSIS." + ProviderName; }
    }

    /// <summary>
    /// Embedded name of the connection manager's large icon, e.g.
    /// "Devart.SSIS.DB2.Images.db2connmgr.ico".
    /// </summary>
    protected string IconResourceName
    {
      get { return "Devart.SSIS." + ProviderName + ".Images." + ProviderName.ToLowerInvariant() + "connmgr.ico"; }
    }

    public abstract ConnectionManagerEditor CreateEditor(IServiceProvider serviceProvider, IDTSComponentMetaData100 metaData, Microsoft.SqlServer.Dts.Runtime.Variables variables, Microsoft.SqlServer.Dts.Runtime.Connections connections, bool isSource);

    /// <summary>
    /// Column schema of a query (isTable false) or of a table (isTable true), read without rows.
    /// </summary>
    public abstract DataTable GetSchemaTable(string commandText, IDbConnection connection, bool isTable);

    /// <summary>
    /// Pipeline data type, length, scale, precision and code page of one schema table row.
    /// </summary>
    public abstract void MapColumnType(out string columnName, out DataType dataType, out int length, out int scale, out int precision, out int codePage, DataRow row);

    public abstract string QuoteIdentifier(string name);

    public abstract string UnquoteIdentifier(string name);

    public abstract string[] GetTableNames(IDbConnection connection);

    public abstract Icon ComponentIcon();

    public abstract Icon ComponentIconLarge();

    /// <summary>
    /// The connection of the component's first runtime connection, opened if the manager handed
    /// it out closed.
    /// </summary>
    internal static IDbConnection AcquireConnection(IDTSComponentMetaData100 metaData, object transaction)
    {
      if (metaData.RuntimeConnectionCollection.Count == 0 || metaData.RuntimeConnectionCollection[0].ConnectionManager == null)
        throw new InvalidOperationException(FormatMessage("The component {0} has no connection manager.", metaData.Name));

      IDbConnection connection = (IDbConnection)metaData.RuntimeConnectionCollection[0].ConnectionManager.AcquireConnection(transaction);
      if (connection.State != ConnectionState.Open)
        connection.Open();
      return connection;
    }

    /// <summary>
    /// Hands a connection from AcquireConnection back to its manager.
    /// </summary>
    internal static void ReleaseConnection(IDTSComponentMetaData100 metaData, IDbConnection connection)
    {
      if (connection != null && metaData.RuntimeConnectionCollection.Count > 0 && metaData.RuntimeConnectionCollection[0].ConnectionManager != null)
        metaData.RuntimeConnectionCollection[0].ConnectionManager.ReleaseConnection(connection);
    }

    public static string FormatMessage(string format, params object[] args)
    {
      return string.Format(CultureInfo.CurrentCulture, format, args);
    }

    public static string Format(string format, params object[] args)
    {
      return string.Format(CultureInfo.InvariantCulture, format, args);
    }
  }
}
