/*
 * Three design actions: a zero default, insert and update.
 */
namespace Devart.Common.Design
{
	internal enum DesignAction
	{
		Default2 = 0,
		Insert = 1,
		Update = 2
	}
}
