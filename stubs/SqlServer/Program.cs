// Stands in for SQL Server for the Cysania code: a small TDS server on 127.0.0.1 that takes the
// stored procedure calls of System.Data.SqlClient (Mono's managed one) and hands the work on to the
// MariaDB procedures of the same names, through MySqlConnector.
// Usage: SqlServer PORT "MariaDB connection string"   (TDS_LOG=1 in the environment logs the packets)
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using System.Threading;
using MySqlConnector;

static class Program
{
    internal static string ConnectionString;
    internal static string Database;
    internal static bool Log = Environment.GetEnvironmentVariable("TDS_LOG") == "1";
    static readonly Dictionary<string, Proc> procs = new Dictionary<string, Proc>(StringComparer.OrdinalIgnoreCase);

    static void Main(string[] args)
    {
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        ConnectionString = args[1];
        Database = new MySqlConnectionStringBuilder(ConnectionString).Database;
        // Unlike SQL Server, this listens only on the loopback address, and it serves each
        // accepted connection on its own background thread.
        TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        Console.WriteLine("TDS stand-in listening on 127.0.0.1:" + args[0]);
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => new Session(client).Run()) { IsBackground = true }.Start();
        }
    }

    /// <summary>A MariaDB procedure's name and parameters (name, mode) in order, from information_schema, cached.</summary>
    internal static Proc GetProc(MySqlConnection db, string name)
    {
        // Procedure shapes stay cached for the life of the process. A MariaDB procedure whose
        // parameters change after its first call keeps its old list here.
        lock (procs)
        {
            Proc p;
            if (procs.TryGetValue(name, out p)) return p;
            MySqlCommand cmd = new MySqlCommand("SELECT r.ROUTINE_NAME, p.PARAMETER_NAME, p.PARAMETER_MODE FROM information_schema.ROUTINES r " +
                "LEFT JOIN information_schema.PARAMETERS p ON p.SPECIFIC_SCHEMA = r.ROUTINE_SCHEMA AND p.SPECIFIC_NAME = r.ROUTINE_NAME AND p.ORDINAL_POSITION > 0 " +
                "WHERE r.ROUTINE_SCHEMA = DATABASE() AND r.ROUTINE_TYPE = 'PROCEDURE' AND r.ROUTINE_NAME = @n ORDER BY p.ORDINAL_POSITION", db);
            cmd.Parameters.AddWithValue("@n", name);
            using (MySqlDataReader r = cmd.ExecuteReader())
                while (r.Read())
                {
                    if (p == null) p = new Proc { Name = r.GetString(0) };
                    if (!r.IsDBNull(1)) p.Params.Add(new KeyValuePair<string, string>(r.GetString(1), r.GetString(2)));
                }
            if (p != null) procs[name] = p;
            return p;
        }
    }
}

class Proc
{
    public string Name;
    public List<KeyValuePair<string, string>> Params = new List<KeyValuePair<string, string>>();
}

/// <summary>A parameter of an RPC request: its name, whether the client wants it back, its TDS type and value.</summary>
class RpcParam
{
    public string Name;
    public bool Output;
    public byte Type;
    public object Value;
}

/// <summary>One client connection: reads TDS messages, answers PRELOGIN, LOGIN7 and RPC (stored procedure) requests.</summary>
class Session
{
    readonly TcpClient client;
    readonly NetworkStream net;
    int packetSize = 4096;

    public Session(TcpClient c) { client = c; net = c.GetStream(); }

    public void Run()
    {
        try
        {
            using (client)
                while (true)
                {
                    byte type, status;
                    byte[] msg = ReadMessage(out type, out status);
                    if (msg == null) return;
                    if (Program.Log) Console.Error.WriteLine("<- type {0:X2} status {1:X2} len {2}: {3}", type, status, msg.Length, BitConverter.ToString(msg, 0, Math.Min(msg.Length, 600)));
                    TdsWriter w = new TdsWriter();
                    // SQL Server also resets the session's state here, but this only sends the
                    // acknowledgement. No state is kept between requests, because each RPC opens
                    // its own MariaDB connection.
                    if ((status & 0x08) != 0) w.EnvChange(18, new byte[0], new byte[0]); // reset connection acknowledged
                    if (type == 0x12) PreLogin(w);
                    else if (type == 0x10) Login(msg, w);
                    else if (type == 0x03) Rpc(msg, w);
                    else if (type == 0x06) w.Done(0xFD, 0x20, 0); // attention: acknowledged
                    else Error(w, new TdsException(40000, "Message type 0x" + type.ToString("X2") + " is not handled by the stand-in: only stored procedure calls are."), 0xFD);
                    Send(0x04, w.ToArray());
                }
        }
        catch (IOException) { }
        catch (Exception e) { Console.Error.WriteLine(e); }
    }

    byte[] ReadMessage(out byte type, out byte status)
    {
        MemoryStream m = new MemoryStream();
        byte[] h = new byte[8];
        type = status = 0;
        do
        {
            if (!ReadFull(h, 8)) return null;
            type = h[0]; status |= h[1]; // the reset flag comes on the first packet, end of message on the last
            int len = (h[2] << 8 | h[3]) - 8;
            byte[] body = new byte[len];
            if (!ReadFull(body, len)) return null;
            m.Write(body, 0, len);
        } while ((h[1] & 0x01) == 0);
        return m.ToArray();
    }

    bool ReadFull(byte[] b, int n)
    {
        for (int o = 0; o < n; )
        {
            int k = net.Read(b, o, n - o);
            if (k <= 0) return false;
            o += k;
        }
        return true;
    }

    void Send(byte type, byte[] data)
    {
        int max = packetSize - 8, id = 1, off = 0;
        do
        {
            int n = Math.Min(max, data.Length - off);
            byte[] p = new byte[n + 8];
            p[0] = type; p[1] = (byte)(off + n >= data.Length ? 1 : 0);
            p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8); p[6] = (byte)id++;
            Buffer.BlockCopy(data, off, p, 8, n);
            net.Write(p, 0, p.Length);
            off += n;
        } while (off < data.Length);
    }

    /// <summary>
    /// Encryption is always answered as not supported, so TLS is never set up, where SQL Server may
    /// offer or require it.
    /// </summary>
    void PreLogin(TdsWriter w)
    {
        // Options VERSION, ENCRYPTION (NOT_SUP), INSTOPT, THREADID, MARS, then the terminator.
        byte[][] data = { new byte[] { 11, 0, 0, 0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
        int off = data.Length * 5 + 1;
        for (int i = 0; i < data.Length; i++)
        {
            w.B((byte)i); w.B((byte)(off >> 8)); w.B((byte)off); w.B(0); w.B((byte)data[i].Length);
            off += data[i].Length;
        }
        w.B(0xFF);
        foreach (byte[] d in data) w.Bytes(d);
    }

    /// <summary>
    /// Unlike SQL Server, this checks no credentials. Only the packet size and the database name
    /// are read from LOGIN7, and the name is echoed back without being looked up.
    /// </summary>
    void Login(byte[] m, TdsWriter w)
    {
        packetSize = BitConverter.ToInt32(m, 8);
        if (packetSize < 512 || packetSize > 32767) packetSize = 4096;
        string db = Encoding.Unicode.GetString(m, BitConverter.ToUInt16(m, 68), BitConverter.ToUInt16(m, 70) * 2);
        if (db.Length == 0) db = Program.Database;
        w.EnvChange(1, db, "master");
        // Every database reports this same fixed collation, whatever its MariaDB settings are.
        w.EnvChange(7, TdsType.Collation, new byte[0]);
        // LOGINACK: interface, the client's TDS version (sent high byte first), program name and version.
        byte[] name = Encoding.Unicode.GetBytes("SqlServer stand-in");
        w.B(0xAD); w.U16(1 + 4 + 1 + name.Length + 4); w.B(1);
        w.B(m[7]); w.B(m[6]); w.B(m[5]); w.B(m[4]);
        w.B((byte)(name.Length / 2)); w.Bytes(name); w.Bytes(new byte[] { 11, 0, 0, 0 });
        w.EnvChange(4, packetSize.ToString(), "4096");
        w.Done(0xFD, 0, 0);
    }

    void Rpc(byte[] m, TdsWriter w)
    {
        long mark = w.Length;
        try
        {
            TdsReader r = new TdsReader(m);
            r.Pos = BitConverter.ToInt32(m, 0); // ALL_HEADERS
            int nameLen = r.U16();
            // Special procedures sent by id become "#" plus the id, so they fail as not found
            // where SQL Server would run them.
            string proc = nameLen == 0xFFFF ? "#" + r.U16() : r.Str(nameLen);
            // Database and owner parts of the name are ignored, so every call goes to the
            // procedure of that name in the one MariaDB database of the connection string.
            proc = proc.Substring(proc.LastIndexOf('.') + 1).Trim('[', ']'); // owner prefix dropped
            r.U16(); // option flags
            List<RpcParam> ps = new List<RpcParam>();
            while (r.Pos < m.Length && m[r.Pos] != 0x80 && m[r.Pos] != 0xFF)
            {
                RpcParam p = new RpcParam { Name = r.Str(r.B()) };
                byte flags = r.B();
                p.Output = (flags & 1) != 0;
                TypeInfo t = r.TypeInfo();
                p.Type = t.Type;
                p.Value = r.Value(t);
                if ((flags & 2) != 0) p.Value = DBNull.Value; // "default": MariaDB has none, so NULL
                ps.Add(p);
            }
            if (Program.Log)
                foreach (RpcParam p in ps)
                {
                    string v = p.Value is byte[] ? "byte[" + ((byte[])p.Value).Length + "]" : p.Value.ToString();
                    Console.Error.WriteLine("   {0} {1} type {2:X2} = {3}", p.Name, p.Output ? "OUT" : "", p.Type, v.Length > 80 ? v.Substring(0, 80) + "..." : v);
                }
            using (MySqlConnection db = new MySqlConnection(Program.ConnectionString))
            {
                db.Open();
                Proc info = Program.GetProc(db, proc);
                if (info == null) throw new TdsException(2812, "Could not find stored procedure '" + proc + "'.");
                MySqlCommand cmd = new MySqlCommand(info.Name, db) { CommandType = CommandType.StoredProcedure };
                Dictionary<string, MySqlParameter> byName = new Dictionary<string, MySqlParameter>(StringComparer.OrdinalIgnoreCase);
                foreach (KeyValuePair<string, string> pp in info.Params)
                {
                    MySqlParameter mp = new MySqlParameter("@" + pp.Key, DBNull.Value);
                    mp.Direction = pp.Value == "OUT" ? ParameterDirection.Output : pp.Value == "INOUT" ? ParameterDirection.InputOutput : ParameterDirection.Input;
                    cmd.Parameters.Add(mp);
                    byName[pp.Key] = mp;
                }
                foreach (RpcParam p in ps)
                {
                    MySqlParameter mp;
                    if (!byName.TryGetValue(p.Name.TrimStart('@'), out mp))
                        throw new TdsException(8145, p.Name + " is not a parameter for procedure " + proc + ".");
                    mp.Value = p.Value;
                }
                using (MySqlDataReader rdr = cmd.ExecuteReader())
                    WriteResults(rdr, w, ref mark);
                MySqlParameter ret;
                // The return status is not a RETURN value as in SQL Server. It comes from a
                // MariaDB parameter named ReturnValue when the procedure has one and it is set;
                // otherwise it is 0.
                w.B(0x79); w.I32(byName.TryGetValue("ReturnValue", out ret) && ret.Value != null && ret.Value != DBNull.Value ? Convert.ToInt32(ret.Value) : 0);
                for (int i = 0; i < ps.Count; i++)
                    if (ps[i].Output)
                    {
                        MySqlParameter mp = byName[ps[i].Name.TrimStart('@')];
                        object v = ToClientType(ps[i].Type, mp.Value);
                        TdsType t = TdsType.For(v == DBNull.Value ? TypeOfTds(ps[i].Type) : v.GetType(), new object[] { v });
                        w.B(0xAC); w.U16(i); w.BVarChar(ps[i].Name); w.B(1); w.I32(0); w.U16(1);
                        t.WriteInfo(w, false); t.WriteValue(w, v);
                    }
                w.Done(0xFE, 0, 0);
            }
        }
        catch (Exception e)
        {
            w.Length = mark;
            Error(w, e, 0xFE);
        }
    }

    static void WriteResults(MySqlDataReader rdr, TdsWriter w, ref long mark)
    {
        do
        {
            if (rdr.FieldCount == 0) continue;
            List<object[]> rows = new List<object[]>();
            while (rdr.Read())
            {
                object[] row = new object[rdr.FieldCount];
                rdr.GetValues(row);
                rows.Add(row);
            }
            TdsType[] cols = new TdsType[rdr.FieldCount];
            for (int c = 0; c < cols.Length; c++)
            {
                object[] vals = new object[rows.Count];
                for (int i = 0; i < rows.Count; i++) vals[i] = rows[i][c];
                cols[c] = TdsType.For(rdr.GetFieldType(c), vals);
            }
            w.B(0x81); w.U16(cols.Length);
            for (int c = 0; c < cols.Length; c++)
            {
                // Every column is flagged nullable, whatever MariaDB reports for it.
                w.I32(0); w.U16(0x0009); // user type; flags: nullable, read/write
                cols[c].WriteInfo(w, true);
                w.BVarChar(rdr.GetName(c));
            }
            foreach (object[] row in rows)
            {
                w.B(0xD1);
                for (int c = 0; c < cols.Length; c++) cols[c].WriteValue(w, row[c]);
            }
            w.Done(0xFF, 0x11, rows.Count); // DONEINPROC: more, count
            mark = w.Length;
        } while (rdr.NextResult());
    }

    static void Error(TdsWriter w, Exception e, byte done)
    {
        if (Program.Log || !(e is MySqlException || e is TdsException)) Console.Error.WriteLine(e);
        int number = e is TdsException ? ((TdsException)e).Number : 50000;
        TdsWriter t = new TdsWriter();
        t.I32(number); t.B(1); t.B(16); t.UsVarChar(e.Message); t.BVarChar("SqlServer stand-in"); t.BVarChar(""); t.I32(1);
        w.B(0xAA); w.U16((int)t.Length); w.Bytes(t.ToArray());
        w.Done(done, 0x02, 0);
    }

    /// <summary>Converts a MariaDB output value to the .NET type of the TDS type the client declared.</summary>
    static object ToClientType(byte tdsType, object v)
    {
        if (v == null || v == DBNull.Value) return DBNull.Value;
        Type t = TypeOfTds(tdsType);
        if (t == typeof(Guid)) return v is Guid ? v : v is byte[] && ((byte[])v).Length == 16 ? new Guid((byte[])v) : new Guid(v is byte[] ? Encoding.ASCII.GetString((byte[])v) : v.ToString());
        if (t == typeof(string)) return v is byte[] ? Encoding.UTF8.GetString((byte[])v) : Convert.ToString(v, CultureInfo.InvariantCulture);
        if (t == typeof(byte[])) return v is byte[] ? v : Encoding.UTF8.GetBytes(v.ToString());
        if (v is byte[]) v = Encoding.ASCII.GetString((byte[])v);
        return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
    }

    static Type TypeOfTds(byte t)
    {
        switch (t)
        {
            case 0x30: case 0x34: case 0x38: case 0x26: return typeof(int);
            case 0x7F: return typeof(long);
            case 0x32: case 0x68: return typeof(bool);
            case 0x24: return typeof(Guid);
            case 0x3A: case 0x3D: case 0x6F: case 0x28: case 0x2A: return typeof(DateTime);
            case 0x3B: case 0x3E: case 0x6D: return typeof(double);
            case 0x37: case 0x3F: case 0x6A: case 0x6C: case 0x3C: case 0x7A: case 0x6E: return typeof(decimal);
            case 0xA5: case 0xAD: case 0x22: case 0x25: case 0x2D: return typeof(byte[]);
            default: return typeof(string);
        }
    }
}

class TdsException : Exception
{
    public int Number;
    public TdsException(int number, string message) : base(message) { Number = number; }
}

class TypeInfo
{
    public byte Type;
    public int Len;
    public byte Scale;
    public byte[] Collation;
    public bool Plp;
}

/// <summary>A type as the stand-in sends it: INTN, BITN, FLTN, GUID, DATETIMN, NVARCHAR(4000), NTEXT, VARBINARY(8000) or IMAGE.</summary>
class TdsType
{
    internal static readonly byte[] Collation = { 0x04, 0x08, 0xD0, 0x00, 0x00 }; // Chinese_PRC_CI_AS: code page 936
    public byte Type;
    public int Len;

    /// <summary>Picks the type for a column of the given .NET type from its values (ints stay int when they fit, long text goes as NTEXT).</summary>
    public static TdsType For(Type t, object[] values)
    {
        if (t == typeof(bool)) return new TdsType { Type = 0x68, Len = 1 };
        if (t == typeof(Guid)) return new TdsType { Type = 0x24, Len = 16 };
        if (t == typeof(DateTime)) return new TdsType { Type = 0x6F, Len = 8 };
        if (t == typeof(float) || t == typeof(double)) return new TdsType { Type = 0x6D, Len = 8 };
        bool integer = t == typeof(sbyte) || t == typeof(byte) || t == typeof(short) || t == typeof(ushort) || t == typeof(int) || t == typeof(uint) || t == typeof(long) || t == typeof(ulong);
        if (integer || t == typeof(decimal))
        {
            int len = 4;
            foreach (object v in values)
            {
                if (v == null || v == DBNull.Value) continue;
                decimal d = Convert.ToDecimal(v);
                // SQL Server would send DECIMAL, but here a column with any fractional or
                // out-of-range value goes as an 8-byte float, so the client reads a double. For
                // example, 2.5 differs from its truncation 2, so the whole column becomes FLTN.
                if (d != decimal.Truncate(d) || d > long.MaxValue || d < long.MinValue) return new TdsType { Type = 0x6D, Len = 8 };
                if (d > int.MaxValue || d < int.MinValue) len = 8;
            }
            return new TdsType { Type = 0x26, Len = len };
        }
        bool bin = t == typeof(byte[]);
        int max = 0;
        foreach (object v in values)
            if (v != null && v != DBNull.Value) max = Math.Max(max, bin ? ((byte[])v).Length : Convert.ToString(v, CultureInfo.InvariantCulture).Length);
        if (bin) return max <= 8000 ? new TdsType { Type = 0xA5, Len = 8000 } : new TdsType { Type = 0x22, Len = int.MaxValue };
        // Text never keeps the column's declared length. It goes as NVARCHAR(4000), or as NTEXT
        // once any row passes 4000 characters.
        return max <= 4000 ? new TdsType { Type = 0xE7, Len = 8000 } : new TdsType { Type = 0x63, Len = int.MaxValue - 1 };
    }

    public void WriteInfo(TdsWriter w, bool column)
    {
        w.B(Type);
        if (Type == 0xE7 || Type == 0xA5) w.U16(Len);
        else if (Type == 0x63 || Type == 0x22) w.I32(Len);
        else w.B((byte)Len);
        if (Type == 0xE7 || Type == 0x63) w.Bytes(Collation);
        if (column && (Type == 0x63 || Type == 0x22)) w.B(0); // table name: no parts
    }

    public void WriteValue(TdsWriter w, object v)
    {
        bool isNull = v == null || v == DBNull.Value;
        switch (Type)
        {
            case 0xE7:
            case 0xA5:
                if (isNull) { w.U16(0xFFFF); return; }
                byte[] b = Type == 0xA5 ? (byte[])v : Encoding.Unicode.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture));
                w.U16(b.Length); w.Bytes(b);
                return;
            case 0x63:
            case 0x22:
                if (isNull) { w.B(0); return; }
                byte[] l = Type == 0x22 ? (byte[])v : Encoding.Unicode.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture));
                w.B(16); w.Bytes(new byte[16]); w.Bytes(new byte[8]); // text pointer and timestamp
                w.I32(l.Length); w.Bytes(l);
                return;
        }
        if (isNull) { w.B(0); return; }
        w.B((byte)Len);
        switch (Type)
        {
            case 0x68: w.B((byte)(Convert.ToBoolean(v) ? 1 : 0)); break;
            case 0x24: w.Bytes(((Guid)v).ToByteArray()); break;
            case 0x6D: w.Bytes(BitConverter.GetBytes(Convert.ToDouble(v))); break;
            case 0x26: if (Len == 4) w.I32(Convert.ToInt32(v)); else w.Bytes(BitConverter.GetBytes(Convert.ToInt64(v))); break;
            case 0x6F:
                DateTime d = (DateTime)v;
                int days = (d.Date - new DateTime(1900, 1, 1)).Days;
                long t = (long)Math.Round(d.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
                if (t >= 300L * 86400) { days++; t = 0; }
                w.I32(days); w.I32((int)t);
                break;
        }
    }
}

class TdsWriter
{
    readonly MemoryStream m = new MemoryStream();
    public long Length { get { return m.Length; } set { m.SetLength(value); m.Position = value; } }
    public void B(byte b) { m.WriteByte(b); }
    public void Bytes(byte[] b) { m.Write(b, 0, b.Length); }
    public void U16(int v) { B((byte)v); B((byte)(v >> 8)); }
    public void I32(int v) { Bytes(BitConverter.GetBytes(v)); }
    public void BVarChar(string s) { B((byte)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public void UsVarChar(string s) { U16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public byte[] ToArray() { return m.ToArray(); }

    public void Done(byte token, int status, long count)
    {
        B(token); U16(status); U16(0); Bytes(BitConverter.GetBytes(count));
    }

    public void EnvChange(byte type, string newValue, string oldValue)
    {
        B(0xE3); U16(3 + 2 * (newValue.Length + oldValue.Length)); B(type); BVarChar(newValue); BVarChar(oldValue);
    }

    public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
    {
        B(0xE3); U16(3 + newValue.Length + oldValue.Length); B(type);
        B((byte)newValue.Length); Bytes(newValue); B((byte)oldValue.Length); Bytes(oldValue);
    }
}

/// <summary>Reads the parts of an RPC request: names, TYPE_INFO and parameter values.</summary>
class TdsReader
{
    readonly byte[] m;
    public int Pos;
    public TdsReader(byte[] b) { m = b; }
    public byte B() { return m[Pos++]; }
    public int U16() { Pos += 2; return BitConverter.ToUInt16(m, Pos - 2); }
    public int I32() { Pos += 4; return BitConverter.ToInt32(m, Pos - 4); }
    public byte[] Bytes(int n) { byte[] b = new byte[n]; Buffer.BlockCopy(m, Pos, b, 0, n); Pos += n; return b; }
    public string Str(int chars) { Pos += chars * 2; return Encoding.Unicode.GetString(m, Pos - chars * 2, chars * 2); }

    public TypeInfo TypeInfo()
    {
        TypeInfo t = new TypeInfo { Type = B() };
        switch (t.Type)
        {
            case 0x1F: case 0x30: case 0x32: case 0x34: case 0x38: case 0x7F: case 0x3B: case 0x3E: case 0x3D: case 0x3A: case 0x3C: case 0x7A:
                return t; // fixed length
            case 0xA7: case 0xAF: case 0xE7: case 0xEF: case 0xA5: case 0xAD:
                t.Len = U16(); t.Plp = t.Len == 0xFFFF; break;
            case 0x23: case 0x63: case 0x22:
                t.Len = I32(); break;
            case 0x28:
                break;
            case 0x29: case 0x2A: case 0x2B:
                t.Scale = B(); break;
            case 0x37: case 0x3F: case 0x6A: case 0x6C:
                t.Len = B(); B(); t.Scale = B(); break;
            default:
                t.Len = B(); break;
        }
        if (t.Type == 0xA7 || t.Type == 0xAF || t.Type == 0xE7 || t.Type == 0xEF || t.Type == 0x23 || t.Type == 0x63) t.Collation = Bytes(5);
        return t;
    }

    public object Value(TypeInfo t)
    {
        int len;
        switch (t.Type)
        {
            case 0x1F: return DBNull.Value;
            case 0x30: return (int)B();
            case 0x32: return B() != 0;
            case 0x34: Pos += 2; return (int)BitConverter.ToInt16(m, Pos - 2);
            case 0x38: return I32();
            case 0x7F: Pos += 8; return BitConverter.ToInt64(m, Pos - 8);
            case 0x3B: Pos += 4; return (double)BitConverter.ToSingle(m, Pos - 4);
            case 0x3E: Pos += 8; return BitConverter.ToDouble(m, Pos - 8);
            case 0x3D: return DateTimeValue(8);
            case 0x3A: return DateTimeValue(4);
            case 0xA7: case 0xAF: case 0xE7: case 0xEF: case 0xA5: case 0xAD:
                byte[] b;
                if (t.Plp) b = Plp();
                else { len = U16(); b = len == 0xFFFF ? null : Bytes(len); }
                return Decode(t, b);
            case 0x23: case 0x63: case 0x22:
                len = I32();
                return Decode(t, len == -1 ? null : Bytes(len));
        }
        len = B();
        if (len == 0) return DBNull.Value;
        switch (t.Type)
        {
            case 0x26: Pos += len; return len == 8 ? (object)BitConverter.ToInt64(m, Pos - 8) : len == 4 ? BitConverter.ToInt32(m, Pos - 4) : len == 2 ? BitConverter.ToInt16(m, Pos - 2) : (int)m[Pos - 1];
            case 0x68: return B() != 0;
            case 0x6D: Pos += len; return len == 8 ? BitConverter.ToDouble(m, Pos - 8) : BitConverter.ToSingle(m, Pos - 4);
            case 0x24: return new Guid(Bytes(16));
            case 0x6F: return DateTimeValue(len);
            case 0x37: case 0x3F: case 0x6A: case 0x6C:
                bool positive = B() == 1;
                BigInteger i = new BigInteger(Bytes(len - 1), true);
                decimal d = (decimal)i;
                for (int k = 0; k < t.Scale; k++) d /= 10;
                return positive ? d : -d;
        }
        throw new TdsException(8016, "Parameter type 0x" + t.Type.ToString("X2") + " is not handled by the stand-in.");
    }

    object DateTimeValue(int len)
    {
        DateTime b = new DateTime(1900, 1, 1);
        if (len == 4) return b.AddDays(U16()).AddMinutes(U16());
        int days = I32();
        uint t = (uint)I32();
        return b.AddDays(days).AddMilliseconds(Math.Round(t * 10 / 3.0));
    }

    byte[] Plp()
    {
        Pos += 8;
        if (BitConverter.ToUInt64(m, Pos - 8) == ulong.MaxValue) return null;
        MemoryStream s = new MemoryStream();
        for (int n; (n = I32()) != 0; ) s.Write(Bytes(n), 0, n);
        return s.ToArray();
    }

    static object Decode(TypeInfo t, byte[] b)
    {
        if (b == null) return DBNull.Value;
        switch (t.Type)
        {
            case 0xE7: case 0xEF: case 0x63: return Encoding.Unicode.GetString(b);
            case 0xA5: case 0xAD: case 0x22: return b;
        }
        return CodePage(t.Collation).GetString(b);
    }

    /// <summary>The code page of a collation: from its sort id, else from its LCID.</summary>
    static Encoding CodePage(byte[] c)
    {
        int lcid = c[0] | c[1] << 8 | (c[2] & 0x0F) << 16;
        try { return Encoding.GetEncoding(c[4] != 0 ? 1252 : new CultureInfo(lcid).TextInfo.ANSICodePage); }
        catch (Exception) { return Encoding.GetEncoding(1252); }
    }
}
