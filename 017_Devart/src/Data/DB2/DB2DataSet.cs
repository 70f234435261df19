/*
 * DataSet component for DB2. Its connection is held by the base DbDataSet and exposed here as a
 * DB2Connection, and CreateDataTable makes DB2DataTable instances. The DataTables and
 * DataRelations properties expose the base Tables and Relations collections.
 */
using System.Data;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;

using Devart.Common;

namespace Devart.Data.DB2
{
	[Designer("Devart.Data.DB2.Design.DB2DataSetDesigner, Devart.Data.DB2.Design")]
	[LocalizedDescription("DbDataSet_Description")]
	[ToolboxItem(typeof(DB2DataSetToolboxItem))]
	[DesignerSerializer("Devart.Data.DB2.Design.DB2DataSetSerializer, Devart.Data.DB2.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
	[DesignTimeVisible(true)]
	public class DB2DataSet : DbDataSet
	{
		private bool _connectionsSpecified = false;

		#region Constructors
		public DB2DataSet()
		{
		}

		public DB2DataSet(SerializationInfo info, StreamingContext context, bool ignoreSchema)
			: base(info, context, ignoreSchema)
		{
		}

		public override DbDataTable CreateDataTable()
		{
			return new DB2DataTable();
		}

		#endregion

		#region Connection specified property

		/// <summary>
		/// Connections are written out when the flag is set or a DB2Connection is assigned.
		/// </summary>
		private bool ShouldSerializeConnections()
		{
			return _connectionsSpecified || (DB2Connection != null);
		}
		#endregion

		#region Properties
		[Editor("Devart.Data.DB2.Design.DB2ConnectionEditor, Devart.Data.DB2.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
		public DB2Connection DB2Connection
		{
			// The cast throws if the base holds a connection that is not a DB2Connection.
			get { return (DB2Connection)base.GetConnection(); }
			set { base.SetConnection(value); }
		}

		public DataTableCollection DataTables
		{
			get { return Tables; }
		}
		public DataRelationCollection DataRelations
		{
			get { return Relations; }
		}

		#endregion
	}
}
