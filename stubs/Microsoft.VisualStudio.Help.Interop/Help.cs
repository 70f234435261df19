/*
 * Stand-in for Visual Studio's help automation (Microsoft.VisualStudio.Help.Interop): the Help
 * object that the licence dialog asks to show a topic by URL. Visual Studio's assembly is not
 * served; only the member the dialog calls is here.
 */
namespace Microsoft.VisualStudio.Help.Interop
{
  public interface IHelp
  {
    void DisplayTopicFromURL(string pszURL);
  }
}
