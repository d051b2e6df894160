/*
 * A collection that remembers an owner object. The constructor passes only the item class to
 * TCollection and keeps the owner for itself, and GetOwner returns that stored owner. A nested
 * metaclass builds new instances from an owner and an item class, so code that holds only the
 * metaclass can still create the collection.
 */
using System;
using Elrevia.Delphi;
using Elrevia.Delphi.System;
using Elrevia.Vcl;

namespace Elrevia.Vcl.Classes
{
[System.Runtime.InteropServices.ComVisible(false)]
[System.CLSCompliant(false)]
public class TOwnedCollection : Elrevia.Vcl.Classes.TCollection
{
internal System.MarshalByRefObject FOwner; // 100c

protected internal override System.MarshalByRefObject GetOwner()
{
return FOwner;
}

[System.CLSCompliant(false)]
[System.Runtime.InteropServices.ComVisible(false)]
public class TOwnedCollectionMetaclass : Elrevia.Vcl.Classes.TCollection.CollectionMetaClass
{
public static Elrevia.Vcl.Classes.TOwnedCollection.TOwnedCollectionMetaclass Instance = new Elrevia.Vcl.Classes.TOwnedCollection.TOwnedCollectionMetaclass();

public TOwnedCollectionMetaclass()
{
FInstanceTypeHandle = typeof(Elrevia.Vcl.Classes.TOwnedCollection).TypeHandle;
// Records aqg as FClassParent, the same link TDefCollectionMetaclass makes to
// TOwnedCollectionMetaclass.Instance.
FClassParent = Elrevia.Vcl.Classes.TCollection.CollectionMetaClass.aqg;
}

static TOwnedCollectionMetaclass()
{
System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Classes.TOwnedCollection).TypeHandle);
}

public override object CreateInstance(System.MarshalByRefObject AOwner, Elrevia.Vcl.Classes.TCollectionItem.CollectionItemMetaClass ItemClass)
{
return new Elrevia.Vcl.Classes.TOwnedCollection(AOwner, ItemClass);
}
}

static TOwnedCollection()
{
// Forces the static constructor of Elrevia.Vcl.Classes.Unit to run before this type is first used.
System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Classes.Unit).TypeHandle);
}

public TOwnedCollection(System.MarshalByRefObject AOwner, Elrevia.Vcl.Classes.TCollectionItem.CollectionItemMetaClass ItemClass) : base(ItemClass)
{
FOwner = AOwner;
}
}

}
