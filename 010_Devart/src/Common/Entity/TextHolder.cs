/*
 * Holds one mutable text string, null until Text is set.
 */
namespace Devart.Common.Entity
{
  internal class TextHolder
  {
    private string text;

    internal TextHolder()
    {
    }

    public string Text
    {
      get { return text; }
      set { text = value; }
    }
  }
}
