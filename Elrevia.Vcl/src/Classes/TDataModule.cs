/*
 * A component that serves as the root of a stream of non-visual components: when it is streamed,
 * the components it owns that have no parent are written as its children. Loading and disposal
 * raise OnCreate and OnDestroy. The explicit IComponentService members forward to
 * TComponentHelper, except Loaded and GetChildren. Those two go through this class's virtual
 * methods, so descendants' overrides also run when streaming code calls through the interface.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;

namespace Elrevia.Vcl.Classes
{
    /// <summary>
    /// A container of non-visual components (the root of their stream); its children are the
    /// components it owns. OnCreate runs once it is read, OnDestroy when it is freed.
    /// </summary>
    public class TDataModule : Component, IDisposable, IComponentService
    {
        internal TNotifyEvent FOnCreate;
        internal TNotifyEvent FOnDestroy;

        static TDataModule()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        public TDataModule(Component AOwner)
        {
            TComponentHelper.Create(this, AOwner);
        }

        public new virtual void Dispose()
        {
            // The destroying state is entered here unless disposal already set it. OnDestroy then
            // runs, before base disposal.
            if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDestroying) == 0) TComponentHelper.Destroying(this);
            FOnDestroy?.Invoke(this);
            base.Dispose();
        }

        public TNotifyEvent OnCreate { get { return FOnCreate; } set { FOnCreate = value; } }
        public TNotifyEvent OnDestroy { get { return FOnDestroy; } set { FOnDestroy = value; } }

        public string get_Name() => TComponentHelper.get_Name(this);
        /// <summary>
        /// Renaming goes through the helper's SetName, the same path the interface's set_Name and
        /// SetName use.
        /// </summary>
        public void set_Name([TComponentName] string NewName) => TComponentHelper.SetName(this, NewName);

        protected internal virtual void Loaded()
        {
            // OnCreate runs after the shared Loaded work has been done.
            TComponentHelper.Loaded(this);
            FOnCreate?.Invoke(this);
        }

        /// <summary>
        /// The owned components that have no parent of their own.
        /// </summary>
        protected internal virtual void GetChildren(TGetChildProc Proc, Component Root)
        {
            for (int I = 0; I < TComponentHelper.get_ComponentCount(this); I++)
            {
                Component C = TComponentHelper.get_Components(this, I);
                // A component's own HasParent is used when it implements the service interface, so
                // its override is honoured; otherwise the helper decides.
                bool HasParent = C is IComponentService S ? S.HasParent() : TComponentHelper.HasParent(C);
                // Components with a parent are skipped here and left to be streamed under their
                // parent. E.g. of three owned components where one has a parent, Proc is called
                // for the other two in ownership order.
                if (!HasParent) Proc(C);
            }
        }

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
        void IComponentService.Notification(Component AComponent, TOperation Operation) => TComponentHelper.Notification(this, AComponent, Operation);
        /// <summary>
        /// Routed to the virtual Loaded, so OnCreate fires for a module loaded through the
        /// interface.
        /// </summary>
        void IComponentService.Loaded() => Loaded();
        Component IComponentService.GetChildParent() => TComponentHelper.GetChildParent(this);
        Component IComponentService.GetChildOwner() => TComponentHelper.GetChildOwner(this);
        /// <summary>
        /// Routed to the virtual GetChildren, so the parent filter applies when the writer asks
        /// through the interface.
        /// </summary>
        void IComponentService.GetChildren(TGetChildProc Proc, Component Root) => GetChildren(Proc, Root);

        public void Free() { TObjectHelper.Free(this); }
    }
}
