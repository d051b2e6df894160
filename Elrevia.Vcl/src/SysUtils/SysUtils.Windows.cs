namespace Elrevia.Vcl.SysUtils
{
    public partial class Unit
    {
        /// <summary>
        /// Loads a library through the operating-system API and gives its handle (32 or less on
        /// failure); the error mode, which only silences system dialogs, has no effect here.
        /// </summary>
        public static int SafeLoadLibrary(string FileName, uint ErrorMode) => Elrevia.Vcl.Windows.Unit.LoadLibrary(FileName);
    }
}
