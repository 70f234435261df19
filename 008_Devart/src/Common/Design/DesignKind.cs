/*
 * Eight kinds of database object, numbered 0 to 7, from tables to schemas.
 */
namespace Devart.Common.Design
{
	internal enum DesignKind
	{
		Table = 0,
		View = 1,
		Procedure = 2,
		Function = 3,
		Index = 4,
		Key = 5,
		Column = 6,
		Schema = 7
	}
}
