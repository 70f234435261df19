/*
 * Builds a modal dialog that audits the license setup of the projects in the open Visual Studio
 * solution and lists each finding as a row in a grid. FillInformation first checks the registry
 * license through LicenseChecker and the editions of the loaded provider assemblies. It then walks
 * the solution's projects and dispatches each one by project kind and output type to checks of
 * licenses.licx files, *.licenses resources, App_Licenses.dll and the compiled output. Every
 * finding goes through AddRow into a DataTable that holds a severity, a message and an optional
 * fix action, and that table is bound to a RowGridPanel. The grid's fix buttons call
 * grid_ButtonClick, which applies a fix and then rebuilds the whole table. ShowLicenseInformation
 * must be the entry point, because it stores the DTE that FillInformation reads.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using EnvDTE;
using Devart.Common;
using Devart.Common.Addin;
using Devart.Common.Wizards;
using System.Reflection;
using VSLangProj;
using System.Drawing;
using System.IO;
using System.Xml;

namespace Devart.Common.Design
{
  /// <summary>
  /// The provider strings and ProviderType are never assigned in this class, so a subclass must set
  /// them before the dialog fills. A subclass also supplies GetHelpUrl.
  /// </summary>
  internal abstract class LicenseInformationDialog : Form
  {
    /// <summary>
    /// Stays null until ShowLicenseInformation runs. FillInformation dereferences it, while
    /// ShowHelp checks it for null first.
    /// </summary>
    private _DTE dte;
    /// <summary>
    /// Captured from dte in FillInformation and reused by FillComponent, so it is only valid during
    /// or after a fill.
    /// </summary>
    private Solution solution;
    /// <summary>
    /// Replaced by a new instance on every fill. It is null only before the first fill.
    /// </summary>
    private RowGridPanel grid;
    private Button btnClose;
    private Panel panel1;
    private Label lbEdition;
    protected Label TitleLabel;
    /// <summary>
    /// Designer placeholder that is hidden in the constructor. Its bounds seed the first grid, and
    /// its Size is subtracted when the form is resized to fit that grid.
    /// </summary>
    private DataGrid dataGridView2;
    #region Invariant variables
    /// <summary>
    /// Hides Form.ProductName. It is used as the message box caption and inside the finding texts.
    /// </summary>
    protected new string ProductName;
    protected string ProviderName;
    protected string ConnectionPrefix;
    protected string ProviderVersion;
    protected Type ProviderType;
    #endregion //Invariant variables

    /// <summary>
    /// ShowHelp does nothing when this returns null or an empty string.
    /// </summary>
    protected abstract string GetHelpUrl();

    public LicenseInformationDialog()
    {
      InitializeComponent();
      ShowIcon = false;
      // The placeholder is hidden because CreateLicenseInformationGrid puts a RowGridPanel in its
      // place.
      dataGridView2.Visible = false;
    }

    /// <summary>
    /// Removes any previous grid from Controls and creates a fresh one. On the first call the new
    /// grid takes the placeholder's bounds. On later calls it takes the old grid's bounds, so the
    /// layout survives a refresh. The caller assigns the DataSource afterwards.
    /// </summary>
    private void CreateLicenseInformationGrid()
    {
      RowGridPanel oldGrid = null;
      if (grid != null)
      {
        oldGrid = grid;
        this.Controls.Remove(oldGrid);
      }
      grid = new RowGridPanel();
      // Each fix button sends its click here. grid_ButtonClick expects the button's Tag to be the
      // DataRow that AddRow built.
      grid.AddFixHandler(new EventHandler(grid_ButtonClick));
      if (oldGrid == null)
      {
        grid.Location = this.dataGridView2.Location;
        grid.Size = this.dataGridView2.Size;
      }
      else
      {
        grid.Location = oldGrid.Location;
        grid.Size = oldGrid.Size;
      }
      this.Controls.Add(grid);
    }

    /// <summary>
    /// Reads the fix request from the clicked row. The Action column chooses the fix. Load, Edit
    /// and Save hand the whole row to FixWizard. End sets the BuildAction of the ProjectItem that
    /// is stored in Parameter1. Begin, which AddRow uses as its default, matches no case and only
    /// triggers the refresh.
    /// </summary>
    private void grid_ButtonClick(object sender, EventArgs e)
    {
      try
      {
        DataRow row = (DataRow)((Button)sender).Tag;
        Project project = row["Project"] as Project;
        // AddRow stores the DesignStage as an int, so the value is unboxed to int before it is
        // cast back to the enum.
        DesignStage action = (DesignStage)(int)row["Action"];
        string filename = row["File"] as string;
        object p1 = row["Parameter1"];
        switch (action)
        {
          case DesignStage.Load:
          case DesignStage.Edit:
          case DesignStage.Save:
            try
            {
              FixWizard wizard = new FixWizard();
              // A failure inside the wizard is reported with an error icon. It is caught here so
              // that the refresh in the finally block still runs.
              wizard.FixLicense(row, ProviderType);
            }
            catch (Exception ex)
            {
              MessageBox.Show(ex.Message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            break;
          case DesignStage.End:
            // For End rows, CheckConfig and CheckLicx pass the ProjectItem that needs its
            // BuildAction changed as param1.
            ProjectItem item = p1 as ProjectItem;
            bool succeeded = false;
            // EnvDTE Properties collections are 1-based, so the loop runs from 1 to Count
            // inclusive. The loop stops at the first BuildAction property.
            for (int i = 1; i <= item.Properties.Count; i++)
            {
              Property prop = item.Properties.Item(i);
              if (prop.Name == "BuildAction")
              {
                prop.Value = 3; // EmbeddedResource
                succeeded = true;
                break;
              }
            }
            if (succeeded)
              MessageBox.Show("Build Action was changed to Embedded Resource for " + filename);
            else
              MessageBox.Show("Cannot change Build Action for " + filename);
            break;
        }
      }
      catch (Exception ex)
      {
        // Catches anything else, such as a Tag that is not a DataRow or a null ProjectItem in an
        // End row.
        MessageBox.Show(ex.Message, ProductName);
      }
      finally
      {
        // The list is always rebuilt so that the grid shows the state after the fix attempt. A
        // failure during the rebuild is shown and then rethrown out of the click handler.
        try
        {
          FillInformation();
        }
        catch (Exception ex)
        {
          MessageBox.Show(ex.Message, ProductName);
          throw;
        }
      }
    }

    /// <summary>
    /// Designer layout. The dataGridView2 bounds set here become the starting bounds of the first
    /// RowGridPanel.
    /// </summary>
    private void InitializeComponent()
    {
      this.btnClose = new System.Windows.Forms.Button();
      this.dataGridView2 = new System.Windows.Forms.DataGrid();
      this.panel1 = new System.Windows.Forms.Panel();
      this.lbEdition = new System.Windows.Forms.Label();
      this.TitleLabel = new System.Windows.Forms.Label();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridView2)).BeginInit();
      this.panel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // btnClose
      // 
      this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.btnClose.Location = new System.Drawing.Point(607, 299);
      this.btnClose.Name = "btnClose";
      this.btnClose.Size = new System.Drawing.Size(75, 23);
      this.btnClose.TabIndex = 0;
      this.btnClose.Text = "Close";
      // 
      // dataGridView2
      // 
      this.dataGridView2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.dataGridView2.DataMember = "";
      this.dataGridView2.HeaderForeColor = System.Drawing.SystemColors.ControlText;
      this.dataGridView2.Location = new System.Drawing.Point(8, 69);
      this.dataGridView2.Name = "dataGridView2";
      this.dataGridView2.Size = new System.Drawing.Size(678, 220);
      this.dataGridView2.TabIndex = 1;
      // 
      // panel1
      // 
      this.panel1.BackColor = System.Drawing.Color.White;
      this.panel1.Controls.Add(this.lbEdition);
      this.panel1.Controls.Add(this.TitleLabel);
      this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
      this.panel1.Location = new System.Drawing.Point(0, 0);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(694, 63);
      this.panel1.TabIndex = 12;
      // 
      // lbEdition
      // 
      this.lbEdition.AutoSize = true;
      this.lbEdition.Font = new System.Drawing.Font("Tahoma", 10.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.lbEdition.ForeColor = System.Drawing.Color.Navy;
      this.lbEdition.Location = new System.Drawing.Point(37, 38);
      this.lbEdition.Name = "lbEdition";
      this.lbEdition.Size = new System.Drawing.Size(127, 17);
      this.lbEdition.TabIndex = 4;
      this.lbEdition.Text = "License Information";
      // 
      // TitleLabel
      // 
      this.TitleLabel.AutoSize = true;
      this.TitleLabel.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.TitleLabel.ForeColor = System.Drawing.Color.Navy;
      this.TitleLabel.Location = new System.Drawing.Point(19, 12);
      this.TitleLabel.Name = "label1";
      this.TitleLabel.Size = new System.Drawing.Size(124, 23);
      this.TitleLabel.TabIndex = 3;
      this.TitleLabel.Text = "Devart .NET";
      // 
      // LicenseInformationDialog
      // 
      this.AcceptButton = this.btnClose;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(694, 334);
      this.Controls.Add(this.panel1);
      this.Controls.Add(this.dataGridView2);
      this.Controls.Add(this.btnClose);
      this.HelpButton = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.MinimumSize = new System.Drawing.Size(250, 220);
      this.Name = "LicenseInformationDialog";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "License Information";
      this.Load += new System.EventHandler(this.LicenseInformationDialog_Load);
      this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.LicenseInformationDialog_HelpButtonClicked);
      this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.LicenseInformationDialog_HelpRequested);
      ((System.ComponentModel.ISupportInitialize)(this.dataGridView2)).EndInit();
      this.panel1.ResumeLayout(false);
      this.panel1.PerformLayout();
      this.ResumeLayout(false);

    }

    /// <summary>
    /// Rebuilds the complete findings table from scratch on each call and rebinds it to a newly
    /// created grid. The dte field must already be set. The checks run in this order: registry
    /// license, provider assembly editions, then every project in the solution.
    /// </summary>
    private void FillInformation()
    {
      // Type holds a DesignLevel as int and Action holds a DesignStage as int. Project and
      // Parameter1 hold EnvDTE objects, or DBNull when absent.
      DataTable data = new DataTable();
      DataColumn typeColumn = data.Columns.Add("Type", typeof(int));
      DataColumn descrColumn = data.Columns.Add("Description", typeof(string));
      DataColumn prjColumn = data.Columns.Add("Project", typeof(object));
      DataColumn fileColumn = data.Columns.Add("File", typeof(string));
      DataColumn actionColumn = data.Columns.Add("Action", typeof(int));
      DataColumn p1Column = data.Columns.Add("Parameter1", typeof(object));

      string version;
      string hex;
      string[] assemblyNames;
      Assembly[] assemblies;
      int[] statuses;
      // A status of 0 adds no row. Statuses 1 to 3 have fixed texts, and any other value gets its
      // text from GetOptionalValue together with the hex string that was read.
      int status = LicenseChecker.GetInstance().ReadRegistryLicense(out version, out hex);
      if (status != 0)
      {
        string message;
        switch (status)
        {
          case 1:
            message = ProductName + " is not installed or installed not correctly.";
            break;
          case 2:
            message = ProductName + " is installed not correctly.";
            break;
          case 3:
            message = "Sorry, your trial period has expired.\r\n" + 
                      "To order registered version please visit Devart site";
            break;
          default:
            message = LicenseChecker.GetInstance().GetOptionalValue(status, hex);
            break;
        }
        AddRow(data, null, DesignLevel.High, message);
      }

      // These three names are derived from ProviderName. The same order is used in assemblies and
      // statuses.
      assemblyNames = new string[] { 
        "Devart.Data." + ProviderName,
        "Devart.Data." + ProviderName + ".Design",
        "Devart.Data." + ProviderName + ".Vs"
      };
      assemblies = new Assembly[assemblyNames.Length];
      for (int n = 0; n < assemblyNames.Length; n++)
      {
        try
        {
          // Tries a partial-name load first and then a normal load into the current domain. A
          // failure of both leaves the slot null, and GetAssemblyStatus scores a null slot as 0.
          assemblies[n] = Assembly.LoadWithPartialName(assemblyNames[n]); // Global Assembly Cache
          if (assemblies[n] == null)
            assemblies[n] = AppDomain.CurrentDomain.Load(assemblyNames[n]);
        }
        catch { }
      }

      // Each status is 0 (missing or unknown edition), 1 (standard) or 2 (trial). The bitwise OR
      // equals 3 only when both a standard and a trial assembly were found. For example, statuses
      // {1, 2, 0} give 3, while {1, 1, 0} give 1.
      statuses = new int[assemblyNames.Length];
      int statusSummary = 0;
      for (int n = 0; n < assemblyNames.Length; n++)
      {
        statuses[n] = GetAssemblyStatus(assemblies[n]);
        statusSummary |= statuses[n];
      }
      if (statusSummary == 3)
      {
        string summary = "";
        for (int n = 0; n < assemblyNames.Length; n++)
        {
          Assembly a = assemblies[n];
          if (a != null)
            summary += (summary != "" ? ", " : "") + a.GetName().Name + ": " + (GetAssemblyEdition(assemblies[n]) == "" ? "unknown" : GetAssemblyEdition(a));
        }
        AddRow(data, null, DesignLevel.High, "Incompatible " + ProductName + " assemblies are loaded :" + summary);
      }
      // A summary of 0 means every status is 0. That covers assemblies that were not loaded and
      // ones whose configuration names no known edition.
      if (statusSummary == 0)
      {
        string summary = "";
        // All statuses are 0 in this branch, so every name is appended, and the separator is added
        // only after the first one. This gives "A, B, C".
        for (int n = 0; n < assemblyNames.Length; n++)
          summary += (summary != "" ? ", " : "") + (statuses[n] == 0 ? assemblyNames[n] : "");
        AddRow(data, null, DesignLevel.Medium, "Cannot get information about versions for " + summary);
      }

      solution = dte.Solution;
      int pCount = solution.Projects.Count;
      // EnvDTE collections are 1-based.
      for (int n = 1; n <= pCount; n++)
      {
        Project project = solution.Projects.Item(n);
        // Kind GUID strings are upper-cased with the invariant culture, so the comparison ignores
        // the letter case used by the project system. Solution folders are walked recursively, and
        // every other kind is checked directly.
        switch (project.Kind.ToUpper(CultureInfo.InvariantCulture))
        {
          case "{66A26720-8FB5-11D2-AA7E-00C04F688DDE}": // Solution Folder
            FillSqlProject(data, project);
            break;
          default:
            FillProject(data, project);
            break;
        }
      }

      // This message appears only when every earlier check stayed silent and no project produced a
      // row.
      if (data.Rows.Count == 0)
        AddRow(data, null, DesignLevel.Low, "There is no opened projects.");

      // On the first fill, the form is resized so that the grid's header list view replaces the
      // placeholder. The height is clamped to 250..500, so a computed 620 becomes 500 and 180
      // becomes 250. Later fills keep the form size and shrink the new grid by 3 pixels in each
      // dimension.
      if (grid == null)
      {
        CreateLicenseInformationGrid();
        grid.DataSource = data;
        Size size = this.Size - this.dataGridView2.Size + this.grid.HeaderListView.Size;
        size.Height = Math.Max(250, Math.Min(500, size.Height));
        this.Size = size;
        grid.AdjustForScrollbar(false);
      }
      else
      {
        CreateLicenseInformationGrid();
        grid.DataSource = data;
        grid.Size -= new Size(3, 3);
        grid.AdjustForScrollbar(true);
      }
      // Centers the grid horizontally and keeps its vertical position.
      grid.Location = new Point((ClientSize.Width - grid.Width) / 2, grid.Location.Y);

      // Right-aligns the Close button with the grid. With grid Left 8 and Width 678 (right edge
      // 686) and button Left 607 and Width 75 (right edge 682), dx is 678 + 8 - 607 - 75 + 1 = 5.
      // The button's Left becomes 612. Its Top is then centered in the space below the grid.
      int dx = grid.Width + grid.Left - btnClose.Left - btnClose.Width + 1;
      btnClose.Left += dx;
      btnClose.Top = (ClientSize.Height - grid.Bottom - btnClose.Height) / 2 + grid.Bottom + 1;
    }

    /// <summary>
    /// Walks the items of a solution folder. Items without a SubProject, such as plain files, are
    /// skipped. Nested solution folders recurse, and every other project goes to FillProject. The
    /// ProjectItems indices are 1-based.
    /// </summary>
    private void FillSqlProject(DataTable data, Project project)
    {
      int itemCount = project.ProjectItems.Count;
      for (int n = 1; n <= itemCount; n++)
      {
        Project subProject = project.ProjectItems.Item(n).SubProject;
        if (subProject == null)
        {
          continue;
        }
        switch (subProject.Kind.ToUpper(CultureInfo.InvariantCulture))
        {
          case "{66A26720-8FB5-11D2-AA7E-00C04F688DDE}": // Solution Folder
            FillSqlProject(data, subProject);
            break;
          default:
            FillProject(data, subProject);
            break;
        }
      }
    }

    /// <summary>
    /// Classifies one project and runs the matching checks. The four listed Kind values get only an
    /// informational row. A project that has no file name or no ConfigurationManager is skipped
    /// silently. A project whose properties throw when read gets an "Unknown project type" row.
    /// </summary>
    private void FillProject(DataTable data, Project project)
    {
      switch (project.Kind.ToUpper(CultureInfo.InvariantCulture))
      {
        case "{D183A3D8-5FD8-494B-B014-37F57B35E655}":
        case "{D2ABAB84-BF74-430A-B69E-9DC6D40DDA17}":
        case "{999D2CB9-9277-4465-A902-1604ED3686A3}":
        case "{F14B399A-7131-4C87-9E4B-1186C45EF12D}":
          AddRow(data, project, DesignLevel.Low, "Application with this project type will run with installed " + ProductName);
          return;
      }

      try
      {
        if (project.FileName == null || project.FileName == "" || project.ConfigurationManager == null)
          return;
      }
      catch
      {
        AddRow(data, project, DesignLevel.Medium, "Unknown project type. Embed licensing information if needed according to " + ProductName + " documentation");
        return;
      }

      // This is null when the project has no reference to the provider assembly. The downstream
      // checks use that null to decide whether a licenses.licx line must spell out the full
      // assembly name.
      Reference reference = Connection.GetReference(project, "Devart.Data." + ProviderName);
      ProjectItem[] licensesItems = Connection.GetProjectItemsByName(project, "licenses.licx");
      // Multiple licenses.licx files only raise a warning. Every one of them is still checked
      // below.
      if (licensesItems != null && licensesItems.Length > 1)
        AddRow(data, project, DesignLevel.Medium, "Project has " + licensesItems.Length.ToString() + " licenses.licx files.");
      // View and Function go to the executable-module checks. Procedure goes to the library checks
      // with web false, Schema to the same checks with web true, and Index goes to the web project
      // checks.
      switch (GetProjectType(project))
      {
        case DesignKind.Table:
          AddRow(data, project, DesignLevel.Medium, "Unknown project type. Embed licensing information if needed according to " + ProductName + " documentation");
          break;
        case DesignKind.View:
        case DesignKind.Function:
          FillExecutableModule(data, project, reference, licensesItems);
          break;
        case DesignKind.Procedure:
          FillExecutable(data, project, reference, licensesItems, false);
          break;
        case DesignKind.Schema:
          FillExecutable(data, project, reference, licensesItems, true);
          break;
        case DesignKind.Index:
          FillWebProject(data, project, reference, licensesItems);
          break;
        default:
          AddRow(data, project, DesignLevel.Medium, "Unknown project type. Embed licensing information if needed according to " + ProductName + " documentation");
          break;
      }
    }

    /// <summary>
    /// Maps the OutputType property: 0 gives View, 1 gives Function and 2 gives Procedure, because
    /// shared stays false. Any other value, or a missing property, leaves Table. An int-valued
    /// WebSiteType property overrides the result to Index whatever the OutputType is.
    /// </summary>
    private static DesignKind GetProjectType(Project project)
    {
      DesignKind result = DesignKind.Table;
      object output = Connection.GetProjectProperty(project.Properties, "OutputType");
      bool shared = false;
      if (output != null && output.GetType() == typeof(int))
      {
        switch ((int)output)
        {
          case 0:
            result = shared ? DesignKind.Key : DesignKind.View;
            break;
          case 1:
            result = shared ? DesignKind.Key : DesignKind.Function;
            break;
          case 2:
            result = shared ? DesignKind.Column : DesignKind.Procedure;
            break;
        }
      }

      output = Connection.GetProjectProperty(project.Properties, "WebSiteType");
      if (output != null && output.GetType() == typeof(int))
      {
        result = DesignKind.Index;
      }
      return result;
    }

    /// <summary>
    /// Adds an informational row with no fix. The action is Begin and there is no file or
    /// parameter.
    /// </summary>
    private static void AddRow(DataTable data, object project, DesignLevel prType, string message)
    {
      AddRow(data, project, prType, message, DesignStage.Begin, null, null);
    }

    /// <summary>
    /// A row is skipped when one with the same Type, Description and Project already exists.
    /// Action, File and Parameter1 are not compared, so the first row added wins. A null project is
    /// stored as DBNull, which object.Equals does not treat as equal to null, so rows without a
    /// project are never deduplicated.
    /// </summary>
    private static void AddRow(DataTable data, object project, DesignLevel prType, string message, DesignStage action, string file, object param1)
    {
      for (int n = 0; n < data.Rows.Count; n++)
      {
        DataRow row = data.Rows[n];
        if (object.Equals(row["Type"], (int)prType) && object.Equals(row["Description"], message) && object.Equals(row["Project"], project))
        {
          return;
        }
      }

      DataRow newRow = data.NewRow();
      newRow["Type"] = (int)prType;
      newRow["Description"] = message;
      newRow["Project"] = project == null ? DBNull.Value : project;
      newRow["Action"] = (int)action;
      newRow["File"] = (object)file == null ? DBNull.Value : (object)file;
      newRow["Parameter1"] = param1 == null ? DBNull.Value : param1;
      data.Rows.Add(newRow);
    }

    /// <summary>
    /// Runs the library-side checks once for each licenses.licx item, or once with a null item when
    /// there are none. It checks this project's licx and *.licenses resource. For non-web projects
    /// it also checks each project that Connection.CollectProjects returns, matching it against the
    /// file names read from the licx item.
    /// </summary>
    private void FillComponent(DataTable data, Project project, Reference reference, ProjectItem[] items, bool web)
    {
      // The count is items.Length, or 1 when items is null, so the loop body always runs at least
      // once.
      for (int i = items == null ? 1 : items.Length, itemsIndex = 0; itemsIndex < i; itemsIndex++)
      {
        ProjectItem item = items == null ? null : items[itemsIndex];
        // autocreate is true when there is no reference. In that case CheckLicx reports a short
        // two-part licx line as a problem.
        int licenxStatus = CheckLicx(data, project, reference, reference == null, item); // licenses.licx
        int licenseStatus = CheckConfig(data, project); // *.licenses resource
        if (licenxStatus == 0)
          AddRow(data, project, DesignLevel.Low, "The project has correct licenses.licx file.");
        if (licenseStatus == 0)
          AddRow(data, project, DesignLevel.Low, "The project has correct license in *.licenses recourse.");

        // This return leaves the whole method, so any remaining licx items are not checked.
        if (reference == null && !CheckIfProjectUseLicense(project))
        {
          AddRow(data, project, DesignLevel.Low, "License is not needed. The library does not have reference to Devart.Data." + ProviderName + ".");
          return;
        }

        if (!web)
        {
          ArrayList useList = new ArrayList();
          #region Find executable for this library

          string itemFile = null;
          string[] macrosFiles = null;
          if (item != null)
          {
            itemFile = Connection.GetProjectProperty(item.Properties, "FullPath") as string;
            // macrosFiles is the list of file names that ReadFileNameList gets from this licx
            // file. It stays null when there is no licx item.
            macrosFiles = LicenseChecker.GetInstance().ReadFileNameList(itemFile);
          }
          ArrayList projectList = new ArrayList();
          Connection.CollectProjects(solution, project, projectList);
          // When no other projects are collected, the result is a Medium row with a Save fix. The
          // method then returns without listing any users.
          if (projectList.Count == 0)
          {
            AddRow(data, project, DesignLevel.Medium, "The library has a reference to Devart.Data." + ProviderName + " but cannot check if the library is used by an additional executable.", DesignStage.Save, itemFile, item);
            return;
          }
          for (int n = 0; n < projectList.Count; n++)
          {
            Project p2 = projectList[n] as Project;
            string p2Assembly = Connection.GetProjectProperty(p2.Properties, "OutputFileName") as string;
            // ourFile is -1 when there is no file-name list, 0 when the list exists but does not
            // contain this project's output, and 1 when it matches. The match ignores case, so
            // "App.EXE" matches "app.exe".
            int ourFile = -1;
            if (macrosFiles != null && macrosFiles.Length > 0)
            {
              ourFile = 0;
              if (p2Assembly != null)
              {
                for (int i2 = 0; i2 < macrosFiles.Length; i2++)
                {
                  if (String.Compare(macrosFiles[i2], p2Assembly, true) == 0)
                  {
                    ourFile = 1;
                    break;
                  }
                }
              }
            }
            bool problem = false;
            // The other project is checked for its own license when this project's list does not
            // name it, or when this project has no valid licx and no valid resource. It counts as
            // a problem only if both its licx and its resource checks fail.
            if (ourFile <= 0 || (licenxStatus != 0 && licenseStatus != 0))
            {
              Reference r2 = Connection.GetReference(p2, "Devart.Data." + ProviderName);
              ProjectItem[] p2licx = Connection.GetProjectItemsByName(p2, "licenses.licx");
              problem = (CheckLicx(data, p2, r2, r2 == null, p2licx) != 0) && (CheckConfig(data, p2) != 0);
            }
            if (!problem)
            {
              useList.Add(p2Assembly);
            }
            else
            {
              // Each problem row carries this project's licx path and item, so the Save or Edit
              // fix works on this project's file.
              if (licenxStatus == -1 && licenseStatus == -1)
                AddRow(data, project, DesignLevel.High, "The library is used by " + p2.Name + " but licenses.licx is not found in " + project.Name + ".", DesignStage.Save, itemFile, item);
              if (ourFile == -1)
                AddRow(data, project, DesignLevel.High, "The library is used by " + p2.Name + " but licenses.config is not found in " + project.Name + ".", DesignStage.Save, itemFile, item);
              else if (ourFile == 0)
                AddRow(data, project, DesignLevel.High, "The library is used by " + p2.Name + " but licenses.config does not have a reference.", DesignStage.Edit, itemFile, item);
            }
          }
          string attachedExecutables = "";
          for (int i2 = 0; i2 < useList.Count; i2++)
          {
            if (attachedExecutables != "")
              attachedExecutables += ", ";
            attachedExecutables += (string)useList[i2];
          }
          if (macrosFiles != null)
          {
            // The user list is upper-cased and wrapped in ", " on both sides, so that a name from
            // the licx list can be looked up by substring. For example, "A.EXE" is searched for in
            // ", A.EXE, B.DLL, ". Names that are not found are appended.
            string attachedExecutablesMacros = ", " + attachedExecutables.ToUpper(CultureInfo.InvariantCulture) + ", ";
            for (int i2 = 0; i2 < macrosFiles.Length; i2++)
            {
              if (attachedExecutablesMacros.IndexOf(macrosFiles[i2].ToUpper(CultureInfo.InvariantCulture)) < 0)
              {
                if (attachedExecutables != "")
                  attachedExecutables += ", ";
                attachedExecutables += macrosFiles[i2];
              }
            }
          }
          if (attachedExecutables != "")
            AddRow(data, project, DesignLevel.Low, "The library can be used by " + attachedExecutables + ".");
          #endregion
        }
      }
    }

    /// <summary>
    /// Returns -1 when the project has no OutputFileName, or when no matching .licenses item could
    /// be read. It returns 0 when at least one item holds a valid license, and 1 when items were
    /// read but none was valid. Build-action and read errors add their own rows along the way.
    /// </summary>
    private int CheckConfig(DataTable data, Project project)
    {
      bool readSucceeded = false;
      bool licenseValid = false;
      string fileName = Connection.GetProjectProperty(project.Properties, "OutputFileName") as string;
      if (fileName == null)
        return -1;
      string assemblyName = System.IO.Path.GetFileNameWithoutExtension(fileName);

      // Items are looked up by the output file name plus ".licenses", for example
      // "App.exe.licenses".
      ProjectItem[] items = Connection.GetProjectItemsByExtension(project, fileName + ".licenses", true);
      int count = items == null ? 0 : items.Length;
      for (int n = 0; n < count; n++)
      {
        ProjectItem item = items[n];
        string path = Connection.GetProjectProperty(item.Properties, "FullPath") as string;
        if (path == null)
          continue;

        #region Check BuildAction
        object action = Connection.GetProjectProperty(item.Properties, "BuildAction");
        // Any int BuildAction other than 3 adds an End row. Its fix button then sets the value
        // that grid_ButtonClick writes.
        if (action != null && action.GetType() == typeof(int) && (int)action != 3)
        {
          AddRow(data, project, DesignLevel.High, "Build Action must be \"Embedded Resource\" for " + path + " file.", DesignStage.End, path, item);
        }
        #endregion
        FileStream fileStream = null;
        try
        {
          // A file that cannot be opened gets a row, and the loop continues with the next item.
          fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
        }
        catch (Exception)
        {
          AddRow(data, project, DesignLevel.High, "Cannot read from file " + path + ".");
        }
        if (fileStream != null)
        {
          try
          {
            string licenseAssemblyName;
            string licenseProjectName = null;
            // A status of 0 from the resource reader moves on to validation against the project's
            // assembly name. A status of 1 means nothing usable was read, and any other value
            // counts as a successful read.
            int readStatus = CRLicenseProvider.SingletonInstance.GetLicenseAssemblyName(fileStream, fileName.ToUpper(CultureInfo.InvariantCulture), this.typeArg.AssemblyQualifiedName, out licenseAssemblyName, out licenseProjectName);
            if (readStatus == 0)
              readStatus = LicenseChecker.GetInstance().ValidateLicense(licenseAssemblyName, assemblyName, true, out licenseProjectName);
            if (readStatus != 1)
              readSucceeded = true;
            if (readStatus != 0)
            {
              string error;
              switch (readStatus)
              {
                case 2:
                  error = "License is not valid in " + path + " file.";
                  break;
                case 3:
                  error = "License is expired in " + path + " file.";
                  break;
                default:
                  error = LicenseChecker.GetInstance().GetOptionalValue(readStatus, licenseProjectName);
                  break;
              }
              AddRow(data, project, DesignLevel.High, error);
            }
            else
            {
              licenseValid = true;
            }
          }
          finally
            {
              // The stream is closed in every case, including when the license check throws.
              fileStream.Close();
            }
        }
      }

      if (readSucceeded)
        return licenseValid ? 0 : 1;
      else
        return -1;
    }

    /// <summary>
    /// Scores the first AssemblyConfigurationAttribute: a configuration containing "trial" gives 2,
    /// one containing "standard" gives 1, and anything else gives 0. "trial" is tested first, so
    /// "Standard Trial" scores 2. The values are distinct bits so that FillInformation can OR them
    /// together.
    /// </summary>
    private int GetAssemblyStatus(Assembly assembly)
    {
      if (assembly == null)
        return 0;

      object[] options = assembly.GetCustomAttributes(typeof(AssemblyConfigurationAttribute), true);
      if (options != null && options.Length != 0)
      {
        if (((AssemblyConfigurationAttribute)options[0]).Configuration.ToLower(CultureInfo.InvariantCulture).IndexOf("trial") >= 0)
          return 2;
        else if (((AssemblyConfigurationAttribute)options[0]).Configuration.ToLower(CultureInfo.InvariantCulture).IndexOf("standard") >= 0)
          return 1;
        else
          return 0;
      }
      else
        return 0;
    }

    /// <summary>
    /// Returns the raw configuration text of the first AssemblyConfigurationAttribute, or an empty
    /// string when there is none or the assembly is null.
    /// </summary>
    private string GetAssemblyEdition(Assembly assembly)
    {
      if (assembly == null)
        return "";

      object[] options = assembly.GetCustomAttributes(typeof(AssemblyConfigurationAttribute), true);
      if (options != null && options.Length != 0)
      {
        return ((AssemblyConfigurationAttribute)options[0]).Configuration;
      }
      else
        return "";
    }

    /// <summary>
    /// Aggregates the single-item checks. It returns -1 when no item has the connection line,
    /// including when items is null. It returns 1 when any item reported a problem, and 0 when the
    /// line was found and every item was clean.
    /// </summary>
    private int CheckLicx(DataTable data, Project project, Reference reference, bool autocreate, ProjectItem[] items)
    {
      bool set = false;
      bool licxIncorrect = true;
      int count = items == null ? 1 : items.Length;
      for (int n = 0; n < count; n++)
      {
        ProjectItem licx = items == null ? null : items[n];
        int licxStatus = CheckLicx(data, project, reference, autocreate, licx);
        if (licxStatus != -1)
          set = true;
        if (licxStatus == 1)
          licxIncorrect = false;
      }

      return set ? (licxIncorrect ? 0 : 1) : -1;
    }

    /// <summary>
    /// Checks one licenses.licx item. It returns -1 when the item is null or has no connection
    /// line, 1 when a problem row was added, and 0 when the line is well formed. A BuildAction row
    /// does not change the result.
    /// </summary>
    private int CheckLicx(DataTable data, Project project, Reference reference, bool autocreate, ProjectItem item)
    {
      if (item == null)
        return -1;
      bool problem = false;

      #region Check BuildAction
      object action = Connection.GetProjectProperty(item.Properties, "BuildAction");
      string path = Connection.GetProjectProperty(item.Properties, "FullPath") as string;
      if (action != null && action.GetType() == typeof(int) && (int)action != 3)
      {
        AddRow(data, project, DesignLevel.High, "Build Action must be \"Embedded Resource\" for licenses.licx file.", DesignStage.End, path, item);
      }
      #endregion
      try
      {
        // Unsaved editor changes are saved first, so the file that is read matches what the user
        // sees.
        if (item.IsDirty)
          item.Save(path);

        using (StreamReader sr = new StreamReader(path))
        {
          bool connectionLineFound = false;
          string line = sr.ReadLine();
          while (line != null)
          {
            if (line != "")
            {
              // The expected line has five comma-separated parts: the connection type, the
              // assembly name, Version, Culture and PublicKeyToken. A two-part line with the right
              // assembly name passes unless autocreate is set. A line with three or four parts is
              // always invalid.
              string[] ss = line.Split(new Char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
              if (ss.Length >= 1 && ss[0].Trim() == "Devart.Data." + ProviderName + "." + ConnectionPrefix + "Connection")
              {
                connectionLineFound = true;
                if (ss.Length < 2 || ss[1].Trim() != "Devart.Data." + ProviderName)
                {
                  AddRow(data, project, DesignLevel.High, "Invalid link to Devart.Data." + ProviderName + "." + ConnectionPrefix + "Connection in licenses.licx file.", DesignStage.Load, path, item);
                  problem = true;
                }
                else
                {
                  if (ss.Length != 2)
                  {
                    // When Version differs from ProviderVersion, the row is High if the version
                    // equals the referenced assembly's non-zero version, and Medium otherwise.
                    if (ss.Length >= 3 && ss[2].Trim().StartsWith("Version") && ss[2].Trim() != "Version=" + ProviderVersion)
                    {
                      if (reference != null && reference.Version != "0.0.0.0" && ss[2].Trim() == "Version=" + reference.Version)
                        AddRow(data, project, DesignLevel.High, "Wrong Devart.Data." + ProviderName + " version in licenses.licx file.", DesignStage.Load, path, item);
                      else
                        AddRow(data, project, DesignLevel.Medium, "Possibly Devart.Data." + ProviderName + " version is wrong in licenses.licx file.", DesignStage.Begin, path, item);
                      problem = true;
                    }
                    if (ss.Length != 5)
                    {
                      AddRow(data, project, DesignLevel.High, "Invalid link to Devart.Data." + ProviderName + "." + ConnectionPrefix + "Connection in licenses.licx file.", DesignStage.Load, path, item);
                      problem = true;
                    }
                    else if (ss[3].Trim() != "Culture=neutral" ||
                        ss[4].Trim() != "PublicKeyToken=09af7300eec23701")
                    {
                      AddRow(data, project, DesignLevel.High, "Invalid link to Devart.Data." + ProviderName + "." + ConnectionPrefix + "Connection in licenses.licx file.", DesignStage.Load, path, item);
                      problem = true;
                    }
                  }
                  if (autocreate && ss.Length <= 2)
                  {
                    AddRow(data, project, DesignLevel.High, "Project does not have a reference to Devart.Data." + ProviderName + ". It is recommended to write a complete link to Devart.Data." + ProviderName + "." + ConnectionPrefix + "Connection in the licenses.licx file.", DesignStage.Load, path, item);
                    problem = true;
                  }
                }
                // The line is known to be non-empty here, so indexing its first and last
                // characters is in range.
                if ((line.Length >= 1 && line[0] == ' ') || line[line.Length - 1] == ' ')
                {
                  AddRow(data, project, DesignLevel.High, "Link to Devart.Data." + ProviderName + "." + ConnectionPrefix + "Connection must have no leading and trailing spaces in the licenses.licx file.", DesignStage.Load, path, item);
                  problem = true;
                }
              }
            }
            line = sr.ReadLine();
          }
          if (!connectionLineFound)
            return -1;
        }
      }
      catch (Exception ex)
      {
        // Any read or save error becomes a High row, and the item counts as having a problem.
        AddRow(data, project, DesignLevel.High, ex.Message);
        problem = true;
      }

      return problem ? 1 : 0;
    }

    /// <summary>
    /// Looks in app.config and then web.config. It returns true at the first entity-client
    /// connection string that matches the provider pattern, or at the first compilation assembly
    /// entry that matches the assembly-name pattern. Only the first item found under each name is
    /// read. Errors in one file are ignored and the search moves on to the next file.
    /// </summary>
    private bool CheckIfProjectUseLicense(Project project)
    {
      string providerName = String.Format("\\bprovider\\s*=\\s*Devart.Data.{0}\\b", ProviderName);
      string assemblyName = String.Format("\\bDevart.Data.{0}\\b", ProviderName);
      bool someProblem = false;
      for (int i = 0; i < 2; i++)
      {
        try
        {
          string file = (i == 0) ? "app.config" : "web.config";
          ProjectItem[] itemConfig = Connection.GetProjectItemsByName(project, file);
          bool fileExists = (itemConfig != null && itemConfig.Length != 0);
          if (fileExists)
          {
            string path = Connection.GetProjectProperty(itemConfig[0].Properties, "FullPath") as string;

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(path);

            // Search entity framework
            XmlNodeList xmlNodeList = xmlDoc.SelectNodes("configuration/connectionStrings/add");
            foreach (XmlNode x in xmlNodeList)
            {
              XmlNode attribute = x.Attributes.GetNamedItem("providerName");
              if (attribute != null && attribute.Value.ToLower() == "system.data.entityclient")
              {
                attribute = x.Attributes.GetNamedItem("connectionString");
                if (attribute != null && attribute.Value != null)
                {
                  System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(providerName);
                  someProblem = regex.IsMatch(attribute.Value);
                  if (someProblem)
                    return someProblem;
                }
              }
            }
            xmlNodeList = xmlDoc.SelectNodes("configuration/system.web/compilation/assemblies/add");
            foreach (XmlNode x in xmlNodeList)
            {
              XmlNode attribute = x.Attributes.GetNamedItem("assembly");
              if (attribute != null && attribute.Value != null)
              {
                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(assemblyName);
                someProblem = regex.IsMatch(attribute.Value);
                if (someProblem)
                  return someProblem;
              }
            }
          }
        }
        catch
        {
        }
      }
      return someProblem;
    }

    /// <summary>
    /// Runs the library checks. When the project references the provider assembly, it also checks
    /// the license embedded in the compiled output.
    /// </summary>
    private void FillExecutable(DataTable data, Project project, Reference reference, ProjectItem[] items, bool web)
    {
      FillComponent(data, project, reference, items, web);
      if (reference != null)
        FillWebProject(data, project);
    }

    /// <summary>
    /// Checks a web project: its licenses.licx with autocreate off, then each App_Licenses.dll
    /// under a top-level bin folder. The folder name is matched without regard to case.
    /// </summary>
    private void FillWebProject(DataTable data, Project project, Reference reference, ProjectItem[] items)
    {
      int licxStatus = CheckLicx(data, project, reference, false, items);
      if (licxStatus == -1)
        AddRow(data, project, DesignLevel.Medium, "The web project does not have Devart license.", DesignStage.Load, null, null);
      else if (licxStatus == 0)
        AddRow(data, project, DesignLevel.Low, "The project has correct licenses.licx file.");

      ProjectItem binProject = null;
      int itemCount = project.ProjectItems.Count;
      for (int n = 1; n <= itemCount; n++)
      {
        ProjectItem item = project.ProjectItems.Item(n);
        if (item.Name.ToLower(CultureInfo.InvariantCulture) == "bin")
        {
          binProject = item;
          break;
        }
      }

      ProjectItem[] itemLicenses = null;
      if (binProject != null)
        itemLicenses = Connection.GetProjectItemsByName(binProject, "App_Licenses.dll");
      if (itemLicenses != null && itemLicenses.Length > 1)
        AddRow(data, project, DesignLevel.Medium, "The project has " + itemLicenses.Length.ToString() + " App_Licenses.dll files.");

      // No row for a missing file is added when the lookup returned an empty array rather than
      // null.
      if (itemLicenses == null)
        AddRow(data, project, DesignLevel.Medium, "The web project does not have App_Licenses.dll file. Choose \"Build Runtime Licenses\" from the popup menu of the licenses.licx file to produce App_Licenses.dll.");
      else
        for (int i = 0; i < itemLicenses.Length; i++)
        {
          ProjectItem item = itemLicenses[i];
          string path = Connection.GetProjectProperty(item.Properties, "FullPath") as string;
          Stream moduleStream = GetLicenseSchema(data, project, path);
          if (moduleStream != null)
          {
            string licenseAssemblyName;
            string licenseProjectName = null;
            // The resource name is fixed in upper case here, whereas other callers pass the
            // project's output file name upper-cased.
            int status = CRLicenseProvider.SingletonInstance.GetLicenseAssemblyName(moduleStream, "APP_LICENSES.DLL", this.typeArg.AssemblyQualifiedName, out licenseAssemblyName, out licenseProjectName);
            if (status == 0)
              status = LicenseChecker.GetInstance().ValidateLicense(licenseAssemblyName, "App_Licenses", true, out licenseProjectName);
            if (status != 0)
            {
              string message;
              switch (status)
              {
                case 1:
                  message = this.ProductName + "App_Licenses.dll file has no information about " + this.ProductName + ".";
                  break;
                case 2:
                  message = "License is not valid in App_Licenses.dll file.";
                  break;
                case 3:
                  message = "License is expired in App_Licenses.dll file.";
                  break;
                default:
                  message = LicenseChecker.GetInstance().GetOptionalValue(status, licenseProjectName);
                  break;
              }
              AddRow(data, project, DesignLevel.High, message);
            }
            else
              AddRow(data, project, DesignLevel.Low, "The project has correct license in App_Licenses.dll file.");
          }
        }
    }

    private void FillExecutableModule(DataTable data, Project project, Reference reference, ProjectItem[] items)
    {
      int licxStatus = CheckLicx(data, project, reference, reference == null, items); // licenses.licx
      int licenseStatus = CheckConfig(data, project); // *.licenses resource
      if (licxStatus == -1 && licenseStatus == -1)
      {
        if (reference == null && !CheckIfProjectUseLicense(project))
          AddRow(data, project, DesignLevel.Low, "License is not needed. Application does not have a reference to Devart.Data." + ProviderName + ".");
        else
          AddRow(data, project, DesignLevel.High, "The executable application has a reference to Devart.Data." + ProviderName + ". It must have license information inside.", DesignStage.Load, null, null);
      }
      else
      {
        if (licxStatus == 0)
          AddRow(data, project, DesignLevel.Low, "The project has correct licenses.licx file.");
        if (licenseStatus == 0)
          AddRow(data, project, DesignLevel.Low, "The project has correct license resource.");
      }
      if (licxStatus != -1 || licenseStatus != -1)
        FillExecutableModuleEmbedded(data, project);
    }

    /// <summary>
    /// Reads OutputPath from the project file XML. Only the direct children of the document's first
    /// node are examined. A PropertyGroup qualifies when its first attribute contains both
    /// "$(Configuration)" and the configuration name, for example a Condition of
    /// "'$(Configuration)|$(Platform)' == 'Debug|AnyCPU'" with "Debug". It returns an empty string
    /// when nothing matches.
    /// </summary>
    private string GetOutputDirectory(string projectPath, string configuration)
    {
      XmlDocument xmlDoc = new XmlDocument();
      xmlDoc.Load(projectPath);
      XmlNode csprojNode = xmlDoc.FirstChild;
      for (int i = 0; i < csprojNode.ChildNodes.Count; i++)
      {
        XmlNode node = csprojNode.ChildNodes[i];
        if (node.Name == "PropertyGroup")
        {
          if (node.Attributes.Count > 0 && node.Attributes[0].Value.Contains("$(Configuration)") && node.Attributes[0].Value.Contains(configuration))
          {
            foreach (XmlNode child in node.ChildNodes)
            {
              if (child.Name == "OutputPath")
              {
                return child.InnerText;
              }
            }
          }
        }
      }
      return "";
    }

    private void FillExecutableModuleEmbedded(DataTable data, Project project)
    {
      string properties = "";
      for (int i = 1; i <= project.Properties.Count; i++)
      {
        Property property = project.Properties.Item(i);
        properties += property.Name + "=";
        try
        {
          object val = property.Value;
          properties += val.ToString();
        }
        catch
        {
          properties += "Exxx";
        }
        properties += "\r\n";
      }
      // The output path comes from the active configuration. When that property is missing, it
      // falls back to parsing the project file.
      string fileName = Connection.GetProjectProperty(project.Properties, "OutputFileName") as string;
      string outputDir = Connection.GetProjectProperty(project.ConfigurationManager.ActiveConfiguration.Properties, "OutputPath") as string;
      if (outputDir == null)
      {
        // The project file path is the project's FullPath folder combined with its FileName.
        string projectFile = System.IO.Path.Combine(Connection.GetProjectProperty(project.Properties, "FullPath") as string, Connection.GetProjectProperty(project.Properties, "FileName") as string);
        outputDir = GetOutputDirectory(projectFile, project.ConfigurationManager.ActiveConfiguration.ConfigurationName);
      }
      string filePath;
      // A relative output directory is resolved against the project folder. For example,
      // "bin\Debug\" with "App.exe" under "C:\P\" gives "C:\P\bin\Debug\App.exe".
      if (System.IO.Path.IsPathRooted(outputDir))
        filePath = System.IO.Path.Combine(outputDir, fileName);
      else
        filePath = System.IO.Path.Combine(Connection.GetProjectProperty(project.Properties, "FullPath") as string, System.IO.Path.Combine(outputDir, fileName));
      string assemblyName = System.IO.Path.GetFileNameWithoutExtension(fileName);

      // A missing build output gives a Medium row and no further checks.
      if (!System.IO.File.Exists(filePath))
      {
        AddRow(data, project, DesignLevel.Medium, "Cannot check license information in the compiled module, file does not exist: " + filePath);
        return;
      }

      Stream moduleStream = GetLicenseSchema(data, project, filePath);
      if (moduleStream == null)
        return;

      string licenseProjectName = null;
      int status = CRLicenseProvider.SingletonInstance.GetLicenseAssemblyName(moduleStream, fileName.ToUpper(CultureInfo.InvariantCulture), this.typeArg.AssemblyQualifiedName, out string licenseAssemblyName, out licenseProjectName);
      if (status == 0)
        status = LicenseChecker.GetInstance().ValidateLicense(licenseAssemblyName, assemblyName, true, out licenseProjectName);
      if (status != 0)
      {
        string message;
        switch (status)
        {
          case 2:
            message = "License is not valid in " + filePath + " file.";
            break;
          case 3:
            message = "License is expired in " + filePath + " file.";
            break;
          default:
            message = LicenseChecker.GetInstance().GetOptionalValue(status, licenseProjectName);
            break;
        }
        AddRow(data, project, DesignLevel.High, "Error in the compiled module: " + message);
      }
      else
        AddRow(data, project, DesignLevel.Low, "The compiled module has correct license information.");
    }

    /// <summary>
    /// Does the same output check as FillExecutableModuleEmbedded, but without the project-file
    /// fallback. A missing OutputPath goes straight into Path.IsPathRooted.
    /// </summary>
    private void FillWebProject(DataTable data, Project project)
    {
      string fileName = Connection.GetProjectProperty(project.Properties, "OutputFileName") as string;
      string outputDir = Connection.GetProjectProperty(project.ConfigurationManager.ActiveConfiguration.Properties, "OutputPath") as string;
      string filePath;
      if (System.IO.Path.IsPathRooted(outputDir))
        filePath = System.IO.Path.Combine(outputDir, fileName);
      else
        filePath = System.IO.Path.Combine(Connection.GetProjectProperty(project.Properties, "FullPath") as string, System.IO.Path.Combine(outputDir, fileName));
      string assemblyName = System.IO.Path.GetFileNameWithoutExtension(fileName);

      if (!System.IO.File.Exists(filePath))
      {
        AddRow(data, project, DesignLevel.Medium, "Cannot check license information in the compiled module, file does not exist: " + filePath);
        return;
      }

      Stream moduleStream = GetLicenseSchema(data, project, filePath);
      if (moduleStream == null)
        return;

      string licenseProjectName = null;
      int status = CRLicenseProvider.SingletonInstance.GetLicenseAssemblyName(moduleStream, fileName.ToUpper(CultureInfo.InvariantCulture), this.typeArg.AssemblyQualifiedName, out string licenseAssemblyName, out licenseProjectName);
      if (status == 0)
        status = LicenseChecker.GetInstance().ValidateLicense(licenseAssemblyName, assemblyName, true, out licenseProjectName);
      if (status != 0)
      {
        string message;
        switch (status)
        {
          case 2:
            message = "License is not valid in " + filePath + " file.";
            break;
          case 3:
            message = "License is expired in " + filePath + " file.";
            break;
          default:
            message = LicenseChecker.GetInstance().GetOptionalValue(status, licenseProjectName);
            break;
        }
        AddRow(data, project, DesignLevel.High, "Error in the compiled module: " + message);
      }
      else
        AddRow(data, project, DesignLevel.Low, "The compiled module has correct license information.");
    }

    private Stream GetLicenseSchema(DataTable data, Project project, string assemblyPath)
    {
      AssemblyLoader loader;
      AppDomain appDomain = AssemblyLoader.LoadAssembly(assemblyPath, out loader);
      try
      {
        string alternateAssemblyPath = loader.AssemblyFileName;
        string alternateAssemblyName = Path.GetFileNameWithoutExtension(alternateAssemblyPath);
        string ext = Path.GetExtension(alternateAssemblyPath).ToUpper(CultureInfo.InvariantCulture);
        string licenseResourceName;
        byte[] cr;
        if (ext == ".EXE" || ext == ".DLL")
        {
          licenseResourceName = alternateAssemblyPath + ".licenses";
          cr = loader.GetAssemblyLicenseResource(licenseResourceName);
        }
        else
        {
          alternateAssemblyPath = alternateAssemblyName + ".exe";
          licenseResourceName = alternateAssemblyPath + ".licenses";
          cr = loader.GetAssemblyLicenseResource(licenseResourceName);
          if (cr == null)
          {
            alternateAssemblyPath = alternateAssemblyName + ".dll";
            licenseResourceName = alternateAssemblyPath + ".licenses";
            cr = loader.GetAssemblyLicenseResource(licenseResourceName);
          }
        }
        if (cr == null)
        {
          AddRow(data, project, DesignLevel.Medium, "The compilled module does not have license information.");
          return null;
        }
        // The MemoryStream wraps only the returned byte array, so it stays readable after the
        // domain is unloaded in the finally block.
        return new MemoryStream(cr);
      }
      catch (Exception ex)
      {
        AddRow(data, project, DesignLevel.High, ex.Message);
      }
      finally
      {
        // Runs on every path, including the early returns, so no loaded assembly stays in a live
        // domain.
        AppDomain.Unload(appDomain);
      }
      return null;
    }

    /// <summary>
    /// Entry point for the dialog. It stores the DTE before filling, because FillInformation and
    /// ShowHelp need it. A failed fill is reported, and the dialog still opens modally.
    /// </summary>
    public void ShowLicenseInformation(_DTE dte)
    {
      this.dte = dte;
      try
      {
        FillInformation();
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, ProductName);
      }
      ShowDialog();
    }

    /// <summary>
    /// Its AssemblyQualifiedName is passed to GetLicenseAssemblyName, so ProviderType must be
    /// non-null whenever a license resource is read.
    /// </summary>
    private Type typeArg
    {
      get { return ProviderType; }
    }

    private void LicenseInformationDialog_Load(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Opens the help topic through the DTE "Help" object. Nothing happens when there is no URL, no
    /// DTE or no help object.
    /// </summary>
    private void ShowHelp()
    {
      if (GetHelpUrl() != null && GetHelpUrl() != String.Empty && this.dte != null)
      {
        Microsoft.VisualStudio.VSHelp.Help help = ((_DTE)dte).GetObject("Help") as Microsoft.VisualStudio.VSHelp.Help;
        if (help != null)
          help.DisplayTopicFromURL(GetHelpUrl());
      }
    }

    /// <summary>
    /// The title-bar help button and the F1 key both lead to the same ShowHelp call.
    /// </summary>
    private void LicenseInformationDialog_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
    {
      ShowHelp();
    }

    private void LicenseInformationDialog_HelpRequested(object sender, HelpEventArgs e)
    {
      ShowHelp();
    }
  }
}
