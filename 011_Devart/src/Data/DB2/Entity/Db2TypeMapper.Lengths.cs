/*
 * The lengths DB2TypeMapper gives to unbounded strings and binaries: the largest DBCLOB and
 * BLOB that DB2 allows.
 */
namespace Devart.Data.DB2.Entity
{
	internal partial class DB2TypeMapper
	{
		/// <summary>
		/// DBCLOB holds up to 1 073 741 823 double-byte characters.
		/// </summary>
		internal const int MaxDefaultStringLength = 1073741823;

		/// <summary>
		/// BLOB holds up to 2 147 483 647 bytes.
		/// </summary>
		internal const int MaxDefaultBlobLength = 2147483647;
	}
}
