/*
 * Writes the NHibernate configuration for a model during code generation. The target is either the
 * startup project's current configuration file or a separate <model>.cfg.xml next to the model,
 * which is then added to the project. UpdateConfig loads the XML and creates any missing
 * configuration, configSections, hibernate-configuration and session-factory elements. It then
 * writes one property element per configured setting through AddConfigProperty, which reuses an
 * existing property with the same name. Dialect and driver class come from the model settings when
 * they are given; otherwise GetDialect and GetDriverClass derive them from the model's database
 * vendor. The class also adds the NHibernate assemblies to the project references.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Configuration;
using System.Data;
using System.Xml;

using Devart.Common;
using Devart.Common.Vs;
using Devart.Shell;
using Devart.Shell.Options;
using Devart.Shell.Settings;
using Devart.Shell.Utils;
using Devart.Shell.Workspace;

using EnvDTE;
using Microsoft.VisualStudio.Shell.Interop;

using EntityDeveloper;
using EntityDeveloper.Common;
using EntityDeveloper.SourceControl;
using EntityDeveloper.NHibernate;

namespace Devart.EntityDeveloper.Vs
{
  class HibernateVsCodeGenerationService : VsCodeGenerationService
  {
    public HibernateVsCodeGenerationService(ProjectItem modelProjectItem, ContextModel model, FileChangesSuspender fileChangesSuspender)
      : base(modelProjectItem, model, fileChangesSuspender)
    { }

    protected override void SaveMappingFiles()
    {
      // Nothing is written unless saving the configuration is enabled in the model settings.
      if (((HibernateModelSettings)this.Model.Settings).ConfigurationSettings.EnableSaveConfiguration)
      {
        if (!((HibernateModelSettings)this.Model.Settings).ConfigurationSettings.SeparateConfigFile)
        {
          // Without a startup project object there is no configuration file to update, so the step
          // is skipped silently.
          if (StartupProject.Object == null)
            return;
          VsProject startup = VSUtils.GetProject(this.StartupProject);
          System.Configuration.Configuration currentConfig = startup.GetCurrentConfiguration();
          UpdateConfig(currentConfig.FilePath);
        }
        else
        {
          SaveDefaultNhibernate();
        }
      }
    }

    /// <summary>
    /// Maps a server type and version to an NHibernate dialect class name. An unlisted server type
    /// throws ArgumentException, which UpdateConfig does not catch. A version of 0.0, used when the
    /// server could not be asked, selects the oldest dialect in each family.
    /// </summary>
    string GetDialect(ServerType serverType, Version serverVersion)
    {
      switch (serverType)
      {
        case ServerType.MySQL:
          if (serverVersion.Major >= 5)
            return "NHibernate.Dialect.MySQL5Dialect";
          else
            return "NHibernate.Dialect.MySQLDialect";
        case ServerType.Oracle:
          if (serverVersion.Major >= 10)
            return "NHibernate.Dialect.Oracle10gDialect";
          else if (serverVersion.Major >= 9)
            return "NHibernate.Dialect.Oracle9iDialect";
          else
            return "NHibernate.Dialect.Oracle8iDialect";
        case ServerType.PostgreSQL:
          // MajorRevision is the upper 16 bits of Version.Revision, and the thresholds are written
          // as major*256+minor. So 2050 or more selects the 8.2 dialect and 2049 the 8.1 one. For
          // new Version(), Revision is -1, so MajorRevision is -1 and the base PostgreSQLDialect
          // is chosen.
          if (serverVersion.MajorRevision >= 8 * 256 + 2)
            return "NHibernate.Dialect.PostgreSQL82Dialect";
          else if (serverVersion.MajorRevision >= 8 * 256 + 1)
            return "NHibernate.Dialect.PostgreSQL81Dialect";
          else
            return "NHibernate.Dialect.PostgreSQLDialect";
        case ServerType.SQLite:
          return "NHibernate.Dialect.SQLiteDialect";
        case ServerType.MSSQL:
          if (serverVersion.Major >= 9)
            return "NHibernate.Dialect.MsSql2005Dialect";
          else if (serverVersion.Major >= 8)
            return "NHibernate.Dialect.MsSql2000Dialect";
          else
            return "NHibernate.Dialect.MsSql7Dialect";
        case ServerType.SQLServerCompact:
          return "NHibernate.Dialect.MsSqlCeDialect";
        case ServerType.Firebird:
          return "NHibernate.Dialect.FirebirdDialect";
        case ServerType.DB2:
          return "NHibernate.Dialect.DB2Dialect";
        default:
          throw new ArgumentException();
      }
    }

    /// <summary>
    /// Returns the driver class for the vendor's provider invariant name, for some providers
    /// followed by an assembly name. An empty result means no driver property is written, and an
    /// unknown invariant name throws ArgumentException.
    /// </summary>
    string GetDriverClass(Vendor vendor, string assembly)
    {
      string driverClass;
      string driverAssembly;

      switch (vendor.InvariantName)
      {
        case "Devart.Data.MySql":
        case "Devart.Data.Oracle":
        case "Devart.Data.PostgreSql":
        case "Devart.Data.SQLite":
        case "Devart.Data.DB2":
          driverClass = "NHibernate.Driver.DevartDriver";
          // Only this group uses the assembly argument. For example, an assembly named Model gives
          // the driver class followed by ", Model", while a null or empty assembly leaves the
          // class name alone.
          driverAssembly = string.IsNullOrEmpty(assembly) ?
            "" :
            ", " + assembly;
          break;
        case "System.Data.SqlClient":
        case "System.Data.SqlServerCe.3.5":
        case "System.Data.SqlServerCe.4.0":
          // For these providers the empty string makes UpdateConfig skip the
          // connection.driver_class property.
          return "";
        case "System.Data.OracleClient":
          driverClass = "NHibernate.Driver.OracleClientDriver";
          driverAssembly = "";
          break;
        case "Oracle.DataAccess.Client":
          driverClass = "NHibernate.Driver.OracleDataClientDriver";
          driverAssembly = "";
          break;
        case "Oracle.ManagedDataAccess.Client":
          driverClass = "NHibernate.Driver.OracleManagedDataClientDriver";
          driverAssembly = "";
          break;
        case "MySql.Data.MySqlClient":
          driverClass = "NHibernate.Driver.MySqlDataDriver";
          driverAssembly = "";
          break;
        case "Npgsql":
          driverClass = "NHibernate.Driver.NpgsqlDriver";
          driverAssembly = "";
          break;
        case "System.Data.SQLite":
          driverClass = "NHibernate.Driver.SQLite20Driver";
          driverAssembly = "";
          break;
        case "FirebirdSql.Data.FirebirdClient":
          driverClass = "NHibernate.Driver.FirebirdClientDriver";
          driverAssembly = "";
          break;
        case "IBM.Data.DB2":
          driverClass = "NHibernate.Driver.DB2Driver";
          driverAssembly = "";
          break;
        default:
          throw new ArgumentException();
      }

      return driverClass + driverAssembly;
    }

    /// <summary>
    /// When a RequestManager exists and the checkout of configPath is refused,
    /// EdSourceControlException is thrown before the file is read.
    /// </summary>
    void UpdateConfig(string configPath)
    {
      if (RequestManager.Instance != null)
      {
        if (!RequestManager.Instance.CanModify(new string[] { configPath }))
          throw new EdSourceControlException("Configuration file cannot be updated. File checkout was canceled.");
      }

      XmlDocument definition = new XmlDocument();
      HibernateConfigurationSettings hibernateConfigurationSettings = ((HibernateModelSettings)this.Model.Settings).ConfigurationSettings;

      try
      {
        // A missing or malformed file makes the method return without changes and without an
        // error.
        definition.Load(configPath);
      }
      catch
      {
        return;
      }

      XmlElement configRootElement = definition["configuration"];
      if (configRootElement == null)
      {
        configRootElement = definition.CreateElement("configuration");
        definition.AppendChild(configRootElement);
      }

      XmlElement configSections = configRootElement["configSections"];
      XmlElement hibernateSectionElement = null;
      if (configSections == null)
      {
        configSections = definition.CreateElement("configSections");
        // InsertAfter with a null reference node inserts at the start, which keeps configSections
        // as the first child of configuration, as the .NET configuration system requires.
        configRootElement.InsertAfter(configSections, null);
      }
      else
      {
        hibernateSectionElement = FindChildElement(configSections, "section", "hibernate-configuration");
      }

      if (hibernateSectionElement == null)
      {
        hibernateSectionElement = definition.CreateElement("section");
        hibernateSectionElement.SetAttribute("name", "hibernate-configuration");
        configSections.AppendChild(hibernateSectionElement);
      }

      // The type attribute is rewritten on every run, even when the section already existed.
      hibernateSectionElement.SetAttribute("type", "NHibernate.Cfg.ConfigurationSectionHandler, NHibernate");

      string namespaceURI = "urn:nhibernate-configuration-2.2";
      XmlElement hibernateConfigurationElement = configRootElement["hibernate-configuration"];
      if (hibernateConfigurationElement == null)
      {
        // This element is created in the NHibernate configuration namespace. Its children below
        // use the same URI so they are saved without an empty xmlns attribute.
        hibernateConfigurationElement = definition.CreateElement("hibernate-configuration", namespaceURI);
        configRootElement.AppendChild(hibernateConfigurationElement);
      }

      XmlElement sessionFactoryElement = hibernateConfigurationElement["session-factory"];
      if (sessionFactoryElement == null)
      {
        sessionFactoryElement = definition.CreateElement("session-factory", namespaceURI);
        hibernateConfigurationElement.AppendChild(sessionFactoryElement);
      }

      string hbmAssembly = ((HibernateContextModel)this.Model).DefaultAssembly;
      Vendor vendor = global::EntityDeveloper.Services.GetVendor(this.Model);
      if (vendor != null)
      {
        string dialect = hibernateConfigurationSettings.DialectClass;
        // An explicit DialectClass setting wins, and the server is asked for its version only when
        // that setting is empty.
        if (String.IsNullOrEmpty(dialect))
        {
          Version serverVersion = new Version();
          try
          {
            // A connection that was already open is left open; one opened here is closed again
            // after the version is read.
            if (vendor.Connection.State != ConnectionState.Open)
            {
              vendor.Open();
              serverVersion = vendor.ServerVersion;
              vendor.Close();
            }
            else
              serverVersion = vendor.ServerVersion;
          }
          catch
          {
            // If opening or querying fails, the first supported version is used. With no supported
            // versions, the version stays 0.0.
            if (vendor.ServerInfo.SupportedVersions.Count > 0)
              serverVersion = vendor.ServerInfo.GetVersion(vendor.ServerInfo.SupportedVersions[0]);
          }

          dialect = GetDialect(vendor.ServerType, serverVersion);
        }
        if (dialect != "")
          AddConfigProperty(sessionFactoryElement, "dialect", dialect, namespaceURI);

        // The driver class follows the same precedence as the dialect: the DriverClass setting
        // wins, otherwise the vendor default is used, which is empty for the SQL Server providers.
        string connectionDriverClass = hibernateConfigurationSettings.DriverClass;
        if (String.IsNullOrEmpty(connectionDriverClass))
          connectionDriverClass = GetDriverClass(vendor, hbmAssembly);
        if (connectionDriverClass != "")
          AddConfigProperty(sessionFactoryElement, "connection.driver_class", connectionDriverClass, namespaceURI);

        // None of these vendor-based properties is written when GetVendor returns null, and the
        // connection string is written only when it is non-empty.
        if (this.Model.Connection != null && !string.IsNullOrEmpty(this.Model.Connection.ConnectionString))
          AddConfigProperty(sessionFactoryElement, "connection.connection_string", this.Model.Connection.ConnectionString, namespaceURI);
      }

      // Only Castle, LinFu and Spring write a proxy factory; any other value writes nothing.
      if (hibernateConfigurationSettings.ProxyFactory != null)
      {
        switch (hibernateConfigurationSettings.ProxyFactory)
        {
          case HibernateConfigurationProxyFactory.Castle:
            AddConfigProperty(sessionFactoryElement, "proxyfactory.factory_class", "NHibernate.ByteCode.Castle.ProxyFactoryFactory, NHibernate.ByteCode.Castle", namespaceURI);
            break;
          case HibernateConfigurationProxyFactory.LinFu:
            AddConfigProperty(sessionFactoryElement, "proxyfactory.factory_class", "NHibernate.ByteCode.LinFu.ProxyFactoryFactory, NHibernate.ByteCode.LinFu", namespaceURI);
            break;
          case HibernateConfigurationProxyFactory.Spring:
            AddConfigProperty(sessionFactoryElement, "proxyfactory.factory_class", "NHibernate.ByteCode.Spring.ProxyFactoryFactory, NHibernate.ByteCode.Spring", namespaceURI);
            break;
        }
      }

      // Each setting below is written only when it is set: strings when non-empty, other values
      // when not null. Properties are never removed, so an unset setting leaves any value already
      // in the file unchanged.
      if (!string.IsNullOrEmpty(hibernateConfigurationSettings.CacheProviderClass))
        AddConfigProperty(sessionFactoryElement, "cache.provider_class", hibernateConfigurationSettings.CacheProviderClass, namespaceURI);
      if (!string.IsNullOrEmpty(hibernateConfigurationSettings.CacheQueryCacheFactory))
        AddConfigProperty(sessionFactoryElement, "cache.query_cache_factory", hibernateConfigurationSettings.CacheQueryCacheFactory, namespaceURI);
      if (!string.IsNullOrEmpty(hibernateConfigurationSettings.CacheRegionPrefix))
        AddConfigProperty(sessionFactoryElement, "cache.region_prefix", hibernateConfigurationSettings.CacheRegionPrefix, namespaceURI);
      if (!string.IsNullOrEmpty(hibernateConfigurationSettings.QuerySubstitutions))
        AddConfigProperty(sessionFactoryElement, "query_substitutions", hibernateConfigurationSettings.QuerySubstitutions, namespaceURI);
      if (!string.IsNullOrEmpty(hibernateConfigurationSettings.TransactionFactoryClass))
        AddConfigProperty(sessionFactoryElement, "transaction_factory_class", hibernateConfigurationSettings.TransactionFactoryClass, namespaceURI);
      if (!string.IsNullOrEmpty(hibernateConfigurationSettings.DefaultCatalog))
        AddConfigProperty(sessionFactoryElement, "default_catalog", hibernateConfigurationSettings.DefaultCatalog, namespaceURI);
      if (!string.IsNullOrEmpty(hibernateConfigurationSettings.DefaultSchema))
        AddConfigProperty(sessionFactoryElement, "default_schema", hibernateConfigurationSettings.DefaultSchema, namespaceURI);
      if (hibernateConfigurationSettings.DefaultEntityMode != null)
        AddConfigProperty(sessionFactoryElement, "default_entity_mode", hibernateConfigurationSettings.DefaultEntityMode.ToString().ToLowerInvariant(), namespaceURI);
      if (hibernateConfigurationSettings.MaxFetchDepth != null)
        AddConfigProperty(sessionFactoryElement, "max_fetch_depth", hibernateConfigurationSettings.MaxFetchDepth.ToString(), namespaceURI);
      if (hibernateConfigurationSettings.DefaultBatchFetchSize != null)
        AddConfigProperty(sessionFactoryElement, "default_batch_fetch_size", hibernateConfigurationSettings.DefaultBatchFetchSize.ToString(), namespaceURI);
      // bool.ToString gives "True" or "False", so ToLowerInvariant yields the lowercase "true" or
      // "false" written here and for the flags that follow.
      if (hibernateConfigurationSettings.UseSecondLevelCache != null)
        AddConfigProperty(sessionFactoryElement, "cache.use_second_level_cache", hibernateConfigurationSettings.UseSecondLevelCache.ToString().ToLowerInvariant(), namespaceURI);
      if (hibernateConfigurationSettings.CacheUseMinimalPuts != null)
        AddConfigProperty(sessionFactoryElement, "cache.use_minimal_puts", hibernateConfigurationSettings.CacheUseMinimalPuts.ToString().ToLowerInvariant(), namespaceURI);
      if (hibernateConfigurationSettings.CacheUseQueryCache != null)
        AddConfigProperty(sessionFactoryElement, "cache.use_query_cache", hibernateConfigurationSettings.CacheUseQueryCache.ToString().ToLowerInvariant(), namespaceURI);
      if (hibernateConfigurationSettings.GenerateStatistics != null)
        AddConfigProperty(sessionFactoryElement, "generate_statistics", hibernateConfigurationSettings.GenerateStatistics.ToString().ToLowerInvariant(), namespaceURI);
      if (hibernateConfigurationSettings.ShowSQL != null)
        AddConfigProperty(sessionFactoryElement, "show_sql", hibernateConfigurationSettings.ShowSQL.ToString().ToLowerInvariant(), namespaceURI);
      if (hibernateConfigurationSettings.FormatSQL != null)
        AddConfigProperty(sessionFactoryElement, "format_sql", hibernateConfigurationSettings.FormatSQL.ToString().ToLowerInvariant(), namespaceURI);
      if (hibernateConfigurationSettings.UseOuterJoin != null)
        AddConfigProperty(sessionFactoryElement, "use_outer_join", hibernateConfigurationSettings.UseOuterJoin.ToString().ToLowerInvariant(), namespaceURI);
      if (hibernateConfigurationSettings.UseSQLComments != null)
        AddConfigProperty(sessionFactoryElement, "use_sql_comments", hibernateConfigurationSettings.UseSQLComments.ToString().ToLowerInvariant(), namespaceURI);
      if (hibernateConfigurationSettings.UseProxyValidator != null)
        AddConfigProperty(sessionFactoryElement, "use_proxy_validator", hibernateConfigurationSettings.UseProxyValidator.ToString().ToLowerInvariant(), namespaceURI);

      // An existing mapping element is reused and its assembly attribute is overwritten with the
      // model's default assembly.
      if (!string.IsNullOrEmpty(hbmAssembly))
      {
        XmlElement mappingElement = sessionFactoryElement["mapping"];
        if (mappingElement == null)
        {
          mappingElement = definition.CreateElement("mapping", namespaceURI);
          sessionFactoryElement.AppendChild(mappingElement);
        }

        mappingElement.SetAttribute("assembly", hbmAssembly);
      }

      // The file is made writable first so that a read-only file does not make Save fail.
      EdUtils.MakeFileWritable(configPath);

      definition.Save(configPath);
    }

    /// <summary>
    /// Sets the text of the property element with the given name, creating it in namespaceURI when
    /// absent, so repeated calls overwrite the value instead of duplicating the element.
    /// </summary>
    void AddConfigProperty(XmlElement parent, string pName, string pValue, string namespaceURI)
    {
      XmlElement element = FindChildElement(parent, "property", pName);
      if (element == null)
      {
        element = parent.OwnerDocument.CreateElement("property", namespaceURI);
        element.SetAttribute("name", pName);
        parent.AppendChild(element);
      }

      element.InnerText = pValue;
    }

    /// <summary>
    /// Returns the first child whose qualified name equals childName and whose name attribute
    /// equals childAttr, or null if there is none. Both comparisons are case-sensitive.
    /// </summary>
    XmlElement FindChildElement(XmlElement parentElement, string childName, string childAttr)
    {
      foreach (XmlNode childNode in parentElement.ChildNodes)
      {
        if (childNode.Name == childName)
        {
          XmlAttribute nameAttr = childNode.Attributes["name"];

          if (nameAttr != null && nameAttr.Value == childAttr)
            return childNode as XmlElement;
        }
      }

      return null;
    }

    /// <summary>
    /// Each call overwrites &lt;model&gt;.cfg.xml with an empty configuration root. UpdateConfig
    /// therefore always starts from scratch, and settings that are no longer set disappear from
    /// this file.
    /// </summary>
    void SaveDefaultNhibernate()
    {
      String modelFileDir = Path.GetDirectoryName(this.Model.FullFileName);
      String modelName = Path.GetFileNameWithoutExtension(this.Model.FullFileName);
      String cfgFile = Path.Combine(modelFileDir, modelName + ".cfg.xml");

      String defaultConfig = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n" +
        "<configuration>\r\n" +
        "\r\n" +
        "</configuration>";

      File.WriteAllText(cfgFile, defaultConfig, Encoding.UTF8);

      UpdateConfig(cfgFile);

      ProjectItem edmxProjectItem = this.modelProjectItem;
      // The file is added under the model's project item only when that item and its children
      // exist; otherwise it stays on disk only.
      if (edmxProjectItem != null && edmxProjectItem.ProjectItems != null)
      {
        ProjectItem cfgProjectItem = ProjectItemExtensions.AddFromFileSafely(edmxProjectItem.ProjectItems, cfgFile);
        try
        {
          // A failure to set the copy-to-output property is ignored, and the item stays as added.
          ProjectItemExtensions.SetPropertyValue(cfgProjectItem, "CopyToOutputDirectory", 1);
        }
        catch
        { }
      }
    }

    /// <summary>
    /// Web site projects, and projects where the NHibernateAssembliesPath option is empty, get
    /// references by assembly name. All other projects get full paths to the DLLs in that folder.
    /// System.Runtime.Serialization is added in every case.
    /// </summary>
    protected override List<String> GetModelProjectReferences()
    {
      List<String> projectReferences = base.GetModelProjectReferences();

      String NHibernateAssembliesPath = (String)ServiceManager.Options.GetValue("NHibernateOptions", "NHibernateAssembliesPath");
      if (VSUtils.IsWebSiteProject(this.ModelProject) || string.IsNullOrEmpty(NHibernateAssembliesPath))
      {
        projectReferences.Add("Iesi.Collections");
        projectReferences.Add("NHibernate");
      }
      else
      {
        projectReferences.Add(Path.Combine(NHibernateAssembliesPath, "Iesi.Collections.dll"));
        projectReferences.Add(Path.Combine(NHibernateAssembliesPath, "NHibernate.dll"));
      }

      projectReferences.Add("System.Runtime.Serialization");

      return projectReferences;
    }
  }
}
