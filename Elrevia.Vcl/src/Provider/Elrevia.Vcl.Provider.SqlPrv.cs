/*
 * Turns each changed record of an update tree's Delta into a parameterized insert, update or
 * delete statement and runs it through the provider dataset's IProviderSupport, checking how many
 * rows it touched. InitTreeData must run first for a tree, because it stores the TSQLInfo (quote
 * character, quoted table, column prefix, object flag) that every generator reads back from
 * Tree.Data. Generators write text into the shared FSQL list and append to FParams in the same
 * order as their '?' placeholders appear, which keeps the two aligned at execution. Nested trees
 * reach their rows through a "the (select ...)" subquery keyed on the parent record, and
 * InitializeConflictBuffer reuses the where logic in a select that reloads current values.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using Elrevia.Vcl;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Db;
using static Elrevia.Vcl.MidConst.Unit;
using static Elrevia.Vcl.DBConsts.Unit;

namespace Elrevia.Vcl.Provider
{
	/// <summary>
	/// Resolver that applies each delta record through generated SQL when the source dataset does
	/// not apply it through PSUpdateRecord.
	/// </summary>
	public class TSQLResolver : TCustomResolver
	{
		/// <summary>
		/// Statement buffer reused for every record; InternalDoUpdate and InitializeConflictBuffer
		/// clear it before generating.
		/// </summary>
		internal TStringList FSQL;
		/// <summary>
		/// Parameters for the statement in FSQL, one per '?' in text order; cleared together with
		/// FSQL.
		/// </summary>
		internal TParams FParams;

		/// <summary>
		/// Null when the owning provider is not a TDataSetProvider, because of the as cast.
		/// </summary>
		internal TDataSetProvider GetProvider() => base.Provider as TDataSetProvider;

		/// <summary>
		/// Emits "where" and then one " ... and" line per usable field. Alias "B" switches GenWhere
		/// to alias-qualified object names. If no field qualifies, SNoKeySpecified is signalled
		/// rather than running an unrestricted statement.
		/// </summary>
		internal void GenWhereSQL(TUpdateTree Tree, TStrings SQL, TParams Params,
			TUpdateMode GenUpdateMode, string Alias)
		{
			TSQLInfo TreeInfo = Tree.Data;
			SQL.Add("where");
			bool HasKey = false;
			for (int i = 0; i <= (Tree.Delta.FieldCount - 1); i++)
				if (GenWhere((TSQLResolver)(this), Tree, SQL, Params, GenUpdateMode, Alias, Tree.Delta.Fields[i], Alias == "B"))
					HasKey = true;
			if (!HasKey)
				Db.Unit.DatabaseError(SNoKeySpecified, null);
			// Strips the trailing " and" (4 chars) from the last condition, e.g. " ID = ? and"
			// becomes " ID = ?".
			string tmp = SQL.get_Strings(SQL.Count - 1);
			SQL.set_Strings(SQL.Count - 1, DropLast(tmp, 4));
		}

		/// <summary>
		/// Builds "insert into T (cols) values (...)". The LOB fields placed as
		/// EMPTY_BLOB()/EMPTY_CLOB() are then filled through a RETURNING ... INTO clause.
		/// </summary>
		internal void GenInsertSQL(TUpdateTree Tree, TStrings SQL, TParams Params)
		{
			// Counts LOB-range fields that GenInsert wrote as empty locators; a nonzero count
			// triggers the RETURNING clause.
			int k = 0;
			TSQLInfo TreeInfo = Tree.Data;
			SQL.Clear();
			// A nested row is inserted into the parent's collection column. The parent's key
			// parameters are added here, ahead of the values, matching their position in the text.
			if (Tree.IsNested)
			{
				TSQLInfo ParTreeInfo = Tree.Parent.Data;
				SQL.Add(SysUtils.Unit.Format("insert into the (select %s FROM %s %s", new object[] {
					Unit.QuoteFullName(Tree.Name, TreeInfo.QuoteChar), 
					ParTreeInfo.QuotedTable, 
					'A'}));
				GenWhereSQL(Tree.Parent, SQL, Params, TUpdateMode.upWhereKeyOnly, "A");
				SQL.Add(")");
			}
			else
				SQL.Add(SysUtils.Unit.Format("insert into %s", new object[] { TreeInfo.QuotedTable }));
			// Both lines start as "  (" and GenInsert appends "name, " or "?, " to them.
			string FieldLine = "  (";
			string ParamLine = FieldLine;
			for (int i = 0; i <= (Tree.Delta.FieldCount - 1); i++)
			{
				GenInsert((TSQLResolver)(this), Tree, SQL, Params, Tree.Delta.Fields[i], ref FieldLine, ref ParamLine);
				Db.TFieldType FType = Tree.Delta.Fields[i].DataType;
				if (FType >= TFieldType.ftOraBlob && FType < TFieldType.ftVariant &&
					UseFieldInUpdate(Tree.Delta.Fields[i]) && !Unit.InformixLob)
					k++;
			}
			// A nested insert targets the subquery directly, so no column list is written.
			if (!Tree.IsNested)
				SQL.Add(DropLast(FieldLine, 2) + ")");
			SQL.Add("values");
			SQL.Add(DropLast(ParamLine, 2) + ")");
			if (k > 0)
			{
				SQL.Add(" RETURNING ");
				// j counts down so that a comma follows every returned column except the last.
				int j = k;
				for (int i = 0; i <= (Tree.Delta.FieldCount - 1); i++)
					if ((Tree.Delta.Fields[i].DataType >= TFieldType.ftOraBlob) &&
						(Tree.Delta.Fields[i].DataType < TFieldType.ftVariant) &&
						UseFieldInUpdate(Tree.Delta.Fields[i]))
					{
						--j;
						SQL.Add(SysUtils.Unit.Format("%s ", new object[] { Tree.Delta.Fields[i].FullName }));
						if (j > 0)
							SQL.Add(", ");
						TParam Param = (Params.Add() as TParam);
						// Binds the new value, or falls back to the old one when the delta left
						// NewValue unassigned.
						object ParVal = Tree.Delta.Fields[i].NewValue;
						if (Variants.Unit.VarIsClear(ParVal))
							ParVal = Tree.Delta.Fields[i].OldValue;
						Param.AssignFieldValue(Tree.Delta.Fields[i], ParVal);
					}
				SQL.Add("INTO ");
				// Writes one "?" per returned LOB, comma-separated, matching the parameters added
				// above.
				if (k > 0) do
					{
						SQL.Add("? ");
						k--;
						if (k > 0)
							SQL.Add(", ");
					} while (!(k <= 0));
			}
		}

		/// <summary>
		/// For a nested tree the alias is forced to "B" so the row conditions use alias-qualified
		/// names. The row itself is matched using the provider's UpdateMode.
		/// </summary>
		internal void GenDeleteSQL(TUpdateTree Tree, TStrings SQL, TParams Params,
			string Alias)
		{
			TSQLInfo TreeInfo = Tree.Data;
			SQL.Clear();
			if (Tree.IsNested)
			{
				Alias = "B";
				TSQLInfo ParTreeInfo = Tree.Parent.Data;
				SQL.Add(SysUtils.Unit.Format("delete the (select %s FROM %s %s", new object[] {
					Unit.QuoteFullName(Tree.Name, TreeInfo.QuoteChar),
					ParTreeInfo.QuotedTable,
					'A'}));
				GenWhereSQL(Tree.Parent, SQL, Params, TUpdateMode.upWhereKeyOnly, "A");
				SQL.Add(SysUtils.Unit.Format(") %s", new object[] { Alias }));
			}
			else
				SQL.Add(SysUtils.Unit.Format("delete from %s %s", new object[] { TreeInfo.QuotedTable, Alias }));
			GenWhereSQL(Tree, SQL, Params, Provider.UpdateMode, Alias);
		}

		/// <summary>
		/// Unlike the insert and delete generators this does not clear SQL, so it relies on
		/// InternalDoUpdate having done so. The parameter order is set values, then where values,
		/// then RETURNING values, mirroring the text.
		/// </summary>
		internal void GenUpdateSQL(TUpdateTree Tree, TStrings SQL, TParams Params,
			string Alias)
		{
			int k = 0;
			TSQLInfo TreeInfo = Tree.Data;
			if (Tree.IsNested)
			{
				Alias = "B";
				SQL.Add(SysUtils.Unit.Format("update the (select %s FROM %s %s", new object[] {
					Unit.QuoteFullName(Tree.Name, TreeInfo.QuoteChar),
					Tree.Parent.Data.QuotedTable,
					'A'}));
				GenWhereSQL(Tree.Parent, SQL, Params, TUpdateMode.upWhereKeyOnly, "A");
				SQL.Add(SysUtils.Unit.Format(") %s set", new object[] { Alias }));
			}
			else
				SQL.Add(SysUtils.Unit.Format("update %s %s set", new object[] { TreeInfo.QuotedTable, Alias }));
			for (int i = 0; i <= (Tree.Delta.FieldCount - 1); i++)
			{
				TFieldType FType = Tree.Delta.Fields[i].DataType;
				// Same LOB count as in GenInsertSQL: these fields are set to empty locators by
				// GenField and bound again through RETURNING.
				if (FType >= TFieldType.ftOraBlob && FType < TFieldType.ftVariant &&
					UseFieldInUpdate(Tree.Delta.Fields[i]) && !Unit.InformixLob)
					k++;
				GenField((TSQLResolver)(this), Tree, Alias, SQL, Params, Tree.Delta.Fields[i],
					(Alias == "B"), false);
			}
			// Removes the comma left by the last assignment, e.g. " NAME = ?," becomes " NAME =
			// ?".
			var sql = SQL.get_Strings(SQL.Count - 1);
			SQL.set_Strings(SQL.Count - 1, DropLast(sql, 1));
			GenWhereSQL(Tree, SQL, Params, Provider.UpdateMode, Alias);
			if (k > 0)
			{
				SQL.Add(" RETURNING ");
				int j = k;
				for (int i = 0; i <= (Tree.Delta.FieldCount - 1); i++)
					if ((Tree.Delta.Fields[i].DataType >= TFieldType.ftOraBlob) &&
						(Tree.Delta.Fields[i].DataType < TFieldType.ftVariant) &&
						UseFieldInUpdate(Tree.Delta.Fields[i]))
					{
						--j;
						SQL.Add(SysUtils.Unit.Format("%s ", new object[] { Tree.Delta.Fields[i].FullName }));
						if (j > 0)
							SQL.Add(", ");
						TParam Param = (Params.Add() as TParam);
						object ParVal = Tree.Delta.Fields[i].NewValue;
						if (Variants.Unit.VarIsClear(ParVal))
							ParVal = Tree.Delta.Fields[i].OldValue;
						Param.AssignFieldValue(Tree.Delta.Fields[i], ParVal);
					}
				SQL.Add("INTO ");
				if (k > 0) do
					{
						SQL.Add("? ");
						k--;
						if (k > 0)
							SQL.Add(", ");
					} while (!(k <= 0));
			}
		}

		/// <summary>
		/// Builds a select of the where-eligible columns of one record so their current values can
		/// be reloaded. By default it matches the row by key only.
		/// </summary>
		internal void GenSelectSQL(TUpdateTree Tree, TStrings SQL, TParams Params,
			string Alias, TUpdateMode Mode = TUpdateMode.upWhereKeyOnly)
		{
			TSQLInfo TreeInfo = Tree.Data;
			SQL.Add("select");
			for (int i = 0; i <= (Tree.Delta.FieldCount - 1); i++)
			{
				TField F = Tree.Delta.Fields[i];
				TFieldType FType = F.DataType;
				// Fields typed from ftReference up to before ftOraBlob are left out of the select
				// list.
				if (FType < TFieldType.ftReference || FType >= TFieldType.ftOraBlob)
					if ((F.FieldKind == TFieldKind.fkData) && ((F.ProviderFlags & TProviderFlags.pfInWhere) != 0))
						SQL.Add(SysUtils.Unit.Format(" %s%s%s%1:s,", 
							new object[] { 
								TreeInfo.QuotedTableDot, 
								TreeInfo.QuoteChar,
								F.Origin }));
			}
			var sql = SQL.get_Strings(SQL.Count - 1);
			SQL.set_Strings(SQL.Count - 1, DropLast(sql, 1));
			SQL.Add(SysUtils.Unit.Format(" from %s %s", new object[] { TreeInfo.QuotedTable, Alias }));
			GenWhereSQL(Tree, SQL, Params, Mode, Alias);
		}

		/// <summary>
		/// A field is written only when it has pfInUpdate, is not ftUnknown, ftAutoInc or ftCursor,
		/// lies outside the object-type range, is writable, is a visible data field, has an
		/// assigned NewValue and has a Tag other than 1.
		/// </summary>
		internal bool UseFieldInUpdate(TField Field) =>
			(((Field.ProviderFlags & TProviderFlags.pfInUpdate) != 0) &&
			Field.DataType switch {
				TFieldType.ftUnknown or TFieldType.ftAutoInc or TFieldType.ftCursor => false,
				_ => (((Field.DataType < TFieldType.ftADT) || (Field.DataType >= TFieldType.ftOraBlob))) && ((!Field.ReadOnly) &&
					((Field.FieldKind == TFieldKind.fkData) && ((Field.ProviderFlags & TProviderFlags.pfHidden) == 0) &&
					(!Variants.Unit.VarIsClear(Field.NewValue)) &&
					Variants.VariantHelper.op_Inequality(Field.Tag, Variants.VariantHelper.op_Implicit((sbyte)1))))
				}
			);

		#region GenWhereSQL support
		/// <summary>
		/// Adds conditions for one field and reports whether it added any. ADT fields recurse into
		/// their subfields as object members. Conditions use OldValue, so the row is matched as it
		/// was originally read.
		/// </summary>
		internal static bool GenWhere(TSQLResolver Self, TUpdateTree Tree, 
			TStrings SQL, TParams Params, TUpdateMode GenUpdateMode, 
			string Alias, TField Field, bool InObject)
		{
			TSQLInfo FieldInfo = Tree.Data, ParTreeInfo;
			bool Result = false;
			if (Field.DataType == TFieldType.ftADT)
			{
				for (int i = 0; i <= (((TObjectField)Field).FieldCount - 1); i++)
					if (GenWhere(Self, Tree, SQL, Params, GenUpdateMode, Alias,
						((TObjectField)Field).Fields[i], true))
						Result = true;
			}
			else if (Self.UseFieldInWhere(Field, GenUpdateMode) && (Field.DataSize < 8192))
			{
				Result = true;
				string S;
				// Members of objects are written as alias.quoted full name, e.g. ' A."ADDR"."CITY"
				// = ? and'.
				if (InObject)
				{
					object Value = Field.OldValue;
					// Null or an empty array cannot match with '=', so "is null" is used and no
					// parameter is added.
					if (Variants.Unit.VarIsNull(Value) || (Variants.Unit.VarIsArray(Value) && ((Array)Value).Length == 0))
					{
						FieldInfo = Tree.Data;
						S = SysUtils.Unit.Format(" %s.%s is null and", new object[] {
							Alias,
							Unit.QuoteFullName(Field.FullName, FieldInfo.QuoteChar) });
					}
					else
					{
						FieldInfo = Tree.Data;
						S = SysUtils.Unit.Format(" %s.%s = ? and", new object[] {
							Alias,
							Unit.QuoteFullName(Field.FullName, FieldInfo.QuoteChar) });

						TParam Param = (Params.Add() as TParam);
						Param.AssignFieldValue(Field, Value);
					}
				}
				else
				{
					object Value = Field.OldValue;
					if (Variants.Unit.VarIsNull(Value) ||
						(Variants.Unit.VarIsArray(Value) && ((Array)Value).Length == 0) ||
						(!FieldInfo.IsSQLBased && Field.DataType == TFieldType.ftString && Field.OldValue.ToString().Length == 0))
					{
						ParTreeInfo = Tree.Data;
						S = SysUtils.Unit.Format(" %s%s%s%1:s is null and", new object[] {
							ParTreeInfo.QuotedTableDot,
							FieldInfo.QuoteChar,
							Field.Origin });
					}
					else
					{
						ParTreeInfo = Tree.Data;
						S = SysUtils.Unit.Format(" %s%s%s%1:s = ? and", new object[] {
							ParTreeInfo.QuotedTableDot,
							FieldInfo.QuoteChar,
							Field.Origin});

						TParam Param = (Params.Add() as TParam);
						Param.AssignFieldValue(Field, Value);
					}
				}
				SQL.Add(S);
			}
			return Result;
		}

		/// <summary>
		/// Object, blob, cursor, unknown and non-data fields and Tag 1 are excluded. After that,
		/// upWhereAll needs pfInWhere, upWhereChanged needs pfInWhere plus an assigned NewValue or
		/// else pfInKey, upWhereKeyOnly needs pfInKey, and any other mode accepts the field.
		/// </summary>
		internal bool UseFieldInWhere(TField Field, TUpdateMode Mode) =>
			((!((Field.DataType == TFieldType.ftUnknown) ||
			(Field.DataType == TFieldType.ftCursor) ||
			(((Field.DataType >= TFieldType.ftADT) && (Field.DataType < TFieldType.ftOraBlob))) ||
			((Elrevia.Delphi.System.Unit.bgf(Field) as TField.TFieldClass).IsBlob()) || (Field.FieldKind != TFieldKind.fkData))) &&
			Variants.VariantHelper.op_Inequality(Field.Tag, Variants.VariantHelper.op_Implicit((sbyte)1))) &&
			(Mode switch {
				TUpdateMode.upWhereAll => (Field.ProviderFlags & TProviderFlags.pfInWhere) != 0,
				TUpdateMode.upWhereChanged => (((Field.ProviderFlags & TProviderFlags.pfInWhere) != 0) &&
					(!Variants.Unit.VarIsClear(Field.NewValue))) ||
					((Field.ProviderFlags & TProviderFlags.pfInKey) != 0),
				TUpdateMode.upWhereKeyOnly => (Field.ProviderFlags & TProviderFlags.pfInKey) != 0,
				_ => true
				});
		#endregion

		#region GenInsertSQL support
		/// <summary>
		/// Appends one column to FieldLine and its value expression to ParamLine, adding a
		/// parameter only for '?' entries.
		/// </summary>
		internal static void GenInsert(TSQLResolver Self, TUpdateTree Tree, TStrings SQL, 
			TParams Params, TField Field, ref string FieldLine, ref string ParamLine)
		{
			string S = null;
			// Object-typed columns are written as a constructor call. Subfields recurse with the
			// scratch S as their field line, so only the outer column name enters the column list.
			if ((Field.DataType >= TFieldType.ftADT) &&
				(Field.DataType < TFieldType.ftReference))
			{
				TSQLInfo FieldInfo = Tree.Data;
				FieldLine = SysUtils.Unit.Format("%s%s%s%s%2:s, ", new object[] {
					FieldLine, 
					FieldInfo.QuotedTableDot, 
					FieldInfo.QuoteChar, 
					Field.Origin });
				ParamLine = SysUtils.Unit.Format("%s%s(", new object[] { 
					ParamLine, 
					((TObjectField)Field).ObjectType });
				for (int i = 0; i <= (((TObjectField)Field).FieldCount - 1); i++)
					GenInsert(Self, Tree, SQL, Params,
						((TObjectField)Field).Fields[i], ref S, ref ParamLine);
				// Replaces the last ", " with the closing bracket, e.g. "ADDR_T(?, ?, " becomes
				// "ADDR_T(?, ?), ".
				ParamLine = DropLast(ParamLine, 2) + "), ";
			}
			else
				if (((Field.DataType == TFieldType.ftDataSet) && !string.IsNullOrEmpty(((TObjectField)Field).ObjectType)))
			{
				TSQLInfo FieldInfo = Tree.Data;
				FieldLine = SysUtils.Unit.Format("%s%s%s%s%2:s, ", new object[] {
					FieldLine, 
					FieldInfo.QuotedTableDot, 
					FieldInfo.QuoteChar, 
					Field.Origin });
				ParamLine = SysUtils.Unit.Format("%s%s(), ", new object[] { 
					ParamLine, 
					((TDataSetField)Field).ObjectType });
			}
			else
			{
				// Skips an unusable field, except a null member of an object-typed parent, which
				// is still written as null so every constructor position gets a value.
				if (!Self.UseFieldInUpdate(Field))
					if ((Field.ParentField == null) ||
						(
						((Field.ParentField.DataType < TFieldType.ftADT) || (Field.ParentField.DataType >= TFieldType.ftDataSet)) ||
						!(Variants.Unit.VarIsNull(Field.Value) || (Variants.Unit.VarIsArray(Field.Value) && ((Array)Field.Value).Length == 0))
						)
					)
						return;
				// LOB columns get empty locators here, and their contents are bound later through
				// the caller's RETURNING clause.
				if (((Field.DataType == TFieldType.ftOraBlob) ||
					(Field.DataType == TFieldType.ftOraClob)) && !Unit.InformixLob)
				{
					TSQLInfo FieldInfo = Tree.Data;
					FieldLine = SysUtils.Unit.Format("%s%s%s%s%2:s, ", new object[] {
						FieldLine, 
						FieldInfo.QuotedTableDot, 
						FieldInfo.QuoteChar, 
						Field.Origin });
					if (Field.DataType == TFieldType.ftOraBlob)
						ParamLine = ParamLine + "EMPTY_BLOB(), ";
					else
						ParamLine = ParamLine + "EMPTY_CLOB(), ";
				}
				else
				{
					TSQLInfo FieldInfo = Tree.Data;
					// A null member of an object is written as a literal null without a parameter.
					if ((Field.ParentField != null) &&
						(Variants.Unit.VarIsNull(Field.Value) || (Variants.Unit.VarIsArray(Field.Value) && (((Array)Field.Value).Length == 0))))
					{
						FieldLine = SysUtils.Unit.Format("%s%s%s%s%2:s, ", new object[] {
							FieldLine, 
							FieldInfo.QuotedTableDot, 
							FieldInfo.QuoteChar, 
							Field.Origin });
						ParamLine += "null, ";
						return;
					}
					FieldLine = SysUtils.Unit.Format("%s%s%s%s%2:s, ", new object[] {
						FieldLine, 
						FieldInfo.QuotedTableDot, 
						FieldInfo.QuoteChar, 
						Field.Origin });
					ParamLine += "?, ";
					TParam Param = (Params.Add() as TParam);
					object ParVal = Field.NewValue;
					if (Variants.Unit.VarIsClear(ParVal))
						ParVal = Field.OldValue;
					Param.AssignFieldValue(Field, ParVal);
				}
			}
		}
		#endregion

		#region GenUpdateSQL support
		/// <summary>
		/// Writes one set-clause item per field, each ending in a comma. InObject selects
		/// alias-qualified names and InArray selects bare positional '?' values inside a
		/// constructor.
		/// </summary>
		internal static void GenField(TSQLResolver Self, TUpdateTree Tree, string Alias, TStrings SQL, TParams Params,
			TField Field, bool InObject, bool InArray)
		{
			TSQLInfo TreeInfo = Tree.Data, ParTreeInfo;
			bool InLob = false;
			if (Field.DataType == TFieldType.ftADT)
			{
				// Inside an array an ADT element becomes "Type(...)"; outside one, each subfield
				// emits its own assignment.
				if (InArray)
					SQL.Add(SysUtils.Unit.Format(" %s(", new object[] { ((TObjectField)Field).ObjectType }));
				for (int i = 0; i <= (((TObjectField)Field).FieldCount - 1); i++)
					GenField(Self, Tree, Alias, SQL, Params, ((TObjectField)Field).Fields[i], true, InArray);
				if (InArray)
				{
					string tmp = SQL.get_Strings(SQL.Count - 1);
					SQL.set_Strings(SQL.Count - 1, DropLast(tmp, 1));
					SQL.Add("),");
				}
			}
			else if (Field.DataType == TFieldType.ftArray)
			{
				// An array column is reassigned as a whole: "Name = Type(" followed by one entry
				// per element.
				SQL.Add(SysUtils.Unit.Format("%s = %s(", new object[] {
					Field.FullName,
					((TObjectField)Field).ObjectType
				}));
				for (int i = 0; i <= (((TObjectField)Field).FieldCount - 1); i++)
					GenField(Self, Tree, Alias, SQL, Params,
						((TObjectField)Field).Fields[i], InObject, true);
				// Drops the comma after the last element before closing the constructor.
				string tmp = SQL.get_Strings(SQL.Count - 1);
				SQL.set_Strings(SQL.Count - 1, DropLast(tmp, 1));
				SQL.Add("),");
			}
			else if (InArray)
			{
				// Array elements are always bound positionally, without the UseFieldInUpdate
				// check.
				SQL.Add(" ?,");
				TParam Param = (Params.Add() as TParam);
				var ParVal = Field.NewValue;
				if (Variants.Unit.VarIsClear(ParVal))
					ParVal = Field.OldValue;
				Param.AssignFieldValue(Field, ParVal);
			}
			else if (Self.UseFieldInUpdate(Field))
			{
				// LOB columns are reset to empty locators here; their contents are bound through
				// GenUpdateSQL's RETURNING clause, so no parameter is added.
				if ((Field.DataType == TFieldType.ftOraClob) && !Unit.InformixLob)
				{
					InLob = true;
					if (InObject)
					{
						TreeInfo = Tree.Data;
						SQL.Add(SysUtils.Unit.Format(" %s.%s = EMPTY_CLOB(),", new object[] {
							Alias, 
							Unit.QuoteFullName(Field.FullName, TreeInfo.QuoteChar), 
							Field.FullName }));
					}
					else
					{
						ParTreeInfo = Tree.Data;
						SQL.Add(SysUtils.Unit.Format(" %s%s%s%1:s = EMPTY_CLOB(),", new object[] { 
							ParTreeInfo.QuotedTableDot, 
							TreeInfo.QuoteChar, 
							Field.Origin }));
					}
				}
				else if ((Field.DataType == TFieldType.ftOraBlob) && !Unit.InformixLob)
				{
					InLob = true;
					if (InObject)
					{
						TreeInfo = Tree.Data;
						SQL.Add(SysUtils.Unit.Format(" %s.%s = EMPTY_BLOB(),", new object[] { 
							Alias, 
							Unit.QuoteFullName(Field.FullName, TreeInfo.QuoteChar), 
							Field.FullName }));
					}
					else
					{
						ParTreeInfo = Tree.Data;
						SQL.Add(SysUtils.Unit.Format(" %s%s%s%1:s = EMPTY_BLOB(),", new object[] { 
							ParTreeInfo.QuotedTableDot, 
							TreeInfo.QuoteChar, 
							Field.Origin }));
					}
				}
				else
				{
					if (InObject)
						SQL.Add(SysUtils.Unit.Format(" %s.%s = ?,", new object[] { 
							Alias, 
							Unit.QuoteFullName(Field.FullName, TreeInfo.QuoteChar), 
							Field.FullName }));
					else
					{
						ParTreeInfo = Tree.Data;
						SQL.Add(SysUtils.Unit.Format(" %s%s%s%1:s = ?,", new object[] { 
							ParTreeInfo.QuotedTableDot, 
							TreeInfo.QuoteChar, 
							Field.Origin }));
					}
				}
				if (!InLob)
				{
					TParam Param = (Params.Add() as TParam);
					object ParVal = Field.NewValue;
					if (Variants.Unit.VarIsClear(ParVal))
						ParVal = Field.OldValue;
					Param.AssignFieldValue(Field, ParVal);
				}
			}
		}
		#endregion

		/// <summary>
		/// The source gets the first chance to apply the record; SQL is generated and run only when
		/// PSUpdateRecord returns false.
		/// </summary>
		internal void InternalDoUpdate(TUpdateTree Tree, TUpdateKind UpdateKind)
		{
			if (!((IProviderSupport)Tree.Source).PSUpdateRecord(UpdateKind, Tree.Delta))
			{
				// A missing table name is an error only for top-level trees, because nested trees
				// address rows through their parent.
				if (string.IsNullOrEmpty(Tree.Data.QuotedTable) && !Tree.IsNested)
					Db.Unit.DatabaseError(SNoTableName, null);
				string Alias;
				// Alias "A" is used only when the tree holds typed object fields.
				if (Tree.Data.HasObjects)
					Alias = "A";
				else
					Alias = "";
				FSQL.Clear();
				FParams.Clear();
				switch (UpdateKind)
				{
					case TUpdateKind.ukModify:
						GenUpdateSQL(Tree, FSQL, FParams, Alias);
						break;
					case TUpdateKind.ukInsert:
						GenInsertSQL(Tree, FSQL, FParams);
						break;
					case TUpdateKind.ukDelete:
						GenDeleteSQL(Tree, FSQL, FParams, Alias);
						break;
				}
				DoExecSQL(FSQL, FParams);
			}
		}

		protected internal TDataSetProvider Provider => GetProvider();

		/// <summary>
		/// Loads the row's current database values into the delta: a key-only select is run and its
		/// result is copied in by DoGetValues.
		/// </summary>
		protected internal override void InitializeConflictBuffer(TUpdateTree Tree)
		{
			string Alias;
			if (Tree.Data.HasObjects)
				Alias = "A";
			else
				Alias = "";
			FSQL.Clear();
			FParams.Clear();
			GenSelectSQL(Tree, FSQL, FParams, Alias);
			DoGetValues(FSQL, FParams, Tree.Delta);
		}

		/// <summary>
		/// Runs one statement and requires it to touch exactly one row, unless
		/// poAllowMultiRecordUpdates permits more than one.
		/// </summary>
		protected internal virtual void DoExecSQL(TStringList SQL, TParams Params)
		{
			int RowsAffected;
			object DataSet = null;
			RowsAffected = ((IProviderSupport)Provider.DataSet).PSExecuteStatement(SQL.Text, Params, ref DataSet);
			// Any dataset returned by the statement is not needed and is freed immediately.
			Elrevia.Delphi.System.TObjectHelper.Free(DataSet);
			if ((Provider.Options & TProviderOptions.poAllowMultiRecordUpdates) == 0 && RowsAffected > 1)
			{
				((IProviderSupport)Provider.DataSet).PSEndTransaction(false);
				Provider.FTransactionStarted = false;
				// The rollback undid the records applied before this one too, so the error aborts the batch.
				FMaxErrors = FErrorCount;
				Db.Unit.DatabaseError(STooManyRecordsModified, null);
			}
			// Zero rows means no row still matches the old values used in the where clause, so the
			// record is reported as changed.
			if (RowsAffected < 1)
				Db.Unit.DatabaseError(SRecordChanged, null);
		}

		/// <summary>
		/// Copies current values only when the statement returns a TDataSet, and frees that dataset
		/// even if the copy fails.
		/// </summary>
		protected internal virtual void DoGetValues(TStringList SQL, TParams Params, TDataSet DataSet)
		{
			object PSResult = Variants.Unit.Null();
			((IProviderSupport)Provider.DataSet).PSExecuteStatement(SQL.Text, Params, ref PSResult);
			if ((PSResult != null) && (PSResult is TDataSet))
				try
				{
					(DataSet as TPacketDataSet).AssignCurValues(PSResult as TDataSet);
				}
				finally
				{
					Elrevia.Delphi.System.TObjectHelper.Free(PSResult);
				}
		}

		/// <summary>
		/// Computes the per-tree TSQLInfo that every generator reads through Tree.Data.
		/// </summary>
		protected internal override void InitTreeData(TUpdateTree Tree)
		{
			int i;
			TSQLInfo Data = new TSQLInfo();
			Data.IsSQLBased = ((IProviderSupport)Tree.Source).PSIsSQLBased();
			// Without poUseQuoteChar the quote character is empty, so names are written unquoted.
			if ((Provider.Options & TProviderOptions.poUseQuoteChar) != 0)
				Data.QuoteChar = ((IProviderSupport)Tree.Source).PSGetQuoteChar();
			else
				Data.QuoteChar = "";
			// The table name comes from the delta's TABLE_NAME parameter, then from the source,
			// and the provider's DoGetTableName may still replace it.
			string TableName = Variants.Unit.VarToStr(Tree.Delta.GetOptionalParam("TABLE_NAME"));
			if (string.IsNullOrEmpty(TableName))
				TableName = ((IProviderSupport)Tree.Source).PSGetTableName();
			Provider.DoGetTableName(Tree.Source, ref TableName);
			if (!string.IsNullOrEmpty(TableName))
				Data.QuotedTable = QuotedStr(Data.IsSQLBased, Data.QuoteChar, TableName);
			// SQL-based sources get unqualified column names; others get a "Table." prefix on each
			// column.
			if (Data.IsSQLBased)
				Data.QuotedTableDot = "";
			else
				Data.QuotedTableDot = Data.QuotedTable + ".";
			Data.HasObjects = false;
			// Only top-level fields are checked for object types.
			for (i = 0; i <= (Tree.Delta.FieldCount - 1); i++)
				if ((Tree.Delta.Fields[i] is TObjectField) && !string.IsNullOrEmpty(((TObjectField)Tree.Delta.Fields[i]).ObjectType))
				{
					Data.HasObjects = true;
					break;
				}
			Tree.Data = Data;
		}

		/// <summary>
		/// TSQLInfo holds no resources, so there is nothing to release.
		/// </summary>
		protected internal override void FreeTreeData(TUpdateTree Tree)
		{
		}

		protected internal override void DoUpdate(TUpdateTree Tree) =>
			InternalDoUpdate(Tree, TUpdateKind.ukModify);

		protected internal override void DoDelete(TUpdateTree Tree) =>
			InternalDoUpdate(Tree, TUpdateKind.ukDelete);

		protected internal override void DoInsert(TUpdateTree Tree) =>
			InternalDoUpdate(Tree, TUpdateKind.ukInsert);

		public TSQLResolver(TDataSetProvider AProvider) : base(AProvider)
		{
			FSQL = new TStringList();
			// The parameter collection is created with no owner.
			FParams = new TParams((global::System.MarshalByRefObject)null);
		}

		public override void Dispose()
		{
			// Disposed_ makes repeated calls harmless.
			if (!Disposed_)
			{
				// FreeAndNil takes an object by ref, so each field goes through an object local
				// and is then read back, leaving it null.
				object SQLObj = FSQL;
				SysUtils.Unit.FreeAndNil(ref SQLObj);
				FSQL = SQLObj as TStringList;
				object ParamsObj = FParams;
				SysUtils.Unit.FreeAndNil(ref ParamsObj);
				FParams = ParamsObj as TParams;
				base.Dispose();
				Disposed_ = true;
			}
		}

		/// <summary>
		/// Quotes a table name unless it already starts or ends with ", ' or `. For SQL-based
		/// sources each dot-separated part is quoted, up to two dots: with '"', "SCOTT.EMP" becomes
		/// "SCOTT"."EMP". Other sources quote the whole name.
		/// </summary>
		private static string QuotedStr(bool SQLBased, string QuoteChar, string TableName)
		{
			if (string.IsNullOrEmpty(TableName))
				return "";
			char First = TableName[0];
			char Last = TableName[TableName.Length - 1];
			if (First == '"' || First == '\'' || First == '`' ||
				Last == '"' || Last == '\'' || Last == '`')
				return TableName;
			// The six extra characters are room for the most quote characters inserted with a
			// one-character QuoteChar.
			StringBuilder Buffer = new StringBuilder(TableName.Length + 6);
			Buffer.Append(TableName);
			if (SQLBased)
			{
				int DotPos = TableName.IndexOf('.');
				int SecondDotPos = -1;
				if (DotPos != -1 && DotPos < TableName.Length - 1)
					SecondDotPos = TableName.IndexOf('.', DotPos + 1);
				// The second dot is handled first so that inserting there leaves DotPos valid.
				if (SecondDotPos != -1)
				{
					Buffer.Insert(SecondDotPos + 1, QuoteChar);
					Buffer.Insert(SecondDotPos, QuoteChar);
				}
				if (DotPos != -1)
				{
					Buffer.Insert(DotPos + 1, QuoteChar);
					Buffer.Insert(DotPos, QuoteChar);
				}
			}
			Buffer.Insert(0, QuoteChar);
			Buffer.Append(QuoteChar);
			return Buffer.ToString();
		}

		/// <summary>
		/// Removes Count trailing characters, e.g. DropLast("  (ID, ", 2) is "  (ID". A null
		/// string, or one no longer than Count, yields "".
		/// </summary>
		private static string DropLast(string S, int Count)
		{
			int Len = (S?.Length ?? 0) - Count;
			return Len > 0 ? S.Substring(0, Len) : "";
		}

		[System.CLSCompliant(false), ComVisible(false)]
		public class ResolverFactory : TCustomResolver.ResolverClass
		{
			public static ResolverFactory Instance = new ResolverFactory();

			public ResolverFactory() : base()
			{
				FInstanceTypeHandle = typeof(TSQLResolver).TypeHandle;
				FClassParent = TCustomResolver.ResolverClass.Shared;
			}

			/// <summary>
			/// A provider that is not a TDataSetProvider is passed on as null.
			/// </summary>
			public override object CreateResolver(TBaseProvider AProvider) => 
				new TSQLResolver(AProvider as TDataSetProvider);
		}
	}
}
