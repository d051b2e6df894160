/*
 * Defines the published check box: TCheckBox adds no behaviour of its own and re-exposes, through
 * `new` members, the properties, paired get_/set_/stored_ methods and events that TCustomCheckBox
 * and its ancestors keep protected. Every getter, setter, accessor and event handler forwards
 * straight to the base member, so state changes still go through TCustomCheckBox's logic (window
 * recreation, state messages, Click). The nested CheckBoxClassInfo acts as a per-type descriptor.
 * It links to the parent descriptor and builds new TCheckBox instances from an owner, and static
 * constructors force the StdCtrls unit's class constructor to run first.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Vcl.SysUtils;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Windows;
using Elrevia.Vcl.Graphics;
using Elrevia.Vcl.Controls;
using Elrevia.Vcl.Messages;
using Elrevia.Vcl.Menus;
using Elrevia.Vcl.Forms;
namespace Elrevia.Vcl.StdCtrls
{
    /// <summary>
    /// Holds no fields; whatever a caller sets on an instance is stored and acted on by
    /// TCustomCheckBox.
    /// </summary>
    public class TCheckBox : TCustomCheckBox
    {
        /// <summary>
        /// Class descriptor for TCheckBox, chained to the descriptor of TCustomCheckBox through
        /// FClassParent so type information can be walked from child to parent.
        /// </summary>
        [CLSCompliant(false)]
        [ComVisible(false)]
        public class CheckBoxClassInfo : TCustomCheckBox.CustomCheckBoxClassInfo
        {
            /// <summary>
            /// Records the described type's handle and the parent descriptor; both fields are
            /// inherited from the base descriptor class.
            /// </summary>
            public CheckBoxClassInfo()
            {
                this.FInstanceTypeHandle = typeof(TCheckBox).TypeHandle;
                this.FClassParent = TCustomCheckBox.CustomCheckBoxClassInfo.Instance;
            }
            /// <summary>
            /// Builds the single shared descriptor before first use, then makes sure TCheckBox's
            /// own static constructor has also run.
            /// </summary>
            static CheckBoxClassInfo()
            {
                Instance13 = new TCheckBox.CheckBoxClassInfo();
                global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TCheckBox).TypeHandle);
            }
            /// <summary>
            /// Shared descriptor built by the static constructor above; reading it triggers that
            /// constructor.
            /// </summary>
            public static TCheckBox.CheckBoxClassInfo Instance13;
            /// <summary>
            /// Factory used through the descriptor: returns a fresh TCheckBox owned by AOwner,
            /// going through the normal constructor so base defaults apply.
            /// </summary>
            public override Object CreateInstance(global::System.ComponentModel.Component AOwner)
            {
                return new TCheckBox(AOwner);
            }
        }
        /// <summary>
        /// Runs the StdCtrls unit's class constructor before any TCheckBox code, so unit-level
        /// statics such as the CheckBoxAlignments table read in CreateParams are initialized.
        /// </summary>
        static TCheckBox()
        {
            global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Elrevia.Vcl.StdCtrls.Unit).TypeHandle);
        }
        /// <summary>
        /// All setup, such as size, tab stop, control style and initial alignment, happens in the
        /// TCustomCheckBox constructor.
        /// </summary>
        public TCheckBox(global::System.ComponentModel.Component AOwner) : base(AOwner)
        {
        }
        /// <summary>
        /// Browsable(true) makes the base Action property visible to designers; both accessors only
        /// forward.
        /// </summary>
        [global::System.ComponentModel.Browsable(true)]
        public new global::Elrevia.Vcl.Classes.TBasicAction Action
        {
            get
            {
                return base.Action;
            }
            set
            {
                base.Action = value;
            }
        }
        /// <summary>
        /// Setting a different value reaches SetAlignment in the base, which recreates the window
        /// so the new alignment style takes effect; setting the same value does nothing.
        /// </summary>
        [global::System.ComponentModel.DefaultValue((short)1)]
        [global::System.ComponentModel.Browsable(true)]
        public new global::Elrevia.Vcl.Classes.TLeftRight Alignment
        {
            get
            {
                return base.Alignment;
            }
            set
            {
                base.Alignment = value;
            }
        }
        /// <summary>
        /// Controls whether Toggle passes through cbGrayed. Changing it never changes the current
        /// State, so a box already grayed stays grayed after this is turned off.
        /// </summary>
        [global::System.ComponentModel.Browsable(true)]
        [global::System.ComponentModel.DefaultValue((short)0)]
        public new bool AllowGrayed
        {
            get
            {
                return base.AllowGrayed;
            }
            set
            {
                base.AllowGrayed = value;
            }
        }
        /// <summary>
        /// Anchors are exposed as a get_/set_ method pair rather than a property; both forward to
        /// the base property.
        /// </summary>
        new public global::Elrevia.Vcl.Controls.TAnchors get_Anchors()
        {
            return base.Anchors;
        }
        new public void set_Anchors(global::Elrevia.Vcl.Controls.TAnchors Value)
        {
            base.Anchors = Value;
        }
        /// <summary>
        /// Forwards the base decision on whether Anchors should be stored.
        /// </summary>
        public new bool stored_Anchors()
        {
            return base.stored_Anchors();
        }
        /// <summary>
        /// The bidirectional mode feeds into the right-to-left check that CreateParams and
        /// GetControlsAlignment use to pick alignment.
        /// </summary>
        new public global::Elrevia.Vcl.Classes.TBiDiMode get_BiDiMode()
        {
            return base.BiDiMode;
        }
        new public void set_BiDiMode(global::Elrevia.Vcl.Classes.TBiDiMode Value)
        {
            base.BiDiMode = Value;
        }
        /// <summary>
        /// Forwards the base decision on whether BiDiMode should be stored.
        /// </summary>
        public new bool stored_BiDiMode()
        {
            return base.stored_BiDiMode();
        }
        /// <summary>
        /// The caption text is also what CMDialogChar matches accelerator characters against.
        /// </summary>
        [return: global::Elrevia.Vcl.Controls.TCaption()]
        new public string get_Caption()
        {
            return base.Caption;
        }
        new public void set_Caption([In][global::Elrevia.Vcl.Controls.TCaption()] string Value)
        {
            base.Caption = Value;
        }
        /// <summary>
        /// Forwards the base decision on whether Caption should be stored.
        /// </summary>
        public new bool stored_Caption()
        {
            return base.stored_Caption();
        }
        /// <summary>
        /// Reads through to GetChecked, which is true only for cbChecked, so a grayed box reads as
        /// false.
        /// </summary>
        new public bool get_Checked()
        {
            return base.Checked;
        }
        /// <summary>
        /// Maps true to cbChecked and false to cbUnchecked, so writing false to a grayed box
        /// unchecks it and fires Click.
        /// </summary>
        new public void set_Checked(bool Value)
        {
            base.Checked = Value;
        }
        /// <summary>
        /// Forwards the base decision on whether Checked should be stored.
        /// </summary>
        public new bool stored_Checked()
        {
            return base.stored_Checked();
        }
        /// <summary>
        /// Background colour; forwarded unchanged to the base property.
        /// </summary>
        new public global::Elrevia.Vcl.Graphics.TColor get_Color()
        {
            return base.Color;
        }
        new public void set_Color(global::Elrevia.Vcl.Graphics.TColor Value)
        {
            base.Color = Value;
        }
        /// <summary>
        /// Forwards the base decision on whether Color should be stored.
        /// </summary>
        public new bool stored_Color()
        {
            return base.stored_Color();
        }
        /// <summary>
        /// Size limits; the setter parameter is marked In and the value is passed straight to the
        /// base.
        /// </summary>
        [global::System.ComponentModel.Browsable(true)]
        new public global::Elrevia.Vcl.Controls.TSizeConstraints Constraints
        {
            get
            {
                return base.Constraints;
            }
            [param: In] set
            {
                base.Constraints = value;
            }
        }
        /// <summary>
        /// A change to Ctl3D reaches CMCtl3DChanged in the base, which recreates the window.
        /// </summary>
        new public bool get_Ctl3D()
        {
            return base.Ctl3D;
        }
        new public void set_Ctl3D(bool Value)
        {
            base.Ctl3D = Value;
        }
        /// <summary>
        /// Forwards the base decision on whether Ctl3D should be stored.
        /// </summary>
        public new bool stored_Ctl3D()
        {
            return base.stored_Ctl3D();
        }
        /// <summary>
        /// Cursor shown while this control is dragged; only forwards to the base.
        /// </summary>
        [global::System.ComponentModel.Browsable(true)]
        [global::System.ComponentModel.DefaultValue((short) -12)]
        public new global::Elrevia.Vcl.Controls.TCursor DragCursor
        {
            get
            {
                return base.DragCursor;
            }
            set
            {
                base.DragCursor = value;
            }
        }
        /// <summary>
        /// Published drag kind; forwarded unchanged.
        /// </summary>
        [global::System.ComponentModel.DefaultValue((short)0)]
        [global::System.ComponentModel.Browsable(true)]
        public new global::Elrevia.Vcl.Controls.TDragKind DragKind
        {
            get
            {
                return base.DragKind;
            }
            set
            {
                base.DragKind = value;
            }
        }
        /// <summary>
        /// Published drag mode; forwarded unchanged.
        /// </summary>
        [global::System.ComponentModel.DefaultValue((short)0)]
        [global::System.ComponentModel.Browsable(true)]
        public new global::Elrevia.Vcl.Controls.TDragMode DragMode
        {
            get
            {
                return base.DragMode;
            }
            set
            {
                base.DragMode = value;
            }
        }
        /// <summary>
        /// Enabled state; forwarded unchanged to the base property.
        /// </summary>
        new public bool get_Enabled()
        {
            return base.Enabled;
        }
        new public void set_Enabled(bool Value)
        {
            base.Enabled = Value;
        }
        /// <summary>
        /// Forwards the base decision on whether Enabled should be stored.
        /// </summary>
        public new bool stored_Enabled()
        {
            return base.stored_Enabled();
        }
        /// <summary>
        /// Font for the caption; get and set both go through the base property.
        /// </summary>
        new public global::Elrevia.Vcl.Graphics.TFont get_Font()
        {
            return base.Font;
        }
        new public void set_Font(global::Elrevia.Vcl.Graphics.TFont Value)
        {
            base.Font = Value;
        }
        /// <summary>
        /// Forwards the base decision on whether Font should be stored.
        /// </summary>
        public new bool stored_Font()
        {
            return base.stored_Font();
        }
        /// <summary>
        /// Whether BiDiMode follows the parent; published here, forwarded unchanged.
        /// </summary>
        [global::System.ComponentModel.Browsable(true)]
        [global::System.ComponentModel.DefaultValue((short) -1)]
        public new bool ParentBiDiMode
        {
            get
            {
                return base.ParentBiDiMode;
            }
            set
            {
                base.ParentBiDiMode = value;
            }
        }
        /// <summary>
        /// Whether Color follows the parent; forwarded unchanged.
        /// </summary>
        [global::System.ComponentModel.Browsable(true)]
        [global::System.ComponentModel.DefaultValue((short) -1)]
        public new bool ParentColor
        {
            get
            {
                return base.ParentColor;
            }
            set
            {
                base.ParentColor = value;
            }
        }
        /// <summary>
        /// Whether Ctl3D follows the parent; forwarded unchanged.
        /// </summary>
        [global::System.ComponentModel.DefaultValue((short) -1)]
        [global::System.ComponentModel.Browsable(true)]
        new public bool ParentCtl3D
        {
            get
            {
                return base.ParentCtl3D;
            }
            set
            {
                base.ParentCtl3D = value;
            }
        }
        /// <summary>
        /// Whether Font follows the parent; forwarded unchanged.
        /// </summary>
        [global::System.ComponentModel.DefaultValue((short) -1)]
        [global::System.ComponentModel.Browsable(true)]
        public new bool ParentFont
        {
            get
            {
                return base.ParentFont;
            }
            set
            {
                base.ParentFont = value;
            }
        }
        /// <summary>
        /// Whether ShowHint follows the parent; forwarded unchanged.
        /// </summary>
        [global::System.ComponentModel.DefaultValue((short) -1)]
        [global::System.ComponentModel.Browsable(true)]
        public new bool ParentShowHint
        {
            get
            {
                return base.ParentShowHint;
            }
            set
            {
                base.ParentShowHint = value;
            }
        }
        /// <summary>
        /// Context menu attached to the control; forwarded unchanged.
        /// </summary>
        [global::System.ComponentModel.Browsable(true)]
        public new global::Elrevia.Vcl.Menus.TPopupMenu PopupMenu
        {
            get
            {
                return base.PopupMenu;
            }
            set
            {
                base.PopupMenu = value;
            }
        }
        /// <summary>
        /// Hint visibility; exposed as a get_/set_ pair over the base property.
        /// </summary>
        new public bool get_ShowHint()
        {
            return base.ShowHint;
        }
        new public void set_ShowHint(bool Value)
        {
            base.ShowHint = Value;
        }
        /// <summary>
        /// Forwards the base decision on whether ShowHint should be stored.
        /// </summary>
        public new bool stored_ShowHint()
        {
            return base.stored_ShowHint();
        }
        /// <summary>
        /// The tri-state value behind Checked. Writing goes to SetState, which ignores an unchanged
        /// value and otherwise updates the window if one exists and fires Click unless clicks are
        /// disabled.
        /// </summary>
        [global::System.ComponentModel.Browsable(true)]
        [global::System.ComponentModel.DefaultValue((short)0)]
        public new TCheckBoxState State
        {
            get
            {
                return base.State;
            }
            set
            {
                base.State = value;
            }
        }
        /// <summary>
        /// Position in the parent's tab sequence; forwarded unchanged.
        /// </summary>
        [global::System.ComponentModel.Browsable(true)]
        [global::System.ComponentModel.DefaultValue((short) -1)]
        new public global::Elrevia.Vcl.Controls.TTabOrder TabOrder
        {
            get
            {
                return base.TabOrder;
            }
            set
            {
                base.TabOrder = value;
            }
        }
        /// <summary>
        /// Redeclared again over TCustomCheckBox's own TabStop, whose constructor sets it to true.
        /// </summary>
        [global::System.ComponentModel.Browsable(true)]
        [global::System.ComponentModel.DefaultValue((short) -1)]
        public new bool TabStop
        {
            get
            {
                return base.TabStop;
            }
            set
            {
                base.TabStop = value;
            }
        }
        /// <summary>
        /// Visibility; exposed as a get_/set_ pair over the base property.
        /// </summary>
        new public bool get_Visible()
        {
            return base.Visible;
        }
        new public void set_Visible(bool Value)
        {
            base.Visible = Value;
        }
        /// <summary>
        /// Forwards the base decision on whether Visible should be stored.
        /// </summary>
        public new bool stored_Visible()
        {
            return base.stored_Visible();
        }
        /// <summary>
        /// Whether the caption wraps; the setter parameter is marked In and forwarded.
        /// </summary>
        [global::System.ComponentModel.DefaultValue((short)0)]
        [global::System.ComponentModel.Browsable(true)]
        public new bool WordWrap
        {
            get
            {
                return base.WordWrap;
            }
            [param: In] set
            {
                base.WordWrap = value;
            }
        }
        /// <summary>
        /// Each accessor is Synchronized, so it locks this instance while adding or removing the
        /// handler on the base event. Handlers run from Click, which fires on every state change
        /// made through SetState.
        /// </summary>
        public event global::Elrevia.Vcl.Classes.TNotifyEvent OnClick
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.OnClick += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.OnClick -= value;
            }
        }
        /// <summary>
        /// Returns the handler the base currently holds, under the same instance lock as the event
        /// accessors.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        new public global::Elrevia.Vcl.Classes.TNotifyEvent get_OnClick()
        {
            return base.get_OnClick();
        }
        /// <summary>
        /// Replaces the base handler outright, unlike the event's add accessor, which combines
        /// handlers.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        new public void set_OnClick(global::Elrevia.Vcl.Classes.TNotifyEvent Value)
        {
            base.set_OnClick(Value);
        }
        /// <summary>
        /// Only OnClick exposes a stored_ method here; it forwards the base decision.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        new public bool stored_OnClick()
        {
            return base.stored_OnClick();
        }
        /// <summary>
        /// Fires when a context menu is requested over the control; add and remove forward under
        /// the instance lock.
        /// </summary>
        public event global::Elrevia.Vcl.Controls.TContextPopupEvent OnContextPopup
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.OnContextPopup += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.OnContextPopup -= value;
            }
        }
        /// <summary>
        /// Returns the current base handler for OnContextPopup.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        new public global::Elrevia.Vcl.Controls.TContextPopupEvent get_OnContextPopup()
        {
            return base.get_OnContextPopup();
        }
        /// <summary>
        /// Replaces the base handler for OnContextPopup.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        new public void set_OnContextPopup(global::Elrevia.Vcl.Controls.TContextPopupEvent Value)
        {
            base.set_OnContextPopup(Value);
        }
        /// <summary>
        /// Drop notification; forwarded to the base event under the instance lock.
        /// </summary>
        public event global::Elrevia.Vcl.Controls.TDragDropEvent OnDragDrop
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.OnDragDrop += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.OnDragDrop -= value;
            }
        }
        /// <summary>
        /// Returns the current base drop handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        new public global::Elrevia.Vcl.Controls.TDragDropEvent get_OnDragDrop()
        {
            return base.get_OnDragDrop();
        }
        /// <summary>
        /// Replaces the base drop handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        new public void set_OnDragDrop(global::Elrevia.Vcl.Controls.TDragDropEvent Value)
        {
            base.set_OnDragDrop(Value);
        }
        /// <summary>
        /// Drag-over notification; forwarded under the instance lock.
        /// </summary>
        public event global::Elrevia.Vcl.Controls.TDragOverEvent OnDragOver
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.OnDragOver += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.OnDragOver -= value;
            }
        }
        /// <summary>
        /// Returns the current base drag-over handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        new public global::Elrevia.Vcl.Controls.TDragOverEvent get_OnDragOver()
        {
            return base.get_OnDragOver();
        }
        /// <summary>
        /// Replaces the base drag-over handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        new public void set_OnDragOver(global::Elrevia.Vcl.Controls.TDragOverEvent Value)
        {
            base.set_OnDragOver(Value);
        }
        /// <summary>
        /// Uses TEndDragEvent, the same delegate type as OnEndDrag, so one handler method can serve
        /// both.
        /// </summary>
        public event global::Elrevia.Vcl.Controls.TEndDragEvent OnEndDock
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.OnEndDock += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.OnEndDock -= value;
            }
        }
        /// <summary>
        /// Returns the current base end-dock handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        new public global::Elrevia.Vcl.Controls.TEndDragEvent get_OnEndDock()
        {
            return base.get_OnEndDock();
        }
        /// <summary>
        /// Replaces the base end-dock handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        new public void set_OnEndDock(global::Elrevia.Vcl.Controls.TEndDragEvent Value)
        {
            base.set_OnEndDock(Value);
        }
        /// <summary>
        /// End-of-drag notification; forwarded under the instance lock.
        /// </summary>
        public event global::Elrevia.Vcl.Controls.TEndDragEvent OnEndDrag
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.OnEndDrag += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.OnEndDrag -= value;
            }
        }
        /// <summary>
        /// Returns the current base end-drag handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        new public global::Elrevia.Vcl.Controls.TEndDragEvent get_OnEndDrag()
        {
            return base.get_OnEndDrag();
        }
        /// <summary>
        /// Replaces the base end-drag handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        new public void set_OnEndDrag(global::Elrevia.Vcl.Controls.TEndDragEvent Value)
        {
            base.set_OnEndDrag(Value);
        }
        /// <summary>
        /// Focus-entry notification; forwarded under the instance lock.
        /// </summary>
        public event global::Elrevia.Vcl.Classes.TNotifyEvent OnEnter
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.OnEnter += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.OnEnter -= value;
            }
        }
        /// <summary>
        /// Returns the current base enter handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        new public global::Elrevia.Vcl.Classes.TNotifyEvent get_OnEnter()
        {
            return base.get_OnEnter();
        }
        /// <summary>
        /// Replaces the base enter handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        new public void set_OnEnter(global::Elrevia.Vcl.Classes.TNotifyEvent Value)
        {
            base.set_OnEnter(Value);
        }
        /// <summary>
        /// Focus-exit notification; forwarded under the instance lock.
        /// </summary>
        public event global::Elrevia.Vcl.Classes.TNotifyEvent OnExit
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.OnExit += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.OnExit -= value;
            }
        }
        /// <summary>
        /// Returns the current base exit handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        new public global::Elrevia.Vcl.Classes.TNotifyEvent get_OnExit()
        {
            return base.get_OnExit();
        }
        /// <summary>
        /// Replaces the base exit handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        new public void set_OnExit(global::Elrevia.Vcl.Classes.TNotifyEvent Value)
        {
            base.set_OnExit(Value);
        }
        /// <summary>
        /// Shares the TKeyEvent delegate type with OnKeyUp.
        /// </summary>
        public event global::Elrevia.Vcl.Controls.TKeyEvent OnKeyDown
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.OnKeyDown += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.OnKeyDown -= value;
            }
        }
        /// <summary>
        /// Returns the current base key-down handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        new public global::Elrevia.Vcl.Controls.TKeyEvent get_OnKeyDown()
        {
            return base.get_OnKeyDown();
        }
        /// <summary>
        /// Replaces the base key-down handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        new public void set_OnKeyDown(global::Elrevia.Vcl.Controls.TKeyEvent Value)
        {
            base.set_OnKeyDown(Value);
        }
        /// <summary>
        /// Character-key notification; forwarded under the instance lock.
        /// </summary>
        public event global::Elrevia.Vcl.Controls.TKeyPressEvent OnKeyPress
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.OnKeyPress += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.OnKeyPress -= value;
            }
        }
        /// <summary>
        /// Returns the current base key-press handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        new public global::Elrevia.Vcl.Controls.TKeyPressEvent get_OnKeyPress()
        {
            return base.get_OnKeyPress();
        }
        /// <summary>
        /// Replaces the base key-press handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        new public void set_OnKeyPress(global::Elrevia.Vcl.Controls.TKeyPressEvent Value)
        {
            base.set_OnKeyPress(Value);
        }
        /// <summary>
        /// Key-release notification; same delegate type as OnKeyDown.
        /// </summary>
        public event global::Elrevia.Vcl.Controls.TKeyEvent OnKeyUp
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.OnKeyUp += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.OnKeyUp -= value;
            }
        }
        /// <summary>
        /// Returns the current base key-up handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        new public global::Elrevia.Vcl.Controls.TKeyEvent get_OnKeyUp()
        {
            return base.get_OnKeyUp();
        }
        /// <summary>
        /// Replaces the base key-up handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        new public void set_OnKeyUp(global::Elrevia.Vcl.Controls.TKeyEvent Value)
        {
            base.set_OnKeyUp(Value);
        }
        /// <summary>
        /// Shares the TMouseEvent delegate type with OnMouseUp.
        /// </summary>
        public event global::Elrevia.Vcl.Controls.TMouseEvent OnMouseDown
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.OnMouseDown += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.OnMouseDown -= value;
            }
        }
        /// <summary>
        /// Returns the current base mouse-down handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        new public global::Elrevia.Vcl.Controls.TMouseEvent get_OnMouseDown()
        {
            return base.get_OnMouseDown();
        }
        /// <summary>
        /// Replaces the base mouse-down handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        new public void set_OnMouseDown(global::Elrevia.Vcl.Controls.TMouseEvent Value)
        {
            base.set_OnMouseDown(Value);
        }
        /// <summary>
        /// Mouse-move notification; forwarded under the instance lock.
        /// </summary>
        public event global::Elrevia.Vcl.Controls.TMouseMoveEvent OnMouseMove
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.OnMouseMove += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.OnMouseMove -= value;
            }
        }
        /// <summary>
        /// Returns the current base mouse-move handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        new public global::Elrevia.Vcl.Controls.TMouseMoveEvent get_OnMouseMove()
        {
            return base.get_OnMouseMove();
        }
        /// <summary>
        /// Replaces the base mouse-move handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        new public void set_OnMouseMove(global::Elrevia.Vcl.Controls.TMouseMoveEvent Value)
        {
            base.set_OnMouseMove(Value);
        }
        /// <summary>
        /// Mouse-release notification; same delegate type as OnMouseDown.
        /// </summary>
        public event global::Elrevia.Vcl.Controls.TMouseEvent OnMouseUp
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.OnMouseUp += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.OnMouseUp -= value;
            }
        }
        /// <summary>
        /// Returns the current base mouse-up handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        new public global::Elrevia.Vcl.Controls.TMouseEvent get_OnMouseUp()
        {
            return base.get_OnMouseUp();
        }
        /// <summary>
        /// Replaces the base mouse-up handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        new public void set_OnMouseUp(global::Elrevia.Vcl.Controls.TMouseEvent Value)
        {
            base.set_OnMouseUp(Value);
        }
        /// <summary>
        /// Start-of-dock notification; forwarded under the instance lock.
        /// </summary>
        public event global::Elrevia.Vcl.Controls.TStartDockEvent OnStartDock
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.OnStartDock += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.OnStartDock -= value;
            }
        }
        /// <summary>
        /// Returns the current base start-dock handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        new public global::Elrevia.Vcl.Controls.TStartDockEvent get_OnStartDock()
        {
            return base.get_OnStartDock();
        }
        /// <summary>
        /// Replaces the base start-dock handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        new public void set_OnStartDock(global::Elrevia.Vcl.Controls.TStartDockEvent Value)
        {
            base.set_OnStartDock(Value);
        }
        /// <summary>
        /// Start-of-drag notification; forwarded under the instance lock.
        /// </summary>
        public event global::Elrevia.Vcl.Controls.TStartDragEvent OnStartDrag
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.OnStartDrag += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.OnStartDrag -= value;
            }
        }
        /// <summary>
        /// Returns the current base start-drag handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        new public global::Elrevia.Vcl.Controls.TStartDragEvent get_OnStartDrag()
        {
            return base.get_OnStartDrag();
        }
        /// <summary>
        /// Replaces the base start-drag handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        new public void set_OnStartDrag(global::Elrevia.Vcl.Controls.TStartDragEvent Value)
        {
            base.set_OnStartDrag(Value);
        }
    }
}
