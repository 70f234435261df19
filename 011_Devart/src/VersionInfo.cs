/// <summary>
/// Holds the version number as a compile-time constant string.
/// </summary>
internal class VersionInfo
{
	public const string Version = "4.1.10.0";
}
