// Part of the SQL Server stand-in (see Program.cs): one client connection, spoken in TDS 7.4.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStandIn
{
    /// <summary>
    /// Serves one TCP client over the TDS protocol by carrying out its requests on a PostgreSQL
    /// connection that is opened before the first message is read. Run loops over requests.
    /// ReadMessage joins packets, each with an 8-byte header, into one message. A handler chosen by
    /// message type writes reply tokens into the shared output buffer, and Send cuts that buffer
    /// into reply packets of the negotiated size. Batch text and sp_executesql text are rewritten
    /// by TSql before they run, and other procedure names are looked up in Program.Procedures.
    /// Every command joins the one transaction opened by transaction requests, and result rows are
    /// buffered in full before column metadata is written, because the lengths written depend on
    /// the data.
    /// </summary>
    class TdsSession
    {
        const byte SqlBatch = 1, Rpc = 3, Reply = 4, Attention = 6, TransactionManager = 14, Login7 = 16, PreLogin = 18;
        const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        static long transactions;

        readonly TcpClient client;
        readonly Stream stream;
        readonly MemoryStream output = new MemoryStream();
        NpgsqlConnection conn;
        NpgsqlTransaction tx;
        byte[] descriptor = new byte[8];
        int packetSize = 4096;

        public TdsSession(TcpClient client)
        {
            this.client = client;
            stream = client.GetStream();
        }

        public void Run()
        {
            try
            {
                using (conn = new NpgsqlConnection(Program.ConnectionString))
                {
                    conn.Open();
                    byte type;
                    byte[] message;
                    while (ReadMessage(out type, out message))
                    {
                        switch (type)
                        {
                            case PreLogin: AnswerPreLogin(); break;
                            case Login7: AnswerLogin(message); break;
                            case SqlBatch: RunBatch(message); break;
                            case Rpc: RunRpc(message); break;
                            case TransactionManager: RunTransactionRequest(message); break;
                            // Attention is only acknowledged here. The previous request has
                            // already run to completion before this message is read, whereas SQL
                            // Server cancels the batch still running.
                            case Attention: Done(0xFD, DoneAttention, 0, 0); break;
                            default: Error(50000, "Unsupported TDS message type " + type); Done(0xFD, DoneError, 0, 0); break;
                        }
                        Send();
                    }
                }
            }
            catch (IOException) { }
            catch (Exception ex) { Console.Error.WriteLine(ex); }
            finally { client.Close(); }
        }

        bool ReadMessage(out byte type, out byte[] message)
        {
            var body = new MemoryStream();
            type = 0;
            var header = new byte[8];
            while (true)
            {
                if (!ReadFully(header)) { message = null; return false; }
                type = header[0];
                int length = (header[2] << 8) | header[3];
                var payload = new byte[length - 8];
                if (!ReadFully(payload)) { message = null; return false; }
                body.Write(payload, 0, payload.Length);
                if ((header[1] & 0x01) != 0) break;
            }
            message = body.ToArray();
            return true;
        }

        bool ReadFully(byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = stream.Read(buffer, read, buffer.Length - read);
                if (n <= 0) return false;
                read += n;
            }
            return true;
        }

        void Send()
        {
            byte[] data = output.ToArray();
            output.SetLength(0);
            int offset = 0, id = 1;
            do
            {
                int chunk = Math.Min(packetSize - 8, data.Length - offset);
                bool last = offset + chunk >= data.Length;
                int length = chunk + 8;
                stream.Write(new byte[] { Reply, (byte)(last ? 1 : 0), (byte)(length >> 8), (byte)length, 0, 0, (byte)id++, 0 }, 0, 8);
                stream.Write(data, offset, chunk);
                offset += chunk;
            } while (offset < data.Length);
            stream.Flush();
        }

        // ---- writing tokens ----

        void U8(int v) => output.WriteByte((byte)v);
        void U16(int v) { U8(v); U8(v >> 8); }
        void U32(long v) { U16((int)(v & 0xFFFF)); U16((int)(v >> 16)); }
        void U64(long v) { U32(v & 0xFFFFFFFF); U32(v >> 32); }
        void Bytes(byte[] b) => output.Write(b, 0, b.Length);
        void BVarChar(string s) { U8(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
        void UsVarChar(string s) { U16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

        void Done(byte token, ushort status, ushort command, long rows)
        {
            U8(token); U16(status); U16(command); U64(rows);
        }

        void EnvChange(byte type, byte[] newValue, byte[] oldValue)
        {
            U8(0xE3); U16(3 + newValue.Length + oldValue.Length); U8(type);
            U8(newValue.Length); Bytes(newValue); U8(oldValue.Length); Bytes(oldValue);
        }

        void EnvChange(byte type, string newValue, string oldValue)
        {
            byte[] n = Encoding.Unicode.GetBytes(newValue), o = Encoding.Unicode.GetBytes(oldValue);
            U8(0xE3); U16(3 + n.Length + o.Length); U8(type);
            U8(newValue.Length); Bytes(n); U8(oldValue.Length); Bytes(o);
        }

        void Error(int number, string message)
        {
            byte[] text = Encoding.Unicode.GetBytes(message), server = Encoding.Unicode.GetBytes("standin");
            U8(0xAA); U16(4 + 1 + 1 + 2 + text.Length + 1 + server.Length + 1 + 4);
            U32(number); U8(1); U8(16); UsVarChar(message); BVarChar("standin"); BVarChar(""); U32(1);
        }

        void AnswerPreLogin()
        {
            // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS (off).
            byte[][] values = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
            int offset = values.Length * 5 + 1;
            for (int i = 0; i < values.Length; i++)
            {
                U8(i); U8(offset >> 8); U8(offset); U8(values[i].Length >> 8); U8(values[i].Length);
                offset += values[i].Length;
            }
            U8(0xFF);
            foreach (byte[] v in values) Bytes(v);
        }

        void AnswerLogin(byte[] login)
        {
            // Any login name and password are accepted, and only the requested packet size is read
            // from the request. SQL Server checks the credentials and refuses a bad login with
            // error 18456.
            int requested = BitConverter.ToInt32(login, 8);
            if (requested >= 512 && requested <= 32767) packetSize = requested;
            EnvChange(1, conn.Database, "master");
            EnvChange(7, Collation, new byte[0]);
            const string program = "SQL Server stand-in";
            U8(0xAD); U16(1 + 4 + 1 + program.Length * 2 + 4);
            U8(1); Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 }); BVarChar(program); Bytes(new byte[] { 15, 0, 0x07, 0xD0 });
            EnvChange(4, packetSize.ToString(), "4096");
            Done(0xFD, 0, 0, 0);
        }

        // ---- requests ----

        static int SkipHeaders(byte[] message) => message.Length >= 4 ? BitConverter.ToInt32(message, 0) : 0;

        void RunBatch(byte[] message)
        {
            int start = SkipHeaders(message);
            string sql = Encoding.Unicode.GetString(message, start, message.Length - start);
            var statements = TSql.Statements(TSql.Tokenize(sql)).Select(s => TSql.Rewrite(s)).ToList();
            bool ok = Execute(statements, new List<NpgsqlParameter>(), 0xFD);
            if (ok) Done(0xFD, 0, 0, 0);
        }

        void RunTransactionRequest(byte[] message)
        {
            int at = SkipHeaders(message);
            int request = BitConverter.ToUInt16(message, at);
            try
            {
                // Only begin, commit and rollback are handled. SQL Server also serves save points
                // and distributed-transaction requests, which give an error here. The isolation
                // level and transaction name sent with a begin are ignored.
                switch (request)
                {
                    case 5:
                        if (tx == null) tx = conn.BeginTransaction();
                        descriptor = BitConverter.GetBytes(System.Threading.Interlocked.Increment(ref transactions));
                        EnvChange(8, descriptor, new byte[0]);
                        break;
                    case 7:
                        if (tx != null) tx.Commit();
                        tx = null;
                        EnvChange(9, new byte[0], descriptor);
                        break;
                    case 8:
                        if (tx != null) tx.Rollback();
                        tx = null;
                        EnvChange(10, new byte[0], descriptor);
                        break;
                    default:
                        throw new NotSupportedException("Unsupported transaction request " + request);
                }
                Done(0xFD, 0, 0, 0);
            }
            catch (Exception ex)
            {
                Error(50000, ex.Message);
                Done(0xFD, DoneError, 0, 0);
            }
        }

        void RunRpc(byte[] message)
        {
            var r = new BinaryReader(new MemoryStream(message), Encoding.Unicode);
            r.BaseStream.Position = SkipHeaders(message);
            ushort nameLength = r.ReadUInt16();
            string name = nameLength == 0xFFFF ? "#" + r.ReadUInt16() : new string(r.ReadChars(nameLength));
            r.ReadUInt16();
            var names = new List<string>();
            var values = new List<object>();
            while (r.BaseStream.Position < r.BaseStream.Length)
            {
                byte nameChars = r.ReadByte();
                if (nameChars == 0x80 || nameChars == 0xFF) break;   // the next call of a batch: not used by SqlClient here
                string paramName = new string(r.ReadChars(nameChars));
                // The status byte is skipped, so output parameters are treated as input and no
                // values come back. SQL Server returns them in RETURNVALUE tokens.
                r.ReadByte();
                names.Add(paramName.TrimStart('@'));
                values.Add(ReadValue(r));
            }
            string proc = name.Replace("[", "").Replace("]", "");
            if (proc.StartsWith("dbo.", StringComparison.OrdinalIgnoreCase)) proc = proc.Substring(4);
            try
            {
                List<string> statements;
                var parameters = new List<NpgsqlParameter>();
                if (proc == "#10" || proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                {
                    var empty = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    for (int i = 2; i < values.Count; i++)
                    {
                        parameters.Add(Parameter(names[i], values[i]));
                        if (values[i] is string text && text.Length == 0) empty.Add(names[i]);
                    }
                    statements = TSql.Statements(TSql.Tokenize((string)values[0])).Select(s => TSql.Rewrite(s, empty)).ToList();
                }
                else if (Program.Procedures.TryGetValue(proc, out Procedure p))
                {
                    statements = p.Statements;
                    for (int i = 0; i < p.Parameters.Count; i++)
                    {
                        int at = names.FindIndex(n => n.Equals(p.Parameters[i], StringComparison.OrdinalIgnoreCase));
                        if (at < 0 && i < names.Count && names[i].Length == 0) at = i;
                        parameters.Add(Parameter(p.Parameters[i], at < 0 ? null : values[at]));
                    }
                }
                else if (proc.EndsWith("sp_procedure_params_100_managed", StringComparison.OrdinalIgnoreCase)
                    && Program.Procedures.TryGetValue(((string)values[names.IndexOf("procedure_name")]).Replace("dbo.", ""), out p))
                {
                    // What SqlCommandBuilder.DeriveParameters asks: the return value, then each parameter.
                    var rows = new List<string> { "('@RETURN_VALUE', 4::smallint, 8::smallint, NULL::int, 10::smallint, 0::smallint, NULL::int)" };
                    for (int i = 0; i < p.Parameters.Count; i++)
                        rows.Add("('@" + p.Parameters[i] + "', 1::smallint, " + ManagedType(p.Types[i], out int size) + "::smallint, " + size + ", 0::smallint, 0::smallint, NULL::int)");
                    statements = new List<string> { "SELECT * FROM (VALUES " + string.Join(", ", rows) + ") AS p(\"PARAMETER_NAME\", \"PARAMETER_TYPE\", "
                        + "\"MANAGED_DATA_TYPE\", \"CHARACTER_MAXIMUM_LENGTH\", \"NUMERIC_PRECISION\", \"NUMERIC_SCALE\", \"SS_DATETIME_PRECISION\")" };
                }
                else throw new NotSupportedException("Could not find stored procedure '" + name + "'.");
                if (Execute(statements, parameters, 0xFF))
                {
                    // The return status is always 0, where SQL Server sends the procedure's RETURN
                    // value.
                    U8(0x79); U32(0);
                    Done(0xFE, 0, 0, 0);
                }
            }
            catch (Exception ex)
            {
                Error(2812, ex.Message);
                Done(0xFE, DoneError, 0, 0);
            }
        }

        /// <summary>The SqlDbType number of a declared T-SQL type, and its length.</summary>
        static int ManagedType(string type, out int size)
        {
            string t = type.ToLowerInvariant();
            string digits = new string(t.SkipWhile(c => c != '(').Where(char.IsDigit).ToArray());
            size = digits.Length > 0 ? int.Parse(digits) : t.Contains("max") ? -1 : 0;
            string name = t.Split('(')[0].Trim();
            int[] codes = { 0, 2, 3, 4, 5, 6, 8, 9, 10, 12, 13, 14, 16, 20, 21, 22 };
            string[] names = { "bigint", "bit", "char", "datetime", "decimal", "float", "int", "money", "nchar", "nvarchar", "real", "uniqueidentifier", "smallint", "tinyint", "varbinary", "varchar" };
            int at = Array.IndexOf(names, name);
            return at < 0 ? 12 : codes[at];
        }

        static NpgsqlParameter Parameter(string name, object value)
        {
            // Strings go as untyped text, so PostgreSQL reads them as the column or operand needs,
            // as SQL Server converts a string implicitly.
            if (value is string || value == null)
                return new NpgsqlParameter(name, NpgsqlDbType.Unknown) { Value = value ?? DBNull.Value };
            return new NpgsqlParameter(name, value);
        }

        /// <summary>Runs the statements and writes their results; on an error, writes it and the
        /// closing DONE and returns false.</summary>
        bool Execute(List<string> statements, List<NpgsqlParameter> parameters, byte doneToken)
        {
            foreach (string sql in statements)
            {
                try
                {
                    using var cmd = new NpgsqlCommand(sql, conn, tx);
                    foreach (var p in parameters)
                        if (sql.IndexOf("@" + p.ParameterName, StringComparison.OrdinalIgnoreCase) >= 0) cmd.Parameters.Add(p.Clone());
                    using var reader = cmd.ExecuteReader();
                    do
                    {
                        if (reader.FieldCount > 0) WriteResult(reader, doneToken);
                        else if (reader.RecordsAffected >= 0) Done(doneToken, DoneMore | DoneCount, 0, reader.RecordsAffected);
                    } while (reader.NextResult());
                }
                catch (PostgresException ex)
                {
                    Console.Error.WriteLine("error: " + ex.MessageText + "\n  in: " + sql);
                    Error(Number(ex.SqlState), ex.MessageText);
                    Done(doneToken == 0xFF ? (byte)0xFE : (byte)0xFD, DoneError, 0, 0);
                    return false;
                }
                catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is ArgumentException || ex is NpgsqlException || ex is NotSupportedException)
                {
                    Console.Error.WriteLine("error: " + ex.Message + "\n  in: " + sql);
                    Error(50000, ex.Message);
                    Done(doneToken == 0xFF ? (byte)0xFE : (byte)0xFD, DoneError, 0, 0);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Only these six PostgreSQL states map to SQL Server error numbers. Any other state
        /// becomes 50000, so code that tests the error number sees SQL Server's own numbers only in
        /// these cases.
        /// </summary>
        static int Number(string state)
        {
            switch (state)
            {
                case "42P01": return 208;   // invalid object name
                case "42703": return 207;   // invalid column name
                case "42601": return 102;   // incorrect syntax
                case "23505": return 2627;  // duplicate key
                case "23502": return 515;   // null into a not-null column
                case "22P02": return 245;   // conversion failed
                default: return 50000;
            }
        }

        // ---- result sets ----

        void WriteResult(NpgsqlDataReader reader, byte doneToken)
        {
            int n = reader.FieldCount;
            var rows = new List<object[]>();
            while (reader.Read())
            {
                var row = new object[n];
                for (int i = 0; i < n; i++) row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                rows.Add(row);
            }
            var kinds = new char[n];
            var plp = new bool[n];
            U8(0x81); U16(n);
            for (int i = 0; i < n; i++)
            {
                Type type = reader.GetFieldType(i);
                U32(0); U16(0x0009);   // user type; nullable, updatable
                // Columns are described by their .NET type rather than their declared SQL type.
                // Long values go out as 4-byte int, decimal as 8-byte float and dates as datetime,
                // and every other type goes as nvarchar. SQL Server would send bigint, decimal,
                // date and the declared string types.
                if (type == typeof(Guid)) { kinds[i] = 'g'; U8(0x24); U8(16); }
                else if (type == typeof(short)) { kinds[i] = 's'; U8(0x26); U8(2); }
                else if (type == typeof(int) || type == typeof(long) || type == typeof(byte)) { kinds[i] = 'i'; U8(0x26); U8(4); }
                else if (type == typeof(double) || type == typeof(float) || type == typeof(decimal)) { kinds[i] = 'f'; U8(0x6D); U8(8); }
                else if (type == typeof(bool)) { kinds[i] = 'b'; U8(0x68); U8(1); }
                else if (type == typeof(DateTime) || type == typeof(DateOnly)) { kinds[i] = 'd'; U8(0x6F); U8(8); }
                else if (type == typeof(byte[]))
                {
                    kinds[i] = 'x';
                    plp[i] = rows.Any(r => r[i] != null && ((byte[])r[i]).Length > 8000);
                    U8(0xA5); U16(plp[i] ? 0xFFFF : 8000);
                }
                else
                {
                    kinds[i] = 't';
                    for (int j = 0; j < rows.Count; j++) if (rows[j][i] != null) rows[j][i] = Text(rows[j][i]);
                    plp[i] = rows.Any(r => r[i] != null && ((string)r[i]).Length > 4000);
                    U8(0xE7); U16(plp[i] ? 0xFFFF : 8000); Bytes(Collation);
                }
                BVarChar(reader.GetName(i));
            }
            foreach (object[] row in rows)
            {
                U8(0xD1);
                for (int i = 0; i < n; i++) WriteValue(kinds[i], plp[i], row[i]);
            }
            Done(doneToken, DoneMore | DoneCount, 0xC1, rows.Count);
        }

        static string Text(object value) => value is IFormattable f ? f.ToString(null, System.Globalization.CultureInfo.InvariantCulture) : value.ToString();

        void WriteValue(char kind, bool plp, object v)
        {
            if (v == null)
            {
                if (kind == 't' || kind == 'x') { if (plp) U64(-1); else U16(0xFFFF); }
                else U8(0);
                return;
            }
            switch (kind)
            {
                case 'g': U8(16); Bytes(((Guid)v).ToByteArray()); break;
                case 's': U8(2); U16(System.Convert.ToInt16(v)); break;
                case 'i': U8(4); U32(System.Convert.ToInt32(v)); break;
                case 'f': U8(8); Bytes(BitConverter.GetBytes(System.Convert.ToDouble(v))); break;
                case 'b': U8(1); U8((bool)v ? 1 : 0); break;
                case 'd':
                    DateTime d = v is DateOnly only ? only.ToDateTime(TimeOnly.MinValue) : (DateTime)v;
                    U8(8); U32((d.Date - new DateTime(1900, 1, 1)).Days); U32((long)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3));
                    break;
                default:
                    byte[] data = kind == 'x' ? (byte[])v : Encoding.Unicode.GetBytes((string)v);
                    if (plp) { U64(data.Length); if (data.Length > 0) { U32(data.Length); Bytes(data); } U32(0); }
                    else { U16(data.Length); Bytes(data); }
                    break;
            }
        }

        // ---- parameter values ----

        static object ReadValue(BinaryReader r)
        {
            byte type = r.ReadByte();
            switch (type)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
                {
                    r.ReadByte();
                    int len = r.ReadByte();
                    if (len == 0) return null;
                    byte[] b = r.ReadBytes(len);
                    switch (type)
                    {
                        case 0x26: return len == 1 ? b[0] : len == 2 ? BitConverter.ToInt16(b, 0) : len == 4 ? BitConverter.ToInt32(b, 0) : (object)BitConverter.ToInt64(b, 0);
                        case 0x68: return b[0] != 0;
                        case 0x6D: return len == 4 ? BitConverter.ToSingle(b, 0) : BitConverter.ToDouble(b, 0);
                        case 0x6E: return len == 4 ? BitConverter.ToInt32(b, 0) / 10000m : (((long)BitConverter.ToInt32(b, 0) << 32) | BitConverter.ToUInt32(b, 4)) / 10000m;
                        case 0x6F:
                            if (len == 4) return new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2));
                            return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(b, 4) / 0.3));
                        default: return new Guid(b);
                    }
                }
                case 0x6A: case 0x6C:
                {
                    r.ReadByte(); r.ReadByte();
                    int scale = r.ReadByte();
                    int len = r.ReadByte();
                    if (len == 0) return null;
                    bool positive = r.ReadByte() == 1;
                    byte[] mag = r.ReadBytes(len - 1);
                    var value = new System.Numerics.BigInteger(mag.Concat(new byte[] { 0 }).ToArray());
                    decimal d = (decimal)value / (decimal)Math.Pow(10, scale);
                    return positive ? d : -d;
                }
                case 0x28: case 0x29: case 0x2A:
                {
                    int scale = type == 0x28 ? 0 : r.ReadByte();
                    int len = r.ReadByte();
                    if (len == 0) return null;
                    byte[] b = r.ReadBytes(len);
                    long ticks = 0;
                    int timeLength = type == 0x28 ? 0 : len - (type == 0x2A ? 3 : 0);
                    for (int i = timeLength - 1; i >= 0; i--) ticks = (ticks << 8) | b[i];
                    ticks *= (long)Math.Pow(10, 7 - scale);
                    if (type == 0x29) return new TimeSpan(ticks);
                    int days = b[timeLength] | (b[timeLength + 1] << 8) | (b[timeLength + 2] << 16);
                    return new DateTime(1, 1, 1).AddDays(days).AddTicks(ticks);
                }
                case 0xE7: case 0xA7: case 0xEF: case 0xAF: case 0xA5: case 0xAD:
                {
                    ushort max = r.ReadUInt16();
                    bool text = type != 0xA5 && type != 0xAD;
                    if (text) r.ReadBytes(5);
                    byte[] data;
                    if (max == 0xFFFF)
                    {
                        ulong total = r.ReadUInt64();
                        if (total == ulong.MaxValue) return null;
                        var all = new MemoryStream();
                        for (uint chunk = r.ReadUInt32(); chunk != 0; chunk = r.ReadUInt32()) all.Write(r.ReadBytes((int)chunk), 0, (int)chunk);
                        data = all.ToArray();
                    }
                    else
                    {
                        ushort len = r.ReadUInt16();
                        if (len == 0xFFFF) return null;
                        data = r.ReadBytes(len);
                    }
                    if (!text) return data;
                    return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(data) : Encoding.Latin1.GetString(data);
                }
                case 0x63: case 0x23: case 0x22:
                {
                    r.ReadInt32();
                    if (type != 0x22) r.ReadBytes(5);
                    int pointer = r.ReadByte();
                    if (pointer == 0) return null;
                    r.ReadBytes(pointer + 8);
                    byte[] data = r.ReadBytes(r.ReadInt32());
                    return type == 0x22 ? data : type == 0x63 ? Encoding.Unicode.GetString(data) : (object)Encoding.Latin1.GetString(data);
                }
                default:
                    throw new NotSupportedException("Unsupported parameter type 0x" + type.ToString("X2"));
            }
        }
    }
}
