/*
 * Exposes rectangle and point helpers as static functions that forward directly to methods on
 * TRect, TPoint and TSmallPoint. The static constructor sets EmptyRect to all-zero coordinates,
 * then runs the Elrevia.Delphi.System unit's setup before calling InitializeModule.
 */
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Elrevia.Vcl.Types;

public class Unit
{
    /// <summary>
    /// Assigned by the static constructor, which runs before any member of Unit is first used.
    /// </summary>
    public static TRect EmptyRect;

    public static bool EqualRect([In] TRect R1, [In] TRect R2) => R1.Equals(R2);

    public static TRect Rect(int ALeft, int ATop, int ARight, int ABottom) => TRect.Create(ALeft, ATop, ARight, ABottom);

    public static bool PtInRect([In] TRect ARect, [In] TPoint P) => ARect.Contains(P);

    /// <summary>
    /// Both the return value and ARect come straight from TRect.GetIntersect; this wrapper adds no
    /// checks of its own.
    /// </summary>
    public static bool IntersectRect(out TRect ARect, [In] TRect R1, [In] TRect R2) => R1.GetIntersect(R2, out ARect);

    public static bool UnionRect(out TRect ARect, [In] TRect R1, [In] TRect R2) => R1.GetUnion(R2, out ARect);

    public static bool IsRectEmpty([In] TRect ARect) => ARect.IsEmpty();

    /// <summary>
    /// ARect is replaced by the shifted copy, and the method returns true in every case, so the
    /// result carries no information.
    /// </summary>
    public static bool OffsetRect(ref TRect ARect, int DX, int DY)
    {
        ARect = ARect.GetOffset(DX, DY);
        return true;
    }

    public static TRect Bounds(int ALeft, int ATop, int AWidth, int AHeight) => TRect.Bounds(ALeft, ATop, AWidth, AHeight);

    public static TPoint Point(int AX, int AY) => TPoint.Create(AX, AY);

    public static TSmallPoint SmallPoint(short AX, short AY) => TSmallPoint.Create(AX, AY);

    public static bool InvalidPoint([In] TPoint At) => At.IsInvalid();

    static Unit()
    {
        EmptyRect = new TRect { Left = 0, Right = 0, Top = 0, Bottom = 0 };
        // Runs the Elrevia.Delphi.System unit's static constructor first, so its module setup is
        // done before this unit's InitializeModule runs.
        RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Delphi.System.Unit).TypeHandle);
        InitializeModule();
    }

    public static void InitializeModule()
    {
    }
}
