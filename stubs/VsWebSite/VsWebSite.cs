/*
 * Stand-in for Visual Studio's web site project automation (VsWebSite.Interop): the references of
 * a web site project, which the migration wizard lists, removes and adds from the GAC. Visual
 * Studio's assembly is not served; only the members the wizard calls are here.
 */
namespace VsWebSite
{
  public interface VSWebSite
  {
    AssemblyReferences References { get; }
  }

  public interface AssemblyReferences
  {
    int Count { get; }

    AssemblyReference Item(object index);

    AssemblyReference AddFromGAC(string assemblyName);
  }

  public interface AssemblyReference
  {
    string Name { get; }

    void Remove();
  }
}
