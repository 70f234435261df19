/*
 * Extends the DB2 parameter for entity commands with an entity DB type, a primitive type kind and
 * a replaceable flag. The explicit ColumnInfo members expose the kind, and the entity DB type as
 * an int, to generic code such as TypedDataReaderBase. Clone builds a new instance and copies
 * across only the properties it lists.
 */
using System;
using Devart.Common;
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity
{
	internal class Db2Parameter : DB2Parameter, ICloneable, ColumnInfo
	{
        private DB2EntityDbType entityDbType;
        private PrimitiveTypeKind primitiveTypeKind;
        private bool isReplaceable;

		public Db2Parameter()
		{
		}

        public Db2Parameter(string name, object value) : base(name, value)
        {
        }

        internal DB2EntityDbType DB2EntityDbType
        {
            get { return entityDbType; }
            set { entityDbType = value; }
        }

        internal PrimitiveTypeKind PrimitiveTypeKind
        {
            get { return primitiveTypeKind; }
            set { primitiveTypeKind = value; }
        }

        /// <summary>
        /// The DB2 type of the parameter (the core parameter keeps it behind GetDB2Type/SetDB2Type).
        /// </summary>
        internal DB2Type DB2Type
        {
            get { return GetDB2Type(); }
            set { SetDB2Type(value); }
        }

        internal bool IsReplaceable
        {
            get { return isReplaceable; }
            set { isReplaceable = value; }
        }

        #region ColumnInfo Members

        PrimitiveTypeKind ColumnInfo.PrimitiveTypeKind
        {
            get
            {
                return PrimitiveTypeKind;
            }
            set
            {
                PrimitiveTypeKind = value;
            }
        }

        int ColumnInfo.DatabaseSpecificType
        {
            get
            {
                // The enum and int are converted by plain casts both ways, so an int with no named
                // DB2EntityDbType member is still stored as is.
                return (int)DB2EntityDbType;
            }
            set
            {
                DB2EntityDbType = (DB2EntityDbType)value;
            }
        }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            // Properties not listed here keep the new instance's defaults. Value is assigned
            // directly, so a reference-type value is shared between the original and the clone.
            return new Db2Parameter() { DB2EntityDbType = this.DB2EntityDbType, PrimitiveTypeKind = this.PrimitiveTypeKind,
                ParameterName = this.ParameterName, DB2Type = this.DB2Type, Size = this.Size, Direction = this.Direction, Value = this.Value, IsReplaceable = this.IsReplaceable };
        }

        #endregion
    }
}
