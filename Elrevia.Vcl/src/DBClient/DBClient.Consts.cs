using System.Runtime.InteropServices;

namespace Elrevia.Vcl.DBClient {
/// <summary>
/// Header of a constraint written by Unit.AddSQLExprAttr: the message length, the field index and
/// the Required flag, at offsets 0, 4 and 8.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct TSQLExprInfo {
	public int iErrStrLen;
	public int iFldNum;
	public byte bReqExpr;
}

/// <summary>
/// Constraint optional parameters: the parameter names per TConstraintType (the names of its
/// members) and their packet type (varying bytes: type 9 in the high word, the varying flag
/// 0x400000).
/// </summary>
internal static class ej {
	internal static readonly string[] TypeStr = global::System.Enum.GetNames(typeof(TConstraintType));
	internal const int Attr = (9 << 16) | 0x400000;
}

/// <summary>The fetch options of Refresh: the provider starts over.</summary>
internal static class es {
	internal const Elrevia.Vcl.Provider.TGetRecordOptions Options = Elrevia.Vcl.Provider.TGetRecordOptions.grReset;
}

/// <summary>
/// CompareBookmarks by which bookmark is missing ([first missing, second missing]): 2 means both
/// are there and the cursor compares them.
/// </summary>
internal static class et {
	internal static readonly int[,] RetCodes = new int[,] {{2, 1}, {-1, 0}};
}
}

namespace Elrevia.Vcl.DBConsts {
/// <summary>Resource keys DBClient names through RTLConsts; they are DBConsts keys.</summary>
public static class RTLConsts {
	public const string SNotEditing = Unit.SNotEditing;
	public const string SIndexFieldMissing = Unit.SIndexFieldMissing;
	public const string SFieldIndexError = "Elrevia.Vcl.DBConsts:SFieldIndexError";
}
}

namespace Elrevia.Vcl.MidConst {
/// <summary>Resource keys DBClient names through RTLConsts; they are MidConst keys.</summary>
public static class RTLConsts {
	public const string SNoCircularReference = Unit.SNoCircularReference;
	public const string SNoDataProvider = Unit.SNoDataProvider;
	public const string SNoInsertsAllowed = Unit.SNoInsertsAllowed;
}
}
