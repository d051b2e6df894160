// The program's start: Test400.Unit.Test400 does the work.
namespace Elrevia.Vcl.SysInit { }

namespace Test400
{
    static class Program
    {
        [global::System.STAThread]
        static void Main() => Unit.Test400();
    }
}
