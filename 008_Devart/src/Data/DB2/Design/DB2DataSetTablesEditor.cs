/*
 * Empty subclass that exposes the shared dataset tables editor under a DB2 type name.
 */
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using Devart.Common.Design;
using Devart.Data.DB2;

namespace Devart.Data.DB2.Design
{
	public class DB2DataSetTablesEditor : global::Devart.Common.Design.DbDataSetTablesEditor
	{
	}
}
