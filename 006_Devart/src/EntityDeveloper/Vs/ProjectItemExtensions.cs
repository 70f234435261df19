/* EnvDTE project item helpers the package calls: finding and adding items, setting their
   properties, running their custom tool and keeping a model's child items in step with its name. */
namespace Devart.EntityDeveloper.Vs
{
	using System;
	using System.IO;
	using System.Linq;
	using EnvDTE;
	using VSLangProj;
	using global::EntityDeveloper;

	internal static class ProjectItemExtensions
	{
		/// <summary>
		/// The item with this name (case ignored) among the items, or null.
		/// </summary>
		public static ProjectItem FindProjectItem(this ProjectItems items, string name)
		{
			if (items == null)
				return null;
			foreach (ProjectItem item in items)
			{
				if (string.Equals(item.Name, name, StringComparison.OrdinalIgnoreCase))
					return item;
			}
			return null;
		}

		/// <summary>
		/// Adds a file to the items; a file that is already there is returned as it is, and a failure
		/// gives null.
		/// </summary>
		public static ProjectItem AddFromFileSafely(this ProjectItems items, string fileName)
		{
			ProjectItem existing = items.FindProjectItem(Path.GetFileName(fileName));
			if (existing != null)
				return existing;
			try
			{
				return items.AddFromFile(fileName);
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Sets a property of the item; throws when the item has no such property.
		/// </summary>
		public static void SetPropertyValue(this ProjectItem item, string name, object value)
		{
			EnvDTE.Property property = item.Properties.Item(name);
			if (property == null)
				throw new ArgumentException(string.Format("The project item has no property '{0}'.", name));
			property.Value = value;
		}

		/// <summary>
		/// The item's parent: the project item or project whose items hold it.
		/// </summary>
		public static object GetParent(this ProjectItem item)
		{
			return item.Collection == null ? null : item.Collection.Parent;
		}

		/// <summary>
		/// Runs the item's custom tool.
		/// </summary>
		public static void RunCustomTool(ProjectItem item)
		{
			var vsItem = item.Object as VSProjectItem;
			if (vsItem != null)
				vsItem.RunCustomTool();
		}

		/// <summary>
		/// The name the model had before it was renamed, read from its child items: a child
		/// "Old.Designer.cs" or "Old.edps" under "New.edml" gives "Old". Null when the children
		/// already carry the model's name.
		/// </summary>
		public static string DetectOldModelName(this ProjectItem item)
		{
			if (item.ProjectItems == null)
				return null;
			string modelName = Path.GetFileNameWithoutExtension(item.Name);
			foreach (ProjectItem child in item.ProjectItems)
			{
				string childName = child.Name ?? string.Empty;
				string prefix = null;
				int designer = childName.IndexOf(".Designer.", StringComparison.OrdinalIgnoreCase);
				if (designer > 0)
					prefix = childName.Substring(0, designer);
				else if (childName.EndsWith(EntityDeveloperConstants.ModelSettingsExtension, StringComparison.OrdinalIgnoreCase))
					prefix = Path.GetFileNameWithoutExtension(childName);
				if (prefix != null && !string.Equals(prefix, modelName, StringComparison.OrdinalIgnoreCase))
					return prefix;
			}
			return null;
		}

		/// <summary>
		/// Gives the model's settings child items the model's new name ("Old.edps" becomes
		/// "New.edps").
		/// </summary>
		public static void RenameConfigChildItems(this ProjectItem item, string oldModelName)
		{
			if (item.ProjectItems == null)
				return;
			string modelName = Path.GetFileNameWithoutExtension(item.Name);
			foreach (ProjectItem child in item.ProjectItems.Cast<ProjectItem>().ToList())
			{
				string childName = child.Name ?? string.Empty;
				if (childName.StartsWith(oldModelName + ".", StringComparison.OrdinalIgnoreCase) && childName.EndsWith(EntityDeveloperConstants.ModelSettingsExtension, StringComparison.OrdinalIgnoreCase))
					child.Name = modelName + childName.Substring(oldModelName.Length);
			}
		}

		/// <summary>
		/// Puts the model's settings file ("Model.edps") and diagram view files that are beside the
		/// model on disk under the model item, when they are not there yet.
		/// </summary>
		public static void AddStandardChildItems(this ProjectItem item)
		{
			if (item.ProjectItems == null)
				return;
			string fileName = item.get_FileNames(1);
			string directory = Path.GetDirectoryName(fileName);
			string modelName = Path.GetFileNameWithoutExtension(fileName);
			if (!Directory.Exists(directory))
				return;
			foreach (string file in Directory.GetFiles(directory, modelName + ".*"))
			{
				string extension = Path.GetExtension(file);
				if (string.Equals(extension, EntityDeveloperConstants.ModelSettingsExtension, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(extension, EntityDeveloperConstants.DiagramSettingFileExtension, StringComparison.OrdinalIgnoreCase))
					item.ProjectItems.AddFromFileSafely(file);
			}
		}
	}
}
