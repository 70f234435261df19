/*
 * Declares string keys for resource lookups on top of the base resource class; each constant's
 * value equals its own name.
 */
using System.Resources;

namespace Devart.EntityDeveloper.Vs {
    internal class Res : Devart.Common.Res {
		
		internal const string LanguageNotSupported = "LanguageNotSupported";
		
		internal const string WizardExpectedValidItem = "WizardExpectedValidItem";

		internal const string UnableLocateEntityDeveloper = "UnableLocateEntityDeveloper";

		internal const string GetResourceManagerFailed = "GetResourceManagerFailed";
	}
}
