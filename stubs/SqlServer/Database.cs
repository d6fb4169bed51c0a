// Part of the SQL Server stand-in: an in-memory SQLite database loaded from the project's T-SQL
// schema. It carries over only the T-SQL that the project's own SQL uses.
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStub;

internal sealed class Database
{
    private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;

    private readonly SqliteConnection db = new("Data Source=:memory:");
    private readonly Dictionary<string, string> tableTypes = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, (Dictionary<string, string> Parameters, string Body)> procedures =
        new(StringComparer.OrdinalIgnoreCase);

    public Database(string schemaPath)
    {
        db.Open();
        foreach (string batch in Regex.Split(File.ReadAllText(schemaPath), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
        {
            var type = Regex.Match(batch, @"\bCREATE\s+TYPE\s+(?:\[?dbo\]?\.)?\[?(\w+)\]?\s+AS\s+TABLE\s*\((.*)\)", Options);
            var procedure = Regex.Match(batch, @"\bCREATE\s+PROC(?:EDURE)?\s+(?:\[?dbo\]?\.)?\[?(\w+)\]?(.*?)\bAS\b(.*)", Options);
            if (type.Success)
                tableTypes[type.Groups[1].Value] = type.Groups[2].Value;
            else if (procedure.Success)
                procedures[procedure.Groups[1].Value] = (
                    Regex.Matches(procedure.Groups[2].Value, @"(@\w+)\s+(\w+)").ToDictionary(m => m.Groups[1].Value.ToLowerInvariant(), m => m.Groups[2].Value),
                    procedure.Groups[3].Value);
            else if (batch.Trim().Length > 0)
                Command(batch, []).ExecuteNonQuery();
        }
    }

    private static string Translate(string sql)
    {
        sql = Regex.Replace(sql, @"\[?dbo\]?\.", "", RegexOptions.IgnoreCase);
        sql = Regex.Replace(sql, @"\bint\s+IDENTITY\s*\(\s*1\s*,\s*1\s*\)", "INTEGER", RegexOptions.IgnoreCase);
        sql = Regex.Replace(sql, @"\bISNULL\(", "IFNULL(", RegexOptions.IgnoreCase);
        sql = Regex.Replace(sql, @"\bCAST\((\w+)\s+AS\s+DATE\)", "date($1)", RegexOptions.IgnoreCase);
        sql = Regex.Replace(sql, @"@\w+", m => m.Value.ToLowerInvariant()); // parameter names are case-insensitive
        var top = Regex.Match(sql, @"\bTOP\s+(\d+)\s", RegexOptions.IgnoreCase);
        return top.Success ? sql.Remove(top.Index, top.Length) + " LIMIT " + top.Groups[1].Value : sql;
    }

    private SqliteCommand Command(string sql, IEnumerable<(string Name, object Value)> args)
    {
        var command = db.CreateCommand();
        command.CommandText = Translate(sql);
        foreach (var (name, value) in args)
            command.Parameters.AddWithValue(name, value ?? DBNull.Value);
        return command;
    }

    /// <summary>Runs one request's work alone; an error goes back as a SQL Server error.</summary>
    public bool Run(TokenWriter w, Action work)
    {
        // All requests share one SQLite connection and run one at a time under this lock, unlike
        // SQL Server, which runs sessions concurrently.
        lock (db)
        {
            try
            {
                work();
                return true;
            }
            catch (Exception e)
            {
                w.Error(e.Message);
                return false;
            }
        }
    }

    public void Execute(string sql, List<(string Name, object Value)> args, TokenWriter w, bool inProcedure)
    {
        byte done = inProcedure ? (byte)0xFF : (byte)0xFD;
        using var command = Command(sql, args);
        using var r = command.ExecuteReader();
        do
        {
            if (r.FieldCount > 0)
                w.Done(done, 0x11, 0xC1, w.Result(r));
        } while (r.NextResult());
        if (r.RecordsAffected >= 0)
            w.Done(done, 0x11, 0, r.RecordsAffected);
    }

    /// <summary>Runs a stored procedure; a table-valued parameter is filled into a temporary table.</summary>
    public void Call(string name, List<(string Name, object Value)> args, TokenWriter w)
    {
        if (!procedures.TryGetValue(name, out var procedure))
            throw new InvalidOperationException($"Could not find stored procedure '{name}'.");
        string body = procedure.Body;
        var tables = args.Where(a => a.Value is List<object[]>).ToList();
        try
        {
            foreach (var (table, value) in tables)
            {
                // A table-valued parameter becomes a SQLite temporary table named after the
                // parameter and is dropped after the call; SQL Server passes it as a read-only
                // table variable instead.
                Command($"CREATE TEMP TABLE \"{table}\" ({tableTypes[procedure.Parameters[table]]})", []).ExecuteNonQuery();
                foreach (object[] row in (List<object[]>)value)
                    Command($"INSERT INTO \"{table}\" VALUES ({string.Join(",", row.Select((_, i) => "@c" + i))})",
                        row.Select((v, i) => ("@c" + i, v))).ExecuteNonQuery();
                body = Regex.Replace(body, Regex.Escape(table) + @"\b", $"\"{table}\"", RegexOptions.IgnoreCase);
            }
            Execute(body, args.Except(tables).ToList(), w, true);
        }
        finally
        {
            foreach (var (table, _) in tables)
                Command($"DROP TABLE IF EXISTS \"{table}\"", []).ExecuteNonQuery();
        }
    }
}
