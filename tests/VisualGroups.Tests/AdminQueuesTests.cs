// Admin portal (adminvg.aspx) over HTTP against the running site: users and queues, wallboards, call categories,
// skills and supervisors. A test logs in as a browser does, opens menus and forms by posting the hidden fields the
// page's script sets (HiddenFieldfunction, hiddenrecordid, hiddendelete for the double panels) and calls the page methods as JSON.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

/// <summary>
/// Each test seeds what it needs straight into the database and into the PBX's JSON state, then
/// drives adminvg.aspx through a Browser and checks the outcome with SQL queries and by reading
/// pbx.json. A Browser logs in, picks a menu, opens a record, then saves or calls a page method. It
/// carries the fields of each page it gets from a GET or form post into its next post, so calls
/// must follow the page's own order: log-in, Menu, Open, then Save or PageMethod. Menu puts the
/// menu number in front of the last three digits of HiddenFieldfunction, so 3102 becomes 9102 for
/// Menu(9). Every name a test creates carries a random tag, so rows from other tests or earlier
/// runs don't match its lookups.
/// </summary>
public class AdminQueuesTests
{
    // A browser on adminvg.aspx: the form fields of the last page are posted back with the changes given (null removes a field).
    // Plain HTTP/1.0 over a socket: no connection pool and no timers outlive the tests (Mono hangs unloading a domain with live timers)
    class Browser
    {
        /// <summary>
        /// Each Set-Cookie header read overwrites this, and a response without one leaves it as it
        /// was, so the cookie from the first GET is sent on every later request.
        /// </summary>
        string cookie = "";
        /// <summary>
        /// Body of the last response, page method answers included; unlike Fields it is replaced on
        /// every send.
        /// </summary>
        public string Page;
        /// <summary>
        /// Form state of the last page that came from a GET or a form post; Post starts from a copy
        /// of it, so hidden fields and current selections go back unchanged unless overridden.
        /// </summary>
        public Dictionary<string, string> Fields = new Dictionary<string, string>();

        public Browser(string user)
        {
            // The first GET gets a cookie and the log-in form's fields; the log-in is posted over
            // them with but0 as the clicked button, then a Timer1 postback follows as after each
            // Save.
            send("adminvg.aspx", null, null);
            Post(new Dictionary<string, string> { { "username", user }, { "password", user } }, "but0");
            Post(target: "Timer1");
        }

        string send(string path, string body, string type)
        {
            // Harness.Web is parsed on each call: its host and port open the socket, its authority
            // goes into the Host header.
            var site = new Uri(Harness.Web);
            byte[] content = Encoding.UTF8.GetBytes(body ?? "");
            // GET when body is null, otherwise POST with the given Content-Type and the byte count
            // of the UTF-8 body; the Cookie line is left out until a cookie has been received.
            string head = (body == null ? "GET /" : "POST /") + path + " HTTP/1.0\r\nHost: " + site.Authority + "\r\n" + (cookie.Length > 0 ? "Cookie: " + cookie + "\r\n" : "") +
                (body == null ? "" : "Content-Type: " + type + "\r\nContent-Length: " + content.Length + "\r\n") + "\r\n";
            var answer = new MemoryStream();
            using (var client = new System.Net.Sockets.TcpClient(site.Host, site.Port))
            using (var stream = client.GetStream())
            {
                byte[] request = Encoding.ASCII.GetBytes(head).Concat(content).ToArray();
                stream.Write(request, 0, request.Length);
                // The request asks for HTTP/1.0 with no keep-alive, so the server closes the
                // connection after its answer and copying to the end of the stream reads all of
                // it.
                stream.CopyTo(answer);
            }
            string response = Encoding.UTF8.GetString(answer.ToArray());
            // The first blank line splits headers from body; cookies are looked for only in the
            // part before it.
            int split = response.IndexOf("\r\n\r\n");
            // Any other status, such as a redirect or a server error, fails the calling test right
            // here.
            Assert.StartsWith("HTTP/1.1 200", response);
            // Multiline lets ^ match at each header line; the group keeps name=value and drops the
            // attributes after the first semicolon, so "Set-Cookie: S=abc; path=/" keeps "S=abc".
            foreach (Match m in Regex.Matches(response.Substring(0, split), "^Set-Cookie: ([^=;]+=[^;\r]*)", RegexOptions.Multiline))
                cookie = m.Groups[1].Value;
            Page = response.Substring(split + 4);
            // Page methods send and get JSON, so the fields of the form page before them survive
            // for the next post; GETs and form posts replace Fields with the new page's inputs.
            if (body == null || type.StartsWith("application/x-www-form-urlencoded")) Fields = fields(Page);
            return Page;
        }

        public string Post(Dictionary<string, string> values = null, string button = null, string target = "")
        {
            // A copy, so one post's overrides don't linger in Fields; Fields is replaced anyway
            // once the answer is read.
            var form = new Dictionary<string, string>(Fields);
            // A null value takes the field out of the post, which is how an unticked checkbox is
            // sent.
            foreach (var kv in values ?? new Dictionary<string, string>())
                if (kv.Value == null) form.Remove(kv.Key); else form[kv.Key] = kv.Value;
            // A submit button is posted with its name, as a clicked one is; its value does not
            // matter here.
            if (button != null) form[button] = "x";
            // A non-empty target posts as __doPostBack(target) does, naming the control that
            // raises the event; an empty one posts the form without an event.
            form["__EVENTTARGET"] = target;
            form["__EVENTARGUMENT"] = "";
            // Keys and values are URL-encoded and joined in the dictionary's order.
            return send("adminvg.aspx", string.Join("&", form.Select(kv => WebUtility.UrlEncode(kv.Key) + "=" + WebUtility.UrlEncode(kv.Value))),
                "application/x-www-form-urlencoded");
        }

        // leftpanel(n): the menu's page; then its list's Add (recordedit(t,1): -1) or Edit of a record
        public void Menu(int n, string button) => Post(new Dictionary<string, string> {
            { "HiddenFieldfunction", Convert.ToString(n * 1000 + int.Parse(Fields["HiddenFieldfunction"]) % 1000) }, { "hiddenrecordid", "" }, { "hiddendeleterecordid", "" } }, button);
        /// <summary>
        /// An id of -1 clicks the Add button of that panel type, any other id clicks Edit with
        /// hiddenrecordid set; the list holding these buttons must be on the page, so Menu comes
        /// first.
        /// </summary>
        public void Open(int type, int recordid) => Post(new Dictionary<string, string> { { "hiddenrecordid", Convert.ToString(recordid) } },
            (recordid == -1 ? "butadminadd" : "butadminedit") + type);
        // the Save button as the script posts it after its page methods (__doPostBack) or lets it submit, then the timer's redraw
        public void Save(string button, Dictionary<string, string> values, bool postback = false)
        {
            // Either way the save's own answer is then replaced by the Timer1 post, so a test that
            // needs that answer, such as an error message, calls Post itself.
            if (postback) Post(values, null, button); else Post(values, button);
            // Afterwards Page and Fields hold the redrawn page, which later Menu or Open calls
            // post from.
            Post(target: "Timer1");
        }

        public string PageMethod(string method, string json)
        {
            // The session cookie is sent along, but Fields stays as the last form page left it.
            string answer = send("adminvg.aspx/" + method, json, "application/json; charset=utf-8");
            var m = Regex.Match(answer, "\"d\":\"((?:[^\"\\\\]|\\\\.)*)\"");
            return m.Success ? Regex.Unescape(m.Groups[1].Value) : answer;
        }
    }

    /// <summary>
    /// Builds what a browser would post from the page's input and select tags; later tags with the
    /// same name overwrite earlier ones.
    /// </summary>
    static Dictionary<string, string> fields(string page)
    {
        var f = new Dictionary<string, string>();
        // Disabled and nameless inputs and button types are skipped, buttons being sent only when
        // Post is told to click one; an unchecked checkbox is not sent, and a checked one without
        // a value sends "on".
        foreach (Match m in Regex.Matches(page, "<input\\b[^>]*>"))
        {
            // A missing type attribute counts as text.
            string tag = m.Value, name = attr(tag, "name"), type = attr(tag, "type") ?? "text";
            if (name == null || tag.Contains(" disabled=") || type == "submit" || type == "image" || type == "button") continue;
            if (type == "checkbox" && !tag.Contains(" checked=")) continue;
            f[name] = attr(tag, "value") ?? (type == "checkbox" ? "on" : "");
        }
        // Singleline lets option lists span lines; the lazy match stops at the first closing tag.
        foreach (Match m in Regex.Matches(page, "<select\\b([^>]*)>(.*?)</select>", RegexOptions.Singleline))
        {
            string name = attr(m.Groups[1].Value, "name");
            var options = Regex.Matches(m.Groups[2].Value, "<option\\b[^>]*>").Cast<Match>().Select(o => o.Value).ToList();
            // As in a browser, the option marked selected wins, else the first one; a select with
            // no options or a disabled one is left out.
            string chosen = options.FirstOrDefault(o => o.Contains(" selected=")) ?? options.FirstOrDefault();
            if (name != null && chosen != null && !m.Groups[1].Value.Contains(" disabled=")) f[name] = attr(chosen, "value");
        }
        return f;
    }

    static string attr(string tag, string name)
    {
        // The attribute must be double-quoted and preceded by whitespace, and the name goes into
        // the pattern as given; the value is HTML-decoded, so &amp; is posted as &.
        var m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
        return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
    }

    static Dictionary<string, string> form(params string[] pairs)
    {
        var d = new Dictionary<string, string>();
        // Pairs alternate name and value; an odd count throws on the missing last value. A null
        // value is kept and makes Post remove that field.
        for (int i = 0; i < pairs.Length; i += 2) d[pairs[i]] = pairs[i + 1];
        return d;
    }

    /// <summary>
    /// Eight hex digits of a new GUID, put into every name a test creates so lookups by name find
    /// only its own rows and PBX users.
    /// </summary>
    static string tag() => Guid.NewGuid().ToString("N").Substring(0, 8);
    /// <summary>
    /// ExecuteScalar gives null when no row comes back, which Convert turns into 0 or an empty
    /// string; a SQL NULL throws in number and becomes an empty string in text.
    /// </summary>
    static int number(string sql) => Convert.ToInt32(execute(sql));
    static string text(string sql) => Convert.ToString(execute(sql));

    // without a connection pool: its cleanup timer would outlive the tests, and Mono hangs unloading a domain with live timers
    static object execute(string sql)
    {
        using (var conn = new System.Data.SqlClient.SqlConnection(Harness.ConnectionString + ";Pooling=false"))
        {
            conn.Open();
            // Each call opens its own connection and returns the first column of the first row;
            // several statements separated by semicolons run as one batch.
            using (var cmd = new System.Data.SqlClient.SqlCommand(sql, conn)) return cmd.ExecuteScalar();
        }
    }

    // a queue of the test's own (an active queue also keeps the log-in out of the configuration wizard)
    static int queue_row(string name, int callstrategy = 0)
    {
        execute($"insert into svg_ta_queuenames (queuename, swyxuserid, callstrategy) values ('{name}', 0, {callstrategy})");
        // Read back by name; the tagged name makes max pick this insert.
        return number($"select max(queuenameid) from svg_ta_queuenames where queuename = '{name}'");
    }

    // a VisualGroups user of the test's own, a PBX user too (the log-in's PBX sync deactivates users the PBX does not have)
    static int user_row(string name, int role = 1) => user_row(name, out int swyxuserid, role);
    static int user_row(string name, out int swyxuserid, int role = 1, int status = 0)
    {
        // The PBX user is made first so its UserID can go into swyxuserid, by which the new row is
        // found again; status is given to the PBX user only.
        swyxuserid = pbx_user(name, "", status);
        execute($"insert into svg_ta_users (swyxuserid, name, role) values ({swyxuserid}, '{name}', {role})");
        return number($"select userid from svg_ta_users where swyxuserid = {swyxuserid}");
    }

    // The PBX's state (stubs/swyxpbx/STATE.md): a new PBX user, written under the state's lock
    static string pbx_file => Path.Combine(Environment.GetEnvironmentVariable("VG_PBX_STATE") ?? Path.Combine(Harness.Run, "pbx"), "pbx.json");
    /// <summary>
    /// Reads the whole state file afresh on each call, from VG_PBX_STATE or the pbx folder under
    /// Harness.Run.
    /// </summary>
    static string pbx() => File.ReadAllText(pbx_file);

    static int pbx_user(string name, string roles = "", int status = 0)
    {
        // The lock file sits beside the state file; FileShare.ReadWrite lets other processes open
        // it too, and the lock on its first byte is what keeps writers apart.
        using (var lockfile = new FileStream(Path.Combine(Path.GetDirectoryName(pbx_file), "pbx.lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
        {
            for (int i = 0; ; i++)
                try { lockfile.Lock(0, 1); break; } catch (IOException) when (i < 200) { Thread.Sleep(50); }
            string json = pbx();
            // nextid is read and bumped inside the same locked pass, so writers that take this
            // lock don't hand out one id twice.
            int id = int.Parse(Regex.Match(json, "\"nextid\"\\s*:\\s*(\\d+)").Groups[1].Value);
            json = Regex.Replace(json, "\"nextid\"\\s*:\\s*\\d+", "\"nextid\": " + (id + 1));
            // The new user is put before the existing entries of the first "users" array, followed
            // by a comma; its password is its name, which Browser logs in with.
            json = new Regex("\"users\"\\s*:\\s*\\[").Replace(json, m => m.Value + $"{{\"UserID\": {id}, \"Name\": \"{name}\", \"Password\": \"{name}\", " +
                $"\"Roles\": [{roles}], \"Status\": {status}, \"AdminProfileID\": 4, \"Locked\": false, \"IpPbxLoginAllowed\": true, \"Numbers\": [], \"PublicNumbers\": [], \"Settings\": \"\"}},", 1);
            // Written to a .tmp file and swapped in with File.Replace, so pbx.json is replaced
            // whole instead of rewritten in place.
            File.WriteAllText(pbx_file + ".tmp", json);
            File.Replace(pbx_file + ".tmp", pbx_file, null);
            // The returned id is the new user's UserID in the PBX.
            lockfile.Unlock(0, 1);
            return id;
        }
    }

    static string pbx_skin(int swyxuserid)
    {
        // Matches from the UserID to the first Settings in the same object, since [^{}] cannot
        // cross an object's braces, and decodes its base64 value as UTF-8; no match yields an
        // empty string.
        var m = Regex.Match(pbx(), "\"UserID\"\\s*:\\s*" + swyxuserid + "\\s*,[^{}]*?\"Settings\"\\s*:\\s*\"([^\"]*)\"");
        return Encoding.UTF8.GetString(Convert.FromBase64String(m.Groups[1].Value));
    }

    static string pbx_group_members(string name, string list = "Members")
    {
        // Finds an object without nested braces that holds the name, or returns null if there is
        // none; the chosen array (Members, or DeliveryDisabled) comes back with whitespace
        // removed, so [ 12, 15 ] gives "12,15".
        var m = Regex.Match(pbx(), "\\{[^{}]*\"Name\"\\s*:\\s*\"" + name + "\"[^{}]*\\}");
        return m.Success ? Regex.Replace(Regex.Match(m.Value, "\"" + list + "\"\\s*:\\s*\\[([^\\]]*)\\]").Groups[1].Value, "\\s", "") : null;
    }

    [Fact]
    public void users_from_the_pbx_are_added_edited_and_deleted()
    {
        // The two PBX users have no VisualGroups rows yet; the add form lists them and panel 11
        // adds both.
        string t = tag();
        int sw1 = pbx_user("ua" + t), sw2 = pbx_user("ub" + t);
        int queue = queue_row("uq" + t);
        var admin = new Browser("vgadmin");          // the log-in copies the PBX users into svg_ta_swyxusers
        admin.Menu(3, "but102");
        admin.Open(3, -1);
        Assert.Contains("ua" + t, admin.Page);
        // hiddendelete names the panel, the record id (-1 for new) and rows joined by ';' with
        // comma-separated columns, several panels joined by '|'. Mode 2 and skin Dark.cab go to
        // both new users.
        admin.Save("saveedit3", form("aftercall11", "2", "skin11", "Dark.cab", "hiddendelete", $"11:-1:{sw1},{sw1};{sw2},{sw2}"));
        // A missing row would give 0 here, so the ids are also checked by the later asserts on u1
        // and u2.
        int u1 = number($"select userid from svg_ta_users where swyxuserid = {sw1} and active = 1 and aftercalltimemode = 2");
        int u2 = number($"select userid from svg_ta_users where swyxuserid = {sw2} and active = 1 and aftercalltimemode = 2");
        Assert.Contains("SkinName=Dark.cab", pbx_skin(sw1));
        Assert.Contains("ub" + t, admin.Page);

        // edit: addorsaveuser's page methods, then saveedit3 with the queues (call time 2, jump 3, call back 7) and skill panels
        admin.Open(3, u1);
        // The page methods answer with a status prefix; these tests take "0:" as success.
        Assert.StartsWith("0:", admin.PageMethod("saveuserinfo", $"{{\"curuserid\":{u1},\"aftercallmode\":3,\"swyxid\":false}}"));
        Assert.StartsWith("0:", admin.PageMethod("saveskinforuser", $"{{\"curuserid\":{u1},\"skinname\":\"Classic.cab\"}}"));
        // Posted as the script does after its page methods: panel 103 empty, panel 3 with one
        // queue row whose columns are queue, queue, 2, 3 and 7.
        admin.Save("saveedit3", form("aftercalledit3", "3", "skinedit3", "Classic.cab", "hiddendelete", $"103:{u1}:|3:{u1}:{queue},{queue},2,3,7"), true);
        Assert.Equal(3, number($"select aftercalltimemode from svg_ta_users where userid = {u1}"));
        Assert.Equal("304/7", text($"select concat(mode, '/', priority) from svg_ta_queuemembers where userid = {u1} and queuenameid = {queue}"));
        Assert.Contains("SkinName=Classic.cab", pbx_skin(sw1));
        admin.Open(3, u1);
        // The queue's row index comes from the cell with id genrtabdatavarid1_3_<row> holding the
        // queue id; that row's dropdowns carry the same index with _3, _4 and _5.
        int row = int.Parse(Regex.Match(admin.Page, $"id=\"genrtabdatavarid1_3_(\\d+)\"[^>]*>{queue}<").Groups[1].Value);
        Assert.Equal(new[] { "2", "3", "7", "Classic.cab" }, new[] { "_3", "_4", "_5" }.Select(c => admin.Fields[$"genrtabdatadrop_3_{row}{c}"]).Append(admin.Fields["skinedit3"]));

        // Removal is a page method alone, with no Save; the PBX user's skin setting is expected
        // back at the server default.
        admin.PageMethod("remove_in_singlepanel", $"{{\"paneltype\":3,\"id1\":{u2}}}");
        Assert.Equal(0, number($"select count(*) from svg_ta_users where userid = {u2} and active = 1"));
        Assert.Contains("<Use SwyxServer default>", pbx_skin(sw2));
    }

    [Fact]
    public void queue_is_added_edited_read_back_and_deleted()
    {
        string t = tag();
        // This extra queue is not used afterwards; the queue under test is made through the form.
        queue_row("qa" + t);
        int u1 = user_row("qu1" + t, out int sw1), u2 = user_row("qu2" + t, out int sw2);
        execute($"insert into svg_ta_callcategories (name) values ('qc{t}')");
        int category = number($"select max(callcategoryid) from svg_ta_callcategories where name = 'qc{t}'");
        var admin = new Browser("vgadmin");
        admin.Menu(4, "but103");
        admin.Open(4, -1);
        // As the asserts show, 2_open feeds tuesday_open ("9:15" stored as 915) and 6_open_check
        // saturday_open_close; panel 4 rows are swyx id, user id and three dropdown values, panel
        // 104 links the category.
        admin.Save("saveedit4", form("queuename", "q" + t, "callstrat", "2", "ringtime", "25", "2_open", "9:15", "6_open_check", "on", "openclosemode", "1",
            "forwardclosed", "555", "waiting", "7", "hiddendelete", $"204:-1:|4:-1:{sw1},{u1},2,3,7;{sw2},{u2},0,1,5|104:-1:{category},{category}"));
        int queue = number($"select queuenameid from svg_ta_queuenames where queuename = 'q{t}' and active = 1");
        // The casts turn the bit columns into 0 or 1 inside the joined string.
        Assert.Equal("2/25/915/1/1/555/7", text($"select concat(callstrategy, '/', ringtime, '/', tuesday_open, '/', cast(saturday_open_close as int), '/', cast(open_close_times as int), '/', closed_number, '/', waiting_parameter) from svg_ta_queuenames where queuenameid = {queue}"));
        // string_agg is ordered by userid so the expected string has a fixed order.
        Assert.Equal("304/7,100/5", text($"select string_agg(concat(mode, '/', priority), ',' order by userid) from svg_ta_queuemembers where queuenameid = {queue}"));
        Assert.Equal(1, number($"select count(*) from svg_ta_queuecallcategories where queuenameid = {queue} and callcategoryid = {category}"));
        // The new queue gets a PBX user with its name; that UserID is kept on the queue row and
        // looked up in pbx.json.
        int swyxuserid = number($"select swyxuserid from svg_ta_queuenames where queuenameid = {queue}");
        Assert.Matches($"\"UserID\"\\s*:\\s*{swyxuserid}\\s*,\\s*\"Name\"\\s*:\\s*\"q{t}\"", pbx());

        // read back in the form, then change: ring time, Monday closed, one member less
        admin.Open(4, queue);
        // As in the users test, the member row index comes from the cell holding u1's id.
        int row = int.Parse(Regex.Match(admin.Page, $"id=\"genrtabdatavarid2_4_(\\d+)\"[^>]*>{u1}<").Groups[1].Value);
        Assert.Equal(new[] { "q" + t, "2", "25", "9:15", "on", "1", "555", "7", "2", "3", "7" },
            new[] { "queuename", "callstrat", "ringtime", "2_open", "6_open_check", "openclosemode", "forwardclosed", "waiting" }
            .Concat(new[] { 3, 4, 5 }.Select(c => $"genrtabdatadrop_4_{row}_{c}")).Select(k => admin.Fields[k]));
        // Open reloaded Fields, so everything else goes back as the form shows it; the null
        // removes 1_open_check as an unticked box would, and panel 4 keeps u1 only.
        admin.Save("saveedit4", form("ringtime", "30", "1_open_check", null, "hiddendelete", $"204:{queue}:|4:{queue}:{sw1},{u1},2,3,7|104:{queue}:"));
        Assert.Equal("30/0", text($"select concat(ringtime, '/', cast(monday_open_close as int)) from svg_ta_queuenames where queuenameid = {queue}"));
        Assert.Equal(Convert.ToString(u1), text($"select string_agg(cast(userid as varchar), ',') from svg_ta_queuemembers where queuenameid = {queue}"));

        admin.PageMethod("remove_in_singlepanel", $"{{\"paneltype\":4,\"id1\":{queue}}}");
        Assert.Equal(0, number($"select count(*) from svg_ta_queuenames where queuenameid = {queue} and active = 1"));
        Assert.Equal(0, number($"select count(*) from svg_ta_queuemembers where queuenameid = {queue}"));
        Assert.DoesNotMatch($"\"UserID\"\\s*:\\s*{swyxuserid}\\s*,", pbx());
    }

    [Fact]
    public void administrator_without_server_property_rights_cannot_add_a_queue()
    {
        string t = tag();
        // This PBX user has only the two listed admin roles and no VisualGroups row; it logs in
        // with its name as password.
        pbx_user("sa" + t, "\"userAdministratorRW\", \"licenseAdministratorRO\"");
        queue_row("sq" + t);
        // Both settings are shared by every test on the database; the insert runs only when the
        // row is missing, and the delete only removes a row without a value.
        if (number("select count(*) from svg_ta_globalsettings where settingname = 'Lua_ecrscripts'") == 0)   // the queue scripts are installed
            execute("insert into svg_ta_globalsettings (settingname, settingvalue) values ('Lua_ecrscripts', '2026-01-01 00-00-00')");
        execute("delete from svg_ta_globalsettings where settingname = 'vg_login_user_updatescript' and settingvalue is null");   // no script update pending
        var admin = new Browser("sa" + t);
        admin.Menu(4, "but103");
        Assert.Matches("<input[^>]*name=\"butadminadd4\"[^>]*disabled=\"disabled\"", admin.Page);
        Assert.Contains("insufficient user rights", admin.Page);
    }

    [Fact]
    public void parallel_queue_keeps_its_pbx_group_with_its_members()
    {
        string t = tag();
        int u1 = user_row("pa" + t, out int sw1), u2 = user_row("pb" + t, out int sw2);
        int queue = queue_row("pq" + t);
        var admin = new Browser("vgadmin");
        admin.Menu(4, "but103");
        admin.Open(4, queue);
        // Call strategy 5 with two members creates the queue's PBX group, its members expected in
        // panel order.
        admin.Save("saveedit4", form("callstrat", "5", "hiddendelete", $"204:{queue}:|4:{queue}:{sw1},{u1},0,1,5;{sw2},{u2},0,1,5|104:{queue}:"));
        Assert.Equal($"{sw1},{sw2}", pbx_group_members("VisualGroups parallel " + queue));
        // a PBX user VisualGroups does not know, put into the group in the PBX, stays; the queue's members are kept up to date
        int px = pbx_user("px" + t);
        // The group is changed through the PBX's config client library, outside VisualGroups, to
        // hold px, a PBX user with no VisualGroups row.
        var groups = new SWConfigDataClientLib.LibManager { Username = "vgadmin", Password = "vgadmin" }.GetGroupEnum();
        groups.ExecuteNameFilter("VisualGroups parallel " + queue);
        groups.PrimaryCollection.Single().MembershipEntryCollection.Add(new SWConfigDataClientLib.Proxies.Groups.MembershipEntry { GroupID = groups.PrimaryCollection.Single().GroupID, UserID = px });
        groups.Update();
        // Open reloads the form before each save, so the posted fields match the queue's current
        // state.
        admin.Open(4, queue);
        admin.Save("saveedit4", form("callstrat", "5", "hiddendelete", $"204:{queue}:|4:{queue}:{sw1},{u1},0,1,5|104:{queue}:"));
        // Sorted before comparing as this test does not rely on the list's order; sw2 left the
        // group with its membership while px stayed.
        Assert.Equal(new[] { sw1, px }, pbx_group_members("VisualGroups parallel " + queue).Split(',').Select(int.Parse).OrderBy(id => id));
        admin.Open(4, queue);
        // Switching back to strategy 0 removes the group, so no object with that name is found.
        admin.Save("saveedit4", form("callstrat", "0", "hiddendelete", $"204:{queue}:|4:{queue}:{sw1},{u1},0,1,5;{sw2},{u2},0,1,5|104:{queue}:"));
        Assert.Null(pbx_group_members("VisualGroups parallel " + queue));
    }

    // a logged-in member in do-not-disturb whose persistent status is available gets no calls through the parallel group
    [Fact]
    public void parallel_queue_member_in_do_not_disturb_gets_no_calls()
    {
        string t = tag();
        int u = user_row("pd" + t, out int sw, 1, 5);   // do not disturb in the PBX
        int queue = queue_row("pq" + t);
        var admin = new Browser("vgadmin");
        admin.Menu(4, "but103");
        admin.Open(4, queue);
        admin.Save("saveedit4", form("callstrat", "5", "hiddendelete", $"204:{queue}:|4:{queue}:{sw},{u},0,1,5|104:{queue}:"));
        // One batch: a waiting-user row for u, and the wallboardtrace setting removed and re-added
        // as '0' so exactly one such row exists.
        execute($"insert into svg_ta_queuewaitingusers (userid, persistentucstatus, ucloginstatus) values ({u}, 1, 1); " +
            "delete from svg_ta_globalsettings where settingname = 'wallboardtrace'; insert into svg_ta_globalsettings (settingname, settingvalue) values ('wallboardtrace', '0')");
        try
        {
            // Queue, strategy and ignore_away go in as -1 with the user id; afterwards the group's
            // DeliveryDisabled list should hold just this member's swyx id.
            admin.PageMethod("wallboardtrace", $"{{\"queuenameid\":-1,\"callstrategy\":-1,\"ignore_away\":-1,\"userid\":{u}}}");
            Assert.Equal(sw.ToString(), pbx_group_members("VisualGroups parallel " + queue, "DeliveryDisabled"));
        }
        finally
        {
            // Runs even when the assert fails, so other tests don't find the setting.
            execute("delete from svg_ta_globalsettings where settingname = 'wallboardtrace'");
        }
    }

    [Fact]
    public void queue_with_ring_time_out_of_range_is_not_saved()
    {
        string t = tag();
        int queue = queue_row("rq" + t);
        var admin = new Browser("vgadmin");
        admin.Menu(4, "but103");
        admin.Open(4, queue);
        // Posted with Post, not Save, so Page still holds the save's own answer with its error
        // text rather than a timer redraw.
        admin.Post(form("ringtime", "200", "callstrat", "2"), "saveedit4");
        Assert.Matches("id=\"erroradmin\" class=\"erroradminmessage\">[^<]+<", admin.Page);
        // The row keeps the ring time and call strategy 0 that it had from queue_row.
        Assert.Equal("20/0", text($"select concat(ringtime, '/', callstrategy) from svg_ta_queuenames where queuenameid = {queue}"));
    }

    [Fact]
    public void wallboard_is_added_with_queues_users_and_thresholds_and_deleted()
    {
        string t = tag();
        int queue = queue_row("wq" + t), user = user_row("wu" + t, out int sw);
        var admin = new Browser("vgadmin");
        admin.Menu(9, "but1031");
        admin.Open(9, -1);
        // Per-queue thresholds are posted as waiting_<queueid> and missed_<queueid>; panel 9 takes
        // queue rows, panel 109 user rows of swyx id and user id.
        admin.Save("saveedit9", form("namewallboard", "w" + t, "displayname", "Hall", "wallboardtype", "1", "authorisation", "1", "language", "2", "design", "1",
            "refresh", "9", "waiting", "3", "no_userdetails", "on", $"waiting_{queue}", "4", $"missed_{queue}", "2", "hiddendelete", $"9:-1:{queue},{queue}|109:-1:{sw},{user}"));
        int wallboard = number($"select wallboardid from svg_ta_wallboardconfigurations where wallboardname = 'w{t}'");
        // The form's own waiting field becomes waiting_parameter 3; the missed threshold was
        // posted for the queue only, so the wallboard row shows -9999.
        Assert.Equal("Hall/1/2/9/3/-9999/1/1/1", text("select concat(displayname, '/', design, '/', language, '/', refreshinseconds, '/', waiting_parameter, '/', " +
            $"missed_parameter, '/', wallboardtype, '/', authorisation, '/', cast(no_userdetails as int)) from svg_ta_wallboardconfigurations where wallboardid = {wallboard}"));
        // The queue's thresholds land on its link row, with sequence 1 as the first queue of panel
        // 9.
        Assert.Equal("4/2/1", text($"select concat(waiting_parameter, '/', missed_parameter, '/', sequence) from svg_ta_wallboardqueues where wallboardid = {wallboard} and queuenameid = {queue}"));
        Assert.Equal(1, number($"select count(*) from svg_ta_wallboardusers where wallboardid = {wallboard} and userid = {user}"));
        Assert.Contains($"wallboardvg.aspx?wallboardid={wallboard}", admin.Page);

        admin.PageMethod("remove_in_singlepanel", $"{{\"paneltype\":9,\"id1\":{wallboard}}}");
        // The three counts are summed so a row left in any of the tables fails this one assert.
        Assert.Equal(0, number($"select count(*) from svg_ta_wallboardconfigurations where wallboardid = {wallboard}") +
            number($"select count(*) from svg_ta_wallboardqueues where wallboardid = {wallboard}") + number($"select count(*) from svg_ta_wallboardusers where wallboardid = {wallboard}"));
    }

    [Fact]
    public void wallboard_threshold_applied_to_all_reaches_every_wallboard_of_the_queue()
    {
        string t = tag();
        int queue = queue_row("aq" + t);
        // Two wallboards inserted directly, both showing the queue with waiting threshold 1; only
        // the second is edited.
        execute($"insert into svg_ta_wallboardconfigurations (wallboardname, displayname) values ('ao{t}', 'o'), ('ab{t}', 'b')");
        int other = number($"select wallboardid from svg_ta_wallboardconfigurations where wallboardname = 'ao{t}'");
        int wallboard = number($"select wallboardid from svg_ta_wallboardconfigurations where wallboardname = 'ab{t}'");
        execute($"insert into svg_ta_wallboardqueues (wallboardid, queuenameid, waiting_parameter) values ({other}, {queue}, 1), ({wallboard}, {queue}, 1)");
        var admin = new Browser("vgadmin");
        admin.Menu(9, "but1031");
        admin.Open(9, wallboard);
        // Without changeall_<queue> the new threshold stays on the edited wallboard's own link
        // row.
        admin.Save("saveedit9", form($"waiting_{queue}", "6", "hiddendelete", $"9:{wallboard}:{queue},{queue}|109:{wallboard}:"));
        Assert.Equal(1, number($"select waiting_parameter from svg_ta_wallboardqueues where wallboardid = {other}"));
        admin.Open(9, wallboard);
        // With changeall_<queue> posted as a ticked box, the value is copied to every wallboard
        // showing the queue.
        admin.Save("saveedit9", form($"waiting_{queue}", "8", $"changeall_{queue}", "on", "hiddendelete", $"9:{wallboard}:{queue},{queue}|109:{wallboard}:"));
        Assert.Equal(8, number($"select waiting_parameter from svg_ta_wallboardqueues where wallboardid = {other}"));
    }

    [Fact]
    public void call_category_is_added_renamed_and_deleted()
    {
        string t = tag();
        int queue = queue_row("cq" + t);
        var admin = new Browser("vgadmin");
        // Id -1 creates a new category; the answer's second colon-separated part is its id.
        int category = int.Parse(admin.PageMethod("add_or_save_callcategory", $"{{\"callcategoryid\":-1,\"name\":\"c{t}\"}}").Split(':')[1]);
        // The new name has an apostrophe, umlauts and an ampersand, each of which must come back
        // encoded.
        admin.PageMethod("add_or_save_callcategory", $"{{\"callcategoryid\":{category},\"name\":\"Kunde's Verträge & Kündigung {t}\"}}");
        // The list is opened after the rename so it shows the new name.
        admin.Menu(14, "but111");
        // stored HTML-encoded, listed encoded once
        Assert.Equal("Kunde&#39;s Vertr&#228;ge &amp; K&#252;ndigung " + t, text($"select name from svg_ta_callcategories where callcategoryid = {category}"));
        Assert.Contains("Kunde&#39;s Vertr&#228;ge &amp; K&#252;ndigung " + t, admin.Page);
        // A queue link is added directly so the delete can be seen to remove links too; "0/0"
        // means inactive and no links left.
        execute($"insert into svg_ta_queuecallcategories (queuenameid, callcategoryid, sequence) values ({queue}, {category}, 1)");
        admin.PageMethod("remove_in_singlepanel", $"{{\"paneltype\":14,\"id1\":{category}}}");
        Assert.Equal("0/0", text($"select concat(cast(active as int), '/', (select count(*) from svg_ta_queuecallcategories where callcategoryid = {category})) from svg_ta_callcategories where callcategoryid = {category}"));
    }

    [Fact]
    public void skill_levels_of_users_make_the_members_of_skill_based_queues()
    {
        string t = tag();
        int u1 = user_row("ka" + t), u2 = user_row("kb" + t);
        execute($"insert into svg_ta_skills (name) values ('ko{t}')");
        int skill2 = number($"select skillid from svg_ta_skills where name = 'ko{t}'");
        // The queue is made with call strategy 4 through queue_row's second argument.
        int queue = queue_row("kq" + t, 4);
        var admin = new Browser("vgadmin");
        admin.Menu(15, "but112");
        admin.Open(15, -1);
        // The skill is created by page method while the Add form is open; its id is the second
        // part of the answer, as for call categories.
        int skill = int.Parse(admin.PageMethod("add_or_save_skill", $"{{\"skillid\":-1,\"name\":\"k{t}\"}}").Split(':')[1]);
        // The queue needs the new skill first (sequence 1) and ko second (sequence 2); u1 and u2
        // are given only ko levels here.
        execute($"insert into svg_ta_queueskills (queuenameid, skillid, sequence) values ({queue}, {skill}, 1), ({queue}, {skill2}, 2)");
        execute($"insert into svg_ta_userskills (userid, skillid, skilllevel) values ({u1}, {skill2}, 2), ({u2}, {skill2}, 4)");
        // write_skilldata: the new skill's id into hiddenrecordid, its users with their levels (panel 15), then saveedit15
        admin.Save("saveedit15", form("nameskill", "k" + t, "hiddenrecordid", Convert.ToString(skill), "hiddendelete", $"15:{skill}:{u1},{u1},3"), true);
        Assert.Equal(3, number($"select skilllevel from svg_ta_userskills where userid = {u1} and skillid = {skill}"));
        // only the user holding all the queue's skills is a member; skilllevel = sum((level - 1) * 4^(skills - sequence)) = 2*4 + 1
        Assert.Equal($"{u1}:9", text($"select string_agg(concat(userid, ':', skilllevel), ',') from svg_ta_queuemembers where queuenameid = {queue}"));
    }

    [Fact]
    public void supervisor_is_edited_and_loses_the_role()
    {
        string t = tag();
        // Role 2 for the supervisor, the default 1 for the user.
        int queue = queue_row("sq" + t), user = user_row("su" + t, out int sw), supervisor = user_row("sv" + t, 2);
        var admin = new Browser("vgadmin");
        admin.Menu(21, "but115");
        admin.Open(21, supervisor);
        Assert.StartsWith("0:", admin.PageMethod("savesupervisorinfo", $"{{\"curuserid\":{supervisor},\"supervisor_refreshseconds\":12,\"supervisor_allqueues\":0,\"supervisor_allusers\":0}}"));
        // Panel 21 holds the supervisor's queues and panel 121 the users, each row as id pairs.
        admin.Save("saveedit21", form("supervisor_refreshseconds", "12", "hiddendelete", $"21:{supervisor}:{queue},{queue}|121:{supervisor}:{sw},{user}"), true);
        Assert.Equal("12/0/0", text($"select concat(supervisor_refreshseconds, '/', supervisor_allqueues, '/', supervisor_allusers) from svg_ta_users where userid = {supervisor}"));
        Assert.Equal($"{queue}/{user}", text($"select concat((select queuenameid from svg_ta_supervisorqueues where supervisorid = {supervisor}), '/', (select userid from svg_ta_supervisorusers where supervisorid = {supervisor}))"));
        // Removing from the supervisor panel keeps the user and sets its role back to 1.
        admin.PageMethod("remove_in_singlepanel", $"{{\"paneltype\":21,\"id1\":{supervisor}}}");
        Assert.Equal(1, number($"select role from svg_ta_users where userid = {supervisor}"));
    }

    [Fact]
    public void new_supervisor_is_refused_without_supervisor_licence()
    {
        string t = tag();
        queue_row("nq" + t);
        int user = user_row("nu" + t, out int sw);
        var admin = new Browser("vgadmin");
        admin.Menu(21, "but115");
        Assert.Matches("<input[^>]*name=\"butadminadd21\"[^>]*disabled=\"disabled\"", admin.Page);
        admin.Open(21, -1);
        // The form is posted anyway with panel 31 through Post, so the save's error stays on Page.
        admin.Post(form("hiddendelete", $"31:-1:{sw},{user}"), "saveedit31");
        Assert.Matches("id=\"erroradmin\" class=\"erroradminmessage\">[^<]+<", admin.Page);
        // Raising an existing user to role 2 by page method answers "-1:" and leaves its role at
        // 1.
        Assert.StartsWith("-1:", admin.PageMethod("saveuserinforole", $"{{\"curuserid\":{user},\"aftercallmode\":0,\"swyxid\":false,\"role\":2}}"));
        Assert.Equal(1, number($"select role from svg_ta_users where userid = {user}"));
    }
}
