using System.Runtime.CompilerServices;
using Elrevia.Vcl.Classes;

namespace Elrevia.Vcl.Menus
{
    /// <summary>The Menus unit: short cuts are a key in the low byte with scShift/scCtrl/scAlt above.</summary>
    public class Unit
    {
        public const ushort scShift = 0x2000, scCtrl = 0x4000, scAlt = 0x8000, scNone = 0;

        static Unit()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Classes.Unit).TypeHandle);
        }

        public static TShortCut ShortCut(ushort Key, TShiftState Shift)
        {
            int R = Key & 0xFF;
            if ((Shift & TShiftState.ssShift) != 0) R |= scShift;
            if ((Shift & TShiftState.ssCtrl) != 0) R |= scCtrl;
            if ((Shift & TShiftState.ssAlt) != 0) R |= scAlt;
            return (TShortCut)R;
        }
    }
}
