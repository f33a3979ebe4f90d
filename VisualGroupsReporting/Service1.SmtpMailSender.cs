/*
 * Sends the mails waiting in a queue table. It reads every due mail row joined with its SMTP
 * configuration, turns each into a MailMessage, hands it to an SmtpClient and writes the result
 * back to that row. The work runs only when license_enhanced is set. A count in the global
 * settings table decides whether the decrypted SMTP password is passed as it is or through
 * ToUTF8StringConvert. A W2ASMTP object supplies the table names for every SQL string, and the
 * variable step records progress so that error logs can report it and the per-row catch can use it
 * to decide whether to re-queue a mail.
 */
using System;
using System.Data;
using System.ServiceProcess;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using System.Net.Mail;
using System.Text;
using System.Text.RegularExpressions;



namespace EvvaNia {
    public partial class Service1: System.ServiceProcess.ServiceBase {





        //we eerst smtp
        private  void actual_send_email(string connectionstring, string database) {
            // Holds the smtpmailid of the current row, or 0 when that column is null. Every status
            // UPDATE below puts it into its WHERE clause, so it must be set before the per-mail
            // try block starts.
            int i;
            string from;
            string to;
            string cc;
            string bcc;
            string subject;
            bool isbodyhtml;
            string body;
            string attachments;
            string hiddenattachments;
            string name;
            string server;
            int port;
            int authorisation;
            string username;
            string password = string.Empty;
            string password_unicode = string.Empty;
            string certificate;
            string from_conf;
            string to_conf;
            string cc_conf;
            string bcc_conf;

            // Declared outside the using blocks so the reader can be opened and closed inside the
            // command's scope while the loop runs over it.
            SqlDataReader myReader=null;

            // Starts at 1000 and is overwritten with a position code before each stage. The catch
            // blocks log it, and the per-row catch compares it with 1063 and 11000 to decide
            // whether the mail is re-queued. If the settings query below fails, the log code is
            // step + 1399, which is 2399.
            int step = 1000;
            string all = string.Empty;
            int i1, i2;
            int start, separator;
            string file;
            string q = string.Empty;
            string test;
            // Becomes true only when exactly one 'smtpplainpassword' row exists. If there are no
            // such rows, two or more rows, or the query fails, it stays false and credentials use
            // the byte-per-char form of the password.
            bool plainPasswordConfigurationEntryPresent = false;
            int helper;
            int datalength = 0;
            // Without license_enhanced the method returns without opening any connection, so
            // queued mails stay at status 0.
            if (license_enhanced) {
                try {
                    using (SqlConnection conn = new SqlConnection(connectionstring)) {
                        conn.Open();

                        // Only the number of matching rows is used. The setting's own value is
                        // never read.
                        q = string.Format("SELECT count(*) from svg_ta_globalsettings where settingname = 'smtpplainpassword'");

                        global_log_to_file(q, 8888, 4);
                        using (SqlCommand command = new SqlCommand(q, conn)) {
                            helper = Convert.ToInt32(command.ExecuteScalar());
                        }
                        if (helper == 1) {
                            plainPasswordConfigurationEntryPresent = true;
                        }

                    } //einde using
                } catch (Exception ex2) {
                    // The failure is only logged. Sending still goes ahead with the flag left
                    // false.
                    global_log_to_file(string.Format("Error in query: {0}: {1}", q, ex2.Message), step + 1399, 0);

                }//eind try/catch







                //let the fun begin
                try {
                    // This object only carries names. smtpmailtable fills placeholder {1} and
                    // smtpconfigurationtable fills {3} in every query built below.
                    W2ASMTP smtp = new W2ASMTP();
                    smtp.smtpmaildatabase = database;
                    smtp.smtpconfigurationdatabase = database;
                    smtp.smtpconfigurationtable = "svg_ta_smtpconfigurations";
                    smtp.smtpmailtable = "svg_ta_smtpmails";





                    // The column order here fixes the reader ordinals used in the loop. Ordinals 0
                    // to 12 come from the mail table (smtpmailid, smtpconfigurationid, from, to,
                    // cc, bcc, subject, isbodyhtml, body, status, tries, attachments,
                    // hiddenattachments). Ordinals 13 onward are appended by the next statement.
                    // Inserting or moving a column means renumbering every IsDBNull/GetX call.
                    all = string.Format("Select dbo.{1}.smtpmailid,  dbo.{1}.smtpconfigurationid, dbo.{1}.[from], dbo.{1}.[to], dbo.{1}.cc, dbo.{1}.bcc, dbo.{1}.subject, dbo.{1}.isbodyhtml, dbo.{1}.body, dbo.{1}.status, dbo.{1}.tries   , dbo.{1}.attachments ,  dbo.{1}.hiddenattachments ,", smtp.smtpmaildatabase, smtp.smtpmailtable, smtp.smtpconfigurationdatabase, smtp.smtpconfigurationtable);
                    step = 1001;

                    // Configuration columns take ordinals 13 to 23, and ordinal 24 is the byte
                    // length of the password, which is 0 when it is null. Only status 0 rows whose
                    // startdatetime has passed are selected. The configuration must have a server,
                    // port and from. Authorisation must be 0 or 1, or else both username and
                    // password must be non-null, so settings 2 and 3 always arrive with both
                    // values present.
                    all += string.Format("dbo.{3}.name, dbo.{3}.server, dbo.{3}.port, dbo.{3}.authorisation, dbo.{3}.username, dbo.{3}.password, dbo.{3}.certificate, dbo.{3}.[from], dbo.{3}.[to], dbo.{3}.cc, dbo.{3}.bcc, isnull(DATALENGTH(dbo.{3}.password),0)  from dbo.{1} inner join dbo.{3} on dbo.{1}.smtpconfigurationid = dbo.{3}.smtpconfigurationid where dbo.{1}.status = 0 and dbo.{1}.startdatetime <= getdate() and ((dbo.{3}.authorisation = 0 OR dbo.{3}.authorisation = 1) or (dbo.{3}.username is not null and dbo.{3}.password is not null)) and  dbo.{3}.server is not null and dbo.{3}.port is not null and dbo.{3}.[from] is not null", smtp.smtpmaildatabase, smtp.smtpmailtable, smtp.smtpconfigurationdatabase, smtp.smtpconfigurationtable);
                    step = 1002;

                    // Logs the complete select text before it runs, so a failing query can be
                    // reproduced from the log.
                    global_log_to_file(all, 840, 4);
                    //get data from database and save it into datareader
                    using (SqlConnection conn = new SqlConnection(connectionstring)) {
                        // This connection stays busy with the open reader for the whole loop. That
                        // is why password decryption and every status update open their own
                        // connection instead of reusing it.
                        conn.Open();


                        using (SqlCommand thisCommand = new SqlCommand(all, conn)) {
                            step = 1005;

                            thisCommand.CommandType = System.Data.CommandType.Text;
                            step = 1006;

                            // The reader is read forward only; each row is consumed fully before
                            // Read moves on.
                            myReader = thisCommand.ExecuteReader();
                            step = 1007;



                            // The if plus do/while processes the first row and then continues
                            // while Read returns true. An empty result skips straight to closing
                            // the reader.
                            if (myReader.Read()) {
                                step = 1008;
                                do {
                                    step = 1009;
                                    // A null id becomes 0, and later status updates would then
                                    // target smtpmailid = 0.
                                    if (myReader.IsDBNull(0)) {
                                        i = 0;
                                    } else {
                                        i = myReader.GetInt32(0);
                                    }

                                    step = 1010;

                                    // The configuration id is read and discarded; the join has
                                    // already paired the row with its configuration.
                                    if (myReader.IsDBNull(1))// smtpid
                                    {
                                    } else {
                                        myReader.GetInt32(1);//smtpid
                                    }
                                    step = 1011;
                                    // Null text columns become empty strings throughout, so later
                                    // Trim() and Length checks never meet null.
                                    if (myReader.IsDBNull(2))//from
                                    {
                                        from = string.Empty;
                                    } else {
                                        from = myReader.GetString(2);
                                    }
                                    step = 1012;
                                    if (myReader.IsDBNull(3))//to
                                    {
                                        to = string.Empty;
                                    } else {
                                        to = myReader.GetString(3);
                                    }
                                    step = 1013;	// cc
                                    if (myReader.IsDBNull(4))//cc
                                    {
                                        cc = string.Empty;
                                    } else {
                                        cc = myReader.GetString(4);
                                    }
                                    step = 1014;// bcc
                                    if (myReader.IsDBNull(5))//bcc
                                    {
                                        bcc = string.Empty;
                                    } else {
                                        bcc = myReader.GetString(5);
                                    }
                                    step = 1015;//na
                                    if (myReader.IsDBNull(6))//subject
                                    {
                                        subject = string.Empty;
                                    } else {
                                        subject = myReader.GetString(6);
                                    }
                                    step = 1016;
                                    // A null flag sends the body as plain text.
                                    if (myReader.IsDBNull(7))//isbodyhtml
                                    {
                                        isbodyhtml = false;
                                    } else {
                                        isbodyhtml = myReader.GetBoolean(7);
                                    }
                                    step = 1017;// na
                                    if (myReader.IsDBNull(8))//body
                                    {
                                        body = string.Empty;
                                    } else {
                                        body = myReader.GetString(8);
                                    }
                                    step = 1018;
                                    // Status and tries are read and dropped. Status is always 0
                                    // here because of the WHERE clause, and tries is only changed
                                    // inside SQL with tries = tries + 1.
                                    if (myReader.IsDBNull(9))//status
                                    {
                                    } else {
                                        myReader.GetInt32(9);
                                    }
                                    step = 1019;//na
                                    if (myReader.IsDBNull(10))//tries
                                    {
                                    } else {
                                        myReader.GetInt32(10);
                                    }
                                    step = 1020;
                                    // A semicolon-separated list of file paths, attached later
                                    // with a display name derived from each path.
                                    if (myReader.IsDBNull(11))//attachments
                                    {
                                        attachments = string.Empty;
                                    } else {
                                        attachments = myReader.GetString(11);
                                    }
                                    step = 1021;
                                    // A semicolon-separated list of file paths attached inline
                                    // with generated content ids.
                                    if (myReader.IsDBNull(12))
                                    {
                                        hiddenattachments = string.Empty;
                                    } else {
                                        hiddenattachments = myReader.GetString(12);
                                    }
                                    step = 1022;
                                    if (myReader.IsDBNull(13))//name
                                    {
                                        name = string.Empty;
                                    } else {
                                        name = myReader.GetString(13);
                                    }
                                    step = 1023;
                                    if (myReader.IsDBNull(14))//server
                                    {
                                        server = string.Empty;
                                    } else {
                                        server = myReader.GetString(14);
                                    }
                                    step = 1024;
                                    // The WHERE clause excludes null server and port, so the empty
                                    // and 0 fallbacks do not occur for rows from this query.
                                    if(myReader.IsDBNull(15))//port
                                    {
                                        port = 0;
                                    } else {
                                        port = myReader.GetInt32(15);
                                    }
                                    step = 1025;//na
                                    // Codes used below: 1 and 3 turn on SSL, and 2 and 3 send
                                    // username and password. Any other value sends without SSL and
                                    // with default credentials.
                                    if (myReader.IsDBNull(16))//authorisation
                                    {
                                        authorisation = 0;
                                    } else {
                                        authorisation = myReader.GetInt32(16);
                                    }
                                    step = 1026;
                                    if (myReader.IsDBNull(17))//username
                                    {
                                        username = string.Empty;
                                    } else {
                                        username = myReader.GetString(17);
                                    }
                                    step = 1027;
                                    // The length column is read before the password column because
                                    // it sizes the buffer that receives the password bytes.
                                    if (myReader.IsDBNull(24)) {
                                        datalength = 0;
                                    } else {
                                        datalength = myReader.GetInt32(24);
                                    }
                                    step = 102711;


                                    // A null or zero-length password yields an empty string and
                                    // skips decryption.
                                    if (myReader.IsDBNull(18) ||  datalength == 0) {
                                        password = string.Empty;
                                    } else {
                                        // The buffer is exactly datalength bytes. GetBytes copies
                                        // from field offset 0 into it in one call.
                                        byte[] the_data = new byte[datalength];


                                        myReader.GetBytes(18, 0, the_data, 0, datalength);

                                        // A separate connection is needed because conn is still
                                        // occupied by the open reader. Any exception here is
                                        // outside the per-mail try and ends the whole batch.
                                        using (SqlConnection db = new SqlConnection(connectionstring)) {
                                            db.Open();
                                            password = decrypt_password("reporting", db, the_data, 1);
                                        }   // using
                                        // Surrounding whitespace from the decrypted text is
                                        // removed before either form of the password is built.
                                        password = password.Trim();
                                        // Builds the byte-per-char form. For example, a password
                                        // containing é becomes the two characters Ã and ©. ASCII
                                        // passwords come out unchanged.
                                        password_unicode = ToUTF8StringConvert(Encoding.UTF8.GetBytes(password));
                                    }
                                    step = 1028;
                                    if (myReader.IsDBNull(19))//certificate
                                    {
                                        certificate = string.Empty;
                                    } else {
                                        certificate = myReader.GetString(19);
                                    }
                                    step = 1029;
                                    // The configuration's sender is used only when the mail's own
                                    // from is blank.
                                    if (myReader.IsDBNull(20))//from
                                    {
                                        from_conf = string.Empty;
                                    } else {
                                        from_conf = myReader.GetString(20);
                                    }
                                    step = 1030;
                                    // The configuration's to, cc and bcc are always added on top
                                    // of the mail's own lists, never instead of them.
                                    if (myReader.IsDBNull(21))//to
                                    {
                                        to_conf = string.Empty;
                                    } else {
                                        to_conf = myReader.GetString(21);
                                    }
                                    step = 1031;
                                    if (myReader.IsDBNull(22))//cc
                                    {
                                        cc_conf = string.Empty;
                                    } else {
                                        cc_conf = myReader.GetString(22);
                                    }
                                    step = 1032;
                                    if (myReader.IsDBNull(23))//bcc
                                    {
                                        bcc_conf = string.Empty;
                                    } else {
                                        bcc_conf = myReader.GetString(23);
                                    }
                                    step = 1033;
                                    // Failures inside this try are handled per mail, and the loop
                                    // then moves to the next row. Exceptions before this point,
                                    // while reading columns or decrypting, go to the outermost
                                    // catch and stop all remaining rows.
                                    try {
                                        System.Net.Mail.SmtpClient mySmtpClient = new System.Net.Mail.SmtpClient();
                                        step = 1034;
                                        mySmtpClient.Port = port;
                                        step = 1035;
                                        mySmtpClient.Host = server;
                                        step = 1037;

                                        // SSL is set for codes 1 and 3 only. Code 2 sends
                                        // credentials without SSL.
                                        if (authorisation == 1 || authorisation == 3) {
                                            mySmtpClient.EnableSsl = true;
                                        } else {
                                            mySmtpClient.EnableSsl = false;
                                        }


                                        // Only codes 2 and 3 attach explicit credentials. The SQL
                                        // filter guarantees username and password were non-null
                                        // for these rows.
                                        if (authorisation == 2 || authorisation == 3) {
                                            step = 11037;
                                            if (plainPasswordConfigurationEntryPresent == false) // denk dit is niet nodig omdat normaliter smtpclient automatisch encodeert
                                             {
                                                mySmtpClient.Credentials = new System.Net.NetworkCredential(username, password_unicode); // encoded utf8
                                                // The format string has only placeholder {0}, so the
                                                // password argument is never written to the log.
                                                global_log_to_file(string.Format("username = {0} utf8 password ????????? ", username, password_unicode), 3356, 4);
                                            } else {
                                                mySmtpClient.Credentials = new System.Net.NetworkCredential(username, password); // no encoded
                                                // As above, only the username reaches the log text.
                                                global_log_to_file(string.Format("username = {0} plain password ********** ", username, password), 3357, 4);
                                            }

                                        } else {
                                            try {
                                                mySmtpClient.UseDefaultCredentials = true;
                                            } catch (NotImplementedException) {
                                                // Mono has no default (Windows) credentials: the mail goes without authentication
                                            }
                                            step = 11041;
                                        }

                                        step = 1038;
                                        // The message is filled from here on, and any exception up
                                        // to step 1062 lands in the per-row catch with a step
                                        // below 1063, which re-queues the mail.
                                        System.Net.Mail.MailMessage mm = new System.Net.Mail.MailMessage();


                                        step = 1039;
                                        // The mail's own sender wins. Whitespace-only counts as
                                        // blank, and the configuration's from is used instead.
                                        if (from.Trim().Length > 0) {
                                            // Parses the form "Display Name [addr]". For "Sales
                                            // Desk [addr]", i1 is 11 and i2 is 16, so the address
                                            // is the text between the brackets and the display
                                            // name is "Sales Desk".
                                            i1 = from.IndexOf("[");
                                            i2 = from.IndexOf("]");
                                            // i2 > i1 + 1 requires at least one character between
                                            // the brackets. "Sales Desk []", a missing bracket, or
                                            // "]" before "[" falls to the else branch, which
                                            // treats the whole string as the address.
                                            if ((i1 >= 0) && (i2 >= 0) && ((i2 > i1 + 1))) {
                                                step = 1040;
                                                MailAddress ma = new MailAddress(from.Substring(i1 + 1, i2 - i1 - 1).Trim(), from.Substring(0, i1).Trim());
                                                step = 1041;
                                                mm.From = ma;
                                            } else {
                                                step = 1042;
                                                // A string that MailAddress rejects throws here. The
                                                // per-row catch then sees step 1042 and re-queues
                                                // the mail for 30 minutes.
                                                MailAddress ma = new MailAddress(from);
                                                step = 1043;
                                                mm.From = ma;
                                            }

                                            step = 1044;
                                        } else {
                                            step = 1045;
                                            // The SQL only ensures the configuration's from is not
                                            // null. An empty value reaches MailAddress, which
                                            // throws on an empty string, and the mail is re-queued
                                            // with step 1048.
                                            i1 = from_conf.IndexOf("[");
                                            i2 = from_conf.IndexOf("]");
                                            if ((i1 >= 0) && (i2 >= 0) && ((i2 > i1 + 1))) {
                                                step = 1046;
                                                MailAddress ma = new MailAddress(from_conf.Substring(i1 + 1, i2 - i1 - 1).Trim(), from_conf.Substring(0, i1).Trim());
                                                step = 1047;
                                                mm.From = ma;
                                            } else {
                                                step = 1048;
                                                MailAddress ma = new MailAddress(from_conf);
                                                step = 1049;
                                                mm.From = ma;
                                            }
                                        }

                                        step = 1050;

                                        mm.IsBodyHtml = isbodyhtml;
                                        step = 1051;
                                        // Only the &apos; entity is turned into an apostrophe; no
                                        // other entity is decoded.
                                        mm.Body = body.Replace("&apos;", "'");
                                        step = 1052;
                                        mm.Subject = subject;

                                        step = 1053;
                                        test = string.Format("fromconf = [{0}] from = [{1}] toconf = [{2}]to = [{3}]", from_conf, from, to_conf, to);




                                        // Splits on ';' and adds each entry. For "a;Sales Desk
                                        // [b]", the first pass finds separator 1 and takes "a",
                                        // then start becomes 2. The second pass finds no
                                        // separator, takes the trimmed rest and reads address b
                                        // with display name Sales Desk, then stops because
                                        // separator is -1.
                                        if (to.Trim().Length > 0) {
                                            step = 1054;
                                            start = 0;
                                            while (true) {
                                                // The test is > 0 rather than >= 0, so a ';' at
                                                // index 0 counts as no separator. For ";a", the
                                                // whole string is tried as one address and the loop
                                                // ends.
                                                if ((separator = to.IndexOf(";", start)) > 0) {
                                                    file = to.Substring(start, separator - start);
                                                } else {
                                                    // Only the last entry is trimmed. Entries cut off
                                                    // before a separator keep any spaces around them.
                                                    file = to.Substring(start).Trim();
                                                }
                                                i1 = file.IndexOf("[");
                                                i2 = file.IndexOf("]");
                                                // A bad entry is logged and skipped, and the
                                                // remaining entries are still added. An empty entry
                                                // from ";;" fails here the same way.
                                                try {
                                                    if ((i1 >= 0) && (i2 >= 0) && ((i2 > i1 + 1))) {
                                                        System.Net.Mail.MailAddress ma = new System.Net.Mail.MailAddress(file.Substring(i1 + 1, i2 - i1 - 1).Trim(), file.Substring(0, i1).Trim());
                                                        mm.To.Add(ma);
                                                    } else {
                                                        System.Net.Mail.MailAddress ma = new System.Net.Mail.MailAddress(file);
                                                        mm.To.Add(ma);
                                                    }
                                                } catch (Exception ex1) {
                                                    global_log_to_file(string.Format("Error trying to add emailaddress {0} (to) : error {1}", file, ex1.Message), 842, 0);
                                                }
                                                // A trailing ';' ends the loop, so "a;" adds only a.
                                                // Otherwise the next search starts just past the
                                                // separator.
                                                if ((separator > 0) && (separator != to.Length - 1)) {
                                                    start = separator + 1;
                                                } else {
                                                    break;
                                                }
                                            }//while
                                        }// einde to

                                        // Configuration recipients go into the same To collection
                                        // after the mail's own, using the same splitting and
                                        // bracket rules.
                                        if (to_conf.Trim().Length > 0) {
                                            step = 1055;
                                            start = 0;
                                            while (true) {
                                                if ((separator = to_conf.IndexOf(";", start)) > 0) {
                                                    file = to_conf.Substring(start, separator - start);
                                                } else {
                                                    file = to_conf.Substring(start).Trim();
                                                }
                                                i1 = file.IndexOf("[");
                                                i2 = file.IndexOf("]");
                                                try {
                                                    if ((i1 >= 0) && (i2 >= 0) && ((i2 > i1 + 1))) {
                                                        System.Net.Mail.MailAddress ma = new System.Net.Mail.MailAddress(file.Substring(i1 + 1, i2 - i1 - 1).Trim(), file.Substring(0, i1).Trim());
                                                        mm.To.Add(ma);
                                                    } else {
                                                        System.Net.Mail.MailAddress ma = new System.Net.Mail.MailAddress(file);
                                                        mm.To.Add(ma);
                                                    }
                                                } catch (Exception ex1) {
                                                    global_log_to_file(string.Format("Error trying to add emailaddress (toconf) {0} : error {1}", file, ex1.Message), 850, 0);
                                                }
                                                if ((separator > 0) && (separator != to_conf.Length - 1)) {
                                                    start = separator + 1;
                                                } else {
                                                    break;
                                                }
                                            }//while
                                        }// einde indien ope te geven gegevens




                                        // Same splitting and bracket rules as the To list, filling
                                        // CC.
                                        if (cc.Trim().Length > 0) {
                                            step = 1056;
                                            start = 0;

                                            while (true) {
                                                if ((separator = cc.IndexOf(";", start)) > 0) {
                                                    file = cc.Substring(start, separator - start);
                                                } else {
                                                    file = cc.Substring(start).Trim();
                                                }
                                                i1 = file.IndexOf("[");
                                                i2 = file.IndexOf("]");
                                                try {
                                                    if ((i1 >= 0) && (i2 >= 0) && ((i2 > i1 + 1))) {


                                                        System.Net.Mail.MailAddress ma = new System.Net.Mail.MailAddress(file.Substring(i1 + 1, i2 - i1 - 1).Trim(), file.Substring(0, i1).Trim());
                                                        mm.CC.Add(ma);
                                                    } else {
                                                        System.Net.Mail.MailAddress ma = new System.Net.Mail.MailAddress(file);
                                                        mm.CC.Add(ma);
                                                    }
                                                } catch (Exception ex1) {
                                                    global_log_to_file(string.Format("Error trying to add emailaddress {0} (cc) : error {1}", file, ex1.Message), 860, 0);
                                                }


                                                if ((separator > 0) && (separator != cc.Length - 1))
                                                {
                                                    start = separator + 1;
                                                }
                                                else
                                                {
                                                    break;
                                                }
                                            }
                                        }



                                        // Configuration CC addresses are added after the mail's
                                        // own CC entries.
                                        if (cc_conf.Trim().Length > 0) {
                                            step = 1057;
                                            start = 0;

                                            while (true) {
                                                if ((separator = cc_conf.IndexOf(";", start)) > 0) {
                                                    file = cc_conf.Substring(start, separator - start);
                                                } else {
                                                    file = cc_conf.Substring(start).Trim();
                                                }
                                                i1 = file.IndexOf("[");
                                                i2 = file.IndexOf("]");
                                                try {
                                                    if ((i1 >= 0) && (i2 >= 0) && ((i2 > i1 + 1))) {


                                                        System.Net.Mail.MailAddress ma = new System.Net.Mail.MailAddress(file.Substring(i1 + 1, i2 - i1 - 1).Trim(), file.Substring(0, i1).Trim());
                                                        mm.CC.Add(ma);
                                                    } else {
                                                        System.Net.Mail.MailAddress ma = new System.Net.Mail.MailAddress(file);
                                                        mm.CC.Add(ma);
                                                    }
                                                } catch (Exception ex1) {
                                                    global_log_to_file(string.Format("Error trying to add emailaddress (ccconf) {0} : error {1}", file, ex1.Message), 871, 0);
                                                }


                                                if ((separator > 0) && (separator != cc_conf.Length - 1)) {
                                                    start = separator + 1;
                                                } else {
                                                    break;
                                                }
                                            }
                                        }//cc_conf



                                        // Same splitting and bracket rules, filling Bcc.
                                        if (bcc.Trim().Length > 0) {
                                            step = 1058;
                                            start = 0;
                                            while (true) {
                                                if ((separator = bcc.IndexOf(";", start)) > 0) {
                                                    file = bcc.Substring(start, separator - start);
                                                } else {
                                                    file = bcc.Substring(start).Trim();
                                                }
                                                i1 = file.IndexOf("[");
                                                i2 = file.IndexOf("]");
                                                try {
                                                    if ((i1 >= 0) && (i2 >= 0) && ((i2 > i1 + 1))) {
                                                        System.Net.Mail.MailAddress ma = new System.Net.Mail.MailAddress(file.Substring(i1 + 1, i2 - i1 - 1).Trim(), file.Substring(0, i1).Trim());
                                                        mm.Bcc.Add(ma);
                                                    } else {
                                                        System.Net.Mail.MailAddress ma = new System.Net.Mail.MailAddress(file);
                                                        mm.Bcc.Add(ma);
                                                    }
                                                } catch (Exception ex1) {
                                                    global_log_to_file(string.Format("Error trying to add emailaddress {0} (bcc) : error {1}", file, ex1.Message), 871, 0);
                                                }
                                                if ((separator > 0) && (separator != bcc.Length - 1)) {
                                                    start = separator + 1;
                                                } else {
                                                    break;
                                                }
                                            }
                                        }




                                        // Configuration Bcc addresses are added after the mail's
                                        // own Bcc entries.
                                        if (bcc_conf.Trim().Length > 0) {
                                            step = 1059;
                                            start = 0;
                                            while (true) {
                                                if ((separator = bcc_conf.IndexOf(";", start)) > 0) {
                                                    file = bcc_conf.Substring(start, separator - start);
                                                } else {
                                                    file = bcc_conf.Substring(start).Trim();
                                                }
                                                i1 = file.IndexOf("[");
                                                i2 = file.IndexOf("]");
                                                try {
                                                    if ((i1 >= 0) && (i2 >= 0) && ((i2 > i1 + 1))) {
                                                        System.Net.Mail.MailAddress ma = new System.Net.Mail.MailAddress(file.Substring(i1 + 1, i2 - i1 - 1).Trim(), file.Substring(0, i1).Trim());
                                                        mm.Bcc.Add(ma);
                                                    } else {
                                                        System.Net.Mail.MailAddress ma = new System.Net.Mail.MailAddress(file);
                                                        mm.Bcc.Add(ma);
                                                    }
                                                } catch (Exception ex1) {
                                                    global_log_to_file(string.Format("Error trying to add emailaddress (bccconf) {0} : error {1}", file, ex1.Message), 872, 0);
                                                }
                                                if ((separator > 0) && (separator != bcc_conf.Length - 1)) {
                                                    start = separator + 1;
                                                } else {
                                                    break;
                                                }
                                            }
                                        }// extra addresss

                                        step = 1060;
                                        try {
                                            int j = 0;
                                            // Each hidden file gets ContentId w2apict1, w2apict2
                                            // and so on in list order and is marked inline. An
                                            // HTML body can therefore refer to the first one as
                                            // cid:w2apict1. Unlike the recipient lists, entries
                                            // here are not trimmed.
                                            if (hiddenattachments.Length > 0) {
                                                start = 0;
                                                while (true) {
                                                    if ((separator = hiddenattachments.IndexOf(";", start)) > 0) {
                                                        file = hiddenattachments.Substring(start, separator - start);
                                                    } else {
                                                        file = hiddenattachments.Substring(start);
                                                    }
                                                    j++;
                                                    // The constructor opens the file at this path. A
                                                    // missing file throws into the empty catch below, so
                                                    // later hidden files are dropped silently while
                                                    // earlier ones stay attached and the mail is still
                                                    // sent.
                                                    System.Net.Mail.Attachment theAttachement = new System.Net.Mail.Attachment(file);
                                                    theAttachement.ContentId = string.Format("w2apict{0}", j);
                                                    theAttachement.ContentDisposition.Inline = true;
                                                    mm.Attachments.Add(theAttachement);
                                                    if ((separator > 0) && (separator != hiddenattachments.Length - 1)) {
                                                        start = separator + 1;
                                                    } else {
                                                        break;
                                                    }
                                                }//while
                                            }//if

                                        } catch {
                                        }							 
                                        step = 1061;

                                        try {
                                            // The listed files are attached after the hidden ones.
                                            // A failure on one file skips it and every later file,
                                            // is logged, and does not stop the send.
                                            if (attachments.Length > 0) {
                                                start = 0;
                                                while (true) {
                                                    if ((separator = attachments.IndexOf(";", start)) > 0) {
                                                        file = attachments.Substring(start, separator - start);
                                                    } else {
                                                        file = attachments.Substring(start);
                                                    }
                                                    System.Net.Mail.Attachment theAttachement = new System.Net.Mail.Attachment(file);
                                                    // The display name is taken from the text between
                                                    // the last backslash and the last underscore.
                                                    i1 = file.LastIndexOf("\\");
                                                    i2 = file.LastIndexOf("_");
                                                    if ((i1 >= 0) && (i2 >= 0) && ((i2 > i1))) {
                                                        // For C:\reports\Sales_17.pdf, i1 points at the last
                                                        // backslash and i2 at the underscore, giving the
                                                        // name Sales.pdf. Without a backslash, or with no
                                                        // underscore after it, the attachment keeps the name
                                                        // the constructor gave it.
                                                        theAttachement.Name = string.Format("{0}.pdf", file.Substring(i1 + 1, i2 - i1 - 1));
                                                    }
                                                    mm.Attachments.Add(theAttachement);
                                                    if ((separator > 0) && (separator != attachments.Length - 1)) {
                                                        start = separator + 1;
                                                    } else {
                                                        break;
                                                    }
                                                }//while
                                            }//if

                                        } catch (Exception ex) {
                                            global_log_to_file(string.Format("Error before smtp : {0}", ex.Message), 526, 0);
                                        }


                                        step = 1062;

                                        mm.Body = body.Replace("&apos;", "'");
                                        // voor mij in ieder geval

                                        step = 1063;
                                        try {
                                            // The full body is logged at level 4 just before
                                            // sending.
                                            global_log_to_file(mm.Body, 556, 4);

                                            mySmtpClient.Send(mm);


                                            // After a successful send, status becomes 10, which
                                            // the select's status = 0 filter never picks up again.
                                            // Tries is still incremented and statusdatetime
                                            // records when this happened.
                                            all = string.Format("update [dbo].[{1}] set status = '10' , tries = tries + 1, statusdatetime = getdate() where smtpmailid = {2}", smtp.smtpmaildatabase, smtp.smtpmailtable, i);

                                            step = 1067;
                                            using (SqlConnection updateConn = new SqlConnection(connectionstring)) {
                                                step = 1068;
                                                updateConn.Open();
                                                step = 1069;
                                                using (SqlCommand updateCommand = new SqlCommand(all, updateConn)) {
                                                    step = 1070;
                                                    updateCommand.CommandType = System.Data.CommandType.Text;
                                                    step = 1071;
                                                    int num = updateCommand.ExecuteNonQuery();
                                                    if (num != 1) {
                                                        step = 1072;
                                                        all = string.Format("Update returned {0} rows affected.", num);
                                                    }
                                                }
                                                step = 1073;

                                                updateConn.Close();
                                                step = 1074;
                                            }//using



                                        } catch (Exception ex) {
                                            // Failures from Send end up here. The message text
                                            // decides which status the row gets.
                                            global_log_to_file(ex.Message, 912, 0);

                                            bool permanent = true;

                                            try {
                                                // Dots are removed so that an enhanced code such as
                                                // 5.1.1 becomes 511. Each three-digit run is then
                                                // checked in turn. For "550 5.1.1 User unknown", the
                                                // runs are 550 and 511, both at least 510, so
                                                // permanent becomes false.
                                                var numbers = Regex.Match(ex.Message.Replace(".", ""), "[0-9][0-9][0-9]");
                                                while (numbers.Success) {
                                                    // A single code of 510 or more is enough. A message
                                                    // with only lower codes, such as 421, leaves
                                                    // permanent true.
                                                    if (Convert.ToInt32(numbers.Value) >= 510) {
                                                        permanent = false;
                                                    }
                                                    numbers = numbers.NextMatch();
                                                } //while
                                            } catch (Exception ex1) {
                                                global_log_to_file(ex1.Message, 4912, 0);
                                            }

                                            // SQL Server evaluates all SET expressions against the
                                            // values before the update. For example, tries 4 gives
                                            // status 0 and tries 5, and the row is retried after
                                            // one hour. The next such failure, with tries 5, gives
                                            // status 11.
                                            if (permanent) {
                                                all = string.Format("update [dbo].[{1}] set status = case when tries < 5 then 0 else 11 end , tries = tries + 1, startdatetime = dateadd(hour, 1, getdate()) where smtpmailid = {2}", smtp.smtpmaildatabase, smtp.smtpmailtable, i);
                                            } else {
                                                // Status 12 falls outside the status = 0 filter, so
                                                // this query never picks the mail again.
                                                // Startdatetime is still moved one hour ahead.
                                                all = string.Format("update [dbo].[{1}] set status = 12 , tries = tries + 1, startdatetime = dateadd(hour, 1, getdate()) where smtpmailid = {2}", smtp.smtpmaildatabase, smtp.smtpmailtable, i);
                                            }

                                            step = 1067;
                                            using (SqlConnection updateConn = new SqlConnection(connectionstring)) {
                                                step = 1068;
                                                updateConn.Open();
                                                step = 1069;
                                                using (SqlCommand updateCommand = new SqlCommand(all, updateConn)) {
                                                    step = 1070;
                                                    updateCommand.CommandType = System.Data.CommandType.Text;
                                                    step = 1071;
                                                    int num = updateCommand.ExecuteNonQuery();
                                                    if (num != 1) {
                                                        step = 1072;
                                                        all = string.Format("Update returned {0} rows affected.", num);
                                                        // On this path a row count other than 1 is written
                                                        // to the log with code 67.
                                                        global_log_to_file(all, 67, 0);

                                                    }
                                                }
                                                step = 1073;

                                                updateConn.Close();
                                                step = 1074;
                                            }//using

                                        }
                                        //voor opruimen
                                        step = 1064;
                                        try {
                                            step = 1065;
                                            // Disposing each attachment releases the file opened
                                            // by its constructor. This runs after the send attempt
                                            // whatever the outcome, and errors while disposing are
                                            // ignored.
                                            for (int j = 0; j < mm.Attachments.Count; j++) {
                                                mm.Attachments[j].Dispose();
                                            }
                                        } catch (Exception) {
                                            //niets doen
                                        }
                                        step = 1066;

                                    } catch (Exception ex) {
                                        // The step value shows how far the mail got. The inner
                                        // exception is written as well.
                                        global_log_to_file(string.Format("Error in smtp part position {0} reason: {1} inner {2}", step, ex.Message, ex.InnerException), 870, 0);
                                        // A step below 1063 means the failure came before the send
                                        // attempt. A step above 11000 can here only be 11037 or
                                        // 11041 from the credential setup. Both cases re-queue the
                                        // mail. Steps between, such as 1067 to 1074 from a failed
                                        // status update in the send catch, are only logged because
                                        // that catch already handled the status.
                                        if (step < 1063 || step > 11000) {
                                            step = 2000;
                                            try {
                                                using (SqlConnection updateConn = new SqlConnection(connectionstring)) {
                                                    updateConn.Open();
                                                    // Status goes back to 0 with tries incremented, and
                                                    // startdatetime is pushed 30 minutes ahead, so the
                                                    // select skips the mail until then.
                                                    all = string.Format("update [dbo].[{1}] set status = '0' , tries = tries + 1, statusdatetime = getdate(), startdatetime = dateadd(mi, 30, getdate()) where smtpmailid = {2}", smtp.smtpmaildatabase, smtp.smtpmailtable, i);
                                                    using (SqlCommand updateCommand = new SqlCommand(all, updateConn)) {
                                                        updateCommand.CommandType = System.Data.CommandType.Text;

                                                        int num = updateCommand.ExecuteNonQuery();
                                                        if (num != 1) {
                                                            all = string.Format("Update returned {0} rows affected.", num);
                                                        }
                                                    }

                                                    updateConn.Close();

                                                }

                                            } catch (Exception ex1) {
                                                // If this update fails, the row keeps status 0 and
                                                // its old startdatetime, so the next run selects it
                                                // again.
                                                global_log_to_file(string.Format("Error in smtp part position {0} reason: {1} inner {2}", step, ex1.Message, ex1.InnerException), 880, 0);
                                            }
                                        }
                                    }






                                    test = string.Format("smtpid {0}, name {1}, ", i, name);

                                    // The row is finished whether it was sent, re-queued or marked
                                    // failed. The do/while then reads the next row.
                                    step = 1075;
                                } while (myReader.Read()); // while wel of geen rijen
                                step = 1076;
                            } //if er wel records zijn
                            //einde alle rijen
                            myReader.Close();
                            // Reached only after every row has been processed without an exception
                            // escaping the per-row handling.
                            step = 1077;
                        } //einde command
                        step = 1079;

                        step = 1080;
                    } // using
                } catch (Exception ex) {
                    // Reached by a failed select or by a failure while reading or decrypting a
                    // row. Rows not yet processed wait for a later call. The second log line
                    // writes whatever all last held, which is the select or the most recent update
                    // text.
                    global_log_to_file(string.Format("Error in sending smtp position {0} reason: {1}", step, ex.Message), 880, 0);
                    global_log_to_file(all, 881, 0);
                } //einde sendn smtp mails"

            }//if license 
        }//actual send

        /// <summary>
        /// Maps each byte to the char with the same code, 0 to 255. The UTF-8 bytes 0xC3 0xA9 of é
        /// become "Ã©", while ASCII input comes back unchanged. The result grows by one
        /// concatenation per byte.
        /// </summary>
        static string ToUTF8StringConvert(byte[] bytes) {
            string result = string.Empty;
            foreach (byte b in bytes) {
                result += (char)b;
            }
            return result;
        }

        // where the mail queue lives: database and table names put into the SQL of actual_send_email
        public class W2ASMTP {
            /// <summary>
            /// Passed to every query's string.Format as argument {0}.
            /// </summary>
            public string smtpmaildatabase;
            /// <summary>
            /// Passed to the queries' string.Format as argument {2}.
            /// </summary>
            public string smtpconfigurationdatabase;
            /// <summary>
            /// Fills placeholder {3}, so configuration columns are read from
            /// dbo.svg_ta_smtpconfigurations.
            /// </summary>
            public string smtpconfigurationtable;
            /// <summary>
            /// Fills placeholder {1} in the select and in each status update, so all of them act on
            /// dbo.svg_ta_smtpmails.
            /// </summary>
            public string smtpmailtable;
        }
    }//class
}//namespace
