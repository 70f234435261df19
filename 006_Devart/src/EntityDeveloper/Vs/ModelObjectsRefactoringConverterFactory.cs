/* The refactoring converter base and its factory: they turn the recorded model renames into the
   renames to make in the generated code. */
namespace Devart.EntityDeveloper.Vs
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using global::EntityDeveloper;

	/// <summary>
	/// Converts the renames every model kind has in common: classes and complex types, enums,
	/// properties and enum members. Each entry is (owner, old name, current name, kind), the owner
	/// being the current name of the class or enum that holds a member.
	/// </summary>
	internal class ModelObjectsRefactoringConverter
	{
		public ModelObjectsRefactoringConverter()
		{
		}

		public virtual List<RefactoringCodeObject> Convert(List<RefactoringModelObject> modelObjects)
		{
			var list = new List<RefactoringCodeObject>();
			foreach (RefactoringModelObject modelObject in modelObjects)
			{
				if (modelObject.PropertyName != "Name")
					continue;
				string oldName = modelObject.Value as string;
				string newName = modelObject.ModelObject.Name;
				if (string.IsNullOrEmpty(oldName) || oldName == newName)
					continue;

				if (modelObject.ModelObject is BaseClass)
				{
					list.Add(new RefactoringCodeObject(oldName, newName, RefactoringCodeKind.ClassName));
				}
				else if (modelObject.ModelObject is EnumType)
				{
					list.Add(new RefactoringCodeObject(oldName, newName, RefactoringCodeKind.EnumName));
				}
				else if (modelObject.ModelObject is Property || modelObject.ModelObject is RelationProperty)
				{
					BaseClass owner = FindOwner(modelObject.ModelObject);
					if (owner != null)
						list.Add(new RefactoringCodeObject(owner.Name, oldName, newName, RefactoringCodeKind.PropertyName));
				}
				else if (modelObject.ModelObject is EnumTypeMember)
				{
					var member = (EnumTypeMember)modelObject.ModelObject;
					EnumType owner = member.Model == null ? null : member.Model.EnumTypes.FirstOrDefault(e => e.Members.Contains(member));
					if (owner != null)
						list.Add(new RefactoringCodeObject(owner.Name, oldName, newName, RefactoringCodeKind.EnumMemberName));
				}
			}
			return list;
		}

		private static BaseClass FindOwner(ModelObjectBase member)
		{
			ContextModel model = member.Model;
			if (model == null)
				return null;
			Property property = member as Property;
			if (property != null)
				return model.Classes.Cast<BaseClass>().Concat(model.ComplexTypes).FirstOrDefault(c => c.Properties.Contains(property));
			var relation = (RelationProperty)member;
			return model.Classes.FirstOrDefault(c => c.RelationProperties.Contains(relation));
		}
	}

	/// <summary>
	/// Picks the converter for a model's kind.
	/// </summary>
	internal sealed class ModelObjectsRefactoringConverterFactory
	{
		public static readonly ModelObjectsRefactoringConverterFactory Instance = new ModelObjectsRefactoringConverterFactory();

		private ModelObjectsRefactoringConverterFactory()
		{
		}

		public ModelObjectsRefactoringConverter GetConverter(ContextModel model)
		{
			if (model is global::EntityDeveloper.Linq.LinqContextModel)
				return new LinqModelObjectsRefactoringConverter();
			if (model is global::EntityDeveloper.EntityFramework.EntityContextModel)
				return new EFModelObjectsRefactoringConverter();
			if (model is global::EntityDeveloper.EntityFrameworkCore.EntityContextModel)
				return new EFCoreModelObjectsRefactoringConverter();
			if (model is global::EntityDeveloper.NHibernate.HibernateContextModel)
				return new HibernateModelObjectsRefactoringConverter();
			if (model is global::EntityDeveloper.DataAccess.DataAccessContextModel)
				return new DataAccessModelObjectsRefactoringConverter();
			return new ModelObjectsRefactoringConverter();
		}
	}
}
