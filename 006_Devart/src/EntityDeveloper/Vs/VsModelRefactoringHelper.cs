/*
 * Renames classes, enums, their properties and members, and enclosing namespaces in C# and VB
 * project items through the EnvDTE code model's RenameSymbol. Refactoring groups the requests so
 * each class or enum rename carries the child renames naming its new name as parent, then tries
 * project items in turn, escaping names with a CodeDom provider picked by extension, and stops at
 * the first item where the group's main rename succeeds. The Find methods search the code model
 * recursively through namespace and type members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EnvDTE;
using EnvDTE80;
using EntityDeveloper;
using System.CodeDom.Compiler;

namespace Devart.EntityDeveloper.Vs
{
	internal static class VsModelRefactoringHelper
	{
		/// <summary>
		/// Children are renamed only if their parent's rename succeeded and are looked up after it,
		/// so a namespace child is found through the parent's new name.
		/// </summary>
		public static void Refactoring(List<ProjectItem> projectItems, List<RefactoringCodeObject> refactoringObjects)
		{
			Dictionary<RefactoringCodeObject, List<RefactoringCodeObject>> dictionary = GetChildParentsDictionary(refactoringObjects);
			if (projectItems.Count > 0)
			{
				foreach (var keyValue in dictionary)
				{
					foreach (var projectItem in projectItems)
					{
						// EndsWith compares case-sensitively, so an item ending in '.CS' is
						// skipped like any other extension.
						if (projectItem.Name.EndsWith(".cs") || projectItem.Name.EndsWith(".vb"))
						{
							CodeDomProvider codeDomProvider;
							if (projectItem.Name.EndsWith(".cs"))
								codeDomProvider = CodeDomProvider.CreateProvider("C#");
							else
								codeDomProvider = CodeDomProvider.CreateProvider("VB");
							// Stays false when the element is not in this item or the rename
							// threw, so the next item is tried.
							bool res = false;
							switch (keyValue.Key.Kind)
							{
								case RefactoringCodeKind.ClassName:
									var classObject = FindClass(projectItem, ModelUtils.GetEscapedString(keyValue.Key.Name, codeDomProvider));
									res = RenameElement(classObject, ModelUtils.GetEscapedString(keyValue.Key.NewName, codeDomProvider));
									if (res)
									{
										foreach (var childObject in keyValue.Value)
										{
											// Enum-member children of a class group match neither
											// test and are left unchanged.
											if (childObject.Kind == RefactoringCodeKind.PropertyName)
											{
												// A property missing from the class gives null,
												// which RenameElement turns into false; that result
												// is not checked.
												RenameElement(GetElement(classObject.Children, EnvDTE.vsCMElement.vsCMElementProperty, childObject.Name) as CodeElement2, ModelUtils.GetEscapedString(childObject.NewName, codeDomProvider));
											}
											if (childObject.Kind == RefactoringCodeKind.Namespace)
											{
												RenameElement(FindNamespace(projectItem, ModelUtils.GetEscapedString(keyValue.Key.NewName, codeDomProvider)), ModelUtils.GetEscapedString(childObject.NewName, codeDomProvider));
											}
										}
									}
									break;
								case RefactoringCodeKind.EnumName:
									var enumObject = FindEnum(projectItem, ModelUtils.GetEscapedString(keyValue.Key.Name, codeDomProvider));
									res = RenameElement(enumObject, ModelUtils.GetEscapedString(keyValue.Key.NewName, codeDomProvider));
									if (res)
									{
										foreach (var childObject in keyValue.Value)
										{
											// A namespace child is found by the enum's new name;
											// every other child is treated as a member.
											if (childObject.Kind == RefactoringCodeKind.Namespace)
												RenameElement(FindNamespace(projectItem, ModelUtils.GetEscapedString(keyValue.Key.NewName, codeDomProvider)), ModelUtils.GetEscapedString(childObject.NewName, codeDomProvider));
											else
												RenameElement(GetElement(enumObject.Children, EnvDTE.vsCMElement.vsCMElementVariable, childObject.Name) as CodeElement2, ModelUtils.GetEscapedString(childObject.NewName, codeDomProvider));
										}
									}
									break;
								case RefactoringCodeKind.PropertyName:
									res = RenameElement(FindClassProperty(projectItem, ModelUtils.GetEscapedString(keyValue.Key.ParentName, codeDomProvider), ModelUtils.GetEscapedString(keyValue.Key.Name, codeDomProvider)), ModelUtils.GetEscapedString(keyValue.Key.NewName, codeDomProvider));
									break;
								case RefactoringCodeKind.EnumMemberName:
									res = RenameElement(FindEnumMember(projectItem, ModelUtils.GetEscapedString(keyValue.Key.ParentName, codeDomProvider), ModelUtils.GetEscapedString(keyValue.Key.Name, codeDomProvider)), ModelUtils.GetEscapedString(keyValue.Key.NewName, codeDomProvider));
									break;
								// ParentName is a type name here: the namespace found is the one
								// holding a class or enum of that name, and Name is not used.
								case RefactoringCodeKind.Namespace:
									res = RenameElement(FindNamespace(projectItem, ModelUtils.GetEscapedString(keyValue.Key.ParentName, codeDomProvider)), ModelUtils.GetEscapedString(keyValue.Key.NewName, codeDomProvider));
									break;
							}
							// Once the main rename succeeds in one item, no further items are
							// tried for this group.
							if (res)
								break;
						}
					}
				}
			}
		}

		/// <summary>
		/// A null element and any exception from RenameSymbol both give false, so callers can't
		/// tell a missing element from a failed rename.
		/// </summary>
		public static bool RenameElement(CodeElement2 element, string newName)
		{
			try
			{
				if (element != null)
				{
					element.RenameSymbol(newName);
					return true;
				}
				else return false;
			}
			catch
			{
				return false;
			}
		}

		#region private

		private static Dictionary<RefactoringCodeObject, List<RefactoringCodeObject>> GetChildParentsDictionary(List<RefactoringCodeObject> refactoringObjects)
		{
			Dictionary<RefactoringCodeObject, List<RefactoringCodeObject>> dictionary = new Dictionary<RefactoringCodeObject, List<RefactoringCodeObject>>();
			// Class and enum renames become keys first, so children find them whatever the input
			// order.
			foreach (var parentObject in refactoringObjects.Where(x => x.Kind == RefactoringCodeKind.ClassName || x.Kind == RefactoringCodeKind.EnumName))
			{
				dictionary.Add(parentObject, new List<RefactoringCodeObject>());
			}
			foreach (var childObject in refactoringObjects.Where(x => x.Kind == RefactoringCodeKind.PropertyName || x.Kind == RefactoringCodeKind.EnumMemberName || x.Kind == RefactoringCodeKind.Namespace))
			{
				// Example: a class renamed from Order to Invoice groups a property whose
				// ParentName is Invoice; a property whose ParentName matches no new name becomes
				// its own key. The Kind test keeps such keys, added in this same loop, from acting
				// as parents.
				RefactoringCodeObject parentObject = dictionary.Keys.FirstOrDefault(o => (o.Kind == RefactoringCodeKind.ClassName || o.Kind == RefactoringCodeKind.EnumName) && o.NewName == childObject.ParentName);
				if (parentObject != null)
				{
					dictionary[parentObject].Add(childObject);
				}
				else
				{
					dictionary.Add(childObject, new List<RefactoringCodeObject>());
				}
			}
			return dictionary;
		}


		public static CodeElement2 FindClass(ProjectItem projectItem, string name)
		{
			if (projectItem.FileCodeModel != null)
			{
				return GetTypeElement(projectItem.FileCodeModel.CodeElements, vsCMElement.vsCMElementClass, name) as CodeElement2;
			}
			return null;
		}
		public static CodeElement2 FindEnum(ProjectItem projectItem, string name)
		{
			if (projectItem.FileCodeModel != null)
			{
				return GetTypeElement(projectItem.FileCodeModel.CodeElements, vsCMElement.vsCMElementEnum, name) as CodeElement2;
			}
			return null;
		}
		/// <summary>
		/// Returns the namespace whose members, at any depth, include a class or enum named
		/// parentName, not a namespace with that name.
		/// </summary>
		public static CodeElement2 FindNamespace(ProjectItem projectItem, string parentName)
		{
			if (projectItem.FileCodeModel != null)
			{
				return GetNamespaceMembers(projectItem.FileCodeModel.CodeElements, parentName) as CodeElement2;
			}
			return null;
		}
		public static CodeElement2 FindClassProperty(ProjectItem projectItem, string className, string name)
		{
			CodeElement2 element =
				FindClass(projectItem, className);
			if (element != null)
			{
				return GetElement(element.Children, EnvDTE.vsCMElement.vsCMElementProperty, name) as CodeElement2;
			}
			return null;
		}
		/// <summary>
		/// Enum members are looked up with the variable element kind.
		/// </summary>
		public static CodeElement2 FindEnumMember(ProjectItem projectItem, string enumName, string name)
		{
			CodeElement2 element =
				FindEnum(projectItem, enumName);
			if (element != null)
			{	
				return GetElement(element.Children, EnvDTE.vsCMElement.vsCMElementVariable, name) as CodeElement2;
			}
			return null;
		}
		public static CodeElement2 FindClassMethod(ProjectItem projectItem, string className, string name)
		{
			CodeElement2 element =
				FindClass(projectItem, className);
			if (element != null)
			{
				return GetElement(element.Children, vsCMElement.vsCMElementFunction, name) as CodeElement2;
			}
			return null;
		}

		#region helpers
		/// <summary>
		/// Depth-first: an element of the wanted kind is returned if its name matches and otherwise
		/// not searched further; any other element is searched through its members. Example:
		/// looking for property P in class C also finds P inside a class nested in C.
		/// </summary>
		private static CodeElement GetElement(CodeElements codeElements, vsCMElement elementKind, string name)
		{
			if (codeElements != null)
			{
				foreach (var element in codeElements)
				{
					var elementObject = (CodeElement)element;

					if (((CodeElement)element).Kind == elementKind)
					{
						if (((CodeElement)element).Name == name)
							return elementObject;
						continue;
					}
					CodeElement newElement = GetElement(GetMembers(elementObject), elementKind, name);
					if (newElement != null)
						return newElement;
				}
			}
			return null;
		}

		/// <summary>
		/// Import statements are skipped, and a type of the wanted kind with another name is not
		/// searched, so a search for class Inner misses it when it is nested in class Outer.
		/// </summary>
		private static CodeElement GetTypeElement(CodeElements codeElements, vsCMElement elementKind, string name)
		{
			if (codeElements != null)
			{
				foreach (var element in codeElements)
				{
					var elementObject = (CodeElement)element;
					if (elementObject.Kind == vsCMElement.vsCMElementImportStmt)
						continue;
					if (elementObject.Kind == elementKind)
					{
						if (elementObject.Name == name)
							return elementObject;
						continue;
					}
					CodeElement newElement = GetTypeElement(GetMembers(elementObject), elementKind, name);
					if (newElement != null)
						return newElement;
				}
			}
			return null;
		}

		/// <summary>
		/// A namespace is returned whole once its subtree holds the type: for namespace A {
		/// namespace B { class C } }, a search for C returns A, because GetElementByBody descends
		/// into B.
		/// </summary>
		private static CodeElement GetNamespaceMembers(CodeElements codeElements, String name)
		{
			if (codeElements != null)
			{
				foreach (var element in codeElements)
				{
					var elementObject = (CodeElement)element;
					if (((CodeElement)element).Kind == vsCMElement.vsCMElementImportStmt)
						continue;
					if (((CodeElement)element).Kind == vsCMElement.vsCMElementNamespace)
					{
						if (GetElementByBody(GetMembers(elementObject), name) != null)
							return elementObject;
						continue;
					}
					CodeElement newElement = GetNamespaceMembers(GetMembers(elementObject), name);
					if (newElement != null)
						return newElement;
				}
			}
			return null;
		}

		/// <summary>
		/// Classes and enums are matched by name but not searched inside, so types nested in them
		/// are not found.
		/// </summary>
		private static CodeElement GetElementByBody(CodeElements codeElements, string name)
		{
			if (codeElements != null)
			{
				foreach (var element in codeElements)
				{
					var elementObject = (CodeElement)element;
					if (elementObject.Kind == vsCMElement.vsCMElementImportStmt)
						continue;
					if (((CodeElement)element).Kind == vsCMElement.vsCMElementClass || ((CodeElement)element).Kind == vsCMElement.vsCMElementEnum)
					{
						if (((CodeElement)element).Name == name)
							return elementObject;
						continue;
					}
						
					CodeElement newElement = GetElementByBody(GetMembers(elementObject), name);
					if (newElement != null)
						return newElement;
				}
			}
			return null;
		}


		/// <summary>
		/// Only namespaces and code types have members; any other element gives null, which the
		/// search helpers check for, ending the recursion there.
		/// </summary>
		private static CodeElements GetMembers(CodeElement element)
		{
			CodeElements members = null;
			if (element is CodeNamespace)
			{
				members = ((CodeNamespace)element).Members;
			}
			else if (element is CodeType)
			{
				members = ((CodeType)element).Members;
			}
			return members;
		}
		#endregion

		#endregion
	}
}
