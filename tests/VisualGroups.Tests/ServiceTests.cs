// The reporting service's jobs, in-process through EvvaNia.Service1 and its warningmonitor as the service creates them
// (its timer and threads call private members: reached here by reflection), against the stack's database, PBX state and site.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using EvvaNia;
using Newtonsoft.Json.Linq;
using Xunit;

public class ServiceTests
{
    /// <summary>
    /// Instance and static members, public or not, so the same helpers reach private methods and
    /// the static timer.
    /// </summary>
    const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    // a queue whose threshold is crossed gets a warning of that type and level, and only for that threshold
    [Fact]
    public void warning_monitor_inserts_a_warning_when_a_threshold_is_crossed()
    {
        int q = insert_queue("svc-warn-", ", waiting_parameter = 4, missed_parameter = 5");   // no call missed: 0 of 5
        for (int i = 0; i < 2; i++)   // two callers waiting for 10 s: level 1 is from (4 + 1) / 2 = 2 waiting, level 2 from 4
        {
            // Result 0 with a start 10 s ago: a caller still waiting. The call ids differ per loop
            // pass.
            exec("insert into svg_ta_queue (queuenameid, callid, result, starttime) values (@p0, @p1, 0, dateadd(second, -10, getdate()))", q, 900000 + i);
        }
        // The same waiting calls go into svg_ta_queueactual as well.
        exec("insert into svg_ta_queueactual select * from svg_ta_queue where queuenameid = @p0", q);

        Service1 service = new Service1();
        call(service, "WorkerFunction2");   // the service's warning-monitor thread: new warningmonitor().Start(), 10 s timer
        object monitor = field(service, "warm");
        // A static field (read with a null target): one timer shared by every warningmonitor in
        // the process.
        var timer = (System.Timers.Timer)monitor.GetType().GetField("warningmonitortimer", Any).GetValue(null);
        try
        {
            string warning = wait(() => (string)Harness.Scalar(string.Format(
                "select concat(type, '/', warninglevel, '/', value, '/', parameter) from svg_ta_warnings where queuenameid = {0}", q)), 30);
            Assert.Equal("1/1/2/4", warning);   // type 1 (waiting), level 1 (warning), value 2, parameter 4
            // The tick has finished once the timer is re-armed, so the count below sees its whole
            // work. wait returns null on timeout without failing.
            wait(() => timer.Enabled ? "idle" : null, 30);
            // Only the waiting warning at level 1: no missed-call warning and no second level-2
            // row.
            Assert.Equal(1, Convert.ToInt32(Harness.Scalar("select count(*) from svg_ta_warnings where queuenameid = " + q)));
        }
        finally
        {
            call(monitor, "Stop");
            wait(() => timer.Enabled ? "idle" : null, 30);   // the tick re-arms the timer when it is done
            // Keeps the shared timer from ticking into later tests.
            timer.Enabled = false;
        }
    }

    // a stored access token that expires within 5 minutes is renewed with the stored refresh token at the REST API;
    // a refused refresh is logged and leaves the token as it was
    [Fact]
    public void token_watch_renews_an_access_token_about_to_expire()
    {
        object monitor = Activator.CreateInstance(typeof(Service1).Assembly.GetType("EvvaNia.warningmonitor"));
        string endpoint = VGglobal.get_registry_swyxapiendpoint("reporting");
        // Three dot-separated parts; only the middle one is built here, an exp one minute ahead,
        // Base64 without padding. One minute is inside the 5-minute window.
        string expiring = "eyJhbGciOiJub25lIn0." + Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("{\"exp\":" + DateTimeOffset.UtcNow.AddMinutes(1).ToUnixTimeSeconds() + "}")).TrimEnd('=') + ".x";
        // Counts refusal lines over every reporting log, so the check compares against the count
        // taken before the test.
        Func<int> refusals = () => Directory.GetFiles(Harness.Run, "*reporting-*.log", SearchOption.AllDirectories)
            .Sum(f => File.ReadLines(f).Count(l => l.Contains("Error  in get_accesstoken_by_refresh:  The remote server returned an error: (401)")));
        int refused = refusals();
        Microsoft.Win32.RegistryKey user = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Swyx\VisualGroups");
        object swyxserver = user.GetValue("swyxserver");
        user.SetValue("swyxserver", "");   // as an admin login with the server field left blank leaves it: the machine's swyxserver counts
        user.Close();
        try
        {
            using (var conn = new SqlConnection(Harness.ConnectionString))
            using (var wc = new System.Net.WebClient())
            {
                conn.Open();
                // Decrypts the stored swyxaccess setting with the monitor's own method, giving the
                // access token it holds.
                Func<string> stored = () => (string)call(monitor, "decrypt_password", "reporting", conn, Harness.Scalar("select settingbigbinvalue from svg_ta_globalsettings where settingname = 'swyxaccess'"), 3, 0);
                call(monitor, "save_swyxtokens_to_database", conn, expiring, "not-a-refresh-token");
                call(monitor, "do_accestoken_check", conn);
                // The refused refresh left the token unchanged and added exactly one refusal line.
                Assert.Equal(expiring, stored());
                Assert.Equal(refused + 1, refusals());

                wc.Headers["Content-Type"] = "application/json";
                // A real refresh token, from a login at the REST API with the seed admin.
                string refresh = (string)JObject.Parse(wc.UploadString(endpoint + "login", "{\"username\":\"vgadmin\",\"password\":\"vgadmin\"}"))["RefreshToken"];
                call(monitor, "save_swyxtokens_to_database", conn, expiring, refresh);
                call(monitor, "do_accestoken_check", conn);
                wc.Headers["Authorization"] = "Bearer " + stored();
                Assert.Contains("Version", wc.DownloadString(endpoint + "productinfo"));   // the REST API takes the new token
            }
        }
        finally
        {
            user = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Swyx\VisualGroups");
            // Puts the user setting back as found, removing it if it was absent.
            if (swyxserver == null) user.DeleteValue("swyxserver"); else user.SetValue("swyxserver", swyxserver);
            user.Close();
        }
    }

    // at the first tick of a day the open login sessions of the logged-in agents end and new ones begin
    [Fact]
    public void daily_maintenance_splits_the_login_sessions_at_the_day_change()
    {
        int q = insert_queue("svc-log-", "");
        int user = insert_user("svc-log-", null);
        exec("insert into svg_ta_queuemembers (queuenameid, userid, priority) values (@p0, @p1, 5)", q, user);
        exec("insert into svg_ta_queuewaitingusers (userid, ucstatus, ucloginstatus, heartbeat) values (@p0, 1, 1, dateadd(second, -20, getdate()))", user);
        // Two sessions opened 18 hours ago and still open: one with queuenameid 0, one for the
        // queue.
        exec("insert into svg_ta_userslog (userid, queuenameid, login) values (@p0, 0, dateadd(hour, -18, getdate())), (@p0, @p1, dateadd(hour, -18, getdate()))", user, q);

        Service1 service = new Service1();
        // lastcheck is static; a value from yesterday makes do_cleaning see the day change.
        typeof(Service1).GetField("lastcheck", Any).SetValue(null, DateTime.Now.AddDays(-1));   // as OnStart leaves it
        call(service, "do_cleaning");

        string where = "from svg_ta_userslog l join svg_ta_queuewaitingusers w on w.userid = l.userid where l.userid = " + user;
        // Both old sessions are closed at the heartbeat time, within 4 ms to allow for datetime
        // rounding.
        Assert.Equal(2, Convert.ToInt32(Harness.Scalar("select count(*) " + where + " and l.logout between dateadd(millisecond, -4, w.heartbeat) and dateadd(millisecond, 4, w.heartbeat)" +   // datetime: 1/300 s
            " and l.login < dateadd(hour, -17, getdate())")));
        // Two new open sessions, begun within the last minute.
        Assert.Equal(2, Convert.ToInt32(Harness.Scalar("select count(*) " + where + " and l.logout is null and l.login > dateadd(minute, -1, getdate())")));
        Assert.Equal(1, Convert.ToInt32(Harness.Scalar("select count(*) " + where + " and l.logout is null and l.queuenameid = " + q)));
    }

    // the handshake with the running site's ecrvg.aspx (function 100) finds no enhanced licence
    [Fact]
    public void licence_handshake_with_the_site_stays_without_enhanced_licence()
    {
        ensure_pbx_user_settings("swyx", "vgadmin");   // the handshake is only asked for once the licence user exists
        exec("delete from svg_ta_globalsettings where settingname = 'reportlicenseurl'");
        exec("insert into svg_ta_globalsettings (settingname, settingvalue) values ('reportlicenseurl', @p0)", Harness.Web + "ecrvg.aspx");
        string accesslog = Path.Combine(Harness.Run, "logs", "nginx-access.log");
        // Each handshake request is one access-log line containing function=100.
        Func<int> askedlines = () => File.ReadLines(accesslog).Count(l => l.Contains("function=100"));
        int asked = askedlines();

        Assert.False((bool)call(new Service1(), "checklicense"));

        // the site was asked (nginx logs a request once it has answered it)
        Assert.Equal((asked + 1).ToString(), wait(() => askedlines() > asked ? askedlines().ToString() : null, 5));
        // The site's own answer to the handshake names no enhanced licence.
        Assert.Contains("Noenhancedlicense", Harness.Get("ecrvg.aspx?rid=9398517249&function=100&datasource="));
    }

    // every active VG user becomes a member of the PBX group VisualGroups_Status, once
    [Fact]
    public void active_users_are_synced_into_the_visualgroups_status_group()
    {
        ensure_pbx_user_settings("swyx", "vgadmin");
        int group = status_group();
        int swyxuser = insert_pbx_user("svc-sync-");
        insert_user("svc-sync-", swyxuser);
        exec("delete from svg_ta_globalsettings where settingname = 'usersynced2'");
        // the job's precondition: the active VisualGroups users are PBX users (other tests' rows name made-up PBX ids)
        exec("update svg_ta_users set active = 0 where swyxuserid not in (" + string.Join(",", pbx_state()["users"].Select(u => (int)u["UserID"])) + ")");

        call(new Service1(), "check_allvgusers_in_VisualGroups_Status");

        // Members are read from the PBX state file and compared as JSON tokens.
        Assert.Contains(swyxuser, (JArray)pbx_state()["groups"].First(g => (int)g["GroupID"] == group)["Members"], JToken.EqualityComparer);
        // The job stores "1"; deleting the setting above makes it run again.
        Assert.Equal("1", Harness.Scalar("select settingvalue from svg_ta_globalsettings where settingname = 'usersynced2'"));
    }

    // the tracker stores the PBX presence of users without SwyxIt! as their ucstatus, and each change of it
    [Fact]
    public void tracker_stores_the_presence_changes_of_users_without_swyxit()
    {
        ensure_pbx_user_settings("vgstatusswyx", "vgsupervisor");   // the VG status user reads the phonebook
        int swyxuser = insert_pbx_user("svc-track-");
        int user = insert_user("svc-track-", swyxuser);
        exec("insert into svg_ta_queuewaitingusers (userid, ucstatus) values (@p0, 0)", user);
        string ucstatus = "select ucstatus from svg_ta_queuewaitingusers where userid = " + user;

        Service1 service = new Service1();
        // WorkerFunction does not return while the tracker runs, so it gets its own thread.
        Thread worker = new Thread(() => call(service, "WorkerFunction"));   // the service's "officeucthread": new Tracker().Start()
        worker.Start();
        try
        {
            Assert.Equal("3", wait(() => Harness.Scalar(ucstatus).ToString() == "3" ? "3" : null, 30));   // a new PBX user is logged off
            set_presence(swyxuser, 4);
            Assert.Equal("4", wait(() => Harness.Scalar(ucstatus).ToString() == "4" ? "4" : null, 30));   // away
        }
        finally
        {
            // trac is set only once the tracker has started; it is stopped before the thread is
            // joined, and the join waits at most 20 s.
            wait(() => field(service, "trac"), 10);
            call(field(service, "trac"), "Stop");
            worker.Join(20000);
        }
    }

    // get_last_schedule, the scheduling's rule whether a scheduled report is due now, and the moment it reports up to
    [Theory]
    [InlineData(0, -1, true)]     // daily, last report yesterday: today's is due
    [InlineData(0, 0, false)]     // daily, today's report done
    [InlineData(2, -8, true)]     // every two weeks: due when the last one is more than 7 days back
    [InlineData(2, -7, false)]
    [InlineData(3, -22, true)]    // every four weeks: more than 21 days back
    [InlineData(3, -21, false)]
    public void a_report_is_due_by_its_frequency(int frequencytype, int lastdays, bool due)
    {
        DateTime today = DateTime.Today;
        // Reflection writes the method's out/ref values back into the argument array: args[0]
        // holds the moment.
        DateTime repmoment = schedule(frequencytype, 127, today.AddDays(lastdays), new DateTime(2000, 1, 1, 0, 0, 0), out bool mustdo);
        Assert.Equal(due, mustdo);
        // Sub-second ticks are dropped before comparing.
        Assert.Equal(today, to_second(repmoment));   // every day selected at 00:00: today 00:00
    }

    [Fact]
    public void a_weekly_report_is_due_on_its_last_selected_weekday_at_its_time()
    {
        DateTime yesterday = DateTime.Today.AddDays(-1);
        // One bit per DayOfWeek, Sunday bit 0: this mask selects only yesterday. Only the time
        // 12:30 of the execution time is used.
        DateTime repmoment = schedule(1, 1 << (int)yesterday.DayOfWeek, new DateTime(2000, 1, 1), new DateTime(2000, 1, 1, 12, 30, 0), out bool mustdo);
        Assert.True(mustdo);
        Assert.Equal(yesterday.AddHours(12).AddMinutes(30), to_second(repmoment));
        schedule(1, 0, new DateTime(2000, 1, 1), new DateTime(2000, 1, 1, 12, 30, 0), out mustdo);
        Assert.False(mustdo);   // no weekday selected: never
    }

    [Fact]
    public void a_monthly_report_is_due_once_a_whole_month_has_passed_and_reports_up_to_the_month_start()
    {
        DateTime monthstart = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        DateTime repmoment = schedule(4, 0, monthstart.AddMonths(-2), new DateTime(2000, 1, 1), out bool mustdo);
        Assert.True(mustdo);
        // The last second of the previous month.
        Assert.Equal(monthstart.AddSeconds(-1), repmoment);
        schedule(4, 0, monthstart.AddSeconds(-1), new DateTime(2000, 1, 1), out mustdo);
        Assert.False(mustdo);   // last month's report is done
    }

    /// <summary>
    /// Removes the ticks below a whole second: 00:00:00.7 becomes 00:00:00.
    /// </summary>
    static DateTime to_second(DateTime d) { return d.AddTicks(-(d.Ticks % TimeSpan.TicksPerSecond)); }

    static DateTime schedule(int frequencytype, int daysofweek, DateTime lastrepmoment, DateTime executiontime, out bool mustdo)
    {
        // The first two values are placeholders that the method's out parameters replace; the
        // order is that of get_last_schedule.
        object[] args = { new DateTime(2000, 1, 1, 1, 1, 1), new DateTime(2000, 1, 1, 1, 1, 1), lastrepmoment, frequencytype, daysofweek, executiontime };
        mustdo = (bool)call(new Service1(), "get_last_schedule", args);
        return (DateTime)args[0];
    }

    // ---- helpers: rows of this test class (names with a unique part), the PBX state, private members

    static object call(object target, string method, params object[] args)
    {
        return target.GetType().GetMethod(method, Any).Invoke(target, args);
    }

    static object field(object target, string name)
    {
        return target.GetType().GetField(name, Any).GetValue(target);
    }

    /// <summary>
    /// Polls every 200 ms and calls probe at least once. On timeout it returns the last value,
    /// null, without throwing.
    /// </summary>
    static T wait<T>(Func<T> probe, int seconds) where T : class
    {
        for (DateTime end = DateTime.Now.AddSeconds(seconds); ; Thread.Sleep(200))
        {
            T value = probe();
            if (value != null || DateTime.Now > end) return value;
        }
    }

    static void exec(string sql, params object[] args)
    {
        using (var conn = new SqlConnection(Harness.ConnectionString))
        {
            conn.Open();
            using (var cmd = new SqlCommand(sql, conn))
            {
                // A null argument is stored as NULL, e.g. a user without a PBX id.
                for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
                cmd.ExecuteNonQuery();
            }
        }
    }

    static string unique(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 10); }

    static int insert_queue(string prefix, string set)
    {
        string name = unique(prefix);
        exec("insert into svg_ta_queuenames (queuename) values (@p0)", name);
        int q = Convert.ToInt32(Harness.Scalar("select queuenameid from svg_ta_queuenames where queuename = '" + name + "'"));
        // set starts with a comma: ", waiting_parameter = 4" becomes " waiting_parameter = 4".
        if (set.Length > 0) exec("update svg_ta_queuenames set " + set.Substring(1) + " where queuenameid = @p0", q);
        return q;
    }

    static int insert_user(string prefix, int? swyxuserid)
    {
        string name = unique(prefix);
        exec("insert into svg_ta_users (name, swyxuserid, active) values (@p0, @p1, 1)", name, swyxuserid);
        return Convert.ToInt32(Harness.Scalar("select userid from svg_ta_users where name = '" + name + "'"));
    }

    // the PBX user settings the admin page stores (<prefix>userid, <prefix>username, <prefix>password encrypted as the
    // web application encrypts it), for a seed user when the admin has not stored any yet
    static void ensure_pbx_user_settings(string prefix, string seeduser)
    {
        // Seeds only when no password is stored, so an existing configuration is kept.
        if (Convert.ToInt32(Harness.Scalar("select count(*) from svg_ta_globalsettings where settingname = '" + prefix + "password'")) > 0) return;
        int id = (int)pbx_state()["users"].First(u => (string)u["Name"] == seeduser)["UserID"];
        byte[] password;
        using (var conn = new SqlConnection(Harness.ConnectionString))
        {
            conn.Open();
            // The password stored is the seed user's name.
            password = VGglobal.encrypt_password("admin", conn, seeduser, 4, 0);
        }
        exec("insert into svg_ta_globalsettings (settingname, settingvalue) values (@p0, @p1), (@p2, @p3)",
            prefix + "userid", id.ToString(), prefix + "username", seeduser);
        exec("insert into svg_ta_globalsettings (settingname, settingbinvalue) values (@p0, @p1)", prefix + "password", password);
    }

    static SWConfigDataClientLib.LibManager pbx()
    {
        return new SWConfigDataClientLib.LibManager
        {
            AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.Basic,
            Username = "vgadmin", Password = "vgadmin", WSBaseUrl = "127.0.0.1"
        };
    }

    // the group the admin page creates for the status signals (check_groupmembers_VisualGroups_Status)
    static int status_group()
    {
        using (var lib = pbx())
        {
            var groups = lib.GetGroupEnum();
            groups.ExecuteNameFilter("VisualGroups_Status");
            if (groups.PrimaryCollection.Count == 0)
            {
                var entry = new SWConfigDataClientLib.Proxies.Groups.GroupEntry();
                entry.SetDefaultValues();
                entry.Name = "VisualGroups_Status";
                groups.PrimaryCollection.Add(entry);
                groups.Update();
                // Filtered again after Update so the new group is read back with its GroupID.
                groups.ExecuteNameFilter("VisualGroups_Status");
            }
            return groups.PrimaryCollection[0].GroupID;
        }
    }

    static int insert_pbx_user(string prefix)
    {
        string name = unique(prefix);
        using (var lib = pbx())
        {
            var users = lib.GetUserEnum();
            var entry = new SWConfigDataClientLib.Proxies.Users.UserEntry();
            entry.SetDefaultValues();
            entry.Name = name;
            users.PrimaryCollection.Add(entry);
            users.Update();
            return entry.UserID;
        }
    }

    static string pbx_folder() { return Environment.GetEnvironmentVariable("VG_PBX_STATE") ?? Path.Combine(Harness.Run, "pbx"); }

    static JObject pbx_state() { return JObject.Parse(File.ReadAllText(Path.Combine(pbx_folder(), "pbx.json"))); }

    // what the PBX does when a user's presence changes (written as stubs/swyxpbx/STATE.md says writers do)
    static void set_presence(int swyxuserid, int status)
    {
        using (var lck = new FileStream(Path.Combine(pbx_folder(), "pbx.lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
        {
            for (int i = 0; ; i++)
            {
                // Locks byte 0 of pbx.lock, retrying 200 times at 50 ms (about 10 s). After that
                // the IOException propagates. Disposing the stream releases the lock.
                try { lck.Lock(0, 1); break; }
                catch (IOException) when (i < 200) { Thread.Sleep(50); }
            }
            JObject state = pbx_state();
            state["users"].First(u => (int)u["UserID"] == swyxuserid)["Status"] = status;
            string file = Path.Combine(pbx_folder(), "pbx.json");
            // Writing a .tmp file and replacing means a reader never sees a half-written pbx.json.
            File.WriteAllText(file + ".tmp", state.ToString());
            File.Replace(file + ".tmp", file, null);
        }
    }
}
