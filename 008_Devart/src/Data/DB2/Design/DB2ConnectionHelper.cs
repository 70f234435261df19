/*
 * DB2 pieces the shared designers ask for: the connection helper (new connections and the connection
 * editor form), the command editor form with its DB2 text and parameters frames, the command and
 * command builder designers and serializers, the separators of field lists and the connection
 * options the loader's table cache compares.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;
using Devart.Common;
using Devart.Common.Design;

namespace Devart.Data.DB2.Design
{
  public class DB2ConnectionHelper : ConnectionHelperService
  {
    public DB2ConnectionHelper(IServiceProvider serviceProvider)
      : base(serviceProvider)
    {
    }

    public DB2ConnectionHelper(IServiceProvider serviceProvider, IIdeProject project)
      : base(serviceProvider, project)
    {
    }

    public override DbConnection CreateConnection()
    {
      return new DB2Connection();
    }

    public override ConnectionEditorForm CreateConnectionEditorForm(object serviceProvider)
    {
      DB2ConnectionEditorForm form = new DB2ConnectionEditorForm(serviceProvider ?? this.serviceProvider);
      form.IdeProject = project;
      return form;
    }

    public override string ConnectionBaseName
    {
      get { return "db2Connection"; }
    }

    public override string ProviderInvariantName
    {
      get { return "Devart.Data.DB2"; }
    }
  }

  /// <summary>
  /// The helper under the name the command designer asks for.
  /// </summary>
  public class DB2ConnectionHelperService : DB2ConnectionHelper
  {
    public DB2ConnectionHelperService(IServiceProvider serviceProvider)
      : base(serviceProvider)
    {
    }
  }

  internal class DB2CommandEditorForm : CommandEditorForm
  {
    public DB2CommandEditorForm()
    {
      Text = "DB2Command Editor";
    }

    protected override CommandTextFrame CreateCommandTextFrame()
    {
      return new DB2CommandTextFrame();
    }

    protected override ParametersFrame CreateParametersFrame()
    {
      return new DB2ParametersFrame();
    }

    protected override IDbDataAdapter CreateDataAdapter(IDbCommand command)
    {
      return new DB2DataAdapter((DB2Command)command);
    }

    protected override void DeriveParameters(IDbCommand command)
    {
      DB2CommandBuilder.DeriveParameters((DB2Command)command);
    }
  }

  /// <summary>
  /// Serializes a DB2Command with its Connection as a child reference.
  /// </summary>
  public class DB2CommandSerializer : ReferenceSerializer
  {
    protected override Type GetSerializedType()
    {
      return typeof(DB2Command);
    }

    protected override void Initialize()
    {
      serializers.Add(new ChildSerializer(GetSerializedType().GetProperty("Connection", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly)));
    }
  }

  /// <summary>
  /// The command builder on the design surface: its verb shows the commands it generates for its
  /// adapter's select command.
  /// </summary>
  public class DB2CommandBuilderDesigner : CRComponentDesigner
  {
    protected override void CreateVerbs(DesignerVerbCollection verbs)
    {
      verbs.Add(new DesignerVerb("Preview Commands...", new EventHandler(OnPreviewCommands)));
    }

    private void OnPreviewCommands(object sender, EventArgs e)
    {
      DB2CommandBuilder builder = (DB2CommandBuilder)Component;
      try {
        if (builder.DataAdapter == null || builder.DataAdapter.SelectCommand == null)
          throw new InvalidOperationException("DataAdapter property has not been initialized.");
        DbConnection connection = builder.DataAdapter.SelectCommand.Connection;
        if (connection != null && connection.State != ConnectionState.Open)
          connection.Open();
        string text = "INSERT: " + builder.GetInsertCommand(true).CommandText + Environment.NewLine +
          "UPDATE: " + builder.GetUpdateCommand(true).CommandText + Environment.NewLine +
          "DELETE: " + builder.GetDeleteCommand(true).CommandText;
        MessageBox.Show(text, Component.Site != null ? Component.Site.Name : "DB2CommandBuilder", MessageBoxButtons.OK, MessageBoxIcon.Information);
      }
      catch (Exception ex) {
        MessageBox.Show(ex.Message, "Devart", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }
  }

  /// <summary>
  /// Field lists of the DB2 components (UpdatingFields, RefreshingFields) are split on these.
  /// </summary>
  public class DB2CommandBuilderUpdatingFieldsEditor
  {
    public static readonly char[] MapNameSeparators = new char[] { ';', ',' };
  }

  /// <summary>
  /// The options of a connection string, compared key by key, so a cache can tell whether the
  /// string points at another server or user.
  /// </summary>
  internal class DB2ConnectionOptions
  {
    private readonly DbConnectionStringBuilder builder;

    public DB2ConnectionOptions(string connectionString)
    {
      builder = new DbConnectionStringBuilder();
      builder.ConnectionString = connectionString ?? string.Empty;
    }

    public override bool Equals(object obj)
    {
      DB2ConnectionOptions other = obj as DB2ConnectionOptions;
      return other != null && builder.EquivalentTo(other.builder);
    }

    public override int GetHashCode()
    {
      return builder.Count;
    }
  }
}
