/*
 * Reads license counts for a tenant from a REST endpoint and hands them back through ref
 * parameters, renewing the bearer token on failure. get_restlicenseinfo obtains a token, picks a
 * route by server version and sends a GET in a loop; any failed request clears the token and tries
 * a refresh first, then a fresh login, then gives up. A successful JSON reply is sorted by its
 * ServerType, and feature-license entries are matched against fixed feature ids to fill the
 * standard, enhanced and supervisor counts. get_accesstoken_by_refresh trades the stored refresh
 * token for new tokens and saves both back to the database.
 */
using System;
using System.IO;
using System.Net;
using System.Web.Script.Serialization;

public partial class VGglobal
{

    //get restlicenseinfo
    private static int get_restlicenseinfo(string callingmodule, SWConfigDataClientLib.LibManager libManager,ref string accesstoken, ref bool enhanced, ref int licensesysteminfo,
        ref int licensenumberenhanced, ref int licensenumberstandard, Boolean licenseuser, ref Boolean httperror, ref int licensenumbersupervisor)
    {
        global_log_to_file(callingmodule, string.Format("get_restlicenseinfo"), (int)global_log_level.level2, (int)global_log_hops.hop4);
        string result = string.Empty;
        int loopcount = 0;
        int swyxversion = 0;
        // Starts as true and is cleared only when a reply succeeds and names one of the three
        // recognised server types, so a failed call or an unknown type leaves it true.
        httperror = true;
        string subroute;
        HttpStatusCode statuscode;
        bool stoploop = false;
        JavaScriptSerializer serializer = new JavaScriptSerializer();
        //check for accessttoken
        get_accesstoken(callingmodule, ref accesstoken, licenseuser, (int)accesstoken_calling.page_getparameter);
        // With no token the method does nothing more: every ref output keeps the caller's value
        // and 0 is returned.
        if (accesstoken != string.Empty)
        {
            //check for swyxversion
            swyxversion = get_swyxversion_from_rest(callingmodule, libManager, ref accesstoken, licenseuser);
            do
            {
                // Versions up to the pre_onw threshold use the tenants/1 path, later ones the
                // tenant path; both are built on the endpoint read from the registry.
                if (swyxversion <= (int)rest_minimum_version.pre_onw)
                {
                    subroute = string.Format("{0}tenants/1/license/info", get_registry_swyxapiendpoint(callingmodule));
                }
                else
                {
                    subroute = string.Format("{0}tenant/license/info", get_registry_swyxapiendpoint(callingmodule));
                }
                global_log_to_file(callingmodule, string.Format("get_restlicenseinfo {0}", subroute), (int)global_log_level.level2, (int)global_log_hops.hop4);
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(subroute);
                request.ContentType = "application/json";
                request.Method = "GET";
                // The token is re-read on every pass, so a token renewed in the default branch
                // below is used by the next request.
                request.Headers.Add(string.Format("Authorization: bearer {0}", accesstoken));
                try
                {
                    using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    {
                        using (StreamReader rd = new StreamReader(response.GetResponseStream()))
                        {
                            result = rd.ReadToEnd();
                            rd.Close();
                            global_log_to_file(callingmodule, result, (int)global_log_level.level0, (int)global_log_hops.hop4);
                        }
                        statuscode = response.StatusCode;
                    }
                }
                catch
                {
                    // Any exception, including a network failure or an HTTP error status raised by
                    // GetResponse, is treated as Unauthorized so that it runs through the token
                    // recovery below.
                    statuscode = HttpStatusCode.Unauthorized;
                }
                switch (statuscode)
                {
                    case HttpStatusCode.OK:
                    case HttpStatusCode.Accepted:
                        break;
                    // Every status other than OK or Accepted counts as a token problem, and the
                    // old token is discarded before recovery.
                    default: //something wrong with the token, try to get it new 
                        accesstoken = string.Empty;
                        // Recovery escalates by pass: after the first failure (loopcount 0) a
                        // refresh is tried, after the second (1) a full login, and after the third
                        // (2) the loop stops, so at most three requests are sent.
                        if (loopcount == 0)
                        {
                            get_accesstoken_by_refresh(callingmodule, libManager, ref accesstoken, licenseuser, (int)accesstoken_calling.page_recoveryfor401);
                        }
                        if (loopcount == 1)
                        {
                            get_accesstoken_by_login(callingmodule, ref accesstoken, licenseuser, (int)accesstoken_calling.page_after_refreshexpired);
                        }
                        // Stopping here ends the loop with a failure status, which sends control
                        // to the logging else branch further down.
                        if (loopcount > 1)
                        {
                            global_log_to_file(callingmodule, "get_restlicenseinfo serious error, not recovering in token mechanism", (int)global_log_level.isalways, (int)global_log_hops.hop0);
                            stoploop = true;
                        }
                        loopcount++;
                        break;
                }
            } while (!stoploop && (statuscode != HttpStatusCode.OK) && (statuscode != HttpStatusCode.Accepted));
            // Only a successful reply is parsed; after the loop, result holds the body from the
            // last request that returned one.
            if ((statuscode == HttpStatusCode.OK) || (statuscode == HttpStatusCode.Accepted))
            {
                // The reply is read as untyped JSON, so objects are accessed as dictionaries and
                // arrays as enumerable collections by key name.
                dynamic data = serializer.Deserialize<object>(result);
                string serverType = data["ServerType"];
                global_log_to_file(callingmodule, string.Format("Environment = {0}", serverType), 200, (int)global_log_hops.hop4);
                string featureid;
                int amount;
                // The comparison ignores case, and an evaluation server is treated exactly like a
                // licensed one.
                if ((string.Compare(serverType, "CloudLicensed", true) == 0) || (string.Compare(serverType, "CloudLicensedEvaluation", true) == 0))
                {
                    licensesysteminfo = (int)license_sysyemtype.cloudlicense;
                    httperror = false;
                    // Each entry of the tenant feature list is a JSON object read as a dictionary
                    // of key and value.
                    foreach (var result2 in data["TenantFeatureLicenses"])
                    {
                        var data2 = (System.Collections.Generic.Dictionary<string, object>)result2;
                        featureid = "";
                        amount = 0;
                        // Keys are matched without regard to case; if a key repeats, the last
                        // value wins.
                        foreach (System.Collections.Generic.KeyValuePair<string, dynamic> kvp in data2)
                        {
                            if (string.Compare(kvp.Key, "FeatureId", true) == 0)
                            {
                                featureid = kvp.Value;
                            }
                            if (string.Compare(kvp.Key, "Amount", true) == 0)
                            {
                                try
                                {
                                    // A value that cannot be converted leaves amount at 0, so that
                                    // feature is recorded as having no licenses.
                                    amount = Convert.ToInt32(kvp.Value);
                                }
                                catch
                                {

                                }

                            }
                        }
                        // A count is written only when its feature id appears, so counts for ids
                        // missing from the list keep whatever value the caller passed in.
                        if (string.Compare(featureid, "f8e55657-4c00-11d3-80bc-00105a653379", true) == 0)
                        {
                            licensenumberstandard = amount;
                        }
                        if (string.Compare(featureid, "f8e55658-4c00-11d3-80bc-00105a653379", true) == 0)
                        {
                            licensenumberenhanced = amount;
                        }
                        if (string.Compare(featureid, "f8e5567c-4c00-11d3-80bc-00105a653379", true) == 0)
                        {
                            licensenumbersupervisor = amount;
                        }
                        // The flag is recomputed after every entry from the running counts, so it
                        // reflects the state after the last entry: for example, enhanced 5 and
                        // standard 0 gives true, while enhanced 5 and standard 3 gives false.
                        if ((licensenumberenhanced > 0) && (licensenumberstandard <= 0))
                        {
                            enhanced = true;
                        }
                        else
                        {
                            enhanced = false;
                        }
                    }
                    global_log_to_file(callingmodule, string.Format("{3} enhanced {0} normal {1} enhanced status {2}", licensenumberenhanced, licensenumberstandard, enhanced, serverType), 208, (int)global_log_hops.hop4);
                }
                else if (string.Compare(serverType, "Cloud", true) == 0)
                {
                    // In this mode the per-user add-on list is read first, with its own standard
                    // and enhanced ids; the supervisor id is shared with the tenant list.
                    licensesysteminfo = (int)license_sysyemtype.cloud;
                    httperror = false;
                    foreach (var result2 in data["UserAddOnFeatureLicenses"])
                    {
                        var data2 = (System.Collections.Generic.Dictionary<string, object>)result2;
                        featureid = "";
                        amount = 0;
                        foreach (System.Collections.Generic.KeyValuePair<string, dynamic> kvp in data2)
                        {
                            if (string.Compare(kvp.Key, "FeatureId", true) == 0)
                            {
                                featureid = kvp.Value;
                            }
                            if (string.Compare(kvp.Key, "Amount", true) == 0)
                            {
                                try
                                {
                                    amount = Convert.ToInt32(kvp.Value);
                                }
                                catch
                                {

                                }

                            }
                        }
                        if (string.Compare(featureid, "f8e55659-4c00-11d3-80bc-00105a653379", true) == 0)
                        {
                            licensenumberstandard = amount;
                        }
                        if (string.Compare(featureid, "f8e5565a-4c00-11d3-80bc-00105a653379", true) == 0)
                        {
                            licensenumberenhanced = amount;
                        }
                        if (string.Compare(featureid, "f8e5567c-4c00-11d3-80bc-00105a653379", true) == 0)
                        {
                            licensenumbersupervisor = amount;
                        }
                        if ((licensenumberenhanced > 0) && (licensenumberstandard <= 0))
                        {
                            enhanced = true;
                        }
                        else
                        {
                            enhanced = false;
                        }
                    }
                    global_log_to_file(callingmodule, string.Format("Cloud enhanced {0} normal {1} enhanced status {2} after phase 1", licensenumberenhanced, licensenumberstandard, enhanced), 208, (int)global_log_hops.hop4);
                    // A second pass over the tenant list, using the same ids as the licensed
                    // branch, runs only when the first pass left all three counts at zero.
                    if ((licensenumberenhanced == 0) && (licensenumberstandard == 0) && (licensenumbersupervisor == 0))
                    { //it does not only mean that no Flex is available in Cloud, it can also mean that it is a pure SwyxON system
                        foreach (var result2 in data["TenantFeatureLicenses"])
                        {
                            var data2 = (System.Collections.Generic.Dictionary<string, object>)result2;
                            featureid = "";
                            amount = 0;
                            foreach (System.Collections.Generic.KeyValuePair<string, dynamic> kvp in data2)
                            {
                                if (string.Compare(kvp.Key, "FeatureId", true) == 0)
                                {
                                    featureid = kvp.Value;
                                }
                                if (string.Compare(kvp.Key, "Amount", true) == 0)
                                {
                                    try
                                    {
                                        amount = Convert.ToInt32(kvp.Value);
                                    }
                                    catch
                                    {

                                    }

                                }
                            }
                            if (string.Compare(featureid, "f8e55657-4c00-11d3-80bc-00105a653379", true) == 0)
                            {
                                licensenumberstandard = amount;
                            }
                            if (string.Compare(featureid, "f8e55658-4c00-11d3-80bc-00105a653379", true) == 0)
                            {
                                licensenumberenhanced = amount;
                            }
                            if (string.Compare(featureid, "f8e5567c-4c00-11d3-80bc-00105a653379", true) == 0)
                            {
                                licensenumbersupervisor = amount;
                            }
                            if ((licensenumberenhanced > 0) && (licensenumberstandard <= 0))
                            {
                                enhanced = true;
                            }
                            else
                            {
                                enhanced = false;
                            }
                        }
                    }
                    // This line is logged even when the second pass was skipped, in which case the
                    // counts are still those from the first pass.
                    global_log_to_file(callingmodule, string.Format("Cloud enhanced {0} normal {1} enhanced status {2} after phase 2 (Flex in SwyxON).", licensenumberenhanced, licensenumberstandard, enhanced), 208, (int)global_log_hops.hop4);
                }
            }
            else
            {
                // Reached when token recovery gave up; the counts and the enhanced flag are left
                // as they were passed in.
                global_log_to_file(callingmodule, "Call to license info not succeeded", 44208, (int)global_log_hops.hop0);
            }
            global_log_to_file(callingmodule, string.Format(
                "Ending do_mrr_sdc_check enhanced {0} normal {1} enhanced status {2}", licensenumberenhanced, licensenumberstandard, enhanced),
                (int)global_log_level.generaleolog, (int)global_log_hops.hop4);
        }//if (accesstoken != string.Empty)
        // The return value is 0 on every path; success is reported through httperror and the other
        // ref parameters.
        return 0;
    }


    //get_accesstoken_by_refresh
    public static void get_accesstoken_by_refresh(string callingmodule, SWConfigDataClientLib.LibManager libManager, ref string accesstoken, bool licenseuser, int calling)
    {
        global_log_to_file(callingmodule, string.Format("get_accesstoken_by_refresh"), (int)global_log_level.level2, (int)global_log_hops.hop4);
        string requesturi;
        try
        {
            // The token is cleared first, so that any failure below, which the catch only logs,
            // leaves the caller with an empty token.
            accesstoken = string.Empty;
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            Licenseinfo licenseinfo;
            requesturi = string.Format("{0}refreshtoken", get_registry_swyxapiendpoint(callingmodule));
            global_log_to_file(callingmodule, string.Format("get_accesstoken_by_refresh with {0}", requesturi), (int)global_log_level.level2, (int)global_log_hops.hop4);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(requesturi);
            string refreshtoken = string.Empty;
            request.ContentType = "application/json";
            request.Method = "POST";
            // The stored refresh token is read for the same user kind that licenseuser selects
            // when the new tokens are saved.
            get_refreshtoken_from_database(callingmodule, ref refreshtoken, licenseuser);
            using (var writer = new StreamWriter(request.GetRequestStream()))
            {
                // The body is the refresh token wrapped in double quotes, which makes it a bare
                // JSON string rather than an object.
                writer.Write(string.Format("\"{0}\"", refreshtoken));
                writer.Flush();
                writer.Close();
            };
            // For an error status GetResponse throws, so control goes straight to the catch and
            // the token stays empty.
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                string resultstring;
                using (StreamReader rd = new StreamReader(response.GetResponseStream()))
                {
                    resultstring = rd.ReadToEnd();
                    rd.Close();
                    // The body is deserialized before the status check, so a body that does not
                    // fit Licenseinfo also ends in the catch.
                    licenseinfo = serializer.Deserialize<Licenseinfo>(resultstring);
                }
                global_log_to_file(callingmodule, string.Format("Response is {0}", response.StatusCode), (int)global_log_level.level3, (int)global_log_hops.hop4);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    accesstoken = licenseinfo.AccessToken;
                    refreshtoken = licenseinfo.RefreshToken;
                    // Both new tokens are saved together, along with the caller's reason code, so
                    // the next read from the database gets the renewed refresh token.
                    save_swyxtokens_to_database(callingmodule, accesstoken, refreshtoken, 1, licenseuser, calling);
                }
            }
        }
        catch (Exception ex)
        {
            // Failures are only logged; the caller learns about them solely from the empty access
            // token.
            global_log_to_file(callingmodule,string.Format( "Error  in get_accesstoken_by_refresh:  {0}",(ex.Message)), (int)global_log_level.iserror, (int)global_log_hops.hop0);
        }
    }
}
