// Stand-in for SQL Server: the part of the TDS protocol (MS-TDS 7.4) that System.Data.SqlClient uses
// on a connection without encryption. It reads packets, SQL batches and RPC requests, and writes the
// replies: pre-login, login acknowledgement, result sets, row counts, output parameters and errors.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace SqlServer
{
    /// <summary>The TDS types a column or parameter travels as here (int, bigint, float, bit, nvarchar(4000), nvarchar(max)).</summary>
    enum Kind { Int, BigInt, Float, Bit, Text, LongText }

    class ResultSet
    {
        public string[] Names;
        public Kind[] Kinds;
        public List<object[]> Rows = new List<object[]>();
    }

    class Parameter
    {
        public string Name;
        public bool Output;
        public Kind Kind;
        public object Value;
    }

    static class Tds
    {
        public const byte SqlBatch = 1, Rpc = 3, Attention = 6, Login7 = 16, PreLogin = 18;
        public const byte Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
        public const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
        public const ushort CmdSelect = 0xC1;
        const int PacketSize = 4096;
        static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        /// <summary>Reads one message (its packets up to the one marked end-of-message); null when the client has gone.</summary>
        public static byte[] Read(Stream s, out byte type)
        {
            MemoryStream data = new MemoryStream();
            type = 0;
            while (true)
            {
                byte[] header = ReadExact(s, 8);
                if (header == null) return null;
                type = header[0];
                byte[] body = ReadExact(s, (header[2] << 8 | header[3]) - 8);
                if (body == null) return null;
                data.Write(body, 0, body.Length);
                if ((header[1] & 1) != 0) return data.ToArray();
            }
        }

        static byte[] ReadExact(Stream s, int n)
        {
            byte[] buffer = new byte[n];
            for (int read = 0, got; read < n; read += got)
                if ((got = s.Read(buffer, read, n - read)) <= 0) return null;
            return buffer;
        }

        /// <summary>Sends a reply as tabular-result packets (type 4) of at most the negotiated size.</summary>
        public static void Send(Stream s, byte[] data)
        {
            MemoryStream packets = new MemoryStream();
            byte packetID = 1;
            int offset = 0;
            do
            {
                // Packets are always cut at 4096 bytes, the size LoginAck announces, whatever size
                // the client asks for in LOGIN7; SQL Server uses the requested packet size, within
                // its limits.
                int n = Math.Min(PacketSize - 8, data.Length - offset);
                byte status = (byte)(offset + n == data.Length ? 1 : 0);
                packets.Write(new byte[] { 4, status, (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, packetID++, 0 }, 0, 8);
                packets.Write(data, offset, n);
                offset += n;
            } while (offset < data.Length);
            packets.WriteTo(s);
        }

        /// <summary>PRELOGIN reply: version 11.0, encryption not supported (so nothing is wrapped in TLS), instance accepted, no MARS.</summary>
        public static byte[] PreLoginReply()
        {
            byte[] tokens = { 0, 1, 2, 4 };
            byte[][] values = { new byte[] { 11, 0, 0x0C, 0x38, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0 } };
            MemoryStream w = new MemoryStream();
            int offset = tokens.Length * 5 + 1;
            for (int i = 0; i < tokens.Length; i++)
            {
                w.Write(new byte[] { tokens[i], (byte)(offset >> 8), (byte)offset, 0, (byte)values[i].Length }, 0, 5);
                offset += values[i].Length;
            }
            w.WriteByte(0xFF);
            foreach (byte[] v in values) w.Write(v, 0, v.Length);
            return w.ToArray();
        }

        /// <summary>The text of a SQL batch, after its ALL_HEADERS.</summary>
        public static string Batch(byte[] message)
        {
            int skip = BitConverter.ToInt32(message, 0);
            return Encoding.Unicode.GetString(message, skip, message.Length - skip);
        }

        /// <summary>An RPC request: the procedure's name (sp_executesql for ProcID 10) and its parameters in order.</summary>
        public static List<Parameter> RpcRequest(byte[] message, out string procedure)
        {
            BinaryReader r = new BinaryReader(new MemoryStream(message));
            r.BaseStream.Position = r.ReadInt32();
            ushort nameLength = r.ReadUInt16();
            if (nameLength == 0xFFFF)
            {
                ushort id = r.ReadUInt16();
                // Only ProcID 10 gets a name; SQL Server maps its other well-known ProcIDs, such
                // as sp_prepare or sp_cursoropen, to their procedures.
                procedure = id == 10 ? "sp_executesql" : "procedure #" + id;
            }
            else
                procedure = Encoding.Unicode.GetString(r.ReadBytes(nameLength * 2));
            // The option flags are read and ignored, while SQL Server acts on them, for instance
            // recompiling the procedure.
            r.ReadUInt16();
            List<Parameter> parameters = new List<Parameter>();
            while (r.BaseStream.Position < r.BaseStream.Length)
            {
                Parameter p = new Parameter { Name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2)) };
                p.Output = (r.ReadByte() & 1) != 0;
                byte type = r.ReadByte();
                switch (type)
                {
                    case 0x26: // INTN
                        p.Kind = r.ReadByte() == 8 ? Kind.BigInt : Kind.Int;
                        switch (r.ReadByte())
                        {
                            case 1: p.Value = (int)r.ReadByte(); break;
                            case 2: p.Value = (int)r.ReadInt16(); break;
                            case 4: p.Value = r.ReadInt32(); break;
                            case 8: p.Value = r.ReadInt64(); break;
                        }
                        break;
                    case 0x68: // BITN
                        r.ReadByte();
                        p.Kind = Kind.Bit;
                        if (r.ReadByte() != 0) p.Value = r.ReadByte() != 0;
                        break;
                    case 0x6D: // FLTN
                        r.ReadByte();
                        p.Kind = Kind.Float;
                        switch (r.ReadByte())
                        {
                            case 4: p.Value = (double)r.ReadSingle(); break;
                            case 8: p.Value = r.ReadDouble(); break;
                        }
                        break;
                    case 0xE7: case 0xEF: case 0xA7: case 0xAF: // NVARCHAR, NCHAR, VARCHAR, CHAR
                        ushort max = r.ReadUInt16();
                        // The collation is skipped and single-byte text is always decoded as
                        // Latin-1, while SQL Server decodes it by the collation the parameter
                        // carries.
                        r.ReadBytes(5);
                        p.Kind = max == 0xFFFF ? Kind.LongText : Kind.Text;
                        byte[] bytes = max == 0xFFFF ? ReadPlp(r) : ReadShort(r);
                        if (bytes != null) p.Value = (type >= 0xE7 ? Encoding.Unicode : Latin1).GetString(bytes);
                        break;
                    default:
                        // Any other parameter type, such as date, decimal or binary, ends the
                        // request with this exception; SQL Server accepts them.
                        throw new NotSupportedException(string.Format("Parameter {0}: TDS type 0x{1:X2} is not supported by this stand-in.", p.Name, type));
                }
                parameters.Add(p);
            }
            return parameters;
        }

        static byte[] ReadShort(BinaryReader r)
        {
            ushort length = r.ReadUInt16();
            return length == 0xFFFF ? null : r.ReadBytes(length);
        }

        static byte[] ReadPlp(BinaryReader r)
        {
            if (r.ReadUInt64() == ulong.MaxValue) return null;
            MemoryStream data = new MemoryStream();
            for (uint chunk; (chunk = r.ReadUInt32()) != 0; )
                data.Write(r.ReadBytes((int)chunk), 0, (int)chunk);
            return data.ToArray();
        }
    }

    /// <summary>The token stream of one reply.</summary>
    class Reply
    {
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        readonly MemoryStream buffer = new MemoryStream();
        readonly BinaryWriter w;

        public Reply() { w = new BinaryWriter(buffer); }

        public byte[] ToArray() { return buffer.ToArray(); }

        void BVarChar(string s) { w.Write((byte)s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }

        void EnvChange(byte type, string now, string before)
        {
            w.Write((byte)0xE3);
            w.Write((ushort)(3 + 2 * (now.Length + before.Length)));
            w.Write(type);
            BVarChar(now);
            BVarChar(before);
        }

        /// <summary>Accepts any login: database and collation, LOGINACK for TDS 7.4, packet size 4096.</summary>
        public void LoginAck()
        {
            // Every login gets the ePEP database and the collation below, whatever user, password
            // or database the LOGIN7 message names, and nothing is checked; SQL Server checks the
            // credentials and switches to the requested or default database.
            EnvChange(1, "ePEP", "master");
            w.Write((byte)0xE3);
            w.Write((ushort)8);
            w.Write((byte)7);
            w.Write((byte)5);
            w.Write(Collation);
            w.Write((byte)0);
            string name = "SQL Server stand-in";
            w.Write((byte)0xAD);
            w.Write((ushort)(10 + 2 * name.Length));
            w.Write((byte)1);
            w.Write(new byte[] { 0x74, 0, 0, 4 });
            BVarChar(name);
            w.Write(new byte[] { 11, 0, 0x0C, 0x38 });
            EnvChange(4, "4096", "4096");
            Done(Tds.Done, 0, 0, 0);
        }

        public void Done(byte token, ushort status, ushort command, long count)
        {
            w.Write(token);
            w.Write(status);
            w.Write(command);
            w.Write(count);
        }

        /// <summary>An ERROR token of severity 16, as RAISERROR gives.</summary>
        public void Error(string message)
        {
            if (message.Length > 4000) message = message.Substring(0, 4000);
            string server = "127.0.0.1";
            w.Write((byte)0xAA);
            w.Write((ushort)(4 + 1 + 1 + 2 + 2 * message.Length + 1 + 2 * server.Length + 1 + 4));
            w.Write(50000);
            w.Write((byte)1);
            w.Write((byte)16);
            w.Write((ushort)message.Length);
            w.Write(Encoding.Unicode.GetBytes(message));
            BVarChar(server);
            BVarChar("");
            w.Write(1);
        }

        public void Result(ResultSet rs)
        {
            w.Write((byte)0x81);
            w.Write((ushort)rs.Names.Length);
            for (int i = 0; i < rs.Names.Length; i++)
            {
                w.Write(0u);
                w.Write((ushort)1);
                TypeInfo(rs.Kinds[i]);
                BVarChar(rs.Names[i]);
            }
            foreach (object[] row in rs.Rows)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < row.Length; i++) Value(rs.Kinds[i], row[i]);
            }
        }

        public void ReturnStatus(int status)
        {
            w.Write((byte)0x79);
            w.Write(status);
        }

        public void ReturnValue(int ordinal, Parameter p)
        {
            w.Write((byte)0xAC);
            w.Write((ushort)ordinal);
            BVarChar(p.Name);
            w.Write((byte)1);
            w.Write(0u);
            w.Write((ushort)1);
            TypeInfo(p.Kind);
            Value(p.Kind, p.Value);
        }

        void TypeInfo(Kind kind)
        {
            switch (kind)
            {
                case Kind.Int: w.Write((byte)0x26); w.Write((byte)4); break;
                case Kind.BigInt: w.Write((byte)0x26); w.Write((byte)8); break;
                case Kind.Float: w.Write((byte)0x6D); w.Write((byte)8); break;
                case Kind.Bit: w.Write((byte)0x68); w.Write((byte)1); break;
                default:
                    w.Write((byte)0xE7);
                    w.Write((ushort)(kind == Kind.Text ? 8000 : 0xFFFF));
                    w.Write(Collation);
                    break;
            }
        }

        void Value(Kind kind, object v)
        {
            bool isNull = v == null || v is DBNull;
            switch (kind)
            {
                case Kind.Int:
                    if (isNull) w.Write((byte)0); else { w.Write((byte)4); w.Write(Convert.ToInt32(v, CultureInfo.InvariantCulture)); }
                    break;
                case Kind.BigInt:
                    if (isNull) w.Write((byte)0); else { w.Write((byte)8); w.Write(Convert.ToInt64(v, CultureInfo.InvariantCulture)); }
                    break;
                case Kind.Float:
                    if (isNull) w.Write((byte)0); else { w.Write((byte)8); w.Write(Convert.ToDouble(v, CultureInfo.InvariantCulture)); }
                    break;
                case Kind.Bit:
                    if (isNull) w.Write((byte)0); else { w.Write((byte)1); w.Write(Convert.ToBoolean(v, CultureInfo.InvariantCulture)); }
                    break;
                case Kind.Text:
                    if (isNull) { w.Write((ushort)0xFFFF); break; }
                    byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture));
                    w.Write((ushort)text.Length);
                    w.Write(text);
                    break;
                default:
                    if (isNull) { w.Write(ulong.MaxValue); break; }
                    byte[] plp = Encoding.Unicode.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture));
                    w.Write((ulong)plp.Length);
                    if (plp.Length > 0) { w.Write(plp.Length); w.Write(plp); }
                    w.Write(0);
                    break;
            }
        }
    }
}
