/*
 * Logs in to a REST API whose base address comes from get_registry_swyxapiendpoint, and recovers
 * once from an expired password. get_accesstoken_by_login posts the login id and password to the
 * login path. It hands the returned access and refresh tokens to the caller and to
 * save_swyxtokens_to_database, and maps failures to swyxhttpreturn codes. When the error message
 * contains "(432", it calls changepassword and then tries the login one more time. changepassword
 * builds a new password with secure_random, sends it with a PUT to the password path and stores it
 * through write_swyx_userinfo.
 */
using System;
using System.IO;
using System.Web;
using System.Net;
using System.Text;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Web.Script.Serialization;
using Microsoft.IdentityModel.Tokens;
using Microsoft.IdentityModel.JsonWebTokens;

    public partial class VGglobal
    {
        /// <summary>
        /// Returns 0 when no exception occurs, including when the login id is empty, and a negative
        /// swyxhttpreturn code otherwise. accesstoken is assigned only on an OK response. calling
        /// is only written to the trace log and passed on to save_swyxtokens_to_database.
        /// </summary>
        public static int get_accesstoken_by_login(string callingmodule, ref String accesstoken, bool licenseuser, int calling)
        {
            global_log_to_file(callingmodule, $"get_accesstoken_by_login in VGGlobal from calling {calling}", 772, (long)VGLOGCATEGORIES.ErrLogCategoryTrace);
            // step drives the single password-change retry: 0 before any expiry, 1 right after an
            // expired login, and 2 for the retry round, after which a second expiry no longer sets
            // it back to 1.
            Int32 step = 0;
            Licenseinfo licenseinfo;
            var js = new JavaScriptSerializer();
            String myuri = String.Format("{0}login", get_registry_swyxapiendpoint(callingmodule));

            // pos records how far the request got, from 1000 before sending to 1007 before
            // parsing, and is printed in the WebException log so a failure can be placed in the
            // send or the receive steps.
            Int32 pos = 1000;
            string swyxloginuserid = "";
            string swyxpassword = "";
            string refreshtoken = "";
            Int32 overallreturn = 0;
            Int32 overallcount = 0;
            Int32 actualcount = 0;

            // overallcount is 1 after the first pass, so this outer loop ends after one pass
            // whatever overallreturn is; the retry after a password change happens in the inner
            // loop.
            do
            {
                overallreturn = 0;
                do
                {
                    try
                    {
                        // On the retry round the result of the expired attempt is cleared, so a
                        // successful retry returns 0.
                        if (step == 1)  // password change was in previous try
                        {
                            step = 2; // catch it valid for one round
                            overallreturn = 0;
                        }

                        // Called on every round, including the retry after changepassword, with
                        // the login id and password passed by ref.
                        get_swyxuserinfo(callingmodule, ref actualcount, ref swyxloginuserid, ref swyxpassword, licenseuser);

                        global_log_to_file(callingmodule, $"get_accesstoken_by_login: X{swyxloginuserid}X", 9775, (long)VGLOGCATEGORIES.ErrLogCategoryTrace);

                        if (swyxloginuserid != String.Empty)
                        {
                            string tmpuserdomain = get_registry_swyxapiuserdomain(callingmodule, false);
                            // A configured domain is appended as a suffix: user "u1" with domain
                            // "dom" becomes "u1@dom", and a domain that already starts with "@" is
                            // appended as it is.
                            if (tmpuserdomain.Trim().Length > 0)
                            {
                                if (tmpuserdomain.StartsWith("@"))
                                    swyxloginuserid = swyxloginuserid + tmpuserdomain;
                                else
                                    swyxloginuserid = swyxloginuserid + '@' + tmpuserdomain;
                            }
                            global_log_to_file(callingmodule, $"get_accesstoken_by_login: after userdomaincheck X{swyxloginuserid}X, myuri X{myuri}X password X{"xxxxx"}X", 9775, (long)VGLOGCATEGORIES.ErrLogCategoryTrace);
                            var httpWebRequest = (HttpWebRequest)WebRequest.Create(myuri);
                            httpWebRequest.ContentType = "application/json";
                            httpWebRequest.Method = "POST";

                            using (var streamWriter = new StreamWriter((httpWebRequest.GetRequestStream())))
                            {
                                // The body is a JSON object with loginId and password; the logged
                                // copy on the next line replaces the password with a mask.
                                string json = js.Serialize(new { loginId = swyxloginuserid, password = swyxpassword });
                                global_log_to_file(callingmodule, $"get_accesstoken_by_login: sending X{js.Serialize(new { loginId = swyxloginuserid, password = "xxxxx" })}X", 9775, (long)VGLOGCATEGORIES.ErrLogCategoryJson);
                                streamWriter.Write(json);
                                pos = 1001;
                                streamWriter.Flush();
                                pos = 1002;
                                streamWriter.Close();
                                pos = 1003;
                                // HttpWebRequest.GetResponse throws a WebException for error
                                // status codes, which is where the expiry and connect failures are
                                // detected.
                                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                                using (httpResponse)
                                {
                                    pos = 1004;
                                    String s;
                                    using (var reader = new StreamReader(httpResponse.GetResponseStream()))
                                    {
                                        pos = 1005;
                                        s = reader.ReadToEnd();
                                        pos = 1006;
                                        reader.Close();
                                        pos = 1007;
                                        // The body is deserialized before the status check, so a
                                        // body that does not parse lands in the general catch as
                                        // SWYX_EXCEPTION.
                                        licenseinfo = (new JavaScriptSerializer()).Deserialize<Licenseinfo>(s);
                                    }
                                    global_log_to_file(callingmodule, string.Format("Response is {0} and json = {1}", httpResponse.StatusCode, "xxxxx"), 773, (long)VGLOGCATEGORIES.ErrLogCategoryTrace);
                                    if (httpResponse.StatusCode == HttpStatusCode.OK)
                                    {
                                        accesstoken = licenseinfo.AccessToken;
                                        refreshtoken = licenseinfo.RefreshToken;
                                        // The new token pair is stored together with licenseuser
                                        // and calling after it has been handed to the caller.
                                        save_swyxtokens_to_database(callingmodule, accesstoken, refreshtoken, 0, licenseuser, calling);
                                    }
                                }
                            }
                        }
                        else
                        {
                            global_log_to_file(callingmodule, string.Format("Check license is empty"), 1773, (long)VGLOGCATEGORIES.ErrLogCategoryError);
                        }
                    }
                    catch (WebException ex)
                    {
                        string s = string.Format("88 WebException error on pos {3} in get_accesstoken_by_login for user {2}: {0}, webstatus {1}", ex.Message, ex.Status, swyxloginuserid, pos);
                        global_log_to_file(callingmodule, s, 443, (long)VGLOGCATEGORIES.ErrLogCategoryError);
                        overallreturn = (Int32)swyxhttpreturn.SWYX_EXCEPTION;
                        // A message containing "(432" is treated as an expired password. Only the
                        // first such failure, while step is 0, arms the change, so an expiry on
                        // the retry round just returns SWYX_PASSWORD_EXPIRED.
                        if (ex.Message.IndexOf("(432") >= 0)
                        {
                            overallreturn = (Int32)swyxhttpreturn.SWYX_PASSWORD_EXPIRED;
                            if (step == 0)
                                step = 1;
                        }
                        // A connect failure overrides both codes set above.
                        if (ex.Status == WebExceptionStatus.ConnectFailure)
                            overallreturn = (Int32)swyxhttpreturn.SWYX_CONNECT_ERR;
                    }
                    catch (Exception ex)
                    {
                        string s = string.Format("88 Exception error in get_accesstoken_by_login for user {1}: {0}", ex.Message, swyxloginuserid);
                        global_log_to_file(callingmodule, s, 444, (long)VGLOGCATEGORIES.ErrLogCategoryError);
                        overallreturn = (Int32)swyxhttpreturn.SWYX_EXCEPTION;
                    }

                    // The result of changepassword is not used; the inner loop repeats once, with
                    // step turning from 1 into 2, whether or not the change succeeded.
                    if (step == 1)  // password expired
                    {
                        changepassword(callingmodule, swyxloginuserid, ref swyxpassword, licenseuser);
                    }
                } while (step == 1 && step < 3);
                overallcount++;
                if (overallreturn != (Int32)swyxhttpreturn.SWYX_PASSWORD_EXPIRED || overallcount >= 1)
                    global_log_to_file(callingmodule, string.Format("get_accesstoken_by_login: returning X{0}X after {1} tries", overallreturn, overallcount), 39775, (long)VGLOGCATEGORIES.ErrLogCategoryTrace);
            } while (overallcount < 1 && overallreturn == (Int32)swyxhttpreturn.SWYX_PASSWORD_EXPIRED);  // trying one more
            return overallreturn;
        }
        /// <summary>
        /// Sends the current password and a freshly generated one to the password path with PUT. On
        /// an OK response it stores the new password through write_swyx_userinfo with user id 0.
        /// The caller's password variable is not reassigned here. Returns SWYX_STATUS_OK unless an
        /// exception maps to a connect error or a general error.
        /// </summary>
        static int changepassword(string callingmodule, string swyxusername, ref String swyxpassword, bool licenseuser)
        {
            var js = new JavaScriptSerializer();
            String myuri = String.Format("{0}password", get_registry_swyxapiendpoint(callingmodule));
            global_log_to_file(callingmodule, string.Format("changepassword with {0}", myuri), 772, (long)VGLOGCATEGORIES.ErrLogCategoryTrace);
            Int32 overallreturn = (Int32)swyxhttpreturn.SWYX_STATUS_OK;
            Int32 swyxuserid = 0;
            String newpassword = string.Empty;

            // Both templates fill three slots from secure_random, ranging 0 to 999, 1 to 366 and 0
            // to 59. For example, draws of 42, 17 and 5 fill the slots with 42, 18 and 5.
            // licenseuser picks which fixed text surrounds them.
            if (licenseuser == true)
            {
                newpassword = $"{secure_random(1000)}_PK{secure_random(366) + 1}troi@_{secure_random(60)}_ruy";
            }
            else
            {
                newpassword = $"YUWA{secure_random(1000)}_PK{secure_random(366) + 1}Ytroi@!_{secure_random(60)}_kavo";
            }


            try
            {
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(myuri);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "PUT";
                using (var streamWriter = new StreamWriter((httpWebRequest.GetRequestStream())))
                {
                    string json = js.Serialize(new { loginId = swyxusername, password = swyxpassword, newPassword = newpassword });
                    streamWriter.Write(json);
                    streamWriter.Flush();
                    streamWriter.Close();
                }

                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (httpResponse)
                {
                    global_log_to_file(callingmodule, string.Format("Response changepassword is {0}", httpResponse.StatusCode), 773, (long)VGLOGCATEGORIES.ErrLogCategoryTrace);
                    // Only an OK response persists the new password; any other outcome leaves the
                    // stored credentials untouched by this method.
                    if (httpResponse.StatusCode == HttpStatusCode.OK)
                    {
                        write_swyx_userinfo(callingmodule, swyxuserid, swyxusername, newpassword, licenseuser);
                    }
                }
            }
            catch (WebException ex)
            {
                string s = string.Format("WebException error in ChangePassword for user {2}: {0}, webstatus {1}", ex.Message, ex.Status, swyxusername);
                global_log_to_file(callingmodule, s, 443, (long)VGLOGCATEGORIES.ErrLogCategoryError);
                if (ex.Status == WebExceptionStatus.ConnectFailure)
                    overallreturn = (Int32)swyxhttpreturn.SWYX_CONNECT_ERR;
            }
            catch (Exception ex)
            {
                string s = string.Format("Exception error in ChangePassword for user {1}: {0}", ex.Message, swyxusername);
                global_log_to_file(callingmodule, s, 444, (long)VGLOGCATEGORIES.ErrLogCategoryError);
                overallreturn = (Int32)swyxhttpreturn.SWYX_EXCEPTION;
            }

            return overallreturn;
        }
        /// <summary>
        /// Draws four bytes from the cryptographic generator, reads them as an unsigned 32-bit
        /// value and reduces it modulo maxvalue, giving 0 to maxvalue minus 1. A value of 1234567
        /// with maxvalue 1000 yields 567. maxvalue must be positive, since 0 divides by zero.
        /// </summary>
        static int secure_random(int maxvalue)
        {
            byte[] buffer = new byte[4];
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(buffer);
            }
            return (int)(BitConverter.ToUInt32(buffer, 0) % (uint)maxvalue);
        }
        // log levels and return codes of the REST login helpers
        public enum VGLOGCATEGORIES { ErrLogCategoryError = 0, ErrLogCategoryTrace = 4, ErrLogCategoryJson = 6 }
        /// <summary>
        /// Returned as Int32 by both methods: 0 is success and each failure has its own negative
        /// code. -7 comes back when the retry round after a password change also reports an expired
        /// password.
        /// </summary>
        public enum swyxhttpreturn { SWYX_STATUS_OK = 0, SWYX_CONNECT_ERR = -2, SWYX_EXCEPTION = -3, SWYX_PASSWORD_EXPIRED = -7 }
    }
