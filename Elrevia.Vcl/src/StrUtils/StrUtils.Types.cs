/*
 * Declares a text comparison delegate and a subrange enum bounded by 1 and 2147483647.
 */
using Elrevia.Delphi.System;

namespace Elrevia.Vcl.StrUtils
{
    public delegate bool TCompareTextProc(string AText, string AOther);
    [TSubrange]
    public enum TSoundexLength : uint {
        MinValue = 1,
        LENGTH4 = 4,
        MaxValue = 2147483647,
    }
}
