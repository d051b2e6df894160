namespace Elrevia.Vcl.ComCtrls
{
    /// <summary>The unit's own initialization: ComCtrls has no unit-level state here.</summary>
    public partial class Unit
    {
    }
}
