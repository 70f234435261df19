/* EdUtils members the configuration writers call before they write a file. */
namespace Devart.EntityDeveloper.Vs
{
	using global::EntityDeveloper;

	internal static partial class EdUtils
	{
		/// <summary>
		/// Makes a file writable (a file from source control can be read-only).
		/// </summary>
		internal static void MakeFileWritable(string fileName)
		{
			ModelUtils.CleanReadOnlyAttribute(fileName);
		}

		/// <summary>
		/// Readies a file for writing: makes it writable.
		/// </summary>
		internal static void PrepareFileForWrite(string fileName)
		{
			MakeFileWritable(fileName);
		}
	}
}
