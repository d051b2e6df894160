namespace Elrevia.Vcl.Controls
{
    /// <summary>
    /// A cursor shape: a screen cursor index. The predefined shapes are negative; 0 is the
    /// default. Only the shapes the library names are listed.
    /// </summary>
    public enum TCursor : short
    {
        crSQLWait = -17,
        crVSplit = -15,
        crHSplit = -14,
        crDrag = -12,
        crHourGlass = -11,
        crArrow = -2,
        crDefault = 0
    }
}
