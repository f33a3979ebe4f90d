/*
 * Builds each page of a seven-step setup wizard inside UpdatePanel1 and handles some of the
 * postbacks those pages raise. create_wizard_part first reads license counters through
 * get_licenses_loc. It then moves steps 5 and 6 to a neighbouring step when swyxused is false.
 * Next it assembles one panel holding a heading, a seven-link progress row, three navigation
 * buttons, an error label and the content of the chosen step. Navigation mostly runs through
 * client script calls (func, bfunc, thisfunc), but steps 3 to 6 also wire server Click handlers,
 * and Backwizard, on leaving step 4, saves through savequeueuserwizard and arms Timer1 with a
 * marker in HiddenFieldfunction. add_users_from_swyx builds the queue, skin and after-call
 * selectors that step 4 and mode 11 share, and Daily_CheckedChanged ties seven weekday checkboxes
 * to one switch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Security.Principal;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing;
using System.Data.SqlClient;
using static VGglobal;

public partial class adminvg : Page
{
    /// <summary>
    /// Renders wizard step wizardpart, numbered 1 to 7; directionright only matters when steps 5
    /// and 6 are skipped, where it picks the step that replaces them. Both stages are wrapped in
    /// catch blocks that log the message, so an exception leaves whatever controls were already
    /// added and the page still renders.
    /// </summary>
    protected void create_wizard_part(int wizardpart, bool directionright)
    {
        int a;
        bool swyxused = false;
        int check_found_visualgroups = 0;
        int uhistoryentrys = 0;
        int default_amount_in_vgserverini = 100;
        int min_amount_in_vgserverini = 0;
        int try_amount_active_queues = 0;
        int try_amount_active_users = 0;
        // The call fills swyxused, both try_amount counters, check_found_visualgroups and
        // uhistoryentrys through ref. The starting values above are what remains for any counter
        // it does not set.
        get_licenses_loc(3, -1, ref swyxused, ref try_amount_active_queues, ref try_amount_active_users, ref check_found_visualgroups, ref uhistoryentrys, 3);

        // Takes the larger of the two try counts, so queues 3 and users 5 give 5; equal counts
        // give that same number either way.
        if (try_amount_active_queues > try_amount_active_users)
        {
            min_amount_in_vgserverini = try_amount_active_queues;
        }
        else
        {
            min_amount_in_vgserverini = try_amount_active_users;
        }

        try
        {

            // Only step 5 refreshes group member status before building. A failure there is logged
            // under its own code, 10076, and building still continues.
            if (wizardpart == 5)
            {
                check_groupmembers_VisualGroups_Status("admin", false, 0, -1, -1, -1, -1);
            }
        }
        catch (Exception e1)
        {
            global_log_to_file("admin", String.Format("{1}Error in creating wizard check_groupmembers_VisualGroups_Status {0}", e1.Message, default_amount_in_vgserverini), 10076, 4);
        }
        try
        {
            // Steps 5 and 6 are shown only when swyxused is true. Otherwise forward movement jumps
            // to 7 and backward movement to 4, and every later check in this method uses the
            // replaced number.
            if ((wizardpart == 5) || (wizardpart == 6))
            {
                if (!swyxused)
                {
                    if (directionright)
                        wizardpart = 7;
                    else
                        wizardpart = 4;
                }
            }
            global_log_to_file("admin", String.Format("starting the wizard part for {0}", wizardpart), 8888, 4);
            // The panel ID carries the step number, for example pan00_3, so each step's panel gets
            // its own ID.
            Panel pan0 = new Panel();
            pan0.CssClass = "wizardpanel";
            pan0.HorizontalAlign = HorizontalAlign.Left;
            pan0.ID = String.Format("pan00_{0}", wizardpart);
            Label lab10 = new Label();
            lab10.Text = String.Format("<h1>{0}</h1>", get_tekst(7));
            lab10.ID = "lab10";
            lab10.Height = 50;
            lab10.Style.Add(HtmlTextWriterStyle.MarginTop, "32px");
            lab10.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            lab10.Style.Add(HtmlTextWriterStyle.MarginRight, "32px");
            pan0.Controls.Add(lab10);
            Literal litnew02 = new Literal();
            litnew02.Text = "<br />";
            pan0.Controls.Add(litnew02);
            Table tablewiz0 = new Table();
            tablewiz0.ID = String.Format("tablewiz{0}", wizardpart);
            tablewiz0.Style.Add("table-layout", "fixed");
            tablewiz0.Style.Add("cellpadding", "0");
            TableRow tableRow0 = new TableRow();
            // Builds the progress row: one disabled LinkButton per step with IDs lin1 to lin7,
            // each carrying an onclick that calls thisfunc with its own step number.
            for (a = 1; a <= 7; a++)
            {
                TableCell tableCell0 = new TableCell();
                LinkButton wizlin0 = new LinkButton();
                wizlin0.ID = String.Format("lin{0}", a);
                switch (a)
                {
                    case 1:
                        wizlin0.Text = get_tekst(8);
                        break;
                    case 2:
                        wizlin0.Text = get_tekst(9);
                        break;
                    case 3:
                        wizlin0.Text = get_tekst(10);
                        break;
                    case 4:
                        wizlin0.Text = get_tekst(11);
                        break;
                    case 5:
                        wizlin0.Text = get_tekst(12);
                        break;
                    case 6:
                        wizlin0.Text = get_tekst(13);
                        break;
                    case 7:
                        wizlin0.Text = get_tekst(14);
                        break;
                }
                string tablestartfunc0 = String.Format("return thisfunc({0})", a);
                wizlin0.Attributes.Add("onclick", tablestartfunc0);
                wizlin0.Enabled = false;
                tableCell0.Controls.Add(wizlin0);
                // Colour shows position relative to the current step: earlier, current and later
                // steps get three different shades. The grey rule below runs last, so it overrides
                // these for steps 5 and 6 when swyxused is false.
                if (a < wizardpart)
                {
                    tableCell0.ForeColor = System.Drawing.Color.FromArgb(172, 150, 255);
                }
                if (a == wizardpart)
                {
                    tableCell0.ForeColor = System.Drawing.Color.FromArgb(121, 23, 248);
                }
                if (a > wizardpart)
                {
                    tableCell0.ForeColor = System.Drawing.Color.FromArgb(215, 171, 255);
                }
                if ((!swyxused) && ((a == 5) || (a == 6)))
                {
                    tableCell0.ForeColor = System.Drawing.Color.FromArgb(179, 179, 179);
                }
                tableCell0.Style.Add("padding", "0");
                // Every cell but the seventh gets right padding chosen by get_language(): 38px for
                // language 0 and 57px for any other. The last cell gets none, so the row ends
                // without trailing space.
                if (a<7)
                {
                    switch (get_language())
                    {
                        case 0:
                            tableCell0.Style.Add("padding-right", "38px");
                            break;
                        default:
                            tableCell0.Style.Add("padding-right", "57px");
                            break;
                    }

                }
                else
                {
                    tableCell0.Style.Add("padding-right", "0px");
                }
                if (a == 0)
                {
                    tableCell0.Style.Add("padding-left", "35px");
                }
                else
                {
                    tableCell0.Style.Add("padding-left", "0px");
                }
                tableRow0.Cells.Add(tableCell0);
            }
            tablewiz0.Rows.Add(tableRow0);
            tablewiz0.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            pan0.Controls.Add(tablewiz0);
            Literal litalign = new Literal();
            litalign.Text = "<hr />";
            pan0.Controls.Add(litalign);
            Literal litwiz00 = new Literal();
            litwiz00.Text = "<div class=\"navbuttonsdiv\">";
            pan0.Controls.Add(litwiz00);
            // wizbut0 (ID but03_n) runs func(7) in the browser. It is rendered on every step but
            // hidden with display:none everywhere except step 1.
            Button wizbut0 = new Button();
            wizbut0.Text = get_tekst(17);
            wizbut0.ID = String.Format("but03_{0}", wizardpart);
            wizbut0.CssClass = "navbuttons";

            string wizfun02 = String.Format("return func({0});", 7);
            wizbut0.Attributes.Add("onclick", wizfun02);
            wizbut0.EnableViewState = false;
            if (wizardpart != 1)
            {
                wizbut0.Style.Add("display", "none");
            }
            pan0.Controls.Add(wizbut0);
            // wizbut2 (ID but02_n) calls bfunc with the current step in the browser. On step 4 it
            // instead posts back to Backwizard, which reads the step digit at position 6 of this
            // ID, so the six-character prefix "but02_" must keep its length. The button is hidden
            // on steps 1 and 7.
            Button wizbut2 = new Button();
            wizbut2.Text = get_tekst(16);
            wizbut2.ID = String.Format("but02_{0}", wizardpart);
            wizbut2.CssClass = "navbuttons";
            string wizfun00 = String.Format("return bfunc({0});", wizardpart);
            if (wizardpart == 4)
                wizbut2.Click += Backwizard;
            else
                wizbut2.Attributes.Add("onclick", wizfun00);
            wizbut2.EnableViewState = false;
            if ((wizardpart == 1) || (wizardpart == 7))
            {
                wizbut2.Style.Add("display", "none");
            }
            pan0.Controls.Add(wizbut2);
            Button wizbut1 = new Button();
            // On step 7 the forward button reuses the seventh progress label without its first
            // three characters, so that text must be at least three characters long or Substring
            // throws.
            if (wizardpart == 7)
            {
                wizbut1.Text = (get_tekst(14).Substring(3));
            }
            else
            {
                wizbut1.Text = get_tekst(15);
            }
            wizbut1.ID = String.Format("but01_{0}", wizardpart);
            wizbut1.CssClass = "navbuttons";
            // On steps 3, 4, 5 and 6 the forward button posts back to Nextwizard; on other steps
            // it only runs func(step) in the browser. Step 4 gets both, the server handler and the
            // client onclick added just below.
            string wizfun0 = String.Format("return func({0});", wizardpart);
            if ((wizardpart == 3) || (wizardpart == 5) || (wizardpart == 6) || (wizardpart == 4))
                wizbut1.Click += Nextwizard;
            else
                wizbut1.Attributes.Add("onclick", wizfun0);
            if (wizardpart == 4)
                wizbut1.Attributes.Add("onclick", wizfun0);
            wizbut1.EnableViewState = false;
            pan0.Controls.Add(wizbut1);
            Literal litwiz01 = new Literal();
            litwiz01.Text = "</div>";
            pan0.Controls.Add(litwiz01);
            UpdatePanel1.ContentTemplateContainer.Controls.Add(pan0);
            
            // Only step 3 shows the queue error stored in the session under wizardqueueerror. Any
            // other step removes that key, so the message lasts only while the wizard stays on
            // step 3. If the key is absent, ToString throws, and the empty catch leaves the label
            // blank.
            Label lerror = new Label();
            lerror.Text = "";
            try
            {
                if(wizardpart==3)
                {
                    if(Session["wizardqueueerror"].ToString().Length>0)
                    {
                        lerror.Text = Session["wizardqueueerror"].ToString();
                        global_log_to_file("admin", String.Format("Setting wizard error to {0}", Session["wizardqueueerror"].ToString()), 5522, 4);
                    }
                }
                else
                {
                    Session.Remove("wizardqueueerror");
                    global_log_to_file("admin", String.Format("Removing session var"), 5523, 4);
                }
            }
            catch(Exception)
            { }
            lerror.ID = "error";
            lerror.CssClass = "errormessage";
            lerror.EnableViewState = false;
            pan0.Controls.Add(lerror);
            UpdatePanel1.ContentTemplateContainer.Controls.Add(pan0);
            // Step 1 shows two text labels separated by blank lines.
            if ((wizardpart==1))
            {
                Label lab11 = new Label();
                lab11.Text = get_tekst(18);
                lab11.ID = "lab11";
                lab11.CssClass = "labelwizard";
                pan0.Controls.Add(lab11);
                Literal litnew11 = new Literal();
                litnew11.Text = "<br /> <br /> ";
                pan0.Controls.Add(litnew11);
                Label lab13 = new Label();
                lab13.Text = get_tekst(19);
                lab13.ID = "lab13";
                lab13.CssClass = "labelwizard";
                pan0.Controls.Add(lab13);
            }
            // Step 2 shows license information below two line breaks.
            if (wizardpart == 2)
            {
                add_breaks(pan0, 2);
                show_licinfo(pan0, true);
            }

            // Step 3 shows an intro label and then a queue table inside panwiz0. The header row
            // has a "#" column 40 wide and a column 400 wide; fill_queuetext_already_existing adds
            // the remaining rows.
            if (wizardpart == 3)
            {
                Label lab31 = new Label();
                lab31.Text = get_tekst(25);
                lab31.ID = "lab31";
                lab31.EnableViewState = false;
                lab31.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                lab31.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                pan0.Controls.Add(lab31);
                Literal lab32 = new Literal();
                lab32.Text = "<br /><br />";
                pan0.Controls.Add(lab32);
                Panel panwiz0 = new Panel();
                panwiz0.ID = "panwiz0";
                panwiz0.EnableViewState = false;
                panwiz0.CssClass = "wizardqueue";
                
                pan0.Controls.Add(panwiz0);
                
                Table tablequeue = new Table();
                tablequeue.ID = "tablequeue";
                tablequeue.EnableViewState = false;
                tablequeue.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                TableRow tablequeuerow = new TableRow();
                tablequeuerow.EnableViewState = false;
                TableCell tablequeuecell0 = new TableCell();
                tablequeuecell0.EnableViewState = false;
                tablequeuecell0.Text = "#";
                tablequeuecell0.Width = 40;
                tablequeuerow.Cells.Add(tablequeuecell0);
                TableCell tablequeuecell10 = new TableCell();
                tablequeuecell10.Text = get_tekst(27);
                tablequeuecell10.EnableViewState = false;
                tablequeuecell10.Width = 400;
                tablequeuerow.Cells.Add(tablequeuecell10);
                tablequeue.Rows.Add(tablequeuerow);
                // The second argument is min_amount_in_vgserverini when check_found_visualgroups
                // is 0 and 5 otherwise. For example, try counts of 3 queues and 5 users with no
                // found groups pass 5.
                fill_queuetext_already_existing(tablequeue, check_found_visualgroups == 0 ? min_amount_in_vgserverini : 5);
                panwiz0.Controls.Add(tablequeue);
                pan0.Controls.Add(panwiz0);

            }
                // Step 4 builds the user assignment controls in mode 1, which keeps the queue
                // selector visible.
                if (wizardpart == 4)
            {
                add_users_from_swyx(pan0,1);
            }
            if (wizardpart == 5)
            {
                fill_report_data(pan0);
            }
            // Step 6 builds the SMTP form, with log entries written before and after so a failure
            // inside fill_smtp_data can be placed between them.
            if (wizardpart == 6)
            {
                global_log_to_file("admin", "Going to fill_smtp_data", 3232, 4);
                fill_smtp_data(pan0);
                global_log_to_file("admin", "Ending fill_smtp_data", 3232, 4);
            }
            // Step 7 shows a closing text and, in some cases, a red notice. Both notice branches
            // use the ID lab27wizfin, but at most one of them runs.
            if (wizardpart == 7)
            {
                add_breaks(pan0,1);
                Label lab71 = new Label();
                lab71.Text = get_tekst(67);
                lab71.ID = "lab71";
                lab71.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                lab71.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                pan0.Controls.Add(lab71);
                Literal litnew7812 = new Literal();
                litnew7812.Text = "<br /> <br /> ";
                pan0.Controls.Add(litnew7812);
                // When check_found_visualgroups is 0, notice 323 appears if the minimum is 0 or
                // the active queue count exceeds it. For example, a minimum of 5 with 7 active
                // queues shows it. Otherwise notice 440 appears only when both try counts are
                // above zero.
                if (check_found_visualgroups == 0)
                {
                        if ((min_amount_in_vgserverini == 0) || (get_number_of_active_queues() > min_amount_in_vgserverini))
                        {
                            Label lab27wizfin = new Label();
                            lab27wizfin.Text = get_tekst(323);
                            lab27wizfin.ID = "lab27wizfin";
                            lab27wizfin.Style.Add(HtmlTextWriterStyle.MarginTop, "5px");
                            lab27wizfin.Style.Add(HtmlTextWriterStyle.Color, "red");
                            lab27wizfin.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                            pan0.Controls.Add(lab27wizfin);
                            add_breaks(pan0,2);
                        }
                }
                else
                {
                    if ((try_amount_active_queues>0) && (try_amount_active_users>0))
                    {
                        Label lab27wizfin = new Label();
                        lab27wizfin.Text = get_tekst(440);
                        lab27wizfin.ID = "lab27wizfin";
                        lab27wizfin.Style.Add(HtmlTextWriterStyle.MarginTop, "5px");
                        lab27wizfin.Style.Add(HtmlTextWriterStyle.Color, "red");
                        lab27wizfin.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                        pan0.Controls.Add(lab27wizfin);
                        add_breaks(pan0,2);
                     }
                }
                Label lab73 = new Label();
                lab73.Text = get_tekst(68);
                lab73.ID = "lab73";
                lab73.Style.Add(HtmlTextWriterStyle.MarginTop, "10px");
                lab73.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                pan0.Controls.Add(lab73);
            }
            
        }
        catch (Exception e1)
        {
            global_log_to_file("admin", String.Format("{1}Error in creating wizard {0}", e1.Message, default_amount_in_vgserverini), 10077, 4);
        }

    }

    /// <summary>
    /// Server click handler for the step-4 back button. It parses the step from the sender's ID, so
    /// "but02_4".Substring(6, 1) gives "4". Only one digit is read, which limits it to steps 1
    /// through 9.
    /// </summary>
    private void Backwizard(object sender, EventArgs e)
    {

        global_log_to_file("admin", String.Format("backwizard button click"), 782, 4);
        Button wizbut2 = (Button)sender;
        int wcurpart = Convert.ToInt32(wizbut2.ID.Substring(6, 1));
        // Saves the step-4 data before leaving. It then writes "4-" into HiddenFieldfunction and
        // enables Timer1 at 200 ms, so the following tick can act on that marker and move the
        // wizard back.
        if (wcurpart == 4) // went back from users to queues
        {
            savequeueuserwizard(1);

            HiddenFieldfunction.Text = Convert.ToString(Convert.ToInt32(wcurpart)) + "-";
            Timer1.Interval = 200;
            Timer1.Enabled = true;
            global_log_to_file("admin", String.Format("Enabling Timer1 to {0}", 200), 2288, 4);
        }
    }

    /// <summary>
    /// Builds the queue, skin and after-call selectors and then the double panel. addusermode 1 is
    /// used by step 4. Mode 11 adds its own heading and intro text and hides the queue label and
    /// dropdown. The skin and aftercall IDs end in the mode number, while the queue dropdown is
    /// always queue1.
    /// </summary>
    private void add_users_from_swyx(Panel pan0,int addusermode)
    {
        if(addusermode==11)
        {
             Label lab44 = new Label();
             lab44.Text = String.Format("<h1>{0}</h1>", get_tekst(82));
             lab44.ID = "lab241";
             pan0.Controls.Add(lab44);
             add_breaks(pan0,2);
             Label lab44322 = new Label();
             lab44322.Text = get_tekst(83);
             lab44322.ID = "lab2411";
             pan0.Controls.Add(lab44322);
             add_breaks(pan0,1);
  
        }
        Label lab41u = new Label();
        lab41u.Text = get_tekst(29);
        lab41u.ID = "lab41";
        lab41u.Width = 150;
        lab41u.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
        lab41u.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
        if (addusermode == 11)
            lab41u.Style.Add("display", "none");
        pan0.Controls.Add(lab41u);
        DropDownList drop1 = new DropDownList();
        // The number returned by fill_drop_with_queues is kept and passed on to create_doublepanel
        // at the end.
        int queuedropcount = fill_drop_with_queues(drop1);
        drop1.ID = String.Format("queue1");
        drop1.AutoPostBack = false;
        // With AutoPostBack off, a change raises genqueuechanged only on the next postback. The
        // onchange script write_doublepaneldata(mode, 1) runs immediately in the browser.
        drop1.SelectedIndexChanged += new EventHandler(genqueuechanged);
        drop1.Attributes.Add("onchange", String.Format("return write_doublepaneldata({0},1)", addusermode));
        if (addusermode == 11)
            drop1.Style.Add("display", "none");
        else
            drop1.Style.Add(HtmlTextWriterStyle.MarginLeft, "100px");

        pan0.Controls.Add(drop1);
        add_breaks(pan0,2);
        Label lab42al = new Label();
        lab42al.Text = get_tekst(30);
        lab42al.ID = "lab422";
        lab42al.Width = 250;
        lab42al.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
        // Only mode 1 gives these labels a 32px left margin; in mode 11 they stay aligned with the
        // heading.
        if(addusermode==1)
            lab42al.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
        pan0.Controls.Add(lab42al);
        // skin start
        DropDownList drop2 = new DropDownList();
        drop2.Style.Add(HtmlTextWriterStyle.MarginLeft, "0px");
        fill_drop_with_skins(drop2, -1,2000);
        drop2.ID = String.Format("skin{0}", addusermode);
        pan0.Controls.Add(drop2);
        add_breaks(pan0,2);
        // skin finish
        // aftercall start
        Label lab411va00 = new Label();
        lab411va00.Text = get_tekst(456);
        lab411va00.ID = "aflab334";
        lab411va00.Width = 250;
        lab411va00.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
        if (addusermode==1)
            lab411va00.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
        lab411va00.EnableViewState = false;
        pan0.Controls.Add(lab411va00);
        // After-call dropdown with values 0 to 3. Index 1, the item with value 1, is preselected
        // for every new page.
        DropDownList drop5 = new DropDownList();
        drop5.ID = String.Format("aftercall{0}", addusermode);
        ListItem li00 = new ListItem();
        li00.Text = get_tekst(457);
        li00.Value = "0";
        drop5.Items.Add(li00);
        ListItem li01 = new ListItem();
        li01.Text = get_tekst(458);
        li01.Value = "1";
        drop5.Items.Add(li01);
        ListItem li02 = new ListItem();
        li02.Text = get_tekst(459);
        li02.Value = "2";
        drop5.Items.Add(li02);
        ListItem li03 = new ListItem();
        li03.Text = get_tekst(498);
        li03.Value = "3";
        drop5.Items.Add(li03);
        drop5.SelectedIndex = 1;

        pan0.Controls.Add(drop5);
        add_breaks(pan0,2);
        // aftercall finish
        create_doublepanel(pan0,addusermode, queuedropcount);
    }
    
    /// <summary>
    /// Toggles the seven weekday checkboxes found on the page as monday through sunday. When the
    /// sender is checked, they become editable. When it is unchecked, they are disabled and
    /// cleared, so no day stays selected while the switch is off. Each ID must be found by
    /// Page.FindControl, otherwise the cast yields null and the first property set on it throws.
    /// </summary>
    private void Daily_CheckedChanged(Object sender, EventArgs e)
    {
                CheckBox cb1 = (CheckBox)sender;
                Label lab1 = (Label)this.Page.FindControl("lab54");
                CheckBox cb10 = (CheckBox)this.Page.FindControl("monday");
                CheckBox cb11 = (CheckBox)this.Page.FindControl("tuesday");
                CheckBox cb12 = (CheckBox)this.Page.FindControl("wednesday");
                CheckBox cb13 = (CheckBox)this.Page.FindControl("thursday");
                CheckBox cb14 = (CheckBox)this.Page.FindControl("friday");
                CheckBox cb15 = (CheckBox)this.Page.FindControl("saturday");
                CheckBox cb16 = (CheckBox)this.Page.FindControl("sunday");
                if (cb1.Checked)
                {
                    cb10.Enabled = true;
                    cb11.Enabled = true;
                    cb12.Enabled = true;
                    cb13.Enabled = true;
                    cb14.Enabled = true;
                    cb15.Enabled = true;
                    cb16.Enabled = true;
                }
                else
                {
                    cb10.Enabled = false;
                    cb11.Enabled = false;
                    cb12.Enabled = false;
                    cb13.Enabled = false;
                    cb14.Enabled = false;
                    cb15.Enabled = false;
                    cb16.Enabled = false;
                    cb10.Checked = false;
                    cb11.Checked = false;
                    cb12.Checked = false;
                    cb13.Checked = false;
                    cb14.Checked = false;
                    cb15.Checked = false;
                    cb16.Checked = false;
               }

    }
}
