/*
 * Provides modal editors for the text and parameters of the four SqlDataSource commands. EditValue
 * first maps the edited property's display name to a statement type stored in a field. Every
 * accessor below switches on that field, so it must be set before the form is built or read.
 * CreateForm wraps the chosen statement's text, type and parameters in a provider command on a
 * fresh connection and hands it to a command editor form. The two subclasses open that form on the
 * parameters tab or the text tab, and their GetValue copies parameters, type and text back to the
 * data source.
 */
#region Using Directives

using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.Common;
using System.Globalization;

using Devart.Common;
using System.CodeDom;
using System.Drawing.Design;

#endregion

namespace Devart.Common.Design
{
  internal abstract class DbSqlDataSourceStatementEditor : ModalEditor
  {
    /// <summary>
    /// Format text for the NotSupportedException thrown when statementType holds a value outside
    /// the four handled cases.
    /// </summary>
    private const string UnSopportedStatementType = "Statement type {0} not supported.";

    #region Fields

    /// <summary>
    /// Set by EditValue and read by every accessor below.
    /// </summary>
    private StatementType statementType;
    /// <summary>
    /// Set by CreateForm and used by the subclasses' GetValue.
    /// </summary>
    protected SqlDataSource dataSource;

    #endregion

    protected override Form CreateForm(object instance)
    {
      this.dataSource = (SqlDataSource)instance;

      DbSqlDataSourceDesignerBase designer = DbSqlDataSourceDesignerBase.GetDesigner(this.dataSource);

      DbConnection connection = designer.CreateConnection();
      connection.ConnectionString = this.dataSource.ConnectionString;

      DbCommand command = designer.CreateCommand();
      // The command is built from the current statement's text, parameters and type, each chosen
      // through statementType.
      command.CommandText = ErrorCode();
      command.Connection = connection;
      designer.CopyToDbParameters(this.GetParameters(), command.Parameters);
      command.CommandType = DbSqlDataSourceDesignerBase.ToCommandType(this.ExceptionFilter());
      // Giving the command the data source's site lets it reach the same design-time services.
      command.Site = this.dataSource.Site;

      CommandEditorForm editorForm = designer.CreateCommandEditorForm();
      editorForm.InitializeForWebEnvironment();
      editorForm.Component = command;

      return editorForm;
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      if (context == null)
        throw new ArgumentNullException("context");

      // Both the parameters property and the query property of a statement select it; for example,
      // "UpdateQuery" and "UpdateParameters" both edit the update command. Any other display name
      // throws.
      switch (context.PropertyDescriptor.DisplayName)
      {
        case "SelectParameters":
        case "SelectQuery":
          this.statementType = StatementType.Select;
          break;

        case "InsertParameters":
        case "InsertQuery":
          this.statementType = StatementType.Insert;
          break;

        case "UpdateParameters":
        case "UpdateQuery":
          this.statementType = StatementType.Update;
          break;

        case "DeleteParameters":
        case "DeleteQuery":
          this.statementType = StatementType.Delete;
          break;

        default:
          throw new InvalidOperationException("Invalid property name.");
      }

      return base.EditValue(context, provider, value);
    }

    /// <summary>
    /// Returns the current text of the selected statement.
    /// </summary>
    protected string ErrorCode()
    {
      switch (this.statementType)
      {
        case StatementType.Select:
          return dataSource.SelectCommand;
        case StatementType.Insert:
          return dataSource.InsertCommand;
        case StatementType.Update:
          return dataSource.UpdateCommand;
        case StatementType.Delete:
          return dataSource.DeleteCommand;
        default:
          throw new NotSupportedException(String.Format(CultureInfo.InvariantCulture, UnSopportedStatementType, this.statementType));
      }
    }

    /// <summary>
    /// Only the select statement triggers a schema refresh; the others just store the text.
    /// </summary>
    protected void SetCommandText(string value)
    {
      switch (this.statementType)
      {
        case StatementType.Select:
          dataSource.SelectCommand = value;
          DbSqlDataSourceDesignerBase.GetDesigner(dataSource).RefreshSchema(true);
          break;
        case StatementType.Insert:
          dataSource.InsertCommand = value;
          break;
        case StatementType.Update:
          dataSource.UpdateCommand = value;
          break;
        case StatementType.Delete:
          dataSource.DeleteCommand = value;
          break;
        default: throw new NotSupportedException(String.Format(CultureInfo.InvariantCulture, UnSopportedStatementType, this.statementType));
      }
    }

    /// <summary>
    /// Returns the SqlDataSource command type of the selected statement.
    /// </summary>
    protected SqlDataSourceCommandType ExceptionFilter()
    {
      switch (this.statementType)
      {
        case StatementType.Select:
          return dataSource.SelectCommandType;
        case StatementType.Insert:
          return dataSource.InsertCommandType;
        case StatementType.Update:
          return dataSource.UpdateCommandType;
        case StatementType.Delete:
          return dataSource.DeleteCommandType;
        default:
          throw new NotSupportedException(String.Format(CultureInfo.InvariantCulture, UnSopportedStatementType, this.statementType));
      }
    }

    protected void SetCommandType(SqlDataSourceCommandType value)
    {
      switch (this.statementType)
      {
        case StatementType.Select:
          dataSource.SelectCommandType = value;
          break;
        case StatementType.Insert:
          dataSource.InsertCommandType = value;
          break;
        case StatementType.Update:
          dataSource.UpdateCommandType = value;
          break;
        case StatementType.Delete:
          dataSource.DeleteCommandType = value;
          break;
        default:
          throw new NotSupportedException(String.Format(CultureInfo.InvariantCulture, UnSopportedStatementType, this.statementType));
      }
    }

    /// <summary>
    /// Returns the data source's own parameter collection for the selected statement, which
    /// GetValue writes into.
    /// </summary>
    protected ParameterCollection GetParameters()
    {
      switch (this.statementType)
      {
        case StatementType.Select:
          return dataSource.SelectParameters;
        case StatementType.Update:
          return dataSource.UpdateParameters;
        case StatementType.Insert:
          return dataSource.InsertParameters;
        case StatementType.Delete:
          return dataSource.DeleteParameters;
        default:
          throw new NotSupportedException(String.Format(CultureInfo.InvariantCulture, UnSopportedStatementType, this.statementType));
      }
    }
  }

  /// <summary>
  /// Opens the command editor on its parameters tab.
  /// </summary>
  internal class DbSqlDataSourceCommandParametersEditor : DbSqlDataSourceStatementEditor
  {
    protected override Form CreateForm(object instance)
    {
      CommandEditorForm form = (CommandEditorForm)base.CreateForm(instance);
      form.SelectParametersTab();
      return form;
    }

    protected override object GetValue()
    {
      DbSqlDataSourceDesignerBase designer = DbSqlDataSourceDesignerBase.GetDesigner(this.dataSource);
      IDbCommand command = (IDbCommand)((CommandEditorForm)form).Component;
      // Parameters and type are written before the text because setting the select text refreshes
      // the schema, which then sees the new parameters and type.
      designer.CopyFromDbParameters(command.Parameters, this.GetParameters());
      this.SetCommandType(DbSqlDataSourceDesignerBase.ToSqlDataSourceCommandType(command.CommandType));
      this.SetCommandText(command.CommandText);
      // Returns the data source's parameter collection as the new property value.
      return this.GetParameters();
    }
  }

  /// <summary>
  /// Opens on the text tab and, besides writing values back, raises a component change event.
  /// </summary>
  internal class DbSqlDataSourceCommandTextEditor : DbSqlDataSourceStatementEditor
  {
    protected override Form CreateForm(object instance)
    {
      CommandEditorForm form = (CommandEditorForm)base.CreateForm(instance);
      form.SelectTextTab();
      return form;
    }

    protected override object GetValue()
    {
      DbSqlDataSourceDesignerBase designer = DbSqlDataSourceDesignerBase.GetDesigner(this.dataSource);
      IDbCommand command = (IDbCommand)((CommandEditorForm)form).Component;
      designer.CopyFromDbParameters(command.Parameters, this.GetParameters());
      this.SetCommandType(DbSqlDataSourceDesignerBase.ToSqlDataSourceCommandType(command.CommandType));
      this.SetCommandText(command.CommandText);

      // Null member and values report a change to the component as a whole; the step is skipped
      // when no change service is available.
      IComponentChangeService changeService = (IComponentChangeService)dataSource.Site.GetService(typeof(IComponentChangeService));
      if (changeService != null)
        changeService.OnComponentChanged(dataSource, null, null, null);

      // Returns the text just stored, read back through the selected statement.
      return this.ErrorCode();
    }
  }
}
