// Stands in for SQL Server (Microsoft.Data.SqlClient / EF Core SqlServer provider) and hands the work on to SQLite:
// this part rewrites the T-SQL that the code (or a script) sends into SQL that SQLite runs.
using System.Text;
using System.Text.RegularExpressions;

namespace Microsoft.Data.SqlClient;

internal static class TSql
{
    private enum Kind { Space, Comment, Str, Ident, Param, Num, Word, Punct }

    private readonly record struct Token(Kind Kind, string Text)
    {
        public bool Is(string word) => (Kind == Kind.Word || Kind == Kind.Punct) && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase);
        public bool Significant => Kind != Kind.Space && Kind != Kind.Comment;
        public string Name => Kind == Kind.Ident ? Text[1..^1] : Text;
    }

    private static readonly HashSet<string> TableHints = new(StringComparer.OrdinalIgnoreCase)
        { "NOLOCK", "NOWAIT", "READPAST", "READUNCOMMITTED", "READCOMMITTED", "ROWLOCK", "PAGLOCK", "TABLOCK", "TABLOCKX", "UPDLOCK", "HOLDLOCK", "XLOCK", "SERIALIZABLE", "REPEATABLEREAD" };

    private static readonly HashSet<string> SessionSettings = new(StringComparer.OrdinalIgnoreCase)
        { "NOCOUNT", "IDENTITY_INSERT" };

    private static readonly HashSet<string> StringTypes = new(StringComparer.OrdinalIgnoreCase)
        { "nvarchar", "varchar", "nchar", "char", "ntext", "text", "sysname" };

    /// <summary>Rewrites one command text (one or more T-SQL statements) into SQLite SQL.</summary>
    public static string Rewrite(string sql)
    {
        if (string.IsNullOrWhiteSpace(sql)) return sql;
        var output = new List<string>();
        var explain = false;
        foreach (var statement in SplitStatements(Tokenize(sql)))
        {
            var words = statement.Where(t => t.Significant).Take(3).ToArray();
            if (words.Length == 0) continue;
            if (words[0].Is("SET") && words.Length > 1 && words[1].Is("PARSEONLY"))
            {
                // With PARSEONLY on, the statements after it get EXPLAIN, so SQLite compiles them
                // and returns their plan as rows without running them; SQL Server returns no rows
                // for a PARSEONLY batch.
                explain = words.Length > 2 && words[2].Is("ON");
                continue;
            }
            var text = RewriteStatement(statement);
            if (string.IsNullOrWhiteSpace(text)) continue;
            output.Add(explain ? "EXPLAIN " + text.Trim() : text);
        }
        return string.Join(";\n", output);
    }

    // ---------------------------------------------------------------- statements

    private static string RewriteStatement(List<Token> tokens)
    {
        var sig = tokens.Where(t => t.Significant).ToList();
        var first = sig[0];

        // NOCOUNT and IDENTITY_INSERT are dropped: an explicit value for an AUTOINCREMENT column
        // is taken here with or without IDENTITY_INSERT ON, where SQL Server rejects it unless
        // that setting is on.
        if (first.Is("SET") && sig.Count > 1 && SessionSettings.Contains(sig[1].Text)) return "";
        // A command sent outside the script runner never creates such a constraint, whereas SQL
        // Server adds it to the existing table.
        if (first.Is("ALTER") && sig.Count > 5 && sig[1].Is("TABLE") && sig.Any(t => t.Is("FOREIGN")) && sig.Any(t => t.Is("CONSTRAINT")))
            return ""; // SQLite keeps foreign keys only inside CREATE TABLE (the script runner moves them there)

        tokens = GeneralRewrite(tokens);
        sig = tokens.Where(t => t.Significant).ToList();

        if (first.Is("CREATE") && sig.Count > 1 && sig[1].Is("TABLE")) return CreateTable(tokens);
        if (first.Is("CREATE") && sig.Any(t => t.Is("INDEX"))) return CreateIndex(tokens);
        if (first.Is("MERGE")) return Merge(Render(tokens));
        if (first.Is("UPDATE")) return UpdateFrom(Render(Top(tokens)));
        return Render(Top(tokens));
    }

    /// <summary>[dbo]., N'..' (done by the tokenizer), (max), table hints, ISNULL.</summary>
    private static List<Token> GeneralRewrite(List<Token> tokens)
    {
        var result = new List<Token>(tokens.Count);
        for (var i = 0; i < tokens.Count; i++)
        {
            var t = tokens[i];
            // schema prefix: [dbo].[X] / dbo.X
            if ((t.Is("dbo") || (t.Kind == Kind.Ident && t.Name.Equals("dbo", StringComparison.OrdinalIgnoreCase)))
                && i + 1 < tokens.Count && tokens[i + 1].Is("."))
            {
                i++;
                continue;
            }
            // nvarchar(max) -> nvarchar
            if (t.Is("(") && i + 2 < tokens.Count && tokens[i + 1].Is("max") && tokens[i + 2].Is(")")
                && LastSignificant(result) is { Kind: Kind.Word } prev && !prev.Is("MAX"))
            {
                // Only (max) is removed; a length such as nvarchar(50) stays in the text but
                // SQLite does not enforce it, so longer strings are stored where SQL Server fails
                // with a truncation error.
                i += 2;
                continue;
            }
            // table hints: WITH (NOLOCK), With (NoWait)
            if (t.Is("WITH") && NextSignificant(tokens, i, out var open) && tokens[open].Is("(")
                && NextSignificant(tokens, open, out var hint) && TableHints.Contains(tokens[hint].Text))
            {
                // Table hints are removed, so NOLOCK does not read uncommitted rows here; what a
                // reader sees follows SQLite's locking, where SQL Server honours the hint.
                var close = Matching(tokens, open);
                i = close;
                continue;
            }
            // ISNULL(a, b): SQLite reads ISNULL as the postfix operator
            if (t.Is("ISNULL") && NextSignificant(tokens, i, out var p) && tokens[p].Is("("))
                t = t with { Text = "IFNULL" };
            result.Add(t);
        }
        return result;
    }

    /// <summary>SELECT [DISTINCT] TOP n / TOP (n) -> LIMIT n at the end of that SELECT.</summary>
    private static List<Token> Top(List<Token> tokens)
    {
        for (var i = 0; i < tokens.Count; i++)
        {
            if (!tokens[i].Is("SELECT")) continue;
            var j = i;
            if (!NextSignificant(tokens, j, out j)) break;
            if (tokens[j].Is("DISTINCT") || tokens[j].Is("ALL"))
                if (!NextSignificant(tokens, j, out j)) break;
            if (!tokens[j].Is("TOP")) continue;
            var topStart = j;
            if (!NextSignificant(tokens, j, out j)) break;
            string limit;
            int topEnd;
            if (tokens[j].Is("("))
            {
                topEnd = Matching(tokens, j);
                limit = Render(tokens.GetRange(j, topEnd - j + 1));
            }
            else
            {
                topEnd = j;
                limit = tokens[j].Text;
            }
            // the end of this SELECT: a ';' / UNION at its depth, or the ')' closing it
            var depth = 0;
            var end = tokens.Count;
            for (var k = topEnd + 1; k < tokens.Count; k++)
            {
                if (tokens[k].Is("(")) depth++;
                else if (tokens[k].Is(")"))
                {
                    if (depth == 0) { end = k; break; }
                    depth--;
                }
                else if (depth == 0 && (tokens[k].Is(";") || tokens[k].Is("UNION") || tokens[k].Is("EXCEPT") || tokens[k].Is("INTERSECT")))
                {
                    end = k;
                    break;
                }
            }
            tokens.Insert(end, new Token(Kind.Word, " LIMIT " + limit + " "));
            tokens.RemoveRange(topStart, topEnd - topStart + 1);
        }
        return tokens;
    }

    /// <summary>MERGE t AS target USING (SELECT ..) AS source ON .. WHEN MATCHED THEN UPDATE SET .. WHEN NOT MATCHED THEN INSERT (..) VALUES (..)
    /// -> an UPDATE .. FROM source and an INSERT .. WHERE NOT EXISTS.</summary>
    private static readonly Regex MergeRegex = new(
        @"^\s*MERGE\s+(?:INTO\s+)?(?<table>\S+)\s+(?:AS\s+)?(?<target>\w+)\s+USING\s+(?<source>\(.*?\))\s+(?:AS\s+)?(?<alias>\w+)\s+ON\s+(?<on>.*?)\s+" +
        @"WHEN\s+MATCHED\s+THEN\s+UPDATE\s+SET\s+(?<set>.*?)\s+WHEN\s+NOT\s+MATCHED(?:\s+BY\s+TARGET)?\s+THEN\s+INSERT\s*(?<cols>\(.*?\))\s*VALUES\s*(?<vals>\(.*\))\s*$",
        RegexOptions.IgnoreCase | RegexOptions.Singleline);

    private static string Merge(string sql)
    {
        var m = MergeRegex.Match(sql);
        if (!m.Success) return sql;
        string G(string name) => m.Groups[name].Value;
        var cte = $"WITH {G("alias")} AS {G("source")} ";
        // The MERGE becomes two statements sharing the source as a CTE, an UPDATE then an INSERT;
        // SQL Server runs MERGE as one statement and fails when several source rows match one
        // target row, which this UPDATE does not detect. A MERGE of another shape is passed on
        // unchanged, and SQLite has no MERGE.
        return cte + $"UPDATE {G("table")} AS {G("target")} SET {G("set")} FROM {G("alias")} WHERE {G("on")};\n"
             + cte + $"INSERT INTO {G("table")} {G("cols")} SELECT {G("vals").Trim()[1..^1]} FROM {G("alias")} "
             + $"WHERE NOT EXISTS (SELECT 1 FROM {G("table")} AS {G("target")} WHERE {G("on")})";
    }

    /// <summary>UPDATE r SET r.c = .. FROM [T] r WHERE .. -> UPDATE [T] AS r SET c = .. WHERE ..</summary>
    private static readonly Regex UpdateFromRegex = new(
        @"^\s*UPDATE\s+(?<alias>\w+)\s+SET\s+(?<set>.*?)\s+FROM\s+(?<table>[\w\[\]""]+)\s+(?:AS\s+)?\k<alias>\b(?<rest>(?:(?!\bJOIN\b).)*)$",
        RegexOptions.IgnoreCase | RegexOptions.Singleline);

    private static string UpdateFrom(string sql)
    {
        var m = UpdateFromRegex.Match(sql);
        if (!m.Success) return sql;
        var alias = m.Groups["alias"].Value;
        var set = Regex.Replace(m.Groups["set"].Value, @"\b" + Regex.Escape(alias) + @"\.", "", RegexOptions.IgnoreCase);
        return $"UPDATE {m.Groups["table"].Value} AS {alias} SET {set}{m.Groups["rest"].Value}";
    }

    /// <summary>CREATE TABLE: an IDENTITY column that is the primary key becomes INTEGER PRIMARY KEY AUTOINCREMENT (SQLite's row id),
    /// CLUSTERED/NONCLUSTERED go, text columns compare case-insensitively as under SQL Server's default collation.</summary>
    private static string CreateTable(List<Token> tokens)
    {
        var open = tokens.FindIndex(t => t.Is("("));
        if (open < 0) return Render(tokens);
        var close = Matching(tokens, open);
        var items = SplitItems(tokens, open + 1, close);

        var identityColumn = items.FirstOrDefault(item => !IsConstraint(item) && item.Any(t => t.Is("IDENTITY")));
        var identity = identityColumn?.First(t => t.Significant).Name;
        List<Token> identityKey = null;
        foreach (var item in items.Where(item => identity != null && IsConstraint(item) && item.Any(t => t.Is("PRIMARY"))))
        {
            var keyOpen = item.FindIndex(t => t.Is("("));
            var keyColumns = item.Skip(keyOpen).Where(t => t.Kind is Kind.Ident or Kind.Word).ToList();
            if (keyColumns.Count == 1 && keyColumns[0].Name.Equals(identity, StringComparison.OrdinalIgnoreCase)) identityKey = item;
        }

        // an IDENTITY column of a table without a primary key, or keyed on that column inline, becomes its row id all the same
        var keyless = identity != null && !items.Any(item => item != identityColumn && item.Any(t => t.Is("PRIMARY")));

        var definitions = new List<string>();
        foreach (var item in items)
        {
            if (item == identityKey) continue;
            var name = item.First(t => t.Significant);
            if ((identityKey != null || keyless) && !IsConstraint(item) && name.Name.Equals(identity, StringComparison.OrdinalIgnoreCase))
            {
                var constraint = identityKey?.Where(t => t.Significant).ToList();
                var named = constraint != null && constraint[0].Is("CONSTRAINT") ? $"CONSTRAINT {constraint[1].Text} " : "";
                definitions.Add($"{name.Text} INTEGER NOT NULL {named}PRIMARY KEY AUTOINCREMENT");
                continue;
            }
            // An IDENTITY column of a table keyed on other columns reaches Column, which drops
            // IDENTITY, so no values are generated for it, unlike SQL Server.
            definitions.Add(IsConstraint(item)
                ? Render(item.Where(t => !t.Is("CLUSTERED") && !t.Is("NONCLUSTERED"))).Trim()
                : Column(item));
        }
        return Render(tokens.GetRange(0, open)) + "(\n    " + string.Join(",\n    ", definitions) + "\n)";
    }

    private static string Column(List<Token> item)
    {
        var sig = item.Where(t => t.Significant).ToList();
        var isText = sig.Count > 1 && StringTypes.Contains(sig[1].Text);
        var result = new List<Token>();
        for (var i = 0; i < item.Count; i++)
        {
            var t = item[i];
            if (t.Is("IDENTITY"))
            {
                // IDENTITY(seed, increment) is dropped with its arguments: AUTOINCREMENT starts at
                // 1 and steps by 1, while SQL Server starts at the seed and steps by the
                // increment.
                if (NextSignificant(item, i, out var open) && item[open].Is("(")) i = Matching(item, open);
                continue;
            }
            // DEFAULT CAST(1 AS bit): SQLite takes a function call as default only in parentheses
            if (t.Is("DEFAULT") && NextSignificant(item, i, out var call) && item[call].Kind == Kind.Word
                && NextSignificant(item, call, out var args) && item[args].Is("("))
            {
                var end = Matching(item, args);
                result.Add(new Token(Kind.Word, "DEFAULT (" + Render(item.GetRange(call, end - call + 1)) + ")"));
                i = end;
                continue;
            }
            result.Add(t);
        }
        // NOCASE folds only ASCII letters, so 'É' and 'é' differ here while SQL Server's
        // case-insensitive collations match them; the collation is also given only to columns made
        // through this CREATE TABLE.
        return Render(result).Trim() + (isText ? " COLLATE NOCASE" : "");
    }

    private static string CreateIndex(List<Token> tokens) => Render(tokens.Where(t => !t.Is("CLUSTERED") && !t.Is("NONCLUSTERED")));

    private static bool IsConstraint(List<Token> item)
    {
        var first = item.FirstOrDefault(t => t.Significant);
        return first.Is("CONSTRAINT") || first.Is("PRIMARY") || first.Is("FOREIGN") || first.Is("UNIQUE") || first.Is("CHECK") || first.Is("INDEX");
    }

    // ---------------------------------------------------------------- statement splitting

    /// <summary>Splits on ';' and also where T-SQL starts a new statement without one
    /// (a SELECT/INSERT/UPDATE/DELETE after a statement that already has its FROM/WHERE/VALUES/SET).</summary>
    private static List<List<Token>> SplitStatements(List<Token> tokens)
    {
        var statements = new List<List<Token>>();
        var current = new List<Token>();
        var depth = 0;
        var hasClause = false;
        Token prev = default;
        string firstWord = null;
        foreach (var t in tokens)
        {
            if (t.Is("(")) depth++;
            else if (t.Is(")")) depth--;
            if (depth == 0 && t.Is(";"))
            {
                statements.Add(current);
                current = new List<Token>();
                hasClause = false;
                firstWord = null;
                prev = default;
                continue;
            }
            if (depth == 0 && t.Kind == Kind.Word && hasClause
                && (t.Is("SELECT") || t.Is("INSERT") || t.Is("UPDATE") || t.Is("DELETE"))
                && !(prev.Is("UNION") || prev.Is("ALL") || prev.Is("EXCEPT") || prev.Is("INTERSECT") || prev.Is("THEN") || prev.Is("("))
                && firstWord is "SELECT" or "INSERT" or "UPDATE" or "DELETE" or "WITH")
            {
                statements.Add(current);
                current = new List<Token>();
                hasClause = false;
                firstWord = null;
            }
            if (t.Significant)
            {
                firstWord ??= t.Text.ToUpperInvariant();
                if (depth == 0 && (t.Is("FROM") || t.Is("WHERE") || t.Is("VALUES") || t.Is("SET"))) hasClause = true;
                prev = t;
            }
            current.Add(t);
        }
        statements.Add(current);
        return statements.Where(s => s.Any(t => t.Significant)).ToList();
    }

    /// <summary>The @parameters that SQL text uses.</summary>
    public static string[] ParameterNames(string sql) =>
        string.IsNullOrEmpty(sql) ? [] : Tokenize(sql).Where(t => t.Kind == Kind.Param && !t.Text.StartsWith("@@")).Select(t => t.Text).Distinct().ToArray();

    /// <summary>Splits a T-SQL script into its batches at lines holding only GO.</summary>
    public static List<string> SplitBatches(string script) =>
        Regex.Split(script, @"^\s*GO\s*(?:--.*)?$", RegexOptions.Multiline | RegexOptions.IgnoreCase)
            .Where(b => !string.IsNullOrWhiteSpace(b)).ToList();

    /// <summary>Splits T-SQL text on ';' outside strings, names and parentheses.</summary>
    public static List<string> SplitOnSemicolons(string sql) =>
        SplitStatements(Tokenize(sql)).Select(s => Render(s).Trim()).ToList();

    /// <summary>Adds the FOREIGN KEY constraints of "ALTER TABLE t ADD CONSTRAINT .. FOREIGN KEY .." statements to the
    /// CREATE TABLE of t among the statements, as SQLite takes foreign keys only there; returns the statements left.</summary>
    public static List<string> MoveForeignKeysIntoCreateTable(List<string> statements)
    {
        var result = new List<string>(statements);
        var alter = new Regex(@"^\s*ALTER\s+TABLE\s+(?<table>\S+)\s+(?:WITH\s+(?:NO)?CHECK\s+)?ADD\s+(?<fk>CONSTRAINT\s+\S+\s+FOREIGN\s+KEY\b.*?)\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        for (var i = 0; i < result.Count; i++)
        {
            var m = alter.Match(result[i]);
            if (!m.Success) continue;
            var name = Unbracket(m.Groups["table"].Value);
            var create = result.FindIndex(s => Regex.IsMatch(s, @"^\s*CREATE\s+TABLE\s+(?:\[?dbo\]?\.)?[\[""]?" + Regex.Escape(name) + @"[\]""]?\s*\(", RegexOptions.IgnoreCase));
            if (create < 0) continue;
            var end = result[create].LastIndexOf(')');
            result[create] = result[create][..end].TrimEnd() + ",\n    " + m.Groups["fk"].Value + "\n" + result[create][end..];
            result[i] = "";
        }
        return result.Where(s => !string.IsNullOrWhiteSpace(s)).ToList();
    }

    /// <summary>SQL Server names an index within its table, SQLite within the database: a name met again gets its table's name before it.</summary>
    public static List<string> RenameRepeatedIndexes(List<string> statements)
    {
        var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        var index = new Regex(@"^(?<head>\s*CREATE\s+(?:UNIQUE\s+)?(?:(?:NON)?CLUSTERED\s+)?INDEX\s+)(?<name>\[[^\]]+\]|\S+)(?<on>\s+ON\s+)(?<table>\S+)", RegexOptions.IgnoreCase);
        return statements.Select(s =>
        {
            var m = index.Match(s);
            if (!m.Success || names.Add(Unbracket(m.Groups["name"].Value))) return s;
            var name = $"{Unbracket(m.Groups["table"].Value)}_{Unbracket(m.Groups["name"].Value)}";
            names.Add(name);
            return index.Replace(s, "${head}[" + name + "]${on}${table}", 1);
        }).ToList();
    }

    private static string Unbracket(string name)
    {
        var last = name.Split('.').Last();
        return last.Trim('[', ']', '"');
    }

    // ---------------------------------------------------------------- tokens

    private static List<Token> Tokenize(string sql)
    {
        var tokens = new List<Token>();
        var i = 0;
        while (i < sql.Length)
        {
            var c = sql[i];
            var start = i;
            if (char.IsWhiteSpace(c))
            {
                while (i < sql.Length && char.IsWhiteSpace(sql[i])) i++;
                tokens.Add(new Token(Kind.Space, sql[start..i]));
            }
            else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
            {
                while (i < sql.Length && sql[i] != '\n') i++;
                tokens.Add(new Token(Kind.Comment, sql[start..i]));
            }
            else if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
            {
                var end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                i = end < 0 ? sql.Length : end + 2;
                tokens.Add(new Token(Kind.Comment, sql[start..i]));
            }
            else if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < sql.Length && sql[i + 1] == '\''))
            {
                if (c != '\'') { i++; start = i; } // N'..' -> '..'
                i++;
                while (i < sql.Length)
                {
                    if (sql[i] == '\'')
                    {
                        if (i + 1 < sql.Length && sql[i + 1] == '\'') { i += 2; continue; }
                        i++;
                        break;
                    }
                    i++;
                }
                tokens.Add(new Token(Kind.Str, sql[start..i]));
            }
            else if (c == '[' || c == '"' || c == '`')
            {
                var closeChar = c == '[' ? ']' : c;
                i++;
                while (i < sql.Length && sql[i] != closeChar) i++;
                i = Math.Min(i + 1, sql.Length);
                tokens.Add(new Token(Kind.Ident, sql[start..i]));
            }
            else if (c == '@')
            {
                i++;
                while (i < sql.Length && (IsWordChar(sql[i]) || sql[i] == '@')) i++;
                tokens.Add(new Token(Kind.Param, sql[start..i]));
            }
            else if (char.IsDigit(c))
            {
                while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '.')) i++;
                tokens.Add(new Token(Kind.Num, sql[start..i]));
            }
            else if (IsWordChar(c))
            {
                while (i < sql.Length && (IsWordChar(sql[i]) || sql[i] == '$')) i++;
                tokens.Add(new Token(Kind.Word, sql[start..i]));
            }
            else
            {
                i++;
                tokens.Add(new Token(Kind.Punct, sql[start..i]));
            }
        }
        return tokens;
    }

    private static bool IsWordChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '#';

    private static string Render(IEnumerable<Token> tokens)
    {
        var sb = new StringBuilder();
        foreach (var t in tokens) sb.Append(t.Text);
        return sb.ToString();
    }

    private static List<List<Token>> SplitItems(List<Token> tokens, int from, int to)
    {
        var items = new List<List<Token>>();
        var current = new List<Token>();
        var depth = 0;
        for (var i = from; i < to; i++)
        {
            var t = tokens[i];
            if (t.Is("(")) depth++;
            else if (t.Is(")")) depth--;
            if (depth == 0 && t.Is(","))
            {
                items.Add(current);
                current = new List<Token>();
                continue;
            }
            current.Add(t);
        }
        items.Add(current);
        return items.Where(item => item.Any(t => t.Significant)).ToList();
    }

    private static int Matching(List<Token> tokens, int open)
    {
        var depth = 0;
        for (var i = open; i < tokens.Count; i++)
        {
            if (tokens[i].Is("(")) depth++;
            else if (tokens[i].Is(")") && --depth == 0) return i;
        }
        return tokens.Count - 1;
    }

    private static bool NextSignificant(List<Token> tokens, int i, out int next)
    {
        for (next = i + 1; next < tokens.Count; next++)
            if (tokens[next].Significant) return true;
        return false;
    }

    private static Token LastSignificant(List<Token> tokens)
    {
        for (var i = tokens.Count - 1; i >= 0; i--)
            if (tokens[i].Significant) return tokens[i];
        return default;
    }
}
