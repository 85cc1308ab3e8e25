// Stand-in for a ClickHouse server: rewrites the ClickHouse dialect that src/ uses into DuckDB SQL.
using System.Text;
using System.Text.RegularExpressions;

namespace ClickHouse.Stub;

internal sealed class Table
{
    public string Name;
    public List<(string Name, ChType Type)> Columns = [];
    public List<string> Key = [];
    public string Sign, Version;

    public ChType Find(string col, Type net) =>
        Columns.Where(c => c.Name.Equals(col, StringComparison.OrdinalIgnoreCase) && c.Type.Net() == net).Select(c => c.Type).FirstOrDefault();
}

internal sealed class Translated
{
    public string Sql, Format, FillColumn, FillStep;
    public Dictionary<string, ChType> Types = new(StringComparer.OrdinalIgnoreCase);
    public List<Table> Tables = [];
}

internal static class Sql
{
    const RegexOptions I = RegexOptions.IgnoreCase | RegexOptions.Singleline;
    const char M0 = '\u0001', M1 = '\u0002';

    public static string Quote(string s) => "'" + s.Replace("'", "''") + "'";

    public static string Ident(string s) => '"' + s.Trim().Trim('`', '"') + '"';

    public static List<string> SplitTop(string s, char sep)
    {
        var parts = new List<string>();
        int depth = 0, start = 0;
        for (int i = 0; i < s.Length; i++)
        {
            char c = s[i];
            if (c is '\'' or '"' or '`') i = SkipQuoted(s, i);
            else if (c is '(' or '[') depth++;
            else if (c is ')' or ']') depth--;
            else if (c == sep && depth == 0) { parts.Add(s[start..i]); start = i + 1; }
        }
        parts.Add(s[start..]);
        return parts;
    }

    static int SkipQuoted(string s, int i)
    {
        char q = s[i];
        for (i++; i < s.Length; i++)
        {
            if (s[i] == '\\') i++;
            else if (s[i] == q)
            {
                if (i + 1 < s.Length && s[i + 1] == q) i++;
                else return i;
            }
        }
        return s.Length - 1;
    }

    public static string Unescape(string s)
    {
        var sb = new StringBuilder();
        for (int i = 0; i < s.Length; i++)
        {
            if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
            char c = s[++i];
            sb.Append(c switch { 'n' => '\n', 't' => '\t', 'r' => '\r', '0' => '\0', 'b' => '\b', 'f' => '\f', _ => c });
        }
        return sb.ToString();
    }

    public static string StripComments(string s)
    {
        var sb = new StringBuilder();
        for (int i = 0; i < s.Length; i++)
        {
            if (s[i] is '\'' or '"' or '`') { int e = SkipQuoted(s, i); sb.Append(s, i, e - i + 1); i = e; }
            else if (s[i] == '-' && i + 1 < s.Length && s[i + 1] == '-') { while (i < s.Length && s[i] != '\n') i++; sb.Append('\n'); }
            else if (s[i] == '/' && i + 1 < s.Length && s[i + 1] == '*') { int e = s.IndexOf("*/", i + 2, StringComparison.Ordinal); i = e < 0 ? s.Length : e + 1; sb.Append(' '); }
            else sb.Append(s[i]);
        }
        return sb.ToString();
    }

    public static List<string> Statements(string s) =>
        SplitTop(StripComments(s), ';').Where(x => x.Trim() != "").ToList();

    static string Mask(string s, List<string> lits)
    {
        var sb = new StringBuilder();
        for (int i = 0; i < s.Length; i++)
        {
            char c = s[i];
            if (c is '\'' or '`' or '"')
            {
                int e = SkipQuoted(s, i);
                string body = s[(i + 1)..e];
                if (c == '\'') { lits.Add(Unescape(body.Replace("''", "\\'"))); sb.Append(M0).Append(lits.Count - 1).Append(M1); }
                else sb.Append('"').Append(c == '"' ? body : body.Replace("\"", "\"\"")).Append('"');
                i = e;
            }
            else sb.Append(c);
        }
        return sb.ToString();
    }

    static string Unmask(string s, List<string> lits) =>
        Regex.Replace(s, $"{M0}(\\d+){M1}", m => Quote(lits[int.Parse(m.Groups[1].Value)]));

    static int[] Depths(string s)
    {
        var d = new int[s.Length + 1];
        for (int i = 0, k = 0; i < s.Length; i++)
        {
            if (s[i] is ')' or ']') k--;
            d[i] = k;
            if (s[i] is '(' or '[') k++;
        }
        return d;
    }

    static Match Top(string s, string pattern, int from = 0)
    {
        var d = Depths(s);
        return Regex.Matches(s, pattern, I).FirstOrDefault(m => m.Index >= from && d[m.Index] == d[from]);
    }

    static int Close(string s, int open)
    {
        for (int i = open, k = 0; i < s.Length; i++)
        {
            if (s[i] is '(' or '[') k++;
            else if (s[i] is ')' or ']' && --k == 0) return i;
        }
        throw new FormatException("Unbalanced parentheses");
    }

    public static string Substitute(string s, IReadOnlyDictionary<string, string> prms) =>
        Regex.Replace(s, @"\{\s*(\w+)\s*:\s*([^{}]+?)\s*\}", m =>
        {
            if (!prms.TryGetValue(m.Groups[1].Value, out var raw))
                throw new ArgumentException($"Substitution `{m.Groups[1].Value}` is not set");
            var t = ChType.Parse(m.Groups[2].Value);
            var v = t.Name == "Nullable" && raw == "\\N" ? null : t.ParseText(t.IsList ? raw : Unescape(raw));
            return $"CAST({t.Literal(v).Replace("\\", "\\\\")} AS {t.Duck()})";
        });

    public static Translated Translate(string sql, Func<string, Table> find)
    {
        var tr = new Translated();
        var lits = new List<string>();
        var s = Mask(sql, lits).Trim().TrimEnd(';');
        var fm = Regex.Match(s, @"\s+FORMAT\s+(\w+)\s*$", I);
        if (fm.Success) { tr.Format = fm.Groups[1].Value; s = s[..fm.Index]; }

        var wf = Regex.Match(s, @"\s+WITH\s+FILL(?:\s+STEP\s+(.+?))?\s*(?=\bLIMIT\b|$)", I);
        if (wf.Success)
        {
            // Only an optional STEP is read here. A FILL that also has FROM or TO, which
            // ClickHouse accepts, does not match this pattern and is left in the SQL.
            tr.FillColumn = Regex.Match(s[..wf.Index], @"([\w""]+)(?:\s+(?:ASC|DESC))?\s*$", I).Groups[1].Value.Trim('"');
            tr.FillStep = Unmask(wf.Groups[1].Success ? wf.Groups[1].Value : "1", lits);
            s = s.Remove(wf.Index, wf.Length).Insert(wf.Index, " ");
        }

        s = Regex.Replace(s, @"(?<![\w""])(From|To)(?![\w""])", "\"$1\"");
        s = WithAliases(s);
        s = JsonExtract(s, lits, tr);

        foreach (Match m in Regex.Matches(s, @"(?<![\w.""])""?(\w+)""?\.""?(\w+)""?"))
            if (find(m.Groups[1].Value + "." + m.Groups[2].Value) is { } t && !tr.Tables.Contains(t)) tr.Tables.Add(t);

        s = Regex.Replace(s, @"(?<=\b(?:FROM|JOIN)\s+)((?:""?\w+""?\.)?""?\w+""?)(?:\s+(?:AS\s+)?(?!FINAL\b)(""?\w+""?))?\s+FINAL\b", m =>
        {
            var t = find(m.Groups[1].Value.Replace("\"", ""));
            string alias = m.Groups[2].Success ? " " + m.Groups[2].Value : "";
            if (t?.Sign == null) return m.Groups[1].Value + alias;
            var part = string.Join(", ", t.Key.Select(k => k.Contains('(') ? k : Ident(k)).Append(Ident(t.Version)));
            var sign = Ident(t.Sign);
            return $"(SELECT * FROM {t.Name} QUALIFY {sign} = 1 AND row_number() OVER (PARTITION BY {part}, {sign}) > " +
                   $"sum(CASE WHEN {sign} = -1 THEN 1 ELSE 0 END) OVER (PARTITION BY {part})) AS " +
                   (alias == "" ? Ident(t.Name.Split('.').Last()) : alias.Trim());
        }, I);

        s = Regex.Replace(s, @"\bLIMIT\s+(\d+)\s*,\s*(\d+)", "LIMIT $2 OFFSET $1", I);
        s = Regex.Replace(s, @"(?<![\w.""])any\s*\(", "any_value(");
        s = Regex.Replace(s, @"(?<![\w.""])now\s*\(\s*\)", "CAST(now() AS TIMESTAMP)", I);
        s = Regex.Replace(s, @"(?<![\w.""])count\s*\(\s*\*?\s*\)", "CAST(count(*) AS UBIGINT)", I);
        s = ArrayJoinGroups(s);
        tr.Sql = Unmask(s, lits);
        return tr;
    }

    static string WithAliases(string s)
    {
        var wm = Regex.Match(s, @"^\s*WITH\b", I);
        if (!wm.Success) return s;
        var d = Depths(s);
        var items = new List<string>();
        string body = null;
        for (int i = wm.Length, start = i; i < s.Length; i++)
        {
            if (d[i] != 0) continue;
            if (s[i] == ',') { items.Add(s[start..i]); start = i + 1; }
            else if (string.Compare(s, i, "SELECT", 0, 6, StringComparison.OrdinalIgnoreCase) == 0 && !IsWord(s, i - 1) && !IsWord(s, i + 6))
            {
                items.Add(s[start..i]);
                body = s[i..];
                break;
            }
        }
        if (body == null) return s;
        var aliases = new List<(string Name, string Expr)>();
        string Subst(string x)
        {
            foreach (var (n, e) in aliases)
            {
                var inner = e.StartsWith('[') && e.EndsWith(']') ? e[1..^1] : e;
                x = Regex.Replace(x, $@"\bIN\s*\(\s*{n}\s*\)", "IN (" + (inner.Trim() == "" ? "NULL" : inner) + ")", I);
                x = Regex.Replace(x, $@"(?<![\w.""]){n}(?![\w""])", "(" + e + ")");
            }
            return x;
        }
        var ctes = new List<string>();
        foreach (var it in items.Select(x => x.Trim()))
        {
            if (Regex.IsMatch(it, @"^""?\w+""?\s+AS\s*\(", I)) { ctes.Add(Subst(it)); continue; }
            var am = Regex.Match(it, @"^(.*)\s+AS\s+""?(\w+)""?$", I);
            if (!am.Success) throw new FormatException("Cannot parse WITH element: " + it);
            aliases.Add((Regex.Escape(am.Groups[2].Value), Subst(am.Groups[1].Value.Trim())));
        }
        return (ctes.Count > 0 ? "WITH " + string.Join(", ", ctes) + " " : "") + Subst(body);
    }

    static bool IsWord(string s, int i) => i >= 0 && i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_');

    static string JsonExtract(string s, List<string> lits, Translated tr)
    {
        for (var m = Regex.Match(s, @"\bJSONExtract\s*\(", I); m.Success; m = Regex.Match(s, @"\bJSONExtract\s*\(", I))
        {
            int open = m.Index + m.Length - 1, close = Close(s, open);
            var args = SplitTop(s[(open + 1)..close], ',');
            // Only the first and last arguments are used: the whole first argument is cast to the
            // type. Key or index arguments between them are ignored, whereas ClickHouse's
            // JSONExtract walks down those keys before converting.
            var t = ChType.Parse(lits[int.Parse(args[^1].Trim().Trim(M0, M1))]);
            var cast = $"CAST(NULLIF({args[0].Trim()}, '') AS {t.Duck()})";
            s = s[..m.Index] + cast + s[(close + 1)..];
            var am = Regex.Match(s[(m.Index + cast.Length)..], @"^\s+AS\s+""?(\w+)""?", I);
            if (am.Success) tr.Types[am.Groups[1].Value] = t;
        }
        return s;
    }

    static string ArrayJoinGroups(string s)
    {
        for (int from = 0; ;)
        {
            var m = Regex.Match(s[from..], @"\barrayJoin\s*\(", I);
            if (!m.Success) return s;
            int at = from + m.Index, start = 0, end = s.Length;
            var d = Depths(s);
            for (int i = at; i >= 0; i--) if (s[i] == '(' && d[i] < d[at]) { start = i + 1; break; }
            for (int i = at; i < s.Length; i++) if (s[i] == ')' && d[i] < d[at]) { end = i; break; }
            var block = s[start..end];
            var g = Top(block, @"\bGROUP\s+BY\b");
            from = at + m.Length;
            if (g == null) continue;
            s = s[..start] + "SELECT * FROM (" + block[..g.Index] + ") " + block[g.Index..] + s[end..];
            from += "SELECT * FROM (".Length;
        }
    }

    public static string Expr(string s)
    {
        var lits = new List<string>();
        s = Mask(s, lits);
        s = Regex.Replace(s, @"(?<![\w.""])now\s*\(\s*\)", "CAST(now() AS TIMESTAMP)", I);
        return Unmask(s, lits);
    }
}
