/*
 * Keeps every DB2 connection setting in one DB2ConnectionStringBuilder, which the typed properties
 * read and write by keyword through the base helpers. The public ConnectionString hands out a copy
 * with the password removed. The password is instead written as its own sensitive XML element and
 * put back into the builder when a package loads. Validation requires both a user name and a
 * password before the manager counts as usable.
 */
using System.ComponentModel;
using System.Data;
using System.Xml;
using Devart.Data.DB2;
using Microsoft.SqlServer.Dts.Runtime;
using Devart.SSIS.Common;
using Devart.SSIS.Common.Attributes;

namespace Devart.SSIS.DB2;

/// <summary>
/// Represents a Devart DB2 connection manager.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
[DtsConnection(ConnectionType = "DevartDB2", DisplayName = @"Devart DB2 Connection Manager",
                Description = @"Devart Connection manager for DB2 connections",
                IconResource = DB2ConnectionManager.IconResourceName,
                UITypeName = @"Devart.SSIS.DB2.Design.DB2ConnectionManagerUI," + ProductInfo.AssemblyName + @", Version="
                + ProductInfo.FileVersion + @", Culture=Neutral, PublicKeyToken=09af7300eec23701",
                LocalizationType = typeof(DB2ConnectionManager), ConnectionContact = @"Devart")]
public class DB2ConnectionManager : Common.CommonConnectionManager
{
    /// <summary>
    /// Serves both as the connection-string keyword removed in GetConnectionString and as the XML
    /// element name for the saved password, so save, load and stripping all agree on one name.
    /// </summary>
    private const string PasswordKey = "Password";

    /// <summary>
    /// Big icon image name.
    /// </summary>
    internal const string IconResourceName = @"Devart.SSIS.DB2.Images.db2connmgr.ico";

    /// <summary>
    /// Initializes a new instance of the <see cref="DB2ConnectionManager">DB2ConnectionManager</see> class.
    /// </summary>
    public DB2ConnectionManager()
    {
        // The builder must exist before any property is touched, because every getter and setter
        // indexes it through the base class.
        connStrBuilder = new DB2ConnectionStringBuilder();
    }

    /// <summary>
    /// Gets or sets the name used to connect to server.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("Security")]
    [ResDescription(@"DbConnection_User")]
    public string User
    {
        // Maps to the "User Id" keyword, so a user set here appears under that key in the
        // connection string.
        get { return (string)GetPropertyValue("User Id"); }
        set { UpdateProperty("User Id", value); }
    }

    /// <summary>
    /// Sets the login password.
    /// </summary>
    [Category("Security")]
    [ResDescription(@"DbConnection_Password")]
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    public string Password
    {
        // There is no getter, so the stored password can only be read inside the class through
        // SpecConnStrBuilder.
        set { UpdateProperty("Password", value); }
    }

    /// <summary>
    /// Gets or sets the name of the server to connect to.
    /// </summary>
    [ResDescription(@"DB2Connection_Server")]
    [Category("Source")]
    [RefreshProperties(RefreshProperties.All)]
    public string Server
    {
        get { return (string)GetPropertyValue("Server"); }
        set { UpdateProperty("Server", value); }
    }

    /// <summary>
    /// Gets or sets the database for connection.
    /// </summary>
    [ResDescription(@"DB2Connection_Database")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Source")]
    public string Database
    {
        get { return (string)GetPropertyValue("Database"); }
        set { UpdateProperty("Database", value); }
    }    

    /// <summary>
    /// Gets or sets the persist security info.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName(@"Persist Security Info")]
    [ResDescription(@"DbConnectionString_PersistSecurityInfo")]
    [Category("Security")]
    public bool PersistSecurityInfo
    {
        // The base class reads this same keyword in GetStorableConnectionString to decide whether
        // the password stays in the stored string.
        get { return (bool)GetPropertyValue("Persist Security Info"); }
        set { UpdateProperty("Persist Security Info", value); }
    }

    internal override Common.ComponentHelper Helper
    {
        get { return ConnectionEditorHost.Helper; }
    }

    /// <summary>
    /// Gets root connection XML element name.
    /// </summary>
    protected override string PersisitElement
    {
        // LoadFromXML throws when a saved root element has any other name, so changing this stops
        // existing saved managers from loading.
        get { return "DB2ConnectionManager"; }
    }

    /// <summary>
    /// Gets DBConnectionStringBuilder object.
    /// </summary>
    private DB2ConnectionStringBuilder SpecConnStrBuilder
    {
        // The cast holds because the constructor always assigns a DB2ConnectionStringBuilder to
        // connStrBuilder.
        get { return (DB2ConnectionStringBuilder)connStrBuilder; }
    }

    /// <summary>
    /// Validates connection.
    /// </summary>
    /// <param name="infoEvents">Reference to connection events sincs.</param>
    /// <returns>The success level of connection manager validation.</returns>
    public override DTSExecResult Validate(IDTSInfoEvents infoEvents)
    {
        // The user is checked first, so when both values are missing only the user error is fired.
        if (string.IsNullOrEmpty(User))
        {
            infoEvents.FireError(0, "DB2ConnectionManager", "No user name specified.", string.Empty, 0);
            return DTSExecResult.Failure;
        }

        // The password is read from the builder itself, since the public ConnectionString has
        // already had it removed.
        if (string.IsNullOrEmpty(SpecConnStrBuilder.Password))
        {
            infoEvents.FireError(0, "DB2ConnectionManager", "No login password specified.", string.Empty, 0);
            return DTSExecResult.Failure;
        }

        return DTSExecResult.Success;
    }

    /// <summary>
    /// Initialize new IDbConnection object.
    /// </summary>
    /// <returns>Return initialized IDbConnection object.</returns>
    protected override IDbConnection InitializeConnection()
    {
        // Uses the builder's full string, password included, not the stripped ConnectionString.
        // The connection is returned unopened.
        return new DB2Connection(connStrBuilder.ConnectionString);
    }

    /// <summary>
    /// Update connection string.
    /// </summary>
    /// <param name="value">New value of connection string.</param>
    protected override void UpdateConnectionString(string value)
    {
        // Assigning ConnectionString replaces every key in the builder, so a password set earlier
        // is lost unless the new value carries one. LoadFromXML therefore restores the password
        // only after this call.
        connStrBuilder.ConnectionString = value;
    }

    /// <summary>
    /// Gets copy of connection string.
    /// </summary>
    /// <returns>Connection string.</returns>
    protected override string GetConnectionString()
    {
        // Works on a copy so removing the key leaves the real password in connStrBuilder. For
        // example, "Server=h;User Id=u;Password=p" comes out as "Server=h;User Id=u".
        DB2ConnectionStringBuilder normConnStrBuilder = new DB2ConnectionStringBuilder(connStrBuilder.ConnectionString);
        normConnStrBuilder.Remove(DB2ConnectionManager.PasswordKey);
        return normConnStrBuilder.ConnectionString;
    }

    /// <summary>
    /// Loads Sensitive data from XML.
    /// </summary>
    /// <param name="root">Secure information XML element.</param>
    protected override void LoadSecurityInfoFromXml(XmlElement root)
    {
        // If no password element exists, the builder's current password is left unchanged.
        XmlNode passwordNode = root.SelectSingleNode(DB2ConnectionManager.PasswordKey);
        if (passwordNode != null)
        {
            SpecConnStrBuilder.Password = passwordNode.InnerText;
        }
    }

    /// <summary>
    /// Saves Sensitive information to XML.
    /// </summary>
    /// <param name="doc">XML Document, report to this element.</param>
    /// <param name="root">Report security information is root element.</param>
    protected override void SaveSecurityInfoToXml(XmlDocument doc, XmlElement root)
    {
        XmlNode passwordNode = null;
        // An empty password writes no element, and a later load then leaves the password as it
        // was.
        if (!string.IsNullOrEmpty(SpecConnStrBuilder.Password))
        {
            passwordNode = CreateSecurityXmlNode(doc, DB2ConnectionManager.PasswordKey, SpecConnStrBuilder.Password);
            root.AppendChild(passwordNode);
        }
    }
}
