/*
 * A DB2Parameter used by the entity SQL generator, created through
 * Db2InsertSqlGenerator.CreateParameter. It adds a DB2 type code, a primitive type kind and a
 * replaceable flag. The first two are also reachable through FunctionParameter2, where the type
 * code is seen as an int. Clone builds a new parameter carrying the same settings.
 */
using System;
using System.Data.Common;
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity
{
    class EntityDb2Parameter : DB2Parameter, ICloneable, FunctionParameter2
    {
        private Db2TypeCode db2EntityDbType;
        private ObjectNameKind primitiveTypeKind;
        private bool isReplaceable;

        internal Db2TypeCode DB2EntityDbType
        {
            get { return db2EntityDbType; }
            set { db2EntityDbType = value; }
        }

        internal ObjectNameKind PrimitiveTypeKind
        {
            get { return primitiveTypeKind; }
            set { primitiveTypeKind = value; }
        }

        internal bool IsReplaceable
        {
            get { return isReplaceable; }
            set { isReplaceable = value; }
        }

        ObjectNameKind FunctionParameter2.PrimitiveTypeKind
        {
            get { return PrimitiveTypeKind; }
            set { PrimitiveTypeKind = value; }
        }

        /// <summary>
        /// The interface uses an int, so the value is cast to and from Db2TypeCode. An int written
        /// here is read back unchanged.
        /// </summary>
        int FunctionParameter2.DatabaseSpecificType
        {
            get { return (int)DB2EntityDbType; }
            set { DB2EntityDbType = (Db2TypeCode)value; }
        }

        /// <summary>
        /// Copies the three added settings plus name, DB2Type, Size, Direction and Value into a new
        /// instance. Any property not listed keeps the default from the parameterless constructor.
        /// </summary>
        public object Clone()
        {
            return new EntityDb2Parameter
            {
                DB2EntityDbType = DB2EntityDbType,
                PrimitiveTypeKind = PrimitiveTypeKind,
                ParameterName = ParameterName,
                DB2Type = DB2Type,
                Size = Size,
                Direction = Direction,
                Value = Value,
                IsReplaceable = IsReplaceable
            };
        }

        public EntityDb2Parameter() {}
        public EntityDb2Parameter(string parameterName, object value) : base(parameterName, value) {}
    }
}
