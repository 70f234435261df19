/*
 * Extends ValueHolderBase with one settable Description string, null until assigned.
 */
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity
{
  internal class DescriptionHolder : ValueHolderBase
  {
    private string description;

    public DescriptionHolder()
    {
    }

    public string Description
    {
      get { return description; }
      set { description = value; }
    }
  }
}
