/*
 * Toolbox item that adds a DB2DataSet to a design surface. It supplies the provider name, the
 * display texts and the concrete data set that the DataSetComponentBase base class needs.
 */
using System;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Security.Permissions;
using System.Runtime.Serialization;
using Devart.Common;

namespace Devart.Data.DB2 {
	[Serializable]
	[ToolboxItemFilter("Devart.Data.DB2.DB2DataSet", ToolboxItemFilterType.Allow)]
	[ToolboxItem(typeof(DB2DataSetComponent))]
	public class DB2DataSetComponent : DataSetComponentBase {
		public DB2DataSetComponent() : base(typeof(DB2DataSet)) {}
		/// <summary>
		/// Serialization constructor; state is restored by Deserialize rather than by a base
		/// constructor.
		/// </summary>
		private DB2DataSetComponent(SerializationInfo info, StreamingContext context) { Deserialize(info, context); }
		
		/// <summary>
		/// The serializableType argument is unused; the base receives the plain DataSet type, while
		/// the display name and bitmap are set here.
		/// </summary>
		public DB2DataSetComponent(Type serializableType, Bitmap bitmap) : base(typeof(System.Data.DataSet)) {
			DisplayName = "DB2DataSet";
			Bitmap = bitmap;
		}

		protected override string ProviderName() { return "DB2"; }

		protected override string ProductName() { return "dotConnect for DB2"; }

		protected override string RegistryKey() { return @"Software\Devart\dotConnect\DB2"; }

		/// <summary>
		/// The base calls this when the component needs the actual data set instance.
		/// </summary>
		protected override System.Data.DataSet CreateDataSet() {
			return new DB2DataSet();
		}
	}
}
