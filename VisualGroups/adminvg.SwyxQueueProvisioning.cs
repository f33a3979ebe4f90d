/*
 * Provisions a queue user in the PBX configuration service through LibManager, uploads its
 * call-routing script files, saves the wizard's SMTP settings, and writes per-user queue settings
 * to the global configuration. create_swyx_queueuser builds a locked UserEntry and takes its
 * feature profile from GetSmartGroupFeatureProfileIDs. Only once the save yields a UserID does it
 * call uploadfiles and uploadsoundfiles for that ID. uploadfiles picks the Lua or the older script
 * set from a server capability check and a marker row in svg_ta_globalsettings, and writes that
 * marker the first time Lua scripts go up. Failures are mostly caught, logged and turned into
 * negative return codes.
 */
using Microsoft.Win32;
using SWConfigDataClientLib;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Security.Cryptography;
using System.Web;
using System.Web.Services.Description;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public partial class adminvg : System.Web.UI.Page
{
    /// <summary>
    /// Returns 0 with curuserid set to the new UserID on success, -1 if the profile lookup threw,
    /// -2 if none of the three feature profiles exists, -4 if the save left UserID at -1, and -6 on
    /// an exception. curuserid is zeroed first, so it only carries an ID once the save has produced
    /// one.
    /// </summary>
    private int create_swyx_queueuser(LibManager libManager, string queuename, ref string errormessage, ref int curuserid)
    {
        // Progress marker: every step overwrites it, so the catch block can log how far the method
        // got before the exception.
        int stephandledcds = 1000;
        int returnvalue = 0;
        curuserid = 0;

        try
        {
            stephandledcds = 1001;

            // create the user...
            stephandledcds = 1008;

            // Get the GlobalConfigItems proxy object
            SWConfigDataClientLib.Proxies.GlobalConfig.GlobalConfigItems globalConfigItems = libManager.GetGlobalConfigItems();
            stephandledcds = 1009;

            // Create a Users enumerator and fill the collection of UserEntries
            SWConfigDataClientLib.Proxies.Users.UserEnum userEnum = libManager.GetUserEnum();
            stephandledcds = 1010;

            // Create new UserEntry object, set the default values and fill them in
            SWConfigDataClientLib.Proxies.Users.UserEntry userEntry = new SWConfigDataClientLib.Proxies.Users.UserEntry();
            stephandledcds = 1011;
            // Defaults are applied before the explicit assignments below, so any default for one
            // of those fields is overwritten by them and not the other way round.
            userEntry.SetDefaultValues();
            stephandledcds = 1012;
            userEntry.Name = queuename;
            stephandledcds = 1013;
            userEntry.ShortName = "visgroup";
            stephandledcds = 1014;
            userEntry.LocationID = globalConfigItems.DefautLocationID;
            stephandledcds = 1015;
            userEntry.AdminProfileID = globalConfigItems.DefaultAdminProfileID;
            stephandledcds = 1016;
            userEntry.ProfileID = globalConfigItems.ReadGlobalConfigIntItem("Setup", "AccessProfile", "AllCallsId", (-1));

            stephandledcds = 1017;

            int standard_featureprofileid = 0;
            stephandledcds = 1018;

            int enhanced_featureprofileid = 0;
            stephandledcds = 1019;

            int deactivated_featureprofileid = 0;
            // The three IDs start at 0 and are only overwritten when a profile with a matching
            // name is found, so 0 here means "not found".
            int rv = GetSmartGroupFeatureProfileIDs(libManager,
               ref standard_featureprofileid,
               ref enhanced_featureprofileid,
               ref deactivated_featureprofileid,
               ref errormessage);

            // A negative result means the lookup threw; errormessage already holds the exception
            // text, so it is only logged here.
            if (rv < 0)
            {
                VGglobal.global_log_to_file("admin", string.Format("GetSmartGroupFeatureProfileIDs for queuename {0} returned {1}", queuename, errormessage), 72, 0L);
                return (-1);
            }

            stephandledcds = 1020;
            // Fails only when all three profiles are missing; any single one is enough to go on.
            if ((standard_featureprofileid == 0) &&
                (enhanced_featureprofileid == 0) &&
                (deactivated_featureprofileid == 0))
            {
                stephandledcds = 1080;
                errormessage = string.Format("Featureprofiles not found (\"VisualGroups Standard\" or \"VisualGroups Enhanced\" or \"Deactivated\"");
                stephandledcds = 1081;
                VGglobal.global_log_to_file("admin", string.Format("Featureprofiles not found (\"VisualGroups Standard\" or \"VisualGroups Enhanced\" or \"Deactivated\" for queuename {0}", queuename), 72, 0L);
                stephandledcds = 1082;
                return (-2);
            }
            else
            {
                // Preference order is enhanced, then standard, then deactivated. Example: standard
                // 5, enhanced 0, deactivated 9 picks 5; if enhanced were 7 it would pick 7.
                if (enhanced_featureprofileid != 0)
                {
                    stephandledcds = 1083;
                    userEntry.FeatureProfileID = enhanced_featureprofileid;
                    stephandledcds = 1084;
                }
                else
                {
                    if (standard_featureprofileid != 0)
                    {
                        stephandledcds = 1085;
                        userEntry.FeatureProfileID = standard_featureprofileid;
                    }
                    else
                    {
                        stephandledcds = 1085;
                        userEntry.FeatureProfileID = deactivated_featureprofileid;
                    }
                    stephandledcds = 1086;
                }

            }

            stephandledcds = 1021;
            // Every login channel is switched off here, and the account is also locked further
            // down.
            userEntry.IpPbxLoginAllowed = false;
            stephandledcds = 1022;
            userEntry.AutoLogin = false;
            stephandledcds = 1023;
            userEntry.MobileExtensionEnabled = false;
            stephandledcds = 1024;
            userEntry.SIPLoginAllowed = false;
            stephandledcds = 1025;
            userEntry.WindowsLoginAllowed = false;
            stephandledcds = 1026;
            userEntry.H323LoginAllowed = false;

            stephandledcds = 10260;
            userEntry.Locked = true;
            stephandledcds = 10261;
            userEntry.CodecG729 = true;
            stephandledcds = 1027;
            userEntry.CodecT38 = false;
            stephandledcds = 1028;
            userEntry.CodecTransparent = true;
            stephandledcds = 1029;
            userEntry.Comment = "Automatically created VisualGroups account";


            // Adding to PrimaryCollection only queues the entry locally; nothing reaches the
            // server until Update is called.
            userEnum.PrimaryCollection.Add(userEntry);

            stephandledcds = 1030;
            userEnum.Update();

            stephandledcds = 1031;
            // A UserID still at -1 after Update is treated as a failed create (the log calls it
            // already existing). It yields -4, curuserid stays 0, and no files are uploaded.
            if (userEntry.UserID == -1)
            {
                stephandledcds = 1032;
                VGglobal.global_log_to_file("admin", string.Format("Error creating user {0}, already existing, -1.", queuename), 81, 0L);
                stephandledcds = 1033;
                returnvalue = -4;
            }
            else
            {
                stephandledcds = 1034;
                curuserid = userEntry.UserID;
                stephandledcds = 1035;
                VGglobal.global_log_to_file("admin", string.Format("User created {0}, new userid: {1}.", queuename, curuserid), 81, 4L);

                // upload the script files
                stephandledcds = 1036;
                // updatescriptversion is passed as false, so uploadfiles uploads every file in the
                // script folder, not just the rule scripts.
                returnvalue = uploadfiles(libManager, userEntry.UserID, ref errormessage, false);

                // upload the complete soundfiles list
                stephandledcds = 1037;

                // Both upload results are replaced by the 0 below, so an upload failure shows up
                // only in the log and the user is still reported as created.
                returnvalue = uploadsoundfiles(libManager, curuserid, false);

                returnvalue = 0;
            }
        }
        catch (Exception x)
        {
            // Any exception, including one thrown after the user was saved, ends here with -6;
            // curuserid keeps whatever it held at that point.
            errormessage = string.Format("Error in create_swyx_queueuser {0}.", x.Message);
            VGglobal.global_log_to_file("admin", string.Format("{2} Error in create user {1}: {0}", x.Message, queuename, stephandledcds), 82, 0L);

            returnvalue = -6;
        }
        // Reached on every path except the early returns -1 and -2, which log their own message
        // instead.
        VGglobal.global_log_to_file("admin", string.Format("Returning from create_swyx_queueuser: {0}", returnvalue), 83, 4L);
        return (returnvalue);
    }

    /// <summary>
    /// Copies every file from the installation's Ecr folder (or its Lua\Queue subfolder) into
    /// curuserid's user-scoped file store. Returns 0 on success or when no installation path is
    /// found, and -3 when curuserid &lt;= 0 or anything throws. When updatescriptversion is true,
    /// only the three rule script names are uploaded, unless old files were removed below.
    /// </summary>
    private int uploadfiles(LibManager libManager, int curuserid, ref string errormessage, bool updatescriptversion)
    {
        int returnvalue = 0;

        string installpath = string.Empty; ;

        try
        {
            int position;
            bool install_lua = false;
            bool delete_vbs = false;

            int nr_scriptversion;

            // The connection is disposed in the finally block, so the early return -3 further down
            // does not leave it open.
            SqlConnection con = new SqlConnection(VGglobal.get_registry_generalconnectionstring("admin"));

            try
            {
                con.Open();

                // Counts the marker row that records a past Lua script installation; exactly 1
                // selects the Lua folder and Lua file category below, even if the capability check
                // fails.
                string sql = string.Format(@"SELECT count(*) from [dbo].[svg_ta_globalsettings] where settingname = 'Lua_ecrscripts'");
                VGglobal.global_log_to_file("admin", sql, 8888, 4L);
                using (SqlCommand cmd = new SqlCommand(sql, con))
                {
                    nr_scriptversion = Convert.ToInt32(cmd.ExecuteScalar());
                }

                if (VGglobal.swyxwareluacompliant(libManager))
                {
                    install_lua = true;
                }

                // An empty install path skips all uploads and database writes, and the method
                // still returns 0.
                installpath = get_registry_installationpath();

                VGglobal.global_log_to_file("admin", string.Format("Upload files from map: {0}, install_lua = {1}", installpath, install_lua), 76, 4L);

                if (installpath.Length > 0)
                {
                    // Appends Ecr with exactly one separator: "C:\App\" and "C:\App" both become
                    // "C:\App\Ecr".
                    if (installpath.EndsWith(@"\"))
                    {
                        installpath = installpath + "Ecr";
                    }
                    else
                    {
                        installpath = installpath + @"\Ecr";
                    }

                    // check userid...
                    if (curuserid <= 0)
                    {
                        // This check runs after the path is built but before any file service call
                        // is made.
                        VGglobal.global_log_to_file("admin", string.Format("Not uploading files (uploadfiles) from map: {0}, because curuserid = {1}", installpath, curuserid), 77, 0L);
                        return -3;
                    }

                    // Both conditions share the Lua\Queue subfolder; the same test later chooses
                    // the LuaScript category, so folder and category always agree.
                    if ((install_lua == true) || (nr_scriptversion == 1))
                    {
                        installpath = installpath + @"\Lua\Queue";
                    }

                    VGglobal.global_log_to_file("admin", string.Format("Upload files from installation map: {0} for swyx userid {1}", installpath, curuserid), 77, 4L);

                    // get the fileservice, add the file
                    SWConfigDataClientLib.Proxies.Files.FilesFacade filesFacade = libManager.GetFilesFacade();

                    // Cleanup only runs on a Lua-capable server; otherwise files are uploaded over
                    // the existing set as they are.
                    if (install_lua == true)
                    {
                        using (var fileList = filesFacade.GetFileList("ruleVisualGroups.vbs", SWConfigDataClientLib.Proxies.Files.FileScope.User, curuserid, false))
                        {
                            // Exactly one old rule .vbs marks this user as still on the old script
                            // set. Only the flag is set here; deletion happens in the next block.
                            if (fileList.Count == 1)
                            {
                                SWConfigDataClientLib.Proxies.Files.FileListEntry file = fileList[0];
                                delete_vbs = true;
                                VGglobal.global_log_to_file("admin", string.Format("Removing : {0} for swyx userid {1}", "ruleVisualGroups.vbs", curuserid), 77, 4L);
                            }
                        }

                        // Removes the old callrouting.vbs, rule .vbs, .rse and user_book.srb, each
                        // only its first match. Each list is disposed before the next one is
                        // fetched.
                        if (delete_vbs == true)
                        {
                            try
                            {
                                using (var fileList = filesFacade.GetFileList("callrouting.vbs", SWConfigDataClientLib.Proxies.Files.FileScope.User, curuserid, false))
                                {
                                    if (fileList.Count > 0)
                                    {
                                        SWConfigDataClientLib.Proxies.Files.FileListEntry file = fileList[0];
                                        filesFacade.DeleteIpPbxFile(file.FileID);
                                        VGglobal.global_log_to_file("admin", string.Format("Removing : {0} for swyx userid {1}", file.Name, curuserid), 77, 4L);

                                    }
                                }
                                using (var fileList = filesFacade.GetFileList("ruleVisualGroups.vbs", SWConfigDataClientLib.Proxies.Files.FileScope.User, curuserid, false))
                                {
                                    if (fileList.Count > 0)
                                    {
                                        SWConfigDataClientLib.Proxies.Files.FileListEntry file = fileList[0];
                                        filesFacade.DeleteIpPbxFile(file.FileID);
                                        VGglobal.global_log_to_file("admin", string.Format("Removing : {0} for swyx userid {1}", file.Name, curuserid), 77, 4L);

                                    }
                                }
                                using (var fileList = filesFacade.GetFileList("ruleVisualGroups.rse", SWConfigDataClientLib.Proxies.Files.FileScope.User, curuserid, false))
                                {
                                    if (fileList.Count > 0)
                                    {
                                        SWConfigDataClientLib.Proxies.Files.FileListEntry file = fileList[0];
                                        filesFacade.DeleteIpPbxFile(file.FileID);
                                        VGglobal.global_log_to_file("admin", string.Format("Removing : {0} for swyx userid {1}", file.Name, curuserid), 77, 4L);

                                    }
                                }
                                using (var fileList = filesFacade.GetFileList("user_book.srb", SWConfigDataClientLib.Proxies.Files.FileScope.User, curuserid, false))
                                {
                                    if (fileList.Count > 0)
                                    {
                                        SWConfigDataClientLib.Proxies.Files.FileListEntry file = fileList[0];
                                        filesFacade.DeleteIpPbxFile(file.FileID);
                                        VGglobal.global_log_to_file("admin", string.Format("Removing : {0} for swyx userid {1}", file.Name, curuserid), 77, 4L);
                                    }
                                }
                            }
                            catch (Exception exc_going_to_remove_vbs_for_lua)
                            {
                                // A failed removal is logged and swallowed, and the upload below
                                // still runs with delete_vbs true, so the whole folder is
                                // uploaded.
                                VGglobal.global_log_to_file("admin", string.Format("Error in removing vbs {0}", exc_going_to_remove_vbs_for_lua.Message), 78, 0L);
                            }
                        }
                        else
                        {
                            // The user is already on Lua. Existing queue Lua and .rse files are
                            // deleted and updatescriptversion is forced false, so the loop below
                            // uploads the whole folder again and does not leave the user without
                            // these files.
                            try
                            {
                                using (var fileList = filesFacade.GetFileList("ruleVisualGroupsQueue.lua", SWConfigDataClientLib.Proxies.Files.FileScope.User, curuserid, false))
                                {
                                    if (fileList.Count > 0)
                                    {
                                        SWConfigDataClientLib.Proxies.Files.FileListEntry file = fileList[0];
                                        updatescriptversion = false;
                                        filesFacade.DeleteIpPbxFile(file.FileID);
                                        VGglobal.global_log_to_file("admin", string.Format("Removing : {0} for swyx userid {1}", file.Name, curuserid), 77, 4L);

                                    }
                                }
                                using (var fileList = filesFacade.GetFileList("ruleVisualGroupsQueue.rse", SWConfigDataClientLib.Proxies.Files.FileScope.User, curuserid, false))
                                {
                                    if (fileList.Count > 0)
                                    {
                                        SWConfigDataClientLib.Proxies.Files.FileListEntry file = fileList[0];
                                        updatescriptversion = false;
                                        filesFacade.DeleteIpPbxFile(file.FileID);
                                        VGglobal.global_log_to_file("admin", string.Format("Removing : {0} for swyx userid {1}", file.Name, curuserid), 77, 4L);

                                    }
                                }
                            }
                            catch (Exception exc_going_to_remove_old_luascript)
                            {
                                // As above, a failed removal does not stop the upload.
                                VGglobal.global_log_to_file("admin", string.Format("Error in removing old lua {0}", exc_going_to_remove_old_luascript.Message), 78, 0L);
                            }

                        }
                    }

                    // Only the top level of the folder is enumerated; subfolders such as Lua\Queue
                    // below Ecr are not visited when the plain Ecr folder is used.
                    foreach (string filename in Directory.EnumerateFiles(installpath))
                    {
                        // alleen bestanden, geen directories...
                        VGglobal.global_log_to_file("admin", string.Format("Trying to upload file {0}", filename), 78, 4L);

                        // position is the index after the last separator, so Substring(position)
                        // is the bare file name; with no separator LastIndexOf gives -1, position
                        // 0, and the whole string.
                        position = filename.LastIndexOf(Path.DirectorySeparatorChar) + 1;
                        // The name test is case-insensitive. Example: with updatescriptversion
                        // true, delete_vbs false and no old Lua files found, "helper.lua" is
                        // skipped and "RULEVISUALGROUPS.LUA" is uploaded.
                        if ((delete_vbs == true) ||
                            (updatescriptversion == false) ||
                            (string.Compare(filename.Substring(position), @"ruleVisualgroups.rse", true) == 0) ||
                            (string.Compare(filename.Substring(position), @"ruleVisualgroups.vbs", true) == 0) ||
                            (string.Compare(filename.Substring(position), @"ruleVisualgroups.lua", true) == 0)
                            )
                        {
                            VGglobal.global_log_to_file("admin", string.Format("Actually trying to upload file {0}", filename), 78, 4L);

                            // The whole file is read into memory and sent in one AddIpPbxFile
                            // call.
                            Byte[] rawData = File.ReadAllBytes(filename);

                            if ((install_lua == true) || (nr_scriptversion == 1))
                            {
                                filesFacade.AddIpPbxFile(filename.Substring(position), SWConfigDataClientLib.Proxies.Files.FileScope.User, SWConfigDataClientLib.Proxies.Files.PreDefinedFileCategory.LuaScript, curuserid, false, false, @"scripting file 2.0.0.14", false, false, "", rawData, true);
                            }
                            else
                            {
                                filesFacade.AddIpPbxFile(filename.Substring(position), SWConfigDataClientLib.Proxies.Files.FileScope.User, SWConfigDataClientLib.Proxies.Files.PreDefinedFileCategory.Script, curuserid, false, false, @"scripting file 1.6", false, false, "", rawData, true);

                            }
                        }
                    }

                    // Only the first Lua installation writes the marker, since a later run sees
                    // the count at 1. The value is a zero-padded local timestamp with dashes
                    // between the time parts too.
                    if ((install_lua == true) && (nr_scriptversion == 0))
                    {
                        DateTime now = DateTime.Now;
                        sql = string.Format(@"insert into [dbo].[svg_ta_globalsettings] ([settingvalue],[settingname]) VALUES ('{0}-{1:00}-{2:00} {3:00}-{4:00}-{5:00}','Lua_ecrscripts')", now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);

                        VGglobal.global_log_to_file("admin", sql, 8888, 4L);

                        using (SqlCommand cmd = new SqlCommand(sql, con))
                        {
                            cmd.ExecuteNonQuery();
                        }

                        // nr_scriptversion is reused here to count the vg_login_user_updatescript
                        // rows; it no longer means the marker count.
                        sql = string.Format(@"select count(*) from  [dbo].[svg_ta_globalsettings] where [settingname] = 'vg_login_user_updatescript'");
                        using (SqlCommand cmd = new SqlCommand(sql, con))
                        {
                            nr_scriptversion = Convert.ToInt32(cmd.ExecuteScalar());
                        }

                        // Insert when missing, update otherwise, so afterwards the setting exists
                        // with a NULL value either way.
                        if (nr_scriptversion == 0)
                        {
                            sql = string.Format(@"insert into [dbo].[svg_ta_globalsettings] ([settingvalue],[settingname]) VALUES (Null ,'vg_login_user_updatescript')");
                        }
                        else
                        {
                            sql = string.Format(@"update [dbo].[svg_ta_globalsettings] set [settingvalue] = null where [settingname] = 'vg_login_user_updatescript'");
                        }
                        using (SqlCommand cmd = new SqlCommand(sql, con))
                        {
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
            }
            finally
            {
                if (con != null) con.Dispose();
            }
        }
        catch (Exception x)
        {
            // Any exception, from SQL, file reading or the file service, ends the whole upload
            // with -3; files uploaded before the failure stay in place.
            errormessage = string.Format("Error in uploadfiles: {0}.", x.Message);
            VGglobal.global_log_to_file("admin", errormessage, 79, 0L);

            returnvalue = -3;
        }
        return (returnvalue);
    }

    /// <summary>
    /// Validates the SMTP fields on the wizard page and inserts or updates one row of
    /// svg_ta_smtpconfigurations. Returns -1 after showing a wizard error. Returns 0 when saved,
    /// when server and port are both blank, when a control is missing, on an exception, or when a
    /// required field is missing in lenient mode.
    /// </summary>
    private int check_and_save_smtp_data(SqlConnection con)
    {
        string sql = string.Empty; string subsql = string.Empty; int returnvalue = 0;
        int smtpconfigurationid; bool update_is_necessary; bool include_password = false;
        // This buffer is only sent when a password was typed, and then it is replaced by the
        // encryption result.
        byte[] encryptedData = new byte[512];
        bool proceed_in_case_of_errors = false;
        int nr_scriptversion;

        // The report definition count sets the mode: with no rows the method is lenient and a
        // missing required field just returns 0 without saving; with rows it shows a wizard error
        // and returns -1.
        sql = string.Format(@"SELECT count(*) from svg_ta_reportdefinitions");
        VGglobal.global_log_to_file("admin", sql, 8888, 4L);
        using (SqlCommand cmd = new SqlCommand(sql, con))
        {
            nr_scriptversion = Convert.ToInt32(cmd.ExecuteScalar());
        }
        if (nr_scriptversion == 0)
        {
            proceed_in_case_of_errors = true;
        }
        else
        {
            proceed_in_case_of_errors = false;
        }

        if (proceed_in_case_of_errors == true)
        {
            VGglobal.global_log_to_file("admin", "proceed_in_case_of_errors = true", 88553, 4L);
        }
        else
        {
            VGglobal.global_log_to_file("admin", "proceed_in_case_of_errors = false", 88553, 4L);
        }

        try
        {
            // get the form so we get the vars...
            // mailserver
            TextBox t_mailserver = (TextBox)Page.FindControl("mailserver");
            TextBox t_smtpport = (TextBox)Page.FindControl("smtpport");
            TextBox t_orgadr = (TextBox)Page.FindControl("orgadr");
            TextBox t_smtpusername = (TextBox)Page.FindControl("smtpusername");
            TextBox t_smtppassword = (TextBox)Page.FindControl("smtppassword");
            CheckBox c_usessl = (CheckBox)Page.FindControl("usessl");
            CheckBox c_enableauth = (CheckBox)Page.FindControl("enableauth");

            // FindControl returns null when no control has that id, so all seven must be found
            // before any field is read; otherwise the else branch logs each missing id.
            if (t_mailserver != null && t_smtpport != null && t_orgadr != null && t_smtpusername != null && t_smtppassword != null && c_usessl != null && c_enableauth != null)
            {
                // Server and port both blank means there is nothing to configure; the method then
                // returns 0 without touching the table.
                if ((t_mailserver.Text.Trim().Length != 0) || (t_smtpport.Text.Trim().Length) != 0)
                {

                    // Server, port and sender are checked in that order, and the first missing one
                    // decides the error text.
                    if (t_mailserver.Text.Trim().Length == 0)
                    {
                        if (proceed_in_case_of_errors == false)
                        {
                            create_wizarderrormessage(get_tekst(260));
                            return -1;
                        }
                        else
                        {
                            return 0;
                        }
                    }
                    if (t_smtpport.Text.Trim().Length == 0)
                    {
                        if (proceed_in_case_of_errors == false)
                        {
                            create_wizarderrormessage(get_tekst(261));
                            return -1;
                        }
                        else
                        {
                            return 0;
                        }
                    }

                    if (t_orgadr.Text.Trim().Length == 0)
                    {
                        if (proceed_in_case_of_errors == false)
                        {
                            create_wizarderrormessage(get_tekst(262));
                            return -1;
                        }
                        else
                        {
                            return 0;
                        }
                    }
                    string orgadr = t_orgadr.Text.Trim();

                    // An invalid sender address always gives -1, even in lenient mode.
                    if (ismailaddress_ok(orgadr) == false)
                    {
                        create_wizarderrormessage(get_tekst(272).Replace("{0}", orgadr));
                        return -1;
                    }

                    update_is_necessary = false;
                    // A returned id below 1 means no row exists yet and leads to the insert branch
                    // below.
                    smtpconfigurationid = get_smtpsconfigurationid(con, ref update_is_necessary);
                    if (c_enableauth.Checked == true)
                    {
                        if (t_smtpusername.Text.Trim().Length == 0)
                        {
                            if (proceed_in_case_of_errors == false)
                            {
                                create_wizarderrormessage(get_tekst(263));
                                return -1;
                            }
                            else
                            {
                                return 0;
                            }
                        }

                        // A password is only demanded when none is stored for this configuration
                        // and the field is blank, so saving with a blank field keeps the stored
                        // password.
                        if ((check_passwd(con, smtpconfigurationid) == false) && (t_smtppassword.Text.Trim().Length == 0))
                        {
                            if (proceed_in_case_of_errors == false)
                            {
                                create_wizarderrormessage(get_tekst(264));
                                return -1;
                            }
                            else
                            {
                                return 0;
                            }
                        }
                    }

                    // Every failure above has already returned, so returnvalue is still 0 here.
                    if (returnvalue == 0)
                    {
                        string server; string port; string from; string username;
                        // Authentication adds 2 and SSL adds 1: auth on with SSL off gives 2, both
                        // on give 3, both off give 0.
                        int authorisation = (c_enableauth.Checked ? 1 : 0) * 2 + (c_usessl.Checked ? 1 : 0);

                        if (t_smtppassword.Text.Trim().Length > 0)
                        {
                            // Only a non-blank field is encrypted; include_password then adds the
                            // password column to either statement.
                            encryptedData = VGglobal.encrypt_password("admin", con, t_smtppassword.Text.Trim(), 1, 1);
                            include_password = true;
                        }
                        // The insert branch trims every value, but the update branch below stores
                        // the raw text untrimmed.
                        if (smtpconfigurationid < 1)
                        {
                            server = t_mailserver.Text.Trim();
                            port = t_smtpport.Text.Trim();
                            from = t_orgadr.Text.Trim();
                            username = t_smtpusername.Text.Trim();

                            // Optional columns are appended to both lists together. Example:
                            // username "u" with no password gives "(... [authorisation] ,
                            // [username]) values (@parserver, @parport, @parfrom, @parauth,
                            // @parusername)".
                            sql = string.Format(@"insert into svg_ta_smtpconfigurations ([server], [port], [from],[authorisation] ");
                            subsql = " values (@parserver, @parport, @parfrom, @parauth";

                            if (username.Length > 0)
                            {
                                sql += ", [username]";
                                subsql += ", @parusername";
                            }

                            if (include_password == true)
                            {
                                sql += ", [password]";
                                subsql += ", @parpw";
                            }

                            sql = sql + ")" + subsql + ")";
                        }
                        else
                        {
                            server = t_mailserver.Text;
                            port = t_smtpport.Text;
                            from = t_orgadr.Text;
                            username = t_smtpusername.Text;

                            sql = "update svg_ta_smtpconfigurations set ";

                            sql += "[server] = @parserver ";
                            sql += ", [port] = @parport ";
                            sql += ", [from] = @parfrom ";
                            sql += ", [authorisation] = @parauth ";
                            // A blank username leaves the stored username as it is, just like a
                            // blank password does.
                            if (username.Length > 0)
                            {
                                sql += ", [username] = @parusername ";
                            }
                            if (include_password == true)
                            {
                                sql += string.Format(@", [password] = @parpw ");
                            }
                            // The id is an int read from the database, so it is formatted straight
                            // into the statement while the form values go in as parameters.
                            sql += string.Format(" where smtpconfigurationid = {0}", smtpconfigurationid);
                        }

                        using (SqlCommand cmd = new SqlCommand(sql, con))
                        {
                            VGglobal.global_log_to_file("admin", sql, 44, 4L);

                            cmd.CommandType = CommandType.Text;
                            cmd.Parameters.AddWithValue("@parserver", server);
                            cmd.Parameters.AddWithValue("@parport", port);
                            cmd.Parameters.AddWithValue("@parfrom", from);
                            cmd.Parameters.AddWithValue("@parauth", authorisation);
                            cmd.Parameters.AddWithValue("@parusername", username);
                            if (include_password == true)
                            {
                                // The parameter is only added when the statement references
                                // @parpw.
                                cmd.Parameters.AddWithValue("@parpw", encryptedData);
                            }
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
            }
            else
            {
                // A missing control shows text 265 and logs each missing id, but returnvalue stays
                // 0.
                create_wizarderrormessage(get_tekst(265));
                if (t_mailserver == null)
                {
                    VGglobal.global_log_to_file("admin", "id mailserver not found", 1001, 0L);
                }
                if (t_smtpport == null)
                {
                    VGglobal.global_log_to_file("admin", "id smtpport not found", 1001, 0L);
                }
                if (t_orgadr == null)
                {
                    VGglobal.global_log_to_file("admin", "id orgadr not found", 1001, 0L);
                }
                if (t_smtpusername == null)
                {
                    VGglobal.global_log_to_file("admin", "id smtpusername not found", 1001, 0L);
                }
                if (t_smtppassword == null)
                {
                    VGglobal.global_log_to_file("admin", "id smtppassword not found", 1001, 0L);
                }
                if (c_enableauth == null)
                {
                    VGglobal.global_log_to_file("admin", "id enableauth not found", 1001, 0L);
                }
                if (c_usessl == null)
                {
                    VGglobal.global_log_to_file("admin", "id usessl not found", 1001, 0L);
                }
            }
        }
        catch (Exception x)
        {
            // Logs the statement being built when the error happened, which may still be empty if
            // the failure came before it.
            VGglobal.global_log_to_file("admin", sql, 77, 0L);
            VGglobal.global_log_to_file("admin", string.Format("Error in updating smtp configuration: {0} ", x.Message), 1039, 0L);
            create_wizarderrormessage(get_tekst(265));
        }
        return returnvalue;
    }

    /// <summary>
    /// Loads all feature profiles and copies the IDs of those named for the standard and enhanced
    /// profiles (with or without the space) and "Deactivated" into the ref parameters. Names are
    /// compared case-insensitively. A parameter that matches nothing keeps its incoming value, and
    /// among several matches the last one wins. Returns 0, or -2 with errormessage set to the
    /// exception text.
    /// </summary>
    private int GetSmartGroupFeatureProfileIDs(LibManager libManager, ref int smartgroupQueueFeatureProfileID, ref int smartgroupReportingFeatureProfileID, ref int smartgroupDeactivatedFeatureProfileID, ref string errormessage)
    {
        int returnvalue = 0;

        try
        {
            SWConfigDataClientLib.Proxies.FeatureProfiles.FeatureProfileEnum featureProfileEnum = libManager.GetFeatureProfileEnum();
            // This must run before the loop below, which reads PrimaryCollection.
            featureProfileEnum.ExecuteAllFilter(new SWConfigDataClientLib.Data.OrderByList());

            VGglobal.global_log_to_file("admin", "getting all features", 7761, 4L);

            foreach (SWConfigDataClientLib.Proxies.FeatureProfiles.FeatureProfileEntry featureProfileEntry in featureProfileEnum.PrimaryCollection)
            {
                VGglobal.global_log_to_file("admin", featureProfileEntry.Name, 7762, 4L);

                // Both spellings map to the same output, so a profile named either way is
                // accepted.
                if ((string.Compare(featureProfileEntry.Name, "VisualGroups Standard", StringComparison.InvariantCultureIgnoreCase) == 0)
                || (string.Compare(featureProfileEntry.Name, "VisualGroupsStandard", StringComparison.InvariantCultureIgnoreCase) == 0)
                 )
                {
                    smartgroupQueueFeatureProfileID = featureProfileEntry.FeatureProfileID;
                }

                if ((string.Compare(featureProfileEntry.Name, "VisualGroups Enhanced", StringComparison.InvariantCultureIgnoreCase) == 0)
                || (string.Compare(featureProfileEntry.Name, "VisualGroupsEnhanced", StringComparison.InvariantCultureIgnoreCase) == 0)
                )
                {
                    smartgroupReportingFeatureProfileID = featureProfileEntry.FeatureProfileID;
                }

                if (string.Compare(featureProfileEntry.Name, "Deactivated", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    smartgroupDeactivatedFeatureProfileID = featureProfileEntry.FeatureProfileID;
                }
            }
            VGglobal.global_log_to_file("admin", "end getting all features", 7763, 4L);
        }
        catch (Exception x)
        {
            errormessage = x.Message;
            VGglobal.global_log_to_file("admin", string.Format("Error in GetSmartGroupFeatureProfileIDs {0}", x.Message), 109, 0L);

            returnvalue = -2;
        }

        return returnvalue;
    }
    /// <summary>
    /// Opens its own LibManager session with the credentials stored in Session and writes two
    /// global config items: this user's queue id and the global URL. Example: curuserid 12 and
    /// curqueueid 3 write "3" to item Queueid under key "Userid-12". Errors are logged and
    /// swallowed, and the caller gets no result.
    /// </summary>
    private void write_queuevars_to_cds(int curuserid, int curqueueid)
    {
        try
        {
            using (SWConfigDataClientLib.LibManager libManager = new SWConfigDataClientLib.LibManager())
            {
                // User name authentication against the admin endpoint read from the registry, with
                // the credentials set just below.
                libManager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.UserName;

                libManager.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
                // Always authenticate with the admin interface of the server
                libManager.Username = Convert.ToString(Session["username"]);
                // Convert.ToString returns an empty string for a missing Session value, so a
                // lapsed session reaches the server as empty credentials and fails in the catch
                // block, not here.
                libManager.Password = Convert.ToString(Session["password"]);

                SWConfigDataClientLib.Proxies.GlobalConfig.GlobalConfigItems swufs = libManager.GetGlobalConfigItems();

                // The queue id is stored as a string under a key built from the user id, so it can
                // later be found from the user id alone.
                swufs.WriteGlobalConfigItem("VisualGroups", string.Format(@"Userid-{0}", curuserid), @"Queueid", string.Format("{0}", curqueueid));
                // write the url...
                swufs.WriteGlobalConfigItem("VisualGroups", "Global", "URL", string.Format(@"http://localhost/visualgroups/ecrvg.aspx?datasource={0}", getdatasourcefromregistry()));
            }
        }
        catch (Exception x)
        {
            string logmessage = string.Format("Error writing to cds {0}", x.Message, 0);
            VGglobal.global_log_to_file("admin", logmessage, 10412, 0L);
        }

    }

}
