/*
 * Test helpers: the provider factory that the test configuration registers under the provider's
 * invariant name, whose connections open behind the licence check (as TestDb.Open does), and a
 * watcher that answers the modal dialogs the package shows.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Windows.Forms;
using Devart.Data.DB2.Tests;

namespace Devart.Data.DB2.Vs.Tests
{
  public sealed class PostCheckFactory : DbProviderFactory
  {
    public static readonly PostCheckFactory Instance = new PostCheckFactory();

    public override DbConnection CreateConnection()
    {
      return new PostCheckConnection();
    }

    public override DbConnectionStringBuilder CreateConnectionStringBuilder()
    {
      return new DB2ConnectionStringBuilder();
    }

    public override DbCommand CreateCommand()
    {
      return new DB2Command();
    }
  }

  public sealed class PostCheckConnection : DB2Connection
  {
    public override void OpenConnection()
    {
      TestDb.OpenBehindLicence(this);
    }
  }

  internal static class Ui
  {
    /// <summary>
    /// Runs the action on a thread of its own (STA, as the IDE's), so that each test's dialogs
    /// have a fresh message queue; an exception of the action is thrown here.
    /// </summary>
    public static void OnOwnThread(Action action)
    {
      Exception error = null;
      System.Threading.Thread thread = new System.Threading.Thread(() =>
      {
        try { action(); }
        catch (Exception e) { error = e; }
      });
      thread.SetApartmentState(System.Threading.ApartmentState.STA);
      thread.Start();
      thread.Join();
      if (error != null)
        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
    }
  }

  /// <summary>
  /// Runs an action on each modal form that opens while the watcher lives (checked by a timer of
  /// the dialog's own message loop), then closes the form with the result the action returns.
  /// </summary>
  internal sealed class DialogWatcher : IDisposable
  {
    private readonly Timer timer = new Timer();
    private readonly Func<Form, DialogResult> answer;
    public readonly List<string> Seen = new List<string>();

    public DialogWatcher(Func<Form, DialogResult> answer)
    {
      this.answer = answer;
      timer.Interval = 200;
      timer.Tick += delegate
      {
        foreach (Form form in Application.OpenForms)
          if (form.Modal && form.Visible && form.Tag as string != "answered")
          {
            form.Tag = "answered";
            Seen.Add(form.GetType().Name + ":" + form.Text);
            DialogResult result = this.answer(form);
            // Cancel goes through the form's own Cancel button where it has one.
            if (result == DialogResult.Cancel && form.CancelButton != null)
              form.CancelButton.PerformClick();
            else
              form.DialogResult = result;
            return;
          }
      };
      timer.Start();
    }

    public void Dispose()
    {
      timer.Stop();
      timer.Dispose();
    }
  }
}
