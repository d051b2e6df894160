/*
 * Turns a TDataSet into a data packet through an IDSWriter: column metadata and packet attributes
 * come first, then one row per record. InitPacketWriter builds FPutFieldInfo, a tree of
 * TPutFieldInfo records with one entry per field and nested entries for ADT, array and
 * nested-dataset fields and for detail datasets. It numbers the entries, starts the writer and
 * emits the metadata through WriteMetaData and AddColumn. WriteDataSet then walks the rows and
 * sends each field through PutProc to a type-specific Put method, recursing into nested and detail
 * datasets. GetDataPacket runs these steps in that order, and the tree is kept between calls,
 * being rebuilt only when it is null or metadata is requested.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Contnrs;
using Elrevia.Vcl.DBClient;
using Elrevia.Vcl.DBCommon;
using Elrevia.Vcl.Db;
using Elrevia.Vcl.DSIntf;
using Elrevia.Vcl.SqlTimSt;
using Elrevia.Vcl.Variants;
using static Elrevia.Delphi.System.Unit;
using static Elrevia.Vcl.DBClient.Unit;
using static Elrevia.Vcl.DBConsts.Unit;
using static Elrevia.Vcl.Db.Unit;
using static Elrevia.Vcl.DSIntf.Unit;
using static Elrevia.Vcl.FMTBcd.Unit;
using static Elrevia.Vcl.MidConst.Unit;
using static Elrevia.Vcl.SysUtils.Unit;
using static Elrevia.Vcl.TypInfo.Unit;
using static Elrevia.Vcl.Variants.Unit;

namespace Elrevia.Vcl.Provider;

/// <summary>
/// Packet writer that builds its field tree once and reuses it across GetDataPacket calls;
/// unmanaged buffers passed to the writer are allocated per call and released in finally blocks.
/// </summary>
public class TDataPacketWriter : TCustomPacketWriter
{
    /// <summary>
    /// Backs Constraints; when true, WriteMetaData also emits record, default and field constraint
    /// attributes through AddConstraints.
    /// </summary>
    private bool FConstraints;
    /// <summary>
    /// Top-level field tree held as an Array and cast to TPutFieldInfo[] wherever it is used;
    /// WriteMetaData compares against it by reference to tell the top level from nested levels.
    /// </summary>
    private Array FPutFieldInfo;
    /// <summary>
    /// Provider option flags read throughout: blobs or details on demand, read-only and disable
    /// flags, cascades, server order and extra field properties.
    /// </summary>
    private TProviderOptions FOptions;
    /// <summary>
    /// Decides in InitPacketWriter whether metadata is rebuilt and kept, and which XML mode the
    /// writer uses.
    /// </summary>
    private TGetRecordOptions FPacketOptions;
    /// <summary>
    /// Single handler slot behind the OnGetParams event; AddDataSetAttributes does nothing while it
    /// is null.
    /// </summary>
    private TGetParamsEvent FOnGetParams;
    /// <summary>
    /// Walks the tree depth first and clears every nested FieldInfos reference so nested arrays are
    /// released; a null or non-TPutFieldInfo[] Info leaves the loop with zero passes.
    /// </summary>
    private void FreeInfoRecords(ref Array Info) {
    	TPutFieldInfo[] Infos = Info as TPutFieldInfo[];
    	for (int I = 0; I <= (Infos != null ? Infos.Length : 0) - 1; I++)
    	{
    		if (Infos[I].FieldInfos != null)
    		{
    			FreeInfoRecords(ref Infos[I].FieldInfos);
    			Infos[I].FieldInfos = null;
    		}
    	}
    }

    /// <summary>
    /// Linear, case-sensitive ordinal search over one level only; nested FieldInfos are not
    /// searched and detail entries (null Field) are skipped.
    /// </summary>
    private int GetFieldIdx(string FieldName, TPutFieldInfo[] Info) {
    	int result = 0;
    	int I;
    	result =  -1;
    	for (I = 0; I <= (Info != null ? Info.Length : 0) - 1; I++)
    	{
    		if ((Info[I].Field != null) && (String.CompareOrdinal(Info[I].Field.FieldName, FieldName) == 0))
    		{
    			// Returns the packet-local index, not the array position; for example a field
    			// stored third after an ADT with two children has local index 5, not 3.
    			result = Info[I].LocalFieldIndex;
    			break;
    		}
    	}
    	// -1 means no entry at this level has that name, and callers write it into the packet
    	// unchanged.
    	return result;
    }

    /// <summary>
    /// Serializes the stored properties named in ExtraFieldProps into a property list and attaches
    /// it to the current column as the FIELDPROPS attribute.
    /// </summary>
    private void AddExtraFieldProps(TField Field) {
    	int I;
    	TMemoryStream MS;
    	TPropWriter PW;
    	MS = new TMemoryStream();
    	try
    	{
    		PW = new TPropWriter(MS, 1024);
    		try
    		{
    			PW.WriteListBegin();
    			// WriteIfStored skips names the field's class lacks or does not store, so the list
    			// can be empty apart from its begin and end markers.
    			for (I = 0; I <= Unit.ExtraFieldProps.Length - 1; I++)
    				WriteIfStored(Field, Unit.ExtraFieldProps[I], PW);
    			PW.WriteListEnd();
    			PW.FlushBuffer();
    			// A stream of two bytes or fewer is treated as holding no properties, and no
    			// attribute is added.
    			if (MS.Size > 2)
    			{
    				uint AttrID = 0x808B0001;
    				// Attribute buffer layout is a 4-byte length followed by the stream bytes; a
    				// 10-byte stream gives a 14-byte buffer with 10 in its first four bytes.
    				IntPtr Attr = Marshal.AllocHGlobal((int)(MS.Size + 4));
    				try
    				{
    					Marshal.WriteInt32(Attr, (int)MS.Size);
    					Marshal.Copy(MS.Memory, 0, Attr + 4, (int)MS.Size);
    					IntPtr AttrName  = Marshal.StringToHGlobalAnsi("FIELDPROPS");
    					try
    					{
    						// The writer receives the full buffer size including the 4-byte
    						// prefix, while the prefix itself holds only the payload length.
    						Check(FIDSWriter.AddAttribute(TPcktAttrArea.fldAttrArea, AttrName, AttrID, (uint)(MS.Size + 4), Attr));
    					}
    					finally
    					{
    						Marshal.FreeHGlobal(AttrName);
    					}
    				}
    				finally
    				{
    					Marshal.FreeHGlobal(Attr);
    				}
    			}
    		}
    		finally
    		{
    			PW.Free();
    		}
    	}
    	finally
    	{
    		MS.Free();
    	}
    }

    /// <summary>
    /// Builds the entry array for one dataset level: its fields first, then one entry per detail
    /// dataset at offset FieldCount onward; LocalIdx restarts at 1 per level while GlobalIdx keeps
    /// counting across the whole tree.
    /// </summary>
    private TPutFieldInfo[] InitFieldInfos(TDataSet ADataSet, ref int GlobalIdx) {
    	TPutFieldInfo[] result = null;
    	int LocalIdx;
    	TObjectList DetailDataSets;
    	int I;
    	LocalIdx = 1;
    	// Created with false so freeing the list at the end leaves the detail datasets themselves
    	// alive.
    	DetailDataSets = new TObjectList(false);
    	try
    	{
    		ADataSet.GetDetailDataSets(DetailDataSets);
    		result = new TPutFieldInfo[ADataSet.FieldCount + DetailDataSets.Count];
    		for (I = 0; I <= ADataSet.FieldCount - 1; I++)
    			InitFieldInfo(this, ADataSet, ADataSet.Fields[I], ref result[I], ref GlobalIdx, ref LocalIdx);
    		for (I = 0; I <= DetailDataSets.Count - 1; I++)
    			InitFieldInfo(this, DetailDataSets[I] as TDataSet, null, ref result[ADataSet.FieldCount + I], ref GlobalIdx, ref LocalIdx);
    	}
    	finally
    	{
    		DetailDataSets.Free();
    	}
    	return result;
    }

    /// <summary>
    /// Re-points Field and DataSet in an existing tree to the dataset's current field objects; it
    /// assumes the array has the same field and detail layout as when InitFieldInfos built it, and
    /// sizes and indexes are left as they were.
    /// </summary>
    private void RefreshFieldInfos(TDataSet ADataSet, ref Array Info) {
    	TObjectList DetailDataSets;
    	int I;
    	DetailDataSets = new TObjectList(false);
    	try
    	{
    		ADataSet.GetDetailDataSets(DetailDataSets);
    		for (I = 0; I <= ADataSet.FieldCount - 1; I++)
    			RefreshFieldInfo(ADataSet, ADataSet.Fields[I], ref (Info as TPutFieldInfo[])[I]);
    		for (I = 0; I <= DetailDataSets.Count - 1; I++)
    			RefreshFieldInfo(DetailDataSets[I] as TDataSet, null, ref (Info as TPutFieldInfo[])[ADataSet.FieldCount + I]);
    	}
    	finally
    	{
    		DetailDataSets.Free();
    	}
    }

    /// <summary>
    /// Per-record dispatch: entries with no field are detail datasets, and non-data kinds
    /// (calculated, lookup and the like) go to PutCalcField whatever their data type.
    /// </summary>
    private void PutProc(TPutFieldInfo Info) {
    	if (Info.Field == null)
    		PutDataSetField(Info);
    	else if (Info.Field.FieldKind != TFieldKind.fkData)
    		PutCalcField(Info);
    	else
    	{
    		switch (Info.Field.DataType)
    		{
    			case TFieldType.ftString :
    				case TFieldType.ftFixedChar :
    				case TFieldType.ftGuid :
    				PutStringField(Info);
    				break;
    			case TFieldType.ftWideString :
    				PutWideStringField(Info);
    				break;
    			case TFieldType.ftVarBytes :
    				PutVarBytesField(Info);
    				break;
    			case TFieldType.ftADT :
    				PutADTField(Info);
    				break;
    			case TFieldType.ftArray :
    				PutArrayField(Info);
    				break;
    			case TFieldType.ftReference :
    				case TFieldType.ftDataSet :
    				PutDataSetField(Info);
    				break;
    			case TFieldType.ftSmallint :
    				case TFieldType.ftInteger :
    				case TFieldType.ftWord :
    				case TFieldType.ftBoolean :
    				case TFieldType.ftFloat :
    				case TFieldType.ftCurrency :
    				case TFieldType.ftBCD :
    				case TFieldType.ftDate :
    				case TFieldType.ftTime :
    				case TFieldType.ftDateTime :
    				case TFieldType.ftBytes :
    				case TFieldType.ftAutoInc :
    				case TFieldType.ftLargeint :
    				case TFieldType.ftTimeStamp :
    				case TFieldType.ftFMTBcd :
    				PutField(Info);
    				break;
    			case TFieldType.ftBlob :
    				case TFieldType.ftMemo :
    				case TFieldType.ftGraphic :
    				case TFieldType.ftFmtMemo :
    				case TFieldType.ftParadoxOle :
    				case TFieldType.ftDBaseOle :
    				case TFieldType.ftTypedBinary :
    				case TFieldType.ftOraBlob :
    				case TFieldType.ftOraClob :
    				PutBlobField(Info);
    				break;
    			default :
    				// Any data type not listed raises through DatabaseErrorFmt with the field
    				// name, which stops the packet at that field.
    				DatabaseErrorFmt(SUnknownFieldType, new object[] { Info.Field.FieldName }, null);
    				break;
    		}
    	}
    }

    /// <summary>
    /// Emits the column descriptor and field attributes for one entry, then its child columns,
    /// recursing through AddColumn and WriteMetaData for nested structures.
    /// </summary>
    protected internal unsafe void AddColumn(TPutFieldInfo Info) {
    	int FldType;
    	int FldSize = 0;
    	int FldAttrs;
    	string SubType = null;
    	int FldPrecision;
    	int BcdBytes;

    	if ((Info.IsDetail) && (Info.Field == null))
    	{
    		// A detail dataset becomes a single column whose type word includes the total count of
    		// its nested entries from AddCount, and its own columns follow immediately through
    		// WriteMetaData.
    		FldType = 0xE0000 | AddCount(Info.FieldInfos as TPutFieldInfo[]) | 0x1000000;
    		AddColumn(this, Info.DataSet.Name, FldType, 0);
    		WriteMetaData(Info.DataSet, Info.FieldInfos as TPutFieldInfo[], false);
    	}
    	else
    	{
    		FldAttrs = 0;
    		// Attribute bits: 2 for read-only or non-data fields, 4 for required fields except
    		// autoinc, and hidden fields get both 1 and 2.
    		if (Info.Field.ReadOnly || (Info.Field.FieldKind != TFieldKind.fkData))
    			FldAttrs |= 2;
    		if (Info.Field.Required && (Info.Field.DataType != TFieldType.ftAutoInc))
    			FldAttrs |= 4;
    		if ((Info.Field.ProviderFlags & TProviderFlags.pfHidden) != 0)
    			FldAttrs |= 1 | 2;
    		// The mapped packet type goes into the upper 16 bits of FldType in every branch below,
    		// with size or count bits below it.
    		FldType = Unit.PacketTypeMap[(int)Info.Field.DataType];
    		switch (Info.Field.DataType) {
    			case TFieldType.ftString :
    				case TFieldType.ftVarBytes :
    				case TFieldType.ftFixedChar :
    				case TFieldType.ftWideString :
    				case TFieldType.ftGuid :
    				FldType = (FldType << 16) | 0x400000;
    				// Strings shorter than 255 get low bits 1, longer ones 2; Info.Size here is
    				// already adjusted by InitFieldInfo, such as DataSize minus 1 for ftString.
    				if (Info.Size < 255)
    					FldType |= 1;
    				else
    					FldType |= 2;
    				FldSize = Info.Size;
    				break;
    			case TFieldType.ftBCD :
    				// A missing or zero precision falls back to 32 digits.
    				if (!(Info.Field is TBCDField) || ((Info.Field as TBCDField).Precision == 0))
    					FldPrecision = 32;
    				else
    					FldPrecision = (Info.Field as TBCDField).Precision;
    				FldSize = FldPrecision;
    				// Byte count is half the precision rounded up to an even number: precision 15
    				// gives 7 then 8, so the low bits become 10; precision 32 gives 16 and low
    				// bits 18.
    				BcdBytes = FldPrecision >> 1;
    				BcdBytes += (BcdBytes & 1);
    				FldType = (FldType << 16) | (BcdBytes + 2);
    				break;
    			case TFieldType.ftADT :
    				// ADT columns carry their child field count in the low bits.
    				FldType = (FldType << 16) | 0x1000000 | (Info.Field as TObjectField).FieldCount;
    				break;
    			case TFieldType.ftArray :
    				// Array columns carry the element count (Size) even though only one child
    				// column is written below.
    				FldType = (FldType << 16) | 0x1000000 | 0x2000000 | (Info.Field as TObjectField).Size;
    				break;
    			case TFieldType.ftReference :
    				case TFieldType.ftDataSet :
    				FldType = (FldType << 16) | 0x1000000 | 0x4000000 | AddCount(Info.FieldInfos as TPutFieldInfo[]);
    				break;
    			case TFieldType.ftTimeStamp :
    				// The low bits hold the byte size of TSQLTimeStamp.
    				FldType = (FldType << 16) | sizeof(TSQLTimeStamp);
    				break;
    			case TFieldType.ftFMTBcd :
    				if (!(Info.Field is TFMTBCDField))
    				{
    					// Without a TFMTBCDField the precision is recovered from DataSize:
    					// DataSize 18 gives (18 - 2) * 2 = 32; a result of zero or less falls back
    					// to 32.
    					FldPrecision = (Info.Field.DataSize - 2) << 1;
    					if (FldPrecision <= 0)
    						FldPrecision = 32;
    				}
    				else if ((Info.Field as TFMTBCDField).Precision == 0)
    					FldPrecision = 32;
    				else
    					FldPrecision = (Info.Field as TFMTBCDField).Precision;
    				FldSize = FldPrecision;
    				BcdBytes = FldPrecision >> 1;
    				BcdBytes += (BcdBytes & 1);
    				FldType = (FldType << 16) | (BcdBytes + 2);
    				break;
    			default :
    				// Blob classes get the same 0x400000 flag as strings with low bits 4 and
    				// report their Size as WIDTH; every other type carries Info.Size in the low
    				// bits.
    				if ((TObjectHelper.ClassType(Info.Field) as TField.TFieldClass).IsBlob())
    				{
    					FldType = (FldType << 16) | 0x400000 | 4;
    					FldSize = Info.Field.Size;
    				}
    				else
    					FldType = (FldType << 16) | Info.Size;
    				break;
    		}
    		// Field attributes added after this call and before the child columns are written keep
    		// this column's attributes grouped with it.
    		AddColumn(this, Info.Field.FieldName, FldType, FldAttrs);
    		if (Info.Field.FieldKind != TFieldKind.fkData)
    			AddAttribute(TPcktAttrArea.fldAttrArea, "SERVER_CALC", true, true);
    		// PROVFLAGS is written only when the flags differ from the pfInUpdate plus pfInWhere
    		// combination, and it is cast to a byte.
    		if (Info.Field.ProviderFlags != (TProviderFlags.pfInUpdate | TProviderFlags.pfInWhere))
    			AddAttribute(TPcktAttrArea.fldAttrArea, "PROVFLAGS", IntToOleVariant((byte)Info.Field.ProviderFlags), true);
    		if (Info.Field.Origin != "")
    			AddAttribute(TPcktAttrArea.fldAttrArea, "ORIGIN", Info.Field.Origin, true);
    		// FldSize stays 0 except for string-like, BCD, FMTBcd and blob columns, so only those
    		// get WIDTH.
    		if (FldSize > 0)
    			AddAttribute(TPcktAttrArea.fldAttrArea, "WIDTH", IntToOleVariant(FldSize), false);
    		switch (Info.Field.DataType)
    		{
    			case TFieldType.ftBCD :
    				case TFieldType.ftFMTBcd :
    				// DECIMALS carries the field's Size, which for these BCD field kinds is used
    				// as the scale.
    				if (Info.Field.Size != 0)
    					AddAttribute(TPcktAttrArea.fldAttrArea, "DECIMALS", IntToOleVariant(Info.Field.Size), false);
    				break;
    		}
    		// Adds MINVALUE and MAXVALUE only when the field class and its range allow it.
    		PutParamAttr(this, Info.Field);
    		switch (Info.Field.DataType) {
    			case TFieldType.ftString :
    				if ((Info.Field is TStringField) && (Info.Field as TStringField).FixedChar)
    					SubType = "FixedChar";
    				else
    					SubType = "";
    				break;
    			case TFieldType.ftCurrency :
    				SubType = "Money";
    				break;
    			case TFieldType.ftVarBytes :
    				case TFieldType.ftBlob :
    				SubType = "Binary";
    				break;
    			case TFieldType.ftAutoInc :
    				SubType = "Autoinc";
    				break;
    			case TFieldType.ftMemo :
    				SubType = "Text";
    				break;
    			case TFieldType.ftGraphic :
    				SubType = "Graphics";
    				break;
    			case TFieldType.ftFmtMemo :
    				SubType = "Formatted";
    				break;
    			case TFieldType.ftParadoxOle :
    				SubType = "Ole";
    				break;
    			case TFieldType.ftDBaseOle :
    				SubType = "dBASEOle";
    				break;
    			case TFieldType.ftTypedBinary :
    				SubType = "TypedBinary";
    				break;
    			case TFieldType.ftADT :
    				// An ADT directly inside a reference or dataset field is marked
    				// ADTNestedTable.
    				if ((Info.Field.ParentField != null) && ((Info.Field.ParentField.DataType == TFieldType.ftReference) || (Info.Field.ParentField.DataType == TFieldType.ftDataSet)))
    					SubType = "ADTNestedTable";
    				else
    					SubType = "";
    				break;
    			case TFieldType.ftReference :
    				SubType = "Reference";
    				break;
    			case TFieldType.ftOraBlob :
    				SubType = "HBinary";
    				break;
    			case TFieldType.ftOraClob :
    				SubType = "HMemo";
    				break;
    			case TFieldType.ftGuid :
    				SubType = "Guid";
    				break;
    			default :
    				SubType = "";
    				break;
    		}
    		if (SubType != "")
    			AddAttribute(TPcktAttrArea.fldAttrArea, "SUBTYPE", SubType, false);
    		if (Info.Field is TObjectField)
    			AddAttribute(TPcktAttrArea.fldAttrArea, "TYPENAME", (Info.Field as TObjectField).ObjectType, false);
    		// Extra field properties are serialized only when poIncFieldProps is set.
    		if ((Options & TProviderOptions.poIncFieldProps) != 0)
    			AddExtraFieldProps(Info.Field);
    		switch (Info.Field.DataType)
    		{
    			case TFieldType.ftADT :
    				case TFieldType.ftArray :
    				int I;
    				// For arrays, FieldInfos holds a single template entry, so one child column
    				// describes every element.
    				for (I = 0; I <= (Info.FieldInfos as TPutFieldInfo[])?.Length - 1; I++)
    					AddColumn((Info.FieldInfos as TPutFieldInfo[])[I]);
    				break;
    			case TFieldType.ftReference :
    				case TFieldType.ftDataSet :
    				if (Info.Field is TDataSetField)
    					WriteMetaData((Info.Field as TDataSetField).NestedDataSet, Info.FieldInfos as TPutFieldInfo[], Info.Field.DataType == TFieldType.ftReference);
    				break;
    		}
    	}
    }

    /// <summary>
    /// Adds constraint attributes in a fixed order: record constraints from the dataset's
    /// Constraints property (found by name through RTTI), then each field's default expression,
    /// then its imported and custom constraints.
    /// </summary>
    protected internal void AddConstraints(TDataSet DataSet) {
    	TExprParser ExprParser = null;
    	TField Field = null;
    	int I = 0;
    	TCheckConstraint Constr = null;
    	TCheckConstraints Constraints = null;
    	Object Prop = null;
    	string SError = null;
    	ExprParser = new TExprParser(DataSet, "", 0, 0, "", null, FieldTypeMap);
    	try
    	{
    		// A dataset without a Constraints property, or one of another type, skips the record
    		// constraints but still gets field constraints.
    		Prop = Unit.GetObjectProperty(DataSet, "Constraints");
    		if ((Prop != null) && (Prop is TCheckConstraints))
    		{
    			Constraints = (TCheckConstraints)Prop;
    			try
    			{
    				for (I = 0; I <= Constraints.Count - 1; I++)
    				{
    					Constr = (Constraints[I]);
    					// Imported and custom constraints share one error message, and empty
    					// expressions are skipped inside AddConstraintAttr.
    					AddConstraintAttr(this, ExprParser, Constr.ImportedConstraint, Constr.ErrorMessage, "", 0, TConstraintType.ctRecord, false);
    					AddConstraintAttr(this, ExprParser, Constr.CustomConstraint, Constr.ErrorMessage, "", 0, TConstraintType.ctRecord, false);
    				}
    			}
    			catch (Exception E)
    			{
    				// Non-Exception objects thrown across the runtime arrive wrapped, so the real
    				// thrown object is unwrapped before its message is taken.
    				object ExceptObj = E is RuntimeWrappedException ? (E as RuntimeWrappedException).WrappedException : E;
    				if (DataSet.Name != "")
    					SError = Format("%s: %s", new object[] { DataSet.Name, SRecConstFail });
    				else
    					SError = SRecConstFail;
    				if (ExceptObj is Exception)
    					throw EDSWriter.CreateFmt(EDSWriter.ProviderErrorKind.Default, SError, new object[] { (ExceptObj as Exception).Message });
    				else
    					throw EDSWriter.CreateFmt(EDSWriter.ProviderErrorKind.Default, SError, new object[] { "" });
    			}
    		}
    		for (I = 0; I <= DataSet.FieldList.Count - 1; I++)
    		{
    			Field = (DataSet.FieldList[I]);
    			try
    			{
    				// Field indexes passed to the parser are one-based positions in FieldList (I +
    				// 1).
    				AddConstraintAttr(this, ExprParser, Field.DefaultExpression, "", Field.FullName, I + 1, TConstraintType.ctDefault, false);
    			}
    			catch (Exception E)
    			{
    				object ExceptObj = E is RuntimeWrappedException ? (E as RuntimeWrappedException).WrappedException : E;
    				// The error prefix prefers the field's component name, then dataset name plus
    				// FullName, then FullName alone.
    				if (Field.Name != "")
    					SError = Format("%s: %s", new object[] { Field.Name, SDefExprFail });
    				else if (Field.DataSet.Name != "")
    					SError = Format("%s.%s: %s", new object[] { Field.DataSet.Name, Field.FullName, SDefExprFail });
    				else
    					SError = Format("%s: %s", new object[] { Field.FullName, SDefExprFail });
    				if (ExceptObj is Exception)
    					throw EDSWriter.CreateFmt(EDSWriter.ProviderErrorKind.Default, SError, new object[] { (ExceptObj as Exception).Message });
    				else
    					throw EDSWriter.CreateFmt(EDSWriter.ProviderErrorKind.Default, SError, new object[] { "" });
    			}
    			try
    			{
    				AddConstraintAttr(this, ExprParser, Field.ImportedConstraint, Field.ConstraintErrorMessage, Field.FullName, I + 1, TConstraintType.ctField, false);
    				AddConstraintAttr(this, ExprParser, Field.CustomConstraint, Field.ConstraintErrorMessage, Field.FullName, I + 1, TConstraintType.ctField, false);
    			}
    			catch (Exception E)
    			{
    				object ExceptObj = E is RuntimeWrappedException ? (E as RuntimeWrappedException).WrappedException : E;
    				if (Field.Name != "")
    					SError = Format("%s: %s", new object[] { Field.Name, SFieldConstFail });
    				else if (Field.DataSet.Name != "")
    					SError = Format("%s.%s: %s", new object[] { Field.DataSet.Name, Field.FullName, SFieldConstFail });
    				else
    					SError = Format("%s: %s", new object[] { Field.FullName, SFieldConstFail });
    				if (ExceptObj is Exception)
    					throw EDSWriter.CreateFmt(EDSWriter.ProviderErrorKind.Default, SError, new object[] { (ExceptObj as Exception).Message });
    				else
    					throw EDSWriter.CreateFmt(EDSWriter.ProviderErrorKind.Default, SError, new object[] { "" });
    			}
    		}
    	}
    	finally
    	{
    		ExprParser.Free();
    	}
    }

    /// <summary>
    /// Lets the OnGetParams handler add arbitrary packet-level attributes; each item it puts in the
    /// list is cast to TPacketAttribute and added with its own IncludeInDelta flag.
    /// </summary>
    protected internal void AddDataSetAttributes(TDataSet DataSet) {
    	TList Attributes;
    	int I;
    	if (FOnGetParams != null) {
    		Attributes = new TList();
    		try
    		{
    			FOnGetParams(DataSet, Attributes);
    			for (I = 0; I <= Attributes.Count - 1; I++)
    			{
    				TPacketAttribute Attr = (TPacketAttribute)Attributes[I];
    				AddAttribute(TPcktAttrArea.pcktAttrArea, Attr.Name, Attr.Value, Attr.IncludeInDelta);
    			}
    		}
    		finally
    		{
    			Attributes.Free();
    		}
    	}
    }

    /// <summary>
    /// Writes one MD_FIELDLINKS attribute per detail-dataset entry at this level, tying master
    /// fields to the detail's fields by local index.
    /// </summary>
    protected internal void AddFieldLinks(TPutFieldInfo[] Info) {
    	int I;
    	TObjectList MasterLinkFields = null;
    	TObjectList DetailLinkFields = null;
    	Object FieldLinksArray = null;
    	MasterLinkFields = new TObjectList(false);
    	try
    	{
    		DetailLinkFields = new TObjectList(false);
    		try
    		{
    			for (I = 0; I <= Info?.Length - 1; I++)
    			{
    				if (Info[I].IsDetail && (Info[I].Field == null))
    				{
    					Info[I].DataSet.GetDetailLinkFields(MasterLinkFields, DetailLinkFields);
    					// Links are written only when there is at least one master field and no
    					// more master fields than detail fields.
    					if ((MasterLinkFields.Count > 0) && (MasterLinkFields.Count <= DetailLinkFields.Count))
    					{
    						// The array has 2N+1 slots (bounds 0 to 2N): slot 0 is the detail's
    						// local index, slots 1..N the master fields, slots N+1..2N the detail
    						// fields; for N = 2 the layout is [detail, m1, m2, d1, d2].
    						FieldLinksArray = VarArrayCreate(new int[]{0, MasterLinkFields.Count << 1}, 2);
    						SetItem(FieldLinksArray, new int[]{0}, IntToOleVariant(Info[I].LocalFieldIndex));
    						int J;
    						for (J = 0; J <= MasterLinkFields.Count - 1; J++)
    							SetItem(FieldLinksArray, new int[]{J + 1}, IntToOleVariant(GetFieldIdx((MasterLinkFields[J] as TField).FieldName, Info)));
    						for (J = 0; J <= MasterLinkFields.Count - 1; J++)
    							SetItem(FieldLinksArray, new int[]{J + MasterLinkFields.Count + 1}, IntToOleVariant(GetFieldIdx((DetailLinkFields[J] as TField).FieldName, Info[I].FieldInfos as TPutFieldInfo[])));
    						AddAttribute(TPcktAttrArea.pcktAttrArea, "MD_FIELDLINKS", FieldLinksArray, false);
    					}
    				}
    			}
    		}
    		finally
    		{
    			DetailLinkFields.Free();
    		}
    	}
    	finally
    	{
    		MasterLinkFields.Free();
    	}
    }

    /// <summary>
    /// Writes DEFAULT_ORDER, PRIMARY_KEY and UNIQUE_KEY attributes; the three scratch lists in
    /// State are shared with AddIndexDef, which clears them on every call.
    /// </summary>
    protected internal void AddIndexDefs(TDataSet DataSet, TPutFieldInfo[] Info) {
    	ProviderFieldState State = default(ProviderFieldState);
    	int I = 0;
    	TIndexDefs IndexDefs = null;
    	TIndexDef PrimaryIndex = null;
    	TIndexDef DefaultOrderIndex = null;
    	Object Value = null;
    	string Keys = null;
    	Keys = "";
    	State.Info = Info;
    	State.DataSet = DataSet;
    	State.FieldList = new TObjectList(false);
    	try
    	{
    		State.CaseList = new TObjectList(false);
    		try
    		{
    			State.DescList = new TObjectList(false);
    			try
    			{
    				// poRetainServerOrder suppresses DEFAULT_ORDER entirely.
    				if ((Options & TProviderOptions.poRetainServerOrder) == 0)
    					DefaultOrderIndex = (State.DataSet as IProviderSupport).PSGetDefaultOrder();
    				else
    					DefaultOrderIndex = null;
    				if (DefaultOrderIndex != null)
    				{
    					try
    					{
    						Value = AddIndexDef(this, ref State, DefaultOrderIndex);
    						AddAttribute(TPcktAttrArea.pcktAttrArea, "DEFAULT_ORDER", Value, false);
    					}
    					finally
    					{
    						// The default-order index is freed here once its attribute is written.
    						DefaultOrderIndex.Free();
    					}
    				}
    				Keys = (State.DataSet as IProviderSupport).PSGetKeyFields();
    				IndexDefs = (State.DataSet as IProviderSupport).PSGetIndexDefs(TIndexOptions.ixUnique);
    				try
    				{
    					// An empty key field list means no PRIMARY_KEY attribute at all.
    					if (Keys != "")
    					{
    						Value = Null();
    						if (IndexDefs != null)
    						{
    							PrimaryIndex = IndexDefs.GetIndexForFields(Keys, false);
    							if (PrimaryIndex != null)
    							{
    								Value = AddIndexDef(this, ref State, PrimaryIndex);
    								PrimaryIndex.Free();
    							}
    						}
    						// When no unique index covers the key fields, the key is built
    						// straight from the key field list as plain local indexes with no case
    						// or descending flags.
    						if (VarIsNull(Value))
    						{
    							State.FieldList.Clear();
    							State.DataSet.GetFieldList(State.FieldList, Keys);
    							Value = VarArrayCreate(new int[]{0, State.FieldList.Count - 1}, 2);
    							for (I = 0; I <= State.FieldList.Count - 1; I++)
    								SetItem(Value, new int[]{I}, IntToOleVariant(GetFieldIdx((State.FieldList[I] as TField).FieldName, State.Info)));
    						}
    						if (!VarIsNull(Value))
    							AddAttribute(TPcktAttrArea.pcktAttrArea, "PRIMARY_KEY", Value, false);
    					}
    					if (IndexDefs != null)
    					{
    						for (I = 0; I <= IndexDefs.Count - 1; I++)
    						{
    							// Every unique index is also emitted as its own UNIQUE_KEY,
    							// including one already used for PRIMARY_KEY.
    							Value = AddIndexDef(this, ref State, IndexDefs[I]);
    							AddAttribute(TPcktAttrArea.pcktAttrArea, "UNIQUE_KEY", Value, false);
    						}
    					}
    				}
    				finally
    				{
    					IndexDefs?.Free();
    				}
    			}
    			finally
    			{
    				State.DescList.Free();
    			}
    		}
    		finally
    		{
    			State.CaseList.Free();
    		}
    	}
    	finally
    	{
    		State.FieldList.Free();
    	}
    }

    /// <summary>
    /// Writes a zero-length status entry for the ADT itself (null or changed), then each child
    /// value in order; children are written even when the ADT is null.
    /// </summary>
    protected internal void PutADTField(TPutFieldInfo Info) {
    	int I = 0;
    	if (Info.Field.IsNull)
    		FIDSWriter.PutField(TPcktFldStatus.fldIsNull, 0, IntPtr.Zero);
    	else
    		FIDSWriter.PutField(TPcktFldStatus.fldIsChanged, 0, IntPtr.Zero);
    	for (I = 0; I <= (Info.FieldInfos as TPutFieldInfo[])?.Length - 1; I++)
    		PutProc((Info.FieldInfos as TPutFieldInfo[])[I]);
    }

    /// <summary>
    /// Array elements reuse the single template entry: each element field is bound to it with
    /// AssignFieldInfo and then written, so the count comes from the field's FieldCount at write
    /// time.
    /// </summary>
    protected internal void PutArrayField(TPutFieldInfo Info) {
    	int I;
    	if (Info.Field.IsNull)
    		FIDSWriter.PutField(TPcktFldStatus.fldIsNull, 0, IntPtr.Zero);
    	else
    		FIDSWriter.PutField(TPcktFldStatus.fldIsChanged, 0, IntPtr.Zero);
    	for (I = 0; I <= (Info.Field as TArrayField).FieldCount - 1; I++)
    	{
    		AssignFieldInfo((Info.Field as TArrayField).Fields[I], ref (Info.FieldInfos as TPutFieldInfo[])[0]);
    		PutProc((Info.FieldInfos as TPutFieldInfo[])[0]);
    	}
    }

    /// <summary>
    /// Writes blob contents inline unless poFetchBlobsOnDemand is set, in which case only a 4-byte
    /// size placeholder with a flagged length constant goes into the row.
    /// </summary>
    protected internal void PutBlobField(TPutFieldInfo Info) {
    	string s = null;
    	IntPtr Data = IntPtr.Zero;
    	byte[] Tmp = null;
    	byte[] Bytes = new byte[8192];
    	if ((Options & TProviderOptions.poFetchBlobsOnDemand) == 0)
    	{
    		// GetBlobFieldData fills Bytes by reference and may replace it; its return value is
    		// the byte count, and 0 is written as null.
    		Info.Size = Info.DataSet.GetBlobFieldData(Info.FieldNo, ref Bytes);
    		if (Info.Size != 0)
    		{
    			// Makes room for a zero byte after the data so the buffer ends in a terminator
    			// before conversion.
    			if ((Bytes != null ? Bytes.Length : 0) <= Info.Size)
    				Array.Resize(ref Bytes, Info.Size + 1);
    			Bytes[Info.Size] = 0;
    			Data = IntPtr.Zero;
    			try
    			{
    				if ((Info.Field as TBlobField).Transliterate)
    				{
    					// Transliterated blobs are converted to a string, re-encoded, and their
    					// new byte length replaces Info.Size.
    					Info.DataSet.Translate(StringOf(Bytes), ref s, false);
    					Tmp = BytesOf(s); Info.Size = Tmp != null ? Tmp.Length : 0;
    					Data = Marshal.AllocHGlobal(Info.Size);
    					Marshal.Copy(Tmp, 0, Data, Info.Size);
    				}
    				else
    				{
    					Data = Marshal.AllocHGlobal(Bytes.Length);
    					Marshal.Copy(Bytes, 0, Data, Bytes.Length);
    				}
    				// The writer is told Info.Size bytes even though the unconverted branch copies
    				// the whole buffer.
    				FIDSWriter.PutField(TPcktFldStatus.fldIsChanged, (uint)Info.Size, Data);
    			}
    			finally
    			{
    				if (Data != IntPtr.Zero)
    					Marshal.FreeHGlobal(Data);
    			}
    		}
    		else
    			FIDSWriter.PutField(TPcktFldStatus.fldIsNull, 0, IntPtr.Zero);
    	}
    	else
    	{
    		Data = Marshal.AllocHGlobal(4);
    		try
    		{
    			Marshal.WriteInt32(Data, Info.Size);
    			FIDSWriter.PutField(TPcktFldStatus.fldIsChanged, 0x80000001, Data);
    		}
    		finally
    		{
    			Marshal.FreeHGlobal(Data);
    		}
    	}
    }

    /// <summary>
    /// Writes calculated and other non-data fields, which are read by field object into a fixed
    /// 8192-byte buffer rather than by field number.
    /// </summary>
    protected internal void PutCalcField(TPutFieldInfo Info) {
    	IntPtr Data = IntPtr.Zero;
    	byte[] Bytes = null;
    	string s = null;
    	Data = Marshal.AllocHGlobal(8192);
    	try
    	{
    		if (Info.DataSet.GetFieldData(Info.Field, Data))
    		{
    			// Only string fields have their size recomputed per value; other types keep the
    			// size set by InitFieldInfo.
    			if (Info.Field is TStringField)
    			{
    				if ((Info.Field as TStringField).Transliterate)
    				{
    					Bytes = new byte[8192];
    					Marshal.Copy(Data, Bytes, 0, 8192);
    					Info.Size = Info.DataSet.Translate(StringOf(Bytes), ref s, false);
    				}
    				else
    				{
    					Bytes = new byte[8192];
    					Marshal.Copy(Data, Bytes, 0, 8192);
    					s = StringOf(Bytes);
    					Info.Size = s?.Length ?? 0;
    				}
    			}
    			// The original raw buffer is what gets written, with the length computed above.
    			FIDSWriter.PutField(TPcktFldStatus.fldIsChanged, (uint)Info.Size, Data);
    		}
    		else
    			FIDSWriter.PutField(TPcktFldStatus.fldIsNull, 0, IntPtr.Zero);
    	}
    	finally
    	{
    		Marshal.FreeHGlobal(Data);
    	}
    }

    /// <summary>
    /// Writes a nested-dataset field or detail dataset as a 4-byte marker followed, unless details
    /// are fetched on demand, by all its rows.
    /// </summary>
    protected internal void PutDataSetField(TPutFieldInfo Info) {
    	IntPtr NestedInfo = IntPtr.Zero;
    	TDataSet DataSet = null;
    	if (Info.Field != null)
    	{
    		// A null nested field is written as null and nothing more.
    		if (Info.Field.IsNull)
    		{
    			FIDSWriter.PutField(TPcktFldStatus.fldIsNull, 0, IntPtr.Zero);
    			return;
    		}
    		DataSet = (Info.Field as TDataSetField).NestedDataSet;
    	}
    	else
    		DataSet = Info.DataSet;
    	NestedInfo = Marshal.AllocHGlobal(4);
    	try
    	{
    		// The marker is int.MinValue for on-demand details and -1 when the rows follow inline.
    		if ((Options & TProviderOptions.poFetchDetailsOnDemand) != 0)
    			Marshal.WriteInt32(NestedInfo, int.MinValue);
    		else
    			Marshal.WriteInt32(NestedInfo, -1);
    		FIDSWriter.PutField(TPcktFldStatus.fldIsChanged, 4, NestedInfo);
    		if (((Options & TProviderOptions.poFetchDetailsOnDemand) == 0) && (Marshal.ReadInt32(NestedInfo) == -1))
    		{
    			// Rewinds the nested dataset so every row is written, and lifts BlockReadSize for
    			// the pass; RecsOut -1 means unlimited.
    			DataSet.UpdateCursorPos();
    			DataSet.First();
    			DataSet.BlockReadSize = int.MaxValue;
    			try
    			{
    				WriteDataSet(DataSet, ref Info.FieldInfos, -1);
    				// Closes the nested row block; BlockReadSize is reset to 0 in the finally even
    				// if writing fails.
    				FIDSWriter.EndOfNestedRows();
    			}
    			finally
    			{
    				DataSet.BlockReadSize = 0;
    			}
    		}
    	}
    	finally
    	{
    		Marshal.FreeHGlobal(NestedInfo);
    	}
    }

    /// <summary>
    /// Fixed-size types: the buffer is exactly Info.Size bytes and the value is copied as-is.
    /// </summary>
    protected internal void PutField(TPutFieldInfo Info) {
    	IntPtr Data = IntPtr.Zero;
    	Data = Marshal.AllocHGlobal(Info.Size);
    	try
    	{
    		if (Info.DataSet.GetFieldData(Info.FieldNo, Data))
    			FIDSWriter.PutField(TPcktFldStatus.fldIsChanged, (uint)Info.Size, Data);
    		else
    			FIDSWriter.PutField(TPcktFldStatus.fldIsNull, 0, IntPtr.Zero);
    	}
    	finally
    	{
    		Marshal.FreeHGlobal(Data);
    	}
    }

    /// <summary>
    /// Strings are read into a buffer one byte larger than Info.Size, and the length reported is
    /// the text length, not the field width.
    /// </summary>
    protected internal void PutStringField(TPutFieldInfo Info) {
    	IntPtr Data = IntPtr.Zero;
    	byte[] Bytes = null;
    	string s = null;
    	Data = Marshal.AllocHGlobal(Info.Size + 1);
    	try
    	{
    		if (Info.DataSet.GetFieldData(Info.FieldNo, Data))
    		{
    			if ((Info.Field is TStringField) && (Info.Field as TStringField).Transliterate)
    			{
    				Array.Resize(ref Bytes, Info.Size + 1);
    				Marshal.Copy(Data, Bytes, 0, Info.Size);
    				Info.Size = Info.DataSet.Translate(StringOf(Bytes), ref s, false);
    			}
    			else
    			{
    				Array.Resize(ref Bytes, Info.Size + 1);
    				Marshal.Copy(Data, Bytes, 0, Info.Size);
    				// Text stops at the first NUL: with Info.Size 10 and value "abc", the buffer
    				// reads "abc\0..." and the length sent is 3.
    				s = StringOf(Bytes).Split('\0')[0];
    				Info.Size = s?.Length ?? 0;
    			}
    			FIDSWriter.PutField(TPcktFldStatus.fldIsChanged, (uint)Info.Size, Data);
    		}
    		else
    			FIDSWriter.PutField(TPcktFldStatus.fldIsNull, 0, IntPtr.Zero);
    	}
    	finally
    	{
    		Marshal.FreeHGlobal(Data);
    	}
    }

    /// <summary>
    /// Wide strings are read as NUL-terminated UTF-16 and sent with a byte length of twice the
    /// character count, so 5 characters give 10 bytes.
    /// </summary>
    protected internal void PutWideStringField(TPutFieldInfo Info) {
    	IntPtr Data = IntPtr.Zero;
    	Data = Marshal.AllocHGlobal(2 * (Info.Size + 1));
    	try
    	{
    		if (Info.DataSet.GetFieldData(Info.Field, Data, false))
    		{
    			string S = Marshal.PtrToStringUni(Data);
    			Info.Size = S?.Length ?? 0;
    			FIDSWriter.PutField(TPcktFldStatus.fldIsChanged, (uint)(Info.Size << 1), Data);
    		}
    		else
    			FIDSWriter.PutField(TPcktFldStatus.fldIsNull, 0, IntPtr.Zero);
    	}
    	finally
    	{
    		Marshal.FreeHGlobal(Data);
    	}
    }

    /// <summary>
    /// Var-bytes data starts with a 2-byte unsigned length; the payload after it is written with
    /// that length, so a prefix of 5 sends the 5 bytes at offset 2.
    /// </summary>
    protected internal void PutVarBytesField(TPutFieldInfo Info) {
    	IntPtr Data = IntPtr.Zero;
    	ushort Size;
    	Data = Marshal.AllocHGlobal(8192);
    	try
    	{
    		if (Info.DataSet.GetFieldData(Info.FieldNo, Data))
    		{
    			Size = unchecked((ushort)Marshal.ReadInt16(Data));
    			FIDSWriter.PutField(TPcktFldStatus.fldIsChanged, Size, Data + 2);
    		}
    		else
    			FIDSWriter.PutField(TPcktFldStatus.fldIsNull, 0, IntPtr.Zero);
    	}
    	finally
    	{
    		Marshal.FreeHGlobal(Data);
    	}
    }

    /// <summary>
    /// Closes only the detail datasets this writer opened, per the Opened flags in the top-level
    /// tree.
    /// </summary>
    protected internal void Reset() {
    	CloseDetails(FPutFieldInfo as TPutFieldInfo[]);
    }

    /// <summary>
    /// Writes all column descriptors for one level, then packet-level attributes in a fixed order:
    /// flags, constraints, indexes, field links, cascade semantics and handler attributes.
    /// </summary>
    protected internal void WriteMetaData(TDataSet DataSet, TPutFieldInfo[] Info, bool IsReference = false) {
    	int I;
    	for (I = 0; I <= Info?.Length - 1; I++)
    		AddColumn(Info[I]);
    	// Reference fields force READONLY even without poReadOnly.
    	if (((Options & TProviderOptions.poReadOnly) != 0) | IsReference)
    		AddAttribute(TPcktAttrArea.pcktAttrArea, "READONLY", true, false);
    	if ((Options & TProviderOptions.poDisableEdits) != 0)
    		AddAttribute(TPcktAttrArea.pcktAttrArea, "DISABLE_EDITS", true, false);
    	if ((Options & TProviderOptions.poDisableInserts) != 0)
    		AddAttribute(TPcktAttrArea.pcktAttrArea, "DISABLE_INSERTS", true, false);
    	if ((Options & TProviderOptions.poDisableDeletes) != 0)
    		AddAttribute(TPcktAttrArea.pcktAttrArea, "DISABLE_DELETES", true, false);
    	if ((Options & TProviderOptions.poNoReset) != 0)
    		AddAttribute(TPcktAttrArea.pcktAttrArea, "NO_RESET_CALL", true, false);
    	if (Constraints)
    		AddConstraints(DataSet);
    	AddIndexDefs(DataSet, Info);
    	AddFieldLinks(Info);
    	// Cascade bits: 1 for deletes and 2 for updates, so both options give MD_SEMANTICS 3.
    	I = 0;
    	if ((Options & TProviderOptions.poCascadeDeletes) != 0)
    		I = 1;
    	if ((Options & TProviderOptions.poCascadeUpdates) != 0)
    		I |= 2;
    	if (I != 0)
    		AddAttribute(TPcktAttrArea.pcktAttrArea, "MD_SEMANTICS", IntToOleVariant(I), true);
    	AddDataSetAttributes(DataSet);
    	// Only nested levels (Info not the same array as FPutFieldInfo) end with this empty
    	// attribute call carrying no name and zero size.
    	if (Info != FPutFieldInfo as TPutFieldInfo[]) {
    		Check(FIDSWriter.AddAttribute(TPcktAttrArea.pcktAttrArea, IntPtr.Zero, 0, 0, IntPtr.Zero));
    	}
    }

    /// <summary>
    /// Writes up to RecsOut rows from the current cursor position and returns how many were
    /// written; -1 means no limit.
    /// </summary>
    protected internal int WriteDataSet(TDataSet DataSet, ref Array Info, int RecsOut) {
    	bool ActiveDetailDataSets;
    	IntPtr DataFlag = IntPtr.Zero;
    	int I;
    	int Count = 0;
    	if (RecsOut == -1)
    		RecsOut = int.MaxValue;
    	// Datasets with default fields may have recreated their field objects, so the tree is
    	// re-pointed before reading values.
    	if (DataSet.DefaultFields)
    		RefreshFieldInfos(DataSet, ref  Info);
    	// Detail datasets are activated for the pass, and only if any changed state are they
    	// deactivated afterwards.
    	ActiveDetailDataSets = ActivateDetailDataSets(Info as TPutFieldInfo[], true);
    	while (!DataSet.Eof && (Count < RecsOut))
    	{
    		DataFlag = Marshal.AllocHGlobal(1);
    		try
    		{
    			// Each row begins with a one-byte zero flag before its field values.
    			Marshal.WriteByte(DataFlag, 0);
    			FIDSWriter.PutField(TPcktFldStatus.fldIsChanged, 1, DataFlag);
    		}
    		finally
    		{
    			Marshal.FreeHGlobal(DataFlag);
    		}
    		for (I = 0; I <= (Info as TPutFieldInfo[])?.Length - 1; I++)
    			PutProc((Info as TPutFieldInfo[])[I]);
    		++Count;
    		// Next is skipped after the last requested row, so with RecsOut 2 the cursor stays on
    		// the second written row.
    		if (Count < RecsOut)
    			DataSet.Next();
    	}
    	if (ActiveDetailDataSets)
    		ActivateDetailDataSets(Info as TPutFieldInfo[], false);
    	return Count;
    }

    protected internal TGetParamsEvent get_OnGetParams() {
    	return FOnGetParams;
    }

    protected internal void set_OnGetParams(TGetParamsEvent Value) {
    	FOnGetParams = Value;
    }

    /// <summary>
    /// Single-slot event: adding replaces any existing handler, and removing clears it only when
    /// the same delegate is passed.
    /// </summary>
    [Browsable(false)]
    protected internal event TGetParamsEvent OnGetParams {
    	add { set_OnGetParams(value); }
    	remove {
    		if (get_OnGetParams() == value)
    			set_OnGetParams(null);
    	}
    }

    /// <summary>
    /// Frees the field tree before the base disposal, and Disposed_ makes repeated calls do
    /// nothing.
    /// </summary>
    public override void Dispose() {
    	if (!Disposed_) {
    		FreeInfoRecords(ref FPutFieldInfo);
    		FPutFieldInfo = null;
    		base.Dispose();
    		Disposed_ = true;
    	}
    }

    /// <summary>
    /// Builds or reuses metadata, writes rows from the dataset's current position, and returns the
    /// packet as a variant; RecsOut goes in as the row limit and comes back as the rows written.
    /// </summary>
    public void GetDataPacket(TDataSet DataSet, ref int RecsOut, [OleVariant] out object Data) {
    	IntPtr Packet = IntPtr.Zero;
    	Data = null;
    	InitPacketWriter(this, DataSet);
    	RecsOut = WriteDataSet(DataSet, ref FPutFieldInfo, RecsOut);
    	FIDSWriter.GetDataPacket(ref Packet);
    	DataPacketToVariant(Packet, ref Data);
    }

    [Browsable(false)]
    public bool Constraints {
    	get => FConstraints;
    	set => FConstraints = value;
    }

    [Browsable(false)]
    public TGetRecordOptions PacketOptions {
    	get => FPacketOptions;
    	set => FPacketOptions = value;
    }

    [Browsable(false)]
    public TProviderOptions Options {
    	get => FOptions;
    	set => FOptions = value;
    }

    public TDataPacketWriter() {
    }

    /// <summary>
    /// Rebinds an entry and its nested entries to another field of the same shape, used for array
    /// elements; Size and DataSet are left unchanged.
    /// </summary>
    internal static void AssignFieldInfo(TField Src, ref TPutFieldInfo Dest) {
    	Dest.Field = Src;
    	Dest.FieldNo = Src.FieldNo;
    	if (Dest.FieldInfos != null)
    	{
    		// Nested entries can only be rebound to an ADT field, and any other class raises
    		// SArrayElementError with its class name.
    		if (!(Src is TADTField))
    			throw EDSWriter.CreateFmt(EDSWriter.ProviderErrorKind.Default, SArrayElementError, new object[] { TField.ClassName(TObjectHelper.ClassType(Src) as TField.TFieldClass) });
    		TADTField ADTField = (TADTField)Src;
    		for (int I = 0; I <= ADTField.FieldCount - 1; I++)
    			AssignFieldInfo(ADTField.Fields[I], ref (Dest.FieldInfos as TPutFieldInfo[])[I]);
    	}
    }

    /// <summary>
    /// Fills one entry and advances the counters: GlobalIdx counts every entry in the whole tree,
    /// while LocalIdx numbers entries within the current dataset level.
    /// </summary>
    internal static void InitFieldInfo(TDataPacketWriter Self, TDataSet ADataSet, TField AField, ref TPutFieldInfo Info, ref int GlobalIdx, ref int LocalIdx) {
    	TPutFieldInfo[] Infos = null;
    	int I;
    	Info.IsDetail = AField == null;
    	Info.Field = AField;
    	GlobalIdx++;
    	Info.LocalFieldIndex = LocalIdx;
    	LocalIdx++;
    	if (AField == null)
    	{
    		// Inactive detail datasets are opened here, and Opened records that so CloseDetails
    		// and ActivateDetailDataSets can undo it.
    		Info.Opened = !ADataSet.Active;
    		if (Info.Opened)
    			ADataSet.Open();
    		Info.DataSet = ADataSet;
    		// A detail's own fields are numbered from 1 again by InitFieldInfos, while GlobalIdx
    		// continues.
    		Info.FieldInfos = Self.InitFieldInfos(Info.DataSet, ref GlobalIdx);
    	}
    	else
    	{
    		Info.FieldNo = Info.Field.FieldNo;
    		Info.Size = Info.Field.DataSize;
    		Info.DataSet = Info.Field.DataSet;
    		switch (Info.Field.DataType) {
    			case TFieldType.ftString :
    				case TFieldType.ftFixedChar :
    				case TFieldType.ftGuid :
    				// Size adjustments: strings drop one byte from DataSize, wide strings use Size
    				// times two, and var bytes drop their 2-byte length prefix.
    				Info.Size = Info.Size - 1;
    				break;
    			case TFieldType.ftWideString :
    				Info.Size = AField.Size << 1;
    				break;
    			case TFieldType.ftVarBytes :
    				Info.Size = Info.Size - 2;
    				break;
    			case TFieldType.ftADT :
    				{
    					TADTField ADTField = Info.Field as TADTField;
    					Infos = new TPutFieldInfo[ADTField.FieldCount];
    					// ADT children take the local indexes right after their parent.
    					for (I = 0; I <= ADTField.FieldCount - 1; I++)
    						InitFieldInfo(Self, ADataSet, ADTField.Fields[I], ref Infos[I], ref GlobalIdx, ref LocalIdx);
    					Info.FieldInfos = Infos;
    				}
    				break;
    			case TFieldType.ftArray :
    				{
    					TArrayField ArrayField = Info.Field as TArrayField;
    					Infos = new TPutFieldInfo[1];
    					int OldIdx = LocalIdx;
    					// Only element 0 gets an entry; the other elements' local indexes are
    					// reserved without entries and GlobalIdx is not advanced for them.
    					InitFieldInfo(Self, ADataSet, ArrayField.Fields[0], ref Infos[0], ref GlobalIdx, ref LocalIdx);
    					Info.FieldInfos = Infos;
    					// With 3 elements each needing one index, OldIdx 5 and LocalIdx 6 become 6
    					// + 1 * 2 = 8, reserving 5, 6 and 7.
    					LocalIdx = LocalIdx + (LocalIdx - OldIdx) * (ArrayField.FieldCount - 1);
    				}
    				break;
    			case TFieldType.ftReference :
    			case TFieldType.ftDataSet :
    				{
    					TDataSet DataSet = (Info.Field as TDataSetField).NestedDataSet;
    					// Nested dataset fields start their own local numbering at 1, and the
    					// outer LocalIdx is not advanced by them.
    					int NestedIdx = 1;
    					Infos = new TPutFieldInfo[DataSet.FieldCount];
    					for (I = 0; I <= DataSet.FieldCount - 1; I++)
    						InitFieldInfo(Self, (Info.Field as TDataSetField).NestedDataSet, DataSet.Fields[I], ref Infos[I], ref GlobalIdx, ref NestedIdx);
    					Info.FieldInfos = Infos;
    				}
    				break;
    			default :
    				break;
    		}
    	}
    }

    /// <summary>
    /// Sets every detail entry at this level, not nested ones, to the requested active state and
    /// returns true if any changed; Opened mirrors the new state.
    /// </summary>
    internal static bool ActivateDetailDataSets(TPutFieldInfo[] Info, bool ActiveState) {
    	bool result = false;
    	int I;
    	result = false;
    	for (I = 0; I <= (Info != null ? Info.Length : 0) - 1; I++)
    	{
    		if (Info[I].IsDetail && (Info[I].DataSet.Active != ActiveState))
    		{
    			Info[I].DataSet.Active = ActiveState;
    			Info[I].Opened = ActiveState;
    			result = true;
    		}
    	}
    	return result;
    }

    /// <summary>
    /// Writes a named property only when RTTI finds it on the instance's class and it is stored;
    /// otherwise nothing is written.
    /// </summary>
    internal static void WriteIfStored(MarshalByRefObject Instance, string PropName, TPropWriter Writer) {
    	MemberInfo PropInfo = null;
    	PropInfo = GetPropInfo(TObjectHelper.ClassInfo(TObjectHelper.ClassType(Instance)), PropName);
    	if ((PropInfo != null) && IsStoredProp(Instance, PropInfo))
    		Writer.WriteProperty(Instance, PropInfo);
    }

    /// <summary>
    /// Adds one column descriptor; names of 32 or more characters are rejected with 31 as the
    /// reported limit, and attributes are truncated to 16 bits.
    /// </summary>
    internal static void AddColumn(TDataPacketWriter Self, string FldName, int FldType, int Attributes) {
    	TDSDataPacketFldDesc FldDesc;
    	if ((FldName?.Length ?? 0) >= 32)
    		throw EDSWriter.CreateFmt(EDSWriter.ProviderErrorKind.Default, SFieldNameTooLong, new object[] { (byte)31 });
    	FldDesc.szFieldName = FldName;
    	FldDesc.iFieldType = FldType;
    	FldDesc.iAttributes = unchecked((ushort)Attributes);
    	Self.Check(Self.FIDSWriter.AddColumnDesc(ref FldDesc));
    }

    /// <summary>
    /// Counts entries recursively: 3 entries where one has 2 children gives 5; arrays contribute
    /// their single template entry.
    /// </summary>
    internal static int AddCount(TPutFieldInfo[] Info) {
    	int result = 0;
    	int I;
    	result = Info?.Length ?? 0;
    	for (I = 0; I <= (Info?.Length ?? 0) - 1; I++)
    		if (Info[I].FieldInfos != null) result += AddCount(Info[I].FieldInfos as TPutFieldInfo[]);
    	return result;
    }

    /// <summary>
    /// Range attributes are emitted only when at least one bound is non-zero, or for FMTBcd
    /// non-empty, so an unset range adds nothing.
    /// </summary>
    internal static void PutParamAttr(TDataPacketWriter Self, TField AField) {
    	switch (AField.DataType)
    	{
    		case TFieldType.ftSmallint :
    			case TFieldType.ftInteger :
    			if ((AField is TIntegerField) && (((AField as TIntegerField).MinValue != 0) || ((AField as TIntegerField).MaxValue != 0)))
    			{
    				Self.AddAttribute(TPcktAttrArea.fldAttrArea, "MINVALUE", (AField as TIntegerField).MinValue, false);
    				Self.AddAttribute(TPcktAttrArea.fldAttrArea, "MAXVALUE", IntToOleVariant((AField as TIntegerField).MaxValue), false);
    			}
    			break;
    		case TFieldType.ftFloat :
    			case TFieldType.ftCurrency :
    			if ((AField is TFloatField) && (((AField as TFloatField).MinValue != 0) || ((AField as TFloatField).MaxValue != 0)))
    			{
    				Self.AddAttribute(TPcktAttrArea.fldAttrArea, "MINVALUE", DoubleToOleVariant((AField as TFloatField).MinValue), false);
    				Self.AddAttribute(TPcktAttrArea.fldAttrArea, "MAXVALUE", DoubleToOleVariant((AField as TFloatField).MaxValue), false);
    			}
    			break;
    		case TFieldType.ftBCD :
    			if ((AField is TBCDField) && (((AField as TBCDField).MinValue != (Currency)0) || ((AField as TBCDField).MaxValue != (Currency)0)))
    			{
    				Self.AddAttribute(TPcktAttrArea.fldAttrArea, "MINVALUE", CurrToOleVariant((AField as TBCDField).MinValue), false);
    				Self.AddAttribute(TPcktAttrArea.fldAttrArea, "MAXVALUE", CurrToOleVariant((AField as TBCDField).MaxValue), false);
    			}
    			break;
    		case TFieldType.ftFMTBcd :
    			if (AField is TFMTBCDField) {
    				if ((!String.Equals((AField as TFMTBCDField).MaxValue, "")) || (!String.Equals((AField as TFMTBCDField).MinValue, ""))) {
    					// FMTBcd bounds are converted using the field's Precision and Size.
    					Self.AddAttribute(TPcktAttrArea.fldAttrArea, "MINVALUE", FMTBcdToOleVariant(VarFMTBcdCreate((AField as TFMTBCDField).MinValue, unchecked((ushort)(AField as TFMTBCDField).Precision), unchecked((ushort)(AField as TFMTBCDField).Size))), false);
    					Self.AddAttribute(TPcktAttrArea.fldAttrArea, "MAXVALUE", FMTBcdToOleVariant(VarFMTBcdCreate((AField as TFMTBCDField).MaxValue, unchecked((ushort)(AField as TFMTBCDField).Precision), unchecked((ushort)(AField as TFMTBCDField).Size))), false);
    				}
    			}
    			break;
    	}
    }

    /// <summary>
    /// Adds one constraint attribute whose name is chosen by constraint type; null or empty
    /// expressions add nothing.
    /// </summary>
    internal static void AddConstraintAttr(TDataPacketWriter Self, TExprParser ExprParser, string ExprText, string ExprErrMsg, string FieldName, int FieldIndex, TConstraintType ConstraintType, bool Required) {
    	IntPtr ConstTypeStr = IntPtr.Zero;
    	int BufSize = 0;
    	IntPtr Attr = IntPtr.Zero;
    	if (!string.IsNullOrEmpty(ExprText)) {
    		BufSize = 8192;
    		Attr = Marshal.AllocHGlobal(BufSize);
    		try
    		{
    			// The first 4 bytes are kept for the length prefix, so AddSQLExprAttr gets 8188
    			// bytes starting at offset 4.
    			BufSize -= 4;
    			AddSQLExprAttr(ExprParser, ExprText, ExprErrMsg, FieldName, FieldIndex, ConstraintType, Required, Attr + 4, ref BufSize);
    			// The value AddSQLExprAttr leaves in BufSize becomes the prefix, and with 4 added
    			// it becomes the attribute length.
    			Marshal.WriteInt32(Attr, BufSize);
    			ConstTypeStr = Marshal.StringToHGlobalAnsi(ConstraintAttrs.TypeStr[(int)ConstraintType]);
    			try
    			{
    				Self.Check(Self.FIDSWriter.AddAttribute(TPcktAttrArea.pcktAttrArea, ConstTypeStr, (uint)ConstraintAttrs.Attr, (uint)(BufSize + 4), Attr));
    			}
    			finally
    			{
    				Marshal.FreeHGlobal(ConstTypeStr);
    			}
    		}
    		finally
    		{
    			Marshal.FreeHGlobal(Attr);
    		}
    	}
    }

    /// <summary>
    /// Returns one element per index field holding its local index, with 0x4000 added for
    /// case-insensitive and 0x8000 for descending; local index 3 descending gives 0x8003.
    /// </summary>
    [return: OleVariant]
    internal static object AddIndexDef(TDataPacketWriter Self, ref ProviderFieldState State, TIndexDef Index) {
    	Object result = null;
    	int I;
    	int Flags;
    	// The shared lists are cleared first, so State can be reused for each index in turn.
    	State.FieldList.Clear();
    	State.CaseList.Clear();
    	State.DescList.Clear();
    	State.DataSet.GetFieldList(State.FieldList, Index.Fields);
    	State.DataSet.GetFieldList(State.CaseList, Index.CaseInsFields);
    	State.DataSet.GetFieldList(State.DescList, Index.DescFields);
    	result = VarArrayCreate(new int[]{0, State.FieldList.Count - 1}, 3);
    	for (I = 0; I <= State.FieldList.Count - 1; I++)
    	{
    		Flags = Self.GetFieldIdx((State.FieldList[I] as TField).FieldName, State.Info);
    		// A one-field index also takes these flags from its options when the field is not in
    		// the explicit case or descending lists.
    		if ((State.CaseList.IndexOf(State.FieldList[I]) != -1) || ((I == 0) && (State.FieldList.Count == 1) && ((Index.Options & TIndexOptions.ixCaseInsensitive) != 0)))
    			Flags |= 0x4000;
    		if ((State.DescList.IndexOf(State.FieldList[I]) != -1) || ((I == 0) && (State.FieldList.Count == 1) && ((Index.Options & TIndexOptions.ixDescending) != 0)))
    			Flags |= 0x8000;
    		SetItem(result, new int[]{I}, IntToOleVariant(Flags));
    	}
    	return result;
    }

    /// <summary>
    /// Re-points an entry at its current field and dataset, recursing only into ADT children; array
    /// and nested-dataset entries are not refreshed below their own entry.
    /// </summary>
    internal static void RefreshFieldInfo(TDataSet ADataSet, TField AField, ref TPutFieldInfo Info) {
    	Info.Field = AField;
    	if (AField == null)
    		Info.DataSet = ADataSet;
    	else {
    		Info.DataSet = AField.DataSet;
    		if (AField.DataType == TFieldType.ftADT) {
    			TADTField ADTField = AField as TADTField;
    			for (int I = 0; I <= ADTField.FieldCount - 1; I++)
    				RefreshFieldInfo(ADataSet, ADTField.Fields[I], ref (Info.FieldInfos as TPutFieldInfo[])[I]);
    		}
    	}
    }

    /// <summary>
    /// Creates a new writer and rebuilds the tree when there is none or metadata is requested;
    /// otherwise it only resets the existing writer.
    /// </summary>
    internal static void InitPacketWriter(TDataPacketWriter Self, TDataSet DataSet) {
    	int Flags;
    	int GlobalIdx = 1;
    	IntPtr Packet = IntPtr.Zero;
    	if ((Self.FPutFieldInfo == null) || ((Self.PacketOptions & TGetRecordOptions.grMetaData) != 0))
    	{
    		object Writer;
    		CreateDbClientObject(StringToGUID(CLSID_DSWriter), StringToGUID("9E8D2FA6-591C-11D0-BF52-0020AF32BD64"), out Writer);
    		Self.FIDSWriter = Writer as IDSWriter;
    		if (Self.FPutFieldInfo != null)
    		{
    			Self.FreeInfoRecords(ref Self.FPutFieldInfo);
    			Self.FPutFieldInfo = null;
    		}
    		// GlobalIdx starts at 1 and rises once per entry, so GlobalIdx - 1 is the entry count
    		// passed to Init_Sequential; 4 plain fields give 5 and then 4.
    		Self.FPutFieldInfo = Self.InitFieldInfos(DataSet, ref GlobalIdx);
    		// Blob-on-demand selects flags 3 instead of 1 for the writer.
    		if ((Self.Options & TProviderOptions.poFetchBlobsOnDemand) != 0)
    			Flags = 3;
    		else
    			Flags = 1;
    		if ((Self.PacketOptions & TGetRecordOptions.grXMLUTF8) != 0)
    			Self.FIDSWriter.SetXMLMode(13);
    		else if ((Self.PacketOptions & TGetRecordOptions.grXML) != 0)
    			Self.FIDSWriter.SetXMLMode(5);
    		else
    			Self.FIDSWriter.SetXMLMode(0);
    		Self.Check(Self.FIDSWriter.Init_Sequential((uint)Flags, (ushort)(GlobalIdx - 1)));
    		Self.WriteMetaData(DataSet, Self.FPutFieldInfo as TPutFieldInfo[], false);
    		// Without grMetaData the packet holding the metadata is fetched and freed at once, and
    		// the writer is reset below for row data.
    		if ((Self.PacketOptions & TGetRecordOptions.grMetaData) == 0)
    		{
    			Self.FIDSWriter.GetDataPacket(ref Packet);
    			FreeDataPacket(ref Packet);
    			Packet = IntPtr.Zero;
    		}
    	}
    	if ((Self.PacketOptions & TGetRecordOptions.grMetaData) == 0)
    		Self.Check(Self.FIDSWriter.Reset());
    }

    /// <summary>
    /// Closes a detail and then its own details. The nested details are visited only when their
    /// parent was opened by the writer.
    /// </summary>
    internal static void CloseDetails(TPutFieldInfo[] Info) {
    	for (int I = 0; I <= (Info != null ? Info.Length : 0) - 1; I++)
    	{
    		if (Info[I].IsDetail)
    		{
    			if (Info[I].Opened)
    			{
    				Info[I].DataSet.Close();
    				// Clearing Opened means a later call does not close the same dataset twice.
    				Info[I].Opened = false;
    				CloseDetails(Info[I].FieldInfos as TPutFieldInfo[]);
    			}
    		}
    	}
    }

    /// <summary>
    /// Class-info object for the writer type: the static constructor creates the single Instance,
    /// the parent link points at the base writer's class info, and CreateInstance returns a new
    /// TDataPacketWriter.
    /// </summary>
    [ComVisible(false)]
    [CLSCompliant(false)]
    public class WriterClassInfo : TCustomPacketWriter.PacketWriterClass {
    	public static TDataPacketWriter.WriterClassInfo Instance;

    	public WriterClassInfo() {
    		FInstanceTypeHandle = typeof(TDataPacketWriter).TypeHandle;
    		FClassParent = TCustomPacketWriter.PacketWriterClass.Instance;
    	}

    	static WriterClassInfo() {
    		Instance = new TDataPacketWriter.WriterClassInfo();
    	}

    	public override object CreateInstance() => new TDataPacketWriter();
    }
}
