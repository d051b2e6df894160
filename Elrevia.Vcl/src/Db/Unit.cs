/*
 * Holds state shared across the data-access code: default field classes, field-type tables,
 * delegate fields for login, password and screen-cursor dialogs, and the DBScreen and
 * DBApplication services. It also holds small helpers. These raise EDatabaseError with an optional
 * component-name prefix and look up fields that must exist. They also convert a graphic header to
 * and from bytes, compare raw buffers, walk ';'-separated field lists and classify characters for
 * SQL scanning.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using Elrevia.Delphi;
using Elrevia.Vcl;
using Elrevia.Vcl.DBConsts;
using Elrevia.Vcl.DBCommon;

namespace Elrevia.Vcl.Db
{
public partial class Unit
{
    public static TField.TFieldClass[] DefaultFieldClasses;

    public static readonly string[] FieldTypeNames=default;

    public static readonly int[] FieldTypeVarMap;

    public static LoginDialogDelegate LoginDialogProc;

    public static ExtendedLoginDialogHandler LoginDialogExProc;

    public static RemoteLoginDialogDelegate RemoteLoginDialogProc;

    public static ScreenCursorDelegate ScreenCursorProc;

    public static PasswordDialogDelegate PasswordDialog;

    public static IDBScreen DBScreen;

    public static IDBApplication DBApplication;
    internal static readonly byte[] TypeSizes=default;

    internal static readonly TDataEvent[] DataEvents;

    internal static readonly byte[][] BoolValues;

    internal static byte[] Literals;
    internal static readonly ushort[] VarTypeMap;
    internal static readonly TFieldType[] BaseFieldTypes;
    internal static void StrDelete(ref string Dest, int Index1, int Count) => Elrevia.Delphi.System.Unit.bhb(ref Dest, Index1, Count);
    internal static void StrInsert([System.Runtime.InteropServices.In] string Src, ref string Dest, int Index) => Elrevia.Delphi.System.Unit.bhd(Src, ref Dest, Index);

    /// <summary>
    /// Lays the header out as Count at offset 0, HType at 2 and Size at 4, in BitConverter's
    /// machine byte order; BytesToGraphicHeader reads the same offsets back, so the two must change
    /// together.
    /// </summary>
    internal static unsafe byte[] GraphicHeaderToBytes([System.Runtime.InteropServices.In] TGraphicHeader Value)
    {
        byte[] result = new byte[sizeof(TGraphicHeader)];
        System.BitConverter.GetBytes(Value.Count).CopyTo(result, 0);
        System.BitConverter.GetBytes(Value.HType).CopyTo(result, 2);
        System.BitConverter.GetBytes(Value.Size).CopyTo(result, 4);
        return result;
    }

    /// <summary>
    /// ABytes needs at least 8 bytes; Size is read as an unsigned 32-bit value and cast to int.
    /// </summary>
    internal static TGraphicHeader BytesToGraphicHeader([System.Runtime.InteropServices.In] byte[] ABytes)
    {
        TGraphicHeader header;
        header.Count = System.BitConverter.ToUInt16(ABytes, 0);
        header.HType = System.BitConverter.ToUInt16(ABytes, 2);
        header.Size = (int)System.BitConverter.ToUInt32(ABytes, 4);
        return header;
    }

    /// <summary>
    /// Always throws. With a named component the message becomes "Name: message", so a component
    /// named Table1 yields "Table1: " followed by the text; a null component or an empty name gives
    /// the message alone.
    /// </summary>
    public static void DatabaseError([System.Runtime.InteropServices.In] string AMessage, [System.Runtime.InteropServices.DefaultParameterValue(null)] System.ComponentModel.Component Component)
    {
        if ((object)Component != null && Elrevia.Delphi.System.Unit.bgv(Elrevia.Vcl.Classes.TComponentHelper.get_Name(Component), "") != 0)
        {
            string format = "%s: %s";
            object[] args = new object[2];
            args[0] = Elrevia.Vcl.Classes.TComponentHelper.get_Name(Component);
            args[1] = AMessage;
            throw new EDatabaseError(Elrevia.Vcl.SysUtils.Unit.Format(format ,args));
        }
        throw new EDatabaseError(AMessage);
    }

    /// <summary>
    /// Formats AMessage with Args before raising, so it also always throws.
    /// </summary>
    public static void DatabaseErrorFmt([System.Runtime.InteropServices.In] string AMessage, [System.Runtime.InteropServices.In] object[] Args, [System.Runtime.InteropServices.DefaultParameterValue(null)] System.ComponentModel.Component Component) => DatabaseError(Elrevia.Vcl.SysUtils.Unit.Format(AMessage ,Args), Component);

    /// <summary>
    /// Returns the named field or raises EDatabaseError through DatabaseErrorFmt, which never
    /// returns, so a null field never reaches the caller; the message is prefixed with Control's
    /// name when it has one.
    /// </summary>
    public static TField GetFieldProperty(TDataSet DataSet, System.ComponentModel.Component Control, [System.Runtime.InteropServices.In] string FieldName)
    {
        TField field = DataSet.FindField(FieldName);
        if ((object)field == null)
        {
            string message = Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit) ,"Elrevia.Vcl.DBConsts:SFieldNotFound");
            object[] args = new object[1];
            args[0] = FieldName;
            DatabaseErrorFmt(message, args, Control);
        }
        return field;
    }

    /// <summary>
    /// Compares Size bytes one at a time and stops at the first difference; a Size of zero or less
    /// counts as equal.
    /// </summary>
    public static bool BuffersEqual(nint Buf1, nint Buf2, int Size)
    {
        bool equal = true;
        for (int offset = 0; offset <= Size - 1; offset++)
        {
            if (System.Runtime.InteropServices.Marshal.ReadByte(Buf1, offset) != System.Runtime.InteropServices.Marshal.ReadByte(Buf2, offset))
            {
                equal = false;
                break;
            }
        }
        return equal;
    }

    /// <summary>
    /// Reads one name from a ';'-separated list starting at the 1-based Pos, trims it, and moves
    /// Pos past the ';'. Example: Fields "id; name" from Pos 1 returns "id" with Pos 4, then "name"
    /// with Pos 9, one past the end.
    /// </summary>
    public static string ExtractFieldName([System.Runtime.InteropServices.In] string Fields, ref int Pos)
    {
        int position = Pos;
        while (position <= (Fields?.Length ?? 0) && Fields[position - 1] != ';') position++;
        string fieldName = Elrevia.Vcl.SysUtils.Unit.Trim(Elrevia.Delphi.System.Unit.bha(Fields, Pos, position - Pos));
        if (position <= (Fields?.Length ?? 0) && Fields[position - 1] == ';') position++;
        Pos = position;
        return fieldName;
    }

    /// <summary>
    /// Raises the list-index error message formatted with Index, prefixed with the dataset's name
    /// when it has one.
    /// </summary>
    internal static void TFieldsGetFieldError(int Index, TDataSet Dataset)
    {
        string message = Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.RTLConsts.Unit) ,"Elrevia.Vcl.RTLConsts:SListIndexError");
        object[] args = new object[1];
        args[0] = Index;
        DatabaseError(Elrevia.Vcl.SysUtils.Unit.Format(message, args), Dataset);
    }

    /// <summary>
    /// True for the characters that end a name: space, ',', ';', ')' and line breaks.
    /// </summary>
    internal static bool NameDelimiter(char CurChar)
    {
        switch (CurChar)
        {
            case ' ':
            case ',':
            case ';':
            case ')':
            case '\r':
            case '\n':
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// True for the same three quote characters that NextSQLToken treats as literal delimiters.
    /// </summary>
    internal static bool IsLiteral(char CurChar)
    {
        int result = 0;
        switch (CurChar)
        {
            case '"':
            case '\'':
            case '`':
                result = 1;
                break;
        }
        return result != 0;
    }

    /// <summary>
    /// One TDefaultDBScreenApplication instance serves both interfaces; each as cast leaves its
    /// field null if the object does not implement that interface.
    /// </summary>
    public static void InitializeDbScreenAndApplication()
    {
        DBScreen = new TDefaultDBScreenApplication() as IDBScreen;
        DBApplication = DBScreen as IDBApplication;
    }
}
}
