using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations.Operations;

namespace Devart.Common.Entity.Migrations
{
	internal static class MigrationOperationExtensions
	{
		/// <summary>
		/// Parses the type name of the operation and returns the matching enum value
		/// </summary>
		/// <param name="operation">The operation object</param>
		public static OperationKind GetOperationKind(this MigrationOperation operation)
		{
			// Requires an OperationKind member spelled exactly like the runtime type name; a
			// subclass with any other name makes Enum.Parse throw.
			return (OperationKind)Enum.Parse(typeof(OperationKind), operation.GetType().Name);
		}

		/// <summary>
		/// Checks if there are annotations or not
		/// </summary>
		/// <param name="operation">The operation object</param>
		/// <returns>True if operation object contains annotations</returns>
		public static bool HasAnnotations(this MigrationOperation operation)
		{
			// A null result is treated like an empty set, so this returns false instead of
			// throwing.
			IEnumerable<Annotation> annotations = operation.GetAnnotations();
			return annotations != null && annotations.Any<Annotation>();
		}

		/// <summary>
		/// Returns true if it has annotation for a given extended properly
		/// </summary>
		/// <param name="operation">The operation object</param>
		/// <param name="propName">The name of the extended properly</param>
		/// <returns>True if operation object contains an annotation for the given extended property</returns>
		public static bool HasAnnotation(this MigrationOperation operation, string propName)
		{
			// True only if the annotation exists, even when its stored value is null.
			return operation.FindAnnotation(propName) != null;
		}

		/// <summary>
		/// The prefixed name wins when the prefix is non-empty and that annotation exists;
		/// otherwise the plain name is read, then the default. Example: prefix "X:" and name "Y"
		/// look up "X:Y" first, then "Y".
		/// </summary>
		public static bool GetBoolAnnotationWithPrefix(this MigrationOperation operation, string prefix, string propName, bool def)
		{
			if (!string.IsNullOrEmpty(prefix))
			{
				string prefixedName = prefix + propName;
				if (operation.HasAnnotation(prefixedName))
				{
					// The cast throws when the stored value is not a bool, including a null value.
					return (bool)operation.GetAnnotationValue(prefixedName);
				}
			}
			// A null or empty prefix skips straight to the unprefixed lookup.
			return operation.GetBoolAnnotation(propName, def);
		}

		/// <summary>
		/// Returns the bool value of the requested extended property. If it doesn't exist, returns the default value
		/// </summary>
		/// <param name="operation">The operation object</param>
		/// <param name="propName">The name of the extended properly</param>
		/// <param name="def">The default value</param>
		/// <returns> the bool value of the requested extended property. If it doesn't exist, returns the default value</returns>
		public static bool GetBoolAnnotation(this MigrationOperation operation, string propName, bool def)
		{
			if (!operation.HasAnnotation(propName))
			{
				return def;
			}
			// A present annotation holding null or a non-bool value makes this unboxing cast
			// throw; the default is used only when the annotation is absent.
			return (bool)operation.GetAnnotationValue(propName);
		}

		/// <summary>
		/// Returns the nullable bool value of the requested extended property. If it doesn't exist,
		/// returns the default value
		/// </summary>
		/// <param name="operation">The operation object</param>
		/// <param name="propName">The name of the extended properly</param>
		/// <param name="def">The default value</param>
		/// <returns> the bool value of the requested extended property. If it doesn't exists, returns the default value</returns>
		public static bool? GetNullableBoolAnnotation(this MigrationOperation operation, string propName, bool? def)
		{
			if (!operation.HasAnnotation(propName))
			{
				return def;
			}
			// A stored null comes back as null rather than as the default.
			return (bool?)operation.GetAnnotationValue(propName);
		}

		/// <summary>
		/// Same lookup order as the bool variant: the prefixed name first, then the plain name,
		/// then the default.
		/// </summary>
		public static string GetStringAnnotationWithPrefix(this MigrationOperation operation, string prefix, string propName, string def)
		{
			if (!string.IsNullOrEmpty(prefix))
			{
				string prefixedName = prefix + propName;
				if (operation.HasAnnotation(prefixedName))
				{
					return (string)operation.GetAnnotationValue(prefixedName);
				}
			}
			return operation.GetStringAnnotation(propName, def);
		}

		/// <summary>
		/// Returns the string value of the requested extended property. If it doesn't exist,
		/// returns the default value
		/// </summary>
		/// <param name="operation">The operation object</param>
		/// <param name="propName">The name of the extended properly</param>
		/// <param name="def">The default value. May be null.</param>
		/// <returns> the literal string of the requested extended property. If it doesn't exists, returns the default value</returns>
		public static string GetStringAnnotation(this MigrationOperation operation, string propName, string def)
		{
			if (!operation.HasAnnotation(propName))
			{
				return def;
			}
			// A present annotation holding a non-string value throws InvalidCastException.
			return (string)operation.GetAnnotationValue(propName);
		}

		/// <summary>
		/// Returns the string list value of the requested extended property. If it doesn't exist,
		/// returns the default value
		/// </summary>
		/// <param name="operation">The operation object</param>
		/// <param name="propName">The name of the extended properly</param>
		/// <param name="def">The default value. May be null.</param>
		/// <returns>the string list of the requested extended property. If it doesn't exists, returns the default value</returns>
		public static IEnumerable<string> GetStringListAnnotation(this MigrationOperation operation, string propName, IEnumerable<string> def)
		{
			if (!operation.HasAnnotation(propName))
			{
				return def;
			}
			// The stored value must already implement IEnumerable<string>; the same instance is
			// returned, not a copy.
			return (IEnumerable<string>)operation.GetAnnotationValue(propName);
		}

		/// <summary>
		/// Returns the int value of the requested extended property. If it doesn't exist,
		/// returns the default value
		/// </summary>
		/// <param name="operation">The operation object</param>
		/// <param name="propName">The name of the extended properly</param>
		/// <param name="def">The default value</param>
		/// <returns> the int value of the requested extended property. If it doesn't exists, returns the default value</returns>
		public static int GetIntAnnotation(this MigrationOperation operation, string propName, int def)
		{
			if (!operation.HasAnnotation(propName))
			{
				return def;
			}
			// Only a boxed int unboxes here; a stored long or short throws even when its value
			// would fit.
			return (int)operation.GetAnnotationValue(propName);
		}

		/// <summary>
		/// Gets the value of an annotation on an operation.
		/// </summary>
		/// <param name="operation">The operation object</param>
		/// <param name="annotationName">The name of the annotation</param>
		/// <returns> The value of the requested annotation.</returns>
		public static object GetAnnotationValue(this MigrationOperation operation, string annotationName)
		{
			// Goes through the operation's indexer, so a missing name yields whatever that indexer
			// returns for absent keys.
			return operation[annotationName];
		}
	}
}
