/*
 * Declares TEditMask as a unique type modifier whose implementation type is string.
 */
using System;

namespace Elrevia.Vcl.MaskUtils
{

  //-- type declarations ---------------------------------------------------------

  public class TEditMask : Elrevia.Delphi.System.TUniqueTypeModifier
  {
    public static System.Type GetImplType()
    {
       // Returns the string type without checking anything else.
       return typeof(string);
    }
  } // TEditMask
} // Elrevia.Vcl.MaskUtils
