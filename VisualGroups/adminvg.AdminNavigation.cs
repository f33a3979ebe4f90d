/*
 * Builds the admin page's left navigation menu and the content area for the selected menu item,
 * and adds both to UpdatePanel1. The integer showmode packs the selected item number and the
 * expanded or collapsed state of four groups: admin, report, settings and licenses. Header buttons
 * that are already in the page can override those states, and clicking a header flips its group
 * instead of changing the content. Which items are visible depends on the group states, on a
 * license lookup and on the session value "queuecreator". The resulting state is written back to
 * HiddenFieldfunction in a different packed form. The content comes from a builder chosen by item
 * number, or from the edit builder when hiddenrecordid holds a record id.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class adminvg : System.Web.UI.Page
{



    /// <summary>
    /// showmode is read as decimal digits: the two lowest give the clicked item, the hundreds digit
    /// is the report group, the thousands digit is the admin group, the ten-thousands digit is
    /// settings and licenses, and everything above 100000 is the item shown before. For example,
    /// 1101011 gives item 11, admin expanded, report, settings and licenses collapsed, and previous
    /// item 11.
    /// </summary>
    protected void create_administrative_tool(int showmode)
    {
        // The clicked item number comes from the two lowest digits, so it ranges from 0 to 99. For
        // example, 1101011 % 100 = 11.
        int touched = showmode % 100;
        int recordid;
      
        string sort0toelatenwaarde;
        // The item whose content was on screen before this click is everything above the five
        // lowest digits. For example, 1101011 / 100000 = 11. It is used when the click only
        // toggles a group.
        int currentzichtbaar = showmode / 100000;
        bool licensesuitgeklapt;
        // The ten-thousands digit encodes two flags: 1 means settings is expanded, 2 means
        // licenses is expanded and 3 means both are. For 31000, (31000 % 100000) / 10000 = 3, so
        // both flags are set.
        if (((showmode % 100000) / 10000 == 2) || (showmode % 100000) / 10000 == 3)   // 20000 and 30000
        {
            licensesuitgeklapt = true;
        }
        else
        {
            licensesuitgeklapt = false;
        }
        bool settingsuitgeklapt;
        // Digits 1 and 3 both expand settings, so 3 sets this flag and the licenses flag together.
        if (((showmode % 100000) / 10000 == 1) || (showmode % 100000) / 10000 == 3)   // 10000 or 30000
        {
            settingsuitgeklapt = true;
        }
        else
        {
            settingsuitgeklapt = false;
        }
        bool adminuitgeklapt;
        // Only a thousands digit of exactly 1 expands the admin group. Any other digit, including
        // 2 to 9, leaves it collapsed.
        if ((showmode % 10000) / 1000 == 1)   // 1000
        {
            adminuitgeklapt = true;
        }
        else
        {
            adminuitgeklapt = false;
        }
        bool reportuitgeklapt;
        // Only a hundreds digit of exactly 1 expands the report group, which sits inside the admin
        // group.
        if ((showmode % 1000) / 100 == 1)   // 100            
        {
            reportuitgeklapt = true;
        }
        else
        {
            reportuitgeklapt = false;
        }

        // waarde is a progress marker that goes into the error log of the content section. It is
        // 100 while the menu is built and 101 to 106 during the content steps, so the log shows
        // how far the build got.
        int waarde = 100;
        int queuecreator = 0;
        try
        {
            // Convert.ToInt32 returns 0 when the session entry is null. A value that cannot be
            // converted throws an exception and is handled in the catch below.
            queuecreator = Convert.ToInt32(Session["queuecreator"]);
        }
        catch (Exception ex)
        {
            VGglobal.global_log_to_file("admin", string.Format("Error getting queuecreator {0}", ex.Message), 733, 0);
            // A value of -1 hides every menu item that tests queuecreator != -1: item 7, the
            // settings header and its items 11 to 15, 18 and 19, and the licenses header and its
            // item 17.
            queuecreator = -1;
        }

        // Logs the raw showmode and the decoded flags before any button overrides them.
        VGglobal.global_log_to_file("admin", string.Format("create_administrative_tool() {0} - touched {1} currentzichtbaar {2} adminuitgeklapt {3} reportuitgeklapt {4} settingsuitgeklapt {5}",
            showmode, touched, currentzichtbaar, adminuitgeklapt, reportuitgeklapt, settingsuitgeklapt), 777, 4);
        try
        {
            // All menu buttons go into this one panel, in the order they are added, and that order
            // is their order on screen.
            Panel navigateadminpanel = new Panel();
            
            navigateadminpanel.CssClass = "adminnavigatepanel";
            // The four group headers (but101 admin, but104 report, but107 settings, but113
            // licenses) keep their expanded state in their text: the builders below append a space
            // to the label when the group is expanded. If a header with that ID is already in the
            // control tree when this runs, a space anywhere in its text counts as expanded and
            // overrides the digit from showmode. If the header is absent, the digit is used.
            Button admin_but = (Button)Page.FindControl("but101");
            if (admin_but != null)
            {
                if (admin_but.Text.IndexOf(" ") >= 0)
                {
                    adminuitgeklapt = true;
                }
                else
                {
                    adminuitgeklapt = false;
                }
            }

            // Same override for the report header as for the admin header above.
            Button report_but = (Button)Page.FindControl("but104");
            if (report_but != null)
            {
                if (report_but.Text.IndexOf(" ") >= 0)
                {
                    reportuitgeklapt = true;
                }
                else
                {
                    reportuitgeklapt = false;
                }
            }

            // Same override for the settings header.
            Button settings_but = (Button)Page.FindControl("but107");
            if (settings_but != null)
            {
                if (settings_but.Text.IndexOf(" ") >= 0)
                {
                    settingsuitgeklapt = true;
                }
                else
                {
                    settingsuitgeklapt = false;
                }
            }
            
            // Same override for the licenses header.
            Button licenses_but = (Button)Page.FindControl("but113");
            if (licenses_but != null)
            {
                if (licenses_but.Text.IndexOf(" ") >= 0)
                {
                    licensesuitgeklapt = true;
                }
                else
                {
                    licensesuitgeklapt = false;
                }
            }
            
            // Items 2, 5, 10 and 16 are the headers of the admin, report, settings and licenses
            // groups. Clicking one flips that group's state, after the overrides from the existing
            // buttons have been applied.
            if (touched==2)
            {
                if (adminuitgeklapt)
                {
                    adminuitgeklapt = false;
                }
                else
                {
                    adminuitgeklapt = true;
                }
            }
            if (touched == 5)
            {
                if (reportuitgeklapt)
                {
                    reportuitgeklapt = false;
                }
                else
                {
                    reportuitgeklapt = true;
                }
            }
            if (touched == 10)
            {
                if (settingsuitgeklapt)
                {
                    settingsuitgeklapt = false;
                }
                else
                {
                    settingsuitgeklapt = true;
                }
            }
            if (touched == 16)
            {
                if (licensesuitgeklapt)
                {
                    licensesuitgeklapt = false;
                }
                else
                {
                    licensesuitgeklapt = true;
                }
            }
            
            // A header click keeps the current content: touched takes back the previous item, so
            // the same content and highlight are rebuilt. For example, touched 10 with
            // currentzichtbaar 11 becomes 11. Any other click makes the clicked item the current
            // one, and that value is packed into HiddenFieldfunction below.
            if ((touched == 2) || (touched == 5) || (touched == 10) || (touched==16))
            {
                touched = currentzichtbaar;
            }
            else
            {
                currentzichtbaar = touched;
            }

            // Fixed IDs on the panel and its buttons let Page.FindControl above find the headers
            // again by name.
            navigateadminpanel.ID = "pan100";

            // Item 1 is the top entry. It has no indent, is always visible and is never hidden by
            // a group state.
            Button but100b1 = new Button();
            but100b1.CssClass = "specialbutton";
            but100b1.Text = get_tekst(69);
            but100b1.Enabled = true;
            but100b1.ID = "but100";
            but100b1.Style.Add(HtmlTextWriterStyle.TextAlign, "left");
            but100b1.Style.Add("border-width", "1px");
            but100b1.Style.Add(HtmlTextWriterStyle.Width, "100%");
            but100b1.Height = 40;
     
            // Every menu button's onclick calls the client function leftpanel with its own item
            // number and returns its result. A false result stops the button's normal postback.
            but100b1.Attributes.Add("onclick", "return leftpanel(1)");
            navigateadminpanel.Controls.Add(but100b1);
            // Highlight pattern repeated for every button below: the button whose number equals
            // touched gets the backgroundcolor_light fill and border and color_dark text, and
            // every other button gets a white fill and border.
            if (touched == 1)
            {
                but100b1.Style.Add("border-color", backgroundcolor_light);
                but100b1.Style.Add(HtmlTextWriterStyle.BackgroundColor, backgroundcolor_light);
                but100b1.Style.Add(HtmlTextWriterStyle.Color, color_dark);
            }
            else
            {
                but100b1.Style.Add("border-color", "white");
                but100b1.Style.Add(HtmlTextWriterStyle.BackgroundColor, "white");
            }
            
            // Admin header, item 2. Its label gets a trailing space when the group is expanded,
            // which is the marker read back through FindControl on a later build.
            Button but101b1 = new Button();
            if (adminuitgeklapt == false)
            {
                but101b1.Text = get_tekst(287);
            }
            else
            {
                but101b1.Text = get_tekst(287) + " ";
            }
            // Class choice for the header: the "up" classes mean expanded and the "down" classes
            // mean collapsed. The admin header is blue unless item 1 is selected, in which case it
            // is black.
            if (adminuitgeklapt == false)
            {
                if (touched != 1)
                {
                    but101b1.CssClass = "adminbutbluedown";
                }
                else
                {
                    but101b1.CssClass = "adminbutblackdown";
                }
            }
            else
            {
                if (touched != 1)
                {
                    but101b1.CssClass = "adminbutblueup";
                }
                else
                {
                    but101b1.CssClass = "adminbutblackup";
                }
            }
            but101b1.Style.Add(HtmlTextWriterStyle.TextAlign, "left");
            but101b1.Style.Add("border-width", "1px");
            but101b1.Enabled = true;
            but101b1.ID = "but101";
            but101b1.Style.Add(HtmlTextWriterStyle.Width, "100%");
            but101b1.Height = 40;
            
            // A click on item 2 sets touched back to the previous item, so this highlight applies
            // only when currentzichtbaar itself held 2.
            if (touched == 2)
            {
                but101b1.Style.Add("border-color", backgroundcolor_light);
                but101b1.Style.Add(HtmlTextWriterStyle.BackgroundColor, backgroundcolor_light);
                but101b1.Style.Add(HtmlTextWriterStyle.Color, color_dark);
            }
            else
            {
                but101b1.Style.Add("border-color", "white");
                but101b1.Style.Add(HtmlTextWriterStyle.BackgroundColor, "white");
            }
            // The admin header is bold with dark text whenever anything other than item 1 is
            // selected.
            if (touched != 1)
            {
                but101b1.Style.Add(HtmlTextWriterStyle.FontWeight, "bold");
                but101b1.Style.Add(HtmlTextWriterStyle.Color, color_dark);
            }
            but101b1.Attributes.Add("onclick", "return leftpanel(2)");
            navigateadminpanel.Controls.Add(but101b1);
            // Item 3 is indented 25px, one level under the admin header. It is shown only while
            // the admin group is expanded.
            Button but102b1 = new Button();
            but102b1.CssClass = "specialbutton";
            but102b1.Text = get_tekst(71);
            but102b1.Style.Add(HtmlTextWriterStyle.TextAlign, "left");
            but102b1.Style.Add("border-width", "1px");
            but102b1.Style.Add(HtmlTextWriterStyle.PaddingLeft, "25px");
            but102b1.Enabled = true;
            but102b1.ID = "but102";
            but102b1.Height = 40;
            but102b1.Style.Add(HtmlTextWriterStyle.Width, "100%");
            if (touched == 3)
            {
                but102b1.Style.Add("border-color", backgroundcolor_light);
                but102b1.Style.Add(HtmlTextWriterStyle.BackgroundColor, backgroundcolor_light);
                but102b1.Style.Add(HtmlTextWriterStyle.Color, color_dark);
            }
            else
            {
                but102b1.Style.Add("border-color", "white");
                but102b1.Style.Add(HtmlTextWriterStyle.BackgroundColor, "white");
            }
            // Display is set as an inline style rather than by leaving the button out. The button
            // is always in the panel and only hidden.
            if (adminuitgeklapt == true)
            {
                but102b1.Style.Add(HtmlTextWriterStyle.Display, "block");
            }
            else
            {
                but102b1.Style.Add(HtmlTextWriterStyle.Display, "none");
            }

            but102b1.Attributes.Add("onclick", "return leftpanel(3)");
            navigateadminpanel.Controls.Add(but102b1);
            // Item 4 follows the same pattern as item 3: 25px indent, visible only while the admin
            // group is expanded.
            Button but103b1 = new Button();
            but103b1.CssClass = "specialbutton";
            but103b1.Text = get_tekst(100);
            but103b1.Style.Add(HtmlTextWriterStyle.TextAlign, "left");
            but103b1.Style.Add("border-width", "1px");
            but103b1.Style.Add(HtmlTextWriterStyle.PaddingLeft, "25px");
            but103b1.Enabled = true;
            but103b1.ID = "but103";
            but103b1.Style.Add(HtmlTextWriterStyle.Width, "100%");
            but103b1.Height = 40;
            if (touched == 4)
            {
                but103b1.Style.Add("border-color", backgroundcolor_light);
                but103b1.Style.Add(HtmlTextWriterStyle.BackgroundColor, backgroundcolor_light);
                but103b1.Style.Add(HtmlTextWriterStyle.Color, color_dark);
            }
            else
            {
                but103b1.Style.Add("border-color", "white");
                but103b1.Style.Add(HtmlTextWriterStyle.BackgroundColor, "white");
            }
            if (adminuitgeklapt == true)
            {
                but103b1.Style.Add(HtmlTextWriterStyle.Display, "block");
            }
            else
            {
                but103b1.Style.Add(HtmlTextWriterStyle.Display, "none");
            }

            but103b1.Attributes.Add("onclick", "return leftpanel(4)");
            navigateadminpanel.Controls.Add(but103b1);
                        
            // Report header, item 5, nested under admin at 25px. The trailing space again marks
            // the expanded state.
            Button but104b1 = new Button();
            if (reportuitgeklapt==false)
            {
                but104b1.Text = get_tekst(288);
            }
            else
            {
                but104b1.Text = get_tekst(288) + " ";
            }
            but104b1.Style.Add(HtmlTextWriterStyle.TextAlign, "left");
            but104b1.Style.Add("border-width", "1px");
            but104b1.Style.Add(HtmlTextWriterStyle.PaddingLeft, "25px");
            but104b1.Enabled = true;
            but104b1.ID = "but104";
            but104b1.Height = 40;
            but104b1.Style.Add(HtmlTextWriterStyle.Width, "100%");
            if (touched == 5)
            {
                but104b1.Style.Add("border-color", backgroundcolor_light);
                but104b1.Style.Add(HtmlTextWriterStyle.BackgroundColor, backgroundcolor_light);
                but104b1.Style.Add(HtmlTextWriterStyle.Color, color_dark);
            }
            else
            {
                but104b1.Style.Add("border-color", "white");
                but104b1.Style.Add(HtmlTextWriterStyle.BackgroundColor, "white");
            }
            // Items 5 to 8 belong to the report group. When one of them is selected, the header
            // gets dark text and the blue classes; otherwise it gets the black ones.
            if ((touched >= 5) && (touched <= 8))
            {
                but104b1.Style.Add(HtmlTextWriterStyle.Color, color_dark);
            }
            if (reportuitgeklapt==false)
            {
                if ((touched >= 5) && (touched <= 8))
                {
                    but104b1.CssClass = "adminbutbluedown";
                }
                else
                {
                    but104b1.CssClass = "adminbutblackdown";
                }
            }
            else
            {
                if ((touched >= 5) && (touched <= 8))
                {
                    but104b1.CssClass = "adminbutblueup";
                }
                else
                {
                    but104b1.CssClass = "adminbutblackup";
                }
            }

            // Defaults used if the lookup leaves the values unchanged. The report group stays
            // hidden while callcenter_license is false, and item 21 stays hidden while threadmax
            // is 0.
            bool callcenter_license = false;
            int freemax = 0;
            int timemax = 0;
            int threadmax = 0;
            int ai_license = -1;
            // get_licenses_loc fills the license values through its ref parameters. Only
            // callcenter_license and threadmax decide visibility below.
            get_licenses_loc(3, -1, ref callcenter_license, ref freemax, ref timemax, ref ai_license, ref threadmax, 4);
            int advancedsearch = freemax + timemax;

            // The report header needs the admin group expanded and the call-center license.
            // Without the license the whole report group stays hidden.
            if ((adminuitgeklapt == true) && (callcenter_license == true))
            {
                but104b1.Style.Add(HtmlTextWriterStyle.Display, "block");
            }
            else
            {
                but104b1.Style.Add(HtmlTextWriterStyle.Display, "none");
            }


            but104b1.Attributes.Add("onclick", "return leftpanel(5)");

            // When the license is absent, a "display" HTML attribute is added as well as the
            // inline style set just above.
            if (callcenter_license == false)
            {
                but104b1.Attributes.Add("display", "none");
            }

            navigateadminpanel.Controls.Add(but104b1);

            // Item 6 is indented 40px, a second level under the report header. It needs the admin
            // group expanded, the report group expanded and the license.
            Button but105b1 = new Button();
            but105b1.CssClass = "specialbutton";
            but105b1.Text = get_tekst(159);
            but105b1.Enabled = true;
            but105b1.Style.Add(HtmlTextWriterStyle.TextAlign, "left");
            but105b1.Style.Add("border-width", "1px");
            but105b1.Style.Add(HtmlTextWriterStyle.PaddingLeft, "40px");
            but105b1.ID = "but105";
            but105b1.Height = 40;
            but105b1.Style.Add(HtmlTextWriterStyle.Width, "100%");

            if (touched == 6)
            {
                but105b1.Style.Add("border-color", backgroundcolor_light);
                but105b1.Style.Add(HtmlTextWriterStyle.BackgroundColor, backgroundcolor_light);
                but105b1.Style.Add(HtmlTextWriterStyle.Color, color_dark);
            }
            else
            {
                but105b1.Style.Add("border-color", "white");
                but105b1.Style.Add(HtmlTextWriterStyle.BackgroundColor, "white");
            }
            // All three conditions must hold, so collapsing the admin group also hides the report
            // items even when report is still marked expanded.
            if ((adminuitgeklapt == true) && (reportuitgeklapt == true) && (callcenter_license == true))
            {
                but105b1.Style.Add(HtmlTextWriterStyle.Display, "block");
            }
            else
            {
                but105b1.Style.Add(HtmlTextWriterStyle.Display, "none");
            }

            but105b1.Attributes.Add("onclick", "return leftpanel(6)");
            navigateadminpanel.Controls.Add(but105b1);
            
            // Item 7 is a report item with 40px indent.
            Button but106b1 = new Button();
            but106b1.CssClass = "specialbutton";
            but106b1.Text = get_tekst(247);
            but106b1.Height = 40;
            but106b1.Style.Add(HtmlTextWriterStyle.TextAlign, "left");
            but106b1.Style.Add("border-width", "1px");
            but106b1.Style.Add(HtmlTextWriterStyle.PaddingLeft, "40px");
            but106b1.Enabled = true;
            but106b1.ID = "but106";
            but106b1.Style.Add(HtmlTextWriterStyle.Width, "100%");
            if (touched == 7)
            {
                but106b1.Style.Add("border-color", backgroundcolor_light);
                but106b1.Style.Add(HtmlTextWriterStyle.BackgroundColor, backgroundcolor_light);
                but106b1.Style.Add(HtmlTextWriterStyle.Color, color_dark);
            }
            else
            {
                but106b1.Style.Add("border-color", "white");
                but106b1.Style.Add(HtmlTextWriterStyle.BackgroundColor, "white");
            }
            but106b1.Attributes.Add("onclick", "return leftpanel(7)");
            // Item 7 has the report conditions plus queuecreator != -1, so an unreadable session
            // value hides it while items 6 and 8 stay.
            if ((adminuitgeklapt == true) && (reportuitgeklapt == true) && (callcenter_license != false) &&  (queuecreator!=-1))
            {
                but106b1.Style.Add(HtmlTextWriterStyle.Display, "block");
            }
            else
            {
                but106b1.Style.Add(HtmlTextWriterStyle.Display, "none");
            }
            navigateadminpanel.Controls.Add(but106b1);
            // Item 8 has the ID but1061 rather than a consecutive number. It is the last report
            // item and is visible under the same conditions as item 6.
            Button but1061b1 = new Button();
            but1061b1.CssClass = "specialbutton";
            but1061b1.Text = get_tekst(400);
            but1061b1.Height = 40;
            but1061b1.Style.Add(HtmlTextWriterStyle.TextAlign, "left");
            but1061b1.Style.Add("border-width", "1px");
            but1061b1.Style.Add(HtmlTextWriterStyle.PaddingLeft, "40px");
            but1061b1.Enabled = true;
            but1061b1.ID = "but1061";
            but1061b1.Style.Add(HtmlTextWriterStyle.Width, "100%");
            if (touched == 8)
            {
                but1061b1.Style.Add("border-color", backgroundcolor_light);
                but1061b1.Style.Add(HtmlTextWriterStyle.BackgroundColor, backgroundcolor_light);
                but1061b1.Style.Add(HtmlTextWriterStyle.Color, color_dark);
            }
            else
            {
                but1061b1.Style.Add("border-color", "white");
                but1061b1.Style.Add(HtmlTextWriterStyle.BackgroundColor, "white");
            }
            but1061b1.Attributes.Add("onclick", "return leftpanel(8)");
            if ((adminuitgeklapt == true) && (reportuitgeklapt == true) && (callcenter_license != false))
            {
                but1061b1.Style.Add(HtmlTextWriterStyle.Display, "block");
            }
            else
            {
                but1061b1.Style.Add(HtmlTextWriterStyle.Display, "none");
            }
            navigateadminpanel.Controls.Add(but1061b1);

            // Item 9 has the ID but1031. It sits at the 25px level under admin, not inside the
            // report group, and needs the admin group expanded and the license.
            Button but103b1b2 = new Button();
            but103b1b2.CssClass = "specialbutton";
            but103b1b2.Text = get_tekst(355);
            but103b1b2.Style.Add(HtmlTextWriterStyle.TextAlign, "left");
            but103b1b2.Style.Add("border-width", "1px");
            but103b1b2.Style.Add(HtmlTextWriterStyle.PaddingLeft, "25px");
            but103b1b2.Enabled = true;
            but103b1b2.ID = "but1031";
            but103b1b2.Style.Add(HtmlTextWriterStyle.Width, "100%");
            but103b1b2.Height = 40;
            if (touched == 9)
            {
                but103b1b2.Style.Add("border-color", backgroundcolor_light);
                but103b1b2.Style.Add(HtmlTextWriterStyle.BackgroundColor, backgroundcolor_light);
                but103b1b2.Style.Add(HtmlTextWriterStyle.Color, color_dark);
            }
            else
            {
                but103b1b2.Style.Add("border-color", "white");
                but103b1b2.Style.Add(HtmlTextWriterStyle.BackgroundColor, "white");
            }
            if ((adminuitgeklapt == true) && (callcenter_license != false))
            {
                but103b1b2.Style.Add(HtmlTextWriterStyle.Display, "block");
            }
            else
            {
                but103b1b2.Style.Add(HtmlTextWriterStyle.Display, "none");
            }

            but103b1b2.Attributes.Add("onclick", "return leftpanel(9)");
            navigateadminpanel.Controls.Add(but103b1b2);

            // Settings header, item 10, nested under admin at 25px, with the same trailing-space
            // marker as the other headers.
            Button but107b1 = new Button();
            if (settingsuitgeklapt==false)
            {
                but107b1.Text = get_tekst(325);
            }
            else
            {
                but107b1.Text = get_tekst(325) + " ";
            }
            but107b1.Style.Add(HtmlTextWriterStyle.TextAlign, "left");
            but107b1.Style.Add("border-width", "1px");
            but107b1.Style.Add(HtmlTextWriterStyle.PaddingLeft, "25px");
            but107b1.Enabled = true;
            but107b1.ID = "but107";
            but107b1.Height = 40;
            but107b1.Style.Add(HtmlTextWriterStyle.Width, "100%");
            if (touched == 10)
            {
                but107b1.Style.Add("border-color", backgroundcolor_light);
                but107b1.Style.Add(HtmlTextWriterStyle.BackgroundColor, backgroundcolor_light);
                but107b1.Style.Add(HtmlTextWriterStyle.Color, color_dark);
            }
            else
            {
                but107b1.Style.Add("border-color", "white");
                but107b1.Style.Add(HtmlTextWriterStyle.BackgroundColor, "white");
            }
            // Items 10 to 15, 18 and 19 count as the settings selection here and get the dark text
            // and blue classes. Item 20 is not in this list.
            if (((touched >= 10) && (touched <= 15)) || (touched==18) || (touched==19))
            {
                but107b1.Style.Add(HtmlTextWriterStyle.Color, color_dark);
            }
            if (settingsuitgeklapt == false)
            {
                if (((touched >= 10) && (touched <= 15)) || (touched == 18) || (touched == 19))
                {
                    but107b1.CssClass = "adminbutbluedown";
                }
                else
                {
                    but107b1.CssClass = "adminbutblackdown";
                }
            }
            else
            {
                if (((touched >= 10) && (touched <= 15)) || (touched == 18) || (touched == 19))
                {
                    but107b1.CssClass = "adminbutblueup";
                }
                else
                {
                    but107b1.CssClass = "adminbutblackup";
                }
            }
            // The settings header needs the admin group expanded and a readable queuecreator. It
            // does not depend on the license.
            if ((adminuitgeklapt == true) && (queuecreator!=-1))
            {
                but107b1.Style.Add(HtmlTextWriterStyle.Display, "block");
            }
            else
            {
                but107b1.Style.Add(HtmlTextWriterStyle.Display, "none");
            }

            but107b1.Attributes.Add("onclick", "return leftpanel(10)");
            navigateadminpanel.Controls.Add(but107b1);
            // Item 11 is a settings item with 40px indent.
            Button but108b1 = new Button();
            but108b1.CssClass = "specialbutton";
            but108b1.Text = get_tekst(326);
            but108b1.Enabled = true;
            but108b1.Style.Add(HtmlTextWriterStyle.TextAlign, "left");
            but108b1.Style.Add("border-width", "1px");
            but108b1.Style.Add(HtmlTextWriterStyle.PaddingLeft, "40px");
            but108b1.ID = "but108";
            but108b1.Height = 40;
            but108b1.Style.Add(HtmlTextWriterStyle.Width, "100%");
            if (touched == 11)
            {
                but108b1.Style.Add("border-color", backgroundcolor_light);
                but108b1.Style.Add(HtmlTextWriterStyle.BackgroundColor, backgroundcolor_light);
                but108b1.Style.Add(HtmlTextWriterStyle.Color, color_dark);
            }
            else
            {
                but108b1.Style.Add("border-color", "white");
                but108b1.Style.Add(HtmlTextWriterStyle.BackgroundColor, "white");
            }
            // Items 11, 12 and 13 share one condition: the admin group expanded, the settings
            // group expanded and queuecreator != -1.
            if ((adminuitgeklapt == true) && (settingsuitgeklapt == true) && (queuecreator != -1))
            {
                but108b1.Style.Add(HtmlTextWriterStyle.Display, "block");
            }
            else
            {
                but108b1.Style.Add(HtmlTextWriterStyle.Display, "none");
            }

            but108b1.Attributes.Add("onclick", "return leftpanel(11)");
            navigateadminpanel.Controls.Add(but108b1);
            // Item 12, same visibility as item 11.
            Button but109b1 = new Button();
            but109b1.CssClass = "specialbutton";
            but109b1.Text = get_tekst(327);
            but109b1.Enabled = true;
            but109b1.Style.Add(HtmlTextWriterStyle.TextAlign, "left");
            but109b1.Style.Add("border-width", "1px");
            but109b1.Style.Add(HtmlTextWriterStyle.PaddingLeft, "40px");
            but109b1.ID = "but109";
            but109b1.Height = 40;
            but109b1.Style.Add(HtmlTextWriterStyle.Width, "100%");
            if (touched == 12)
            {
                but109b1.Style.Add("border-color", backgroundcolor_light);
                but109b1.Style.Add(HtmlTextWriterStyle.BackgroundColor, backgroundcolor_light);
                but109b1.Style.Add(HtmlTextWriterStyle.Color, color_dark);
            }
            else
            {
                but109b1.Style.Add("border-color", "white");
                but109b1.Style.Add(HtmlTextWriterStyle.BackgroundColor, "white");
            }
            if ((adminuitgeklapt == true) && (settingsuitgeklapt == true) && (queuecreator != -1))
            {
                but109b1.Style.Add(HtmlTextWriterStyle.Display, "block");
            }
            else
            {
                but109b1.Style.Add(HtmlTextWriterStyle.Display, "none");
            }

            but109b1.Attributes.Add("onclick", "return leftpanel(12)");
            navigateadminpanel.Controls.Add(but109b1);
            // Item 13, same visibility as item 11.
            Button but110b1 = new Button();
            but110b1.CssClass = "specialbutton";
            but110b1.Text = get_tekst(462);
            but110b1.Enabled = true;
            but110b1.Style.Add(HtmlTextWriterStyle.TextAlign, "left");
            but110b1.Style.Add("border-width", "1px");
            but110b1.Style.Add(HtmlTextWriterStyle.PaddingLeft, "40px");
            but110b1.ID = "but110";
            but110b1.Height = 40;
            but110b1.Style.Add(HtmlTextWriterStyle.Width, "100%");
            if (touched == 13)
            {
                but110b1.Style.Add("border-color", backgroundcolor_light);
                but110b1.Style.Add(HtmlTextWriterStyle.BackgroundColor, backgroundcolor_light);
                but110b1.Style.Add(HtmlTextWriterStyle.Color, color_dark);
            }
            else
            {
                but110b1.Style.Add("border-color", "white");
                but110b1.Style.Add(HtmlTextWriterStyle.BackgroundColor, "white");
            }
            if ((adminuitgeklapt == true) && (settingsuitgeklapt == true) && (queuecreator != -1))
            {
                but110b1.Style.Add(HtmlTextWriterStyle.Display, "block");
            }
            else
            {
                but110b1.Style.Add(HtmlTextWriterStyle.Display, "none");
            }

            but110b1.Attributes.Add("onclick", "return leftpanel(13)");
            navigateadminpanel.Controls.Add(but110b1);
            // Item 14 is a settings item at 40px.
            Button but111b1 = new Button();
            but111b1.CssClass = "specialbutton";
            but111b1.Text = get_tekst(463);
            but111b1.Enabled = true;
            but111b1.Style.Add(HtmlTextWriterStyle.TextAlign, "left");
            but111b1.Style.Add("border-width", "1px");
            but111b1.Style.Add(HtmlTextWriterStyle.PaddingLeft, "40px");
            but111b1.ID = "but111";
            but111b1.Height = 40;
            but111b1.Style.Add(HtmlTextWriterStyle.Width, "100%");
            if (touched == 14)
            {
                but111b1.Style.Add("border-color", backgroundcolor_light);
                but111b1.Style.Add(HtmlTextWriterStyle.BackgroundColor, backgroundcolor_light);
                but111b1.Style.Add(HtmlTextWriterStyle.Color, color_dark);
            }
            else
            {
                but111b1.Style.Add("border-color", "white");
                but111b1.Style.Add(HtmlTextWriterStyle.BackgroundColor, "white");
            }
            // Items 14 and 15 also need the call-center license, on top of the conditions for
            // items 11 to 13.
            if ((adminuitgeklapt == true) && (settingsuitgeklapt == true) && (queuecreator != -1) && (callcenter_license == true))
            {
                but111b1.Style.Add(HtmlTextWriterStyle.Display, "block");
            }
            else
            {
                but111b1.Style.Add(HtmlTextWriterStyle.Display, "none");
            }

            but111b1.Attributes.Add("onclick", "return leftpanel(14)");
            navigateadminpanel.Controls.Add(but111b1);
            // Item 15, same visibility as item 14.
            Button but112b1 = new Button();
            but112b1.CssClass = "specialbutton";
            but112b1.Text = get_tekst(506);
            but112b1.Enabled = true;
            but112b1.Style.Add(HtmlTextWriterStyle.TextAlign, "left");
            but112b1.Style.Add("border-width", "1px");
            but112b1.Style.Add(HtmlTextWriterStyle.PaddingLeft, "40px");
            but112b1.ID = "but112";
            but112b1.Height = 40;
            but112b1.Style.Add(HtmlTextWriterStyle.Width, "100%");
            if (touched == 15)
            {
                but112b1.Style.Add("border-color", backgroundcolor_light);
                but112b1.Style.Add(HtmlTextWriterStyle.BackgroundColor, backgroundcolor_light);
                but112b1.Style.Add(HtmlTextWriterStyle.Color, color_dark);
            }
            else
            {
                but112b1.Style.Add("border-color", "white");
                but112b1.Style.Add(HtmlTextWriterStyle.BackgroundColor, "white");
            }
            if ((adminuitgeklapt == true) && (settingsuitgeklapt == true) && (queuecreator != -1) && (callcenter_license == true))
            {
                but112b1.Style.Add(HtmlTextWriterStyle.Display, "block");
            }
            else
            {
                but112b1.Style.Add(HtmlTextWriterStyle.Display, "none");
            }

            but112b1.Attributes.Add("onclick", "return leftpanel(15)");
            navigateadminpanel.Controls.Add(but112b1);

            // Item 18 is placed after item 15 in the menu. It has the same visibility rule as
            // items 11 to 13.
            Button but118b1 = new Button();
            but118b1.CssClass = "specialbutton";
            but118b1.Text = get_tekst(579);
            but118b1.Enabled = true;
            but118b1.Style.Add(HtmlTextWriterStyle.TextAlign, "left");
            but118b1.Style.Add("border-width", "1px");
            but118b1.Style.Add(HtmlTextWriterStyle.PaddingLeft, "40px");
            but118b1.ID = "but118";
            but118b1.Height = 40;
            but118b1.Style.Add(HtmlTextWriterStyle.Width, "100%");
            if (touched == 18)
            {
                but118b1.Style.Add("border-color", backgroundcolor_light);
                but118b1.Style.Add(HtmlTextWriterStyle.BackgroundColor, backgroundcolor_light);
                but118b1.Style.Add(HtmlTextWriterStyle.Color, color_dark);
            }
            else
            {
                but118b1.Style.Add("border-color", "white");
                but118b1.Style.Add(HtmlTextWriterStyle.BackgroundColor, "white");
            }
            if ((adminuitgeklapt == true) && (settingsuitgeklapt == true) && (queuecreator != -1))
            {
                but118b1.Style.Add(HtmlTextWriterStyle.Display, "block");
            }
            else
            {
                but118b1.Style.Add(HtmlTextWriterStyle.Display, "none");
            }
            but118b1.Attributes.Add("onclick", "return leftpanel(18)");
            navigateadminpanel.Controls.Add(but118b1);
            // Item 19, same visibility rule as item 18.
            Button but119 = new Button();
            but119.CssClass = "specialbutton";
            but119.Text = get_tekst(588);
            but119.Enabled = true;
            but119.Style.Add(HtmlTextWriterStyle.TextAlign, "left");
            but119.Style.Add("border-width", "1px");
            but119.Style.Add(HtmlTextWriterStyle.PaddingLeft, "40px");
            but119.ID = "but119";
            but119.Height = 40;
            but119.Style.Add(HtmlTextWriterStyle.Width, "100%");
            if (touched == 19)
            {
                but119.Style.Add("border-color", backgroundcolor_light);
                but119.Style.Add(HtmlTextWriterStyle.BackgroundColor, backgroundcolor_light);
                but119.Style.Add(HtmlTextWriterStyle.Color, color_dark);
            }
            else
            {
                but119.Style.Add("border-color", "white");
                but119.Style.Add(HtmlTextWriterStyle.BackgroundColor, "white");
            }
            if ((adminuitgeklapt == true) && (settingsuitgeklapt == true) && (queuecreator != -1))
            {
                but119.Style.Add(HtmlTextWriterStyle.Display, "block");
            }
            else
            {
                but119.Style.Add(HtmlTextWriterStyle.Display, "none");
            }
            but119.Attributes.Add("onclick", "return leftpanel(19)");
            navigateadminpanel.Controls.Add(but119);
            // Item 20 is the last settings item.
            Button but120 = new Button();
            but120.CssClass = "specialbutton";
            but120.Text = get_tekst(600);
            but120.Enabled = true;
            but120.Style.Add(HtmlTextWriterStyle.TextAlign, "left");
            but120.Style.Add("border-width", "1px");
            but120.Style.Add(HtmlTextWriterStyle.PaddingLeft, "40px");
            but120.ID = "but120";
            but120.Height = 40;
            but120.Style.Add(HtmlTextWriterStyle.Width, "100%");
            if (touched == 20)
            {
                but120.Style.Add("border-color", backgroundcolor_light);
                but120.Style.Add(HtmlTextWriterStyle.BackgroundColor, backgroundcolor_light);
                but120.Style.Add(HtmlTextWriterStyle.Color, color_dark);
            }
            else
            {
                but120.Style.Add("border-color", "white");
                but120.Style.Add(HtmlTextWriterStyle.BackgroundColor, "white");
            }
            // Item 20 needs only the admin group and the settings group expanded. It does not
            // check queuecreator or the license.
            if ((adminuitgeklapt == true) && (settingsuitgeklapt == true))
            {
                but120.Style.Add(HtmlTextWriterStyle.Display, "block");
            }
            else
            {
                but120.Style.Add(HtmlTextWriterStyle.Display, "none");
            }

            but120.Attributes.Add("onclick", "return leftpanel(20)");
            
            navigateadminpanel.Controls.Add(but120);

            // Licenses header, item 16. It is placed after the whole settings block even though
            // its number is lower than 18 to 20.
            Button but113b1 = new Button();
            if (licensesuitgeklapt == false)
            {
                but113b1.Text = get_tekst(560);
            }
            else
            {
                but113b1.Text = get_tekst(560) + " ";
            }
            but113b1.Style.Add(HtmlTextWriterStyle.TextAlign, "left");
            but113b1.Style.Add("border-width", "1px");
            but113b1.Style.Add(HtmlTextWriterStyle.PaddingLeft, "25px");
            but113b1.Enabled = true;
            but113b1.ID = "but113";
            but113b1.Height = 40;
            but113b1.Style.Add(HtmlTextWriterStyle.Width, "100%");
            if (touched == 16)
            {
                but113b1.Style.Add("border-color", backgroundcolor_light);
                but113b1.Style.Add(HtmlTextWriterStyle.BackgroundColor, backgroundcolor_light);
                but113b1.Style.Add(HtmlTextWriterStyle.Color, color_dark);
            }
            else
            {
                but113b1.Style.Add("border-color", "white");
                but113b1.Style.Add(HtmlTextWriterStyle.BackgroundColor, "white");
            }
            // Items 16 and 17 form the licenses selection and get the dark text and blue classes.
            if ((touched >= 16) && (touched <= 17))
            {
                but113b1.Style.Add(HtmlTextWriterStyle.Color, color_dark);
            }
            if (licensesuitgeklapt == false)
            {
                if ((touched >= 16) && (touched <= 17))
                {
                    but113b1.CssClass = "adminbutbluedown";
                }
                else
                {
                    but113b1.CssClass = "adminbutblackdown";
                }
            }
            else
            {
                if ((touched >= 16) && (touched <= 17))
                {
                    but113b1.CssClass = "adminbutblueup";
                }
                else
                {
                    but113b1.CssClass = "adminbutblackup";
                }
            }
            // The licenses header needs the admin group expanded and queuecreator != -1.
            if ((adminuitgeklapt == true) && (queuecreator != -1))
            {
                but113b1.Style.Add(HtmlTextWriterStyle.Display, "block");
            }
            else
            {
                but113b1.Style.Add(HtmlTextWriterStyle.Display, "none");
            }

            but113b1.Attributes.Add("onclick", "return leftpanel(16)");
            navigateadminpanel.Controls.Add(but113b1);

            // Item 17 is the single item inside the licenses group, with 40px indent.
            Button but114 = new Button();
            but114.CssClass = "specialbutton";
            but114.Text = get_tekst(561);
            but114.Enabled = true;
            but114.Style.Add(HtmlTextWriterStyle.TextAlign, "left");
            but114.Style.Add("border-width", "1px");
            but114.Style.Add(HtmlTextWriterStyle.PaddingLeft, "40px");
            but114.ID = "but114";
            but114.Height = 40;
            but114.Style.Add(HtmlTextWriterStyle.Width, "100%");
            if (touched == 17)
            {
                but114.Style.Add("border-color", backgroundcolor_light);
                but114.Style.Add(HtmlTextWriterStyle.BackgroundColor, backgroundcolor_light);
                but114.Style.Add(HtmlTextWriterStyle.Color, color_dark);
            }
            else
            {
                but114.Style.Add("border-color", "white");
                but114.Style.Add(HtmlTextWriterStyle.BackgroundColor, "white");
            }
            // Item 17 needs the admin group expanded, the licenses group expanded and a readable
            // queuecreator.
            if ((adminuitgeklapt == true) && (licensesuitgeklapt == true) && (queuecreator != -1))
            {
                but114.Style.Add(HtmlTextWriterStyle.Display, "block");
            }
            else
            {
                but114.Style.Add(HtmlTextWriterStyle.Display, "none");
            }

            but114.Attributes.Add("onclick", "return leftpanel(17)");
            navigateadminpanel.Controls.Add(but114);

            // Item 21 is at the 25px level under admin and belongs to none of the groups.
            Button but115 = new Button();
            but115.CssClass = "specialbutton";
            but115.Text = get_tekst(626);
            but115.Style.Add(HtmlTextWriterStyle.TextAlign, "left");
            but115.Style.Add("border-width", "1px");
            but115.Style.Add(HtmlTextWriterStyle.PaddingLeft, "25px");
            but115.Enabled = true;
            but115.ID = "but115";
            but115.Height = 40;
            but115.Style.Add(HtmlTextWriterStyle.Width, "100%");
            if (touched == 21)
            {
                but115.Style.Add("border-color", backgroundcolor_light);
                but115.Style.Add(HtmlTextWriterStyle.BackgroundColor, backgroundcolor_light);
                but115.Style.Add(HtmlTextWriterStyle.Color, color_dark);
            }
            else
            {
                but115.Style.Add("border-color", "white");
                but115.Style.Add(HtmlTextWriterStyle.BackgroundColor, "white");
            }
            // Item 21 appears when the admin group is expanded and the license lookup reported a
            // threadmax above 0.
            if ((adminuitgeklapt == true) && (threadmax > 0))

            {
                but115.Style.Add(HtmlTextWriterStyle.Display, "block");
            }
            else
            {
                but115.Style.Add(HtmlTextWriterStyle.Display, "none");
            }
            but115.Attributes.Add("onclick", "return leftpanel(21)");
            navigateadminpanel.Controls.Add(but115);

            // Packs the resulting state: currentzichtbaar * 1000, plus 200 for licenses, 100 for
            // settings, 10 for admin and 1 for report. For example, current item 11 with settings
            // and admin expanded gives 11000 + 100 + 10 = 11110. Settings and licenses together
            // add 300, which matches the digit 3 used in showmode.
            long function = (currentzichtbaar * 1000) + (licensesuitgeklapt?200:0) + ((settingsuitgeklapt == true) ? 100 : 0) + ((adminuitgeklapt == true) ? 10 : 0) + ((reportuitgeklapt == true) ? 1 : 0);
            // The packed state is stored in HiddenFieldfunction on the page.
            HiddenFieldfunction.Text = string.Format("{0}", function);
            VGglobal.global_log_to_file("admin", string.Format(string.Format("setting hiddenfieldfunction to {0}", HiddenFieldfunction.Text)), 555, 4);
            // The whole menu is disabled while a record is being edited or deleted, that is, while
            // either hidden id field is non-empty.
            if ((hiddenrecordid.Text == "") && (hiddendeleterecordid.Text == ""))
            {
                VGglobal.global_log_to_file("admin", string.Format("setting pan100 to enabled"), 1310, 4);
                navigateadminpanel.Enabled = true;
            }
            else
            {
                VGglobal.global_log_to_file("admin", string.Format("setting pan100 to disabled"), 1311, 4);
                navigateadminpanel.Enabled = false;
            }
            // The menu is added to UpdatePanel1 before the overlay panel and the content, and that
            // order sets the render order inside the panel.
            UpdatePanel1.ContentTemplateContainer.Controls.Add(navigateadminpanel);
            
            // The overlay panel gets no children here. Its only role in this method is to be
            // hidden or visible alongside the disabled menu.
            Panel pan2d5 = new Panel();
            // With view state off, the panel's display style is not carried into the next postback
            // and is set again on every build.
            pan2d5.EnableViewState = false;
            pan2d5.CssClass = "adminraincloud";
            pan2d5.ID = "adminraincloud";


            // The overlay is hidden with display none when no record is being edited or deleted,
            // and left visible otherwise.
            if ((hiddenrecordid.Text == "") && (hiddendeleterecordid.Text == ""))
            {
                pan2d5.Style.Add("display", "none");
            }

            UpdatePanel1.ContentTemplateContainer.Controls.Add(pan2d5);
            
        }
        catch (Exception ex)
        {
            // A failure while building the menu is logged and not rethrown, so the content section
            // below still runs and the content can appear without a menu.
            VGglobal.global_log_to_file("admin", string.Format("Error in buidling navigatepanel: {0}", ex.Message), 1309, 0);
        }

        // Marks the start of the content stage for the error log below.
        waarde = 101;

        #region admincontent


        try
        {
            // pan2 ("admincontent") wraps pandash111 ("panadmincontenttop"), and every content
            // builder writes into pandash111.
            Panel pan2 = new Panel();
            
            pan2.CssClass = "admincontent";
            pan2.HorizontalAlign = HorizontalAlign.Left;
            
            pan2.ID = "admincontent";
            Panel pandash111 = new Panel();
            pandash111.CssClass = "panadmincontenttop";

            pandash111.ID = "panadmincontenttop";
            pandash111.HorizontalAlign = HorizontalAlign.Left;

            
            
            

            // An empty hiddenrecordid means browse mode, where the content is chosen by item
            // number. A non-empty value switches to edit mode for that record.
            if (hiddenrecordid.Text == "")
            {
                
                // Each test compares against the same single value, so at most one of these
                // builders runs. Header numbers reach this point only when currentzichtbaar held
                // one.
                if (touched == 1)
                {
                    create_admin_home(pandash111);
                }
                
                if (touched == 7)
                {
                    create_admin_smtp(pandash111);
                }
                if (touched == 8)
                {
                    create_admin_requestreport(pandash111);
                }
                if (touched == 11)
                {
                    create_admin_retention(pandash111);
                }
                
                if (touched == 12)
                {
                    create_admin_ldap(pandash111);
                }
                if (touched == 13)
                {
                    create_admin_language(pandash111);
                }

                // Items 3, 4, 6, 9, 14, 15 and 21 share one builder, which receives the item
                // number to pick its content.
                if ((touched == 3) || (touched == 4) || (touched == 6) || (touched == 9) || (touched == 14) || (touched == 15) || (touched == 21))
                {
                    create_admin_generic(pandash111, touched);
                }

                //export

                if (touched == 17)
                {
                    // Item 17 builds the export view inside the licenses group.
                    create_export_missedcalls(pandash111);
                }

                if (touched == 18)
                {
                    create_settings_missedcalls(pandash111);
                }

                if (touched == 19)
                {
                    create_settings_wallboard(pandash111);
                }

                if (touched == 20)
                {
                    create_settings_automaticlogout(pandash111);
                }

                
                // After the item builder, create_admin_delete runs on every browse build with the
                // same panel and item number. The bool says whether a delete is pending, and the
                // string carries the text of hiddendeleterecordid.
                if (hiddendeleterecordid.Text != "")
                {
                    try
                    {
                        sort0toelatenwaarde = hiddendeleterecordid.Text;
                    }
                    catch (Exception)
                    {
                        sort0toelatenwaarde = String.Empty;
                    }

                    create_admin_delete(pandash111,touched, sort0toelatenwaarde,true);
                }
                else
                {
                    // With no pending delete, an empty value is passed together with false.
                    sort0toelatenwaarde = String.Empty;

                    create_admin_delete(pandash111, touched, sort0toelatenwaarde, false);                    
                }
            }
            else
            {
                try
                {
                    // A non-numeric hiddenrecordid is turned into record id 0, which is then
                    // passed to the edit builder.
                    recordid = Convert.ToInt32(hiddenrecordid.Text);
                }
                catch (Exception)
                {
                    recordid = 0;
                }

                // HiddenAdminSort0 is cleared before the edit view is built.
                HiddenAdminSort0.Text = "";
                // The edit view replaces the item builders and the delete builder for this
                // request.
                create_admin_edit(pandash111, touched, recordid);
            }

            // pandash111 is attached to pan2 before pan2 is added to UpdatePanel1.
            pan2.Controls.Add(pandash111);
            waarde = 102;
            
            waarde = 104;
            UpdatePanel1.ContentTemplateContainer.Controls.Add(pan2);
            waarde = 105;
            // The error label is added after the builders' controls, so it renders below the
            // content. Its ID "erroradmin" gives it a fixed name.
            Label l17 = new Label();
            l17.Text = "";
            l17.ID = "erroradmin";
            l17.CssClass = "erroradminmessage";
            // With view state disabled, the label's text is not kept across postbacks, and it
            // starts from the empty text set above on each build.
            l17.ViewStateMode = ViewStateMode.Disabled;
            pandash111.Controls.Add(l17);
            waarde = 106;
        }
        catch (Exception ex)
        {
            // The logged waarde shows how far the content section got: 101 means a builder or the
            // record-id step failed, and 105 means pan2 was already added to UpdatePanel1.
            VGglobal.global_log_to_file("admin", string.Format("{1} Error in create_administrative_tool: {0}", ex.Message, waarde), 2309, 0);
        }

        #endregion admincontent
    }
}
