namespace Elrevia.Vcl.CommCtrl
{
    /// <summary>The CommCtrl unit.</summary>
    public partial class Unit
    {
    }
}
