/*
 * Static helpers of the VGglobal partial class covering three jobs. The first uploads the login
 * script files for one user from the installation folder to the server's file store. A global
 * setting chooses whether these are the older script files or Lua files, and on the Lua path any
 * older login scripts the user still has are removed first. The second picks a culture name for a
 * user by counting the languages of the queues involved. The third pair writes an encrypted
 * 'Coulance' blob plus an 'intern_check' number to svg_ta_globalsettings, and later tests that
 * number. newcoulancekey only matches what create_coulancekey stored when it is called with the
 * same arguments within the same hour of the same day.
 */
using System;
using System.Collections.Generic;
using Spire.Pdf;
using Spire.Pdf.Fields;
using Spire.Pdf.Widget;
using System.Linq;
using IPPBXCDSClient;
using IPPBXCDSClientLib;
using IPPBXCDSClientLib.Proxies;
using IPPBXCDSClientLib.Proxies.Error;
using IPPBXCDSClientLib.Proxies.Generic;
using IPPBXCDSClientLib.Proxies.User;
using IPPBXCDSClientLib.Proxies.CallLeg;
using IPPBXCDSClientLib.Proxies.CallGroup;
using IPPBXCDSClientLib.Proxies.CallProvider;
using IPPBXCDSClientLib.Proxies.Presence;
using IPPBXCDSClientLib.Proxies.PublicRoute;
using IPPBXCDSClientLib.Proxies.MatrixElements;
using SWConfigDataClientLib;
using System.IO;
using Microsoft.Win32;
using System.ServiceProcess;
using System.Security.Principal;
using IpPbx.Configuration.Model.Configuration.Security;
using IpPbx.Configuration.Model.Configuration.Users.Queues;
using System.Data;
using System.Data.SqlClient;
using System.Security.Cryptography;
using IpPbxSecurity;


/// <summary>
/// global variables and global methods
/// </summary>
public partial class VGglobal
{

    /// <summary>
    /// Returns 0 on success and also when the installation path is empty (nothing is uploaded
    /// then). Returns -3 when curuserid is not positive or when any step outside the setting lookup
    /// throws. errormessage is only written in the outer catch.
    /// </summary>
    public static int uploadfiles_VG_Login_user_static(SWConfigDataClientLib.LibManager libManager, int curuserid, ref string errormessage, bool updatescriptversion)
    {
        // Stays 0 unless the outer catch runs; the early -3 for a bad user id is returned
        // directly.
        int resultvalue = 0;
        int position;
        string installation_map_user_login = string.Empty;
        // True only when exactly one globalsettings row named Lua_ecrscripts exists; it picks both
        // the source folder and the file category used for upload.
        bool update_from_vb_to_lua = false;
        // Set when the user still owns ruleVisualGroupsLogin.vbs. In that case the older files are
        // deleted and every non-wav file in the folder is uploaded, whatever updatescriptversion
        // says.
        bool get_files_needed = false;
        try
        {
            // A failure here is only logged, and the method carries on with update_from_vb_to_lua
            // still false, so it uses the older script folder.
            try
            {
                using (var conn = new SqlConnection(get_registry_generalconnectionstring("admin")))
                {
                    conn.Open();
                    string strcstm;
                    int counterres;

                    strcstm = string.Format("SELECT count(*) from [dbo].[svg_ta_globalsettings] where settingname = '{0}'", "Lua_ecrscripts");

                    global_log_to_file("admin", strcstm, 8888, 4);

                    using (SqlCommand cmd0 = new SqlCommand(strcstm, conn))
                    {

                        counterres = Convert.ToInt32(cmd0.ExecuteScalar());
                    }

                    // A count of 0 or of more than 1 both leave the older script path selected.
                    if (counterres == 1)
                    {
                        update_from_vb_to_lua = true;
                    }
                }
            }
            catch (Exception ex)
            {
                global_log_to_file("admin", string.Format("uploadfiles_VG_Login_user_static for userid {0} error: {1}", curuserid, ex.Message), 78, 4);
            }

            global_log_to_file("admin", string.Format("uploadfiles_VG_Login_user_static for userid {0}", curuserid), 78, 4);
            installation_map_user_login = get_registry_installationpath_static();
            global_log_to_file("admin", string.Format("Upload files from map: {0}", installation_map_user_login), 76, 4);

            // An empty registry path skips all work and the method returns 0.
            if (installation_map_user_login.Length > 0)
            {
                if (!update_from_vb_to_lua)
                {
                    // The trailing-backslash check keeps the join to a single separator, e.g.
                    // "C:\App\" and "C:\App" both become "C:\App\ecr\VG_Login_user".
                    if (installation_map_user_login.EndsWith("\\"))
                    {
                        installation_map_user_login = installation_map_user_login + "ecr\\VG_Login_user";
                    }
                    else
                    {
                        installation_map_user_login = installation_map_user_login + "\\ecr\\VG_Login_user";
                    }
                }
                else
                {
                    if (installation_map_user_login.EndsWith("\\"))
                    {
                        installation_map_user_login = installation_map_user_login + "ecr\\LUA\\Login";
                    }
                    else
                    {
                        installation_map_user_login = installation_map_user_login + "\\ecr\\LUA\\Login";
                    }
                }

                // The user id is checked only after the folder is built, so the log line can name
                // it; errormessage is left untouched on this return.
                if (curuserid <= 0)
                {
                    global_log_to_file("admin", string.Format("Not uploading soundfiles (uploadfiles_VG_Login_user_static) from map: {0}, because curuserid = {1}", installation_map_user_login, curuserid), 176);
                    return -3;
                }


                global_log_to_file("admin", string.Format("Upload files from installation map: {0}", installation_map_user_login), 77, 4);


                // The same facade is used for the lookups, the deletes and the uploads below.
                SWConfigDataClientLib.Proxies.Files.FilesFacade filesfacade = libManager.GetFilesFacade();

                if (update_from_vb_to_lua)
                {
                    // A user-scope ruleVisualGroupsLogin.vbs is the sign that the user still has
                    // the older login scripts and needs the full Lua set.
                    using (var runfilelist = filesfacade.GetFileList("ruleVisualGroupsLogin.vbs",
                           SWConfigDataClientLib.Proxies.Files.FileScope.User,
                           curuserid, false))
                    {
                        if (runfilelist.Count > 0)
                        {
                            get_files_needed = true;
                            global_log_to_file("admin", string.Format("Removing : {0} for swyx userid {1}", "ruleVisualGroups.vbs", curuserid), 77, 4);
                        }
                    }
                    if (get_files_needed)
                    {
                        try
                        {
                            // Each lookup deletes only the first matching entry; any further
                            // entries with the same name stay in place.
                            using (var runfilelist = filesfacade.GetFileList("callrouting.vbs",
                               SWConfigDataClientLib.Proxies.Files.FileScope.User,
                               curuserid, false))
                            {
                                if (runfilelist.Count > 0)
                                {
                                    var runfilelistentry = runfilelist[0];
                                    filesfacade.DeleteIpPbxFile(runfilelistentry.FileID);
                                    global_log_to_file("admin", string.Format("Removing : {0} for swyx userid {1}", runfilelistentry.Name, curuserid), 77, 4);
                                }
                            }
                            using (var runfilelist = filesfacade.GetFileList("ruleVisualGroupsLogin.vbs",
                               SWConfigDataClientLib.Proxies.Files.FileScope.User,
                               curuserid, false))
                            {
                                if (runfilelist.Count > 0)
                                {
                                    var runfilelistentry = runfilelist[0];
                                    filesfacade.DeleteIpPbxFile(runfilelistentry.FileID);
                                    global_log_to_file("admin", string.Format("Removing : {0} for swyx userid {1}", runfilelistentry.Name, curuserid), 77, 4);
                                }
                            }
                            using (var runfilelist = filesfacade.GetFileList("ruleVisualGroupsLogin.rse",
                                SWConfigDataClientLib.Proxies.Files.FileScope.User,
                                curuserid, false))
                            {
                                if (runfilelist.Count > 0)
                                {
                                    var runfilelistentry = runfilelist[0];
                                    filesfacade.DeleteIpPbxFile(runfilelistentry.FileID);
                                    global_log_to_file("admin", string.Format("Removing : {0} for swyx userid {1}", runfilelistentry.Name, curuserid), 77, 4);
                                }
                            }
                            using (var runfilelist = filesfacade.GetFileList("user_book.srb",
                                SWConfigDataClientLib.Proxies.Files.FileScope.User,
                                curuserid, false))
                            {
                                if (runfilelist.Count > 0)
                                {
                                    var runfilelistentry = runfilelist[0];
                                    filesfacade.DeleteIpPbxFile(runfilelistentry.FileID);
                                    global_log_to_file("admin", string.Format("Removing : {0} for swyx userid {1}", runfilelistentry.Name, curuserid), 77, 4);
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            // A failure in any delete stops the remaining deletes, but the upload
                            // loop below still runs.
                            global_log_to_file("admin", string.Format("Error in removing vbs {0}", ex.Message), 78);

                        }

                    }
                }

                // Only top-level files are listed. A missing folder throws, which lands in the
                // outer catch and gives -3.
                IEnumerable<string> filestoupload = System.IO.Directory.EnumerateFiles(installation_map_user_login);

                foreach (string currentFile in filestoupload)
                {
                    // LastIndexOf gives -1 when there is no backslash, so position becomes 0.
                    // Either way Substring(position) is the bare file name used for matching and
                    // as the stored name.
                    position = currentFile.LastIndexOf("\\") + 1;
                    global_log_to_file("admin", string.Format("Trying to upload {0} to swyuserid {1}: update_from_vb_to_lua: {2}", currentFile, curuserid, get_files_needed), 773, 4);

                    // Sound files are never uploaded here; the extension test ignores case.
                    if (!currentFile.EndsWith(".wav", System.StringComparison.InvariantCultureIgnoreCase))
                    {

                        // Every non-wav file is uploaded when migrating or when
                        // updatescriptversion is false. Otherwise only the named login rule files
                        // pass, compared case-insensitively. For example, with updatescriptversion
                        // true and no migration, "helper.vbs" is skipped.
                        if (get_files_needed ||
                            !updatescriptversion ||
                            string.Compare(currentFile.Substring(position), "ruleVisualGroupsLogin.rse", true) == 0 ||
                            string.Compare(currentFile.Substring(position), "ruleVisualgroupsLogin.vbs", true) == 0 ||
                            string.Compare(currentFile.Substring(position), "ruleVisualgroupsLogin.vbs", true) == 0 ||
                            string.Compare(currentFile.Substring(position), "ruleVisualgroupsLogin.lua", true) == 0
                            )
                        {
                            global_log_to_file("admin", string.Format("Actually trying to upload file {0}", currentFile), 78, 4);
                            // The whole file is read into memory before it is sent.
                            byte[] filecontent = System.IO.File.ReadAllBytes(currentFile);

                            // The category and description follow update_from_vb_to_lua rather
                            // than get_files_needed. So a Lua-mode upload with no older files
                            // still goes in as Lua script files.
                            if (update_from_vb_to_lua)
                            {
                                filesfacade.AddIpPbxFile(currentFile.Substring(position),
                                                        SWConfigDataClientLib.Proxies.Files.FileScope.User,
                                                        SWConfigDataClientLib.Proxies.Files.PreDefinedFileCategory.Scriptfiles_Lua,
                                                        curuserid,
                                                        false,
                                                        false,
                                                        "scripting file 2.0.0.3",
                                                        false,
                                                        false,
                                                        string.Empty,
                                                        filecontent,
                                                        true);
                            }
                            else
                            {
                                filesfacade.AddIpPbxFile(currentFile.Substring(position),
                                                         SWConfigDataClientLib.Proxies.Files.FileScope.User,
                                                         SWConfigDataClientLib.Proxies.Files.PreDefinedFileCategory.Scriptfiles_jscript,
                                                         curuserid,
                                                         false,
                                                         false,
                                                         "scripting file 1.16",
                                                         false,
                                                         false,
                                                         string.Empty,
                                                         filecontent,
                                                         true);
                            }
                            global_log_to_file("admin", string.Format("Uploaded {0} to swyuserid {1}", currentFile, curuserid), 773, 4);
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Files already uploaded or deleted before the exception stay as they are; only the
            // return value and message report the failure.
            errormessage = string.Format("Error in uploadfiles_VG_Login_user_static: {0}.", ex.Message);
            global_log_to_file("admin", errormessage, 79);
            resultvalue = -3;
        }
        return resultvalue;
    }

    /// <summary>
    /// Resolves the internal userid for an active swyx user, counts the language of every queue
    /// that user belongs to, and returns the culture name of the most frequent one. If the user has
    /// no queues with a known language, it looks at all active queues instead. In that case it
    /// returns a language only when exactly one language occurs, and an empty string otherwise.
    /// Errors are logged, and the value reached so far is returned.
    /// </summary>
    public static string get_language_for_swyxuser(int swyxuserid)
    {
        string res_language = string.Empty;
        string connectstring = get_registry_generalconnectionstring("ecr");
        int ulkwswyxuserid = 0;
        int deqcount = 0;
        int enqcount = 0;
        int nlqcount = 0;
        int frqcount = 0;
        int itqcount = 0;
        int maxlangcount;
        int supercountfail;

        try
        {
            using (SqlConnection cnn = new SqlConnection(connectstring))
            {
                cnn.Open();
                // Counting first avoids the next ExecuteScalar, which yields null when no row
                // matches, and casting null to int would throw. With several active rows, the
                // first userid returned is used.
                using (var selcmd = new SqlCommand(string.Format("select count(*) from svg_ta_users where swyxuserid = {0} and active = 1", swyxuserid), cnn))
                {
                    supercountfail = (int)selcmd.ExecuteScalar();
                }

                if (supercountfail > 0)
                {
                    using (var selcmd = new SqlCommand(string.Format("select userid from svg_ta_users where swyxuserid = {0} and active = 1", swyxuserid), cnn))
                    {
                        ulkwswyxuserid = (int)selcmd.ExecuteScalar();
                    }
                }
                if (ulkwswyxuserid > 0)
                {
                    // One row comes back per queue membership, so a user in three German queues
                    // adds 3 to deqcount.
                    using (var selcmd = new SqlCommand(string.Format("select language from dbo.svg_ta_queuenames inner join dbo.svg_ta_queuemembers on dbo.svg_ta_queuenames.queuenameid = dbo.svg_ta_queuemembers.queuenameid  where userid = {0} and active = 1", ulkwswyxuserid), cnn))
                    {
                        using (var reader = selcmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                do
                                {
                                    // NULL languages and values outside the five listed enum
                                    // members are not counted.
                                    if (!reader.IsDBNull(0))
                                    {
                                        switch (reader.GetInt32(0))
                                        {
                                            case (int)ECR_queue_languages.de_DE:
                                                deqcount++;
                                                break;
                                            case (int)ECR_queue_languages.en_GB:
                                                enqcount++;
                                                break;
                                            case (int)ECR_queue_languages.nl_NL:
                                                nlqcount++;
                                                break;
                                            case (int)ECR_queue_languages.fr_FR:
                                                frqcount++;
                                                break;
                                            case (int)ECR_queue_languages.it_IT:
                                                itqcount++;
                                                break;
                                        }
                                    }
                                } while (reader.Read());
                            }
                            reader.Close();

                        }



                    }
                }
            }
            // Strict ">" means ties go to the earlier language in the order de, en, nl, fr, it.
            // For example, de=2 and en=2 gives "de-DE", while de=1 and it=3 gives "it-IT".
            if (deqcount > 0 || enqcount > 0 || nlqcount > 0 || frqcount > 0 || itqcount > 0)
            {
                maxlangcount = 0;
                if (deqcount > maxlangcount)
                {
                    maxlangcount = deqcount;
                    res_language = "de-DE";
                }
                if (enqcount > maxlangcount)
                {
                    maxlangcount = enqcount;
                    res_language = "en-GB";
                }
                if (nlqcount > maxlangcount)
                {
                    maxlangcount = nlqcount;
                    res_language = "nl-NL";
                }
                if (frqcount > maxlangcount)
                {
                    maxlangcount = frqcount;
                    res_language = "fr-FR";
                }
                if (itqcount > maxlangcount)
                {
                    maxlangcount = itqcount;
                    res_language = "it-IT";
                }
            }
            else
            {
                // A fresh connection is opened because the first one was disposed when its using
                // block ended.
                using (SqlConnection cnn = new SqlConnection(connectstring))
                {
                    cnn.Open();
                    using (var selcmd = new SqlCommand(string.Format("select language from dbo.svg_ta_queuenames where active = 1"), cnn))
                    {
                        using (var reader = selcmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                do
                                {
                                    if (!reader.IsDBNull(0))
                                    {
                                        switch (reader.GetInt32(0))
                                        {
                                            case (int)ECR_queue_languages.de_DE:
                                                deqcount++;
                                                break;
                                            case (int)ECR_queue_languages.en_GB:
                                                enqcount++;
                                                break;
                                            case (int)ECR_queue_languages.nl_NL:
                                                nlqcount++;
                                                break;
                                            case (int)ECR_queue_languages.fr_FR:
                                                frqcount++;
                                                break;
                                            case (int)ECR_queue_languages.it_IT:
                                                itqcount++;
                                                break;
                                        }
                                    }
                                } while (reader.Read());
                            }
                            reader.Close();

                        }
                    }
                    // langcount counts distinct languages present, and res_language ends as the
                    // last one present in the order de, en, nl, fr, it. For example, only French
                    // queues gives "fr-FR", while German plus French queues give an empty string.
                    int langcount = 0;
                    if (deqcount > 0)
                    {
                        res_language = "de-DE";
                        langcount++;
                    }
                    if (enqcount > 0)
                    {
                        res_language = "en-GB";
                        langcount++;
                    }
                    if (nlqcount > 0)
                    {
                        res_language = "nl-NL";
                        langcount++;
                    }
                    if (frqcount > 0)
                    {
                        res_language = "fr-FR";
                        langcount++;
                    }
                    if (itqcount > 0)
                    {
                        res_language = "it-IT";
                        langcount++;
                    }
                    if (langcount > 1)
                    {
                        res_language = string.Empty;
                    }
                }

            }
        }
        catch (Exception ex)
        {
            // Errors are not rethrown; res_language is returned as it stood when the exception
            // happened.
            global_log_to_file("ecr", string.Format("Error in get_language_for_swyxuser: {0}", ex.Message), 8001);
        }

        global_log_to_file("ecr", string.Format("get_language_for_swyxuser returning {0}", res_language), 8000, 4);

        return res_language;
    }

    /// <summary>
    /// Returns false only when an intern_check row exists and its value equals the number computed
    /// now from the arguments. It returns true when the row is missing, when the values differ, or
    /// on any error. The formula is the same one create_coulancekey writes. Because it uses the
    /// current day of week, hour and day of month, a match needs the same arguments within the same
    /// hour as the stored write.
    /// </summary>
    public static bool newcoulancekey(string callingmodule,
                                      bool enhanced,
                                      int totlicenses,
                                      int licensesystem)
    {
        string connection_string;

        bool nonewkey = true;
        int chk_value;
        int checkvalue;
        DateTime nw = DateTime.Now;

        connection_string = get_registry_generalconnectionstring("admin");
        try
        {
            using (var connection = new SqlConnection(connection_string))
            {
                connection.Open();
                using (var cmd = new SqlCommand("select count(*) from svg_ta_globalsettings where settingname = 'intern_check'", connection))
                {
                    cmd.CommandType = CommandType.Text;
                    // The count guards the next ExecuteScalar, which would yield null for a
                    // missing row.
                    chk_value = Convert.ToInt32(cmd.ExecuteScalar());
                }

                if (chk_value > 0)
                {
                    using (var cmd = new SqlCommand("select settingvalue from svg_ta_globalsettings where settingname = 'intern_check'", connection))
                    {
                        cmd.CommandType = CommandType.Text;
                        // The stored text is converted to int; a non-numeric value throws, is
                        // logged, and leaves the result true.
                        chk_value = Convert.ToInt32(cmd.ExecuteScalar());
                    }
                    // Worked example for a Wednesday (DayOfWeek 3), licensesystem 2, totlicenses
                    // 25, hour 14, day 10, enhanced true: 3*7*153 = 3213, plus 14, plus 25, plus
                    // 14, plus 10, plus 2047, gives 5323.
                    checkvalue = Convert.ToInt32(nw.DayOfWeek) * 7 * 153 +
                                 licensesystem * 7 +
                                 totlicenses +
                                 nw.Hour +
                                 nw.Day +
                                 (enhanced ? 1 : 0) * 2047;
                    if (chk_value == checkvalue)
                    {
                        nonewkey = false;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            global_log_to_file(callingmodule, string.Format("error in newcoulancekey: {0}", ex.Message), 3477);
        }
        return nonewkey;
    }

    /// <summary>
    /// Builds a 256-byte buffer of ASCII filler seeded from the tick count. It then overwrites
    /// scattered positions with a two-digit checksum, the expiry date (now plus coulancedays), both
    /// licence counts, licensesystem, the enhanced flag and characters of serverid. The buffer is
    /// encrypted with machine-scope DPAPI and inserted or updated as the 'Coulance' row, and the
    /// 'intern_check' number is then inserted or updated. Where each field lands depends on k,
    /// which is derived from filler bytes that are never overwritten, so a reader can recompute it
    /// from the decrypted buffer. Errors are only logged.
    /// </summary>
    public static void create_coulancekey(string callingmodule,
                                          bool enhanced,
                                          int totlicenses,
                                          int licensesystem,
                                          string serverid,
                                          int coulancedays,
                                          int supervisorlicenses)
    {
        DateTime nw = DateTime.Now;
        long x;
        long i;
        long ii;
        long iii;
        // Treated as 32 blocks of 8 bytes; each written field takes one slot inside a block,
        // chosen by k.
        byte[] res_bytes = new byte[256];
        long chk_value = 0;
        int bytetemp = 0;
        string connection_string;
        string strcstm;
        int countervalue;
        // Records whether an intern_check row is missing, so the final statement can choose insert
        // or update.
        bool nonewkey = true;

        connection_string = get_registry_generalconnectionstring("admin");
        try
        {
            // Expiry date, e.g. 1 March plus 14 coulancedays gives 15 March. Adding whole days
            // keeps the minute and second of now.
            DateTime nwplusdays = nw.AddDays(coulancedays);

            // Minute and second pick which filler positions get letters instead of digits.
            iii = nwplusdays.Minute;
            ii = nwplusdays.Second;

            using (var connection = new SqlConnection(connection_string))
            {
                connection.Open();
                strcstm = "select count(*) from svg_ta_globalsettings where settingname = 'intern_check'";
                x = DateTime.Now.Ticks;
                using (var cmd = new SqlCommand(strcstm, connection))
                {
                    cmd.CommandType = CommandType.Text;
                    countervalue = Convert.ToInt32(cmd.ExecuteScalar());
                }

                if (countervalue > 0)
                {
                    nonewkey = false;
                }
                else
                {
                    nonewkey = true;

                }


                // x is re-read here and only this value seeds the filler, so two calls in
                // different ticks produce different filler.
                x = DateTime.Now.Ticks;

                for (i = 0; i < 256; i++)
                {
                    // A position gets a letter 'a'..'d' when (second + i) % 6 equals minute % 5,
                    // otherwise a digit '0'..'9'. For example, with second 0 and minute 2,
                    // positions 2, 8, 14, ... get letters.
                    if ((ii + i) % 6 == (iii % 5))
                    {
                        // Ticks are positive, so the modulo is 0..3 and the byte is 97..100.
                        res_bytes[i] = Convert.ToByte(97 + ((x + i * 5) % 4));
                    }
                    else
                    {
                        // Ticks are far larger than i, so the value stays positive and the final %
                        // 10 gives a digit 48..57.
                        res_bytes[i] = Convert.ToByte(48 + (((x - i) / 119) % (i + 21) % 10));
                    }
                }




                // This is integer division, not a single digit: for totlicenses 125 the two lines
                // add 12 and then 5.
                chk_value = chk_value + totlicenses / 10;

                chk_value = chk_value + totlicenses % 10;

                chk_value = chk_value + licensesystem;
                // bytetemp only records progress, so the error log shows which step was reached
                // (10, 20, ..., 50).
                bytetemp = 10;

                // serverid must have at least 36 characters. The skipped indexes 8, 13, 18 and 23
                // are the hyphen places of the 8-4-4-4-12 GUID text layout. A shorter string
                // throws in ElementAt and is logged with bytetemp 10.
                for (i = 0; i < 36; i++)
                {
                    if (i != 8 && i != 13 && i != 18 && i != 23)
                    {
                        char c = serverid.ElementAt((int)i);
                        if (c >= '0' && c <= '9')
                        {
                            // Digits add 0..9 and lowercase hex letters add 10..15 (e.g. 'f' adds
                            // 15); an uppercase letter such as 'A' adds 'A' - 'a' + 10 = -22.
                            chk_value = chk_value + (c - '0');
                        }
                        else
                        {
                            chk_value = chk_value + (c - 'a' + 10);
                        }
                    }
                }
                bytetemp = 20;

                chk_value = chk_value + nwplusdays.Year + nwplusdays.Month * 13 + nwplusdays.Day * 7;
                bytetemp = 30;
                long k = 0;

                // k is the weighted sum of bytes 104..111 with weights 5..12. No later write
                // touches block 104..111, so k can be recomputed from the stored buffer.
                for (i = 104; i < 112; i++)
                {
                    k = k + res_bytes[i] * (i - 99);
                }
                bytetemp = 40;
                // Bytes 105, 175 and 109 are also never overwritten, and the modulo leaves a
                // two-digit checksum 0..99.
                chk_value = chk_value + res_bytes[105] + res_bytes[175] + res_bytes[109];
                chk_value = chk_value % 100;
                bytetemp = 50;
                // Every field uses base + (k + offset) % 8. For example, if k % 8 is 3, the
                // checksum tens digit goes to 8 + 7 = 15 and the units digit to 16 + 5 = 21.
                // Within each block the offsets used are all distinct, so no field overwrites
                // another.
                res_bytes[8 + (k + 4) % 8] = Convert.ToByte(chk_value / 10 + 48);

                res_bytes[16 + (k + 2) % 8] = Convert.ToByte(chk_value % 10 + 48);

                // The four year digits are stored as ASCII characters in three different blocks
                // (24, 184, 192).
                res_bytes[24 + (k + 3) % 8] = Convert.ToByte(nwplusdays.Year / 1000 + 48);
                res_bytes[24 + (k + 4) % 8] = Convert.ToByte((nwplusdays.Year / 100) % 10 + 48);
                res_bytes[184 + (k + 5) % 8] = Convert.ToByte((nwplusdays.Year / 10) % 10 + 48);
                res_bytes[192 + (k + 7) % 8] = Convert.ToByte(nwplusdays.Year % 10 + 48);

                // Month and day are each split into a tens and a units ASCII digit.
                res_bytes[136 + (k + 3) % 8] = Convert.ToByte(nwplusdays.Month / 10 + 48);
                res_bytes[136 + (k + 7) % 8] = Convert.ToByte(nwplusdays.Month % 10 + 48);

                res_bytes[216 + (k + 3) % 8] = Convert.ToByte(nwplusdays.Day / 10 + 48);
                res_bytes[224 + (k + 5) % 8] = Convert.ToByte(nwplusdays.Day % 10 + 48);

                // Five decimal digits of totlicenses are kept, units first, spread over blocks
                // 232, 240, 248 and 40; higher digits are dropped.
                res_bytes[232 + (k + 6) % 8] = Convert.ToByte(totlicenses % 10 + 48);
                res_bytes[240 + (k + 7) % 8] = Convert.ToByte((totlicenses / 10) % 10 + 48);
                res_bytes[248 + (k + 6) % 8] = Convert.ToByte((totlicenses / 100) % 10 + 48);
                res_bytes[40 + (k + 7) % 8] = Convert.ToByte((totlicenses / 1000) % 10 + 48);
                res_bytes[40 + (k + 3) % 8] = Convert.ToByte((totlicenses / 10000) % 10 + 48);

                // supervisorlicenses uses the same blocks as totlicenses, with different offsets.
                res_bytes[232 + (k + 5) % 8] = Convert.ToByte(supervisorlicenses % 10 + 48);
                res_bytes[240 + (k + 6) % 8] = Convert.ToByte((supervisorlicenses / 10) % 10 + 48);
                res_bytes[248 + (k + 4) % 8] = Convert.ToByte((supervisorlicenses / 100) % 10 + 48);
                res_bytes[40 + (k + 2) % 8] = Convert.ToByte((supervisorlicenses / 1000) % 10 + 48);
                res_bytes[40 + (k + 6) % 8] = Convert.ToByte((supervisorlicenses / 10000) % 10 + 48);

                // A single ASCII character, e.g. 2 becomes '2'; values above 207 overflow the byte
                // and throw.
                res_bytes[128 + (k + 6) % 8] = Convert.ToByte(licensesystem + 48);

                // Unlike the other fields, the flag is stored as raw byte 0 or 1, not as an ASCII
                // digit.
                res_bytes[16 + (k + 7) % 8] = Convert.ToByte(enhanced ? 1 : 0);

                // serverid characters are stored as their raw codes; all indexes 0..35 are placed
                // except the four skipped in the checksum loop.
                res_bytes[32 + (k + 2) % 8] = Convert.ToByte(serverid.ElementAt(0));
                res_bytes[48 + (k + 3) % 8] = Convert.ToByte(serverid.ElementAt(1));
                res_bytes[40 + (k + 4) % 8] = Convert.ToByte(serverid.ElementAt(2));
                res_bytes[72 + (k + 4) % 8] = Convert.ToByte(serverid.ElementAt(3));
                res_bytes[64 + (k + 3) % 8] = Convert.ToByte(serverid.ElementAt(4));
                res_bytes[64 + (k + 5) % 8] = Convert.ToByte(serverid.ElementAt(5));
                res_bytes[64 + (k + 2) % 8] = Convert.ToByte(serverid.ElementAt(6));
                res_bytes[72 + (k) % 8] = Convert.ToByte(serverid.ElementAt(7));
                res_bytes[80 + (k + 5) % 8] = Convert.ToByte(serverid.ElementAt(9));
                res_bytes[88 + (k + 2) % 8] = Convert.ToByte(serverid.ElementAt(10));
                res_bytes[88 + (k + 4) % 8] = Convert.ToByte(serverid.ElementAt(11));
                res_bytes[88 + (k + 1) % 8] = Convert.ToByte(serverid.ElementAt(12));
                res_bytes[96 + (k + 1) % 8] = Convert.ToByte(serverid.ElementAt(14));
                res_bytes[208 + (k + 7) % 8] = Convert.ToByte(serverid.ElementAt(15));
                res_bytes[120 + (k + 7) % 8] = Convert.ToByte(serverid.ElementAt(16));
                res_bytes[128 + (k + 3) % 8] = Convert.ToByte(serverid.ElementAt(17));
                res_bytes[128 + (k + 5) % 8] = Convert.ToByte(serverid.ElementAt(19));
                res_bytes[192 + (k) % 8] = Convert.ToByte(serverid.ElementAt(20));
                res_bytes[192 + (k + 3) % 8] = Convert.ToByte(serverid.ElementAt(21));
                res_bytes[184 + (k + 2) % 8] = Convert.ToByte(serverid.ElementAt(22));
                res_bytes[216 + (k + 4) % 8] = Convert.ToByte(serverid.ElementAt(24));
                res_bytes[(k + 2) % 8] = Convert.ToByte(serverid.ElementAt(25));
                res_bytes[(k) % 8] = Convert.ToByte(serverid.ElementAt(26));
                res_bytes[56 + (k + 3) % 8] = Convert.ToByte(serverid.ElementAt(27));
                res_bytes[56 + (k + 5) % 8] = Convert.ToByte(serverid.ElementAt(28));
                res_bytes[200 + (k + 1) % 8] = Convert.ToByte(serverid.ElementAt(29));
                res_bytes[56 + (k + 2) % 8] = Convert.ToByte(serverid.ElementAt(30));
                res_bytes[216 + (k + 2) % 8] = Convert.ToByte(serverid.ElementAt(31));
                res_bytes[24 + (k + 1) % 8] = Convert.ToByte(serverid.ElementAt(32));
                res_bytes[24 + (k + 5) % 8] = Convert.ToByte(serverid.ElementAt(33));
                res_bytes[248 + (k + 5) % 8] = Convert.ToByte(serverid.ElementAt(34));
                res_bytes[184 + (k + 3) % 8] = Convert.ToByte(serverid.ElementAt(35));

                // Decides whether the encrypted blob is inserted or updated.
                strcstm = "select count(*) from svg_ta_globalsettings where settingname = 'Coulance'";
                using (var cmd = new SqlCommand(strcstm, connection))
                {
                    cmd.CommandType = CommandType.Text;
                    countervalue = Convert.ToInt32(cmd.ExecuteScalar());
                }

                // LocalMachine scope lets any process on this machine decrypt it, but not one on
                // another machine. The same coulance_entropy must be passed to
                // ProtectedData.Unprotect.
                byte[] encryptedpwstring = ProtectedData.Protect(res_bytes, coulance_entropy, DataProtectionScope.LocalMachine);
                if (countervalue == 0)
                {
                    // The blob goes in as a parameter, so the binary is not formatted into the SQL
                    // text.
                    strcstm = string.Format("Insert into svg_ta_globalsettings ([settingname], [settingbigbinvalue]) values ('Coulance', @parpw)");
                }
                else
                {
                    // If several 'Coulance' rows exist, all of them receive the new blob.
                    strcstm = string.Format("update svg_ta_globalsettings set [settingbigbinvalue] = @parpw where  [settingname] = 'Coulance'");
                }
                using (var cmd = new SqlCommand(strcstm, connection))
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddWithValue("@parpw", encryptedpwstring);
                    cmd.ExecuteNonQuery();
                }

                if (nonewkey)
                {
                    // Uses nw, captured at entry, with the same formula newcoulancekey recomputes.
                    // A check made in a later hour or on another day will therefore not match.
                    strcstm = string.Format("Insert into svg_ta_globalsettings ([settingname], [settingvalue]) values ('intern_check', '{0}')",
                                            Convert.ToInt32(nw.DayOfWeek) * 7 * 153 +
                                            licensesystem * 7 +
                                            totlicenses +
                                            nw.Hour +
                                            nw.Day +
                                            (enhanced ? 1 : 0) * 2047);
                }
                else
                {
                    strcstm = string.Format("update svg_ta_globalsettings set [settingvalue] = '{0}' where  [settingname] = 'intern_check'",
                                            Convert.ToInt32(nw.DayOfWeek) * 7 * 153 +
                                            licensesystem * 7 +
                                            totlicenses +
                                            nw.Hour +
                                            nw.Day +
                                            (enhanced ? 1 : 0) * 2047);

                }
                using (var cmd = new SqlCommand(strcstm, connection))
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();
                }
            }
        }
        catch (Exception ex)
        {
            // bytetemp is put in front of the message to show the last step reached before the
            // failure.
            global_log_to_file(callingmodule, string.Format("{1} :Error in create_coulancekey: {0}", ex.Message, bytetemp), 3478);
        }
    }

}
