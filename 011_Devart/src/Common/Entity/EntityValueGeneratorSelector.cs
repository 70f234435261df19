/*
 * Selects value generators for properties, adding provider rules for a few CLR types on top of the
 * relational defaults.
 */
using System;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.ValueGeneration;
using Microsoft.EntityFrameworkCore.ValueGeneration.Internal;

namespace Devart.Common.Entity
{
    internal class EntityValueGeneratorSelector : RelationalValueGeneratorSelector
    {
        public EntityValueGeneratorSelector(ValueGeneratorSelectorDependencies dependencies) : base(dependencies)
        {
        }

        /// <summary>
        /// Adds nothing to the base selection; the type-specific choice happens in Create.
        /// </summary>
        public override ValueGenerator Select(IProperty property, IEntityType typeBase)
        {
            return base.Select(property, typeBase);
        }

        public override ValueGenerator Create(IProperty property, IEntityType entityType)
        {
            ArgumentValidator.ThrowIfNull(property, "property");
            ArgumentValidator.ThrowIfNull(entityType, "typeBase");

            // Nullable wrappers are removed first, so Guid? is handled the same as Guid. Guid,
            // string and byte[] properties get generators built here, and every other type falls
            // through to the base factory.
            Type clrType = ClrTypeHelpers.GetNonNullableType(property.ClrType);

            if (clrType == typeof(Guid))
                return new TemporaryGuidValueGenerator();

            if (clrType == typeof(string))
                return new StringValueGenerator(true);

            if (clrType == typeof(byte[]))
                return new BinaryValueGenerator(true);

            return base.Create(property, entityType);
        }
    }
}
