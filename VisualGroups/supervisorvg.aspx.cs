/*
 * Serves a supervisor web page through static page methods: login by password or by a stored
 * token, periodic polling for supervisor data, loading warnings and announcements, dismissing
 * warnings and editing queue membership. Both login paths create a fresh random token and save it
 * in the database through VGglobal.savesupervisortoken and in the session under "sutoken".
 * get_alldata later compares the two copies to detect that a later login has replaced the token.
 * Each login clears the session key "Secondssulast", so the first poll afterwards starts a new
 * 60-second check interval. Login results come back as "userid;json", with the JSON built by
 * get_supervisorinfo, and the methods catch their exceptions and log them through
 * VGglobal.global_log_to_file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;


/// <summary>
/// Page class whose instance does nothing on load; the work happens in static [WebMethod] members,
/// which share data only through the database and HttpContext.Current.Session.
/// </summary>
public class supervisorvg : System.Web.UI.Page
{
    /// <summary>
    /// Controls declared in the page markup and assigned by ASP.NET when the page is built.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    protected System.Web.UI.ScriptManager ScriptManager1;

    /// <summary>
    /// Nothing runs on load, and none of the static methods below depend on page instance state.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
    }


    /// <summary>
    /// Sends one field change for a queue to the stored procedure svg_sp_updatequeuenames, passing
    /// the field number with both an int and a string value. Errors are caught and logged, and the
    /// same fixed string is returned whether or not the procedure ran.
    /// </summary>
    [WebMethod]
    public static String update_server_queue(Int32 queuenameid, Int32 fieldnr, Int32 intvalue, String stringvalue)
    {
        String retVal = "testing";

        VGglobal.global_log_to_file("supervisor", "update_server_queue", 6499, 0);

        try
        {
            VGglobal.global_log_to_file("supervisor", String.Format("update_server_queue {0} {1} {2} {3}", queuenameid, fieldnr, intvalue, stringvalue), 3200, 0);


            String logstring = String.Format("update_server_queue queuenameid {0} - fieldnr  {1} - intvalue {2} - stringvalue {3}-", queuenameid, fieldnr, intvalue, stringvalue);
            log_to_file(logstring, 1);

            // The connection string is read on every call through VGglobal; the using blocks close
            // the command and connection even when ExecuteNonQuery throws into the catch below.
            String alarmconnectstring = VGglobal.get_registry_generalconnectionstring("supervisor");
            using (SqlConnection queueconnect = new SqlConnection(alarmconnectstring))
            {
                queueconnect.Open();
                using (SqlCommand slqiquecmd = new SqlCommand("svg_sp_updatequeuenames", queueconnect))
                {
                    slqiquecmd.CommandType = System.Data.CommandType.StoredProcedure;

                    // inparams
                    slqiquecmd.Parameters.AddWithValue("@queuenameid", queuenameid);
                    // AddWithValue infers a type from the argument, and the index-based lines that
                    // follow then set the exact SQL type and direction, so the order of the Add
                    // calls must match the indices 0 to 4 used here.
                    slqiquecmd.Parameters[0].SqlDbType = SqlDbType.Int;
                    slqiquecmd.Parameters[0].Direction = System.Data.ParameterDirection.Input;

                    slqiquecmd.Parameters.AddWithValue("@fieldnr", fieldnr);
                    slqiquecmd.Parameters[1].SqlDbType = SqlDbType.Int;
                    slqiquecmd.Parameters[1].Direction = System.Data.ParameterDirection.Input;

                    slqiquecmd.Parameters.AddWithValue("@varcharvalue", stringvalue);
                    // With Size 255 on a VarChar input, a longer stringvalue is cut to 255
                    // characters when it is sent.
                    slqiquecmd.Parameters[2].SqlDbType = SqlDbType.VarChar;
                    slqiquecmd.Parameters[2].Size = 255;
                    slqiquecmd.Parameters[2].Direction = System.Data.ParameterDirection.Input;

                    slqiquecmd.Parameters.AddWithValue("@intvalue", intvalue);
                    slqiquecmd.Parameters[3].SqlDbType = SqlDbType.Int;
                    slqiquecmd.Parameters[3].Direction = System.Data.ParameterDirection.Input;


                    // output
                    slqiquecmd.Parameters.AddWithValue("@returnval", "");
                    // The output parameter is given an Int type so the procedure can write it, but
                    // its Value is not read after execution.
                    slqiquecmd.Parameters[4].SqlDbType = SqlDbType.Int;
                    slqiquecmd.Parameters[4].Direction = System.Data.ParameterDirection.Output;



                    slqiquecmd.ExecuteNonQuery();
                }
            }

            VGglobal.global_log_to_file("supervisor", "update_server_queue after executing stored procedure", 6499, 0);



        }
        catch (Exception ex)
        {

            VGglobal.global_log_to_file("supervisor", String.Format("(Error in update_server_queue {0}", ex.Message), 3200, 0);
        }

        return retVal;

    }

    /// <summary>
    /// Wraps VGglobal.global_log_to_file with the fixed source "supervisor" and a fixed numeric id,
    /// so the other methods here can log a message at a chosen level with one call; as a
    /// [WebMethod] it can also be called from page script.
    /// </summary>
    [WebMethod]
    public static void log_to_file(String message, Int32 loglevel)
    {

        VGglobal.global_log_to_file("supervisor", message, 99999,loglevel);
    }






    /// <summary>
    /// Logs a supervisor in again from a token kept from an earlier login, and returns
    /// "userid;json". It checks that the user row holds a token, compares it with the client's
    /// token, and on a match loads name and avatar, replaces the token and builds the login JSON.
    /// It returns -1 with an empty JSON part when no token is stored or the tokens differ, -3 when
    /// an exception is caught, and otherwise the given userid with the full login JSON.
    /// </summary>
    [WebMethod]
    public static String serverlogin_via_token(String token, Int32 userid)
    {
        String jsonstring = String.Empty;
        String retVal = String.Empty;
        String avatar = string.Empty;
        String name = string.Empty;
        Int32 cc = 0;


        log_to_file(String.Format("Webmethod: serverlogin_via_token userid {0}, token {1}", userid, "***"),4);


        // Removing the last-check time means the next get_alldata call only records a new start
        // time instead of comparing tokens at once.
        HttpContext.Current.Session.Remove("Secondssulast");
        String alarmconnectstring = VGglobal.get_registry_generalconnectionstring("supervisor");
        string querystring = string.Empty;


        try
        {
            using (SqlConnection tconnect = new SqlConnection(alarmconnectstring))
            {
                tconnect.Open();


                // This count acts as a gate: a user without a stored token is rejected before any
                // token comparison.
                querystring = String.Format("select count(*) from svg_ta_users where userid = {0} and sutoken is not null",userid);
                VGglobal.global_log_to_file("supervisor", querystring, 55344, 4);
                
         

                using (SqlCommand returning = new SqlCommand(querystring, tconnect))
                {

                    cc = Convert.ToInt32(returning.ExecuteScalar());
                }
                VGglobal.global_log_to_file("supervisor", String.Format("Count = {0}", cc),155344,4);
                // No token row: return "-1;" early; the using block still disposes the open
                // connection on this return.
                if (cc == 0)
                {


                    userid = -1;
                    retVal = String.Format("{0};{1}", userid, jsonstring);
                    return retVal;
                }


  
           

            // Plain string equality between the stored token and the client's token decides the
            // login; the log entries written on a mismatch show both tokens only as ***.
            String dbtoken = VGglobal.getsupervisortoken("supervisor", tconnect, userid);
                if (dbtoken != token)
                {
                    VGglobal.global_log_to_file("supervisor", String.Format("Tokens are not the same!!!! for userid ", userid), 344, 4);
                    VGglobal.global_log_to_file("supervisor", String.Format("DBtoken: X{0}X", "***"), 344, 0);
                    VGglobal.global_log_to_file("supervisor", String.Format("clienttoken: X{0}X", "***"), 344, 0);



                    userid = -1;
                    retVal = String.Format("{0};{1}", userid, jsonstring);
                    return retVal;

                }

                VGglobal.global_log_to_file("supervisor", String.Format("Tokens are the same!!!! for userid ", userid), 344, 4);

                // isnull turns NULL name and avatar columns into empty strings, so the JSON fields
                // hold "" for users without them.
                querystring = String.Format("select isnull(name, '') from svg_ta_users where userid = {0}", userid);
                using (SqlCommand returning = new SqlCommand(querystring, tconnect))
                {
                    VGglobal.global_log_to_file("supervisor", querystring, 344, 4);
                    name = Convert.ToString(returning.ExecuteScalar());
                }

                querystring = String.Format("select isnull(avatar, '') from svg_ta_users where userid = {0}", userid);
                using (SqlCommand returning = new SqlCommand(querystring, tconnect))
                {
                    VGglobal.global_log_to_file("supervisor", querystring, 344, 4);
                    avatar = Convert.ToString(returning.ExecuteScalar());
                }


                // Each successful token login replaces the token in both the database and the
                // session. After that, a client holding the old token fails the comparison above,
                // and an older session polling get_alldata sees a different stored token.
                token = generate_tokenstring(tconnect);
                VGglobal.savesupervisortoken("supervisor", tconnect, userid, token);
                HttpContext.Current.Session["sutoken"] = token;



                // get_supervisorinfo fills jsonstring by ref; afterlogin=true adds name, avatar
                // and the new token to the JSON returned below.
                if (!get_supervisorinfo(userid, -1, ref jsonstring, true, name, avatar, token))
                {
                    VGglobal.global_log_to_file("supervisor", String.Format("Error getting supervisorinfo for {0} in loginstage", userid), 101, 1);
                }
                VGglobal.global_log_to_file("supervisor", String.Format("Token login is OK!!!! for userid ", userid), 344, 4);

            }

        }
        catch (Exception e1)
        {
             log_to_file(String.Format("Exception in  serverlogin_via_token: {0}", e1.Message), 1);

            userid = -3;
        }

        // Reached after success and after an exception. Only the logged copy has the token
        // replaced by ***; the returned string still carries the new token inside the JSON.
        retVal = String.Format("{0};{1}", userid, jsonstring);
        String logretVal = String.IsNullOrEmpty(token) ? retVal : retVal.Replace(token, "***");
        VGglobal.global_log_to_file("supervisor", String.Format("Resultstring {0} ", logretVal),22344,4);
        return retVal;
    }




    /// <summary>
    /// Logs in with user name and password and returns "userid;json". Credentials are checked by
    /// VGglobal.get_swyx_userid, and a positive result is an id matched against the swyxuserid
    /// column and then replaced by the userid of svg_ta_users. It returns -1 for failed
    /// credentials, -2 when the license or role checks fail, -3 on an exception, and otherwise the
    /// internal userid with login JSON from get_supervisorinfo.
    /// </summary>
    [WebMethod]
    public static String login_to_supervisor(String user, String password)
    {
        Int32 level = 0;

        Int32 userid = -1;
        String retVal = String.Empty;
        String avatar = string.Empty;
        String jsonstring = string.Empty;
        String token = string.Empty;
        level = 1;

        try
        {
            level = 2;
            log_to_file("in pagemethod login to supervisor", 4);



            HttpContext.Current.Session.Remove("Secondssulast");

            // The assignment inside the condition keeps the id from get_swyx_userid in userid for
            // the rest of this branch; any value of 0 or below leads to -1.
            if ((userid = VGglobal.get_swyx_userid("supervisor", user, password)) > 0)
            {

                bool nosisuper = false;
                Int32 cn = 0;
                Int32 cc = 0;
                Int32 cs = 0;
                Int32 cm = 0;
                // The counts are filled by ref. The branch below only continues when cm is above
                // 0, and cm is also the upper bound for cg further down.
                VGglobal.get_licenses_glob("supervisor", 3, userid, ref nosisuper, ref cn, ref cc, ref cs, ref cm, 3000);


                level = 4;
                if (cm > 0)
                {
                    String alarmconnectstring = VGglobal.get_registry_generalconnectionstring("supervisor");
                    using (SqlConnection tconnect = new SqlConnection(alarmconnectstring))
                    {
                        tconnect.Open();
                        String querystring = String.Empty;
                        // Counts user rows linked to this id with role above 1; when there are
                        // none the result is -2.
                        querystring = String.Format("select count(*) from svg_ta_users where swyxuserid = {0} and role > 1", userid);

                        Int32 cg = 0;
                        using (SqlCommand returning = new SqlCommand(querystring, tconnect))
                        {
                            VGglobal.global_log_to_file("supervisor", querystring, 344, 4);
                            cg = Convert.ToInt32(returning.ExecuteScalar());
                        }
                        if (cg == 0)
                        {
                            userid = -2;
                        }
                        else
                        {

                            level = 5;
                            // Example: cm = 3 and cg = 2 passes and the login goes on; cm = 3 and
                            // cg = 4 gives -2.
                            if (cg <= cm)
                            {



                                // From here on userid is the internal key used for the avatar
                                // query, the token and get_supervisorinfo. If several rows share
                                // the swyxuserid, ExecuteScalar returns the first column of the
                                // first row.
                                querystring = String.Format("select userid from svg_ta_users where swyxuserid = {0}", userid);

                                using (SqlCommand returning = new SqlCommand(querystring, tconnect))
                                {
                                    VGglobal.global_log_to_file("supervisor", querystring, 344, 4);
                                    userid = Convert.ToInt32(returning.ExecuteScalar());
                                }

                                querystring = String.Format("select isnull(avatar, '') from svg_ta_users where userid = {0}", userid);

                                using (SqlCommand returning = new SqlCommand(querystring, tconnect))
                                {
                                    VGglobal.global_log_to_file("supervisor", querystring, 344, 4);
                                    avatar = Convert.ToString(returning.ExecuteScalar());
                                }



                                

                                // A fresh token is saved to the database and the session, so
                                // get_alldata in any earlier session for this user will find a
                                // different stored token.
                                token = generate_tokenstring(tconnect);
                                VGglobal.savesupervisortoken("supervisor", tconnect, userid, token);
                                HttpContext.Current.Session["sutoken"] = token;


                            }
                            else
                            {
                                userid = -2;
                            }
                        }



                    }
                }

                
                else
                {
                    userid = -2;
                }

            }
            else
            {

                level = 6;
                userid = -1;
                level = 7;

            }


            level = 8;
            // Only a positive userid builds the JSON; -1 and -2 return with an empty JSON part,
            // for example "-2;".
            if (userid > 0)
            {
                // The typed user name is passed as the display name here, while the token login
                // passes the name column of svg_ta_users.
                if (!get_supervisorinfo(userid, -1, ref jsonstring, true, user, avatar, token))
                {
                    VGglobal.global_log_to_file("supervisor", String.Format("Error getting supervisorinfo for {0} in loginstage", userid), 101, 1);
                }

            }

        }
        catch (Exception e1)
        {
            log_to_file(String.Format("iException in  login to supervisor: {0}", e1.Message), 1);
            userid = -3;
        }

        // Same "userid;json" format as serverlogin_via_token, so both logins produce results of
        // one shape.
        retVal = String.Format("{0};{1}", userid, jsonstring);
        return retVal;
    }



    /// <summary>
    /// Polling method. At most once per 60 seconds per session it compares the session's token with
    /// the stored one, then returns either fresh supervisor JSON from get_supervisorinfo or an
    /// object with otherloggedin set to 1. The interval is tracked in the session as whole seconds
    /// counted from a fixed reference moment, stored as a string.
    /// </summary>
    [WebMethod]
    public static String get_alldata(Int32 userid, Int32 lastwarningid)
    {
        String retVal = string.Empty;

        bool onlyoneloggedin = true;

        // Convert.ToString of a missing session value gives an empty string, which marks the first
        // poll after a login.
        String lastsucheck = Convert.ToString(HttpContext.Current.Session["Secondssulast"]);

        // Only the difference between two readings matters, so any fixed reference moment works as
        // long as it does not change between polls.
        TimeSpan t = DateTime.UtcNow - new DateTime(2026, 1, 1);

        Int32 secondsSinceEpoch = (Int32)t.TotalSeconds;
        VGglobal.global_log_to_file("supervisor", String.Format("Checking license for {0}", userid), 101, 4);

        // First poll: record the time only; no token check is done, so the first check happens on
        // a poll more than 60 seconds later.
        if (lastsucheck == string.Empty)
        {
            VGglobal.global_log_to_file("supervisor", String.Format("Checking license for {0}, init date", userid), 101, 4);

         

            HttpContext.Current.Session["Secondssulast"] = Convert.ToString(secondsSinceEpoch);
        }
        else
        {


            Int32 lastsucheckconv = Convert.ToInt32(lastsucheck);
            // Example: stored 1000 and now 1061 gives 61 > 60, so the token is checked; now 1060
            // gives exactly 60 and no check is made.
            if ((secondsSinceEpoch - lastsucheckconv) > 60)
            {
                String connectstring = String.Empty;
                try
                {

   

                    String token = String.Empty;
                    connectstring = VGglobal.get_registry_generalconnectionstring("supervisor");
                    using (SqlConnection connection = new SqlConnection(connectstring))
                    {
                        connection.Open();


                         token = VGglobal.getsupervisortoken("supervisor", connection, userid);

                        // A different stored token means a later login, through either login
                        // method, has saved a new one, so this session is reported as replaced.
                        if (token != Convert.ToString(HttpContext.Current.Session["sutoken"]))
                        {
                            onlyoneloggedin = false;
                            VGglobal.global_log_to_file("supervisor", String.Format("Checking license for {0}, not valid", userid), 101, 4);
                        }
                        else
                        {
                            VGglobal.global_log_to_file("supervisor", String.Format("Checking license for {0}, VALID", userid), 101, 4);
                        }

                    }



                    // The time is updated only when the check ran without an exception, so after a
                    // failure the next poll checks again at once. onlyoneloggedin is local to this
                    // call, so a mismatch is reported only on the poll that performs the check.
                    HttpContext.Current.Session["Secondssulast"] = Convert.ToString(secondsSinceEpoch);
                }
                catch (Exception)
                {

                    VGglobal.global_log_to_file("supervisor", String.Format("Error in checking license for {0}", userid), 1001, 0);
                }
            }
        }
        

        // Token valid or not checked on this poll: build the regular JSON with afterlogin=false
        // and the lastwarningid passed in.
        if (onlyoneloggedin)
        {

            log_to_file("Get _all data: onlyoneloggedin = false", 4);

            if (!get_supervisorinfo(userid, lastwarningid, ref retVal, false, string.Empty, string.Empty, string.Empty))
            {
                VGglobal.global_log_to_file("supervisor", String.Format("Error getting supervisorinfo for {0}", userid), 101, 1);
            }


   

        }
        else
        {
            // Doubled braces in String.Format produce literal braces; for userid 7 the result is
            // {"supervisorid":"7","afterlogin":"2" , "otherloggedin": "1"}.
            retVal =  String.Format("{{\"supervisorid\":\"{0}\",\"afterlogin\":\"2\" , \"otherloggedin\": \"1\"}}", userid);
        }

        log_to_file(String.Format("Get _all data: {0}", retVal), 4);
        return retVal;
    }
















    /// <summary>
    /// Lists public announcement files through SWConfigDataClientLib, signing in with the account
    /// returned by VGglobal.get_swyxuserinfo, and returns them as {"announcements":[{"name" :
    /// "..."},...]}. iloop marks progress: 0 before the list call, 100 after it, and 120 once an
    /// entry is written. Its value goes into the log when an exception is caught.
    /// </summary>
    [WebMethod]
    public static String get_system_announcements()
    {
        StringBuilder retString = new StringBuilder("{\"announcements\":[");

        Int32 userid = 0;
        String userid1 = string.Empty;
        String password1 = string.Empty;
        Int32 iloop = 0;



        try
        {

            if (VGglobal.get_swyxuserinfo("supervisor", ref userid, ref userid1, ref password1, true))
            {

                using (SWConfigDataClientLib.LibManager libManager = new SWConfigDataClientLib.LibManager())
                {
                    // Server-level authentication uses the name and password filled in by
                    // get_swyxuserinfo; the web service base URL comes from
                    // VGglobal.get_registry_swyxadmin.
                    libManager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.ServerLevel;

                    libManager.Username = userid1;
                    libManager.Password = password1;

                    libManager.WSBaseUrl = VGglobal.get_registry_swyxadmin("supervisor");

                    SWConfigDataClientLib.Proxies.Files.FilesFacade facade = libManager.GetFilesFacade();
                    // Requests the file list with pattern "%" in Public scope and the
                    // Announcements category; the remaining arguments are passed as 0 and true.
                    SWConfigDataClientLib.Proxies.Files.FileListPrimaryCollection list = facade.GetFileList("%", SWConfigDataClientLib.Proxies.Files.FileScope.Public, SWConfigDataClientLib.Proxies.Files.PreDefinedFileCategory.Announcements, (int)0, true);
                    iloop = 100;
                    int icount = 0;

                    foreach (SWConfigDataClientLib.Proxies.Files.FileListEntry file in list)
                    {

                        // A comma goes before every entry except the first, so the entries stay
                        // separated inside the array.
                        if (icount > 0)
                        {
                            retString.Append(",");
                        }
                        retString.Append(String.Format("{{\"name\" : \"{0}\"}}", file.Name));
                        icount++;
                        iloop = 120;
                    }


                }




                // The array and object are closed here, after the list has been written.
                retString.Append("]}");
                VGglobal.global_log_to_file("supervisor", String.Format("(get_system_announcements(): {0}", retString), 2200, 4);
            }
        }
        catch (Exception e1)
        {
            // On any exception the partial output is dropped and an empty list object is returned
            // instead.
            retString = new StringBuilder("{announcements:[]}");
            VGglobal.global_log_to_file("supervisor", String.Format("(pos={1}Error in get_system_announcements() {0}", e1.Message, iloop), 1200, 0);
        }


        return retString.ToString();
    }




    /// <summary>
    /// Returns warnings not yet put in this supervisor's warning bin as
    /// {"contimeframe":...,"timeframe":...,"startid":...,"data":[...]}, with rows serialized by FOR
    /// JSON AUTO under the short aliases a to i. With startid 0 it loads a recent time window whose
    /// length shrinks while the count stays large; otherwise it loads only warnings with an id
    /// above startid. contimeframe and timeframe are echoed back and logged but do not change the
    /// query.
    /// </summary>
    [WebMethod]
    public static String get_serverwarnings_for_notcenter(Int32 supervisorid, Int32 contimeframe, Int32 timeframe, Int32 startid)
    {


        VGglobal.global_log_to_file("supervisor",
        String.Format("Starting get_serverwarnings_for_notcenterint supervisorid {0} , int contimeframe {1}, int timeframe {2},int startid{3}",
        supervisorid,
        contimeframe,
        timeframe,
        startid), 5000, 3);

        DateTime prewrite;





        string datestring = string.Empty;
        // These counters feed only the timing log at the end: rows read, the last counted warning
        // total, data queries run, and output length.
        Int32 metingen = 0;
        Int32 ecount = 0;
        Int32 execcount = 0;
        long wlen = 0;
        DateTime todate = DateTime.Now;
        DateTime today =DateTime.Now ;
        String sqlstring = string.Empty;


        // Opens the result object with the three echoed arguments; the data value is appended
        // after the query runs, and the closing brace is added at the end.
        StringBuilder final = new StringBuilder($"{{\"contimeframe\" : \"{contimeframe}\", \"timeframe\" : \"{timeframe}\",\"startid\" : \"{startid}\" , \"data\":");



        try
        {

            string strConnection = VGglobal.get_registry_generalconnectionstring("supervisor");
            
            
            using (SqlConnection con = new SqlConnection(strConnection))
            {
                con.Open();


                // The value 2 limits every count and the final query to queues listed for this
                // supervisor in svg_ta_supervisorqueues; any other value adds no queue filter.
                String queuequerystring = String.Format("Select supervisor_allqueues from[dbo].[svg_ta_users] where userid = {0}", supervisorid);
                Int32 supervisor_allqueues = 0;
                using (SqlCommand returning = new SqlCommand(queuequerystring, con))
                {
                    supervisor_allqueues = Convert.ToInt32(returning.ExecuteScalar()) ;
                }
                

                prewrite = DateTime.Now;
                

                // Initial load. The first count covers every matching warning since a fixed early
                // date; at or below 20000 the query uses the last 14 days set below. Above that it
                // tries 7 days (over 20000 goes on), then 5 days (over 10000 goes on), then 3 days
                // (over 10000 goes on), and finally 2 days, which is used whatever its count.
                // Example: 50000 in total, 25000 in 7 days and 8000 in 5 days gives a 5-day
                // window.
                if (startid == 0)
                {
                  

                    
                    today = DateTime.Now;
                    todate = today.AddDays(-14);

                    // Only a copy of the connection string with the password replaced by *** is
                    // logged.
                    SqlConnectionStringBuilder logbuilder = new SqlConnectionStringBuilder(strConnection);
                    if (!String.IsNullOrEmpty(logbuilder.Password))
                    {
                        logbuilder.Password = "***";
                    }
                    VGglobal.global_log_to_file("supervisor", String.Format("Starting creating with connectstring {0}",logbuilder.ConnectionString), 6003, 4);

                    // A warning is kept when it has no bin row (supervisorid null after the left
                    // join), or when its bin row belongs to another supervisor and no bin row
                    // exists for this one. Warnings this supervisor has put in the bin through
                    // remove_serverwarning_for_supervisor are left out. {1:00} and {2:00} pad
                    // month and day to two digits; for example, month 3 and day 7 give -03-07.
                    sqlstring = String.Format("SELECT count(*)      FROM [dbo].[svg_ta_warnings] left join [dbo].[svg_ta_warningbin] on [dbo].[svg_ta_warnings].[warningid] = [dbo].[svg_ta_warningbin].[warningid] where (supervisorid is null or (supervisorid <> {3} and (select count(*) from svg_ta_warningbin where supervisorid = {3} and [warningid] = [dbo].[svg_ta_warnings].[warningid]) = 0))  and  ([dbo].[svg_ta_warnings].[logdate] >= '{0}-{1:00}-{2:00}T00:00:00.000Z')", 2000, 1, 1, supervisorid);
                    if (supervisor_allqueues == 2)
                    {
                        sqlstring += String.Format(" and queuenameid in (select queuenameid from svg_ta_supervisorqueues where supervisorid = {0})", supervisorid);
                    }
                    using (SqlCommand botCountCmd = new SqlCommand(sqlstring, con))
                    {

                        ecount = Convert.ToInt32(botCountCmd.ExecuteScalar());
                    }

                    VGglobal.global_log_to_file("supervisor", String.Format("Count = {0} on executestring XX{1}XX", ecount, sqlstring), 6003, 4);
                    // Each narrowing step recomputes todate from the current time and repeats the
                    // same filter, including the queue filter when supervisor_allqueues is 2.
                    if (ecount > 20000)
                    {


                       


                        today = DateTime.Now;
                        todate = today.AddDays(-7);
                        sqlstring = String.Format("SELECT count(*)      FROM [dbo].[svg_ta_warnings] left join [dbo].[svg_ta_warningbin] on [dbo].[svg_ta_warnings].[warningid] = [dbo].[svg_ta_warningbin].[warningid] where (supervisorid is null or (supervisorid <> {3} and (select count(*) from svg_ta_warningbin where supervisorid = {3} and [warningid] = [dbo].[svg_ta_warnings].[warningid]) = 0))  and  ([dbo].[svg_ta_warnings].[logdate] >= '{0}-{1:00}-{2:00}T00:00:00.000Z')", todate.Year, todate.Month, todate.Day, supervisorid);
                        if (supervisor_allqueues == 2)
                        {
                            sqlstring += String.Format(" and queuenameid in (select queuenameid from svg_ta_supervisorqueues where supervisorid = {0})", supervisorid);
                        }
                        using (SqlCommand botCountCmd = new SqlCommand(sqlstring, con))
                        {

                            ecount = Convert.ToInt32(botCountCmd.ExecuteScalar());
                        }

                        VGglobal.global_log_to_file("supervisor", String.Format("Count = {0} on executestring {1}", ecount, sqlstring), 6004, 4);
                        if (ecount > 20000)
                        {

                            today = DateTime.Now;
                            todate = today.AddDays(-5);
                            sqlstring = String.Format("SELECT count(*)      FROM [dbo].[svg_ta_warnings] left join [dbo].[svg_ta_warningbin] on [dbo].[svg_ta_warnings].[warningid] = [dbo].[svg_ta_warningbin].[warningid] where (supervisorid is null or (supervisorid <> {3} and (select count(*) from svg_ta_warningbin where supervisorid = {3} and [warningid] = [dbo].[svg_ta_warnings].[warningid]) = 0))  and  ([dbo].[svg_ta_warnings].[logdate] >= '{0}-{1:00}-{2:00}T00:00:00.000Z')", todate.Year, todate.Month, todate.Day, supervisorid);
                            if (supervisor_allqueues == 2)
                            {
                                sqlstring += String.Format(" and queuenameid in (select queuenameid from svg_ta_supervisorqueues where supervisorid = {0})", supervisorid);
                            }
                            using (SqlCommand botCountCmd = new SqlCommand(sqlstring, con))
                            {

                                ecount = Convert.ToInt32(botCountCmd.ExecuteScalar());
                            }

                            VGglobal.global_log_to_file("supervisor", String.Format("Count = {0} on executestring {1}", ecount, sqlstring), 6005, 4);

                            // The threshold drops from 20000 to 10000 for the 5-day and 3-day
                            // windows.
                            if (ecount > 10000)
                            {

                                today = DateTime.Now;
                                todate = today.AddDays(-3);
                                sqlstring = String.Format("SELECT count(*)      FROM [dbo].[svg_ta_warnings] left join [dbo].[svg_ta_warningbin] on [dbo].[svg_ta_warnings].[warningid] = [dbo].[svg_ta_warningbin].[warningid] where (supervisorid is null or (supervisorid <> {3} and (select count(*) from svg_ta_warningbin where supervisorid = {3} and [warningid] = [dbo].[svg_ta_warnings].[warningid]) = 0))  and  ([dbo].[svg_ta_warnings].[logdate] >= '{0}-{1:00}-{2:00}T00:00:00.000Z')", todate.Year, todate.Month, todate.Day, supervisorid);
                                if (supervisor_allqueues == 2)
                                {
                                    sqlstring += String.Format(" and queuenameid in (select queuenameid from svg_ta_supervisorqueues where supervisorid = {0})", supervisorid);
                                }

                                using (SqlCommand botCountCmd = new SqlCommand(sqlstring, con))
                                {

                                    ecount = Convert.ToInt32(botCountCmd.ExecuteScalar());
                                }

                                VGglobal.global_log_to_file("supervisor", String.Format("Count = {0} on executestring {1}", ecount, sqlstring), 6010, 4);
                            if (ecount > 10000)
                                {


                                    today = DateTime.Now;
                                    todate = today.AddDays(-2);
                                    // Last step: the 2-day window is used without comparing this
                                    // count to any threshold; the count only appears in the log
                                    // line below.
                                    sqlstring = String.Format("SELECT count(*)      FROM [dbo].[svg_ta_warnings] left join [dbo].[svg_ta_warningbin] on [dbo].[svg_ta_warnings].[warningid] = [dbo].[svg_ta_warningbin].[warningid] where (supervisorid is null or (supervisorid <> {3} and (select count(*) from svg_ta_warningbin where supervisorid = {3} and [warningid] = [dbo].[svg_ta_warnings].[warningid]) = 0))  and  ([dbo].[svg_ta_warnings].[logdate] >= '{0}-{1:00}-{2:00}T00:00:00.000Z')", todate.Year, todate.Month, todate.Day, supervisorid);
                                    if (supervisor_allqueues == 2)
                                    {
                                        sqlstring += String.Format(" and queuenameid in (select queuenameid from svg_ta_supervisorqueues where supervisorid = {0})", supervisorid);
                                    }

                                    using (SqlCommand botCountCmd = new SqlCommand(sqlstring, con))
                                    {

                                        ecount = Convert.ToInt32(botCountCmd.ExecuteScalar());
                                    }
                                }
                            }
                        }
                    }
                   
                    VGglobal.global_log_to_file("supervisor", String.Format("Going to send to the client Count = {0} on YMD {1}-{2}-{3}", ecount, todate.Year, todate.Month, todate.Day), 6020, 4);
                    // todate holds the window chosen above; the aliases a to i become the property
                    // names of each JSON row.
                    sqlstring = String.Format("SELECT [dbo].[svg_ta_warnings].[warningid] as a,isnull([dbo].[svg_ta_warnings].[queuenameid],0) as b,[type] as c,[warninglevel] as d,[warning_timeout] as e,[parameter] as f,[value] as g,[dbo].[svg_ta_warnings].[logdate] as h, isnull([dbo].[svg_ta_warnings].[userid],0) as i      FROM [dbo].[svg_ta_warnings] left join [dbo].[svg_ta_warningbin] on [dbo].[svg_ta_warnings].[warningid] = [dbo].[svg_ta_warningbin].[warningid] where (supervisorid is null or (supervisorid <> {3} and (select count(*) from svg_ta_warningbin where supervisorid = {3} and [warningid] = [dbo].[svg_ta_warnings].[warningid]) = 0))  and  ([dbo].[svg_ta_warnings].[logdate] >= '{0}-{1:00}-{2:00}T00:00:00.000Z')", todate.Year, todate.Month, todate.Day, supervisorid);

                }
                else
                {

                    // Incremental load: only warnings with warningid greater than startid pass,
                    // with no date limit.
                    sqlstring = String.Format("SELECT [dbo].[svg_ta_warnings].[warningid] as a,isnull([dbo].[svg_ta_warnings].[queuenameid],0) as b,[type] as c,[warninglevel] as d,[warning_timeout] as e,[parameter] as f,[value] as g,[dbo].[svg_ta_warnings].[logdate] as h , isnull([dbo].[svg_ta_warnings].[userid],0) as i     FROM [dbo].[svg_ta_warnings] left join [dbo].[svg_ta_warningbin] on [dbo].[svg_ta_warnings].[warningid] = [dbo].[svg_ta_warningbin].[warningid] where (supervisorid is null or (supervisorid <> {1} and (select count(*) from svg_ta_warningbin where supervisorid = {1} and [warningid] = [dbo].[svg_ta_warnings].[warningid]) = 0))  and  ([dbo].[svg_ta_warnings].[warningid] > {0})",startid,supervisorid);

                }


                if (supervisor_allqueues == 2)
                {
                    sqlstring += String.Format(" and queuenameid in (select queuenameid from svg_ta_supervisorqueues where supervisorid = {0})", supervisorid);
                }

                // FOR JSON AUTO makes SQL Server return the result as JSON text, split over
                // several rows of one column for large results; the loop below appends the pieces
                // in order.
                sqlstring += " FOR JSON AUTO";

                VGglobal.global_log_to_file("supervisor",String.Format("Production::timeformat {0} executestring {1}",timeframe, sqlstring), 5000, 3);
           
                    execcount++;
                
                using (SqlCommand cmd = new SqlCommand(sqlstring, con))
                {
                    cmd.CommandType = CommandType.Text;
                    SqlDataReader reader = cmd.ExecuteReader();
                    // When the reader yields no row at all, "[]" is written; a row whose value is
                    // NULL adds nothing.
                    if (reader.Read())
                    {
                        do
                        {


                            metingen++;

                            if (!reader.IsDBNull(0))
                            {
                                datestring = reader.GetString(0);
                            

                                final.Append(datestring);
                            }






                        } while (reader.Read());
                    }
                    else
                    {
                        final.Append("[]");
                    }
                    // wlen takes the builder length after the query, for the timing log only.
                    wlen += ((Int64)final.Length);
                    reader.Close();
                }
            }






            final.Append("}");
            // Adjacent array texts are merged into one array: "][" and "],[" become ",", so pieces
            // like [a][b] read as [a,b].
            final = final.Replace("][", ",");

            final = final.Replace("],[", ",");







            DateTime finalwrite = DateTime.Now;

            VGglobal.global_log_to_file("supervisor",
                         String.Format("routine ended in {0} s , cycles {1}, records {2} executionteller {3} datawritten {4} ", (finalwrite - prewrite).TotalSeconds, metingen, ecount, execcount, wlen),
                         5010, 3);





            prewrite = DateTime.Now;
            VGglobal.global_log_to_file("supervisor", String.Format("jsonstring before"), 5000, 4);

            // The whole JSON result is written to the log at level 4.
            VGglobal.global_log_to_file("supervisor", String.Format("{0}", final), 5000, 4);


            finalwrite = DateTime.Now;
            VGglobal.global_log_to_file("supervisor",
                         String.Format("writing routine ended in {0} ms , cycles {1}, records {2} ",
                         (finalwrite - prewrite).TotalMilliseconds, metingen, ecount),
                         5020, 3);

        }
        catch (Exception e)
        {


            // On an error the partially built object is still returned; only the log records the
            // message and the query text.
            VGglobal.global_log_to_file("supervisor", String.Format("Error in get_warnings {0}. Executestring {1}", e.Message, sqlstring), 5030, 0);
        }

        return final.ToString();
    }






    /// <summary>
    /// Changes one user's membership in a queue by building one SQL statement and running it. mode
    /// 0 with value -1 deletes the membership; mode 0 otherwise inserts a member with fixed
    /// defaults and value as priority, or updates the priority if the row exists; modes 1 and 2
    /// rewrite parts of the stored mode number. Returns "1:" or "0:" followed by the argument
    /// string. command is logged but does not affect which statement is built.
    /// </summary>
    [WebMethod]
    public static String server_change_user_queue(Int32 command, Int32 userid, Int32 queuenameid, Int32 mode, Int32 value)
    {

        log_to_file(String.Format("in pagemethod server_change_user_queue command {0}- userid {1}  queuenameid {2} value{3}-{4} ", command, userid, queuenameid, mode, value), 4);
        // Joins the five arguments with dashes; for example 3, 12, 4, 1, 1 gives "3-12-4-1-VG1",
        // which is also returned after the status code.
        String logstring = String.Format("{0}-{1}-{2}-{3}-VG{4}", command, userid, queuenameid, mode, value);
        log_to_file(logstring, 1);

        String retString = String.Empty;
        String sqlstring = string.Empty;
        Int32 level = 0;
        Int32 cint1 = 0;
        Int32 cint2 = 0;
        try
        {
            String connectstring = VGglobal.get_registry_generalconnectionstring("supervisor");

         
            level = 6;
            using (SqlConnection connect = new SqlConnection(connectstring))
            {
                connect.Open();

              
                
                if (mode == 0 && value == -1)
                {

                    sqlstring = String.Format("delete from [dbo].[svg_ta_queuemembers] where userid = {0} and queuenameid = {1}", userid, queuenameid);  
                    
                }
                else
                {

                    if (mode == 0)
                    {
                        // Chooses between insert and update by counting existing rows for this
                        // user and queue.
                        sqlstring = String.Format("select count(*) from svg_ta_queuemembers where userid = {0} and queuenameid = {1}", userid, queuenameid);
                        using (SqlCommand returning = new SqlCommand(sqlstring, connect))
                        {
                            cint1 = Convert.ToInt32(returning.ExecuteScalar());
                        }

                        if (cint1 == 0)
                        {
                            // New rows get fixed values for the criteria and display columns,
                            // value as priority, and NULL as skilldescription.
                            sqlstring = String.Format("insert into [dbo].[svg_ta_queuemembers] (userid, queuenameid, waitingnrcrit, waitingtimecrit, notifynrcrit, notifytimecrit, dashboard , missedcalls, priority, visualpriority, skilllevel, skilldescription)");
                            sqlstring += String.Format("VALUES ( {0} , {1}, 0 , 1 , 2 , 30, 1, 1, {2} , 5 , -1, NULL   )", userid, queuenameid, value);
                        }
                        else
                        {
                            sqlstring = String.Format("update [dbo].[svg_ta_queuemembers] set [priority] = {2}  where userid = {0} and queuenameid = {1}", userid, queuenameid, value);
                        }
                    }
                    else
                    {
                        // Modes 1 and 2 read the current mode first and treat it as two parts: the
                        // last two digits and the hundreds and above. With no matching row,
                        // ExecuteScalar gives null, which Convert.ToInt32 turns into 0.
                        sqlstring = String.Format("select mode from svg_ta_queuemembers where userid = {0} and queuenameid = {1}", userid, queuenameid);
                        using (SqlCommand returning = new SqlCommand(sqlstring, connect))
                        {
                            cint1 = Convert.ToInt32(returning.ExecuteScalar());
                        }
                        if (mode == 1)
                        {
                            // Keeps the hundreds and above and replaces the last two digits by
                            // value*2. Example: stored 305 and value 1 give 1*2 + 300 = 302.
                            cint2 = (value * 2) + ((cint1 / 100) * 100);
                            sqlstring = String.Format("update [dbo].[svg_ta_queuemembers] set [mode] = {2}  where userid = {0} and queuenameid = {1}", userid, queuenameid, cint2);

                        }
                        if (mode == 2)
                        {
                            // Replaces the hundreds part by value and keeps the last two digits.
                            // Example: stored 305 and value 4 give 400 + 5 = 405.
                            cint2 = (value * 100) + ((cint1 % 100));
                            sqlstring = String.Format("update [dbo].[svg_ta_queuemembers] set [mode] = {2}  where userid = {0} and queuenameid = {1}", userid, queuenameid, cint2);

                        }
                    }
                }


                // The statement is logged at level 1 before it runs, so a failure can be matched
                // to the statement that caused it.
                VGglobal.global_log_to_file("supervisor", sqlstring, 500, 1);
                using (SqlCommand insertedCmd = new SqlCommand(sqlstring, connect))
                {
                    insertedCmd.ExecuteNonQuery();
                }

            }
            level = 8;
            // Success code 1; the catch returns code 0 with the same argument string.
            retString = String.Format("{0}:{1}", 1, logstring);
            level = 9;

        }
        catch (Exception e)
        {
            VGglobal.global_log_to_file("supervisor", String.Format("(pos={1}Error in server_change_user_queue {0}", e.Message, level), 1200, 0);
             retString = String.Format("{0}:{1}", 0, logstring);
        }
        return retString;
    }


  
    /// <summary>
    /// Calls svg_sp_insertintowarningbin with the warning and supervisor ids; the warning query in
    /// get_serverwarnings_for_notcenter leaves out warnings that have a bin row for that
    /// supervisor. Nothing is returned, and errors are only logged.
    /// </summary>
    [WebMethod]
    public static void remove_serverwarning_for_supervisor(Int32 warningid, Int32 supervisorid)
    {
        try
        {
            String alarmconnectstring = VGglobal.get_registry_generalconnectionstring("supervisor");
            VGglobal.global_log_to_file("supervisor", String.Format("remove_serverwarning_for_supervisor warningid {0} supervisorid {1}", warningid, supervisorid), 1200, 0);
            using (SqlConnection warningconnect = new SqlConnection(alarmconnectstring))
            {
                warningconnect.Open();
                using (SqlCommand sqlalarmcmd = new SqlCommand("svg_sp_insertintowarningbin", warningconnect))
                {
                    sqlalarmcmd.CommandType = System.Data.CommandType.StoredProcedure;

                    // inparams
                    sqlalarmcmd.Parameters.AddWithValue("@warningid", warningid);
                    sqlalarmcmd.Parameters[0].SqlDbType = SqlDbType.Int;
                    sqlalarmcmd.Parameters[0].Direction = System.Data.ParameterDirection.Input;

                    sqlalarmcmd.Parameters.AddWithValue("@supervisorid", supervisorid);
                    sqlalarmcmd.Parameters[1].SqlDbType = SqlDbType.Int;
                    sqlalarmcmd.Parameters[1].Direction = System.Data.ParameterDirection.Input;



                    sqlalarmcmd.ExecuteNonQuery();
                }
            }

        }
        catch (Exception e)
        {
            VGglobal.global_log_to_file("supervisor", String.Format("Error in svg_sp_insertintowarningbin {0}", e.Message), 1200, 0);
        }
    }





    public static bool get_supervisorinfo(Int32 userid, Int32 lastwarningid, ref String jsonstring, bool afterlogin, String name, String avatar, String token)
    {

        bool retCode = true;


        try
        {
            String alarmconnectstring = VGglobal.get_registry_generalconnectionstring("supervisor");

            using (SqlConnection supervisorconnect = new SqlConnection(alarmconnectstring))
            {
                supervisorconnect.Open();
                using (SqlCommand sqlsupervisorcmd = new SqlCommand("svg_sp_supervisorinfo", supervisorconnect))
                {
                    sqlsupervisorcmd.CommandType = System.Data.CommandType.StoredProcedure;

                    // inparams
                    sqlsupervisorcmd.Parameters.AddWithValue("@supervisorid", userid);
                    sqlsupervisorcmd.Parameters[0].SqlDbType = SqlDbType.Int;
                    sqlsupervisorcmd.Parameters[0].Direction = System.Data.ParameterDirection.Input;

                    sqlsupervisorcmd.Parameters.AddWithValue("@lastwarningid", lastwarningid);
                    sqlsupervisorcmd.Parameters[1].SqlDbType = SqlDbType.Int;
                    sqlsupervisorcmd.Parameters[1].Direction = System.Data.ParameterDirection.Input;


                    // output
                    sqlsupervisorcmd.Parameters.AddWithValue("@refreshinmilliseconds", "");
                    sqlsupervisorcmd.Parameters[2].SqlDbType = SqlDbType.Int;
                    sqlsupervisorcmd.Parameters[2].Direction = System.Data.ParameterDirection.Output;

                    sqlsupervisorcmd.Parameters.AddWithValue("@subqueue", "");
                    sqlsupervisorcmd.Parameters[3].SqlDbType = SqlDbType.VarChar;
                    sqlsupervisorcmd.Parameters[3].Size = -1;
                    sqlsupervisorcmd.Parameters[3].Direction = System.Data.ParameterDirection.Output;

                  




                    sqlsupervisorcmd.ExecuteNonQuery();


                    Int32 refreshinmilliseconds;
                    if (sqlsupervisorcmd.Parameters[2] != null)
                    {
                        refreshinmilliseconds = Convert.ToInt32(sqlsupervisorcmd.Parameters[2].Value.ToString());
                    }
                    else
                    {
                        refreshinmilliseconds = 5000;

                    }




                    if (afterlogin)
                    {
                        // The placeholders are used out of order: {2} is the @subqueue text and
                        // goes last. Example: userid 7, refresh 5000 and @subqueue text ,"x":1
                        // give
                        // {"supervisorid":"7","refreshinmilliseconds":"5000","afterlogin":"1","name":"..","avatar":"..","token":".."
                        // ,"x":1} once the brace below is added.
                        jsonstring = String.Format("{{\"supervisorid\":\"{0}\",\"refreshinmilliseconds\":\"{1}\",\"afterlogin\":\"1\",\"name\":\"{3}\",\"avatar\":\"{4}\",\"token\":\"{5}\" {2}", userid, refreshinmilliseconds, sqlsupervisorcmd.Parameters[3].Value, name, avatar, token);
                    }
                    else
                    {
                        jsonstring = String.Format("{{\"supervisorid\":\"{0}\",\"refreshinmilliseconds\":\"{1}\",\"afterlogin\":\"0\" {2}", userid, refreshinmilliseconds, sqlsupervisorcmd.Parameters[3].Value);
                    }

                    jsonstring = jsonstring + "}";

                    String logstring = String.Format("Getting information for supervisor {0}:  {1}  ", sqlsupervisorcmd.Parameters[0].Value, jsonstring);

                    if (afterlogin)
                    {
                        // After a login the JSON holds the token, so only a copy with the token
                        // replaced by *** is logged.
                        String logjson = String.IsNullOrEmpty(token) ? jsonstring : jsonstring.Replace(token, "***");
                        logstring = String.Format("Getting information for supervisor {0}:  {1}  ", sqlsupervisorcmd.Parameters[0].Value, logjson);
                        VGglobal.global_log_to_file("supervisor", logstring, 200, 4);
                    }
                    else
                    {
                        VGglobal.global_log_to_file("supervisor", logstring, 200, 4);
                    }


                }
            }
        }
        catch (Exception e)
        {
            VGglobal.global_log_to_file("supervisor", String.Format("Error in svg_sp_supervisorinfo {0}", e.Message), 1200, 0);
            jsonstring = String.Format("{{\"errormessage\":\"{0}\"}}", e.Message);
        }

        return retCode;


    }

    /// <summary>
    /// Creates a new token from 96 bytes of a cryptographic random generator. Base64 turns them
    /// into 128 characters with no padding, since 96 is a multiple of 3, and UrlEncode then
    /// percent-escapes characters such as '+' and '/', so the final string is 128 characters or
    /// longer.
    /// </summary>
    private static string generate_tokenstring(SqlConnection con)
    {
  


        String retValue = string.Empty;

        using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
        {
            byte[] tokenData = new byte[96];
            rng.GetBytes(tokenData);

            retValue = HttpUtility.UrlEncode(Convert.ToBase64String(tokenData));

            return retValue;
        }
    }
}
