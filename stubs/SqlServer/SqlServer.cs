// Stand-in for Microsoft SQL Server, which can't be had on these machines. It listens on
// 127.0.0.1 and speaks the part of TDS that SqlClient uses (login, SQL batches, RPC calls with
// typed and table-valued parameters); every statement is answered by SQLite (see Database.cs).
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStub;

public sealed class SqlServer
{
    private readonly TcpListener listener;
    private readonly Database database;

    public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

    private SqlServer(int port, string schemaPath)
    {
        database = new Database(schemaPath);
        listener = new TcpListener(IPAddress.Loopback, port);
    }

    /// <summary>Loads the schema and listens on the port (0: a free one, see Port).</summary>
    public static SqlServer Start(int port, string schemaPath)
    {
        var server = new SqlServer(port, schemaPath);
        server.listener.Start();
        new Thread(server.Accept) { IsBackground = true }.Start();
        return server;
    }

    private void Accept()
    {
        while (true)
        {
            var client = listener.AcceptTcpClient();
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    private void Serve(TcpClient client)
    {
        using (client)
        {
            var stream = client.GetStream();
            try
            {
                while (true)
                {
                    var (type, message) = ReadMessage(stream);
                    var w = new TokenWriter();
                    switch (type)
                    {
                        // Encryption option 2 tells the client that encryption is not supported,
                        // so the session stays unencrypted; a real SQL Server can negotiate TLS
                        // here.
                        case 0x12: // PRELOGIN: VERSION and ENCRYPTION (2: not supported)
                            w.Bytes(0x00, 0x00, 0x0B, 0x00, 0x06, 0x01, 0x00, 0x11, 0x00, 0x01, 0xFF,
                                16, 0, 0, 0, 0, 0, 0x02);
                            break;
                        // LOGIN7 is acknowledged without reading the user name or password, unlike
                        // SQL Server, which rejects bad credentials.
                        case 0x10:
                            w.LoginAck();
                            break;
                        case 0x01:
                            Batch(message, w);
                            break;
                        case 0x03:
                            Rpc(message, w);
                            break;
                        // Attention only gets its acknowledging DONE; nothing is cancelled,
                        // because each request has already run to the end before the next message
                        // is read.
                        case 0x06: // attention
                            w.Done(0xFD, 0x20, 0, 0);
                            break;
                    }
                    Send(stream, w.ToArray());
                }
            }
            catch (Exception e)
            {
                if (e is not IOException)
                    Console.Error.WriteLine(e);
            }
        }
    }

    private static (byte, byte[]) ReadMessage(Stream stream)
    {
        var message = new MemoryStream();
        var header = new byte[8];
        do
        {
            stream.ReadExactly(header);
            var body = new byte[(header[2] << 8 | header[3]) - 8];
            stream.ReadExactly(body);
            message.Write(body);
        } while ((header[1] & 0x01) == 0);
        return (header[0], message.ToArray());
    }

    private static void Send(Stream stream, byte[] data)
    {
        const int packetSize = 4096;
        byte packet = 1;
        for (int at = 0; at == 0 || at < data.Length; at += packetSize - 8)
        {
            int n = Math.Min(packetSize - 8, data.Length - at);
            bool last = at + n >= data.Length;
            stream.Write([0x04, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, packet++, 0]);
            stream.Write(data, at, n);
        }
    }

    private void Batch(byte[] message, TokenWriter w)
    {
        int start = BitConverter.ToInt32(message, 0); // ALL_HEADERS
        string sql = Encoding.Unicode.GetString(message, start, message.Length - start);
        bool ok = database.Run(w, () => database.Execute(sql, [], w, false));
        w.Done(0xFD, (ushort)(ok ? 0 : 0x02), 0, 0);
    }

    private void Rpc(byte[] message, TokenWriter w)
    {
        var r = new TdsReader(message, BitConverter.ToInt32(message, 0));
        int nameLength = r.U16();
        // Of the well-known procedure IDs, only 10 (sp_executesql) is recognised. Any other ID
        // gives an empty name and then a missing-procedure error, whereas SQL Server runs those
        // procedures.
        string name = nameLength == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "") : r.Text(nameLength);
        r.U16(); // option flags
        var args = new List<(string, object)>();
        while (r.More)
        {
            string argName = r.Text(r.U8()).ToLowerInvariant();
            byte status = r.U8();
            var (type, max) = r.Type();
            object value = r.Value(type, max);
            if ((status & 0x02) == 0) // a parameter sent as default (a null Value) is not supplied
                args.Add((argName, value));
        }
        bool ok = database.Run(w, () =>
        {
            if (name == "sp_executesql")
                database.Execute((string)args[0].Item2, args.Skip(2).ToList(), w, true);
            else
                database.Call(name, args, w);
        });
        // The return status is always 0, not the procedure's own RETURN value as SQL Server would
        // send.
        w.Bytes(0x79, 0, 0, 0, 0); // RETURNSTATUS 0
        w.Done(0xFE, (ushort)(ok ? 0 : 0x02), 0, 0);
    }
}

/// <summary>Reads RPC parameters: TYPE_INFO and values of the types SqlClient sends.</summary>
internal sealed class TdsReader(byte[] data, int at)
{
    public bool More => at < data.Length && data[at] != 0xFF && data[at] != 0x80;

    public byte U8() => data[at++];
    public int U16() { at += 2; return BitConverter.ToUInt16(data, at - 2); }
    public int I32() { at += 4; return BitConverter.ToInt32(data, at - 4); }
    public uint U32() { at += 4; return BitConverter.ToUInt32(data, at - 4); }
    public long I64() { at += 8; return BitConverter.ToInt64(data, at - 8); }
    public string Text(int chars) { at += chars * 2; return Encoding.Unicode.GetString(data, at - chars * 2, chars * 2); }
    private byte[] Bytes(int n) { at += n; return data[(at - n)..at]; }

    public (byte, int) Type()
    {
        byte type = U8();
        switch (type)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: // INTN BITN FLTN MONEYN DATETIMN
                return (type, U8());
            case 0xE7: case 0xA7: // NVARCHAR BIGVARCHAR
                int max = U16();
                at += 5; // collation
                return (type, max);
            case 0xF3: // TVP: database, schema and type names
                Text(U8()); Text(U8()); Text(U8());
                return (type, 0);
            case 0x28: // DATEN
                return (type, 0);
        }
        throw new NotSupportedException($"TDS type 0x{type:X2}");
    }

    public object Value(byte type, int max)
    {
        if (type == 0xF3)
            return Table();
        if (type is 0xE7 or 0xA7)
        {
            byte[] bytes = max == 0xFFFF ? Plp() : U16() is var n and not 0xFFFF ? Bytes(n) : null;
            return bytes == null ? null : (type == 0xE7 ? Encoding.Unicode : TokenWriter.Ansi).GetString(bytes);
        }
        int length = U8();
        if (length == 0)
            return null;
        switch (type)
        {
            case 0x26:
                return length switch { 1 => U8(), 2 => (short)U16(), 4 => I32(), _ => I64() };
            case 0x68:
                return U8() != 0;
            case 0x6D:
                return length == 4 ? BitConverter.Int32BitsToSingle(I32()) : BitConverter.Int64BitsToDouble(I64());
            case 0x6E:
                return (double)((length == 4 ? I32() : ((long)I32() << 32) | U32()) / 10000m);
            case 0x28:
                return DateTime.MinValue.AddDays(U16() | U8() << 16).ToString("yyyy-MM-dd");
            default: // DATETIMN: days since 1900, then 1/300 seconds
                var date = new DateTime(1900, 1, 1).AddDays(I32());
                return date.AddMilliseconds(Math.Round(U32() * 10 / 3.0)).ToString("yyyy-MM-dd HH:mm:ss.fff");
        }
    }

    private byte[] Plp()
    {
        if (I64() == -1)
            return null;
        var bytes = new MemoryStream();
        for (int n = I32(); n != 0; n = I32())
            bytes.Write(Bytes(n));
        return bytes.ToArray();
    }

    private List<object[]> Table()
    {
        var columns = new List<(byte, int)>();
        int count = U16();
        for (int i = 0; count != 0xFFFF && i < count; i++)
        {
            at += 6; // user type, flags
            columns.Add(Type());
            Text(U8());
        }
        U8(); // end of metadata
        var rows = new List<object[]>();
        while (U8() == 0x01)
            rows.Add(columns.Select(c => Value(c.Item1, c.Item2)).ToArray());
        return rows;
    }
}
