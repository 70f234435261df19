/*
 * Runs as a custom tool that turns an Entity Developer model file into generated output.
 * GenerateCode takes the model already open in ProjectManager, or loads it from disk, and
 * validates it with the error list switched off. It then runs the VsCodeGenerationService from the
 * subclass's CreateCodeGenerationService and reports validation, template and generation errors to
 * the error list. On success it returns the generated source as UTF-8 bytes with a preamble. On
 * failure it returns the collected log, wrapped as a comment in the project's language when a
 * CodeDomProvider is available. GetDefaultExtension reports the extension taken from the generated
 * file's name during the last run.
 */
using System.IO;
using System.Text;
using EnvDTE;
using EntityDeveloper;
using Devart.Common.Vs;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Microsoft.VisualStudio.Shell.Interop;
using EntityDeveloper.NetShell;
using EntityDeveloper.Project;
using TemplateEngine = EntityDeveloper.TemplateEngine;
using System.Linq;

namespace Devart.EntityDeveloper.Vs
{
  internal abstract class EntityDeveloperCodeGenerator : CodeGenerator
  {
    /// <summary>
    /// Fallback extension used when the last run produced no generated file name containing a dot.
    /// </summary>
    private const string outputExtension = ".info";

    /// <summary>
    /// Set by each GenerateCode call. WriteErrorMessage and WriteWarningMessage attach their
    /// entries to this model.
    /// </summary>
    private ContextModel model;
    private ProjectItem projectItem;
    private string defaultExtension;

    protected abstract VsCodeGenerationService CreateCodeGenerationService(ProjectItem projectItem, ContextModel model, FileChangesSuspender fileChangesSuspender);
    protected abstract string ToolName { get; }

    public EntityDeveloperCodeGenerator()
    {
      AssemblyResolver.Subcribe(GetType().Assembly, false);
    }

    public override byte[] GenerateCode(string inputFileName, string intputFileContents, string defaultNamespace)
    {
      // Reset so that a run producing no output falls back to ".info" in GetDefaultExtension.
      defaultExtension = null;
      string directory = Path.GetDirectoryName(inputFileName);
      bool succeeded;
      // The log starts with a header line and gains one " - message" line for each failure. It is
      // only returned when generation does not succeed.
      StringBuilder codegenLog = new StringBuilder("Custom tool ");
      codegenLog.Append('\'');
      codegenLog.Append(ToolName);
      codegenLog.Append('\'');
      codegenLog.AppendLine(" failed.");
      try {
        Project dteProject = this.DteProject;
        StartupInfo.SetStartupInfo(dteProject.IsUniversalApplication());
        ValidationErrorList validationErrors = null;
        List<string> errors = new List<string>();
        List<KeyValuePair<string, ModelTemplate>> templatesErrors = new List<KeyValuePair<string, ModelTemplate>>();
        ProjectItem item = this.ProjectItem;
        OrmProject ormDocumentProject = null;
        // If the item reports an earlier model name, the open project is looked up under the old
        // file path. Its config child items are renamed, and its file name is moved to the new
        // path.
        string oldModelName = item.DetectOldModelName();
        string oldModelFileName = inputFileName;
        if (!string.IsNullOrEmpty(oldModelName)) {
          oldModelFileName = Path.GetDirectoryName(inputFileName);
          oldModelFileName = Path.Combine(oldModelFileName, oldModelName + Path.GetExtension(inputFileName));
        }
        ormDocumentProject = ProjectManager.Instance.GetProjectByFileName(oldModelFileName);
        if (!string.IsNullOrEmpty(oldModelName)) {
          item.RenameConfigChildItems(oldModelName);
        }
        if (ormDocumentProject != null) {
          model = ormDocumentProject.Project;
          if (!string.IsNullOrEmpty(oldModelName)) {
            ormDocumentProject.ModifyFileName(inputFileName);
          }
        } else {
          model = EdModelManager.LoadFromFile(inputFileName);
          model.FullFileName = inputFileName;
        }
        item.AddStandardChildItems();

        TemplateEngine.OutputFile generatedModel = null;
        try {
          ((ModelValidator) model.Validator).UseErrorList = false;
          ((Validator) model.Validator).Validate();
          model.Validator.WaitResult();
          validationErrors = ((Validator) model.Validator).Result;
        }
        finally {
          ((ModelValidator) model.Validator).UseErrorList = true;
        }
        // This first value only tells Generate whether validation passed. It is recomputed after
        // generation.
        succeeded = validationErrors.ErrorMessages.Count == 0;
        try {
          // The validator is suspended while code is generated and resumed in the finally block,
          // whatever the outcome.
          model.Validator.Suspend();
          // The running document table and file change services come from the item's DTE and are
          // handed to the generation service through FileChangesSuspender.
          System.IServiceProvider serviceProvider = new ServiceProvider(item.DTE as Microsoft.VisualStudio.OLE.Interop.IServiceProvider);
          FileChangesSuspender fileChangesListener = new FileChangesSuspender(
            serviceProvider.GetService(typeof(SVsRunningDocumentTable)) as IVsRunningDocumentTable,
            serviceProvider.GetService(typeof(SVsFileChangeEx)) as IVsFileChangeEx);

          VsCodeGenerationService codeGenerationService = CreateCodeGenerationService(item, model, fileChangesListener);
          generatedModel = codeGenerationService.Generate(succeeded);
        }
        catch (Exception ex) {
          // The inner exception's message is preferred. Exceptions tagged with a ModelTemplate are
          // kept apart so they can be reported against that template's document.
          string msg = ex.InnerException != null ? ex.InnerException.Message : ex.Message;
          if (ex is EDApplicationException && ((EDApplicationException) ex).Tag is ModelTemplate)
            templatesErrors.Add(new KeyValuePair<string, ModelTemplate>(msg, ((EDApplicationException) ex).Tag as ModelTemplate));
          else errors.Add(msg);
        }
        finally {
          model.Validator.Resume();
        }
        // Success now also requires that generation raised no errors.
        succeeded = validationErrors.ErrorMessages.Count == 0 && errors.Count == 0 && templatesErrors.Count == 0;

        if (generatedModel != null) {
          string extension = generatedModel.FileName;
          int subindex = extension.IndexOf('.');
          if (subindex >= 0) {
            this.defaultExtension = generatedModel.FileName.Substring(subindex);
          }
        }
        if (!string.IsNullOrEmpty(this.BuildActionName) && !dteProject.IsUniversalApplication()) {
          try {
            EnvDTE.Property buildActionProperty = item.Properties.Item("ItemType");
            EdUtils.CheckArgumentNull(buildActionProperty, "ItemType property");
            object actionValue = buildActionProperty.Value;
            // The ItemType is written only when it differs from BuildActionName. Exceptions while
            // reading or setting it are ignored.
            bool needUpdateToolName = actionValue == null || actionValue.ToString() != this.BuildActionName;
            if (needUpdateToolName) {
              buildActionProperty.Value = this.BuildActionName;
            }
          } catch { }
        }

        global::EntityDeveloper.ErrorList.Clear(inputFileName);
        // The error list window is shown when the run failed or when validation produced messages,
        // including on a successful run.
        if (!succeeded || validationErrors.ErrorMessages.Count > 0) {
          global::EntityDeveloper.ErrorList.ClearDocumentlessErrors();
          EntityDeveloperModule.ActivateToolWindow(Devart.Shell.WindowId.ErrorList);
        }
        if (!succeeded) {
          // A template error goes to the matching open template document when one exists, and
          // otherwise becomes a model error entry.
          foreach (KeyValuePair<string, ModelTemplate> templateError in templatesErrors) {
            TemplateDocument doc = null;
            if (ormDocumentProject != null) {
              doc = ormDocumentProject.Templates.FirstOrDefault(t => t.Template == templateError.Value);
            }
            string errorMessage = "Custom tool error: " + templateError.Key;
            if (doc != null) {
              global::EntityDeveloper.ErrorList.AddEntry(doc, errorMessage, Devart.Shell.ErrorCategory.Error, null);
              global::EntityDeveloper.ErrorList.SortByDocument(doc);
            } else {
              WriteErrorMessage(errorMessage);
            }
            codegenLog.Append(" - ");
            codegenLog.AppendLine(templateError.Key);
          }
          if (errors != null) {
            foreach (string message in errors) {
              WriteErrorMessage(message);
              codegenLog.Append(" - ");
              codegenLog.AppendLine(message);
            }
          }
        }
        if (global::EntityDeveloper.Services.GetErrorListService() != null) {
          // Validation warnings keep the Warning category. Each entry points at the error's first
          // target, or at none when it has no targets.
          foreach (ValidationError validationError in validationErrors) {
            Devart.Shell.ErrorCategory category = Devart.Shell.ErrorCategory.Error;
            if (validationError.Severity == ValidationErrorSerevity.Warning)
              category = Devart.Shell.ErrorCategory.Warning;
            Services.GetErrorListService().AddModelEntry(model, "Custom tool error: " + validationError.Message, category, validationError.Targets.Count > 0 ? validationError.Targets[0] : null);
          }
        }

        if (succeeded) {
          string output;
          if (generatedModel != null) {
            output = generatedModel.Source.ToString();
          }
          else {
            // With no generated file, the output is a status message that depends on whether any
            // template is enabled.
            if (model.Settings.Templates.Count(t => t.Enabled) == 0)
              output = "Enabled templates are not specified.";
            else
              output = "Model code generation succeeded.";
          }

          return GetStringBytes(GetStream(output, Encoding.UTF8));
        }
      }
      catch (Exception e) {
        string msg = e.InnerException != null ? e.InnerException.Message : e.Message;
        WriteErrorMessage(msg);
        codegenLog.Append(" - ");
        codegenLog.AppendLine(msg);
        succeeded = false;
      }

      CodeCommentStatement statement = new CodeCommentStatement(codegenLog.ToString());
      CodeDomProvider codeDomProvider = null;
      // If reading CodeDomProvider throws, or it returns null, the log is returned as plain text.
      // Otherwise the log is replaced by the same text rendered as a comment statement.
      try {
        codeDomProvider = this.CodeDomProvider;
      } catch {}
      if (codeDomProvider != null) {
        codegenLog.Length = 0;
        codeDomProvider.GenerateCodeFromStatement(statement, new StringWriter(codegenLog), new CodeGeneratorOptions());
      }

      return GetStringBytes(GetStream(codegenLog.ToString(), Encoding.UTF8));
    }

    /// <summary>
    /// The result begins with the encoding's preamble. For Encoding.UTF8 that is the three-byte
    /// byte order mark, followed by the encoded text.
    /// </summary>
    private static Stream GetStream(string str, Encoding preferredEncoding)
    {
      byte[] preamble = preferredEncoding.GetPreamble();
      byte[] encodedStr = preferredEncoding.GetBytes(str);
      MemoryStream stream = new MemoryStream(preamble.Length + encodedStr.Length);

      stream.Write(preamble, 0, preamble.Length);
      stream.Write(encodedStr, 0, encodedStr.Length);
      stream.Position = 0;

      return stream;
    }

    /// <summary>
    /// The whole stream is copied from position 0 regardless of its current position, which is
    /// restored afterwards. A null or empty stream yields an empty array.
    /// </summary>
    private static byte[] GetStringBytes(Stream stream)
    {
      if (stream == null || stream.Length == 0) {
        return new byte[0];
      }

      long currentPosition = stream.Position;
      stream.Position = 0;
      byte[] code = new byte[(int) stream.Length];
      stream.Read(code, 0, code.Length);
      stream.Position = currentPosition;
      return code;
    }

    public sealed override string GetDefaultExtension()
    {
      if (defaultExtension == null) {
        defaultExtension = outputExtension;
      }

      return defaultExtension;
    }

    internal void SetProjectItem(ProjectItem projectItem)
    {
      this.projectItem = projectItem;
    }

    /// <summary>
    /// Once a project item is set, the only service answered is ProjectItem. Any other request
    /// throws instead of falling back to the base provider.
    /// </summary>
    protected override object GetService(Type serviceType)
    {
      if (projectItem != null) {
        if (serviceType == typeof(ProjectItem))
          return projectItem;
        throw new InvalidOperationException("Service is not available in manual mode.");
      }
      return base.GetService(serviceType);
    }

    protected override void WriteErrorMessage(string message)
    {
      global::EntityDeveloper.ErrorList.AddModelEntry(model, "Custom tool error: " + message, Devart.Shell.ErrorCategory.Error);
    }

    protected override void WriteWarningMessage(string message)
    {
      global::EntityDeveloper.ErrorList.AddModelEntry(model, "Custom tool warning: " + message, Devart.Shell.ErrorCategory.Warning);
    }

    protected virtual string BuildActionName
    {
      get
      {
        return null;
      }
    }
  }
}
