// Stand-in for Microsoft SQL Server, which can't run here: a small TDS 7.4 server on 127.0.0.1
// that speaks what Mono's SqlClient sends (prelogin without encryption, login7 for any SQL login,
// SQL batch and RPC) and hands every query to an in-memory SQLite database built from
// northwind.sql. A stored procedure's body is a row of that database's Procedures table.
namespace SqlServer
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Net;
	using System.Net.Sockets;
	using System.Text;
	using System.Threading;
	using Mono.Data.Sqlite;

	public class TdsServer
	{
		private const int PacketSize = 4096;
		private static readonly DateTime SqlEpoch = new DateTime(1900, 1, 1);
		private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

		private readonly SqliteConnection db;
		private readonly TcpListener listener;

		/// <summary>Port 0 takes a free port.</summary>
		public TdsServer(int port)
		{
			this.db = new SqliteConnection("Data Source=:memory:");
			this.db.Open();
			using(SqliteCommand cmd = this.db.CreateCommand())
			{
				cmd.CommandText = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "northwind.sql"));
				cmd.ExecuteNonQuery();
			}
			this.listener = new TcpListener(IPAddress.Loopback, port);
		}

		public int Port
		{
			get { return ((IPEndPoint)this.listener.LocalEndpoint).Port; }
		}

		public static void Main(string[] args)
		{
			TdsServer server = new TdsServer(args.Length > 0 ? int.Parse(args[0]) : 1433);
			server.Start();
			Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + server.Port);
			Thread.Sleep(Timeout.Infinite);
		}

		public void Start()
		{
			this.listener.Start();
			Thread accept = new Thread(delegate()
			{
				while(true)
				{
					TcpClient client = this.listener.AcceptTcpClient();
					Thread t = new Thread(delegate() { this.Serve(client); });
					t.IsBackground = true;
					t.Start();
				}
			});
			accept.IsBackground = true;
			accept.Start();
		}

		private void Serve(TcpClient client)
		{
			try
			{
				this.Converse(client);
			}
			catch(IOException)
			{
				// The client went away.
			}
		}

		private void Converse(TcpClient client)
		{
			using(client)
			using(NetworkStream stream = client.GetStream())
			{
				byte type;
				byte[] message;
				while((message = ReadMessage(stream, out type)) != null)
				{
					MemoryStream reply = new MemoryStream();
					BinaryWriter w = new BinaryWriter(reply, Encoding.Unicode);
					switch(type)
					{
						case 0x12:
							WritePrelogin(w);
							break;
						// Any login name and password get a LOGINACK here, unlike SQL Server,
						// which checks the credentials and answers a wrong one with an error.
						case 0x10:
							WriteLoginAck(w);
							WriteDone(w, 0xFD, 0, 0);
							break;
						case 0x01:
							int start = SkipHeaders(message);
							// The batch text runs as SQLite SQL rather than T-SQL, so statements
							// that only T-SQL accepts come back as an error.
							this.Run(w, Encoding.Unicode.GetString(message, start, message.Length - start), new List<SqliteParameter>(), false);
							break;
						case 0x03:
							this.RunRpc(w, message);
							break;
						// Every other message type, attention included, gets a plain DONE, unlike
						// SQL Server, which acknowledges an attention with the attention bit set
						// in DONE.
						default:
							WriteDone(w, 0xFD, 0, 0);
							break;
					}
					SendMessage(stream, reply.ToArray());
				}
			}
		}

		private static byte[] ReadMessage(Stream s, out byte type)
		{
			MemoryStream message = new MemoryStream();
			byte[] header = new byte[8];
			type = 0;
			do
			{
				if(!ReadFully(s, header, 8))
				{
					return null;
				}
				type = header[0];
				byte[] body = new byte[((header[2] << 8) | header[3]) - 8];
				if(!ReadFully(s, body, body.Length))
				{
					return null;
				}
				message.Write(body, 0, body.Length);
			} while((header[1] & 0x01) == 0);
			return message.ToArray();
		}

		private static bool ReadFully(Stream s, byte[] buffer, int count)
		{
			for(int read = 0, n; read < count; read += n)
			{
				if((n = s.Read(buffer, read, count - read)) <= 0)
				{
					return false;
				}
			}
			return true;
		}

		private static void SendMessage(Stream s, byte[] data)
		{
			byte packetId = 1;
			int offset = 0;
			do
			{
				int n = Math.Min(PacketSize - 8, data.Length - offset);
				int length = n + 8;
				byte last = (byte)(offset + n == data.Length ? 0x01 : 0x00);
				s.Write(new byte[] { 0x04, last, (byte)(length >> 8), (byte)length, 0, 0, packetId++, 0 }, 0, 8);
				s.Write(data, offset, n);
				offset += n;
			} while(offset < data.Length);
		}

		private static int SkipHeaders(byte[] message)
		{
			return BitConverter.ToInt32(message, 0);
		}

		private static void WritePrelogin(BinaryWriter w)
		{
			// VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS, then their data.
			byte[] options = { 0x00, 6, 0x01, 1, 0x02, 1, 0x03, 4, 0x04, 1 };
			int offset = options.Length / 2 * 5 + 1;
			for(int i = 0; i < options.Length; i += 2)
			{
				w.Write(new byte[] { options[i], (byte)(offset >> 8), (byte)offset, 0, options[i + 1] });
				offset += options[i + 1];
			}
			w.Write((byte)0xFF);
			w.Write(new byte[] { 11, 0, 0x0B, 0xB8, 0, 0 });
			w.Write(new byte[] { 0x02, 0x00, 0, 0, 0, 0, 0x00 });
		}

		private static void WriteLoginAck(BinaryWriter w)
		{
			string name = "Microsoft SQL Server";
			w.Write((byte)0xAD);
			w.Write((short)(1 + 4 + 1 + name.Length * 2 + 4));
			w.Write(new byte[] { 0x01, 0x74, 0x00, 0x00, 0x04 });
			WriteBVarChar(w, name);
			w.Write(new byte[] { 11, 0, 0x0B, 0xB8 });
			// ENVCHANGE to the server's collation, which the client sends back with string parameters.
			w.Write(new byte[] { 0xE3, 8, 0, 7, 5 });
			w.Write(Collation);
			w.Write((byte)0);
		}

		private static void WriteDone(BinaryWriter w, byte token, int status, long rows)
		{
			w.Write(token);
			w.Write((short)status);
			w.Write((short)0xC1);
			w.Write(rows);
		}

		private static void WriteBVarChar(BinaryWriter w, string s)
		{
			w.Write((byte)s.Length);
			w.Write(Encoding.Unicode.GetBytes(s));
		}

		private void RunRpc(BinaryWriter w, byte[] message)
		{
			BinaryReader r = new BinaryReader(new MemoryStream(message), Encoding.Unicode);
			r.ReadBytes(SkipHeaders(message));
			int nameLength = r.ReadUInt16();
			string proc = nameLength == 0xFFFF ? "#" + r.ReadUInt16() : Encoding.Unicode.GetString(r.ReadBytes(nameLength * 2));
			r.ReadUInt16();
			List<SqliteParameter> parameters = new List<SqliteParameter>();
			string sql = null;
			try
			{
				while(r.BaseStream.Position < message.Length)
				{
					string name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
					r.ReadByte();
					parameters.Add(new SqliteParameter(name, ReadValue(r)));
				}
				if(proc == "#10")
				{
					// sp_executesql: the statement, its parameter declarations, then the values.
					sql = (string)parameters[0].Value;
					parameters.RemoveRange(0, 2);
				}
				else
				{
					proc = proc.Replace("[", "").Replace("]", "");
					proc = proc.StartsWith("dbo.") ? proc.Substring(4) : proc;
					using(SqliteCommand cmd = this.db.CreateCommand())
					{
						cmd.CommandText = "SELECT Body FROM Procedures WHERE Name = @Name";
						cmd.Parameters.Add(new SqliteParameter("@Name", proc));
						lock(this.db)
						{
							sql = (string)cmd.ExecuteScalar();
						}
					}
					if(sql == null)
					{
						throw new Exception("Could not find stored procedure '" + proc + "'.");
					}
				}
			}
			catch(Exception e)
			{
				WriteError(w, e.Message, 0xFE);
				return;
			}
			this.Run(w, sql, parameters, true);
		}

		private static object ReadValue(BinaryReader r)
		{
			byte type = r.ReadByte();
			switch(type)
			{
				case 0x26:
				case 0x6F:
				{
					r.ReadByte();
					int length = r.ReadByte();
					if(length == 0)
					{
						return DBNull.Value;
					}
					if(type == 0x6F)
					{
						DateTime d = SqlEpoch.AddDays(r.ReadInt32()).AddMilliseconds(r.ReadUInt32() / 0.3);
						return d.ToString("yyyy-MM-dd HH:mm:ss");
					}
					return length == 8 ? r.ReadInt64() : length == 4 ? r.ReadInt32() : length == 2 ? r.ReadInt16() : (long)r.ReadByte();
				}
				case 0xE7:
				case 0xEF:
				{
					int max = r.ReadUInt16();
					r.ReadBytes(5);
					byte[] bytes;
					if(max == 0xFFFF)
					{
						// Partially length-prefixed: total length, then chunks up to a zero-length one.
						if(r.ReadUInt64() == ulong.MaxValue)
						{
							return DBNull.Value;
						}
						MemoryStream data = new MemoryStream();
						for(int chunk; (chunk = r.ReadInt32()) > 0; )
						{
							data.Write(r.ReadBytes(chunk), 0, chunk);
						}
						bytes = data.ToArray();
					}
					else
					{
						int length = r.ReadUInt16();
						if(length == 0xFFFF)
						{
							return DBNull.Value;
						}
						bytes = r.ReadBytes(length);
					}
					string s = Encoding.Unicode.GetString(bytes);
					// NCHAR pads with blanks, which SQL Server ignores when it compares.
					return type == 0xEF ? s.TrimEnd(' ') : s;
				}
				default:
					// Only INTN, DATETIMN, NVARCHAR and NCHAR parameters are read, and any other
					// type fails the call, whereas SQL Server accepts every parameter type.
					throw new NotSupportedException("Parameter type 0x" + type.ToString("X2") + " is not supported.");
			}
		}

		/// <summary>Runs the SQL and writes each result set, then DONE (DONEPROC for an RPC).</summary>
		private void Run(BinaryWriter reply, string sql, List<SqliteParameter> parameters, bool rpc)
		{
			MemoryStream tokens = new MemoryStream();
			BinaryWriter w = new BinaryWriter(tokens, Encoding.Unicode);
			try
			{
				lock(this.db)
				{
					using(SqliteCommand cmd = this.db.CreateCommand())
					{
						cmd.CommandText = sql;
						cmd.Parameters.AddRange(parameters.ToArray());
						using(SqliteDataReader reader = cmd.ExecuteReader())
						{
							do
							{
								if(reader.FieldCount > 0)
								{
									WriteDone(w, (byte)(rpc ? 0xFF : 0xFD), 0x11, WriteResult(w, reader));
								}
							} while(reader.NextResult());
						}
					}
				}
			}
			catch(Exception e)
			{
				WriteError(reply, e.Message, (byte)(rpc ? 0xFE : 0xFD));
				return;
			}
			reply.Write(tokens.ToArray());
			if(rpc)
			{
				// The return status is always 0, unlike SQL Server, which sends the procedure's
				// own RETURN value.
				reply.Write((byte)0x79);
				reply.Write(0);
			}
			WriteDone(reply, (byte)(rpc ? 0xFE : 0xFD), 0, 0);
		}

		private static void WriteError(BinaryWriter w, string message, byte done)
		{
			MemoryStream token = new MemoryStream();
			BinaryWriter t = new BinaryWriter(token, Encoding.Unicode);
			// Every error goes out as number 50000, state 1 and severity 16, unlike SQL Server,
			// which gives each error its own number and severity.
			t.Write(50000);
			t.Write((byte)1);
			t.Write((byte)16);
			t.Write((short)message.Length);
			t.Write(Encoding.Unicode.GetBytes(message));
			WriteBVarChar(t, "SqlServer");
			WriteBVarChar(t, "");
			t.Write(1);
			w.Write((byte)0xAA);
			w.Write((short)token.Length);
			w.Write(token.ToArray());
			WriteDone(w, done, 0x02, 0);
		}

		private static int WriteResult(BinaryWriter w, SqliteDataReader reader)
		{
			List<object[]> rows = new List<object[]>();
			while(reader.Read())
			{
				object[] row = new object[reader.FieldCount];
				reader.GetValues(row);
				rows.Add(row);
			}
			// Each column's type is that of its first value, so a computed price stays a decimal.
			byte[] types = new byte[reader.FieldCount];
			w.Write((byte)0x81);
			w.Write((short)reader.FieldCount);
			for(int i = 0; i < reader.FieldCount; i++)
			{
				object sample = DBNull.Value;
				foreach(object[] row in rows)
				{
					if(row[i] != DBNull.Value)
					{
						sample = row[i];
						break;
					}
				}
				types[i] = TypeOf(sample, rows, i);
				w.Write(0);
				w.Write((short)0x0001);
				// 0x7F, a bigint, goes out as an 8-byte INTN.
				w.Write(types[i] == 0x7F ? (byte)0x26 : types[i]);
				if(types[i] == 0xE7)
				{
					w.Write((short)8000);
					w.Write(Collation);
				}
				else
				{
					w.Write(Length(types[i]));
				}
				WriteBVarChar(w, reader.GetName(i));
			}
			foreach(object[] row in rows)
			{
				w.Write((byte)0xD1);
				for(int i = 0; i < row.Length; i++)
				{
					WriteValue(w, types[i], row[i]);
				}
			}
			return rows.Count;
		}

		private static byte TypeOf(object sample, List<object[]> rows, int column)
		{
			if(sample is long)
			{
				foreach(object[] row in rows)
				{
					if(row[column] is long && (long)row[column] != (int)(long)row[column])
					{
						return 0x7F;
					}
				}
				return 0x26;
			}
			if(sample is int || sample is short || sample is byte)
			{
				return 0x26;
			}
			// Double and decimal columns go out as MONEYN with four decimals, so 12.34567 becomes
			// 123457 ten-thousandths and is read back as 12.3457. SQL Server instead sends FLTN
			// and DECIMALN for these columns.
			if(sample is double || sample is decimal)
			{
				return 0x6E;
			}
			if(sample is float)
			{
				return 0x6D;
			}
			if(sample is DateTime)
			{
				return 0x6F;
			}
			if(sample is bool)
			{
				return 0x68;
			}
			// Any other value, a blob included, goes out as NVARCHAR(4000) text.
			return 0xE7;
		}

		private static byte Length(byte type)
		{
			return (byte)(type == 0x68 ? 1 : type == 0x26 || type == 0x6D ? 4 : 8);
		}

		private static void WriteValue(BinaryWriter w, byte type, object value)
		{
			if(type == 0xE7)
			{
				if(value == DBNull.Value)
				{
					w.Write((ushort)0xFFFF);
					return;
				}
				byte[] s = Encoding.Unicode.GetBytes(Convert.ToString(value));
				w.Write((ushort)s.Length);
				w.Write(s);
				return;
			}
			if(value == DBNull.Value)
			{
				w.Write((byte)0);
				return;
			}
			switch(type)
			{
				case 0x7F:
					w.Write((byte)8);
					w.Write(Convert.ToInt64(value));
					break;
				case 0x26:
					w.Write((byte)4);
					w.Write(Convert.ToInt32(value));
					break;
				case 0x6E:
					long money = (long)Math.Round(Convert.ToDecimal(value) * 10000);
					w.Write((byte)8);
					w.Write((int)(money >> 32));
					w.Write((uint)money);
					break;
				case 0x6D:
					w.Write((byte)4);
					w.Write((float)value);
					break;
				case 0x6F:
					DateTime d = (DateTime)value;
					w.Write((byte)8);
					w.Write((d.Date - SqlEpoch).Days);
					w.Write((uint)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3));
					break;
				case 0x68:
					w.Write((byte)1);
					w.Write((bool)value);
					break;
			}
		}
	}
}
