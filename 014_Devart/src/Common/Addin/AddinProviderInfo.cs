/*
 * The data of a provider that its add-in shows and registers: names, version, toolbox tab and
 * components, menu caption, registry key, documentation title and feedback page.
 */
namespace Devart.Common.Addin
{
  internal class AddinProviderInfo
  {
    /// <summary>Product name, used as the caption of the add-in's messages and dialogs.</summary>
    public string ProductName;
    /// <summary>Menu caption of the provider's commands.</summary>
    public string MenuCaption;
    /// <summary>Toolbox tab that the components go to.</summary>
    public string ToolboxTab;
    /// <summary>Feedback page of the product.</summary>
    public string FeedbackPage;
    /// <summary>Assembly-qualified names of the components placed on the toolbox.</summary>
    public string[] ComponentTypeNames;
    /// <summary>Provider name.</summary>
    public string ProviderName;
    /// <summary>Connection prefix of the provider's types.</summary>
    public string ConnectionPrefix;
    /// <summary>Product version.</summary>
    public string Version;
    /// <summary>Title of the documentation.</summary>
    public string DocumentationTitle;
    /// <summary>Registry key of the product's settings.</summary>
    public string RegistryKey;
  }
}
