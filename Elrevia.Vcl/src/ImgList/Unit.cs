namespace Elrevia.Vcl.ImgList
{
    /// <summary>The ImgList unit.</summary>
    public partial class Unit
    {
    }
}
