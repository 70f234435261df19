/*
 * Three ordered levels, Low, Medium and High, with Low as zero.
 */
namespace Devart.Common.Design
{
	internal enum DesignLevel
	{
		Low = 0,
		Medium = 1,
		High = 2
	}
}
