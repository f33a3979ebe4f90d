/*
 * Runs a queue-warning check on a 10-second timer. Each tick reads every queue that has at least
 * one threshold set and counts live figures for it from the reporting tables: waiting calls, busy
 * and available agents, average answer time, service level and missed calls. It turns each figure
 * into a warning level of 1 or 2 and stores it through svg_sp_insertwarning. Once per minute
 * stamp, a tick also reads the stored access token and, if it expires within five minutes, trades
 * the stored refresh token for new tokens over the REST endpoint. Tokens and passwords sit
 * encrypted in svg_ta_globalsettings, where encrypt_password and decrypt_password choose DPAPI or
 * AES by whether a VGKey row exists. A separate static routine checks a protected licence blob
 * against a server string and a date.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Timers;
using System.Web.Script.Serialization;
using System.Net;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.Win32;

namespace EvvaNia
{
    /// <summary>
    /// Instance members only start the timer and handle its ticks; everything else is static.
    /// Because the timer itself is a static field, the most recent call to Start owns it, and the
    /// tick handler turns that same field off and on again.
    /// </summary>
    class warningmonitor
    {
        /// <summary>
        /// Created in Start. The tick handler sets Enabled to false as its first step and back to
        /// true as its last, so no new interval is counted while a pass over the queues is still
        /// running.
        /// </summary>
        private static System.Timers.Timer warningmonitortimer;
        /// <summary>
        /// Holds the minute stamp (day * 10000 + hour * 100 + minute) of the last tick that ran the
        /// token check. The start value of -1 can never equal a real stamp, so the first tick
        /// always checks. Example: day 7 at 14:05 gives 71405.
        /// </summary>
        private static int lastaccesstokencheck = -1;

        /// <summary>
        /// The first tick fires 10000 ms after Enabled is set. Every later tick is paced by the
        /// handler, which re-enables the timer only after its work is done, so the real gap between
        /// passes is 10 seconds plus the run time of a pass.
        /// </summary>
        public void Start()
        {
            global_log_to_file(string.Format("Starting , warningmonitor"), ((int)5608), 0);
            warningmonitortimer = new System.Timers.Timer();
            warningmonitortimer.Elapsed += monitorwarningtimer_Elapsed;
            warningmonitortimer.Interval = 10000;
            warningmonitortimer.Enabled = true;

        }

        /// <summary>
        /// Writes a log line at level 0 and nothing else.
        /// </summary>
        public void Stop()
        {
            global_log_to_file(string.Format("Stopping , warningmonitor"), ((int)5611), 0);
        }

        /// <summary>
        /// Every log call in this class that is not made directly on VGglobal comes through here,
        /// with the module name fixed to "reporting". Errors are logged at level 0 and most detail
        /// lines at level 3 or 4.
        /// </summary>
        private static void global_log_to_file(string message, int pos, long messageloglevel)
        {
            VGlogging.global_log_to_file("reporting", message, pos, messageloglevel);
        }

        /// <summary>
        /// Returns 0 when the stored key is valid, -4 when no settings row exists, -1 on a checksum
        /// mismatch, -2 when the key's server string differs from serverstring, -3 when the end
        /// date has passed and -5 on any exception. The ref outputs are filled while decoding, so
        /// they already hold the decoded values when -1, -2 or -3 comes back. serverstring must be
        /// at least 36 characters long, or ElementAt throws and the result is -5.
        /// </summary>
        public static int analyse_coulancekey(string callingmodule, ref bool enhanced, ref int licensenumber, ref int licensesystem, string serverstring, ref DateTime coulancedate,
            ref int supervisorlicenses )
        {

            int i, k, cntr;
            string fileserverstring;
            long checkfromfile = -1;
            long checkIndb = 0; // aantal licenses + system + alle caracters serverstring ascii waarden (behalve 8, 13, 18  en 23) +jaar + dag int + tot mid nacht van vervaldatum

            // Uses VGglobal's connection string, not the method of the same name in this class.
            string connectionString = VGglobal.get_registry_generalconnectionstring("report");

            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(connectionString))
                {
                    sqlConnection.Open();
                    //First check if record is there or not
                    int nrofrow;
                    // The existence check comes first so that a missing row returns -4 instead of
                    // failing on a null cast further down.
                    using (SqlCommand command = new SqlCommand("select count(*) from svg_ta_globalsettings where settingname = 'coulance'", sqlConnection))
                    {
                        command.CommandType = CommandType.Text;
                        nrofrow = Convert.ToInt32(command.ExecuteScalar());
                    }

                    if (nrofrow == 0)
                    {
                        return (-4);
                    }
                    using (SqlCommand command2 = new SqlCommand("select settingbigbinvalue from svg_ta_globalsettings where settingname = 'Coulance'", sqlConnection))
                    {
                        // A NULL value or a non-binary value fails the cast. It lands in the catch
                        // and gives -5.
                        byte[] deoutvalue = (byte[])command2.ExecuteScalar();
                        // LocalMachine-scope DPAPI with coulance_entropy, so the blob can only be
                        // opened on a machine whose DPAPI machine key protected it, with the same
                        // entropy bytes. The result must be at least 256 bytes long, because the
                        // reads below reach index 248 + 7 = 255; a shorter blob throws and gives
                        // -5.
                        byte[] done = ProtectedData.Unprotect(deoutvalue, coulance_entropy, DataProtectionScope.LocalMachine);
                        // cntr is a weighted sum of bytes 104 to 111 with weights 5 to 12. Every
                        // read below adds a small offset to cntr and takes the result mod 8, which
                        // picks one byte inside an 8-byte block. Example: if all eight bytes are
                        // 1, then cntr = 5 + 6 + ... + 12 = 68, and k1[0] reads done[32 + (70 %
                        // 8)] = done[38].
                        cntr = 0;
                        for (i = 104; i < 112; i++)
                        {
                            cntr += done[i] * (i - 99);
                        }

                        // Builds a 36-character string from 32 picked bytes, with dashes at
                        // positions 8, 13, 18 and 23. That is the layout of a GUID in text form,
                        // and it is compared with serverstring further down.
                        byte[] k1 = new byte[36];
                        k1[0] = done[32 + ((cntr + 2) % 8)];  // 2x
                        k1[1] = done[48 + ((cntr + 3) % 8)];  // 3x
                        k1[2] = done[40 + ((cntr + 4) % 8)];  // 4x
                        k1[3] = done[72 + ((cntr + 4) % 8)];  // 4x
                        k1[4] = done[64 + ((cntr + 3) % 8)];  // 3x
                        k1[5] = done[64 + ((cntr + 5) % 8)];  // 5c
                        k1[6] = done[64 + ((cntr + 2) % 8)];  // 2x
                        k1[7] = done[72 + ((cntr + 0) % 8)];  // 0x
                        k1[8] = Convert.ToByte('-');
                        k1[9] = done[80 + ((cntr + 5) % 8)];  // 5x
                        k1[10] = done[88 + ((cntr + 2) % 8)];  // 2x
                        k1[11] = done[88 + ((cntr + 4) % 8)];  // 4x
                        k1[12] = done[88 + ((cntr + 1) % 8)];  // 1x
                        k1[13] = Convert.ToByte('-');
                        k1[14] = done[96 + ((cntr + 1) % 8)];  // 1x
                        k1[15] = done[208 + ((cntr + 7) % 8)]; // 7x
                        k1[16] = done[120 + ((cntr + 7) % 8)]; // 7x
                        k1[17] = done[128 + ((cntr + 3) % 8)];  // 3x
                        k1[18] = Convert.ToByte('-');
                        k1[19] = done[128 + ((cntr + 5) % 8)];  // 5x
                        k1[20] = done[192 + ((cntr + 0) % 8)];  // 0x
                        k1[21] = done[192 + ((cntr + 3) % 8)];  // 3x
                        k1[22] = done[184 + ((cntr + 2) % 8)];  // 2x
                        k1[23] = Convert.ToByte('-');
                        k1[24] = done[216 + ((cntr + 4) % 8)];  //4x
                        k1[25] = done[0 + ((cntr + 2) % 8)];  // 2x
                        k1[26] = done[0 + ((cntr + 0) % 8)];  // 0x
                        k1[27] = done[56 + ((cntr + 3) % 8)];  // 3x
                        k1[28] = done[56 + ((cntr + 5) % 8)];  // 5x
                        k1[29] = done[200 + ((cntr + 1) % 8)];  // 1x
                        k1[30] = done[56 + ((cntr + 2) % 8)];  // 2x
                        k1[31] = done[216 + ((cntr + 2) % 8)]; // 2x
                        k1[32] = done[24 + ((cntr + 1) % 8)];   // 1x
                        k1[33] = done[24 + ((cntr + 5) % 8)];  // 5x
                        k1[34] = done[248 + ((cntr + 5) % 8)]; // 5x
                        k1[35] = done[184 + ((cntr + 3) % 8)]; // 3x
                        fileserverstring = System.Text.Encoding.ASCII.GetString(k1, 0, 36);

                        // Builds a five-digit number. Each picked byte has 48 (the code of '0')
                        // subtracted from it, so the bytes are expected to be ASCII digits; any
                        // other byte gives an out-of-range digit and raises no error. Example:
                        // bytes '0','1','2','3','4' give 1234.
                        licensenumber = ((((done[40 + ((cntr + 3) % 8)] - 48) * 10000)) + (((done[40 + ((cntr + 7) % 8)] - 48) * 1000)) + (((done[248 + ((cntr + 6) % 8)] - 48) * 100)) + (((done[240 + ((cntr + 7) % 8)] - 48) * 10)) + ((done[232 + ((cntr + 6) % 8)] - 48)));
                        licensesystem = ((done[128 + ((cntr + 6) % 8)] - 48));
                        // The flag is set by the raw byte value 1, not by the character '1',
                        // unlike the digit fields around it.
                        enhanced = done[16 + ((cntr + 7) % 8)] == 1;
                        // Built the same way as licensenumber, from five other picked positions.
                        supervisorlicenses = ((((done[40 + ((cntr + 6) % 8)] - 48) * 10000)) + (((done[40 + ((cntr + 2) % 8)] - 48) * 1000)) + (((done[248 + ((cntr + 4) % 8)] - 48) * 100)) + (((done[240 + ((cntr + 6) % 8)] - 48) * 10)) + ((done[232 + ((cntr + 5) % 8)] - 48)));
                        // Year, month and day are assembled from ASCII digits in the same way. A
                        // month or day out of range makes the DateTime constructor throw, which
                        // gives -5.
                        int coulanceyear = (((done[24 + ((cntr + 3) % 8)] - 48) * 1000)) + (((done[24 + ((cntr + 4) % 8)] - 48) * 100)) + (((done[184 + ((cntr + 5) % 8)] - 48) * 10)) + (done[192 + ((cntr + 7) % 8)] - 48);
                        int coulancemonth = (((done[136 + ((cntr + 3) % 8)] - 48) * 10)) + (done[136 + ((cntr + 7) % 8)] - 48);
                        int coulanceday = (((done[216 + ((cntr + 3) % 8)] - 48) * 10)) + (done[224 + ((cntr + 5) % 8)] - 48);
                        // The time is set to 23:59:59 so the key stays valid for the whole of its
                        // last day.
                        coulancedate = new DateTime(coulanceyear, coulancemonth, coulanceday, 23, 59, 59);

                        // The checksum adds licensenumber / 10 plus licensenumber % 10. This is
                        // not a digit sum: 1234 gives 123 + 4 = 127.
                        checkIndb += (licensenumber / 10);
                        checkIndb += (licensenumber % 10);
                        checkIndb += licensesystem;
                        // Adds the value of each of the 36 characters, skipping the four dash
                        // positions. The string read here is the caller's serverstring, not the
                        // decoded one, so a different server string usually fails as -1 before the
                        // -2 check is ever reached.
                        for (k = 0; k < 36; k++)
                        {
                            if ((k == 8) || (k == 13) || (k == 18) || (k == 23))
                            {
                                continue;
                            }
                            char OneChar = serverstring.ElementAt(k);
                            // Digits count 0 to 9 and any other character counts as its offset
                            // from 'a' plus 10, so 'f' adds 15. Only lowercase hex letters give
                            // values in the 10 to 15 range; an uppercase letter adds a negative
                            // number.
                            if ((OneChar >= '0') && (OneChar <= '9'))
                            {
                                checkIndb += (OneChar - '0');
                            }
                            else
                            {
                                checkIndb += (OneChar - 'a' + 10);
                            }
                        }

                        // Month and day are weighted by 13 and 7. Example: 2030-06-15 adds 2030 +
                        // 78 + 105 = 2213.
                        checkIndb += coulanceyear + (coulancemonth * 13) + (coulanceday * 7);

                        // Three raw bytes of the blob are added as well, and the total is reduced
                        // mod 100 to match a two-digit check value.
                        checkIndb += done[105] + done[175] + done[109];
                        checkIndb %= 100;
                        // The stored check value is two ASCII digits, read from blocks 8 and 16.
                        checkfromfile = (((done[8 + ((cntr + 4) % 8)] - 48) * 10) + (done[16 + ((cntr + 2) % 8)] - 48));
                    }
                }
                ;
                // The order of the checks sets which error wins: checksum first, then server
                // string, then date. A key that is both mismatched and expired reports -1 or -2,
                // never -3.
                if (checkfromfile != checkIndb)
                {
                    return (-1);
                }
                if (fileserverstring != serverstring)
                {
                    return (-2);
                }
                // Compared with local time, against the 23:59:59 end of the key's last day.
                if (DateTime.Now > coulancedate)
                {
                    return (-3);
                }
                return ((0));
            }
            catch (Exception e)
            {
                // Logs under the caller's module name through VGglobal, not through the fixed
                // "reporting" wrapper.
                VGglobal.global_log_to_file(callingmodule, string.Format("Error in analyse_coulancekey: {0}", e.Message), ((int)3479), 0);
                return (-5);
            }
        }

        /// <summary>
        /// Does nothing when no swyxaccess row exists. Otherwise it decrypts the token with mode 3
        /// and reads its expiry without validating the token. When the token ends within five
        /// minutes, or has already ended, it calls update_accesstoken on the same connection. pos
        /// records which step was reached for the error log, and every exception is logged and
        /// swallowed, so a failed check never reaches the timer handler.
        /// </summary>
        private void do_accestoken_check(SqlConnection con)
        {
            global_log_to_file(string.Format("Do accesstokencheck"), ((int)5699), 4);

            string executestring;
            int nrofrows;
            int pos = 0;
            string token = string.Empty;
            try
            {
                executestring = "select count(*) from svg_ta_globalsettings where settingname = 'swyxaccess'";
                using (SqlCommand che_cmd = new SqlCommand(executestring, con))
                {
                    VGglobal.global_log_to_file("reporting", executestring, 1344, 4);
                    // count(*) comes back as an int, so the direct cast holds.
                    nrofrows = (int)che_cmd.ExecuteScalar();
                }
                if (nrofrows > 0)
                {
                    // The 4096-byte buffer is replaced by whatever the query returns; its size
                    // sets no limit.
                    byte[] tokenout = new byte[4096];
                    executestring = "select settingbigbinvalue from svg_ta_globalsettings where settingname = 'swyxaccess'";
                    using (SqlCommand che_cmd = new SqlCommand(executestring, con))
                    {
                        tokenout = (byte[])che_cmd.ExecuteScalar();
                    }

                    pos = 1;
                    // decrypt_password returns an empty string instead of throwing on failure. An
                    // empty token then makes the parse at pos 3 throw, and that is caught below.
                    token = decrypt_password("reporting", con, tokenout, 3, 12);
                    pos = 2;
                    global_log_to_file(string.Format("Accesstoken:{0}", "****"), ((int)228943), 4);

                    JsonWebTokenHandler decoder = new JsonWebTokenHandler();
                    pos = 3;
                    Microsoft.IdentityModel.JsonWebTokens.JsonWebToken tokeninfo = (Microsoft.IdentityModel.JsonWebTokens.JsonWebToken)decoder.ReadJsonWebToken(token);
                    pos = 4;
                    // ValidTo is in UTC, and ToLocalTime converts it so it can be compared with
                    // DateTime.Now. Example: valid until 14:10 local time and now 14:06; 14:06 is
                    // later than 14:05, so the token is refreshed.
                    DateTime tokenTime = tokeninfo.ValidTo.ToLocalTime();
                    pos = 5;
                    global_log_to_file(string.Format("Token valid till: {0}-{1:00}-{2:00} {3:00}:{4:00}:{5:00} ", tokenTime.Year, tokenTime.Month, tokenTime.Day, tokenTime.Hour, tokenTime.Minute, tokenTime.Second), ((int)228943), 3);
                    pos = 6;
                    if (DateTime.Now > tokenTime.AddMinutes(-5))
                    {
                        global_log_to_file(string.Format("Update token"), ((int)228943), 3);
                        update_accesstoken(con);
                    }
                    else
                    {
                        global_log_to_file(string.Format("Don't update token, longer than 5 minutes valid"), ((int)228943), 4);
                    }
                }
            }
            catch (Exception e)
            {
                global_log_to_file(string.Format("Error in do_accestoken_check (position {1}: {0} ", e.Message, pos), ((int)18943), 0);
                return;
            }
        }

        /// <summary>
        /// Shape of the JSON returned by both the login and the refreshtoken endpoints.
        /// JavaScriptSerializer fills the properties by name, and a field missing from the response
        /// leaves its property null or 0.
        /// </summary>
        public class Licenseinfo
        {
            public string AccessToken { get; set; }
            public int UserId { get; set; }

            public string RefreshToken { get; set; }
        }
        /// <summary>
        /// Reads the swyxrefresh blob, decrypts it with token mode 3 and passes it to
        /// refresh_accesstoken. There is no try block, so a database error here reaches the caller;
        /// do_accestoken_check catches it. A missing row yields a null blob, and decrypt_password
        /// logs that and turns it into an empty string.
        /// </summary>
        public static void update_accesstoken(SqlConnection con)
        {
            int pos = 1;
            int errorpos = 0;
            string refreshtoken = string.Empty;
            string accesstoken = string.Empty;

            global_log_to_file(string.Format("Going to do update_accesstoken"), ((int)18943), 3);

            using (SqlCommand che_cmd = new SqlCommand("select settingbigbinvalue from svg_ta_globalsettings where settingname = 'swyxrefresh'", con))
            {
                refreshtoken = decrypt_password("reporting", con, (byte[])che_cmd.ExecuteScalar(), 3, 13);
            }
            refresh_accesstoken(con, refreshtoken);
            return;

        }
        public static string get_registry_swyxapiendpoint(string callingmodule)
        {

            long pos = 0;
            string returnvalue =string.Format("https://{0}:9201/ippbx/api/v1.0/", get_registry_swyxadmin(callingmodule));
            try
            {
                pos = 1;
                RegistryKey hklm = Registry.LocalMachine;
                pos = 2;
                RegistryKey software = hklm.OpenSubKey(@"SOFTWARE\Swyx\VisualGroups", RegistryKeyPermissionCheck.ReadSubTree);
                pos = 3;
                // GetValue returns the supplied default when the value is absent, so only a
                // missing key reaches the catch.
                object swyxendpoint = software.GetValue("swyxapiendpoint", returnvalue);
                pos = 4;
                returnvalue = swyxendpoint.ToString();
                pos = 5;
                software.Close();
                pos = 6;
                hklm.Close();
                pos = 7;
            }
            catch (Exception e)
            {

                global_log_to_file(string.Format("Error in getting registryvalue swyxserverstring pos {0} error {1}", pos, e.Message), 1039, 0);
                returnvalue = string.Format("https://{0}:9201/ippbx/api/v1.0/", get_registry_swyxadmin(callingmodule));
            }
            // Callers append "login", "password" or "refreshtoken" straight onto this value, so it
            // must end in a slash. A registry value without one gets the slash added here.
            if (!returnvalue.EndsWith("/"))
            {
                returnvalue += "/";
            }
            return returnvalue;

        }


        /// <summary>
        /// POSTs the refresh token to the refreshtoken endpoint and, on status 200, saves the
        /// returned access and refresh tokens on the caller's connection. It returns true only on
        /// that path. HttpWebRequest.GetResponse throws a WebException for error statuses, so those
        /// end up in the catch and return false. save_swyxtokens_to_database swallows its own
        /// errors, so true does not prove the tokens were stored.
        /// </summary>
        public static bool refresh_accesstoken(SqlConnection con, string refreshtoken)
        {
            var result = false;

            global_log_to_file(string.Format("get_accesstoken_by_refresh"), ((int)772), 4);

            try
            {
                string access_token = string.Empty;
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                string myuri = get_registry_swyxapiendpoint("reporting") + "refreshtoken";
                global_log_to_file(string.Format("get_accesstoken_by_refresh with {0}", myuri), ((int)772), 4);

                HttpWebRequest request  = (HttpWebRequest)WebRequest.Create(myuri);
                
                request.ContentType = "application/json";
                request.Method = "POST";
                
                using (StreamWriter streamWriter = new StreamWriter(request.GetRequestStream()))
                {
                    // The body is a bare JSON string: the token wrapped in double quotes, with no
                    // object around it.
                    streamWriter.Write(string.Format("\"{0}\"", refreshtoken));
                    streamWriter.Flush();
                    streamWriter.Close();
                }
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    Licenseinfo info;
                    string json;
                    using (StreamReader streamreader = new StreamReader(response.GetResponseStream()))
                    {

                        json = streamreader.ReadToEnd();
                        streamreader.Close();
                        // The response is parsed before the status is checked, so invalid JSON
                        // throws even on a 200 response and the result stays false.
                        info = new JavaScriptSerializer().Deserialize<Licenseinfo>(json);
                    }
                    global_log_to_file(string.Format("Response is {0}", response.StatusCode), ((int)773), 4);

                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        result = true;

                        access_token = info.AccessToken;
                        // The refresh endpoint returns a new refresh token as well, and both
                        // tokens are stored together.
                        refreshtoken = info.RefreshToken;
                        save_swyxtokens_to_database(con, access_token, refreshtoken);

                    }

                }
            }
            catch (Exception e)
            {

                global_log_to_file(string.Format("Error  in get_accesstoken_by_refresh:  {0}", e.Message), ((int)443), 0);


            }
            return result;
        }

        /// <summary>
        /// Draws four bytes from the cryptographic generator and reduces them as an unsigned value
        /// mod maxvalue, which gives a number from 0 to maxvalue - 1. Example: maxvalue 1000 gives
        /// 0 to 999. A maxvalue of 0 throws DivideByZeroException.
        /// </summary>
        private static int random_number(int maxvalue)
        {
            byte[] randombytes = new byte[4];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(randombytes);
            }
            return (int)(BitConverter.ToUInt32(randombytes, 0) % (uint)maxvalue);
        }

        //This method changes  password

        private static int changepassword(string callingmodule, string swyxusername, ref string swyxpassword, bool licenseuser)
        {
            // Sends a PUT to the password endpoint with the old and a freshly generated password.
            // It returns 0 on success and also on web errors other than a connection failure, -2
            // when the connection fails and -3 on any other exception. The caller's swyxpassword
            // is not updated; the new password reaches only the database, through
            // write_swyx_userinfo, and only after a 200 response.
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            string myuri = get_registry_swyxapiendpoint(callingmodule) + "password";
            global_log_to_file(string.Format("changepassword with {0}", myuri), ((int)772), 4);
            int returnstatus = 0;
            int pos = 0;
            var newpassword = string.Empty;

            // The two templates differ by user kind. Each is filled with three random numbers in
            // the ranges 0 to 999, 0 to 59 and 1 to 366, so every call produces a different
            // password.
            if (licenseuser)
            {
                newpassword = string.Format("{0}_PK{2}troi@_{1}_ruy", random_number(1000), random_number(60), random_number(366) + 1);
            }
            else
            {
                newpassword = string.Format("YUWA{0}_PK{2}Ytroi@!_{1}_lopez", random_number(1000), random_number(60), random_number(366) + 1);
            }

            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(myuri);
                request.ContentType = "application/json";
                request.Method = "PUT";

                using (var streamWriter = new StreamWriter(request.GetRequestStream()))
                {
                    // The anonymous object becomes a JSON object with username, oldpassword and
                    // newpassword fields.
                    string json = serializer.Serialize(new
                    {
                        username = swyxusername,
                        oldpassword = swyxpassword,
                        newpassword = newpassword
                    });

                    streamWriter.Write(json);
                    streamWriter.Flush();
                    streamWriter.Close();
                }


                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    //  Schrijf Status in de log.
                    global_log_to_file(string.Format("Response changepassword is {0}", response.StatusCode), ((int)773), 4);
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        // For the licence user, write_swyx_userinfo also deletes the stored access
                        // and refresh tokens, so the next login has to fetch new ones.
                        write_swyx_userinfo(callingmodule, pos, swyxusername, newpassword, licenseuser);
                        // all done,  we don't need to return anything.
                    }
                }
            }
            catch (System.Net.WebException e)
            {


                global_log_to_file(string.Format("WebException error in ChangePassword for user {2}: {0}, webstatus {1}", e.Message, e.Status, swyxusername), ((int)443), 0);
                // Only a connection failure is reported separately. Any other web error leaves
                // returnstatus at 0.
                if (e.Status == System.Net.WebExceptionStatus.ConnectFailure)
                {

                    returnstatus = -2;
                }

            }
            catch (Exception e)
            {
                global_log_to_file(string.Format("Exception error in ChangePassword for user {1}: {0}", e.Message, swyxusername), ((int)444), 0);
                returnstatus = -3;

            }

            return returnstatus;
        }
        /// <summary>
        /// Builds a SQL login connection string from the registry values sqluser, database and
        /// datasource, plus sqlpassword, which is DPAPI-protected with sql_entropy. If any of these
        /// is missing or the first read fails, it falls back to the queuegeneralcon registry
        /// string. It returns an empty string if neither source works. The log line gets the string
        /// with the password masked.
        /// </summary>
        public static string get_registry_generalconnectionstring(string callingmodule)
        {
            long pos = 0;
            string returnvalue = string.Empty;
            string printvalue = string.Empty;
            try
            {
                pos = 1;
                RegistryKey hklm = Registry.LocalMachine;
                pos = 2;
                RegistryKey software = hklm.OpenSubKey(@"SOFTWARE\Swyx\VisualGroups", RegistryKeyPermissionCheck.ReadSubTree);
                pos = 3;
                byte[] sqlpassword = (byte[])software.GetValue("sqlpassword"); // dit komt uit de registry , dus niet opnieuw in de registers zetten.

                string user = (string)software.GetValue("sqluser");
                string database = (string)software.GetValue("database");
                // All three of password, user and database must be present, and datasource is
                // checked separately; otherwise returnvalue stays empty and the fallback below
                // runs.
                if ((sqlpassword != null) && (user != null) && (database != null))
                {
                    object datasource = software.GetValue("datasource");
                    if (datasource != null)
                    {
                        byte[] bDecrPassword = ProtectedData.Unprotect(sqlpassword, sql_entropy, DataProtectionScope.LocalMachine);
                        string OutString = Encoding.UTF8.GetString(bDecrPassword);
                        // The password is placed between single quotes in the connection string,
                        // so every quote inside it is doubled. Example: pa'ss becomes pa''ss.
                        OutString = OutString.Trim().Replace("'", "''");

                        string source = datasource.ToString();
                        string db = database.ToString();
                        // Format slots: 0 is the source, 3 the catalog, 1 the user and 2 the
                        // password.
                        returnvalue = string.Format("Data Source={0};Initial Catalog={3};User Id={1};Password='{2}';", source, user, OutString, db);
                        printvalue = string.Format("Data Source={0};Initial Catalog={3};User Id={1};Password='{2}';", source, user, "********", db);
                    }

                }

                pos = 4;
                pos = 5;
                software.Close();
                pos = 6;
                hklm.Close();
                pos = 7;
            }
            catch (Exception e)
            {
                global_log_to_file(string.Format("Error in getting registryvalue sql password pos {0} error {1}", pos, e.Message), 1039, 0);
            }

            // The fallback runs only when the first block produced nothing, whether because values
            // were missing or because an exception occurred.
            if (returnvalue == string.Empty)
            {
                try
                {
                    pos = 1;
                    RegistryKey hklm = Registry.LocalMachine;
                    pos = 2;
                    RegistryKey software = hklm.OpenSubKey(@"SOFTWARE\Swyx\VisualGroups", RegistryKeyPermissionCheck.ReadSubTree);
                    pos = 3;
                    object queuegeneralcon = software.GetValue("queuegeneralcon", string.Empty);
                    pos = 4;
                    returnvalue = queuegeneralcon.ToString();
                    printvalue = queuegeneralcon.ToString();
                    pos = 5;
                    software.Close();
                    pos = 6;
                    hklm.Close();
                    pos = 7;
                }
                catch (Exception e)
                {

                    global_log_to_file(string.Format("Error in getting registryvalue queuegeneralcon pos {0} error {1}", pos, e.Message), 1039, 0);
                }

            }
            global_log_to_file(printvalue, ((int)1369), 4);

            return returnvalue;

        }

        /// <summary>
        /// Stores one set of API credentials, either the licence user's (swyxuserid, swyxusername,
        /// swyxpassword) or the status user's (the same names with a vgstatus prefix). The id goes
        /// into settingvalue as text, the name into settingvalue through a parameter, and the
        /// password into settingbinvalue after mode 4 encryption. For the licence user it also
        /// deletes swyxaccess and swyxrefresh. The statements run without a transaction, so if one
        /// fails the earlier ones stay written. It returns false after logging any exception.
        /// </summary>
        private static bool write_swyx_userinfo(string callingmodule, int swyxuserid, string swyxusername, string swyxpassword, bool licenseuser)

        {
            bool returnvalue = true;
            try
            {
                global_log_to_file(string.Format("starting writing swyxuserinfo for licenseuser {0}", licenseuser), ((int)443), 4);
                int nrofrow = -1;
                string executestring;
                using (SqlConnection sqlConnection = new SqlConnection(get_registry_generalconnectionstring("reporting")))
                {
                    sqlConnection.Open();
                    byte[] encrypted = new byte[512];
                    // Encryption happens before any row is written, with mode 4, the same mode
                    // get_swyxuserinfo uses to decrypt.
                    encrypted = encrypt_password(callingmodule, sqlConnection, swyxpassword, 4, 2);
                    //First check if record is there or not

                    if (licenseuser)
                    {
                        executestring = string.Format("select count(*) from svg_ta_globalsettings where settingname = 'swyxuserid'");
                    }
                    else
                    {
                        executestring = string.Format("select count(*) from svg_ta_globalsettings where settingname = 'vgstatusswyxuserid'");
                    }
                    global_log_to_file(executestring, ((int)443), 4);
                    using (SqlCommand command = new SqlCommand(executestring, sqlConnection))
                    {
                        global_log_to_file(executestring, ((int)344), 4);
                        nrofrow = (int)command.ExecuteScalar();
                    }

                    // Each setting follows a count-then-insert-or-update pattern, because
                    // svg_ta_globalsettings is looked up by settingname.
                    if (nrofrow == 0)
                    {
                        if (licenseuser)
                        {
                            // The id is an int formatted into the SQL text, while the username
                            // further down goes in as a parameter.
                            executestring = string.Format("Insert into svg_ta_globalsettings ([settingname], [settingvalue]) values ('swyxuserid', '{0}')", swyxuserid);
                        }
                        else
                        {
                            executestring = string.Format("Insert into svg_ta_globalsettings ([settingname], [settingvalue]) values ('vgstatusswyxuserid', '{0}')", swyxuserid);
                        }
                    }
                    else
                    {
                        if (licenseuser)
                        {
                            executestring = string.Format("update svg_ta_globalsettings set [settingvalue] = '{0}' where  [settingname] = 'swyxuserid'", swyxuserid);
                        }
                        else
                        {
                            executestring = string.Format("update svg_ta_globalsettings set [settingvalue] = '{0}' where  [settingname] = 'vgstatusswyxuserid'", swyxuserid);
                        }
                    }
                    global_log_to_file(executestring, ((int)443), 4);
                    using (SqlCommand command = new SqlCommand(executestring, sqlConnection))
                    {
                        command.ExecuteNonQuery();
                    }


                    if (licenseuser)
                    {
                        executestring = string.Format("select count(*) from svg_ta_globalsettings where settingname = 'swyxusername'");
                    }
                    else
                    {
                        executestring = string.Format("select count(*) from svg_ta_globalsettings where settingname = 'vgstatusswyxusername'");
                    }
                    global_log_to_file(executestring, 443, 4);
                    using (SqlCommand command = new SqlCommand(executestring, sqlConnection))
                    {
                        global_log_to_file(executestring, ((int)344), 4);
                        nrofrow = (int)command.ExecuteScalar();
                    }
                    if (nrofrow == 0)
                    {
                        if (licenseuser)
                        {
                            executestring = string.Format("Insert into svg_ta_globalsettings ([settingname], [settingvalue]) values ('swyxusername', @parvalue)");
                        }
                        else
                        {
                            executestring = string.Format("Insert into svg_ta_globalsettings ([settingname], [settingvalue]) values ('vgstatusswyxusername', @parvalue)");
                        }
                    }
                    else
                    {
                        if (licenseuser)
                        {
                            executestring = string.Format("update svg_ta_globalsettings set [settingvalue] = @parvalue where  [settingname] = 'swyxusername'");
                        }
                        else
                        {
                            executestring = string.Format("update svg_ta_globalsettings set [settingvalue] = @parvalue where  [settingname] = 'vgstatusswyxusername'");
                        }
                    }

                    global_log_to_file(executestring, 443, 4);
                    using (SqlCommand command = new SqlCommand(executestring, sqlConnection))
                    {
                        command.CommandType = CommandType.Text;
                        // A null username is stored as an empty string.
                        command.Parameters.AddWithValue("@parvalue", (object)swyxusername ?? string.Empty);
                        command.ExecuteNonQuery();
                    }


                    if (licenseuser)
                    {
                        executestring = string.Format("select count(*) from svg_ta_globalsettings where settingname = 'swyxpassword'");
                    }
                    else
                    {
                        executestring = string.Format("select count(*) from svg_ta_globalsettings where settingname = 'vgstatusswyxpassword'");
                    }

                    global_log_to_file(executestring, ((int)443), 4);
                    using (SqlCommand command = new SqlCommand(executestring, sqlConnection))
                    {
                        global_log_to_file(executestring, ((int)344), 4);
                        nrofrow = (int)command.ExecuteScalar();
                    }


                    //This is used  for existing password in database
                    if (nrofrow == 0)
                    {
                        if (licenseuser)
                        {
                            executestring = string.Format("Insert into svg_ta_globalsettings ([settingname], [settingbinvalue]) values ('swyxpassword', @parpw)");
                        }
                        else
                        {
                            executestring = string.Format("Insert into svg_ta_globalsettings ([settingname], [settingbinvalue]) values ('vgstatusswyxpassword', @parpw)");
                        }
                    }
                    else
                    {
                        if (licenseuser)
                        {
                            executestring = string.Format("update svg_ta_globalsettings set [settingbinvalue] = @parpw where  [settingname] = 'swyxpassword'");
                        }
                        else
                        {
                            executestring = string.Format("update svg_ta_globalsettings set [settingbinvalue] = @parpw where  [settingname] = 'vgstatusswyxpassword'");
                        }
                    }

                    global_log_to_file(executestring, 443, 4);
                    using (SqlCommand command = new SqlCommand(executestring, sqlConnection))
                    {
                        command.CommandType = CommandType.Text;
                        command.Parameters.AddWithValue("@parpw", encrypted);
                        command.ExecuteNonQuery();
                    }

                    // Removing both token rows makes do_accestoken_check find no swyxaccess row,
                    // so it skips its check until new tokens are saved.
                    if (licenseuser) // delete refresh token and access token for licence user

                    {
                        executestring = string.Format("delete from svg_ta_globalsettings where [settingname]= 'swyxaccess' or settingname = 'swyxrefresh'");
                        global_log_to_file(executestring, ((int)448), 4);
                        using (SqlCommand command = new SqlCommand(executestring, sqlConnection))
                        {
                            nrofrow = command.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                global_log_to_file(string.Format("Error in setting in svg_ta_globalsettings swyxuser {0} licenseuser {1}", e.Message, licenseuser), ((int)443), 0);
                returnvalue = false;
            }


            return returnvalue;
        }

        /// <summary>
        /// Returns the swyxapiuserdomain registry value, or an empty string when the value or the
        /// key is missing or the read fails.
        /// </summary>
        public static string get_registry_swyxapiuserdomain(string callingmodule, bool createuserviarestdecision)
        {
            long pos = 0;
            string returnvalue = string.Empty;
            try
            {
                pos = 1;
                RegistryKey hklm = Registry.LocalMachine;
                pos = 2;
                RegistryKey software = hklm.OpenSubKey(@"SOFTWARE\Swyx\VisualGroups", RegistryKeyPermissionCheck.ReadSubTree);
                pos = 3;
                object swyxdomain = software.GetValue("swyxapiuserdomain", string.Empty);
                pos = 4;

                returnvalue = swyxdomain.ToString();
                pos = 5;
                software.Close();
                pos = 6;
                hklm.Close();
                pos = 7;
            }
            catch (Exception e)
            {

                global_log_to_file(string.Format("Error in getting registryvalue swyxserverstring pos {0} error {1}", pos, e.Message), 1039, 0);
                returnvalue = string.Empty;
            }

            return returnvalue;

        }

        /// <summary>
        /// Loads the stored credentials, adds the user domain and POSTs them to the login endpoint;
        /// on status 200 it sets accesstoken and stores both tokens on a new connection. It returns
        /// 0, or -7 when the error message contains "(432", -2 on a connection failure and -3 on
        /// any other exception. retrycount reaches 1 after the first pass, so the outer loop's
        /// condition fails and each call makes one login attempt.
        /// </summary>
        private static int get_accesstoken_by_login(string callingmodule, ref string accesstoken, bool licenseuser, int calling)
        {
            global_log_to_file(string.Format("get_accesstoken_by_login in VGGlobal from calling {0}", calling), ((int)772), 0);

            int pos = 0;
            Licenseinfo info;
            JavaScriptSerializer serializer = new JavaScriptSerializer();

            string myuri = get_registry_swyxapiendpoint(callingmodule) + "login";
            int pos2 = 1000;
            string swyxpassword = string.Empty;
            string refreshkey = string.Empty;

            int returnvalue = 0;
            int swyxuserid = 0;
            string swyxusername = string.Empty;
            var retrycount = 0;

            do
            {
                returnvalue = 0;
                do
                {
                    try
                    {
                        if (pos == 1)
                        {
                            pos = 2;
                        }

                        // The return value is not checked. If the settings are incomplete,
                        // swyxusername keeps its empty start value and the else branch below logs
                        // it.
                        get_swyxuserinfo(callingmodule, ref swyxuserid, ref swyxusername, ref swyxpassword, licenseuser);
                        global_log_to_file(string.Format("get_accesstoken_by_login: X{0}X", swyxusername), ((int)9775), 4);

                        if (swyxusername != string.Empty)
                        {
                            var myuserdomain = get_registry_swyxapiuserdomain("reporting", false);
                            if (myuserdomain.Trim().Length > 0)
                            {
                                if (myuserdomain.StartsWith("@"))
                                {
                                    swyxusername += myuserdomain;
                                }
                                else
                                {

                                    swyxusername = swyxusername + "@" + myuserdomain;
                                }
                            }

                            global_log_to_file(string.Format("get_accesstoken_by_login: after userdomaincheck X{0}X, myuri X{1}X password X{2}X", swyxusername, myuri, "****"), ((int)9775), 0);

                            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(myuri);
                            request.ContentType = "application/json";
                            request.Method = "POST";
                            using (var streamWriter = new StreamWriter(request.GetRequestStream()))
                            {
                                string json = serializer.Serialize(new
                                {
                                    username = swyxusername,
                                    password = swyxpassword
                                });

                                global_log_to_file(string.Format("get_accesstoken_by_login: sending X{0}X", swyxusername), ((int)9775), 0);

                                streamWriter.Write(json);
                                // pos2 marks how far the request got and appears in the
                                // WebException log line.
                                pos2 = 1001;
                                streamWriter.Flush();
                                pos2 = 1002;
                                streamWriter.Close();
                                pos2 = 1003;
                                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                                {
                                    string json2;
                                    pos2 = 1004;
                                    using (StreamReader streamreader = new StreamReader(response.GetResponseStream()))
                                    {
                                        pos2 = 1005;
                                        json2 = streamreader.ReadToEnd();
                                        pos2 = 1006;
                                        streamreader.Close();
                                        pos2 = 1007;
                                        // The response is parsed before the status check, so a 200
                                        // response with unreadable JSON ends up in the general
                                        // catch as -3.
                                        info = new JavaScriptSerializer().Deserialize<Licenseinfo>(json2);
                                    }

                                    global_log_to_file(string.Format("Response is {0}", response.StatusCode), ((int)773), 4);

                                    if (response.StatusCode == HttpStatusCode.OK)
                                    {
                                        accesstoken = info.AccessToken;
                                        refreshkey = info.RefreshToken;
                                        // A separate connection is opened here because this method
                                        // receives none from its caller.
                                        using (SqlConnection sqlConnection = new SqlConnection(get_registry_generalconnectionstring("reporting")))
                                        {
                                            sqlConnection.Open();
                                            save_swyxtokens_to_database(sqlConnection, accesstoken, refreshkey);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            global_log_to_file(string.Format("Check license is empty"), 1773, 0);
                        }
                    }
                    catch (System.Net.WebException we)
                    {
                        global_log_to_file(string.Format("88 WebException error on pos {3} in get_accesstoken_by_login for user {2}: {0}, webstatus {1}", we.Message, we.Status, swyxusername, pos2), ((int)443), 0);
                        // For HTTP error statuses, HttpWebRequest puts the status code in brackets
                        // in the message, so this matches a 432 response.
                        if (we.Message.IndexOf("(432") >= 0)
                        {

                            returnvalue = -7;
                        }

                        // Checked after the 432 test, so a connection failure overrides -7 with
                        // -2.
                        if (we.Status == System.Net.WebExceptionStatus.ConnectFailure)
                        {
                            returnvalue = -2;
                        }

                    }
                    catch (Exception e)
                    {
                        global_log_to_file(string.Format("88 Exception error in get_accesstoken_by_login for user {1}: {0}", e.Message, swyxusername), ((int)444), 0);
                        returnvalue = -3;

                    }

                    if (pos == 1)
                    {
                        changepassword("reporting", swyxusername, ref swyxpassword, licenseuser);

                    }

                } while (pos == 1);
                retrycount++;

                // retrycount is at least 1 at this point, so this line is logged on every call.
                if ((returnvalue != -7) || (retrycount >= 1))
                {
                    global_log_to_file(string.Format("get_accesstoken_by_login: returning X{0}X after {1} tries", returnvalue, retrycount), ((int)39775), 0);
                }

            } while ((retrycount < 1) && (returnvalue == -7));

            return (returnvalue);
        }


        /// <summary>
        /// Encrypts both tokens with token mode 3 and upserts them into settingbigbinvalue as
        /// swyxaccess and swyxrefresh, on the caller's open connection. The access row is written
        /// first, so a failure between the two writes leaves a new access token next to the old
        /// refresh token. Errors are logged with checkpos and swallowed.
        /// </summary>
        private static void save_swyxtokens_to_database(SqlConnection con, string accesstoken, string refreshtoken)

        {
            string executestring;
            int nrofrow;
            long checkpos = 0;
            try
            {
                global_log_to_file(string.Format("save_swyxtokens_to_database "), ((int)10033), 4);
                checkpos = 1;
                byte[] encrypted = new byte[4096];
                checkpos = 2;
                checkpos = 3;
                encrypted = encrypt_password("reporting", con, accesstoken, 3, 3);
                checkpos = 4;
                byte[] encrypted2 = new byte[4096];
                checkpos = 5;
                checkpos = 6;
                encrypted2 = encrypt_password("reporting", con, refreshtoken, 3, 4);
                checkpos = 7;
                //First check if record is there or not
                executestring = string.Format("select count(*) from svg_ta_globalsettings where settingname = 'swyxaccess'");
                using (SqlCommand command = new SqlCommand(executestring, con))
                {
                    global_log_to_file(executestring, ((int)344), 4);
                    nrofrow = (int)command.ExecuteScalar();
                }
                checkpos = 8;
                // Same count-then-insert-or-update pattern as write_swyx_userinfo, but in the big
                // binary column, which do_accestoken_check and update_accesstoken read.
                if (nrofrow == 0)
                {
                    executestring = string.Format("Insert into svg_ta_globalsettings ([settingname], [settingbigbinvalue]) values ('swyxaccess', @parpw)");
                }
                else
                {
                    executestring = string.Format("update svg_ta_globalsettings set [settingbigbinvalue] = @parpw where  [settingname] = 'swyxaccess'");
                }

                using (SqlCommand command = new SqlCommand(executestring, con))
                {
                    command.CommandType = CommandType.Text;
                    command.Parameters.AddWithValue("@parpw", encrypted);
                    checkpos = 9;
                    command.ExecuteNonQuery();
                    checkpos = 10;
                }

                //First check if record is there or not
                executestring = string.Format("select count(*) from svg_ta_globalsettings where settingname = 'swyxrefresh'");
                using (SqlCommand command = new SqlCommand(executestring, con))
                {
                    global_log_to_file(executestring, ((int)344), 4);
                    nrofrow = (int)command.ExecuteScalar();
                }
                checkpos = 11;
                if (nrofrow == 0)
                {
                    executestring = string.Format("Insert into svg_ta_globalsettings ([settingname], [settingbigbinvalue]) values ('swyxrefresh', @parpw)");
                }
                else
                {
                    executestring = string.Format("update svg_ta_globalsettings set [settingbigbinvalue] = @parpw where  [settingname] = 'swyxrefresh'");
                }

                using (SqlCommand command = new SqlCommand(executestring, con))
                {
                    command.CommandType = CommandType.Text;
                    command.Parameters.AddWithValue("@parpw", encrypted2);
                    checkpos = 12;
                    command.ExecuteNonQuery();
                    checkpos = 13;
                }
            }
            catch (Exception e)
            {
                global_log_to_file(string.Format("Error on pos {1} in save_swyxtokens_to_database:  {0}. ", e.Message, checkpos), ((int)443), 0);
                return;
            }

        }

        /// <summary>
        /// DPAPI entropy for each kind of secret. encrypt_password and decrypt_password must use
        /// the same array for a given mode, and changing any of these bytes makes blobs stored
        /// earlier impossible to open.
        /// </summary>
        protected static byte[] sql_entropy = new byte[10];
        protected static byte[] cds_entropy = new byte[13];
        protected static byte[] smtp_entropy = new byte[9];
        protected static byte[] ldap_entropy = new byte[10];
        protected static byte[] token_entropy = new byte[10];

        /// <summary>
        /// The _reser arrays are 16 bytes long, the AES block size, and serve as the IV in the AES
        /// branch of the encrypt and decrypt methods.
        /// </summary>
        protected static byte[] cds_entropy_reser = new byte[16];
        protected static byte[] smtp_entropy_reser = new byte[16];
        protected static byte[] ldap_entropy_reser = new byte[16];
        protected static byte[] token_entropy_reser = new byte[16];

        /// <summary>
        /// Used only to open the licence blob in analyse_coulancekey.
        /// </summary>
        protected static byte[] coulance_entropy = new byte[9];

        /// <summary>
        /// Chooses the scheme by whether a VGKey row exists. With no row, it applies LocalMachine
        /// DPAPI with the entropy for passwordmode 0 to 4. With a row, it uses AES with the VGKey
        /// bytes as key and the matching _reser array as IV. caller appears only in the error log.
        /// On any exception it logs and returns null; so does an unknown mode in the AES branch,
        /// while an unknown mode in the DPAPI branch returns the plain UTF-8 bytes.
        /// </summary>
        public static byte[] encrypt_password(string callingmodule, SqlConnection con,
            string password_to_encrypt, int passwordmode, int caller)
        {
            string stringsetting;
            byte[] passwordbytes;
            byte[] encrypted = null;
            int pos = 0;
            bool methodused = true;


            stringsetting = string.Format("select settingbinvalue from svg_ta_globalsettings where settingname = 'VGKey'");
            try
            {
                pos = 1;
                using (SqlCommand command = new SqlCommand(stringsetting, con))
                {
                    passwordbytes = (byte[])command.ExecuteScalar();
                }
                pos = 2;
                // ExecuteScalar returns null when no VGKey row exists, which selects DPAPI. A row
                // whose value is NULL gives DBNull instead, and the cast above throws.
                if (passwordbytes == null)
                {
                    methodused = true;
                    pos = 3;
                    encrypted = Encoding.UTF8.GetBytes(password_to_encrypt);
                    pos = 4;

                    if (passwordmode == 0) //CDS wachtwoord
                    {
                        encrypted = ProtectedData.Protect(encrypted, cds_entropy, DataProtectionScope.LocalMachine);
                    }
                    if (passwordmode == 1) //SMTP wachtwoord
                    {
                        encrypted = ProtectedData.Protect(encrypted, smtp_entropy, DataProtectionScope.LocalMachine);
                    }
                    if (passwordmode == 2) //LDAP wachtwoord
                    {
                        encrypted = ProtectedData.Protect(encrypted, ldap_entropy, DataProtectionScope.LocalMachine);
                    }

                    if (passwordmode == 3) //token wachtwoord
                    {
                        encrypted = ProtectedData.Protect(encrypted, token_entropy, DataProtectionScope.LocalMachine);
                    }
                    if (passwordmode == 4) //sql passowrd
                    {
                        encrypted = ProtectedData.Protect(encrypted, sql_entropy, DataProtectionScope.LocalMachine);
                    }
                    pos = 5;

                }
                else
                {
                    methodused = false;
                    pos = 6;
                    if (passwordmode == 0) //CDS wachtwoord
                    {
                        // For AES the VGKey value must be a valid AES key length, 16, 24 or 32
                        // bytes; any other length throws and the method returns null.
                        encrypted = EncryptStringToBytes_Aes(password_to_encrypt, passwordbytes, cds_entropy_reser);
                    }
                    if (passwordmode == 1) //SMTP wachtwoord
                    {

                        encrypted = EncryptStringToBytes_Aes(password_to_encrypt, passwordbytes, smtp_entropy_reser);
                    }
                    if (passwordmode == 2) //LDAP wachtwoord
                    {
                        encrypted = EncryptStringToBytes_Aes(password_to_encrypt, passwordbytes, ldap_entropy_reser);
                    }

                    if (passwordmode == 3) //token wachtwoord
                    {
                        encrypted = EncryptStringToBytes_Aes(password_to_encrypt, passwordbytes, token_entropy_reser);
                    }
                    if (passwordmode == 4) //sql wachtwoord
                    {
                        // Mode 4 uses cds_entropy_reser as its IV, the same as decrypt_password's
                        // mode 4, so the two must be changed together.
                        encrypted = EncryptStringToBytes_Aes(password_to_encrypt, passwordbytes, cds_entropy_reser);
                    }

                    pos = 7;
                }
            }
            catch (Exception e)
            {
                global_log_to_file(string.Format("Error in encrypt_password (pos = {0}, caller ({2}), method({3})): {1}", pos, e.Message, caller, methodused), ((int)7443), 0);

            }
            return encrypted;
        }




        /// <summary>
        /// An empty string is rejected just like null. Aes.Create defaults to CBC mode, and the
        /// PKCS7 padding set here makes the output a whole number of 16-byte blocks. Example: 20
        /// bytes of UTF-8 text produce 32 bytes.
        /// </summary>
        private static byte[] EncryptStringToBytes_Aes(string plainText, byte[] Key, byte[] IV)
        {
            if (plainText == null || plainText.Length <= 0)
                throw new ArgumentNullException("plainText");
            if (Key == null || Key.Length == 0)
                throw new ArgumentNullException("Key");
            if (IV == null || IV.Length == 0)
                throw new ArgumentNullException("IV");
            byte[] encrypted;

            // Create an Aes object
            using (System.Security.Cryptography.Aes aesAlg = System.Security.Cryptography.Aes.Create())
            {
                aesAlg.Key = Key;
                aesAlg.IV = IV;
                aesAlg.Padding = PaddingMode.PKCS7;

                // Create encryptor    
                System.Security.Cryptography.ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);
                // Create MemoryStream    
                using (MemoryStream ms = new MemoryStream())
                {
                    // Create crypto stream using the CryptoStream class. This class is the key to encryption    
                    // and encrypts and decrypts data from any given stream. In this case, we will pass a memory stream    
                    // to encrypt    
                    using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                    {
                        // Create StreamWriter and write data to a stream    

                        using (StreamWriter sw = new StreamWriter(cs))
                            sw.Write(plainText);

                        // The StreamWriter's using has already disposed the CryptoStream, which
                        // writes the final padded block into ms. ToArray still works on a closed
                        // MemoryStream, so the copy is complete.
                        encrypted = ms.ToArray();
                        return encrypted;
                    }
                }

            }

        }

        /// <summary>
        /// Disables the timer first and enables it again at the end; because the catch sits inside,
        /// the timer is re-enabled even after an error. Two connections are opened because the
        /// queue reader keeps the first one busy until it is closed, so the per-queue counts and
        /// inserts run on the second. An exception stops the pass for every queue not yet handled
        /// in this tick.
        /// </summary>
        private void monitorwarningtimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            warningmonitortimer.Enabled = false;
            string connectionString, selectString = string.Empty;
            SqlDataReader recordfromsql;
            int queuenameid = -1;
            string queuename = string.Empty;
            // Passed as @userid to every warning insert, and never changed.
            int created = 0;
            // -9999 is below every threshold test, so a NULL column in a queue row turns that
            // check off.
            int waiting_parameter = -9999;
            int agentsbusy_parameter = -9999;
            int agentsavailable_parameter = -9999;
            int avgwaitingtime_parameter = -9999;
            int servicelevel_parameter = -9999;
            int missed_parameter = -9999;
            int warning_timeoutseconds = 60;
            int currentvalue;
            int keepalarmfor = 0;
            int variable1, variableaantal, variable3;
            DateTime currentdatetime = System.DateTime.Now;
            // A minute stamp; two ticks in the same minute get the same value. Example: the 3rd at
            // 09:41 gives 30941.
            int lastmonitortime = currentdatetime.Day * 10000 + currentdatetime.Hour * 100 + currentdatetime.Minute;
            // Midnight of the local date, used as the starttime lower bound so that the counts
            // below cover only today.
            string todaystring = string.Format("{0}-{1:00}-{2:00}T00:00:00.000Z", currentdatetime.Year, currentdatetime.Month, currentdatetime.Day);
            global_log_to_file(string.Format("Processing warnings from {0}", todaystring), ((int)5609), 4);
            try
            {
                connectionString = VGglobal.get_registry_generalconnectionstring("admin");
                using (SqlConnection sqlConnection = new SqlConnection(connectionString))
                using (SqlConnection sqlConnectionw = new SqlConnection(connectionString))

                {
                    sqlConnection.Open();
                    sqlConnectionw.Open();
                    // The stamp is updated even when the check throws, so a failing token check is
                    // retried once per minute at most, not on every 10-second tick.
                    if (lastaccesstokencheck != lastmonitortime)
                    {
                        try
                        {
                            do_accestoken_check(sqlConnection);
                        }
                        catch (Exception) { /* do nothing */}

                        lastaccesstokencheck = lastmonitortime;
                    }
                    // Selects only queues with at least one threshold of 0 or more, and at most
                    // 1000 of them. The columns are read by position below, so the select list and
                    // the GetInt32 indexes must stay in step.
                    selectString = string.Format("SELECT TOP (1000) [queuenameid],[queuename]   ,[waiting_parameter] ,[agentsbusy_parameter] ,[agentsavailable_parameter] ,[avgwaitingtime_parameter] ,[servicelevel_parameter] ,[missed_parameter], [warning_timeoutseconds], [callvalidminseconds]  FROM [dbo].[svg_ta_queuenames] where [waiting_parameter] >= 0 or [agentsbusy_parameter] >= 0 or [agentsavailable_parameter] >= 0 or  [avgwaitingtime_parameter] >= 0 or [servicelevel_parameter] >= 0 or [missed_parameter]  >= 0 ");

                    global_log_to_file(string.Format("Executing {0} in monitorwarnings ", selectString), ((int)8943), 4);
                    using (SqlCommand command = new SqlCommand(selectString, sqlConnection))
                    {
                        command.CommandType = CommandType.Text;
                        recordfromsql = command.ExecuteReader();
                        if (recordfromsql.Read())
                        {
                            do
                            {
                                // Every value is reset for each row, so one queue's data never
                                // carries over into the next queue's checks.
                                queuenameid = 0;
                                queuename = String.Empty;
                                waiting_parameter = -9999;
                                agentsbusy_parameter = -9999;
                                agentsavailable_parameter = -9999;
                                avgwaitingtime_parameter = -9999;
                                servicelevel_parameter = -9999;
                                missed_parameter = -9999;
                                warning_timeoutseconds = 60;
                                currentvalue = 0;
                                keepalarmfor = 0;
                                int warninglevel = 0;

                                if (!recordfromsql.IsDBNull(0))
                                {
                                    queuenameid = recordfromsql.GetInt32(0);
                                }

                                if (!recordfromsql.IsDBNull(1))
                                {
                                    queuename = recordfromsql.GetString(1);
                                }

                                if (!recordfromsql.IsDBNull(2))
                                {
                                    waiting_parameter = recordfromsql.GetInt32(2);
                                }
                                if (!recordfromsql.IsDBNull(3))
                                {
                                    agentsbusy_parameter = recordfromsql.GetInt32(3);
                                }

                                if (!recordfromsql.IsDBNull(4))
                                {
                                    agentsavailable_parameter = recordfromsql.GetInt32(4);
                                }

                                if (!recordfromsql.IsDBNull(5))
                                {
                                    avgwaitingtime_parameter = recordfromsql.GetInt32(5);
                                }

                                if (!recordfromsql.IsDBNull(6))
                                {
                                    servicelevel_parameter = recordfromsql.GetInt32(6);
                                }

                                if (!recordfromsql.IsDBNull(7))
                                {
                                    missed_parameter = recordfromsql.GetInt32(7);
                                }

                                if (!recordfromsql.IsDBNull(8))
                                {
                                    // A NULL timeout keeps the default of 60 seconds.
                                    warning_timeoutseconds = recordfromsql.GetInt32(8);
                                }
                                if (!recordfromsql.IsDBNull(8))
                                {
                                    keepalarmfor = recordfromsql.GetInt32(8);
                                }

                                global_log_to_file(string.Format("Warning check for queuenameid {0}, name {1}  ,waiting_parameter {2} ,agentsbusy_parameter {3} ,agentsavailable_parameter {4} ,avgwaitingtime_parameter {5} ,servicelevel_parameter {6} ,missed_parameter {7}", queuenameid, queuename, waiting_parameter, agentsbusy_parameter, agentsavailable_parameter, avgwaitingtime_parameter, servicelevel_parameter, missed_parameter), ((int)8943), 4);

                                // eerst bij triggerwaiting kijken. 
                                if (waiting_parameter > 0)
                                {
                                    // Counts today's calls for the queue with result 0 or 1 that
                                    // started more than 2 seconds ago.
                                    selectString = string.Format("select Count(*) from dbo.svg_ta_queueactual where (result = 0 or result = 1) and datediff(second, starttime, getdate()) > 2 and queuenameid = {0} and starttime > '{1}' ", queuenameid, todaystring);

                                    global_log_to_file(string.Format("executestring = {0}", selectString), ((int)8943), 4);
                                    using (SqlCommand che_cmd2 = new SqlCommand(selectString, sqlConnectionw))
                                    {
                                        currentvalue = (int)che_cmd2.ExecuteScalar();
                                    }
                                    // Level 1 starts at half the threshold, rounded up, and level
                                    // 2 at the threshold itself; a threshold below 2 is treated as
                                    // 2. Example: a threshold of 5 gives level 1 for 3 or 4 calls
                                    // and level 2 for 5 or more. A threshold of 1 gives level 1
                                    // for 1 call and level 2 for 2.
                                    variableaantal = waiting_parameter;
                                    if (variableaantal < 2)
                                    {
                                        variableaantal = 2;
                                    }

                                    if (currentvalue >= ((variableaantal + 1) / 2))
                                    {
                                        warninglevel = 1;
                                        if (currentvalue >= (variableaantal))
                                        {
                                            warninglevel = 2;
                                        }
                                    }

                                    global_log_to_file(string.Format("Checking queuenameid {0} value {1} , waiting_parameter {2}, severity {3}", queuenameid, currentvalue, waiting_parameter, warninglevel), ((int)8943), 4);
                                    if (warninglevel > 0)
                                    {
                                        // All six checks send the same eight procedure parameters.
                                        // Only @type (1 to 6), @parameter and @value differ, and
                                        // the parameter indexes 0 to 7 depend on the order of the
                                        // AddWithValue calls.
                                        using (SqlCommand che2_cmd = new SqlCommand("svg_sp_insertwarning", sqlConnectionw))
                                        {
                                            che2_cmd.CommandType = CommandType.StoredProcedure;

                                            che2_cmd.Parameters.AddWithValue("@queuenameid", queuenameid);
                                            che2_cmd.Parameters[0].SqlDbType = SqlDbType.Int;
                                            che2_cmd.Parameters[0].Direction = ParameterDirection.Input;

                                            che2_cmd.Parameters.AddWithValue("@userid", created);
                                            che2_cmd.Parameters[1].SqlDbType = SqlDbType.Int;
                                            che2_cmd.Parameters[1].Direction = ParameterDirection.Input;
                                            // type of warning waiting  = 1
                                            che2_cmd.Parameters.AddWithValue("@type", 1);
                                            che2_cmd.Parameters[2].SqlDbType = SqlDbType.Int;
                                            che2_cmd.Parameters[2].Direction = ParameterDirection.Input;

                                            che2_cmd.Parameters.AddWithValue("@warninglevel", warninglevel);
                                            che2_cmd.Parameters[3].SqlDbType = SqlDbType.Int;
                                            che2_cmd.Parameters[3].Direction = ParameterDirection.Input;

                                            che2_cmd.Parameters.AddWithValue("@warning_timeout", warning_timeoutseconds);
                                            che2_cmd.Parameters[4].SqlDbType = SqlDbType.Int;
                                            che2_cmd.Parameters[4].Direction = ParameterDirection.Input;

                                            che2_cmd.Parameters.AddWithValue("@parameter", waiting_parameter);
                                            che2_cmd.Parameters[5].SqlDbType = SqlDbType.Int;
                                            che2_cmd.Parameters[5].Direction = ParameterDirection.Input;

                                            che2_cmd.Parameters.AddWithValue("@value", currentvalue);
                                            che2_cmd.Parameters[6].SqlDbType = SqlDbType.Int;
                                            che2_cmd.Parameters[6].Direction = ParameterDirection.Input;

                                            // Declared as an Int output parameter; its value is
                                            // not read after the call.
                                            che2_cmd.Parameters.AddWithValue("@returnvalue", "");
                                            che2_cmd.Parameters[7].SqlDbType = SqlDbType.Int;
                                            che2_cmd.Parameters[7].Direction = ParameterDirection.Output;


                                            che2_cmd.ExecuteNonQuery();
                                        }
                                    }
                                }

                                warninglevel = 0;   // each check its own level
                                if (agentsbusy_parameter > 0)
                                {
                                    // Counts members of the queue with ucstatus 2 who are logged
                                    // in or whose heartbeat is under 60 seconds old.
                                    selectString = string.Format("select Count(*) from dbo.svg_ta_queuewaitingusers  where (ucstatus = 2) and userid in (select userid from svg_ta_queuemembers where queuenameid = {0}) and (ucloginstatus = 1 or datediff(second, dbo.svg_ta_queuewaitingusers.heartbeat, getdate()) < 60)", queuenameid);
                                    global_log_to_file(string.Format("executestring = {0}", selectString), ((int)8944), 4);
                                    using (SqlCommand che_cmd2 = new SqlCommand(selectString, sqlConnectionw))
                                    {
                                        variable1 = (int)che_cmd2.ExecuteScalar();
                                    }

                                    // Counts members in states 1, 2, 4 or 5 under the same login
                                    // and heartbeat rule, as the base for the busy percentage.
                                    selectString = string.Format("select Count(*) from dbo.svg_ta_queuewaitingusers  where (ucstatus = 1 or ucstatus = 2 or ucstatus = 4 or ucstatus = 5) and userid in (select userid from svg_ta_queuemembers where queuenameid = {0})and (ucloginstatus = 1 or datediff(second, dbo.svg_ta_queuewaitingusers.heartbeat, getdate()) < 60)", queuenameid);
                                    global_log_to_file(string.Format("executestring = {0}", selectString), ((int)8945), 4);
                                    using (SqlCommand che_cmd2 = new SqlCommand(selectString, sqlConnectionw))
                                    {
                                        variableaantal = Convert.ToInt32(che_cmd2.ExecuteScalar());
                                    }
                                    // Integer percentage; with no counted agents it is 0. Example:
                                    // 3 busy out of 8 gives 37.
                                    if (variableaantal > 0)
                                        currentvalue = ((variable1 * 100) / variableaantal);
                                    else currentvalue = 0;
                                    // Level 1 starts 20 points below the threshold. Example: a
                                    // threshold of 80 gives level 1 from 60 to 79 and level 2 from
                                    // 80 upward.
                                    if (currentvalue >= (agentsbusy_parameter - 20))
                                    {
                                        warninglevel = 1;
                                        if (currentvalue >= agentsbusy_parameter)
                                        {
                                            warninglevel = 2;

                                        }
                                    }
                                    global_log_to_file(string.Format("Checking queuenameid {0} value {1} , agentsbusy_parameter {2}, severity {3}", queuenameid, currentvalue, agentsbusy_parameter, warninglevel), ((int)8943), 4);
                                    if (warninglevel > 0)
                                    {
                                        using (SqlCommand che2_cmd = new SqlCommand("svg_sp_insertwarning", sqlConnectionw))
                                        {
                                            che2_cmd.CommandType = CommandType.StoredProcedure;

                                            che2_cmd.Parameters.AddWithValue("@queuenameid", queuenameid);
                                            che2_cmd.Parameters[0].SqlDbType = SqlDbType.Int;
                                            che2_cmd.Parameters[0].Direction = ParameterDirection.Input;

                                            che2_cmd.Parameters.AddWithValue("@userid", created);
                                            che2_cmd.Parameters[1].SqlDbType = SqlDbType.Int;
                                            che2_cmd.Parameters[1].Direction = ParameterDirection.Input;
                                            // type of warning busy  = 2
                                            che2_cmd.Parameters.AddWithValue("@type", 2);
                                            che2_cmd.Parameters[2].SqlDbType = SqlDbType.Int;
                                            che2_cmd.Parameters[2].Direction = ParameterDirection.Input;

                                            che2_cmd.Parameters.AddWithValue("@warninglevel", warninglevel);
                                            che2_cmd.Parameters[3].SqlDbType = SqlDbType.Int;
                                            che2_cmd.Parameters[3].Direction = ParameterDirection.Input;

                                            che2_cmd.Parameters.AddWithValue("@warning_timeout", warning_timeoutseconds);
                                            che2_cmd.Parameters[4].SqlDbType = SqlDbType.Int;
                                            che2_cmd.Parameters[4].Direction = ParameterDirection.Input;

                                            che2_cmd.Parameters.AddWithValue("@parameter", agentsbusy_parameter);
                                            che2_cmd.Parameters[5].SqlDbType = SqlDbType.Int;
                                            che2_cmd.Parameters[5].Direction = ParameterDirection.Input;

                                            che2_cmd.Parameters.AddWithValue("@value", currentvalue);
                                            che2_cmd.Parameters[6].SqlDbType = SqlDbType.Int;
                                            che2_cmd.Parameters[6].Direction = ParameterDirection.Input;

                                            che2_cmd.Parameters.AddWithValue("@returnvalue", "");
                                            che2_cmd.Parameters[7].SqlDbType = SqlDbType.Int;
                                            che2_cmd.Parameters[7].Direction = ParameterDirection.Output;


                                            che2_cmd.ExecuteNonQuery();
                                        }
                                    }
                                }


                                //bij trigger Idle 
                                warninglevel = 0;   // each check its own level
                                // Unlike waiting and busy, a threshold of 0 is a real setting
                                // here. Fewer available agents is worse, so the levels rise as the
                                // count falls.
                                if (agentsavailable_parameter >= 0)
                                {
                                    // The level 1 limit is 1 for a threshold of 0, 2 for 1, and
                                    // otherwise the threshold times 1.3, rounded. Example: a
                                    // threshold of 4 gives 5.2 + 0.5 = 5.7, so 6; then 6 agents or
                                    // fewer gives level 1 and 4 or fewer gives level 2.
                                    if (agentsavailable_parameter == 0) variableaantal = 1;
                                    else if (agentsavailable_parameter == 1) variableaantal = 2;
                                    else variableaantal = Convert.ToInt32(((agentsavailable_parameter * 1.30) + .5));

                                    selectString = string.Format("select Count(*) from dbo.svg_ta_queuewaitingusers  where (ucstatus = 1 or ucstatus = 2 or ucstatus = 4 or ucstatus = 5) and userid in (select userid from svg_ta_queuemembers where queuenameid = {0}) and (ucloginstatus = 1 or datediff(second, dbo.svg_ta_queuewaitingusers.heartbeat, getdate()) < 60)", queuenameid);
                                    global_log_to_file(string.Format("executestring = {0}", selectString), ((int)8946), 4);
                                    using (SqlCommand che_cmd2 = new SqlCommand(selectString, sqlConnectionw))
                                    {
                                        variable3 = Convert.ToInt32(che_cmd2.ExecuteScalar());
                                    }
                                    currentvalue = variable3;
                                    if (variable3 <= variableaantal)
                                    {
                                        warninglevel = 1;
                                        if (variable3 <= agentsavailable_parameter)
                                        {
                                            warninglevel = 2;
                                        }
                                    }
                                    global_log_to_file(string.Format("Checking queuenameid {0} value {1} , agentsavailable_parameter {2}, severity {3}", queuenameid, currentvalue, agentsavailable_parameter, warninglevel), ((int)8943), 4);
                                    if (warninglevel > 0)
                                    {
                                        using (SqlCommand che2_cmd = new SqlCommand("svg_sp_insertwarning", sqlConnectionw))
                                        {
                                            che2_cmd.CommandType = CommandType.StoredProcedure;

                                            che2_cmd.Parameters.AddWithValue("@queuenameid", queuenameid);
                                            che2_cmd.Parameters[0].SqlDbType = SqlDbType.Int;
                                            che2_cmd.Parameters[0].Direction = ParameterDirection.Input;

                                            che2_cmd.Parameters.AddWithValue("@userid", created);
                                            che2_cmd.Parameters[1].SqlDbType = SqlDbType.Int;
                                            che2_cmd.Parameters[1].Direction = ParameterDirection.Input;
                                            // type of warning available  = 3
                                            che2_cmd.Parameters.AddWithValue("@type", 3);
                                            che2_cmd.Parameters[2].SqlDbType = SqlDbType.Int;
                                            che2_cmd.Parameters[2].Direction = ParameterDirection.Input;

                                            che2_cmd.Parameters.AddWithValue("@warninglevel", warninglevel);
                                            che2_cmd.Parameters[3].SqlDbType = SqlDbType.Int;
                                            che2_cmd.Parameters[3].Direction = ParameterDirection.Input;

                                            che2_cmd.Parameters.AddWithValue("@warning_timeout", warning_timeoutseconds);
                                            che2_cmd.Parameters[4].SqlDbType = SqlDbType.Int;
                                            che2_cmd.Parameters[4].Direction = ParameterDirection.Input;

                                            che2_cmd.Parameters.AddWithValue("@parameter", agentsavailable_parameter);
                                            che2_cmd.Parameters[5].SqlDbType = SqlDbType.Int;
                                            che2_cmd.Parameters[5].Direction = ParameterDirection.Input;

                                            che2_cmd.Parameters.AddWithValue("@value", currentvalue);
                                            che2_cmd.Parameters[6].SqlDbType = SqlDbType.Int;
                                            che2_cmd.Parameters[6].Direction = ParameterDirection.Input;

                                            che2_cmd.Parameters.AddWithValue("@returnvalue", "");
                                            che2_cmd.Parameters[7].SqlDbType = SqlDbType.Int;
                                            che2_cmd.Parameters[7].Direction = ParameterDirection.Output;


                                            che2_cmd.ExecuteNonQuery();
                                        }
                                    }
                                }

                                warninglevel = 0;   // each check its own level
                                if (avgwaitingtime_parameter > 0)
                                {
                                    // Sums the seconds from start to connection for today's calls
                                    // with result 20; isnull makes the sum 0 when no rows match.
                                    selectString = string.Format("select isnull(sum(datediff(second,starttime, connectiontime)),0) from dbo.svg_ta_queue where queuenameid = {0} and (result = 20)  and  starttime > '{1}'", queuenameid, todaystring);
                                    global_log_to_file(string.Format("executestring = {0}", selectString), ((int)8947), 4);
                                    using (SqlCommand che_cmd2 = new SqlCommand(selectString, sqlConnectionw))
                                    {
                                        variable3 = Convert.ToInt32(che_cmd2.ExecuteScalar());
                                    }

                                    selectString = string.Format("select Count(*) from dbo.svg_ta_queue where  queuenameid = {0} and (result = 20)  and  starttime > '{1}'", queuenameid, todaystring);
                                    global_log_to_file(string.Format("executestring = {0}", selectString), ((int)8948), 4);
                                    using (SqlCommand che_cmd2 = new SqlCommand(selectString, sqlConnectionw))
                                    {
                                        variableaantal = Convert.ToInt32(che_cmd2.ExecuteScalar());
                                    }
                                    if (variableaantal > 0)
                                    {
                                        // Rounded integer average. Example: 95 seconds over 4
                                        // calls gives (95 + 2) / 4 = 24.
                                        currentvalue = ((variable3 + (variableaantal / 2)) / (variableaantal));
                                        // Level 1 starts at three quarters of the threshold.
                                        // Example: a threshold of 30 seconds gives level 1 from
                                        // 22.5 up, so 24 is level 1, and 30 or more is level 2.
                                        if (currentvalue >= ((avgwaitingtime_parameter) * .75))
                                        {
                                            warninglevel = 1;
                                            if (currentvalue >= (avgwaitingtime_parameter))
                                            {
                                                warninglevel = 2;
                                            }
                                        }
                                        global_log_to_file(string.Format("Checking queuenameid {0} value {1} , avgwaitingtime_parameter {2}, severity {3}", queuenameid, currentvalue, agentsavailable_parameter, warninglevel), ((int)8943), 4);
                                        if (warninglevel > 0)
                                        {
                                            using (SqlCommand che2_cmd = new SqlCommand("svg_sp_insertwarning", sqlConnectionw))
                                            {
                                                che2_cmd.CommandType = CommandType.StoredProcedure;

                                                che2_cmd.Parameters.AddWithValue("@queuenameid", queuenameid);
                                                che2_cmd.Parameters[0].SqlDbType = SqlDbType.Int;
                                                che2_cmd.Parameters[0].Direction = ParameterDirection.Input;

                                                che2_cmd.Parameters.AddWithValue("@userid", created);
                                                che2_cmd.Parameters[1].SqlDbType = SqlDbType.Int;
                                                che2_cmd.Parameters[1].Direction = ParameterDirection.Input;
                                                // type of warning avgwaiting  = 4
                                                che2_cmd.Parameters.AddWithValue("@type", 4);
                                                che2_cmd.Parameters[2].SqlDbType = SqlDbType.Int;
                                                che2_cmd.Parameters[2].Direction = ParameterDirection.Input;

                                                che2_cmd.Parameters.AddWithValue("@warninglevel", warninglevel);
                                                che2_cmd.Parameters[3].SqlDbType = SqlDbType.Int;
                                                che2_cmd.Parameters[3].Direction = ParameterDirection.Input;

                                                che2_cmd.Parameters.AddWithValue("@warning_timeout", warning_timeoutseconds);
                                                che2_cmd.Parameters[4].SqlDbType = SqlDbType.Int;
                                                che2_cmd.Parameters[4].Direction = ParameterDirection.Input;

                                                che2_cmd.Parameters.AddWithValue("@parameter", avgwaitingtime_parameter);
                                                che2_cmd.Parameters[5].SqlDbType = SqlDbType.Int;
                                                che2_cmd.Parameters[5].Direction = ParameterDirection.Input;

                                                che2_cmd.Parameters.AddWithValue("@value", currentvalue);
                                                che2_cmd.Parameters[6].SqlDbType = SqlDbType.Int;
                                                che2_cmd.Parameters[6].Direction = ParameterDirection.Input;

                                                che2_cmd.Parameters.AddWithValue("@returnvalue", "");
                                                che2_cmd.Parameters[7].SqlDbType = SqlDbType.Int;
                                                che2_cmd.Parameters[7].Direction = ParameterDirection.Output;

                                                che2_cmd.ExecuteNonQuery();
                                            }
                                        }

                                    }
                                    else
                                    {
                                        global_log_to_file(string.Format("Checking queuenameid {0} answered = 0", queuenameid), ((int)8943), 4);
                                    }
                                }
                                warninglevel = 0;   // each check its own level
                                if (servicelevel_parameter > 0)
                                {
                                    // we are using missed 
                                    selectString = string.Format("select Count(*) from dbo.svg_ta_queue where  queuenameid = {0} and (result >= 11 and result <= 14)  and  starttime > '{1}'", queuenameid, todaystring);
                                    global_log_to_file(string.Format("executestring = {0}", selectString), ((int)8949), 4);
                                    using (SqlCommand che_cmd2 = new SqlCommand(selectString, sqlConnectionw))
                                    {
                                        variable1 = Convert.ToInt32(che_cmd2.ExecuteScalar());
                                    }
                                    selectString = string.Format("select Count(*) from dbo.svg_ta_queue where  queuenameid = {0} and (result = 20)  and  starttime > '{1}'", queuenameid, todaystring);
                                    global_log_to_file(string.Format("executestring = {0}", selectString), ((int)8950), 4);
                                    using (SqlCommand che_cmd2 = new SqlCommand(selectString, sqlConnectionw))
                                    {
                                        variableaantal = Convert.ToInt32(che_cmd2.ExecuteScalar());
                                    }
                                    if ((variable1 + variableaantal) > 0)
                                    {
                                        // Integer percentage answered. Example: 17 answered and 3
                                        // missed give 85.
                                        currentvalue = Convert.ToInt32((variableaantal * 100) / (variable1 + variableaantal));
                                        // Level 1 covers the threshold plus half the gap to 101.
                                        // Example: a threshold of 80 gives 80 + 21 / 2 = 90, so 81
                                        // to 90 is level 1 and 80 or below is level 2.
                                        if (currentvalue <= (servicelevel_parameter + ((101 - servicelevel_parameter) / 2)))
                                        {
                                            warninglevel = 1;
                                            if (currentvalue <= (servicelevel_parameter))
                                            {
                                                warninglevel = 2;
                                            }
                                        }
                                        global_log_to_file(string.Format("Checking queuenameid {0} value {1} , servicelevel_parameter {2}, severity {3}", queuenameid, currentvalue, agentsavailable_parameter, warninglevel), ((int)8943), 4);
                                        if (warninglevel > 0)
                                        {
                                            using (SqlCommand che2_cmd = new SqlCommand("svg_sp_insertwarning", sqlConnectionw))
                                            {
                                                che2_cmd.CommandType = CommandType.StoredProcedure;

                                                che2_cmd.Parameters.AddWithValue("@queuenameid", queuenameid);
                                                che2_cmd.Parameters[0].SqlDbType = SqlDbType.Int;
                                                che2_cmd.Parameters[0].Direction = ParameterDirection.Input;

                                                che2_cmd.Parameters.AddWithValue("@userid", created);
                                                che2_cmd.Parameters[1].SqlDbType = SqlDbType.Int;
                                                che2_cmd.Parameters[1].Direction = ParameterDirection.Input;
                                                // type of warning servicelevel  = 5
                                                che2_cmd.Parameters.AddWithValue("@type", 5);
                                                che2_cmd.Parameters[2].SqlDbType = SqlDbType.Int;
                                                che2_cmd.Parameters[2].Direction = ParameterDirection.Input;

                                                che2_cmd.Parameters.AddWithValue("@warninglevel", warninglevel);
                                                che2_cmd.Parameters[3].SqlDbType = SqlDbType.Int;
                                                che2_cmd.Parameters[3].Direction = ParameterDirection.Input;

                                                che2_cmd.Parameters.AddWithValue("@warning_timeout", warning_timeoutseconds);
                                                che2_cmd.Parameters[4].SqlDbType = SqlDbType.Int;
                                                che2_cmd.Parameters[4].Direction = ParameterDirection.Input;

                                                che2_cmd.Parameters.AddWithValue("@parameter", servicelevel_parameter);
                                                che2_cmd.Parameters[5].SqlDbType = SqlDbType.Int;
                                                che2_cmd.Parameters[5].Direction = ParameterDirection.Input;

                                                che2_cmd.Parameters.AddWithValue("@value", currentvalue);
                                                che2_cmd.Parameters[6].SqlDbType = SqlDbType.Int;
                                                che2_cmd.Parameters[6].Direction = ParameterDirection.Input;

                                                che2_cmd.Parameters.AddWithValue("@returnvalue", "");
                                                che2_cmd.Parameters[7].SqlDbType = SqlDbType.Int;
                                                che2_cmd.Parameters[7].Direction = ParameterDirection.Output;


                                                che2_cmd.ExecuteNonQuery();
                                            }
                                        }
                                    }

                                    else
                                    {
                                        global_log_to_file(string.Format("Checking queuenameid {0} , answered {1}, missed {2}", queuenameid, variableaantal, variable1), ((int)8943), 4);
                                    }
                                }
                                warninglevel = 0;   // each check its own level
                                // A threshold of 0 is a real setting here. With no calls today the
                                // count is 0 and no warning is written unless the limits below
                                // allow it.
                                if (missed_parameter >= 0)
                                {
                                    // we are using missed 
                                    selectString = string.Format("select Count(*) from dbo.svg_ta_queue where  queuenameid = {0} and (result >= 11 and result <= 14)  and  starttime > '{1}'", queuenameid, todaystring);
                                    global_log_to_file(string.Format("executestring = {0}", selectString), ((int)8951), 4);
                                    // The level 1 limit is 1 for a threshold of 0, 2 for 1, and
                                    // otherwise 0.55 times the threshold, rounded. Example: a
                                    // threshold of 10 gives 6, so 6 to 9 missed calls is level 1.
                                    if (missed_parameter == 0)
                                        variableaantal = 1;
                                    else if (missed_parameter == 1)
                                        variableaantal = 2;
                                    else
                                        variableaantal = Convert.ToInt32((missed_parameter * .55) + .5);
                                    using (SqlCommand che_cmd2 = new SqlCommand(selectString, sqlConnectionw))
                                    {
                                        variable1 = Convert.ToInt32(che_cmd2.ExecuteScalar());
                                    }
                                    if (variable1 >= variableaantal)
                                    {
                                        warninglevel = 1;
                                        // Level 2 needs the threshold itself, or threshold + 1
                                        // when the threshold is 0 or 1. A threshold of 0 therefore
                                        // turns the first missed call into level 2, and a
                                        // threshold of 1 warns only from 2 missed calls upward.
                                        if (variable1 >= (missed_parameter <= 1 ? missed_parameter + 1 : missed_parameter))
                                        {
                                            warninglevel = 2;
                                        }
                                    }
                                    currentvalue = variable1;
                                    global_log_to_file(string.Format("Checking queuenameid {0} value {1} , missed_parameter {2}, severity {3}", queuenameid, currentvalue, agentsavailable_parameter, warninglevel), ((int)8943), 4);
                                    if (warninglevel > 0)
                                    {
                                        using (SqlCommand che2_cmd = new SqlCommand("svg_sp_insertwarning", sqlConnectionw))
                                        {
                                            che2_cmd.CommandType = CommandType.StoredProcedure;

                                            che2_cmd.Parameters.AddWithValue("@queuenameid", queuenameid);
                                            che2_cmd.Parameters[0].SqlDbType = SqlDbType.Int;
                                            che2_cmd.Parameters[0].Direction = ParameterDirection.Input;

                                            che2_cmd.Parameters.AddWithValue("@userid", created);
                                            che2_cmd.Parameters[1].SqlDbType = SqlDbType.Int;
                                            che2_cmd.Parameters[1].Direction = ParameterDirection.Input;
                                            // type of warning missed  = 6
                                            che2_cmd.Parameters.AddWithValue("@type", 6);
                                            che2_cmd.Parameters[2].SqlDbType = SqlDbType.Int;
                                            che2_cmd.Parameters[2].Direction = ParameterDirection.Input;

                                            che2_cmd.Parameters.AddWithValue("@warninglevel", warninglevel);
                                            che2_cmd.Parameters[3].SqlDbType = SqlDbType.Int;
                                            che2_cmd.Parameters[3].Direction = ParameterDirection.Input;

                                            che2_cmd.Parameters.AddWithValue("@warning_timeout", warning_timeoutseconds);
                                            che2_cmd.Parameters[4].SqlDbType = SqlDbType.Int;
                                            che2_cmd.Parameters[4].Direction = ParameterDirection.Input;

                                            che2_cmd.Parameters.AddWithValue("@parameter", missed_parameter);
                                            che2_cmd.Parameters[5].SqlDbType = SqlDbType.Int;
                                            che2_cmd.Parameters[5].Direction = ParameterDirection.Input;

                                            che2_cmd.Parameters.AddWithValue("@value", currentvalue);
                                            che2_cmd.Parameters[6].SqlDbType = SqlDbType.Int;
                                            che2_cmd.Parameters[6].Direction = ParameterDirection.Input;

                                            che2_cmd.Parameters.AddWithValue("@returnvalue", "");
                                            che2_cmd.Parameters[7].SqlDbType = SqlDbType.Int;
                                            che2_cmd.Parameters[7].Direction = ParameterDirection.Output;


                                            che2_cmd.ExecuteNonQuery();
                                        }
                                    }
                                }
                            }
                            while (recordfromsql.Read());

                        }
                    }
                }
            }
            catch (Exception ee)
            {
                // selectString holds the last query built, so the log shows which step failed.
                global_log_to_file(string.Format("Error in warning monitor: {0} : {1}", ee.Message, selectString), ((int)8943), 0);
            }
            warningmonitortimer.Enabled = true;
            return;
        }




        /// <summary>
        /// Returns false as soon as any of the id, name or password rows is missing, before any ref
        /// argument is assigned. It then reads the id as text, the name, and the password blob,
        /// decrypted with mode 4. An exception after some assignments leaves those values set and
        /// returns false. Uses VGglobal's connection string.
        /// </summary>
        public static bool get_swyxuserinfo(string callingmodule, ref int swyxuserid, ref string swyxusername, ref string swyxpassword, bool licenseuser)
        {
            bool returnvalue = true;
            try
            {
                string executestring;
                int nrofrow;

                using (SqlConnection sqlConnection = new SqlConnection(VGglobal.get_registry_generalconnectionstring("reporting")))
                {
                    sqlConnection.Open();
                    if (licenseuser)
                    {
                        executestring = string.Format("select count(*) from svg_ta_globalsettings where settingname = 'swyxuserid'");
                    }
                    else
                    {
                        executestring = string.Format("select count(*) from svg_ta_globalsettings where settingname = 'vgstatusswyxuserid'");
                    }
                    using (SqlCommand command = new SqlCommand(executestring, sqlConnection))
                    {
                        global_log_to_file(executestring, ((int)344), 4);
                        nrofrow = (int)command.ExecuteScalar();
                    }
                    if (nrofrow == 0)
                    {
                        return (false);
                    }

                    if (licenseuser)
                    {
                        executestring = string.Format("select count(*) from svg_ta_globalsettings where settingname = 'swyxusername'");
                    }
                    else
                    {
                        executestring = string.Format("select count(*) from svg_ta_globalsettings where settingname = 'vgstatusswyxusername'");
                    }
                    using (SqlCommand command = new SqlCommand(executestring, sqlConnection))
                    {
                        global_log_to_file(executestring, ((int)344), 4);
                        nrofrow = (int)command.ExecuteScalar();
                    }
                    if (nrofrow == 0)
                    {
                        return (false);
                    }

                    //	Do checks before actually reading 
                    if (licenseuser)
                    {
                        executestring = string.Format("select count(*) from svg_ta_globalsettings where settingname = 'swyxpassword'");
                    }
                    else
                    {
                        executestring = string.Format("select count(*) from svg_ta_globalsettings where settingname = 'vgstatusswyxpassword'");
                    }
                    using (SqlCommand command = new SqlCommand(executestring, sqlConnection))
                    {
                        global_log_to_file(executestring, ((int)344), 4);
                        nrofrow = (int)command.ExecuteScalar();
                    }
                    if (nrofrow == 0)
                    {
                        return (false);
                    }

                    //	First checks done,  let's read the records
                    if (licenseuser)
                    {
                        executestring = string.Format("select settingvalue from svg_ta_globalsettings where settingname = 'swyxuserid'");
                    }
                    else
                    {
                        executestring = string.Format("select settingvalue from svg_ta_globalsettings where settingname = 'vgstatusswyxuserid'");
                    }

                    using (SqlCommand command = new SqlCommand(executestring, sqlConnection))
                    {
                        // Convert.ToInt32 of a null string gives 0, so an id row with a NULL value
                        // reads as 0.
                        swyxuserid = Convert.ToInt32((string)command.ExecuteScalar());   // omdat dit opgeslagen word  in svg_ta_globalsettings , dan is het een string  !!
                    }

                    if (licenseuser)
                    {
                        executestring = string.Format("select settingvalue from svg_ta_globalsettings where settingname = 'swyxusername'");
                    }
                    else
                    {
                        executestring = string.Format("select settingvalue from svg_ta_globalsettings where settingname = 'vgstatusswyxusername'");
                    }
                    using (SqlCommand command = new SqlCommand(executestring, sqlConnection))
                    {
                        global_log_to_file(executestring, ((int)344), 4);
                        swyxusername = (string)command.ExecuteScalar();
                    }

                    if (licenseuser)
                    {
                        executestring = string.Format("select settingbinvalue from svg_ta_globalsettings where settingname = 'swyxpassword'");
                    }
                    else
                    {
                        executestring = string.Format("select settingbinvalue from svg_ta_globalsettings where settingname = 'vgstatusswyxpassword'");
                    }
                    byte[] tokenout;
                    using (SqlCommand command = new SqlCommand(executestring, sqlConnection))
                    {
                        tokenout = (byte[])command.ExecuteScalar(); // omdat dit binair is
                    }
                    // Mode 4 matches the encryption in write_swyx_userinfo; if decryption fails,
                    // the password comes back as an empty string while true is still returned.
                    swyxpassword = decrypt_password(callingmodule, sqlConnection, tokenout, 4, 11);
                    global_log_to_file(string.Format("get_swyxuserinfo id {0} name {1} password {2}", swyxuserid, swyxusername, "****"), ((int)4299), 4);
                    returnvalue = true;
                }
            }
            catch (Exception e)
            {
                global_log_to_file(string.Format("Error in getting swyxinfo from  svg_ta_globalsettings {0}.", e.Message), ((int)55443), 0);
                returnvalue = false;
            }
            return returnvalue;
        }
        /// <summary>
        /// Reads swyxserver from the current user's registry hive. A missing key throws a
        /// NullReferenceException, which is logged at level 4, and the result is an empty string.
        /// </summary>
        public static string get_swyxserver_registry_cu(string callingmodule)
        {
            string returnvalue = string.Empty;
            try
            {

                RegistryKey hkcu = Registry.CurrentUser;
                RegistryKey software = hkcu.OpenSubKey(@"SOFTWARE\Swyx\VisualGroups", RegistryKeyPermissionCheck.ReadSubTree);
                returnvalue = software.GetValue("swyxserver", string.Empty).ToString();
                software.Close();
                hkcu.Close();
            }
            catch (Exception e)
            {

                global_log_to_file(string.Format("Error in get_swyxserver_registry_cu {0}", e.Message), ((int)576), 4);
            }

            return returnvalue;

        }
        /// <summary>
        /// The current user's setting wins. Otherwise the machine-wide swyxserver value is used,
        /// with "localhost" when the value or the key is missing.
        /// </summary>
        public static string get_registry_swyxadmin(string callingmodule)
        {
            long pos = 0;
            string returnvalue = string.Empty;
            // The assignment inside the condition keeps the current-user value for the early
            // return.
            if ((returnvalue = get_swyxserver_registry_cu(callingmodule)) != string.Empty)
            {
                return returnvalue;
            }
            try
            {
                pos = 1;
                RegistryKey hklm = Registry.LocalMachine;
                pos = 2;
                RegistryKey software = hklm.OpenSubKey(@"SOFTWARE\Swyx\VisualGroups", RegistryKeyPermissionCheck.ReadSubTree);
                pos = 3;
                object swyxserverstring = software.GetValue("swyxserver", "localhost");
                pos = 4;

                returnvalue = swyxserverstring.ToString();
                pos = 5;
                software.Close();
                pos = 6;
                hklm.Close();
                pos = 7;
            }
            catch (Exception e)
            {

                global_log_to_file(string.Format("Error in getting registryvalue swyxserverstring pos {0} error {1}", pos, e.Message), 1039, 0);
                returnvalue = "localhost";
            }

            return returnvalue;

        }

        /// <summary>
        /// The reverse of EncryptStringToBytes_Aes. Aes.Create defaults to CBC with PKCS7 padding,
        /// which matches the encrypting side, and StreamReader defaults to UTF-8, as the
        /// StreamWriter there does. A wrong key or IV usually fails the padding check and throws;
        /// decrypt_password catches that.
        /// </summary>
        private static string DecryptStringFromBytes_Aes(byte[] cipherText, byte[] Key, byte[] IV)
        {
            if (cipherText == null || cipherText.Length == 0)
                throw new ArgumentNullException("cipherText");
            if (Key == null || Key.Length == 0)
                throw new ArgumentNullException("Key");
            if (IV == null || IV.Length == 0)
                throw new ArgumentNullException("IV");
            string plaintext = null;


            // Create an Aes object    
            using (System.Security.Cryptography.Aes aesAlg = System.Security.Cryptography.Aes.Create())
            {
                aesAlg.Key = Key;
                aesAlg.IV = IV;
                // Create a decryptor    
                System.Security.Cryptography.ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);
                // Create the streams used for decryption.    
                using (MemoryStream ms = new MemoryStream(cipherText))
                {
                    using (CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader sr = new StreamReader(cs))
                            plaintext = sr.ReadToEnd();
                        return plaintext;
                    }
                }
            }
        }

        /// <summary>
        /// The reverse of encrypt_password, choosing DPAPI or AES by whether a VGKey row exists
        /// now, not when the blob was written. A blob stored with one scheme cannot be read after
        /// VGKey is added or removed. On any error, such as a null blob, a wrong key or bad
        /// padding, it logs and returns an empty string.
        /// </summary>
        public static string decrypt_password(string callingmodule, SqlConnection con,
            byte[] password_to_decrypt, int passwordmode, int caller)
        {
            string stringsetting;
            byte[] passwordbytes;
            string outstring = string.Empty;
            bool methodused = true;
            int pos = 0;
            stringsetting = string.Format("select settingbinvalue from svg_ta_globalsettings where settingname = 'VGKey'");
            try
            {
                pos = 1;
                using (SqlCommand command = new SqlCommand(stringsetting, con))
                {
                    passwordbytes = (byte[])command.ExecuteScalar();
                }
                pos = 2;
                if (passwordbytes == null)
                {
                    methodused = true;
                    pos = 3;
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

                    if (passwordmode == 3) //token wachtwoord
                    {
                        password_to_decrypt = ProtectedData.Unprotect(password_to_decrypt, token_entropy, DataProtectionScope.LocalMachine);
                    }
                    if (passwordmode == 4) //sql wachtwoord
                    {
                        password_to_decrypt = ProtectedData.Unprotect(password_to_decrypt, sql_entropy, DataProtectionScope.LocalMachine);
                    }
                    pos = 4;
                    // In the DPAPI branch an unknown mode decodes the stored bytes as UTF-8
                    // without unprotecting them; the AES branch leaves the result empty in that
                    // case.
                    outstring = System.Text.Encoding.UTF8.GetString(password_to_decrypt);
                    pos = 5;
                }
                else
                {
                    methodused = false;
                    pos = 6;
                    if (passwordmode == 0)
                    {
                        outstring = DecryptStringFromBytes_Aes(password_to_decrypt, passwordbytes, cds_entropy_reser);
                    }
                    if (passwordmode == 1)
                    {
                        outstring = DecryptStringFromBytes_Aes(password_to_decrypt, passwordbytes, smtp_entropy_reser);
                    }
                    if (passwordmode == 2)
                    {
                        outstring = DecryptStringFromBytes_Aes(password_to_decrypt, passwordbytes, ldap_entropy_reser);
                    }

                    if (passwordmode == 3) //token wachtwoord
                    {
                        outstring = DecryptStringFromBytes_Aes(password_to_decrypt, passwordbytes, token_entropy_reser);
                    }
                    if (passwordmode == 4) //sql wachtwoord
                    {
                        outstring = DecryptStringFromBytes_Aes(password_to_decrypt, passwordbytes, cds_entropy_reser);
                    }

                    pos = 7;
                }
            }
            catch (Exception e)
            {
                global_log_to_file(string.Format("Error in decrypt_password (pos = {0}, caller ({2}), method({3})): {1}", pos, e.Message, caller, methodused), ((int)7443), 0);
            }
            return outstring;
        }



    }
}
