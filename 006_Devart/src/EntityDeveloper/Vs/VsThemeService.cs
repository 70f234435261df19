/*
 * Supplies Visual Studio theme colors and designer context menus to the Entity Developer UI. On
 * IDE versions above 10, the constructor subscribes to shell broadcast messages and builds a color
 * snapshot. Theme or system color change messages rebuild that snapshot and then raise
 * ThemeChanged. GetSnapshot hands out the current snapshot object, which is replaced rather than
 * changed, so earlier snapshots keep their colors, and Dispose ends the broadcast subscription.
 */
using System;
using System.Drawing;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

using EntityDeveloper.NetShell;
using Devart.Shell.Utils;

namespace Devart.EntityDeveloper.Vs
{
  /// <summary>
  /// Implementation of <see cref="IVsThemeService"/>.
  /// </summary>
  internal sealed class VsThemeService : IVsThemeService, IVsBroadcastMessageEvents, IDisposable
  {
    private IVsShell _vsShell; // Broadcast messages sender (VS >= 2012)
    private IVsUIShell _uiShell; // Menus manager
    private IVsUIShell5 _uiShell5; // Themes manager (VS >= 2012)
    private IServiceProvider _serviceProvider;

    /// <summary>
    /// Stays null on IDE versions 10 and below, since only newer versions build a snapshot;
    /// GetSnapshot then returns null.
    /// </summary>
    private ThemeSnapshot _snapshot;
    private object _syncLock;
    /// <summary>
    /// Subscription cookie from AdviseBroadcastMessages, needed to unsubscribe in Dispose.
    /// </summary>
    private uint _broadcastCookie;
    private int _version;

    /// <summary>
    /// Color category GUIDs and token names queried from the shell's themed color service, here and
    /// in TreeViewColors.
    /// </summary>
    private static class EnvironmentColors
    {
      internal const string ToolWindowBackground = "ToolWindowBackground";
      internal const string ToolWindowText = "ToolWindowText";

      internal static readonly Guid ToolWindowCategory = new Guid("624ed9c3-bdfd-41fa-96c3-7c824ea32e3d");
    }

    private static class TreeViewColors
    {
      internal const string Background = "Background";
      internal const string SelectedItemActive = "SelectedItemActive";
      internal const string SelectedItemInactive = "SelectedItemInactive";

      internal static readonly Guid WindowCategory = new Guid("92ecf08e-8b13-4cf4-99e9-ae2692382185");
    }

    /// <summary>
    /// Throws ArgumentNullException for a null provider. Above version 10, the SVsShell service
    /// must be available, because the broadcast subscription and the first snapshot follow at once.
    /// </summary>
    public VsThemeService(IServiceProvider serviceProvider, int ideVersion)
    {
      if (serviceProvider == null)
        throw new ArgumentNullException("serviceProvider");

      _syncLock = new object();

      _version = ideVersion;
      _serviceProvider = serviceProvider;

      _uiShell = serviceProvider.GetService(typeof(SVsUIShell)) as IVsUIShell;

      if (ideVersion > 10)
      {
        _uiShell5 = serviceProvider.GetService(typeof(SVsUIShell)) as IVsUIShell5;
        _vsShell = serviceProvider.GetService(typeof(SVsShell)) as IVsShell;

        _vsShell.AdviseBroadcastMessages(this, out _broadcastCookie);

        UpdateSnapshot();
      }
    }

    /// <summary>
    /// Unsubscribes only if the constructor subscribed, which happens above version 10. Nulling
    /// _vsShell makes a second call do nothing.
    /// </summary>
    public void Dispose()
    {
      if (_vsShell != null)
      {
        _vsShell.UnadviseBroadcastMessages(_broadcastCookie);

        _vsShell = null;
        _uiShell5 = null;
        _serviceProvider = null;
      }
    }

    #region IVsThemeService Members

    public event EventHandler ThemeChanged;

    #endregion

    /// <summary>
    /// Uses the same version test as the constructor, so themed colors are reported exactly when a
    /// snapshot is built.
    /// </summary>
    public bool UseThemedColors
    {
      get { return _version > 10; }
    }

    #region IVsThemeService Members


    public IVsThemeSnapshot GetSnapshot()
    {
      return _snapshot;
    }

    /// <summary>
    /// Maps each supported menu kind to its command id in the Entity Developer command set and
    /// shows that menu at the given screen point. An unlisted kind throws NotSupportedException
    /// before anything is shown.
    /// </summary>
    public void ShowContextMenu(ContextMenuKind kind, short screenX, short screenY)
    {
      int menuId;
      switch (kind)
      {
        case ContextMenuKind.Designer:
          menuId = 1536;
          break;
        case ContextMenuKind.DesignerArea:
          menuId = 1538;
          break;
        case ContextMenuKind.SubjectArea:
          menuId = 1539;
          break;
        case ContextMenuKind.Class:
          menuId = 1540;
          break;
        case ContextMenuKind.EdmClass:
          menuId = 1541;
          break;
        case ContextMenuKind.StoreClass:
          menuId = 1542;
          break;
        case ContextMenuKind.Enum:
          menuId = 1543;
          break;
        case ContextMenuKind.Function:
          menuId = 1544;
          break;
        case ContextMenuKind.ComplexType:
          menuId = 1545;
          break;
        case ContextMenuKind.Property:
          menuId = 1546;
          break;
        case ContextMenuKind.ModuleProperty:
          menuId = 1553;
          break;
        case ContextMenuKind.Association:
          menuId = 1554;
          break;
        case ContextMenuKind.EdmAssociation:
          menuId = 1549;
          break;
        case ContextMenuKind.StoreAssociation:
          menuId = 1550;
          break;
        case ContextMenuKind.EnumProperty:
          menuId = 1551;
          break;
        case ContextMenuKind.Table:
          menuId = 1547;
          break;
        case ContextMenuKind.Column:
          menuId = 1548;
          break;
        case ContextMenuKind.Relation:
          menuId = 1555;
          break;
        case ContextMenuKind.Index:
          menuId = 1552;
          break;
        case ContextMenuKind.View:
          menuId = 1556;
          break;
        case ContextMenuKind.Package:
          menuId = 1557;
          break;
        case ContextMenuKind.Routine:
          menuId = 1558;
          break;
        case ContextMenuKind.Parameter:
          menuId = 1559;
          break;
        case ContextMenuKind.Resultset:
          menuId = 1560;
          break;
        case ContextMenuKind.Trigger:
          menuId = 1561;
          break;
        case ContextMenuKind.DatabaseModel:
          menuId = 1562;
          break;
        case ContextMenuKind.EmptyClipboard:
          menuId = 1563;
          break;
        case ContextMenuKind.AssociationClipboard:
          menuId = 1564;
          break;
        case ContextMenuKind.AnnotationClipboard:
          menuId = 1565;
          break;
        case ContextMenuKind.NestedModuleClipboard:
          menuId = 1566;
          break;
        case ContextMenuKind.MultipleSelectionClipboard:
          menuId = 1569;
          break;
        case ContextMenuKind.ModuleClipboard:
          menuId = 1570;
          break;
        case ContextMenuKind.PropertyClipboard:
          menuId = 1584;
          break;
        case ContextMenuKind.ComplexTypeClipboard:
          menuId = 1585;
          break;
        default:
          throw new NotSupportedException(string.Format("Unknown menu kind '{0}'.", kind));
      }

      var points = new Microsoft.VisualStudio.Shell.Interop.POINTS();
      points.x = screenX;
      points.y = screenY;

      Guid guid = Guids.guidEd_VsCmdSet;
      // The point is passed as a one-element array, because the shell method takes an array of
      // positions.
      _uiShell.ShowContextMenu(0, ref guid, menuId, new Microsoft.VisualStudio.Shell.Interop.POINTS[] { points }, null);
    }

    #endregion

    /// <summary>
    /// Rebuilds the snapshot before raising ThemeChanged, so handlers calling GetSnapshot see the
    /// new colors. The handler is copied to a local first, so an unsubscribe between the check and
    /// the call can't lead to a null invocation. Every message returns S_OK, whether handled or
    /// not.
    /// </summary>
    public int OnBroadcastMessage(uint msg, IntPtr wParam, IntPtr lParam)
    {
      //WM_THEMECHANGED || WM_SYSCOLORCHANGE
      if (msg == 0x31A || msg == 0x15)
      {
        UpdateSnapshot();

        var handler = ThemeChanged;
        if (handler != null)
          handler(this, EventArgs.Empty);
      }
      return VSConstants.S_OK;
    }

    #region Private helpers

    /// <summary>
    /// Builds a fresh snapshot and swaps it in, leaving previously returned snapshots untouched;
    /// border drawing is always turned off.
    /// </summary>
    private void UpdateSnapshot()
    {
      _snapshot = new ThemeSnapshot();

      _snapshot.NoBorders = true;

      //populate snapshot
      _snapshot.TreeViewBgColor = GetEnvColor(TreeViewColors.WindowCategory, TreeViewColors.Background);
      // Tree view text uses the foreground entry of the Background token, paired with the
      // background color read above.
      _snapshot.TreeViewForeColor = GetForeColor(TreeViewColors.WindowCategory, TreeViewColors.Background);

      _snapshot.TreeViewSelectedItemActiveBgColor = GetEnvColor(TreeViewColors.WindowCategory, TreeViewColors.SelectedItemActive);
      _snapshot.TreeViewSelectedItemActiveForeColor = GetForeColor(TreeViewColors.WindowCategory, TreeViewColors.SelectedItemActive);

      _snapshot.TreeViewSelectedItemInactiveBgColor = GetEnvColor(TreeViewColors.WindowCategory, TreeViewColors.SelectedItemInactive);
      _snapshot.TreeViewSelectedItemInactiveForeColor = GetForeColor(TreeViewColors.WindowCategory, TreeViewColors.SelectedItemInactive);

      _snapshot.ToolWindowForeColor = GetEnvColor(EnvironmentColors.ToolWindowCategory, EnvironmentColors.ToolWindowText);
      _snapshot.ToolWindowBackgroundColor = GetEnvColor(EnvironmentColors.ToolWindowCategory, EnvironmentColors.ToolWindowBackground);
    }

    /// <summary>
    /// The shell returns the color with red in the low byte, then green, then blue, with alpha in
    /// the top byte, so each channel is picked out for Color.FromArgb. For example, 0xFF332211
    /// gives alpha 255, red 0x11, green 0x22 and blue 0x33. Masking with 0xff undoes the sign
    /// extension from shifting a negative int.
    /// </summary>
    private Color GetEnvColor(Guid categoryGuid, string colorName)
    {
      var argb = (int)_uiShell5.GetThemedColor(ref categoryGuid, colorName, (uint)__THEMEDCOLORTYPE.TCT_Background);
      return Color.FromArgb(argb >> 24 & 0xff, argb & 0xff, (argb >> 8) & 0xff, (argb >> 16) & 0xff);
    }

    /// <summary>
    /// Same byte reordering as GetEnvColor, but reads the foreground entry of the color token.
    /// </summary>
    private Color GetForeColor(Guid categoryGuid, string colorName)
    {
      var argb = (int)_uiShell5.GetThemedColor(ref categoryGuid, colorName, (uint)__THEMEDCOLORTYPE.TCT_Foreground);
      return Color.FromArgb(argb >> 24 & 0xff, argb & 0xff, (argb >> 8) & 0xff, (argb >> 16) & 0xff);
    }

    #endregion

    /// <summary>
    /// Plain property bag of colors filled by UpdateSnapshot; it holds no references to the shell.
    /// </summary>
    private sealed class ThemeSnapshot : IVsThemeSnapshot
    {
      bool _noBorders;
      Color _treeViewBgColor;
      Color _treeViewForeColor;
      Color _treeViewSelectedItemActiveBgColor;
      Color _treeViewSelectedItemActiveForeColor;
      Color _treeViewSelectedItemInactiveBgColor;
      Color _treeViewSelectedItemInactiveForeColor;
      Color _toolWindowForeColor;
      Color _toolWindowBackgroundColor;

      public bool NoBorders
      {
        get { return _noBorders; }
        set { _noBorders = value; }
      }

      public Color TreeViewBgColor
      {
        get { return _treeViewBgColor; }
        set { _treeViewBgColor = value; }
      }

      public Color TreeViewForeColor
      {
        get { return _treeViewForeColor; }
        set { _treeViewForeColor = value; }
      }

      public Color TreeViewSelectedItemActiveBgColor
      {
        get { return _treeViewSelectedItemActiveBgColor; }
        set { _treeViewSelectedItemActiveBgColor = value; }
      }

      public Color TreeViewSelectedItemActiveForeColor
      {
        get { return _treeViewSelectedItemActiveForeColor; }
        set { _treeViewSelectedItemActiveForeColor = value; }
      }

      public Color TreeViewSelectedItemInactiveBgColor
      {
        get { return _treeViewSelectedItemInactiveBgColor; }
        set { _treeViewSelectedItemInactiveBgColor = value; }
      }

      public Color TreeViewSelectedItemInactiveForeColor
      {
        get { return _treeViewSelectedItemInactiveForeColor; }
        set { _treeViewSelectedItemInactiveForeColor = value; }
      }

      public Color ToolWindowForeColor
      {
        get { return _toolWindowForeColor; }
        set { _toolWindowForeColor = value; }
      }

      public Color ToolWindowBackgroundColor
      {
        get { return _toolWindowBackgroundColor; }
        set { _toolWindowBackgroundColor = value; }
      }
    }
  }
}
