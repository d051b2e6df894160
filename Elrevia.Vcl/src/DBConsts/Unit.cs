/*
 * Holds only keys: one public string constant per message, each tagged with a TResourceKeyString
 * attribute carrying the identical string. Nothing here holds message text or runs code; a caller
 * hands a constant to the resource lookup and uses what comes back as its message.
 */
using Elrevia.Delphi.System;

namespace Elrevia.Vcl.DBConsts
{
	/// <summary>
	/// Resource-string keys of the DBConsts unit: each value is "Elrevia.Vcl.DBConsts:" plus the
	/// constant's own name, repeated in its TResourceKeyString attribute. The texts are looked up
	/// through LoadResString; with no resource the key itself comes back.
	/// </summary>
	public partial class Unit
	{
		/// <summary>
		/// Key shape, traced for this entry: the 21-character prefix "Elrevia.Vcl.DBConsts:"
		/// followed by the 10-character name "SAggActive" gives a 31-character key. Every entry
		/// below follows the same pattern, and the attribute argument must equal the constant's
		/// value character for character.
		/// </summary>
		[TResourceKeyString("Elrevia.Vcl.DBConsts:SAggActive")]
		public const string SAggActive = "Elrevia.Vcl.DBConsts:SAggActive";

		/// <summary>
		/// Entries run in ordinal alphabetical order of name, so SBcdOverflow comes before
		/// SBufferNotBCD because 'c' sorts before 'u'. A new key goes where its name sorts.
		/// </summary>
		[TResourceKeyString("Elrevia.Vcl.DBConsts:SBadFieldType")]
		public const string SBadFieldType = "Elrevia.Vcl.DBConsts:SBadFieldType";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SBcdFieldRangeError")]
		public const string SBcdFieldRangeError = "Elrevia.Vcl.DBConsts:SBcdFieldRangeError";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SBcdOverflow")]
		public const string SBcdOverflow = "Elrevia.Vcl.DBConsts:SBcdOverflow";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SBufferNotBCD")]
		public const string SBufferNotBCD = "Elrevia.Vcl.DBConsts:SBufferNotBCD";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SCircularDataLink")]
		public const string SCircularDataLink = "Elrevia.Vcl.DBConsts:SCircularDataLink";

		/// <summary>
		/// These are const fields, so C# binds their string values into each referencing assembly
		/// when that assembly is built. Changing a value here has no effect on an already built
		/// caller until it is rebuilt.
		/// </summary>
		[TResourceKeyString("Elrevia.Vcl.DBConsts:SCouldNotParseTimeStamp")]
		public const string SCouldNotParseTimeStamp = "Elrevia.Vcl.DBConsts:SCouldNotParseTimeStamp";

		/// <summary>
		/// Renaming a constant means changing three places together: the field name, its value and
		/// the attribute argument. If the value and the attribute drift apart, the constant names a
		/// key that its attribute does not declare.
		/// </summary>
		[TResourceKeyString("Elrevia.Vcl.DBConsts:SDataSetClosed")]
		public const string SDataSetClosed = "Elrevia.Vcl.DBConsts:SDataSetClosed";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SDataSetEmpty")]
		public const string SDataSetEmpty = "Elrevia.Vcl.DBConsts:SDataSetEmpty";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SDataSetMissing")]
		public const string SDataSetMissing = "Elrevia.Vcl.DBConsts:SDataSetMissing";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SDataSetOpen")]
		public const string SDataSetOpen = "Elrevia.Vcl.DBConsts:SDataSetOpen";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SDataSetReadOnly")]
		public const string SDataSetReadOnly = "Elrevia.Vcl.DBConsts:SDataSetReadOnly";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SDataSetUnidirectional")]
		public const string SDataSetUnidirectional = "Elrevia.Vcl.DBConsts:SDataSetUnidirectional";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SDataSourceChange")]
		public const string SDataSourceChange = "Elrevia.Vcl.DBConsts:SDataSourceChange";

		/// <summary>
		/// The longest name, SDeleteMultipleRecordsQuestion, gives a key of 21 + 30 = 51
		/// characters. Key length grows with the name.
		/// </summary>
		[TResourceKeyString("Elrevia.Vcl.DBConsts:SDeleteMultipleRecordsQuestion")]
		public const string SDeleteMultipleRecordsQuestion = "Elrevia.Vcl.DBConsts:SDeleteMultipleRecordsQuestion";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SDeleteRecordQuestion")]
		public const string SDeleteRecordQuestion = "Elrevia.Vcl.DBConsts:SDeleteRecordQuestion";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SDivByZero")]
		public const string SDivByZero = "Elrevia.Vcl.DBConsts:SDivByZero";

		/// <summary>
		/// Each key must stay unique, because two constants with the same value would resolve to
		/// the same resource text. Nothing in this class checks for that.
		/// </summary>
		[TResourceKeyString("Elrevia.Vcl.DBConsts:SDuplicateFieldName")]
		public const string SDuplicateFieldName = "Elrevia.Vcl.DBConsts:SDuplicateFieldName";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SExprBadConst")]
		public const string SExprBadConst = "Elrevia.Vcl.DBConsts:SExprBadConst";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SExprBadField")]
		public const string SExprBadField = "Elrevia.Vcl.DBConsts:SExprBadField";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SExprBadNullTest")]
		public const string SExprBadNullTest = "Elrevia.Vcl.DBConsts:SExprBadNullTest";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SExprNoAggOnCalcs")]
		public const string SExprNoAggOnCalcs = "Elrevia.Vcl.DBConsts:SExprNoAggOnCalcs";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SExprRangeError")]
		public const string SExprRangeError = "Elrevia.Vcl.DBConsts:SExprRangeError";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SFieldAccessError")]
		public const string SFieldAccessError = "Elrevia.Vcl.DBConsts:SFieldAccessError";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SFieldNameMissing")]
		public const string SFieldNameMissing = "Elrevia.Vcl.DBConsts:SFieldNameMissing";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SFieldNameTooLarge")]
		public const string SFieldNameTooLarge = "Elrevia.Vcl.DBConsts:SFieldNameTooLarge";

		/// <summary>
		/// A missing resource does not throw. Output that shows a raw key such as
		/// "Elrevia.Vcl.DBConsts:SFieldNotFound" therefore names the exact constant that had no
		/// text.
		/// </summary>
		[TResourceKeyString("Elrevia.Vcl.DBConsts:SFieldNotFound")]
		public const string SFieldNotFound = "Elrevia.Vcl.DBConsts:SFieldNotFound";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SFieldReadOnly")]
		public const string SFieldReadOnly = "Elrevia.Vcl.DBConsts:SFieldReadOnly";

		/// <summary>
		/// Code that compares a displayed message with one of these constants is comparing against
		/// the key, not the text. It matches only when the lookup fell back to the key.
		/// </summary>
		[TResourceKeyString("Elrevia.Vcl.DBConsts:SFieldRequired")]
		public const string SFieldRequired = "Elrevia.Vcl.DBConsts:SFieldRequired";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SFieldSizeMismatch")]
		public const string SFieldSizeMismatch = "Elrevia.Vcl.DBConsts:SFieldSizeMismatch";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SFieldTypeMismatch")]
		public const string SFieldTypeMismatch = "Elrevia.Vcl.DBConsts:SFieldTypeMismatch";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SFieldValueError")]
		public const string SFieldValueError = "Elrevia.Vcl.DBConsts:SFieldValueError";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SIndexFieldMissing")]
		public const string SIndexFieldMissing = "Elrevia.Vcl.DBConsts:SIndexFieldMissing";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SInvalidBcdValue")]
		public const string SInvalidBcdValue = "Elrevia.Vcl.DBConsts:SInvalidBcdValue";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SInvalidBoolValue")]
		public const string SInvalidBoolValue = "Elrevia.Vcl.DBConsts:SInvalidBoolValue";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SInvalidCalcType")]
		public const string SInvalidCalcType = "Elrevia.Vcl.DBConsts:SInvalidCalcType";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SInvalidFieldKind")]
		public const string SInvalidFieldKind = "Elrevia.Vcl.DBConsts:SInvalidFieldKind";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SInvalidFieldSize")]
		public const string SInvalidFieldSize = "Elrevia.Vcl.DBConsts:SInvalidFieldSize";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SInvalidFloatValue")]
		public const string SInvalidFloatValue = "Elrevia.Vcl.DBConsts:SInvalidFloatValue";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SInvalidFormatType")]
		public const string SInvalidFormatType = "Elrevia.Vcl.DBConsts:SInvalidFormatType";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SInvalidIntegerValue")]
		public const string SInvalidIntegerValue = "Elrevia.Vcl.DBConsts:SInvalidIntegerValue";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SInvalidSqlTimeStamp")]
		public const string SInvalidSqlTimeStamp = "Elrevia.Vcl.DBConsts:SInvalidSqlTimeStamp";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SInvalidVarByteArray")]
		public const string SInvalidVarByteArray = "Elrevia.Vcl.DBConsts:SInvalidVarByteArray";

		/// <summary>
		/// Prefix and name are joined by a single colon with no spaces. A key assembled from the
		/// unit name and the constant name matches only in exactly that form.
		/// </summary>
		[TResourceKeyString("Elrevia.Vcl.DBConsts:SInvalidVersion")]
		public const string SInvalidVersion = "Elrevia.Vcl.DBConsts:SInvalidVersion";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SLookupInfoError")]
		public const string SLookupInfoError = "Elrevia.Vcl.DBConsts:SLookupInfoError";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SNestedDataSetClass")]
		public const string SNestedDataSetClass = "Elrevia.Vcl.DBConsts:SNestedDataSetClass";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SNoFieldIndexes")]
		public const string SNoFieldIndexes = "Elrevia.Vcl.DBConsts:SNoFieldIndexes";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SNotEditing")]
		public const string SNotEditing = "Elrevia.Vcl.DBConsts:SNotEditing";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SNotIndexField")]
		public const string SNotIndexField = "Elrevia.Vcl.DBConsts:SNotIndexField";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SParameterNotFound")]
		public const string SParameterNotFound = "Elrevia.Vcl.DBConsts:SParameterNotFound";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SProviderExecuteNotSupported")]
		public const string SProviderExecuteNotSupported = "Elrevia.Vcl.DBConsts:SProviderExecuteNotSupported";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SProviderSQLNotSupported")]
		public const string SProviderSQLNotSupported = "Elrevia.Vcl.DBConsts:SProviderSQLNotSupported";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SRecordChanged")]
		public const string SRecordChanged = "Elrevia.Vcl.DBConsts:SRecordChanged";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SRecordNotFound")]
		public const string SRecordNotFound = "Elrevia.Vcl.DBConsts:SRecordNotFound";

		/// <summary>
		/// STextFalse and STextTrue are separate keys, and each looks up its own text, so neither
		/// text is derived from the other.
		/// </summary>
		[TResourceKeyString("Elrevia.Vcl.DBConsts:STextFalse")]
		public const string STextFalse = "Elrevia.Vcl.DBConsts:STextFalse";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:STextTrue")]
		public const string STextTrue = "Elrevia.Vcl.DBConsts:STextTrue";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:STooManyColumns")]
		public const string STooManyColumns = "Elrevia.Vcl.DBConsts:STooManyColumns";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SUnassignedVar")]
		public const string SUnassignedVar = "Elrevia.Vcl.DBConsts:SUnassignedVar";

		[TResourceKeyString("Elrevia.Vcl.DBConsts:SUnknownFieldType")]
		public const string SUnknownFieldType = "Elrevia.Vcl.DBConsts:SUnknownFieldType";
	}
}
