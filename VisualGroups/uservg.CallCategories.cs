/// \file uservg.CallCategories.cs 
/// \details 
/// contains the code behind part of the Visualgroups web part to show all kind of allowed calls and give possibility to 
/// wind back items in list
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using Microsoft.Win32;
using System.Web.Configuration;
using System.Web.Services;

public partial class uservg : System.Web.UI.Page
{
    /// <summary>
    /// - Creating rows for the list table
    /// </summary>
    /// <param name="numrows"> - number of visible rows in table </param>
    /// <param name="scrollup"> - indicator for scrollarrow up or scrollbutton up can be displayed </param>
    /// <param name="scrolldown"> - indicator for scrollarrow down or scrollbutton down can be displayed </param>
    /// <param name="itemnumber"> - red squared number float aligned dependant on number of list</param>
    /// <param name="aftercallmode"> 0=normal, 1=readonly (not implemented), 2&3 button red + green + title + closetime</param>
    /// <param name="aftercalltime"> number of seconds active aftercall (-1 minimal per post to prevent displaying) </param>
    public void create_empty_callinfo_rows(int numrows, bool scrollup, bool scrolldown, Int64 itemnumber, int aftercallmode, int aftercalltime , int rowcount)
    {
        // color , width0 is used for correct presentation float right divs so glue to right side of screen
        int i;
        // The loop runs only for a positive numrows and adds exactly numrows blank rows, numbered
        // so they end at rowcount; for example rowcount 10 and numrows 3 gives i = 8, 9, 10. The
        // stripe colour comes from the parity of i, so the blank rows continue the even/odd
        // background pattern of the rows numbered before them instead of restarting it.
        if (numrows > 0)
        {
            for (i = (rowcount + 1 - numrows ); i <= rowcount; i++)
            {
                Label btncell1 = new Label();
                btncell1.Text = "";
                btncell1.EnableViewState = false;

                // Even i takes backcoloreven and odd i takes backcoloroneven, and all three cells
                // of one row make the same choice, so the row reads as one colour band.
                if ((i % 2) == 0)
                { btncell1.CssClass = "leftblock , height18 , width72 , colorwhite , backcoloreven , colorwhitel"; }
                else
                { btncell1.CssClass = "leftblock , height18 , width72 , colorwhite , backcoloroneven , colorwhitel"; }
                // Controls render in the order they are added to the update panel's container, so
                // a row's cells must be added left to right: the 72-wide leftblock cell first,
                // then the 72-wide and 234-wide normalblock cells.
                this.UpdatePanel1.ContentTemplateContainer.Controls.Add(btncell1);
                
                Label btncell2 = new Label();
                btncell2.Text = "";
                btncell2.EnableViewState = false;

                if ((i % 2) == 0)
                { btncell2.CssClass = "normalblock , height18 , width72 , colorwhite , backcoloreven , colorwhite"; }
                else
                { btncell2.CssClass = "normalblock , height18 , width72 , colorwhite , backcoloroneven , colorwhite"; }
                this.UpdatePanel1.ContentTemplateContainer.Controls.Add(btncell2);

                Label btncell3 = new Label();
                btncell3.Text = "";
                btncell3.EnableViewState = false;

                if ((i % 2) == 0)
                { btncell3.CssClass = "normalblock , height18 , width234 , colorwhite , backcoloreven , colorwhite"; }
                else
                { btncell3.CssClass = "normalblock , height18 , width234 , colorwhite , backcoloroneven , colorwhite"; }
                this.UpdatePanel1.ContentTemplateContainer.Controls.Add(btncell3);
                
                // A zero-size bothblock panel follows the third cell of every row, separating that
                // row's three cells from the next row's.
                Panel btnpaneltoolarge = new Panel();
                btnpaneltoolarge.CssClass = "bothblock , height0 , width0"; 
                btnpaneltoolarge.EnableViewState = false; // to do not remember registers
                this.UpdatePanel1.ContentTemplateContainer.Controls.Add(btnpaneltoolarge);

            }
        }
        // non scroll list boxes

        // first empty box
        Label lblrow1btn1 = new Label();
        lblrow1btn1.Text = "";
        lblrow1btn1.EnableViewState = false;
        // The 3-high strip under the list shows the scroll state through its class. When neither
        // flag is set it uses backcolornoscroll. When scrolldown is true it uses
        // backcolorscrolldown, whether or not scrollup is set. When only scrollup is true it uses
        // backcolornoscrolldown. The other two strip cells repeat this choice at the same widths
        // as the row cells.
        if (!scrollup && !scrolldown)
        { lblrow1btn1.CssClass = "leftblock , height3 , width72 ,  backcolornoscroll , colorwhitel"; }
        else
        {
            if (scrolldown)
            { lblrow1btn1.CssClass = "leftblock , height3 , width72 ,  backcolorscrolldown , colorwhitel"; }
            else
            { lblrow1btn1.CssClass = "leftblock , height3 , width72 ,  backcolornoscrolldown , colorwhitel"; }
        }
        this.UpdatePanel1.ContentTemplateContainer.Controls.Add(lblrow1btn1);

        Label lblrow1btn2 = new Label();
        lblrow1btn2.Text = "";
        lblrow1btn2.EnableViewState = false;
        if (!scrollup && !scrolldown)
        { lblrow1btn2.CssClass = "normalblock , height3 , width72 ,  backcolornoscroll , colorwhitel"; }
        else
        {
            if (scrolldown)
            { lblrow1btn2.CssClass = "normalblock , height3 , width72 , backcolorscrolldown , colorwhitel"; }
            else
            { lblrow1btn2.CssClass = "normalblock , height3 , width72 ,  backcolornoscrolldown , colorwhitel"; }
        }
        this.UpdatePanel1.ContentTemplateContainer.Controls.Add(lblrow1btn2);

        Label lblrow1btn3 = new Label();
        lblrow1btn3.Text = "";
        lblrow1btn3.EnableViewState = false;
        if (!scrollup && !scrolldown)
        { lblrow1btn3.CssClass = "normalblock , height3 , width234 ,  backcolornoscroll , colorwhitel"; }
        else
        {
            if (scrolldown)
            { lblrow1btn3.CssClass = "normalblock , height3 , width234 ,  backcolorscrolldown , colorwhitel"; }
            else
            { lblrow1btn3.CssClass = "normalblock , height3 , width234 ,  backcolornoscrolldown , colorwhitel"; }
        }
            this.UpdatePanel1.ContentTemplateContainer.Controls.Add(lblrow1btn3);

        // As after each list row, a zero-size panel follows the strip's three cells.
        Panel rowpaneltoolarge1 = new Panel(); 
        rowpaneltoolarge1.CssClass = "bothblock , height0 , width0";
        rowpaneltoolarge1.EnableViewState = false; // to do not remember registers
        this.UpdatePanel1.ContentTemplateContainer.Controls.Add(rowpaneltoolarge1);
        // so now must be one scrollarrow down empty,scrollarrow up empty and one line/row block height 6

        if (aftercallmode == 0)
        {
            Label empty0 = new Label();
            empty0.Text = "";
            empty0.EnableViewState = false;
            // The test itemnumber < 10 picks between the arrow… and arrowdn… class families. Every
            // arrow piece and the number label below use the same test, so all parts of the block
            // switch together. Negative item numbers also count as below 10.
            if (itemnumber < 10) { empty0.CssClass = "leftblock , height6 , arrow0 , colorwhite , backcolorwhite , colorwhitel"; }
            else { empty0.CssClass = "leftblock , height6 , arrowdn0 , colorwhite , backcolorwhite , colorwhitel"; }
            this.UpdatePanel1.ContentTemplateContainer.Controls.Add(empty0);
        }
        else
        {
            // Any aftercallmode other than 0 opens two divs here. The afterworkblock div is closed
            // after the aftercall controls. The totwidth div stays open until the last closing
            // literal of the later arrow branch, which runs under the same aftercallmode != 0
            // condition. The markup is balanced only while both branches test that same condition.
            Literal rubberdiv = new Literal(); // to be a premium rubber band
            rubberdiv.Text = "<div class=\"totwidth\">";
            this.UpdatePanel1.ContentTemplateContainer.Controls.Add(rubberdiv);
           
            Literal aftercallblockdiv = new Literal();
            aftercallblockdiv.Text = "<div class=\"afterworkblock\">";
            this.UpdatePanel1.ContentTemplateContainer.Controls.Add(aftercallblockdiv);

            // display title title (aftercallmode >= 2) 
            Label aftercall_1_label = new Label();
            // The title depends on whether aftercalltime is above 2. Mode 3 shows text 92 followed
            // by a period, and other modes show text 92 with the remaining time in minutes and
            // seconds. A time of 2 or less, including -1, shows text 93 instead.
            if (aftercalltime > 2)
            {
                if (aftercallmode == 3)
                {
                    aftercall_1_label.Text = string.Format("{0}.", get_tekst(92));
                }
                else
                {                    
                    // Minutes come from integer division and seconds from the remainder, padded to
                    // two digits by {1:00}. For example 125 seconds gives 125 / 60 = 2 and 125 %
                    // 60 = 5, shown as "<text 92>: 2:05 m.".
                    aftercall_1_label.Text = string.Format("{2}: {0}:{1:00} m.",  aftercalltime / 60, aftercalltime % 60,get_tekst(92)); 
                }
            }
            else 
            { 
                aftercall_1_label.Text = string.Format("{0}", get_tekst(93));
            } 

            aftercall_1_label.EnableViewState = false;
            // The same aftercalltime > 2 test chooses the active aftercallcolor style or the
            // inactive backcolortabnofocus style. Every button below repeats this test, so the
            // title and buttons always show one state.
            if (aftercalltime > 2)
                aftercall_1_label.CssClass = "leftblock , aftercallwidth , aftercallcolor , aftercallheight";
            else
                aftercall_1_label.CssClass = "leftblock , aftercallwidth , backcolortabnofocus , colorwhiteaftercall , aftercallheight";
            this.UpdatePanel1.ContentTemplateContainer.Controls.Add(aftercall_1_label);

            // display stopbutton (aftercallmode >= 2)
            if (aftercallmode == 2 || aftercallmode == 3)
            {
                // The stop button is added for modes 2 and 3, and the ++ and + buttons only for
                // mode 2, so mode 1 shows just the title inside the block.
                ImageButton aftercallstop = new ImageButton();
                aftercallstop.ImageUrl = "images\\stop.png";
                // This fixed ID is compared with HiddenFieldAfterCall.Text below and passed as
                // text to divcoloraftercall in the mouse handlers, so renaming it means changing
                // all of these strings together.
                aftercallstop.ID = "Aftercallstop";

                // When the hidden field holds this button's ID, the red highlight class wins over
                // the time-based choice. Otherwise the active or inactive style follows
                // aftercalltime, as it does for the title.
                if (HiddenFieldAfterCall.Text == "Aftercallstop")
                    aftercallstop.CssClass = "aftercallnormalblock , aftercallwidth , aftercallredcolor , svgplaatje";
                else
                {
                    if (aftercalltime > 2)
                        aftercallstop.CssClass = "aftercallnormalblock , aftercallwidth , aftercallcolor , svgplaatje";
                    else
                        aftercallstop.CssClass = "aftercallnormalblock , aftercallwidth , backcolortabnofocus , colorwhiteaftercall , svgplaatje";
                }
                // use javascript, because if server is used page is just refreshed
                aftercallstop.Attributes.Add("onclick", "return update_wraptime(-1);");
                // The third argument is 1 when aftercalltime > 2 and 0 otherwise, the same test
                // used for the server-side class, so the script receives the state the button was
                // rendered with. The second argument is 0 on mouseover and 1 on mouseout.
                aftercallstop.Attributes.Add("onmouseover", string.Format("return divcoloraftercall('Aftercallstop', 0 , {0});", aftercalltime > 2 ? 1 : 0));
                aftercallstop.Attributes.Add("onmouseout", string.Format("return divcoloraftercall('Aftercallstop', 1 , {0});", aftercalltime > 2 ? 1 : 0));
                

                this.UpdatePanel1.ContentTemplateContainer.Controls.Add(aftercallstop);

                // display plus and plusplus (aftercallmode = 2)
                if (aftercallmode == 2)
                {
                    // Mode 2 adds two plain Buttons whose onclick calls update_wraptime with 2 for
                    // ++ and 1 for +, while the stop button passes -1. Each handler returns the
                    // script's result to the browser.
                    Button aftercallplusplus = new Button();
                    aftercallplusplus.ID = "Reworkplusplus";
                    aftercallplusplus.Text = "++";
                    aftercallplusplus.Attributes.Add("onclick", ("return update_wraptime(2);"));
                    aftercallplusplus.Attributes.Add("onmouseover", string.Format("return divcoloraftercall('Reworkplusplus', 0 , {0});", aftercalltime > 2 ? 1 : 0));
                    aftercallplusplus.Attributes.Add("onmouseout", string.Format("return divcoloraftercall('Reworkplusplus', 1 , {0});", aftercalltime > 2 ? 1 : 0));
                    // This follows the stop button's pattern, except that the highlight is
                    // aftercallbluecolor and is used when the hidden field holds "Reworkplusplus";
                    // the + button below does the same for "Reworkplus".
                    if (HiddenFieldAfterCall.Text == "Reworkplusplus")
                        aftercallplusplus.CssClass = "aftercallnormalblock , aftercallwidth , aftercallbluecolor , aftercallcursor ";
                    else
                    {
                        if (aftercalltime > 2)
                            aftercallplusplus.CssClass = "aftercallnormalblock , aftercallwidth , aftercallcolor , aftercallcursor ";
                        else
                            aftercallplusplus.CssClass = "aftercallnormalblock , aftercallwidth , backcolortabnofocus , colorwhiteaftercall , aftercallcursor ";
                    }
                    this.UpdatePanel1.ContentTemplateContainer.Controls.Add(aftercallplusplus);

                    Button aftercallplus = new Button();
                    aftercallplus.ID = "Reworkplus";
                    aftercallplus.Text = "+";
                    aftercallplus.Attributes.Add("onclick", ("return update_wraptime(1);"));
                    aftercallplus.Attributes.Add("onmouseover", string.Format("return divcoloraftercall('Reworkplus', 0 , {0});", aftercalltime > 2 ? 1 : 0));
                    aftercallplus.Attributes.Add("onmouseout", string.Format("return divcoloraftercall('Reworkplus', 1 , {0});", aftercalltime > 2 ? 1 : 0));
                    if (HiddenFieldAfterCall.Text == "Reworkplus")
                        aftercallplus.CssClass = "aftercallnormalblock , aftercallwidth , aftercallbluecolor , aftercallcursor ";
                    else
                    {
                        if (aftercalltime > 2)
                            aftercallplus.CssClass = "aftercallnormalblock , aftercallwidth , aftercallcolor , aftercallcursor ";
                        else
                            aftercallplus.CssClass = "aftercallnormalblock , aftercallwidth , backcolortabnofocus , colorwhiteaftercall , aftercallcursor ";
                    }
                    this.UpdatePanel1.ContentTemplateContainer.Controls.Add(aftercallplus);
                }

            }
            // This closes only the afterworkblock div; totwidth is closed by the last literal of
            // the later aftercall arrow branch.
            Literal rubberdiv2 = new Literal(); // to close the aftercall block
            rubberdiv2.Text = "</div>";
            this.UpdatePanel1.ContentTemplateContainer.Controls.Add(rubberdiv2);
        }

        // create scrollarrow up and down
        if (aftercallmode == 0)
        {  
            // non premium (big buttons on mouseover)
            if (!scrollup)
            {
                // no table first so convert to divs after all
                Image img1 = new Image();
                // In this branch scrollup is false. The up image is the neutral one when
                // scrolldown is also false and the UIT one when scrolldown is true. A plain Image
                // carries no click handler, so the up arrow does nothing here.
                if (!scrollup && !scrolldown)
                { img1.ImageUrl = "images\\Omhoog_NEUTRAAL_500.png"; }
                else
                { if (!scrollup)
                    { img1.ImageUrl = "images\\Omhoog_UIT_500.png"; }
                    else
                    { img1.ImageUrl = "images\\Omhoog_AAN_500.png"; }
                }
                if (itemnumber < 10) { img1.CssClass = "normalblocknomargin , height8 , arrow1 , colorwhite , backcolorwhite , colorwhite"; }
                else { img1.CssClass = "normalblocknomargin , height8 , arrowdn1 , colorwhite , backcolorwhite , colorwhite"; }
                this.UpdatePanel1.ContentTemplateContainer.Controls.Add(img1);
            }
            else
            {
                // non premium (big buttons on mouseover)
                ImageButton btn1 = new ImageButton();
                // An ImageButton with ID omhoog is created only when scrollup is true, which
                // always gives it the AAN image. Its onclick calls scrollfunc(1) in the browser,
                // while the down button calls scrollfunc(2).
                btn1.ID = "omhoog";
                if (!scrollup && !scrolldown)
                { btn1.ImageUrl = "images\\Omhoog_NEUTRAAL_500.png"; }
                else
                { if (!scrollup)
                    { btn1.ImageUrl = "images\\Omhoog_UIT_500.png"; }
                    else
                    { btn1.ImageUrl = "images\\Omhoog_AAN_500.png"; }
                }
                if (itemnumber < 10) { btn1.CssClass = "normalblocknomargin , height8 , arrow1 , colorwhite , backcolorwhite , colorwhite"; }
                else { btn1.CssClass = "normalblocknomargin , height8 , arrowdn1 , colorwhite , backcolorwhite , colorwhite"; }
                btn1.Attributes.Add("onclick", "return scrollfunc(1);");
                this.UpdatePanel1.ContentTemplateContainer.Controls.Add(btn1);
            }

            Label normallabel = new Label();
            // The label is always added between the arrows, but it shows text only for an
            // itemnumber of 0 or more; a negative number leaves it empty.
            if (itemnumber >= 0)
            { normallabel.Text = System.Convert.ToString(itemnumber); }
            else
            { normallabel.Text = ""; }
            normallabel.EnableViewState = false;
            if (itemnumber < 10)
            { normallabel.CssClass = "normalblocknomargin , height18 , arrow2 ,  backcolorwhite , colorletter"; }
            else
            { normallabel.CssClass = "normalblocknomargin , height18 , arrowdn2 ,  backcolorwhite , colorletter"; }
            this.UpdatePanel1.ContentTemplateContainer.Controls.Add(normallabel);

            // The down arrow mirrors the up arrow. When scrolldown is false it is a plain Image,
            // neutral when scrollup is also false and UIT otherwise. When scrolldown is true it is
            // an ImageButton with ID omlaag and the AAN image.
            if (!scrolldown)
            {
                // no table first so convert to divs after all
                Image img2 = new Image();
                if (!scrolldown && !scrollup)
                { img2.ImageUrl = "images\\Omlaag_NEUTRAAL_500.png"; }
                else
                { if (!scrolldown)
                    { img2.ImageUrl = "images\\Omlaag_UIT_500.png"; }
                    else
                    { img2.ImageUrl = "images\\Omlaag_AAN_500.png"; }
                }
                if (itemnumber < 10) { img2.CssClass = "normalblocknomargin , height8 , arrow3 , colorwhite , backcolorwhite , colorwhite"; }
                else { img2.CssClass = "normalblocknomargin , height8 , arrowdn3 , colorwhite , backcolorwhite , colorwhite"; }
                this.UpdatePanel1.ContentTemplateContainer.Controls.Add(img2);

            }
            else
            {
                // non premium (big buttons on mouseover)
                ImageButton btn2 = new ImageButton();
                btn2.ID = "omlaag";
                if (!scrolldown && !scrollup)
                { btn2.ImageUrl = "images\\Omlaag_NEUTRAAL_500.png"; }
                else
                { if (!scrolldown)
                    { btn2.ImageUrl = "images\\Omlaag_UIT_500.png"; }
                    else
                    { btn2.ImageUrl = "images\\Omlaag_AAN_500.png"; }
                }
                if (itemnumber < 10) { btn2.CssClass = "normalblocknomargin , height8 , arrow3 , colorwhite , backcolorwhite , colorwhite"; }
                else { btn2.CssClass = "normalblocknomargin , height8 , arrowdn3 , colorwhite , backcolorwhite , colorwhite"; }
                btn2.Attributes.Add("onclick", "return scrollfunc(2);");
                this.UpdatePanel1.ContentTemplateContainer.Controls.Add(btn2);
            }
        }
        else
        {
            // first table this is not nesessary here becouse we don"t want float leftblock , top rest
            Literal premiumdiv1 = new Literal();
            // In aftercall modes the arrows and the number sit inside a center div and use the
            // nofloat variants of the classes, and the label uses carrow2 or carrowdn2. The IDs
            // and scrollfunc arguments are the same as in mode 0, so client script finds the same
            // elements.
            premiumdiv1.Text = "<div class=\"center\">";
            this.UpdatePanel1.ContentTemplateContainer.Controls.Add(premiumdiv1);

            if (!scrollup)
            {
                Image img1 = new Image();
                if (!scrollup && !scrolldown)
                { img1.ImageUrl = "images\\Omhoog_NEUTRAAL_500.png"; }
                else
                { if (!scrollup)
                    { img1.ImageUrl = "images\\Omhoog_UIT_500.png"; }
                    else
                    { img1.ImageUrl = "images\\Omhoog_AAN_500.png"; }
                }
                if (itemnumber < 10) { img1.CssClass = "normalblocknomarginnofloat , height8 , arrow1 , colorwhite , backcolorwhite , colorwhite"; }
                else { img1.CssClass = "normalblocknomarginnofloat , height8 , arrowdn1 , colorwhite , backcolorwhite , colorwhite"; }
                this.UpdatePanel1.ContentTemplateContainer.Controls.Add(img1);
            }
            else
            {
                // premium
                ImageButton btn1 = new ImageButton();
                btn1.ID = "omhoog";
                if (!scrollup && !scrolldown)
                { btn1.ImageUrl = "images\\Omhoog_NEUTRAAL_500.png"; }
                else
                { if (!scrollup)
                { btn1.ImageUrl = "images\\Omhoog_UIT_500.png"; }
                    else
                    { btn1.ImageUrl = "images\\Omhoog_AAN_500.png"; }
                }
                if (itemnumber < 10) { btn1.CssClass = "normalblocknomarginnofloat , height8 , arrow1 , colorwhite , backcolorwhite , colorwhite"; }
                else { btn1.CssClass = "normalblocknomarginnofloat , height8 , arrowdn1 , colorwhite , backcolorwhite , colorwhite"; }
                btn1.Attributes.Add("onclick", "return scrollfunc(1);");
                this.UpdatePanel1.ContentTemplateContainer.Controls.Add(btn1);
            }

            Label normallabel = new Label();
            if (itemnumber >= 0)
            { normallabel.Text = System.Convert.ToString(itemnumber); }
            else
            { normallabel.Text = ""; }
            normallabel.EnableViewState = false;
            if (itemnumber < 10)
            { normallabel.CssClass = "normalblocknomarginnofloat , height18 , carrow2 ,  backcolorwhite , colorletter"; }
            else
            { normallabel.CssClass = "normalblocknomarginnofloat , height18 , carrowdn2 ,  backcolorwhite , colorletter"; }
            this.UpdatePanel1.ContentTemplateContainer.Controls.Add(normallabel);

            if (!scrolldown)
            {
                // non premium (big buttons on mouseover)
                Image img2 = new Image();
                if (!scrolldown && !scrollup)
                { img2.ImageUrl = "images\\Omlaag_NEUTRAAL_500.png"; }
                else
                { if (!scrolldown)
                    { img2.ImageUrl = "images\\Omlaag_UIT_500.png"; }
                    else
                    { img2.ImageUrl = "images\\Omlaag_AAN_500.png"; }
                }
                if (itemnumber < 10) { img2.CssClass = "normalblocknomarginnofloat , height8 , arrow3 , colorwhite , backcolorwhite , colorwhite"; }
                else { img2.CssClass = "normalblocknomarginnofloat , height8 , arrowdn3 , colorwhite , backcolorwhite , colorwhite"; }
                this.UpdatePanel1.ContentTemplateContainer.Controls.Add(img2);
            }
            else
            {
                // premium
                ImageButton btn2 = new ImageButton();
                btn2.ID = "omlaag";
                if (!scrolldown && !scrollup)
                { btn2.ImageUrl = "images\\Omlaag_NEUTRAAL_500.png"; }
                else
                { if (!scrolldown)
                    { btn2.ImageUrl = "images\\Omlaag_UIT_500.png"; }
                    else
                    { btn2.ImageUrl = "images\\Omlaag_AAN_500.png"; }
                }
                if (itemnumber < 10) { btn2.CssClass = "normalblocknomarginnofloat , height8 , arrow3 , colorwhite , backcolorwhite , colorwhite"; }
                else { btn2.CssClass = "normalblocknomarginnofloat , height8 , arrowdn3 , colorwhite , backcolorwhite , colorwhite"; }
                btn2.Attributes.Add("onclick", "return scrollfunc(2);");
                this.UpdatePanel1.ContentTemplateContainer.Controls.Add(btn2);
            }

            // This closes the center div opened at the start of this branch.
            Literal premiumdiv2 = new Literal();
            premiumdiv2.Text = "</div>";
            this.UpdatePanel1.ContentTemplateContainer.Controls.Add(premiumdiv2);

            //Close the div surrounding the list items
            Literal premiumdiv3 = new Literal();
            // This second closing tag ends the totwidth div opened for the aftercall block.
            premiumdiv3.Text = "</div>";
            this.UpdatePanel1.ContentTemplateContainer.Controls.Add(premiumdiv3);
        }

        // display TextBox wheelenable.text with value for scrolldown / scrollup / both
        if (scrollup && !scrolldown)
            { wheelenable.Text = "1"; }
        // wheelenable.Text records which scroll directions exist: 1 for up only, 2 for down only,
        // 3 for both. When neither flag is set, none of the three assignments runs and the earlier
        // text remains.
        if (!scrollup & scrolldown)
            { wheelenable.Text = "2"; }
        if (scrollup && scrolldown)
            { wheelenable.Text = "3"; }
    }

    /// <summary>
    /// Reads the userinterval value from a subkey of HKEY_LOCAL_MACHINE and returns it as a number
    /// of milliseconds, falling back to 3000.
    /// </summary>
    private static Int32 get_interval_registry()
    {
        // read registry userinterval for number of milliseconds
        Int32 timeinterval = 3000; 
        string logstring;
        // position records the last step reached, so the log line shows where a failure happened.
        // A missing subkey makes OpenSubKey return null, so GetValue throws at position 3. A
        // missing value returns string.Empty, and Convert.ToInt32 rejects that with a
        // FormatException at position 4, as it does non-numeric or out-of-range text.
        Int64 position = 0;
        try
        {
            position = 1;
            RegistryKey localkey = Registry.LocalMachine;
            position = 2;
            RegistryKey key = localkey.OpenSubKey("SOFTWARE\\Velvodex\\VisualGroups", RegistryKeyPermissionCheck.ReadSubTree);
            position = 3;
            object aa = key.GetValue("userinterval", string.Empty);
            position = 4;
            timeinterval = Convert.ToInt32(aa.ToString());
            position = 5;
            key.Close();
            position = 6;
            localkey.Close();
            position = 7;
        }
        catch (Exception nn)
        {
            // Any exception, even one from Close after the value was parsed, makes the method
            // return 3000. The error is logged and not rethrown, so callers always receive a
            // number.
            timeinterval = 3000; 
            logstring = string.Format("Error in getting registryvalue get_interval_registry() pos {0} error {1}", position, nn.Message);
            VGglobal.global_log_to_file("user", logstring, 1040, 4);
        }
        return timeinterval;
    }

    /// <summary>
    /// - Create Static overlay for category pulldown acc to MP02
    /// - <option>regbilling</option>
    /// - <option>mantis33405</option>
    /// </summary>
    private void create_category_overlay()
    {
        // only one overlay maken add this to the create_empty_callinfo_rows
        Panel overlay1 = new Panel();
        // Builds one panel, ID catoverlay, holding a caption from text 94, a radio list catrali
        // with two items and a Save button catbio. It then appends the panel to the same update
        // panel container the list rows use, so the overlay renders after everything added before
        // this call.
        overlay1.ID = "catoverlay";
        overlay1.EnableViewState = false; 
        overlay1.CssClass = "catoverlay";
        RadioButtonList catrali = new RadioButtonList();
        catrali.ID = "catrali";
        
        // icm mp02
        Label lb = new Label();
        lb.Text = get_tekst(94);
        overlay1.Controls.Add(lb);
        ListItem categorydefault = new ListItem();
        categorydefault.Text = "Category1";
        categorydefault.Value = "0";
        // The first item, value "0", is preselected. The values 0 and 1 match the range described
        // for insertcategory's categoryid.
        categorydefault.Selected = true;
        catrali.Items.Add(categorydefault);
        ListItem category1 = new ListItem();
        category1.Text = "Category2";
        category1.Value = "1";
        catrali.Items.Add(category1);
        // mantis33405
        overlay1.Controls.Add(catrali);
        Button catbio = new Button();
        catbio.Text = "Save";
        catbio.ID = "catbio";
        overlay1.Controls.Add(catbio);
        this.UpdatePanel1.ContentTemplateContainer.Controls.Add(overlay1);
    }

    /// <summary>
    /// - retrieve array element nr text from defined arrays 
    /// </summary>
    /// <param name="nr"> - Element number in javascript array </param>
    /// <returns>Correct string</returns>
    
    public static string get_static_tekst(Int64 nr)
    {
        // The language comes from the request URL. The five characters after the first
        // "language=", found case-insensitively, are upper-cased, so "...?language=de-de" yields
        // "DE-DE". If fewer than five characters follow, Substring throws and the catch supplies
        // the fallback.
        int lang;
        string taal;
        string roland = string.Empty;
 
        // Numbers above MAXTEXT never index the arrays and return a no-text message instead. A URL
        // without "language=", or one that throws, keeps the initial Dutch text. NL-NL, EN-GB and
        // DE-DE get their own wording, and any other code gets the English one.
        if (nr > MAXTEXT)
        {
            roland = "Geen tekst";
            try
            {
                string adres = System.Convert.ToString(System.Web.HttpContext.Current.Request.Url);
                if ((lang = adres.IndexOf("language=", StringComparison.CurrentCultureIgnoreCase)) >= 0)
                {
                    taal = adres.Substring(lang + 9, 5).ToUpper();
                    switch(taal)
                    {
                        case "NL-NL": roland = "Geen tekst";
                            break;
                        case "EN-GB": roland = "No text";
                            break;
                        case "DE-DE": roland = "Keine text";
                            break;
                        default: return roland = "No text";
                    }
                }
                return roland;
            }
            catch (Exception nn)
            {
                return roland;
            }
        }
        else
        {
            try
            {
                string adres = System.Convert.ToString(System.Web.HttpContext.Current.Request.Url);
                if ((lang = adres.IndexOf("language=", StringComparison.CurrentCultureIgnoreCase)) >= 0)
                {
                    taal = adres.Substring(lang + 9, 5).ToUpper();

                    // Five codes select their own array. An unknown code, a URL without
                    // "language=" and any exception all fall back to english[nr], so english needs
                    // an entry for every nr that reaches this branch.
                    switch (taal)
                    {
                        case "DE-DE": return deutsch[nr];
                        case "NL-NL": return dutch[nr];
                        case "FR-FR": return francais[nr];
                        case "EN-GB": return english[nr];
                        case "IT-IT": return italiano[nr];
                        default: return english[nr];
                    }
                }
                // fallback to english
                return english[nr];

            }
            catch (Exception nn)
            {
                return english[nr];
            }
        }
    }

    /// <summary>
    /// Write issue free call category acc document <Category_SQL_script_v10.sql> that follow the category naming convention <categoryname>_Direction where Direction = IN / OUT / INTERNAL
    /// </summary>
    /// <param name="agrecid"> id from usercall</param>
    /// <param name="categoryid"> id from category pulldownlist 0 or 1 mantis 33405</param>
    /// <param name="useridstring"> from session has value line,group, domain-line, domain-group</param>
    /// <remarks> 
    /// - Insert or update a categoryname
    /// - Category_1 = EMERGENCY_IN
    /// - Category_2 = IN
    /// - Category_3 = INTERNAL/DCR/CPAPI
    /// - Category_4 = OUT
    /// - Category_5 = EMERGENCY_OUT 
    /// </remarks>
    /// <returns> 0 is no more open category and the maximum size of categoryname is 100</returns>
    [WebMethod()]
    public static string insertcategory(Int32 agrecid, Int32 categoryid, string useridstring)
    {
        // This text is also the result whenever any step throws, because the catch below only
        // logs.
        string returnstring = "0 no more opencategories";

        SqlConnection myConnection;
        SqlCommand myCommand;
        // get connection string from registry
        string connectionstring = VGglobal.get_registry_generalconnectionstring("user");
        string command = string.Empty;
        Int64 direction = -1;
        try
        {
            using (myConnection = new SqlConnection(connectionstring))
            {
                myConnection.Open();

                // 0 update command in case of new cat is non (NULL)
                command = string.Format("update dbo.svg_ta_usercalls set category = {0} , [categoryentered] = getdate() where id = {1}", categoryid, agrecid);
                // The full statement is logged before it runs, so it appears in the log even if
                // execution fails.
                VGglobal.global_log_to_file("user", string.Format("insertcategory: {0} ", command), 669, 4);
                using (myCommand = new SqlCommand(command, myConnection))
                {
                    myCommand.CommandType = CommandType.Text;
                    myCommand.ExecuteNonQuery();
                }

                // 1 we have no more category but maybe recategorisation is possible
                direction = Convert.ToInt64(useridstring.Trim());
                VGglobal.global_log_to_file("user", string.Format("going to check new category with : {0} ", useridstring), 669, 4);
                // The connection that is already open is passed on. The last argument is true here
                // and false in checkcategory, which is the only difference between the two calls.
                returnstring = determine_category(myConnection, 0, direction, true);
            }
        }
        catch (Exception nn)
        {
            // The logged statement is empty when the failure happened before it was built, for
            // example when the connection could not be opened.
            VGglobal.global_log_to_file("user", string.Format("Error in insertcategory: Executestring: {0} Error: {1}", command, nn.Message), 1041, 0);
        }
        return returnstring;
    }

    /// <summary>
    /// - Check if an updated category can be redone
    /// </summary>
    /// <param name="useridstring"> Session userstring line,group, domain-line, domain-group</param>
    /// <returns> Id of category or 0 if no More openfield category</returns>
    [WebMethod()]
    public static string checkcategory(string useridstring)
    {
        // This uses the same default and the same parsing rule as insertcategory but runs no
        // update. It only opens a connection, parses useridstring as an Int64 and calls
        // determine_category with false.
        string returnstring = "0 no more opencategories";

        SqlConnection myConnection;
        // get connection string from registry
        string connectionstring = VGglobal.get_registry_generalconnectionstring("user"); 
        string command = string.Empty;
        Int64 direction = -1;

        // Both the input and the result are logged, so every call leaves an entry before and after
        // the lookup.
        VGglobal.global_log_to_file("user", string.Format("checkcategory: {0} ", useridstring), 672, 4);
        try
        {
            using (myConnection = new SqlConnection(connectionstring))
            {
                myConnection.Open();
                direction = Convert.ToInt64(useridstring.Trim());
                returnstring = determine_category(myConnection, 0, direction, false);
            }
        }
        catch (Exception nn)
        {
            // command is never assigned in this method, so the Executestring part of this log line
            // is always empty.
            VGglobal.global_log_to_file("user", string.Format("Error in checkcategory: Executestring: {0} Error: {1}", command, nn.Message), 1042, 0);
        }
        VGglobal.global_log_to_file("user", string.Format("before returning in checkcategory: {0} ", returnstring), 672, 4);
        return returnstring;
    }
}
