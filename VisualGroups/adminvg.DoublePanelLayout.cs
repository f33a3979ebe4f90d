/*
 * Builds and switches parts of the admin page's user interface. The dropdown handler stores the
 * chosen frequency type in session state. It then shows the schedule controls (weekday boxes,
 * interval, execution time and three labels) or hides them behind an info label.
 * create_doublepanel appends a two-column layout to a given Panel: header labels, a search row,
 * header panels, scrolling content panels and a column of move buttons. It hands the header pair
 * and then the content pair to create_gentable. Every generated ID ends in the admintype, and the
 * client-side handlers receive the same number, so each admin type's controls get distinct IDs.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;


public partial class adminvg : System.Web.UI.Page
{

    /// <summary>
    /// Finds the thirteen schedule controls by ID and acts only if all are present. "0" shows the
    /// schedule inputs and hides the info label. Any other value hides the inputs and shows the
    /// info label: text 300 for "1", text 301 for anything else.
    /// </summary>
    private void Frequencytype_SelectedIndexChangedInAdminreport(object sender, EventArgs e)
    {
        // A direct cast, so a sender that is not a DropDownList throws InvalidCastException here.
        DropDownList ddl = (DropDownList)sender;

        // Page.FindControl returns null when no control with this ID exists in the page's naming
        // container; the cast keeps that null, which the guard below catches.
        CheckBox monday = (CheckBox)Page.FindControl("monday");
        CheckBox tuesday = (CheckBox)Page.FindControl("tuesday");
        CheckBox wednesday = (CheckBox)Page.FindControl("wednesday");
        CheckBox thursday = (CheckBox)Page.FindControl("thursday");
        CheckBox friday = (CheckBox)Page.FindControl("friday");
        CheckBox saturday = (CheckBox)Page.FindControl("saturday");
        CheckBox sunday = (CheckBox)Page.FindControl("sunday");
        TextBox frequencyexecutiontime = (TextBox)Page.FindControl("frequencyexecutiontime");



        DropDownList Interval_in_minutes = (DropDownList)Page.FindControl("interval_in_minutes");
        Label labreportinfo = (Label)Page.FindControl("labreportinfo");

        Label lab54 = (Label)Page.FindControl("lab54");
        Label lab56 = (Label)Page.FindControl("lab56");
        Label lab153 = (Label)Page.FindControl("lab153");
        // If any one control is missing, nothing is logged, stored or restyled; the handler simply
        // returns.
        if (monday != null && tuesday != null && wednesday != null && thursday != null && friday != null && saturday != null && sunday != null &&
            Interval_in_minutes != null && frequencyexecutiontime != null && labreportinfo != null && lab54 != null && lab153 != null && lab56 != null)
        {

            VGglobal.global_log_to_file("admin", string.Format("Received value {0} and setting session", ddl.SelectedValue), 55, 4);
            // Stored as the raw string value, so later requests read "0", "1" or another value
            // exactly as the dropdown sent it.
            Session["reporttypevar"] = ddl.SelectedValue;
            // Only the exact string "0" counts as the scheduled case; an empty value falls to the
            // else branch.
            if (ddl.SelectedValue == "0")
            {
                // Style.Add on a key that is already set replaces its value, so switching back and
                // forth between types keeps one display entry per control.
                monday.Style.Add("display", "inline-block");
                tuesday.Style.Add("display", "inline-block");
                wednesday.Style.Add("display", "inline-block");
                thursday.Style.Add("display", "inline-block");
                friday.Style.Add("display", "inline-block");
                saturday.Style.Add("display", "inline-block");
                sunday.Style.Add("display", "inline-block");


                Interval_in_minutes.Style.Add("display", "inline-block");
                frequencyexecutiontime.Style.Add("display", "inline-block");


                lab54.Style.Add("display", "inline-block");
                lab56.Style.Add("display", "inline-block");
                lab153.Style.Add("display", "inline-block");

                // In the "0" case the info text is hidden, but its Text keeps whatever an earlier
                // call assigned.
                labreportinfo.Style.Add("display", "none");

            }
            else
            {
                // Every schedule control that the "0" branch shows is hidden here, so the two
                // branches leave opposite visibility.
                monday.Style.Add("display", "none");
                tuesday.Style.Add("display", "none");
                wednesday.Style.Add("display", "none");
                thursday.Style.Add("display", "none");
                friday.Style.Add("display", "none");
                saturday.Style.Add("display", "none");
                sunday.Style.Add("display", "none");

                Interval_in_minutes.Style.Add("display", "none");
                frequencyexecutiontime.Style.Add("display", "none");

                lab54.Style.Add("display", "none");
                lab56.Style.Add("display", "none");
                lab153.Style.Add("display", "none");

                // Example: "1" gives text 300; "2" or any other non-"0" value gives text 301.
                if (ddl.SelectedValue == "1")
                {
                    labreportinfo.Text = get_tekst(300);
                }
                else
                {
                    labreportinfo.Text = get_tekst(301);
                }
                // Uses block rather than inline-block, so the info text takes a line of its own.
                labreportinfo.Style.Add("display", "block");

            }



        }
    }
    /// <summary>
    /// Appends controls to pan0 in a fixed order; admintype selects texts, widths, IDs and CSS
    /// classes, and curselitem only passes through to create_gentable. Example for admintype 3:
    /// labels use texts 95 and 96, the first label is 34% wide, the search div gets id searchleft_3
    /// and class searchleft34, the group dropdown is hidden, and the content panels get
    /// leftdoublepanelcontentsmall and rightdoublepanelcontentbig.
    /// </summary>
    private void create_doublepanel(Panel pan0, int admintype, int curselitem)
    {
        Label lab;

        // Only type 1 wraps the first header label in a searchleft1 div; the matching close is
        // added right after the label.
        if (admintype == 1)
        {
            Literal l1div = new Literal();
            l1div.Text = @"<div class=""searchleft1"">";
            pan0.Controls.Add(l1div);

        }
        lab = new Label();

        // Types 103 and 204 share text 520, 104 uses 487, types 3, 6, 9 and 21 use 95, and every
        // other type uses 32.
        if (admintype == 103 || admintype == 204)
            lab.Text = get_tekst(520);
        else if (admintype == 104)
            lab.Text = get_tekst(487);
        else if (admintype == 3 || admintype == 6 || admintype == 9 || admintype == 21)
            lab.Text = get_tekst(95);
        else
            lab.Text = get_tekst(32);

        lab.ID = string.Format("lab42_{0}", admintype);
        lab.Style.Add(HtmlTextWriterStyle.FontWeight, "bold");

        // Type 1 gets no width here; types 3 and 4 get 34%, all others 54%.
        if (admintype != 1)
        {
            if (admintype == 3 || admintype == 4)
                lab.Style.Add(HtmlTextWriterStyle.Width, "34%");
            else
                lab.Style.Add(HtmlTextWriterStyle.Width, "54%");
        }
        lab.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
        lab.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
        lab.Style.Add(HtmlTextWriterStyle.Display, "inline-block");

        pan0.Controls.Add(lab);

        if (admintype == 1)
        {
            Literal ls4 = new Literal();
            ls4.Text = @"</div>";
            pan0.Controls.Add(ls4);
        }
        // Same mapping as the first label, except type 31 has its own text, 637, for this second
        // label only.
        lab = new Label();
        if (admintype == 103 || admintype == 204)
            lab.Text = get_tekst(521);
        else if (admintype == 104)
            lab.Text = get_tekst(488);
        else if (admintype == 3 || admintype == 6 || admintype == 9 || admintype == 21)
            lab.Text = get_tekst(96);
        else if (admintype == 31)
            lab.Text = get_tekst(637);
        else
            lab.Text = get_tekst(33);


        lab.ID = string.Format("lab43_{0}", admintype);



        lab.Style.Add(HtmlTextWriterStyle.FontWeight, "bold");
        // Type 1 indents the second label by 5%; all others get no left margin.
        if (admintype == 1)
        {
            lab.Style.Add(HtmlTextWriterStyle.MarginLeft, "5%");
        }
        else
            lab.Style.Add(HtmlTextWriterStyle.MarginLeft, "0px");
        lab.Style.Add(HtmlTextWriterStyle.PaddingLeft, "0px");

        lab.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
        lab.Style.Add(HtmlTextWriterStyle.Display, "inline-block");

        pan0.Controls.Add(lab);
        Literal l0 = new Literal();
        l0.Text = "<br />";

        pan0.Controls.Add(l0);





        // Opens the search-row div; ls2 closes it after the group dropdown and the left search
        // box.
        Literal ls1 = new Literal();
        if (admintype == 1)
        {
            ls1.Text = @"<div class=""searchleft1"">";
        }
        else if (admintype == 3 || admintype == 4)
            ls1.Text = string.Format(@"<div id=""searchleft_{0}"" class=""searchleft34"">", admintype);
        else
            ls1.Text = @"<div class=""searchleft"">";
        pan0.Controls.Add(ls1);

        DropDownList ddl1 = new DropDownList();
        ddl1.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");

        ddl1.ID = string.Format("genlgroup_{0}", admintype);
        // No postback on change; the onchange attribute returns the result of
        // groupchange(admintype), so the selection is handled in client script.
        ddl1.AutoPostBack = false;
        ddl1.Attributes.Add("onchange", string.Format("return groupchange({0})", admintype));
        ddl1.Width = 100;

        // For these types the dropdown is still rendered with its ID but hidden, and it is never
        // filled with groups.
        if (admintype == 3 || admintype == 6 ||
            admintype == 9 || admintype == 21 ||
            admintype == 104 || admintype == 103 ||
            admintype == 204)
        {
            ddl1.Style.Add("display", "none");
        }
        else
            fill_drop_with_groups(ddl1);


        pan0.Controls.Add(ddl1);


        // The left search box calls genkeyup with 0 and the right one with 1, each alongside the
        // admintype, so a single script function serves both sides.
        TextBox tb1 = new TextBox();

        string tempnamesearch = string.Format("genlsearchbox_{0}", admintype);
        tb1.ID = tempnamesearch;
        tb1.Style.Add(HtmlTextWriterStyle.Width, "9vw");
        tb1.Style.Add("float", "right");

        tb1.Style.Add(HtmlTextWriterStyle.MarginBottom, "1px");
        // Both search boxes use text 0 as their placeholder.
        tb1.Attributes["placeholder"] = get_tekst(0);
        tb1.Attributes.Add("onkeyup", string.Format("return genkeyup(0,{0});", admintype));

        pan0.Controls.Add(tb1);


        Literal ls2 = new Literal();
        ls2.Text = @"</div>";
        pan0.Controls.Add(ls2);

        // Only type 4 wraps the right search box in a div with id searchright_4.
        if (admintype == 4)
        {
            Literal ls2_11234 = new Literal();
            ls2_11234.Text = string.Format(@"<div id=""searchright_{0}"">", admintype);
            pan0.Controls.Add(ls2_11234);
        }
        TextBox tb2 = new TextBox();

        string tempnamesearch2 = string.Format("genrsearchbox_{0}", admintype);
        tb2.ID = tempnamesearch2;
        tb2.Style.Add(HtmlTextWriterStyle.Width, "9vw");
        tb2.Style.Add("float", "right");

        if (admintype == 1)
        {
            tb2.Style.Add(HtmlTextWriterStyle.MarginRight, "3%");
        }
        else
            tb2.Style.Add(HtmlTextWriterStyle.MarginRight, "1%");
        tb2.Style.Add(HtmlTextWriterStyle.MarginBottom, "1px");

        tb2.Attributes["placeholder"] = get_tekst(0);
        tb2.Attributes.Add("onkeyup", string.Format("return genkeyup(1,{0});", admintype));

        pan0.Controls.Add(tb2);
        if (admintype == 4)
        {
            Literal ls2_32423 = new Literal();
            ls2_32423.Text = @"</div>";
            pan0.Controls.Add(ls2_32423);
        }

        Literal l1 = new Literal();
        l1.Text = "<br />";
        pan0.Controls.Add(l1);

        // Opens the div that holds both panel pairs; l6 closes it after the right content panel.
        Literal ls3 = new Literal();
        ls3.Text = @"<div>";
        pan0.Controls.Add(ls3);



        // Left header panel. The Center alignment set here is replaced by the Left assignment a
        // few lines below.
        Panel p1 = new Panel();
        p1.HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Center;
        p1.ID = string.Format("pan15_{0}", admintype);

        p1.BorderWidth = 1;
        // The bottom border is set to zero after BorderWidth, so the header panel shows only its
        // top and side borders.
        p1.Style.Add("border-bottom-width", "0px");
        if (admintype == 1)
        {
            p1.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
        }
        p1.HorizontalAlign = HorizontalAlign.Left;
        if (admintype == 3 || admintype == 4)
            p1.CssClass = "leftdoublepanelheadersmall";
        else
            p1.CssClass = "leftdoublepanelheader";


        pan0.Controls.Add(p1);
        Panel p2 = new Panel();
        p2.HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Center;
        p2.ID = string.Format("pan16_{0}", admintype);

        p2.BorderWidth = 1;
        p2.Style.Add("border-bottom-width", "0px");


        p2.HorizontalAlign = HorizontalAlign.Left;
        // Type 1 gets its own header class, the listed types share rightdoublepanelheader11, and
        // the rest use rightdoublepanelheader.
        if (admintype == 1)
            p2.CssClass = "rightdoublepanelheader1";
        else if (admintype == 11 ||
            admintype == 6 || admintype == 9 || admintype == 21 ||
            admintype == 31 ||
            admintype == 121 || admintype == 104 || admintype == 109 ||
            admintype == 103 || admintype == 204 || admintype == 15)
        {
            p2.CssClass = "rightdoublepanelheader11";
        }
        else
            p2.CssClass = "rightdoublepanelheader";

        pan0.Controls.Add(p2);
        // Both header panels are already in pan0 before create_gentable fills them; true marks
        // this call as the header pass, and a second call with false fills the content panels.
        create_gentable(p1, p2, true, admintype, curselitem);

        Literal l2 = new Literal();
        l2.Text = "<br />";
        pan0.Controls.Add(l2);



        // Left content panel with a vertical scrollbar always shown; type 1 gets the same 32px
        // left margin as its header so the two line up.
        Panel ph1 = new Panel();
        ph1.HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Center;
        ph1.ID = string.Format("pan4_{0}", admintype);
        ph1.BorderWidth = 1;

        if (admintype == 1)
        {
            ph1.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
        }


        ph1.Style.Add(HtmlTextWriterStyle.OverflowY, "scroll");


        ph1.HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Left;
        // Types 4 and 1 get queue variants, type 3 gets the small variant, and every other type
        // gets the plain class.
        if (admintype == 4 || admintype == 1)
        {
            if (admintype == 4)
                ph1.CssClass = "leftdoublepanelcontentqueuesmall";
            else
                ph1.CssClass = "leftdoublepanelcontentqueue";
        }
        else
            if (admintype == 3)
            ph1.CssClass = "leftdoublepanelcontentsmall";
        else
            ph1.CssClass = "leftdoublepanelcontent";

        pan0.Controls.Add(ph1);


        // The button panel is added between the left and right content panels, so the buttons sit
        // between the two lists in the markup.
        Panel p3 = new Panel();
        p3.HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Center;
        p3.ID = string.Format("pan5_{0}", admintype);
        if (admintype == 4)

            p3.CssClass = "buttonpanelqueue";
        else
        if (admintype == 1)
        {
            p3.CssClass = "buttonpanel1";
        }

        else
            p3.CssClass = "buttonpanel";
        p3.Style.Add(HtmlTextWriterStyle.BackgroundColor, "white");
        pan0.Controls.Add(p3);

        // The four buttons pass 2, 1, -1 and -2 to doublepanelmove together with the admintype;
        // the onclick returns that function's result.
        Button b1 = new Button();
        b1.Text = ">>";
        b1.ID = string.Format("right2_{0}", admintype);
        b1.Width = 30;
        b1.Height = 30;
        b1.Style.Add("padding-left", "0px");
        b1.Style.Add("padding-right", "0px");


        b1.CssClass = "buttonlook2";
        b1.Attributes.Add("onclick", string.Format("return doublepanelmove(2,{0});", admintype));

        p3.Controls.Add(b1);
        Literal l3 = new Literal();
        l3.Text = "<br />";

        // These line-break literals get their text on every build, so nothing about them needs to
        // be kept in view state.
        l3.EnableViewState = false;
        p3.Controls.Add(l3);

        Button b2 = new Button();
        b2.Text = ">";
        b2.ID = string.Format("right1_{0}", admintype);
        b2.Width = 30;
        b2.Height = 30;
        b2.Style.Add("padding-left", "0px");
        b2.Style.Add("padding-right", "0px");

        b2.Attributes.Add("onclick", string.Format("return doublepanelmove(1,{0});", admintype));

        b2.Style.Add(HtmlTextWriterStyle.MarginTop, "10px");

        b2.CssClass = "buttonlook2";
        p3.Controls.Add(b2);
        Literal l4 = new Literal();
        l4.Text = "<br />";
        l4.EnableViewState = false;
        p3.Controls.Add(l4);

        Button b3 = new Button();
        b3.Text = "<";
        // The IDs for the left-pointing buttons are spelled leftt1 and leftt2; client code that
        // looks them up by ID must use these spellings.
        b3.ID = string.Format("leftt1_{0}", admintype);
        b3.Width = 30;
        b3.Height = 30;
        b3.Style.Add("padding-left", "0px");
        b3.Style.Add("padding-right", "0px");
        b3.CssClass = "buttonlook2";
        b3.Attributes.Add("onclick", string.Format("return doublepanelmove(-1,{0});", admintype));

        b3.Style.Add(HtmlTextWriterStyle.MarginTop, "10px");
        p3.Controls.Add(b3);
        Literal l5 = new Literal();
        l5.Text = "<br />";
        l5.EnableViewState = false;
        p3.Controls.Add(l5);

        Button b4 = new Button();
        b4.Text = "<<";
        b4.ID = string.Format("leftt2_{0}", admintype);
        b4.Width = 30;
        b4.Height = 30;
        b4.Style.Add("padding-left", "0px");
        b4.Style.Add("padding-right", "0px");
        b4.CssClass = "buttonlook2";
        b4.Attributes.Add("onclick", string.Format("return doublepanelmove(-2,{0});", admintype));
        b4.Style.Add(HtmlTextWriterStyle.MarginTop, "10px");
        p3.Controls.Add(b4);

        Panel p4 = new Panel();
        p4.HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Left;
        p4.ID = string.Format("pan6_{0}", admintype);
        p4.BorderWidth = 1;


        // Right content classes follow the left ones: type 4 gets the big queue variant, 1 the
        // queue variant, 3 the big variant, and the rest the plain class.
        if (admintype == 4 || admintype == 1)
        {
            if (admintype == 4)
                p4.CssClass = "rightdoublepanelcontentqueuebig";
            else
                p4.CssClass = "rightdoublepanelcontentqueue";
        }
        else
            if (admintype == 3)
                p4.CssClass = "rightdoublepanelcontentbig";
            else
                p4.CssClass = "rightdoublepanelcontent";
        p4.Style.Add(HtmlTextWriterStyle.OverflowY, "scroll");
        pan0.Controls.Add(p4);


        // Content pass: ph1 and p4 are already in pan0, and false tells create_gentable to fill
        // content rather than headers.
        create_gentable(ph1, p4, false, admintype, curselitem);




        Literal l6 = new Literal();
        l6.Text = "</div>";



        pan0.Controls.Add(l6);

        // Clears floats, so content added to pan0 after this starts below both columns.
        Literal l7 = new Literal();
        l7.Text = @"<br clear=""both"" />";
        pan0.Controls.Add(l7);

    }

}
