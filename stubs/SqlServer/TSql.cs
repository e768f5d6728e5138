// Part of the SQL Server stand-in (see Program.cs): rewrites the T-SQL idioms that the module's
// statements and its script use into PostgreSQL. What it does not know is passed on unchanged,
// so PostgreSQL reports it as an error to the client.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    enum Kind { Space, Word, Number, String, Param, Op, Open, Close, Comma, Semi, Quoted }

    class Token
    {
        public Kind Kind;
        public string Text;
        public Token(Kind kind, string text) { Kind = kind; Text = text; }
        public bool Is(string word) => Kind == Kind.Word && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase);
        public override string ToString() => Text;
    }

    class Procedure
    {
        public string Name;
        public List<string> Parameters = new List<string>();
        public List<string> Types = new List<string>();
        public List<string> Statements = new List<string>();
    }

    static class TSql
    {
        static readonly HashSet<string> SelectEnd = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            { "from", "into", "where", "group", "order", "union", "having", "except", "intersect" };

        public static List<Token> Tokenize(string sql)
        {
            var tokens = new List<Token>();
            int i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                int start = i;
                if (char.IsWhiteSpace(c))
                {
                    while (i < sql.Length && char.IsWhiteSpace(sql[i])) i++;
                    tokens.Add(new Token(Kind.Space, sql.Substring(start, i - start)));
                }
                else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    while (i < sql.Length && sql[i] != '\n') i++;
                    tokens.Add(new Token(Kind.Space, " "));
                }
                else if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
                {
                    int end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? sql.Length : end + 2;
                    tokens.Add(new Token(Kind.Space, " "));
                }
                else if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < sql.Length && sql[i + 1] == '\''))
                {
                    // N'..' is a Unicode literal in T-SQL; every PostgreSQL string is Unicode.
                    if (c != '\'') { i++; start = i; }
                    i++;
                    while (i < sql.Length)
                    {
                        if (sql[i] == '\'' && i + 1 < sql.Length && sql[i + 1] == '\'') i += 2;
                        else if (sql[i] == '\'') { i++; break; }
                        else i++;
                    }
                    tokens.Add(new Token(Kind.String, sql.Substring(start, i - start)));
                }
                else if (c == '[')
                {
                    // A bracketed name ends at the first ], so SQL Server's ]] escape, which
                    // stands for one ] inside the name, is not read as part of the name.
                    int end = sql.IndexOf(']', i);
                    i = end < 0 ? sql.Length : end + 1;
                    tokens.Add(new Token(Kind.Word, sql.Substring(start + 1, Math.Max(0, i - start - 2))));
                }
                else if (c == '"')
                {
                    int end = sql.IndexOf('"', i + 1);
                    i = end < 0 ? sql.Length : end + 1;
                    tokens.Add(new Token(Kind.Quoted, sql.Substring(start, i - start)));
                }
                else if (c == '@' || char.IsLetter(c) || c == '_' || c == '#')
                {
                    i++;
                    while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '@' || sql[i] == '#' || sql[i] == '$')) i++;
                    tokens.Add(new Token(c == '@' ? Kind.Param : Kind.Word, sql.Substring(start, i - start)));
                }
                else if (char.IsDigit(c) || (c == '.' && i + 1 < sql.Length && char.IsDigit(sql[i + 1])))
                {
                    while (i < sql.Length && (char.IsDigit(sql[i]) || sql[i] == '.')) i++;
                    if (i < sql.Length && (sql[i] == 'e' || sql[i] == 'E') && i + 1 < sql.Length && (char.IsDigit(sql[i + 1]) || sql[i + 1] == '-' || sql[i + 1] == '+'))
                    {
                        i += 2;
                        while (i < sql.Length && char.IsDigit(sql[i])) i++;
                    }
                    tokens.Add(new Token(Kind.Number, sql.Substring(start, i - start)));
                }
                else if (c == '(') { i++; tokens.Add(new Token(Kind.Open, "(")); }
                else if (c == ')') { i++; tokens.Add(new Token(Kind.Close, ")")); }
                else if (c == ',') { i++; tokens.Add(new Token(Kind.Comma, ",")); }
                else if (c == ';') { i++; tokens.Add(new Token(Kind.Semi, ";")); }
                else
                {
                    i++;
                    if (i < sql.Length && "<>!=".IndexOf(c) >= 0 && "<>=".IndexOf(sql[i]) >= 0) i++;
                    tokens.Add(new Token(Kind.Op, sql.Substring(start, i - start)));
                }
            }
            return tokens;
        }

        static string Join(IEnumerable<Token> tokens) => string.Concat(tokens.Select(t => t.Text));

        /// <summary>Splits a batch into statements at the semicolons outside parentheses.</summary>
        public static List<List<Token>> Statements(List<Token> tokens)
        {
            // Only semicolons end a statement here. SQL Server also accepts statements with no
            // semicolon between them, so two such statements in one batch reach PostgreSQL as one
            // command.
            var result = new List<List<Token>>();
            var current = new List<Token>();
            int depth = 0;
            foreach (Token t in tokens)
            {
                if (t.Kind == Kind.Open) depth++;
                if (t.Kind == Kind.Close) depth--;
                if (t.Kind == Kind.Semi && depth == 0)
                {
                    if (current.Any(x => x.Kind != Kind.Space)) result.Add(current);
                    current = new List<Token>();
                    continue;
                }
                current.Add(t);
            }
            if (current.Any(x => x.Kind != Kind.Space)) result.Add(current);
            return result;
        }

        /// <summary>The index of the next token that is not white space, or Count.</summary>
        static int Next(List<Token> t, int i)
        {
            i++;
            while (i < t.Count && t[i].Kind == Kind.Space) i++;
            return i;
        }

        /// <summary>The index just past the parenthesis that closes the one at open.</summary>
        static int Closing(List<Token> t, int open)
        {
            int depth = 0;
            for (int i = open; i < t.Count; i++)
            {
                if (t[i].Kind == Kind.Open) depth++;
                if (t[i].Kind == Kind.Close && --depth == 0) return i + 1;
            }
            return t.Count;
        }

        /// <summary>Splits the tokens between two indexes at the commas of their own level.</summary>
        static List<(int, int)> Items(List<Token> t, int from, int to)
        {
            var items = new List<(int, int)>();
            int depth = 0, start = from;
            for (int i = from; i < to; i++)
            {
                if (t[i].Kind == Kind.Open) depth++;
                if (t[i].Kind == Kind.Close) depth--;
                if (t[i].Kind == Kind.Comma && depth == 0) { items.Add((start, i)); start = i + 1; }
            }
            items.Add((start, to));
            return items;
        }

        /// <summary>The index where a clause that starts at from ends: a keyword of its own level
        /// from the given set, a closing parenthesis of the enclosing level, or the end.</summary>
        static int ClauseEnd(List<Token> t, int from, HashSet<string> ends)
        {
            int depth = 0;
            for (int i = from; i < t.Count; i++)
            {
                if (t[i].Kind == Kind.Open) depth++;
                if (t[i].Kind == Kind.Close && --depth < 0) return i;
                if (depth == 0 && t[i].Kind == Kind.Word && ends.Contains(t[i].Text)) return i;
            }
            return t.Count;
        }

        static void Replace(List<Token> t, int from, int to, string text)
        {
            t.RemoveRange(from, to - from);
            t.InsertRange(from, Tokenize(text));
        }

        /// <summary>The columns of the database's tables and their PostgreSQL types, by table.</summary>
        public static Dictionary<string, Dictionary<string, string>> Columns = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>What SQL Server makes of an empty string in a column of this type.</summary>
        static string Blank(string type)
        {
            switch (type)
            {
                case "timestamp without time zone": return "'1900-01-01'";
                case "boolean": return "false";
                // A numeric column gets 0 here for both decimal and money columns, since money is
                // mapped to numeric(19,4). SQL Server converts an empty string to 0 for money but
                // raises a conversion error for decimal and numeric.
                case "double precision": case "integer": case "smallint": case "bigint": case "numeric": case "real": return "0";
                default: return null;
            }
        }

        /// <summary>An empty string, or a parameter whose value is one, written into a column that
        /// is not text becomes that type's empty value, as SQL Server converts it.</summary>
        static void FillBlank(List<Token> t, int at, Dictionary<string, string> columns, string column, ISet<string> emptyParams)
        {
            string type;
            if (columns == null || !columns.TryGetValue(column, out type) || Blank(type) == null) return;
            bool blank = t[at].Kind == Kind.String && t[at].Text == "''"
                || t[at].Kind == Kind.Param && emptyParams != null && emptyParams.Contains(t[at].Text.Substring(1));
            if (blank) t[at] = new Token(Kind.Word, Blank(type));
        }

        static void FillBlanks(List<Token> t, ISet<string> emptyParams)
        {
            Dictionary<string, string> columns;
            for (int i = 0; i < t.Count; i++)
            {
                if (t[i].Is("insert"))
                {
                    int name = Next(t, i);
                    if (name < t.Count && t[name].Is("into")) name = Next(t, name);
                    int open = Next(t, name);
                    if (open >= t.Count || t[open].Kind != Kind.Open || !Columns.TryGetValue(t[name].Text, out columns)) continue;
                    int close = Closing(t, open);
                    int values = Next(t, close - 1);
                    if (values >= t.Count || !t[values].Is("values")) continue;
                    int vopen = Next(t, values);
                    var cols = Items(t, open + 1, close - 1);
                    var vals = Items(t, vopen + 1, Closing(t, vopen) - 1);
                    for (int j = 0; j < cols.Count && j < vals.Count; j++)
                    {
                        int c = Next(t, cols[j].Item1 - 1), v = Next(t, vals[j].Item1 - 1);
                        if (Next(t, v) >= vals[j].Item2) FillBlank(t, v, columns, t[c].Text, emptyParams);
                    }
                }
                else if (t[i].Is("update"))
                {
                    int name = Next(t, i);
                    int set = Next(t, name);
                    if (set >= t.Count || !t[set].Is("set") || !Columns.TryGetValue(t[name].Text, out columns)) continue;
                    int end = ClauseEnd(t, set + 1, new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "from", "where" });
                    foreach (var item in Items(t, set + 1, end))
                    {
                        int c = Next(t, item.Item1 - 1);
                        int eq = Next(t, c);
                        if (eq < item.Item2 && t[eq].Text == ".") { c = Next(t, eq); eq = Next(t, c); }
                        int v = Next(t, eq);
                        if (eq < item.Item2 && t[eq].Text == "=" && v < item.Item2 && Next(t, v) >= item.Item2) FillBlank(t, v, columns, t[c].Text, emptyParams);
                    }
                }
            }
        }

        /// <summary>Rewrites one T-SQL statement into PostgreSQL; emptyParams names the parameters
        /// whose value is an empty string.</summary>
        public static string Rewrite(List<Token> source, ISet<string> emptyParams = null)
        {
            var t = new List<Token>(source);
            // dbo.name is name.
            for (int i = 0; i + 1 < t.Count; i++)
                if (t[i].Is("dbo") && t[i + 1].Text == ".") t.RemoveRange(i, 2);
            FillBlanks(t, emptyParams);
            for (int i = 0; i < t.Count; i++)
            {
                if (t[i].Kind != Kind.Word) continue;
                int n = Next(t, i);
                string next = n < t.Count ? t[n].Text : "";
                // insert t(..) and delete t where .. without INTO and FROM.
                if (t[i].Is("insert") && !next.Equals("into", StringComparison.OrdinalIgnoreCase)) t.Insert(n, new Token(Kind.Word, "into "));
                else if (t[i].Is("delete") && !next.Equals("from", StringComparison.OrdinalIgnoreCase)) t.Insert(n, new Token(Kind.Word, "from "));
                else if (t[i].Is("isnull") && next == "(") t[i] = new Token(Kind.Word, "coalesce");
                else if (t[i].Is("len") && next == "(") t[i] = new Token(Kind.Word, "length");
                // datediff(day, a, b): the date part is a name in T-SQL, a string here.
                else if ((t[i].Is("datediff") || t[i].Is("dateadd")) && next == "(")
                {
                    int part = Next(t, n);
                    if (part < t.Count && t[part].Kind == Kind.Word) t[part] = new Token(Kind.String, "'" + t[part].Text + "'");
                }
            }
            // convert(type, expr[, style]), innermost first.
            for (int i = t.Count - 1; i >= 0; i--)
            {
                if (!t[i].Is("convert")) continue;
                int open = Next(t, i);
                if (open >= t.Count || t[open].Kind != Kind.Open) continue;
                int close = Closing(t, open);
                var args = Items(t, open + 1, close - 1);
                if (args.Count < 2) continue;
                string type = Join(t.GetRange(args[0].Item1, args[0].Item2 - args[0].Item1)).Trim().ToLowerInvariant();
                string expr = Join(t.GetRange(args[1].Item1, args[1].Item2 - args[1].Item1));
                string style = args.Count > 2 ? Join(t.GetRange(args[2].Item1, args[2].Item2 - args[2].Item1)) : null;
                Replace(t, i, close, Convert(type, expr, style));
            }
            // select [distinct] top n ... : LIMIT n at the end of that select.
            for (int i = 0; i < t.Count; i++)
            {
                if (!t[i].Is("select")) continue;
                int k = Next(t, i);
                if (k < t.Count && t[k].Is("distinct")) k = Next(t, k);
                if (k >= t.Count || !t[k].Is("top")) continue;
                int n = Next(t, k);
                int after = n + 1;
                string count = t[n].Text;
                if (t[n].Kind == Kind.Open) { after = Closing(t, n); count = Join(t.GetRange(n + 1, after - n - 2)); }
                t.RemoveRange(k, after - k);
                int end = ClauseEnd(t, k, new HashSet<string>());
                // The LIMIT goes at the end of the statement or of the enclosing parentheses.
                // After a UNION it therefore limits the whole result, while SQL Server's TOP
                // limits only its own SELECT. PERCENT and WITH TIES are not read, and TOP in
                // UPDATE or DELETE is left unchanged.
                t.Insert(end, new Token(Kind.Word, " LIMIT " + count + " "));
            }
            // alias=expr in a select list is expr AS alias.
            for (int i = 0; i < t.Count; i++)
            {
                if (!t[i].Is("select")) continue;
                int end = ClauseEnd(t, i + 1, SelectEnd);
                var items = Items(t, i + 1, end);
                for (int j = items.Count - 1; j >= 0; j--)
                {
                    int a = Next(t, items[j].Item1 - 1);
                    if (a >= items[j].Item2 || (t[a].Kind != Kind.Word && t[a].Kind != Kind.Quoted)) continue;
                    int eq = Next(t, a);
                    if (eq >= items[j].Item2 || t[eq].Text != "=") continue;
                    string alias = t[a].Kind == Kind.Quoted ? t[a].Text : "\"" + t[a].Text + "\"";
                    t.Insert(items[j].Item2, new Token(Kind.Word, " AS " + alias + " "));
                    t.RemoveRange(a, eq + 1 - a);
                }
            }
            // update t set t.col=.. from ..: PostgreSQL names the columns alone.
            for (int i = 0; i < t.Count; i++)
            {
                if (!t[i].Is("update")) continue;
                int set = i;
                while (set < t.Count && !t[set].Is("set")) set++;
                int end = ClauseEnd(t, set + 1, new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "from", "where" });
                var items = Items(t, set + 1, end);
                for (int j = items.Count - 1; j >= 0; j--)
                {
                    int a = Next(t, items[j].Item1 - 1);
                    int dot = Next(t, a);
                    if (dot < items[j].Item2 && t[dot].Text == "." && t[a].Kind == Kind.Word) t.RemoveRange(a, dot + 1 - a);
                }
            }
            return Join(t);
        }

        static string Convert(string type, string expr, string style)
        {
            string name = type.Split('(')[0].Trim();
            string size = type.Contains('(') ? type.Substring(type.IndexOf('(') + 1).TrimEnd(')').Trim() : null;
            switch (name)
            {
                case "varchar": case "nvarchar": case "char": case "nchar":
                    string text = "tsql_varchar(" + expr + (style != null ? ", " + style : "") + ")";
                    return size == null || size == "max" ? text : "left(" + text + ", " + size + ")";
                default:
                    // For non-character types the style argument is dropped. SQL Server's CONVERT
                    // uses the style to read dates, so convert(datetime, '31/12/2000', 103) is
                    // parsed here by PostgreSQL's own date rules.
                    return "CAST(" + expr + " AS " + PgType(type) + ")";
            }
        }

        /// <summary>The PostgreSQL type for a T-SQL type, as written in a declaration.</summary>
        public static string PgType(string type)
        {
            string t = type.Trim().ToLowerInvariant();
            string name = t.Split('(')[0].Trim();
            bool max = t.Contains("(max)");
            switch (name)
            {
                case "uniqueidentifier": return "uuid";
                case "datetime": case "smalldatetime": case "datetime2": return "timestamp(3)";
                case "nvarchar": case "varchar": return max ? "text" : t.Replace("nvarchar", "varchar");
                case "nchar": case "char": return t.Replace("nchar", "char");
                case "ntext": case "text": return "text";
                case "float": return "double precision";
                case "bit": return "boolean";
                case "tinyint": return "smallint";
                case "money": return "numeric(19,4)";
                case "image": case "varbinary": case "binary": return "bytea";
                default: return t;
            }
        }

        static readonly HashSet<string> TypeNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            { "uniqueidentifier", "datetime", "smalldatetime", "datetime2", "nvarchar", "varchar", "nchar", "char", "ntext", "text",
              "float", "bit", "tinyint", "money", "image", "varbinary", "binary" };

        /// <summary>Rewrites the column types of a CREATE TABLE statement.</summary>
        public static string RewriteTable(List<Token> source)
        {
            var t = new List<Token>(source);
            for (int i = t.Count - 1; i >= 0; i--)
            {
                if (t[i].Kind != Kind.Word || !TypeNames.Contains(t[i].Text)) continue;
                int end = i + 1;
                int open = Next(t, i);
                if (open < t.Count && t[open].Kind == Kind.Open) end = Closing(t, open);
                Replace(t, i, end, PgType(Join(t.GetRange(i, end - i))));
            }
            return Rewrite(t);
        }

        /// <summary>Reads "create proc[edure] name @p type [= default], ... as [begin] body [end]".</summary>
        public static Procedure ParseProcedure(List<Token> t)
        {
            var p = new Procedure();
            int i = Next(t, Next(t, -1));
            i = Next(t, i);
            p.Name = t[i].Text;
            if (p.Name.Equals("dbo", StringComparison.OrdinalIgnoreCase)) { i = Next(t, Next(t, i)); p.Name = t[i].Text; }
            int asAt = i + 1;
            while (asAt < t.Count && !t[asAt].Is("as")) asAt++;
            foreach (var item in Items(t, i + 1, asAt))
            {
                int a = Next(t, item.Item1 - 1);
                if (a >= item.Item2 || t[a].Kind != Kind.Param) continue;
                p.Parameters.Add(t[a].Text.Substring(1));
                int eq = a + 1;
                while (eq < item.Item2 && t[eq].Text != "=") eq++;
                p.Types.Add(Join(t.GetRange(a + 1, eq - a - 1)).Trim());
            }
            var body = t.GetRange(asAt + 1, t.Count - asAt - 1);
            int b = Next(body, -1);
            if (b < body.Count && body[b].Is("begin"))
            {
                int e = body.Count - 1;
                while (e > b && body[e].Kind == Kind.Space) e--;
                if (body[e].Is("end")) body = body.GetRange(b + 1, e - b - 1);
            }
            foreach (var statement in Statements(body)) p.Statements.Add(Rewrite(statement));
            return p;
        }
    }
}
