using System;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;
using Elrevia.Vcl.DateUtils;
using Elrevia.Vcl.DBConsts;
using Elrevia.Vcl.Math;
using Elrevia.Vcl.SysUtils;
using Elrevia.Vcl.Variants;

namespace Elrevia.Vcl.SqlTimSt
{

  //-- type declarations ---------------------------------------------------------

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct TSQLTimeStamp: IComparable, IConvertible
  {
    /// <summary>
    /// Field order and sizes fix a 16-byte layout with no padding under Pack=1: Year at 0, Month 2,
    /// Day 4, Hour 6, Minute 8, Second 10, Fractions 12. ToBytes and FromBytes depend on these
    /// offsets.
    /// </summary>
    public short Year;
    public ushort Month;
    public ushort Day;
    public ushort Hour;
    public ushort Minute;
    public ushort Second;
    public uint Fractions;

    //-- Class Methods - Private ---------------------------------------------------

    private static void AdjustMonths(ref TSQLTimeStamp AValue, bool Reverse)
    {
      // Repeats until Month is within 1..12, moving Year by one step on each pass. The step sizes
      // come from the Unit tables, selected by Reverse.
      while ((AValue.Month < 1) || (AValue.Month > 12))
      {
        AValue.Year = (short)(AValue.Year + Unit.IncrementAmount[Reverse ? 1 : 0]);
        AValue.Month = (ushort)(AValue.Month + Unit.AdjustMonthAmt[Reverse ? 1 : 0]);
      }
    }

    private static void AdjustDays(ref TSQLTimeStamp AValue, bool Reverse)
    {
      // DaysInMonth is read again after each pass because the month, and possibly the year, has
      // changed. Surplus days are carried across one month at a time: forward the old month's
      // length is taken off, backward (a day that went below 1) the length of the month stepped
      // back to is added.
      for(int DaysInMonth = NDaysInMonth(AValue); ((AValue.Day < 1) || (AValue.Day > DaysInMonth)); DaysInMonth = NDaysInMonth(AValue))
      {
        bool Back = Reverse && (short)AValue.Day < 1;
        AValue.Month = (ushort)(AValue.Month + Unit.IncrementAmount[Back ? 1 : 0]);
        // The month step can push Month outside 1..12, so it is normalized before the next day
        // count is read.
        AdjustMonths(ref AValue, Back);
        if (Back) AValue.Day = (ushort)(AValue.Day + (ushort)NDaysInMonth(AValue));
        else AValue.Day = (ushort)(AValue.Day - (ushort)DaysInMonth);
      }
    }

    private static void AdjustHours(ref TSQLTimeStamp AValue, bool Reverse)
    {
      while ((AValue.Hour > 23) || (AValue.Hour < 0))
      {
        AValue.Day = (ushort)(AValue.Day + Unit.IncrementAmount[Reverse ? 1 : 0]);
        AValue.Hour = (ushort)(AValue.Hour + Unit.AdjustHoursAmt[Reverse ? 1 : 0]);
        // Moving Day can overflow the month, so days are normalized again before the hour is
        // tested.
        AdjustDays(ref AValue, Reverse);
      }
    }

    private static void AdjustMinutes(ref TSQLTimeStamp AValue, bool Reverse)
    {
      while ((AValue.Minute > 59) || (AValue.Minute < 0))
      {
        AValue.Hour = (ushort)(AValue.Hour + Unit.IncrementAmount[Reverse ? 1 : 0]);
        AValue.Minute = (ushort)(AValue.Minute + Unit.AdjustMinutesAmt[Reverse ? 1 : 0]);
        // Each carry cascades upward through hours, days and months before the minute is tested
        // again.
        AdjustHours(ref AValue, Reverse);
      }
    }

    private static void AdjustSeconds(ref TSQLTimeStamp AValue, bool Reverse)
    {
      while ((AValue.Second > 59) || (AValue.Second < 0))
      {
        AValue.Minute = (ushort)(AValue.Minute + Unit.IncrementAmount[Reverse ? 1 : 0]);
        AValue.Second = (ushort)(AValue.Second + Unit.AdjustSecondsAmt[Reverse ? 1 : 0]);
        // Each carry cascades upward, so a single pass here can roll the value over into the next
        // year.
        AdjustMinutes(ref AValue, Reverse);
      }
    }
    private static void AdjustDate(ref TSQLTimeStamp AValue, bool Reverse)
    {
      // Both directions fix months first, so that the days-in-month lookup sees a month within
      // 1..12, then each finer field; a carry or borrow cascades into the coarser ones.
      AdjustMonths(ref AValue, Reverse);
      AdjustDays(ref AValue, Reverse);
      AdjustHours(ref AValue, Reverse);
      AdjustMinutes(ref AValue, Reverse);
      AdjustSeconds(ref AValue, Reverse);
    }

    private static bool IsTimeStampValid([In]TSQLTimeStamp AValue)
    {
      // Only upper bounds are tested. The checked cast throws OverflowException for a negative
      // Year.
      if (!((AValue.Month > 12) || (AValue.Day > DateUtils.Unit.DaysInAMonth(checked((ushort)AValue.Year), AValue.Month)) ||
        ((AValue.Hour > 23) || (AValue.Minute > 59) || (AValue.Second > 59))))
        return true;
      return false;
    }

    private static int NDaysInMonth([In]TSQLTimeStamp AValue)
    {
      return DateUtils.Unit.DaysInAMonth(checked((ushort)AValue.Year), AValue.Month);
    }

    //-- Constructors -------------------------------------------------------------------

    /// <summary>
    /// Days constructor
    /// </summary>
    /// <param name="AValue"></param>
    public TSQLTimeStamp([In]short AValue)
    {
      // All fields except Day stay zero.
      this = new TSQLTimeStamp();
      Day = checked((ushort)AValue);
    }

    /// <summary>
    /// Days constructor
    /// </summary>
    /// <param name="AValue"></param>
    public TSQLTimeStamp([In]int AValue)
    {
      this = new TSQLTimeStamp();
      Day = checked((ushort)AValue);
    }

    //-- TDateTime Constructor ------------------------------------------------------------
    public TSQLTimeStamp([In]TDateTime AValue) { this = (TSQLTimeStamp)(AValue); }

    //-- Class Methods - Public ---------------------------------------------------

    /// <summary>
    /// FromBytes:
    /// </summary>
    /// <param name="AValue"></param>
    /// <returns></returns>
    public static TSQLTimeStamp FromBytes([In]byte[] AValue)
    {
      TSQLTimeStamp tempVar = new TSQLTimeStamp();
      // Reads the 16-byte layout in BitConverter's platform byte order. An array shorter than 16
      // bytes makes BitConverter throw an ArgumentException.
      tempVar.Year = BitConverter.ToInt16(AValue, 0);
      tempVar.Month = BitConverter.ToUInt16(AValue, 2);
      tempVar.Day = BitConverter.ToUInt16(AValue, 4);
      tempVar.Hour = BitConverter.ToUInt16(AValue, 6);
      tempVar.Minute = BitConverter.ToUInt16(AValue, 8);
      tempVar.Second = BitConverter.ToUInt16(AValue, 10);
      tempVar.Fractions = BitConverter.ToUInt32(AValue, 12);
      return tempVar;
    }

    /// <summary>
    /// ToBytes:
    /// </summary>
    /// <param name="AValue"></param>
    /// <returns></returns>
    public static byte[] ToBytes([In]TSQLTimeStamp AValue)
    {
      byte[] Result = null;
      // With Pack=1 this is 16 bytes, matching the offsets written below.
      uint vSize = (uint) Marshal.SizeOf(typeof(TSQLTimeStamp));
      Result = new byte[vSize];
      Array.Copy(BitConverter.GetBytes(AValue.Year), 0, Result, 0, 2);
      Array.Copy(BitConverter.GetBytes(AValue.Month), 0, Result, 2, 2);
      Array.Copy(BitConverter.GetBytes(AValue.Day), 0, Result, 4, 2);
      Array.Copy(BitConverter.GetBytes(AValue.Hour), 0, Result, 6, 2);
      Array.Copy(BitConverter.GetBytes(AValue.Minute), 0, Result, 8, 2);
      Array.Copy(BitConverter.GetBytes(AValue.Second), 0, Result, 10, 2);
      Array.Copy(BitConverter.GetBytes(AValue.Fractions), 0, Result, 12, 4);
      return Result;
    }

    /// <summary>
    /// FromObject: Use a variant and determine if is one of the types we can
    ///  convert to TSQLTimeStamp. If not, try to convert it from a double.
    /// </summary>
    /// <param name="AObject"></param>
    /// <returns></returns>
    public static TSQLTimeStamp FromObject(Object AObject)
    {
      TSQLTimeStamp Result = new TSQLTimeStamp();
      // Order matters: null gives Empty, exact types convert directly, and only then is text
      // parsed.
      if (AObject == null)
        Result = Empty();
      else if (AObject is TSQLTimeStamp)
        Result = (TSQLTimeStamp)AObject;
      else if (AObject is DateTime)
        Result = (DateTime)AObject;
      else if (AObject is TDateTime)
        Result = (TDateTime)AObject;
      else if (AObject is string)
      {
        double DblRes;
        // Numeric text is tried first, so "2" is read as a day count rather than as a date.
        if (SysUtils.Unit.TryStrToFloat(AObject.ToString(), out DblRes))
          Result = (TDateTime)DblRes;
        else
        {
          TDateTime DTRes;
          if (SysUtils.Unit.TryStrToDateTime(AObject.ToString(), out DTRes))
            Result = DTRes;
          else
          {
            bool BoolRes;
            // Boolean text maps through the table: true becomes -1.0 and false becomes 0.0.
            if (SysUtils.Unit.TryStrToBool(AObject.ToString(), out BoolRes, false))
              Result = (TDateTime)BooleanToDoubleTable.CBooleanToDouble[BoolRes ? 1 : 0];
            else
              Result = (TDateTime)Convert.ToDouble(AObject);
          }
        } // Else Parse numeric
      } // Else Parse String
      else // Otherwise cast it from a double conversion
      {
        try
        {
          // Anything convertible to double is treated as a day count.
          Result = (TDateTime)Convert.ToDouble(AObject);
        }
        catch (System.Exception)
        {
          // Falls back to text parsing, which throws EConvertError when the text cannot be parsed.
          Result = Parse(Convert.ToString(AObject));
        }
        
      }
      return Result;
    }

    /// <summary>
    /// DayOfWeek: Returns the day of the week of this timestamp
    /// </summary>
    /// <returns></returns>
    public int DayOfWeek()
    {
      return SysUtils.Unit.DayOfWeek(this);
    }

    /// <summary>
    /// Validate: Determine if the timestamp is valid and raise an exception if not.
    /// </summary>

    public void Validate()
    {
      // An all-zero date and time passes as empty. Fractions takes no part in validation.
      if ((Year + Month + Day + Hour + Minute + Second) > 0)
      {
        // Once any field is nonzero, a zero Year, Month or Day is rejected. For example, 0/0/0
        // 10:00 throws.
        if (((Year + Month + Day) <= 0) || (Year == 0) || (Month == 0) || (Day == 0) || 
          (Month > 31) || (Day > DateUtils.Unit.DaysInAMonth(checked((ushort)(Year)), Month)))
          throw new EConvertError(DBConsts.Unit.SInvalidSqlTimeStamp);
        // Time ranges are checked only when some time field is nonzero.
        if (((Hour + Minute + Second) > 0) && ((Hour > 23) || (Second > 59) || (Minute > 59)))
          throw new EConvertError(DBConsts.Unit.SInvalidSqlTimeStamp);
      }
    }

    //-- Helper & Conversion Functions -------------- ------------------------------------

    /// <summary>
    /// Minvalue: return the mininum allowable date (Jan 1, 100)
    /// </summary>
    public static TSQLTimeStamp MinValue()
    {
      TSQLTimeStamp Result = new TSQLTimeStamp();
      Result.Year = 100; Result.Month = 1; Result.Day = 1; Result.Hour = 0; Result.Minute = 0; Result.Second = 0; Result.Fractions = 0;
      return Result;
    }

    /// <summary>
    /// MaxValue: return the maximum allowable date (Dec 31, 9999)
    /// </summary>
    public static TSQLTimeStamp MaxValue()
    {
      TSQLTimeStamp Result = new TSQLTimeStamp();
      Result.Year = 9999;
      Result.Month = 12;
      Result.Day = 31;
      Result.Hour = 23;
      Result.Minute = 59;
      Result.Second = 59;
      // Fractions is capped at 999, consistent with the millisecond use in the DateTime
      // conversions.
      Result.Fractions = 999;
      return Result;
    }

    /// <summary>
    /// Parse: 
    /// </summary>
    /// <param name="AText"></param>
    /// <returns></returns>
    public static TSQLTimeStamp Parse([In]string AText)
    {
      return Parse(AText, null);
    }

    /// <summary>
    /// Parse: 
    /// </summary>
    /// <param name="AText"></param>
    /// <param name="AProvider"></param>
    /// <returns></returns>
    public static TSQLTimeStamp Parse([In]string AText, [In] IFormatProvider AProvider)
    {
      TSQLTimeStamp SQLTimeStamp = new TSQLTimeStamp();
      if (!TryParse(AText, ref SQLTimeStamp))
        throw new EConvertError(DBConsts.Unit.SCouldNotParseTimeStamp);
      return SQLTimeStamp;
    }

    /// <summary>
    /// TryParse: 
    /// </summary>
    /// <param name="AValue"></param>
    /// <param name="SQLTimeStamp"></param>
    /// <returns></returns>
    public static bool TryParse([In]string AValue, ref TSQLTimeStamp SQLTimeStamp)
    {
      bool Result;
      TDateTime TempDateTime;
      // The parsed value must also satisfy IsTimeStampValid. On any failure SQLTimeStamp becomes
      // Empty, never a partial value.
      Result = SysUtils.Unit.TryStrToDateTime(AValue, out TempDateTime);
      if (Result)
      {
        SQLTimeStamp = TempDateTime;
        Result = IsTimeStampValid(SQLTimeStamp);
      }
      if (!Result)
        SQLTimeStamp = Empty();
      return Result;
    }

    /// <summary>
    /// ToString: Delphi uses the conversion operators for this.
    /// </summary>
    public override string ToString()
    {
      return ToString((IFormatProvider)null);
    }

    /// <summary>
    /// ToString: This version allows a specific Delphi style format string
    ///  to be used to convert the connte to a string. For example: dddd, dd mmm yyyy hh:nn
    ///  would convert it to: Tuesday, 09 Aug 2011 16:30
    /// </summary>
    public string ToString([In]string Format)
    {
      string Result = default;
      // An empty or null format falls back to the provider-based text.
      if (string.IsNullOrEmpty(Format))
        Result = ToString((IFormatProvider)null);
      else
        SysUtils.Unit.DateTimeToString(ref Result, Format, this);
      return Result;
    }

    //-- Binary Operators ---------------------------------------------------------------

    /// <summary>
    /// Compare: Compares 2 TSQLTimeStamps, result is less than, greater than or equal zero.
    /// </summary>
    public static int Compare([In]TSQLTimeStamp Left, [In]TSQLTimeStamp Right)
    {
      // Compares field by field, most significant first. Differences of 16-bit fields always fit
      // in int.
      int Result = Left.Year - Right.Year;
      if (Result == 0)
      {
        Result = Left.Month - Right.Month;
        if (Result == 0)
        {
          Result = Left.Day - Right.Day;
          if (Result == 0)
          {
            Result = Left.Hour - Right.Hour;
            if (Result == 0)
            {
              Result = Left.Minute - Right.Minute;
              if (Result == 0)
              {
                Result = Left.Second - Right.Second;
                if (Result == 0)
                  Result = Left.Fractions.CompareTo(Right.Fractions);
              }
            }
          }
        }
      }
      return Result;
    }

    /// <summary>
    /// Equals: Compare 2 records, member by member
    /// </summary>
    public static bool Equals([In]TSQLTimeStamp Left, [In]TSQLTimeStamp Right)
    {
      // Exact field equality, with no tolerance.
      return Left == Right;
    }

    /// <summary>
    /// Equals: Compare Object to this
    /// </summary>
    public override bool Equals(Object AValue)
    {
      return (AValue is TSQLTimeStamp) && (this == (TSQLTimeStamp)AValue);
    }

    /// <summary>
    /// IsEmpty: Compares object to Empty
    /// </summary>
    public bool IsEmpty()
    {
      // Empty is the all-zero value, so only a fully zeroed timestamp counts as empty.
      return this == Empty();
    }

    /// <summary>
    /// Empty: Converts null
    /// </summary>
    public static TSQLTimeStamp Empty()
    {
      TSQLTimeStamp Result = new TSQLTimeStamp();
      return Result;
    }

    //-- Operator Overloads -------------------------------------------------------------

    /// <summary>
    /// op_Trunc - Converts the TSQLTimeStamp to a long integer which corresponds to the 
    ///  number of days this TSQLTimeStamp represents between Dec 30, 1899 to the day of
    ///  this timestamp. This value isn't compatable with the OADATE100 format since that
    ///  format counts forward from January 1, 100 and includes a leap year in 100 which
    ///  is wrong since it is not divisible by 400.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public static long op_Trunc([In]TSQLTimeStamp Value)
    {
      // Goes through the implicit TDateTime conversion, so Empty yields day 0.
      return TDateTime.op_Trunc(Value); // Let TDateTime op_trunc do this work
    }
    

    /// <summary>
    /// op_Addition: Adds 2 SQLTimeStamps, adjusts for rollover.
    /// </summary>
    public static TSQLTimeStamp operator +([In]TSQLTimeStamp Left, [In]TSQLTimeStamp Right)
    {
      TSQLTimeStamp Result = new TSQLTimeStamp();
      // Adds field by field and then normalizes. For example, Jan 31 plus Day 1 gives Day 32,
      // which is carried to Feb 1. Checked casts throw OverflowException on out-of-range sums.
      int ResInt = Left.Year + Right.Year; Result.Year = checked((short)(ResInt));

      uint ResUInt = (uint)Left.Month + Right.Month; Result.Month = checked((ushort)(ResUInt));
      ResUInt = (uint)Left.Day + Right.Day; Result.Day = checked((ushort)(ResUInt));
      ResUInt = (uint)Left.Hour + Right.Hour; Result.Hour = checked((ushort)(ResUInt));
      ResUInt = (uint)Left.Minute + Right.Minute; Result.Minute = checked((ushort)(ResUInt));
      ResUInt = (uint)Left.Second + Right.Second; Result.Second = checked((ushort)(ResUInt));

      // Fractions is summed but never carried into Second.
      uint ResUInt32 = checked(Left.Fractions + Right.Fractions);
      Result.Fractions = ResUInt32; // unsigned

      // Normalization runs only after every field is summed, so carries see the complete totals.
      AdjustDate(ref Result, false);
      return Result;
    }

    /// <summary>
    /// op_Subtraction: Subtract two TSQLTimestamps. Adjusts for rollover.
    /// </summary>
    public static TSQLTimeStamp operator -([In]TSQLTimeStamp Left, [In]TSQLTimeStamp Right)
    {
      TSQLTimeStamp Result = new TSQLTimeStamp();
      TSQLTimeStamp Result1;
      // Subtracts field by field and then normalizes in reverse direction. A negative month, day
      // or time difference wraps in its 16-bit field, and the reverse normalization borrows it
      // back; the checked casts of Year and Fractions throw OverflowException when out of range.
      int ResInt = Left.Year - Right.Year; Result1.Year = checked((short)(ResInt));

      ResInt = Left.Month - Right.Month; Result1.Month = unchecked((ushort)(ResInt));
      ResInt = Left.Day - Right.Day; Result1.Day = unchecked((ushort)(ResInt));
      ResInt = Left.Hour - Right.Hour; Result1.Hour = unchecked((ushort)(ResInt));
      ResInt = Left.Minute - Right.Minute; Result1.Minute = unchecked((ushort)(ResInt));
      ResInt = Left.Second - Right.Second; Result1.Second = unchecked((ushort)(ResInt));

      long ResInt32 = (long)Left.Fractions - Right.Fractions;
      Result1.Fractions = checked((uint)(ResInt32));

      Result = Result1;

      AdjustDate(ref Result, true);
      return Result;
    }

    /// <summary>
    /// op_Equality: Compares timestamps for equality with no fuzzyness.
    /// </summary>
    public static bool operator ==([In]TSQLTimeStamp Left, [In]TSQLTimeStamp Right)
    {
      bool Result = false;
      if ((Left.Year == Right.Year) && (Left.Month == Right.Month) && (Left.Day == Right.Day) &&
        (Left.Hour == Right.Hour) && (Left.Minute == Right.Minute) && (Left.Second == Right.Second)
        && (Left.Fractions == Right.Fractions))
        Result = true;
      return Result;
    }

    /// <summary>
    /// op_Inequality: Compares 2 timestamps for inequality with no fuzzyness.
    /// </summary>
    public static bool operator !=([In]TSQLTimeStamp Left, [In]TSQLTimeStamp Right)
    {
      return ! (Left == Right);
    }

    /// <summary>
    /// op_LessThan: Less than comparison for 2 timestamps - no fuzzyness
    /// </summary>
    public static bool operator <([In]TSQLTimeStamp Left, [In]TSQLTimeStamp Right)
    {
      return Compare(Left, Right) < 0;
    }

    /// <summary>
    /// op_LessEqualThan: Less than or equal to comparison for 2 timestamps - no fuzzyness
    /// </summary>
    public static bool operator <=([In]TSQLTimeStamp Left, [In]TSQLTimeStamp Right)
    {
      return Compare(Left, Right) <= 0;
    }

    /// <summary>
    /// op_GreaterThan: Greater than comparison for 2 timestamps - no fuzzyness
    /// </summary>
    public static bool operator >([In]TSQLTimeStamp Left, [In]TSQLTimeStamp Right)
    {
      return Compare(Left, Right) > 0;
    }

    /// <summary>
    /// op_LessThanOrEqualTo: Greater than or equal to comparison for 2 timestamps - no fuzzyness
    /// </summary>
    public static bool operator >=([In]TSQLTimeStamp Left, [In]TSQLTimeStamp Right)
    {
      return Compare(Left, Right) >= 0;
    }

    /// <summary>
    /// Days constructor
    /// </summary>
    public static implicit operator TSQLTimeStamp([In]int AValue)
    {
      // An integer is treated as a TDateTime day count.
      return (TDateTime)AValue;
    }

    /// <summary>
    /// Days constructor
    /// </summary>
    public static implicit operator TSQLTimeStamp([In]long AValue)
    {
      // A long is likewise treated as a TDateTime day count.
      return (TDateTime)AValue;
    }

    /// <summary>
    /// Converts a DotNet DateTime record to a TSQLTimeStamp.
    /// </summary>
    public static implicit operator TSQLTimeStamp([In]DateTime AValue)
    {
      TSQLTimeStamp Result = new TSQLTimeStamp();
      // Checked casts throw OverflowException if a component does not fit its field.
      int ResInt = AValue.Year; Result.Year = checked((short)(ResInt));

      int ResInt32 = AValue.Month; Result.Month = checked((ushort)(ResInt32));
      ResInt32 = AValue.Day; Result.Day = checked((ushort)(ResInt32));
      ResInt32 = AValue.Hour; Result.Hour = checked((ushort)(ResInt32));
      ResInt32 = AValue.Minute; Result.Minute = checked((ushort)(ResInt32));
      ResInt32 = AValue.Second; Result.Second = checked((ushort)(ResInt32));

      // In this conversion Fractions holds milliseconds, 0..999.
      int ResInt321 = AValue.Millisecond; Result.Fractions = checked((uint)(ResInt321));
      return Result;
    }

    /// <summary>
    /// Converts a TDateTime value to a TSQLTimestamp
    /// </summary>
    /// <param name="AValue"></param>
    public static implicit operator TSQLTimeStamp([In]TDateTime AValue)
    {
      TSQLTimeStamp Result = new TSQLTimeStamp();
      ushort L1;
      ushort L2;
      // Year is decoded into an unsigned temporary and then cast with a range check. L2 becomes
      // Fractions.
      TDateTime.DecodeDateTime(AValue, out L1, out Result.Month, out Result.Day, out Result.Hour, out Result.Minute, out Result.Second, out L2);
      Result.Year = checked((short)(L1));
      Result.Fractions = L2;
      return Result;
    }

    /// <summary>
    /// Converts a Variant value to a TSQLTimestamp
    /// </summary>
    /// <param name="AValue"></param>
    [System.Runtime.CompilerServices.SpecialName]
    public static TSQLTimeStamp op_Implicit([In][Variant]object AValue)
    {
      TSQLTimeStamp Result = new TSQLTimeStamp();
      // Any other value goes through its text form. Unparsable text throws InvalidCastException.
      if (AValue is TSQLTimeStamp)
        Result = (TSQLTimeStamp)AValue;
      else
        if (!TryParse(Convert.ToString(AValue), ref Result))
        throw new InvalidCastException();
      return Result;
    }

    /// <summary>
    /// Converts a TSQLTimeStamp to a DotNet DateTime
    /// </summary>
    /// <param name="AValue"></param>
    public static implicit operator DateTime([In]TSQLTimeStamp AValue)
    {
      // The DateTime constructor throws ArgumentOutOfRangeException for Empty, because its fields
      // are zero, and for Fractions above 999.
      return new DateTime((int)(AValue.Year), (int)(AValue.Month), (int)(AValue.Day), (int)(AValue.Hour), 
        (int)(AValue.Minute), (int)(AValue.Second), checked((int)(AValue.Fractions)));
    }

    /// <summary>
    /// Converts a TSQLTimeStamp to a TDateTime
    /// </summary>
    /// <param name="AValue"></param>
    public static implicit operator TDateTime([In]TSQLTimeStamp AValue)
    {
      // Empty maps to day 0 instead of being constructed, since all-zero fields are not a valid
      // date.
      if (AValue.IsEmpty())
        return (TDateTime)0;
      else
        return new TDateTime((int)(AValue.Year), (int)(AValue.Month), (int)(AValue.Day), (int)(AValue.Hour), 
          (int)(AValue.Minute), (int)(AValue.Second), checked((int)(AValue.Fractions)));
    }

    /// <summary>
    /// Converts a TSQLTimestamp to an integer for database storage.
    /// </summary>
    /// <param name="AValue"></param>
    public static explicit operator int([In]TSQLTimeStamp AValue)
    {
      long ResLongInt = (long)(op_Trunc(AValue));
      // Checked, so a day count beyond int range throws OverflowException.
      return checked((int)(ResLongInt));
    }

    /// <summary>
    /// Converts a TSQLTimestamp to a long integer for database storage.
    /// </summary>
    /// <param name="AValue"></param>
    public static explicit operator long([In]TSQLTimeStamp AValue)
    {
      return (long)(op_Trunc(AValue));
    }

    //-- Interface Implementations -------------------------------------------------

    /// <summary>
    /// CompareTo: IComparable.CompareTo
    /// </summary>
    public int CompareTo(object Right)
    {
      TSQLTimeStamp AValue;
      // Values that are not timestamps are converted through FromObject, so strings and numbers
      // can be compared.
      if (Right is TSQLTimeStamp)
        AValue = (TSQLTimeStamp)Right;
      else
        AValue = FromObject(Right);
      return Compare(this, AValue);
    }

    /// <summary>
    /// GetTypeCode: IConvertible.GetTypeCode
    /// </summary>
    public TypeCode GetTypeCode()
    {
      return TypeCode.Object;
    }

    /// <summary>
    /// ToBoolean: IConvertible.ToBoolean
    /// </summary>
    public bool ToBoolean(IFormatProvider AProvider)
    {
      // True for any nonzero OLE date value.
      return !Math.Unit.IsZero(this.ToDouble(AProvider), 0.0);
    }

    /// <summary>
    /// ToByte: IConvertible.ToByte
    /// </summary>
    public byte ToByte(IFormatProvider AProvider)
    {
      // Each integer conversion truncates the OLE date, then range-checks it against the target
      // type.
      long Temp = checked((long)ToDouble(AProvider));
      return checked((byte)(Temp));
    }

    /// <summary>
    /// ToChar: IConvertible.ToChar
    /// </summary>
    public char ToChar(IFormatProvider AProvider)
    {
      // Returns only the first character of the text form.
      return this.ToString(AProvider)[0];
    }

    /// <summary>
    /// ToDateTime: IConvertible.ToDateTime
    /// </summary>
    public DateTime ToDateTime(IFormatProvider AProvider)
    {
      // Empty maps to MinValue's date rather than throwing.
      if (this.IsEmpty())
        return DateTime.FromOADate(MinValue().ToDouble(AProvider));
      else
        return new DateTime(Year, Month, Day, Hour, Minute, Second, checked((int)(Fractions)));
    }

    /// <summary>
    /// ToDecimal: IConvertible.ToDecimal
    /// </summary>
    public decimal ToDecimal(IFormatProvider AProvider)
    {
      return new decimal(ToDateTime(AProvider).ToOADate());
    }

    /// <summary>
    /// ToDouble: IConvertible.ToDouble
    /// </summary>
    public double ToDouble(IFormatProvider AProvider)
    {
      // The OLE date comes from the DateTime produced by ToDateTime, so Empty yields MinValue's
      // number.
      return Convert.ToDouble(ToDateTime(AProvider).ToOADate());
    }

    /// <summary>
    /// ToInt16: IConvertible.ToInt16
    /// </summary>
    public short ToInt16(IFormatProvider AProvider)
    {
      long Temp = checked((long)ToDouble(AProvider));
      return checked((short)(Temp));
    }

    /// <summary>
    /// ToInt32: IConvertible.ToInt32
    /// </summary>
    public int ToInt32(IFormatProvider AProvider)
    {
      long Temp = checked((long)ToDouble(AProvider));
      return checked((int)(Temp));
    }

    /// <summary>
    /// ToInt64: IConvertible.ToInt64
    /// </summary>
    public long ToInt64(IFormatProvider AProvider)
    {
      return checked((long)ToDouble(AProvider));
    }

    /// <summary>
    /// ToSByte: IConvertible.ToSByte
    /// </summary>
    public sbyte ToSByte(IFormatProvider AProvider)
    {
      long Temp = checked((long)ToDouble(AProvider));
      return checked((sbyte)(Temp));
    }

    /// <summary>
    /// ToSingle: IConvertible.ToSingle
    /// </summary>
    public float ToSingle(IFormatProvider AProvider) { float Result; bool TestResult = !float.IsInfinity(Result = (float)ToDouble(AProvider)) && !float.IsNaN(Result); return TestResult ? Result : throw new OverflowException(); }

    /// <summary>
    /// ToString: IConvertible.ToString.
    /// </summary>
    public string ToString(IFormatProvider AProvider)
    {
      // A value at exact midnight with no fractions uses DateTime formatting. All other values use
      // DateTimeToStr.
      if (((Hour + Minute + Second + Fractions) > 0))
        return SysUtils.Unit.DateTimeToStr(this, AProvider);
      else
        return ToDateTime(AProvider).ToString(AProvider);
    }

    /// <summary>
    /// ToType: IConvertible.ToType
    /// </summary>
    public object ToType(Type AType, IFormatProvider AProvider)
    {
      // Object targets return the boxed value itself.
      object Result = this;
      switch (Type.GetTypeCode(AType))
      {
        case TypeCode.Boolean: { Result = ToBoolean(AProvider); break; }
        case TypeCode.Byte: { Result = ToByte(AProvider); break; }
        case TypeCode.Char: { Result = ToChar(AProvider); break; }
        case TypeCode.DateTime: { Result = (ToDateTime(AProvider)); break; }
        case TypeCode.Decimal: { Result = (ToDecimal(AProvider)); break; }
        case TypeCode.Double: { Result = (ToDouble(AProvider)); break; }
        // The Empty type code yields null.
        case TypeCode.Empty: { Result = null; break; }
        case TypeCode.Int16: { Result = (ToInt16(AProvider)); break; }
        case TypeCode.Int32: { Result = (ToInt32(AProvider)); break; }
        case TypeCode.Int64: { Result = (ToInt64(AProvider)); break; }
        case TypeCode.SByte: { Result = (ToSByte(AProvider)); break; }
        case TypeCode.Single: { Result = (ToSingle(AProvider)); break; }
        case TypeCode.String: { Result = ((Object)ToString(AProvider)); break; }
        case TypeCode.UInt16: { Result = (ToUInt16(AProvider)); break; }
        case TypeCode.UInt32: { Result = (ToUInt32(AProvider)); break; }
        case TypeCode.UInt64: { Result = (ToUInt64(AProvider)); break; }
        case TypeCode.Object:
          // An Object target is accepted only if this value is an instance of the requested type.
          if (!AType.IsInstanceOfType(this))
            throw new InvalidCastException();
          break;
        default:
          throw new InvalidCastException();
      }
      return Result;
    }

    /// <summary>
    /// ToUInt16: IConvertible.ToUInt16
    /// </summary>
    public ushort ToUInt16(IFormatProvider AProvider)
    {
      long Temp = checked((long)ToDouble(AProvider));
      return checked((ushort)(Temp));
    }

    /// <summary>
    /// ToUInt32: IConvertible.ToUInt32
    /// </summary>
    public uint ToUInt32(IFormatProvider AProvider)
    {
      long Temp = checked((long)ToDouble(AProvider));
      return checked((uint)(Temp));
    }

    /// <summary>
    /// ToUInt64: IConvertible.ToUInt64
    /// </summary>
    public ulong ToUInt64(IFormatProvider AProvider)
    {
      return Convert.ToUInt64(ToDateTime(AProvider));
    }

  } //-- TSQLTimeStamp ---------------------------------------------------------

  internal struct BooleanToDoubleTable
  {
    /// <summary>
    /// Index 0 is false and index 1 is true, so true maps to -1.0.
    /// </summary>
    internal static double[] CBooleanToDouble= new double[]{0.0, -1.0};
  }
}
