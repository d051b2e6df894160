using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Graphics;
using Elrevia.Vcl.Messages;
using Elrevia.Vcl.Types;
using Elrevia.Vcl.Windows;

namespace Elrevia.Vcl.Controls
{
    /// <summary>What CreateParams fills in for CreateWindowHandle.</summary>
    public struct TCreateParams
    {
        public string Caption;
        public uint Style;
        public uint ExStyle;
        public int X, Y, Width, Height;
        [HWND] public uint WndParent;
        public IntPtr Param;
        public tagWNDCLASS WindowClass;
        public string WinClassName;
    }

    /// <summary>Marks a caption property (the designer's string editor).</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class TCaption : Attribute { }

    /// <summary>Marks an input-method name property.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class TImeName : Attribute { }

    /// <summary>The result of a modal form: 0 while it runs, one of the mr* values of Controls.Unit when it ends.</summary>
    [TSubrange]
    public enum TModalResult : int { MinValue = int.MinValue, MaxValue = int.MaxValue }

    /// <summary>The least and greatest size of a control (0: no limit).</summary>
    public class TSizeConstraints : MarshalByRefObject
    {
        internal TControl FControl;
        internal TConstraintSize FMaxHeight, FMaxWidth, FMinHeight, FMinWidth;
        public TNotifyEvent OnChange;

        public TSizeConstraints(TControl Control) { FControl = Control; }

        public TConstraintSize MaxHeight { get { return FMaxHeight; } set { FMaxHeight = value; Change(); } }
        public TConstraintSize MaxWidth { get { return FMaxWidth; } set { FMaxWidth = value; Change(); } }
        public TConstraintSize MinHeight { get { return FMinHeight; } set { FMinHeight = value; Change(); } }
        public TConstraintSize MinWidth { get { return FMinWidth; } set { FMinWidth = value; Change(); } }

        protected internal virtual void Change() { OnChange?.Invoke(this); }

        public virtual void Assign(MarshalByRefObject Source)
        {
            if (Source is TSizeConstraints S)
            {
                FMaxHeight = S.FMaxHeight; FMaxWidth = S.FMaxWidth; FMinHeight = S.FMinHeight; FMinWidth = S.FMinWidth;
                Change();
            }
            else TPersistentHelper.Assign(this, Source);
        }
    }

    /// <summary>A canvas on a control: its DC comes from GetDC of the control's window (of the parent's for a control without one).</summary>
    public class TControlCanvas : TCanvas
    {
        internal TControl FControl;
        internal uint FDeviceContext, FWindowHandle;

        public TControl Control { get { return FControl; } set { if (FControl != value) { FreeHandle(); FControl = value; } } }

        protected internal override void CreateHandle()
        {
            if (FControl == null) return;
            if (FControl is TWinControl W) FWindowHandle = W.Handle;
            else if (FControl.FParent != null) FWindowHandle = FControl.FParent.Handle;
            else return;
            FDeviceContext = Elrevia.Vcl.Windows.Unit.GetDC(FWindowHandle);
            if (!(FControl is TWinControl)) Unit.MoveWindowOrg(FDeviceContext, FControl.FLeft, FControl.FTop);
            Handle = FDeviceContext;
        }

        public void FreeHandle()
        {
            if (FDeviceContext == 0) return;
            Handle = 0;
            Elrevia.Vcl.Windows.Unit.ReleaseDC(FWindowHandle, FDeviceContext);
            FDeviceContext = 0;
        }

        public void UpdateTextFlags() { }

        public override void Dispose() { FreeHandle(); base.Dispose(); }
    }

    /// <summary>CM_CANCELMODE: the control that starts a new mode.</summary>
    public class TCMCancelMode : TMessageCracker
    {
        public TCMCancelMode() { }
        public TCMCancelMode(TMessage Message) : base(Message) { }
        public TControl Sender => Unit.ControlOf(LParam);
    }

    /// <summary>CM_PARENTFONTCHANGED: WParam set when LParam carries the font.</summary>
    public class TCMParentFontChanged : TMessageCracker
    {
        public TCMParentFontChanged() { }
        public TCMParentFontChanged(TMessage Message) : base(Message) { }
        public bool WParam => GetWParam() != 0;
    }

    /// <summary>What is dragged: the base of drag and dock objects.</summary>
    public class TDragObject : MarshalByRefObject, IDisposable
    {
        public bool Cancelling, Dropped;
        public TPoint DragPos;
        public TWinControl DragTarget;
        public virtual void Dispose() { }
        public virtual TControl Control => null;
    }

    public class TDragDockObject : TDragObject
    {
        internal TControl FControl;
        public TDragDockObject(TControl AControl) { FControl = AControl; }
        public override TControl Control => FControl;
        public TRect DockRect;
        public TAlign DropAlign;
        public TControl DropOnControl;
    }

    /// <summary>One zone of a dock tree (docking itself is not done here).</summary>
    public class TDockZone : MarshalByRefObject
    {
        public TControl ChildControl;
    }

    /// <summary>Where an aligned control stands among those of its kind.</summary>
    public struct TAlignInfo
    {
        public Elrevia.Vcl.Classes.TList AlignList;
        public int ControlIndex;
        public TAlign Align;
        public int Scratch;
    }

    /// <summary>The link between a control and its action.</summary>
    public class TControlActionLink : MarshalByRefObject
    {
        internal TControl FClient;
        public TControlActionLink(TControl AClient) { FClient = AClient; }

        /// <summary>The class of a control's action link (TControl.GetActionLinkClass).</summary>
        [CLSCompliant(false), ComVisible(false)]
        public class ActionLinkFactory : DelphiClass
        {
            public static ActionLinkFactory SharedInstance = new ActionLinkFactory();
            public ActionLinkFactory() { FInstanceTypeHandle = typeof(TControlActionLink).TypeHandle; }
            public virtual object CreateInstance(TControl AClient) => new TControlActionLink(AClient);
        }
    }

    /// <summary>An image list of controls (images themselves are kept by the ImgList unit's later parts).</summary>
    public partial class TCustomImageList : Component, IDisposable
    {
        internal int FWidth = 16, FHeight = 16;
        public TCustomImageList(Component AOwner) { TComponentHelper.Create(this, AOwner); }
        public int Width { get { return FWidth; } set { FWidth = value; } }
        public int Height { get { return FHeight; } set { FHeight = value; } }
        public int Count => 0;
        public new virtual void Dispose() { base.Dispose(); }
    }

    public class TImageList : TCustomImageList
    {
        public TImageList(Component AOwner) : base(AOwner) { }
    }
}
