/*
 * Design-time support for DB2Script: a modal editor for ScriptText, the editor form it opens, a
 * serializer that writes the script's Connection as a child, and the component designer. The modal
 * editor hands the edited component to a new DB2ScriptEditorForm and reads ScriptText back from
 * the form's component. The designer opens the same form and answers ConnectionHelperService
 * requests with a DB2ConnectionHelper over itself.
 */
using System;
using Devart.Common;
using Devart.Common.Design;
using System.ComponentModel;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.CodeDom;
using System.Reflection;

namespace Devart.Data.DB2.Design
{
  public class DB2ScriptTextEditor : ModalEditor
  {
    protected override System.Windows.Forms.Form CreateForm(object instance)
    {
      DB2ScriptEditorForm frm = new DB2ScriptEditorForm();
      frm.Component = (System.ComponentModel.IComponent)instance;
      return frm;
    }

    protected override object GetValue()
    {
      // The value comes from the form's Component, cast to DB2Script; a different component type
      // throws.
      return ((DB2Script)(((DB2ScriptEditorForm)(form)).Component)).ScriptText;
    }
  }

  #region  DB2ScriptEditorForm

  internal class DB2ScriptEditorForm : DbScriptEditorBase
  {
        
    public DB2ScriptEditorForm()
      : base() 
		{
      // The form starts with a fresh DB2Script before any caller assigns Component.
      Script = new DB2Script();
      Text = "DB2Script Editor";
		}

    #region virtuals

    protected override DbScript CreateScript()
    {
      return new DB2Script();
    }

    protected override ConnectionHelperService GetConnectionHelperService()
    {
      // The form's helper has no service provider, unlike the one the designer returns.
      return new DB2ConnectionHelper((IServiceProvider)null);
    }

    #endregion
  }
  #endregion DB2ScriptEditorForm

  #region  DB2ScriptSerializer

  public class DB2ScriptSerializer : ReferenceSerializer
  {
    protected override Type GetSerializedType()
    {
      return typeof(DB2Script);
    }

    protected override void Initialize()
    {
      serializers.Add(new ChildSerializer(GetSerializedType().GetProperty("Connection")));
    }
  }
  #endregion  DB2ScriptSerializer

  public class DB2ScriptDesigner : DbScriptDesigner
  {
    protected override Form CreateForm()
    {
      return new DB2ScriptEditorForm();
    }

    protected override object GetService(Type serviceType)
    {
      if (serviceType == typeof(ConnectionHelperService)) {
        // A new helper over this designer is created for every request.
        return new DB2ConnectionHelper((IServiceProvider)this);
      } else {
        return base.GetService(serviceType);
      }
    }
  }
}
