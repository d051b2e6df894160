/*
 * Declares provider types: internal auto-layout structs that group field-info and update-SQL
 * building state, a container interface for registering providers, event delegates for record
 * updates, data requests, properties, parameters, table names and resolver errors, and option
 * enums. Record options and provider options each exist as plain ordinals and as a bit-flag set,
 * where bit 1 << ordinal carries the same name.
 */
using System;
using System.Runtime.InteropServices;
using Elrevia.Vcl.Variants;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Contnrs;
using Elrevia.Vcl.DBClient;
using Elrevia.Vcl.Provider;
using Elrevia.Vcl.SysUtils;
using Elrevia.Vcl.Printers;
using Elrevia.Vcl.Db;

namespace Elrevia.Vcl.Provider
{
    [StructLayout(LayoutKind.Auto)]
    struct ProviderFieldState
    {
        public TObjectList FieldList;
        public TObjectList CaseList;
        public TObjectList DescList;
        public TDataSet DataSet;
        public TPutFieldInfo[] Info;
    }
    /// <summary>
    /// UpdateCommandState holds every field of UpdateParamsState and UpdateSqlState plus
    /// GenUpdateMode.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    struct UpdateCommandState
    {
        public TUpdateTree Tree;
        public TUpdateMode GenUpdateMode;
        public string Alias;
        public TParams Params;
        public TStrings SQL;
    }
    [StructLayout(LayoutKind.Auto)]
    struct UpdateParamsState
    {
        public TUpdateTree Tree;
        public TParams Params;
    }
    [StructLayout(LayoutKind.Auto)]
    struct UpdateSqlState
    {
        public TUpdateTree Tree;
        public TStrings SQL;
        public TParams Params;
        public string Alias;
    }
    public interface IProviderContainer
    {
        void RegisterProvider(TCustomProvider Prov);
        void UnRegisterProvider(TCustomProvider Prov);
    }
    public delegate void TAfterUpdateRecordEvent(object Sender, TDataSet SourceDS, TCustomClientDataSet DeltaDS, TUpdateKind UpdateKind);
    /// <summary>
    /// Applied is ref, so a handler reads the current value and may set it.
    /// </summary>
    public delegate void TBeforeUpdateRecordEvent(object Sender, TDataSet SourceDS, TCustomClientDataSet DeltaDS, TUpdateKind UpdateKind, ref bool Applied);
    [return: OleVariant]
    public delegate object TDataRequestEvent(object Sender, [OleVariant] object Input);
    /// <summary>
    /// Properties is out, so each handler must assign it before returning.
    /// </summary>
    public delegate void TGetDSProps(object Sender, TDataSet DataSet, [OleVariant] out object Properties);
    public delegate void TGetParamsEvent(TDataSet DataSet, TList Params);
    public enum TGetRecordOption : byte
    {
        grMetaData = 0,
        grReset = 1,
        grXML = 2,
        grXMLUTF8 = 3
    }
    /// <summary>
    /// grXMLUTF8, ordinal 3, becomes bit 8 here; flags combine by OR, e.g. metadata with reset
    /// gives 3.
    /// </summary>
    [Serializable, Flags]
    public enum TGetRecordOptions : byte
    {
        grMetaData = 1,
        grReset = 2,
        grXML = 4,
        grXMLUTF8 = 0x8
    }
    public delegate void TGetTableNameEvent(object Sender, TDataSet DataSet, ref string TableName);
    public delegate void TProviderDataEvent(object Sender, TCustomClientDataSet DataSet);
    public enum TProviderOption : byte
    {
        poFetchBlobsOnDemand = 0,
        poFetchDetailsOnDemand = 1,
        poIncFieldProps = 2,
        poCascadeDeletes = 3,
        poCascadeUpdates = 4,
        poReadOnly = 5,
        poAllowMultiRecordUpdates = 6,
        poDisableInserts = 7,
        poDisableEdits = 8,
        poDisableDeletes = 9,
        poNoReset = 10,
        poAutoRefresh = 11,
        poPropogateChanges = 12,
        poAllowCommandText = 13,
        poRetainServerOrder = 14,
        poUseQuoteChar = 15
    }
    /// <summary>
    /// All sixteen bits of the ushort are used: poUseQuoteChar, ordinal 15, is 32768, so one more
    /// option would need a wider type.
    /// </summary>
    [Serializable, Flags]
    public enum TProviderOptions : ushort
    {
        poFetchBlobsOnDemand = 1,
        poFetchDetailsOnDemand = 2,
        poIncFieldProps = 4,
        poCascadeDeletes = 8,
        poCascadeUpdates = 16,
        poReadOnly = 32,
        poAllowMultiRecordUpdates = 64,
        poDisableInserts = 128,
        poDisableEdits = 256,
        poDisableDeletes = 512,
        poNoReset = 1024,
        poAutoRefresh = 2048,
        poPropogateChanges = 4096,
        poAllowCommandText = 8192,
        poRetainServerOrder = 16384,
        poUseQuoteChar = 32768
    }
    /// <summary>
    /// Response is ref, so a handler sees the incoming value and may replace it with another
    /// TResolverResponse.
    /// </summary>
    public delegate void TResolverErrorEvent(object Sender, TCustomClientDataSet DataSet, EUpdateError E, TUpdateKind UpdateKind, ref TResolverResponse Response);
    public enum TResolverResponse : byte {
        rrSkip = 0,
        rrAbort = 1,
        rrMerge = 2,
        rrApply = 3,
        rrIgnore = 4
    }
}
