/*
 * Runs a Windows service whose one timer drives all periodic work. Each tick checks prerequisite
 * rows in the svg_ta_globalsettings table, starts two long-lived background threads once their
 * conditions hold, and then runs the recurring task and cleaning routines before rescheduling
 * itself. Instance flags record which threads have started, and OnStop reads those flags to decide
 * which ones to stop and abort. The rest of the file holds helpers: one adds active users to a
 * named group through SWConfigDataClientLib, one reads and decrypts a stored access token, and one
 * builds the dated output path for a report PDF.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Timers;
using System.Xml.Serialization;

namespace EvvaNia
{
    public partial class Service1 : ServiceBase
    {
        /// <summary>
        /// Runs WorkerFunction; it is created and started only once, when all four settings checks
        /// in servertimer_Elapsed pass, and OnStop aborts it.
        /// </summary>
        Thread workerThread = null;
        Thread workerThread2 = null;
        /// <summary>
        /// Assigned on workerThread inside WorkerFunction and read by OnStop on the service thread;
        /// it stays null if the Tracker constructor throws, in which case OnStop's call fails and
        /// its catch logs the error.
        /// </summary>
        Tracker trac = null;
        warningmonitor warm = null;
        /// <summary>
        /// Set right after workerThread2 starts, so the warning monitor is started at most once per
        /// service run, whatever happens inside WorkerFunction2.
        /// </summary>
        bool warningmonitor_started = false;

        /// <summary>
        /// Both timestamps are set to one day before start in OnStart, so any "older than N
        /// minutes" comparison on them is already true at the first tick.
        /// </summary>
        static DateTime lastcheck;
        static DateTime lastlicensecheck;
        /// <summary>
        /// Static, so one timer is shared by the process; the Elapsed handler turns it off on entry
        /// and back on at every exit path it reaches.
        /// </summary>
        static System.Timers.Timer servertimer = null;

        bool windowsservicestartedmessage_given = false;

        /// <summary>
        /// Latches to true once the database shows the license user row exists; after that the
        /// 60-second retry loop in the timer handler is skipped for the rest of the run.
        /// </summary>
        bool is_VGLicenseUser_already_checked_and_installed = false;

        /// <summary>
        /// Guards both the thread start in servertimer_Elapsed and the Stop/Abort in OnStop; it is
        /// never reset, so a failed start is retried on each tick until it succeeds.
        /// </summary>
        bool officeucthread_started = false;

        int globlanguage = 0;

        /// <summary>
        /// Holds the result of the last checklicense() call made from the timer handler.
        /// </summary>
        bool license_enhanced = false;

        public Service1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only prepares the timer and returns at once; all database and thread work happens later
        /// on the timer thread, so service start is not held up by slow queries.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            lastcheck = DateTime.Now.AddDays(-1);
            lastlicensecheck = DateTime.Now.AddDays(-1);
            windowsservicestartedmessage_given = true;
            Assembly callingassembly = Assembly
                .GetExecutingAssembly();
            global_log_to_file(string.Format("Starting Swyx VisualGroups Reporting and Maintenance service({0}).", callingassembly.GetName().Version), 1);
            servertimer = new System.Timers.Timer();
            servertimer.Elapsed += new ElapsedEventHandler(servertimer_Elapsed);
            servertimer.Interval = 120000;
            servertimer.Interval = 20000;
            // Each Interval assignment replaces the one before it, so only 1000 ms takes effect
            // and the first tick comes about one second after start.
            servertimer.Interval = 1000;
            servertimer.Enabled = true;

            // Sets the callback on the static ServicePointManager, so it applies to every HTTPS
            // request made through that class anywhere in the process, not just in this class.
            System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CertificateValidationCallBack);
        }
        /// <summary>
        /// Each worker is stopped in its own try block, so an error while stopping the first one
        /// still lets the second one be stopped.
        /// </summary>
        protected override void OnStop()
        {
            global_log_to_file("Stopping Swyx VisualGroups Reporting and Maintenance service.", 1);
            try
            {
                // The tracker is asked to stop before its thread is aborted, giving its own Stop
                // logic a chance to run first.
                if (officeucthread_started)
                {
                    trac.Stop();
                    workerThread.Abort();
                }
            }
            catch (System.Exception ex)
            {
                global_log_to_file(string.Format("Error in stopping officeucthread {0}.", ex.Message), 2);

            }
            try
            {
                if (warningmonitor_started)
                {
                    warm.Stop();
                    workerThread2.Abort();
                }
            }
            catch (System.Exception ex)
            {
                global_log_to_file(string.Format("Error in stopping warningthread {0}.", ex.Message), 3);
            }
        }


        /// <summary>
        /// Thread entry point: builds and starts the tracker on the worker thread, so the timer
        /// thread never waits on it; any exception is logged and the thread then ends.
        /// </summary>
        private void WorkerFunction()
        {
            try
            {

                trac = new Tracker();


                trac.Start();

            }
            catch (System.Exception ex)
            {
                global_log_to_file(ex.Message, 2234);
            }
            global_log_to_file(string.Format("After starting trac  ."), 5, 3);
        }


        /// <summary>
        /// Same pattern as WorkerFunction for the warning monitor; the object is stored in warm so
        /// OnStop can call Stop on it.
        /// </summary>
        private void WorkerFunction2()
        {
            try
            {

                warm = new warningmonitor();
                warm.Start();

            }
            catch (System.Exception ex)
            {
                global_log_to_file(ex.Message, 2234);
            }
            global_log_to_file(string.Format("After starting trac  ."), 5, 3);
        }







        /// <summary>
        /// Each run passes through gates in order: license user present, not in the 23:57–23:59
        /// window, optional start of the tracker thread, a one-time start of the warning monitor, a
        /// license refresh, the task and cleaning work, and finally a new interval of 2 or 5
        /// minutes.
        /// </summary>
        void servertimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            servertimer.Enabled = false;  // in caso di problemi con le query, il tutto se ripete potenzialmente di 5 min, salvo se il processo non supera la fase iniziale

            DateTime thistime = System.DateTime.Now;
            int is_webrtc = 0;

            Assembly callingassembly = Assembly
                .GetExecutingAssembly();

            if (!windowsservicestartedmessage_given)
            {
                global_log_to_file(string.Format("First timerevent in reportservice({0}).", callingassembly.GetName().Version), 1, 3);
                windowsservicestartedmessage_given = true;
            }

            // A query failure leaves count at 0, so both "row missing" and "database unreachable"
            // lead to the same one-minute retry without going on to the later steps.
            if (!is_VGLicenseUser_already_checked_and_installed)
            {

                int count = 0;
                string querystr = string.Format("select  count(*) from [dbo].[svg_ta_globalsettings] where [settingname] = 'swyxusername'");

                try
                {

                    using (SqlConnection con = new SqlConnection(get_registry_generalconnectionstring()))
                    {
                        con.Open();

                        using (SqlCommand com = new SqlCommand(querystr, con))
                        {
                            count = System.Convert.ToInt32(com.ExecuteScalar());
                        }
                    }

                }
                catch (System.Exception ex)
                {
                    global_log_to_file(string.Format("Error in check VG_License_user: {0}", ex.Message), 1);
                }

                if (count == 0)
                {
                    servertimer.Enabled = true;
                    servertimer.Interval = 60000; // 60000 milliseconds == 1 min.
                    global_log_to_file(string.Format("VG_License_user not created yet by logging in to admin."), 1);
                    return;
                }
                else
                {
                    global_log_to_file(string.Format("VG_License_user is created: continue."), 1, 1);
                    is_VGLicenseUser_already_checked_and_installed = true;
                }

            }


            // Between 23:57 and 23:59 the tick does nothing but wait five minutes, so the main
            // work never runs across midnight; a tick at 23:58, for example, comes back at about
            // 00:03.
            if (thistime.Hour == 23 && thistime.Minute >= 57)
            {
                servertimer.Interval = 60000 * 5; // 5 minutes
                servertimer.Enabled = true;
                return;
            }
            global_log_to_file(string.Format("Starting global synchronisation ({0})", callingassembly.GetName().Version), 2, 4);

            // Four settings are checked one after another on one connection, and the thread is
            // started only when each count is exactly 1; a missing or duplicated row at any step
            // leaves officeucthread_started false, so the whole chain runs again on the next tick.
            if (!officeucthread_started)
            {
                int count = 0;
                string querystr = string.Format("select  count(*) from [dbo].[svg_ta_globalsettings] where [settingname] = 'nonswyxitsupport' and [settingvalue] = '1'");

                try
                {

                    using (SqlConnection con = new SqlConnection(get_registry_generalconnectionstring()))
                    {
                        con.Open();

                        using (SqlCommand com = new SqlCommand(querystr, con))
                        {
                            count = System.Convert.ToInt32(com.ExecuteScalar());
                            // is_webrtc keeps the first count, so later in this tick it tells
                            // whether the feature was asked for even if a later check failed.
                            is_webrtc = count;
                        }
                        global_log_to_file(string.Format("First check count = {0} query = {1}.", count, querystr), 1, 3);
                        if (count == 1)
                        {
                            querystr = string.Format("select  count(*) from [dbo].[svg_ta_globalsettings] where [settingname] = 'vgstatusswyxusername'");
                            using (SqlCommand com = new SqlCommand(querystr, con))
                            {
                                count = System.Convert.ToInt32(com.ExecuteScalar());
                            }
                            global_log_to_file(string.Format("Second check count = {0} query = {1}.", count, querystr), 1, 3);

                            if (count == 1)
                            {
                                count = 0;
                                querystr = string.Format("select  count(*) from [dbo].[svg_ta_globalsettings] where [settingname] = 'vgstatusswyxpassword'");
                                using (SqlCommand com = new SqlCommand(querystr, con))
                                {
                                    count = System.Convert.ToInt32(com.ExecuteScalar());
                                }
                                global_log_to_file(string.Format("Third check count = {0} query = {1}.", count, querystr), 1, 3);

                                if (count == 1)
                                {
                                    count = 0;
                                    querystr = string.Format("select  count(*) from [dbo].[svg_ta_globalsettings] where [settingname] = 'swyxaccess'");
                                    using (SqlCommand com = new SqlCommand(querystr, con))
                                    {
                                        count = System.Convert.ToInt32(com.ExecuteScalar());
                                    }
                                    // Group membership is synchronised before the tracker thread
                                    // starts, so the thread begins with every active user already
                                    // in the group.
                                    if (count == 1)
                                    {
                                        // New. hier moet gecontroleerd worden of alle gebruikers in VisualGroups_Status zitten.
                                        check_allvgusers_in_VisualGroups_Status();



                                        ThreadStart ts = new ThreadStart(WorkerFunction);
                                        workerThread = new Thread(ts);

                                        workerThread.Start();
                                        officeucthread_started = true;

                                        // problemen met de hele config. Daarom was er maar 1 haspolling en gaf dat weer problemen bij multithreading met exceptions 
                                        // dus de hele config zolang laten opstarten.

                                        Thread.Sleep(5000);
                                    }

                                   
                                }
                            }
                        }

                    }

                }
                catch (System.Exception ex)
                {
                    global_log_to_file(string.Format("error in starting subscription: {0}", ex.Message), 1);
                }
            }

            // The feature is enabled but the thread could not be started on this tick; the shorter
            // interval set further down makes it retry sooner.
            if (!officeucthread_started && is_webrtc == 1)
            {
                global_log_to_file(string.Format("Non SwyxIt support is not started,  {0}.", officeucthread_started), 1, 3);
            }



            // Unlike the tracker, the warning monitor has no database precondition and is started
            // on the first tick that gets past the earlier gates.
            if (!warningmonitor_started)
            {
                ThreadStart ts2 = new ThreadStart(WorkerFunction2);
                workerThread2 = new Thread(ts2);

                workerThread2.Start();
                warningmonitor_started = true;

            }

            global_log_to_file("Init_task()", 4, 4);

            // Since lastlicensecheck starts one day in the past, the license is checked on the
            // first tick that reaches this point.
            if (lastlicensecheck.AddMinutes(15) < DateTime.Now)
            {
                if (!checklicense())
                {
                    // Ok gelicensed, geen report system.
                    license_enhanced = false;
                }
                else
                {
                    license_enhanced = true;
                }
            }

            // These run on every tick that reaches here, after the threads are handled; exceptions
            // they throw are not caught in this method.
            init_task();
            do_cleaning();

            // Two minutes while an enabled feature is still waiting for its thread, otherwise
            // five; for example, if is_webrtc is 1 and the password row is missing, the next try
            // comes in 120000 ms.
            if (!officeucthread_started && is_webrtc == 1)
            {
                servertimer.Interval = 120000; // scelta saggia?
                global_log_to_file(string.Format("Ending global synchronisation  ({0}), going to sleep  2 minutes.", callingassembly.GetName().Version), 1005, 4);
            }
            else
            {
                servertimer.Interval = 60000 * 5; // 5 minutes

                global_log_to_file(string.Format("Ending global synchronisation  ({0}), going to sleep  5 minutes.", callingassembly.GetName().Version), 5, 4);

            }
            servertimer.Enabled = true;

        }

        /// <summary>
        /// Runs at most once per database: once the usersynced2 flag is '1' it returns after one
        /// query. Otherwise it finds the group by name through the admin web service, adds every
        /// active user from svg_ta_users who is not yet a member, and then sets the flag.
        /// </summary>
        private void check_allvgusers_in_VisualGroups_Status()
        {
            int count = 0;
            string querystr = string.Empty;

            try
            {
                global_log_to_file(string.Format("check_allvgusers_in_VisualGroups_Status()."), 55, 1);

                using (SqlConnection con = new SqlConnection(get_registry_generalconnectionstring()))
                {
                    con.Open();

                    querystr = string.Format("select  count(*) from [dbo].[svg_ta_globalsettings] where [settingname] = 'usersynced2' and settingvalue = '1'");

                    using (SqlCommand com = new SqlCommand(querystr, con))
                    {
                        count = System.Convert.ToInt32(com.ExecuteScalar());
                    }

                    // If the credential lookup below fails, nothing is written and the flag stays
                    // unset, so the sync is tried again the next time this method is called.
                    if (count == 0)
                    {
                        int swyxuserid = 0;
                        string swyxusername = string.Empty;
                        string swyxpassword = string.Empty;
                        string grname = "VisualGroups_Status";
                        int vggroupid = -1;

                        if (warningmonitor.get_swyxuserinfo("reporting", ref swyxuserid, ref swyxusername, ref swyxpassword, true /* 2023/08/16 chg to true*/))
                        {

                            using (SWConfigDataClientLib.LibManager libManager = new SWConfigDataClientLib.LibManager())
                            {
                                libManager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.Basic;
                                libManager.Username = swyxusername;
                                libManager.Password = swyxpassword;
                                libManager.WSBaseUrl = warningmonitor.get_registry_swyxadmin("reporting");

                                // Group names are compared case-insensitively, and the first match
                                // wins; vggroupid stays -1 when no group has that name.
                                foreach (SWConfigDataClientLib.Proxies.Admin.GroupAdminView1Entry groupAdminView1Entry in libManager.GetAdminFacade().GetGroupAdminView1())
                                {
                                    if (string.Compare(groupAdminView1Entry.Name, grname, true) == 0)
                                    {
                                        vggroupid = groupAdminView1Entry.GroupID;
                                        break;
                                    }
                                }

                                // When the group is not found, the membership step is skipped, but
                                // the flag is still written below, so later calls will not look
                                // for the group again.
                                if (vggroupid >= 0)
                                {
                                    SWConfigDataClientLib.Proxies.Groups.GroupEnum groupEnum = libManager.GetGroupEnum();
                                    groupEnum.ExecuteIDFilter(vggroupid);
                                    // The list of active users is read again for each group entry
                                    // the ID filter returns, and a reader stays open on con while
                                    // the web service calls below run.
                                    foreach (SWConfigDataClientLib.Proxies.Groups.GroupEntry groupEntry in groupEnum.PrimaryCollection)
                                    {


                                        querystr = string.Format("select  swyxuserid from [dbo].[svg_ta_users] where [active] = 1");
                                        using (SqlCommand commandbasic = new SqlCommand(querystr, con))
                                        {
                                            commandbasic.CommandType = System.Data.CommandType.Text;

                                            SqlDataReader sqlreader2 = commandbasic.ExecuteReader();
                                            while (sqlreader2.Read())
                                            {
                                                if (!sqlreader2.IsDBNull(0))
                                                {
                                                    int swyxuiduser = sqlreader2.GetInt32(0);

                                                    // Membership is checked by the (user ID, group ID)
                                                    // key, so running this again never adds a duplicate;
                                                    // each new member gets Position 1.
                                                    if (!groupEntry.MembershipEntryCollection.ContainsObjectByPrimaryKey(swyxuiduser, vggroupid))
                                                    {
                                                        global_log_to_file(string.Format("Before adding swyxuserid {0} to groupid {1}", swyxuiduser, vggroupid), 55, 4);
                                                        SWConfigDataClientLib.Proxies.Groups.MembershipEntry membershipEntry = new SWConfigDataClientLib.Proxies.Groups.MembershipEntry();
                                                        membershipEntry.SetDefaultValues();
                                                        membershipEntry.GroupID = vggroupid;
                                                        membershipEntry.UserID = swyxuiduser;
                                                        membershipEntry.Position = 1;
                                                        groupEntry.MembershipEntryCollection.Add(membershipEntry);

                                                        // Changes are sent to the service after each single
                                                        // add, so users added before an exception stay saved
                                                        // even if the loop stops partway.
                                                        groupEntry.Update(true);
                                                        groupEnum.Update();
                                                        global_log_to_file(string.Format("After adding swyxuserid {0} to groupid {1}", swyxuiduser, vggroupid), 55, 4);
                                                    }
                                                    else
                                                    {
                                                        global_log_to_file(string.Format("Already in group swyxuserid {0} to groupid {1}", swyxuiduser, vggroupid), 55, 4);
                                                    }
                                                }

                                            }
                                            sqlreader2.Close();

                                        }
                                    }
                                }
                            }

                            // Counts the flag row whatever its value, so an existing row that is
                            // not '1' gets updated instead of having a second row inserted.
                            count = 0;
                            querystr = string.Format("select  count(*) from [dbo].[svg_ta_globalsettings] where [settingname] = 'usersynced2'");

                            using (SqlCommand com = new SqlCommand(querystr, con))
                            {
                                count = System.Convert.ToInt32(com.ExecuteScalar());
                            }

                            if (count == 0)
                            {
                                querystr = string.Format("insert into [dbo].[svg_ta_globalsettings] ([settingname], [settingvalue]) Values ('usersynced2', '1')");
                            }
                            else
                            {
                                querystr = string.Format("update [dbo].[svg_ta_globalsettings] set [settingvalue] = '1' where  [settingname] = 'usersynced2'");
                            }
                            using (SqlCommand com = new SqlCommand(querystr, con))
                            {
                                com.ExecuteNonQuery();
                            }
                        }
                    }

                }
            }
            catch (System.Exception ex)
            {
                // querystr holds the last statement built before the failure, which makes the log
                // show which step failed; the flag is not set in that case.
                global_log_to_file(string.Format("Error in check_allvgusers_in_VisualGroups_Status() error: {0} executestring {1}...", ex.Message, querystr), 55);
            }


        }

        /// <summary>
        /// Returns the decrypted token stored as binary under the swyxaccess setting, or an empty
        /// string when there is no row or any step throws. A null con makes it open and dispose a
        /// connection of its own; a connection passed in must already be open and is left open.
        /// </summary>
        public static string get_accesstoken(string callingmodule, SqlConnection con)
        {
            VGlogging.global_log_to_file(callingmodule, string.Format("get_accesstoken "), 5699, 1);
            string querystr;
            int count = 0;
            int position = 0;
            string accesstoken = string.Empty;
            byte[] bigtoken = new byte[4096];

            try
            {

                querystr = "select count(*) from svg_ta_globalsettings where settingname = 'swyxaccess'";

                if (con == null)
                {
                    using (con = new SqlConnection(get_registry_generalconnectionstring()))
                    {
                        con.Open();
                        using (SqlCommand commandcount = new SqlCommand(querystr, con))
                        {
                            VGlogging.global_log_to_file(callingmodule, querystr, 1344, 4);
                            // The direct (int) cast relies on COUNT(*) returning an int, which SQL
                            // Server does.
                            count = (int)commandcount.ExecuteScalar();
                        }
                        if (count > 0)
                        {
                            VGlogging.global_log_to_file(callingmodule, string.Format("get_accesstoken phase 2"), 5699, 1);
                            querystr = "select settingbigbinvalue from svg_ta_globalsettings where settingname = 'swyxaccess'";
                            using (SqlCommand commandgetkey = new SqlCommand(querystr, con))
                            {
                                bigtoken = (byte[])commandgetkey.ExecuteScalar();
                            }
                        }
                        if (count == 0)
                        {
                            VGlogging.global_log_to_file(callingmodule, string.Format("There is no accesstoken in get_accesstoken"), 228943, 0);
                        }
                        else
                        {
                            // The connection and the number 3 are passed through to
                            // decrypt_password, whose meaning for them is set in that method.
                            accesstoken = decrypt_password(callingmodule, con, bigtoken, 3);

                        }
                    }
                }
                else
                {
                    using (SqlCommand commandcount = new SqlCommand(querystr, con))
                    {
                        VGlogging.global_log_to_file(callingmodule, querystr, 1344, 4);
                        count = (int)commandcount.ExecuteScalar();
                    }
                    if (count > 0)
                    {
                        VGlogging.global_log_to_file(callingmodule, string.Format("Do accesstokencheck phase 2"), 5699, 4);
                        querystr = "select settingbigbinvalue from svg_ta_globalsettings where settingname = 'swyxaccess'";
                        using (SqlCommand commandgetkey = new SqlCommand(querystr, con))
                        {
                            bigtoken = (byte[])commandgetkey.ExecuteScalar();
                        }
                    }
                    if (count == 0)
                    {
                        VGlogging.global_log_to_file(callingmodule, string.Format("There is no accesstoken in get_accesstoken"), 228943, 0);
                    }
                    else
                    {
                        accesstoken = decrypt_password(callingmodule, con, bigtoken, 3);

                    }
                }

                position = 1;
                position = 2;

                return accesstoken;
            }
            catch (System.Exception ex)
            {
                VGlogging.global_log_to_file(callingmodule, string.Format("Error in get_accesstoken (position {1}: {0} ", ex.Message, position), 18943, 0);
            }
            return accesstoken;

        }


        /// <summary>
        /// Sanitises name, resolves the base folder, creates today's year\month\day subfolder, and
        /// returns the full PDF path in filename. It returns false, with filename empty or partly
        /// built, when the folder or the settings query fails.
        /// </summary>
        private bool create_filename(int frequencytype, DateTime startdatetime_report, DateTime enddatetime_report, string name, ref string filename, int reportid)
        {
            // Characters that are not allowed in Windows file names, plus spaces and semicolons,
            // become underscores; "A/B: Q1" becomes "A_B__Q1".
            name = name.Replace("|", "_");
            name = name.Replace("\\", "_");
            name = name.Replace("/", "_");
            name = name.Replace("?", "_");
            name = name.Replace(":", "_");
            name = name.Replace(":", "_");
            name = name.Replace("*", "_");
            name = name.Replace("\"", "_");
            name = name.Replace(" ", "_");
            name = name.Replace(";", "_");

            filename = string.Empty;

            string savefilename;
            string connectstring, querystr;
            string mappath = string.Empty;
            bool useapplicationdata = true;

            DateTime fileDateTime = System.DateTime.Now;

            connectstring = get_registry_generalconnectionstring();

            // The configured base path is used only when it is set, non-blank, and already exists
            // as a directory; any other value falls back to the roaming application data folder.
            querystr = string.Format("select  settingvalue from [dbo].[svg_ta_globalsettings] where [settingname] = 'reportbasepath'");

            try
            {

                using (SqlConnection con = new SqlConnection(connectstring))
                {
                    con.Open();

                    using (SqlCommand commandbasic = new SqlCommand(querystr, con))
                    {
                        commandbasic.CommandType = System.Data.CommandType.Text;

                        SqlDataReader sqlreader2 = commandbasic.ExecuteReader();
                        if (sqlreader2.Read())
                        {
                            if (!sqlreader2.IsDBNull(0))
                            {
                                mappath = sqlreader2.GetString(0);
                            }
                        }
                        sqlreader2.Close();
                    }

                }


                mappath = mappath.Trim();
                if (mappath.Length > 0)
                {
                    if (Directory.Exists(mappath))
                    {
                        useapplicationdata = false;
                    }
                }

                if (useapplicationdata)
                {
                    mappath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    if (!mappath.EndsWith("\\"))
                    {
                        mappath = mappath + @"\";
                    }
                }
                // Both branches end with a trailing backslash, so the subfolder path can be
                // appended directly.
                if (!mappath.EndsWith("\\"))
                {
                    mappath = mappath + @"\";
                }
                // The folder date comes from the current time, not from the report period, so
                // reports are grouped by the day they were made; month and day are padded to two
                // digits, so month 3 gives 03.
                mappath = mappath + string.Format(@"Swyx\VisualGroups\reporting\{0}\{1:00}\{2:00}", fileDateTime.Year, fileDateTime.Month, fileDateTime.Day);

                try
                {
                    Directory.CreateDirectory(mappath);
                }
                catch (Exception ex)
                {
                    global_log_to_file(string.Format("Error creating map {0}: {1}", mappath, ex.Message), 8);
                    return false;
                }


                // The date in the name comes from enddatetime_report. frequencytype 4 gives
                // "Month", 1 gives "Week", and any other value gives "Day", so a weekly report
                // with ID 17 for "Sales" ends in
                // VisualGroupsReporting_Sales_Week_yyyy_MM_dd_17.pdf.
                filename = mappath + @"\VisualGroupsReporting_" + name + "_" + string.Format(@"{0}_{1,4:0000}_{2,2:00}_{3,2:00}_{4}.pdf"
                    , frequencytype == 4 ? "Month" : frequencytype == 1 ? "Week" : "Day", enddatetime_report.Year, enddatetime_report.Month, enddatetime_report.Day, reportid);
                // Any old file at this path is removed so the new report can be written there; a
                // failed delete is ignored, and the method still returns true.
                try { File.Delete(filename); }
                catch (Exception) { }


            }

            catch (Exception ex)
            {
                global_log_to_file(string.Format("Error creating map {0}: {1}", mappath, ex.Message), 10);
                return false;
            }
            return true;
        }
    }
}
