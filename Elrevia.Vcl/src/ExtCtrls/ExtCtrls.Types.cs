using System;
using Elrevia.Delphi.System;

namespace Elrevia.Vcl.ExtCtrls
{
    /// <summary>How a splitter shows the new size while it is dragged.</summary>
    public enum TResizeStyle : byte { rsNone = 0, rsLine = 1, rsUpdate = 2, rsPattern = 3 }

    /// <summary>A splitter asks whether it may resize to NewSize; the handler may change NewSize or refuse.</summary>
    public delegate void TCanResizeEvent(object Sender, ref int NewSize, ref bool Accept);

    /// <summary>A subrange: 1 up to the largest integer.</summary>
    [TSubrange]
    public enum NaturalNumber : int { MinValue = 1, MaxValue = int.MaxValue }

    public enum TBevelShape : byte { bsBox = 0, bsFrame = 1, bsTopLine = 2, bsBottomLine = 3, bsLeftLine = 4, bsRightLine = 5, bsSpacer = 6 }

    public enum TBevelStyle : byte { bsLowered = 0, bsRaised = 1 }
}
