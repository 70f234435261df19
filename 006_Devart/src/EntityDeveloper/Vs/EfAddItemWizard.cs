/*
 * Add-item wizard for Entity Framework models. It supplies the Entity Framework descriptor and,
 * after the base settings, derives the target framework and Entity Framework version from the
 * active project. A Silverlight project always gets version 6. Otherwise the project's framework
 * version picks a baseline, which is raised to version 6 when a resolved EntityFramework reference
 * is 6.0 or later. The start and finish hooks do nothing.
 */
using System;
using System.Linq;
using EnvDTE;
using EntityDeveloper;
using EntityDeveloper.EntityFramework;
using Devart.Common.Vs;
using Devart.Common.Design;

namespace Devart.EntityDeveloper.Vs
{
	internal class EfAddItemWizard : AddItemWizard
	{
		protected override ModelDescriptor GetModelDescriptor()
		{
			return EdConfiguration.GetEntityFrameworkDescriptor();
		}

		protected override void SetModelSettings(ContextModel contextModel, DTE dte)
		{
			base.SetModelSettings(contextModel, dte);

			Project project = GetActiveProject();
			if (project == null)
				return;

			TargetFramework targetFramework;
			bool isSilverlight = ProjectExtensions.IsSilverlight(project, out targetFramework);
			Version frameworkVersion = DteExtensions.ToFrameworkVersion(Convert.ToInt32(project.Properties.Item("TargetFramework").Value));

			EntityFrameworkVersion entityFrameworkVersion;
			// For Silverlight, targetFramework keeps the value that IsSilverlight wrote to it.
			if (isSilverlight)
			{
				entityFrameworkVersion = EntityFrameworkVersion.Version6;
			}
			else
			{
				if (frameworkVersion >= new Version(0, 4, 0, 2))
				{
					targetFramework = TargetFramework.NetFx40;
					entityFrameworkVersion = EntityFrameworkVersion.Version50;
				}
				else if (frameworkVersion >= new Version(0, 4, 0, 0))
				{
					targetFramework = TargetFramework.NetFx40;
					entityFrameworkVersion = EntityFrameworkVersion.Version41;
				}
				else
				{
					targetFramework = TargetFramework.NetFx30;
					entityFrameworkVersion = EntityFrameworkVersion.Version1;
				}

				// The upgrade is considered only when Entity Framework 6 is installed and the
				// baseline is 4.1 or higher, so NetFx30 projects stay on version 1.
				if (entityFrameworkVersion >= EntityFrameworkVersion.Version41 && EntityFrameworkModelDescriptor.IsFramework6Installed)
				{
					var ef6Framework = GetReferencedAssemblyVersion(project);
					if (ef6Framework != null && ef6Framework >= new Version(6, 0))
					{
						entityFrameworkVersion = EntityFrameworkVersion.Version6;
					}
				}
			}

			var model = (EntityContextModel)contextModel;
			model.Settings.TargetFramework = targetFramework;
			model.Settings.EntityFrameworkVersion = entityFrameworkVersion;

			// When the target framework is not .NET, the connection string is not placed in the
			// application config.
			if (!model.Settings.TargetFramework.IsDotNet())
				model.Settings.ConnectionStringInAppConfig = false;
		}

		protected override void UpdateWizardStarting(IWizard wizard)
		{
		}

		protected override void UpdateWizardFinished(IWizard wizard)
		{
		}

		/// <summary>
		/// Returns the version of the resolved reference named exactly EntityFramework. Returns
		/// null when the project has no object model or no such reference.
		/// </summary>
		private Version GetReferencedAssemblyVersion(Project project)
		{
			if (project.Object != null)
			{
				var vsProject = project.GetVSProject();
				var references = vsProject.References.GetResolvedReferences();
				var entityFrameworkRef = references.FirstOrDefault(r => r.Name == "EntityFramework");
				if (entityFrameworkRef != null)
					return entityFrameworkRef.Version;
			}

			return null;
		}
	}
}
