// The wallboard wallboardvg.aspx: the page and its page methods over HTTP against the running site; the parts
// behind the Enhanced-licence check (which the PBX stand-in never grants) in-process on ASP.wallboardvg_aspx.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Xunit;

public class WallboardTests
{
    [Fact]
    public void opening_a_wallboard_without_enhanced_licence_shows_the_login_panel_with_the_upgrade_text()
    {
        // Type 0 and authorisation 0 give a standard wallboard.
        int w = new_wallboard(0, 0);
        string html = Harness.Get("wallboardvg.aspx?wallboardid=" + w);
        // the generated page: head with its style links, ScriptManager1 with the page methods, the content panels, the script
        Assert.Contains("<title>", html);
        Assert.Contains("<link id=\"cssStyle1\"", html);
        Assert.Contains("PageMethods.getwallboarddata=", html);
        Assert.Contains("PageMethods.log_to_file=", html);
        Assert.Contains("function getdata()", html);
        // the wallboard (standard type 0) stays hidden behind the licence panel, which offers no login
        Assert.Contains("<div id=\"Wallboardcontent\" class=\"unseen\" style=\"display:none;\">", html);
        Assert.Contains("<div id=\"Wallboardcontent1\" style=\"height:100%;display:none;\">", html);
        Assert.Contains("<div id=\"login30\" class=\"trans\">", html);
        Assert.Contains("Please upgrade to the Enhanced license", html);
        Assert.DoesNotContain("id=\"username\"", html);
    }

    [Fact]
    public void logging_in_with_the_wallboard_roles_shows_the_wallboard()
    {
        // Authorisation 2 with the supervisor's PBX login passes. The login panel is hidden, the
        // wallboard is shown, and the startup script is registered under the key typeof(long) with
        // "clientScriptLength".
        var page = login_page(2, "vgsupervisor", "vgsupervisor");
        Assert.Equal("none", ((Panel)page.FindControl("login30")).Style["display"]);
        Assert.Equal("block", ((System.Web.UI.HtmlControls.HtmlGenericControl)page.FindControl("Wallboardcontent")).Style["display"]);
        Assert.True(page.ClientScript.IsStartupScriptRegistered(typeof(long), "clientScriptLength"));
    }

    [Fact]
    public void a_login_without_the_wallboard_roles_or_with_a_wrong_password_is_refused()
    {
        // One page refuses agent1 under authorisation 2, and the other refuses a wrong password
        // under authorisation 1. In both, the login panel's display style is never set, so it
        // stays null.
        foreach (var page in new[] { login_page(2, "agent1", "agent1"), login_page(1, "agent1", "wrong") })
        {
            Assert.Null(((Panel)page.FindControl("login30")).Style["display"]);
            Assert.StartsWith("The login data provided is invalid", ((Label)page.FindControl("laberror")).Text);
            Assert.False(page.ClientScript.IsStartupScriptRegistered(typeof(long), "clientScriptLength"));
        }
        // authorisation 1: any SwyxWare user
        Assert.Equal("none", ((Panel)login_page(1, "agent1", "agent1").FindControl("login30")).Style["display"]);
    }

    [Fact]
    public void getwallboarddata_answers_queue_figures_and_agent_tiles()
    {
        // The tag keeps this test's queue, agents and display name apart from rows left by other
        // tests.
        string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
        int q = insert($"insert into svg_ta_queuenames (queuename) values ('wbqueue-{tag}')");
        // a1 is PBX user 102 and free. a2 is PBX user 103 and busy, which gives the expected
        // available count of 2 and busy count of 1.
        int a1 = agent("wbagent1-" + tag, 102, 0), a2 = agent("wbagent2-" + tag, 103, 1);
        int w = new_wallboard(0, 0);
        // missed_parameter 1 and servicelevel_parameter 80 are the thresholds behind the expected
        // missed_war and sele_war of "2".
        Harness.Scalar($"update svg_ta_wallboardconfigurations set displayname = 'Hall {tag}', missed_parameter = 1, servicelevel_parameter = 80 where wallboardid = {w}");
        Harness.Scalar($"insert into svg_ta_wallboardqueues (wallboardid, queuenameid, sequence) values ({w}, {q}, 1)");
        // Only a1 is put on the wallboard's user list, so exactly one favourite tile is expected.
        Harness.Scalar($"insert into svg_ta_wallboardusers (wallboardid, userid, sequence) values ({w}, {a1}, 1)");
        foreach (int a in new[] { a1, a2 }) Harness.Scalar($"insert into svg_ta_queuemembers (queuenameid, userid) values ({q}, {a})");
        // The three calls differ only in their result code, which also decides which timestamps
        // the call helper fills. Result 20 gets a connection time and connected user 102, result
        // 11 gets only a disconnection time, and result 0 gets neither.
        call(q, 20, 102);
        call(q, 11, 0);
        int waiting = call(q, 0, 0);
        // The still-open call is copied row for row into svg_ta_queueactual, which gives the
        // expected waiting count of 1.
        Harness.Scalar($"insert into svg_ta_queueactual select * from svg_ta_queue where queueid = {waiting}");

        var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
        // The page method returns the raw response, whose "d" holds more JSON text, so the answer
        // is parsed twice.
        string d = (string)((Dictionary<string, object>)serializer.DeserializeObject(Harness.PageMethod("wallboardvg.aspx", "getwallboarddata", "{\"wallboardid\":" + w + "}")))["d"];
        var data = (Dictionary<string, object>)serializer.DeserializeObject(d);
        Assert.Equal("Hall " + tag, data["displayname"]);
        Assert.Equal("0", data["wallboardtype"]);
        Assert.Equal("1", data["answered"]);
        Assert.Equal("1", data["missed"]);
        // With one answered and one missed call, the page is expected to report 50.
        Assert.Equal("50", data["servicelevel"]);
        Assert.Equal("1", data["waiting"]);
        Assert.Equal("2", data["available"]);
        Assert.Equal("1", data["busy"]);
        Assert.Equal("2", data["missed_war"]);   // 1 missed call reaches the threshold 1
        Assert.Equal("2", data["sele_war"]);     // 50 % is below the threshold 80 %
        Assert.Equal("longest waiting", data["blocktext1"]);
        var queue = (Dictionary<string, object>)((object[])data["subqueueinfo"]).Single();
        Assert.Equal("wbqueue-" + tag, queue["queuename"]);
        // The members are expected in the order of their insertion: a1 first, then a2.
        Assert.Equal(new[] { "wbagent1-" + tag, "wbagent2-" + tag },
            ((object[])queue["userinqueue"]).Cast<Dictionary<string, object>>().Select(u => (string)u["username"]));
        var tile = (Dictionary<string, object>)((object[])data["favoriteusers"]).Single();
        Assert.Equal(a1.ToString(), tile["userid"]);
        // The favourite tile carries a1's queue figures, which show the one answered call.
        Assert.Equal("1", ((Dictionary<string, object>)((object[])tile["queueinuser"]).Single())["answeredcalls"]);
    }

    [Fact]
    public void opening_the_page_fetches_the_agents_avatars_from_the_pbx()
    {
        string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
        // The user named withavatar is PBX user 102 with no avatar yet. The user named without is
        // PBX user 103 with an old file name, which the test expects to be cleared.
        int withavatar = insert($"insert into svg_ta_users (name, swyxuserid, avatar) values ('avatar1-{tag}', 102, null)");
        int without = insert($"insert into svg_ta_users (name, swyxuserid, avatar) values ('avatar2-{tag}', 103, 'old.png')");
        string avatars = VGglobal.get_registry_installationpath("wallboard") + "\\iisfiles\\avatars\\";
        // The existing file of the same name must be replaced, so the assert below compares its
        // bytes with the file the PBX delivers.
        File.WriteAllBytes(avatars + "102_agent1.png", new byte[2000]);   // an older, larger picture of the same name
        // get_avatarbitmaps is called directly on a new page object while the PBX account settings
        // are switched.
        with_pbx_user("vgadmin", 100, "vgadmin", () => invoke(new ASP.wallboardvg_aspx(), "get_avatarbitmaps"));

        Assert.Equal("102_agent1.png", Harness.Scalar($"select avatar from svg_ta_users where userid = {withavatar}"));
        Assert.Equal(DBNull.Value, Harness.Scalar($"select avatar from svg_ta_users where userid = {without}"));
        Assert.Equal(File.ReadAllBytes(Path.Combine(Environment.GetEnvironmentVariable("VG_PBX_STATE"), "files", "530")),
            File.ReadAllBytes(avatars + "102_agent1.png"));
    }

    [Fact]
    public void the_script_logs_to_the_wallboard_log()
    {
        string message = "wallboard client log " + Guid.NewGuid();
        // The message is built into the JSON body by hand, so it must contain no quote or
        // backslash. The GUID text contains neither.
        Harness.PageMethod("wallboardvg.aspx", "log_to_file", "{\"message\":\"" + message + "\",\"loglevel\":0}");
        // The assert expects the logged line to end with " from pos 99999.".
        Assert.Contains(Directory.GetFiles(Path.Combine(Harness.Run, "logs"), "wallboard-*.log"),
            f => File.ReadAllText(f).Contains(message + " from pos 99999."));
    }

    // --- helpers ---

    static int insert(string sql) => Convert.ToInt32(Harness.Scalar(sql + "; select @@IDENTITY"));

    /// <summary>
    /// Every wallboard gets a unique name from a GUID and language 1.
    /// </summary>
    static int new_wallboard(int type, int authorisation) =>
        insert($"insert into svg_ta_wallboardconfigurations (wallboardname, language, wallboardtype, authorisation) values ('wb-{Guid.NewGuid():N}', 1, {type}, {authorisation})");

    // a logged-in VG agent (heartbeat now), available in SwyxWare; busy = on a call
    static int agent(string name, int swyxuserid, int busy)
    {
        // Each agent gets a waiting-user row with its heartbeat set to now, ucstatus 1, and
        // busystatus taken from the busy argument.
        int u = insert($"insert into svg_ta_users (name, swyxuserid) values ('{name}', {swyxuserid})");
        Harness.Scalar($"insert into svg_ta_queuewaitingusers (userid, heartbeat, ucstatus, busystatus) values ({u}, getdate(), 1, {busy})");
        return u;
    }

    // a call of today (started a few seconds ago); returns its queueid
    static int call(int queue, int result, int connecteduser) =>
        insert("insert into svg_ta_queue (queuenameid, callid, starttime, connectiontime, disconnectiontime, result, connecteduserid) values " +
            $"({queue}, {new Random().Next(100000000, int.MaxValue)}, dateadd(second, -20, getdate()), " +
            (result == 20 ? "dateadd(second, -15, getdate()), getdate()" : result == 0 ? "null, null" : "null, getdate()") +
            $", {result}, {(connecteduser > 0 ? connecteduser.ToString() : "null")})");

    // the PBX account the web application uses (admin setting: Swyx user instead of the Windows account);
    // the settings as they were are written back at the end of the test
    static void with_pbx_user(string name, int swyxuserid, string password, Action action)
    {
        // The null password is replaced below with the encrypted bytes, because the encryption
        // needs an open connection.
        var settings = new Dictionary<string, object> { { "usewindowsuser", "0" }, { "swyxuserid", swyxuserid.ToString() }, { "swyxusername", name }, { "swyxpassword", null } };
        var saved = new List<object[]>();
        using (var conn = new System.Data.SqlClient.SqlConnection(Harness.ConnectionString))
        {
            conn.Open();
            settings["swyxpassword"] = VGglobal.encrypt_password("wallboard", conn, password, 4, 2);
            // The current rows of these four settings are saved so they can be written back
            // afterwards.
            using (var cmd = new System.Data.SqlClient.SqlCommand("select settingname, settingvalue, settingbinvalue from svg_ta_globalsettings where settingname in ('" + string.Join("','", settings.Keys) + "')", conn))
            using (var reader = cmd.ExecuteReader())
                while (reader.Read()) saved.Add(new object[] { reader[0], reader[1], reader[2] });
            // A string value goes to settingvalue and a byte[] to settingbinvalue, and the other
            // column gets DBNull. For example, swyxpassword becomes (name, DBNull, bytes).
            write_settings(conn, settings.Select(s => new object[] { s.Key, s.Value as string ?? (object)DBNull.Value, s.Value as byte[] ?? (object)DBNull.Value }));
            // The saved settings are restored even if the action throws. A setting that did not
            // exist before stays deleted, because write_settings first deletes all four names.
            try { action(); }
            finally { write_settings(conn, saved); }
        }
    }

    static void write_settings(System.Data.SqlClient.SqlConnection conn, IEnumerable<object[]> rows)
    {
        // All four names are deleted first, so the inserts never create duplicates, and a setting
        // left out of rows ends up absent.
        using (var cmd = new System.Data.SqlClient.SqlCommand("delete from svg_ta_globalsettings where settingname in ('usewindowsuser', 'swyxuserid', 'swyxusername', 'swyxpassword')", conn))
            cmd.ExecuteNonQuery();
        // ToList reads the rows in full before any insert runs on the same connection.
        foreach (var row in rows.ToList())
            using (var cmd = new System.Data.SqlClient.SqlCommand("insert into svg_ta_globalsettings (settingname, settingvalue, settingbinvalue) values (@n, @v, @b)", conn))
            {
                cmd.Parameters.AddWithValue("@n", row[0]);
                cmd.Parameters.AddWithValue("@v", row[1]);
                // The parameter is typed explicitly as VarBinary(max). AddWithValue with DBNull
                // would infer a text type, which SQL Server does not convert implicitly to
                // varbinary.
                cmd.Parameters.Add("@b", System.Data.SqlDbType.VarBinary, -1).Value = row[2];
                cmd.ExecuteNonQuery();
            }
    }

    // The page as the runtime builds it (its control tree from the generated code), with the Enhanced-licence branch
    // of Page_Load taken: the login panel with fields; then the login button clicked with the given PBX login.
    static ASP.wallboardvg_aspx login_page(int authorisation, string user, string password)
    {
        // Event validation is off, as in the site's web.config, so raising the button's postback
        // event outside a request is accepted.
        var page = new ASP.wallboardvg_aspx { EnableEventValidation = false };   // as the site's web.config
        // FrameworkInitialize builds the control tree from the generated code. The controls must
        // exist before Init and FindControl.
        invoke(page, "FrameworkInitialize");
        // the Init phase that Page.ProcessRequest runs (ScriptManager1 registers, UpdatePanel1 builds its content template)
        typeof(Control).GetMethod("InitRecursive", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { null });
        // Page_Load's first lines, before its licence check
        var panel = (UpdatePanel)page.FindControl("UpdatePanel1");
        // These two settings repeat the first lines of Page_Load, which never run here.
        panel.UpdateMode = UpdatePanelUpdateMode.Conditional;
        panel.ChildrenAsTriggers = false;
        // The login panel is built with the given authorisation. The username and password text
        // boxes and but0 only exist after this call.
        invoke(page, "create_login_panel", 1, authorisation, 0, true, 0);
        ((TextBox)page.FindControl("username")).Text = user;
        ((TextBox)page.FindControl("password")).Text = password;
        ((IPostBackEventHandler)page.FindControl("but0")).RaisePostBackEvent("");
        // The page is returned after the click handler has run, so the callers inspect its panels,
        // its labels and its registered scripts.
        return page;
    }

    /// <summary>
    /// Public and non-public instance methods are found by name. A missing name makes GetMethod
    /// return null and Invoke throw, and overloads of the same name make GetMethod throw an
    /// AmbiguousMatchException.
    /// </summary>
    static object invoke(object target, string method, params object[] args) =>
        target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
}
