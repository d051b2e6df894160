using System.Runtime.InteropServices;

namespace Elrevia.Vcl.Types;

[StructLayout(LayoutKind.Sequential)]
public struct TPoint
{
    public int X;
    public int Y;

    public static TPoint Create(int AX, int AY) => new TPoint { X = AX, Y = AY };

    /// <summary>
    /// The point (-1, -1) marks "no point".
    /// </summary>
    public bool IsInvalid() => X == -1 && Y == -1;

    public override string ToString() => "(" + X + ", " + Y + ")";
}

[StructLayout(LayoutKind.Sequential)]
public struct TSize
{
    public int cx;
    public int cy;
}

[StructLayout(LayoutKind.Sequential)]
public struct TSmallPoint
{
    public short x;
    public short y;

    public static TSmallPoint Create(short AX, short AY) => new TSmallPoint { x = AX, y = AY };
}

/// <summary>
/// A rectangle: Right and Bottom lie just outside it, so an empty rectangle has Right &lt;= Left
/// or Bottom &lt;= Top.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct TRect
{
    public int Left;
    public int Top;
    public int Right;
    public int Bottom;

    public static TRect Create(int ALeft, int ATop, int ARight, int ABottom) => new TRect { Left = ALeft, Top = ATop, Right = ARight, Bottom = ABottom };

    public static TRect Bounds(int ALeft, int ATop, int AWidth, int AHeight) => Create(ALeft, ATop, ALeft + AWidth, ATop + AHeight);

    public TPoint TopLeft { get => TPoint.Create(Left, Top); set { Left = value.X; Top = value.Y; } }
    public TPoint BottomRight { get => TPoint.Create(Right, Bottom); set { Right = value.X; Bottom = value.Y; } }
    public int Width => Right - Left;
    public int Height => Bottom - Top;

    public bool IsEmpty() => Right <= Left || Bottom <= Top;

    public bool Contains(TPoint P) => P.X >= Left && P.X < Right && P.Y >= Top && P.Y < Bottom;

    public TRect GetOffset(int DX, int DY) => Create(Left + DX, Top + DY, Right + DX, Bottom + DY);

    /// <summary>
    /// The overlap of both; an empty overlap gives the all-zero rectangle and false.
    /// </summary>
    public bool GetIntersect(TRect R, out TRect Result)
    {
        Result = Create(System.Math.Max(Left, R.Left), System.Math.Max(Top, R.Top), System.Math.Min(Right, R.Right), System.Math.Min(Bottom, R.Bottom));
        if (Result.IsEmpty()) { Result = default; return false; }
        return true;
    }

    /// <summary>
    /// The smallest rectangle holding both; an empty one is left out. False when both are empty.
    /// </summary>
    public bool GetUnion(TRect R, out TRect Result)
    {
        if (IsEmpty()) Result = R;
        else if (R.IsEmpty()) Result = this;
        else Result = Create(System.Math.Min(Left, R.Left), System.Math.Min(Top, R.Top), System.Math.Max(Right, R.Right), System.Math.Max(Bottom, R.Bottom));
        if (Result.IsEmpty()) { Result = default; return false; }
        return true;
    }

    public bool Equals(TRect R) => Left == R.Left && Top == R.Top && Right == R.Right && Bottom == R.Bottom;
    public override bool Equals(object Obj) => Obj is TRect R && Equals(R);
    public override int GetHashCode() => Left ^ (Top << 8) ^ (Right << 16) ^ (Bottom << 24);

    public static bool Equals(TRect R1, TRect R2) => R1.Equals(R2);
}
