/*
 * Binds the shared adapter serializer to DB2DataAdapter, and sets DB2Command as the parent
 * component type for a command property editor.
 */
using System;
using System.Windows.Forms;
using Devart.Data.DB2;
using Devart.Common.Design;

namespace Devart.Data.DB2.Design
{
	public class DB2DataAdapterSerializer : global::Devart.Common.Design.DbDataAdapterSerializer
	{

		protected override Type GetSerializedType()
		{
			return typeof(DB2DataAdapter);
		}

	}

  public class DB2DataAdapterDB2CommandEditor : ParentTypeEditor
  {
    public DB2DataAdapterDB2CommandEditor()
      : base()
    {
      parentComponentType = typeof(DB2Command);
    }
  }
}
