/*
 * What a designer needs to know about the provider's connections: ConnectionHelperService makes
 * connections and the connection editor form and lists the connection strings of the project's
 * configuration file; DesignConnection is one connection as the designers show it (an inline string
 * or a stored setting, with its connection component).
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Xml;

namespace Devart.Common.Design
{
  public enum SourceType
  {
    Inline,
    AppConfig,
    Settings
  }

  public class DesignConnection
  {
    private string connectionString;
    private string name;
    private string propertyReference;
    private SourceType sourceType;
    private string storedConnectionStringName;
    private DbConnection connectionComponent;
    private string caption;

    public DesignConnection(string connectionString, string name, string propertyReference, SourceType sourceType, string storedConnectionStringName, DbConnection connectionComponent)
    {
      this.connectionString = connectionString ?? string.Empty;
      this.name = name;
      this.propertyReference = propertyReference;
      this.sourceType = sourceType;
      this.storedConnectionStringName = storedConnectionStringName;
      this.connectionComponent = connectionComponent;
      this.caption = name;
    }

    public string ConnectionString
    {
      get { return connectionString; }
      set { connectionString = value ?? string.Empty; }
    }

    public string Name
    {
      get { return name; }
      set { name = value; }
    }

    /// <summary>
    /// The expression that reads a stored setting; null for an inline string.
    /// </summary>
    public string PropertyReference
    {
      get { return propertyReference; }
      set { propertyReference = value; }
    }

    public SourceType SourceType
    {
      get { return sourceType; }
      set { sourceType = value; }
    }

    public string StoredConnectionStringName
    {
      get { return storedConnectionStringName; }
      set { storedConnectionStringName = value; }
    }

    public DbConnection ConnectionComponent
    {
      get { return connectionComponent; }
      set { connectionComponent = value; }
    }

    public string Caption
    {
      get { return caption; }
      set { caption = value; }
    }

    public override string ToString()
    {
      return caption ?? name ?? connectionString;
    }
  }

  public abstract class ConnectionHelperService
  {
    protected readonly IServiceProvider serviceProvider;
    protected readonly IIdeProject project;

    protected ConnectionHelperService(IServiceProvider serviceProvider)
      : this(serviceProvider, null)
    {
    }

    protected ConnectionHelperService(IServiceProvider serviceProvider, IIdeProject project)
    {
      this.serviceProvider = serviceProvider;
      this.project = project ?? IdeFactory.CreateProject(serviceProvider);
    }

    public abstract DbConnection CreateConnection();

    public abstract ConnectionEditorForm CreateConnectionEditorForm(object serviceProvider);

    /// <summary>
    /// Site name of new connection components ("connection1", ...).
    /// </summary>
    public virtual string ConnectionBaseName
    {
      get { return "connection"; }
    }

    /// <summary>
    /// The provider's invariant name, used to pick its strings out of the configuration file.
    /// </summary>
    public abstract string ProviderInvariantName { get; }

    public IIdeProject Project
    {
      get { return project; }
    }

    /// <summary>
    /// Adds a DesignConnection for every connection string of this provider in the project's
    /// configuration file (web.config or app.config beside the project file).
    /// </summary>
    public virtual void AddAppConfigConnections(IList connections)
    {
      string configFile = GetConfigFileName();
      if (configFile == null || !File.Exists(configFile))
        return;
      XmlDocument doc = new XmlDocument();
      doc.Load(configFile);
      XmlNodeList nodes = doc.SelectNodes("/configuration/connectionStrings/add");
      if (nodes == null)
        return;
      foreach (XmlElement node in nodes) {
        string providerName = node.GetAttribute("providerName");
        if (providerName.Length > 0 && !string.Equals(providerName, ProviderInvariantName, StringComparison.OrdinalIgnoreCase))
          continue;
        string name = node.GetAttribute("name");
        DesignConnection connection = new DesignConnection(node.GetAttribute("connectionString"), name,
          "ConnectionStrings:" + name, SourceType.AppConfig, name, null);
        connections.Add(connection);
      }
    }

    private string GetConfigFileName()
    {
      EnvDTE.Project dteProject = project == null ? null : project.GetService(typeof(EnvDTE.Project)) as EnvDTE.Project;
      if (dteProject == null || string.IsNullOrEmpty(dteProject.FullName))
        return null;
      string folder = Path.GetDirectoryName(dteProject.FullName);
      string web = Path.Combine(folder, "web.config");
      return File.Exists(web) ? web : Path.Combine(folder, "app.config");
    }
  }
}
