/*
 * Converts database parameter collections to and from nested variant arrays, writes variant values
 * into unmanaged memory by numeric type code, reads aggregate results out of unmanaged buffers as
 * variants, and lays out constraint-expression records in caller-supplied memory. PackageParams
 * and UnpackParams form a round trip, in which each parameter travels as a four-item array of
 * name, value, data type and parameter type. ParamTypeFromVarType and ParamLenFromVarType share
 * two parallel lookup tables indexed by type code minus two. The static constructor forces the
 * dependent units' class constructors to run before InitializeDbClient.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Vcl.Db;
using Elrevia.Vcl.DBCommon;
using Elrevia.Vcl.DSIntf;
using Elrevia.Vcl.SqlTimSt;
using Elrevia.Vcl.SysUtils;
using Elrevia.Vcl.Variants;

namespace Elrevia.Vcl.DBClient {
  public class Unit {
    /// <summary>
    /// Parallel to ParamTypeSize: the 19 entries cover type codes 2 through 20, so code T reads
    /// entry T - 2.
    /// </summary>
    internal static readonly int[] ParamTypeMap = new int[] {1, 1, 4, 4, 5, 8, 9, 0, 0, 3, 0, 0, 5, 0, 0, 1, 2, 2, 4};
    internal static readonly int[] ParamTypeSize = new int[] {2, 4, 4, 8, 8, 8, 0, 0, 0, 2, 0, 0, 8, 0, 0, 1, 2, 4, 8};
    /// <summary>
    /// Runs each listed unit's class constructor explicitly so their static state exists before
    /// anything here is used, then calls InitializeDbClient last.
    /// </summary>
    static Unit() {
      RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Delphi.System.Unit).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(Windows.Unit).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(ActiveX.Unit).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(SysUtils.Unit).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(Variants.Unit).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(Classes.Unit).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(Db.Unit).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(DBCommon.Unit).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(DSIntf.Unit).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(Midas.Unit).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(SqlTimSt.Unit).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(TypInfo.Unit).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(Contnrs.Unit).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(WinUtils.Unit).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(FMTBcd.Unit).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(Provider.Unit).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(DBConsts.Unit).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(MidConst.Unit).TypeHandle);
      InitializeDbClient();
    }

    /// <summary>
    /// Types is a bit set tested per parameter as 1 &lt;&lt; ordinal, and only ordinals below 8 can
    /// pass. A first pass counts matches so the result array can be sized exactly. If nothing
    /// matches, the result stays Null instead of an empty array. For example, three parameters with
    /// two matching give an array with bounds 0..1.
    /// </summary>
    [return: OleVariant()]
    public static object PackageParams(TParams Params, [DefaultParameterValue(TParamTypes.ptUnknown | TParamTypes.ptInput | TParamTypes.ptOutput | TParamTypes.ptInputOutput | TParamTypes.ptResult)] TParamTypes Types) {
      object Result = OleVariantHelper.op_Implicit(Variants.Unit.Null());
      int J = 0;
      int N = 0;
      int J_ = Params.Count - 1;
      for (J = 0; J <= J_; J++) {
        TParamType LTyp = Params[J].ParamType;
        if (((int)LTyp < 8 ? (int)Types & (1 << (int)LTyp) : 0) != 0) N++;
      }
      if (N > 0) {
        int K = 0;
        Result = OleVariantHelper.op_Implicit(Variants.Unit.VarArrayCreate(new int[]{0, N - 1}, 12));
        int Z = 0;
        int J__ = Params.Count - 1;
        // The second pass repeats the same filter test, so K advances once per match and ends at
        // N.
        for (J = Z; J <= J__; J++) {
          TParam LParam = Params[J];
          TParamType LTyp = LParam.ParamType;
          if (((int)LTyp < 8 ? (int)Types & (1 << (int)LTyp) : 0) != 0) {
            // Data type and parameter type are narrowed to a byte and stored as sbyte;
            // UnpackParams reads them back at indices 2 and 3.
            OleVariantHelper.set_Items(Result, new int[]{K}, OleVariantHelper.op_Implicit(Variants.Unit.VarArrayOf(new object[]{LParam.Name, LParam.Value, (sbyte)(byte)LParam.DataType, (sbyte)(byte)LParam.ParamType})));
            K++;
          }
        }
      }
      return Result;
    }

    /// <summary>
    /// Does nothing unless Source is a non-null array whose first element is itself an array, which
    /// is the shape PackageParams produces. Items are built in a temporary collection and copied
    /// into Dest only after the loop finishes, so a failure part-way through leaves Dest unchanged;
    /// the finally block frees the temporary collection in either case.
    /// </summary>
    public static void UnpackParams([In] [OleVariant()] object Source, TParams Dest) {
      if (!Variants.Unit.VarIsNull(OleVariantHelper.op_Implicit(Source)) && Variants.Unit.VarIsArray(OleVariantHelper.op_Implicit(Source))) {
        if (Variants.Unit.VarIsArray(OleVariantHelper.op_Implicit(OleVariantHelper.get_Items(Source, new int[]{0})))) {
          TParams TempParams = new TParams();
          try {
            int J = 0;
            int N = Variants.Unit.VarArrayHighBound(OleVariantHelper.op_Implicit(Source), 1);
            for (J = 0; J <= N; J++) {
              TParam LParam = TempParams.Add() as TParam;
              object LItem = OleVariantHelper.get_Items(Source, new int[]{J});
              // Items 2 and 3 are optional: a two-element item sets only the name and value, and a
              // three-element item also sets the data type.
              if (Variants.Unit.VarArrayHighBound(OleVariantHelper.op_Implicit(LItem), 1) > 1) {
                int LDataType = VariantHelper.op_Implicit(OleVariantHelper.get_Items(LItem, new int[]{2}));
                LParam.DataType = (TFieldType)(byte)LDataType;
              }
              if (Variants.Unit.VarArrayHighBound(OleVariantHelper.op_Implicit(LItem), 1) > 2) {
                int LParamType = VariantHelper.op_Implicit(OleVariantHelper.get_Items(LItem, new int[]{3}));
                LParam.ParamType = (TParamType)(byte)LParamType;
              }
              LParam.Name = VariantHelper.op_Implicit(OleVariantHelper.get_Items(LItem, new int[]{0}));
              LParam.Value = OleVariantHelper.op_Implicit(OleVariantHelper.get_Items(LItem, new int[]{1}));
            }
            Dest.Assign(TempParams);
          } finally {
            TempParams.Free();
          }
        }
      }
    }

    /// <summary>
    /// Returns false and writes nothing for type codes that are not listed. The casts unbox, so the
    /// boxed value must have exactly the cast type or an InvalidCastException is thrown.
    /// </summary>
    public static bool WriteVariantToPointer([Variant()] object Value, int AType, IntPtr P) {
      double d = default;
      bool Result = true;
      switch (AType) {
        default: {
          Result = false;
        } break;
        case 2: 
        case 18: {
          Marshal.WriteInt16(P, (Int16)Value);
        } break;
        case 3: 
        case 19: {
          Marshal.WriteInt32(P, (int)Value);
        } break;
        case 4: {
          Marshal.Copy(BitConverter.GetBytes((float)Value), 0, P, 4);
        } break;
        case 5: {
          Marshal.WriteInt64(P, BitConverter.DoubleToInt64Bits(VariantHelper.op_Implicit(Value)));
        } break;
        // Booleans are written as a 16-bit 1 or 0.
        case 11: {
          if ((bool)Value) Marshal.WriteInt16(P, (Int16)1); else Marshal.WriteInt16(P, (Int16)0);
        } break;
        // ToOACurrency scales by 10000 into a 64-bit integer, so 1.5 is written as 15000.
        case 14: {
          Marshal.WriteInt64(P, Decimal.ToOACurrency((decimal)VariantHelper.op_Implicit(Value)));
        } break;
        case 17: {
          Marshal.WriteByte(P, (byte)Value);
        } break;
        case 20: {
          Marshal.WriteInt64(P, (long)Value);
        } break;
        // The date-time is converted to milliseconds through a timestamp, then stored as the raw
        // bits of a double. A NaN or infinite result raises OverflowException before anything is
        // written.
        case 7: {
          d = (double)SysUtils.Unit.TimeStampToMSecs(SysUtils.Unit.DateTimeToTimeStamp(VariantHelper.op_Implicit(Value)));
          if (double.IsNaN(d) || double.IsInfinity(d)) throw new OverflowException();
          Marshal.WriteInt64(P, BitConverter.DoubleToInt64Bits(d));
        } break;
      }
      return Result;
    }

    public static int ParamTypeFromVarType(int T) {
      // For example, T = 3 gives ParamTypeMap[1] = 1. Codes outside 2..20 return 0 instead of
      // indexing out of range.
      return T >= 2 && T <= 20 ? ParamTypeMap[T - 2] : 0;
    }

    public static int ParamLenFromVarType(int T) {
      // For example, T = 5 gives ParamTypeSize[3] = 8. Out-of-range codes give 0.
      return T >= 2 && T <= 20 ? ParamTypeSize[T - 2] : 0;
    }

    /// <summary>
    /// The cheap Exclusive and FieldCount checks run first, and the DataSize bytes of Data are
    /// compared only when both match.
    /// </summary>
    internal static bool KeyBuffersEqual(TKeyBuffer B1, TKeyBuffer B2, int DataSize) {
      bool Result = B1.Exclusive == B2.Exclusive && B1.FieldCount == B2.FieldCount;
      if (Result) Result = Db.Unit.BuffersEqual(B1.Data, B2.Data, DataSize);
      return Result;
    }

    /// <summary>
    /// A null array counts as length 0, so null and an empty array compare equal. The method
    /// returns false at the first differing byte.
    /// </summary>
    internal static bool SameBookmarkBits(byte[] BM1, byte[] BM2) {
      bool Result = false;
      if ((BM1 != null ? BM1.Length : 0) == (BM2 != null ? BM2.Length : 0)) {
        int J = 0;
        int N = (BM1 != null ? BM1.Length : 0) - 1;
        for (J = J; J <= N; J++) {
          if (BM1[J] != BM2[J]) return Result;
        }
        Result = true;
      }
      return Result;
    }

    [return: Variant()]
    internal static object AggValueAsVariant(TAggregate Agg, IntPtr Buffer) {
      byte[] TmpBytes = null;
      object Result = null;
      TTimeStamp TmpTS;
      IntPtr TmpPtr;
      switch (Agg.DataType) {
        case TFieldType.ftString: 
        case TFieldType.ftGuid: {
          Result = VariantHelper.op_Implicit(Marshal.PtrToStringAnsi(Buffer));
        } break;
        case TFieldType.ftSmallint: {
          Result = VariantHelper.op_Implicit(Marshal.ReadInt16(Buffer));
        } break;
        case TFieldType.ftInteger: {
          Result = VariantHelper.op_Implicit(Marshal.ReadInt32(Buffer));
        } break;
        case TFieldType.ftBoolean: {
          Result = VariantHelper.op_Implicit(Marshal.ReadInt16(Buffer) != 0);
        } break;
        case TFieldType.ftFloat: {
          Result = VariantHelper.op_Implicit(BitConverter.Int64BitsToDouble(Marshal.ReadInt64(Buffer)));
        } break;
        case TFieldType.ftBCD: {
          // Both BCD cases copy a fixed 34-byte block from Buffer before decoding it.
          TmpBytes = new byte[34];
          Marshal.Copy(Buffer, TmpBytes, 0, TmpBytes != null ? TmpBytes.Length : 0);
          Result = FMTBcd.TBcd.FromBytes(TmpBytes);
        } break;
        // Only a day count is stored, so the time part is set to zero.
        case TFieldType.ftDate: {
          TmpTS.Time = 0;
          TmpTS.Date = Marshal.ReadInt32(Buffer);
          Result = VariantHelper.op_Implicit(SysUtils.Unit.TimeStampToDateTime(TmpTS));
        } break;
        case TFieldType.ftTime: {
          TmpTS.Time = Marshal.ReadInt32(Buffer);
          // Only the time is stored, so a fixed date value is paired with it to build a valid
          // timestamp.
          TmpTS.Date = 693594;
          Result = VariantHelper.op_Implicit(SysUtils.Unit.TimeStampToDateTime(TmpTS));
        } break;
        case TFieldType.ftDateTime: {
          Result = VariantHelper.op_Implicit(SysUtils.Unit.TimeStampToDateTime(SysUtils.Unit.MSecsToTimeStamp(Elrevia.Delphi.System.Unit.bfv(BitConverter.Int64BitsToDouble(Marshal.ReadInt64(Buffer))))));
        } break;
        case TFieldType.ftWideString: {
          // Buffer holds a pointer. The target starts with a 16-bit character count, and the
          // characters follow 2 bytes later.
          TmpPtr = Marshal.ReadIntPtr(Buffer);
          Result = VariantHelper.op_Implicit(Marshal.PtrToStringUni(new IntPtr((long)TmpPtr + 2), (int)Marshal.ReadInt16(TmpPtr)));
        } break;
        case TFieldType.ftTimeStamp: {
          Result = SqlTimSt.Unit.VarSQLTimeStampCreate((TSQLTimeStamp)Marshal.PtrToStructure(Buffer, typeof(TSQLTimeStamp)));
        } break;
        case TFieldType.ftFMTBcd: {
          TmpBytes = new byte[34];
          Marshal.Copy(Buffer, TmpBytes, 0, TmpBytes != null ? TmpBytes.Length : 0);
          Result = FMTBcd.Unit.VarFMTBcdCreate(FMTBcd.TBcd.FromBytes(TmpBytes));
        } break;
        default: {
          Result = Variants.Unit.Null();
        } break;
      }
      return Result;
    }

    /// <summary>
    /// Writes into Mem a header of TSQLExprInfo size, then N message bytes, then the parser's
    /// filter data. On entry Size is the space available, and on return it is the number of bytes
    /// used.
    /// </summary>
    public static void AddSQLExprAttr(TExprParser ExprParser, [In] string ExprText, [In] string ExprErrMsg, [In] string FieldName, int FieldIndex, TConstraintType ConstraintType, bool Required, IntPtr Mem, ref int Size) {
      int Len = Size;
      string S = null;
      int N = 0;
      int Memsz = 0;
      // The supplied message is used for default constraints, or when ExprErrMsg compares
      // different from the empty string. Otherwise a message is composed, and it names the field
      // for field constraints that have a field name.
      if (!(ConstraintType != TConstraintType.ctDefault) || Elrevia.Delphi.System.Unit.bgv(ExprErrMsg, "") != 0) S = ExprErrMsg;
      else if (ConstraintType == TConstraintType.ctField && Elrevia.Delphi.System.Unit.bgv(FieldName, "") != 0) S = SysUtils.Unit.Format("%s %s: %s %s", new object[]{Elrevia.Delphi.System.Unit.bft(typeof(MidConst.Unit), "Elrevia.Vcl.MidConst:SConstraintFailed"), Elrevia.Delphi.System.Unit.bft(typeof(MidConst.Unit), "Elrevia.Vcl.MidConst:SField"), FieldName, ExprText});
      else S = SysUtils.Unit.Format("%s %s", new object[]{Elrevia.Delphi.System.Unit.bft(typeof(MidConst.Unit), "Elrevia.Vcl.MidConst:SConstraintFailed"), ExprText});
      N = S != null ? S.Length : 0;
      Memsz = Marshal.SizeOf(typeof(TSQLExprInfo));
      Len -= Memsz;
      if (N > 0) {
        // When the message does not fit in the space left after the header, it is cut or padded to
        // exactly Len characters, which uses up that space.
        if (N >= Len) {
          if (S == null) S = "";
          S = Len - 1 > S.Length ? S.PadRight(Len - 1) : S.Substring(0, Len - 1);
          S = Len > S.Length ? S.PadRight(Len) : S.Substring(0, Len);
          N = Len;
        } else {
          // When the message fits, N grows by one and S is padded to that length. For example,
          // with Len = 20 and a 5-character message, N becomes 6 and Len drops to 14.
          N++;
          if (S == null) S = "";
          S = N > S.Length ? S.PadRight(N) : S.Substring(0, N);
        }
        Marshal.Copy(Elrevia.Delphi.System.Unit.BytesOf(S), 0, new IntPtr((long)Mem + Memsz), N);
        Len -= N;
      }
      // Header fields are the message length at offset 0, the field index at offset 4, and the
      // Required flag as a byte at offset 8.
      Marshal.WriteInt32(Mem, N);
      Marshal.WriteInt32(Mem, 4, FieldIndex);
      Marshal.WriteByte(Mem, 8, (byte)(Required ? 1 : 0));
      TParserOptions LOptions = TParserOptions.poExtSyntax;
      if (ConstraintType == TConstraintType.ctDefault) LOptions |= TParserOptions.poDefaultExpr;
      if (ConstraintType == TConstraintType.ctRecord) LOptions |= TParserOptions.poUseOrigNames;
      if (Elrevia.Delphi.System.Unit.bgv(FieldName, "") != 0) LOptions |= TParserOptions.poFieldNameGiven;
      // SetExprParams must run before DataSize and FilterData are read, because those describe the
      // parsed expression.
      ExprParser.SetExprParams(ExprText, default(TFilterOptions), LOptions, FieldName);
      // The filter data is clipped to the remaining space, so the copy cannot run past the Size
      // the caller gave.
      if (ExprParser.DataSize < Len) Len = ExprParser.DataSize;
      Marshal.Copy(ExprParser.FilterData, 0, new IntPtr((long)Mem + Memsz + N), Len);
      Size = Len + Memsz + N;
    }

    public static void InitializeDbClient() {
    }
  }
}
