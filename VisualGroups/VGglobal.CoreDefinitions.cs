/*
 * Shared helpers and definitions for the VisualGroups web app. The enumerations and constants
 * cover admin menu numbers, queue jump times, languages and log levels. The static routines read
 * configuration from the registry and database, check a login against the Swyx web API, test the
 * Swyx server version, store and read an encrypted supervisor token and remap theme colours.
 * Several routines catch every exception, log it through global_log_to_file with a level from
 * Constants, and return a neutral value (0, false, an empty string) instead of throwing. Database
 * helpers either open their own connection from the registry connection string or use an open
 * connection that the caller passes in and keeps owning.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Data;
using System.IO;
using System.Collections.Specialized;
using System.Data.SqlClient;
using System.Drawing;
using System.Net;
using Microsoft.Win32;
using SWConfigDataClientLib;
using System.Web.Security;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Script.Serialization;
using SWConfigDataClientLib.Proxies.Admin;

/// <summary>
/// A DropDownList whose postback never changes its state. Returning false from LoadPostData without
/// calling the base skips applying the posted selection, so SelectedIndex keeps its view-state
/// value and SelectedIndexChanged is never raised.
/// </summary>
public class myDropdown : System.Web.UI.WebControls.DropDownList
{
    protected override bool LoadPostData(string postDataKey, NameValueCollection postCollection)
    {
        return false;
    }
}

public partial class VGglobal : Object
{
    /// <summary>
    /// Shape of the JSON body returned by the login endpoint in get_swyx_userid.
    /// JavaScriptSerializer fills the properties by name, and only UserId is read there.
    /// </summary>
    public class Licenseinfo
    {
        public string AccessToken { get; set; }
        public int UserId { get; set; }
        public string RefreshToken { get; set; }
    }

    protected static byte[] sql_entropy = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
    protected static byte[] cds_entropy = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
    protected static byte[] smtp_entropy = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
    protected static byte[] ldap_entropy = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
    protected static byte[] token_entropy = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

    //reserve array shouldbe max 16 bytes alway add new array afterwards
    protected static byte[] cds_entropy_reser = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
    protected static byte[] smtp_entropy_reser = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
    protected static byte[] ldap_entropy_reser = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
    protected static byte[] token_entropy_reser = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
    protected static byte[] coulance_entropy = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

    // log levels for global_log_to_file (a message is written when its level <= the module's level in the registry: 0 = errors, 4 = full trace)
    public const long DEBUG = 0;
    public const long EXTENSIVE = 4;
    public const long LOG_LEVEL_INCIDENT = 0;
    public const long LOG_LEVEL_TCPDEBUG = 4;
    public const long logging_log_detailed = 4;
    public const long logging_log_function_in = 4;
    public const long logging_log_function_in_called = 4;
    public enum bookmarkdebugtypes { BOOKMARK_DEBUG_LEVEL_0_ERRORS_EXCEPTIONS = 0, BOOKMARK_DEBUG_LEVEL_3_FUNCTION_INFOS = 3 }
    public enum log_level { ERROR = 0, DETAILED = 4 }
    public enum logserver { errorexit = 789 }

    // admin portal: list / edit / double panel types (the menu numbers of the admin page)
    public enum vgadmintypes { adminusers_vg = 3, adminqueues_vg = 4, adminreports_vg = 6, adminwallboards_vg = 9, adminusers_swyx = 11, admincallcats_vg = 14, adminskills_vg = 15, adminsupers_vg = 21, adminsupers_vgfromswyx = 31 }
    /// <summary>
    /// Shares its numbers with vgadmintypes, for example ADMIN_SKILLS and adminskills_vg are both
    /// 15 and ADMIN_SPECIALROLES and adminsupers_vg are both 21.
    /// </summary>
    public enum VG_admintype { ADMIN_USER = 3, ADMIN_ACDQUEUES = 4, ADMIN_REPORTS = 6, ADMIN_WALLBOARD = 9, ADMIN_CALLCATEGORIES = 14, ADMIN_SKILLS = 15, ADMIN_SPECIALROLES = 21 }
    public enum enum_admintype { agent = 1, userqueues = 3, usergroups = 4, pcuser = 11 }
    /// <summary>
    /// These query ids use the same numbers as adminusers_vg, adminreports_vg, adminwallboards_vg
    /// and adminsupers_vg (3, 6, 9 and 21).
    /// </summary>
    public const int gencallrouteid_query = 3;
    public const int genreportid_query = 6;
    public const int genwallboardid_query = 9;
    public const int gensupervisorid_query = 21;
    public const int enqueuecallstrategy3 = 3;
    // jump time of a queue member (svg_ta_queuemembers.mode / 100)
    public const int genjumptime_none = 0;
    public const int genjumptime_always = 1;
    public const int genjumptime_6sec = 2;
    public const int genjumptime_30sec = 3;
    public const int genjumptime_60sec = 4;
    public const int genjumptime_120sec = 5;
    public const int genjumptime_180sec = 6;
    public const int genjumptime_backtoqueue = 7;
    public enum languagetypes { German = 0, English = 1, Dutch = 2, French = 3, Italian = 4, Danish = 5 }
    public enum VG_licensetype { LICENSE_REPORTING = 3 }
    public enum VG_roletype { SWYX_SPEC_ROLE_LEADER = 2 }
    public enum VGTable { svg_ta_skills }

    /// <summary>
    /// Does one-time work per database. When the 'parallelcheckdone' setting still has a null
    /// value, it collects each active queue with callstrategy 5, stamps the setting so later calls
    /// skip the work, and then reruns the group-member status check for each collected queue.
    /// Independently, it reads the 'wallboardtrace' setting and, when that is at least
    /// TRACEAREA_TRACE (4), runs one more status check with the arguments shown.
    /// </summary>
    public static void check_parallel_alreadyexisting(string callingmodule)
    {
        // check parallel group check already done her to make sure it is always executed
        global_log_to_file(callingmodule, String.Format(@"Check parallel group check done"), 579, Constants.TRACEAREA_STANDARD);

        int checkparallelalreadydone = 0;
        // Stays 0 if anything before its read throws, which keeps the second try block from
        // running the trace check.
        int wallboardtrace = 0;
        SqlDataReader dr;
        int queuenameid, ignore_away;
        // Queue rows are buffered here so the status checks in the loop run only after the reader
        // and connection are closed.
        List<PARCHECK> checklist = new List<PARCHECK>();
        DateTime updatedate = System.DateTime.Now;
        string SQL = String.Empty;

        try
        {
            global_log_to_file(callingmodule, String.Format(@"check_parallel_alreadyexisting starting"), 179, Constants.TRACEAREA_STANDARD);

            // first check always if it needs to be excecuted
            SQL = String.Format(@"SELECT count(*) from svg_ta_globalsettings where settingname ='parallelcheckdone' and settingvalue is null");
            global_log_to_file("admin", SQL, 78888, Constants.TRACEAREA_STANDARD);
            SqlConnection con = new SqlConnection(VGglobal.get_registry_generalconnectionstring(callingmodule));
            // The using block disposes the connection even when a query throws, before the catch
            // logs the error.
            using (con)
            {
                con.Open();
                SqlCommand command;
                using (command = new SqlCommand(SQL, con))
                {
                    checkparallelalreadydone = Convert.ToInt32(command.ExecuteScalar());
                }
                // The one-time work runs only when exactly one null-valued 'parallelcheckdone' row
                // exists. Zero rows (already stamped or setting missing) and duplicate rows both
                // skip it.
                if (checkparallelalreadydone == 1)
                {
                    SQL = string.Format(@"select queuenameid,  ignore_away from svg_ta_queuenames where svg_ta_queuenames.active = 1 and svg_ta_queuenames.callstrategy = 5");
                    using (command = new SqlCommand(SQL, con))
                    {
                        dr = command.ExecuteReader();
                        // The first Read moves to row one and the do-while then handles each row,
                        // so an empty result adds nothing to the list.
                        if (dr.Read())
                        {
                            do
                            {
                                // Reset for each row so a NULL column yields 0 instead of the
                                // previous row's value.
                                queuenameid = 0;
                                ignore_away = 0;
                                if (!(dr.IsDBNull(0)))
                                {
                                    queuenameid = dr.GetInt32(0);
                                }

                                if (!(dr.IsDBNull(1)))
                                {
                                    // ignore_away is read as a bit column: true becomes 1, while
                                    // false or NULL stay 0.
                                    ignore_away = (dr.GetBoolean(1) == true) ? 1 : 0;
                                }

                                PARCHECK parcheck;
                                parcheck.queuenameid = queuenameid;
                                parcheck.ignore_away = ignore_away;
                                checklist.Add(parcheck);
                            }
                            while (dr.Read());
                        }
                        // The reader must be closed before the UPDATE below runs on the same
                        // connection. An open reader blocks further commands on that connection
                        // unless multiple active result sets are enabled.
                        dr.Close();
                    }
                    // set the value to done so it will not run anymore
                    SQL = string.Format(@"update svg_ta_globalsettings set settingvalue = '{0}-{1:00}-{2:00} {3:00}-{4:00}-{5:00}' where settingname = 'parallelcheckdone' and settingvalue is null", updatedate.Year, updatedate.Month, updatedate.Day, updatedate.Hour, updatedate.Minute, updatedate.Second);
                    // The stamp is written as year-month-day hour-minute-second with two-digit
                    // padding. The 'settingvalue is null' guard leaves a row unchanged if it was
                    // already stamped.
                    global_log_to_file("admin", SQL, 8888, Constants.TRACEAREA_STANDARD);
                    using (command = new SqlCommand(SQL, con))
                    {
                        command.ExecuteNonQuery();
                    }
                }
                else
                {
                    global_log_to_file(callingmodule, String.Format(@"check_parallel_alreadyexisting not necessary  already done"), 679, Constants.TRACEAREA_STANDARD);
                }

                // get the wallboard trace setting
                SQL = @"select isnull(settingvalue, '0') from [dbo].[svg_ta_globalsettings] where settingname = 'wallboardtrace'";
                global_log_to_file("admin", SQL, 8888, Constants.TRACEAREA_TRACE);
                using (command = new SqlCommand(SQL, con))
                {
                    // ExecuteScalar returns null when the setting row is missing, and
                    // Convert.ToInt32(null) gives 0. A non-numeric value throws and is logged by
                    // the catch.
                    wallboardtrace = Convert.ToInt32(command.ExecuteScalar());
                }
            } // using
            // Runs after the using block, so each status check works with the connection already
            // closed. An exception in one check skips the remaining queues and goes to the catch.
            if (checklist.Count>0) {
                for (int i = 0; i < checklist.Count; i++) {
                    global_log_to_file("admin", String.Format(@"check_parallel_alreadyexisting:  updating queuenameid {0} ignore_away {1}", checklist[i].queuenameid, checklist[i].ignore_away), 78888, Constants.TRACEAREA_STANDARD);
                    VGglobal.check_groupmembers_VisualGroups_Status(callingmodule, false, -1, checklist[i].queuenameid, 5, checklist[i].ignore_away, -1);
                } 
            }
            checklist.Clear();
        }
        catch (Exception e)
        {
            global_log_to_file(callingmodule, String.Format(@"Error in check_parallel_alreadyexisting: {0}", e.Message), 3479, Constants.TRACEAREA_ERROR);
            checklist.Clear();
        }
        // This is a separate try, so the wallboard trace check still runs when the one-time
        // parallel check failed, provided wallboardtrace was read before the failure.
        try
        {
            if (wallboardtrace >= Constants.TRACEAREA_TRACE)
            {
                VGglobal.check_groupmembers_VisualGroups_Status("admin", false, 0, -1, -1, -1, -1);
            }
        }
        catch (Exception e)
        {
            global_log_to_file(callingmodule, String.Format(@"Error in check_parallel_alreadyexisting wallboardtrace: {0}", e.Message), 3479, Constants.TRACEAREA_ERROR);
        }
    }

    public struct CHECKUSERS
    {
        public int userid;
        public int swyxuserid;
        public int ucstatus;
        public int persistentucstatus;
        public int vglogin;
    }

    /// <summary>
    /// One buffered queue row; ignore_away holds 0 or 1 taken from the bit column.
    /// </summary>
    public struct PARCHECK
    {
        public int queuenameid;
        public int ignore_away;
    }

    public struct VGUSERST
    {
        public int userid;
        public int swyxuserid;
        public bool waitingrec;
        public string name;
        public int parallelgroup;
    }
    public struct SWUSERST
    {
        public int swyxuserid;
    }


    /// <summary>
    /// Returns white when any channel is outside 0..255. For a css file name without 'Sw14', the
    /// colour passes through unchanged. Otherwise sixteen specific inputs, in four groups of four,
    /// are remapped onto four fixed colours: in each group the first goes to (215,171,255), the
    /// second to (172,150,255), the third to (121,23,248) and the fourth to (88,9,157). Any other
    /// input is kept.
    /// </summary>
    public static Color get_correct_color(int R, int G, int B, string cssfile)
    {
        Color swxColor = Color.White;

        if ((R >=0 && R <= 255) && (G >= 0 && G <= 255) && (B >= 0 && B <= 255))
        {
            if (cssfile.IndexOf("Sw14") < 0)
            {
                global_log_to_file("user", String.Format("No Swyx14 ({3}) : R {0} G {1} b {2} ", R, G, B, cssfile), 110, Constants.TRACEAREA_TRACE);
                swxColor = Color.FromArgb(R, G, B);
            } else {
                swxColor = Color.FromArgb(R, G, B);

            if ((R == 212) && (G == 29) && (B == 255)) swxColor = Color.FromArgb(215, 171, 255);
            if ((R == 164) && (G == 90) && (B == 236)) swxColor = Color.FromArgb(172, 150, 255);
            if ((R == 90) && (G == 96) && (B == 236)) swxColor = Color.FromArgb(121, 23, 248);
            if ((R == 95) && (G == 122) && (B == 255)) swxColor = Color.FromArgb(88, 9, 157);

            if ((R == 219) && (G == 95) && (B == 255)) swxColor = Color.FromArgb(215, 171, 255);
            if ((R == 184) && (G == 127) && (B == 240)) swxColor = Color.FromArgb(172, 150, 255);
            if ((R == 127) && (G == 131) && (B == 240)) swxColor = Color.FromArgb(121, 23, 248);
            if ((R == 130) && (G == 167) && (B == 255)) swxColor = Color.FromArgb(88, 9, 157);

            if ((R == 227) && (G == 130) && (B == 255)) swxColor = Color.FromArgb(215, 171, 255);
            if ((R == 204) && (G == 163) && (B == 244)) swxColor = Color.FromArgb(172, 150, 255);
            // Each test compares the original R, G, B rather than swxColor, so mappings never
            // chain. Input (172,150,255) ends as (121,23,248), even though (172,150,255) is itself
            // the output of other lines.
            if ((R == 172) && (G == 150) && (B == 255)) swxColor = Color.FromArgb(121, 23, 248);
            if ((R == 165) && (G == 192) && (B == 255)) swxColor = Color.FromArgb(88, 9, 157);

            if ((R == 235) && (G == 165) && (B == 255)) swxColor = Color.FromArgb(215, 171, 255);
            if ((R == 224) && (G == 200) && (B == 248)) swxColor = Color.FromArgb(172, 150, 255);
            if ((R == 200) && (G == 202) && (B == 248)) swxColor = Color.FromArgb(121, 23, 248);
            if ((R == 201) && (G == 217) && (B == 255)) swxColor = Color.FromArgb(88, 9, 157);
            
                // Both sides come from FromArgb, so this equality test only shows whether one of
                // the mappings above applied.
                if (swxColor != Color.FromArgb(R, G, B))
                {
                    global_log_to_file("user", String.Format("Swyx14 ({6}) transformation: R {0} G {1} b {2} to R {3} G {4} b {5} ", R, G, B, swxColor.R, swxColor.G, swxColor.B, cssfile), 111, Constants.TRACEAREA_TRACE);
                }
                else
                {
                    global_log_to_file("user", String.Format("Swyx14 ({3}) No transformation: R {0} G {1} b {2} ", R, G, B, cssfile), 112, Constants.TRACEAREA_TRACE);
                }
            }
        }
        return swxColor;
    }


    /// <summary>
    /// Resolves the server user id for a login. It posts the name and password as JSON to the
    /// configured endpoint followed by 'login' and reads UserId from the reply; 0 means rejected or
    /// failed.
    /// </summary>
    public static int get_swyx_userid(string callingmodule, string swyxusername, string swyxpassword)
    {
        int returnvalue = 0;
        try
        {
            // The X markers around the name make leading or trailing spaces visible in the log.
            global_log_to_file(callingmodule, String.Format(@"Check_swyx_userlogin: X{0}X", swyxusername), 9775, Constants.TRACEAREA_TRACE);
            var domain = VGglobal.get_registry_swyxapiuserdomain(callingmodule, false);
            // With a domain configured, a bare name gets that domain appended: name 'u' with
            // domain 'd' or '@d' becomes 'u@d'. A name that already carries a domain must belong
            // to the configured one, otherwise 0 is returned without contacting the server.
            if (domain.Trim().Length > 0)
            {
                if (!VGglobal.domain_already_in_username(swyxusername))
                {
                    if (domain.StartsWith("@")) swyxusername = swyxusername + domain;
                    else swyxusername = swyxusername + "@" + domain;
                } else
                {
                    if (VGglobal.username_not_in_domain(domain, swyxusername))
                    {
                        global_log_to_file(callingmodule, String.Format(@"Check_swyx_userlogin: username_not_in_domain user X{0}X domain X{1}X", swyxusername, domain), 9775, Constants.TRACEAREA_TRACE);
                        return 0;
                    }
                }
            }
            global_log_to_file(callingmodule, String.Format(@"Check_swyx_userlogin: after userdomaincheck X{0}X", swyxusername), 9775, Constants.TRACEAREA_TRACE);
            var endpoint = String.Format(@"{0}login", VGglobal.get_registry_swyxapiendpoint(callingmodule));
            global_log_to_file(callingmodule, String.Format(@"check_swyx_userlogin with {0}", endpoint), 772, Constants.TRACEAREA_TRACE);
            var httpWebRequest = (HttpWebRequest)WebRequest.Create(endpoint);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "POST";
            using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
            {
                string json = new JavaScriptSerializer().Serialize(new
                {
                    UserName = swyxusername,
                    Password = swyxpassword
                    
                }) ;

                streamWriter.Write(json);
                streamWriter.Flush();
                streamWriter.Close();
            }
            // GetResponse throws WebException for error statuses such as 401, so a refused login
            // reaches the outer catch and returns 0. The status check below accepts only 200 and
            // 202.
            var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();

            try
            {

                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    var sr = streamReader.ReadToEnd();
                    streamReader.Close();
                    // A body that does not deserialize into Licenseinfo throws here, and the
                    // result stays 0.
                    var licenseinfo = new JavaScriptSerializer().Deserialize<Licenseinfo>(sr);
                    global_log_to_file(callingmodule, string.Format("Response is {0}", httpResponse.StatusCode), 773, Constants.TRACEAREA_TRACE);
                    if ((httpResponse.StatusCode == HttpStatusCode.OK) || (httpResponse.StatusCode == HttpStatusCode.Accepted))
                    {
                        returnvalue = licenseinfo.UserId;
                    }
                }
            }
            finally
            {
                // Disposing the response releases its connection. The finally block does this even
                // when reading or deserializing fails.
                if (httpResponse != null) ((IDisposable)httpResponse).Dispose();
            }

        }
        catch (Exception e)
        {
            global_log_to_file(callingmodule, String.Format(@"Error in check_swyx_userlogin: {0}", e.Message), 9773, Constants.TRACEAREA_ERROR);
        }
        return returnvalue;
    }

    /// <summary>
    /// Decides whether the server version is at least 14.25.10675 by splitting m_sProdVersion on
    /// dots.
    /// </summary>
    public static bool swyxwareluacompliant(LibManager libManager)
    {
        Boolean retval = false;

        int index, index1, index2;
        int major = 0;
        int minor = 0;
        int patch = 0;
        int error;

        string version;

        // GetAdminFacade is called outside the try, so its exceptions reach the caller. Inside the
        // try, a non-numeric version part makes Convert.ToInt32 throw, which is logged and yields
        // false.
        AdminFacade objAdminFacade = libManager.GetAdminFacade();

        try
        {
            var _info = objAdminFacade.GetProductInfo(out error);

            version = _info.m_sProdVersion;
            // '14.25.10675.0' gives 14, 25 and 10675. Patch is read only when a third dot follows
            // it, so '14.25.10675' leaves patch 0, and a version without any dot leaves major 0.
            index = version.IndexOf(".");
            if (index >= 0)
            {
                major = Convert.ToInt32(version.Substring(0, index));
                index1 = version.IndexOf(".", index + 1);
                if (index1 >= 0)
                {
                    minor = Convert.ToInt32(version.Substring(index + 1, index1 - index - 1));
                    index2 = version.IndexOf(".", index1 + 1);
                    if (index2 >= 0) patch = Convert.ToInt32(version.Substring(index1 + 1, index2 - index1 - 1));
                }
            }

            global_log_to_file("admin", String.Format(" Swyx version {0} divided: {1}.{2}.{3}", version, major, minor, patch), 76, Constants.TRACEAREA_TRACE);

            if ((major == 14 && minor == 25 && patch >= 10675) || (major == 14 && minor > 25) || major>14)
            {
                retval = true;
            }
        }
        catch (Exception e)
        {
            global_log_to_file("admin", String.Format(@"Error in determining swyxware compliancy LUA: {0}", e.Message), 8888, Constants.TRACEAREA_ERROR);
        }
        global_log_to_file("admin", String.Format(" Swyx version LUA compliant {0}", retval), 76, Constants.TRACEAREA_TRACE);
        return retval;
    }

    /// <summary>
    /// Encrypts the token with encrypt_password using 3 and 12 and writes the bytes to
    /// svg_ta_users.sutoken for the user. con must already be open and stays open. The result stays
    /// true even when a step throws; the error is only logged.
    /// </summary>
    public static bool savesupervisortoken(string callingmodule, SqlConnection con, int userid, string token)
    {
        bool returnvalue = true;
        byte[] parpw = new byte[512];
        try
        {
            parpw = VGglobal.encrypt_password(callingmodule, con, token, 3, 12);
            /* execute statement on sqlserver */
            string SQL = @"update svg_ta_users set [sutoken] = @parpw where  [userid] = @userid";
            global_log_to_file(callingmodule, SQL, 443, Constants.TRACEAREA_TRACE);
            using (SqlCommand command = new SqlCommand(SQL, con))
            {
                command.CommandType = CommandType.Text;
                // An id with no matching row updates nothing and raises no error.
                command.Parameters.AddWithValue("@parpw", parpw);
                command.Parameters.AddWithValue("@userid", userid);
                command.ExecuteNonQuery();
            }
        }
        catch (Exception e)
        {
            global_log_to_file(callingmodule, String.Format(@"Error in savesupervisortoken {0}", e.Message), 8888, Constants.TRACEAREA_ERROR);
        }
        return returnvalue;
    }

    /// <summary>
    /// Reads sutoken and decrypts it with the same 3 and 12 arguments that savesupervisortoken uses
    /// to encrypt. Changing one side alone would leave stored tokens unreadable.
    /// </summary>
    public static string getsupervisortoken(string callingmodule, SqlConnection con, int userid)
    {
        string returnvalue = String.Empty;
        try
        {
            string SQL;
            byte[] parpw;

            SQL = @"select sutoken from svg_ta_users where userid = @userid";
            global_log_to_file(callingmodule, String.Format(@"Getsupervisortoken, executestring {0}", SQL), 8889, Constants.TRACEAREA_TRACE);
            using (SqlCommand command = new SqlCommand(SQL, con))
            {
                command.Parameters.AddWithValue("@userid", userid);
                // A NULL column comes back as DBNull, which makes the cast throw. A user without a
                // stored token therefore gets an empty string through the catch.
                parpw = (byte[])command.ExecuteScalar();
            }
            returnvalue = decrypt_password(callingmodule, con, parpw, 3, 12);
        }
        catch (Exception e)
        {
            returnvalue = string.Empty;
            global_log_to_file(callingmodule, String.Format(@"Error in getsupervisortoken {0}", e.Message), 8888, Constants.TRACEAREA_ERROR);
        }
        return returnvalue;
    }

    /// <summary>
    /// Always returns true, and callingmodule is not read.
    /// </summary>
    public static bool checklicense(string callingmodule)
    {
        return true;
    }

    /// <summary>
    /// Reads the 'datasource' value under HKLM\SOFTWARE\Swyx\VisualGroups. steps records progress
    /// for the error log: a missing key makes OpenSubKey return null, so GetValue throws at step 3.
    /// On any error the message is logged but an empty string is returned, because registryvalue,
    /// not returnvalue, is the result.
    /// </summary>
    public static string get_registry_datasource(string callingmodule)
    {
        string returnvalue;
        long steps = 0;
        string registryvalue = string.Empty;
        // get the datasource in the registry for the hardware key
        try
        {
            steps = 1;
            RegistryKey ourKey = Registry.LocalMachine;
            steps = 2;
            RegistryKey productKey = ourKey.OpenSubKey(@"SOFTWARE\Swyx\VisualGroups", RegistryKeyPermissionCheck.ReadSubTree);
            steps = 3;
            // The string.Empty default makes a missing value give an empty string rather than
            // null.
            returnvalue = (productKey.GetValue("datasource", string.Empty)).ToString();
            steps = 4;
            registryvalue = returnvalue;
            steps = 5;
            productKey.Close();
            steps = 6;
            ourKey.Close();
            steps = 7;
        }
        catch (Exception error)
        {
            returnvalue = string.Format(@"Error in getting registryvalue datasource pos {0} error {1}", steps, error.Message);
            global_log_to_file(callingmodule, returnvalue, 500, Constants.TRACEAREA_ERROR);
        }
        return registryvalue;
    }
}

// trace areas (log levels) of the VGglobal helpers
public class Constants
{
    /// <summary>
    /// TRACEAREA_TRACE (4) is also the threshold that check_parallel_alreadyexisting compares the
    /// wallboardtrace setting against.
    /// </summary>
    public const long TRACEAREA_ERROR = 0;
    public const long TRACEAREA_STANDARD = 3;
    public const long TRACEAREA_TRACE = 4;

    // reporting service: report frequency (svg_ta_reportdefinitions.frequencytype), its log levels, subscription type
    public enum freqtypeEnum { freqDag = 0, freqWeek = 1, freqXWeek = 2, freq4Week = 3, freqMaand = 4 }
    public enum logEnum { Information = 1, Insert = 3 }
    public enum subsEnum { eStandard = 0 }
}
