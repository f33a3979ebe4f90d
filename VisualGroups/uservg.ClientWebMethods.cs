/*
 * Implements a page's language helpers and its static page methods that client script calls to
 * push telephone and queue state into SQL Server. The language helpers re-read the request URL on
 * every call and look for a "language=" value. Each web method receives a delimited string `ana`,
 * reads numbered fields from it with getfielde, and opens its own connection using the "user"
 * connection string from VGglobal. It then runs one or more stored procedures. Failures are logged
 * through VGglobal.global_log_to_file rather than returned. insertcalldetails can pass its
 * still-open connection to determine_category, whose length-prefixed reply string goes back to the
 * client as the method's return value.
 */
using System;
using System.Web.Services;
using System.Security.Cryptography;
using System.Text;
using System.Data.SqlClient;

public partial class uservg : System.Web.UI.Page
{
    /// <summary>
    /// Finds "language=" anywhere in the full URL text, ignoring case, and looks only at the next
    /// two characters: 1 for English, 2 for German, 0 for anything else. It also returns 0 when the
    /// parameter is absent or fewer than two characters follow it, because Substring then throws
    /// and the catch returns a unchanged. For example "...?language=De-de" gives 2, and
    /// "language=en-US" gives 1, although get_tekst would not treat "EN-US" as English.
    /// </summary>
    public long get_language()
    {
        int sub;
        int a = 0;

        try
        {
            String s = System.Convert.ToString(Request.Url);
            // sub is the index of the "l", so adding 9 skips the nine characters of "language="
            // and lands on the value.
            if ((sub = s.IndexOf("language=", StringComparison.CurrentCultureIgnoreCase)) >= 0)
            {
                // Four labels per language cover every upper/lower-case mix of the two letters,
                // which makes this match case-insensitive without converting the string.
                switch (s.Substring(sub + 9, 2))
                {
                    case "en":
                    case "eN":
                    case "En":
                    case "EN":
                        {
                            a = 1;
                            break;
                        }
                    case "de":
                    case "dE":
                    case "De":
                    case "DE":
                        {
                            a = 2;
                            break;
                        }
                    default:
                        {
                            a = 0;
                            break;
                        }
                }
            }
            return (a);
        }
        catch (Exception)
        {
            return (a);
        }
    }

    /// <summary>
    /// Chooses between two branches on nr. Above MAXTEXT it returns a fixed "no text" message in
    /// the requested language. Otherwise it indexes the per-language arrays deutsch, dutch,
    /// francais, english and italiano with nr. It falls back to english for an unknown code, a
    /// missing parameter, or a value too short to cut.
    /// </summary>
    public string get_tekst( long nr )
    {
        int sub;
        string s;
        string tekst = String.Empty;

        if ( nr > MAXTEXT )
        {
            // This Dutch message is what the caller gets when the URL has no "language=" at all.
            // An unrecognised code instead reaches the default case and returns English.
            tekst = "Geen tekst";
            try
            {
                s = System.Convert.ToString(Request.Url);
                if ((sub = s.IndexOf("language=", StringComparison.CurrentCultureIgnoreCase)) >= 0)
                {
                    // Takes the five characters after "language=" and upper-cases them, so
                    // "language=en-gb" matches "EN-GB". With fewer than five characters left,
                    // Substring throws and the catch returns whatever tekst holds at that point.
                    s = s.Substring(sub + 9, 5).ToUpper();
                    switch (s)
                    {
                        case "NL-NL":
                            {
                                tekst = "Geen tekst";
                                break;
                            }
                        case "EN-GB":
                            {
                                tekst = "No text";
                                break;
                            }
                        case "DE-DE":
                            {
                                tekst = "Keine text";
                                break;
                            }
                        default:
                            return (tekst = "No text");
                    }
                }
                return (tekst);
            }
            catch (Exception)
            {
                return (tekst);
            }
        }
        else
        {
            try
            {
                s = System.Convert.ToString(Request.Url);
                if ((sub = s.IndexOf("language=", StringComparison.CurrentCultureIgnoreCase)) >= 0)
                {
                    // Same five-character culture code as above. Only this branch knows French and
                    // Italian; in the branch above they fall to the default "No text".
                    s = s.Substring(sub + 9, 5).ToUpper();
                    switch (s)
                    {
                        case "DE-DE":
                            return (deutsch[nr]);
                        case "NL-NL":
                            {
                                return (dutch[nr]);
                            }
                        case "FR-FR":
                            return (francais[nr]);
                        case "EN-GB":
                            return (english[nr]);
                        case "IT-IT":
                            return (italiano[nr]);
                        default:
                            return (english[nr]);
                    }
                }
                return (english[nr]);
            }
            catch (Exception ex)
            {
                // English is also the fallback when Substring throws because the URL ends less
                // than five characters after "language=".
                return (english[nr]);
            }
        }
    }

    /// <summary>
    /// Returns false for every code except "DE-DE", and false when Substring throws. When the URL
    /// has no "language=" parameter, b is never touched and keeps its initial true. Callers
    /// therefore get German both for "de-DE" and for a URL with no language value at all.
    /// </summary>
    public bool is_language_german()
    {
        int sub = 0;
        string s;
        bool b = true;

        try
        {
            s = System.Convert.ToString(Request.Url);
            if ((sub = s.IndexOf("language=", StringComparison.CurrentCultureIgnoreCase)) >= 0)
            {
                s = s.Substring(sub + 9, 5).ToUpper();
                switch (s)
                {
                    case "NL-NL":
                        b = false;
                        break;
                    case "EN-GB":
                        b = false;
                        break;
                    case "DE-DE":
                        b = true;
                        break;
                    default:
                        b = false;
                        break;
                }
            }
        }
        catch (Exception)
        {
            b = false;
        }
        return (b);
    }

    /// <summary>
    /// Page method with no return value. It derives a busy level from the odd-numbered fields of
    /// ana and checks an optional "&lt;follow&gt;" counter against the value stored in
    /// svg_ta_queuemembers. If the check passes, it writes the level through
    /// svg_sp_updateuserqueuebusystate. Every failure is logged and swallowed, so the client never
    /// learns whether the update happened.
    /// </summary>
    [WebMethod]
    public static void updatebusystatus(String ana, String useridstring)
    {
        try
        {
            long busystate = 0;
            int a;
            string fld;
            string query, sqlconnectionstring;
            long follow = -1;
            long follow_database = -1;
            long newfollow;
            long userid = -1;

            // A null, empty or non-numeric useridstring throws here, before any database work, and
            // ends in the outer catch with log code 52.
            userid = System.Convert.ToInt64(useridstring.Trim());
            sqlconnectionstring = VGglobal.get_registry_generalconnectionstring("user");
            // Reads up to ten entries at indexes a*2+1, that is 1, 3, …, 19, and stops at the
            // first empty field. "0" and "14" leave the level unchanged. Any other value raises it
            // to 1, and "3" sets 2 and ends the scan because nothing outranks it. Example: fields
            // "0", "5", "3" at 1, 3, 5 give 0, then 1, then 2 and break. No qualifying entry
            // leaves busystate 0.
            for (a = 0; a < 10; a++)
            {
                fld = getfielde(ana, a * 2 + 1);
                if (fld == String.Empty)
                    break;
                if ((fld != "0") && (fld != "14"))
                {
                    if (fld == "3")
                    {
                        busystate = 2;
                        break;                      // immediate busy   
                    }
                    busystate = 1;                  // busy
                }
            }

            using (SqlConnection sqlConnection1 = new SqlConnection(sqlconnectionstring))
            {
                sqlConnection1.Open();
                try
                {
                    // The follow value is everything after "<follow>" converted as Int32, so the
                    // tag must end ana. Any trailing text makes the conversion throw, and the
                    // catch then resets both values to -1, which lets the update through
                    // unconditionally.
                    if ((newfollow = ana.IndexOf("<follow>")) >= 0)
                    {
                        follow = System.Convert.ToInt32(ana.Substring(ana.IndexOf("<follow>") + 8));
                        // The query yields the stored follow, or -1 when the column is NULL. When
                        // the user has no row, ExecuteScalar returns null, Convert.ToInt32 turns
                        // that into 0, and any positive incoming follow then passes the gate
                        // below.
                        query = String.Format("select isnull(follow, -1) from svg_ta_queuemembers where userid = {0}", userid);
                        using (SqlCommand command = new SqlCommand(query, sqlConnection1))
                        {
                            follow_database = System.Convert.ToInt32(command.ExecuteScalar());
                        }
                        // A NULL stored value replaces the incoming follow with 1, whatever number
                        // ana carried.
                        if (follow_database == -1)
                            follow = 1;
                    }
                }
                catch (Exception)
                {
                    follow = -1;
                    follow_database = -1;
                }

                // Updates when no follow was supplied (-1) or when the incoming value is greater
                // than the stored one. It also updates when the incoming value is 20 or less and
                // the stored one is 9980 or more, so small values are accepted again once the
                // stored counter is that high. Examples: 12 over 10 updates; 8 over 10 is only
                // logged with code 51; 5 over 9985 updates; 100 over 9985 does not.
                if ((follow == -1) || (follow > follow_database) || ((follow <= 20) && (follow_database >= (9000 + 980))))
                {
                    try
                    {
                        using (SqlCommand storedProcedureCommand = new SqlCommand("svg_sp_updateuserqueuebusystate", sqlConnection1))
                        {
                            storedProcedureCommand.CommandType = System.Data.CommandType.StoredProcedure;

                            // Parameters are addressed by position, so Parameters[0..3] must stay
                            // in the same order as the AddWithValue calls. Reordering them would
                            // put the SqlDbType and Direction on the wrong parameter. The @result
                            // output is not read afterwards.
                            storedProcedureCommand.Parameters.AddWithValue("@userid", userid);
                            storedProcedureCommand.Parameters[0].SqlDbType = System.Data.SqlDbType.Int;
                            storedProcedureCommand.Parameters[0].Direction = System.Data.ParameterDirection.Input;

                            storedProcedureCommand.Parameters.AddWithValue("@busystatus", busystate);
                            storedProcedureCommand.Parameters[1].SqlDbType = System.Data.SqlDbType.Int;
                            storedProcedureCommand.Parameters[1].Direction = System.Data.ParameterDirection.Input;

                            // follow is -1 here when ana had no tag or its value failed to parse;
                            // that -1 is passed on to the procedure as is.
                            storedProcedureCommand.Parameters.AddWithValue("@follow", follow);
                            storedProcedureCommand.Parameters[2].SqlDbType = System.Data.SqlDbType.Int;
                            storedProcedureCommand.Parameters[2].Direction = System.Data.ParameterDirection.Input;

                            storedProcedureCommand.Parameters.AddWithValue("@result", "");
                            storedProcedureCommand.Parameters[3].SqlDbType = System.Data.SqlDbType.Int;
                            storedProcedureCommand.Parameters[3].Direction = System.Data.ParameterDirection.Output;
                            storedProcedureCommand.ExecuteNonQuery();
                        }
                    }
                    catch (Exception cmdex)
                    {
                        // Procedure errors are logged with code 50. The using block still closes
                        // the connection.
                        query = String.Format("Update busystatus svg_sp_updateuserqueuebusystate {0}", cmdex.Message);
                        VGglobal.global_log_to_file("user", query, 50, 0);
                    }
                }
                else
                {
                    query = String.Format("This busystate not updated!!!");
                    VGglobal.global_log_to_file("user", query, 51, 4);
                }
            }
        }
        catch (Exception ex)
        {
            VGglobal.global_log_to_file("user", String.Format("Update busystatus svg_sp_updateuserqueuebusystate {0}", ex.Message), 52, 0);
        }
    }

    /// <summary>
    /// Expects ana fields 0 to 12 describing one finished call, and branches on
    /// VGglobal.get_clientusercalllogging(). When that is false, it updates the call through
    /// svg_sp_updatefromusercalls with six call values plus the user. When true, it inserts a full
    /// record through svg_sp_insertintousercalls and may ask determine_category for a category
    /// prompt. The returned string is either that prompt or "0 no categoryquestion".
    /// </summary>
    [WebMethod]
    public static string insertcalldetails(String ana, String useridstring)
    {
        int error_handler = 100;
        string sqlconnectionstring;

        if (!VGglobal.get_clientusercalllogging())
        {
            try
            {
                // This path logs with code 67 and names svg_sp_updatefromusercalls; the other path
                // logs the same code without it.
                VGglobal.global_log_to_file("user", String.Format("insert call details {0} for userid {1} in svg_sp_updatefromusercalls section", ana, useridstring), 67, 4);

                sqlconnectionstring = VGglobal.get_registry_generalconnectionstring("user");
                // A blank useridstring skips all database work here without a log line. The other
                // path logs it with code 8000.
                if (useridstring.Trim().Length > 0)
                {
                    long userid = System.Convert.ToInt64(useridstring.Trim());

                    using (SqlConnection con = new SqlConnection(sqlconnectionstring))
                    {
                        con.Open();

                        string fld;
                        // Field layout: 0 callid, 1 discreason, 2 isoutgoingcall, 3 wasconnected,
                        // 4 start time, 5 finish time. Fields are read in a different order than
                        // they are bound. Each numeric field falls back to 0 on its own, so one
                        // malformed value does not stop the update.
                        fld = getfielde(ana, 0);
                        long callid;
                        try
                        {
                            callid = System.Convert.ToInt64(fld);
                        }
                        catch { callid = 0; }
                        fld = getfielde(ana, 2);
                        long isoutgoingcall;
                        try
                        {
                            isoutgoingcall = System.Convert.ToInt64(fld);
                        }
                        catch { isoutgoingcall = 0; }
                        fld = getfielde(ana, 3);
                        long wasconnected;
                        try
                        {
                            wasconnected = System.Convert.ToInt64(fld);
                        }
                        catch { wasconnected = 0; }
                        fld = getfielde(ana, 1);
                        long discreason;
                        try
                        {
                            discreason = System.Convert.ToInt64(fld);
                        }
                        catch { discreason = 0; }
                        fld = getfielde(ana, 4);
                        DateTime starttime = getdatee(fld);
                        fld = getfielde(ana, 5);
                        DateTime finishedtime = getdatee(fld);
                        using (SqlCommand command = new SqlCommand("svg_sp_updatefromusercalls", con))
                        {
                            command.CommandType = System.Data.CommandType.StoredProcedure;

                            // Positions 0 to 6 here must match the AddWithValue order for the same
                            // reason as in updatebusystatus. isoutgoingcall and wasconnected are
                            // sent as Bit.
                            command.Parameters.AddWithValue("@userid", userid);
                            command.Parameters[0].SqlDbType = System.Data.SqlDbType.Int;
                            command.Parameters[0].Direction = System.Data.ParameterDirection.Input;

                            command.Parameters.AddWithValue("@callid", callid);
                            command.Parameters[1].SqlDbType = System.Data.SqlDbType.Int;
                            command.Parameters[1].Direction = System.Data.ParameterDirection.Input;

                            command.Parameters.AddWithValue("@isoutgoingcall", isoutgoingcall);
                            command.Parameters[2].SqlDbType = System.Data.SqlDbType.Bit;
                            command.Parameters[2].Direction = System.Data.ParameterDirection.Input;

                            command.Parameters.AddWithValue("@wasconnected", wasconnected);
                            command.Parameters[3].SqlDbType = System.Data.SqlDbType.Bit;
                            command.Parameters[3].Direction = System.Data.ParameterDirection.Input;

                            command.Parameters.AddWithValue("@discreason", discreason);
                            command.Parameters[4].SqlDbType = System.Data.SqlDbType.Int;
                            command.Parameters[4].Direction = System.Data.ParameterDirection.Input;

                            command.Parameters.AddWithValue("@starttime", starttime);
                            command.Parameters[5].SqlDbType = System.Data.SqlDbType.DateTime;
                            command.Parameters[5].Direction = System.Data.ParameterDirection.Input;

                            command.Parameters.AddWithValue("@finishedtime", finishedtime);
                            command.Parameters[6].SqlDbType = System.Data.SqlDbType.DateTime;
                            command.Parameters[6].Direction = System.Data.ParameterDirection.Input;

                            command.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                VGglobal.global_log_to_file("user", String.Format("Error in svg_sp_updatefromusercalls {0} : {1}", error_handler, ex.Message), 8002, 0);
            }
            // This path returns the no-prompt string whether the update worked or failed, so a
            // category question is only ever produced by the insert path.
            return ("0 no categoryquestion");
        }

        // Insert path: reads the same six fields as above plus the text fields 6 to 12. It keeps
        // the connection open afterwards so that determine_category can run on it.
        try
        {
            VGglobal.global_log_to_file("user", String.Format("insert call details {0} for userid {1}", ana, useridstring), 67, 4);

            sqlconnectionstring = VGglobal.get_registry_generalconnectionstring("user");
            if (useridstring.Trim().Length > 0)
            {
                long userid = System.Convert.ToInt64(useridstring.Trim());

                using (System.Data.SqlClient.SqlConnection con = new System.Data.SqlClient.SqlConnection(sqlconnectionstring))
                {
                    con.Open();

                    string fld;
                    fld = getfielde(ana, 0);
                    long callid;
                    try
                    {
                        callid = System.Convert.ToInt64(fld);
                    }
                    catch { callid = 0; }
                    fld = getfielde(ana, 2);
                    long isoutgoingcall;
                    try
                    {
                        isoutgoingcall = System.Convert.ToInt64(fld);
                    }
                    catch { isoutgoingcall = 0; }
                    fld = getfielde(ana, 3);
                    long wasconnected;
                    try
                    {
                        wasconnected = System.Convert.ToInt64(fld);
                    }
                    catch { wasconnected = 0; }
                    fld = getfielde(ana, 1);
                    long discreason;
                    try
                    {
                        discreason = System.Convert.ToInt64(fld);
                    }
                    catch { discreason = 0; }
                    fld = getfielde(ana, 4);
                    DateTime starttime = getdatee(fld);
                    fld = getfielde(ana, 5);
                    DateTime finishedtime = getdatee(fld);
                    // Text fields: 6 peersnumber, 7 callextension, 8 calledextension, 9
                    // calledname, 10 chargingdetails, 11 lcrprefix, 12 peerspabxusername. Each is
                    // bound exactly as getfielde returns it.
                    fld = getfielde(ana, 7);
                    string callextension = fld;
                    fld = getfielde(ana, 8);
                    string calledextension = fld;
                    fld = getfielde(ana, 9);
                    string calledname = fld;
                    fld = getfielde(ana, 6);
                    string peersnumber = fld;
                    fld = getfielde(ana, 12);
                    string peerspabxusername = fld;
                    fld = getfielde(ana, 11);
                    string lcrprefix = fld;
                    fld = getfielde(ana, 10);
                    string chargingdetails = fld;
                    using (SqlCommand command = new SqlCommand("svg_sp_insertintousercalls", con))
                    {
                        command.CommandType = System.Data.CommandType.StoredProcedure;

                        command.Parameters.AddWithValue("@userid", userid);
                        command.Parameters[0].SqlDbType = System.Data.SqlDbType.Int;
                        command.Parameters[0].Direction = System.Data.ParameterDirection.Input;

                        command.Parameters.AddWithValue("@callid", callid);
                        command.Parameters[1].SqlDbType = System.Data.SqlDbType.Int;
                        command.Parameters[1].Direction = System.Data.ParameterDirection.Input;

                        command.Parameters.AddWithValue("@isoutgoingcall", isoutgoingcall);
                        command.Parameters[2].SqlDbType = System.Data.SqlDbType.Bit;
                        command.Parameters[2].Direction = System.Data.ParameterDirection.Input;

                        command.Parameters.AddWithValue("@wasconnected", wasconnected);
                        command.Parameters[3].SqlDbType = System.Data.SqlDbType.Bit;
                        command.Parameters[3].Direction = System.Data.ParameterDirection.Input;

                        command.Parameters.AddWithValue("@discreason", discreason);
                        command.Parameters[4].SqlDbType = System.Data.SqlDbType.Int;
                        command.Parameters[4].Direction = System.Data.ParameterDirection.Input;

                        command.Parameters.AddWithValue("@starttime", starttime);
                        command.Parameters[5].SqlDbType = System.Data.SqlDbType.DateTime;
                        command.Parameters[5].Direction = System.Data.ParameterDirection.Input;

                        command.Parameters.AddWithValue("@finishedtime", finishedtime);
                        command.Parameters[6].SqlDbType = System.Data.SqlDbType.DateTime;
                        command.Parameters[6].Direction = System.Data.ParameterDirection.Input;

                        // The seven text parameters from here on are all VarChar with Size 50, at
                        // positions 7 to 13.
                        command.Parameters.AddWithValue("@callextension", callextension);
                        command.Parameters[7].SqlDbType = System.Data.SqlDbType.VarChar;
                        command.Parameters[7].Size = 50;
                        command.Parameters[7].Direction = System.Data.ParameterDirection.Input;

                        command.Parameters.AddWithValue("@calledextension", calledextension);
                        command.Parameters[8].SqlDbType = System.Data.SqlDbType.VarChar;
                        command.Parameters[8].Size = 50;
                        command.Parameters[8].Direction = System.Data.ParameterDirection.Input;

                        command.Parameters.AddWithValue("@calledname", calledname);
                        command.Parameters[9].SqlDbType = System.Data.SqlDbType.VarChar;
                        command.Parameters[9].Size = 50;
                        command.Parameters[9].Direction = System.Data.ParameterDirection.Input;

                        command.Parameters.AddWithValue("@peersnumber", peersnumber);
                        command.Parameters[10].SqlDbType = System.Data.SqlDbType.VarChar;
                        command.Parameters[10].Size = 50;
                        command.Parameters[10].Direction = System.Data.ParameterDirection.Input;

                        command.Parameters.AddWithValue("@peerspabxusername", peerspabxusername);
                        command.Parameters[11].SqlDbType = System.Data.SqlDbType.VarChar;
                        command.Parameters[11].Size = 50;
                        command.Parameters[11].Direction = System.Data.ParameterDirection.Input;

                        command.Parameters.AddWithValue("@lcrprefix", lcrprefix);
                        command.Parameters[12].SqlDbType = System.Data.SqlDbType.VarChar;
                        command.Parameters[12].Size = 50;
                        command.Parameters[12].Direction = System.Data.ParameterDirection.Input;

                        command.Parameters.AddWithValue("@chargingdetails", chargingdetails);
                        command.Parameters[13].SqlDbType = System.Data.SqlDbType.VarChar;
                        command.Parameters[13].Size = 50;
                        command.Parameters[13].Direction = System.Data.ParameterDirection.Input;

                        command.ExecuteNonQuery();
                    }
                    VGglobal.global_log_to_file("user", String.Format("insert call details point1 callid {0} isoutgoingcall {1} wasconnected {2}", callid, isoutgoingcall, wasconnected), 667, 4);
                    // Asks for a category only for a positive callid on an incoming call
                    // (isoutgoingcall 0) that was connected (wasconnected exactly 1). A field that
                    // failed to parse is 0, and 0 never triggers the prompt. Example: callid 77,
                    // isoutgoingcall 0, wasconnected 1 calls determine_category with endwrapuptime
                    // false. wasconnected 2 returns the no-prompt string.
                    if (callid > 0 && isoutgoingcall == 0 && wasconnected == 1)
                    {
                        System.String return_category = determine_category(con, callid, userid, false);
                        return (return_category);
                    }
                }
            }
            else
            {
                // An empty userid is logged together with the raw ana under code 8000, and the
                // method falls through to the no-prompt return.
                string stxt;
                stxt = String.Format("Userid empty call details {0}", ana);
                VGglobal.global_log_to_file("user", stxt, 8000, 4);
            }
        }
        catch (Exception ex)
        {
            VGglobal.global_log_to_file("user", String.Format("Error in insertcalldetails {0} : {1}", error_handler, ex.Message), 8002, 0);
        }

        // return that an category question is not necessary 
        return ("0 no categoryquestion");
    }

    static private String determine_category(System.Data.SqlClient.SqlConnection con, long callid, long userid, bool endwrapuptime)
    {
        string return_string = "0 no categoryquestion";
        int categorizemode = 0;
        int usercallsid = 0;
        int queuenameid = 0;

        String callingextension = string.Empty;
        String callernname = string.Empty;
        int error_handler = 100;
        int wrapuptime = 0;
        DateTime finished = System.DateTime.Now;
        int aftercalltimemode = -1;
        int defaultcategory = -1;


        VGglobal.global_log_to_file("user", String.Format("determine category for callid {0} and userid {1} ", callid, userid), 320, 4);
        try
        {
            using (SqlCommand command = new SqlCommand("svg_sp_getcategoriesforcall", con))
            {
                command.CommandType = System.Data.CommandType.StoredProcedure;

                command.Parameters.AddWithValue("@userid", userid);
                command.Parameters[0].SqlDbType = System.Data.SqlDbType.Int;
                command.Parameters[0].Direction = System.Data.ParameterDirection.Input;

                command.Parameters.AddWithValue("@callid", callid);
                command.Parameters[1].SqlDbType = System.Data.SqlDbType.Int;
                command.Parameters[1].Direction = System.Data.ParameterDirection.Input;

                command.Parameters.AddWithValue("@endmode", endwrapuptime ? 1 : 0);
                command.Parameters[2].SqlDbType = System.Data.SqlDbType.Int;
                command.Parameters[2].Direction = System.Data.ParameterDirection.Input;

                // Output parameters are seeded with "" and then retyped. After execution they are
                // read back by position, Parameters[3] to [11], so the order here must not change.
                command.Parameters.AddWithValue("@usercallsid", "");
                command.Parameters[3].SqlDbType = System.Data.SqlDbType.Int;
                command.Parameters[3].Direction = System.Data.ParameterDirection.Output;

                command.Parameters.AddWithValue("@queuenameid", "");
                command.Parameters[4].SqlDbType = System.Data.SqlDbType.Int;
                command.Parameters[4].Direction = System.Data.ParameterDirection.Output;

                command.Parameters.AddWithValue("@categorizemode", "");
                command.Parameters[5].SqlDbType = System.Data.SqlDbType.Int;
                command.Parameters[5].Direction = System.Data.ParameterDirection.Output;

                command.Parameters.AddWithValue("@finishedtime", "");
                command.Parameters[6].SqlDbType = System.Data.SqlDbType.DateTime;
                command.Parameters[6].Direction = System.Data.ParameterDirection.Output;

                command.Parameters.AddWithValue("@calling", "");
                command.Parameters[7].SqlDbType = System.Data.SqlDbType.VarChar;
                command.Parameters[7].Size = 255;
                command.Parameters[7].Direction = System.Data.ParameterDirection.Output;

                command.Parameters.AddWithValue("@callingname", "");
                command.Parameters[8].SqlDbType = System.Data.SqlDbType.VarChar;
                command.Parameters[8].Size = 255;
                command.Parameters[8].Direction = System.Data.ParameterDirection.Output;

                command.Parameters.AddWithValue("@wrapuptime", "");
                command.Parameters[9].SqlDbType = System.Data.SqlDbType.Int;
                command.Parameters[9].Direction = System.Data.ParameterDirection.Output;

                command.Parameters.AddWithValue("@aftercalltimemode", "");
                command.Parameters[10].SqlDbType = System.Data.SqlDbType.Int;
                command.Parameters[10].Direction = System.Data.ParameterDirection.Output;

                command.Parameters.AddWithValue("@defaultcategory", "");
                command.Parameters[11].SqlDbType = System.Data.SqlDbType.Int;
                command.Parameters[11].Direction = System.Data.ParameterDirection.Output;

                command.ExecuteNonQuery();
                VGglobal.global_log_to_file("user", String.Format("Before analysing output "), 0, 4);
                usercallsid = 0;
                queuenameid = 0;

                // categorizemode has no private try. A DBNull value makes Convert.ToInt32 throw
                // InvalidCastException, the outer catch logs it with error_handler 100, and the
                // default string is returned.
                categorizemode = System.Convert.ToInt32(command.Parameters[5].Value);

                VGglobal.global_log_to_file("user", String.Format("After analysing output usercallsid {0} queuenameid {1} categorizemode {2} ", usercallsid, queuenameid, categorizemode), 0, 4);
                // The remaining outputs are read only when categorisation is on, each with its own
                // fallback. The ids fall back to 0, finished to the current time, the texts to
                // empty, wrapuptime to 0, aftercalltimemode to 0 and defaultcategory to -1.
                // aftercalltimemode therefore ends as 0 after a failed read but stays -1 when
                // categorizemode is 0.
                if (categorizemode > 0)
                {
                    try
                    {
                        usercallsid = System.Convert.ToInt32(command.Parameters[3].Value);
                    }
                    catch { usercallsid = 0;  }
                    try
                    {
                        queuenameid = System.Convert.ToInt32(command.Parameters[4].Value);
                    }
                    catch { queuenameid = 0; }
                    try
                    {
                        finished = System.Convert.ToDateTime(command.Parameters[6].Value);
                    }
                    catch { finished = System.DateTime.Now; }
                    try
                    {
                        callingextension = System.Convert.ToString(command.Parameters[7].Value);
                    }
                    catch { callingextension = String.Empty; }
                    try
                    {
                        callernname = System.Convert.ToString(command.Parameters[8].Value);
                    }
                    catch { callernname = String.Empty; }
                    try
                    {
                        wrapuptime = System.Convert.ToInt32(command.Parameters[9].Value);
                    }
                    catch { wrapuptime = 0; }
                    try
                    {
                        aftercalltimemode = System.Convert.ToInt32(command.Parameters[10].Value);
                    }
                    catch { aftercalltimemode = 0; }

                    try
                    {
                        defaultcategory = System.Convert.ToInt32(command.Parameters[11].Value);
                    }
                    catch { defaultcategory = -1; }
                }
                VGglobal.global_log_to_file("user", String.Format("svg_sp_getcategoriesforlastcall usercallsid {0} queuenameid {1} categorizemode {2}", usercallsid, queuenameid, categorizemode), 4231, 4);
            }
            // All three values must be positive. A usercallsid or queuenameid that fell back to 0
            // takes the same exit as categorisation being off.
            if (usercallsid > 0 && queuenameid > 0 && categorizemode > 0)
            {
                // get the question and create the text for roomsystem
                error_handler = 101;
                string query = String.Format("select dbo.svg_ta_callcategories.callcategoryid, name from dbo.svg_ta_callcategories inner join dbo.svg_ta_queuecallcategories on dbo.svg_ta_callcategories.callcategoryid = dbo.svg_ta_queuecallcategories.callcategoryid where queuenameid = {0} order by sequence", queuenameid);
                error_handler = 102;
                using (SqlCommand sqlCommand = new SqlCommand(query, con))
                {
                    sqlCommand.CommandType = System.Data.CommandType.Text;

                    error_handler = 103;
                    System.Data.SqlClient.SqlDataReader reader = sqlCommand.ExecuteReader();
                    // With no category rows for the queue, return_string keeps its default and is
                    // still logged and returned below.
                    if (reader.Read())
                    {
                        error_handler = 104;
                        // who reads " (callername callingextension, day-month-year hour:minutes)"
                        // with a leading space. Only the minutes are zero-padded, by {7:00}. The
                        // header becomes "H<usercallsid> <length of who> <who>". Because who
                        // starts with a space, the length and the text are separated by two
                        // spaces.
                        String who = String.Format(" ({1} {2}, {3}-{4}-{5} {6}:{7:00})", get_static_tekst(94), callernname, callingextension, finished.Day, finished.Month, finished.Year, finished.Hour, finished.Minute);
                        return_string = String.Format("H{2} {0} {1}", who.Length, who, usercallsid);
                        error_handler = 105;
                        do
                        {
                            error_handler = 106;
                            // Rows with a NULL id or name are skipped. Each category becomes
                            // "I<id> <name length> <name>"; id 7 with name "Sales" gives "I7 5
                            // Sales". Segments are concatenated without separators, and the length
                            // prefix is what marks where a text containing spaces ends.
                            if (reader.IsDBNull(0) == false && reader.IsDBNull(1) == false)
                            {
                                return_string = return_string + String.Format("I{0} {1} {2}", reader.GetInt32(0), reader.GetString(1).Length, reader.GetString(1));
                            }
                            error_handler = 107;
                        } while (reader.Read());
                        error_handler = 108;
                        // The F0 segment carries static text 99, length-prefixed like the others.
                        return_string = return_string + String.Format("F0 {0} {1}", get_static_tekst(99).Length, get_static_tekst(99));
                        // Adds T only when a positive default category exists and
                        // aftercalltimemode is not 3. Example: defaultcategory 4 and wrapuptime 30
                        // give time "4 30", length 4, appended as "T0 4 4 30".
                        if (defaultcategory > 0 && aftercalltimemode != 3)
                        {
                            String time = String.Format("{0} {1}", defaultcategory, wrapuptime);
                            return_string = return_string + String.Format("T0 {0} {1}", time.Length, time);
                        }
                        // N is always the last segment. It carries aftercalltimemode, wrapuptime
                        // and static text 92 separated by spaces, again with the length in front.
                        String text_to_roomsystem = String.Format("{0} {1} {2}", aftercalltimemode, wrapuptime, get_static_tekst(92));
                        return_string = return_string + String.Format("N0 {0} {1}", text_to_roomsystem.Length, text_to_roomsystem);
                        error_handler = 109;
                    }
                    // Only the reader is closed; the connection stays open for the caller's using
                    // block to dispose.
                    reader.Close();
                }
                error_handler = 100;
                VGglobal.global_log_to_file("user", String.Format("svg_sp_getcategoriesforlastcall returning {0} ", return_string), 884231, 4);
                error_handler = 111;
                return (return_string);
            }

            // return that an category question is not necessary 
        }
        catch (Exception ex)
        {
            // Any failure is logged with the last error_handler value that was set, and the
            // no-prompt string is returned.
            VGglobal.global_log_to_file("user", String.Format("Error in determine_category{0} : {1}", error_handler, ex.Message), 8002, 0);
            return_string = "0 no categoryquestion";
        }
        return (return_string);

    }

    /// <summary>
    /// Sets the user's queue status to 6 through svg_sp_updateuserqueuestatus with numlines -1 and
    /// an empty extension. It uses the same procedure and parameter layout as userdatachanged.
    /// </summary>
    [WebMethod]
    public static void environnotavail(String useridstring)
    {
        try
        {
            string sqlconnectionstring;

            int numberoflines = -1;
            string extension = String.Empty;

            sqlconnectionstring = VGglobal.get_registry_generalconnectionstring("user");
            // The length is tested before trimming, so a whitespace-only id passes this check and
            // then makes Convert.ToInt64 throw, which is logged with code 8005.
            if (useridstring.Length > 0)
            {
                long userid = System.Convert.ToInt64(useridstring.Trim());

                using (SqlConnection sqlConnection1 = new SqlConnection(sqlconnectionstring))
                {
                    sqlConnection1.Open();
                    VGglobal.global_log_to_file("user", String.Format("environnotavail setting to 6"), 8003, 4);
                    using (SqlCommand storedProcedureCommand = new SqlCommand("svg_sp_updateuserqueuestatus", sqlConnection1))
                    {
                        storedProcedureCommand.CommandType = System.Data.CommandType.StoredProcedure;

                        storedProcedureCommand.Parameters.AddWithValue("@userid", userid);
                        storedProcedureCommand.Parameters[0].SqlDbType = System.Data.SqlDbType.Int;
                        storedProcedureCommand.Parameters[0].Direction = System.Data.ParameterDirection.Input;

                        storedProcedureCommand.Parameters.AddWithValue("@status", 6);
                        storedProcedureCommand.Parameters[1].SqlDbType = System.Data.SqlDbType.Int;
                        storedProcedureCommand.Parameters[1].Direction = System.Data.ParameterDirection.Input;

                        storedProcedureCommand.Parameters.AddWithValue("@numlines", numberoflines);
                        storedProcedureCommand.Parameters[2].SqlDbType = System.Data.SqlDbType.Int;
                        storedProcedureCommand.Parameters[2].Direction = System.Data.ParameterDirection.Input;

                        storedProcedureCommand.Parameters.AddWithValue("@extension", extension);
                        storedProcedureCommand.Parameters[3].SqlDbType = System.Data.SqlDbType.VarChar;
                        storedProcedureCommand.Parameters[3].Size = 255;
                        storedProcedureCommand.Parameters[3].Direction = System.Data.ParameterDirection.Input;

                        storedProcedureCommand.Parameters.AddWithValue("@result", "");
                        storedProcedureCommand.Parameters[4].SqlDbType = System.Data.SqlDbType.Int;
                        storedProcedureCommand.Parameters[4].Direction = System.Data.ParameterDirection.Output;
                        storedProcedureCommand.ExecuteNonQuery();
                    }
                }
            }
        }
        catch (Exception ex)
        {
            VGglobal.global_log_to_file("user", ex.Message, 8005, 0);
        }
    }

    /// <summary>
    /// ana layout: 0 away flag, 1 do-not-disturb flag, 2 number of lines, then four fields per line
    /// starting at index 3 (extension, name, priority, route option). The method turns away and
    /// do-not-disturb into a status and picks one extension or name from the lines. It writes both
    /// with the line count through svg_sp_updateuserqueuestatus.
    /// </summary>
    [WebMethod]
    public static void userdatachanged(String ana, String useridstring)
    {
        int away = 0;
        int donotdisturb = 0;
        long newstatus = 3;

        String fld, sqlconnectionstring;
        int numlines, i, pri;
        long userid;
        String extension, name;
        int zprimax = 15;
        String extension_return = String.Empty;

        VGglobal.global_log_to_file("user", String.Format("userdatachanged: {0} ", ana), 1823, 4);
        // This conversion sits outside the try, so a malformed or null useridstring throws to the
        // calling client instead of being logged.
        userid = System.Convert.ToInt64(useridstring.Trim());
        try
        {
            fld = getfielde(ana, 0);
            try
            {
                // Non-numeric text or a value outside the Int16 range gives 0. Only exactly 1
                // changes the status further down.
                away = System.Convert.ToInt16(fld);
            }
            catch (Exception exp)
            {
                away = 0;
            }

            fld = getfielde(ana, 1);
            try
            {
                donotdisturb = System.Convert.ToInt16(fld);
            }
            catch (Exception exp)
            {
                donotdisturb = 0;
            }

            fld = getfielde(ana, 2);
            // An empty field 2 sends numlines -1 to the procedure, and an unparsable one sends 0.
            // In both cases the line scan is skipped and the extension stays empty.
            if (fld != String.Empty)
            {
                try
                {
                    numlines = System.Convert.ToInt16(fld);
                }
                catch (Exception exp)
                {
                    numlines = 0;
                }
                if (numlines > 0)
                {
                    // determine extensiopn
                    for (i = 0; i < numlines; i++)
                    {
                        try
                        {
                            // Line i uses fields i*4+3 to i*4+6, so the second line (i = 1) reads
                            // 7, 8, 9 and 10. Any conversion failure skips just that line and
                            // keeps the earlier choice.
                            pri = System.Convert.ToInt16(getfielde(ana, i * 4 + 5));
                            extension = getfielde(ana, i * 4 + 3);
                            name = getfielde(ana, i * 4 + 4);
                            int routeoption = System.Convert.ToInt16(getfielde(ana, i * 4 + 6));

                            // zprimax is a threshold that starts at 15. A line qualifies when its
                            // priority is below the threshold, or when it has priority 0 with
                            // route option 1, which qualifies regardless of the threshold.
                            if ((pri < zprimax) || ((pri == 0) && (routeoption == 1)))
                            {
                                // Rejects a line when the threshold is exactly 1, the line has a
                                // name, and it is not a priority-0/route-1 line. The threshold is
                                // 1 only after a named priority-0 line was taken, so that choice
                                // can then be replaced by an unnamed priority-0 line but not by
                                // another named one.
                                if (!(((zprimax == 1) && (name != String.Empty)) && !((pri == 0) && (routeoption == 1))))
                                {
                                    zprimax = pri;
                                    if (name != String.Empty)
                                    {
                                        extension_return = name;
                                        // A named line sets the threshold to its priority plus
                                        // one, so a later line of the same priority can still
                                        // replace it. An unnamed line sets the threshold to its
                                        // own priority. Trace: ("201","",2,0) picks "201",
                                        // threshold 2; ("202","Desk",1,0) picks "Desk", threshold
                                        // 2; ("203","",1,0) picks "203", threshold 1.
                                        zprimax = pri + 1;
                                    }
                                    else
                                    {
                                        extension_return = extension;
                                    }
                                    // A priority-0/route-1 line drops the threshold to -1, so no
                                    // later priority of -1 or above passes the first test. Another
                                    // such line still qualifies, which means the last one in ana
                                    // wins.
                                    if ((pri == 0) && (routeoption == 1))
                                        zprimax = -1;
                                }
                            }
                        }
                        catch (Exception exp)
                        {
                        }
                    }
                }
            }
            else
            {
                numlines = -1;
            }
            // Status is 3 by default, 4 when away and 5 when do-not-disturb. Do-not-disturb is
            // checked second, so it wins when both flags are 1.
            if (away == 1)
                newstatus = 4;
            if (donotdisturb == 1)
                newstatus = 5;
            VGglobal.global_log_to_file("user", String.Format("Away = {0} donotdisturb = {1} newstatus = {2}", away, donotdisturb, newstatus), 8007, 4);
            sqlconnectionstring = VGglobal.get_registry_generalconnectionstring("user");
            using (SqlConnection sqlConnection1 = new SqlConnection(sqlconnectionstring))
            {
                sqlConnection1.Open();
                using (SqlCommand storedProcedureCommand = new SqlCommand("svg_sp_updateuserqueuestatus", sqlConnection1))
                {
                    storedProcedureCommand.CommandType = System.Data.CommandType.StoredProcedure;

                    storedProcedureCommand.Parameters.AddWithValue("@userid", userid);
                    storedProcedureCommand.Parameters[0].SqlDbType = System.Data.SqlDbType.Int;
                    storedProcedureCommand.Parameters[0].Direction = System.Data.ParameterDirection.Input;

                    storedProcedureCommand.Parameters.AddWithValue("@status", newstatus);
                    storedProcedureCommand.Parameters[1].SqlDbType = System.Data.SqlDbType.Int;
                    storedProcedureCommand.Parameters[1].Direction = System.Data.ParameterDirection.Input;

                    // numlines is -1, 0 or the parsed count as set above. extension_return stays
                    // empty when no line qualified.
                    storedProcedureCommand.Parameters.AddWithValue("@numlines", numlines);
                    storedProcedureCommand.Parameters[2].SqlDbType = System.Data.SqlDbType.Int;
                    storedProcedureCommand.Parameters[2].Direction = System.Data.ParameterDirection.Input;

                    storedProcedureCommand.Parameters.AddWithValue("@extension", extension_return);
                    storedProcedureCommand.Parameters[3].SqlDbType = System.Data.SqlDbType.VarChar;
                    storedProcedureCommand.Parameters[3].Size = 255;
                    storedProcedureCommand.Parameters[3].Direction = System.Data.ParameterDirection.Input;

                    storedProcedureCommand.Parameters.AddWithValue("@result", "");
                    storedProcedureCommand.Parameters[4].SqlDbType = System.Data.SqlDbType.Int;
                    storedProcedureCommand.Parameters[4].Direction = System.Data.ParameterDirection.Output;
                    storedProcedureCommand.ExecuteNonQuery();
                }
            }
        }
        catch (Exception ex)
        {
            // Connection and procedure failures are logged with code 8008, and the status is left
            // as it was in the database.
            VGglobal.global_log_to_file("user", ex.Message, 8008, 0);
        }
    }
}
