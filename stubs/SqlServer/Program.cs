// Stand-in SQL Server (the real server cannot be had here). It speaks only the part of TDS that
// SqlClient uses with BDSqlServer: PRELOGIN without encryption, LOGIN7, RPC calls of
// sp_executesql, and the transaction manager's begin, commit and rollback. Every statement runs
// as it is on the SQLite file named on the command line, one SQLite connection per client.
// Usage: mono SqlServer.exe PORT SQLITE_FILE
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("SQL Server stand-in on 127.0.0.1:" + args[0] + ", data in " + args[1]);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => new TdsSession(client, args[1]).Run()) { IsBackground = true }.Start();
            }
        }
    }

    internal class TdsSession
    {
        // Collation LCID 0x0409, sort id 0x34: SQL_Latin1_General_CP1_CI_AS, code page 1252.
        private static readonly byte[] Collation = { 0x09, 0x04, 0x00, 0x00, 0x34 };
        private static readonly Encoding Latin1 = Encoding.GetEncoding(1252);
        private readonly TcpClient client;
        private readonly string dataFile;
        private NetworkStream stream;
        private SqliteConnection db;
        private long transaction;
        private byte packetId;

        public TdsSession(TcpClient client, string dataFile)
        {
            this.client = client;
            this.dataFile = dataFile;
        }

        public void Run()
        {
            try
            {
                using (client)
                using (db = new SqliteConnection("Data Source=" + dataFile))
                {
                    db.Open();
                    Sql("PRAGMA busy_timeout = 10000");
                    stream = client.GetStream();
                    byte type;
                    byte[] message;
                    while ((message = Receive(out type)) != null)
                    {
                        switch (type)
                        {
                            // The client's PRELOGIN is not read, and every client gets the same
                            // reply. That reply declares encryption unsupported, so the login and
                            // all later packets travel in clear, whereas SQL Server answers the
                            // client's own options and can encrypt.
                            case 0x12: Reply(Prelogin()); break;
                            // LOGIN7 is not parsed: any user name and password are accepted and
                            // the session is always placed in master, whereas SQL Server checks
                            // the credentials and uses the database the client asks for.
                            case 0x10: Reply(Login()); break;
                            case 0x03: Reply(Rpc(new Reader(message))); break;
                            case 0x0E: Reply(TransactionManager(new Reader(message))); break;
                            default: throw new InvalidDataException("TDS packet type " + type + " is not served");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("client ended: " + ex.Message);
            }
        }

        private void Sql(string text)
        {
            using (SqliteCommand command = new SqliteCommand(text, db))
                command.ExecuteNonQuery();
        }

        // A message is one or more packets: 8-byte header (type, status, big-endian length, ...),
        // the last one with status bit 0x01.
        private byte[] Receive(out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            do
            {
                if (!ReadFully(header)) return null;
                type = header[0];
                byte[] body = new byte[(header[2] << 8 | header[3]) - 8];
                if (!ReadFully(body)) return null;
                message.Write(body, 0, body.Length);
            } while ((header[1] & 0x01) == 0);
            return message.ToArray();
        }

        private bool ReadFully(byte[] buffer)
        {
            for (int done = 0, read; done < buffer.Length; done += read)
                if ((read = stream.Read(buffer, done, buffer.Length - done)) == 0) return false;
            return true;
        }

        private void Reply(byte[] body)
        {
            const int max = 4096 - 8;
            for (int offset = 0; offset == 0 || offset < body.Length; offset += max)
            {
                int size = Math.Min(max, body.Length - offset);
                bool last = offset + size >= body.Length;
                byte[] header = { 0x04, (byte)(last ? 1 : 0), (byte)((size + 8) >> 8), (byte)(size + 8), 0, 0, ++packetId, 0 };
                stream.Write(header, 0, 8);
                stream.Write(body, offset, size);
            }
        }

        private static byte[] Prelogin()
        {
            // Options VERSION, ENCRYPTION (0x02: not supported), INSTOPT, THREADID (empty), MARS.
            byte[][] data = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
            MemoryStream reply = new MemoryStream();
            int offset = data.Length * 5 + 1;
            for (int option = 0; option < data.Length; offset += data[option].Length, option++)
                reply.Write(new byte[] { (byte)option, (byte)(offset >> 8), (byte)offset, 0, (byte)data[option].Length }, 0, 5);
            reply.WriteByte(0xFF);
            foreach (byte[] item in data) reply.Write(item, 0, item.Length);
            return reply.ToArray();
        }

        private static byte[] Login()
        {
            Tokens reply = new Tokens();
            reply.Token(0xAD, w => { w.Write((byte)1); w.Write(new byte[] { 0x74, 0, 0, 0x04 }); Tokens.BVarChar(w, "SQL Server stand-in"); w.Write(new byte[] { 15, 0, 0x07, 0xD0 }); });
            reply.Token(0xE3, w => { w.Write((byte)1); Tokens.BVarChar(w, "master"); Tokens.BVarChar(w, "master"); });
            reply.Token(0xE3, w => { w.Write((byte)7); w.Write((byte)5); w.Write(Collation); w.Write((byte)0); });
            reply.Token(0xE3, w => { w.Write((byte)4); Tokens.BVarChar(w, "4096"); Tokens.BVarChar(w, "4096"); });
            reply.Done(0, 0);
            return reply.ToArray();
        }

        // TM_BEGIN_XACT (5), TM_COMMIT_XACT (7) and TM_ROLLBACK_XACT (8), answered with the
        // matching ENVCHANGE (8, 9, 10) that carries the transaction descriptor.
        private byte[] TransactionManager(Reader request)
        {
            request.SkipAllHeaders();
            // Only the request kind is read. The isolation level and transaction name that follow
            // TM_BEGIN_XACT are ignored, so every transaction is a plain SQLite BEGIN whatever
            // level the client asked for.
            ushort kind = request.UInt16();
            Tokens reply = new Tokens();
            byte[] descriptor;
            switch (kind)
            {
                case 5:
                    Sql("BEGIN");
                    descriptor = BitConverter.GetBytes(++transaction);
                    reply.Token(0xE3, w => { w.Write((byte)8); w.Write((byte)8); w.Write(descriptor); w.Write((byte)0); });
                    break;
                case 7:
                case 8:
                    Sql(kind == 7 ? "COMMIT" : "ROLLBACK");
                    descriptor = BitConverter.GetBytes(transaction);
                    reply.Token(0xE3, w => { w.Write((byte)(kind == 7 ? 9 : 10)); w.Write((byte)0); w.Write((byte)8); w.Write(descriptor); });
                    break;
                default:
                    throw new InvalidDataException("transaction manager request " + kind + " is not served");
            }
            reply.Done(0, 0);
            return reply.ToArray();
        }

        // sp_executesql: @stmt, the parameter declarations, then the parameters themselves.
        private byte[] Rpc(Reader request)
        {
            request.SkipAllHeaders();
            if (request.UInt16() != 0xFFFF || request.UInt16() != 10)
                throw new InvalidDataException("only sp_executesql is served");
            request.UInt16();
            List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();
            while (!request.End)
            {
                string name = request.Text(request.Byte() * 2);
                request.Byte();
                parameters.Add(new KeyValuePair<string, object>(name, request.Value()));
            }
            Tokens reply = new Tokens();
            try
            {
                using (SqliteCommand command = new SqliteCommand((string)parameters[0].Value, db))
                {
                    // The declarations in parameters[1] are skipped, and values are bound by name
                    // as decoded, leaving their types to SQLite, whereas SQL Server converts each
                    // value to its declared type.
                    for (int i = 2; i < parameters.Count; i++)
                        command.Parameters.Add(new SqliteParameter(parameters[i].Key, parameters[i].Value));
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        // The reply ends with a plain DONE token carrying the count flag 0x10 and
                        // no RETURNSTATUS, where SQL Server closes an RPC with RETURNSTATUS and
                        // DONEPROC.
                        if (reader.FieldCount == 0)
                            reply.Done(0x10, reader.RecordsAffected);
                        else
                            reply.Done(0x10, reply.ResultSet(reader));
                    }
                }
            }
            catch (SqliteException ex)
            {
                reply = new Tokens();
                reply.Error(ex.Message);
                reply.Done(0x02, 0);
            }
            return reply.ToArray();
        }

        private class Reader
        {
            private readonly byte[] data;
            private int position;

            public Reader(byte[] data) { this.data = data; }
            public bool End { get { return position >= data.Length; } }
            public byte Byte() { return data[position++]; }
            public ushort UInt16() { position += 2; return BitConverter.ToUInt16(data, position - 2); }
            public byte[] Bytes(int count) { byte[] result = new byte[count]; Array.Copy(data, position, result, 0, count); position += count; return result; }
            public string Text(int byteCount) { return Encoding.Unicode.GetString(Bytes(byteCount)); }
            public void SkipAllHeaders() { position += BitConverter.ToInt32(data, position); }

            // A parameter's TYPE_INFO and value: INTN, DATETIMN, BIGVARCHAR or NVARCHAR.
            public object Value()
            {
                byte type = Byte();
                switch (type)
                {
                    case 0x26:
                        Byte();
                        switch (Byte())
                        {
                            case 0: return DBNull.Value;
                            case 1: return (int)Byte();
                            case 2: return BitConverter.ToInt16(Bytes(2), 0);
                            case 4: return BitConverter.ToInt32(Bytes(4), 0);
                            default: return BitConverter.ToInt64(Bytes(8), 0);
                        }
                    case 0x6F:
                        Byte();
                        if (Byte() == 0) return DBNull.Value;
                        int days = BitConverter.ToInt32(Bytes(4), 0);
                        uint ticks = BitConverter.ToUInt32(Bytes(4), 0);
                        return new DateTime(1900, 1, 1).AddDays(days).AddTicks((long)ticks * TimeSpan.TicksPerSecond / 300);
                    case 0xA7:
                    case 0xE7:
                        bool partial = UInt16() == 0xFFFF;
                        Bytes(5);
                        byte[] bytes;
                        if (partial)
                        {
                            if (BitConverter.ToUInt64(Bytes(8), 0) == ulong.MaxValue) return DBNull.Value;
                            MemoryStream chunks = new MemoryStream();
                            for (int length; (length = BitConverter.ToInt32(Bytes(4), 0)) > 0; )
                                chunks.Write(Bytes(length), 0, length);
                            bytes = chunks.ToArray();
                        }
                        else
                        {
                            ushort length = UInt16();
                            if (length == 0xFFFF) return DBNull.Value;
                            bytes = Bytes(length);
                        }
                        return type == 0xE7 ? Encoding.Unicode.GetString(bytes) : Latin1.GetString(bytes);
                    default:
                        throw new InvalidDataException("parameter type " + type + " is not served");
                }
            }
        }

        private class Tokens
        {
            private readonly MemoryStream buffer = new MemoryStream();
            private readonly BinaryWriter writer;

            public Tokens() { writer = new BinaryWriter(buffer, Encoding.Unicode); }
            public byte[] ToArray() { return buffer.ToArray(); }

            public static void BVarChar(BinaryWriter w, string text)
            {
                w.Write((byte)text.Length);
                w.Write(Encoding.Unicode.GetBytes(text));
            }

            // A token whose body is preceded by its 2-byte length.
            public void Token(byte type, Action<BinaryWriter> body)
            {
                MemoryStream content = new MemoryStream();
                body(new BinaryWriter(content));
                writer.Write(type);
                writer.Write((ushort)content.Length);
                writer.Write(content.ToArray());
            }

            public void Done(ushort status, long rowCount)
            {
                writer.Write((byte)0xFD);
                writer.Write(status);
                writer.Write((ushort)0);
                writer.Write(rowCount);
            }

            public void Error(string message)
            {
                Token(0xAA, w =>
                {
                    // Every failure is sent as error 50000, state 1, class 16 with SQLite's
                    // message, while SQL Server gives each error its own number and severity.
                    w.Write(50000);
                    w.Write((byte)1);
                    w.Write((byte)16);
                    w.Write((ushort)message.Length);
                    w.Write(Encoding.Unicode.GetBytes(message));
                    BVarChar(w, "stand-in");
                    BVarChar(w, "");
                    w.Write(1);
                });
            }

            // COLMETADATA and one ROW per row. Column types come from the declared SQLite type,
            // else from the first value found.
            public int ResultSet(SqliteDataReader reader)
            {
                List<object[]> rows = new List<object[]>();
                while (reader.Read())
                {
                    object[] row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    rows.Add(row);
                }
                Column[] columns = new Column[reader.FieldCount];
                writer.Write((byte)0x81);
                writer.Write((ushort)columns.Length);
                for (int i = 0; i < columns.Length; i++)
                {
                    object[] sample = rows.Find(r => r[i] != DBNull.Value);
                    columns[i] = ColumnType(reader.GetDataTypeName(i), sample == null ? null : sample[i]);
                    writer.Write(0);
                    writer.Write((ushort)1);
                    switch (columns[i])
                    {
                        case Column.Float: writer.Write(new byte[] { 0x6D, 8 }); break;
                        case Column.DateTime: writer.Write(new byte[] { 0x6F, 8 }); break;
                        case Column.NVarChar: writer.Write((byte)0xE7); writer.Write((ushort)8000); writer.Write(Collation); break;
                        default: writer.Write(new byte[] { 0x26, (byte)columns[i] }); break;
                    }
                    BVarChar(writer, reader.GetName(i));
                }
                foreach (object[] row in rows)
                {
                    writer.Write((byte)0xD1);
                    for (int i = 0; i < row.Length; i++)
                        WriteValue(columns[i], row[i]);
                }
                return rows.Count;
            }

            private static Column ColumnType(string declared, object value)
            {
                declared = (declared ?? "").ToUpperInvariant();
                if (declared.Contains("SMALLINT")) return Column.SmallInt;
                if (declared.Contains("INT")) return Column.Int;
                if (declared.Contains("CHAR") || declared.Contains("TEXT")) return Column.NVarChar;
                if (declared.Contains("DATE") || declared.Contains("TIME") || value is DateTime) return Column.DateTime;
                if (value is long) return (long)value == (int)(long)value ? Column.Int : Column.BigInt;
                if (value is double) return Column.Float;
                return Column.NVarChar;
            }

            private void WriteValue(Column column, object value)
            {
                if (value == null || value == DBNull.Value)
                {
                    if (column == Column.NVarChar) writer.Write((ushort)0xFFFF);
                    else writer.Write((byte)0);
                    return;
                }
                switch (column)
                {
                    case Column.SmallInt: writer.Write((byte)2); writer.Write(Convert.ToInt16(value)); break;
                    case Column.Int: writer.Write((byte)4); writer.Write(Convert.ToInt32(value)); break;
                    case Column.BigInt: writer.Write((byte)8); writer.Write(Convert.ToInt64(value)); break;
                    case Column.Float: writer.Write((byte)8); writer.Write(Convert.ToDouble(value)); break;
                    case Column.DateTime:
                        DateTime date = Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                        writer.Write((byte)8);
                        writer.Write((date.Date - new DateTime(1900, 1, 1)).Days);
                        writer.Write((uint)Math.Round(date.TimeOfDay.TotalMilliseconds * 0.3));
                        break;
                    default:
                        byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
                        writer.Write((ushort)text.Length);
                        writer.Write(text);
                        break;
                }
            }
        }

        // The value of each integer kind is its INTN length.
        private enum Column { SmallInt = 2, Int = 4, BigInt = 8, Float, DateTime, NVarChar }
    }
}
