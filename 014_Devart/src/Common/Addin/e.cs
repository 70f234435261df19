/*
 * Toolbox item of the DataLink component.
 */
using System;
using System.Drawing.Design;

namespace Devart.Common.Addin
{
  internal class e : ToolboxItem
  {
    public e()
      : base(typeof(global::Devart.Data.DataLink))
    {
    }
  }
}
