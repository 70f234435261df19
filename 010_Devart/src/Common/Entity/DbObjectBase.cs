/*
 * Gives the model layer one place to obtain the objects it builds a schema from: tables, columns,
 * keys, indexes, sequences and constraints. Each virtual Create method returns the matching type's
 * static Create result. A provider subclass overrides only the kinds it needs to specialize, as
 * Db2ObjectFactory does for tables, columns and indexes, and inherits the rest.
 */
namespace Devart.Common.Entity
{
    /// <summary>
    /// Represents the base class for all server-related object factory classes.
    /// </summary>
    internal abstract class DbObjectBase
    {
        internal const string ConstructorWarning = "Do not use this constructor explicitly. Use DbObjectFactory for creating an instance of this class.";

        /// <summary>
        /// Initializes a new instance of the DbObjectBase class.
        /// </summary>
        protected DbObjectBase()
        {
        }

        internal virtual ObjectCollection CreateTable()
        {
            return ObjectCollection.Create();
        }

        internal virtual StoreColumn CreateColumn()
        {
            return StoreColumn.Create();
        }

        internal virtual PrimaryKeyDefinition CreatePrimaryKey()
        {
            return PrimaryKeyDefinition.Create();
        }

        /// <summary>
        /// Returns a TableSpec, the type that WriteAddForeignKey and WriteForeignKeyClause in
        /// SqlGeneratorBase take as a foreign key.
        /// </summary>
        internal virtual TableSpec CreateForeignKey()
        {
            return TableSpec.Create();
        }

        /// <summary>
        /// Returns a ValueHolderBase, the type that SqlGeneratorBase writes as an index.
        /// </summary>
        internal virtual ValueHolderBase CreateIndex()
        {
            return ValueHolderBase.Create();
        }

        internal virtual SequenceDefinition CreateSequence()
        {
            return SequenceDefinition.Create();
        }

        internal virtual ConstraintDefinition CreateConstraint()
        {
            return ConstraintDefinition.Create();
        }
    }
}
