/*
 * Saves report definitions from the admin page's form controls and deletes the admin records
 * chosen in a confirmation dialog. save_report_admin validates the form, inserts or updates a row
 * in svg_ta_reportdefinitions, and then rebuilds that report's rows in svg_ta_reportqueues on the
 * same open connection. create_admin_delete builds the confirmation dialog. Its client-side
 * buttons lead to Realdelete or Cancel_delete, which both clear hiddendeleterecordid and restart
 * Timer1 so the list refreshes. Realdelete reads ids packed as "[id][id]..." and runs the
 * table-specific deletes, deactivations and SWConfigDataClientLib calls for each id.
 * fill_drop_with_skins fills a dropdown with skin files read through SWConfigDataClientLib and
 * preselects a user's current skin.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Net.Mail;
using System.Security.Cryptography;

public partial class adminvg : System.Web.UI.Page
{
    /// <summary>
    /// Returns 0 after saving and -1 when validation fails or an exception is caught. A recordid
    /// below 1 inserts a new report; any other value updates the row with that reportid. Each
    /// validation failure shows a message through create_adminerrormessage before returning, so
    /// nothing is written to the database.
    /// </summary>
    int save_report_admin(int recordid)
    {
        string sqlquery = "";
        string sqlquery2 = "";
        string the_error = "";

        try
        {
            // Here frequencytype holds the weekday bitmask stored as frequencydaysofweek. It is
            // separate from the frequencytype dropdown, whose selected value is stored as
            // frequencytype. intervalexec and minuteexec hold the hour and minute of the execution
            // time.
            int frequencytype, hourfrom, minutefrom, hourto, minuteto, intervalexec, minuteexec;
            DateTime now;
            frequencytype = 0;
            hourfrom = 0;
            minutefrom = 0;
            hourto = 0;
            minuteto = 0;
            intervalexec = 0;
            minuteexec = 0;
            // Read once, so that all three stored timestamps below carry the same calendar date.
            now = DateTime.Now;
            TextBox namereport = (TextBox)this.Page.FindControl("namereport");
            DropDownList language = (DropDownList)this.Page.FindControl("language");
            DropDownList frequencytypeselected = (DropDownList)this.Page.FindControl("frequencytype");

            CheckBox monday = (CheckBox)this.Page.FindControl("monday");
            CheckBox tuesday = (CheckBox)this.Page.FindControl("tuesday");
            CheckBox wednesday = (CheckBox)this.Page.FindControl("wednesday");
            CheckBox thursday = (CheckBox)this.Page.FindControl("thursday");
            CheckBox friday = (CheckBox)this.Page.FindControl("friday");
            CheckBox saturday = (CheckBox)this.Page.FindControl("saturday");
            CheckBox sunday = (CheckBox)this.Page.FindControl("sunday");

            TextBox starttime_officehours = (TextBox)this.Page.FindControl("starttime_officehours");
            TextBox endtime_officehours = (TextBox)this.Page.FindControl("endtime_officehours");
            DropDownList interval_in_minutes = (DropDownList)this.Page.FindControl("interval_in_minutes");
            TextBox frequencyexecutiontime = (TextBox)this.Page.FindControl("frequencyexecutiontime");

            TextBox torecipients = (TextBox)this.Page.FindControl("torecipients");
            TextBox ccrecipients = (TextBox)this.Page.FindControl("ccrecipients");
            TextBox bccrecipients = (TextBox)this.Page.FindControl("bccrecipients");
            CheckBox userstatistics = (CheckBox)this.Page.FindControl("userstatistics");
            // Every control except userstatistics must exist. If any is missing, nothing is
            // validated or saved.
            if (namereport != null && language != null && frequencytypeselected != null && monday != null && tuesday != null && wednesday != null && thursday != null && friday != null && saturday != null && sunday != null &&
                starttime_officehours != null && endtime_officehours != null && interval_in_minutes != null && frequencyexecutiontime != null && torecipients != null && ccrecipients != null && bccrecipients != null)
            {
                // The checks run in screen order: name, weekdays, office hours, execution time,
                // then recipients. Only the first failing check produces a message.
                if (namereport.Text.Trim().Length == 0)
                {
                    create_adminerrormessage(get_tekst(274));
                    return -1;
                }
                // Each day adds its own power of two. For example, Monday plus Friday gives 2 + 32
                // = 34, all seven days give 127, and no day gives 0.
                if (sunday.Checked) frequencytype += 1;
                if (monday.Checked) frequencytype += 2;
                if (tuesday.Checked) frequencytype += 4;
                if (wednesday.Checked) frequencytype += 8;
                if (thursday.Checked) frequencytype += 16;
                if (friday.Checked) frequencytype += 32;
                if (saturday.Checked) frequencytype += 64;
                if (starttime_officehours.Text.Trim().Length == 0)
                {
                    create_adminerrormessage(get_tekst(267));
                    return -1;
                }
                if (!istime_ok(starttime_officehours.Text.Trim()))
                {
                    create_adminerrormessage(get_tekst(268));
                    return -1;
                }
                if (endtime_officehours.Text.Trim().Length == 0)
                {
                    create_adminerrormessage(get_tekst(269));
                    return -1;
                }
                if (!istime_ok(endtime_officehours.Text.Trim()))
                {
                    create_adminerrormessage(get_tekst(270));
                    return -1;
                }
                // Only frequency type "0" uses an execution time typed by the user, so only that
                // type checks this field.
                if (frequencytypeselected.SelectedValue == "0")
                {
                    if (frequencyexecutiontime.Text.Trim().Length == 0)
                    {
                        create_adminerrormessage(get_tekst(289));
                        return -1;
                    }
                    if (!istime_ok(frequencyexecutiontime.Text))
                    {
                        create_adminerrormessage(get_tekst(290));
                        return -1;
                    }
                }
                // A weekday is required only for frequency type "0". Other types can be saved with
                // a bitmask of 0.
                if (frequencytypeselected.SelectedValue == "0")
                {
                    if (!sunday.Checked && !monday.Checked && !tuesday.Checked && !wednesday.Checked && !thursday.Checked && !friday.Checked && !saturday.Checked)
                    {
                        create_adminerrormessage(get_tekst(266));
                        return -1;
                    }
                }

                if (torecipients.Text.Trim().Length == 0)
                {
                    create_adminerrormessage(get_tekst(271));
                    return -1;
                }
                string[] sp = torecipients.Text.Trim().Split(';');
                foreach (String s1 in sp)
                {
                    if (!ismailaddress_ok(s1))
                    {
                        // The rejected address replaces {0} in text 272, so the message names the
                        // address that failed.
                        create_adminerrormessage(String.Format(string.Format(get_tekst(272).Replace("{0}",s1))));
                        return -1;
                    }
                }
                // The cc and bcc lists are optional and are checked only when they are not blank.
                if (ccrecipients.Text.Trim().Length > 0)
                {
                    string[] sp2 = ccrecipients.Text.Trim().Split(';');
                    foreach (String s2 in sp2)
                    {
                        if (!ismailaddress_ok(s2))
                        {
                            create_adminerrormessage(String.Format(get_tekst(272).Replace("{0}", s2)));
                            return -1;
                        }
                    }
                }
                if (bccrecipients.Text.Trim().Length > 0)
                {
                    string [] sp3 = bccrecipients.Text.Trim().Split(';');
                    foreach (String s3 in sp3)
                    {
                        if (!ismailaddress_ok(s3))
                        {
                            create_adminerrormessage(String.Format(get_tekst(272).Replace("{0}", s3)));
                            return -1;
                        }
                    }
                }
                // Parsing runs only after istime_ok has accepted each string, so
                // analyse_time_onscreen receives validated times only. The results are written
                // through the ref hour and minute variables.
                analyse_time_onscreen(starttime_officehours.Text.Trim(), ref hourfrom, ref minutefrom);
                analyse_time_onscreen(endtime_officehours.Text.Trim(), ref hourto, ref minuteto);
                if (frequencytypeselected.SelectedValue == "0")
                {
                    analyse_time_onscreen(frequencyexecutiontime.Text.Trim(), ref intervalexec, ref minuteexec);
                }
                else
                {
                    // Frequency types other than "0" always store a fixed execution time of 00:05.
                    intervalexec = 0;
                    minuteexec = 5;
                }
                string connectionString = VGglobal.get_registry_generalconnectionstring("admin");
                using (SqlConnection con = new SqlConnection(connectionString))
                {
                    con.Open();
                    bool sp_created = false;
                    int smtpconfigid = 0;
                    // Reading the SMTP configuration id happens only for inserts. The update
                    // statement never changes smtpconfigurationid.
                    if (recordid < 1)
                    {
                        smtpconfigid = get_smtpsconfigurationid(con, ref sp_created);
                        sqlquery = "insert into dbo.svg_ta_reportdefinitions ([name], [language], [frequencytype], [frequencydaysofweek], [starttime_officehours], [endtime_officehours], [interval_in_minutes], [frequencyexecutiontime], [torecipients], [smtpconfigurationid], [userstatistics]";
                        sqlquery2 = "Values (@name, @language, @frequencytype, @frequencydaysofweek, @starttime_officehours, @endtime_officehours, @interval_in_minutes, @frequencyexecutiontime, @torecipients , @smtpconfigurationid, @userstatistics";
                        // The column list and the VALUES list grow together, so each optional
                        // column stays paired with its parameter. With only cc filled, the
                        // statement ends "..., [ccrecipients]) Values (..., @ccrecipients)".
                        if (ccrecipients.Text.Trim().Length > 0)
                        {
                            sqlquery += ", [ccrecipients]";
                            sqlquery2 += ", @ccrecipients";
                        }
                        if (bccrecipients.Text.Trim().Length > 0)
                        {
                            sqlquery += ", [bccrecipients]";
                            sqlquery2 += ", @bccrecipients";
                        }
                        sqlquery = sqlquery + ") " + sqlquery2 + ")";
                    }
                    else
                    {
                        // An update always writes the cc and bcc columns. A blank field sets the
                        // column to NULL, so clearing the field on screen removes the stored list.
                        // An insert instead leaves the column out.
                        sqlquery = "update dbo.svg_ta_reportdefinitions set [name] = @name, [language] = @language,  [frequencytype] = @frequencytype, [frequencydaysofweek] = @frequencydaysofweek, [starttime_officehours] = @starttime_officehours, [endtime_officehours] = @endtime_officehours, [interval_in_minutes] = @interval_in_minutes, [frequencyexecutiontime] = @frequencyexecutiontime, [torecipients] = @torecipients, [userstatistics] = @userstatistics";
                        if (ccrecipients.Text.Trim().Length > 0)
                        {
                            sqlquery += ", [ccrecipients] = @ccrecipients ";
                        }
                        else
                        {
                            sqlquery += string.Format(", [ccrecipients] = NULL ");
                        }
                        if (bccrecipients.Text.Trim().Length > 0)
                        {
                            sqlquery += ", [bccrecipients] = @bccrecipients ";
                        }
                        else
                        {
                            sqlquery += string.Format(", [bccrecipients] = NULL ");
                        }
                        sqlquery += " where [reportid] = @reportid ";
                    }

                    // The logged text holds parameter names only, not the values entered.
                    VGglobal.global_log_to_file("admin", sqlquery, 7206, 4);
                    {
                        using (SqlCommand command = new SqlCommand(sqlquery, con))
                        {
                            command.CommandType = CommandType.Text;
                            // The name is stored HTML-encoded, so "A<B" is saved as "A&lt;B".
                            command.Parameters.AddWithValue("@name", HttpUtility.HtmlEncode(namereport.Text.Trim()));
                            command.Parameters.AddWithValue("@language", language.SelectedValue);
                            command.Parameters.AddWithValue("@frequencytype", frequencytypeselected.SelectedValue);
                            command.Parameters.AddWithValue("@frequencydaysofweek", frequencytype);
                            // The stored value is today's date with the entered hour and minute
                            // and zero seconds. An entry parsed as hour 8, minute 5 becomes
                            // "yyyy-MM-ddT08:05:00".
                            command.Parameters.AddWithValue("@starttime_officehours", string.Format("{0}-{1:00}-{2:00}T{3:00}:{4:00}:{5:00}", now.Year, now.Month, now.Day, hourfrom, minutefrom, 0));
                            command.Parameters.AddWithValue("@endtime_officehours", string.Format("{0}-{1:00}-{2:00}T{3:00}:{4:00}:{5:00}", now.Year, now.Month, now.Day, hourto, minuteto, 0));
                            // On a DropDownList, Text returns the selected item's value.
                            command.Parameters.AddWithValue("@interval_in_minutes", interval_in_minutes.Text.Trim());
                            command.Parameters.AddWithValue("@frequencyexecutiontime", string.Format("{0}-{1:00}-{2:00}T{3:00}:{4:00}:{5:00}", now.Year, now.Month, now.Day, intervalexec, minuteexec, 0));
                            command.Parameters.AddWithValue("@torecipients", torecipients.Text.Trim());
                            // A missing userstatistics checkbox stores false instead of failing
                            // the save.
                            command.Parameters.AddWithValue("@userstatistics", userstatistics != null && userstatistics.Checked);
                            // The parameter set must match the statement built above. Only inserts
                            // reference @smtpconfigurationid, and only updates reference
                            // @reportid.
                            if (recordid < 1)
                                command.Parameters.AddWithValue("@smtpconfigurationid", smtpconfigid);
                            else
                                command.Parameters.AddWithValue("@reportid", recordid);
                            // Cc and bcc parameters are added only when the statement refers to
                            // them, which is exactly when the trimmed field is not blank.
                            if (ccrecipients.Text.Trim().Length > 0)
                                command.Parameters.AddWithValue("@ccrecipients", ccrecipients.Text.Trim());
                            if (bccrecipients.Text.Trim().Length > 0)
                                command.Parameters.AddWithValue("@bccrecipients", bccrecipients.Text.Trim());
                            command.ExecuteNonQuery();
                        }
                    }
                    if (recordid < 1)
                    {
                        // @@IDENTITY reads the last identity value generated on this connection.
                        // It must run on the same open con, right after the insert, to return the
                        // new reportid.
                        using (SqlCommand command = new SqlCommand("SELECT CAST(@@IDENTITY AS INT)", con))
                        {
                            recordid = Convert.ToInt32(command.ExecuteScalar());
                        }
                    }
                    // the queues of the report: the assigned side of double panel 6, as the page's script writes it into hiddendelete ("6:<owner>:<queueid>,<queueid>;...")
                    sqlquery = "delete from svg_ta_reportqueues where reportid = @reportid";
                    // The old queue links are deleted first and then recreated, so the saved set
                    // always equals what the panel shows. When get_doublepanel_rows returns null,
                    // only the delete runs and the report is left without queues.
                    foreach (int[] row in get_doublepanel_rows(6) ?? new System.Collections.Generic.List<int[]>())
                    {
                        // Each row's first element is an int queuenameid and is formatted into the
                        // batch as a number. The whole batch runs as a single command.
                        sqlquery += string.Format("; insert into svg_ta_reportqueues (reportid, queuenameid) values (@reportid, {0})", row[0]);
                    }
                    VGglobal.global_log_to_file("admin", sqlquery, 7207, 4);
                    using (SqlCommand command = new SqlCommand(sqlquery, con))
                    {
                        command.Parameters.AddWithValue("@reportid", recordid);
                        command.ExecuteNonQuery();
                    }
                }
                // Reached after both database steps succeed. The new or updated record id is not
                // returned.
                return 0;
            }
            else
                VGglobal.global_log_to_file("admin", "Id not found in save report in adminmode", 574);
            // Reached when a form control was not found. Only a log entry is written, and the
            // method returns 0 as on success.
            return 0;
        }
        catch (Exception hexc)
        {
            // The log holds the last statement built before the failure. It is empty if the
            // failure came before any SQL was built.
            VGglobal.global_log_to_file("admin", sqlquery, 572);
            VGglobal.global_log_to_file("admin", String.Format("Error in saving admin report {0}", hexc.Message), 574);
            return -1;
        }
    }

    /// <summary>
    /// Counts non-overlapping occurrences of pattern in text. Examples: "[3][7]" with "[" gives 2,
    /// and "aaaa" with "aa" gives 2.
    /// </summary>
    static int occurrence_count (string text, string pattern)
    {
        int count = 0;
        int i = 0;
        while ((i = text.IndexOf(pattern, i)) != -1)
        {
            // The search resumes after the whole match, so overlapping matches are not counted
            // twice.
            i += pattern.Length;
            count++;
        }
        return count;
    }

    /// <summary>
    /// Builds a semi-transparent overlay and a confirmation dialog for admin type touched, and adds
    /// both to UpdatePanel1. The ids pan101delete{touched} and delete{touched} let client script
    /// find and show them. When show is false, both are rendered hidden.
    /// </summary>
    private void create_admin_delete (Panel cur, int touched, string recordids, bool show)
    {
        bool multiple = false;
        // More than one "[" in recordids means several records are selected. This picks between
        // the single-record and multi-record texts below.
        if (occurrence_count(recordids, "[") > 1) multiple = true;
        Panel pan1 = new Panel();
        pan1.CssClass = "transdelete";
        pan1.ID = String.Format("pan101delete{0}", touched);
        if (!show) pan1.Style.Add("display", "none");
        UpdatePanel1.ContentTemplateContainer.Controls.Add(pan1);


        Panel pan11 = new Panel();
        pan11.CssClass = "deletepanel";
        pan11.ID = String.Format("delete{0}", touched);
        add_breaks(pan11, 1);

        Label labdel0 = new Label();
        labdel0.ID = "labdel0";
        labdel0.Text = string.Format("<h1>{0}</h1>", get_tekst(163));
        pan11.Controls.Add(labdel0);
        add_breaks(pan11, 1);
        Label labdel1 = new Label();
        // labdel1 holds the single-record question and labdel2 the multi-record question, each
        // with a text chosen per admin type. Types not listed fall back to texts 110 and 415.
        if (touched == 6) labdel1.Text = get_tekst(168);
        else if (touched == 3) labdel1.Text = get_tekst(81);
        else if (touched == 9) labdel1.Text = get_tekst(412);
        else if (touched == 14) labdel1.Text = get_tekst(499);
        else if (touched == 15) labdel1.Text = get_tekst(596);
        else if (touched == 21) labdel1.Text = get_tekst(643);
        else labdel1.Text = get_tekst(110);
        labdel1.ID = "labdel1";
        pan11.Controls.Add(labdel1);
        Label labdel2 = new Label();
        if (touched == 6) labdel2.Text = get_tekst(416);
        else if (touched == 3) labdel2.Text = get_tekst(414);
        else if (touched == 9) labdel2.Text = get_tekst(413);
        else if (touched == 14) labdel2.Text = get_tekst(500);
        else labdel2.Text = get_tekst(415);
        labdel2.ID = "labdel2";
        pan11.Controls.Add(labdel2);
        // Only when the dialog is shown does one label get hidden, leaving the text that matches
        // the selection count. A hidden dialog keeps both labels visible in its markup.
        if (show)
        {
            if (multiple)
                labdel1.Style.Add("display", "none");
            else
                labdel2.Style.Add("display", "none");
        }
        Literal lit51 = new Literal();
        lit51.Text = "<div class=\"deletediv\">";
        pan11.Controls.Add(lit51);

        Button realdelcancel = new Button();
        realdelcancel.ID = String.Format("realdelcancel{0}", touched);
        realdelcancel.Enabled = true;
        realdelcancel.CssClass = "navbuttons";
        realdelcancel.Text = get_tekst(90);
        // The "return" in OnClientClick lets the script function decide whether the button posts
        // back. A false result keeps the click on the client.
        realdelcancel.OnClientClick = String.Format("return deletecancel({0});",   touched);
        pan11.Controls.Add(realdelcancel);


        Button realdel = new Button();
        realdel.ID = String.Format("realdel{0}", touched);
        realdel.Text = " OK ";
        realdel.Enabled = true;
        realdel.CssClass = "navbuttons";
        // Confirming runs deleteconf with the admin type, so the client script knows which type's
        // records are being deleted.
        realdel.OnClientClick = String.Format("return deleteconf({0});", touched);
        VGglobal.global_log_to_file("admin", String.Format("After setting Click "), 7325, 6);
        pan11.Controls.Add(realdel);


        Literal lit52 = new Literal();
        lit52.Text = "</div>";
        pan11.Controls.Add(lit52);
        if (!show) pan11.Style.Add("display", "none");
        UpdatePanel1.ContentTemplateContainer.Controls.Add(pan11);

    }

    /// <summary>
    /// Drops the pending selection and schedules a refresh without deleting anything.
    /// </summary>
    private void Cancel_delete(object sender, EventArgs e, int admintype)
    {
        VGglobal.global_log_to_file("admin", String.Format("cancel delete for admintype {0}", admintype), 97, 4);
        // Clearing the hidden id list stops a later postback from treating the old selection as
        // pending.
        hiddendeleterecordid.Text = "";

        // Interval is in milliseconds, so the page's Timer1 fires about 0.3 seconds after this
        // response.
        Timer1.Interval = 300;
        Timer1.Enabled = true;
        VGglobal.global_log_to_file("admin", String.Format("Enabling Timer1 to {0}", 300), 2288, 4);
    }

    /// <summary>
    /// Deletes or deactivates each id in recordids according to admintype: 6 for reports, 9 for
    /// wallboards, 3 for agents and 4 for queues. Other values delete nothing but still clear the
    /// selection and refresh. Each try block logs its own failure, so an error in one step does not
    /// stop the later blocks or the remaining ids.
    /// </summary>
    private void Realdelete(object sender, EventArgs e, int admintype, string recordids)
    {
        VGglobal.global_log_to_file("admin", String.Format("Starting realdelete  for admintype {0} and recordids {1}", admintype, recordids), 7325 ); 
        string tablename = String.Format("admintable{0}", admintype);
        int start = 0;
        int end = 0;
        string theid;
        int swyxid = 0;

        // do the delete;
        string sqlquery = "";
        string connectionString = VGglobal.get_registry_generalconnectionstring("admin");
        using (SqlConnection con = new SqlConnection(connectionString))
        {
            con.Open();
            // The string is scanned bracket by bracket. For "[12][40]" the first pass finds start
            // 0 and end 3, giving "12". The second finds start 4 and end 7, giving "40". The third
            // finds no "[" and stops.
            while (true)
            {
                start = recordids.IndexOf("[", end);
                if (start < 0) break;
                end = recordids.IndexOf("]", start);
                // Empty brackets "[]" are skipped, and the search continues after them.
                if (end > start + 1)
                {
                    theid = recordids.Substring(start + 1, (end - start -1));
                    if (admintype == 6)
                    {
                        // report
                        try
                        {
                            // The report row is removed first, then its queue links. If the first
                            // delete throws, the second is skipped for that id.
                            sqlquery = "delete from svg_ta_reportdefinitions where reportid = @id";
                            VGglobal.global_log_to_file("admin", sqlquery, 224, 4);
                            using (SqlCommand command = new SqlCommand(sqlquery, con))
                            {
                                command.CommandType = CommandType.Text;
                                command.Parameters.AddWithValue("@id", theid);
                                command.ExecuteNonQuery();
                            }
                            sqlquery = "delete from svg_ta_reportqueues where reportid = @id";
                            VGglobal.global_log_to_file("admin", sqlquery, 224, 4);
                            using (SqlCommand command = new SqlCommand(sqlquery, con))
                            {
                                command.CommandType = CommandType.Text;
                                command.Parameters.AddWithValue("@id", theid);
                                command.ExecuteNonQuery();
                            }
                        }
                        catch (Exception rexc)
                        {
                            VGglobal.global_log_to_file("admin", string.Format("SQL: {0} error: {1}", sqlquery, rexc.Message), 7324);
                        }
                    }

                    if (admintype == 9)
                    {
                        // wallboards
                        try
                        {
                            // A wallboard is removed from three tables in turn: configuration,
                            // queues, then users.
                            sqlquery = "delete from svg_ta_wallboardconfigurations where wallboardid = @id";
                            VGglobal.global_log_to_file("admin", sqlquery, 224, 4);
                            using (SqlCommand command = new SqlCommand(sqlquery, con))
                            {
                                command.CommandType = CommandType.Text;
                                command.Parameters.AddWithValue("@id", theid);
                                command.ExecuteNonQuery();
                            }
                            sqlquery = "delete from svg_ta_wallboardqueues where wallboardid = @id";
                            VGglobal.global_log_to_file("admin", sqlquery, 224, 4);
                            using (SqlCommand command = new SqlCommand(sqlquery, con))
                            {
                                command.CommandType = CommandType.Text;
                                command.Parameters.AddWithValue("@id", theid);
                                command.ExecuteNonQuery();
                            }
                            sqlquery = "delete from svg_ta_wallboardusers where wallboardid = @id";
                            VGglobal.global_log_to_file("admin", sqlquery, 224, 4);
                            using (SqlCommand command = new SqlCommand(sqlquery, con))
                            {
                                command.CommandType = CommandType.Text;
                                command.Parameters.AddWithValue("@id", theid);
                                command.ExecuteNonQuery();
                            }

                        }
                        catch (Exception wexc)
                        {
                            VGglobal.global_log_to_file("admin", string.Format("SQL: {0} error: {1}", sqlquery, wexc.Message), 7324);
                        }
                    }
                    if (admintype == 3) // remove workingpositions (agent) :
                    {
                        try
                        {
                            // An agent's queue memberships are deleted. The user row itself is
                            // only marked inactive in the next block.
                            sqlquery = "delete from svg_ta_queuemembers where userid = @id";
                            VGglobal.global_log_to_file("admin", sqlquery, 224, 4);
                            using (SqlCommand command = new SqlCommand(sqlquery, con))
                            {
                                command.CommandType = CommandType.Text;
                                command.Parameters.AddWithValue("@id", theid);
                                command.ExecuteNonQuery();
                            }
                        }
                        catch (Exception wpexc)
                        {
                            VGglobal.global_log_to_file("admin", string.Format("SQL: {0} error: {1}", sqlquery, wpexc.Message), 7324);
                        }

                        try
                        {
                            // This runs even if removing the memberships failed, because it has
                            // its own try block.
                            sqlquery = "update  svg_ta_users set active = '0' where userid = @id";
                            VGglobal.global_log_to_file("admin", sqlquery, 224, 4);
                            using (SqlCommand command = new SqlCommand(sqlquery, con))
                            {
                                command.CommandType = CommandType.Text;
                                command.Parameters.AddWithValue("@id", theid);
                                command.ExecuteNonQuery();
                            }
                        }
                        catch (Exception wexc)
                        {
                            VGglobal.global_log_to_file("admin", string.Format("SQL: {0} error: {1}", sqlquery, wexc.Message), 7324);
                        }
                        // reset the skin of the linked Swyx user to the system default
                        try
                        {
                            // If no user row matches or swyxuserid is NULL, the cast to int
                            // throws. The catch below logs this, and no SWConfigDataClientLib call
                            // is made.
                            sqlquery = "select swyxuserid from svg_ta_users where userid = @id";
                            VGglobal.global_log_to_file("admin", sqlquery, 224, 4);
                            using (SqlCommand command = new SqlCommand(sqlquery, con))
                            {
                                command.CommandType = CommandType.Text;
                                command.Parameters.AddWithValue("@id", theid);
                                swyxid = (int)command.ExecuteScalar();
                                // Only a positive linked id leads to resetting the skin through
                                // SWConfigDataClientLib.
                                if (swyxid > 0)
                                {
                                    using (SWConfigDataClientLib.LibManager manager = new SWConfigDataClientLib.LibManager())
                                    {
                                        manager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.AsCurrentUser;
                                        manager.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
                                        // The manager signs in with the credentials held in the
                                        // current session.
                                        manager.Username = Convert.ToString(HttpContext.Current.Session["Username"]);
                                        manager.Password = Convert.ToString(HttpContext.Current.Session["Password"]);
                                        set_swyx_skin_to_systemdefault(manager, swyxid);
                                    }
                                }
                            }
                        }
                        catch (Exception wuexc)
                        {
                            VGglobal.global_log_to_file("admin", string.Format("SQL: {0} error: {1}", sqlquery, wuexc.Message), 7324);
                        }
                    }
                    // A queue is deactivated rather than deleted, and then its members, call
                    // categories, skills and parallel groups are removed in that order. Any
                    // failure skips the rest of this block.
                    if (admintype == 4)
                    {
                        VGglobal.global_log_to_file("admin", string.Format("Deactivate  queuenameid {0} ", theid), 7316, 4);
                        try
                        {
                            // deactivate queuenames
                            sqlquery = "update  svg_ta_queuenames set active = '0' where queuenameid = @id";
                            VGglobal.global_log_to_file("admin", sqlquery, 224, 4);
                            using (SqlCommand command = new SqlCommand(sqlquery, con))
                            {
                                command.CommandType = CommandType.Text;
                                command.Parameters.AddWithValue("@id", theid);
                                command.ExecuteNonQuery();
                            }
                            // remove queuemembers :
                            sqlquery = "delete from  svg_ta_queuemembers where queuenameid = @id";
                            VGglobal.global_log_to_file("admin", sqlquery, 225, 4);
                            using (SqlCommand command = new SqlCommand(sqlquery, con))
                            {
                                command.CommandType = CommandType.Text;
                                command.Parameters.AddWithValue("@id", theid);
                                command.ExecuteNonQuery();
                            }
                            // remove queuecallcategories
                            sqlquery = "delete from  svg_ta_queuecallcategories where queuenameid = @id";
                            VGglobal.global_log_to_file("admin", sqlquery, 225, 4);
                            using (SqlCommand command = new SqlCommand(sqlquery, con))
                            {
                                command.CommandType = CommandType.Text;
                                command.Parameters.AddWithValue("@id", theid);
                                command.ExecuteNonQuery();
                            }
                            // remove queueskills
                            sqlquery = "delete from  svg_ta_queueskills where queuenameid = @id";
                            VGglobal.global_log_to_file("admin", sqlquery, 225, 4);
                            using (SqlCommand command = new SqlCommand(sqlquery, con))
                            {
                                command.CommandType = CommandType.Text;
                                command.Parameters.AddWithValue("@id", theid);
                                command.ExecuteNonQuery();
                            }
                                // remove parallel groups matching
                            delete_parallel_group(Convert.ToInt32(theid));
                            // reset callstrategy 5 to 0
                            sqlquery = "update  svg_ta_queuenames set callstrategy = '0' where queuenameid = @id and callstrategy = 5";
                            VGglobal.global_log_to_file("admin", sqlquery, 224, 4);
                            using (SqlCommand command = new SqlCommand(sqlquery, con))
                            {
                                command.CommandType = CommandType.Text;
                                command.Parameters.AddWithValue("@id", theid);
                                command.ExecuteNonQuery();
                            }
                        }
                        catch (Exception wexc)
                        {
                            VGglobal.global_log_to_file("admin", string.Format("SQL: {0} error: {1}", sqlquery, wexc.Message), 7324);
                        }
                        // look for Swyx users to get rid of 
                        try
                        {
                            // The linked script user is looked up in a separate try block, so its
                            // removal is still attempted when the deactivation steps above failed.
                            VGglobal.global_log_to_file("admin", string.Format("Preparations to remove Swyx user for queuenameid {0} ", theid), 7328, 4);
                            sqlquery = "select swyxuserid from svg_ta_queuenames where queuenameid = @id";
                            VGglobal.global_log_to_file("admin", sqlquery, 224, 4);
                            using (SqlCommand command = new SqlCommand(sqlquery, con))
                            {
                                command.CommandType = CommandType.Text;
                                command.Parameters.AddWithValue("@id", theid);
                                // A missing row or NULL swyxuserid makes this cast throw. The
                                // catch logs it, and no removal is attempted.
                                swyxid = (int)command.ExecuteScalar();
                                VGglobal.global_log_to_file("admin", string.Format("Nearly remove Swyx user for swyxuserid {0} ", swyxid), 7329, 4);
                                if (swyxid > 0)
                                {
                                    using (SWConfigDataClientLib.LibManager manager = new SWConfigDataClientLib.LibManager())
                                    {
                                        manager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.AsCurrentUser;
                                        manager.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
                                        manager.Username = Convert.ToString(HttpContext.Current.Session["Username"]);
                                        manager.Password = Convert.ToString(HttpContext.Current.Session["Password"]);
                                        remove_script_user_from_swyx(manager, swyxid);
                                    }
                                }
                            }
                        }
                        catch (Exception wexc)
                        {
                            VGglobal.global_log_to_file("admin", string.Format("SQL: {0} error: {1}", sqlquery, wexc.Message), 7324);
                        }
                    }
                        
                }
            }
        }
        // ready with deleting, now make list refreshed :
        hiddendeleterecordid.Text = "";

        // The hidden id list has just been cleared. Re-enabling Timer1 makes the page refresh the
        // list about 300 ms later, whatever the outcome of each delete.
        Timer1.Interval = 300;
        Timer1.Enabled = true;
        VGglobal.global_log_to_file("admin", String.Format("Enabling Timer1 to {0}", 300), 2288, 4);
    }

    /// <summary>
    /// Fills curdrop with a placeholder item (text 31), every skin file across all scopes, and, for
    /// a positive userid, that user's own skin files. It returns false when any exception escapes,
    /// and items already added before the failure remain. orgpos is used only in the log line.
    /// </summary>
    private bool fill_drop_with_skins(DropDownList curdrop, int userid, int orgpos)
    {
        bool rc = true;
        string skinname = String.Empty;
        VGglobal.global_log_to_file("admin", String.Format("Getting skins for userid {0} from pos {1}", userid, orgpos), 522, 4);
        try
        {
            using (SWConfigDataClientLib.LibManager manager = new SWConfigDataClientLib.LibManager())
            {
                manager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.AsCurrentUser;
                manager.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
                manager.Username = Convert.ToString(Session["username"]);
                manager.Password = Convert.ToString(Session["password"]);

                // The user's configuration BLOB is decoded to read the stored skin name. If the
                // filter returns several entries, the last one's name wins.
                if (userid > 0) // find out the skin for this user
                {
                    SWConfigDataClientLib.Proxies.Users.UserEnum ue = manager.GetUserEnum();
                    ue.ExecuteIDFilter(userid);
                    foreach (SWConfigDataClientLib.Proxies.Users.UserEntry u in ue.PrimaryCollection)
                    {
                        byte[] usrCfgBLOB = u.GetUserConfigData();
                        IpPbxBLOB.UserSettings usrCfg = new IpPbxBLOB.UserSettings();
                        usrCfg.SetBLOB(usrCfgBLOB);
                        VGglobal.global_log_to_file("admin", string.Format("userid {0} name {1} skin {2}", u.UserID, u.Name, usrCfg.m_szSkinName), 2033, 4);
                        skinname = usrCfg.m_szSkinName;
                    }
                }
                // The placeholder is added first, so it is selected by default when no skin name
                // is found or setting the selection fails.
                ListItem listitem0 = new ListItem();
                listitem0.Text = get_tekst(31);
                listitem0.Value = "";
                curdrop.Items.Add(listitem0);
                SWConfigDataClientLib.Proxies.Files.FilesFacade ff = manager.GetFilesFacade();
                // The file name serves as both the item text and the item value.
                SWConfigDataClientLib.Proxies.Files.FileListPrimaryCollection file = ff.GetFileList("%", SWConfigDataClientLib.Proxies.Files.FileScope.AllScopes,
                    SWConfigDataClientLib.Proxies.Files.PreDefinedFileCategory.Skins, 0, false);
                foreach (SWConfigDataClientLib.Proxies.Files.FileListEntry f in file)
                {
                    ListItem listitem = new ListItem();
                    listitem.Text = f.Name;
                    listitem.Value = f.Name;
                    curdrop.Items.Add(listitem);
                }
                if (userid > 0)
                {
                    // Skins scoped to this user are appended after the skins from all scopes.
                    file = ff.GetFileList("%", SWConfigDataClientLib.Proxies.Files.FileScope.ForUser, SWConfigDataClientLib.Proxies.Files.PreDefinedFileCategory.Skins, userid, false);
                    foreach (SWConfigDataClientLib.Proxies.Files.FileListEntry f in file)
                    {
                        ListItem listitem = new ListItem();
                        listitem.Text = f.Name;
                        listitem.Value = f.Name;
                        curdrop.Items.Add(listitem);
                    }
                }
                // Setting SelectedValue to a name that is not in the list throws. The inner catch
                // logs it and leaves the placeholder selected, so the method can still return
                // true.
                if (userid > 0 && skinname.Length > 0)
                {
                    try
                    {
                        curdrop.SelectedValue = skinname;
                    }
                    catch (Exception sexc)
                    {
                        VGglobal.global_log_to_file("admin", string.Format("Error in setting skin {0}", sexc.Message), 75);
                    }
                }
            }
        }
        catch (Exception e)
        {
            // Any failure from SWConfigDataClientLib while connecting, enumerating or listing
            // files ends up here and makes the method return false.
            VGglobal.global_log_to_file("admin", string.Format("error in fill_drop_with_skins: {0}", e.Message, 0), 1241);
            rc = false;
        }
        return rc;
    }


}
