/*
 * Provides a design-time form for editing a DbScript component through a working copy. The
 * constructor builds the toolbar, replaces the designer-created editor with a SQL editor, and
 * creates the working copy through CreateScript. When Component is assigned, the original's text
 * and connection go into the working copy, the editor is swapped for a RichTextBox, and the editor
 * is filled with the original text. Typed text reaches the working copy on Leave or before
 * execution, and AcceptChanges copies the working copy back onto the original. Toolbar buttons
 * execute the script, or load and save the editor text in the system default encoding.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Text;

namespace Devart.Common.Design
{
  internal abstract class DbScriptEditorBase : ComponentEditorForm
  {
    private ToolBar toolBar;
    private OpenFileDialog openFileDialog;
    private SaveFileDialog saveFileDialog;
    private ToolBarButton openMenuItem;
    private ToolBarButton saveMenuItem;
    private ToolBarButton executeMenuItem;
    /// <summary>
    /// Replaced both in the constructor and when a component is assigned, so callers must not keep
    /// a reference to an earlier instance.
    /// </summary>
    protected Control ScriptEditor;
    private ImageList imageList;
    /// <summary>
    /// Working copy from CreateScript, and every edit and execution goes here; the base
    /// CreateScript returns null, so a derived class has to supply a real script before Component
    /// is assigned.
    /// </summary>
    protected DbScript Script;
    /// <summary>
    /// The component being edited; it changes only in AcceptChanges.
    /// </summary>
    private DbScript original;
    private object target;

    private IContainer components = null;

    protected abstract ConnectionHelperService GetConnectionHelperService();

    public DbScriptEditorBase()
    {
      this.InitializeComponent();

      // InitializeComponent already created and added an editor with both handlers attached, so
      // that editor is removed and disposed before the new one is added. Only one editor then
      // stays in Controls.
      Controls.Remove(ScriptEditor);
      ScriptEditor.Dispose();
      ScriptEditor = DesignUtils.CreateSqlEditor();
      Controls.Add(ScriptEditor);
      ScriptEditor.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
          | AnchorStyles.Left)
          | AnchorStyles.Right));

      ScriptEditor.Font = new Font("Courier New", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
      ScriptEditor.Location = new Point(0, 25);
      ScriptEditor.Name = "edSql";
      ScriptEditor.Size = new Size(504, 240);
      ScriptEditor.TabIndex = 1;
      ScriptEditor.Text = "";
      ScriptEditor.Leave += new EventHandler(edSql_Leave);
      ScriptEditor.TextChanged += new EventHandler(edSql_TextChanged);

      Script = CreateScript();
    }

    /// <summary>
    /// Swaps the current editor for a plain RichTextBox and carries over anchor, font, layout,
    /// name, tab order and both handlers. The new editor is then moved down one pixel and made one
    /// pixel shorter so its bottom edge stays put: (0,25) 504x240 becomes top 26, height 239.
    /// </summary>
    private void AdjustSqlEditorVerticalBounds()
    {
      Controls.Remove(ScriptEditor);
      Control newEditor = NewCommandEditor();
      newEditor.Anchor = ScriptEditor.Anchor;
      // Cloned because the old control is disposed a few lines later.
      newEditor.Font = (Font)ScriptEditor.Font.Clone();
      newEditor.Location = ScriptEditor.Location;
      newEditor.Name = ScriptEditor.Name;
      newEditor.Size = ScriptEditor.Size;
      newEditor.TabIndex = ScriptEditor.TabIndex;
      newEditor.Leave += new EventHandler(edSql_Leave);
      newEditor.TextChanged += new EventHandler(edSql_TextChanged);
      ScriptEditor.Dispose();
      ScriptEditor = newEditor;
      newEditor.Top = newEditor.Top + 1;
      newEditor.Height = newEditor.Height - 1;
      Controls.Add(ScriptEditor);
    }

    private Control NewCommandEditor()
    {
      RichTextBox editor = new RichTextBox();
      editor.WordWrap = false;
      return editor;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
          components.Dispose();
      }
      base.Dispose(disposing);
    }

    protected virtual DbScript CreateScript()
    {
      return null;
    }

    /// <summary>
    /// Copies only the text and connection; derived scripts with more state must override this.
    /// </summary>
    protected virtual void CopyScript(DbScript from, DbScript to)
    {
      to.ScriptText = from.ScriptText;
      to.Connection = from.Connection;
    }

    protected override void Init()
    {
      base.Init();

      // Execute is enabled only when the edited script has a connection; with no component
      // assigned yet, the button keeps its previous state.
      if (original != null)
        executeMenuItem.Enabled = original.Connection != null;
    }

    protected override bool AcceptChanges()
    {
      // The working copy is written onto the original before the base accept, so OK commits the
      // edited text and connection.
      this.CopyScript(Script, original);
      return base.AcceptChanges();
    }

    public override IComponent Component
    {
      set
      {
        base.Component = value;

        // Assigning the same instance again skips the copy, so unsaved edits in the working copy
        // are kept.
        if (!object.ReferenceEquals(original, value))
        {
          original = (DbScript)value;
          target = value.Site;

          CopyScript(original, Script);
          // The editor is swapped before its text is set, so the new control receives the script
          // text.
          AdjustSqlEditorVerticalBounds();

          this.ScriptEditor.Text = original.ScriptText;
        }
      }
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DbScriptEditorBase));
      this.toolBar = new ToolBar();
      this.executeMenuItem = new ToolBarButton();
      this.openMenuItem = new ToolBarButton();
      this.saveMenuItem = new ToolBarButton();
      this.imageList = new ImageList(this.components);
      this.openFileDialog = new OpenFileDialog();
      this.saveFileDialog = new SaveFileDialog();
      this.ScriptEditor = DesignUtils.CreateSqlEditor();
      this.SuspendLayout();
      btCancel.Visible = true;
      btOK.Visible = true;
      //
      // toolBar
      //
      this.toolBar.Appearance = ToolBarAppearance.Flat;
      this.toolBar.Buttons.AddRange(new ToolBarButton[] {
            this.executeMenuItem,
            this.openMenuItem,
            this.saveMenuItem});
      this.toolBar.Divider = false;
      this.toolBar.DropDownArrows = true;
      this.toolBar.ImageList = this.imageList;
      this.toolBar.Name = "toolBar";
      this.toolBar.ShowToolTips = true;
      this.toolBar.Size = new Size(504, 23);
      this.toolBar.TabIndex = 0;
      this.toolBar.ButtonClick += new ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
      //
      // executeMenuItem
      //
      this.executeMenuItem.ImageIndex = 0;
      this.executeMenuItem.ToolTipText = "Execute script";
      //
      // openMenuItem
      //
      this.openMenuItem.ImageIndex = 1;
      this.openMenuItem.ToolTipText = "Load SQL script from file";
      //
      // saveMenuItem
      //
      this.saveMenuItem.ImageIndex = 2;
      this.saveMenuItem.ToolTipText = "Save SQL script to file";
      //
      // imageList
      //
      this.imageList.ColorDepth = ColorDepth.Depth24Bit;
      this.imageList.ImageSize = new Size(16, 16);
      this.imageList.ImageStream = ((ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
      this.imageList.TransparentColor = Color.Magenta;
      //
      // openFileDialog
      //
      this.openFileDialog.Filter = "SQL scripts|*.sql|All files|*.*";
      //
      // saveFileDialog
      //
      this.saveFileDialog.FileName = "Script1";
      this.saveFileDialog.Filter = "SQL scripts|*.sql|All files|*.*";
      //
      // edSql
      //
      this.ScriptEditor.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
          | AnchorStyles.Left)
          | AnchorStyles.Right));

      this.ScriptEditor.Font = new Font("Courier New", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
      this.ScriptEditor.Location = new Point(0, 25);
      this.ScriptEditor.Name = "edSql";
      this.ScriptEditor.Size = new Size(504, 240);
      this.ScriptEditor.TabIndex = 1;
      this.ScriptEditor.Text = "";
      this.ScriptEditor.Leave += new EventHandler(this.edSql_Leave);
      this.ScriptEditor.TextChanged += new EventHandler(edSql_TextChanged);
      //
      // DbScriptEditorForm
      //
      this.AcceptButton = null;
      this.AutoScaleBaseSize = new Size(5, 14);
      this.ClientSize = new Size(504, 305);
      this.MinimumSize = new Size(512, 339);
      this.Controls.AddRange(new Control[] {
            btCancel,
            btOK,
            this.ScriptEditor,
            this.toolBar});
      this.Name = "DbScriptEditorForm";
      this.Text = "DbScript Editor";
      this.ResumeLayout(false);

    }

    /// <summary>
    /// Keeps the working copy in step with the editor when focus moves away, for example to the OK
    /// button before AcceptChanges runs.
    /// </summary>
    private void edSql_Leave(object sender, EventArgs e)
    {
      Script.ScriptText = ScriptEditor.Text;
    }

    private void toolBar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
    {
      // Only execute and open are tested by identity; any other button click runs the save branch.
      if (e.Button == executeMenuItem)
      {
        Cursor.Current = SqlCursors.WaitCursor;
        try
        {
          try
          {
            // An empty editor is rejected before the connection is touched; the exception lands in
            // the catch below and is shown as an error box.
            if ((ScriptEditor.Text == null) || (ScriptEditor.Text == ""))
              throw new InvalidOperationException("ScriptText property has not been initialized.");
            Script.ScriptText = ScriptEditor.Text;
            // A closed connection is opened here and closed again afterwards, as the Execute verb does.
            bool wasOpen = Script.Connection.State == System.Data.ConnectionState.Open;
            if (!wasOpen)
              Script.Connection.Open();
            try
            {
              Script.Execute();
            }
            finally
            {
              if (!wasOpen)
                Script.Connection.Close();
            }
            MessageBox.Show("Script execution complete.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
          }
          catch (Exception ex)
          {
            // Any failure is reported here instead of propagating, including a missing connection
            // or an error from Execute.
            MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
          }
        }
        finally
        {
          // Restores the cursor even when a message box was shown for an error.
          Cursor.Current = Cursors.Default;
        }
      }
      else
        if (e.Button == openMenuItem)
      {
        if (openFileDialog.ShowDialog() == DialogResult.OK)
        {
          Stream str = openFileDialog.OpenFile();
          // The whole file is read into one buffer and then decoded with the system default
          // encoding.
          Byte[] buf = new Byte[str.Length];
          str.Read(buf, 0, (int)str.Length);
          str.Close();

          Decoder decoder = Encoding.Default.GetDecoder();
          // Sized to the byte count; charCount says how many characters the decoder actually
          // produced.
          Char[] chars = new Char[buf.Length];
          int charCount = decoder.GetChars(buf, 0, buf.Length, chars, 0);
          StringBuilder str2 = new StringBuilder(buf.Length);
          str2.Append(chars, 0, charCount);

          // Raises TextChanged, which marks the form modified; the working copy is updated only on
          // Leave or execute.
          ScriptEditor.Text = str2.ToString();
        }
      }
      else
      {
        if (saveFileDialog.ShowDialog() == DialogResult.OK)
        {
          // Saves the editor's current text, not Script.ScriptText, so unexecuted edits are
          // written too.
          String str = ScriptEditor.Text;
          Char[] chars = new Char[str.Length];
          str.CopyTo(0, chars, 0, str.Length);
          Encoder encoder = Encoding.Default.GetEncoder();
          // The buffer is sized to the number of bytes the text encodes to.
          Byte[] buf = new Byte[encoder.GetByteCount(chars, 0, chars.Length, true)];
          // Flush is true, so no encoder state is left pending at the end of the text.
          encoder.GetBytes(chars, 0, chars.Length, buf, 0, true);

          Stream stream = saveFileDialog.OpenFile();
          stream.Write(buf, 0, buf.Length);
          stream.Close();
        }
      }
    }

    private void edSql_TextChanged(object sender, System.EventArgs e)
    {
      // Any change in the editor marks the form modified, including text loaded from a file.
      Modified = true;
    }
  }

}
