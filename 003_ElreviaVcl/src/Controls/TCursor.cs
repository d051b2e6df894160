namespace Elrevia.Vcl.Controls
{
    /// <summary>
    /// A cursor shape: a screen cursor index. The predefined shapes are negative; 0 is the
    /// default. Only the shapes the library names are listed.
    /// </summary>
    public enum TCursor : short
    {
        crHourGlass = -11,
        crDefault = 0
    }
}
