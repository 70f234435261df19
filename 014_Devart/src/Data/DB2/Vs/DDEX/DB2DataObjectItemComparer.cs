/*
 * Compares DB2 data object identifier parts exactly as the base comparer does, keeping the
 * connection it was created with.
 */
using Microsoft.VisualStudio.Data;

namespace Devart.Data.DB2.Vs.DDEX
{
	internal class DB2DataObjectItemComparer : DataObjectItemComparer
	{
		public DB2DataObjectItemComparer(DataConnection connection)
		{
			m_connection = connection;
		}

    public override int Compare(string typeName, object[] identifier, int identifierPart, object value)
    {
      return base.Compare(typeName, identifier, identifierPart, value);
    }
    
    private DataConnection m_connection;
	}
}
