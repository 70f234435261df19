/*
 * Holds two small read-write data types. TypeMapping implements ColumnInfo by storing a primitive
 * type kind and an int database-specific type. PropertyAssignment implements AssignmentClause by
 * pairing a property expression with the value expression assigned to it.
 */
using System.Data.Metadata.Edm;

namespace Devart.Common.Entity
{
	internal class TypeMapping : ColumnInfo
	{
		/// <summary>
		/// Both values are stored exactly as given; nothing checks that the int matches the kind.
		/// </summary>
		public TypeMapping(PrimitiveTypeKind kind, int databaseSpecificType)
		{
			PrimitiveTypeKind = kind;
			DatabaseSpecificType = databaseSpecificType;
		}

		#region ColumnInfo Members

		public PrimitiveTypeKind PrimitiveTypeKind
        {
            get { return primitiveTypeKind; }
            set { primitiveTypeKind = value; }
        }

		public int DatabaseSpecificType
        {
            get { return databaseSpecificType; }
            set { databaseSpecificType = value; }
        }

		private PrimitiveTypeKind primitiveTypeKind;
		private int databaseSpecificType;

		#endregion
	}

	class PropertyAssignment : AssignmentClause
	{
		/// <summary>
		/// Neither expression is checked for null.
		/// </summary>
		public PropertyAssignment(EntityExpression property, EntityExpression value)
		{
			Property = property;
			Value = value;
		}

		public EntityExpression Property
		{
			get { return property; }
			set { property = value; }
		}

		public EntityExpression Value
		{
			get { return value; }
			set { this.value = value; }
		}

		EntityExpression property;
		EntityExpression value;

	}
}
