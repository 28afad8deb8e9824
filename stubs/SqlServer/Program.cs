// Stand-in for SQL Server: listens on 127.0.0.1 for System.Data.SqlClient (TDS, see Tds.cs), runs the
// SQL text it is sent unchanged against a SQLite database, and the stored procedures the application
// calls (Procedures.cs) against the same database.
//   mono SqlServer.exe <port> <SQLite database file>
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServer
{
    static class Program
    {
        static SQLiteConnection db;
        static readonly object dbLock = new object();

        static int Main(string[] args)
        {
            int port;
            if (args.Length != 2 || !int.TryParse(args[0], out port) || !File.Exists(args[1]))
            {
                Console.Error.WriteLine("usage: mono SqlServer.exe <port> <SQLite database file>");
                return 2;
            }
            db = new SQLiteConnection("Data Source=" + args[1]);
            db.Open();
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SQL Server stand-in on 127.0.0.1:{0}, database {1}", port, args[1]);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                client.NoDelay = true;
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        static void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    byte type;
                    for (byte[] message; (message = Tds.Read(stream, out type)) != null; )
                    {
                        byte[] reply;
                        // One request at a time on the database; the reply is sent after the lock is
                        // let go, so a client reading slowly holds up no other connection.
                        lock (dbLock) reply = Handle(type, message);
                        Tds.Send(stream, reply);
                    }
                }
                // A client that breaks off ends its own connection only.
                catch (Exception) { }
            }
        }

        static byte[] Handle(byte type, byte[] message)
        {
            Reply reply = new Reply();
            switch (type)
            {
                case Tds.PreLogin:
                    return Tds.PreLoginReply();
                case Tds.Login7:
                    reply.LoginAck();
                    break;
                case Tds.Attention:
                    reply.Done(Tds.Done, Tds.DoneAttention, 0, 0);
                    break;
                case Tds.SqlBatch:
                    Execute(reply, false, new List<Parameter>(), c => c.Select(Tds.Batch(message)));
                    break;
                case Tds.Rpc:
                    string procedure;
                    List<Parameter> parameters;
                    try { parameters = Tds.RpcRequest(message, out procedure); }
                    catch (Exception e) { return Failed(reply, true, e.Message); }
                    if (procedure == "sp_executesql")
                    {
                        // @stmt and @params come first; the statement's own parameters follow.
                        string sql = (string)parameters[0].Value;
                        Execute(reply, true, parameters, c => c.Select(sql), 2);
                    }
                    else
                    {
                        Action<Call> body;
                        if (!Procedures.All.TryGetValue(procedure, out body))
                            return Failed(reply, true, "Could not find stored procedure '" + procedure + "'.");
                        Execute(reply, true, parameters, body);
                    }
                    break;
                default:
                    return Failed(reply, false, "Packet type " + type + " is not supported by this stand-in.");
            }
            return reply.ToArray();
        }

        static byte[] Failed(Reply reply, bool rpc, string message)
        {
            reply.Error(message);
            reply.Done(rpc ? Tds.DoneProc : Tds.Done, Tds.DoneError, 0, 0);
            return reply.ToArray();
        }

        /// <summary>
        /// Runs a request in one transaction; on success sends its result sets and row counts, then
        /// (for RPC) the return status and the output parameters; on failure rolls back and sends the error.
        /// </summary>
        static void Execute(Reply reply, bool rpc, List<Parameter> parameters, Action<Call> body, int first = 0)
        {
            Call call = new Call(db, parameters.Skip(first));
            try
            {
                using (SQLiteTransaction transaction = db.BeginTransaction(true))
                {
                    body(call);
                    transaction.Commit();
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.GetBaseException().Message);
                Failed(reply, rpc, e.GetBaseException().Message);
                return;
            }
            byte done = rpc ? Tds.DoneInProc : Tds.Done;
            foreach (object result in call.Results)
            {
                ResultSet rs = result as ResultSet;
                if (rs != null) reply.Result(rs);
                reply.Done(done, Tds.DoneMore | Tds.DoneCount, rs != null ? Tds.CmdSelect : (ushort)0, rs != null ? rs.Rows.Count : (int)result);
            }
            if (!rpc)
            {
                reply.Done(Tds.Done, 0, 0, 0);
                return;
            }
            reply.ReturnStatus(0);
            for (int i = first; i < parameters.Count; i++)
            {
                if (!parameters[i].Output) continue;
                parameters[i].Value = call[parameters[i].Name];
                reply.ReturnValue(i, parameters[i]);
            }
            reply.Done(Tds.DoneProc, 0, 0, 0);
        }
    }

    /// <summary>One request's work on the database: its named parameters (in and out) and the results it sends back.</summary>
    class Call
    {
        readonly SQLiteConnection db;
        readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        /// <summary>Result sets and row counts, in the order they go back.</summary>
        public readonly List<object> Results = new List<object>();

        public Call(SQLiteConnection db, IEnumerable<Parameter> parameters)
        {
            this.db = db;
            foreach (Parameter p in parameters)
                values[p.Name.StartsWith("@") ? p.Name : "@" + p.Name] = p.Value;
        }

        public object this[string name]
        {
            get { object v; return values.TryGetValue(name, out v) && !(v is DBNull) ? v : null; }
            set { values[name] = value; }
        }

        /// <summary>A command with the request's parameters, and more as name, value pairs.</summary>
        SQLiteCommand Command(string sql, object[] more)
        {
            SQLiteCommand command = new SQLiteCommand(sql, db);
            Dictionary<string, object> all = new Dictionary<string, object>(values, StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < more.Length; i += 2) all[(string)more[i]] = more[i + 1];
            foreach (KeyValuePair<string, object> p in all) command.Parameters.AddWithValue(p.Key, p.Value ?? DBNull.Value);
            return command;
        }

        /// <summary>Runs SQL and sends back every result set it gives, or its row count when it gives none.</summary>
        public void Select(string sql, params object[] more)
        {
            using (SQLiteCommand command = Command(sql, more))
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                int sets = Results.Count;
                do { if (reader.FieldCount > 0) Results.Add(Read(reader)); } while (reader.NextResult());
                if (Results.Count == sets && reader.RecordsAffected >= 0) Results.Add(reader.RecordsAffected);
            }
        }

        public int Exec(string sql, params object[] more)
        {
            using (SQLiteCommand command = Command(sql, more)) return command.ExecuteNonQuery();
        }

        /// <summary>The first value of the first row, or null.</summary>
        public object Scalar(string sql, params object[] more)
        {
            using (SQLiteCommand command = Command(sql, more))
            {
                object v = command.ExecuteScalar();
                return v is DBNull ? null : v;
            }
        }

        public int NextID(string table, string column)
        {
            return Convert.ToInt32(Scalar("SELECT COALESCE(MAX(" + column + "), 0) + 1 FROM " + table));
        }

        public List<string> Columns(string table)
        {
            List<string> names = new List<string>();
            using (SQLiteCommand command = new SQLiteCommand("PRAGMA table_info(" + table + ")", db))
            using (SQLiteDataReader reader = command.ExecuteReader())
                while (reader.Read()) names.Add(reader.GetString(1));
            return names;
        }

        /// <summary>
        /// Reads a whole result set. Each column travels as the type its values share (a whole
        /// number as int when it fits, as SQL Server gives INT columns and COUNT), mixed values as text.
        /// </summary>
        static ResultSet Read(SQLiteDataReader reader)
        {
            int n = reader.FieldCount;
            ResultSet rs = new ResultSet { Names = new string[n], Kinds = new Kind[n] };
            Kind?[] declared = new Kind?[n];
            for (int i = 0; i < n; i++)
            {
                rs.Names[i] = reader.GetName(i);
                Type type = reader.GetFieldType(i);
                declared[i] = type.IsValueType ? KindOf(Activator.CreateInstance(type)) : Kind.Text;
            }
            while (reader.Read())
            {
                object[] row = new object[n];
                reader.GetValues(row);
                rs.Rows.Add(row);
            }
            for (int i = 0; i < n; i++)
            {
                Kind? kind = null;
                foreach (object[] row in rs.Rows)
                    if (!(row[i] is DBNull)) kind = Widen(kind, KindOf(row[i]));
                rs.Kinds[i] = kind ?? declared[i].Value;
            }
            return rs;
        }

        static Kind KindOf(object v)
        {
            if (v is bool) return Kind.Bit;
            if (v is int || v is short || v is byte) return Kind.Int;
            if (v is long) return (long)v >= int.MinValue && (long)v <= int.MaxValue ? Kind.Int : Kind.BigInt;
            if (v is double || v is float || v is decimal) return Kind.Float;
            return Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture).Length > 4000 ? Kind.LongText : Kind.Text;
        }

        static Kind Widen(Kind? a, Kind b)
        {
            if (a == null || a == b) return b;
            if (a <= Kind.Float && b <= Kind.Float) return a > b ? a.Value : b;
            return a == Kind.LongText || b == Kind.LongText ? Kind.LongText : Kind.Text;
        }
    }
}
