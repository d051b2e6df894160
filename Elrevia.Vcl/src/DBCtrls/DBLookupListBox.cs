/*
 * A data-aware list box that shows a window of records from the lookup data set behind ListLink.
 * It highlights the row whose key field equals the current key value, and it moves that data set's
 * cursor in response to mouse, keyboard and scroll-bar input. SetBounds sizes the link's record
 * buffer to the whole rows that fit the height. ListLinkDataChanged copies the buffer's active
 * record and record count into fields, which Paint, the scroll bar and the selection code all
 * read. Selection funnels through SelectCurrent, and a Windows timer with id 1 keeps a mouse drag
 * scrolling while the pointer is above or below the client area.
 */
namespace Elrevia.Vcl.DBCtrls {
using System;

using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;
using Elrevia.Vcl;
/// <summary>
/// Most published properties and events below only forward to the base lookup control; the
/// behaviour specific to this class lives in the fields and overrides that come first.
/// </summary>
public class TDBLookupListBox: TDBLookupControl {

/// <summary>
/// Buffer row that the data set cursor is on, copied from ListLink.ActiveRecord in
/// ListLinkDataChanged; Paint and GetKeyIndex switch the active record and then restore it from
/// this value.
/// </summary>
internal int FRecordIndex;
/// <summary>
/// Number of buffered records actually loaded, which can be less than FRowCount when the data set
/// is short.
/// </summary>
internal int FRecordCount;
/// <summary>
/// Number of whole text rows that fit the client height, set only in SetBounds.
/// </summary>
internal int FRowCount;
internal Elrevia.Vcl.Forms.TBorderStyle FBorderStyle;
internal bool FPopup;
/// <summary>
/// False only when there is no key value and the data set is at its beginning; Paint then draws the
/// focus rectangle on the first row.
/// </summary>
internal bool FKeySelected;
/// <summary>
/// True while a left-button drag is selecting rows with the mouse captured.
/// </summary>
internal bool FTracking;
internal bool FTimerActive;
/// <summary>
/// Set around SelectCurrent so that KeyValueChanged does not relocate the cursor while a row chosen
/// in this control is being applied.
/// </summary>
internal bool FLockPosition;
/// <summary>
/// Last raw mouse Y during tracking; it may lie outside the client area, which is what TimerScroll
/// uses to scroll.
/// </summary>
internal int FMousePos;
internal string FSelectedItem;
/// <summary>
/// Returns the buffer row whose key field equals FKeyValue, or -1 when the key is null or on no
/// loaded row. It reads each row by switching ListLink.ActiveRecord and switching back. For
/// example, with 7 loaded rows and the key on row 3, it returns 3.
/// </summary>
internal int GetKeyIndex()
{
    int Result;
object RowKey;
Result = -1;
if (! Elrevia.Vcl.Variants.Unit.VarIsNull(FKeyValue)) {
for (int I = 0; I <= FRecordCount - 1; I++)
{
ListLink.ActiveRecord = I;
RowKey = FKeyField.Value;
// Restored before the comparison, so the break below leaves the active record where it was.
ListLink.ActiveRecord = FRecordIndex;
if (Unit.VarEquals(RowKey, FKeyValue)) {
Result = I;
break;
}
}
}
return Result;
}
/// <summary>
/// Takes the key of the record under the cursor as the new selection. The finally clears the lock
/// even if SelectKeyValue throws.
/// </summary>
internal void SelectCurrent()
{
try {
FLockPosition = true;
SelectKeyValue(FKeyField.Value);
} finally {FLockPosition = false;}
}
/// <summary>
/// Maps a pixel Y to a buffer row and moves the cursor there relative to the current row. For
/// example, with a text height of 16, Y = 50 gives row 3, and with FRecordIndex 1 that is
/// MoveBy(2). Y is clamped first, so a drag above or below the box selects the first or last
/// visible row.
/// </summary>
internal void SelectItemAt(int X, int Y)
{
int Count;
if (Y < 0) Y = 0;
if (Y >= ClientHeight) Y = ClientHeight - 1;
Count = Y / GetTextHeight() - FRecordIndex;
ListLink.DataSet.MoveBy(Count);
SelectCurrent();
}
/// <summary>
/// After the window is recreated with the new border, RowCount is reassigned so the height is
/// recomputed with the new border size.
/// </summary>
internal void SetBorderStyle(Elrevia.Vcl.Forms.TBorderStyle Value)
{
if (FBorderStyle != Value) {
FBorderStyle = Value;
RecreateWnd();
RowCount = RowCount;
}
}
/// <summary>
/// Clamps the request to 1..100 rows and sets only Height; FRowCount is derived again from that
/// height in SetBounds. For example, 7 rows at text height 16 with a border of 4 give Height 116.
/// </summary>
internal void SetRowCount(int Value)
{
if (Value < 1) Value = 1; else if (Value > 100) Value = 100;
Height = Value * GetTextHeight() + GetBorderSize();
}
/// <summary>
/// Kills the auto-scroll timer only if one was set, and records that none is running.
/// </summary>
internal void StopTimer()
{
if (FTimerActive) {
Elrevia.Vcl.Windows.Unit.KillTimer(Handle, 1);
FTimerActive = false;
}
}
/// <summary>
/// Ends a mouse drag by stopping auto-scroll and releasing capture; it does nothing when no drag is
/// active.
/// </summary>
internal void StopTracking()
{
if (FTracking) {
StopTimer();
FTracking = false;
MouseCapture = false;
}
}
/// <summary>
/// One auto-scroll step during a drag. It scrolls toward the side the pointer is outside of, and
/// re-arms the timer sooner the farther out the pointer is.
/// </summary>
internal void TimerScroll()
{
int Distance;
int Scroll, Amount;
Scroll = 0;
Amount = 0;
if (FMousePos < 0) {
Scroll = -1;
// For example, with the pointer 4 pixels above the box, Amount is 4 and the interval is 200 - 60 =
// 140 ms.
Amount = -FMousePos;
}
if (FMousePos >= ClientHeight) {
Scroll = 1;
Amount = FMousePos - ClientHeight + 1;
}
// The pointer is back inside the client area, so auto-scrolling ends while tracking continues.
if (Scroll == 0) StopTimer();
else {
// MoveBy returns the distance actually moved, so at either end of the data set nothing is selected
// again.
if (ListLink.DataSet.MoveBy(Scroll) != 0) SelectCurrent();
Distance = 200 - Amount * 15;
// Far enough out, the formula goes negative; for example, 20 pixels gives 200 - 300, so the
// interval is clamped to 0.
if (Distance < 0) Distance = 0;
// SetTimer with the same window and id replaces a running timer, so repeated calls only change the
// interval.
Elrevia.Vcl.Windows.Unit.SetTimer(Handle, 1, (uint)Distance, null);
FTimerActive = true;
}
}
/// <summary>
/// Shows a coarse scroll bar with a 0..4 range instead of a proportional one. The range exists only
/// when the buffer is full (FRecordCount equals FRowCount). Within it the thumb sits at 0 at the
/// beginning of the data set, 4 at its end and 2 anywhere else. WMVScroll reads thumb positions on
/// the same 0..4 scale.
/// </summary>
internal unsafe void UpdateScrollBar()
{
uint MaxRange;
uint Position;
Elrevia.Vcl.Windows.tagSCROLLINFO ScrollInfo;
ScrollInfo = default(Elrevia.Vcl.Windows.tagSCROLLINFO);
Position = 0;
MaxRange = 0;
if (FRecordCount == FRowCount) {
MaxRange = 4;
if (! (ListLink.DataSet.Bof)) {
if (! (ListLink.DataSet.Eof)) Position = 2;
else Position = 4;
}
}
// cbSize and fMask must be set before GetScrollInfo, so the current range and position can be
// read.
ScrollInfo.cbSize = (uint)sizeof(Elrevia.Vcl.Windows.tagSCROLLINFO);
ScrollInfo.fMask = Elrevia.Vcl.Windows.Const.SIF_RANGE | Elrevia.Vcl.Windows.Const.SIF_POS;
// The bar is written only when it cannot be read or differs, which avoids a redraw on every data
// change.
if ((int)Elrevia.Vcl.Windows.Unit.GetScrollInfo(Handle, Elrevia.Vcl.Windows.Const.SB_VERT, ref ScrollInfo) == 0 || ScrollInfo.nPos != Position || ScrollInfo.nMax != MaxRange) {
ScrollInfo.nMin = 0;
ScrollInfo.nMax = (int)MaxRange;
ScrollInfo.nPos = (int)Position;
Elrevia.Vcl.Windows.Unit.SetScrollInfo(Handle, Elrevia.Vcl.Windows.Const.SB_VERT, ref ScrollInfo, (LongBool)true);
}
}
/// <summary>
/// With a single border, toggling 3D switches between a client edge and WS_BORDER in CreateParams,
/// so the window is rebuilt and the height snapped again to whole rows.
/// </summary>
public virtual void CMCtl3DChanged(ref Elrevia.Vcl.Messages.TMessage Message)
{
if (Elrevia.Vcl.Controls.Unit.NewStyleControls && FBorderStyle == Elrevia.Vcl.Forms.TBorderStyle.bsSingle) {
RecreateWnd();
RowCount = RowCount;
}
base.CMCtl3DChanged(ref Message);
}
public virtual void CMFontChanged(ref Elrevia.Vcl.Messages.TMessage Message)
{
// Reassigning Height reruns SetBounds with the new text height, so the row count and the height
// follow the font.
base.CMFontChanged(ref Message);
Height = Height;
}
public virtual void WMCancelMode(ref Elrevia.Vcl.Messages.TWMNoParams Message)
{
// Ends a drag when the window is told to cancel modes, so the mouse capture and the timer do not
// outlive it.
StopTracking();
base.WMCancelMode(ref Message);
}
public virtual void WMTimer(ref Elrevia.Vcl.Messages.TWMTimer Message)
{
// Each tick of timer 1 takes one scroll step; TimerScroll re-arms the timer or stops it.
TimerScroll();
}
/// <summary>
/// Maps standard SB_ scroll codes onto cursor moves relative to the visible window. For example,
/// with 7 loaded rows and the cursor on row 2, line up is MoveBy(-3), one record above the top row,
/// and line down is MoveBy(5), one past the bottom row. Page up is MoveBy(-8) and page down is
/// MoveBy(10), six records beyond the top or bottom row.
/// </summary>
public virtual void WMVScroll(ref Elrevia.Vcl.Messages.TWMScroll Message)
{
// Any scroll action ends the incremental search typed so far.
SearchText = "";
if (ListLink.DataSet != null) {
switch (Message.ScrollCode)
{
case 0:
ListLink.DataSet.MoveBy(-FRecordIndex - 1);
break;

case 1:
ListLink.DataSet.MoveBy(FRecordCount - FRecordIndex);
break;

case 2:
ListLink.DataSet.MoveBy(-FRecordIndex - FRecordCount + 1);
break;

case 3:
ListLink.DataSet.MoveBy(FRecordCount - FRecordIndex + FRecordCount - 2);
break;

// A thumb drop is read on the 0..4 scale set in UpdateScrollBar. The ends jump to the first or
// last record, 1 and 3 page, and 2, the middle, does not move.
case 4:
switch (Message.Pos)
{
case 0:
ListLink.DataSet.First();
break;

case 1:
ListLink.DataSet.MoveBy(-FRecordIndex - FRecordCount + 1);
break;

case 3:
ListLink.DataSet.MoveBy(FRecordCount - FRecordIndex + FRecordCount - 2);
break;

case 4:
ListLink.DataSet.Last();
break;

default:
break;
}
break;

case 7:
ListLink.DataSet.Last();
break;

case 6:
ListLink.DataSet.First();
break;

default:
break;
}
}
}
/// <summary>
/// A single border becomes a sunken client edge when new-style controls and Ctl3D are on, and a
/// plain WS_BORDER otherwise.
/// </summary>
protected internal override void CreateParams(ref Elrevia.Vcl.Controls.TCreateParams Params)
{
base.CreateParams(ref Params);
if (FBorderStyle == Elrevia.Vcl.Forms.TBorderStyle.bsSingle) {
if (Elrevia.Vcl.Controls.Unit.NewStyleControls && Ctl3D) Params.ExStyle = Params.ExStyle | Elrevia.Vcl.Windows.Const.WS_EX_CLIENTEDGE;
else Params.Style = Params.Style | Elrevia.Vcl.Windows.Const.WS_BORDER;
}
}
protected internal override void CreateWnd()
{
base.CreateWnd();
// A new window handle has no scroll information yet, so the bar is set from the current data.
UpdateScrollBar();
}
/// <summary>
/// Arrow keys step one record, Page Up and Page Down step one row less than a page, and Home and
/// End jump to the ends. All of these are ignored when CanModify is false.
/// </summary>
protected internal override void KeyDown(ref ushort Key, Elrevia.Vcl.Classes.TShiftState Shift)
{
int Value;
base.KeyDown(ref Key, Shift);
if (CanModify()) {
Value = 0;
switch (Key)
{
case 37:
case 38:
Value = -1;
break;

case 39:
case 40:
Value = 1;
break;

case 33:
// For example, with 7 rows a page moves 6 records, which keeps one row from the previous view
// visible.
Value = 1 - FRowCount;
break;

case 34:
Value = FRowCount - 1;
break;

case 36:
// Sentinel values for Home and End; they are tested before any relative move and are never passed
// to MoveBy.
Value = -2147483647;
break;

case 35:
Value = 2147483647;
break;
}
if (Value != 0) {
SearchText = "";
if (Value == -2147483647)
ListLink.DataSet.First();
else if (Value == 2147483647)
ListLink.DataSet.Last();
else {
// Relative moves start from the selected key's row rather than the cursor row, in case the two
// differ.
int index = GetKeyIndex();
if (index >= 0)
ListLink.DataSet.MoveBy(index - FRecordIndex);
else {
// The selected key is not among the loaded rows, so the cursor is moved to it and the step is set
// to 0; this key press only brings the selection into view.
KeyValueChanged();
Value = 0;
}
ListLink.DataSet.MoveBy(Value);
}
SelectCurrent();
}
}
}
protected internal override void KeyPress(ref char Key)
{
base.KeyPress(ref Key);
// Typed characters go to the base class's incremental search.
ProcessSearchKey(Key);
}
/// <summary>
/// Moves the cursor to the row with the current key, unless SelectCurrent holds the lock. If
/// LocateKey fails, the cursor goes to the first record. SelectedItem is then cached from the list
/// field's display text at wherever the cursor ends up.
/// </summary>
protected internal override void KeyValueChanged()
{
if (ListActive && !FLockPosition && ! (LocateKey())) ListLink.DataSet.First();
if (FListField != null) FSelectedItem = FListField.DisplayText;
else FSelectedItem = "";
}
/// <summary>
/// Refreshes the buffer snapshot that Paint, the key search and the scroll bar read; an inactive
/// list resets it to empty.
/// </summary>
protected internal override void ListLinkDataChanged()
{
if (ListActive) {
FRecordIndex = ListLink.ActiveRecord;
FRecordCount = ListLink.RecordCount;
this.FKeySelected = !(Elrevia.Vcl.Variants.Unit.VarIsNull(FKeyValue) && ListLink.DataSet.Bof);
}
else {
FRecordIndex = 0;
FRecordCount = 0;
FKeySelected = false;
}
// Scroll info and invalidation need a window handle, so before the handle exists only the fields
// are updated.
if (HandleAllocated()) {
UpdateScrollBar();
Invalidate();
}
}
/// <summary>
/// A left click clears the search and, unless the box is a popup, takes focus first. If focus is
/// refused it returns before base.MouseDown runs. A double click fires DblClick only when it lands
/// on the cursor row. A single click starts a captured drag and selects the row under the pointer.
/// </summary>
protected internal override void MouseDown(Elrevia.Vcl.Controls.TMouseButton Button, Elrevia.Vcl.Classes.TShiftState Shift, int X, int Y)
{
if (Button == Elrevia.Vcl.Controls.TMouseButton.mbLeft) {
SearchText = "";
if (! FPopup) {
SetFocus();
if (! HasFocus) return;
}
if (CanModify()) {
if ((Shift & Elrevia.Vcl.Classes.TShiftState.ssDouble) != 0) {
if (FRecordIndex == Y / GetTextHeight()) DblClick();
}
else {
MouseCapture = true;
FTracking = true;
SelectItemAt(X, Y);
}
}
}
base.MouseDown(Button, Shift, X, Y);
}
protected internal override void MouseMove(Elrevia.Vcl.Classes.TShiftState Shift, int X, int Y)
{
// The row under the clamped pointer is selected, then the raw Y is stored so TimerScroll can start
// or stop auto-scrolling when the pointer is outside the box.
if (FTracking) {
SelectItemAt(X, Y);
FMousePos = Y;
TimerScroll();
}
base.MouseMove(Shift, X, Y);
}
protected internal override void MouseUp(Elrevia.Vcl.Controls.TMouseButton Button, Elrevia.Vcl.Classes.TShiftState Shift, int X, int Y)
{
// Tracking stops first so the timer and capture are released, then the release point is selected
// as the final choice.
if (FTracking) {
StopTracking();
SelectItemAt(X, Y);
}
base.MouseUp(Button, Shift, X, Y);
}
/// <summary>
/// Draws FRowCount rows by making each buffered row active in turn and reading its fields. The row
/// whose key equals FKeyValue gets highlight colours. Rows past FRecordCount are filled with the
/// background colour. The active record is put back at the end.
/// </summary>
protected internal override void Paint()
{
int PadDist;
int ColX;
int ColWidth;
Elrevia.Vcl.Db.TField Field;
Elrevia.Vcl.Types.TRect R;
string S;
int J;
Elrevia.Vcl.Classes.TAlignment Temp;
int CC;


        Canvas.Font = Font;
 R = default(Elrevia.Vcl.Types.TRect);
 PadDist = Canvas.TextWidth("0");
 int TextDist = Canvas.TextHeight("0");
 int ColCount = ListFields.Count - 1;

 // Column separators use the button-face colour, or the shadow colour when the background already
 // is button-face, so they stay visible.
 if (Elrevia.Vcl.Graphics.Unit.ColorToRGB(Color) != Elrevia.Vcl.Graphics.Unit.ColorToRGB(Elrevia.Vcl.Graphics.Unit.clBtnFace)) Canvas.Pen.Color = Elrevia.Vcl.Graphics.Unit.clBtnFace;
        else Canvas.Pen.Color = Elrevia.Vcl.Graphics.Unit.clBtnShadow;
 CC = 0;
 for (; CC <= FRowCount - 1; CC++)
        {
            if (Enabled) Canvas.Font.Color = Font.Color;
            else Canvas.Font.Color = Elrevia.Vcl.Graphics.Unit.clGrayText;
            Canvas.Brush.Color = Color;
   // True only for row 0 when FKeySelected is false; a key match on a loaded row also sets it
   // below.
   bool selected = ! (FKeySelected || CC != 0);

            R.Top = CC * TextDist;
            R.Bottom = R.Top + TextDist;
            if (CC < FRecordCount) {
                ListLink.ActiveRecord = CC;
    if (!(Elrevia.Vcl.Variants.Unit.VarIsNull(FKeyValue)) && Unit.VarEquals(FKeyField.Value, FKeyValue)) {
                    Canvas.Font.Color = Elrevia.Vcl.Graphics.Unit.clHighlightText;
                    Canvas.Brush.Color = Elrevia.Vcl.Graphics.Unit.clHighlight;
                    selected = true;
                }
                R.Right = 0;
                J = 0;
                for (; J <= ColCount; J++)
                {
                    Field = ListFields[J] as Elrevia.Vcl.Db.TField;
                    // Every column but the last is DisplayWidth characters of the width of "0"
                    // plus 4 pixels. For example, DisplayWidth 10 with "0" 7 pixels wide gives 74.
                    // The last column takes whatever width remains.
                    if (J < ColCount)
                        ColWidth = Field.DisplayWidth * PadDist + 4;
                    else
                        ColWidth = ClientWidth - R.Right;

                    ColX = 2;
                    S = Field.DisplayText;
                    Temp = Field.Alignment;
                    if (UseRightToLeftAlignment()) Elrevia.Vcl.Controls.Unit.ChangeBiDiModeAlignment(ref Temp);
                    switch (Temp)
                    {
                        case Elrevia.Vcl.Classes.TAlignment.taRightJustify:
                            // Right alignment leaves 3 pixels before the column edge; centering
                            // splits the spare width evenly. In right-to-left mode the alignment
                            // is flipped first.
                            ColX = ColWidth - Canvas.TextWidth(S) - 3;
                            break;

                        case Elrevia.Vcl.Classes.TAlignment.taCenter:
                            ColX = (ColWidth - Canvas.TextWidth(S)) / 2;
                            break;
                    }
                    R.Left = R.Right;
                    R.Right = R.Right + ColWidth;
     if ( Elrevia.Vcl.SysUtils.Unit.SysLocale.MiddleEast )
      (Canvas as Elrevia.Vcl.Controls.TControlCanvas).UpdateTextFlags();
                    Canvas.TextRect(R, R.Left + ColX, R.Top, S);
                    // A one-pixel separator line follows each column except the last. Drawing
                    // stops early once the columns reach the client width.
                    if (J < ColCount) {
                        Canvas.MoveTo(R.Right, R.Top);
                        Canvas.LineTo(R.Right, R.Bottom);
                        R.Right = R.Right + 1;
                        if (R.Right >= ClientWidth) break;
                    }
                }

            }
            R.Left = 0;
            R.Right = ClientWidth;
    // Only rows without a record are cleared here; TextRect has already painted the background of
    // loaded rows.
    if (CC >= FRecordCount) Canvas.FillRect(R);

    if (selected) if (HasFocus || FPopup) Canvas.DrawFocusRect(R);
        }
 // ListLink.ActiveRecord is reset only when rows were loaded.
 if (FRecordCount != 0) ListLink.ActiveRecord = FRecordIndex;
    }
/// <summary>
/// The finally refreshes the key, selection and snapshot even if the base update throws.
/// </summary>
protected internal override void UpdateListFields()
{
try {
base.UpdateListFields();
} finally {
if (ListActive) KeyValueChanged();
else ListLinkDataChanged();
}
}
public TDBLookupListBox(System.ComponentModel.Component AOwner): base(AOwner) {
ControlStyle = ControlStyle | Elrevia.Vcl.Controls.TControlStyle.csDoubleClicks;
Width = 121;
// Assigned to the field directly, so SetBorderStyle's recreate and resize steps are skipped here.
FBorderStyle = Elrevia.Vcl.Forms.TBorderStyle.bsSingle;
// Sets the height for 7 rows; the row count itself follows through SetBounds.
RowCount = 7;
}
/// <summary>
/// The base control gets the action first, and the data link is asked only when the base does not
/// handle it.
/// </summary>
public override bool ExecuteAction(Elrevia.Vcl.Classes.TBasicAction Action)
{
bool Result;
Result = base.ExecuteAction(Action) || (FDataLink != null) && FDataLink.ExecuteAction(Action);
return Result;
}
/// <summary>
/// Same order as ExecuteAction: the base first, then the data link if there is one.
/// </summary>
public override bool UpdateAction(Elrevia.Vcl.Classes.TBasicAction Action)
{
bool Result;
Result = base.UpdateAction(Action) || (FDataLink != null) && FDataLink.UpdateAction(Action);
return Result;
}
public override bool UseRightToLeftAlignment()
{
bool Result;
// Decided by the data field rather than by the control's own BiDi settings.
Result = Unit.DBUseRightToLeftAlignment(this, Field);
return Result;
}
[System.ComponentModel.Browsable(false)]
public object KeyValue
{
[return: Elrevia.Vcl.Variants.Variant]
get { return base.KeyValue;
}
[param: System.Runtime.InteropServices.In]
[param: Elrevia.Vcl.Variants.Variant]
set { base.KeyValue = value;
}
}
[System.ComponentModel.Browsable(false)]
public string SelectedItem
{
// The text cached by KeyValueChanged; it does not read the data set again.
get { return FSelectedItem;
}
}
/// <summary>
/// Snaps every height to whole text rows plus the border, with at least one row. For example, a
/// height of 120 with a border of 4 and text height 16 gives 7 rows and a final height of 116. A
/// change in row count resizes the link's buffer and refreshes the snapshot before the base applies
/// the bounds.
/// </summary>
public override void SetBounds(int ALeft, int ATop, int AWidth, int AHeight)
{
int BorderSize;
int TextDist;
int H;
BorderSize = GetBorderSize();
TextDist = GetTextHeight();
H = (AHeight - BorderSize) / TextDist;
if (H < 1) H = 1;
FRowCount = H;
if (ListLink.BufferCount != H) {
ListLink.BufferCount = H;
ListLinkDataChanged();
}
base.SetBounds(ALeft, ATop, AWidth, H * TextDist + BorderSize);
}
[System.ComponentModel.DefaultValue(Elrevia.Vcl.Controls.TAlign.alNone)]
[System.ComponentModel.Browsable(true)]
public Elrevia.Vcl.Controls.TAlign Align
{
get { return base.Align;
}
set { base.Align = value;
}
}
public Elrevia.Vcl.Controls.TAnchors Anchors
{
get { return base.Anchors;
}
set { base.Anchors = value;
}
}
public bool stored_Anchors()
{
return base.stored_Anchors();
}
[System.ComponentModel.Browsable(true)]
[System.ComponentModel.DefaultValue((short)15)]

public Elrevia.Vcl.Controls.TBevelEdges BevelEdges
{
get { return base.BevelEdges;
}
[param: System.Runtime.InteropServices.In]
set { base.BevelEdges = value;
}
}
[System.ComponentModel.DefaultValue(Elrevia.Vcl.Controls.TBevelCut.bvRaised)]
[System.ComponentModel.Browsable(true)]
public Elrevia.Vcl.Controls.TBevelCut BevelInner
{
get { return base.BevelInner;
}
[param: System.Runtime.InteropServices.In]
set { base.BevelInner = value;
}
}
[System.ComponentModel.DefaultValue(Elrevia.Vcl.Controls.TBevelCut.bvLowered)]
[System.ComponentModel.Browsable(true)]
public Elrevia.Vcl.Controls.TBevelCut BevelOuter
{
get { return base.BevelOuter;
}
[param: System.Runtime.InteropServices.In]
set { base.BevelOuter = value;
}
}
[System.ComponentModel.DefaultValue(Elrevia.Vcl.Controls.TBevelKind.bkNone)]
[System.ComponentModel.Browsable(true)]
public Elrevia.Vcl.Controls.TBevelKind BevelKind
{
get { return base.BevelKind;
}
[param: System.Runtime.InteropServices.In]
set { base.BevelKind = value;
}
}
[System.ComponentModel.DefaultValue(1)]
[System.ComponentModel.Browsable(true)]
public Elrevia.Vcl.Controls.TBevelWidth BevelWidth
{
get { return base.BevelWidth;
}
[param: System.Runtime.InteropServices.In]
set { base.BevelWidth = value;
}
}
public Elrevia.Vcl.Classes.TBiDiMode BiDiMode
{
get { return base.BiDiMode;
}
set { base.BiDiMode = value;
}
}
public bool stored_BiDiMode()
{
return base.stored_BiDiMode();
}
[System.ComponentModel.DefaultValue(Elrevia.Vcl.Forms.TBorderStyle.bsSingle)]
[System.ComponentModel.Browsable(true)]
public Elrevia.Vcl.Forms.TBorderStyle BorderStyle
{
get { return FBorderStyle;
}
// Goes through SetBorderStyle so the window and the height follow the new style.
set { SetBorderStyle(value);
}
}
public Elrevia.Vcl.Graphics.TColor Color
{
get { return base.Color;
}
set { base.Color = value;
}
}
public bool stored_Color()
{
return base.stored_Color();
}
[System.ComponentModel.Browsable(true)]
public Elrevia.Vcl.Controls.TSizeConstraints Constraints
{
get { return base.Constraints;
}
[param: System.Runtime.InteropServices.In]
set { base.Constraints = value;
}
}
public bool Ctl3D
{
get { return base.Ctl3D;
}
set { base.Ctl3D = value;
}
}
public bool stored_Ctl3D()
{
return base.stored_Ctl3D();
}
[System.ComponentModel.Browsable(true)]
public string DataField
{
get { return base.DataField;
}
[param: System.Runtime.InteropServices.In]
set { base.DataField = value;
}
}
[System.ComponentModel.Browsable(true)]
public Elrevia.Vcl.Db.TDataSource DataSource
{
get { return base.DataSource;
}
set { base.DataSource = value;
}
}
[System.ComponentModel.DefaultValue(Elrevia.Vcl.Controls.TCursor.crDrag)]
[System.ComponentModel.Browsable(true)]
public Elrevia.Vcl.Controls.TCursor DragCursor
{
get { return base.DragCursor;
}
set { base.DragCursor = value;
}
}
[System.ComponentModel.DefaultValue(Elrevia.Vcl.Controls.TDragKind.dkDrag)]
[System.ComponentModel.Browsable(true)]
public Elrevia.Vcl.Controls.TDragKind DragKind
{
get { return base.DragKind;
}
set { base.DragKind = value;
}
}
[System.ComponentModel.DefaultValue(Elrevia.Vcl.Controls.TDragMode.dmManual)]
[System.ComponentModel.Browsable(true)]
public Elrevia.Vcl.Controls.TDragMode DragMode
{
get { return base.DragMode;
}
set { base.DragMode = value;
}
}
public bool Enabled
{
get { return base.Enabled;
}
set { base.Enabled = value;
}
}
public bool stored_Enabled()
{
return base.stored_Enabled();
}
public Elrevia.Vcl.Graphics.TFont Font
{
get { return base.Font;
}
set { base.Font = value;
}
}
public bool stored_Font()
{
return base.stored_Font();
}
[System.ComponentModel.DefaultValue(Elrevia.Vcl.Controls.TImeMode.imDontCare)]
[System.ComponentModel.Browsable(true)]
public Elrevia.Vcl.Controls.TImeMode ImeMode
{
get { return base.ImeMode;
}
set { base.ImeMode = value;
}
}
[System.ComponentModel.Browsable(true)]
[Elrevia.Vcl.Controls.TImeName]
public string ImeName
{
[return: Elrevia.Vcl.Controls.TImeName]
get { return base.ImeName;
}
[param: Elrevia.Vcl.Controls.TImeName]
set { base.ImeName = value;
}
}
[System.ComponentModel.Browsable(true)]
public string KeyField
{
get { return base.KeyField;
}
[param: System.Runtime.InteropServices.In]
set { base.KeyField = value;
}
}
[System.ComponentModel.Browsable(true)]
public string ListField
{
get { return base.ListField;
}
[param: System.Runtime.InteropServices.In]
set { base.ListField = value;
}
}
[System.ComponentModel.DefaultValue(0)]
[System.ComponentModel.Browsable(true)]
public int ListFieldIndex
{
get { return base.ListFieldIndex;
}
set { base.ListFieldIndex = value;
}
}
[System.ComponentModel.Browsable(true)]
public Elrevia.Vcl.Db.TDataSource ListSource
{
get { return base.ListSource;
}
set { base.ListSource = value;
}
}
[System.ComponentModel.DefaultValue((short)0)]
[System.ComponentModel.Browsable(true)]
public Elrevia.Vcl.Classes.TShortCut NullValueKey
{
get { return base.NullValueKey;
}
set { base.NullValueKey = value;
}
}
[System.ComponentModel.DefaultValue((short)-1)]
[System.ComponentModel.Browsable(true)]
public bool ParentBiDiMode
{
get { return base.ParentBiDiMode;
}
set { base.ParentBiDiMode = value;
}
}
[System.ComponentModel.DefaultValue((short)0)]
[System.ComponentModel.Browsable(true)]
public bool ParentColor
{
get { return base.ParentColor;
}
set { base.ParentColor = value;
}
}
[System.ComponentModel.DefaultValue((short)-1)]
[System.ComponentModel.Browsable(true)]
public bool ParentCtl3D
{
get { return base.ParentCtl3D;
}
set { base.ParentCtl3D = value;
}
}
[System.ComponentModel.DefaultValue((short)-1)]
[System.ComponentModel.Browsable(true)]
public bool ParentFont
{
get { return base.ParentFont;
}
set { base.ParentFont = value;
}
}
[System.ComponentModel.DefaultValue((short)-1)]
[System.ComponentModel.Browsable(true)]
public bool ParentShowHint
{
get { return base.ParentShowHint;
}
set { base.ParentShowHint = value;
}
}
[System.ComponentModel.Browsable(true)]
public Elrevia.Vcl.Menus.TPopupMenu PopupMenu
{
get { return base.PopupMenu;
}
set { base.PopupMenu = value;
}
}
[System.ComponentModel.DefaultValue((short)0)]
[System.ComponentModel.Browsable(true)]
public bool ReadOnly
{
get { return base.ReadOnly;
}
set { base.ReadOnly = value;
}
}
public int RowCount
{
// Rows are derived from the height, so this reads the value SetBounds last stored.
get { return FRowCount; }
set { SetRowCount(value); }
}
/// <summary>
/// Not stored, because SetBounds derives the row count again from the height.
/// </summary>
public bool stored_RowCount()
{
return false;
}
public bool ShowHint
{
get { return base.ShowHint;
}
set { base.ShowHint = value;
}
}
public bool stored_ShowHint()
{
return base.stored_ShowHint();
}
[System.ComponentModel.DefaultValue((short)-1)]
[System.ComponentModel.Browsable(true)]
public Elrevia.Vcl.Controls.TTabOrder TabOrder
{
get { return base.TabOrder;
}
set { base.TabOrder = value;
}
}
[System.ComponentModel.DefaultValue((short)-1)]
[System.ComponentModel.Browsable(true)]
public bool TabStop
{
get { return base.TabStop;
}
set { base.TabStop = value;
}
}
public bool Visible
{
get { return base.Visible;
}
set { base.Visible = value;
}
}
public bool stored_Visible()
{
return base.stored_Visible();
}
/// <summary>
/// The event accessors from here on each forward to the base class under a lock on the instance;
/// the get, set and add/remove forms all reach the same base handler.
/// </summary>
[MethodImpl(MethodImplOptions.Synchronized)]
public Elrevia.Vcl.Classes.TNotifyEvent get_OnClick()
{
return base.get_OnClick();
}
[MethodImpl(MethodImplOptions.Synchronized)]
public void set_OnClick(Elrevia.Vcl.Classes.TNotifyEvent Value)
{
base.set_OnClick(Value);
}
[MethodImpl(MethodImplOptions.Synchronized)]
public bool stored_OnClick()
{
return base.stored_OnClick();
}
public event Elrevia.Vcl.Classes.TNotifyEvent OnClick
{
	[MethodImpl(MethodImplOptions.Synchronized)]
	add { base.OnClick += value; }
	[MethodImpl(MethodImplOptions.Synchronized)]
	remove { base.OnClick -= value; }
}
[MethodImpl(MethodImplOptions.Synchronized)]
public Elrevia.Vcl.Controls.TContextPopupEvent get_OnContextPopup()
{
return base.get_OnContextPopup();
}
[MethodImpl(MethodImplOptions.Synchronized)]
public void set_OnContextPopup(Elrevia.Vcl.Controls.TContextPopupEvent Value)
{
base.set_OnContextPopup(Value);
}
public event Elrevia.Vcl.Controls.TContextPopupEvent OnContextPopup
{
	[MethodImpl(MethodImplOptions.Synchronized)]
	add { base.OnContextPopup += value; }
	[MethodImpl(MethodImplOptions.Synchronized)]
	remove { base.OnContextPopup -= value; }
}
[MethodImpl(MethodImplOptions.Synchronized)]
public Elrevia.Vcl.Classes.TNotifyEvent get_OnDblClick()
{
return base.get_OnDblClick();
}
[MethodImpl(MethodImplOptions.Synchronized)]
public void set_OnDblClick(Elrevia.Vcl.Classes.TNotifyEvent Value)
{
base.set_OnDblClick(Value);
}
public event Elrevia.Vcl.Classes.TNotifyEvent OnDblClick
{
	[MethodImpl(MethodImplOptions.Synchronized)]
	add { base.OnDblClick += value; }
	[MethodImpl(MethodImplOptions.Synchronized)]
	remove { base.OnDblClick -= value; }
}
[MethodImpl(MethodImplOptions.Synchronized)]
public Elrevia.Vcl.Controls.TDragDropEvent get_OnDragDrop()
{
return base.get_OnDragDrop();
}
[MethodImpl(MethodImplOptions.Synchronized)]
public void set_OnDragDrop(Elrevia.Vcl.Controls.TDragDropEvent Value)
{
base.set_OnDragDrop(Value);
}
public event Elrevia.Vcl.Controls.TDragDropEvent OnDragDrop
{
	[MethodImpl(MethodImplOptions.Synchronized)]
	add { base.OnDragDrop += value; }
	[MethodImpl(MethodImplOptions.Synchronized)]
	remove { base.OnDragDrop -= value; }
}
[MethodImpl(MethodImplOptions.Synchronized)]
public Elrevia.Vcl.Controls.TDragOverEvent get_OnDragOver()
{
return base.get_OnDragOver();
}
[MethodImpl(MethodImplOptions.Synchronized)]
public void set_OnDragOver(Elrevia.Vcl.Controls.TDragOverEvent Value)
{
base.set_OnDragOver(Value);
}
public event Elrevia.Vcl.Controls.TDragOverEvent OnDragOver
{
	[MethodImpl(MethodImplOptions.Synchronized)]
	add { base.OnDragOver += value; }
	[MethodImpl(MethodImplOptions.Synchronized)]
	remove { base.OnDragOver -= value; }
}
[MethodImpl(MethodImplOptions.Synchronized)]
public Elrevia.Vcl.Controls.TEndDragEvent get_OnEndDock()
{
return base.get_OnEndDock();
}
[MethodImpl(MethodImplOptions.Synchronized)]
public void set_OnEndDock(Elrevia.Vcl.Controls.TEndDragEvent Value)
{
base.set_OnEndDock(Value);
}
public event Elrevia.Vcl.Controls.TEndDragEvent OnEndDock
{
	[MethodImpl(MethodImplOptions.Synchronized)]
	add { base.OnEndDock += value; }
	[MethodImpl(MethodImplOptions.Synchronized)]
	remove { base.OnEndDock -= value; }
}
[MethodImpl(MethodImplOptions.Synchronized)]
public Elrevia.Vcl.Controls.TEndDragEvent get_OnEndDrag()
{
return base.get_OnEndDrag();
}
[MethodImpl(MethodImplOptions.Synchronized)]
public void set_OnEndDrag(Elrevia.Vcl.Controls.TEndDragEvent Value)
{
base.set_OnEndDrag(Value);
}
public event Elrevia.Vcl.Controls.TEndDragEvent OnEndDrag
{
	[MethodImpl(MethodImplOptions.Synchronized)]
	add { base.OnEndDrag += value; }
	[MethodImpl(MethodImplOptions.Synchronized)]
	remove { base.OnEndDrag -= value; }
}
[MethodImpl(MethodImplOptions.Synchronized)]
public Elrevia.Vcl.Classes.TNotifyEvent get_OnEnter()
{
return base.get_OnEnter();
}
[MethodImpl(MethodImplOptions.Synchronized)]
public void set_OnEnter(Elrevia.Vcl.Classes.TNotifyEvent Value)
{
base.set_OnEnter(Value);
}
public event Elrevia.Vcl.Classes.TNotifyEvent OnEnter
{
	[MethodImpl(MethodImplOptions.Synchronized)]
	add { base.OnEnter += value; }
	[MethodImpl(MethodImplOptions.Synchronized)]
	remove { base.OnEnter -= value; }
}
[MethodImpl(MethodImplOptions.Synchronized)]
public Elrevia.Vcl.Classes.TNotifyEvent get_OnExit()
{
return base.get_OnExit();
}
[MethodImpl(MethodImplOptions.Synchronized)]
public void set_OnExit(Elrevia.Vcl.Classes.TNotifyEvent Value)
{
base.set_OnExit(Value);
}
public event Elrevia.Vcl.Classes.TNotifyEvent OnExit
{
	[MethodImpl(MethodImplOptions.Synchronized)]
	add { base.OnExit += value; }
	[MethodImpl(MethodImplOptions.Synchronized)]
	remove { base.OnExit -= value; }
}
[MethodImpl(MethodImplOptions.Synchronized)]
public Elrevia.Vcl.Controls.TKeyEvent get_OnKeyDown()
{
return base.get_OnKeyDown();
}
[MethodImpl(MethodImplOptions.Synchronized)]
public void set_OnKeyDown(Elrevia.Vcl.Controls.TKeyEvent Value)
{
base.set_OnKeyDown(Value);
}
public event Elrevia.Vcl.Controls.TKeyEvent OnKeyDown
{
	[MethodImpl(MethodImplOptions.Synchronized)]
	add { base.OnKeyDown += value; }
	[MethodImpl(MethodImplOptions.Synchronized)]
	remove { base.OnKeyDown -= value; }
}
[MethodImpl(MethodImplOptions.Synchronized)]
public Elrevia.Vcl.Controls.TKeyPressEvent get_OnKeyPress()
{
return base.get_OnKeyPress();
}
[MethodImpl(MethodImplOptions.Synchronized)]
public void set_OnKeyPress(Elrevia.Vcl.Controls.TKeyPressEvent Value)
{
base.set_OnKeyPress(Value);
}
public event Elrevia.Vcl.Controls.TKeyPressEvent OnKeyPress
{
	[MethodImpl(MethodImplOptions.Synchronized)]
	add { base.OnKeyPress += value; }
	[MethodImpl(MethodImplOptions.Synchronized)]
	remove { base.OnKeyPress -= value; }
}
[MethodImpl(MethodImplOptions.Synchronized)]
public Elrevia.Vcl.Controls.TKeyEvent get_OnKeyUp()
{
return base.get_OnKeyUp();
}
[MethodImpl(MethodImplOptions.Synchronized)]
public void set_OnKeyUp(Elrevia.Vcl.Controls.TKeyEvent Value)
{
base.set_OnKeyUp(Value);
}
public event Elrevia.Vcl.Controls.TKeyEvent OnKeyUp
{
	[MethodImpl(MethodImplOptions.Synchronized)]
	add { base.OnKeyUp += value; }
	[MethodImpl(MethodImplOptions.Synchronized)]
	remove { base.OnKeyUp -= value; }
}
[MethodImpl(MethodImplOptions.Synchronized)]
public Elrevia.Vcl.Controls.TMouseEvent get_OnMouseDown()
{
return base.get_OnMouseDown();
}
[MethodImpl(MethodImplOptions.Synchronized)]
public void set_OnMouseDown(Elrevia.Vcl.Controls.TMouseEvent Value)
{
base.set_OnMouseDown(Value);
}
public event Elrevia.Vcl.Controls.TMouseEvent OnMouseDown
{
	[MethodImpl(MethodImplOptions.Synchronized)]
	add { base.OnMouseDown += value; }
	[MethodImpl(MethodImplOptions.Synchronized)]
	remove { base.OnMouseDown -= value; }
}
[MethodImpl(MethodImplOptions.Synchronized)]
public Elrevia.Vcl.Controls.TMouseMoveEvent get_OnMouseMove()
{
return base.get_OnMouseMove();
}
[MethodImpl(MethodImplOptions.Synchronized)]
public void set_OnMouseMove(Elrevia.Vcl.Controls.TMouseMoveEvent Value)
{
base.set_OnMouseMove(Value);
}
public event Elrevia.Vcl.Controls.TMouseMoveEvent OnMouseMove
{
	[MethodImpl(MethodImplOptions.Synchronized)]
	add { base.OnMouseMove += value; }
	[MethodImpl(MethodImplOptions.Synchronized)]
	remove { base.OnMouseMove -= value; }
}
[MethodImpl(MethodImplOptions.Synchronized)]
public Elrevia.Vcl.Controls.TMouseEvent get_OnMouseUp()
{
return base.get_OnMouseUp();
}
[MethodImpl(MethodImplOptions.Synchronized)]
public void set_OnMouseUp(Elrevia.Vcl.Controls.TMouseEvent Value)
{
base.set_OnMouseUp(Value);
}
public event Elrevia.Vcl.Controls.TMouseEvent OnMouseUp
{
	[MethodImpl(MethodImplOptions.Synchronized)]
	add { base.OnMouseUp += value; }
	[MethodImpl(MethodImplOptions.Synchronized)]
	remove { base.OnMouseUp -= value; }
}
[MethodImpl(MethodImplOptions.Synchronized)]
public Elrevia.Vcl.Controls.TStartDockEvent get_OnStartDock()
{
return base.get_OnStartDock();
}
[MethodImpl(MethodImplOptions.Synchronized)]
public void set_OnStartDock(Elrevia.Vcl.Controls.TStartDockEvent Value)
{
base.set_OnStartDock(Value);
}
public event Elrevia.Vcl.Controls.TStartDockEvent OnStartDock
{
	[MethodImpl(MethodImplOptions.Synchronized)]
	add { base.OnStartDock += value; }
	[MethodImpl(MethodImplOptions.Synchronized)]
	remove { base.OnStartDock -= value; }
}
[MethodImpl(MethodImplOptions.Synchronized)]
public Elrevia.Vcl.Controls.TStartDragEvent get_OnStartDrag()
{
return base.get_OnStartDrag();
}
[MethodImpl(MethodImplOptions.Synchronized)]
public void set_OnStartDrag(Elrevia.Vcl.Controls.TStartDragEvent Value)
{
base.set_OnStartDrag(Value);
}
public event Elrevia.Vcl.Controls.TStartDragEvent OnStartDrag
{
	[MethodImpl(MethodImplOptions.Synchronized)]
	add { base.OnStartDrag += value; }
	[MethodImpl(MethodImplOptions.Synchronized)]
	remove { base.OnStartDrag -= value; }
}
#region Nested *** CLASS ***
/// <summary>
/// Factory used to create this control by type: it records the type handle and the parent
/// descriptor, and CreateInstance builds a new list box.
/// </summary>
[ComVisible(false)]
[CLSCompliant(false)]
public class ClassDescriptor : TDBLookupControl.DBLookupControlFactory {
public static ClassDescriptor Instance2 = new ClassDescriptor();
public ClassDescriptor() {
        FInstanceTypeHandle = typeof(TDBLookupListBox).TypeHandle;
        FClassParent = TDBLookupControl.DBLookupControlFactory.Instance;
}
/// <summary>
/// Forces the control's static constructor to run before the descriptor is used.
/// </summary>
static ClassDescriptor() {
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.DBCtrls.TDBLookupListBox).TypeHandle);
}
public override object CreateInstance(System.ComponentModel.Component AOwner)
{
return new TDBLookupListBox(AOwner);
}
}
#endregion

/// <summary>
/// Runs the static constructor of the DBCtrls Unit before this class is first used.
/// </summary>
static TDBLookupListBox() {
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.DBCtrls.Unit).TypeHandle);
}
}
}
