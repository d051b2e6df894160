using System.ComponentModel;
using Elrevia.Vcl.Controls;

namespace Elrevia.Vcl.ComCtrls
{
    /// <summary>A bar of tool buttons (as far as the library names it).</summary>
    public class TToolBar : TWinControl
    {
        public TToolBar(Component AOwner) : base(AOwner) { }
    }

    /// <summary>A button on a TToolBar.</summary>
    public class TToolButton : TGraphicControl
    {
        internal TToolButtonStyle FStyle;
        public TToolButton(Component AOwner) : base(AOwner) { }
        public TToolButtonStyle Style { get { return FStyle; } set { FStyle = value; } }
    }
}
