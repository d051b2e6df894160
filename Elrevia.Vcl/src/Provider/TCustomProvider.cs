/*
 * Each remote data call (ApplyUpdates, GetRecords, RowRequest, Execute, GetParams) is handled as a
 * template method. The Before and After handlers share the caller's OwnerData by reference, so
 * what a Before handler stores is what the After handler and the caller see. If an Internal method
 * throws, the After handler is skipped. The base Internal methods return Null with zero counts.
 * Every event holds a single handler, and naming, notification and loading are forwarded to
 * TComponentHelper.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.DBClient;

namespace Elrevia.Vcl.Provider
{
    /// <summary>
    /// Base of all providers: the entry points TLocalAppServer calls. Each one fires its Before
    /// event, hands on to the Internal method that descendants override, and fires its After
    /// event with the same OwnerData.
    /// </summary>
    public class TCustomProvider : Component, IDisposable, IComponentService
    {
        /// <summary>
        /// Set to true in the constructor. It is only read and written through Exported.
        /// </summary>
        internal bool FExported;
        /// <summary>
        /// The one handler DataRequest consults. When it is null, DataRequest answers Null.
        /// </summary>
        internal TDataRequestEvent FOnDataRequest;
        /// <summary>
        /// One slot per Before or After event. A null slot means the matching Do method raises
        /// nothing.
        /// </summary>
        internal TRemoteEvent FBeforeApplyUpdates, FAfterApplyUpdates, FBeforeGetRecords, FAfterGetRecords,
            FBeforeRowRequest, FAfterRowRequest, FBeforeExecute, FAfterExecute, FBeforeGetParams, FAfterGetParams;
        /// <summary>
        /// Set on the first Dispose so the teardown runs only once.
        /// </summary>
        protected internal bool Disposed_;

        static TCustomProvider()
        {
            // Runs Unit's static constructor before any provider is created or used.
            RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        public TCustomProvider(Component AOwner)
        {
            // Registers with the owner through the helper first, then sets the provider to
            // exported by default.
            TComponentHelper.Create(this, AOwner);
            FExported = true;
        }

        public new virtual void Dispose()
        {
            if (!Disposed_)
            {
                // The flag is set before the helper and the base run, so a Dispose that re-enters
                // from either of them returns at once.
                Disposed_ = true;
                // The helper is told this component is being destroyed before base disposal runs.
                TComponentHelper.Destroying(this);
                base.Dispose();
            }
        }

        [return: Elrevia.Vcl.Variants.OleVariant]
        public object ApplyUpdates([Elrevia.Vcl.Variants.OleVariant] object Delta, int MaxErrors, out int ErrorCount, [Elrevia.Vcl.Variants.OleVariant] ref object OwnerData)
        {
            DoBeforeApplyUpdates(ref OwnerData);
            // ErrorCount is set only by InternalApplyUpdates. Because nothing catches here, an
            // exception leaves the After handler unraised.
            object Result = InternalApplyUpdates(Delta, MaxErrors, out ErrorCount);
            DoAfterApplyUpdates(ref OwnerData);
            return Result;
        }

        [return: Elrevia.Vcl.Variants.OleVariant]
        public object GetRecords(int Count, out int RecsOut, int Options, string CommandText, [Elrevia.Vcl.Variants.OleVariant] ref object Params, [Elrevia.Vcl.Variants.OleVariant] ref object OwnerData)
        {
            // Count, Options, CommandText and Params reach DoBeforeGetRecords, but the base
            // version passes only OwnerData to the event.
            DoBeforeGetRecords(Count, Options, CommandText, ref Params, ref OwnerData);
            // Options arrives as int and is cast to TGetRecordOptions. Params is by reference, so
            // values InternalGetRecords stores in it return to the caller.
            object Result = InternalGetRecords(Count, out RecsOut, (TGetRecordOptions)Options, CommandText, ref Params);
            DoAfterGetRecords(ref OwnerData);
            return Result;
        }

        [return: Elrevia.Vcl.Variants.OleVariant]
        public object RowRequest([Elrevia.Vcl.Variants.OleVariant] object Row, int RequestType, [Elrevia.Vcl.Variants.OleVariant] ref object OwnerData)
        {
            DoBeforeRowRequest(ref OwnerData);
            // The int request type is cast to TFetchOptions. Row is passed on unchanged.
            object Result = InternalRowRequest(Row, (TFetchOptions)RequestType);
            DoAfterRowRequest(ref OwnerData);
            return Result;
        }

        public void Execute(string CommandText, [Elrevia.Vcl.Variants.OleVariant] ref object Params, [Elrevia.Vcl.Variants.OleVariant] ref object OwnerData)
        {
            DoBeforeExecute(CommandText, ref Params, ref OwnerData);
            // Has no result. Params is by reference, so values stored in it by InternalExecute go
            // back to the caller.
            InternalExecute(CommandText, ref Params);
            DoAfterExecute(ref OwnerData);
        }

        [return: Elrevia.Vcl.Variants.OleVariant]
        public object GetParams([Elrevia.Vcl.Variants.OleVariant] ref object OwnerData)
        {
            DoBeforeGetParams(ref OwnerData);
            // ORs together all five TParamTypes values, so the request names every parameter
            // direction.
            object Result = InternalGetParams(Elrevia.Vcl.Db.TParamTypes.ptUnknown | Elrevia.Vcl.Db.TParamTypes.ptInput | Elrevia.Vcl.Db.TParamTypes.ptOutput | Elrevia.Vcl.Db.TParamTypes.ptInputOutput | Elrevia.Vcl.Db.TParamTypes.ptResult);
            DoAfterGetParams(ref OwnerData);
            return Result;
        }

        /// <summary>With no OnDataRequest handler the answer is Null.</summary>
        [return: Elrevia.Vcl.Variants.OleVariant]
        public virtual object DataRequest([Elrevia.Vcl.Variants.OleVariant] object Input)
        {
            // The handler's answer is returned as it is, and no Before or After event runs for
            // this call.
            if (FOnDataRequest != null) return FOnDataRequest(this, Input);
            return Elrevia.Vcl.Variants.Unit.Null();
        }

        [return: Elrevia.Vcl.Variants.OleVariant]
        protected internal virtual object InternalApplyUpdates([Elrevia.Vcl.Variants.OleVariant] object Delta, int MaxErrors, out int ErrorCount)
        {
            // Base behaviour: no updates are applied, zero errors are reported and the result is
            // Null.
            ErrorCount = 0;
            return Elrevia.Vcl.Variants.Unit.Null();
        }

        [return: Elrevia.Vcl.Variants.OleVariant]
        protected internal virtual object InternalGetRecords(int Count, out int RecsOut, TGetRecordOptions Options, string CommandText, [Elrevia.Vcl.Variants.OleVariant] ref object Params)
        {
            // Base behaviour: no records, so RecsOut is 0 and the packet is Null.
            RecsOut = 0;
            return Elrevia.Vcl.Variants.Unit.Null();
        }

        [return: Elrevia.Vcl.Variants.OleVariant]
        protected internal virtual object InternalRowRequest([Elrevia.Vcl.Variants.OleVariant] object Row, TFetchOptions RequestType)
        {
            // Base behaviour: Null for any row and request type.
            return Elrevia.Vcl.Variants.Unit.Null();
        }

        /// <summary>
        /// Base behaviour: does nothing and leaves Params untouched.
        /// </summary>
        protected internal virtual void InternalExecute(string CommandText, [Elrevia.Vcl.Variants.OleVariant] ref object Params)
        {
        }

        [return: Elrevia.Vcl.Variants.OleVariant]
        protected internal virtual object InternalGetParams(Elrevia.Vcl.Db.TParamTypes Types)
        {
            // Base behaviour: Null whatever Types asks for.
            return Elrevia.Vcl.Variants.Unit.Null();
        }

        /// <summary>
        /// Each Do method only invokes its slot with this provider and the by-reference OwnerData.
        /// Because they are virtual, a descendant can add work around the event or replace it.
        /// </summary>
        protected internal virtual void DoBeforeApplyUpdates([Elrevia.Vcl.Variants.OleVariant] ref object OwnerData) { FBeforeApplyUpdates?.Invoke(this, ref OwnerData); }
        protected internal virtual void DoAfterApplyUpdates([Elrevia.Vcl.Variants.OleVariant] ref object OwnerData) { FAfterApplyUpdates?.Invoke(this, ref OwnerData); }
        /// <summary>
        /// Count, Options, CommandText and Params go unused here. Only OwnerData reaches the
        /// handler.
        /// </summary>
        protected internal virtual void DoBeforeGetRecords(int Count, int Options, string CommandText, [Elrevia.Vcl.Variants.OleVariant] ref object Params, [Elrevia.Vcl.Variants.OleVariant] ref object OwnerData) { FBeforeGetRecords?.Invoke(this, ref OwnerData); }
        protected internal virtual void DoAfterGetRecords([Elrevia.Vcl.Variants.OleVariant] ref object OwnerData) { FAfterGetRecords?.Invoke(this, ref OwnerData); }
        protected internal virtual void DoBeforeRowRequest([Elrevia.Vcl.Variants.OleVariant] ref object OwnerData) { FBeforeRowRequest?.Invoke(this, ref OwnerData); }
        protected internal virtual void DoAfterRowRequest([Elrevia.Vcl.Variants.OleVariant] ref object OwnerData) { FAfterRowRequest?.Invoke(this, ref OwnerData); }
        /// <summary>
        /// CommandText and Params go unused here, as in DoBeforeGetRecords.
        /// </summary>
        protected internal virtual void DoBeforeExecute(string CommandText, [Elrevia.Vcl.Variants.OleVariant] ref object Params, [Elrevia.Vcl.Variants.OleVariant] ref object OwnerData) { FBeforeExecute?.Invoke(this, ref OwnerData); }
        protected internal virtual void DoAfterExecute([Elrevia.Vcl.Variants.OleVariant] ref object OwnerData) { FAfterExecute?.Invoke(this, ref OwnerData); }
        protected internal virtual void DoBeforeGetParams([Elrevia.Vcl.Variants.OleVariant] ref object OwnerData) { FBeforeGetParams?.Invoke(this, ref OwnerData); }
        protected internal virtual void DoAfterGetParams([Elrevia.Vcl.Variants.OleVariant] ref object OwnerData) { FAfterGetParams?.Invoke(this, ref OwnerData); }

        protected internal virtual void Notification(Component AComponent, TOperation Operation)
        {
            // Forwards to the helper. IComponentService.Notification calls this virtual method, so
            // an override also runs for calls made through the interface.
            TComponentHelper.Notification(this, AComponent, Operation);
        }

        /// <summary>
        /// Same routing as Notification: the interface's Loaded calls this virtual method.
        /// </summary>
        protected internal virtual void Loaded() => TComponentHelper.Loaded(this);

        public string Name
        {
            get => TComponentHelper.get_Name(this);
            // Uses the same TComponentHelper.SetName that both IComponentService.set_Name and
            // SetName call.
            set => TComponentHelper.SetName(this, value);
        }

        /// <summary>
        /// A plain flag with no side effects here.
        /// </summary>
        public bool Exported { get => FExported; set => FExported = value; }

        public TDataRequestEvent get_OnDataRequest() => FOnDataRequest;
        public void set_OnDataRequest(TDataRequestEvent Value) => FOnDataRequest = Value;
        /// <summary>
        /// The get_/set_ pair and the event accessors share one slot. Adding overwrites instead of
        /// combining: adding h1 and then h2 leaves only h2, and removing h1 afterwards does
        /// nothing.
        /// </summary>
        public event TDataRequestEvent OnDataRequest { add { FOnDataRequest = value; } remove { if (FOnDataRequest == value) FOnDataRequest = null; } }
        /// <summary>
        /// Every remote event below follows the same single-slot pattern as OnDataRequest.
        /// </summary>
        public TRemoteEvent get_BeforeApplyUpdates() => FBeforeApplyUpdates;
        public void set_BeforeApplyUpdates(TRemoteEvent Value) => FBeforeApplyUpdates = Value;
        public event TRemoteEvent BeforeApplyUpdates { add { FBeforeApplyUpdates = value; } remove { if (FBeforeApplyUpdates == value) FBeforeApplyUpdates = null; } }
        public TRemoteEvent get_AfterApplyUpdates() => FAfterApplyUpdates;
        public void set_AfterApplyUpdates(TRemoteEvent Value) => FAfterApplyUpdates = Value;
        public event TRemoteEvent AfterApplyUpdates { add { FAfterApplyUpdates = value; } remove { if (FAfterApplyUpdates == value) FAfterApplyUpdates = null; } }
        public TRemoteEvent get_BeforeGetRecords() => FBeforeGetRecords;
        public void set_BeforeGetRecords(TRemoteEvent Value) => FBeforeGetRecords = Value;
        public event TRemoteEvent BeforeGetRecords { add { FBeforeGetRecords = value; } remove { if (FBeforeGetRecords == value) FBeforeGetRecords = null; } }
        public TRemoteEvent get_AfterGetRecords() => FAfterGetRecords;
        public void set_AfterGetRecords(TRemoteEvent Value) => FAfterGetRecords = Value;
        public event TRemoteEvent AfterGetRecords { add { FAfterGetRecords = value; } remove { if (FAfterGetRecords == value) FAfterGetRecords = null; } }
        public TRemoteEvent get_BeforeRowRequest() => FBeforeRowRequest;
        public void set_BeforeRowRequest(TRemoteEvent Value) => FBeforeRowRequest = Value;
        public event TRemoteEvent BeforeRowRequest { add { FBeforeRowRequest = value; } remove { if (FBeforeRowRequest == value) FBeforeRowRequest = null; } }
        public TRemoteEvent get_AfterRowRequest() => FAfterRowRequest;
        public void set_AfterRowRequest(TRemoteEvent Value) => FAfterRowRequest = Value;
        public event TRemoteEvent AfterRowRequest { add { FAfterRowRequest = value; } remove { if (FAfterRowRequest == value) FAfterRowRequest = null; } }
        public TRemoteEvent get_BeforeExecute() => FBeforeExecute;
        public void set_BeforeExecute(TRemoteEvent Value) => FBeforeExecute = Value;
        public event TRemoteEvent BeforeExecute { add { FBeforeExecute = value; } remove { if (FBeforeExecute == value) FBeforeExecute = null; } }
        public TRemoteEvent get_AfterExecute() => FAfterExecute;
        public void set_AfterExecute(TRemoteEvent Value) => FAfterExecute = Value;
        public event TRemoteEvent AfterExecute { add { FAfterExecute = value; } remove { if (FAfterExecute == value) FAfterExecute = null; } }
        public TRemoteEvent get_BeforeGetParams() => FBeforeGetParams;
        public void set_BeforeGetParams(TRemoteEvent Value) => FBeforeGetParams = Value;
        public event TRemoteEvent BeforeGetParams { add { FBeforeGetParams = value; } remove { if (FBeforeGetParams == value) FBeforeGetParams = null; } }
        public TRemoteEvent get_AfterGetParams() => FAfterGetParams;
        public void set_AfterGetParams(TRemoteEvent Value) => FAfterGetParams = Value;
        public event TRemoteEvent AfterGetParams { add { FAfterGetParams = value; } remove { if (FAfterGetParams == value) FAfterGetParams = null; } }

        /// <summary>
        /// set_Name and SetName both rename through TComponentHelper.SetName, so the two spellings
        /// behave alike.
        /// </summary>
        void IComponentService.set_Name(string NewName) => TComponentHelper.SetName(this, NewName);
        bool IComponentService.UpdateAction(TBasicAction Action) => TComponentHelper.UpdateAction(this, Action);
        void IComponentService.SetParentComponent(Component Value) => TComponentHelper.SetParentComponent(this, Value);
        bool IComponentService.HasParent() => TComponentHelper.HasParent(this);
        Component IComponentService.GetParentComponent() => TComponentHelper.GetParentComponent(this);
        bool IComponentService.ExecuteAction(TBasicAction Action) => TComponentHelper.ExecuteAction(this, Action);
        void IComponentService.WriteState(TWriter Writer) => TComponentHelper.WriteState(this, Writer);
        void IComponentService.ValidateInsert(Component AComponent) => TComponentHelper.ValidateInsert(this, AComponent);
        void IComponentService.ValidateContainer(Component AComponent) => TComponentHelper.ValidateContainer(this, AComponent);
        void IComponentService.ValidateRename(Component AComponent, string CurName, string NewName) => TComponentHelper.ValidateRename(this, AComponent, CurName, NewName);
        void IComponentService.Updated() => TComponentHelper.Updated(this);
        void IComponentService.Updating() => TComponentHelper.Updating(this);
        void IComponentService.SetChildOrder(Component Child, int Order) => TComponentHelper.SetChildOrder(this, Child, Order);
        void IComponentService.SetName(string NewName) => TComponentHelper.SetName(this, NewName);
        void IComponentService.ReadState(TReader Reader) => TComponentHelper.ReadState(this, Reader);
        void IComponentService.PaletteCreated() => TComponentHelper.PaletteCreated(this);
        /// <summary>
        /// Goes through the virtual Notification instead of straight to the helper, so a
        /// descendant's override takes part.
        /// </summary>
        void IComponentService.Notification(Component AComponent, TOperation Operation) => Notification(AComponent, Operation);
        void IComponentService.Loaded() => Loaded();
        Component IComponentService.GetChildParent() => TComponentHelper.GetChildParent(this);
        Component IComponentService.GetChildOwner() => TComponentHelper.GetChildOwner(this);
        void IComponentService.GetChildren(TGetChildProc Proc, Component Root) => TComponentHelper.GetChildren(this, Proc, Root);

        /// <summary>
        /// Frees through TObjectHelper.Free.
        /// </summary>
        public void Free() { TObjectHelper.Free(this); }

        /// <summary>
        /// Class reference for TCustomProvider, with one shared Instance created in the static
        /// constructor.
        /// </summary>
        [CLSCompliant(false)]
        [ComVisible(false)]
        public class CustomProviderFactory : DelphiClass
        {
            public static CustomProviderFactory Instance;
            public CustomProviderFactory() { FInstanceTypeHandle = typeof(TCustomProvider).TypeHandle; }
            static CustomProviderFactory()
            {
                Instance = new CustomProviderFactory();
                // Instance is assigned before TCustomProvider's static constructor is triggered,
                // and that constructor in turn runs Unit's.
                RuntimeHelpers.RunClassConstructor(typeof(TCustomProvider).TypeHandle);
            }
            /// <summary>
            /// Builds a base provider for the given owner. Every data entry point of such an
            /// instance returns Null or does nothing.
            /// </summary>
            public virtual object CreateInstance(Component AOwner) => new TCustomProvider(AOwner);
        }
    }
}
