namespace Elrevia.Vcl.WinUtils {
    using System.Runtime.CompilerServices;

    /// <summary>
    /// The WinUtils unit; the safe-array errors run its set-up before they are first used.
    /// </summary>
    public partial class Unit {
        static Unit() {
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Delphi.System.Unit).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.SysUtils.Unit).TypeHandle);
        }
    }
}
