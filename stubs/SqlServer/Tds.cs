// Stand-in for SQL Server: a TDS listener that hands every request on to PostgreSQL.
// This file: reading request payloads and writing the response token stream (MS-TDS, TDS 7.4).
using System.Text;

namespace SqlServerStandIn;

/// <summary>The kinds of values the stand-in sends and receives.</summary>
public enum ColKind { Int, BigInt, Bit, Float, DateTime, String }

public sealed record Column(string Name, ColKind Kind, string PgType);

public sealed record ResultSet(Column[] Columns, List<object?[]> Rows);

/// <summary>Reads the little-endian fields of a request payload.</summary>
public sealed class TdsReader(byte[] data)
{
    public int Pos { get; private set; }
    public bool End => Pos >= data.Length;

    public byte Peek() => data[Pos];
    public byte Byte() => data[Pos++];
    public ushort U16() { ushort v = BitConverter.ToUInt16(data, Pos); Pos += 2; return v; }
    public int I32() { int v = BitConverter.ToInt32(data, Pos); Pos += 4; return v; }
    public long I64() { long v = BitConverter.ToInt64(data, Pos); Pos += 8; return v; }
    public double F64() { double v = BitConverter.ToDouble(data, Pos); Pos += 8; return v; }
    public void Skip(int n) => Pos += n;
    public byte[] Bytes(int n) { byte[] v = data[Pos..(Pos + n)]; Pos += n; return v; }
    public string Unicode(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));
    public string BVarChar() => Unicode(Byte());

    /// <summary>ALL_HEADERS opens every SQL batch and RPC request: its first DWORD is its whole length.</summary>
    public void SkipAllHeaders() => Skip(BitConverter.ToInt32(data, Pos));

    /// <summary>A partially length-prefixed value (varchar(max) and the like); null for PLP_NULL.</summary>
    public byte[]? Plp()
    {
        if ((ulong)I64() == ulong.MaxValue) return null;
        var value = new MemoryStream();
        for (int chunk = I32(); chunk != 0; chunk = I32()) value.Write(Bytes(chunk));
        return value.ToArray();
    }
}

/// <summary>Builds the token stream of one response; the session cuts it into packets.</summary>
public sealed class TdsWriter
{
    public const byte TokDone = 0xFD, TokDoneProc = 0xFE, TokDoneInProc = 0xFF;
    public const ushort DoneFinal = 0, DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttn = 0x20;

    /// <summary>Chinese_PRC_CI_AS: LCID 0x0804 with ignore case/kana/width, which makes the client use code page 936.</summary>
    static readonly byte[] Collation = [0x04, 0x08, 0xD0, 0x00, 0x00];
    static readonly DateTime SqlEpoch = new(1900, 1, 1);

    readonly MemoryStream ms = new();
    readonly BinaryWriter w;

    public TdsWriter() => w = new BinaryWriter(ms, Encoding.Unicode);

    public byte[] ToArray() => ms.ToArray();

    public void Raw(byte[] bytes) => w.Write(bytes);

    static void BVarChar(BinaryWriter w, string s)
    {
        if (s.Length > 255) s = s[..255];
        w.Write((byte)s.Length);
        w.Write(Encoding.Unicode.GetBytes(s));
    }

    /// <summary>A token whose body is prefixed by its USHORT length.</summary>
    void Token(byte token, Action<BinaryWriter> body)
    {
        var buf = new MemoryStream();
        body(new BinaryWriter(buf));
        w.Write(token);
        w.Write((ushort)buf.Length);
        w.Write(buf.ToArray());
    }

    public void LoginAck() => Token(0xAD, b =>
    {
        b.Write((byte)1);                        // interface: SQL_TSQL
        b.Write(new byte[] { 0x74, 0, 0, 4 });   // TDS 7.4
        BVarChar(b, "Microsoft SQL Server");
        // Always announces TDS 7.4 and SQL Server 11.0.3128, whatever the client asked for, while
        // a real server reports its own build and may answer with an older TDS version.
        b.Write(new byte[] { 11, 0, 0x0C, 0x38 }); // 11.0.3128
    });

    public void EnvChange(byte type, string newValue, string oldValue) => Token(0xE3, b =>
    {
        b.Write(type);
        BVarChar(b, newValue);
        BVarChar(b, oldValue);
    });

    public void EnvChangeCollation() => Token(0xE3, b =>
    {
        b.Write((byte)7);
        b.Write((byte)Collation.Length);
        b.Write(Collation);
        b.Write((byte)0);
    });

    public void Error(int number, byte state, byte severity, string message, string proc = "") => Token(0xAA, b =>
    {
        if (message.Length > 4000) message = message[..4000];
        b.Write(number);
        b.Write(state);
        b.Write(severity);
        b.Write((ushort)message.Length);
        b.Write(Encoding.Unicode.GetBytes(message));
        // The server name is always the fixed text SqlServer and the line always 1, where SQL
        // Server sends its instance name and the line that failed.
        BVarChar(b, "SqlServer");
        BVarChar(b, proc);
        b.Write(1);                              // line number
    });

    public void Done(byte token, ushort status, long count)
    {
        w.Write(token);
        w.Write(status);
        w.Write((ushort)0);                      // current command
        w.Write(count);
    }

    public void ReturnStatus(int value)
    {
        w.Write((byte)0x79);
        w.Write(value);
    }

    public void ReturnValue(int ordinal, string name, ColKind kind, object? value)
    {
        w.Write((byte)0xAC);
        w.Write((ushort)ordinal);
        BVarChar(w, name);
        w.Write((byte)1);                        // output parameter
        w.Write(0);                              // user type
        w.Write((ushort)1);                      // nullable
        TypeInfo(kind);
        Value(kind, value);
    }

    /// <summary>COLMETADATA, a ROW for each row, then DONE/DONEINPROC with the row count.</summary>
    public void Result(ResultSet rs, byte doneToken, bool more)
    {
        w.Write((byte)0x81);
        w.Write((ushort)rs.Columns.Length);
        foreach (Column c in rs.Columns)
        {
            w.Write(0);                          // user type
            // Every column is declared nullable, whereas SQL Server flags each column as its
            // definition says.
            w.Write((ushort)1);                  // nullable
            TypeInfo(c.Kind);
            BVarChar(w, c.Name);
        }
        foreach (object?[] row in rs.Rows)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < row.Length; i++) Value(rs.Columns[i].Kind, row[i]);
        }
        Done(doneToken, (ushort)(DoneCount | (more ? DoneMore : 0)), rs.Rows.Count);
    }

    void TypeInfo(ColKind kind)
    {
        switch (kind)
        {
            case ColKind.Int: w.Write((byte)0x26); w.Write((byte)4); break;      // INTN
            case ColKind.BigInt: w.Write((byte)0x26); w.Write((byte)8); break;
            case ColKind.Bit: w.Write((byte)0x68); w.Write((byte)1); break;      // BITN
            case ColKind.Float: w.Write((byte)0x6D); w.Write((byte)8); break;    // FLTN
            case ColKind.DateTime: w.Write((byte)0x6F); w.Write((byte)8); break; // DATETIMN
            // All text, and any kind not listed above, goes out as NVARCHAR(MAX), where SQL Server
            // sends the column's own type and length.
            default:                                                             // NVARCHAR(MAX)
                w.Write((byte)0xE7);
                w.Write((ushort)0xFFFF);
                w.Write(Collation);
                break;
        }
    }

    void Value(ColKind kind, object? value)
    {
        if (value is null or DBNull)
        {
            if (kind == ColKind.String) w.Write(ulong.MaxValue); // PLP_NULL
            else w.Write((byte)0);
            return;
        }
        switch (kind)
        {
            case ColKind.Int: w.Write((byte)4); w.Write(Convert.ToInt32(value)); break;
            case ColKind.BigInt: w.Write((byte)8); w.Write(Convert.ToInt64(value)); break;
            case ColKind.Bit: w.Write((byte)1); w.Write(Convert.ToBoolean(value) ? (byte)1 : (byte)0); break;
            case ColKind.Float: w.Write((byte)8); w.Write(Convert.ToDouble(value)); break;
            case ColKind.DateTime:
                DateTime t = value switch
                {
                    DateTimeOffset o => o.LocalDateTime,
                    DateTime { Kind: DateTimeKind.Utc } u => u.ToLocalTime(),
                    _ => Convert.ToDateTime(value),
                };
                w.Write((byte)8);
                w.Write((t.Date - SqlEpoch).Days);
                w.Write((uint)Math.Min(Math.Round(t.TimeOfDay.TotalMilliseconds * 0.3), 300 * 86400 - 1));
                break;
            default:
                byte[] bytes = Encoding.Unicode.GetBytes(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) ?? "");
                w.Write((ulong)bytes.Length);
                if (bytes.Length > 0) { w.Write(bytes.Length); w.Write(bytes); }
                w.Write(0);                      // PLP terminator
                break;
        }
    }
}
