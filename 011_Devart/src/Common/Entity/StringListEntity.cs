using System.Collections.Generic;

namespace Devart.Common.Entity
{
  internal abstract class StringListEntity : NamedEntity
  {
    private List<string> items;

    /// <summary>
    /// Starts with an empty list so GetItems never returns null unless SetItems is given null.
    /// </summary>
    protected StringListEntity()
    {
      this.SetItems(new List<string>());
    }

    public List<string> GetItems()
    {
      return this.items;
    }

    public void SetItems(List<string> value)
    {
      this.items = value;
    }
  

    private string table;

    /// <summary>
    /// The table the key or foreign key belongs to (SetTable sets it).
    /// </summary>
    public string GetTable()
    {
      return this.table;
    }

    public void SetTable(string value)
    {
      this.table = value;
    }
  }
}
