using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Classes;

namespace Elrevia.Vcl.Contnrs
{
    /// <summary>
    /// A list that frees its objects when they are deleted or the list is cleared, as long as
    /// OwnsObjects is set (the default).
    /// </summary>
    public class TObjectList : TList
    {
        internal bool FOwnsObjects;

        [ComVisible(false), CLSCompliant(false)]
        public class mb : TList.fj
        {
            public static TObjectList.mb aul;
            public mb()
            {
                FInstanceTypeHandle = typeof(TObjectList).TypeHandle;
                FClassParent = TList.fj.any;
            }
            static mb()
            {
                aul = new TObjectList.mb();
                RuntimeHelpers.RunClassConstructor(typeof(TObjectList).TypeHandle);
            }
            public override object CreateInstance() { return new TObjectList(); }
            public virtual object CreateInstance(bool AOwnsObjects) { return new TObjectList(AOwnsObjects); }
        }

        static TObjectList()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Classes.Unit).TypeHandle);
        }

        public TObjectList() : this(true) { }

        public TObjectList(bool AOwnsObjects)
        {
            FOwnsObjects = AOwnsObjects;
        }

        public bool OwnsObjects
        {
            get { return FOwnsObjects; }
            set { FOwnsObjects = value; }
        }

        protected internal override void Notify(object Instance, TListNotification Action)
        {
            if (FOwnsObjects && Action == TListNotification.lnDeleted) TObjectHelper.Free(Instance);
            base.Notify(Instance, Action);
        }

        /// <summary>
        /// Index of the first object of exactly (or, with AExact false, at least) the class, from
        /// AStartAt on; -1 when there is none.
        /// </summary>
        public int FindInstanceOf(DelphiClass AClass, bool AExact = true, int AStartAt = 0)
        {
            for (int I = AStartAt; I < Count; I++)
            {
                object O = FList[I];
                if (O == null) continue;
                if (AExact ? O.GetType() == AClass.InstanceType : AClass.InstanceType.IsInstanceOfType(O)) return I;
            }
            return -1;
        }
    }
}
