/*
 * Points the shared dataset serializer at DB2DataSet, and its tables at DB2DataTable.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using Devart.Common.Design;
using Devart.Data.DB2;
using System.CodeDom;

namespace Devart.Data.DB2.Design
{
  public class DB2DataSetSerializer : global::Devart.Common.Design.DbDataSetSerializer
  {
    protected override Type GetSerializedType()
		{
			return typeof(DB2DataSet);
		}
    protected override Type GetDataTableSerializedType()
    {
      return typeof(DB2DataTable);
    }
  }
}
