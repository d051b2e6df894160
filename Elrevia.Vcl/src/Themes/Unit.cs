using Elrevia.Vcl.Types;

namespace Elrevia.Vcl.Themes
{
    /// <summary>Tool bar parts and states, as TThemedButton: DontCare = 0, Root = 1, then the parts.</summary>
    public enum TThemedToolBar : byte
    {
        ttbToolBarDontCare = 0, ttbToolbarRoot = 1, ttbButtonNormal, ttbButtonHot, ttbButtonPressed, ttbButtonDisabled,
        ttbButtonChecked, ttbButtonCheckedHot
    }

    /// <summary>One themed element: which element, part and state.</summary>
    public struct TThemedElementDetails
    {
        public TThemedElement Element;
        public int Part;
        public int State;
    }

    /// <summary>
    /// The visual-styles services. This platform has no visual styles, so ThemesEnabled is false and
    /// the controls take their classic drawing paths; the drawing members then leave the rect as is.
    /// </summary>
    public partial class TThemeServices
    {
        public bool ThemesEnabled => false;

        public TThemedElementDetails GetElementDetails(TThemedButton Detail)
            => new TThemedElementDetails { Element = TThemedElement.teButton, Part = (int)Detail };

        public TThemedElementDetails GetElementDetails(TThemedToolBar Detail)
            => new TThemedElementDetails { Element = TThemedElement.teToolBar, Part = (int)Detail };

        public void DrawElement(uint DC, TThemedElementDetails Details, TRect R) { }

        public TRect ContentRect(uint DC, TThemedElementDetails Details, TRect BoundingRect) => BoundingRect;

        public void DrawText(uint DC, TThemedElementDetails Details, string S, TRect R, uint Flags, uint Flags2)
        {
            Elrevia.Vcl.Windows.Unit.DrawText(DC, S, -1, ref R, Flags);
        }
    }

    /// <summary>The Themes unit.</summary>
    public partial class Unit
    {
        static TThemeServices FThemeServices;

        public static TThemeServices ThemeServices() => FThemeServices ?? (FThemeServices = new TThemeServices());
    }
}
