/*
 * Abstract entity base that adds one name string, null until SetName is called.
 */
namespace Devart.Common.Entity
{
  internal abstract class NamedEntity : EntityBase
  {
    private string name;

    public NamedEntity()
    {
    }

    public string GetName()
    {
      return this.name;
    }

    public void SetName(string value)
    {
      this.name = value;
    }
  }
}
