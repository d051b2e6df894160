/*
 * Keeps named definition items for a data set and reports their changes back to it. Item changes
 * arrive in Update, which calls the OnUpdate handler unless the data set is loading. The
 * constructor installs DoUpdate as that handler; it clears Updated and tells the data set through
 * DefChanged. UpdateDefs rebuilds the items through a method the caller supplies, and it raises
 * FInternalUpdateCount meanwhile so the notifications from its own edits are ignored. Name lookups
 * are case-insensitive and return the first match.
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
public class TDefCollection : Elrevia.Vcl.Classes.TOwnedCollection
{
internal Elrevia.Vcl.Db.TDataSet FDataSet; // 100c
internal bool FUpdated; // 1010
internal Elrevia.Vcl.Classes.TNotifyEvent FOnUpdate; // 1014
internal int FInternalUpdateCount; // 1018

protected internal void DoUpdate(object Sender)
{
// Skipped while UpdateDefs is running, so a rebuild neither marks itself stale nor notifies the
// data set about its own edits.
if (FInternalUpdateCount == 0) {
Updated = false;
DataSet.DefChanged(this);
}
}

protected internal override void SetItemName(Elrevia.Vcl.Classes.TCollectionItem AItem)
{
Elrevia.Vcl.Db.TNamedItem tmp0 = default(Elrevia.Vcl.Db.TNamedItem);
tmp0 = AItem as Elrevia.Vcl.Db.TNamedItem;
// Only items whose name gives 0 from bgv against "" are renamed, and only when a data set exists
// to supply the prefix. The numeric suffix is ID + 1, so an item with ID 0 ends in "1".
if (Elrevia.Delphi.System.Unit.bgv(tmp0.Name, "") == 0 && DataSet != null) {
tmp0.Name = DataSet.Name + Elrevia.Delphi.System.Unit.bha(Elrevia.Vcl.Classes.TCollectionItem.ClassName(Elrevia.Delphi.System.Unit.bgf(tmp0) as Elrevia.Vcl.Db.TNamedItem.TNamedItemMetaclass), 2, 5) + Elrevia.Vcl.SysUtils.Unit.IntToStr(tmp0.ID + 1);
}
}

protected internal override void Update(Elrevia.Vcl.Classes.TCollectionItem AItem)
{
// No notification is sent while the data set is loading. The handler is called without a null
// check, so OnUpdate has to hold a handler here.
if (DataSet != null && (Elrevia.Vcl.Classes.TComponentHelper.get_ComponentState(DataSet) & Elrevia.Vcl.Classes.TComponentState.csLoading) == 0) {
get_OnUpdate()(AItem);
}
}

protected internal void UpdateDefs(Elrevia.Vcl.Db.TDefUpdateMethod AMethod)
{
// Does nothing once Updated is true. Updated is set only after AMethod returns, so an exception
// leaves it false and the next call tries again, while the finally block still restores both
// counters.
if (!Updated) {
FInternalUpdateCount++;
BeginUpdate();
try {
AMethod();
}
finally {
EndUpdate();
FInternalUpdateCount--;
}
Updated = true;
}
}

[System.Runtime.InteropServices.ComVisible(false)]
[System.CLSCompliant(false)]
public class TDefCollectionMetaclass : Elrevia.Vcl.Classes.TOwnedCollection.TOwnedCollectionMetaclass
{
public static Elrevia.Vcl.Db.TDefCollection.TDefCollectionMetaclass Instance6 = new Elrevia.Vcl.Db.TDefCollection.TDefCollectionMetaclass();

public TDefCollectionMetaclass()
{
FInstanceTypeHandle = typeof(Elrevia.Vcl.Db.TDefCollection).TypeHandle;
FClassParent = Elrevia.Vcl.Classes.TOwnedCollection.TOwnedCollectionMetaclass.Instance;
}

static TDefCollectionMetaclass()
{
System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Db.TDefCollection).TypeHandle);
}

public virtual object CreateInstance(Elrevia.Vcl.Db.TDataSet ADataSet, System.MarshalByRefObject AOwner, Elrevia.Vcl.Classes.TCollectionItem.CollectionItemMetaClass AClass)
{
return new Elrevia.Vcl.Db.TDefCollection(ADataSet, AOwner, AClass);
}
}

[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
protected internal Elrevia.Vcl.Classes.TNotifyEvent get_OnUpdate()
{
return FOnUpdate;
}

[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
protected internal void set_OnUpdate(Elrevia.Vcl.Classes.TNotifyEvent Value)
{
FOnUpdate = Value;
}

[System.ComponentModel.Browsable(false)]
protected internal event Elrevia.Vcl.Classes.TNotifyEvent OnUpdate
{

[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
add
{
// Assigning replaces any earlier handler instead of adding to a list, so only one handler is held.
set_OnUpdate(value);
}

[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
remove
{
// Removing clears the handler only when it is the one currently held.
if (get_OnUpdate() == value) {
set_OnUpdate(null);
}
}
}

[System.ComponentModel.Browsable(false)]
public Elrevia.Vcl.Db.TDataSet DataSet
{
get
{
return FDataSet;
}
}

[System.ComponentModel.Browsable(false)]
public bool Updated
{
get
{
bool Result = false;
Result = FUpdated;
return Result;
}
set
{
FUpdated = value;
}
}

static TDefCollection()
{
System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Db.Unit).TypeHandle);
}

public TDefCollection(Elrevia.Vcl.Db.TDataSet ADataSet, System.MarshalByRefObject AOwner, Elrevia.Vcl.Classes.TCollectionItem.CollectionItemMetaClass AClass) : base(AOwner, AClass)
{
FDataSet = ADataSet;
// DoUpdate becomes the default OnUpdate handler, so item changes reach the data set unless a
// caller replaces it.
FOnUpdate = new Elrevia.Vcl.Classes.TNotifyEvent(DoUpdate);
}

public Elrevia.Vcl.Db.TNamedItem Find([System.Runtime.InteropServices.In] string AName)
{
int I = 0;
I = IndexOf(AName);
if (I < 0) {
return null;
} else {
return this[I] as Elrevia.Vcl.Db.TNamedItem;
}
}

/// <summary>
/// Replaces the contents of List with the item names, skipping unnamed items. EndUpdate runs in the
/// finally block even if Add fails.
/// </summary>
public void GetItemNames(Elrevia.Vcl.Classes.TStrings List)
{
List.BeginUpdate();
try {
List.Clear();
int I = 0;
Elrevia.Vcl.Db.TNamedItem Item = default(Elrevia.Vcl.Db.TNamedItem);
for (I = 0; I <= Count - 1; I++)
{
Item = this[I] as Elrevia.Vcl.Db.TNamedItem;
if (Elrevia.Delphi.System.Unit.bgv(Item.Name, "") != 0) {
List.Add(Item.Name);
}
}
}
finally {
List.EndUpdate();
}
}

public int IndexOf([System.Runtime.InteropServices.In] string AName)
{
int Result = 0;
int I = 0;
Result = -1;
I = 0;
while (I < Count)
{
// Matches case-insensitively with SameText and takes the first hit; -1 means no match. Each item
// is cast to TNamedItem before its Name is read.
if (Elrevia.Vcl.SysUtils.Unit.SameText((this[I] as Elrevia.Vcl.Db.TNamedItem).Name, AName)) {
Result = I;
break;
}
I++;
}
return Result;
}

}
}
