// Stand-in for SQL Server, for running and testing this project only: a small TDS 7.4 server on
// 127.0.0.1 that hands every statement to one SQLite database in memory (Mono.Data.Sqlite), shared
// by all connections. It speaks only what Mono's SqlClient sends for LINQ to SQL.
// Usage: mono SqlServer.exe schema.sql [port]
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

namespace Stubs {
    public static class SqlServer {
        static SqliteConnection db = new SqliteConnection("Data Source=:memory:");
        static readonly DateTime epoch = new DateTime(1900, 1, 1);

        public static void Main(string[] args) {
            db.Open();
            new SqliteCommand(Translate(File.ReadAllText(args[0])), db).ExecuteNonQuery();
            TcpListener listener = new TcpListener(IPAddress.Loopback, args.Length > 1 ? int.Parse(args[1]) : 1433);
            listener.Start();
            while (true) {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)).Start();
            }
        }

        /// <summary>
        /// Turns only what SQLite lacks of the T-SQL that LINQ to SQL and the schema send into SQLite's form.
        /// </summary>
        static string Translate(string sql) {
            // SCOPE_IDENTITY becomes last_insert_rowid() on the one shared SQLite connection, so
            // it yields the latest insert by any client, not only the caller's scope as in SQL
            // Server.
            sql = sql.Replace("[dbo].", "").Replace("(MAX)", "").Replace("SELECT CONVERT(Int,SCOPE_IDENTITY())", ";SELECT last_insert_rowid()");
            sql = Regex.Replace(sql, @"INT IDENTITY\(\d+, ?\d+\)", "INTEGER");
            return Regex.Replace(sql, @"^SELECT TOP \((.+?)\) (.*)$", "SELECT $2 LIMIT $1", RegexOptions.Singleline);
        }

        static void Serve(TcpClient client) {
            using (client) {
                Stream stream = client.GetStream();
                byte[] message;
                int type;
                while ((message = Read(stream, out type)) != null) {
                    BinaryReader r = new BinaryReader(new MemoryStream(message));
                    MemoryStream answer = new MemoryStream();
                    BinaryWriter w = new BinaryWriter(answer);
                    // All clients' statements run one at a time under this lock, unlike SQL
                    // Server, which runs sessions concurrently.
                    lock (db) {
                        try {
                            Handle(type, r, w);
                        } catch (Exception ex) {
                            answer.SetLength(0);
                            Error(w, ex.Message);
                        }
                    }
                    Send(stream, answer.ToArray());
                }
            }
        }

        static void Handle(int type, BinaryReader r, BinaryWriter w) {
            if (type == 0x12) {
                // PRELOGIN: VERSION and ENCRYPTION = not supported, so no TLS follows.
                w.Write(new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 10, 0, 0, 0, 0, 0, 2 });
                return;
            }
            // Any LOGIN7 is accepted without checking the user or password, unlike SQL Server,
            // which authenticates each login.
            if (type == 0x10) {
                // LOGIN7: collation, LOGINACK, DONE.
                w.Write(new byte[] { 0xE3, 8, 0, 7, 5, 9, 4, 0xD0, 0, 0x34, 0, 0xAD, 28, 0, 1, 0x74, 0, 0, 4 });
                VarChar(w, "SqlServer");
                w.Write(new byte[] { 10, 0, 0, 0 });
                Done(w, 0, 0);
                return;
            }
            r.ReadBytes(r.ReadInt32() - 4);
            if (type == 0x0E) {
                int request = r.ReadUInt16();
                // Transactions act on the one shared database, so a BEGIN from one client also
                // covers other clients' statements, unlike SQL Server's per-session transactions;
                // any request other than 5 or 7 is run as ROLLBACK.
                new SqliteCommand(request == 5 ? "BEGIN" : request == 7 ? "COMMIT" : "ROLLBACK", db).ExecuteNonQuery();
                w.Write(new byte[] { 0xE3, 11, 0, (byte)(request == 5 ? 8 : request + 2) });
                w.Write(request == 5 ? new byte[] { 8, 1, 0, 0, 0, 0, 0, 0, 0, 0 } : new byte[] { 0, 8, 1, 0, 0, 0, 0, 0, 0, 0 });
                Done(w, 0, 0);
                return;
            }
            SqliteCommand cmd = new SqliteCommand(db);
            if (type == 0x01) {
                cmd.CommandText = Encoding.Unicode.GetString(r.ReadBytes((int)(r.BaseStream.Length - r.BaseStream.Position)));
            } else {
                // RPC sp_executesql: the statement, its declarations, then @p0, @p1, ...
                r.ReadBytes(6);
                for (int i = 0; r.BaseStream.Position < r.BaseStream.Length; i++) {
                    string name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
                    r.ReadByte();
                    object value = Value(r);
                    if (i == 0) {
                        cmd.CommandText = (string)value;
                    } else if (i > 1) {
                        cmd.Parameters.AddWithValue(name, value ?? DBNull.Value);
                    }
                }
            }
            cmd.CommandText = Translate(cmd.CommandText);
            using (SqliteDataReader reader = cmd.ExecuteReader()) {
                do {
                    if (reader.FieldCount == 0) {
                        continue;
                    }
                    byte[] types = new byte[reader.FieldCount];
                    w.Write((byte)0x81);
                    w.Write((ushort)types.Length);
                    for (int i = 0; i < types.Length; i++) {
                        Type t = reader.GetFieldType(i);
                        // Columns are reported only as datetime, int or nvarchar(max), whatever
                        // their declared type in SQL Server terms, and long values go out as
                        // 4-byte ints.
                        types[i] = (byte)(t == typeof(DateTime) ? 0x6F : t == typeof(long) || t == typeof(int) ? 0x26 : 0xE7);
                        w.Write(0);
                        w.Write((ushort)1);
                        w.Write(types[i]);
                        w.Write(types[i] == 0xE7 ? new byte[] { 0xFF, 0xFF, 9, 4, 0xD0, 0, 0x34 } : new byte[] { (byte)(types[i] == 0x26 ? 4 : 8) });
                        VarChar(w, reader.GetName(i));
                    }
                    int rows = 0;
                    for (; reader.Read(); rows++) {
                        w.Write((byte)0xD1);
                        for (int i = 0; i < types.Length; i++) {
                            Write(w, types[i], reader.IsDBNull(i) ? null : reader.GetValue(i));
                        }
                    }
                    Done(w, 0x11, rows);
                } while (reader.NextResult());
                Done(w, 0x10, Math.Max(reader.RecordsAffected, 0));
            }
        }

        static object Value(BinaryReader r) {
            byte type = r.ReadByte();
            if (type == 0xE7) {
                int max = r.ReadUInt16();
                r.ReadBytes(5);
                if (max != 0xFFFF) {
                    int length = r.ReadUInt16();
                    return length == 0xFFFF ? null : Encoding.Unicode.GetString(r.ReadBytes(length));
                }
                if (r.ReadUInt64() == ulong.MaxValue) {
                    return null;
                }
                MemoryStream text = new MemoryStream();
                for (int n; (n = r.ReadInt32()) != 0; ) {
                    text.Write(r.ReadBytes(n), 0, n);
                }
                return Encoding.Unicode.GetString(text.ToArray());
            }
            r.ReadByte();
            int size = r.ReadByte();
            if (size == 0) {
                return null;
            }
            if (type == 0x26) {
                return size == 8 ? (object)r.ReadInt64() : r.ReadInt32();
            }
            if (type == 0x6F) {
                return epoch.AddDays(r.ReadInt32()).AddTicks(r.ReadUInt32() * 100000L / 3);
            }
            throw new NotSupportedException("TDS type " + type);
        }

        static void Write(BinaryWriter w, byte type, object value) {
            if (type == 0xE7) {
                if (value == null) {
                    w.Write(ulong.MaxValue);
                    return;
                }
                byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(value));
                w.Write((ulong)text.Length);
                if (text.Length > 0) {
                    w.Write(text.Length);
                    w.Write(text);
                }
                w.Write(0);
            } else if (value == null) {
                w.Write((byte)0);
            } else if (type == 0x26) {
                w.Write((byte)4);
                w.Write(Convert.ToInt32(value));
            } else {
                DateTime d = (DateTime)value;
                w.Write((byte)8);
                w.Write((d.Date - epoch).Days);
                w.Write((uint)Math.Round(d.TimeOfDay.Ticks * 3 / 100000.0));
            }
        }

        static void VarChar(BinaryWriter w, string s) {
            w.Write((byte)s.Length);
            w.Write(Encoding.Unicode.GetBytes(s));
        }

        static void Done(BinaryWriter w, int status, long count) {
            w.Write((byte)0xFD);
            w.Write((ushort)status);
            w.Write((ushort)0);
            w.Write(count);
        }

        static void Error(BinaryWriter w, string message) {
            w.Write((byte)0xAA);
            w.Write((ushort)(message.Length * 2 + 14));
            // Every failure goes out as error 50000, state 1, class 16, carrying SQLite's message
            // rather than SQL Server's own error number.
            w.Write(50000);
            w.Write(new byte[] { 1, 16 });
            w.Write((ushort)message.Length);
            w.Write(Encoding.Unicode.GetBytes(message));
            w.Write(new byte[] { 0, 0, 0, 0, 0, 0 });
            Done(w, 2, 0);
        }

        static byte[] Read(Stream s, out int type) {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            do {
                if (!Fill(s, header)) {
                    return null;
                }
                type = header[0];
                byte[] body = new byte[(header[2] << 8 | header[3]) - 8];
                if (!Fill(s, body)) {
                    return null;
                }
                message.Write(body, 0, body.Length);
            } while ((header[1] & 1) == 0);
            return message.ToArray();
        }

        static bool Fill(Stream s, byte[] buffer) {
            for (int n = 0, r; n < buffer.Length; n += r) {
                if ((r = s.Read(buffer, n, buffer.Length - n)) == 0) {
                    return false;
                }
            }
            return true;
        }

        static void Send(Stream s, byte[] data) {
            byte id = 1;
            int offset = 0;
            do {
                int n = Math.Min(4088, data.Length - offset);
                byte[] packet = new byte[n + 8];
                packet[0] = 4;
                packet[1] = (byte)(offset + n == data.Length ? 1 : 0);
                packet[2] = (byte)((n + 8) >> 8);
                packet[3] = (byte)(n + 8);
                packet[6] = id++;
                Buffer.BlockCopy(data, offset, packet, 8, n);
                s.Write(packet, 0, packet.Length);
                offset += n;
            } while (offset < data.Length);
        }
    }
}
