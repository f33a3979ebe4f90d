/*
 * Builds the dynamic WebForms controls of the admin page: paired left/right tables, a bulk
 * checkbox handler, the login form and the login-denied screen. create_gentable makes two
 * full-width tables and either fills them with one header row itself or hands them to a
 * fill_doublepanel_* method chosen by admintype, then appends them to the two panels it was given.
 * The login and denied builders read registry values, database counts and Session["InvalidUser"]
 * to choose texts and fields, and add their finished panel to
 * UpdatePanel1.ContentTemplateContainer. Backtologin writes Session values and starts Timer1, so a
 * timed postback follows the denied screen.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Security;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Security.Policy;
using System.Security.AccessControl;
using System.Web.Services;

public partial class adminvg : System.Web.UI.Page
{
    /// <summary>
    /// Creates one left and one right table for an admin type, with IDs that encode the mode and
    /// admintype. In header mode it builds a single six-cell header row with labels, sort images
    /// and select-all checkboxes. In data mode the rows come from a fill method picked by
    /// admintype. Both tables are appended to the given panels at the end, so header and data
    /// tables stack in the order the calls are made.
    /// </summary>
    private void create_gentable(Panel panleft, Panel panright, bool only_header,
            int admintype, int curselitem)
    {
        VGglobal.global_log_to_file("admin", String.Format("create gen table for admintype {0} and itemvalue {1} only header = {2}"
            , admintype, curselitem, only_header), 557, 4L);
        Table Tableleft = new Table();
        Table Tableright = new Table();
        Tableleft.Width = new Unit(100, UnitType.Percentage);
        Tableright.Width = new Unit(100, UnitType.Percentage);
        // With only_header true and admintype 3, the IDs become "genltabheader_3" and
        // "genrtabheader_3"; with only_header false they become "genltabdata_3" and
        // "genrtabdata_3".
        Tableleft.ID = string.Format("genltab{0}_{1}", (only_header) ? "header" : "data", admintype);
        Tableright.ID = string.Format("genrtab{0}_{1}", (only_header) ? "header" : "data", admintype);
        VGglobal.global_log_to_file("admin", String.Format("creating table with id {0} and {1}", Tableleft.ID, Tableright.ID), 112, 4L);
        Tableleft.Style.Add("margin-left", "0px");
        Tableleft.Style.Add("margin-right", "0px");
        Tableleft.Style.Add("border-width", "0px");
        Tableleft.Style.Add("border-bottom-width", "1px");
        Tableleft.Style.Add("border-bottom-style", "solid");
        Tableleft.Style.Add("border-bottom-color", "#505050");
        Tableleft.GridLines = GridLines.Horizontal;
        Tableright.Style.Add("margin-left", "0px");
        Tableright.Style.Add("margin-right", "0px");
        Tableright.Style.Add("border-width", "0px");
        Tableright.Style.Add("border-bottom-width", "1px");
        Tableright.Style.Add("border-bottom-style", "solid");
        Tableright.Style.Add("border-bottom-color", "#505050");
        // Only the right table gets a fixed layout, so its columns take the widths set on the
        // header cells below rather than sizing to their content.
        Tableright.Style.Add("table-layout", "fixed");
        Tableright.GridLines = GridLines.Horizontal;

        if (only_header)
        {
            TableRow leftrow = new TableRow();
            TableRow rightrow = new TableRow();

            // 201019: in deze pagina slechts een zoekmogelijkheid via skills (17), users (2, 9 3) of queues(21 of 6)
            // dus row altijd met 1
            // 210502: ada skill to queues for group (103) sort and group (15)
            // queue skill (104) sort and group and document to bring in line
            leftrow.ID = string.Format("genltabheaderrow_{0}_1", admintype);
            // Only one header row is ever built, so the row IDs always end in _1, and every cell
            // ID follows the pattern {admintype}_1_{column}.
            rightrow.ID = string.Format("genrtabheaderrow_{0}_1", admintype);

            // Column 1 holds the checkbox, column 2 the name with its sort images, and columns 3
            // to 5 extra right-side columns for some admin types; column 6 only gets styling.
            for (int j = 1; j <= 6; ++j)
            {

                TableCell Cellleft = new TableCell();
                TableCell Cellright = new TableCell();

                Cellleft.ID = string.Format("genltabheadercell_{0}_1_{1}", admintype, j);
                Cellright.ID = string.Format("genrtabheadercell_{0}_1_{1}", admintype, j);


                // The left table gets a label and sort images only in column 2; its other columns
                // hold just the checkbox or stay empty.
                if (j == 2)
                {
                    Label labelleft = new Label();

                    labelleft.ID = string.Format("idvg_{0}", admintype);
                    // Types 104, 103 and 204 fall into the default case first, and the two if
                    // statements below then overwrite that text, so their specific label wins.
                    switch (admintype)
                    {
                        case 3:
                        case 6:
                        case 9:
                        case 21:
                            labelleft.Text = get_tekst(97);//"queue name
                            break;
                        default:
                            labelleft.Text = get_tekst(35);//name
                            break;
                    }
                    if (admintype == 104)
                    {
                        labelleft.Text = get_tekst(468);//skill name
                    }
                    if (admintype == 103 || admintype == 204)
                    {
                        labelleft.Text = get_tekst(509);//skill name
                    }
                    Cellleft.Controls.Add(labelleft);

                    // Two images are added next to the label, and only the first one gets the
                    // visible CSS class. Clicking the cell calls doublesort with 0 for the left
                    // table, the admintype and the column number.
                    Image imageasc = new Image();

                    imageasc.ID = string.Format("genltabheaderimageasc_{0}_1_{1}", admintype, j);
                    imageasc.ImageUrl = "images\\Omhoog_NEUTRAAL_500.png";
                    imageasc.CssClass = "headerimagerightvis";
                    Cellleft.Controls.Add(imageasc);


                    Image imagedesc = new Image();
                    imagedesc.ID = string.Format("genltabheaderimagedesc_{0}_1_{1}", admintype, j);
                    imagedesc.ImageUrl = "images\\Omlaag_NEUTRAAL_500.png";
                    imagedesc.CssClass = "headerimageright";
                    Cellleft.Controls.Add(imagedesc);
                    Cellleft.Attributes.Add("onclick", string.Format("return doublesort(0,{0},{1})", admintype, j));
                    VGglobal.global_log_to_file("admin", "adding buttonleft to header", 77883, 4L);
                }

                // && binds tighter than ||, so this reads: column 2 to 5 and (type 3 or 4, or
                // column 2, or column 3 with type 103 or 15). Types 3 and 4 get labels in columns
                // 2 to 5, types 103 and 15 in columns 2 and 3, and all other types only in column
                // 2. For example, admintype 15 with j = 4 gets no label.
                if (j >= 2 && j <= 5 && (admintype == 4 || admintype == 3 || j == 2 || j == 3 && (admintype == 103 || admintype == 15)))
                {
                    Label labelright = new Label();
                    labelright.ID = string.Format("genrtabheaderlabel_{0}_1_{1}", admintype, j);
                    switch (j)
                    {
                        case 2:
                            switch (admintype)
                            {
                                case 3:
                                case 6:
                                case 9:
                                case 21:
                                    labelright.Text = get_tekst(97);//"queue name";
                                    break;
                                default:
                                    labelright.Text = get_tekst(35);//"Name";
                                    break;
                            }
                            if (admintype == 104)
                            {
                                labelright.Text = get_tekst(468);//"skill name";
                            }
                            if (admintype == 103 || admintype == 204)
                            {
                                labelright.Text = get_tekst(509);//"skill name";
                            }
                            break;
                        // Column 3 shows text 522 for types 103 and 15 and text 307 otherwise;
                        // only types 3 and 4 reach this with the second text.
                        case 3:
                            if (admintype == 103 || admintype == 15)
                            {
                                labelright.Text = get_tekst(522);//"iem no.";
                            }
                            else
                            {
                                labelright.Text = get_tekst(307);//"status";
                            }
                            break;
                        case 4:
                            labelright.Text = get_tekst(308);//"waiting";
                            break;
                        case 5:
                            labelright.Text = get_tekst(309);//"longw";
                            break;
                        default:
                            labelright.Text = get_tekst(35);//"Name";
                            break;
                    }
                    Cellright.Controls.Add(labelright);

                    Image imageasc = new Image();
                    imageasc.ID = string.Format("genrtabheaderimageasc_{0}_1_{1}", admintype, j);
                    imageasc.ImageUrl = "images\\Omhoog_NEUTRAAL_500.png";
                    // On the right side only column 2 starts with a visible image; the other
                    // columns start with both images in the plain class.
                    if (j == 2)
                    {
                        imageasc.CssClass = "headerimagerightvis";
                    }
                    else
                    {
                        imageasc.CssClass = "headerimageright";
                    }
                    Cellright.Controls.Add(imageasc);


                    Image imagedesc = new Image();
                    imagedesc.ID = string.Format("genrtabheaderimagedesc_{0}_1_{1}", admintype, j);
                    imagedesc.ImageUrl = "images\\Omlaag_NEUTRAAL_500.png";
                    imagedesc.CssClass = "headerimageright";
                    Cellright.Controls.Add(imagedesc);
                    // The first argument is 1 here and 0 on the left, which tells the client sort
                    // function which table was clicked.
                    Cellright.Attributes.Add("onclick", string.Format("return doublesort(1,{0},{1})", admintype, j));
                }
                // Left widths add up to 100%: 5.37 + 90.54 + 4.09. On the right, types 103 and 15
                // split the name width in half: 5.37 + 45.27 + 45.27 + 4.09 = 100. Other types,
                // except 3 and 4, reuse the left layout, while types 3 and 4 get CSS classes
                // tablerightcriteria1 to 6 instead of widths.
                switch (j)
                {
                    case 1:
                        CheckBox Checkleft = new CheckBox();
                        // The header checkboxes only run the client function doublecheck with 0 or
                        // 1 and the admintype. AutoPostBack is false, so ticking them causes no
                        // postback on its own.
                        Checkleft.ID = string.Format("genltabheadercheck_{0}", admintype);
                        Checkleft.Attributes.Add("onclick", string.Format("doublecheck(0,{0})", admintype));
                        Checkleft.AutoPostBack = false;
                        Cellleft.Controls.Add(Checkleft);
                        Cellleft.Width = new Unit(5.370843989769821, UnitType.Percentage);

                        CheckBox CheckRight = new CheckBox();
                        CheckRight.ID = string.Format("genrtabheadercheck_{0}", admintype);
                        CheckRight.Attributes.Add("onclick", string.Format("doublecheck(1,{0})", admintype));
                        CheckRight.AutoPostBack = false;
                        Cellright.Controls.Add(CheckRight);

                        if (admintype == 3 || admintype == 4)
                        {
                            Cellright.CssClass = "tablerightcriteria1";
                        }
                        else
                        {
                            Cellright.Width = new Unit(5.370843989769821, UnitType.Percentage);
                        }
                        break;
                    case 2:
                        Cellleft.Width = new Unit(90.53708439897699, UnitType.Percentage);
                        if (admintype == 3 || admintype == 4)
                        {
                            Cellright.CssClass = "tablerightcriteria2";
                        }
                        else
                        {
                            if (admintype == 103 || admintype == 15)
                            {
                                Cellright.Width = new Unit(45.26854219948849, UnitType.Percentage);
                            }
                            else
                            {
                                Cellright.Width = new Unit(90.53708439897699, UnitType.Percentage);
                            }
                        }
                        break;
                    case 3:
                        Cellleft.Text = "";
                        Cellleft.Width = new Unit(4.092071611253197, UnitType.Percentage);
                        if (admintype == 3 || admintype == 4)
                        {
                            Cellright.CssClass = "tablerightcriteria3";
                        }
                        else
                        {
                            if (admintype == 103 || admintype == 15)
                            {
                                Cellright.Width = new Unit(45.26854219948849, UnitType.Percentage);
                            }
                            else
                            {
                                Cellright.Text = "";
                                Cellright.Width = new Unit(4.092071611253197, UnitType.Percentage);
                            }
                        }
                        break;
                    case 4:
                        if (admintype == 3 || admintype == 4)
                        {
                            Cellright.CssClass = "tablerightcriteria4";
                        }
                        if (admintype == 103 || admintype == 15)
                        {
                            Cellright.Text = "";
                            Cellright.Width = new Unit(4.092071611253197, UnitType.Percentage);
                        }
                        break;
                    case 5:
                        if (admintype == 3 || admintype == 4)
                        {
                            Cellright.CssClass = "tablerightcriteria5";
                        }
                        break;
                    case 6:
                        if (admintype == 3 || admintype == 4)
                        {
                            Cellright.Text = "";
                            Cellright.CssClass = "tablerightcriteria6";
                        }
                        break;
                }
                // Padding is cleared on every cell so the percentage widths above are not pushed
                // out by cell padding.
                Cellleft.Font.Bold = false;
                Cellleft.Style.Add("padding", "0");
                Cellright.Font.Bold = false;
                Cellright.Style.Add("padding", "0");
                leftrow.Cells.Add(Cellleft);
                rightrow.Cells.Add(Cellright);
            }
            Tableleft.Rows.Add(leftrow);
            Tableright.Rows.Add(rightrow);

        }
        else
        {
            // Data mode dispatches on admintype: 103, 204 and 15 go to the skills filler, 104 to
            // call categories, 3, 6, 9 and 21 to queues, and every other value to users. Each
            // filler receives both empty tables and the selected item.
            VGglobal.global_log_to_file("admin", String.Format
                ("calling fill_doublepanel_with_users with admintype {0} and curselitem {1}",
                admintype, curselitem), 507, 4L);
            switch (admintype)
            {
                case 103:
                case 204:
                case 15:
                    fill_doublepanel_with_user_or_queueskills(Tableleft, Tableright, admintype,  curselitem);
                    break;
                case 104:
                    fill_doublepanel_with_callcategories(Tableleft, Tableright, admintype,  curselitem);
                    break;
                case 3:
                case 6:
                case 9:
                case 21:
                    fill_doublepanel_with_queues(Tableleft, Tableright,  admintype, curselitem);
                    VGglobal.global_log_to_file("admin", String.Format
                        ("calling fill_doublepanel_with_queues with admintype {0} and curselitem {1}",
                        admintype, curselitem), 507, 4L);
                    break;
                default:
                    fill_doublepanel_with_users(Tableleft, Tableright, admintype,  curselitem);
                    VGglobal.global_log_to_file("admin", String.Format
                        ("calling fill_doublepanel_with_users with admintype {0} and curselitem {1}",
                        admintype, curselitem), 507, 4L);
                    break;
            }

        }

        // Both modes end here, so the tables are attached even when a fill method added no rows.
        panleft.Controls.Add(Tableleft);
        panright.Controls.Add(Tableright);
    }
    /// <summary>
    /// Reads the characters of the sender's ID from index 8 onward as an identifier and finds the
    /// table "gentab" + identifier. It then sets checkboxes "gencheck{identifier}_1" up to
    /// "_{rowcount}" to the sender's checked state. A sender ID shorter than 8 characters makes
    /// Substring throw.
    /// </summary>
    private void Checkie_CheckedChanged(System.Object sender, System.EventArgs e)
    {
        int numberofblocks;
        string curid;
        CheckBox checki = (CheckBox)sender;
        // For example, a sender ID whose part from index 8 is "0_3" looks up table "gentab0_3" and
        // checkboxes "gencheck0_3_1", "gencheck0_3_2" and so on.
        string ident_nr = checki.ID.Substring(8);
        bool checked_state = checki.Checked;

        VGglobal.global_log_to_file("admin", String.Format("5677 checki changed, by id {0} identifyer {1}", checki.ID, ident_nr), 555, 4L);
        curid = string.Format("gentab{0}", ident_nr);
        // FindControl returns null when no control with this ID is found, and the else branch then
        // only logs.
        Table curtable = (Table)this.Page.FindControl(curid);
        if (curtable != null)
        {
            // The row count is taken as the number of checkboxes, one per row. A checkbox that
            // cannot be found is logged and skipped, and the loop goes on.
            numberofblocks = curtable.Rows.Count;
            // The character at index 8 is the first character of the identifier. Both the "0" and
            // "1" branches do the same work; any other character changes no checkboxes, but
            // Hiddenblock is still cleared and the panel updated.
            if (checki.ID.Substring(8, 1) == "0")
            {
                for (int i = 1; i <= numberofblocks; ++i)
                {
                    curid = string.Format("gencheck{0}_{1}", ident_nr, i);
                    CheckBox curcheck = (CheckBox)this.Page.FindControl(curid);
                    if (curcheck != null)
                    {
                        curcheck.Checked = checked_state;
                    }
                    else
                    {
                        VGglobal.global_log_to_file("admin", string.Format("checkbox not found {0}", curid),5557, 0L);
                    }
                }
            }
            if (checki.ID.Substring(8, 1) == "1")
            {
                for (int i = 1; i <= numberofblocks; ++i)
                {
                    curid = string.Format("gencheck{0}_{1}", ident_nr, i);
                    CheckBox curcheck = (CheckBox)this.Page.FindControl(curid);
                    if (curcheck != null)
                    {
                        curcheck.Checked = checked_state;
                    }
                    else
                    {
                        VGglobal.global_log_to_file("admin", string.Format("checkbox not found {0}", curid),5557, 0L);
                    }
                }
            }
            // Hiddenblock is cleared before UpdatePanel1.Update(), so the refreshed panel sends
            // the new checkbox states along with the empty block.
            Hiddenblock.Text = "";
        VGglobal.global_log_to_file("admin", "UpdatePanel1.Update()",10005, 4L);
        UpdatePanel1.Update();
        }
        else
        {
            VGglobal.global_log_to_file("admin", string.Format("curtable = null for table {0}",curid), 555, 0L);
        }
    }
    /// <summary>
    /// Only writes a log entry; it changes no controls or state.
    /// </summary>
    private void All_users_CheckedChanged(System.Object sender, System.EventArgs e)
    {
        VGglobal.global_log_to_file("admin", String.Format("all users changed"), 555, 4L);
    }
    /// <summary>
    /// Builds the login form (title, status text, optional server box, username, password and login
    /// button) inside panel login30 and adds it to UpdatePanel1. The panel is added as the last
    /// step, so if anything throws earlier, the exception is only logged and no login panel
    /// appears.
    /// </summary>
    protected void create_login_panel()
    {
        bool servertextbox = false;

        try
        {
            Panel loginpanel30 = new Panel();
            loginpanel30.CssClass = "trans";

            loginpanel30.ID = "login30";

            Panel pan0 = new Panel();
            pan0.HorizontalAlign = HorizontalAlign.Center;
            pan0.ID = "pan0";
            pan0.BorderWidth = new Unit(0);
            pan0.CssClass = "centered";


            int number_of_active_queues = 0;
            // The active-queue count only decides the line under the title: text 2 when it is
            // zero, text 3 otherwise.
            number_of_active_queues = get_number_of_active_queues();
            Label lab0 = new Label();
            lab0.Text = String.Format("<h1>{0}</h1>", get_tekst(1));
            lab0.ID = "lab0";
            pan0.Controls.Add(lab0);
            add_breaks(pan0, 2);

            Label lab00 = new Label();

            if (number_of_active_queues == 0)
            {
                lab00.Text = get_tekst(2);
            }
            else
            {
                lab00.Text = get_tekst(3);
            }


            lab00.ID = "lab00";
            pan0.Controls.Add(lab00);
            add_breaks(pan0, 1);

            // The server name box is shown only when the registry lookup comes back empty and
            // use_appooluser_to_cds() is false. The same flag then gives the username box a
            // different CSS class so the two fields line up.
            if (VGglobal.get_swyxserver_registry_cu("admin") == string.Empty &&
                    !use_appooluser_to_cds())
            {
                servertextbox = true;

                TextBox servername = new TextBox();
                servername.ID = "servername";
                servername.CssClass = "username";
                servername.Attributes["placeholder"] = get_tekst(306);
                // Each input's onkeypress calls the client function buttonclick('but0'), tying key
                // presses in the fields to the login button.
                servername.Attributes.Add("onkeypress", "buttonclick('but0');");

                pan0.Controls.Add(servername);
                add_breaks(pan0, 1);
            }
            TextBox username = new TextBox();
            username.ID = "username";
            if (!servertextbox)
            {
                username.CssClass = "username";
            }
            else
            {
                username.CssClass = "usernameserver";
            }
            // The variable is reused for a different count: the number of global setting rows with
            // this setting name. Any count above zero adds the username@tenant-domain hint to the
            // username placeholder.
            number_of_active_queues = 0;
            string connectionstring = VGglobal.get_registry_generalconnectionstring("admin");

            using (SqlConnection openCon = new SqlConnection(connectionstring))
            {
                openCon.Open();

                using (SqlCommand command = new SqlCommand("select count(*) " +
                "from svg_ta_globalsettings where [settingname] = 'SwyxOnMask'", openCon))
                {
                    number_of_active_queues = Convert.ToInt32(command.ExecuteScalar());
                }
            }
            if (number_of_active_queues == 0)
            {
                username.Attributes["placeholder"] = get_tekst(5);//"Username";
            }
            else
            {
                username.Attributes["placeholder"] = String.Format("{0} (username@tenant-domain)", get_tekst(5));//"Username";
            }
            username.Attributes.Add("onkeypress", "buttonclick('but0');");
            pan0.Controls.Add(username);
            add_breaks(pan0, 1);

            TextBox password = new TextBox();
            password.ID = "password";
            password.CssClass = "password";
            password.TextMode = System.Web.UI.WebControls.TextBoxMode.Password;
            password.Attributes["placeholder"] = get_tekst(6);//"Password";
            password.Attributes.Add("onkeypress", "buttonclick('but0');");
            pan0.Controls.Add(password);
            add_breaks(pan0, 1);

            Button but0 = new Button();
            but0.Text = "Login";
            but0.ID = "but0";
            but0.CssClass = "navbuttons";
            // Server-side, Click runs cdslogin. Client-side, onclick returns checkfunc(0), and a
            // false return stops the submit, so cdslogin runs only when the client check passes.
            // Because the button is created in code, it must be created again on the postback for
            // ASP.NET to raise Click.
            but0.Click += new System.EventHandler(this.cdslogin);
            but0.Attributes.Add("onclick", "return checkfunc(0);");
            pan0.Controls.Add(but0);
            loginpanel30.Controls.Add(pan0);
            UpdatePanel1.ContentTemplateContainer.Controls.Add(loginpanel30);
        }
        catch (Exception err)
        {

            VGglobal.global_log_to_file("admin", String.Format("Error in creating loginscreen {0}", err.Message), 10, 0L);
        }
    }
    /// <summary>
    /// Builds the login-denied screen (title, one explanatory message and a back button) and adds
    /// it to UpdatePanel1. The message comes from six database counts, Session["InvalidUser"] and
    /// the systemerror flag.
    /// </summary>
    protected void create_login_denied(bool systemerror)
    {
        Panel loginpanel30 = new Panel();

        loginpanel30.CssClass = "trans";
        loginpanel30.ID = "denied30";

        Panel denied = new Panel();
        denied.CssClass = "loginpanel";
        denied.HorizontalAlign = HorizontalAlign.Center;
        denied.ID = "denied";
        // The second CssClass assignment replaces the first, so the panel renders with the class
        // centered only.
        denied.CssClass = "centered";

        Label lab000 = new Label();
        lab000.Text = String.Format("<h1>{0}</h1>", get_tekst(291));//"Login denied";
        lab000.ID = "lab000";
        denied.Controls.Add(lab000);
        add_breaks(denied, 2);

        Label lab001 = new Label();

        int queuenames = 0;
        int usernames = 0;
        int upgrade_scripts = 0;
        int lua_ecrscripts = 0;
        int loginuser = 0;
        int updateuserstring = 0;
        try
        {
            // All six counts run on one connection. If any query throws, the catch only logs, and
            // every count not yet read stays 0. For example, a failure on the third query keeps
            // usernames and queuenames but leaves upgrade_scripts, lua_ecrscripts, loginuser and
            // updateuserstring at 0.
            string connectionstring = VGglobal.get_registry_generalconnectionstring("admin");

            using (SqlConnection openCon = new SqlConnection(connectionstring))
            {
                string queryString;
                openCon.Open();

                // Counts rows matching any of three settings; a zero total later selects the
                // initialise message.
                queryString = string.Format("SELECT count(*) from svg_ta_globalsettings where settingname = 'AppPoolUserCreated' or "
                            + "settingname = 'SwyxVGUserCreated' or (settingname = 'usewindowsuser' and settingvalue = '0')");

                VGglobal.global_log_to_file("admin", queryString,8888, 4L);

                using (SqlCommand command = new SqlCommand(queryString, openCon))
                {
                    usernames = Convert.ToInt32(command.ExecuteScalar());
                }

                queryString = string.Format("SELECT count(*) from svg_ta_queuenames where active = 1");

                VGglobal.global_log_to_file("admin", queryString, 8888, 4L);

                using (SqlCommand command = new SqlCommand(queryString, openCon))
                {
                    queuenames = Convert.ToInt32(command.ExecuteScalar());
                }

                // Counts this setting only where its value is null; a count above zero selects the
                // registration-check message.
                queryString = string.Format("SELECT count(*) from svg_ta_globalsettings where settingname =  'upgrade_script_1_0'  and settingvalue is null");

                VGglobal.global_log_to_file("admin", queryString, 8888, 4L);

                using (SqlCommand command = new SqlCommand(queryString, openCon))
                {
                    upgrade_scripts = Convert.ToInt32(command.ExecuteScalar());
                }
                queryString = string.Format("SELECT count(*) from svg_ta_globalsettings where settingname =  'Lua_ecrscripts'");

                VGglobal.global_log_to_file("admin", queryString, 8888, 4L);

                using (SqlCommand command = new SqlCommand(queryString, openCon))
                {
                    lua_ecrscripts = Convert.ToInt32(command.ExecuteScalar());
                }

                queryString = string.Format("SELECT count(*) from svg_ta_globalsettings where settingname ='vg_login_user_created' and settingvalue is null");

                VGglobal.global_log_to_file("admin", queryString, 8888, 4L);

                using (SqlCommand command = new SqlCommand(queryString, openCon))
                {
                    loginuser = Convert.ToInt32(command.ExecuteScalar());
                }
                queryString = string.Format("SELECT count(*) from svg_ta_globalsettings where settingname ='vg_login_user_updatescript' and settingvalue is null");

                VGglobal.global_log_to_file("admin", queryString, 8888, 4L);

                using (SqlCommand command = new SqlCommand(queryString, openCon))
                {
                    updateuserstring = Convert.ToInt32(command.ExecuteScalar());
                }
                openCon.Close();
            }
        }
        catch (Exception err)
        {
            VGglobal.global_log_to_file("admin", String.Format("Error in defining errormessage for unsuccesfull login: {0}", err.Message), 14, 0L);
        }

        Int32 invalid_user = 0;
        try {

            // If Session["InvalidUser"] is missing, ToString throws on null; the catch logs it and
            // invalid_user stays 0. Only the strings "1" and "2" change the value.
            if (Session["InvalidUser"].ToString() == "1")
            {
                invalid_user = 1;
            }
            if (Session["InvalidUser"].ToString() == "2")
            {
                invalid_user = 2;
            }
        }
        // to prevent server 500 error
        catch (Exception err)        
        {
            VGglobal.global_log_to_file("admin", String.Format("Session invaliduser gets error {0}",err.Message), 10, 4L);
        }
        // Message choice: systemerror gives text 489. Otherwise, zero usernames or zero queuenames
        // with invalid_user 0 gives 292, and any pending upgrade or login-user count with
        // invalid_user 0 gives 419. Everything else gives 277. For example, usernames 1,
        // queuenames 3, loginuser 1 and invalid_user 0 give 419, while invalid_user 1 always ends
        // at 277.
        if (systemerror)
        {
            lab001.Text = get_tekst(489);
        }
        else
        {
            if ((usernames == 0 || queuenames == 0) && invalid_user == 0)
            {
                lab001.Text = get_tekst(292); //"First initialise the table";
            }
            else
            {
                if (invalid_user == 0 &&
                    (upgrade_scripts > 0 || loginuser > 0 || updateuserstring > 0))
                {
                    lab001.Text = get_tekst(419);//"Please check registration and login logfile for problems.";
                }
                else
                {
                    lab001.Text = get_tekst(277);//"Login denied";
                }
            }
        }

        // invalid_user 2 is checked last, so text 540 replaces whatever message was chosen above,
        // even the systemerror one.
        if (invalid_user == 2)
        {
            lab001.Text = get_tekst(540);
        }

        lab001.ID = "lab001";

        // The message gets a fixed height of 40 pixels plus margins so the breaks and button below
        // stay in place.
        lab001.Height = new Unit(40);

        lab001.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "8px");
        lab001.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginRight, "8px");
        lab001.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
        lab001.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginBottom, "10px");

        denied.Controls.Add(lab001);
        add_breaks(denied, 4);

        // Clicking runs checkfunc(-1) on the client; if that returns true, the postback runs
        // Backtologin on the server.
        Button backto = new Button();
        backto.Text = get_tekst(16);
        backto.ID = "backto";
        backto.Enabled = true;
        backto.Attributes.Add("onclick", "return checkfunc(-1);");
        backto.CssClass = "navbuttons";
        backto.Click += new System.EventHandler(Backtologin);

        denied.Controls.Add(backto);
        Literal lit9 = new Literal();
        lit9.Text = "<br />";
        denied.Controls.Add(lit9);

        loginpanel30.Controls.Add(denied);

        UpdatePanel1.ContentTemplateContainer.Controls.Add(loginpanel30);
    }
    /// <summary>
    /// Only writes a log entry; nothing in this file attaches it to a control.
    /// </summary>
    private void But_BackClick(Object sender, System.EventArgs e)
    {
        VGglobal.global_log_to_file("admin", "But_BackClick", 557, 4L);
    }
    /// <summary>
    /// Sets Session userstate and userreaction to 1 and enables Timer1 with a 100 millisecond
    /// interval. The timer then causes a tick postback shortly after this response, and that later
    /// request can act on the session values written here.
    /// </summary>
    protected virtual void Backtologin(object sender, EventArgs e)

    {
        VGglobal.global_log_to_file("admin", "Backtologin setting userreaction to 1", 554, 0L);
        Session["userstate"] = 1;
        Session["userreaction"] = 1;
        Timer1.Interval = 100;
        Timer1.Enabled = true;
        VGglobal.global_log_to_file("admin", "Backtologin after setting timer", 554, 0L);
    }
}
