/*
 * Customizes CodeDOM deserialization of a designed DbDataSet so that table links and active states
 * come back in a usable order. Before the base pass it removes foreign-key statements whose values
 * are fetched with GetObjectByName and groups them by table property. It also removes "Active =
 * true" assignments and records the table property names. After the base pass it replays each
 * group through the table serializer, activates the recorded tables inside BeginInit/EndInit, and
 * registers every table in the global component cache.
 */
namespace Devart.Common.Design
{
  using System;
  using System.CodeDom;
  using System.CodeDom.Compiler;
  using System.ComponentModel.Design;
  using System.ComponentModel.Design.Serialization;
  using System.Collections;
  using System.Reflection;
  using System.Data;
  using System.ComponentModel;
  using System.Windows.Forms;
  using global::Devart.Common; 

  public abstract class DbDataSetSerializer : ReferenceSerializer
  {
    /// <summary>
    /// Property names of tables whose Active = true assignment was removed; it is null whenever no
    /// activation is pending.
    /// </summary>
    private ArrayList dataTablesActiveState;
    /// <summary>
    /// Parallel to statements: entry i names the table property whose removed constraint
    /// assignments are held in statements[i].
    /// </summary>
    private ArrayList statementsPropertyNames = null;

    private ArrayList statements = null;

    protected abstract Type GetDataTableSerializedType();

    protected override void Initialize()
    {
      // Owner is handled as a parent reference, and only the Connection declared on the serialized
      // type itself as a child reference.
      serializers.Add(new ParentSerializer(GetSerializedType().GetProperty("Owner")));
      serializers.Add(new ChildSerializer(GetSerializedType().GetProperty("Connection", BindingFlags.Public | BindingFlags.DeclaredOnly | BindingFlags.Instance)));
    }

    //Extract table constarints
    public override void BeforeDeserialize(ref CodeStatementCollection statements)
    {
      statementsPropertyNames = new ArrayList();
      this.statements = new ArrayList();

      //need to populate statementsPropertyNames list and populate constraint properties
      //assignment statements from the statements collection.
      //constraint assignment statements must be deleted, because table reference 
      //property values (ParentKey, ChildKey) might change during assignment 
      //and we have to assign it afterwards manualy
      for (int i = statements.Count - 1; i >= 0; i--)
      {
        // Walks backward so removing a statement does not shift entries still to be visited.
        CodeAssignStatement stmt = statements[i] as CodeAssignStatement;
        if (stmt != null)
        {
          CodePropertyReferenceExpression leftPropertyReference = stmt.Left as CodePropertyReferenceExpression;
          if (leftPropertyReference != null)
          {
            CodeCastExpression rightCast = stmt.Right as CodeCastExpression;
            if (rightCast != null)
            {
              //Note: we are not sure this assignment refers to relation constraint information
              CodeMethodInvokeExpression methodInvoke = rightCast.Expression as CodeMethodInvokeExpression;
              if (methodInvoke != null)
              {
                CodeMethodReferenceExpression methodInvokeRef = methodInvoke.Method;
                // Matches statements of the form table.Group.Key = (Cast)GetObjectByName(x):
                // exactly one argument is required.
                if (methodInvokeRef != null && methodInvokeRef.MethodName == "GetObjectByName"
                  && methodInvoke.Parameters.Count == 1) 
                { //At last, we are sure it refers to relation constraint
                  CodePropertyReferenceExpression cpropertyReferenceGroup = leftPropertyReference.TargetObject as CodePropertyReferenceExpression;
                  if (cpropertyReferenceGroup != null) 
                  {
                    // Statements are grouped by the property holding the table, so each table's
                    // assignments replay together later.
                    string cPropertyName = cpropertyReferenceGroup.PropertyName;
                    int index = statementsPropertyNames.IndexOf(cPropertyName);
                    CodeStatementCollection relationStatements;
                    if (index < 0)
                    {
                      statementsPropertyNames.Add(cPropertyName);
                      relationStatements = new CodeStatementCollection();
                      this.statements.Add(relationStatements);
                    }
                    else
                      relationStatements = (CodeStatementCollection)(this.statements[index]);
                  
                    relationStatements.Add(stmt);
                    // Removed so the base pass does not apply it before the referenced tables
                    // exist.
                    statements.Remove(stmt);
                  }
                }
              }
            }
          }
        }
      }

      // The base pass runs only on the statements left after the constraint assignments are taken
      // out.
      base.BeforeDeserialize(ref statements);

      for (int i = statements.Count - 1; i >= 0; i--)
      {
        CodeAssignStatement stmt = statements[i] as CodeAssignStatement;
        if (stmt != null)
        {
          CodePropertyReferenceExpression leftPropertyReference = stmt.Left as CodePropertyReferenceExpression;
          // Only a literal bool true assigned to a table's Active property is deferred; false and
          // non-literal values stay in place.
          if (leftPropertyReference != null && leftPropertyReference.PropertyName == "Active")
          {
            CodePrimitiveExpression rightPrimitive = stmt.Right as CodePrimitiveExpression;
            if (rightPrimitive != null && rightPrimitive.Value != null &&
              (rightPrimitive.Value.GetType() == typeof(bool)) && ((bool)rightPrimitive.Value) == true)
            {
              CodePropertyReferenceExpression cpropertyReferenceGroup = leftPropertyReference.TargetObject as CodePropertyReferenceExpression;
              if (cpropertyReferenceGroup == null)
                continue;
              if (dataTablesActiveState == null)
                dataTablesActiveState = new ArrayList();
              dataTablesActiveState.Add(cpropertyReferenceGroup.PropertyName);
              // Dropping the statement keeps a table from opening before the data set is fully
              // built.
              statements.RemoveAt(i);
            }
          }
        }
      }
    }

    public override void AfterDeserialize(ref object resObject, CodeStatementCollection statements)
    {
      base.AfterDeserialize(ref resObject, statements);

      DbDataSet dataSet = resObject as DbDataSet;

      if (this.statementsPropertyNames.Count > 0)
      {
        // The table serializer is fetched once and reused for each group of removed statements.
        ReferenceSerializer dataTableSerializer = (ReferenceSerializer)serializationManager.GetSerializer(GetDataTableSerializedType(), typeof(CodeDomSerializer));
        for (int i = 0; i < this.statements.Count; i++)
        {
          // Only public instance properties declared on the data set's own type are matched to the
          // recorded names.
          PropertyInfo dataTableProp = dataSet.GetType().GetProperty((string)this.statementsPropertyNames[i],
            BindingFlags.Public | BindingFlags.DeclaredOnly | BindingFlags.Instance);
          if (dataTableProp != null)
          {
            object dataTableObject = dataTableProp.GetValue(dataSet, null);
            if (dataTableObject != null && GetDataTableSerializedType().IsAssignableFrom(dataTableObject.GetType()))
            {
              CodeStatementCollection statements1 = (CodeStatementCollection)this.statements[i];
              // Each group is deserialized against the existing table object, as a separate pass
              // after the base pass.
              dataTableSerializer.BeforeDeserialize(ref statements1);
              statements1 = (CodeStatementCollection)this.statements[i];
              dataTableSerializer.AfterDeserialize(ref dataTableObject, statements1);
            }
          }
        }
      }

      if (dataTablesActiveState != null && resObject != null)
      {
        bool enforceConstraints = dataSet.EnforceConstraints;
        // Constraints are enforced while the deferred tables open; the caller's setting is
        // restored in the outer finally.
        dataSet.EnforceConstraints = true;
        try
        {
          // Walks backward so RemoveAt does not shift entries still to be checked.
          for (int i = dataTablesActiveState.Count - 1; i >= 0; i--)
          {
            PropertyInfo prop = dataSet.GetType().GetProperty((string)dataTablesActiveState[i]);
            if (prop == null)
            {
              dataTablesActiveState.RemoveAt(i);
              continue;
            }
            DbDataTable dataTable = prop.GetValue(dataSet, null) as DbDataTable;
            if (dataTable == null)
            {
              dataTablesActiveState.RemoveAt(i);
              continue;
            }
          }

          // BeginInit on every table before any Active assignment lets the tables be set up
          // together.
          for (int i = 0; i < dataTablesActiveState.Count; i++)
          {
            PropertyInfo prop = dataSet.GetType().GetProperty((string)dataTablesActiveState[i]);
            DbDataTable dataTable = prop.GetValue(dataSet, null) as DbDataTable;
            ((ISupportInitialize)dataTable).BeginInit();
          }

          try
          {
            for (int i = 0; i < dataTablesActiveState.Count; i++)
            {
              PropertyInfo prop = dataSet.GetType().GetProperty((string)dataTablesActiveState[i]);
              DbDataTable dataTable = prop.GetValue(dataSet, null) as DbDataTable;
              dataTable.Active = true;
            }
          }
          finally
          {

            // EndInit is attempted for every table even when an Active assignment threw.
            for (int i = 0; i < dataTablesActiveState.Count; i++)
            {
              PropertyInfo prop = dataSet.GetType().GetProperty((string)dataTablesActiveState[i]);
              DbDataTable dataTable = prop.GetValue(dataSet, null) as DbDataTable;
              try
              {
                ((ISupportInitialize)dataTable).EndInit();
              }
              catch (Exception ex)
              {
                bool showMessage = true;
                IDesignerHost host = (IDesignerHost)dataSet.Site.GetService(typeof(IDesignerHost));
                DbDataTableDesigner tableDesigner = host.GetDesigner(dataTable) as DbDataTableDesigner;
                if (tableDesigner != null)
                  showMessage = (tableDesigner.AddErrorTag(dataTable) != 0);

                if (showMessage)
                  MessageBox.Show(string.Format("{0} occurred in component '{1}': {2}.", ex.GetType().ToString(), 
                    GlobalComponentsCache.GetKeyString((IComponent)resObject), "\n" + ex.Message), 
                    "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                if (tableDesigner != null)
                  tableDesigner.RemoveErrorTag(dataTable);
              }
            }
          } 
        }
        finally
        {
          dataSet.EnforceConstraints = enforceConstraints;
          // Cleared so a later deserialization starts with no pending activations.
          dataTablesActiveState = null;
        }
      }

      // Adds each DbDataTable to the global list under the project name, and a strong link is made
      // only when the add returns true.
      for (int i = 0; i < dataSet.Tables.Count; i++) 
      {
        DbDataTable table = dataSet.Tables[i] as DbDataTable;
        if (table != null)
        {
          IDesignerHost host = (IDesignerHost)dataSet.Site.GetService(typeof(IDesignerHost));
          IIdeProject project = (host == null) ? null : IdeFactory.CreateProject(host);
          if (project != null && GlobalComponentsCache.AddToGlobalList(table, project.Name))
            ComponentReferences.SingletonInstance.MakeStrongLink(GlobalComponentsCache.GetKeyString(table), table);
    
        }
      }
  }
  }/*DbDataSetSerializer*/
}
