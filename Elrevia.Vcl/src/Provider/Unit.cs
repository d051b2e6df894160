/*
 * Holds shared settings for the provider unit: option bit values, a type-mapping table and a list
 * of extra field property names. It also has two helpers, one that reads an object-valued property
 * by name through runtime type information, and one that quotes a dotted name part by part. As in
 * the client unit, the static constructor runs the dependent units' class constructors before
 * InitializeProvider.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

namespace Elrevia.Vcl.Provider {
  public class Unit {
    public static bool InformixLob;
    /// <summary>
    /// The four option values are distinct single bits (1, 2, 4, 8), so they can be combined with
    /// bitwise OR.
    /// </summary>
    public static readonly int ResetOption = 2;
    public static readonly int MetaDataOption = 1;
    public static readonly int XMLOption = 4;
    public static readonly int XMLUTF8Option = 8;
    internal static readonly int[] PacketTypeMap = new int[] {0, 9, 1, 1, 1, 3, 4, 4, 5, 6, 7, 8, 11, 11, 1, 11, 11, 11, 11, 11, 11, 11, 0, 9, 10, 1, 12, 13, 14, 14, 11, 11, 0, 0, 0, 9, 17, 18};
    internal static readonly string[] ExtraFieldProps = new string[] {"Alignment", "DisplayLabel", "DisplayWidth", "Visible", "EditMask", "DisplayFormat", "EditFormat", "MinValue", "MaxValue", "currency", "DisplayValues"};
    static Unit() {
      RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Delphi.System.Unit).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(Windows.Unit).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(ActiveX.Unit).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(SysUtils.Unit).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(Variants.Unit).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(Classes.Unit).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(Db.Unit).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(SqlTimSt.Unit).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(DBClient.Unit).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(DSIntf.Unit).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(Midas.Unit).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(TypInfo.Unit).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(Contnrs.Unit).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(DBCommon.Unit).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(FMTBcd.Unit).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(MidConst.Unit).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(DBConsts.Unit).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(StrUtils.Unit).TypeHandle);
      InitializeProvider();
    }

    /// <summary>
    /// Returns null when no property with that name is found, instead of passing a missing property
    /// on to GetObjectProp.
    /// </summary>
    public static object GetObjectProperty(MarshalByRefObject Instance, [In] string PropName) {
      var LPropInfo = TypInfo.Unit.GetPropInfo((object)Instance, PropName, default(TypInfo.TTypeKinds));
      if (LPropInfo == null) return null;
      return TypInfo.Unit.GetObjectProp(Instance, LPropInfo, null);
    }

    /// <summary>
    /// Wraps the whole name in QuoteChar and quotes each dot-separated part. For example, a.b with
    /// a double-quote becomes "a"."b". A leading character with a code below 2 is dropped when the
    /// name is longer than one character.
    /// </summary>
    internal static string QuoteFullName([In] string FullName, [In] string QuoteChar) {
      int J = 0;
      int Len = FullName != null ? FullName.Length : 0;
      int Start = Len > 1 && FullName[0] < 2 ? 1 : 0;
      var LSB = new System.Text.StringBuilder(FullName, Start, Len - Start, (Len + 1) << 1);
      LSB.Insert(0, QuoteChar);
      LSB.Append(QuoteChar);
      J = LSB.Length - 1;
      // The scan runs from the end backwards, so inserting quotes around a dot does not shift the
      // positions still to be visited.
      for (J = J; J >= 0; J--) {
        if (LSB[J] == '.') {
          LSB.Insert(J + 1, QuoteChar);
          LSB.Insert(J, QuoteChar);
        }
      }
      return LSB.ToString();
    }

    public static void InitializeProvider() {
    }
  }
}
