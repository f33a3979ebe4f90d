/*
 * Talks to a tenant REST API and a PBX configuration client library to look up a feature profile
 * id, create a queue user and sync a user's parallel-group membership, and encrypts or decrypts
 * stored passwords. The password routines read a VGKey value through the caller's open
 * SqlConnection. With a key they use AES, without one machine-scoped DPAPI, each with a per-mode
 * IV or entropy field, so a value only round-trips while the key's presence and the passwordmode
 * stay the same. The REST calls take their URL from registry settings. The public methods' main
 * work runs in try blocks that log failures instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Text;
using System.Linq;
using System.Configuration.Install;
using System.Collections;
using System.ServiceProcess;


using Microsoft.Win32;

using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

using System.Data;
using System.Data.SqlClient;
using System.Web.Script.Serialization;
using SWConfigDataClientLib;

using Microsoft.IdentityModel.Tokens;
using Microsoft.IdentityModel.JsonWebTokens;


using System.ComponentModel.Design;
using System.Security.Cryptography;

public partial class VGglobal
{

        /// <summary>
        /// Sends a GET for the tenant's feature profile list and returns the ProfileId of the
        /// profile whose GlobalId equals tmpfeatureuuid, ignoring case. If several profiles match,
        /// the last one wins because the loop keeps overwriting the result. For example,
        /// [{GlobalId:"a1",ProfileId:5},{GlobalId:"B2",ProfileId:7}] with tmpfeatureuuid "b2"
        /// returns 7. If nothing matches, the request fails or the payload can't be walked, the
        /// result is 0.
        /// </summary>
        public static int get_featureprofileid(string callingmodule, string tmpfeatureuuid, string accesstoken)
        {

                global_log_to_file(callingmodule, string.Format("get_featureprofileid"), 772);
                int featureprofileid = 0;
                string url = string.Empty;

                HttpWebRequest request;
                HttpStatusCode webRequestStatus;
                JavaScriptSerializer js = new JavaScriptSerializer();

                if (get_registry_swyxapiuserdomain(callingmodule,false) != string.Empty ) 
                {
                        url = string.Format("{0}tenant/featureprofiles", get_registry_swyxapiendpoint(callingmodule));
                }
                else
                {
                    url = string.Format("{0}tenants/1/featureprofiles", get_registry_swyxapiendpoint(callingmodule));
                    
                }


                request = (HttpWebRequest)WebRequest.Create(url);

                request.ContentType = "application/json";
                request.Method = "GET";
                // Headers.Add with a single "name: value" string splits at the first colon, giving
                // an Authorization header whose value is "bearer " plus the token.
                request.Headers.Add(string.Format("Authorization: bearer {0}", accesstoken));


                string JSONPayload;
                try
                {
                        // GetResponse throws WebException for error status codes such as 401 or
                        // 500. Those go straight to the outer catch and leave the result at 0, so
                        // the status check below only ever sees successful codes.
                        using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                        {
                                using (var sr = new StreamReader(response.GetResponseStream()))
                                {
                                        JSONPayload = sr.ReadToEnd();
                                        sr.Close();
                                        // The full response body, including every profile, is
                                        // written to the log.
                                        global_log_to_file(callingmodule, JSONPayload, 1001);
                                }
                                webRequestStatus = response.StatusCode;



                        }
                        //response eintrag auswerten

                        if ((webRequestStatus == HttpStatusCode.OK)
                            || (webRequestStatus == HttpStatusCode.Accepted))
                        {
                                // JavaScriptSerializer turns a JSON array into an object array and
                                // each JSON object into Dictionary<string, object>. The loops
                                // therefore expect an array of objects. Any other shape makes the
                                // cast give null or the iteration throw, which ends in the catch
                                // with a result of 0.
                                var responseTenantFeatureProfileList = js.Deserialize<dynamic>(JSONPayload);
                                foreach (dynamic currentTenantFeatureProfile in responseTenantFeatureProfileList)
                                {
                                        Dictionary<string, dynamic> TenantFeatureProfileValues = currentTenantFeatureProfile as Dictionary<string, dynamic>;
                                        // These three values are reset for each profile, so a
                                        // profile lacking a key can't inherit the value from the
                                        // previous one.
                                        int tmpProfileId = 0;
                                        string tmpUUIDid = string.Empty;
                                        string tmpName = string.Empty;
                                        foreach (KeyValuePair<string, dynamic> tenantFeatureProfileEntry in TenantFeatureProfileValues)
                                        {

                                                // Keys are matched ignoring case, so "globalid" or
                                                // "GLOBALID" are read the same way.
                                                if (string.Compare(tenantFeatureProfileEntry.Key, "GlobalId", true) == 0)
                                                {
                                                        tmpUUIDid = tenantFeatureProfileEntry.Value;
                                                }
                                                if (string.Compare(tenantFeatureProfileEntry.Key, "Name", true) == 0)
                                                {
                                                        tmpName = tenantFeatureProfileEntry.Value;
                                                }
                                                if (string.Compare(tenantFeatureProfileEntry.Key, "ProfileId", true) == 0)
                                                {
                                                        try
                                                        {
                                                                // A ProfileId that Convert.ToInt32 can't handle is
                                                                // ignored, and the profile is treated as having id
                                                                // 0.
                                                                tmpProfileId = Convert.ToInt32(tenantFeatureProfileEntry.Value);
                                                        }
                                                        catch (Exception)
                                                        {
                                                        }
                                                }








                                        }
                                        // Every profile is logged. Only a case-insensitive
                                        // GlobalId match replaces the returned id.
                                        if (string.Compare(tmpUUIDid, tmpfeatureuuid, true) == 0)
                                        {
                                                global_log_to_file(callingmodule, string.Format("Selected: name {0} profileid {1}  globalid {2} xmlglobalid {3}", tmpName, tmpProfileId, tmpUUIDid, tmpfeatureuuid), 85);
                                                featureprofileid = tmpProfileId;
                                        }
                                        else
                                        {
                                                global_log_to_file(callingmodule, string.Format("name {0} profileid {1}  globalid {2} xmlglobalid {3}", tmpName, tmpProfileId, tmpUUIDid, tmpfeatureuuid), 85);
                                        }


                                }


                        }






                }
                catch (Exception)
                {
                        webRequestStatus = HttpStatusCode.Unauthorized;
                }

                // A return of 0 means either that no profile matched or that the request failed;
                // callers can't tell which.
                return featureprofileid;




        }


        /// <summary>
        /// Creates a queue user over REST and, for normal queues, uploads its files. It first reads
        /// default ids from global configuration with the caller's credentials, then gets an access
        /// token and POSTs a small JSON body to the users collection. On 201 Created the body is
        /// parsed as the new user id into curuserid. Returns 0 on success or when no token was
        /// obtained, -4 for any other non-error status, and -6 on any exception, with errormessage
        /// set in that case.
        /// </summary>
        public static int create_velvodex_queueuser_via_restapi_static(string callingmodule, string queuename, ref string errormessage, ref int curuserid, string loginusername, string loginpassword, bool normalqueue)
        {
                global_log_to_file(callingmodule, string.Format("create_velvodex_queueuser_via_restapi_static"), 772);
                int retv = 0;
                // Only goes into the error log to hint at the failing step; it is 1000 until the
                // file upload has run and 1037 afterwards.
                int errorpos = 1000;

                JavaScriptSerializer js = new JavaScriptSerializer();

                string postData;


                string accesstoken = string.Empty;
                int locationid = 0;
                int adminprofileid = 0;
                int callingrightprofileid = 0;



                try
                {


                        using (SWConfigDataClientLib.LibManager mgr = new SWConfigDataClientLib.LibManager())
                        {
                                // The out value is reset once the manager is constructed, so
                                // callers see a nonzero id only after a successful creation.
                                curuserid = 0;

                                // Credential authentication with the caller's login, against the
                                // admin base URL stored in the registry.
                                mgr.AuthenticationMode = SProxyObject.AuthenticationMode.Credentials;
                                mgr.WSBaseUrl = get_registry_swyxadmin("admin");
                                mgr.Username = loginusername;
                                mgr.Password = loginpassword;

                                var items = mgr.GetGlobalConfigItems();
                                adminprofileid = items.DefaultAdminProfileID;
                                locationid = items.DefautLocationID;
                                // -1 is the fallback when the AllCallsId item is missing. These
                                // three ids are only written to the log below.
                                callingrightprofileid = items.ReadGlobalConfigIntItem("Setup", "AccessProfile", "AllCallsId", -1);



                        }




                        global_log_to_file(callingmodule, string.Format("create_velvodex_queueuser_via_restapi_static with following id values: LocationID {0} adminProfileID {1} ({2})  CallingRightsProfileId {3}", locationid, adminprofileid, "Default adminid from globalconfigitems", callingrightprofileid), 9000);

                        // The added handler is process-wide and accepts a server certificate only
                        // when SslPolicyErrors is None.
                        ServicePointManager.ServerCertificateValidationCallback +=
                            (sender, certificate, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; };

                        // The token comes back through the out parameter. When it is empty, the
                        // whole REST part is skipped and the method returns 0 with curuserid still
                        // 0.
                        get_accesstoken_for_swyxon_and_onetimeuse(callingmodule, loginusername, loginpassword, out accesstoken);

                        if (accesstoken != string.Empty)
                        {
                                string fpuuid = get_registry_swyxonfeatureprofileuuid(callingmodule);
                                if (fpuuid != string.Empty)
                                {
                                        get_featureprofileid(callingmodule, fpuuid, accesstoken);
                                }

                                string url = string.Empty;

                                // Same URL choice as in get_featureprofileid, here for the users
                                // collection.
                                if (get_registry_swyxapiuserdomain(callingmodule,false) != string.Empty)
                                {
                                        url = string.Format("{0}tenant/users", get_registry_swyxapiendpoint(callingmodule));
                                }
                                else
                                {
                                        url = string.Format("{0}tenants/1/users", get_registry_swyxapiendpoint(callingmodule));
                                }
                                global_log_to_file(callingmodule, string.Format("Going to restservice via {0}", url), 27777);


                                // POST with bearer authentication; the body is written to the
                                // request stream before GetResponse is called.
                                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);

                                request.ContentType = "application/json";
                                request.Method = "POST";
                                request.Headers.Add(string.Format("Authorization: bearer {0}", accesstoken));

                                using (var streamWriter = new StreamWriter(request.GetRequestStream()))
                                {
                                        // The body is built by hand, and the doubled braces in the
                                        // format strings produce single braces. For queuename
                                        // "Sales" it becomes a leading space followed by
                                        // {"Name":"Sales","Comment":"VG
                                        // Queue","ShortName":"visgroup"} spread over lines.
                                        postData = " ";
                                        postData += string.Format("{{\n");
                                        postData += string.Format("\"Name\":\"{0}\",\n", queuename);
                                        postData += string.Format("\"Comment\":\"VG Queue\",\n");
                                        postData += string.Format("\"ShortName\":\"visgroup\"\n");



                                        postData += string.Format("}}\n");
                                        global_log_to_file(callingmodule, postData, 7777);
                                        global_log_to_file(callingmodule, string.Format("after json"), 7777);

                                        streamWriter.Write(postData);
                                        streamWriter.Flush();
                                        // The request stream has to be closed before GetResponse
                                        // so that the request body is complete when it is sent.
                                        streamWriter.Close();

                                }

                                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                                {
                                        string json;
                                        using (var sr = new StreamReader(response.GetResponseStream()))
                                        {
                                                json = sr.ReadToEnd();
                                                sr.Close();
                                        }
                                        global_log_to_file(callingmodule, string.Format("Response is {0} and json = {1}", response.StatusCode, json), 773);
                                        // Only 201 Created counts as success. The body is then
                                        // expected to be the bare numeric id: "1234" sets
                                        // curuserid to 1234. A non-numeric body makes
                                        // Convert.ToInt32 throw, which lands in the catch with -6.
                                        if (response.StatusCode == System.Net.HttpStatusCode.Created)
                                        {

                                                curuserid = Convert.ToInt32(json);

                                                // Normal queues get their files and sound files
                                                // uploaded through a second credential-based manager
                                                // that uses the id just created.
                                                if (normalqueue)
                                                {
                                                        using (SWConfigDataClientLib.LibManager mgr = new SWConfigDataClientLib.LibManager())
                                                        {

                                                                mgr.AuthenticationMode = SProxyObject.AuthenticationMode.Credentials;
                                                                mgr.WSBaseUrl = get_registry_swyxadmin("admin");
                                                                mgr.Username = loginusername;
                                                                mgr.Password = loginpassword;

                                                                retv = uploadfiles_static(mgr, curuserid, ref errormessage, false);
                                                                errorpos = 1037;
                                                                retv = uploadsoundfiles_static(mgr, curuserid, false, loginusername, loginpassword);


                                                        }
                                                }
                                                retv = 0;
                                        }
                                        else
                                        {
                                                retv = -4;

                                        }
                                }
                        }
                        global_log_to_file(callingmodule, string.Format("Returning from create_velvodex_queueuser_via_restapi_static: {0}", retv), 83);
                }
                catch (Exception ex)
                {
                        
                        // The exception text goes back through errormessage, and the log records
                        // errorpos to show how far the method got.
                        errormessage = string.Format("Error in create_velvodex_queueuser {0}.", ex.Message);
                        global_log_to_file(callingmodule, string.Format("{2} Error in create_velvodex_queueuser_via_restapi_static {1}: {0}", ex.Message, "VG_License_user", errorpos), 82, 0);

                        retv = -6;
                }
                return retv;

        }

        private static bool username_not_in_domain(string domain, string username)
        {

                int iPos = username.IndexOf("@");
                if (iPos < 0) return false;
                if (iPos == (username.Length - 1)) return true;
                if (string.Compare(domain, username.Substring(iPos + 1), true) != 0) return true;
            return false;
        }
            
        /// <summary>
        /// True when username contains an '@' anywhere: "bob@x" gives true, "bob" gives false.
        /// </summary>
        private static bool domain_already_in_username(string username)
        {


            if (username.IndexOf("@") >= 0) return true;
            return false;

        }


        /// <summary>
        /// Looks up the groups found by the name filter built from queuenameid. For each one, it
        /// adds the user when curprio is nonzero and the user isn't yet a member, and removes the
        /// user when curprio is 0 and they are a member. The other two cases leave the membership
        /// unchanged. The reason argument only appears in the log. Any failure is logged and not
        /// rethrown.
        /// </summary>
        public static void update_velvodex_group_parallel(string callingmodule, int queuenameid, int swyxuserid, int curprio, int reason)
        {
            string groupname = string.Empty;
            string comment = string.Empty;

            try
            {
                global_log_to_file(callingmodule, string.Format("update_velvodex_group_parallel queuenameid {0} swyxuserid {1} curprio {2} reason {3}", queuenameid, swyxuserid, curprio, reason), 2377);


                using (SWConfigDataClientLib.LibManager swxmgr = new SWConfigDataClientLib.LibManager())
                {
                    swxmgr.WSBaseUrl = get_registry_swyxadmin("admin");
                    // Unlike the queue-user creation, this uses JWT authentication with a token
                    // from get_accesstoken rather than a login and password.
                    swxmgr.AuthenticationMode = SProxyObject.AuthenticationMode.Jwt;
                    swxmgr.EncodedJasonWebToken = get_accesstoken(callingmodule, null);
                    string searchQueuename = string.Format("VisualGroups parallel {0}", queuenameid);

                    SWConfigDataClientLib.Proxies.Groups.GroupEnum swyxgr = swxmgr.GetGroupEnum();

                    swyxgr.ExecuteNameFilter(searchQueuename);

                    foreach (SWConfigDataClientLib.Proxies.Groups.GroupEntry ge in swyxgr.PrimaryCollection)
                    {

                        // Membership is looked up by the pair of user id and group id.
                        if (ge.MembershipEntryCollection.ContainsObjectByPrimaryKey(swyxuserid, ge.GroupID))
                        {
                            if (curprio == 0)
                            {
                                ge.MembershipEntryCollection.Remove(ge.MembershipEntryCollection.GetObjectByPrimaryKey(swyxuserid, ge.GroupID));
                                global_log_to_file(callingmodule, string.Format("ge.MembershipEntryCollection.Remove groupid {0} swyxuserid {1} ", ge.GroupID, swyxuserid), 55556, SeverityLevels.Warning);
                            }
                        }
                        else
                        {
                            if (curprio != 0)
                            {
                                // New members get the library's defaults first, then the group,
                                // the user and Position 1.
                                SWConfigDataClientLib.Proxies.Groups.MembershipEntry me = new SWConfigDataClientLib.Proxies.Groups.MembershipEntry();
                                me.SetDefaultValues();
                                me.GroupID = ge.GroupID;
                                me.UserID = swyxuserid;
                                me.Position = 1;
                                ge.MembershipEntryCollection.Add(me);
                                global_log_to_file(callingmodule, string.Format("ge.MembershipEntryCollection.Add groupid {0} swyxuserid {1} ", ge.GroupID, swyxuserid), 555588, SeverityLevels.Warning);
                            }
                        }

                    }
                    // Called once after all matching groups have been processed, with their added
                    // and removed memberships.
                    swyxgr.Update();






                }
            }
            catch (Exception ex)
            {

                global_log_to_file(callingmodule, string.Format("error in update_velvodex_group_parallel error: {0}", ex.Message), 23773, 0);
            }

        }






        /// <summary>
        /// Encrypts with AES using the given key and IV and PKCS7 padding, in the default mode of
        /// Aes.Create, which is CBC. The StreamWriter encodes the text as UTF-8 without a BOM. A
        /// null or empty plaintext, key or IV throws ArgumentNullException. The Key and IV setters
        /// throw unless the key is 16, 24 or 32 bytes and the IV is 16 bytes.
        /// </summary>
        static byte[] EncryptStringToBytes_Aes(string plainText, byte[] Key, byte[] IV)
        {
            // Check arguments.
            if (plainText == null || plainText.Length <= 0)
                throw new ArgumentNullException("plainText");
            if (Key == null || Key.Length == 0)
                throw new ArgumentNullException("Key");
            if (IV == null || IV.Length == 0)
                throw new ArgumentNullException("IV");
            byte[] encrypted;

            // Create an Aes object
            // with the specified key and IV
            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = Key;
                aesAlg.IV = IV;
                aesAlg.Padding = PaddingMode.PKCS7;

                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                // Create the streams used for encryption.
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            //Write all data to the stream.
                            swEncrypt.Write(plainText);
                        }
                        // Reached after the StreamWriter is disposed, which flushes and closes the
                        // CryptoStream so the final padded block is written. MemoryStream.ToArray
                        // still works after the stream has been closed.
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }


            // Return the encrypted bytes from the memory stream.
            return encrypted;

        }

        /// <summary>
        /// Reverses EncryptStringToBytes_Aes and needs the same key, IV and padding. A wrong key or
        /// IV, or truncated data, normally fails the padding check and throws
        /// CryptographicException to the caller. The StreamReader decodes the result as UTF-8
        /// unless it finds a BOM.
        /// </summary>
        static string DecryptStringFromBytes_Aes(byte[] cipherText, byte[] Key, byte[] IV)
        {
            // Check arguments.
            if (cipherText == null || cipherText.Length == 0)
                throw new ArgumentNullException("cipherText");
            if (Key == null || Key.Length == 0)
                throw new ArgumentNullException("Key");
            if (IV == null || IV.Length == 0)
                throw new ArgumentNullException("IV");

            // Declare the string used to hold
            // the decrypted text.
            string plaintext = null;

            // Create an Aes object
            // with the specified key and IV.
            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = Key;
                aesAlg.IV = IV;
                aesAlg.Padding = PaddingMode.PKCS7;
                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                // Create the streams used for decryption.
                using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {
                            // Read the decrypted bytes from the decrypting stream
                            // and place them in a string.
                            plaintext = srDecrypt.ReadToEnd();
                        }
                    }
                }
            }

            return plaintext;

        }

        /// <summary>
        /// Reads VGKey with ExecuteScalar on the caller's connection, which must already be open. A
        /// missing row returns null and selects DPAPI. A database NULL comes back as DBNull, so the
        /// byte[] cast throws and the method returns null. passwordmode 0 to 4 picks the entropy or
        /// IV field. Any exception is logged with errorpos, caller and the branch flag, where true
        /// means DPAPI, and null is returned.
        /// </summary>
        public static byte[] encrypt_password(string callingmodule,SqlConnection con, string password_to_encrypt,int passwordmode, int caller)
        {
            string Text;
            byte[] settingbinvalue_key;
            byte[] encrypted_password = null;
            int errorpos = 0;
            bool behavior = true;
            Text = "select settingbinvalue from svg_ta_globalsettings where settingname = 'VGKey'";



            try
            {

                errorpos = 1;
                using (SqlCommand myCommand = new SqlCommand(Text, con))
                {
                        settingbinvalue_key = (byte[])myCommand.ExecuteScalar();
                }
                errorpos = 2;



                if (settingbinvalue_key == null)
                {
                        // The password's UTF-8 bytes are protected with LocalMachine scope, which
                        // binds the output to this machine rather than to a user account, so only
                        // decrypt_password running on the same machine can read it back.
                        behavior = true;
                        errorpos = 3; 
                        encrypted_password = Encoding.UTF8.GetBytes(password_to_encrypt);

                        errorpos = 4;
                        if (passwordmode == 0)
                        {
                                encrypted_password = ProtectedData.Protect(encrypted_password, cds_entropy, DataProtectionScope.LocalMachine);
                        }

                        if (passwordmode == 1)
                        {
                                encrypted_password = ProtectedData.Protect(encrypted_password, smtp_entropy, DataProtectionScope.LocalMachine);
                        }

                        if (passwordmode == 2)
                        {
                                encrypted_password = ProtectedData.Protect(encrypted_password, ldap_entropy, DataProtectionScope.LocalMachine);
                        }

                        if (passwordmode == 3)
                        {
                                encrypted_password = ProtectedData.Protect(encrypted_password, token_entropy, DataProtectionScope.LocalMachine);
                        }

                        if (passwordmode == 4)
                        {
                                encrypted_password = ProtectedData.Protect(encrypted_password, sql_entropy, DataProtectionScope.LocalMachine);
                        }

                        errorpos = 5;
                }
                else
                {
                        // With a key row, the output is AES ciphertext that can be decrypted
                        // wherever the same VGKey value is read.
                        behavior = false;
                        errorpos = 6;

                        if (passwordmode == 0)
                        {
                                encrypted_password = EncryptStringToBytes_Aes(password_to_encrypt, settingbinvalue_key, cds_entropy_reser);
                        }

                        if (passwordmode == 1)
                        {
                                encrypted_password = EncryptStringToBytes_Aes(password_to_encrypt, settingbinvalue_key, smtp_entropy_reser);
                        }

                        if (passwordmode == 2)
                        {
                                encrypted_password = EncryptStringToBytes_Aes(password_to_encrypt, settingbinvalue_key, ldap_entropy_reser);
                        }

                        if (passwordmode == 3)
                        {
                                encrypted_password = EncryptStringToBytes_Aes(password_to_encrypt, settingbinvalue_key, token_entropy_reser);
                        }

                        if (passwordmode == 4)
                        {
                                encrypted_password = EncryptStringToBytes_Aes(password_to_encrypt, settingbinvalue_key, cds_entropy_reser);
                        }

                        errorpos = 7;

                }




            }
            catch (Exception Ex)
            {
                    global_log_to_file(callingmodule, String.Format("1 Error in encrypt_password (pos = {0}, caller ({2}), method({3})): {1}", errorpos, Ex.Message,caller,behavior), 7443, 0);

            }
            return encrypted_password;

        }

            /// <summary>
            /// Mirrors encrypt_password: the same key lookup, the same branch choice and the same
            /// per-mode entropy or IV. A value can only be decrypted while the VGKey row is in the
            /// same state, present or absent, and has the same bytes as when it was encrypted. Any
            /// failure is logged and gives String.Empty, for example DPAPI data from another
            /// machine or AES data after the key changed.
            /// </summary>
            public static string decrypt_password(string callingmodule, SqlConnection con, byte[] password_to_decrypt, int passwordmode, int caller)
            {
                string Text;
                byte[] settingbinvalue_key;
                string decrypted_password = String.Empty;
                bool behavior = true;
                Text = "select settingbinvalue from svg_ta_globalsettings where settingname = 'VGKey'";

                int errorpos = 0;

                try
                {
                        errorpos = 1;
                        using (SqlCommand myCommand = new SqlCommand(Text, con))
                        {
                                settingbinvalue_key = (byte[])myCommand.ExecuteScalar();
                        }
                        errorpos = 2; 

                        if (settingbinvalue_key == null)
                        {
                                errorpos = 3;
                                if (passwordmode == 0)
                                {
                                        password_to_decrypt = ProtectedData.Unprotect(password_to_decrypt, cds_entropy, DataProtectionScope.LocalMachine);
                                }

                                if (passwordmode == 1)
                                {
                                        password_to_decrypt = ProtectedData.Unprotect(password_to_decrypt, smtp_entropy, DataProtectionScope.LocalMachine);
                                }

                                if (passwordmode == 2)
                                {
                                        password_to_decrypt = ProtectedData.Unprotect(password_to_decrypt, ldap_entropy, DataProtectionScope.LocalMachine);
                                }

                                if (passwordmode == 3)
                                {
                                        password_to_decrypt = ProtectedData.Unprotect(password_to_decrypt, token_entropy, DataProtectionScope.LocalMachine);
                                }

                                if (passwordmode == 4)
                                {
                                        password_to_decrypt = ProtectedData.Unprotect(password_to_decrypt, sql_entropy, DataProtectionScope.LocalMachine);
                                }



                                errorpos = 4;
                                // The unprotected bytes are decoded as UTF-8, matching the
                                // Encoding.UTF8.GetBytes call in encrypt_password.
                                decrypted_password = Encoding.UTF8.GetString(password_to_decrypt);

                                errorpos = 5;
                        }
                        else
                        {
                                behavior = false;
                                errorpos = 6;
                                if (passwordmode == 0)
                                {
                                        decrypted_password = DecryptStringFromBytes_Aes(password_to_decrypt, settingbinvalue_key, cds_entropy_reser);
                                }

                                if (passwordmode == 1)
                                {
                                        decrypted_password = DecryptStringFromBytes_Aes(password_to_decrypt, settingbinvalue_key, smtp_entropy_reser);
                                }

                                if (passwordmode == 2)
                                {
                                        decrypted_password = DecryptStringFromBytes_Aes(password_to_decrypt, settingbinvalue_key, ldap_entropy_reser);
                                }

                                if (passwordmode == 3)
                                {
                                        decrypted_password = DecryptStringFromBytes_Aes(password_to_decrypt, settingbinvalue_key, token_entropy_reser);
                                }

                                if (passwordmode == 4)
                                {
                                        decrypted_password = DecryptStringFromBytes_Aes(password_to_decrypt, settingbinvalue_key, cds_entropy_reser);
                                }
                                errorpos = 7;
                        }



                }
                catch (Exception Ex)
                {
                        global_log_to_file(callingmodule, String.Format("2 Error in decrypt_password (pos = {0}, caller ({2}), method({3})): {1}", errorpos, Ex.Message, caller, behavior), 7443, 0);

                }
                return decrypted_password;

            }

        /// <summary>
        /// Initialized once when the class is first used, so later registry changes are not seen
        /// unless the field is assigned again.
        /// </summary>
        public static bool clientusercalllogging = get_clientusercalllogging();

        // log level of PBX group membership changes
        public static class SeverityLevels
        {
                public const long Warning = 3;
        }

        /// <summary>
        /// Returns true only when the clientusercalllogging value under the application's HKLM key
        /// parses to exactly 1. A missing key makes OpenSubKey return null and the GetValue call
        /// throw. A missing value yields an empty string that Convert.ToInt32 rejects. Both cases,
        /// and any non-numeric text, end in the catch and give false.
        /// </summary>
        public static bool get_clientusercalllogging()
        {
                bool clientusercalllogging = false;
                try
                {

                        RegistryKey regkey = Microsoft.Win32.Registry.LocalMachine;
                        // Opened read-only for the subtree; no write access is needed just to read
                        // the flag.
                        RegistryKey regswyx = regkey.OpenSubKey(@"SOFTWARE\Velvodex\VisualGroups", RegistryKeyPermissionCheck.ReadSubTree);
                        int tmp = Convert.ToInt32(regswyx.GetValue("clientusercalllogging", string.Empty).ToString());
                        regswyx.Close();
                        regkey.Close();
                        if (tmp == 1) clientusercalllogging = true;

                }
                catch (Exception)
                {
                }
                return clientusercalllogging;

        }


}
