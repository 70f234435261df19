/*
 * Gives a DB2Connection component its design-time tools: a designer, a connect dialog, list
 * editors for server and database properties, a serializer and a connection string editor. When
 * the designer is initialized it checks the registry license, and if a notice is due it shows one
 * on a background thread. The designer builds ConnectForm, which fills its fields from the
 * component and scans for servers on a worker thread that hands results back through Invoke.
 * ConnectForm lists the databases on the typed server and, on Connect, writes a new connection
 * string and opens the connection. The list editors get their names from DB2Utils, and the string
 * editor returns the component's connection string after its modal form closes.
 */
using System;
using System.Collections;
using System.Data;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Data.Common;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using Devart.Common;
using Devart.Common.Design;
using Microsoft.Data.ConnectionUI;
using Microsoft.VisualStudio.Data.AdoDotNet;

using Devart.Data.DB2;

namespace Devart.Data.DB2.Design
{
  /// <summary>
  /// Holds what one notice needs, so that ShowMessage can serve as an argument-free thread start.
  /// The static flag is shared by all instances, so only one notice box is open at a time.
  /// </summary>
  internal class LicenseNoticeWindow
  {
    private const string ProductName = "dotConnect for DB2";

    private static readonly object syncRoot = new object();
    /// <summary>
    /// Set under syncRoot when a notice starts and cleared after its box closes. While it is set, a
    /// further ShowMessage call returns at once.
    /// </summary>
    private static bool isShowing;

    private readonly object owner;
    /// <summary>
    /// Picks the message text in ShowMessage: values 1 to 9 each have their own text, and any other
    /// value gets the default text.
    /// </summary>
    private readonly int noticeKind;
    /// <summary>
    /// Inserted into several messages through string.Format. Kind 2 switches to a different text
    /// when this is null.
    /// </summary>
    private readonly string licenseInfo;

    public LicenseNoticeWindow(object owner, int noticeKind, string licenseInfo)
    {
      this.owner = owner;
      this.noticeKind = noticeKind;
      this.licenseInfo = licenseInfo;
    }

    /// <summary>
    /// Runs on its own thread. It claims the flag, builds the text for noticeKind and shows a box
    /// owned by the given window. It blocks until the user closes the box, then clears the flag.
    /// </summary>
    public void ShowMessage()
    {
      // The check and the set happen together under the lock, so two threads cannot both find the
      // flag clear and open two boxes.
      lock (syncRoot)
      {
        if (isShowing)
          return;
        isShowing = true;
      }

      string message;
      // Placeholder order differs by kind. Kinds 2, 7 and 8 put licenseInfo at {0} and the product
      // name at {1}, kind 6 swaps them, and kinds 5 and 9 take only the product name. Kinds 1, 3,
      // 4 and the default are shown unformatted.
      switch (noticeKind)
      {
        case 1:
          message = PayloadCodec.DecodeString(new byte[] { 20, 143, 232, 248, 224, 116, 182, 181, 8, 234, 196, 122, 78, 143, 144, 159, 92, 254, 207, 60, 116, 206, 87, 221, 234, 106, 176, 162, 162, 41, 200, 43, 161, 64, 218, 113, 38, 103, 243, 215, 127, 179, 98, 0, 224, 40, 219, 46, 55, 240, 191, 120, 109, 2, 177, 247, 81, 252, 37, 128, 0, 31, 163, 108, 222, 92, 238, 97, 199, 177, 123, 69, 239, 228, 34, 139, 67, 217, 209, 178, 124, 83, 98, 3, 161, 181, 82, 216, 196, 238, 56, 103, 17, 5, 230, 38, 117, 242, 98, 114, 216, 138, 55, 37, 195, 231, 170, 83, 62, 74, 102, 33, 217, 60, 172, 208, 154, 68, 219, 170, 103, 34, 253, 84, 130, 227, 201, 109, 3, 40, 176, 125, 151, 219, 156, 239 });
          break;
        case 2:
          if (licenseInfo != null)
          {
            message = PayloadCodec.DecodeString(new byte[] { 124, 58, 201, 65, 106, 139, 218, 56, 213, 134, 235, 30, 55, 87, 201, 22, 84, 101, 209, 112, 170, 138, 180, 34, 187, 75, 132, 151, 122, 215, 107, 176, 239, 1, 192, 239, 63, 241, 171, 159, 119, 40, 52, 139, 128, 62, 167, 45, 169, 55, 35, 23, 39, 173, 160, 62, 150, 172, 119, 157, 141, 111, 79, 115, 215, 44, 87, 166, 181, 158, 251, 11, 151, 172, 102, 14, 187, 152, 230, 179, 162, 189, 48, 161, 111, 32, 124, 45, 243, 18, 247, 121, 212, 165, 204, 88, 174, 196, 22, 201, 226, 180, 81, 51, 198, 92, 119, 204, 187, 195, 162, 172, 39, 14, 245, 59, 203, 161, 13, 50, 190, 15, 135, 151, 214, 152, 208, 206, 70, 34, 168, 131, 204, 245, 233, 15 });
            message = string.Format(message, licenseInfo, ProductName);
          }
          else
            message = PayloadCodec.DecodeString(new byte[] { 20, 143, 232, 248, 224, 116, 182, 181, 109, 55, 240, 224, 196, 1, 192, 213, 51, 5, 52, 233, 172, 159, 97, 1, 17, 129, 220, 152, 106, 10, 171, 124, 5, 43, 218, 124, 208, 209, 171, 243, 20, 231, 49, 239, 141, 138, 18, 53, 125, 235, 94, 43, 206, 35, 63, 167, 114, 178, 178, 188, 204, 62, 75, 70, 48, 132, 228, 224, 253, 250, 81, 212, 124, 193, 207, 137, 92, 65, 187, 44, 13, 222, 57, 250, 237, 144, 181, 164, 225, 136, 206, 211, 120, 169, 239, 97, 124, 227, 108, 190, 36, 133, 194, 25, 94, 119, 252, 23, 148, 228, 240, 72, 193, 245, 148, 201, 58, 173, 231, 235, 139, 134, 153, 142, 171, 25, 155, 161, 120, 82, 222, 150, 80, 183, 32, 61 });
          break;
        case 3:
          message = PayloadCodec.DecodeString(new byte[] { 40, 138, 200, 162, 80, 39, 93, 161, 33, 64, 102, 113, 200, 222, 4, 53, 35, 13, 137, 113, 97, 145, 101, 148, 139, 119, 202, 79, 122, 8, 239, 110, 79, 22, 39, 209, 46, 226, 20, 143, 148, 61, 81, 3, 55, 27, 53, 68, 147, 206, 80, 39, 88, 98, 23, 192, 194, 231, 173, 104, 85, 31, 156, 19, 90, 60, 213, 211, 254, 123, 32, 228, 0, 12, 185, 56, 151, 34, 26, 102, 101, 187, 127, 217, 141, 158, 163, 67, 113, 20, 53, 238, 30, 236, 156, 227, 184, 185, 86, 48, 148, 252, 29, 76, 92, 137, 191, 64, 32, 232, 214, 75, 168, 78, 135, 10, 110, 203, 237, 9, 209, 108, 202, 249, 182, 227, 173, 27, 215, 53, 45, 12, 123, 34, 180, 219 });
          break;
        case 4:
          message = PayloadCodec.DecodeString(new byte[] { 165, 206, 212, 58, 204, 199, 87, 91, 109, 176, 182, 21, 135, 247, 132, 182, 62, 223, 93, 89, 147, 149, 79, 134, 251, 212, 212, 54, 53, 91, 240, 89, 53, 45, 117, 123, 32, 182, 250, 176, 157, 187, 99, 107, 155, 145, 73, 190, 191, 131, 54, 172, 10, 37, 64, 116, 185, 97, 194, 145, 62, 242, 208, 191, 1, 18, 160, 84, 185, 19, 43, 229, 184, 36, 152, 124, 246, 156, 79, 38 });
          break;
        case 5:
          message = PayloadCodec.DecodeString(new byte[] { 121, 2, 170, 143, 14, 151, 230, 83, 40, 31, 160, 255, 177, 110, 48, 23, 98, 81, 229, 60, 40, 139, 8, 215, 214, 183, 159, 114, 168, 127, 253, 14, 99, 41, 38, 166, 201, 87, 113, 105, 136, 62, 203, 29, 89, 144, 108, 185, 61, 199, 53, 44, 145, 75, 67, 205, 187, 156, 140, 92, 70, 187, 20, 208, 139, 64, 142, 3, 135, 159, 74, 14, 148, 53, 22, 144, 246, 58, 70, 109, 63, 194, 251, 29, 207, 133, 174, 214, 43, 199, 125, 183, 50, 76, 2, 178, 6, 16, 248, 22, 87, 65, 108, 155 });
          message = string.Format(message, ProductName);
          break;
        case 6:
          message = PayloadCodec.DecodeString(new byte[] { 136, 95, 53, 189, 177, 177, 211, 206, 208, 234, 12, 226, 158, 17, 104, 58, 143, 87, 130, 197, 133, 115, 132, 78, 158, 122, 232, 80, 4, 178, 84, 185, 17, 225, 21, 29, 170, 58, 159, 132, 151, 65, 153, 142, 139, 228, 79, 192, 191, 92, 57, 174, 200, 27, 55, 194, 155, 40, 182, 187, 249, 202, 33, 215, 222, 133, 107, 83, 237, 229, 82, 128, 117, 100, 42, 151, 95, 18, 124, 36, 231, 20, 121, 156, 52, 190, 232, 131, 55, 177, 68, 193, 199, 88, 252, 121, 64, 56, 255, 220, 23, 188, 51, 155, 25, 79, 128, 122, 179, 208, 31, 35, 198, 246, 90, 185, 58, 227, 61, 119, 74, 171, 92, 77, 212, 203, 69, 243 });
          message = string.Format(message, ProductName, licenseInfo);
          break;
        case 7:
          message = PayloadCodec.DecodeString(new byte[] { 35, 246, 91, 105, 0, 203, 161, 36, 174, 63, 40, 179, 230, 57, 196, 138, 245, 144, 216, 25, 129, 104, 131, 78, 4, 18, 209, 26, 103, 248, 244, 55, 13, 46, 187, 135, 212, 208, 11, 66, 92, 165, 226, 56, 92, 208, 24, 67, 187, 128, 173, 120, 90, 23, 98, 68, 0, 85, 11, 219, 73, 99, 64, 132, 37, 46, 223, 74, 234, 107, 59, 66, 45, 16, 71, 231, 1, 0, 142, 116, 2, 134, 113, 14, 180, 247, 180, 248 });
          message = string.Format(message, licenseInfo, ProductName);
          break;
        case 8:
          message = PayloadCodec.DecodeString(new byte[] { 139, 7, 217, 47, 207, 212, 127, 122, 113, 63, 68, 240, 14, 18, 158, 13, 185, 254, 70, 128, 249, 149, 16, 65, 23, 146, 120, 30, 149, 103, 88, 216, 23, 208, 114, 250, 233, 9, 108, 0, 144, 88, 76, 17, 130, 151, 14, 193, 197, 0, 137, 91, 219, 143, 176, 216, 244, 201, 115, 146, 135, 156, 188, 78, 100, 50, 20, 196, 177, 90, 151, 235, 247, 131, 130, 89, 211, 205, 72, 170, 84, 195, 50, 231, 23, 52, 226, 58, 25, 211, 126, 229, 183, 29, 98, 48, 162, 128, 123, 179, 61, 94, 126, 186, 135, 183, 242, 97, 184, 52, 2, 214, 242, 231, 246, 15, 248, 155, 233, 120, 249, 110, 94, 163, 253, 185, 16, 199, 213, 170, 207, 184, 236, 189, 35, 46 });
          message = string.Format(message, licenseInfo, ProductName);
          break;
        case 9:
          message = PayloadCodec.DecodeString(new byte[] { 31, 202, 82, 100, 41, 193, 88, 64, 88, 165, 22, 170, 244, 230, 35, 177, 173, 159, 157, 244, 186, 90, 200, 213, 173, 154, 19, 209, 146, 144, 37, 145, 82, 90, 76, 48, 142, 54, 30, 184, 23, 90, 71, 80, 17, 228, 230, 216, 135, 191, 200, 49, 99, 58, 188, 226, 60, 87, 202, 85, 115, 25, 181, 45 });
          message = string.Format(message, ProductName);
          break;
        default:
          message = PayloadCodec.DecodeString(new byte[] { 125, 171, 247, 118, 160, 122, 201, 182, 211, 85, 70, 201, 191, 37, 197, 16, 113, 174, 32, 186, 214, 212, 112, 34, 182, 71, 141, 156, 103, 236, 154, 82, 93, 159, 233, 163, 197, 88, 131, 8, 1, 191, 146, 215, 240, 206, 80, 179, 142, 159, 58, 135, 21, 214, 58, 233, 107, 99, 145, 136, 25, 116, 168, 85, 1, 33, 187, 162, 230, 50, 237, 125, 173, 221, 82, 156, 247, 59, 129, 67, 70, 86, 138, 118, 215, 138, 100, 168, 52, 148, 5, 39, 150, 148, 52, 18, 193, 96, 141, 63, 107, 155, 63, 171, 32, 145, 33, 129, 44, 151, 118, 215, 187, 145, 6, 124, 19, 104, 177, 133, 4, 247, 127, 153, 118, 97, 30, 112, 177, 32, 53, 97, 133, 106, 198, 140, 44, 73, 126, 241, 221, 193, 229, 160 });
          break;
      }

      string caption = PayloadCodec.DecodeString(new byte[] { 196, 90, 43, 254, 36, 23, 230, 176, 101, 56, 188, 188, 90, 191, 54, 6 });
      // The owner is cast to IWin32Window, so the designer must pass a window wrapper; it passes
      // the result of GetDialogOwnerWindow.
      MessageBox.Show((IWin32Window)owner, message, caption);
      isShowing = false;
    }
  }

  public class DB2ConnectionDesigner : DbConnectionDesigner
  {
    /// <summary>
    /// Calling DB2License.GetInstance here makes it run once, before the first designer is created.
    /// The returned object is discarded.
    /// </summary>
    static DB2ConnectionDesigner()
    {
      object init = DB2License.GetInstance();
    }

    public override void Initialize(IComponent component)
    {
      base.Initialize(component);
      string key;
      string info;
      // A zero result means no notice and the method returns. Any other value becomes the notice
      // kind, with info as its text argument.
      int connectionsToUse = LicenseChecker.GetInstance().ReadRegistryLicense(out key, out info);
      if (connectionsToUse == 0)
        return;
      System.Windows.Forms.Design.IUIService service = (System.Windows.Forms.Design.IUIService)GetService(typeof(System.Windows.Forms.Design.IUIService));
      LicenseNoticeWindow msgBox = new LicenseNoticeWindow(service.GetDialogOwnerWindow(), connectionsToUse, info);
      // The notice runs on a separate thread, so Initialize returns without waiting for the user
      // to close the box.
      Thread t = new Thread(new ThreadStart(msgBox.ShowMessage));
      t.Start();
    }

    protected override void OnLicenseInformation(object sender, EventArgs e)
    {
      // Opens the license dialog through the environment's DTE service. The as cast yields null if
      // that service is not of this type.
      DB2LicenseDialogLauncherService.ActivateLicenseDialog(GetService(typeof(EnvDTE.DTE)) as EnvDTE._DTE);
    }

    protected override Form CreateConnectForm()
    {
      // The component must be a DB2Connection, or the cast throws.
      return new ConnectForm((DB2Connection)Component);
    }
    protected override ConnectionHelperService ConnectionHelperService
    {
      get
      {
        // A new helper is built on every read; nothing is cached.
        return new DB2ConnectionHelper(this);
      }
    }

    protected override object GetService(Type serviceType)
    {
      // Answers requests for ConnectionHelperService with a new DB2ConnectionHelper and passes
      // every other type to the base lookup.
      if (serviceType == typeof(ConnectionHelperService))
        return new DB2ConnectionHelper(this);
      else
        return base.GetService(serviceType);
    }
  }

  /// <summary>
  /// Static entry point that only forwards to DB2ProviderRegistration.ShowLicenseInformation.
  /// </summary>
  public class DB2LicenseDialogLauncherService
  {
    public static void ActivateLicenseDialog(EnvDTE._DTE applicationObject)
    {
      DB2ProviderRegistration.ShowLicenseInformation(applicationObject);
    }
  }

  public class ConnectForm : System.Windows.Forms.Form
  {
    /// <summary>
    /// Signature of the methods the server-scan thread runs on the UI thread through Invoke.
    /// </summary>
    private delegate void ControlUpdateDelegate(object value);

    /// <summary>
    /// Placeholder shown in the server list while the scan runs. OnDataSourceTextChanged stops it
    /// from staying as the chosen text.
    /// </summary>
    const string WAIT_INITIALIZING = "Scanning the network...";

    private System.Windows.Forms.Button btConnect;
    private System.Windows.Forms.Button btCancel;
    /// <summary>
    /// Worker that runs GetServers. Load or the first server drop-down creates it, whichever comes
    /// first.
    /// </summary>
    private System.Threading.Thread serversThread = null;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.Panel panel2;
    private System.Windows.Forms.CheckBox cbSavePassword;
    private System.Windows.Forms.ComboBox cbDataSource;
    private System.Windows.Forms.ComboBox cbDatabase;
    private System.Windows.Forms.Label lbDatabase;
    private System.Windows.Forms.TextBox edUserId;
    private System.Windows.Forms.TextBox edPassword;
    private System.Windows.Forms.Label lbDataSource;
    private System.Windows.Forms.Label lbPassword;
    private System.Windows.Forms.Label lbUserId;
    /// <summary>
    /// Kept in a field so the handler can detach and reattach itself while it resets the selection.
    /// </summary>
    private EventHandler dataSourceTextChanged;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    private DB2Connection connection = null;
    /// <summary>
    /// Set once the server list has been prepared or filled, so later drop-downs leave the items as
    /// they are.
    /// </summary>
    private bool textBoxAdded = false;
    /// <summary>
    /// The component's string when the form opened. Every new string starts from it, and it is put
    /// back on close unless the result is OK.
    /// </summary>
    private string oldConnectionString;
    /// <summary>
    /// Failed connect attempts left before the dialog cancels itself.
    /// </summary>
    private int tryCount = 3;
    /// <summary>
    /// Connection string used for the last database fetch. It starts empty, so the first database
    /// drop-down always fetches.
    /// </summary>
    private string myOldCS = "";

    /// <summary>
    /// Copies user, password, server and database from the component. It reads Persist Security
    /// Info by parsing the current connection string.
    /// </summary>
    public ConnectForm(DB2Connection connection)
    {
      InitializeComponent();

      dataSourceTextChanged = new EventHandler(OnDataSourceTextChanged);
      cbDataSource.TextChanged += dataSourceTextChanged;

      this.ShowInTaskbar = false;

      this.oldConnectionString = connection.ConnectionString;
      this.connection = connection;

      DB2ConnectionStringBuilder sb = new DB2ConnectionStringBuilder(this.oldConnectionString);

      edUserId.Text = connection.UserId;
      edPassword.Text = connection.Password;
      cbSavePassword.Checked = sb.PersistSecurityInfo;
      cbDataSource.Text = connection.DataSource;
      cbDatabase.Text = connection.Database;
    }

    /// <summary>
    /// Starts the network scan only when the server box is blank or whitespace, so an existing
    /// value needs no scan.
    /// </summary>
    private void MySqlConnectForm_Load(object sender, System.EventArgs e)
    {
      if (this.cbDataSource.Text.Trim() == string.Empty)
      {
        this.serversThread = new Thread(new ThreadStart(this.GetServers));
        this.serversThread.Start();
      }
    }

    /// <summary>
    /// Any result other than OK restores the original string. This covers closing the window and
    /// the automatic Cancel after three failures, and it undoes every string SetConnectionString
    /// wrote while the form was open.
    /// </summary>
    private void MySqlConnectForm_Closed(object sender, System.EventArgs e)
    {
      if (this.DialogResult != DialogResult.OK)
        this.connection.ConnectionString = this.oldConnectionString;

      if (this.serversThread != null)
        if (this.serversThread.ThreadState == ThreadState.Running)
          this.serversThread.Abort();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.btCancel = new System.Windows.Forms.Button();
      this.btConnect = new System.Windows.Forms.Button();
      this.panel1 = new System.Windows.Forms.Panel();
      this.panel2 = new System.Windows.Forms.Panel();
      this.cbSavePassword = new System.Windows.Forms.CheckBox();
      this.cbDataSource = new System.Windows.Forms.ComboBox();
      this.cbDatabase = new System.Windows.Forms.ComboBox();
      this.lbDatabase = new System.Windows.Forms.Label();
      this.edUserId = new System.Windows.Forms.TextBox();
      this.edPassword = new System.Windows.Forms.TextBox();
      this.lbDataSource = new System.Windows.Forms.Label();
      this.lbPassword = new System.Windows.Forms.Label();
      this.lbUserId = new System.Windows.Forms.Label();
      this.panel1.SuspendLayout();
      this.panel2.SuspendLayout();
      this.SuspendLayout();
      // 
      // btCancel
      // 
      this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btCancel.Location = new System.Drawing.Point(128, 177);
      this.btCancel.Name = "btCancel";
      this.btCancel.Size = new System.Drawing.Size(75, 23);
      this.btCancel.TabIndex = 8;
      this.btCancel.Text = "Cancel";
      // 
      // btConnect
      // 
      this.btConnect.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btConnect.Location = new System.Drawing.Point(40, 177);
      this.btConnect.Name = "btConnect";
      this.btConnect.Size = new System.Drawing.Size(75, 23);
      this.btConnect.TabIndex = 7;
      this.btConnect.Text = "Connect";
      this.btConnect.Click += new System.EventHandler(this.btConnect_Click);
      // 
      // panel1
      // 
      this.panel1.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
        | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right);
      this.panel1.BackColor = System.Drawing.SystemColors.GrayText;
      this.panel1.Controls.Add(this.panel2);
      this.panel1.Location = new System.Drawing.Point(8, 12);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(226, 155);
      this.panel1.TabIndex = 9;
      // 
      // panel2
      // 
      this.panel2.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
        | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right);
      this.panel2.BackColor = System.Drawing.SystemColors.Control;
      this.panel2.Controls.Add(this.cbSavePassword);
      this.panel2.Controls.Add(this.cbDataSource);
      this.panel2.Controls.Add(this.cbDatabase);
      this.panel2.Controls.Add(this.lbDatabase);
      this.panel2.Controls.Add(this.edUserId);
      this.panel2.Controls.Add(this.edPassword);
      this.panel2.Controls.Add(this.lbDataSource);
      this.panel2.Controls.Add(this.lbPassword);
      this.panel2.Controls.Add(this.lbUserId);
      this.panel2.Location = new System.Drawing.Point(1, 1);
      this.panel2.Name = "panel2";
      this.panel2.Size = new System.Drawing.Size(224, 153);
      this.panel2.TabIndex = 10;
      // 
      // cbSavePassword
      // 
      this.cbSavePassword.Location = new System.Drawing.Point(88, 93);
      this.cbSavePassword.Name = "cbSavePassword";
      this.cbSavePassword.Size = new System.Drawing.Size(120, 22);
      this.cbSavePassword.TabIndex = 5;
      this.cbSavePassword.Text = "Save password";
      // 
      // cbDataSource
      // 
      this.cbDataSource.BackColor = System.Drawing.SystemColors.Window;
      this.cbDataSource.Location = new System.Drawing.Point(88, 11);
      this.cbDataSource.Name = "cbDataSource";
      this.cbDataSource.Size = new System.Drawing.Size(125, 21);
      this.cbDataSource.TabIndex = 1;
      this.cbDataSource.DropDown += new System.EventHandler(this.cbDataSource_DropDown);
      // 
      // cbDatabase
      // 
      this.cbDatabase.BackColor = System.Drawing.SystemColors.Window;
      this.cbDatabase.Location = new System.Drawing.Point(88, 121);
      this.cbDatabase.Name = "cbDatabase";
      this.cbDatabase.Size = new System.Drawing.Size(125, 21);
      this.cbDatabase.TabIndex = 6;
      this.cbDatabase.DropDown += new System.EventHandler(this.cbDatabase_DropDown);
      // 
      // lbDatabase
      // 
      this.lbDatabase.Location = new System.Drawing.Point(7, 124);
      this.lbDatabase.Name = "lbDatabase";
      this.lbDatabase.Size = new System.Drawing.Size(64, 15);
      this.lbDatabase.TabIndex = 25;
      this.lbDatabase.Text = "Database";
      // 
      // edUserId
      // 
      this.edUserId.Location = new System.Drawing.Point(88, 39);
      this.edUserId.Name = "edUserId";
      this.edUserId.Size = new System.Drawing.Size(125, 20);
      this.edUserId.TabIndex = 3;
      // 
      // edPassword
      // 
      this.edPassword.Location = new System.Drawing.Point(88, 67);
      this.edPassword.Name = "edPassword";
      this.edPassword.PasswordChar = '*';
      this.edPassword.Size = new System.Drawing.Size(125, 20);
      this.edPassword.TabIndex = 4;
      // 
      // lbDataSource
      // 
      this.lbDataSource.Location = new System.Drawing.Point(7, 14);
      this.lbDataSource.Name = "lbDataSource";
      this.lbDataSource.Size = new System.Drawing.Size(69, 15);
      this.lbDataSource.TabIndex = 23;
      this.lbDataSource.Text = "Server";
      // 
      // lbPassword
      // 
      this.lbPassword.Location = new System.Drawing.Point(7, 71);
      this.lbPassword.Name = "lbPassword";
      this.lbPassword.Size = new System.Drawing.Size(64, 15);
      this.lbPassword.TabIndex = 21;
      this.lbPassword.Text = "Password";
      // 
      // lbUserId
      // 
      this.lbUserId.Location = new System.Drawing.Point(7, 43);
      this.lbUserId.Name = "lbUserId";
      this.lbUserId.Size = new System.Drawing.Size(64, 15);
      this.lbUserId.TabIndex = 20;
      this.lbUserId.Text = "User";
      // 
      // ConnectForm
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(242, 211);
      this.Controls.Add(this.panel1);
      this.Controls.Add(this.btCancel);
      this.Controls.Add(this.btConnect);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.MinimumSize = new System.Drawing.Size(248, 239);
      this.Name = "ConnectForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Connect";
      this.Closed += new System.EventHandler(this.MySqlConnectForm_Closed);
      this.Load += new System.EventHandler(this.MySqlConnectForm_Load);
      this.panel1.ResumeLayout(false);
      this.panel2.ResumeLayout(false);
      this.panel2.PerformLayout();
      this.ResumeLayout(false);
    }
    #endregion

    /// <summary>
    /// Closes the component and writes a string that includes the database. It copies the values
    /// the connection now reports back into the fields, then opens the connection, and success
    /// closes the dialog with OK.
    /// </summary>
    private void btConnect_Click(object sender, System.EventArgs e)
    {
      connection.Close();

      try
      {
        SetConnectionString(true);
        edUserId.Text = connection.UserId;
        edPassword.Text = connection.Password;
        cbDataSource.Text = connection.DataSource;
        cbDatabase.Text = connection.Database;
        Cursor.Current = SqlCursors.WaitCursor;
        connection.Open();
        Cursor.Current = System.Windows.Forms.Cursors.Default;
        this.DialogResult = DialogResult.OK;
      }
      catch (Exception ex)
      {
        Cursor.Current = System.Windows.Forms.Cursors.Default;

        // Each failure uses one attempt. With tryCount starting at 3, the third failure sets
        // Cancel, so the dialog closes after its error box.
        tryCount--;
        if (tryCount == 0)
          this.DialogResult = DialogResult.Cancel;

        MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    /// <summary>
    /// Starts from the string the form opened with, so options the form does not show are kept. It
    /// then overwrites user, password, persistence, server and database. With modifyDatabase false
    /// the database is set empty, as the database drop-down needs.
    /// </summary>
    private void SetConnectionString(bool modifyDatabase)
    {
      DB2ConnectionStringBuilder csb = new DB2ConnectionStringBuilder(this.oldConnectionString);

      csb.UserID = edUserId.Text;
      csb.Password = edPassword.Text;
      csb.PersistSecurityInfo = cbSavePassword.Checked;
      string database = "";
      if (modifyDatabase)
        database = cbDatabase.Text;

      csb.Server = cbDataSource.Text;
      csb.Database = database;

      this.connection.ConnectionString = csb.ConnectionString;
    }

    /// <summary>
    /// Writes a string without a database and fetches again only when that string differs from the
    /// last one used. Reopening the list with the same server, user and password reuses the earlier
    /// items.
    /// </summary>
    private void cbDatabase_DropDown(object sender, System.EventArgs e)
    {
      SetConnectionString(false); 
      if (ConnectionStringChanged)
        GetDatabases();
    }

    /// <summary>
    /// True while the server combo exists, is neither disposed nor being disposed, and is visible.
    /// The worker and AddList check it so they stop touching the form once it goes away.
    /// </summary>
    private bool serversAdded()
    {
      return (this.cbDataSource != null) && (!this.cbDataSource.IsDisposed) && (!this.cbDataSource.Disposing) && (this.cbDataSource.Visible);
    }

    private void SetCursor(Object cursor)
    {
      if (serversAdded())
        this.Cursor = (System.Windows.Forms.Cursor)cursor;
    }

    /// <summary>
    /// Runs on the UI thread through Invoke. It sets textBoxAdded first so a later drop-down will
    /// not clear the list, replaces the items, and stops partway if the combo goes away.
    /// </summary>
    private void AddList(object objList)
    {
      IList list = (IList)objList;
      textBoxAdded = true;

      this.cbDataSource.Items.Clear();
      foreach (string ds in list)
      {
        if (!serversAdded())
          return;
        this.cbDataSource.Items.Add(ds);
      }
    }

    /// <summary>
    /// Runs on the worker thread. It shows the busy cursor, reads the server names and passes them
    /// to AddList on the UI thread. Every failure is swallowed, including Invoke failing after the
    /// form has closed, and finally tries to restore the default cursor.
    /// </summary>
    private void GetServers()
    {
      try
      {
        try
        {
          this.Invoke(new ControlUpdateDelegate(SetCursor), new object[] { Cursors.AppStarting });
        }
        catch 
        {
        }
        System.Collections.ArrayList list = DB2Utils.GetDataSourceNames();
        if (serversAdded())
          this.cbDataSource.Invoke(new ControlUpdateDelegate(AddList), new object[] { list });
      }
      catch
      {
      }
      finally
      {
        try
        {
          this.Invoke(new ControlUpdateDelegate(SetCursor), new object[] { Cursors.Default });
        }
        catch
        {
        }
      }
    }

    /// <summary>
    /// Runs on the UI thread and blocks it while the names are read. It records the string first so
    /// ConnectionStringChanged compares against it next time. An error is reported, clears the
    /// recorded string so the next drop-down fetches again, and leaves the list empty.
    /// </summary>
    private void GetDatabases()
    {
      myOldCS = this.connection.ConnectionString;
      this.cbDatabase.Items.Clear();
      try
      {
        this.Cursor = Cursors.WaitCursor;
        // Uses the component's Server, which SetConnectionString has just set from the form.
        this.cbDatabase.Items.AddRange(DB2Utils.GetDatabaseNames(connection.Server).ToArray());
      }
      catch (Exception ex)
      {
        myOldCS = "";
        MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
      finally
      {
        this.Cursor = Cursors.Default;
      }
    }

    /// <summary>
    /// On the first drop-down it clears the items and starts the scan if Load did not. While the
    /// scan is running or blocked and DB2Utils reports no names yet, it shows the placeholder,
    /// which AddList later replaces.
    /// </summary>
    private void cbDataSource_DropDown(object sender, System.EventArgs e)
    {
      if (!textBoxAdded)
      {
        this.cbDataSource.Items.Clear();
        if (serversThread == null)
        {
          serversThread = new Thread(new ThreadStart(GetServers));
          serversThread.Start();
        }
        if (!DB2Utils.DataSourcesObtained)
          if ((serversThread.ThreadState == ThreadState.Running) ||
            (serversThread.ThreadState == ThreadState.WaitSleepJoin))
          {
            this.cbDataSource.Items.Add(WAIT_INITIALIZING);
          }
        textBoxAdded = true;
      }
    }

    /// <summary>
    /// True when Utils.Compare finds the last fetch string and the current one different.
    /// </summary>
    private bool ConnectionStringChanged
    {
      get
      {
        return !Utils.Compare(myOldCS, this.connection.ConnectionString);
      }
    }

    /// <summary>
    /// If the placeholder becomes the text, the selection is cleared. The handler is detached
    /// during the reset so the text change it causes does not reenter it.
    /// </summary>
    private void OnDataSourceTextChanged(object sender, EventArgs e)
    {
      if (cbDataSource.Text == WAIT_INITIALIZING)
      {
        cbDataSource.TextChanged -= dataSourceTextChanged;
        cbDataSource.SelectedIndex = -1;
        cbDataSource.TextChanged += dataSourceTextChanged;
      }
    }
  }

  public class DB2ConnectionEditor : DbConnectionEditor
  {
    /// <summary>
    /// Builds a new DB2ConnectionHelper from the editor's service provider and project on each
    /// read.
    /// </summary>
    public override ConnectionHelperService ConnectionHelperService
    {
      get
      {
        return new DB2ConnectionHelper(this.serviceProvider, this.Project);
      }
    }
  }

  public class DB2ConnectionSerializer : DbConnectionSerializer
  {
    /// <summary>
    /// Tells the base serializer which component type it writes code for.
    /// </summary>
    protected override Type GetSerializedType()
    {
      return typeof(DB2Connection);
    }
  }

  /// <summary>
  /// Drop-down of server names for a property. The names are read on first use and then reused for
  /// as long as this editor instance lives.
  /// </summary>
  public class DB2ConnectionServerEditor : ListEditor
  {
    private System.Collections.ArrayList list = null;

    public DB2ConnectionServerEditor()
    {
      this.DynamicValueList = true;
    }

    /// <summary>
    /// Ignores instance; each call copies the same cached names into values.
    /// </summary>
    protected override void GetValues(object instance, IList values)
    {
      if (list == null)
      {
        list = DB2Utils.GetDataSourceNames();
      }
      foreach (object val in list)
      {
        values.Add(val);
      }
    }
  }

  public class DB2ConnectionDatabaseEditor : ListEditor
  {
    public DB2ConnectionDatabaseEditor()
    {
      this.DynamicValueList = true;
    }

    /// <summary>
    /// Finds the server from the object that owns the property: a string builder, a connection, or
    /// a properties object from the connection dialog. A null instance adds nothing, and when no
    /// server is found the names are fetched for an empty server.
    /// </summary>
    protected override void GetValues(object instance, IList values)
    {
      if (instance != null)
      {
        string server = string.Empty;
        if (instance is DB2ConnectionStringBuilder)
          server = ((DB2ConnectionStringBuilder)instance).Server;
        else
          if (instance is DB2Connection)
          {
            server = ((DB2Connection)instance).Server;
          }
          else
          {
            DB2Connection conn = null;
            // A FileNotFoundException from either lookup is ignored, and the method goes on to the
            // next lookup.
            try
            {
              conn = getConnection(instance);
            }
            catch (FileNotFoundException)
            {
            }
            if (conn == null)
            {
              try
              {
                conn = getConnectionFromUI(instance);
              }
              catch (FileNotFoundException)
              {
              }
            }
            if (conn != null)
              server = conn.Server;
          }

        foreach (object val in DB2Utils.GetDatabaseNames(server))
        {
          values.Add(val);
        }
      }
    }

    /// <summary>
    /// Handles AdoDotNetConnectionProperties by building a connection from its builder's string;
    /// any other type gives null.
    /// </summary>
    private DB2Connection getConnection(object c)
    {
      if (c is AdoDotNetConnectionProperties)
        return new DB2Connection(((AdoDotNetConnectionProperties)c).ConnectionStringBuilder.ConnectionString);
      else
        return null;
    }

    /// <summary>
    /// Handles IDataConnectionProperties by building a connection from ToFullString; any other type
    /// gives null.
    /// </summary>
    private DB2Connection getConnectionFromUI(object c)
    {
      if (c is IDataConnectionProperties)
        return new DB2Connection(((IDataConnectionProperties)c).ToFullString());
      else
        return null;
    }
  }

  /// <summary>
  /// Modal editor for the connection string. It opens an editor form on the component and reads the
  /// string back after the form closes.
  /// </summary>
  public class DB2ConnectionStringEditor : ModalEditor
  {
    protected override System.Windows.Forms.Form CreateForm(object instance)
    {
      // The IDesignerHost serves as the form's service provider and also supplies the component's
      // designer.
      DB2ConnectionEditorForm connEditorForm = new DB2ConnectionEditorForm((IDesignerHost) this.provider.GetService(typeof(IDesignerHost)));

      connEditorForm.Component = (DB2Connection) instance;

      IDesignerHost host = (IDesignerHost) this.provider.GetService(typeof(IDesignerHost));
      // The designer must be a ConnectionDesigner, or the cast throws. Its DesignConnection goes
      // to the form.
      ConnectionDesigner designer = (ConnectionDesigner) host.GetDesigner(instance as IComponent);
      connEditorForm.DesignConnection = designer.DesignConnection;

      return connEditorForm;
    }

    protected override object GetValue()
    {
      // Returns whatever string the component holds once the form is done.
      return ((DB2Connection) ((DB2ConnectionEditorForm) this.form).Component).ConnectionString;
    }
  }

  internal class DB2ConnectionEditorForm : ConnectionEditorForm
  {
    /// <summary>
    /// A string builder that also carries a designer host, so code given the builder can reach the
    /// host through IDesignerHostProvider.
    /// </summary>
    private class DesignerHostConnectionStringBuilder : DB2ConnectionStringBuilder, IDesignerHostProvider
    {
      private IDesignerHost designerHost = null;

      public IDesignerHost DesignerHost
      {
        get
        {
          return designerHost;
        }
        set
        {
          designerHost = value;
        }
      }
    }

    private readonly object serviceProvider;
    private System.ComponentModel.Container components = null;

    /// <summary>
    /// The provider is stored as object and cast only when the helper is first needed. The form's
    /// connectionString starts as an empty builder of the nested type.
    /// </summary>
    public DB2ConnectionEditorForm(object serviceProvider)
    {
      this.serviceProvider = serviceProvider;

      InitializeComponent();
      this.connectionString = new DesignerHostConnectionStringBuilder();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      this.Size = new System.Drawing.Size(300, 458);
      this.Text = "DB2Connection Editor";
    }

    /// <summary>
    /// Shows server type and version only when the connection is open; it must then be a
    /// DB2Connection. Otherwise it returns the not-connected text.
    /// </summary>
    protected override string GetConnectionInfo(IDbConnection connection)
    {
      string format = "Type: {0}\n  Version: {1}";
      string info = "";
      if (connection.State == System.Data.ConnectionState.Open)
      {
        info = string.Format(format, ((DB2Connection) connection).ServerType, ((DB2Connection) connection).ServerVersion);
      }
      else
        info = "(not connected)";
      return info;
    }

    /// <summary>
    /// Created on first read and cached in connectionHelper. The stored provider must implement
    /// IServiceProvider, which the IDesignerHost passed by CreateForm does.
    /// </summary>
    protected override ConnectionHelperService ConnectionHelperService
    {
      get
      {
        if (this.connectionHelper == null)
          this.connectionHelper = new DB2ConnectionHelper((IServiceProvider)this.serviceProvider, this.IdeProject);
        return this.connectionHelper;
      }
    }
  }
}
