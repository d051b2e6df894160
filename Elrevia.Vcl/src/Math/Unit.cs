/*
 * Supplies numeric range constants, tolerance values, integer min/max helpers and a
 * tolerance-based zero test. The static constructor forces four other units' static initialization
 * to finish before Initialize runs.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Elrevia.Vcl.Math
{
public class Unit
{
  public static readonly float MinSingle = System.Single.MinValue;
  public static readonly float MaxSingle = System.Single.MaxValue;
  public static readonly Double MinDouble = System.Double.MinValue;
  public static readonly Double MaxDouble = System.Double.MaxValue;
  public static readonly Double MinExtended = System.Double.MinValue;
  public static readonly Double MaxExtended = System.Double.MaxValue;
  /// <summary>
  /// One above Int64.MinValue, so the range is symmetric around zero.
  /// </summary>
  public static readonly Int64 MinComp = -9223372036854775807L;
  public static readonly Int64 MaxComp = 9223372036854775807L;

  internal static readonly Double TinyEpsilon = 1e-15;
  internal static readonly Double SmallEpsilon = 1e-12;

  static Unit()
  {
    // Runs these class constructors explicitly and in this order, so those units are initialized
    // before Initialize is called.
    RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Delphi.System.Unit).TypeHandle);
    RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Types.Unit).TypeHandle);
    RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.SysUtils.Unit).TypeHandle);
    RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.SysConst.Unit).TypeHandle);
    Initialize();
  }
public static int Min([In] int A, [In] int B) => global::System.Math.Min(A, B);
public static int Max([In] int A, [In] int B) => global::System.Math.Max(A, B);

public static bool IsZero([In] double A, [DefaultParameterValue(0.0)] double Epsilon)
{
  // A zero Epsilon, including the default, becomes 1e-12; for example, IsZero(5e-13) gives 5e-13
  // <= 1e-12, which is true.
  if (Epsilon == 0.0) Epsilon = SmallEpsilon;
  double a;
  // A NaN or infinite A throws OverflowException instead of returning false; a negative Epsilon
  // makes every finite A return false.
  return (!double.IsNaN(a = global::System.Math.Abs(A)) && !double.IsInfinity(a) ? a : throw new System.OverflowException()) <= Epsilon;
}

public static void Initialize()
{}
}
}
