// Stand-in for the Jet OLE DB provider (Microsoft.Jet.OLEDB.4.0), which exists only on Windows:
// Mono's System.Data.OleDb throws "OleDb is not implemented". These classes keep the names and
// the members that CaliData calls, and keep each database file in SQLite through Mono.Data.Sqlite.
// They are compiled into the calling assembly as source, so they win over System.Data.dll's.
using System;
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection
    {
        internal SqliteConnection Inner;

        public string ConnectionString { get; set; }

        /// <summary>
        /// Takes the file from "Data Source=" of the Jet connection string; like Jet, a missing
        /// file is an error.
        /// </summary>
        public void Open()
        {
            string file = DataSource(ConnectionString);
            if (file == null || !System.IO.File.Exists(file))
                throw new OleDbException("Could not find file '" + file + "'.");
            Inner = new SqliteConnection("Data Source=" + file + ";Version=3;FailIfMissing=True");
            Inner.Open();
        }

        public void Close()
        {
            if (Inner != null) Inner.Close();
            Inner = null;
        }

        /// <summary>The file named by "Data Source=" of a Jet connection string, or null.</summary>
        internal static string DataSource(string connectionString)
        {
            string file = null;
            foreach (string part in connectionString.Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq > 0 && part.Substring(0, eq).Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase))
                    file = part.Substring(eq + 1).Trim();
            }
            return file;
        }
    }

    public class OleDbException : DbException
    {
        public OleDbException(string message) : base(message) { }
        public OleDbException(string message, Exception inner) : base(message, inner) { }
    }

    public class OleDbCommand
    {
        public OleDbConnection Connection { get; set; }
        public string CommandText { get; set; }

        public int ExecuteNonQuery()
        {
            if (Connection == null || Connection.Inner == null)
                throw new InvalidOperationException("ExecuteNonQuery requires an open connection.");
            using (SqliteCommand cmd = new SqliteCommand(CommandText, Connection.Inner))
            {
                try
                {
                    return cmd.ExecuteNonQuery();
                }
                catch (SqliteException ex)
                {
                    throw new OleDbException(ex.Message, ex);
                }
            }
        }
    }

    public class OleDbDataAdapter
    {
        internal SqliteDataAdapter Inner;

        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            Inner = new SqliteDataAdapter(selectCommandText, selectConnection.Inner);
        }

        public int Fill(DataSet dataSet, string srcTable)
        {
            return Run(() => Inner.Fill(dataSet, srcTable));
        }

        public int Update(DataSet dataSet, string srcTable)
        {
            return Run(() => Inner.Update(dataSet, srcTable));
        }

        static int Run(Func<int> work)
        {
            try
            {
                return work();
            }
            catch (SqliteException ex)
            {
                throw new OleDbException(ex.Message, ex);
            }
        }
    }

    /// <summary>
    /// Derives the adapter's INSERT, UPDATE and DELETE from its SELECT and the table's key.
    /// </summary>
    public class OleDbCommandBuilder
    {
        private SqliteCommandBuilder inner;

        public OleDbCommandBuilder(OleDbDataAdapter adapter)
        {
            inner = new SqliteCommandBuilder(adapter.Inner);
        }
    }
}
