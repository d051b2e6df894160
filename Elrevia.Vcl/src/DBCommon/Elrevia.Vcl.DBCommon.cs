/*
 * Declares expression and SQL parsing vocabulary: node classes, operator codes, token kinds for
 * expressions and SQL text, and parser options in ordinal and flag forms. It also declares
 * internal auto-layout structs that group query, tokenizer and cursor fields. All the enumerations
 * are byte-backed, with implicit values in declaration order.
 */
using System;
using System.Runtime.InteropServices;
using System.Configuration.Assemblies;
using Elrevia.Delphi;                  // Pascal compatibility library by Elrevia

namespace Elrevia.Vcl.DBCommon {
public enum NODEClass : byte{
	nodeNULL,
	nodeUNARY,
	nodeBINARY,
	nodeCOMPARE,
	nodeFIELD,
	nodeCONST,
	nodeTUPLE,
	nodeCONTINUE,
	nodeUDF,
	nodeLIST,
	nodeFUNC,
	nodeLISTELEM
}

/// <summary>
/// There are 38 implicit values, from coNOTDEFINED = 0 to coASSIGN = 37. Inserting or reordering a
/// member changes the number of every operator after it.
/// </summary>
public enum TCANOperator : byte{
	coNOTDEFINED,
	coISBLANK,
	coNOTBLANK,
	coEQ,
	coNE,
	coGT,
	coLT,
	coGE,
	coLE,
	coNOT,
	coAND,
	coOR,
	coTUPLE2,
	coFIELD2,
	coCONST2,
	coMINUS,
	coADD,
	coSUB,
	coMUL,
	coDIV,
	coMOD,
	coREM,
	coSUM,
	coCOUNT,
	coMIN,
	coMAX,
	coAVG,
	coCONT,
	coUDF2,
	coCONTINUE2,
	coLIKE,
	coIN,
	coLIST2,
	coUPPER,
	coLOWER,
	coFUNC2,
	coLISTELEM2,
	coASSIGN
}

public enum TExprNodeKind : byte{
	enField,
	enConst,
	enOperator,
	enFunc
}

public enum TExprScopeKind : byte{
	skField,
	skAgg,
	skConst
}

public enum TExprToken : byte{
	etEnd,
	etSymbol,
	etName,
	etLiteral,
	etLParen,
	etRParen,
	etEQ,
	etNE,
	etGE,
	etLE,
	etGT,
	etLT,
	etADD,
	etSUB,
	etMUL,
	etDIV,
	etComma,
	etLIKE,
	etISNULL,
	etISNOTNULL,
	etIN
}

/// <summary>
/// Ordinal n here matches bit 1 &lt;&lt; n of TParserOptions. For example, poFieldDepend is ordinal
/// 5 and flag 32, and all six flags together give 63.
/// </summary>
public enum TParserOption : byte{
	poExtSyntax,
	poAggregate,
	poDefaultExpr,
	poUseOrigNames,
	poFieldNameGiven,
	poFieldDepend
}
[Serializable,
 Flags]
public enum TParserOptions : byte{
	poExtSyntax	= 1 << 0,
	poAggregate	= 1 << 1,
	poDefaultExpr	= 1 << 2,
	poUseOrigNames	= 1 << 3,
	poFieldNameGiven	= 1 << 4,
	poFieldDepend	= 1 << 5
}

/// <summary>
/// There are 26 values, from stUnknown = 0 to stDistinct = 25.
/// </summary>
public enum TSQLToken : byte{
	stUnknown,
	stTableName,
	stFieldName,
	stAscending,
	stDescending,
	stSelect,
	stFrom,
	stWhere,
	stGroupBy,
	stHaving,
	stUnion,
	stPlan,
	stOrderBy,
	stForUpdate,
	stEnd,
	stPredicate,
	stValue,
	stIsNull,
	stIsNotNull,
	stLike,
	stAnd,
	stOr,
	stNumber,
	stAllFields,
	stComment,
	stDistinct
}
/// <summary>
/// These auto-layout structs only group fields; a default instance holds null strings and
/// references and zero integers.
/// </summary>
[StructLayout(LayoutKind.Auto)]
internal struct SqlQueryParams
{
	public Elrevia.Vcl.Db.TParams Params; public string QuoteChar; public bool Native; public string SQL;
}

[StructLayout(LayoutKind.Auto)]
internal struct SqlTokenizerState
{
	public string SQL; public TSQLToken CurSection; public bool DotStart; public Int32 TokenStart;
}

[StructLayout(LayoutKind.Auto)]
internal struct TextCursorState
{
	public Int32 Current; public Int32 Len; public string Origin;
}

[StructLayout(LayoutKind.Auto)]
internal struct TokenSpan
{
	public Int32 P; public Int32 Len;
}
} // Elrevia.Vcl.DBCommon
