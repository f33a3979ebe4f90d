// The admin portal adminvg.aspx over HTTP against the running site: log in with PBX credentials, enter (PBX sync,
// technical users), log off, language, home page, configuration wizard. A browser is played: GET the page, post the
// form back with its __VIEWSTATE / __EVENTVALIDATION and hidden fields, the clicked button or the value the page's
// script sets (HiddenFieldfunction, hiddendelete ...), and the Timer1 postback the page asks for after a state change.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using Xunit;

public class AdminPortalTests
{
    // one browser session on the portal
    class browser
    {
        /// <summary>
        /// The cookies carry the ASP.NET session, so one browser object is one logged-in user and a
        /// new object starts a new session.
        /// </summary>
        readonly CookieContainer cookies = new CookieContainer();
        /// <summary>
        /// Rebuilt from every response, so it always holds the form of the last page fetched.
        /// </summary>
        Dictionary<string, string> fields = new Dictionary<string, string>();
        public string html = string.Empty;

        public string get() => send(null);

        // posts the form as shown, with the values the user or the page's script changed; target = __EVENTTARGET
        public string post(IDictionary<string, string> values, string target = "")
        {
            // A copy, so the values of one post never carry into the next. An empty __EVENTTARGET
            // leaves the button named in values to fire its handler.
            var form = new Dictionary<string, string>(fields) { ["__EVENTTARGET"] = target, ["__EVENTARGUMENT"] = "" };
            if (values != null) foreach (var kv in values) form[kv.Key] = kv.Value;
            return send(string.Join("&", form.Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value))));
        }

        // the page's Timer1 postback (the handlers start it after a state change)
        public string tick() => post(null, "Timer1");

        /// <summary>
        /// Fetches a fresh page first so the post carries a current __VIEWSTATE. The tick lets the
        /// page finish what the login started.
        /// </summary>
        public string login(string user, string password)
        {
            get();
            var values = new Dictionary<string, string> { ["username"] = user, ["password"] = password, ["but0"] = "Login" };
            if (html.Contains("name=\"servername\"")) values["servername"] = "127.0.0.1";   // asked while no PBX server is known
            post(values);
            return tick();
        }

        string send(string body)
        {
            var req = (HttpWebRequest)WebRequest.Create(Harness.Web + "adminvg.aspx");
            req.CookieContainer = cookies;
            // Mono 6.8 leaves a timer behind for every read of a response with a read timeout and for every idle connection;
            // thousands of them (the page is 400 KB) keep its timer thread sorting while the runner unloads the tests' AppDomain,
            // which hangs the run: reads without timeout, idle connections closed after a second
            req.Timeout = 120000;
            req.ReadWriteTimeout = System.Threading.Timeout.Infinite;
            req.ServicePoint.MaxIdleTime = 1000;
            if (body != null)
            {
                req.Method = "POST";
                req.ContentType = "application/x-www-form-urlencoded";
                byte[] data = Encoding.UTF8.GetBytes(body);
                using (Stream s = req.GetRequestStream()) s.Write(data, 0, data.Length);
            }
            using (var resp = (HttpWebResponse)req.GetResponse())
            using (var reader = new StreamReader(resp.GetResponseStream(), Encoding.UTF8)) html = reader.ReadToEnd();
            // the form's fields as a browser would post them (the page's script follows the form)
            string form = html.Substring(0, Math.Max(0, html.IndexOf("id=\"vgscript\"")));
            fields = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(form, "<input ([^>]*)>"))
            {
                string name = attr(m.Groups[1].Value, "name"), type = attr(m.Groups[1].Value, "type") ?? "text";
                // Buttons are left out: a browser sends only the one clicked, and the callers add
                // that one to values.
                if (name == null || type == "submit" || type == "image" || type == "button") continue;
                if ((type == "checkbox" || type == "radio") && !m.Groups[1].Value.Contains("checked")) continue;
                // A checked box without a value attribute posts "on", the browser default.
                fields[name] = attr(m.Groups[1].Value, "value") ?? (type == "checkbox" ? "on" : "");
            }
            foreach (Match m in Regex.Matches(form, "<select name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
            {
                var options = Regex.Matches(m.Groups[2].Value, "<option ([^>]*)>").Cast<Match>().Select(o => o.Groups[1].Value).ToList();
                // With no option marked selected, the first one is sent, as in a browser. A select
                // without options sends nothing.
                string chosen = options.FirstOrDefault(o => o.Contains("selected")) ?? options.FirstOrDefault();
                if (chosen != null) fields[m.Groups[1].Value] = attr(chosen, "value") ?? "";
            }
            return html;
        }

        static string attr(string tag, string name)
        {
            // Matching only at the start or after whitespace keeps "name" from matching the tail
            // of another attribute such as data-name.
            Match m = Regex.Match(tag, "(?:^|\\s)" + name + "=\"([^\"]*)\"");
            // Attribute values come HTML-encoded, and posting them back needs the decoded text:
            // "&lt; Back" becomes "< Back".
            return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
        }

        // the visible text of the page's content
        public string text
        {
            get
            {
                // Only the content from UpdatePanel1 up to the validation field. Substring throws
                // when either marker is missing.
                int start = html.IndexOf("id=\"UpdatePanel1\""), end = html.IndexOf("__EVENTVALIDATION");
                // Scripts are removed first so their code is not read as text. Tags become spaces
                // so neighbouring words stay apart.
                string s = Regex.Replace(html.Substring(start, end - start), "<script.*?</script>|<[^>]+>", " ", RegexOptions.Singleline);
                return Regex.Replace(WebUtility.HtmlDecode(s), "\\s+", " ");
            }
        }

        /// <summary>
        /// The whole tag, or an empty string when no input has that id.
        /// </summary>
        public string input(string id) => Regex.Match(html, "<input [^>]*id=\"" + id + "\"[^>]*>").Value;
        /// <summary>
        /// Only the text before the span's first child tag. Empty when the span is missing.
        /// </summary>
        public string span(string id) => WebUtility.HtmlDecode(Regex.Match(html, "<span id=\"" + id + "\"[^>]*>([^<]*)<").Groups[1].Value);
    }

    static void exec(string sql) => Harness.Scalar(sql);
    static int count(string sql) => Convert.ToInt32(Harness.Scalar(sql));
    static string setting(string name) => Convert.ToString(Harness.Scalar("select settingvalue from svg_ta_globalsettings where settingname = '" + name + "'"));
    /// <summary>
    /// Eight hex digits of a fresh GUID keep names apart between tests and between runs, e.g.
    /// "Dup3f9a0c1b".
    /// </summary>
    static string unique(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 8);

    // the portal opens the configuration wizard only while no queue is active: the other queues rest meanwhile
    static void with_no_active_queue(Action body)
    {
        var ids = new List<int>();
        using (var con = new SqlConnection(Harness.ConnectionString))
        {
            con.Open();
            using (var cmd = new SqlCommand("select queuenameid from svg_ta_queuenames where active = 1", con))
            using (var reader = cmd.ExecuteReader()) while (reader.Read()) ids.Add(reader.GetInt32(0));
        }
        if (ids.Count > 0) exec("update svg_ta_queuenames set active = 0 where queuenameid in (" + string.Join(",", ids) + ")");
        try { body(); }
        finally
        {
            // This also deactivates the queues the body made active, then reactivates just the
            // saved ones. In the other order the saved ones would be switched off again.
            exec("update svg_ta_queuenames set active = 0 where active = 1");
            if (ids.Count > 0) exec("update svg_ta_queuenames set active = 1 where queuenameid in (" + string.Join(",", ids) + ")");
        }
    }

    // the PBX stand-in's state (users, files, global config) as the portal left it
    static XElement pbx()
    {
        string folder = Environment.GetEnvironmentVariable("VG_PBX_STATE") ?? Path.Combine(Harness.Run, "pbx");
        // The JSON reader turns objects into elements by key and array entries into item elements.
        // Keys that are not valid XML names, such as those under globalconfig Items, keep their
        // text in an item attribute.
        using (var reader = JsonReaderWriterFactory.CreateJsonReader(File.ReadAllBytes(Path.Combine(folder, "pbx.json")), XmlDictionaryReaderQuotas.Max))
            return XElement.Load(reader);
    }

    /// <summary>
    /// Gives -1 when the PBX has no such user. Names compare case-insensitively.
    /// </summary>
    static int pbx_userid(string name) =>
        pbx().Element("users").Elements().Where(u => string.Equals((string)u.Element("Name"), name, StringComparison.OrdinalIgnoreCase))
            .Select(u => (int)u.Element("UserID")).DefaultIfEmpty(-1).First();

    [Fact]
    public void login_with_pbx_credentials_wrong_password_is_denied_with_the_way_back()
    {
        var b = new browser();
        b.get();
        Assert.Contains("name=\"username\"", b.html);
        Assert.Contains("name=\"password\"", b.html);

        b.login("vgadmin", "not the password");
        Assert.Contains("Login failed", b.text);
        Assert.StartsWith("The credentials provided are invalid", b.span("lab001"));
        // The value attribute holds the encoded form of "< Back".
        Assert.Contains("value=\"&lt; Back\"", b.input("backto"));
        // Posting the back button with its decoded value returns to the login panel once the tick
        // has run.
        b.post(new Dictionary<string, string> { ["backto"] = "< Back" });
        b.tick();
        Assert.Contains("id=\"but0\"", b.html);

        b.login("vgadmin", "vgadmin");
        Assert.DoesNotContain("id=\"but0\"", b.html);
        Assert.DoesNotContain("id=\"denied\"", b.html);
        Assert.Contains("visibility:visible", b.input("logoff"));
    }

    [Fact]
    public void entering_syncs_the_pbx_creates_the_technical_users_and_opens_the_wizard()
    {
        string nonswyxit = setting("nonswyxitsupport");
        string gone = unique("gone"), stale = unique("stale");
        // A random id between 800000 and 899999, so leftovers of earlier runs seldom clash.
        int goneid = 800000 + new Random().Next(100000);
        // A user known from an earlier sync but absent from the PBX: the sync must drop it and
        // deactivate its VisualGroups row.
        exec($"insert into svg_ta_swyxusers (swyxuserid, swyxusername) values ({goneid}, '{gone}')");
        exec($"insert into svg_ta_users (swyxuserid, name, active) values ({goneid}, '{gone}', 1)");
        // A row for PBX user 104 with a stale name: the sync must rename it and fill in the
        // comment, keeping its userid.
        exec($"insert into svg_ta_users (swyxuserid, name, comment, active) values (104, '{stale}', '', 1)");
        // count reads a single value, here the new row's userid.
        int staleid = count($"select userid from svg_ta_users where name = '{stale}'");
        // no technical users known yet; the status user is wanted (clients other than SwyxIt!)
        exec("delete from svg_ta_globalsettings where settingname in ('swyxuserid', 'swyxusername', 'swyxpassword', 'vgstatusswyxuserid', 'vgstatusswyxusername', 'vgstatusswyxpassword')");
        exec("update svg_ta_globalsettings set settingvalue = '1' where settingname = 'nonswyxitsupport'");
        try
        {
            with_no_active_queue(() =>
            {
                var b = new browser();
                b.login("vgadmin", "vgadmin");
                Assert.Contains("Configuration Wizard", b.text);
                Assert.Contains("id=\"but01_1\"", b.html);
            });

            Assert.Equal(1, count("select count(*) from svg_ta_swyxusers where swyxuserid = 102 and swyxusername = 'agent1'"));
            Assert.Equal(0, count($"select count(*) from svg_ta_swyxusers where swyxuserid = {goneid}"));
            Assert.Equal(1, count("select count(*) from svg_ta_swyxgroups where swyxgroupid = 300 and swyxgroupname = 'Sales'"));
            Assert.Equal(1, count("select count(*) from svg_ta_swyxgroupmembers where swyxgroupid = 300 and swyxuserid = 103"));
            Assert.Equal(1, count($"select count(*) from svg_ta_users where name = '{gone}' and active = 0 and deactivationdate is not null"));
            Assert.Equal(1, count($"select count(*) from svg_ta_users where userid = {staleid} and name = 'agent3' and comment = 'Agent' and active = 1"));

            // Because the settings were deleted above, the login had to create both technical
            // users in the PBX, and their ids there must match what was stored.
            Assert.Equal("VG_License_user", setting("swyxusername"));
            Assert.Equal(pbx_userid("VG_License_user").ToString(), setting("swyxuserid"));
            Assert.Equal("VG_Status_user", setting("vgstatusswyxusername"));
            Assert.Equal(pbx_userid("VG_Status_user").ToString(), setting("vgstatusswyxuserid"));
        }
        finally
        {
            exec($"update svg_ta_globalsettings set settingvalue = '{nonswyxit}' where settingname = 'nonswyxitsupport'");
            exec($"delete from svg_ta_users where swyxuserid = {goneid} or userid = {staleid}");
        }
    }

    [Fact]
    public void log_off_button_ends_the_login()
    {
        var b = new browser();
        b.login("vgadmin", "vgadmin");
        Assert.DoesNotContain("id=\"but0\"", b.html);

        // logoff is an image button, so a click posts its x and y coordinates instead of a value.
        b.post(new Dictionary<string, string> { ["logoff.x"] = "9", ["logoff.y"] = "9" });
        b.tick();
        Assert.Contains("id=\"but0\"", b.html);
        // the session is no longer logged in: the portal's own values lead to the login panel
        b.post(new Dictionary<string, string> { ["HiddenFieldfunction"] = "7+" });
        Assert.Contains("id=\"but0\"", b.html);
        Assert.DoesNotContain("The Web Portal is used to configure", b.text);
    }

    [Fact]
    public void language_flags_switch_the_texts_and_the_choice_is_stored()
    {
        string stored = setting("adminlanguage");
        try
        {
            with_no_active_queue(() =>
            {
                var b = new browser();
                b.login("vgadmin", "vgadmin");
                b.post(new Dictionary<string, string> { ["germanflag.x"] = "9", ["germanflag.y"] = "9" });
                b.tick();
                Assert.Contains("Konfigurationsassistent", b.text);
                Assert.Contains("german_selected.png", b.input("germanflag"));
                // The stored code is 0 for German and 1 for English.
                Assert.Equal("0", setting("adminlanguage"));
                // a new session starts in the stored language
                var other = new browser();
                other.get();
                Assert.Contains("Willkommen bei VisualGroups", other.text);

                b.post(new Dictionary<string, string> { ["englishflag.x"] = "9", ["englishflag.y"] = "9" });
                b.tick();
                Assert.Contains("Configuration Wizard", b.text);
                Assert.Contains("english_selected.png", b.input("englishflag"));
                Assert.Equal("1", setting("adminlanguage"));
            });
        }
        finally
        {
            exec($"update svg_ta_globalsettings set settingvalue = '{stored}' where settingname = 'adminlanguage'");
        }
    }

    [Fact]
    public void home_page_shows_version_server_type_and_licence_status_of_the_pbx()
    {
        string queue = unique("Home");
        exec($"insert into svg_ta_queuenames (queuename, active) values ('{queue}', 1)");
        try
        {
            var b = new browser();
            b.login("vgadmin", "vgadmin");
            // an active queue: the portal lands on its home page
            Assert.Contains("The Web Portal is used to configure your VisualGroups environment.", b.text);
            // The version shown must be that of the deployed VisualGroups assembly.
            Assert.Equal(AssemblyName.GetAssemblyName(Path.Combine(Harness.Root, "site/bin/VisualGroups.dll")).Version.ToString(), b.span("versionhome"));
            // the PBX reports no VisualGroups licence: a licence system without licences (SDC), nothing licensed
            Assert.Equal("SDC", b.span("servertype"));
            Assert.Equal("0", b.span("featurepackhome"));
            Assert.Equal("0", b.span("amounthome"));
            Assert.Equal("0", b.span("superlic"));
            Assert.Contains("Please verify your license information", b.text);
            // the warning sign only shows for a CPE licence short of queues or a Standard/Enhanced mix
            Assert.Contains("visibility:hidden", b.input("warningsign"));
            Assert.Contains("Please upgrade your VisualGroups Standard user licenses", b.input("warningsign"));
        }
        finally
        {
            exec($"delete from svg_ta_queuenames where queuename = '{queue}'");
        }
    }

    [Fact]
    public void wizard_creates_queues_with_their_pbx_users_and_puts_users_into_the_first_queue()
    {
        string first = unique("Sup"), second = unique("Bil");
        with_no_active_queue(() =>
        {
            var b = new browser();
            b.login("vgadmin", "vgadmin");
            // HiddenFieldfunction is what the page's script sets before the button's postback, so
            // both go in one post.
            b.post(new Dictionary<string, string> { ["HiddenFieldfunction"] = "1+", ["but01_1"] = "Next >" });
            Assert.Contains("Servertype", b.text);                       // step 2: the licence information
            b.post(new Dictionary<string, string> { ["HiddenFieldfunction"] = "2+", ["but01_2"] = "Next >" });
            Assert.Contains("Please enter names for your queues.", b.text);
            // Two names make two queues, each with a PBX user of the same name, as checked below.
            b.post(new Dictionary<string, string> { ["textqueue1"] = first, ["textqueue2"] = second, ["but01_3"] = "Next >" });
            b.tick();

            // step 4: the users of the PBX into the first queue (the double panel as the page's script reports it)
            int q1 = count($"select queuenameid from svg_ta_queuenames where queuename = '{first}' and active = 1");
            int q2 = count($"select queuenameid from svg_ta_queuenames where queuename = '{second}' and active = 1");
            Func<string> shown = () => Regex.Match(b.html, "<select name=\"queue1\".*?</select>", RegexOptions.Singleline).Value;
            Assert.Contains($"selected=\"selected\" value=\"{q1}\"", shown());
            // queue1 switched to the second queue (the script's postback on CancelRef): the first queue's panel is saved first
            b.post(new Dictionary<string, string> { ["hiddendelete"] = $"1:{q1}:103,103", ["queue1"] = q2.ToString() }, "CancelRef");
            b.tick();
            Assert.Contains($"selected=\"selected\" value=\"{q2}\"", shown());
            // Back and Next: the drop-down still shows the queue of the panel; Next saves its users with the chosen skin
            b.post(new Dictionary<string, string> { ["hiddendelete"] = $"1:{q2}:102,102", ["but02_4"] = "< Back" });
            b.tick();
            b.post(new Dictionary<string, string> { ["but01_3"] = "Next >" });
            b.tick();
            Assert.Contains($"selected=\"selected\" value=\"{q2}\"", shown());
            b.post(new Dictionary<string, string> { ["hiddendelete"] = $"1:{q2}:102,102", ["skin1"] = "Dark.cab", ["but01_4"] = "Next >" });
            b.tick();
            // reports and mail server need an Enhanced licence, which the PBX does not report: the wizard skips them
            Assert.Contains("Configuration Wizard finished successfully.", b.text);
            b.post(new Dictionary<string, string> { ["HiddenFieldfunction"] = "7+", ["but01_7"] = "Finish" });
            Assert.Contains("The Web Portal is used to configure your VisualGroups environment.", b.text);

            // other tests give PBX users more VisualGroups rows of their own: a queue's members are counted as PBX users
            Assert.Equal(1, count($"select count(distinct u.swyxuserid) from svg_ta_queuemembers m join svg_ta_users u on u.userid = m.userid where m.queuenameid = {q1} and u.swyxuserid = 103 and u.active = 1"));
            Assert.Equal(1, count($"select count(distinct u.swyxuserid) from svg_ta_queuemembers m join svg_ta_users u on u.userid = m.userid where m.queuenameid = {q1}"));
            Assert.Equal(1, count($"select count(distinct u.swyxuserid) from svg_ta_queuemembers m join svg_ta_users u on u.userid = m.userid where m.queuenameid = {q2} and u.swyxuserid = 102"));
            Assert.Equal(1, count($"select count(distinct u.swyxuserid) from svg_ta_queuemembers m join svg_ta_users u on u.userid = m.userid where m.queuenameid = {q2}"));
            XElement state = pbx();
            // Settings holds base64 text. After Next, the chosen skin must be in user 102's
            // settings.
            Assert.Contains("SkinName=Dark.cab", Encoding.UTF8.GetString(Convert.FromBase64String((string)state.Element("users").Elements().First(u => (int)u.Element("UserID") == 102).Element("Settings"))));
            foreach (string queue in new[] { first, second })
            {
                int swyxuserid = count($"select swyxuserid from svg_ta_queuenames where queuename = '{queue}' and active = 1");
                int queuenameid = count($"select queuenameid from svg_ta_queuenames where queuename = '{queue}' and active = 1");
                Assert.Equal(pbx_userid(queue), swyxuserid);
                // Each queue's PBX user gets the VisualGroups Lua rule as a LuaScript file.
                Assert.Contains(state.Element("files").Elements(), f => (int)f.Element("UserID") == swyxuserid
                    && (string)f.Element("Name") == "ruleVisualgroups.lua" && (string)f.Element("Category") == "LuaScript");
                // Each queue also gets a global config entry mapping its PBX user to the queue's
                // id.
                Assert.Contains(state.Element("globalconfig").Element("Items").Elements(), i => i.Attribute("item")?.Value == $"VisualGroups/Userid-{swyxuserid}/Queueid"
                    && i.Value == queuenameid.ToString());
            }
        });
    }

    [Fact]
    public void wizard_stays_on_the_queue_step_for_a_duplicate_queue_name()
    {
        string name = unique("Dup");
        with_no_active_queue(() =>
        {
            var b = new browser();
            b.login("vgadmin", "vgadmin");
            b.post(new Dictionary<string, string> { ["HiddenFieldfunction"] = "1+", ["but01_1"] = "Next >" });
            b.post(new Dictionary<string, string> { ["HiddenFieldfunction"] = "2+", ["but01_2"] = "Next >" });
            b.post(new Dictionary<string, string> { ["textqueue1"] = name, ["textqueue2"] = name, ["but01_3"] = "Next >" });

            // A duplicate name keeps the wizard on the queue step, with the inputs still shown.
            Assert.Equal($"There is already a queue with the name '{name}'.", b.span("error"));
            Assert.Contains("id=\"textqueue1\"", b.html);
            Assert.Contains("id=\"but01_3\"", b.html);
            // Only one queue has that name, so the second was not created.
            Assert.Equal(1, count($"select count(*) from svg_ta_queuenames where queuename = '{name}'"));
        });
    }
}
