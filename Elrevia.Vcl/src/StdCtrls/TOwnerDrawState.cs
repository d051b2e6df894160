using System;

namespace Elrevia.Vcl.Windows
{
    /// <summary>The state of an owner-drawn item (list box, menu): bit n is ordinal n.</summary>
    [Serializable, Flags]
    public enum TOwnerDrawState : ushort
    {
        odSelected = 1, odGrayed = 2, odDisabled = 4, odChecked = 8, odFocused = 16, odDefault = 32,
        odHotLight = 64, odInactive = 128, odNoAccel = 256, odNoFocusRect = 512, odReserved1 = 1024,
        odReserved2 = 2048, odComboBoxEdit = 4096
    }
}
