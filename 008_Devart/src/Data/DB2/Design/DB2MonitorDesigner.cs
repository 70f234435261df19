/*
 * Binds the shared monitor designer to DB2 without adding any behaviour.
 */
using Devart.Common.Design;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using Devart.Data.DB2;
using System.Windows.Forms;

namespace Devart.Data.DB2.Design
{
  public class DB2MonitorDesigner : global::Devart.Common.Design.DbMonitorDesigner
  {
    public DB2MonitorDesigner()
    {
    }
  }
}
