/*
 * Reads the program's settings from the local registry and from its general SQL database, builds
 * an access token and a SQL connection string from them, works out license counts through the
 * configuration data client library, and writes trace lines to time-stamped log files. The
 * registry readers open the VisualGroups key under HKLM or HKCU read-only, fall back to a default
 * when the key or value is missing, and log failures instead of throwing. get_licenses_glob takes
 * its server URL from get_registry_swyxadmin and its token from get_accesstoken, which opens its
 * own connection from get_registry_generalconnectionstring when given none. Every log call runs
 * through get_log_environment and get_logfiletime, which pick the file and level again on each
 * call, so no logging state is kept between calls.
 */
using System;
using System.Data.SqlClient;
using System.Security;
using System.Security.Principal;
using System.Data.Sql;
using System.IO;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

using System.Net.Security;

using System.Security.Authentication;

using Microsoft.Win32;

public partial class VGglobal
{
    /// <summary>
    /// Returns the decrypted token stored in the 'swyxaccess' row of svg_ta_globalsettings, or an
    /// empty string when the row is missing or any step throws. Errors are logged and never
    /// rethrown. With a null connection it opens and disposes its own, built from the registry
    /// connection string. With a given connection it runs the same queries on it without opening or
    /// closing it. The count query decides between logging a missing token and reading and
    /// decrypting the binary setting.
    /// </summary>
    public static string get_accesstoken(string callingmodule, SqlConnection con)
    {
        VGlogging.global_log_to_file(callingmodule, string.Format("get_accesstoken "), 5699, (long)LOGLEVEL.LOG_FULLTRACE);
        string fehlermeldung_teil_1 = null;
        int i = 0;
        int fehlestelle = 0;


        string accesstoken = string.Empty;
        // This 4096-byte array is only a placeholder. It is replaced by the array the second query
        // returns when the count is above zero, and it is never decrypted when the count is zero.
        byte[] apikeyschwener = new byte[4096];


        try
        {

            // Read Client Data Service swyxaccess from General Database
            fehlermeldung_teil_1 = "select count(*) from svg_ta_globalsettings where settingname = 'swyxaccess'";


            if (con == null)
            {
                // Assigning the new connection to the parameter lets the code below use one
                // variable. Because the parameter is passed by value, the caller's null is
                // untouched, and the using block disposes the connection before the method
                // returns.
                using (con = new SqlConnection(get_registry_generalconnectionstring(callingmodule)))
                {
                    con.Open();

                    using (SqlCommand cmd = new SqlCommand(fehlermeldung_teil_1, con))
                    {
                        VGlogging.global_log_to_file(callingmodule, fehlermeldung_teil_1, 1344, (long)LOGLEVEL.LOG_FULLTRACE);
                        // count(*) returns an int, so the direct cast holds. A zero count skips
                        // the binary read and leads to the error entry below.
                        i = (int)cmd.ExecuteScalar();
                    }

                    if (i > 0)
                    {
                        VGlogging.global_log_to_file(callingmodule, string.Format("get_accesstoken phase 2"), 5699, (long)LOGLEVEL.LOG_FULLTRACE);

                        fehlermeldung_teil_1 = "select settingbigbinvalue from svg_ta_globalsettings where settingname = 'swyxaccess'";

                        using (SqlCommand cmd = new SqlCommand(fehlermeldung_teil_1, con))
                        {
                            apikeyschwener = (byte[])cmd.ExecuteScalar();
                        }
                    }

                    if (i == 0)
                    {
                        VGlogging.global_log_to_file(callingmodule, string.Format("There is no accesstoken in get_accesstoken"), 228943, (long)LOGLEVEL.LOG_ERROR);
                    }
                    else
                    {
                        // The arguments 3 and 16 are passed to decrypt_password as they stand. The
                        // same pair appears in both branches, so a change to one must be made in
                        // the other.
                        accesstoken = decrypt_password(callingmodule, con, apikeyschwener, 3, 16);
                    }
                }
            }
            else
            {

                // The caller's connection is used as given. A closed connection makes
                // ExecuteScalar throw an InvalidOperationException, which ends in the catch with
                // an empty result.
                using (SqlCommand cmd = new SqlCommand(fehlermeldung_teil_1, con))
                {
                    VGlogging.global_log_to_file(callingmodule, fehlermeldung_teil_1, 1344, (long)LOGLEVEL.LOG_FULLTRACE);
                    i = (int)cmd.ExecuteScalar();
                }

                if (i > 0)
                {
                    // This branch logs its phase message with the literal level 1, not the
                    // full-trace level used in the other branch. It is therefore filtered against
                    // a different threshold.
                    VGlogging.global_log_to_file(callingmodule, string.Format("Do accesstokencheck phase 2"), 5699, 1);

                    fehlermeldung_teil_1 = "select settingbigbinvalue from svg_ta_globalsettings where settingname = 'swyxaccess'";

                    using (SqlCommand cmd = new SqlCommand(fehlermeldung_teil_1, con))
                    {
                        apikeyschwener = (byte[])cmd.ExecuteScalar();
                    }
                }

                if (i == 0)
                {
                    VGlogging.global_log_to_file(callingmodule, string.Format("There is no accesstoken in get_accesstoken"), 228943, (long)LOGLEVEL.LOG_ERROR);
                }
                else
                {
                    accesstoken = decrypt_password(callingmodule, con, apikeyschwener, 3, 16);
                }
            }

            fehlestelle = 1;
            fehlestelle = 2;


            return accesstoken;

        }
        catch (Exception exce)
        {

            // Any failure is logged at error level, including a DBNull setting value that breaks
            // the byte[] cast. The method then falls through and returns whatever token was set so
            // far, which is normally empty.
            VGlogging.global_log_to_file(callingmodule, string.Format("Error in get_accesstoken (position {1}: {0} ", exce.Message, fehlestelle), 18943, (long)LOGLEVEL.LOG_ERROR);
        }

        return accesstoken;

    }

    /// <summary>
    /// Fills the ref outputs for the given question and user: the license system in use, whether
    /// enhanced licensing applies, and the enhanced, standard and supervisor counts. Only
    /// licensenumbersupervisor is reset here. The other counters keep the caller's starting values,
    /// and several branches add to them. The server's total summary is checked first, then the
    /// detailed license list, then local keys and per-user feature flags. An exception is logged
    /// and leaves the outputs as they stood at that moment.
    /// </summary>
    public static void get_licenses_glob(String callingmodule, int question, int userid, ref bool enhanced, ref int licensenumberenhanced, ref int licensenumberstandard, ref int licensesystem, ref int licensenumbersupervisor, int org)
    {
        int retv = 1;
        VGglobal.global_log_to_file(callingmodule, string.Format("get_licenses_glob: Checking licenses for question {0} and userid {1} , org {2}", question, userid, org), 200, (long)LOGLEVEL.LOG_FULLTRACE);

        licensenumbersupervisor = 0;
        try
        {
            // The client object is disposed at the end of this using block, so every server call
            // below must stay inside it.
            using (SWConfigDataClientLib.LibManager cli = new SWConfigDataClientLib.LibManager())
            {
                // Windows integrated login is used when check_usewindowsuser_in_cds says so.
                // Otherwise the token from get_accesstoken is sent as a JSON web token; passing
                // null makes get_accesstoken open its own database connection.
                if (check_usewindowsuser_in_cds(callingmodule))
                {
                    global_log_to_file(callingmodule, string.Format("Going to cds windowstrusted "), 8, (long)LOGLEVEL.LOG_FULLTRACE);
                    cli.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.WindowsIntegratedPasswordLastResort;
                }
                else
                {
                    global_log_to_file(callingmodule, string.Format("Going to cds Swyx user "), 8, (long)LOGLEVEL.LOG_FULLTRACE);
                    cli.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.SwyxAccessKeyJWT;
                    cli.EncodedJasonWebToken = VGglobal.get_accesstoken(callingmodule, null);
                }

                // The base URL is the host from get_registry_swyxadmin, which falls back to
                // localhost.
                cli.WSBaseUrl = VGglobal.get_registry_swyxadmin(callingmodule);

                SWConfigDataClientLib.Proxies.Admin.AdminFacade adminfacade = cli.GetAdminFacade();

                SWConfigDataClientLib.Proxies.Admin.SCl14TotalLicenseSummary totlicsum = adminfacade.GetTotalLicenseSummary14(out retv);
                VGglobal.global_log_to_file(callingmodule, string.Format("Effective total channels: {0} cc.EffectiveTotalUsers {1} EffectiveTotalSwyxPlusVisualGroupsEnhanced {2} EffectiveTotalSwyxPlusVisualGroupsEnhanced {3} EffectiveTotalUsers {4}", totlicsum.EffectiveTotalChannels, totlicsum.EffectiveTotalUsers, totlicsum.EffectiveTotalSwyxPlusVisualGroupsEnhanced, totlicsum.EffectiveTotalSwyxPlusVisualGroupsStandard, totlicsum.EffectiveTotalUsers), 5555, (long)LOGLEVEL.LOG_FULLTRACE);



                // Any positive effective total marks the newer license system. Enhanced takes
                // everything: totals of 2 enhanced and 5 standard give enhanced true, 7 enhanced
                // and 0 standard. Totals of 0 enhanced and 5 standard give enhanced false and 5
                // standard.
                if (totlicsum.EffectiveTotalChannels > 0 || totlicsum.EffectiveTotalUsers > 0 || totlicsum.EffectiveTotalSwyxPlusVisualGroupsEnhanced > 0 || totlicsum.EffectiveTotalSwyxPlusVisualGroupsStandard > 0)
                {
                    licensesystem = (int)LICENSESYSTEM.NEW;

                    if (totlicsum.EffectiveTotalSwyxPlusVisualGroupsEnhanced > 0)
                    {
                        enhanced = true;
                        licensenumberenhanced = (int)(totlicsum.EffectiveTotalSwyxPlusVisualGroupsEnhanced + totlicsum.EffectiveTotalSwyxPlusVisualGroupsStandard);
                        licensenumberstandard = 0;
                    }
                    else
                    {
                        enhanced = false;
                        licensenumberenhanced = 0;
                        licensenumberstandard = (int)(totlicsum.EffectiveTotalSwyxPlusVisualGroupsEnhanced + totlicsum.EffectiveTotalSwyxPlusVisualGroupsStandard);
                    }
                    // Reached when the positive totals come only from channels or users. The
                    // detailed license list is then summed per product, counting only subscription
                    // and standard license types. Finding any count sets the system to COMMON, and
                    // an enhanced count again clears the standard one. For example, 3 client and 2
                    // profile licenses give enhanced true, 2 enhanced and 0 standard.
                    if (licensenumberenhanced == 0 && licensenumberstandard == 0)
                    {
                        // Lizenzinfos holen
                        SWConfigDataClientLib.Proxies.Admin.SCl4LicenseInfoList licenseinfos = adminfacade.GetLicenseInfoList(out retv);


                        foreach (var licinentry in licenseinfos)
                        {
                            if (licinentry.ProductID == (uint)SWConfigDataSharedLib.ProductID.PRODUCT_VGCLIENT && (licinentry.Type == SWConfigDataClientLib.Proxies.Admin.SCl4LicenseType.Subscription || licinentry.Type == SWConfigDataClientLib.Proxies.Admin.SCl4LicenseType.Standard))
                            {
                                licensenumberstandard = licensenumberstandard + Convert.ToInt32(licinentry.LicenseCount);
                            }
                            if (licinentry.ProductID == (uint)SWConfigDataSharedLib.ProductID.PRODUCT_VGPROFILE && (licinentry.Type == SWConfigDataClientLib.Proxies.Admin.SCl4LicenseType.Subscription || licinentry.Type == SWConfigDataClientLib.Proxies.Admin.SCl4LicenseType.Standard))
                            {
                                licensenumberenhanced = licensenumberenhanced + Convert.ToInt32(licinentry.LicenseCount);
                            }
                        }

                        if (licensenumberenhanced > 0 || licensenumberstandard > 0)
                        {
                            licensesystem = (int)LICENSESYSTEM.COMMON;
                            if (licensenumberenhanced > 0)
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
                else // Altbestand
                {
                    // With no positive totals the older scheme applies. The answering-machine
                    // question is granted 999999 enhanced licenses without further checks and goes
                    // on to the final log line.
                    if (question == (int)LICENSEQUESTION.QUEST_ANSWERINGMACHINE)
                    {
                        licensenumberenhanced = 999999;
                        licensesystem = (int)LICENSESYSTEM.OLD;
                    }
                    else
                    {
                        bool licfound = true;
                        // licfound starts true, so only do_mrr_sdc_check can turn it false. That
                        // call also fills the counts used by the checks below.
                        do_mrr_sdc_check(callingmodule, cli, ref enhanced, ref licensenumberstandard, ref licensenumberenhanced, ref licensesystem, ref licfound, ref licensenumbersupervisor);


                        // When a license was found but every count is zero, a locally stored key
                        // is tried. analyse_coulancekey gets the server's licensing ClientID from
                        // the global config, and only a return of 0 applies the key's system and
                        // count. The count goes entirely to enhanced or to standard, according to
                        // the key's enhanced flag.
                        if (licfound && licensenumberstandard == 0 && licensenumberenhanced == 0 && licensenumbersupervisor == 0)
                        {
                            // Coulance "Lizenz"
                            bool LclCoulanceEnhanced = false;
                            int LclCoulanceCount = 0;
                            int LclCoulanceLicensesystem = 0;
                            int LclAntiManipulation = 0;
                            DateTime LclCoulanceDate = DateTime.Now;
                            SWConfigDataClientLib.Proxies.GlobalConfig.GlobalConfigItems mylocitems = cli.GetGlobalConfigItems();

                            System.Guid LclId = mylocitems.ReadGlobalConfigGuidItem("Server", "Licensing", "ClientID", Guid.Empty);

                            int LclCkkok = VGglobal.analyse_coulancekey("admin", ref LclCoulanceEnhanced, ref LclCoulanceCount, ref LclCoulanceLicensesystem, LclId.ToString(), ref LclCoulanceDate, ref LclAntiManipulation);
                            if (LclCkkok == 0)
                            {
                                licensesystem = LclCoulanceLicensesystem;
                                enhanced = LclCoulanceEnhanced;
                                if (enhanced)
                                {
                                    licensenumberenhanced = LclCoulanceCount;
                                    licensenumberstandard = 0;
                                }
                                else
                                {
                                    licensenumberenhanced = 0;
                                    licensenumberstandard = LclCoulanceCount;
                                }
                                global_log_to_file(callingmodule, string.Format("Using local license: licensenumberenhanced {0} licensenumberstandard {1} enhanced {2} system {3} coulancedate {4} ", licensenumberenhanced, licensenumberstandard, enhanced, licensesystem, LclCoulanceDate), 2237, (long)LOGLEVEL.LOG_FULLTRACE);
                            }
                            else
                            {
                                // Any non-zero code is logged as an error and leaves the outputs
                                // unchanged. Code -3 is reported with the key's date as its
                                // validity limit; every other code is reported as an internal
                                // error.
                                global_log_to_file(callingmodule, string.Format("Not using local license key not ok (reason {0}): {1} {2}", LclCkkok, (LclCkkok != -3) ? "Tempory license internal error" : "Tempory license only valid till ", (LclCkkok == -3) ? LclCoulanceDate.ToString() : ""), 2238, (long)LOGLEVEL.LOG_ERROR);
                            }
                        }
                        if (!licfound) // Nummer hat keine Lizenz bekommen weil die Gesamtlizenz nicht ausreichend ist.
                        {
                            // Kulanzlizenz anlegen

                            if (VGglobal.newcoulancekey(callingmodule, enhanced, licensenumberstandard + licensenumberenhanced, licensesystem))
                            {

                                // newcoulancekey decides whether a new key is written. If it is,
                                // create_coulancekey stores one for the combined standard and
                                // enhanced count, the supervisor count and the same ClientID, with
                                // 14 passed as it stands.
                                SWConfigDataClientLib.Proxies.GlobalConfig.GlobalConfigItems mylocitems = cli.GetGlobalConfigItems();

                                System.Guid id = mylocitems.ReadGlobalConfigGuidItem("Server", "Licensing", "ClientID", Guid.Empty);

                                VGglobal.create_coulancekey(callingmodule, enhanced, licensenumberstandard + licensenumberenhanced, licensesystem, id.ToString(), 14, licensenumbersupervisor);
                            }
                        }

                        // The configuration client question stops here, after the local key steps
                        // and before the per-user feature checks. It writes its own log line and
                        // skips the one at the end.
                        if (question == (int)LICENSEQUESTION.QUEST_CONFIGURATIONCLIENT)
                        {
                            VGglobal.global_log_to_file(callingmodule, string.Format("get_licenses_glob callingmodule {0} question {1} userid {2} enhanced {3} licensenumberenhanced {4} licensenumberstandard {5} licensesystem {6} ", callingmodule, question, userid, enhanced, licensenumberenhanced, licensenumberstandard, licensesystem), 31034, (long)LOGLEVEL.LOG_FULLTRACE);
                            return;
                        }

                        // In the older system the counts come from per-user feature flags. Each
                        // CheckFeatureList call takes a user id and the list, and the Enabled and
                        // Licensed flags are then read from the same Feature objects that were
                        // added to that list.
                        if (licensesystem == (int)LICENSESYSTEM.OLD)
                        {
                            if (question == (int)LICENSEQUESTION.QUEST_MISSEDCALLS)
                            {
                                VGglobal.global_log_to_file(callingmodule, string.Format("Checking licenses for question {0}, should never occur!!!!! ", question), 201, (long)LOGLEVEL.LOG_ERROR);

                                Guid featureidcb = Guid.Parse("f8e5565a-4c00-11d3-80bc-00105a653379");

                                SWConfigDataClientLib.Proxies.FeatureList mylist = new SWConfigDataClientLib.Proxies.FeatureList();
                                SWConfigDataSharedLib.Config.Feature myfeature = new SWConfigDataSharedLib.Config.Feature(featureidcb);
                                mylist.Add(featureidcb, myfeature);

                                SWConfigDataClientLib.Proxies.Admin.UserDeviceSmallMap n;
                                SWConfigDataClientLib.Proxies.Admin.UserAdminView1PrimaryCollection userlist = adminfacade.GetUserAdminView1(false, out n);

                                // The loop stops at the first user whose feature is both enabled
                                // and licensed. This question can therefore add at most one
                                // enhanced license.
                                foreach (SWConfigDataClientLib.Proxies.Admin.UserAdminView1Entry ue in userlist)
                                {
                                    adminfacade.CheckFeatureList(ue.UserID, mylist);
                                    if (myfeature.Enabled && myfeature.Licensed)
                                    {
                                        enhanced = true;
                                        licensenumberenhanced += 1;
                                        break;
                                    }
                                }
                            }

                            // Question 3 counts every user: the first feature adds an enhanced
                            // license, otherwise the second adds a standard one and clears
                            // enhanced. Enhanced is never set back to true after that. Users A
                            // with the first feature and B with only the second give 1 enhanced, 1
                            // standard and enhanced false.
                            if (question == 3)
                            {

                                Guid featureidcb = Guid.Parse("f8e5565a-4c00-11d3-80bc-00105a653379"); // PRODUCT_VGPROFILE
                                Guid featureidmb = Guid.Parse("f8e55659-4c00-11d3-80bc-00105a653379"); // PRODUCT_VGCLIENT

                                SWConfigDataClientLib.Proxies.FeatureList mylist = new SWConfigDataClientLib.Proxies.FeatureList();
                                SWConfigDataSharedLib.Config.Feature myfeaturcb = new SWConfigDataSharedLib.Config.Feature(featureidcb);
                                SWConfigDataSharedLib.Config.Feature myfeaturemb = new SWConfigDataSharedLib.Config.Feature(featureidmb);
                                mylist.Add(featureidcb, myfeaturcb);
                                mylist.Add(featureidmb, myfeaturemb);


                                SWConfigDataClientLib.Proxies.Admin.UserDeviceSmallMap n;
                                SWConfigDataClientLib.Proxies.Admin.UserAdminView1PrimaryCollection userlist = adminfacade.GetUserAdminView1(false, out n);
                                // kann eigentlich nur enhanced sein

                                enhanced = true;

                                foreach (SWConfigDataClientLib.Proxies.Admin.UserAdminView1Entry ue in userlist)
                                {

                                    adminfacade.CheckFeatureList(ue.UserID, mylist);

                                    if (myfeaturcb.Enabled && myfeaturcb.Licensed) // klar enhanced
                                    {
                                        licensenumberenhanced += 1;
                                    }
                                    else
                                    {
                                        if (myfeaturemb.Enabled && myfeaturemb.Licensed)
                                        {
                                            enhanced = false;
                                            licensenumberstandard += 1;
                                        }
                                    }

                                }
                                // With no enhanced user found, enhanced ends false, even when no
                                // user had either feature.
                                if (licensenumberenhanced == 0)
                                {
                                    enhanced = false;
                                }
                            }


                            // Only the given user is checked here. Its server user id is read from
                            // svg_ta_users over a separate connection. The two features are tested
                            // independently, so one user can add to both counts.
                            if (question == (int)LICENSEQUESTION.QUEST_CONFIGURATIONUSER)
                            {
                                Guid featureidcb = Guid.Parse("f8e5565a-4c00-11d3-80bc-00105a653379"); // PRODUCT_VGPROFILE
                                Guid featureidmb = Guid.Parse("f8e55659-4c00-11d3-80bc-00105a653379"); // PRODUCT_VGCLIENT

                                SWConfigDataClientLib.Proxies.FeatureList mylist = new SWConfigDataClientLib.Proxies.FeatureList();
                                SWConfigDataSharedLib.Config.Feature myfeaturcb = new SWConfigDataSharedLib.Config.Feature(featureidcb);
                                SWConfigDataSharedLib.Config.Feature myfeaturemb = new SWConfigDataSharedLib.Config.Feature(featureidmb);
                                mylist.Add(featureidcb, myfeaturcb);
                                mylist.Add(featureidmb, myfeaturemb);

                                int useridswyx = 0;
                                string connectstring = get_registry_generalconnectionstring(callingmodule);
                                using (SqlConnection conb = new SqlConnection(connectstring))
                                {
                                    conb.Open();
                                    string fehlerstart = "select swyxuserid from svg_ta_users where userid = @userid";
                                    using (SqlCommand cmd = new SqlCommand(fehlerstart, conb))
                                    {
                                        cmd.Parameters.AddWithValue("@userid", userid);
                                        // A missing user row returns null, which breaks the int
                                        // cast. That ends in the catch with the counts unchanged.
                                        useridswyx = (int)cmd.ExecuteScalar();
                                    }
                                }
                                adminfacade.CheckFeatureList(useridswyx, mylist);

                                if (myfeaturcb.Enabled && myfeaturcb.Licensed)
                                {
                                    enhanced = true;
                                    licensenumberenhanced += 1;
                                }
                                if (myfeaturemb.Enabled && myfeaturemb.Licensed) // Standard
                                {
                                    licensenumberstandard += 1;
                                }

                            }
                        }
                    }
                }
            }

        }
        catch (Exception exc)
        {
            // Errors are logged and swallowed, and the summary line below is still written with
            // whatever the outputs hold.
            global_log_to_file(callingmodule, string.Format("Error in checklicense {0}", exc.Message), 33, (long)LOGLEVEL.LOG_ERROR);
        }

        // Every path except the configuration client question ends with this summary line,
        // including the exception path.
        global_log_to_file(callingmodule, string.Format("get_licenses_glob callingmodule {0} question {1} userid {2} enhanced {3} licensenumberenhanced {4} licensenumberstandard {5} licensesystem {6} supervisorlicense {7} ", callingmodule, question, userid, enhanced, licensenumberenhanced, licensenumberstandard, licensesystem, licensenumbersupervisor), 29034, (long)LOGLEVEL.LOG_FULLTRACE);

    }

    /// <summary>
    /// Returns the server host. A non-empty value under the current user's key wins; otherwise the
    /// machine-wide value is used.
    /// </summary>
    public static string get_registry_swyxadmin(string callingmodule)
    {
        string zip;
        long fehlerstelle = 0;
        string regcontent = string.Empty;

        // First look up the current user (HKCU)
        regcontent = get_swyxserver_registry_cu(callingmodule);
        if (regcontent != string.Empty) return regcontent;

        try
        {
            // The position counter records the last step reached, so the error entry shows which
            // registry call failed.
            fehlerstelle = 1L;
            RegistryKey pRoot = Registry.LocalMachine;
            fehlerstelle = 2L;
            RegistryKey pSubKey = pRoot.OpenSubKey(String.Format("SOFTWARE\\Swyx\\VisualGroups"), RegistryKeyPermissionCheck.ReadSubTree);
            fehlerstelle = 3L;

            // The GetValue default of localhost covers a key that lacks the value. A missing key
            // makes OpenSubKey return null, so this call throws, and the catch also returns
            // localhost.
            object LclPath = pSubKey.GetValue("swyxserver", "localhost");
            fehlerstelle = 4L;
            regcontent = LclPath.ToString();
            fehlerstelle = 5L;
            pSubKey.Close();
            fehlerstelle = 6L;
            pRoot.Close();
            fehlerstelle = 7L;

        }
        catch (Exception exc)
        {
            zip = string.Format("Error in getting registryvalue swyxserverstring pos {0} error {1}", fehlerstelle, exc.Message);
            global_log_to_file(callingmodule, zip, 1039, (long)LOGLEVEL.LOG_ERROR);
            regcontent = "localhost";
        }
        return regcontent;
    }

    public static string get_registry_swyxapiendpoint(string callingmodule)
    {
        string zip;
        long fehlerstelle = 0L;

        string regcontent = string.Format("https://{0}:9201/ippbx/api/v1.0/", get_registry_swyxadmin(callingmodule));

        try
        {
            fehlerstelle = 1L;
            RegistryKey pRoot = Registry.LocalMachine;
            fehlerstelle = 2L;
            RegistryKey pSubKey = pRoot.OpenSubKey(String.Format("SOFTWARE\\Swyx\\VisualGroups"), RegistryKeyPermissionCheck.ReadSubTree);
            fehlerstelle = 3L;
            // A stored value replaces the computed default entirely, host and port included.
            object LclPath = pSubKey.GetValue("swyxapiendpoint", string.Format("https://{0}:9201/ippbx/api/v1.0/", get_registry_swyxadmin(callingmodule)));
            fehlerstelle = 4L;
            regcontent = LclPath.ToString();
            fehlerstelle = 5L;
            pSubKey.Close();
            fehlerstelle = 6L;
            pRoot.Close();
            fehlerstelle = 7L;

        }
        catch (Exception exc)
        {
            zip = string.Format("Error in getting registryvalue swyxserverstring pos {0} error {1}", fehlerstelle, exc.Message);
            global_log_to_file(callingmodule, zip, 1039, (long)LOGLEVEL.LOG_ERROR);
            regcontent = string.Format("https://{0}:9201/ippbx/api/v1.0/", get_registry_swyxadmin(callingmodule));
        }
        if (!regcontent.EndsWith("/"))
        {
            regcontent = regcontent + "/";
        }

        return regcontent;
    }

    /// <summary>
    /// Returns the stored user domain. The result is an empty string when the key or value is
    /// missing or the read fails.
    /// </summary>
    public static string get_registry_swyxapiuserdomain(string callingmodule, bool createuserviarestdecision)
    {
        string zip;
        long fehlerstelle = 0L;

        string regcontent = string.Empty;
        try
        {
            fehlerstelle = 1L;
            RegistryKey pRoot = Registry.LocalMachine;
            fehlerstelle = 2L;
            RegistryKey pSubKey = pRoot.OpenSubKey(String.Format("SOFTWARE\\Swyx\\VisualGroups"), RegistryKeyPermissionCheck.ReadSubTree);
            fehlerstelle = 3L;
            object LclPath = pSubKey.GetValue("swyxapiuserdomain", string.Empty); 
            fehlerstelle = 4L;
            regcontent = LclPath.ToString();
            fehlerstelle = 5L;
            pSubKey.Close();
            fehlerstelle = 6L;
            pRoot.Close();
            fehlerstelle = 7L;

        }
        catch (Exception exc)
        {
            zip = string.Format("Error in getting registryvalue swyxserverstring pos {0} error {1}", fehlerstelle, exc.Message);
            global_log_to_file(callingmodule, zip, 1039, (long)LOGLEVEL.LOG_ERROR);
            regcontent = string.Empty;
        }
        return regcontent;
    }

    /// <summary>
    /// Reads the registry value named swyxonfeatureprofileid, which is empty when absent or on
    /// error, and traces the result at full-trace level.
    /// </summary>
    public static string get_registry_swyxonfeatureprofileuuid(string callingmodule)
    {
        string zip;
        long fehlerstelle = 0L;

        string regcontent = string.Empty;
        try
        {
            fehlerstelle = 1L;
            RegistryKey pRoot = Registry.LocalMachine;
            fehlerstelle = 2L;
            RegistryKey pSubKey = pRoot.OpenSubKey(String.Format("SOFTWARE\\Swyx\\VisualGroups"), RegistryKeyPermissionCheck.ReadSubTree);
            fehlerstelle = 3L;
            object LclPath = pSubKey.GetValue("swyxonfeatureprofileid", string.Empty);
            fehlerstelle = 4L;
            regcontent = LclPath.ToString();
            fehlerstelle = 5L;
            pSubKey.Close();
            fehlerstelle = 6L;
            pRoot.Close();
            fehlerstelle = 7L;

        }
        catch (Exception exc)
        {
            zip = string.Format("Error in getting registryvalue swyxonfeatureprofileid pos {0} error {1}", fehlerstelle, exc.Message);
            global_log_to_file(callingmodule, zip, 1039, (long)LOGLEVEL.LOG_ERROR);
            regcontent = string.Empty;
        }
        global_log_to_file(callingmodule, string.Format("get_registry_swyxonfeatureprofileuuid is returning {0}", regcontent), 7039, (long)LOGLEVEL.LOG_FULLTRACE);
        return regcontent;
    }

    /// <summary>
    /// Reads the server host from the current user's key. A missing key or value yields an empty
    /// string, which get_registry_swyxadmin treats as not set. Failures are traced only at
    /// full-trace level, not as errors.
    /// </summary>
    public static string get_swyxserver_registry_cu(string callingmodule)
    {
        string regcontent = string.Empty;
        try
        {
            Microsoft.Win32.RegistryKey rkRoot = Microsoft.Win32.Registry.CurrentUser;
            Microsoft.Win32.RegistryKey rkSubKey = rkRoot.OpenSubKey(String.Format("SOFTWARE\\Swyx\\VisualGroups"), Microsoft.Win32.RegistryKeyPermissionCheck.ReadSubTree);

            // The default here is empty, unlike the machine-wide reader's localhost, so the caller
            // can tell an unset value from a real host.
            object LclPath = rkSubKey.GetValue("swyxserver", "");
            regcontent = LclPath.ToString();
            rkSubKey.Close();
            rkRoot.Close();
        }
        catch (Exception exc)
        {
            global_log_to_file(callingmodule, string.Format("Error in get_language {0}", exc.Message), 576, (long)LOGLEVEL.LOG_FULLTRACE);
        }
        return regcontent;
    }

    /*  Traceing   */
    public static void global_log_to_file(string callingmodule, string message, int pos, long messageloglevel)
    {
        // Writes one line per call, looking up the file name and threshold again every time. Any
        // failure, including an unusable path, is swallowed, so logging never throws into its
        // callers.
        try
        {
            String logfile = string.Empty;
            Int64 loglevel = 0;

            VGglobal.get_log_environment(callingmodule, ref logfile, ref loglevel, messageloglevel);   // Zur Erreichbarkeit von loglevel

            // A message is written only when its level is not above the configured one. When the
            // tracing key gives no level, the threshold stays 0, so only messages at level 0 or
            // below get through.
            if (messageloglevel > loglevel)
            {
                return;
            }

            DateTime localtime = DateTime.Now;

            // The file is opened for appending and closed for each message. No handle is held
            // between calls, so a new name from get_log_environment takes effect with the next
            // message.
            StreamWriter myFile = File.AppendText(logfile);
            // The line holds the local time, then the milliseconds after a dot, the level in
            // L(...), the message and the caller's position number.
            myFile.WriteLine("{0}.{1} L({4}) {2} from pos {3}.", localtime, localtime.Millisecond, message, pos, messageloglevel);
            myFile.Flush();
            myFile.Close();
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Finds the log file and level for a module from the module's CurrentVersion\Tracing key under
    /// the VisualGroups registry key. The value named after the module holds the level, and the
    /// value 'logfile' holds the path.
    /// </summary>
    private static void get_log_environment(String callingmodule, ref String logfile, ref Int64 loglevel, long messageloglevel)
    {
        logfile = string.Empty;
        string pr_data_fillin;
        int start = 0;
        string modulename = string.Empty;

        DateTime jetzt = DateTime.Now;

        try
        {
            Microsoft.Win32.RegistryKey pRoot = Microsoft.Win32.Registry.LocalMachine;
            Microsoft.Win32.RegistryKey pSubKey = pRoot.OpenSubKey(String.Format("Software\\Swyx\\VisualGroups\\{0}\\CurrentVersion\\Tracing", callingmodule), Microsoft.Win32.RegistryKeyPermissionCheck.ReadSubTree);
            try
            {

                // Each value is read in its own try, so a missing or non-numeric level still
                // leaves the file name read, and the other way round.
                object pr_localpath = pSubKey.GetValue("logfile", string.Empty);
                logfile = pr_localpath.ToString();
            }
            catch (Exception)
            { }
            try
            {

                object LclPath = pSubKey.GetValue(callingmodule, string.Empty);
                loglevel = Convert.ToInt32(LclPath.ToString());
            }
            catch (Exception)
            { }

            pSubKey.Close();
            pRoot.Close();

            // Messages that will be dropped return here, before any folder is created or scanned.
            if (messageloglevel > loglevel) return;
            // A configured name must end in .log. With a backslash, the last segment minus .log
            // becomes the module prefix and the folder is created. For example, C:\Logs\queue.log
            // gives start 7, module queue and folder C:\Logs, and the file written is
            // C:\Logs\queue-yyMMdd-HHmmss.log. A name without a backslash is used as it stands.
            if ((logfile.Length > 4) && logfile.EndsWith(".log", StringComparison.InvariantCultureIgnoreCase))
            {
                if (logfile.IndexOf("\\") >= 0)                            // eine durchgehende Pfadangabe, macht die Komponente selber im Code
                {
                    pr_data_fillin = string.Empty;
                    try
                    {
                        start = logfile.LastIndexOf("\\");
                        modulename = logfile.Substring(start + 1, logfile.Length - 5 - start);
                        pr_data_fillin = logfile.Substring(0, logfile.LastIndexOf("\\"));
                        System.IO.Directory.CreateDirectory(pr_data_fillin);
                    }
                    catch (Exception excplud)
                    {
                        logfile = string.Format("Error creating map {0}, {1}", logfile.Substring(0, logfile.LastIndexOf("\\")), excplud);
                    }
                    get_logfiletime(pr_data_fillin, modulename, ref jetzt);
                    logfile = logfile.Substring(0, start) + string.Format("\\{6}-{0:00}{1:00}{2:00}-{3:00}{4:00}{5:00}.log", jetzt.Year % 100, jetzt.Month, jetzt.Day, jetzt.Hour, jetzt.Minute, jetzt.Second, modulename);
                }
            }
            else
            {
                logfile = string.Empty;
            }
        }
        catch (Exception)
        { }
        try
        {
            // With no usable configured name, the first Traces folder under CommonApplicationData
            // is used if it already exists; otherwise the second is created. The file is then
            // visualgroups_<module>-yyMMdd-HHmmss.log inside the chosen folder.
            if (logfile == string.Empty)
            {
                bool pr_t_com_found = false;
                pr_data_fillin = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + "\\T-Com\\Traces";
                if (System.IO.Directory.Exists(pr_data_fillin))
                {
                    pr_t_com_found = true;
                }
                else
                {
                    pr_data_fillin = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + "\\Swyx\\Traces";
                    try
                    {
                        System.IO.Directory.CreateDirectory(pr_data_fillin);
                    }
                    catch (Exception excpi)
                    {
                        logfile = string.Format("Error creating map {0}, {1}", pr_data_fillin, excpi);
                    }
                }

                get_logfiletime(pr_data_fillin, callingmodule, ref jetzt);
                // The path is rebuilt from the chosen folder name, the module and the time chosen
                // by get_logfiletime.
                logfile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + string.Format("\\{6}\\Traces\\visualgroups_{7}-{0:00}{1:00}{2:00}-{3:00}{4:00}{5:00}.log", jetzt.Year % 100, jetzt.Month, jetzt.Day, jetzt.Hour, jetzt.Minute, jetzt.Second, pr_t_com_found ? "T-Com" : "Swyx", callingmodule);
            }
        }
        catch (Exception)
        { }
    }



    /// <summary>
    /// Sets filetim to the time a log file name should carry. That is the current time, unless the
    /// folder holds today's .log file for the module below 20,000,000 bytes, in which case that
    /// file's time is reused so writing continues in it. A matching name contains module-yyMMdd-
    /// for today, and when several match, the last one enumerated decides.
    /// </summary>
    private static void get_logfiletime(string map, string modulename, ref DateTime filetim)
    {
        DateTime jetzt = DateTime.Now;
        filetim = jetzt;

        string starttime = modulename + string.Format("-{0:00}{1:00}{2:00}-", jetzt.Year % 100, jetzt.Month, jetzt.Day);

        try
        {
            foreach (string currentFile in Directory.EnumerateFiles(map))
            {
                if (currentFile.IndexOf(starttime, StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    if (currentFile.EndsWith(".log", StringComparison.InvariantCultureIgnoreCase))
                    {
                        try
                        {
                            string fileName = currentFile;
                            FileInfo info = new FileInfo(fileName);
                            if (info.Length < 20000000)
                            {
                                // The time is read from the six digits before .log. For a name
                                // ending -143005.log the substrings give 14, 30 and 05. A name
                                // that does not parse is skipped by the inner catch.
                                int stunde = Convert.ToInt32(currentFile.Substring(currentFile.Length - 10, 2));
                                int minute = Convert.ToInt32(currentFile.Substring(currentFile.Length - 8, 2));
                                int sekunde = Convert.ToInt32(currentFile.Substring(currentFile.Length - 6, 2));
                                filetim = new DateTime(jetzt.Year, jetzt.Month, jetzt.Day, stunde, minute, sekunde);
                            }
                        }
                        catch (Exception)
                        { }
                    }

                }
            }
        }
        catch (Exception)
        {
            // If the folder cannot be listed, the current time is used, which starts a new file.
            filetim = DateTime.Now;
        }
    }

    /*  Up to here traceing */


    public static string get_registry_generalconnectionstring(string callingmodule)
    {
        string zip;
        long fehlerstelle = 0L;

        string verbindungsstring = string.Empty;
        string verbindungsstringOut = string.Empty;
        // Builds the SQL connection string, first from separate registry values with a password
        // protected at machine scope, and otherwise from the plain queuegeneralcon value. An empty
        // string comes back when both fail. Only a copy with the password masked is written to the
        // log.
        try
        {
            fehlerstelle = 1L;
            RegistryKey pRoot = Registry.LocalMachine;
            fehlerstelle = 2L;
            RegistryKey pSubKey = pRoot.OpenSubKey(String.Format("SOFTWARE\\Swyx\\VisualGroups"), RegistryKeyPermissionCheck.ReadSubTree);
            fehlerstelle = 3L;
            string passwort;
            string datasource;
            string user;
            string datenbank;

            byte[] verschlosselt = (byte[])pSubKey.GetValue("sqlpassword");
            user = (string)pSubKey.GetValue("sqluser");
            datenbank = (string)pSubKey.GetValue("database");

            // All four values must be present. A missing one skips to the fallback without an
            // error entry.
            if ((verschlosselt != null) && (user != null) && (datenbank != null))
            {
                object LclData = pSubKey.GetValue("datasource");
                if (LclData != null)
                {
                    // Decryption uses machine scope and sql_entropy. Data protected on another
                    // machine or with other entropy throws, which ends in the catch and then the
                    // fallback.
                    byte[] LclPlain = System.Security.Cryptography.ProtectedData.Unprotect(verschlosselt, sql_entropy, System.Security.Cryptography.DataProtectionScope.LocalMachine);
                    passwort = System.Text.Encoding.UTF8.GetString(LclPlain);
                    // Single quotes are doubled because the password is placed inside single
                    // quotes in the string, so ab'c becomes Password='ab''c'.
                    passwort = passwort.Trim().Replace("'", "''");
                    datasource = LclData.ToString();
                    datenbank = datenbank.ToString();

                    // The log copy uses the same format, with asterisks in place of the password.
                    verbindungsstringOut = string.Format("Data Source={0};Initial Catalog={3};User Id={1};Password='{2}';", datasource, user, "********", datenbank);

                    verbindungsstring = string.Format("Data Source={0};Initial Catalog={3};User Id={1};Password='{2}';", datasource, user, passwort, datenbank);
                }
            }

            fehlerstelle = 4L;
            fehlerstelle = 5L;
            pSubKey.Close();
            fehlerstelle = 6L;
            pRoot.Close();
            fehlerstelle = 7L;

        }
        catch (Exception exc)
        {
            zip = string.Format("Error in getting registryvalue sql password pos {0} error {1}", fehlerstelle, exc.Message);
            global_log_to_file(callingmodule, zip, 1039, (long)LOGLEVEL.LOG_ERROR);
        }
        if (verbindungsstring == string.Empty)
        {
            try
            {
                fehlerstelle = 1L;
                RegistryKey pRoot = Registry.LocalMachine;
                fehlerstelle = 2L;
                RegistryKey pSubKey = pRoot.OpenSubKey(String.Format("SOFTWARE\\Swyx\\VisualGroups"), RegistryKeyPermissionCheck.ReadSubTree);
                fehlerstelle = 3L;

                // The fallback value is a complete connection string read as text. An absent value
                // gives an empty string.
                object LclPath = pSubKey.GetValue("queuegeneralcon", string.Empty);
                fehlerstelle = 4L;
                verbindungsstring = LclPath.ToString();
                verbindungsstringOut = string.Empty;
                try
                {
                    // The fallback string is parsed only to mask its password for the log. If it
                    // does not parse, the log entry is empty, but the raw string is still
                    // returned.
                    SqlConnectionStringBuilder LclBuilder = new SqlConnectionStringBuilder(verbindungsstring);
                    if (LclBuilder.Password.Length > 0) LclBuilder.Password = "********";
                    verbindungsstringOut = LclBuilder.ConnectionString;
                }
                catch (Exception)
                { }
                fehlerstelle = 5L;
                pSubKey.Close();
                fehlerstelle = 6L;
                pRoot.Close();
                fehlerstelle = 7L;

            }
            catch (Exception exc)
            {
                zip = string.Format("Error in getting registryvalue queuegeneralcon pos {0} error {1}", fehlerstelle, exc.Message);
                global_log_to_file(callingmodule, zip, 1039, (long)LOGLEVEL.LOG_ERROR);
            }
        }
        // Logs the masked form at full-trace level. It is empty whenever no masked copy could be
        // made.
        global_log_to_file(callingmodule, verbindungsstringOut, 1369, (long)LOGLEVEL.LOG_FULLTRACE);
        return verbindungsstring;
    }

}
