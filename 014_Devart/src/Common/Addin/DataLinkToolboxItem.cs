/*
 * Toolbox item of the DataLink component.
 */
using System;
using System.Drawing.Design;

namespace Devart.Common.Addin
{
  internal class DataLinkToolboxItem : ToolboxItem
  {
    public DataLinkToolboxItem()
      : base(typeof(global::Devart.Data.DataLink))
    {
    }
  }
}
