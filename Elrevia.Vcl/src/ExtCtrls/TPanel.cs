/*
 * Publishes a panel control in which every property, storage check and event forwards in one line
 * to TCustomPanel. The panel class holds no fields of its own and only chooses which inherited
 * members the designer sees and which default values it compares against. Properties come in two
 * shapes: C# properties with Browsable and DefaultValue attributes, and SpecialName get_/set_
 * method pairs, each with a stored_ method that returns the base class's stored_ result. Events
 * have synchronized get_/set_ methods plus event declarations whose add and remove forward under
 * the same lock. A nested factory builds TPanel instances from an owner, and its static
 * constructor chains into TPanel's and then Unit's class constructor.
 */
namespace Elrevia.Vcl.ExtCtrls
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using Elrevia.Vcl;
    using Elrevia.Vcl.Classes;
    using Elrevia.Vcl.Controls;
    using Elrevia.Vcl.Design;
    using Elrevia.Vcl.Forms;
    using Elrevia.Vcl.Graphics;
    using Elrevia.Vcl.Menus;

    /// <summary>
    /// None of the members below use override; each redeclares an inherited member under a public
    /// name with its own designer attributes and forwards to base. A call made through a
    /// TCustomPanel-typed reference therefore reaches the base member directly and does not pass
    /// through these wrappers. The result is the same because every wrapper forwards unchanged, but
    /// attributes placed here are only seen when the designer reflects on TPanel.
    /// </summary>
    public class TPanel : TCustomPanel
    {
        /// <summary>
        /// RunClassConstructor runs Unit's static constructor if it has not run yet and does
        /// nothing otherwise. Because this code sits in TPanel's own class constructor, Unit's
        /// static setup is complete before the first TPanel is created or any TPanel static member
        /// is used.
        /// </summary>
        static TPanel()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        /// <summary>
        /// The owner goes straight to TCustomPanel, and no panel-specific setup happens here, so
        /// every starting property value comes from the base constructor.
        /// </summary>
        public TPanel(Component AOwner) : base(AOwner)
        {
        }

        /// <summary>
        /// Browsable(false) keeps the dock manager out of the property grid. It can still be read
        /// and assigned from code, and both directions go straight to the base property.
        /// </summary>
        [Browsable(false)]
        public IDockManager DockManager
        {
            get
            {
                return base.DockManager;
            }

            set
            {
                base.DockManager = value;
            }
        }

        /// <summary>
        /// DefaultValue only tells the designer which value counts as unchanged. Nothing in this
        /// class ties these attribute arguments to what TCustomPanel actually starts with, so a
        /// changed base default needs a matching change to the attribute here, or the property will
        /// show as modified on every new panel.
        /// </summary>
        [DefaultValue((short) 0), Browsable(true)]
        public TAlign Align
        {
            get
            {
                return base.Align;
            }

            set
            {
                base.Align = value;
            }
        }

        [DefaultValue((short) 2), Browsable(true)]
        public TAlignment Alignment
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
        /// Unlike the attributed properties, Anchors and the other get_/set_ pairs (BiDiMode,
        /// Caption, Color, Ctl3D, Enabled, Font, ParentBackground, ShowHint, Visible) carry no
        /// DefaultValue. Instead, each is followed by a stored_ method that returns the base
        /// class's result.
        /// </summary>
        [SpecialName]
        public TAnchors get_Anchors()
        {
            return base.Anchors;
        }

        [SpecialName]
        public void set_Anchors(TAnchors Value)
        {
            base.Anchors = Value;
        }

        /// <summary>
        /// Returns TCustomPanel's stored_Anchors result unchanged, so the rule for this value is
        /// kept entirely in the base class and can only be changed there.
        /// </summary>
        public bool stored_Anchors()
        {
            return base.stored_Anchors();
        }

        /// <summary>
        /// Forwarded like the others, so any resizing that AutoSize causes is carried out by the
        /// base class when the value changes, not by this wrapper.
        /// </summary>
        [Browsable(true), DefaultValue((short) 0)]
        public bool AutoSize
        {
            get
            {
                return base.AutoSize;
            }

            set
            {
                base.AutoSize = value;
            }
        }

        [DefaultValue((short) 0), Browsable(true)]
        public TBevelCut BevelInner
        {
            get
            {
                return base.BevelInner;
            }

            set
            {
                base.BevelInner = value;
            }
        }

        [DefaultValue((short) 2), Browsable(true)]
        public TBevelCut BevelOuter
        {
            get
            {
                return base.BevelOuter;
            }

            set
            {
                base.BevelOuter = value;
            }
        }

        [Browsable(true), DefaultValue(1)]
        public TBevelWidth BevelWidth
        {
            get
            {
                return base.BevelWidth;
            }

            set
            {
                base.BevelWidth = value;
            }
        }

        /// <summary>
        /// BiDiMode and ParentBiDiMode are forwarded separately; this class does not update one
        /// when the other is set, so any link between them is maintained by the base class.
        /// </summary>
        [SpecialName]
        public TBiDiMode get_BiDiMode()
        {
            return base.BiDiMode;
        }

        [SpecialName]
        public void set_BiDiMode(TBiDiMode Value)
        {
            base.BiDiMode = Value;
        }

        public bool stored_BiDiMode()
        {
            return base.stored_BiDiMode();
        }

        [DefaultValue(0), Browsable(true)]
        public TBorderWidth BorderWidth
        {
            get
            {
                return base.BorderWidth;
            }

            set
            {
                base.BorderWidth = value;
            }
        }

        [Browsable(true), DefaultValue((short) 0)]
        public TBorderStyle BorderStyle
        {
            get
            {
                return base.BorderStyle;
            }

            set
            {
                base.BorderStyle = value;
            }
        }

        /// <summary>
        /// The TCaption attribute marks both the returned string and the setter's parameter. The
        /// getter returns base.Caption as it is, so a null or empty caption passes through without
        /// substitution.
        /// </summary>
        [SpecialName]
        [return: TCaption]
        public string get_Caption()
        {
            return base.Caption;
        }

        [SpecialName]
        public void set_Caption([In] [TCaption] string Value)
        {
            base.Caption = Value;
        }

        /// <summary>
        /// Like the other stored_ methods, this returns the base answer and adds no rule about
        /// empty or default captions.
        /// </summary>
        public bool stored_Caption()
        {
            return base.stored_Caption();
        }

        [SpecialName]
        public TColor get_Color()
        {
            return base.Color;
        }

        [SpecialName]
        public void set_Color(TColor Value)
        {
            base.Color = Value;
        }

        public bool stored_Color()
        {
            return base.stored_Color();
        }

        /// <summary>
        /// Only Browsable is set, because this property has no simple value that a DefaultValue
        /// attribute could state.
        /// </summary>
        [Browsable(true)]
        public TSizeConstraints Constraints
        {
            get
            {
                return base.Constraints;
            }

            // The In marker only affects interop marshaling. In this managed setter the
            // TSizeConstraints reference is simply handed to the base property, which decides what
            // is kept.
            [param: In]
            set
            {
                base.Constraints = value;
            }
        }

        [SpecialName]
        public bool get_Ctl3D()
        {
            return base.Ctl3D;
        }

        [SpecialName]
        public void set_Ctl3D(bool Value)
        {
            base.Ctl3D = Value;
        }

        public bool stored_Ctl3D()
        {
            return base.stored_Ctl3D();
        }

        /// <summary>
        /// UseDockManager and DockSite are forwarded independently. This class enforces no
        /// combination of the two and creates no dock manager itself; DockManager above is only
        /// passed through.
        /// </summary>
        [Browsable(true), DefaultValue((short) -1)]
        public bool UseDockManager
        {
            get
            {
                return base.UseDockManager;
            }

            set
            {
                base.UseDockManager = value;
            }
        }

        [Browsable(true), DefaultValue((short) 0)]
        public bool DockSite
        {
            get
            {
                return base.DockSite;
            }

            set
            {
                base.DockSite = value;
            }
        }

        [Browsable(true), DefaultValue((short) -12)]
        public TCursor DragCursor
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

        [Browsable(true), DefaultValue((short) 0)]
        public TDragKind DragKind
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

        [DefaultValue((short) 0), Browsable(true)]
        public TDragMode DragMode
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

        [SpecialName]
        public bool get_Enabled()
        {
            return base.Enabled;
        }

        [SpecialName]
        public void set_Enabled(bool Value)
        {
            base.Enabled = Value;
        }

        public bool stored_Enabled()
        {
            return base.stored_Enabled();
        }

        /// <summary>
        /// FullRepaint is stored and acted on only by TCustomPanel; no painting code exists in this
        /// class.
        /// </summary>
        [Browsable(true), DefaultValue((short) -1)]
        public bool FullRepaint
        {
            get
            {
                return base.FullRepaint;
            }

            set
            {
                base.FullRepaint = value;
            }
        }

        [SpecialName]
        public TFont get_Font()
        {
            return base.Font;
        }

        [SpecialName]
        public void set_Font(TFont Value)
        {
            base.Font = Value;
        }

        public bool stored_Font()
        {
            return base.stored_Font();
        }

        [Browsable(true), DefaultValue((short) 0)]
        public bool Locked
        {
            get
            {
                return base.Locked;
            }

            set
            {
                base.Locked = value;
            }
        }

        [Browsable(true), DefaultValue((short) -1)]
        public bool ParentBiDiMode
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

        [SpecialName]
        public bool get_ParentBackground()
        {
            return base.ParentBackground;
        }

        [SpecialName]
        public void set_ParentBackground(bool Value)
        {
            base.ParentBackground = Value;
        }

        public bool stored_ParentBackground()
        {
            return base.stored_ParentBackground();
        }

        /// <summary>
        /// ParentColor, ParentCtl3D, ParentFont and ParentShowHint each forward separately from
        /// their value properties (get_Color, get_Ctl3D, get_Font, get_ShowHint). Any rule that
        /// setting one flips the other lives in the base class.
        /// </summary>
        [DefaultValue((short) 0), Browsable(true)]
        public bool ParentColor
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

        [Browsable(true), DefaultValue((short) -1)]
        public bool ParentCtl3D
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

        [Browsable(true), DefaultValue((short) -1)]
        public bool ParentFont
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

        [Browsable(true), DefaultValue((short) -1)]
        public bool ParentShowHint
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
        /// PopupMenu has Browsable but no DefaultValue. It holds a reference to a separate
        /// TPopupMenu component, and assigning null passes null straight to the base property.
        /// </summary>
        [Browsable(true)]
        public TPopupMenu PopupMenu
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

        [SpecialName]
        public bool get_ShowHint()
        {
            return base.ShowHint;
        }

        [SpecialName]
        public void set_ShowHint(bool Value)
        {
            base.ShowHint = Value;
        }

        public bool stored_ShowHint()
        {
            return base.stored_ShowHint();
        }

        /// <summary>
        /// TabOrder and TabStop are independent forwards. Setting TabStop here neither reads nor
        /// changes TabOrder.
        /// </summary>
        [Browsable(true), DefaultValue((short) -1)]
        public TTabOrder TabOrder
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

        [Browsable(true), DefaultValue((short) 0)]
        public bool TabStop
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

        [Browsable(true), DefaultValue((short) 2)]
        public TVerticalAlignment VerticalAlignment
        {
            get
            {
                return base.VerticalAlignment;
            }

            // As with Constraints, the In marker on this parameter has no effect on the plain
            // managed assignment to the base property.
            [param: In]
            set
            {
                base.VerticalAlignment = value;
            }
        }

        [SpecialName]
        public bool get_Visible()
        {
            return base.Visible;
        }

        [SpecialName]
        public void set_Visible(bool Value)
        {
            base.Visible = Value;
        }

        /// <summary>
        /// The last of the stored_ companions. Each one is a single call to the base method of the
        /// same name, so adding a new forwarded property in this style needs all three methods.
        /// </summary>
        public bool stored_Visible()
        {
            return base.stored_Visible();
        }

        /// <summary>
        /// Synchronized makes the runtime lock this panel instance for the whole call. Reads and
        /// writes through these accessor methods, and the event add/remove below, therefore cannot
        /// interleave on one panel. The lock is taken only by these TPanel members, not by code
        /// that reaches the base handler directly.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public TAlignInsertBeforeEvent get_OnAlignInsertBefore()
        {
            return base.get_OnAlignInsertBefore();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnAlignInsertBefore(TAlignInsertBeforeEvent Value)
        {
            base.set_OnAlignInsertBefore(Value);
        }

        /// <summary>
        /// The add and remove accessors take the same instance lock as the get_/set_ methods above,
        /// so subscription changes made through TPanel are serialized with handler reads and
        /// assignments made through TPanel.
        /// </summary>
        public event TAlignInsertBeforeEvent OnAlignInsertBefore
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.OnAlignInsertBefore += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.OnAlignInsertBefore -= value;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TAlignPositionEvent get_OnAlignPosition()
        {
            return base.get_OnAlignPosition();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnAlignPosition(TAlignPositionEvent Value)
        {
            base.set_OnAlignPosition(Value);
        }

        public event TAlignPositionEvent OnAlignPosition
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.OnAlignPosition += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.OnAlignPosition -= value;
            }
        }

        /// <summary>
        /// The Controls qualifier resolves the delegate through the Elrevia.Vcl.Controls namespace.
        /// This keeps the name unambiguous if another imported namespace also declares a
        /// TCanResizeEvent.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public Controls.TCanResizeEvent get_OnCanResize()
        {
            return base.get_OnCanResize();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnCanResize(Controls.TCanResizeEvent Value)
        {
            base.set_OnCanResize(Value);
        }

        public event Controls.TCanResizeEvent OnCanResize
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.OnCanResize += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.OnCanResize -= value;
            }
        }

        /// <summary>
        /// OnClick, OnDblClick, OnEnter, OnExit and OnResize all use TNotifyEvent, so a single
        /// handler method with that signature can be attached to any of them.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public TNotifyEvent get_OnClick()
        {
            return base.get_OnClick();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnClick(TNotifyEvent Value)
        {
            base.set_OnClick(Value);
        }

        /// <summary>
        /// OnClick is the only event here with a stored_ method, and it is synchronized like the
        /// event accessors. It returns the base class's answer unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public bool stored_OnClick()
        {
            return base.stored_OnClick();
        }

        public event TNotifyEvent OnClick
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

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TConstrainedResizeEvent get_OnConstrainedResize()
        {
            return base.get_OnConstrainedResize();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnConstrainedResize(TConstrainedResizeEvent Value)
        {
            base.set_OnConstrainedResize(Value);
        }

        public event TConstrainedResizeEvent OnConstrainedResize
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.OnConstrainedResize += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.OnConstrainedResize -= value;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TContextPopupEvent get_OnContextPopup()
        {
            return base.get_OnContextPopup();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnContextPopup(TContextPopupEvent Value)
        {
            base.set_OnContextPopup(Value);
        }

        public event TContextPopupEvent OnContextPopup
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
        /// OnDockDrop and OnDockOver are wired regardless of DockSite. This class does not tie them
        /// to it, so whether they ever fire is decided by the base class.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public TDockDropEvent get_OnDockDrop()
        {
            return base.get_OnDockDrop();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnDockDrop(TDockDropEvent Value)
        {
            base.set_OnDockDrop(Value);
        }

        public event TDockDropEvent OnDockDrop
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.OnDockDrop += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.OnDockDrop -= value;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TDockOverEvent get_OnDockOver()
        {
            return base.get_OnDockOver();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnDockOver(TDockOverEvent Value)
        {
            base.set_OnDockOver(Value);
        }

        public event TDockOverEvent OnDockOver
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.OnDockOver += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.OnDockOver -= value;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TNotifyEvent get_OnDblClick()
        {
            return base.get_OnDblClick();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnDblClick(TNotifyEvent Value)
        {
            base.set_OnDblClick(Value);
        }

        public event TNotifyEvent OnDblClick
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.OnDblClick += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.OnDblClick -= value;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TDragDropEvent get_OnDragDrop()
        {
            return base.get_OnDragDrop();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnDragDrop(TDragDropEvent Value)
        {
            base.set_OnDragDrop(Value);
        }

        public event TDragDropEvent OnDragDrop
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

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TDragOverEvent get_OnDragOver()
        {
            return base.get_OnDragOver();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnDragOver(TDragOverEvent Value)
        {
            base.set_OnDragOver(Value);
        }

        public event TDragOverEvent OnDragOver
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
        /// OnEndDock uses the same TEndDragEvent delegate as OnEndDrag, so one handler can serve
        /// both the end of a dock and the end of a drag.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public TEndDragEvent get_OnEndDock()
        {
            return base.get_OnEndDock();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnEndDock(TEndDragEvent Value)
        {
            base.set_OnEndDock(Value);
        }

        public event TEndDragEvent OnEndDock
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

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TEndDragEvent get_OnEndDrag()
        {
            return base.get_OnEndDrag();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnEndDrag(TEndDragEvent Value)
        {
            base.set_OnEndDrag(Value);
        }

        public event TEndDragEvent OnEndDrag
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

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TNotifyEvent get_OnEnter()
        {
            return base.get_OnEnter();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnEnter(TNotifyEvent Value)
        {
            base.set_OnEnter(Value);
        }

        public event TNotifyEvent OnEnter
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

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TNotifyEvent get_OnExit()
        {
            return base.get_OnExit();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnExit(TNotifyEvent Value)
        {
            base.set_OnExit(Value);
        }

        public event TNotifyEvent OnExit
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

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TGetSiteInfoEvent get_OnGetSiteInfo()
        {
            return base.get_OnGetSiteInfo();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnGetSiteInfo(TGetSiteInfoEvent Value)
        {
            base.set_OnGetSiteInfo(Value);
        }

        public event TGetSiteInfoEvent OnGetSiteInfo
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.OnGetSiteInfo += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.OnGetSiteInfo -= value;
            }
        }

        /// <summary>
        /// OnMouseDown and OnMouseUp share TMouseEvent, while OnMouseMove below has its own
        /// TMouseMoveEvent type, so a down/up handler cannot be reused for moves.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public TMouseEvent get_OnMouseDown()
        {
            return base.get_OnMouseDown();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnMouseDown(TMouseEvent Value)
        {
            base.set_OnMouseDown(Value);
        }

        public event TMouseEvent OnMouseDown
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

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TMouseMoveEvent get_OnMouseMove()
        {
            return base.get_OnMouseMove();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnMouseMove(TMouseMoveEvent Value)
        {
            base.set_OnMouseMove(Value);
        }

        public event TMouseMoveEvent OnMouseMove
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

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TMouseEvent get_OnMouseUp()
        {
            return base.get_OnMouseUp();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnMouseUp(TMouseEvent Value)
        {
            base.set_OnMouseUp(Value);
        }

        public event TMouseEvent OnMouseUp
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

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TNotifyEvent get_OnResize()
        {
            return base.get_OnResize();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnResize(TNotifyEvent Value)
        {
            base.set_OnResize(Value);
        }

        public event TNotifyEvent OnResize
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.OnResize += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.OnResize -= value;
            }
        }

        /// <summary>
        /// The start events, unlike the two end events, have distinct delegate types:
        /// TStartDockEvent here and TStartDragEvent below.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public TStartDockEvent get_OnStartDock()
        {
            return base.get_OnStartDock();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnStartDock(TStartDockEvent Value)
        {
            base.set_OnStartDock(Value);
        }

        public event TStartDockEvent OnStartDock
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

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TStartDragEvent get_OnStartDrag()
        {
            return base.get_OnStartDrag();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnStartDrag(TStartDragEvent Value)
        {
            base.set_OnStartDrag(Value);
        }

        public event TStartDragEvent OnStartDrag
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
        /// As with every event here, the handler is held by TCustomPanel. TPanel forwards it
        /// without inspecting or raising it, so when the event fires and with which arguments is
        /// decided in the base class.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public TUnDockEvent get_OnUnDock()
        {
            return base.get_OnUnDock();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnUnDock(TUnDockEvent Value)
        {
            base.set_OnUnDock(Value);
        }

        public event TUnDockEvent OnUnDock
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.OnUnDock += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.OnUnDock -= value;
            }
        }

        /// <summary>
        /// ComVisible(false) hides the factory from COM clients. CLSCompliant(false) marks it as
        /// not CLS-compliant, so other .NET languages are not guaranteed to be able to use it.
        /// </summary>
        [ComVisible(false), CLSCompliant(false)]
        public class PanelClassFactory : TCustomPanel.PanelFactoryBase
        {
            /// <summary>
            /// Assigned by the static constructor, which runs before any access to this field
            /// completes. Reading it therefore yields a factory unless other code has since
            /// assigned the public field.
            /// </summary>
            public static TPanel.PanelClassFactory Instance;

            /// <summary>
            /// Records TPanel's type handle and the base factory's bbd value as this factory's
            /// parent. Reading typeof(TPanel).TypeHandle does not by itself run TPanel's class
            /// constructor.
            /// </summary>
            public PanelClassFactory()
            {
                this.FInstanceTypeHandle = typeof(TPanel).TypeHandle;
                this.FClassParent = TCustomPanel.PanelFactoryBase.bbd;
            }

            /// <summary>
            /// Order matters here. Instance is created first, which runs the constructor above, and
            /// only then is TPanel's class constructor forced, which in turn runs Unit's. Unit's
            /// static setup may therefore not have happened while the factory constructor executes,
            /// unless something earlier triggered it.
            /// </summary>
            static PanelClassFactory()
            {
                TPanel.PanelClassFactory.Instance = new TPanel.PanelClassFactory();
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TPanel).TypeHandle);
            }

            /// <summary>
            /// Returns a new TPanel on every call, with AOwner passed through unchecked. The
            /// declared return type is object, so callers cast to TPanel or TCustomPanel to use the
            /// result.
            /// </summary>
            public override object CreatePanel(Component AOwner)
            {
                return new TPanel(AOwner);
            }
        }
    }
}
