using System;
using Elrevia.Delphi.System;

namespace Elrevia.Vcl.Forms
{
    /// <summary>The options of the form constructor that makes a form without reading its layout; only the default exists.</summary>
    public enum xl : byte
    {
        __n010c8ec51f9f497990a784cda4f941b6 = 0
    }

    /// <summary>The border of a control: none or single (the first two form border styles).</summary>
    [TSubrange]
    public enum TBorderStyle : byte
    {
        MinValue = 0,
        MaxValue = 1,
        bsNone = 0, bsSingle = 1
    }

    public enum TFormBorderStyle : byte { bsNone, bsSingle, bsSizeable, bsDialog, bsToolWindow, bsSizeToolWin }

    public enum TCloseAction : byte { caNone, caHide, caFree, caMinimize }

    public enum TWindowState : byte { wsNormal, wsMinimized, wsMaximized }

    public enum TPosition : byte { poDesigned, poDefault, poDefaultPosOnly, poDefaultSizeOnly, poScreenCenter, poDesktopCenter, poMainFormCenter, poOwnerFormCenter }

    [Flags]
    public enum TFormState : byte { fsCreating = 1, fsVisible = 2, fsShowing = 4, fsModal = 8, fsCreatedMDIChild = 16, fsActivated = 32 }

    public delegate void TCloseEvent(object Sender, ref TCloseAction Action);

    public delegate void TCloseQueryEvent(object Sender, ref bool CanClose);

    public delegate void TExceptionEvent(object Sender, Exception E);
}
