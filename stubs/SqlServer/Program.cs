// Stand-in for SQL Server, not the product: a small TDS 7.4 server that Mono's SqlClient connects to on 127.0.0.1,
// handing every statement on to PostgreSQL through Npgsql. It turns the few T-SQL forms the application uses
// into PostgreSQL's and creates the database from the schema file when the database is new.
// Usage: SqlServer <port> <schema.sql> [<Npgsql connection string>]
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;

int port = args.Length > 0 ? int.Parse(args[0]) : 14330;
string schemaFile = args.Length > 1 ? args[1] : null;
string pgBase = args.Length > 2 ? args[2] : "Host=/var/run/postgresql;Username=root";
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}");
while (true)
{
    var client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(() => new TdsSession(client, pgBase, schemaFile).Run());
}

class TdsSession
{
    static readonly object CreateLock = new object();
    static readonly HashSet<string> Ready = new HashSet<string>();
    static Dictionary<string, string> names;
    readonly TcpClient client;
    readonly NetworkStream net;
    readonly string pgBase, schemaFile;
    NpgsqlConnection db;
    byte packetId;

    public TdsSession(TcpClient c, string pg, string schema)
    {
        client = c; net = c.GetStream(); pgBase = pg; schemaFile = schema;
        if (names == null && schema != null)
        {
            var d = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(File.ReadAllText(schema), @"[A-Za-z_][A-Za-z0-9_]*"))
                d.TryAdd(m.Value.ToLowerInvariant(), m.Value);
            names = d;
        }
    }

    public void Run()
    {
        try
        {
            while (true)
            {
                var msg = ReadMessage(out byte type);
                if (msg == null) break;
                switch (type)
                {
                    case 0x12: Send(0x04, PreLogin()); break;
                    case 0x10: Send(0x04, Login(msg)); break;
                    case 0x01: Send(0x04, Batch(Ucs2(msg, SkipHeaders(msg), msg.Length), null, false)); break;
                    case 0x03: Send(0x04, Rpc(msg)); break;
                    case 0x06: { var w = new Tokens(); w.Done(0xFD, 0x20, 0, 0); Send(0x04, w.ToArray()); break; }
                }
            }
        }
        catch (IOException) { }
        catch (Exception e) { Console.Error.WriteLine(e); }
        finally { db?.Dispose(); client.Dispose(); }
    }

    byte[] ReadMessage(out byte type)
    {
        type = 0;
        var body = new MemoryStream();
        var head = new byte[8];
        while (true)
        {
            if (!ReadFull(head, 8)) return null;
            type = head[0];
            int len = (head[2] << 8) | head[3];
            var part = new byte[len - 8];
            if (!ReadFull(part, part.Length)) return null;
            body.Write(part);
            if ((head[1] & 0x01) != 0) return body.ToArray();
        }
    }

    bool ReadFull(byte[] buf, int n)
    {
        int got = 0;
        while (got < n)
        {
            int r = net.Read(buf, got, n - got);
            if (r == 0) return false;
            got += r;
        }
        return true;
    }

    void Send(byte type, byte[] data)
    {
        const int max = 4096 - 8;
        int pos = 0;
        do
        {
            int n = Math.Min(max, data.Length - pos);
            bool last = pos + n >= data.Length;
            var head = new byte[] { type, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, packetId++, 0 };
            net.Write(head);
            net.Write(data, pos, n);
            pos += n;
        } while (pos < data.Length);
    }

    static byte[] PreLogin()
    {
        // VERSION, ENCRYPTION (not supported), INSTOPT, MARS
        return new byte[] {
            0x00, 0, 21, 0, 6, 0x01, 0, 27, 0, 1, 0x02, 0, 28, 0, 1, 0x04, 0, 29, 0, 1, 0xFF,
            11, 0, 0x08, 0x34, 0, 0, 0x02, 0x00, 0x00 };
    }

    /// <summary>
    /// Only the database name is read from the login packet. The user name and password are never
    /// checked, whereas SQL Server rejects a login whose credentials are wrong.
    /// </summary>
    byte[] Login(byte[] msg)
    {
        int off = BitConverter.ToUInt16(msg, 68), len = BitConverter.ToUInt16(msg, 70);
        string database = len > 0 ? Ucs2(msg, off, off + len * 2) : "master";
        var w = new Tokens();
        try
        {
            db = Open(database);
        }
        catch (Exception e)
        {
            w.Error(18456, 14, "Login failed for database '" + database + "': " + e.Message);
            w.Done(0xFD, 0x02, 0, 0);
            return w.ToArray();
        }
        w.EnvChange(1, database, "master");
        w.EnvCollation();
        w.LoginAck();
        w.Done(0xFD, 0, 0, 0);
        return w.ToArray();
    }

    NpgsqlConnection Open(string database)
    {
        string pgName = database.ToLowerInvariant();
        var cs = new NpgsqlConnectionStringBuilder(pgBase) { Database = pgName, Options = "-c DateStyle=ISO,MDY" }.ConnectionString;
        lock (CreateLock)
        {
            // the first connection to a database since start makes sure it exists
            if (!Ready.Contains(pgName))
                using (var admin = new NpgsqlConnection(new NpgsqlConnectionStringBuilder(pgBase) { Database = "postgres" }.ConnectionString))
                {
                    admin.Open();
                    using var check = new NpgsqlCommand("select 1 from pg_database where datname = @n", admin);
                    check.Parameters.AddWithValue("n", pgName);
                    // A database that does not exist is created here and, when a schema file was
                    // given, filled from it. SQL Server instead refuses a login to a database that
                    // does not exist.
                    if (check.ExecuteScalar() == null)
                    {
                        using (var create = new NpgsqlCommand("CREATE DATABASE \"" + pgName + "\" ENCODING 'UTF8'", admin)) create.ExecuteNonQuery();
                        if (schemaFile != null)
                        {
                            using var fresh = new NpgsqlConnection(cs);
                            fresh.Open();
                            foreach (var stmt in Translate(File.ReadAllText(schemaFile), null))
                                using (var cmd = new NpgsqlCommand(stmt, fresh)) cmd.ExecuteNonQuery();
                        }
                    }
                }
            Ready.Add(pgName);
        }
        var conn = new NpgsqlConnection(cs);
        conn.Open();
        return conn;
    }

    static int SkipHeaders(byte[] msg) => BitConverter.ToInt32(msg, 0);

    static string Ucs2(byte[] b, int from, int to) => Encoding.Unicode.GetString(b, from, to - from);

    byte[] Rpc(byte[] msg)
    {
        var r = new BinaryReader(new MemoryStream(msg));
        r.BaseStream.Position = SkipHeaders(msg);
        int nameLen = r.ReadUInt16();
        string proc = nameLen == 0xFFFF ? (r.ReadUInt16() == 10 ? "sp_executesql" : "?") : Encoding.Unicode.GetString(r.ReadBytes(nameLen * 2));
        r.ReadUInt16();
        var prms = new List<KeyValuePair<string, object>>();
        while (r.BaseStream.Position < msg.Length)
        {
            string name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
            r.ReadByte();
            prms.Add(new KeyValuePair<string, object>(name, TypedValue.Read(r)));
        }
        // Only sp_executesql is run. Any other procedure name gets error 2812 in this stub, while
        // SQL Server runs any stored procedure that exists.
        if (!proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) || prms.Count == 0)
        {
            var w = new Tokens();
            w.Error(2812, 16, "Could not find stored procedure '" + proc + "'.");
            w.Done(0xFE, 0x02, 0, 0);
            return w.ToArray();
        }
        var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        foreach (var p in prms.Skip(2)) values[p.Key.TrimStart('@')] = p.Value;
        return Batch((string)prms[0].Value, values, true);
    }

    byte[] Batch(string sql, Dictionary<string, object> values, bool rpc)
    {
        var w = new Tokens();
        byte done = rpc ? (byte)0xFF : (byte)0xFD;
        bool failed = false;
        try
        {
            foreach (var stmt in Translate(sql, values))
            {
                using var cmd = new NpgsqlCommand(stmt, db);
                using var rd = cmd.ExecuteReader();
                if (rd.FieldCount > 0)
                {
                    var cols = w.ColMetadata(rd, names);
                    long n = 0;
                    while (rd.Read()) { w.Row(rd, cols); n++; }
                    w.Done(done, 0x11, 0xC1, n);
                }
                else
                    w.Done(done, (ushort)(rd.RecordsAffected >= 0 ? 0x11 : 0x01), 0xC5, Math.Max(rd.RecordsAffected, 0));
            }
        }
        catch (PostgresException e)
        {
            // Every PostgreSQL error is reported as number 50000 with class 16, rather than the
            // specific error number and severity SQL Server gives. The rest of the batch is
            // skipped.
            w.Error(50000, 16, e.MessageText);
            failed = true;
        }
        if (rpc)
        {
            w.ReturnStatus(failed ? -6 : 0);
            w.Done(0xFE, (ushort)(failed ? 0x02 : 0), 0, 0);
        }
        else
            w.Done(0xFD, (ushort)(failed ? 0x02 : 0), 0, 0);
        return w.ToArray();
    }

    // T-SQL to PostgreSQL: GO batches and ';' split statements; parameters become literals; the T-SQL forms the code uses are rewritten
    static readonly (Regex, string)[] Rewrites = {
        (new Regex(@"\bdelete\s+(?!from\b)", RegexOptions.IgnoreCase), "delete from "),
        (new Regex(@"\bint\s+identity\s*\(\s*1\s*,\s*1\s*\)", RegexOptions.IgnoreCase), "serial"),
        (new Regex(@"\bnvarchar\s*\(\s*max\s*\)", RegexOptions.IgnoreCase), "text"),
        (new Regex(@"\bnvarchar\b", RegexOptions.IgnoreCase), "varchar"),
        (new Regex(@"\bdatetime\b", RegexOptions.IgnoreCase), "timestamp"),
        (new Regex(@"\blike\b", RegexOptions.IgnoreCase), "ilike"),
        (new Regex(@"\bgetdate\s*\(\s*\)", RegexOptions.IgnoreCase), "localtimestamp"),
    };

    public static List<string> Translate(string sql, Dictionary<string, object> values)
    {
        var result = new List<string>();
        foreach (var batch in Regex.Split(sql, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
        {
            // segments: (isLiteral, text)
            var segs = new List<(bool, string)>();
            var code = new StringBuilder();
            int i = 0;
            void Flush() { if (code.Length > 0) { segs.Add((false, code.ToString())); code.Clear(); } }
            while (i < batch.Length)
            {
                char c = batch[i];
                if (c == '\'')
                {
                    int j = i + 1;
                    while (j < batch.Length && !(batch[j] == '\'' && (j + 1 >= batch.Length || batch[j + 1] != '\''))) j += batch[j] == '\'' ? 2 : 1;
                    if (code.Length > 0 && (code[^1] == 'N' || code[^1] == 'n') && (code.Length == 1 || !char.IsLetterOrDigit(code[^2]))) code.Length--;
                    Flush();
                    segs.Add((true, batch.Substring(i, Math.Min(j + 1, batch.Length) - i)));
                    i = j + 1;
                }
                else if (c == '@' && values != null && i + 1 < batch.Length && (char.IsLetter(batch[i + 1]) || batch[i + 1] == '_'))
                {
                    int j = i + 1;
                    while (j < batch.Length && (char.IsLetterOrDigit(batch[j]) || batch[j] == '_')) j++;
                    string name = batch.Substring(i + 1, j - i - 1);
                    if (values.TryGetValue(name, out var v))
                    {
                        string lit = Literal(v);
                        if (lit.StartsWith("'")) { Flush(); segs.Add((true, lit)); } else code.Append(lit);
                    }
                    else code.Append(batch, i, j - i);
                    i = j;
                }
                else if (c == '[')
                {
                    int j = batch.IndexOf(']', i);
                    if (j < 0) j = batch.Length;
                    code.Append(batch, i + 1, j - i - 1);
                    i = j + 1;
                }
                else { code.Append(c); i++; }
            }
            Flush();
            var stmt = new StringBuilder();
            for (int k = 0; k < segs.Count; k++)
            {
                var (lit, text) = segs[k];
                if (lit) { stmt.Append(text); continue; }
                foreach (var (re, to) in Rewrites) text = re.Replace(text, to);
                // string + string (T-SQL) is || in PostgreSQL
                bool prevLit = k > 0 && segs[k - 1].Item1, nextLit = k + 1 < segs.Count && segs[k + 1].Item1;
                if (prevLit) text = Regex.Replace(text, @"^(\s*)\+", "$1||");
                if (nextLit) text = Regex.Replace(text, @"\+(\s*)$", "||$1");
                var parts = text.Split(';');
                for (int p = 0; p < parts.Length; p++)
                {
                    if (p > 0) { Add(result, stmt); stmt.Clear(); }
                    stmt.Append(parts[p]);
                }
            }
            Add(result, stmt);
        }
        return result;
    }

    static void Add(List<string> list, StringBuilder sb)
    {
        var s = sb.ToString().Trim();
        if (s.Length > 0) list.Add(s);
    }

    static string Literal(object v) => v switch
    {
        null => "NULL",
        DBNull => "NULL",
        string s => "'" + s.Replace("'", "''") + "'",
        DateTime d => "'" + d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "'",
        bool b => b ? "1" : "0",
        byte[] bytes => "'\\x" + Convert.ToHexString(bytes) + "'",
        IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
        _ => "'" + v.ToString().Replace("'", "''") + "'",
    };
}

// Values of RPC parameters, read by their TYPE_INFO
static class TypedValue
{
    public static object Read(BinaryReader r)
    {
        byte type = r.ReadByte();
        switch (type)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x24: // INTN BITN FLTN DATETIMN GUID
            {
                r.ReadByte();
                int len = r.ReadByte();
                if (len == 0) return null;
                var b = r.ReadBytes(len);
                switch (type)
                {
                    case 0x26: return len switch { 1 => (object)b[0], 2 => BitConverter.ToInt16(b), 4 => BitConverter.ToInt32(b), _ => BitConverter.ToInt64(b) };
                    case 0x68: return b[0] != 0;
                    case 0x6D: return len == 4 ? BitConverter.ToSingle(b) : BitConverter.ToDouble(b);
                    case 0x24: return new Guid(b).ToString();
                    default:
                        return len == 4
                            ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2))
                            : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(b, 4) / 0.3));
                }
            }
            case 0x6A: case 0x6C: // DECIMALN NUMERICN
            {
                r.ReadByte(); r.ReadByte(); int scale = r.ReadByte();
                int len = r.ReadByte();
                if (len == 0) return null;
                bool positive = r.ReadByte() == 1;
                var mag = new System.Numerics.BigInteger(r.ReadBytes(len - 1), isUnsigned: true);
                decimal d = (decimal)mag / (decimal)Math.Pow(10, scale);
                return positive ? d : -d;
            }
            case 0x28: // DATEN
            {
                int len = r.ReadByte();
                if (len == 0) return null;
                var b = r.ReadBytes(3);
                return new DateTime(1, 1, 1).AddDays(b[0] | b[1] << 8 | b[2] << 16);
            }
            case 0x2A: // DATETIME2N
            {
                int scale = r.ReadByte();
                int len = r.ReadByte();
                if (len == 0) return null;
                var t = r.ReadBytes(len - 3);
                long units = 0;
                for (int k = t.Length - 1; k >= 0; k--) units = units << 8 | t[k];
                var b = r.ReadBytes(3);
                return new DateTime(1, 1, 1).AddDays(b[0] | b[1] << 8 | b[2] << 16).AddTicks(units * (long)Math.Pow(10, 7 - scale));
            }
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD: // (N)VARCHAR (N)CHAR VARBINARY BINARY
            {
                int max = r.ReadUInt16();
                bool text = type != 0xA5 && type != 0xAD;
                if (text) r.ReadBytes(5);
                byte[] data;
                if (max == 0xFFFF)
                {
                    ulong total = r.ReadUInt64();
                    if (total == ulong.MaxValue) return null;
                    var ms = new MemoryStream();
                    for (uint n; (n = r.ReadUInt32()) != 0;) ms.Write(r.ReadBytes((int)n));
                    data = ms.ToArray();
                }
                else
                {
                    int len = r.ReadUInt16();
                    if (len == 0xFFFF) return null;
                    data = r.ReadBytes(len);
                }
                return Decode(type, data);
            }
            case 0x63: case 0x23: case 0x22: // NTEXT TEXT IMAGE
            {
                r.ReadInt32();
                if (type != 0x22) r.ReadBytes(5);
                int len = r.ReadInt32();
                if (len == -1) return null;
                return Decode(type, r.ReadBytes(len));
            }
            // A parameter of any type not handled above throws here. Run then logs the exception
            // and closes the connection, whereas SQL Server accepts parameters of those types,
            // such as money.
            default: throw new NotSupportedException("TDS type 0x" + type.ToString("X2"));
        }
    }

    static object Decode(byte type, byte[] data) => type switch
    {
        0xE7 or 0xEF or 0x63 => Encoding.Unicode.GetString(data),
        0xA7 or 0xAF or 0x23 => Encoding.Latin1.GetString(data),
        _ => data,
    };
}

// Response token stream (little-endian)
class Tokens
{
    readonly MemoryStream ms = new MemoryStream();
    readonly BinaryWriter w;
    public Tokens() { w = new BinaryWriter(ms); }
    public byte[] ToArray() => ms.ToArray();

    void BVarchar(string s) { w.Write((byte)s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }

    public void EnvChange(byte type, string now, string old)
    {
        w.Write((byte)0xE3);
        w.Write((ushort)(3 + 2 * (now.Length + old.Length)));
        w.Write(type); BVarchar(now); BVarchar(old);
    }

    public void EnvCollation()
    {
        w.Write((byte)0xE3); w.Write((ushort)8); w.Write((byte)7);
        w.Write((byte)5); w.Write(new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 }); w.Write((byte)0);
    }

    public void LoginAck()
    {
        const string prog = "Microsoft SQL Server";
        w.Write((byte)0xAD);
        w.Write((ushort)(1 + 4 + 1 + prog.Length * 2 + 4));
        w.Write((byte)1);
        w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        BVarchar(prog);
        w.Write(new byte[] { 11, 0, 0x08, 0x34 });
    }

    public void Done(byte token, ushort status, ushort curCmd, long count)
    {
        w.Write(token); w.Write(status); w.Write(curCmd); w.Write(count);
    }

    public void ReturnStatus(int value) { w.Write((byte)0x79); w.Write(value); }

    public void Error(int number, byte cls, string message)
    {
        const string server = "TapeManage";
        w.Write((byte)0xAA);
        w.Write((ushort)(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + 4));
        w.Write(number); w.Write((byte)1); w.Write(cls);
        w.Write((ushort)message.Length); w.Write(Encoding.Unicode.GetBytes(message));
        BVarchar(server); BVarchar(""); w.Write(1);
    }

    public enum Col { Int, BigInt, SmallInt, Bit, Float, DateTime, Text }

    public Col[] ColMetadata(NpgsqlDataReader rd, Dictionary<string, string> names)
    {
        var cols = new Col[rd.FieldCount];
        w.Write((byte)0x81); w.Write((ushort)cols.Length);
        for (int i = 0; i < cols.Length; i++)
        {
            var t = rd.GetFieldType(i);
            // Decimal columns are described and sent as 8-byte floats, so their exact value can be
            // lost. SQL Server describes such a column as decimal or numeric.
            cols[i] = t == typeof(int) ? Col.Int : t == typeof(long) ? Col.BigInt : t == typeof(short) ? Col.SmallInt
                : t == typeof(bool) ? Col.Bit : t == typeof(double) || t == typeof(float) || t == typeof(decimal) ? Col.Float
                : t == typeof(DateTime) ? Col.DateTime : Col.Text;
            w.Write(0); w.Write((ushort)0x0001);
            switch (cols[i])
            {
                case Col.Int: w.Write((byte)0x26); w.Write((byte)4); break;
                case Col.BigInt: w.Write((byte)0x26); w.Write((byte)8); break;
                case Col.SmallInt: w.Write((byte)0x26); w.Write((byte)2); break;
                case Col.Bit: w.Write((byte)0x68); w.Write((byte)1); break;
                case Col.Float: w.Write((byte)0x6D); w.Write((byte)8); break;
                case Col.DateTime: w.Write((byte)0x6F); w.Write((byte)8); break;
                // Every type not matched above, including GUIDs and byte arrays, is sent as
                // nvarchar(max) text made by Convert.ToString. SQL Server would send those columns
                // with their own types, such as uniqueidentifier or varbinary.
                default: w.Write((byte)0xE7); w.Write((ushort)0xFFFF); w.Write(new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 }); break;
            }
            string name = rd.GetName(i);
            if (names != null && names.TryGetValue(name, out var original)) name = original;
            if (name == "?column?" || name == "max" || name == "count") name = "";
            BVarchar(name);
        }
        return cols;
    }

    public void Row(NpgsqlDataReader rd, Col[] cols)
    {
        w.Write((byte)0xD1);
        for (int i = 0; i < cols.Length; i++)
        {
            bool isNull = rd.IsDBNull(i);
            switch (cols[i])
            {
                case Col.Int: if (isNull) w.Write((byte)0); else { w.Write((byte)4); w.Write(rd.GetInt32(i)); } break;
                case Col.BigInt: if (isNull) w.Write((byte)0); else { w.Write((byte)8); w.Write(rd.GetInt64(i)); } break;
                case Col.SmallInt: if (isNull) w.Write((byte)0); else { w.Write((byte)2); w.Write(rd.GetInt16(i)); } break;
                case Col.Bit: if (isNull) w.Write((byte)0); else { w.Write((byte)1); w.Write(rd.GetBoolean(i)); } break;
                case Col.Float: if (isNull) w.Write((byte)0); else { w.Write((byte)8); w.Write(Convert.ToDouble(rd.GetValue(i))); } break;
                case Col.DateTime:
                    if (isNull) { w.Write((byte)0); break; }
                    var d = rd.GetDateTime(i);
                    w.Write((byte)8);
                    w.Write((d.Date - new DateTime(1900, 1, 1)).Days);
                    w.Write((uint)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3));
                    break;
                default:
                    if (isNull) { w.Write(ulong.MaxValue); break; }
                    var b = Encoding.Unicode.GetBytes(Convert.ToString(rd.GetValue(i), CultureInfo.InvariantCulture));
                    w.Write((ulong)b.Length);
                    if (b.Length > 0) { w.Write((uint)b.Length); w.Write(b); }
                    w.Write(0u);
                    break;
            }
        }
    }
}
