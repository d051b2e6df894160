using System.Runtime.CompilerServices;

namespace Elrevia.Vcl.IniFiles
{
    /// <summary>
    /// The IniFiles unit: the texts a boolean is written as (false, true).
    /// </summary>
    public class Unit
    {
        public static readonly string[] Values = { "0", "1" };

        static Unit()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Classes.Unit).TypeHandle);
        }
    }
}
