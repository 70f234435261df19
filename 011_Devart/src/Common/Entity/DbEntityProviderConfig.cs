/*
 * Abstract base for provider configuration objects that hides the type from editor IntelliSense
 * and hides its Object members there too; each member only forwards to the Object implementation,
 * so behaviour is unchanged.
 */
#region Using Directives

using System;
using System.ComponentModel;

#endregion

namespace Devart.Common.Entity
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  public abstract class DbEntityProviderConfig
  {

    #region Constructors

    protected DbEntityProviderConfig()
    {
    }

    #endregion

    #region Methods

    [EditorBrowsable(EditorBrowsableState.Never)]
    public override bool Equals(object obj)
    {
      return base.Equals(obj);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public override string ToString()
    {
      return base.ToString();
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public new Type GetType()
    {
      return base.GetType();
    }

    #endregion

  }
}
