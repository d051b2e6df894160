/*
 * Static helpers that sit between the dataset and parameter classes and a native SQL driver
 * interface. SetQueryParams and SetProcedureParams walk a parameter list, turn each field type
 * into a driver type code through FldTypeMap and FldSubTypeMap, copy each value into an unmanaged
 * buffer and pass it to ISQLCommand_setParameter, freeing the buffer after each parameter.
 * GetDriverRegistryFile and GetConnectionRegistryFile find configuration files through the
 * registry, or fall back to the executable's folder, and GetProfileString reads one value from
 * such an ini file. The static constructor builds DbxError, runs the class constructors of the
 * units this code uses, registers Finalization and then creates the shared SQLResources object,
 * which Finalization later frees.
 */
namespace Elrevia.Vcl.SqlExpr {
    using Elrevia.Delphi;
    using Elrevia.Delphi.System;
    using Elrevia.Vcl;
    using Elrevia.Vcl.DBCommon;
    using Elrevia.Vcl.DBXpress;
    using Elrevia.Vcl.Db;
    using Elrevia.Vcl.FMTBcd;
    using Elrevia.Vcl.SqlConst;
    using Elrevia.Vcl.SqlTimSt;
    using Elrevia.Vcl.SysUtils;
    using Elrevia.Vcl.Variants;
    using Elrevia.Vcl.Windows;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using Elrevia.Vcl.Classes;
    using Elrevia.Vcl.IniFiles;
    using Elrevia.Vcl.Registry;
    using Elrevia.Vcl.StrUtils;
    
    public partial class Unit
    {
        /// <summary>
        /// Shared resource manager, created by InitSQLResources from the static constructor and
        /// freed and set to null by Finalization.
        /// </summary>
        internal static TSQLResourceMgr SQLResources;
        /// <summary>
        /// Message strings read from the resource constants, in a fixed order; reordering the list
        /// changes which message any given index yields.
        /// </summary>
        internal static readonly string[] DbxError;
        
        /// <summary>
        /// Runs the setup steps in order: the message table, the dependent class constructors, the
        /// finalization hook, and last the shared resource manager.
        /// </summary>
        static Unit()
        {
            DbxError = (new string [] {
                        Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SNOERROR"),
                        Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SWARNING"),
                        Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SNOMEMORY"),
                        Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SINVALIDFLDTYPE"),
                        Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SINVALIDHNDL"),
                        Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SNOTSUPPORTED"),
                        Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SINVALIDTIME"),
                        Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SINVALIDXLATION"),
                        Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SOUTOFRANGE"),
                        Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SINVALIDPARAM"),
                        Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SEOF"),
                        Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SSQLPARAMNOTSET"),
                        Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SINVALIDUSRPASS"),
                        Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SINVALIDPRECISION"),
                        Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SINVALIDLEN"),
                        Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SINVALIDXISOLEVEL"),
                        Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SINVALIDTXNID"),
                        Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SDUPLICATETXNID"),
                        Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SDRIVERRESTRICTED"),
                        Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SLOCALTRANSACTIVE"),
                        Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SMULTIPLETRANSNOTENABLED"),
                        Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SCONNECTIONFAILED"),
                        Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SDRIVERINITFAILED"),
                        Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SOPTLOCKFAILED"),
                        Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SINVALIDREF"),
                        Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SNOTABLE")});
            // These calls force the class constructors of the listed units to run now, before this
            // unit's own resources are created below.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Delphi.System.Unit).TypeHandle);
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Windows.Unit).TypeHandle);
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.SysUtils.Unit).TypeHandle);
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Variants.Unit).TypeHandle);
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Classes.Unit).TypeHandle);
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Contnrs.Unit).TypeHandle);
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Db.Unit).TypeHandle);
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.DBCommon.Unit).TypeHandle);
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.DBXpress.Unit).TypeHandle);
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.SqlTimSt.Unit).TypeHandle);
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.SqlConst.Unit).TypeHandle);
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.DBConsts.Unit).TypeHandle);
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Registry.Unit).TypeHandle);
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.IniFiles.Unit).TypeHandle);
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Math.Unit).TypeHandle);
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.DBConnAdmin.Unit).TypeHandle);
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.FMTBcd.Unit).TypeHandle);
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.StrUtils.Unit).TypeHandle);
            // Registers Finalization through the runtime helper so SQLResources can be released at
            // shutdown.
            Elrevia.Delphi.System.Unit.bhn(new _FinalizeHandler(Finalization));
            InitSQLResources();
        }
        
        /// <summary>
        /// Driver type codes indexed by (int)TFieldType; there are 38 entries. A code of 0, found
        /// at indexes 0, 32, 33 and 34, makes both parameter setters raise the no-parameter-value
        /// error.
        /// </summary>
        public static readonly byte[] FldTypeMap = {0, 1, 5, 6, 12, 4, 7, 7, 8, 2, 10, 11, 9, 15, 6, 3, 3, 3, 3, 3, 3, 3, 17, 1, 1, 18, 20, 21, 22, 23, 3, 3, 0, 0, 0, 1, 24, 25};
        
        /// <summary>
        /// Subtypes indexed by (int)TFieldType like FldTypeMap, read only when the mapped code is 1
        /// or 3. For example, index 15 maps to code 3 and subtype 23.
        /// </summary>
        public static readonly ushort[] FldSubTypeMap = {0, 0, 0, 0, 0, 0, 0, 21, 0, 0, 0, 0, 0, 0, 29, 23, 22, 26, 24, 25, 27, 28, 0, 31, 32, 0, 0, 0, 0, 0, 34, 33, 0, 0, 0, 0, 0, 0};
        
        /// <summary>
        /// Reads the "Driver Registry File" setting, falling back to dbxdrivers.ini beside the
        /// executable; see GetRegistryFile.
        /// </summary>
        public static string GetDriverRegistryFile([DefaultParameterValue(false)] bool DesignMode)
        {
            return GetRegistryFile("Driver Registry File", "dbxdrivers.ini", DesignMode);
        }
        
        /// <summary>
        /// Same lookup as GetDriverRegistryFile, but for the connection setting and the
        /// dbxconnections.ini fallback.
        /// </summary>
        public static string GetConnectionRegistryFile([DefaultParameterValue(false)] bool DesignMode)
        {
            return GetRegistryFile("Connection Registry File", "dbxconnections.ini", DesignMode);
        }
        
        /// <summary>
        /// Frees every SPParamDesc in the list, then the list itself, and leaves the caller's
        /// variable null; a null list does nothing.
        /// </summary>
        public static void FreeProcParams(ref TList ProcParams)
        {
            if (ProcParams != null) {
                int I = 0;
                for (int stop = ProcParams.Count - 1; I <= stop; I++) {
                    SPParamDesc Param = ProcParams[I] as SPParamDesc;
                    TObjectHelper.Free(Param);
                }
                // FreeAndNil takes a ref object, and C# cannot pass a ref TList there, so the list
                // goes through an object local and the nulled value is copied back.
                object List = ProcParams;
                SysUtils.Unit.FreeAndNil(ref List);
                ProcParams = List as TList;
            }
        }
        
        /// <summary>
        /// Appends one TParam to Params for each descriptor in ProcParams, in list order, copying
        /// the name, the argument type (cast from iArgType) and the data type.
        /// </summary>
        public static void LoadParamListItems(TParams Params, TList ProcParams)
        {
            int I = 0;
            TParam Param;
            SPParamDesc Description;
            for (int stop = ProcParams.Count - 1; I <= stop; I++) {
                Description = ProcParams[I] as SPParamDesc;
                Param = Params.Add() as TParam;
                Param.Name = Description.szName;
                Param.ParamType = (TParamType)Description.iArgType;
                Param.DataType = Description.iDataType;
                // Only non-input parameters take their size from the descriptor's iLen; input
                // parameters keep the size Params.Add gave them.
                if (Param.ParamType != Vcl.Db.TParamType.ptInput) {
                    Param.Size = (int)Description.iLen;
                }
            }
        }
        
        /// <summary>
        /// Asks the connection's driver for the quoted form of Name and returns it as a string. Any
        /// nonzero status from either option call is passed to DS.SQLError.
        /// </summary>
        internal static string AddQuoteCharToObjectName(TCustomSQLDataSet DS, string Name, string Q)
        {
            string Result;
            ushort R;
            Result = "";
            // The name goes in through one connection option and the result is read back through
            // another on the same connection, in that order.
            R = Elrevia.Vcl.DBXpress.Unit.ISQLConnection_SetOption(DS.GetInternalConnection().FISQLConnection, TSQLConnectionOption.eConnQualifiedName, Name);
            if (R != 0) {
                DS.SQLError(R, TSQLExceptionType.exceptConnection);
            }
            short Size;
            IntPtr DsbPtr;
            // A fixed 256-byte unmanaged buffer receives the quoted name. It is freed in the
            // finally block even when SQLError throws.
            DsbPtr = Marshal.AllocHGlobal(256);
            try {
                // The buffer is zeroed before the driver writes into it.
                Elrevia.Vcl.DBCommon.Unit.InitializeBuffer(DsbPtr, 256, 0);
                R = Elrevia.Vcl.DBXpress.Unit.ISQLConnection_GetOption(DS.GetInternalConnection().FISQLConnection, TSQLConnectionOption.eConnQuotedObjectName, DsbPtr, (short)256, out Size);
                if (R != 0) {
                    DS.SQLError(R, TSQLExceptionType.exceptConnection);
                }
                // Exactly Size bytes, as reported by the driver, are converted as ANSI text.
                Result = Marshal.PtrToStringAnsi(DsbPtr, (int)Size);
            }
            finally {
                Marshal.FreeHGlobal(DsbPtr);
            }
            return Result;
        }
        
        /// <summary>
        /// Maps positions to TFieldType, with 26 entries. Some positions share a type: positions 6
        /// and 13 both give ftInteger, and 18 and 19 both give ftLargeint.
        /// </summary>
        public static readonly TFieldType[] DataTypeMap = {TFieldType.ftUnknown, TFieldType.ftString, TFieldType.ftDate, TFieldType.ftBlob, TFieldType.ftBoolean, TFieldType.ftSmallint, TFieldType.ftInteger, TFieldType.ftFloat, TFieldType.ftBCD, TFieldType.ftBytes, TFieldType.ftTime, TFieldType.ftDateTime, TFieldType.ftWord, TFieldType.ftInteger, TFieldType.ftUnknown, TFieldType.ftVarBytes, TFieldType.ftUnknown, TFieldType.ftCursor, TFieldType.ftLargeint, TFieldType.ftLargeint, TFieldType.ftADT, TFieldType.ftArray, TFieldType.ftReference, TFieldType.ftDataSet, TFieldType.ftTimeStamp, TFieldType.ftFMTBcd};
        
        /// <summary>
        /// Turns the TTableScopes set into a bit mask: table 1, view 2, system table 4, synonym 8.
        /// For example, {tsTable, tsView} gives 1 | 2 = 3, and an empty set gives 0.
        /// </summary>
        internal static uint GetTableScope(TTableScopes Scope)
        {
            uint Result;
            Result = 0;
            if ((Scope & TTableScopes.tsTable) != 0) {
                Result = Result | 1;
            }
            if ((Scope & TTableScopes.tsView) != 0) {
                Result = Result | 2;
            }
            if ((Scope & TTableScopes.tsSysTable) != 0) {
                Result = Result | 4;
            }
            if ((Scope & TTableScopes.tsSynonym) != 0) {
                Result = Result | 8;
            }
            return Result;
        }
        
        /// <summary>
        /// Maps positions to blob-related TFieldType values, with 15 entries; several positions
        /// fall back to ftBlob.
        /// </summary>
        public static readonly TFieldType[] BlobTypeMap = {TFieldType.ftMemo, TFieldType.ftBlob, TFieldType.ftFmtMemo, TFieldType.ftParadoxOle, TFieldType.ftGraphic, TFieldType.ftDBaseOle, TFieldType.ftTypedBinary, TFieldType.ftBlob, TFieldType.ftBlob, TFieldType.ftBlob, TFieldType.ftBlob, TFieldType.ftOraClob, TFieldType.ftOraBlob, TFieldType.ftBlob, TFieldType.ftBlob};
        
        /// <summary>
        /// Reads the string value named Setting from a fixed key under a registry root opened
        /// read-only. The TRegistry object is freed in the finally block whether or not the key
        /// opens.
        /// </summary>
        internal static string GetRegistryFile(string Setting, string Default, bool DesignMode)
        {
            string Result;
            TRegistry Registry;
            Result = "";
            Registry = new TRegistry();
            try {
                Registry.RootKey = 0x80000001;
                if (Registry.OpenKeyReadOnly(@"\Software\Elrevia\BDS\dbExpress")) {
                    Result = Registry.ReadString(Setting);
                }
            }
            finally {
                Registry.Free();
            }
            // If the key is missing or the value is empty, the result is the executable's
            // directory from ParamStr(0), then a directory separator, then Default.
            if (Result == "") {
                Result = Elrevia.Vcl.SysUtils.Unit.ExtractFileDir(Elrevia.Delphi.System.Unit.ParamStr(0)) + global::System.IO.Path.DirectorySeparatorChar + Default;
            }
            return Result;
        }
        
        /// <summary>
        /// Returns the blob length of field FieldNo in the current row and stores it in
        /// DataSet.CurrentBlobSize. At Eof the result is 0 and is still stored.
        /// </summary>
        internal static uint GetBlobSize(TCustomSQLDataSet DataSet, int FieldNo)
        {
            uint Result;
            LongBool IsNull = default(LongBool);
            ushort R;
            Result = 0;
            if (!DataSet.Eof) {
                // With MaxBlobSize of 0 the method returns 0 at once, without calling the cursor
                // and without updating CurrentBlobSize.
                if (DataSet.MaxBlobSize == 0) {
                    return Result;
                }
                R = Elrevia.Vcl.DBXpress.Unit.ISQLCursor_getBlobSize(DataSet.FSQLCursor, (ushort)FieldNo, ref Result, ref IsNull);
                if (R != 0) {
                    DataSet.SQLError(R, TSQLExceptionType.exceptCursor);
                }
                // A null blob counts as size 0, whatever length the cursor reported.
                if ((int)IsNull != 0) {
                    Result = 0;
                }
            }
            DataSet.CurrentBlobSize = Result;
            return Result;
        }
        
        /// <summary>
        /// Rewrites SQL by replacing each piece found between NextPiece positions with " ? ".
        /// TestStatement is the copy being scanned, and Result receives the replacements.
        /// </summary>
        internal static string FixParams(string SQL, int Count, string QuoteChar)
        {
            string Result;
            int FirstPos;
            char Quote;
            string TestStatement;
            int CurPos;
            string CurParam;
            Result = SQL;
            FirstPos = 0;
            Quote = '\0';
            TestStatement = SQL;
            // The quote character is the first character of QuoteChar. If QuoteChar is empty, or
            // starts with NUL or a space, a single quote is used instead.
            if (QuoteChar.Length > 0) {
                Quote = QuoteChar[0];
            }
            if (Quote == '\0' || Quote == ' ') {
                Quote = '\'';
            }
            // A position of 0 from NextPiece means nothing was found, so SQL comes back unchanged.
            FirstPos = NextPiece(TestStatement, false, Quote, false);
            if (FirstPos > 0) {
                do {
                    // TestStatement is rebuilt from FirstPos + 1 over the remaining length, so the
                    // next NextPiece search works on that text.
                    TestStatement = Elrevia.Delphi.System.Unit.bha(TestStatement, FirstPos + 1, ((TestStatement != null ? TestStatement.Length : 0)) - FirstPos);
                    CurPos = NextPiece(TestStatement, false, Quote, true);
                    // With no end position found, the whole remaining TestStatement is taken as
                    // the piece to replace.
                    if (CurPos == 0) {
                        CurParam = Elrevia.Delphi.System.Unit.bha(TestStatement, 1, TestStatement != null ? TestStatement.Length : 0);
                    }
                    else {
                        CurParam = Elrevia.Delphi.System.Unit.bha(TestStatement, 1, CurPos - 1);
                    }
                    // The replacement is done in Result, which still holds the full statement,
                    // with no replace flags set.
                    Result = Elrevia.Vcl.SysUtils.Unit.StringReplace(Result, CurParam, @" ? ", new TReplaceFlags());
                    FirstPos = NextPiece(TestStatement, false, Quote, false);
                } while (FirstPos > 0);
            }
            return Result;
        }
        
        /// <summary>
        /// Loads IniFileName into memory, reads the lines of Section as name=value pairs, and
        /// returns the value for Setting.
        /// </summary>
        internal static string GetProfileString(string Section, string Setting, string IniFileName)
        {
            TStrings List;
            List = new TStringList();
            try {
                TMemIniFile IniFile;
                IniFile = new TMemIniFile(IniFileName);
                IniFile.ReadSectionValues(Section, List);
                try {
                    // Returning from inside the try still runs both finally blocks, so the ini
                    // object and the list are freed first.
                    return List.get_Values(Setting);
                }
                finally {
                    IniFile.Free();
                }
            }
            finally {
                List.Free();
            }
        }
        
        /// <summary>
        /// Copies Param's value into Buffer through Param.GetData; a zero Buffer does nothing.
        /// </summary>
        internal static void GetParamData(TParam Param, IntPtr Buffer, [In] IntPtr DrvLocale)
        {
            if (Buffer != IntPtr.Zero) {
                switch (Param.DataType) {
                    case TFieldType.ftString:
                    case TFieldType.ftMemo:
                    case TFieldType.ftFixedChar:
                        // For ftString, ftMemo and ftFixedChar, NativeStr is first set from the
                        // variant value's string form, and then GetData is called.
                        Param.NativeStr = Elrevia.Vcl.Variants.Unit.VarToStr(Param.Value);
                        Param.GetData(Buffer);
                        break;
                    default:
                        Param.GetData(Buffer);
                        break;
                }
            }
        }
        
        /// <summary>
        /// Counts the members of the structured parameter at Index and records where each member
        /// sits relative to its parent. Entries after Index that share the parent's iParamNum are
        /// its members; the first entry with a different iParamNum ends the scan.
        /// </summary>
        internal static void CalcUnits([In] TParams Params, [In] TList ProcParams, [In] int Index, ref SPParamDesc pArgDesc, ref ushort[] ChildPos)
        {
            int I;
            SPParamDesc ArgDesc;
            // iUnits1 counts direct members only. iUnits2 also adds every nested member's own
            // iUnits2. Both are written onto the shared descriptor object.
            I = Index + 1;
            pArgDesc.iUnits1 = 0;
            pArgDesc.iUnits2 = 0;
            while (I < Params.Count) {
                ArgDesc = ProcParams[I] as SPParamDesc;
                if (ArgDesc.iParamNum != pArgDesc.iParamNum) {
                    break;
                }
                pArgDesc.iUnits1++;
                pArgDesc.iUnits2++;
                // ChildPos holds the distance from the direct parent. Example: a parent at 0 with
                // members at 1 and 2 gives ChildPos[1] = 1, ChildPos[2] = 2 and iUnits1 = iUnits2
                // = 2, and the entry at 3 with another iParamNum stops the scan.
                ChildPos[I] = (ushort)(I - Index);
                if (ArgDesc.iDataType == TFieldType.ftADT) {
                    CalcUnits(Params, ProcParams, I, ref ArgDesc, ref ChildPos);
                    pArgDesc.iUnits2 += ArgDesc.iUnits2;
                    I += ArgDesc.iUnits2 + 1;
                }
                else {
                    I++;
                }
            }
        }
        
        /// <summary>
        /// Binds stored-procedure parameters. Params and ProcParams must line up by index, one
        /// descriptor per parameter, and a structured parameter must come before its members so
        /// that ChildPos is filled before the members are bound.
        /// </summary>
        internal static void SetProcedureParams([In] TSQLConnection Sender, [In] IntPtr Command, [In] TParams Params, TList ProcParams)
        {
            int P;
            ushort R;
            ushort Size;
            ushort SubType;
            ushort DataType;
            uint i;
            ushort[] ChildPos;
            IntPtr Data;
            TBcd Bcd;
            IntPtr DrvLocale;
            int dojaDataSize;
            SPParamDesc ArgDesc;
            int IsBlank;
            // ChildPos stays 0 for top-level parameters. CalcUnits fills it in for members of
            // codes 20 and 21.
            ChildPos = new ushort [Params.Count];
            Size = 0;
            Data = IntPtr.Zero;
            DrvLocale = IntPtr.Zero;
            for (int I1 = 0; I1 < Params.Count; I1++) {
                try {
                    // Data is reset on each pass so the finally block never frees the previous
                    // parameter's buffer a second time.
                    Data = IntPtr.Zero;
                    // Unknown parameter types are changed to input on the caller's TParam.
                    if (Params[I1].ParamType == Vcl.Db.TParamType.ptUnknown) {
                        Params[I1].ParamType = Vcl.Db.TParamType.ptInput;
                    }
                    i = (uint)I1 + 1;
                    // The code from the TParam's own type selects the subtype and catches unmapped
                    // types. DataType is then replaced with the code for the descriptor's type.
                    DataType = FldTypeMap[(int)Params[I1].DataType];
                    SubType = 0;
                    if (DataType == 1 || DataType == 3) {
                        SubType = FldSubTypeMap[(int)Params[I1].DataType];
                    }
                    else if (DataType == 0) {
                        Elrevia.Vcl.Db.Unit.DatabaseErrorFmt(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SNoParameterValue"), new object[] {Params[I1].Name}, null);
                    }
                    ArgDesc = ProcParams[I1] as SPParamDesc;
                    dojaDataSize = (int)ArgDesc.iLen;
                    DataType = FldTypeMap[(int)ArgDesc.iDataType];
                    // Output parameters take their buffer length from the descriptor's iLen,
                    // because they have no value to measure yet.
                    if (Params[I1].ParamType != Vcl.Db.TParamType.ptOutput) {
                        P = Params[I1].GetDataSize();
                    }
                    else {
                        P = (int)ArgDesc.iLen;
                    }
                    // A null input is sent as blank with no buffer. A length of zero or less goes
                    // to the else branch at the end instead.
                    if (Params[I1].ParamType == Vcl.Db.TParamType.ptInput && Params[I1].IsNull) {
                        IsBlank = 1;
                    }
                    else if (P > 0) {
                        IsBlank = 0;
                        Data = Marshal.AllocHGlobal(P);
                        if (Params[I1].ParamType != Vcl.Db.TParamType.ptOutput) {
                            GetParamData(Params[I1], Data, DrvLocale);
                        }
                        else {
                            // Output buffers are zero-filled so the driver starts from a cleared
                            // buffer.
                            for (int I = 0; I < P; I++) {
                                Marshal.WriteByte(Data, I, (byte)0);
                            }
                        }
                        // An input parameter's Size is reset to 0 before it is bound.
                        if (Params[I1].ParamType == Vcl.Db.TParamType.ptInput) {
                            Params[I1].Size = 0;
                        }
                        // Output parameters send a data size of 0, except code 7, which still
                        // needs its 4- or 8-byte width below.
                        if (Params[I1].ParamType == Vcl.Db.TParamType.ptOutput && DataType != 7) {
                            dojaDataSize = 0;
                        }
                        else {
                            switch (DataType) {
                                case 1:
                                case 3:
                                case 9:
                                case 15:
                                    dojaDataSize = P;
                                    Size = 0;
                                    // An in/out parameter whose buffer P is larger than its Size
                                    // is grown. For example, P = 11 gives Size 10 for code 1, 9
                                    // for code 15, and 11 for codes 3 and 9.
                                    if (Params[I1].ParamType == Vcl.Db.TParamType.ptInputOutput && P > Params[I1].Size) {
                                        if (DataType == 15) {
                                            Params[I1].Size = P - 2;
                                        }
                                        else if (DataType == 1) {
                                            Params[I1].Size = P - 1;
                                        }
                                        else {
                                            Params[I1].Size = P;
                                        }
                                    }
                                    break;
                                case 7:
                                    // Code 7 sends 4 bytes when Precision is 4, and 8 bytes
                                    // otherwise.
                                    if (Params[I1].Precision == 4) {
                                        dojaDataSize = 4;
                                    }
                                    else {
                                        dojaDataSize = 8;
                                    }
                                    break;
                                // Codes 8 and 25 are both sent as 8.
                                case 8:
                                case 25:
                                    DataType = 8;
                                    // With no Size set, precision and scale come from the value
                                    // itself. Precision goes into Params[I1].Size, and scale is
                                    // the low six bits of SignSpecialPlaces.
                                    if (Params[I1].Size == 0) {
                                        Bcd = ReadBcdFromBuffer(Data);
                                        Bcd.CloneFraction();
                                        Params[I1].Size = Bcd.Precision;
                                        Size = (byte)(Bcd.SignSpecialPlaces & 0x3f);
                                    }
                                    else {
                                        Size = (ushort)(Params[I1].NumericScale);
                                    }
                                    break;
                                case 20:
                                case 21:
                                    // For codes 20 and 21, CalcUnits records member counts on
                                    // ArgDesc and child positions for the members that follow.
                                    CalcUnits(Params, ProcParams, I1, ref ArgDesc, ref ChildPos);
                                    dojaDataSize = P;
                                    break;
                            }
                        }
                    }
                    else {
                        // Codes 20 and 21 with no data raise an error; any other type is sent as
                        // blank.
                        if (DataType >= 20 && DataType < 22) {
                            Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SObjectTypenameRequired"), null);
                        }
                        IsBlank = 1;
                    }
                    // For a member, the parameter number is its own 1-based index minus ChildPos.
                    // Example: a member at 0-based index 2 with ChildPos 1 is sent as number 3 − 1
                    // = 2, its parent's number, with child position 1.
                    R = Elrevia.Vcl.DBXpress.Unit.ISQLCommand_setParameter(Command, (ushort)(i - ChildPos[I1]), ChildPos[I1], (TSTMTParamType)ArgDesc.iArgType, DataType, SubType, Params[I1].Size, Size, (uint)dojaDataSize, Data, IsBlank);
                    if (R != 0) {
                        Sender.SQLError(R, TSQLExceptionType.exceptConnection, IntPtr.Zero);
                    }
                }
                finally {
                    // Each parameter's buffer is freed right after setParameter returns or throws.
                    if (Data != IntPtr.Zero) {
                        Marshal.FreeHGlobal(Data);
                    }
                }
            }
        }
        
        /// <summary>
        /// Copies 34 bytes from Buffer into a TBcd; Buffer must hold at least that many bytes.
        /// </summary>
        internal static TBcd ReadBcdFromBuffer(IntPtr Buffer)
        {
            TBcd Result;
            byte[] Buff;
            Buff = new byte [34];
            Marshal.Copy(Buffer, Buff, 0, 34);
            Result = TBcd.FromBytes(Buff);
            Result.CloneFraction();
            return Result;
        }
        
        /// <summary>
        /// Rewrites a 34-byte TBcd in place at BcdData, normalized to Precision and Scale; a zero
        /// pointer does nothing.
        /// </summary>
        internal static void NormalizeBcdData(IntPtr BcdData, ushort Precision, ushort Scale)
        {
            TBcd Bcd;
            byte[] Buff;
            if (BcdData != IntPtr.Zero) {
                // Precision is capped at 32; for example, 40 becomes 32.
                if (Precision > 32) {
                    Precision = 32;
                }
                Buff = new byte [34];
                Marshal.Copy(BcdData, Buff, 0, 34);
                Bcd = TBcd.FromBytes(Buff);
                Bcd.CloneFraction();
                // When SignSpecialPlaces is 38, a Scale whose low six bits are 0 or 38 is replaced
                // by a fixed scale. 134 is 0x80 plus 6, so both fixed choices use six places and
                // differ only in whether bit 0x80 is set.
                if (Bcd.SignSpecialPlaces == 38) {
                    ushort NumPlaces;
                    NumPlaces = (ushort)(Scale & 0x3f);
                    if (NumPlaces == 0 || NumPlaces == 38) {
                        // Example: Scale 0x80 has low bits 0 and bit 0x80 set, so the value is
                        // normalized to (32, 134). Scale 0x82 has low bits 2, so the value is
                        // normalized to (Precision, 0x82).
                        if ((Scale & 0x80) != 0) {
                            Bcd = Bcd.Normalize(32, 134);
                            Bcd.CloneFraction();
                        }
                        else {
                            Bcd = Bcd.Normalize(32, 6);
                            Bcd.CloneFraction();
                        }
                    }
                    else {
                        Bcd = Bcd.Normalize(Precision, Scale);
                        Bcd.CloneFraction();
                    }
                }
                else {
                    Bcd = Bcd.Normalize(Precision, Scale);
                    Bcd.CloneFraction();
                }
                // The normalized value is written back over the same 34 bytes.
                Buff = TBcd.ToBytes(Bcd);
                Marshal.Copy(Buff, 0, BcdData, 34);
            }
        }
        
        /// <summary>
        /// Binds ordinary query parameters by position, 1-based, with child position 0. Each value
        /// is copied into an unmanaged buffer that is freed after its setParameter call.
        /// </summary>
        internal static void SetQueryParams([In] TSQLConnection Sender, [In] IntPtr Command, [In] TParams Params)
        {
            int DataSize;
            ushort R;
            ushort Size;
            ushort SubType;
            ushort DataType;
            IntPtr DrvLocale;
            uint i;
            uint DataLen;
            IntPtr Data;
            TBcd Bcd;
            int IsBlank;
            DrvLocale = IntPtr.Zero;
            for (int I1 = 0; I1 < Params.Count; I1++) {
                Data = IntPtr.Zero;
                // Any null parameter is sent as blank, whatever its parameter type.
                if (Params[I1].IsNull) {
                    IsBlank = 1;
                }
                else {
                    IsBlank = 0;
                }
                try {
                    if (Params[I1].ParamType == Vcl.Db.TParamType.ptUnknown) {
                        Params[I1].ParamType = Vcl.Db.TParamType.ptInput;
                    }
                    i = (uint)I1 + 1;
                    DataType = FldTypeMap[(int)Params[I1].DataType];
                    SubType = 0;
                    Size = 0;
                    DataSize = 0;
                    // Subtype lookup and the unmapped-type check work the same way as in
                    // SetProcedureParams.
                    if (DataType == 1 || DataType == 3) {
                        SubType = FldSubTypeMap[(int)Params[I1].DataType];
                    }
                    else if (DataType == 0) {
                        Elrevia.Vcl.Db.Unit.DatabaseErrorFmt(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SNoParameterValue"), new object[] {Params[I1].Name}, null);
                    }
                    // DataLen is the full size from GetDataSize and goes to the driver as the
                    // buffer length. DataSize, set below per type code, is sent separately.
                    DataLen = (uint)Params[I1].GetDataSize();
                    if (IsBlank == 1) {
                        // A blank parameter still gets a zero-length allocation, so Data passes
                        // through the same free path.
                        Data = Marshal.AllocHGlobal(0);
                    }
                    else {
                        Data = Marshal.AllocHGlobal((int)DataLen);
                        GetParamData(Params[I1], Data, DrvLocale);
                    }
                    // Code 1 sends DataLen − 1, code 15 sends DataLen − 2, codes 3 and 9 send the
                    // full length, and code 7 sends 8. Other codes send 0 unless set below.
                    switch (DataType) {
                        case 1:
                            // For code 1, an empty value sends 0 rather than −1.
                            if (DataLen > 0) {
                                DataSize = Params[I1].GetDataSize() - 1;
                            }
                            else {
                                DataSize = 0;
                            }
                            Size = 0;
                            break;
                        case 3:
                            DataSize = (int)DataLen;
                            break;
                        case 9:
                            DataSize = Params[I1].GetDataSize();
                            break;
                        case 15:
                            DataSize = Params[I1].GetDataSize() - 2;
                            break;
                        case 7:
                            DataSize = 8;
                            break;
                        case 8:
                        case 25:
                            // Codes 8 and 25 are sent as 8. Precision and the low six bits of the
                            // scale are read from the value, or both stay 0 when the value is
                            // blank.
                            DataType = 8;
                            if (IsBlank == 0) {
                                Bcd = ReadBcdFromBuffer(Data);
                                Bcd.CloneFraction();
                                DataSize = (int)Bcd.Precision;
                                Size = (byte)((Bcd).SignSpecialPlaces & 0x3f);
                            }
                            break;
                    }
                    // The TParamType value is cast straight to TSTMTParamType.
                    R = Elrevia.Vcl.DBXpress.Unit.ISQLCommand_setParameter(Command, (ushort)i, 0, (TSTMTParamType)Params[I1].ParamType, DataType, SubType, DataSize, Size, DataLen, Data, IsBlank);
                    if (R != 0) {
                        Sender.SQLError(R, TSQLExceptionType.exceptConnection, IntPtr.Zero);
                    }
                }
                finally {
                    if (Data != IntPtr.Zero) {
                        Marshal.FreeHGlobal(Data);
                    }
                }
            }
        }
        
        /// <summary>
        /// Opens Query on Connection and returns the first field of the first row as an integer.
        /// </summary>
        internal static int GetRows(string Query, TSQLConnection Connection)
        {
            int Result;
            TSQLDataSet Sql;
            Result = -1;
            Sql = new TSQLDataSet(null);
            try {
                Sql.SQLConnection = Connection;
                Sql.CommandText = Query;
                Sql.Active = true;
                // With no row, Result stays at −1.
                if (!Sql.Eof) {
                    Result = Sql.Fields[0].AsInteger;
                }
            }
            finally {
                // A Result of −1, whether from no row or from a query that returned −1 itself,
                // raises the not-supported error before the dataset is freed.
                if (Result == -1) {
                    Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SNOTSUPPORTED"), null);
                }
                Sql.Free();
            }
            return Result;
        }
        
        /// <summary>
        /// Frees SQLResources and leaves the field null.
        /// </summary>
        public static void Finalization()
        {
            // FreeAndNil takes a ref object, so the field goes through an object local and the
            // nulled value is stored back.
            object Resources = SQLResources;
            Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref Resources);
            SQLResources = Resources as TSQLResourceMgr;
        }
        
        /// <summary>
        /// Replaces SQLResources with a new manager; the static constructor calls this last.
        /// </summary>
        public static void InitSQLResources()
        {
            SQLResources = new TSQLResourceMgr();
        }
    }
}
