/*
 * The data of a provider that its add-in shows and registers: names, version, toolbox tab and
 * components, menu caption, registry key, documentation title and feedback page.
 */
namespace Devart.Common.Addin
{
  internal class b
  {
    /// <summary>Product name, used as the caption of the add-in's messages and dialogs.</summary>
    public string a;
    /// <summary>Menu caption of the provider's commands.</summary>
    public string c;
    /// <summary>Toolbox tab that the components go to.</summary>
    public string d;
    /// <summary>Feedback page of the product.</summary>
    public string e;
    /// <summary>Assembly-qualified names of the components placed on the toolbox.</summary>
    public string[] f;
    /// <summary>Provider name.</summary>
    public string g;
    /// <summary>Connection prefix of the provider's types.</summary>
    public string h;
    /// <summary>Product version.</summary>
    public string i;
    /// <summary>Title of the documentation.</summary>
    public string j;
    /// <summary>Registry key of the product's settings.</summary>
    public string abg;
  }
}
