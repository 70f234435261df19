/*
 * Distinguishes five kinds of code name: class, enum, property, enum member and namespace.
 */
namespace Devart.EntityDeveloper.Vs
{
	internal enum RefactoringCodeKind
	{
		ClassName,
		EnumName,
		PropertyName,
		EnumMemberName,
		Namespace
	}
}
