/*
 * Serves as the shared base for the connection managers. It holds a connection-string builder that
 * subclasses create and fill, and routes the public ConnectionString through overridable get and
 * update hooks. Saving writes a root element named by PersisitElement with a ConnectionString
 * child, then lets the subclass add sensitive children. Loading checks the root name, sets the
 * connection string, and only then restores the sensitive values. Each AcquireConnection call
 * makes a new connection from the subclass, and ReleaseConnection closes it.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Xml;
using Microsoft.SqlServer.Dts.Runtime;

namespace Devart.SSIS.Common;

/// <summary>
/// Represents a Devart connection manager.
/// </summary>
public abstract class CommonConnectionManager : ConnectionManagerBase, IDTSComponentPersist
{
    /// <summary>
    /// One name shared by SaveToXML and LoadFromXML, so a saved connection string is found again on
    /// load.
    /// </summary>
    private const string ConnectionStringElement = "ConnectionString";

    /// <summary>
    /// Subclasses must assign this in their constructor. UpdateProperty, GetPropertyValue and
    /// GetStorableConnectionString all index it without a null check.
    /// </summary>
    protected System.Data.Common.DbConnectionStringBuilder connStrBuilder;

    internal abstract ComponentHelper Helper
    {
        get;
    }

    /// <summary>
    /// Gets or sets the connection string.
    /// </summary>
    /// <value></value>
    [RefreshProperties(RefreshProperties.All)]
    public override string ConnectionString
    {
        // Goes through GetConnectionString, so a subclass decides what callers and SaveToXML see;
        // the DB2 manager removes the password here.
        get { return GetConnectionString(); }
        set { UpdateConnectionString(value); }
    }

    /// <summary>
    /// Gets root connection XML element name.
    /// </summary>
    protected virtual string PersisitElement
    {
        get { return "DbConnectionManager"; }
    }

    /// <summary>
    /// Acquires a IDbConnection object.
    /// </summary>
    /// <returns>IDbConnection object.</returns>
    public override object AcquireConnection(object txn)
    {
        // The transaction argument is ignored, and every call returns a new connection object
        // rather than a shared one.
        return InitializeConnection();
    }

    /// <summary>
    /// Releases the connection.
    /// </summary>
    /// <param name="connection">Connection object.</param>
    public override void ReleaseConnection(object connection)
    {
        // The cast throws InvalidCastException for anything that is not an IDbConnection; a null
        // argument passes and is skipped.
        IDbConnection conn = (IDbConnection)connection;
        if (conn != null)
        {
            // Close connection if open
            if (conn.State != ConnectionState.Closed)
            {
                conn.Close();
            }

            conn = null;
        }
    }

    internal string GetStorableConnectionString()
    {
        // The key must exist in the builder and hold a bool, or the cast fails. When it is true
        // the full string including the password is returned; otherwise the stripped string from
        // GetConnectionString is used.
        if ((bool)connStrBuilder["Persist Security Info"])
        {
            return connStrBuilder.ConnectionString;
        }

        return GetConnectionString();
    }

    /// <summary>
    /// Initialize new IDbConnection object.
    /// </summary>
    /// <returns>Return initialized IDbConnection object.</returns>
    protected abstract IDbConnection InitializeConnection();

    /// <summary>
    /// Loads the package into XML.
    /// </summary>
    /// <param name="root">The package.</param>
    /// <param name="infoEvents">Info events</param>
    public void LoadFromXML(XmlElement root, IDTSInfoEvents infoEvents)
    {
        // A root element with any other name throws before any setting changes, so a mismatched
        // element never partly overwrites this manager.
        if (root.Name != PersisitElement)
        {
            throw new Exception(ComponentHelper.Format(@"Persisted element is not of type {0}.", PersisitElement));
        }

        XmlNode node = root.SelectSingleNode(CommonConnectionManager.ConnectionStringElement);
        if (node != null)
        {
            // This is set before LoadSecurityInfoFromXml because updating the connection string
            // may replace the whole builder content and would erase a password restored first.
            ConnectionString = node.InnerText;
        }

        LoadSecurityInfoFromXml(root);
    }

    /// <summary>
    /// Saves the package in XML format.
    /// </summary>
    /// <param name="doc">The Xml document.</param>
    /// <param name="infoEvents">Info events</param>
    public void SaveToXML(XmlDocument doc, IDTSInfoEvents infoEvents)
    {
        // The root element is filled with its children first and appended to the document only at
        // the end.
        XmlElement dbConnectionManager = doc.CreateElement(string.Empty, PersisitElement, string.Empty);

        XmlNode node = doc.CreateNode(XmlNodeType.Element, CommonConnectionManager.ConnectionStringElement, string.Empty);
        // Uses the ConnectionString getter, so the stripped form a subclass returns is what gets
        // persisted here.
        node.InnerText = ConnectionString;

        dbConnectionManager.AppendChild(node);

        SaveSecurityInfoToXml(doc, dbConnectionManager);

        doc.AppendChild(dbConnectionManager);
    }

    /// <summary>
    /// Update connection string.
    /// </summary>
    /// <param name="value">New value of connection string.</param>
    protected virtual void UpdateConnectionString(string value)
    {
    }

    /// <summary>
    /// Gets copy of connection string.
    /// </summary>
    /// <returns>Connection string.</returns>
    protected virtual string GetConnectionString()
    {
        // Returns an empty string by default, so a subclass that does not override this saves and
        // exposes an empty connection string.
        return string.Empty;
    }

    /// <summary>
    /// Add Sensitive data to ConnecStr Builder.
    /// </summary>
    protected virtual void AddSecurityInfoToConnStrBuilder()
    {
    }

    /// <summary>
    /// Loads Sensitive data from XML.
    /// </summary>
    /// <param name="root">Secure information XML element.</param>
    protected virtual void LoadSecurityInfoFromXml(XmlElement root)
    {
    }

    /// <summary>
    /// Saves Sensitive information to XML.
    /// </summary>
    /// <param name="doc">XML Document, report to this element.</param>
    /// <param name="root">Report security information is root element.</param>
    protected virtual void SaveSecurityInfoToXml(XmlDocument doc, XmlElement root)
    {
    }

    /// <summary>
    /// Updates property of Connectionstring.
    /// </summary>
    /// <param name="propertyName">Property name.</param>
    /// <param name="value">New value of property.</param>
    protected void UpdateProperty(string propertyName, object value)
    {
        // Writes through the builder's indexer; the change shows up in the next ConnectionString
        // read and in connections created afterwards.
        connStrBuilder[propertyName] = value;
    }

    /// <summary>
    /// Gets value of propert from ConnectionString.
    /// </summary>
    /// <param name="propertyName">Property name.</param>
    /// <returns>Return value of property.</returns>
    protected object GetPropertyValue(string propertyName)
    {
        return connStrBuilder[propertyName];
    }

    /// <summary>
    /// Creates secure information node.
    /// </summary>
    /// <param name="doc">XML Document, report to this element.</param>
    /// <param name="nodeName">Node name.</param>
    /// <param name="text">Secure text.</param>
    /// <returns>Instance of <see cref="XmlNode">XmlNode</see>.</returns>
    protected XmlNode CreateSecurityXmlNode(XmlDocument doc, string nodeName, string text)
    {
        // SSIS handles elements carrying Sensitive="1" according to the package protection level,
        // which is how the password is kept out of the plain settings.
        XmlAttribute isSensitiveAttribute = doc.CreateAttribute("Sensitive");
        isSensitiveAttribute.Value = "1";

        XmlNode securityNode = doc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
        securityNode.Attributes.Append(isSensitiveAttribute);
        securityNode.InnerText = text;

        return securityNode;
    }
}
