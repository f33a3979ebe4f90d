/*
 * Keeps REST bearer tokens in the svg_ta_globalsettings table and uses them for HTTPS calls to the
 * telephony REST endpoint. Tokens are stored encrypted under one of two setting-name pairs, chosen
 * by the licenseuser flag. get_accesstoken reads them back and falls back to a login when no
 * access token is stored. get_groupinfo and get_swyxversion_from_rest send GET requests with the
 * token; on failure they clear it, try a refresh, then a full login, and give up after the third
 * failed attempt. Registry readers, a server-ID lookup through the configuration library and a
 * user-creation dispatcher share the same database and logging helpers.
 */
using IpPbx.Configuration.Model;
using IpPbxBLOB32;
using IpPbxCDSClientLib;
using System;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using SWConfigDataClientLib;
using System.Web;
using System.Web.UI;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Web.Script.Serialization;

public partial class VGglobal
{
    
    #region swyx rest stuff
    /// <summary>
    /// Requests the tenant group list and reports only an outcome code: 0 on OK or Accepted, and -1
    /// when the retry sequence gives up. A failed login passes up -2 or -3, and -3 is also returned
    /// when an exception escapes the loop. The response body is only written to the log, so callers
    /// get no group data back. accesstoken is updated in place with the last token obtained during
    /// the call.
    /// </summary>
    public static int get_groupinfo(string callingmodule, LibManager libManager, ref string accesstoken, bool licenseuser)
    {
        global_log_to_file(callingmodule, string.Format("get_groupinfo", new object[] { }), 772, logdetail.extensive);
        int returnvalue = -1;
        string responsemessage = string.Empty;
        int swyxversion = 0;
        int pos = 0;
        int retryopportunities = 0;
        string checkurl; HttpStatusCode connectresult;
        System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
         
        // The handler returns true only when the certificate check reported no policy errors, so a
        // name or chain error makes the HTTPS request fail. It is attached to the process-wide
        // ServicePointManager, so it also applies to every later request in the process.
        ServicePointManager.ServerCertificateValidationCallback += (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;

        // if access_token is not filled in, the function hereafter is filling    
        if (accesstoken == string.Empty)
        {
            // get_accesstoken discards the current value and loads the stored token, logging in
            // when none is stored. The token is loaded again inside get_swyxversion_from_rest just
            // below.
            VGglobal.get_accesstoken(callingmodule, ref accesstoken, licenseuser, 22);
        }

       
        try
        {
          
            // The value returned here is a call code, not the parsed product version. It is 12
            // when tenant/productinfo answered, 11 when only serviceprovider/productinfo answered
            // and 0 when neither did. That method also reloads accesstoken through ref, so the
            // token used below is the one it leaves behind.
            swyxversion = VGglobal.get_swyxversion_from_rest(callingmodule, libManager, ref accesstoken,licenseuser); // this dependency on libManager can be removed, probably
             
            // build checkurl 

            do
            {
                // pos records the last step reached, so the outer catch can log where an exception
                // came from; each new pass of the loop resets it to 1.
                pos = 1;
                // Trace: code 12 gives endpoint + "tenant/groups", while code 11 or 0 gives
                // endpoint + "tenants/1/groups". The registry endpoint is concatenated directly,
                // so it must end with a path separator for the URL to be well formed.
                if (swyxversion > 11) { checkurl = String.Format(@"{0}tenant/groups", VGglobal.get_registry_swyxapiendpoint(callingmodule)); }
                else
                { checkurl = String.Format(@"{0}tenants/1/groups", VGglobal.get_registry_swyxapiendpoint(callingmodule)); }

                global_log_to_file(callingmodule, string.Format("get_groupinfo with {0}", checkurl), 772, logdetail.extensive);
                // A new request object is built on every pass because an HttpWebRequest can be
                // sent only once; the refreshed token also has to go into a fresh header.
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(checkurl);
                
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "GET";
                // WebHeaderCollection.Add splits this single "name: value" string at the colon, so
                // the header sent is Authorization with the value "bearer <token>".
                httpWebRequest.Headers.Add(String.Format("Authorization: bearer {0}", accesstoken));

                
                // see if there are pablemissing
                pos = 2;
                try
                {

                    // GetResponse throws a WebException for error statuses such as 401 or 404.
                    // This block therefore runs only for successful responses, and the status is
                    // read from an answer that has already succeeded.
                    using (HttpWebResponse httpResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                    {
                        pos = 3;
                        connectresult = httpResponse.StatusCode;
                        
                        pos = 4;
                        using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                        {
                            pos = 5;
                            // The whole body is kept in responsemessage for the success log; it is
                            // not parsed.
                            responsemessage = streamReader.ReadToEnd();

                            streamReader.Close();
                        }


                    }
                    
                }
                catch (Exception) { connectresult = HttpStatusCode.Unauthorized; }

                // The catch above records every exception as Unauthorized: a network failure, a
                // 404 or a rejected token alike. All failures therefore take the same
                // token-recovery path.
                pos = 10;
                // Only OK and Accepted count as success; any other status clears the token and
                // runs one step of the recovery ladder below.
                if ((connectresult != HttpStatusCode.OK) && (connectresult != HttpStatusCode.Accepted))
                {
                    // this returncode  can happen due to to connectivity issues with the SwyxIt! server, but also when the access_token was not correct

                    accesstoken = string.Empty;

                    // Retry ladder, traced. The first failure (counter 0) tries the stored refresh
                    // token and the counter becomes 1. The second failure tries a full login and
                    // the counter becomes 2. The third failure reaches the break. At most three
                    // GET requests are sent per call.
                    if (retryopportunities == 0)
                    {
                        // get_accesstoken_by_refresh refills accesstoken through ref. Its result
                        // is not checked; the next pass of the loop decides whether the refreshed
                        // token is accepted.
                        VGglobal.get_accesstoken_by_refresh(callingmodule, libManager, ref accesstoken, licenseuser, 32);
                    }
                    if (retryopportunities == 1)
                    {
                        // A login result of -2 or -3 ends the method at once with that code and
                        // skips the final logging. Any other result lets the loop try a third
                        // request.
                        int loginresult = VGglobal.get_accesstoken_by_login(callingmodule, ref accesstoken, licenseuser, 12);
                        if ((loginresult == -2) || (loginresult == -3))
                        {
                            return loginresult;
                        }
                    }

                    // Reached only on the third failure. break leaves the loop with a failing
                    // status, so the check after the loop logs the failure and returnvalue stays
                    // -1.
                    if (retryopportunities > 1)
                    {
                        VGglobal.global_log_to_file(callingmodule, string.Format("get_groupinfo serious error, not recovering in token mechanism"), 555, logdetail.minimal);

                        break;
                    }
                    // The counter is incremented after the step has run, so refresh and login are
                    // each tried at most once per call.
                    retryopportunities++;
                }

            } while ((connectresult != HttpStatusCode.OK) && (connectresult != HttpStatusCode.Accepted));

            // connectresult here is either a success status or the failing status that caused the
            // break.
            if (connectresult == HttpStatusCode.OK || connectresult == HttpStatusCode.Accepted)
            {
                returnvalue = 0;
                VGglobal.global_log_to_file(callingmodule, string.Format("Group info {0} ", responsemessage), 208, logdetail.extensive);
            }
            else
            { VGglobal.global_log_to_file(callingmodule, string.Format("Call to group info not succeeded"), 44208, logdetail.minimal); }
        }
        catch (Exception error)
        {
            // Failures inside the request itself never reach this catch, because the inner catch
            // absorbs them. The logged pos shows where the exception came from: 0 means the
            // version lookup, 1 means building the URL or request, and 10 means the token recovery
            // calls.
            VGglobal.global_log_to_file(callingmodule, string.Format("Error on pos {1}  in get_groupinfo:  {0}", error.Message, pos), 443, logdetail.minimal);

            // The same -3 can also come up from a failed login inside the loop.
            return -3; 
        }

        return returnvalue;
          
       }
    /// <summary>
    /// sets up an internal connection to database to store the access_token (note that a login is still shared during an application (module)    
    /// </summary>
    /// <param name="callingmodule"></param>
    /// <param name="accesstoken"></param>
    /// <param name="refreshtoken"></param>
    /// <param name="source"></param>
    /// <param name="licenseuser"></param>
    /// <param name="calling"></param>
    private static void save_swyxtokens_to_database(string callingmodule, string accesstoken, string refreshtoken, int source , bool licenseuser, int calling)
    {
        // pos marks progress through encryption and the two writes so the catch can log which step
        // failed; after the second encryption it stays at 7 for all database writes.
        long pos = 0;
        try
        {
            // A source of 0 is logged as a login and any other value as a refresh token;
            // refresh_accesstoken passes 55, so its saves are logged as refresh.
            global_log_to_file(callingmodule, string.Format("save_swyxtokens_to_database source {0} source {1} calling {2}", (source == 0) ? "swyxlogin" : "refreshtoken",source,calling), 10033, logdetail.extensive);
            // Each call opens and closes its own connection; nothing is shared with the caller's
            // connections.
            string connectionstring = VGglobal.get_registry_generalconnectionstring(callingmodule);
            using (SqlConnection con = new SqlConnection(connectionstring))
            {
                // changing the main runtime variable for access_token
                con.Open();
                pos = 1; 
                byte[] encryptedbytedata = new byte[4096];
                pos = 2; 
                // from now on the rights in svg_ta_globalsettings are always ok
                pos = 3; 
                // encrypt_password is given the already open connection, so Open must come first.
                // The 4096-byte array allocated above is simply replaced by the returned array.
                encryptedbytedata = encrypt_password(callingmodule, con, accesstoken, 3, 3);
                pos = 4;

                byte[] encryptedbytedata2 = new byte[4096];
                pos = 5; 
                
                pos = 6; 
                // Both tokens are encrypted before any row is written, so a failure during
                // encryption leaves both stored values as they were.
                encryptedbytedata2 = encrypt_password(callingmodule, con, refreshtoken, 3, 4);
                pos = 7; 
                string sqlstring; 
                // licenseuser selects the pair of setting names: swyxaccess and swyxrefresh for
                // the license user, or the vgstatus-prefixed pair otherwise. The two readers below
                // use the same pairs, so reads and writes must agree on the flag.
                if (licenseuser)
                    sqlstring  = "select count(*) from svg_ta_globalsettings where settingname = 'swyxaccess'";
                else
                    sqlstring = "select count(*) from svg_ta_globalsettings where settingname = 'vgstatusswyxaccess'";


                // if the record does not yet exist then the update commando's will not work  
                int numberofrecords=0; 
                using (SqlCommand cmd = new SqlCommand(sqlstring, con))
                {
                    global_log_to_file(callingmodule, sqlstring, 344, logdetail.extensive);
                    // count(*) returns an int in SQL Server, so the cast holds. The count decides
                    // between insert and update, because an UPDATE on a missing row changes
                    // nothing and would silently drop the token.
                    numberofrecords= (int)cmd.ExecuteScalar();
                }


                // Zero rows means insert. Any other count, including duplicates, means update,
                // which rewrites every row carrying that setting name.
                if (numberofrecords == 0)
                {
                    if (licenseuser)
                        sqlstring = String.Format("Insert into svg_ta_globalsettings ([settingname], [settingbigbinvalue]) values ('swyxaccess', @parpw)");
                    else
                        sqlstring = String.Format("Insert into svg_ta_globalsettings ([settingname], [settingbigbinvalue]) values ('vgstatusswyxaccess', @parpw)");
                }
                else
                {
                    if (licenseuser)
                        sqlstring = String.Format("update svg_ta_globalsettings set [settingbigbinvalue] = @parpw where  [settingname] = 'swyxaccess'");
                    else
                        sqlstring = String.Format("update svg_ta_globalsettings set [settingbigbinvalue] = @parpw where  [settingname] = 'vgstatusswyxaccess'");
                }


                using (SqlCommand cmd = new SqlCommand(sqlstring, con))
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    // A byte[] value becomes a binary parameter, so the encrypted bytes are stored
                    // unchanged in settingbigbinvalue.
                    cmd.Parameters.AddWithValue("@parpw", encryptedbytedata); 
                    cmd.ExecuteNonQuery();
                }

                // The refresh token goes through the same count-then-insert-or-update sequence on
                // its own row. The writes are not in a transaction, so if the access-token write
                // succeeds and this one throws, the two rows hold tokens from different pairs.
                if (licenseuser)
                    sqlstring = "select count(*) from svg_ta_globalsettings where settingname = 'swyxrefresh'";
                else
                    sqlstring = "select count(*) from svg_ta_globalsettings where settingname = 'vgstatusswyxrefresh'";

                // if the record does not yet exist then the update commando's will not work
                using (SqlCommand cmd = new SqlCommand(sqlstring, con))
                {
                    global_log_to_file(callingmodule, sqlstring, 344, logdetail.extensive);
                    // The count variable is reused; it now counts refresh rows only.
                    numberofrecords = (int)cmd.ExecuteScalar();
                }


                if (numberofrecords == 0)
                {
                    if (licenseuser)
                        sqlstring = String.Format("Insert into svg_ta_globalsettings ([settingname], [settingbigbinvalue]) values ('swyxrefresh', @parpw)");
                    else
                        sqlstring = String.Format("Insert into svg_ta_globalsettings ([settingname], [settingbigbinvalue]) values ('vgstatusswyxrefresh', @parpw)");
                }
                else
                { 
                    if (licenseuser)
                        sqlstring = String.Format("update svg_ta_globalsettings set [settingbigbinvalue] = @parpw where  [settingname] = 'swyxrefresh'");
                    else
                        sqlstring = String.Format("update svg_ta_globalsettings set [settingbigbinvalue] = @parpw where  [settingname] = 'vgstatusswyxrefresh'");
                }


                using (SqlCommand cmd = new SqlCommand(sqlstring, con))
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.Parameters.AddWithValue("@parpw", encryptedbytedata2);
                    cmd.ExecuteNonQuery();
                }
            }
        }
        catch (Exception error)
        {
            // Failures are only logged and the caller is not told; whatever the steps before the
            // failure wrote stays in the table.
            VGglobal.global_log_to_file(callingmodule, string.Format("Error on pos {1} in save_swyxtokens_to_database:  {0}. Licenseuser = {2}", error.Message, pos,licenseuser), 443, logdetail.minimal);
        }
    }

  
    /// <summary>
    /// make sure there is a valid access_token available, if necessary first refresh or complete login
    /// </summary>
    /// <param name="callingmodule"></param>
    /// <param name="accesstoken"></param>
    /// <param name="licenseuser"></param>
    public static void get_accesstoken(string callingmodule, ref string accesstoken,bool licenseuser, int calling)
    {
        global_log_to_file(callingmodule, string.Format("get_accesstoken, licenseuser = {0}, calling = {1}",licenseuser,calling), 100331, logdetail.extensive);
        // The incoming value is discarded, and the result comes only from the database or a fresh
        // login. Nothing here checks that a stored token is still accepted; callers find that out
        // through failed requests and their retry ladders.
        accesstoken = string.Empty;
        // The boolean result is ignored. A missing row and a read error both leave accesstoken
        // empty, which sends control into the login branch.
        VGglobal.get_accesstoken_from_database(callingmodule, ref accesstoken, licenseuser);
        // the refreshmechanism is internal, so this client does not have to deal with it
        if (accesstoken == string.Empty)
        {
            // The login fills accesstoken through ref; its result code is not inspected here.
            get_accesstoken_by_login(callingmodule, ref accesstoken, licenseuser, 13);
        }
        else
        {
            global_log_to_file(callingmodule, string.Format("get_accesstoken_from_database in get_accesstoken, licenseuser = {0}", licenseuser), 10033, logdetail.extensive);
        }

    }
    /// <summary>
    // this function is for getting the SwyxIt! valid access_token from database 
    // The administrator needs to maintain the access_level if not bererlayer access is available 
    /// </summary>
    /// <param name="accesstoken"></param>
    /// <returns></returns>
    public static Boolean get_accesstoken_from_database(string callingmodule, ref string accesstoken, bool licenseuser)
    {
        // Returns true whenever no exception occurs, even when no row exists. Callers must inspect
        // accesstoken rather than the return value to learn whether a token was found; it is
        // written only when a row exists.
        bool returnvalue = true;
        bool accesslevel_is_available = false;
        try
        {
            global_log_to_file(callingmodule, string.Format("get_accesstoken_from_database licenuser= {0}", licenseuser), 10035, logdetail.extensive);
            string connectionstring = VGglobal.get_registry_generalconnectionstring(callingmodule);
            using (SqlConnection con = new SqlConnection(connectionstring))
            {
                con.Open();
                string sqlstring;
      
                if (licenseuser)
                    sqlstring = "select count(*) from svg_ta_globalsettings where settingname = 'swyxaccess'";
                else
                    sqlstring = "select count(*) from svg_ta_globalsettings where settingname = 'vgstatusswyxaccess'";

                int numberofrecords;
                using (SqlCommand cmd = new SqlCommand(sqlstring, con))
                {
                    global_log_to_file(callingmodule, sqlstring, 344, logdetail.extensive);
                    numberofrecords = (int)cmd.ExecuteScalar();
                }
                // Any positive count counts as present. With duplicate rows, ExecuteScalar below
                // takes the first column of the first row the server returns.
                if (numberofrecords > 0) { accesslevel_is_available = true; }

                if (accesslevel_is_available)
                {
                    byte[] encryptedbytedata = new byte[4096];
                    
                    if (licenseuser)
                        sqlstring = "select settingbigbinvalue from svg_ta_globalsettings where settingname = 'swyxaccess'";
                    else
                        sqlstring = "select settingbigbinvalue from svg_ta_globalsettings where settingname = 'vgstatusswyxaccess'";

                    using (SqlCommand cmd = new SqlCommand(sqlstring, con))
                    {
                        // A NULL column comes back as DBNull, and the cast to byte[] then throws.
                        // The catch turns this into a false return with accesstoken untouched.
                        encryptedbytedata = (byte[])cmd.ExecuteScalar();
                    }

    
                    // Decryption is given the same open connection; its text replaces accesstoken
                    // directly.
                    accesstoken = VGglobal.decrypt_password(callingmodule ,con, encryptedbytedata, 3,18);
                    global_log_to_file(callingmodule, string.Format("get_accesstoken_from_database succesfull, licenseuser = {0}.", licenseuser), 4299, logdetail.extensive);
                }
                else
                {
                    global_log_to_file(callingmodule, string.Format("get_accesstoken_from_database not succesfull, licenseuser = {0}.", licenseuser), 4299, logdetail.extensive);
                }
                returnvalue = true;

            }
        }
        catch (Exception error)
        {
            string errorstring = String.Format("Error in get_accesstoken_from_database from  svg_ta_globalsettings {0}, licenseuser = {1}.", error.Message, licenseuser);
            VGglobal.global_log_to_file(callingmodule, errorstring, 443, logdetail.minimal);

            // false is the only signal of an exception; the token variable keeps whatever it held
            // before.
            returnvalue = false;
        }
        return returnvalue;
    }
    /// <summary>
    // this function is for getting the SwyxIt! valid refreshtoken from database 
    // The administrator needs to maintain the access_level if not bererlayer access is available 
    /// </summary>
    /// <param name="refreshtoken"></param>
    /// <returns></returns>
    public static Boolean get_refreshtoken_from_database(string callingmodule, ref string refreshtoken, bool licenseuser)
    {
        // Same flow as the access-token read, but for the refresh row; true is returned unless an
        // exception occurs, and refreshtoken is written only when the row is read.
        bool returnvalue = true;
        bool accesslevel_is_available = false;

        try
        {
            global_log_to_file(callingmodule, string.Format("get_refreshtoken_from_database",licenseuser), 10036, logdetail.extensive);
            string connectionstring = VGglobal.get_registry_generalconnectionstring(callingmodule);
            using (SqlConnection con = new SqlConnection(connectionstring))
            {
                con.Open();
                string sqlstring;

                if (licenseuser)
                    sqlstring = "select count(*) from svg_ta_globalsettings where settingname = 'swyxrefresh'";
                else
                    sqlstring = "select count(*) from svg_ta_globalsettings where settingname = 'vgstatusswyxrefresh'";

                int numberofrecords;
                using (SqlCommand cmd = new SqlCommand(sqlstring, con))
                {
                    global_log_to_file(callingmodule, sqlstring, 344, logdetail.extensive);
                    numberofrecords = (int)cmd.ExecuteScalar();
                }
                // Here only exactly one row counts. Zero or duplicate rows both leave refreshtoken
                // unchanged and log at minimal level, whereas the access-token read accepts any
                // positive count.
                if (numberofrecords == 1) { accesslevel_is_available = true; }

                if (accesslevel_is_available)
                {
                    byte[] encryptedbytedata = new byte[4096];

                    if (licenseuser)
                        sqlstring = "select settingbigbinvalue from svg_ta_globalsettings where settingname = 'swyxrefresh'";
                    else
                        sqlstring = "select settingbigbinvalue from svg_ta_globalsettings where settingname = 'vgstatusswyxrefresh'";

                    using (SqlCommand cmd = new SqlCommand(sqlstring, con))
                    {
                        encryptedbytedata = (byte[])cmd.ExecuteScalar();
                    }


                    // The decrypted text replaces refreshtoken through ref; a NULL column makes
                    // the cast above throw, so this line is skipped.
                    refreshtoken = VGglobal.decrypt_password(callingmodule, con, encryptedbytedata, 3,13);
                    global_log_to_file(callingmodule, string.Format("get_refreshtoken_from_database succesfull."), 4299, logdetail.extensive);
                }
                else global_log_to_file(callingmodule, string.Format("get_refreshtoken_from_database not succesfull"), 4299, logdetail.minimal);
                returnvalue = true;

            }
        }
        catch (Exception error)
        {
            string errorstring = String.Format("Error in get_swyxtokens_from_database from  svg_ta_globalsettings {0}, licensuser = {1}.", error.Message,licenseuser);
            VGglobal.global_log_to_file(callingmodule, errorstring, 443, logdetail.minimal);

            returnvalue = false;
        }
        return returnvalue;
    }
    /// <summary>
    /// gets swyxversion via a REST-call, actuallay the rest-call ist done 3 times, because 2 address types are possible
    /// using management-rest-call productinfo (old, for swyx V8.301). If nog succeeds because of and if 404 code is returned, then call serviceprovider-rest-call productinfo (new)
    /// (the call will not resolve tenants/groups, because product implies no domain name)
    /// </summary>
    /// <returns></returns>
    private static int get_swyxversion_from_rest(string callingmodule, LibManager libManager, ref string accesstoken, Boolean userlicense)
    {
        // Returns a call code rather than the version: 12 when tenant/productinfo answered, 11
        // when serviceprovider/productinfo answered and 0 otherwise. The major version parsed from
        // the JSON is only logged. accesstoken is updated through ref as the retries replace it.
        global_log_to_file(callingmodule, string.Format("get_swyxversion_from rest"), 772, logdetail.extensive);
        string jsonstring = string.Empty;
        string checkurl;
        int swyxversion = 0;
        int retryopportunities = 0;
        int managementrestcallcode = 0;
        HttpStatusCode connectresult;
        System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
        // The ref token is reloaded from the database, or by login, before any request, so the
        // value the caller passed in is replaced.
        VGglobal.get_accesstoken(callingmodule,ref accesstoken, userlicense,23);

        // If there is still no token after this, no request is sent and the method returns 0.
        if (accesstoken != string.Empty)
        {
            // The first loop ends on OK, Accepted or NotFound. A 404 is taken to mean this
            // installation does not offer tenant/productinfo, not a token problem, so it causes no
            // retry and moves on to the fallback below.
            do
            {  
                checkurl = String.Format(@"{0}tenant/productinfo", VGglobal.get_registry_swyxapiendpoint(callingmodule));
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(checkurl);
                global_log_to_file(callingmodule, string.Format("get_swyxversion_from_rest {0}", checkurl), 443, logdetail.extensive);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "GET";

                httpWebRequest.Headers.Add(String.Format("Authorization: bearer {0}", accesstoken));

                // see if there are pablemissing
                int procedurelevel = 100;
                try
                {
                    // procedurelevel runs from 100 to 103 as the request advances; the catch logs
                    // it to show how far the request got.
                    procedurelevel = 101;
                    using (HttpWebResponse httpResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                    {
                        procedurelevel = 102;
                        using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                        {
                            procedurelevel = 103;
                            jsonstring = streamReader.ReadToEnd();

                            streamReader.Close();
                           
                            
                            global_log_to_file(callingmodule, jsonstring, 1001, logdetail.extensive);
                            // The code is set only after a body was read, and that happens only
                            // for a successful response because GetResponse throws on error
                            // statuses.
                            managementrestcallcode = 12;
                        }
                        connectresult = httpResponse.StatusCode;


                    }
                }
                catch (Exception error)
                {
                    // A 404 is detected by finding the text 404 in the exception message at any
                    // position after the first character. Any other failure, including timeouts or
                    // name-resolution errors, is treated as a token problem.
                    if (error.Message.IndexOf("404") > 0) { connectresult = HttpStatusCode.NotFound; }
                    else { connectresult = HttpStatusCode.Unauthorized; } 
                    global_log_to_file(callingmodule, string.Format("get_swyxversion_from_rest catch  on pos {0} message {1} statuscode {2}", procedurelevel,error.Message,connectresult), 443, logdetail.extensive);
                }
                if ((connectresult == HttpStatusCode.OK) || (connectresult == HttpStatusCode.Accepted)) { }
                else
                {
                    // NotFound bypasses the ladder and ends the loop through its condition.
                    if (connectresult != HttpStatusCode.NotFound)
                    {
                    // this returncode  can happen due to to connectivity issues with the Anygroup server, but also when the access_token was not correct

                        accesstoken = string.Empty;

                        // This is the same ladder as in get_groupinfo, but login results are
                        // ignored here. The counter is also shared with the fallback loop below.
                        if (retryopportunities == 0)
                        {
                            VGglobal.get_accesstoken_by_refresh(callingmodule, libManager, ref accesstoken, userlicense, 33);
                        }
                        if (retryopportunities == 1)
                        {
                             VGglobal.get_accesstoken_by_login(callingmodule, ref accesstoken, userlicense, 14);
                        }

                        if (retryopportunities > 1)
                        {
                            VGglobal.global_log_to_file(callingmodule, string.Format("get_swyxversion_from_rest serious error, not recovering in token mechanism"), 555, logdetail.extensive);

                            // break leaves connectresult at Unauthorized rather than NotFound, so
                            // the fallback is skipped and the method returns 0.
                            break;
                        }
                        retryopportunities++;


                    }
                }
            } while ((connectresult != HttpStatusCode.OK) && (connectresult != HttpStatusCode.Accepted) && (connectresult != HttpStatusCode.NotFound));

                // The second URL is tried only after tenant/productinfo explicitly answered 404.
                if (connectresult == HttpStatusCode.NotFound)
                { 
                    // this can happen because self hosted and multitenant installation have different access to the swyxversion information   
                    global_log_to_file(callingmodule, "get_swyxversion_from_rest trying productinfo via serviceprovider", 443, logdetail.extensive);
                    // This loop's catch never sets NotFound, so only success or the retry limit
                    // ends it. The counter continues from the first loop. Trace: the first loop
                    // fails once (refresh, counter 1), then gets a 404; a failure here goes
                    // straight to login (counter 2), and the next failure breaks.
                    do
                    {
                        
                        checkurl = String.Format(@"{0}serviceprovider/productinfo", get_registry_swyxapiendpoint(callingmodule));
                       
                        global_log_to_file(callingmodule, string.Format("2: get_swyxversion_from_rest {0}", checkurl), 443, logdetail.extensive);
                        HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(checkurl);
                        httpWebRequest.ContentType = "application/json";
                        httpWebRequest.Method = "GET";
                        httpWebRequest.Headers.Add(String.Format("Authorization: bearer {0}", accesstoken));

                    try
                    {
                        using (HttpWebResponse httpResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                        {
                            using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                            {
                                jsonstring = streamReader.ReadToEnd();
                                streamReader.Close();
                                global_log_to_file(callingmodule, jsonstring, 1001, logdetail.extensive);
                                managementrestcallcode = 11;
                            }
                            connectresult = httpResponse.StatusCode;
                        }
                    }
                    catch (Exception)
                    {
                        // Every failure counts as Unauthorized here, including a 404 from this
                        // second URL.
                        connectresult = HttpStatusCode.Unauthorized;
                    }

                    if ((connectresult == HttpStatusCode.OK) || (connectresult == HttpStatusCode.Accepted)) { }
                    else
                    {
                        if (connectresult != HttpStatusCode.NotFound)
                        {
                            // this returncode  can happen due to to connectivity issues with the Anygroup server, but also when the access_token was not correct

                            accesstoken = string.Empty;

                            // The ladder steps depend on the counter carried over from the first
                            // loop, so a refresh already tried there is not repeated.
                            if (retryopportunities == 0)
                            {
                                   VGglobal.get_accesstoken_by_refresh(callingmodule, libManager, ref accesstoken, userlicense, 34);
                            }
                            if (retryopportunities == 1)
                            {

                                VGglobal.get_accesstoken_by_login(callingmodule, ref accesstoken, userlicense, 15);

                            }

                            if (retryopportunities > 1)
                            {
                                VGglobal.global_log_to_file(callingmodule, string.Format("get_swyxversion_from_rest serious error, not recovering in token mechanism"), 555, logdetail.minimal);

                                // Leaving here keeps a failing status, so no JSON is parsed and
                                // the call code stays 0.
                                break;
                            }
                            retryopportunities++;


                        }
                    }
               } while ((connectresult != HttpStatusCode.OK) && (connectresult != HttpStatusCode.Accepted));
            }


            // jsonstring holds the body of whichever productinfo call succeeded last.
            if (connectresult == HttpStatusCode.OK || connectresult == HttpStatusCode.Accepted)
            {
                try
                {
                    // JavaScriptSerializer turns a JSON object into a dictionary, so the dynamic
                    // indexer reads the Version key. A missing key throws and is logged in the
                    // catch below.
                    dynamic json = serializer.Deserialize<dynamic>(jsonstring);
                    string swyxversionstring = json["Version"];
                    // Only the part before the first dot is kept, so "12.40.1" gives 12. A version
                    // with no dot, or one starting with a dot, leaves the number at 0. A
                    // non-numeric prefix makes Convert.ToInt32 throw, and that is logged.
                    int dotpos = swyxversionstring.IndexOf(".");

                    if (dotpos > 0)
                    {
                        swyxversion = System.Convert.ToInt32(swyxversionstring.Substring(0, dotpos));
                    }
                    else { }
                }
                catch (Exception error)
                {
                    VGglobal.global_log_to_file(callingmodule, string.Format("get_swyxversion_from_rest swyxversion error, json analysis: {0}", error.Message), 555, logdetail.minimal);
                }
            }
            else { }
        }
        global_log_to_file(callingmodule, string.Format("get_swyxversion_from_rest returning  management version {0} , swyx version - {1}", managementrestcallcode, swyxversion), 443, logdetail.extensive);
        // The call code, not the parsed version, is what callers receive.
        return managementrestcallcode;
    }
    #endregion


    /// <summary>
    /// Reads the installationpath value from a fixed key under HKEY_LOCAL_MACHINE and returns it as
    /// text, or an empty string on any failure. A missing key makes OpenSubKey return null, so the
    /// GetValue step throws and the log shows pos 3. A missing value returns the "" default instead
    /// of throwing.
    /// </summary>
    public static string get_registry_installationpath(string callingmodule)
    {
       
       string errorstring;
       long pos = 0;

       string query4path = string.Empty;
 
       try
       {
                pos = 1;
                // pos is advanced after each statement so the logged number identifies the exact
                // registry step that failed.
                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine; pos = 2;
                Microsoft.Win32.RegistryKey keysmac = key.OpenSubKey(@"SOFTWARE\Swyx\VisualGroups",Microsoft.Win32.RegistryKeyPermissionCheck.ReadSubTree); pos = 3;
                object o = keysmac.GetValue("installationpath", "");  pos = 4;
                query4path = o.ToString(); pos = 5;
                keysmac.Close(); pos = 6;
                key.Close(); pos = 7;
       }

       catch (Exception ex)
       {
           errorstring = String.Format("Error in getting registryvalue installationpath pos {0} error {1}", pos, ex.Message);
           global_log_to_file(callingmodule,errorstring, 1039, logdetail.minimal);
           query4path = "";
       }

       return query4path;
    }

    /// <summary>
    /// returns the unique server id (Server/Licensing/ClientID in the global configuration)
    /// </summary>
    /// <returns> Unique server id </returns>
    public static string get_serveruid(string callingmodule)
    {
        // Opens a configuration-library session, picks Windows or token authentication from the
        // database flag, and reads the Server/Licensing/ClientID GUID from the global
        // configuration. An absent item returns the Guid.Empty default as text. An empty string
        // comes back only after an exception. The using block disposes the LibManager on both
        // paths.
        string serveruid = string.Empty;
        string smacprovider = string.Empty; 
        string queryurl = string.Empty;  
        int calllevel = 0;

        
        try
        {
            using (LibManager libManager = new LibManager())
            {
                 // check_usewindowsuser_in_cds returns true unless the database explicitly sets
                 // the flag to '0'. Windows authentication is therefore the default, including
                 // when the database cannot be read.
                 if(VGglobal.check_usewindowsuser_in_cds(callingmodule)) 
                 {
                    global_log_to_file(callingmodule, String.Format("Going to cds windowstrusted "), 30, logdetail.extensive);
                    libManager.AuthenticationMode = SProxyObject.AuthenticationMode.WindowsTrusted;
                 }
                 else
                 {
                    global_log_to_file(callingmodule, String.Format("Going to cds Swyx user "), 31, logdetail.extensive);
                    libManager.AuthenticationMode = SProxyObject.AuthenticationMode.SwyxUser;
                    // A bearer token is attached only in this branch; the Windows-trusted session
                    // sends none.
                    libManager.EncodedJasonWebToken = VGglobal.get_accesstoken(callingmodule,null);
                 }
                // The base URL comes from the registry and is set after the authentication
                // settings but before the first call through the session.
                libManager.WSBaseUrl= VGglobal.get_registry_swyxadmin(callingmodule); 

                SWConfigDataClientLib.Proxies.GlobalConfig.GlobalConfigItems globalConfigItems = libManager.GetGlobalConfigItems();
                Guid serverClientId = globalConfigItems.ReadGlobalConfigGuidItem("Server", "Licensing", "ClientID", Guid.Empty);
                return serverClientId.ToString();  
            }          
        }
        catch (Exception ex1)
        {
            global_log_to_file(callingmodule, String.Format("Error in getting server unique ID {0}", ex1.Message), 99, logdetail.minimal);
        }

     return string.Empty; 

     }


    /// <summary>
    /// Returns false only when exactly one usewindowsuser row has settingvalue '0'. No row, another
    /// value, duplicate rows or a database error all give true. pos stays 100 throughout, so the
    /// error log always shows 100.
    /// </summary>
    public static Boolean check_usewindowsuser_in_cds(string callingmodule)
    {
        Boolean returnvalue = true;
        int pos = 100;
        try
        {
            
            string connectionstring = VGglobal.get_registry_generalconnectionstring(callingmodule);
  
            using (SqlConnection con = new SqlConnection(connectionstring))
            {
                con.Open();
                string sqlstring;
                int numberofrecords;


                sqlstring = "select count(*) from svg_ta_globalsettings where settingname = 'usewindowsuser' and settingvalue = '0'";

               
                using (SqlCommand cmd = new SqlCommand(sqlstring, con))
                {
                    global_log_to_file(callingmodule, sqlstring, 344, logdetail.extensive);
                    numberofrecords= (int)cmd.ExecuteScalar();
                }

                // With two matching rows the count is 2 and the default true is kept.
                if (numberofrecords == 1)
                { 
                     returnvalue = false;

                }

            }
        }
        catch (Exception error)
        {
            global_log_to_file(callingmodule, string.Format("Error in  check_usewindowsuser_in_cds pos {0} error {1}",pos,error.Message), 1039, logdetail.minimal);
        }

        return returnvalue; 
    }

    /// <summary>
    /// makes a new swyxuser; uses the rest functions if an api user domain is configured, the web service functions otherwise
    /// </summary>
    /// <param name="userid"></param>
    /// <param name="loginusername"></param>
    /// <param name="loginpassword"></param>
    /// <returns></returns>
    public static Boolean create_swyxuser_and_swyxpassword_choice(string callingmodule, LibManager libManager , ref int userid, string loginusername, string loginpassword, Boolean licenseuser,int calling)
    {
        // An empty API user domain in the registry selects the classic web-service path, and any
        // value selects the REST path. Afterwards, for the license user only, the stored access
        // token is updated and the license is rechecked. Logging always uses the fixed module name
        // admin, regardless of callingmodule.
        Boolean returnvalue = false;
        int pos = 10;
        try
        {
            global_log_to_file("admin", string.Format("create_swyxuser_and_swyxpassword_choice (calling {0}, licenseuser {1})", calling, licenseuser), 41526, logdetail.extensive);
            if (VGglobal.get_registry_swyxapiuserdomain(callingmodule, true)==string.Empty)
            {
                pos = 11;
                global_log_to_file(("admin"), "create_swyxuser_and_swyxpassword", 4156, logdetail.extensive);
               
                pos = 12;
                returnvalue = create_swyxuser_and_swyxpassword(callingmodule, ref userid, loginusername, loginpassword, licenseuser); // this is the callable classic webservice-mechanism
             

                pos = 13;
            }
            else
            {
                pos = 21; 
                global_log_to_file("admin", "create_swyxuser_and_swyxpassword_for_swyxon_with_rest", 4156, logdetail.extensive);
                pos = 22; 
                returnvalue = VGglobal.create_swyxuser_and_swyxpassword_for_swyxon_with_rest(callingmodule, ref userid, loginusername, loginpassword, licenseuser);
                pos = 23; 
            }


        }
        catch (Exception error)
        {
            // After an exception returnvalue stays false, so the token update and license check
            // below are skipped.
            global_log_to_file("admin", String.Format("create_swyxuser_and_swyxpassword_choice (at pos {0}): error {1}",pos,error.Message), 41526, logdetail.minimal);

        }
        global_log_to_file("admin", string.Format("create_swyxuser_and_swyxpassword_choice (calling {0}, licenseuser {1} returnvalue {2})", calling, licenseuser, returnvalue), 415261, logdetail.extensive);
        // These steps run outside the try, so a database or license-check exception here
        // propagates to the caller. The connection is opened only for update_accesstoken and is
        // closed when the using block ends.
        if ((returnvalue) && (licenseuser))
        {

            string connectionstring = VGglobal.get_registry_generalconnectionstring(callingmodule);
            using (SqlConnection con = new SqlConnection(connectionstring))
            {
                con.Open();
                VGglobal.update_accesstoken("admin",con);
            }
         }
        if ((returnvalue) && (licenseuser))
        {
            global_log_to_file("admin", string.Format("create_swyxuser_and_swyxpassword_choice (calling {0}, licenseuser {1} returnvalue {2}) GOING to do checklicense", calling, licenseuser, returnvalue), 415261, logdetail.extensive);
            // checklicense runs only after the connection used for the token update has been
            // closed.
            VGglobal.checklicense(callingmodule);
            global_log_to_file("admin", string.Format("create_swyxuser_and_swyxpassword_choice (calling {0}, licenseuser {1} returnvalue {2}) AFTER checklicense", calling, licenseuser, returnvalue), 415261, logdetail.extensive);
         
        }



        return returnvalue; 
    }
    /// <summary>
    /// exchanges the refreshtoken via a REST-call for a new access_token and refreshtoken and saves both in the database
    /// </summary>
    /// <param name="callingmodule"></param>
    /// <param name="con"></param>
    /// <param name="refreshtoken"></param>
    /// <returns></returns>
    public static Boolean refresh_accesstoken(string callingmodule, SqlConnection con,string refreshtoken)
    {
        // Posts the refresh token to the refreshtoken endpoint. When the status is OK, it stores
        // the returned access and refresh tokens through save_swyxtokens_to_database, which opens
        // its own connection. Errors are only logged.
        global_log_to_file(callingmodule, string.Format("get_accesstoken_by_refresh"), 772, logdetail.extensive);
        try
        {
             
            string serveraccesstoken = string.Empty;

            Licenseinfo licenseinfo;
            //Create Serializer Object. Refers to assembly: System.Web.Extensions.dll, located at C:\Windows\Microsoft.NET\Framework\v4.0.30319 folder
            System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();


            // The endpoint is read with the fixed module name reporting, not callingmodule; only
            // the log lines use callingmodule.
            string checkurl = String.Format(@"{0}refreshtoken", VGglobal.get_registry_swyxapiendpoint("reporting"));

            global_log_to_file(callingmodule, string.Format("get_accesstoken_by_refresh with {0}", checkurl), 772, logdetail.extensive);
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(checkurl);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "POST";
 
            using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
            {
                // The body is a bare JSON string: the token wrapped in double quotes, so abc is
                // sent as "abc" with the quotes.
                streamWriter.Write(String.Format("\"{0}\"", refreshtoken));
                streamWriter.Flush();
                streamWriter.Close();
            }
            // GetResponse throws for error statuses, so a rejected refresh token ends in the catch
            // and nothing is saved.
            using (HttpWebResponse httpResponse = (HttpWebResponse)httpWebRequest.GetResponse())
            {
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    string jsonstring = streamReader.ReadToEnd();

                    streamReader.Close();
                    var jss = new JavaScriptSerializer();
                    // Licenseinfo is filled from the JSON by property name; any property without a
                    // matching key keeps its default value.
                    licenseinfo = jss.Deserialize<Licenseinfo>(jsonstring);

                }

                global_log_to_file(callingmodule, String.Format("Response is {0}", httpResponse.StatusCode), 773, logdetail.extensive);
                if (httpResponse.StatusCode == HttpStatusCode.OK)
                {
                  
                    serveraccesstoken = licenseinfo.AccessToken;
                    refreshtoken = licenseinfo.RefreshToken;
                    // licenseuser is passed as true, so the new pair always lands in the
                    // swyxaccess and swyxrefresh rows, and source 55 is logged as a refresh.
                    save_swyxtokens_to_database(callingmodule, serveraccesstoken, refreshtoken, 55, true,101);
                }
                else
                { }

            }
        }
        catch (Exception error)
        {
            // An exception from the request, deserialization or saving is logged here and leaves
            // the stored tokens unchanged.
            VGglobal.global_log_to_file(callingmodule, string.Format("Error  in get_accesstoken_by_refresh:  {0}", error.Message), 443, logdetail.minimal);
        }
          
       
        return false;
    }
}
