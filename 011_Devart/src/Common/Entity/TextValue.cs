/*
 * Holds one text string, null until SetText is called; its constructor is internal to the
 * assembly.
 */
namespace Devart.Common.Entity
{
  internal class TextValue
  {
    private string text;

    internal TextValue()
    {
    }

    public string GetText()
    {
      return this.text;
    }

    public void SetText(string value)
    {
      this.text = value;
    }
  }
}
