/*
 * A collection item whose name also serves as its display name. Setting Name goes through
 * SetDisplayName. Inside a TDefCollection, SetDisplayName rejects a name another item already
 * uses, then stores the name and passes it to the base class.
 */
using System;
using System.ComponentModel;
using Elrevia.Delphi;
using Elrevia.Delphi.System;
using Elrevia.Vcl;
using Elrevia.Vcl.RTLConsts;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.SysUtils;

namespace Elrevia.Vcl.Db
{
[System.Runtime.InteropServices.ComVisible(false)]
[System.CLSCompliant(false)]
public class TNamedItem : Elrevia.Vcl.Classes.TCollectionItem
{
internal string FName; // 100c

protected internal override string GetDisplayName()
{
return FName;
}

protected internal override void SetDisplayName([System.Runtime.InteropServices.In] string Value)
{
// The duplicate check is skipped in three cases: a value that gives 0 from bgv against "", a value
// equal to the current name ignoring case (so a case-only rename passes), and an item whose
// collection is not a TDefCollection. IndexOf itself matches case-insensitively.
if (Elrevia.Delphi.System.Unit.bgv(Value, "") != 0 && !Elrevia.Vcl.SysUtils.Unit.SameText(Value, FName) && Collection is Elrevia.Vcl.Db.TDefCollection && (Collection as Elrevia.Vcl.Db.TDefCollection).IndexOf(Value) >= 0) {
string tmp0 = Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.RTLConsts.Unit), "Elrevia.Vcl.RTLConsts:SDuplicateName");
object[] tmp1 = new object[2];
tmp1[0] = Value;
// The message gets the new name and the class name of the collection; no component is passed.
tmp1[1] = Elrevia.Vcl.Classes.TCollection.ClassName(Elrevia.Delphi.System.Unit.bgf(Collection) as Elrevia.Vcl.Classes.TCollection.CollectionMetaClass);
Elrevia.Vcl.Db.Unit.DatabaseErrorFmt(tmp0, tmp1, null);
}
FName = Value;
base.SetDisplayName(Value);
}

[System.ComponentModel.Browsable(true)]
public string Name
{
get
{
return FName;
}
[param: System.Runtime.InteropServices.In]
set
{
// Routing through SetDisplayName applies the duplicate check to every assignment of Name.
SetDisplayName(value);
}
}

[System.CLSCompliant(false)]
[System.Runtime.InteropServices.ComVisible(false)]
public class TNamedItemMetaclass : Elrevia.Vcl.Classes.TCollectionItem.CollectionItemMetaClass
{
public static Elrevia.Vcl.Db.TNamedItem.TNamedItemMetaclass Instance = new Elrevia.Vcl.Db.TNamedItem.TNamedItemMetaclass();

public TNamedItemMetaclass()
{
FInstanceTypeHandle = typeof(Elrevia.Vcl.Db.TNamedItem).TypeHandle;
FClassParent = Elrevia.Vcl.Classes.TCollectionItem.CollectionItemMetaClass.aqh;
}

static TNamedItemMetaclass()
{
System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Db.TNamedItem).TypeHandle);
}

public override object CreateInstance(Elrevia.Vcl.Classes.TCollection Collection)
{
return new Elrevia.Vcl.Db.TNamedItem(Collection);
}
}

static TNamedItem()
{
System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Db.Unit).TypeHandle);
}

public TNamedItem(Elrevia.Vcl.Classes.TCollection Collection) : base(Collection)
{
}
}

}
