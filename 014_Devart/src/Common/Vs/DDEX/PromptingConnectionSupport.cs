/*
 * Opens the connection, and when prompting is allowed and opening throws, shows a connect dialog
 * that the subclass configures. The result of the dialog decides the outcome: OK means the dialog
 * itself opened the connection, Abort returns false, and Cancel rethrows the first error.
 */
using System;
using System.Windows.Forms;
using Microsoft.VisualStudio.Data.AdoDotNet;

namespace Devart.Common.Vs.DDEX
{
  internal abstract class PromptingConnectionSupport : AdoDotNetConnectionSupport
  {
    protected abstract void ConfigureForm(ConnectForm form);

    public PromptingConnectionSupport(string providerInvariantName)
      : base(providerInvariantName)
    {
    }

    /// <summary>
    /// With doPromptCheck false, errors propagate unchanged; ConnectForm relies on this to see each
    /// failed attempt.
    /// </summary>
    public override bool Open(bool doPromptCheck)
    {
      if (doPromptCheck)
      {
        try
        {
          return base.Open(doPromptCheck);
        }
        catch (Exception ex)
        {
          using (ConnectForm form = new ConnectForm())
          {
            ConfigureForm(form);
            switch (form.ShowDialog())
            {
              case DialogResult.OK:
                return true;
              case DialogResult.Abort:
                return false;
              case DialogResult.Cancel:
                throw ex;
              default:
                throw new NotSupportedException();
            }
          }
        }
      }
      return base.Open(doPromptCheck);
    }
  }
}
