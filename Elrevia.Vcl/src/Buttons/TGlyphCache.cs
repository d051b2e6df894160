namespace Elrevia.Vcl.Buttons
{
    /// <summary>The glyph lists shared by the buttons (glyphs are drawn from each button's own bitmap here).</summary>
    internal class TGlyphCache
    {
    }
}
