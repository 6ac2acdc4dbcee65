// Stand-in for System.Data.SqlClient (SQL Server) on SQLite: turns the project's T-SQL into SQLite SQL at run time
// (the project's SQL strings stay as they are). It works on tokens, so text inside '...' is never touched.
//
// Covered:
// - N'...' -> '...'; comments dropped.
// - names: cat.dbo.t, [cat].[dbo].[t], cat..t -> cat.t (the connection's own catalog -> main; other catalogs
//   are attached on demand); dbo.t and [dbo].[t] -> t.
// - table hints WITH (NOLOCK, ROWLOCK, UPDLOCK, ...) and bare (NOLOCK) are dropped.
// - SELECT [DISTINCT] TOP n | TOP (n) [PERCENT] [WITH TIES] -> LIMIT n at the end of that SELECT (a compound member
//   is wrapped in a subquery); UPDATE/DELETE TOP (n) -> rowid IN (SELECT rowid ... LIMIT n).
// - OFFSET n ROWS FETCH NEXT m ROWS ONLY -> LIMIT m OFFSET n.
// - INSERT t ... -> INSERT INTO t ...; DELETE t ... -> DELETE FROM t ....
// - isnull( -> ifnull(; @@identity, scope_identity() -> last_insert_rowid(); @@rowcount -> changes();
//   current_timestamp -> getdate(); getdate() +/- n -> dateadd('day', +/-n, getdate());
//   DEFAULT getdate() -> a constant-free SQLite default with the same text format.
// - date parts: datediff(day, ...), dateadd(mm, ...), datepart(...), datename(...) -> the part quoted ('day').
// - convert(varchar(100), x, 120) -> convert('varchar(100)', x, 120); cast(x as type) -> convert('type', x)
//   (both run in the registered convert function); nvarchar(max) in DDL -> nvarchar.
// - STUFF((SELECT ',' + x FROM ... [ORDER BY ...] FOR XML PATH('')), 1, 1, '') -> the subquery becomes
//   (SELECT group_concat(v, '') FROM (SELECT ',' || x AS v FROM ... [ORDER BY ...])) and stuff() is registered.
// - '+' -> '||' in a chain of '+' operands when one operand is clearly a string: a '...' literal, a string function
//   (convert to a char type, left, right, substring, upper, ltrim, replace, ifnull/coalesce with a literal '...', ...),
//   a CASE that gives '...', or a parenthesised chain that is itself a string.
//   Any other chain of '+' (column + column, column + @n, ...) -> tsql_add(a, b), a registered function that
//   concatenates two texts and adds numbers (date + number adds days), as T-SQL does by the operands' types;
//   left as '+' where '*', '/', '%' or '-' touches the chain.
// - a date text compared (=, <>, <, >, <=, >=, BETWEEN ... AND ...) -> '...' collate tsql_date, a registered collation
//   that compares two dates as dates, so that '2026-12-15 00:00:00' matches a datetime stored as '2026-12-15 00:00:00.000'.
// - select items "alias = expression" -> "expression as alias".
// - batches: statements without ';' are split and joined with ';'. IF [NOT] EXISTS (...) / IF cond with one statement
//   or BEGIN ... END, and ELSE: each statement of a branch gets the condition folded in (INSERT ... VALUES ->
//   INSERT ... SELECT ... WHERE cond; UPDATE/DELETE -> WHERE ... AND cond; SELECT -> SELECT * FROM (...) WHERE cond).
//   The condition is evaluated once, before the branches: it becomes a piece of its own that SqlCommand runs first,
//   and the branches name its outcome as __tsql_if_n. SqlCommand runs the statements of a batch one by one.
// - DECLARE @v type [= x], SET @v = x, SELECT @v = x FROM ...: the variable is replaced by its expression in the
//   statements that follow. SET NOCOUNT/DATEFIRST/..., PRINT, BEGIN/COMMIT TRAN in a batch are dropped.
// - ORDER BY name, where name is the output name of a qualified column of that SELECT (select a.x ... order by x),
//   -> ORDER BY a.x: T-SQL takes the select list's name first, SQLite finds x ambiguous when several tables have it.
// - a select item that is a bare column (x, a.x) -> x AS [x], so that the result column is named as the query spells it.
// - CREATE TABLE: an int IDENTITY column -> integer primary key autoincrement; IDENTITY on another type is dropped.
// - CREATE/ALTER TABLE: text columns get COLLATE NOCASE (SQL Server's default collation ignores case).
// - INSERT INTO t VALUES (...) without a column list skips the IDENTITY column, as SQL Server does (SqlCommand,
//   which knows the table: the column list without the autoincrement key is written in).
// - sysobjects / syscolumns: temporary views over the connection's own catalog (SqlConnection.EnsureSystemViews).
// - sys.dm_exec_requests, sys.dm_exec_sql_text: temporary tables (SqlSessions.Fill); CROSS/OUTER APPLY
//   sys.dm_exec_sql_text(h) t -> [LEFT] JOIN temp.dm_exec_sql_text t ON t.sql_handle = (h); @@spid -> tsql_spid().
// - SET @v = x / SELECT @v = x inside IF: the variable becomes CASE WHEN cond THEN x ELSE (its value before) END.
// - stored procedures: CREATE [OR ALTER] / ALTER PROCEDURE becomes a piece that SqlCommand stores (SqlProcedures);
//   EXEC[UTE] [cat.][dbo.]name [@p =] value [OUTPUT], ... and EXEC (expression) and KILL n become pieces that
//   SqlCommand runs itself (ParseProcedure reads a stored definition: its parameters and its body).
// Not covered: MERGE, temp tables (#t), cursors, WHILE, TRY/CATCH, PIVOT, other APPLY, RETURN as an early exit
// (it is dropped), INSERT ... EXEC, OUTPUT clauses, case-insensitive text comparison (SQLite compares '=' as binary
// unless the column was declared COLLATE NOCASE).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace System.Data.SqlClient
{

    internal static class TSqlRewriter
    {

        internal enum TokenKind { Word, Bracket, Quoted, String, Number, Param, Op, Space }

        internal sealed class Tok
        {
            public TokenKind Kind;
            public string Text;
            public Tok(TokenKind kind, string text) { Kind = kind; Text = text; }
            public override string ToString() => Text;
        }

        /// <summary>One SQLite statement of a rewritten batch.</summary>
        internal sealed class Piece
        {
            public string Sql;
            /// <summary>INSERT, UPDATE or DELETE: its changed rows count for ExecuteNonQuery.</summary>
            public bool Dml;
            /// <summary>Whether it writes (DML or DDL).</summary>
            public bool Writes;
            /// <summary>Whether it gives rows (SELECT ...).</summary>
            public bool Rows;
            /// <summary>Above 0: the statement evaluates the condition of that IF (0 or 1), which the later statements
            /// name as __tsql_if_n.</summary>
            public int If;
            /// <summary>EXEC of a stored procedure.</summary>
            public Call Call;
            /// <summary>EXEC (expression): the SQLite expression that gives the batch to run.</summary>
            public string Dynamic;
            /// <summary>KILL n: the SQLite expression of the session id.</summary>
            public string Kill;
            /// <summary>CREATE [OR ALTER] / ALTER PROCEDURE: the procedure's name (Sql holds the definition as written).</summary>
            public string Define;
            /// <summary>CREATE / ALTER of a definition (both: CREATE OR ALTER).</summary>
            public bool Create, Alter;
            /// <summary>The IF condition of an EXEC or KILL (null: none), as __tsql_if_n names it.</summary>
            public string Condition;
            /// <summary>Whether SqlCommand runs it itself.</summary>
            public bool Special => Call != null || Dynamic != null || Kill != null || Define != null;
        }

        /// <summary>EXEC [catalog.]name args: the catalog as the rewritten names give it (main: the connection's own;
        /// null: not named).</summary>
        internal sealed class Call
        {
            public string Catalog;
            public string Name;
            public List<Arg> Args = new List<Arg>();
        }

        /// <summary>An argument of EXEC: [@name =] SQLite expression (null: DEFAULT) [OUTPUT].</summary>
        internal sealed class Arg
        {
            public string Name;
            public string Expr;
            public bool Output;
        }

        /// <summary>A parameter of a stored procedure: @name type [= default (T-SQL)] [OUTPUT].</summary>
        internal sealed class Parameter
        {
            public string Name;
            public string Type;
            public string Default;
            public bool Output;
        }

        /// <summary>A stored procedure's definition read: its name, parameters and body (a T-SQL batch).</summary>
        internal sealed class Procedure
        {
            public string Name;
            public List<Parameter> Parameters = new List<Parameter>();
            public string Body;
        }

        /// <summary>The outcome of a rewrite: the SQLite statements, their text and the catalogs that they name.</summary>
        internal sealed class Result
        {
            public List<Piece> Pieces;
            public string Sql;
            /// <summary>Whether the SQL reads SQL Server's catalog views (sysobjects, syscolumns).</summary>
            public bool SystemViews;
            /// <summary>Whether a statement writes (INSERT, UPDATE, DELETE, DDL).</summary>
            public bool Writes;
            /// <summary>Whether the SQL reads the session views (sys.dm_exec_requests, sys.dm_exec_sql_text).</summary>
            public bool SessionViews;
            /// <summary>Whether a piece is one that SqlCommand runs itself (EXEC, KILL, CREATE PROCEDURE).</summary>
            public bool Special;
            /// <summary>The expressions of the variables at the end of the batch (a procedure's OUTPUT values).</summary>
            public Dictionary<string, string> Variables = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public HashSet<string> Catalogs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        }

        static readonly HashSet<string> _lockHints = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "nolock", "readuncommitted", "readcommitted", "rowlock", "updlock", "holdlock", "readpast", "tablock", "tablockx",
            "paglock", "xlock", "nowait", "serializable", "repeatableread", "forceseek", "readcommittedlock", "index",
        };

        static readonly HashSet<string> _stringFunctions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "left", "right", "substring", "substr", "upper", "lower", "ltrim", "rtrim", "trim", "replace", "format", "datename",
            "concat", "stuff", "replicate", "space", "char", "nchar", "str", "newid", "group_concat", "quotename",
        };

        static readonly HashSet<string> _charTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "varchar", "nvarchar", "char", "nchar", "text", "ntext", "sysname",
        };

        static readonly HashSet<string> _statementStarts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "insert", "update", "delete", "if", "else", "begin", "end", "declare", "set", "exec", "execute", "print", "return",
            "merge", "create", "drop", "alter", "truncate", "select", "commit", "rollback", "while",
        };

        // ---------------------------------------------------------------- tokens

        internal static List<Tok> Tokenize(string sql)
        {
            var list = new List<Tok>();
            int i = 0, n = sql.Length;
            while (i < n)
            {
                char c = sql[i];
                int start = i;
                if (char.IsWhiteSpace(c))
                {
                    while (i < n && char.IsWhiteSpace(sql[i])) i++;
                    list.Add(new Tok(TokenKind.Space, sql.Substring(start, i - start)));
                }
                else if (c == '-' && i + 1 < n && sql[i + 1] == '-')
                {
                    while (i < n && sql[i] != '\n') i++;
                    list.Add(new Tok(TokenKind.Space, " "));
                }
                else if (c == '/' && i + 1 < n && sql[i + 1] == '*')
                {
                    var end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? n : end + 2;
                    list.Add(new Tok(TokenKind.Space, " "));
                }
                else if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < n && sql[i + 1] == '\'' && !PrevIsWordChar(sql, i)))
                {
                    if (c != '\'') { i++; start = i; }
                    i++;
                    while (i < n)
                    {
                        if (sql[i] == '\'')
                        {
                            if (i + 1 < n && sql[i + 1] == '\'') { i += 2; continue; }
                            i++;
                            break;
                        }
                        i++;
                    }
                    list.Add(new Tok(TokenKind.String, sql.Substring(start, i - start)));
                }
                else if (c == '[')
                {
                    while (i < n && sql[i] != ']') i++;
                    i = Math.Min(n, i + 1);
                    list.Add(new Tok(TokenKind.Bracket, sql.Substring(start, i - start)));
                }
                else if (c == '"')
                {
                    i++;
                    while (i < n && sql[i] != '"') i++;
                    i = Math.Min(n, i + 1);
                    list.Add(new Tok(TokenKind.Quoted, sql.Substring(start, i - start)));
                }
                else if (c == '@' || c == ':' && i + 1 < n && IsWordStart(sql[i + 1]) || c == '$' && i + 1 < n && IsWordStart(sql[i + 1]))
                {
                    i++;
                    if (i < n && sql[i] == '@') i++;
                    while (i < n && IsWordChar(sql[i])) i++;
                    list.Add(new Tok(TokenKind.Param, sql.Substring(start, i - start)));
                }
                else if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(sql[i + 1])))
                {
                    while (i < n && (char.IsLetterOrDigit(sql[i]) || sql[i] == '.')) i++;
                    list.Add(new Tok(TokenKind.Number, sql.Substring(start, i - start)));
                }
                else if (IsWordStart(c))
                {
                    while (i < n && IsWordChar(sql[i])) i++;
                    list.Add(new Tok(TokenKind.Word, sql.Substring(start, i - start)));
                }
                else
                {
                    string op = c.ToString();
                    if (i + 1 < n)
                    {
                        var two = sql.Substring(i, 2);
                        if (two == "<>" || two == "!=" || two == ">=" || two == "<=" || two == "||" || two == "!<" || two == "!>") op = two;
                    }
                    i += op.Length;
                    list.Add(new Tok(TokenKind.Op, op));
                }
            }
            return list;
        }

        static bool PrevIsWordChar(string sql, int i) => i > 0 && IsWordChar(sql[i - 1]);

        static bool IsWordStart(char c) => char.IsLetter(c) || c == '_' || c == '#' || c > 127 && !char.IsWhiteSpace(c) && !char.IsPunctuation(c);

        static bool IsWordChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '#' || c == '$' || c > 127 && !char.IsWhiteSpace(c) && !char.IsPunctuation(c);

        static string Join(List<Tok> toks, int from, int to)
        {
            var sb = new StringBuilder();
            for (int i = from; i < to && i < toks.Count; i++) sb.Append(toks[i].Text);
            return sb.ToString();
        }

        static bool IsWord(List<Tok> t, int i, string word) => i >= 0 && i < t.Count && t[i].Kind == TokenKind.Word && string.Equals(t[i].Text, word, StringComparison.OrdinalIgnoreCase);

        static bool IsOp(List<Tok> t, int i, string op) => i >= 0 && i < t.Count && t[i].Kind == TokenKind.Op && t[i].Text == op;

        static int Next(List<Tok> t, int i)
        {
            i++;
            while (i < t.Count && t[i].Kind == TokenKind.Space) i++;
            return i;
        }

        static int Prev(List<Tok> t, int i)
        {
            i--;
            while (i >= 0 && t[i].Kind == TokenKind.Space) i--;
            return i;
        }

        /// <summary>The index of the ')' that closes the '(' at i, or t.Count.</summary>
        static int Close(List<Tok> t, int i)
        {
            int depth = 0;
            for (int j = i; j < t.Count; j++)
            {
                if (IsOp(t, j, "(")) depth++;
                else if (IsOp(t, j, ")")) { depth--; if (depth == 0) return j; }
            }
            return t.Count;
        }

        /// <summary>The index of the '(' that opens the ')' at i, or -1.</summary>
        static int Open(List<Tok> t, int i)
        {
            int depth = 0;
            for (int j = i; j >= 0; j--)
            {
                if (IsOp(t, j, ")")) depth++;
                else if (IsOp(t, j, "(")) { depth--; if (depth == 0) return j; }
            }
            return -1;
        }

        static bool IsName(Tok t) => t.Kind == TokenKind.Word || t.Kind == TokenKind.Bracket || t.Kind == TokenKind.Quoted;

        static string Bare(Tok t)
        {
            if (t.Kind == TokenKind.Bracket || t.Kind == TokenKind.Quoted) return t.Text.Substring(1, Math.Max(0, t.Text.Length - 2));
            return t.Text;
        }

        // ---------------------------------------------------------------- entry

        /// <summary>Rewrites a T-SQL batch for SQLite.</summary>
        /// <param name="sql">The T-SQL text.</param>
        /// <param name="ownCatalog">The connection's own catalog (named main in SQLite).</param>
        public static Result Rewrite(string sql, string ownCatalog)
        {
            var key = (ownCatalog ?? "") + "\n" + (sql ?? "");
            if (_cache.TryGetValue(key, out Result cached)) return cached;
            var result = Translate(sql, ownCatalog);
            if (_cache.Count > 4096) _cache.Clear();
            _cache[key] = result;
            return result;
        }

        static readonly System.Collections.Concurrent.ConcurrentDictionary<string, Result> _cache = new System.Collections.Concurrent.ConcurrentDictionary<string, Result>();

        static Result Translate(string sql, string ownCatalog)
        {
            var result = new Result();
            var t = Tokenize(sql ?? "");
            var definition = Definition(t, sql);
            if (definition != null) return definition;
            result.SessionViews = t.Any(x => IsName(x) && _sessionViews.Contains(Bare(x)));
            result.SystemViews = t.Any(x => x.Kind == TokenKind.Word && (x.Text.Equals("sysobjects", StringComparison.OrdinalIgnoreCase) || x.Text.Equals("syscolumns", StringComparison.OrdinalIgnoreCase)));
            Names(t, ownCatalog, result.Catalogs);
            Apply(t);
            Simple(t);
            SelectAliases(t);
            ForXmlPath(t);
            Concat(t);
            Plus(t);
            OrderByNames(t);
            ResultNames(t);
            DateTexts(t);
            result.Pieces = Statements(t, result.Variables);
            result.Writes = result.Pieces.Any(p => p.Writes);
            result.Special = result.Pieces.Any(p => p.Special);
            var sb = new StringBuilder();
            foreach (var piece in result.Pieces)
            {
                if (sb.Length > 0) sb.Append(";\n");
                sb.Append(piece.Sql);
            }
            result.Sql = sb.ToString();
            return result;
        }

        // ---------------------------------------------------------------- names

        static void Names(List<Tok> t, string ownCatalog, HashSet<string> catalogs)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (!IsName(t[i])) continue;
                if (i > 0 && IsOp(t, i - 1, ".")) continue;
                // Collect name.name.name with empty parts for "..".
                var parts = new List<int> { i };
                int j = i;
                while (j + 1 < t.Count && IsOp(t, j + 1, "."))
                {
                    if (j + 2 < t.Count && IsName(t[j + 2])) { parts.Add(j + 2); j += 2; }
                    else if (j + 2 < t.Count && IsOp(t, j + 2, ".")) { parts.Add(-1); j += 1; }
                    else break;
                }
                if (parts.Count >= 3 && (parts[1] < 0 || Bare(t[parts[1]]).Equals("dbo", StringComparison.OrdinalIgnoreCase)) && parts[2] >= 0)
                {
                    var catalog = Bare(t[i]).ToLowerInvariant();
                    var replacement = catalog == (ownCatalog ?? "").ToLowerInvariant() ? "main" : catalog;
                    if (replacement != "main") catalogs.Add(catalog);
                    // Keep "catalog." and drop the schema part up to the third part.
                    var third = parts[2];
                    t[i] = t[i].Kind == TokenKind.Word ? new Tok(TokenKind.Word, replacement) : new Tok(TokenKind.Bracket, "[" + replacement + "]");
                    for (int k = i + 2; k < third; k++) t[k] = new Tok(TokenKind.Space, "");
                    i = j;
                }
                else if (parts.Count == 2 && parts[1] >= 0 && Bare(t[i]).Equals("sys", StringComparison.OrdinalIgnoreCase) && _sessionViews.Contains(Bare(t[parts[1]])))
                {
                    t[i] = new Tok(TokenKind.Word, "temp");
                    i = j;
                }
                else if (parts.Count >= 2 && parts[1] >= 0 && Bare(t[i]).Equals("dbo", StringComparison.OrdinalIgnoreCase))
                {
                    t[i] = new Tok(TokenKind.Space, "");
                    t[i + 1] = new Tok(TokenKind.Space, "");
                    i = j;
                }
                else i = j;
            }
            t.RemoveAll(x => x.Kind == TokenKind.Space && x.Text.Length == 0);
        }

        /// <summary>The session views that SqlSessions.Fill serves as temporary tables.</summary>
        static readonly HashSet<string> _sessionViews = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "dm_exec_requests", "dm_exec_sql_text" };

        /// <summary>CROSS / OUTER APPLY temp.dm_exec_sql_text(h) [AS] t -> [LEFT] JOIN temp.dm_exec_sql_text t ON t.sql_handle = (h).</summary>
        static void Apply(List<Tok> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (!(IsWord(t, i, "cross") || IsWord(t, i, "outer")) || !IsWord(t, Next(t, i), "apply")) continue;
                int name = Next(t, Next(t, i));
                if (name >= t.Count || !IsName(t[name])) continue;
                int last = NameEndLast(t, name);
                int open = Next(t, last);
                if (!Bare(t[last]).Equals("dm_exec_sql_text", StringComparison.OrdinalIgnoreCase) || !IsOp(t, open, "(")) continue;
                int close = Close(t, open);
                if (close >= t.Count) continue;
                int alias = Next(t, close);
                if (IsWord(t, alias, "as")) alias = Next(t, alias);
                bool named = alias < t.Count && IsName(t[alias]) && !(t[alias].Kind == TokenKind.Word && _keywords.Contains(t[alias].Text));
                var aliasName = named ? t[alias].Text : "dm_exec_sql_text";
                int end = named ? alias + 1 : close + 1;
                var join = (IsWord(t, i, "outer") ? "left join " : "join ") + Join(t, name, last + 1) + " " + aliasName + " on " + aliasName
                    + ".sql_handle = (" + Join(t, open + 1, close).Trim() + ")";
                t.RemoveRange(i, end - i);
                t.Insert(i, new Tok(TokenKind.Word, join));
            }
        }

        // ---------------------------------------------------------------- select items "alias = expression"

        /// <summary>A select item written "alias = expression" (T-SQL) becomes "expression as alias".</summary>
        static void SelectAliases(List<Tok> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (!IsWord(t, i, "select")) continue;
                int start = Next(t, i);
                if (IsWord(t, start, "distinct") || IsWord(t, start, "all")) start = Next(t, start);
                if (IsWord(t, start, "top"))
                {
                    start = Next(t, start);
                    start = IsOp(t, start, "(") ? Next(t, Close(t, start)) : Next(t, start);
                    if (IsWord(t, start, "percent")) start = Next(t, start);
                    if (IsWord(t, start, "with") && IsWord(t, Next(t, start), "ties")) start = Next(t, Next(t, start));
                }
                int depth = 0;
                for (int j = start; j <= t.Count; j++)
                {
                    bool end = j == t.Count || depth == 0 && (IsOp(t, j, ")") || IsOp(t, j, ";") || IsWord(t, j, "from") || IsWord(t, j, "into")
                        || IsWord(t, j, "where") || IsWord(t, j, "union") || IsWord(t, j, "except") || IsWord(t, j, "intersect") || IsWord(t, j, "order") || IsWord(t, j, "group"));
                    if (end || depth == 0 && IsOp(t, j, ","))
                    {
                        j = SelectAlias(t, start, j);
                        if (end) break;
                        start = Next(t, j);
                        continue;
                    }
                    if (IsOp(t, j, "(")) depth++;
                    else if (IsOp(t, j, ")")) depth--;
                }
            }
        }

        /// <summary>Rewrites the item from start to end (exclusive) when it is "alias = expression"; returns the new end.</summary>
        static int SelectAlias(List<Tok> t, int start, int end)
        {
            if (start >= end || !IsName(t[start]) || t[start].Kind == TokenKind.Word && _keywords.Contains(t[start].Text)) return end;
            int eq = Next(t, start);
            if (eq >= end || !IsOp(t, eq, "=")) return end;
            int expr = Next(t, eq);
            if (expr >= end) return end;
            var alias = t[start];
            t.Insert(end, new Tok(TokenKind.Space, " "));
            t.Insert(end + 1, new Tok(TokenKind.Word, "as"));
            t.Insert(end + 2, new Tok(TokenKind.Space, " "));
            t.Insert(end + 3, alias);
            t.Insert(end + 4, new Tok(TokenKind.Space, " "));
            t.RemoveRange(start, expr - start);
            return end + 5 - (expr - start);
        }

        // ---------------------------------------------------------------- simple rewrites

        static void Simple(List<Tok> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                var tok = t[i];
                if (tok.Kind == TokenKind.Param)
                {
                    if (tok.Text.Equals("@@identity", StringComparison.OrdinalIgnoreCase)) t[i] = new Tok(TokenKind.Word, "last_insert_rowid()");
                    else if (tok.Text.Equals("@@spid", StringComparison.OrdinalIgnoreCase)) t[i] = new Tok(TokenKind.Word, "tsql_spid()");
                    else if (tok.Text.Equals("@@rowcount", StringComparison.OrdinalIgnoreCase)) t[i] = new Tok(TokenKind.Word, "changes()");
                    continue;
                }
                if (tok.Kind == TokenKind.Op && (tok.Text == "+" || tok.Text == "-" || tok.Text == "*" || tok.Text == "/") && IsOp(t, i + 1, "="))
                {
                    // SET a += x -> SET a = a + x
                    int end = Prev(t, i);
                    int start = end;
                    while (start >= 2 && IsOp(t, start - 1, ".") && IsName(t[start - 2])) start -= 2;
                    if (end >= 0 && IsName(t[end]))
                    {
                        var target = Join(t, start, end + 1);
                        t[i] = new Tok(TokenKind.Op, "=");
                        t[i + 1] = new Tok(TokenKind.Word, " " + target + " " + tok.Text);
                    }
                    continue;
                }
                if (tok.Kind == TokenKind.Op && tok.Text == "(")
                {
                    // Bare (NOLOCK) after a table name.
                    int a = Next(t, i);
                    if (a < t.Count && t[a].Kind == TokenKind.Word && _lockHints.Contains(t[a].Text) && IsOp(t, Next(t, a), ")")
                        && i > 0 && Prev(t, i) >= 0 && IsName(t[Prev(t, i)]) && !IsWord(t, Prev(t, i), "with"))
                    {
                        int close = Next(t, a);
                        t.RemoveRange(i, close - i + 1);
                        i--;
                    }
                    continue;
                }
                if (tok.Kind != TokenKind.Word) continue;
                var word = tok.Text.ToLowerInvariant();
                int next = Next(t, i);
                bool call = IsOp(t, next, "(");
                switch (word)
                {
                    case "isnull":
                        if (call) t[i] = new Tok(TokenKind.Word, "ifnull");
                        break;
                    case "insert":
                        {
                            // INSERT t (...) VALUES ... -> INSERT INTO t (...) VALUES ...
                            int prev = Prev(t, i);
                            if (next < t.Count && IsName(t[next]) && !IsWord(t, prev, "of") && !IsWord(t, prev, "on")
                                && !(t[next].Kind == TokenKind.Word && (_keywords.Contains(t[next].Text) || IsWord(t, next, "or"))))
                            {
                                t.Insert(next, new Tok(TokenKind.Word, "into"));
                                t.Insert(next + 1, new Tok(TokenKind.Space, " "));
                            }
                        }
                        break;
                    case "delete":
                        {
                            // DELETE t WHERE ... -> DELETE FROM t WHERE ...
                            int prev = Prev(t, i);
                            if (next < t.Count && IsName(t[next]) && !IsWord(t, prev, "on") && !IsWord(t, next, "from") && !IsWord(t, next, "top") && !IsWord(t, NameEnd(t, next), "from")
                                && !(t[next].Kind == TokenKind.Word && _keywords.Contains(t[next].Text)) && !IsWord(t, next, "cascade") && !IsWord(t, next, "restrict") && !IsWord(t, next, "no"))
                            {
                                t.Insert(next, new Tok(TokenKind.Word, "from"));
                                t.Insert(next + 1, new Tok(TokenKind.Space, " "));
                            }
                        }
                        break;
                    case "collate":
                        if (next < t.Count && t[next].Kind == TokenKind.Word)
                        {
                            var name = t[next].Text;
                            if (!name.Equals("binary", StringComparison.OrdinalIgnoreCase) && !name.Equals("nocase", StringComparison.OrdinalIgnoreCase) && !name.Equals("rtrim", StringComparison.OrdinalIgnoreCase))
                                t[next] = new Tok(TokenKind.Word, name.IndexOf("_CI", StringComparison.OrdinalIgnoreCase) >= 0 ? "nocase" : "binary");
                        }
                        break;
                    case "current_timestamp":
                        t[i] = new Tok(TokenKind.Word, "getdate()");
                        break;
                    case "scope_identity":
                        if (call)
                        {
                            int close = Close(t, next);
                            t.RemoveRange(i, close - i + 1);
                            t.Insert(i, new Tok(TokenKind.Word, "last_insert_rowid()"));
                        }
                        break;
                    case "with":
                        if (call)
                        {
                            int close = Close(t, next);
                            bool hints = close < t.Count;
                            for (int k = next + 1; k < close && hints; k++)
                            {
                                if (IsWord(t, k, "index") && IsOp(t, Next(t, k), "(")) { k = Close(t, Next(t, k)); continue; }
                                if (t[k].Kind == TokenKind.Word && !_lockHints.Contains(t[k].Text)) hints = false;
                                else if (t[k].Kind == TokenKind.Op && t[k].Text != "," && t[k].Text != "(" && t[k].Text != ")" && t[k].Text != "=") hints = false;
                                else if (t[k].Kind == TokenKind.String || t[k].Kind == TokenKind.Param) hints = false;
                            }
                            if (hints)
                            {
                                t.RemoveRange(i, close - i + 1);
                                t.Insert(i, new Tok(TokenKind.Space, " "));
                            }
                        }
                        break;
                    case "datediff": case "dateadd": case "datepart": case "datename": case "datetrunc":
                        if (call)
                        {
                            int a = Next(t, next);
                            if (a < t.Count && t[a].Kind == TokenKind.Word) t[a] = new Tok(TokenKind.String, "'" + t[a].Text.ToLowerInvariant() + "'");
                        }
                        break;
                    case "convert":
                        if (call)
                        {
                            int a = Next(t, next);
                            if (a < t.Count && t[a].Kind == TokenKind.Word)
                            {
                                int end = TypeEnd(t, a);
                                if (IsOp(t, Next(t, end - 1), ","))
                                {
                                    var type = Join(t, a, end).Trim();
                                    t.RemoveRange(a, end - a);
                                    t.Insert(a, new Tok(TokenKind.String, "'" + type.Replace("'", "''") + "'"));
                                }
                            }
                        }
                        break;
                    case "cast":
                        if (call)
                        {
                            int close = Close(t, next);
                            int depth = 0, asAt = -1;
                            for (int k = next + 1; k < close; k++)
                            {
                                if (IsOp(t, k, "(")) depth++;
                                else if (IsOp(t, k, ")")) depth--;
                                else if (depth == 0 && IsWord(t, k, "as")) asAt = k;
                            }
                            if (asAt > 0 && close < t.Count)
                            {
                                var type = Join(t, asAt + 1, close).Trim();
                                var expr = t.GetRange(next + 1, asAt - next - 1);
                                var replacement = new List<Tok> { new Tok(TokenKind.Word, "convert"), new Tok(TokenKind.Op, "("), new Tok(TokenKind.String, "'" + type.Replace("'", "''") + "'"), new Tok(TokenKind.Op, ","), new Tok(TokenKind.Space, " ") };
                                replacement.AddRange(expr);
                                replacement.Add(new Tok(TokenKind.Op, ")"));
                                t.RemoveRange(i, close - i + 1);
                                t.InsertRange(i, replacement);
                            }
                        }
                        break;
                    case "getdate": case "sysdatetime":
                        if (call && IsOp(t, Next(t, next), ")"))
                        {
                            // getdate() + 1 adds days, as datetime + number does in T-SQL.
                            int close = Next(t, next);
                            int op = Next(t, close);
                            int num = Next(t, op);
                            if ((IsOp(t, op, "+") || IsOp(t, op, "-")) && num < t.Count && t[num].Kind == TokenKind.Number)
                            {
                                var days = (t[op].Text == "-" ? "-" : "") + t[num].Text;
                                t.RemoveRange(i, num - i + 1);
                                t.Insert(i, new Tok(TokenKind.Word, "dateadd('day', " + days + ", " + word + "())"));
                            }
                        }
                        break;
                    case "default":
                        {
                            // DEFAULT getdate() / DEFAULT (getdate()) in DDL: SQLite wants a built-in there.
                            int a = next;
                            int depth = 0;
                            while (IsOp(t, a, "(")) { depth++; a = Next(t, a); }
                            if (!IsWord(t, a, "getdate") && !IsWord(t, a, "sysdatetime")) break;
                            int end = Next(t, a);
                            if (!IsOp(t, end, "(") || !IsOp(t, Next(t, end), ")")) break;
                            end = Next(t, end);
                            bool ok = true;
                            for (int d = 0; d < depth; d++)
                            {
                                end = Next(t, end);
                                if (!IsOp(t, end, ")")) { ok = false; break; }
                            }
                            if (!ok) break;
                            t.RemoveRange(next, end - next + 1);
                            t.Insert(next, new Tok(TokenKind.Word, "(strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime'))"));
                        }
                        break;
                    case "max":
                        // nvarchar(max) in DDL.
                        if (IsOp(t, i - 1, "(") && IsOp(t, i + 1, ")") && i >= 2 && t[i - 2].Kind == TokenKind.Word && (_charTypes.Contains(t[i - 2].Text) || t[i - 2].Text.Equals("varbinary", StringComparison.OrdinalIgnoreCase)))
                        {
                            t.RemoveRange(i - 1, 3);
                            i -= 2;
                        }
                        break;
                }
            }
        }

        /// <summary>The token after a dotted name that starts at i.</summary>
        static int NameEnd(List<Tok> t, int i)
        {
            while (IsOp(t, i + 1, ".") && i + 2 < t.Count && IsName(t[i + 2])) i += 2;
            return Next(t, i);
        }

        /// <summary>The end (exclusive) of a type name such as varchar(100) or decimal(18, 2) starting at i.</summary>
        static int TypeEnd(List<Tok> t, int i)
        {
            int end = i + 1;
            int open = Next(t, i);
            if (IsOp(t, open, "("))
            {
                int close = Close(t, open);
                if (close < t.Count) end = close + 1;
            }
            return end;
        }

        // ---------------------------------------------------------------- FOR XML PATH('')

        static void ForXmlPath(List<Tok> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (!IsWord(t, i, "for") || !IsWord(t, Next(t, i), "xml")) continue;
                int path = Next(t, Next(t, i));
                if (!IsWord(t, path, "path")) continue;
                int pathOpen = Next(t, path);
                int pathClose = Close(t, pathOpen);
                if (pathClose >= t.Count) continue;
                int end = Next(t, pathClose);
                // FOR XML PATH(''), TYPE).value('.', 'nvarchar(max)')
                int typeEnd = -1;
                if (IsOp(t, end, ",") && IsWord(t, Next(t, end), "type")) { typeEnd = Next(t, end); end = Next(t, typeEnd); }
                if (!IsOp(t, end, ")")) continue;
                int open = Open(t, end);
                int select = Next(t, open);
                if (open < 0 || !IsWord(t, select, "select")) continue;
                // The select items run up to FROM at depth 0.
                int depth = 0, from = -1;
                for (int k = select + 1; k < i; k++)
                {
                    if (IsOp(t, k, "(")) depth++;
                    else if (IsOp(t, k, ")")) depth--;
                    else if (depth == 0 && IsWord(t, k, "from")) { from = k; break; }
                }
                int itemsStart = Next(t, select);
                bool distinct = IsWord(t, itemsStart, "distinct");
                if (distinct) itemsStart = Next(t, itemsStart);
                int itemsEnd = from < 0 ? i : from;
                // Drop an alias of the item: AS [text()] / AS x.
                int itemsLast = Prev(t, itemsEnd);
                if (itemsLast > itemsStart && IsWord(t, Prev(t, itemsLast), "as")) itemsEnd = Prev(t, itemsLast);
                var items = t.GetRange(itemsStart, itemsEnd - itemsStart);
                var rest = from < 0 ? new List<Tok>() : t.GetRange(from, i - from);
                // After ").value(...)" of the TYPE form.
                int tail = end;
                if (typeEnd > 0 && IsOp(t, Next(t, end), ".") && IsWord(t, Next(t, Next(t, end)), "value"))
                {
                    int valueOpen = Next(t, Next(t, Next(t, end)));
                    if (IsOp(t, valueOpen, "(")) tail = Close(t, valueOpen);
                }
                var replacement = new List<Tok>();
                replacement.AddRange(Tokenize("(select group_concat(v, '') from (select " + (distinct ? "distinct " : "")));
                replacement.AddRange(items);
                replacement.AddRange(Tokenize(" as v "));
                replacement.AddRange(rest);
                replacement.AddRange(Tokenize("))"));
                t.RemoveRange(open, tail - open + 1);
                t.InsertRange(open, replacement);
                i = open;
            }
        }

        // ---------------------------------------------------------------- '+' -> '||'

        static void Concat(List<Tok> t)
        {
            // Chains are looked at from every operand on, inner parentheses included; rounds repeat until nothing
            // changes, so that a parenthesised string chain counts as a string operand outside it.
            bool changed = true;
            int rounds = 0;
            while (changed && rounds++ < 8)
            {
                changed = false;
                var match = Matches(t);
                for (int i = 0; i < t.Count; i++)
                {
                    if (!OperandStart(t, i) || !Operand(t, i, match, out int end)) continue;
                    var operands = new List<(int, int)> { (i, end) };
                    var plus = new List<int>();
                    int j = end;
                    while (true)
                    {
                        int op = Next(t, j - 1);
                        if (!IsOp(t, op, "+") && !IsOp(t, op, "||")) break;
                        int start = Next(t, op);
                        if (!Operand(t, start, match, out int e)) break;
                        plus.Add(op);
                        operands.Add((start, e));
                        j = e;
                    }
                    if (plus.Count == 0 || !plus.Any(p => t[p].Text == "+")) continue;
                    bool text = plus.Any(p => t[p].Text == "||") || operands.Any(o => IsStringOperand(t, o.Item1, o.Item2));
                    if (!text) continue;
                    foreach (var p in plus) t[p] = new Tok(TokenKind.Op, "||");
                    changed = true;
                }
            }
        }

        /// <summary>
        /// A chain of '+' that is not known to be text becomes tsql_add(tsql_add(a, b), c): the registered function
        /// concatenates two texts and adds numbers (a date plus a number adds days), as T-SQL does by the operands'
        /// types. Only where no operator of higher precedence touches the chain.
        /// </summary>
        static void Plus(List<Tok> t)
        {
            var match = Matches(t);
            var starts = new List<int>();
            for (int i = 0; i < t.Count; i++)
            {
                if (!OperandStart(t, i) || !Operand(t, i, match, out int end)) continue;
                if (!IsOp(t, Next(t, end - 1), "+")) continue;
                int prev = Prev(t, i);
                if (prev >= 0 && t[prev].Kind == TokenKind.Op && "*/%-+|&^~".IndexOf(t[prev].Text[0]) >= 0) continue;
                starts.Add(i);
            }
            for (int s = starts.Count - 1; s >= 0; s--)
            {
                int i = starts[s];
                match = Matches(t);
                if (!Operand(t, i, match, out int end)) continue;
                var operands = new List<string> { Join(t, i, end).Trim() };
                int j = end;
                bool ok = true;
                while (true)
                {
                    int op = Next(t, j - 1);
                    if (!IsOp(t, op, "+")) break;
                    int start = Next(t, op);
                    if (!Operand(t, start, match, out int e)) { ok = false; break; }
                    operands.Add(Join(t, start, e).Trim());
                    j = e;
                }
                int after = Next(t, j - 1);
                if (!ok || operands.Count < 2) continue;
                if (after < t.Count && t[after].Kind == TokenKind.Op && (t[after].Text == "*" || t[after].Text == "/" || t[after].Text == "%" || t[after].Text == "||")) continue;
                var text = operands[0];
                for (int k = 1; k < operands.Count; k++) text = "tsql_add(" + text + ", " + operands[k] + ")";
                t.RemoveRange(i, j - i);
                t.Insert(i, new Tok(TokenKind.Word, text));
            }
        }

        /// <summary>Whether an operand may start at i: not the argument list of a call, not the middle of a dotted name.</summary>
        static bool OperandStart(List<Tok> t, int i)
        {
            if (IsOp(t, i - 1, ".")) return false;
            if (IsOp(t, i, "("))
            {
                int prev = Prev(t, i);
                if (prev >= 0 && (t[prev].Kind == TokenKind.Bracket || t[prev].Kind == TokenKind.Quoted || t[prev].Kind == TokenKind.Word && !_keywords.Contains(t[prev].Text))) return false;
            }
            return true;
        }

        /// <summary>For each '(' the index of its ')' (and the reverse).</summary>
        static int[] Matches(List<Tok> t)
        {
            var match = new int[t.Count];
            var stack = new Stack<int>();
            for (int i = 0; i < t.Count; i++)
            {
                match[i] = -1;
                if (IsOp(t, i, "(")) stack.Push(i);
                else if (IsOp(t, i, ")") && stack.Count > 0) { var o = stack.Pop(); match[o] = i; match[i] = o; }
            }
            return match;
        }

        static bool Operand(List<Tok> t, int i, out int end) => Operand(t, i, null, out end);

        /// <summary>An operand: literal, parameter, name (with dots), call, (group), CASE ... END.</summary>
        static bool Operand(List<Tok> t, int i, int[] match, out int end)
        {
            end = i;
            if (i < 0 || i >= t.Count) return false;
            var tok = t[i];
            switch (tok.Kind)
            {
                case TokenKind.String:
                case TokenKind.Number:
                case TokenKind.Param:
                    end = i + 1;
                    return true;
                case TokenKind.Op:
                    if (tok.Text == "(")
                    {
                        int close = match != null ? (match[i] < 0 ? t.Count : match[i]) : Close(t, i);
                        if (close >= t.Count) return false;
                        end = close + 1;
                        return true;
                    }
                    return false;
                case TokenKind.Word:
                case TokenKind.Bracket:
                case TokenKind.Quoted:
                    {
                        if (tok.Kind == TokenKind.Word && IsKeyword(tok.Text))
                        {
                            if (!tok.Text.Equals("case", StringComparison.OrdinalIgnoreCase)) return false;
                            int depth = 0;
                            for (int k = i; k < t.Count; k++)
                            {
                                if (IsWord(t, k, "case")) depth++;
                                else if (IsWord(t, k, "end")) { depth--; if (depth == 0) { end = k + 1; return true; } }
                            }
                            return false;
                        }
                        int j = i;
                        while (IsOp(t, j + 1, ".") && j + 2 < t.Count && (IsName(t[j + 2]) || t[j + 2].Kind == TokenKind.Op && t[j + 2].Text == "*")) j += 2;
                        int next = Next(t, j);
                        if (IsOp(t, next, "(") && j == i)
                        {
                            int close = match != null ? (match[next] < 0 ? t.Count : match[next]) : Close(t, next);
                            if (close >= t.Count) return false;
                            end = close + 1;
                            return true;
                        }
                        end = j + 1;
                        return true;
                    }
                default:
                    return false;
            }
        }

        static readonly HashSet<string> _keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "select", "from", "where", "and", "or", "not", "on", "join", "left", "right", "inner", "outer", "full", "cross", "group", "order",
            "by", "having", "union", "all", "as", "in", "is", "null", "like", "between", "case", "when", "then", "else", "end", "distinct",
            "top", "into", "values", "set", "update", "insert", "delete", "exists", "asc", "desc", "limit", "offset", "with", "if",
            "begin", "declare", "exec", "execute", "create", "table", "drop", "alter", "escape", "collate", "over", "partition", "except",
            "intersect", "return", "print", "while",
        };

        static bool IsKeyword(string word) => _keywords.Contains(word);

        static bool IsStringOperand(List<Tok> t, int start, int end)
        {
            var tok = t[start];
            if (tok.Kind == TokenKind.String) return true;
            if (tok.Kind == TokenKind.Op && tok.Text == "(")
            {
                for (int k = start + 1; k < end - 1; k++)
                {
                    if (IsOp(t, k, "(")) { k = Close(t, k); continue; }
                    if (IsOp(t, k, "||")) return true;
                    if (IsWord(t, k, "select"))
                    {
                        // (select 'x' + ...) or a scalar subquery of a string function.
                        int item = Next(t, k);
                        if (item < end && Operand(t, item, out int e) && IsStringOperand(t, item, e)) return true;
                    }
                }
                int only = Next(t, start);
                if (only < end - 1 && Operand(t, only, out int oe) && Next(t, oe - 1) == end - 1) return IsStringOperand(t, only, oe);
                return false;
            }
            if (IsWord(t, start, "case"))
            {
                for (int k = start; k < end; k++)
                {
                    if ((IsWord(t, k, "then") || IsWord(t, k, "else")) && Next(t, k) < t.Count && t[Next(t, k)].Kind == TokenKind.String) return true;
                }
                return false;
            }
            if (tok.Kind == TokenKind.Word)
            {
                int open = Next(t, start);
                if (open >= end || !IsOp(t, open, "(")) return false;
                var name = tok.Text;
                if (_stringFunctions.Contains(name)) return true;
                if (name.Equals("convert", StringComparison.OrdinalIgnoreCase))
                {
                    int a = Next(t, open);
                    if (a < end && t[a].Kind == TokenKind.String)
                    {
                        var type = t[a].Text.Trim('\'').Trim();
                        var paren = type.IndexOf('(');
                        return _charTypes.Contains(paren < 0 ? type : type.Substring(0, paren).Trim());
                    }
                    return false;
                }
                if (name.Equals("ifnull", StringComparison.OrdinalIgnoreCase) || name.Equals("coalesce", StringComparison.OrdinalIgnoreCase)
                    || name.Equals("nullif", StringComparison.OrdinalIgnoreCase) || name.Equals("max", StringComparison.OrdinalIgnoreCase)
                    || name.Equals("min", StringComparison.OrdinalIgnoreCase))
                {
                    // A string literal or a string operand among the arguments.
                    int close = end - 1;
                    int k = Next(t, open);
                    while (k < close)
                    {
                        if (!Operand(t, k, out int e)) { k++; continue; }
                        if (IsStringOperand(t, k, e) && (IsOp(t, Next(t, e - 1), ",") || Next(t, e - 1) == close)) return true;
                        k = e;
                    }
                }
                return false;
            }
            return false;
        }

        // ---------------------------------------------------------------- statements

        sealed class Statement
        {
            public List<Tok> Toks = new List<Tok>();
            public string Condition;
            public int If;
        }

        static List<Piece> Statements(List<Tok> t, Dictionary<string, string> variables)
        {
            int pos = 0;
            var list = new List<Statement>();
            var context = new Context();
            while (true)
            {
                var block = ParseStatement(t, ref pos, null, 0, context);
                if (block == null) break;
                list.AddRange(block);
            }
            var output = new List<Piece>();
            foreach (var statement in list)
            {
                var toks = statement.Toks;
                int first = Next(toks, -1);
                if (first >= toks.Count) continue;
                var head = toks[first].Kind == TokenKind.Word ? toks[first].Text.ToLowerInvariant() : "";
                // Variables: replaced by their expression in the statements that follow (not where they are assigned).
                for (int i = 0; i < toks.Count && head != "declare"; i++)
                {
                    if (toks[i].Kind != TokenKind.Param || !variables.TryGetValue(toks[i].Text, out string expr)) continue;
                    if ((head == "set" || head == "select" || head == "exec" || head == "execute") && IsOp(toks, Next(toks, i), "=")) continue;
                    toks[i] = new Tok(TokenKind.Word, "(" + expr + ")");
                }
                if (head == "declare")
                {
                    Declare(toks, first, variables);
                    continue;
                }
                if (head == "set")
                {
                    int v = Next(toks, first);
                    if (v < toks.Count && toks[v].Kind == TokenKind.Param && IsOp(toks, Next(toks, v), "="))
                    {
                        var before = new Dictionary<string, string>(variables, StringComparer.OrdinalIgnoreCase);
                        variables[toks[v].Text] = Join(toks, Next(toks, Next(toks, v)), toks.Count).Trim();
                        Conditional(variables, before, statement.Condition);
                    }
                    continue;
                }
                if (head == "exec" || head == "execute")
                {
                    output.Add(Exec(toks, first, statement.Condition));
                    continue;
                }
                if (head == "kill")
                {
                    output.Add(new Piece { Sql = Join(toks, 0, toks.Count).Trim(), Kill = Join(toks, Next(toks, first), toks.Count).Trim(), Condition = statement.Condition });
                    continue;
                }
                if (head == "print" || head == "return" || (head == "begin" || head == "commit" || head == "rollback") && IsTranWord(toks, Next(toks, first)))
                    continue;
                if (head == "select")
                {
                    int v = Next(toks, first);
                    if (v < toks.Count && toks[v].Kind == TokenKind.Param && IsOp(toks, Next(toks, v), "="))
                    {
                        var before = new Dictionary<string, string>(variables, StringComparer.OrdinalIgnoreCase);
                        SelectAssign(toks, first, variables);
                        Conditional(variables, before, statement.Condition);
                        continue;
                    }
                }
                if (head == "update" || head == "delete") toks = JoinedWrite(toks, first, head);
                if ((head == "create" || head == "alter") && IsWord(toks, Next(toks, first), "table")) NoCase(toks);
                Top(toks);
                OffsetFetch(toks);
                var text = Join(toks, 0, toks.Count).Trim();
                if (head == "create" && IsWord(toks, Next(toks, first), "table")) text = Identity(text);
                if (statement.Condition != null) text = Conditioned(toks, head, statement.Condition);
                if (text.Length < 1) continue;
                output.Add(new Piece
                {
                    Sql = text,
                    If = statement.If,
                    Dml = head == "insert" || head == "update" || head == "delete" || head == "replace",
                    Writes = _writes.Contains(head),
                    Rows = statement.If == 0 && (head == "select" || head == "with" || head == "pragma" || head == "values"),
                });
            }
            return output;
        }

        static readonly HashSet<string> _writes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "insert", "update", "delete", "create", "drop", "alter", "replace", "merge", "truncate", "vacuum", "reindex",
        };

        static bool IsTranWord(List<Tok> t, int i) => IsWord(t, i, "tran") || IsWord(t, i, "transaction") || i >= t.Count;

        sealed class Context
        {
            public int Ifs;
        }

        /// <summary>Parses one statement (or an IF / BEGIN ... END block) from pos.</summary>
        static List<Statement> ParseStatement(List<Tok> t, ref int pos, string condition, int blockDepth, Context context)
        {
            // Skip spaces and ';'.
            while (pos < t.Count && (t[pos].Kind == TokenKind.Space || IsOp(t, pos, ";"))) pos++;
            if (pos >= t.Count) return null;
            if (IsWord(t, pos, "if"))
            {
                int start = Next(t, pos);
                int end = start;
                int depth = 0;
                // The condition runs up to the first statement keyword at depth 0.
                while (end < t.Count)
                {
                    if (IsOp(t, end, "(")) depth++;
                    else if (IsOp(t, end, ")")) depth--;
                    else if (depth == 0 && t[end].Kind == TokenKind.Word && _statementStarts.Contains(t[end].Text) && end > start) break;
                    end++;
                }
                var condToks = t.GetRange(start, end - start);
                Top(condToks);
                var cond = Join(condToks, 0, condToks.Count).Trim();
                pos = end;
                // The condition is evaluated once, before either branch runs (SqlCommand runs the pieces in turn).
                int n = ++context.Ifs;
                var all = new List<Statement>
                {
                    new Statement { Toks = Tokenize("select case when " + cond + " then 1 else 0 end"), If = n },
                };
                var yes = "__tsql_if_" + n + " = 1";
                var no = "__tsql_if_" + n + " = 0";
                all.AddRange(ParseStatement(t, ref pos, And(condition, yes), blockDepth, context) ?? new List<Statement>());
                int save = pos;
                while (pos < t.Count && (t[pos].Kind == TokenKind.Space || IsOp(t, pos, ";"))) pos++;
                if (IsWord(t, pos, "else"))
                {
                    pos++;
                    var otherwise = ParseStatement(t, ref pos, And(condition, no), blockDepth, context);
                    if (otherwise != null) all.AddRange(otherwise);
                }
                else pos = save;
                return all;
            }
            if (IsWord(t, pos, "begin") && !IsTranWord(t, Next(t, pos)))
            {
                pos++;
                var all = new List<Statement>();
                while (true)
                {
                    while (pos < t.Count && (t[pos].Kind == TokenKind.Space || IsOp(t, pos, ";"))) pos++;
                    if (pos >= t.Count) break;
                    if (IsWord(t, pos, "end")) { pos++; break; }
                    var inner = ParseStatement(t, ref pos, condition, blockDepth + 1, context);
                    if (inner == null) break;
                    all.AddRange(inner);
                }
                return all;
            }
            // A plain statement: up to ';' or the next statement keyword at depth 0.
            var statement = new Statement { Condition = condition };
            int begin = pos;
            int parens = 0, cases = 0;
            string kind = t[pos].Kind == TokenKind.Word ? t[pos].Text.ToLowerInvariant() : "";
            bool setSeen = false, sourceSeen = false;
            int i = pos;
            for (; i < t.Count; i++)
            {
                var tok = t[i];
                if (tok.Kind == TokenKind.Op)
                {
                    if (tok.Text == "(") parens++;
                    else if (tok.Text == ")") parens--;
                    else if (tok.Text == ";" && parens == 0) break;
                    continue;
                }
                if (tok.Kind != TokenKind.Word || parens != 0) continue;
                var word = tok.Text.ToLowerInvariant();
                if (word == "case") { cases++; continue; }
                if (word == "end" && cases > 0) { cases--; continue; }
                if (i == begin) continue;
                if (word == "values") { sourceSeen = true; continue; }
                if (!_statementStarts.Contains(word)) continue;
                if (word == "end" && blockDepth == 0) continue;
                if (word == "else" && condition == null) continue;
                if (word == "set" && kind == "update" && !setSeen) { setSeen = true; continue; }
                if (word == "select")
                {
                    int prev = Prev(t, i);
                    if (prev >= 0 && (IsWord(t, prev, "union") || IsWord(t, prev, "all") || IsWord(t, prev, "except") || IsWord(t, prev, "intersect") || IsOp(t, prev, "("))) continue;
                    if (kind == "insert" && !sourceSeen) { sourceSeen = true; continue; }
                    if (kind == "create" || kind == "with") continue;
                }
                if (word == "insert" || word == "update" || word == "delete")
                {
                    // "on delete", "instead of insert" in DDL.
                    if (kind == "create" || kind == "alter" || kind == "merge") continue;
                }
                if ((word == "begin" || word == "commit" || word == "rollback") && kind == "create") continue;
                if (word == "exec" || word == "execute") { if (kind == "insert" && !sourceSeen) { sourceSeen = true; continue; } }
                break;
            }
            statement.Toks = t.GetRange(begin, i - begin);
            pos = i;
            return new List<Statement> { statement };
        }

        static string And(string a, string b) => a == null ? b : "(" + a + ") and (" + b + ")";

        /// <summary>A variable assigned under an IF keeps its value before where the condition does not hold.</summary>
        static void Conditional(Dictionary<string, string> variables, Dictionary<string, string> before, string condition)
        {
            if (condition == null) return;
            foreach (var name in variables.Keys.ToList())
            {
                before.TryGetValue(name, out string old);
                if (old == variables[name]) continue;
                variables[name] = "case when " + condition + " then (" + variables[name] + ") else (" + (old ?? "NULL") + ") end";
            }
        }

        /// <summary>
        /// EXEC (expression) -> a Dynamic piece; EXEC [@r =] [cat.]name [@p =] value [OUTPUT], ... -> a Call piece (the
        /// names are rewritten already: cat is main for the connection's own catalog).
        /// </summary>
        static Piece Exec(List<Tok> t, int first, string condition)
        {
            var piece = new Piece { Sql = Join(t, 0, t.Count).Trim(), Condition = condition };
            int i = Next(t, first);
            if (IsOp(t, i, "("))
            {
                piece.Dynamic = Join(t, i + 1, Close(t, i)).Trim();
                return piece;
            }
            if (i < t.Count && t[i].Kind == TokenKind.Param && IsOp(t, Next(t, i), "=")) i = Next(t, Next(t, i));
            if (i >= t.Count || !IsName(t[i])) throw new FormatException("Incorrect syntax near 'exec'.");
            int last = NameEndLast(t, i);
            var call = new Call { Name = Bare(t[last]), Catalog = last > i ? Bare(t[i]) : null };
            int k = Next(t, last);
            while (k < t.Count)
            {
                int end = k, depth = 0;
                for (; end < t.Count; end++)
                {
                    if (IsOp(t, end, "(")) depth++;
                    else if (IsOp(t, end, ")")) depth--;
                    else if (depth == 0 && IsOp(t, end, ",")) break;
                }
                var arg = new Arg();
                int a = k;
                if (t[a].Kind == TokenKind.Param && IsOp(t, Next(t, a), "="))
                {
                    arg.Name = t[a].Text;
                    a = Next(t, Next(t, a));
                }
                int z = Prev(t, end);
                if (IsWord(t, z, "output") || IsWord(t, z, "out"))
                {
                    arg.Output = true;
                    z = Prev(t, z);
                }
                arg.Expr = Join(t, a, z + 1).Trim();
                if (arg.Expr.Equals("default", StringComparison.OrdinalIgnoreCase)) arg.Expr = null;
                call.Args.Add(arg);
                k = Next(t, end);
            }
            piece.Call = call;
            return piece;
        }

        /// <summary>CREATE [OR ALTER] / ALTER PROC[EDURE] name ...: one piece that keeps the text as written.</summary>
        static Result Definition(List<Tok> t, string sql)
        {
            int i = Next(t, -1);
            bool create = IsWord(t, i, "create"), alter = IsWord(t, i, "alter");
            if (create && IsWord(t, Next(t, i), "or") && IsWord(t, Next(t, Next(t, i)), "alter"))
            {
                alter = true;
                i = Next(t, Next(t, i));
            }
            int proc = Next(t, i);
            if (!(create || alter) || !(IsWord(t, proc, "proc") || IsWord(t, proc, "procedure"))) return null;
            int name = Next(t, proc);
            if (name >= t.Count || !IsName(t[name])) return null;
            var piece = new Piece { Sql = (sql ?? "").Trim(), Define = Bare(t[NameEndLast(t, name)]), Create = create, Alter = alter, Writes = true };
            return new Result { Pieces = new List<Piece> { piece }, Sql = piece.Sql, Writes = true, Special = true };
        }

        static readonly System.Collections.Concurrent.ConcurrentDictionary<string, Procedure> _procedures = new System.Collections.Concurrent.ConcurrentDictionary<string, Procedure>();

        /// <summary>
        /// Reads a stored definition: CREATE [OR ALTER] PROC[EDURE] name [(] @p [AS] type [= default] [OUT[PUT]] [READONLY],
        /// ... [)] [WITH ...] AS body.
        /// </summary>
        internal static Procedure ParseProcedure(string definition)
        {
            if (_procedures.TryGetValue(definition, out Procedure cached)) return cached;
            var t = Tokenize(definition);
            int i = Next(t, -1);
            if (IsWord(t, Next(t, i), "or")) i = Next(t, Next(t, i));
            int name = Next(t, Next(t, i));
            int last = NameEndLast(t, name);
            var procedure = new Procedure { Name = Bare(t[last]) };
            // The body starts after the first AS at depth 0 that follows no parameter name (@p AS type) and no EXECUTE (WITH EXECUTE AS).
            int depth = 0, body = -1, header = t.Count;
            for (int k = last + 1; k < t.Count; k++)
            {
                if (IsOp(t, k, "(")) depth++;
                else if (IsOp(t, k, ")")) depth--;
                else if (depth == 0 && IsWord(t, k, "with") && header == t.Count) header = k;
                else if (depth == 0 && IsWord(t, k, "as"))
                {
                    int prev = Prev(t, k);
                    if (prev >= 0 && (t[prev].Kind == TokenKind.Param || IsWord(t, prev, "execute") || IsWord(t, prev, "exec"))) continue;
                    body = k;
                    break;
                }
            }
            if (body < 0) throw new FormatException("Incorrect syntax in the definition of procedure '" + procedure.Name + "': no AS before its body.");
            header = Math.Min(header, body);
            int from = Next(t, last), to = header;
            if (IsOp(t, from, "(") && Close(t, from) == Prev(t, to)) { to = Prev(t, to); from++; }
            int start = from;
            depth = 0;
            for (int k = from; k <= to; k++)
            {
                if (k < to && IsOp(t, k, "(")) depth++;
                else if (k < to && IsOp(t, k, ")")) depth--;
                if (k < to && !(depth == 0 && IsOp(t, k, ","))) continue;
                int p = Next(t, start - 1);
                if (p < k && t[p].Kind == TokenKind.Param)
                {
                    var parameter = new Parameter { Name = t[p].Text };
                    var type = new StringBuilder();
                    var value = new StringBuilder();
                    bool afterEquals = false;
                    for (int m = Next(t, p); m < k; m++)
                    {
                        if (!afterEquals && IsOp(t, m, "=")) { afterEquals = true; continue; }
                        if (IsWord(t, m, "output") || IsWord(t, m, "out")) { parameter.Output = true; continue; }
                        if (IsWord(t, m, "readonly") || IsWord(t, m, "varying") || !afterEquals && type.Length == 0 && IsWord(t, m, "as")) continue;
                        (afterEquals ? value : type).Append(t[m].Text);
                    }
                    parameter.Type = type.ToString().Trim();
                    parameter.Default = afterEquals ? value.ToString().Trim() : null;
                    procedure.Parameters.Add(parameter);
                }
                start = k + 1;
            }
            procedure.Body = Join(t, body + 1, t.Count).Trim();
            if (_procedures.Count > 256) _procedures.Clear();
            _procedures[definition] = procedure;
            return procedure;
        }

        /// <summary>A T-SQL expression (a procedure parameter's default) as SQLite SQL.</summary>
        internal static string Expression(string tsql)
        {
            var sql = Rewrite("select " + tsql, null).Pieces[0].Sql;
            return sql.Substring("select".Length).Trim();
        }

        static void Declare(List<Tok> t, int first, Dictionary<string, string> variables)
        {
            // DECLARE @a int [= x], @b varchar(10) [= y]
            int i = Next(t, first);
            while (i < t.Count)
            {
                if (t[i].Kind != TokenKind.Param) { i++; continue; }
                var name = t[i].Text;
                int depth = 0, k = Next(t, i), eq = -1;
                int end = k;
                for (; end < t.Count; end++)
                {
                    if (IsOp(t, end, "(")) depth++;
                    else if (IsOp(t, end, ")")) depth--;
                    else if (depth == 0 && IsOp(t, end, "=") && eq < 0) eq = end;
                    else if (depth == 0 && IsOp(t, end, ",")) break;
                }
                variables[name] = eq < 0 ? "NULL" : Join(t, eq + 1, end).Trim();
                i = end + 1;
            }
        }

        static void SelectAssign(List<Tok> t, int first, Dictionary<string, string> variables)
        {
            // SELECT @a = x, @b = y FROM ... -> @a = (SELECT x FROM ... LIMIT 1)
            int depth = 0, from = t.Count;
            for (int k = first + 1; k < t.Count; k++)
            {
                if (IsOp(t, k, "(")) depth++;
                else if (IsOp(t, k, ")")) depth--;
                else if (depth == 0 && IsWord(t, k, "from")) { from = k; break; }
            }
            var rest = new List<Tok>(t.GetRange(from, t.Count - from));
            Top(rest);
            var restText = Join(rest, 0, rest.Count).Trim();
            int i = Next(t, first);
            while (i < from)
            {
                if (t[i].Kind != TokenKind.Param || !IsOp(t, Next(t, i), "=")) { i++; continue; }
                var name = t[i].Text;
                int start = Next(t, Next(t, i));
                int end = start;
                depth = 0;
                for (; end < from; end++)
                {
                    if (IsOp(t, end, "(")) depth++;
                    else if (IsOp(t, end, ")")) depth--;
                    else if (depth == 0 && IsOp(t, end, ",")) break;
                }
                var expr = Join(t, start, end).Trim();
                variables[name] = restText.Length > 0 ? "select " + expr + " " + restText + (restText.IndexOf(" limit ", StringComparison.OrdinalIgnoreCase) < 0 ? " limit 1" : "") : expr;
                i = end + 1;
            }
        }

        /// <summary>
        /// UPDATE a SET a.x = e FROM t a [JOIN ...] WHERE w -> UPDATE t AS __u SET x = (SELECT e FROM t a ... WHERE
        /// a.rowid = __u.rowid AND (w) LIMIT 1) WHERE __u.rowid IN (SELECT a.rowid FROM t a ... WHERE w) (also when the target
        /// is t itself, named by its table: UPDATE t SET ... FROM t a ...);
        /// DELETE a FROM t a [JOIN ...] WHERE w -> DELETE FROM t WHERE rowid IN (SELECT a.rowid FROM t a ... WHERE w).
        /// </summary>
        static List<Tok> JoinedWrite(List<Tok> t, int first, string head)
        {
            int target = Next(t, first);
            if (head == "update" && IsWord(t, target, "top")) return t;
            if (target >= t.Count || !IsName(t[target])) return t;
            int afterTarget = NameEnd(t, target);
            int set = -1, from = -1, where = -1, depth = 0;
            for (int k = afterTarget; k < t.Count; k++)
            {
                if (IsOp(t, k, "(")) depth++;
                else if (IsOp(t, k, ")")) depth--;
                else if (depth == 0 && IsWord(t, k, "set") && set < 0) set = k;
                else if (depth == 0 && IsWord(t, k, "from") && from < 0) from = k;
                else if (depth == 0 && IsWord(t, k, "where") && where < 0 && from >= 0) where = k;
            }
            if (head == "update" && (set < 0 || from < set)) return t;
            if (head == "delete" && (from < 0 || from != afterTarget)) return t;
            if (from < 0) return t;
            var alias = Bare(t[NameEndLast(t, target)]);
            int fromEnd = where < 0 ? t.Count : where;
            // The table whose alias (or name) is the target.
            string table = null, innerAlias = alias, byName = null, byNameAlias = null;
            for (int k = Next(t, from); k < fromEnd; k++)
            {
                if (!IsName(t[k]) || t[k].Kind == TokenKind.Word && _keywords.Contains(t[k].Text)) continue;
                int prev = Prev(t, k);
                if (!(prev == from || IsWord(t, prev, "join") || IsOp(t, prev, ","))) continue;
                int last = NameEndLast(t, k);
                var name = Join(t, k, last + 1);
                int a = Next(t, last);
                if (IsWord(t, a, "as")) a = Next(t, a);
                string itsAlias = a < fromEnd && IsName(t[a]) && !(t[a].Kind == TokenKind.Word && _keywords.Contains(t[a].Text)) ? Bare(t[a]) : Bare(t[last]);
                if (string.Equals(itsAlias, alias, StringComparison.OrdinalIgnoreCase)) { table = name; innerAlias = itsAlias; break; }
                // UPDATE t SET ... FROM t a ...: the target named by its table stands for that table's alias.
                if (byName == null && string.Equals(Bare(t[last]), alias, StringComparison.OrdinalIgnoreCase)) { byName = name; byNameAlias = itsAlias; }
            }
            if (table == null && byName != null) { table = byName; innerAlias = byNameAlias; }
            if (table == null) return t;
            var fromText = Join(t, from, fromEnd).Trim();
            var whereText = where < 0 ? "1 = 1" : Join(t, where + 1, t.Count).Trim();
            string sql;
            if (head == "delete")
            {
                sql = "delete from " + table + " where rowid in (select " + innerAlias + ".rowid " + fromText + " where " + whereText + ")";
            }
            else
            {
                var assignments = new List<string>();
                int k = Next(t, set);
                while (k < from)
                {
                    int eq = k;
                    while (eq < from && !IsOp(t, eq, "=")) eq++;
                    if (eq >= from) break;
                    int colLast = Prev(t, eq);
                    var column = Join(t, colLast, colLast + 1).Trim();
                    int end = Next(t, eq);
                    int d = 0;
                    for (; end < from; end++)
                    {
                        if (IsOp(t, end, "(")) d++;
                        else if (IsOp(t, end, ")")) d--;
                        else if (d == 0 && IsOp(t, end, ",")) break;
                    }
                    var expr = Join(t, eq + 1, end).Trim();
                    assignments.Add(column + " = (select " + expr + " " + fromText + " where " + innerAlias + ".rowid = __u.rowid and (" + whereText + ") limit 1)");
                    k = Next(t, end);
                    if (k < t.Count && IsOp(t, end, ",")) continue;
                    break;
                }
                if (assignments.Count < 1) return t;
                sql = "update " + table + " as __u set " + string.Join(", ", assignments) + " where __u.rowid in (select " + innerAlias + ".rowid " + fromText + " where " + whereText + ")";
            }
            return Tokenize(sql);
        }

        /// <summary>The last name token of a dotted name that starts at i.</summary>
        static int NameEndLast(List<Tok> t, int i)
        {
            while (IsOp(t, i + 1, ".") && i + 2 < t.Count && IsName(t[i + 2])) i += 2;
            return i;
        }

        static readonly System.Text.RegularExpressions.Regex _dateText = new System.Text.RegularExpressions.Regex(@"^'\d{4}[-/]\d{1,2}[-/]\d{1,2}([ T]\d{1,2}:\d{2}(:\d{2}(\.\d{1,7})?)?)?'$");

        static readonly HashSet<string> _comparisons = new HashSet<string> { "=", "<>", "!=", "<", ">", "<=", ">=", "!<", "!>" };

        /// <summary>
        /// A date text that is compared (x = '2026-12-15', '2026-12-15' &lt; x, x BETWEEN '...' AND '...') compares as a
        /// date, as SQL Server compares it with a datetime column: '...' -> '...' collate tsql_date (TSqlFunctions).
        /// </summary>
        static void DateTexts(List<Tok> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (t[i].Kind != TokenKind.String || !_dateText.IsMatch(t[i].Text)) continue;
                int prev = Prev(t, i), next = Next(t, i);
                bool compared = prev >= 0 && t[prev].Kind == TokenKind.Op && _comparisons.Contains(t[prev].Text) || next < t.Count && t[next].Kind == TokenKind.Op && _comparisons.Contains(t[next].Text)
                    || IsWord(t, prev, "between") || IsWord(t, prev, "and") && BetweenAnd(t, prev);
                if (compared) t.Insert(i + 1, new Tok(TokenKind.Word, " collate tsql_date "));
            }
        }

        /// <summary>Whether the AND at i is the one of x BETWEEN a AND b.</summary>
        static bool BetweenAnd(List<Tok> t, int i)
        {
            int j = Prev(t, i);
            while (j >= 0 && !(t[j].Kind == TokenKind.Word && IsKeyword(t[j].Text)) && !IsOp(t, j, "(") && !IsOp(t, j, ","))
                j = Prev(t, IsOp(t, j, ")") ? Open(t, j) : j);
            return IsWord(t, j, "between");
        }

        /// <summary>
        /// Text columns in CREATE/ALTER TABLE compare without regard to case, as under SQL Server's default (CI)
        /// collation: "name nvarchar(50)" -> "name nvarchar(50) collate nocase" unless a collation is given.
        /// </summary>
        static void NoCase(List<Tok> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (t[i].Kind != TokenKind.Word || !_charTypes.Contains(t[i].Text)) continue;
                int prev = Prev(t, i);
                if (prev < 0 || !IsName(t[prev]) || t[prev].Kind == TokenKind.Word && _keywords.Contains(t[prev].Text)) continue;
                int end = TypeEnd(t, i);
                if (IsWord(t, Next(t, end - 1), "collate")) continue;
                t.Insert(end, new Tok(TokenKind.Word, " collate nocase"));
            }
        }

        /// <summary>
        /// An identity column numbers itself only as SQLite's rowid: "[id] int IDENTITY(1,1) NOT NULL PRIMARY KEY"
        /// -> "[id] integer primary key autoincrement", and a table-level PRIMARY KEY naming that column alone is dropped.
        /// IDENTITY makes a counter whatever numeric or binary type the column names ("[id] varbinary IDENTITY(1,1)");
        /// on a text column (a text key) IDENTITY(1,1) is dropped: nothing numbers it, its callers give its values.
        /// </summary>
        static string Identity(string sql)
        {
            var column = System.Text.RegularExpressions.Regex.Match(sql,
                @"(?<name>\[[^\]]+\]|\b(?!collate\b)\w+)\s+(?!\w*(char|text)\b)\w+(\s*\(\s*\w+\s*(,\s*\d+\s*)?\))?\s+identity\s*(\(\s*\d+\s*,\s*\d+\s*\))?(?<rest>[^,()]*)",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            // IDENTITY on a column of another type (a text key) cannot number rows: the column keeps its type and key.
            if (!column.Success) return System.Text.RegularExpressions.Regex.Replace(sql, @"(?<=\s)identity\s*\(\s*\d+\s*,\s*\d+\s*\)", "",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            var name = column.Groups["name"].Value;
            sql = sql.Substring(0, column.Index) + name + " integer primary key autoincrement" + sql.Substring(column.Index + column.Length);
            var bare = System.Text.RegularExpressions.Regex.Escape(name.Trim('[', ']'));
            return System.Text.RegularExpressions.Regex.Replace(sql, @",\s*(constraint\s+\S+\s+)?primary\s+key\s*(clustered\s*)?\(\s*\[?" + bare + @"\]?\s*(asc\s*)?\)",
                "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }

        /// <summary>Folds an IF condition into a statement.</summary>
        static string Conditioned(List<Tok> t, string head, string condition)
        {
            int first = Next(t, -1);
            if (head == "insert")
            {
                int values = -1, depth = 0;
                for (int k = first; k < t.Count; k++)
                {
                    if (IsOp(t, k, "(")) depth++;
                    else if (IsOp(t, k, ")")) depth--;
                    else if (depth == 0 && (IsWord(t, k, "values") || IsWord(t, k, "select"))) { values = k; break; }
                }
                if (values < 0) return Join(t, 0, t.Count);
                var target = Join(t, first, values).Trim();
                if (IsWord(t, values, "select"))
                    return target + " select * from (" + Join(t, values, t.Count).Trim() + ") where " + condition;
                // VALUES (a), (b) -> SELECT a WHERE cond UNION ALL SELECT b WHERE cond
                var rows = new List<string>();
                int i = Next(t, values);
                while (i < t.Count && IsOp(t, i, "("))
                {
                    int close = Close(t, i);
                    rows.Add("select " + Join(t, i + 1, close).Trim() + " where " + condition);
                    i = Next(t, close);
                    if (IsOp(t, i, ",")) i = Next(t, i);
                }
                return target + " " + string.Join(" union all ", rows);
            }
            if (head == "update" || head == "delete")
            {
                int where = -1, depth = 0;
                for (int k = first; k < t.Count; k++)
                {
                    if (IsOp(t, k, "(")) depth++;
                    else if (IsOp(t, k, ")")) depth--;
                    else if (depth == 0 && IsWord(t, k, "where")) { where = k; break; }
                }
                if (where < 0) return Join(t, 0, t.Count).Trim() + " where " + condition;
                return Join(t, 0, where + 1) + " (" + Join(t, where + 1, t.Count).Trim() + ") and (" + condition + ")";
            }
            if (head == "select")
                return "select * from (" + Join(t, 0, t.Count).Trim() + ") where " + condition;
            return Join(t, 0, t.Count);
        }

        // ---------------------------------------------------------------- TOP and OFFSET/FETCH

        static void Top(List<Tok> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (!IsWord(t, i, "top")) continue;
                int prev = Prev(t, i);
                bool afterDistinct = IsWord(t, prev, "distinct") || IsWord(t, prev, "all");
                int select = afterDistinct ? Prev(t, prev) : prev;
                bool isSelect = IsWord(t, select, "select");
                bool isUpdate = IsWord(t, select, "update") || IsWord(t, select, "delete");
                if (!isSelect && !isUpdate) continue;
                int a = Next(t, i);
                string count;
                int countEnd;
                if (IsOp(t, a, "("))
                {
                    int close = Close(t, a);
                    count = Join(t, a + 1, close).Trim();
                    countEnd = close;
                }
                else if (a < t.Count && (t[a].Kind == TokenKind.Number || t[a].Kind == TokenKind.Param))
                {
                    count = t[a].Text;
                    countEnd = a;
                }
                else continue;
                bool percent = IsWord(t, Next(t, countEnd), "percent");
                if (percent) countEnd = Next(t, countEnd);
                if (IsWord(t, Next(t, countEnd), "with") && IsWord(t, Next(t, Next(t, countEnd)), "ties")) countEnd = Next(t, Next(t, countEnd));
                t.RemoveRange(i, countEnd - i + 1);
                t.Insert(i, new Tok(TokenKind.Space, " "));
                if (percent) continue;
                if (isUpdate)
                {
                    TopUpdate(t, select, count);
                    return;
                }
                // The end of this SELECT: ')' closing its level, ';', UNION/EXCEPT/INTERSECT or a new statement.
                int depth = 0, cases = 0, end = t.Count;
                bool compound = IsWord(t, Prev(t, select), "union") || IsWord(t, Prev(t, select), "all") || IsWord(t, Prev(t, select), "except") || IsWord(t, Prev(t, select), "intersect");
                for (int k = i; k < t.Count; k++)
                {
                    if (IsOp(t, k, "(")) depth++;
                    else if (IsOp(t, k, ")")) { if (depth == 0) { end = k; break; } depth--; }
                    else if (depth == 0 && IsOp(t, k, ";")) { end = k; break; }
                    else if (depth == 0 && t[k].Kind == TokenKind.Word)
                    {
                        var w = t[k].Text.ToLowerInvariant();
                        if (w == "case") cases++;
                        else if (w == "end" && cases > 0) cases--;
                        else if (w == "union" || w == "except" || w == "intersect") { end = k; compound = true; break; }
                        else if (w != "end" && w != "else" && w != "set" && w != "select" && _statementStarts.Contains(w)) { end = k; break; }
                    }
                }
                var limit = new Tok(TokenKind.Word, " limit " + count + " ");
                if (compound)
                {
                    t.Insert(end, new Tok(TokenKind.Word, " limit " + count + ") "));
                    t.Insert(select, new Tok(TokenKind.Word, "select * from ("));
                    i++;
                }
                else t.Insert(end, limit);
            }
        }

        static void TopUpdate(List<Tok> t, int head, string count)
        {
            // UPDATE TOP (n) x SET ... WHERE w -> UPDATE x SET ... WHERE rowid IN (SELECT rowid FROM x WHERE w LIMIT n)
            bool delete = IsWord(t, head, "delete");
            int name = Next(t, head);
            if (delete && IsWord(t, name, "from")) name = Next(t, name);
            int nameEnd = name;
            while (IsOp(t, nameEnd + 1, ".")) nameEnd += 2;
            var table = Join(t, name, nameEnd + 1);
            int where = -1;
            for (int k = nameEnd; k < t.Count; k++) if (IsWord(t, k, "where")) { where = k; break; }
            var condition = where < 0 ? "" : " where " + Join(t, where + 1, t.Count).Trim();
            var sub = "rowid in (select rowid from " + table + condition + " limit " + count + ")";
            if (where < 0) { t.Add(new Tok(TokenKind.Word, " where " + sub)); return; }
            t.RemoveRange(where + 1, t.Count - where - 1);
            t.Add(new Tok(TokenKind.Word, " " + sub));
        }

        /// <summary>
        /// ORDER BY x, where the same SELECT lists a qualified column a.x without an alias and names no other output
        /// x, -> ORDER BY a.x (T-SQL resolves x to that output column; SQLite finds it ambiguous between tables).
        /// </summary>
        static void OrderByNames(List<Tok> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (!IsWord(t, i, "order") || !IsWord(t, Next(t, i), "by")) continue;
                // The SELECT of this ORDER BY: back at the same level, stopping at a compound or an opening '('.
                int select = -1, depth = 0;
                for (int k = Prev(t, i); k >= 0; k--)
                {
                    if (IsOp(t, k, ")")) depth++;
                    else if (IsOp(t, k, "(")) { if (depth == 0) break; depth--; }
                    else if (depth == 0 && (IsWord(t, k, "union") || IsWord(t, k, "except") || IsWord(t, k, "intersect") || IsOp(t, k, ";"))) break;
                    else if (depth == 0 && IsWord(t, k, "select")) { select = k; break; }
                }
                if (select < 0 || IsWord(t, Prev(t, select), "union") || IsWord(t, Prev(t, select), "all") || IsWord(t, Prev(t, select), "except") || IsWord(t, Prev(t, select), "intersect")) continue;
                // Its select list: the items up to FROM, split at the commas of that level.
                var qualified = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                var outputs = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
                int start = Next(t, select);
                if (IsWord(t, start, "distinct") || IsWord(t, start, "all")) start = Next(t, start);
                if (IsWord(t, start, "top")) start = Next(t, IsOp(t, Next(t, start), "(") ? Close(t, Next(t, start)) : Next(t, start));
                depth = 0;
                for (int k = start; k <= i; k++)
                {
                    bool endOfItem = k == i || depth == 0 && (IsOp(t, k, ",") || IsWord(t, k, "from"));
                    if (IsOp(t, k, "(")) depth++;
                    else if (IsOp(t, k, ")")) depth--;
                    if (!endOfItem) continue;
                    int last = Prev(t, k);
                    if (last >= start && IsName(t[last]))
                    {
                        var name = Bare(t[last]);
                        outputs[name] = outputs.TryGetValue(name, out int n) ? n + 1 : 1;
                        int dot = Prev(t, last);
                        if (IsOp(t, dot, ".") && Prev(t, dot) == start && IsName(t[start])) qualified[name] = Join(t, start, last + 1).Trim();
                    }
                    if (IsWord(t, k, "from")) break;
                    start = Next(t, k);
                }
                // The terms of the ORDER BY that are a bare name.
                depth = 0;
                for (int k = Next(t, Next(t, i)); k < t.Count; k++)
                {
                    if (IsOp(t, k, "(")) depth++;
                    else if (IsOp(t, k, ")")) { if (depth == 0) break; depth--; }
                    else if (depth == 0 && IsOp(t, k, ";")) break;
                    if (depth != 0 || !IsName(t[k]) || t[k].Kind == TokenKind.Quoted) continue;
                    var word = Bare(t[k]);
                    if (t[k].Kind == TokenKind.Word && (_keywords.Contains(word) || _statementStarts.Contains(word) || word.Equals("for", StringComparison.OrdinalIgnoreCase)))
                    {
                        if (IsWord(t, k, "asc") || IsWord(t, k, "desc") || IsWord(t, k, "case") || IsWord(t, k, "when") || IsWord(t, k, "then") || IsWord(t, k, "else") || IsWord(t, k, "end")) continue;
                        break;
                    }
                    int before = Prev(t, k);
                    if (!(IsOp(t, before, ",") || IsWord(t, before, "by")) || IsOp(t, Next(t, k), ".") || IsOp(t, Next(t, k), "(")) continue;
                    if (qualified.TryGetValue(word, out string column) && outputs[word] == 1) t[k] = new Tok(TokenKind.Word, column);
                }
            }
        }

        /// <summary>
        /// A select item that is a bare column (x, a.x, [a].[x]) gets "AS [x]": SQL Server names the result column as the
        /// query spells it, SQLite by the column's declared name, and rows read by name (dynamic rows) need the former.
        /// </summary>
        static void ResultNames(List<Tok> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (!IsWord(t, i, "select")) continue;
                int start = Next(t, i);
                if (IsWord(t, start, "distinct") || IsWord(t, start, "all")) start = Next(t, start);
                int depth = 0;
                for (int k = start; k <= t.Count; k++)
                {
                    bool end = k == t.Count || depth == 0 && (IsOp(t, k, ",") || IsOp(t, k, ")") || IsOp(t, k, ";") || IsWord(t, k, "from")
                        || IsWord(t, k, "into") || IsWord(t, k, "where") || IsWord(t, k, "union") || IsWord(t, k, "order") || IsWord(t, k, "group") || IsWord(t, k, "limit"));
                    if (k < t.Count && IsOp(t, k, "(")) depth++;
                    else if (k < t.Count && IsOp(t, k, ")") && depth > 0) { depth--; continue; }
                    if (!end) continue;
                    int last = Prev(t, k);
                    if (last >= start && IsName(t[last]) && !(t[last].Kind == TokenKind.Word && IsKeyword(t[last].Text)))
                    {
                        int dot = Prev(t, last);
                        bool bare = last == start || IsOp(t, dot, ".") && Prev(t, dot) == start && IsName(t[start]);
                        if (bare)
                        {
                            t.InsertRange(last + 1, new[] { new Tok(TokenKind.Space, " "), new Tok(TokenKind.Word, "as"), new Tok(TokenKind.Space, " "), new Tok(TokenKind.Bracket, "[" + Bare(t[last]).Replace("]", "]]") + "]") });
                            k += 4;
                        }
                    }
                    if (k >= t.Count || !IsOp(t, k, ",")) break;
                    start = Next(t, k);
                }
            }
        }

        static void OffsetFetch(List<Tok> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (!IsWord(t, i, "offset")) continue;
                int a = Next(t, i);
                int aEnd = a;
                if (IsOp(t, a, "(")) aEnd = Close(t, a);
                int rows = Next(t, aEnd);
                if (!IsWord(t, rows, "rows") && !IsWord(t, rows, "row")) continue;
                var offset = Join(t, a, aEnd + 1).Trim();
                string fetch = "-1";
                int end = rows;
                int f = Next(t, rows);
                if (IsWord(t, f, "fetch"))
                {
                    int b = Next(t, Next(t, f));
                    int bEnd = b;
                    if (IsOp(t, b, "(")) bEnd = Close(t, b);
                    fetch = Join(t, b, bEnd + 1).Trim();
                    end = Next(t, Next(t, bEnd));
                }
                t.RemoveRange(i, end - i + 1);
                t.Insert(i, new Tok(TokenKind.Word, "limit " + fetch + " offset " + offset));
            }
        }

    }

}
