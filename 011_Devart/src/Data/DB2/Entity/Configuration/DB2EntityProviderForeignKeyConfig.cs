#region Using Directives

using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using Devart.Common.Entity;

#endregion

namespace Devart.Data.DB2.Entity.Configuration
{
    /// <summary>
    /// Represents foreign key settings.
    /// </summary>
    public class DB2EntityProviderForeignKeyConfig : DbEntityProviderConfig
  {

    #region Constructors

    /// <summary>
    /// The internal constructor means only this assembly can create instances.
    /// </summary>
    internal DB2EntityProviderForeignKeyConfig()
    {
    }

    #endregion

    #region Properties

    /// <summary>
    /// Specifies generation of foreign keys.
    /// </summary>
    public bool Enabled
    {
      // The value lives in the shared provider registry, not in this object, so every instance
      // reads and writes the same setting.
      get
      {
        return ProviderRegistry.GetDatabaseCreatorOptions().GetForeignKey().GetEnabled();
      }
      set
      {
        ProviderRegistry.GetDatabaseCreatorOptions().GetForeignKey().SetEnabled(value);
      }
    }

    /// <summary>
    /// Specifies whether to create an index for a foreign key.
    ///  </summary>
    public bool IndexCreation
    {
      get
      {
        return ProviderRegistry.GetDatabaseCreatorOptions().GetForeignKey().GetIndexCreation();
      }
      set
      {
        ProviderRegistry.GetDatabaseCreatorOptions().GetForeignKey().SetIndexCreation(value);
      }
    }

    #endregion

  }
}
