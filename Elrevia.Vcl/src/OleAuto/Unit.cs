// The OleAuto unit: TLocalAppServer names it in its uses and takes nothing from it.
namespace Elrevia.Vcl.OleAuto
{
}
