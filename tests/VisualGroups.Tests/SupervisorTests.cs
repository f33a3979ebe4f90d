// The supervisor page (supervisorvg.aspx): its page methods over HTTP against the running site, called as the
// page's script calls them (POST supervisorvg.aspx/<method>, JSON). Login stays behind the supervisor licence,
// which the stand-ins never report; the other jobs start from a token row the test writes for a role-2 user.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;
using System.Xml.Linq;
using Xunit;

public class SupervisorTests
{
    /// <summary>
    /// Each page method is reached by appending its name to this base, so every request goes to
    /// supervisorvg.aspx/&lt;method&gt;. The port comes from VG_WEB_PORT and falls back to 8080
    /// when that variable is unset.
    /// </summary>
    static readonly string Url = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("VG_WEB_PORT") ?? "8080") + "/supervisorvg.aspx/";
    static readonly JavaScriptSerializer Json = new JavaScriptSerializer();
    /// <summary>
    /// The connection string is the text of the value element whose name attribute is
    /// queuegeneralcon in the run's registry file. If no such element exists, First throws inside
    /// the static initializer, and every test in the class then fails with a type initialization
    /// error.
    /// </summary>
    static readonly string Connection = XElement.Load(Path.Combine(Harness.Run, "registry/LocalMachine/software/swyx/visualgroups/values.xml"))
        .Elements("value").First(v => (string)v.Attribute("name") == "queuegeneralcon").Value;
    /// <summary>
    /// xUnit creates a new instance for each test method, so the session cookies that call collects
    /// are shared by the calls of one test only.
    /// </summary>
    readonly CookieContainer cookies = new CookieContainer();

    // the ASP.NET AJAX page-method call: JSON arguments in, {"d": result} out
    object call(string method, object args)
    {
        // The serialized anonymous object becomes the JSON body, and its property names must match
        // the page method's parameter names.
        var req = (HttpWebRequest)WebRequest.Create(Url + method);
        req.Method = "POST";
        req.ContentType = "application/json; charset=utf-8";
        req.CookieContainer = cookies;
        byte[] body = Encoding.UTF8.GetBytes(Json.Serialize(args));
        using (var s = req.GetRequestStream()) s.Write(body, 0, body.Length);
        // GetResponse throws a WebException on an error status, so a failing page method fails the
        // test. The wrapper's "d" member is returned as the serializer gives it back: a string, a
        // dictionary or an array.
        using (var resp = req.GetResponse())
        using (var r = new StreamReader(resp.GetResponseStream()))
            return ((Dictionary<string, object>)Json.DeserializeObject(r.ReadToEnd()))["d"];
    }

    /// <summary>
    /// Several page methods return their data as JSON text inside "d", so that string is parsed a
    /// second time. The cast throws if "d" is not a string.
    /// </summary>
    static Dictionary<string, object> obj(object json) => (Dictionary<string, object>)Json.DeserializeObject((string)json);
    /// <summary>
    /// The serializer returns a JSON array as object[], so each element is cast to the dictionary
    /// that a JSON object becomes.
    /// </summary>
    static IEnumerable<Dictionary<string, object>> list(object a) => ((IEnumerable)a).Cast<Dictionary<string, object>>();

    static object sql(string text)
    {
        // Each statement opens its own connection. ExecuteScalar returns the first column of the
        // first row, and returns null for the bare inserts.
        using (var con = new SqlConnection(Connection))
        {
            con.Open();
            using (var cmd = new SqlCommand(text, con)) return cmd.ExecuteScalar();
        }
    }

    /// <summary>
    /// A prefix plus eight hex digits of a new GUID, such as "su" followed by eight characters. The
    /// lookups by name below then match only the row this test inserted, even when earlier runs
    /// left rows behind.
    /// </summary>
    static string unique(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 8);

    // a VisualGroups user with role 2 (supervisor) and its token stored as login_to_supervisor stores it
    static int supervisor(out string token)
    {
        string name = unique("su");
        // PBX user 101 with role 2. The refresh of 7 seconds comes back from get_alldata as "7000"
        // milliseconds.
        sql($"insert into svg_ta_users (swyxuserid, name, role, supervisor_refreshseconds) values (101, '{name}', 2, 7)");
        int id = Convert.ToInt32(sql($"select userid from svg_ta_users where name = '{name}'"));
        token = Guid.NewGuid().ToString("N");
        using (var con = new SqlConnection(Connection))
        {
            con.Open();
            // The token goes through the same VGglobal routine the page uses, so
            // serverlogin_via_token can find it in the form the page stores it.
            VGglobal.savesupervisortoken("supervisor", con, id, token);
        }
        return id;
    }

    static int queue(out string name)
    {
        name = unique("queue");
        // The queue is created with PBX user 0 and a unique name, which its id is then read back
        // by.
        sql($"insert into svg_ta_queuenames (queuename, swyxuserid) values ('{name}', 0)");
        return Convert.ToInt32(sql($"select queuenameid from svg_ta_queuenames where queuename = '{name}'"));
    }

    static int agent(out string name)
    {
        name = unique("agent");
        // The agent is PBX user 102 with role 1, so it is not a supervisor.
        sql($"insert into svg_ta_users (swyxuserid, name, role) values (102, '{name}', 1)");
        return Convert.ToInt32(sql($"select userid from svg_ta_users where name = '{name}'"));
    }

    // a warning as the warning monitor writes it: type 1 (waiting), level 2, 5 waiting against a limit of 3
    static int warning(int queuenameid)
    {
        sql($"insert into svg_ta_warnings (queuenameid, userid, type, warninglevel, warning_timeout, parameter, value) values ({queuenameid}, 0, 1, 2, 300, 3, 5)");
        // The queue is new to this test, so the highest warning id for it is the row just
        // inserted.
        return Convert.ToInt32(sql($"select max(warningid) from svg_ta_warnings where queuenameid = {queuenameid}"));
    }

    // "<userid>;<json>"
    static int userid_of(object answer) => int.Parse(((string)answer).Split(';')[0]);

    [Fact]
    public void login_is_refused_without_a_supervisor_licence()
    {
        // The returned id and token are not needed; the row only makes the PBX login a
        // VisualGroups supervisor.
        supervisor(out _);   // vgsupervisor (PBX user 101) is a VisualGroups supervisor; no supervisor licence is ever reported

        Assert.Equal("-2;", call("login_to_supervisor", new { user = "vgsupervisor", password = "vgsupervisor" }));
    }

    [Fact]
    public void login_with_a_wrong_password_is_refused()
    {
        // "-1;" is the answer for a refused password, as opposed to the "-2;" for a missing
        // licence in the test above.
        Assert.Equal("-1;", call("login_to_supervisor", new { user = "vgsupervisor", password = "wrong" }));
    }

    [Fact]
    public void token_login_answers_the_supervisor_and_renews_the_token()
    {
        int id = supervisor(out string token);

        // On success the answer is "<userid>;<json>". The JSON part starts after the first
        // semicolon.
        object answer = call("serverlogin_via_token", new { token, userid = id });

        Assert.Equal(id, userid_of(answer));
        var json = obj(((string)answer).Substring(((string)answer).IndexOf(';') + 1));
        Assert.Equal("1", json["afterlogin"]);
        Assert.NotEqual(token, json["token"]);
        // The order of these calls matters: the old token must fail after the first login, and
        // only then is the renewed token tried.
        Assert.Equal("-1;", call("serverlogin_via_token", new { token, userid = id }));   // the old token is gone
        Assert.Equal(id, userid_of(call("serverlogin_via_token", new { token = json["token"], userid = id })));
    }

    [Fact]
    public void get_alldata_shows_queues_agents_and_new_warnings()
    {
        int id = supervisor(out _);
        int q = queue(out string qname);
        int a = agent(out string aname);
        sql($"insert into svg_ta_queuemembers (queuenameid, userid, priority) values ({q}, {a}, 4)");
        int w = warning(q);

        // A lastwarningid of -1 asks for every warning, so the one just written is included. All
        // figures come back as strings.
        var data = obj(call("get_alldata", new { userid = id, lastwarningid = -1 }));

        Assert.Equal("7000", data["refreshinmilliseconds"]);
        var qrow = list(data["queues"]).Single(x => (string)x["queuename"] == qname);
        Assert.Equal("4", list(qrow["users"]).Single(x => (string)x["username"] == aname)["priority"]);
        Assert.Contains(list(data["users"]), x => (string)x["username"] == aname);
        Assert.Contains(list(data["warnings"]), x => (string)x["warningid"] == w.ToString());
        // When the lastwarningid from the first answer is passed back, the test expects an empty
        // warning list.
        var next = obj(call("get_alldata", new { userid = id, lastwarningid = int.Parse((string)data["lastwarningid"]) }));
        Assert.Empty(list(next["warnings"]));
    }

    [Fact]
    public void notification_centre_lists_the_warnings()
    {
        int id = supervisor(out _);
        int w = warning(queue(out _));

        // With zero time frames and start id 0, the test expects the new warning in the list.
        var answer = obj(call("get_serverwarnings_for_notcenter", new { supervisorid = id, contimeframe = 0, timeframe = 0, startid = 0 }));

        // The row is matched by comparing key "a" with the warning id. The asserts then compare
        // "c" and "g" with the type 1 and value 5 that warning() wrote.
        var row = list(answer["data"]).Single(x => Convert.ToInt32(x["a"]) == w);
        Assert.Equal(1, Convert.ToInt32(row["c"]));
        Assert.Equal(5, Convert.ToInt32(row["g"]));
    }

    [Fact]
    public void dismissed_warning_leaves_the_notification_centre()
    {
        int id = supervisor(out _);
        int w = warning(queue(out _));

        // Dismissing records a row for this warning and supervisor in svg_ta_warningbin, and the
        // next listing leaves that warning out.
        call("remove_serverwarning_for_supervisor", new { warningid = w, supervisorid = id });

        Assert.Equal(1, Convert.ToInt32(sql($"select count(*) from svg_ta_warningbin where warningid = {w} and supervisorid = {id}")));
        var answer = obj(call("get_serverwarnings_for_notcenter", new { supervisorid = id, contimeframe = 0, timeframe = 0, startid = 0 }));
        Assert.DoesNotContain(list(answer["data"]), x => Convert.ToInt32(x["a"]) == w);
    }

    [Fact]
    public void agent_is_added_to_a_queue_changed_and_removed()
    {
        int q = queue(out _);
        int a = agent(out _);
        string member = $"from svg_ta_queuemembers where queuenameid = {q} and userid = {a}";
        // command is always mode + 1. Mode 0 sets the priority, and a value of -1 removes the
        // membership. Modes 1 and 2 set the quantity and time criteria.
        Func<int, int, string> change = (mode, value) => (string)call("server_change_user_queue", new { command = mode + 1, userid = a, queuenameid = q, mode, value });

        // The first priority change also creates the membership. The answer starts with "1:".
        Assert.StartsWith("1:", change(0, 5));
        Assert.Equal(5, Convert.ToInt32(sql("select priority " + member)));
        // Changing the priority again updates the same row, from 5 to 3, rather than adding a
        // second one.
        change(0, 3);
        Assert.Equal(3, Convert.ToInt32(sql("select priority " + member)));
        change(1, 2);   // quantity criterion: mode = time * 100 + quantity * 2
        change(2, 3);   // time criterion
        // Worked value: time 3 and quantity 2 give 3 * 100 + 2 * 2 = 304.
        Assert.Equal(304, Convert.ToInt32(sql("select mode " + member)));
        change(0, -1);
        // A priority of -1 deletes the row, so the count drops to 0.
        Assert.Equal(0, Convert.ToInt32(sql("select count(*) " + member)));
    }

    [Fact]
    public void queue_setting_is_changed()
    {
        int q = queue(out _);

        // Field 7 with intvalue 33 is written to ringtime. The string argument is empty because
        // this field takes the integer.
        Assert.Equal("testing", call("update_server_queue", new { queuenameid = q, fieldnr = 7, intvalue = 33, stringvalue = "" }));
        // Field 20 takes its value from stringvalue, and the test expects it in holdmusic.
        call("update_server_queue", new { queuenameid = q, fieldnr = 20, intvalue = 0, stringvalue = "pleasehold.wav" });

        Assert.Equal(33, Convert.ToInt32(sql($"select ringtime from svg_ta_queuenames where queuenameid = {q}")));
        Assert.Equal("pleasehold.wav", sql($"select holdmusic from svg_ta_queuenames where queuenameid = {q}"));
    }

    [Fact]
    public void system_announcements_of_the_pbx_are_listed()
    {
        // the technical PBX user the configuration wizard stores (password encrypted as the program stores it)
        using (var con = new SqlConnection(Connection))
        {
            con.Open();
            // The three settings are deleted before they are inserted, so reruns never leave
            // duplicate setting names. The password goes into the binary column as bytes.
            using (var cmd = new SqlCommand("delete from svg_ta_globalsettings where settingname in ('swyxuserid', 'swyxusername', 'swyxpassword');"
                + "insert into svg_ta_globalsettings (settingname, settingvalue) values ('swyxuserid', '100'), ('swyxusername', 'vgadmin');"
                + "insert into svg_ta_globalsettings (settingname, settingbinvalue) values ('swyxpassword', @pw)", con))
            {
                // The password is encrypted through VGglobal with the open connection, so the page
                // can decrypt it the way it decrypts stored settings.
                cmd.Parameters.AddWithValue("@pw", VGglobal.encrypt_password("supervisor", con, "vgadmin", 4, 0));
                cmd.ExecuteNonQuery();
            }
        }

        var names = list(obj(call("get_system_announcements", new { }))["announcements"]).Select(x => (string)x["name"]).ToList();

        // The names are sorted first because the test does not depend on the order of the answer.
        Assert.Equal(new[] { "closed.wav", "pleasehold.wav", "welcome.wav" }, names.OrderBy(n => n));
    }

    [Fact]
    public void client_message_is_logged()
    {
        // The unique suffix lets the assert find this call's line among earlier runs' log entries.
        string message = unique("view: supervisor test ");

        call("log_to_file", new { message, loglevel = 0 });

        // The assert searches every log file with "supervisor" in its name under the run's logs
        // folder.
        Assert.Contains(Directory.GetFiles(Path.Combine(Harness.Run, "logs"), "*supervisor*.log"), f => File.ReadAllText(f).Contains(message));
    }
}
