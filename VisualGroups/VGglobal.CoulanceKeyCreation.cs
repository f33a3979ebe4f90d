/*
 * Static VGglobal helpers that work against the SQL databases whose connection strings come from
 * get_registry_generalconnectionstring, and against the file store reached through
 * SWConfigDataClientLib's FilesFacade. The upload routine picks a Lua or VBS source folder from a
 * global setting. When switching a user to Lua it first deletes that user's older script files,
 * then uploads the folder's non-wav files. The language routine counts queue languages for a user,
 * or for all active queues, and turns the counts into a culture name. create_coulancekey writes a
 * DPAPI-protected 256-byte record plus an intern_check value to svg_ta_globalsettings, and
 * newcoulancekey recomputes that value from the current clock to compare it.
 */
using SWConfigDataClientLib;
using SWConfigDataClientLib.Proxies.Files;
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;




public partial class VGglobal
{
    /// <summary>
    /// Uploads the login script files from the installation folder into the user's SwitchWide file
    /// scope, choosing the Lua or VBS variant from a global setting. Returns 0 on success or when
    /// no installation path is found. Returns -3 when curuserid is zero or negative, or when any
    /// step outside the inner try blocks throws; in the throwing case errormessage is also set.
    /// </summary>
    public static int uploadfiles_VG_Login_user_static(SWConfigDataClientLib.LibManager libManager, int curuserid, ref string errormessage, bool updatescriptversion)
    {
        int errorcode = 0;
        int pos;
        string from_folder = string.Empty;
        // Stays false unless the settings query succeeds and finds exactly one row, so any failure
        // leads to the VBS folder.
        bool use_lua = false;
        int count = 0;
        // Becomes true only in Lua mode when the user still has ruleVisualGroupsLogin.vbs; it then
        // triggers the deletions and forces every non-wav file to be uploaded.
        bool delete_vbs_files = false;

        try
        {
            try
            {
                using (SqlConnection connection = new System.Data.SqlClient.SqlConnection(get_registry_generalconnectionstring("admin")))
                {
                    connection.Open();
                    // Counts rows named Lua_ecrscripts; only a count of exactly 1 enables Lua, so
                    // zero rows or duplicates both keep the VBS path.
                    var queryString = string.Format("SELECT count(*) from [dbo].[svg_ta_globalsettings] where settingname = 'Lua_ecrscripts'");
                    VGglobal.global_log_to_file("admin", queryString, 8888, 4L);

                    using (SqlCommand oCmd = new SqlCommand(queryString, connection))
                    {
                        count = Convert.ToInt32(oCmd.ExecuteScalar());
                    }
                    if (count == 1)
                    {
                        use_lua = true;
                    }
                }
            }
            catch (Exception catchexcep)
            {
                // A failed settings lookup is only logged; execution continues with use_lua still
                // false.
                VGglobal.global_log_to_file("admin", string.Format("uploadfiles_VG_Login_user_static for userid {0} error: {1}", curuserid, catchexcep.Message), 78, 4L);
            }

            VGglobal.global_log_to_file("admin", string.Format("uploadfiles_VG_Login_user_static for userid {0}", curuserid), 78, 4L);


            from_folder = get_registry_installationpath_static();
            VGglobal.global_log_to_file("admin", string.Format("Upload files from map: {0}", from_folder), 76, 4L);

            // An empty installation path skips all work and the method returns 0, not an error
            // code.
            if (from_folder.Length > 0)
            {
                if (!use_lua)
                {
                    // The separator is added only when the path lacks a trailing backslash, so
                    // both "C:\App" and "C:\App\" end up as "C:\App\ecr\...".
                    if (from_folder.EndsWith(@"\"))
                    {
                        from_folder += @"ecr\VG_Login_user";
                    }
                    else
                    {
                        from_folder += @"\ecr\VG_Login_user";
                    }
                }
                else
                {
                    if (from_folder.EndsWith(@"\"))
                    {
                        from_folder += @"ecr\LUA\Login";
                    }
                    else
                    {
                        from_folder += @"\ecr\LUA\Login";
                    }
                }

                // This check comes after the folder is built but before any file is touched, so a
                // non-positive user id returns -3 with nothing deleted or uploaded.
                if (curuserid <= 0)
                {
                    VGglobal.global_log_to_file("admin", string.Format("Not uploading soundfiles (uploadfiles_VG_Login_user_static) from map: {0}, because curuserid = {1}", from_folder, curuserid), 176, 0L);
                    return -3;
                }

                VGglobal.global_log_to_file("admin", string.Format("Upload files from installation map: {0}", from_folder), 77, 4L);

                SWConfigDataClientLib.Proxies.Files.FilesFacade filesFacade = libManager.GetFilesFacade();

                if (use_lua)
                {
                    // The presence of the VBS login script in Lua mode marks a user who still has
                    // the older script set.
                    using (SWConfigDataClientLib.Proxies.Files.FileListPrimaryCollection scriptFiles = filesFacade.GetFileList("ruleVisualGroupsLogin.vbs", FileScope.SwitchWide, curuserid, false))
                    {
                        if (scriptFiles.Count > 0)
                        {
                            delete_vbs_files = true;
                            VGglobal.global_log_to_file("admin", string.Format("Removing : {0} for swyx userid {1}", "ruleVisualGroups.vbs", curuserid), 77, 4L);
                        }
                    }
                    // Each of the four lookups below deletes at most the first matching entry; any
                    // further duplicates with the same name stay in place.
                    if (delete_vbs_files)
                    {

                        try
                        {
                            using (SWConfigDataClientLib.Proxies.Files.FileListPrimaryCollection phonelistFiles = filesFacade.GetFileList("callrouting.vbs", FileScope.SwitchWide, curuserid, false))
                            {
                                if (phonelistFiles.Count > 0)
                                {
                                    SWConfigDataClientLib.Proxies.Files.FileListEntry file = phonelistFiles[0];
                                    filesFacade.DeleteIpPbxFile(file.FileID);
                                    VGglobal.global_log_to_file("admin", string.Format("Removing : {0} for swyx userid {1}", file.Name, curuserid), 77, 4L);
                                }
                            }
                            using (SWConfigDataClientLib.Proxies.Files.FileListPrimaryCollection scriptFiles = filesFacade.GetFileList("ruleVisualGroupsLogin.vbs", FileScope.SwitchWide, curuserid, false))
                            {
                                if (scriptFiles.Count > 0)
                                {
                                    SWConfigDataClientLib.Proxies.Files.FileListEntry file = scriptFiles[0];
                                    filesFacade.DeleteIpPbxFile(file.FileID);
                                    VGglobal.global_log_to_file("admin", string.Format("Removing : {0} for swyx userid {1}", file.Name, curuserid), 77, 4L);
                                }
                            }
                            using (SWConfigDataClientLib.Proxies.Files.FileListPrimaryCollection scriptFiles = filesFacade.GetFileList("ruleVisualGroupsLogin.rse", FileScope.SwitchWide, curuserid, false))
                            {
                                if (scriptFiles.Count > 0)
                                {
                                    SWConfigDataClientLib.Proxies.Files.FileListEntry file = scriptFiles[0];
                                    filesFacade.DeleteIpPbxFile(file.FileID);
                                    VGglobal.global_log_to_file("admin", string.Format("Removing : {0} for swyx userid {1}", file.Name, curuserid), 77, 4L);
                                }
                            }
                            using (SWConfigDataClientLib.Proxies.Files.FileListPrimaryCollection scriptFiles = filesFacade.GetFileList("user_book.srb", FileScope.SwitchWide, curuserid, false))
                            {
                                if (scriptFiles.Count > 0)
                                {
                                    SWConfigDataClientLib.Proxies.Files.FileListEntry file = scriptFiles[0];
                                    filesFacade.DeleteIpPbxFile(file.FileID);
                                    VGglobal.global_log_to_file("admin", string.Format("Removing : {0} for swyx userid {1}", file.Name, curuserid), 77, 4L);
                                }
                            }


                        }
                        catch (Exception catchexcep)
                        {
                            // Deletion errors are only logged, and the upload loop below still
                            // runs with delete_vbs_files left true.
                            VGglobal.global_log_to_file("admin", string.Format("Error in removing vbs {0}", catchexcep.Message), 78, 0L);
                        }
                    }
                }
                // Only files directly in the folder are enumerated, not subfolders. A missing
                // folder throws, which the outer catch turns into -3.
                foreach (string file in Directory.EnumerateFiles(from_folder))
                {
                    // pos is the index just past the last backslash, so for
                    // "C:\App\ecr\LUA\Login\ruleVisualgroupsLogin.lua" Substring(pos) yields
                    // "ruleVisualgroupsLogin.lua". With no backslash, pos is 0 and the whole
                    // string is used.
                    pos = file.LastIndexOf(@"\") + 1;
                    VGglobal.global_log_to_file("admin", string.Format("Trying to upload {0} to swyuserid {1}: update_from_vb_to_lua: {2}", file, curuserid, delete_vbs_files), 773, 4L);
                    // Wave files are skipped in either mode; the extension test ignores case.
                    if (!file.EndsWith(".wav", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Every non-wav file is uploaded when migrating from VBS or when
                        // updatescriptversion is false. When updatescriptversion is true and no
                        // migration is under way, only the three login script names are uploaded,
                        // compared case-insensitively.
                        if (delete_vbs_files || updatescriptversion != true || string.Compare(file.Substring(pos), "ruleVisualGroupsLogin.rse", true) == 0 || string.Compare(file.Substring(pos), "ruleVisualgroupsLogin.vbs", true) == 0
                            || string.Compare(file.Substring(pos), "ruleVisualgroupsLogin.lua", true) == 0)
                        {
                            VGglobal.global_log_to_file("admin", string.Format("Actually trying to upload file {0}", file), 78, 4L);
                            // The whole file is read into memory and sent as one byte array.
                            byte[] Data = File.ReadAllBytes(file);
                            if (use_lua)
                            {
                                filesFacade.AddIpPbxFile(file.Substring(pos), SWConfigDataClientLib.Proxies.Files.FileScope.SwitchWide, SWConfigDataClientLib.Proxies.Files.PreDefinedFileCategory.Script, curuserid, false, false, "scripting file 2.0.0.3", false, false, string.Empty, Data, true);
                            }
                            else
                            {
                                filesFacade.AddIpPbxFile(file.Substring(pos), SWConfigDataClientLib.Proxies.Files.FileScope.SwitchWide, SWConfigDataClientLib.Proxies.Files.PreDefinedFileCategory.CallBack, curuserid, false, false, "scripting file 1.16", false, false, string.Empty, Data, true);
                            }
                            VGglobal.global_log_to_file("admin", string.Format("Uploaded {0} to swyuserid {1}", file, curuserid), 773, 4L);
                        }
                    }
                }
            }
        }
        catch (Exception catchexcep)
        {
            // Any exception not caught by the inner blocks ends the loop. Files uploaded before
            // the failure stay uploaded.
            errormessage = string.Format("Error in {0}: {1}.", "uploadfiles_VG_Login_user_static", catchexcep.Message);
            VGglobal.global_log_to_file("admin", errormessage, 79, 0L);
            errorcode = -3;
        }

        return errorcode;
    }
    // return supported language for a swyxuser, for now based on the language setting for the integratoruser and calldesk queue
    // the language setting for the integratoruser is the default and if this is not set the setting for calldeskqueue is used
    // return empty string when no unique supported language is found for this swyxuser
    public static string get_language_for_swyxuser(int swyxuserid)
    {
        // The queue language column holds 0 to 4, mapped below to de-DE, en-GB, nl-NL, fr-FR and
        // it-IT; other values and NULLs are ignored.
        string language = string.Empty;
        string connectionstring = get_registry_generalconnectionstring("ecr");
        int userid = 0;

        int TotDE = 0, TotEN = 0, TotNL = 0, TotFR = 0, TotIT = 0;
        int maxcount = 0;
        int usercount = 0;
        try
        {
            using (SqlConnection connection = new System.Data.SqlClient.SqlConnection(connectionstring))
            {
                connection.Open();

                // The count is taken first so that the userid query runs only when a row exists
                // and ExecuteScalar returns a value to cast.
                var queryString = string.Format("select count(*) from svg_ta_users where swyxuserid = {0} and active = 1", swyxuserid);

                using (SqlCommand oCmd = new SqlCommand(queryString, connection))
                {
                    usercount = (int)oCmd.ExecuteScalar();
                }
                if (usercount > 0)
                {
                    // If several active rows share the swyxuserid, ExecuteScalar returns the
                    // userid from the first row the server returns.
                    queryString = string.Format("select userid from svg_ta_users where swyxuserid = {0} and active = 1", swyxuserid);
                    using (SqlCommand oCmd = new SqlCommand(queryString, connection))
                    {
                        userid = (int)oCmd.ExecuteScalar();
                    }
                }
                // userid stays 0 when no active user row exists. All counters then stay 0, and the
                // fallback over all active queues below is used.
                if (userid > 0)
                {
                    // Yields one row per queue membership, so a user in three German queues adds 3
                    // to TotDE.
                    queryString = string.Format("select language from dbo.svg_ta_queuenames inner join dbo.svg_ta_queuemembers on dbo.svg_ta_queuenames.queuenameid = dbo.svg_ta_queuemembers.queuenameid  where userid = {0} and active = 1", userid);
                    using (SqlCommand oCmd = new SqlCommand(queryString, connection))
                    {
                        using (SqlDataReader oReader = oCmd.ExecuteReader())
                        {
                            if (oReader.Read())
                            {
                                // The first Read already consumed a row, so a do-while is used to
                                // process that row before reading the next one.
                                do
                                {
                                    if (!oReader.IsDBNull(0))
                                    {
                                        switch (oReader.GetInt32(0))
                                        {
                                            case 0:
                                                TotDE++;
                                                break;
                                            case 1:
                                                TotEN++;
                                                break;
                                            case 2:
                                                TotNL++;
                                                break;
                                            case 3:
                                                TotFR++;
                                                break;
                                            case 4:
                                                TotIT++;
                                                break;
                                            default:
                                                break;
                                        }
                                    }

                                } while (oReader.Read());
                            }
                            oReader.Close();
                        }
                    }
                }
            }
            // If any of the user's queues has a known language, the most frequent language wins;
            // otherwise every active queue is considered.
            if (TotDE > 0 || TotEN > 0 || TotNL > 0 || TotFR > 0 || TotIT > 0)
            {
                // The comparisons are strict and run in the order DE, EN, NL, FR, IT, so a tie
                // goes to the earlier one. For example, TotDE = 2 and TotEN = 2 returns de-DE,
                // while TotEN = 3 and TotDE = 2 returns en-GB.
                if (TotDE > maxcount)
                {
                    maxcount = TotDE;
                    language = "de-DE";
                }
                if (TotEN > maxcount)
                {
                    maxcount = TotEN;
                    language = "en-GB";
                }
                if (TotNL > maxcount)
                {
                    maxcount = TotNL;
                    language = "nl-NL";
                }
                if (TotFR > maxcount)
                {
                    maxcount = TotFR;
                    language = "fr-FR";
                }
                if (TotIT > maxcount)
                {
                    maxcount = TotIT;
                    language = "it-IT";
                }
            }
            else
            {
                // Fallback path: a second connection counts languages over all active queues, not
                // just the user's.
                using (SqlConnection connection = new System.Data.SqlClient.SqlConnection(connectionstring))
                {
                    connection.Open();

                    var queryString = string.Format("select language from dbo.svg_ta_queuenames where active = 1");
                    using (SqlCommand oCmd = new SqlCommand(queryString, connection))
                    {
                        using (SqlDataReader oReader = oCmd.ExecuteReader())
                        {
                            if (oReader.Read())
                            {
                                do
                                {
                                    if (!oReader.IsDBNull(0))
                                    {
                                        switch (oReader.GetInt32(0))
                                        {
                                            case 0:
                                                TotDE++;
                                                break;
                                            case 1:
                                                TotEN++;
                                                break;
                                            case 2:
                                                TotNL++;
                                                break;
                                            case 3:
                                                TotFR++;
                                                break;
                                            case 4:
                                                TotIT++;
                                                break;
                                            default:
                                                break;
                                        }
                                    }

                                } while (oReader.Read());
                            }
                            oReader.Close();
                        }
                    }
                    // maxcount is reused here to count how many distinct languages occur. For
                    // example, queues only in nl-NL give maxcount 1 and "nl-NL", while queues in
                    // nl-NL and fr-FR give maxcount 2.
                    maxcount = 0;
                    if (TotDE > 0)
                    {
                        language = "de-DE";
                        maxcount++;
                    }
                    if (TotEN > 0)
                    {
                        language = "en-GB";
                        maxcount++;
                    }
                    if (TotNL > 0)
                    {
                        language = "nl-NL";
                        maxcount++;
                    }
                    if (TotFR > 0)
                    {
                        language = "fr-FR";
                        maxcount++;
                    }
                    if (TotIT > 0)
                    {
                        language = "it-IT";
                        maxcount++;
                    }
                    // More than one distinct language in the fallback yields an empty string. If
                    // no queue has a known language, language was never set and also stays empty.
                    if (maxcount > 1)
                    {
                        language = string.Empty;
                    }
                }
            }
        }
        catch (Exception e)
        {
            // On an exception the method logs and returns the language chosen so far, which is
            // empty unless it was already assigned.
            VGglobal.global_log_to_file("ecr", string.Format("Error in get_language_for_swyxuser: {0}", e.Message), 8001, 0L);
        }
        VGglobal.global_log_to_file("ecr", string.Format("get_language_for_swyxuser returning {0}", language), 8000, 4L);
        return language;
    }
    /// <summary>
    /// Builds a 256-byte record from the arguments, protects it with DPAPI, and stores it under
    /// settingname 'Coulance'. It then stores a numeric intern_check value computed from the
    /// current clock and arguments, which newcoulancekey later compares. Errors are logged, never
    /// thrown.
    /// </summary>
    public static void create_coulancekey(string callingmodule, bool enhanced, int totlicenses, int licensesystem, string serverid, int coulancedays, int supervisorlicenses)
    {
        // currentdate is read once, so the expiry date and the stored intern_check value both use
        // the same instant.
        DateTime currentdate = DateTime.Now;
        long pos, intern_check, pos2, second;
        byte[] TempBytes = new byte[256];

        long checksum = 0;
        // result is only a stage marker (10 to 50) written into the error log, showing how far the
        // buffer construction got before a failure; database errors after that report 50.
        int result = 0;
        int count = 0;
        string connectionstring = get_registry_generalconnectionstring("admin");
        try
        {
            // The minute and second of the expiry date decide which buffer positions hold letters
            // in the fill loop below.
            DateTime expirydate = currentdate.AddDays(coulancedays);
            pos2 = expirydate.Minute;
            second = expirydate.Second;

            using (SqlConnection connection = new System.Data.SqlClient.SqlConnection(connectionstring))
            {
                connection.Open();
                // Whether an intern_check row exists decides below between an insert and an update
                // of that row.
                bool internrecordexists;

                var queryString = "select count(*) from svg_ta_globalsettings where settingname = 'intern_check'";
                intern_check = System.DateTime.Now.Ticks;
                using (SqlCommand oCmd = new SqlCommand(queryString, connection))
                {
                    oCmd.CommandType = CommandType.Text;
                    count = Convert.ToInt32(oCmd.ExecuteScalar());
                }
                if (count > 0)
                {
                    internrecordexists = true;
                }
                else
                {
                    internrecordexists = false;
                }

                // This local intern_check is the Ticks seed for the filler bytes; it is a
                // different value from the intern_check setting written at the end.
                intern_check = System.DateTime.Now.Ticks;

                // Every position is first filled with filler; most of it is later overwritten at
                // computed positions.
                for (pos = 0; pos < 256; pos++)
                {
                    // pos2 % 5 is 0 to 4, so some positions in every run of six match. For
                    // example, second 10 and minute 7 give target 2, so positions 4, 10, 16, …
                    // take a letter.
                    if (((second + pos) % 6) == (pos2 % 5))
                    {
                        // Matching positions get one of the lowercase letters 'a' to 'd' (97 plus
                        // 0 to 3).
                        TempBytes[pos] = (byte)(97 + ((intern_check + (pos * 5)) % 4));
                    }
                    else
                    {
                        // The other positions get an ASCII digit '0' to '9' derived from the seed;
                        // Ticks is far larger than pos, so the value stays positive.
                        TempBytes[pos] = (byte)(48 + (((intern_check - pos) / 119) % (pos + 21)) % 10);
                    }
                }



                // These two lines add the quotient and remainder of totlicenses by 10. For
                // example, totlicenses 25 and licensesystem 1 give 2 + 5 + 1 = 8.
                checksum = checksum + (totlicenses / 10);
                checksum = checksum + (totlicenses % 10);
                checksum = checksum + licensesystem;
                result = 10;

                // serverid must have at least 36 characters, or ElementAt throws and the catch
                // logs stage 10. Indexes 8, 13, 18 and 23, the hyphen positions of a hyphenated
                // GUID string, are skipped.
                for (pos = 0; pos < 36; pos++)
                {
                    if ((pos == 8) || (pos == 13) || (pos == 18) || (pos == 23))
                    {

                    }
                    else
                    {
                        char tempchar = serverid.ElementAt((int)pos);
                        if (tempchar >= '0' && tempchar <= '9')
                        {
                            // A digit adds its numeric value; any other character adds char - 'a'
                            // + 10, so lowercase 'c' adds 12.
                            checksum = checksum + tempchar - '0';
                        }
                        else
                        {
                            checksum = checksum + tempchar - 'a' + 10;
                        }
                    }
                }
                result = 20;
                // The expiry date enters the checksum weighted as year + 13 × month + 7 × day.
                checksum = checksum + expirydate.Year + (expirydate.Month * 13) + (expirydate.Day * 7);
                result = 30;

                long indexsource;
                indexsource = 0;
                // indexsource is a weighted sum of filler bytes 104 to 111 with weights 5 to 12.
                // None of the later writes touch 104 to 111 or 175, so those bytes keep the values
                // used for indexsource and the checksum.
                for (pos = 99 + 5; pos < 99 + 13; pos++)
                {
                    indexsource = indexsource + (TempBytes[pos] * (pos - 99));
                }
                result = 40;
                checksum = checksum + TempBytes[99 + 6] + TempBytes[175] + TempBytes[99 + 10];
                // Only the last two decimal digits of the checksum are kept, 0 to 99.
                checksum = checksum % 100;
                result = 50;
                // Each value is written into an 8-byte block at offset (indexsource + k) % 8. For
                // example, indexsource 4003 puts the checksum tens digit at 8 + (4007 % 8) = 15.
                // Within any one block the k values used are all different, so no write overwrites
                // another.
                TempBytes[8 + ((indexsource + 4) % 8)] = (byte)((checksum / 10) + '0');
                TempBytes[16 + ((indexsource + 2) % 8)] = (byte)((checksum % 10) + '0');
                // The expiry year is stored as four ASCII digits; 2031 becomes '2', '0', '3', '1'
                // spread across blocks 24, 184 and 192.
                TempBytes[24 + ((indexsource + 3) % 8)] = (byte)(((expirydate.Year / 1000)) + '0');
                TempBytes[24 + ((indexsource + 4) % 8)] = (byte)((((expirydate.Year / 100) % 10)) + '0');
                TempBytes[184 + ((indexsource + 5) % 8)] = (byte)((((expirydate.Year / 10) % 10)) + '0');
                TempBytes[192 + ((indexsource + 7) % 8)] = (byte)(((expirydate.Year % 10)) + '0');
                TempBytes[136 + ((indexsource + 3) % 8)] = (byte)((((expirydate.Month / 10))) + '0');
                TempBytes[136 + ((indexsource + 7) % 8)] = (byte)((((expirydate.Month % 10))) + '0');
                TempBytes[216 + ((indexsource + 3) % 8)] = (byte)((((expirydate.Day / 10))) + '0');
                TempBytes[224 + ((indexsource + 5) % 8)] = (byte)((((expirydate.Day % 10))) + '0');
                // totlicenses is written as its lowest five decimal digits, one per position;
                // higher digits are dropped.
                TempBytes[232 + ((indexsource + 6) % 8)] = (byte)((totlicenses % 10) + '0');
                TempBytes[240 + ((indexsource + 7) % 8)] = (byte)(((totlicenses / 10) % 10) + '0');
                TempBytes[248 + ((indexsource + 6) % 8)] = (byte)(((totlicenses / 100) % 10) + '0');
                TempBytes[40 + ((indexsource + 7) % 8)] = (byte)((((totlicenses / 1000) % 10)) + '0');
                TempBytes[40 + ((indexsource + 3) % 8)] = (byte)((((totlicenses / 10000) % 10)) + '0');
                // supervisorlicenses shares blocks 232, 240, 248 and 40 with totlicenses but uses
                // different offsets within each block.
                TempBytes[232 + ((indexsource + 5) % 8)] = (byte)((supervisorlicenses % 10) + '0');
                TempBytes[240 + ((indexsource + 6) % 8)] = (byte)(((supervisorlicenses / 10) % 10) + '0');
                TempBytes[248 + ((indexsource + 4) % 8)] = (byte)(((supervisorlicenses / 100) % 10) + '0');
                TempBytes[40 + ((indexsource + 2) % 8)] = (byte)((((supervisorlicenses / 1000) % 10)) + '0');
                TempBytes[40 + ((indexsource + 6) % 8)] = (byte)((((supervisorlicenses / 10000) % 10)) + '0');
                // licensesystem is stored as a single ASCII character, so only 0 to 9 map to the
                // digits '0' to '9'.
                TempBytes[128 + ((indexsource + 6) % 8)] = (byte)((licensesystem + '0'));
                // The enhanced flag is stored as raw byte 0 or 1, not as an ASCII digit.
                TempBytes[16 + ((indexsource + 7) % 8)] = (byte)((enhanced ? 1 : 0));




                // The 32 non-hyphen serverid characters are copied as raw bytes into scattered
                // positions.
                TempBytes[32 + ((indexsource + 2) % 8)] = (byte)(serverid.ElementAt(0));
                TempBytes[48 + ((indexsource + 3) % 8)] = (byte)(serverid.ElementAt(1));
                TempBytes[40 + ((indexsource + 4) % 8)] = (byte)(serverid.ElementAt(2));
                TempBytes[72 + ((indexsource + 4) % 8)] = (byte)(serverid.ElementAt(3));
                TempBytes[64 + ((indexsource + 3) % 8)] = (byte)(serverid.ElementAt(4));
                TempBytes[64 + ((indexsource + 5) % 8)] = (byte)(serverid.ElementAt(5));
                TempBytes[64 + ((indexsource + 2) % 8)] = (byte)(serverid.ElementAt(6));
                TempBytes[72 + ((indexsource) % 8)] = (byte)(serverid.ElementAt(7));
                TempBytes[80 + ((indexsource + 5) % 8)] = (byte)(serverid.ElementAt(9));
                TempBytes[88 + ((indexsource + 2) % 8)] = (byte)(serverid.ElementAt(10));
                TempBytes[88 + ((indexsource + 4) % 8)] = (byte)(serverid.ElementAt(11));
                TempBytes[88 + ((indexsource + 1) % 8)] = (byte)(serverid.ElementAt(12));
                TempBytes[96 + ((indexsource + 1) % 8)] = (byte)(serverid.ElementAt(14));
                TempBytes[208 + ((indexsource + 7) % 8)] = (byte)(serverid.ElementAt(15));
                TempBytes[120 + ((indexsource + 7) % 8)] = (byte)(serverid.ElementAt(16));
                TempBytes[128 + ((indexsource + 3) % 8)] = (byte)(serverid.ElementAt(17));
                TempBytes[128 + ((indexsource + 5) % 8)] = (byte)(serverid.ElementAt(19));
                TempBytes[192 + ((indexsource) % 8)] = (byte)(serverid.ElementAt(20));
                TempBytes[192 + ((indexsource + 3) % 8)] = (byte)(serverid.ElementAt(21));
                TempBytes[184 + ((indexsource + 2) % 8)] = (byte)(serverid.ElementAt(22));
                TempBytes[216 + ((indexsource + 4) % 8)] = (byte)(serverid.ElementAt(24));
                TempBytes[((indexsource + 2) % 8)] = (byte)(serverid.ElementAt(25));
                TempBytes[((indexsource + 0) % 8)] = (byte)(serverid.ElementAt(26));
                TempBytes[56 + ((indexsource + 3) % 8)] = (byte)(serverid.ElementAt(27));
                TempBytes[56 + ((indexsource + 5) % 8)] = (byte)(serverid.ElementAt(28));
                TempBytes[200 + ((indexsource + 1) % 8)] = (byte)(serverid.ElementAt(29));
                TempBytes[56 + ((indexsource + 2) % 8)] = (byte)(serverid.ElementAt(30));
                TempBytes[216 + ((indexsource + 2) % 8)] = (byte)(serverid.ElementAt(31));
                TempBytes[24 + ((indexsource + 1) % 8)] = (byte)(serverid.ElementAt(32));
                TempBytes[24 + ((indexsource + 5) % 8)] = (byte)(serverid.ElementAt(33));
                TempBytes[248 + ((indexsource + 5) % 8)] = (byte)(serverid.ElementAt(34));
                TempBytes[184 + ((indexsource + 3) % 8)] = (byte)(serverid.ElementAt(35));

                queryString = "select count(*) from svg_ta_globalsettings where settingname = 'Coulance'";

                using (SqlCommand oCmd = new SqlCommand(queryString, connection))
                {
                    oCmd.CommandType = CommandType.Text;
                    count = Convert.ToInt32(oCmd.ExecuteScalar());
                }

                // DataProtectionScope.LocalMachine lets any process on the same machine unprotect
                // the bytes when it supplies the same coulance_entropy.
                byte[] passwd2 = System.Security.Cryptography.ProtectedData.Protect(TempBytes, coulance_entropy, DataProtectionScope.LocalMachine);



                // The 'Coulance' row is inserted on first use and updated afterwards; the
                // protected bytes are always passed as a parameter.
                if (count == 0)
                {
                    queryString = string.Format("Insert into svg_ta_globalsettings ([settingname], [settingbigbinvalue]) values ('Coulance', @parpw)");
                }
                else
                {
                    queryString = string.Format("update svg_ta_globalsettings set [settingbigbinvalue] = @parpw where  [settingname] = 'Coulance'");
                }
                using (SqlCommand oCmd = new SqlCommand(queryString, connection))
                {
                    oCmd.CommandType = CommandType.Text;
                    oCmd.Parameters.AddWithValue("@parpw", passwd2);
                    oCmd.ExecuteNonQuery();
                }
                if (!internrecordexists)
                {
                    // The stored value is DayOfWeek × 1071 + licensesystem × 7 + totlicenses +
                    // Hour + Day + 2047 if enhanced. For example, Wednesday (3) at 14:xx on day 5,
                    // with licensesystem 1, totlicenses 25 and enhanced true, gives 3213 + 7 + 25
                    // + 14 + 5 + 2047 = 5311.
                    queryString = string.Format("Insert into svg_ta_globalsettings ([settingname], [settingvalue]) values ('intern_check', '{0}')", ((((int)(currentdate.DayOfWeek)) * 7 * 153) + (licensesystem * 7) + totlicenses + currentdate.Hour + (currentdate.Day) + ((enhanced ? 1 : 0) * 2047)));
                }
                else
                {
                    queryString = string.Format("update svg_ta_globalsettings set [settingvalue] = '{0}' where  [settingname] = 'intern_check'", ((((int)(currentdate.DayOfWeek)) * 7 * 153) + (licensesystem * 7) + totlicenses + currentdate.Hour + (currentdate.Day) + ((enhanced ? 1 : 0) * 2047)));
                }

                using (SqlCommand oCmd = new SqlCommand(queryString, connection))
                {
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                }
            }

        }
        catch (Exception e)
        {
            // The log message leads with the stage marker, so a malformed serverid shows up as "10
            // :Error…".
            VGglobal.global_log_to_file(callingmodule, string.Format("{1} :Error in create_coulancekey: {0}", e.Message, result), 3478, 0L);
        }
    }
    /// <summary>
    /// Returns false only when the stored intern_check equals the value computed now with the same
    /// formula and arguments as create_coulancekey, which requires the same day of week, day of
    /// month and hour. A missing row, a mismatch or any error returns true.
    /// </summary>
    public static bool newcoulancekey(string callingmodule, bool enhanced, int totlicenses, int licensesystem)
    {
        string connectionstring = get_registry_generalconnectionstring("admin");


        bool result = true;

        DateTime currentdate = DateTime.Now;

        try
        {
            using (SqlConnection connection = new System.Data.SqlClient.SqlConnection(connectionstring))
            {
                connection.Open();
                var queryString = "select count(*) from svg_ta_globalsettings where settingname = 'intern_check'";

                using (SqlCommand oCmd = new SqlCommand(queryString, connection))
                {
                    oCmd.CommandType = CommandType.Text;
                    // The row count is checked first so that the value query runs only when an
                    // intern_check row exists.
                    var intvalue = Convert.ToInt32(oCmd.ExecuteScalar());
                    if (intvalue > 0)
                    {
                        queryString = "select settingvalue from svg_ta_globalsettings where settingname = 'intern_check'";
                        using (SqlCommand oCmd2 = new SqlCommand(queryString, connection))
                        {
                            oCmd2.CommandType = CommandType.Text;
                            // The stored settingvalue string is parsed to int. A non-numeric value
                            // throws, is logged, and leaves result true.
                            intvalue = Convert.ToInt32(oCmd2.ExecuteScalar());
                            // Convert.ToInt32 on DayOfWeek gives the same number as the (int) cast
                            // in create_coulancekey. With the example inputs it matches 5311 only
                            // within that same hour.
                            if (intvalue == ((Convert.ToInt32(currentdate.DayOfWeek) * 7 * 153) + (licensesystem * 7) + totlicenses + currentdate.Hour + (currentdate.Day) + ((enhanced ? 1 : 0) * 2047)))
                            {
                                result = false;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            // Any database or parse failure is logged and the method still returns true.
            VGglobal.global_log_to_file(callingmodule, string.Format("error in newcoulancekey: {0}", e.Message), 3477, 0L);
        }
        return result;
    }
}
