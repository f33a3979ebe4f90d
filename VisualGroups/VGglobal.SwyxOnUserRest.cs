/*
 * Provisions a dedicated PBX account for this application and installs its files on the PBX. The
 * account path first reads admin, calling-rights and feature profile IDs through a LibManager
 * session. It then logs in to the REST API for a bearer token, POSTs a hand-built JSON user, and
 * hands the new user's ID and generated password to write_swyx_userinfo. The upload path takes a
 * PBX user ID, reads the installation folder from the registry, removes older script files for
 * that user, uploads script and sound files, and records the first Lua upload in a settings table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Web;
using System.Web.Script.Serialization;
using System.Security.Principal;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

using SWConfigDataClientLib;
using SWConfigDataClientLib.Proxies;
using SWConfigDataClientLib.Proxies.Admin;
using SWConfigDataClientLib.Proxies.Files;
using SWConfigDataClientLib.Proxies.GlobalConfig;
using System.Data.SqlClient;
using System.Data;

public partial class VGglobal
{

	/// <summary>
	/// Logs in to the REST endpoint and returns the token through accesstoken, which stays empty
	/// unless the response is 200 OK. The return value is 0 on success and also on web errors other
	/// than a failed connection. A connection failure gives -2 and any other exception gives -3, so
	/// the shown caller tests the token rather than the return value.
	/// </summary>
	private static int get_accesstoken_for_swyxon_and_onetimeuse(string callingmodule, string loginusername, string loginpassword, out string accesstoken)
	{
		global_log_to_file(callingmodule, string.Format("get_accesstoken_for_swyxon_and_onetimeuse"), 772, 4);

		// The out parameter is assigned before the try, so it is set on every exit path, including
		// caught exceptions; the caller compares it with string.Empty.
		accesstoken = string.Empty;

		Licenseinfo info;
		JavaScriptSerializer jSerializer = new JavaScriptSerializer();

		// "login" is appended directly to the configured endpoint, so that endpoint has to end
		// with a slash for the URL to be well formed.
		string url = string.Format("{0}login", get_registry_swyxapiendpoint(callingmodule));
		global_log_to_file(callingmodule, string.Format("get_accesstoken_for_swyxon_and_onetimeuse: {0}", url), 772, 4);
		int returnvalue = 0;
		try
		{
			global_log_to_file(callingmodule, string.Format("get_accesstoken_for_swyxon_and_onetimeuse: X{0}X", loginusername), 9775, 4);
			string userdomain = get_registry_swyxapiuserdomain(callingmodule, false);
			// The configured domain is added only when one is set and the name has no "@" yet. For
			// example, name "vg" with domain "corp" becomes "vg@corp", and domain "@corp" gives
			// the same result without a doubled "@".
			if (userdomain.Trim().Length > 0 && loginusername.IndexOf("@") < 0)
			{
				if (userdomain.StartsWith("@"))
				{
					loginusername += userdomain;
				}
				else
				{
					loginusername += "@" + userdomain;
				}
			}
			global_log_to_file(callingmodule, string.Format("get_accesstoken_for_swyxon_and_onetimeuse: after userdomaincheck X{0}X", loginusername), 9775, 4);

			var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
			httpWebRequest.ContentType = "application/json";
			httpWebRequest.Method = "POST";

			using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
			{
				// Serializing an anonymous object lets JavaScriptSerializer escape both values as
				// JSON strings.
				string json = jSerializer.Serialize(new { Username = loginusername, Password = loginpassword });
				streamWriter.Write(json);
				streamWriter.Flush();
				streamWriter.Close();
			}


			// GetResponse throws a WebException for error statuses, so those end up in the catch
			// blocks rather than in the OK check below.
			using (var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse())
			{
				using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
				{
					var tempresult = streamReader.ReadToEnd();
					streamReader.Close();
					// The body is deserialized before the status is checked, so a body that cannot
					// be parsed ends in the general catch with -3.
					info = new JavaScriptSerializer().Deserialize<Licenseinfo>(tempresult);
				}
				global_log_to_file(callingmodule, string.Format("get_accesstoken_for_swyxon_and_onetimeuse: Response is {0}", httpResponse.StatusCode), 773, 4);
				if (httpResponse.StatusCode == HttpStatusCode.OK)
				{
					accesstoken = info.AccessToken;
				}
			}

		}
		catch (WebException wEx)
		{
			string message = string.Format("WebException error in get_accesstoken_for_swyxon_and_onetimeuse: {0}, webstatus {1}", wEx.Message, wEx.Status);
			global_log_to_file(callingmodule, message, 443);

			if (wEx.Status == WebExceptionStatus.ConnectFailure)
			{
				returnvalue = -2;
			}
		}
		catch (Exception ex)
		{
			string message = string.Format("Exception error in get_accesstoken_for_swyxon_and_onetimeuse: {0}", ex.Message);
			global_log_to_file(callingmodule, message, 444);
			returnvalue = -3;
		}

		return returnvalue;
	}

	/// <summary>
	/// Masks the password in hand-built, multi-line request JSON before it is logged. It finds the
	/// first "\"Password\":" and replaces everything from there through the next newline with a
	/// masked line ending in a comma. If either the key or a later newline is missing, the string
	/// is returned unchanged. This matches the user-creation body, where the password line ends
	/// with ",\n".
	/// </summary>
	private static string filteroutpassword(string jsonstring)
	{
		int indexpassword = jsonstring.IndexOf("\"Password\":");
		int afterindex = -1;
		if (indexpassword >= 0)
		{
			afterindex = jsonstring.IndexOf("\n", indexpassword);
		}
		if (indexpassword >= 0 && afterindex >= 0)
		{
			return jsonstring.Substring(0, indexpassword) + "\"Password\": \"******\",\n" + jsonstring.Substring(afterindex + 1);

		}
		else
			return jsonstring;
	}

	/// <summary>
	/// Turns four bytes from the cryptographic generator into one 32-bit unsigned value, so each
	/// number placed in a generated password is unpredictable.
	/// </summary>
	private static uint securerandomnumber()
	{
		byte[] randombytes = new byte[4];
		using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
		{
			rng.GetBytes(randombytes);
		}
		return BitConverter.ToUInt32(randombytes, 0);
	}


	/// <summary>
	/// Creates the license account (licenseuser true) or the status account and returns true only
	/// when the user POST answers 201 Created. Profile lookups use the caller's admin credentials
	/// through LibManager, and the REST login reuses the same credentials. The new user's ID goes
	/// to write_swyx_userinfo; userid is only reset to 0 here. Exceptions from the profile reads or
	/// the create request are not caught here and reach the caller.
	/// </summary>
	private static bool create_swyxuser_and_swyxpassword_for_swyxon_with_rest(string callingmodule, ref int userid, string loginusername, string loginpassword, bool licenseuser)
	{
		global_log_to_file(callingmodule, string.Format("create_swyxuser_and_swyxpassword_for_swyxon_with_rest"), 772, 4);


		bool returnvalue = false;
		string errormessage = string.Empty;
		int returnvaluequeue = 0;
		string userusername = "VG_License_user";
		string json;
		JavaScriptSerializer jSerializer = new JavaScriptSerializer();
		string accesstoken = string.Empty;
		int customeradminstance = 0;
		int locationid = 0;
		int iprofileid = 0;
		int featureprofileid = 0;
		int accessprofileid = 0;
		// Each call builds a fresh password from a fixed pattern with three random unsigned
		// integers inserted; the status account uses a different pattern.
		string password = string.Format("{0}Tr#LM{2}765!@!_{1}_ABg", securerandomnumber(), securerandomnumber(), securerandomnumber());
		if (!licenseuser)
		{
			userusername = "VG_Status_user";
			password = string.Format("RyU{0}Qr#LYY{2}665!@!_{1}_ccH", securerandomnumber(), securerandomnumber(), securerandomnumber());
		}
		// This session only reads profile and configuration IDs and is disposed before any REST
		// call is made.
		using (LibManager libManager = new LibManager())
		{
			userid = 0;
			libManager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.Windows;
			libManager.WSBaseUrl = get_registry_swyxadmin("admin");
			libManager.Username = loginusername;
			libManager.Password = loginpassword;

			SWConfigDataClientLib.Proxies.Admin.AdminProfilePrimaryCollection profiles = libManager.GetAdminFacade().GetAdminProfilesView();
			// For the status account, a profile named "IpPbxUser" is preferred and ends the loop.
			// A "none" profile seen earlier is kept as a fallback but is overwritten if IpPbxUser
			// appears later in the list.
			if (!licenseuser)
			{
				foreach (SWConfigDataClientLib.Proxies.Admin.AdminProfileEntry ape in profiles)
				{
					if (string.Compare(ape.Name, "IpPbxUser", StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						iprofileid = ape.AdminProfileID;
						break;
					}
					if (iprofileid == 0)
					{
						if (string.Compare(ape.Name, "none", StringComparison.InvariantCultureIgnoreCase) == 0)
						{
							iprofileid = ape.AdminProfileID;

						}
					}
				}
			}
			// Reached for the license account, or when neither status-account profile exists.
			// "User Administrator" wins and stops the loop, while "Customer Administrator" is kept
			// only if no User Administrator follows it. customeradminstance records which one
			// matched, for the log line.
			if (iprofileid == 0)
			{

				foreach (SWConfigDataClientLib.Proxies.Admin.AdminProfileEntry ape in profiles)
				{
					if (string.Compare(ape.Name, "Customer Administrator", StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						iprofileid = ape.AdminProfileID;
						customeradminstance = 1;
					}
					if (string.Compare(ape.Name, "User Administrator", StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						iprofileid = ape.AdminProfileID;
						customeradminstance = 2;
						break;
					}

				}
			}
			SWConfigDataClientLib.Proxies.GlobalConfig.GlobalConfigItems i = libManager.GetGlobalConfigItems();
			locationid = i.DefautLocationID;
			// If the AllCallsId setting is missing, the default -1 is sent unchanged as
			// CallingRightsId.
			accessprofileid = i.ReadGlobalConfigIntItem("Setup", "AccessProfile", "AllCallsId", -1);

			int smartid = 0;
			int notificationid = 0, intelligentrouterid = 0;
			// A negative result aborts with false before any REST call. The intelligent-router
			// feature profile ID is the one used, and a value of 0 also aborts.
			if (GetSmartGroupFeatureProfileIDs_static(callingmodule, libManager, ref smartid, ref notificationid, ref intelligentrouterid, ref errormessage) < 0)
			{
				global_log_to_file(callingmodule, string.Format("GetSmartGroupFeatureProfileIDs from  create_swyxuser_and_swyxpassword_for_swyxon_with_rest for name {0} returned {1}", "VG_License_user", errormessage), 72, 0);
				return false;
			}
			featureprofileid = intelligentrouterid;
			if (featureprofileid == 0)
			{
				global_log_to_file(callingmodule, string.Format("GetSmartGroupFeatureProfileIDs from  create_swyxuser_and_swyxpassword_for_swyxon_with_rest for name {0} could not find \"Deactivated\" featureprofile ", "VG_License_user"), 72, 0);
				return false;
			}
		}


		global_log_to_file(callingmodule, string.Format("create_swyxuser_and_swyxpassword_for_swyxon_with_rest with following id values: LocationID {0} adminProfileID {1} ({2})  CallingRightsProfileId {3} FeatureProfileID {4}", locationid, iprofileid, customeradminstance == 1 ? "Customer Administrator" : customeradminstance == 2 ? "User Administrator" : "Not found", accessprofileid, featureprofileid), 9000, 4);

		// Accepts a server certificate only when validation reported no policy errors. The handler
		// is added to a process-wide callback each time this method runs.
		ServicePointManager.ServerCertificateValidationCallback += delegate
	(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
	{
		return sslPolicyErrors == SslPolicyErrors.None;
	};

		// The return code is ignored; an empty token marks the outcome as -4, and the create
		// request is skipped.
		get_accesstoken_for_swyxon_and_onetimeuse(callingmodule, loginusername, loginpassword, out accesstoken);
		if (accesstoken == string.Empty)
		{
			returnvaluequeue = -4;
		}

		if (accesstoken != string.Empty)
		{
			string url = string.Empty;
			// When a user domain is configured, the tenant-scoped route "tenant/users" is used;
			// otherwise tenant 1 is addressed explicitly.
			if (get_registry_swyxapiuserdomain(callingmodule, false) != string.Empty)
			{
				url = string.Format("{0}tenant/users", get_registry_swyxapiendpoint(callingmodule));
			}
			else
			{
				url = string.Format("{0}tenants/1/users", get_registry_swyxapiendpoint(callingmodule));
			}
			global_log_to_file(callingmodule, string.Format("Going to restservice via {0}", url), 37777, 4);
			var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
			httpWebRequest.ContentType = "application/json";
			httpWebRequest.Method = "POST";
			httpWebRequest.Headers.Add(string.Format("Authorization: bearer {0}", accesstoken));

			using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
			{

				// The body is concatenated by hand with a newline after each property, which
				// filteroutpassword relies on to mask the password line. Values are inserted
				// without JSON escaping; the fixed account names and the generated password
				// patterns contain no quote or backslash.
				json = string.Format(" ");
				json += "{\n";
				json += string.Format("\"LocationId\":{0},\n", locationid);
				json += string.Format("\"CallingRightsId\":{0},\n", accessprofileid);
				json += string.Format(" \"FeatureProfileId\":{0},\n", featureprofileid);
				json += string.Format("\"AdminProfileId\":{0},\n", iprofileid);
				json += string.Format("\"Name\":\"{0}\",\n", userusername);
				json += string.Format("\"Comment\":\"Automatically created VisualGroups account\",\n");
				json += string.Format("\"InternalNumber\":null,\n");
				json += string.Format("\"PublicNumber\":null,\n");
				json += string.Format("\"Email\":null,\n");
				// In a format string, doubled braces produce a single literal brace, which opens
				// and closes the nested credentials object.
				json += string.Format("\"IpPbxLoginCredentials\":{{\n");
				json += string.Format("\"WindowsLoginAllowed\":false,\n");
				json += string.Format("\"IpPbxLoginAllowed\":true,\n");
				json += string.Format("\"Login\":\"{0}\",\n", userusername);
				json += string.Format("\"Password\":\"{0}\",\n", password);
				json += string.Format("\"ChangePasswordOnFirstLogin\":false\n");
				json += string.Format("}},\n");
				json += string.Format("\"AddCertifiedPhone\":false,\n");
				json += string.Format("\"Enabled\":true,\n");
				json += string.Format("\"IsLocked\":false,\n");
				json += string.Format("\"TemplateUserId\":0,\n");
				json += string.Format("\"HideInternalNumber\":true,\n");
				json += string.Format("\"SendWelcomeEmail\":false\n");
				json += string.Format("}}\n");
				global_log_to_file(callingmodule, filteroutpassword(json), 7777, 4);
				global_log_to_file(callingmodule, "after json", 7777, 4);

				streamWriter.Write(json);
				streamWriter.Flush();
				streamWriter.Close();
			}


			// There is no catch in this method, so an error status thrown by GetResponse
			// propagates to the caller instead of producing false.
			using (var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse())
			{
				using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
				{
					var tempresult = streamReader.ReadToEnd();
					streamReader.Close();
					global_log_to_file(callingmodule, string.Format("Response is {0} and json = {1}", httpResponse.StatusCode, tempresult), 773, 4);
					if (httpResponse.StatusCode == HttpStatusCode.Created)
					{
						returnvaluequeue = 0;
						// A 201 body is expected to be the bare integer ID of the new user;
						// Convert.ToInt32 throws on anything else.
						write_swyx_userinfo(callingmodule, Convert.ToInt32(tempresult), userusername, password, licenseuser);
					}
					else
					{
						returnvaluequeue = -4;
					}
				}
			}
		}


		global_log_to_file(callingmodule, string.Format("Returning from create_swyx_queueuser: {0}", returnvaluequeue), 83, 4);
		// The only negative value set is -4, for a missing token or a non-201 reply; 0 means the
		// user was created.
		if (returnvaluequeue < 0)
		{
			returnvalue = false;
		}
		else
		{
			returnvalue = true;
		}
		return returnvalue;
	}

	/// <summary>
	/// Uploads scripting files for PBX user curuserid from the install "Ecr" folder. When the
	/// server is Lua-capable or a Lua upload was recorded earlier, files come from "Ecr\Lua\Queue"
	/// as Lua queue scripts; otherwise they come from "Ecr" as classic scripting files. On a
	/// Lua-capable server it first cleans up. If the VBScript rule exists, it deletes the VBScript
	/// files and the phone book. Otherwise it deletes existing Lua queue rule files. The method
	/// returns 0, or -3 for caught exceptions and non-positive IDs.
	/// </summary>
	public static int uploadfiles_static(LibManager libManager, int curuserid, ref string errormessage, bool updatescriptversion)
	{
		int returnvalue = 0;
		int indexbackslash;
		string filesmap = string.Empty;
		string filename = String.Empty;
		bool useratleast170 = false;
		int scriptuploaded = 0;
		int updatescriptindb;
		bool visualgroupsscriptpresent = false;

		try
		{


			using (SqlConnection con = new SqlConnection(get_registry_generalconnectionstring("admin")))
			{
				con.Open();


				// This counts Lua_ecrscripts rows, and only a count of exactly 1 is treated as an
				// earlier Lua upload.
				string queryscript = string.Format("SELECT count(*) from [dbo].[svg_ta_globalsettings] where settingname = 'Lua_ecrscripts'");
				global_log_to_file("admin", queryscript, 8888, 4);
				using (SqlCommand command = new SqlCommand(queryscript, con))
				{
					scriptuploaded = Convert.ToInt32(command.ExecuteScalar());
				}

				if (swyxwareluacompliant(libManager))
				{
					useratleast170 = true;
				}
				filesmap = get_registry_installationpath_static();
				// The user ID is checked after the database and server-version queries, before any
				// file is touched.
				if (curuserid <= 0)
				{
					global_log_to_file("admin", string.Format("Not uploading files from map: {0}, because curuserid = {1}", filesmap, curuserid), 76);
					return -3;
				}
				global_log_to_file("admin", string.Format("Upload files from map: {0}", filesmap), 76, 4);

				// An empty installation path, which is what the registry reader returns on
				// failure, skips all uploading and returns 0.
				if (filesmap.Length > 0)
				{
					if (filesmap.EndsWith("\\"))
					{
						filesmap += "Ecr";
					}
					else
					{
						filesmap += "\\Ecr";
					}

					if (curuserid <= 0)
					{
						global_log_to_file("admin", string.Format("Not uploading files (uploadfiles_static) from map: {0}, because curuserid = {1}", filesmap, curuserid), 76);
						return -3;
					}
					if (useratleast170 || scriptuploaded == 1)
					{
						filesmap += "\\Lua\\Queue";
					}

					FilesFacade filesFacade = libManager.GetFilesFacade();

					if (useratleast170)
					{
						// This lookup only detects the VBScript rule; it is deleted in the block
						// below, together with related files.
						using (SWConfigDataClientLib.Proxies.Files.FileListPrimaryCollection fileprimaryile = filesFacade.GetFileList(string.Format("ruleVisualGroups.vbs"), FileScope.UserFiles, curuserid, false))
						{
							if (fileprimaryile.Count > 0)
							{
								SWConfigDataClientLib.Proxies.Files.FileListEntry file = fileprimaryile[0];
								visualgroupsscriptpresent = true;
								global_log_to_file("admin", string.Format("Removing  scriptfile: {0} for swyx userid {1}, nr {2}", "ruleVisualGroups.vbs", curuserid, fileprimaryile.Count), 771, 4);


							}
						}
						// Each deletion looks up a file by name among the user's files and removes
						// only the first match.
						if (visualgroupsscriptpresent)
						{
							// If one delete throws, the remaining deletes in this block are
							// skipped, but the upload below still runs.
							try
							{
								using (SWConfigDataClientLib.Proxies.Files.FileListPrimaryCollection fileprimaryile = filesFacade.GetFileList(string.Format("callrouting.vbs"), FileScope.UserFiles, curuserid, false))
								{
									if (fileprimaryile.Count > 0)
									{
										SWConfigDataClientLib.Proxies.Files.FileListEntry file = fileprimaryile[0];
										filesFacade.DeleteIpPbxFile(file.FileID);
										global_log_to_file("admin", string.Format("Removing scriptfile: {0} for swyx userid {1}, nr {2}", file.Name, curuserid, fileprimaryile.Count), 772, 4);
									}
								}
								using (SWConfigDataClientLib.Proxies.Files.FileListPrimaryCollection fileprimaryile = filesFacade.GetFileList(string.Format("ruleVisualGroups.vbs"), FileScope.UserFiles, curuserid, false))
								{
									if (fileprimaryile.Count > 0)
									{
										SWConfigDataClientLib.Proxies.Files.FileListEntry file = fileprimaryile[0];
										filesFacade.DeleteIpPbxFile(file.FileID);
										global_log_to_file("admin", string.Format("Removing scriptfile: {0} for swyx userid {1}, nr {2}", file.Name, curuserid, fileprimaryile.Count), 773, 4);


									}
								}
								using (SWConfigDataClientLib.Proxies.Files.FileListPrimaryCollection fileprimaryile = filesFacade.GetFileList(string.Format("ruleVisualGroups.rse"), FileScope.UserFiles, curuserid, false))
								{
									if (fileprimaryile.Count > 0)
									{
										SWConfigDataClientLib.Proxies.Files.FileListEntry file = fileprimaryile[0];
										filesFacade.DeleteIpPbxFile(file.FileID);
										global_log_to_file("admin", string.Format("Removing scriptfile: {0} for swyx userid {1}, nr {2}", file.Name, curuserid, fileprimaryile.Count), 774, 4);
									}
								}
								using (SWConfigDataClientLib.Proxies.Files.FileListPrimaryCollection fileprimaryile = filesFacade.GetFileList(string.Format("user_book.srb"), FileScope.UserFiles, curuserid, false))
								{
									if (fileprimaryile.Count > 0)
									{
										SWConfigDataClientLib.Proxies.Files.FileListEntry file = fileprimaryile[0];
										filesFacade.DeleteIpPbxFile(file.FileID);
										global_log_to_file("admin", string.Format("Removing scriptfile: {0} for swyx userid {1}, nr {2}", file.Name, curuserid, fileprimaryile.Count), 77, 4);
									}
								}
							}
							catch (Exception ex)
							{
								global_log_to_file("admin", string.Format("Error in removing vbs {0}", ex.Message), 78);
							}

						}
						else
						{
							try
							{

								using (SWConfigDataClientLib.Proxies.Files.FileListPrimaryCollection fileprimaryile = filesFacade.GetFileList(string.Format("ruleVisualGroupsQueue.lua"), FileScope.UserFiles, curuserid, false))
								{
									if (fileprimaryile.Count > 0)
									{
										SWConfigDataClientLib.Proxies.Files.FileListEntry file = fileprimaryile[0];
										// Clearing this local copy of updatescriptversion makes
										// the filter below upload every file, so the removed Lua
										// files are replaced.
										updatescriptversion = false;
										filesFacade.DeleteIpPbxFile(file.FileID);
										global_log_to_file("admin", string.Format("Removing : {0} for swyx userid {1}", file.Name, curuserid), 77, 4);
									}
								}
								using (SWConfigDataClientLib.Proxies.Files.FileListPrimaryCollection fileprimaryile = filesFacade.GetFileList(string.Format("ruleVisualGroupsQueue.rse"), FileScope.UserFiles, curuserid, false))
								{
									if (fileprimaryile.Count > 0)
									{
										SWConfigDataClientLib.Proxies.Files.FileListEntry file = fileprimaryile[0];
										updatescriptversion = false;
										filesFacade.DeleteIpPbxFile(file.FileID);
										global_log_to_file("admin", string.Format("Removing : {0} for swyx userid {1}", file.Name, curuserid), 77, 4);
									}
								}

							}
							catch (Exception ex)
							{
								global_log_to_file("admin", string.Format("Error in removing old lua {0}", ex.Message), 78);
							}

						}
					}


					global_log_to_file("admin", string.Format("Upload files from installation map: {0}", filesmap), 77, 4);

					// Only the folder's top level is read. A missing folder throws, which the
					// outer catch turns into -3.
					foreach (string file in Directory.EnumerateFiles(filesmap))
					{
						global_log_to_file("admin", string.Format("Trying to upload file {0}", file), 78, 4);
						// Takes the file name after the last backslash. If there is no backslash,
						// -1 becomes 0 and the whole string is used.
						indexbackslash = file.LastIndexOf("\\");
						indexbackslash++;
						// A file is skipped only when all of these hold: no VBScript rule was
						// found, updatescriptversion is still true, the name is neither
						// ruleVisualgroups.rse nor ruleVisualgroups.vbs, and the name is not
						// ruleVisualgroups.lua. All comparisons ignore case. For example, with
						// updatescriptversion true and no VBScript rule, helper.lua is skipped and
						// ruleVisualGroups.rse is uploaded; with updatescriptversion false every
						// file is uploaded.
						if (!(visualgroupsscriptpresent == false && updatescriptversion == true && string.Compare(file.Substring(indexbackslash), "ruleVisualgroups.rse", true) != 0 && string.Compare(file.Substring(indexbackslash), "ruleVisualgroups.vbs", true) != 0) || string.Compare(file.Substring(indexbackslash), "ruleVisualgroups.lua", true) == 0)
						{
							global_log_to_file("admin", string.Format("Actually trying to upload file in static {0}", file), 78, 4);
							byte[] fileData = File.ReadAllBytes(file);
							// The file category and the version text in the description follow the
							// same Lua test that chose the source folder.
							if (useratleast170 || scriptuploaded == 1)
								filesFacade.AddIpPbxFile(file.Substring(indexbackslash), FileScope.UserFiles, PreDefinedFileCategory.ScriptsLuaQueue, curuserid, false, false, string.Format("scripting file {0}", "2.0.0.14"), false, false, "", fileData, true);
							else
								filesFacade.AddIpPbxFile(file.Substring(indexbackslash), FileScope.UserFiles, PreDefinedFileCategory.ScriptsScriptingFile, curuserid, false, false, string.Format("scripting file {0}", "1.16"), false, false, "", fileData, true);

						}
					}

					// Only the first Lua upload writes the Lua_ecrscripts marker, with a timestamp
					// whose time part also uses dashes. vg_login_user_updatescript is then
					// inserted as NULL, or reset to NULL if a row already exists.
					if (useratleast170 && scriptuploaded == 0)
					{
						DateTime now = DateTime.Now;
						queryscript = string.Format("insert into [dbo].[svg_ta_globalsettings] ([settingvalue],[settingname]) VALUES ('{0}-{1:00}-{2:00} {3:00}-{4:00}-{5:00}','Lua_ecrscripts')", now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
						global_log_to_file("admin", queryscript, 8888, 4);
						using (SqlCommand command = new SqlCommand(queryscript, con))
						{
							command.ExecuteNonQuery();
						}
						queryscript = string.Format("select count(*) from  [dbo].[svg_ta_globalsettings] where [settingname] = 'vg_login_user_updatescript'");


						using (SqlCommand command = new SqlCommand(queryscript, con))
						{
							updatescriptindb = Convert.ToInt32(command.ExecuteScalar());
						}
						if (updatescriptindb == 0)
						{
							queryscript = string.Format("insert into [dbo].[svg_ta_globalsettings] ([settingvalue],[settingname]) VALUES (Null ,'vg_login_user_updatescript')");

						}
						else
						{
							queryscript = string.Format("update [dbo].[svg_ta_globalsettings] set [settingvalue] = null where [settingname] = 'vg_login_user_updatescript'");
						}

						using (SqlCommand command = new SqlCommand(queryscript, con))
						{
							command.ExecuteNonQuery();
						}
					}

				}
			}

		}
		catch (Exception ex)
		{
			errormessage = string.Format("Error in uploadfiles: {0}.", ex.Message);
			global_log_to_file("admin", errormessage, 79);
			returnvalue = -3;
		}

		return returnvalue;
	}

	/// <summary>
	/// Reads installationpath under HKLM and returns an empty string if the value is absent. If the
	/// key is absent or any read fails, the exception is caught and logged, and the empty string is
	/// returned; returnvalue only holds that error text.
	/// </summary>
	private static string get_registry_installationpath_static()
	{
		string returnvalue;
		string basefilepath = string.Empty;
		try
		{
			Microsoft.Win32.RegistryKey rootKey = Microsoft.Win32.Registry.LocalMachine;
			Microsoft.Win32.RegistryKey visualGroupsKey = rootKey.OpenSubKey("SOFTWARE\\Swyx\\VisualGroups",
					Microsoft.Win32.RegistryKeyPermissionCheck.ReadSubTree);

			object oiInstallationPath = visualGroupsKey.GetValue("installationpath", string.Empty);
			basefilepath = oiInstallationPath.ToString();
			visualGroupsKey.Close();

			rootKey.Close();
		}
		catch (Exception ex)
		{
			returnvalue = string.Format("Error in getting registryvalue installationpath error {0}", ex.Message);
			global_log_to_file("admin", returnvalue, 1039);
		}
		return basefilepath;
	}

	/// <summary>
	/// Uploads each top-level file of the install "Soundfiles" folder as a sound file for
	/// curuserid. It returns 0 at once when updatescriptversion is true, so sound files are sent
	/// only when it is false. Exceptions, including a missing folder, give -3.
	/// </summary>
	public static int uploadsoundfiles_static(LibManager libManager, int curuserid, bool updatescriptversion, string sessionusername, string sessionpassword)
	{
		int returnvalue = 0;
		int indexbackslash;
		string errormessage = string.Empty;
		string filesmap = string.Empty;

		if (updatescriptversion == true)
			return returnvalue;
		try
		{
			filesmap = get_registry_installationpath_static();
			if (filesmap.Length > 0)
			{
				if (filesmap.EndsWith("\\"))
				{
					filesmap += "Soundfiles";
				}
				else
				{
					filesmap += "\\Soundfiles";
				}
				// The user ID is checked only when the path is non-empty; an empty path returns 0
				// without uploading.
				if (curuserid <= 0)
				{
					global_log_to_file("admin", string.Format("Not uploading soundfiles (uploadsoundfiles_static) from map: {0}, because curuserid = {1}", filesmap, curuserid), 77);
					return -3;
				}
				FilesFacade filesFacade = libManager.GetFilesFacade();

				foreach (string file in Directory.EnumerateFiles(filesmap))
				{
					indexbackslash = file.LastIndexOf("\\");
					indexbackslash++;

					byte[] fileData = File.ReadAllBytes(file);
					// Files are added without looking up or deleting existing entries of the same
					// name first.
					filesFacade.AddIpPbxFile(file.Substring(indexbackslash), FileScope.UserFiles, PreDefinedFileCategory.SoundFiles, curuserid, true, false, "soundfile", false, false, "", fileData, true);
				}
			}
		}
		catch (Exception ex)
		{
			errormessage = string.Format("Error in uploading soundfiles: {0}.", ex.Message);
			global_log_to_file("admin", errormessage, 5521);
			returnvalue = -3;
		}
		return returnvalue;
	}


}
