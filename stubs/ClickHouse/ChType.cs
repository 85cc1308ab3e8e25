// Stand-in for a ClickHouse server: ClickHouse data types, their RowBinary encoding and their DuckDB counterparts.
using System.Collections;
using System.Globalization;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Text;

namespace ClickHouse.Stub;

internal sealed class ChType
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    public string Name;
    public ChType[] Args = [];
    public int Scale;
    public string Tz;

    public static ChType Parse(string s)
    {
        s = s.Trim();
        int p = s.IndexOf('(');
        var t = new ChType { Name = p < 0 ? s : s[..p].Trim() };
        if (p < 0) return t;
        var args = Sql.SplitTop(s[(p + 1)..s.LastIndexOf(')')], ',');
        if (t.Name == "DateTime64") { t.Scale = int.Parse(args[0].Trim()); if (args.Count > 1) t.Tz = args[1].Trim().Trim('\''); }
        else if (t.Name == "DateTime") t.Tz = args[0].Trim().Trim('\'');
        else t.Args = args.Select(Parse).ToArray();
        return t;
    }

    public override string ToString() => Name switch
    {
        "DateTime64" => $"DateTime64({Scale}" + (Tz == null ? ")" : $", '{Tz}')"),
        "DateTime" when Tz != null => $"DateTime('{Tz}')",
        _ => Args.Length == 0 ? Name : $"{Name}({string.Join(", ", Args.Select(a => a.ToString()))})"
    };

    public bool IsList => Name is "Array" or "Tuple";
    ChType Elem(int i) => Args[Math.Min(i, Args.Length - 1)];

    /// <summary>
    /// Tuple maps to a DuckDB list of its first element's type, so every element is stored as that
    /// one type. ClickHouse gives each tuple element its own type.
    /// </summary>
    public string Duck() => Name switch
    {
        "Nullable" or "LowCardinality" => Args[0].Duck(),
        "Array" or "Tuple" => Args[0].Duck() + "[]",
        "Int8" => "TINYINT", "Int16" => "SMALLINT", "Int32" => "INTEGER", "Int64" => "BIGINT",
        "UInt8" => "UTINYINT", "UInt16" => "USMALLINT", "UInt32" => "UINTEGER", "UInt64" => "UBIGINT",
        "Float32" => "FLOAT", "Float64" => "DOUBLE", "Bool" => "BOOLEAN", "String" => "VARCHAR",
        "Date" => "DATE", "DateTime" or "DateTime64" => "TIMESTAMP",
        _ => throw new NotSupportedException("Unknown data type family: " + Name)
    };

    public Type Net() => Name switch
    {
        "Nullable" or "LowCardinality" => Args[0].Net(),
        "Array" or "Tuple" => typeof(List<>).MakeGenericType(Args[0].Net()),
        "Int8" => typeof(sbyte), "Int16" => typeof(short), "Int32" => typeof(int), "Int64" => typeof(long),
        "UInt8" => typeof(byte), "UInt16" => typeof(ushort), "UInt32" => typeof(uint), "UInt64" => typeof(ulong),
        "Float32" => typeof(float), "Float64" => typeof(double), "Bool" => typeof(bool), "String" => typeof(string),
        "Date" => typeof(DateOnly), _ => typeof(DateTime)
    };

    /// <summary>
    /// decimal becomes Float64 and BigInteger becomes Int64 here, although ClickHouse has its own
    /// Decimal and wide integer types; other unmatched types, DateOnly aside, become String.
    /// </summary>
    public static ChType FromNet(Type t)
    {
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            return new ChType { Name = "Array", Args = [FromNet(t.GetGenericArguments()[0])] };
        if (t == typeof(DateTime)) return Parse("DateTime64(3, 'UTC')");
        return new ChType
        {
            Name = Type.GetTypeCode(t) switch
            {
                TypeCode.SByte => "Int8", TypeCode.Int16 => "Int16", TypeCode.Int32 => "Int32", TypeCode.Int64 => "Int64",
                TypeCode.Byte => "UInt8", TypeCode.UInt16 => "UInt16", TypeCode.UInt32 => "UInt32", TypeCode.UInt64 => "UInt64",
                TypeCode.Single => "Float32", TypeCode.Double or TypeCode.Decimal => "Float64", TypeCode.Boolean => "Bool",
                _ => t == typeof(BigInteger) ? "Int64" : t == typeof(DateOnly) ? "Date" : "String"
            }
        };
    }

    static long Ticks(object v) => v switch
    {
        null => 0,
        DateTime d => (d.Kind == DateTimeKind.Local ? d.ToUniversalTime() : d).Ticks - DateTime.UnixEpoch.Ticks,
        DateTimeOffset o => o.UtcTicks - DateTime.UnixEpoch.Ticks,
        DateOnly d => (d.DayNumber - DateOnly.FromDateTime(DateTime.UnixEpoch).DayNumber) * TimeSpan.TicksPerDay,
        _ => throw new FormatException($"Cannot convert {v} to a date")
    };

    static DateTime ToDate(object v) => DateTime.UnixEpoch.AddTicks(Ticks(v));

    int Bytes => int.Parse(Name[(Name[0] == 'U' ? 4 : 3)..]) / 8;

    public void Write(BinaryWriter w, object v)
    {
        if (v is DBNull) v = null;
        switch (Name)
        {
            case "Nullable":
                w.Write((byte)(v == null ? 1 : 0));
                if (v != null) Args[0].Write(w, v);
                return;
            case "LowCardinality": Args[0].Write(w, v); return;
            case "Array" or "Tuple":
                var l = v as IList ?? (v is ITuple tu ? Enumerable.Range(0, tu.Length).Select(i => tu[i]).ToList() : new List<object>());
                if (Name == "Array") WriteVarint(w, (ulong)l.Count);
                int n = Name == "Array" ? l.Count : Args.Length;
                for (int i = 0; i < n; i++) Elem(i).Write(w, i < l.Count ? l[i] : null);
                return;
            case "String":
                var b = Encoding.UTF8.GetBytes(v == null ? "" : Convert.ToString(v, Inv));
                WriteVarint(w, (ulong)b.Length);
                w.Write(b);
                return;
            case "Bool": w.Write((byte)(v != null && Convert.ToBoolean(v, Inv) ? 1 : 0)); return;
            case "Float32": w.Write(v == null ? 0f : Convert.ToSingle(v, Inv)); return;
            case "Float64": w.Write(v == null ? 0d : Convert.ToDouble(v, Inv)); return;
            case "Date": w.Write((ushort)(Ticks(v) / TimeSpan.TicksPerDay)); return;
            case "DateTime": w.Write((uint)(Ticks(v) / TimeSpan.TicksPerSecond)); return;
            case "DateTime64": w.Write(Scale <= 7 ? Ticks(v) / (long)Math.Pow(10, 7 - Scale) : Ticks(v) * (long)Math.Pow(10, Scale - 7)); return;
        }
        ulong x = v switch
        {
            null => 0,
            BigInteger bi => (ulong)(long)bi,
            _ when Name[0] == 'U' => Convert.ToUInt64(v, Inv),
            _ => (ulong)Convert.ToInt64(v, Inv)
        };
        for (int i = 0; i < Bytes; i++) w.Write((byte)(x >> (8 * i)));
    }

    public object Read(BinaryReader r)
    {
        switch (Name)
        {
            case "Nullable": return r.ReadByte() == 1 ? null : Args[0].Read(r);
            case "LowCardinality": return Args[0].Read(r);
            case "Array":
                int n = (int)ReadVarint(r);
                var l = new List<object>(n);
                for (int i = 0; i < n; i++) l.Add(Args[0].Read(r));
                return l;
            case "Tuple": return Args.Select(a => a.Read(r)).ToList();
            case "String": return Encoding.UTF8.GetString(r.ReadBytes((int)ReadVarint(r)));
            case "Bool": return r.ReadByte() != 0;
            case "Float32": return (double)r.ReadSingle();
            case "Float64": return r.ReadDouble();
            case "Date": return DateTime.UnixEpoch.AddDays(r.ReadUInt16());
            case "DateTime": return DateTime.UnixEpoch.AddSeconds(r.ReadUInt32());
            case "DateTime64":
                long t = r.ReadInt64();
                return DateTime.UnixEpoch.AddTicks(Scale <= 7 ? t * (long)Math.Pow(10, 7 - Scale) : t / (long)Math.Pow(10, Scale - 7));
        }
        ulong x = 0;
        for (int i = 0; i < Bytes; i++) x |= (ulong)r.ReadByte() << (8 * i);
        if (Name[0] == 'U') return x;
        int shift = 64 - 8 * Bytes;
        return (long)(x << shift) >> shift;
    }

    public string Literal(object v)
    {
        if (v == null || v is DBNull) return "NULL";
        switch (Name)
        {
            case "Nullable" or "LowCardinality": return Args[0].Literal(v);
            case "Array" or "Tuple":
                var l = ((IList)v).Cast<object>().ToList();
                return "[" + string.Join(", ", l.Select((x, i) => Elem(i).Literal(x))) + "]";
            case "String": return Sql.Quote(Convert.ToString(v, Inv));
            case "Bool": return Convert.ToBoolean(v, Inv) ? "true" : "false";
            case "Float32" or "Float64":
                double d = Convert.ToDouble(v, Inv);
                return double.IsFinite(d) ? d.ToString("R", Inv) : $"'{(double.IsNaN(d) ? "nan" : d > 0 ? "inf" : "-inf")}'::DOUBLE";
            case "Date": return $"DATE '{ToDate(v):yyyy-MM-dd}'";
            case "DateTime" or "DateTime64": return $"TIMESTAMP '{ToDate(v):yyyy-MM-dd HH:mm:ss.fffffff}'";
        }
        return v is bool bo ? (bo ? "1" : "0") : decimal.Parse(Convert.ToString(v, Inv), NumberStyles.Float, Inv).ToString(Inv);
    }

    public object Typed(object v)
    {
        if (v == null) return null;
        switch (Name)
        {
            case "Nullable" or "LowCardinality": return Args[0].Typed(v);
            case "Array" or "Tuple":
                var l = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(Args[0].Net()));
                int i = 0;
                foreach (var x in (IList)v) { var e = Elem(i++); l.Add(e.Typed(x ?? e.Default())); }
                return l;
            case "String": return Convert.ToString(v, Inv);
            case "Date": return DateOnly.FromDateTime(ToDate(v));
            case "DateTime" or "DateTime64": return ToDate(v);
        }
        return Convert.ChangeType(v, Net(), Inv);
    }

    public object Default() => Name switch
    {
        "Nullable" => null,
        "LowCardinality" => Args[0].Default(),
        "Array" => new List<object>(),
        "Tuple" => Args.Select(a => a.Default()).ToList(),
        "String" => "",
        "Bool" => false,
        "Date" or "DateTime" or "DateTime64" => DateTime.UnixEpoch,
        _ => 0
    };

    public object ParseText(string s)
    {
        switch (Name)
        {
            case "Nullable": return s == "\\N" ? null : Args[0].ParseText(s);
            case "LowCardinality": return Args[0].ParseText(s);
            case "Array" or "Tuple":
                var inner = s.Trim()[1..^1];
                return inner.Trim() == "" ? new List<object>() : Sql.SplitTop(inner, ',').Select((e, i) =>
                {
                    e = e.Trim();
                    return Elem(i).ParseText(e.StartsWith('\'') ? Sql.Unescape(e[1..^1]) : e);
                }).ToList();
        }
        s = Name == "String" ? s : s.Trim();
        return Name switch
        {
            "String" => s,
            "Bool" => s is "1" or "true" or "True",
            "Float32" or "Float64" => s switch { "nan" => double.NaN, "inf" or "+inf" => double.PositiveInfinity, "-inf" => double.NegativeInfinity, _ => double.Parse(s, Inv) },
            "Date" or "DateTime" or "DateTime64" => decimal.TryParse(s, NumberStyles.Float, Inv, out var sec)
                ? DateTime.UnixEpoch.AddTicks((long)(sec * TimeSpan.TicksPerSecond))
                : DateTimeOffset.Parse(s, Inv, DateTimeStyles.AssumeUniversal).UtcDateTime,
            _ => decimal.Parse(s, NumberStyles.Float, Inv)
        };
    }

    public static void WriteVarint(BinaryWriter w, ulong v)
    {
        for (; v >= 0x80; v >>= 7) w.Write((byte)(v | 0x80));
        w.Write((byte)v);
    }

    static ulong ReadVarint(BinaryReader r)
    {
        ulong v = 0;
        for (int s = 0; ; s += 7)
        {
            byte b = r.ReadByte();
            v |= (ulong)(b & 0x7F) << s;
            if (b < 0x80) return v;
        }
    }
}
