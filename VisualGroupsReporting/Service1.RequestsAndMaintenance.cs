/*
 * Runs the service's maintenance and on-demand reporting jobs against the reporting database.
 * get_avatarbitmaps copies user avatar files from the PBX configuration web service into a local
 * folder and records their names. do_privacy_things applies the retention settings: it clears
 * caller details, deletes old mail and session rows, and deletes aged report files through
 * ProcessDirectory and ProcessFile. requests builds and mails each pending report request, and
 * update_userslog closes and reopens the session rows of active agents. Connections come from
 * get_registry_generalconnectionstring, and stored SMTP passwords are decoded by decrypt_password.
 * Most methods catch their own errors and log them with a numeric code and a pos marker showing
 * how far they got, instead of throwing.
 */
using Spire.Pdf;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net.Mail;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.ServiceProcess;
using System.Text;
using System.Text.RegularExpressions;

namespace EvvaNia
{
    public partial class Service1 : ServiceBase
    {
        /// <summary>
        /// Refreshes the avatar column of svg_ta_users. For each user row with all three columns
        /// set, it asks the configuration service for that user's avatar files. It copies the first
        /// listed file into the avatars folder and stores its file name, or sets avatar to null
        /// when none is listed. A failure for one user is logged and the loop moves on. A failure
        /// in login, setup or the user query is caught by the outer handler and ends the run.
        /// </summary>
        protected void get_avatarbitmaps()
        {
            int userid;
            int swyxuserid;
            string name;
            string avatarsloc;
            string swyxadminuser = string.Empty;
            string swyxadminpassword = string.Empty;
            // Filled by ref, together with the two strings above, by get_swyxuserinfo; the user
            // name and password become the login of the configuration client below.
            int swyxuserid4admin = 0;

            // The path already ends with a backslash, so file names are appended directly to it
            // when the copies are written.
            avatarsloc = VGglobal.get_registry_installationpath("reporting") + @"\iisfiles\avatars\";
            try
            {
                // Disposed in the finally below, whether the login, the query or the loop fails.
                SWConfigDataClientLib.LibManager theLib = new SWConfigDataClientLib.LibManager();
                try
                {
                    VGglobal.global_log_to_file("reporting", string.Format("Going to cds Swyx user "), 0, 4);
                    VGglobal.get_swyxuserinfo("reporting", ref swyxuserid4admin, ref swyxadminuser, ref swyxadminpassword, true);
                    // The authentication mode, the credentials and the web service base URL are
                    // all set on this object before GetFilesFacade creates the facade that every
                    // per-user lookup goes through.
                    theLib.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.UsernamePassword;

                    theLib.Username = swyxadminuser;
                    theLib.Password = swyxadminpassword;
                    theLib.WSBaseUrl = VGglobal.get_registry_swyxadmin("user");

                    SWConfigDataClientLib.Proxies.Files.FilesFacade filesFacade = theLib.GetFilesFacade();
                    // One-element category filter, so the listing returns only files of the
                    // predefined user avatar category.
                    string[] PreDefinedFileCategories = { SWConfigDataClientLib.Proxies.Files.PreDefinedFileCategory.UserAvatar.ToString() };

                    SqlDataReader rdrAvatars;
                    string conn = VGglobal.get_registry_generalconnectionstring("admin");
                    // Two connections to the same database are used. cony1 carries the reader over
                    // svg_ta_users, which stays open for the whole loop, while cony2 runs the
                    // per-user updates. A connection with an open data reader cannot execute
                    // another command unless multiple active result sets are enabled in its
                    // connection string.
                    using (SqlConnection cony1 = new SqlConnection(conn))
                    {
                        cony1.Open();
                        using (SqlConnection cony2 = new SqlConnection(conn))
                        {
                            cony2.Open();
                            string queryAvatars = "select userid, swyxuserid, name from  [dbo].[svg_ta_users]";
                            using (SqlCommand commA = new SqlCommand(queryAvatars, cony1))
                            {
                                commA.CommandType = CommandType.Text;
                                using (rdrAvatars = commA.ExecuteReader())
                                {
                                    if (rdrAvatars.Read())
                                    {
                                        do
                                        {
                                            // A row with a null userid, swyxuserid or name is
                                            // skipped entirely, so its avatar column keeps
                                            // whatever value it had.
                                            if (!rdrAvatars.IsDBNull(0) && !rdrAvatars.IsDBNull(1) && !rdrAvatars.IsDBNull(2))
                                            {
                                                userid = rdrAvatars.GetInt32(0);
                                                swyxuserid = rdrAvatars.GetInt32(1);
                                                name = rdrAvatars.GetString(2);
                                                try
                                                {
                                                    string avatarname = null;
                                                    // Lists this user's files in the avatar category;
                                                    // only the first entry of the result is used, even
                                                    // when several are returned.
                                                    SWConfigDataClientLib.Proxies.Files.FileListPrimaryCollection fileSet = filesFacade.GetFileList("%", SWConfigDataClientLib.Proxies.Files.FileScope.PredefinedCategory, PreDefinedFileCategories, swyxuserid, false);
                                                    if (fileSet.Count == 0)
                                                    {
                                                        VGglobal.global_log_to_file("reporting", string.Format("No avatar bitmap for {0}", userid), 100, 4);
                                                        // queryAvatars is reused for the update statement;
                                                        // the select it held has already been executed and
                                                        // its reader stays open on cony1.
                                                        queryAvatars = string.Format("Update [dbo].[svg_ta_users] set avatar = null where userid = {0}", userid);
                                                    }
                                                    else
                                                    {
                                                        VGglobal.global_log_to_file("reporting", string.Format("Avatar bitmap for {0}: {1}", userid, fileSet[0].Name, fileSet[0]), 100, 4);

                                                        SWConfigDataClientLib.Proxies.Files.FileListEntry file = fileSet[0];
                                                        //get the avatar file
                                                        using (FileStream fs = File.OpenRead(filesFacade.GetIpPbxFile(file)))
                                                        {
                                                            // The copy runs in 1024-byte chunks. Each Write uses
                                                            // bytesread, so the last partial chunk is written at
                                                            // its real length: a 2500-byte file is copied as
                                                            // 1024, 1024 and 452 bytes.
                                                            byte[] fileContents = new byte[1024];
                                                            // The local name is the service user id, an
                                                            // underscore and the service's file name, so user 17
                                                            // with file a.png gives 17_a.png. avatarname below
                                                            // is built the same way, so the stored name matches
                                                            // the file on disk.
                                                            using (FileStream khImage = File.OpenWrite(avatarsloc + Convert.ToString(swyxuserid) + "_" + file.Name))
                                                            {
                                                                int bytesread;
                                                                while ((bytesread = fs.Read(fileContents, 0, fileContents.Length)) > 0)
                                                                {
                                                                    khImage.Write(fileContents, 0, bytesread);
                                                                }
                                                            }
                                                        }
                                                        avatarname = Convert.ToString(swyxuserid) + "_" + file.Name;
                                                        // The file name goes in as the @avatar parameter;
                                                        // the user id is formatted into the statement from
                                                        // the integer read above.
                                                        queryAvatars = string.Format("Update [dbo].[svg_ta_users] set avatar = @avatar where userid = {0}", userid);
                                                    }
                                                    using (SqlCommand commB = new SqlCommand(queryAvatars, cony2))
                                                    {
                                                        // avatarname stays null on the no-avatar branch,
                                                        // whose statement has no @avatar placeholder, so the
                                                        // parameter is added only when the statement uses
                                                        // it.
                                                        if (avatarname != null)
                                                            commB.Parameters.AddWithValue("@avatar", avatarname);
                                                        commB.ExecuteNonQuery();
                                                    }
                                                }

                                                catch (Exception e)
                                                {
                                                    // Per-user failures, such as a listing error or a
                                                    // file that cannot be opened or written, are logged
                                                    // with the user id, and the next row is still
                                                    // processed.
                                                    VGglobal.global_log_to_file("reporting", string.Format("Error in get_avatarbitmaps inner function {0} for userid {1}", e.Message, userid), 1200, 0);
                                                }
                                            }
                                        }
                                        while (rdrAvatars.Read());
                                    }
                                    rdrAvatars.Close();
                                }
                            }
                        }
                    }
                }

                finally
                {
                    if (theLib != null)
                        theLib.Dispose();
                }
            }
            catch (Exception e)
            {
                VGglobal.global_log_to_file("reporting", string.Format("Error in get_avatarbitmaps {0}", e.Message), 1200, 0);
            }
        }

        // Retention settings of the admin (svg_ta_globalsettings, days; missing or 0 = keep): remove privacy sensitive data older than that.
        private void do_privacy_things()
        {
            // pos records the stage reached for the outer error log: 1 reading settings, 2
            // building statements, 3 running them, 4 looking up the report path, 5 sweeping files.
            int pos = 0;
            // A retention value that is missing, null or not an integer stays 0, and each cleanup
            // block below only runs when its value is above 0.
            int callerinformationretentiondays = 0, mailinformationretentiondays = 0, userinformationretentiondays = 0;
            List<string> queries = new List<string>();
            try
            {
                using (SqlConnection con = new SqlConnection(get_registry_generalconnectionstring()))
                {
                    con.Open();
                    pos = 1;
                    using (SqlCommand comm0 = new SqlCommand("select [settingname], [settingvalue] from svg_ta_globalsettings where settingname = 'callerinformationretentiondays' or settingname = 'mailinformationretentiondays' or settingname = 'userinformationretentiondays'", con))
                    {
                        SqlDataReader rdr = comm0.ExecuteReader();
                        while (rdr.Read())
                        {
                            int days;
                            // The value is trimmed before parsing, so " 30 " counts as 30; a row
                            // with a null name or value, or a non-numeric value, is skipped
                            // without changing any setting.
                            if (rdr.IsDBNull(0) || rdr.IsDBNull(1) || !int.TryParse(rdr.GetString(1).Trim(), out days))
                                continue;
                            // The setting name is lower-cased before matching, so differences in
                            // letter case in the stored name still select the right variable.
                            switch (rdr.GetString(0).ToLower())
                            {
                                case "callerinformationretentiondays": callerinformationretentiondays = days; break;
                                case "mailinformationretentiondays": mailinformationretentiondays = days; break;
                                case "userinformationretentiondays": userinformationretentiondays = days; break;
                            }
                        }
                        rdr.Close();
                    }
                    // Logs the three values actually used, including zeros for retention kinds
                    // that are switched off.
                    global_log_to_file(string.Format("do_privacy_things: caller {0} mail {1} user {2} days", callerinformationretentiondays, mailinformationretentiondays, userinformationretentiondays), 1020, 3);
                    pos = 2;
                    // Caller details are anonymised in place rather than deleted, so the call rows
                    // and their counts remain. The is-not-null test limits the update to rows not
                    // yet cleared. With 30 days, a row whose starttime is 31 days before now loses
                    // its number and name, while a 29-day-old row keeps them.
                    if (callerinformationretentiondays > 0)
                    {
                        // who called: number and name of the caller in the call history and in the agents' call logs
                        queries.Add(string.Format("update svg_ta_queue set [calling] = null, [callingname] = null where [starttime] < dateadd(day, -{0}, getdate()) and ([calling] is not null or [callingname] is not null)", callerinformationretentiondays));
                        // Applies the same cutoff to the agents' call log, clearing the peer
                        // number and the peer's user name.
                        queries.Add(string.Format("update svg_ta_usercalls set [peersnumber] = null, [peerspabxusername] = null where [starttime] < dateadd(day, -{0}, getdate()) and ([peersnumber] is not null or [peerspabxusername] is not null)", callerinformationretentiondays));
                    }
                    // The delete rows from svg_ta_smtpmails by startdatetime; the matching report
                    // files on disk are handled after all statements have run.
                    if (mailinformationretentiondays > 0)
                    {
                        // the report mails (recipients, bodies, attachment paths); the report files follow below
                        queries.Add(string.Format("delete from svg_ta_smtpmails where [startdatetime] < dateadd(day, -{0}, getdate())", mailinformationretentiondays));
                    }
                    // Only closed sessions are deleted, by the age of their logout; a session
                    // still open (logout null) is kept whatever its age.
                    if (userinformationretentiondays > 0)
                    {
                        // what the agents did: closed login sessions and their call logs
                        queries.Add(string.Format("delete from svg_ta_userslog where [logout] is not null and [logout] < dateadd(day, -{0}, getdate())", userinformationretentiondays));
                        // Under this setting the agents' call rows are deleted outright, while the
                        // caller setting above only nulls their peer columns.
                        queries.Add(string.Format("delete from svg_ta_usercalls where [starttime] < dateadd(day, -{0}, getdate())", userinformationretentiondays));
                    }
                    pos = 3;
                    // Each statement runs in its own try, so a failing statement is logged with
                    // its text and the remaining ones still run.
                    foreach (string query in queries)
                    {
                        try
                        {
                            global_log_to_file(query, 1021, 3);
                            using (SqlCommand comm1 = new SqlCommand(query, con))
                            {
                                comm1.ExecuteNonQuery();
                            }
                        }
                        catch (Exception e)
                        {
                            global_log_to_file(string.Format("Error in do_privacy_things (query = {1}): {0}", e.Message, query), 7547, 0);
                        }
                    }
                    pos = 4;
                    // Report files are only aged under the mail retention setting, using the same
                    // number of days as the mail rows.
                    if (mailinformationretentiondays > 0)
                    {
                        // the report files, in the folder create_filename writes them to
                        string mappath = string.Empty;
                        using (SqlCommand comm2 = new SqlCommand("select settingvalue from [dbo].[svg_ta_globalsettings] where [settingname] = 'reportbasepath'", con))
                        {
                            object o = comm2.ExecuteScalar();
                            if (o != null && o != DBNull.Value)
                                mappath = o.ToString().Trim();
                        }
                        // If the reportbasepath setting is absent, blank, or names a folder that
                        // does not exist, the application data folder of the account the service
                        // runs under is used instead, with a trailing backslash added.
                        if (mappath.Length == 0 || !Directory.Exists(mappath))
                        {
                            mappath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                            if (!mappath.EndsWith("\\"))
                                mappath = mappath + @"\";
                        }
                        // The subfolder is appended without a separator, so a configured
                        // reportbasepath has to end with a backslash for the two parts to join
                        // into a valid path.
                        mappath = mappath + @"Swyx\VisualGroups\reporting";
                        pos = 5;
                        // Only subdirectories of the reporting folder are swept; files lying
                        // directly in it, and the folder itself, are never deleted here.
                        if (Directory.Exists(mappath))
                        {
                            foreach (string subdirectory in Directory.GetDirectories(mappath))
                            {
                                // An exception while listing or deleting a file is not caught per
                                // file. It reaches the outer catch, is logged with pos 5 and ends
                                // the rest of the sweep.
                                ProcessDirectory(subdirectory, mailinformationretentiondays);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                global_log_to_file(string.Format("Error in do_privacy_things (pos = {0}): {1}", pos, e.Message), 7548, 0);
            }
        }

        // Process all files in the directory passed in, recurse on any directories 
        // that are found, and process the files they contain.
        private void ProcessDirectory(string targetDirectory, int mailinformationretentiondays)
        {
            // A directory counts as empty only if it had no files and no subdirectories when it
            // was listed. A folder whose old files are all deleted in this pass is therefore
            // removed on a later run, and empty parents disappear one level per run.
            bool directoyEmpty = true;
            global_log_to_file(string.Format("Processed map '{0}'.", targetDirectory), 1009, 4);
            // Process the list of files found in the directory.
            string[] fileEntries = Directory.GetFiles(targetDirectory);
            foreach (string fileName in fileEntries)
            {
                directoyEmpty = false;
                // Each file is judged on its own creation time, so a folder can end up keeping
                // only its newer files.
                ProcessFile(fileName, mailinformationretentiondays);
            }
            // Recurse into subdirectories of this directory.
            string[] subdirectoryEntries = Directory.GetDirectories(targetDirectory);
            foreach (string subdirectory in subdirectoryEntries)
            {
                directoyEmpty = false;
                // Recursion is depth-first, so the retention days are passed down to every nested
                // level.
                ProcessDirectory(subdirectory, mailinformationretentiondays);
            }
            if (directoyEmpty)
            {
                try
                {
                    global_log_to_file(string.Format("Deleting empty directory {0}", targetDirectory), 11, 4);
                    // Deleted without the recursive flag: if anything has appeared in the folder
                    // meanwhile the call throws, and that error is logged without stopping the
                    // sweep.
                    Directory.Delete(targetDirectory);
                }
                catch (Exception e)
                {
                    global_log_to_file(string.Format("Error deleting directory {0}: {1}", targetDirectory, e.Message), 10, 0);
                }
            }
        }

        /// <summary>
        /// Deletes the file when it was created more than the given number of days before now. With
        /// 30 days, a file created 30 days and one hour ago is deleted and one created 29 days ago
        /// is kept. Creation time is used, not last-write time, so a rewritten file still ages from
        /// when it was first created.
        /// </summary>
        private void ProcessFile(string path, int mailinformationretentiondays)
        {
            FileInfo fi = new FileInfo(path);

            if (fi.CreationTime < DateTime.Now.AddDays(-1 * mailinformationretentiondays))
            {
                fi.Delete();
                global_log_to_file(string.Format("Processed file '{0}' deleted.", path), 1009, 4);
            }
            else
            {
                global_log_to_file(string.Format("Processed file '{0}' not deleted.", path), 1009, 4);
            }
        }


        /// <summary>
        /// Produces every pending report request. It loads the unprocessed requests with their
        /// report definitions, then, per request, parses the requested date range, builds the PDFs,
        /// mails them, and stamps the request as processed. Requests that are not stamped stay
        /// pending and are read again by the next call.
        /// </summary>
        private void requests(string connectionstring, string database)
        {
            string query = string.Empty;
            string attachmentlist;
            DateTime startreport;
            DateTime endreport;
            // Becomes true once the license check passes on the first request, so the check and
            // update_hanging_lines run once per call, before the first report is built.
            bool anyreport = false;
            try
            {
                int i;
                SqlDataReader rdr = null;
                // All rows are collected into reps and the reader is closed before any report is
                // built. The same connection con is then used by the mail step and the processed
                // update, which could not run while a reader was open on it.
                List<REPORTSTRUCT> reps = new List<REPORTSTRUCT>();


                using (SqlConnection con = new SqlConnection(connectionstring))
                {
                    con.Open();
                    try
                    {
                        // Only requests whose processed column is null are read; each joined row
                        // carries the definition's mail and layout fields plus the request text
                        // and the request id.
                        query = "SELECT [dbo].[svg_ta_reportdefinitions].[reportid],[name],[frequencytype],[frequencydaysofweek],[frequencyexecutiontime],[reportdatetype]" +
                            ", [torecipients]  ,[ccrecipients] ,[subject] ,[body]    ,[htmllayout] ,[importance]   ,[readconfirmation] ,[attachments]    ,[hiddenattachments]" +
                            "  ,[smtpconfigurationid]  ,[language]    ,[starttime_officehours]  ,[endtime_officehours]     ,[interval_in_minutes]   ,[bccrecipients]" +
                            " , [request] , [reportrequestid]  " +
                            " FROM [dbo].[svg_ta_reportdefinitions] inner join [dbo].[svg_ta_reportrequests] on [dbo].[svg_ta_reportdefinitions].[reportid] = [dbo].[svg_ta_reportrequests].[reportid] where processed is null";

                        using (SqlCommand cmd = new SqlCommand(query, con))
                        {
                            cmd.CommandType = CommandType.Text;
                            rdr = cmd.ExecuteReader();
                            if (rdr.Read())
                            {
                                do
                                {
                                    REPORTSTRUCT rep = new REPORTSTRUCT();
                                    // Null columns get defaults: 0 for numbers, an empty string
                                    // for text, false for flags, and DateTime.Now for the three
                                    // time columns.
                                    if (rdr.IsDBNull(0)) rep.m_reportid = 0;
                                    else rep.m_reportid = rdr.GetInt32(0);

                                    if (rdr.IsDBNull(1)) rep.m_name = string.Empty;
                                    else rep.m_name = rdr.GetString(1);

                                    if (rdr.IsDBNull(2)) rep.m_frequencytype = 0;
                                    else rep.m_frequencytype = rdr.GetInt32(2);

                                    if (rdr.IsDBNull(3)) rep.m_frequencydaysofweek = 0;
                                    else rep.m_frequencydaysofweek = rdr.GetInt32(3);

                                    if (rdr.IsDBNull(4)) rep.m_frequencyexecutiontime = DateTime.Now;
                                    else rep.m_frequencyexecutiontime = rdr.GetDateTime(4);

                                    if (rdr.IsDBNull(5)) rep.m_reportdatetype = 0;
                                    else rep.m_reportdatetype = rdr.GetInt32(5);

                                    if (rdr.IsDBNull(6)) rep.m_torecipients = string.Empty;
                                    else rep.m_torecipients = rdr.GetString(6);

                                    if (rdr.IsDBNull(7)) rep.m_ccrecipients = string.Empty;
                                    else rep.m_ccrecipients = rdr.GetString(7);

                                    if (rdr.IsDBNull(8)) rep.m_subject = string.Empty;
                                    else rep.m_subject = rdr.GetString(8);

                                    if (rdr.IsDBNull(9)) rep.m_body = string.Empty;
                                    else rep.m_body = rdr.GetString(9);

                                    if (rdr.IsDBNull(10)) rep.m_htmllayout = false;
                                    else rep.m_htmllayout = rdr.GetBoolean(10);

                                    if (rdr.IsDBNull(11)) rep.m_importance = false;
                                    else rep.m_importance = rdr.GetBoolean(11);

                                    if (rdr.IsDBNull(12)) rep.m_readconfirmation = false;
                                    else rep.m_readconfirmation = rdr.GetBoolean(12);

                                    if (rdr.IsDBNull(13)) rep.m_attachments = string.Empty;
                                    else rep.m_attachments = rdr.GetString(13);

                                    if (rdr.IsDBNull(14)) rep.m_hiddenattachments = string.Empty;
                                    else rep.m_hiddenattachments = rdr.GetString(14);

                                    if (rdr.IsDBNull(15)) rep.m_smtpconfigurationid = 0;
                                    else rep.m_smtpconfigurationid = rdr.GetInt32(15);

                                    if (rdr.IsDBNull(16)) rep.m_language = 0;
                                    else rep.m_language = rdr.GetInt32(16);

                                    if (rdr.IsDBNull(17)) rep.m_starttime_officehours = DateTime.Now;
                                    else rep.m_starttime_officehours = rdr.GetDateTime(17);

                                    if (rdr.IsDBNull(18)) rep.m_endtime_officehours = DateTime.Now;
                                    else rep.m_endtime_officehours = rdr.GetDateTime(18);

                                    if (rdr.IsDBNull(19)) rep.m_interval_in_minutes = 0;
                                    else rep.m_interval_in_minutes = rdr.GetInt32(19);

                                    if (rdr.IsDBNull(20)) rep.m_bccrecipients = string.Empty;
                                    else rep.m_bccrecipients = rdr.GetString(20);

                                    if (rdr.IsDBNull(21)) rep.m_request = string.Empty;
                                    else rep.m_request = rdr.GetString(21);

                                    // A request row without an id gets -1, so the processed update
                                    // at the end of its iteration matches only a row whose id is
                                    // -1.
                                    if (rdr.IsDBNull(22)) rep.m_requestid = -1;
                                    else rep.m_requestid = rdr.GetInt32(22);

                                    reps.Add(rep);
                                }
                                while (rdr.Read());
                            }
                            rdr.Close();

                            if (reps.Count > 0)
                            {
                                for (i = 0; i < reps.Count; i++)
                                {
                                    // globlanguage is a shared field set to each request's
                                    // language before that request is built and mailed; after the
                                    // loop it keeps the last request's language.
                                    globlanguage = reps[i].m_language;
                                    // The report range stays at these initial values if
                                    // get_start_and_endmoment cannot parse the request, because it
                                    // assigns its ref parameters only after parsing succeeds.
                                    startreport = new DateTime(2018, 10, 1, 0, 0, 0);
                                    endreport = new DateTime(2018, 10, 1, 0, 0, 0);
                                    get_start_and_endmoment(reps[i].m_request, ref startreport, ref endreport);
                                    if (!anyreport)
                                    {
                                        // Without the enhanced license the loop ends before the
                                        // first request, so nothing is built, mailed or stamped,
                                        // and every request stays pending.
                                        if (!license_enhanced)
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            update_hanging_lines();
                                            anyreport = true;
                                        }
                                    }
                                    query = string.Empty;
                                    // Reset on every iteration so that attachments from the
                                    // previous request are not carried into this one; create_pdfs
                                    // fills it by ref, and the result is handed to the mail step.
                                    attachmentlist = string.Empty;
                                    create_pdfs(reps[i], startreport, endreport, ref attachmentlist, database, connectionstring, false);
                                    // If create_pdfs or the mail call throws, this request is left
                                    // unstamped and the catch below ends the loop, so any later
                                    // requests also wait for the next call.
                                    send_email_via_w2asmtpserver_new(con, reps[i], attachmentlist, connectionstring, database, startreport, endreport);
                                    try
                                    {
                                        // The processed stamp is written after both calls have
                                        // returned. If only this update fails, it is logged and
                                        // the loop continues, and the same request will be
                                        // produced again on the next call.
                                        query = string.Format("update [svg_ta_reportrequests] set processed = getdate() where reportrequestid = {0}", reps[i].m_requestid);
                                        global_log_to_file(query, 9112, 4);
                                        using (SqlCommand cmd2 = new SqlCommand(query, con))
                                        {
                                            cmd2.CommandType = CommandType.Text;
                                            cmd2.ExecuteNonQuery();
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        global_log_to_file(string.Format("Execute error in inserting reportlog: {0} ", e.Message), 810, 0);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        global_log_to_file(string.Format("Exception: Problem in requests part 1: {0} ", e.Message), 820, 0);
                    }
                }
            }
            catch (Exception e)
            {
                global_log_to_file(string.Format("Exception: Problem with requests: {0} ", e.Message), 890, 0);
            }
        }

        /// <summary>
        /// Turns a request text of dash-separated day, month and year parts into a whole-day range:
        /// the start at 00:00:00 and the end at 23:59:59. It accepts either a single date or a
        /// start and end date. Both ref parameters are written only after parsing succeeds.
        /// </summary>
        private void get_start_and_endmoment(string request, ref DateTime startreport, ref DateTime endreport)
        {
            // status counts the dashes consumed: 0 start day, 1 start month, 2 start year, 3 end
            // day, 4 end month. After the loop, 2 means a single date and 5 means a full range.
            int status = 0;
            int startpos = 0;
            int endpos;
            int startday = 0;
            int startmonth = DateTime.Now.Month;
            int startyear = DateTime.Now.Year;
            int endday = startday;
            int endmonth = startmonth;
            int endyear = startyear;

            DateTime dtNow = DateTime.Now;
            try
            {
                // Every part defaults to today, so a request with no dash at all keeps status 0
                // and yields today from 00:00:00 to 23:59:59.
                startmonth = dtNow.Month;
                startday = dtNow.Day;
                startyear = dtNow.Year;
                endday = startday;
                endyear = startyear;
                endmonth = startmonth;
                while (true)
                {
                    endpos = request.IndexOf("-", startpos);
                    if (endpos < 0) break;

                    if (status == 0) startday = Convert.ToInt32(request.Substring(startpos, endpos - startpos));
                    if (status == 1) startmonth = Convert.ToInt32(request.Substring(startpos, endpos - startpos));
                    // The start year is the text up to one character before the dash, and the next
                    // part starts two characters after it. A range is therefore written d1-m1-y1 -
                    // d2-m2-y2, with one space on each side of the middle dash. Tracing it, status
                    // moves from 0 to 5, and the text after the last dash becomes the end year.
                    if (status == 2) startyear = Convert.ToInt32(request.Substring(startpos, endpos - startpos - 1));
                    if (status == 3) endday = Convert.ToInt32(request.Substring(startpos, endpos - startpos));
                    if (status == 4) endmonth = Convert.ToInt32(request.Substring(startpos, endpos - startpos));
                    startpos = endpos + 1;
                    if (status == 2) startpos = startpos +1;
                    status++;
                }
                // With exactly two dashes the remainder after the second dash is the year, and the
                // end copies the start, so the range covers that single day.
                if (status == 2)
                {
                    startyear = Convert.ToInt32(request.Substring(startpos));
                    endday = startday;
                    endyear = startyear;
                    endmonth = startmonth;
                }
                // With 3 or 4 dashes the end parts that were not reached keep their defaults: the
                // end year stays at the current year and the end month at the current month.
                if (status == 5) endyear = Convert.ToInt32(request.Substring(startpos));

                // A non-numeric part or an impossible date, such as day 31 in a 30-day month,
                // throws in Convert or the DateTime constructor. The catch logs it and the
                // caller's range is left unchanged.
                startreport = new DateTime(startyear, startmonth, startday, 0, 0, 0);
                endreport = new DateTime(endyear, endmonth, endday, 23, 59, 59);
                global_log_to_file(string.Format("{0} -> {1}-{2}-{3} {4}-{5}-{6}", request, startday, startmonth, startyear, endday, endmonth, endyear), 5566, 4);
            }
            catch (Exception e)
            {
                global_log_to_file(string.Format("Error in converting request {0}", e.Message), 5567, 0);
            }
        }

        /// <summary>
        /// Returns the SQL connection string for the reporting database. It is built from separate
        /// registry values when all of them are present, otherwise taken from a stored full string.
        /// If both fail it returns an empty string. Failures are logged with the step reached in i.
        /// </summary>
        public static string get_registry_generalconnectionstring()
        {

            long i = 0;
            string e = string.Empty;
            try
            {
                i = 1;
                Microsoft.Win32.RegistryKey regkey1 = Microsoft.Win32.Registry.LocalMachine;

                i = 2;
                // Opened read-only under the local machine hive. If the key is missing, OpenSubKey
                // returns null and the next GetValue throws; this is logged with pos 3 and leads
                // to the fallback below.
                Microsoft.Win32.RegistryKey regkey2 = regkey1.OpenSubKey(@"SOFTWARE\Swyx\VisualGroups", Microsoft.Win32.RegistryKeyPermissionCheck.ReadSubTree);

                i = 3;
                byte[] pass = (byte[])regkey2.GetValue("sqlpassword");

                string user = (string)regkey2.GetValue("sqluser");
                string database = (string)regkey2.GetValue("database");
                // sqlpassword, sqluser, database and datasource must all exist to build the string
                // from parts; if any is missing, e stays empty and the queuegeneralcon value is
                // used instead.
                if (pass != null && user != null && database != null)
                {
                    object datasource = regkey2.GetValue("datasource");
                    if (datasource != null)
                    {
                        byte[] decryptpass = new byte[512];
                        // The stored password is DPAPI data protected with machine scope and
                        // sql_entropy. It can only be unprotected on the same machine with the
                        // same entropy. The 512-byte array allocated above is replaced by the
                        // result of Unprotect.
                        decryptpass = ProtectedData.Unprotect(pass, sql_entropy, DataProtectionScope.LocalMachine);
                        string str = System.Text.Encoding.UTF8.GetString(decryptpass);
                        // Single quotes are doubled because the password is wrapped in single
                        // quotes in the string. A password a'b is written as Password='a''b',
                        // which keeps semicolons or quotes inside it from ending the value early.
                        str = str.Trim().Replace("'", "''");
                        string datasourcestring = datasource.ToString();
                        string databasestring = database.ToString();
                        // Placeholder 3 is the database, so the arguments are passed out of
                        // textual order.
                        e = string.Format("Data Source={0};Initial Catalog={3};User Id={1};Password='{2}';", datasourcestring, user, str, databasestring);
                    }
                }

                i = 4;

                i = 5;
                regkey2.Close();
                i = 6;
                regkey1.Close();
                i = 7;
            }
            catch (Exception ex)
            {
                global_log_to_file(string.Format("Error in getting registryvalue sql password pos {0} error {1}", i, ex.Message), 1039, 0);
            }
            // Falls back to a complete connection string stored as queuegeneralcon; a missing
            // value reads as the empty default, and the method then returns an empty string.
            if (e == string.Empty)
            {
                try
                {
                    i = 1;
                    Microsoft.Win32.RegistryKey regkey1 = Microsoft.Win32.Registry.LocalMachine;

                    i = 2;
                    Microsoft.Win32.RegistryKey regkey2 = regkey1.OpenSubKey(@"SOFTWARE\Swyx\VisualGroups", Microsoft.Win32.RegistryKeyPermissionCheck.ReadSubTree);

                    i = 3;
                    Object o = regkey2.GetValue("queuegeneralcon", string.Empty);

                    i = 4;
                    e = o.ToString();
                    i = 5;
                    regkey2.Close();
                    i = 6;
                    regkey1.Close();
                    i = 7;
                }
                catch (Exception ex)
                {
                    global_log_to_file(string.Format("Error in getting registryvalue queuegeneralcon pos {0} error {1}", i, ex.Message), 1039, 0);
                }
            }
            // The logged copy masks the password. The pattern matches Password or Pwd in any case,
            // and takes either a quoted value including doubled quotes or everything up to the
            // next semicolon. Password='a''b'; is therefore logged as Password=***;.
            global_log_to_file(Regex.Replace(e, @"(?i)(password|pwd)\s*=\s*('(?:[^']|'')*'|[^;]*)", "$1=***"), 1369, 4);
            return e;
        }

        /// <summary>
        /// Decrypts with the platform's AES defaults, CBC mode and PKCS7 padding, and reads the
        /// plaintext through a StreamReader, which decodes UTF-8 unless a byte order mark says
        /// otherwise. A null or empty argument throws before any decryption starts.
        /// </summary>
        private static string DecryptStringFromBytes_Aes(byte[] cipherText, byte[] Key, byte[] IV)
        {
            // Check arguments.
            if (cipherText == null || cipherText.Length <= 0)
            {
                throw new ArgumentNullException("cipherText");
            }
            if (Key == null || Key.Length <= 0)
            {
                throw new ArgumentNullException("Key");
            }
            if (IV == null || IV.Length <= 0)
            {
                throw new ArgumentNullException("IV");
            }

            // Declare the string used to hold
            // the decrypted text.
            string plaintext = null;

            // Create an Aes object
            // with the specified key and IV.
            using (var aesAlg = System.Security.Cryptography.Aes.Create())
            {
                // The key must be 16, 24 or 32 bytes and the IV 16 bytes, otherwise these
                // assignments throw; a wrong key or damaged data usually surfaces as a padding
                // error while reading.
                aesAlg.Key = Key;
                aesAlg.IV = IV;

                // Create a decrytor to perform the stream transform.
                var decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                // Create the streams used for decryption.
                using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))

                        {
                            // Read the decrypted bytes from the decrypting stream
                            // and place them in a string.
                            plaintext = srDecrypt.ReadToEnd();
                        }
                    }
                }
            }

            return plaintext;
        }

        /// <summary>
        /// Decodes a stored password according to whether a VGKey row exists in the global
        /// settings. Without one, mode 1 is DPAPI-unprotected with smtp_entropy and then read as
        /// UTF-8, and any other mode is read as plain UTF-8 bytes. With one, mode 1 is
        /// AES-decrypted with that key, and any other mode yields an empty string.
        /// </summary>
        public static string decrypt_password(string callingmodule, SqlConnection con, byte[] password_to_decrypt, int passwordmode)
        {
            string query;
            byte[] vgkey;
            string result = string.Empty;
            int pos = 0;

            query = "select settingbinvalue from svg_ta_globalsettings where settingname = 'VGKey'";
            try
            {
                pos = 1;
                using (SqlCommand comm = new SqlCommand(query, con))
                {
                    // ExecuteScalar returns null when no VGKey row exists, which selects the DPAPI
                    // branch; otherwise the row's binary value becomes the AES key.
                    vgkey = (byte[])comm.ExecuteScalar();
                }
                pos = 2;
                if (vgkey == null)
                {
                    pos = 3;
                    if (passwordmode == 1)
                    {
                        password_to_decrypt = ProtectedData.Unprotect(password_to_decrypt, smtp_entropy, DataProtectionScope.LocalMachine);
                    }
                    pos = 4;
                    result = Encoding.UTF8.GetString(password_to_decrypt);
                    pos = 5;
                }
                else
                {
                    pos = 6;
                    if (passwordmode == 1)
                    {
                        // smtp_entropy_reser serves as the IV; the same key and IV must have been
                        // used when the password was encrypted.
                        result = DecryptStringFromBytes_Aes(password_to_decrypt, vgkey, smtp_entropy_reser);
                    }
                    pos = 7;
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged with the step reached, and the method returns an empty
                // string rather than throwing, so callers have to treat an empty result as not
                // decoded.
                global_log_to_file(string.Format("Error in decrypt_password (pos = {0}): {1}", pos, ex.Message), 7443, 0);
            }
            return result;
        }

        /// <summary>
        /// Rotates the session rows of active agents. For each agent it closes the open userslog
        /// rows at the agent's last heartbeat. It then opens a new general row and one row per
        /// active queue membership, all starting now. Each of the three statements has its own try,
        /// so one failing step does not stop the other two.
        /// </summary>
        private void update_userslog()
        {
            global_log_to_file("update_userslog()", 1000, 3);
            // Active means ucstatus is neither 0 nor 3, and the user is either marked logged in
            // (ucloginstatus 1) or has sent a heartbeat within the last minute.
            string query = string.Format("select userid, heartbeat from svg_ta_queuewaitingusers where ucstatus != 0 and ucstatus != 3 and (ucloginstatus = 1 or heartbeat > dateadd(minute, -1, getdate()))");
            SqlDataReader rdr;
            int pos = 1;
            int userid;
            DateTime heartbeat;

            // Users are collected first and the reader is closed before any update, because the
            // updates run on the same connection.
            List<USERLOGST> logusers = new List<USERLOGST>();
 logusers.Clear();
            try
            {
                using (SqlConnection con = new SqlConnection(get_registry_generalconnectionstring()))
                {
                    con.Open();
                    pos = 50;
                    using (SqlCommand comm0 = new SqlCommand(query, con))
                    {
                        rdr = comm0.ExecuteReader();
                        if (rdr.Read())
                        {
                            do
                            {
                                USERLOGST lg;

                                lg = new USERLOGST();
                                userid = 0;
                                // A null heartbeat is replaced by the current time, and a null
                                // user id by 0.
                                heartbeat = DateTime.Now;
                                if (!rdr.IsDBNull(0)) userid = rdr.GetInt32(0);
                                if (!rdr.IsDBNull(1)) heartbeat = rdr.GetDateTime(1);
                                lg.heartbeat = heartbeat;
                                lg.userid = userid;
                                logusers.Add(lg);
                            }
                            while (rdr.Read());
                        }
                        rdr.Close();
                    }
                    pos = 100;
                    if (logusers.Count > 0)
                    {
                        for (int i = 0;  i < logusers.Count; i++)
                        {
                            pos = 101;
                            try
                            {
                                // Closes each open session at the heartbeat time, but never before
                                // its login. A login at 10:05 with a heartbeat at 10:00 gives a
                                // logout of 10:05. The heartbeat is written as text in yyyy-MM-dd
                                // HH:mm:ss.fff format for SQL to compare and store.
                                query = string.Format("update svg_ta_userslog set [logout] = case when '{1}' < [login] then [login] else '{1}' end  where [userid] = {0} and [logout] is null", logusers[i].userid, logusers[i].heartbeat.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                                global_log_to_file(query, 1010, 3);
                                using (SqlCommand comm1 = new SqlCommand(query, con))
                                {
                                    comm1.ExecuteNonQuery();
                                }
                            }
                            catch (Exception e)
                            {
                                global_log_to_file(string.Format("Error in update_userslog (query =  {1}) {0}): {1}", e.Message, query), 7544, 0);
                            }

                            pos = 102;
                            try
                            {
                                // A new general session (queuenameid 0) starts now, so each active
                                // user again has an open row for the next run to close.
                                query = string.Format("insert into dbo.svg_ta_userslog ([userid], [queuenameid] , [login]) values ({0}, 0 , getdate())", logusers[i].userid);
                                global_log_to_file(query, 11011, 3);
                                using (SqlCommand comm1 = new SqlCommand(query, con))
                                {
                                    comm1.ExecuteNonQuery();
                                }
                            }
                            catch (Exception e)
                            {
                                global_log_to_file(string.Format("Error in update_userslog (query =  {1}) {0}): {1}", e.Message, query), 7545, 0);
                            }


                            pos = 103;
                            try
                            {
                                // Adds one new session per queue membership with priority above 0,
                                // so zero-priority memberships get no row.
                                query = string.Format("insert into dbo.svg_ta_userslog ([userid], [queuenameid] , [login]) select userid, queuenameid, getdate() from svg_ta_queuemembers where [priority] > 0 and userid = {0}", logusers[i].userid);
                                global_log_to_file(query, 11012, 3);
                                using (SqlCommand comm1 = new SqlCommand(query, con))
                                {
                                    comm1.ExecuteNonQuery();
                                }
                            }
                            catch (Exception e)
                            {
                                global_log_to_file(string.Format("Error in update_userslog (query =  {1}) {0}): {1}", e.Message, query), 7546, 0);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                global_log_to_file(string.Format("Error in update_userslog (pos = {0}): {1}", pos, e.Message), 7543, 0);
            }
            global_log_to_file("ending update_userslog()", 1000, 3);
        }

        /// <summary>
        /// Pairs a user id with that user's last heartbeat, the two values update_userslog needs to
        /// close and reopen the user's sessions.
        /// </summary>
        public struct USERLOGST
        {
            public int userid;
            public DateTime heartbeat;
        }

        // DPAPI entropies and AES IV of the settings encryption (same sizes and values as the copies in warningmonitor and VGglobal)
        protected static byte[] sql_entropy = new byte[10];
        /// <summary>
        /// Entropy used by decrypt_password for the DPAPI branch, taken for mode-1 passwords when
        /// no VGKey row exists.
        /// </summary>
        protected static byte[] smtp_entropy = new byte[9];
        /// <summary>
        /// Its 16-byte length matches the AES block size, which DecryptStringFromBytes_Aes requires
        /// of its IV.
        /// </summary>
        protected static byte[] smtp_entropy_reser = new byte[16];

        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on an explicit dispose, not from a
            // finalizer; ServiceBase then releases its own resources in either case.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "Service1";
        }

        #endregion

    }
}
