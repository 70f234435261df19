/*
 * A DB2 parameter whose Value setter turns a bool into 1 or 0, so a boolean can be bound to a
 * numeric type, such as the SmallInt sync_initialize parameter.
 */
using System.Data.Common;
using Devart.Data.Synchronization;

namespace Devart.Data.DB2.Synchronization
{
    internal class DB2SyncParameter : DB2Parameter
    {
        public DB2SyncParameter(string name, DB2Type type)
            :base(name, type)
        {
        }

        public override object Value
        {
            get
            {
                return base.Value;
            }
            set
            {
                if (value is bool)
                {
                    base.Value = (bool)value ? 1 : 0;
                }
                else
                    base.Value = value;
            }
        }
    }
}
