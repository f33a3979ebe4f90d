/*
 * Creates, stores and checks the service accounts that the rest of the class logs in with, and
 * verifies user logins over a REST endpoint. create_swyxuser_and_swyxpassword signs in to the
 * configuration service through LibManager, picks an admin profile and a feature profile (the
 * latter through GetSmartGroupFeatureProfileIDs_static), adds a user with a random password, and
 * then hands id, name and password to write_swyx_userinfo. That method and get_swyxuserinfo share
 * one contract: three rows in svg_ta_globalsettings per account kind, with names prefixed
 * "vgstatus" for the status account and unprefixed for the license account. check_swyx_userlogin
 * is separate and posts a user name and password as JSON to a login URL.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using SWConfigDataClientLib;
using System.IO;
using SWConfigDataClientLib.Proxies.Admin;
using SWConfigDataClientLib.Proxies.Users;
using SWConfigDataClientLib.Data;
using System.Net;
using System.Web.Script.Serialization;
using SWConfigDataClientLib.Proxies.FeatureProfiles;

public partial class VGglobal
{
    #region logging/encryption/decryption
    /// <summary>
    /// Returns true only when nHelp ends at 0, which happens only when the new user got a real id
    /// and its credentials were set and stored. Every failure is logged rather than thrown. An
    /// exception gives nHelp -6 and an existing user gives -4. A failed feature-profile lookup
    /// returns false straight away. userid is reset to 0 first and is set only on success.
    /// </summary>
    private static bool create_swyxuser_and_swyxpassword(string callingmodule, ref int userid,string loginusername, string loginpassword, bool licenseuser)
    {
        bool bRet = false;
        // nStep records the last step reached, so the catch block's log line shows where an
        // exception occurred.
        int nStep = 1000;
        string strErr = String.Empty;
        int nHelp = 0; 
        // The queue name is also the account name for both the user entry and the credentials, so
        // the two account kinds never share a login.
        string queuename = "VG_License_user";

        if (!licenseuser)
            queuename = "VG_Status_user";

        using (LibManager libManager = new LibManager())
        {
            string password;

            try
            {
                // Clears the caller's id before anything can fail, so no earlier value survives a
                // failed run.
                userid = 0;
                nStep = 1001;
                nStep = 1002;

                nStep = 1003;
                libManager.AuthenticationMode = SProxyObject.AuthenticationMode.UserPassword;
                nStep = 1004;
                libManager.WSBaseUrl = get_registry_swyxadmin("admin");
                nStep = 1005;
                libManager.Username = loginusername;
                nStep = 1006;
                libManager.Password = loginpassword;
                nStep = 1007;
                //1. get id on Admin profile
                AdminProfilePrimaryCollection adminProfileColl = libManager.GetAdminFacade().GetAdminProfilesView();
                int nAdminprofileID = 0;
                if (licenseuser)
                {
                    // For the license account "User Administrator" wins and ends the loop. A
                    // "Customer Administrator" match is kept only as a fallback. With entries
                    // Customer Administrator (3) then User Administrator (5), the result is 5;
                    // with only the first, it is 3.
                    foreach (AdminProfileEntry entry in adminProfileColl)
                    {
                        if (String.Compare(entry.Name, "Customer Administrator", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            nAdminprofileID = entry.AdminProfileID;
                        }
                        if (String.Compare(entry.Name, "User Administrator", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            nAdminprofileID = entry.AdminProfileID;
                            break;
                        }
                    }
                }
                else
                {
                    // For the status account, an "IpPbxUser" entry is taken and ends the search.
                    foreach (AdminProfileEntry entry in adminProfileColl)
                    {
                        if (String.Compare(entry.Name, "IpPbxUser", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            nAdminprofileID = entry.AdminProfileID;        //"IpPbxUser"
                            break;
                        }

                        if (nAdminprofileID != 0 && String.Compare(entry.Name, "none", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            nAdminprofileID = entry.AdminProfileID;        //"none"
                        }
                    }
                }

                nStep = 1008;
                SWConfigDataClientLib.Proxies.GlobalConfig.GlobalConfigItems GlobalConfigItems = libManager.GetGlobalConfigItems();
                nStep = 1009;
                UserEnum e = libManager.GetUserEnum();
                nStep = 1010;

                //4. create user entry
                UserEntry userEntry = new UserEntry();

                nStep = 1011;
                //4.1 Set default values
                userEntry.SetDefaultValues();
                nStep = 1012;
                userEntry.Name = queuename;
                // Passed unchanged to SetUserCredentials below.
                bool bMaxSecComplexity = false;

                string randomPart;
                // 18 random bytes encode to exactly 24 Base64 characters with no padding, since 18
                // is a multiple of 3. The finished password, such as "Lic_" plus 24 characters
                // plus "_!", is therefore 30 characters long.
                using (System.Security.Cryptography.RNGCryptoServiceProvider rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
                {
                    byte[] randomBytes = new byte[18];
                    rng.GetBytes(randomBytes);
                    randomPart = Convert.ToBase64String(randomBytes);
                }

                // The prefix distinguishes license and status account passwords. The fixed tail
                // adds a symbol whatever the random part contains.
                if (licenseuser)
                    password = string.Format("Lic_{0}_!", randomPart);
                else
                    password = string.Format("Sta_{0}_!", randomPart);

                nStep = 1013;
                userEntry.ShortName = "visgroup";
                nStep = 1014;
                userEntry.LocationID = GlobalConfigItems.DefautLocationID;
                nStep = 1015;
                userEntry.AdminProfileID = nAdminprofileID;
                nStep = 1016;
                // Falls back to -1 when the global setting is not found.
                userEntry.ProfileID = GlobalConfigItems.ReadGlobalConfigIntItem("Setup", "AccessProfile", "AllCallsId", -1);
                nStep = 1017;
                int smartgroupQueueFeatureProfileID = 0;
                nStep = 1018;
                int smartgroupReportingFeatureProfileID = 0;
                nStep = 1019;
                int smartgroupDeactivatedFeatureProfileID = 0;
                // A negative result means the lookup threw. Its message is logged here and no user
                // is created.
                if (GetSmartGroupFeatureProfileIDs_static(callingmodule, libManager, ref smartgroupQueueFeatureProfileID, ref smartgroupReportingFeatureProfileID, ref smartgroupDeactivatedFeatureProfileID, ref strErr) < 0)
                {
                    global_log_to_file(callingmodule, string.Format("GetSmartGroupFeatureProfileIDs for queuename {0} returned {1}", queuename, strErr), 72, 0);
                    return false;
                }

                nStep = 1020;
                // All three ids still at 0 means none of the named profiles exists, so there is
                // nothing to assign and creation stops.
                if ((smartgroupQueueFeatureProfileID == 0) && (smartgroupReportingFeatureProfileID == 0) && (smartgroupDeactivatedFeatureProfileID == 0))
                {
                    nStep = 1080;
                    strErr = string.Format("Featureprofiles not found (\"VisualGroups Standard\" or \"VisualGroups Enhanced\" or \"Deactivated\"");
                    nStep = 1081;
                    global_log_to_file("admin", string.Format("Featureprofiles not found (\"VisualGroups Standard\" or \"VisualGroups Enhanced\" or \"Deactivated\" for queuename {0}", queuename), 72, 0);
                    nStep = 1082;
                    return false;
                }

                // Precedence is enhanced, then standard, then deactivated. With ids standard=4,
                // enhanced=7 and deactivated=9, the user gets 7.
                if (smartgroupReportingFeatureProfileID != 0)//enterprise
                {
                    nStep = 1083;
                    userEntry.FeatureProfileID = smartgroupReportingFeatureProfileID;
                    nStep = 1084;
                }
                else if (smartgroupQueueFeatureProfileID != 0)  //standard
                {
                    nStep = 1085;
                    userEntry.FeatureProfileID = smartgroupQueueFeatureProfileID;
                }
                else
                {
                    nStep = 1085;
                    userEntry.FeatureProfileID = smartgroupDeactivatedFeatureProfileID;
                }
                nStep = 1021;
                userEntry.IpPbxLoginAllowed = true;
                nStep = 1022;
                userEntry.AutoLogin = false;
                nStep = 1023;
                userEntry.MobileExtensionEnabled = false;
                nStep = 1024;
                userEntry.SIPLoginAllowed = false;
                nStep = 1025;
                userEntry.WindowsLoginAllowed = false;
                nStep = 1026;
                userEntry.H323LoginAllowed = false;
                nStep = 10260;
                userEntry.Locked = false;
                nStep = 10261;
                userEntry.CodecG729 = true;
                nStep = 1027;
                userEntry.CodecT38 = false;
                nStep = 1028;
                userEntry.CodecTransparent = true;
                nStep = 1029;
                userEntry.Comment = "Automatically created VisualGroups account";

                // The entry is only queued in the collection here; nothing reaches the server
                // until Update.
                e.PrimaryCollection.Add(userEntry);

                //5. save new user
                nStep = 1030;
                e.Update(); //adds the user in the database
                nStep = 1031;
                //6. verify user changes
                if (userEntry.UserID == -1) //already existing
                {
                    nStep = 1032;
                    global_log_to_file(callingmodule, string.Format("Error creating user {0}, already existing, -1.", queuename), 81, 0);
                    nStep = 1033;
                    nHelp = -4;
                    int existingUserId = -1;
                    string existingUserName = string.Empty;
                    string existingPassword = string.Empty;
                    get_swyxuserinfo(callingmodule, ref existingUserId, ref existingUserName, ref existingPassword, licenseuser);
                    global_log_to_file(callingmodule, string.Format("checking swyxuserid {0}  swyxusername {1}  password ****  ", existingUserId, existingUserName), 81);
                }
                else
                {
                    userid = userEntry.UserID;
                    // Credentials can be set only after the first Update has given the user a real
                    // id. The second Update then saves them.
                    e.SetUserCredentials(userid, queuename, password, bMaxSecComplexity);  //generiert password einmal
                    e.Update();
                    nStep = 1034;
                    nStep = 1035;
                    global_log_to_file(callingmodule, string.Format("User created via CDS {0}, new userid: {1}. Before writing globalsettings.", queuename, userid), 81);

                    // The plain password is kept only in memory. It is written to the settings
                    // table here, and the read-back below serves only the log line, which masks
                    // the password.
                    write_swyx_userinfo(callingmodule, userid, queuename, password, licenseuser);
                    int storedUserId = -1;
                    string storedUserName = string.Empty;
                    string storedPassword = string.Empty;
                    get_swyxuserinfo(callingmodule, ref storedUserId, ref storedUserName, ref storedPassword, licenseuser);
                    global_log_to_file(callingmodule, string.Format("checking swyxuserid {0} {1} swyxusername {2} {3} password **** **** ", userid, storedUserId, queuename, storedUserName), 81);
                    nHelp = 0;
                }
            }
            catch (Exception Exp)
            {
                strErr = string.Format("Error in create_swyx_queueuser {0}.", Exp.Message);
                global_log_to_file(callingmodule, string.Format("{2} Error in create user {1}: {0}", Exp.Message, queuename, nStep), 82, 0);
                nHelp = -6;
            }
        }
        global_log_to_file(callingmodule, string.Format("Returning from create_swyxuser_and_swyxpassword: {0}, licenseuser {1}.", nHelp, licenseuser), 83);

        if (nHelp < 0)
            bRet = false;
        else
            bRet = true;

        return bRet;
    }

    /// <summary>
    /// Fills the three ref ids from the feature profiles whose names match, each with or without
    /// the inner space, ignoring case. Ids without a match keep the value the caller passed in,
    /// which the caller sets to 0. When a name appears twice, the later entry wins. Returns 0 on
    /// success. Returns -2 if the service call throws, with the exception message placed in
    /// errormessage.
    /// </summary>
    public static int GetSmartGroupFeatureProfileIDs_static(string callingmodule, LibManager libManager, ref int smartgroupQueueFeatureProfileID, ref int smartgroupReportingFeatureProfileID, ref int smartgroupDeactivatedFeatureProfileID, ref string errormessage)
    {
        int nRet = 0;
        try
        {
            FeatureProfileEnum featureProfileEnum = libManager.GetFeatureProfileEnum();

            // Loads every feature profile into PrimaryCollection; the loop below reads only that
            // collection.
            featureProfileEnum.ExecuteAllFilter(new OrderByList());

            global_log_to_file("admin", string.Format("getting all features"), 7761);
            foreach (FeatureProfileEntry entry in featureProfileEnum.PrimaryCollection)
            {
                // Each profile name is logged, which shows why a lookup found nothing.
                global_log_to_file("admin", string.Format("{0}", entry.Name), 7762);
                if (String.Compare(entry.Name, "VisualGroups Standard", StringComparison.InvariantCultureIgnoreCase) == 0
                    || String.Compare(entry.Name, "VisualGroupsStandard", StringComparison.InvariantCultureIgnoreCase) == 0)
                    smartgroupQueueFeatureProfileID = entry.FeatureProfileID;

                if (String.Compare(entry.Name, "VisualGroups Enhanced", StringComparison.InvariantCultureIgnoreCase) == 0
    || String.Compare(entry.Name, "VisualGroupsEnhanced", StringComparison.InvariantCultureIgnoreCase) == 0)
                    smartgroupReportingFeatureProfileID = entry.FeatureProfileID;

                if (String.Compare(entry.Name, "Deactivated", StringComparison.InvariantCultureIgnoreCase) == 0)
                    smartgroupDeactivatedFeatureProfileID = entry.FeatureProfileID;
            }
            global_log_to_file("admin", string.Format("end getting all features"), 7763);
        }
        catch (Exception Exp)
        {
            errormessage = Exp.Message;
            global_log_to_file("admin", string.Format("Error in GetSmartGroupFeatureProfileIDs {0}", Exp.Message), 109, 0);
            nRet = -2;
        }
        return nRet;
    }

    /// <summary>
    /// Upserts three settings rows for one account: user id as text in settingvalue, user name in
    /// settingvalue, and the bytes from encrypt_password in settingbinvalue. Each row is first
    /// counted, then inserted when missing or updated otherwise. The status account uses the
    /// "vgstatus"-prefixed names. There is no transaction, so if a later step throws, earlier rows
    /// stay written, and the method returns false.
    /// </summary>
    private static bool write_swyx_userinfo(string callingmodule, int swyxuserid, string swyxusername, string swyxpassword, bool licenseuser)
    {
        bool bRet = true;
        try
        {
            global_log_to_file(callingmodule, string.Format("starting writing swyxuserinfo for licenseuser {0}", licenseuser), 443);

            string strSelect;
            Int32 rows;

            using (SqlConnection SqlConn = new SqlConnection(get_registry_generalconnectionstring(callingmodule)))
            {
                SqlConn.Open();
                byte[] bytPassword = new byte[512];
                // Reuses the open connection for encrypt_password; the binary result goes into the
                // password row further down.
                bytPassword = encrypt_password(callingmodule, SqlConn, swyxpassword, 4, 2);

                if (licenseuser)
                    strSelect = string.Format("select count(*) from svg_ta_globalsettings where settingname = 'swyxuserid'");
                else
                    strSelect = string.Format("select count(*) from svg_ta_globalsettings where settingname = 'vgstatusswyxuserid'");

                global_log_to_file(callingmodule, strSelect, 443);

                using (SqlCommand cmd = new SqlCommand(strSelect, SqlConn))
                {
                    global_log_to_file(callingmodule, strSelect, 344);
                    rows = (int)cmd.ExecuteScalar();
                }

                // A count of 0 means an insert. Any other count means an update, which rewrites
                // every row with that setting name.
                if (rows == 0)      //not existing
                {
                    if (licenseuser)
                        strSelect = "Insert into svg_ta_globalsettings ([settingname], [settingvalue]) values ('swyxuserid', @parvalue)";
                    else
                        strSelect = "Insert into svg_ta_globalsettings ([settingname], [settingvalue]) values ('vgstatusswyxuserid', @parvalue)";
                }
                else
                {
                    if (licenseuser)
                        strSelect = "update svg_ta_globalsettings set [settingvalue] = @parvalue where  [settingname] = 'swyxuserid'";
                    else
                        strSelect = "update svg_ta_globalsettings set [settingvalue] = @parvalue where  [settingname] = 'vgstatusswyxuserid'";
                }

                global_log_to_file(callingmodule, strSelect, 443);
                using (SqlCommand cmd = new SqlCommand(strSelect, SqlConn))
                {
                    // The id is stored as a string; get_swyxuserinfo converts it back with
                    // Convert.ToInt32.
                    cmd.Parameters.AddWithValue("@parvalue", swyxuserid.ToString());
                    cmd.ExecuteNonQuery();
                }

                if (licenseuser)
                    strSelect = string.Format("select count(*) from svg_ta_globalsettings where settingname = 'swyxusername'");
                else
                    strSelect = string.Format("select count(*) from svg_ta_globalsettings where settingname = 'vgstatusswyxusername'");
                global_log_to_file(callingmodule, strSelect, 443);
                using (SqlCommand cmd = new SqlCommand(strSelect, SqlConn))
                {
                    global_log_to_file(callingmodule, strSelect, 344);
                    rows = (int)cmd.ExecuteScalar();
                }
                if (rows == 0)      //not existing
                {
                    if (licenseuser)
                        strSelect = "Insert into svg_ta_globalsettings ([settingname], [settingvalue]) values ('swyxusername', @parvalue)";
                    else
                        strSelect = "Insert into svg_ta_globalsettings ([settingname], [settingvalue]) values ('vgstatusswyxusername', @parvalue)";
                }
                else
                {
                    if (licenseuser)
                        strSelect = "update svg_ta_globalsettings set [settingvalue] = @parvalue where  [settingname] = 'swyxusername'";
                    else
                        strSelect = "update svg_ta_globalsettings set [settingvalue] = @parvalue where  [settingname] = 'vgstatusswyxusername'";
                }

                global_log_to_file(callingmodule, strSelect, 443);
                using (SqlCommand cmd = new SqlCommand(strSelect, SqlConn))
                {
                    // A null name is stored as DBNull, because AddWithValue cannot take a null
                    // value.
                    cmd.Parameters.AddWithValue("@parvalue", (object)swyxusername ?? DBNull.Value);
                    cmd.ExecuteNonQuery();
                }

                if (licenseuser)
                    strSelect = string.Format("select count(*) from svg_ta_globalsettings where settingname = 'swyxpassword'");
                else
                    strSelect = string.Format("select count(*) from svg_ta_globalsettings where settingname = 'vgstatusswyxpassword'");
                global_log_to_file(callingmodule, strSelect, 443);
                using (SqlCommand cmd = new SqlCommand(strSelect, SqlConn))
                {
                    global_log_to_file(callingmodule, strSelect, 344);
                    rows = (int)cmd.ExecuteScalar();
                }
                if (rows == 0)      //not existing
                {
                    if (licenseuser)
                        strSelect = string.Format("Insert into svg_ta_globalsettings ([settingname], [settingbinvalue]) values ('swyxpassword', @parpw)");
                    else
                        strSelect = string.Format("Insert into svg_ta_globalsettings ([settingname], [settingbinvalue]) values ('vgstatusswyxpassword', @parpw)");
                }
                else
                {
                    if (licenseuser)
                        strSelect = string.Format("update svg_ta_globalsettings set [settingbinvalue] = @parpw where  [settingname] = 'swyxpassword'");
                    else
                        strSelect = string.Format("update svg_ta_globalsettings set [settingbinvalue] = @parpw where  [settingname] = 'vgstatusswyxpassword'");
                }
                global_log_to_file(callingmodule, strSelect, 443);
                //settingname	settingvalue	settingbinvalue

                using (SqlCommand cmd = new SqlCommand(strSelect, SqlConn))
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddWithValue("@parpw", bytPassword);
                    cmd.ExecuteNonQuery();
                }

                // Only the license account clears the swyxaccess and swyxrefresh rows, as the
                // comment above says. The status account leaves them untouched.
                if (licenseuser)        //delete swyxrefresh to prevent subbsync will not work
                {
                    strSelect = string.Format("delete from svg_ta_globalsettings where [settingname]= 'swyxaccess' or settingname = 'swyxrefresh'");
                    global_log_to_file(callingmodule, strSelect, 448);
                    using (SqlCommand cmd = new SqlCommand(strSelect, SqlConn))
                    {
                        rows = cmd.ExecuteNonQuery();
                    }
                }
            }
        }
        catch (Exception Exp)
        {
            string strLog = string.Format("Error in setting in svg_ta_globalsettings swyxuser {0} licenseuser {1}", Exp.Message, licenseuser);
            global_log_to_file(callingmodule, strLog, 443, 0);

            bRet = false;
        }
        return bRet;
    }

    /// <summary>
    /// Reads back what write_swyx_userinfo stored for the chosen account kind. The three count
    /// checks come first: if any row is missing, it returns false at once, without logging and
    /// without touching the ref outputs. Otherwise it fills id, name and the password from
    /// decrypt_password. Any exception, such as a non-numeric id or a null binary value, is logged
    /// and gives false; in that case outputs already assigned keep their new values.
    /// </summary>
    public static bool get_swyxuserinfo(string callingmodule, ref int swyxuserid, ref string swyxusername, ref string swyxpassword, bool licenseuser)
    {
        bool bRet = true;
        try
        {
            string strSelect;
            Int32 rows;

            using (SqlConnection SqlConn = new SqlConnection(get_registry_generalconnectionstring(callingmodule)))
            {
                SqlConn.Open();
                if (licenseuser)
                    strSelect = string.Format("select count(*) from svg_ta_globalsettings where settingname = 'swyxuserid'");
                else
                    strSelect = string.Format("select count(*) from svg_ta_globalsettings where settingname = 'vgstatusswyxuserid'");

                using (SqlCommand cmd = new SqlCommand(strSelect, SqlConn))
                {
                    global_log_to_file(callingmodule, strSelect, 344);
                    rows = (int)cmd.ExecuteScalar();
                }
                // This early return happens inside the try but outside the catch, so it is not
                // logged.
                if (rows == 0) return false;

                if (licenseuser)
                    strSelect = string.Format("select count(*) from svg_ta_globalsettings where settingname = 'swyxusername'");
                else
                    strSelect = string.Format("select count(*) from svg_ta_globalsettings where settingname = 'vgstatusswyxusername'");
                using (SqlCommand cmd = new SqlCommand(strSelect, SqlConn))
                {
                    global_log_to_file(callingmodule, strSelect, 344);
                    rows = (int)cmd.ExecuteScalar();
                }
                if (rows == 0)
                {
                    return false;
                }

                if (licenseuser)
                    strSelect = string.Format("select count(*) from svg_ta_globalsettings where settingname = 'swyxpassword'");
                else
                    strSelect = string.Format("select count(*) from svg_ta_globalsettings where settingname = 'vgstatusswyxpassword'");
                using (SqlCommand cmd = new SqlCommand(strSelect, SqlConn))
                {
                    global_log_to_file(callingmodule, strSelect, 344);
                    rows = (int)cmd.ExecuteScalar();
                }
                if (rows == 0) return false;

                if (licenseuser)
                    strSelect = string.Format("select settingvalue from svg_ta_globalsettings where settingname = 'swyxuserid'");
                else
                    strSelect = string.Format("select settingvalue from svg_ta_globalsettings where settingname = 'vgstatusswyxuserid'");
                using (SqlCommand cmd = new SqlCommand(strSelect, SqlConn))
                {
                    // The id row holds text, so it is cast to string and then parsed. A
                    // non-numeric value throws and ends in the catch block.
                    swyxuserid = Convert.ToInt32(((string)cmd.ExecuteScalar()));
                }

                if (licenseuser)
                    strSelect = string.Format("select settingvalue from svg_ta_globalsettings where settingname = 'swyxusername'");
                else
                    strSelect = string.Format("select settingvalue from svg_ta_globalsettings where settingname = 'vgstatusswyxusername'");
                using (SqlCommand cmd = new SqlCommand(strSelect, SqlConn))
                {
                    global_log_to_file(callingmodule, strSelect, 344);
                    swyxusername = (string)cmd.ExecuteScalar();
                }

                if (licenseuser)
                    strSelect = string.Format("select settingbinvalue from svg_ta_globalsettings where settingname = 'swyxpassword'");
                else
                    strSelect = string.Format("select settingbinvalue from svg_ta_globalsettings where settingname = 'vgstatusswyxpassword'");
                byte[] bytPassword;
                using (SqlCommand cmd = new SqlCommand(strSelect, SqlConn))
                {
                    bytPassword = (byte[])cmd.ExecuteScalar();
                }
                // Decoding uses the same open connection as the reads above.
                swyxpassword = decrypt_password(callingmodule, SqlConn, bytPassword, 4, 11);

                global_log_to_file(callingmodule, string.Format("get_swyxuserinfo id {0} name {1} password {2}", swyxuserid, swyxusername, "****"), 4299);
                bRet = true;
            }
        }
        catch (Exception Exp)
        {
            string strLog = string.Format("Error in getting swyxinfo from  svg_ta_globalsettings {0}.", Exp.Message);
            global_log_to_file(callingmodule, strLog, 55443, 0);

            bRet = false;
        }
        return bRet;
    }

    /// <summary>
    /// Wraps get_restlicenseinfo and passes true for its boolean flag. licensesysteminfo is set to
    /// 1 before the call, so it stays 1 unless that call assigns it. Exceptions are logged and
    /// swallowed, and the other ref values keep whatever state they reached.
    /// </summary>
    private static void do_mrr_sdc_check(string callingmodule, LibManager libManager, ref bool enhanced, ref Int32 licensenumberstandard, ref Int32 licensenumberenhanced, ref Int32 licensesysteminfo, ref bool httperror, ref Int32 licensenumbersupervisor)
    {
        global_log_to_file(callingmodule, string.Format("do_mrr_sdc_check"), 208);

        string strerr = string.Empty;

        licensesysteminfo = 1;
        try
        {
            get_restlicenseinfo(callingmodule, libManager, ref strerr, ref enhanced, ref licensesysteminfo, ref licensenumberenhanced, ref licensenumberstandard, true, ref httperror, ref licensenumbersupervisor);
            global_log_to_file(callingmodule, string.Format("Ending do_mrr_sdc_check enhanced {0} normal {1} enhanced status {2}", licensenumberenhanced, licensenumberstandard, enhanced), 208);
        }
        catch (Exception Exp)
        {
            global_log_to_file(callingmodule, string.Format("Error in do_mrr_sdc_check {0} ", Exp.Message), 502, 0);
        }
    }
    #endregion logging/encryption/decryption

    #region REST
    /// <summary>
    /// Returns true only when the login endpoint answers 200 OK or 202 Accepted. Domain mismatches
    /// and exceptions give false; HttpWebRequest throws a WebException for error statuses, so those
    /// arrive in the catch block.
    /// </summary>
    public static bool check_swyx_userlogin(string callingmodule, string swyxusername, string swyxpassword)
    {
        bool bRet = false;

        try
        {
            global_log_to_file(callingmodule, string.Format("Check_swyx_userlogin: X{0}X", swyxusername), 9775);

            string strDomain = get_registry_swyxapiuserdomain(callingmodule, false);
            if (strDomain.Trim().Length > 0)
            {
                if (!domain_already_in_username(swyxusername))
                {
                    if (strDomain.StartsWith("@"))
                        swyxusername = swyxusername + strDomain;
                    else
                        swyxusername = swyxusername + "@" + strDomain;
                }
                else
                {
                    if (username_not_in_domain(strDomain, swyxusername))
                    {
                        global_log_to_file(callingmodule, string.Format("Check_swyx_userlogin: username_not_in_domain user X{0}X domain X{1}X", swyxusername, strDomain), 9775);
                        return false;
                    }
                }
            }
            global_log_to_file(callingmodule, string.Format("Check_swyx_userlogin: after userdomaincheck X{0}X", swyxusername), 9775);

            // The endpoint value is used as a prefix, so it must end with the path separator for
            // "login" to form a valid URL.
            string strUrl = string.Format("{0}login", get_registry_swyxapiendpoint(callingmodule));
            global_log_to_file(callingmodule, string.Format("check_swyx_userlogin with {0}", strUrl), 772);
            var httpWebRequest = (HttpWebRequest)WebRequest.Create(strUrl);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "POST";

            using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
            {
                JavaScriptSerializer js = new JavaScriptSerializer();
                // JavaScriptSerializer escapes quotes and backslashes in both values, so no manual
                // escaping is needed here.
                var swyxuser = new { user = swyxusername, password = swyxpassword };
                string json = js.Serialize(swyxuser);

                streamWriter.Write(json);
                streamWriter.Flush();
                streamWriter.Close();
            }

            // The response body is read only so its length can be logged; the outcome depends on
            // the status code alone.
            using (var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse())
            {
                string result;
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    result = streamReader.ReadToEnd();
                    streamReader.Close();
                }
                global_log_to_file(callingmodule, string.Format("Response is {0} and json length = {1}", httpResponse.StatusCode, result.Length), 773);

                if ((httpResponse.StatusCode == HttpStatusCode.OK) || (httpResponse.StatusCode == HttpStatusCode.Accepted))
                    bRet = true;
            }
        }
        catch (Exception Exp)
        {
            global_log_to_file(callingmodule, string.Format("Error in check_swyx_userlogin: {0}", Exp.Message), 9773, 0);
        }
        return bRet;
    }

    /// <summary>
    /// Escapes a string for embedding between JSON quotes. Backslashes must be doubled before
    /// quotes are escaped: in the reverse order, the backslash added before each quote would be
    /// doubled as well. Tracing a"b\c gives a"b\\c, then a\"b\\c. Other control characters are left
    /// as they are. A null input throws on the first Replace.
    /// </summary>
    public static string adjust_string_for_json(string input)
    {
        input = input.Replace("\\", "\\\\");
        input = input.Replace("\"", "\\\"");

        return input;
    }
    #endregion REST
}
