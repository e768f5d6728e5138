// Stand-in for SQL Server, which can't be had here. It is no SQL Server: a small TDS server on
// 127.0.0.1 that the module's System.Data.SqlClient connects to (PRELOGIN without encryption,
// LOGIN7, SQL batches, RPC calls of sp_executesql and of stored procedures, the transaction
// manager's begin, commit and rollback, attention), and that runs every statement on PostgreSQL
// through Npgsql, one PostgreSQL connection per client connection, after rewriting the T-SQL
// idioms the module uses (TSql.cs). At start it creates the database from the module's T-SQL
// script (or keeps it with --keep) and keeps the script's procedures, whose bodies run with the
// call's parameters bound. No logins are checked, and there is no catalogue beyond what the
// module's calls need.
//
// Usage: SqlServer --port 14330 --pg "Host=127.0.0.1;Port=55432;Username=postgres" --database renrato
//                  --script src/renrato/db/renrato.sql [--keep]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Npgsql;

namespace SqlServerStandIn
{
    static class Program
    {
        public static string ConnectionString;
        public static readonly Dictionary<string, Procedure> Procedures = new Dictionary<string, Procedure>(StringComparer.OrdinalIgnoreCase);

        static int Main(string[] args)
        {
            var options = new Dictionary<string, string>();
            for (int i = 0; i < args.Length; i++)
                options[args[i]] = i + 1 < args.Length && !args[i + 1].StartsWith("--") ? args[++i] : "";
            int port = int.Parse(options.GetValueOrDefault("--port", "14330"));
            string database = options.GetValueOrDefault("--database", "renrato");
            string pg = options.GetValueOrDefault("--pg", "Host=127.0.0.1;Port=5432;Username=postgres");
            ConnectionString = pg + ";Database=" + database + ";Pooling=false";
            string script = File.ReadAllText(options["--script"]);

            // The port is taken first, so a second instance fails before it touches the database.
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            bool fresh = !options.ContainsKey("--keep");
            using (var admin = new NpgsqlConnection(pg + ";Database=postgres;Pooling=false"))
            {
                admin.Open();
                bool exists = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = @d", admin) { Parameters = { new NpgsqlParameter("d", database) } }.ExecuteScalar() != null;
                if (exists && fresh) new NpgsqlCommand("DROP DATABASE \"" + database + "\" WITH (FORCE)", admin).ExecuteNonQuery();
                fresh = fresh || !exists;
                if (fresh) new NpgsqlCommand("CREATE DATABASE \"" + database + "\"", admin).ExecuteNonQuery();
            }
            LoadScript(script, fresh);
            using (var conn = new NpgsqlConnection(ConnectionString))
            {
                conn.Open();
                using var reader = new NpgsqlCommand("SELECT table_name, column_name, data_type FROM information_schema.columns WHERE table_schema = 'public'", conn).ExecuteReader();
                while (reader.Read())
                {
                    if (!TSql.Columns.TryGetValue(reader.GetString(0), out var columns))
                        TSql.Columns[reader.GetString(0)] = columns = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    columns[reader.GetString(1)] = reader.GetString(2);
                }
            }

            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1," + port + " (database " + database + ")");
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => new TdsSession(client).Run()) { IsBackground = true }.Start();
            }
        }

        /// <summary>Runs the support functions and the script's batches (split at GO lines) on a
        /// fresh database, and keeps the script's procedures in either case.</summary>
        static void LoadScript(string script, bool fresh)
        {
            using var conn = new NpgsqlConnection(ConnectionString);
            conn.Open();
            if (fresh)
                new NpgsqlCommand(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "pg-support.sql")), conn).ExecuteNonQuery();
            var batches = System.Text.RegularExpressions.Regex.Split(script, @"^\s*GO\s*$", System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            foreach (string batch in batches)
            {
                var tokens = TSql.Tokenize(batch);
                var words = tokens.Where(t => t.Kind != Kind.Space).Take(2).ToList();
                if (words.Count == 2 && words[0].Is("create") && (words[1].Is("proc") || words[1].Is("procedure")))
                {
                    Procedure p = TSql.ParseProcedure(tokens);
                    Procedures[p.Name] = p;
                    continue;
                }
                if (!fresh) continue;
                foreach (var statement in TSql.Statements(tokens))
                {
                    var first = statement.Where(t => t.Kind != Kind.Space).Take(2).ToList();
                    string sql = first.Count == 2 && first[0].Is("create") && first[1].Is("table") ? TSql.RewriteTable(statement) : TSql.Rewrite(statement);
                    try
                    {
                        new NpgsqlCommand(sql, conn).ExecuteNonQuery();
                    }
                    catch (PostgresException ex)
                    {
                        throw new InvalidOperationException("The script's statement failed: " + ex.MessageText + "\n" + sql, ex);
                    }
                }
            }
        }
    }
}
