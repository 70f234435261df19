/*
 * Adds a DB2 autoincrement annotation to the migration metadata of qualifying properties.
 */
namespace Microsoft.EntityFrameworkCore.Migrations
{
	using System.Collections.Generic;
	using System.Linq;
	using Devart.Common.Entity;
	using Microsoft.EntityFrameworkCore.ChangeTracking;
	using Microsoft.EntityFrameworkCore.Infrastructure;
	using Microsoft.EntityFrameworkCore.Metadata;

	internal class DB2MigrationsAnnotationProvider : MigrationsAnnotationProvider
	{
		public DB2MigrationsAnnotationProvider(MigrationsAnnotationProviderDependencies dependencies) : base(dependencies)
		{
		}

		public override IEnumerable<IAnnotation> For(IProperty property)
		{
			IKey primaryKey = property.DeclaringEntityType.FindPrimaryKey();
			// Only the sole column of a single-column primary key qualifies, and only if it is
			// generated on add, has an integer CLR type (nullable or enum included) and no value
			// converter. A two-int composite key yields nothing.
			if (primaryKey != null && primaryKey.Properties.Count == 1 && primaryKey.Properties.First() == property
				&& property.ValueGenerated == ValueGenerated.OnAdd && ClrTypeHelpers.IsIntegerType(property.ClrType) && !ValueConverterExtensions.HasConverter(property))
				yield return new Annotation("Devart.Data.DB2:Autoincrement", true);
		}
	}
}
