/*
 * Builds the admin edit forms for report definitions, call categories and skills into a
 * caller-supplied panel, as methods of the adminvg page. Each editor follows the same path. When
 * recordid > 0 it reads that record over a short-lived SQL connection into local variables. It
 * then appends headings, labels and input controls in display order, using texts from get_tekst
 * and pre-filling them from the locals. The report editor also lets the session value
 * "reporttypevar" override the stored frequency type and registers a startup script that calls the
 * client function repdropchange(). Each editor catches its own exceptions, logs them with a
 * startno step marker and returns, leaving any controls already added in the panel.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Net.Mail;
using System.Text;
using System.Net.Mime;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

public partial class adminvg : System.Web.UI.Page
{
    /// <summary>
    /// Builds the report-definition form. When recordid &gt; 0 the row is read from
    /// svg_ta_reportdefinitions and the controls are pre-filled from it. When recordid is 0 or less
    /// only the default language is read from the global settings, and the other controls fall back
    /// to fixed defaults. Controls are appended in the order they appear on the page, so moving a
    /// block of code moves that block on screen.
    /// </summary>
    private void create_edit_report(Panel panadmincontenttop, int recordid)
    {
        string connectionstring;
        SqlDataReader sqldatareader;
        // startno is a progress marker that the final catch writes into the error log, so the
        // logged number shows how far loading got. It is not changed after the reader block. A
        // failure while building controls therefore logs 1012 for an edit whose row was found,
        // 2000 if the row was missing, and 1000 for a new report.
        int startno = 1000;
        string namereport = string.Empty;
        int language = 0;
        int reporttype = 0;
        int reporttypevar = 0;
        int interval_in_minutes = 0;
        // These DateTime.Now values are only placeholders. The matching _empty flags below decide
        // whether a stored time is shown or replaced by default text.
        DateTime starttime_officehours = System.DateTime.Now;
        DateTime endtime_officehours = System.DateTime.Now;
        DateTime frequencyexecutiontime = System.DateTime.Now;
        int reportdatetype = 0;

        // Each flag stays true unless its column was read as non-NULL. A NULL time column and a
        // new report therefore both show the default text, not the current time.
        bool starttime_officehours_empty = true;
        bool endtime_officehours_empty = true;
        bool frequencyexecutiontime_empty = true;

        // Weekday bitmask as decoded by the checkboxes below: Sunday 1, Monday 2, Tuesday 4,
        // Wednesday 8, Thursday 16, Friday 32, Saturday 64.
        int frequencydaysofweek = 0;

        bool userstatistics = false;

        int lablength = 150;



        ///atencion this is the function so you must give user the chance to redirect
        /// where to go next. the standard which you can make is to 
        ///reload and creeate report in this function !!!
        VGglobal.global_log_to_file("admin", "Create edit report() starting", 9234, (long)VGglobal.bookmarkdebugtypes.BOOKMARK_DEBUG_LEVEL_3_FUNCTION_INFOS);
        // The 150 start value is always replaced. get_language() returning 0 gives 260 px labels
        // and any other value gives 200 px. Every field label in this form uses this width, so the
        // inputs after them line up.
        if (get_language() == 0)
        {
            lablength = 260;
        }
        else
        {
            lablength = 200;
        }

        ////////add toemail ccmail and bccmail extra recipients for reportemailing


        string torecips = string.Empty;
        // Extra recipient lists for report emailing. They hold the raw strings stored in the
        // table, are shown unchanged in the three recipient boxes, and stay empty for a new
        // report.
        string ccrecips = string.Empty;
        string bccrecips = string.Empty;


        // Any exception while loading or building is caught at the end, logged with startno, and
        // ends the method. This covers a database error, an invalid cast from the reader, or a
        // dropdown value missing from its list. The controls added so far stay in the panel.
        try
        {
            connectionstring = VGglobal.get_registry_generalconnectionstring("admin");

            // The connection only fills the locals above and is closed when this block ends,
            // before any control is built.
            using (SqlConnection sqlreport = new SqlConnection(connectionstring))
            {
                sqlreport.Open();
                String sqlcommand;

                if (recordid > 0)
                {
                    // The column order in this select fixes the ordinals used by the reader below.
                    // Adding or moving a column means renumbering every GetXxx index after it.
                    sqlcommand = "select name, frequencytype, frequencydaysofweek, frequencyexecutiontime,  starttime_officehours, endtime_officehours, interval_in_minutes, language, reportdatetype,[torecipients],[ccrecipients],[bccrecipients], [userstatistics] from dbo.svg_ta_reportdefinitions where reportid = @recordid";
                    using (SqlCommand sqlcmd = new SqlCommand(sqlcommand, sqlreport))
                    {
                        startno = 1034;
                        sqlcmd.CommandType = CommandType.Text;
                        sqlcmd.Parameters.AddWithValue("@recordid", recordid);
                        // Only the first row is read. If no row matches, every local keeps its
                        // declared default, as for a new report, except that the language stays 0
                        // instead of the global default.
                        sqldatareader = sqlcmd.ExecuteReader();
                        startno = 2000;
                        if (sqldatareader.Read())
                        {
                            // Each column is guarded by IsDBNull because GetString and GetInt32
                            // throw on NULL. A NULL column leaves the default declared above:
                            // empty text, 0 or false.
                            if (!sqldatareader.IsDBNull(0)) { namereport = sqldatareader.GetString(0); }
                            startno = 1002;
                            if (!sqldatareader.IsDBNull(1)) { reporttype = sqldatareader.GetInt32(1); }
                            startno = 1009;
                            if (!sqldatareader.IsDBNull(2)) { frequencydaysofweek = sqldatareader.GetInt32(2); }
                            startno = 1003;
                            // Time columns also clear their _empty flag, and that flag is what the
                            // time text boxes test later.
                            if (!sqldatareader.IsDBNull(3))
                            {
                                frequencyexecutiontime = sqldatareader.GetDateTime(3);
                                frequencyexecutiontime_empty = false;
                            }
                            if (!sqldatareader.IsDBNull(4))
                            {
                                starttime_officehours = sqldatareader.GetDateTime(4);
                                starttime_officehours_empty = false;
                            }
                            if (!sqldatareader.IsDBNull(5))
                            {
                                endtime_officehours = sqldatareader.GetDateTime(5);
                                endtime_officehours_empty = false;
                            }
                            if (!sqldatareader.IsDBNull(6)) { interval_in_minutes = sqldatareader.GetInt32(6); }
                            startno = 1007;
                            if (!sqldatareader.IsDBNull(7)) { language = sqldatareader.GetInt32(7); }
                            startno = 1008;
                            if (!sqldatareader.IsDBNull(8)) { reportdatetype = sqldatareader.GetInt32(8); }
                            startno = 4009;
                            if (!sqldatareader.IsDBNull(9)) { torecips = sqldatareader.GetString(9); }
                            startno = 1010;
                            if (!sqldatareader.IsDBNull(10)) { ccrecips = sqldatareader.GetString(10); }
                            startno = 1011;
                            if (!sqldatareader.IsDBNull(11)) { bccrecips = sqldatareader.GetString(11); }
                            // GetBoolean expects a bit column; the value drives the statistics
                            // checkbox near the end of the form.
                            if (!sqldatareader.IsDBNull(12)) { userstatistics = sqldatareader.GetBoolean(12); }
                            startno = 1012;
                        }
                        sqldatareader.Close();
                    }
                }
                else
                {
                    ////new report takes the default language
                    sqlcommand = "select case when [settingvalue] is null then '0' else [settingvalue] end from svg_ta_globalsettings where settingname = 'default_vg_language'";
                    // The CASE turns a NULL settingvalue into '0'. If no row exists, ExecuteScalar
                    // returns null and Convert.ToInt32(null) gives 0, so a new report starts with
                    // language 0 in both cases. A non-numeric setting throws FormatException into
                    // the outer catch.
                    using (SqlCommand sqlcmdlanguage = new SqlCommand(sqlcommand, sqlreport))
                    {
                        sqlcmdlanguage.CommandType = CommandType.Text;
                        language = Convert.ToInt32(sqlcmdlanguage.ExecuteScalar());
                    }
                }
            }

            VGglobal.global_log_to_file("admin", String.Format("Getting reporttypevar Session is {0}", Session["reporttypevar"]), 593, (long)VGglobal.bookmarkdebugtypes.BOOKMARK_DEBUG_LEVEL_3_FUNCTION_INFOS);
            try
            {
                // If the session key is missing, ToString() on null throws NullReferenceException,
                // which the catch below logs, and reporttype keeps the value read from the
                // database. An empty string also leaves it unchanged.
                if (Session["reporttypevar"].ToString().Length > 0)
                {
                    try
                    {
                        // Example: session "4" on a record stored as 1 makes reporttype 4, so the
                        // frequency dropdown shows the monthly item. A non-numeric value such as
                        // "abc" lands in the catch, which copies reporttype back, so the
                        // assignment below changes nothing.
                        reporttypevar = Convert.ToInt32(Session["reporttypevar"]);
                    }
                    catch (Exception exconvert)
                    {
                        reporttypevar = reporttype;
                        VGglobal.global_log_to_file("admin", String.Format("Error in converting session {0}", exconvert.Message), 199, (long)VGglobal.bookmarkdebugtypes.BOOKMARK_DEBUG_LEVEL_3_FUNCTION_INFOS);
                    }
                    reporttype = reporttypevar;
                }
            }
            catch (Exception exsession)
            {
                VGglobal.global_log_to_file("admin", String.Format("Error in converting session {0}", exsession.Message), 200, (long)VGglobal.bookmarkdebugtypes.BOOKMARK_DEBUG_LEVEL_3_FUNCTION_INFOS);
            }

            if (recordid > 0)
            {
                /////////start to setup edit of report


                Label labeditreport = new Label();
                // Text 208 carries a [Name] placeholder. Decoding and then encoding the stored
                // name avoids double encoding: a stored "A &amp; B" becomes "A & B" and then "A
                // &amp; B" again, not "A &amp;amp; B". Raw markup in a name is encoded, so it
                // cannot change the heading.
                labeditreport.Text = String.Format("<h1>{0}</h1>", get_tekst(208).Replace("[Name]", HttpUtility.HtmlEncode(HttpUtility.HtmlDecode(namereport))));
                // Both branches use the IDs lab10008 and lab10009, so the heading labels have one
                // identity whichever branch runs. View state is off because their text is rebuilt
                // on every call.
                labeditreport.ID = "lab10008";
                labeditreport.EnableViewState = false;
                panadmincontenttop.Controls.Add(labeditreport);
                add_breaks(panadmincontenttop, 2);
                Label labeditreport2 = new Label();
                labeditreport2.Text = get_tekst(209);
                labeditreport2.ID = "lab10009";
                labeditreport2.EnableViewState = false;
                panadmincontenttop.Controls.Add(labeditreport2);
                add_breaks(panadmincontenttop, 2);
            }
            else
            {
                //langlabel
                Label editreport = new Label();
                editreport.Text = String.Format("<h1>{0}</h1>", get_tekst(169));
                editreport.ID = "lab10008";
                editreport.EnableViewState = false;
                panadmincontenttop.Controls.Add(editreport);
                add_breaks(panadmincontenttop, 2);
                Label editreport2 = new Label();
                editreport2.Text = get_tekst(170);
                editreport2.ID = "lab10009";
                editreport2.EnableViewState = false;
                panadmincontenttop.Controls.Add(editreport2);
                add_breaks(panadmincontenttop, 2);
            }
            Label lblname = new Label();
            lblname.Text = get_tekst(171);
            lblname.ID = "lab511";
            lblname.Width = lablength;
            lblname.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(lblname);
            TextBox txtname = new TextBox();
            // Dynamically created controls need the same ID on every request for ASP.NET to
            // restore their posted values. Most IDs in this form repeat the column names read
            // above.
            txtname.ID = "namereport";
            txtname.Width = 200;
            txtname.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            txtname.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            if (recordid > 0)
            {
                // The name box gets the decoded form so the user edits plain text rather than
                // entity codes. For a new report it starts empty.
                txtname.Text = HttpUtility.HtmlDecode(namereport);
            }
            panadmincontenttop.Controls.Add(txtname);
            add_breaks(panadmincontenttop, 2);
            Label lablanguage = new Label();
            lablanguage.Text = get_tekst(173);
            lablanguage.ID = "lab52";
            lablanguage.Width = lablength;
            lablanguage.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(lablanguage);
            DropDownList draglanguage = new DropDownList();
            draglanguage.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");

            draglanguage.ID = "language";
            //////fill draglanguage
            ListItem reporlang1 = new ListItem();
            reporlang1.Text = get_tekst(174);
            reporlang1.Value = "0";
            draglanguage.Items.Add(reporlang1);
            ListItem reporlang2 = new ListItem();
            reporlang2.Text = get_tekst(175);
            reporlang2.Value = "1";
            draglanguage.Items.Add(reporlang2);
            ListItem reporlang3 = new ListItem();
            reporlang3.Text = get_tekst(176);
            reporlang3.Value = "2";
            draglanguage.Items.Add(reporlang3);
            ListItem reporlang4 = new ListItem();
            reporlang4.Text = get_tekst(177);
            reporlang4.Value = "3";
            draglanguage.Items.Add(reporlang4);
            ListItem reporlang5 = new ListItem();
            reporlang5.Text = get_tekst(178);
            reporlang5.Value = "4";
            draglanguage.Items.Add(reporlang5);
            // The items carry values 0 to 4, and the stored or default language must be one of
            // them. Setting SelectedValue to a value not in Items throws
            // ArgumentOutOfRangeException into the outer catch, which stops the form here.
            draglanguage.SelectedValue = Convert.ToString(language);
            panadmincontenttop.Controls.Add(draglanguage);

            add_breaks(panadmincontenttop, 1);
            add_breaks(panadmincontenttop, 1);
            ///same line check for time or month reports
            Label reporttimetypeyormonth = new Label();
            reporttimetypeyormonth.Text = get_tekst(179);
            reporttimetypeyormonth.ID = "lab51";
            reporttimetypeyormonth.Width = lablength;
            reporttimetypeyormonth.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(reporttimetypeyormonth);

            DropDownList frequencytype = new DropDownList();
            frequencytype.ID = "frequencytype";
            frequencytype.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            // The frequency items carry values 0, 1 and 4, with no 2 or 3. Any reporttype outside
            // these three, whether from the table or the session, throws on the SelectedValue
            // assignment below.
            ListItem time = new ListItem();
            time.Text = get_tekst(180);
            time.Value = "0";
            frequencytype.Items.Add(time);
            ListItem daily = new ListItem();
            daily.Text = get_tekst(181);
            daily.Value = "1";
            frequencytype.Items.Add(daily);
            ListItem monthly = new ListItem();
            monthly.Text = get_tekst(182);
            monthly.Value = "4";
            frequencytype.Items.Add(monthly);

            // For a new report no value is set, so the first item (0) shows even when the session
            // supplied another type.
            if (recordid > 0)
            {
                frequencytype.SelectedValue = Convert.ToString(reporttype);
            }
            ////tova za da mojem da izpolzvame onchange
            frequencytype.Attributes.Add("onchange", "return repdropchange();");
            panadmincontenttop.Controls.Add(frequencytype);

            Literal linebreak = new Literal();
            linebreak.Text = "<br />";
            panadmincontenttop.Controls.Add(linebreak);
            add_breaks(panadmincontenttop, 2);

            Literal labreportdivoperationssecond = new Literal();
            // Opens the div labreportinfod, which is closed by the literal after the interval
            // dropdown. Everything added between the two literals sits inside it: the weekday
            // checkboxes, the execution time and the interval. The ID gives client script a handle
            // on this block.
            labreportdivoperationssecond.Text = "<div id=\"labreportinfod\">";
            panadmincontenttop.Controls.Add(labreportdivoperationssecond);

            Label labfrequencydaysofweek = new Label();
            labfrequencydaysofweek.Text = get_tekst(183);
            labfrequencydaysofweek.Width = lablength;
            labfrequencydaysofweek.ID = "lab54";
            labfrequencydaysofweek.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(labfrequencydaysofweek);


            CheckBox montagcheck = new CheckBox();
            montagcheck.Text = get_tekst(184);
            montagcheck.ID = "monday";
            montagcheck.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            montagcheck.Style.Add(HtmlTextWriterStyle.MarginBottom, "10px");

            if (recordid > 0)
            {
                // Monday is bit 2. Example: a stored mask of 42 (2 + 8 + 32) checks Monday,
                // Wednesday and Friday, and 127 checks all seven days.
                if ((frequencydaysofweek & 2) > 0)
                {
                    montagcheck.Checked = true;
                }
            }
            panadmincontenttop.Controls.Add(montagcheck);


            CheckBox tuescheck = new CheckBox();
            tuescheck.Text = get_tekst(185);
            tuescheck.ID = "tuesday";
            // The other days are tested without the recordid check. For a new report the mask is
            // 0, so the result is the same: all days unchecked.
            if ((frequencydaysofweek & 4) > 0)
            {
                tuescheck.Checked = true;
            }
            panadmincontenttop.Controls.Add(tuescheck);

            CheckBox wednescheck = new CheckBox();
            wednescheck.Text = get_tekst(186);
            wednescheck.ID = "wednesday";
            if ((frequencydaysofweek & 8) > 0)
            {
                wednescheck.Checked = true;
            }
            panadmincontenttop.Controls.Add(wednescheck);

            CheckBox thurscheck = new CheckBox();
            thurscheck.Text = get_tekst(187);
            thurscheck.ID = "thursday";
            if ((frequencydaysofweek & 16) > 0)
            {
                thurscheck.Checked = true;
            }
            panadmincontenttop.Controls.Add(thurscheck);

            CheckBox frischeck = new CheckBox();
            frischeck.Text = get_tekst(188);
            frischeck.ID = "friday";
            if ((frequencydaysofweek & 32) > 0)
            {
                frischeck.Checked = true;
            }
            panadmincontenttop.Controls.Add(frischeck);

            CheckBox satcheck = new CheckBox();
            satcheck.Text = get_tekst(189);
            satcheck.ID = "saturday";
            if ((frequencydaysofweek & 64) > 0)
            {
                satcheck.Checked = true;
            }
            panadmincontenttop.Controls.Add(satcheck);

            CheckBox suncheck = new CheckBox();
            suncheck.Text = get_tekst(190);
            suncheck.ID = "sunday";
            // Sunday is the lowest bit, 1, even though its checkbox is placed last.
            if ((frequencydaysofweek & 1) > 0)
            {
                suncheck.Checked = true;
            }
            panadmincontenttop.Controls.Add(suncheck);

            add_breaks(panadmincontenttop, 1);


            Label labfrequencyexecutiontime = new Label();
            labfrequencyexecutiontime.Text = get_tekst(201);
            labfrequencyexecutiontime.ID = "lab153";
            labfrequencyexecutiontime.Width = lablength;
            labfrequencyexecutiontime.Style.Add(HtmlTextWriterStyle.MarginTop, "5px");
            panadmincontenttop.Controls.Add(labfrequencyexecutiontime);

            TextBox txtfrequencyexecutiontime = new TextBox();
            txtfrequencyexecutiontime.ID = "frequencyexecutiontime";
            txtfrequencyexecutiontime.Width = 100;
            txtfrequencyexecutiontime.Attributes["placeholder"] = "18:30";
            txtfrequencyexecutiontime.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            txtfrequencyexecutiontime.Style.Add(HtmlTextWriterStyle.MarginTop, "5px");
            txtfrequencyexecutiontime.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            // The flag is only cleared by a non-NULL column, so a new report or a NULL column
            // shows 18:30. Otherwise place_time_onscreen turns the stored DateTime into the box
            // text.
            if (!frequencyexecutiontime_empty)
            {
                txtfrequencyexecutiontime.Text = place_time_onscreen(frequencyexecutiontime);
            }
            else
            {
                txtfrequencyexecutiontime.Text = "18:30";
            }
            panadmincontenttop.Controls.Add(txtfrequencyexecutiontime);
            add_breaks(panadmincontenttop, 1);


            ///interval between runs of report sending
            Label lab4 = new Label();
            lab4.Text = get_tekst(191);
            lab4.ID = "lab56";
            lab4.Width = lablength;
            lab4.Style.Add(HtmlTextWriterStyle.MarginTop, "5px");
            panadmincontenttop.Controls.Add(lab4);

            // The interval choices are 5, 10, 15, 30 and 60 minutes; the item texts come from
            // get_tekst, and the values are what is stored.
            DropDownList interval_in_minutes_dd = new DropDownList();
            interval_in_minutes_dd.Style.Add(HtmlTextWriterStyle.MarginTop, "5px");
            interval_in_minutes_dd.Width = 100;
            interval_in_minutes_dd.ID = "interval_in_minutes";
            interval_in_minutes_dd.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");

            ListItem int1 = new ListItem();
            int1.Text = get_tekst(192);
            int1.Value = "5";
            interval_in_minutes_dd.Items.Add(int1);
            ListItem int2 = new ListItem();
            int2.Text = get_tekst(193);
            int2.Value = "10";
            interval_in_minutes_dd.Items.Add(int2);
            ListItem int3 = new ListItem();
            int3.Text = get_tekst(194);
            int3.Value = "15";
            interval_in_minutes_dd.Items.Add(int3);
            ListItem int4 = new ListItem();
            int4.Text = get_tekst(195);
            int4.Value = "30";
            interval_in_minutes_dd.Items.Add(int4);
            ListItem int5 = new ListItem();
            int5.Text = get_tekst(196);
            int5.Value = "60";
            interval_in_minutes_dd.Items.Add(int5);
            // The stored interval is checked with FindByValue before it is selected. A value
            // outside the list, for example 20 or 0 from a NULL column, leaves the first item (5)
            // selected instead of throwing.
            if (recordid > 0 && interval_in_minutes_dd.Items.FindByValue(Convert.ToString(interval_in_minutes)) != null)
            {
                interval_in_minutes_dd.SelectedValue = Convert.ToString(interval_in_minutes);
            }
            panadmincontenttop.Controls.Add(interval_in_minutes_dd);
            Literal linebreak2 = new Literal();
            linebreak2.Text = "</div>";
            panadmincontenttop.Controls.Add(linebreak2);

            VGglobal.global_log_to_file("admin", String.Format("going to textmode for recordid {0} and frequencytypevar {1}", recordid, reporttype), 820, (long)VGglobal.bookmarkdebugtypes.BOOKMARK_DEBUG_LEVEL_3_FUNCTION_INFOS);

            // labreportinfow and labreportinfom each wrap one info text (texts 300 and 301). The
            // literal between them closes the first div and opens the second in one string, so the
            // open and close literals must stay paired if blocks are moved.
            Literal labreportdivoperationsfirst = new Literal();
            labreportdivoperationsfirst.Text = "<div ID=\"labreportinfow\">";
            panadmincontenttop.Controls.Add(labreportdivoperationsfirst);

            Label frequencytypeinfo1 = new Label();
            frequencytypeinfo1.Text = get_tekst(300);
            frequencytypeinfo1.ID = "labreportinfow1";
            frequencytypeinfo1.EnableViewState = false;
            frequencytypeinfo1.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(frequencytypeinfo1);

            ////closing formatiing diff dives
            Literal labreportdivoperationssecond2 = new Literal();
            labreportdivoperationssecond2.Text = "</div><div ID=\"labreportinfom\">";
            panadmincontenttop.Controls.Add(labreportdivoperationssecond2);

            Label frequencytypeinfo2 = new Label();
            frequencytypeinfo2.Text = get_tekst(301);
            frequencytypeinfo2.ID = "labreportinfom1";
            frequencytypeinfo2.EnableViewState = false;
            frequencytypeinfo2.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(frequencytypeinfo2);


            Literal labreportdivoperationssecond3 = new Literal();
            labreportdivoperationssecond3.Text = "</div>";
            panadmincontenttop.Controls.Add(labreportdivoperationssecond3);


            add_breaks(panadmincontenttop, 2);

            Label lab2 = new Label();
            lab2.Text = get_tekst(197);
            lab2.ID = "lab53";
            lab2.Width = lablength;
            lab2.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(lab2);

            TextBox txtstarttimenew = new TextBox();
            txtstarttimenew.ID = "starttime_officehours";
            txtstarttimenew.Width = 100;
            txtstarttimenew.Attributes["placeholder"] = "08:00";
            txtstarttimenew.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            // The start of office hours defaults to 08:00 both for a new report and for a stored
            // row whose column is NULL. Only a non-NULL value is formatted with
            // place_time_onscreen.
            if (recordid > 0)
            {

                if (!(starttime_officehours_empty))
                {
                    txtstarttimenew.Text = place_time_onscreen(starttime_officehours);
                }
                else
                {
                    txtstarttimenew.Text = "08:00";
                }

            }
            else
            {
                txtstarttimenew.Text = "08:00";
            }
            panadmincontenttop.Controls.Add(txtstarttimenew);


            Label lab3 = new Label();
            lab3.Text = get_tekst(199);
            lab3.ID = "lab57";
            lab3.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            panadmincontenttop.Controls.Add(lab3);

            TextBox txtderstopzero = new TextBox();
            txtderstopzero.ID = "endtime_officehours";
            txtderstopzero.Width = 100;
            txtderstopzero.Attributes["placeholder"] = "18:00";
            txtderstopzero.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            // The end of office hours follows the same pattern, with 18:00 as its default.
            if (recordid > 0)
            {

                if (!(endtime_officehours_empty))
                {
                    txtderstopzero.Text = place_time_onscreen(endtime_officehours);
                }
                else
                {
                    txtderstopzero.Text = "18:00";
                }

            }
            else
            {
                txtderstopzero.Text = "18:00";
            }

            panadmincontenttop.Controls.Add(txtderstopzero);
            add_breaks(panadmincontenttop, 1);

            Label lab2b = new Label();
            lab2b.Text = get_tekst(203);
            lab2b.ID = "lab55";
            lab2b.Width = lablength;
            lab2b.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(lab2b);

            TextBox txttorecipients = new TextBox();
            txttorecipients.ID = "torecipients";
            txttorecipients.Width = 400;
            txttorecipients.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            // The recipient strings are placed exactly as stored, with no splitting or decoding.
            txttorecipients.Text = torecips;
            panadmincontenttop.Controls.Add(txttorecipients);
            Literal linebreakc1 = new Literal();
            linebreakc1.Text = "<br />";
            panadmincontenttop.Controls.Add(linebreakc1);

            ///another break for ///email pairs
            Label lab2bb = new Label();
            lab2bb.Text = get_tekst(204);
            lab2bb.ID = "lab58";
            lab2bb.Width = lablength;
            panadmincontenttop.Controls.Add(lab2bb);

            TextBox txtccrecipients = new TextBox();
            txtccrecipients.ID = "ccrecipients";
            txtccrecipients.Width = 400;
            txtccrecipients.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            txtccrecipients.Text = ccrecips;
            panadmincontenttop.Controls.Add(txtccrecipients);
            Literal linebreakc2 = new Literal();
            linebreakc2.Text = "<br />";
            panadmincontenttop.Controls.Add(linebreakc2);


            Label lab2bbb = new Label();
            lab2bbb.Text = get_tekst(205);
            lab2bbb.ID = "lab59";
            lab2bbb.Width = lablength;
            panadmincontenttop.Controls.Add(lab2bbb);

            TextBox txtbccrecipients = new TextBox();
            txtbccrecipients.ID = "bccrecipients";
            txtbccrecipients.Width = 400;
            txtbccrecipients.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            txtbccrecipients.Text = bccrecips;
            panadmincontenttop.Controls.Add(txtbccrecipients);

            add_breaks(panadmincontenttop, 2);
            Label lab2bbbf = new Label();
            lab2bbbf.Text = get_tekst(358);
            lab2bbbf.ID = "lab591";
            lab2bbbf.Width = lablength;
            panadmincontenttop.Controls.Add(lab2bbbf);

            CheckBox chkuserstatistics = new CheckBox();
            chkuserstatistics.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            // The checkbox has no caption of its own; text 358 in the label before it serves as
            // the caption. Its state comes from the userstatistics column and is false when the
            // column is NULL or the report is new.
            chkuserstatistics.Text = "";
            chkuserstatistics.ID = "userstatistics";
            chkuserstatistics.Checked = userstatistics;
            panadmincontenttop.Controls.Add(chkuserstatistics);
            add_breaks(panadmincontenttop, 2);

            // create_doublepanel receives the same panel and recordid. The report editor passes 6,
            // while the skill editor passes 15.
            create_doublepanel(panadmincontenttop, 6, recordid);

            ///on change the record type drop down
            string text = String.Format("repdropchange();");
            // Because the script is registered under the key "clientrepdropchang", registering it
            // again in the same request adds no second copy. The final true makes ASP.NET wrap the
            // text in script tags.
            ScriptManager.RegisterStartupScript(this.Page, typeof(string), "clientrepdropchang", text, true);
        }
        catch (Exception ex)
        {
            // The log line puts startno first, for example "2000 Error in reportedit : ..." for an
            // edit whose row was not found. The return leaves the partly built panel as it is.
            VGglobal.global_log_to_file("admin", String.Format("{1} Error in reportedit : {0}", ex.Message, startno), 672, (long)VGglobal.bookmarkdebugtypes.BOOKMARK_DEBUG_LEVEL_0_ERRORS_EXCEPTIONS);
            return;
        }
    }


    /// <summary>
    /// Builds the call category form: a heading, an intro text, and one name box pre-filled from
    /// svg_ta_callcategories when recordid &gt; 0. It uses the same startno marker, label width
    /// rule and catch-and-log pattern as the report editor.
    /// </summary>
    private void create_edit_callcategory(Panel panadmincontenttop, int recordid)
    {
        string connectionstring;
        SqlDataReader sqldatareader;
        int startno = 1000;
        string namecallcategory = string.Empty;
        int callcategoryid;

        int lablength = 150;


        ///atencion this is the function so you must give user the chance to redirect
        /// where to go next. the standard which you can make is to 
        ///reload and creeate report in this function !!!
        VGglobal.global_log_to_file("admin", "Create edit callcategory() starting", 9234, (long)VGglobal.bookmarkdebugtypes.BOOKMARK_DEBUG_LEVEL_3_FUNCTION_INFOS);
        // Same width rule as the report form: 260 px labels for language 0, otherwise 200 px.
        if (get_language() == 0)
        {
            lablength = 260;
        }
        else
        {
            lablength = 200;
        }

        try
        {
            connectionstring = VGglobal.get_registry_generalconnectionstring("admin");


            ////strong upper settings block
            //////this is upper settings block


            using (SqlConnection sqlcallconcategory = new SqlConnection(connectionstring))
            {
                sqlcallconcategory.Open();
                String sqlcommand;

                // For recordid 0 or less nothing is read, and namecallcategory stays empty. Below,
                // the same condition picks the "new" texts 471 and 473 instead of 470 and 472.
                if (recordid > 0)
                {
                    ////Determine if we are editing record or creating new remember to pass id
                    sqlcommand = "select callcategoryid, name from dbo.svg_ta_callcategories where callcategoryid = @recordid";
                    using (SqlCommand sqlcmd = new SqlCommand(sqlcommand, sqlcallconcategory))
                    {
                        startno = 1034;
                        sqlcmd.CommandType = CommandType.Text;
                        sqlcmd.Parameters.AddWithValue("@recordid", recordid);
                        sqldatareader = sqlcmd.ExecuteReader();
                        startno = 2000;
                        // If no row matches, the name stays empty, but recordid > 0 still selects
                        // the edit heading. Text 470 is then shown with [Name] replaced by an
                        // empty string.
                        if (sqldatareader.Read())
                        {
                            if (!sqldatareader.IsDBNull(0)) { callcategoryid = sqldatareader.GetInt32(0); }
                            startno = 1002;
                            if (!sqldatareader.IsDBNull(1)) { namecallcategory = sqldatareader.GetString(1); }
                            startno = 1012;
                        }
                        sqldatareader.Close();
                    }
                }
            }

            Label labeditreport = new Label();
            if (recordid > 0)
            {
                // As in the report heading, decode-then-encode keeps a name stored with entities
                // from being encoded twice.
                labeditreport.Text = String.Format("<h1>{0}</h1>", get_tekst(470).Replace("[Name]", HttpUtility.HtmlEncode(HttpUtility.HtmlDecode(namecallcategory))));
            }
            else
            {
                labeditreport.Text = String.Format("<h1>{0}</h1>", get_tekst(471));
            }
            labeditreport.ID = "lab10008";
            labeditreport.EnableViewState = false;
            panadmincontenttop.Controls.Add(labeditreport);
            add_breaks(panadmincontenttop, 2);
            Label labeditreport2 = new Label();
            if (recordid > 0)
            {
                labeditreport2.Text = get_tekst(472);
            }
            else
            {
                labeditreport2.Text = get_tekst(473);
            }
            labeditreport2.ID = "lab10009";
            labeditreport2.EnableViewState = false;
            panadmincontenttop.Controls.Add(labeditreport2);
            add_breaks(panadmincontenttop, 2);
            Label lblname = new Label();
            lblname.Text = get_tekst(474);
            lblname.ID = "lab511";
            lblname.Width = lablength;
            lblname.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(lblname);
            TextBox txtname = new TextBox();
            // Each editor gives its name box its own ID (namereport, namecallcat, nameskill),
            // while the heading and label IDs are shared between the editors.
            txtname.ID = "namecallcat";
            txtname.Width = 200;
            txtname.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            txtname.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            //////i tuk EXIT TO START TO FILL DATA
            if (recordid > 0)
            {
                txtname.Text = HttpUtility.HtmlDecode(namecallcategory);
                // The log records both the stored and the decoded name, so a value such as "A
                // &amp; B" appears next to its plain form "A & B".
                VGglobal.global_log_to_file("admin", String.Format("Transforming {0} to decoded {1}", namecallcategory, HttpUtility.HtmlDecode(namecallcategory)), 19234, (long)VGglobal.bookmarkdebugtypes.BOOKMARK_DEBUG_LEVEL_3_FUNCTION_INFOS);
            }
            panadmincontenttop.Controls.Add(txtname);
            add_breaks(panadmincontenttop, 2);
            ////////end strong upper block
        }
        catch (Exception ex)
        {
            // startno is logged first: 1012 for a found row, 2000 for a missing row, and 1000 for
            // a new category.
            VGglobal.global_log_to_file("admin", String.Format("{1} Error in  call categoryedit : {0}", ex.Message, startno), 672, (long)VGglobal.bookmarkdebugtypes.BOOKMARK_DEBUG_LEVEL_0_ERRORS_EXCEPTIONS);
            return;
        }
    }
    /// <summary>
    /// Builds the skill form with the same shape as the call category form, but it reads
    /// svg_ta_skills and finishes by passing 15 to create_doublepanel.
    /// </summary>
    private void create_edit_skill(Panel panadmincontenttop, int recordid)
    {
        string connectionstring;
        SqlDataReader sqldatareader;
        int startno = 1000;
        string nameskill = string.Empty;
        int skillid;

        int lablength = 150;


        ///atencion this is the function so you must give user the chance to redirect
        /// where to go next. the standard which you can make is to 
        ///reload and creeate report in this function !!!
        VGglobal.global_log_to_file("admin", "Create edit skill() starting", 9234, (long)VGglobal.bookmarkdebugtypes.BOOKMARK_DEBUG_LEVEL_3_FUNCTION_INFOS);
        if (get_language() == 0)
        {
            lablength = 260;
        }
        else
        {
            lablength = 200;
        }

        try
        {
            connectionstring = VGglobal.get_registry_generalconnectionstring("admin");


            ////strong upper settings block
            //////this is upper settings block


            using (SqlConnection sqlskill = new SqlConnection(connectionstring))
            {
                sqlskill.Open();
                String sqlcommand;

                // For a new skill (recordid 0 or less) no query runs, so nameskill stays empty and
                // the "new" texts 512 and 514 are used below.
                if (recordid > 0)
                {
                    ////Determine if we are editing record or creating new remember to pass id
                    sqlcommand = "select skillid, name from dbo.svg_ta_skills where skillid = @recordid";
                    using (SqlCommand sqlcmd = new SqlCommand(sqlcommand, sqlskill))
                    {
                        startno = 1034;
                        sqlcmd.CommandType = CommandType.Text;
                        sqlcmd.Parameters.AddWithValue("@recordid", recordid);
                        sqldatareader = sqlcmd.ExecuteReader();
                        startno = 2000;
                        // If no row matches, the name stays empty while the edit texts 511 and 513
                        // are still chosen, because that choice depends only on recordid.
                        if (sqldatareader.Read())
                        {
                            if (!sqldatareader.IsDBNull(0)) { skillid = sqldatareader.GetInt32(0); }
                            startno = 1002;
                            if (!sqldatareader.IsDBNull(1)) { nameskill = sqldatareader.GetString(1); }
                            startno = 1012;
                        }
                        sqldatareader.Close();
                    }
                }
            }

            Label labeditreport = new Label();
            if (recordid > 0)
            {
                // Text 511 carries a [Name] placeholder. The name is decoded and then encoded so
                // stored entities are not encoded twice and raw markup cannot alter the heading.
                labeditreport.Text = String.Format("<h1>{0}</h1>", get_tekst(511).Replace("[Name]", HttpUtility.HtmlEncode(HttpUtility.HtmlDecode(nameskill))));
            }
            else
            {
                labeditreport.Text = String.Format("<h1>{0}</h1>", get_tekst(512));
            }
            labeditreport.ID = "lab10008";
            labeditreport.EnableViewState = false;
            panadmincontenttop.Controls.Add(labeditreport);
            add_breaks(panadmincontenttop, 2);
            Label labeditreport2 = new Label();
            if (recordid > 0)
            {
                labeditreport2.Text = get_tekst(513);
            }
            else
            {
                labeditreport2.Text = get_tekst(514);
            }
            labeditreport2.ID = "lab10009";
            labeditreport2.EnableViewState = false;
            panadmincontenttop.Controls.Add(labeditreport2);
            add_breaks(panadmincontenttop, 2);
            Label lblname = new Label();
            lblname.Text = get_tekst(515);
            lblname.ID = "lab511";
            lblname.Width = lablength;
            lblname.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(lblname);
            TextBox txtname = new TextBox();
            txtname.ID = "nameskill";
            txtname.Width = 200;
            txtname.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            txtname.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            //////i tuk EXIT TO START TO FILL DATA
            if (recordid > 0)
            {
                // The box shows the decoded name so the user edits plain text, and it starts empty
                // for a new skill.
                txtname.Text = HttpUtility.HtmlDecode(nameskill);
            }
            panadmincontenttop.Controls.Add(txtname);
            add_breaks(panadmincontenttop, 2);
            ////////end strong upper block

            ////////showing buttons
            create_doublepanel(panadmincontenttop, 15, recordid);
        }
        catch (Exception ex)
        {
            // For example, "1012 Error in skill edit : ..." means the row was read and the failure
            // came while the controls were being built. The controls added before the failure stay
            // in the panel.
            VGglobal.global_log_to_file("admin", String.Format("{1} Error in skill edit : {0}", ex.Message, startno), 672, (long)VGglobal.bookmarkdebugtypes.BOOKMARK_DEBUG_LEVEL_0_ERRORS_EXCEPTIONS);
            return;
        }
    }
}
