namespace Elrevia.Vcl.ActnList
{
    /// <summary>The ActnList unit.</summary>
    public partial class Unit
    {
    }
}
