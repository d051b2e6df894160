/*
 * Window messages are held in a mutable TMessage, with a family of cracker classes that show its
 * WParam and LParam as typed properties. Each cracker holds one TMessage reference, and every
 * property reads or writes that shared object, so a value set through any cracker is seen by the
 * sender and by any other cracker over the same message. Words are split with 16-bit casts and
 * shifts, the integer views go through LParam narrowed to int, and the structure views marshal to
 * or from the memory that LParam points to.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Types;
using Elrevia.Vcl.Windows;

namespace Elrevia.Vcl.Messages
{
    /// <summary>
    /// A window message as the library's window procedures see it. LParam stays pointer-sized, so
    /// a message can carry a pointer on 64-bit.
    /// </summary>
    public class TMessage
    {
        public uint Msg;
        public int WParam;
        public IntPtr LParam;
        /// <summary>
        /// The handler's answer. It is never set by the constructors, so it starts at 0.
        /// </summary>
        public int Result;

        public TMessage() { }

        public TMessage(uint AMsg, int AWParam, IntPtr ALParam)
        {
            Msg = AMsg;
            WParam = AWParam;
            LParam = ALParam;
        }
    }

    /// <summary>
    /// A typed view of a TMessage: the view reads and writes the message it wraps, so a handler's
    /// result reaches the sender.
    /// </summary>
    public class TMessageCracker
    {
        public TMessage OriginalMessage;

        public TMessageCracker() { OriginalMessage = new TMessage(); }

        /// <summary>
        /// A null message is replaced by a fresh empty one so that no property dereferences null.
        /// In that case the cracker shares nothing with the caller.
        /// </summary>
        public TMessageCracker(TMessage Message) { OriginalMessage = Message ?? new TMessage(); }

        [Browsable(false)]
        public uint Msg { get { return OriginalMessage.Msg; } set { OriginalMessage.Msg = value; } }

        /// <summary>
        /// A handler's assignment lands in the wrapped TMessage, which is how the answer gets back
        /// to whoever dispatched it.
        /// </summary>
        [Browsable(false)]
        public int Result { get { return OriginalMessage.Result; } set { OriginalMessage.Result = value; } }

        [Browsable(false)]
        public IntPtr LParam { get { return OriginalMessage.LParam; } set { OriginalMessage.LParam = value; } }

        protected internal int GetWParam() { return OriginalMessage.WParam; }
        protected internal void SetWParam(int Value) { OriginalMessage.WParam = Value; }
        /// <summary>
        /// Narrows the pointer-sized LParam to int by way of long. Every integer view of LParam
        /// (KeyData, the Lo/Hi words, the handle casts) reads through here.
        /// </summary>
        protected internal int GetLParamInt() { return (int)(long)OriginalMessage.LParam; }
        /// <summary>
        /// Widening an int to IntPtr sign-extends it, so on 64-bit a value of -1 becomes an
        /// all-ones pointer value.
        /// </summary>
        protected internal void SetLParamInt(int Value) { OriginalMessage.LParam = (IntPtr)Value; }
        protected internal ushort GetWParamLo() { return (ushort)OriginalMessage.WParam; }
        /// <summary>
        /// The shift on int is arithmetic, but the ushort cast drops the copied sign bits. For
        /// example, WParam 0xFFFE0003 (-131069) shifts to -2 and returns 0xFFFE.
        /// </summary>
        protected internal ushort GetWParamHi() { return (ushort)(OriginalMessage.WParam >> 16); }
        /// <summary>
        /// Keeps the high word and replaces only the low word. For example, WParam 0x00050009 with
        /// Value 0x41 becomes 0x00050041.
        /// </summary>
        protected internal void SetWParamLo(ushort Value) { OriginalMessage.WParam = (int)((OriginalMessage.WParam & 0xFFFF0000) | Value); }
        /// <summary>
        /// The result is signed, so a low word of 0x8000 or above reads negative. For example,
        /// 0xFFF6 reads as -10.
        /// </summary>
        protected internal short GetLParamLo() { return (short)GetLParamInt(); }
        /// <summary>
        /// LParam 0x0014FFF6 gives 20 here and -10 from GetLParamLo.
        /// </summary>
        protected internal short GetLParamHi() { return (short)(GetLParamInt() >> 16); }
        /// <summary>
        /// Reinterprets the bits of WParam as an unsigned handle, so a WParam of -1 reads as
        /// 0xFFFFFFFF.
        /// </summary>
        [return: HFONT] protected internal uint GetWParamHFONT() { return (uint)OriginalMessage.WParam; }
        protected internal void SetWParamHFONT([HFONT] uint Value) { OriginalMessage.WParam = (int)Value; }
        /// <summary>
        /// Any nonzero low word maps to -1 and a zero low word maps to 0. The high word is ignored.
        /// </summary>
        protected internal WordBool GetLParamLoWordBool() { return (WordBool)(GetLParamLo() != 0 ? -1 : 0); }
        /// <summary>
        /// Keeps the high word of the 32-bit view and stores exactly 1 or 0 in the low word. Since
        /// it writes back through SetLParamInt, nothing above bit 31 of LParam survives.
        /// </summary>
        protected internal void SetLParamLoWordBool(WordBool Value) { SetLParamInt((int)(GetLParamInt() & 0xFFFF0000) | (Value != 0 ? 1 : 0)); }

        /// <summary>
        /// The low word becomes x and the high word becomes y, both read as signed.
        /// </summary>
        protected internal TSmallPoint GetLParamSmallPoint() { return TSmallPoint.Create(GetLParamLo(), GetLParamHi()); }
        /// <summary>
        /// Each coordinate is cast to ushort before packing, so a negative x cannot spill into the
        /// y half. For example, x -10 and y 20 pack to 0x0014FFF6.
        /// </summary>
        protected internal void SetLParamSmallPoint(TSmallPoint Value) { SetLParamInt((ushort)Value.x | ((ushort)Value.y << 16)); }

        /// <summary>The structure that LParam points to.</summary>
        protected internal T GetLParamStruct<T>() where T : struct
        {
            // A zero LParam yields default(T) instead of a marshalling call. Otherwise the
            // structure is copied out, and changes to the copy reach that memory only when it is
            // passed to SetLParamStruct.
            return OriginalMessage.LParam == IntPtr.Zero ? default(T) : (T)Marshal.PtrToStructure(OriginalMessage.LParam, typeof(T));
        }

        protected internal void SetLParamStruct<T>(T Value) where T : struct
        {
            // Writes only when LParam points somewhere, so with a zero LParam the value is
            // dropped. Passing false overwrites the old contents without freeing anything they
            // refer to.
            if (OriginalMessage.LParam != IntPtr.Zero) Marshal.StructureToPtr(Value, OriginalMessage.LParam, false);
        }
    }

    /// <summary>A message whose parameters the handler does not read.</summary>
    public class TWMNoParams : TMessageCracker
    {
        public TWMNoParams() { }
        public TWMNoParams(TMessage Message) : base(Message) { }

        /// <summary>
        /// Runs Unit's static constructor before this type's members are used.
        /// </summary>
        static TWMNoParams() { RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle); }

        [ComVisible(false), CLSCompliant(false)]
        public class TWMNoParamsTypeInfo : DelphiClass
        {
            /// <summary>
            /// DefaultInstance and atf both refer to the single object made in the static
            /// constructor.
            /// </summary>
            public static TWMNoParamsTypeInfo DefaultInstance;
            public static TWMNoParamsTypeInfo atf;

            public TWMNoParamsTypeInfo() { FInstanceTypeHandle = typeof(TWMNoParams).TypeHandle; }

            static TWMNoParamsTypeInfo()
            {
                DefaultInstance = atf = new TWMNoParamsTypeInfo();
                // Assigns the shared instance first, then triggers TWMNoParams' static
                // constructor, which in turn runs Unit's.
                RuntimeHelpers.RunClassConstructor(typeof(TWMNoParams).TypeHandle);
            }

            /// <summary>
            /// Gives a cracker over a fresh, empty TMessage.
            /// </summary>
            public override object CreateInstance() { return new TWMNoParams(); }
            /// <summary>
            /// Delegates to CreateInstanceWithMessage, so overriding that one method also changes
            /// this overload.
            /// </summary>
            public virtual object CreateInstance(TMessage Message) { return CreateInstanceWithMessage(Message); }
            public virtual object CreateInstanceWithMessage(TMessage Message) { return new TWMNoParams(Message); }
        }
    }

    /// <summary>WM_KEYDOWN, WM_CHAR and the like: the key in WParam, the key data in LParam.</summary>
    public class TWMKey : TMessageCracker
    {
        public TWMKey() { }
        public TWMKey(TMessage Message) : base(Message) { }
        /// <summary>
        /// Reads and writes only the low word of WParam. Setting it leaves the high word as it was.
        /// </summary>
        public ushort CharCode { get { return GetWParamLo(); } set { SetWParamLo(value); } }
        /// <summary>
        /// The setter stores an int, so on 64-bit the upper half of LParam becomes a sign extension
        /// of this value.
        /// </summary>
        public int KeyData { get { return GetLParamInt(); } set { SetLParamInt(value); } }
    }

    /// <summary>Mouse messages: the key state in WParam, the position (client coordinates) in LParam.</summary>
    public class TWMMouse : TMessageCracker
    {
        public TWMMouse() { }
        public TWMMouse(TMessage Message) : base(Message) { }
        /// <summary>
        /// The whole WParam, with no splitting into words.
        /// </summary>
        public int Keys { get { return GetWParam(); } set { SetWParam(value); } }
        /// <summary>
        /// XPos and YPos are read-only. The position can be written only as a whole, through Pos.
        /// </summary>
        public short XPos { get { return GetLParamLo(); } }
        public short YPos { get { return GetLParamHi(); } }
        public TSmallPoint Pos { get { return GetLParamSmallPoint(); } set { SetLParamSmallPoint(value); } }
    }

    /// <summary>WM_NCHITTEST and the like: a screen position in LParam.</summary>
    public class TWMPosition : TMessageCracker
    {
        public TWMPosition() { }
        public TWMPosition(TMessage Message) : base(Message) { }
        /// <summary>
        /// Signed like every Lo/Hi view, so a word of 0x8000 or above gives a negative coordinate.
        /// </summary>
        public short XPos { get { return GetLParamLo(); } }
        public short YPos { get { return GetLParamHi(); } }
        public TSmallPoint Pos { get { return GetLParamSmallPoint(); } set { SetLParamSmallPoint(value); } }
    }

    public class TWMContextMenu : TMessageCracker
    {
        public TWMContextMenu() { }
        public TWMContextMenu(TMessage Message) : base(Message) { }
        /// <summary>
        /// The handle is exposed as uint, and the setter casts back to int, so the bit pattern
        /// round-trips unchanged.
        /// </summary>
        [HWND] public uint hWnd { get { return (uint)GetWParam(); } set { SetWParam((int)value); } }
        public short XPos { get { return GetLParamLo(); } }
        public short YPos { get { return GetLParamHi(); } }
        public TSmallPoint Pos { get { return GetLParamSmallPoint(); } set { SetLParamSmallPoint(value); } }
    }

    /// <summary>WM_PAINT: the DC to paint on in WParam (0: the window paints through BeginPaint).</summary>
    public class TWMPaint : TMessageCracker
    {
        public TWMPaint() { }
        public TWMPaint(TMessage Message) : base(Message) { }
        /// <summary>
        /// The DC is carried as the raw bits of WParam, and 0 is the value the summary above
        /// describes.
        /// </summary>
        [HDC] public uint DC { get { return (uint)GetWParam(); } set { SetWParam((int)value); } }
    }

    public class TWMSize : TMessageCracker
    {
        public TWMSize() { }
        public TWMSize(TMessage Message) : base(Message) { }
        /// <summary>
        /// The whole WParam. Width and Height below are signed words of LParam, so a width of 40000
        /// would read as -25536.
        /// </summary>
        public int SizeType { get { return GetWParam(); } set { SetWParam(value); } }
        public short Width { get { return GetLParamLo(); } }
        public short Height { get { return GetLParamHi(); } }
    }

    /// <summary>WM_HSCROLL, WM_VSCROLL: the SB_ code and the thumb position in WParam, the scroll bar in LParam.</summary>
    public class TWMScroll : TMessageCracker
    {
        public TWMScroll() { }
        public TWMScroll(TMessage Message) : base(Message) { }
        /// <summary>
        /// The unsigned low word is reinterpreted as signed, so 0xFFFF reads as -1.
        /// </summary>
        public short ScrollCode { get { return (short)GetWParamLo(); } }
        /// <summary>
        /// Signed high word of WParam, so only positions up to 32767 read as positive.
        /// </summary>
        public short Pos { get { return (short)GetWParamHi(); } }
        /// <summary>
        /// Read-only. It is the 32-bit view of LParam reinterpreted as unsigned.
        /// </summary>
        [HWND] public uint ScrollBar { get { return (uint)GetLParamInt(); } }
    }

    public class TWMSetFocus : TMessageCracker
    {
        public TWMSetFocus() { }
        public TWMSetFocus(TMessage Message) : base(Message) { }
        [HWND] public uint FocusedWnd { get { return (uint)GetWParam(); } set { SetWParam((int)value); } }
    }

    /// <summary>
    /// Same layout as TWMSetFocus: a window handle in the whole of WParam.
    /// </summary>
    public class TWMKillFocus : TMessageCracker
    {
        public TWMKillFocus() { }
        public TWMKillFocus(TMessage Message) : base(Message) { }
        [HWND] public uint FocusedWnd { get { return (uint)GetWParam(); } set { SetWParam((int)value); } }
    }

    public class TWMSetCursor : TMessageCracker
    {
        public TWMSetCursor() { }
        public TWMSetCursor(TMessage Message) : base(Message) { }
        [HWND] public uint CursorWnd { get { return (uint)GetWParam(); } }
        /// <summary>
        /// HitTest is the signed low word and MouseMsg the signed high word of LParam. Both are
        /// read-only, as is CursorWnd.
        /// </summary>
        public short HitTest { get { return GetLParamLo(); } }
        public short MouseMsg { get { return GetLParamHi(); } }
    }

    /// <summary>WM_COMMAND: the item id and notify code in WParam, the control's window in LParam.</summary>
    public class TWMCommand : TMessageCracker
    {
        public TWMCommand() { }
        public TWMCommand(TMessage Message) : base(Message) { }
        /// <summary>
        /// ItemID and NotifyCode are unsigned and read-only. Only Ctl can be written.
        /// </summary>
        public ushort ItemID { get { return GetWParamLo(); } }
        public ushort NotifyCode { get { return GetWParamHi(); } }
        [HWND] public uint Ctl { get { return (uint)GetLParamInt(); } set { SetLParamInt((int)value); } }
    }

    /// <summary>WM_DRAWITEM: the control in WParam, a pointer to the DRAWITEMSTRUCT in LParam.</summary>
    public class TWMDrawItem : TMessageCracker
    {
        public TWMDrawItem() { }
        public TWMDrawItem(TMessage Message) : base(Message) { }
        public uint Ctl { get { return (uint)GetWParam(); } set { SetWParam((int)value); } }
        /// <summary>
        /// Each read copies the structure out of the memory LParam points to. To change a field,
        /// read the struct, modify it and assign the whole struct back, which writes it to that
        /// memory.
        /// </summary>
        public tagDRAWITEMSTRUCT DrawItemStruct { get { return GetLParamStruct<tagDRAWITEMSTRUCT>(); } set { SetLParamStruct(value); } }
    }

    /// <summary>WM_MEASUREITEM: the control in WParam, a pointer to the MEASUREITEMSTRUCT in LParam.</summary>
    public class TWMMeasureItem : TMessageCracker
    {
        public TWMMeasureItem() { }
        public TWMMeasureItem(TMessage Message) : base(Message) { }
        public uint IDCtl { get { return (uint)GetWParam(); } set { SetWParam((int)value); } }
        /// <summary>
        /// Same copy-out and write-back rule as DrawItemStruct.
        /// </summary>
        public tagMEASUREITEMSTRUCT MeasureItemStruct { get { return GetLParamStruct<tagMEASUREITEMSTRUCT>(); } set { SetLParamStruct(value); } }
    }

    /// <summary>WM_WINDOWPOSCHANGING, WM_WINDOWPOSCHANGED: a pointer to the WINDOWPOS in LParam.</summary>
    public class TWMWindowPosMsg : TMessageCracker
    {
        public TWMWindowPosMsg() { }
        public TWMWindowPosMsg(TMessage Message) : base(Message) { }
        /// <summary>
        /// Assigning writes through to the WINDOWPOS that LParam points at. With a zero LParam,
        /// reading gives default values and assigning does nothing.
        /// </summary>
        public tagWINDOWPOS WindowPos { get { return GetLParamStruct<tagWINDOWPOS>(); } set { SetLParamStruct(value); } }
    }
}
