/*
 * Attribute giving an options page id and the GUID string of the module that creates that page.
 */
namespace Devart.EntityDeveloper.Vs
{
	public class FormattingGroupAttribute : System.Attribute
	{
		public string PageId;
		public string ModuleId;
		public FormattingGroupAttribute(string pageId, string moduleId)
		{
			PageId = pageId;
			ModuleId = moduleId;
		}
	}
}
