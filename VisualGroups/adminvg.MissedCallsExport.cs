/*
 * Builds three admin panels on the page and handles their buttons: two settings screens and one
 * export screen. Each settings screen reads one named row of svg_ta_globalsettings when it is
 * built to preset its checkboxes. Its click handler finds those checkboxes again by ID through
 * Page.FindControl, then inserts or updates that same row. The export screen offers a timeframe
 * drop-down; its handler turns the chosen value into a start/end range, counts matching
 * svg_ta_queue rows and either streams them as a semicolon-separated text attachment or shows an
 * error. Every handler depends on its build method having added the controls, with the same IDs,
 * before the postback event fires.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Data;
using System.Net.Sockets;
using System.Text;
using System.Web;

using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.Web.UI.WebControls.WebParts;
using System.Data.Common;

public partial class adminvg : Page
{
    // log levels of the settings pages
    public class global
    {
        /// <summary>
        /// GENERIC_TRACE_ALL is passed as the last argument of global_log_to_file for routine trace
        /// lines, and GENERIC_TRACE_NON_KILL is passed on the error paths.
        /// </summary>
        public const long GENERIC_TRACE_ALL = 4;
        public const long GENERIC_TRACE_NON_KILL = 0;
    }

    /// <summary>
    /// Reads the integer stored under 'wallboardtrace' and renders two checkboxes from it. If the
    /// read throws, the error is logged, trace stays 0 and the panel is still built with both boxes
    /// unchecked. Settingwallboard_Click1 later looks the boxes up by the IDs "check19" and
    /// "check20", so those IDs must not change independently.
    /// </summary>
    private void create_settings_wallboard(Panel panadmincontenttop)
    {
        int trace = 0;

        string result = string.Empty;
        string userconnectionstring = string.Empty;

        try
        {
            result = VGglobal.get_registry_generalconnectionstring("admin");
            using (SqlConnection sqlConnection = new SqlConnection(result))
            {
                sqlConnection.Open();
                // isnull covers a NULL settingvalue. When no row exists, ExecuteScalar returns
                // null and Convert.ToInt32(null) yields 0, so a missing row reads as 0.
                userconnectionstring = "select isnull(settingvalue, '0') from [dbo].[svg_ta_globalsettings] where settingname = 'wallboardtrace'";
                VGglobal.global_log_to_file("admin", userconnectionstring, 8888, global.GENERIC_TRACE_ALL);
                using (SqlCommand sqlCommand = new SqlCommand(userconnectionstring, sqlConnection))
                {
                    trace = Convert.ToInt32(sqlCommand.ExecuteScalar());
                }
            }
        }
        catch (Exception ex)
        {
            // Only logged, so a database failure still produces a usable form.
            VGglobal.global_log_to_file("admin", string.Format("Error in create_settings_missedcalls {0} message  ", ex.Message), 4418, global.GENERIC_TRACE_NON_KILL);
        }

        Label labheading = new Label();
        labheading.Text = string.Format("<h1>{0}</h1>", get_tekst(588));
        labheading.ID = "1901";
        panadmincontenttop.Controls.Add(labheading);

        Literal litMakeSpace = new Literal();
        litMakeSpace.Text = "<br /><br />";
        panadmincontenttop.Controls.Add(litMakeSpace);

        Label labtext = new Label();
        labtext.Text = get_tekst(589);
        labtext.ID = "lab1902";
        panadmincontenttop.Controls.Add(labtext);

        Literal litMakeSpaceBigger = new Literal();
        litMakeSpaceBigger.Text = "<br /><br /><br />";
        panadmincontenttop.Controls.Add(litMakeSpaceBigger);

        Label labmember = new Label();
        labmember.Text = get_tekst(590);
        labmember.ID = "lab1703";
        panadmincontenttop.Controls.Add(labmember);

        CheckBox chkapplication = new CheckBox();
        chkapplication.ID = "check19";
        // Stored values of 5 and 6 are 1 and 2 plus the extra 4 that the click handler preserves.
        // So check19 is on for 1, 2, 5 and 6, and, for example, a stored 4 leaves it off.
        chkapplication.Checked =
            trace == 1 ||
            trace == 2 ||
            trace == 5 ||
            trace == 6;
        // Wires a client-side script on change. The server reads the box's state only when the
        // save button posts back.
        chkapplication.Attributes.Add("onchange", string.Format("return memberchanged();"));
        panadmincontenttop.Controls.Add(chkapplication);

        add_breaks(panadmincontenttop, 1);

        Label labqueue = new Label();
        labqueue.Text = get_tekst(595);
        labqueue.ID = "lab1704";
        panadmincontenttop.Controls.Add(labqueue);

        CheckBox chkqueue = new CheckBox();
        chkqueue.ID = "check20";
        // check20 is on only for 2 and 6. Saving with it checked always writes the low part as 2,
        // whatever check19 shows.
        chkqueue.Checked =
            trace == 2 ||
            trace == 6;
        chkqueue.Attributes.Add("onchange", string.Format("return allmemberchanged();"));
        panadmincontenttop.Controls.Add(chkqueue);

        Literal litMakeSpacing = new Literal();
        litMakeSpacing.Text = "<br /><br />";
        panadmincontenttop.Controls.Add(litMakeSpacing);

        // The Click handler is attached each time the button is created. It fires on postback only
        // if this panel is rebuilt with the same ID "setwalbut" before events are raised.
        Button bsetmwab = new Button();
        bsetmwab.Text = get_tekst(591);
        bsetmwab.ID = "setwalbut";
        bsetmwab.Enabled = true;
        bsetmwab.Style.Add("float", "right");
        bsetmwab.Click += new EventHandler(Settingwallboard_Click1);
        bsetmwab.CssClass = "navbuttons";
        panadmincontenttop.Controls.Add(bsetmwab);
    }
    /// <summary>
    /// Builds the new 'wallboardtrace' value from the two checkboxes: 2 if check20 is checked, else
    /// 1 if check19 is checked, else 0. When the row already exists, it keeps an extra 4 if the
    /// stored value was 4 or more. Example: stored 5 with only check19 checked gives 4+1 = 5; with
    /// both boxes checked it gives 6; with none checked it gives 4. Then it reports success and
    /// passes the low 0/1/2 part on to check_groupmembers_VisualGroups_Status.
    /// </summary>
    private void Settingwallboard_Click1(object sender, EventArgs e)
    {
        VGglobal.global_log_to_file("admin", "Settingmisssed_Click1", 556, global.GENERIC_TRACE_ALL);

        string temp_string = string.Empty;

        try
        {
            // The IDs must match those set in create_settings_wallboard. Whether check19 is found
            // decides between saving and the error message.
            CheckBox chktimeframe = (CheckBox)Page.FindControl("check19");
            CheckBox chktimeframe_al = (CheckBox)Page.FindControl("check20");
            if (chktimeframe != null)
            {
                int count = 0;
                VGglobal.global_log_to_file("admin", "Timeframe element found", 556, global.GENERIC_TRACE_ALL);

                string connectionString = VGglobal.get_registry_generalconnectionstring("admin");
                using (SqlConnection sqlConnection = new SqlConnection(connectionString))
                {
                    sqlConnection.Open();

                    temp_string = "select count(*) from [svg_ta_globalsettings] where [settingname] = 'wallboardtrace'";
                    VGglobal.global_log_to_file("admin", string.Format("requestreport: {0}", temp_string), 68, global.GENERIC_TRACE_ALL);
                    VGglobal.global_log_to_file("admin", temp_string, 99999, global.GENERIC_TRACE_ALL);
                    using (SqlCommand sqlCommand = new SqlCommand(temp_string, sqlConnection))
                    {
                        count = Convert.ToInt32(sqlCommand.ExecuteScalar());
                    }

                    // With no row yet, it inserts one. The 4 flag cannot be set on this path, so a
                    // fresh row holds only 0, 1 or 2.
                    if (count == 0)
                    {
                        count = 0;
                        temp_string = string.Format("insert into [dbo].[svg_ta_globalsettings] ([settingname], [settingvalue]) values ('wallboardtrace', '{0}')",
                            (chktimeframe_al.Checked ? 2 : (chktimeframe.Checked ? 1: 0)));
                    }
                    else
                    {
                        // A second read on the same open connection fetches the current value.
                        // Only its "4 or more" state survives into the new value.
                        temp_string = "select isnull(settingvalue,0) from [svg_ta_globalsettings] where [settingname] = 'wallboardtrace'";
                        using (SqlCommand sqlCommand = new SqlCommand(temp_string, sqlConnection))
                        {
                            // count is reused here as the preserved flag, either 4 or 0, and no
                            // longer holds the row count.
                            if (Convert.ToInt32(sqlCommand.ExecuteScalar()) >= 4) count = 4;
                            else count = 0;
                        }
                        temp_string = string.Format("update [dbo].[svg_ta_globalsettings] set " +
                            " [settingvalue] = '{0}' where settingname = 'wallboardtrace'",
                                count + (chktimeframe_al.Checked ? 2 : (chktimeframe.Checked ? 1 : 0)));
                    }
                    // Runs whichever insert or update statement was chosen above, on the same
                    // connection.
                    using (SqlCommand sqlCommand = new SqlCommand(temp_string, sqlConnection))
                    {
                        sqlCommand.ExecuteNonQuery();
                    }
                }
                create_adminsavemessage(get_tekst(592));
                // Receives only the 0/1/2 checkbox value, without the preserved 4, together with
                // true and four -1 arguments.
                VGglobal.check_groupmembers_VisualGroups_Status("admin", true, chktimeframe_al.Checked ? 2 : (chktimeframe.Checked ? 1 : 0), -1, -1, -1, -1);
            }
            else
            {
                // Reached when the check19 control is not in the page's control tree, for example
                // if the panel was not rebuilt on this postback.
                create_adminerrormessage(get_tekst(593));
            }
        }
        catch (Exception ex)
        {
            // temp_string holds the last SQL text built before the failure, so the log shows which
            // statement was being prepared or run.
            VGglobal.global_log_to_file("admin", temp_string, 77, global.GENERIC_TRACE_NON_KILL);
            VGglobal.global_log_to_file("admin", string.Format("Error in updating wallboardtrace settings: {0} ", ex.Message), 1039, global.GENERIC_TRACE_NON_KILL);
            create_adminerrormessage(get_tekst(587));
        }
    }
    /// <summary>
    /// Same read-then-render pattern as the wallboard screen, for the 'automaticlogout' setting,
    /// with a single checkbox. The box is checked only when the stored value is exactly 1. Any
    /// other value, a missing row or a failed read shows it unchecked.
    /// </summary>
    private void create_settings_automaticlogout(Panel panadmincontenttop)
    {
        int trace = 0;

        string result = string.Empty;
        string userconnectionstring = string.Empty;

        try
        {
            result = VGglobal.get_registry_generalconnectionstring("admin");
            using (SqlConnection sqlConnection = new SqlConnection(result))
            {
                sqlConnection.Open();
                userconnectionstring = "select isnull(settingvalue, '0') from [dbo].[svg_ta_globalsettings] where settingname = 'automaticlogout'";
                VGglobal.global_log_to_file("admin", userconnectionstring, 8888, global.GENERIC_TRACE_ALL);
                using (SqlCommand sqlCommand = new SqlCommand(userconnectionstring, sqlConnection))
                {
                    trace = Convert.ToInt32(sqlCommand.ExecuteScalar());
                }
            }
        }
        catch (Exception ex)
        {
            VGglobal.global_log_to_file("admin", string.Format("Error in create_settings_missedcalls {0} message  ", ex.Message), 4418, global.GENERIC_TRACE_NON_KILL);
        }

        Label labheading = new Label();
        labheading.Text = string.Format("<h1>{0}</h1>", get_tekst(600));
        labheading.ID = "1901";
        panadmincontenttop.Controls.Add(labheading);

        Literal litMakeSpace = new Literal();
        litMakeSpace.Text = "<br /><br />";
        panadmincontenttop.Controls.Add(litMakeSpace);

        Label labtext = new Label();
        labtext.Text = get_tekst(601);
        labtext.ID = "lab1902";
        panadmincontenttop.Controls.Add(labtext);

        Literal litMakeSpaceBigger = new Literal();
        litMakeSpaceBigger.Text = "<br /><br /><br />";
        panadmincontenttop.Controls.Add(litMakeSpaceBigger);

        Label labmember = new Label();
        labmember.Text = get_tekst(602);
        labmember.ID = "lab1703";
        panadmincontenttop.Controls.Add(labmember);

        CheckBox chkapplication = new CheckBox();
        // Automaticlogout_Click1 finds the box by this ID, so the two must stay in step.
        chkapplication.ID = "checkal19";
        chkapplication.Checked = trace == 1;
        panadmincontenttop.Controls.Add(chkapplication);

        add_breaks(panadmincontenttop, 1);

        Literal litMakeSpacing = new Literal();
        litMakeSpacing.Text = "<br /><br />";
        panadmincontenttop.Controls.Add(litMakeSpacing);

        Button bsetmwab = new Button();
        bsetmwab.Text = get_tekst(591);
        bsetmwab.ID = "setalobut";
        bsetmwab.Enabled = true;
        bsetmwab.Style.Add("float", "right");
        // As with the wallboard button, the handler fires only if this panel is recreated with ID
        // "setalobut" on postback.
        bsetmwab.Click += new EventHandler(Automaticlogout_Click1);
        bsetmwab.CssClass = "navbuttons";
        panadmincontenttop.Controls.Add(bsetmwab);
    }
    /// <summary>
    /// Writes 1 or 0 from the "checkal19" box into 'automaticlogout'. It inserts when no row exists
    /// and updates otherwise. Unlike the wallboard handler, it overwrites the whole value and
    /// preserves nothing from the stored one.
    /// </summary>
    private void Automaticlogout_Click1(object sender, EventArgs e)
    {
        VGglobal.global_log_to_file("admin", "Settingmisssed_Click1", 556, global.GENERIC_TRACE_ALL);

        string temp_string = string.Empty;

        try
        {
            CheckBox chktimeframe = (CheckBox)Page.FindControl("checkal19");
            if (chktimeframe != null)
            {
                int count = 0;
                VGglobal.global_log_to_file("admin", "Automaticlogout element found", 556, global.GENERIC_TRACE_ALL);
                string connectionString = VGglobal.get_registry_generalconnectionstring("admin");
                using (SqlConnection sqlConnection = new SqlConnection(connectionString))
                {
                    sqlConnection.Open();
                    // The row count alone decides between insert and update. Any count above zero
                    // leads to the update, which affects every row with that name.
                    temp_string = "select count(*) from [svg_ta_globalsettings] where [settingname] = 'automaticlogout'";
                    VGglobal.global_log_to_file("admin", string.Format("Automaticlogout: {0}", temp_string), 68, global.GENERIC_TRACE_ALL);
                    using (SqlCommand sqlCommand = new SqlCommand(temp_string, sqlConnection))
                    {
                        count = Convert.ToInt32(sqlCommand.ExecuteScalar());
                    }

                    if (count == 0)
                    {
                        temp_string = string.Format("insert into [dbo].[svg_ta_globalsettings] ([settingname], [settingvalue]) values ('automaticlogout', '{0}')", (chktimeframe.Checked ? 1 : 0));
                    }
                    else
                    {
                        temp_string = string.Format("update [dbo].[svg_ta_globalsettings] set " +
                            " [settingvalue] = '{0}' where settingname = 'automaticlogout'",
                                chktimeframe.Checked ? 1 : 0);
                    }
                    using (SqlCommand sqlCommand = new SqlCommand(temp_string, sqlConnection))
                    {
                        sqlCommand.ExecuteNonQuery();
                    }
                }
                // A success message is shown only after the statement ran without throwing.
                // Failures go to the catch block and message 587.
                create_adminsavemessage(get_tekst(603));
            }
            else
            {
                create_adminerrormessage(get_tekst(593));
            }
        }
        catch (Exception ex)
        {
            VGglobal.global_log_to_file("admin", temp_string, 77, global.GENERIC_TRACE_NON_KILL);
            VGglobal.global_log_to_file("admin", string.Format("Error in updating wallboardtrace settings: {0} ", ex.Message), 1039, global.GENERIC_TRACE_NON_KILL);
            create_adminerrormessage(get_tekst(587));
        }
    }
    /// <summary>
    /// Builds the export form: a heading, explanatory text, a timeframe drop-down "timeframe9" and
    /// the export button. Item values are -1, 0, 1, then 2 to 7 for single earlier days, then 8 to
    /// 11 for the week and month ranges. Export_missingcalls interprets these values, so both
    /// methods must agree on them.
    /// </summary>
    private void create_export_missedcalls(Panel panadmincontenttop)
    {

        int dowi;

        // DayOfWeek runs from Sunday = 0 to Saturday = 6, and the loop below uses that numbering
        // to pick the day-name text.
        int dow = (int)System.DateTime.Now.DayOfWeek;

        //// create label with header deafult = 561
        Label labheading = new Label();
        labheading.Text = string.Format("<h1>{0}</h1>", get_tekst(561));
        labheading.ID = "1701";
        panadmincontenttop.Controls.Add(labheading);

        Literal litMakeSpace = new Literal();
        litMakeSpace.Text = "<br /><br />";
        panadmincontenttop.Controls.Add(litMakeSpace);

        Label labtext = new Label();
        labtext.Text = get_tekst(562);
        labtext.ID = "lab1702";
        panadmincontenttop.Controls.Add(labtext);

        Literal litMakeSpaceBigger = new Literal();
        litMakeSpaceBigger.Text = "<br /><br /><br />";
        panadmincontenttop.Controls.Add(litMakeSpaceBigger);

        // create label and dropdownlist with timeframe options default = today
        Label ltimeframe = new Label();
        ltimeframe.Text = get_tekst(563);
        ltimeframe.Width = 150;
        ltimeframe.ID = "lab1703";
        ltimeframe.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
        panadmincontenttop.Controls.Add(ltimeframe);

        DropDownList dltimeframe = new DropDownList();
        dltimeframe.ID = "timeframe9";
        dltimeframe.Attributes.Add("onchange", string.Format("return missedcallstimechanged();"));
        ListItem listitem;
        listitem = new ListItem();
        listitem.Text = get_tekst(564);
        // The handler skips all work for negative values, so choosing this item exports nothing
        // and shows no message.
        listitem.Value = "-1";
        dltimeframe.Items.Add(listitem);
        listitem = new ListItem();
        listitem.Text = get_tekst(565);
        listitem.Value = "0";
        dltimeframe.Items.Add(listitem);
        listitem = new ListItem();
        listitem.Text = get_tekst(566);
        listitem.Value = "1";
        dltimeframe.Items.Add(listitem);

        // Adds six items with values 2 to 7, each meaning that many days back. The text index is
        // 567 plus the DayOfWeek of that day. Example on a Wednesday (dow = 3): i = 0 gives dowi =
        // 1, text 568, value "2"; i = 1 gives dowi = 0, text 567; i = 2 gives -1, wrapped to 6,
        // text 573.
        for (int i = 0; i < 6; i++)
        {
            ListItem listitem_2 = new ListItem();
            dowi = dow - 2 - i;
            // The lowest possible dowi is 0 - 2 - 5 = -7. A single +7 therefore always brings it
            // into 0..6.
            if (dowi < 0)
            {
                dowi = dowi + 7;
            }
            listitem_2.Text = get_tekst(567 + dowi);
            listitem_2.Value = string.Format ("{0}", i + 2);
            dltimeframe.Items.Add(listitem_2);
        }

        ListItem listitem_8 = new ListItem();
        listitem_8.Text = get_tekst(574);
        listitem_8.Value = "8";
        dltimeframe.Items.Add(listitem_8);
        ListItem listitem_9 = new ListItem();
        listitem_9.Text = get_tekst(575);
        listitem_9.Value = "9";
        dltimeframe.Items.Add(listitem_9);
        ListItem listitem_10 = new ListItem();
        listitem_10.Text = get_tekst(576);
        listitem_10.Value = "10";
        dltimeframe.Items.Add(listitem_10);
        ListItem listitem_11 = new ListItem();
        listitem_11.Text = get_tekst(577);
        listitem_11.Value = "11";
        dltimeframe.Items.Add(listitem_11);

        DateTime dtnow = DateTime.Now;

        panadmincontenttop.Controls.Add(dltimeframe);
        add_breaks(panadmincontenttop, 3);

        // create button to start export
        Button bsetmw = new Button();
        bsetmw.Text = get_tekst(578);
        bsetmw.ID = "exportmisbut";
        // The button starts disabled. Export_missingcalls sets it enabled again when a search
        // finds no rows.
        bsetmw.Enabled = false;
        bsetmw.Style.Add("float", "right");
        bsetmw.Click += new EventHandler(Export_missingcalls);
        bsetmw.CssClass = "navbuttons";
        panadmincontenttop.Controls.Add(bsetmw);
        // Makes this button cause a full postback instead of an asynchronous one.
        // Export_missingcalls needs that to send a file download in the response.
        ScriptManager.GetCurrent(Page).RegisterPostBackControl(bsetmw);

    }
    /// <summary>
    /// Turns the selected timeframe into an inclusive start/end range and counts queue rows with
    /// result 10 or 11 in it. If any exist, it replaces the response with a text attachment of
    /// those rows and ends the response. If none exist, it shows message 594 and sets the export
    /// button enabled. pos records the last stage reached, so the catch block can log where a
    /// failure happened.
    /// </summary>
    private void Export_missingcalls(object sender, EventArgs e)
    {
        int pos = 0;

        int value;
        DateTime dtnow = DateTime.Now;
        DateTime start;
        DateTime end;

        try
        {
            VGglobal.global_log_to_file("admin", string.Format("Export_missingcalls init "), 4445, global.GENERIC_TRACE_ALL);

            // Every handled value from 0 to 11 overwrites both bounds, so these defaults of "now"
            // matter only for values the drop-down does not offer.
            start = dtnow;
            end = dtnow;

            string extra_tekst = string.Empty;
            DateTime temptime;

            DropDownList timeframe = (DropDownList)Page.FindControl("timeframe9");
            if (timeframe != null)
            {
                int count = 0;

                value = Convert.ToInt32(timeframe.SelectedValue);
                extra_tekst = timeframe.SelectedItem.Text;
                // A negative value, the -1 item, skips everything below, including the no-data
                // message.
                if (value >= 0)
                {
                    // Values 0 to 7 each select one whole day, that many days back. Example: at
                    // 14:30 with value 2, start is midnight two days ago and end is 23:59:59.999
                    // on that same day.
                    if (value >= 0 && value <= 7)
                    {
                        // Subtracting the hour, minute, second and millisecond of now gives
                        // midnight of today. The end calculation below adds the remainders up to
                        // 23:59:59.999 in the same way.
                        temptime = dtnow.AddHours(dtnow.Hour * -1);
                        temptime = temptime.AddMinutes(dtnow.Minute * -1);
                        temptime = temptime.AddSeconds(dtnow.Second * -1);
                        temptime = temptime.AddMilliseconds(dtnow.Millisecond * -1);
                        start = temptime.AddDays(value * -1);
                        temptime = dtnow.AddHours(23 - dtnow.Hour);
                        temptime = temptime.AddMinutes(59 - dtnow.Minute);
                        temptime = temptime.AddSeconds(59 - dtnow.Second);
                        temptime = temptime.AddMilliseconds(999 - dtnow.Millisecond);
                        end = temptime.AddDays(value * -1);
                    }
                    // The week counts from Monday. start_dis is the number of days back to Monday,
                    // and Sunday (-1) maps to 6. The range runs from Monday midnight up to the
                    // current moment.
                    if (value == 8) //this week
                    {
                        int end_dis;
                        int start_dis = Convert.ToInt32(dtnow.DayOfWeek) - 1;
                        if (start_dis == -1)
                        {
                            start_dis = 6;
                        }
                        end_dis = (7 - Convert.ToInt32(dtnow.DayOfWeek)) % 7;
                        temptime = dtnow.AddHours(dtnow.Hour * -1);
                        temptime = temptime.AddMinutes(dtnow.Minute * -1);
                        temptime = temptime.AddSeconds(dtnow.Second * -1);
                        temptime = temptime.AddMilliseconds(dtnow.Millisecond * -1);
                        start = temptime.AddDays(start_dis * -1);
                        end = dtnow;
                    }
                    // The previous Monday-to-Sunday week. Example on a Wednesday: start_dis = 2,
                    // so start is midnight 9 days ago; end_dis = 4, so end is 4 - 7 = 3 days ago,
                    // the Sunday, at 23:59:59.999. On a Sunday, start_dis = 6 and end_dis = 0, so
                    // the range covers the 13th back to the 7th day before.
                    if (value == 9) //last week
                    {
                        int end_dis;
                        int start_dis = Convert.ToInt32(dtnow.DayOfWeek) - 1;
                        if (start_dis == -1)
                        {
                            start_dis = 6;
                        }
                        end_dis = (7 - Convert.ToInt32(dtnow.DayOfWeek)) % 7;
                        temptime = dtnow.AddHours(dtnow.Hour * -1);
                        temptime = temptime.AddMinutes(dtnow.Minute * -1);
                        temptime = temptime.AddSeconds(dtnow.Second * -1);
                        temptime = temptime.AddMilliseconds(dtnow.Millisecond * -1);
                        start = temptime.AddDays(start_dis * -1 - 7);
                        temptime = dtnow.AddHours(23 - dtnow.Hour);
                        temptime = temptime.AddMinutes(59 - dtnow.Minute);
                        temptime = temptime.AddSeconds(59 - dtnow.Second);
                        temptime = temptime.AddMilliseconds(999 - dtnow.Millisecond);
                        end = temptime.AddDays(end_dis - 7);
                    }
                    // Goes back Day - 1 days from today's midnight, which is midnight on the first
                    // of the month. The range ends at the current moment.
                    if (value == 10) //current month
                    {
                        temptime = dtnow.AddHours(dtnow.Hour * -1);
                        temptime = temptime.AddMinutes(dtnow.Minute * -1);
                        temptime = temptime.AddSeconds(dtnow.Second * -1);
                        temptime = temptime.AddMilliseconds(dtnow.Millisecond * -1);
                        start = temptime.AddDays((dtnow.Day - 1) * -1);
                        end = dtnow;
                    }
                    // Steps back one day at a time until the month changes. That first day is the
                    // last day of the previous month, and its Day is that month's length. At most
                    // 31 steps are needed, which the bound i < 32 allows. Example: on day 10 after
                    // a 30-day month, start = midnight minus 39 days, the 1st of the previous
                    // month; end = 23:59:59.999 minus 10 days, its 30th.
                    if (value == 11) //previous month
                    {
                        int day_in_prev_month = 0;
                        DateTime dt_temp;
                        for (int i = 1; i < 32; i++)
                        {
                            int month_temp = dtnow.Month;
                            dt_temp = dtnow.AddDays(i * -1);
                            if (month_temp != dt_temp.Month)
                            {
                                dt_temp = dtnow.AddDays(i * -1);
                                day_in_prev_month = (int)dt_temp.Day;
                                break;
                            }
                        }
                        VGglobal.global_log_to_file("admin", string.Format("day in previous month {0}", day_in_prev_month), 452, global.GENERIC_TRACE_ALL);
                        temptime = dtnow.AddHours(dtnow.Hour * -1);
                        temptime = temptime.AddMinutes(dtnow.Minute * -1);
                        temptime = temptime.AddSeconds(dtnow.Second * -1);
                        temptime = temptime.AddMilliseconds(dtnow.Millisecond * -1);
                        start = temptime.AddDays((dtnow.Day + day_in_prev_month - 1) * -1);
                        temptime = dtnow.AddHours(23 - dtnow.Hour);
                        temptime = temptime.AddMinutes(59 - dtnow.Minute);
                        temptime = temptime.AddSeconds(59 - dtnow.Second);
                        temptime = temptime.AddMilliseconds(999 - dtnow.Millisecond);
                        end = temptime.AddDays(dtnow.Day * -1);
                    }

                    VGglobal.global_log_to_file("admin", string.Format("start {0} end {1}Export", start, end), 45, global.GENERIC_TRACE_ALL);
                    // The bounds are logged with each field formatted separately, including
                    // milliseconds, alongside the selected item's text.
                    VGglobal.global_log_to_file("admin", string.Format("start {14} {0}-{1}-{2} {3:00}:{4:00}:{5:00}.{6:000} end {7}-{8}-{9} {10:00}:{11:00}:{12:00}.{13:000} Export", start.Year , start.Month , start.Day , start.Hour , start.Minute , start.Second , start.Millisecond , end.Year , end.Month , end.Day , end.Hour , end.Minute , end.Second , end.Millisecond, timeframe.SelectedItem.Text), 45, global.GENERIC_TRACE_ALL);

                    string connectionString = VGglobal.get_registry_generalconnectionstring("admin");
                    using (SqlConnection sqlConnection = new SqlConnection(connectionString))
                    {
                        sqlConnection.Open();

                        pos = 1000;
                        // Both bounds are inclusive and written as yyyy-MM-ddTHH:mm:ss.fff text
                        // built from the date fields. The same range and result filter is repeated
                        // in the export query below, so the count and the export cover the same
                        // rows.
                        string executestring = string.Format("select count(*) " +
                            "from [dbo].[svg_ta_queue] " +
                            "where starttime >= '{0}-{1:00}-{2:00}T{3:00}:{4:00}:{5:00}.{6:000}' " +
                                "and starttime <= '{7}-{8:00}-{9:00}T{10:00}:{11:00}:{12:00}.{13:000}' and (result = 10 or result = 11)",
                            start.Year , start.Month , start.Day ,start.Hour,start.Minute , start.Second , start.Millisecond ,end.Year , end.Month , end.Day , end.Hour , end.Minute , end.Second , end.Millisecond);
                        VGglobal.global_log_to_file("admin", string.Format("Export_missingcalls executestring {0}", executestring), 452, global.GENERIC_TRACE_ALL);
                        using (SqlCommand sqlCommand = new SqlCommand(executestring, sqlConnection))
                        {
                            sqlCommand.CommandType = CommandType.Text;
                            count = Convert.ToInt32(sqlCommand.ExecuteScalar());
                        }

                        // Only a non-zero count replaces the page output. With zero, the code
                        // falls through to the message block further down.
                        if (count > 0)
                        {
                            // Discards any buffered page output and headers, so the response
                            // contains only the attachment.
                            Response.ClearContent();
                            Response.Clear();
                            Response.ClearHeaders();
                            Response.Buffer = true;
                            VGglobal.global_log_to_file("admin", "Writing to export Export_missingcalls", 145, global.GENERIC_TRACE_ALL);

                            Response.ContentType = "text/txt";
                            pos = 1;
                            // The file name is "VG" + text 561 in lower case with its spaces
                            // removed + year_month_day_hour_minute_second of now + "_" + the
                            // selected item's text + ".txt".
                            Response.AddHeader("Content-disposition",
                                    string.Format ("attachment; filename=VG{7}{0}_{1:00}_{2:00}_{3:00}_{4:00}_{5:00}_{6}.txt",
                                                dtnow.Year,
                                                dtnow.Month,
                                                dtnow.Day,
                                                dtnow.Hour,
                                                dtnow.Minute,
                                                dtnow.Second,
                                                extra_tekst,
                                                get_tekst(561).Replace(" ", "").ToLower()));
                            Response.Charset = "";

                            pos = 2;
                            // Flushing sends the headers before any rows are written.
                            Response.Flush();

                            // The inner join on queuenameid drops queue rows that have no matching
                            // entry in svg_ta_queuenames. Such rows are counted above but left out
                            // of the file.
                            executestring = string.Format("select [queuename], [starttime], [calling], [callingname] " +
                                "from [dbo].[svg_ta_queue] inner join [dbo].[svg_ta_queuenames] " +
                                    "on [dbo].[svg_ta_queue].[queuenameid] = [dbo].[svg_ta_queuenames].[queuenameid] " +
                                " where starttime >= '{0}-{1:00}-{2:00}T{3:00}:{4:00}:{5:00}.{6:000}' " +
                                    "and starttime <= '{7}-{8:00}-{9:00}T{10:00}:{11:00}:{12:00}.{13:000}' and (result = 10 or result = 11)",
                            start.Year , start.Month , start.Day ,start.Hour,start.Minute , start.Second , start.Millisecond ,end.Year , end.Month , end.Day , end.Hour , end.Minute , end.Second , end.Millisecond);

                            // The header has no line break. Each row starts with
                            // Environment.NewLine (argument {15}), so the lines come out separated
                            // and the file has no trailing newline.
                            Response.Output.Write("Queue;Datetime;Calling;Callingname");

                            pos = 1000;

                            using (SqlCommand sqlreadcommand = new SqlCommand(executestring, sqlConnection))
                            {
                                sqlreadcommand.CommandType = CommandType.Text;
                                SqlDataReader reader = sqlreadcommand.ExecuteReader();

                                // The do/while after a first Read writes each row exactly once. An
                                // empty result writes only the header line.
                                if (reader.Read())
                                {
                                    do
                                    {
                                        pos = 1001;
                                        String queuename;
                                        // A NULL in a text column becomes an empty field, not the
                                        // word "null" and not an exception.
                                        if (!reader.IsDBNull(0))
                                        {
                                            queuename = reader.GetString(0);
                                        }
                                        else
                                        {
                                            queuename = string.Empty;
                                        }
                                        pos = 1002;
                                        DateTime starttimequeue;
                                        if (!reader.IsDBNull(1))
                                        {
                                            starttimequeue = reader.GetDateTime(1);
                                        }
                                        else
                                        {
                                            // A NULL start time becomes DateTime.MinValue and is
                                            // printed by the format below as "1-01-01 00:00:00",
                                            // because the year is not padded.
                                            starttimequeue = DateTime.MinValue;
                                        }
                                        pos = 1003;
                                        String calling;
                                        if (!reader.IsDBNull(2))
                                        {
                                            calling = reader.GetString(2);
                                        }
                                        else
                                        {
                                            calling = string.Empty;
                                        }
                                        pos = 1004;
                                        String callingname;
                                        if (!reader.IsDBNull(3))
                                        {
                                            callingname = reader.GetString(3);
                                        }
                                        else
                                        {
                                            callingname = string.Empty;
                                        }
                                        pos = 1005;
                                        // A field is wrapped in double quotes, with its inner
                                        // quotes doubled, only if it contains ';'. Example: a;b"c
                                        // is written as "a;b""c". Fields without ';' are written
                                        // as they are. The time is written to the second, without
                                        // milliseconds.
                                        Response.Output.Write(string.Format("{15}{0}{1}{2};{3}-{4:00}-{5:00} {6:00}:{7:00}:{8:00};{9}{10}{11};{12}{13}{14}",
                                            queuename.Contains(";") == true ? "\"" : "",
                                            queuename.Contains(";") == true ? queuename.Replace("\"","\"\"") : queuename,
                                            queuename.Contains(";") == true ? "\"" : "",
                                            starttimequeue.Year,
                                            starttimequeue.Month,
                                            starttimequeue.Day,
                                            starttimequeue.Hour,
                                            starttimequeue.Minute,
                                            starttimequeue.Second,
                                            calling.Contains(";") == true ? "\"" : "",
                                            calling.Contains(";") == true ? calling.Replace("\"", "\"\"") : calling,
                                            calling.Contains(";") == true ? "\"" : "",
                                            callingname.Contains(";") == true ? "\"" : "",
                                            callingname.Contains(";") == true ? callingname.Replace("\"", "\"\"") : callingname,
                                            callingname.Contains(";") == true ? "\"" : "",
                                            Environment.NewLine));

                                    } while (reader.Read());
                                }
                                // The reader is closed explicitly because it is not inside a using
                                // block.
                                reader.Close();
                                pos = 3;
                                Response.Flush();
                                pos = 4;
                                // Ends the request after the final flush. pos is set to 4 just
                                // before, so a failure here is logged as position 4.
                                Response.End();
                                pos = 5;
                                VGglobal.global_log_to_file("admin", "After writing to export Export_missingcalls", 45, global.GENERIC_TRACE_ALL);
                            }
                        }
                    }
                    // if there are no calls then write error message
                    if (count == 0)
                    {
                        VGglobal.global_log_to_file("admin", "After writing error message that there are no missded calls", 147, global.GENERIC_TRACE_ALL);
                        create_adminerrormessage(get_tekst(594));

                        // Sets the export button enabled again, since create_export_missedcalls
                        // creates it disabled.
                        Button butexport=(Button)Page.FindControl("exportmisbut");
                        if (butexport != null)
                        {
                            butexport.Enabled = true;
                        }
                        // Asks UpdatePanel1 to render again so that the message and the button
                        // state reach the page.
                        UpdatePanel1.Update();
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Logs the stage, message and HResult. The one HResult compared here is logged at
            // level 4, the GENERIC_TRACE_ALL value, and every other exception at level 0.
            VGglobal.global_log_to_file("admin", string.Format("Export_missingcalls on pos {0} errornr {2} message {1} ", pos, ex.Message, ex.HResult), 44, (ex.HResult == -2146233040) ? 4 : 0);
            if (ex is System.Threading.ThreadAbortException) throw; // Mono 6.8 does not raise Response.End's abort again after this catch: the page would render on
        }
    }
}
