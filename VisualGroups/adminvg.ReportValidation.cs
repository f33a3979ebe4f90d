/*
 * Checks the input of the report-scheduling wizard on the adminvg page and writes its schedule
 * into the report tables. It also holds small helpers that show messages in page labels and test
 * e-mail, time and integer input. check_and_save_report_data finds the wizard controls with
 * Page.FindControl and runs its checks in a fixed order, stopping at the first failure. On failure
 * it puts a message in the "error" label and returns -1. When the checks pass it creates or
 * updates one svg_ta_reportdefinitions row per checked frequency, rebuilds that report's
 * svg_ta_reportqueues rows, and deletes the definitions of unchecked frequencies together with
 * queue rows that no longer have a definition. The message helpers share two labels, "error" for
 * the wizard and "erroradmin" for the admin area, so whichever call runs last sets the text.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using System.Data.SqlClient;
using System.Web.Script.Serialization;
using System.Web.Configuration;

public partial class adminvg : System.Web.UI.Page
{
    #region Methods

    /// <summary>
    /// Returns 0 when the report settings were saved or removed, and -1 after writing a message to
    /// the wizard's "error" label. The commands run directly on con, so the caller must pass an
    /// open connection.
    /// </summary>
    private int check_and_save_report_data(SqlConnection con)
    {
        string queryString = string.Empty;
        int reportid;
        int retval = 0;
        int dayofweek = 0;
        int smtpid = 0;
        bool exported_report = false;
        DateTime systemtime;
        // Written unchanged into interval_in_minutes for every report this method inserts or
        // updates.
        int report_interval = 15;
        // Set when no frequency box is checked; the method then only deletes report definitions
        // and skips all input checks.
        bool express_wizard = false;
        int start_hour = 0;
        int start_minute = 0;
        int end_hour = 0;
        int end_minute = 0;

        string name = string.Empty;

        VGglobal.global_log_to_file("admin", "check_and_save_report_data", 6335, VGglobal.LOG_LEVEL_TCPDEBUG);

        // First check the data and return error when not correct, then
        // start altering and inserting into the database
        try
        {
            Table queuelist = (Table)Page.FindControl("tablequeue");
            if (queuelist != null)
            {
                // Not used anymore
               
            }
            TextBox starttime = (TextBox)Page.FindControl("starttime");
            TextBox endtime = (TextBox)Page.FindControl("endtime");

            TextBox sentpeople = (TextBox)Page.FindControl("sentpeople");
            DropDownList language = (DropDownList)Page.FindControl("language");
            
            CheckBox daily = (CheckBox)Page.FindControl("daily");
            CheckBox weekly = (CheckBox)Page.FindControl("weekly");
            CheckBox monthly = (CheckBox)Page.FindControl("monthly");
            CheckBox sunday = (CheckBox)Page.FindControl("sunday");
            CheckBox monday = (CheckBox)Page.FindControl("monday");
            CheckBox tuesday = (CheckBox)Page.FindControl("tuesday");
            CheckBox wednesday = (CheckBox)Page.FindControl("wednesday");
            CheckBox thursday = (CheckBox)Page.FindControl("thursday");
            CheckBox friday = (CheckBox)Page.FindControl("friday");
            CheckBox saturday = (CheckBox)Page.FindControl("saturday");

            // Its Checked state is stored as 1 or 0 in the userstatistics column.
            CheckBox userstatisticswizard = (CheckBox)Page.FindControl("userstatisticswizard");
            
            // Every control must be found before anything is read or written; if any is missing,
            // the else branch logs which one and returns -1 without touching the database.
            if ((starttime != null)
               && (endtime != null)
               && (sentpeople != null)
               && (language != null)
               && (daily != null)
               && (weekly != null)
               && (monthly != null)
               && (sunday != null)
               && (monday != null)
               && (tuesday != null)
               && (wednesday != null)
               && (thursday != null)
               && (friday != null)
               && (saturday != null)
               && (userstatisticswizard != null))
            {
                // With no frequency chosen the wizard takes the delete-only path below, so blank
                // or invalid times and addresses are accepted in that case.
                if ((!daily.Checked) && (!weekly.Checked) && (!monthly.Checked))
                {
                    express_wizard = true;
                }
                if (!express_wizard)
                {
                    // Only the daily report needs at least one weekday; the weekday boxes are not
                    // checked for weekly or monthly reports.
                    if (((daily.Checked) && (!sunday.Checked) && (!monday.Checked) && (!tuesday.Checked) && (!wednesday.Checked) && (!thursday.Checked) && (!friday.Checked) && (!saturday.Checked)))
                    {
                        create_wizarderrormessage(get_tekst(266));
                        return -1;
                    }

                    
                    
                    // The checks run in this order: start time present, start time valid, end time
                    // present, end time valid, recipients present, each address valid, start not
                    // after end. The first one that fails sets its own message.
                    if (starttime.Text.Trim().Length == 0)
                    {
                        create_wizarderrormessage(get_tekst(267));
                        return -1;
                    }
                    if (!istime_ok(starttime.Text.Trim()))
                    {
                        create_wizarderrormessage(get_tekst(268));
                        return -1;
                    }
                    if (endtime.Text.Trim().Length == 0)
                    {
                        create_wizarderrormessage(get_tekst(269));
                        return -1;
                    }
                    if (!istime_ok(endtime.Text.Trim()))
                    {
                        create_wizarderrormessage(get_tekst(270));
                        return -1;
                    }
                    if (sentpeople.Text.Trim().Length == 0)
                    {
                        create_wizarderrormessage(get_tekst(271));
                        return -1;
                    }
                    string[] aperemailaddress = sentpeople.Text.Trim().Split(';');
                    foreach (string emailaddress in aperemailaddress)
                    {
                        if (!ismailaddress_ok(emailaddress))
                        {
                            // The {0} placeholder in the returned text is replaced by the address
                            // that failed.
                            create_wizarderrormessage(get_tekst(272).Replace("{0}", emailaddress));
                            return -1;
                        }
                    }
                    // analyse_time_onscreen fills the hour and minute variables through ref; the
                    // comparison below depends on these values, not on the raw text.
                    analyse_time_onscreen(starttime.Text.Trim(), ref start_hour, ref start_minute);
                    analyse_time_onscreen(endtime.Text.Trim(), ref end_hour, ref end_minute);
                    // Equal times pass. Start 08:30 and end 08:15 share hour 8, and 30 > 15, so
                    // the order error is shown.
                    if ((start_hour > end_hour) || ((start_hour == end_hour) && (start_minute > end_minute)))
                    {
                        create_wizarderrormessage(get_tekst(273));
                        return -1;
                    }
                    VGglobal.global_log_to_file("admin", String.Format("string {0} hours {1} minutes {2}", starttime.Text.Trim(), start_hour, start_minute), 33, VGglobal.LOG_LEVEL_TCPDEBUG);

                    VGglobal.global_log_to_file("admin", String.Format("string {0} hours {1} minutes {2}", endtime.Text.Trim(), end_hour, end_minute), 34, VGglobal.LOG_LEVEL_TCPDEBUG);

                    systemtime = DateTime.Now;
                    // The execution time is today's date at the end time plus 30 minutes, so an
                    // end of 17:45 gives 18:15. An end of 23:45 rolls over to 00:15 on the next
                    // day.
                    DateTime ExecuteTime = new DateTime(systemtime.Year, systemtime.Month, systemtime.Day, end_hour, end_minute, 0, 0);
                    ExecuteTime = ExecuteTime.AddMinutes(30);

                    if (retval == 0)
                    {
                        // Each weekday adds one bit: Sunday 1, Monday 2, Tuesday 4, Wednesday 8,
                        // Thursday 16, Friday 32, Saturday 64. For example, Monday plus Friday
                        // gives 2 + 32 = 34.
                        if (sunday.Checked)
                        {
                            dayofweek += 1;
                        }
                        if (monday.Checked)
                        {
                            dayofweek += 2;
                        }
                        if (tuesday.Checked)
                        {
                            dayofweek += 4;
                        }
                        if (wednesday.Checked)
                        {
                            dayofweek += 8;
                        }
                        if (thursday.Checked)
                        {
                            dayofweek += 16;
                        }
                        if (friday.Checked)
                        {
                            dayofweek += 32;
                        }
                        if (saturday.Checked)
                        {
                            dayofweek += 64;
                        }
                        systemtime = DateTime.Now;
                        // languageid only picks the English or German report name below; the
                        // language column gets the dropdown's SelectedValue instead.
                        int languageid = get_language();
                        bool user_statistics_wizard = userstatisticswizard.Checked;
                        // Pass i maps to a frequencytype: daily is 0, weekly is 1 and monthly is
                        // 4. The same mapping is used in every query below.
                        for (int i = 0; i < 3; i++)
                        {
                            if (((i == 0) && (daily.Checked)) || ((i == 1) && (weekly.Checked)) || ((i==2) && monthly.Checked))
                            {
                                // Returns the lowest reportid for that frequency type, or -1 when
                                // none exists. Only that one row is updated later, even if several
                                // rows share the type.
                                queryString = String.Format("select case when min(reportid) is null then -1 else min(reportid) end from dbo.svg_ta_reportdefinitions where frequencytype = {0}", i == 2 ? 4 : i);
                                using (var commandM = new SqlCommand(queryString, con))
                                {
                                    reportid = Convert.ToInt32(commandM.ExecuteScalar());
                                }

                                // A languageid of 1 gives the English name; any other value gives
                                // the German one.
                                if (languageid == 1)
                                {
                                    name = i == 0 ? "Daily report" : i == 1 ? "Weekly report" : "Monthly report";
                                }
                                else
                                {
                                    name = i == 0 ? "Täglicher Bericht" : i == 1 ?  "Wöchentlicher Bericht" : "Monatlicher Bericht";
                                }                                    

                                // A reportid below 1 leads to an insert. frequencydaysofweek
                                // stores the weekday mask for daily reports, 32 (the Friday bit
                                // above) for weekly reports, and 0 for monthly ones. Times are
                                // written as yyyy-MM-ddTHH:mm:ss text.
                                if (reportid < 1)
                                {
                                    // The SMTP configuration id is looked up only when a new
                                    // definition is inserted; an update keeps the stored
                                    // smtpconfigurationid.
                                    smtpid = get_smtpsconfigurationid(con, ref exported_report);
                                    // Insert

                                    queryString = String.Format("insert into svg_ta_reportdefinitions ([name], [frequencytype], [frequencydaysofweek],[frequencyexecutiontime], [torecipients], [smtpconfigurationid], [language], [starttime_officehours], [endtime_officehours], [interval_in_minutes], [userstatistics]) values ( '{0}', '{1}', '{2}', '{3}', @torecipients, '{4}', @language, '{5}', '{6}', '{7}', '{8}')"

                                   , HttpUtility.HtmlEncode(name), i == 2 ? 4 : i, i == 0 ? dayofweek :  i == 1 ? 32 : 0,
                                   string.Format("{0}-{1:00}-{2:00}T{3:00}:{4:00}:{5:00}", ExecuteTime.Year, ExecuteTime.Month, ExecuteTime.Day, ExecuteTime.Hour, ExecuteTime.Minute, ExecuteTime.Second),
                                   smtpid,
                                 String.Format("{0}-{1:00}-{2:00}T{3:00}:{4:00}:{5:00}", systemtime.Year, systemtime.Month, systemtime.Day, start_hour, start_minute, systemtime.Second),
                                String.Format("{0}-{1:00}-{2:00}T{3:00}:{4:00}:{5:00}", systemtime.Year, systemtime.Month, systemtime.Day, end_hour, end_minute, systemtime.Second),
                                    report_interval,
                                    user_statistics_wizard ? 1 : 0);

                                }
                                else
                                {
                                    // In this update the format index 7 is reportid and index 8 is
                                    // userstatistics, which matches the argument order below. Keep
                                    // the two in step when adding columns.
                                    queryString = String.Format("update  svg_ta_reportdefinitions set [name] = '{0}', [frequencytype] = '{1}', [frequencydaysofweek] = '{2}',[frequencyexecutiontime] ='{3}' , [torecipients] = @torecipients , [language] = @language, [starttime_officehours] ='{4}', [endtime_officehours] ='{5}', [interval_in_minutes] = '{6}', [userstatistics] = '{8}' where reportid = {7}"

                                   , HttpUtility.HtmlEncode(name), i == 2 ? 4 : i,                                      i == 0 ? dayofweek :  i == 1 ? 32 : 0,
                                   string.Format("{0}-{1:00}-{2:00}T{3:00}:{4:00}:{5:00}", ExecuteTime.Year, ExecuteTime.Month, ExecuteTime.Day, ExecuteTime.Hour, ExecuteTime.Minute, ExecuteTime.Second),
                                 String.Format("{0}-{1:00}-{2:00}T{3:00}:{4:00}:{5:00}", systemtime.Year, systemtime.Month, systemtime.Day, start_hour, start_minute, systemtime.Second),
                                String.Format("{0}-{1:00}-{2:00}T{3:00}:{4:00}:{5:00}", systemtime.Year, systemtime.Month, systemtime.Day, end_hour, end_minute, systemtime.Second),
                                    report_interval, 
                                    reportid, user_statistics_wizard ?  1: 0);
                                }
                                // The full SQL text is logged before it runs; the two @ parameters
                                // appear unresolved in it.
                                VGglobal.global_log_to_file("admin", queryString, 88, VGglobal.LOG_LEVEL_TCPDEBUG);
                                using (var commandM = new SqlCommand(queryString, con))
                                {
                                    // The recipient list is stored as the whole trimmed text,
                                    // semicolons included, exactly as it was checked above.
                                    commandM.Parameters.AddWithValue("@torecipients", sentpeople.Text.Trim());
                                    commandM.Parameters.AddWithValue("@language", language.SelectedValue);
                                    commandM.ExecuteNonQuery();
                                }
                                // After an insert the new id is read with @@IDENTITY on the same
                                // connection, because the queue rows below need it.
                                if (reportid < 0)
                                {
                                    queryString = String.Format("SELECT CAST(@@IDENTITY AS INT)");
                                    VGglobal.global_log_to_file("admin", queryString, 8888, VGglobal.LOG_LEVEL_TCPDEBUG);
                                    using (var commandM = new SqlCommand(queryString, con))
                                    {
                                        reportid = Convert.ToInt32(commandM.ExecuteScalar());
                                    }

                                }

                                // The report's queue links are deleted before being rebuilt, so
                                // saving again never adds duplicate rows.
                                queryString = String.Format("delete from svg_ta_reportqueues  where reportid = {0}", reportid);

                                VGglobal.global_log_to_file("admin", queryString, 8290, VGglobal.LOG_LEVEL_TCPDEBUG);
                                using (var commandM = new SqlCommand(queryString, con))
                                {
                                    commandM.CommandType = CommandType.Text;
                                    commandM.ExecuteNonQuery();
                                }

                                // Adds one svg_ta_reportqueues row for each row in
                                // svg_ta_queuenames, so every saved report is linked to all
                                // queues.
                                queryString = String.Format("insert into svg_ta_reportqueues ([reportid], [queuenameid]) select '{0}' , [queuenameid] from svg_ta_queuenames ",
                                    reportid);
                                VGglobal.global_log_to_file("admin", queryString, 8291, VGglobal.LOG_LEVEL_TCPDEBUG);
                                using (var commandM = new SqlCommand(queryString, con))
                                {
                                    commandM.CommandType = CommandType.Text;
                                    commandM.ExecuteNonQuery();
                                }

                            }
                            else
                            {
                                // An unchecked frequency removes every definition of that type,
                                // not only the lowest reportid. The second delete then clears
                                // queue rows whose report no longer exists.
                                if (((i == 0) && (!daily.Checked)) || ((i == 1) && (!weekly.Checked)) || ((i == 2) && (!monthly.Checked)))
                                {
                                    // remove the report
                                    queryString = String.Format("delete from dbo.svg_ta_reportdefinitions where frequencytype = {0}", i == 2 ? 4 : i);
                                    VGglobal.global_log_to_file("admin", queryString, 8292, VGglobal.LOG_LEVEL_TCPDEBUG);
                                    using (var commandM = new SqlCommand(queryString, con))
                                    {
                                        commandM.CommandType = CommandType.Text;
                                        commandM.ExecuteNonQuery();
                                    }
                                    // remove the report
                                    queryString = String.Format("delete from  svg_ta_reportqueues where reportid not in (select reportid from svg_ta_reportdefinitions)");
                                    VGglobal.global_log_to_file("admin", queryString, 8293, VGglobal.LOG_LEVEL_TCPDEBUG);
                                    using (var commandM = new SqlCommand(queryString, con))
                                    {
                                        commandM.CommandType = CommandType.Text;
                                        commandM.ExecuteNonQuery();
                                    }

                                }
                            }
                        }
                    }
                    else
                    {
                        create_wizarderrormessage(get_tekst(265));
                        return -1;
                    }
                }
                else
                {
                    // No frequency is checked here, so the condition below holds on each pass and
                    // the definitions for types 0, 1 and 4 are all deleted.
                    VGglobal.global_log_to_file("admin", "No report option in wizard, ", 8235, VGglobal.LOG_LEVEL_TCPDEBUG);
                    for (int i = 0; i < 3; i++)
                    {
                        if (((i == 0) && (!daily.Checked)) || ((i == 1) && (!weekly.Checked)) || ((i == 2) && (!monthly.Checked)))
                        {
                            // remove the report
                            queryString = String.Format("delete from dbo.svg_ta_reportdefinitions where frequencytype = {0}", i == 2 ? 4 : i);
                            VGglobal.global_log_to_file("admin", queryString, 8292, VGglobal.LOG_LEVEL_TCPDEBUG);
                            using (var commandM = new SqlCommand(queryString, con))
                            {
                                commandM.CommandType = CommandType.Text;
                                commandM.ExecuteNonQuery();
                            }
                            // remove the report
                            queryString = String.Format("delete from  svg_ta_reportqueues where reportid not in (select reportid from svg_ta_reportdefinitions)");
                            VGglobal.global_log_to_file("admin", queryString, 8293, VGglobal.LOG_LEVEL_TCPDEBUG);
                            using (var commandM = new SqlCommand(queryString, con))
                            {
                                commandM.CommandType = CommandType.Text;
                                commandM.ExecuteNonQuery();
                            }

                        }
                    }
                }
            }
            else
            {
                // The user gets the message for 265, while the log records the name of each
                // control that was not found.
                VGglobal.global_log_to_file("admin", "Internal error saving in report wizard, ", 8235, VGglobal.LOG_LEVEL_INCIDENT);
                create_wizarderrormessage(get_tekst(265));
                // debug
                if (starttime == null) VGglobal.global_log_to_file("admin", "starttime", 8236, VGglobal.LOG_LEVEL_INCIDENT);
                if (endtime == null) VGglobal.global_log_to_file("admin", "endtime", 8236, VGglobal.LOG_LEVEL_INCIDENT);
                if (sentpeople == null) VGglobal.global_log_to_file("admin", "sentpeople", 8236, VGglobal.LOG_LEVEL_INCIDENT);
                if (language == null) VGglobal.global_log_to_file("admin", "language", 8236, VGglobal.LOG_LEVEL_INCIDENT);
                if (daily == null) VGglobal.global_log_to_file("admin", "daily", 8236, VGglobal.LOG_LEVEL_INCIDENT);
                if (weekly == null) VGglobal.global_log_to_file("admin", "weekly", 8236, VGglobal.LOG_LEVEL_INCIDENT);
                if (monthly == null) VGglobal.global_log_to_file("admin", "monthly", 8236, VGglobal.LOG_LEVEL_INCIDENT);
                if (sunday == null) VGglobal.global_log_to_file("admin", "sunday", 8236, VGglobal.LOG_LEVEL_INCIDENT);
                if (monday == null) VGglobal.global_log_to_file("admin", "monday", 8236, VGglobal.LOG_LEVEL_INCIDENT);
                if (tuesday == null) VGglobal.global_log_to_file("admin", "tuesday", 8236, VGglobal.LOG_LEVEL_INCIDENT);
                if (wednesday == null) VGglobal.global_log_to_file("admin", "wednesday", 8236, VGglobal.LOG_LEVEL_INCIDENT);
                if (thursday == null) VGglobal.global_log_to_file("admin", " thursday", 8236, VGglobal.LOG_LEVEL_INCIDENT);
                if (friday == null) VGglobal.global_log_to_file("admin", "friday", 8236, VGglobal.LOG_LEVEL_INCIDENT);
                if (saturday == null) VGglobal.global_log_to_file("admin", "saturday", 8236, VGglobal.LOG_LEVEL_INCIDENT);
                return -1;
            }
        }
        catch (Exception exp)
        {
            // This method starts no transaction, so statements that ran before the exception stay
            // applied. The exception's own message is shown in the wizard label.
            create_wizarderrormessage(exp.Message);
            VGglobal.global_log_to_file("admin", String.Format("Error in updating report configuration: {0} ", exp.Message), 1039, VGglobal.LOG_LEVEL_INCIDENT);
            return -1;
        }
        // retval is never changed above, so reaching this line always returns 0.
        return retval;
    }

    /// <summary>
    /// Writes to the wizard's "error" label and does nothing when that label is not on the page.
    /// </summary>
    private void create_wizarderrormessage(string errormessage)
    {
        Label errorm = (Label)Page.FindControl("error");
        if (errorm != null)
        {
            errorm.Text = errormessage;
        }
    }
    /// <summary>
    /// Shows an admin error in the "erroradmin" label, styled by the erroradminmessage class; if
    /// the label is missing, only an incident is logged.
    /// </summary>
    private void create_adminerrormessage(string errormessage)
    {
        VGglobal.global_log_to_file("admin", String.Format("Errormessage {0} in admin", errormessage), 77, VGglobal.LOG_LEVEL_TCPDEBUG);
        Label errorm = (Label)Page.FindControl("erroradmin");
        if (errorm != null)
        {
            errorm.CssClass = "erroradminmessage";
            errorm.Text = errormessage;
        }
        else
        {
            VGglobal.global_log_to_file("admin", String.Format("Errormessage label {0} not found in admin", "erroradmin"), 77, VGglobal.LOG_LEVEL_INCIDENT);
        }
    }

    /// <summary>
    /// Uses the same "erroradmin" label as the error helper but with the saveadminmessage class, so
    /// a later call of either helper replaces the text and the style.
    /// </summary>
    private void create_adminsavemessage(string savemessage)
    {
        VGglobal.global_log_to_file("admin", String.Format("create_adminsavemessage {0} in admin", savemessage), 77, VGglobal.LOG_LEVEL_TCPDEBUG);
        Label errorm = (Label)Page.FindControl("erroradmin");
        if (errorm != null)
        {
            errorm.CssClass = "saveadminmessage";
            errorm.Text = savemessage;
        }
        else
        {
            VGglobal.global_log_to_file("admin", String.Format("Errormessage label {0} not found in admin", "erroradmin"), 77, VGglobal.LOG_LEVEL_INCIDENT);
        }
    }

    /// <summary>
    /// Empties the wizard's "error" label, if it is present, so no earlier message stays on screen.
    /// </summary>
    private void clear_wizarderrormessage()
    {
        Label errorm = (Label)Page.FindControl("error");
        if (errorm != null)
        {
            errorm.Text = "";
        }
    }

    /// <summary>
    /// Accepts an address only if MailAddress can parse it and the last '.' comes after the first
    /// '@'. Only FormatException is caught, so an empty or null argument throws to the caller.
    /// </summary>
    private bool ismailaddress_ok(string emailaddress)
    {
        
        try
        {
            System.Net.Mail.MailAddress m = new System.Net.Mail.MailAddress(emailaddress);
            int at_position;
            int dot_position;
            at_position = emailaddress.IndexOf("@");
            dot_position =  emailaddress.LastIndexOf(".");
            if (dot_position > at_position)
                return true;
            return false;
        }
        catch (FormatException)
        {
            return false;
        }
       

    }
    /// <summary>
    /// Returns whether the whole string is a valid 12-hour or 24-hour clock time.
    /// </summary>
    private bool istime_ok(string stringtimestring)
    {
        try
        {
            // Two forms are accepted: 12-hour "h:mm am/pm" with an optional leading zero and one
            // space before am or pm in any case, or 24-hour "HH:mm" with exactly two hour digits.
            // "9:05 PM" and "09:05" pass; "9:05" and "24:00" fail.
            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(@"^(?:(?:0?[0-9]|1[0-2]):[0-5][0-9] [ap]m|(?:[01][0-9]|2[0-3]):[0-5][0-9])$",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            System.Text.RegularExpressions.Match m = r.Match(stringtimestring);


            return m.Success;
        }
        catch (FormatException)
        {
            return false;
        }
    }

    /// <summary>
    /// Returns whether the text converts to an int; when empty_allowed is true, blank or
    /// whitespace-only text also counts as valid.
    /// </summary>
    private bool isint_ok(string stringtimestring, bool empty_allowed)
    {
        if (empty_allowed)
        {
            // With empty_allowed true, a null argument throws here because Trim is called on it.
            if (stringtimestring.Trim().Length == 0)
            {
                return true;
            }
        }
        try
        {
            // Convert.ToInt32 allows surrounding whitespace and a sign, so " -12 " passes. A null
            // argument returns 0 and is therefore accepted. Values outside the int range throw
            // OverflowException, which is not caught here.
            int result = Convert.ToInt32(stringtimestring);
            
            return true;
        }
        catch (FormatException)
        {
            return false;
        }
    }

    #endregion
}
