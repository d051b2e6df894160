namespace Elrevia.Vcl.Db
{
}
