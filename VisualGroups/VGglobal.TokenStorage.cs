/*
 * Fetches the tenant's group list from the Swyx REST API and manages the bearer tokens those calls
 * need, keeping access and refresh tokens encrypted in the svg_ta_globalsettings table under
 * separate keys for the license user and for the other user. get_groupinfo first calls
 * get_swyxversion_from_rest to learn which API layout answers, and that method loads a token
 * through get_accesstoken, which reads the database first and logs in only if nothing is stored.
 * Both REST callers share one recovery pattern: on a failed call they clear the token, try a
 * refresh, then a fresh login, and stop after a third failure. refresh_accesstoken writes each new
 * token pair back through save_swyxtokens_to_database, so later calls pick it up from the
 * database. Registry and configuration helpers supply the installation path, the authentication
 * mode and the server's licensing client ID.
 */
using Microsoft.Win32;
using SWConfigDataClientLib;
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using static SWConfigDataClientLib.SProxyObject;


public partial class VGglobal
{
    #region get_groupinfo
    /// <summary>
    /// Returns 0 when the groups call answers 200 or 202, the login's error code when a re-login
    /// fails with a connection or email/password error, -3 on an unexpected exception, and -1
    /// otherwise. The fetched JSON is only written to the log and not returned. accesstoken is
    /// passed by ref and holds whatever token was last obtained, so the caller can reuse a
    /// refreshed token.
    /// </summary>
    public static int get_groupinfo(string callingmodule, LibManager libManager, ref string accesstoken, Boolean licenseuser)
    {
        global_log_to_file(callingmodule, string.Format("get_groupinfo", Array.Empty<object>()), (int)AssembliesLogMessagesCodes.VGglobalget_groupinfo, 4);
        // Stays at the generic error value (-1) unless the loop ends on OK or Accepted.
        int result = (int)ReportingConstants.ReportingResult.ReportingResultServerGenericError;
        string json = string.Empty;
        // pos records how far the last attempt got, so the outer catch can log where it failed.
        int pos = 0;
        // Recovery step counter shared across loop passes: 0 means try a refresh next, 1 means log
        // in next, and 2 or more stops retrying.
        int refreshornew = 0;
        bool stoprecovering = false;
        JavaScriptSerializer js = new JavaScriptSerializer();
        // Only an empty token triggers a load here; a non-empty token passed in is used as it is
        // until a call fails.
        if (accesstoken == String.Empty)
        {
            get_accesstoken(callingmodule, ref accesstoken, licenseuser, 22);
        }
        try
        {
            // The value is the management version from the product-info probe: 12 when
            // tenant/productinfo answered, 11 when only serviceprovider/productinfo did, and 0
            // when neither succeeded or no token was found. This call can also replace accesstoken
            // with a stored, refreshed or newly logged-in token.
            int swyxversion = get_swyxversion_from_rest(callingmodule, libManager, ref accesstoken, licenseuser);

            HttpStatusCode responsecode;

            do
            {
                pos = 1;
                string api = string.Empty;

                // Versions 0 and 11 use the path with an explicit tenant id 1; only 12 selects the
                // tenant/groups path. For example, a probe that answered on
                // serviceprovider/productinfo gives 11, so the URL ends in tenants/1/groups.
                if (swyxversion <= 11)
                {
                    api = string.Format("{0}tenants/1/groups", get_registry_swyxapiendpoint(callingmodule));
                }
                else
                {
                    api = string.Format("{0}tenant/groups", get_registry_swyxapiendpoint(callingmodule));
                }
                global_log_to_file(callingmodule, string.Format("get_groupinfo with {0}", api), (int)AssembliesLogMessagesCodes.VGglobalget_groupinfo, 4);
                HttpWebRequest httpwebrequestlogin = (HttpWebRequest)WebRequest.Create(api);
                httpwebrequestlogin.ContentType = "application/json";
                httpwebrequestlogin.Method = "GET";
                httpwebrequestlogin.Headers.Add(string.Format("Authorization: bearer {0}", accesstoken));
                pos = 2;
                // GetResponse throws for non-success statuses such as 401, so most failures arrive
                // in the catch below rather than as a status code.
                try
                {
                    using (var httpResponse = (HttpWebResponse)httpwebrequestlogin.GetResponse())
                    {
                        pos = 3;
                        responsecode = httpResponse.StatusCode;
                        pos = 4;
                        using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                        {
                            pos = 5;
                            json = streamReader.ReadToEnd();
                            streamReader.Close();
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any exception, whether an HTTP error, a timeout or a DNS failure, is treated
                    // as Unauthorized, so every failure goes into the token recovery in the
                    // default branch.
                    responsecode = HttpStatusCode.Unauthorized;
                }
                pos = 10;
                // OK and Accepted leave the loop. Any other status clears the token and advances
                // one recovery step, so at most three requests are made. Trace: the first failure
                // triggers a refresh and sets refreshornew to 1, the second triggers a login and
                // sets it to 2, and the third sets stoprecovering.
                switch (responsecode)
                {
                    case HttpStatusCode.OK:
                        break;
                    case HttpStatusCode.Accepted:
                        break;
                    default:
                        // The token is cleared before recovery, so if the refresh or login
                        // produces nothing, the next request is sent with an empty bearer value
                        // and fails again, which uses up the next step.
                        accesstoken = string.Empty;
                        if (refreshornew == 0)
                        {
                            get_accesstoken_by_refresh(callingmodule, libManager, ref accesstoken, licenseuser, 32);
                        }
                        if (refreshornew == 1)
                        {
                            int retval = get_accesstoken_by_login(callingmodule, ref accesstoken, licenseuser, 12);
                            if (retval == (int)ReportingConstants.ReportingResult.ReportingResultServerGetConnectionError || retval == (int)ReportingConstants.ReportingResult.ReportingResultServerEmailPasswordError)
                            {
                                return retval;    //immediate error, do not recover in loop
                            }

                        }
                        // This check runs after the refresh and login branches, which only match 0
                        // and 1, so the third failure performs no new token request and ends the
                        // loop.
                        if (refreshornew > 1)
                        {
                            global_log_to_file(callingmodule, string.Format("get_groupinfo serious error, not recovering in token mechanism"), 555, 0);
                            stoprecovering = true;
                            // This break leaves only the switch; the while condition then sees
                            // stoprecovering and ends the loop.
                            break;
                        }
                        refreshornew++;
                        break;
                }
            } while ((responsecode != HttpStatusCode.OK) && (responsecode != HttpStatusCode.Accepted) && !stoprecovering);

            // responsecode is reliably set here, because every pass either reads it from the
            // response or sets it in the catch.
            if ((responsecode == HttpStatusCode.OK) || (responsecode == HttpStatusCode.Accepted))
            {
                result = (int)ReportingConstants.ReportingResult.ReportingResultOK;
                global_log_to_file(callingmodule, string.Format("Group info {0} ", json), 208, 4);
            }
            else
            {
                global_log_to_file(callingmodule, string.Format("Call to group info not succeeded"), 44208, 0);
            }
        }
        catch (Exception e)
        {
            // This catch covers failures outside the inner request try, such as building the
            // request from the registry endpoint or the version probe itself.
            global_log_to_file(callingmodule, string.Format("Error on pos {1}  in get_groupinfo:  {0}", e.Message, pos), (int)ReportingConstants.MessagesEnum.Sending, 0);
            return -3;
        }

        return result;
    }
    #endregion

    #region database
    /// <summary>
    /// Stores both tokens encrypted, one row per token, using an upsert done as
    /// count-then-insert-or-update. licenseuser selects the key pair: swyxaccess and swyxrefresh
    /// for the license user, and vgstatusswyxaccess and vgstatusswyxrefresh otherwise. source only
    /// changes the log text (0 logs as swyxlogin, any other value as refreshtoken), and calling is
    /// only logged. Any failure is logged and swallowed, so callers cannot tell whether the tokens
    /// were saved, and a failure after the first write leaves only the access token updated.
    /// </summary>
    private static void save_swyxtokens_to_database(string callingmodule, string accesstoken, string refreshtoken, int source, Boolean licenseuser, int calling)
    {
        // errorpos marks the step reached, so the catch can report where the save stopped.
        long errorpos = 0;
        try
        {
            global_log_to_file(callingmodule, string.Format("save_swyxtokens_to_database source {0} source {1} calling {2}", (source == 0 ? "swyxlogin" : "refreshtoken"), source, calling), (int)AssembliesLogMessagesCodes.VGglobalsaveswyxtokenstodatabase, 4);
            using (SqlConnection con = new SqlConnection(get_registry_generalconnectionstring(callingmodule)))
            {
                con.Open();
                errorpos = 1;
                // The buffer is replaced by the array that encrypt_password returns, so its size
                // does not limit the stored value.
                Byte[] encryptedpasswordaccesstoken = new Byte[4096];
                errorpos = 2;
                string query;
                errorpos = 3;
                // Both tokens are encrypted over the already open connection before any row is
                // touched, so an encryption failure leaves both stored tokens unchanged.
                encryptedpasswordaccesstoken = encrypt_password(callingmodule, con, accesstoken, 3, 3);
                errorpos = 4;
                Byte[] encryptedpasswordrefreshtoken = new Byte[4096];
                errorpos = 5;
                errorpos = 6;
                encryptedpasswordrefreshtoken = encrypt_password(callingmodule, con, refreshtoken, 3, 4);
                errorpos = 7;
                int retvalcount;
                if (licenseuser)
                {
                    query = "select count(*) from svg_ta_globalsettings where settingname = 'swyxaccess'";
                }
                else
                {
                    query = "select count(*) from svg_ta_globalsettings where settingname = 'vgstatusswyxaccess'";
                }
                using (SqlCommand cmdsw = new SqlCommand(query, con))
                {
                    global_log_to_file(callingmodule, query, 344, 4);
                    // Counts the existing rows with this key. Zero leads to an insert and any
                    // other count leads to an update of every matching row.
                    retvalcount = (int)((Int32)cmdsw.ExecuteScalar());
                }

                if (retvalcount == 0)
                {
                    if (licenseuser)
                    {
                        query = string.Format("Insert into svg_ta_globalsettings ([settingname], [settingbigbinvalue]) values ('swyxaccess', @parpw)");
                    }
                    else
                    {
                        query = string.Format("Insert into svg_ta_globalsettings ([settingname], [settingbigbinvalue]) values ('vgstatusswyxaccess', @parpw)");
                    }
                }
                else
                {
                    if (licenseuser)
                    {
                        query = string.Format("update svg_ta_globalsettings set [settingbigbinvalue] = @parpw where  [settingname] = 'swyxaccess'");
                    }
                    else
                    {
                        query = string.Format("update svg_ta_globalsettings set [settingbigbinvalue] = @parpw where  [settingname] = 'vgstatusswyxaccess'");
                    }
                }

                using (SqlCommand cmd = new SqlCommand(query, con))
                {
                    cmd.CommandType = CommandType.Text;
                    // The encrypted bytes go in as a parameter into the binary column, so only the
                    // setting name is fixed in the SQL text.
                    cmd.Parameters.AddWithValue("@parpw", encryptedpasswordaccesstoken);
                    cmd.ExecuteNonQuery();
                }
                // The refresh token follows the same count, insert-or-update and write sequence
                // under its own key, on the same connection.
                if (licenseuser)
                {
                    query = "select count(*) from svg_ta_globalsettings where settingname = 'swyxrefresh'";
                }
                else
                {
                    query = "select count(*) from svg_ta_globalsettings where settingname = 'vgstatusswyxrefresh'";
                }
                using (SqlCommand cmdsw = new SqlCommand(query, con))
                {
                    global_log_to_file(callingmodule, query, 344, 4);
                    retvalcount = (int)((Int32)cmdsw.ExecuteScalar());
                }
                if (retvalcount == 0)
                {
                    if (licenseuser)
                    {
                        query = string.Format("Insert into svg_ta_globalsettings ([settingname], [settingbigbinvalue]) values ('swyxrefresh', @parpw)");
                    }
                    else
                    {
                        query = string.Format("Insert into svg_ta_globalsettings ([settingname], [settingbigbinvalue]) values ('vgstatusswyxrefresh', @parpw)");
                    }
                }
                else
                {
                    if (licenseuser)
                    {
                        query = string.Format("update svg_ta_globalsettings set [settingbigbinvalue] = @parpw where  [settingname] = 'swyxrefresh'");
                    }
                    else
                    {
                        query = string.Format("update svg_ta_globalsettings set [settingbigbinvalue] = @parpw where  [settingname] = 'vgstatusswyxrefresh'");
                    }
                }
                using (SqlCommand cmd = new SqlCommand(query, con))
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddWithValue("@parpw", encryptedpasswordrefreshtoken);
                    cmd.ExecuteNonQuery();
                }
            }
        }
        catch (Exception e)
        {
            global_log_to_file(callingmodule, string.Format("Error on pos {1} in save_swyxtokens_to_database:  {0}. Licenseuser = {2}", e.Message, errorpos, licenseuser), (int)ReportingConstants.MessagesEnum.Sending, 0);
        }
    }
    #endregion
    #region accesstoken
    /// <summary>
    /// Always discards the incoming token first, so the result comes only from the database or, if
    /// no token is stored there, from a fresh login. calling is only written to the log to identify
    /// the caller.
    /// </summary>
    public static void get_accesstoken(string callingmodule, ref string accesstoken, bool licenseuser, int calling)
    {
        global_log_to_file(callingmodule, string.Format("get_accesstoken, licenseuser = {0}, calling = {1}", licenseuser, calling), 100331, 4);
        accesstoken = string.Empty;
        // The return value is ignored; a database error leaves accesstoken empty, which then leads
        // to the login below.
        get_accesstoken_from_database(callingmodule, ref accesstoken, licenseuser);
        if (accesstoken == string.Empty)
        {
            get_accesstoken_by_login(callingmodule, ref accesstoken, licenseuser, 13);
        }
        else
        {
            global_log_to_file(callingmodule, string.Format("get_accesstoken_from_database in get_accesstoken, licenseuser = {0}", licenseuser), (int)AssembliesLogMessagesCodes.VGglobalsaveswyxtokenstodatabase, 4);
        }
    }

    //saved in database
    public static bool get_accesstoken_from_database(string callingmodule, ref string accesstoken, bool licenseuser)
    {
        Boolean returnvalue = true;
        Boolean swyxaccessexists = false;
        try
        {
            global_log_to_file(callingmodule, string.Format("get_accesstoken_from_database licenuser= {0}", licenseuser), (int)AssembliesLogMessagesCodes.VGglobalaccesstoken, 4);
            string query;
            int retvalcount;
            using (SqlConnection con = new SqlConnection(get_registry_generalconnectionstring(callingmodule)))
            {
                con.Open();

                if (licenseuser)
                {
                    query = "select count(*) from svg_ta_globalsettings where settingname = 'swyxaccess'";
                }
                else
                {
                    query = "select count(*) from svg_ta_globalsettings where settingname = 'vgstatusswyxaccess'";
                }

                using (SqlCommand cmdsw = new SqlCommand(query, con))
                {
                    global_log_to_file(callingmodule, query, 344, 4);
                    retvalcount = (int)((Int32)cmdsw.ExecuteScalar());
                }
                // Any count above zero counts as present; when there are several rows,
                // ExecuteScalar below reads the first column of the first row returned.
                if (retvalcount > 0)
                    swyxaccessexists = true;

                if (swyxaccessexists)
                {
                    Byte[] encryptedpassword = new Byte[4096];

                    if (licenseuser)
                    {
                        query = "select settingbigbinvalue from svg_ta_globalsettings where settingname = 'swyxaccess'";
                    }
                    else
                    {
                        query = "select settingbigbinvalue from svg_ta_globalsettings where settingname = 'vgstatusswyxaccess'";
                    }
                    using (SqlCommand cmdfetch = new SqlCommand(query, con))
                    {
                        encryptedpassword = (Byte[])cmdfetch.ExecuteScalar();
                    }
                    // The stored value is decrypted over the same open connection that read it.
                    accesstoken = decrypt_password(callingmodule, con, encryptedpassword, 3, 18);
                    global_log_to_file(callingmodule, string.Format("get_accesstoken_from_database succesfull, licenseuser = {0}.", licenseuser), (int)ReportingConstants.MessagesEnum.LayerDebug, 4);
                }
                else
                {
                    global_log_to_file(callingmodule, string.Format("get_accesstoken_from_database not succesfull, licenseuser = {0}.", licenseuser), (int)ReportingConstants.MessagesEnum.LayerDebug, 4);
                }
                returnvalue = true;
            }
        }
        catch (Exception e)
        {
            string errortext = string.Format("Error in get_accesstoken_from_database from  svg_ta_globalsettings {0}, licenseuser = {1}.", e.Message, licenseuser);
            global_log_to_file(callingmodule, errortext, (int)ReportingConstants.MessagesEnum.Sending, 0);
            returnvalue = false;
        }
        return returnvalue;
    }

    /// <summary>
    /// Same flow as the access token lookup but for the refresh key. The stored row counts only
    /// when exactly one row matches, so zero or duplicate rows leave refreshtoken unchanged while
    /// still returning true.
    /// </summary>
    public static bool get_refreshtoken_from_database(string callingmodule, ref string refreshtoken, bool licenseuser)
    {
        Boolean returnvalue = true;
        Boolean swyxrefreshexists = false;
        try
        {
            global_log_to_file(callingmodule, string.Format("get_refreshtoken_from_database"), (int)AssembliesLogMessagesCodes.VGglobalrefreshtoken, 4);
            string query;
            int retvalcount;
            using (SqlConnection con = new SqlConnection(get_registry_generalconnectionstring(callingmodule)))
            {
                con.Open();
                if (licenseuser)
                {
                    query = "select count(*) from svg_ta_globalsettings where settingname = 'swyxrefresh'";
                }
                else
                {
                    query = "select count(*) from svg_ta_globalsettings where settingname = 'vgstatusswyxrefresh'";
                }
                using (SqlCommand cmdsw = new SqlCommand(query, con))
                {
                    global_log_to_file(callingmodule, query, 344, 4);
                    retvalcount = (int)((Int32)cmdsw.ExecuteScalar());
                }
                if (retvalcount == 1)
                    swyxrefreshexists = true;

                if (swyxrefreshexists)
                {
                    Byte[] encryptedpassword = new Byte[4096];

                    if (licenseuser)
                    {
                        query = "select settingbigbinvalue from svg_ta_globalsettings where settingname = 'swyxrefresh'";
                    }
                    else
                    {
                        query = "select settingbigbinvalue from svg_ta_globalsettings where settingname = 'vgstatusswyxrefresh'";
                    }
                    using (SqlCommand cmdfetch = new SqlCommand(query, con))
                    {
                        encryptedpassword = (Byte[])cmdfetch.ExecuteScalar();
                    }
                    refreshtoken = decrypt_password(callingmodule, con, encryptedpassword, 3, 13);
                    global_log_to_file(callingmodule, string.Format("get_refreshtoken_from_database succesfull."), (int)ReportingConstants.MessagesEnum.LayerDebug, 4);
                }
                else
                {
                    global_log_to_file(callingmodule, string.Format("get_refreshtoken_from_database not succesfull"), (int)ReportingConstants.MessagesEnum.LayerDebug, 0);
                }
                returnvalue = true;
            }
        }
        catch (Exception e)
        {
            string errortext = string.Format("Error in get_swyxtokens_from_database from  svg_ta_globalsettings {0}, licensuser = {1}.", e.Message, licenseuser);
            global_log_to_file(callingmodule, errortext, (int)ReportingConstants.MessagesEnum.Sending, 0);
            returnvalue = false;
        }
        return returnvalue;
    }

    /// <summary>
    /// Probes which product-info endpoint answers and returns 12 for tenant/productinfo, 11 for
    /// serviceprovider/productinfo, or 0 when no token is available or neither probe succeeds. The
    /// version number parsed from the JSON goes only to the log. accesstoken is reloaded at the
    /// start and may be refreshed or replaced during recovery, and the caller sees the final value
    /// through ref.
    /// </summary>
    private static int get_swyxversion_from_rest(string callingmodule, LibManager libManager, ref string accesstoken, Boolean userlicense)
    {
        global_log_to_file(callingmodule, string.Format("get_swyxversion_from rest", Array.Empty<object>()), (int)AssembliesLogMessagesCodes.VGglobalget_groupinfo, 4);
        string json = string.Empty;
        int swyxversion = 0;
        int refreshornew = 0;
        bool stoprecovering = false;
        JavaScriptSerializer js = new JavaScriptSerializer();
        HttpStatusCode responsecode;
        int managementversion = 0;
        // Reloads the token from the database, or by login, whatever the caller passed in; if that
        // still yields an empty token, no request is made and 0 is returned.
        get_accesstoken(callingmodule, ref accesstoken, userlicense, 23);
        if (accesstoken != string.Empty)
        {
            do
            {
                string api = string.Format("{0}tenant/productinfo", VGglobal.get_registry_swyxapiendpoint(callingmodule));

                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(api);
                global_log_to_file(callingmodule, string.Format("get_swyxversion_from_rest {0}", api), (int)AssembliesLogMessagesCodes.VGglobal, 4);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "GET";
                httpWebRequest.Headers.Add(string.Format("Authorization: bearer {0}", accesstoken));
                int pos2 = 100;
                try
                {
                    pos2 = 101;
                    using (var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                    {
                        pos2 = 102;
                        using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                        {
                            pos2 = 103;
                            json = streamReader.ReadToEnd();
                            streamReader.Close();
                            global_log_to_file(callingmodule, json, (int)AssembliesLogMessagesCodes.VGglobalservicemain, 4);
                            // Set as soon as the body has been read, before the status is checked,
                            // so any successful read on this path marks version 12.
                            managementversion = 12;
                        }
                        responsecode = httpResponse.StatusCode;

                    }
                }
                catch (Exception e)
                {
                    // A message containing "404" after its first character is read as NotFound,
                    // which ends the first loop without token recovery and leads to the
                    // serviceprovider probe.
                    if (e.Message.IndexOf("404") > 0)
                    {
                        responsecode = HttpStatusCode.NotFound;
                    }
                    else
                    {
                        responsecode = HttpStatusCode.Unauthorized;
                    }
                    global_log_to_file(callingmodule, string.Format("get_swyxversion_from_rest catch  on pos {0} message {1} statuscode {2}", pos2, e.Message, responsecode), (int)AssembliesLogMessagesCodes.VGglobal, 4);
                }
                // Same three-step recovery as in get_groupinfo, except that NotFound is treated as
                // final here.
                switch (responsecode)
                {
                    case HttpStatusCode.OK:
                        break;
                    case HttpStatusCode.Accepted:
                        break;
                    case HttpStatusCode.NotFound:
                        break;
                    default:
                        accesstoken = string.Empty;
                        if (refreshornew == 0)
                        {
                            get_accesstoken_by_refresh(callingmodule, libManager, ref accesstoken, userlicense, 33);
                        }
                        if (refreshornew == 1)
                        {
                            get_accesstoken_by_login(callingmodule, ref accesstoken, userlicense, 14);
                        }
                        if (refreshornew > 1)
                        {
                            global_log_to_file(callingmodule, string.Format("get_swyxversion_from_rest serious error, not recovering in token mechanism"), 555, 4);
                            stoprecovering = true;
                            break;
                        }
                        refreshornew++;
                        break;
                }
            } while ((responsecode != HttpStatusCode.OK) && (responsecode != HttpStatusCode.Accepted) && (responsecode != HttpStatusCode.NotFound) && !stoprecovering);
            // The second probe shares refreshornew with the first loop, so only the recovery steps
            // the first loop did not use remain. For example, one refresh before the 404 leaves
            // only the login step for this probe.
            if (responsecode == HttpStatusCode.NotFound)
            {
                global_log_to_file(callingmodule, string.Format("get_swyxversion_from_rest trying productinfo via serviceprovider"), (int)AssembliesLogMessagesCodes.VGglobal, 4);
                do
                {
                    string api = string.Format("{0}serviceprovider/productinfo", VGglobal.get_registry_swyxapiendpoint(callingmodule));

                    global_log_to_file(callingmodule, string.Format("2: get_swyxversion_from_rest {0}", api), (int)AssembliesLogMessagesCodes.VGglobal, 4);
                    HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(api);
                    httpWebRequest.ContentType = "application/json";
                    httpWebRequest.Method = "GET";
                    httpWebRequest.Headers.Add(string.Format("Authorization: bearer {0}", accesstoken));
                    try
                    {
                        using (var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                        {
                            using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                            {
                                json = streamReader.ReadToEnd();
                                streamReader.Close();
                                global_log_to_file(callingmodule, json, (int)AssembliesLogMessagesCodes.VGglobalservicemain, 4);
                                managementversion = 11;
                            }
                            responsecode = httpResponse.StatusCode;

                        }
                    }
                    catch (Exception e)
                    {
                        responsecode = HttpStatusCode.Unauthorized;
                    }
                    switch (responsecode)
                    {
                        case HttpStatusCode.OK:
                            break;
                        case HttpStatusCode.Accepted:
                            break;
                        case HttpStatusCode.NotFound:
                            break;
                        default:
                            accesstoken = string.Empty;
                            if (refreshornew == 0)
                            {
                                get_accesstoken_by_refresh(callingmodule, libManager, ref accesstoken, userlicense, 34);
                            }
                            if (refreshornew == 1)
                            {
                                get_accesstoken_by_login(callingmodule, ref accesstoken, userlicense, 15);
                            }
                            if (refreshornew > 1)
                            {
                                global_log_to_file(callingmodule, string.Format("get_swyxversion_from_rest serious error, not recovering in token mechanism"), 555, 0);
                                stoprecovering = true;
                                break;
                            }
                            refreshornew++;
                            break;
                    }
                } while ((responsecode != HttpStatusCode.OK) && (responsecode != HttpStatusCode.Accepted) && !stoprecovering);
            }
            // The "Version" field is cut at its first dot. For example, "12.30.1" has the dot at
            // index 2, so Substring(0, 2) gives 12. A value without a dot, or with a dot at index
            // 0, leaves swyxversion at 0.
            if ((responsecode == HttpStatusCode.OK) || (responsecode == HttpStatusCode.Accepted))
            {
                try
                {
                    dynamic o = js.Deserialize<Object>(json);
                    String s = o["Version"];
                    int pos3 = s.IndexOf(".");
                    if (pos3 > 0)
                        swyxversion = Convert.ToInt32(s.Substring(0, pos3));
                }
                catch (Exception e)
                {
                    global_log_to_file(callingmodule, string.Format("get_swyxversion_from_rest swyxversion error, json analysis: {0}", e.Message), 555, 0);
                }
            }

        }
        global_log_to_file(callingmodule, string.Format("get_swyxversion_from_rest returning  management version {0} , swyx version - {1}", managementversion, swyxversion), (int)AssembliesLogMessagesCodes.VGglobal, 4);
        return managementversion;
    }
    #endregion

    /// <summary>
    /// Reads the installationpath value under HKLM\SOFTWARE\Swyx\VisualGroups and returns an empty
    /// string when the value is absent. If the key is absent, OpenSubKey returns null, the GetValue
    /// call throws, and the catch also returns an empty string while logging the step number from
    /// pos.
    /// </summary>
    public static string get_registry_installationpath(string callingmodule)
    {
        string errortext;
        Int64 pos = 0;
        string installationpath = string.Empty;
        try
        {
            pos = 1;
            RegistryKey key = Registry.LocalMachine;
            pos = 2;
            RegistryKey installation = key.OpenSubKey(string.Format("SOFTWARE\\Swyx\\VisualGroups"), RegistryKeyPermissionCheck.ReadSubTree);
            pos = 3;
            // The default argument returns "" instead of null when the value name does not exist,
            // so ToString does not throw in that case.
            Object o = installation.GetValue("installationpath", "");
            pos = 4;
            installationpath = o.ToString();
            pos = 5;
            installation.Close();
            pos = 6;
            key.Close();
            pos = 7;
        }
        catch (Exception e)
        {
            errortext = string.Format("Error in getting registryvalue installationpath pos {0} error {1}", pos, e.Message);
            global_log_to_file(callingmodule, errortext, (int)ReportingConstants.MessagesEnum.Getting, 0);
            installationpath = "";
        }
        return installationpath;
    }
    /// <summary>
    /// Connects to the configuration service through LibManager and returns the
    /// Server/Licensing/ClientID GUID as a string. Authentication is Windows-based unless the
    /// usewindowsuser setting is turned off, in which case a Swyx token is supplied. Any failure is
    /// logged and an empty string is returned.
    /// </summary>
    public static string get_serveruid(string callingmodule)
    {
        try
        {
            // The using block disposes the LibManager when the method returns normally and also
            // when an exception occurs.
            using (LibManager libManager = new LibManager())
            {

                if (check_usewindowsuser_in_cds(callingmodule))
                {
                    global_log_to_file(callingmodule, string.Format("Going to cds windowstrusted ", Array.Empty<object>()), 30, 4);
                    libManager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.WindowsAuthentication;
                }
                else
                {
                    global_log_to_file(callingmodule, string.Format("Going to cds Swyx user ", Array.Empty<object>()), 31, 4);
                    libManager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.SwyxAuthenticationToken;
                    libManager.EncodedJasonWebToken = get_accesstoken(callingmodule, null);
                }


                // The base URL is set after the authentication settings and before the first call
                // that reads configuration.
                libManager.WSBaseUrl = get_registry_swyxadmin(callingmodule);
                SWConfigDataClientLib.Proxies.GlobalConfig.GlobalConfigItems globalConfigItems = libManager.GetGlobalConfigItems();
                // Guid.Empty is the default passed in for when the item is missing.
                Guid guidVal = globalConfigItems.ReadGlobalConfigGuidItem("Server", "Licensing", "ClientID", Guid.Empty);
                return Convert.ToString(guidVal);
            }
        }
        catch (Exception e)
        {
            global_log_to_file(callingmodule, string.Format("Error in getting server unique ID {0}", e.Message), 99, 0);
        }
        return string.Empty;
    }
    /// <summary>
    /// Returns false only when exactly one row has usewindowsuser set to '0'. No rows, several such
    /// rows, or any database error all give true, which selects Windows authentication in
    /// get_serveruid.
    /// </summary>
    public static bool check_usewindowsuser_in_cds(string callingmodule)
    {
        bool return_value = true;
        int pos = 100;
        try
        {
            string query;
            int retvalcount;
            using (SqlConnection con = new SqlConnection(get_registry_generalconnectionstring(callingmodule)))
            {
                con.Open();

                query = "select count(*) from svg_ta_globalsettings where settingname = 'usewindowsuser' and settingvalue = '0'";
                using (SqlCommand cmdsw = new SqlCommand(query, con))
                {
                    global_log_to_file(callingmodule, query, 344, 4);
                    retvalcount = (int)((Int32)cmdsw.ExecuteScalar());
                }
                if (retvalcount == 1)
                {
                    return_value = false;
                }
            }
        }
        catch (Exception e)
        {
            global_log_to_file(callingmodule, string.Format("Error in  check_usewindowsuser_in_cds pos {0} error {1}", pos, e.Message), (int)ReportingConstants.MessagesEnum.Getting, 0);
        }
        return return_value;
    }

    /// <summary>
    /// Creates the API user by one of two methods, chosen by whether a Swyx API user domain is
    /// configured in the registry: the plain method when none is configured, the REST method
    /// otherwise. After a successful creation for the license user, it refreshes the stored access
    /// token and runs checklicense. Exceptions from the creation step are logged and give false,
    /// but the connection and follow-up calls after the try block are not covered by it. All log
    /// entries use the "admin" module whatever callingmodule is.
    /// </summary>
    public static bool create_swyxuser_and_swyxpassword_choice(string callingmodule, LibManager libManager, ref int userid, string loginusername, string loginpassword, bool licenseuser, int calling)
    {
        bool returnvalue = false;
        // pos marks the branch and step (1x for the plain path, 2x for the REST path) for the
        // error log.
        int pos = 10;
        try
        {
            global_log_to_file("admin", string.Format("create_swyxuser_and_swyxpassword_choice (calling {0}, licenseuser {1})", calling, licenseuser), 41526, 4);
            if (get_registry_swyxapiuserdomain(callingmodule, true) == string.Empty)
            {
                pos = 11;
                global_log_to_file("admin", string.Format("create_swyxuser_and_swyxpassword"), 4156, 4);
                pos = 12;
                returnvalue = create_swyxuser_and_swyxpassword(callingmodule, ref userid, loginusername, loginpassword, licenseuser);
                pos = 13;
            }
            else
            {
                pos = 21;
                global_log_to_file("admin", string.Format("create_swyxuser_and_swyxpassword_for_swyxon_with_rest"), 4156, 4);
                pos = 22;
                returnvalue = create_swyxuser_and_swyxpassword_for_swyxon_with_rest(callingmodule, ref userid, loginusername, loginpassword, licenseuser);
                pos = 23;
            }
        }
        catch (Exception e)
        {
            global_log_to_file("admin", string.Format("create_swyxuser_and_swyxpassword_choice (at pos {0}): error {1}", pos, e.Message), 41526, 0);
        }
        global_log_to_file("admin", string.Format("create_swyxuser_and_swyxpassword_choice (calling {0}, licenseuser {1} returnvalue {2})", calling, licenseuser, returnvalue), (int)ReportingConstants.MessagesEnum.DebugEntry, 4);
        // The token refresh runs before checklicense, so the license check works with the token
        // pair just stored.
        if (returnvalue)
        {
            if (licenseuser)
            {
                using (SqlConnection con = new SqlConnection(get_registry_generalconnectionstring(callingmodule)))
                {
                    con.Open();
                    update_accesstoken("admin", con);
                }
            }
        }
        if (returnvalue)
        {
            if (licenseuser)
            {
                global_log_to_file("admin", string.Format("create_swyxuser_and_swyxpassword_choice (calling {0}, licenseuser {1} returnvalue {2}) GOING to do checklicense", calling, licenseuser, returnvalue), (int)ReportingConstants.MessagesEnum.DebugEntry, 4);
                checklicense(callingmodule);
                global_log_to_file("admin", string.Format("create_swyxuser_and_swyxpassword_choice (calling {0}, licenseuser {1} returnvalue {2}) AFTER checklicense", calling, licenseuser, returnvalue), (int)ReportingConstants.MessagesEnum.DebugEntry, 4);
            }
        }
        return returnvalue;
    }
    /// <summary>
    /// Always works on the license user's tokens: it reads the stored refresh token and exchanges
    /// it for a new pair. If no refresh token is stored, an empty string is sent.
    /// </summary>
    public static void update_accesstoken(string callingmodule, SqlConnection con)
    {
        global_log_to_file(callingmodule, string.Format("Going to do update_accesstoken"), 18943, 3);
        string refreshtoken = string.Empty;
        get_refreshtoken_from_database(callingmodule, ref refreshtoken, true);
        refresh_accesstoken(callingmodule, con, refreshtoken);
    }
    /// <summary>
    /// Posts the refresh token as a quoted JSON string to the refreshtoken endpoint and, on HTTP
    /// 200, stores the returned access and refresh tokens for the license user. Because every path
    /// ends by returning false, success shows only in the updated token rows. Errors, including
    /// non-success HTTP statuses thrown by GetResponse, are logged and swallowed.
    /// </summary>
    public static bool refresh_accesstoken(string callingmodule, SqlConnection con, string refreshtoken)
    {
        global_log_to_file(callingmodule, string.Format("get_accesstoken_by_refresh", Array.Empty<object>()), (int)AssembliesLogMessagesCodes.VGglobalget_groupinfo, 4);
        try
        {
            string accesstoken = String.Empty;
            JavaScriptSerializer js = new JavaScriptSerializer();
            String json = string.Empty;
            VGglobal.Licenseinfo credentials;
            // The endpoint is read using the module name "reporting" rather than callingmodule.
            string api = string.Format("{0}refreshtoken", VGglobal.get_registry_swyxapiendpoint("reporting"));
            global_log_to_file(callingmodule, string.Format("get_accesstoken_by_refresh with {0}", api), (int)AssembliesLogMessagesCodes.VGglobalget_groupinfo, 4);
            HttpWebRequest httpwebrequestlogin = (HttpWebRequest)WebRequest.Create(api);
            httpwebrequestlogin.ContentType = "application/json";
            httpwebrequestlogin.Method = "POST";

            using (var streamWriter = new StreamWriter(httpwebrequestlogin.GetRequestStream()))
            {
                // The request body is the token wrapped in double quotes, forming a JSON string
                // literal.
                streamWriter.Write(string.Format("\"{0}\"", refreshtoken));
                streamWriter.Flush();
                streamWriter.Close();
            }
            using (var httpResponse = (HttpWebResponse)httpwebrequestlogin.GetResponse())
            {
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    json = streamReader.ReadToEnd();
                    streamReader.Close();
                    // The body is deserialized before the status check; invalid JSON throws and
                    // goes to the catch without saving anything.
                    credentials = js.Deserialize<Licenseinfo>(json);
                }
                global_log_to_file(callingmodule, string.Format("Response is {0}", httpResponse.StatusCode), (int)AssembliesLogMessagesCodes.VGglobalget_accesstoken_by_refresh, 4);
                if (httpResponse.StatusCode == HttpStatusCode.OK)
                {
                    accesstoken = credentials.AccessToken;
                    refreshtoken = credentials.RefreshToken;
                    // Saves both new tokens for the license user; source 55 is non-zero, so the
                    // save log labels it refreshtoken.
                    VGglobal.save_swyxtokens_to_database(callingmodule, accesstoken, refreshtoken, 55, true, 101);
                }
            }
        }
        catch (Exception e)
        {
            global_log_to_file(callingmodule, string.Format("Error  in get_accesstoken_by_refresh:  {0}", e.Message), (int)ReportingConstants.MessagesEnum.Sending, 0);
        }
        return false;
    }
    // result codes and log positions of the REST/token helpers
    public class ReportingConstants
    {
        /// <summary>
        /// Return codes used by get_groupinfo: 0 for success and negative values for failures. The
        /// -2 and -3 login results are passed through to the caller unchanged.
        /// </summary>
        public enum ReportingResult { ReportingResultOK = 0, ReportingResultServerGenericError = -1, ReportingResultServerGetConnectionError = -2, ReportingResultServerEmailPasswordError = -3 }
        /// <summary>
        /// Message codes passed as the third argument to global_log_to_file; Sending is the code
        /// used on the error paths of this file.
        /// </summary>
        public enum MessagesEnum { Sending = 443, Getting = 1039, LayerDebug = 4299, DebugEntry = 41526 }
    }
    /// <summary>
    /// Per-method log codes for global_log_to_file; VGglobal shares the value 443 with
    /// MessagesEnum.Sending.
    /// </summary>
    public enum AssembliesLogMessagesCodes { VGglobal = 443, VGglobalget_groupinfo = 772, VGglobalget_accesstoken_by_refresh = 773, VGglobalservicemain = 1001, VGglobalsaveswyxtokenstodatabase = 10033, VGglobalaccesstoken = 10035, VGglobalrefreshtoken = 10036 }
}
