/*
 * Adjusts designer code generation for data table components so that they load in a workable
 * order. On save, BeforeSerialize lets the base emit the statements, appends table mapping
 * assignments and may drop the Constraints AddRange. It then moves the Active assignment to the
 * very end, or creates one when the live component is active but none was emitted. On load,
 * Deserialize pulls the Active assignment out and deserializes the rest through the base. It then
 * sets Active by reflection inside BeginInit/EndInit and reports an EndInit failure in a message
 * box unless the table's designer has exception display turned off.
 */
using System.CodeDom;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Reflection;
using Devart.Common;
using System.ComponentModel;
using System.Windows.Forms;

namespace Devart.Common.Design
{
  public abstract class DbDataTableSerializer : ReferenceSerializer
  {
    protected override void BeforeSerialize(IDesignerSerializationManager manager, object value, CodeStatementCollection statements)
    {
      base.BeforeSerialize(manager, value, statements);

      // Table mapping statements are appended before the Active handling below, so the Active
      // assignment still ends up last.
      AddTableMappingStatements(manager, value, statements);

      // Scans every statement; if several assign Active, the last one found wins.
      CodeStatement activeStatement = null;
      for (int i = 0; i < statements.Count; i++)
      {
        CodeAssignStatement assign = statements[i] as CodeAssignStatement;
        if (assign != null)
        {
          CodePropertyReferenceExpression propertyReference = assign.Left as CodePropertyReferenceExpression;
          if (propertyReference != null)
          {
            string propertyName = propertyReference.PropertyName;
            if (propertyName == "Active")
              activeStatement = assign;
          }
        }
      }
      // Removing the assignment here and adding it back below moves it to the end, so Active is
      // assigned after every other generated property assignment.
      if (activeStatement != null)
        statements.Remove(activeStatement);

      // When no Active assignment was emitted but the component is currently open, one is built so
      // the open state survives the save and reload.
      if (activeStatement == null && value != null)
      {
        // Reflection lets this handle any component type with a boolean Active property.
        PropertyInfo prop = value.GetType().GetProperty("Active");
        if (prop != null && ((bool)prop.GetValue(value, null)))
        {
          activeStatement = new CodeAssignStatement(
            new CodePropertyReferenceExpression(CRCodeDomSerializer.GetComponentVariable(statements, value), "Active"),
            new CodePrimitiveExpression(true));
        }
      }
      if (activeStatement != null)
        statements.Add(activeStatement);
    }

    public override object Deserialize(IDesignerSerializationManager manager, object codeObject)
    {
      // set Active by code instead of code generation
      CodeStatementCollection statements = (CodeStatementCollection)codeObject;
      // Holds the value of the last boolean Active assignment seen; an Active = false statement is
      // removed as well and simply leaves this false.
      bool wasActive = false;
      for (int i = 0; i < statements.Count; i++)
      {
        CodeAssignStatement assign = statements[i] as CodeAssignStatement;
        if (assign != null)
        {
          CodePropertyReferenceExpression propertyReference = assign.Left as CodePropertyReferenceExpression;
          if (propertyReference != null)
          {
            string propertyName = propertyReference.PropertyName;
            if (propertyName == "Active")
            {
              CodePrimitiveExpression primitive = assign.Right as CodePrimitiveExpression;
              if (primitive != null && (primitive.Value is bool))
              {
                wasActive = (bool)primitive.Value;
                statements.Remove(assign);
              }
            }
          }
        }
      }

      // The base replays the statements without the Active assignment, so the component is not
      // opened during statement replay.
      object obj2 = base.Deserialize(manager, codeObject);
      
      // set Active by code instead of code generation
      if (wasActive)
      {
        PropertyInfo propInfo = obj2.GetType().GetProperty("Active");
        // Active is set between BeginInit and EndInit, and exceptions from EndInit are caught and
        // reported instead of aborting the load; the cast requires the component to implement
        // ISupportInitialize.
        if (propInfo != null)
        {
          ((System.ComponentModel.ISupportInitialize)obj2).BeginInit();
          propInfo.SetValue(obj2, true, null);          
          try
          {
            ((System.ComponentModel.ISupportInitialize)obj2).EndInit();
          }
          catch (System.Exception e)
          {
            // Failures are shown by default; a DbDataTableDesigner for the component suppresses
            // them when its exception mode is NoShow.
            bool showExceptions = true;
            IDesignerHost designerHost = (IDesignerHost)manager.GetService(typeof(IDesignerHost));            

            DbDataTableDesigner designer = designerHost.GetDesigner((IComponent)obj2) as DbDataTableDesigner;
            if (designer != null)
              showExceptions = (designer.GetExceptionMode((DbDataTable)obj2) != ExceptionMode.NoShow);

            if (showExceptions)
              MessageBox.Show(string.Format("{0} occurred in component '{1}': {2}.", e.GetType().ToString(), GlobalComponentsCache.GetKeyString((IComponent)obj2), "\n" + e.Message),
                "Warning", 
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning);

            // The designer's exception mode is reset after each failure, whether or not it was
            // shown.
            if (designer != null)
              designer.ResetExceptionMode((DbDataTable)obj2);
          }
        }
      }
      // The component is returned even when EndInit failed.
      return obj2;
    }


    // remove constraint assignment, if not added all columns of constraint
    protected void AddTableMappingStatements(IDesignerSerializationManager manager, object value, CodeStatementCollection statements)
    {
      // value is expected to be a DbDataTable; both the mapping step and the constraint step read
      // it.
      DbDataTable dataTable = value as DbDataTable;

      if (statements.Count > 0)
      {
        // The first statement is taken as the one that assigns the component's variable, and its
        // left side is reused as the target, giving for example variable.TableMapping.SourceTable
        // = "...".
        CodeAssignStatement mainAssignStmt = (statements.Count > 0)
          ? statements[0] as CodeAssignStatement
          : null;

        if (mainAssignStmt != null)
        {
          // Empty mapping names are not written.
          if (dataTable.TableMapping.DataSetTable != string.Empty)
            statements.Add(new CodeAssignStatement(
              new CodePropertyReferenceExpression(
                new CodePropertyReferenceExpression(mainAssignStmt.Left, "TableMapping"),
                "DataSetTable"),
              new CodePrimitiveExpression(dataTable.TableMapping.DataSetTable)));

          if (dataTable.TableMapping.SourceTable != string.Empty)
            statements.Add(new CodeAssignStatement(
              new CodePropertyReferenceExpression(
                new CodePropertyReferenceExpression(mainAssignStmt.Left, "TableMapping"),
                "SourceTable"),
              new CodePrimitiveExpression(dataTable.TableMapping.SourceTable)));

          if (dataTable.TableMapping.ColumnMappings.Count > 0)
          {
            // The base serializes the whole mapping as an object creation, and its third
            // constructor argument (index 2) becomes the array passed to ColumnMappings.AddRange,
            // so this depends on the base placing the column mappings at that position.
            CodeObjectCreateExpression columnMappingsCollectionCreateExpression =
              (base.SerializeToExpression(manager, dataTable.TableMapping) as CodeObjectCreateExpression);
            if (columnMappingsCollectionCreateExpression != null)
            {
              statements.Add(new CodeExpressionStatement(new CodeMethodInvokeExpression(
                new CodePropertyReferenceExpression(
                new CodePropertyReferenceExpression(mainAssignStmt.Left, "TableMapping"),
                "ColumnMappings"),
                "AddRange",
                new CodeExpression[] { columnMappingsCollectionCreateExpression.Parameters[2] })));
            }
          }
        }
      }

      // Finds an AddRange call on a property named Constraints; if there are several, the last one
      // is kept.
      CodeExpressionStatement constraintsStmt = null;
      for (int i = 0; i < statements.Count; i++)
      {
        CodeExpressionStatement exprStmt = statements[i] as CodeExpressionStatement;
        if (exprStmt != null)
        {
          CodeMethodInvokeExpression mInvoke = exprStmt.Expression as CodeMethodInvokeExpression;
          if (mInvoke != null && mInvoke.Method.MethodName == "AddRange")
          {
            CodePropertyReferenceExpression targetObject = mInvoke.Method.TargetObject as CodePropertyReferenceExpression;
            if (targetObject != null && targetObject.PropertyName == "Constraints")
              constraintsStmt = exprStmt;
          }
        }
      }

      if (constraintsStmt != null)
      {
        DataColumnCollection columns = dataTable.Columns;
        bool notAllKeyColumnsAdded = false;
        // Only unique constraints are checked, and the scan stops at the first column that fails.
        foreach (Constraint constraint in dataTable.Constraints)
        {
          if (constraint is UniqueConstraint)
          {
            foreach (DataColumn dataColumn in ((UniqueConstraint)constraint).Columns)
            {
              DataColumn foundColumn = columns[dataColumn.ColumnName];
              // A column present in the table but without a Site counts as not added. For example,
              // a unique constraint on Id and Code, where Code exists in Columns with a null Site,
              // sets the flag, and the whole Constraints.AddRange statement is dropped, removing
              // every constraint it held rather than just that one.
              if (foundColumn != null && foundColumn.Site == null)
              {
                notAllKeyColumnsAdded = true;
                break;
              }
            }
            if (notAllKeyColumnsAdded)
              break;
          }
        }

        if (notAllKeyColumnsAdded)
          statements.Remove(constraintsStmt);
      }
    }
  }
}
