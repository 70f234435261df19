/*
 * Declares a COM-imported enumerator of GUIDs in the usual Next, Skip, Reset and Clone shape;
 * members must keep this order, since interop binds them to the native vtable by position.
 */
namespace Devart.EntityDeveloper.Vs
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	using Microsoft.VisualStudio.OLE.Interop;

	[ComImport]
	[Guid("BEC804F7-F5DE-4F3E-8EBB-DAB26649F33F")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsEnumGuids
	{
        /// <summary>
        /// PreserveSig hands back the raw HRESULT instead of throwing, so a short read is a return
        /// value; rgelt needs room for celt GUIDs and pceltFetched says how many were written.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		int Next([In][ComAliasName("OLE.ULONG")] uint celt, [Out][MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] Guid[] rgelt, [Out][ComAliasName("OLE.ULONG")] out uint pceltFetched);

        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		int Skip([In][ComAliasName("OLE.ULONG")] uint celt);

        /// <summary>
        /// Without PreserveSig, a failed HRESULT is thrown as an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
		void Reset();

        [MethodImpl(MethodImplOptions.InternalCall)]
		void Clone([Out][MarshalAs(UnmanagedType.Interface)] out IVsEnumGuids ppEnum);
	}
}
