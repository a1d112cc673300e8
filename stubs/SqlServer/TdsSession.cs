// Stand-in for SQL Server: a TDS listener that hands every request on to PostgreSQL.
// This file: one client connection, with its own PostgreSQL connection.
using System.Data;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStandIn;

public sealed partial class TdsSession(TcpClient client, string pgHost, int pgPort, int spid)
{
    const byte PktBatch = 0x01, PktRpc = 0x03, PktReply = 0x04, PktAttention = 0x06, PktLogin = 0x10, PktPrelogin = 0x12;

    static readonly Encoding Gbk = Encoding.GetEncoding(936);
    static readonly bool Trace = Environment.GetEnvironmentVariable("SQLSERVER_TRACE") == "1";

    readonly NetworkStream stream = client.GetStream();
    NpgsqlConnection? pg;
    int packetSize = 4096;

    /// <summary>A parameter of an RPC request.</summary>
    sealed record Param(string Name, bool Output, ColKind Kind, object? Value);

    public async Task RunAsync()
    {
        try
        {
            while (await ReadMessageAsync() is var (type, payload))
            {
                var reply = new TdsWriter();
                bool keepOpen = true;
                switch (type)
                {
                    case PktPrelogin: Prelogin(reply); break;
                    case PktLogin: keepOpen = await LoginAsync(payload, reply); break;
                    case PktBatch when pg != null: await BatchAsync(payload, reply); break;
                    case PktRpc when pg != null: await RpcAsync(payload, reply); break;
                    // Nothing runs between requests, so the attention is only acknowledged. SQL
                    // Server instead cancels the request that is still running.
                    case PktAttention: reply.Done(TdsWriter.TokDone, TdsWriter.DoneAttn, 0); break;
                    default: throw new InvalidDataException($"unexpected packet type 0x{type:X2}");
                }
                await SendAsync(reply.ToArray());
                // A refused login, or a PostgreSQL connection that broke: the client's pool then drops this connection.
                if (!keepOpen || pg is { State: not ConnectionState.Open }) break;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine($"[{spid}] connection dropped: {e.Message}");
        }
        finally
        {
            pg?.Dispose();
            client.Dispose();
        }
    }

    /// <summary>Reads packets up to the one marked end-of-message; null when the client has gone.
    /// The header's status may also carry the reset-connection bits of a pooled connection: nothing to do for them.</summary>
    async Task<(byte Type, byte[] Payload)?> ReadMessageAsync()
    {
        var header = new byte[8];
        var body = new MemoryStream();
        while (true)
        {
            if (await stream.ReadAtLeastAsync(header, 8, false) < 8) return null;
            var part = new byte[(header[2] << 8 | header[3]) - 8];
            if (await stream.ReadAtLeastAsync(part, part.Length, false) < part.Length) return null;
            body.Write(part);
            if ((header[1] & 0x01) != 0) break;
        }
        if (Trace) Console.WriteLine($"[{spid}] <- 0x{header[0]:X2} {Convert.ToHexString(body.ToArray())}");
        return (header[0], body.ToArray());
    }

    async Task SendAsync(byte[] data)
    {
        var output = new MemoryStream();
        int offset = 0;
        byte packetId = 1;
        do
        {
            int n = Math.Min(packetSize - 8, data.Length - offset);
            bool last = offset + n == data.Length;
            output.Write([PktReply, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), (byte)(spid >> 8), (byte)spid, packetId++, 0]);
            output.Write(data, offset, n);
            offset += n;
        } while (offset < data.Length);
        await stream.WriteAsync(output.ToArray());
    }

    /// <summary>VERSION, ENCRYPTION = NOT_SUP (so no TLS follows), INSTOPT, MARS off.</summary>
    static void Prelogin(TdsWriter reply)
    {
        const int options = 4, start = options * 5 + 1;
        reply.Raw([
            0, 0, start, 0, 6,            // option, offset, length (big-endian)
            1, 0, start + 6, 0, 1,
            2, 0, start + 7, 0, 1,
            4, 0, start + 8, 0, 1,
            0xFF,
            11, 0, 0x0C, 0x38, 0, 0,      // version 11.0.3128
            2,                            // encryption: NOT_SUP
            0,                            // instance: ok
            0,                            // MARS: off
        ]);
    }

    /// <summary>LOGIN7: PostgreSQL decides on the user, password and database.</summary>
    async Task<bool> LoginAsync(byte[] p, TdsWriter reply)
    {
        string Field(int at) => Encoding.Unicode.GetString(p, BitConverter.ToUInt16(p, at), BitConverter.ToUInt16(p, at + 2) * 2);
        string user = Field(40), database = Field(68);
        int pwAt = BitConverter.ToUInt16(p, 44);
        byte[] pw = p[pwAt..(pwAt + BitConverter.ToUInt16(p, 46) * 2)];
        for (int i = 0; i < pw.Length; i++) // each byte: XOR 0xA5, then swap nibbles
        {
            int b = pw[i] ^ 0xA5;
            pw[i] = (byte)(b << 4 | b >> 4);
        }
        // User, password and database are checked by PostgreSQL. An empty database name becomes
        // the user's name, where SQL Server would use the login's default database.
        var csb = new NpgsqlConnectionStringBuilder
        {
            Host = pgHost, Port = pgPort, Username = user, Password = Encoding.Unicode.GetString(pw),
            Database = database == "" ? user : database, Pooling = false, ApplicationName = "SqlServer stand-in",
        };
        try
        {
            pg = new NpgsqlConnection(csb.ConnectionString);
            await pg.OpenAsync();
        }
        catch (Exception e) when (e is NpgsqlException or ArgumentException)
        {
            Console.WriteLine($"[{spid}] login refused for {user}: {e.Message}");
            pg?.Dispose();
            pg = null;
            reply.Error(18456, 1, 14, $"Login failed for user '{user}'. {Message(e)}");
            reply.Done(TdsWriter.TokDone, TdsWriter.DoneError, 0);
            return false;
        }
        packetSize = Math.Clamp(BitConverter.ToInt32(p, 8), 512, 32767); // the login reply fits in one packet of any size
        reply.LoginAck();
        reply.EnvChange(1, pg.Database, "master");
        reply.EnvChange(4, packetSize.ToString(), "4096");
        reply.EnvChangeCollation();
        reply.Done(TdsWriter.TokDone, TdsWriter.DoneFinal, 0);
        return true;
    }

    /// <summary>SQL batch: the text runs as it is (autocommit); rows and row counts go back.</summary>
    async Task BatchAsync(byte[] p, TdsWriter reply)
    {
        var rd = new TdsReader(p);
        rd.SkipAllHeaders();
        string sql = Encoding.Unicode.GetString(p, rd.Pos, p.Length - rd.Pos);
        if (Trace) Console.WriteLine($"[{spid}] batch: {sql}");
        try
        {
            var sets = new List<ResultSet>();
            int affected;
            // The text goes to PostgreSQL unchanged, so it has to be PostgreSQL syntax; SQL Server
            // would parse it as T-SQL.
            await using (var cmd = new NpgsqlCommand(sql, pg))
            await using (var reader = await cmd.ExecuteReaderAsync())
            {
                do
                {
                    if (reader.FieldCount > 0) sets.Add(await ReadResultAsync(reader));
                } while (await reader.NextResultAsync());
                affected = reader.RecordsAffected;
            }
            // SQL Server sends a DONE for each statement. Here there is one DONE for each result
            // set, or a single DONE for the whole batch when no set has columns.
            for (int i = 0; i < sets.Count; i++) reply.Result(sets[i], TdsWriter.TokDone, i < sets.Count - 1);
            if (sets.Count == 0) reply.Done(TdsWriter.TokDone, affected >= 0 ? TdsWriter.DoneCount : TdsWriter.DoneFinal, Math.Max(affected, 0));
        }
        catch (Exception e)
        {
            // Every failure is reported as error 50000, where SQL Server sends the number of the
            // particular error.
            reply.Error(50000, 1, Severity, Message(e));
            reply.Done(TdsWriter.TokDone, TdsWriter.DoneError, 0);
        }
    }

    /// <summary>RPC: each procedure call (one, unless batched with 0xFF) becomes a call of the PostgreSQL function;
    /// sp_executesql runs its statement.</summary>
    async Task RpcAsync(byte[] p, TdsWriter reply)
    {
        var rd = new TdsReader(p);
        rd.SkipAllHeaders();
        while (!rd.End)
        {
            ushort nameLength = rd.U16();
            string proc = nameLength == 0xFFFF ? $"sp_id_{rd.U16()}" : rd.Unicode(nameLength);
            rd.U16(); // option flags
            var ps = new List<Param>();
            try
            {
                while (!rd.End && rd.Peek() is not (0xFF or 0xFE)) ps.Add(ReadParam(rd));
            }
            catch (NotSupportedException e)
            {
                reply.Error(50000, 1, 16, e.Message, proc);
                reply.Done(TdsWriter.TokDoneProc, TdsWriter.DoneError, 0);
                return;
            }
            bool more = !rd.End;
            if (more) rd.Byte();
            // Only sp_executesql is handled as SQL Server would handle it. Any other system
            // procedure sent by number, such as sp_prepare, becomes a call of a PostgreSQL
            // function named sp_id_N.
            await (proc is "sp_id_10" or "sp_executesql" ? ExecuteSqlAsync(ps, reply, more) : CallAsync(proc, ps, reply, more));
        }
    }

    /// <summary>sp_executesql (procedure 10), which SqlClient sends for a text command with parameters: the
    /// statement runs with each declared @name as $1, $2..., in the order the values follow it.</summary>
    async Task ExecuteSqlAsync(List<Param> ps, TdsWriter reply, bool more)
    {
        var values = ps.Skip(2).ToList();
        string sql = ParamName().Replace((string)ps[0].Value!, m =>
            values.FindIndex(x => string.Equals(x.Name, m.Value, StringComparison.OrdinalIgnoreCase)) is var i and >= 0 ? $"${i + 1}" : m.Value);
        if (Trace) Console.WriteLine($"[{spid}] sp_executesql: {sql} ({string.Join(", ", values)})");
        try
        {
            await using var cmd = new NpgsqlCommand(sql, pg);
            foreach (Param x in values) cmd.Parameters.Add(new NpgsqlParameter { Value = x.Value ?? DBNull.Value, NpgsqlDbType = PgType(x.Kind) });
            // The statement runs without reading rows, so a SELECT through sp_executesql returns
            // no result set here, unlike SQL Server.
            int affected = await cmd.ExecuteNonQueryAsync();
            reply.Done(TdsWriter.TokDoneInProc, (ushort)(TdsWriter.DoneCount | TdsWriter.DoneMore), Math.Max(affected, 0));
            reply.ReturnStatus(0);
            // Output parameters of sp_executesql get no return values here, while SQL Server sends
            // one for each.
            reply.Done(TdsWriter.TokDoneProc, more ? TdsWriter.DoneMore : TdsWriter.DoneFinal, 0);
        }
        catch (Exception e)
        {
            reply.Error(50000, 1, Severity, Message(e), "sp_executesql");
            reply.Done(TdsWriter.TokDoneProc, (ushort)(TdsWriter.DoneError | (more ? TdsWriter.DoneMore : 0)), 0);
        }
    }

    static Param ReadParam(TdsReader rd)
    {
        string name = rd.BVarChar();
        bool output = (rd.Byte() & 0x01) != 0;
        byte type = rd.Byte();
        switch (type)
        {
            case 0x26: // INTN
                rd.Byte();
                int n = rd.Byte();
                return n == 8 ? new(name, output, ColKind.BigInt, rd.I64())
                    : new(name, output, ColKind.Int, n switch { 0 => null, 1 => rd.Byte(), 2 => (short)rd.U16(), _ => rd.I32() });
            case 0x68: // BITN
                rd.Byte();
                return new(name, output, ColKind.Bit, rd.Byte() == 0 ? null : rd.Byte() != 0);
            case 0x6D: // FLTN
                rd.Byte();
                int f = rd.Byte();
                return new(name, output, ColKind.Float, f switch { 0 => null, 4 => BitConverter.ToSingle(rd.Bytes(4)), _ => rd.F64() });
            case 0x6F: // DATETIMN
                rd.Byte();
                int d = rd.Byte();
                DateTime epoch = new(1900, 1, 1);
                object? t = d switch
                {
                    0 => null,
                    4 => epoch.AddDays(rd.U16()).AddMinutes(rd.U16()),
                    _ => epoch.AddDays(rd.I32()).AddMilliseconds((uint)rd.I32() / 0.3),
                };
                return new(name, output, ColKind.DateTime, t);
            case 0xA7 or 0xAF or 0xE7 or 0xEF: // BIGVARCHAR, BIGCHAR, NVARCHAR, NCHAR
            {
                Encoding enc = type is 0xE7 or 0xEF ? Encoding.Unicode : Gbk;
                ushort max = rd.U16();
                rd.Skip(5); // collation
                byte[]? bytes;
                if (max == 0xFFFF) bytes = rd.Plp();
                else bytes = rd.U16() is var len and not 0xFFFF ? rd.Bytes(len) : null;
                return new(name, output, ColKind.String, bytes == null ? null : enc.GetString(bytes));
            }
            case 0x23 or 0x63: // TEXT, NTEXT
            {
                Encoding enc = type == 0x63 ? Encoding.Unicode : Gbk;
                rd.I32();   // max length
                rd.Skip(5); // collation
                int len = rd.I32();
                return new(name, output, ColKind.String, len == -1 ? null : enc.GetString(rd.Bytes(len)));
            }
            default:
                // Only integer, bit, float, datetime and text types are read. Parameters such as
                // decimal, varbinary or uniqueidentifier, which SQL Server accepts, end the
                // request with an error.
                throw new NotSupportedException($"the SQL Server stand-in does not take parameters of TDS type 0x{type:X2} ({name})");
        }
    }

    /// <summary>select * from proc(name => $1, ...) in one transaction; refcursors are fetched, output parameters
    /// take the result columns of their names.</summary>
    async Task CallAsync(string proc, List<Param> ps, TdsWriter reply, bool more)
    {
        if (Trace) Console.WriteLine($"[{spid}] rpc {proc}({string.Join(", ", ps)})");
        await using NpgsqlTransaction tx = await pg!.BeginTransactionAsync();
        try
        {
            var inputs = ps.Where(x => !x.Output).ToList();
            string args = string.Join(", ", inputs.Select((x, i) => x.Name == "" ? $"${i + 1}" : $"{Identifier(x.Name)} => ${i + 1}"));
            string function = string.Join(".", proc.Split(';')[0].Split('.').Select(Identifier));
            ResultSet rs;
            await using (var cmd = new NpgsqlCommand($"select * from {function}({args})", pg, tx))
            {
                foreach (Param x in inputs) cmd.Parameters.Add(new NpgsqlParameter { Value = x.Value ?? DBNull.Value, NpgsqlDbType = PgType(x.Kind) });
                await using var reader = await cmd.ExecuteReaderAsync();
                rs = await ReadResultAsync(reader);
            }

            var outputs = ps.Select((x, i) => (Param: x, Ordinal: i)).Where(x => x.Param.Output).ToList();
            int ColumnOf(Param x) => Array.FindIndex(rs.Columns, c => string.Equals(c.Name, x.Name.TrimStart('@'), StringComparison.OrdinalIgnoreCase));
            var sets = new List<ResultSet>();
            if (rs.Columns.Length > 0 && rs.Columns.All(c => c.PgType == "refcursor"))
            {
                foreach (object?[] row in rs.Rows)
                foreach (string cursor in row.OfType<string>())
                {
                    await using var fetch = new NpgsqlCommand($"fetch all from \"{cursor.Replace("\"", "\"\"")}\"", pg, tx);
                    await using var reader = await fetch.ExecuteReaderAsync();
                    sets.Add(await ReadResultAsync(reader));
                }
            }
            else if (rs.Columns is not [{ PgType: "void" }]
                     && !(outputs.Count > 0 && Enumerable.Range(0, rs.Columns.Length).All(i => outputs.Any(o => ColumnOf(o.Param) == i))))
            {
                sets.Add(rs);
            }
            await tx.CommitAsync();

            foreach (ResultSet set in sets) reply.Result(set, TdsWriter.TokDoneInProc, true);
            // The return status is always 0, where a SQL Server procedure returns the value of its
            // RETURN statement.
            reply.ReturnStatus(0);
            foreach (var (x, ordinal) in outputs)
            {
                int i = ColumnOf(x);
                // An output parameter takes the value of its like-named column in the first result
                // row, or null if there is no such column or row. SQL Server procedures set their
                // output parameters themselves.
                reply.ReturnValue(ordinal, x.Name, i < 0 ? x.Kind : rs.Columns[i].Kind, i < 0 || rs.Rows.Count == 0 ? null : rs.Rows[0][i]);
            }
            reply.Done(TdsWriter.TokDoneProc, more ? TdsWriter.DoneMore : TdsWriter.DoneFinal, 0);
        }
        catch (Exception e)
        {
            if (Trace) Console.WriteLine($"[{spid}] error: {e}");
            try { await tx.RollbackAsync(); } catch (Exception) { /* the connection is gone: nothing to roll back */ }
            reply.Error(50000, 1, Severity, Message(e), proc);
            reply.Done(TdsWriter.TokDoneProc, (ushort)(TdsWriter.DoneError | (more ? TdsWriter.DoneMore : 0)), 0);
        }
    }

    /// <summary>Reads the current result of the reader whole, so that the connection is free for FETCH.</summary>
    static async Task<ResultSet> ReadResultAsync(NpgsqlDataReader reader)
    {
        var columns = new Column[reader.FieldCount];
        for (int i = 0; i < columns.Length; i++)
        {
            string pgType = reader.GetDataTypeName(i);
            columns[i] = new Column(reader.GetName(i), pgType == "void" ? ColKind.String : KindOf(reader.GetFieldType(i)), pgType);
        }
        var rows = new List<object?[]>();
        while (await reader.ReadAsync())
        {
            var row = new object?[columns.Length];
            for (int i = 0; i < row.Length; i++) row[i] = columns[i].PgType == "void" || reader.IsDBNull(i) ? null : reader.GetValue(i);
            rows.Add(row);
        }
        return new ResultSet(columns, rows);
    }

    static ColKind KindOf(Type t) =>
        t == typeof(int) || t == typeof(short) || t == typeof(byte) ? ColKind.Int
        : t == typeof(long) ? ColKind.BigInt
        : t == typeof(bool) ? ColKind.Bit
        : t == typeof(double) || t == typeof(float) || t == typeof(decimal) ? ColKind.Float
        : t == typeof(DateTime) || t == typeof(DateTimeOffset) ? ColKind.DateTime
        : ColKind.String;

    /// <summary>Strings go as PostgreSQL's unknown, so that the function's declared type (varchar, text, int, date...) decides.</summary>
    static NpgsqlDbType PgType(ColKind kind) => kind switch
    {
        ColKind.Int => NpgsqlDbType.Integer,
        ColKind.BigInt => NpgsqlDbType.Bigint,
        ColKind.Bit => NpgsqlDbType.Boolean,
        ColKind.Float => NpgsqlDbType.Double,
        ColKind.DateTime => NpgsqlDbType.Timestamp,
        _ => NpgsqlDbType.Unknown,
    };

    /// <summary>@Mech_ID becomes Mech_ID, left unquoted so that PostgreSQL folds it to lower case like the function's own names.</summary>
    static string Identifier(string name)
    {
        string id = name.TrimStart('@').Trim('[', ']');
        if (!IdentifierPattern().IsMatch(id)) throw new ArgumentException($"not a plain name: {name}");
        return id;
    }

    [GeneratedRegex("^[A-Za-z_][A-Za-z0-9_$]*$")]
    private static partial Regex IdentifierPattern();

    [GeneratedRegex("@[A-Za-z_][A-Za-z0-9_]*")]
    private static partial Regex ParamName();

    /// <summary>16, or 20 when the PostgreSQL connection broke: the client then drops this connection from its pool.</summary>
    byte Severity => pg is { State: ConnectionState.Open } ? (byte)16 : (byte)20;

    static string Message(Exception e) => e is PostgresException pe ? pe.MessageText : e.Message;
}
