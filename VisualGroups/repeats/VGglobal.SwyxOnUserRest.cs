/*
 * Gets a login token from the PBX REST service, creates a dedicated service account, and pushes
 * script and sound files from the local installation folder to a user on the server.
 * get_accesstoken_for_swyxon_and_onetimeuse posts credentials and hands back a bearer token.
 * create_swyxuser_and_swyxpassword_for_swyxon_with_rest first reads profile and location IDs
 * through the config library, then gets that token and posts a hand-built JSON user record.
 * uploadfiles_static and uploadsoundfiles_static both find their source folder through
 * get_registry_installationpath_static. uploadfiles_static also reads and writes flag rows in a
 * settings table, and these decide which folder is used and which older server files are deleted
 * first.
 */
using System;
using System.IO;
using System.Net;
using System.Web.Script.Serialization;
using Proxies = SWConfigDataClientLib.Proxies;

public partial class VGglobal {
  /// <summary>
  /// Returns 0 whenever no exception escapes, even when the token stays empty. It returns -2 only
  /// for a connection failure and -3 for any non-web exception, while other web errors such as a
  /// rejected login also leave 0. Callers must therefore test the token, not the return value.
  /// </summary>
  static int get_accesstoken_for_swyxon_and_onetimeuse(string callingmodule, string loginusername, string loginpassword, out string accesstoken)
  {
   
   
    global_log_to_file(callingmodule, string.Format("get_accesstoken_for_swyxon_and_onetimeuse",
                                                     new object[] { }), 772, ConfigLib.Appsettings.Logging.Default.EventLevel);

    // Set before the try so that every exit path, including both catch blocks, leaves the out
    // parameter as an empty string rather than unassigned.
    accesstoken = string.Empty;

    VGglobal.Licenseinfo loginresponseinfo;
    System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
    string loginrequest = string.Format("{0}login", get_registry_swyxapiendpoint(callingmodule));
    global_log_to_file(callingmodule, string.Format("get_accesstoken_for_swyxon_and_onetimeuse: {0}",
                                                     loginrequest), 772, ConfigLib.Appsettings.Logging.Default.EventLevel);
    int retval = 0;
    try
    {
      global_log_to_file(callingmodule, string.Format("get_accesstoken_for_swyxon_and_onetimeuse: X{0}X", loginusername), 9775, ConfigLib.Appsettings.Logging.Default.EventLevel);
      string userdomain = get_registry_swyxapiuserdomain(callingmodule, false);
      if (userdomain.Trim().Length > 0 && loginusername.IndexOf("@") < 0)
      {
        if (userdomain.StartsWith("@"))
          loginusername += userdomain;
        else
          loginusername = loginusername + "@" + userdomain;

      }

      global_log_to_file(callingmodule, string.Format("get_accesstoken_for_swyxon_and_onetimeuse: after userdomaincheck X{0}X", loginusername), 9775, ConfigLib.Appsettings.Logging.Default.EventLevel);

      // HttpWebRequest.GetResponse throws a WebException for non-success status codes, so a
      // refused login lands in the WebException catch below rather than reaching the status check.
      System.Net.HttpWebRequest requestuserlogin = (System.Net.HttpWebRequest)WebRequest.Create(loginrequest);
      requestuserlogin.ContentType = "application/json";
      requestuserlogin.Method = "POST";

      // write login credentials to login REST request using JSON format. No need to investigate the 401 exception
      using (var streamWriter = new StreamWriter(requestuserlogin.GetRequestStream()))
      {
        // JavaScriptSerializer turns the anonymous object into {"UserName":...,"Password":...} and
        // escapes quotes or backslashes in either value.
        string json1 = serializer.Serialize(new
        {
          UserName = loginusername,
          Password = loginpassword
        });


        // The body must be fully written and the request stream closed before GetResponse is
        // called, otherwise the request cannot be sent.
        streamWriter.Write(json1);
        streamWriter.Flush();
        streamWriter.Close();
      }

      using (var httpResponselogin = (System.Net.HttpWebResponse)requestuserlogin.GetResponse())
      {
        using (var streamReaderlogin = new StreamReader(httpResponselogin.GetResponseStream()))
        {
          string textfromswyx = streamReaderlogin.ReadToEnd();

          streamReaderlogin.Close();

          // Parse using strongly typed deserializer
          JavaScriptSerializer deserializer = new JavaScriptSerializer();
          // Parsing happens before the status check, so a body that does not fit Licenseinfo
          // throws here and ends in the generic catch with -3. Only AccessToken is read from the
          // result.
          loginresponseinfo = deserializer.Deserialize<VGglobal.Licenseinfo>(textfromswyx);



        }
        global_log_to_file(callingmodule, string.Format("get_accesstoken_for_swyxon_and_onetimeuse: Response is {0}",
                                                        httpResponselogin.StatusCode), 773, ConfigLib.Appsettings.Logging.Default.EventLevel);
        // Only an exact 200 OK copies the token. Any other status that does not throw leaves it
        // empty.
        if (httpResponselogin.StatusCode == System.Net.HttpStatusCode.OK)
        {

          accesstoken = loginresponseinfo.AccessToken;
        }
      }
    }
    // catch connect failure->SWYX is probably not online
    catch (WebException wex)
    {
      string wresulterrmsg = string.Format("WebException error in get_accesstoken_for_swyxon_and_onetimeuse: {0}, webstatus {1}",
                                           wex.Message, wex.Status);
      global_log_to_file(callingmodule, wresulterrmsg, 443, EventLogLevel.Error);

      // Timeouts, name-resolution failures and protocol errors such as 401 do not match this test
      // and keep the return value at 0.
      if (wex.Status == WebExceptionStatus.ConnectFailure)
        retval = -2;


    }

    catch (Exception ex)
    {
      string wresulterrmsg = string.Format("Exception error in get_accesstoken_for_swyxon_and_onetimeuse: {0}",
                                     ex.Message);
      global_log_to_file(callingmodule, wresulterrmsg, 444, EventLogLevel.Error);

      retval = -3;
    }
    return retval;


  }

  /// <summary>
  /// Masks the password before the JSON is logged. It finds the first "\"Password\":" key and the
  /// next newline after it, then replaces that whole line. For example,
  /// "\"Password\":\"abc\",\n\"Change..." becomes "\"Password\": \"******\",\n\"Change...". This
  /// relies on the one-field-per-line layout built in the user-creation method. If the key or the
  /// newline is not found, the input comes back unchanged.
  /// </summary>
  static string filteroutpassword(string jsonstring)
  {
    // filter out password

    int ps = jsonstring.IndexOf("\"Password\":");
    int pe = -1;
    if (ps >= 0)
      pe = jsonstring.IndexOf("\n", ps);

    if (ps >= 0 && pe >= 0)
      return jsonstring.Substring(0, ps) + "\"Password\": \"******\",\n" + jsonstring.Substring(pe + 1);

    else
      return jsonstring;


  }

  /// <summary>
  /// Returns true only when a token was obtained and the user POST answered 201 Created. If no
  /// admin or feature profile can be resolved, it returns false before any REST call. licenseuser
  /// selects between the two account names and password patterns. The ref userid is set to 0 inside
  /// the config block.
  /// </summary>
  static bool create_swyxuser_and_swyxpassword_for_swyxon_with_rest(string callingmodule, ref int userid, string loginusername,
                                                          string loginpassword, bool licenseuser)
  {


    global_log_to_file(callingmodule, string.Format("create_swyxuser_and_swyxpassword_for_swyxon_with_rest",
                                                        new object[] { }), 772, ConfigLib.Appsettings.Logging.Default.EventLevel);

    bool retval = false;
    string warningstring = string.Empty;
    int ret1 = 0;
    string vgusername = "VG_License_user";
    System.Web.Script.Serialization.JavaScriptSerializer serializerx = new System.Web.Script.Serialization.JavaScriptSerializer();
    string accesstoken;
    string jsonstring = string.Empty;
    int adminprofileid = 0;
    int locationid = 0;
    int adminprofileandcallingright = 0;
    int calling_rights_id = 0;
    int onlycallpermittedFeatureProfileID = 0;
    // Four bytes from the cryptographic RNG become a uint in 0..4294967295. In the template, {0}
    // takes that number, {1} the current minute and {2} the day of the year, so each call produces
    // a different password.
    byte[] randombytes = new byte[4];
    using (System.Security.Cryptography.RNGCryptoServiceProvider rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
      rng.GetBytes(randombytes);
    uint randompart = BitConverter.ToUInt32(randombytes, 0);
    string password = string.Format("{0}Tr#LM{2}765!@!_{1}_ABg", randompart, DateTime.Now.Minute, DateTime.Now.DayOfYear);

    // The status account uses its own name and a second password template, filled with the same
    // three values in the same slots.
    if (licenseuser == false)
    {
      vgusername = "VG_Status_user";
      password = string.Format("RyU{0}Qr#LYY{2}665!@!_{1}_ccH", randompart, DateTime.Now.Minute, DateTime.Now.DayOfYear);
    }


    // The LibManager is disposed when this block ends, so every ID must be read here, before the
    // REST calls further down.
    using (SWConfigDataClientLib.LibManager libr = new SWConfigDataClientLib.LibManager())
    {
      Proxies.GlobalConfig.GlobalConfigItems globalconfigitems;

      userid = 0;

      // The caller's credentials authenticate against the admin service URL read from the
      // registry. The same credentials are reused later for the REST login.
      libr.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.Password;
      libr.WSBaseUrl = get_registry_swyxadmin("admin"); //ex. @"http://127.0.0.1/SWYS/Swyxware/Services/Ipphoneservices";
      libr.Username = loginusername;
      libr.Password = loginpassword;


      Proxies.Admin.AdminProfilePrimaryCollection foundAdminprofiles = libr.GetAdminFacade().GetAdminProfilesView();





      // Only the status account takes this path. A profile named IpPbxUser wins and stops the
      // loop, while "none" is taken only while nothing has been chosen yet. For example, the order
      // none(5), IpPbxUser(9) gives 9, and a lone none(5) gives 5.
      if (licenseuser == false)
      {
        foreach (Proxies.Admin.AdminProfileEntry thisone in foundAdminprofiles)
        {
          if (string.Compare(thisone.Name, "IpPbxUser", StringComparison.InvariantCultureIgnoreCase) == 0)
          {
            adminprofileid = thisone.AdminProfileID;
            break;
          }

          else if (adminprofileid == 0 && string.Compare(thisone.Name, "none", StringComparison.InvariantCultureIgnoreCase) == 0)
          {
            adminprofileid = thisone.AdminProfileID;

          }



        }

      }

      // as fallback use a normal admin profile: User Administrator, else Customer Administrator
      if (adminprofileid == 0)
      {
        // The license account always reaches this loop because its ID is still 0. Customer
        // Administrator does not stop the loop but User Administrator does, so User Administrator
        // wins whenever both exist, in either order. adminprofileandcallingright is used only for
        // the log label below.
        foreach (Proxies.Admin.AdminProfileEntry thisone in foundAdminprofiles)
        {

          if (string.Compare(thisone.Name, "Customer Administrator", StringComparison.InvariantCultureIgnoreCase) == 0)
          {
            adminprofileid = thisone.AdminProfileID;
            adminprofileandcallingright = 1;
          }

          if (string.Compare(thisone.Name, "User Administrator", StringComparison.InvariantCultureIgnoreCase) == 0)
          {
            adminprofileid = thisone.AdminProfileID;
            adminprofileandcallingright = 2;
            break;
          }

        }
      }

      globalconfigitems = libr.GetGlobalConfigItems();
      // DefautLocationID is the library's own property name and supplies the location sent in the
      // user record.
      locationid = globalconfigitems.DefautLocationID;

      // If the AllCallsId item is missing, the default -1 is returned and is sent unchanged as
      // CallingRightsId.
      calling_rights_id = globalconfigitems.ReadGlobalConfigIntItem("Setup", "AccessProfile", "AllCallsId", -1);




      int id1 = 0;
      int id2 = 0;
      int id3 = 0;

      // The helper fills three feature-profile IDs by ref, and only the third is used. A negative
      // return or a third ID of 0 ends the method with false, and LibManager is still disposed
      // because the return happens inside the using.
      if (GetSmartGroupFeatureProfileIDs_static(callingmodule, libr, ref id1, ref id2, ref id3, ref warningstring) < 0)
      {
        global_log_to_file(callingmodule, string.Format("GetSmartGroupFeatureProfileIDs from  create_swyxuser_and_swyxpassword_for_swyxon_with_rest for name {0} returned {1}", "VG_License_user", warningstring), 72, EventLogLevel.Error);
        return retval;
      }
      onlycallpermittedFeatureProfileID = id3;
      if (onlycallpermittedFeatureProfileID == 0)
      {
        global_log_to_file(callingmodule, string.Format("GetSmartGroupFeatureProfileIDs from  create_swyxuser_and_swyxpassword_for_swyxon_with_rest for name {0} could not find \"Deactivated\" featureprofile ", "VG_License_user"), 72, EventLogLevel.Error);
        return retval;
      }

    }

    global_log_to_file(callingmodule,
    string.Format("create_swyxuser_and_swyxpassword_for_swyxon_with_rest with following id values: LocationID {0} adminProfileID {1} ({2})  CallingRightsProfileId {3} FeatureProfileID {4}",
                 locationid, adminprofileid, adminprofileandcallingright == 2 ? "User Administrator" : adminprofileandcallingright == 1 ? "Customer Administrator" : "Not found", calling_rights_id, onlycallpermittedFeatureProfileID),
     9000, ConfigLib.Appsettings.Logging.Default.EventLevel);




    // The return code is ignored. An empty token is the only signal checked, and it skips the
    // whole creation step.
    get_accesstoken_for_swyxon_and_onetimeuse(callingmodule, loginusername, loginpassword, out accesstoken);

    if (accesstoken != string.Empty)
    {
      string usercreationrequest = string.Empty;
      // A configured user domain selects the single-tenant path "tenant/users"; otherwise the
      // request goes to "tenants/1/users". Both are appended directly to the same endpoint prefix
      // used for login.
      if (get_registry_swyxapiuserdomain(callingmodule, false) != string.Empty)
        usercreationrequest = string.Format("{0}tenant/users", get_registry_swyxapiendpoint(callingmodule));
      else
        usercreationrequest = string.Format("{0}tenants/1/users", get_registry_swyxapiendpoint(callingmodule));


      global_log_to_file(callingmodule, string.Format("Going to restservice via {0}", usercreationrequest),
                         37777, ConfigLib.Appsettings.Logging.Default.EventLevel);




      var requestTenantuserCreation = (HttpWebRequest)WebRequest.Create(usercreationrequest);


      requestTenantuserCreation.ContentType = "application/json";
      requestTenantuserCreation.Method = "POST";

      // inject access token into request header
      requestTenantuserCreation.Headers.Add(string.Format("Authorization: bearer {0}", accesstoken));



      // write Tenant Users info  to  REST request using JSON format. 

      using (var streamWriter = new StreamWriter(requestTenantuserCreation.GetRequestStream()))
      {
        // The body is assembled by hand with exactly one field per line. filteroutpassword depends
        // on this, because the Password line must end in a newline to be masked in the log.
        // Numeric IDs are inserted as raw numbers, and the name and password are placed between
        // quotes.
        jsonstring = " ";
        jsonstring += "{\n";
        jsonstring += string.Format("\"LocationId\":{0},\n", locationid);
        jsonstring += string.Format("\"CallingRightsId\":{0},\n", calling_rights_id);
        jsonstring += string.Format(" \"FeatureProfileId\":{0},\n", onlycallpermittedFeatureProfileID);
        jsonstring += string.Format("\"AdminProfileId\":{0},\n", adminprofileid);
        jsonstring += string.Format("\"Name\":\"{0}\",\n", vgusername);
        jsonstring += "\"Comment\":\"Automatically created VisualGroups account\",\n";
        jsonstring += "\"InternalNumber\":null,\n";
        jsonstring += "\"PublicNumber\":null,\n";
        jsonstring += "\"Email\":null,\n";
        jsonstring += "\"IpPbxLoginCredentials\":{\n";
        jsonstring += "\"WindowsLoginAllowed\":false,\n";
        jsonstring += "\"IpPbxLoginAllowed\":true,\n";
        jsonstring += string.Format("\"Login\":\"{0}\",\n", vgusername);
        jsonstring += string.Format("\"Password\":\"{0}\",\n", password);
        jsonstring += "\"ChangePasswordOnFirstLogin\":false\n";
        jsonstring += "},\n";
        jsonstring += "\"AddCertifiedPhone\":false,\n";
        jsonstring += "\"Enabled\":true,\n";
        jsonstring += "\"IsLocked\":false,\n";
        jsonstring += "\"TemplateUserId\":0,\n";
        jsonstring += "\"HideInternalNumber\":true,\n";
        jsonstring += "\"SendWelcomeEmail\":false\n";
        jsonstring += "}\n";
        // Only the logged copy is masked. The stream below receives the unmasked string containing
        // the real password.
        global_log_to_file(callingmodule, filteroutpassword(jsonstring),
                           7777, ConfigLib.Appsettings.Logging.Default.EventLevel);
        global_log_to_file(callingmodule, string.Format("after json"), 7777, ConfigLib.Appsettings.Logging.Default.EventLevel);
        streamWriter.Write(jsonstring);
        streamWriter.Flush();
        streamWriter.Close();
      }

      // This method has no try block, so a WebException from a non-success status here, or any
      // exception from the config calls above, propagates to the caller instead of producing
      // false.
      using (var httpResponseCreateUser = (System.Net.HttpWebResponse)requestTenantuserCreation.GetResponse())
      {
        string textfromswyx;
        using (var streamReader = new StreamReader(httpResponseCreateUser.GetResponseStream()))
        {
          textfromswyx = streamReader.ReadToEnd();

          streamReader.Close();
        }
        global_log_to_file(callingmodule, string.Format("Response is {0} and json = {1}",
                                                        httpResponseCreateUser.StatusCode, textfromswyx), 773, ConfigLib.Appsettings.Logging.Default.EventLevel);
        // The 201 body is expected to be a bare number such as "42", which Convert.ToInt32 turns
        // into the new user's ID. A non-numeric body throws and propagates. The ID, account name,
        // generated password and licenseuser flag are then handed to write_swyx_userinfo.
        if (httpResponseCreateUser.StatusCode == System.Net.HttpStatusCode.Created)
        {


          ret1 = 0;
          write_swyx_userinfo(callingmodule, Convert.ToInt32(textfromswyx), vgusername, password, licenseuser);


        }
        else
          ret1 = -4;
      }
    }

    global_log_to_file(callingmodule, string.Format("Returning from create_swyx_queueuser: {0}", ret1), 83, ConfigLib.Appsettings.Logging.Default.EventLevel);

    // ret1 starts at 0 and stays 0 when no token was obtained, so the empty-token test is what
    // turns that case into false.
    if (ret1 < 0 || accesstoken == string.Empty)
      retval = false;

    else
      retval = true;

    return retval;

  }

  /// <summary>
  /// Returns 0 on success, and also when the installation path is empty. It returns -3 when
  /// curuserid is not positive or when any exception occurs, and fills errormessage only in the
  /// exception case. updatescriptversion is a by-value copy, so the changes made below affect only
  /// this call's upload filter.
  /// </summary>
  public static int uploadfiles_static(SWConfigDataClientLib.LibManager libManager, int curuserid, ref string errormessage, bool updatescriptversion)
  {

    int retval = 0;
    int posn;
    string theinstallationfilespath = string.Empty;
    bool swyxisluacompliant = false;
    int lua_ecrupdates_done = 0;
    int seentheadminupdatescript =0;



    try
    {

      // One connection stays open for the whole method because the Lua flag is read at the start
      // and the flag rows are written at the end over the same connection.
      using (System.Data.SqlClient.SqlConnection mycon = new System.Data.SqlClient.SqlConnection(get_registry_generalconnectionstring("admin")))
      {

        mycon.Open();



        // Later code compares this count with 1 and with 0, so at most one Lua_ecrscripts row is
        // expected.
        string reg6 = string.Format("SELECT count(*) from [dbo].[svg_ta_globalsettings] where settingname = 'Lua_ecrscripts'");
        global_log_to_file("admin", reg6, 8888, ConfigLib.Appsettings.Logging.Default.EventLevel);
        using (System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand(reg6, mycon))
        {
          lua_ecrupdates_done = Convert.ToInt32(command.ExecuteScalar());

        }

        if (swyxwareluacompliant(libManager) == true)
        {
          swyxisluacompliant = true;

        }
        theinstallationfilespath = get_registry_installationpath_static();

        // Checked before anything is read from disk or the server, so a missing user never
        // triggers deletes or uploads.
        if (curuserid <= 0)
        {
          global_log_to_file("admin", string.Format("Not uploading files from map: {0}, because curuserid = {1}", theinstallationfilespath, curuserid),
          76, EventLogLevel.ControledError);
          return -3;

        }
        global_log_to_file("admin", string.Format("Upload files from map: {0}", theinstallationfilespath), 76, ConfigLib.Appsettings.Logging.Default.EventLevel);
        // If the registry lookup failed or returned nothing, the path is empty and the method
        // skips every file step and returns 0.
        if (theinstallationfilespath.Length > 0)
        {
          // Both forms end up the same: "C:\VG\" and "C:\VG" each become "C:\VG\Ecr".
          if (theinstallationfilespath.EndsWith("\\"))
            theinstallationfilespath += "Ecr";
          else
            theinstallationfilespath += "\\Ecr";
          if (curuserid <= 0)
          {
            global_log_to_file("admin", string.Format("Not uploading files (uploadfiles_static) from map: {0}, because curuserid = {1}", theinstallationfilespath, curuserid),
           76, EventLogLevel.ControledError);
            return -3;

          }

          // The Lua folder is chosen when the server reports Lua support now, or when the flag row
          // shows the Lua scripts were installed before. For example, "C:\VG\Ecr" becomes
          // "C:\VG\Ecr\Lua\Queue".
          if (swyxisluacompliant == true || lua_ecrupdates_done == 1)
          {
            //this is where we want to upload lua scripts
            theinstallationfilespath += "\\Lua\\Queue";

          }



          Proxies.Files.FilesFacade theFilesfacad = libManager.GetFilesFacade();

          // On a Lua-capable server, the presence of the old ruleVisualGroups.vbs decides the
          // cleanup. If it exists, the four older script files are deleted and every file is
          // uploaded. If it does not, the Lua queue scripts are deleted instead.
          if (swyxisluacompliant == true)
          {

            // The lookup is limited to local-scope files of this user. This block only records
            // that the file exists; the actual deletion happens in the next block.
            using (Proxies.Files.FileListPrimaryCollection foundedIPPbxFiles = theFilesfacad.GetFileList("ruleVisualGroups.vbs",
                                                                                                          Proxies.Files.FileScope.Local, curuserid, false))
            {
              if (foundedIPPbxFiles.Count > 0)
              {


                Proxies.Files.FileListEntry theFileListEntry = foundedIPPbxFiles[0];
                seentheadminupdatescript = 1;

                global_log_to_file("admin", string.Format("Removing  scriptfile: {0} for swyx userid {1}, nr {2}", "ruleVisualGroups.vbs", curuserid, foundedIPPbxFiles.Count),
                 771, ConfigLib.Appsettings.Logging.Default.EventLevel);
              }

            }
            if (seentheadminupdatescript==1)
            { try
              {
                // Each lookup deletes only the first match, entry [0], so a second file with the
                // same name would remain. Any failure here is logged and swallowed, and the upload
                // still runs.
                using (Proxies.Files.FileListPrimaryCollection foundedIPPbxFiles1 = theFilesfacad.GetFileList("callrouting.vbs",
                                                   Proxies.Files.FileScope.Local, curuserid, false))
                {
                  // start removing all vbs files 
                  if (foundedIPPbxFiles1.Count > 0)
                  {


                    Proxies.Files.FileListEntry theFileListEntry = foundedIPPbxFiles1[0];




                    theFilesfacad.DeleteIpPbxFile(theFileListEntry.FileID);
                    global_log_to_file("admin", string.Format("Removing scriptfile: {0} for swyx userid {1}, nr {2}", theFileListEntry.Name, curuserid, foundedIPPbxFiles1.Count),
                     772, ConfigLib.Appsettings.Logging.Default.EventLevel);
                  }

                }

                using (Proxies.Files.FileListPrimaryCollection foundedIPPbxFiles1 = theFilesfacad.GetFileList("ruleVisualGroups.vbs",
                                                  Proxies.Files.FileScope.Local, curuserid, false))
                {
                  if (foundedIPPbxFiles1.Count > 0)
                  {


                    Proxies.Files.FileListEntry theFileListEntry = foundedIPPbxFiles1[0];




                    theFilesfacad.DeleteIpPbxFile(theFileListEntry.FileID);
                    global_log_to_file("admin", string.Format("Removing scriptfile: {0} for swyx userid {1}, nr {2}", theFileListEntry.Name, curuserid, foundedIPPbxFiles1.Count),
                     773, ConfigLib.Appsettings.Logging.Default.EventLevel);
                  }

                }

                using (Proxies.Files.FileListPrimaryCollection foundedIPPbxFiles1 = theFilesfacad.GetFileList("ruleVisualGroups.rse",
                                                  Proxies.Files.FileScope.Local, curuserid, false))
                {
                  if (foundedIPPbxFiles1.Count > 0)
                  {


                    Proxies.Files.FileListEntry theFileListEntry = foundedIPPbxFiles1[0];




                    theFilesfacad.DeleteIpPbxFile(theFileListEntry.FileID);
                    global_log_to_file("admin", string.Format("Removing scriptfile: {0} for swyx userid {1}, nr {2}", theFileListEntry.Name, curuserid, foundedIPPbxFiles1.Count),
                     774, ConfigLib.Appsettings.Logging.Default.EventLevel);
                  }

                }
                using (Proxies.Files.FileListPrimaryCollection foundedIPPbxFiles1 = theFilesfacad.GetFileList("user_book.srb",
                                    Proxies.Files.FileScope.Local, curuserid, false))
                {
                  if (foundedIPPbxFiles1.Count > 0)
                  {


                    Proxies.Files.FileListEntry theFileListEntry = foundedIPPbxFiles1[0];




                    theFilesfacad.DeleteIpPbxFile(theFileListEntry.FileID);
                    global_log_to_file("admin", string.Format("Removing scriptfile: {0} for swyx userid {1}, nr {2}", theFileListEntry.Name, curuserid, foundedIPPbxFiles1.Count),
                     77, ConfigLib.Appsettings.Logging.Default.EventLevel);
                  }
                }
              }
              
                   catch (System.Exception whatever)
              {
                global_log_to_file("admin", string.Format("Error in removing vbs {0}",
                                                                 whatever.Message), 78, EventLogLevel.Error);
              }
            
            }
            else
            {
              try
              {
                // Finding either Lua queue script sets updatescriptversion to false, which makes
                // the loop below upload every file in the folder rather than only the named rule
                // files.
                using (Proxies.Files.FileListPrimaryCollection foundedIPPbxFiles1 = theFilesfacad.GetFileList("ruleVisualGroupsQueue.lua",
                                                      Proxies.Files.FileScope.Local, curuserid, false))
                {

                  if (foundedIPPbxFiles1.Count > 0)
                  {

                    Proxies.Files.FileListEntry theFileListEntry = foundedIPPbxFiles1[0];

                    updatescriptversion = false;
                    theFilesfacad.DeleteIpPbxFile(theFileListEntry.FileID);
                    global_log_to_file("admin", string.Format("Removing : {0} for swyx userid {1}", theFileListEntry.Name, curuserid),
                     77, ConfigLib.Appsettings.Logging.Default.EventLevel);
                  }

                }

                using (Proxies.Files.FileListPrimaryCollection foundedIPPbxFiles1 = theFilesfacad.GetFileList("ruleVisualGroupsQueue.rse",
                                                     Proxies.Files.FileScope.Local, curuserid, false))
                {

                  if (foundedIPPbxFiles1.Count > 0)
                  {

                    updatescriptversion = false;
                    Proxies.Files.FileListEntry theFileListEntry = foundedIPPbxFiles1[0];

                    theFilesfacad.DeleteIpPbxFile(theFileListEntry.FileID);
                    global_log_to_file("admin", string.Format("Removing : {0} for swyx userid {1}",  theFileListEntry.Name, curuserid),
                     77, ConfigLib.Appsettings.Logging.Default.EventLevel);
                  }



                }


              }
              catch (System.Exception whatever)
              {
                global_log_to_file("admin", string.Format("Error in removing old lua {0}",
                                                                whatever.Message), 78, EventLogLevel.Error);
              }
            }

          }


          global_log_to_file("admin", string.Format("Upload files from installation map: {0}", theinstallationfilespath), 77, ConfigLib.Appsettings.Logging.Default.EventLevel);
          // Only top-level files are enumerated. A missing folder throws
          // DirectoryNotFoundException, which the outer catch turns into -3.
          foreach (string filePath in System.IO.Directory.EnumerateFiles(theinstallationfilespath))
          {
            global_log_to_file("admin", string.Format("Trying to upload file {0}", filePath), 78, ConfigLib.Appsettings.Logging.Default.EventLevel);
            // The name is everything after the last backslash: "C:\VG\Ecr\Lua\Queue\a.lua" gives
            // "a.lua", which is also the name stored on the server.
            posn = filePath.LastIndexOf("\\") + 1;

            // Every file is uploaded when old scripts were removed or updatescriptversion is
            // false. Otherwise only files named ruleVisualgroups.rse, .vbs or .lua, ignoring case,
            // are uploaded. For example, with updatescriptversion true and no old files found,
            // "a.lua" is skipped.
            if (seentheadminupdatescript == 1 || updatescriptversion == false || string.Compare(filePath.Substring(posn), "ruleVisualgroups.rse", true) == 0 || string.Compare(filePath.Substring(posn), "ruleVisualgroups.vbs", true) == 0 || string.Compare(filePath.Substring(posn), "ruleVisualgroups.lua", true) == 0)
            {
              global_log_to_file("admin", string.Format("Actually trying to upload file in static {0}", filePath), 78, ConfigLib.Appsettings.Logging.Default.EventLevel);
              byte[] thefilecontent = File.ReadAllBytes(filePath);

              // Uses the same test as the folder choice, so files from the Lua folder are stored
              // as Lua scripts and files from the plain Ecr folder as other PBX files.
              if (swyxisluacompliant == true || lua_ecrupdates_done == 1)
                theFilesfacad.AddIpPbxFile(filePath.Substring(posn), Proxies.Files.FileScope.Local, Proxies.Files.PreDefinedFileCategory.LuaScript, curuserid,
                                                       false, false, "scripting file 2.0.0.14", false, false, "", thefilecontent, true);
              else
                theFilesfacad.AddIpPbxFile(filePath.Substring(posn), Proxies.Files.FileScope.Local, Proxies.Files.PreDefinedFileCategory.OtherIppbxFile, curuserid,
                                                       false, false, "scripting file 1.16", false, false, "", thefilecontent, true);

            }

          }
          // This runs only on the first Lua upload. The inserted row makes later runs count 1 and
          // keep using the Lua folder even if the capability check does not pass then.
          if (swyxisluacompliant == true  && lua_ecrupdates_done == 0)
          {
             
            DateTime noww = DateTime.Now;
            //lets remember that we have done lua ecr updates 

            reg6 = string.Format("insert into [dbo].[svg_ta_globalsettings] ([settingvalue],[settingname]) VALUES ('{0}-{1:00}-{2:00} {3:00}-{4:00}-{5:00}','Lua_ecrscripts')", noww.Year, noww.Month, noww.Day, noww.Hour, noww.Minute, noww.Second);
            global_log_to_file("admin", reg6, 8888, ConfigLib.Appsettings.Logging.Default.EventLevel);
            using (System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand(reg6, mycon))
            {
              command.ExecuteNonQuery();

            }




            // seentheadminupdatescript is reused here as a row count. The upload loop has already
            // finished, so this no longer affects which files were sent.
            reg6 = string.Format("select count(*) from  [dbo].[svg_ta_globalsettings] where [settingname] = 'vg_login_user_updatescript'");
            using (System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand(reg6, mycon))
            {
              seentheadminupdatescript = Convert.ToInt32(command.ExecuteScalar());
            }
            // In both cases the end state is exactly one vg_login_user_updatescript row whose
            // value is null.
            if (seentheadminupdatescript == 0)
              //this is no problem, just mean it has never been uppdated, which will  be done next as we read vg_login_user_updatescript if there is no value
              reg6 = string.Format("insert into [dbo].[svg_ta_globalsettings] ([settingvalue],[settingname]) VALUES (Null ,'vg_login_user_updatescript')");
            else
              reg6 = string.Format("update [dbo].[svg_ta_globalsettings] set [settingvalue] = null where [settingname] = 'vg_login_user_updatescript'");



            using (System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand(reg6, mycon))
            {
              command.ExecuteNonQuery();

            }

          }
        }
      }
    }



    catch (Exception ex)
    {
      // Any exception from SQL, the registry-derived path, file reads or the files facade ends
      // here. Deletions and uploads done before the failure are not undone.
      errormessage = string.Format("Error in uploadfiles: {0}.",

            ex.Message);
      global_log_to_file("admin", errormessage, 79, EventLogLevel.Error);
      retval = -3;
    }
    return retval;
  }

  /// <summary>
  /// Returns the installationpath value, or an empty string on any failure. A missing subkey makes
  /// OpenSubKey return null, and the resulting NullReferenceException is caught and logged. retval
  /// only holds the log text and is never returned.
  /// </summary>
  static string get_registry_installationpath_static()
  {
    string retval;
    string thedata = string.Empty;
    try
    {
      //Get the storage Path where the files are.
      Microsoft.Win32.RegistryKey rootkey = Microsoft.Win32.Registry.LocalMachine;
      Microsoft.Win32.RegistryKey thereg = rootkey.OpenSubKey(@"SOFTWARE\Swyx\VisualGroups", Microsoft.Win32.RegistryKeyPermissionCheck.ReadSubTree);

      // The default argument makes a missing value come back as an empty string instead of null.
      thedata = thereg.GetValue("installationpath", string.Empty).ToString();
      thereg.Close();
      rootkey.Close();
    }
    catch (Exception ex)
    {
      retval = string.Format("Error in getting registryvalue installationpath error {0}",
            ex.Message);
      global_log_to_file("admin", retval, 1039, EventLogLevel.Error);
    }
    return thedata;
  }

  /// <summary>
  /// Returns 0 at once when updatescriptversion is true, and also when the installation path is
  /// empty. It returns -3 when curuserid is not positive or any exception occurs. Errors are only
  /// logged, because errormessage is local here.
  /// </summary>
  public static int uploadsoundfiles_static(SWConfigDataClientLib.LibManager libManager, int curuserid,bool updatescriptversion,
           string sessionusername, string sessionpassword)
  {

    int retval = 0;
    int posn;
    string errormessage = string.Empty;
    string theinstallationfilespath = string.Empty;



    // Sound files are sent only on calls where the script version is not being updated, so a
    // script-only update never re-uploads them.
    if (updatescriptversion == true )
    { 
          return retval;

    }

    try
    {

      theinstallationfilespath = get_registry_installationpath_static();

      if (theinstallationfilespath.Length > 0)
      {
        // "C:\VG" and "C:\VG\" both become "C:\VG\Soundfiles".
        if (theinstallationfilespath.EndsWith("\\"))
          theinstallationfilespath += "Soundfiles";
        else
          theinstallationfilespath += "\\Soundfiles";

        // This check sits inside the non-empty-path branch, so with an empty path and an invalid
        // user the method still returns 0.
        if (curuserid <= 0)
        {
          global_log_to_file("admin", string.Format("Not uploading soundfiles (uploadsoundfiles_static) from map: {0}, because curuserid = {1}", theinstallationfilespath, curuserid),
         77, EventLogLevel.ControledError);
          return -3;

        }
        Proxies.Files.FilesFacade theFilesfacad = libManager.GetFilesFacade();




        // Unlike the script upload, there is no name filter and no prior deletion: every top-level
        // file in the folder is uploaded in the Sounds category under its bare file name.
        foreach (string filePath in System.IO.Directory.EnumerateFiles(theinstallationfilespath))
        {
          posn = filePath.LastIndexOf("\\") + 1;
          byte[] thefilecontent = File.ReadAllBytes(filePath);
            theFilesfacad.AddIpPbxFile(filePath.Substring(posn), Proxies.Files.FileScope.Local, Proxies.Files.PreDefinedFileCategory.Sounds, curuserid,
                                                  true, false, "soundfile", false, false, "", thefilecontent, true);



        }


      }
    }


    catch (Exception ex)
    {
      errormessage = string.Format("Error in uploading soundfiles: {0}.",

            ex.Message);
      global_log_to_file("admin", errormessage, 5521, EventLogLevel.Error);
      retval = -3;
    }
    return retval;


  }
}
