/*
 * Declares printer enums; TPrinterCapabilities sets bit 1 << the TPrinterCapability ordinal, so
 * pcCollation 2 becomes 4.
 */
using System;
using Elrevia.Delphi;

namespace Elrevia.Vcl.Printers
{
    [Serializable, Flags]
    public enum TPrinterCapabilities : byte { pcCopies = 1, pcOrientation = 2, pcCollation = 4 }
    public enum TPrinterCapability : byte { pcCopies = 0, pcOrientation = 1, pcCollation = 2 }
    public enum TPrinterOrientation : byte { poPortrait = 0, poLandscape = 1 }
    public enum TPrinterState : byte { psNoHandle = 0, psHandleIC = 1, psHandleDC = 2 }
}
