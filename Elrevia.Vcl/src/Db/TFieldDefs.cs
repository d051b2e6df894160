/*
 * Holds the field definitions of a data set, or of a parent field definition when nested, as a
 * TDefCollection of TFieldDef items. Update rebuilds them by passing the data set's InitFieldDefs
 * to UpdateDefs, which skips the work while Updated stays true. Changing HiddenFields,
 * FieldDefUpdate and Update itself clear the Updated flags, so a later call rebuilds.
 * ChildDefUpdate passes on a nested change only while the data set's top-level definitions are
 * outside any update. Add and Find report a missing name through DatabaseError calls instead of
 * returning nothing.
 */
using System;
using System.Drawing;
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
public partial class TFieldDefs : Elrevia.Vcl.Db.TDefCollection
{
internal Elrevia.Vcl.Db.TFieldDef FParentDef; // 1038
internal bool FHiddenFields; // 103c

internal Elrevia.Vcl.Db.TFieldDef GetFieldDef(int Index)
{
return base[Index] as TFieldDef;
}

internal void SetFieldDef(int Index, Elrevia.Vcl.Db.TFieldDef Value)
{
base[Index] = Value;
}

internal void SetHiddenFields(bool Value)
{
FHiddenFields = Value;
// Forces the next Update to run InitFieldDefs again with the new setting.
Updated = false;
}

protected internal void FieldDefUpdate(object Sender)
{
DoUpdate(Sender);
// Also marks the data set's FieldDefList as not updated, beyond what DoUpdate does to this
// collection.
DataSet.FieldDefList.Updated = false;
}

protected internal void ChildDefUpdate(object Sender)
{
// Both the update count of the top-level FieldDefs and their internal UpdateDefs counter must be
// zero, so nested changes made during a batch or a rebuild do not trigger DoUpdate.
if (DataSet.FieldDefs.UpdateCount == 0 && DataSet.FieldDefs.FInternalUpdateCount == 0) {
DoUpdate(Sender);
}
}

protected internal override void SetItemName(Elrevia.Vcl.Classes.TCollectionItem AItem)
{
Elrevia.Vcl.Db.TNamedItem tmp209 = default(Elrevia.Vcl.Db.TNamedItem);
// When the data set owns this collection directly, naming works as in TDefCollection. Otherwise
// the owner is taken as the parent TFieldDef and its name is the prefix: a child with ID 2 under a
// def named X gets X, then the bha part, then "3".
if (object.Equals(GetOwner(), DataSet))
{
base.SetItemName(AItem);
}
else
{
tmp209 = AItem as Elrevia.Vcl.Db.TNamedItem;
if (Elrevia.Delphi.System.Unit.bgv(tmp209.Name, "") == 0) {
tmp209.Name = (GetOwner() as Elrevia.Vcl.Db.TFieldDef).Name + Elrevia.Delphi.System.Unit.bha(Elrevia.Vcl.Classes.TCollectionItem.ClassName(Elrevia.Delphi.System.Unit.bgf(tmp209) as Elrevia.Vcl.Db.TNamedItem.TNamedItemMetaclass), 2, 5) + Elrevia.Vcl.SysUtils.Unit.IntToStr(tmp209.ID + 1);
}
}
}

public Elrevia.Vcl.Db.TFieldDef AddFieldDef()
{
return Add() as Elrevia.Vcl.Db.TFieldDef;
}

public Elrevia.Vcl.Db.TFieldDef Find([System.Runtime.InteropServices.In] string Name)
{
Elrevia.Vcl.Db.TFieldDef Result = default(Elrevia.Vcl.Db.TFieldDef);
Result = base.Find(Name) as Elrevia.Vcl.Db.TFieldDef;
// Unlike the inherited Find, a miss goes to DatabaseErrorFmt with SFieldNotFound and the name.
if (Result == null) {
string tmp210 = Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SFieldNotFound");
object[] tmp211 = new object[1];
tmp211[0] = Name;
Elrevia.Vcl.Db.Unit.DatabaseErrorFmt(tmp210, tmp211, DataSet);
}
return Result;
}

public void Update()
{
// FieldDefList is marked stale first, even when UpdateDefs then returns at once because Updated is
// true.
DataSet.FieldDefList.Updated = false;
UpdateDefs(DataSet.InitFieldDefs);
}

public void Add([System.Runtime.InteropServices.In] string Name, Elrevia.Vcl.Db.TFieldType DataType, [System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.DefaultParameterValue(0)] int Size, [System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.DefaultParameterValue(false)] bool Required)
{
if (Elrevia.Delphi.System.Unit.bgv(Name, "") == 0) {
Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SFieldNameMissing"), DataSet);
}
BeginUpdate();
try {
Elrevia.Vcl.Db.TFieldDef FieldDef = default(Elrevia.Vcl.Db.TFieldDef);
FieldDef = AddFieldDef();
try {
FieldDef.Name = Name;
FieldDef.DataType = DataType;
FieldDef.Size = Size;
FieldDef.Required = Required;
}
catch (System.Exception e)
{
object _ = e is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException)e).WrappedException : e;
Elrevia.Delphi.System.Unit.bfr = _;
// If setting a property fails, the partly filled definition is freed before the exception is
// rethrown, so no half-built item stays in the collection. EndUpdate still runs in the finally
// block.
FieldDef.Free();
throw;
}
}
finally {
EndUpdate();
}
}

[System.ComponentModel.Browsable(false)]
public bool HiddenFields
{
get
{
return FHiddenFields;
}
set
{
SetHiddenFields(value);
}
}

[System.Runtime.CompilerServices.IndexerName("Items")]
[System.ComponentModel.Browsable(false)]
public Elrevia.Vcl.Db.TFieldDef this[int Index]
{
get
{
return GetFieldDef(Index);
}
set
{
SetFieldDef(Index, value);
}
}

[System.ComponentModel.Browsable(false)]
public Elrevia.Vcl.Db.TFieldDef ParentDef
{
get
{
return FParentDef;
}
}

static TFieldDefs()
{
System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Db.Unit).TypeHandle);
}

[System.CLSCompliant(false)]
[System.Runtime.InteropServices.ComVisible(false)]
public class TFieldDefsMetaclass : Elrevia.Vcl.Db.TDefCollection.TDefCollectionMetaclass
{
public static Elrevia.Vcl.Db.TFieldDefs.TFieldDefsMetaclass Instance7 = new Elrevia.Vcl.Db.TFieldDefs.TFieldDefsMetaclass();

public TFieldDefsMetaclass()
{
FInstanceTypeHandle = typeof(Elrevia.Vcl.Db.TFieldDefs).TypeHandle;
FClassParent = Elrevia.Vcl.Db.TDefCollection.TDefCollectionMetaclass.Instance6;
}

static TFieldDefsMetaclass()
{
System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Db.TFieldDefs).TypeHandle);
}

public override object CreateInstance(System.MarshalByRefObject AOwner)
{
return new Elrevia.Vcl.Db.TFieldDefs(AOwner);
}
}

}

}
