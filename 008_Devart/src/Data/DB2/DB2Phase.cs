/*
 * Four ordered phases, Init through Complete, numbered 0 to 3.
 */
namespace Devart.Data.DB2
{
	internal enum DB2Phase
	{
		Init = 0,
		Prepare = 1,
		Execute = 2,
		Complete = 3
	}
}
