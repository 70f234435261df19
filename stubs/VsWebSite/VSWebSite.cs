/*
 * Stand-in for Visual Studio's web site project object (VsWebSite.Interop): a web site project's
 * Object is a VSWebSite whose References collection lists assembly references by 1-based index,
 * removes them and adds new ones from the global assembly cache. Only what 008's migration wizard
 * calls is here; a host (or a test) supplies the implementation.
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
    AssemblyReference AddFromGAC(string bstrAssemblyName);
  }

  public interface AssemblyReference
  {
    string Name { get; }
    void Remove();
  }
}
