namespace Elrevia.Vcl.ExtCtrls
{
    /// <summary>The ExtCtrls unit: the panel classes register here so a form file can name them.</summary>
    public class Unit
    {
        static Unit()
        {
            Classes.Unit.RegisterClass(TPanel.PanelClassFactory.Instance);
        }
    }
}
