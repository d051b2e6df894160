/*
 * Turns expression text into a node tree, then into the engine's byte buffer. SetExprParams resets
 * state, primes one token of lookahead with NextToken and runs a recursive descent. The descent
 * goes from ParseExpr through the AND, NOT, comparison, additive, multiplicative and unary levels
 * down to ParsePrimary. Each level builds nodes through the TFilterExpr the parser owns. All
 * levels share the scanner fields, reading the current token and calling NextToken to consume it.
 * Once the text is consumed, GetFilterData serializes the root into FilterData and DataSize.
 */
namespace Elrevia.Vcl.DBCommon
{
	using Elrevia.Delphi.System;
	using Elrevia.Vcl;
	using Elrevia.Vcl.Classes;
	using Elrevia.Vcl.Db;
	using System;
	using System.ComponentModel;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Parses the text of a filter, constraint, default or aggregate expression and hands the tree
	/// to a TFilterExpr, whose buffer (FilterData, DataSize bytes) the dataset engine evaluates.
	/// Syntax: OR, AND, NOT; = &lt;&gt; &lt; &gt; &lt;= &gt;=, LIKE, IS [NOT] NULL, IN (list); + - * /;
	/// field names (bare, or in [ ] or " "), 'strings' (doubled quote inside), numbers, NULL, TRUE,
	/// FALSE; functions name(args), where SUM, COUNT, MIN, MAX and AVG are aggregates (COUNT(*)
	/// counts records) and need poAggregate. Errors raise EDatabaseError.
	/// </summary>
	public class TExprParser : object, IDisposable
	{
		/// <summary>
		/// The dataset, field map and dependent-field set are not read here; they are handed to
		/// each TFilterExpr that SetExprParams makes.
		/// </summary>
		internal TDataSet FDataSet;
		internal byte[] FFieldMap;
		internal TBits FDependentFields;
		internal TFilterExpr FFilter;
		internal string FText = "";
		/// <summary>
		/// Index in FText where the next scan starts; FTokenPtr is where the current token began,
		/// after white space.
		/// </summary>
		internal int FSourcePtr;
		internal int FTokenPtr;
		internal string FTokenString = "";
		/// <summary>
		/// The one token of lookahead: its kind, its text (names and strings without their brackets
		/// or quotes), and for literals its value and field type. FTokenType is not reset for other
		/// tokens.
		/// </summary>
		internal TExprToken FToken;
		internal object FTokenValue;
		internal TFieldType FTokenType;
		internal byte[] FFilterData = new byte[0];
		internal int FDataSize;
		protected internal bool Disposed_;

		static TExprParser()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}

		/// <summary>
		/// An empty Text parses nothing yet; SetExprParams gives the expression later.
		/// </summary>
		public TExprParser(TDataSet DataSet, [In] string Text, TFilterOptions Options, TParserOptions ParserOptions, [In] string FieldName, TBits DepFields, byte[] FieldMap)
		{
			FDataSet = DataSet;
			FFieldMap = FieldMap;
			FDependentFields = DepFields;
			if (Elrevia.Delphi.System.Unit.bgv(Text, "") != 0)
				SetExprParams(Text, Options, ParserOptions, FieldName);
		}

		/// <summary>
		/// Parses Text anew; the previous buffer is dropped. With poDefaultExpr and a field name
		/// the result assigns the expression to that field.
		/// </summary>
		public void SetExprParams([In] string Text, TFilterOptions Options, TParserOptions ParserOptions, [In] string FieldName)
		{
			if (FFilter != null) FFilter.Dispose();
			FFilter = new TFilterExpr(FDataSet, Options, ParserOptions, FieldName, FDependentFields, FFieldMap);
			// Both results are cleared before parsing, so an error part-way leaves FilterData
			// empty and DataSize 0.
			FFilterData = new byte[0];
			FDataSize = 0;
			FText = Text ?? "";
			FSourcePtr = 0;
			// Primes the lookahead; empty or all-white-space text gives etEnd and raises
			// SExprNothing.
			NextToken();
			if (FToken == TExprToken.etEnd) Error("SExprNothing");
			TExprNode Root = ParseExpr();
			// Leftover tokens are an error: 'A = 1 B' parses A = 1, stops at the name B and raises
			// SExprTermination.
			if (FToken != TExprToken.etEnd) Error("SExprTermination");
			// For field Total and text 'Qty * 2', the root becomes an assignment node with Total
			// on the left and Qty * 2 on the right.
			if ((ParserOptions & TParserOptions.poDefaultExpr) != 0 && Elrevia.Delphi.System.Unit.bgv(FieldName, "") != 0)
				Root = FFilter.NewNode(TExprNodeKind.enOperator, TCANOperator.coASSIGN, Elrevia.Vcl.Variants.Unit.Unassigned(),
					FFilter.NewNode(TExprNodeKind.enField, TCANOperator.coNOTDEFINED, FieldName, null, null), Root);
			FFilterData = FFilter.GetFilterData(Root);
			FDataSize = FFilter.FExprBufSize;
		}

		[Browsable(false)]
		public byte[] FilterData => FFilterData;

		[Browsable(false)]
		public int DataSize => FDataSize;

		/// <summary>
		/// Key names a DBConsts message, raised as EDatabaseError with no component; ErrorFmt
		/// passes Arg as its one format argument.
		/// </summary>
		internal void Error(string Key)
		{
			Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:" + Key), null);
		}

		internal void ErrorFmt(string Key, object Arg)
		{
			Elrevia.Vcl.Db.Unit.DatabaseErrorFmt(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:" + Key), new object[] { Arg }, null);
		}

		//-- tokens -----------------------------------------------------------------------------

		static bool IsNameChar(char C) => char.IsLetterOrDigit(C) || C == '_' || C == '.' || C == '$' || C == '#';

		/// <summary>
		/// Bracketed or double-quoted names run to the closing mark and may hold spaces or
		/// keywords, as in [Order Date] or [AND]; an unclosed one raises SExprNameError.
		/// </summary>
		internal void NextToken()
		{
			string S = FText;
			int P = FSourcePtr;
			while (P < S.Length && char.IsWhiteSpace(S[P])) P++;
			FTokenPtr = P;
			FTokenValue = null;
			FTokenString = "";
			if (P >= S.Length)
			{
				FToken = TExprToken.etEnd;
				FSourcePtr = P;
				return;
			}
			char C = S[P];
			if (C == '[' || C == '"')
			{
				char Close = C == '[' ? ']' : '"';
				int Start = ++P;
				while (P < S.Length && S[P] != Close) P++;
				if (P >= S.Length) Error("SExprNameError");
				FTokenString = S.Substring(Start, P - Start);
				FToken = TExprToken.etName;
				P++;
			}
			else if (C == '\'')
			{
				// A quote inside a string is doubled: 'it''s' gives it's. Text ending before the
				// closing quote raises SExprStringError.
				System.Text.StringBuilder B = new System.Text.StringBuilder();
				P++;
				while (true)
				{
					if (P >= S.Length) Error("SExprStringError");
					if (S[P] == '\'')
					{
						if (P + 1 < S.Length && S[P + 1] == '\'') { B.Append('\''); P += 2; continue; }
						P++;
						break;
					}
					B.Append(S[P++]);
				}
				FTokenString = B.ToString();
				FTokenValue = FTokenString;
				FTokenType = TFieldType.ftString;
				FToken = TExprToken.etLiteral;
			}
			else if (char.IsDigit(C) || (C == '.' && P + 1 < S.Length && char.IsDigit(S[P + 1])))
			{
				// A number starts with a digit or with a point before a digit (.5). An 'e' without
				// digits after it is left for the next token, so '1e' gives 1, then the name e.
				int Start = P;
				bool IsFloat = false;
				while (P < S.Length && char.IsDigit(S[P])) P++;
				if (P < S.Length && S[P] == '.') { IsFloat = true; P++; while (P < S.Length && char.IsDigit(S[P])) P++; }
				if (P < S.Length && (S[P] == 'e' || S[P] == 'E'))
				{
					int Q = P + 1;
					if (Q < S.Length && (S[Q] == '+' || S[Q] == '-')) Q++;
					if (Q < S.Length && char.IsDigit(S[Q])) { IsFloat = true; P = Q; while (P < S.Length && char.IsDigit(S[P])) P++; }
				}
				FTokenString = S.Substring(Start, P - Start);
				int I;
				// NumberStyles.None accepts digits only; digits too large for int, such as
				// 3000000000, fall through to double.
				if (!IsFloat && int.TryParse(FTokenString, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out I))
				{
					FTokenValue = I;
					FTokenType = TFieldType.ftInteger;
				}
				else
				{
					FTokenValue = double.Parse(FTokenString, System.Globalization.CultureInfo.InvariantCulture);
					FTokenType = TFieldType.ftFloat;
				}
				FToken = TExprToken.etLiteral;
			}
			else if (char.IsLetter(C) || C == '_')
			{
				// Names go on over letters, digits, '_', '.', '$' and '#', so Cust.Name is one
				// token. Keywords match in any case, and the token text keeps the case written.
				int Start = P;
				while (P < S.Length && IsNameChar(S[P])) P++;
				FTokenString = S.Substring(Start, P - Start);
				FToken = TExprToken.etName;
				switch (FTokenString.ToUpperInvariant())
				{
					case "AND":
					case "OR":
					case "NOT":
						FToken = TExprToken.etSymbol;
						break;
					case "LIKE":
						FToken = TExprToken.etLIKE;
						break;
					case "IN":
						FToken = TExprToken.etIN;
						break;
					case "NULL":
						FToken = TExprToken.etLiteral;
						FTokenValue = Elrevia.Vcl.Variants.Unit.Null();
						FTokenType = TFieldType.ftUnknown;
						break;
					case "TRUE":
					case "FALSE":
						FToken = TExprToken.etLiteral;
						FTokenValue = (ushort)(FTokenString.Length == 4 ? 1 : 0);
						FTokenType = TFieldType.ftBoolean;
						break;
					case "IS":
						// IS NULL / IS NOT NULL are one token each.
						FSourcePtr = P;
						// PeekWord moves P past NOT and NULL, and FSourcePtr = P after the switch
						// consumes them, so 'x IS NOT NULL' yields one etISNOTNULL token. 'IS
						// EMPTY' raises SExprExpected with NULL.
						string Next = PeekWord(ref P);
						bool Not = string.Equals(Next, "NOT", StringComparison.OrdinalIgnoreCase);
						if (Not) Next = PeekWord(ref P);
						if (!string.Equals(Next, "NULL", StringComparison.OrdinalIgnoreCase)) ErrorFmt("SExprExpected", "NULL");
						FToken = Not ? TExprToken.etISNOTNULL : TExprToken.etISNULL;
						break;
				}
			}
			else
			{
				// '<' and '>' look one character ahead for <>, <= and >=; any other character,
				// such as ';', raises SExprInvalidChar.
				P++;
				switch (C)
				{
					case '(': FToken = TExprToken.etLParen; break;
					case ')': FToken = TExprToken.etRParen; break;
					case ',': FToken = TExprToken.etComma; break;
					case '+': FToken = TExprToken.etADD; break;
					case '-': FToken = TExprToken.etSUB; break;
					case '*': FToken = TExprToken.etMUL; break;
					case '/': FToken = TExprToken.etDIV; break;
					case '=': FToken = TExprToken.etEQ; break;
					case '<':
						if (P < S.Length && S[P] == '>') { P++; FToken = TExprToken.etNE; }
						else if (P < S.Length && S[P] == '=') { P++; FToken = TExprToken.etLE; }
						else FToken = TExprToken.etLT;
						break;
					case '>':
						if (P < S.Length && S[P] == '=') { P++; FToken = TExprToken.etGE; }
						else FToken = TExprToken.etGT;
						break;
					default:
						ErrorFmt("SExprInvalidChar", C.ToString());
						break;
				}
				FTokenString = S.Substring(FTokenPtr, P - FTokenPtr);
			}
			FSourcePtr = P;
		}

		/// <summary>
		/// Reads the next run of name characters after white space without touching the current
		/// token; returns "" when none follows.
		/// </summary>
		string PeekWord(ref int P)
		{
			string S = FText;
			while (P < S.Length && char.IsWhiteSpace(S[P])) P++;
			int Start = P;
			while (P < S.Length && IsNameChar(S[P])) P++;
			return S.Substring(Start, P - Start);
		}

		/// <summary>
		/// Only AND, OR and NOT become etSymbol, so a bracketed [OR] never matches.
		/// </summary>
		bool IsSymbol(string Word) => FToken == TExprToken.etSymbol && string.Equals(FTokenString, Word, StringComparison.OrdinalIgnoreCase);

		//-- grammar ----------------------------------------------------------------------------

		internal TExprNode ParseExpr()
		{
			// OR binds loosest and groups left: 'A OR B AND C' gives OR(A, AND(B, C)).
			TExprNode Left = ParseAnd();
			while (IsSymbol("OR"))
			{
				NextToken();
				Left = FFilter.NewNode(TExprNodeKind.enOperator, TCANOperator.coOR, Elrevia.Vcl.Variants.Unit.Unassigned(), Left, ParseAnd());
			}
			return Left;
		}

		TExprNode ParseAnd()
		{
			TExprNode Left = ParseNot();
			while (IsSymbol("AND"))
			{
				NextToken();
				Left = FFilter.NewNode(TExprNodeKind.enOperator, TCANOperator.coAND, Elrevia.Vcl.Variants.Unit.Unassigned(), Left, ParseNot());
			}
			return Left;
		}

		TExprNode ParseNot()
		{
			// NOT covers a whole comparison and may repeat, giving NOT(NOT(X)); the second operand
			// is null.
			if (IsSymbol("NOT"))
			{
				NextToken();
				return FFilter.NewNode(TExprNodeKind.enOperator, TCANOperator.coNOT, Elrevia.Vcl.Variants.Unit.Unassigned(), ParseNot(), null);
			}
			return ParseCompare();
		}

		/// <summary>
		/// At most one comparison per level: in 'A = B = C' the second = is left over, and
		/// SetExprParams raises SExprTermination. IS NULL and IN return early with their own nodes.
		/// </summary>
		TExprNode ParseCompare()
		{
			TExprNode Left = ParseAdd();
			TCANOperator Op;
			switch (FToken)
			{
				case TExprToken.etEQ: Op = TCANOperator.coEQ; break;
				case TExprToken.etNE: Op = TCANOperator.coNE; break;
				case TExprToken.etGE: Op = TCANOperator.coGE; break;
				case TExprToken.etLE: Op = TCANOperator.coLE; break;
				case TExprToken.etGT: Op = TCANOperator.coGT; break;
				case TExprToken.etLT: Op = TCANOperator.coLT; break;
				case TExprToken.etLIKE: Op = TCANOperator.coLIKE; break;
				case TExprToken.etISNULL:
				case TExprToken.etISNOTNULL:
					Op = FToken == TExprToken.etISNULL ? TCANOperator.coISBLANK : TCANOperator.coNOTBLANK;
					NextToken();
					return FFilter.NewNode(TExprNodeKind.enOperator, Op, Elrevia.Vcl.Variants.Unit.Unassigned(), Left, null);
				case TExprToken.etIN:
					NextToken();
					if (FToken != TExprToken.etLParen) ErrorFmt("SExprExpected", "(");
					NextToken();
					// 'X IN ()' raises SExprEmptyInList. Items are arithmetic expressions retyped
					// to match X and are kept in FArgs, with X as first operand: 'X IN (1, 2)' has
					// two args.
					if (FToken == TExprToken.etRParen) Error("SExprEmptyInList");
					TExprNode InNode = FFilter.NewNode(TExprNodeKind.enOperator, TCANOperator.coIN, Elrevia.Vcl.Variants.Unit.Unassigned(), Left, null);
					InNode.FArgs = new TList();
					while (true)
					{
						TExprNode Item = ParseAdd();
						MatchConstType(Left, Item);
						InNode.FArgs.Add(Item);
						if (FToken == TExprToken.etComma) { NextToken(); continue; }
						if (FToken != TExprToken.etRParen) Error("SExprNoRParenOrComma");
						NextToken();
						break;
					}
					return InNode;
				default:
					return Left;
			}
			NextToken();
			TExprNode Right = ParseAdd();
			// Both directions are tried, so a text constant is retyped on whichever side the field
			// stands.
			MatchConstType(Left, Right);
			MatchConstType(Right, Left);
			return FFilter.NewNode(TExprNodeKind.enOperator, Op, Elrevia.Vcl.Variants.Unit.Unassigned(), Left, Right);
		}

		/// <summary>
		/// A text constant compared with a date, time or time-stamp field is read as that type.
		/// </summary>
		static void MatchConstType(TExprNode Field, TExprNode Const)
		{
			// Only the type changes, not the value: a text constant beside a date field takes
			// ftDate; other pairs pass unchanged.
			if (Field.FKind != TExprNodeKind.enField || Const.FKind != TExprNodeKind.enConst || Const.FDataType != TFieldType.ftString) return;
			switch (Field.FDataType)
			{
				case TFieldType.ftDate:
				case TFieldType.ftTime:
				case TFieldType.ftDateTime:
				case TFieldType.ftTimeStamp:
					Const.FDataType = Field.FDataType;
					break;
			}
		}

		/// <summary>
		/// '+' and '-' group left, below '*' and '/': 'A - B - C' is SUB(SUB(A, B), C), and 'A + B
		/// * C' is ADD(A, MUL(B, C)).
		/// </summary>
		TExprNode ParseAdd()
		{
			TExprNode Left = ParseMul();
			while (FToken == TExprToken.etADD || FToken == TExprToken.etSUB)
			{
				TCANOperator Op = FToken == TExprToken.etADD ? TCANOperator.coADD : TCANOperator.coSUB;
				NextToken();
				Left = FFilter.NewNode(TExprNodeKind.enOperator, Op, Elrevia.Vcl.Variants.Unit.Unassigned(), Left, ParseMul());
			}
			return Left;
		}

		TExprNode ParseMul()
		{
			TExprNode Left = ParseUnary();
			while (FToken == TExprToken.etMUL || FToken == TExprToken.etDIV)
			{
				TCANOperator Op = FToken == TExprToken.etMUL ? TCANOperator.coMUL : TCANOperator.coDIV;
				NextToken();
				Left = FFilter.NewNode(TExprNodeKind.enOperator, Op, Elrevia.Vcl.Variants.Unit.Unassigned(), Left, ParseUnary());
			}
			return Left;
		}

		/// <summary>
		/// A minus before a number negates the constant; before anything else it becomes 0 - x.
		/// </summary>
		TExprNode ParseUnary()
		{
			if (FToken != TExprToken.etSUB) return ParsePrimary();
			NextToken();
			if (FToken == TExprToken.etLiteral && (FTokenType == TFieldType.ftInteger || FTokenType == TFieldType.ftFloat))
			{
				// The sign is folded into the pending literal: '-5' gives the constant -5, while
				// '--5' gives SUB(0, -5), since the first minus sees another minus.
				FTokenValue = FTokenType == TFieldType.ftInteger ? (object)(-(int)FTokenValue) : (object)(-(double)FTokenValue);
				return ParsePrimary();
			}
			TExprNode Zero = NewConst(0, TFieldType.ftInteger);
			return FFilter.NewNode(TExprNodeKind.enOperator, TCANOperator.coSUB, Elrevia.Vcl.Variants.Unit.Unassigned(), Zero, ParseUnary());
		}

		TExprNode NewConst(object Value, TFieldType DataType)
		{
			TExprNode Node = FFilter.NewNode(TExprNodeKind.enConst, TCANOperator.coNOTDEFINED, Value, null, null);
			Node.FDataType = DataType;
			return Node;
		}

		TExprNode ParsePrimary()
		{
			TExprNode Result;
			switch (FToken)
			{
				case TExprToken.etLParen:
					NextToken();
					Result = ParseExpr();
					if (FToken != TExprToken.etRParen) Error("SExprNoRParen");
					NextToken();
					return Result;
				case TExprToken.etLiteral:
					Result = NewConst(FTokenValue, FTokenType);
					NextToken();
					return Result;
				case TExprToken.etName:
					string Name = FTokenString;
					// Name and Quoted are read before NextToken overwrites FTokenString and
					// FTokenPtr; only an unquoted name before '(' is a function, so [F](X) is not
					// a call.
					bool Quoted = FTokenPtr < FText.Length && (FText[FTokenPtr] == '[' || FText[FTokenPtr] == '"');
					NextToken();
					if (!Quoted && FToken == TExprToken.etLParen) return ParseFunction(Name);
					return FFilter.NewNode(TExprNodeKind.enField, TCANOperator.coNOTDEFINED, Name, null, null);
				case TExprToken.etEnd:
					// At the end of text the message gets an empty argument; otherwise it gets the
					// unexpected token's text, such as ')' in 'A = )'.
					ErrorFmt("SExprExpected", "");
					return null;
				default:
					ErrorFmt("SExprExpected", FTokenString);
					return null;
			}
		}

		/// <summary>
		/// The current token is the '(' after Name. Aggregates carry their operator (coSUM..coAVG)
		/// and are written like every function: a function node with its name and argument list.
		/// </summary>
		TExprNode ParseFunction(string Name)
		{
			// Names are upper-cased; any name but the five aggregates gives a coFUNC2 node, and an
			// aggregate without poAggregate raises SExprNoAggFilter.
			string Upper = Name.ToUpperInvariant();
			TCANOperator Op = TCANOperator.coFUNC2;
			switch (Upper)
			{
				case "SUM": Op = TCANOperator.coSUM; break;
				case "COUNT": Op = TCANOperator.coCOUNT; break;
				case "MIN": Op = TCANOperator.coMIN; break;
				case "MAX": Op = TCANOperator.coMAX; break;
				case "AVG": Op = TCANOperator.coAVG; break;
			}
			bool IsAgg = Op != TCANOperator.coFUNC2;
			if (IsAgg && (FFilter.FParserOptions & TParserOptions.poAggregate) == 0) Error("SExprNoAggFilter");
			TExprNode Node = FFilter.NewNode(TExprNodeKind.enFunc, Op, Upper, null, null);
			if (IsAgg) Node.FScopeKind = TExprScopeKind.skAgg;
			NextToken();
			// For COUNT(*) FArgs stays null, unlike 'F()', whose list is empty.
			if (Op == TCANOperator.coCOUNT && FToken == TExprToken.etMUL)
			{
				// COUNT(*): no argument list, so every record counts.
				NextToken();
				if (FToken != TExprToken.etRParen) Error("SExprNoRParen");
				NextToken();
				return Node;
			}
			Node.FArgs = new TList();
			if (FToken == TExprToken.etRParen)
			{
				NextToken();
				return Node;
			}
			// Each argument is a full expression, so 'SUM(A * B)' is accepted; a missing ')' or
			// ',' raises SExprNoRParenOrComma.
			while (true)
			{
				Node.FArgs.Add(ParseExpr());
				if (FToken == TExprToken.etComma) { NextToken(); continue; }
				if (FToken != TExprToken.etRParen) Error("SExprNoRParenOrComma");
				NextToken();
				break;
			}
			return Node;
		}

		/// <summary>
		/// Disposes the owned TFilterExpr once; Disposed_ makes later calls do nothing.
		/// </summary>
		public virtual void Dispose()
		{
			if (!Disposed_)
			{
				if (FFilter != null) FFilter.Dispose();
				FFilter = null;
				Disposed_ = true;
			}
		}

		public void Free()
		{
			TObjectHelper.Free(this);
		}
	}
}
