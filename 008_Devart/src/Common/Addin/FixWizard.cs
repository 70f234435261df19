/*
 * Mends what the licence information dialog finds missing in a project: a missing licenses.licx
 * gets a new one that names the provider's connection class (the build's licence compiler then
 * embeds whatever licence the machine has; nothing here makes one); for the other findings the
 * user is told what to change by hand.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using EnvDTE;

namespace Devart.Common.Addin
{
  internal class FixWizard
  {
    /// <summary>
    /// row is a row of the dialog's table (Project, Action, File, Parameter1); providerType is the
    /// provider's connection class.
    /// </summary>
    public void FixLicense(DataRow row, Type providerType)
    {
      Project project = row["Project"] as Project;
      if (project == null)
        throw new InvalidOperationException("The finding has no project.");
      switch ((global::Devart.Common.Design.DesignStage)(int)row["Action"]) {
        case global::Devart.Common.Design.DesignStage.Load:
          AddLicx(project, providerType);
          break;
        default:
          MessageBox.Show("Add the name of the executable that uses " + project.Name + " to the list file next to " +
            (row["File"] as string ?? project.Name) + ".", project.Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
          break;
      }
    }

    private static void AddLicx(Project project, Type providerType)
    {
      string folder = Path.GetDirectoryName(project.FullName);
      string path = Path.Combine(folder, "licenses.licx");
      string line = providerType.FullName + ", " + providerType.Assembly.GetName().Name;
      if (File.Exists(path))
        File.AppendAllText(path, Environment.NewLine + line + Environment.NewLine);
      else
        File.WriteAllText(path, line + Environment.NewLine);
      if (Connection.GetProjectItemsByName(project, "licenses.licx") == null)
        project.ProjectItems.AddFromFile(path);
    }
  }
}
