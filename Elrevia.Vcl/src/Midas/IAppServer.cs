/*
 * Declares a dual COM interface whose calls each name a provider: apply a delta, fetch records,
 * pass data or row requests, list provider names, read parameters and execute a command. OwnerData
 * is ref in five of the seven methods, so its value flows both to the server and back.
 */
using System;
using System.Runtime.InteropServices;
using Elrevia.Vcl.Variants;
using Elrevia.Vcl.DSIntf;

namespace Elrevia.Vcl.Midas
{
    /// <summary>
    /// For a ComImport interface the declared method order must match the COM vtable, so reordering
    /// or inserting members breaks calls.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual), Guid("1AEFCC20-7A24-11D2-98B0-C69BEB4B5B6D")]
    public interface IAppServer
    {
        [return: OleVariant]
        object AS_ApplyUpdates([In] string ProviderName, [OleVariant] object Delta, int MaxErrors, out int ErrorCount, [OleVariant] ref object OwnerData);
        TVarArrayData AS_GetRecords([In] string ProviderName, int Count, out int RecsOut, int Options, [In] string CommandText, [OleVariant] ref object Params, [OleVariant] ref object OwnerData);
        [return: OleVariant]
        object AS_DataRequest([In] string ProviderName, [OleVariant] object Data);
        [return: OleVariant]
        object AS_GetProviderNames();
        [return: OleVariant]
        object AS_GetParams([In] string ProviderName, [OleVariant] ref object OwnerData);
        [return: OleVariant]
        object AS_RowRequest([In] string ProviderName, [OleVariant] object Row, int RequestType, [OleVariant] ref object OwnerData);
        void AS_Execute([In] string ProviderName, [In] string CommandText, [OleVariant] ref object Params, [OleVariant] ref object OwnerData);
    }
}
