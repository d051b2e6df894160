namespace Elrevia.Vcl.SysUtils
{
  //-- type declarations ---------------------------------------------------------

  /// <summary>
  /// TSysCharSet
  /// </summary>
  public class TSysCharSet : Elrevia.Delphi.System.TUniqueTypeModifier
  {
  } // TSysCharSet
} // Elrevia.Vcl.SysUtils
