/*
 * A named entity that adds one free-text label, null until SetLabel is called. The protected
 * constructor leaves the static Create method as the way for outside code to build it.
 */
using System;

namespace Devart.Common.Entity
{
  internal class LabelEntity : NamedEntity
  {
    private string label;

    protected LabelEntity()
    {
    }

    [Obsolete("Do not use this constructor explicitly. Use DbObjectFactory for creating an instance of this class.")]
    public static LabelEntity Create()
    {
      return new LabelEntity();
    }

    public string GetLabel()
    {
      return this.label;
    }

    public void SetLabel(string value)
    {
      this.label = value;
    }
  }
}
