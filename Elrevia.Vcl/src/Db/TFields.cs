/*
 * Keeps a data set's list of TField objects and tells the data set when the list changes. Add,
 * Remove and Clear end in Changed, as does SetFieldIndex when it moves a field. Changed sends
 * deFieldListChange to the data set unless it is being destroyed, then calls the single OnChange
 * handler. Name and number lookups scan the list, and FieldByName and CheckFieldName turn a
 * missing or duplicate name into DatabaseError calls. When SparseFields is positive, the indexer
 * returns one shared TField whose offset is moved for each index, and Count reports the sparse
 * count.
 */
using System;
using System.ComponentModel;
using Elrevia.Delphi;
using Elrevia.Delphi.System;
using Elrevia.Vcl;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.SysUtils;

namespace Elrevia.Vcl.Db
{
[System.Runtime.InteropServices.ComVisible(false)]
[System.CLSCompliant(false)]
public class TFields : System.IDisposable
{
internal Elrevia.Vcl.Contnrs.TObjectList FList; // 1014
internal TDataSet FDataSet; // 1018
/// <summary>
/// When above zero, Count and the indexer expose this many virtual fields, all backed by the first
/// list entry.
/// </summary>
internal int FSparseFields; // 101c
internal Elrevia.Vcl.Classes.TNotifyEvent FOnChange; // 1020
/// <summary>
/// Bit set of the field kinds that Add accepts; CheckFieldKind tests it.
/// </summary>
internal Elrevia.Vcl.Db.TFieldKinds FValidFieldKinds; // 102c

protected internal bool Disposed_; // 2b

internal TField ListGet(int Index)
{
return (TField)(FList[Index]);
}

protected internal void Changed()
{
// No data event is sent while the data set is being destroyed.
if (FDataSet != null && (Elrevia.Vcl.Classes.TComponentHelper.get_ComponentState(FDataSet) & Elrevia.Vcl.Classes.TComponentState.csDestroying) == 0) {
FDataSet.DataEvent(Elrevia.Vcl.Db.TDataEvent.deFieldListChange, null);
}
if (get_OnChange() != null) {
get_OnChange()(this);
}
}

protected internal void CheckFieldKind(Elrevia.Vcl.Db.TFieldKind FieldKind, TField Field)
{
// Tests the kind's bit in the low byte of ValidFieldKinds: kind 3 checks mask 1 << 3 = 8. A kind
// value of 8 or more always reaches DatabaseError.
if (((byte)FieldKind < 8 ? (byte)ValidFieldKinds & 1 << (byte)FieldKind : 0) == 0) {
Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SInvalidFieldKind"), Field);
}
}

protected internal int GetCount()
{
// An empty list reports 0 even in sparse mode, since there is no field to stand in for the others.
if (FSparseFields > 0 && FList.Count > 0) {
return FSparseFields;
} else {
return FList.Count;
}
}

protected internal TField GetField(int Index)
{
TField Result = default(TField);
if (FSparseFields > 0) {
if (Index >= FSparseFields) {
Elrevia.Vcl.Db.Unit.TFieldsGetFieldError(Index, DataSet);
}
// Every sparse index returns the same object with FOffset moved to Index, so a reference kept from
// an earlier call now points at the new index.
Result = ListGet(0);
Result.FOffset = Index;
} else {
Result = ListGet(Index);
}
return Result;
}

protected internal void SetField(int Index, TField Value)
{
// Copies Value into the existing field with Assign instead of replacing the list entry.
this[Index].Assign(Value);
}

protected internal void SetFieldIndex(TField Field, int Value)
{
int CurIndex = 0;
int Count = 0;
CurIndex = FList.IndexOf(Field);
if (CurIndex >= 0) {
Count = FList.Count;
// Targets out of range are clamped: with 5 fields, 9 becomes 4 and -2 becomes 0. If the clamped
// index equals the current one, nothing moves and no change is signalled.
if (Value < 0) {
Value = 0;
}
if (Value >= Count) {
Value = Count - 1;
}
if (Value != CurIndex) {
FList.Delete(CurIndex);
FList.Insert(Value, Field);
Field.PropertyChanged(true);
Changed();
}
}
}

protected internal int SparseFields
{
get
{
int Result = 0;
Result = FSparseFields;
return Result;
}
set
{
FSparseFields = value;
}
}

[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
protected internal Elrevia.Vcl.Classes.TNotifyEvent get_OnChange()
{
return FOnChange;
}

[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
protected internal void set_OnChange(Elrevia.Vcl.Classes.TNotifyEvent Value)
{
FOnChange = Value;
}

[System.ComponentModel.Browsable(false)]
protected internal event Elrevia.Vcl.Classes.TNotifyEvent OnChange
{

[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
add
{
// Assigning replaces the single held handler; removing clears it only when it matches.
set_OnChange(value);
}

[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
remove
{
if (get_OnChange() == value) {
set_OnChange(null);
}
}
}

[System.Runtime.InteropServices.ComVisible(false)]
[System.CLSCompliant(false)]
public class TFieldsMetaclass : Elrevia.Delphi.System.DelphiClass
{
public static Elrevia.Vcl.Db.TFields.TFieldsMetaclass Instance = new Elrevia.Vcl.Db.TFields.TFieldsMetaclass();

public TFieldsMetaclass()
{
FInstanceTypeHandle = typeof(Elrevia.Vcl.Db.TFields).TypeHandle;
}

static TFieldsMetaclass()
{
System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Db.TFields).TypeHandle);
}

public virtual object CreateInstance(TDataSet ADataSet)
{
return new Elrevia.Vcl.Db.TFields(ADataSet);
}
}

protected internal Elrevia.Vcl.Db.TFieldKinds ValidFieldKinds
{
get
{
return FValidFieldKinds;
}
set
{
FValidFieldKinds = value;
}
}

static TFields()
{
System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Db.Unit).TypeHandle);
}

public TFields(TDataSet ADataSet)
{
FList = new Elrevia.Vcl.Contnrs.TObjectList(false);
FDataSet = ADataSet;
// Data, calculated, lookup and internal-calc fields are accepted by default. Other kinds fail
// CheckFieldKind until ValidFieldKinds is changed.
FValidFieldKinds = Elrevia.Vcl.Db.TFieldKinds.fkData | Elrevia.Vcl.Db.TFieldKinds.fkCalculated | Elrevia.Vcl.Db.TFieldKinds.fkLookup | Elrevia.Vcl.Db.TFieldKinds.fkInternalCalc;
}

public virtual void Dispose()
{
// A second Dispose does nothing. The fields are freed through Clear before the list itself is
// released and FList becomes null.
if (!Disposed_)
{
if (FList != null) {
Clear();
}
object tmp0 = FList;
SysUtils.Unit.FreeAndNil(ref tmp0);
FList = (Elrevia.Vcl.Contnrs.TObjectList)tmp0;
Disposed_ = true;
}
}

public void Add(TField Field)
{
// The kind is checked before the field is added to the list or given its FFields back-reference.
CheckFieldKind(Field.FieldKind, Field);
FList.Add(Field);
Field.FFields = this;
Changed();
}

public void CheckFieldName([System.Runtime.InteropServices.In] string FieldName)
{
if (Elrevia.Delphi.System.Unit.bgv(FieldName, "") == 0) {
Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SFieldNameMissing"), DataSet);
}
// FindField matches case-insensitively, so a name that differs only in case counts as a duplicate.
if (FindField(FieldName) != null) {
string tmp0 = Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SDuplicateFieldName");
object[] tmp1 = new object[1];
tmp1[0] = FieldName;
Elrevia.Vcl.Db.Unit.DatabaseErrorFmt(tmp0, tmp1, DataSet);
}
}


public void CheckFieldNames([System.Runtime.InteropServices.In] string FieldNames)
{
int I = 0;
I = 1;
while (I <= (FieldNames == null ? 0 : FieldNames.Length))
{
FieldByName(Elrevia.Vcl.Db.Unit.ExtractFieldName(FieldNames, ref I));
}
}

public void Clear()
{
TField FField = default(TField);
while (FList.Count > 0)
{
// Fields are removed from the end, and each field's data set link is cleared before Free. Changed
// fires once after the loop, not once per field.
FField = (TField)(FList.Last());
FField.FDataSet = null;
FField.Free();
FList.Delete(FList.Count - 1);
}
Changed();
}

public TField FindField([System.Runtime.InteropServices.In] string FieldName)
{
TField T = default(TField);
int I = 0;
T = null;
I = 0;
while (I < FList.Count)
{
// Compares FFieldName with SameText and returns the first match, or null. It scans the real list,
// not the sparse view.
if (Elrevia.Vcl.SysUtils.Unit.SameText((ListGet(I)).FFieldName, FieldName))
{
T = ListGet(I);
break;
}
I++;
}
return T;
}

public TField FieldByName([System.Runtime.InteropServices.In] string FieldName)
{
TField Result = default(TField);
Result = FindField(FieldName);
if (Result == null) {
string tmp0 = Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SFieldNotFound");
object[] tmp1 = new object[1];
tmp1[0] = FieldName;
Elrevia.Vcl.Db.Unit.DatabaseErrorFmt(tmp0, tmp1, DataSet);
}
return Result;
}

public TField FieldByNumber(int FieldNo)
{
TField T = default(TField);
int I = 0;
T = null;
I = 0;
while (I < FList.Count)
{
// Returns the first field whose FieldNo equals the argument, or null.
if ((ListGet(I)).FieldNo == FieldNo)
{
T = ListGet(I);
break;
}
I++;
}
return T;
}

public void GetFieldNames(Elrevia.Vcl.Classes.TStrings List)
{
List.BeginUpdate();
try {
List.Clear();
int I = 0;
for (I = 0; I <= FList.Count - 1; I++)
{
// Lists the FieldName of every real field, unnamed ones included, unlike
// TDefCollection.GetItemNames.
List.Add(((TField)(FList[I])).FieldName);
}
}
finally {
List.EndUpdate();
}
}

public int IndexOf(TField Field)
{
return FList.IndexOf(Field);
}

public void Remove(TField Field)
{
// Clears FFields and fires Changed whether or not the field was in the list.
FList.Remove(Field);
Field.FFields = null;
Changed();
}

[System.ComponentModel.Browsable(false)]
public int Count
{
get
{
return GetCount();
}
}

[System.Runtime.CompilerServices.IndexerName("Fields")]
[System.ComponentModel.Browsable(false)]
public TField this[int Index]
{
get
{
return GetField(Index);
}
set
{
SetField(Index, value);
}
}

[System.ComponentModel.Browsable(false)]
public TDataSet DataSet
{
get
{
return FDataSet;
}
}

public void Free()
{
// This helper and the ones below forward to TObjectHelper with this instance or the given
// metaclass.
Elrevia.Delphi.System.TObjectHelper.Free(this);
}

public Elrevia.Delphi.System.DelphiClass ClassType()
{
return Elrevia.Delphi.System.TObjectHelper.ClassType(this);
}

public static string ClassName(Elrevia.Vcl.Db.TFields.TFieldsMetaclass Self)
{
return Elrevia.Delphi.System.TObjectHelper.ClassName(Self);
}

public static bool ClassNameIs(Elrevia.Vcl.Db.TFields.TFieldsMetaclass Self, [System.Runtime.InteropServices.In] string Name)
{
return Elrevia.Delphi.System.TObjectHelper.ClassNameIs(Self, Name);
}

public static Elrevia.Delphi.System.DelphiClass ClassParent(Elrevia.Vcl.Db.TFields.TFieldsMetaclass Self)
{
return Elrevia.Delphi.System.TObjectHelper.ClassParent(Self);
}

public static System.Type ClassInfo(Elrevia.Vcl.Db.TFields.TFieldsMetaclass Self)
{
return Elrevia.Delphi.System.TObjectHelper.ClassInfo(Self);
}

public static bool InheritsFrom(Elrevia.Vcl.Db.TFields.TFieldsMetaclass Self, Elrevia.Delphi.System.DelphiClass AClass)
{
return Elrevia.Delphi.System.TObjectHelper.InheritsFrom(Self, AClass);
}

public static System.Reflection.MemberInfo MethodAddress(Elrevia.Vcl.Db.TFields.TFieldsMetaclass Self, [System.Runtime.InteropServices.In] string AName)
{
return Elrevia.Delphi.System.TObjectHelper.MethodAddress(Self, AName);
}

public static string MethodName(Elrevia.Vcl.Db.TFields.TFieldsMetaclass Self, System.Reflection.MemberInfo ACode)
{
return Elrevia.Delphi.System.TObjectHelper.MethodName(Self, ACode);
}

public object FieldAddress([System.Runtime.InteropServices.In] string AName)
{
return Elrevia.Delphi.System.TObjectHelper.FieldAddress(this, AName);
}

public void Dispatch(ref object Message)
{
Elrevia.Delphi.System.TObjectHelper.Dispatch(this, ref Message);
}

}

}
