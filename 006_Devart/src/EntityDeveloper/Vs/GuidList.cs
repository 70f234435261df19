/*
 * Holds the editor factory GUID as a const string, usable in attribute arguments.
 */
namespace Devart.EntityDeveloper.Vs
{
	internal static class GuidList
	{
		public const string EditorFactoryGuid = "D1C89D2C-11E3-450e-89A0-52F033B04DAC";
	}
}
