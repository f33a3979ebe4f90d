// Stands in for Microsoft SQL Server (part of the TDS stand-in): rewrites only the T-SQL forms that
// PostgreSQL cannot take, as the code sends them (plain batches with the values spliced in, or sp_executesql
// with @name parameters). Everything else (getdate, isnull,
// datalength, dateadd/datediff with a text datepart, bit/int operators, citext) is in the schema.
//   [x] / "X" -> "x"          TOP n -> LIMIT n          dateadd(minute, ..) -> dateadd('minute', ..)
//   @@IDENTITY, SCOPE_IDENTITY() -> lastval()           convert(type, x) -> cast(x as pgtype)
//   insert t (..) -> insert into t (..)                 ORDER BY x -> x NULLS FIRST (desc: NULLS LAST)
//   update a set a.c = .. from t a join u on .. -> update t a set c = .. from u where ..
//   .. FOR JSON AUTO -> select json_agg over the rows  @name -> $n (values sent untyped)
//   batches are split at ';' into statements
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

static class SqlTranslate
{
    public class Stmt { public string sql, kind; public List<string> pars = new(); }
    enum K { Ws, Word, QId, Str, Num, Par, Glob, Pun }
    class T { public K k; public string s; public T(K k, string s) { this.k = k; this.s = s; } }

    static readonly Dictionary<string, string> Parts = new()
    {
        ["year"] = "year", ["yy"] = "year", ["yyyy"] = "year", ["quarter"] = "quarter", ["qq"] = "quarter", ["q"] = "quarter",
        ["month"] = "month", ["mm"] = "month", ["m"] = "month", ["dayofyear"] = "dayofyear", ["dy"] = "dayofyear", ["y"] = "dayofyear",
        ["day"] = "day", ["dd"] = "day", ["d"] = "day", ["week"] = "week", ["wk"] = "week", ["ww"] = "week", ["weekday"] = "weekday", ["dw"] = "weekday",
        ["hour"] = "hour", ["hh"] = "hour", ["minute"] = "minute", ["mi"] = "minute", ["n"] = "minute",
        ["second"] = "second", ["ss"] = "second", ["s"] = "second", ["millisecond"] = "millisecond", ["ms"] = "millisecond"
    };
    static readonly Dictionary<string, string> Types = new()
    {
        ["varbinary"] = "bytea", ["binary"] = "bytea", ["image"] = "bytea", ["int"] = "integer", ["integer"] = "integer", ["bigint"] = "bigint",
        ["smallint"] = "smallint", ["tinyint"] = "smallint", ["bit"] = "boolean", ["nvarchar"] = "text", ["varchar"] = "text", ["nchar"] = "text",
        ["char"] = "text", ["ntext"] = "text", ["text"] = "text", ["datetime"] = "timestamp", ["datetime2"] = "timestamp", ["smalldatetime"] = "timestamp",
        ["date"] = "date", ["float"] = "float8", ["real"] = "float4", ["decimal"] = "numeric", ["numeric"] = "numeric", ["money"] = "numeric",
        ["uniqueidentifier"] = "uuid"
    };

    public static List<Stmt> Translate(string q)
    {
        var res = new List<Stmt>(); var cur = new List<T>(); int depth = 0;
        foreach (var t in Lex(q))
        {
            if (t.s == "(" && t.k == K.Pun) depth++;
            if (t.s == ")" && t.k == K.Pun) depth--;
            // Only semicolons end a statement. SQL Server also runs several statements in one
            // batch with no separator between them, and such a batch goes to PostgreSQL here as a
            // single statement.
            if (t.k == K.Pun && t.s == ";" && depth <= 0) { Add(res, cur); cur = new List<T>(); } else cur.Add(t);
        }
        Add(res, cur);
        return res;
    }

    static void Add(List<Stmt> res, List<T> t)
    {
        if (t.All(x => x.k == K.Ws)) return;
        Simple(t); Convert(t);
        bool json = false;
        var dep = Depth(t);
        for (int i = 0; i < t.Count; i++)
            if (dep[i] == 0 && Wd(t[i], "for") && Nx(t, i) < t.Count && Wd(t[Nx(t, i)], "json")) { t.RemoveRange(i, t.Count - i); json = true; break; }
        Nulls(t); Top(t); t = UpdateFrom(t);
        var st = new Stmt();
        foreach (var x in t.Where(x => x.k == K.Par))
        {
            var n = x.s.Substring(1);
            int i = st.pars.FindIndex(p => string.Equals(p, n, StringComparison.OrdinalIgnoreCase));
            if (i < 0) { st.pars.Add(n); i = st.pars.Count - 1; }
            x.s = "$" + (i + 1);
        }
        var sb = new StringBuilder();
        foreach (var x in t) sb.Append(x.s);
        st.sql = json ? "select json_strip_nulls(json_agg(_j))::text from (" + sb + ") _j having count(*) > 0" : sb.ToString().Trim();
        var first = t.FirstOrDefault(x => x.k != K.Ws);
        st.kind = first?.k == K.Word ? first.s.ToLowerInvariant() : "";
        res.Add(st);
    }

    static bool Wd(T t, params string[] w) => t.k == K.Word && w.Contains(t.s.ToLowerInvariant());
    static bool P(T t, string s) => t.k == K.Pun && t.s == s;
    static int Nx(List<T> t, int i) { i++; while (i < t.Count && t[i].k == K.Ws) i++; return i; }
    static string Name(T t) => t.k == K.QId ? t.s.Substring(1, t.s.Length - 2).Replace("\"\"", "\"") : t.s.ToLowerInvariant();
    static T Sp => new T(K.Ws, " ");
    static T Word(string s) => new T(K.Word, s);

    static int[] Depth(List<T> t)
    {
        var d = new int[t.Count]; int x = 0;
        for (int i = 0; i < t.Count; i++) { if (P(t[i], ")")) x--; d[i] = x; if (P(t[i], "(")) x++; }
        return d;
    }

    static int Close(List<T> t, int open)
    {
        for (int i = open, d = 0; i < t.Count; i++) { if (P(t[i], "(")) d++; if (P(t[i], ")") && --d == 0) return i; }
        throw new Exception("missing )");
    }

    // @@IDENTITY, SCOPE_IDENTITY, datepart keywords, INSERT without INTO
    static void Simple(List<T> t)
    {
        for (int i = 0; i < t.Count; i++)
        {
            var x = t[i];
            if (x.k == K.Glob && x.s.ToLowerInvariant() == "@@identity") { x.k = K.Word; x.s = "lastval()"; }
            else if (Wd(x, "scope_identity")) x.s = "lastval";
            else if (Wd(x, "dateadd", "datediff", "datepart", "datename"))
            {
                int o = Nx(t, i), p = Nx(t, o);
                if (p < t.Count && P(t[o], "(") && t[p].k == K.Word && Parts.TryGetValue(t[p].s.ToLowerInvariant(), out var part)) t[p] = new T(K.Str, "'" + part + "'");
            }
            else if (Wd(x, "insert"))
            {
                int j = Nx(t, i);
                if (j < t.Count && !Wd(t[j], "into")) { t.Insert(i + 1, Sp); t.Insert(i + 2, Word("into")); }
            }
        }
    }

    // convert(type[(n)], x[, style]) -> cast(x as pgtype)
    static void Convert(List<T> t)
    {
        for (int i = t.Count - 1; i >= 0; i--)
        {
            if (!Wd(t[i], "convert")) continue;
            int o = Nx(t, i), ty = Nx(t, o);
            if (ty >= t.Count || !P(t[o], "(") || t[ty].k != K.Word || !Types.TryGetValue(t[ty].s.ToLowerInvariant(), out var pg)) continue;
            int c = Close(t, o), j = Nx(t, ty);
            if (j < t.Count && P(t[j], "(")) j = Nx(t, Close(t, j));
            if (j >= c || !P(t[j], ",")) continue;
            int e = j + 1, d = 0;
            for (; e < c; e++) { if (P(t[e], "(")) d++; if (P(t[e], ")")) d--; if (d == 0 && P(t[e], ",")) break; }
            var n = new List<T> { Word("cast"), new T(K.Pun, "(") };
            // The style argument, if any, is dropped, so the cast gives PostgreSQL's own text form
            // where SQL Server would format dates and numbers by that style.
            n.AddRange(t.GetRange(j + 1, e - j - 1));
            n.AddRange(new[] { Sp, Word("as"), Sp, Word(pg), new T(K.Pun, ")") });
            t.RemoveRange(i, c - i + 1); t.InsertRange(i, n);
        }
    }

    static readonly string[] OrderEnd = { "limit", "offset", "for", "union", "except", "intersect", "fetch", "option" };

    // SQL Server sorts NULL as the lowest value
    static void Nulls(List<T> t)
    {
        var dep = Depth(t); var ins = new List<(int, string)>();
        for (int i = 0; i < t.Count; i++)
        {
            if (!Wd(t[i], "order") || Nx(t, i) >= t.Count || !Wd(t[Nx(t, i)], "by")) continue;
            int d = dep[i], last = -1; bool has = false;
            void Item() { if (last >= 0 && !has) ins.Add((last + 1, Wd(t[last], "desc") ? " nulls last" : " nulls first")); last = -1; has = false; }
            int k = Nx(t, i) + 1;
            for (; k < t.Count && dep[k] >= d; k++)
            {
                if (dep[k] == d && (P(t[k], ",") || Wd(t[k], OrderEnd))) { Item(); if (!P(t[k], ",")) break; continue; }
                if (t[k].k != K.Ws) { last = k; if (Wd(t[k], "nulls")) has = true; }
            }
            Item();
        }
        foreach (var (p, s) in ins.OrderByDescending(x => x.Item1)) t.Insert(p, Word(s));
    }

    // select [distinct] top n / top (n) ... -> select ... limit n
    static void Top(List<T> t)
    {
        var dep = Depth(t); var ed = new List<(int pos, int del, List<T> ins)>();
        for (int i = 0; i < t.Count; i++)
        {
            if (!Wd(t[i], "select")) continue;
            int j = Nx(t, i);
            if (j < t.Count && Wd(t[j], "distinct", "all")) j = Nx(t, j);
            if (j >= t.Count || !Wd(t[j], "top")) continue;
            int k = Nx(t, j), end = k;
            var arg = new List<T> { Sp, Word("limit"), Sp };
            if (P(t[k], "(")) { end = Close(t, k); arg.AddRange(t.GetRange(k + 1, end - k - 1)); } else arg.Add(t[k]);
            int m = end + 1;
            while (m < t.Count && dep[m] >= dep[i]) m++;
            ed.Add((m, 0, arg)); ed.Add((j, end - j + 1, new List<T>()));
        }
        foreach (var e in ed.OrderByDescending(x => x.pos)) { t.RemoveRange(e.pos, e.del); t.InsertRange(e.pos, e.ins); }
    }

    class Ref { public List<T> join = new(), table = new(), cond; public string name, alias; }

    // T-SQL UPDATE whose target is (an alias of) a table in its FROM clause
    static List<T> UpdateFrom(List<T> t)
    {
        int u = Nx(t, -1);
        if (u >= t.Count || !Wd(t[u], "update")) return t;
        var dep = Depth(t); int s = -1, f = -1, wh = t.Count;
        for (int k = u + 1; k < t.Count; k++)
            if (dep[k] == 0 && t[k].k == K.Word)
            {
                if (s < 0 && Wd(t[k], "set")) s = k;
                else if (s >= 0 && f < 0 && Wd(t[k], "from")) f = k;
                else if (f >= 0 && Wd(t[k], "where")) { wh = k; break; }
            }
        if (f < 0) return t;
        var tg = t.GetRange(u + 1, s - u - 1).LastOrDefault(x => x.k is K.Word or K.QId);
        if (tg == null) return t;
        string target = Name(tg);
        var refs = new List<Ref>(); var cur = new Ref();
        for (int k = f + 1; k < wh; k++)
        {
            if (dep[k] == 0 && (Wd(t[k], "inner", "left", "right", "full", "cross", "outer", "join") || P(t[k], ",")))
            {
                if (cur.table.Any(x => x.k != K.Ws)) { refs.Add(cur); cur = new Ref(); }
                cur.join.Add(t[k]); cur.join.Add(Sp); continue;
            }
            if (dep[k] == 0 && Wd(t[k], "on") && cur.cond == null) { cur.cond = new List<T>(); continue; }
            (cur.cond ?? cur.table).Add(t[k]);
        }
        refs.Add(cur);
        foreach (var r in refs)
        {
            var sig = r.table.Where(x => x.k != K.Ws).ToList(); int i = 0;
            if (sig.Count == 0) return t;
            while (i + 2 < sig.Count && P(sig[i + 1], ".")) i += 2;
            r.name = Name(sig[i]);
            var rest = sig.Skip(i + 1).Where(x => !Wd(x, "as")).ToList();
            r.alias = rest.Count > 0 ? Name(rest.Last()) : null;
        }
        int xi = refs.FindIndex(r => r.alias == target || r.alias == null && r.name == target);
        if (xi < 0) return t;
        var tr = refs[xi]; var others = refs.Where(r => r != tr).ToList(); var conds = new List<List<T>>();
        if (tr.cond != null) conds.Add(tr.cond);
        if (others.Count > 0) { if (others[0].cond != null) conds.Add(others[0].cond); others[0].cond = null; others[0].join.Clear(); }
        if (wh < t.Count) conds.Add(t.GetRange(wh + 1, t.Count - wh - 1));
        var o = new List<T>(t.GetRange(0, u + 1)) { Sp };
        o.AddRange(tr.table); o.Add(Sp); o.Add(t[s]); o.Add(Sp);
        // set a.col = ... -> set col = ...
        var set = t.GetRange(s + 1, f - s - 1); var sd = dep.Skip(s + 1).Take(f - s - 1).ToArray();
        for (int a = 0, start = 0; a <= set.Count; a++)
        {
            if (a < set.Count && !(sd[a] == 0 && P(set[a], ","))) continue;
            int eq = set.FindIndex(start, a - start, x => P(x, "="));
            if (eq > 0)
            {
                var lhs = Enumerable.Range(start, eq - start).Where(x => set[x].k != K.Ws).ToList();
                foreach (var x in lhs.Take(lhs.Count - 1)) set[x] = new T(K.Ws, "");
            }
            start = a + 1;
        }
        o.AddRange(set);
        if (others.Count > 0)
        {
            o.Add(Word(" from "));
            foreach (var r in others) { o.AddRange(r.join); o.AddRange(r.table); if (r.cond != null) { o.Add(Word(" on ")); o.AddRange(r.cond); } o.Add(Sp); }
        }
        for (int c = 0; c < conds.Count; c++) { o.Add(Word(c == 0 ? " where (" : " and (")); o.AddRange(conds[c]); o.Add(Word(")")); }
        return o;
    }

    static List<T> Lex(string q)
    {
        var r = new List<T>(); int n = q.Length;
        for (int i = 0, j; i < n; i = j)
        {
            char c = q[i];
            j = i + 1;
            if (char.IsWhiteSpace(c)) { while (j < n && char.IsWhiteSpace(q[j])) j++; r.Add(new T(K.Ws, q.Substring(i, j - i))); }
            else if (c == '-' && j < n && q[j] == '-') { j = q.IndexOf('\n', i); if (j < 0) j = n; r.Add(new T(K.Ws, " ")); }
            else if (c == '/' && j < n && q[j] == '*') { j = q.IndexOf("*/", i + 2); j = j < 0 ? n : j + 2; r.Add(new T(K.Ws, " ")); }
            else if (c == '\'' || (c == 'N' || c == 'n') && j < n && q[j] == '\'')
            {
                int st = c == '\'' ? i : i + 1; j = st + 1;
                while (j < n && !(q[j] == '\'' && (j + 1 >= n || q[j + 1] != '\''))) j += q[j] == '\'' ? 2 : 1;
                if (j >= n) throw new Exception("unclosed quotation mark");
                j++; r.Add(new T(K.Str, q.Substring(st, j - st)));
            }
            else if (c == '[' || c == '"')
            {
                char e = c == '[' ? ']' : '"'; var sb = new StringBuilder();
                for (; j < n; j++) { if (q[j] == e) { if (j + 1 < n && q[j + 1] == e) { sb.Append(e); j++; continue; } break; } sb.Append(q[j]); }
                if (j >= n) throw new Exception("unclosed identifier");
                j++; r.Add(new T(K.QId, "\"" + sb.ToString().ToLowerInvariant().Replace("\"", "\"\"") + "\""));
            }
            else if (c == '@')
            {
                bool g = j < n && q[j] == '@'; if (g) j++;
                while (j < n && (char.IsLetterOrDigit(q[j]) || q[j] is '_' or '#' or '$' or '@')) j++;
                r.Add(new T(g ? K.Glob : K.Par, q.Substring(i, j - i)));
            }
            else if (char.IsLetter(c) || c == '_' || c == '#')
            {
                while (j < n && (char.IsLetterOrDigit(q[j]) || q[j] is '_' or '$' or '#')) j++;
                r.Add(new T(K.Word, q.Substring(i, j - i)));
            }
            else if (c == '0' && j < n && (q[j] == 'x' || q[j] == 'X'))
            {
                j++; while (j < n && Uri.IsHexDigit(q[j])) j++;
                r.Add(new T(K.Word, "'\\x" + q.Substring(i + 2, j - i - 2) + "'::bytea"));
            }
            else if (char.IsDigit(c) || c == '.' && j < n && char.IsDigit(q[j]))
            {
                while (j < n && (char.IsDigit(q[j]) || q[j] == '.' || (q[j] is 'e' or 'E') && j + 1 < n && (char.IsDigit(q[j + 1]) || q[j + 1] is '+' or '-'))) j += q[j] is 'e' or 'E' ? 2 : 1;
                r.Add(new T(K.Num, q.Substring(i, j - i)));
            }
            else
            {
                if (j < n && new[] { "<>", "!=", "<=", ">=", "!<", "!>", "::", "||" }.Contains(q.Substring(i, 2))) j++;
                var s = q.Substring(i, j - i);
                r.Add(new T(K.Pun, s == "!<" ? ">=" : s == "!>" ? "<=" : s));
            }
        }
        return r;
    }
}
