// The agent page uservg.aspx. It runs inside the SwyxIt! client, whose ActiveX control puts the
// user name, the server name and a checksum into the hidden fields HiddenField0A/0B/0C: the tests do that part.
// Over HTTP: what Page_Load does before its licence check and the page methods.
// In-process: the jobs behind the licence check (it stays in force and fails here), the page created as the
// ASP.NET host creates it (AgentPageHost below), the job's own method called where Page_Load would call it.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using Xunit;

// Runs in the web application's own AppDomain (made by ApplicationHost, as the ASP.NET host makes it). Opens
// uservg.aspx?query as the runtime does (ProcessRequest: the control tree by its generated code, Init, post data)
// and at PreLoad, where Page_Load with its licence check would follow, sets the hidden fields as the client posts
// them, calls the job's methods ("name arg ..."), optionally raises a click on a control the job built, and
// returns what it produced: the controls of UpdatePanel1 and the methods' return values, one per line.
public class AgentPageHost : MarshalByRefObject
{
    /// <summary>
    /// Thrown from the PreLoad handler so that page processing ends before Load, and with it before
    /// Page_Load's licence check. The catch around ProcessRequest swallows it, so all results reach
    /// the caller only through the StringBuilder.
    /// </summary>
    class stop_before_load : Exception { }

    /// <summary>
    /// Every call builds a new context, session and page, so nothing from one run carries over to
    /// the next except what is in the database. The host object lives in the web application's
    /// AppDomain, so the tests pass only strings and string arrays and get one string back.
    /// </summary>
    public string run(string query, string[] fields, string[] calls, string click)
    {
        // The response is written to a StringWriter that is never read, so the page's HTML is
        // thrown away. Only what the job writes into the StringBuilder is returned.
        var ctx = new HttpContext(new SimpleWorkerRequest("uservg.aspx", query, new StringWriter()));
        // Each run gets an in-process, writable session holding a new, empty item collection, so
        // no session values survive between runs.
        SessionStateUtility.AddHttpSessionStateToContext(ctx, new HttpSessionStateContainer("agentpagetest", new SessionStateItemCollection(),
            new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
        // Set before the page is constructed, so anything that reads HttpContext.Current during
        // construction or processing sees this request.
        HttpContext.Current = ctx;
        var page = new ASP.uservg_aspx();
        page.EnableEventValidation = false;   // web.config's <pages enableEventValidation="false">, which Mono applies only to pages it compiles
        var sb = new StringBuilder();
        // The handler writes an exception from the job as an "error|" line instead of letting it
        // escape. It then throws stop_before_load even when the job failed, so Load never runs.
        page.PreLoad += (s, e) =>
        {
            try { job(page, fields, calls, click, sb); } catch (Exception x) { sb.AppendFormat("error|{0}\n", x); }
            throw new stop_before_load();
        };
        // Every exception is swallowed here, the stop exception as well as any other, whatever
        // form it arrives in. A failure before PreLoad therefore shows up only as an empty or
        // short result.
        try { page.ProcessRequest(ctx); } catch (Exception) { }
        return sb.ToString();
    }

    /// <summary>
    /// The order of steps matters. The fields are set before the calls, so the job methods read the
    /// values the client would have posted. The click comes after the calls, because it targets a
    /// control that one of those calls built. The dump comes last, so it shows the panel after the
    /// click.
    /// </summary>
    static void job(ASP.uservg_aspx page, string[] fields, string[] calls, string click, StringBuilder sb)
    {
        // Pairs are read as name, value. A trailing name without a value is ignored because of the
        // i + 1 bound. A field that is missing or is not a TextBox throws, and the exception comes
        // back as an error line.
        for (int i = 0; i + 1 < fields.Length; i += 2) ((TextBox)page.FindControl(fields[i])).Text = fields[i + 1];
        foreach (string panel in new[] { "UpdatePanel1", "UpdatePanel2", "UpdatePanel3", "UpdatePanel4" })   // as Page_Load does first
            ((UpdatePanel)page.FindControl(panel)).UpdateMode = UpdatePanelUpdateMode.Conditional;
        foreach (string call in calls)
        {
            // Arguments are separated by single spaces, so no argument can contain a space. For
            // example, "update_css 0 uservg100Sw14.css" calls update_css with "0" and
            // "uservg100Sw14.css".
            string[] parts = call.Split(' ');
            // The lookup is on uservg with every visibility and both instance and static flags, so
            // private job methods are found too. A name that matches no method gives null, and the
            // Invoke below then fails with an error line.
            MethodInfo m = typeof(uservg).GetMethod(parts[0], BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            // Each string is converted to its parameter's type, so "1" becomes an int for
            // create_wachtenden. If fewer arguments are given than the method takes, the index
            // runs past the parts and the run reports an error.
            object[] args = m.GetParameters().Select((p, i) => Convert.ChangeType(parts[i + 1], p.ParameterType)).ToArray();
            // A static method is invoked without the page. A void method returns null, which
            // AppendFormat writes as an empty value, giving "return|name|".
            sb.AppendFormat("return|{0}|{1}\n", parts[0], m.Invoke(m.IsStatic ? null : page, args));
        }
        // Raising the event directly stands in for a browser postback of that control. The control
        // must exist in the tree, so it has to be one the earlier calls created.
        if (click != null) ((IPostBackEventHandler)page.FindControl(click)).RaisePostBackEvent("");
        // Only the direct children of UpdatePanel1's template container are listed. Each line is
        // type|ID|text|image URL|background. For example, an ImageButton prints no text but its
        // ImageUrl, because it derives from Image. A background of alpha ff, red d4, green 1d,
        // blue ff prints as "ffd41dff", which is the hex form of ToArgb.
        foreach (Control c in ((UpdatePanel)page.FindControl("UpdatePanel1")).ContentTemplateContainer.Controls)
            sb.AppendFormat("{0}|{1}|{2}|{3}|{4}\n", c.GetType().Name, c.ID, (c as Label)?.Text ?? (c as Button)?.Text ?? (c as TextBox)?.Text ?? (c as Literal)?.Text,
                (c as Image)?.ImageUrl, (c as WebControl)?.BackColor.IsEmpty == false ? ((WebControl)c).BackColor.ToArgb().ToString("x") : "");
        // Only these two keys are checked, and only as registered under typeof(string). A script
        // registered under another type or key does not appear.
        foreach (string key in new[] { "clientScript", "cancelScript" })
            if (page.ClientScript.IsStartupScriptRegistered(typeof(string), key)) sb.AppendFormat("startup|{0}\n", key);
    }
}

/// <summary>
/// All tests share one host and one database. Every user, queue, category and call id is made
/// unique per test, so tests can run in any order without seeing each other's rows.
/// </summary>
public class AgentPageTests
{
    /// <summary>
    /// The site is built once, on first use. ApplicationHost loads AgentPageHost in the new
    /// AppDomain from the site's bin directory, so every assembly next to the test assembly,
    /// including its own, is copied there along with the site's web.config.
    /// </summary>
    static readonly Lazy<AgentPageHost> host = new Lazy<AgentPageHost>(() =>
    {
        string site = Harness.TempDir();
        File.Copy(Path.Combine(Harness.Root, "site", "web.config"), Path.Combine(site, "web.config"));
        Directory.CreateDirectory(Path.Combine(site, "bin"));
        foreach (string f in Directory.GetFiles(Path.GetDirectoryName(typeof(AgentPageHost).Assembly.Location), "*.dll"))
            File.Copy(f, Path.Combine(site, "bin", Path.GetFileName(f)));
        // The value returned is a proxy into the web application's AppDomain. Each run call
        // crosses that boundary.
        return (AgentPageHost)ApplicationHost.CreateApplicationHost(typeof(AgentPageHost), "/", site);
    });

    /// <summary>
    /// The same value goes into HiddenField0B and into the checksum. Changing one without the other
    /// makes the post an invalid session.
    /// </summary>
    const string Server = "127.0.0.1";   // the registry's swyxserver

    /// <summary>
    /// The click is given before the calls in the parameter list, but job raises it after all the
    /// calls have run.
    /// </summary>
    static string run(string query, string[] fields, string click, params string[] calls) => host.Value.run(query, fields, calls, click);
    /// <summary>
    /// The user name and user id come first, and any further name/value pairs follow. A later pair
    /// with the same name overwrites an earlier one when the fields are set.
    /// </summary>
    static string[] agent(string name, int userid, params string[] more) => new[] { "HiddenField0A", name, "HiddenField0D", userid.ToString() }.Concat(more).ToArray();

    static object sql(string text) => Harness.Scalar(text);
    static int num(string text) => Convert.ToInt32(sql(text));
    static string uniq(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
    /// <summary>
    /// The seed comes from a new Guid each time, so two ids drawn in the same test do not share a
    /// seed. Ids lie between 100000000 and 1999999999.
    /// </summary>
    static int callid() => new Random(Guid.NewGuid().GetHashCode()).Next(100000000, 2000000000);

    /// <summary>
    /// The id is read back by name, so the name must be unique. The uniq helper provides that.
    /// </summary>
    static int new_user(string name, int swyxuserid = 0)
    {
        sql(string.Format("insert into svg_ta_users (name, swyxuserid) values ('{0}', {1})", name, swyxuserid));
        return num(string.Format("select userid from svg_ta_users where name = '{0}'", name));
    }

    // a queue (extra columns as "col = value, ...") with the given members
    static int new_queue(string name, string settings, params int[] members)
    {
        // As with new_user, the id is found by the queue name that was just inserted.
        sql(string.Format("insert into svg_ta_queuenames (queuename) values ('{0}')", name));
        int q = num(string.Format("select queuenameid from svg_ta_queuenames where queuename = '{0}'", name));
        // The settings text is pasted into the update as SQL, for example "callstrategy = 5". An
        // empty string skips the update, and the columns keep their defaults.
        if (settings.Length > 0) sql(string.Format("update svg_ta_queuenames set {0} where queuenameid = {1}", settings, q));
        // Only the queue and the user are given, so every member setting starts at its column
        // default until member_set changes it.
        foreach (int u in members) sql(string.Format("insert into svg_ta_queuemembers (queuenameid, userid) values ({0}, {1})", q, u));
        return q;
    }

    static void member_set(int q, int u, string settings) =>
        sql(string.Format("update svg_ta_queuemembers set {0} where queuenameid = {1} and userid = {2}", settings, q, u));

    // a call of the queue's history (svg_ta_queue), and while it waits also in svg_ta_queueactual
    static void queue_call(int q, int cid, int result, string calling, string callingname, bool waiting)
    {
        // The call starts 40 seconds before now, and the result code is stored as given.
        sql(string.Format("insert into svg_ta_queue (queuenameid, callid, result, calling, callingname, starttime) values ({0}, {1}, {2}, '{3}', '{4}', dateadd(second, -40, getdate()))",
            q, cid, result, calling, callingname));
        // A waiting call is copied row for row with select *, so svg_ta_queueactual must have the
        // same columns in the same order as svg_ta_queue.
        if (waiting) sql(string.Format("insert into svg_ta_queueactual select * from svg_ta_queue where callid = {0}", cid));
    }

    /// <summary>
    /// The row is inserted with the user id only, and the settings are then applied as an update.
    /// By default this is a fresh heartbeat. A caller that passes its own settings must include the
    /// heartbeat itself.
    /// </summary>
    static void logged_in(int u, string settings = "heartbeat = getdate()") =>
        sql(string.Format("insert into svg_ta_queuewaitingusers (userid) values ({0}); update svg_ta_queuewaitingusers set {1} where userid = {0}", u, settings));

    static int checksum(string user, string server) => (user + server).ToLowerInvariant().Sum(c => (int)c) % 100;

    // the page as the SwyxIt! client opens it and posts the hidden fields its control filled
    static string post_page(params string[] fields)
    {
        // Each call uses a new WebClient, which keeps no cookies, so every post is a separate
        // session.
        using (var wc = new WebClient { Encoding = Encoding.UTF8 })
        {
            string url = Harness.Web + "uservg.aspx";
            string html = wc.DownloadString(url);
            var form = new NameValueCollection();
            // Only hidden inputs written with the attributes in the order type, name, id, value
            // are picked up. Any other input is not sent.
            foreach (Match m in Regex.Matches(html, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]+\" value=\"([^\"]*)\""))
                form[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
            for (int i = 0; i + 1 < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
            // The post names HiddenField0C as the control that raised it.
            form["__EVENTTARGET"] = "HiddenField0C";
            return Encoding.UTF8.GetString(wc.UploadValues(url, form));
        }
    }

    static string pagemethod(string method, string json) => Harness.PageMethod("uservg.aspx", method, json);

    // ---------------------------------------------------------------- over HTTP, before the licence check

    [Fact]
    public void agent_opening_the_page_is_identified_and_registered()
    {
        string name = uniq("apu1");
        int u = new_user(name);
        new_queue(uniq("apq1"), "", u);
        string html = post_page("HiddenField0A", name, "HiddenField0B", Server, "HiddenField0C", checksum(name, Server).ToString());
        // The id may appear before or after the name attribute, so both orders are accepted.
        Assert.Matches("name=\"HiddenField0D\"[^>]*value=\"" + u + "\"|value=\"" + u + "\"[^>]*name=\"HiddenField0D\"", html);
        Assert.Equal(2, num("select count(*) from svg_ta_userslog where logout is null and userid = " + u));
    }

    [Fact]
    public void a_checksum_that_does_not_match_is_an_invalid_session()
    {
        string name = uniq("apu1c");
        int u = new_user(name);
        // Adding one and wrapping at 100 always gives a value that differs from the right
        // checksum. For example, 99 becomes 0.
        string html = post_page("HiddenField0A", name, "HiddenField0B", Server, "HiddenField0C", ((checksum(name, Server) + 1) % 100).ToString());
        Assert.Contains("Swyx server 127.0.0.1 not registered in visible queue environment or invalid session reason -2.", html);
        Assert.Equal(0, num("select count(*) from svg_ta_userslog where userid = " + u));
    }

    [Fact]
    public void a_user_unknown_to_visualgroups_is_no_agent()
    {
        string name = uniq("apu1n");
        // No user row is made for this name, so the page cannot find the user.
        Assert.Contains("<h4>No visible queue agent.</h4>", post_page("HiddenField0A", name, "HiddenField0B", Server, "HiddenField0C", checksum(name, Server).ToString()));
        // no login registered: the page's user id is svg_sp_getqueueuserid's -1
        Assert.Equal(0, num("select count(*) from svg_ta_queuewaitingusers where swyxusername = '" + name + "'"));
        Assert.Equal(0, num("select count(*) from svg_ta_userslog where userid = -1"));
    }

    [Fact]
    public void without_a_licence_the_agent_sees_the_licence_screen_and_is_not_waiting()
    {
        string name = uniq("apu2");
        int u = new_user(name);
        new_queue(uniq("apq2"), "", u);
        string html = post_page("HiddenField0A", name, "HiddenField0B", Server, "HiddenField0C", checksum(name, Server).ToString());
        // the text depends on the licence system the PBX answers with (89, 90 or 106): each says what licence is missing
        Assert.Matches("User license limit reached\\.|No license available for this user\\.|not sufficiently licensed to use the VisualGroups functionality", html);
        Assert.Contains("images\\VG1000.png", html);
        Assert.Equal(0, num("select count(*) from svg_ta_queuewaitingusers where userid = " + u));
    }

    [Fact]
    public void status_indicator_turns_orange_when_the_agent_is_inactive_in_a_queue()
    {
        string name = uniq("apu22");
        int u = new_user(name);
        int q = new_queue(uniq("apq22"), "", u);
        new_queue(uniq("apq22b"), "", u);
        // The same fields are posted twice. The only change between the two posts is the member
        // setting of one of the user's two queues.
        string[] fields = { "HiddenField0A", name, "HiddenField0B", Server, "HiddenField0C", checksum(name, Server).ToString(), "HiddenField0D", u.ToString() };
        Assert.Contains("id=\"pan0\" class=\"backcolorgreenfocus ,", post_page(fields));
        member_set(q, u, "priority = 0");
        Assert.Contains("id=\"pan0\" class=\"backcolorstatusorangewarningfocus ,", post_page(fields));
    }

    // ---------------------------------------------------------------- page methods over HTTP

    [Fact]
    public void wrap_up_time_extended_and_stopped()
    {
        int u = new_user(uniq("apu5"));
        logged_in(u);
        string answer = pagemethod("updateaftercalltime", "{\"incrementplus\":2,\"useridstring\":\"" + u + "\",\"categoryscreen\":true}");
        // The answer has the form "1:seconds". It is parsed with the invariant culture, so a
        // decimal point reads the same on any machine.
        double seconds = double.Parse(Regex.Match(answer, "\"1:([0-9.]+)\"").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
        Assert.InRange(seconds, 50, 61);
        // The stored suspend time must agree with the returned seconds, within the same 50 to 61
        // second window.
        Assert.InRange(num("select datediff(second, getdate(), suspendtime) from svg_ta_queuewaitingusers where userid = " + u), 50, 61);
        Assert.Contains("0:no categoryscreen", pagemethod("updateaftercalltime", "{\"incrementplus\":-1,\"useridstring\":\"" + u + "\",\"categoryscreen\":false}"));
        // Stopping moves the suspend time back to now, give or take a few seconds of run time.
        Assert.InRange(num("select datediff(second, getdate(), suspendtime) from svg_ta_queuewaitingusers where userid = " + u), -5, 0);
    }

    [Fact]
    public void answered_queue_call_is_categorised()
    {
        int u = new_user(uniq("apu18"));
        // uniq adds eight hex characters, so the name is always 13 characters long. The answer
        // must then contain "I<id> 13 <name>".
        string cat = uniq("apcat");
        sql(string.Format("insert into svg_ta_callcategories (name) values ('{0}')", cat));
        int c = num(string.Format("select callcategoryid from svg_ta_callcategories where name = '{0}'", cat));
        int q = new_queue(uniq("apq18"), "categorizemode = 1", u);
        sql(string.Format("insert into svg_ta_queuecallcategories (queuenameid, callcategoryid, sequence) values ({0}, {1}, 1)", q, c));
        int cid = callid();
        queue_call(q, cid, 20, "0301234", "Caller Eighteen", false);
        // A connected, incoming call of the user that was finished today.
        sql(string.Format("insert into svg_ta_usercalls (userid, callid, wasconnected, isoutgoingcall, starttime, finishedtime) values ({0}, {1}, 1, 0, getdate(), getdate())", u, cid));
        int usercall = num("select id from svg_ta_usercalls where userid = " + u);
        // The page itself has to deliver the popup script that uses checkcategory's answer.
        Assert.Contains("function createcatpopup(", Harness.Get("uservg.aspx"));
        string question = pagemethod("checkcategory", "{\"useridstring\":\"" + u + "\"}");
        Assert.Contains("\"H" + usercall + " ", question);
        Assert.Contains("I" + c + " " + cat.Length + " " + cat, question);
        // insertcategory names the user call by its id in svg_ta_usercalls, not by the call id.
        Assert.Contains("{\"d\":\"0 ", pagemethod("insertcategory", "{\"agrecid\":" + usercall + ",\"categoryid\":" + c + ",\"useridstring\":\"" + u + "\"}"));
        Assert.Equal(c, num("select category from svg_ta_usercalls where id = " + usercall));
    }

    [Fact]
    public void client_events_update_the_agents_state()
    {
        int u = new_user(uniq("apu19"));
        logged_in(u);
        string id = "\"useridstring\":\"" + u + "\"";
        // Each event string is a letter followed by bracketed values separated by "!-!". The
        // assertions check only what each event leaves in the user's row.
        pagemethod("updatebusystatus", "{\"ana\":\"A[1]!-![5]!-![2]!-![0]!-![\"," + id + "}");
        Assert.Equal(1, num("select busystatus from svg_ta_queuewaitingusers where userid = " + u));
        int cid = callid();
        pagemethod("insertcalldetails", "{\"ana\":\"B[" + cid + "]!-![0]!-![0]!-![1]!-![2026-01-02 10:00:00]!-![2026-01-02 10:05:00]!-![\"," + id + "}");
        Assert.Equal(1, num(string.Format("select count(*) from svg_ta_usercalls where userid = {0} and callid = {1} and wasconnected = 1", u, cid)));
        pagemethod("userdatachanged", "{\"ana\":\"H[1]!-![0]!-![1]!-![201]!-![]!-![1]!-![0]!-![\"," + id + "}");
        // Three columns are joined with concat so they can be compared in one string.
        Assert.Equal("4 1 201", (string)(sql("select concat(state, ' ', numlines, ' ', extension) from svg_ta_queuewaitingusers where userid = " + u)));
        pagemethod("environnotavail", "{" + id + "}");
        Assert.Equal(6, num("select state from svg_ta_queuewaitingusers where userid = " + u));
    }

    [Fact]
    public void closing_the_page_logs_the_agent_out()
    {
        int u = new_user(uniq("apu20"));
        int q = new_queue(uniq("apq20"), "", u);
        // The login is registered through the database function directly, not through the page, so
        // the logout starts from a known open entry.
        sql(string.Format("select svg_sp_registerlogin({0}, 'x', '127.0.0.1', 1)", u));
        pagemethod("logout", "{\"useridstring\":\"" + u + "\"}");
        Assert.Equal(0, num("select count(*) from svg_ta_userslog where logout is null and userid = " + u));
        // After logout, one row of the user is left with queue id -1.
        Assert.Equal(1, num("select count(*) from svg_ta_userslog where queuenameid = -1 and userid = " + u));
        // The heartbeat is pushed at least 110 seconds into the past.
        Assert.True(num("select datediff(second, heartbeat, getdate()) from svg_ta_queuewaitingusers where userid = " + u) >= 110);
    }

    // ---------------------------------------------------------------- in-process, behind the licence check

    [Fact]
    public void visible_queue_shows_the_waiting_calls()
    {
        string name = uniq("apu3");
        int u = new_user(name);
        string qn = uniq("apq3");
        int q = new_queue(qn, "", u);
        logged_in(u);
        int cid = callid();
        queue_call(q, cid, 0, "0301234", "Caller Three", true);
        // The query is empty and no click is made. Only get_visible_queue runs, and its buttons
        // are listed.
        string shown = run("", agent(name, u), null, "get_visible_queue");
        Assert.Contains("Button|trij" + cid + "|" + qn + "|", shown);
        Assert.Contains("Button|cont" + cid + "|Caller Three - 0301234|", shown);
    }

    [Fact]
    public void agent_takes_a_waiting_call()
    {
        string name = uniq("apu4");
        int u = new_user(name);
        int q = new_queue(uniq("apq4"), "", u);
        logged_in(u);
        int cid = callid();
        queue_call(q, cid, 0, "0301234", "Caller Four", true);
        // get_visible_queue builds the trij button, and the click on it then stands for the agent
        // taking the call.
        run("", agent(name, u), "trij" + cid, "get_visible_queue");
        Assert.Equal(u, num("select userid from svg_ta_queueactual where userrequesttime is not null and callid = " + cid));
    }

    [Fact]
    public void agent_hides_a_queue_from_the_visible_queue()
    {
        string name = uniq("apu6");
        int u = new_user(name);
        string qn = uniq("apq6");
        int q = new_queue(qn, "", u);
        // The click on the totqueue_ image is raised after get_queue_details built it. That turns
        // the queue into a potqueue_ button with the tick image.
        string shown = run("", agent(name, u, "HiddenFieldfunction", "5"), "totqueue_" + q, "get_queue_details");
        Assert.Contains("Button|potqueue_" + q + "|" + qn + "|", shown);
        Assert.Contains("ImageButton|totqueue_" + q + "||images\\Vink_AAN_500.png|", shown);
        Assert.Equal(101, num(string.Format("select mode from svg_ta_queuemembers where queuenameid = {0} and userid = {1}", q, u)));
    }

    [Fact]
    public void queue_preferences_list_and_one_queues_settings()
    {
        string name = uniq("apu7");
        int u = new_user(name);
        string qn = uniq("apq7");
        int q = new_queue(qn, "", u);
        member_set(q, u, "mode = 306, notifytimecrit = 45");
        Assert.Contains("Button|ppuqueue_1|" + qn + "|", run("", agent(name, u, "HiddenFieldfunction", "3"), null, "get_voorkeur_details"));
        // The same user's view is built again, this time with one queue chosen, to read that
        // queue's own settings.
        string settings = run("", agent(name, u, "HiddenFieldfunction", "3", "Voorkeurchoice", "1", "wheelsum", "1"), null, "create_coupled_campaigns");
        Assert.Contains("|" + qn + "|", settings);
        Assert.Contains("Button|gewachtpre|At least 3 waiting|", settings);
        // The notifytimecrit value set above shows up in the queue's text box.
        Assert.Contains("TextBox|icont" + q + "|45|", settings);
    }

    [Fact]
    public void agent_sets_the_quantity_criterion()
    {
        string name = uniq("apu8");
        int u = new_user(name);
        int q = new_queue(uniq("apq8"), "", u);
        // HiddenFieldfunction and subfuncinfo tell the job which queue is being edited. gedr_4 is
        // the choice clicked.
        run("", agent(name, u, "HiddenFieldfunction", "1003", "subfuncinfo", q.ToString()), "gedr_4", "create_wachtenden 1");
        Assert.Equal(108, num(string.Format("select mode from svg_ta_queuemembers where queuenameid = {0} and userid = {1}", q, u)));
    }

    [Fact]
    public void at_least_2_waiting_shows_and_delivers_the_call_from_2_callers()
    {
        string name = uniq("apu8w");
        int u = new_user(name);
        string qn = uniq("apq8w");
        int q = new_queue(qn, "", u);
        member_set(q, u, "mode = 4");   // the page's "At least 2 waiting", no time criterion
        logged_in(u);
        int cid = callid();
        queue_call(q, cid, 0, "0301234", "Caller One", true);
        queue_call(q, callid(), 0, "0305678", "Caller Two", true);
        // With both callers waiting, the call is shown to the agent.
        Assert.Contains("Button|trij" + cid + "|" + qn + "|", run("", agent(name, u), null, "get_visible_queue"));
        // The database function has to hand the first call to this agent as well.
        Assert.Equal(name, sql("select extension from svg_sp_waitforuser(" + cid + ", 0)"));
    }

    [Fact]
    public void agent_sets_the_time_criterion()
    {
        string name = uniq("apu9");
        int u = new_user(name);
        int q = new_queue(uniq("apq9"), "", u);
        run("", agent(name, u, "HiddenFieldfunction", "2003", "subfuncinfo", q.ToString()), "tijd_4", "create_tijd");
        Assert.Equal(400, num(string.Format("select mode from svg_ta_queuemembers where queuenameid = {0} and userid = {1}", q, u)));
    }

    [Fact]
    public void agent_sets_the_notification_criterion()
    {
        string name = uniq("apu10");
        int u = new_user(name);
        int q = new_queue(uniq("apq10"), "", u);
        run("", agent(name, u, "HiddenFieldfunction", "3003", "subfuncinfo", q.ToString()), "icod_3", "create_wachtenden 3");
        Assert.Equal(3, num(string.Format("select notifynrcrit from svg_ta_queuemembers where queuenameid = {0} and userid = {1}", q, u)));
    }

    [Fact]
    public void dispatch_priority_and_the_parallel_group_of_a_strategy_5_queue()
    {
        string name = uniq("apu11");
        int u = new_user(name, 103);   // agent2 of the PBX seed
        int q = new_queue(uniq("apq11"), "callstrategy = 5", u);
        // The token has to be in the database before the run, because the page code runs in
        // another AppDomain and shares only the database with this process.
        save_pbx_access_token();
        using (var pbx = new SWConfigDataClientLib.LibManager { Username = "vgadmin", Password = "vgadmin" })
        {
            var groups = pbx.GetGroupEnum();   // the queue's parallel group, as the admin portal makes it for strategy 5
            groups.ExecuteNameFilter("VisualGroups parallel " + q);
            // The group is created only when the name filter finds none, so the lookup in
            // parallel_group_has finds exactly one.
            if (groups.PrimaryCollection.Count == 0)
            {
                var g = new SWConfigDataClientLib.Proxies.Groups.GroupEntry();
                g.SetDefaultValues();
                g.Name = "VisualGroups parallel " + q;
                groups.PrimaryCollection.Add(g);
                groups.Update();
            }
        }
        // prio_1 adds the agent to the parallel group and prio_3 takes the agent out. Both runs
        // edit the same queue through subfuncinfo.
        run("", agent(name, u, "HiddenFieldfunction", "4003", "subfuncinfo", q.ToString()), "prio_1", "create_priority");
        Assert.Equal(3, num(string.Format("select priority from svg_ta_queuemembers where queuenameid = {0} and userid = {1}", q, u)));
        Assert.True(parallel_group_has(q, 103));
        run("", agent(name, u, "HiddenFieldfunction", "4003", "subfuncinfo", q.ToString()), "prio_3", "create_priority");
        Assert.Equal(0, num(string.Format("select priority from svg_ta_queuemembers where queuenameid = {0} and userid = {1}", q, u)));
        Assert.False(parallel_group_has(q, 103));
    }

    /// <summary>
    /// Single throws if the filter finds no group or more than one. Membership is checked by the
    /// pair of the user's PBX id and the group's id.
    /// </summary>
    static bool parallel_group_has(int q, int swyxuserid)
    {
        var groups = new SWConfigDataClientLib.LibManager { Username = "vgadmin", Password = "vgadmin" }.GetGroupEnum();
        groups.ExecuteNameFilter("VisualGroups parallel " + q);
        return groups.PrimaryCollection.Single().MembershipEntryCollection.ContainsObjectByPrimaryKey(swyxuserid, groups.PrimaryCollection.Single().GroupID);
    }

    // the PBX access token VisualGroups keeps (svg_ta_globalsettings swyxaccess, as the admin portal saves it after its login)
    static void save_pbx_access_token()
    {
        string answer;
        using (var wc = new WebClient { Encoding = Encoding.UTF8 })
        {
            wc.Headers[HttpRequestHeader.ContentType] = "application/json";
            // The REST port comes from VG_REST_PORT, or 19201 when the variable is not set.
            answer = wc.UploadString("http://127.0.0.1:" + (Environment.GetEnvironmentVariable("VG_REST_PORT") ?? "19201") + "/ippbx/api/v1.0/login",
                "{\"UserName\":\"vgadmin\",\"Password\":\"vgadmin\"}");
        }
        // If the answer carries no AccessToken, the group value is an empty string and that is
        // what gets encrypted.
        string token = Regex.Match(answer, "\"AccessToken\"\\s*:\\s*\"([^\"]+)\"", RegexOptions.IgnoreCase).Groups[1].Value;
        using (var con = new System.Data.SqlClient.SqlConnection(Harness.ConnectionString))
        {
            con.Open();
            byte[] secret = VGglobal.encrypt_password("user", con, token, 3, 3);
            // The old row is deleted before the insert, so exactly one swyxaccess row remains. The
            // encrypted bytes are passed as a parameter, not pasted into the SQL.
            using (var cmd = new System.Data.SqlClient.SqlCommand("delete from svg_ta_globalsettings where settingname = 'swyxaccess'", con)) cmd.ExecuteNonQuery();
            using (var cmd = new System.Data.SqlClient.SqlCommand("insert into svg_ta_globalsettings (settingname, settingbigbinvalue) values ('swyxaccess', @v)", con))
            {
                cmd.Parameters.AddWithValue("@v", secret);
                cmd.ExecuteNonQuery();
            }
        }
    }

    [Fact]
    public void agent_sets_the_visual_priority()
    {
        string name = uniq("apu12");
        int u = new_user(name);
        int q = new_queue(uniq("apq12"), "", u);
        run("", agent(name, u, "HiddenFieldfunction", "5003", "subfuncinfo", q.ToString()), "vpri_2", "create_visualpriority");
        Assert.Equal(2, num(string.Format("select visualpriority from svg_ta_queuemembers where queuenameid = {0} and userid = {1}", q, u)));
    }

    [Fact]
    public void colleagues_in_my_queues()
    {
        string name = uniq("apu13");
        int u = new_user(name);
        string colleague = uniq("apu13c");
        int c = new_user(colleague);
        new_queue(uniq("apq13"), "", u, c);
        // The colleague is logged in with state 4. The user who opens the page has no waiting-user
        // row.
        logged_in(c, "heartbeat = getdate(), state = 4");
        string shown = run("", agent(name, u, "HiddenFieldfunction", "4"), null, "show_agents_in_queue");
        // The name label must be followed directly by the state label, and it must carry no
        // background colour, because the line ends right after the empty image field.
        Assert.Matches("Label\\|\\|" + colleague + "\\|\\|\\|?\nLabel\\|\\|Away\\|", shown);
        Assert.Matches("Label\\|\\|" + name + "\\|\\|\\|?\nLabel\\|\\|Logged out\\|", shown);
    }

    [Fact]
    public void missed_calls_and_their_filter()
    {
        string name = uniq("apu14");
        int u = new_user(name);
        int q = new_queue(uniq("apq14"), "", u);
        int cid = callid();
        queue_call(q, cid, 11, "0301414", "Caller Fourteen", false);
        // The missed call is named by its row id in svg_ta_queue, which the misc button uses.
        int queueid = num("select queueid from svg_ta_queue where callid = " + cid);
        Assert.Contains("Button|misc" + queueid + "|Caller Fourteen - 0301414|", run("", agent(name, u, "HiddenFieldfunction", "11"), null, "get_gemist"));
        // Clicking totstati_ on the filter page turns the queue's missed calls off, so the next
        // listing no longer has the call.
        run("", agent(name, u, "HiddenFieldfunction", "10"), "totstati_" + q, "get_gemist_details");
        Assert.Equal(0, num(string.Format("select missedcalls from svg_ta_queuemembers where queuenameid = {0} and userid = {1}", q, u)));
        Assert.DoesNotContain("misc" + queueid, run("", agent(name, u, "HiddenFieldfunction", "11"), null, "get_gemist"));
    }

    [Fact]
    public void dashboard_shows_the_queue_statistics()
    {
        string name = uniq("apu15");
        int u = new_user(name);
        string qn = uniq("apq15");
        int q = new_queue(qn, "", u);
        queue_call(q, callid(), 20, "0301515", "", false);
        queue_call(q, callid(), 11, "0301516", "", false);
        queue_call(q, callid(), 0, "0301517", "", true);
        string shown = run("dashboard=1", agent(name, u, "HiddenFieldfunction", "9"), null, "get_statistics");
        // The text of every Label with an empty ID is taken in order and joined by spaces, so the
        // queue name and its numbers follow each other.
        string labels = string.Join(" ", shown.Split('\n').Where(l => l.StartsWith("Label||")).Select(l => l.Split('|')[2]));
        Assert.Matches(qn + " 1 1 [0-9]+:[0-9]+ 1 ", labels);   // the queue: answered, missed, talk time, waiting
    }

    [Fact]
    public void dashboard_queue_choice()
    {
        string name = uniq("apu16");
        int u = new_user(name);
        int q = new_queue(uniq("apq16"), "", u);
        // dashboard=1 is passed as the query string, as the dashboard page is opened.
        run("dashboard=1", agent(name, u, "HiddenFieldfunction", "8"), "totstati_" + q, "get_statistics_details");
        Assert.Equal(0, num(string.Format("select dashboard from svg_ta_queuemembers where queuenameid = {0} and userid = {1}", q, u)));
    }

    [Fact]
    public void cancelled_calls_reach_the_client()
    {
        string name = uniq("apu17");
        int u = new_user(name);
        new_queue(uniq("apq17"), "", u);
        logged_in(u, "heartbeat = getdate(), cancelcallids = '4711'");
        string shown = run("", agent(name, u), null, "get_notifications");
        Assert.Contains("startup|cancelScript", shown);
        // Once the notifications have been read, the pending cancelled call ids are cleared.
        Assert.Equal("", (string)sql("select cancelcallids from svg_ta_queuewaitingusers where userid = " + u));
    }

    [Fact]
    public void the_swyxit_skin_chosen_by_the_script_changes_the_queue_colours()
    {
        string name = uniq("apu21");
        int u = new_user(name);
        int q = new_queue(uniq("apq21"), "queuecolorbg = 212029255", u);
        string[] fields = agent(name, u, "HiddenFieldfunction", "5");
        // Only the queue's background colour is checked, as the last field of its line.
        Assert.Contains("|ffd41dff\n", run("", fields, null, "get_queue_details"));
        // Both calls run in one page, in order, so the stylesheet chosen by update_css is in force
        // when the queue details are built.
        Assert.Contains("|ffd7abff\n", run("", fields, null, "update_css 0 uservg100Sw14.css", "get_queue_details"));
        pagemethod("log_to_file", "{\"message\":\"" + name + " zoom\",\"loglevel\":0}");
        // log_to_file writes into one of the run's user-*.log files, so any of them may hold the
        // message.
        Assert.Contains(Directory.GetFiles(Path.Combine(Harness.Run, "logs"), "user-*.log"), f => File.ReadAllText(f).Contains(name + " zoom"));
    }
}
