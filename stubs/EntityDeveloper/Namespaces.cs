/* Stand-in of the model designer application (not in the tree): namespaces that the Visual Studio
   package imports but takes nothing from directly. */
namespace Devart.Shell.Options { internal static class NamespaceAnchor { } }
namespace Devart.Shell.Settings { internal static class NamespaceAnchor { } }
namespace Devart.Shell.Workspace { internal static class NamespaceAnchor { } }
namespace EntityDeveloper.Generators { internal static class NamespaceAnchor { } }
namespace EntityDeveloper.Core { internal static class NamespaceAnchor { } }
namespace EntityDeveloper.Core.Db { internal static class NamespaceAnchor { } }
namespace EntityDeveloper.Dialogs { internal static class NamespaceAnchor { } }
namespace EntityDeveloper.Common { internal static class NamespaceAnchor { } }
namespace Devart.ObjectModel { internal static class NamespaceAnchor { } }
namespace VsWebSite { internal static class NamespaceAnchor { } }
