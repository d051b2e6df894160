/*
 * Declares the COM IClassFactory interface so managed code can call a native class factory through
 * its IUnknown-based vtable. Both methods return the raw HRESULT as an int instead of throwing.
 */
using Elrevia.Delphi;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Windows;
using static Elrevia.Delphi.System.Unit;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Elrevia.Vcl.ActiveX
{
    [
    ComImport,
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    Guid("00000001-0000-0000-C000-000000000046"),
    ]
    public interface IClassFactory 
    {
    /// <summary>
    /// The created object comes back in obj, requested by iid; unkOuter is passed as an IUnknown.
    /// </summary>
    [
    return: HRESULT][PreserveSig][MethodImpl(MethodImplOptions.PreserveSig)]int CreateInstance([MarshalAs(UnmanagedType.IUnknown)] object unkOuter, [MarshalAs(UnmanagedType.LPStruct)] Guid iid, [MarshalAs(UnmanagedType.Interface)] out object obj);
    [
    return: HRESULT][PreserveSig][MethodImpl(MethodImplOptions.PreserveSig)]int LockServer(LongBool fLock);
    };
}
