/*
 * Builds the wallboard create/edit form on the admin page and writes the posted values back to the
 * database. create_edit_wallboard reads one row of svg_ta_wallboardconfigurations, or only the
 * default language for a new wallboard. It then adds labels, text boxes, drop-downs and a check
 * box to the given panel, followed by one threshold block for each active queue from
 * svg_ta_queuenames left-joined to svg_ta_wallboardqueues. save_wallboard_vars reads the posted
 * values back under the same control IDs and inserts or updates the configuration row.
 * save_wallboard_subsettings reads the per-queue fields named field_queueid and hands them to
 * update_wallboard_subsettings. All three share the control IDs and the value -9999, which is
 * stored for an empty threshold box and shown as an empty box again.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Drawing;

public partial class adminvg : System.Web.UI.Page
{
    /// <summary>
    /// Adds the whole form to panadmincontenttop. A recordid above 0 loads and edits that
    /// wallboard; 0 or below builds an empty form for a new one. Every exception inside the outer
    /// try is logged together with poz and is not rethrown, so a failure part-way leaves whatever
    /// controls were already added in the panel. get_licenses_loc runs before that try, so an
    /// exception there reaches the caller.
    /// </summary>
    private void create_edit_wallboard(Panel panadmincontenttop, int recordid)
    {
        // conn is set once in the first try block and reused for the second connection that loads
        // the queue thresholds; sel and reader are reused by both queries.
        string conn;
        string sel;
        SqlDataReader reader;
        // A progress marker that is only written to the error log. The starting value 100 shows up
        // when a failure happens before the first query sets it, for example while reading the
        // default language.
        int poz = 100;

        // Width in pixels of the three disabled green, orange and red boxes that follow each
        // threshold box.
        int formulierb = 65;
        // Width in pixels of each editable threshold box and of the refresh box.
        int formulierc = 40;
        // local variables for edit
        string wallboardname = string.Empty;
        // These defaults stay in place for a new wallboard, and for any column that is NULL in the
        // loaded row.
        string displayname = string.Empty;
        int design = 0;
        int language = 0;
        int refreshinseconds = 0;
        // In the global section a NULL threshold column leaves 0 and is shown as "0"; only a
        // stored -9999 is shown as an empty box.
        int waiting_parameter = 0;
        int agentsbusy_parameter = 0;
        int agentsavailable_parameter = 0;
        int avgwaitingtime_parameter = 0;
        int servicelevel_parameter = 0;
        int missed_parameter = 0;
        int wallboardtype = 0;
        int authorisation = 0;
        int licenseavailable = 0;
        // Pixel width of the form labels; it is reassigned below depending on the language.
        int formulieradjustlength = 250;

        bool queue_visible = false;
        int queue_CCL = 0;
        int supervisor_CCL = 0;

        // Filled by get_licenses_loc. In this method it only decides the text of authorisation
        // option 2: 599 when it is 3, and 436 otherwise.
        int callc_node = -1;

        bool no_userdetails = false;

        get_licenses_loc(3, -1, ref queue_visible, ref queue_CCL, ref supervisor_CCL, ref callc_node, ref licenseavailable, 13);     // 13 for display group wallboard

        // Trace entry written to the "admin" log with code 9234 at level 4.
        VGglobal.global_log_to_file("admin", "Create edit wallboard() starting", 9234, 4);

        // Both branches assign 250, so the label width is currently the same for every language
        // returned by get_language.
        if (get_language() == 0)
        {
            formulieradjustlength = 250;
        }
        else
        {
            formulieradjustlength = 250;
        }

        try
        {
            // The connection string is kept in conn so that the queue query below can open a
            // second connection with it.
            conn = VGglobal.get_registry_generalconnectionstring("admin");
            // This connection is disposed as soon as the wallboard row or the default language has
            // been read, before any control is built.
            using (SqlConnection cnlogging = new SqlConnection(conn))
            {
                cnlogging.Open();
                // Edit mode loads the stored row. Any other id only needs the default language,
                // because every other field of a new wallboard starts empty or at 0.
                if (recordid > 0)
                {
                    // The reader below reads by ordinal, so the columns must stay in this order: 0
                    // name, 1 display name, through 13 no_userdetails.
                    sel = "SELECT [wallboardname], [displayname] ,[design],[language],[refreshinseconds],[waiting_parameter] ,[agentsbusy_parameter],[agentsavailable_parameter],[avgwaitingtime_parameter] ,[servicelevel_parameter] ,[missed_parameter], [wallboardtype] , [authorisation], [no_userdetails] FROM [dbo].[svg_ta_wallboardconfigurations] where [wallboardid] = @wallboardid";

                    using (SqlCommand cmd = new SqlCommand(sel, cnlogging))
                    {
                        poz = 1034;
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.AddWithValue("@wallboardid", recordid);
                        reader = cmd.ExecuteReader();
                        poz = 2000;
                        // When no row has this id, every local keeps its default. The page still
                        // renders in edit mode, with an empty name in the heading and 0 selected
                        // in the drop-downs.
                        if (reader.Read())
                        {
                            // Each read is guarded by IsDBNull because GetString, GetInt32 and
                            // GetBoolean throw on NULL. A column of another SQL type makes the
                            // typed getter throw, and the outer catch logs the last poz value.
                            if (!reader.IsDBNull(0)) wallboardname = reader.GetString(0);
                            poz = 1002;
                            if (!reader.IsDBNull(1)) displayname = reader.GetString(1);
                            // Example: when the design column holds 1, design becomes 1 and later
                            // selects the second entry of the design drop-down.
                            if (!reader.IsDBNull(2)) design = reader.GetInt32(2);
                            poz = 1009;
                            if (!reader.IsDBNull(3)) language = reader.GetInt32(3);
                            poz = 1003;
                            if (!reader.IsDBNull(4)) refreshinseconds = reader.GetInt32(4);
                            if (!reader.IsDBNull(5)) waiting_parameter = reader.GetInt32(5);
                            if (!reader.IsDBNull(6)) agentsbusy_parameter = reader.GetInt32(6);
                            if (!reader.IsDBNull(7)) agentsavailable_parameter = reader.GetInt32(7);
                            poz = 1007;
                            if (!reader.IsDBNull(8)) avgwaitingtime_parameter = reader.GetInt32(8);
                            // If reading column 9 fails, poz is still 1008, so the log line shows
                            // 1008 and points to the service level column.
                            poz = 1008;
                            if (!reader.IsDBNull(9)) servicelevel_parameter = reader.GetInt32(9);
                            poz = 4009;
                            if (!reader.IsDBNull(10)) missed_parameter = reader.GetInt32(10);
                            poz = 7777;
                            if (!reader.IsDBNull(11)) wallboardtype = reader.GetInt32(11);
                            poz = 8888;
                            if (!reader.IsDBNull(12)) authorisation = reader.GetInt32(12);
                            // no_userdetails is read as a bit with GetBoolean and later sets the
                            // check box directly.
                            if (!reader.IsDBNull(13)) no_userdetails = reader.GetBoolean(13);
                            poz = 9999;
                            poz = 1010;
                            poz = 1012;
                        }
                        reader.Close();
                    }

                }
                else
                {
                    // The CASE turns a NULL setting value into '0'. string.Format without
                    // arguments returns the text unchanged.
                    sel = string.Format("select case when [settingvalue] is null then '0' else [settingvalue] end from svg_ta_globalsettings where settingname = 'default_vg_language'");

                    using (SqlCommand cmd = new SqlCommand(sel, cnlogging))
                    {
                        cmd.CommandType = CommandType.Text;
                        // ExecuteScalar returns null when no default_vg_language row exists, and
                        // Convert.ToInt32 turns null into 0. A stored '2' selects the third
                        // language entry, while non-numeric text throws FormatException and is
                        // logged with poz 100.
                        language = Convert.ToInt32(cmd.ExecuteScalar());
                    }

                }
            }

            // The heading label carries raw h1 markup. In edit mode the [Name] placeholder of text
            // 367 is replaced by the stored wallboard name; a new wallboard gets text 368 instead.
            Label lab10008 = new Label();
            if (recordid > 0)
            {
                lab10008.Text = "<h1>" + get_tekst(367).Replace("[Name]", wallboardname) + "</h1>";
            }
            else
            {
                lab10008.Text = "<h1>" + get_tekst(368) + "</h1>";
            }
            lab10008.ID = "lab10008";
            // View state is switched off for the static labels because they are rebuilt with fresh
            // text on every request.
            lab10008.EnableViewState = false;
            panadmincontenttop.Controls.Add(lab10008);
            add_breaks(panadmincontenttop, 2);

            // Introductory text: 370 when editing, 369 for a new wallboard.
            Label lab10009 = new Label();
            if (recordid > 0)
            {
                lab10009.Text = get_tekst(370);
            }
            else
            {
                lab10009.Text = get_tekst(369);
            }
            lab10009.ID = "lab10009";
            lab10009.EnableViewState = false;
            panadmincontenttop.Controls.Add(lab10009);
            add_breaks(panadmincontenttop, 2);

            Label lab511 = new Label();
            lab511.Text = get_tekst(371);
            lab511.ID = "lab511";
            lab511.Width = Unit.Pixel(formulieradjustlength);
            lab511.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(lab511);

            // save_wallboard_vars reads this value under the ID "namewallboard", so the ID and the
            // save code must change together.
            TextBox namewallboard = new TextBox();
            namewallboard.ID = "namewallboard";
            namewallboard.Width = 200;
            namewallboard.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            namewallboard.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            if (recordid > 0)
            {
                // The stored name is HTML-decoded before it goes into the text box, because a
                // TextBox encodes its own value when it renders.
                namewallboard.Text = HttpUtility.HtmlDecode(wallboardname);
            }
            panadmincontenttop.Controls.Add(namewallboard);

            Label lab5111 = new Label();
            lab5111.Text = get_tekst(372);
            lab5111.ID = "lab5111";
            lab5111.Width = Unit.Pixel(formulieradjustlength);
            lab5111.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            lab5111.Style.Add(HtmlTextWriterStyle.MarginLeft, "117px");
            panadmincontenttop.Controls.Add(lab5111);

            TextBox displayname_ = new TextBox();
            // The posted field is "displayname", and save_wallboard_vars reads it under that name
            // and rejects an empty value with text 385.
            displayname_.ID = "displayname";
            displayname_.Width = 200;
            displayname_.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            displayname_.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            if (recordid > 0)
            {
                displayname_.Text = HttpUtility.HtmlDecode(displayname);
            }
            panadmincontenttop.Controls.Add(displayname_);

            add_breaks(panadmincontenttop, 1);

            Label lab2252 = new Label();
            lab2252.Text = get_tekst(430);
            lab2252.ID = "lab2252";
            lab2252.Width = Unit.Pixel(formulieradjustlength);
            lab2252.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(lab2252);

            // Wallboard type offers values 0, 1 and 2. The same ID is read back as an int, and
            // anything that does not parse is saved as 0.
            DropDownList wallboardtype_ = new DropDownList();
            wallboardtype_.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            wallboardtype_.Style.Add(HtmlTextWriterStyle.MarginTop, "5px");
            wallboardtype_.ID = "wallboardtype";
            wallboardtype_.Width = Unit.Pixel(150);
            ListItem li1 = new ListItem();
            li1.Text = get_tekst(431);
            li1.Value = "0";
            wallboardtype_.Items.Add(li1);
            ListItem li2 = new ListItem();
            li2.Text = get_tekst(432);
            li2.Value = "1";
            wallboardtype_.Items.Add(li2);
            ListItem li3 = new ListItem();
            li3.Text = get_tekst(495);
            li3.Value = "2";
            wallboardtype_.Items.Add(li3);
            // When the type changes, the browser calls make_formulae_visible(0,1). The startup
            // script registered at the end calls the same function with (1,0).
            wallboardtype_.Attributes.Add("onchange", string.Format("return make_formulae_visible(0,1);"));
            if (recordid > 0)
            {
                // A stored value missing from the list, such as 3, makes setting SelectedValue
                // throw ArgumentOutOfRangeException. The outer catch then logs it and the rest of
                // the form is not built.
                wallboardtype_.SelectedValue = Convert.ToString(wallboardtype);
            }
            panadmincontenttop.Controls.Add(wallboardtype_);

            Label lab221511 = new Label();
            lab221511.Text = get_tekst(433);
            lab221511.ID = "lab221511";
            lab221511.Width = Unit.Pixel(formulieradjustlength);
            lab221511.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            lab221511.Style.Add(HtmlTextWriterStyle.MarginLeft, "171px");
            panadmincontenttop.Controls.Add(lab221511);
            // Authorisation also uses the values 0, 1 and 2; only the caption of 2 depends on
            // callc_node.
            DropDownList authorisation_ = new DropDownList();
            authorisation_.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            authorisation_.ID = "authorisation";
            ListItem lib0 = new ListItem();
            lib0.Text = get_tekst(434);
            lib0.Value = "0";
            authorisation_.Items.Add(lib0);
            ListItem lib1 = new ListItem();
            lib1.Text = get_tekst(435);
            lib1.Value = "1";
            authorisation_.Items.Add(lib1);
            ListItem lib2 = new ListItem();
            if (callc_node == 3)
            {
                lib2.Text = get_tekst(599);
            }
            else
            {
                lib2.Text = get_tekst(436);
            }
            lib2.Value = "2";
            authorisation_.Items.Add(lib2);

            if (recordid > 0)
            {
                // The same out-of-range rule as for the wallboard type applies to the stored
                // authorisation value.
                authorisation_.SelectedValue = Convert.ToString(authorisation);
            }
            panadmincontenttop.Controls.Add(authorisation_);
            

            add_breaks(panadmincontenttop, 1);

            Label lab52 = new Label();
            lab52.Text = get_tekst(173);
            lab52.ID = "lab52";
            lab52.Width = Unit.Pixel(formulieradjustlength);
            lab52.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(lab52);

            // Five language entries with the values 0 to 4, taken from texts 174 to 178.
            DropDownList language_ = new DropDownList();
            language_.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            language_.Style.Add(HtmlTextWriterStyle.MarginTop, "5px");
            language_.ID = "language";
            language_.Width = Unit.Pixel(150);
            ListItem li01 = new ListItem();
            li01.Text = get_tekst(174);
            li01.Value = "0";
            language_.Items.Add(li01);
            ListItem li02 = new ListItem();
            li02.Text = get_tekst(175);
            li02.Value = "1";
            language_.Items.Add(li02);
            ListItem li03 = new ListItem();
            li03.Text = get_tekst(176);
            li03.Value = "2";
            language_.Items.Add(li03);
            ListItem li04 = new ListItem();
            li04.Text = get_tekst(177);
            li04.Value = "3";
            language_.Items.Add(li04);

            ListItem li05 = new ListItem();
            li05.Text = get_tekst(178);
            li05.Value = "4";
            language_.Items.Add(li05);

            // Set in both modes, because a new wallboard gets the default language read above. A
            // default or stored value outside 0 to 4 throws here.
            language_.SelectedValue = Convert.ToString(language);
            panadmincontenttop.Controls.Add(language_);

            Label lab1511 = new Label();
            lab1511.Text = get_tekst(373);
            lab1511.ID = "lab1511";
            lab1511.Width = Unit.Pixel(formulieradjustlength);
            lab1511.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            lab1511.Style.Add(HtmlTextWriterStyle.MarginLeft, "171px");
            panadmincontenttop.Controls.Add(lab1511);

            // Design offers 0 and 1; for a new wallboard the first entry stays selected.
            DropDownList design_ = new DropDownList();
            design_.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            design_.ID = "design";
            design_.Width = Unit.Pixel(150);
            ListItem libk = new ListItem();
            libk.Text = get_tekst(374);
            libk.Value = "0";
            design_.Items.Add(libk);
            ListItem lib8 = new ListItem();
            lib8.Text = get_tekst(375);
            lib8.Value = "1";
            design_.Items.Add(lib8);
            if (recordid > 0)
            {
                design_.SelectedValue = Convert.ToString(design);
            }
            panadmincontenttop.Controls.Add(design_);

            add_breaks(panadmincontenttop, 1);

            Label lab1512 = new Label();
            lab1512.Text = get_tekst(376);
            lab1512.ID = "lab1512";
            lab1512.Width = Unit.Pixel(formulieradjustlength);
            lab1512.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(lab1512);

            // Refresh interval box. For a new wallboard it starts empty, and save_wallboard_vars
            // stores 5 for empty or non-numeric input.
            TextBox refresh = new TextBox();
            refresh.ID = "refresh";
            refresh.Width = Unit.Pixel(formulierc);
            refresh.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            refresh.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            if (recordid > 0)
            {
                // A stored 0 is shown as "0"; no sentinel is checked for this field.
                refresh.Text = Convert.ToString(refreshinseconds);
            }
            panadmincontenttop.Controls.Add(refresh);

            add_breaks(panadmincontenttop, 2);

            // Section heading for the global thresholds; the per-queue headings reuse text 377
            // with the queue name appended.
            Label lab1513 = new Label();
            lab1513.Text = get_tekst(377);
            lab1513.ID = "lab1513";
            lab1513.Width = Unit.Pixel(formulieradjustlength);
            lab1513.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(lab1513);

            add_breaks(panadmincontenttop, 2);

            Label lab1514 = new Label();
            lab1514.Text = get_tekst(378);
            lab1514.ID = "lab1514";
            lab1514.Width = Unit.Pixel(formulieradjustlength);
            lab1514.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(lab1514);

            // Each metric row has one editable box and three disabled boxes. The disabled boxes
            // are not read by save_wallboard_vars, and browsers do not post disabled inputs.
            TextBox waiting = new TextBox();
            waiting.ID = "waiting";
            waiting.Width = Unit.Pixel(formulierc);
            waiting.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            waiting.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            // The number passed to check_all_formulae names the metric: 0 waiting, 1 agents busy,
            // 2 agents available, 3 average waiting time, 4 service level, 5 missed. This is the
            // same order as the threshold fields in both save methods.
            waiting.Attributes.Add("onkeyup", string.Format("return check_all_formulae(0);"));
            // -9999 marks a threshold that is not set and is shown as an empty box. A new
            // wallboard always starts empty.
            if (recordid > 0 && waiting_parameter != -9999)
            {
                waiting.Text = Convert.ToString(waiting_parameter);
            }
            panadmincontenttop.Controls.Add(waiting);

            // Green, orange and red bordered boxes, built the same way for every metric; only the
            // ID suffix gr, or or re and the border colour differ.
            TextBox waitinggr = new TextBox();
            waitinggr.ID = "waitinggr";
            waitinggr.Width = Unit.Pixel(formulierb);
            waitinggr.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            waitinggr.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            waitinggr.BorderColor = System.Drawing.Color.Green;
            waitinggr.Enabled = false;
            panadmincontenttop.Controls.Add(waitinggr);

            TextBox waitingor = new TextBox();
            waitingor.ID = "waitingor";
            waitingor.Width = Unit.Pixel(formulierb);
            waitingor.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            waitingor.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            waitingor.BorderColor = System.Drawing.Color.Orange;
            waitingor.Enabled = false;
            panadmincontenttop.Controls.Add(waitingor);

            TextBox waitingre = new TextBox();
            waitingre.ID = "waitingre";
            waitingre.Width = Unit.Pixel(formulierb);
            waitingre.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            waitingre.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            waitingre.BorderColor = System.Drawing.Color.Red;
            waitingre.Enabled = false;
            panadmincontenttop.Controls.Add(waitingre);

            // Opens a span with the id formex around the agents busy and agents available rows; it
            // is closed at formex2. The waiting row stays outside it.
            Literal formex = new Literal();
            formex.Text = "<span id=\"formex\">";
            panadmincontenttop.Controls.Add(formex);

            Label lab1515 = new Label();
            lab1515.Text = get_tekst(379);
            lab1515.ID = "lab1515";
            lab1515.Width = Unit.Pixel(formulieradjustlength);
            lab1515.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            // With no break after the waiting row, the 60px left margin places agents busy on the
            // same line. This gives two metrics per line: waiting with busy, available with
            // average wait, service level with missed.
            lab1515.Style.Add(HtmlTextWriterStyle.MarginLeft, "60px");
            panadmincontenttop.Controls.Add(lab1515);

            TextBox agentsbusy = new TextBox();
            agentsbusy.ID = "agentsbusy";
            agentsbusy.Width = Unit.Pixel(formulierc);
            agentsbusy.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            agentsbusy.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            // The same -9999 rule as for waiting: an unset stored value leaves the box empty.
            if (recordid > 0 && agentsbusy_parameter != -9999)
            {
                agentsbusy.Text = Convert.ToString(agentsbusy_parameter);
            }
            agentsbusy.Attributes.Add("onkeyup", string.Format("return check_all_formulae(1);"));
            panadmincontenttop.Controls.Add(agentsbusy);

            TextBox agentsbusygr = new TextBox();
            agentsbusygr.ID = "agentsbusygr";
            agentsbusygr.Width = Unit.Pixel(formulierb);
            agentsbusygr.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            agentsbusygr.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            agentsbusygr.BorderColor = System.Drawing.Color.Green;
            agentsbusygr.Enabled = false;
            panadmincontenttop.Controls.Add(agentsbusygr);

            TextBox agentsbusyor = new TextBox();
            agentsbusyor.ID = "agentsbusyor";
            agentsbusyor.Width = Unit.Pixel(formulierb);
            agentsbusyor.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            agentsbusyor.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            agentsbusyor.BorderColor = System.Drawing.Color.Orange;
            agentsbusyor.Enabled = false;
            panadmincontenttop.Controls.Add(agentsbusyor);

            TextBox agentsbusyre = new TextBox();
            agentsbusyre.ID = "agentsbusyre";
            agentsbusyre.Width = Unit.Pixel(formulierb);
            agentsbusyre.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            agentsbusyre.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            agentsbusyre.BorderColor = System.Drawing.Color.Red;
            agentsbusyre.Enabled = false;
            panadmincontenttop.Controls.Add(agentsbusyre);

            add_breaks(panadmincontenttop, 1);

            Label lab1516 = new Label();
            lab1516.Text = get_tekst(380);
            lab1516.ID = "lab1516";
            lab1516.Width = Unit.Pixel(formulieradjustlength);
            lab1516.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(lab1516);

            // The ID agav is also the SQL parameter name @agav in save_wallboard_vars, which reads
            // form_value("agav").
            TextBox agav = new TextBox();
            agav.ID = "agav";
            agav.Width = Unit.Pixel(formulierc);
            agav.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            agav.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            if (recordid > 0 && agentsavailable_parameter != -9999)
            {
                agav.Text = Convert.ToString(agentsavailable_parameter);
            }
            agav.Attributes.Add("onkeyup", string.Format("return check_all_formulae(2);"));
            panadmincontenttop.Controls.Add(agav);

            TextBox agavgr = new TextBox();
            agavgr.ID = "agavgr";
            agavgr.Width = Unit.Pixel(formulierb);
            agavgr.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            agavgr.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            agavgr.BorderColor = System.Drawing.Color.Green;
            agavgr.Enabled = false;
            panadmincontenttop.Controls.Add(agavgr);

            TextBox agavor = new TextBox();
            agavor.ID = "agavor";
            agavor.Width = Unit.Pixel(formulierb);
            agavor.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            agavor.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            agavor.BorderColor = System.Drawing.Color.Orange;
            agavor.Enabled = false;
            panadmincontenttop.Controls.Add(agavor);

            TextBox agavre = new TextBox();
            agavre.ID = "agavre";
            agavre.Width = Unit.Pixel(formulierb);
            agavre.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            agavre.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            agavre.BorderColor = System.Drawing.Color.Red;
            agavre.Enabled = false;
            panadmincontenttop.Controls.Add(agavre);

            Literal formex2 = new Literal();
            formex2.Text = "</span>";
            panadmincontenttop.Controls.Add(formex2);

            // Opens span formex21, which wraps only the average waiting time row; formex22 closes
            // it after the line break.
            Literal formex21 = new Literal();
            formex21.Text = "<span id=\"formex21\">";
            panadmincontenttop.Controls.Add(formex21);

            Label lab1517 = new Label();
            lab1517.Text = get_tekst(381);
            lab1517.ID = "lab1517";
            lab1517.Width = Unit.Pixel(formulieradjustlength);
            lab1517.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            lab1517.Style.Add(HtmlTextWriterStyle.MarginLeft, "60px");
            panadmincontenttop.Controls.Add(lab1517);

            // The posted field avwa is stored as avgwaitingtime_parameter.
            TextBox avwa = new TextBox();
            avwa.ID = "avwa";
            avwa.Width = Unit.Pixel(formulierc);
            avwa.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            avwa.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            if (recordid > 0 && avgwaitingtime_parameter != -9999)
            {
                avwa.Text = Convert.ToString(avgwaitingtime_parameter);
            }
            avwa.Attributes.Add("onkeyup", string.Format("return check_all_formulae(3);"));
            panadmincontenttop.Controls.Add(avwa);

            TextBox avwagr = new TextBox();
            avwagr.ID = "avwagr";
            avwagr.Width = Unit.Pixel(formulierb);
            avwagr.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            avwagr.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            avwagr.BorderColor = System.Drawing.Color.Green;
            avwagr.Enabled = false;
            panadmincontenttop.Controls.Add(avwagr);

            TextBox avwaor = new TextBox();
            avwaor.ID = "avwaor";
            avwaor.Width = Unit.Pixel(formulierb);
            avwaor.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            avwaor.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            avwaor.BorderColor = System.Drawing.Color.Orange;
            avwaor.Enabled = false;
            panadmincontenttop.Controls.Add(avwaor);

            TextBox avware = new TextBox();
            avware.ID = "avware";
            avware.Width = Unit.Pixel(formulierb);
            avware.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            avware.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            avware.BorderColor = System.Drawing.Color.Red;
            avware.Enabled = false;
            panadmincontenttop.Controls.Add(avware);

            add_breaks(panadmincontenttop, 1);

            Literal formex22 = new Literal();
            formex22.Text = "</span>";
            panadmincontenttop.Controls.Add(formex22);

            Label lab1518 = new Label();
            lab1518.Text = get_tekst(382);
            lab1518.ID = "lab1518";
            lab1518.Width = Unit.Pixel(formulieradjustlength);
            lab1518.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(lab1518);

            // The service level row sits outside all of the formex spans.
            TextBox sele = new TextBox();
            sele.ID = "sele";
            sele.Width = Unit.Pixel(formulierc);
            sele.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            sele.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            if (recordid > 0 && servicelevel_parameter != -9999)
            {
                sele.Text = Convert.ToString(servicelevel_parameter);
            }
            sele.Attributes.Add("onkeyup", string.Format("return check_all_formulae(4);"));
            panadmincontenttop.Controls.Add(sele);

            TextBox selegr = new TextBox();
            selegr.ID = "selegr";
            selegr.Width = Unit.Pixel(formulierb);
            selegr.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            selegr.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            selegr.BorderColor = System.Drawing.Color.Green;
            selegr.Enabled = false;
            panadmincontenttop.Controls.Add(selegr);

            TextBox seleor = new TextBox();
            seleor.ID = "seleor";
            seleor.Width = Unit.Pixel(formulierb);
            seleor.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            seleor.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            seleor.BorderColor = System.Drawing.Color.Orange;
            seleor.Enabled = false;
            panadmincontenttop.Controls.Add(seleor);

            TextBox selere = new TextBox();
            selere.ID = "selere";
            selere.Width = Unit.Pixel(formulierb);
            selere.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            selere.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            selere.BorderColor = System.Drawing.Color.Red;
            selere.Enabled = false;
            panadmincontenttop.Controls.Add(selere);

            // The element id written into the markup is formex22, even though this variable is
            // named formex23. The id is what the browser sees, so only the id matters to markup
            // lookups.
            Literal formex23 = new Literal();
            formex23.Text = "<span id=\"formex22\">";
            panadmincontenttop.Controls.Add(formex23);

            Label lab1519 = new Label();
            lab1519.Text = get_tekst(383);
            lab1519.ID = "lab1519";
            lab1519.Width = Unit.Pixel(formulieradjustlength);
            lab1519.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            lab1519.Style.Add(HtmlTextWriterStyle.MarginLeft, "60px");
            panadmincontenttop.Controls.Add(lab1519);

            // Missed is the last metric and is the only row inside the formex22 span; formex24
            // closes that span.
            TextBox missed = new TextBox();
            missed.ID = "missed";
            missed.Width = Unit.Pixel(formulierc);
            missed.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            missed.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            if (recordid > 0 && missed_parameter != -9999)
            {
                missed.Text = Convert.ToString(missed_parameter);
            }
            missed.Attributes.Add("onkeyup", string.Format("return check_all_formulae(5);"));
            panadmincontenttop.Controls.Add(missed);

            TextBox missedgr = new TextBox();
            missedgr.ID = "missedgr";
            missedgr.Width = Unit.Pixel(formulierb);
            missedgr.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            missedgr.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            missedgr.BorderColor = System.Drawing.Color.Green;
            missedgr.Enabled = false;
            panadmincontenttop.Controls.Add(missedgr);

            TextBox missedor = new TextBox();
            missedor.ID = "missedor";
            missedor.Width = Unit.Pixel(formulierb);
            missedor.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            missedor.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            missedor.BorderColor = System.Drawing.Color.Orange;
            missedor.Enabled = false;
            panadmincontenttop.Controls.Add(missedor);

            TextBox missedre = new TextBox();
            missedre.ID = "missedre";
            missedre.Width = Unit.Pixel(formulierb);
            missedre.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            missedre.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            missedre.BorderColor = System.Drawing.Color.Red;
            missedre.Enabled = false;
            panadmincontenttop.Controls.Add(missedre);

            add_breaks(panadmincontenttop, 1);

            Literal formex24 = new Literal();
            formex24.Text = "</span>";
            panadmincontenttop.Controls.Add(formex24);

            // Opens a div with the id userinfosection that holds only the no_userdetails check
            // box.
            Literal userinfosectiona = new Literal();
            userinfosectiona.Text = "<div ID=\"userinfosection\">";
            panadmincontenttop.Controls.Add(userinfosectiona);

            add_breaks(panadmincontenttop, 1);

            Label lab591w = new Label();
            lab591w.Text = get_tekst(625);
            lab591w.ID = "lab591w";
            lab591w.Width = Unit.Pixel(formulieradjustlength);
            panadmincontenttop.Controls.Add(lab591w);

            CheckBox no_userdetails_ = new CheckBox();
            no_userdetails_.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            no_userdetails_.Text = "";
            no_userdetails_.ID = "no_userdetails";
            // Checked comes from the stored bit; a new wallboard starts unchecked.
            no_userdetails_.Checked = no_userdetails;
            panadmincontenttop.Controls.Add(no_userdetails_);

            Literal userinfosectionb = new Literal();
            userinfosectionb.Text = "</div>";
            panadmincontenttop.Controls.Add(userinfosectionb);

            add_breaks(panadmincontenttop, 3);

            // create_doublepanel is called with 9 and the same recordid; the second call with 109
            // is wrapped in the wallusersection div below.
            create_doublepanel(panadmincontenttop, 9, recordid);

            Literal wallusersectiona = new Literal();
            wallusersectiona.Text = "<div ID=\"wallusersection\">";
            panadmincontenttop.Controls.Add(wallusersectiona);

            add_breaks(panadmincontenttop, 3);

            create_doublepanel(panadmincontenttop, 109, recordid);

            Literal wallusersectionb = new Literal();
            wallusersectionb.Text = "</div>";
            panadmincontenttop.Controls.Add(wallusersectionb);

            // Marks the point where the fixed part of the form is complete and the per-queue part
            // begins.
            poz = 10000;

            // Opens the formulasection div. It is closed after the queue loop even when the queue
            // query fails, because the inner catch does not let the exception leave the block.
            Literal formulasectiona = new Literal();
            formulasectiona.Text = "<div ID=\"formulasection\">";
            panadmincontenttop.Controls.Add(formulasectiona);

            // Declared outside the loop, so a row with a NULL id or name keeps the value from the
            // previous row.
            string queuename = string.Empty;
            int queueid = 0;

            // Any failure while loading or building the queue blocks is discarded without logging.
            // The queue blocks already added stay in the panel and the page continues with the
            // closing div and the startup scripts.
            try
            {
                using (SqlConnection cnlogging = new SqlConnection(conn))
                {
                    cnlogging.Open();
                    // The left join lists every queue, ordered by name. When the queue has no
                    // svg_ta_wallboardqueues row for this wallboard, the threshold columns come
                    // back NULL and the queue is shown with empty boxes.
                    sel = "SELECT [svg_ta_queuenames].[queuenameid], [svg_ta_queuenames].[queuename], [svg_ta_wallboardqueues].[waiting_parameter], [svg_ta_wallboardqueues].[agentsbusy_parameter],[svg_ta_wallboardqueues].[agentsavailable_parameter],[svg_ta_wallboardqueues].[avgwaitingtime_parameter],[svg_ta_wallboardqueues].[servicelevel_parameter],[svg_ta_wallboardqueues].[missed_parameter] , [svg_ta_queuenames].[active] FROM [dbo].[svg_ta_queuenames] left join [dbo].[svg_ta_wallboardqueues] on  [svg_ta_queuenames].[queuenameid] = [svg_ta_wallboardqueues].[queuenameid] and  [svg_ta_wallboardqueues].[wallboardid] = @wallboardid   order by queuename";

                    using (SqlCommand cmd = new SqlCommand(sel, cnlogging))
                    {
                        poz = 1034;
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.AddWithValue("@wallboardid", recordid);
                        reader = cmd.ExecuteReader();
                        poz = 2000;

                        // The first Read is used as the "has rows" test and the do-while processes
                        // that row first. With no queues, no block is built and the reader is left
                        // for the connection's disposal.
                        if (reader.Read())
                        {
                            int formele_waitingparameter = 0;
                            int formele_agentsbusyparameter = 0;
                            int formele_agentsavailableparameter = 0;
                            int formele_avgwaitingtimeparameter = 0;
                            int formele_servicelevelparameter = 0;
                            int formele_missedparameter = 0;

                            // A NULL active column counts as active; only an explicit false hides
                            // the queue.
                            bool showark = true;
                            do
                            {
                                showark = true;
                                if (!reader.IsDBNull(8))
                                {
                                    if (!reader.GetBoolean(8))
                                    {
                                        showark = false;
                                    }
                                }

                                if (showark)
                                {
                                    if (!reader.IsDBNull(0)) queueid = reader.GetInt32(0);
                                    if (!reader.IsDBNull(1)) queuename = reader.GetString(1);
                                    // Unlike the global section, a NULL threshold here becomes
                                    // -9999, so the box below stays empty rather than showing 0.
                                    if (!reader.IsDBNull(2)) formele_waitingparameter = reader.GetInt32(2); else formele_waitingparameter = -9999;
                                    if (!reader.IsDBNull(3)) formele_agentsbusyparameter = reader.GetInt32(3); else formele_agentsbusyparameter = -9999;
                                    if (!reader.IsDBNull(4)) formele_agentsavailableparameter = reader.GetInt32(4); else formele_agentsavailableparameter = -9999;
                                    if (!reader.IsDBNull(5)) formele_avgwaitingtimeparameter = reader.GetInt32(5); else formele_avgwaitingtimeparameter = -9999;
                                    if (!reader.IsDBNull(6)) formele_servicelevelparameter = reader.GetInt32(6); else formele_servicelevelparameter = -9999;
                                    if (!reader.IsDBNull(7)) formele_missedparameter = reader.GetInt32(7); else formele_missedparameter = -9999;

                                    Literal formelsubsectiona = new Literal();
                                    // Each queue gets a div with the id formulasub_ plus its queue
                                    // id, for example formulasub_12 for queue 12.
                                    formelsubsectiona.Text = "<div ID=\"formulasub_" + Convert.ToString(queueid) + "\">";
                                    panadmincontenttop.Controls.Add(formelsubsectiona);

                                    add_breaks(panadmincontenttop, 2);

                                    Label lab1513_ = new Label();
                                    // Heading of the queue block: text 377 followed by the queue
                                    // name in parentheses.
                                    lab1513_.Text = get_tekst(377) + " (" + queuename + ")";
                                    lab1513_.ID = "lab1513_" + Convert.ToString(queueid);
                                    lab1513_.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                                    panadmincontenttop.Controls.Add(lab1513_);

                                    add_breaks(panadmincontenttop, 2);

                                    Label lab151_ = new Label();
                                    lab151_.Text = get_tekst(378);
                                    lab151_.ID = "lab151_" + Convert.ToString(queueid);
                                    lab151_.Width = Unit.Pixel(formulieradjustlength);
                                    lab151_.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                                    panadmincontenttop.Controls.Add(lab151_);

                                    TextBox waiting_ = new TextBox();
                                    // The per-queue IDs are the field name plus an underscore plus
                                    // the queue id. save_wallboard_subsettings builds the same
                                    // names from row[0], so that value must be the queue id.
                                    waiting_.ID = "waiting_" + Convert.ToString(queueid);
                                    waiting_.Width = Unit.Pixel(formulierc);
                                    waiting_.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    waiting_.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                                    // For queue 12 the attribute reads "return
                                    // check_all_subformulae(0,12);". The first argument uses the
                                    // same metric order as check_all_formulae.
                                    waiting_.Attributes.Add("onkeyup", string.Format("return check_all_subformulae(0,{0});", queueid));
                                    // Boxes are filled only in edit mode, and only for values
                                    // other than -9999.
                                    if (recordid > 0 && formele_waitingparameter != -9999)
                                    {
                                        waiting_.Text = Convert.ToString(formele_waitingparameter);
                                    }
                                    panadmincontenttop.Controls.Add(waiting_);

                                    TextBox waitinggr_ = new TextBox();
                                    waitinggr_.ID = "waitinggr_" + Convert.ToString(queueid);
                                    waitinggr_.Width = Unit.Pixel(formulierb);
                                    waitinggr_.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    waitinggr_.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
                                    waitinggr_.BorderColor = System.Drawing.Color.Green;
                                    waitinggr_.Enabled = false;
                                    panadmincontenttop.Controls.Add(waitinggr_);

                                    TextBox waitingor_ = new TextBox();
                                    waitingor_.ID = "waitingor_" + Convert.ToString(queueid);
                                    waitingor_.Width = Unit.Pixel(formulierb);
                                    waitingor_.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    waitingor_.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
                                    waitingor_.BorderColor = System.Drawing.Color.Orange;
                                    waitingor_.Enabled = false;
                                    panadmincontenttop.Controls.Add(waitingor_);

                                    TextBox waitingre_ = new TextBox();
                                    waitingre_.ID = "waitingre_" + Convert.ToString(queueid);
                                    waitingre_.Width = Unit.Pixel(formulierb);
                                    waitingre_.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    waitingre_.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
                                    waitingre_.BorderColor = System.Drawing.Color.Red;
                                    waitingre_.Enabled = false;
                                    panadmincontenttop.Controls.Add(waitingre_);

                                    // The agents busy and agents available rows of each queue are
                                    // wrapped in a div with the class "unseen"; the div is closed
                                    // at formex2queue.
                                    Literal formexqueue = new Literal();
                                    formexqueue.Text = "<div class=\"unseen\">";
                                    panadmincontenttop.Controls.Add(formexqueue);

                                    Label lab1515_ = new Label();
                                    lab1515_.Text = get_tekst(379);
                                    lab1515_.ID = "lab1515_" + Convert.ToString(queueid);
                                    lab1515_.Width = Unit.Pixel(formulieradjustlength);
                                    lab1515_.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                                    lab1515_.Style.Add(HtmlTextWriterStyle.MarginLeft, "60px");
                                    panadmincontenttop.Controls.Add(lab1515_);

                                    TextBox agentsbusy_ = new TextBox();
                                    agentsbusy_.ID = "agentsbusy_" + Convert.ToString(queueid);
                                    agentsbusy_.Width = Unit.Pixel(formulierc);
                                    agentsbusy_.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    agentsbusy_.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                                    if (recordid > 0 && formele_agentsbusyparameter != -9999)
                                    {
                                        agentsbusy_.Text = Convert.ToString(formele_agentsbusyparameter);
                                    }
                                    agentsbusy_.Attributes.Add("onkeyup", string.Format("return check_all_subformulae(1,{0});", queueid));
                                    panadmincontenttop.Controls.Add(agentsbusy_);

                                    TextBox agentsbusygr_ = new TextBox();
                                    agentsbusygr_.ID = "agentsbusygr_" + Convert.ToString(queueid);
                                    agentsbusygr_.Width = Unit.Pixel(formulierb);
                                    agentsbusygr_.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    agentsbusygr_.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
                                    agentsbusygr_.BorderColor = System.Drawing.Color.Green;
                                    agentsbusygr_.Enabled = false;
                                    panadmincontenttop.Controls.Add(agentsbusygr_);

                                    TextBox agentsbusyor_ = new TextBox();
                                    agentsbusyor_.ID = "agentsbusyor_" + Convert.ToString(queueid);
                                    agentsbusyor_.Width = Unit.Pixel(formulierb);
                                    agentsbusyor_.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    agentsbusyor_.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
                                    agentsbusyor_.BorderColor = System.Drawing.Color.Orange;
                                    agentsbusyor_.Enabled = false;
                                    panadmincontenttop.Controls.Add(agentsbusyor_);

                                    TextBox agentsbusyre_ = new TextBox();
                                    agentsbusyre_.ID = "agentsbusyre_" + Convert.ToString(queueid);
                                    agentsbusyre_.Width = Unit.Pixel(formulierb);
                                    agentsbusyre_.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    agentsbusyre_.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
                                    agentsbusyre_.BorderColor = System.Drawing.Color.Red;
                                    agentsbusyre_.Enabled = false;
                                    panadmincontenttop.Controls.Add(agentsbusyre_);

                                    add_breaks(panadmincontenttop, 1);

                                    Label lab1516_ = new Label();
                                    lab1516_.Text = get_tekst(380);
                                    lab1516_.ID = "lab1516_" + Convert.ToString(queueid);
                                    lab1516_.Width = Unit.Pixel(formulieradjustlength);
                                    lab1516_.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                                    panadmincontenttop.Controls.Add(lab1516_);

                                    TextBox agav_ = new TextBox();
                                    agav_.ID = "agav_" + Convert.ToString(queueid);
                                    agav_.Width = Unit.Pixel(formulierc);
                                    agav_.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    agav_.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                                    if (recordid > 0 && formele_agentsavailableparameter != -9999)
                                    {
                                        agav_.Text = Convert.ToString(formele_agentsavailableparameter);
                                    }
                                    agav_.Attributes.Add("onkeyup", string.Format("return check_all_subformulae(2,{0});", queueid));
                                    panadmincontenttop.Controls.Add(agav_);

                                    TextBox agavgr_ = new TextBox();
                                    agavgr_.ID = "agavgr_" + Convert.ToString(queueid);
                                    agavgr_.Width = Unit.Pixel(formulierb);
                                    agavgr_.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    agavgr_.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
                                    agavgr_.BorderColor = System.Drawing.Color.Green;
                                    agavgr_.Enabled = false;
                                    panadmincontenttop.Controls.Add(agavgr_);

                                    TextBox agavor_ = new TextBox();
                                    agavor_.ID = "agavor_" + Convert.ToString(queueid);
                                    agavor_.Width = Unit.Pixel(formulierb);
                                    agavor_.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    agavor_.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
                                    agavor_.BorderColor = System.Drawing.Color.Orange;
                                    agavor_.Enabled = false;
                                    panadmincontenttop.Controls.Add(agavor_);

                                    TextBox agavre_ = new TextBox();
                                    agavre_.ID = "agavre_" + Convert.ToString(queueid);
                                    agavre_.Width = Unit.Pixel(formulierb);
                                    agavre_.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    agavre_.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
                                    agavre_.BorderColor = System.Drawing.Color.Red;
                                    agavre_.Enabled = false;
                                    panadmincontenttop.Controls.Add(agavre_);

                                    Literal formex2queue = new Literal();
                                    formex2queue.Text = "</div>";
                                    panadmincontenttop.Controls.Add(formex2queue);

                                    Label lab1517_ = new Label();
                                    lab1517_.Text = get_tekst(381);
                                    lab1517_.ID = "lab1517_" + Convert.ToString(queueid);
                                    lab1517_.Width = Unit.Pixel(formulieradjustlength);
                                    lab1517_.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                                    lab1517_.Style.Add(HtmlTextWriterStyle.MarginLeft, "60px");
                                    panadmincontenttop.Controls.Add(lab1517_);

                                    TextBox avwa_ = new TextBox();
                                    avwa_.ID = "avwa_" + Convert.ToString(queueid);
                                    avwa_.Width = Unit.Pixel(formulierc);
                                    avwa_.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    avwa_.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                                    if (recordid > 0 && formele_avgwaitingtimeparameter != -9999)
                                    {
                                        avwa_.Text = Convert.ToString(formele_avgwaitingtimeparameter);
                                    }
                                    avwa_.Attributes.Add("onkeyup", string.Format("return check_all_subformulae(3,{0});", queueid));
                                    panadmincontenttop.Controls.Add(avwa_);

                                    TextBox avwagr_ = new TextBox();
                                    avwagr_.ID = "avwagr_" + Convert.ToString(queueid);
                                    avwagr_.Width = Unit.Pixel(formulierb);
                                    avwagr_.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    avwagr_.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
                                    avwagr_.BorderColor = System.Drawing.Color.Green;
                                    avwagr_.Enabled = false;
                                    panadmincontenttop.Controls.Add(avwagr_);

                                    TextBox avwaor_ = new TextBox();
                                    avwaor_.ID = "avwaor_" + Convert.ToString(queueid);
                                    avwaor_.Width = Unit.Pixel(formulierb);
                                    avwaor_.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    avwaor_.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
                                    avwaor_.BorderColor = System.Drawing.Color.Orange;
                                    avwaor_.Enabled = false;
                                    panadmincontenttop.Controls.Add(avwaor_);

                                    TextBox avware_ = new TextBox();
                                    avware_.ID = "avware_" + Convert.ToString(queueid);
                                    avware_.Width = Unit.Pixel(formulierb);
                                    avware_.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    avware_.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
                                    avware_.BorderColor = System.Drawing.Color.Red;
                                    avware_.Enabled = false;
                                    panadmincontenttop.Controls.Add(avware_);

                                    add_breaks(panadmincontenttop, 1);

                                    Label lab1518_ = new Label();
                                    lab1518_.Text = get_tekst(382);
                                    lab1518_.ID = "lab1518_" + Convert.ToString(queueid);
                                    lab1518_.Width = Unit.Pixel(formulieradjustlength);
                                    lab1518_.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                                    panadmincontenttop.Controls.Add(lab1518_);

                                    TextBox sele_ = new TextBox();
                                    sele_.ID = "sele_" + Convert.ToString(queueid);
                                    sele_.Width = Unit.Pixel(formulierc);
                                    sele_.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    sele_.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                                    if (recordid > 0 && formele_servicelevelparameter != -9999)
                                    {
                                        sele_.Text = Convert.ToString(formele_servicelevelparameter);
                                    }
                                    sele_.Attributes.Add("onkeyup", string.Format("return check_all_subformulae(4,{0});", queueid));
                                    panadmincontenttop.Controls.Add(sele_);

                                    TextBox selegr_ = new TextBox();
                                    selegr_.ID = "selegr_" + Convert.ToString(queueid);
                                    selegr_.Width = Unit.Pixel(formulierb);
                                    selegr_.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    selegr_.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
                                    selegr_.BorderColor = System.Drawing.Color.Green;
                                    selegr_.Enabled = false;
                                    panadmincontenttop.Controls.Add(selegr_);

                                    TextBox seleor_ = new TextBox();
                                    seleor_.ID = "seleor_" + Convert.ToString(queueid);
                                    seleor_.Width = Unit.Pixel(formulierb);
                                    seleor_.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    seleor_.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
                                    seleor_.BorderColor = System.Drawing.Color.Orange;
                                    seleor_.Enabled = false;
                                    panadmincontenttop.Controls.Add(seleor_);

                                    TextBox selere_ = new TextBox();
                                    selere_.ID = "selere_" + Convert.ToString(queueid);
                                    selere_.Width = Unit.Pixel(formulierb);
                                    selere_.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    selere_.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
                                    selere_.BorderColor = System.Drawing.Color.Red;
                                    selere_.Enabled = false;
                                    panadmincontenttop.Controls.Add(selere_);

                                    Label lab1519_ = new Label();
                                    lab1519_.Text = get_tekst(383);
                                    lab1519_.ID = "lab1519_" + Convert.ToString(queueid);
                                    lab1519_.Width = Unit.Pixel(formulieradjustlength);
                                    lab1519_.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                                    lab1519_.Style.Add(HtmlTextWriterStyle.MarginLeft, "60px");
                                    panadmincontenttop.Controls.Add(lab1519_);

                                    TextBox missed_ = new TextBox();
                                    missed_.ID = "missed_" + Convert.ToString(queueid);
                                    missed_.Width = Unit.Pixel(formulierc);
                                    missed_.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    missed_.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                                    if (recordid > 0 && formele_missedparameter != -9999)
                                    {
                                        missed_.Text = Convert.ToString(formele_missedparameter);
                                    }
                                    missed_.Attributes.Add("onkeyup", string.Format("return check_all_subformulae(5,{0});", queueid));
                                    panadmincontenttop.Controls.Add(missed_);

                                    TextBox missedgr_ = new TextBox();
                                    missedgr_.ID = "missedgr_" + Convert.ToString(queueid);
                                    missedgr_.Width = Unit.Pixel(formulierb);
                                    missedgr_.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    missedgr_.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
                                    missedgr_.BorderColor = System.Drawing.Color.Green;
                                    missedgr_.Enabled = false;
                                    panadmincontenttop.Controls.Add(missedgr_);


                                    TextBox missedor_ = new TextBox();
                                    missedor_.ID = "missedor_" + Convert.ToString(queueid);
                                    missedor_.Width = Unit.Pixel(formulierb);
                                    missedor_.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    missedor_.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
                                    missedor_.BorderColor = System.Drawing.Color.Orange;
                                    missedor_.Enabled = false;
                                    panadmincontenttop.Controls.Add(missedor_);

                                    TextBox missedre_ = new TextBox();
                                    missedre_.ID = "missedre_" + Convert.ToString(queueid);
                                    missedre_.Width = Unit.Pixel(formulierb);
                                    missedre_.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    missedre_.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
                                    missedre_.BorderColor = System.Drawing.Color.Red;
                                    missedre_.Enabled = false;
                                    panadmincontenttop.Controls.Add(missedre_);

                                    add_breaks(panadmincontenttop, 2);

                                    // The "apply to all" check box for this queue. Text 437 has
                                    // [queuename] replaced, and save_wallboard_subsettings sends
                                    // the flag 1 only when the posted value equals "1".
                                    CheckBox changeall_ = new CheckBox();
                                    changeall_.ID = "changeall_" + Convert.ToString(queueid);
                                    changeall_.Text = get_tekst(437).Replace("[queuename]", queuename);
                                    panadmincontenttop.Controls.Add(changeall_);

                                    add_breaks(panadmincontenttop, 1);

                                    Literal formelsubsectionb = new Literal();
                                    formelsubsectionb.Text = "</div>";
                                    panadmincontenttop.Controls.Add(formelsubsectionb);


                                }
                            }
                            while (reader.Read());
                            // Closed only after all rows have been processed; the connection is
                            // disposed at the end of the using block.
                            reader.Close();
                        }
                    }
                }
            }
            catch (Exception) { }



            // Closes formulasection whether or not the queue part succeeded.
            Literal formelsectionb = new Literal();
            formelsectionb.Text = "</div>";
            panadmincontenttop.Controls.Add(formelsectionb);

            // Registered as a startup script, so check_all_formulae(-1) runs in the browser after
            // the form is rendered. The type argument and the key together identify the script,
            // and a second registration with the same pair is ignored.
            string cScriptLength = string.Format("check_all_formulae(-1);");
            ScriptManager.RegisterStartupScript(this.Page, typeof(StringArrayConverter), "clientScriptLength", cScriptLength, true);

            // Registered after the formula check. It calls make_formulae_visible(1,0), with
            // arguments different from the (0,1) used by the wallboard type drop-down.
            string formhide = string.Format("make_formulae_visible(1,0);");
            ScriptManager.RegisterStartupScript(this.Page, typeof(ulong), "formulae_vis", formhide, true);
        }
        catch (Exception e0)
        {
            // The log line carries poz. For example, 1034 means the failure came after the config
            // command was created but before its reader returned, and 10000 means it came after
            // the fixed part of the form was complete.
            VGglobal.global_log_to_file("admin", string.Format("eoor in edit wallboard on pos: {0} error: {1}", poz, e0.Message), 223, 0);
        }
    }

    // Saves the settings create_edit_wallboard shows into svg_ta_wallboardconfigurations; returns the wallboard id (new: inserted)
    private int save_wallboard_vars(int wallboardid)
    {
        // Declared outside the try so that the catch can log the statement that failed.
        string sql = string.Empty;
        // Uses the same control IDs that create_edit_wallboard assigned; the value is used as
        // posted, without trimming.
        string name = form_value("namewallboard");
        string refresh = form_value("refresh");
        int number;
        VGglobal.global_log_to_file("admin", string.Format("save_wallboard_vars for wallboardid {0}", wallboardid), 9235, 4);
        try
        {
            // Validation happens before any database work, and the method returns -1 when either
            // name is missing. A name made only of spaces is not empty and passes.
            if (name == null || name.Length == 0 || (form_value("displayname") ?? string.Empty).Length == 0)
            {
                create_adminerrormessage(get_tekst(name == null || name.Length == 0 ? 384 : 385));     // name / display name cannot be empty
                return -1;
            }
            // An id below 1 inserts a new row, matching create_edit_wallboard, which treats ids of
            // 0 and below as new.
            if (wallboardid < 1)
                sql = "insert into svg_ta_wallboardconfigurations ([wallboardname], [displayname], [design], [language], [refreshinseconds], [waiting_parameter], [agentsbusy_parameter], [agentsavailable_parameter], [avgwaitingtime_parameter], [servicelevel_parameter], [missed_parameter], [wallboardtype], [authorisation], [no_userdetails]) " +
                    "values (@wallboardname, @displayname, @design, @language, @refreshinseconds, @waiting, @agentsbusy, @agav, @avwa, @sele, @missed, @wallboardtype, @authorisation, @no_userdetails)";
            else
                sql = "update svg_ta_wallboardconfigurations set [wallboardname] = @wallboardname, [displayname] = @displayname, [design] = @design, [language] = @language, [refreshinseconds] = @refreshinseconds, [waiting_parameter] = @waiting, [agentsbusy_parameter] = @agentsbusy, " +
                    "[agentsavailable_parameter] = @agav, [avgwaitingtime_parameter] = @avwa, [servicelevel_parameter] = @sele, [missed_parameter] = @missed, [wallboardtype] = @wallboardtype, [authorisation] = @authorisation, [no_userdetails] = @no_userdetails where [wallboardid] = @wallboardid";
            // Logs the SQL text only; the parameter values are not part of it.
            VGglobal.global_log_to_file("admin", sql, 9236, 4);
            using (SqlConnection con = new SqlConnection(VGglobal.get_registry_generalconnectionstring("admin")))
            {
                con.Open();
                using (SqlCommand cmd = new SqlCommand(sql, con))
                {
                    cmd.Parameters.AddWithValue("@wallboardname", name);
                    // The display name uses the same empty-string fallback as the validation
                    // above.
                    cmd.Parameters.AddWithValue("@displayname", form_value("displayname") ?? string.Empty);
                    // Empty or non-numeric input stores 5: "abc" gives 5, while "0" gives 0.
                    cmd.Parameters.AddWithValue("@refreshinseconds", int.TryParse(refresh, out number) ? number : 5);
                    // Each name is at once the form field, the SQL parameter and, minus the @, the
                    // control ID. Renaming one breaks the match. Values that do not parse become
                    // 0, which for no_userdetails applies to any posted value that is not a
                    // number.
                    foreach (string field in new string[] { "design", "language", "wallboardtype", "authorisation", "no_userdetails" })
                        cmd.Parameters.AddWithValue("@" + field, int.TryParse(form_value(field), out number) ? number : 0);
                    // A threshold box left empty is stored as -9999, which create_edit_wallboard
                    // shows as an empty box again. For example, "" gives -9999 and "30" gives 30.
                    foreach (string field in new string[] { "waiting", "agentsbusy", "agav", "avwa", "sele", "missed" })
                        cmd.Parameters.AddWithValue("@" + field, int.TryParse(form_value(field), out number) ? number : -9999);
                    // Added for both statements, but only the update text uses @wallboardid.
                    cmd.Parameters.AddWithValue("@wallboardid", wallboardid);
                    // An update whose id matches no row changes nothing, and the method still
                    // returns that id.
                    cmd.ExecuteNonQuery();
                }
                if (wallboardid < 1)
                {
                    // @@IDENTITY returns the last identity value produced in this session, so it
                    // must run on the same open connection right after the insert. This is why it
                    // sits inside the same using block.
                    using (SqlCommand cmd = new SqlCommand("SELECT CAST(@@IDENTITY AS INT)", con))
                        wallboardid = Convert.ToInt32(cmd.ExecuteScalar());
                }
            }
        }
        catch (Exception ex)
        {
            // The logged id is the new one when the failure came after it was read. Callers
            // receive -1 in every failure case.
            VGglobal.global_log_to_file("admin", string.Format("Error in save_wallboard_vars for wallboardid {0}: {1} executing {2}", wallboardid, ex.Message, sql), 9237, 0);
            return -1;
        }
        return wallboardid;
    }

    // The thresholds of each queue on the wallboard (waiting_<queue> ...), for this wallboard or, "apply to all", every wallboard of the queue
    private void save_wallboard_subsettings(int wallboardid)
    {
        // Iterates the rows that get_doublepanel_rows returns for the wallboards admin type; a
        // null result is treated as an empty list. Queues that are not in those rows are not
        // written.
        foreach (int[] row in get_doublepanel_rows((int)VGglobal.vgadmintypes.adminwallboards_vg) ?? new System.Collections.Generic.List<int[]>())
        {
            // Slots 0 to 5 follow the field order below, which is also the metric index passed to
            // check_all_subformulae.
            int[] thresholds = new int[6];
            int i = 0;
            foreach (string field in new string[] { "waiting", "agentsbusy", "agav", "avwa", "sele", "missed" })
            {
                // Reads the per-queue box, for example waiting_12 for queue 12, as created in
                // create_edit_wallboard.
                string value = form_value(field + "_" + Convert.ToString(row[0]));
                // An empty or non-numeric box gives -9999, for example "" becomes -9999 and "45"
                // becomes 45, which is the same rule as the global thresholds.
                thresholds[i++] = int.TryParse(value, out int number) ? number : -9999;
            }
            // Passes the wallboard id, the queue id and the six thresholds in slot order. The last
            // argument is 1 only when the posted changeall_ value for that queue is exactly "1".
            update_wallboard_subsettings(wallboardid, row[0], thresholds[0], thresholds[1], thresholds[2], thresholds[3], thresholds[4], thresholds[5],
                form_value("changeall_" + Convert.ToString(row[0])) == "1" ? 1 : 0);
        }
    }
}
