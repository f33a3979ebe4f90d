/*
 * Logs in to a REST API whose base address is read from the registry, and can replace the stored
 * account password with a random one. get_accesstoken_by_login reads the stored user name and
 * password, adds the configured user domain and POSTs them as JSON to the "login" path. On an OK
 * reply it hands back the access token and saves it and the refresh token. changepassword builds a
 * new random password, PUTs the old and new passwords to the "password" path, and on success
 * writes the new one to storage. Both turn web failures into _PbxSettings result codes, with a
 * failed connection reported as RESULT_NOCONNECT.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.IO;
using System.Net;
using System.IO.Compression;
using System.Timers;
using IpPbxCDSClientLib;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Web.Script.Serialization;
using IpPbxCDSSharedLib;



//====================================================================================
// CDS Global Values and Methods
//====================================================================================

public partial class VGglobal
{

    /// <summary>
    /// Returns 0 when no exception is thrown, and sets accesstoken only on an OK reply. A
    /// WebException gives RESULT_ERROR, RESULT_INVALID_USER or RESULT_NOCONNECT, and any other
    /// exception gives RESULT_ERROR. licenseuser picks which stored account is used; calling is
    /// only logged and passed on to the token save.
    /// </summary>
    public static int get_accesstoken_by_login(string callingmodule, ref string accesstoken, bool licenseuser, int calling)
    {

        global_log_to_file(callingmodule, string.Format("get_accesstoken_by_login in VGGlobal from calling {0}", calling), 772, 4);

        int need_changepassword = 0;

        Licenseinfo licenseinfo;

        JavaScriptSerializer json = new JavaScriptSerializer();

        string myuri;
        myuri = String.Format("{0}login", get_registry_swyxapiendpoint(callingmodule));

        // Progress marker written into the WebException log, so the log shows how far the request
        // got. 1000 means the failure came before the request body was fully written, and 1004 or
        // higher means a response was received.
        int i = 1000;

        string swyxuserid = ""; string swyxpassword = ""; string swyxrefreshtoken = "";

        int swyxpasswordtimestamp = 0;

        int tries = 0;

        try
        {

            // licenseuser selects which stored credentials fill the user id, password and
            // timestamp.
            get_swyxuserinfo(callingmodule, ref swyxpasswordtimestamp, ref swyxuserid, ref swyxpassword, licenseuser);

            global_log_to_file(callingmodule, string.Format("get_accesstoken_by_login: X{0}X", swyxuserid), 9775, 4);

            // With no stored user id no request is sent: the method returns 0 and accesstoken
            // keeps whatever the caller passed in.
            if (swyxuserid != string.Empty)
            {

                string userdomain = get_registry_swyxapiuserdomain(callingmodule, false);

                if (userdomain.Trim().Length > 0)
                {
                    //see if starts with @. then simply add otherwise insert with @
                    if (userdomain.StartsWith("@"))
                    {
                        swyxuserid = swyxuserid + userdomain;
                    }

                    else
                    {
                        swyxuserid = swyxuserid + "@" + userdomain;
                    }
                }

                global_log_to_file(callingmodule, string.Format("get_accesstoken_by_login: after userdomaincheck X{0}X, myuri X{1}X password X{2}X", swyxuserid, myuri, "xxxxx"), 9775, 4);

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(myuri);

                //set some specific values for the post
                request.ContentType = "application/json";
                request.Method = "POST";

                //get the request stream and start writing our specific signin json according to swagger
                using (StreamWriter streamWriter = new StreamWriter(request.GetRequestStream()))
                {

                    // The body sent carries the real password, while the logged copy on the next
                    // line replaces it with a mask.
                    string json_to_send = json.Serialize(new { username = swyxuserid, password = swyxpassword });

                    global_log_to_file(callingmodule, string.Format("get_accesstoken_by_login: sending X{0}X", json.Serialize(new { username = swyxuserid, password = "xxxxx" })), 9775, 6);

                    streamWriter.Write(json_to_send);

                    i = 1001;

                    streamWriter.Flush();

                    i = 1002;

                    streamWriter.Close();

                    i = 1003;
                }

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    i = 1004;
                    using (StreamReader streamReader = new StreamReader(response.GetResponseStream()))
                    {
                        i = 1005;
                        var responseText = streamReader.ReadToEnd();
                        i = 1006;
                        streamReader.Close();
                        i = 1007;
                        //extract the swyx response
                        JavaScriptSerializer sr = new JavaScriptSerializer();
                        // The reply JSON is mapped onto Licenseinfo, which supplies AccessToken
                        // and RefreshToken below.
                        licenseinfo = sr.Deserialize<Licenseinfo>(responseText);
                    }

                    global_log_to_file(callingmodule, string.Format("Response is {0} and json = {1}", response.StatusCode, "xxxxx"), 773, 4);

                    //if all worked fine
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        //and pass back
                        accesstoken = licenseinfo.AccessToken;
                        swyxrefreshtoken = licenseinfo.RefreshToken;
                        // The tokens are saved so that later code can use them without logging in
                        // again.
                        save_swyxtokens_to_database(callingmodule, accesstoken, swyxrefreshtoken, 0, licenseuser, calling);
                    }
                }

            }

            else
            {
                global_log_to_file(callingmodule, string.Format("Check license is empty", new object[1]), 1773, 0);
            }


        }

        catch (WebException ex)
        {
            string exceptionmessage = string.Format("88 WebException error on pos {3} in get_accesstoken_by_login for user {2}: {0}, webstatus {1}", ex.Message, ex.Status, swyxuserid, i);

            global_log_to_file(callingmodule, exceptionmessage, 443, 0);

            need_changepassword = _PbxSettings.RESULT_ERROR;

            //must we do a change password?
            if (ex.Message.IndexOf("(432") >= 0)
            {
                need_changepassword = _PbxSettings.RESULT_INVALID_USER;
            }

            if (ex.Status == WebExceptionStatus.ConnectFailure)
            {
                need_changepassword = _PbxSettings.RESULT_NOCONNECT;
            }
        }

        catch (Exception ex)
        {
            string exceptionmessage = string.Format("88 Exception error in get_accesstoken_by_login for user {1}: {0}", ex.Message, swyxuserid);

            global_log_to_file(callingmodule, exceptionmessage, 444, 0);

            need_changepassword = _PbxSettings.RESULT_ERROR;
        }

        // Counts the single pass through the method and is used only in the closing log line.
        tries++;

        global_log_to_file(callingmodule, string.Format("get_accesstoken_by_login: returning X{0}X after {1} tries", need_changepassword, tries), 39775, 4);

        return need_changepassword;

    }


    /// <summary>
    /// Returns RESULT_OK unless an exception occurs. The new password is stored only when the
    /// server answers OK, so after any failure the stored password stays as it was.
    /// </summary>
    private static int changepassword(string callingmodule, string swyxusername, ref string swyxpassword, bool licenseuser)
    {
        JavaScriptSerializer json = new JavaScriptSerializer();


        string myuri;
        myuri = String.Format("{0}password", get_registry_swyxapiendpoint(callingmodule));


        global_log_to_file(callingmodule, string.Format("changepassword with {0}", myuri), 772, 4);

        int result = _PbxSettings.RESULT_OK;

        string new_password = string.Empty;

        // Six random bytes are split into three unsigned 16-bit numbers, each from 0 to 65535. For
        // example, bytes 0x01 0x02 give 513 on a little-endian machine.
        byte[] randombytes = new byte[6];
        using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
        {
            rng.GetBytes(randombytes);
        }
        int random0 = BitConverter.ToUInt16(randombytes, 0);
        int random1 = BitConverter.ToUInt16(randombytes, 2);
        int random2 = BitConverter.ToUInt16(randombytes, 4);

        // licenseuser picks one of two fixed templates. Note the placeholder order {0}, {2}, {1}:
        // random2 comes before random1 in the text.
        if (licenseuser)
        {
            new_password = string.Format("{0}_PK{2}troi@_{1}_ruy", random0, random1, random2);
        }
        else
        {
            new_password = string.Format("YUWA{0}_PK{2}Ytroi@!_{1}_lopez", random0, random1, random2);
        }

        try
        {

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(myuri);

            //set some specific values for the post
            request.ContentType = "application/json";
            request.Method = "PUT";

            //get the request stream and start writing our specific signin json according to swagger
            using (StreamWriter streamWriter = new StreamWriter(request.GetRequestStream()))
            {
                //send the password change
                string json_to_send = json.Serialize(new { username = swyxusername, oldPassword = swyxpassword, newPassword = new_password });
                streamWriter.Write(json_to_send);
                streamWriter.Flush();
                streamWriter.Close();
            }

            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {

                global_log_to_file(callingmodule, string.Format("Response changepassword is {0}", response.StatusCode), 773, 4);

                //if all worked fine
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    // The new password is written back with the same licenseuser flag, so the next
                    // login reads it from storage.
                    write_swyx_userinfo(callingmodule, 0, swyxusername, new_password, licenseuser);
                }
            }

        }

        catch (WebException ex)
        {
            string exceptionmessage = string.Format("WebException error in ChangePassword for user {2}: {0}, webstatus {1}", ex.Message, ex.Status, swyxusername);

            global_log_to_file(callingmodule, exceptionmessage, 443, 0);
            result = _PbxSettings.RESULT_ERROR;
            // A refused or unreachable connection is reported separately from other web errors.
            if (ex.Status == WebExceptionStatus.ConnectFailure)
            {
                result = _PbxSettings.RESULT_NOCONNECT;
            }
        }

        catch (Exception ex)
        {
            string exceptionmessage = string.Format("Exception error in ChangePassword for user {1}: {0}", ex.Message, swyxusername);

            global_log_to_file(callingmodule, exceptionmessage, 444, 0);
            result = _PbxSettings.RESULT_ERROR;
        }

        return result;
    }
}
