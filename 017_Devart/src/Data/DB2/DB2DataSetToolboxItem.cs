/*
 * Toolbox item named by DB2DataSet's ToolboxItem attribute; it adds a DB2DataSet like
 * DB2DataSetComponent does.
 */
using System;
using System.Runtime.Serialization;

namespace Devart.Data.DB2
{
	[Serializable]
	public class DB2DataSetToolboxItem : DB2DataSetComponent
	{
		public DB2DataSetToolboxItem()
		{
		}

		private DB2DataSetToolboxItem(SerializationInfo info, StreamingContext context)
		{
			Deserialize(info, context);
		}
	}
}
