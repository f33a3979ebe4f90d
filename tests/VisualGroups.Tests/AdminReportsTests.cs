// Admin portal (adminvg.aspx): report definitions, SMTP server, report request, settings pages and the
// missed-calls export, over HTTP against the running site after logging in as vgadmin. Forms are posted as a browser
// posts them (all fields of the page with its __VIEWSTATE, the clicked button, what the page's script would have set);
// the menus 6, 7, 8 need an enhanced licence to be shown, so the tests post their hidden fields as leftpanel(n) does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Every test names its rows with Unique or a fresh GUID, so reruns against the same database find
/// only their own records.
/// </summary>
public class AdminReportsTests
{
    // an active queue of these tests (the portal opens the wizard while no queue is active)
    static readonly int Queue = Convert.ToInt32(Harness.Scalar(
        "insert into svg_ta_queuenames (queuename, active) values ('AdminReportsTests " + Guid.NewGuid().ToString("N") + "', 1); " +
        "select cast(@@IDENTITY as int)"));

    /// <summary>
    /// The prefix, a space and twelve hex digits of a new GUID, e.g. "report 3f2a9c0d1e4b".
    /// </summary>
    static string Unique(string prefix) { return prefix + " " + Guid.NewGuid().ToString("N").Substring(0, 12); }
    static int Int(string sql) { return Convert.ToInt32(Harness.Scalar(sql)); }
    static string Setting(string name) { return Convert.ToString(Harness.Scalar("select settingvalue from svg_ta_globalsettings where settingname = '" + name + "'")); }

    // a logged-in browser session of the admin portal
    class Portal
    {
        readonly CookieContainer cookies = new CookieContainer();
        public string Page;
        public WebHeaderCollection Headers;

        public Portal()
        {
            // Reading Queue runs the outer class's static initializer, so the active queue exists
            // before the first request. Without it the portal would open its wizard instead of the
            // menus.
            GC.KeepAlive(Queue);
            // A GET comes first because Post builds every form from Page and needs a page with its
            // __VIEWSTATE. The cookie container picks up the session cookie here.
            Send(null);
            Post("username", "vgadmin", "password", "vgadmin", "but0", "Login");
            // The postback the page's Timer1 raises after the log-in, sent as a browser would send
            // it.
            Post("__EVENTTARGET", "Timer1");
        }

        // the left menu: leftpanel(n) sets the hidden fields, then its button posts
        public string Menu(int n, string button) { return Post("HiddenFieldfunction", (n * 1000).ToString(), "hiddenrecordid", "", "hiddendeleterecordid", "", button, "x"); }

        /// <summary>
        /// Empty when the page has no erroradmin element, since a failed match gives an empty
        /// group. The text is HTML-decoded so quotes compare as typed.
        /// </summary>
        public string Message { get { return WebUtility.HtmlDecode(Regex.Match(Page, "id=\"erroradmin\"[^>]*>([^<]*)<").Groups[1].Value); } }

        /// <summary>
        /// Changes come as name, value pairs that override or add to the fields of the current
        /// page. An odd count throws on the missing value.
        /// </summary>
        public string Post(params string[] changes)
        {
            var form = Fields(Page);
            for (int i = 0; i < changes.Length; i += 2) form[changes[i]] = changes[i + 1];
            var body = new StringBuilder();
            // WebUtility.UrlEncode turns spaces into '+', as form-urlencoded bodies expect.
            foreach (var kv in form) body.Append(body.Length > 0 ? "&" : "").Append(WebUtility.UrlEncode(kv.Key)).Append('=').Append(WebUtility.UrlEncode(kv.Value));
            return Send(body.ToString());
        }

        string Send(string body)
        {
            var req = (HttpWebRequest)WebRequest.Create(Harness.Web + "adminvg.aspx");
            req.CookieContainer = cookies;
            // No body means a GET. Every request goes to adminvg.aspx with the same cookies, so
            // one server session lasts through the test.
            if (body != null)
            {
                req.Method = "POST";
                req.ContentType = "application/x-www-form-urlencoded";
                // The body is already URL-encoded, so its UTF-8 bytes are plain ASCII.
                byte[] data = Encoding.UTF8.GetBytes(body);
                using (var s = req.GetRequestStream()) s.Write(data, 0, data.Length);
            }
            // An error status makes GetResponse throw a WebException, so a failing page fails the
            // test.
            using (var resp = (HttpWebResponse)req.GetResponse())
            using (var r = new StreamReader(resp.GetResponseStream(), Encoding.UTF8))
            {
                // Kept for the export test, which checks Content-disposition.
                Headers = resp.Headers;
                // Every answer replaces Page, even a file download. A Post after that finds none
                // of the portal's fields.
                return Page = r.ReadToEnd();
            }
        }

        // what a browser sends of a form: enabled fields, checked boxes, the selected option
        static Dictionary<string, string> Fields(string page)
        {
            var form = new Dictionary<string, string>();
            // Only double-quoted attributes preceded by whitespace are found. A missing attribute
            // gives null.
            Func<string, string, string> attr = (tag, a) => { var m = Regex.Match(tag, "\\s" + a + "=\"([^\"]*)\""); return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null; };
            foreach (Match m in Regex.Matches(page, "<input\\b[^>]*>"))
            {
                string tag = m.Value, name = attr(tag, "name"), type = attr(tag, "type") ?? "text";
                // Browsers send only the clicked button, so no submit, image or button input is
                // carried over. Tests add the one they click.
                if (name == null || tag.Contains("disabled=") || type == "submit" || type == "image" || type == "button") continue;
                if ((type == "checkbox" || type == "radio") && !tag.Contains("checked=")) continue;
                // A checked box without a value is sent as "on", as browsers do.
                form[name] = attr(tag, "value") ?? (type == "checkbox" ? "on" : "");
            }
            // Singleline lets the options span lines, and the lazy match ends at the first
            // </select>.
            foreach (Match m in Regex.Matches(page, "<select\\b([^>]*)>(.*?)</select>", RegexOptions.Singleline))
            {
                // Options without a value attribute are not seen, and a select with none left is
                // skipped.
                var options = Regex.Matches(m.Groups[2].Value, "<option\\b([^>]*)value=\"([^\"]*)\"");
                if (options.Count == 0 || m.Groups[1].Value.Contains("disabled=")) continue;
                // As in a browser, the first option counts unless one is marked selected. With
                // several marked, the last wins.
                Match chosen = options[0];
                foreach (Match o in options) if (o.Groups[1].Value.Contains("selected")) chosen = o;
                form[attr(m.Groups[1].Value, "name")] = WebUtility.HtmlDecode(chosen.Groups[2].Value);
            }
            return form;
        }
    }

    // a new report definition with its queues (double panel 6), then its removal
    [Fact]
    public void report_definition_is_saved_with_its_queues_and_deleted()
    {
        var portal = new Portal();
        string name = Unique("report");
        portal.Menu(6, "but105");
        // Record id -1 makes the add button open a new definition.
        portal.Post("hiddenrecordid", "-1", "butadminadd6", "x");
        // hiddendelete carries the panel, the record id (-1 while new) and the chosen queue ids,
        // as the double panel's script sets it.
        portal.Post("namereport", name, "language", "1", "frequencytype", "0", "monday", "on", "friday", "on", "frequencyexecutiontime", "07:15",
            "starttime_officehours", "08:00", "endtime_officehours", "17:30", "interval_in_minutes", "15", "torecipients", "a@example.org;b@example.org",
            "userstatistics", "on", "hiddendelete", "6:-1:" + Queue + "," + Queue, "saveedit6", "Save");

        int id = Int("select max(reportid) from svg_ta_reportdefinitions where name = '" + name + "'");
        // One bit per day: Monday 2 and Friday 32 make 34.
        Assert.Equal(2 + 32, Int("select frequencydaysofweek from svg_ta_reportdefinitions where reportid = " + id));
        Assert.Equal(15, Int("select interval_in_minutes from svg_ta_reportdefinitions where reportid = " + id));
        Assert.Equal(1, Int("select count(*) from svg_ta_reportdefinitions where userstatistics = 1 and torecipients = 'a@example.org;b@example.org' and reportid = " + id));
        Assert.Equal(Queue, Int("select queuenameid from svg_ta_reportqueues where reportid = " + id));

        // times in 12-hour form: 12:15 am is a quarter past midnight, 12:00 pm noon
        portal.Post("hiddenrecordid", id.ToString(), "butadminedit6", "x");
        // The edit posts the record's own id in hiddendelete this time.
        portal.Post("frequencyexecutiontime", "12:15 am", "starttime_officehours", "12:00 pm", "hiddendelete", "6:" + id + ":" + Queue + "," + Queue, "saveedit6", "Save");
        // Both values are read back in 24-hour form, so 12:15 am must come back as 00:15 and 12:00
        // pm as 12:00.
        Assert.Equal("00:15 12:00", Convert.ToDateTime(Harness.Scalar("select frequencyexecutiontime from svg_ta_reportdefinitions where reportid = " + id)).ToString("HH:mm") +
            " " + Convert.ToDateTime(Harness.Scalar("select starttime_officehours from svg_ta_reportdefinitions where reportid = " + id)).ToString("HH:mm"));

        // The removal goes through the page method the panel's delete calls, not through a form
        // post.
        Harness.PageMethod("adminvg.aspx", "remove_in_singlepanel", "{\"paneltype\":6,\"id1\":" + id + "}");
        // Both counts are summed, so the definition and its queue links must all be gone.
        Assert.Equal(0, Int("select count(*) from svg_ta_reportdefinitions where reportid = " + id) + Int("select count(*) from svg_ta_reportqueues where reportid = " + id));
    }

    // save_report_admin checks each recipient address: a malformed one is named in the message and nothing is saved
    [Fact]
    public void report_with_malformed_recipient_is_refused()
    {
        string name = Unique("report");
        // The definition is written straight into the table, so only the recipient check is under
        // test.
        Harness.Scalar("insert into svg_ta_reportdefinitions (name, frequencytype, torecipients) values ('" + name + "', 1, 'x@example.org')");
        int id = Int("select max(reportid) from svg_ta_reportdefinitions where name = '" + name + "'");
        Harness.Scalar("insert into svg_ta_reportqueues (reportid, queuenameid) values (" + id + ", " + Queue + ")");
        var portal = new Portal();
        portal.Menu(6, "but105");
        portal.Post("hiddenrecordid", id.ToString(), "butadminedit6", "x");
        Assert.Contains(name, portal.Page);

        // The queue list after the id is left empty.
        portal.Post("torecipients", "x@example.org;not-an-address", "hiddendelete", "6:" + id + ":", "saveedit6", "Save");
        Assert.Contains("'not-an-address' does not have the correct format", portal.Message);
        // The old recipient and the queue link are still there, which shows the refusal comes
        // before anything is written.
        Assert.Equal("x@example.org", Harness.Scalar("select torecipients from svg_ta_reportdefinitions where reportid = " + id));
        Assert.Equal(1, Int("select count(*) from svg_ta_reportqueues where reportid = " + id));
    }

    // opening the page seeds the configuration from the PBX's mail settings; the save encrypts the password
    [Fact]
    public void smtp_server_is_seeded_from_the_pbx_and_saved()
    {
        // With no configuration left, opening the page must create the default one.
        Harness.Scalar("delete from svg_ta_smtpconfigurations");
        var portal = new Portal();
        portal.Menu(7, "but106");
        Assert.Equal("pbx@visualgroups.local", Harness.Scalar("select [from] from svg_ta_smtpconfigurations where name = 'default configuration'"));
        Assert.Contains("value=\"pbx@visualgroups.local\"", portal.Page);

        portal.Post("mailserver", "mail.example.org", "smtpport", "587", "orgadr", "reports@example.org", "enableauth", "on",
            "smtpusername", "mailer", "smtppassword", "s3cret-smtp", "savesmtp", "Save");
        // Enabling authentication stores authorisation 2.
        Assert.Equal(1, Int("select count(*) from svg_ta_smtpconfigurations where server = 'mail.example.org' and port = 587 and authorisation = 2 and username = 'mailer' and [from] = 'reports@example.org'"));
        // There is no where clause here. This relies on the table holding only the configuration
        // saved here, since it was emptied at the start.
        var password = (byte[])Harness.Scalar("select password from svg_ta_smtpconfigurations");
        // Any bytes decode as UTF-8, with invalid ones becoming replacement characters. So this
        // only shows the plain password is not stored as text.
        Assert.DoesNotContain("s3cret", Encoding.UTF8.GetString(password));
        Assert.NotEmpty(password);
    }

    // the time frames of a report reach back to its queues' first call; the request is stored for the service
    [Fact]
    public void report_is_requested_for_a_time_frame()
    {
        string name = Unique("report");
        Harness.Scalar("insert into svg_ta_reportdefinitions (name, frequencytype) values ('" + name + "', 0)");
        int id = Int("select max(reportid) from svg_ta_reportdefinitions where name = '" + name + "'");
        // A call two days back makes the time frames reach at least to yesterday.
        Harness.Scalar("insert into svg_ta_reportqueues (reportid, queuenameid) values (" + id + ", " + Queue + "); " +
            "insert into svg_ta_queue (queuenameid, result, starttime) values (" + Queue + ", 1, dateadd(day, -2, getdate()))");
        var portal = new Portal();
        Assert.Contains(name, portal.Menu(8, "but1061"));

        // Day, month and year without leading zeros, the form the time frames use.
        string day = DateTime.Now.AddDays(-1).ToString("d-M-yyyy");
        // The page method answers with JSON inside a JSON string, so its quotes arrive escaped as
        // \".
        Assert.Contains("\\\"value\\\":\\\"" + day + "\\\"", Harness.PageMethod("adminvg.aspx", "gettimeframes", "{\"reportid\":" + id + "}"));
        Harness.PageMethod("adminvg.aspx", "requestreport", "{\"reportid\":" + id + ",\"timevalue\":\"" + day + "\"}");
        Assert.Equal(day, Harness.Scalar("select request from svg_ta_reportrequests where reportid = " + id));
    }

    // jobs 13, 15, 18, 20: each settings page saves its values into svg_ta_globalsettings and shows them again
    [Fact]
    public void settings_pages_save_their_values()
    {
        var portal = new Portal();
        // The finally removes every setting written here, whatever fails, so other tests see the
        // defaults again.
        try
        {
            portal.Menu(11, "but108");
            portal.Post("callerinfo", "10", "mailinfo", "11", "userinfo", "70", "saveretention", "Save");
            Assert.Equal("10 11 70", Setting("callerinformationretentiondays") + " " + Setting("mailinformationretentiondays") + " " + Setting("userinformationretentiondays"));
            // Opening the page again must show the stored value.
            Assert.Contains("value=\"70\"", portal.Menu(11, "but108"));

            portal.Menu(13, "but110");
            portal.Post("deflan", "3", "savelanguage", "Save");
            // Saving the default language also sets default_vg_language_set to 1.
            Assert.Equal("3 1", Setting("default_vg_language") + " " + Setting("default_vg_language_set"));

            portal.Menu(18, "but118");
            portal.Post("timeframe18", "7", "setmisbut", "Save");
            Assert.Equal("7", Setting("extramissedcallsdays"));

            portal.Menu(20, "but120");
            portal.Post("checkal19", "on", "setalobut", "Save");
            Assert.Equal("1", Setting("automaticlogout"));
        }
        finally
        {
            Harness.Scalar("delete from svg_ta_globalsettings where settingname in ('callerinformationretentiondays', 'mailinformationretentiondays', " +
                "'userinformationretentiondays', 'default_vg_language', 'default_vg_language_set', 'extramissedcallsdays', 'automaticlogout')");
        }
    }

    // Adminretentionsave_Click1 takes numbers only: a text is refused with the code's message and nothing is saved
    [Fact]
    public void retention_with_a_non_number_is_refused()
    {
        // Cleared first, so a count of zero afterwards means the refused save wrote nothing.
        Harness.Scalar("delete from svg_ta_globalsettings where settingname like '%informationretentiondays'");
        var portal = new Portal();
        portal.Menu(11, "but108");
        portal.Post("callerinfo", "ten", "mailinfo", "11", "userinfo", "70", "saveretention", "Save");
        Assert.Equal("The caller information retention days value must be a number. Only use [0-9] characters.", portal.Message);
        Assert.Equal(0, Int("select count(*) from svg_ta_globalsettings where settingname like '%informationretentiondays'"));
    }

    // LDAP is switched on, then (its authentication boxes now enabled) given a user whose password is stored encrypted
    [Fact]
    public void ldap_settings_are_saved_with_encrypted_password()
    {
        // The port of the test LDAP server, 3389 unless VG_LDAP_PORT is set.
        string port = Environment.GetEnvironmentVariable("VG_LDAP_PORT") ?? "3389";
        var portal = new Portal();
        try
        {
            portal.Menu(12, "but109");
            portal.Post("ldapenableldap", "on", "ldapserver", "127.0.0.1", "ldapport", port, "saveldap", "Save");
            // The second save is posted from the page reopened after LDAP is on, where the
            // authentication fields are enabled. Fields leaves disabled fields out.
            portal.Menu(12, "but109");
            portal.Post("ldapenableauth", "on", "ldapusername", "cn=admin,dc=visualgroups,dc=local", "ldappassword", "s3cret-ldap", "saveldap", "Save");
            // As with SMTP, enabling authentication stores authorisation 2.
            Assert.Equal("1 127.0.0.1 " + port + " 2 cn=admin,dc=visualgroups,dc=local", string.Join(" ", Setting("ldapenableldap"), Setting("ldapserver"),
                Setting("ldapport"), Setting("ldapauthorisation"), Setting("ldapusername")));
            var password = (byte[])Harness.Scalar("select settingbinvalue from svg_ta_globalsettings where settingname = 'ldappassword'");
            Assert.DoesNotContain("s3cret", Encoding.UTF8.GetString(password));
            Assert.NotEmpty(password);
        }
        finally
        {
            Harness.Scalar("delete from svg_ta_globalsettings where settingname in ('ldapenableldap', 'ldapserver', 'ldapport', 'ldapauthorisation', 'ldapusername', 'ldappassword', 'ldapsearchstring')");
        }
    }

    // the wallboard's user display is saved, and the queues' members get their waiting-user rows
    // (the member is written after the log-in, whose PBX sync removes users the PBX does not have)
    [Fact]
    public void wallboard_user_display_is_saved()
    {
        var portal = new Portal();
        string name = Unique("user");
        // A random PBX user id between 100000 and 899999, so reruns do not collide.
        Harness.Scalar("insert into svg_ta_users (swyxuserid, name) values (" + new Random().Next(100000, 900000) + ", '" + name + "')");
        int user = Int("select userid from svg_ta_users where name = '" + name + "'");
        Harness.Scalar("insert into svg_ta_queuemembers (queuenameid, userid) values (" + Queue + ", " + user + ")");
        try
        {
            portal.Menu(19, "but119");
            portal.Post("check19", "on", "check20", "on", "setwalbut", "Save");
            Assert.Equal("2", Setting("wallboardtrace"));
            Assert.Equal(1, Int("select count(*) from svg_ta_queuewaitingusers where userid = " + user));
        }
        finally
        {
            // The user row is set inactive rather than deleted.
            Harness.Scalar("delete from svg_ta_globalsettings where settingname = 'wallboardtrace'; delete from svg_ta_queuewaitingusers where userid = " + user +
                "; delete from svg_ta_queuemembers where userid = " + user + "; update svg_ta_users set active = 0 where userid = " + user);
        }
    }

    // today's missed calls as a text download (fields with a ';' quoted)
    [Fact]
    public void missed_calls_are_exported_as_text()
    {
        // An eight-digit number that finds this call's line in the file.
        string calling = new Random().Next(10000000, 99999999).ToString();
        // The calling name holds a ';', the file's separator, so the export has to quote it.
        Harness.Scalar("insert into svg_ta_queue (queuenameid, calling, callingname, result, starttime) values (" + Queue + ", '" + calling + "', 'Doe; John', 10, getdate())");
        var portal = new Portal();
        portal.Menu(17, "but114");
        string text = portal.Post("timeframe9", "0", "exportmisbut", "Export");
        // WebHeaderCollection looks names up without regard to case.
        Assert.StartsWith("attachment; filename=VGmissedcalls", portal.Headers["Content-disposition"]);
        // the whole file: the header, then one line per missed call and nothing else (no page after the rows)
        Assert.Matches("^Queue;Datetime;Calling;Callingname(\r?\n[^\r\n]*;\\d{4}-\\d\\d-\\d\\d \\d\\d:\\d\\d:\\d\\d;[^\r\n]*)+$", text);
        // The name field is wrapped in double quotes because it contains the separator.
        Assert.Contains(";" + calling + ";\"Doe; John\"", text);
    }
}
