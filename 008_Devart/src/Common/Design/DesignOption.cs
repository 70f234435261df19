/*
 * Twelve plain option values numbered 0 to 11, with None as zero.
 */
namespace Devart.Common.Design
{
	internal enum DesignOption
	{
		None = 0,
		Basic = 1,
		Advanced = 2,
		Custom = 3,
		Compact = 4,
		Full = 5,
		Minimal = 6,
		Verbose = 7,
		Strict = 8,
		Relaxed = 9,
		Secure = 10,
		Legacy = 11
	}
}
