using System;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Controls;

namespace Elrevia.Vcl.Forms
{
    /// <summary>The Forms unit's routines and its two globals, Application and Screen.</summary>
    public class Unit
    {
        public static TApplication Application;
        public static TScreen Screen;

        static Unit()
        {
            Application = new TApplication(null);
            Screen = new TScreen(null);
        }

        /// <summary>The form a control stands on (its topmost parent when that is a form).</summary>
        public static TCustomForm GetParentForm(TControl Control, bool TopForm = true)
        {
            while (Control != null && Control.Parent != null && (TopForm || !(Control is TCustomForm))) Control = Control.Parent;
            return Control as TCustomForm;
        }

        public static TCustomForm GetParentForm(TControl Control) => GetParentForm(Control, true);

        public static TCustomForm ValidParentForm(TControl Control, bool TopForm = true)
        {
            TCustomForm Result = GetParentForm(Control, TopForm);
            if (Result == null)
                throw new EInvalidOperation(SysUtils.Unit.Format(Elrevia.Delphi.System.Unit.bft(typeof(Consts.Unit), "Elrevia.Vcl.Consts:SParentRequired"),
                    new object[] { Control != null ? TComponentHelper.get_Name(Control) : "" }));
            return Result;
        }

        /// <summary>True when the text has the character as its accelerator (the one after a single &amp;).</summary>
        public static bool IsAccel(ushort VK, string Str)
        {
            Str = Str ?? "";
            for (int I = 0; I < Str.Length - 1; I++)
                if (Str[I] == '&')
                {
                    if (Str[I + 1] == '&') { I++; continue; }
                    return char.ToUpperInvariant(Str[I + 1]) == char.ToUpperInvariant((char)VK);
                }
            return false;
        }

        /// <summary>The shift state of a key message: Shift and Ctrl from the keyboard, Alt from bit 29 of the key data.</summary>
        public static TShiftState KeyDataToShiftState(int KeyData)
        {
            TShiftState Result = 0;
            if (Elrevia.Vcl.Windows.Unit.GetKeyState(0x10) < 0) Result |= TShiftState.ssShift;
            if (Elrevia.Vcl.Windows.Unit.GetKeyState(0x11) < 0) Result |= TShiftState.ssCtrl;
            if ((KeyData & 0x20000000) != 0) Result |= TShiftState.ssAlt;
            return Result;
        }

        /// <summary>The shift state of a mouse message's key flags (MK_SHIFT, MK_CONTROL, MK_LBUTTON, MK_RBUTTON, MK_MBUTTON).</summary>
        public static TShiftState KeysToShiftState(ushort Keys)
        {
            TShiftState Result = 0;
            if ((Keys & 4) != 0) Result |= TShiftState.ssShift;
            if ((Keys & 8) != 0) Result |= TShiftState.ssCtrl;
            if ((Keys & 1) != 0) Result |= TShiftState.ssLeft;
            if ((Keys & 2) != 0) Result |= TShiftState.ssRight;
            if ((Keys & 0x10) != 0) Result |= TShiftState.ssMiddle;
            if (Elrevia.Vcl.Windows.Unit.GetKeyState(0x12) < 0) Result |= TShiftState.ssAlt;
            return Result;
        }
    }
}
