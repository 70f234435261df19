/*
 * Design-time serialization and property editors for DB2DataTable. The serializer writes Owner as
 * a parent reference, and the four commands plus Connection as children. The other editors set
 * DB2Command as the parent type, edit the table mapping, and supply the checked lists for
 * updating, key and refreshing fields. Each field list is split with the
 * DB2CommandBuilderUpdatingFieldsEditor separators.
 */
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.CodeDom;
using System.Reflection;
using Devart.Common;
using Devart.Common.Design;
using Devart.Data.DB2;

namespace Devart.Data.DB2.Design
{
  public class DB2DataTableSerializer : global::Devart.Common.Design.DbDataTableSerializer
  {
    protected override Type GetSerializedType()
    {
      return typeof(DB2DataTable);
    }

    protected override void Initialize() {
      // Properties are looked up by name, so a renamed property would give the serializer a null
      // PropertyInfo.
      serializers.Add(new ParentSerializer(GetSerializedType().GetProperty("Owner")));

      serializers.Add(new ChildSerializer(GetSerializedType().GetProperty("SelectCommand")));
      serializers.Add(new ChildSerializer(GetSerializedType().GetProperty("UpdateCommand")));
      serializers.Add(new ChildSerializer(GetSerializedType().GetProperty("InsertCommand")));
      serializers.Add(new ChildSerializer(GetSerializedType().GetProperty("DeleteCommand")));
      serializers.Add(new ChildSerializer(GetSerializedType().GetProperty("Connection")));
    }
  }

  public class DB2DataTableDB2CommandEditor : ParentTypeEditor
  {
    public DB2DataTableDB2CommandEditor() : base()
    {
      parentComponentType = typeof(DB2Command);
    }
  }

  public class DB2DataTableMapppingEditor : ModalEditor
  {
    protected override System.Windows.Forms.Form CreateForm(object instance)
    {
      // The designer host comes from the editor's provider; the edited instance must be a
      // DbDataTable or the cast throws.
      global::Devart.Common.Design.TableMappingEditorForm frm = new global::Devart.Common.Design.TableMappingEditorForm(
        (IDesignerHost)provider.GetService(typeof(IDesignerHost)), (global::Devart.Common.DbDataTable)(instance),
        this );
      return frm;
    }

    protected override object GetValue()
    {
      // The returned value is the TableMapping of the table held by the form.
      return ((global::Devart.Common.Design.TableMappingEditorForm)(form)).GetDataTable().TableMapping;
    }
  }

  public class DB2DataTableUpdatingFieldsEditor : DbDataTableFieldsEditor
  {
    protected override string[] GetCheckedItems(object instance) {
      return Utils.SplitItems(((DB2DataTable)instance).UpdatingFields, DB2CommandBuilderUpdatingFieldsEditor.MapNameSeparators);
    }
  }

  public class DB2DataTableUpdatingKeyFieldsEditor : DbDataTableFieldsEditor
  {
    protected override string[] GetCheckedItems(object instance) {
      return Utils.SplitItems(((DB2DataTable)instance).UpdatingKeyFields, DB2CommandBuilderUpdatingFieldsEditor.MapNameSeparators);
    }
  }

  public class DB2DataTableMappingCollectionEditor : DataTableMappingCollectionEditor
  {
  }

  public class DB2DataTableReturningFieldsEditor : DbDataTableRefreshFieldsEditor
  {
    protected override string[] GetUserCheckedItems(object instance) {
      // The checked items are read from RefreshingFields.
      return Utils.SplitItems(((DB2DataTable)instance).RefreshingFields, DB2CommandBuilderUpdatingFieldsEditor.MapNameSeparators);
    }
  }
}
