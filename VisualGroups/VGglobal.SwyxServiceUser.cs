/*
 * Creates one of two dedicated service accounts on the PBX configuration server through
 * SWConfigDataClientLib, keeps its id, name and encrypted password in svg_ta_globalsettings, and
 * checks user logins against a REST login endpoint. create_swyxuser_and_swyxpassword builds the
 * account with a password from generate_swyx_password and a feature profile found by
 * GetSmartGroupFeatureProfileIDs_static, then stores it with write_swyx_userinfo and reads it back
 * with get_swyxuserinfo to log what was saved. The licenseuser flag selects both the account name
 * and the set of setting names, so a write and a later read must pass the same flag to address the
 * same rows. Failures are logged and returned as false or negative codes instead of being thrown.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Data.SqlClient;
using System.Data;
using System.Text;
using Microsoft.Win32;
using System.Net;
using System.Timers;
using System.Web.Script.Serialization;
using System.IO;
using SWConfigDataClientLib;
using System.Globalization;

public partial class VGglobal
{

    /// <summary>
    /// Creates the license account (licenseuser true) or the status account (false) on the
    /// configuration server, sets its credentials and saves them to the settings table. Returns
    /// true only when retcode ends at 0. An already existing account gives -4, an exception gives
    /// -6, and a failed or empty feature profile lookup returns false early. On success userid
    /// holds the new server id; otherwise it stays 0.
    /// </summary>
    static private bool create_swyxuser_and_swyxpassword(string callingmodule, ref int userid, string loginusername, string loginpassword, bool licenseuser)
    {
        bool result = false;
        // trace records the last step reached so the catch block can log where an exception
        // happened; the numbers are only position markers.
        int trace = 1000;
        string errormessage = string.Empty;
        int retcode = 0;

        // The account name depends only on licenseuser, so each flag value always maps to the same
        // fixed name on the server.
        string swyxusername = "VG_License_user";
        if (!licenseuser)
        {
            swyxusername = "VG_Status_user";
        }

        string swyxpassword;

        using (SWConfigDataClientLib.LibManager manager = new SWConfigDataClientLib.LibManager())
        {
            try
            {
                // userid is reset before any remote call, so a caller never keeps an old id after
                // a failure; it is set again only after the server assigns one.
                userid = 0;

                trace = 1001;
                trace = 1002;
                trace = 1003;
                manager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.ApplicationKey;
                trace = 1004;
                // The web service base URL comes from the registry through get_registry_swyxadmin,
                // and the login name and password passed in are used for this connection.
                manager.WSBaseUrl = get_registry_swyxadmin("admin");
                trace = 1005;
                manager.Username = loginusername;

                trace = 1006;
                manager.Password = loginpassword;

                //get admin profile for administrator
                trace = 1007;
                SWConfigDataClientLib.Proxies.Admin.AdminProfilePrimaryCollection res = manager.GetAdminFacade().GetAdminProfilesView();
                int adminprofileid = 0;
                // For the license account "User Administrator" wins and stops the scan. "Customer
                // Administrator" is taken only if no "User Administrator" entry is found, and the
                // last such entry seen is kept. If neither exists, adminprofileid stays 0.
                if (licenseuser)
                {
                    foreach (SWConfigDataClientLib.Proxies.Admin.AdminProfileEntry ape in res)
                    {
                        if (string.Compare(ape.Name, "Customer Administrator", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            adminprofileid = ape.AdminProfileID;
                        }

                        if (string.Compare(ape.Name, "User Administrator", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            adminprofileid = ape.AdminProfileID;
                            break;
                        }
                    }
                }
                else
                {
                    // For the status account "IpPbxUser" wins whatever its position, because it
                    // overwrites and breaks. "none" is only a fallback, kept while nothing else is
                    // set. Example: entries none(5), IpPbxUser(9) give 9; entries none(5) alone
                    // give 5.
                    foreach (SWConfigDataClientLib.Proxies.Admin.AdminProfileEntry ape in res)
                    {
                        if (string.Compare(ape.Name, "IpPbxUser", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            adminprofileid = ape.AdminProfileID;
                            break;
                        }

                        if (adminprofileid == 0)
                        {
                            if (string.Compare(ape.Name, "none", StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                adminprofileid = ape.AdminProfileID;
                            }
                        }
                    }
                }

                trace = 1008;
                // The global config supplies the default location and the access profile setting
                // read below.
                SWConfigDataClientLib.Proxies.GlobalConfig.GlobalConfigItems gc = manager.GetGlobalConfigItems();

                trace = 1009;
                SWConfigDataClientLib.Proxies.Users.UserEnum user_enum = manager.GetUserEnum();

                trace = 1010;
                SWConfigDataClientLib.Proxies.Users.UserEntry ue = new SWConfigDataClientLib.Proxies.Users.UserEntry();
                
                trace = 1011;
                // Defaults are applied first, so the explicit assignments that follow override
                // them instead of being reset by them.
                ue.SetDefaultValues();

                // Username: Login
                trace = 1012;
                ue.Name = swyxusername;

                // The password is generated once and the same value goes to the server credentials
                // and to the stored copy, so both stay in step.
                swyxpassword = generate_swyx_password();

                trace = 1013;
                //KurzName 
                ue.ShortName = "visgroup";

                //Location 
                trace = 1014;
                ue.LocationID = gc.DefautLocationID;

                // get and assign admin and feature profile         
                trace = 1015;
                ue.AdminProfileID = adminprofileid;

                trace = 1016;
                // Reads the configured access profile id from section "Setup"; -1 is what this
                // call returns when the item is missing.
                ue.ProfileID = gc.ReadGlobalConfigIntItem("Setup", "AccessProfile", "AllCallsId", -1);

                trace = 1017;
                int featureprofileidstandard = 0;
                trace = 1018;
                int featureprofileidenhanced = 0;
                trace = 1019;
                int featureprofileiddeactivated = 0;

                // A negative return means the profile lookup threw. The method leaves before any
                // user is created, and errormessage carries the lookup's exception text.
                if (GetSmartGroupFeatureProfileIDs_static(callingmodule, manager, ref featureprofileidstandard, ref featureprofileidenhanced, ref featureprofileiddeactivated, ref errormessage) < 0)
                {
                    global_log_to_file(callingmodule, string.Format("GetSmartGroupFeatureProfileIDs for queuename {0} returned {1}", "VG_License_user", errormessage), 72, 0);
                    return false;
                }

                trace = 1020;
                // Zero means not found for each id, so all three at zero means none of the
                // expected profile names exist on the server.
                if (featureprofileidstandard == 0 && featureprofileidenhanced == 0 && featureprofileiddeactivated == 0)
                {
                    trace = 1080;
                    errormessage = string.Format("Featureprofiles not found (\"VisualGroups Standard\" or \"VisualGroups Enhanced\" or \"Deactivated\"");

                    trace = 1081;
                    global_log_to_file("admin", string.Format("Featureprofiles not found (\"VisualGroups Standard\" or \"VisualGroups Enhanced\" or \"Deactivated\" for queuename {0}", "VG_License_user"), 72, 0);
                    trace = 1082;
                    return false;
                }

                // The feature profile is chosen by priority: Enhanced if found, else Standard,
                // else Deactivated. Example: standard=3, enhanced=0, deactivated=7 gives 3.
                if (featureprofileidenhanced != 0)
                {
                    trace = 1083;
                    ue.FeatureProfileID = featureprofileidenhanced;
                    trace = 1084;
                }
                else
                {
                    if (featureprofileidstandard != 0)
                    {
                        trace = 1085;
                        ue.FeatureProfileID = featureprofileidstandard;
                    }
                    else
                    {
                        trace = 1085;
                        ue.FeatureProfileID = featureprofileiddeactivated;
                    }
                }

                trace = 1021;
                // Only IpPbx login is allowed; SIP, Windows and H323 logins, auto login and the
                // mobile extension are all switched off for this account.
                ue.IpPbxLoginAllowed = true;

                trace = 1022;
                ue.AutoLogin = false;

                trace = 1023;
                ue.MobileExtensionEnabled = false;

                trace = 1024;
                ue.SIPLoginAllowed = false;

                trace = 1025;
                ue.WindowsLoginAllowed = false;

                trace = 1026;
                ue.H323LoginAllowed = false;

                trace = 10260;
                ue.Locked = false;

                trace = 10261;
                ue.CodecG729 = true;

                trace = 1027;
                ue.CodecT38 = false;

                trace = 1028;
                ue.CodecTransparent = true;

                trace = 1029;
                ue.Comment = "Automatically created VisualGroups account";

                // Adding to the collection is local; the following Update sends the new entry to
                // the server and fills in UserID.
                user_enum.PrimaryCollection.Add(ue);

                trace = 1030;
                user_enum.Update();

                trace = 1031;
                // A UserID of -1 after Update is treated as a name clash with an existing account.
                // The stored settings are then read back only for logging and are not overwritten,
                // and the method returns false through retcode -4.
                if (ue.UserID == -1)
                {
                    trace = 1032;
                    global_log_to_file(callingmodule, string.Format("Error creating user {0}, already existing, -1.", swyxusername), 81, 0);

                    trace = 1033;
                    retcode = -4;

                    int getswyxuserid = -1;
                    string getswyxusername = string.Empty;
                    string getswyxpassword = string.Empty;
                    get_swyxuserinfo(callingmodule, ref getswyxuserid, ref getswyxusername, ref getswyxpassword, licenseuser);
                    global_log_to_file(callingmodule, string.Format("checking swyxuserid {0}  swyxusername {1}  password ****  ", getswyxuserid, getswyxusername), 81, 4);
                }
                else
                {
                    // Credentials can only be attached once the server has assigned an id, which
                    // is why a second Update follows.
                    userid = ue.UserID;
                    user_enum.SetUserCredentials(userid, swyxusername, swyxpassword, false);

                    user_enum.Update();

                    trace = 1034;
                    trace = 1035;
                    global_log_to_file(callingmodule, string.Format("User created via CDS {0}, new userid: {1}. Before writing globalsettings.", "VG_License_user", userid), 81, 4);

                    //save to config
                    write_swyx_userinfo(callingmodule, userid, swyxusername, swyxpassword, licenseuser);

                    int getswyxuserid = -1;
                    string getswyxusername = string.Empty;
                    string getswyxpassword = string.Empty;
                    get_swyxuserinfo(callingmodule, ref getswyxuserid, ref getswyxusername, ref getswyxpassword, licenseuser);
                    global_log_to_file(callingmodule, string.Format("checking swyxuserid {0} {1} swyxusername {2} {3} password **** **** ", userid, getswyxuserid, swyxusername, getswyxusername), 81, 4);

                    retcode = 0;
                }
            }
            catch (Exception ex)
            {
                // Any exception from the server calls or the settings code ends here with retcode
                // -6; the log line includes the trace marker of the last step reached.
                errormessage = string.Format("Error in create_swyx_queueuser {0}.", ex.Message);
                global_log_to_file(callingmodule, string.Format("{2} Error in create user {1}: {0}", ex.Message, swyxusername, trace), 82, 0);
                retcode = -6;
            }
        }

        global_log_to_file(callingmodule, string.Format("Returning from create_swyxuser_and_swyxpassword: {0}, licenseuser {1}.", retcode, licenseuser), 83, 4);

        // retcode is 0 only on successful creation; -4 and -6 both map to false.
        if (retcode < 0)
        {
            result = false;
        }
        else
        {
            result = true;
        }

        return result;
    }

    /// <summary>
    /// Builds a password from 18 random bytes. Because 18 is a multiple of 3, Base64 gives exactly
    /// 24 characters with no padding. The fixed suffix adds an underscore, an upper case and a
    /// lower case letter, a digit and "!", so the 29-character result contains every character
    /// class whatever the random part holds.
    /// </summary>
    static private string generate_swyx_password()
    {
        byte[] randombytes = new byte[18];
        using (System.Security.Cryptography.RNGCryptoServiceProvider rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
        {
            rng.GetBytes(randombytes);
        }

        return string.Format("{0}_aA1!", Convert.ToBase64String(randombytes));
    }

    /// <summary>
    /// Scans all feature profiles and writes the id of each matching name into the matching ref
    /// parameter. Returns 0, or -2 if an exception occurs, with its message in errormessage.
    /// Parameters with no match are left unchanged, so callers must preset them, as
    /// create_swyxuser_and_swyxpassword does with 0.
    /// </summary>
    public static int GetSmartGroupFeatureProfileIDs_static(string callingmodule, SWConfigDataClientLib.LibManager libManager, ref int smartgroupQueueFeatureProfileID, ref int smartgroupReportingFeatureProfileID, ref int smartgroupDeactivatedFeatureProfileID, ref string errormessage)
    {
        int retcode = 0;

        try
        {
            SWConfigDataClientLib.Proxies.FeatureProfiles.FeatureProfileEnum featureprofileEnum = libManager.GetFeatureProfileEnum();
            // An empty OrderByList with ExecuteAllFilter loads every profile into
            // PrimaryCollection; the loop below reads that collection.
            featureprofileEnum.ExecuteAllFilter(new SWConfigDataClientLib.Data.OrderByList());

            global_log_to_file("admin", "getting all features", 7761, 4);
            foreach (SWConfigDataClientLib.Proxies.FeatureProfiles.FeatureProfileEntry fpe in featureprofileEnum.PrimaryCollection)
            {
                global_log_to_file("admin", fpe.Name, 7762, 4);

                // Names match case-insensitively, with or without the space. If several profiles
                // match, the last one in the collection wins, because each match overwrites.
                if (string.Compare(fpe.Name, "VisualGroups Standard", StringComparison.InvariantCultureIgnoreCase) == 0 ||
                    string.Compare(fpe.Name, "VisualGroupsStandard", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    smartgroupQueueFeatureProfileID = fpe.FeatureProfileID;
                }

                if (string.Compare(fpe.Name, "VisualGroups Enhanced", StringComparison.InvariantCultureIgnoreCase) == 0 ||
                    string.Compare(fpe.Name, "VisualGroupsEnhanced", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    smartgroupReportingFeatureProfileID = fpe.FeatureProfileID;
                }

                if (string.Compare(fpe.Name, "Deactivated", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    smartgroupDeactivatedFeatureProfileID = fpe.FeatureProfileID;
                }
            }
            global_log_to_file("admin", "end getting all features", 7763, 4);

        }
        catch (Exception ex)
        {
            // Ids assigned before the exception stay in the ref parameters even though -2 is
            // returned.
            errormessage = ex.Message;
            global_log_to_file("admin", string.Format("Error in GetSmartGroupFeatureProfileIDs {0}", ex.Message), 109, 0);
            retcode = -2;
        }


        return retcode;
    }

    /// <summary>
    /// Upserts three settings for the chosen account, each by counting existing rows and then
    /// running an INSERT when the count is 0 or an UPDATE otherwise: the id and name go into
    /// settingvalue, the encrypted password into settingbinvalue. Returns false if any step throws.
    /// </summary>
    static private bool write_swyx_userinfo(string callingmodule, int swyxuserid, string swyxusername, string swyxpassword, bool licenseuser)
    {
        bool result = true;

        try
        {
            global_log_to_file(callingmodule, string.Format("starting writing swyxuserinfo for licenseuser {0}", licenseuser), 443, 4);

            string generalconnectionstring = get_registry_generalconnectionstring(callingmodule);
            string getstr = string.Empty;
            int insertresult = 0;

            // The connection is opened before anything else because encrypt_password needs it as
            // well as the SQL commands.
            using (SqlConnection conn = new SqlConnection(generalconnectionstring))
            {
                conn.Open();

                byte[] MultiArrayPW = new byte[512];
                // The password is encrypted through the open connection, and the resulting bytes
                // are what gets stored, never the plain text.
                MultiArrayPW = encrypt_password(callingmodule, conn, swyxpassword, 4, 2);

                if (licenseuser)
                {
                    getstr = "select count(*) from svg_ta_globalsettings where settingname = 'swyxuserid'";
                }
                else
                {
                    getstr = "select count(*) from svg_ta_globalsettings where settingname = 'vgstatusswyxuserid'";
                }

                global_log_to_file(callingmodule, getstr, 443, 4);

                using (SqlCommand GetCMD = new SqlCommand(getstr, conn))
                {
                    global_log_to_file(callingmodule, getstr, 344, 4);
                    // COUNT(*) comes back as an int, so the direct cast holds for these queries.
                    insertresult = (int)GetCMD.ExecuteScalar();
                }

                // First run: count 0 inserts the row. A later run: count 1 updates it in place, so
                // repeated calls do not add duplicate setting rows.
                if (insertresult == 0)
                {
                    if (licenseuser)
                    {
                        getstr = "Insert into svg_ta_globalsettings ([settingname], [settingvalue]) values ('swyxuserid', @parvalue)";
                    }
                    else
                    {
                        getstr = "Insert into svg_ta_globalsettings ([settingname], [settingvalue]) values ('vgstatusswyxuserid', @parvalue)";
                    }
                }
                else
                {
                    if (licenseuser)
                    {
                        getstr = "update svg_ta_globalsettings set [settingvalue] = @parvalue where  [settingname] = 'swyxuserid'";
                    }
                    else
                    {
                        getstr = "update svg_ta_globalsettings set [settingvalue] = @parvalue where  [settingname] = 'vgstatusswyxuserid'";
                    }
                }
                
                global_log_to_file(callingmodule, getstr, 443, 4);

                using (SqlCommand GetCMD = new SqlCommand(getstr, conn))
                {
                    // The numeric id is stored as text; get_swyxuserinfo converts it back with
                    // Convert.ToInt32.
                    GetCMD.Parameters.AddWithValue("@parvalue", swyxuserid.ToString());
                    GetCMD.ExecuteNonQuery();
                }


                if (licenseuser)
                {
                    getstr = "select count(*) from svg_ta_globalsettings where settingname = 'swyxusername'";
                }
                else
                {
                    getstr = "select count(*) from svg_ta_globalsettings where settingname = 'vgstatusswyxusername'";
                }

                global_log_to_file(callingmodule, getstr, 443, 4);

                using (SqlCommand GetCMD = new SqlCommand(getstr, conn))
                {
                    global_log_to_file(callingmodule, getstr, 344, 4);
                    insertresult = (int)GetCMD.ExecuteScalar();
                }

                if (insertresult == 0)
                {
                    if (licenseuser)
                    {
                        getstr = "Insert into svg_ta_globalsettings ([settingname], [settingvalue]) values ('swyxusername', @parvalue)";
                    }
                    else
                    {
                        getstr = "Insert into svg_ta_globalsettings ([settingname], [settingvalue]) values ('vgstatusswyxusername', @parvalue)";
                    }
                }
                else
                {
                    if (licenseuser)
                    {
                        getstr = "update svg_ta_globalsettings set [settingvalue] = @parvalue where  [settingname] = 'swyxusername'";
                    }
                    else
                    {
                        getstr = "update svg_ta_globalsettings set [settingvalue] = @parvalue where  [settingname] = 'vgstatusswyxusername'";
                    }
                }

                global_log_to_file(callingmodule, getstr, 443, 4);

                using (SqlCommand GetCMD = new SqlCommand(getstr, conn))
                {
                    // A null name is stored as an empty string, so the parameter always has a
                    // value.
                    GetCMD.Parameters.AddWithValue("@parvalue", swyxusername ?? string.Empty);
                    GetCMD.ExecuteNonQuery();
                }


                if (licenseuser)
                {
                    getstr = "select count(*) from svg_ta_globalsettings where settingname = 'swyxpassword'";
                }
                else
                {
                    getstr = "select count(*) from svg_ta_globalsettings where settingname = 'vgstatusswyxpassword'";
                }
                global_log_to_file(callingmodule, getstr, 443, 4);

                using (SqlCommand GetCMD = new SqlCommand(getstr, conn))
                {
                    global_log_to_file(callingmodule, getstr, 344, 4);
                    insertresult = (int)GetCMD.ExecuteScalar();
                }

                if (insertresult == 0)
                {
                    if (licenseuser)
                    {
                        getstr = "Insert into svg_ta_globalsettings ([settingname], [settingbinvalue]) values ('swyxpassword', @parpw)";
                    }
                    else
                    {
                        getstr = "Insert into svg_ta_globalsettings ([settingname], [settingbinvalue]) values ('vgstatusswyxpassword', @parpw)";
                    }
                }
                else
                {
                    if (licenseuser)
                    {
                        getstr = "update svg_ta_globalsettings set [settingbinvalue] = @parpw where  [settingname] = 'swyxpassword'";
                    }
                    else
                    {
                        getstr = "update svg_ta_globalsettings set [settingbinvalue] = @parpw where  [settingname] = 'vgstatusswyxpassword'";
                    }
                }

                global_log_to_file(callingmodule, getstr, 443, 4);

                using (SqlCommand GetCMD = new SqlCommand(getstr, conn))
                {
                    GetCMD.CommandType = CommandType.Text;
                    // The byte array binds as binary data to settingbinvalue.
                    GetCMD.Parameters.AddWithValue("@parpw", MultiArrayPW);
                    GetCMD.ExecuteNonQuery();
                }

                // Only when the license account's settings are rewritten are the swyxaccess and
                // swyxrefresh rows deleted; writing the status account leaves them in place.
                if (licenseuser)
                {
                    getstr = "delete from svg_ta_globalsettings where [settingname]= 'swyxaccess' or settingname = 'swyxrefresh'";

                    global_log_to_file(callingmodule, getstr, 448, 4);

                    using (SqlCommand GetCMD = new SqlCommand(getstr, conn))
                    {
                        insertresult = GetCMD.ExecuteNonQuery();
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Each statement runs on its own, so an exception partway leaves the settings written
            // before it in place while false is returned.
            string msg = string.Format("Error in setting in svg_ta_globalsettings swyxuser {0} licenseuser {1}", ex.Message, licenseuser);
            global_log_to_file(callingmodule, msg, 443, 0);
            result = false;
        }

        return result;
    }
    /// <summary>
    /// Reads the stored id, name and decrypted password for the chosen account. Returns false
    /// without touching the ref parameters if any of the three setting rows is missing, and false
    /// on any exception. Otherwise it returns true with all three filled in.
    /// </summary>
    static public bool get_swyxuserinfo(string callingmodule, ref int swyxuserid, ref string swyxusername, ref string swyxpassword, bool licenseuser)
    {
        bool result = true;

        try
        {
            string generalconnectionstring = get_registry_generalconnectionstring(callingmodule);
            string getstr = string.Empty;
            int userresult = 0;

            using (SqlConnection conn = new SqlConnection(generalconnectionstring))
            {
                conn.Open();

                byte[] swyxpasswordbin;

                if (licenseuser)
                {
                    getstr = "select count(*) from svg_ta_globalsettings where settingname = 'swyxuserid'";
                }
                else
                {
                    getstr = "select count(*) from svg_ta_globalsettings where settingname = 'vgstatusswyxuserid'";
                }


                using (SqlCommand GetCMD = new SqlCommand(getstr, conn))
                {
                    global_log_to_file(callingmodule, getstr, 344, 4);
                    userresult = (int)GetCMD.ExecuteScalar();
                }

                // A missing id row ends the read at once; the name and password rows are checked
                // the same way below, so all three must exist before any value is read.
                if (userresult == 0)
                {
                    return false;
                }

                if (licenseuser)
                {
                    getstr = "select count(*) from svg_ta_globalsettings where settingname = 'swyxusername'";
                }
                else
                {
                    getstr = "select count(*) from svg_ta_globalsettings where settingname = 'vgstatusswyxusername'";
                }

                using (SqlCommand GetCMD = new SqlCommand(getstr, conn))
                {
                    global_log_to_file(callingmodule, getstr, 344, 4);
                    userresult = (int)GetCMD.ExecuteScalar();
                }

                if (userresult == 0)
                {
                    return false;
                }

                if (licenseuser)
                {
                    getstr = "select count(*) from svg_ta_globalsettings where settingname = 'swyxpassword'";
                }
                else
                {
                    getstr = "select count(*) from svg_ta_globalsettings where settingname = 'vgstatusswyxpassword'";
                }

                using (SqlCommand GetCMD = new SqlCommand(getstr, conn))
                {
                    global_log_to_file(callingmodule, getstr, 344, 4);
                    userresult = (int)GetCMD.ExecuteScalar();
                }

                if (userresult == 0)
                {
                    return false;
                }

                if (licenseuser)
                {
                    getstr = "select settingvalue from svg_ta_globalsettings where settingname = 'swyxuserid'";
                }
                else
                {
                    getstr = "select settingvalue from svg_ta_globalsettings where settingname = 'vgstatusswyxuserid'";
                }


                using (SqlCommand GetCMD = new SqlCommand(getstr, conn))
                {
                    // settingvalue holds text, so it is cast to string and then converted.
                    // Example: "57" becomes 57; a non-numeric value throws and ends in the catch
                    // block.
                    swyxuserid = Convert.ToInt32((string)GetCMD.ExecuteScalar());
                }

                if (licenseuser)
                {
                    getstr = "select settingvalue from svg_ta_globalsettings where settingname = 'swyxusername'";
                }
                else
                {
                    getstr = "select settingvalue from svg_ta_globalsettings where settingname = 'vgstatusswyxusername'";
                }

                using (SqlCommand GetCMD = new SqlCommand(getstr, conn))
                {
                    global_log_to_file(callingmodule, getstr, 344, 4);
                    swyxusername = (string)GetCMD.ExecuteScalar();
                }

                if (licenseuser)
                {
                    getstr = "select settingbinvalue from svg_ta_globalsettings where settingname = 'swyxpassword'";
                }
                else
                {
                    getstr = "select settingbinvalue from svg_ta_globalsettings where settingname = 'vgstatusswyxpassword'";
                }

                using (SqlCommand GetCMD = new SqlCommand(getstr, conn))
                {
                    // The binary column comes back as a byte array, which is handed to
                    // decrypt_password along with the open connection.
                    swyxpasswordbin = (byte[])GetCMD.ExecuteScalar();
                }

                swyxpassword = (string)decrypt_password(callingmodule, conn, swyxpasswordbin, 4, 11);

                global_log_to_file(callingmodule, string.Format("get_swyxuserinfo id {0} name {1} password {2}", swyxuserid, swyxusername, "****"), 4299, 4);
                result = true;
            }
        }
        catch (Exception ex)
        {
            string msg = string.Format("Error in getting swyxinfo from  svg_ta_globalsettings {0}.", ex.Message);
            global_log_to_file(callingmodule, msg, 55443, 0);
            // On an exception after the reads began, some ref parameters may already hold new
            // values even though false is returned.
            result = false;
        }

        return result;
    }


    /// <summary>
    /// Fetches license counts and the enhanced flag through get_restlicenseinfo and writes them
    /// into the ref parameters. Exceptions are logged and swallowed, so the parameters keep
    /// whatever was assigned before the failure.
    /// </summary>
    static void do_mrr_sdc_check(string callingmodule, SWConfigDataClientLib.LibManager libManager, ref bool enhanced, ref int licensenumberstandard, ref int licensenumberenhanced, ref int licensesysteminfo, ref bool httperror, ref int licensenumbersupervisor)
    {
        global_log_to_file(callingmodule, "do_mrr_sdc_check", 208, 4);

        int returncode;
        string result_general = string.Empty, result_specific = string.Empty, result_licensestandard = string.Empty, result_licenseenhanced = string.Empty;
        // licensesysteminfo is preset to 1, so it has that value if the license call throws before
        // setting it.
        licensesysteminfo = 1;

        try
        {
            // In this call the enhanced count is passed ahead of the standard count, the reverse
            // of this method's own parameter order.
            returncode = get_restlicenseinfo(callingmodule, libManager, ref result_general, ref enhanced, ref licensesysteminfo, ref licensenumberenhanced, ref licensenumberstandard, true, ref httperror, ref licensenumbersupervisor);

            global_log_to_file(callingmodule, string.Format("Ending do_mrr_sdc_check enhanced {0} normal {1} enhanced status {2}", licensenumberenhanced, licensenumberstandard, enhanced), 208, 4);
        }
        catch (Exception ex)
        {
            global_log_to_file(callingmodule, string.Format("Error in do_mrr_sdc_check {0} ", ex.Message), 502, 0);
        }
    }


    /// <summary>
    /// Returns true only if the REST login endpoint answers 200 or 202 for the given credentials.
    /// Any exception, including error status codes, and any domain mismatch give false.
    /// </summary>
    static public bool check_swyx_userlogin(string callingmodule, string swyxusername, string swyxpassword)
    {
        bool result = false;

        try
        {
            // The X markers around the name make leading or trailing spaces visible in the log.
            global_log_to_file(callingmodule, string.Format("Check_swyx_userlogin: X{0}X", swyxusername), 9775, 4);
            string userdomain = get_registry_swyxapiuserdomain(callingmodule, false);
            if (userdomain.Trim().Length > 0)
            {
                if (domain_already_in_username(swyxusername) == false)
                {
                    if (userdomain.StartsWith("@", ignoreCase: true, culture: CultureInfo.InvariantCulture))
                    {
                        swyxusername = swyxusername + userdomain;
                    }
                    else
                    {
                        swyxusername = swyxusername + "@" + userdomain;
                    }
                }
                else
                {
                    // A name that already carries a domain is rejected before any HTTP request
                    // when username_not_in_domain reports a mismatch with the configured domain.
                    if (username_not_in_domain(userdomain, swyxusername))
                    {
                        global_log_to_file(callingmodule, string.Format("Check_swyx_userlogin: username_not_in_domain user X{0}X domain X{1}X", swyxusername, userdomain), 9775, 4);
                        return false;
                    }
                }

            }
            global_log_to_file(callingmodule, string.Format("Check_swyx_userlogin: after userdomaincheck X{0}X", swyxusername), 9775, 4);

            // "login" is appended directly to the registry endpoint, so the stored endpoint must
            // already end with a path separator.
            string url = string.Format("{0}login", get_registry_swyxapiendpoint(callingmodule));

            global_log_to_file(callingmodule, string.Format("check_swyx_userlogin with {0}", url), 772, 4);
            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "POST";
            using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
            {
                // The JSON body uses the fields login_login and login_psw. JavaScriptSerializer
                // does the escaping, so no manual escaping is applied here.
                string datatosend = new JavaScriptSerializer().Serialize(new
                {
                    login_login = swyxusername,
                    login_psw = swyxpassword
                });

                streamWriter.Write(datatosend);
                streamWriter.Flush();
                streamWriter.Close();
            }
            // For error status codes HttpWebRequest.GetResponse throws a WebException, which the
            // catch block turns into false, so only success codes reach the checks below.
            using (HttpWebResponse httpResponse = (HttpWebResponse)httpWebRequest.GetResponse())
            {
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    string json = streamReader.ReadToEnd();
                    streamReader.Close();

                    global_log_to_file(callingmodule, string.Format("Response is {0} and json = {1}", httpResponse.StatusCode, json), 773, 4);
                    // Only 200 OK and 202 Accepted count as a valid login; any other success code
                    // leaves result false.
                    if (httpResponse.StatusCode == HttpStatusCode.OK)
                    {
                        result = true;
                    }

                    if (httpResponse.StatusCode == HttpStatusCode.Accepted)
                    {
                        result = true;
                    };
                }
            }
        }
        catch (Exception ex)
        {
            global_log_to_file(callingmodule, string.Format("Error in check_swyx_userlogin: {0}", ex.Message), 9773, 0);
        }

        return result;
    }

    /// <summary>
    /// Escapes backslashes and double quotes for use inside a JSON string literal. Backslashes are
    /// doubled first: if quotes went first, the backslash added before each quote would be doubled
    /// again. Example: a"b\c becomes a\"b\\c. A null input throws.
    /// </summary>
    public static string adjust_string_for_json(string input)
    {
        input = input.Replace("\\", "\\\\");
        input = input.Replace("\"", "\\\"");
        return input;
    }
}
