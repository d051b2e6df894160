namespace Elrevia.Vcl.WinUtils
{
    public partial class Unit
    {
        /// <summary>The module instance handle windows are created with (one module here: 0).</summary>
        public static uint HInstance() => 0;
    }
}
