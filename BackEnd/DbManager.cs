/*
 * Wraps one SQL Server connection and one shared command so callers can read rows, fill tables,
 * fetch a first row, run non-queries or get a scalar from a stored procedure. Every query method
 * goes through Hazirla, which overwrites the shared command's text and type before executing.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace DbManager
{
    /// <summary>
    /// One connection and one command over SQL Server. The connection string is read from the
    /// environment variable DB_CONNECTION. A reader stays readable until the object is disposed.
    /// </summary>
    public class DbManager : IDisposable
    {
        private readonly SqlConnection baglanti;

        public SqlCommand DataCommand { get; }

        public DbManager()
        {
            baglanti = new SqlConnection(Environment.GetEnvironmentVariable("DB_CONNECTION"));
            DataCommand = baglanti.CreateCommand();
        }

        private SqlCommand Hazirla(string komut, CommandType komutTipi)
        {
            DataCommand.CommandText = komut;
            DataCommand.CommandType = komutTipi;
            // Opens only on first use, so the connection stays open across later calls until
            // Dispose.
            if (baglanti.State != ConnectionState.Open)
                baglanti.Open();
            return DataCommand;
        }

        public SqlDataReader GetDataReader(string komut)
        {
            return Hazirla(komut, CommandType.Text).ExecuteReader();
        }

        public DataTable GetDataTable(string komut, CommandType komutTipi)
        {
            DataTable tablo = new DataTable();
            using (SqlDataAdapter adapter = new SqlDataAdapter(Hazirla(komut, komutTipi)))
            {
                adapter.Fill(tablo);
            }
            return tablo;
        }

        public DataRow GetDataRow(string komut)
        {
            DataTable tablo = GetDataTable(komut, CommandType.Text);
            // An empty result gives null rather than throwing.
            return tablo.Rows.Count > 0 ? tablo.Rows[0] : null;
        }

        public int RunCommand(string komut)
        {
            return Hazirla(komut, CommandType.Text).ExecuteNonQuery();
        }

        public object GetDataCell(string komut, SqlParameter[] parameters)
        {
            // Here komut is a stored procedure name, and ExecuteScalar returns the first column of
            // the first row.
            DataCommand.Parameters.AddRange(parameters);
            return Hazirla(komut, CommandType.StoredProcedure).ExecuteScalar();
        }

        public void Dispose()
        {
            // The command is disposed before the connection it was created from.
            DataCommand.Dispose();
            baglanti.Dispose();
        }
    }
}
