using System;
using System.Runtime.InteropServices;

namespace Elrevia.Delphi.System
{
    /// <summary>
    /// A date and time as days since 30 December 1899 (the whole part) and the fraction of the day;
    /// the same numbering as an OLE date.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TDateTime : IComparable
    {
        public double Value;

        public TDateTime(double AValue) { Value = AValue; }

        /// <summary>
        /// Throws ArgumentOutOfRangeException for a date or time outside the calendar.
        /// </summary>
        public TDateTime(int AYear, int AMonth, int ADay, int AHour, int AMinute, int ASecond, int AMilliSecond)
        {
            Value = new DateTime(AYear, AMonth, ADay, AHour, AMinute, ASecond, AMilliSecond).ToOADate();
        }

        public static implicit operator TDateTime(double AValue) => new TDateTime(AValue);
        public static implicit operator double(TDateTime AValue) => AValue.Value;
        public static explicit operator TDateTime(DateTime AValue) => new TDateTime(AValue.ToOADate());
        public static explicit operator DateTime(TDateTime AValue) => AValue.ToDateTime();

        public DateTime ToDateTime() => DateTime.FromOADate(Value);

        public static long op_Trunc(TDateTime AValue) => (long)global::System.Math.Truncate(AValue.Value);

        public static long op_Round(TDateTime AValue) => (long)global::System.Math.Round(AValue.Value, MidpointRounding.ToEven);

        /// <summary>
        /// Splits the value into its calendar parts; the time of a negative value counts forward
        /// from midnight as it does for a positive one.
        /// </summary>
        public static void DecodeDateTime(TDateTime AValue, out ushort AYear, out ushort AMonth, out ushort ADay,
            out ushort AHour, out ushort AMinute, out ushort ASecond, out ushort AMilliSecond)
        {
            DateTime D = AValue.ToDateTime();
            AYear = (ushort)D.Year; AMonth = (ushort)D.Month; ADay = (ushort)D.Day;
            AHour = (ushort)D.Hour; AMinute = (ushort)D.Minute; ASecond = (ushort)D.Second; AMilliSecond = (ushort)D.Millisecond;
        }

        public int CompareTo(object AValue) => Value.CompareTo(AValue is TDateTime D ? D.Value : Convert.ToDouble(AValue));

        public override string ToString() => ToDateTime().ToString();
    }

    /// <summary>
    /// A fixed-point number with four decimal places, held as a 64-bit count of ten-thousandths.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Currency : IComparable
    {
        public long FValue;

        public static Currency FromOACurrency(long AValue) => new Currency { FValue = AValue };
        public long ToOACurrency() => FValue;

        public static implicit operator Currency(int AValue) => new Currency { FValue = AValue * 10000L };
        public static implicit operator Currency(long AValue) => new Currency { FValue = checked(AValue * 10000L) };
        public static explicit operator Currency(double AValue) => new Currency { FValue = checked((long)global::System.Math.Round(AValue * 10000.0, MidpointRounding.ToEven)) };
        public static explicit operator Currency(decimal AValue) => new Currency { FValue = (long)decimal.Round(AValue * 10000m, MidpointRounding.ToEven) };
        public static explicit operator double(Currency AValue) => AValue.FValue / 10000.0;
        public static implicit operator decimal(Currency AValue) => AValue.FValue / 10000m;

        public static Currency operator +(Currency A, Currency B) => new Currency { FValue = checked(A.FValue + B.FValue) };
        public static Currency operator -(Currency A, Currency B) => new Currency { FValue = checked(A.FValue - B.FValue) };
        public static Currency operator -(Currency A) => new Currency { FValue = -A.FValue };
        public static Currency operator *(Currency A, Currency B) => (Currency)((decimal)A * (decimal)B);
        public static Currency operator /(Currency A, Currency B) => (Currency)((decimal)A / (decimal)B);
        public static bool operator ==(Currency A, Currency B) => A.FValue == B.FValue;
        public static bool operator !=(Currency A, Currency B) => A.FValue != B.FValue;
        public static bool operator <(Currency A, Currency B) => A.FValue < B.FValue;
        public static bool operator >(Currency A, Currency B) => A.FValue > B.FValue;
        public static bool operator <=(Currency A, Currency B) => A.FValue <= B.FValue;
        public static bool operator >=(Currency A, Currency B) => A.FValue >= B.FValue;

        public static long op_Round(Currency AValue) => (long)decimal.Round((decimal)AValue, MidpointRounding.ToEven);

        public override bool Equals(object AValue) => AValue is Currency C && C.FValue == FValue;
        public override int GetHashCode() => FValue.GetHashCode();
        public int CompareTo(object AValue) => ((decimal)this).CompareTo(AValue is Currency C ? (decimal)C : Convert.ToDecimal(AValue));
        public override string ToString() => ((decimal)this).ToString();
    }

    /// <summary>
    /// A 32-bit boolean: zero is false, anything else true; true is written as -1.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct LongBool
    {
        public int Value;

        public static explicit operator LongBool(int AValue) => new LongBool { Value = AValue };
        public static implicit operator LongBool(bool AValue) => new LongBool { Value = AValue ? -1 : 0 };
        public static implicit operator bool(LongBool AValue) => AValue.Value != 0;
        public static explicit operator int(LongBool AValue) => AValue.Value;
        public override string ToString() => (Value != 0).ToString();
    }

    /// <summary>
    /// An 8-bit character.
    /// </summary>
    public enum AnsiChar : byte { }

    /// <summary>
    /// An 8-bit string: Data holds its bytes.
    /// </summary>
    public struct AnsiString
    {
        public byte[] Data;
        public override string ToString() => Unit.bhi(Data);
    }

    /// <summary>
    /// A string of at most 255 8-bit characters: Data[0] holds the length, the characters follow.
    /// </summary>
    public struct ShortString
    {
        public byte[] Data;
        public override string ToString() => Unit.bhg(Data);
    }

    /// <summary>
    /// One element of an array of const: the value it carries.
    /// </summary>
    public struct TVarRec
    {
        public object VObject;
    }

    /// <summary>
    /// Marks a constant as a resource-string key; the optional argument repeats the key.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class TResourceKeyStringAttribute : Attribute
    {
        public string Key;
        public TResourceKeyStringAttribute() { }
        public TResourceKeyStringAttribute(string AKey) { Key = AKey; }
    }

    /// <summary>
    /// Marks an enum that stands for a subrange of an ordinal type.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class TSubrangeAttribute : Attribute { }

    /// <summary>
    /// Base of the markers that give a plain type a distinct name (a Pascal "type X = type Y").
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class TUniqueTypeModifier : Attribute { }

    /// <summary>
    /// Marks a double that stands for the 80-bit Extended type.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class ExtendedAttribute : Attribute { }

    /// <summary>
    /// A help context number.
    /// </summary>
    public enum xp : int { }

    public class EConvertError : global::System.Exception
    {
        public EConvertError() { }
        public EConvertError(string message) : base(message) { }
        public EConvertError(string message, global::System.Exception innerException) : base(message, innerException) { }
    }

    public class ERangeError : global::System.Exception
    {
        public ERangeError() { }
        public ERangeError(string message) : base(message) { }
        public ERangeError(string message, global::System.Exception innerException) : base(message, innerException) { }
    }
}

// Namespaces that the files name only in their usings.
namespace Elrevia.Delphi.Contnrs { }
namespace Elrevia.Delphi.Rtl { }
namespace Elrevia.Delphi.Helpers { }
namespace Elrevia.Delphi.System.Assemblies { }
namespace Elrevia.Vcl.SysInit { }
namespace Elrevia.Vcl.Constraints { }
namespace Elrevia.Vcl.Design { }
namespace Elrevia.Vcl.MidasLib { }
// Namespaces whose code is not in this build yet (Classes, Graphics, Messages); declaring them lets
// the units that only name them in usings compile meanwhile.
namespace Elrevia.Vcl.Classes { }
namespace Elrevia.Vcl.Graphics { }
namespace Elrevia.Vcl.Messages { }
