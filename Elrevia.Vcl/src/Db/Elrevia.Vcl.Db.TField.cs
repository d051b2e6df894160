/*
 * Represents one column of a dataset record. It keeps the column's metadata and places itself in
 * its dataset's regular or aggregate collection, or in a parent object field's collection. It also
 * moves values between the dataset's record buffers and typed accessors. Reads and writes go
 * through GetData and SetData to the owning dataset, except while Validate runs, when GetData
 * serves the pending buffer held in FValueBuffer. Most typed getters and setters in this base
 * class throw an access error or chain to another type, so subclasses override the ones they
 * support. Text passes through OnGetText/OnSetText or GetText/SetText, lookup fields resolve
 * through LookupList or LookupDataSet, and component plumbing is forwarded to helper classes.
 */
using System;
using System.Collections.Generic;
using Elrevia.Vcl;
using Elrevia.Vcl.Classes;

namespace Elrevia.Vcl.Db
{
	public partial class TField : System.ComponentModel.Component, System.IDisposable, Elrevia.Vcl.Classes.IComponentService, Elrevia.Vcl.Classes.IPersistentComponent
	{
		internal TAutoRefreshFlag FAutoGenerateValue;
		internal TDataSet FDataSet;
		internal string FFieldName;
		/// <summary>
		/// Collection consulted for name and kind checks, index moves, lookup key checks and
		/// removal on Dispose; SetDataSet and SetParentField work on DataSet.FFields,
		/// DataSet.FAggFields and ParentField.Fields instead.
		/// </summary>
		internal TFields FFields;
		internal TFieldType FDataType;
		internal bool FReadOnly;
		internal TFieldKind FFieldKind;
		internal TAlignment FAlignment;
		internal bool FVisible;
		internal bool FRequired;
		/// <summary>
		/// True only while Validate runs the OnValidate handler; GetData then answers from
		/// FValueBuffer instead of asking the dataset.
		/// </summary>
		internal bool FValidating;
		internal int FSize;
		internal int FOffset;
		internal int FFieldNo;
		internal int FDisplayWidth;
		internal string FDisplayLabel;
		internal string FEditMask;
		/// <summary>
		/// Pending value buffer: SetData parks its buffer here for the length of the dataset write
		/// and resets it to zero afterwards, and Validate fills it only when it is still zero.
		/// While validating, zero makes GetData report no value.
		/// </summary>
		internal System.IntPtr FValueBuffer;
		internal TDataSet FLookupDataSet;
		internal string FKeyFields;
		internal string FLookupKeyFields;
		internal string FLookupResultField;
		/// <summary>
		/// When true, CalcLookupValue and Bind use the cached LookupList instead of querying
		/// LookupDataSet.
		/// </summary>
		internal bool FLookupCache;
		/// <summary>
		/// Created lazily by GetLookupList and freed in Dispose; go through LookupList unless the
		/// list is known to exist.
		/// </summary>
		internal TLookupList FLookupList;
		internal string FAttributeSet;
		internal string FCustomConstraint;
		internal string FImportedConstraint;
		internal string FConstraintErrorMessage;
		internal string FDefaultExpression;
		internal string FOrigin;
		internal TProviderFlags FProviderFlags;
		internal TObjectField FParentField;
		internal byte[] FValidChars;
		internal TFieldNotifyEvent FOnChange;
		internal TFieldNotifyEvent FOnValidate;
		internal TFieldGetTextEvent FOnGetText;
		internal TFieldSetTextEvent FOnSetText;
		/// <summary>
		/// Set at the end of Dispose so later calls do nothing.
		/// </summary>
		protected internal bool Disposed_;

		/// <summary>
		/// Fills Value for a lookup field from the current record's KeyFields values. With
		/// LookupCache the key is resolved through the cached list, which Bind fills through
		/// RefreshLookupList; otherwise LookupDataSet.Lookup is queried, but only when that dataset
		/// exists and is open. If neither applies, Value keeps whatever it held. DataSet must be
		/// assigned, since its FieldValues are read without a check.
		/// </summary>
		internal void CalcLookupValue()
		{
			if (LookupCache)
				Value = LookupList.ValueOfKey(DataSet.get_FieldValues(KeyFields));
			else if ((LookupDataSet != null) && LookupDataSet.Active)
				Value = LookupDataSet.Lookup(LookupKeyFields, DataSet.get_FieldValues(KeyFields), LookupResultField);
		}

		internal bool GetCalculated()
		{
			return FieldKind == TFieldKind.fkCalculated;
		}

		internal string GetDisplayLabel()
		{
			return GetDisplayName();
		}

		/// <summary>
		/// A null or empty label falls back to FieldName; for example, with FDisplayLabel empty and
		/// FieldName "Price" the result is "Price". The DisplayLabel getter comes here too, so it
		/// never reads back empty while FieldName is set.
		/// </summary>
		internal string GetDisplayName()
		{
			if (!string.IsNullOrEmpty(FDisplayLabel))
				return FDisplayLabel;
			
			return FieldName;
		}

		/// <summary>
		/// An assigned OnGetText handler replaces GetText entirely rather than adjusting its
		/// result. Text starts empty, so a handler that leaves it untouched yields an empty string.
		/// The true flag asks for display text; GetEditText passes false for the edit form.
		/// </summary>
		internal string GetDisplayText()
		{
			string result = "";

			if (FOnGetText != null)
				FOnGetText(this, ref result, true);
			else
				GetText(ref result, true);
			
			return result;
		}

		/// <summary>
		/// Zero or negative widths count as unset and fall back to the class default, 10 for the
		/// base TField; IsDisplayWidthStored uses the same test, so an unset width is not streamed.
		/// </summary>
		internal int GetDisplayWidth()
		{
			if (FDisplayWidth > 0)
				return FDisplayWidth;

			return GetDefaultWidth();
		}

		internal string GetEditText()
		{
			string result = "";

            if (FOnGetText != null)
                FOnGetText(this, ref result, false);
            else
                GetText(ref result, false);
			
			return result;
		}

		/// <summary>
		/// Top-level fields and fields without a dataset report their bare FieldName; only nested
		/// fields ask the dataset to compose a full name.
		/// </summary>
		internal string GetFullName()
		{
			if (ParentField == null || DataSet == null)
				return FieldName;

			return DataSet.GetFieldFullName(this);
		}

		/// <summary>
		/// Position among siblings: a nested field is looked up in its parent's Fields, a top-level
		/// one in the dataset's FFields, and a detached field reports -1.
		/// </summary>
		internal int GetIndex()
		{
			if (ParentField != null)
				return ParentField.Fields.IndexOf(this);
			else if (FDataSet != null)
				return FDataSet.FFields.IndexOf(this);
			else
				return -1;
		}

		/// <summary>
		/// Nested fields never count as index fields, even when the dataset has them; GetCanModify
		/// relies on this in dsSetKey state.
		/// </summary>
		internal bool GetIsIndexField()
		{
			if (DataSet != null && ParentField == null)
				return DataSet.GetIsIndexField(this);
			
			return false;
		}

		internal bool GetLookup()
		{
			return FieldKind == TFieldKind.fkLookup;
		}

		/// <summary>
		/// Creates the list on first use; Dispose frees it and leaves null, so a later access would
		/// build a fresh empty list.
		/// </summary>
		internal TLookupList GetLookupList()
		{
			if (FLookupList == null)
				FLookupList = new TLookupList();

			return FLookupList;
		}

		/// <summary>
		/// These read the field's value as the dataset holds it for a given state; DataSet is not
		/// checked for null here or in SetNewValue, so the field must be attached.
		/// </summary>
		internal object GetCurValue()
		{
			return DataSet.GetStateFieldValue(TDataSetState.dsCurValue, this);
		}

		internal object GetNewValue()
		{
			return DataSet.GetStateFieldValue(TDataSetState.dsNewValue, this);
		}

		internal object GetOldValue()
		{
			return DataSet.GetStateFieldValue(TDataSetState.dsOldValue, this);
		}

		/// <summary>
		/// Streaming tests behind stored_DisplayLabel and stored_DisplayWidth: only a non-empty
		/// label, which SetDisplayLabel guarantees differs from FieldName, and a positive width are
		/// written.
		/// </summary>
		internal bool IsDisplayLabelStored()
		{
			return !string.IsNullOrEmpty(FDisplayLabel);
		}

		internal bool IsDisplayWidthStored()
		{
			return FDisplayWidth > 0;
		}

		/// <summary>
		/// The Read and Write methods that follow are the streaming handlers DefineProperties
		/// registers for the AttributeSet, Calculated and Lookup pseudo-properties.
		/// </summary>
		internal void ReadAttributeSet(TReader Reader)
		{
			AttributeSet = Reader.ReadString();
		}

		/// <summary>
		/// Only a true value changes the kind, and it writes FFieldKind directly, so the collection
		/// check and designer bracketing in SetFieldKind are skipped while reading.
		/// </summary>
		internal void ReadCalculated(TReader Reader)
		{
			if (Reader.ReadBoolean())
				FFieldKind = TFieldKind.fkCalculated;
		}

		internal void ReadLookup(TReader Reader)
		{
			if (Reader.ReadBoolean())
				FFieldKind = TFieldKind.fkLookup;
		}

		/// <summary>
		/// Alignment changes are reported as not affecting layout, whereas DisplayLabel,
		/// DisplayWidth, ReadOnly and Visible report true.
		/// </summary>
		internal void SetAlignment(TAlignment Value)
		{
			if (FAlignment != Value)
			{
				FAlignment = Value;
				PropertyChanged(false);
			}
		}

		/// <summary>
		/// Setting false only reverts a calculated field to fkData; a lookup field stays lookup,
		/// and both paths go through SetFieldKind's checks.
		/// </summary>
		internal void SetCalculated(bool Value)
		{
			if (Value)
				FieldKind = TFieldKind.fkCalculated;
			else if (FieldKind == TFieldKind.fkCalculated)
				FieldKind = TFieldKind.fkData;
		}

		/// <summary>
		/// A label equal to FieldName (case-sensitive, null treated as empty) is stored as empty so
		/// the display name keeps tracking FieldName. For FieldName "Price", setting "Price" stores
		/// "" while "price" is kept. The event fires only when the stored label actually changes.
		/// </summary>
		internal void SetDisplayLabel(string Value)
		{
			if ((Value ?? "") == (FFieldName ?? ""))
				Value = "";
			
			if ((FDisplayLabel ?? "") != (Value ?? ""))
			{
				FDisplayLabel = Value;
				PropertyChanged(true);
			}
		}

		internal void SetDisplayWidth(int Value)
		{
			if (FDisplayWidth != Value)
			{
				FDisplayWidth = Value;
				PropertyChanged(true);
			}
		}

		/// <summary>
		/// Unlike the other setters, this one reports a change even when the mask is unchanged.
		/// </summary>
		internal void SetEditMask(string Value)
		{
			FEditMask = Value;
			PropertyChanged(false);
		}

		/// <summary>
		/// An assigned OnSetText handler takes over fully; otherwise SetText passes to SetAsString,
		/// which throws an access error in the base class.
		/// </summary>
		internal void SetEditText(string Value)
		{
			if (FOnSetText != null)
				FOnSetText(this, Value);
			else
				SetText(Value);
		}

		/// <summary>
		/// The dataset must be inactive first. The uniqueness check is skipped when the new name
		/// equals the old one ignoring case, so recasing "id" to "ID" needs no check. A label equal
		/// to the new name is cleared so the display name follows FieldName, and the dataset's
		/// collection is told it changed.
		/// </summary>
		internal void SetFieldName(string Value)
		{
			CheckInactive();
			if (DataSet != null && !SysUtils.Unit.SameText(Value, FFieldName))
				FFields.CheckFieldName(Value);
			
			FFieldName = Value;
			if ((FDisplayLabel ?? "") == (Value ?? ""))
				FDisplayLabel = "";

			if (DataSet != null)
				DataSet.FFields.Changed();
		}

		/// <summary>
		/// Without an FFields collection, setting Index has no effect.
		/// </summary>
		internal void SetIndex(int Value)
		{
			if (FFields != null)
				FFields.SetFieldIndex(this, Value);
		}

		internal void SetLookup(bool Value)
		{
			if (Value)
				FieldKind = TFieldKind.fkLookup;
			else if (FieldKind == TFieldKind.fkLookup)
				FieldKind = TFieldKind.fkData;
		}

		/// <summary>
		/// The lookup source may not be the field's own dataset; null is accepted to detach it.
		/// </summary>
		internal void SetLookupDataSet(TDataSet Value)
		{
			CheckInactive();
			if (Value != null && object.Equals(Value, DataSet))
				Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SCircularDataLink"), this);
			FLookupDataSet = Value;
		}

		/// <summary>
		/// These lookup settings, like KeyFields and LookupCache, may only change while the owning
		/// dataset is inactive.
		/// </summary>
		internal void SetLookupKeyFields(string Value)
		{
			CheckInactive();
			FLookupKeyFields = Value;
		}

		internal void SetLookupResultField(string Value)
		{
			CheckInactive();
			FLookupResultField = Value;
		}

		internal void SetKeyFields(string Value)
		{
			CheckInactive();
			FKeyFields = Value;
		}

		internal void SetLookupCache(bool Value)
		{
			CheckInactive();
			FLookupCache = Value;
		}

		internal void SetNewValue(object Value)
		{
			DataSet.SetStateFieldValue(TDataSetState.dsNewValue, this, Value);
		}

		internal void SetReadOnly(bool Value)
		{
			if (FReadOnly != Value)
			{
				FReadOnly = Value;
				PropertyChanged(true);
			}
		}

		internal void SetVisible(bool Value)
		{
			if (FVisible != Value)
			{
				FVisible = Value;
				PropertyChanged(true);
			}
		}

		/// <summary>
		/// &amp;&amp; binds tighter than ||, so an empty KeyFields is an error in every call, while
		/// a missing lookup dataset, LookupKeyFields or LookupResultField is only an error when All
		/// is true. For example, All=false with KeyFields "CustNo" passes even if LookupDataSet is
		/// null. With All the lookup dataset is opened here, its key fields are checked and
		/// LookupResultField must name an existing field; RefreshLookupList restores its previous
		/// Active state afterwards, Bind does not.
		/// </summary>
		internal void ValidateLookupInfo(bool All)
		{
			if (All && ((LookupDataSet == null) || string.IsNullOrEmpty(LookupKeyFields) || string.IsNullOrEmpty(LookupResultField)) || string.IsNullOrEmpty(KeyFields))
			{
				Unit.DatabaseErrorFmt(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SLookupInfoError"), new object[] {DisplayName}, null);
			}

			FFields.CheckFieldNames(FKeyFields);
			if (All)
			{
				FLookupDataSet.Open();
				FLookupDataSet.FFields.CheckFieldNames(LookupKeyFields);
				FLookupDataSet.FieldByName(LookupResultField);
			}
		}

		internal void WriteAttributeSet(TWriter Writer)
		{
			Writer.WriteString(AttributeSet);
		}

		/// <summary>
		/// Writes a constant true, which ReadCalculated turns back into fkCalculated;
		/// IsCalculatedStored, passed with it in DefineProperties, decides whether the property is
		/// written.
		/// </summary>
		internal void WriteCalculated(TWriter Writer)
		{
			Writer.WriteBoolean(true);
		}

		internal void WriteLookup(TWriter Writer)
		{
			Writer.WriteBoolean(true);
		}

		/// <summary>
		/// Returns rather than throws, so callers write throw AccessError(...); the message names
		/// the field by DisplayName and gives the requested type.
		/// </summary>
		protected internal virtual EDatabaseError AccessError(string TypeName)
		{
			return new EDatabaseError(SysUtils.Unit.Format(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SFieldAccessError"), new object[] {DisplayName, TypeName}));
		}

		/// <summary>
		/// Only lookup fields do anything, and only when binding. A cached lookup rebuilds its
		/// list, which also validates; an uncached one validates with All=true, which opens
		/// LookupDataSet and leaves it open. Unbinding leaves the cache as it is.
		/// </summary>
		protected internal virtual void Bind(bool Binding)
		{
			if (FieldKind == TFieldKind.fkLookup)
			{
				if (Binding)
				{
					if (LookupCache)
						RefreshLookupList();
					else
						ValidateLookupInfo(true);
				}
			}
		}

		/// <summary>
		/// Detached fields skip the check, so their settings can change freely.
		/// </summary>
		protected internal void CheckInactive()
		{
			if (DataSet != null)
				DataSet.CheckInactive();
		}

		protected internal virtual void Change()
		{
			if (FOnChange != null)
				FOnChange(this);
		}

		/// <summary>
		/// Requires DataSet; there is no null check.
		/// </summary>
		protected internal void DataChanged()
		{
			DataSet.DataEvent(TDataEvent.deFieldChange, this);
		}

		/// <summary>
		/// Registers three pseudo-properties with paired reader and writer methods. Each stored
		/// flag compares with the filer's ancestor when one exists, so only differences from the
		/// ancestor are written.
		/// </summary>
		protected internal virtual void DefineProperties(TFiler Filer)
		{
			FilerState State = default(FilerState);
			State.Filer = Filer;
			State.Filer.DefineProperty("AttributeSet", new TReaderProc(ReadAttributeSet), new TWriterProc(WriteAttributeSet), IsAttributeSetStored(this, ref State));
			State.Filer.DefineProperty("Calculated", new TReaderProc(ReadCalculated), new TWriterProc(WriteCalculated), IsCalculatedStored(this, ref State));
			State.Filer.DefineProperty("Lookup", new TReaderProc(ReadLookup), new TWriterProc(WriteLookup), IsLookupStored(this, ref State));
		}

		void Elrevia.Vcl.Classes.IPersistentComponent.DefineProperties(TFiler Filer)
		{
			DefineProperties(Filer);
		}

		protected internal virtual void FreeBuffers()
		{
		}

		/// <summary>
		/// Builds the BCD from GetAsCurrency, which in the base class comes from GetAsFloat, so a
		/// field without these overrides raises the Float access error here. CloneFraction runs
		/// again in the AsBCD getter.
		/// </summary>
		protected internal virtual Elrevia.Vcl.FMTBcd.TBcd GetAsBCD()
		{
			Elrevia.Vcl.FMTBcd.TBcd result = default(Elrevia.Vcl.FMTBcd.TBcd);
			
			result = (Elrevia.Vcl.FMTBcd.TBcd)GetAsCurrency();
			result.CloneFraction();
			return result;
		}

		protected internal virtual bool GetAsBoolean()
		{
			throw AccessError("Boolean");
		}

		/// <summary>
		/// Copies DataSize bytes through an unmanaged buffer freed in finally, requesting the
		/// non-native format. A null field gives an empty array, not null, and with the base
		/// DataSize of 0 the array is always empty.
		/// </summary>
		protected internal virtual byte[] GetAsByteArray()
		{
			byte[] result = default(byte[]);

			System.IntPtr Temp;

			Temp = System.Runtime.InteropServices.Marshal.AllocHGlobal(DataSize);
			try
			{
				if (!GetData(Temp, false))
					result = new byte[0];
                else
                {
                    result = new byte[DataSize];
                    System.Runtime.InteropServices.Marshal.Copy(Temp, result, 0, DataSize);
                }
			}
			finally
			{
				System.Runtime.InteropServices.Marshal.FreeHGlobal(Temp);
			}
			
			return result;
		}

		protected internal virtual Elrevia.Delphi.System.Currency GetAsCurrency()
		{
			return (Elrevia.Delphi.System.Currency)GetAsFloat();
		}

		protected internal virtual Elrevia.Delphi.System.TDateTime GetAsDateTime()
		{
			throw AccessError("DateTime");
		}

		protected internal virtual double GetAsFloat()
		{
			throw AccessError("Float");
		}

		protected internal virtual int GetAsInteger()
		{
			throw AccessError("Integer");
		}

		protected internal virtual Elrevia.Vcl.SqlTimSt.TSQLTimeStamp GetAsSqlTimeStamp()
		{
			throw AccessError("SQLTimeStamp");
		}

		/// <summary>
		/// Instead of throwing, the base class falls back to a class description, so AsString and
		/// default text work for any field type.
		/// </summary>
		protected internal virtual string GetAsString()
		{
			return GetClassDesc();
		}

		protected internal virtual object GetAsVariant()
		{
			throw AccessError("Variant");
		}

		/// <summary>
		/// Fields with a FieldNo of zero or less can never be modified. In dsSetKey state only
		/// index fields can be edited, regardless of ReadOnly; in other states the field must not
		/// be ReadOnly and the dataset must allow changes. DataSet must be assigned when FieldNo is
		/// positive.
		/// </summary>
		protected internal virtual bool GetCanModify()
		{
			if (FieldNo > 0)
				return DataSet.State != TDataSetState.dsSetKey ? !ReadOnly && DataSet.CanModify : IsIndexField;
			
			return false;
		}

		/// <summary>
		/// Builds a parenthesised tag from the runtime class name. FirstPos skips a byte 84 at
		/// index 1 and LastPos is taken from byte 0. When LastPos - FirstPos is at least 5 and the
		/// five bytes taken from LastPos - 4 compare equal to FIELD ignoring case, LastPos moves
		/// back by five. The remaining slice is formatted as "(%s)" and upper-cased only when the
		/// field has a value, so a null field keeps the name's casing.
		/// </summary>
		protected internal virtual string GetClassDesc()
		{
			int FirstPos = default;
			int LastPos = default;
			string Result = default;
			byte[] Temp = new byte[64];
			byte[] ClassNameStr = new byte[256];

			Elrevia.Delphi.System.Unit.bhm(ref ClassNameStr, 255, ClassName(Elrevia.Delphi.System.Unit.bgf(this) as TFieldClass));
			Elrevia.Delphi.System.Unit.bgw(ref Temp, ClassNameStr, 63);
            FirstPos = 1;
            if (Temp[1] == 84) //'T'
                FirstPos = 2;
            LastPos = (sbyte)Temp[0];
			if ((LastPos - FirstPos) >= 5)
			{
				byte[] TempString = new byte[64];
				Elrevia.Delphi.System.Unit.bgy(ref TempString, 64, Temp, LastPos - 4, 5);
				if (SysUtils.Unit.CompareText(Elrevia.Delphi.System.Unit.bhg(TempString), "FIELD") == 0)
					LastPos = LastPos - 5;
			}
			
			byte[] ClassPart = new byte[64];
			Elrevia.Delphi.System.Unit.bgy(ref ClassPart, 64, Temp, FirstPos, LastPos + 1 - FirstPos);
			SysUtils.Unit.FmtStr(ref Result, "(%s)", new object[] { ClassPart });
			if (!IsNull)
				Result = SysUtils.Unit.WideUpperCase(Result);

			return Result;
		}

		/// <summary>
		/// The base field holds no data; subclasses report their buffer size, which GetAsByteArray,
		/// SetAsByteArray and CopyData depend on.
		/// </summary>
		protected internal virtual int GetDataSize()
		{
			return 0;
		}

		/// <summary>
		/// Byte-by-byte copy of DataSize bytes, so both pointers must reach that far; GetData uses
		/// it to hand out the pending buffer during validation.
		/// </summary>
		protected internal virtual void CopyData(System.IntPtr Source, System.IntPtr Dest)
		{
			for (int i = 0; i <= DataSize - 1; i++)
				System.Runtime.InteropServices.Marshal.WriteByte(Dest, i, System.Runtime.InteropServices.Marshal.ReadByte(Source, i));
		}

		protected internal virtual int GetDefaultWidth()
		{
			return 10;
		}

		/// <summary>
		/// Only nested, non-blob data fields are adjusted. A positive own Offset is added directly;
		/// otherwise the walk up the parent chain stops at the nearest ancestor with a positive
		/// Offset and adds Offset * (Size + 1). For example, FFieldNo 2 under a parent with Offset
		/// 3 and Size 4 gives 2 + 3 * 5 = 17. With no such ancestor FFieldNo is returned as is.
		/// </summary>
		protected internal virtual int GetFieldNo()
		{
            TObjectField temp;
			int Result = FFieldNo;
				if ((ParentField != null) && !(Elrevia.Delphi.System.Unit.bgf(this) as TFieldClass).IsBlob() && FieldKind == TFieldKind.fkData)
					if (Offset > 0)
						Result += Offset;
					else
					{
                        temp = ParentField;
                        if (temp != null)
                        {
                            do
                            {
                                if (temp.Offset > 0)
                                {
                                    Result += temp.Offset * (temp.Size + 1);
                                    break;
                                }
                                temp = temp.ParentField;
                            }
                            while (temp != null);
                        }
					}
			
			return Result;
		}

		/// <summary>
		/// True when any of the custom constraint, imported constraint or default expression is
		/// non-empty.
		/// </summary>
		protected internal virtual bool GetHasConstraints()
		{
			return !(string.IsNullOrEmpty(CustomConstraint) && string.IsNullOrEmpty(ImportedConstraint) && string.IsNullOrEmpty(DefaultExpression));
		}

		/// <summary>
		/// A zero buffer asks only whether a value exists, without copying anything.
		/// </summary>
		protected internal virtual bool GetIsNull()
		{
			return !GetData(System.IntPtr.Zero, true);
		}

		protected internal virtual int GetSize()
		{
			return FSize;
		}

		protected internal virtual void GetText(ref string Text, bool DisplayText)
		{
			Text = GetAsString();
		}

		/// <summary>
		/// Clearing the reference when the lookup dataset is removed keeps CalcLookupValue, Bind
		/// and RefreshLookupList from using a removed component.
		/// </summary>
		protected internal virtual void Notification(System.ComponentModel.Component AComponent, TOperation Operation)
		{
			TComponentHelper.Notification(this, AComponent, Operation);
			if (Operation == TOperation.opRemove && object.Equals(AComponent, FLookupDataSet))
				FLookupDataSet = null;
		}

		void Elrevia.Vcl.Classes.IComponentService.Notification(System.ComponentModel.Component AComponent, TOperation Operation)
		{
			Notification(AComponent, Operation);
		}

		/// <summary>
		/// Only an active dataset is told; entry 1 of Unit.DataEvents is sent when layout is
		/// affected and entry 0 otherwise, with 0 as the event data.
		/// </summary>
		protected internal void PropertyChanged(bool LayoutAffected)
		{
			if (DataSet != null && DataSet.Active)
				DataSet.DataEvent(Unit.DataEvents[LayoutAffected ? 1 : 0], 0);
		}

		/// <summary>
		/// After the base state is read, the reader's parent decides where the field attaches. It
		/// goes through the ParentField or DataSet setters so collection membership is updated, and
		/// any other kind of parent attaches it nowhere. SetParentComponent does nothing while
		/// loading, so this is where a streamed field gets its place.
		/// </summary>
		protected internal virtual void ReadState(TReader Reader)
		{
			TComponentHelper.ReadState(this, Reader);
			if (Reader.Parent is TObjectField)
				ParentField = Reader.Parent as TObjectField;
			else if (Reader.Parent is TDataSet)
				DataSet = Reader.Parent as TDataSet;
		}

		void Elrevia.Vcl.Classes.IComponentService.ReadState(TReader Reader)
		{
			ReadState(Reader);
		}

		/// <summary>
		/// Converts through Currency and then Float, so the base class ends in the Float access
		/// error unless a subclass overrides one of the three.
		/// </summary>
		protected internal virtual void SetAsBCD(Elrevia.Vcl.FMTBcd.TBcd Value)
		{
			SetAsCurrency((Elrevia.Delphi.System.Currency)Value);
		}

		protected internal virtual void SetAsBoolean(bool Value)
		{
			throw AccessError("Boolean");
		}

		/// <summary>
		/// Arrays longer than DataSize are rejected, and a null array counts as length 0. The bytes
		/// are staged in an unmanaged buffer of DataSize bytes, written in non-native format and
		/// freed in finally.
		/// </summary>
		protected internal virtual void SetAsByteArray(byte[] Value)
		{
			System.IntPtr Temp;

			if ((Value != null ? Value.Length : 0) > DataSize)
			{
				Unit.DatabaseErrorFmt(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SInvalidVarByteArray"), new object[] {DisplayName}, null);
			}

			Temp = System.Runtime.InteropServices.Marshal.AllocHGlobal(DataSize);
			try
			{
				if (Value != null)
					System.Runtime.InteropServices.Marshal.Copy(Value, 0, Temp, Value.Length);
				SetData(Temp, false);
			}
			finally
			{
				System.Runtime.InteropServices.Marshal.FreeHGlobal(Temp);
			}
		}

		protected internal virtual void SetAsCurrency(Elrevia.Delphi.System.Currency Value)
		{
			SetAsFloat((double)Value);
		}

		protected internal virtual void SetAsDateTime(Elrevia.Delphi.System.TDateTime Value)
		{
			throw AccessError("DateTime");
		}

		protected internal virtual void SetAsFloat(double Value)
		{
			throw AccessError("Float");
		}

		protected internal virtual void SetAsInteger(int Value)
		{
			throw AccessError("Integer");
		}

		protected internal virtual void SetAsSQLTimeStamp(Elrevia.Vcl.SqlTimSt.TSQLTimeStamp Value)
		{
			throw AccessError("SQLTimeStamp");
		}

		protected internal virtual void SetAsString(string Value)
		{
			throw AccessError("String");
		}

		/// <summary>
		/// A null variant clears the field; any other value goes to SetVarValue, which throws an
		/// access error in the base class. A variant conversion error is turned into a field value
		/// error naming the field.
		/// </summary>
		protected internal virtual void SetAsVariant(object Value)
		{
			if (Variants.Unit.VarIsNull(Value))
				Clear();
			else
			{
				try
				{
					SetVarValue(Value);
				}
				catch (Variants.EVariantError)
				{
					Unit.DatabaseErrorFmt(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SFieldValueError"), new object[] {DisplayName}, null);
				}
			}
		}

		/// <summary>
		/// Does nothing when the dataset is unchanged. Both old and new datasets must be inactive,
		/// and the name must be unique in the new dataset's aggregate or regular collection
		/// depending on FieldKind; these checks run before any collection is touched.
		/// </summary>
		protected internal virtual void SetDataSet(TDataSet ADataSet)
		{
			if (!(object.Equals(ADataSet, FDataSet)))
			{
				if (FDataSet != null)
					FDataSet.CheckInactive();

				if (ADataSet != null)
				{
					ADataSet.CheckInactive();
					if (FieldKind == TFieldKind.fkAggregate)
						ADataSet.FAggFields.CheckFieldName(FFieldName);
					else
						ADataSet.FFields.CheckFieldName(FFieldName);
				}

				// A nested field whose parent belongs to a different dataset is cut loose from
				// that parent; otherwise it is removed from the old dataset's matching collection.
				// It joins the new dataset's collection only when no parent remains, so a nested
				// field moved to a dataset its parent does not belong to ends up top-level there
				// with ParentField null.
				if (FParentField != null && !object.Equals(FParentField.DataSet, ADataSet))
				{
					FParentField.FFields.Remove(this);
					FParentField = null;
				}
				else if (FDataSet != null)
					if (FieldKind == TFieldKind.fkAggregate)
						FDataSet.FAggFields.Remove(this);
					else
						FDataSet.FFields.Remove(this);
				
				if (ADataSet != null && FParentField == null)
					if (FieldKind == TFieldKind.fkAggregate)
						ADataSet.FAggFields.Add(this);
					else
						ADataSet.FFields.Add(this);
				
				FDataSet = ADataSet;
			}
		}

		protected internal void SetDataType(TFieldType Value)
		{
			FDataType = Value;
		}

		/// <summary>
		/// Unchanged kinds are ignored, and FFields may veto the new kind. With a designer
		/// attached, the assignment is bracketed by BeginDesign and EndDesign instead of requiring
		/// an inactive dataset; without one, the dataset must be inactive.
		/// </summary>
		protected internal virtual void SetFieldKind(TFieldKind Value)
		{
			if (FFieldKind != Value)
			{
				if (FFields != null)
					FFields.CheckFieldKind(Value, this);
				
				if (DataSet != null && DataSet.FDesigner != null)
				{

					TDataSetDesigner Temp = DataSet.Designer; 

					Temp.BeginDesign();
					try
					{
						FFieldKind = Value;
					}
					finally
					{
						Temp.EndDesign();
					}
				}
				else
				{

					CheckInactive();
					FFieldKind = Value;
				}
			}
		}

		/// <summary>
		/// Both the current dataset and the new parent's dataset must be inactive, and the name
		/// must be unique among the new parent's fields. Joining a parent moves the field out of
		/// the top-level list and takes the parent's dataset; passing null returns it to the
		/// current dataset's top-level list. The old parent gives it up last, after the new
		/// membership is in place.
		/// </summary>
		protected internal virtual void SetParentField(TObjectField AField)
		{
			if (!(object.Equals(AField, FParentField)))
			{
				if (FDataSet != null)
					FDataSet.CheckInactive();
				
				if (AField != null)
				{
					if (AField.DataSet != null)
						AField.DataSet.CheckInactive();
					
					AField.Fields.CheckFieldName(FFieldName);
					AField.Fields.Add(this);
					if (FDataSet != null)
						FDataSet.FFields.Remove(this);
					
					FDataSet = AField.DataSet;
				}
				else if (FDataSet != null)
					FDataSet.FFields.Add(this);
				
				if (FParentField != null)
					FParentField.Fields.Remove(this);
				
				FParentField = AField;
			}
		}

		/// <summary>
		/// The class check runs before the size is stored, so for the base class, which is not a
		/// blob, only 0 is accepted.
		/// </summary>
		protected internal virtual void SetSize(int Value)
		{
			CheckInactive();
			(Elrevia.Delphi.System.Unit.bgf(this) as TFieldClass).CheckTypeSize(Value);
			FSize = Value;
		}

		protected internal virtual void SetText(string Value)
		{
			SetAsString(Value);
		}

		protected internal virtual void SetVarValue(object Value)
		{
			throw AccessError("Variant");
		}

		protected internal void SetAutoGenerateValue(TAutoRefreshFlag Value)
		{
			CheckInactive();
			FAutoGenerateValue = Value;
		}

		/// <summary>
		/// Closes the owning dataset as a whole, not just this field, before leaving FFields, then
		/// frees the lookup list and the base component. The lookup list goes through a local
		/// object reference because FreeAndNil takes an object by ref; the null it leaves is copied
		/// back.
		/// </summary>
		public virtual void Dispose()
		{
            object localFLookupList;
			if (!Disposed_)
			{
				if (FDataSet != null)
				{
					FDataSet.Close();
					if (FFields != null)
						FFields.Remove(this);
				}
                localFLookupList = (FLookupList as object);
                SysUtils.Unit.FreeAndNil(ref localFLookupList);
                FLookupList = (localFLookupList as TLookupList);
				base.Dispose();
				Disposed_ = true;
			}
		}

		/// <summary>
		/// Null clears. Another field copies its Value, so the source is read as a variant and
		/// written through this field's SetAsVariant. Any other source goes to the generic
		/// persistent assignment.
		/// </summary>
		public virtual void Assign(System.MarshalByRefObject Source)
		{
			if (Source == null)
				Clear();
			else if (Source is TField)
				Value = (Source as TField).Value;
			else
                Elrevia.Vcl.Classes.TPersistentHelper.Assign(this, Source);
		}

		/// <summary>
		/// Dispatches on the variant type code: 0 and 1 clear, and each other listed group goes to
		/// its typed setter. Codes 9, 10, 13 and 15 and any unlisted code break out to the checks
		/// below, which handle arrays, SQL timestamps and FMTBcd values and reject everything else
		/// with a field value error.
		/// </summary>
		public void AssignValue(object Value)
		{
			switch (Variants.Unit.VarType(Value))
			{
				case 0:
				case 1:
					Clear();
					return;
				case 2:
				case 3:
				case 16:
				case 17:
				case 18:
				case 19:
				case 20:
				case 21:
					AsInteger = Convert.ToInt32(Value);
					return;
				case 4:
				case 5:
					AsFloat = Convert.ToDouble(Value);
					return;
				case 6:
					AsCurrency = (Elrevia.Delphi.System.Currency)Convert.ToDouble(Value);
					return;
				case 7:
				case 23:
					AsDateTime = (Elrevia.Delphi.System.TDateTime)Convert.ToDateTime(Value);
					return;
				case 8:
				case 22:
					AsString = Convert.ToString(Value);
					return;
                case 9:
				case 10:
				case 13:
				case 15:
					break;
				case 11:
					AsBoolean = Convert.ToBoolean(Value);
					return;
                case 12: AsVariant = Value;
					return;
				case 14: AsBCD = Elrevia.Vcl.FMTBcd.TBcd.FromObject(Value);
					return;
			}

			if (Variants.Unit.VarIsArray(Value))
            {
                AsVariant = Value;
            }
			else if (Variants.Unit.VarType(Value) == SqlTimSt.Unit.VarSQLTimeStamp())
            {
                // SQL timestamp variants are stored through AsDateTime, not AsSQLTimeStamp.
                AsDateTime = (Elrevia.Delphi.System.TDateTime)Convert.ToDateTime(Value);
            }
			else if (Variants.Unit.VarType(Value) == FMTBcd.Unit.VarFMTBcd())
            {
                AsBCD = Elrevia.Vcl.FMTBcd.TBcd.FromObject(Value);
            }
			else
            {
                Unit.DatabaseErrorFmt(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SFieldValueError"), new object[] {DisplayName}, null);
            }
		}

		/// <summary>
		/// Writes with a zero buffer; GetIsNull reads with the same zero-buffer convention.
		/// </summary>
		public virtual void Clear()
		{
			SetData(System.IntPtr.Zero, true);
		}

		public void FocusControl()
		{
			if (DataSet != null && DataSet.Active)
			{
				TField Temp = this;
				DataSet.DataEvent(TDataEvent.deFocusControl, Temp);
			}
		}

		/// <summary>
		/// Without a dataset an error is reported through DatabaseErrorFmt. While Validate is
		/// running the dataset is bypassed: the result says whether a pending buffer exists, and it
		/// is copied out only when the caller passed a buffer. Otherwise a zero Buffer only asks
		/// whether a value exists.
		/// </summary>
		public bool GetData(System.IntPtr Buffer, bool NativeFormat = true)
		{
			bool result = default(bool);
			
			if (FDataSet == null)
			{
				Unit.DatabaseErrorFmt(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SDataSetMissing"), new object[] {DisplayName}, null);
			}

			if (FValidating)
			{
				result = FValueBuffer != System.IntPtr.Zero;
				if (result && Buffer != System.IntPtr.Zero)
					CopyData(FValueBuffer, Buffer);
			}
			else
				result = FDataSet.GetFieldData(this, Buffer, NativeFormat);
			
			return result;
		}

		public virtual System.ComponentModel.Component GetParentComponent()
		{
			if (ParentField != null)
				return ParentField;
			else
				return DataSet;
		}

		/// <summary>
		/// Always true, so streaming treats every field as a child of its dataset or parent field,
		/// as GetParentComponent returns.
		/// </summary>
		public virtual bool HasParent()
		{
			return true;
		}

		public virtual bool IsValidChar(char InputChar)
		{
			return Elrevia.Delphi.System.Unit.bgl(ValidChars, InputChar, 32);
		}

		/// <summary>
		/// The lookup dataset's Active state is saved before validation opens it and restored in
		/// the outer finally, so a lookup dataset that was closed ends closed again. The list is
		/// rebuilt from scratch by walking First to Eof with controls disabled, pairing
		/// LookupKeyFields values with LookupResultField values. LookupList is read first so the
		/// list exists before FLookupList is used directly. Without a lookup dataset only the
		/// KeyFields check applies.
		/// </summary>
		public void RefreshLookupList()
		{
			TDataSet DS;
			bool lActive;
			
			if (FLookupDataSet != null)
			{
				lActive = FLookupDataSet.Active;
				ValidateLookupInfo(true);
				DS = FLookupDataSet;
				try
				{
					LookupList.Clear();
					DS.DisableControls();
					try
					{
						DS.First();
						while (!DS.Eof)
						{
							FLookupList.Add(DS.get_FieldValues(LookupKeyFields), DS.get_FieldValues(LookupResultField));
							DS.Next();
						}
					}
					finally
					{
						DS.EnableControls();
					}
				}
				finally
				{
					DS.Active = lActive;
				}
			}
			else
				ValidateLookupInfo(false);
		}

		/// <summary>
		/// Without a dataset an error is reported. The buffer is parked in FValueBuffer for the
		/// length of the dataset write, so an OnValidate handler reached during it reads the
		/// pending value through GetData; the finally resets it even when the write fails.
		/// </summary>
		public void SetData(System.IntPtr Buffer, bool NativeFormat = true)
		{
			if (FDataSet == null)
			{
				Unit.DatabaseErrorFmt(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SDataSetMissing"), new object[] {DisplayName}, null);
			}

			FValueBuffer = Buffer;
			try
			{
				FDataSet.SetFieldData(this, Buffer, NativeFormat);
			}
			finally
			{
				FValueBuffer = System.IntPtr.Zero;
			}
		}

		public virtual void SetFieldType(TFieldType Value)
		{
		}

		/// <summary>
		/// Ignored while loading, when ReadState attaches the field. Any parent that is not an
		/// object field is cast to TDataSet, so another component type throws InvalidCastException
		/// and null detaches the field from its dataset.
		/// </summary>
		public virtual void SetParentComponent(System.ComponentModel.Component AParent)
		{
			if ((TComponentHelper.get_ComponentState(this) & TComponentState.csLoading) == default(TComponentState))
                if (AParent is TObjectField)
					ParentField = AParent as TObjectField;
				else
					DataSet = (TDataSet)AParent;
		}

		/// <summary>
		/// Runs only when an OnValidate handler is assigned. A buffer already parked by SetData
		/// takes precedence over Buffer, and FValidating is reset in finally even if the handler
		/// throws.
		/// </summary>
		public void Validate(System.IntPtr Buffer)
		{
			if (get_OnValidate() != null)
			{
				if (FValueBuffer == System.IntPtr.Zero)
					FValueBuffer = Buffer;
				
				FValidating = true;
				try
				{
					get_OnValidate()(this);
				}
				finally
				{
					FValidating = false;
				}
			}
		}

		[System.ComponentModel.BrowsableAttribute(false)]
		public Elrevia.Vcl.FMTBcd.TBcd AsBCD
		{
			get
			{
				Elrevia.Vcl.FMTBcd.TBcd result = default(Elrevia.Vcl.FMTBcd.TBcd);
				result = GetAsBCD();
				// CloneFraction runs here as well as in GetAsBCD, so overrides of GetAsBCD also
				// pass through it.
				result.CloneFraction();
				return result;
			}
			set => SetAsBCD(value);
		}

		[System.ComponentModel.BrowsableAttribute(false)]
		public bool AsBoolean
		{
			get => GetAsBoolean();
            set => SetAsBoolean(value);
        }

		[System.ComponentModel.BrowsableAttribute(false)]
		public Elrevia.Delphi.System.Currency AsCurrency
		{
			get => GetAsCurrency();
            set => SetAsCurrency(value);
        }

		[System.ComponentModel.BrowsableAttribute(false)]
		public Elrevia.Delphi.System.TDateTime AsDateTime
		{
			get => GetAsDateTime();
            set => SetAsDateTime(value);
        }

		[System.ComponentModel.BrowsableAttribute(false)]
		public Elrevia.Vcl.SqlTimSt.TSQLTimeStamp AsSQLTimeStamp
		{
			get => GetAsSqlTimeStamp();
            set => SetAsSQLTimeStamp(value);
        }

		[System.ComponentModel.BrowsableAttribute(false)]
		public double AsFloat
		{
			get => GetAsFloat();
            set => SetAsFloat(value);
        }

		[System.ComponentModel.BrowsableAttribute(false)]
		public int AsInteger
		{
			get => GetAsInteger();
            set => SetAsInteger(value);
        }

		[System.ComponentModel.BrowsableAttribute(false)]
		public string AsString
		{
			get => GetAsString();
            set => SetAsString(value);
        }

		[System.ComponentModel.BrowsableAttribute(false)]
		public object AsVariant
		{
			get => GetAsVariant();
            set => SetAsVariant(value);
        }

		[System.ComponentModel.BrowsableAttribute(false)]
		public string AttributeSet
		{
			get => FAttributeSet;
            set => FAttributeSet = value;
        }

		[System.ComponentModel.BrowsableAttribute(false)]
		public bool Calculated
		{
			get => GetCalculated();
            set => SetCalculated(value);
        }

		[System.ComponentModel.BrowsableAttribute(false)]
		public bool CanModify
		{
			get => GetCanModify();
        }

		[System.ComponentModel.BrowsableAttribute(false)]
		public object CurValue
		{
			get => GetCurValue();
        }

		/// <summary>
		/// Not streamed, since stored_DataSet is false; ReadState and SetParentComponent attach the
		/// field instead.
		/// </summary>
		public TDataSet DataSet
		{
			get { return FDataSet; }
			set { SetDataSet(value); }
		}

		public bool stored_DataSet()
		{
			return false;
		}

		[System.ComponentModel.BrowsableAttribute(false)]
		public int DataSize
		{
			get => GetDataSize();
        }

		[System.ComponentModel.BrowsableAttribute(false)]
		public TFieldType DataType
		{
			get => FDataType;
        }

		[System.ComponentModel.BrowsableAttribute(false)]
		public string DisplayName
		{
			get => GetDisplayName();
        }

		[System.ComponentModel.BrowsableAttribute(false)]
		public string DisplayText
		{
			get => GetDisplayText();
        }

		[System.ComponentModel.BrowsableAttribute(false)]
		public string EditMask
		{
			get => FEditMask;
            set => SetEditMask(value);
        }

		[System.ComponentModel.BrowsableAttribute(false)]
		public string EditMaskPtr
		{
			get => FEditMask;
        }

		[System.ComponentModel.BrowsableAttribute(false)]
		public int FieldNo
		{
			get => GetFieldNo();
        }

		[System.ComponentModel.BrowsableAttribute(false)]
		public string FullName
		{
			get => GetFullName();
        }

		[System.ComponentModel.BrowsableAttribute(false)]
		public bool IsIndexField
		{
			get => GetIsIndexField();
        }

		[System.ComponentModel.BrowsableAttribute(false)]
		public bool IsNull
		{
			get => GetIsNull();
        }

		[System.ComponentModel.BrowsableAttribute(false)]
		public bool Lookup
		{
			get => GetLookup();
            set => SetLookup(value);
        }

		[System.ComponentModel.BrowsableAttribute(false)]
		public TLookupList LookupList
		{
			get => GetLookupList();
        }

		[System.ComponentModel.BrowsableAttribute(false)]
		public object NewValue
		{
			get => GetNewValue();
            set => SetNewValue(value);
        }

		[System.ComponentModel.BrowsableAttribute(false)]
		public int Offset
		{
			get => FOffset;
        }

		[System.ComponentModel.BrowsableAttribute(false)]
		public object OldValue
		{
			get => GetOldValue();
        }

		[System.ComponentModel.BrowsableAttribute(false)]
		public TObjectField ParentField
		{
			get => FParentField;
            set => SetParentField(value);
        }

		[System.ComponentModel.BrowsableAttribute(false)]
		public int Size
		{
			get => GetSize();
            set => SetSize(value);
        }

		[System.ComponentModel.BrowsableAttribute(false)]
		public string Text
		{
			get => GetEditText();
            set => SetEditText(value);
        }

		[System.ComponentModel.BrowsableAttribute(false)]
		public byte[] ValidChars
		{
			get
			{
				byte[] result = default(byte[]);
				Elrevia.Delphi.System.Unit.bgm(ref result, FValidChars, 32);
				return result;
			}
			set => Elrevia.Delphi.System.Unit.bgm(ref FValidChars, value, 32);
        }

		/// <summary>
		/// Same accessors as AsVariant, so assigning Value also clears on null and otherwise goes
		/// to SetVarValue.
		/// </summary>
		[System.ComponentModel.BrowsableAttribute(false)]
		public object Value
		{
			get => GetAsVariant();
            set => SetAsVariant(value);
        }

		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DefaultValue(TAlignment.taLeftJustify)]
		public TAlignment Alignment
		{
			get => FAlignment;
            set => SetAlignment(value);
        }

		[System.ComponentModel.DefaultValue(TAutoRefreshFlag.arNone)]
		[System.ComponentModel.BrowsableAttribute(true)]
		public TAutoRefreshFlag AutoGenerateValue
		{
			get => FAutoGenerateValue;
            set => SetAutoGenerateValue(value);
        }

		[System.ComponentModel.BrowsableAttribute(true)]
		public string CustomConstraint
		{
			get => FCustomConstraint;
            set => FCustomConstraint = value;
        }

		[System.ComponentModel.BrowsableAttribute(true)]
		public string ConstraintErrorMessage
		{
			get => FConstraintErrorMessage;
            set => FConstraintErrorMessage = value;
        }

		[System.ComponentModel.BrowsableAttribute(true)]
		public string DefaultExpression
		{
			get => FDefaultExpression;
            set => FDefaultExpression = value;
        }

		/// <summary>
		/// Reads back the display name, so it shows FieldName when no label is set, while
		/// stored_DisplayLabel reports false in that case.
		/// </summary>
		public string DisplayLabel
		{
			get { return GetDisplayLabel(); }
			set { SetDisplayLabel(value); }
		}

		public bool stored_DisplayLabel()
		{
			return IsDisplayLabelStored();
		}

		public int DisplayWidth
		{
			get { return GetDisplayWidth(); }
			set { SetDisplayWidth(value); }
		}

		public bool stored_DisplayWidth()
		{
			return IsDisplayWidthStored();
		}

		[System.ComponentModel.DefaultValue(TFieldKind.fkData)]
		[System.ComponentModel.BrowsableAttribute(true)]
		public TFieldKind FieldKind
		{
			get => FFieldKind;
            set => SetFieldKind(value);
        }

		[System.ComponentModel.BrowsableAttribute(true)]
		public string FieldName
		{
			get => FFieldName;
            set => SetFieldName(value);
        }

		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.BrowsableAttribute(true)]
		public bool HasConstraints
		{
			get => GetHasConstraints();
        }

		/// <summary>
		/// Not streamed, since stored_Index is false; the getter reports -1 for a detached field.
		/// </summary>
		public int Index
		{
			get { return GetIndex(); }
			set { SetIndex(value); }
		}

		public bool stored_Index()
		{
			return false;
		}

		[System.ComponentModel.BrowsableAttribute(true)]
		public string ImportedConstraint
		{
			get => FImportedConstraint;
            set => FImportedConstraint = value;
        }

		[System.ComponentModel.BrowsableAttribute(true)]
		public TDataSet LookupDataSet
		{
			get => FLookupDataSet;
            set => SetLookupDataSet(value);
        }

		[System.ComponentModel.BrowsableAttribute(true)]
		public string LookupKeyFields
		{
			get => FLookupKeyFields;
            set => SetLookupKeyFields(value);
        }

		[System.ComponentModel.BrowsableAttribute(true)]
		public string LookupResultField
		{
			get => FLookupResultField;
            set => SetLookupResultField(value);
        }

		[System.ComponentModel.BrowsableAttribute(true)]
		public string KeyFields
		{
			get => FKeyFields;
            set => SetKeyFields(value);
        }

		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.BrowsableAttribute(true)]
		public bool LookupCache
		{
			get => FLookupCache;
            set => SetLookupCache(value);
        }

		[System.ComponentModel.BrowsableAttribute(true)]
		public string Origin
		{
			get => FOrigin;
            set => FOrigin = value;
        }

		[System.ComponentModel.DefaultValue((short)3)]
		[System.ComponentModel.BrowsableAttribute(true)]
		public TProviderFlags ProviderFlags
		{
			get => FProviderFlags;
            set => FProviderFlags = value;
        }

		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.BrowsableAttribute(true)]
		public bool ReadOnly
		{
			get => FReadOnly;
            set => SetReadOnly(value);
        }

		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DefaultValue(false)]
		public bool Required
		{
			get => FRequired;
            set => FRequired = value;
        }

		[System.ComponentModel.DefaultValue(true)]
		[System.ComponentModel.BrowsableAttribute(true)]
		public bool Visible
		{
			get => FVisible;
            set => SetVisible(value);
        }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public TFieldNotifyEvent get_OnChange()
		{
			return FOnChange;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void set_OnChange(TFieldNotifyEvent Value)
		{
			FOnChange = Value;
		}

		/// <summary>
		/// Each event holds a single handler: add replaces any previous one, and remove clears only
		/// when given the same delegate instance. The accessors are synchronized on the instance.
		/// </summary>
		public event TFieldNotifyEvent OnChange
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { set_OnChange(value); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { if (object.ReferenceEquals(get_OnChange(), value)) set_OnChange(null); }
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public TFieldGetTextEvent get_OnGetText()
		{
			return FOnGetText;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void set_OnGetText(TFieldGetTextEvent Value)
		{
			FOnGetText = Value;
		}

		public event TFieldGetTextEvent OnGetText
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { set_OnGetText(value); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { if (object.ReferenceEquals(get_OnGetText(), value)) set_OnGetText(null); }
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public TFieldSetTextEvent get_OnSetText()
		{
			return FOnSetText;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void set_OnSetText(TFieldSetTextEvent Value)
		{
			FOnSetText = Value;
		}

		public event TFieldSetTextEvent OnSetText
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { set_OnSetText(value); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { if (object.ReferenceEquals(get_OnSetText(), value)) set_OnSetText(null); }
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public TFieldNotifyEvent get_OnValidate()
		{
			return FOnValidate;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void set_OnValidate(TFieldNotifyEvent Value)
		{
			FOnValidate = Value;
		}

		public event TFieldNotifyEvent OnValidate
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { set_OnValidate(value); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { if (object.ReferenceEquals(get_OnValidate(), value)) set_OnValidate(null); }
		}

		/// <summary>
		/// From here on, component and object behaviour is forwarded to the shared helpers, and
		/// each explicit interface member calls the virtual one so subclass overrides also apply
		/// through the interface.
		/// </summary>
		protected internal string GetName()
		{
			return TComponentHelper.GetName(this);
		}

		public string Name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		protected internal virtual void SetName(string NewName)
		{
			TComponentHelper.SetName(this, NewName);
		}

		void Elrevia.Vcl.Classes.IComponentService.SetName(string NewName)
		{
			SetName(NewName);
		}

		void Elrevia.Vcl.Classes.IComponentService.set_Name(string NewName)
		{
			SetName(NewName);
		}

		public bool stored_Name()
		{
			return TComponentHelper.stored_Name(this);
		}

		protected internal object GetTag()
		{
			return TComponentHelper.GetTag(this);
		}

		[System.ComponentModel.BrowsableAttribute(true)]
		public object Tag
		{
			get => GetTag();
            set => SetTag(value);
        }

		protected internal void SetTag(object Value)
		{
			TComponentHelper.SetTag(this, Value);
		}

		protected internal void ChangeName(string NewName)
		{
			TComponentHelper.ChangeName(this, NewName);
		}

		protected internal virtual void GetChildren(TGetChildProc Proc, System.ComponentModel.Component Root)
		{
			TComponentHelper.GetChildren(this, Proc, Root);
		}

		void Elrevia.Vcl.Classes.IComponentService.GetChildren(TGetChildProc Proc, System.ComponentModel.Component Root)
		{
			GetChildren(Proc, Root);
		}

		protected internal virtual System.ComponentModel.Component GetChildOwner()
		{
			return TComponentHelper.GetChildOwner(this);
		}

		System.ComponentModel.Component Elrevia.Vcl.Classes.IComponentService.GetChildOwner()
		{
			return GetChildOwner();
		}

		protected internal virtual System.ComponentModel.Component GetChildParent()
		{
			return TComponentHelper.GetChildParent(this);
		}

		System.ComponentModel.Component Elrevia.Vcl.Classes.IComponentService.GetChildParent()
		{
			return GetChildParent();
		}

		protected internal virtual System.MarshalByRefObject GetOwner()
		{
			return TComponentHelper.GetOwner(this);
		}

		System.MarshalByRefObject Elrevia.Vcl.Classes.IPersistentComponent.GetOwner()
		{
			return GetOwner();
		}

		protected internal TComponentSite GetSiteObject()
		{
			return TComponentHelper.GetSiteObject(this);
		}

		protected internal void HandleDisposed(object Sender, System.EventArgs Args)
		{
			TComponentHelper.HandleDisposed(this, Sender, Args);
		}

		protected internal virtual void Loaded()
		{
			TComponentHelper.Loaded(this);
		}

		void Elrevia.Vcl.Classes.IComponentService.Loaded()
		{
			Loaded();
		}

		protected internal virtual void PaletteCreated()
		{
			TComponentHelper.PaletteCreated(this);
		}

		void Elrevia.Vcl.Classes.IComponentService.PaletteCreated()
		{
			PaletteCreated();
		}

		protected internal void SetAncestor(bool Value)
		{
			TComponentHelper.SetAncestor(this, Value);
		}

		protected internal void SetDesigning(bool Value, bool SetChildren = true)
		{
			TComponentHelper.SetDesigning(this, Value, SetChildren);
		}

		protected internal void SetInline(bool Value)
		{
			TComponentHelper.SetInline(this, Value);
		}

		protected internal void SetDesignInstance(bool Value)
		{
			TComponentHelper.SetDesignInstance(this, Value);
		}

		protected internal virtual void SetChildOrder(System.ComponentModel.Component Child, int Order)
		{
			TComponentHelper.SetChildOrder(this, Child, Order);
		}

		void Elrevia.Vcl.Classes.IComponentService.SetChildOrder(System.ComponentModel.Component Child, int Order)
		{
			SetChildOrder(Child, Order);
		}

		protected internal virtual void Updating()
		{
			TComponentHelper.Updating(this);
		}

		void Elrevia.Vcl.Classes.IComponentService.Updating()
		{
			Updating();
		}

		protected internal virtual void Updated()
		{
			TComponentHelper.Updated(this);
		}

		void Elrevia.Vcl.Classes.IComponentService.Updated()
		{
			Updated();
		}

		protected internal virtual void ValidateRename(System.ComponentModel.Component AComponent, string CurName, string NewName)
		{
			TComponentHelper.ValidateRename(this, AComponent, CurName, NewName);
		}

		void Elrevia.Vcl.Classes.IComponentService.ValidateRename(System.ComponentModel.Component AComponent, string CurName, string NewName)
		{
			ValidateRename(AComponent, CurName, NewName);
		}

		protected internal virtual void ValidateContainer(System.ComponentModel.Component AComponent)
		{
			TComponentHelper.ValidateContainer(this, AComponent);
		}

		void Elrevia.Vcl.Classes.IComponentService.ValidateContainer(System.ComponentModel.Component AComponent)
		{
			ValidateContainer(AComponent);
		}

		protected internal virtual void ValidateInsert(System.ComponentModel.Component AComponent)
		{
			TComponentHelper.ValidateInsert(this, AComponent);
		}

		void Elrevia.Vcl.Classes.IComponentService.ValidateInsert(System.ComponentModel.Component AComponent)
		{
			ValidateInsert(AComponent);
		}

        protected internal virtual void WriteState(TWriter Writer)
		{
			TComponentHelper.WriteState(this, Writer);
		}

		void Elrevia.Vcl.Classes.IComponentService.WriteState(TWriter Writer)
		{
			WriteState(Writer);
		}

		public void DestroyComponents()
		{
			TComponentHelper.DestroyComponents(this);
		}

		public void Destroying()
		{
			TComponentHelper.Destroying(this);
		}

		public virtual bool ExecuteAction(TBasicAction Action)
		{
			return TComponentHelper.ExecuteAction(this, Action);
		}

		public System.ComponentModel.Component FindComponent(string AName)
		{
			return TComponentHelper.FindComponent(this, AName);
		}

		public void FreeNotification(System.ComponentModel.Component AComponent)
		{
			TComponentHelper.FreeNotification(this, AComponent);
		}

		public void RemoveFreeNotification(System.ComponentModel.Component AComponent)
		{
			TComponentHelper.RemoveFreeNotification(this, AComponent);
		}

		public virtual string GetNamePath()
		{
			return TComponentHelper.GetNamePath(this);
		}

		public void InsertComponent(System.ComponentModel.Component AComponent)
		{
			TComponentHelper.InsertComponent(this, AComponent);
		}

		public void RemoveComponent(System.ComponentModel.Component AComponent)
		{
			TComponentHelper.RemoveComponent(this, AComponent);
		}

		public void SetSubComponent(bool IsSubComponent)
		{
			TComponentHelper.SetSubComponent(this, IsSubComponent);
		}

		public virtual bool UpdateAction(TBasicAction Action)
		{
			return TComponentHelper.UpdateAction(this, Action);
		}

		public bool IsImplementorOf(object I)
		{
			return TComponentHelper.IsImplementorOf(this, I);
		}

		public bool ReferenceInterface(object I, TOperation Operation)
		{
			return TComponentHelper.ReferenceInterface(this, I, Operation);
		}

		public static void ChangeComponentName(System.ComponentModel.Component Instance, string NewName)
		{
			TComponentHelper.ChangeComponentName(Instance, NewName);
		}

		public static void SetComponentParent(System.ComponentModel.Component Instance, System.ComponentModel.Component Parent)
		{
			TComponentHelper.SetComponentParent(Instance, Parent);
		}

		protected internal virtual void AssignTo(System.MarshalByRefObject Dest)
		{
			TPersistentHelper.AssignTo(this, Dest);
		}

		void Elrevia.Vcl.Classes.IPersistentComponent.AssignTo(System.MarshalByRefObject Dest)
		{
			AssignTo(Dest);
		}

		public virtual IDesignerNotify GetRootDesigner()
		{
			return TPersistentHelper.GetRootDesigner(this);
		}

		public void Free()
		{
			Elrevia.Delphi.System.TObjectHelper.Free(this);
		}

		public Elrevia.Delphi.System.DelphiClass ClassType()
		{
			return Elrevia.Delphi.System.TObjectHelper.ClassType(this);
		}

		public static string ClassName(TFieldClass Self)
		{
			return Elrevia.Delphi.System.TObjectHelper.ClassName(Self);
		}

		public static bool ClassNameIs(TFieldClass Self, string Name)
		{
			return Elrevia.Delphi.System.TObjectHelper.ClassNameIs(Self, Name);
		}

		public static Elrevia.Delphi.System.DelphiClass ClassParent(TFieldClass Self)
		{
			return Elrevia.Delphi.System.TObjectHelper.ClassParent(Self);
		}

        public static System.Type ClassInfo(TFieldClass Self)
		{
			return Elrevia.Delphi.System.TObjectHelper.ClassInfo(Self);
		}

		public static bool InheritsFrom(TFieldClass Self, Elrevia.Delphi.System.DelphiClass AClass)
		{
			return Elrevia.Delphi.System.TObjectHelper.InheritsFrom(Self, AClass);
		}

		public static System.Reflection.MemberInfo MethodAddress(TFieldClass Self, string AName)
		{
			return Elrevia.Delphi.System.TObjectHelper.MethodAddress(Self, AName);
		}

		public static string MethodName(TFieldClass Self, System.Reflection.MemberInfo ACode)
		{
			return Elrevia.Delphi.System.TObjectHelper.MethodName(Self, ACode);
		}

		public object FieldAddress(string AName)
		{
			return Elrevia.Delphi.System.TObjectHelper.FieldAddress(this, AName);
		}

		public void Dispatch(ref object Message)
		{
			Elrevia.Delphi.System.TObjectHelper.Dispatch(this, ref Message);
		}
    }

	public partial class TField
	{
        /// <summary>
        /// Each stored test compares with the filer's ancestor when there is one (AttributeSet
        /// case-insensitively) and otherwise stores only non-default values: a non-empty
        /// AttributeSet, or a true Calculated or Lookup flag.
        /// </summary>
        static bool IsAttributeSetStored(TField Self, ref FilerState State)
        {
            if (State.Filer.Ancestor != null)
                return SysUtils.Unit.CompareText(Self.FAttributeSet, (State.Filer.Ancestor as TField).FAttributeSet) != 0;
            else
                return !string.IsNullOrEmpty(Self.FAttributeSet);
        }

        static bool IsCalculatedStored(TField Self, ref FilerState State)
        {
            if (State.Filer.Ancestor != null)
                return Self.Calculated != (State.Filer.Ancestor as TField).Calculated;
            else
                return Self.Calculated;
        }

        static bool IsLookupStored(TField Self, ref FilerState State)
        {
            if (State.Filer.Ancestor != null)
                return Self.Lookup != (State.Filer.Ancestor as TField).Lookup;
            else
                return Self.Lookup;
        }

        /// <summary>
        /// Forces Unit's static constructor first, so Unit's statics such as DataEvents, used by
        /// PropertyChanged, are initialised before TField code runs.
        /// </summary>
        static TField()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }
    }
}
