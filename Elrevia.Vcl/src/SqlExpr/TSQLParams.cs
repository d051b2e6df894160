/*
 * Parses a statement's SQL to find the table it targets and, for each ? placeholder, the column it
 * is compared with or assigned to. These names are stored in FFieldName in placeholder order.
 * Parse first rewrites the SQL through ParseSQL, then hands it to ParseSelect (which also handles
 * delete), ParseInsert or ParseUpdate according to its leading verb; each returns the table name
 * it found, or empty text. GetFieldName reads the collected names by index, and BindAllFields
 * reports an insert written without a column list.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Elrevia.Delphi;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.DBCommon;
using Elrevia.Vcl.Db;
using Elrevia.Vcl.SysUtils;

namespace Elrevia.Vcl.SqlExpr {
	/// <remarks>
	/// TSQLParams extends TParams by parsing the SQL to find the table name and
	/// the fields that the parameters bind to.
	/// </remarks>
	internal class TSQLParams : TParams {
		[CLSCompliantAttribute(false), ComVisibleAttribute(false)]
		protected internal class SQLParamsMetaclass : Elrevia.Vcl.Db.TParams.ParamsClass {
			public static SQLParamsMetaclass Instance12 = new SQLParamsMetaclass();
			public SQLParamsMetaclass() {
				FInstanceTypeHandle = typeof(TSQLParams).TypeHandle;
				FClassParent = TParams.ParamsClass.Instance;
			}
			static SQLParamsMetaclass() {
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TSQLParams).TypeHandle);
			}
			public override System.Object CreateInstance(System.MarshalByRefObject Owner) {
				return new TSQLParams(Owner);
			}
		}

		/// <summary>
		/// Column names in the order their placeholders were matched; Parse appends to this list
		/// and never clears it.
		/// </summary>
		internal TStrings FFieldName;
		internal Boolean FBindAllFields = false;

		internal String ParseSelect(String SQL, Boolean bDeleteQuery) {
			String r = default;
			TSQLToken Token, OldToken, LastStatementToken = default;
			Int32 Start, i;
			Boolean WhereSection;
			String Statement = "";
			// Parses only when no nested ' select ' follows, searching from position 9 for a
			// select and anywhere for a delete; otherwise the empty Statement is returned.
			if ((!bDeleteQuery && (StrUtils.Unit.PosEx(" select ", SysUtils.Unit.LowerCase(SQL), 9) <= 1)) || (bDeleteQuery && (Delphi.System.Unit.Pos(" select ", SysUtils.Unit.LowerCase(SQL)) <= 1))) {
				if (bDeleteQuery) {
					// Turns a delete into a select so that one loop serves both: 'delete from t
					// where a = ?' becomes ' select * from t where a = ?'.
					SQL = " select * " + SQL.Substring(global::System.Math.Min(8 - 1, SQL.Length));
				}
				Start = 1;
				OldToken = TSQLToken.stUnknown;
				LastStatementToken = TSQLToken.stUnknown;
				WhereSection = false;
				i = 0;
				while (true) {
					String S;
					Token = DBCommon.Unit.NextSQLToken(SQL, ref Start, out S, OldToken);
					if (Token == TSQLToken.stWhere) {
						WhereSection = true;
						LastStatementToken = TSQLToken.stWhere;
					} else if (Token == TSQLToken.stTableName) {
						// A dot right after the name marks a qualified name, so the next token,
						// the part after the dot, becomes the table name.
						if ((Start <= SQL.Length) && (SQL[Start - 1] == '.')) {
							DBCommon.Unit.NextSQLToken(SQL, ref Start, out S, OldToken);
						}
						Statement = S;
					} else if ((Token == TSQLToken.stValue) && (LastStatementToken == TSQLToken.stWhere)) {
						// After WHERE, a value token is treated as a field name so that its
						// placeholder can be matched.
						Token = TSQLToken.stFieldName;
					}
					// Remembers the latest clause keyword and passes it back to the tokenizer as
					// context.
					if (Token >= TSQLToken.stSelect && Token <= TSQLToken.stForUpdate) {
						OldToken = Token;
					}
					if ((Token != TSQLToken.stFieldName) && (Token != TSQLToken.stEnd)) {
						continue;
					}
					// Reads ahead to the next field name, the end, or a token in the
					// stValue..stIsNotNull range, leaving that token's text in r for the
					// placeholder test.
					if (WhereSection && (Token == TSQLToken.stFieldName)) {
						do {
							Token = DBCommon.Unit.NextSQLToken(SQL, ref Start, out r, OldToken);
							if (Token >= TSQLToken.stSelect && Token <= TSQLToken.stForUpdate) {
								OldToken = Token;
							}
						} while (!((Token == TSQLToken.stFieldName) || (Token == TSQLToken.stEnd) || (Token >= TSQLToken.stValue && Token <= TSQLToken.stIsNotNull)));
					}
					if (String.CompareOrdinal(r, "?") == 0) {
						FFieldName.Add(S);
						i = i + 1;
					}
					// Stops once every parameter has a column name or the SQL ends.
					if (i == Count || Token == TSQLToken.stEnd) {
						break;
					}
				}
				// Falls back to the table-name helper when no table-name token was seen.
				if (String.IsNullOrEmpty(Statement)) {
					Statement = DBCommon.Unit.GetTableNameFromSQL(SQL);
				}
			}
			return Statement;
		}

		internal String ParseUpdate(String SQL) {
			TSQLToken Token, OldToken;
			Int32 Start, i;
			String Statement = "";
			String S, Param = default;
			// Parses only when ' select ' does not appear past the first character. The first
			// tokens read are the verb and the table name.
			if (Delphi.System.Unit.Pos(" select ", SysUtils.Unit.LowerCase(SQL)) <= 1) {
				Start = 1;
				OldToken = TSQLToken.stUnknown;
				DBCommon.Unit.NextSQLToken(SQL, ref Start, out S, OldToken);
				DBCommon.Unit.NextSQLToken(SQL, ref Start, out S, OldToken);
				if ((Start <= SQL.Length) && (SQL[Start - 1] == '.')) {
					DBCommon.Unit.NextSQLToken(SQL, ref Start, out S, OldToken);
				}
				Statement = S;
				DBCommon.Unit.NextSQLToken(SQL, ref Start, out S, OldToken);// 'set'
				i = 0;
				// Tokenizes the set list with select as the context.
				OldToken = TSQLToken.stSelect;
				while (true) {
					Token = DBCommon.Unit.NextSQLToken(SQL, ref Start, out S, OldToken);
					if (Token >= TSQLToken.stSelect && Token <= TSQLToken.stForUpdate) {
						OldToken = Token;
					}
					if ((Token != TSQLToken.stFieldName) && (Token != TSQLToken.stEnd)) {
						continue;
					}
					// A field-name token whose text contains 'values(' or 'values (' is not
					// matched against a placeholder.
					if ((Delphi.System.Unit.Pos("values(", SysUtils.Unit.LowerCase(S)) <= 0) && (Delphi.System.Unit.Pos("values (", SysUtils.Unit.LowerCase(S)) <= 0)) {
						if (Token == TSQLToken.stFieldName) {
							do {
								Token = DBCommon.Unit.NextSQLToken(SQL, ref Start, out Param, OldToken);
								if (Token >= TSQLToken.stSelect && Token <= TSQLToken.stForUpdate) {
									OldToken = Token;
								}
							} while (!((Token == TSQLToken.stFieldName) || (Token == TSQLToken.stEnd) || (Token >= TSQLToken.stValue && Token <= TSQLToken.stIsNotNull)));
						}
						if (String.CompareOrdinal(Param, "?") == 0) {
							FFieldName.Add(S);
							i = i + 1;
						}
					}
					if (i == Count || Token == TSQLToken.stEnd) {
						break;
					}
				}
			}
			return Statement;
		}

		internal String ParseInsert(String SQL) {
			TSQLToken Token;
			String Statement = "";
			if (Delphi.System.Unit.Pos(" select ", SysUtils.Unit.LowerCase(SQL)) <= 1) {
				Int32 Start = 1;
				Token = TSQLToken.stUnknown;
				String S;
				DBCommon.Unit.NextSQLToken(SQL, ref Start, out S, Token);
				DBCommon.Unit.NextSQLToken(SQL, ref Start, out S, Token);// ' insert into '
				DBCommon.Unit.NextSQLToken(SQL, ref Start, out S, Token);
				if ((Start <= SQL.Length) && (SQL[Start - 1] == '.')) {
					DBCommon.Unit.NextSQLToken(SQL, ref Start, out S, Token);
				}
				Statement = S;
				DBCommon.Unit.NextSQLToken(SQL, ref Start, out S, Token);// 'values'
				// A values keyword straight after the table name means there is no column list, so
				// all fields are to be bound.
				if (String.CompareOrdinal(SysUtils.Unit.LowerCase(S), "values") == 0) {
					FBindAllFields = true;
				}
			}
			return Statement;
		}

		internal bool Disposed_;

		public TSQLParams(System.MarshalByRefObject Owner) : base(Owner) {
			FBindAllFields = false;
			FFieldName = new TStringList();
		}

		/// <summary>
		/// Guarded so that base disposal and freeing FFieldName happen only once.
		/// </summary>
		public override void Dispose() {
			if (!Disposed_) {
				base.Dispose();
				object fieldName = FFieldName;
				SysUtils.Unit.FreeAndNil(ref fieldName);
				FFieldName = fieldName as TStrings;
				Disposed_ = true;
			}
		}

		[BrowsableAttribute(false)]
		public Boolean BindAllFields {
			get { return FBindAllFields; }
		}

		public String GetFieldName(Int32 index) {
			return FFieldName[index];
		}

		public String Parse(ref String SQL, Boolean DoCreate) {
			SQL = ParseSQL(SQL, DoCreate);
			// The first six characters, lowercased, pick the parser, so 'SELECT' also matches; a
			// null result gives no verb and the method returns empty text.
			String Statement = SysUtils.Unit.LowerCase(SQL == null ? "" : SQL.Substring(0, global::System.Math.Min(6, SQL.Length)));
			if (String.CompareOrdinal(Statement, "select") == 0) {
				return ParseSelect(SQL, false);
			} else if (String.CompareOrdinal(Statement, "delete") == 0) {
				return ParseSelect(SQL, true);
			} else if (String.CompareOrdinal(Statement, "insert") == 0) {
				return ParseInsert(SQL);
			} else if (String.CompareOrdinal(Statement, "update") == 0) {
				return ParseUpdate(SQL);
			} else {
				return "";
			}
		}
	}
}
