/*
 * Declares support contracts for the runtime layer: finding a class member by name, opening and
 * closing text devices, a 16-bit boolean range, a line-break style choice, and delegates for
 * finalizing, freeing instances and naming classes.
 */
using Elrevia.Delphi;
using Elrevia.Delphi.System;
using Elrevia.Vcl;
using Elrevia.Vcl.Graphics;
using Elrevia.Vcl.Messages;
using Elrevia.Vcl.Windows;
using static Elrevia.Delphi.System.Unit;
using System;
using System.Runtime.InteropServices;

namespace Elrevia.Delphi.System
{
    public interface IProxySystemSupport { 
        bool GetMethodAddress(DelphiClass AClass, [In] string AName, out global::System.Reflection.MemberInfo ACode);
    }
    public interface ITextDeviceFactory { 
        int Open(Elrevia.Delphi.System.Text t, ushort Mode);
        int Close(Elrevia.Delphi.System.Text t);
    }
    /// <summary>
    /// The two named values are 0 and -1 of a signed 16-bit type.
    /// </summary>
    [TSubrange]
    public enum WordBool : short { MinValue = 0, MaxValue = -1 }
    public enum TTextLineBreakStyle : byte { tlbsLF = 0, tlbsCRLF = 1 }
    public delegate void _FinalizeHandler();
    public delegate void TVCLFreeNotify(object AInstance);
    public delegate string TVCLGetClassName(global::System.Type AType, string ASuggestedName);
}
