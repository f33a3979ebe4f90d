using System;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Data;
using System.Data.SqlClient;
using static System.Net.Mime.MediaTypeNames;
using static System.Collections.Specialized.BitVector32;
using System.Data.Odbc;
using System.Web.UI.WebControls;
using SWConfigDataClientLib;
using System.Web.Security;
using System.Security.Principal;

public partial class adminvg : System.Web.UI.Page
{
    /// <summary>
    /// Inserts a row when callcategoryid is below 1 and otherwise renames the row with that id. The
    /// reply is "0:&lt;id&gt;:&lt;text&gt;" on success or "-1:&lt;message&gt;" on any exception, so
    /// the caller can test the part before the first colon. An id of exactly 0 takes the insert
    /// branch but not the identity lookup below, so its success reply carries 0 rather than the new
    /// id.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static string add_or_save_callcategory(int callcategoryid, string name)
    {
        DateTime nu;
        string sqlupd = string.Empty;
        string unused = string.Empty;
        string connectionstring = string.Empty;
        nu = DateTime.Now;

        try
        {
            VGglobal.global_log_to_file("admin", string.Format("add_or_save_callcategory: {0} {1} ", callcategoryid, name), 10010, 4);

            // The connection string is fetched on every call and the connection is disposed at the
            // end of the using block, so nothing is kept between calls.
            connectionstring = VGglobal.get_registry_generalconnectionstring("admin");

            using (SqlConnection con = new SqlConnection(connectionstring))
            {
                con.Open();

                if (callcategoryid < 1)
                {
                    // The name is trimmed, HTML-encoded and then has single quotes doubled before
                    // it is placed inside the quoted SQL literal. A null name makes Trim throw,
                    // which lands in the catch and yields the -1 reply.
                    sqlupd = string.Format ("insert into dbo.svg_ta_callcategories ([name]) values ('{0}')",
                        HttpUtility.HtmlEncode (name.Trim()).Replace ("'", "''"));
                }
                else
                {
                    sqlupd = string.Format("update dbo.svg_ta_callcategories set [name] = '{0}' where callcategoryid = {1}",
                        HttpUtility.HtmlEncode(name.Trim()).Replace("'", "''"), callcategoryid);
                }
                VGglobal.global_log_to_file("admin", sqlupd, 720633, 4);

                using (SqlCommand cmd = new SqlCommand(sqlupd, con))
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();
                }

                // @@IDENTITY is scoped to the connection, so this query must run on the same open
                // connection right after the insert, before the using block closes it.
                if (callcategoryid < 0)
                {
                    sqlupd = string.Format("SELECT CAST(@@IDENTITY AS INT)");
                    VGglobal.global_log_to_file("admin", sqlupd, 8888, 4);

                    using (SqlCommand cmd = new SqlCommand(sqlupd, con))
                    {
                        callcategoryid = Convert.ToInt32(cmd.ExecuteScalar());
                    }
                }
            }
            // The first field 0 marks success; the id is the new identity after an insert with a
            // negative id, or the unchanged id after an update.
            return string.Format("0:{0}:{1}", callcategoryid, get_tekst_static(100));
        }
        catch (Exception ex)
        {
            // Only the exception message goes to the log; the client receives a fixed error text
            // without details.
            VGglobal.global_log_to_file("admin", string.Format("Error in add_or_save_callcategory: {0}", ex.Message), 10020, 0);
            return string.Format("-1:{0}", "Error in add_or_save_callcategory");
        }
    }

    /// <summary>
    /// Same flow as add_or_save_callcategory, applied to the skills table: below 1 inserts,
    /// otherwise updates by skillid, with the same reply format.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static string add_or_save_skill(int skillid, string name)
    {
        DateTime nu;
        string sqlupd = string.Empty;
        string unused = string.Empty;
        string connectionstring = string.Empty;
        nu = DateTime.Now;

        try
        {
            VGglobal.global_log_to_file("admin", string.Format("add_or_save_skill: {0} {1} ", skillid, name), 10010, 4);

            connectionstring = VGglobal.get_registry_generalconnectionstring("admin");

            using (SqlConnection con = new SqlConnection(connectionstring))
            {
                con.Open();

                if (skillid < 1)
                {
                    sqlupd = string.Format("insert into dbo.svg_ta_skills ([name]) values ('{0}')",
                        HttpUtility.HtmlEncode(name.Trim()).Replace("'", "''"));
                }
                else
                {
                    sqlupd = string.Format("update dbo.svg_ta_skills set [name] = '{0}' where skillid = {1}",
                        HttpUtility.HtmlEncode(name.Trim()).Replace("'", "''"), skillid);
                }
                VGglobal.global_log_to_file("admin", sqlupd, 7206, 4);

                using (SqlCommand cmd = new SqlCommand(sqlupd, con))
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();
                }

                // As with call categories, skillid 0 inserts but skips this lookup, so the reply
                // reports 0.
                if (skillid < 0)
                {
                    sqlupd = string.Format("SELECT CAST(@@IDENTITY AS INT)");
                    VGglobal.global_log_to_file("admin", sqlupd, 8888, 4);

                    using (SqlCommand cmd = new SqlCommand(sqlupd, con))
                    {
                        skillid = Convert.ToInt32(cmd.ExecuteScalar());
                    }
                }
            }
            return string.Format("0:{0}:{1}", skillid, get_tekst_static(100));
        }
        catch (Exception ex)
        {
            VGglobal.global_log_to_file("admin", string.Format("Error in add_or_save_skill: {0}", ex.Message), 10020, 0);
            return string.Format("-1:{0}", "Error in add_or_save_skill");
        }
    }
    /// <summary>
    /// Reads the installationpath value from the local machine registry key. GetValue yields an
    /// empty string when the value is absent; if the subkey is missing, OpenSubKey returns null,
    /// the next call throws, and the error is logged while an empty string is returned.
    /// </summary>
    static string get_registry_installationpath_static()
    {
        string messageString = null;
        string installationPath = string.Empty;

        try
        {
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine;
            Microsoft.Win32.RegistryKey subkey = key.OpenSubKey(@"SOFTWARE\Swyx\VisualGroups", Microsoft.Win32.RegistryKeyPermissionCheck.ReadSubTree);
            object oinsp = subkey.GetValue("installationpath", string.Empty);
            installationPath = oinsp.ToString();
            subkey.Close();
            key.Close();
        }
        catch (Exception ex)
        {
            messageString = string.Format("Error in getting registryvalue installationpath error {0}", ex.Message);
            VGglobal.global_log_to_file("admin", messageString, 1039, 0);
        }

        return installationPath;
    }
    /// <summary>
    /// Renames the user whose id is curuserid to queuename, using a LibManager the caller has
    /// already configured and will dispose. Returns 0 on success, also when the filter finds no
    /// user, -4 when the exception text reports a unique key violation, and -6 for any other
    /// exception; errormessage is set only on failure.
    /// </summary>
    static int swyx_currentqueueuser_newname_static(SWConfigDataClientLib.LibManager libManager, string queuename, ref string errormessage, int curuserid)
    {
        int pos = 1000;
        int retcd = 0;

        try
        {
            pos = 1001;

            pos = 1008;
            SWConfigDataClientLib.Proxies.Users.UserEnum userEnum = libManager.GetUserEnum();
            VGglobal.global_log_to_file("admin", string.Format("Execute for swyxusernumber: {0} to swyxname {1}", curuserid, queuename), 83, 4);
            // The filter restricts PrimaryCollection to the single id, so the loop renames at most
            // the matching entries.
            userEnum.ExecuteIDFilter(curuserid);
            
            foreach (SWConfigDataClientLib.Proxies.Users.UserEntry usr in userEnum.PrimaryCollection)
            {
                VGglobal.global_log_to_file("admin", string.Format("Updating: {0} {1} to {2}", usr.UserID, usr.Name, queuename), 83, 4);
                usr.Name = queuename;
                usr.Update(true);
            }
        }
        catch (Exception ex)
        {
            errormessage = string.Format("Error in swyx_currentqueueuser_newname {0}.", ex.Message);
            VGglobal.global_log_to_file("admin", string.Format ("{2} Error in swyx_currentqueueuser_newname {1}: {0}", ex.Message, queuename, pos), 82, 0);
            // The duplicate case is detected by searching the exception message text, so it relies
            // on that wording being present.
            if (ex.Message.IndexOf("Violation of UNIQUE KEY constraint") >= 0)
            {
                retcd = -4;
            }
            else
            {
                retcd = -6;
            }
        }

        VGglobal.global_log_to_file("admin", string.Format("Returning from swyx_currentqueueuser_newname: {0}", retcd), 83, 4);
        return retcd;
    }

    /// <summary>
    /// Stores the queue chosen for a user and the global report URL in the central configuration,
    /// signing in with the name and password held in the current session. Any failure, including a
    /// missing HttpContext or session, is only logged; the caller gets no signal.
    /// </summary>
    static void write_queuevars_to_cds_static(int curuserid, int curqueueid)
    {
        try
        {
            using (LibManager libManager = new LibManager())
            {
                libManager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.UserAccount;
                libManager.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");

                libManager.Username = Convert.ToString(System.Web.HttpContext.Current.Session["username"]);
                libManager.Password = Convert.ToString(System.Web.HttpContext.Current.Session["password"]);

                SWConfigDataClientLib.Proxies.GlobalConfig.GlobalConfigItems gli = libManager.GetGlobalConfigItems();
                // For curuserid 12 and curqueueid 3 the call receives "VisualGroups", "Userid-12",
                // "Queueid" and "3", so each user has an item of their own.
                gli.WriteGlobalConfigItem("VisualGroups", string.Format("Userid-{0}", curuserid), "Queueid", string.Format("{0}", curqueueid));
                // The datasource comes from the registry on each call; if that read fails the URL
                // ends in "datasource=" with nothing after it.
                gli.WriteGlobalConfigItem("VisualGroups", "Global", "URL", string.Format("http://localhost/visualgroups/ecrvg.aspx?datasource={0}", getdatasourcefromregistry_static()));
            }
        }
        catch (Exception ex)
        {
            string messageString = string.Format("Error writing to cds {0}", ex.Message, 0);
            VGglobal.global_log_to_file("admin", messageString, 10412, 0);
        }
    }

    /// <summary>
    /// Reads the datasource value from the same registry key as the installation path, returning an
    /// empty string on any failure. pos records the last step reached: a logged pos of 3 means
    /// OpenSubKey returned null, so the subkey does not exist.
    /// </summary>
    static string getdatasourcefromregistry_static()
    {
        string messageString = null;
        long pos = 0;
        string installationPath = string.Empty;

        try
        {
            pos = 1;
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine;
            pos = 2;
            Microsoft.Win32.RegistryKey subkey = key.OpenSubKey(@"SOFTWARE\Swyx\VisualGroups", Microsoft.Win32.RegistryKeyPermissionCheck.ReadSubTree);
            pos = 3;
            object oinsp = subkey.GetValue("datasource", string.Empty);
            pos = 4;
            installationPath = oinsp.ToString();
            pos = 5;
            subkey.Close();
            pos = 6;
            key.Close();
            pos = 7;
        }
        catch (Exception ex)
        {
            messageString = string.Format("Error in getting registryvalue queuegeneralcon pos {0} error {1}", pos, ex.Message);
            VGglobal.global_log_to_file("admin", messageString, 1039, 0);
        }

        return installationPath;
    }

    /// <summary>
    /// Lets client script append a message to the same admin log the server methods use.
    /// </summary>
    [WebMethod]
    public static void log_to_file(string message)
    {
        VGglobal.global_log_to_file("admin", message, 99999, 4);
    }

    /// <summary>
    /// Builds a JSON string of periods the user can request for a report, stepping back from today
    /// to the earliest queue start time of the queues linked to the report. The first entry always
    /// has value -1; without any queue data the only entry has value -2. On an exception the
    /// current value of msg is returned, which may be its initial text or partly built JSON.
    /// </summary>
    [WebMethod]
    public static string gettimeframes(int reportid)
    {
        string msg = "Friday 17 November 2019";
        DateTime mindate;
        DateTime nu = DateTime.Now;
        int freqtype = 0;
        int total = 1;
        string sqlselect = string.Empty;

        VGglobal.global_log_to_file("admin", string.Format("gettimeframes for reportid {0}", reportid), 99999, 4);
        try
        {
            string conString = VGglobal.get_registry_generalconnectionstring("admin");

            using (SqlConnection con = new SqlConnection(conString))
            {
                con.Open();

                // With no matching rows isnull substitutes a date two years ahead, which the year
                // comparison below treats as no data.
                sqlselect = string.Format("SELECT isnull(min(starttime), dateadd(year, 2, getdate())) from svg_ta_queue where queuenameid in (select queuenameid from svg_ta_reportqueues where reportid = {0})", reportid);
                VGglobal.global_log_to_file("admin", sqlselect, 99999, 4);

                using (SqlCommand cmd = new SqlCommand(sqlselect, con))
                {
                    mindate = Convert.ToDateTime(cmd.ExecuteScalar());
                }
                VGglobal.global_log_to_file("admin", string.Format("mindate for reportid {0} : {1}", reportid, mindate), 99999, 4);

                // A mindate in a later year than now, the fallback included, produces the single
                // -2 entry.
                if (mindate.Year > nu.Year)
                {
                    msg = string.Format("{{\"timeframes\":[{{\"text\":\"{0}\",\"value\":\"-2\"}}],\"count\":\"1\"}}", get_tekst_static(406));
                }
                else
                {
                    sqlselect = string.Format("SELECT frequencytype  from svg_ta_reportdefinitions where reportid = {0} ", reportid);
                    VGglobal.global_log_to_file("admin", sqlselect, 99999, 4);

                    using (SqlCommand cmd = new SqlCommand(sqlselect, con))
                    {
                        freqtype = Convert.ToInt32(cmd.ExecuteScalar());
                    }

                    DateTime current = nu;
                    DateTime first = nu;

                    if (freqtype == 0)
                    {   // aantal dagen terug
                        // Moves the time to noon while keeping minutes and seconds, e.g. 08:45
                        // becomes 12:45, so later day arithmetic never lands near midnight.
                        current = nu.AddHours(12 - nu.Hour);
                        first = current;
                    }
                    if (freqtype == 1)
                    {   // aantal weken terug
                        // DayOfWeek counts Sunday as 0, so a Wednesday (3) is moved forward 4 days
                        // to Sunday and a Sunday stays put; first is the Sunday seven days
                        // earlier.
                        current = nu.AddHours(12 - nu.Hour).AddDays(Convert.ToDouble(nu.DayOfWeek > 0 ? 7 - (int)nu.DayOfWeek : 0));
                        first = current.AddDays(-7);
                    }
                    if (freqtype == 4)
                    {   // aantal maanden terug
                        // current becomes the last day of this month at noon and first goes back
                        // daysInMonth - 1 days to day 1; on day 12 of a 30-day month that is +18
                        // to day 30, then -29 to day 1.
                        current = nu.AddHours(12 - nu.Hour).AddDays(System.DateTime.DaysInMonth(nu.Year, nu.Month) - nu.Day);
                        first = current.AddDays((DateTime.DaysInMonth(nu.Year, nu.Month) - 1) * -1);
                    }

                    // total starts at 1 to count this -1 entry, and each loop pass adds one, so
                    // count equals the number of entries.
                    msg = string.Format("{{\"timeframes\":[{{\"text\":\"{0}\",\"value\":\"-1\"}}", get_tekst_static(405));

                    while (true)
                    {
                        total++;
                        if (freqtype == 0)
                        {
                            // Day and month are written without zero padding, e.g. day 5 of month
                            // 3 gives "5-3-" followed by the year; text and value carry the same
                            // string.
                            msg = msg + string.Format(",{{\"text\":\"{0}-{1}-{2}\",\"value\":\"{0}-{1}-{2}\"}}", first.Day, first.Month, first.Year);
                        }
                        if (freqtype == 1 || freqtype == 4)
                        {
                            msg = msg + string.Format(",{{\"text\":\"{0}-{1}-{2} - {3}-{4}-{5}\",\"value\": \"{0}-{1}-{2} - {3}-{4}-{5}\"}}", first.Day, first.Month, first.Year, current.Day, current.Month, current.Year);
                        }

                        if (freqtype == 0)
                        {
                            // dagen teruggaan
                            current = current.AddDays(-1);
                            first = first.AddDays(-1);
                        }
                        if (freqtype == 1)
                        {
                            // weken teruggaan
                            current = current.AddDays(-7);
                            first = first.AddDays(-7);
                        }
                        if (freqtype == 4)
                        {
                            // maanden teruggaan
                            current = current.AddMonths(-1);
                            current = current.AddDays(DateTime.DaysInMonth(current.Year, current.Month) - current.Day);
                            // first stays on day 1, which every month has, so no correction is
                            // needed.
                            first = first.AddMonths(-1);
                        }

                        // The check runs after stepping back, so at least one period is always
                        // listed and the last listed period is the one whose noon end is at or
                        // after mindate.
                        if (current < mindate)
                        {
                            break;
                        }
                    }

                    msg = msg + string.Format("],\"count\":\"{0}\"}}", total);
                }
            }

            VGglobal.global_log_to_file("admin", string.Format("gettimeframes for reportid {0} -> mindate {1}", reportid, mindate), 99999, 4);
            VGglobal.global_log_to_file("admin", msg, 99999, 4);

            VGglobal.global_log_to_file("admin", string.Format("gettimeframes for reportid {0} -> mindate {1}", reportid, mindate), 99999, 4);
        }
        catch (Exception ex)
        {
            VGglobal.global_log_to_file("admin", string.Format("Error in gettimeframes {0}", ex.Message), 67, 4);
        }
        // The same msg is returned on success and after a caught exception.
        return msg;
    }

    /// <summary>
    /// Records a report request row with the chosen time value and replies "0:&lt;text&gt;" on
    /// success or "-1:&lt;text&gt;" on failure. The time value is passed as a parameter, with null
    /// turned into an empty string.
    /// </summary>
    [WebMethod]
    public static string requestreport(int reportid, string timevalue)
    {
        string sqlinsert = string.Empty;
        string msg = string.Empty;

        try
        {
            string conString = VGglobal.get_registry_generalconnectionstring("admin");

            using (SqlConnection con = new SqlConnection(conString))
            {
                con.Open();

                sqlinsert = string.Format("insert into svg_ta_reportrequests (reportid, request) values ('{0}', @request)",
                    reportid);
                VGglobal.global_log_to_file("admin", string.Format("requestreport: {0}", sqlinsert), 68, 4);
                VGglobal.global_log_to_file("admin", sqlinsert, 99999, 4);

                using (SqlCommand cmd = new SqlCommand(sqlinsert, con))
                {
                    cmd.Parameters.AddWithValue("@request", timevalue ?? string.Empty);
                    cmd.ExecuteNonQuery();
                }

                msg = string.Format("0:{0}", get_tekst_static(408));
            }
        }
        catch (Exception ex)
        {
            msg = string.Format("-1:{0}", get_tekst_static(409));
            VGglobal.global_log_to_file("admin", string.Format("Error in requestreport {0}", ex.Message), 67, 4);
        }

        return msg;
    }

    /// <summary>
    /// Parses a time typed on screen into hour and minute, accepting forms such as "7:05", "7 05",
    /// "7:05 pm" or "7 pm". Outputs are written only on success; false is returned for an empty
    /// string or any non-numeric token.
    /// </summary>
    static bool analyse_time_onscreen_static(string toanalyse, ref int selhour, ref int selminute)
    {
        int hour;
        int minute;

        hour = -1;
        minute = -1;

        try
        {
            if (toanalyse == string.Empty)
            {
                return false;
            }

            // Splitting on both ':' and space means "7:05 pm" yields tokens 7, 05 and pm; a double
            // space yields an empty token, Convert then throws, and the method returns false.
            string[] temp = toanalyse.Trim().Split(new char[] { ':', ' ' });

            foreach (string tmp in temp)
            {
                if (hour == -1)
                {
                    hour = Convert.ToInt32(tmp);
                    continue;
                }
                if (string.Compare(tmp, "pm", true) == 0 || string.Compare(tmp, "am", true) == 0)
                {
                    // hour % 12 maps 12 am to 0 and 12 pm to 12, and 7 pm to 19.
                    if (string.Compare(tmp, "pm", true) == 0) { hour = hour % 12 + 12; } else { hour = hour % 12; }
                    continue;
                }
                // Every remaining token is read as the minute, so the last one wins; with only an
                // hour given, minute stays -1.
                minute = Convert.ToInt32(tmp);
            }
            // The modulo keeps the hour in 0 to 23, e.g. "25:00" gives hour 1.
            selhour = hour % 24;
            selminute = minute;

            return true;
        }
        catch(Exception ex)
        {
            VGglobal.global_log_to_file("admin", string.Format ("Could not transform time {0} in Datetime error: {1}", toanalyse, ex.Message), 76, 0);
            return false;
        }
        
    }
    /// <summary>
    /// Returns the lowest existing SMTP configuration id on the caller's open connection, or
    /// creates a default configuration from the central mail settings and returns its new id with
    /// newone set to true. Settings that could not be read are left out of the insert, and 0 is
    /// returned if the first query fails.
    /// </summary>
    static int get_smtpsconfigurationid_static(SqlConnection con, ref bool newone)
    {
        string sqlupd;
        string fields;
        int rtid = 0;
        string smtpserver = string.Empty;
        int smtpport = 0;
        bool bmtpport = true;
        bool bMailServer = true;
        bool bSmtpAuthentication = true;
        bool bSmtpWithTls = true;
        bool bVoiceMailSenderAddress = true;

        bool bUseSMTPAuthentication = false;
        bool bTLS = false;

        bool bSMTPUser = true;
        string smtpuser = string.Empty;
        string voicemailsenderaddress = string.Empty;

        try
        {
            newone = false;

            // check smtpid
            sqlupd = "select case when min(smtpconfigurationid) is null then -1 else min(smtpconfigurationid) end from dbo.svg_ta_smtpconfigurations";
            using (SqlCommand cmd = new SqlCommand(sqlupd, con))
            {
                cmd.CommandType = CommandType.Text;
                rtid = Convert.ToInt32(cmd.ExecuteScalar());
            }

            // An existing configuration is reused as is; newone stays false.
            if (rtid > 0)
            {
                VGglobal.global_log_to_file("admin", string.Format("get_smtpsconfigurationid smtp id found = {0} ", rtid), 22, 4);
                return rtid;
            }
            //read from swyx information
            try
            {
                using (LibManager libManager = new LibManager())
                {
                    libManager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.UserAccount;
                    libManager.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");

                    libManager.Username = Convert.ToString(System.Web.HttpContext.Current.Session["username"]);
                    libManager.Password = Convert.ToString(System.Web.HttpContext.Current.Session["password"]);
                    SWConfigDataClientLib.Proxies.GlobalConfig.GlobalConfigEntry gle = libManager.GetGlobalConfigEntry();

                    // Each flag starts true and here takes the Is...Null result, so when the
                    // library call fails every flag stays true and only the name column is
                    // inserted.
                    bMailServer = gle.IsMailServerNull;
                    if (!bMailServer)
                    {
                        smtpserver = gle.MailServer;
                    }

                    bmtpport = gle.IsSmtpPortNull;
                    if (bmtpport)
                    {
                        smtpport = 0;
                    }
                    else
                    {
                        smtpport = gle.SmtpPort;
                    }

                    bSMTPUser = gle.IsSMTPUserNull;
                    if (!bSMTPUser)
                    {
                        smtpuser = gle.SMTPUser;
                    }

                    bSmtpAuthentication = gle.IsUseSMTPAuthenticationNull;
                    if (!bSmtpAuthentication)
                    {
                        bUseSMTPAuthentication = gle.UseSMTPAuthentication;
                    }
                    bSmtpWithTls = gle.IsSmtpWithTlsNull;
                    if (!bSmtpWithTls)
                    {
                        bTLS = gle.SmtpWithTls;
                    }
                    bVoiceMailSenderAddress = gle.IsVoiceMailSenderAddressNull;
                    if (!bVoiceMailSenderAddress)
                    {
                        voicemailsenderaddress = gle.VoiceMailSenderAddress;
                    }
                }
            }
            catch (Exception ex)
            {
                VGglobal.global_log_to_file("admin", string.Format("Error in retrieving SMTP information from Swyxware: {0}", ex.Message), 4581, 0);
            }
            
            // newone is set before the insert; if the insert throws, the method returns the -1
            // from the first query with newone already true.
            newone = true;
            sqlupd = "insert into svg_ta_smtpconfigurations ([name]";
            fields = string.Format("values ('default configuration'");
            if (!bMailServer)
            {
                sqlupd = sqlupd + ", [server]";
                fields = fields + string.Format (", '{0}'", smtpserver.Trim().Replace("'", "''"));
            }
            if (!bmtpport)
            {
                sqlupd = sqlupd + ", [port]";
                // The port is written as a quoted literal, e.g. '25', and left to the column type
                // to convert.
                fields = fields + string.Format(", '{0}'", smtpport);
            }
            if (!bSmtpAuthentication)
            {
                sqlupd = sqlupd + ", [authorisation]";
                // The authorisation value packs two bits: authentication times 2 plus TLS, so both
                // gives 3, authentication alone 2, TLS alone 1 and neither 0. TLS is counted only
                // when its own setting is present, and the column is added only when the
                // authentication setting is present.
                fields = fields + string.Format(", '{0}'", (bUseSMTPAuthentication ? 1 : 0) * 2 + (bTLS ? 1 : 0));
            }
            if (!bSMTPUser)
            {
                sqlupd = sqlupd + ", [username]";
                fields = fields + string.Format(", '{0}'", smtpuser.Trim().Replace("'", "''"));
            }
            if (!bVoiceMailSenderAddress)
            {
                sqlupd = sqlupd + ", [from]";
                fields = fields + string.Format(", '{0}'", voicemailsenderaddress.Trim().Replace("'", "''"));
            }
            // With only server and port known this yields insert into svg_ta_smtpconfigurations
            // ([name], [server], [port]) values ('default configuration', 'srv', '25').
            sqlupd = sqlupd + ") " + fields + ")";

            using (SqlCommand cmd = new SqlCommand(sqlupd, con))
            {
                cmd.CommandType = CommandType.Text;
                cmd.ExecuteNonQuery();
            }

            // Read on the same connection straight after the insert, so @@IDENTITY returns the id
            // of the new configuration row.
            sqlupd = string.Format("SELECT CAST(@@IDENTITY AS INT)");
            VGglobal.global_log_to_file("admin", sqlupd, 8888, 4);

            using (SqlCommand cmd = new SqlCommand(sqlupd, con))
            {
                rtid = Convert.ToInt32(cmd.ExecuteScalar());
            }
        }
        catch (Exception ex)
        {
            VGglobal.global_log_to_file("admin", string.Format("Error in creating smtp configuration: {0} ", ex.Message), 1039, 0);
        }
        VGglobal.global_log_to_file("admin", string.Format("get_smtpsconfigurationid smtp created with id  = {0} ", rtid), 22, 4);

        return rtid;
    }
}
