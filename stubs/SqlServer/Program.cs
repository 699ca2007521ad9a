// Stand-in for SQL Server, which can't be had here. It listens on 127.0.0.1, speaks the part of
// TDS 7.4 that the library's System.Data.SqlClient uses (pre-login, login, SQL batches, RPC calls of
// stored procedures, local transactions) and hands every statement to MariaDB, where the shop's
// schema and procedures live. It holds no procedure bodies and no answers of its own.
// Usage: SqlServer <port> <MariaDB connection string>
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using MySqlConnector;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var builder = new MySqlConnectionStringBuilder(args[1])
            {
                AllowUserVariables = true,
                ConvertZeroDateTime = true
            };
            var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + args[0]);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => new Session(client, builder.ConnectionString).Run()) { IsBackground = true }.Start();
            }
        }
    }

    /// <summary>One client connection and the MariaDB connection behind it.</summary>
    internal class Session
    {
        private const int PacketSize = 4096;
        private readonly TcpClient client;
        private readonly NetworkStream stream;
        private readonly string mariaDb;
        private MySqlConnection db;
        private long transactions;

        public Session(TcpClient client, string mariaDb)
        {
            this.client = client;
            this.mariaDb = mariaDb;
            stream = client.GetStream();
        }

        public void Run()
        {
            try
            {
                while (true)
                {
                    byte type;
                    byte[] message = ReadMessage(out type);
                    if (message == null)
                        break;
                    switch (type)
                    {
                        case 0x12: Send(PreLoginResponse()); break;
                        case 0x10: Send(Login()); break;
                        case 0x01:
                            int start = SkipHeaders(message);
                            Send(Batch(Encoding.Unicode.GetString(message, start, message.Length - start)));
                            break;
                        case 0x03: Send(Rpc(new Reader(message, SkipHeaders(message)))); break;
                        case 0x0E: Send(Transaction(new Reader(message, SkipHeaders(message)).UShort())); break;
                        // An attention is acknowledged with DONE status 0x20 but cancels nothing,
                        // since each request in this stub is answered in full before the next
                        // message is read; SQL Server stops the running request.
                        case 0x06: var w = new Tokens(); w.Done(0xFD, 0x20, 0); Send(w); break;
                        default: var d = new Tokens(); d.Done(0xFD, 0, 0); Send(d); break;
                    }
                }
            }
            catch (Exception e)
            {
                if (!(e is IOException))
                    Console.Error.WriteLine("Session ended: " + e.Message);
            }
            finally
            {
                db?.Dispose();
                client.Close();
            }
        }

        private static int SkipHeaders(byte[] message)
        {
            return message.Length >= 4 ? BitConverter.ToInt32(message, 0) : 0;
        }

        private byte[] ReadMessage(out byte type)
        {
            var message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            while (true)
            {
                if (!ReadExactly(header))
                    return null;
                type = header[0];
                byte[] body = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadExactly(body))
                    return null;
                message.Write(body);
                if ((header[1] & 0x01) != 0)
                    return message.ToArray();
            }
        }

        private bool ReadExactly(byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = stream.Read(buffer, read, buffer.Length - read);
                if (n == 0)
                    return false;
                read += n;
            }
            return true;
        }

        private void Send(Tokens tokens)
        {
            byte[] payload = tokens.ToArray();
            int offset = 0;
            byte packetId = 1;
            do
            {
                int length = Math.Min(PacketSize - 8, payload.Length - offset);
                bool last = offset + length >= payload.Length;
                byte[] header = { 0x04, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, packetId++, 0 };
                stream.Write(header);
                stream.Write(payload, offset, length);
                offset += length;
            } while (offset < payload.Length);
        }

        private static Tokens PreLoginResponse()
        {
            // Options VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS, then the data.
            var w = new Tokens();
            byte[] lengths = { 6, 1, 1, 4, 1 };
            int offset = lengths.Length * 5 + 1;
            for (int i = 0; i < lengths.Length; i++)
            {
                w.Byte((byte)i);
                w.Byte((byte)(offset >> 8)); w.Byte((byte)offset);
                w.Byte(0); w.Byte(lengths[i]);
                offset += lengths[i];
            }
            w.Byte(0xFF);
            w.Bytes(new byte[] { 15, 0, 0x07, 0xD0, 0, 0 });
            w.Byte(2);
            w.Byte(0);
            w.Int(0);
            w.Byte(0);
            return w;
        }

        /// <summary>
        /// The LOGIN7 message is never read: in this stub any user name and password are accepted
        /// and the session uses the database of the MariaDB connection string, while SQL Server
        /// checks the login and switches to the database the client names.
        /// </summary>
        private Tokens Login()
        {
            var w = new Tokens();
            try
            {
                db = new MySqlConnection(mariaDb);
                db.Open();
                using (var mode = new MySqlCommand("SET SESSION sql_mode='MSSQL'", db))
                    mode.ExecuteNonQuery();
            }
            catch (MySqlException e)
            {
                // Login failures carry SQL Server's login-failed number but MariaDB's own message
                // text.
                w.Error(18456, e.Message);
                w.Done(0xFD, 0x02, 0);
                return w;
            }
            w.EnvChange(1, db.Database);
            w.EnvChangeCollation();
            w.EnvChange(4, PacketSize.ToString());
            var ack = new Tokens();
            ack.Byte(1);
            ack.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            ack.BVarChar("Microsoft SQL Server");
            ack.Bytes(new byte[] { 15, 0, 0x07, 0xD0 });
            w.Byte(0xAD);
            w.Short(ack.Length);
            w.Bytes(ack.ToArray());
            w.Done(0xFD, 0, 0);
            return w;
        }

        private Tokens Batch(string sql)
        {
            var w = new Tokens();
            try
            {
                using var command = new MySqlCommand(Translator.Translate(sql), db);
                using var reader = command.ExecuteReader();
                WriteResults(w, reader, 0xFD);
                w.Done(0xFD, 0x10, Math.Max(reader.RecordsAffected, 0));
            }
            catch (MySqlException e)
            {
                w.Error(50000, e.Message);
                w.Done(0xFD, 0x02, 0);
            }
            return w;
        }

        /// <summary>A transaction manager request: begin (5), commit (7) or roll back (8) MariaDB's transaction.</summary>
        private Tokens Transaction(int request)
        {
            var w = new Tokens();
            try
            {
                // The isolation level and name sent with a begin request are not read, and every
                // request number other than 5 and 7 runs ROLLBACK; SQL Server applies the
                // isolation level the client asks for.
                using (var command = new MySqlCommand(request == 5 ? "START TRANSACTION" : request == 7 ? "COMMIT" : "ROLLBACK", db))
                    command.ExecuteNonQuery();
                byte[] none = new byte[0];
                if (request == 5)
                    w.EnvChange(8, BitConverter.GetBytes(++transactions), none);
                else
                    w.EnvChange((byte)(request == 7 ? 9 : 10), none, BitConverter.GetBytes(transactions));
                w.Done(0xFD, 0, 0);
            }
            catch (MySqlException e)
            {
                w.Error(50000, e.Message);
                w.Done(0xFD, 0x02, 0);
            }
            return w;
        }

        private sealed class RpcParameter
        {
            public string Name;
            public bool Output;
            public TypeInfo Type;
            public object Value;
        }

        private Tokens Rpc(Reader r)
        {
            int nameLength = r.UShort();
            // A procedure sent by number, such as sp_executesql, gets the name "#" plus that
            // number and is then looked up in MariaDB like any named procedure, whereas SQL Server
            // runs its built-in procedure.
            string procedure = nameLength == 0xFFFF ? "#" + r.UShort() : r.Unicode(nameLength);
            r.UShort();
            var sent = new List<RpcParameter>();
            while (!r.End && r.Peek() != 0xFF && r.Peek() != 0x80)
            {
                var p = new RpcParameter { Name = r.Unicode(r.Byte()).TrimStart('@') };
                p.Output = (r.Byte() & 0x01) != 0;
                p.Type = TypeInfo.Read(r);
                p.Value = p.Type.ReadValue(r);
                sent.Add(p);
            }
            procedure = procedure.Replace("[", "").Replace("]", "");

            var w = new Tokens();
            try
            {
                var declared = ProcedureParameters(procedure);
                foreach (var p in sent)
                {
                    if (!declared.Exists(d => string.Equals(d.Name, p.Name, StringComparison.OrdinalIgnoreCase)))
                        throw new ProcedureException("Procedure or function " + procedure + " has too many arguments specified.");
                }
                var call = new MySqlCommand { Connection = db };
                var arguments = new List<string>();
                var outputs = new List<(RpcParameter Sent, string Variable)>();
                for (int i = 0; i < declared.Count; i++)
                {
                    var p = sent.Find(s => string.Equals(s.Name, declared[i].Name, StringComparison.OrdinalIgnoreCase));
                    // A declared parameter the client did not send is passed as NULL in this stub;
                    // SQL Server uses the parameter's default, or fails the call when it has none.
                    object value = p == null ? DBNull.Value : p.Value ?? DBNull.Value;
                    if (declared[i].Mode == "IN")
                    {
                        arguments.Add("@a" + i);
                        call.Parameters.AddWithValue("@a" + i, value);
                    }
                    else
                    {
                        string variable = "@__out" + i;
                        using (var set = new MySqlCommand("SET " + variable + " = @v", db))
                        {
                            set.Parameters.AddWithValue("@v", value);
                            set.ExecuteNonQuery();
                        }
                        arguments.Add(variable);
                        if (p != null && p.Output)
                            outputs.Add((p, variable));
                    }
                }
                call.CommandText = "CALL `" + procedure + "`(" + string.Join(", ", arguments) + ")";
                using (call)
                using (var reader = call.ExecuteReader())
                    WriteResults(w, reader, 0xFF);
                if (outputs.Count > 0)
                {
                    using var select = new MySqlCommand("SELECT " + string.Join(", ", outputs.ConvertAll(o => o.Variable)), db);
                    using var reader = select.ExecuteReader();
                    reader.Read();
                    for (int i = 0; i < outputs.Count; i++)
                        w.ReturnValue(sent.IndexOf(outputs[i].Sent), outputs[i].Sent.Name, outputs[i].Sent.Type, reader.IsDBNull(i) ? null : reader.GetValue(i));
                }
                // No RETURNSTATUS token is written, unlike SQL Server, which sends the procedure's
                // return status after each RPC.
                w.Done(0xFE, 0, 0);
            }
            catch (Exception e) when (e is MySqlException || e is ProcedureException)
            {
                w.Error(50000, e.Message);
                w.Done(0xFE, 0x02, 0);
            }
            return w;
        }

        private sealed class ProcedureException : Exception
        {
            public ProcedureException(string message) : base(message) { }
        }

        private List<(string Name, string Mode)> ProcedureParameters(string procedure)
        {
            var list = new List<(string, string)>();
            using (var exists = new MySqlCommand("SELECT COUNT(*) FROM information_schema.ROUTINES WHERE ROUTINE_SCHEMA = DATABASE() AND ROUTINE_TYPE = 'PROCEDURE' AND ROUTINE_NAME = @name", db))
            {
                exists.Parameters.AddWithValue("@name", procedure);
                if (Convert.ToInt32(exists.ExecuteScalar()) == 0)
                    throw new ProcedureException("Could not find stored procedure '" + procedure + "'.");
            }
            using var command = new MySqlCommand("SELECT PARAMETER_NAME, PARAMETER_MODE FROM information_schema.PARAMETERS WHERE SPECIFIC_SCHEMA = DATABASE() AND SPECIFIC_NAME = @name AND ROUTINE_TYPE = 'PROCEDURE' AND ORDINAL_POSITION > 0 ORDER BY ORDINAL_POSITION", db);
            command.Parameters.AddWithValue("@name", procedure);
            using var reader = command.ExecuteReader();
            while (reader.Read())
                list.Add((reader.GetString(0), reader.GetString(1)));
            return list;
        }

        /// <summary>Each result set as COLMETADATA, ROWs and a DONE (or DONEINPROC) token.</summary>
        private static void WriteResults(Tokens w, MySqlDataReader reader, byte doneToken)
        {
            do
            {
                if (reader.FieldCount == 0)
                    continue;
                var schema = reader.GetColumnSchema();
                var columns = new TypeInfo[reader.FieldCount];
                for (int i = 0; i < columns.Length; i++)
                    columns[i] = TypeInfo.ForColumn(reader.GetFieldType(i), schema[i].NumericScale ?? 0);
                w.Byte(0x81);
                w.Short(columns.Length);
                for (int i = 0; i < columns.Length; i++)
                {
                    w.Int(0);
                    w.Short(0x0001 | 0x0008);
                    columns[i].Write(w);
                    w.BVarChar(reader.GetName(i));
                }
                long rows = 0;
                while (reader.Read())
                {
                    w.Byte(0xD1);
                    for (int i = 0; i < columns.Length; i++)
                        columns[i].WriteValue(w, reader.IsDBNull(i) ? null : reader.GetValue(i));
                    rows++;
                }
                w.Done(doneToken, 0x01 | 0x10, rows);
            } while (reader.NextResult());
        }
    }

    /// <summary>Reads the little-endian fields of a client message.</summary>
    internal class Reader
    {
        private readonly byte[] data;
        private int position;

        public Reader(byte[] data, int position)
        {
            this.data = data;
            this.position = position;
        }

        public bool End => position >= data.Length;
        public byte Peek() => data[position];
        public byte Byte() => data[position++];
        public int UShort() { int v = BitConverter.ToUInt16(data, position); position += 2; return v; }
        public uint UInt() { uint v = BitConverter.ToUInt32(data, position); position += 4; return v; }
        public ulong ULong() { ulong v = BitConverter.ToUInt64(data, position); position += 8; return v; }
        public byte[] Bytes(int n) { byte[] v = new byte[n]; Array.Copy(data, position, v, 0, n); position += n; return v; }
        public string Unicode(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));
    }

    /// <summary>Builds a token stream, little-endian.</summary>
    internal class Tokens
    {
        private readonly MemoryStream buffer = new MemoryStream();

        public int Length => (int)buffer.Length;
        public byte[] ToArray() => buffer.ToArray();
        public void Byte(byte b) => buffer.WriteByte(b);
        public void Bytes(byte[] b) => buffer.Write(b);
        public void Short(int v) => Bytes(BitConverter.GetBytes((ushort)v));
        public void Int(int v) => Bytes(BitConverter.GetBytes(v));
        public void Long(long v) => Bytes(BitConverter.GetBytes(v));

        public void BVarChar(string s)
        {
            Byte((byte)s.Length);
            Bytes(Encoding.Unicode.GetBytes(s));
        }

        public void Done(byte token, int status, long rows)
        {
            Byte(token);
            Short(status);
            Short(token == 0xFD ? 0xC1 : 0xE0);
            Long(rows);
        }

        public void EnvChange(byte type, string value)
        {
            Byte(0xE3);
            Short(1 + 1 + value.Length * 2 + 1);
            Byte(type);
            BVarChar(value);
            Byte(0);
        }

        /// <summary>An ENVCHANGE whose values are B_VARBYTE (the transaction descriptors).</summary>
        public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
        {
            Byte(0xE3);
            Short(1 + 1 + newValue.Length + 1 + oldValue.Length);
            Byte(type);
            Byte((byte)newValue.Length);
            Bytes(newValue);
            Byte((byte)oldValue.Length);
            Bytes(oldValue);
        }

        public void EnvChangeCollation()
        {
            Byte(0xE3);
            Short(1 + 1 + 5 + 1);
            Byte(7);
            Byte(5);
            Bytes(TypeInfo.Collation);
            Byte(0);
        }

        public void Error(int number, string message)
        {
            var body = new Tokens();
            body.Int(number);
            body.Byte(1);
            body.Byte(16);
            body.Short(message.Length);
            body.Bytes(Encoding.Unicode.GetBytes(message));
            body.BVarChar("standin");
            body.BVarChar("");
            body.Int(1);
            Byte(0xAA);
            Short(body.Length);
            Bytes(body.ToArray());
        }

        public void ReturnValue(int ordinal, string name, TypeInfo type, object value)
        {
            Byte(0xAC);
            Short(ordinal);
            BVarChar("@" + name);
            Byte(0x01);
            Int(0);
            Short(0x0001);
            type.Write(this);
            type.WriteValue(this, value);
        }
    }

    /// <summary>
    /// A TDS TYPE_INFO: how a parameter or a column is sent, and its values read or written. Only the
    /// types the library's parameters use (Int, BigInt, Float, Decimal, Char, VarChar, NVarChar,
    /// DateTime) and the column types below.
    /// </summary>
    internal class TypeInfo
    {
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        /// <summary>The code page of <see cref="Collation"/> (SQL_Latin1_General_CP1): non-Unicode text.</summary>
        public static readonly Encoding CodePage1252 = CodePagesEncodingProvider.Instance.GetEncoding(1252);
        private static readonly DateTime Epoch = new DateTime(1900, 1, 1);

        public byte Type;
        public int Length;
        public byte Precision;
        public byte Scale;

        private bool Plp => Length == 0xFFFF && (Type == 0xA7 || Type == 0xAF || Type == 0xE7 || Type == 0xEF);
        private bool Unicode => Type == 0xE7 || Type == 0xEF;

        /// <summary>
        /// Column types come from the .NET type of the MariaDB value, not from the declared column:
        /// integers widen to int or bigint, decimals always report precision 38, and every other
        /// type, text included, is sent as nvarchar(max). SQL Server reports each column's declared
        /// type.
        /// </summary>
        public static TypeInfo ForColumn(Type type, int scale)
        {
            if (type == typeof(bool)) return new TypeInfo { Type = 0x68, Length = 1 };
            if (type == typeof(sbyte) || type == typeof(byte) || type == typeof(short) || type == typeof(ushort) || type == typeof(int))
                return new TypeInfo { Type = 0x26, Length = 4 };
            if (type == typeof(uint) || type == typeof(long) || type == typeof(ulong)) return new TypeInfo { Type = 0x26, Length = 8 };
            if (type == typeof(float) || type == typeof(double)) return new TypeInfo { Type = 0x6D, Length = 8 };
            if (type == typeof(decimal)) return new TypeInfo { Type = 0x6A, Length = 17, Precision = 38, Scale = (byte)scale };
            if (type == typeof(DateTime) || type == typeof(DateOnly)) return new TypeInfo { Type = 0x6F, Length = 8 };
            return new TypeInfo { Type = 0xE7, Length = 0xFFFF };
        }

        public static TypeInfo Read(Reader r)
        {
            var t = new TypeInfo { Type = r.Byte() };
            switch (t.Type)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6F:
                    t.Length = r.Byte(); break;
                case 0x6A: case 0x6C:
                    t.Length = r.Byte(); t.Precision = r.Byte(); t.Scale = r.Byte(); break;
                case 0xA7: case 0xAF: case 0xE7: case 0xEF:
                    t.Length = r.UShort(); r.Bytes(5); break;
                default:
                    throw new NotSupportedException("TDS type 0x" + t.Type.ToString("X2"));
            }
            return t;
        }

        public object ReadValue(Reader r)
        {
            if (Plp)
            {
                if (r.ULong() == ulong.MaxValue)
                    return null;
                var bytes = new MemoryStream();
                for (uint chunk = r.UInt(); chunk != 0; chunk = r.UInt())
                    bytes.Write(r.Bytes((int)chunk));
                return Decode(bytes.ToArray());
            }
            switch (Type)
            {
                case 0xA7: case 0xAF: case 0xE7: case 0xEF:
                    int length = r.UShort();
                    return length == 0xFFFF ? null : Decode(r.Bytes(length));
            }
            int size = r.Byte();
            if (size == 0)
                return null;
            byte[] v = r.Bytes(size);
            switch (Type)
            {
                case 0x26:
                    return size == 1 ? v[0] : size == 2 ? BitConverter.ToInt16(v, 0) : size == 4 ? BitConverter.ToInt32(v, 0) : (object)BitConverter.ToInt64(v, 0);
                case 0x68:
                    return v[0] != 0;
                case 0x6D:
                    return size == 4 ? BitConverter.ToSingle(v, 0) : (object)BitConverter.ToDouble(v, 0);
                case 0x6F:
                    return Epoch.AddDays(BitConverter.ToInt32(v, 0)).AddMilliseconds(BitConverter.ToUInt32(v, 4) * 10 / 3.0);
                case 0x6A: case 0x6C:
                    {
                        byte[] magnitude = new byte[size];
                        Array.Copy(v, 1, magnitude, 0, size - 1);
                        decimal value = (decimal)new BigInteger(magnitude) / (decimal)BigInteger.Pow(10, Scale);
                        return v[0] == 1 ? value : -value;
                    }
            }
            return null;
        }

        private object Decode(byte[] bytes)
        {
            return Unicode ? Encoding.Unicode.GetString(bytes) : CodePage1252.GetString(bytes);
        }

        public void Write(Tokens w)
        {
            w.Byte(Type);
            switch (Type)
            {
                case 0x6A: case 0x6C:
                    w.Byte((byte)Length); w.Byte(Precision); w.Byte(Scale); break;
                case 0xA7: case 0xAF: case 0xE7: case 0xEF:
                    w.Short(Length); w.Bytes(Collation); break;
                default:
                    w.Byte((byte)Length); break;
            }
        }

        /// <summary>Writes a MariaDB value in this type, converting it as SQL Server would.</summary>
        public void WriteValue(Tokens w, object value)
        {
            // Byte arrays are turned into UTF-8 text in this stub, so binary data reaches the
            // client as a string rather than as the varbinary SQL Server sends.
            if (value is byte[] raw)
                value = Encoding.UTF8.GetString(raw);
            if (value is DateOnly date)
                value = date.ToDateTime(TimeOnly.MinValue);
            switch (Type)
            {
                case 0xA7: case 0xAF: case 0xE7: case 0xEF:
                    {
                        byte[] bytes = value == null ? null
                            : Unicode ? Encoding.Unicode.GetBytes(Text(value)) : CodePage1252.GetBytes(Text(value));
                        if (Plp)
                        {
                            if (bytes == null) { w.Long(-1); return; }
                            w.Long(bytes.Length);
                            if (bytes.Length > 0) { w.Int(bytes.Length); w.Bytes(bytes); }
                            w.Int(0);
                        }
                        else if (bytes == null)
                            w.Short(0xFFFF);
                        else
                        {
                            // Fixed-length char and nchar values are padded with zero bytes up to
                            // the declared length, where SQL Server pads with spaces.
                            if (Type == 0xAF || Type == 0xEF)
                                Array.Resize(ref bytes, Math.Max(bytes.Length, Length));
                            w.Short(Math.Min(bytes.Length, Length));
                            w.Bytes(bytes.Take(Math.Min(bytes.Length, Length)).ToArray());
                        }
                        return;
                    }
            }
            if (value == null)
            {
                w.Byte(0);
                return;
            }
            switch (Type)
            {
                case 0x26:
                    w.Byte((byte)Length);
                    long n = Convert.ToInt64(value);
                    if (Length == 1) w.Byte((byte)n);
                    else if (Length == 2) w.Short((int)n);
                    else if (Length == 4) w.Int((int)n);
                    else w.Long(n);
                    return;
                case 0x68:
                    w.Byte(1);
                    w.Byte((byte)(Convert.ToBoolean(value is string s && s.Length == 1 ? Convert.ToInt32(s) : value) ? 1 : 0));
                    return;
                case 0x6D:
                    w.Byte((byte)Length);
                    if (Length == 4) w.Bytes(BitConverter.GetBytes(Convert.ToSingle(value)));
                    else w.Bytes(BitConverter.GetBytes(Convert.ToDouble(value)));
                    return;
                case 0x6F:
                    {
                        DateTime d = Convert.ToDateTime(value);
                        w.Byte(8);
                        w.Int((d.Date - Epoch).Days);
                        w.Int((int)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3));
                        return;
                    }
                case 0x6A: case 0x6C:
                    {
                        decimal d = Math.Round(Convert.ToDecimal(value), Scale);
                        byte[] magnitude = new BigInteger(Math.Abs(d) * (decimal)BigInteger.Pow(10, Scale)).ToByteArray();
                        byte[] field = new byte[16];
                        Array.Copy(magnitude, field, Math.Min(magnitude.Length, 16));
                        w.Byte(17);
                        w.Byte((byte)(d < 0 ? 0 : 1));
                        w.Bytes(field);
                        return;
                    }
                default:
                    throw new NotSupportedException("TDS type 0x" + Type.ToString("X2"));
            }
        }

        private static string Text(object value)
        {
            if (value is DateTime d)
                return d.ToString("yyyy-MM-dd HH:mm:ss.fff");
            if (value is bool b)
                return b ? "1" : "0";
            return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
