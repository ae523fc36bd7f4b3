// 替代 SQL Server 的桩(stand-in for Microsoft SQL Server): TDS 7.4 协议中 System.Data.SqlClient 用到的部分
// (PRELOGIN、LOGIN7、RPC 请求，以及结果集、输出参数、返回状态、受影响行数和错误的应答)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    internal class RpcParam
    {
        public int Ordinal;
        public string Name;
        public bool Output;
        public bool Default;
        public object Value;
    }

    /// <summary>
    /// 一个客户端连接
    /// </summary>
    internal class TdsSession
    {
        internal const int PacketSize = 4096;
        private readonly TdsServer server;
        private readonly TcpClient client;
        private readonly NetworkStream stream;

        public TdsSession(TdsServer server, TcpClient client)
        {
            this.server = server;
            this.client = client;
            stream = client.GetStream();
        }

        public void Run()
        {
            try
            {
                while (true)
                {
                    byte type;
                    byte[] message = Read(out type);
                    TdsWriter output = new TdsWriter();
                    // LOGIN7 is acknowledged without checking the user or password. Every other
                    // message type, including a SQL batch (0x01), gets one empty packet back. SQL
                    // Server verifies the login and runs the batch.
                    if (type == 0x12)
                        output.PreLogin();
                    else if (type == 0x10)
                        output.LoginAck();
                    else if (type == 0x03)
                        Rpc(message, output);
                    Send(output.ToArray());
                }
            }
            catch (IOException)
            {
            }
            finally
            {
                client.Close();
            }
        }

        private byte[] Read(out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            do
            {
                stream.ReadExactly(header);
                byte[] body = new byte[(header[2] << 8 | header[3]) - 8];
                stream.ReadExactly(body);
                message.Write(body);
            } while ((header[1] & 0x01) == 0);
            type = header[0];
            return message.ToArray();
        }

        private void Send(byte[] data)
        {
            int offset = 0;
            byte id = 1;
            do
            {
                int n = Math.Min(PacketSize - 8, data.Length - offset);
                bool last = offset + n == data.Length;
                byte[] packet = new byte[n + 8];
                new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, id++, 0 }.CopyTo(packet, 0);
                Array.Copy(data, offset, packet, 8, n);
                stream.Write(packet);
                offset += n;
            } while (offset < data.Length);
        }

        private void Rpc(byte[] message, TdsWriter output)
        {
            try
            {
                BinaryReader r = new BinaryReader(new MemoryStream(message));
                r.ReadBytes(r.ReadInt32() - 4);
                // Only a named procedure is read here. SQL Server also accepts a name length of
                // 0xFFFF followed by a numeric procedure ID, which this code does not handle.
                string name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadUInt16() * 2));
                r.ReadUInt16();
                List<RpcParam> args = new List<RpcParam>();
                while (r.BaseStream.Position < message.Length)
                {
                    RpcParam p = new RpcParam { Ordinal = args.Count, Name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2)) };
                    byte status = r.ReadByte();
                    p.Output = (status & 0x01) != 0;
                    p.Default = (status & 0x02) != 0;
                    p.Value = ReadValue(r);
                    args.Add(p);
                }
                server.Call(name, args, output);
            }
            catch (Exception e)
            {
                // Output already written, such as result sets from earlier statements, is
                // discarded, so the client sees only the error. SQL Server delivers the results
                // produced before an error.
                output.BaseStream.SetLength(0);
                output.Error(e.Message);
            }
        }

        private static object ReadValue(BinaryReader r)
        {
            byte type = r.ReadByte();
            if (type == 0xE7)
            {
                r.ReadBytes(7);
                int length = r.ReadUInt16();
                return length == 0xFFFF ? null : Encoding.Unicode.GetString(r.ReadBytes(length));
            }
            if (type == 0x63)
            {
                r.ReadBytes(9);
                int length = r.ReadInt32();
                return length < 0 ? null : Encoding.Unicode.GetString(r.ReadBytes(length));
            }
            r.ReadByte();
            byte[] b = r.ReadBytes(r.ReadByte());
            if (b.Length == 0)
                return null;
            switch (type)
            {
                case 0x26:
                    return b.Length == 1 ? b[0] : b.Length == 2 ? BitConverter.ToInt16(b) : b.Length == 4 ? BitConverter.ToInt32(b) : (object)BitConverter.ToInt64(b);
                case 0x68:
                    return b[0] != 0;
                case 0x6D:
                    return b.Length == 4 ? BitConverter.ToSingle(b) : BitConverter.ToDouble(b);
                case 0x6F:
                    return TdsWriter.Epoch.AddDays(BitConverter.ToInt32(b)).AddTicks(BitConverter.ToUInt32(b, 4) * 100000L / 3);
            }
            // Only nvarchar, ntext, int, bit, float and datetime parameters are read. Other types
            // that SQL Server accepts, such as varchar, decimal or varbinary, throw here and reach
            // the client as an error.
            throw new NotSupportedException("TDS type 0x" + type.ToString("X2") + " is not supported.");
        }
    }

    /// <summary>
    /// 写应答的令牌流
    /// </summary>
    internal class TdsWriter : BinaryWriter
    {
        public static readonly DateTime Epoch = new DateTime(1900, 1, 1);
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private static readonly Dictionary<string, byte[]> FixedTypes = new Dictionary<string, byte[]>
        {
            { "int", new byte[] { 0x26, 4 } },
            { "tinyint", new byte[] { 0x26, 1 } },
            { "bigint", new byte[] { 0x26, 8 } },
            { "bit", new byte[] { 0x68, 1 } },
            { "float", new byte[] { 0x6D, 8 } },
            { "datetime", new byte[] { 0x6F, 8 } }
        };

        public TdsWriter()
            : base(new MemoryStream())
        {
        }

        public byte[] ToArray()
        {
            return ((MemoryStream)BaseStream).ToArray();
        }

        /// <summary>
        /// 列或参数声明的类型(或SQLite值的类型)对应的 SQL Server 类型
        /// </summary>
        public static string SqlType(string declared)
        {
            string type = Regex.Match(declared ?? "", @"^\w+").Value.ToLowerInvariant();
            if (type == "integer")
                return "int";
            if (type == "real")
                return "float";
            return FixedTypes.ContainsKey(type) || type == "ntext" ? type : "nvarchar";
        }

        private void BVarChar(string s)
        {
            Write((byte)s.Length);
            Write(Encoding.Unicode.GetBytes(s));
        }

        private void Token(byte token, Action<TdsWriter> body)
        {
            TdsWriter t = new TdsWriter();
            body(t);
            byte[] data = t.ToArray();
            Write(token);
            Write((ushort)data.Length);
            Write(data);
        }

        public void PreLogin()
        {
            // VERSION、ENCRYPTION(0x02 不支持加密)、INSTOPT、MARS
            Write(new byte[] { 0, 0, 21, 0, 6, 1, 0, 27, 0, 1, 2, 0, 28, 0, 1, 4, 0, 29, 0, 1, 0xFF, 15, 0, 0x07, 0xD0, 0, 0, 2, 0, 0 });
        }

        public void LoginAck()
        {
            // The acknowledgement always names database master, whatever database the login asked
            // for. SQL Server switches to the requested database.
            Token(0xE3, t => { t.Write((byte)1); t.BVarChar("master"); t.BVarChar("master"); });
            Token(0xE3, t => { t.Write((byte)7); t.Write((byte)5); t.Write(Collation); t.Write((byte)0); });
            Token(0xE3, t => { t.Write((byte)4); t.BVarChar(TdsSession.PacketSize.ToString()); t.BVarChar(TdsSession.PacketSize.ToString()); });
            Token(0xAD, t => { t.Write((byte)1); t.Write(new byte[] { 0x74, 0, 0, 4 }); t.BVarChar("Microsoft SQL Server"); t.Write(new byte[] { 15, 0, 0x07, 0xD0 }); });
            Done(0xFD, 0, 0, 0);
        }

        public void Done(byte token, ushort status, ushort command, long count)
        {
            Write(token);
            Write(status);
            Write(command);
            Write(count);
        }

        public void ReturnStatus(int value)
        {
            Write((byte)0x79);
            Write(value);
        }

        public void Error(string message)
        {
            Token(0xAA, t =>
            {
                // Every error is sent as number 50000, state 1, severity 16, with no server or
                // procedure name. SQL Server sends the actual error number.
                t.Write(50000);
                t.Write((byte)1);
                t.Write((byte)16);
                t.Write((ushort)message.Length);
                t.Write(Encoding.Unicode.GetBytes(message));
                t.BVarChar("");
                t.BVarChar("");
                t.Write(0);
            });
            Done(0xFE, 0x02, 0, 0);
        }

        public void ResultSet(SqliteDataReader reader)
        {
            bool more = reader.Read();
            string[] types = new string[reader.FieldCount];
            Write((byte)0x81);
            Write((ushort)types.Length);
            for (int i = 0; i < types.Length; i++)
            {
                types[i] = SqlType(reader.GetDataTypeName(i));
                Write(0);
                Write((ushort)0x0001);
                TypeInfo(types[i]);
                if (types[i] == "ntext")
                    Write((byte)0);
                BVarChar(reader.GetName(i));
            }
            int rows = 0;
            for (; more; more = reader.Read(), rows++)
            {
                Write((byte)0xD1);
                for (int i = 0; i < types.Length; i++)
                    Value(types[i], reader.GetValue(i));
            }
            Done(0xFF, 0x11, 0xC1, rows);
        }

        public void ReturnValue(int ordinal, string name, string type, object value)
        {
            Write((byte)0xAC);
            Write((ushort)ordinal);
            BVarChar(name);
            Write((byte)0x01);
            Write(0);
            Write((ushort)0);
            TypeInfo(type);
            Value(type, value);
        }

        private void TypeInfo(string type)
        {
            if (type == "nvarchar")
            {
                Write((byte)0xE7);
                Write((ushort)8000);
                Write(Collation);
            }
            else if (type == "ntext")
            {
                Write((byte)0x63);
                Write(int.MaxValue);
                Write(Collation);
            }
            else
                Write(FixedTypes[type]);
        }

        private void Value(string type, object value)
        {
            if (value == null || value is DBNull)
            {
                if (type == "nvarchar")
                    Write((ushort)0xFFFF);
                else
                    Write((byte)0);
                return;
            }
            if (type == "nvarchar" || type == "ntext")
            {
                byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
                if (type == "ntext")
                {
                    Write((byte)16);
                    Write(new byte[24]);
                    Write(text.Length);
                }
                else
                    Write((ushort)text.Length);
                Write(text);
                return;
            }
            Write(FixedTypes[type][1]);
            switch (type)
            {
                case "datetime":
                    DateTime d = Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                    Write((d.Date - Epoch).Days);
                    Write((uint)(d.TimeOfDay.Ticks * 3 / 100000));
                    break;
                case "float":
                    Write(Convert.ToDouble(value));
                    break;
                case "bigint":
                    Write(Convert.ToInt64(value));
                    break;
                case "int":
                    Write(Convert.ToInt32(value));
                    break;
                default:
                    Write(Convert.ToByte(value));
                    break;
            }
        }
    }
}
