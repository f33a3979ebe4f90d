// Stands in for Microsoft SQL Server: a TDS 7.4 server that Mono's managed System.Data.SqlClient talks
// to (plain SQL login, no encryption). Every batch and RPC is translated (SqlTranslate.cs) and run on
// PostgreSQL 15 through Npgsql; the results go back as TDS tokens. No answer is made up here.
//
// usage: dotnet tds.dll PORT "Npgsql connection string (the database comes from Initial Catalog)"
//        dotnet tds.dll --translate < file.sql     (shows the PostgreSQL text of a T-SQL batch)
//
// Stored procedure calling convention (full text in CALLING.md):
//   RPC svg_sp_x(@a, @b, @out OUTPUT)  ->  select * from svg_sp_x("a" => $1, "b" => $2)
//   - input parameter names lose '@', trailing blanks, and are lower-cased; values go untyped (OID 0)
//     so the function's argument types decide; output parameters are not passed;
//   - output parameters are OUT arguments of the function with the same name: their values are taken
//     from the first result row by column name and sent back (RETURNVALUE) in the caller's type;
//   - without output parameters the rows the function returns are the result set ("returns void":
//     none); a column "return_value" gives the return status (else 0).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using System.Threading;
using Npgsql;
using NpgsqlTypes;

/// <summary>
/// Accepts TCP clients on the loopback address and gives each one a Session on its own background
/// thread, with a spid counted up from 51. A session answers TDS messages in order: PRELOGIN,
/// LOGIN7 (which opens that session's Npgsql connection), SQL batches, RPCs and attention. Each
/// request is read as a whole message, answered with a token stream built in a W, and sent back cut
/// into packets of the negotiated size. Res buffers a PostgreSQL result and picks a TDS type for
/// each column, TT reads client parameter values and writes result and output values, and R and W
/// are the little-endian reader and writer under all of it.
/// </summary>
class TdsServer
{
    static string pgconn;
    static int spids = 50;
    static readonly bool trace = Environment.GetEnvironmentVariable("TDS_TRACE") == "1";
    public static void Log(string s) { lock (typeof(TdsServer)) Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff ") + s); }

    static void Main(string[] args)
    {
        AppContext.SetSwitch("Npgsql.EnableSqlRewriting", false);
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        if (args.Length > 0 && args[0] == "--translate")   // debugging aid: T-SQL on stdin -> PostgreSQL on stdout
        {
            foreach (var st in SqlTranslate.Translate(Console.In.ReadToEnd())) Console.WriteLine(st.sql + ";  -- " + st.kind + " " + string.Join(",", st.pars));
            return;
        }
        pgconn = args.Length > 1 ? args[1] : "Host=127.0.0.1;Port=54329;Username=postgres;Search Path=dbo,public;Pooling=false";
        var l = new TcpListener(IPAddress.Loopback, args.Length > 0 ? int.Parse(args[0]) : 14330);
        l.Start();
        Log("TDS stand-in for SQL Server listening on " + l.LocalEndpoint);
        while (true)
        {
            var c = l.AcceptTcpClient();
            // Spids are never reused, unlike SQL Server, which hands out the ids of closed
            // sessions again.
            var s = new Session { tcp = c, spid = Interlocked.Increment(ref spids) };
            new Thread(s.Run) { IsBackground = true }.Start();
        }
    }

    class Session
    {
        public TcpClient tcp; public int spid;
        Stream ns; NpgsqlConnection pg; int packetsize = 4096; byte packetid;

        public void Run()
        {
            try
            {
                tcp.NoDelay = true; ns = tcp.GetStream();
                while (true)
                {
                    // Requests are served strictly one at a time, so an attention (0x06) is only
                    // answered with a DONE carrying the attention flag after the earlier request
                    // has already finished; SQL Server cancels the running request instead.
                    var (type, msg) = Read();
                    if (type == 0) break;
                    if (type == 0x12) Send(Prelogin());
                    else if (type == 0x10) { if (!Login(msg)) break; }
                    else if (type == 0x01 || type == 0x03)
                    {
                        W w;
                        try { w = type == 1 ? Batch(msg) : Rpc(msg); }
                        catch (Exception e) when (!(e is IOException)) { Log("session " + spid + ": " + e); w = new W(); w.Error(50000, e.Message); w.Done(0xFD, 2, 0, 0); }
                        Send(w);
                    }
                    else if (type == 0x06) { var w = new W(); w.Done(0xFD, 0x20, 0, 0); Send(w); }
                    else { var w = new W(); w.Error(50000, "TDS request type " + type + " is not supported by the stand-in"); w.Done(0xFD, 2, 0, 0); Send(w); }
                }
            }
            catch (Exception e) { if (!(e is IOException || e is EndOfStreamException)) Log("session " + spid + ": " + e); }
            finally { try { pg?.Dispose(); } catch { } tcp.Close(); }
        }

        (byte, byte[]) Read()
        {
            var m = new MemoryStream(); byte type = 0; int status;
            do
            {
                var h = new byte[8];
                if (!Fill(h)) return (0, null);
                type = h[0]; status = h[1];
                var b = new byte[((h[2] << 8) | h[3]) - 8];
                if (!Fill(b)) return (0, null);
                m.Write(b);
            } while ((status & 1) == 0);
            return (type, m.ToArray());
        }

        bool Fill(byte[] b)
        {
            for (int n = 0, r; n < b.Length; n += r) if ((r = ns.Read(b, n, b.Length - n)) <= 0) return false;
            return true;
        }

        void Send(W w)
        {
            var d = w.ToArray(); int max = packetsize - 8, pos = 0;
            do
            {
                int n = Math.Min(max, d.Length - pos); bool last = pos + n >= d.Length;
                var p = new byte[n + 8];
                p[0] = 4; p[1] = (byte)(last ? 1 : 0); p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8);
                p[4] = (byte)(spid >> 8); p[5] = (byte)spid; p[6] = ++packetid;
                Array.Copy(d, pos, p, 8, n); ns.Write(p, 0, p.Length); pos += n;
            } while (pos < d.Length);
            ns.Flush();
        }

        static W Prelogin()
        {
            // VERSION 11.0.2100, ENCRYPTION = NOT_SUP, INSTOPT ok, MARS off
            var w = new W();
            byte[] hdr = { 0, 0, 21, 0, 6, 1, 0, 27, 0, 1, 2, 0, 28, 0, 1, 4, 0, 29, 0, 1, 0xFF };
            w.Bytes(hdr); w.Bytes(new byte[] { 11, 0, 8, 0x34, 0, 0 }); w.B(2); w.B(0); w.B(0);
            return w;
        }

        bool Login(byte[] m)
        {
            var r = new R(m);
            int psize = BitConverter.ToInt32(m, 8);
            string Str(int at) { int off = BitConverter.ToUInt16(m, at), len = BitConverter.ToUInt16(m, at + 2); return Encoding.Unicode.GetString(m, off, len * 2); }
            // An empty database name falls back to a fixed name here, where SQL Server would use
            // the login's default database.
            string db = Str(68); if (db == "") db = "visualgroups";
            var w = new W();
            try
            {
                // The password is never read and the user name only goes to the log: the login
                // succeeds whenever PostgreSQL accepts the configured connection string, unlike
                // SQL Server, which checks the credentials.
                pg = new NpgsqlConnection(new NpgsqlConnectionStringBuilder(pgconn) { Database = db.ToLowerInvariant(), ApplicationName = "tds-" + spid + " " + Str(48) }.ConnectionString);
                pg.Open();
            }
            catch (Exception e)
            {
                Log("login " + Str(40) + "/" + db + " failed: " + e.Message);
                w.Error(4060, "Cannot open database \"" + db + "\" requested by the login. " + e.Message, 11);
                w.Done(0xFD, 2, 0, 0); Send(w); return false;
            }
            w.EnvChange(1, db, "master");
            w.B(0xE3); w.U16(8); w.B(7); w.B(5); w.Bytes(Coll); w.B(0);
            w.B(0xAD); var name = "Microsoft SQL Server"; w.U16((ushort)(1 + 4 + 1 + name.Length * 2 + 4));
            w.B(1); w.Bytes(new byte[] { 0x74, 0, 0, 4 }); w.BStr(name); w.Bytes(new byte[] { 11, 0, 8, 0x34 });
            if (psize >= 512 && psize <= 32767) { w.EnvChange(4, psize.ToString(), packetsize.ToString()); }
            w.Done(0xFD, 0, 0, 0);
            Send(w);
            if (psize >= 512 && psize <= 32767) packetsize = psize;
            return true;
        }

        /// <summary>
        /// The ALL_HEADERS block, with its transaction descriptor, is skipped unread; transactions
        /// are only those of the PostgreSQL connection.
        /// </summary>
        static void SkipHeaders(R r) { if (r.Left >= 4) { int n = BitConverter.ToInt32(r.d, r.p); if (n >= 4 && n <= r.Left && n < 1024) r.p += n; } }

        W Batch(byte[] m)
        {
            var r = new R(m); SkipHeaders(r);
            var w = new W();
            RunSql(w, Encoding.Unicode.GetString(m, r.p, m.Length - r.p), null, false);
            return w;
        }

        W Rpc(byte[] m)
        {
            var r = new R(m); SkipHeaders(r);
            var w = new W();
            while (r.Left > 0)
            {
                int nl = r.U16(); string name = null; int procid = 0;
                if (nl == 0xFFFF) procid = r.U16(); else name = r.Str(nl);
                r.U16();
                var pars = new List<Par>();
                while (r.Left > 0 && r.d[r.p] != 0x80 && r.d[r.p] != 0xFF && r.d[r.p] != 0xFE)
                {
                    var p = new Par { name = r.Str(r.U8()), status = r.U8() };
                    p.type = TT.Read(r); p.value = p.type.ReadValue(r); pars.Add(p);
                }
                if (r.Left > 0) r.U8();
                bool more = r.Left > 0;
                int ws = w.Length;
                string pn = name?.Replace("[", "").Replace("]", "").ToLowerInvariant();
                if (pn != null && pn.StartsWith("dbo.")) pn = pn.Substring(4);
                // Of the system procedures that a client can call by number, only 10
                // (sp_executesql) is taken; SQL Server also accepts others, such as sp_prepare and
                // sp_execute, and these get error 2812 here.
                if (procid == 10 || pn == "sp_executesql")
                {
                    var vals = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    foreach (var p in pars.Skip(2)) vals[p.name.TrimStart('@').Trim()] = p.value;
                    bool ok = RunSql(w, pars.Count > 0 ? pars[0].value as string ?? "" : "", vals, true);
                    if (ok) { w.B(0x79); w.I32(0); }
                    w.Done(0xFE, (ushort)((ok ? 0 : 2) | (more ? 1 : 0)), 0xE0, 0);
                }
                else if (pn != null) Proc(w, pn, pars, more);
                else { w.Error(2812, "Could not find stored procedure with id " + procid + "."); w.Done(0xFE, (ushort)(2 | (more ? 1 : 0)), 0xE0, 0); }
            }
            return w;
        }

        void Proc(W w, string name, List<Par> pars, bool more)
        {
            static string Pn(string n) => n.TrimStart('@').Trim().ToLowerInvariant();
            var ins = pars.Where(p => (p.status & 1) == 0).ToList();
            var outs = pars.Where(p => (p.status & 1) != 0).ToList();
            string sql = "select * from " + string.Join(".", name.Split('.').Select(x => "\"" + x + "\"")) + "(" +
                string.Join(", ", ins.Select((p, i) => "\"" + Pn(p.name) + "\" => $" + (i + 1))) + ")";
            Res res;
            try
            {
                res = Exec(sql, ins.Select(p => p.value).ToList());
                // a procedure whose result columns differ per call returns a cursor: its rows are the result set
                if (res.names.Count == 1 && res.pgtypes[0] == "refcursor" && res.rows.Count == 1 && res.rows[0][0] is string cur)
                { string q = "\"" + cur.Replace("\"", "\"\"") + "\""; res = Exec("fetch all from " + q, new List<object>()); Exec("close " + q, new List<object>()); }
            }
            catch (Exception e) { w.Error(e is PostgresException pe ? Num(pe) : 50000, Msg(e), 16, name); w.Done(0xFE, (ushort)(2 | (more ? 1 : 0)), 0xE0, 0); return; }
            object Col(string n)
            {
                int i = res.names.FindIndex(c => string.Equals(c, n, StringComparison.OrdinalIgnoreCase));
                return i < 0 || res.rows.Count == 0 ? null : res.rows[0][i];
            }
            var t = new W();
            try
            {
                if (outs.Count == 0 && res.names.Count > 0 && !(res.names.Count == 1 && res.pgtypes[0] == "void"))
                {
                    t.Bytes(res.Tokens());
                    t.Done(0xFF, 0x11, 0xC1, res.rows.Count);
                }
                var rv = Col("return_value");
                t.B(0x79); t.I32(rv == null ? 0 : Convert.ToInt32(rv, CultureInfo.InvariantCulture));
                foreach (var p in outs)
                {
                    t.B(0xAC); t.U16((ushort)pars.IndexOf(p)); t.BStr(p.name); t.B(1); t.I32(0); t.U16(0);
                    p.type.Write(t); p.type.WriteValue(t, Col(Pn(p.name)));
                }
            }
            catch (Exception e) { w.Error(50000, name + ": " + e.Message, 16, name); w.Done(0xFE, (ushort)(2 | (more ? 1 : 0)), 0xE0, 0); return; }
            w.Bytes(t.ToArray());
            w.Done(0xFE, (ushort)(more ? 1 : 0), 0xE0, 0);
        }

        // runs the statements of a batch; writes results, DONE (or DONEINPROC) tokens, ERROR; false on error
        bool RunSql(W w, string text, Dictionary<string, object> vals, bool inproc)
        {
            if (trace) Log("sql " + spid + ": " + text.Replace("\r", " ").Replace("\n", " "));
            byte done = inproc ? (byte)0xFF : (byte)0xFD;
            List<SqlTranslate.Stmt> stmts;
            try { stmts = SqlTranslate.Translate(text); }
            catch (Exception e) { w.Error(102, "Incorrect syntax: " + e.Message); w.Done(done, 2, 0, 0); return false; }
            if (stmts.Count == 0) { w.Done(done, (ushort)(inproc ? 1 : 0), 0, 0); return true; }
            for (int i = 0; i < stmts.Count; i++)
            {
                var s = stmts[i]; bool last = i == stmts.Count - 1;
                ushort more = (ushort)(inproc || !last ? 1 : 0);
                try
                {
                    var pv = new List<object>();
                    foreach (var n in s.pars)
                    {
                        if (vals == null || !vals.TryGetValue(n, out var v)) throw new TdsError(137, "Must declare the scalar variable \"@" + n + "\".");
                        pv.Add(v);
                    }
                    if (trace && s.sql != text) Log("pg  " + spid + ": " + s.sql);
                    var res = Exec(s.sql, pv);
                    ushort cmd = s.kind switch { "select" => 0xC1, "with" => 0xC1, "insert" => 0xC3, "update" => 0xC5, "delete" => 0xC4, _ => 0 };
                    if (res.names.Count > 0) { w.Bytes(res.Tokens()); w.Done(done, (ushort)(0x10 | more), 0xC1, res.rows.Count); }
                    else w.Done(done, (ushort)((cmd != 0 ? 0x10 : 0) | more), cmd, Math.Max(res.affected, 0));
                }
                catch (Exception e)
                {
                    if (!(e is PostgresException || e is TdsError)) Log("session " + spid + " sql failed: " + e);
                    w.Error(e is PostgresException pe ? Num(pe) : e is TdsError te ? te.num : 50000, Msg(e));
                    w.Done(done, 2, 0, 0);
                    // The batch stops at its first failing statement. SQL Server goes on with the
                    // next statement after many errors, such as a key violation, unless XACT_ABORT
                    // is on.
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Only these SQLSTATEs map to SQL Server error numbers; any other PostgreSQL error arrives
        /// as 50000, and messages keep PostgreSQL's wording.
        /// </summary>
        static int Num(PostgresException e) => e.SqlState switch { "23505" => 2627, "23502" => 515, "23503" => 547, "42P01" => 208, "42703" => 207, "42883" => 195, "22012" => 8134, _ => 50000 };
        static string Msg(Exception e) => e is PostgresException pe ? pe.MessageText + (pe.Detail != null ? " (" + pe.Detail + ")" : "") : e.Message;

        Res Exec(string sql, List<object> vals)
        {
            try { return Exec(sql, vals, false); }
            catch (PostgresException e) when (vals.Count > 0 && (e.SqlState == "42P18" || e.SqlState == "42P08" || e.SqlState == "42725" || e.SqlState == "42804"))
            {
                return Exec(sql, vals, true);   // untyped parameters could not be resolved: send them typed
            }
        }

        Res Exec(string sql, List<object> vals, bool typed)
        {
            if (pg.State != System.Data.ConnectionState.Open) { pg.Close(); pg.Open(); }   // e.g. after db.sh reloaded the database
            using var cmd = new NpgsqlCommand(sql, pg) { CommandTimeout = 0 };
            foreach (var v in vals)
                cmd.Parameters.Add(typed ? new NpgsqlParameter { Value = v ?? DBNull.Value } : new NpgsqlParameter { Value = PgText(v), NpgsqlDbType = NpgsqlDbType.Unknown });
            var res = new Res();
            using var rd = cmd.ExecuteReader();
            for (int i = 0; i < rd.FieldCount; i++)
            {
                res.names.Add(rd.GetName(i)); res.pgtypes.Add(rd.GetDataTypeName(i));
                res.clr.Add(res.pgtypes[i] == "void" ? typeof(string) : rd.GetFieldType(i));
            }
            while (rd.Read())
            {
                var row = new object[rd.FieldCount];
                for (int i = 0; i < row.Length; i++) row[i] = res.pgtypes[i] == "void" || rd.IsDBNull(i) ? null : rd.GetValue(i);
                res.rows.Add(row);
            }
            rd.Close();
            res.affected = rd.RecordsAffected;
            return res;
        }

        static object PgText(object v) => v switch
        {
            null => DBNull.Value,
            bool b => b ? "1" : "0",
            DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss.fffffff", CultureInfo.InvariantCulture),
            DateTimeOffset d => d.ToString("o", CultureInfo.InvariantCulture),
            byte[] b => "\\x" + Convert.ToHexString(b),
            IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
            _ => v.ToString()
        };
    }

    class TdsError : Exception { public int num; public TdsError(int n, string m) : base(m) { num = n; } }
    class Par { public string name; public byte status; public TT type; public object value; }

    // a PostgreSQL result, buffered, written as COLMETADATA + ROWs
    class Res
    {
        public List<string> names = new(), pgtypes = new(); public List<Type> clr = new(); public List<object[]> rows = new(); public int affected;
        public byte[] Tokens()
        {
            var w = new W();
            var types = new List<TT>();
            for (int i = 0; i < names.Count; i++)
            {
                var t = clr[i]; var vals = rows.Select(r => r[i]).Where(v => v != null);
                TT tt;
                // All integer columns go out as 4-byte int, so a bigint value outside the int
                // range throws in WriteValue instead of arriving, where SQL Server would send an
                // 8-byte bigint.
                if (t == typeof(int) || t == typeof(short) || t == typeof(long) || t == typeof(byte)) tt = new TT { T = 0x26, Len = 4 };
                else if (t == typeof(bool)) tt = new TT { T = 0x68, Len = 1 };
                else if (t == typeof(DateTime) || t == typeof(DateTimeOffset) || t == typeof(DateOnly)) tt = new TT { T = 0x6F, Len = 8 };
                else if (t == typeof(double) || t == typeof(float)) tt = new TT { T = 0x6D, Len = 8 };
                else if (t == typeof(decimal)) tt = new TT { T = 0x6A, Len = 17, Prec = 38, Scale = (byte)vals.Select(v => (decimal.GetBits((decimal)v)[3] >> 16) & 0xFF).DefaultIfEmpty(0).Max() };
                else if (t == typeof(Guid)) tt = new TT { T = 0x24, Len = 16 };
                else if (t == typeof(byte[])) tt = new TT { T = 0xA5, Len = vals.Any(v => ((byte[])v).Length > 8000) ? 0xFFFF : 8000 };
                else tt = new TT { T = 0xE7, Len = vals.Any(v => Convert.ToString(v, CultureInfo.InvariantCulture).Length > 4000) ? 0xFFFF : 8000, Coll = Coll };
                types.Add(tt);
            }
            w.B(0x81); w.U16((ushort)names.Count);
            for (int i = 0; i < names.Count; i++) { w.I32(0); w.U16(1); types[i].Write(w); w.BStr(names[i] == "?column?" ? "" : names[i]); }
            foreach (var r in rows) { w.B(0xD1); for (int i = 0; i < r.Length; i++) types[i].WriteValue(w, r[i]); }
            return w.ToArray();
        }
    }

    // Latin1_General / SQL_Latin1_General_CP1_CI_AS: LCID 0x0409, ignore case/kana/width, sort id 52 (code page 1252)
    public static readonly byte[] Coll = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

    // a TDS TYPE_INFO: reads/writes the type and its values
    class TT
    {
        public byte T; public int Len; public byte Prec, Scale; public byte[] Coll;
        static readonly DateTime D1900 = new DateTime(1900, 1, 1), D0001 = new DateTime(1, 1, 1);
        static int Fixed(byte t) => t switch { 0x1F => 0, 0x30 => 1, 0x32 => 1, 0x34 => 2, 0x38 => 4, 0x3A => 4, 0x3B => 4, 0x3C => 8, 0x3D => 8, 0x3E => 8, 0x7A => 4, 0x7F => 8, _ => -1 };
        static bool ByteLen(byte t) => t is 0x24 or 0x26 or 0x68 or 0x6A or 0x6C or 0x6D or 0x6E or 0x6F;
        static bool UShortLen(byte t) => t is 0xA5 or 0xA7 or 0xAD or 0xAF or 0xE7 or 0xEF;
        static bool Long(byte t) => t is 0x22 or 0x23 or 0x63;
        static bool HasColl(byte t) => t is 0xA7 or 0xAF or 0xE7 or 0xEF or 0x23 or 0x63;
        bool Plp => UShortLen(T) && Len == 0xFFFF;
        bool Unicode => T is 0xE7 or 0xEF or 0x63;
        Encoding Enc => Unicode ? Encoding.Unicode : Encoding.GetEncoding(1252);

        public static TT Read(R r)
        {
            var t = new TT { T = r.U8() };
            if (Fixed(t.T) >= 0) t.Len = Fixed(t.T);
            else if (ByteLen(t.T)) { t.Len = r.U8(); if (t.T is 0x6A or 0x6C) { t.Prec = r.U8(); t.Scale = r.U8(); } }
            else if (t.T == 0x28) t.Len = 3;
            else if (t.T is 0x29 or 0x2A or 0x2B) t.Scale = r.U8();
            else if (UShortLen(t.T)) t.Len = r.U16();
            else if (Long(t.T)) t.Len = r.I32();
            else throw new NotSupportedException("TDS type 0x" + t.T.ToString("X2"));
            if (HasColl(t.T)) t.Coll = r.Bytes(5);
            return t;
        }

        public void Write(W w)
        {
            w.B(T);
            if (Fixed(T) >= 0 || T == 0x28) { }
            else if (ByteLen(T)) { w.B((byte)Len); if (T is 0x6A or 0x6C) { w.B(Prec); w.B(Scale); } }
            else if (T is 0x29 or 0x2A or 0x2B) w.B(Scale);
            else if (UShortLen(T)) w.U16((ushort)Len);
            else w.I32(Len);
            if (HasColl(T)) w.Bytes(Coll ?? TdsServer.Coll);
        }

        int TimeLen => Scale <= 2 ? 3 : Scale <= 4 ? 4 : 5;

        public object ReadValue(R r)
        {
            int n;
            if (Fixed(T) >= 0) n = Len;
            else if (ByteLen(T) || T is 0x28 or 0x29 or 0x2A or 0x2B) n = r.U8();
            else if (Plp)
            {
                ulong total = r.U64(); if (total == ulong.MaxValue) return null;
                var m = new MemoryStream(); for (uint c; (c = r.U32()) != 0;) m.Write(r.Bytes((int)c));
                return Bytes2(m.ToArray());
            }
            else if (UShortLen(T)) { n = r.U16(); if (n == 0xFFFF) return null; return Bytes2(r.Bytes(n)); }
            else { n = r.I32(); if (n == -1) return null; return Bytes2(r.Bytes(n)); }
            if (n == 0 && T != 0x1F) return null;
            var b = r.Bytes(n);
            switch (T)
            {
                case 0x24: return new Guid(b);
                case 0x30: case 0x34: case 0x38: case 0x7F: case 0x26:
                    return n == 1 ? b[0] : n == 2 ? BitConverter.ToInt16(b) : n == 4 ? BitConverter.ToInt32(b) : (object)BitConverter.ToInt64(b);
                case 0x32: case 0x68: return b[0] != 0;
                case 0x3B: case 0x3E: case 0x6D: return n == 4 ? BitConverter.ToSingle(b) : (object)BitConverter.ToDouble(b);
                case 0x3C: case 0x7A: case 0x6E:
                    return n == 4 ? BitConverter.ToInt32(b) / 10000m : (((long)BitConverter.ToInt32(b, 0) << 32) | BitConverter.ToUInt32(b, 4)) / 10000m;
                case 0x3A: case 0x3D: case 0x6F:
                    return n == 4 ? D1900.AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2))
                                  : D1900.AddDays(BitConverter.ToInt32(b, 0)).AddTicks((long)Math.Round(BitConverter.ToUInt32(b, 4) * 100000m / 3));
                case 0x6A: case 0x6C:
                    var mag = new BigInteger(b.AsSpan(1), true);
                    var dv = (decimal)mag / (decimal)BigInteger.Pow(10, Scale);
                    return b[0] == 1 ? dv : -dv;
                case 0x28: return D0001.AddDays(b[0] | b[1] << 8 | b[2] << 16);
                case 0x29: case 0x2A: case 0x2B:
                    long t = 0; for (int i = TimeLen - 1; i >= 0; i--) t = t << 8 | b[i];
                    var ts = new TimeSpan(t * (long)Math.Pow(10, 7 - Scale));
                    if (T == 0x29) return ts;
                    var d = D0001.AddDays(b[TimeLen] | b[TimeLen + 1] << 8 | b[TimeLen + 2] << 16) + ts;
                    return T == 0x2A ? d : d.AddMinutes(BitConverter.ToInt16(b, TimeLen + 3));
            }
            throw new NotSupportedException("TDS type 0x" + T.ToString("X2"));
        }

        object Bytes2(byte[] b) => T is 0xA5 or 0xAD or 0x22 ? b : Enc.GetString(b);

        public void WriteValue(W w, object v)
        {
            if (v is DBNull) v = null;
            var ci = CultureInfo.InvariantCulture;
            if (UShortLen(T) || Long(T))
            {
                byte[] b = null;
                if (v != null)
                {
                    if (T is 0xA5 or 0xAD) b = v as byte[] ?? Encoding.Unicode.GetBytes(Str(v));
                    else b = Enc.GetBytes(v is byte[] x ? Encoding.UTF8.GetString(x) : Str(v));
                    if (!Plp && b.Length > Len) b = b.Take(Len).ToArray();
                }
                if (Plp) { if (b == null) w.U64(ulong.MaxValue); else { w.U64((ulong)b.Length); if (b.Length > 0) { w.U32((uint)b.Length); w.Bytes(b); } w.U32(0); } }
                else if (UShortLen(T)) { if (b == null) w.U16(0xFFFF); else { w.U16((ushort)b.Length); w.Bytes(b); } }
                else throw new NotSupportedException("text/ntext/image values");
                return;
            }
            if (v == null) { if (Fixed(T) > 0) throw new InvalidOperationException("NULL in a not-null type"); w.B(0); return; }
            switch (T)
            {
                case 0x26: case 0x30: case 0x34: case 0x38: case 0x7F:
                    long l = v is bool bo ? (bo ? 1 : 0) : v is string s0 ? long.Parse(s0.Trim(), ci) : Convert.ToInt64(v, ci);
                    if (Len == 4 && (l > int.MaxValue || l < int.MinValue)) throw new OverflowException("value " + l + " does not fit into int");
                    if (T == 0x26) w.B((byte)Len);
                    for (int i = 0; i < Len; i++) w.B((byte)(l >> (8 * i)));
                    break;
                case 0x68: case 0x32:
                    if (T == 0x68) w.B(1);
                    w.B((byte)(v is bool b1 ? (b1 ? 1 : 0) : v is string s1 ? (s1.Trim() is "1" or "true" or "True" ? 1 : 0) : Convert.ToDouble(v, ci) != 0 ? 1 : 0));
                    break;
                case 0x6D: case 0x3E: case 0x3B:
                    double dd = v is string s2 ? double.Parse(s2, ci) : Convert.ToDouble(v, ci);
                    if (T == 0x6D) w.B((byte)Len);
                    if (Len == 4) w.Bytes(BitConverter.GetBytes((float)dd)); else w.Bytes(BitConverter.GetBytes(dd));
                    break;
                case 0x6E: case 0x3C: case 0x7A:
                    long mo = (long)Math.Round(Convert.ToDecimal(v, ci) * 10000m);
                    if (T == 0x6E) w.B((byte)Len);
                    if (Len == 4) w.I32((int)mo); else { w.I32((int)(mo >> 32)); w.U32((uint)mo); }
                    break;
                case 0x6F: case 0x3D: case 0x3A:
                    var dt = Date(v);
                    if (T == 0x6F) w.B((byte)Len);
                    if (Len == 4) { w.U16((ushort)(dt - D1900).Days); w.U16((ushort)Math.Round((dt - dt.Date).TotalMinutes)); break; }
                    long ticks = (long)Math.Round((dt - dt.Date).Ticks * 3m / 100000m); var day = dt.Date;
                    if (ticks >= 25920000) { ticks = 0; day = day.AddDays(1); }
                    w.I32((day - D1900).Days); w.U32((uint)ticks);
                    break;
                case 0x6A: case 0x6C:
                    decimal dv = Math.Round(v is string s3 ? decimal.Parse(s3, ci) : Convert.ToDecimal(v, ci), Math.Min((int)Scale, 28));
                    var mag = BigInteger.Abs(new BigInteger(dv * (decimal)Math.Pow(10, Math.Min((int)Scale, 28)))) * BigInteger.Pow(10, Math.Max(0, Scale - 28));
                    int ml = Prec <= 9 ? 4 : Prec <= 19 ? 8 : Prec <= 28 ? 12 : 16;
                    w.B((byte)(ml + 1)); w.B((byte)(dv < 0 ? 0 : 1));
                    var mb = mag.ToByteArray(true, false); w.Bytes(mb.Take(ml).ToArray()); w.Bytes(new byte[Math.Max(0, ml - mb.Length)]);
                    break;
                case 0x24: w.B(16); w.Bytes((v is Guid g ? g : Guid.Parse(Str(v))).ToByteArray()); break;
                case 0x28: w.B(3); W3(w, (Date(v) - D0001).Days); break;
                case 0x29: case 0x2A: case 0x2B:
                    var d2 = T == 0x29 ? D0001 + (v is TimeSpan tsv ? tsv : Date(v).TimeOfDay) : Date(v);
                    w.B((byte)(TimeLen + (T == 0x29 ? 0 : 3) + (T == 0x2B ? 2 : 0)));
                    long tt = (d2 - d2.Date).Ticks / (long)Math.Pow(10, 7 - Scale);
                    for (int i = 0; i < TimeLen; i++) w.B((byte)(tt >> (8 * i)));
                    if (T != 0x29) W3(w, (d2.Date - D0001).Days);
                    if (T == 0x2B) w.U16(0);
                    break;
                default: throw new NotSupportedException("TDS type 0x" + T.ToString("X2"));
            }
        }

        static void W3(W w, int x) { w.B((byte)x); w.B((byte)(x >> 8)); w.B((byte)(x >> 16)); }
        static DateTime Date(object v) => v switch
        {
            DateTime d => d.Kind == DateTimeKind.Utc ? d.ToLocalTime() : d,
            DateTimeOffset o => o.LocalDateTime,
            DateOnly o => o.ToDateTime(TimeOnly.MinValue),
            string s => DateTime.Parse(s, CultureInfo.InvariantCulture),
            _ => Convert.ToDateTime(v, CultureInfo.InvariantCulture)
        };
        static string Str(object v) => v switch
        {
            DateTime d => Date(d).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture),
            bool b => b ? "1" : "0",
            IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
            _ => v.ToString()
        };
    }

    class R
    {
        public byte[] d; public int p;
        public R(byte[] b) { d = b; }
        public int Left => d.Length - p;
        public byte U8() => d[p++];
        public ushort U16() { p += 2; return BitConverter.ToUInt16(d, p - 2); }
        public int I32() { p += 4; return BitConverter.ToInt32(d, p - 4); }
        public uint U32() { p += 4; return BitConverter.ToUInt32(d, p - 4); }
        public ulong U64() { p += 8; return BitConverter.ToUInt64(d, p - 8); }
        public byte[] Bytes(int n) { var b = new byte[n]; Array.Copy(d, p, b, 0, n); p += n; return b; }
        public string Str(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));
    }

    class W
    {
        MemoryStream m = new MemoryStream();
        public int Length => (int)m.Length;
        public byte[] ToArray() => m.ToArray();
        public void B(byte b) => m.WriteByte(b);
        public void Bytes(byte[] b) => m.Write(b, 0, b.Length);
        public void U16(ushort v) => Bytes(BitConverter.GetBytes(v));
        public void I32(int v) => Bytes(BitConverter.GetBytes(v));
        public void U32(uint v) => Bytes(BitConverter.GetBytes(v));
        public void U64(ulong v) => Bytes(BitConverter.GetBytes(v));
        public void BStr(string s) { B((byte)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
        public void UsStr(string s) { U16((ushort)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
        public void Done(byte token, ushort status, ushort cmd, long count) { B(token); U16(status); U16(cmd); U64((ulong)count); }
        public void EnvChange(byte type, string nv, string ov) { B(0xE3); U16((ushort)(3 + 2 * (nv.Length + ov.Length))); B(type); BStr(nv); BStr(ov); }
        public void Error(int num, string msg, byte cls = 16, string proc = "")
        {
            if (msg.Length > 4000) msg = msg.Substring(0, 4000);
            B(0xAA); U16((ushort)(4 + 1 + 1 + 2 + msg.Length * 2 + 1 + 2 * 3 + 1 + proc.Length * 2 + 4));
            // State and line are always 1 and the server name is always "tds", where SQL Server
            // sends the real server name and the line in the batch that failed.
            I32(num); B(1); B(cls); UsStr(msg); BStr("tds"); BStr(proc); I32(1);
        }
    }
}
