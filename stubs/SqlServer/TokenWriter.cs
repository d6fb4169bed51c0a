// Part of the SQL Server stand-in: writes the TDS tokens of a response.
using System.Globalization;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServerStub;

internal sealed class TokenWriter
{
    // Turkish_CI_AS: the client encodes varchar parameters by its code page, 1254.
    private static readonly byte[] Collation = [0x1F, 0x04, 0xD0, 0x00, 0x00];
    public static readonly Encoding Ansi = CodePagesEncodingProvider.Instance.GetEncoding(1254)!;

    private readonly MemoryStream buffer = new();
    private readonly BinaryWriter w;

    public TokenWriter() => w = new BinaryWriter(buffer, Encoding.Unicode);

    public byte[] ToArray() => buffer.ToArray();

    public void Bytes(params byte[] bytes) => w.Write(bytes);

    private void Text(string s, bool wide = false)
    {
        if (wide) w.Write((ushort)s.Length); else w.Write((byte)s.Length);
        w.Write(Encoding.Unicode.GetBytes(s));
    }

    private void Token(byte type, Action body)
    {
        w.Write(type);
        long at = buffer.Position;
        w.Write((ushort)0);
        body();
        long end = buffer.Position;
        buffer.Position = at;
        w.Write((ushort)(end - at - 2));
        buffer.Position = end;
    }

    public void LoginAck()
    {
        Token(0xE3, () => { w.Write((byte)1); Text("BackEnd"); Text("master"); });
        Token(0xE3, () => { w.Write((byte)7); w.Write((byte)5); w.Write(Collation); w.Write((byte)0); });
        // The packet size is fixed at 4096 whatever the client asked for, unlike SQL Server, which
        // takes up the size the client requests.
        Token(0xE3, () => { w.Write((byte)4); Text("4096"); Text("4096"); });
        Token(0xAD, () =>
        {
            w.Write((byte)1);
            w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 }); // TDS 7.4
            Text("SQL Server stand-in");
            w.Write(new byte[] { 16, 0, 0, 0 });
        });
        Done(0xFD, 0, 0, 0);
    }

    public void Done(byte token, ushort status, ushort command, long count)
    {
        w.Write(token);
        w.Write(status);
        w.Write(command);
        w.Write(count);
    }

    public void Error(string message)
    {
        Token(0xAA, () =>
        {
            w.Write(50000);
            w.Write((byte)1);
            w.Write((byte)16);
            Text(message, true);
            Text("");
            Text("");
            w.Write(1);
        });
    }

    /// <summary>Writes the reader's current result set (COLMETADATA and ROWs) and gives its row count.</summary>
    public int Result(SqliteDataReader r)
    {
        int n = r.FieldCount;
        var declared = Enumerable.Range(0, n).Select(i => r.GetDataTypeName(i).ToUpperInvariant()).ToArray();
        var rows = new List<object[]>();
        while (r.Read())
        {
            var row = new object[n];
            r.GetValues(row);
            rows.Add(row);
        }
        var types = new byte[n];
        var sizes = new byte[n];
        w.Write((byte)0x81);
        w.Write((ushort)n);
        for (int i = 0; i < n; i++)
        {
            var values = rows.Select(row => row[i]).Where(v => v is not DBNull).ToList();
            string d = declared[i];
            // Column types are guessed from SQLite's declared type name or, failing that, from the
            // values, and every column is marked nullable; SQL Server sends each column's real
            // type and nullability.
            types[i] = d.Contains("BIT") ? (byte)0x68 : d.Contains("MONEY") ? (byte)0x6E : d.Contains("DATETIME") ? (byte)0x6F
                : d.Contains("DATE") ? (byte)0x28 : d.Contains("FLOAT") ? (byte)0x6D : d.Contains("CHAR") ? (byte)0xE7
                : values.Any(v => v is string) ? (byte)0xE7 : values.Any(v => v is double) ? (byte)0x6D : (byte)0x26;
            sizes[i] = types[i] == 0x26 && values.Any(v => (long)v is < int.MinValue or > int.MaxValue) ? (byte)8
                : types[i] == 0x26 ? (byte)4 : types[i] == 0x68 ? (byte)1 : types[i] == 0x28 ? (byte)3 : (byte)8;
            w.Write(0); // user type
            w.Write((ushort)1); // nullable
            w.Write(types[i]);
            if (types[i] == 0xE7)
            {
                w.Write((ushort)8000);
                w.Write(Collation);
            }
            else if (types[i] != 0x28)
                w.Write(sizes[i]);
            Text(r.GetName(i));
        }
        foreach (var row in rows)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < n; i++)
                Value(types[i], sizes[i], row[i]);
        }
        return rows.Count;
    }

    private void Value(byte type, byte size, object v)
    {
        if (v is DBNull)
        {
            if (type == 0xE7) w.Write((ushort)0xFFFF); else w.Write((byte)0);
            return;
        }
        if (type == 0xE7)
        {
            var bytes = Encoding.Unicode.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture)!);
            w.Write((ushort)bytes.Length);
            w.Write(bytes);
            return;
        }
        w.Write(size);
        switch (type)
        {
            case 0x26:
                if (size == 4) w.Write(Convert.ToInt32(v)); else w.Write(Convert.ToInt64(v));
                break;
            case 0x68:
                w.Write((byte)(Convert.ToInt64(v) != 0 ? 1 : 0));
                break;
            case 0x6D:
                w.Write(Convert.ToDouble(v));
                break;
            case 0x6E:
                long money = (long)Math.Round(Convert.ToDecimal(v) * 10000);
                w.Write((int)(money >> 32));
                w.Write((uint)money);
                break;
            default:
                var date = DateTime.Parse((string)v, CultureInfo.InvariantCulture);
                int days = (int)(date.Date - (type == 0x28 ? DateTime.MinValue : new DateTime(1900, 1, 1))).TotalDays;
                if (type == 0x28)
                {
                    w.Write((ushort)days);
                    w.Write((byte)(days >> 16));
                }
                else
                {
                    w.Write(days);
                    w.Write((uint)Math.Round(date.TimeOfDay.TotalMilliseconds * 0.3));
                }
                break;
        }
    }
}
