/*
 * Declares the Consts unit's resource-string keys as constants, and puts the same text in a
 * TResourceKeyString attribute on each field, so callers get the key as a compile-time string and
 * reflection can read it from the attribute. Because these are const fields, C# copies the text
 * into every assembly that uses them when it compiles, so a changed key reaches another assembly
 * only after that assembly is rebuilt.
 */
using Elrevia.Delphi.System;

namespace Elrevia.Vcl.Consts
{
	/// <summary>
	/// Resource-string keys of the Consts unit: each value is "Elrevia.Vcl.Consts:" plus the
	/// constant's own name, repeated in its TResourceKeyString attribute. The texts are looked up
	/// through LoadResString; with no resource the key itself comes back.
	/// </summary>
	public class Unit
	{
		/// <summary>
		/// The attribute text and the constant's value are written separately and match character
		/// for character; changing one without the other leaves the field with two different keys.
		/// </summary>
		[TResourceKeyString("Elrevia.Vcl.Consts:SCannotOpenClipboard")]
		public const string SCannotOpenClipboard = "Elrevia.Vcl.Consts:SCannotOpenClipboard";

		[TResourceKeyString("Elrevia.Vcl.Consts:SErrorSettingCount")]
		public const string SErrorSettingCount = "Elrevia.Vcl.Consts:SErrorSettingCount";

		[TResourceKeyString("Elrevia.Vcl.Consts:SFixedColTooBig")]
		public const string SFixedColTooBig = "Elrevia.Vcl.Consts:SFixedColTooBig";

		[TResourceKeyString("Elrevia.Vcl.Consts:SFixedRowTooBig")]
		public const string SFixedRowTooBig = "Elrevia.Vcl.Consts:SFixedRowTooBig";

		[TResourceKeyString("Elrevia.Vcl.Consts:SGridTooLarge")]
		public const string SGridTooLarge = "Elrevia.Vcl.Consts:SGridTooLarge";

		[TResourceKeyString("Elrevia.Vcl.Consts:SIndexOutOfRange")]
		public const string SIndexOutOfRange = "Elrevia.Vcl.Consts:SIndexOutOfRange";

		[TResourceKeyString("Elrevia.Vcl.Consts:SInsertLineError")]
		public const string SInsertLineError = "Elrevia.Vcl.Consts:SInsertLineError";

		[TResourceKeyString("Elrevia.Vcl.Consts:SInvalidClipFmt")]
		public const string SInvalidClipFmt = "Elrevia.Vcl.Consts:SInvalidClipFmt";

		[TResourceKeyString("Elrevia.Vcl.Consts:SInvalidMemoSize")]
		public const string SInvalidMemoSize = "Elrevia.Vcl.Consts:SInvalidMemoSize";

		[TResourceKeyString("Elrevia.Vcl.Consts:SListBoxMustBeVirtual")]
		public const string SListBoxMustBeVirtual = "Elrevia.Vcl.Consts:SListBoxMustBeVirtual";

		[TResourceKeyString("Elrevia.Vcl.Consts:STooManyDeleted")]
		public const string STooManyDeleted = "Elrevia.Vcl.Consts:STooManyDeleted";

		[TResourceKeyString("Elrevia.Vcl.Consts:SVBitmaps")]
		public const string SVBitmaps = "Elrevia.Vcl.Consts:SVBitmaps";

		[TResourceKeyString("Elrevia.Vcl.Consts:SVEnhMetafiles")]
		public const string SVEnhMetafiles = "Elrevia.Vcl.Consts:SVEnhMetafiles";

		[TResourceKeyString("Elrevia.Vcl.Consts:SVIcons")]
		public const string SVIcons = "Elrevia.Vcl.Consts:SVIcons";

		[TResourceKeyString("Elrevia.Vcl.Consts:SVMetafiles")]
		public const string SVMetafiles = "Elrevia.Vcl.Consts:SVMetafiles";

		/// <summary>
		/// sAllFilter keeps its lowercase s in both the name and the key, so this key differs from
		/// one built as SAllFilter.
		/// </summary>
		[TResourceKeyString("Elrevia.Vcl.Consts:sAllFilter")]
		public const string sAllFilter = "Elrevia.Vcl.Consts:sAllFilter";
	}
}
