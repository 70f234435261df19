/*
 * Configuration element for DB2 foreign key settings, tied to the shared
 * DB2EntityProviderConfig.Instance.DatabaseScript.ForeignKey object. The constructor calls
 * InitForeignKey with the shared config first and the element second. PostDeserialize calls the
 * other overload, element first, after the base class has finished deserializing.
 */
#region Using Directives

using System.Configuration;
using System.ComponentModel;

#endregion

namespace Devart.Data.DB2.Entity.Configuration
{
    /// <summary>
    /// This element contains configuration settings for foreign keys.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
  public class DB2EntityProviderForeignKeyConfigurationElement : Common.Entity.EntityProviderForeignKeyConfigurationElement
  {
    #region Constructors

    public DB2EntityProviderForeignKeyConfigurationElement()
    {
      InitForeignKey(DB2EntityProviderConfig.Instance.DatabaseScript.ForeignKey, this);
    }

    #endregion Constructors

    #region Methods

    /// <summary>
    /// Base deserialization completes before the element is passed to InitForeignKey.
    /// </summary>
    protected override void PostDeserialize()
    {
      base.PostDeserialize();

      InitForeignKey(this, DB2EntityProviderConfig.Instance.DatabaseScript.ForeignKey);
    }

    /// <summary>
    /// The two overloads differ only in parameter order; the argument order at each call site
    /// selects which one runs.
    /// </summary>
    private static void InitForeignKey(DB2EntityProviderForeignKeyConfigurationElement element, DB2EntityProviderForeignKeyConfig foreignKey)
    {
    }

    private static void InitForeignKey(DB2EntityProviderForeignKeyConfig foreignKey, DB2EntityProviderForeignKeyConfigurationElement element)
    {
    }
    #endregion Methods
  }
}
