// Stand-in for a ClickHouse server: answers ClickHouse.Client's HTTP requests on 127.0.0.1 from an in-memory DuckDB.
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using DuckDB.NET.Data;

namespace ClickHouse.Stub;

public sealed class ClickHouseStubServer : IDisposable
{
    const RegexOptions I = RegexOptions.IgnoreCase | RegexOptions.Singleline;
    const string ServerVersion = "24.8.1.1";
    static readonly string[] Macros =
    [
        "SET TimeZone = 'UTC'",
        "CREATE MACRO hasAny(a, b) AS list_has_any(a, b)",
        "CREATE MACRO arrayJoin(a) AS unnest(a)",
        "CREATE MACRO arrayPushFront(a, x) AS list_prepend(x, a)",
        "CREATE MACRO groupArray(x) AS list(x)",
        "CREATE MACRO groupUniqArray(x) AS list_sort(list_distinct(list(x)))",
        "CREATE MACRO toDateTime64(s, p) AS CAST(s AS TIMESTAMP), (s, p, tz) AS CAST(s AS TIMESTAMP)",
        "CREATE MACRO toDateTime(s) AS CAST(s AS TIMESTAMP), (s, tz) AS CAST(s AS TIMESTAMP)",
        "CREATE MACRO toDate(s) AS CAST(s AS DATE), (s, tz) AS CAST(s AS DATE)",
        "CREATE MACRO toStartOfInterval(t, i) AS time_bucket(i, CAST(t AS TIMESTAMP), TIMESTAMP '1970-01-01')",
        "CREATE MACRO toIntervalMinute(n) AS to_minutes(CAST(n AS BIGINT))",
    ];

    readonly DuckDBConnection _db = new("DataSource=:memory:");
    readonly object _lock = new();
    readonly ConcurrentDictionary<string, Table> _tables = new(StringComparer.OrdinalIgnoreCase);
    readonly HttpListener _http;

    public int Port { get; }
    public string ConnectionString => $"Host=127.0.0.1;Port={Port}";

    public ClickHouseStubServer(int port = 8123, string schemaFile = null)
    {
        _db.Open();
        foreach (var m in Macros) NonQuery(m);
        if (schemaFile != null) ExecuteScript(File.ReadAllText(schemaFile));
        for (int attempt = 0; ; attempt++)
        {
            Port = port != 0 ? port : FreePort();
            _http = new HttpListener();
            _http.Prefixes.Add($"http://127.0.0.1:{Port}/");
            try { _http.Start(); break; }
            catch (HttpListenerException) when (port == 0 && attempt < 10) { }
        }
        _ = Task.Run(AcceptLoop);
    }

    static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int p = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return p;
    }

    public void Dispose()
    {
        try { _http.Close(); } catch (ObjectDisposedException) { }
        lock (_lock) _db.Dispose();
    }

    public void ExecuteScript(string sql)
    {
        var format = "TabSeparated";
        foreach (var st in Sql.Statements(sql)) Run(st, new Dictionary<string, string>(), ref format);
    }

    async Task AcceptLoop()
    {
        while (_http.IsListening)
        {
            HttpListenerContext c;
            try { c = await _http.GetContextAsync(); }
            catch (Exception e) when (e is HttpListenerException or ObjectDisposedException) { return; }
            _ = Task.Run(() => Handle(c));
        }
    }

    /// <summary>
    /// Apart from default_format and the param_ values, the request's URL settings are not applied
    /// and its credentials are not checked, whereas a ClickHouse server authenticates each request
    /// and honours those settings.
    /// </summary>
    void Handle(HttpListenerContext c)
    {
        var res = c.Response;
        try
        {
            var url = ParseUrl(c.Request.RawUrl);
            using var ms = new MemoryStream();
            var input = c.Request.InputStream;
            using (var s = (c.Request.Headers["Content-Encoding"] ?? "").Contains("gzip") ? new GZipStream(input, CompressionMode.Decompress) : input)
                s.CopyTo(ms);
            var format = url.GetValueOrDefault("default_format") ?? "TabSeparated";
            var prms = url.Where(kv => kv.Key.StartsWith("param_")).ToDictionary(kv => kv.Key[6..], kv => kv.Value);
            var body = Process(ms.ToArray(), prms, ref format);
            res.StatusCode = 200;
            res.ContentType = format.StartsWith("RowBinary") ? "application/octet-stream" : "text/tab-separated-values; charset=UTF-8";
            res.AddHeader("X-ClickHouse-Format", format);
            // The reported time zone is always UTC, matching the SET in the macros, whereas a
            // ClickHouse server reports its configured time zone.
            res.AddHeader("X-ClickHouse-Timezone", "UTC");
            res.AddHeader("X-ClickHouse-Server-Display-Name", "clickhouse-stub");
            res.ContentLength64 = body.Length;
            res.OutputStream.Write(body);
        }
        catch (Exception e)
        {
            // Every failure is sent as HTTP 500 with exception code 62, while a ClickHouse server
            // sends a code matching the kind of error. DuckDB messages pass through unchanged.
            var msg = Encoding.UTF8.GetBytes($"Code: 62. DB::Exception: {(e is DuckDBException ? "" : e.GetType().Name + ": ")}{e.Message} (version {ServerVersion})\n");
            try
            {
                res.StatusCode = 500;
                res.ContentType = "text/plain; charset=UTF-8";
                res.AddHeader("X-ClickHouse-Exception-Code", "62");
                res.ContentLength64 = msg.Length;
                res.OutputStream.Write(msg);
            }
            catch (Exception) { }
        }
        finally
        {
            try { res.Close(); } catch (Exception) { }
        }
    }

    static Dictionary<string, string> ParseUrl(string raw)
    {
        var d = new Dictionary<string, string>();
        int q = raw.IndexOf('?');
        if (q < 0) return d;
        foreach (var kv in raw[(q + 1)..].Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int e = kv.IndexOf('=');
            string Dec(string x) => Uri.UnescapeDataString(x.Replace('+', ' '));
            d[Dec(e < 0 ? kv : kv[..e])] = e < 0 ? "" : Dec(kv[(e + 1)..]);
        }
        return d;
    }

    byte[] Process(byte[] body, Dictionary<string, string> prms, ref string format)
    {
        int off = body.Length >= 3 && body[0] == 0xEF && body[1] == 0xBB && body[2] == 0xBF ? 3 : 0;
        var head = Encoding.UTF8.GetString(body, off, Math.Min(body.Length - off, 64 * 1024));
        // Only an INSERT with FORMAT RowBinary is read as binary rows; an insert in any other
        // input format falls through to the SQL path, although ClickHouse accepts many input
        // formats.
        var im = Regex.Match(head, @"^\s*INSERT\b[^\n]*?\bFORMAT\s+RowBinary[ \t\r]*\n", I);
        if (im.Success)
        {
            int nl = Array.IndexOf(body, (byte)'\n', off);
            return Insert(im.Value, body[(nl + 1)..]);
        }
        var sql = Encoding.UTF8.GetString(body, off, body.Length - off);
        byte[] result = [];
        foreach (var st in Sql.Statements(sql)) result = Run(st, prms, ref format);
        return result;
    }

    byte[] Run(string st, IReadOnlyDictionary<string, string> prms, ref string format)
    {
        st = Sql.Substitute(st, prms).Trim();
        Match m;
        // Only this exact query text gets the fixed version and UTC; ClickHouse would evaluate
        // version() and timezone() in any query and format.
        if (Regex.IsMatch(st, @"^SELECT\s+version\(\)\s*,\s*timezone\(\)\s+FORMAT\s+TSV$", I))
        {
            format = "TSV";
            return Encoding.UTF8.GetBytes($"{ServerVersion}\tUTC\n");
        }
        if ((m = Regex.Match(st, @"^CREATE\s+DATABASE\s+(IF\s+NOT\s+EXISTS\s+)?[`""]?(\w+)[`""]?", I)).Success)
            return NonQuery($"CREATE SCHEMA {m.Groups[1].Value}{Sql.Ident(m.Groups[2].Value)}");
        if ((m = Regex.Match(st, @"^CREATE\s+TABLE\s+(IF\s+NOT\s+EXISTS\s+)?([\w.`""]+)\s*\(", I)).Success)
            return CreateTable(st, m);
        var t = Sql.Translate(st, Find);
        if (t.Format != null) format = t.Format;
        return Regex.IsMatch(t.Sql, @"^[\s(]*(SELECT|WITH)\b", I) ? Query(t, format) : NonQuery(t.Sql);
    }

    Table Find(string name) => _tables.GetValueOrDefault(name.Replace("`", "").Replace("\"", ""));

    byte[] NonQuery(string sql)
    {
        lock (_lock)
        {
            using var cmd = _db.CreateCommand();
            cmd.CommandText = sql;
            cmd.ExecuteNonQuery();
        }
        return [];
    }

    byte[] CreateTable(string st, Match m)
    {
        var name = m.Groups[2].Value.Replace("`", "").Replace("\"", "");
        int open = m.Index + m.Length - 1, close = open, depth = 0;
        for (int i = open; i < st.Length; i++)
        {
            if (st[i] == '\'') while (++i < st.Length && st[i] != '\'') if (st[i] == '\\') i++;
            if (st[i] == '(') depth++;
            else if (st[i] == ')' && --depth == 0) { close = i; break; }
        }
        var t = new Table { Name = name };
        var defs = new List<string>();
        foreach (var def in Sql.SplitTop(st[(open + 1)..close], ',').Select(x => x.Trim()).Where(x => x != ""))
        {
            var cm = Regex.Match(def, @"^[`""]?(\w+)[`""]?\s+(\w+\s*(?:\((?>[^()]+|\((?<d>)|\)(?<-d>))*\))?)\s*(?:DEFAULT\s+(.*?))?\s*$", I);
            if (!cm.Success) throw new FormatException("Cannot parse column definition: " + def);
            var ct = ChType.Parse(cm.Groups[2].Value);
            t.Columns.Add((cm.Groups[1].Value, ct));
            var dflt = cm.Groups[3].Success ? Sql.Expr(cm.Groups[3].Value) : ct.Name == "Nullable" ? null : ct.Literal(ct.Default());
            defs.Add($"{Sql.Ident(cm.Groups[1].Value)} {ct.Duck()}" + (dflt == null ? "" : " DEFAULT " + dflt));
        }
        var rest = st[(close + 1)..];
        // Of the engine clause, only VersionedCollapsingMergeTree's sign and version columns are
        // kept; other engines and their arguments are ignored.
        var em = Regex.Match(rest, @"ENGINE\s*=\s*(\w+)\s*(?:\(([^)]*)\))?", I);
        if (em.Success && em.Groups[1].Value.Equals("VersionedCollapsingMergeTree", StringComparison.OrdinalIgnoreCase))
        {
            var a = em.Groups[2].Value.Split(',').Select(x => x.Trim().Trim('`', '"')).ToArray();
            (t.Sign, t.Version) = (a[0], a[1]);
        }
        var om = Regex.Match(rest, @"\bORDER\s+BY\s+(.*?)\s*$", I);
        if (om.Success)
        {
            var k = om.Groups[1].Value.Trim();
            if (k.StartsWith('(') && k.EndsWith(')')) k = k[1..^1];
            t.Key = Sql.SplitTop(k, ',').Select(x => x.Trim().Trim('`', '"')).Where(x => x != "" && x != "tuple()").ToList();
        }
        if (t.Sign != null && t.Key.Count == 0) throw new FormatException("VersionedCollapsingMergeTree needs ORDER BY");
        if (m.Groups[1].Success && _tables.ContainsKey(name)) return [];
        NonQuery($"CREATE TABLE {name} ({string.Join(", ", defs)})");
        _tables[name] = t;
        return [];
    }

    byte[] Insert(string header, byte[] data)
    {
        var m = Regex.Match(header, @"INSERT\s+INTO\s+([\w.`""]+)\s*(?:\(([^)]*)\))?\s*FORMAT\s+RowBinary", I);
        var t = Find(m.Groups[1].Value);
        if (!m.Success || t == null) throw new ArgumentException($"Table {m.Groups[1].Value} does not exist");
        var cols = m.Groups[2].Success ? m.Groups[2].Value.Split(',').Select(x => x.Trim().Trim('`', '"')).ToArray() : t.Columns.Select(c => c.Name).ToArray();
        var types = cols.Select(c => t.Columns.FirstOrDefault(x => x.Name.Equals(c, StringComparison.OrdinalIgnoreCase)).Type
            ?? throw new ArgumentException($"No such column {c} in table {t.Name}")).ToArray();
        var idx = t.Columns.Select(c => Array.FindIndex(cols, x => x.Equals(c.Name, StringComparison.OrdinalIgnoreCase))).ToArray();
        var rows = new List<object[]>();
        using (var r = new BinaryReader(new MemoryStream(data)))
            while (r.BaseStream.Position < r.BaseStream.Length)
            {
                var v = types.Select(ty => ty.Read(r)).ToArray();
                rows.Add(idx.Select((k, j) => k < 0 ? Default : t.Columns[j].Type.Typed(v[k])).ToArray());
            }
        lock (_lock)
        {
            var parts = t.Name.Split('.');
            using var app = parts.Length == 2 ? _db.CreateAppender(parts[0], parts[1]) : _db.CreateAppender(t.Name);
            foreach (var row in rows)
            {
                var ar = app.CreateRow();
                foreach (var v in row) Append(ar, v);
                ar.EndRow();
            }
        }
        return [];
    }

    static readonly object Default = new();
    static readonly MethodInfo AppendList = typeof(IDuckDBAppenderRow).GetMethods()
        .First(m => m.Name == "AppendValue" && m.IsGenericMethod && m.GetParameters()[0].ParameterType.Name.StartsWith("IEnumerable"));

    static void Append(IDuckDBAppenderRow r, object v) => _ = v switch
    {
        null => r.AppendNullValue(),
        _ when v == Default => r.AppendDefault(),
        string s => r.AppendValue(s),
        bool b => r.AppendValue((bool?)b),
        sbyte x => r.AppendValue((sbyte?)x),
        short x => r.AppendValue((short?)x),
        int x => r.AppendValue((int?)x),
        long x => r.AppendValue((long?)x),
        byte x => r.AppendValue((byte?)x),
        ushort x => r.AppendValue((ushort?)x),
        uint x => r.AppendValue((uint?)x),
        ulong x => r.AppendValue((ulong?)x),
        float x => r.AppendValue((float?)x),
        double x => r.AppendValue((double?)x),
        DateTime x => r.AppendValue((DateTime?)x),
        DateOnly x => r.AppendValue((DateOnly?)x),
        _ => (IDuckDBAppenderRow)AppendList.MakeGenericMethod(v.GetType().GetGenericArguments()[0]).Invoke(r, [v])
    };

    byte[] Query(Translated t, string format)
    {
        string[] names;
        ChType[] types;
        var rows = new List<object[]>();
        object step = null;
        lock (_lock)
        {
            using var cmd = _db.CreateCommand();
            cmd.CommandText = t.Sql;
            using (var r = cmd.ExecuteReader())
            {
                names = Enumerable.Range(0, r.FieldCount).Select(r.GetName).ToArray();
                types = Enumerable.Range(0, r.FieldCount).Select(i =>
                {
                    var net = r.GetFieldType(i);
                    // MAX of a column has the column's type, so a Nullable column gives NULL over no rows.
                    var col = Regex.Match(names[i], @"^max\(""?(\w+)""?\)$", I) is { Success: true } mx ? mx.Groups[1].Value : names[i];
                    return t.Types.GetValueOrDefault(names[i]) ?? t.Tables.Select(x => x.Find(col, net)).FirstOrDefault(x => x != null) ?? ChType.FromNet(net);
                }).ToArray();
                while (r.Read())
                {
                    var row = new object[r.FieldCount];
                    for (int i = 0; i < row.Length; i++) row[i] = r.IsDBNull(i) ? null : r.GetValue(i);
                    rows.Add(row);
                }
            }
            if (t.FillColumn != null)
            {
                cmd.CommandText = "SELECT " + t.FillStep;
                step = cmd.ExecuteScalar();
            }
        }
        if (t.FillColumn != null) rows = Fill(rows, Array.FindIndex(names, n => n.Equals(t.FillColumn, StringComparison.OrdinalIgnoreCase)), step);
        return Encode(format, names, types, rows);
    }

    static List<object[]> Fill(List<object[]> rows, int col, object step)
    {
        if (col < 0) throw new ArgumentException("WITH FILL column is not in the result");
        object Add(object v) => v is DateTime d ? d + (step is TimeSpan ts ? ts : TimeSpan.FromSeconds(Convert.ToDouble(step)))
            : Convert.ChangeType(Convert.ToDecimal(v) + Convert.ToDecimal(step), v.GetType());
        var res = new List<object[]>();
        for (int i = 0; i < rows.Count; i++)
        {
            res.Add(rows[i]);
            if (i + 1 == rows.Count || rows[i][col] == null || rows[i + 1][col] == null) continue;
            for (var g = Add(rows[i][col]); ((IComparable)g).CompareTo(rows[i + 1][col]) < 0; g = Add(g))
            {
                var f = new object[rows[i].Length];
                f[col] = g;
                res.Add(f);
            }
        }
        return res;
    }

    static byte[] Encode(string format, string[] names, ChType[] types, List<object[]> rows)
    {
        // Only RowBinaryWithNamesAndTypes can be returned, so a SELECT in the default TabSeparated
        // or any other format fails here, though ClickHouse supports those formats.
        if (format != "RowBinaryWithNamesAndTypes") throw new NotSupportedException("Unknown format " + format);
        using var ms = new MemoryStream();
        using (var w = new BinaryWriter(ms, Encoding.UTF8, true))
        {
            var str = ChType.Parse("String");
            ChType.WriteVarint(w, (ulong)names.Length);
            foreach (var n in names) str.Write(w, n);
            foreach (var ty in types) str.Write(w, ty.ToString());
            foreach (var row in rows)
                for (int i = 0; i < types.Length; i++) types[i].Write(w, row[i]);
        }
        return ms.ToArray();
    }
}
