/*
 * Visual Studio version of the code generation service. It puts each generated file into a target
 * project and folder of the open solution, adds it as a project item with the properties the
 * template requests, and adds assembly references. Generate(bool) clears mainOutputFile,
 * InternalGenerate chooses the designer file, and Save leaves that file out of both project
 * placement and the base save, returning it instead. The Save override checks source control and
 * wraps each write in FileChangesSuspender. The private Save used for project files calls the base
 * write directly. After generation the connection string goes to app config or appsettings.json.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;

using Devart.Common.Vs;

using EntityDeveloper;
using EntityDeveloper.Common;
using EnvDTE;
using EntityDeveloper.SourceControl;
using EntityDeveloper.TemplateEngine;
using Microsoft.VisualStudio.Shell.Interop;
using VSLangProj;

#endregion Using Directives

namespace Devart.EntityDeveloper.Vs
{
	internal class VsCodeGenerationService : CodeGenerationService
	{
		#region Fields

		protected Solution solution;
		protected Project modelProject;
		protected Project startupProject;
		protected ProjectItem modelProjectItem;
		/// <summary>
		/// Designer file chosen by InternalGenerate; excluded from Save and returned by
		/// Generate(bool).
		/// </summary>
		private OutputFile mainOutputFile;
		private FileChangesSuspender fileChangesSuspender;

		#endregion Fields

		#region Constructors

		public VsCodeGenerationService(ProjectItem modelProjectItem, ContextModel model, 
			FileChangesSuspender fileChangesSuspender)
			: base(model)
		{
			this.solution = modelProjectItem.DTE.Solution;
			this.modelProjectItem = modelProjectItem;
			modelProject = modelProjectItem.ContainingProject;
			startupProject = solution.FindStartupProject();
			this.fileChangesSuspender = fileChangesSuspender;
		}

		#endregion Constructors

		#region Properties

		public Project ModelProject
		{
			get { return modelProject; }
		}

		public Project StartupProject
		{
			// Falls back to the model's project when the solution gives no startup project.
			get { return (startupProject == null) ? modelProject : startupProject; }
		}

		public bool ForceSave { get; set; }
		public bool ForceMerge { get; set; }

		#endregion Properties

		#region Methods

		public void Generate(bool save, IEnumerable<ModelTemplate> templates)
		{
			base.Generate(save, templates);
		}

		public OutputFile Generate(bool save)
		{
			// Reset so that a run with no matching file returns null, not the previous run's
			// result.
			mainOutputFile = null;

			base.Generate(save);

			return mainOutputFile;
		}

		/// <summary>
		/// Empty override, so whatever the base runs before generation is skipped.
		/// </summary>
		protected override void BeforeGeneration()
		{
		}

		protected override List<OutputFile> InternalGenerate(IEnumerable<ModelTemplate> templates)
		{
			List<OutputFile> outputFiles = base.InternalGenerate(templates);

			// ToList copies the unnamed files so they can be removed from outputFiles inside the
			// loop. An unnamed file that is blank or whitespace is dropped; any other unnamed file
			// aborts generation.
			foreach (OutputFile outputFile in outputFiles.Where(f => string.IsNullOrEmpty(f.FileName)).ToList())
			{
				// Лучше чтобы этого не происходило. Мало ли еще что будет записано в файл?
				if (string.IsNullOrEmpty(outputFile.Source.ToString().Trim()))
					outputFiles.Remove(outputFile);
				else
					throw new EDApplicationException("The following error has occurred when attempting to save the results provided by the generation template: the filename for generation result output is not defined.");
			}

			// Example: model Model1.edml matches Model1.Designer.cs only when no target project or
			// folder was given. The first match wins.
			mainOutputFile = outputFiles.Where(f => f.FileName.StartsWith(Path.GetFileNameWithoutExtension(this.Model.FullFileName)) && f.FileName.Contains(".Designer.") &&
				string.IsNullOrEmpty(f.OutputInfo.Project) && string.IsNullOrEmpty(f.OutputInfo.ProjectFolder)).FirstOrDefault();
			return outputFiles;
		}

		protected override void CleanUp(GeneratedFile file)
		{
			// Deletes the file on disk first, then removes the item from the project, falling back
			// to Delete if Remove throws.
			ProjectItem projectItem = solution.FindProjectItem(modelProjectItem, file);
			if (projectItem != null)
			{
				DeleteFile(projectItem.get_FileNames(1));
				try
				{
					projectItem.Remove();
				}
				catch
				{
					projectItem.Delete();
				}
			}
		}

		protected override bool CompareGeneratedFiles(GeneratedFile file1, GeneratedFile file2)
		{
			// Files count as the same only if project and folder also match, ignoring case.
			return
				string.Compare(file1.OutputInfo.Project, file2.OutputInfo.Project, StringComparison.InvariantCultureIgnoreCase) == 0 &&
				string.Compare(file1.OutputInfo.ProjectFolder, file2.OutputInfo.ProjectFolder, StringComparison.InvariantCultureIgnoreCase) == 0 &&
				base.CompareGeneratedFiles(file1, file2);
		}

		/// <summary>
		/// Output is grouped by target project, then by folder. Files with no project go to the
		/// model's project and the model's directory. Named projects must be found and loaded, or
		/// saving throws. Within a folder, files are sorted by ParentFileName; null and empty names
		/// sort first.
		/// </summary>
		protected override void Save(List<OutputFile> outputFiles)
		{
			List<string> modelProjectReferences = new List<string>();

			Project project = null;
			foreach (IGrouping<string, OutputFile> projectGroup in outputFiles.GroupBy(f => f.OutputInfo.Project))
			{
				// Определяем директорию для сохранения.
				string projectDir = Path.GetDirectoryName(this.Model.FullFileName);
				// References are collected per project group and added when that group is done.
				modelProjectReferences.Clear();

				// Определяем набор файлов, в который осуществляем изменения.
				ProjectItems projectItems = this.modelProjectItem.ProjectItems;
				// When the model item has no child collection, the collection of its parent is
				// used, so files land beside the model.
				if (projectItems == null)
				{
					object parent = modelProjectItem.GetParent();
					if (parent is Project)
						projectItems = ((Project)parent).ProjectItems;
					else if (parent is ProjectItem)
						projectItems = ((ProjectItem)parent).ProjectItems;
				}

				if (!string.IsNullOrEmpty(projectGroup.Key))
				{
					project = solution.FindProject(projectGroup.Key);
					if (project != null)
					{
						// Object is null for a project that is not loaded.
						if (project.Object == null)
							throw new EDApplicationException(
								string.Format("Error when saving the generation result: the project with the name '{0}' is unavailable in the current solution.", projectGroup.Key));

						projectItems = project.ProjectItems;
						projectDir = Path.GetDirectoryName(project.FileName);
					}
					else
						throw new EDApplicationException(
							string.Format("Error when saving the generation result: the project with the name '{0}' has not been found in the current solution.", projectGroup.Key));
				}
				else
					project = this.modelProjectItem.ContainingProject;
			
				foreach (IGrouping<string, OutputFile> projectFolderGroup in projectGroup.GroupBy(f => f.OutputInfo.ProjectFolder))
				{
					string subFolder = projectDir;
					ProjectItems projectItemsFolder = projectItems;
					// A missing folder is created. If no folder item is obtained, files go to the
					// project directory and the root item collection.
					if (!string.IsNullOrEmpty(projectFolderGroup.Key))
					{
						var projectSubFolder = project.FindProjectFolder(projectFolderGroup.Key);
						if (projectSubFolder == null)
							projectSubFolder = project.AddProjectFolder(projectFolderGroup.Key);

						if (projectSubFolder != null)
						{
							// FileNames is 1-based; this is the folder's path on disk.
							subFolder = projectSubFolder.get_FileNames(1);
							if (projectSubFolder.ProjectItems != null)
								projectItemsFolder = projectSubFolder.ProjectItems;
						}
					}

					foreach (OutputFile file in projectFolderGroup.OrderBy(f => f.ParentFileName))
					{
						foreach (string reference in file.References)
						{
							if (!modelProjectReferences.Contains(reference))
								modelProjectReferences.Add(reference);
						}

						// Строим полный путь к файлу.
						if (!ReferenceEquals(file, this.mainOutputFile))
						{
							string fileName = Path.Combine(subFolder, file.FileName);

							// Сохраняем наш файл средствами EntityDeveloper.
							this.Save(fileName, file);

							ProjectItem parentItem = null;
							if (projectItemsFolder != null)
							{
								// A file is nested under its ParentFileName item when that item
								// exists in the folder; otherwise it is added at folder level.
								if (!string.IsNullOrEmpty(file.ParentFileName) && !string.IsNullOrEmpty(file.ParentFileName))
									parentItem = projectItemsFolder.FindProjectItem(file.ParentFileName);

								// Внедряем в Visual Studio.
								ProjectItem newItem = null;
								if (parentItem != null)
									newItem = parentItem.ProjectItems.AddFromFileSafely(fileName);
								else
									newItem = projectItemsFolder.AddFromFileSafely(fileName);
								if (newItem != null)
								{
									// Not set for web, web site or .NET Core projects. Here and
									// below, any property the project type rejects is skipped
									// silently.
									if (!project.IsWebType() && !project.IsWebSiteType() && !(project.IsDotNetCore()))
									{
										try
										{
											newItem.SetPropertyValue("CopyToOutputDirectory", (uint)file.CopyToDirectory);
										}
										catch { }
									}
									if (!string.IsNullOrEmpty(file.BuildAction))
									{
										try
										{
											newItem.SetPropertyValue("ItemType", file.BuildAction);
										}
										catch { }
									}
									if (!string.IsNullOrEmpty(file.CustomTool) && file.CustomTool != "")
									{
										try
										{
											newItem.SetPropertyValue("CustomTool", file.CustomTool);
										}
										catch { }
									}
									if (!string.IsNullOrEmpty(file.CustomToolNamespace) && file.CustomToolNamespace != "")
									{
										try
										{
											newItem.SetPropertyValue("CustomToolNamespace", file.CustomToolNamespace);
										}
										catch { }
									}
								}
							}
						}
					}
				}
					
				// Определяем список сборок.
				SaveProjectReferences(project, modelProjectReferences);
			}

			// SaveMappingFiles is an empty hook here.
			if (this.ModelProject != null)
				SaveMappingFiles();

			// The base receives every file except the main one.
			base.Save(outputFiles.Where(f => !ReferenceEquals(f, this.mainOutputFile)).ToList());
		}

		protected override void AfterGeneration()
		{
			if (ModelProject != null)
			{
				// Written only when the descriptor keeps the string in app config and the model
				// settings ask for regeneration.
				if (Services.GetModelDescriptor(Model).ConnectionStringInAppConfig && Model.Settings.RegenareteConnectionStringInAppConfig)
				{
					UpdateConnectionStrings(GetConnectionString());
				}

				SaveProjectReferences(ModelProject, GetModelProjectReferences());
			}
		}

		/// <summary>
		/// Source control can veto the write. Otherwise change tracking is suspended around the
		/// base write and resumed even if the write throws.
		/// </summary>
		protected override void Save(string fileName, StringBuilder source, OverwriteMode overwriteMode)
		{
			// Выполняем отметку файлов для редактирования.
			if (RequestManager.Instance != null
				&& !RequestManager.Instance.CanModify(fileName))
			{
				throw new EdSourceControlException(string.Format("'File '{0}' cannot be updated. File checkout was canceled.", fileName));
			}

			fileChangesSuspender.Suspend(fileName);
			try
			{
				base.Save(fileName, source, overwriteMode);
			}
			finally
			{
				fileChangesSuspender.Resume(fileName);
			}
		}

		/// <summary>
		/// Merging applies to ForceMerge files, and to ConditionalMerge files when ForceMerge is
		/// set; this takes precedence over ForceSave. A failed merge (null) writes nothing and
		/// leaves the file on disk unchanged. ConditionalMerge with ForceSave overwrites; all other
		/// files use their own mode.
		/// </summary>
		private void Save(string fileName, OutputFile file)
		{
			// Находим ранее сохраненный файл, если такой имеется и объединяем его с текущим сгенерированным файлом.
			StringBuilder savedFileBuilder = null;
			if (file.OverwriteMode == OverwriteMode.ConditionalMerge && ForceMerge
				|| file.OverwriteMode == OverwriteMode.ForceMerge)
			{
				// Пытаемся смержить файлы.
				savedFileBuilder = PlainTextMerger.Instance.Merge(file, fileName);
				if (savedFileBuilder != null)
				{
					// Сохраняем файл.
					base.Save(fileName, savedFileBuilder, OverwriteMode.ForceOverwrite);
				}
			}
			else
			{
				if (file.OverwriteMode == OverwriteMode.ConditionalMerge && ForceSave)
					base.Save(fileName, file.Source, OverwriteMode.ForceOverwrite);
				else
					base.Save(fileName, file.Source, file.OverwriteMode);
			}
		}

		private void ModifyProject(Project project)
		{
		}

		/// <summary>
		/// None by default; AfterGeneration adds whatever a subclass returns to the model project.
		/// </summary>
		protected virtual List<string> GetModelProjectReferences()
		{
			return new List<string>();
		}

		/// <summary>
		/// Returns false if the startup project is not loaded. .NET Core model projects get
		/// appsettings.json; others get the startup project's config file, and the result reports
		/// whether it was saved.
		/// </summary>
		private bool UpdateConnectionStrings(ConnectionStringSettings connectionStringSettings)
		{
			bool updated = false;
			
			if (StartupProject.Object == null)
			{
				return updated;
			}

			if (ModelProject.IsDotNetCore())
			{
				return AddConnectionInJsonConfiguration(connectionStringSettings);
			}

			ConfigurationFile appConfig = StartupProject.GetAppConfig();
			System.Configuration.Configuration configuration = appConfig.Configuration;

			// Each save first asks source control for checkout and throws if it is refused.
			System.Action save = () =>
				{
					if (RequestManager.Instance != null)
					{
						if (!RequestManager.Instance.CanModify(configuration.FilePath))
						{
							throw new EdSourceControlException("Configuration file cannot be updated. File checkout was canceled.");
						}
					}
					configuration.Save();
				};

			if (configuration != null)
			{
				var connections = configuration.ConnectionStrings.ConnectionStrings;

				if (connectionStringSettings != null)
				{
					ConnectionStringSettings saveConnectionStringSetting = null;
					foreach (ConnectionStringSettings loadedConnectionStringSetting in connections)
					{
						// Names match ignoring case, so an existing entry is updated rather than
						// duplicated.
						if (string.Compare(loadedConnectionStringSetting.Name, connectionStringSettings.Name,
								StringComparison.InvariantCultureIgnoreCase) == 0)
						{
							saveConnectionStringSetting = loadedConnectionStringSetting;
							break;
						}
					}

					if (saveConnectionStringSetting == null)
					{
						// Если такого connectionString не существует, то добавляем
						configuration.ConnectionStrings.ConnectionStrings.Add(connectionStringSettings);
						// Cleared before saving so a read-only config file can be written.
						EdUtils.CleanReadOnlyAttribute(configuration.FilePath);
						save();
						updated = true;
					}
					else
					{
						// Only a different connection string, compared ordinally, causes a
						// rewrite. A provider change alone does not.
						if (string.Compare(saveConnectionStringSetting.ConnectionString,
								connectionStringSettings.ConnectionString,
								StringComparison.Ordinal) != 0)
						{
							// Если есть, но содержится не верный connectionString, то меняем
							saveConnectionStringSetting.ConnectionString =
								connectionStringSettings.ConnectionString;
							string providerName = connectionStringSettings.ProviderName;
							// An empty provider name is stored as null.
							if (string.IsNullOrEmpty(providerName))
								providerName = null;
							saveConnectionStringSetting.ProviderName = providerName;
							EdUtils.CleanReadOnlyAttribute(configuration.FilePath);
							save();
							updated = true;
						}
					}
				}
			}

			return updated;
		}

		private bool AddConnectionInJsonConfiguration(ConnectionStringSettings connectionStringSettings)
		{
			ProjectItem projectItem = ModelProject.ProjectItems.FindProjectItem("appsettings.json");
			bool exists = projectItem != null;

			string connectionString = connectionStringSettings.ConnectionString;
			if (!string.IsNullOrEmpty(connectionString))
			{
				// Escapes for a JSON string literal, e.g. Data Source=.\SQL becomes Data
				// Source=.\\SQL. The name is inserted without escaping.
				connectionString = connectionString.Replace("\\", "\\\\").Replace("\"", "\\\"");
			}
			ModelProject.AddFileToProject("appsettings.json", $@"
{"{"}
  ""connectionStrings"": {"{"}
    {String.Format(@"""{0}"": ""{1}""", connectionStringSettings.Name, connectionString)}
  {"}"}
{"}"}");

			try
			{
				// Only a newly created file gets this property set, so the setting on an existing
				// file is kept.
				if (!exists)
					ModelProject.ProjectItems.FindProjectItem("appsettings.json").SetPropertyValue("CopyToOutputDirectory", 1u);
			}
			catch { }

			return true;
		}

		/// <summary>
		/// When no name is set, the model's default name is prefixed with its folder path relative
		/// to the project, joined by dots, and stored back in the settings. Any failure reading the
		/// saved connection string yields an empty string.
		/// </summary>
		protected virtual ConnectionStringSettings GetConnectionString()
		{
			string splitter = ".";
			string directoryPrefix = GetDirectoryPrefix(splitter);

			if (string.IsNullOrEmpty(Model.Settings.AppConnectionStringName))
				Model.Settings.AppConnectionStringName = string.Format("{0}{1}", directoryPrefix, ModelSettings.GetDefaultAppConnectionStringName(Model.Name));

			string connectionString = string.Empty;
			try
			{
				if (Model.Connection != null)
					connectionString = Model.Connection.GetSavedUsersConnectionString();
			}
			catch
			{
				connectionString = String.Empty;
			}

			return new ConnectionStringSettings(Model.Settings.AppConnectionStringName, connectionString);
		}

		protected string GetDirectoryPrefix(string splitter)
		{
			string projectPath = Path.GetDirectoryName(ModelProject.Properties.Item("FullPath").Value as string);
			string modelPath = Path.GetDirectoryName(this.Model.FullFileName);
			return ModelUtils.GetRelationalDirectoryPath(modelPath, projectPath, splitter);
		}

        protected virtual void SaveMappingFiles(){}

		/// <summary>
		/// Adds each missing reference, comparing names ignoring case. For Windows Phone targets it
		/// then sets CopyLocal on references whose names start with Devart. Any exception is
		/// swallowed, so a reference failure does not stop generation.
		/// </summary>
		private void SaveProjectReferences(Project project, List<string> references)
		{
			try
			{
				if (project != null && project.Object != null && references.Count > 0)
				{
					// Добавляем сборки из списка.
					var visualStudioProject = project.GetVisualStudioProject();

					if (visualStudioProject != null)
					{
						foreach (string @ref in references)
						{
							bool foundReference = false;
							foreach (string assembly in visualStudioProject.GetAssemlyReferences())
							{
								if (string.Compare(assembly, @ref, StringComparison.OrdinalIgnoreCase) == 0)
								{
									foundReference = true;
									break;
								}
							}

							if (!foundReference)
								visualStudioProject.AddAssemlyReference(@ref);
						}
					}
				}

				if (Model.Settings.TargetFramework == TargetFramework.WindowsPhone8_0 ||
					Model.Settings.TargetFramework == TargetFramework.WindowsPhone7_1 ||
					Model.Settings.TargetFramework == TargetFramework.WindowsPhone7_1_8)
				{
					if (project.Object is VSProject)
					{
						foreach (Reference item in ((VSProject)project.Object).References)
						{
							if (item.Name.StartsWith("Devart"))
								item.CopyLocal = true;
						}
					}
				}
			}
			catch { }
		}

        #endregion Methods
    }
}
