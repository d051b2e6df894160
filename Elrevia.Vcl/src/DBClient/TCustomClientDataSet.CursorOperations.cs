/*
 * Implements the cursor side of a client dataset on top of a native data store (DSBase) and a
 * cursor over it (DSCursor), and most native calls pass through Check. OpenCursor fills DSBase
 * from one of several sources: a file read into FSavedPacket, a parent dataset's embedded field,
 * an earlier saved packet, or a provider fetch through DoGetRecords. InternalClose later drops
 * DSCursor, which makes IsCursorOpen false. Navigation, editing and posting pass straight to
 * DSCursor. Locate, range and filter operations build native requests from field values or key
 * buffers. FKeyBuffers slots, FSavedPacket, ProviderEOF and the offsets FBookmarkOfs and
 * FRecInfoOfs into each record buffer are shared by several methods here.
 */
using System;
using System.Runtime.InteropServices;
using Elrevia.Vcl;
using Elrevia.Vcl.Provider;
using Elrevia.Vcl.DBCommon;
using Elrevia.Vcl.DSIntf;
using Elrevia.Vcl.Contnrs;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Db;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.SysUtils;
using Elrevia.Vcl.Variants;
using Elrevia.Vcl.SqlTimSt;
using Elrevia.Vcl.Midas;
using Elrevia.Vcl.mconnect;
using Elrevia.Vcl.WinUtils;
using Elrevia.Vcl.ComObj;
namespace Elrevia.Vcl.DBClient
{
    public partial class TCustomClientDataSet : TDataSet
    {
	/// <summary>
	/// Tears down in a fixed order: filters and key buffers go while DSCursor still exists.
	/// Internal calc fields are only reset when this dataset is not a clone, and fields are
	/// destroyed only if they were created by default. Clearing DSCursor last makes IsCursorOpen
	/// report false.
	/// </summary>
	protected internal override void InternalClose()
	{
	    if (Filtered) DeactivateFilters();
	    FreeKeyBuffers();
	    if (FCloneSource == null) SetupInternalCalcFields(false);
	    BindFields(false);
	    if (DefaultFields) DestroyFields();
	    CloseAggs();
	    FIndexFieldCount = 0;
	    FKeySize = 0;
	    DSCursor = null;
	    FFindCursor = null;
	    FNotifyCallback = false;
	}
	protected internal override void InternalDelete()
	{
	    // The option check raises before the native delete, so a disabled delete leaves the record
	    // untouched.
	    if ((FDSOptions & TDataSetOptions.doDisableDeletes) != 0)
	      Db.Unit.DatabaseError((string) MidConst.Unit.SNoDeletesAllowed, this);
	    Check(DSCursor.DeleteRecord());
	    // Aggregates are refreshed with false here, while InternalPost passes true for edits.
	    if (AggregatesActive)
	      DoAggUpdates(false);
	}
	protected internal override void InternalEdit()
	{
	    // Only enforces the option; the edit buffer itself is prepared elsewhere.
	    if ((FDSOptions & TDataSetOptions.doDisableEdits) != 0)
	      Db.Unit.DatabaseError((string) MidConst.Unit.SNoEditsAllowed, this);
	}
	protected internal override void InternalFirst()
	{
	    Check(DSCursor.MoveToBOF());
	}
	/// <summary>
	/// Fetches an optional parameter from DSBase (FieldNo defaults to 0) and turns the raw native
	/// value into a managed object by its type code. A failed lookup returns null, and a type code
	/// that is not handled returns Unassigned.
	/// </summary>
	[return: Variant] protected internal object InternalGetOptionalParam([In] string ParamName, [DefaultParameterValue(0)] int FieldNo)
	{
            object InternalGetOptionalParamRet = default(object);
            uint ValueType = 0;
            uint Size = 0;
            IntPtr ValuePtr = IntPtr.Zero;
            IntPtr pp = IntPtr.Zero;
            byte[] PBaseName;
	    if (DSBase == null)
	    {
	      CheckActive();
	    }
	    // The name goes to native code as null-terminated bytes, so the buffer length includes the
	    // terminator.
	    IntPtr NamePtr = Marshal.AllocHGlobal(Delphi.System.Unit.BytesOf(ParamName + '\0').Length);
	    try
	    {
	      Marshal.Copy(Delphi.System.Unit.BytesOf(ParamName + '\0'), 0, NamePtr, Delphi.System.Unit.BytesOf(ParamName + '\0').Length);
	      // NamePtr is passed by ref to GetOptParameter, so the original allocation is kept in pp
	      // and freed from there.
	      pp = NamePtr;
	      // A nonzero status means the parameter could not be read, and the default null result is
	      // returned.
	      if (DSBase.GetOptParameter(0, (uint)FieldNo, ref NamePtr, ref ValueType, ref Size, ref ValuePtr) != 0)
	      {
	        Delphi.System.Unit.bfr = null;
	        return InternalGetOptionalParamRet;
	      }
	    }
	    finally
	    {
	      Marshal.FreeHGlobal(pp);
	    }
	    // Masks and shifts to keep only the type code, e.g. a ValueType of 0x00020000 becomes 2.
	    ValueType = (ValueType & 0x3f0000) >> 16;
            TTimeStamp TS;
	    // Code 11, or integer codes 1 and 2 with Size above 4, are returned as a byte array
	    // without the first 4 bytes. For example, Size 12 copies 8 bytes starting at ValuePtr+4.
	    if ((ValueType == 11) || (((ValueType >= 1) && (ValueType < 3)) && (Size > 4)))
	    {
	      PBaseName = new byte[Size-4];
	      Marshal.Copy(new IntPtr(((int)ValuePtr)+4), PBaseName, 0, (int)Size-4);
	      InternalGetOptionalParamRet = PBaseName;
	    }
	    else
		switch(ValueType)
		{
		case 1:
		case 2:
		  // Only sizes 1, 2 and 4 are read; any other size leaves the result null.
		  switch(Size)
		  {
		  case 1:
		    InternalGetOptionalParamRet = Marshal.ReadByte(ValuePtr);
		    break;
		  case 2:
		    InternalGetOptionalParamRet = Marshal.ReadInt16(ValuePtr);
		    break;
		  case 4:
		    InternalGetOptionalParamRet = Marshal.ReadInt32(ValuePtr);
		    break;
		  }
		  break;
		case 3:
		  // Reads a 16-bit value, and any nonzero value gives true.
		  InternalGetOptionalParamRet = Marshal.ReadInt16(ValuePtr) != 0;
		  break;
		case 4:
		  // The 8 raw bytes are reinterpreted as a double, not converted.
		  InternalGetOptionalParamRet = BitConverter.Int64BitsToDouble(Marshal.ReadInt64(ValuePtr));
		  break;
		case 5:
		  // FromOACurrency treats the 64-bit value as a count of ten-thousandths, so 123450000
		  // becomes 12345.
		  InternalGetOptionalParamRet = Decimal.FromOACurrency(Marshal.ReadInt64(ValuePtr));
		  break;
		case 6:
		  // Date-only value: the native int is the day count and the time part is zero.
		  TS.Time = 0;
		  TS.Date = Marshal.ReadInt32(ValuePtr);
		  InternalGetOptionalParamRet = SysUtils.Unit.TimeStampToDateTime(TS);
		  break;
		case 7:
		  // Time-only value: the native int is the time part and DateDelta is used as the date.
		  TS.Time = Marshal.ReadInt32(ValuePtr);
		  TS.Date = SysUtils.Unit.DateDelta;
		  InternalGetOptionalParamRet = SysUtils.Unit.TimeStampToDateTime(TS);
		  break;
		case 8:
		  // Stored as a double count of milliseconds, which is truncated to long before
		  // conversion.
		  InternalGetOptionalParamRet = SysUtils.Unit.TimeStampToDateTime(SysUtils.Unit.MSecsToTimeStamp((long)BitConverter.Int64BitsToDouble(Marshal.ReadInt64(ValuePtr))));
		  break;
		case 9:
		  // Size counts the terminator, so Size-1 characters are read.
		  InternalGetOptionalParamRet = Marshal.PtrToStringAnsi(ValuePtr, (int)Size-1);
		  break;
		case 17:
		  InternalGetOptionalParamRet = SqlTimSt.Unit.VarSQLTimeStampCreate((TSQLTimeStamp)Marshal.PtrToStructure(ValuePtr, typeof(TSQLTimeStamp)));
		  break;
		default:
		  InternalGetOptionalParamRet = Variants.Unit.Unassigned();
		  break;
		}
	    return InternalGetOptionalParamRet;
	}
	/// <summary>
	/// The bookmark pointer is handed to the native cursor as is.
	/// </summary>
	protected internal override void InternalGotoBookmark([In] IntPtr Bookmark)
	{
	    Check(DSCursor.MoveToBookMark(Bookmark));
	}
	/// <summary>
	/// Rebuilds FieldDefs from the native field descriptors. Compressed arrays are switched on
	/// first, so the property read that follows reflects that setting.
	/// </summary>
	protected internal override void InternalInitFieldDefs()
	{
	    int I;
            int FieldNum;
	    DSFLDDesc[] FieldDescs = default(DSFLDDesc[]);
	    DSProps P = new DSProps();
	    P.__Initialize__();
	    DSBase.SetProp(DSProp.dspropCOMPRESSARRAYS, 1);
	    Check(DSBase.GetProps(ref P));
	    FieldDescs = new DSFLDDesc[P.iFields];
	    // The native buffer holds iFields descriptors. It is copied into the managed array and
	    // freed before FieldDefs are touched.
	    IntPtr P2 = Marshal.AllocHGlobal(P.iFields*Marshal.SizeOf(typeof(DSFLDDesc)));
	    try
	    {
	      Check(DSBase.GetFieldDescs(P2));
	      FieldDescs = WinUtils.Unit.NativeBufToArray(P2, FieldDescs) as DSFLDDesc[];
	    }
	    finally
	    {
	      Marshal.FreeHGlobal(P2);
	    }
	    FieldDefs.Clear();
	    I = 0;
	    FieldNum = 1;
	    while (I < P.iFields) 
	    {
	      AddFieldDesc(FieldDescs, ref I, ref FieldNum, FieldDefs);
	    }
	}
	protected internal override void InternalInitRecord(IntPtr Buffer)
	{
	    Check(DSCursor.InitRecord(Buffer));
	}
	protected internal override void InternalInsert()
	{
	    // Clears the cursor's crack property, then marks the cached position as changed for the
	    // new record.
	    DSCursor.SetProp(CURProp.curpropSETCRACK, 0);
	    CursorPosChanged();
	}
	protected internal override void InternalLast()
	{
	    // Provider state is checked before the native move to the end.
	    CheckProviderEOF();
	    Check(DSCursor.MoveToEOF());
	}
	/// <summary>
	/// Rejects a refresh while changes are pending, since the reload would discard them.
	/// </summary>
	protected internal override void InternalRefresh()
	{
	    uint SeqNo = 0;
	    CheckBrowseMode();
	    if (ChangeCount > 0)
	    {
	      Db.Unit.DatabaseError((string) MidConst.Unit.SRefreshError, this);
	    }
	    // A nested dataset, or a detail dataset with partial packets, is only reset. Detail
	    // records are fetched again when FetchOnDemand is set.
	    if (FMasterLink.Active && FMasterLink.Fields.Count > 0)
	    {
	      if ((DataSetField != null) || (PacketRecords != -1))
	      {
		DSBase.Reset();
		if (FetchOnDemand)
		{
		  CheckDetailRecords();
		} 
		return;
	      }
	    }
	    // The current record's sequence number is kept so the cursor can be moved back to it after
	    // reloading.
	    DSCursor.GetSequenceNumber(ref SeqNo);
	    int RecsOut = default(int);
	    int PacketRecs = default(int);
	    IntPtr P = default(IntPtr);
	    // Reloads as many records as DSBase now holds, read through a 4-byte native buffer. Once
	    // the provider is exhausted, -1 asks for all records.
	    if (!ProviderEOF)
	    {
	      IntPtr Param = Marshal.AllocHGlobal(4);
	      try
	      {
		DSBase.GetProp(DSProp.dspropRECORDSINDS, Param);
		PacketRecs = Marshal.ReadInt32(Param);
	      }
	      finally
	      {
		Marshal.FreeHGlobal(Param);
	      }
	    }
	    else
	    {
	      PacketRecs = -1;
	    }
	    P = DoGetRecords(PacketRecs, out RecsOut, (byte)es.Options, "", OleVariantHelper.op_Implicit(Variants.Unit.Unassigned()));
	    // With 50 requested and 50 returned, ProviderEOF stays false; 30 returned sets it true.
	    ProviderEOF = RecsOut != PacketRecs;
	    DSBase.Reset();
	    DSBase.SetProp(DSProp.dspropDSISPARTIAL, 0);
	    // The LongBool argument is -1 for true and 0 for false.
	    Check(DSBase.AppendData(P, (LongBool)(-(ProviderEOF ? 1 : 0))));
	    DSCursor.MoveToSeqNo(SeqNo);
	}
	protected internal override void InternalPost()
	{
	    // The base call runs first; the state then decides between a modify and an insert of the
	    // active buffer.
	    base.InternalPost();
	    if (State == TDataSetState.dsEdit)
	      Check(DSCursor.ModifyRecord(ActiveBuffer()));
	    else
	      Check(DSCursor.InsertRecord(ActiveBuffer()));
	    if (AggregatesActive)
	      DoAggUpdates(State == TDataSetState.dsEdit);
	}
	protected internal override void InternalSetToRecord(IntPtr Buffer)
	{
	    // A record buffer keeps its bookmark at FBookmarkOfs, so this moves to that buffer's
	    // record.
	    InternalGotoBookmark(IntPtr.Add(Buffer, FBookmarkOfs));
	}
	protected internal override bool IsCursorOpen()
	{
            bool IsCursorOpenRet = default(bool);
	    IsCursorOpenRet = DSCursor != null;
	    return IsCursorOpenRet;
	}
	protected internal override void Loaded()
	{
	   base.Loaded();
	  // Reopens after loading only when the dataset was marked active and a saved packet with data
	  // is waiting.
	  if (Active && (FSavedPacket != null) && 
            (FSavedPacket.FPacket != IntPtr.Zero))
	    Open();
	}
	/// <summary>
	/// Builds a filter expression such as "[Name]='Smith' and [Id]=5" from the key fields and
	/// values. It compiles the expression with TExprParser and asks the native cursor to find the
	/// first match from BOF. On success the match is read into TempBuffer, and the method returns
	/// whether a record was found.
	/// </summary>
	protected internal bool LocateRecord([In] string KeyFields, [In, Variant] object KeyValues, TLocateOptions Options, bool SyncCursor)
	{
            int I;
            object Value;
            int KeyCount;
            ushort rslt;
            TFilterOptions FilterOptions;
            TExprParser E;
            string ss = null;
	    CheckBrowseMode();
	    UpdateCursorPos();
	    CursorPosChanged();
	    CheckProviderEOF();
            TObjectList FieldList = new TObjectList(false);
	    try
	    {
	      GetFieldList(FieldList, KeyFields);
	      string Text = "";
	      I = 0;
	      // KeyCount is the last index. An empty field list skips the loop and leaves Text empty.
	      KeyCount = FieldList.Count - 1;
	      if (I <= KeyCount) do
	      {
		  // A single field with a scalar value uses that value directly; otherwise each field
		  // takes the array element at its index.
		  if ((FieldList.Count == 1) && !Variants.Unit.VarIsArray(KeyValues))
		    Value = KeyValues;
		  else
		    Value = VariantHelper.get_Items(KeyValues, new int[]{I});
		  switch((FieldList[I] as TField).DataType)
		  {
		  case TFieldType.ftString:
		  case TFieldType.ftFixedChar:
		  case TFieldType.ftWideString:
		  case TFieldType.ftGuid:
		    // Single quotes are doubled, and only the last field gets a trailing * for a partial
		    // match. For example, O'Brien becomes 'O''Brien*'.
		    if ((I == (FieldList.Count - 1)) && ((Options & TLocateOptions.loPartialKey) != 0))
		      ss = SysUtils.Unit.Format("'%s*'", new object[]{Variants.Unit.VarToStr(Value).Replace("'", "''")});
		    else
		      ss = SysUtils.Unit.Format("'%s'", new object[]{Variants.Unit.VarToStr(Value).Replace("'", "''")});
		    break;
		  case TFieldType.ftDate:
		  case TFieldType.ftTime:
		  case TFieldType.ftDateTime:
		  case TFieldType.ftTimeStamp:
		    // Date and time values are quoted as text without escaping quotes.
		    ss = SysUtils.Unit.Format("'%s'", new object[]{Variants.Unit.VarToStr(Value)});
		    break;
		  case TFieldType.ftSmallint:
		  case TFieldType.ftInteger:
		  case TFieldType.ftWord:
		  case TFieldType.ftBoolean:
		  case TFieldType.ftFloat:
		  case TFieldType.ftCurrency:
		  case TFieldType.ftBCD:
		  case TFieldType.ftAutoInc:
		  case TFieldType.ftLargeint:
		  case TFieldType.ftFMTBcd:
		    // Numeric and boolean values are placed in the expression unquoted.
		    ss = Variants.Unit.VarToStr(Value);
		    break;
		  case TFieldType.ftUnknown:
		  case TFieldType.ftBytes:
		  case TFieldType.ftVarBytes:
		  case TFieldType.ftBlob:
		  case TFieldType.ftGraphic:
		  case TFieldType.ftFmtMemo:
		  case TFieldType.ftParadoxOle:
		  case TFieldType.ftDBaseOle:
		  case TFieldType.ftTypedBinary:
		  case TFieldType.ftCursor:
		  case TFieldType.ftADT:
		  case TFieldType.ftReference:
		  case TFieldType.ftDataSet:
		  case TFieldType.ftOraBlob:
		  case TFieldType.ftOraClob:
		  case TFieldType.ftVariant:
		  case TFieldType.ftInterface:
		  case TFieldType.ftIDispatch:
		  default:
		    // Any type not listed above raises a bad-field-type error naming the field.
		    Db.Unit.DatabaseErrorFmt((string) DBConsts.Unit.SBadFieldType, new object[]{(FieldList[I] as TField).FieldName}, null);
		    break;
		  }
		  if (Text != "") Text += " and ";
		  // A null value becomes an IS NULL test, and the formatted ss is not used.
		  if (Variants.Unit.VarIsNull(Value))
		    Text += SysUtils.Unit.Format("[%s] IS NULL", new object[]{(FieldList[I] as TField).FieldName});
		  else
		    Text += SysUtils.Unit.Format("[%s]=%s", new object[]{(FieldList[I] as TField).FieldName, ss});
		  I++;
	      } while (I <= KeyCount);
	      FilterOptions = 0;
	      // Case-insensitive matching maps across directly. Without loPartialKey, partial
	      // comparison is turned off so the values must match exactly.
	      if ((Options & TLocateOptions.loCaseInsensitive) != 0) FilterOptions = TFilterOptions.foCaseInsensitive;
	      if ((Options & TLocateOptions.loPartialKey) == 0) FilterOptions |= TFilterOptions.foNoPartialCompare;
	      E = new TExprParser(this, Text, FilterOptions, 0, "", null, DSIntf.Unit.FieldTypeMap);
	      try
	      {
		// Searching from BOF means the first match in cursor order is found.
		DSCursor.MoveToBOF();
		// The compiled filter bytes are copied to native memory only for the duration of the call.
		IntPtr P = Marshal.AllocHGlobal(E.DataSize);
		try
		{
		  Marshal.Copy(E.FilterData, 0, P, E.DataSize);
		  rslt = DSCursor.LocateWithFilter(P, (uint)E.DataSize);
		}
		finally
		{
		  Marshal.FreeHGlobal(P);
		}
		if (rslt == 0) DSCursor.GetCurrentRecord(TempBuffer());
	      }
	      finally
	      {
		E.Free();
	      }
	    }
	    finally
	    {
	      FieldList.Free();
	    }
	    return rslt == 0;
	}
	protected internal override void OpenCursor(bool InfoQuery)
	{
	    // ProviderEOF starts true and only a provider fetch below can make it false. Saving the
	    // packet on close stays off until the open completes.
	    FProviderEOF  = true;
	    FSavePacketOnClose = false;
	    CheckCircularDataLink(this);
	    // The file is read only when this open was not started by file loading; its contents go
	    // into FSavedPacket and are used below.
	    if (!FOpeningFile && (FileName != ""))
	    {
	      if (SysUtils.Unit.FileExists(FileName))
	      {
		TFileStream TS = new TFileStream(FileName, (ushort)32);
		try
		{
		  ReadDataPacket(TS, false);
		}
		finally
		{
		  TS.Free();
		}
	      }
	    }
	    if (DataSetField != null)
	    {
	      // A nested dataset opens its parent first, then takes the embedded data store for this
	      // field from the parent's DSBase.
	      FParentDataSet = (TCustomClientDataSet)DataSetField.DataSet;
	      OpenParentDataSet(FParentDataSet);
	      // The wrapper is created lazily; its inner FDSBase is filled by the out argument.
	      if (FDSBase == null) FDSBase = new TDSBaseWrapper();
	      Check(FParentDataSet.DSBase.GetEmbeddedDS((uint)DataSetField.FieldNo, out FDSBase.FDSBase));
	      FieldDefs.HiddenFields = FParentDataSet.FieldDefs.HiddenFields;
	    }
	    else if (DSBase == null)
	    {
	      TGetRecordOptions Options = default(TGetRecordOptions);
	      int RecsOut = default(int);
	      IntPtr P;
	      // A waiting saved packet is used before any provider fetch, which also asks for metadata
	      // and passes the current parameters.
	      if ((FSavedPacket != null) && (FSavedPacket.FPacket != IntPtr.Zero))
	      {
		P = FSavedPacket.FPacket;
	      }
	      else
	      {
		Options = TGetRecordOptions.grMetaData;
		P = DoGetRecords(FPacketRecords, out RecsOut, (byte)Options, CommandText, Unit.PackageParams(Params, TParamTypes.ptUnknown | TParamTypes.ptInput | 
		  TParamTypes.ptOutput | TParamTypes.ptInputOutput | TParamTypes.ptResult));
		ProviderEOF = RecsOut != FPacketRecords;
	      }
	      // No packet from either source is an error, and no DSBase is created.
	      if (P == IntPtr.Zero)
	      {
		Db.Unit.DatabaseError((string) MidConst.Unit.SNoDataProvider, this);
	      }
	      DSBase = CreateDSBase();
	      Check(DSBase.AppendData(P, (LongBool)(-(ProviderEOF ? 1 : 0))));
	    }
	    // The base open runs only after DSBase holds data.
	    base.OpenCursor(InfoQuery);
	    if (!InfoQuery)
	    {
	      // A clone starts at its source's current record unless the source is at Bof.
	      if ((FCloneSource != null) && !FCloneSource.Bof)
	      {
		SyncCursors(DSCursor, FCloneSource.DSCursor);
		CursorPosChanged();
		Resync(default(TResyncMode));
	      }
	    }
	    // Once the packet has been appended it is no longer needed; saving on close is turned back
	    // on.
	    ClearSavedPacket();
	    FSavePacketOnClose = true;
	}
	protected internal override void Notification(System.ComponentModel.Component AComponent, TOperation Operation)
	{
	    base.Notification(AComponent, Operation);
	    // References to removed components are cleared so that they are not used afterwards.
	    if ((Operation == TOperation.opRemove) && (Object.Equals((object)AComponent, (object)RemoteServer)))
	      RemoteServer = null;
	    if ((Operation == TOperation.opRemove) && (Object.Equals((object)AComponent, (object)FCloneSource)))
	    {
	      // The clone source's ProviderEOF is copied before the reference is dropped.
	      FProviderEOF = FCloneSource.ProviderEOF;
	      FCloneSource = null;
	    }
	    if ((Operation == TOperation.opRemove) && (Object.Equals((object)AComponent, (object)FConnectionBroker)))
	      FConnectionBroker = null;
	}
	protected internal void PostKeyBuffer(bool Commit)
	{
	    DataEvent(TDataEvent.deCheckBrowseMode, null);
	    // On commit, the current key buffer records whether anything was modified. On cancel, it
	    // is overwritten from the copy in slot 5.
	    if (Commit)
	      FKeyBuffers[(byte)FKeyBuffer].Modified = Modified;
	    else
	      CopyKeyBuffer(FKeyBuffers[5], ref FKeyBuffers[(byte)FKeyBuffer]);
	    SetState(TDataSetState.dsBrowse);
	    DataEvent(TDataEvent.deDataSetChange, 0);
	}
	protected internal override void RefreshInternalCalcFields(IntPtr Buffer)
	{
	    CalculateFields(Buffer);
	}
	/// <summary>
	/// With ReadSize, a 4-byte length prefix gives the size; otherwise the rest of the stream is
	/// read. For example, Size 100 at Position 40 reads 60 bytes. A size of zero or less leaves the
	/// existing saved packet in place.
	/// </summary>
	protected internal void ReadDataPacket(TStream Stream, bool ReadSize)
	{
            int PacketSize = 0;
            byte[] PacketBuf;
	    if (ReadSize)
	    {
	      Stream.ReadBuffer(ref PacketSize, 4);
	    }
	    else
	    {
	      PacketSize = (int)(Stream.Size - Stream.Position);
	    }
	    if (PacketSize > 0)
	    {
	      ClearSavedPacket();
	      PacketBuf = new byte[PacketSize];
	      Stream.Read(ref PacketBuf, PacketSize);
	      if (FSavedPacket == null)
	      {
		FSavedPacket = new TDataPacketWrapper();
	      }
	      FSavedPacket.FPacket = DSIntf.Unit.VarToDataPacket(OleVariantHelper.op_Implicit(PacketBuf));
	    }
	}
	protected internal bool ResetCursorRange()
	{
            bool ResetCursorRangeRet = default(bool);
	    ResetCursorRangeRet = false;
	    // Drops the native range only if the buffers in slot 3 or 4 were modified. Both are then
	    // reset, and the method returns whether a range was dropped.
	    if (FKeyBuffers[3].Modified || FKeyBuffers[4].Modified)
	    {
	      Check(DSCursor.DropRange());
	      InitKeyBuffer(ref FKeyBuffers[3]);
	      InitKeyBuffer(ref FKeyBuffers[4]);
	      DestroyLookupCursor();
	      ResetCursorRangeRet = true;
	    }
	    return ResetCursorRangeRet;
	}
	protected virtual internal void SetAggregates(TAggregates Value)
	{
	    FAggregates.Assign(Value);
	}
	protected virtual internal void SetAppServer(IAppServer Value)
	{
	    FAppServer = Value;
	    // Assigning a server discards any saved packet, so the next open fetches from it.
	    if (Value != null) ClearSavedPacket();
	}
	protected internal override void SetBookmarkData(IntPtr Buffer, [In] IntPtr Bookmark)
	{
	    int I;
            int iGenRetVal;
	      // Copies BookmarkSize bytes from Bookmark into the active record buffer at FBookmarkOfs;
	      // a size of 0 makes iGenRetVal -1 and skips the loop.
	      iGenRetVal = BookmarkSize-1;
	      I = 0;
	      if (I <= iGenRetVal) do 
                { 
                    Marshal.WriteByte(ActiveBuffer(), FBookmarkOfs+I, Marshal.ReadByte(Bookmark, I));
                    I++;
                } while(I != iGenRetVal+1);
	}
	protected internal override void SetBookmarkFlag(IntPtr Buffer, TBookmarkFlag Value)
	{
            TRecInfo RecInfo;
            // TRecInfo is read, changed and written back at FRecInfoOfs, because the struct is a
            // copy of the buffer contents.
            IntPtr P = IntPtr.Add(Buffer, FRecInfoOfs);
	    RecInfo = (TRecInfo)Marshal.PtrToStructure(P, typeof(TRecInfo));
	    RecInfo.BookmarkFlag = Value;
	    Marshal.StructureToPtr(RecInfo, P, false);
	}
	protected virtual internal void SetCommandText(string Value)
	{
	    // Unchanged text does nothing. New text is parsed into a fresh list, which first takes the
	    // values of the existing FParams and then replaces them.
	    if (FCommandText != Value)
	    {
	      FCommandText = Value;
	      if (Value != "")
	      {
		TParams Params = new TParams(this);
		try
		{
		  Params.ParseSQL(Value, true);
		  Params.AssignValues(FParams);
		  FParams.Clear();
		  FParams.Assign(Params);
		}
		finally
		{
		  Params.Free();
		}
	      }
	      else FParams.Clear();
	    }
	}
	protected internal bool SetCursorRange()
	{
            bool SetCursorRangeRet = default(bool);
            TKeyBuffer KeyBuffer;
            TKeyBuffer EndKeyBuffer;
            IntPtr KeyPtr;
            IntPtr EndKeyPtr;
	    SetCursorRangeRet = false;
	    // Acts only when the buffers in slots 1 and 2 differ from the applied copies in slots 3
	    // and 4, compared over FRecordSize bytes.
	    if (!Unit.KeyBuffersEqual(FKeyBuffers[1], FKeyBuffers[3], FRecordSize) || 
                !Unit.KeyBuffersEqual(FKeyBuffers[2], FKeyBuffers[4], FRecordSize))
	    {
	      CheckProviderEOF();
	      KeyBuffer = FKeyBuffers[1];
	      EndKeyBuffer = FKeyBuffers[2];
	      KeyPtr = KeyBuffer.Data;
	      // An unmodified buffer is passed as a null pointer, so that end of the range is left
	      // open.
	      if (!KeyBuffer.Modified) KeyPtr = IntPtr.Zero;
	      EndKeyPtr = EndKeyBuffer.Data;
	      if (!EndKeyBuffer.Modified) EndKeyPtr = IntPtr.Zero;
	      // The native flags are the inverse of Exclusive, so a non-exclusive bound is included.
	      Check(DSCursor.SetRange((uint)KeyBuffer.FieldCount, KeyPtr, (LongBool)(-(!KeyBuffer.Exclusive ? 1 : 0)), EndKeyPtr, 
		(LongBool)(-(!EndKeyBuffer.Exclusive ? 1 : 0))));
	      // Copying the applied keys into slots 3 and 4 makes a repeat call with the same keys
	      // return false.
	      CopyKeyBuffer(FKeyBuffers[1], ref FKeyBuffers[3]);
	      CopyKeyBuffer(FKeyBuffers[2], ref FKeyBuffers[4]);
	      DestroyLookupCursor();
	      SetCursorRangeRet = true;
	    }
	    return SetCursorRangeRet;
	}
	protected internal override void SetDataSetField([In] TDataSetField Value)
	{
	    // A nested dataset gets its data from the parent, so the dataset is closed and its
	    // provider, server and file sources are cleared.
	    if (Value != null)
	    {
	      Close();
	      ProviderName = "";
	      RemoteServer = null;
	      FileName = "";
	    }
	    base.SetDataSetField(Value);
	}
	protected internal override void SetFieldData(TField Field, IntPtr Buffer)
	{
	    bool Data = false;
	    IntPtr TempBuf = IntPtr.Zero;
            int I;
            int LastIndex;
	    TDataSetState _State = State;
	    // Because && binds tighter, this raises for states below dsEdit, and for states from
	    // dsOldValue up unless the state is dsInternalCalc.
	    if ((((byte)(_State)) < ((byte)(TDataSetState.dsEdit))) || ((((byte)(_State)) >= ((byte)(TDataSetState.dsOldValue)))) && (_State != TDataSetState.dsInternalCalc))
	      Db.Unit.DatabaseError((string) DBConsts.Unit.SNotEditing, this);
	    // In key-setting state, only real fields that belong to the index may be set.
	    if (State == TDataSetState.dsSetKey)
	      if ((Field.FieldNo < 0) || ((FIndexFieldCount > 0) && !Field.IsIndexField))
	      {
		Db.Unit.DatabaseErrorFmt((string) DBConsts.Unit.SNotIndexField, new object[]{Field.DisplayName}, null);
	      }
	    GetActiveRecBuf(ref TempBuf);
	    TFieldKind FieldKind = Field.FieldKind;
	    // Data and internal calc fields are written to the native record. Read-only fields may
	    // still be set while setting keys or filtering.
	    if ((FieldKind == TFieldKind.fkData) || (FieldKind == TFieldKind.fkInternalCalc))
	    {
	      if (Field.ReadOnly)
	      {
		switch(State)
		{
		case TDataSetState.dsSetKey:
		case TDataSetState.dsFilter:
		  break;
		default:
		  Db.Unit.DatabaseErrorFmt((string) DBConsts.Unit.SFieldReadOnly, new object[]{Field.DisplayName}, null);
		  break;
		}
	      }
	      Field.Validate(Buffer);
	      _State = State;
	      // The native field check runs only for states from dsEdit up to before dsSetKey.
	      if ((((byte)(_State)) >= ((byte)(TDataSetState.dsEdit))) && (((byte)(_State)) < ((byte)(TDataSetState.dsSetKey))))
		Check(DSCursor.VerifyField((uint)Field.FieldNo, Buffer));
	      Check(DSCursor.PutField(TempBuf, (uint)Field.FieldNo, Buffer));
	      // Marks the field for aggregate updates when that tracking array exists.
	      if (FAggFieldsUpdated != null) FAggFieldsUpdated[Field.FieldNo-1] = true;
	    }
	    else
	    {
		// During internal calc, other calculated fields are neither written nor announced.
		if (State == TDataSetState.dsInternalCalc)
		{
		  return;
		}
		// Other calculated fields live after FRecordSize at Field.Offset: first a flag byte that
		// is 1 when data is present, then DataSize bytes. For example, DataSize 4 fills offsets 1
		// to 4.
		TempBuf = IntPtr.Add(TempBuf, FRecordSize + Field.Offset);
		Data = Buffer != IntPtr.Zero;
		Marshal.WriteByte(TempBuf, (byte)(Data ? 1 : 0));
		if (Data)
		{
		  LastIndex = Field.DataSize;
		  I = 1;
		  if (I <= LastIndex) do 
                    { 
                        Marshal.WriteByte(TempBuf, I, Marshal.ReadByte(Buffer, (I-1)));
                        I++;
                    } while(I != LastIndex+1);
		}
	    }
	    _State = State;
	    // Same precedence as above: field changes are not announced from dsCalcFields up to before
	    // dsOldValue.
	    if ((((byte)(_State)) < ((byte)(TDataSetState.dsCalcFields))) || ((((byte)(_State)) >= ((byte)(TDataSetState.dsOldValue)))) && (_State != TDataSetState.dsInternalCalc))
	      DataEvent(TDataEvent.deFieldChange, Field);
	}
	protected internal void SetFilterData([In] string Text, TFilterOptions Options)
	{
	    // The native filter is rebuilt only when text or options change. The lookup cursor is
	    // still dropped and the dataset moves to the first record.
	    if (Active && Filtered)
	    {
	      CheckBrowseMode();
	      if ((Filter != Text) || (FilterOptions != Options))
		AddExprFilter(Text, Options);
	      DestroyLookupCursor();
	      First();
	    }
	    // The base setters store text and options in every case, so they apply on the next
	    // activation.
	    base.SetFilterText(Text);
	    base.SetFilterOptions(Options);
	}
    }
}
