namespace Devart.EntityDeveloper.Vs
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	using Microsoft.VisualStudio.Shell.Interop;
	using Microsoft.VisualStudio.OLE.Interop;

	/// <summary>
	/// Local declaration of the shell interface. Members must stay in the same vtable order as the
	/// native one, including GetOpenFileNameViaDlgEx2 first.
	/// </summary>
	[Guid("2B70EA30-51F2-48BB-ABA8-051946A37283")]
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsUIShell5
	{
		/// <summary>
		/// openFileName is an array so the struct can be marshaled in and out; the dialog writes
		/// its results back into it.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		void GetOpenFileNameViaDlgEx2([In][Out][MarshalAs(UnmanagedType.LPArray)][ComAliasName("VsShell.VSOPENFILENAMEW")] VSOPENFILENAMEW[] openFileName,
			[In][MarshalAs(UnmanagedType.LPWStr)][ComAliasName("OLE.LPCOLESTR")] string HelpTopic,
			[In][MarshalAs(UnmanagedType.LPWStr)][ComAliasName("OLE.LPCOLESTR")] string openButtonLabel);

		/// <summary>
		/// Microsoft.VisualStudio.Shell.Interop.IVsUIShell5.GetThemedColor
		/// </summary>
		/// <param name="colorCategory">[in] Unique GUID identifying the tools options color page, as defined by the respective package</param>
		/// <param name="colorName">[in] Color name of the requested element on the tools options color page</param>
		/// <param name="colorType">[in] THEMEDCOLORTYPE. RGB value of the requested color type, as a VS_RGBREF</param>
		/// <returns>RGB value of the requested color element of the specified color type</returns>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: ComAliasName("Microsoft.VisualStudio.Shell.Interop.VS_RGBA")]
		uint GetThemedColor([In][ComAliasName("OLE.REFGUID")] ref Guid colorCategory, [In][MarshalAs(UnmanagedType.LPWStr)][ComAliasName("OLE.LPCOLESTR")] string colorName, 
			[In][ComAliasName("Microsoft.VisualStudio.Shell.Interop.THEMEDCOLORTYPE")] uint colorType);

		/// <summary>
		/// Returned as a BSTR, which the marshaler turns into a managed string and frees.
		/// </summary>
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		string GetKeyBindingScope([In][ComAliasName("OLE.REFGUID")] ref Guid keyBindingScope);

		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		IVsEnumGuids EnumKeyBindingScopes();

        [MethodImpl(MethodImplOptions.InternalCall)]
		bool ThemeWindow([In] IntPtr hwnd);
	}

	/// <summary>
	/// Values 0 and 1 are passed as the colorType argument of GetThemedColor.
	/// </summary>
	public enum __THEMEDCOLORTYPE
	{
		TCT_Background,
		TCT_Foreground
	}
}
