/*
 * Builds two pages of an admin setup wizard as controls created in code inside a Panel supplied by
 * the caller: one page for scheduled report settings and one for outgoing mail server settings.
 * Each method opens its own SQL Server connection from the admin connection string and reads the
 * stored values into locals. It then releases the connection and adds labels, checkboxes,
 * textboxes and a dropdown whose starting state comes from those values, or from fixed defaults
 * when nothing is stored. Captions come from get_tekst by number, while each control gets a fixed
 * ID. Neither method returns a value or rethrows: any exception goes to the admin log, and the
 * panel keeps whatever controls were added before it.
 */
using System;
using System.Web;
using System.Security.Principal;
using System.Data;
using System.Data.SqlClient;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Text;
using System.Web.Configuration;
using System.Web.Services;
using System.Security.Cryptography.X509Certificates;

public partial class adminvg : System.Web.UI.Page
{


    /// <summary>
    /// Reads svg_ta_reportdefinitions, reduces it to at most one daily, one weekly and one monthly
    /// definition (frequency types 0, 1 and 4), and renders the report page into pan0. The first
    /// accepted row, whatever its type, supplies the recipients, language, office hours and
    /// statistics flag shown in the shared fields. The three frequency checkboxes show which types
    /// exist.
    /// </summary>
    private void fill_report_data(Panel pan0)
    {
        String connetionString;
        String sqlStatement = String.Empty;
        SqlDataReader myReader;

        // Starts at 0 and is not changed in this method, so the control-building block further
        // down runs whenever the database reads complete without an exception.
        Int32 bron = 0;
        // Each flag is set once a row of its frequency type has been accepted; any later row of
        // the same type is then ignored.
        bool daily = false;
        bool weekly = false;
        bool monthly = false;
        Int32 freqtyp;
        // Bit mask of ticked weekdays, read only from the daily row. The controls map to the bits
        // as follows: sunday 1, monday 2, tuesday 4, wednesday 8, thursday 16, friday 32, saturday
        // 64.
        Int32 daysofweek = 0;
        Int32 language = 0;

        // usedefault governs the end-time box and usedefault2 the start-time box. Each stays true
        // while no accepted row supplies a non-NULL time, which makes the box show its fixed
        // default instead.
        bool usedefault = true;

        bool usedefault2 = true;

        DateTime start_officehours = DateTime.Now;
        DateTime end_officehours = DateTime.Now;

        // Progress marker written into the error log message, so a logged failure shows roughly
        // how far the method got: 1000 while scanning rows, 4000 and 5000 around the shared-field
        // reads, 2000 after the reads, 3000 after the weekday boxes.
        Int32 counter = 0;
        // Decides whether the weekday checkboxes are enabled; it is set after the reads from
        // record_found and daily.
        Boolean englishisdefault = true;

        // True once the query returns at least one row, even when every row has a NULL or
        // unrecognised frequency type. It switches the page from first-run defaults to stored
        // values.
        bool record_found = false;
        bool userstatistics = false;

        string to_recipients = string.Empty;

        try
        {

            // The connection lives only inside this using block and is disposed before any control
            // is built.
            connetionString = VGglobal.get_registry_generalconnectionstring("admin");
            using (SqlConnection myConnection = new SqlConnection(connetionString))
            {
                myConnection.Open();

                // Ordered by reportid, so "first row of each type" and "first accepted row" are
                // deterministic. The ordinals read below depend on this column order: 1
                // frequencytype, 2 days of week, 4 recipients, 5 language, 6 and 7 office hours, 8
                // userstatistics.
                sqlStatement = string.Format("select [name], [frequencytype], [frequencydaysofweek],[frequencyexecutiontime], [torecipients], [language], [starttime_officehours], [endtime_officehours], [userstatistics] from svg_ta_reportdefinitions  order by reportid");
                using (SqlCommand myCommand1 = new SqlCommand(sqlStatement, myConnection))
                {
                    myCommand1.CommandType = CommandType.Text;

                    myReader = myCommand1.ExecuteReader();
                    // The first Read sits outside the loop so that record_found can tell an empty
                    // table apart. The do/while then handles that row and advances with further
                    // Read calls.
                    if (myReader.Read())
                    {
                        record_found = true;
                        do
                        {

                            counter = 1000;
                            if (myReader.IsDBNull(1) == false)
                            {
                                freqtyp = myReader.GetInt32(1);
                                // Accepts a row only if its type is 0, 1 or 4 and that type has
                                // not been taken yet; other values and repeats fall through to the
                                // completion test. Example: rows of types 1, 1, 0 in reportid
                                // order — the first is taken as weekly, the second is ignored, the
                                // third is taken as daily.
                                if ((freqtyp == 0 && daily == false) || (freqtyp == 1 && weekly == false) || (freqtyp == 4 && monthly == false))
                                {
                                    // Only a daily row contributes the weekday mask. If its column
                                    // is NULL the mask stays 0, so with stored data no weekday box
                                    // is ticked.
                                    if (freqtyp == 0)
                                    {
                                        if (myReader.IsDBNull(2) == false)
                                        {
                                            daysofweek = myReader.GetInt32(2);
                                        }
                                    }


                                    // True only for the first accepted row, because the switch
                                    // below sets one flag per accepted row. The shared fields
                                    // therefore come from that row alone. Example: weekly row
                                    // first, daily row second — recipients, language and hours
                                    // come from the weekly row, while the weekday mask comes from
                                    // the daily row.
                                    if (daily == false && weekly == false && monthly == false)
                                    {
                                        counter = 4000;
                                        if (myReader.IsDBNull(4) == false)
                                        {
                                            to_recipients = myReader.GetString(4);
                                        }

                                        if (myReader.IsDBNull(5) == false)
                                        {
                                            language = myReader.GetInt32(5);
                                        }
                                        // A non-NULL start or end time clears the matching default
                                        // flag, so the stored time replaces the fixed default on
                                        // screen.
                                        if (myReader.IsDBNull(6) == false)
                                        {
                                            usedefault2 = false;
                                            start_officehours = myReader.GetDateTime(6);
                                        }
                                        if (myReader.IsDBNull(7) == false)
                                        {
                                            usedefault = false;
                                            end_officehours = myReader.GetDateTime(7);
                                        }

                                        if (myReader.IsDBNull(8) == false)
                                        {
                                            userstatistics = myReader.GetBoolean(8);
                                        }

                                        counter = 5000;
                                    }

                                    // Marks the type as taken. It must run after the shared-field
                                    // block; otherwise that block would not see all three flags
                                    // still false on the first accepted row.
                                    switch (freqtyp)
                                    {
                                        case (0):
                                            {
                                                daily = true;
                                                break;
                                            }
                                        case (1):
                                            {
                                                weekly = true;
                                                break;
                                            }
                                        case (4):
                                            {
                                                monthly = true;
                                                break;
                                            }

                                    }
                                }

                            }


                            // Stops scanning once all three types are found, since no later row
                            // can change any value.
                            if (daily == true && weekly == true && monthly == true)
                            {
                                break;
                            }

                        }
                        while (myReader.Read());
                    }

                    myReader.Close();
                }


                //set default language
                if (record_found == false)
                {
                    //Determine default wizard language.
                    sqlStatement = string.Format("select case when [settingvalue] is null then '0' else [settingvalue] end from svg_ta_globalsettings where settingname = 'default_vg_language'");
                    // With an empty definitions table, the language falls back to the global
                    // default_vg_language setting, and the SQL maps a NULL value to '0'. If no
                    // setting row exists, ExecuteScalar returns null, which Convert.ToInt32 turns
                    // into 0. A non-numeric value throws here and ends in the catch block before
                    // any control is added.
                    using (SqlCommand myCommandLang = new SqlCommand(sqlStatement, myConnection))
                    {
                        myCommandLang.CommandType = CommandType.Text;
                        language = Convert.ToInt32(myCommandLang.ExecuteScalar());
                    }
                }
            }

            // The weekday boxes are editable only when no definitions exist or a daily one exists.
            // With only weekly or monthly rows they are shown but disabled.
            if (record_found == true && daily == false)
            {
                englishisdefault = false;
            }
            else
            {
                englishisdefault = true;
            }





            counter = 2000;

            if (bron < 1)
            {

                VGglobal.global_log_to_file("admin", "Starting on wizard 5", 1717, 4);

                // Controls are added in display order, and the Literal line breaks between them
                // are the only layout. Reordering an Add call therefore moves the control on the
                // page.
                Label lab51 = new Label();
                lab51.Text = get_tekst(36);
                lab51.ID = "lab51";
                lab51.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                lab51.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                // Like most controls here, it keeps no view state; each call recreates it from the
                // values read above.
                lab51.EnableViewState = false;
                pan0.Controls.Add(lab51);

                Literal lit51 = new Literal();
                lit51.Text = "<br />";
                lit51.EnableViewState = false;
                pan0.Controls.Add(lit51);

                CheckBox ck55 = new CheckBox();
                ck55.Text = get_tekst(37);
                ck55.ID = "daily";
                ck55.Width = 150;
                ck55.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                // Only the daily box posts back when changed, to Daily_CheckedChanged. The handler
                // is attached here because the control exists only once this method has run.
                ck55.CheckedChanged += new System.EventHandler(this.Daily_CheckedChanged);
                ck55.AutoPostBack = true;
                ck55.EnableViewState = false;

                if (daily == true)
                {
                    ck55.Checked = true;
                }
                else
                {
                    ck55.Checked = false;
                }
                // With no stored definitions, daily is ticked as the first-run default, overriding
                // the false just assigned.
                if (record_found == false)
                {
                    ck55.Checked = true;
                }

                pan0.Controls.Add(ck55);

                CheckBox ck56 = new CheckBox();
                ck56.Text = get_tekst(38);
                ck56.ID = "weekly";
                ck56.Width = 150;
                if (weekly == true)
                {
                    ck56.Checked = true;
                }
                else
                {
                    ck56.Checked = false;
                }
                ck56.EnableViewState = false;
                pan0.Controls.Add(ck56);

                CheckBox ck57 = new CheckBox();
                ck57.Text = get_tekst(39);
                ck57.ID = "monthly";
                ck57.Width = 150;
                if (monthly == true)
                {
                    ck57.Checked = true;
                }
                else
                {
                    ck57.Checked = false;
                }
                ck57.EnableViewState = false;
                pan0.Controls.Add(ck57);

                Literal lit52 = new Literal();
                lit52.Text = "<br /><br />";
                lit52.EnableViewState = false;
                pan0.Controls.Add(lit52);


                Label lab52 = new Label();
                lab52.Text = get_tekst(40);
                lab52.ID = "lab54";
                lab52.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                lab52.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                lab52.EnableViewState = false;
                pan0.Controls.Add(lab52);

                Literal lit53 = new Literal();
                lit53.Text = "<br />";
                lit53.EnableViewState = false;
                pan0.Controls.Add(lit53);
                CheckBox ck551 = new CheckBox();
                ck551.Text = get_tekst(41);
                ck551.ID = "monday";
                ck551.Width = 120;
                // Monday to Friday are ticked on first run; with stored data each box follows its
                // bit in daysofweek. Example: a mask of 62 (2+4+8+16+32) ticks Monday through
                // Friday and leaves Saturday and Sunday clear.
                ck551.Enabled = englishisdefault;
                ck551.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                ck551.EnableViewState = false;
                if (record_found == false)
                {
                    ck551.Checked = true;
                }
                else
                {
                    if ((daysofweek & 2) > 0)
                    {
                        ck551.Checked = true;
                    }

                }
                pan0.Controls.Add(ck551);

                CheckBox ck552 = new CheckBox();
                ck552.Text = get_tekst(42);
                ck552.ID = "tuesday";
                ck552.Width = 120;
                ck552.Enabled = englishisdefault;
                ck552.EnableViewState = false;
                if (record_found == false)
                {
                    ck552.Checked = true;
                }
                else
                {
                    if ((daysofweek & 4) > 0)
                    {
                        ck552.Checked = true;
                    }

                }
                pan0.Controls.Add(ck552);



                CheckBox ck553 = new CheckBox();
                ck553.Text = get_tekst(43);
                ck553.ID = "wednesday";
                ck553.Enabled = englishisdefault;
                ck553.Width = 120;
                ck553.EnableViewState = false;
                if (record_found == false)
                {
                    ck553.Checked = true;
                }
                else
                {
                    if ((daysofweek & 8) > 0)
                    {
                        ck553.Checked = true;
                    }

                }
                pan0.Controls.Add(ck553);

                CheckBox ck561 = new CheckBox();
                ck561.Text = get_tekst(44);
                ck561.ID = "thursday";
                ck561.Enabled = englishisdefault;
                ck561.Width = 120;
                ck561.EnableViewState = false;
                if (record_found == false)
                {
                    ck561.Checked = true;
                }
                else
                {
                    if ((daysofweek & 16) > 0)
                    {
                        ck561.Checked = true;
                    }

                }
                pan0.Controls.Add(ck561);

                CheckBox ck576 = new CheckBox();
                ck576.Text = get_tekst(45);
                ck576.ID = "friday";
                ck576.Width = 120;
                ck576.Enabled = englishisdefault;
                if (record_found == false)
                {
                    ck576.Checked = true;
                }
                else
                {
                    if ((daysofweek & 32) > 0)
                    {
                        ck576.Checked = true;
                    }

                }
                ck576.EnableViewState = false;
                pan0.Controls.Add(ck576);

                CheckBox ck584 = new CheckBox();
                ck584.Text = get_tekst(46);
                ck584.ID = "saturday";
                ck584.Width = 120;
                ck584.Enabled = englishisdefault;
                ck584.EnableViewState = false;
                // Saturday and Sunday have no first-run default, so they start unticked when the
                // table is empty.
                if (record_found == true)
                {
                    if ((daysofweek & 64) > 0)
                    {
                        ck584.Checked = true;
                    }

                }
                pan0.Controls.Add(ck584);

                CheckBox ck585 = new CheckBox();
                ck585.Text = get_tekst(47);
                ck585.ID = "sunday";
                ck585.Width = 120;
                ck585.Enabled = englishisdefault;
                ck585.EnableViewState = false;
                if (record_found == true)
                {
                    // Sunday uses the lowest bit, 1, so the mask runs from Sunday 1 up to Saturday
                    // 64.
                    if ((daysofweek & 1) > 0)
                    {
                        ck585.Checked = true;
                    }

                }
                pan0.Controls.Add(ck585);

                Literal lit54 = new Literal();
                lit54.Text = "<br /><br />";
                lit54.EnableViewState = false;
                pan0.Controls.Add(lit54);

                counter = 3000;

                Label lab54 = new Label();
                lab54.Text = get_tekst(48);
                lab54.ID = "lab52";
                lab54.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                lab54.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                lab54.EnableViewState = false;
                pan0.Controls.Add(lab54);

                // Offers the language values 0 to 4; the stored or global default language picks
                // one of them.
                DropDownList myDropDown = new DropDownList();
                myDropDown.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                myDropDown.ID = "language";
                myDropDown.EnableViewState = false;
                
                ListItem li10 = new ListItem();
                li10.Text = get_tekst(49);
                li10.Value = "0";
                li10.Selected = true;
                myDropDown.Items.Add(li10);

                ListItem li11 = new ListItem();
                li11.Text = get_tekst(50);
                li11.Value = "1";
                myDropDown.Items.Add(li11);

                ListItem li12 = new ListItem();
                li12.Text = get_tekst(51);
                li12.Value = "2";
                myDropDown.Items.Add(li12);

                ListItem li13 = new ListItem();
                li13.Text = get_tekst(52);
                li13.Value = "3";
                myDropDown.Items.Add(li13);

                ListItem li14 = new ListItem();
                li14.Text = get_tekst(53);
                li14.Value = "4";
                myDropDown.Items.Add(li14);

                // SelectedValue must match an existing item value. A language outside 0 to 4 makes
                // this setter throw ArgumentOutOfRangeException; the catch then logs it with
                // counter 3000, and no later control is added.
                myDropDown.SelectedValue = Convert.ToString(language);
                pan0.Controls.Add(myDropDown);

                add_breaks(pan0, 2);

                Label lab55 = new Label();
                lab55.Text = get_tekst(54);
                lab55.ID = "5";
                lab55.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                lab55.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                lab55.EnableViewState = false;
                pan0.Controls.Add(lab55);

                Literal lit531 = new Literal();
                lit531.Text = "<br />";
                lit531.EnableViewState = false;
                pan0.Controls.Add(lit531);

                Label lab56 = new Label();
                lab56.Text = get_tekst(55);
                lab56.ID = "lab56";
                lab56.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                lab56.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                lab56.EnableViewState = false;
                pan0.Controls.Add(lab56);

                TextBox txtb2 = new TextBox();
                txtb2.ID = "starttime";
                txtb2.Width = 200;
                // When no start time was stored, the box shows the hour 8 literal formatted by
                // place_time_onscreen.
                if (usedefault2 == true)
                {
                    txtb2.Text = place_time_onscreen(new DateTime(2017, 01, 01, 08, 0, 0));
                }
                else
                {
                    txtb2.Text = place_time_onscreen(start_officehours);
                }
                txtb2.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                txtb2.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                txtb2.EnableViewState = false;
                pan0.Controls.Add(txtb2);

                Label lab57 = new Label();
                lab57.Text = get_tekst(56);
                lab57.ID = "lab57";
                lab57.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                lab57.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                lab57.EnableViewState = false;
                pan0.Controls.Add(lab57);

                TextBox txtb3 = new TextBox();
                txtb3.ID = "endtime";
                txtb3.Width = 200;
                // The end time falls back in the same way, to the hour 18 literal, when its column
                // was NULL.
                if (usedefault == true)
                {
                    txtb3.Text = place_time_onscreen(new DateTime(2017, 01, 01, 18, 0, 0));
                }
                else
                {
                    txtb3.Text = place_time_onscreen(end_officehours);
                }
                txtb3.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                txtb3.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                txtb3.EnableViewState = false;
                pan0.Controls.Add(txtb3);

                Literal lit77 = new Literal();
                lit77.Text = "<br /><br />";
                lit77.EnableViewState = false;
                pan0.Controls.Add(lit77);

                Label lab58 = new Label();
                lab58.Text = get_tekst(57);
                lab58.ID = "lab55";
                lab58.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                lab58.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                lab58.EnableViewState = false;
                pan0.Controls.Add(lab58);

                Literal lit71 = new Literal();
                lit71.Text = "<br />";
                lit71.EnableViewState = false;
                pan0.Controls.Add(lit71);

                TextBox txtb4 = new TextBox();
                txtb4.ID = "sentpeople";
                txtb4.Width = 400;
                txtb4.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                txtb4.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                // Shows the torecipients column of the first accepted row as one free-text string,
                // or an empty box when no row supplied it.
                txtb4.Text = to_recipients;
                txtb4.EnableViewState = false;
                pan0.Controls.Add(txtb4);


                add_breaks(pan0, 2);
                Label lab591wiz = new Label();
                lab591wiz.Text = get_tekst(358);
                lab591wiz.ID = "lab591wiz";
                lab591wiz.Width = 200;
                lab591wiz.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                pan0.Controls.Add(lab591wiz);

                // Unlike the other inputs, this label and checkbox keep view state enabled. The
                // tick comes from the userstatistics column of the first accepted row, or false
                // when none was read.
                CheckBox ck592wiz = new CheckBox();
                ck592wiz.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                ck592wiz.Text = "";
                ck592wiz.ID = "userstatisticswizard";
                ck592wiz.Checked = userstatistics;
                pan0.Controls.Add(ck592wiz);

            }


        }
        catch (Exception msg)
        {

            // The last SQL text built is logged first, then the message prefixed with counter,
            // e.g. "3000 Error fill_report_data ...". The exception is not rethrown, so the caller
            // keeps a partly filled panel.
            VGglobal.global_log_to_file("admin", sqlStatement, 54, 0);
            String msg1 = string.Format("{1} Error fill_report_data {0}", msg.Message, counter);
            VGglobal.global_log_to_file("admin", msg1, 10411, 0);

        }

        return;
    }



    /// <summary>
    /// Loads one SMTP configuration, chosen by get_smtpsconfigurationid, and renders the
    /// mail-server page into pan0. When that id is 0 or less, nothing is read: every field starts
    /// empty, the port box is blank and both option boxes are unticked.
    /// </summary>
    private void fill_smtp_data(Panel pan0)
    {

        String connetionString;
        String sqlStatement = String.Empty;
        SqlDataReader myReader;

        String mailserver = string.Empty;
        Int32 port = 0;
        Int32 auth = 0;
        String username = string.Empty;
        String password = string.Empty;
        String orgadres = string.Empty;

        // Id of the configuration row to show; a value of 0 or less means there is none to load.
        int configid = 0;
        bool istacsetting = false;

        // Byte length of the stored password. It is fetched first so that the buffer can be sized
        // before GetBytes copies into it.
        int passwordsize = 0;
        bool passwordisfilled = false;

        try
        {

            connetionString = VGglobal.get_registry_generalconnectionstring("admin");
            using (SqlConnection myConnection = new SqlConnection(connetionString))
            {
                myConnection.Open();

                // Uses the connection already open to choose which configuration row to show.
                configid = get_smtpsconfigurationid(myConnection, ref istacsetting);

                if (configid > 0)
                {
                    // DATALENGTH gives the byte count of the password column, and isnull turns a
                    // NULL password into 0, which yields a zero-length buffer.
                    sqlStatement = string.Format("select isnull(Datalength(password), 0) from svg_ta_smtpconfigurations where smtpconfigurationid = {0}", configid); ;
                    using (SqlCommand myCommand1 = new SqlCommand(sqlStatement, myConnection))
                    {
                        myCommand1.CommandType = CommandType.Text;
                        passwordsize = (Int32)myCommand1.ExecuteScalar();
                    }

                    // Sized to the length just queried; that same length is passed to GetBytes
                    // below, so the buffer and the copy count agree.
                    byte[] Blob11 = new byte[passwordsize];
                    
                    // Column ordinals: 0 server, 1 port, 2 authorisation, 3 username, 4 password,
                    // 5 from. The reads below rely on this order.
                    sqlStatement = string.Format("select [server], [port], [authorisation],[username],[password], [from] from svg_ta_smtpconfigurations where smtpconfigurationid = {0}", configid);
                    using (SqlCommand myCommand1 = new SqlCommand(sqlStatement, myConnection))
                    {
                        myCommand1.CommandType = CommandType.Text;

                        myReader = myCommand1.ExecuteReader();
                        // If no row matches the id, every value keeps its empty or zero default
                        // and the form shows blanks.
                        if (myReader.Read())
                        {
                            if (myReader.IsDBNull(0) == false)
                            {
                                mailserver = myReader.GetString(0);
                            }

                            if (myReader.IsDBNull(1) == false)
                            {
                                port = myReader.GetInt32(1);
                            }

                            if (myReader.IsDBNull(2) == false)
                            {
                                auth = myReader.GetInt32(2);
                            }
                            if (myReader.IsDBNull(3) == false)
                            {
                                username = myReader.GetString(3);
                            }
                            if (myReader.IsDBNull(4) == false)
                            {

                                // Copies passwordsize bytes of the password column, starting at
                                // offset 0, into Blob11. Only a non-NULL column sets
                                // passwordisfilled.
                                myReader.GetBytes(4, 0, Blob11, 0, passwordsize);
                                passwordisfilled = true;
                            }
                            if (myReader.IsDBNull(5) == false)
                            {
                                orgadres = myReader.GetString(5);
                            }
                        }
                    }
                    myReader.Close();

                    // Decrypts only when a password was read, and this needs the open connection,
                    // so the call must stay inside the using block. The trimmed result is not put
                    // into any control; it only decides below whether the label with text 295
                    // appears.
                    if (passwordisfilled == true)
                    {
                        password = VGglobal.decrypt_password("admin", myConnection, Blob11, 1, 14);
                        password = password.Trim();
                    }
                }
            }

            // Every control is built after the connection block, so a failure while reading or
            // decrypting leaves the panel without any of this page.
            Label lab60 = new Label();
            lab60.Text = get_tekst(58);
            lab60.ID = "lab61";
            lab60.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            lab60.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            lab60.EnableViewState = false;
            pan0.Controls.Add(lab60);

            Literal lit60 = new Literal();
            lit60.Text = "<br />";
            pan0.Controls.Add(lit60);

            Label lab61 = new Label();
            lab61.Text = get_tekst(59);
            lab61.ID = "lab62";
            lab61.Style.Add(HtmlTextWriterStyle.MarginTop, "5px");
            lab61.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            lab61.EnableViewState = false;
            pan0.Controls.Add(lab61);

            Literal lit61 = new Literal();
            lit61.Text = "<br /><br />";
            lit61.EnableViewState = false;
            pan0.Controls.Add(lit61);

            Label lab70 = new Label();
            lab70.Text = get_tekst(60);
            lab70.Width = 200;
            lab70.ID = "lab63";
            lab70.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            lab70.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            lab70.EnableViewState = false;
            pan0.Controls.Add(lab70);

            Label lab79 = new Label();
            lab79.Text = get_tekst(61);
            lab79.ID = "lab64";
            lab79.Width = 100;
            lab79.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            lab79.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            lab79.EnableViewState = false;
            pan0.Controls.Add(lab79);

            Literal lit106 = new Literal();
            lit106.Text = "<br />";
            pan0.Controls.Add(lit106);

            TextBox txtb5 = new TextBox();
            txtb5.ID = "mailserver";
            txtb5.Width = 200;
            txtb5.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            txtb5.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            txtb5.EnableViewState = false;
            txtb5.Text = mailserver;

            pan0.Controls.Add(txtb5);

            TextBox txtb6 = new TextBox();
            txtb6.ID = "smtpport";
            txtb6.Width = 200;
            txtb6.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            txtb6.Style.Add(HtmlTextWriterStyle.MarginLeft, "28px");
            txtb6.EnableViewState = false;
            // A port of 0, from a NULL column or a missing configuration, shows as an empty box
            // rather than "0".
            if (port > 0)
            {
                txtb6.Text = Convert.ToString(port);
            }
            else
            {
                txtb6.Text = "";
            }
            pan0.Controls.Add(txtb6);

            Literal lit162 = new Literal();
            lit162.Text = "<br />";
            pan0.Controls.Add(lit162);

            Label lab67 = new Label();
            lab67.Text = get_tekst(62);
            lab67.ID = "lab65";
            lab67.Style.Add(HtmlTextWriterStyle.MarginTop, "20px");
            lab67.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            lab67.EnableViewState = false;
            pan0.Controls.Add(lab67);

            Literal lit21 = new Literal();
            lit21.Text = "<br />";
            lit21.EnableViewState = false;
            pan0.Controls.Add(lit21);

            TextBox txtb61 = new TextBox();
            txtb61.ID = "orgadr";
            txtb61.Width = 200;
            txtb61.Text = orgadres;
            txtb61.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            txtb61.Style.Add(HtmlTextWriterStyle.MarginBottom, "10px");
            txtb61.EnableViewState = false;
            pan0.Controls.Add(txtb61);

            CheckBox ck56 = new CheckBox();
            ck56.Text = get_tekst(63);
            ck56.ID = "usessl";
            ck56.Style.Add(HtmlTextWriterStyle.MarginLeft, "26px");
            ck56.EnableViewState = false;
            // The authorisation value drives two options: 1 or 3 ticks the usessl box, while 2 or
            // 3 ticks enableauth and enables the username and password boxes. Example: 3 gives
            // both, 2 gives authentication only, 0 gives neither.
            if ((auth == 1) || (auth == 3))
            {
                ck56.Checked = true;
            }
            else
            {
                ck56.Checked = false;
            }
            pan0.Controls.Add(ck56);

            Literal lit1 = new Literal();
            lit1.Text = "<br />";
            lit1.EnableViewState = false;
            pan0.Controls.Add(lit1);

            CheckBox ck57 = new CheckBox();
            ck57.Text = get_tekst(64);
            ck57.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            ck57.ID = "enableauth";
            ck57.EnableViewState = false;
            if ((auth == 2) || (auth == 3))
            {
                ck57.Checked = true;
            }
            else
            {
                ck57.Checked = false;
            }
            // No postback here: a change runs the autchange() script in the browser through the
            // onchange attribute.
            ck57.AutoPostBack = false;
            ck57.Attributes.Add("onchange", string.Format("return autchange();"));
            pan0.Controls.Add(ck57);

            Literal lit2 = new Literal();
            lit2.Text = "<br /><br>";
            lit2.EnableViewState = false;
            pan0.Controls.Add(lit2);

            Label lab68 = new Label();
            lab68.Text = get_tekst(65);
            lab68.ID = "lab66";
            lab68.Width = 150;
            lab68.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            lab68.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            lab68.EnableViewState = false;
            pan0.Controls.Add(lab68);

            TextBox txtb70 = new TextBox();
            txtb70.ID = "smtpusername";
            txtb70.Width = 200;
            txtb70.Style.Add(HtmlTextWriterStyle.MarginBottom, "10px");
            txtb70.EnableViewState = false;
            txtb70.Text = username;
            if ((auth == 2) || (auth == 3))
            {
                txtb70.Enabled = true;
            }
            else
            {
                txtb70.Enabled = false;
            }
            pan0.Controls.Add(txtb70);

            Literal lit70 = new Literal();
            lit70.Text = "<br />";
            lit70.EnableViewState = false;
            pan0.Controls.Add(lit70);

            Label lab69 = new Label();
            lab69.Text = get_tekst(66);
            lab69.ID = "lab67";
            lab69.Width = 150;
            lab69.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            lab69.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            lab69.EnableViewState = false;
            pan0.Controls.Add(lab69);

            TextBox txtb8 = new TextBox();
            txtb8.ID = "smtppassword";
            txtb8.Width = 200;
            // Password mode, and no value is assigned, so the box starts empty even when a
            // password is stored.
            txtb8.TextMode = TextBoxMode.Password;
            txtb8.CssClass = "smtppassword";
            txtb8.Style.Add(HtmlTextWriterStyle.MarginBottom, "10px");
            txtb8.EnableViewState = false;
            // Each keypress in the box calls the client-side buttonclick script with 'but01_6'.
            txtb8.Attributes.Add("onkeypress", "buttonclick('but01_6');");
            if ((auth == 2) || (auth == 3))
            {
                txtb8.Enabled = true;
            }
            else
            {
                txtb8.Enabled = false;
            }
            pan0.Controls.Add(txtb8);

            // Because the password box is always empty, this label is the only output that depends
            // on the stored password. It appears only when the trimmed password is non-empty and
            // authentication is on (auth 2 or 3).
            if (password.Length > 0 && ((auth == 2) || (auth == 3)))
            {
                Label lab9 = new Label();
                lab9.Text = get_tekst(295);
                lab9.ID = "lab68";
                lab9.Width = 300;
                lab9.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                lab9.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                lab9.EnableViewState = false;
                pan0.Controls.Add(lab9);
            }


        }
        catch (Exception msg)
        {
            // Same logging as the report page, but without a progress counter. Nothing is
            // rethrown, and controls added before the failure stay in the panel.
            VGglobal.global_log_to_file("admin", sqlStatement, 54, 0);
            String msg1 = string.Format("Error fill_smtp_data {0}", msg.Message);
            VGglobal.global_log_to_file("admin", msg1, 10411, 0);
        }

        return;
    }

}
