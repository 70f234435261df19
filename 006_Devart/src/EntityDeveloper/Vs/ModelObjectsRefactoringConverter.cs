/*
 * Converts recorded edits of model objects into rename records for generated code, with one
 * converter per kind of context model. Each override first takes the records from the shared base
 * Convert. It then walks the same input list again and appends records for type namespaces,
 * entity-set properties and the context class and its namespace. In every appended record, the
 * entry's Value (or a set name derived from it) goes into Name, and the model's current value goes
 * into NewName. The Hibernate converter adds nothing beyond the base result.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.ComponentModel.Design;

using EnvDTE;
using EnvDTE80;

using VSLangProj;

using EntityDeveloper;
using EntityDeveloper.Core.Db;
using EntityDeveloper.Core;
using EntityDeveloper.Common;

using Class = EntityDeveloper.Class;
using BaseClass = EntityDeveloper.BaseClass;
using Association = EntityDeveloper.Association;
using EntityFramework = EntityDeveloper.EntityFramework;
using NHibernate = EntityDeveloper.NHibernate;
using DataAccess = EntityDeveloper.DataAccess;
using ComplexType = EntityDeveloper.ComplexType;

namespace Devart.EntityDeveloper.Vs
{
  /// <summary>
  /// Plain data record for one rename in code: Name, NewName, the Kind of code element, and
  /// ParentName, which in the converters below holds a type or context name.
  /// </summary>
  sealed internal class RefactoringCodeObject
  {
    public string ParentName;
    public string Name;
    public string NewName;
    public RefactoringCodeKind Kind;

    /// <summary>
    /// Starts with empty strings and the ClassName kind, so the record carries no names until its
    /// fields are assigned.
    /// </summary>
    public RefactoringCodeObject() : this("", "", "", RefactoringCodeKind.ClassName)
    {
    }

    /// <summary>
    /// Leaves ParentName empty; the context class renames below use this form.
    /// </summary>
    public RefactoringCodeObject(string name, string newName, RefactoringCodeKind kind)
      : this("", name, newName, kind)
    {
    }

    /// <summary>
    /// Argument order matters: the converters pass the entry's Value as name and the model's
    /// current value as newName.
    /// </summary>
    public RefactoringCodeObject(string parentName, string name, string newName, RefactoringCodeKind kind)
    {
      ParentName = parentName;
      Name = name;
      NewName = newName;
      Kind = kind;
    }
  }

  /// <summary>
  /// Converter for entries owned by a LinqContextModel; entity-set records are anchored to the
  /// context's Name, and types fall back to EntityNamespace.
  /// </summary>
  internal class LinqModelObjectsRefactoringConverter : ModelObjectsRefactoringConverter
  {
    public LinqModelObjectsRefactoringConverter() : base()
    {
    }

    public override List<RefactoringCodeObject> Convert(List<RefactoringModelObject> modelObjects)
    {
      // Base records come first; everything below is appended after them in input order, with no
      // check for duplicates.
      List<RefactoringCodeObject> list = base.Convert(modelObjects);

      foreach (RefactoringModelObject modelObject in modelObjects)
      {
        if (modelObject.ModelObject is BaseClass || modelObject.ModelObject is EnumType)
        {
          // The explicit cast throws InvalidCastException if the owning model is not a
          // LinqContextModel, so this converter must only receive entries from such a model.
          global::EntityDeveloper.Linq.LinqContextModel model = modelObject.ModelObject is BaseClass ? (global::EntityDeveloper.Linq.LinqContextModel)((BaseClass)modelObject.ModelObject).Model : (global::EntityDeveloper.Linq.LinqContextModel)((EnumType)modelObject.ModelObject).Model;

          // A namespace record is made only when Value is non-empty and differs from the model's
          // default namespace; IsNullOrEmpty screens out null before the comparison.
          if (modelObject.PropertyName == "Namespace" &&
            !String.IsNullOrEmpty((string)modelObject.Value) &&
            (string)modelObject.Value != model.GetDefaultNamespace())
          {
            // The replacement is the type's own Namespace when set, otherwise EntityNamespace;
            // e.g. with an empty type namespace, EntityNamespace "Shop.Model" and Value
            // "Shop.Old", the record is (type name, "Shop.Old", "Shop.Model").
            string defaultNamespace = !String.IsNullOrEmpty(((ICodeElement)modelObject.ModelObject).Namespace) ? ((ICodeElement)modelObject.ModelObject).Namespace : model.EntityNamespace;
            list.Add(new RefactoringCodeObject((string)modelObject.ModelObject.Name, (string)modelObject.Value, defaultNamespace, RefactoringCodeKind.Namespace));
          }
        }

        if (modelObject.ModelObject is global::EntityDeveloper.Class)
        {
          var entity = (global::EntityDeveloper.Class)modelObject.ModelObject;

          // With no explicit entity set (EntitySetInternal empty), the set name follows the entity
          // name, so a Name change also renames the context property. The set name from Value is
          // rebuilt through GetValidEntitySetName, and the current one is read from EntitySet.
          if (modelObject.PropertyName == "Name" && String.IsNullOrEmpty(entity.EntitySetInternal))
          {
            list.Add(new RefactoringCodeObject(((global::EntityDeveloper.Linq.LinqContextModel)entity.Model).Name, Class.GetValidEntitySetName(entity, (string)modelObject.Value), entity.EntitySet, RefactoringCodeKind.PropertyName));
          }
          else if (modelObject.PropertyName == "EntitySet")
          {
            // An explicit EntitySet change maps Value directly to the current EntitySet under the
            // same context parent.
            list.Add(new RefactoringCodeObject(((global::EntityDeveloper.Linq.LinqContextModel)entity.Model).Name, (string)modelObject.Value, entity.EntitySet, RefactoringCodeKind.PropertyName));
          }
        }

        if (modelObject.ModelObject is global::EntityDeveloper.ContextModel)
        {
          // The check is against ContextModel but the cast is to LinqContextModel, so a context of
          // another kind throws here.
          var context = (global::EntityDeveloper.Linq.LinqContextModel)modelObject.ModelObject;

          if (modelObject.PropertyName == "Name")
          {
            // A context rename becomes a parentless ClassName record from Value to the current
            // Name.
            list.Add(new RefactoringCodeObject((string)modelObject.Value, modelObject.ModelObject.Name, RefactoringCodeKind.ClassName));
            
            // When ContextNamespace is empty, the code uses the context's name as its namespace.
            // The rename therefore also yields a namespace record with the current Name as both
            // parent and replacement.
            if (String.IsNullOrEmpty((context).ContextNamespace))
            {
              list.Add(new RefactoringCodeObject(((ModelObjectBase)context).Name, (string)modelObject.Value, ((ModelObjectBase)context).Name, RefactoringCodeKind.Namespace));
            }
          }

          // A null or empty Value still yields a record here, as long as it differs from
          // EntityNamespace. The replacement falls back to the context name when ContextNamespace
          // is empty, matching the rule above.
          if (modelObject.PropertyName == "ContextNamespace" && (string)modelObject.Value != context.EntityNamespace)
          {
            list.Add(new RefactoringCodeObject(((ModelObjectBase)context).Name, (string)modelObject.Value, !String.IsNullOrEmpty(context.ContextNamespace) ? context.ContextNamespace : ((ModelObjectBase)context).Name, RefactoringCodeKind.Namespace));
          }

          // Types with an empty Namespace take the model's namespace, so one such type is looked
          // up to anchor a single record: classes first, then complex types, then enum types.
          if (modelObject.PropertyName == "EntityNamespace" && !String.IsNullOrEmpty((string)modelObject.Value) && (string)modelObject.Value != context.ContextNamespace)
          {
            ModelObjectBase mmo = null;
            mmo = context.Classes.FirstOrDefault(item => String.IsNullOrEmpty(((ICodeElement)item).Namespace));

            if (mmo == null)
              mmo = context.ComplexTypes.FirstOrDefault(item => String.IsNullOrEmpty(((ICodeElement)item).Namespace));

            if (mmo == null)
              mmo = context.EnumTypes.FirstOrDefault(item => String.IsNullOrEmpty(((ICodeElement)item).Namespace));

            // If every type sets its own namespace, no record is added; otherwise the anchor's
            // name is the parent and GetDefaultNamespace the replacement.
            if (mmo != null)
              list.Add(new RefactoringCodeObject(((ModelObjectBase)mmo).Name, (string)modelObject.Value, context.GetDefaultNamespace(), RefactoringCodeKind.Namespace));
          }
        }
      }

      return list;
    }
  }

  /// <summary>
  /// Converter for the EntityFramework EntityContextModel; context and entity-set records use
  /// EntityContainerName, and types fall back to the model's Namespace.
  /// </summary>
  internal class EFModelObjectsRefactoringConverter : ModelObjectsRefactoringConverter
  {
    public EFModelObjectsRefactoringConverter() : base()
    {
    }

    public override List<RefactoringCodeObject> Convert(List<RefactoringModelObject> modelObjects)
    {
      List<RefactoringCodeObject> list = base.Convert(modelObjects);

      foreach (RefactoringModelObject modelObject in modelObjects)
      {
        if (modelObject.ModelObject is BaseClass || modelObject.ModelObject is EnumType)
        {
          // The cast throws if the owning model is not this EntityContextModel type.
          global::EntityDeveloper.EntityFramework.EntityContextModel model = modelObject.ModelObject is BaseClass ? (global::EntityDeveloper.EntityFramework.EntityContextModel)((BaseClass)modelObject.ModelObject).Model : (global::EntityDeveloper.EntityFramework.EntityContextModel)((EnumType)modelObject.ModelObject).Model;

          if (modelObject.PropertyName == "Namespace" &&
            !String.IsNullOrEmpty((string)modelObject.Value) &&
            (string)modelObject.Value != model.GetDefaultNamespace())
          {
            // Same rule as the Linq converter, but the fallback is the model's Namespace.
            string defaultNamespace = !String.IsNullOrEmpty(((ICodeElement)modelObject.ModelObject).Namespace) ? ((ICodeElement)modelObject.ModelObject).Namespace : model.Namespace;
            list.Add(new RefactoringCodeObject((string)modelObject.ModelObject.Name, (string)modelObject.Value, defaultNamespace, RefactoringCodeKind.Namespace));
          }
        }

        if (modelObject.ModelObject is global::EntityDeveloper.Class)
        {
          var entity = (global::EntityDeveloper.Class)modelObject.ModelObject;

          if (modelObject.PropertyName == "Name" && String.IsNullOrEmpty(entity.EntitySetInternal))
          {
            // Entity-set records are anchored to EntityContainerName, the same name used for the
            // context ClassName record below.
            list.Add(new RefactoringCodeObject(((global::EntityDeveloper.EntityFramework.EntityContextModel)(entity.Model)).EntityContainerName, Class.GetValidEntitySetName(entity, (string)modelObject.Value), entity.EntitySet, RefactoringCodeKind.PropertyName));
          }
          else if (modelObject.PropertyName == "EntitySet")
          {
            list.Add(new RefactoringCodeObject(((global::EntityDeveloper.EntityFramework.EntityContextModel)(entity.Model)).EntityContainerName, (string)modelObject.Value, entity.EntitySet, RefactoringCodeKind.PropertyName));
          }
        }

        if (modelObject.ModelObject is global::EntityDeveloper.ContextModel)
        {
          var context = (global::EntityDeveloper.EntityFramework.EntityContextModel)modelObject.ModelObject;

          // In this kind of model, the context class name comes from EntityContainerName, not from
          // Name.
          if (modelObject.PropertyName == "EntityContainerName")
          {
            list.Add(new RefactoringCodeObject((string)modelObject.Value, context.EntityContainerName, RefactoringCodeKind.ClassName));
          }
          else if (modelObject.PropertyName == "Namespace")
          {
            // When the container has no namespace of its own, or shares the model Namespace, a
            // model Namespace change renames the container's namespace, anchored at
            // EntityContainerName.
            if (String.IsNullOrEmpty(context.EntityContainerNamespace) || context.EntityContainerNamespace == context.Namespace)
            {
              list.Add(new RefactoringCodeObject(context.EntityContainerName, (string)modelObject.Value, context.Namespace, RefactoringCodeKind.Namespace));
            }
            else
            {
              // Otherwise the container keeps its namespace. One type without an explicit
              // namespace (classes, then complex types, then enum types) anchors the record, and
              // none found means no record.
              ModelObjectBase mmo = null;
              mmo = context.Classes.FirstOrDefault(item => String.IsNullOrEmpty(((ICodeElement)item).Namespace));

              if (mmo == null)
                mmo = context.ComplexTypes.FirstOrDefault(item => String.IsNullOrEmpty(((ICodeElement)item).Namespace));

              if (mmo == null)
                mmo = context.EnumTypes.FirstOrDefault(item => String.IsNullOrEmpty(((ICodeElement)item).Namespace));

              if (mmo != null)
                list.Add(new RefactoringCodeObject(((ModelObjectBase)mmo).Name, (string)modelObject.Value, context.GetDefaultNamespace(), RefactoringCodeKind.Namespace));
            }
          }
          else if (modelObject.PropertyName == "ContextNamespace" && (string)modelObject.Value != context.Namespace)
          {
            // Skipped when Value equals the model Namespace; the replacement is
            // EntityContainerNamespace, or Namespace when that is empty.
            list.Add(new RefactoringCodeObject(context.EntityContainerName, (string)modelObject.Value, !String.IsNullOrEmpty(context.EntityContainerNamespace) ? context.EntityContainerNamespace : context.Namespace, RefactoringCodeKind.Namespace));
          }
        }
      }

      return list;
    }
  }

  /// <summary>
  /// Converter for the EntityFrameworkCore EntityContextModel; same flow as the Linq converter,
  /// with DefaultNamespace in place of EntityNamespace.
  /// </summary>
  internal class EFCoreModelObjectsRefactoringConverter : ModelObjectsRefactoringConverter
  {
    public EFCoreModelObjectsRefactoringConverter() : base()
    {
    }

    public override List<RefactoringCodeObject> Convert(List<RefactoringModelObject> modelObjects)
    {
      List<RefactoringCodeObject> list = base.Convert(modelObjects);

      foreach (RefactoringModelObject modelObject in modelObjects)
      {
        if (modelObject.ModelObject is BaseClass || modelObject.ModelObject is EnumType)
        {
          // The cast throws if the owning model is not an EntityFrameworkCore EntityContextModel.
          global::EntityDeveloper.EntityFrameworkCore.EntityContextModel model = modelObject.ModelObject is BaseClass 
            ? (global::EntityDeveloper.EntityFrameworkCore.EntityContextModel)((BaseClass)modelObject.ModelObject).Model 
            : (global::EntityDeveloper.EntityFrameworkCore.EntityContextModel)((EnumType)modelObject.ModelObject).Model;

          if (modelObject.PropertyName == "Namespace" &&
            !String.IsNullOrEmpty((string)modelObject.Value) &&
            (string)modelObject.Value != model.GetDefaultNamespace())
          {
            // The type's own Namespace wins; otherwise the model's DefaultNamespace is the
            // replacement.
            string defaultNamespace = !String.IsNullOrEmpty(((ICodeElement)modelObject.ModelObject).Namespace) ? ((ICodeElement)modelObject.ModelObject).Namespace : model.DefaultNamespace;
            list.Add(new RefactoringCodeObject((string)modelObject.ModelObject.Name, (string)modelObject.Value, defaultNamespace, RefactoringCodeKind.Namespace));
          }
        }

        if (modelObject.ModelObject is global::EntityDeveloper.Class)
        {
          var entity = (global::EntityDeveloper.Class)modelObject.ModelObject;

          if (modelObject.PropertyName == "Name" && String.IsNullOrEmpty(entity.EntitySetInternal))
          {
            // The set name from Value is rebuilt through GetValidEntitySetName, since with no
            // explicit set it follows the entity name; the record is anchored to the context's
            // Name.
            list.Add(new RefactoringCodeObject(((global::EntityDeveloper.EntityFrameworkCore.EntityContextModel)(entity.Model)).Name, Class.GetValidEntitySetName(entity, (string)modelObject.Value), entity.EntitySet, RefactoringCodeKind.PropertyName));
          }
          else if (modelObject.PropertyName == "EntitySet")
          {
            list.Add(new RefactoringCodeObject(((global::EntityDeveloper.EntityFrameworkCore.EntityContextModel)(entity.Model)).Name, (string)modelObject.Value, entity.EntitySet, RefactoringCodeKind.PropertyName));
          }
        }

        if (modelObject.ModelObject is global::EntityDeveloper.ContextModel)
        {
          var context = (global::EntityDeveloper.EntityFrameworkCore.EntityContextModel)modelObject.ModelObject;

          if (modelObject.PropertyName == "Name")
          {
            list.Add(new RefactoringCodeObject((string)modelObject.Value, modelObject.ModelObject.Name, RefactoringCodeKind.ClassName));
            
            // An empty ContextNamespace makes the context name serve as namespace, so renaming the
            // context also renames that namespace.
            if (String.IsNullOrEmpty((context).ContextNamespace))
            {
              list.Add(new RefactoringCodeObject(((ModelObjectBase)context).Name, (string)modelObject.Value, ((ModelObjectBase)context).Name, RefactoringCodeKind.Namespace));
            }
          }

          // A ContextNamespace change is recorded unless Value equals DefaultNamespace; the
          // replacement falls back to the context name.
          if (modelObject.PropertyName == "ContextNamespace" && (string)modelObject.Value != context.DefaultNamespace)
          {
            list.Add(new RefactoringCodeObject(((ModelObjectBase)context).Name, (string)modelObject.Value, !String.IsNullOrEmpty(context.ContextNamespace) ? context.ContextNamespace : ((ModelObjectBase)context).Name, RefactoringCodeKind.Namespace));
          }

          // Only changes that are non-empty and differ from ContextNamespace count; one type
          // without its own namespace anchors the record.
          if (modelObject.PropertyName == "DefaultNamespace" && !String.IsNullOrEmpty((string)modelObject.Value) && (string)modelObject.Value != context.ContextNamespace)
          {
            ModelObjectBase mmo = null;
            mmo = context.Classes.FirstOrDefault(item => String.IsNullOrEmpty(((ICodeElement)item).Namespace));

            if (mmo == null)
              mmo = context.ComplexTypes.FirstOrDefault(item => String.IsNullOrEmpty(((ICodeElement)item).Namespace));

            if (mmo == null)
              mmo = context.EnumTypes.FirstOrDefault(item => String.IsNullOrEmpty(((ICodeElement)item).Namespace));

            if (mmo != null)
              list.Add(new RefactoringCodeObject(((ModelObjectBase)mmo).Name, (string)modelObject.Value, context.GetDefaultNamespace(), RefactoringCodeKind.Namespace));
          }
        }
      }

      return list;
    }
  }

  /// <summary>
  /// Has no override, so its output is exactly that of the base Convert.
  /// </summary>
  internal class HibernateModelObjectsRefactoringConverter : ModelObjectsRefactoringConverter
  {
    public HibernateModelObjectsRefactoringConverter()
      :
      base()
    {
    }
  }

  /// <summary>
  /// Converter for DataAccessContextModel; the logic mirrors the EntityFrameworkCore converter,
  /// with DataAccess casts throughout.
  /// </summary>
  internal class DataAccessModelObjectsRefactoringConverter : ModelObjectsRefactoringConverter
  {
    public DataAccessModelObjectsRefactoringConverter()
      :
      base()
    {
    }

    public override List<RefactoringCodeObject> Convert(List<RefactoringModelObject> modelObjects)
    {
      List<RefactoringCodeObject> list = base.Convert(modelObjects);

      foreach (RefactoringModelObject modelObject in modelObjects)
      {
        if (modelObject.ModelObject is BaseClass || modelObject.ModelObject is EnumType)
        {
          // The cast throws if the owning model is not a DataAccessContextModel.
          global::EntityDeveloper.DataAccess.DataAccessContextModel model = modelObject.ModelObject is BaseClass ? (global::EntityDeveloper.DataAccess.DataAccessContextModel)((BaseClass)modelObject.ModelObject).Model : (global::EntityDeveloper.DataAccess.DataAccessContextModel)((EnumType)modelObject.ModelObject).Model;

          if (modelObject.PropertyName == "Namespace" &&
            !String.IsNullOrEmpty((string)modelObject.Value) &&
            (string)modelObject.Value != model.GetDefaultNamespace())
          {
            // The type's own Namespace wins; otherwise the model's DefaultNamespace is the
            // replacement.
            string defaultNamespace = !String.IsNullOrEmpty(((ICodeElement)modelObject.ModelObject).Namespace) ? ((ICodeElement)modelObject.ModelObject).Namespace : model.DefaultNamespace;
            list.Add(new RefactoringCodeObject((string)modelObject.ModelObject.Name, (string)modelObject.Value, defaultNamespace, RefactoringCodeKind.Namespace));
          }
        }

        if (modelObject.ModelObject is global::EntityDeveloper.Class)
        {
          var entity = (global::EntityDeveloper.Class)modelObject.ModelObject;

          if (modelObject.PropertyName == "Name" && String.IsNullOrEmpty(entity.EntitySetInternal))
          {
            // The set name from Value is rebuilt through GetValidEntitySetName; the current
            // EntitySet is the replacement under the context's Name.
            list.Add(new RefactoringCodeObject(((global::EntityDeveloper.DataAccess.DataAccessContextModel)(entity.Model)).Name, Class.GetValidEntitySetName(entity, (string)modelObject.Value), entity.EntitySet, RefactoringCodeKind.PropertyName));
          }
          else if (modelObject.PropertyName == "EntitySet")
          {
            list.Add(new RefactoringCodeObject(((global::EntityDeveloper.DataAccess.DataAccessContextModel)(entity.Model)).Name, (string)modelObject.Value, entity.EntitySet, RefactoringCodeKind.PropertyName));
          }
        }

        if (modelObject.ModelObject is global::EntityDeveloper.ContextModel)
        {
          // Any ContextModel that is not a DataAccessContextModel throws on this cast.
          var context = (global::EntityDeveloper.DataAccess.DataAccessContextModel)modelObject.ModelObject;

          if (modelObject.PropertyName == "Name")
          {
            list.Add(new RefactoringCodeObject((string)modelObject.Value, modelObject.ModelObject.Name, RefactoringCodeKind.ClassName));
            
            // With no ContextNamespace, the context name doubles as namespace and is renamed along
            // with the class.
            if (String.IsNullOrEmpty((context).ContextNamespace))
            {
              list.Add(new RefactoringCodeObject(((ModelObjectBase)context).Name, (string)modelObject.Value, ((ModelObjectBase)context).Name, RefactoringCodeKind.Namespace));
            }
          }

          if (modelObject.PropertyName == "ContextNamespace" && (string)modelObject.Value != context.DefaultNamespace)
          {
            list.Add(new RefactoringCodeObject(((ModelObjectBase)context).Name, (string)modelObject.Value, !String.IsNullOrEmpty(context.ContextNamespace) ? context.ContextNamespace : ((ModelObjectBase)context).Name, RefactoringCodeKind.Namespace));
          }

          // The classes, complex types and enum types are searched in that order; if every one has
          // its own namespace, no record is added.
          if (modelObject.PropertyName == "DefaultNamespace" && !String.IsNullOrEmpty((string)modelObject.Value) && (string)modelObject.Value != context.ContextNamespace)
          {
            ModelObjectBase mmo = null;
            mmo = context.Classes.FirstOrDefault(item => String.IsNullOrEmpty(((ICodeElement)item).Namespace));

            if (mmo == null)
              mmo = context.ComplexTypes.FirstOrDefault(item => String.IsNullOrEmpty(((ICodeElement)item).Namespace));

            if (mmo == null)
              mmo = context.EnumTypes.FirstOrDefault(item => String.IsNullOrEmpty(((ICodeElement)item).Namespace));

            if (mmo != null)
              list.Add(new RefactoringCodeObject(((ModelObjectBase)mmo).Name, (string)modelObject.Value, context.GetDefaultNamespace(), RefactoringCodeKind.Namespace));
          }
        }
      }

      // The result holds the base records followed by any appended ones; an empty input list adds
      // none here.
      return list;
    }
  }
}
