/*
 * Reads the tenant's license information from a REST endpoint and turns it into license counts
 * that are handed back through ref parameters. get_restlicenseinfo first gets an access token and
 * picks the URL form by server version. It then sends a GET and, when that fails, renews the token
 * through get_accesstoken_by_refresh and then by login before trying again. The JSON reply is
 * branched on its ServerType: the two licensed cloud types read TenantFeatureLicenses, while plain
 * Cloud reads UserAddOnFeatureLicenses and falls back to TenantFeatureLicenses when that yields no
 * counts. get_accesstoken_by_refresh posts the stored refresh token and, on success, saves the new
 * token pair to the database and returns the access token.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web.Script.Serialization;
using System.Linq;
using System.Web.Services.Description;
using System.Web.Services;
using System.Net;










public partial class VGglobal
{
    /// <summary>
    /// Returns 0 whenever it returns, and all results go out through the ref parameters. httperror
    /// starts true and is cleared only when the reply's ServerType is one of the recognised names,
    /// so callers can tell a failed or unusable lookup from zero counts. The counters and enhanced
    /// are not reset on entry, so they keep the caller's values unless a matching feature entry
    /// overwrites them.
    /// </summary>
    private static int get_restlicenseinfo(string callingmodule,  SWConfigDataClientLib.LibManager libManager, ref string accesstoken, ref bool enhanced, ref int licensesysteminfo, ref int licensenumberenhanced, ref int licensenumberstandard, bool licenseuser, ref bool httperror, ref int licensenumbersupervisor)
    {
        string callresult = "";
        int tries = 0;
        global_log_to_file(callingmodule, $"get_restlicenseinfo", 772, 4);
        int swyxversion = 0;
        string url = "";
        httperror = true;

        JavaScriptSerializer serializer = new JavaScriptSerializer();
        HttpStatusCode code;
        get_accesstoken(callingmodule, ref accesstoken, licenseuser,21);
        // If no token could be obtained, nothing is requested, and the method returns 0 with
        // httperror still true and the counters unchanged.
        if (accesstoken != String.Empty)
        {
            // The version is read once before the loop, so every retry uses the same URL form.
            swyxversion = get_swyxversion_from_rest(callingmodule, libManager, ref accesstoken, licenseuser);
            do //accesstoken   23.08.2017 Hier wird der AccessToken erneuert, wenn er abgelaufen ist.
            {
                // Versions above 11 use the tenant/license/info path, and any value of 11 or below
                // uses tenants/1/license/info. Both are appended directly to the registry endpoint
                // string.
                if (swyxversion > 11)
                    url = String.Format("{0}tenant/license/info", get_registry_swyxapiendpoint(callingmodule));
                else
                    url = String.Format("{0}tenants/1/license/info", get_registry_swyxapiendpoint(callingmodule));

                global_log_to_file(callingmodule, $"get_restlicenseinfo {url}", 772, 4);
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.ContentType = "application/json";
                request.Method = "GET";
                // The header is rebuilt on each pass, so a token renewed at the end of a failed
                // pass is used by the next request.
                request.Headers.Add(String.Format("Authorization: bearer {0}", accesstoken));
                try
                {
                    using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    {
                        using (var streamReader = new StreamReader(response.GetResponseStream()))
                        {
                            callresult = streamReader.ReadToEnd();
                            streamReader.Close();
                            global_log_to_file(callingmodule, callresult, 1001, 4);
                        }
                        code = response.StatusCode;
                    }
                }
                catch (Exception ex)
                {
                    // GetResponse throws for error statuses and for network failures alike. Every
                    // such exception is mapped to Unauthorized, so it enters the token-renewal
                    // path below.
                    code = HttpStatusCode.Unauthorized;
                }

                // Any status other than OK or Accepted counts as failure. Trace: the first failure
                // refreshes the token (tries 0 to 1), the second logs in again (1 to 2), and the
                // third logs and breaks, so at most three GETs are sent.
                if (code != HttpStatusCode.OK && code != HttpStatusCode.Accepted)
                {
                    // Clearing first means that a renewal which fails leaves the caller with an
                    // empty token rather than the rejected one.
                    accesstoken = String.Empty;
                    if (tries == 0)
                        get_accesstoken_by_refresh(callingmodule, libManager, ref accesstoken, licenseuser, 31);  // Wenn AccessToken abgelaufen
                    if (tries == 1)
                        get_accesstoken_by_login(callingmodule, ref accesstoken, licenseuser, 11);   // Wenn RefreshToken nicht funktioniert.
                    if (tries > 1)
                    {
                        global_log_to_file(callingmodule, $"get_restlicenseinfo serious error, not recovering in token mechanism", 555, 0);
                        break;
                    }
                    tries++;
                }
            }
            while (code != HttpStatusCode.OK && code != HttpStatusCode.Accepted);


            // Reached both after a success and after the break, so only a successful reply is
            // parsed.
            if (code == HttpStatusCode.OK || code == HttpStatusCode.Accepted)
            {
                // JavaScriptSerializer maps JSON objects to Dictionary<string, object> and arrays
                // to object arrays, so the dynamic lookups below index by key and each list
                // element casts to a dictionary. A missing key throws KeyNotFoundException, which
                // is not caught in this method.
                dynamic tempdata = serializer.Deserialize<object>(callresult);

                var Environment = ((string)tempdata["ServerType"]);
                global_log_to_file(callingmodule, $"Environment = {Environment}", 200, 4);
                string FeatureID;
                int amount;
                // Comparisons ignore case, so "cloudlicensed" also matches this branch.
                if (string.Compare(Environment, "CloudLicensed", true) == 0 || string.Compare(Environment, "CloudLicensedEvaluation", true) == 0)
                {
                    licensesysteminfo = 2;
                    httperror = false;
                    // The keys of each entry are scanned case-insensitively for FeatureId and
                    // Amount. An entry with no Amount, or with one that fails to convert, counts
                    // as 0. When two entries carry the same FeatureId, the later one overwrites
                    // the earlier count.
                    foreach (Dictionary<string, object> item in tempdata["TenantFeatureLicenses"])
                    {
                        FeatureID = "";
                        amount = 0;
                        foreach (KeyValuePair<string, object> keyValuePair in item)
                        {
                            if (string.Compare(keyValuePair.Key, "FeatureId", true) == 0)
                                FeatureID = (string)keyValuePair.Value;

                            if (string.Compare(keyValuePair.Key, "Amount", true) == 0)
                            {
                                try
                                {
                                    amount = Convert.ToInt32(keyValuePair.Value);
                                }
                                catch (Exception ex)
                                {
                                }
                            }
                        }
                        // These three identifiers decide which counter an entry fills. An entry
                        // with any other FeatureId still resets the local amount but leaves the
                        // counters alone.
                        if (string.Compare(FeatureID, "f8e55657-4c00-11d3-80bc-00105a653379", true) == 0)
                        {
                            licensenumberstandard = amount;
                        }
                        if (string.Compare(FeatureID, "f8e55658-4c00-11d3-80bc-00105a653379", true) == 0)
                        {
                            licensenumberenhanced = amount;
                        }
                        if (string.Compare(FeatureID, "f8e5567c-4c00-11d3-80bc-00105a653379", true) == 0)
                        {
                            licensenumbersupervisor = amount;
                        }
                        // enhanced is recomputed after every entry from the counters so far, so
                        // its final value reflects the counts after the last entry. Example:
                        // enhanced 10 and standard 0 gives true, while enhanced 10 and standard 3
                        // gives false. With an empty list it keeps its incoming value.
                        if (licensenumberenhanced > 0 && licensenumberstandard <= 0)    
                        {
                            enhanced = true;
                        }
                        else
                        {
                            enhanced = false;   
                        }               
                    }
                    global_log_to_file(callingmodule, $"{Environment} enhanced {licensenumberenhanced} normal {licensenumberstandard} enhanced status {enhanced}", 208, 4);
                }
                else
                {
                    // Any ServerType other than the three names checked falls through this else,
                    // leaving licensesysteminfo, the counters and enhanced untouched and httperror
                    // true.
                    if (string.Compare(Environment, "Cloud", true) == 0)
                    {
                        licensesysteminfo = 3;
                        httperror = false;
                        foreach (Dictionary<string, object> item in tempdata["UserAddOnFeatureLicenses"]) // 1. Phase Check if any license is used -> Restcall Solution (Mini)
                        {
                            FeatureID = "";
                            amount = 0;
                            foreach (KeyValuePair<string, object> keyValuePair in item)
                            {
                                if (string.Compare(keyValuePair.Key, "FeatureId", true) == 0)
                                    FeatureID = (string)keyValuePair.Value;

                                if (string.Compare(keyValuePair.Key, "Amount", true) == 0)
                                {
                                    try
                                    {
                                        amount = Convert.ToInt32(keyValuePair.Value);
                                    }
                                    catch (Exception ex)
                                    {
                                    }
                                }
                            }
                            // The user add-on list uses different identifiers for standard and
                            // enhanced than the tenant list, while the supervisor identifier is
                            // the same in both.
                            if (string.Compare(FeatureID, "f8e55659-4c00-11d3-80bc-00105a653379", true) == 0)
                            {
                                licensenumberstandard = amount;
                            }
                            if (string.Compare(FeatureID, "f8e5565a-4c00-11d3-80bc-00105a653379", true) == 0)
                            {
                                licensenumberenhanced = amount;
                            }
                            if (string.Compare(FeatureID, "f8e5567c-4c00-11d3-80bc-00105a653379", true) == 0)
                            {
                                licensenumbersupervisor = amount;
                            }
                            if (licensenumberenhanced > 0 && licensenumberstandard <= 0)
                            {
                                enhanced = true;
                            }
                            else
                            {
                                enhanced = false;
                            }
                        }
                        global_log_to_file(callingmodule, $"Cloud enhanced {licensenumberenhanced} normal {licensenumberstandard} enhanced status {enhanced} after phase 1", 208, 4);

                        // Phase 2 runs only when all three counters are 0 after phase 1. That also
                        // covers counters that were 0 on entry with no matching add-on entry. It
                        // applies the same tenant identifiers as the licensed branch.
                        if (licensenumberenhanced == 0 && licensenumberstandard == 0 && licensenumbersupervisor == 0)
                        {
                            foreach (Dictionary<string, object> item in tempdata["TenantFeatureLicenses"]) // 2. Phase Check all possible licenses from Flex in SwyxON
                            {
                                FeatureID = "";
                                amount = 0;
                                foreach (KeyValuePair<string, object> keyValuePair in item)
                                {
                                    if (string.Compare(keyValuePair.Key, "FeatureId", true) == 0)
                                        FeatureID = (string)keyValuePair.Value;

                                    if (string.Compare(keyValuePair.Key, "Amount", true) == 0)
                                    {
                                        try
                                        {
                                            amount = Convert.ToInt32(keyValuePair.Value);
                                        }
                                        catch (Exception ex)
                                        {
                                        }
                                    }
                                }
                                if (string.Compare(FeatureID, "f8e55657-4c00-11d3-80bc-00105a653379", true) == 0)
                                {
                                    licensenumberstandard = amount;
                                }
                                if (string.Compare(FeatureID, "f8e55658-4c00-11d3-80bc-00105a653379", true) == 0)
                                {
                                    licensenumberenhanced = amount;
                                }                              
                                if (string.Compare(FeatureID, "f8e5567c-4c00-11d3-80bc-00105a653379", true) == 0)
                                {
                                    licensenumbersupervisor = amount;
                                }
                                if (licensenumberenhanced > 0 && licensenumberstandard <=0)
                                {
                                    enhanced = true;
                                }
                                else
                                {
                                    enhanced = false;
                                }
                            }
                        }


                        global_log_to_file(callingmodule, $"Cloud enhanced {licensenumberenhanced} normal {licensenumberstandard} enhanced status {enhanced} after phase 2 (Flex in SwyxON).", 208, 4);
                    }
                }
            }

            else
            {
                // Logged when the third attempt also failed. In that case the counters are
                // unchanged and httperror stays true.
                global_log_to_file(callingmodule, $"Call to license info not succeeded", 44208, 0);
            }
            // Logged for both outcomes once a token had been obtained, so it shows whatever counts
            // the ref parameters now hold.
            global_log_to_file(callingmodule, $"Ending do_mrr_sdc_check enhanced {licensenumberenhanced} normal {licensenumberstandard} enhanced status {enhanced}", 1208, 4);

        }
        return 0;
    }


    /// <summary>
    /// Clears accesstoken first and sets it only when the refresh call answers OK, so any failure
    /// leaves it empty. Every exception, including the WebException that GetResponse throws for
    /// error statuses, is logged and swallowed. The caller learns the outcome only from
    /// accesstoken.
    /// </summary>
    public static void get_accesstoken_by_refresh(string callingmodule, SWConfigDataClientLib.LibManager libManager, ref string accesstoken, bool licenseuser, int calling)   // Aufruf mit RefreshToken von Datenbank wenn etwas nicht stimmt.
    {
        global_log_to_file(callingmodule, $"get_accesstoken_by_refresh", 772, 4);
        try
        {
            accesstoken = String.Empty;
            Licenseinfo refreshedtoken;
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            string uriString = String.Format("{0}refreshtoken", get_registry_swyxapiendpoint(callingmodule));
            global_log_to_file(callingmodule, $"get_accesstoken_by_refresh with {uriString}", 772, 4);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uriString);

            string refreshtoken = String.Empty;

            request.ContentType = "application/json";
            request.Method = "POST";

            // The stored refresh token is fetched before the request stream is opened, because it
            // forms the whole request body.
            get_refreshtoken_from_database(callingmodule, ref refreshtoken, licenseuser);

            using (var streamWriter = new StreamWriter(request.GetRequestStream()))
            {
                // The body is the token as a JSON string literal: a token abc is sent as "abc",
                // quotes included.
                streamWriter.Write(String.Format(@"""{0}""", refreshtoken));
                streamWriter.Flush();
                streamWriter.Close();
            }
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            try
            {
                string result;
                using (var streamReader = new StreamReader(response.GetResponseStream()))
                {
                    result = streamReader.ReadToEnd();
                    streamReader.Close();
                    // The reply is deserialized before the status is checked. Licenseinfo supplies
                    // the AccessToken and RefreshToken read below.
                    refreshedtoken = serializer.Deserialize<Licenseinfo>(result);
                }
                global_log_to_file(callingmodule, $"Response is {response.StatusCode}", 773, 4);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    accesstoken = refreshedtoken.AccessToken;
                    refreshtoken = refreshedtoken.RefreshToken;
                    // Both tokens from the reply are stored, so the next refresh reads the refresh
                    // token issued here. The calling value is passed through unchanged.
                    save_swyxtokens_to_database(callingmodule, accesstoken, refreshtoken, 1, licenseuser, calling);
                }
            }
            finally
            {
                // Runs even when reading or deserializing throws, so the response is disposed
                // before the outer catch logs the error.
                if (response != null) ((IDisposable)response).Dispose();
            }
        }
        catch (Exception ex)
        {
            global_log_to_file(callingmodule, $"Error  in get_accesstoken_by_refresh:  {ex.Message}", 443, 0);
        }
    }
}
