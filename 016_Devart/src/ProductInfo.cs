public class ProductInfo
{
	/// <summary>
	/// dotConnect full version.
	/// </summary>
	public const string Version = "2.6.951.2";
}
