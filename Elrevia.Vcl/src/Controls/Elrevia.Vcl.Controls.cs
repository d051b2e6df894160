/*
 * Declares the control layer's types: interfaces for controls, dock managers and windowed
 * controls; alignment, anchor, bevel, drag and dock enumerations; state and style flag sets;
 * subrange enums that carry only Min/Max bounds; and mouse, key, drag and dock event signatures.
 * Handler output flows back through ref parameters such as Accept, Handled, CanDock and Allow.
 * Window and device-context handles travel as UInt32 values tagged with attributes. The internal
 * auto-layout structs only bundle fields.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.ComponentModel;
using System.Configuration.Assemblies;
using Elrevia.Delphi;                  // Pascal compatibility library by Elrevia

namespace Elrevia.Vcl.Controls {
internal enum SizeMode : byte{
	sNone,
	sReg,
	sStretch,
	sOther
}
public interface IControl  {
									                    /// <summary>
									                    /// Browsable(false) hides DragMode and MouseCapture
									                    /// from property grids that honour
									                    /// System.ComponentModel metadata. Code can still
									                    /// read and set them.
									                    /// </summary>
									                    [Browsable(false)]
									                    TDragMode DragMode { get; set; }
                                        /// <summary>
                                        /// The event is named by a string and the handler is given
                                        /// as a MulticastDelegate, so the compiler does not check
                                        /// that the delegate's signature matches the named event.
                                        /// </summary>
                                        void HookDelegate(string EventName, MulticastDelegate Handler);
                                        void UnhookDelegate(string EventName, MulticastDelegate Handler);
                                        void WndProc(ref Elrevia.Vcl.Messages.TMessage Msg);
                                        void RestoreWndProc();
                                        Elrevia.Vcl.Graphics.TFont GetFont();
                                        [Browsable(false)]
                                        bool MouseCapture { get; set; }
                                    }

public interface IDockManager  {
									                    void BeginUpdate();
                                        void EndUpdate();
                                        /// <summary>
                                        /// Because the bounds are an out parameter, every
                                        /// implementation must assign CtlBounds before returning.
                                        /// </summary>
                                        void GetControlBounds(TControl Control, out Elrevia.Vcl.Types.TRect CtlBounds);
                                        void InsertControl(TControl Control, TAlign InsertAt, TControl DropCtl);
                                        void LoadFromStream(Elrevia.Vcl.Classes.TStream Stream);
                                        void PaintSite([Elrevia.Vcl.Windows.HDC] UInt32 DC);
                                        /// <summary>
                                        /// DockRect comes in by ref, so the rectangle the caller
                                        /// passes may be changed by the implementation and read
                                        /// back afterwards.
                                        /// </summary>
                                        void PositionDockRect(TControl Client, TControl DropCtl, TAlign DropAlign, ref Elrevia.Vcl.Types.TRect DockRect);
                                        void RemoveControl(TControl Control);
                                        void ResetBounds(bool Force);
                                        void SaveToStream(Elrevia.Vcl.Classes.TStream Stream);
                                        void SetReplacingControl(TControl Control);
                                    }

public interface IWinControl  {
									                    void SelectNext(TWinControl CurControl, bool GoForward, bool CheckTabStop);
                                        void CreateParams(ref TCreateParams Params);
                                        void FocusChanged(TWinControl NewFocusControl);
                                    }
public enum TAlign : byte{
	alNone,
	alTop,
	alBottom,
	alLeft,
	alRight,
	alClient,
	alCustom
}

public delegate bool TAlignInsertBeforeEvent(TWinControl Sender, TControl C1, TControl C2);

/// <summary>
/// All four coordinates and AlignRect are ref, so a handler can move or resize the control and also
/// adjust the remaining alignment rectangle. AlignInfo is passed by value, so changes to it are not
/// seen by the caller.
/// </summary>
public delegate void TAlignPositionEvent(TWinControl Sender, TControl Control, ref Int32 NewLeft, ref Int32 NewTop, ref Int32 NewWidth, ref Int32 NewHeight, ref Elrevia.Vcl.Types.TRect AlignRect, TAlignInfo AlignInfo);

public enum TAnchorKind : byte{
	akLeft,
	akTop,
	akRight,
	akBottom
}
[Serializable,
 Flags]
public enum TAnchors : byte{
	/// <summary>
	/// These bits mirror the ordinals of TAnchorKind: ordinal n becomes 1 &lt;&lt; n. Anchoring
	/// left and top gives 1 | 2 = 3, and all four sides give 15.
	/// </summary>
	akLeft	= 1 << 0,
	akTop	= 1 << 1,
	akRight	= 1 << 2,
	akBottom	= 1 << 3
}
internal enum TAnimationStyle : byte{
	atSlideNeg,
	atSlidePos,
	atBlend
}

public enum TBevelCut : byte{
	bvNone,
	bvLowered,
	bvRaised,
	bvSpace
}

public enum TBevelEdge : byte{
	beLeft,
	beTop,
	beRight,
	beBottom
}
[Serializable,
 Flags]
public enum TBevelEdges : byte{
	/// <summary>
	/// The same scheme as TBevelEdge ordinals: beBottom is ordinal 3 there and 1 &lt;&lt; 3 = 8
	/// here.
	/// </summary>
	beLeft	= 1 << 0,
	beTop	= 1 << 1,
	beRight	= 1 << 2,
	beBottom	= 1 << 3
}

public enum TBevelKind : byte{
	bkNone,
	bkTile,
	bkSoft,
	bkFlat
}
[Elrevia.Delphi.System.TSubrange]
public enum TBevelWidth : UInt32 {
	MinValue = 1,
	MaxValue = 2147483647
}
[Elrevia.Delphi.System.TSubrange]
public enum TBorderWidth : UInt32 {
	MinValue = 0,
	MaxValue = 2147483647
}

/// <summary>
/// Resize is ref, so a handler can veto the resize. NewWidth and NewHeight are also ref, so it can
/// substitute other dimensions.
/// </summary>
public delegate void TCanResizeEvent(object Sender, ref Int32 NewWidth, ref Int32 NewHeight, ref Boolean Resize);

public delegate void TConstrainedResizeEvent(object Sender, ref Int32 MinWidth, ref Int32 MinHeight, ref Int32 MaxWidth, ref Int32 MaxHeight);
[Elrevia.Delphi.System.TSubrange]
public enum TConstraintSize : UInt32 {
	MinValue = 0,
	MaxValue = 2147483647
}

public delegate void TContextPopupEvent(object Sender, Elrevia.Vcl.Types.TPoint MousePos, ref Boolean Handled);
[Serializable,
 Flags]
public enum TControlState : ushort{
	/// <summary>
	/// Eleven flags use bits 0 to 10, so csDocking = 1024 already needs the ushort backing.
	/// </summary>
	csLButtonDown	= 1 << 0,
	csClicked	= 1 << 1,
	csPalette	= 1 << 2,
	csReadingState	= 1 << 3,
	csAlignmentNeeded	= 1 << 4,
	csFocusing	= 1 << 5,
	csCreating	= 1 << 6,
	csPaintCopy	= 1 << 7,
	csCustomPaint	= 1 << 8,
	csDestroyingHandle	= 1 << 9,
	csDocking	= 1 << 10
}
[Serializable,
 Flags]
public enum TControlStyle : uint{
	/// <summary>
	/// This set is uint-backed because csMenuEvents, csNeedsBorderPaint and csParentBackground sit
	/// at bits 16 to 18, beyond a ushort. csParentBackground is 1 &lt;&lt; 18 = 262144.
	/// </summary>
	csAcceptsControls	= 1 << 0,
	csCaptureMouse	= 1 << 1,
	csDesignInteractive	= 1 << 2,
	csClickEvents	= 1 << 3,
	csFramed	= 1 << 4,
	csSetCaption	= 1 << 5,
	csOpaque	= 1 << 6,
	csDoubleClicks	= 1 << 7,
	csFixedWidth	= 1 << 8,
	csFixedHeight	= 1 << 9,
	csNoDesignVisible	= 1 << 10,
	csReplicatable	= 1 << 11,
	csNoStdEvents	= 1 << 12,
	csDisplayDragImage	= 1 << 13,
	csReflector	= 1 << 14,
	csActionClient	= 1 << 15,
	csMenuEvents	= 1 << 16,
	csNeedsBorderPaint	= 1 << 17,
	csParentBackground	= 1 << 18
}

public delegate void TDockDropEvent(object Sender, TDragDockObject Source, Int32 X, Int32 Y);

public enum TDockOrientation : byte{
	doNoOrient,
	doHorizontal,
	doVertical
}

public delegate void TDockOverEvent(object Sender, TDragDockObject Source, Int32 X, Int32 Y, TDragState State, ref Boolean Accept);

public delegate void TDragDropEvent(object Sender, object Source, Int32 X, Int32 Y);

public enum TDragKind : byte{
	dkDrag,
	dkDock
}

public enum TDragMessage : byte{
	dmDragEnter,
	dmDragLeave,
	dmDragMove,
	dmDragDrop,
	dmDragCancel,
	dmFindTarget
}

public enum TDragMode : byte{
	dmManual,
	dmAutomatic
}
internal enum TDragOperation : byte{
									dopNone, dopDrag, dopDock
									}

public delegate void TDragOverEvent(object Sender, object Source, Int32 X, Int32 Y, TDragState State, ref Boolean Accept);

public enum TDragState : byte{
	dsDragEnter,
	dsDragLeave,
	dsDragMove
}

public delegate void TEndDragEvent(object Sender, object Target, Int32 X, Int32 Y);

public delegate void TFinalizeHWNDNotify([Elrevia.Vcl.Windows.HWND] UInt32 Handle);

public delegate void TForEachZoneProc(TDockZone Zone);

public delegate void TGetSiteInfoEvent(object Sender, TControl DockClient, ref Elrevia.Vcl.Types.TRect InfluenceRect, Elrevia.Vcl.Types.TPoint MousePos, ref Boolean CanDock);

public enum TImeMode : byte{
	imDisable,
	imClose,
	imOpen,
	imDontCare,
	imSAlpha,
	imAlpha,
	imHira,
	imSKata,
	imKata,
	imChinese,
	imSHanguel,
	imHanguel
}

/// <summary>
/// Key is ref, so a handler can replace the key code that the caller continues with.
/// </summary>
public delegate void TKeyEvent(object Sender, ref UInt16 Key, Elrevia.Vcl.Classes.TShiftState Shift);

public delegate void TKeyPressEvent(object Sender, ref char Key);

public enum TMouseButton : byte{
	mbLeft,
	mbRight,
	mbMiddle
}

public delegate void TMouseEvent(object Sender, TMouseButton Button, Elrevia.Vcl.Classes.TShiftState Shift, Int32 X, Int32 Y);

public delegate void TMouseMoveEvent(object Sender, Elrevia.Vcl.Classes.TShiftState Shift, Int32 X, Int32 Y);

public delegate void TMouseWheelEvent(object Sender, Elrevia.Vcl.Classes.TShiftState Shift, Int32 WheelDelta, Elrevia.Vcl.Types.TPoint MousePos, ref Boolean Handled);

public delegate void TMouseWheelUpDownEvent(object Sender, Elrevia.Vcl.Classes.TShiftState Shift, Elrevia.Vcl.Types.TPoint MousePos, ref Boolean Handled);
[Serializable,
 Flags]
public enum TScalingFlags : byte{
	/// <summary>
	/// Six flags occupy bits 0 to 5; setting all of them gives 63.
	/// </summary>
	sfLeft	= 1 << 0,
	sfTop	= 1 << 1,
	sfWidth	= 1 << 2,
	sfHeight	= 1 << 3,
	sfFont	= 1 << 4,
	sfDesignSize	= 1 << 5
}

public delegate void TStartDockEvent(object Sender, ref TDragDockObject DragObject);

public delegate void TStartDragEvent(object Sender, ref TDragObject DragObject);
[Elrevia.Delphi.System.TSubrange]
public enum TTabOrder : Int16 {
	MinValue = -1,
	MaxValue = 32767
}

public delegate void TUnDockEvent(object Sender, TControl Client, TWinControl NewTarget, ref Boolean Allow);
/// <summary>
/// Like every struct below, this uses LayoutKind.Auto, so the field order is left to the runtime
/// and it cannot be marshaled. The fields are public, so code holding a copy works on that copy,
/// not on a shared instance.
/// </summary>
[StructLayout(LayoutKind.Auto)]
internal struct MouseHitInfo
{
	public Elrevia.Vcl.Types.TPoint P; public Elrevia.Vcl.Types.TPoint Pos; public bool AllowDisabled; public TControl LControl;
}

[StructLayout(LayoutKind.Auto)]
internal struct BoundsHolder
{
	public Elrevia.Vcl.Types.TRect Rect;
}

[StructLayout(LayoutKind.Auto)]
internal struct DockHitInfo
{
	public Elrevia.Vcl.Types.TPoint MousePos; public TControl Client; public bool CanDock; public TWinControl Site;
}

[StructLayout(LayoutKind.Auto)]
internal struct SiteHolder
{
	public TWinControl ASite;
}

[StructLayout(LayoutKind.Auto)]
internal struct DropState
{
	public bool Drop;
}

[StructLayout(LayoutKind.Auto)]
internal struct AlignmentState
{
	public Elrevia.Vcl.Classes.TList AlignList; public TControl AControl;
}

[StructLayout(LayoutKind.Auto)]
internal struct ChildFilerHolder
{
	public Elrevia.Vcl.Classes.TFiler Filer;
}

[StructLayout(LayoutKind.Auto)]
internal struct ParentFilerHolder
{
	public Elrevia.Vcl.Classes.TFiler Filer;
}

[StructLayout(LayoutKind.Auto)]
internal struct DockSourceHolder
{
	public TDragDockObject DockSource;
}

[StructLayout(LayoutKind.Auto)]
internal struct ZoneProcHolder
{
	public TForEachZoneProc Proc;
}

[StructLayout(LayoutKind.Auto)]
internal struct ControlZonePair
{
	public TControl Control; public TDockZone CtlZone;
}

[StructLayout(LayoutKind.Auto)]
internal struct DockZoneResult
{
	public Elrevia.Vcl.Types.TPoint MousePos; public TDockZone ResultZone;
}

[StructLayout(LayoutKind.Auto)]
internal struct ZoneLimitResult
{
	public TDockZone AZone; public Int32 LimitResult;
}

[StructLayout(LayoutKind.Auto)]
internal struct StreamHolder
{
	public Elrevia.Vcl.Classes.TStream Stream;
}

[StructLayout(LayoutKind.Auto)]
internal struct CanvasHolder
{
	public Elrevia.Vcl.Graphics.TCanvas Canvas;
}

[StructLayout(LayoutKind.Auto)]
internal struct StreamBuffer
{
	public Elrevia.Vcl.Classes.TStream Stream;
}
} // Elrevia.Vcl.Controls
