/*
 * Defines string constants that serve as resource keys. Each constant's value is the same text as
 * the key on its TResourceKeyString attribute: the unit's namespace, a colon, then the constant's
 * own name. No message text is stored here, only the keys.
 */
using Elrevia.Delphi.System;

namespace Elrevia.Vcl.DBConsts
{
	/// <summary>
	/// Keys used by the filter-expression parser (DBCommon.TExprParser), the numeric fields' range
	/// check and the index definitions; keys only, as in the rest of the unit.
	/// </summary>
	public partial class Unit
	{
		/// <summary>
		/// Attribute key and constant value must stay identical, because the constant is the key
		/// itself. Changing one without the other leaves the constant naming a key that no
		/// attribute declares.
		/// </summary>
		[TResourceKeyString("Elrevia.Vcl.DBConsts:SExprTermination")]
		public const string SExprTermination = "Elrevia.Vcl.DBConsts:SExprTermination";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SExprNameError")]
		public const string SExprNameError = "Elrevia.Vcl.DBConsts:SExprNameError";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SExprStringError")]
		public const string SExprStringError = "Elrevia.Vcl.DBConsts:SExprStringError";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SExprInvalidChar")]
		public const string SExprInvalidChar = "Elrevia.Vcl.DBConsts:SExprInvalidChar";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SExprNoRParen")]
		public const string SExprNoRParen = "Elrevia.Vcl.DBConsts:SExprNoRParen";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SExprNoRParenOrComma")]
		public const string SExprNoRParenOrComma = "Elrevia.Vcl.DBConsts:SExprNoRParenOrComma";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SExprExpected")]
		public const string SExprExpected = "Elrevia.Vcl.DBConsts:SExprExpected";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SExprNothing")]
		public const string SExprNothing = "Elrevia.Vcl.DBConsts:SExprNothing";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SExprNoAggFilter")]
		public const string SExprNoAggFilter = "Elrevia.Vcl.DBConsts:SExprNoAggFilter";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SExprEmptyInList")]
		public const string SExprEmptyInList = "Elrevia.Vcl.DBConsts:SExprEmptyInList";

		/// <summary>
		/// This entry sits between the SExpr keys and the index keys. It follows the same
		/// prefix-colon-name pattern as every other entry.
		/// </summary>
		[TResourceKeyString("Elrevia.Vcl.DBConsts:SFieldRangeError")]
		public const string SFieldRangeError = "Elrevia.Vcl.DBConsts:SFieldRangeError";

		/// <summary>
		/// The three index keys follow. As everywhere in this unit, the part after the colon
		/// repeats the constant's name exactly.
		/// </summary>
		[TResourceKeyString("Elrevia.Vcl.DBConsts:SDuplicateIndexName")]
		public const string SDuplicateIndexName = "Elrevia.Vcl.DBConsts:SDuplicateIndexName";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SIndexNotFound")]
		public const string SIndexNotFound = "Elrevia.Vcl.DBConsts:SIndexNotFound";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SNoIndexForFields")]
		public const string SNoIndexForFields = "Elrevia.Vcl.DBConsts:SNoIndexForFields";
	}
}
