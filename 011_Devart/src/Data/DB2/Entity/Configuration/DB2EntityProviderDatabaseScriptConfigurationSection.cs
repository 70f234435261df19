#region Using Directives

using System.Configuration;
using System.ComponentModel;

#endregion

namespace Devart.Data.DB2.Entity.Configuration
{
    /// <summary>
    /// Reprecents core DatabaseScripts class.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
  public class DB2EntityProviderDatabaseScriptConfigurationSection : ConfigurationElement
  {
    /// <summary>
    /// The private constructor leaves creation to the configuration system.
    /// </summary>
    private DB2EntityProviderDatabaseScriptConfigurationSection()
    {
    }

    /// <summary>
    /// This element contains configuration settings for schemas.
    /// </summary>
    [ConfigurationProperty("Schema")]
    public DB2EntityProviderSchemaConfigurationElement Schema
    {
      get
      {
        return (DB2EntityProviderSchemaConfigurationElement)base["Schema"];
      }
      set
      {
        base["Schema"] = value;
      }
    }

    /// <summary>
    /// This element contains configuration settings for foreign keys.
    /// </summary>
    [ConfigurationProperty("ForeignKey")]
    public DB2EntityProviderForeignKeyConfigurationElement ForeignKey
    {
      get
      {
        return (DB2EntityProviderForeignKeyConfigurationElement)base["ForeignKey"];
      }
      set
      {
        base["ForeignKey"] = value;
      }
    }

    /// <summary>
    /// This element contains configuration settings for tables. 
    /// </summary>
    [ConfigurationProperty("Table")]
    public DB2EntityProviderTableConfigurationElement Table
    {
      get
      {
        return (DB2EntityProviderTableConfigurationElement)base["Table"];
      }
      set
      {
        base["Table"] = value;
      }
    }

    /// <summary>
    /// This element contains configuration settings for columns.
    /// </summary>
    [ConfigurationProperty("Column")]
    public DB2EntityProviderColumnConfigurationElement Column
    {
      get
      {
        return (DB2EntityProviderColumnConfigurationElement)base["Column"];
      }
      set
      {
        base["Column"] = value;
      }
    }
  }
}
