/*
 * Holds four independent boolean switches, all false after construction and freely settable.
 * ProviderServices keeps one shared instance and sets IsStrict from FeatureFlags.d() in its static
 * constructor; this class only stores the values.
 */
namespace Devart.Common.Entity
{
  internal class FeatureFlags2 {
    #region Fields
    bool enableCaching_;
    bool isStrict_;
    bool preserveNames_;
    bool allowNulls_;
    #endregion

    #region Constructors
    public FeatureFlags2() {
      this.EnableCaching = false;
      this.IsStrict = false;
      this.PreserveNames = false;
      this.AllowNulls = false;
    }
    #endregion

    #region Public Properties
    public bool EnableCaching {
      get { return enableCaching_; }
      set { enableCaching_ = value; }
    }

    public bool IsStrict {
      get { return isStrict_; }
      set { isStrict_ = value; }
    }

    public bool PreserveNames {
      get { return preserveNames_; }
      set { preserveNames_ = value; }
    }

    public bool AllowNulls {
      get { return allowNulls_; }
      set { allowNulls_ = value; }
    }
    #endregion
  }
}
