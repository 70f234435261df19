/*
 * Converts the code files of a Visual Studio solution, or of its active project, from one data
 * provider to another through a three-page wizard, and records each file's outcome in an XML log.
 * Moving forward off MigrationOptionsPage stores the chosen scope and provider mask in the wizard
 * and calls ConvertProjects. That method creates the log, walks each project's items recursively,
 * hands each file to the converter a subclass supplies, then swaps the project's assembly
 * references. The options page also hosts the progress bar that the walk advances. On Finish the
 * log is shown in the IDE's web browser when the report option is set.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Windows.Forms;
using System.Text;
using System.IO;
using System.ComponentModel.Design.Serialization;
using EnvDTE;
using VSLangProj;
using VsWebSite;
using Devart.Common.Design;
using Devart.Common.Design.WizardBase;

namespace Devart.Common.Wizards
{
  /// <summary>
  /// Builds the migration report as plain text appended to one XML file, so the calls must come in
  /// order: CreateLogFile first, any number of Append calls, then CloseLog.
  /// </summary>
  internal class MigrationLog
  {
    /// <summary>
    /// Overwrites any earlier log in the solution folder and writes only the header and Properties
    /// block, leaving the root UpgradeLog element open for later events. Returns the log path that
    /// the Append methods and CloseLog take.
    /// </summary>
    public static string CreateLogFile(string solutionPath, string solutionFile)
    {
      string filename = Path.Combine(solutionPath, "MigrationLog.xml");
      StringBuilder strBuilder = new StringBuilder();
      strBuilder.AppendLine(@"<?xml version=""1.0"" encoding=""UTF-8""?>");
      // The stylesheet path is relative, so it resolves against the _MigrationReport_Files folder
      // created beside the log below.
      strBuilder.AppendLine(@"<?xml-stylesheet type='text/xsl' href='_MigrationReport_Files/MigrationReport.xslt'?>");
      strBuilder.AppendLine("<UpgradeLog>");
      strBuilder.AppendLine("<Properties>");
      // SecurityElement.Escape turns XML special characters in the value into entities, so a path
      // containing a quote or ampersand cannot break the attribute.
      strBuilder.AppendLine(string.Format("<Property Name=\"Solution\" Value=\"{0}\"></Property>", System.Security.SecurityElement.Escape(solutionFile)));
      strBuilder.AppendLine(string.Format("<Property Name=\"Solution File\" Value=\"{0}\"></Property>", System.Security.SecurityElement.Escape(solutionPath)));
      strBuilder.AppendLine(string.Format("<Property Name=\"Date\" Value=\"{0}\"></Property>", DateTime.Now.ToString()));
      strBuilder.AppendLine("</Properties>");

      File.WriteAllText(filename, strBuilder.ToString());

      // CreateDirectory does nothing if the folder already exists, so repeated runs reuse it.
      string reportFilesPath = Path.Combine(solutionPath, "_MigrationReport_Files");
      Directory.CreateDirectory(reportFilesPath);

      // Both embedded resources are copied byte for byte into the report folder so the log renders
      // with its stylesheet when opened in a browser.
      using (Stream cssStream = DesignUtils.GetResourceStream("MigrationWizard.Common.MigrationReport.css"))
      using (Stream xsltStream = DesignUtils.GetResourceStream("MigrationWizard.Common.MigrationReport.xslt"))
      {
        byte[] buffer = new byte[cssStream.Length];
        cssStream.Read(buffer, 0, (int)cssStream.Length);
        File.WriteAllBytes(Path.Combine(reportFilesPath, "MigrationReport.css"), buffer);

        buffer = new byte[xsltStream.Length];
        xsltStream.Read(buffer, 0, (int)xsltStream.Length);
        File.WriteAllBytes(Path.Combine(reportFilesPath, "MigrationReport.xslt"), buffer);
      }
      return filename;
    }

    /// <summary>
    /// Appends the closing root tag; before this call the file is not well-formed XML.
    /// </summary>
    public static void CloseLog(string filename)
    {
      File.AppendAllText(filename, "\r\n</UpgradeLog>");
    }

    /// <summary>
    /// Records one failed file as an Event element whose description is the exception message,
    /// escaped like the other attributes.
    /// </summary>
    public static void AppendErrorEntry(string filename, string projectName, ProjectItem projectItem, Exception e)
    {
      File.AppendAllText(filename, string.Format("<Event ErrorLevel=\"3\" Project=\"{0}\" Source=\"{1}\" Description=\"{2}\"></Event>", System.Security.SecurityElement.Escape(projectName), System.Security.SecurityElement.Escape(projectItem.Name), System.Security.SecurityElement.Escape(e.Message)) + "\r\n");
    }

    /// <summary>
    /// Writes the same Event shape for every processed file; only the description differs,
    /// depending on whether the converter reported a change.
    /// </summary>
    public static void AppendConvertEntry(string filename, string projectName, ProjectItem projectItem, bool converted)
    {
      if (converted)
        File.AppendAllText(filename, string.Format("<Event ErrorLevel=\"3\" Project=\"{0}\" Source=\"{1}\" Description=\"{2}\"></Event>", System.Security.SecurityElement.Escape(projectName), System.Security.SecurityElement.Escape(projectItem.Name), "Converted") + "\r\n");
      else
        File.AppendAllText(filename, string.Format("<Event ErrorLevel=\"3\" Project=\"{0}\" Source=\"{1}\" Description=\"{2}\"></Event>", System.Security.SecurityElement.Escape(projectName), System.Security.SecurityElement.Escape(projectItem.Name), "No need to convert") + "\r\n");
    }
  }

  /// <summary>
  /// Base wizard that drives the migration; subclasses supply the provider names, welcome texts,
  /// the provider assembly to reference and the converter for a given provider mask.
  /// </summary>
  internal abstract class MigrationWizard : DesignWizard
  {

    #region Properties

    /// <summary>
    /// Scope of conversion: true walks every project in the solution, false only the project the
    /// wizard was started from.
    /// </summary>
    private bool fAllIDEProjects = true;

    internal bool GetSolutionScope()
    {
      return fAllIDEProjects;
    }

    internal void SetSolutionScope(bool value)
    {
      fAllIDEProjects = value;
    }

    /// <summary>
    /// When true, Finish opens the log in the IDE's web browser.
    /// </summary>
    private bool fOpenReport = true;

    internal bool GetOpenReport()
    {
      return fOpenReport;
    }

    internal void SetOpenReport(bool value)
    {
      fOpenReport = value;
    }

    /// <summary>
    /// Bit mask of the providers chosen on the options page; ConfigureMigration rebuilds it from
    /// the check boxes.
    /// </summary>
    private WizardFlags fCurrentMigration;

    internal WizardFlags GetProvider()
    {
      return fCurrentMigration;
    }

    internal void SetProvider(WizardFlags value)
    {
      fCurrentMigration = value;
    }

    /// <summary>
    /// Counts files the converter reported as changed; it is only ever incremented here, together
    /// with the error count below.
    /// </summary>
    private int fConvertedCount;

    internal int GetConvertedCount()
    {
      return fConvertedCount;
    }

    private int fErrorCount;

    internal int GetErrorCount()
    {
      return fErrorCount;
    }

    #endregion

    public virtual string WizardTitle
    {
      get { return "Migration Wizard"; }
    }

    public abstract Hashtable ProviderNames { get; }

    public abstract string WelcomeTitle { get; }

    public abstract string WelcomeDescription { get; }

    protected abstract string ProviderAssemblyName { get; }

    /// <summary>
    /// Called once per item collection walked, so each nesting level gets its own converter for the
    /// current provider mask.
    /// </summary>
    protected abstract ProviderConverterBase CreateConverter(WizardFlags provider);

    /// <summary>
    /// IDE automation object; ConvertProjects, GetCurrentDTE and ExecuteWebBrowserCommand all
    /// dereference it, so it must be set before those run.
    /// </summary>
    protected EnvDTE._DTE Dte = null;
    /// <summary>
    /// Name of the project being converted, written into each log event.
    /// </summary>
    string fCurrentProject;
    /// <summary>
    /// Path returned by CreateLogFile; stays null until a conversion has started.
    /// </summary>
    string fLogFile;
    /// <summary>
    /// The options page, kept because its progress bar is updated during conversion; AddPages
    /// assigns it, so pages must be built before converting.
    /// </summary>
    MigrationOptionsPage options;

    /// <summary>
    /// The wait cursor is restored in finally even if opening the report throws, and base.Finish
    /// runs only after that.
    /// </summary>
    public override void Finish()
    {
      Cursor.Current = Cursors.WaitCursor;
      try
      {
        if (GetOpenReport())
          this.ExecuteWebBrowserCommand();
      }
      finally
      {
        Cursor.Current = Cursors.Default;
      }
      base.Finish();
    }

    public void ConvertProjects()
    {
      Cursor.Current = Cursors.WaitCursor;
      try
      {
        // Marks the solution as saved before the walk begins; the log is then created from the
        // solution or current project location.
        this.Dte.Solution.Saved = true;

        GetCurrentDTE();

        if (GetSolutionScope())
        {
          // DTE collections are indexed from 1, hence the loop runs from 1 to Count inclusive.
          for (int index = 1; index <= this.Dte.Solution.Projects.Count; index++)
          {
            EnvDTE.Project project = this.Dte.Solution.Projects.Item(index);
            this.ConvertProject(project);
          }
        }
        else
        {
          // Active-project scope asks the designer host's service provider for the project instead
          // of walking the solution.
          EnvDTE.Project project = (EnvDTE.Project)this.Project.GetService(typeof(EnvDTE.Project));
          ConvertProject(project);
        }
      }
      finally
      {
        // The root element is closed even when a project throws, as long as the log was created;
        // if GetCurrentDTE itself failed, fLogFile may still hold an earlier run's path or be
        // null.
        if (fLogFile != null)
          MigrationLog.CloseLog(fLogFile);
        Cursor.Current = Cursors.Default;
      }
    }

    /// <summary>
    /// Skips null projects, projects without items, and projects whose framework moniker or
    /// extenders mark one of the excluded platforms; otherwise resets progress, converts items,
    /// then updates references.
    /// </summary>
    void ConvertProject(EnvDTE.Project project)
    {
      if (project == null)
        return;
      if (project.ProjectItems == null)
        return;

      // If several properties had this name the last one would win; a missing or empty moniker
      // leaves the project eligible.
      string targetDotNetFrameworkVersion = null;
      if (project.Properties != null)
      {
        foreach (Property prop in project.Properties)
        {
          if (prop.Name == "TargetFrameworkMoniker")
          {
            targetDotNetFrameworkVersion = prop.Value as string;
          }
        }
      }
      if (!string.IsNullOrEmpty(targetDotNetFrameworkVersion))
      {
        if (targetDotNetFrameworkVersion.Contains(".NETCore") || targetDotNetFrameworkVersion.Contains("Silverlight") || targetDotNetFrameworkVersion.Contains("WindowsPhone"))
          return; //projects for these platforms should not be converted
      }

      // ExtenderNames is returned as an object, so it is treated as any enumerable and each entry
      // compared by its string form.
      IEnumerable extenders = null;
      if (project.ExtenderNames != null)
        extenders = project.ExtenderNames as IEnumerable;
      if (extenders != null)
      {
        foreach (object extender in extenders)
        {
          string extName = extender.ToString();

          if (extName == "SilverlightProject" || extName == "WindowsPhoneProject"
            || extName == "Microsoft.Xna.GameStudio.CodeProject.ParentProjectExtender" || extName == "Microsoft.Xna.GameStudio.CodeProject.XnaProjectPropertiesExtender")
            return; //projects for these platforms should not be converted
        }
      }

      // Resets the progress bar to 0 of 0 and labels it with this project's name, so progress is
      // per project.
      CalculateProgressBoundaries(project);

      this.ConvertProjectItems(project.ProjectItems);

      // References change only after all items were attempted, including when some files failed.
      AddReferenceToProject(project);
    }

    /// <summary>
    /// Recursively converts a collection of items: code files go to the converter, other items with
    /// children are walked in turn, and each item advances the progress bar by one step.
    /// </summary>
    void ConvertProjectItems(ProjectItems items)
    {
      ProjectItem projectItem;
      string path;
      ProviderConverterBase migration = CreateConverter(fCurrentMigration);

      // The maximum grows before any step is taken, so Value never exceeds Maximum. Example: 3 top
      // items, one a folder with 2 files, gives a maximum of 3, then 5 once the folder is entered,
      // and 5 steps in all.
      UpdateProgress(items.Count);

      for (int i = 1; i <= items.Count; i++)
      {
        projectItem = items.Item(i);

        // Per IsCodeFile, childless items whose file exists on disk also reach the converter, not
        // only files with a code model.
        if (IsCodeFile(projectItem))
        {
          try
          {
            bool converted = false;

            path = (String)projectItem.Properties.Item("FullPath").Value;

            // conversion should be performed on saved files
            if (projectItem.IsDirty)
              projectItem.Save(path);
            // Closing discards nothing new because dirty content was just saved; the converter
            // then works only on the file on disk.
            if (projectItem.get_IsOpen(Constants.vsViewKindCode))
            {
              Window window = projectItem.Open(Constants.vsViewKindCode);
              if (window != null)
                window.Close(vsSaveChanges.vsSaveChangesNo);
            }

            converted = migration.ConvertFile(path);

            MigrationLog.AppendConvertEntry(fLogFile, fCurrentProject, projectItem, converted);

            // A failure in any step, from reading FullPath to writing the log entry, is caught
            // below, counted and logged, and the loop moves on to the next item.
            if (converted) fConvertedCount++;
          }
          catch (Exception e)
          {
            fErrorCount++;
            MigrationLog.AppendErrorEntry(fLogFile, fCurrentProject, projectItem, e);
          }
        }
        else
        {
          // Non-code items are descended into only when they have children; leaf items that are
          // not code files are just counted as a progress step.
          if (projectItem.ProjectItems != null && projectItem.ProjectItems.Count > 0)
            this.ConvertProjectItems(projectItem.ProjectItems);
        }

        // Advances once per item at this level after any recursion, matching the count added by
        // UpdateProgress above.
        NextProgressStep();
      }
    }

    /// <summary>
    /// Returns true for items whose code model language is one of the three listed, or for
    /// childless items without a code model whose FullPath names an existing file. Items without
    /// Properties are never code files.
    /// </summary>
    bool IsCodeFile(ProjectItem projectItem)
    {
      bool result = false;

      if (projectItem.Properties != null)
      {
        if (projectItem.FileCodeModel != null)
        {
          string codeModelLanguage = projectItem.FileCodeModel.Language;
          result = codeModelLanguage == "{B5E9BD34-6D3E-4B5D-925E-8A43B79820B4}"  //cs var
              || codeModelLanguage == "{B5E9BD33-6D3E-4B5D-925E-8A43B79820B4}"  //vb var
              || codeModelLanguage == "{1767DA8E-7BCF-47a1-BD88-F9EAEA876B30}"; //vbRoslyn
        }
        else if (projectItem.ProjectItems == null || projectItem.ProjectItems.Count == 0)
        {
          // Items lacking a FullPath property, or with a non-string value, throw here; the empty
          // catch leaves result false so they are skipped.
          try
          {
            result = File.Exists((string)projectItem.Properties.Item("FullPath").Value);
          }
          catch { }
        }
        
      }

      // An item with a code model in another language returns false even if it has children;
      // ConvertProjectItems then walks those children.
      return result;
    }


    /// <summary>
    /// A project object may be a regular project, a web site, or neither; in the last case no
    /// references change.
    /// </summary>
    void AddReferenceToProject(EnvDTE.Project proj)
    {
      VSProject csproj = proj.Object as VSProject;
      if (csproj != null)
      {
        AddReferenceToVSProject(csproj);
      }

      VSWebSite webproj = proj.Object as VSWebSite;
      if (webproj != null)
      {
        AddReferenceToWebSite(webproj);
      }
    }

    /// <summary>
    /// Removes the old provider's reference, matched case-insensitively, then adds the common
    /// assembly and the subclass's provider assembly.
    /// </summary>
    void AddReferenceToVSProject(VSProject csproj)
    {
      string referenceToRemove = null;
      // Equality, not a bit test, is used: a mask holding several flags matches none of these
      // branches, so no reference is removed.
      if (fCurrentMigration == WizardFlags.Connection2)
        referenceToRemove = "microsoft.data.odbc";
      else if (fCurrentMigration == WizardFlags.Columns)
        referenceToRemove = "system.data.oracleclient";
      else if (fCurrentMigration == WizardFlags.Keys)
        referenceToRemove = "oracle.dataaccess";
      else if (fCurrentMigration == WizardFlags.Preview)
        referenceToRemove = "oracle.manageddataaccess";
      else if (fCurrentMigration == WizardFlags.Advanced)
        referenceToRemove = "ibm.data.db2";

      if (referenceToRemove != null)
      {
        // Only the first match is removed; the break also avoids reading the 1-based collection
        // after it has shifted.
        for (int i = 1; i <= csproj.References.Count; i++)
          if (Utils.ToLowerInvariant(csproj.References.Item(i).Name) == referenceToRemove)
          {
            csproj.References.Item(i).Remove();
            break;
          }
      }

      csproj.References.Add("Devart.Data");
      csproj.References.Add(this.ProviderAssemblyName);
    }

    /// <summary>
    /// Same removal rule as AddReferenceToVSProject, but a web site adds its new references from
    /// the global assembly cache.
    /// </summary>
    void AddReferenceToWebSite(VSWebSite proj)
    {
      string referenceToRemove = null;
      if (fCurrentMigration == WizardFlags.Connection2)
        referenceToRemove = "microsoft.data.odbc";
      else if (fCurrentMigration == WizardFlags.Columns)
        referenceToRemove = "system.data.oracleclient";
      else if (fCurrentMigration == WizardFlags.Keys)
        referenceToRemove = "oracle.dataaccess";
      else if (fCurrentMigration == WizardFlags.Preview)
        referenceToRemove = "oracle.manageddataaccess";
      else if (fCurrentMigration == WizardFlags.Advanced)
        referenceToRemove = "ibm.data.db2";

      if (referenceToRemove != null)
      {
        for (int i = 1; i <= proj.References.Count; i++)
          if (Utils.ToLowerInvariant(proj.References.Item(i).Name) == referenceToRemove)
          {
            proj.References.Item(i).Remove();
            break;
          }
      }
      proj.References.AddFromGAC("Devart.Data");
      proj.References.AddFromGAC(this.ProviderAssemblyName);
    }

    /// <summary>
    /// Called once per project before its items are walked; Maximum is set to 0 before Value so the
    /// pair stays consistent.
    /// </summary>
    void CalculateProgressBoundaries(EnvDTE.Project project)
    {
      fCurrentProject = project.Name;
      options.SetProjectName(project.Name);
      options.SetMaximum(0);
      options.SetValue(0);
    }

    /// <summary>
    /// Relies on UpdateProgress having raised Maximum first; a Value above Maximum would make the
    /// ProgressBar throw.
    /// </summary>
    void NextProgressStep()
    {
      MigrationOptionsPage page = options;
      int newValue = page.GetValue() + 1;
      page.SetValue(newValue);
    }

    void UpdateProgress(int count)
    {
      MigrationOptionsPage page = options;
      int newMaximum = page.GetMaximum() + count;
      page.SetMaximum(newMaximum);
    }

    /// <summary>
    /// Pages are added in order welcome, options, finish, and the first one is returned as the
    /// starting page.
    /// </summary>
    protected override WizardPageBase AddPages(ArrayList pages)
    {
      base.AddPages(pages);
      Parent.Text = WizardTitle;
      ((Form)Parent).FormBorderStyle = FormBorderStyle.FixedDialog;
      pages.Add(new WelcomePage(this));
      options = new MigrationOptionsPage(this);
      pages.Add(options);
      pages.Add(new MigrationFinishPage(this));
      return (WizardPageBase)pages[0];
    }

    /// <summary>
    /// Creates the log beside the saved solution file; for an unsaved solution it uses the current
    /// project's path and name instead. If neither is available both stay empty, so the log is
    /// created relative to the process's working directory.
    /// </summary>
    void GetCurrentDTE()
    {
      string strSolutionDir = "";
      string strSolutionName = "";
      if (!String.IsNullOrEmpty(this.Dte.Solution.FullName))
      {
        strSolutionDir = Path.GetDirectoryName(this.Dte.Solution.FullName);
        strSolutionName = this.Dte.Solution.FileName;
      }
      else
      {
        IDesignerHost designer;
        IIdeProject currentProject;
        string fileName;
        VsIdeProject.GetCurrentProject(this.Dte, out designer, out currentProject, out fileName);

        if (currentProject != null)
        {
            strSolutionDir = currentProject.Path;
            strSolutionName = currentProject.Name;
        }
      }

      fLogFile = MigrationLog.CreateLogFile(strSolutionDir, strSolutionName);
    }

    void ExecuteWebBrowserCommand()
    {
      // The path is quoted so a log location containing spaces reaches the command as one
      // argument.
      Dte.ExecuteCommand("View.WebBrowser", "\"" + fLogFile + "\"");
    }
  }

  #region MigrationWizard forms

  /// <summary>
  /// First wizard page; its title and description come from the subclass rather than the designer
  /// defaults.
  /// </summary>
  class WelcomePage : StartEndPage
  {
    public WelcomePage(MigrationWizard wizard)
      : base(wizard)
    {
      InitializeComponent();

      WelcomeLabel.Text = wizard.WelcomeTitle;
      this.lbDescription.Text = wizard.WelcomeDescription;
      this.pbImage.Image = (Image)resources.GetObject("MigrationWizardTitle");
    }

    System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    #region Component Designer generated code
    private void InitializeComponent()
    {
      this.WelcomeLabel = new System.Windows.Forms.Label();
      this.lbDescription = new System.Windows.Forms.Label();
      this.lbWarning = new System.Windows.Forms.Label();
      this.labelClickNext = new System.Windows.Forms.Label();
      this.pnPage.SuspendLayout();
      this.SuspendLayout();
      //
      // pnPage
      //
      this.pnPage.Controls.AddRange(new System.Windows.Forms.Control[] {
                        this.labelClickNext,
                        this.WelcomeLabel,
                        this.lbDescription,
                        this.lbWarning});
      //
      // lbWelcome
      //
      this.WelcomeLabel.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.WelcomeLabel.Location = new System.Drawing.Point(184, 24);
      this.WelcomeLabel.Name = "lbWelcome";
      this.WelcomeLabel.Size = new System.Drawing.Size(288, 65);
      this.WelcomeLabel.TabIndex = 5;
      this.WelcomeLabel.Text = "Welcome to dotConnect for Migration Wizard";
      //
      // lbDescription
      //
      this.lbDescription.Location = new System.Drawing.Point(184, 98);
      this.lbDescription.Name = "lbDescription";
      this.lbDescription.Size = new System.Drawing.Size(288, 46);
      this.lbDescription.TabIndex = 6;
      this.lbDescription.Text = "This wizard will help you to migrate your project to dotConnect provider from oth" +
          "er data providers.";
      //
      // lbWarning
      //
      this.lbWarning.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.lbWarning.Location = new System.Drawing.Point(184, 152);
      this.lbWarning.Name = "lbWarning";
      this.lbWarning.Size = new System.Drawing.Size(288, 32);
      this.lbWarning.TabIndex = 6;
      this.lbWarning.Text = "Warning: it is highly recommended to backup entire project before you start migra" +
          "tion.";
      //
      // labelClickNext
      //
      this.labelClickNext.AutoSize = true;
      this.labelClickNext.Location = new System.Drawing.Point(184, 288);
      this.labelClickNext.Name = "labelClickNext";
      this.labelClickNext.Size = new System.Drawing.Size(117, 13);
      this.labelClickNext.TabIndex = 7;
      this.labelClickNext.Text = "Click Next to continue.";
      //
      // MigWizWelcomePage
      //
      this.Controls.AddRange(new System.Windows.Forms.Control[] {
                        this.pnPage});
      this.Name = "MigWizWelcomePage";
      this.pnPage.ResumeLayout(false);
      this.ResumeLayout(false);
    }
    #endregion

    /// <summary>
    /// Internal rather than private, unlike the other labels.
    /// </summary>
    internal Label WelcomeLabel;
    private Label lbDescription;
    private Label lbWarning;
    private Label labelClickNext;

  }

  //step 1
  class MigrationOptionsPage : InteriorPage
  {
    /// <summary>
    /// Designer-created controls; the four check boxes are relabelled at run time from the wizard's
    /// provider names.
    /// </summary>
    private Label label1;
    private Label label2;
    private CheckBox chkProvider1;
    private CheckBox chkProvider2;
    private CheckBox chkProvider3;
    private CheckBox chkProvider4;
    private RadioButton rbSolution;
    private RadioButton rbProject;
    private PictureBox pictureBox1;
    private Label lUpgrade;
    private ProgressBar pbUpgrade;
    /// <summary>
    /// Last project name passed to SetProjectName, returned by GetProjectName.
    /// </summary>
    private string progressString;
    private Panel panel2;
    private Panel panel1;

    #region Component Designer generated code
    /// <summary>
    /// Format for the progress label; {0} is the project name.
    /// </summary>
    const string progressMessage = "Migrate project '{0}' progress";

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MigrationOptionsPage));
      this.label1 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.rbSolution = new System.Windows.Forms.RadioButton();
      this.rbProject = new System.Windows.Forms.RadioButton();
      this.chkProvider1 = new System.Windows.Forms.CheckBox();
      this.chkProvider2 = new System.Windows.Forms.CheckBox();
      this.chkProvider3 = new System.Windows.Forms.CheckBox();
      this.chkProvider4 = new System.Windows.Forms.CheckBox();
      this.pictureBox1 = new System.Windows.Forms.PictureBox();
      this.lUpgrade = new System.Windows.Forms.Label();
      this.pbUpgrade = new System.Windows.Forms.ProgressBar();
      this.panel1 = new Panel();
      this.panel2 = new Panel();
      pnHeader.SuspendLayout();
      pnPage.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
      panel1.SuspendLayout();
      panel2.SuspendLayout();
      this.SuspendLayout();
      // 
      // pnHeader
      // 
      pnHeader.Controls.Add(this.pictureBox1);
      pnHeader.Controls.SetChildIndex(this.pictureBox1, 0);
      pnHeader.Controls.SetChildIndex(lbHeaderTitle, 0);
      pnHeader.Controls.SetChildIndex(lbHeaderSubtitle, 0);
      // 
      // pnPage
      // 
      pnPage.Controls.Add(panel2);
      pnPage.Controls.Add(panel1);
      pnPage.Controls.Add(this.lUpgrade);
      pnPage.Controls.Add(this.pbUpgrade);
      pnPage.Controls.Add(this.label2);
      pnPage.Controls.Add(this.label1);
      // 
      // lbHeaderTitle
      // 
      lbHeaderTitle.Size = new System.Drawing.Size(143, 13);
      lbHeaderTitle.Text = "Setup migration options";
      // 
      // lbHeaderSubtitle
      // 
      lbHeaderSubtitle.Size = new System.Drawing.Size(352, 32);
      lbHeaderSubtitle.Text = "Migration options specify how conversion process is performed.";
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.label1.Location = new System.Drawing.Point(22, 16);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(221, 13);
      this.label1.TabIndex = 3;
      this.label1.Text = "Select data provider to migrate from :";
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.label2.Location = new System.Drawing.Point(269, 16);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(151, 13);
      this.label2.TabIndex = 7;
      this.label2.Text = "Select source to convert :";
      // 
      // rbSolution
      // 
      this.rbSolution.Location = new System.Drawing.Point(13, 14);
      this.rbSolution.Name = "rbSolution";
      this.rbSolution.Size = new System.Drawing.Size(104, 24);
      this.rbSolution.TabIndex = 0;
      this.rbSolution.Text = "Entire &solution";
      // 
      // rbProject
      // 
      this.rbProject.Location = new System.Drawing.Point(13, 44);
      this.rbProject.Name = "rbProject";
      this.rbProject.Size = new System.Drawing.Size(104, 24);
      this.rbProject.TabIndex = 1;
      this.rbProject.Text = "Active &project";
      // 
      // chkProvider1
      // 
      this.chkProvider1.Checked = true;
      this.chkProvider1.CheckState = System.Windows.Forms.CheckState.Checked;
      this.chkProvider1.Location = new System.Drawing.Point(12, 14);
      this.chkProvider1.Name = "chkProvider1";
      this.chkProvider1.Size = new System.Drawing.Size(175, 24);
      this.chkProvider1.TabIndex = 4;
      this.chkProvider1.Text = "provider1";
      // 
      // chkProvider2
      // 
      this.chkProvider2.Checked = true;
      this.chkProvider2.CheckState = System.Windows.Forms.CheckState.Checked;
      this.chkProvider2.Location = new System.Drawing.Point(12, 44);
      this.chkProvider2.Name = "chkProvider2";
      this.chkProvider2.Size = new System.Drawing.Size(175, 24);
      this.chkProvider2.TabIndex = 5;
      this.chkProvider2.Text = "provider2";
      // 
      // chkProvider3
      // 
      this.chkProvider3.Checked = true;
      this.chkProvider3.CheckState = System.Windows.Forms.CheckState.Checked;
      this.chkProvider3.Location = new System.Drawing.Point(12, 73);
      this.chkProvider3.Name = "chkProvider3";
      this.chkProvider3.Size = new System.Drawing.Size(175, 24);
      this.chkProvider3.TabIndex = 6;
      this.chkProvider3.Text = "provider3";
      // 
      // chkProvider4
      // 
      this.chkProvider4.Checked = true;
      this.chkProvider4.CheckState = System.Windows.Forms.CheckState.Checked;
      this.chkProvider4.Location = new System.Drawing.Point(12, 103);
      this.chkProvider4.Name = "chkProvider4";
      this.chkProvider4.Size = new System.Drawing.Size(175, 24);
      this.chkProvider4.TabIndex = 7;
      this.chkProvider4.Text = "provider4";
      // 
      // pictureBox1
      // 
      this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("WizardArrows")));
      this.pictureBox1.Location = new System.Drawing.Point(403, 3);
      this.pictureBox1.Name = "pictureBox1";
      this.pictureBox1.Size = new System.Drawing.Size(85, 52);
      this.pictureBox1.TabIndex = 3;
      this.pictureBox1.TabStop = false;
      // 
      // lUpgrade
      // 
      this.lUpgrade.AutoSize = true;
      this.lUpgrade.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.lUpgrade.Location = new System.Drawing.Point(16, 177);
      this.lUpgrade.Name = "lUpgrade";
      this.lUpgrade.Size = new System.Drawing.Size(150, 13);
      this.lUpgrade.TabIndex = 12;
      this.lUpgrade.Text = "Upgrade project progress";
      // 
      // pbUpgrade
      // 
      this.pbUpgrade.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.pbUpgrade.Location = new System.Drawing.Point(19, 202);
      this.pbUpgrade.Maximum = 0;
      this.pbUpgrade.Name = "pbUpgrade";
      this.pbUpgrade.Size = new System.Drawing.Size(462, 23);
      this.pbUpgrade.TabIndex = 11;
      // 
      // panel1
      // 
      panel1.Controls.Add(this.rbSolution);
      panel1.Controls.Add(this.rbProject);
      panel1.Location = new System.Drawing.Point(266, 32);
      panel1.Name = "panel1";
      panel1.Size = new System.Drawing.Size(200, 100);
      panel1.TabIndex = 13;
      // 
      // panel2
      // 
      panel2.Controls.Add(this.chkProvider1);
      panel2.Controls.Add(this.chkProvider2);
      panel2.Controls.Add(this.chkProvider3);
      panel2.Controls.Add(this.chkProvider4);
      panel2.Location = new System.Drawing.Point(19, 32);
      panel2.Name = "panel2";
      panel2.Size = new System.Drawing.Size(193, 142);
      panel2.TabIndex = 14;
      // 
      // MigWizStep1Page
      // 
      this.Name = "MigWizStep1Page";
      pnHeader.ResumeLayout(false);
      pnHeader.PerformLayout();
      pnPage.ResumeLayout(false);
      pnPage.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
      panel1.ResumeLayout(false);
      panel2.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    #endregion

    /// <summary>
    /// EnableProvidersByTemplates needs the check boxes, so it must run after InitializeComponent.
    /// </summary>
    public MigrationOptionsPage(MigrationWizard wizard)
      : base(wizard)
    {
      this.InitializeComponent();
      EnableProvidersByTemplates();
    }

    /// <summary>
    /// Copies the provider names into the four check boxes by position and hides boxes with no
    /// name; the order follows the Hashtable's enumeration, and names past the fourth get no box.
    /// With no name table, the designer labels stay.
    /// </summary>
    void EnableProvidersByTemplates()
    {
        if (GetWizard().ProviderNames != null)
        {
            string[] namesTemplates = new string[GetWizard().ProviderNames.Count];
            GetWizard().ProviderNames.Values.CopyTo(namesTemplates, 0);

            for (int i = 0; i < 4; i++)
            {
                Control currentControl = this.panel2.Controls[string.Format("chkProvider{0}", (i + 1))];
                if (namesTemplates.Length > i)
                {
                    currentControl.Text = namesTemplates[i];
                    currentControl.Visible = true;
                }
                else
                    currentControl.Visible = false;
            }
        }
    }

    System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }


    public string GetProjectName()
    {
      return this.progressString;
    }

    public void SetProjectName(string value)
    {
      this.progressString = value;
      this.lUpgrade.Text = string.Format(progressMessage, value);
    }

    public int GetMaximum()
    {
      return this.pbUpgrade.Maximum;
    }

    public void SetMaximum(int value)
    {
      this.pbUpgrade.Maximum = value;
    }

    public int GetValue()
    {
      return this.pbUpgrade.Value;
    }

    public void SetValue(int value)
    {
      this.pbUpgrade.Value = value;
    }

    /// <summary>
    /// The base page holds a general wizard; this page is only constructed with a MigrationWizard,
    /// so the cast holds.
    /// </summary>
    MigrationWizard GetWizard()
    {
      return (MigrationWizard)base.Wizard;
    }

    /// <summary>
    /// Syncs the controls with the wizard's stored scope and provider mask each time the page is
    /// shown; any error is reported and the page refuses activation.
    /// </summary>
    protected override bool OnActivate(bool forward)
    {
      try
      {
        if (GetWizard().GetSolutionScope())
          this.rbSolution.Checked = true;
        else
          this.rbProject.Checked = true;

        SetSelectedCodeFiles();
      }
      catch (Exception ex)
      {
        base.Wizard.ShowErrorMessage(ex.Message);
        return false;
      }
      return base.OnActivate(forward);
    }

    /// <summary>
    /// Forward navigation runs the whole conversion synchronously before leaving the page; an
    /// exception is shown and keeps the wizard on this page.
    /// </summary>
    protected override bool OnDeactivate(bool forward)
    {
      try
      {
        base.Wizard.ButtonNext.Text = "Next >";
        // Scope and provider mask are stored before ConvertProjects runs because it reads both
        // from the wizard.
        GetWizard().SetSolutionScope(this.rbSolution.Checked);

        ConfigureMigration();

        if (forward)
          GetWizard().ConvertProjects();
      }
      catch (Exception ex)
      {
        base.Wizard.ShowErrorMessage(ex.Message);
        return false;
      }
      return base.OnDeactivate(forward);
    }

    /// <summary>
    /// Clears all four boxes, then ticks each box whose text equals, ignoring case, the name of a
    /// provider whose flag is in the wizard's mask.
    /// </summary>
    void SetSelectedCodeFiles()
    {
      string sName = string.Empty;
      WizardFlags provider = 0;

      this.chkProvider1.Checked = false;
      this.chkProvider2.Checked = false;
      this.chkProvider3.Checked = false;
      this.chkProvider4.Checked = false;

      foreach (DictionaryEntry entry in GetWizard().ProviderNames)
      {
        provider = (WizardFlags)entry.Key;
        sName = (string)entry.Value;

        // Tests the bit, so every provider in a multi-flag mask gets its box ticked.
        if ((GetWizard().GetProvider() & provider) != 0)
        {
          if (string.Compare(chkProvider1.Text, sName, true) == 0)
            chkProvider1.Checked = true;
          else if (string.Compare(chkProvider2.Text, sName, true) == 0)
            chkProvider2.Checked = true;
          else if (string.Compare(chkProvider3.Text, sName, true) == 0)
            chkProvider3.Checked = true;
          else if (string.Compare(chkProvider4.Text, sName, true) == 0)
            chkProvider4.Checked = true;
        }
      }
    }

    // Configures the options of the migration wizard
    void ConfigureMigration()
    {
      string sName = string.Empty;
      WizardFlags provider = 0;
      GetWizard().SetProvider(0);

      foreach (DictionaryEntry entry in GetWizard().ProviderNames)
      {
        provider = (WizardFlags)entry.Key;
        sName = (string)entry.Value;

        // Hidden boxes are ignored even if still checked, so providers without a visible box never
        // enter the mask.
        if (chkProvider1.Visible && chkProvider1.Checked && string.Compare(chkProvider1.Text, sName, true) == 0)
        {
          GetWizard().SetProvider(GetWizard().GetProvider() | provider);
        }
        else if (chkProvider2.Visible && chkProvider2.Checked && string.Compare(chkProvider2.Text, sName, true) == 0)
        {
          GetWizard().SetProvider(GetWizard().GetProvider() | provider);
        }
        else if (chkProvider3.Visible && chkProvider3.Checked && string.Compare(chkProvider3.Text, sName, true) == 0)
        {
          GetWizard().SetProvider(GetWizard().GetProvider() | provider);
        }
        else if (chkProvider4.Visible && chkProvider4.Checked && string.Compare(chkProvider4.Text, sName, true) == 0)
        {
          GetWizard().SetProvider(GetWizard().GetProvider() | provider);
        }
      }
    }
  }

  #endregion
}
