// A stand-in for SQL Server, for this project's tests and example only: SQL Server cannot be had here.
// It listens on 127.0.0.1:PORT, speaks the part of SQL Server's wire protocol (TDS) that Mono's
// System.Data.SqlClient uses (measured facts: shared/tds-notes.md), and hands the SQL to SQLite through
// Mono.Data.Sqlite, keeping its data in the file SQLITE_FILE. On top of SQLite it handles: @name
// parameters in any case; '...' + @p / @p + '...' as string concatenation; "select @v = expr ..." and
// "set @v = expr" (also into output parameters); "declare @v type [= expr]"; batches of statements
// separated by ';', each result set in order; "create procedure name @p type [output], ... as ..."
// (kept in the table sys_procedures, run when called, described to SqlCommandBuilder.DeriveParameters);
// the client's transactions; SQLite's errors as SQL errors; attention and connection reset.
// No TLS, no authentication: any login is accepted.
//
// Usage: mono SqlServer.exe PORT SQLITE_FILE
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServerStub
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: mono SqlServer.exe PORT SQLITE_FILE");
                return 2;
            }
            TcpListener listener = Server.Start(int.Parse(args[0]), args[1]);
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:{0}, data in {1}", ((IPEndPoint)listener.LocalEndpoint).Port, args[1]);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }

    public static class Server
    {
        /// <summary>Starts listening (port 0 picks a free one) and serves each client on its own background thread; Stop() the listener to end.</summary>
        public static TcpListener Start(int port, string file)
        {
            using (SqliteConnection db = Session.Open(file))
            using (var cmd = new SqliteCommand("create table if not exists sys_procedures(name text primary key collate nocase, params text, body text)", db))
            {
                cmd.ExecuteNonQuery();
            }
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        new Thread(() => new Session(client, file).Run()) { IsBackground = true }.Start();
                    }
                }
                catch (Exception)
                {
                    // the listener was stopped
                }
            }) { IsBackground = true }.Start();
            return listener;
        }
    }

    /// <summary>An error sent to the client with SQL Server's error number.</summary>
    class SqlError : Exception
    {
        public readonly int Number;
        public SqlError(string message, int number) : base(message) { Number = number; }
    }

    /// <summary>A parameter of an RPC request, with its TYPE_INFO as the client sent it.</summary>
    class Param
    {
        public string Name;
        public bool Out;
        public byte Tok, Prec, Scale;
        public int Len;
        public object Value;
    }

    /// <summary>One parameter of a declaration: "@name type[(n[,m])] [= default] [output]".</summary>
    class Decl
    {
        public string Name, Type;
        public int Len, Prec, Scale;
        public bool Out;
        public List<string> Default;
    }

    class Result
    {
        public List<string> Names = new List<string>(), Decl = new List<string>();
        public List<object[]> Rows = new List<object[]>();
        public int Changes;
    }

    class Reader
    {
        private readonly byte[] b;
        public int Pos;
        public Reader(byte[] bytes) { b = bytes; }
        public bool End { get { return Pos >= b.Length; } }
        public byte U8() { return b[Pos++]; }
        public int U16() { Pos += 2; return b[Pos - 2] | b[Pos - 1] << 8; }
        public int I32() { Pos += 4; return BitConverter.ToInt32(b, Pos - 4); }
        public long I64() { Pos += 8; return BitConverter.ToInt64(b, Pos - 8); }
        public byte[] Bytes(int n) { var r = new byte[n]; Buffer.BlockCopy(b, Pos, r, 0, n); Pos += n; return r; }
        public string Str(int chars) { return Encoding.Unicode.GetString(Bytes(chars * 2)); }
    }

    /// <summary>One client connection, with its own SQLite connection (so its own transaction).</summary>
    class Session
    {
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }, None = new byte[0];
        static readonly DateTime Epoch = new DateTime(1900, 1, 1);
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly Regex TokenRx = new Regex(@"[Nn]?'(?:[^']|'')*'|--[^\n]*|/\*[\s\S]*?\*/|\[[^\]]*\]|""[^""]*""|@@?[\w#$@]+|[\w#$.]+|\s+|<>|<=|>=|!=|\|\||.", RegexOptions.Compiled);
        static readonly Dictionary<string, int> SqlDbTypes = new Dictionary<string, int>
        {
            { "bigint", 0 }, { "binary", 1 }, { "bit", 2 }, { "char", 3 }, { "datetime", 4 }, { "decimal", 5 }, { "numeric", 5 }, { "float", 6 },
            { "int", 8 }, { "nchar", 10 }, { "ntext", 11 }, { "nvarchar", 12 }, { "real", 13 }, { "uniqueidentifier", 14 }, { "smallint", 16 },
            { "tinyint", 20 }, { "varbinary", 21 }, { "varchar", 22 },
        };

        readonly TcpClient client;
        readonly string file;
        readonly MemoryStream o = new MemoryStream();
        Stream net;
        SqliteConnection db;
        bool inTran;
        long tranId, mark; // mark: end of the last complete token, where a failed answer is cut before its error

        public Session(TcpClient client, string file) { this.client = client; this.file = file; }

        public static SqliteConnection Open(string file)
        {
            var c = new SqliteConnection("Data Source=" + file);
            c.Open();
            using (var cmd = new SqliteCommand("pragma busy_timeout=10000", c)) cmd.ExecuteNonQuery();
            return c;
        }

        public void Run()
        {
            try
            {
                using (client)
                using (db = Open(file))
                {
                    net = client.GetStream();
                    byte type;
                    bool reset;
                    for (byte[] msg; (msg = Receive(out type, out reset)) != null; )
                    {
                        // A reset-connection flag only rolls back an open transaction here,
                        // whereas SQL Server resets the whole session state, such as temporary
                        // tables and SET options, before it runs the request.
                        if (reset && inTran)
                        {
                            Sql("rollback");
                            inTran = false;
                        }
                        Handle(type, msg);
                        Send();
                    }
                }
            }
            catch (IOException) { }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        byte[] Receive(out byte type, out bool reset)
        {
            var ms = new MemoryStream();
            type = 0;
            reset = false;
            for (bool first = true; ; first = false)
            {
                byte[] h = ReadN(8);
                if (h == null) return null;
                if (first)
                {
                    type = h[0];
                    reset = (h[1] & 0x08) != 0;
                }
                byte[] body = ReadN((h[2] << 8 | h[3]) - 8);
                if (body == null) return null;
                ms.Write(body, 0, body.Length);
                if ((h[1] & 0x01) != 0) return ms.ToArray();
            }
        }

        byte[] ReadN(int n)
        {
            var b = new byte[n];
            for (int got = 0, k; got < n; got += k)
            {
                if ((k = net.Read(b, got, n - got)) <= 0) return null;
            }
            return b;
        }

        void Send()
        {
            byte[] all = o.ToArray();
            o.SetLength(mark = 0);
            int off = 0, id = 1;
            do
            {
                // Packets are cut at 4096 bytes whatever packet size the client asked for at
                // login, and the SPID bytes stay zero, whereas SQL Server uses the negotiated size
                // and the session's id.
                int n = Math.Min(4096 - 8, all.Length - off);
                var p = new byte[n + 8];
                p[0] = 0x04;
                p[1] = (byte)(off + n >= all.Length ? 1 : 0);
                p[2] = (byte)((n + 8) >> 8);
                p[3] = (byte)(n + 8);
                p[6] = (byte)id++;
                Buffer.BlockCopy(all, off, p, 8, n);
                net.Write(p, 0, p.Length);
                off += n;
            } while (off < all.Length);
        }

        void Handle(byte type, byte[] msg)
        {
            var r = new Reader(msg);
            if (type == 0x12)
            {
                // PRELOGIN: only ENCRYPTION, 0x02 = not supported (no TLS)
                o.Write(new byte[] { 0x01, 0, 6, 0, 1, 0xFF, 0x02 }, 0, 7);
                return;
            }
            // The login record is not parsed: user, password and initial catalog are ignored, and
            // no database-change notice is sent, whereas SQL Server checks the login and switches
            // to the named database.
            if (type == 0x10)
            {
                EnvChange(7, Collation, None);
                LoginAck();
                Done(0xFD, 0, 0, 0);
                return;
            }
            if (type == 0x06)
            {
                // Attention is only acknowledged. Each request has already run to its end before
                // the next message is read, so nothing is cancelled, unlike SQL Server, which
                // stops the running request.
                Done(0xFD, 0x20, 0, 0);
                return;
            }
            r.Pos = r.I32(); // skip ALL_HEADERS
            byte done = type == 0x03 ? (byte)0xFE : (byte)0xFD;
            try
            {
                if (type == 0x01) Exec(r.Str((msg.Length - r.Pos) / 2), Vars(), false);
                else if (type == 0x03) Rpc(r);
                else if (type == 0x0E) Tm(r.U16());
                else throw new NotSupportedException("TDS message type " + type);
                Done(done, 0, 0, 0);
            }
            catch (Exception e)
            {
                string message = e is SqliteException ? e.Message.Substring(e.Message.IndexOf('\n') + 1).Trim() : e.Message;
                o.SetLength(mark);
                // Any failure ends the whole batch here, and most failures get number 50000,
                // whereas SQL Server reports its own error numbers and goes on to the next
                // statement after many statement-level errors.
                Error(e is SqlError ? ((SqlError)e).Number : 50000, message);
                Done(done, 0x02, 0, 0);
            }
        }

        void Tm(int request)
        {
            byte[] descriptor = BitConverter.GetBytes(tranId);
            if (request == 5)
            {
                // Begin runs even inside a transaction, so a nested begin fails in SQLite, where
                // SQL Server only raises @@TRANCOUNT; the isolation level the client sends with
                // the request is ignored.
                Sql("begin");
                inTran = true;
                EnvChange(8, BitConverter.GetBytes(++tranId), None);
            }
            else if (request == 7 || request == 8)
            {
                if (inTran) Sql(request == 7 ? "commit" : "rollback");
                inTran = false;
                EnvChange(request == 7 ? 9 : 10, None, descriptor);
            }
            else throw new NotSupportedException("transaction request " + request);
        }

        void Rpc(Reader r)
        {
            int n = r.U16();
            // Of the numbered system procedures only sp_executesql is served; any other id is
            // looked up as a procedure named unknown and fails with 2812, whereas SQL Server runs
            // procedures such as sp_prepare.
            string proc = n == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "unknown") : Unquote(r.Str(n));
            r.U16(); // option flags
            var ps = new List<Param>();
            while (!r.End) ps.Add(ReadParam(r));
            Dictionary<string, object> vars = Vars();
            string body = null;
            if (proc == "sp_executesql")
            {
                body = (string)ps[0].Value;
                if (ps.Count > 1) foreach (Decl d in ParseDecl((string)ps[1].Value)) vars[d.Name] = null;
                foreach (Param p in ps.Skip(2)) vars[Bare(p.Name)] = p.Value;
            }
            else if (proc.Equals("sp_procedure_params_100_managed", StringComparison.OrdinalIgnoreCase))
            {
                DescribeProc(LoadProc(Unquote((string)ps.First(p => Bare(p.Name).Equals("procedure_name", StringComparison.OrdinalIgnoreCase)).Value)));
            }
            else
            {
                string[] def = LoadProc(proc) ?? throw new SqlError("Could not find stored procedure '" + proc + "'.", 2812);
                // A declared parameter that the call leaves out takes its default, or else null,
                // whereas SQL Server rejects the call with error 201 when a parameter without a
                // default is missing.
                foreach (Decl d in ParseDecl(def[0])) vars[d.Name] = d.Default == null ? null : Eval(d.Default, vars);
                foreach (Param p in ps) vars[Bare(p.Name)] = p.Value;
                List<string> bt = Tokens(def[1]), bs = Sig(bt);
                body = def[1];
                if (bs.Count > 1 && Is(bs[0], "begin") && Is(bs[bs.Count - 1], "end"))
                {
                    int from = bt.IndexOf(bs[0]) + 1;
                    body = string.Concat(bt.GetRange(from, bt.LastIndexOf(bs[bs.Count - 1]) - from));
                }
            }
            if (body != null) Exec(body, vars, true);
            W1(0x79);
            // The return status is always 0 here, whereas SQL Server sends the value the procedure
            // returned.
            W4(0); // RETURNSTATUS
            mark = o.Length;
            for (int i = 0; i < ps.Count; i++)
            {
                Param p = ps[i];
                if (!p.Out) continue;
                object v;
                vars.TryGetValue(Bare(p.Name), out v);
                W1(0xAC);
                W2(i);
                BVar(p.Name);
                W1(1);
                W4(0);
                W2(0);
                TypeInfo(p.Tok, p.Len, p.Prec, p.Scale);
                Value(p.Tok, p.Len, p.Scale, v);
                mark = o.Length;
            }
        }

        /// <summary>The answer of sp_procedure_params_100_managed, which DeriveParameters asks for.</summary>
        void DescribeProc(string[] def)
        {
            var rows = new List<object[]>();
            if (def != null)
            {
                rows.Add(new object[] { "@RETURN_VALUE", 4, 8, 0, 10, 0 });
                foreach (Decl d in ParseDecl(def[0]))
                {
                    int type;
                    // Types missing from SqlDbTypes, such as datetime2 or money, make
                    // DeriveParameters fail here, though SQL Server describes them.
                    if (!SqlDbTypes.TryGetValue(d.Type, out type)) throw new SqlError("Type " + d.Type + " of parameter @" + d.Name + " is not supported.", 50000);
                    rows.Add(new object[] { "@" + d.Name, d.Out ? 2 : 1, type, d.Len, d.Prec, d.Scale });
                }
            }
            WriteResult(new[] { "PARAMETER_NAME", "PARAMETER_TYPE", "MANAGED_DATA_TYPE", "CHARACTER_MAXIMUM_LENGTH", "NUMERIC_PRECISION", "NUMERIC_SCALE" },
                new[] { "nvarchar", "smallint", "smallint", "int", "smallint", "smallint" }, rows);
            Done(0xFF, 0x11, 0xC1, rows.Count);
        }

        string[] LoadProc(string name)
        {
            using (var cmd = new SqliteCommand("select params, body from sys_procedures where name = ?", db))
            {
                cmd.Parameters.Add(new SqliteParameter { Value = name });
                using (SqliteDataReader rd = cmd.ExecuteReader())
                {
                    return rd.Read() ? new[] { rd.GetString(0), rd.GetString(1) } : null;
                }
            }
        }

        /// <summary>Runs a batch (or a procedure's body) statement by statement, writing each answer.</summary>
        void Exec(string sql, Dictionary<string, object> vars, bool inProc)
        {
            List<string> toks = Tokens(sql), sig = Sig(toks);
            byte done = inProc ? (byte)0xFF : (byte)0xFD;
            if (sig.Count > 2 && Is(sig[0], "create") && (Is(sig[1], "procedure") || Is(sig[1], "proc")))
            {
                CreateProc(toks);
                Done(done, 0x01, 0, 0);
                return;
            }
            foreach (List<string> st in Split(toks, ";"))
            {
                List<string> s = Sig(st);
                if (s.Count == 0) continue;
                string kw = s[0].ToLowerInvariant();
                if (kw == "set" || kw == "declare")
                {
                    Assign(st.Skip(st.IndexOf(s[0]) + 1).ToList(), vars, kw == "declare");
                    continue;
                }
                if (kw == "select" && s.Count > 2 && s[1][0] == '@' && s[2] == "=")
                {
                    SelectAssign(st, vars);
                    continue;
                }
                // Other statements go to SQLite nearly as written, so T-SQL-only syntax such as
                // TOP or IF fails with a SQLite error instead of running as it would on SQL
                // Server.
                Result res = Query(st, vars);
                int cmd = kw == "insert" ? 0xC3 : kw == "update" ? 0xC5 : kw == "delete" ? 0xC4 : 0;
                if (res.Names.Count > 0)
                {
                    WriteResult(res.Names, res.Decl, res.Rows);
                    Done(done, 0x11, 0xC1, res.Rows.Count);
                }
                else if (cmd != 0) Done(done, 0x11, cmd, res.Changes);
                else Done(done, 0x01, 0, 0);
            }
        }

        void CreateProc(List<string> toks)
        {
            int i = 0;
            for (int seen = 0; seen < 2 || IsSpace(toks[i]); i++) if (!IsSpace(toks[i])) seen++;
            var name = new StringBuilder();
            for (; i < toks.Count && !IsSpace(toks[i]) && toks[i][0] != '@' && toks[i] != "("; i++) name.Append(toks[i]);
            int at = toks.FindIndex(i, t => Is(t, "as"));
            if (at < 0) throw new SqlError("Incorrect syntax: AS expected in CREATE PROCEDURE.", 156);
            string decl = string.Concat(toks.GetRange(i, at - i)).Trim();
            if (decl.StartsWith("(") && decl.EndsWith(")")) decl = decl.Substring(1, decl.Length - 2);
            // The body is stored without any check, so its syntax errors appear only when it is
            // called, and creating an existing name replaces it; SQL Server checks the syntax at
            // CREATE and rejects an existing name with error 2714.
            Sql("insert or replace into sys_procedures values(?, ?, ?)", Unquote(name.ToString()), decl, string.Concat(toks.Skip(at + 1)));
        }

        /// <summary>"set @v = expr" (other SET options are ignored) and "declare @v type [= expr], ...".</summary>
        void Assign(List<string> rest, Dictionary<string, object> vars, bool declare)
        {
            foreach (List<string> part in Split(rest, ","))
            {
                List<string> s = Sig(part);
                if (s.Count == 0 || s[0][0] != '@') return;
                int eq = part.IndexOf("=");
                if (eq >= 0) vars[Bare(s[0])] = Eval(part.GetRange(eq + 1, part.Count - eq - 1), vars);
                else if (declare) vars[Bare(s[0])] = null;
            }
        }

        /// <summary>"select @a = expr, @b = expr from ...": runs "select expr, expr from ..." and assigns the last row.</summary>
        void SelectAssign(List<string> st, Dictionary<string, object> vars)
        {
            var names = new List<string>();
            var q = new List<string>();
            bool inList = true, itemStart = false;
            int depth = 0;
            for (int i = 0; i < st.Count; i++)
            {
                string t = st[i];
                if (t == "(") depth++;
                else if (t == ")") depth--;
                if (depth == 0 && inList)
                {
                    if (Is(t, "select") || t == ",") itemStart = true;
                    else if (Is(t, "from")) inList = false;
                    else if (itemStart && !IsSpace(t))
                    {
                        itemStart = false;
                        int j = i + 1;
                        while (j < st.Count && IsSpace(st[j])) j++;
                        if (t[0] == '@' && j < st.Count && st[j] == "=")
                        {
                            names.Add(Bare(t));
                            i = j;
                            continue;
                        }
                    }
                }
                q.Add(t);
            }
            Result res = Query(q, vars);
            if (res.Rows.Count == 0) return;
            for (int c = 0; c < names.Count; c++) vars[names[c]] = res.Rows[res.Rows.Count - 1][c];
        }

        object Eval(List<string> expr, Dictionary<string, object> vars)
        {
            var q = new List<string> { "select " };
            q.AddRange(expr);
            Result r = Query(q, vars);
            return r.Rows.Count > 0 ? r.Rows[0][0] : null;
        }

        /// <summary>Turns one T-SQL statement into SQLite's and runs it: variables become positional parameters.</summary>
        Result Query(List<string> st, Dictionary<string, object> vars)
        {
            var sql = new StringBuilder();
            var args = new List<object>();
            for (int i = 0; i < st.Count; i++)
            {
                string t = st[i];
                if (t[0] == '@')
                {
                    object v;
                    if (!vars.TryGetValue(Bare(t), out v)) throw new SqlError("Must declare the scalar variable \"" + t + "\".", 137);
                    sql.Append('?');
                    args.Add(ToDb(v));
                }
                else if (t == "+" && (IsString(Near(st, i, -1)) || IsString(Near(st, i, 1)))) sql.Append("||");
                else if (Is(t, "max") && Near(st, i, -1) == "(" && Near(st, i, 1) == ")") sql.Append(int.MaxValue); // nvarchar(max)
                else sql.Append(IsString(t) && t[0] != '\'' ? t.Substring(1) : t);
            }
            var res = new Result();
            using (var cmd = new SqliteCommand(sql.ToString(), db))
            {
                foreach (object a in args) cmd.Parameters.Add(new SqliteParameter { Value = a });
                using (SqliteDataReader rd = cmd.ExecuteReader())
                {
                    for (int i = 0; i < rd.FieldCount; i++)
                    {
                        res.Names.Add(rd.GetName(i));
                        res.Decl.Add(rd.GetDataTypeName(i));
                    }
                    while (rd.Read())
                    {
                        var row = new object[rd.FieldCount];
                        rd.GetValues(row);
                        res.Rows.Add(row);
                    }
                    res.Changes = rd.RecordsAffected;
                }
            }
            return res;
        }

        void Sql(string sql, params object[] args)
        {
            using (var cmd = new SqliteCommand(sql, db))
            {
                foreach (object a in args) cmd.Parameters.Add(new SqliteParameter { Value = a });
                cmd.ExecuteNonQuery();
            }
        }

        static object ToDb(object v)
        {
            if (v == null) return DBNull.Value;
            if (v is bool) return (bool)v ? 1L : 0L;
            // Decimals reach SQLite as doubles, so digits beyond double precision are lost, unlike
            // the exact decimal values SQL Server keeps.
            if (v is decimal || v is float) return Convert.ToDouble(v, Inv);
            if (v is DateTime || v is Guid) return Text(v);
            return v;
        }

        static List<Decl> ParseDecl(string text)
        {
            var list = new List<Decl>();
            foreach (List<string> part in Split(Tokens(text ?? ""), ","))
            {
                List<string> s = Sig(part);
                if (s.Count < 2) continue;
                var d = new Decl { Name = Bare(s[0]), Type = s[1].ToLowerInvariant() };
                int i = 2;
                if (i < s.Count && s[i] == "(")
                {
                    d.Len = Is(s[i + 1], "max") ? -1 : int.Parse(s[i + 1], Inv);
                    if (s[i + 2] == ",") d.Scale = int.Parse(s[i + 3], Inv);
                    while (s[i] != ")") i++;
                    i++;
                }
                if (d.Type == "decimal" || d.Type == "numeric")
                {
                    d.Prec = d.Len > 0 ? d.Len : 18;
                    d.Len = 0;
                }
                for (; i < s.Count; i++)
                {
                    if (Is(s[i], "output") || Is(s[i], "out")) d.Out = true;
                    else if (s[i] == "=")
                    {
                        d.Default = new List<string>();
                        while (i + 1 < s.Count && !Is(s[i + 1], "output") && !Is(s[i + 1], "out")) d.Default.Add(s[++i]);
                    }
                }
                list.Add(d);
            }
            return list;
        }

        static List<string> Tokens(string sql) { return TokenRx.Matches(sql).Cast<Match>().Select(m => m.Value).ToList(); }
        static bool IsSpace(string t) { return char.IsWhiteSpace(t[0]) || t.StartsWith("--") || t.StartsWith("/*"); }
        static List<string> Sig(List<string> toks) { return toks.Where(t => !IsSpace(t)).ToList(); }
        static bool Is(string t, string word) { return string.Equals(t, word, StringComparison.OrdinalIgnoreCase); }
        static bool IsString(string t) { return t.Length > 1 && (t[0] == '\'' || t[1] == '\'' && (t[0] == 'N' || t[0] == 'n')); }
        static string Bare(string name) { return name.TrimStart('@'); }
        static string Unquote(string name) { return name.Substring(name.LastIndexOf('.') + 1).Trim('[', ']'); }
        static Dictionary<string, object> Vars() { return new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase); }

        static string Near(List<string> toks, int i, int step)
        {
            for (i += step; i >= 0 && i < toks.Count; i += step) if (!IsSpace(toks[i])) return toks[i];
            return "";
        }

        /// <summary>Splits tokens at a separator outside parentheses.</summary>
        static List<List<string>> Split(List<string> toks, string sep)
        {
            var parts = new List<List<string>> { new List<string>() };
            int depth = 0;
            foreach (string t in toks)
            {
                if (t == "(") depth++;
                else if (t == ")") depth--;
                if (t == sep && depth == 0) parts.Add(new List<string>());
                else parts[parts.Count - 1].Add(t);
            }
            return parts;
        }

        // ---- reading parameters ----

        Param ReadParam(Reader r)
        {
            var p = new Param { Name = r.Str(r.U8()) };
            p.Out = (r.U8() & 0x01) != 0;
            p.Tok = r.U8();
            switch (p.Tok)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x24: p.Len = r.U8(); break;
                case 0x6A: case 0x6C: p.Len = r.U8(); p.Prec = r.U8(); p.Scale = r.U8(); break;
                case 0xE7: case 0xEF: case 0xA7: case 0xAF: p.Len = r.U16(); r.Pos += 5; break;
                case 0xA5: case 0xAD: p.Len = r.U16(); break;
                case 0x63: r.Pos += 4 + 5; break;
                default: throw new NotSupportedException("Parameter type 0x" + p.Tok.ToString("X2") + " is not supported.");
            }
            p.Value = ReadValue(r, p);
            return p;
        }

        static object ReadValue(Reader r, Param p)
        {
            switch (p.Tok)
            {
                case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                    byte[] data;
                    if (p.Len == 0xFFFF)
                    {
                        if (r.I64() == -1) return null;
                        var ms = new MemoryStream();
                        for (int k; (k = r.I32()) != 0; ) ms.Write(r.Bytes(k), 0, k);
                        data = ms.ToArray();
                    }
                    else
                    {
                        int k = r.U16();
                        if (k == 0xFFFF) return null;
                        data = r.Bytes(k);
                    }
                    return p.Tok == 0xA5 || p.Tok == 0xAD ? (object)data : Enc(p.Tok).GetString(data);
                case 0x63:
                    int size = r.I32();
                    return size == -1 ? null : Encoding.Unicode.GetString(r.Bytes(size));
            }
            int len = r.U8();
            if (len == 0) return null;
            switch (p.Tok)
            {
                case 0x26: return len == 1 ? r.U8() : len == 2 ? (short)r.U16() : len == 4 ? r.I32() : r.I64();
                case 0x68: return r.U8() != 0;
                case 0x6D: return len == 4 ? BitConverter.ToSingle(r.Bytes(4), 0) : BitConverter.ToDouble(r.Bytes(8), 0);
                case 0x6F: return len == 4 ? Epoch.AddDays(r.U16()).AddMinutes(r.U16()) : Epoch.AddDays(r.I32()).AddMilliseconds(Math.Round((uint)r.I32() / 0.3));
                case 0x24: return new Guid(r.Bytes(16));
                default:
                    bool negative = r.U8() == 0;
                    var m = new byte[16];
                    Buffer.BlockCopy(r.Bytes(len - 1), 0, m, 0, len - 1);
                    return new decimal(BitConverter.ToInt32(m, 0), BitConverter.ToInt32(m, 4), BitConverter.ToInt32(m, 8), negative, p.Scale);
            }
        }

        static Encoding Enc(byte tok) { return tok == 0xE7 || tok == 0xEF ? Encoding.Unicode : Encoding.GetEncoding(28591); }
        static string Text(object v) { return v is DateTime ? ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss.fff", Inv) : Convert.ToString(v, Inv); }

        // ---- writing tokens ----

        void W1(int v) { o.WriteByte((byte)v); }
        void W2(int v) { W1(v); W1(v >> 8); }
        void W4(int v) { o.Write(BitConverter.GetBytes(v), 0, 4); }
        void W8(long v) { o.Write(BitConverter.GetBytes(v), 0, 8); }
        void Chars(string s) { byte[] b = Encoding.Unicode.GetBytes(s); o.Write(b, 0, b.Length); }
        void BVar(string s) { W1(s.Length); Chars(s); }

        void Done(byte token, int status, int curcmd, long count)
        {
            W1(token);
            W2(status);
            W2(curcmd);
            W8(count);
            mark = o.Length;
        }

        void EnvChange(int type, byte[] newValue, byte[] oldValue)
        {
            W1(0xE3);
            W2(3 + newValue.Length + oldValue.Length);
            W1(type);
            W1(newValue.Length);
            o.Write(newValue, 0, newValue.Length);
            W1(oldValue.Length);
            o.Write(oldValue, 0, oldValue.Length);
        }

        void LoginAck()
        {
            const string program = "Microsoft SQL Server";
            W1(0xAD);
            W2(1 + 4 + 1 + program.Length * 2 + 4);
            W1(1);
            o.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 }, 0, 4);
            BVar(program);
            o.Write(new byte[] { 12, 0, 0x07, 0xD0 }, 0, 4);
        }

        void Error(int number, string message)
        {
            const string server = "SqlServerStandIn";
            W1(0xAA);
            W2(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + 4);
            W4(number);
            W1(1);  // state
            W1(16); // class: the client throws SqlException
            W2(message.Length);
            Chars(message);
            BVar(server);
            BVar("");
            W4(1);
        }

        void WriteResult(IList<string> names, IList<string> decl, List<object[]> rows)
        {
            int n = names.Count;
            var tok = new byte[n];
            var len = new int[n];
            W1(0x81);
            W2(n);
            for (int c = 0; c < n; c++)
            {
                WireType(decl[c], rows, c, out tok[c], out len[c]);
                W4(0);
                W2(0x0009);
                TypeInfo(tok[c], len[c], 0, 0);
                BVar(names[c]);
            }
            foreach (object[] row in rows)
            {
                W1(0xD1);
                for (int c = 0; c < n; c++) Value(tok[c], len[c], 0, row[c]);
            }
        }

        /// <summary>A result column's wire type: from its declared type, else from its values; count(*) is int.</summary>
        static void WireType(string decl, List<object[]> rows, int c, out byte tok, out int len)
        {
            string d = (decl ?? "").ToLowerInvariant();
            List<object> vals = rows.Select(r => r[c]).Where(v => v != null && !(v is DBNull)).ToList();
            if (d == "")
            {
                d = vals.Count == 0 || vals.Any(v => v is string || v is byte[]) ? "nvarchar"
                    : vals.Any(v => v is double || v is float || v is decimal) ? "float"
                    : vals.All(v => v is DateTime) ? "datetime" : vals.All(v => v is bool) ? "bit" : "int";
            }
            // Character columns, including those declared char or varchar, are always sent as
            // nvarchar, whereas SQL Server sends varchar columns in their own type.
            tok = 0xE7;
            len = 8000;
            if (d.Contains("char") || d.Contains("text") || d.Contains("clob"))
            {
                if (vals.Any(v => Text(v).Length > 4000)) len = 0xFFFF;
            }
            else if (d.Contains("int"))
            {
                tok = 0x26;
                len = d.Contains("big") || vals.Any(v => Convert.ToInt64(v, Inv) != (int)Convert.ToInt64(v, Inv)) ? 8 : d.Contains("small") || d.Contains("tiny") ? 2 : 4;
            }
            else if (d.Contains("bit") || d.Contains("bool"))
            {
                tok = 0x68;
                len = 1;
            }
            else if (d.Contains("date") || d.Contains("time"))
            {
                tok = 0x6F;
                len = 8;
            }
            else if (new[] { "float", "real", "doub", "dec", "num", "money" }.Any(d.Contains))
            {
                // Decimal, numeric and money columns go out as float, so a reader gets a double
                // where SQL Server would send a decimal.
                tok = 0x6D;
                len = 8;
            }
        }

        void TypeInfo(byte tok, int len, byte prec, byte scale)
        {
            W1(tok);
            if (tok == 0xE7 || tok == 0xEF || tok == 0xA7 || tok == 0xAF)
            {
                W2(len);
                o.Write(Collation, 0, 5);
            }
            else if (tok == 0xA5 || tok == 0xAD) W2(len);
            else if (tok == 0x6A || tok == 0x6C)
            {
                W1(len);
                W1(prec);
                W1(scale);
            }
            else if (tok == 0x63) throw new NotSupportedException("ntext output parameters are not supported.");
            else W1(len);
        }

        void Value(byte tok, int len, byte scale, object v)
        {
            bool isNull = v == null || v is DBNull;
            switch (tok)
            {
                case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                    byte[] data = isNull ? null : v as byte[] ?? Enc(tok).GetBytes(Text(v));
                    if (len == 0xFFFF)
                    {
                        W8(isNull ? -1 : data.Length);
                        if (isNull) return;
                        if (data.Length > 0)
                        {
                            W4(data.Length);
                            o.Write(data, 0, data.Length);
                        }
                        W4(0);
                    }
                    else if (isNull) W2(0xFFFF);
                    else
                    {
                        W2(data.Length);
                        o.Write(data, 0, data.Length);
                    }
                    return;
            }
            if (isNull)
            {
                W1(0);
                return;
            }
            switch (tok)
            {
                case 0x26:
                    long x = Convert.ToInt64(v, Inv);
                    W1(len);
                    if (len == 8) W8(x);
                    else if (len == 4) W4((int)x);
                    else if (len == 2) W2((int)x);
                    else W1((int)x);
                    break;
                case 0x68:
                    W1(1);
                    W1(Convert.ToBoolean(v, Inv) ? 1 : 0);
                    break;
                case 0x6D:
                    W1(len);
                    if (len == 4) o.Write(BitConverter.GetBytes(Convert.ToSingle(v, Inv)), 0, 4);
                    else W8(BitConverter.DoubleToInt64Bits(Convert.ToDouble(v, Inv)));
                    break;
                case 0x6F:
                    DateTime t = v is DateTime ? (DateTime)v : DateTime.Parse(Text(v), Inv);
                    W1(8);
                    W4((t.Date - Epoch).Days);
                    W4((int)Math.Round(t.TimeOfDay.TotalMilliseconds * 0.3));
                    break;
                case 0x24:
                    W1(16);
                    o.Write((v is Guid ? (Guid)v : new Guid(Text(v))).ToByteArray(), 0, 16);
                    break;
                default: // decimal / numeric
                    decimal m = Math.Round(Convert.ToDecimal(v, Inv), scale);
                    while ((decimal.GetBits(m)[3] >> 16 & 0xFF) < scale) m *= 1.0m;
                    int[] bits = decimal.GetBits(m);
                    W1(17);
                    W1(m < 0 ? 0 : 1);
                    W4(bits[0]);
                    W4(bits[1]);
                    W4(bits[2]);
                    W4(0);
                    break;
            }
        }
    }
}
