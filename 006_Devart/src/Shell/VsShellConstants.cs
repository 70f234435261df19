/*
 * Gathers shell-related values: string keys, a project item state value, eight fixed GUIDs,
 * negative result codes, an enabled flag and a name placeholder. Const members are copied into
 * callers at compile time, while static readonly ones are read when used; the GUIDs are built by a
 * constructor call, which a const cannot hold.
 */
namespace Devart.Shell
{
	using System;
	using Microsoft.VisualStudio.Shell;

	using Devart.Shell;
	using EnvDTE;
	using Microsoft.VisualStudio;
	using Microsoft.VisualStudio.Shell.Interop;

	internal static class VsShellConstants
	{
		internal const string CoreEditorKey = "VsCoreEditor";

		internal const string DocumentKey = "VsDocument";

		internal static readonly uint ActiveProjectItemState = 256u;

		internal static readonly Guid Guid8 = new Guid("115C9714-2545-4144-9D1A-ED01FE7ECCB0");

		internal static readonly Guid Guid1 = new Guid("2A69E870-D835-4d97-9C0E-E45C0F09C863");

		internal static readonly Guid Guid2 = new Guid("601E39AB-065B-4b6a-8F72-F268BE02BB2A");

		internal static readonly Guid Guid3 = new Guid("C0414359-4197-4f96-B7A4-3BF14B733267");

		internal static readonly Guid Guid4 = new Guid("4D5C3021-D45E-4b66-B754-F8BD71B2E1C6");

		internal static readonly Guid Guid5 = new Guid("1D139553-F40E-4feb-B19D-74778CFCEEAD");

		internal static readonly Guid Guid6 = new Guid("CB35EC5A-9FB2-4cb6-BB0B-A21451569A37");

		internal static readonly Guid Guid7 = new Guid("f6819a78-a205-47b5-be1c-675b3c7f0b8e");

		#region Internal consts

		internal const string NamePlaceholder = "<name>";

		/// <summary>
		/// Each result code's name repeats its magnitude, so ResultCode4010 holds -4010; the sign
		/// is not part of the name.
		/// </summary>
		internal const int ResultCode4010 = -4010;

		internal const int ResultCode4011 = -4011;

		internal const int ResultCode4012 = -4012;

		internal const int ResultCode4015 = -4015;

		internal const int EnabledFlag = 1;

		/// <summary>
		/// These keys are static readonly, while CoreEditorKey and DocumentKey are const; either
		/// kind compares by string value.
		/// </summary>
		internal static readonly string ServiceProviderKey = "ServiceProvider";

		internal static readonly string LastDebugDocumentMonikerKey = "LastDebugDocumentMoniker";

		internal static readonly string SelectedProjectItemsCountKey = "SelectedProjectItemsCount";

		#endregion
	}
}
