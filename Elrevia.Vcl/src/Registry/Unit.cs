using System.Runtime.CompilerServices;

namespace Elrevia.Vcl.Registry
{
    /// <summary>
    /// The Registry unit; TRegistry runs its set-up before it is first used.
    /// </summary>
    public class Unit
    {
        static Unit()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Classes.Unit).TypeHandle);
        }
    }
}
