/*
 * Configuration element for DB2 schema settings that keeps its Authorization value in step with
 * the shared DB2EntityProviderConfig.Instance.DatabaseScript.Schema object. The constructor copies
 * the shared Authorization into the new element. PostDeserialize copies the value read from
 * configuration back into the shared object. The two InitSchema overloads differ only in parameter
 * order, and that order fixes the direction of the copy.
 */
#region Using Directives

using System.Configuration;
using System.ComponentModel;

#endregion

namespace Devart.Data.DB2.Entity.Configuration
{
  /// <summary>
  /// This element contains configuration settings for schemas.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class DB2EntityProviderSchemaConfigurationElement : Common.Entity.EntityProviderSchemaConfigurationElement
  {

    #region Constructors

    public DB2EntityProviderSchemaConfigurationElement()
    {
      InitSchema(DB2EntityProviderConfig.Instance.DatabaseScript.Schema, this);
    }

    #endregion Constructors

    #region Methods

    /// <summary>
    /// The base call comes first so Authorization already holds the deserialized value when it is
    /// written to the shared config.
    /// </summary>
    protected override void PostDeserialize()
    {
      base.PostDeserialize();

      InitSchema(this, DB2EntityProviderConfig.Instance.DatabaseScript.Schema);
    }

    private static void InitSchema(DB2EntityProviderSchemaConfigurationElement element, DB2EntityProviderSchemaConfig schema)
    {
      schema.Authorization = element.Authorization;
    }

    private static void InitSchema(DB2EntityProviderSchemaConfig schema, DB2EntityProviderSchemaConfigurationElement element)
    {
      element.Authorization = schema.Authorization;
    }
    #endregion Methods

    #region Properties

    /// <summary>
    /// Stored in the ConfigurationElement property bag under the "Authorization" attribute name.
    /// </summary>
    [ConfigurationProperty("Authorization")]
    public string Authorization
    {
      get
      {
        return (string)base["Authorization"];
      }
      set
      {
        base["Authorization"] = value;
      }
    }
    #endregion Properties
  }
}
