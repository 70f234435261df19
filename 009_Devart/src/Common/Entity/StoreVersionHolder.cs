/*
 * Holds a store version string, which is null until SetStoreVersion is called.
 */
using Devart.Common;

namespace Devart.Common.Entity
{
  internal class StoreVersionHolder
  {
    private string _storeVersion;

    internal StoreVersionHolder() { }

	#region Properties

	public string GetStoreVersion()
	{
	  return _storeVersion;
	}

	public void SetStoreVersion(string value)
	{
	  _storeVersion = value;
	}
	#endregion
  }
}
