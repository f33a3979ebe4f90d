/*
 * Builds the server-side controls for the admin page's home frame and its list frames.
 * create_admin_home writes a heading and intro text, then calls show_licinfo. show_licinfo reads
 * licence counts and the licensing mode through get_licenses_loc and lays them out as
 * caption/value rows. create_admin_generic writes the heading for one admintype and hands off to
 * create_admintableall, which adds the add/edit/delete buttons, a description, a search box, and a
 * header panel and scrolling panel, both filled by create_admintable; for admintype 21 it also
 * adds a link to the supervisor page. The session values queuecreator and vgport decide which
 * buttons are enabled and which port that link uses.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Services;

public partial class adminvg : System.Web.UI.Page
{
    /// <summary>
    /// creates the admin-object
    /// </summary>
    /// <param name="panadmincontenttop">bindingcontrol</param>
    /// <param name="admintype">admintype, functions as table selector</param>   
    private void create_admin_generic(Panel panadmincontenttop, int admintype)
    {
        // Any exception from the heading lookup or from create_admintableall, including its
        // database query for admintype 21, is logged here and not rethrown. Controls added before
        // the failure stay on the panel, and the rest of the frame is simply absent.
        try
        {
            Label labadmin = new Label();
            // Only admintypes 3, 4, 6, 9, 14, 15 and 21 get heading text; for any other value the
            // label is still added with its ID but has no text.
            if (admintype == 3)
                labadmin.Text = string.Format("<h1>{0}</h1>", get_tekst(71));
            if (admintype == 4)
                labadmin.Text = string.Format("<h1>{0}</h1>", get_tekst(100));
            if (admintype == 6)
                labadmin.Text = string.Format("<h1>{0}</h1>", get_tekst(159));
            if (admintype == 9)
                labadmin.Text = string.Format("<h1>{0}</h1>", get_tekst(355));
            if (admintype == 14)
                labadmin.Text = string.Format("<h1>{0}</h1>", get_tekst(463));
            if (admintype == 15)
                labadmin.Text = string.Format("<h1>{0}</h1>", get_tekst(506));
            if (admintype == 21)
                labadmin.Text = string.Format("<h1>{0}</h1>", get_tekst(626));
            // The ID is the admintype followed by "01", e.g. 9 gives "901"; create_admintableall
            // gives its description label the matching "02" suffix.
            labadmin.ID = string.Format("{0}01", admintype);
            panadmincontenttop.Controls.Add(labadmin);
            // Runs after the heading is added, so the buttons, search box and table panels appear
            // below it in the panel's control order.
            create_admintableall(panadmincontenttop, admintype);
        }
        catch (Exception merr)
        {
            VGglobal.global_log_to_file("admin", string.Format("Error in create_admin_generic: {0}", merr.Message), 3309, 0);
        }
    }

    /// <summary>
    /// admin welcome homepage
    /// </summary>
    /// <param name="panadmincontenttop"></param> 
    private void create_admin_home(Panel panadmincontenttop)
    {
        // The home frame is heading, intro text and licence summary, separated by double line
        // breaks.
        Label labadmin = new Label();
        labadmin.Text = string.Format("<h1>{0}</h1>", get_tekst(69));
        labadmin.ID = "101";
        panadmincontenttop.Controls.Add(labadmin);
        Literal litbr1 = new Literal();
        litbr1.Text = string.Format("<br /><br />");
        panadmincontenttop.Controls.Add(litbr1);
        Label label2 = new Label();
        label2.Text = get_tekst(70);
        label2.ID = "lab702";
        panadmincontenttop.Controls.Add(label2);
        Literal litbr3 = new Literal();
        litbr3.Text = string.Format("<br /><br />");
        panadmincontenttop.Controls.Add(litbr3);
        // false keeps the captions in the licence summary without the 32px left margin.
        show_licinfo(panadmincontenttop, false);
    }

        /// <summary>
        /// Lays out the licence summary as caption/value pairs. Each caption label gets width wi,
        /// so the bold values after it line up in a column. extramargin indents the captions by
        /// 32px. Values come from the ref arguments filled by get_licenses_loc, plus versionstring
        /// and, in mode 0, get_number_of_active_queues.
        /// </summary>
        private void show_licinfo(Panel curpanel, bool extramargin)
        {
            // These defaults stay in effect if get_licenses_loc leaves a ref untouched. A
            // use_license_system still at -1 falls through to the get_tekst_static(505) server
            // type below.
            bool Standard2PackActive = false;
            int Standard2PackAmount = 0;
            int Enhanced2PackAmount = 0;
            int activequeueamount = 0;
            int licensedqueueamount = 0;
            int use_license_system = -1;

            // Every licence value shown below comes back through these ref parameters.
            // use_license_system then picks between the mode-0 layout and the layout used for
            // every other mode.
            get_licenses_loc(3, -1, ref Standard2PackActive, ref Standard2PackAmount, ref Enhanced2PackAmount, ref use_license_system, ref licensedqueueamount, 5);
            // In mode 0 the queue allowance is the sum of both pack amounts, e.g. 5 and 3 give 8.
            // The overrun check near the end compares the active queue count against this sum.
            activequeueamount = Standard2PackAmount + Enhanced2PackAmount;
            // licences
            Label labadmin1 = new Label();
            labadmin1.Text = get_tekst(20);
            labadmin1.ID = "labhome21";
            if (extramargin == true)
            {
                labadmin1.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            }
            curpanel.Controls.Add(labadmin1);
            int wi;
            // Captions are 300px wide in mode 0 and 400px in every other mode; every caption label
            // below reuses this width.
            if (use_license_system == 0)
            {
                wi = 300;
            }
            else
            {
                wi = 400;
            }
            Literal litbr1 = new Literal();
            litbr1.Text = string.Format("<br /><br />");
            curpanel.Controls.Add(litbr1);
            Label labadmin2 = new Label();
            if (use_license_system == 0)
            {
                labadmin2.Text = get_tekst(21);
            }
            else
            {
                labadmin2.Text = get_tekst(438);
            }
            labadmin2.ID = "labhome23";
            labadmin2.Width = wi;
            if (extramargin == true)
            {
                labadmin2.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            }
            labadmin2.Style.Add(HtmlTextWriterStyle.MarginTop, "20px");
            curpanel.Controls.Add(labadmin2);

            Label labadmin3 = new Label();
            labadmin3.ID = "featurepackhome";
            // In mode 0 the value is an edition name chosen by Standard2PackActive; in other modes
            // it is the Standard2PackAmount count.
            if (use_license_system == 0)
            {

                if (Standard2PackActive == true)
                {
                    labadmin3.Text = string.Format("{0}", "VisualGroups Enhanced");
                }
                else
                {
                    labadmin3.Text = string.Format("{0}", "VisualGroups Standard");
                }
            }
            else
            {
                labadmin3.Text = string.Format("{0}", Convert.ToString(Standard2PackAmount));
            }
            labadmin3.Style.Add(HtmlTextWriterStyle.MarginBottom, "10px");
            labadmin3.Style.Add(HtmlTextWriterStyle.FontWeight, "bold");
            curpanel.Controls.Add(labadmin3);
            Literal litbr4 = new Literal();
            litbr4.Text = string.Format("<br /><br />");
            curpanel.Controls.Add(litbr4);

            // oude versie 2 check
            if (Standard2PackAmount <= 0 || Enhanced2PackAmount != 0)
            {
                Label labelic2 = new Label();
                if (use_license_system == 0)
                {
                    labelic2.Text = get_tekst(22);
                }
                else
                {
                    labelic2.Text = get_tekst(439);
                }
                labelic2.ID = "lab24home";
                labelic2.Width = wi;
                if (extramargin == true)
                {
                    labelic2.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                }
                labelic2.Style.Add(HtmlTextWriterStyle.MarginTop, "5px");
                curpanel.Controls.Add(labelic2);

                Label labelant = new Label();
                labelant.ID = "amounthome";
                // Mode 0 shows the combined allowance from above; other modes show only
                // Enhanced2PackAmount.
                if (use_license_system == 0)
                {
                    labelant.Text = string.Format("{0}", Convert.ToString(activequeueamount));
                }
                else
                {
                    labelant.Text = string.Format("{0}", Convert.ToString(Enhanced2PackAmount));
                }
                labelant.Style.Add(HtmlTextWriterStyle.MarginBottom, "10px");
                labelant.Style.Add(HtmlTextWriterStyle.FontWeight, "bold");
                curpanel.Controls.Add(labelant);
                
                add_breaks(curpanel, 2);
            }

            Label labelsup = new Label();
            labelsup.Text = get_tekst(624);
            labelsup.ID = "supervisorhome";
            labelsup.Width = wi;
            if (extramargin == true)
            {
                labelsup.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            }
            labelsup.Style.Add(HtmlTextWriterStyle.MarginTop, "5px");
            curpanel.Controls.Add(labelsup);
            Label lablicsup = new Label();
            lablicsup.ID = "superlic";
            // Shown as delivered by get_licenses_loc. create_admintableall compares its own
            // licensedqueueamount, fetched the same way, against the count of active supervisors.
            lablicsup.Text = Convert.ToString(licensedqueueamount);
            lablicsup.Style.Add(HtmlTextWriterStyle.MarginBottom, "10px");
            lablicsup.Style.Add(HtmlTextWriterStyle.FontWeight, "bold");
            curpanel.Controls.Add(lablicsup);
            Literal litbr21 = new Literal();
            litbr21.Text = string.Format("<br /><br />");
            curpanel.Controls.Add(litbr21);

            // show versionnumber
            Label labvn = new Label();
            labvn.Text = get_tekst(322);
            labvn.ID = "lab29home";
            labvn.Width = wi;
            if (extramargin == true)
            {
                labvn.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            }
            labvn.Style.Add(HtmlTextWriterStyle.MarginTop, "5px");
            curpanel.Controls.Add(labvn);
            Label labvnn = new Label();
            labvnn.ID = string.Format("versionhome");
            // versionstring is a member of the page class and does not come from the licence data.
            labvnn.Text = string.Format("{0}", versionstring);
            labvnn.Style.Add(HtmlTextWriterStyle.MarginBottom, "10px");
            labvnn.Style.Add(HtmlTextWriterStyle.FontWeight, "bold");
            curpanel.Controls.Add(labvnn);

            Literal litbr22 = new Literal();
            litbr22.Text = string.Format("<br /><br />");
            curpanel.Controls.Add(litbr22);

            // show servertype
            Label labst = new Label();
            labst.Text = "Servertype:";
            labst.ID = "servertypelab";
            labst.Width = wi;
            if (extramargin == true)
            {
                labst.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            }
            labst.Style.Add(HtmlTextWriterStyle.MarginTop, "5px");
            curpanel.Controls.Add(labst);
            Label labstt = new Label();
            labstt.ID = "servertype";
            // Modes 0 to 4 map to fixed names. Any other value, including the initial -1, shows
            // the get_tekst_static(505) text.
            labstt.Text = use_license_system == 0 ? "CPE" :
                (use_license_system == 1 ? "SDC" :
                (use_license_system == 2 ? "Flex" :
                (use_license_system == 3 ? "VelvodexOn" :
                (use_license_system == 4 ? "CPE User-licensed " : get_tekst_static(505)
                ))));
            labstt.Style.Add(HtmlTextWriterStyle.MarginBottom, "10px");
            labstt.Style.Add(HtmlTextWriterStyle.FontWeight, "bold");
            curpanel.Controls.Add(labstt);

            Literal litbr3 = new Literal();
            litbr3.Text = string.Format("<br /><br />");
            curpanel.Controls.Add(litbr3);

            // The note row below is written only in mode 0.
            if (use_license_system == 0)
            {
                Label labelic3 = new Label();
                if (activequeueamount > 0)
                {
                    labelic3.Text = get_tekst(24);
                }
                else
                {
                    labelic3.Text = get_tekst(24);
                }
                labelic3.ID = "lab26home";
                labelic3.Style.Add(HtmlTextWriterStyle.MarginTop, "5px");
                curpanel.Controls.Add(labelic3);
                Literal litbr2 = new Literal();
                litbr2.Text = string.Format("<br />");
                curpanel.Controls.Add(litbr2);
            }
            // check overschrijding
            if (use_license_system == 0)
            {
                // Warns in red when no queues are licensed or the active count exceeds the
                // allowance, e.g. allowance 8 with 9 active. When the allowance is 0, the || stops
                // early and get_number_of_active_queues is not called.
                if (activequeueamount == 0 || get_number_of_active_queues() > activequeueamount)
                {
                    Label labeloverchr = new Label();
                    labeloverchr.Text = get_tekst(323);
                    labeloverchr.ID = "lab27home";
                    labeloverchr.Style.Add(HtmlTextWriterStyle.MarginTop, "5px");
                    labeloverchr.Style.Add(HtmlTextWriterStyle.Color, "red");
                    curpanel.Controls.Add(labeloverchr);
                }
            }
            else
            {
                // Outside mode 0 the red warning appears when both pack amounts are positive,
                // which also always shows the second row above. Both branches use the ID
                // lab27home, and they cannot clash because only one branch runs.
                if (Standard2PackAmount > 0 && Enhanced2PackAmount > 0)
                {
                    Label labeloverchr = new Label();
                    labeloverchr.Text = get_tekst(440);
                    labeloverchr.ID = "lab27home";
                    labeloverchr.Style.Add(HtmlTextWriterStyle.MarginTop, "5px");
                    labeloverchr.Style.Add(HtmlTextWriterStyle.Color, "red");
                    curpanel.Controls.Add(labeloverchr);
                }

            }

        }

    /// <summary>
    /// creates the admin table buttons and fills the table content
    /// </summary>
    /// <param name="panadmincontenttop">bindingcontrol</param>
    /// <param name="admintype">admintable</param> 
    private void create_admintableall(Panel panadmincontenttop, int admintype)
    {
        // These stay at their defaults except for admintype 21, where get_licenses_loc and the
        // database count fill them. The description text and the supervisor link further down read
        // them, so for other types licensedqueueamount is 0 and use_license_system is -1.
        int queuecreator = 0;
        int licensedqueueamount = 0;
        int use_license_system = -1;
        int activeSupervisors = 0;
        int lclanguage = get_language();

        try
        {
            // Convert.ToInt32 turns a missing session value into 0. A value that cannot be
            // converted throws, is logged, and also leaves 0. Only the value 1 enables adding
            // queues below.
            queuecreator = Convert.ToInt32(Session["queuecreator"]);
        }
        catch (Exception qerr)
        {
            VGglobal.global_log_to_file("admin", string.Format("Error defining rights to create queue {0}", qerr.Message), 733, 0);
            queuecreator = 0;
        }
        // Zet de aanzet 
        Literal litec0 = new Literal();
        // Opens the div that groups the three buttons; the literal after the delete button closes
        // it.
        litec0.Text = string.Format("<div class=\"adeddediv\">");
        panadmincontenttop.Controls.Add(litec0);
        // Button ADD
        if (admintype == 4 || admintype == 3 || admintype == 6 || admintype == 9 || admintype == 14 || admintype == 15 || admintype == 21)
        {
            Button butadminadd = new Button();
            // When get_language returns 1, the caption is padded with two spaces on each side; the
            // edit button does the same.
            butadminadd.Text = string.Format("{0}", (lclanguage == 1 ? "  " : "") + get_tekst(161) + (lclanguage == 1 ? "  " : ""));
            butadminadd.ID = string.Format("butadminadd{0}", admintype);
            // The client handler's return value decides whether the button posts back. recordedit
            // receives the admintype and 1 for add; the edit button passes 0 instead.
            butadminadd.OnClientClick = string.Format("return(recordedit({0}, 1, ' '));", admintype);
            butadminadd.CssClass = string.Format("adedde");
            // Queue amount is limited if not queuecreator is set for the user
            if (admintype == 4)
            {
                // Queues (admintype 4) can be added only when queuecreator is exactly 1, so the 0
                // from a missing session value disables the button.
                if (queuecreator == 1)
                {
                    butadminadd.Enabled = true;
                }
                else
                {
                    butadminadd.Enabled = false;
                }
            }
            if (admintype == 3)
            {
                // Because admintype is 3 here, the second part is always true, so the button is
                // disabled only when queuecreator is -1.
                if (queuecreator != -1 && !(queuecreator == -2 && admintype == 4))
                {
                    butadminadd.Enabled = true;
                }
                else
                {
                    butadminadd.Enabled = false;
                }
            }
            // limit amount of supervisors
            if (admintype == 21)
            {
                bool standard2pack = false;
                int standardpackamount = 0;
                int enhancedpackamount = 0;
                // Both get_licenses_loc calls fill the same refs, so the comparison below uses
                // whatever the second call leaves. Only licensedqueueamount and use_license_system
                // are read later in this method.
                get_licenses_loc(3, -1, ref standard2pack, ref standardpackamount, ref enhancedpackamount, ref use_license_system, ref licensedqueueamount, 6);
                // activeSupervisors
                string SQLText = string.Format("select count(*) from svg_ta_users where active = 1 and role = 2");
                // get supervisor amount from VelvodexMetradata
                get_licenses_loc(3, -1, ref standard2pack, ref standardpackamount, ref enhancedpackamount, ref use_license_system, ref licensedqueueamount, 7);

                // The connection and command are disposed by the using blocks. Database errors are
                // not caught in this method and reach the caller's handler, such as the catch in
                // create_admin_generic.
                string connectionstring = VGglobal.get_registry_generalconnectionstring("admin");
                using (SqlConnection myConnection = new SqlConnection(connectionstring))
                {
                    myConnection.Open();
                    using (SqlCommand myCommand1 = new SqlCommand(SQLText, myConnection))
                    {
                        myCommand1.CommandType = CommandType.Text;
                        activeSupervisors = Convert.ToInt32(myCommand1.ExecuteScalar());
                        // Adding is blocked once active supervisors reach the licensed number. For
                        // example, 3 active with 3 licensed disables it, and 2 with 3 enables it.
                        // Since count(*) is never negative, a licensed number of 0 always disables
                        // it.
                        if (activeSupervisors >= licensedqueueamount)
                        {
                            // maxed out on supervisors
                            butadminadd.Enabled = false;
                        }
                        else
                        {
                            butadminadd.Enabled = true;
                        }
                    }
                }
            }
            // The add button exists only for the listed admintypes, while edit and delete below
            // are added for every admintype.
            panadmincontenttop.Controls.Add(butadminadd);
        }
        // Button EDIT
        Button butadminedit = new Button();
        butadminedit.Text = string.Format("{0}", (lclanguage == 1 ? "  " : "") + get_tekst(162) + (lclanguage == 1 ? "  " : ""));
        butadminedit.ID = string.Format("butadminedit{0}", admintype);
        butadminedit.Enabled = true;
        // Edit passes 0 where add passes 1; delete calls recorddelete with only the admintype.
        butadminedit.OnClientClick = string.Format("return(recordedit({0}, 0, ' '));", admintype);
        butadminedit.CssClass = string.Format("adedde");
        panadmincontenttop.Controls.Add(butadminedit);
        // Button DELETE
        Button butadmindel = new Button();
        butadmindel.Enabled = true;
        butadmindel.Text = string.Format("{0}", get_tekst(163));
        butadmindel.ID = string.Format("butadmindelete{0}", admintype);
        butadmindel.OnClientClick = string.Format("return(recorddelete({0}));", admintype);
        butadmindel.CssClass = string.Format("adedde");
        panadmincontenttop.Controls.Add(butadmindel);
        // SubButton ADD & EDIT & DELETE
        Literal litec3 = new Literal();
        litec3.Text = string.Format("</div><br><br>");
        panadmincontenttop.Controls.Add(litec3);

        Label labt = new Label();
        if (admintype == 3)
        {
            labt.Text = string.Format("{0}", get_tekst(72));
        }
        if (admintype == 4)
        {
            labt.Text = string.Format("{0}", get_tekst(101));
        }
        if (admintype == 6)
        {
            labt.Text = string.Format("{0}", get_tekst(160));
        }
        if (admintype == 9)
        {
            labt.Text = string.Format("{0}", get_tekst(359));
        }
        if (admintype == 14)
        {
            labt.Text = string.Format("{0}", get_tekst(466));
        }
        if (admintype == 15)
        {
            labt.Text = string.Format("{0}", get_tekst(507));
        }
        if (admintype == 21)
        {
            // Repeats the add button's comparison, so when supervisors are maxed out the
            // description gets text 644 appended after a space. activeSupervisors is still 0 here
            // if the count was never run.
            if (activeSupervisors >= licensedqueueamount)
            {
                labt.Text = string.Format("{0} {1}", get_tekst(627), get_tekst(644));
            }
            else
            {
                labt.Text = string.Format("{0}", get_tekst(627));
            }
        }
        // The admintype plus "02", pairing with the "01" heading ID from create_admin_generic.
        labt.ID = string.Format("{0}02", admintype);
        labt.Width = 820;
        panadmincontenttop.Controls.Add(labt);
        // A second note with CSS class queuewarning explains the disabled queue add button; it
        // appears whenever queuecreator is not 1.
        if (admintype == 4 && queuecreator != 1)
        {
            add_breaks(panadmincontenttop, 2);
            Label labt2 = new Label();
            labt2.Text = string.Format("{0}", get_tekst(293));
            labt2.CssClass = string.Format("queuewarning");
            labt2.ID = string.Format("extra{0}02", admintype);
            labt2.Width = 820;
            panadmincontenttop.Controls.Add(labt2);
        }
        // Textbox Search
        Literal litec4 = new Literal();
        litec4.Text = string.Format("<br /><br />");
        panadmincontenttop.Controls.Add(litec4);
        TextBox txtadminsearch = new TextBox();
        // The ID carries the admintype, and each key-up runs adminkeyup with that same admintype
        // so the client code can find the matching table.
        txtadminsearch.ID = string.Format("adminsearch{0}", admintype);
        txtadminsearch.Width = 200;
        // With view state enabled, the typed text is restored on postback as long as the box is
        // recreated with the same ID.
        txtadminsearch.EnableViewState = true;
        if (admintype == 3)
        {
            txtadminsearch.Attributes["placeholder"] = get_tekst(76);

        }
        if (admintype == 4)
        {
            txtadminsearch.Attributes["placeholder"] = get_tekst(105);
        }
        if (admintype == 6)
        {
            txtadminsearch.Attributes["placeholder"] = get_tekst(164);
        }
        if (admintype == 9)
        {
            txtadminsearch.Attributes["placeholder"] = get_tekst(360);
        }
        if (admintype == 14)
        {
            txtadminsearch.Attributes["placeholder"] = get_tekst(467);
        }
        if (admintype == 15)
        {
            txtadminsearch.Attributes["placeholder"] = get_tekst(508);
        }
        if (admintype == 21)
        {
            txtadminsearch.Attributes["placeholder"] = get_tekst(628);
        }
        txtadminsearch.Style.Add(HtmlTextWriterStyle.MarginBottom, "5px");
        txtadminsearch.Style.Add(HtmlTextWriterStyle.MarginLeft, "0px");
        string fcttosearch = string.Format("return adminkeyup({0});", admintype);
        txtadminsearch.Attributes.Add("onkeyup", fcttosearch);
        panadmincontenttop.Controls.Add(txtadminsearch);

        Literal newlinelit = new Literal();
        newlinelit.Text = "<br />";
        panadmincontenttop.Controls.Add(newlinelit);

        // Panel for header of table, only header is shown, scroll is no concern here
        Panel pan16 = new Panel();
        pan16.ID = "pan16";
        pan16.BorderWidth = 1;
        pan16.CssClass = string.Format("singlepanelheader");
        pan16.HorizontalAlign = HorizontalAlign.Left;
        panadmincontenttop.Controls.Add(pan16);
        // The table is built twice: first into the fixed header panel with the header flag true,
        // then into the scrolling panel with false, so the header stays visible while the rows
        // scroll. The panel IDs pan16 and pan4 are fixed, so two frames in one naming container
        // would produce duplicate IDs.
        create_admintable(pan16, true, admintype);

        Panel panadmincontent = new Panel();
        panadmincontent.ID = "pan4";
        panadmincontent.BorderWidth = 1;
        panadmincontent.Style.Add(HtmlTextWriterStyle.MarginTop, string.Format("0px"));
        panadmincontent.Style.Add(HtmlTextWriterStyle.OverflowY, "scroll");
        panadmincontent.HorizontalAlign = HorizontalAlign.Left;
        panadmincontent.CssClass = string.Format("singlepanelcontent");
        panadmincontenttop.Controls.Add(panadmincontent);
        create_admintable(panadmincontent, false, admintype);
        if (admintype == 21)
        {
            int vg_port;

            // Builds an HTML anchor to the supervisor page by swapping adminvg.aspx for
            // supervisorvg.aspx in the current request URL; Replace is case-sensitive and matches
            // only that exact spelling. The encoded URL is both the href and the link text.
            string locstring = string.Format("<a href=\"{0}\" target=\"_blank\">{0}</a>", HttpUtility.HtmlEncode(Request.Url.OriginalString.Replace("adminvg.aspx", string.Format("supervisorvg.aspx"))));
            VGglobal.global_log_to_file("admin", string.Format("Locstring: {0} licensesystem {1}", locstring, use_license_system), 7999, 4);
            // SHOW wallboard manager url
            if(use_license_system == 3)
            {
                // Only licensing mode 3 rewrites the port. The vgport session value caches the
                // outcome per session: 1 keeps the URL unchanged, 2 switches to port 9980 without
                // testing, and any other value, including 0 when unset, triggers a test.
                try
                {
                    vg_port = Convert.ToInt32(Session["vgport"]);
                }
                catch (Exception vgperr)
                {
                    VGglobal.global_log_to_file("admin", string.Format("Error getting value vgport from session {0}", vgperr.Message), 733, 4);
                    vg_port = 0;
                }

                if(vg_port != 1)
                {
                    // extract url for testing
                    int startpos = locstring.IndexOf(":");
                    // Finds the port: the first colon belongs to the scheme, the second starts the
                    // port, and the next slash ends it. The text from that second colon through
                    // the slash, e.g. ":8080/", is the part replaced by ":9980/".
                    if (startpos >= 0)
                    {
                        startpos = locstring.IndexOf(":", startpos + 1);
                        if (startpos >= 0)
                        {
                            int endpos = locstring.IndexOf("/", startpos);
                            if (endpos > startpos)
                            {
                                if (vg_port == 2)
                                {
                                    // String.Replace swaps every occurrence, so both the href and
                                    // the visible link text get the new port.
                                    locstring = locstring.Replace(locstring.Substring(startpos, endpos + 1 - startpos), ":9980/");
                                    VGglobal.global_log_to_file("admin", string.Format("VG port = 2 locstring: {0}", locstring), 8000, 4);
                                }
                                else
                                {
                                    try
                                    {
                                        int aclpos;
                                        string testurl = locstring.Replace(locstring.Substring(startpos, endpos + 1 - startpos), ":9980/");
                                        // Dropping 9 characters removes the leading "<a href=\"",
                                        // and cutting at the target attribute leaves only the
                                        // encoded URL. HtmlDecode then turns that back into the
                                        // plain address passed to
                                        // is_wallboard_available_on_this_port.
                                        testurl = testurl.Substring(9);
                                        aclpos = testurl.IndexOf("\" target=\"_blank");
                                        if (aclpos >= 0)
                                        {
                                            testurl = testurl.Substring(0, aclpos);
                                        }
                                        testurl = HttpUtility.HtmlDecode(testurl);
                                        VGglobal.global_log_to_file("admin", string.Format("Testing testurl: {0}", testurl), 8001, 4);
                                        // The outcome is stored in the session as "2" or "1", so
                                        // later requests in the same session skip this test and
                                        // take one of the shorter paths above.
                                        if (is_wallboard_available_on_this_port(testurl))
                                        {
                                            vg_port = 2;
                                            locstring = locstring.Replace(locstring.Substring(startpos, endpos + 1 - startpos), ":9980/");
                                            VGglobal.global_log_to_file("admin", string.Format("wallboard available VGPort=> 2: {0}", locstring), 8001, 4);
                                        }
                                        else
                                        {
                                            VGglobal.global_log_to_file("admin", string.Format("wallboard not available VGPort=> 1: {0}", locstring), 8002, 4);
                                            vg_port = 1;
                                        }
                                        Session["vgport"] = Convert.ToString(vg_port);
                                    }
                                    catch (Exception wberr)
                                    {
                                        // Errors from the test or the session write are logged and
                                        // not rethrown, and the link is shown as built up to that
                                        // point.
                                        VGglobal.global_log_to_file("admin", string.Format("Error writing vgport status to session {0}", wberr.Message), 11733, 0);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            Literal liturl0 = new Literal();
            liturl0.Text = string.Format("<div style=\"margin-top:16px;\">");
            panadmincontenttop.Controls.Add(liturl0);
            Label laburl = new Label();
            // A Label writes its Text without encoding, so the anchor in locstring renders as a
            // clickable link after text 645.
            laburl.Text = string.Format("{0}{1}", get_tekst(645), locstring);
            laburl.ID = string.Format("urlextra{0}02", admintype);
            laburl.Style.Add(HtmlTextWriterStyle.MarginTop, "16px");
            panadmincontenttop.Controls.Add(laburl);
            Literal litec5 = new Literal();
            litec5.Text = string.Format("</div>");
            panadmincontenttop.Controls.Add(litec5);
        }

        // Calls admincheckbuttonstates with admintype and queuecreator once the page loads in the
        // browser. The string already contains the script tags, so addScriptTags is false. The
        // type and key are fixed, and ASP.NET keeps only the first startup script registered under
        // them in a request.
        string scriptString = string.Format("<script language=\"'javascript'\">admincheckbuttonstates({0} , {1});</script>", admintype, queuecreator);
        ScriptManager.RegisterStartupScript(this.Page, typeof(string), "clientScript", scriptString, false);
    }
}
