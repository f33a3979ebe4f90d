/*
 * Resolves runtime settings from the Windows registry (server host, REST endpoint, user domain,
 * feature profile id and the SQL connection string), reads and decrypts a stored access token from
 * the settings table, works out license counts through the config data client library, and writes
 * level-filtered trace lines to log files that roll over by size.
 * get_registry_generalconnectionstring supplies the database for get_accesstoken when no
 * connection is passed in. get_accesstoken and get_registry_swyxadmin supply the login and base
 * URL that get_licenses_glob uses. Most methods report through global_log_to_file, which re-reads
 * the tracing registry key on every call through get_log_environment and get_logfiletime. The
 * methods keep no state of their own between calls, and most catch their own exceptions, log them
 * and return a default instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using System.Security.Cryptography;
using SWConfigDataClientLib;
using System.Data.SqlClient;

public partial class VGglobal
    {
    public VGglobal()
        {
        }


    /// <summary>
    /// Counts the 'swyxaccess' row first, then reads its binary value and hands it to
    /// decrypt_password. With a null con it opens its own connection from the general connection
    /// string and disposes it before returning. Otherwise it runs the same queries on the caller's
    /// connection and leaves that connection open. It returns an empty string when no row exists or
    /// when anything throws.
    /// </summary>
    public static string get_accesstoken(string callingmodule, SqlConnection con)
        {
        VGlogging.global_log_to_file(callingmodule, string.Format("get_accesstoken "), 5699, 4L);

        string sqlcommand;
        int count= 0;
        int pos = 0;
        string accesstoken = string.Empty;
        byte[] valbytes = new byte[4096];

             
        try
            {
            // The count query comes first so that "no token configured" can be told apart from a
            // read failure and logged at level 0 without fetching the binary column.
            sqlcommand = "select count(*) from svg_ta_globalsettings where settingname = 'swyxaccess'";
       
            if (con == null)
                {
                // The new connection is assigned to the con parameter and disposed by this using
                // on the return below. This branch therefore never falls through to the
                // caller-connection code that follows.
                using (con = new SqlConnection(get_registry_generalconnectionstring(callingmodule)))
                    {
                    con.Open();

                    

                    using (SqlCommand sqlcom = new SqlCommand(sqlcommand, con))
                        {
                        VGlogging.global_log_to_file(callingmodule, sqlcommand, 1344, 4L);

                        // SQL Server returns count(*) as an int, so the direct unboxing cast
                        // matches the scalar's type.
                        count = (int)sqlcom.ExecuteScalar();
                        }
                    if (count > 0)
                        {
                        VGlogging.global_log_to_file(callingmodule, string.Format("get_accesstoken phase 2"), 5699, 4L);

                        sqlcommand = "select settingbigbinvalue from svg_ta_globalsettings where settingname = 'swyxaccess'";
                        using (SqlCommand sqlcom3 = new SqlCommand(sqlcommand, con))
                            {
                            // A NULL settingbigbinvalue comes back as DBNull, so this cast throws.
                            // The catch then logs the error and the method returns an empty token.
                            valbytes = (byte[])sqlcom3.ExecuteScalar();
                            }
                        }
                    if (count == 0)
                        {
                        VGlogging.global_log_to_file(callingmodule, string.Format("There is no accesstoken in get_accesstoken"), 228943, 0L);
                        }
                    else
                        {
                        // Decryption receives the same open connection, so it has to run inside
                        // the using block, before the connection is disposed.
                        accesstoken = decrypt_password(callingmodule, con, valbytes, 3, 16);
                        }
                    return accesstoken;
                    }
                }
            // Caller-connection path. ExecuteScalar needs the connection to be open already, so a
            // closed con throws here and ends in the catch below.
            using (SqlCommand sqlcom2 = new SqlCommand(sqlcommand, con))
                {
                VGlogging.global_log_to_file(callingmodule, sqlcommand, 1344, 4L);

                count = (int)sqlcom2.ExecuteScalar();
                }
            if (count > 0)
                {
                VGlogging.global_log_to_file(callingmodule, string.Format("Do accesstokencheck phase 2"), 5699, 1L);

                sqlcommand = "select settingbigbinvalue from svg_ta_globalsettings where settingname = 'swyxaccess'";
                using (SqlCommand sqlcom3 = new SqlCommand(sqlcommand, con))
                    {
                    valbytes = (byte[])sqlcom3.ExecuteScalar();
                    }
                }
            if (count == 0)
                {
                VGlogging.global_log_to_file(callingmodule, string.Format("There is no accesstoken in get_accesstoken"), 228943, 0L);
                }
            else
                {
                accesstoken = decrypt_password(callingmodule, con, valbytes, 3, 16);
                }

            
            pos = 1;



     
            pos = 2;
            return accesstoken;
            }
        catch (Exception ex)
            {
            // Every statement that can throw runs before pos is set to 1, so this message reports
            // position 0 for any failure.
            VGlogging.global_log_to_file(callingmodule, string.Format("Error in get_accesstoken (position {1}: {0} ", ex.Message, pos), 18943, 0L);
            }

        // Reached only after a caught exception. The method returns whatever accesstoken held at
        // that point, normally its initial empty string.
        return accesstoken;

        }


    /// <summary>
    /// Logs into the config data service, reads the total license summary and fills the ref
    /// outputs: the enhanced flag, enhanced and standard counts, licensesystem and the supervisor
    /// count. question picks the extra work. 0 short-circuits, 1 checks one user, 2 looks for any
    /// enhanced user, 3 counts all users, and 4 stops after system detection. Only
    /// licensenumbersupervisor is reset on entry. The other outputs keep the caller's values until
    /// a branch assigns them, and an exception leaves them as far as they got. org is only logged.
    /// </summary>
    public static void get_licenses_glob(string callingmodule, int question, int userid, ref bool enhanced, ref int licensenumberenhanced, ref int licensenumberstandard, ref int licensesystem, ref int licensenumbersupervisor, int org)
        {
        int status = 1;

        VGglobal.global_log_to_file(callingmodule, string.Format("get_licenses_glob: Checking licenses for question {0} and userid {1} , org {2}", question, userid, org), 200, 4L);

        string licensekey;
        string clienttype;

        licensekey = string.Empty;
        clienttype = string.Empty;

        licensenumbersupervisor = 0;
        try
            {

            using (LibManager sprovider = new LibManager())
                {
                // With Windows authentication the current token is used. Otherwise a JSON web
                // token from get_accesstoken(callingmodule, null) is sent, and that call opens and
                // closes its own database connection.
                if(VGglobal.check_usewindowsuser_in_cds(callingmodule))
                    {
                    VGglobal.global_log_to_file(callingmodule, string.Format("Going to cds windowstrusted ", question), 8, 4L);
                    sprovider.AuthenticationMode = SProxyObject.AuthenticationMode.ADUsingCurrentTokenForFederatedAccess;
                    }
                else
                    {
                    VGglobal.global_log_to_file(callingmodule, string.Format("Going to cds Swyx user ", question), 8, 4L);
                    sprovider.AuthenticationMode = SProxyObject.AuthenticationMode.SwyxUsernamePasswordForFederatedAccess;
                    sprovider.EncodedJasonWebToken = VGglobal.get_accesstoken(callingmodule, null);
                    }
            // The service host comes from the same registry lookup as the rest of this part: the
            // current user's swyxserver value first, then the machine value, then "localhost". It
            // is set before the admin facade is requested.
            sprovider.WSBaseUrl = VGglobal.get_registry_swyxadmin(callingmodule);

                SWConfigDataClientLib.Proxies.Admin.AdminFacade adf = sprovider.GetAdminFacade();
                SWConfigDataClientLib.Proxies.Admin.SCl14TotalLicenseSummary licummery = adf.GetTotalLicenseSummary14(out status);

            VGglobal.global_log_to_file(callingmodule, string.Format("Effective total channels: {0} cc.EffectiveTotalUsers {1} EffectiveTotalSwyxPlusVisualGroupsEnhanced {2} EffectiveTotalSwyxPlusVisualGroupsEnhanced {3} EffectiveTotalUsers {4}"
                , licummery.EffectiveTotalChannels, licummery.EffectiveTotalUsers, licummery.EffectiveTotalSwyxPlusVisualGroupsEnhanced, licummery.EffectiveTotalSwyxPlusVisualGroupsStandard, licummery.EffectiveTotalUsers), 5555, 4L);

            // Any nonzero effective total selects summary-based counting with licensesystem 0.
            // Only when all four totals are zero does the else branch run, and the question 4
            // early return and all per-user feature checks live inside that branch.
            if (licummery.EffectiveTotalChannels > 0 || licummery.EffectiveTotalUsers > 0 || licummery.EffectiveTotalSwyxPlusVisualGroupsEnhanced > 0 || licummery.EffectiveTotalSwyxPlusVisualGroupsStandard > 0)
                {
                // Cloud type license
                licensesystem = 0;
                // Enhanced licenses absorb standard ones. With enhanced 5 and standard 3, enhanced
                // becomes true, licensenumberenhanced 8 and licensenumberstandard 0. With enhanced
                // 0 and standard 3, the result is false, 0 and 3.
                if(licummery.EffectiveTotalSwyxPlusVisualGroupsEnhanced > 0)
                    {
                    enhanced = true;
                    licensenumberenhanced = (int)(licummery.EffectiveTotalSwyxPlusVisualGroupsEnhanced + licummery.EffectiveTotalSwyxPlusVisualGroupsStandard);
                    licensenumberstandard = 0;
                    }
                else
                    {
                    enhanced = false;
                    licensenumberenhanced = 0;
                    licensenumberstandard = (int)(licummery.EffectiveTotalSwyxPlusVisualGroupsEnhanced + licummery.EffectiveTotalSwyxPlusVisualGroupsStandard);
                    }
                // Both counts are zero when the summary licensed only channels or users. In that
                // case the individual license entries are summed instead.
                if(licensenumberenhanced == 0 && licensenumberstandard == 0)
                    {
                    List<SWConfigDataClientLib.Proxies.Admin.SCl4LicenseInfo> licenseinfolist = adf.GetLicenseInfoList(out status);
                    foreach(SWConfigDataClientLib.Proxies.Admin.SCl4LicenseInfo linf in licenseinfolist)
                        {
                        // Only entries of type TestLicense or None count. Product ID 27 adds to
                        // the standard count and product ID 31 to the enhanced count. Entries of
                        // other types or products are ignored.
                        if(linf.ProductID == 27)
                            {
                            if(linf.Type == SWConfigDataClientLib.Proxies.Admin.SCl4LicenseType.TestLicense || linf.Type == SWConfigDataClientLib.Proxies.Admin.SCl4LicenseType.None)
                                {
                                licensenumberstandard = licensenumberstandard + Convert.ToInt32(linf.LicenseCount);
                                }
                            }
                        if(linf.ProductID == 31)
                            {
                            if(linf.Type == SWConfigDataClientLib.Proxies.Admin.SCl4LicenseType.TestLicense || linf.Type == SWConfigDataClientLib.Proxies.Admin.SCl4LicenseType.None)
                                {
                                licensenumberenhanced = licensenumberenhanced + Convert.ToInt32(linf.LicenseCount);
                                }
                            }
                        }
                    // If either sum is positive, licensesystem becomes 4 and enhanced wins. For
                    // example, 10 standard and 2 enhanced give enhanced true, 2 enhanced and 0
                    // standard. If both stay zero, licensesystem remains 0 with zero counts.
                    if(licensenumberenhanced > 0 || licensenumberstandard > 0)
                        {
                        licensesystem = 4;
                        if(licensenumberenhanced > 0)
                            {
                            enhanced = true;
                            licensenumberstandard = 0;
                            }
                        else
                            {
                            enhanced = false;
                            }
                        }
                    }
                }
            else
                {
                    // question 0 sets licensenumberenhanced to 999999 and licensesystem to 1
                    // without any further service query. Because 0 matches none of the per-user
                    // questions below, nothing changes these values later.
                    if (question == 0)
                        {
                        licensenumberenhanced = 999999;
                        licensesystem = 1;
                        }
                    else
                        {
                        // The flag starts true and do_mrr_sdc_check may clear it while filling the
                        // counts. Its final value picks the follow-up: read a local key when it is
                        // still true, or write one when it was cleared.
                        bool temporarylicensesystemdetected = true;
                        do_mrr_sdc_check(callingmodule, sprovider, ref enhanced, ref licensenumberstandard, ref licensenumberenhanced, ref licensesystem, ref temporarylicensesystemdetected, ref licensenumbersupervisor);

                        // The local key is consulted only when do_mrr_sdc_check left all three
                        // counts at zero.
                        if (temporarylicensesystemdetected && licensenumberstandard == 0 && licensenumberenhanced == 0 && licensenumbersupervisor == 0)
                            {
                            bool coulforenhanced = false;
                            int coullicnumber = 0;
                            int coulsystemtype = 0;
                            int couldaystash = 0;
                            DateTime coulancedate = DateTime.Now;
                            // The system identity is the ClientID GUID under Server/Licensing in
                            // the global config, with Guid.Empty as the default. Its string form
                            // is what the local key is analysed against and created with.
                            Guid uniqusystemidentity = sprovider.GetGlobalConfigItems().ReadGlobalConfigGuidItem("Server", "Licensing", "ClientID", Guid.Empty); ;
                            int res = analyse_coulancekey("admin", ref coulforenhanced, ref coullicnumber, ref coulsystemtype, uniqusystemidentity.ToString(), ref coulancedate, ref couldaystash);
                            // Result 0 applies the key's system type, enhanced flag and count. Any
                            // other result leaves the outputs unchanged and only logs. The message
                            // text treats -3 separately and includes coulancedate only in that
                            // case.
                            if (res == 0)
                                {
                                licensesystem = coulsystemtype;
                                enhanced = coulforenhanced;
                                if (enhanced)
                                    {
                                    licensenumberenhanced = coullicnumber;
                                    licensenumberstandard = 0;
                                    }
                                else
                                    {
                                    licensenumberenhanced = 0;
                                    licensenumberstandard = coullicnumber;
                                    }
                                VGglobal.global_log_to_file(callingmodule, string.Format("Using local license: licensenumberenhanced {0} licensenumberstandard {1} enhanced {2} system {3} coulancedate {4} "
                                    , licensenumberenhanced, licensenumberstandard, enhanced, licensesystem, coulancedate), 2237, 4L);
                                }
                            else
                                {
                                VGglobal.global_log_to_file(callingmodule, string.Format("Not using local license key not ok (reason {0}): {1} {2}"
                                    , res, (res != -3 ? "Tempory license internal error" : "Tempory license only valid till "), (res == -3) ? coulancedate.ToString() : ""), 2238, 0L);
                                }
                            }
                        // When do_mrr_sdc_check cleared the flag and newcoulancekey agrees, a key
                        // is written with the combined count, licensesystem, the ClientID string,
                        // 14 and the supervisor count. The outputs are not changed by this step.
                        if (!temporarylicensesystemdetected && VGglobal.newcoulancekey(callingmodule, enhanced, licensenumberstandard + licensenumberenhanced, licensesystem))
                            {
                            Guid uniqusystemidentity = sprovider.GetGlobalConfigItems().ReadGlobalConfigGuidItem("Server", "Licensing", "ClientID", Guid.Empty); ;
                            VGglobal.create_coulancekey(callingmodule, enhanced, licensenumberstandard + licensenumberenhanced, licensesystem, uniqusystemidentity.ToString(), 14, licensenumbersupervisor);
                            }
                        }

                    // question 4 returns here after its own log line. The closing summary log at
                    // the end is skipped, and no per-user feature check runs.
                    if (question == 4)
                        {
                        // no enhanced check to be done
                        VGglobal.global_log_to_file(callingmodule, string.Format("get_licenses_glob callingmodule {0} question {1} userid {2} enhanced {3} licensenumberenhanced {4} licensenumberstandard {5} licensesystem {6} ", callingmodule, question, userid, enhanced, licensenumberenhanced, licensenumberstandard, licensesystem), 31034, 4L);
                        return;
                        }

                    // Per-user feature checks run only for licensesystem 1. That value can come
                    // from do_mrr_sdc_check or a local key; question 0 also sets it, but question
                    // 0 matches none of the cases below.
                    if (licensesystem == 1)
                        {
                        if (question == 2)
                            {
                            // Visualgroups user should have licence
                            VGglobal.global_log_to_file(callingmodule, string.Format("Checking licenses for question {0}, should never occur!!!!! ", question), 201, 0L);
                            Guid guidvisualgroups = new Guid("f8e5565a-4c00-11d3-80bc-00105a653379");     // Visualgroups enhanced
                            SWConfigDataClientLib.Proxies.FeatureList featurelist;
                            // The code reads Enabled and Licensed on these same Feature objects
                            // after each CheckFeatureList call, so it relies on that call updating
                            // the objects held in the list.
                            featurelist = new SWConfigDataClientLib.Proxies.FeatureList();
                            SWConfigDataSharedLib.Config.Feature featurevisualgroups = new SWConfigDataSharedLib.Config.Feature(guidvisualgroups);
                            featurelist.Add(guidvisualgroups, featurevisualgroups);


                            SWConfigDataClientLib.Proxies.Admin.UserDeviceSmallMap userDeviceSmallMap;
                            SWConfigDataClientLib.Proxies.Admin.UserAdminView1PrimaryCollection userlist = adf.GetUserAdminView1(false, out userDeviceSmallMap);
                            // The loop stops at the first user who has the enhanced feature
                            // enabled and licensed. That sets enhanced true and adds exactly 1. If
                            // no user qualifies, the outputs stay as they were.
                            foreach (SWConfigDataClientLib.Proxies.Admin.UserAdminView1Entry user in userlist)
                                {
                                adf.CheckFeatureList(user.UserID, featurelist);
                                if (featurevisualgroups.Enabled && featurevisualgroups.Licensed)
                                    {
                                    enhanced = true;
                                    licensenumberenhanced = licensenumberenhanced + 1;
                                    break;
                                    }

                                }
                            }

                        if (question == 3)
                            {
                            // Visualgroups user should have licence or check if there is also standard
                            Guid guidvisualgroups = new Guid("f8e5565a-4c00-11d3-80bc-00105a653379");     // Visualgroups enhanced



                            Guid guidvisualgroupsstandard = new Guid("f8e55659-4c00-11d3-80bc-00105a653379");     // Visualgroups standard
                            SWConfigDataClientLib.Proxies.FeatureList featurelist;
                            featurelist = new SWConfigDataClientLib.Proxies.FeatureList();

                            SWConfigDataSharedLib.Config.Feature featurevisualgroups = new SWConfigDataSharedLib.Config.Feature(guidvisualgroups);
                            featurelist.Add(guidvisualgroups, featurevisualgroups);

                            SWConfigDataSharedLib.Config.Feature featurevisualgroupsstandard = new SWConfigDataSharedLib.Config.Feature(guidvisualgroupsstandard);
                            featurelist.Add(guidvisualgroupsstandard, featurevisualgroupsstandard);

                            SWConfigDataClientLib.Proxies.Admin.UserDeviceSmallMap userDeviceSmallMap;
                            SWConfigDataClientLib.Proxies.Admin.UserAdminView1PrimaryCollection userlist = adf.GetUserAdminView1(false, out userDeviceSmallMap);

                            // enhanced starts true and every user is counted. Enhanced users add
                            // to the enhanced count. Standard-only users add to the standard count
                            // and clear enhanced. For example, user A enhanced and user B standard
                            // give 1 and 1 with enhanced false.
                            enhanced = true;
                            foreach (SWConfigDataClientLib.Proxies.Admin.UserAdminView1Entry user in userlist)
                                {
                                adf.CheckFeatureList(user.UserID, featurelist);
                                if (featurevisualgroups.Enabled && featurevisualgroups.Licensed)
                                    {
                                    licensenumberenhanced = licensenumberenhanced + 1;
                                    }
                                else if (featurevisualgroupsstandard.Enabled && featurevisualgroupsstandard.Licensed)
                                    {
                                    enhanced = false;
                                    licensenumberstandard = licensenumberstandard + 1;
                                    }
                                }
                            // Also covers an empty user list, where no user cleared the flag: with
                            // no enhanced users at all, enhanced ends false.
                            if(licensenumberenhanced == 0)
                                {
                                enhanced = false;
                                }
                            }


                        if (question == 1)
                            {
                            // Special user should have licence
                            Guid guidvisualgroups = new Guid("f8e5565a-4c00-11d3-80bc-00105a653379");     // Visualgroups enhanced



                            Guid guidvisualgroupsstandard = new Guid("f8e55659-4c00-11d3-80bc-00105a653379");     // Visualgroups standard
                            SWConfigDataClientLib.Proxies.FeatureList featurelist;
                            featurelist = new SWConfigDataClientLib.Proxies.FeatureList();
                            SWConfigDataSharedLib.Config.Feature featurevisualgroups = new SWConfigDataSharedLib.Config.Feature(guidvisualgroups);
                            featurelist.Add(guidvisualgroups, featurevisualgroups);

                            SWConfigDataSharedLib.Config.Feature featurevisualgroupsstandard = new SWConfigDataSharedLib.Config.Feature(guidvisualgroupsstandard);
                            featurelist.Add(guidvisualgroupsstandard, featurevisualgroupsstandard);

                            // Getting swyx user id
                            int swyxuserid = 0;
                            // Maps the application userid to its swyxuserid through svg_ta_users,
                            // using a query parameter. With no matching row ExecuteScalar returns
                            // null, the int cast throws NullReferenceException, and the outer
                            // catch logs it without changing any count.
                            using (SqlConnection con = new SqlConnection(VGglobal.get_registry_generalconnectionstring(callingmodule)))
                                {
                                con.Open();
                                string sqlcommand;
                                sqlcommand = "select swyxuserid from svg_ta_users where userid = @userid";
                                using (SqlCommand sqlcom = new SqlCommand(sqlcommand, con))
                                    {
                                    sqlcom.Parameters.AddWithValue("@userid", userid);
                                    swyxuserid = (int)sqlcom.ExecuteScalar();
                                    }

                                }

                            adf.CheckFeatureList(swyxuserid, featurelist);
                            // The two checks are independent, so one user holding both features
                            // adds 1 to each count, unlike question 3, which counts such a user as
                            // enhanced only.
                            if (featurevisualgroups.Enabled && featurevisualgroups.Licensed)
                                {
                                enhanced = true;
                                licensenumberenhanced = licensenumberenhanced + 1;
                                }
                            if (featurevisualgroupsstandard.Enabled && featurevisualgroupsstandard.Licensed)
                                {
                                licensenumberstandard = licensenumberstandard + 1;
                                }
                            }
                        }
                }
            }
        }
        catch (Exception ex)
            {

            // Logged at level 0, so the message is written even when tracing is not configured.
            // The outputs keep whatever values had been assigned before the failure.
            VGglobal.global_log_to_file(callingmodule, string.Format("Error in checklicense {0}", ex.Message), 33, 0L);

            }
        // Written after normal completion and after a caught exception, but not after the question
        // 4 return. It is the only summary line that includes the supervisor count.
        VGglobal.global_log_to_file(callingmodule, string.Format("get_licenses_glob callingmodule {0} question {1} userid {2} enhanced {3} licensenumberenhanced {4} licensenumberstandard {5} licensesystem {6} supervisorlicense {7} "
            , callingmodule, question, userid, enhanced, licensenumberenhanced, licensenumberstandard, licensesystem, licensenumbersupervisor), 29034, 4L);





        }




    /// <summary>
    /// The current user's swyxserver value wins whenever it is non-empty. Otherwise the
    /// machine-wide value is read, and "localhost" is used when that value is absent. A missing
    /// subkey makes OpenSubKey return null, the next call throws at pos 3, and the catch also falls
    /// back to "localhost".
    /// </summary>
    public static string get_registry_swyxadmin(string callingmodule)
        {
        string regkey;
        long pos = 0;
        string serverregkeystring = string.Empty;

        // First check if a setting can be found in the current user part
        if((serverregkeystring = VGglobal.get_swyxserver_registry_cu(callingmodule)) != string.Empty)
            {
            // This one is found
            return serverregkeystring;
            }
        try
            {
            pos = 1;
            RegistryKey localmachine = Registry.LocalMachine;
            pos = 2;
            RegistryKey mykey = localmachine.OpenSubKey("SOFTWARE\\Swyx\\VisualGroups", RegistryKeyPermissionCheck.ReadSubTree);
            pos = 3;
            // The default applies only when the value does not exist. An existing but empty
            // swyxserver value is returned as an empty string.
            object serverregkey = mykey.GetValue("swyxserver", "localhost");
            pos = 4;
            serverregkeystring = serverregkey.ToString();
            pos = 5;
            mykey.Close();
            pos = 6;
            localmachine.Close();
            pos = 7;
            }
        catch (Exception ex)
            {
            regkey = string.Format("Error in getting registryvalue swyxserverstring pos {0} error {1}", pos, ex.Message);
            VGglobal.global_log_to_file(callingmodule, regkey, 1039, 0L);
            serverregkeystring = "localhost";
            }

        

        return serverregkeystring;
        }



    /// <summary>
    /// Builds a default endpoint from the server host on port 9201. A swyxapiendpoint registry
    /// value replaces the whole default, and the result always ends in "/". For example, a
    /// configured value ending in "v1.0" is returned as "v1.0/".
    /// </summary>
    public static string get_registry_swyxapiendpoint(string callingmodule)
        {
        string regkey;
        long pos = 0;
        // get_registry_swyxadmin runs here and again in the catch. Each call re-reads the registry
        // and can write its own log lines.
        string serverregkeystring = string.Format("https://{0}:9201/ippbx/api/v1.0/",VGglobal.get_registry_swyxadmin(callingmodule));

        try
            {
            pos = 1;
            RegistryKey localmachine = Registry.LocalMachine;
            pos = 2;
            RegistryKey mykey = localmachine.OpenSubKey("SOFTWARE\\Swyx\\VisualGroups", RegistryKeyPermissionCheck.ReadSubTree);
            pos = 3;
            object serverregkey = mykey.GetValue("swyxapiendpoint", serverregkeystring);
            pos = 4;
            serverregkeystring = serverregkey.ToString();
            pos = 5;
            mykey.Close();
            pos = 6;
            localmachine.Close();
            pos = 7;
            }
        catch (Exception ex)
            {
            regkey = string.Format("Error in getting registryvalue swyxserverstring pos {0} error {1}", pos, ex.Message);
            VGglobal.global_log_to_file(callingmodule, regkey, 1039, 0L);
            serverregkeystring = string.Format("https://{0}:9201/ippbx/api/v1.0/", VGglobal.get_registry_swyxadmin(callingmodule));
            }

        if(! serverregkeystring.EndsWith("/"))
            {
            serverregkeystring = serverregkeystring + "/";
            }

        return serverregkeystring;
        }


    /// <summary>
    /// Returns the swyxapiuserdomain registry value as a string. It returns an empty string when
    /// the value or subkey is missing or the read throws, with the error logged at level 0.
    /// </summary>
    public static string get_registry_swyxapiuserdomain(string callingmodule, bool createuserviarestdecision)
        {
        string regkey;
        long pos = 0;
        string serverregkeystring = string.Empty;

        try
            {
            pos = 1;
            RegistryKey localmachine = Registry.LocalMachine;
            pos = 2;
            RegistryKey mykey = localmachine.OpenSubKey("SOFTWARE\\Swyx\\VisualGroups", RegistryKeyPermissionCheck.ReadSubTree);
            pos = 3;
            object serverregkey = mykey.GetValue("swyxapiuserdomain", string.Empty);
            pos = 4;
            serverregkeystring = serverregkey.ToString();
            pos = 5;
            mykey.Close();
            pos = 6;
            localmachine.Close();
            pos = 7;
            }
        catch (Exception ex)
            {
            regkey = string.Format("Error in getting registryvalue swyxserverstring pos {0} error {1}", pos, ex.Message);
            VGglobal.global_log_to_file(callingmodule, regkey, 1039, 0L);
            serverregkeystring = string.Empty ;
            }



        return serverregkeystring;
        }


    /// <summary>
    /// Reads the registry value named swyxonfeatureprofileid and returns it, or an empty string if
    /// it is absent or the read fails. The returned value, including an empty one, is logged at
    /// trace level on every call.
    /// </summary>
    public static string get_registry_swyxonfeatureprofileuuid(string callingmodule)
        {
        string regkey;
        long pos = 0;
        string serverregkeystring = string.Empty;

        try
            {
            pos = 1;
            RegistryKey localmachine = Registry.LocalMachine;
            pos = 2;
            RegistryKey mykey = localmachine.OpenSubKey("SOFTWARE\\Swyx\\VisualGroups", RegistryKeyPermissionCheck.ReadSubTree);
            pos = 3;
            object serverregkey = mykey.GetValue("swyxonfeatureprofileid", string.Empty);
            pos = 4;
            serverregkeystring = serverregkey.ToString();
            pos = 5;
            mykey.Close();
            pos = 6;
            localmachine.Close();
            pos = 7;
            }
        catch (Exception ex)
            {
            regkey = string.Format("Error in getting registryvalue swyxonfeatureprofileid pos {0} error {1}", pos, ex.Message);
            VGglobal.global_log_to_file(callingmodule, regkey, 1039, 0L);
            serverregkeystring = string.Empty;
            }

        VGglobal.global_log_to_file(callingmodule, string.Format("get_registry_swyxonfeatureprofileuuid is returning {0}", serverregkeystring), 7039, 4L);



        return serverregkeystring;
        }



    /// <summary>
    /// Reads swyxserver from the current user's hive. A missing subkey or value yields an empty
    /// string, which makes get_registry_swyxadmin fall through to the machine value. The error is
    /// logged only at trace level 4.
    /// </summary>
    public static string get_swyxserver_registry_cu(string callingmodule)
        {
        string regkey = string.Empty;
        try
            {

            RegistryKey localmachine = Registry.CurrentUser;
            RegistryKey mykey = localmachine.OpenSubKey("SOFTWARE\\Swyx\\VisualGroups", RegistryKeyPermissionCheck.ReadSubTree);
            regkey = mykey.GetValue("swyxserver", "").ToString();
            mykey.Close();
            localmachine.Close();
            }
        catch (Exception ex)
            {
            VGglobal.global_log_to_file(callingmodule, string.Format("Error in get_language {0}", ex.Message), 576, 4L);

            }
        return regkey;
        }


    /// <summary>
    /// Re-reads the tracing configuration through get_log_environment on every call and writes only
    /// when messageloglevel is at or below the configured level. Each line has the form
    /// "time.milliseconds L(level) message from pos N.". Any exception is swallowed, so logging
    /// never throws into the calling code.
    /// </summary>
    public static void global_log_to_file(string callingmodule, string message, int pos, long messageloglevel)
        {
        try
            {

            string logfile = string.Empty;
            long loglevel = 0;
            // get_log_environment returns early for filtered messages, so logfile may not be a
            // usable path then. The level check below keeps any write from being attempted in that
            // case.
            VGglobal.get_log_environment(callingmodule, ref logfile, ref loglevel, messageloglevel);

            if (messageloglevel <= loglevel)
                {
                DateTime curtim = System.DateTime.Now;

                // The file is opened, appended to and closed for each line, so no handle is held
                // between calls. AppendText creates the file if it does not exist.
                System.IO.StreamWriter sw = System.IO.File.AppendText(logfile);
                sw.WriteLine("{0}.{1} L({4}) {2} from pos {3}.", curtim, curtim.Millisecond, message, pos, messageloglevel);
                sw.Flush();
                sw.Close();
                }
            }
        catch (Exception ex)
            {

            }

        }

    // without a log level the message is written at trace level (4); without a position at position 0
    public static void global_log_to_file(string callingmodule, string message, long pos = 0)
        {
        global_log_to_file(callingmodule, message, (int)pos, 4L);
        }


    /// <summary>
    /// Tracing settings live under a per-module subkey: "logfile" holds a path, and a value named
    /// after the module itself holds the level. If the subkey is missing, both reads and Close
    /// throw and are swallowed. loglevel then stays 0, so only level 0 messages pass, and they go
    /// to the default trace folder.
    /// </summary>
    private static void get_log_environment(string callingmodule, ref string logfile, ref long loglevel, long messageloglevel)
        {

        logfile = string.Empty;
        string logalternative;
        int ind = 0;
        string modname = string.Empty;

        DateTime currenttim = System.DateTime.Now;

        try
            {

            RegistryKey localmachine = Registry.LocalMachine;
            RegistryKey mykey = localmachine.OpenSubKey(string.Format("Software\\Swyx\\VisualGroups\\{0}\\CurrentVersion\\Tracing",callingmodule), RegistryKeyPermissionCheck.ReadSubTree);
            try
                {
                object logregkey = mykey.GetValue("logfile", string.Empty);
                logfile = logregkey.ToString();

                }
            catch (Exception exa)
                { }

            try
                {
                object loglevelobj = mykey.GetValue(callingmodule, string.Empty);
                // A non-numeric level throws inside Convert.ToInt32, the exception is swallowed,
                // and the level stays 0.
                loglevel = Convert.ToInt32(loglevelobj.ToString());
                }
            catch (Exception exb)
                { }
            mykey.Close();
            localmachine.Close();

            // Returning before any path work means filtered messages cause no directory creation
            // and no folder scan.
            if(messageloglevel > loglevel)
                {
                // no more processing required
                return ;
                }
            // A configured path is used only if it is longer than four characters and ends in
            // ".log", compared case-insensitively. Anything else is discarded in favour of the
            // default folder.
            if (logfile.Length > 4 && logfile.EndsWith(".log", System.StringComparison.InvariantCultureIgnoreCase))
                {
                // logfile to be used has been set in the registry 
                if (logfile.IndexOf("\\") >= 0)
                    {

                    logalternative = string.Empty;
                    try
                        {
                        ind = logfile.LastIndexOf("\\");
                        // Example: for C:\logs\queue.log the length is 17 and ind is 7, so
                        // Substring(8, 5) gives "queue" and the directory C:\logs is created if
                        // missing.
                        modname = logfile.Substring(ind + 1, logfile.Length - 5 - ind);
                        logalternative = logfile.Substring(0, logfile.LastIndexOf("\\"));
                            
                            System.IO.Directory.CreateDirectory(logalternative);

                        }
                    catch (Exception ex)
                        {
                        logfile = string.Format("Error creating map {0}, {1}", logfile.Substring(0, logfile.LastIndexOf("\\")), ex);
                        }

                    VGglobal.get_logfiletime(logalternative, modname, ref currenttim);
                   
                    // The example path becomes C:\logs\queue-YYMMDD-HHMMSS.log, with the time
                    // taken from get_logfiletime so that a recent file from the same day is
                    // reused. A configured path with no backslash skips this block and is used
                    // unchanged.
                    logfile = logfile.Substring(0, ind) + string.Format("\\{6}-{0:00}{1:00}{2:00}-{3:00}{4:00}{5:00}.log", currenttim.Year % 100, currenttim.Month, currenttim.Day, currenttim.Hour, currenttim.Minute, currenttim.Second, modname);
                   

                    }
               
                }
            else
                {
                logfile = string.Empty;
                }
            }
        catch (Exception ex)
            {
            }

        try
            {
            // The first Traces folder under CommonApplicationData is used only if it already
            // exists. Otherwise the second one is created, and the file name later picks the
            // matching folder from the technetric flag.
            if (logfile == string.Empty)
                {
                // get traces from common app data
                bool technetric = false;
                logalternative = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + "\\T-Com\\Traces";
                if (System.IO.Directory.Exists(logalternative))
                    {
                    technetric = true;
                    }
                else
                    {
                    logalternative = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + "\\Swyx\\Traces";

                    try
                        {
                        System.IO.Directory.CreateDirectory(logalternative);
                        }
                    catch (Exception ex)
                        {
                        logfile = string.Format("Error creating map {0}, {1}", logalternative, ex);
                        }
                    }

                VGglobal.get_logfiletime(logalternative, callingmodule, ref currenttim);

                // The file name is visualgroups_{module}-YYMMDD-HHMMSS.log. get_logfiletime
                // matches its "{module}-YYMMDD-" prefix with IndexOf rather than a prefix test, so
                // the prefix is found inside this longer name.
                logfile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + string.Format("\\{6}\\Traces\\visualgroups_{7}-{0:00}{1:00}{2:00}-{3:00}{4:00}{5:00}.log", currenttim.Year % 100, currenttim.Month, currenttim.Day, currenttim.Hour, currenttim.Minute, currenttim.Second, technetric ? "T-Com" : "Swyx",callingmodule);
                
                }
            }
        catch (Exception ex)
            { }
        return;
        }

    /// <summary>
    /// Picks the time stamp for today's log file name. It starts from the current time, then scans
    /// the folder for .log files containing the module-and-date prefix. Each such file under
    /// 20,000,000 bytes sets filetim to today plus the HHMMSS at the end of its name, so writes
    /// continue in that file. Larger files are ignored, so once a file reaches the limit a new name
    /// from the current time is used. If several files qualify, the last one enumerated wins.
    /// </summary>
    private static void get_logfiletime(string map, string modulename, ref DateTime filetim)
        {
        DateTime curtim = System.DateTime.Now;

        int hou;
        int mi;
        int sec;
        filetim = curtim;

        string prefix = modulename + string.Format("-{0:00}{1:00}{2:00}-", curtim.Year % 100, curtim.Month, curtim.Day);

        try
            {
            
            foreach (string filestr in System.IO.Directory.EnumerateFiles(map))
                {
                if (filestr.IndexOf(prefix, StringComparison.InvariantCultureIgnoreCase) >= 0
                    && filestr.EndsWith(".log", StringComparison.InvariantCultureIgnoreCase))
                    {
                    try
                        {
                        
                        System.IO.FileInfo fl = new System.IO.FileInfo(filestr);
                        if (fl.Length < 20000000L)
                            {
                            // For a name ending "-093012.log", Length-10 gives "09", Length-8
                            // gives "30" and Length-6 gives "12", producing 09:30:12 today. Names
                            // that do not parse are skipped by the inner catch.
                            hou = System.Convert.ToInt32(filestr.Substring(filestr.Length - 10, 2));
                            mi = System.Convert.ToInt32(filestr.Substring(filestr.Length - 8, 2));
                            sec = System.Convert.ToInt32(filestr.Substring(filestr.Length - 6, 2));
                            filetim = new DateTime(curtim.Year, curtim.Month, curtim.Day, hou, mi, sec);
                            }
                        }
                    catch (Exception ex)
                        { }

                    }
                }
            }
        catch(Exception ex)
            {
            // If the folder cannot be enumerated, the current time is used, so the caller gets a
            // new file name.
            filetim = System.DateTime.Now;
            }
        }


    /// <summary>
    /// Builds the connection string from four machine registry values when all are present,
    /// decrypting sqlpassword with DPAPI. Otherwise it falls back to the plain queuegeneralcon
    /// value. Only a masked form is logged, and an empty string is returned when both sources fail.
    /// </summary>
    public static string get_registry_generalconnectionstring(string callingmodule)
        {
        string regkey;
        long pos = 0;
        string hresult = string.Empty;
        string hresult_readable = string.Empty;


        try
            {
            pos = 1;
            RegistryKey localmachine = Registry.LocalMachine;
            pos = 2;
            RegistryKey mykey = localmachine.OpenSubKey("SOFTWARE\\Swyx\\VisualGroups", RegistryKeyPermissionCheck.ReadSubTree);
            pos = 3;
            // A value of the wrong registry type makes one of these casts throw. The catch logs it
            // and the queuegeneralcon fallback is tried next.
            byte[] passregkeybyte = (byte[])mykey.GetValue("sqlpassword");
            string sqluserstr = (string)mykey.GetValue("sqluser");
            string databasestr = (string)mykey.GetValue("database");
            if (passregkeybyte != null && sqluserstr != null && databasestr != null)
                {
                object passregkeybyte_dbstr = mykey.GetValue("datasource");
                if (passregkeybyte_dbstr != null)
                    {
                    // LocalMachine scope means the blob decrypts under any account on this machine
                    // but not on another machine. The sql_entropy bytes must match those used when
                    // the value was protected.
                    byte[] decrypted = ProtectedData.Unprotect(passregkeybyte, sql_entropy, DataProtectionScope.LocalMachine);
                  
                    hresult_readable = Encoding.UTF8.GetString(decrypted);

                    // The password is wrapped in single quotes in the connection string, so
                    // embedded quotes are doubled to keep it parseable. For example, ab'c becomes
                    // Password='ab''c'.
                    hresult_readable = hresult_readable.Trim().Replace("'", "''");

                    string datasource = passregkeybyte_dbstr.ToString();
                    string databaseinit = databasestr.ToString();
                    hresult = string.Format("Data Source={0};Initial Catalog={3};User Id={1};Password='{2}';", datasource, sqluserstr, hresult_readable, databaseinit);

                    // This asterisk-masked copy is the only form of the built string that reaches
                    // the log.
                    hresult_readable = string.Format("Data Source={0};Initial Catalog={3};User Id={1};Password='{2}';", datasource, sqluserstr, "********", databaseinit);
                    }
                }
            pos = 4;
            pos = 5;
            mykey.Close();
            pos = 6;
            localmachine.Close();
            pos = 7;
            }
        catch (Exception ex)
            {
            regkey = string.Format("Error in getting registryvalue sql password pos {0} error {1}", pos, ex.Message);
            VGglobal.global_log_to_file(callingmodule, regkey, 1039, 0L);
            }

        // The fallback runs when any of the four values is missing, decryption failed or the
        // subkey is absent. pos restarts so the error log points into this second block.
        if(hresult == string.Empty)
            {
            try
                {
                pos = 1;
                RegistryKey localmachine = Registry.LocalMachine;
                pos = 2;
                RegistryKey mykey = localmachine.OpenSubKey("SOFTWARE\\Swyx\\VisualGroups", RegistryKeyPermissionCheck.ReadSubTree);
                pos = 3;
                // The stored string is used verbatim. If the value is absent the result is empty,
                // and the empty string is returned to callers.
                object serverregkey = mykey.GetValue("queuegeneralcon", string.Empty);
                pos = 4;
                hresult = serverregkey.ToString();
                hresult_readable = VGglobal.mask_connectionstring_password(serverregkey.ToString());
                pos = 5;
                mykey.Close();
                pos = 6;
                localmachine.Close();
                pos = 7;
                }
            catch (Exception ex)
                {
                regkey = string.Format("Error in getting registryvalue queuegeneralcon pos {0} error {1}", pos, ex.Message);
                VGglobal.global_log_to_file(callingmodule, regkey, 1039, 0L);
                }
            }
        // Logs the masked form only, at trace level 4. It is empty when no connection string could
        // be built.
        VGglobal.global_log_to_file(callingmodule, hresult_readable, 1369, 4L);

        return hresult;
        }


    /// <summary>
    /// Parses the string with SqlConnectionStringBuilder and replaces a non-empty password with
    /// asterisks. The rebuilt string can differ in keyword spelling and order from the input. A
    /// string that fails to parse yields an empty string, so an unparsed value is never logged.
    /// </summary>
    private static string mask_connectionstring_password(string connectionstring)
        {
        try
            {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionstring);
            if (!string.IsNullOrEmpty(builder.Password))
                {
                builder.Password = "********";
                }
            return builder.ConnectionString;
            }
        catch (Exception)
            {
            return string.Empty;
            }
        }


    }
