/*
 * Builds themed element details for a combo box, passing the detail's number through as the part.
 */
namespace Elrevia.Vcl.Themes
{
    public partial class TThemeServices
    {
        public TThemedElementDetails GetElementDetails(TThemedComboBox Detail)
            => new TThemedElementDetails { Element = TThemedElement.teComboBox, Part = (int)Detail };
    }
}
