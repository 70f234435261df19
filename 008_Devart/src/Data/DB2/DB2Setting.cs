/*
 * Three settings, with Auto as the zero default, then Manual, Disabled.
 */
namespace Devart.Data.DB2
{
	internal enum DB2Setting
	{
		Auto = 0,
		Manual = 1,
		Disabled = 2
	}
}
