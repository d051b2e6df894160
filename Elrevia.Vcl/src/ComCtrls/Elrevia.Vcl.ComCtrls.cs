/*
 * Declares the toolbar vocabulary: custom-draw stages, targets and state flags, toolbar draw
 * flags, button styles, event signatures that return results through ref parameters, and two
 * internal auto-layout structs that group fields. The draw-state set needs a ushort because its
 * last flag lies beyond the eighth bit.
 */
using System;
using System.Runtime.InteropServices;
using System.Configuration.Assemblies;
using Elrevia.Delphi;                  // Pascal compatibility library by Elrevia

namespace Elrevia.Vcl.ComCtrls {
public enum TAddMode : byte{
	taAddFirst,
	taAdd,
	taInsert
}

public enum TCustomDrawStage : byte{
	cdPrePaint,
	cdPostPaint,
	cdPreErase,
	cdPostErase
}
[Serializable,
 Flags]
public enum TCustomDrawState : ushort{
	/// <summary>
	/// cdsIndeterminate is 1 &lt;&lt; 8 = 256, which does not fit in a byte. That is why this set
	/// is ushort-backed while TTBCustomDrawFlags fits in a byte.
	/// </summary>
	cdsSelected	= 1 << 0,
	cdsGrayed	= 1 << 1,
	cdsDisabled	= 1 << 2,
	cdsChecked	= 1 << 3,
	cdsFocused	= 1 << 4,
	cdsDefault	= 1 << 5,
	cdsHot		= 1 << 6,
	cdsMarked	= 1 << 7,
	cdsIndeterminate	= 1 << 8
}

public enum TCustomDrawTarget : byte{
	dtControl,
	dtItem,
	dtSubItem
}

/// <summary>
/// Flags and DefaultDraw are ref, so a handler can change both the drawing flags and whether
/// default drawing happens. The caller reads the values left by the last handler that assigned
/// them.
/// </summary>
public delegate void TTBAdvancedCustomDrawBtnEvent(TToolBar Sender, TToolButton Button, TCustomDrawState State, TCustomDrawStage Stage, ref TTBCustomDrawFlags Flags, ref Boolean DefaultDraw);

public delegate void TTBAdvancedCustomDrawEvent(TToolBar Sender, Elrevia.Vcl.Types.TRect ARect, TCustomDrawStage Stage, ref Boolean DefaultDraw);

public delegate void TTBButtonEvent(TToolBar Sender, TToolButton Button);

public delegate void TTBCustomDrawBtnEvent(TToolBar Sender, TToolButton Button, TCustomDrawState State, ref Boolean DefaultDraw);

public delegate void TTBCustomDrawEvent(TToolBar Sender, Elrevia.Vcl.Types.TRect ARect, ref Boolean DefaultDraw);
[Serializable,
 Flags]
public enum TTBCustomDrawFlags : byte{
	tbNoEdges	= 1 << 0,
	tbHiliteHotTrack	= 1 << 1,
	tbNoOffset	= 1 << 2,
	tbNoMark	= 1 << 3,
	tbNoEtchedEffect	= 1 << 4
}

public delegate void TTBCustomizeQueryEvent(TToolBar Sender, int Index, ref Boolean Allow);

public delegate void TTBNewButtonEvent(TToolBar Sender, int Index, ref TToolButton Button);

public enum TToolButtonStyle : byte{
	tbsButton,
	tbsCheck,
	tbsDropDown,
	tbsSeparator,
	tbsDivider
}
[StructLayout(LayoutKind.Auto)]
internal struct WrapStateBits
{
	public Elrevia.Vcl.Classes.TBits WrapStates;
}

[StructLayout(LayoutKind.Auto)]
internal struct CaptureControlState
{
	public Elrevia.Vcl.Controls.TControl CapControl; public Elrevia.Vcl.Controls.TControl Control;
}
} // Elrevia.Vcl.ComCtrls
