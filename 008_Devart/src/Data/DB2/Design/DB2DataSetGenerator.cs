/*
 * Code generator for typed DB2 datasets. It gives the shared DataSetGenerator the
 * namespace-qualified names of DB2DataSet, DB2DataTable and DB2Connection to use in generated
 * code. The fixed Guid attribute gives the class a stable COM identity.
 */
using System;
using System.CodeDom;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using System.ComponentModel.Design;
using Marshal = System.Runtime.InteropServices.Marshal;

using Devart.Data.DB2;
using Devart.Common;
using Devart.Common.Design;
using Devart.Data.DB2.Design;

namespace Devart.Data.DB2.Design
{
  /// <summary>
  /// Main class of code generator
  /// </summary>
	[Guid("5F2C0055-3481-4700-80AD-BA0593C3513F")]
  public sealed class DB2DataSetGenerator : DataSetGenerator
  {

    protected override string DataSetClassName
    {
      get
      {
        return typeof(DB2DataSet).FullName;
      }
    }

    protected override string DataTableClassName
    {
      get
      {
        return typeof(DB2DataTable).FullName;
      }
    }

    protected override string ConnectionClassName
    {
      get
      {
        return typeof(DB2Connection).FullName;
      }
    }

  }
}
