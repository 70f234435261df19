/// <summary>
/// Holds the assembly version as a compile-time string constant; instances carry no state.
/// </summary>
internal class AssemblyVersionInfo
{
  public const string Version = "4.1.10.0";

  public AssemblyVersionInfo()
  {
  }
}
