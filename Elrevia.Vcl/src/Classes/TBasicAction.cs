/*
 * A component that carries two event handlers: Execute and Update call OnExecute or OnUpdate with
 * the action itself as sender, and report whether a handler was assigned. The target methods are
 * hooks for descendants. In this class no target is handled, so HandlesTarget gives false and
 * ExecuteTarget and UpdateTarget do nothing.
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
    /// An action: a component that handles targets. Execute and Update call the OnExecute and
    /// OnUpdate handlers.
    /// </summary>
    public class TBasicAction : Component, IDisposable
    {
        internal TNotifyEvent FOnExecute;
        internal TNotifyEvent FOnUpdate;
        internal Component FActionComponent;

        [ComVisible(false), CLSCompliant(false)]
        public class fy : DelphiClass
        {
            public static TBasicAction.fy Instance;
            public fy() { FInstanceTypeHandle = typeof(TBasicAction).TypeHandle; }
            static fy()
            {
                Instance = new TBasicAction.fy();
                RuntimeHelpers.RunClassConstructor(typeof(TBasicAction).TypeHandle);
            }
            /// <summary>
            /// Builds an instance of InstanceType with AOwner as the constructor argument, so this
            /// class reference can also make descendants whose constructor takes an owner.
            /// </summary>
            public virtual object CreateInstance(Component AOwner) { return Activator.CreateInstance(InstanceType, AOwner); }
        }

        static TBasicAction()
        {
            // Forces the static initialization of Unit to run before this class is first used.
            RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        public TBasicAction(Component AOwner)
        {
            TComponentHelper.Create(this, AOwner);
        }

        public new virtual void Dispose()
        {
            // The associated component is dropped before base disposal, so the action keeps no
            // reference to it afterwards.
            FActionComponent = null;
            base.Dispose();
        }

        public virtual bool HandlesTarget(object Target) => false;

        public virtual void ExecuteTarget(object Target) { }

        public virtual void UpdateTarget(object Target) { }

        /// <summary>
        /// True when an OnExecute handler ran.
        /// </summary>
        public virtual bool Execute()
        {
            // False when no handler is set, so a caller can tell whether the action did anything;
            // e.g. with OnExecute unset, Execute returns false and nothing runs.
            if (FOnExecute == null) return false;
            FOnExecute(this);
            return true;
        }

        public virtual bool Update()
        {
            // Same rule as Execute: false when OnUpdate is unset, true once the handler has run.
            if (FOnUpdate == null) return false;
            FOnUpdate(this);
            return true;
        }

        [Browsable(false)]
        public Component ActionComponent
        {
            get { return FActionComponent; }
            set { FActionComponent = value; }
        }

        public TNotifyEvent OnExecute
        {
            get { return FOnExecute; }
            set { FOnExecute = value; }
        }

        public TNotifyEvent OnUpdate
        {
            get { return FOnUpdate; }
            set { FOnUpdate = value; }
        }

        public void Free() { TObjectHelper.Free(this); }
    }
}
