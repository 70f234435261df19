/// <summary>
/// Exposes a static, shared dictionary that maps keyword strings to integer values.
/// </summary>
internal class DB2Keywords
{
  internal static System.Collections.Generic.Dictionary<string, int> Keywords;
}
