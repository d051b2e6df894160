/*
 * Declares mask character kinds as plain ordinals and mask directives as bit flags that combine.
 */
using System;

namespace Elrevia.Vcl.MaskUtils
{
    public enum TMaskCharType : byte {
        mcNone = 0,
        mcLiteral = 1,
        mcIntlLiteral = 2,
        mcDirective = 3,
        mcMask = 4,
        mcMaskOpt = 5,
        mcFieldSeparator = 6,
        mcField = 7,
    }
    /// <summary>
    /// E.g. reverse direction together with upper case gives 3.
    /// </summary>
    [Serializable, Flags]
    public enum TMaskDirectives : byte
    {
        mdReverseDir = 1,
        mdUpperCase = 2,
        mdLowerCase = 4,
        mdLiteralChar = 8
    }
}
