/*
 * Scans SQL text with a small tokenizer and uses it to pull facts out of queries: the first table
 * after FROM, whether FROM names more than one table, an index definition built from ORDER BY, and
 * a parameter WHERE condition spliced in after the table. NextSQLToken is the core; it reads one
 * token from a 1-based position, advances that position, and hands plain words to ClassifyToken,
 * which may read ahead through TryMatchToken for two-word keywords. Callers loop on NextSQLToken
 * and track the current section, so that words after FROM count as table names. They test the
 * character left at the returned position to follow dotted names. GetFieldInfo separately splits a
 * dotted origin string into database, table and field parts.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using Elrevia.Delphi;
using Elrevia.Vcl;
using Elrevia.Vcl.Db;

namespace Elrevia.Vcl.DBCommon
{
public class Unit
{
    internal static readonly TCANOperator[] ReverseOperator;

    internal static readonly ushort BoolFalse;

    internal static readonly TCANOperator[] LogicalOperators;

    internal static readonly TCANOperator[] ArithOperators;
    /// <summary>
    /// Fills the operator tables, then forces the class constructors of the listed units to run
    /// now, in the listed order, so their static state is set before any member here is used.
    /// </summary>
    static Unit()
    {
        TCANOperator[] reverse = new TCANOperator[6];
        reverse[0] = TCANOperator.coEQ;
        reverse[1] = TCANOperator.coNE;
        reverse[2] = TCANOperator.coLT;
        reverse[3] = TCANOperator.coGT;
        reverse[4] = TCANOperator.coLE;
        reverse[5] = TCANOperator.coGE;
        ReverseOperator = reverse;
        BoolFalse = 0;
        TCANOperator[] logical = new TCANOperator[6];
        logical[0] = TCANOperator.coEQ;
        logical[1] = TCANOperator.coNE;
        logical[2] = TCANOperator.coGE;
        logical[3] = TCANOperator.coLE;
        logical[4] = TCANOperator.coGT;
        logical[5] = TCANOperator.coLT;
        LogicalOperators = logical;
        TCANOperator[] arith = new TCANOperator[4];
        arith[0] = TCANOperator.coADD;
        arith[1] = TCANOperator.coSUB;
        arith[2] = TCANOperator.coMUL;
        arith[3] = TCANOperator.coDIV;
        ArithOperators = arith;
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Delphi.System.Unit).TypeHandle);
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Variants.Unit).TypeHandle);
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Classes.Unit).TypeHandle);
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Db.Unit).TypeHandle);
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.SqlTimSt.Unit).TypeHandle);
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.StrUtils.Unit).TypeHandle);
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.SysUtils.Unit).TypeHandle);
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.FMTBcd.Unit).TypeHandle);
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.DBConsts.Unit).TypeHandle);
        DoNothing();
    }

    /// <summary>
    /// Peeks one token past position without committing. Only when that token equals Value,
    /// ignoring case via CompareText, is it appended to Str after a space and position moved past
    /// it; on a mismatch both stay as they were. Example: with Str "IS" and "NOT NULL" ahead, a
    /// match on "NOT" makes Str "IS NOT" and moves position past NOT.
    /// </summary>
    internal static bool TryMatchToken([System.Runtime.InteropServices.In] ref SqlTokenizerState state, [System.Runtime.InteropServices.In] ref int position, string Value, ref string Str)
    {
        bool matched;
        int next = position;
        string nextToken;
        NextSQLToken(state.SQL, ref next, out nextToken, state.CurSection);
        matched = Elrevia.Vcl.SysUtils.Unit.CompareText(Value, nextToken) == 0;
        if (matched)
        {
            Str = Str + " " + nextToken;
            position = next;
        }
        return matched;
    }

    /// <summary>
    /// Maps a word already cut out by NextSQLToken to its token kind. Keywords are compared
    /// ignoring case and tested in order, before the fallback at the end: any other word is a table
    /// name inside FROM and a field name elsewhere. Two-word keywords read ahead through
    /// TryMatchToken, which can advance position and extend Str.
    /// </summary>
    internal static TSQLToken ClassifyToken([System.Runtime.InteropServices.In] ref int position, [System.Runtime.InteropServices.In] ref SqlTokenizerState state, ref string Str)
    {
        int savedPosition;
        string savedStr;
        string text = Str;
        // Empty text means the scan found no word, which is reported as the end.
        if ((text?.Length ?? 0) == 0) return TSQLToken.stEnd;
        else if (Elrevia.Delphi.System.Unit.bgv(Str, "*") == 0 && state.CurSection == TSQLToken.stSelect) return TSQLToken.stAllFields;
        else
        {
            // A word reached after a leading '.', as "name" in "t.name", is the part after a
            // qualifier, so it is a field name even when it spells a keyword.
            if (state.DotStart)
            {
                return TSQLToken.stFieldName;
            }
            // DISTINCT and '*' get their own kinds only inside SELECT; elsewhere they fall through
            // to the later checks.
            if (Elrevia.Vcl.SysUtils.Unit.CompareText("DISTINCT", Str) == 0 && state.CurSection == TSQLToken.stSelect) return TSQLToken.stDistinct;
            else if (Elrevia.Vcl.SysUtils.Unit.CompareText("ASC", Str) == 0 || Elrevia.Vcl.SysUtils.Unit.CompareText("ASCENDING", Str) == 0) return TSQLToken.stAscending;
            else if (Elrevia.Vcl.SysUtils.Unit.CompareText("DESC", Str) == 0 || Elrevia.Vcl.SysUtils.Unit.CompareText("DESCENDING", Str) == 0) return TSQLToken.stDescending;
            else if (Elrevia.Vcl.SysUtils.Unit.CompareText("SELECT", Str) == 0) return TSQLToken.stSelect;
            else if (Elrevia.Vcl.SysUtils.Unit.CompareText("AND", Str) == 0) return TSQLToken.stAnd;
            else if (Elrevia.Vcl.SysUtils.Unit.CompareText("OR", Str) == 0) return TSQLToken.stOr;
            else if (Elrevia.Vcl.SysUtils.Unit.CompareText("LIKE", Str) == 0) return TSQLToken.stLike;
            else if (Elrevia.Vcl.SysUtils.Unit.CompareText("IS", Str) == 0)
            {
                // IS is widened to IS NULL or IS NOT NULL when those words follow; Str then holds
                // the whole phrase, such as "IS NOT NULL".
                if (TryMatchToken(ref state, ref position, "NULL", ref Str)) return TSQLToken.stIsNull;
                else
                {
                    // Saved because a matched NOT followed by something other than NULL has
                    // already moved position and grown Str.
                    savedPosition = position;
                    savedStr = Str;
                    if (TryMatchToken(ref state, ref position, "NOT", ref Str) && TryMatchToken(ref state, ref position, "NULL", ref Str)) return TSQLToken.stIsNotNull;
                    else
                    {
                        // Restores both, so a bare IS, or IS NOT without NULL, comes back as a
                        // value holding only "IS" and the next call rescans the words after it.
                        position = savedPosition;
                        Str = savedStr;
                        return TSQLToken.stValue;
                    }
                }

            }
            else if (Elrevia.Vcl.SysUtils.Unit.CompareText("FROM", Str) == 0) return TSQLToken.stFrom;
            else if (Elrevia.Vcl.SysUtils.Unit.CompareText("WHERE", Str) == 0) return TSQLToken.stWhere;
            else if (Elrevia.Vcl.SysUtils.Unit.CompareText("GROUP", Str) == 0 && TryMatchToken(ref state, ref position, "BY", ref Str)) return TSQLToken.stGroupBy;
            else if (Elrevia.Vcl.SysUtils.Unit.CompareText("HAVING", Str) == 0) return TSQLToken.stHaving;
            else if (Elrevia.Vcl.SysUtils.Unit.CompareText("UNION", Str) == 0) return TSQLToken.stUnion;
            else if (Elrevia.Vcl.SysUtils.Unit.CompareText("PLAN", Str) == 0) return TSQLToken.stPlan;
            else if (Elrevia.Vcl.SysUtils.Unit.CompareText("FOR", Str) == 0 && TryMatchToken(ref state, ref position, "UPDATE", ref Str)) return TSQLToken.stForUpdate;
            else if (Elrevia.Vcl.SysUtils.Unit.CompareText("ORDER", Str) == 0 && TryMatchToken(ref state, ref position, "BY", ref Str)) return TSQLToken.stOrderBy;
            else if (Elrevia.Vcl.SysUtils.Unit.CompareText("NULL", Str) == 0) return TSQLToken.stValue;
            else if (state.CurSection == TSQLToken.stFrom) return TSQLToken.stTableName;
            else return TSQLToken.stFieldName;
        }
    }
    /// <summary>
    /// TokenStart is -1 at the start of each NextSQLToken call, so the first character of a token
    /// sets it and later characters of the same token leave it alone.
    /// </summary>
    internal static void MarkTokenStart([System.Runtime.InteropServices.In] ref int position, [System.Runtime.InteropServices.In] ref SqlTokenizerState state)
    {
        if (state.TokenStart <= 0) state.TokenStart = position;
    }

    /// <summary>
    /// Reads one token starting at the 1-based index p, skipping separators first, and returns its
    /// kind with its text in Token. p is left on the character after the token, which for a name
    /// ending at '.' or a separator is that '.' or separator. State is rebuilt on each call, so
    /// only p and the section passed in carry over. Example on "select a.b from t" from p=1:
    /// "select" (stSelect), "a" (stTableName, p on '.'), "b" (stFieldName), "from", "t" (a table
    /// name only when CurSection is stFrom), then stEnd with an empty Token.
    /// </summary>
    public static TSQLToken NextSQLToken([System.Runtime.InteropServices.In] string SQL, ref int p, out string Token, TSQLToken CurSection)
    {
        SqlTokenizerState state;
        state.CurSection = CurSection;
        state.SQL = SQL;
        state.TokenStart = -1;
        state.DotStart = false;
        int length;
        char quote;
        int quoteStart;
        string text = state.SQL;
        // A null SQL counts as length 0, so the loop is skipped and stEnd comes back with an empty
        // Token.
        length = text?.Length ?? 0;
        while (p <= length)
        {
            // p is 1-based throughout, hence the p - 1 index.
            switch (state.SQL[p - 1])
            {
                case '"':
                case '\'':
                case '`':
                    // A quote starts a token even in the middle of a word; an earlier TokenStart
                    // is kept.
                    MarkTokenStart(ref p, ref state);
                    quote = state.SQL[p - 1];
                    quoteStart = p;
                    do
                    {
                        p = p + 1;
                    }
                    while (p <= length && state.SQL[p - 1] != quote);
                    // An unmatched quote is not a literal: p goes back to just after it, and
                    // scanning continues with the quote as an ordinary character of the current
                    // token.
                    if (p > length)
                    {
                        p = quoteStart;
                        p = p + 1;
                    }
                    else
                    {
                        p = p + 1;
                        // p steps past the closing quote, and the span from TokenStart through
                        // that quote is unquoted with DequotedStr using the same quote character.
                        Token = Elrevia.Vcl.SysUtils.Unit.DequotedStr(Elrevia.Delphi.System.Unit.bha(state.SQL, state.TokenStart, p - state.TokenStart), quote);
                        // A quoted name right after '.' is a field, one directly followed by '.'
                        // is a qualifier such as a quoted schema, and any other quoted text is a
                        // value.
                        if (state.DotStart)
                        {
                            return TSQLToken.stFieldName;
                        }
                        else if (p <= length && state.SQL[p - 1] == '.')
                        {
                            return TSQLToken.stTableName;
                        }
                        else
                        {
                            return TSQLToken.stValue;
                        }
                    }
                    break;
                case '/':
                    // A '/' not followed by '*' or '/' stays part of an ordinary token and
                    // scanning goes on.
                    MarkTokenStart(ref p, ref state);
                    p = p + 1;
                    if (p <= length)
                    {
                        char next = state.SQL[p - 1];
                        if (next == '*' || next == '/')
                        {
                            if (next != '*')
                            {
                                // A '//' comment runs to the end of the line; p stops on the '\n'
                                // or '\r', or past the end, which is left for the next call.
                                while (p <= length && state.SQL[p - 1] != '\n' && state.SQL[p - 1] != '\r')
                                {
                                    p = p + 1;
                                }
                            }
                            else
                            {
                                do
                                {
                                    p = p + 1;
                                } while (p <= length && !(state.SQL[p - 1] == '*' && (p < length && state.SQL[p] == '/')));
                            }
                            Token = Elrevia.Delphi.System.Unit.bha(state.SQL, state.TokenStart, p - state.TokenStart);
                            return TSQLToken.stComment;
                        }
                    }
                    break;
                case '\n':
                case '\r':
                case ' ':
                case '(':
                case ',':
                    // A separator ends a word in progress; the word is classified with p still on
                    // the separator, so any read-ahead in ClassifyToken starts from there.
                    if (state.TokenStart > 0)
                    {
                        Token = Elrevia.Delphi.System.Unit.bha(state.SQL, state.TokenStart, p - state.TokenStart);
                        return ClassifyToken(ref p, ref state, ref Token);
                    }
                    // With no word begun, runs of spaces, line breaks, '(' and ',' are skipped, so
                    // these characters are never returned as tokens.
                    while (p <= length)
                    {
                        char separator = state.SQL[p - 1];
                        if (!(separator == '\n' || separator == '\r' || separator == ' ' || separator == '(' || separator == ','))
                        {
                            break;
                        }
                        p = p + 1;
                    }
                    break;
                case '.':
                    // A '.' right after a word ends it as a qualifier: the word comes back as
                    // stTableName with p left on the '.', which callers test to join dotted names.
                    if (state.TokenStart > 0)
                    {
                        Token = Elrevia.Delphi.System.Unit.bha(state.SQL, state.TokenStart, p - state.TokenStart);
                        return TSQLToken.stTableName;
                    }
                    else
                    {
                        // A '.' with no word before it is skipped, and DotStart makes the
                        // following word a field name.
                        state.DotStart = true;
                        p = p + 1;
                    }
                    break;
                case '<':
                case '=':
                case '>':
                    // Only outside a word do these characters form a predicate. The loop takes the
                    // run of characters from '<' to '>' in code order, which are just '<', '=' and
                    // '>', so "<>" or ">=" come back as one stPredicate. Inside a word they are
                    // absorbed, so "a=1" written without spaces stays one token.
                    if (state.TokenStart < 1)
                    {
                        state.TokenStart = p;
                        while (p <= length && state.SQL[p - 1] >= '<' && state.SQL[p - 1] <= '>')
                        {
                            p = p + 1;
                        }
                        Token = Elrevia.Delphi.System.Unit.bha(state.SQL, state.TokenStart, p - state.TokenStart);
                        return TSQLToken.stPredicate;
                    }
                    else
                    {
                        p = p + 1;
                    }
                    break;
                case '0':
                case '1':
                case '2':
                case '3':
                case '4':
                case '5':
                case '6':
                case '7':
                case '8':
                case '9':
                    // A digit outside a word starts a number that takes further digits and dots,
                    // such as "12.5"; inside a word, as in "col1", it is just another character.
                    if (state.TokenStart < 1)
                    {
                        state.TokenStart = p;
                        while (p <= length && (state.SQL[p - 1] == '.' || (state.SQL[p - 1] >= '0' && state.SQL[p - 1] <= '9')))
                        {
                            p = p + 1;
                        }
                        Token = Elrevia.Delphi.System.Unit.bha(state.SQL, state.TokenStart, p - state.TokenStart);
                        return TSQLToken.stNumber;
                    }
                    else
                    {
                        p = p + 1;
                    }
                    break;
                default:
                    // Any other character starts or continues a word.
                    MarkTokenStart(ref p, ref state);
                    p = p + 1;
                    break;
            }
        }
        TSQLToken result;
        // Reaching the end with a word in progress classifies it as a separator would; otherwise
        // the text is used up and stEnd comes back with an empty Token.
        if (state.TokenStart > 0)
        {
            Token = Elrevia.Delphi.System.Unit.bha(state.SQL, state.TokenStart, p - state.TokenStart);
            result = ClassifyToken(ref p, ref state, ref Token);
        }
        else
        {
            result = TSQLToken.stEnd;
            Token = "";
        }
        return result;
    }

    /// <summary>
    /// Builds one equality test per parameter, joined by " and ". Names are wrapped in QuoteChar;
    /// in the double-quote case embedded double quotes are doubled first, and any other QuoteChar
    /// is added without escaping. Native mode uses positional '?' markers, otherwise ':' followed
    /// by the same quoted name. Example with parameters id and code, QuoteChar '"', not native: `
    /// where "id" = :"id" and "code" = :"code"`. AddParamSQLForDetail reaches this only when Params
    /// is not empty.
    /// </summary>
    internal static string BuildParamWhereClause([System.Runtime.InteropServices.In] ref SqlQueryParams query)
    {
        string clause = null;
        int lastIndex = query.Params.Count - 1;
        for (int index = 0; index <= lastIndex; index++)
        {
            string quotedName;
            if (Elrevia.Delphi.System.Unit.bgv(query.QuoteChar, "\"") == 0) quotedName = "\"" + Elrevia.Vcl.SysUtils.Unit.StringReplace(query.Params[index].Name, "\"", "\"\"", Elrevia.Vcl.SysUtils.TReplaceFlags.rfReplaceAll) + "\"";
            else quotedName = query.QuoteChar + query.Params[index].Name + query.QuoteChar;
            if (index > 0) clause += " and ";
            if (query.Native)
            {
                clause = clause + Elrevia.Vcl.SysUtils.Unit.Format("%s = ?", new object[] { quotedName });
            }
            else
            {
                clause = clause + Elrevia.Vcl.SysUtils.Unit.Format("%s = :%s", new object[] { quotedName, quotedName });
            }
        }
        // The prefix is chosen from the generated clause alone, lowercased: " and " when it
        // contains " where ", otherwise " where ".
        if (Elrevia.Delphi.System.Unit.Pos(" where ", Elrevia.Vcl.SysUtils.Unit.LowerCase(clause)) > 0) clause = " and " + clause;
        else clause = " where " + clause;
        return clause;
    }

    /// <summary>
    /// Inserts the clause right after the first table name that follows FROM, or appends it when
    /// the query ends there.
    /// </summary>
    internal static string InsertParamWhereClause([System.Runtime.InteropServices.In] ref SqlQueryParams query)
    {
        TSQLToken token, section;
        // section stays stUnknown for every scan here, so names after FROM come back as field-name
        // tokens; only keywords and positions are relied on.
        int position = 1;
        section = TSQLToken.stUnknown;
        string tokenText;
        do
        {
            token = NextSQLToken(query.SQL, ref position, out tokenText, section);
        } while (token != TSQLToken.stFrom && token != TSQLToken.stEnd);
        // position now sits just after FROM; the next token is the table name, and position ends
        // on the character after it.
        if (token == TSQLToken.stFrom)
        {
            token = NextSQLToken(query.SQL, ref position, out tokenText, section);
            // Joins dotted parts, so the clause follows "schema.t" and not "schema".
            while (position <= (query.SQL?.Length ?? 0) && query.SQL[position - 1] == '.' && token != TSQLToken.stEnd)
                token = NextSQLToken(query.SQL, ref position, out tokenText, section);
        }
        int sqlLength = query.SQL?.Length ?? 0;
        // A WHERE already following the table is replaced by the new clause, joined with " and "
        // to the existing condition, which is bracketed up to the next section or the end.
        int afterWhere = position;
        // afterWhere is a scratch copy, so without a WHERE, position still marks the insertion
        // point right after the table.
        if (NextSQLToken(query.SQL, ref afterWhere, out tokenText, section) == TSQLToken.stWhere)
        {
            int conditionEnd = afterWhere;
            // Walks the existing condition token by token. conditionEnd trails the scan and ends
            // just after the last token before stEnd or before the first token in the
            // stGroupBy..stForUpdate range of the enum.
            for (int next = afterWhere; (token = NextSQLToken(query.SQL, ref next, out tokenText, section)) != TSQLToken.stEnd && (token < TSQLToken.stGroupBy || token > TSQLToken.stForUpdate); conditionEnd = next) ;
            // Example: "select * from t where a=1" with one parameter x, QuoteChar '"', not
            // native, gives `select * from t  where "x" = :"x" and ( a=1)`; the old condition
            // keeps its leading space because afterWhere sits on the space after WHERE.
            return Elrevia.Delphi.System.Unit.bha(query.SQL, 1, position - 1) + " " + BuildParamWhereClause(ref query) + " and (" + Elrevia.Delphi.System.Unit.bha(query.SQL, afterWhere, conditionEnd - afterWhere) + ")" + Elrevia.Delphi.System.Unit.bha(query.SQL, conditionEnd, sqlLength - conditionEnd + 1);
        }
        // Nothing follows the table, which also covers SQL without FROM, where the scan ran to the
        // end, so the clause is appended.
        if (position > sqlLength)
        {
            return query.SQL + " " + BuildParamWhereClause(ref query);
        }
        else
        {
            // Otherwise the clause goes between the table name and whatever follows it, so "select
            // * from t order by a" gets the WHERE condition placed before " order by a".
            string head = Elrevia.Delphi.System.Unit.bha(query.SQL, 1, position - 1);
            string clause = BuildParamWhereClause(ref query);
            return head + " " + clause + Elrevia.Delphi.System.Unit.bha(query.SQL, position, sqlLength - position + 1);
        }
    }

    /// <summary>
    /// Adds a WHERE condition matching each parameter to the column of the same name; with no
    /// parameters the SQL comes back unchanged. Params must not be null, because its Count is read
    /// first. The default empty QuoteChar leaves names unquoted.
    /// </summary>
    public static string AddParamSQLForDetail(TParams Params, string SQL, bool Native, [System.Runtime.InteropServices.DefaultParameterValue("")] string QuoteChar)
    {
        SqlQueryParams query;
        query.QuoteChar = QuoteChar;
        query.Native = Native;
        query.SQL = SQL;
        query.Params = Params;
        if (query.Params.Count > 0) return InsertParamWhereClause(ref query);
        else return query.SQL;
    }

    /// <summary>
    /// Returns the first table named after FROM, with dotted parts joined by '.'. It returns an
    /// empty string when there is no FROM or no name appears before the section changes. Quoted
    /// names, which come back as values, are accepted too. Example: "select * from dbo.orders o
    /// where x=1" gives "dbo.orders".
    /// </summary>
    public static string GetTableNameFromSQL([System.Runtime.InteropServices.In] string SQL)
    {
        TSQLToken token, section;
        int position;
        string tableName = "";
        position = 1;
        section = TSQLToken.stUnknown;
        string tokenText;
        do
        {
            token = NextSQLToken(SQL, ref position, out tokenText, section);
            // Only tokens in the stSelect..stForUpdate range of the enum change the section, so
            // the order of that enum matters here.
            if (token >= TSQLToken.stSelect && token <= TSQLToken.stForUpdate) section = token;
        } while (token != TSQLToken.stFrom && token != TSQLToken.stEnd);
        if (token == TSQLToken.stFrom)
        {
            do
            {
                token = NextSQLToken(SQL, ref position, out tokenText, section);
                if (token >= TSQLToken.stSelect && token <= TSQLToken.stForUpdate) section = token;
                else if (token == TSQLToken.stTableName || token == TSQLToken.stValue)
                {
                    // A name written as "orders;" loses its final character when bgv finds it
                    // equal to ';'; only the first part of a dotted name is checked.
                    if (Elrevia.Delphi.System.Unit.bgv(Elrevia.Vcl.StrUtils.Unit.RightStr(tokenText, 1), ";") == 0) tokenText = Elrevia.Vcl.StrUtils.Unit.LeftStr(tokenText, (tokenText?.Length ?? 0) - 1);
                    tableName = tokenText;
                    // Each '.' left at position means another part follows; the next call skips
                    // the '.' and returns that part.
                    while (position <= (SQL?.Length ?? 0) && SQL[position - 1] == '.' && token != TSQLToken.stEnd)
                    {
                        token = NextSQLToken(SQL, ref position, out tokenText, section);
                        tableName = tableName + "." + tokenText;
                    }
                    break;
                }
            } while (section == TSQLToken.stFrom && token != TSQLToken.stTableName && token != TSQLToken.stEnd);
        }

        return tableName;
    }

    /// <summary>
    /// Reports false only when FROM names one table followed by no comma, no "inner join " or
    /// "outer join " text, and no second table-name token. It stays true when there is no FROM or
    /// no table after it. Example: "select * from orders o where x=1" is false, while "select *
    /// from orders, items" and "select * from orders o join items i" are true.
    /// </summary>
    public static bool IsMultiTableQuery([System.Runtime.InteropServices.In] string SQL)
    {
        TSQLToken token, section;
        bool multiTable;
        int position;
        position = 1;
        section = TSQLToken.stUnknown;
        multiTable = true;
        string tokenText;
        do
        {
            token = NextSQLToken(SQL, ref position, out tokenText, section);
            if (token >= TSQLToken.stSelect && token <= TSQLToken.stForUpdate) section = token;
        } while (token != TSQLToken.stFrom && token != TSQLToken.stEnd);
        if (token == TSQLToken.stFrom)
        {
            do
            {
                token = NextSQLToken(SQL, ref position, out tokenText, section);
                if (token >= TSQLToken.stSelect && token <= TSQLToken.stForUpdate) section = token;
                else if (token == TSQLToken.stTableName || token == TSQLToken.stValue)
                {
                    // Dotted parts are skipped so the checks below start after the full name.
                    while (position <= (SQL?.Length ?? 0) && SQL[position - 1] == '.' && token != TSQLToken.stEnd)
                        token = NextSQLToken(SQL, ref position, out tokenText, section);

                    if (position <= (SQL?.Length ?? 0))
                    {
                        // A comma right after the name, or one character later as in "a ,b", means
                        // a second table.
                        if (SQL[position - 1] == ',')
                        {
                            break;
                        }
                        if (position < (SQL?.Length ?? 0) && SQL[position] == ',')
                        {
                            break;
                        }
                        TSQLToken previous = token;
                        token = NextSQLToken(SQL, ref position, out tokenText, section);
                        if (token >= TSQLToken.stSelect && token <= TSQLToken.stForUpdate) section = token;
                        // The search for "inner join " or "outer join " runs from position to the
                        // end of the SQL.
                        if (position < (SQL?.Length ?? 0) && (Elrevia.Vcl.StrUtils.Unit.PosEx("inner join ", SQL, position) >= 1 || Elrevia.Vcl.StrUtils.Unit.PosEx("outer join ", SQL, position) >= 1))
                        {
                            break;
                        }
                        token = NextSQLToken(SQL, ref position, out tokenText, section);
                        // A second table-like token after the first table is treated as a join.
                        if (token == TSQLToken.stTableName)
                        {
                            break;
                        }
                    }
                    // Reached when no check found a second table, including a table name at the
                    // very end of the SQL.
                    multiTable = false;
                    break;
                }
            } while (section == TSQLToken.stFrom && token != TSQLToken.stTableName && token != TSQLToken.stEnd);
        }
        return multiTable;
    }
    /// <summary>
    /// Builds a ';'-separated list: an empty list becomes just NewField, so adding "id" gives "id"
    /// and then adding "name" gives "id;name".
    /// </summary>
    internal static string AppendFieldName([System.Runtime.InteropServices.In] string Fields, [System.Runtime.InteropServices.In] string NewField)
    {
        string result = Fields;
        if (Elrevia.Delphi.System.Unit.bgv(Fields, "") != 0) result = Fields + ";" + NewField;
        else result = NewField;
        return result;
    }
    /// <summary>
    /// Builds an unattached TIndexDef from the ORDER BY list, or returns null when there is no
    /// ORDER BY or no entry resolves to a field of DataSet. Names are kept only when
    /// DataSet.FindField finds them, numbers are 1-based column positions, and DESC or DESCENDING
    /// marks the last added field as descending. Example with fields id, name, total: "order by
    /// total desc, 1" gives Fields "total;id" and DescFields "total".
    /// </summary>
    public static TIndexDef GetIndexForOrderBy([System.Runtime.InteropServices.In] string SQL, TDataSet DataSet)
    {
        TSQLToken token, section;
        TIndexDef indexDef = null;
        int fieldNumber;
        int position = 1;
        section = TSQLToken.stUnknown;
        string tokenText;
        do
        {
            token = NextSQLToken(SQL, ref position, out tokenText, section);
            if (token >= TSQLToken.stSelect && token <= TSQLToken.stForUpdate) section = token;
        } while (token != TSQLToken.stOrderBy && token != TSQLToken.stEnd);
        string fieldName, lastField = null;
        if (token == TSQLToken.stOrderBy)
        {
            indexDef = new TIndexDef((Elrevia.Vcl.Classes.TCollection)null);
            try
            {
                fieldName = "";
                do
                {
                    token = NextSQLToken(SQL, ref position, out tokenText, section);
                    if (token >= TSQLToken.stSelect && token <= TSQLToken.stForUpdate) section = token;
                    else
                    {
                        // Inside the switch, continue jumps to the loop test, so only a stNumber
                        // token reaches the ordinal handling below; ASC and any other token are
                        // ignored.
                        switch (token)
                        {
                            case TSQLToken.stFieldName:
                                fieldName = tokenText;
                                if (DataSet.FindField(fieldName) == null)
                                {
                                    continue;
                                }
                                indexDef.Fields = AppendFieldName(indexDef.Fields, fieldName);
                                lastField = fieldName;
                                continue;
                            case TSQLToken.stDescending:
                                // DESC applies to lastField, the most recent field added, whether
                                // it came from a name or an ordinal.
                                indexDef.DescFields = AppendFieldName(indexDef.DescFields, lastField);
                                continue;
                            case TSQLToken.stNumber:
                                break;
                            default:
                                continue;
                        }
                        fieldNumber = Elrevia.Vcl.SysUtils.Unit.StrToInt(tokenText);
                        // An ordinal within FieldCount uses the open field's name; beyond it
                        // FieldDefs is tried, and a number past both counts is ignored.
                        if (DataSet.FieldCount >= fieldNumber) fieldName = DataSet.Fields[fieldNumber - 1].FieldName;
                        else
                        {
                            if (DataSet.FieldDefs.Count < fieldNumber)
                            {
                                continue;
                            }
                            fieldName = DataSet.FieldDefs[fieldNumber - 1].Name;
                        }
                        indexDef.Fields = AppendFieldName(indexDef.Fields, fieldName);
                        lastField = fieldName;
                    }
                } while (section == TSQLToken.stOrderBy && token != TSQLToken.stEnd);
            }
            finally
            {
                // Also runs when StrToInt or a field lookup throws; when no field was collected,
                // the index is freed, and on a normal exit null is returned.
                if (Elrevia.Delphi.System.Unit.bgv(indexDef.Fields, "") == 0)
                {
                    indexDef.Free();
                    indexDef = null;
                }
            }
        }
        return indexDef;
    }
    /// <summary>
    /// Reads the next part of a dotted origin such as db."my.table".col from cursor.Current and
    /// moves the cursor past it. Leading spaces and dots are skipped; a part opening with '"' runs
    /// to the closing '"', any other part to the next '.', and '\0' ends the input. A backslash
    /// makes the following character literal, so a\.b reads as one part a.b. An empty string comes
    /// back, with Current unchanged, when '\0' or the end is reached before any part starts.
    /// </summary>
    internal static string ReadOriginSegment([System.Runtime.InteropServices.In] ref TextCursorState cursor)
    {
        int position, length;
        char terminator;
        string segment = "";
        position = cursor.Current;
        length = 1;
        while (position <= cursor.Len)
        {
            char current = cursor.Origin[position - 1];
            if (!(current == '\0' || current == ' ' || current == '.'))
            {
                break;
            }
            if (current == '\0')
            {
                return segment;
            }
            position++;
        }
        if (position <= cursor.Len)
        {
            terminator = '.';
            if (cursor.Origin[position - 1] == '"')
            {
                terminator = '"';
                position++;
            }
            int capacity = cursor.Len;
            // The buffer is first sized to the whole input length, the most a part can need, then
            // cut to the characters actually written.
            if (capacity > segment.Length) segment = segment.PadRight(capacity);
            else segment = segment.Substring(0, capacity);
            while (position <= cursor.Len && cursor.Origin[position - 1] != terminator && cursor.Origin[position - 1] != '\0')
            {
                if (cursor.Origin[position - 1] == '\\')
                {
                    position++;
                    // A backslash at the end or before '\0' has nothing to escape, so the
                    // backslash itself is kept.
                    if (position > cursor.Len || cursor.Origin[position - 1] == '\0') position--;
                }
                Elrevia.Delphi.System.Unit.bhc(ref segment, length - 1, cursor.Origin[position - 1]);
                position++;
                length++;
            }
            int used = length - 1;
            if (segment == null) segment = string.Empty;
            if (used > segment.Length) segment = segment.PadRight(used);
            else segment = segment.Substring(0, used);
            // A closing quote is stepped over; an unquoted part leaves Current on its '.', which
            // the next call skips.
            if (terminator == '"' && position <= cursor.Len && cursor.Origin[position - 1] != '\0') position++;
            cursor.Current = position;
        }
        return segment;
    }
    /// <summary>
    /// Splits Origin into at most three dotted parts and assigns them from the right: the last is
    /// OriginalFieldName, then TableName, then DatabaseName, with missing ones set to empty. It
    /// returns true only when both field and table names are non-empty; for example "t.f" gives
    /// table t, field f and an empty database. An empty Origin, or one with four or more parts,
    /// returns false and leaves FieldInfo unchanged.
    /// </summary>
    public static bool GetFieldInfo([System.Runtime.InteropServices.In] string Origin, ref TFieldInfo FieldInfo)
    {
        TextCursorState cursor = default;
        cursor.Origin = Origin;
        int index;
        bool found;
        string[] parts = new string[5];
        found = false;
        if (Elrevia.Delphi.System.Unit.bgv(cursor.Origin, "") != 0)
        {
            cursor.Current = 1;
            string origin = cursor.Origin;
            cursor.Len = origin?.Length ?? 0;
            index = -1;
            // The loop stops at the first empty part or once slot 4 is read; four non-empty parts
            // push index to 4, so index != 4 means at most three parts were found and index points
            // one past the last of them.
            do
            {
                index++;
                parts[index] = ReadOriginSegment(ref cursor);
            } while (Elrevia.Delphi.System.Unit.bgv(parts[index], "") != 0 && index != 4);
            if (index != 4)
            {
                index--;
                if (index >= 0)
                {
                    FieldInfo.OriginalFieldName = parts[index];
                    index--;
                }
                else FieldInfo.OriginalFieldName = "";
                if (index >= 0)
                {
                    FieldInfo.TableName = parts[index];
                    index--;
                }
                else FieldInfo.TableName = "";
                if (index >= 0) FieldInfo.DatabaseName = parts[index];
                else FieldInfo.DatabaseName = "";
                found = Elrevia.Delphi.System.Unit.bgv(FieldInfo.OriginalFieldName, "") != 0 && Elrevia.Delphi.System.Unit.bgv(FieldInfo.TableName, "") != 0;
            }
        }
        return found;
    }
    /// <summary>
    /// True for the integer, float, currency, BCD and auto-increment types listed; every other
    /// type, including the temporal ones, gives false.
    /// </summary>
    internal static bool IsNumeric(TFieldType DataType)
    {
        switch (DataType)
        {
            case TFieldType.ftSmallint:
            case TFieldType.ftInteger:
            case TFieldType.ftWord:
            case TFieldType.ftFloat:
            case TFieldType.ftCurrency:
            case TFieldType.ftBCD:
            case TFieldType.ftAutoInc:
            case TFieldType.ftLargeint:
            case TFieldType.ftFMTBcd:
                return true;
            default:
                return false;
        }
    }
    /// <summary>
    /// True only for the date, time, date-time and timestamp types.
    /// </summary>
    internal static bool IsTemporal(TFieldType DataType)
    {
        return DataType == TFieldType.ftDate || DataType == TFieldType.ftTime || DataType == TFieldType.ftDateTime || DataType == TFieldType.ftTimeStamp;
    }
    /// <summary>
    /// Moves P one character on and reports whether the literal ends there. A second quote at the
    /// new P means a doubled quote: the result is false and P stays on it. Otherwise, when another
    /// quote appears later, the token after this point (past spaces and ')') is peeked. A field
    /// name or unknown token marks the quote as one inside the text, as in 'it's here', so the
    /// result is false and P goes back to the quote. In every other case the literal ends and P
    /// sits just past the quote.
    /// </summary>
    internal static bool EndOfLiteral(string S, ref int P)
    {
        P = P + 1;
        int length = S?.Length ?? 0;
        bool atEnd = !(P <= length && S[P - 1] == '\'');
        if (atEnd && P <= length && Elrevia.Vcl.StrUtils.Unit.PosEx("'", S, P) >= 1)
        {
            string nextToken;
            int next = P;
            // This loop needs no length check: PosEx found a quote at or after P, and a quote
            // stops it.
            while (S[next - 1] == ' ' || S[next - 1] == ')')
            {
                next = next + 1;
            }
            // With stValue as the section, a plain word comes back as stFieldName rather than
            // stTableName.
            TSQLToken token = NextSQLToken(S, ref next, out nextToken, TSQLToken.stValue);
            if (token == TSQLToken.stUnknown || token == TSQLToken.stFieldName)
            {
                atEnd = false;
                P = P - 1;
            }
        }
        return atEnd;
    }
    /// <summary>
    /// Writes Value into each of the Size bytes at Buffer, one Marshal.WriteByte call per byte; a
    /// Size of zero or less writes nothing. Buffer must point to at least Size writable bytes.
    /// </summary>
    public static void InitializeBuffer(nint Buffer, int Size, byte Value)
    {
        for (int offset = 0; offset <= Size - 1; offset++)
        {
            System.Runtime.InteropServices.Marshal.WriteByte(Buffer, offset, Value);
        }
    }
    /// <summary>
    /// Empty; the static constructor calls it last.
    /// </summary>
    public static void DoNothing()
    {
    }
}
}
