/*
 * Builds the page's tab strip on every load, then uses the function code in HiddenFieldfunction to
 * fill the chosen view and set the next Timer1 refresh. There are two layouts. When isdashboard()
 * is false, it builds a Queue, Gemist, Voorkeuren and Gebruikers row with indicator panels pan0,
 * pan10, pan3 and pan4. When it is true, it builds a Statistieken and Gemist row with pan8, pan10
 * and a date label. The local oldit records which tab is focused, so the matching indicator panel
 * gets the focus colour. After the strip, HiddenField0A to 0D, the user lookup and a license check
 * decide whether content is loaded, an error or license screen is shown, or the method returns
 * early. All dynamic controls go into UpdatePanel1, which is conditional and refreshed by explicit
 * Update() calls.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class uservg : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {

        // The timer starts off, and each branch below that should keep polling turns it back on.
        // Paths that never do, such as the no-agent message or a failed license, leave the page
        // without further ticks.
        Timer1.Enabled = false;

        long userid;
        string logstring;
        // fun holds the numeric function code parsed from HiddenFieldfunction. Values of 1000 and
        // above select the sub-views dispatched by fun / 1000 near the end of the method.
        int fun = 0;
        int act = 0;

        // oldit marks the tab drawn with focus (0, 3, 4, 8, 9, 10 or 11). It stays -1 in the old
        // layout for functions "1" and "2", so only wheelmode can then highlight an indicator
        // panel.
        int oldit = -1;

        // Set from isdashboard(). It selects the layout here and is also passed to
        // create_statuspulldown and the license test.
        bool firstload;

        // True when Stati1 has no items yet. It is passed to the license test, shortens the
        // dashboard poll to 1 second and can trigger the category popup.
        bool firstservice = false;

        bool catpopup = false;

        // Level returned by voorkeurenlevel(). It is only compared against 2 when the Voorkeuren
        // button is built.
        int frtest = voorkeurenlevel();

        // Texts 94, 99 and 92 from get_tekst are assigned only while Stati1 is empty. A failed
        // license clears Stati1, so the next load passes through here again.
        if (Stati1.Items.Count == 0)
        {
            firstservice = true;

            agftext.Text = get_tekst(94);
            catbut.Text = get_tekst(99);
            wrcat.Text = get_tekst(92);

        }


        // get the dashboard status
        firstload = isdashboard();
  

        // Declared outside the layout branches because both layouts finish with the same pan6 bar
        // and clearing panel.
        Panel pan6;
        Panel pan6a;

        // get the function from the hidden field

        try
        {
           // A non-numeric value makes Convert.ToInt32 throw; the catch logs the message and fun
           // keeps 0.
           if (HiddenFieldfunction.Text.Length > 0)
            {
                fun = Convert.ToInt32(HiddenFieldfunction.Text);
            }
        }
        catch (Exception exp1)
        {
            logstring = String.Format("Error reading hiddenfield {0}", exp1.Message);
            VGglobal.global_log_to_file("user", logstring, 1000, 0);
        }

        // wheelenable is reset to "0" on every load; nothing in this method sets any other value.
        wheelenable.Text = "0";
        
        // Wheel steps are counted in wheelsum for functions below 1000 and in wheelsum1 for 1000
        // and above. Example: wheelsum "3" with wheel "1" gives 2, and with wheel "2" gives 4.
        // wheelsum "0" with wheel "1" goes to -1 and is clamped back to 0.
        if (fun < 1000)
        {
            // Working outside the 1000+ family empties wheelsum1, so returning to that family
            // starts counting from 0.
            wheelsum1.Text = "";
            // Only a non-empty wheel changes the count. wheel is emptied at the end of a
            // successful load, so a step is counted once.
            if (wheel.Text.Length > 0)
            {
                if (wheelsum.Text.Length == 0)
                {
                    act = 0;
                }
                else
                {
                    // Precondition: wheelsum holds an integer string, because this conversion sits
                    // outside any try.
                    act = Convert.ToInt32(wheelsum.Text);
                }
                if (wheel.Text == "1")
                {
                    act--;
                    if (act < 0)
                    {
                        act = 0;
                    }
                }
                if (wheel.Text == "2")
                {
                    act++;
                }
                wheelsum.Text = Convert.ToString(act);
            }
        }
        else
        {
            // Same step logic applied to wheelsum1; wheelsum is left as it is, so the other
            // family's count survives.
            if (wheel.Text.Length > 0)
            {
                if (wheelsum1.Text.Length == 0)
                {
                    act = 0;
                }
                else
                {
                    act = Convert.ToInt32(wheelsum1.Text);
                }
                if (wheel.Text == "1")
                {
                    act--;
                    if (act < 0)
                    {
                        act = 0;
                    }
                }
                if (wheel.Text == "2")
                {
                    act++;
                }
                wheelsum1.Text = Convert.ToString(act);
            }
        }

        // With conditional mode and ChildrenAsTriggers off, these panels refresh on a partial
        // postback only through their own triggers or an Update() call. This method calls Update()
        // on UpdatePanel1 and UpdatePanel3.
        UpdatePanel1.UpdateMode = UpdatePanelUpdateMode.Conditional;
        UpdatePanel1.ChildrenAsTriggers = false;

        UpdatePanel2.UpdateMode = UpdatePanelUpdateMode.Conditional;
        UpdatePanel2.ChildrenAsTriggers = false;

        UpdatePanel3.UpdateMode = UpdatePanelUpdateMode.Conditional;
        UpdatePanel3.ChildrenAsTriggers = false;

        UpdatePanel4.UpdateMode = UpdatePanelUpdateMode.Conditional;
        UpdatePanel4.ChildrenAsTriggers = false;

        string wheelmode = "";

        // wheelmode names an indicator panel ID, such as "pan0" or "pan10", that should also show
        // the focus colour. It is read from HiddenField101, but only when HiddenField100 is
        // non-empty.
        if (HiddenField100.Text.Length > 0)
        {
            wheelmode = HiddenField101.Text;
        }
        else
        {
            wheelmode = "";
        }
        
        // old dashboard requested
        if (!firstload)
        {

            // Old layout: controls are created anew on each load and added to UpdatePanel1 one
            // after another, so their order here is their order in the panel's markup.
            Label tesje;

            tesje = new Label();
            tesje.Text = "";
            tesje.ID = "tesje";
            tesje.EnableViewState = false;
            tesje.CssClass = "colorwhite  ,  width0 , height18 , backcolortabfocus , normalblocknomargin";
            UpdatePanel1.ContentTemplateContainer.Controls.Add(tesje);



            ImageButton Queuepic;
            Button Queue;

            Label tesje2;


            ImageButton Satpic;

            Button Gemist;
            Button Voorkeuren;
            Button Gebruikers;


            Panel pan9;


            string statusw;
            Panel pan0;
            
            Panel pan10;
            Panel pan3;
            Panel pan4;
            Panel pan5;

            Queuepic = new ImageButton();

            // The filter picture uses the grey image while function 5 is active. Otherwise it uses
            // the white image, switched to the orange image when the count below finds rows.
            if (HiddenFieldfunction.Text == "5")
            {
                Queuepic.ImageUrl = "images\\Filter_GRIJS_500.png";
            }
            else
            {
                Queuepic.ImageUrl = "images\\Filter_WIT_500.png";
                // The count runs only when the queue tab is focused: an empty function, or any
                // value other than 1–4, 10 and 11 with fun below 1000. Example: "0" runs it; "3"
                // or "1001" do not.
                if (HiddenFieldfunction.Text == "" || (HiddenFieldfunction.Text != "1" &&
                    HiddenFieldfunction.Text != "2" &&
                    HiddenFieldfunction.Text != "3" &&
                    HiddenFieldfunction.Text != "4" &&
                    HiddenFieldfunction.Text != "10" &&
                    HiddenFieldfunction.Text != "11" &&
                    fun < 1000))
                {

                    int cnt = 0;
                    string qwery = string.Empty;
                    try
                    {

                        string SQLconnectionstring = VGglobal.get_registry_generalconnectionstring("user");
                        // Counts this user's svg_ta_queuemembers rows whose mode is odd. Mode 1 or
                        // 3 counts and mode 2 does not; any count above zero turns the picture
                        // orange.
                        qwery = string.Format("select count(*) from svg_ta_queuemembers where userid = {0} and mode % 2 = 1", get_userid());

                        using (SqlConnection sqlconn = new SqlConnection(SQLconnectionstring))
                        {
                            sqlconn.Open();
                            using (SqlCommand sqlcom = new SqlCommand(qwery, sqlconn))
                            {
                                cnt = Convert.ToInt32(sqlcom.ExecuteScalar());
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // On failure the query text and error are logged and cnt stays 0, so the
                        // picture keeps the white image.
                        VGglobal.global_log_to_file("user", qwery, 67, 0);
                        VGglobal.global_log_to_file("user", String.Format("Error in determining filter active in missed {0}", ex.Message), 67, 0);
                    }

                    if (cnt > 0)
                    {
                        Queuepic.ImageUrl = "images\\Filter_ORANJE_500.png";
                    }
                }
            }

            Queuepic.ID = "Queuepic";
            // Same test as the queue-focus test above, but here function 5 passes too, so the
            // filter picture is drawn focused while its own view is open.
            if (HiddenFieldfunction.Text != "1" &&
                HiddenFieldfunction.Text != "2" &&
                HiddenFieldfunction.Text != "3" &&
                HiddenFieldfunction.Text != "4" &&
                HiddenFieldfunction.Text != "10" &&
                HiddenFieldfunction.Text != "11" &&
                fun < 1000)
            {
                Queuepic.CssClass = "colorwhite  ,  width15 , height18 , backcolortabfocus , normalblocknomargin , plaatje";
            }
            else
            {
                Queuepic.CssClass = "colorwhite  ,  width15 , height18 , backcolortabnofocus , normalblocknomargin , plaatje";
            }

            // The client handlers pass the function code to func and an indicator panel ID to
            // divcolor. These IDs must match the IDs given to the panels further down.
            Queuepic.Attributes.Add("onclick", "return func(5);");
            Queuepic.Attributes.Add("onmouseover", "return divcolor('pan0', 0);");
            Queuepic.Attributes.Add("onmouseout", "return divcolor('pan0', 1);");
            UpdatePanel1.ContentTemplateContainer.Controls.Add(Queuepic);



            Queue = new Button();
            Queue.ID = "Queue";
            Queue.Text = get_tekst(0);
            Queue.Attributes.Add("onclick", "return func(0);");
            Queue.Attributes.Add("onmouseover", "return divcolor('pan0', 0);");
            Queue.Attributes.Add("onmouseout", "return divcolor('pan0', 1);");
            // The queue tab takes focus under the same condition and sets oldit to 0, which later
            // gives pan0 its focus colour.
            if (HiddenFieldfunction.Text != "1" &&
                HiddenFieldfunction.Text != "2" &&
                HiddenFieldfunction.Text != "3" &&
                HiddenFieldfunction.Text != "4" &&
                HiddenFieldfunction.Text != "10" &&
                HiddenFieldfunction.Text != "11" &&
                fun < 1000)
            {
                Queue.CssClass = "colorwhite  ,  width138 , height18 , backcolortabfocus , normalblocknomargin";
                oldit = 0;
            }
            else
            {
                Queue.CssClass = "colorwhite  ,  width138 , height18 , backcolortabnofocus , normalblocknomargin";
            }
            UpdatePanel1.ContentTemplateContainer.Controls.Add(Queue);



            tesje2 = new Label();
            tesje2.Text = "";
            tesje2.ID = "tesje2";
            tesje2.EnableViewState = false;
            tesje2.CssClass = "colorwhite  ,  width0 , height18 , backcolortabfocus , normalblock";
            UpdatePanel1.ContentTemplateContainer.Controls.Add(tesje2);



            // Satpic and Gemist form the second tab and are both focused for functions 10 and 11.
            // This picture's ID, Statpic2, is the same one the dashboard layout uses.
            Satpic = new ImageButton();
            if (HiddenFieldfunction.Text == "10")
            {
                Satpic.ImageUrl = "images\\Filter_GRIJS_500.png";
            }
            else
            {
                Satpic.ImageUrl = "images\\Filter_WIT_500.png";
            }
            Satpic.ID = "Statpic2";
            if (HiddenFieldfunction.Text == "10" ||
                HiddenFieldfunction.Text == "11")
            {
                Satpic.CssClass = "colorwhite  ,  width15 , height18 , backcolortabfocus , normalblocknomargin , plaatje";
                // Function 10 leaves the picture grey. Function 11 counts this user's rows with
                // missedcalls = 0 and shows the orange image when there are any.
                if (HiddenFieldfunction.Text == "10")
                {
                    oldit = 10;
                }
                else
                {
                    oldit = 11;
                    int cnt = 0;
                    string qwery = string.Empty;
                    try
                    {

                        string SQLconnectionstring = VGglobal.get_registry_generalconnectionstring("user");
                        qwery = string.Format("select count(*) from svg_ta_queuemembers where userid = {0} and missedcalls = 0", get_userid());

                        using (SqlConnection sqlconn = new SqlConnection(SQLconnectionstring))
                        {
                            sqlconn.Open();
                            using (SqlCommand sqlcom = new SqlCommand(qwery, sqlconn))
                            {
                                cnt = Convert.ToInt32(sqlcom.ExecuteScalar());
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        VGglobal.global_log_to_file("user", qwery, 67, 0);
                        VGglobal.global_log_to_file("user", String.Format("Error in determining filter active in missed {0}", ex.Message), 67, 0);
                    }

                    if (cnt > 0)
                    {
                        Satpic.ImageUrl = "images\\Filter_ORANJE_500.png";
                    }
                }
            }
            else
            {
                Satpic.CssClass = "colorwhite  ,  width15 , height18 , backcolortabnofocus , normalblocknomargin , plaatje";
            }

            if (!catpopup)
            {
                // Clicking the picture selects function 10 and clicking the button selects
                // function 11; both highlight pan10 on hover.
                Satpic.Attributes.Add("onclick", "return func(10);");
                Satpic.Attributes.Add("onmouseover", "return divcolor('pan10', 0);");
                Satpic.Attributes.Add("onmouseout", "return divcolor('pan10', 1);");
            }
            UpdatePanel1.ContentTemplateContainer.Controls.Add(Satpic);

            Gemist = new Button();
            Gemist.ID = "Gemist";
            Gemist.Text = get_tekst(10);
            if (!catpopup)
            {
                Gemist.Attributes.Add("onclick", "return func(11);");
                Gemist.Attributes.Add("onmouseover", "return divcolor('pan10', 0);");
                Gemist.Attributes.Add("onmouseout", "return divcolor('pan10', 1);");
            }
            if (HiddenFieldfunction.Text == "10" ||
                HiddenFieldfunction.Text == "11")
            {
                Gemist.CssClass = "colorwhite  ,  width57 , height18 , backcolortabfocus , normalblocknomargin";
            }
            else
            {
                Gemist.CssClass = "colorwhite  ,  width57 , height18 , backcolortabnofocus , normalblocknomargin";
            }
            UpdatePanel1.ContentTemplateContainer.Controls.Add(Gemist);


            Voorkeuren = new Button();
            Voorkeuren.ID = "Voorkeuren";
            Voorkeuren.Text = get_tekst(2);
            // With frtest of 2 or higher the button renders with no click or hover handler, so
            // function 3 cannot be chosen from it.
            if (frtest < 2)
            {
                Voorkeuren.Attributes.Add("onclick", "return func(3);");
                Voorkeuren.Attributes.Add("onmouseover", "return divcolor('pan3', 0);");
                Voorkeuren.Attributes.Add("onmouseout", "return divcolor('pan3', 1);");
            }
            // Focused for function 3 and for every fun of 1000 or more, so the sub-views
            // dispatched through fun / 1000 keep this tab highlighted.
            if (HiddenFieldfunction.Text == "3" || fun >= 1000)
            {
                Voorkeuren.CssClass = "colorwhite  ,  width72 , height18 , backcolortabfocus , normalblock";
                oldit = 3;
            }
            else
            {
                Voorkeuren.CssClass = "colorwhite  ,  width72 , height18 , backcolortabnofocus , normalblock";
            }
            UpdatePanel1.ContentTemplateContainer.Controls.Add(Voorkeuren);

            Gebruikers = new Button();
            Gebruikers.ID = "Gebruikers";
            Gebruikers.Text = get_tekst(3);
            Gebruikers.Attributes.Add("onclick", "return func(4);");
            Gebruikers.Attributes.Add("onmouseover", "return divcolor('pan4', 0);");
            Gebruikers.Attributes.Add("onmouseout", "return divcolor('pan4', 1);");
            // Only this tab sets its own fore colour, taken from get_correct_color with 255, 255,
            // 255 and the current CSS file, and uses bold text.
            Gebruikers.ForeColor = VGglobal.get_correct_color(255, 255, 255, get_cssfile());
            Gebruikers.Font.Bold = true;
            if (HiddenFieldfunction.Text == "4")
            {
                Gebruikers.CssClass = "colorwhite  ,  width72 , height18 , backcolortabfocus , rightblock";
                oldit = 4;
            }
            else
            {
                Gebruikers.CssClass = "colorwhite  ,  width72 , height18 , backcolortabnofocus , rightblock";
            }
            UpdatePanel1.ContentTemplateContainer.Controls.Add(Gebruikers);



            pan5 = new Panel();
            pan5.CssClass = "bothblock , height0 , width0";
            pan5.EnableViewState = false;
            UpdatePanel1.ContentTemplateContainer.Controls.Add(pan5);

            // pan0's colour has three cases. Any statuswarning value other than empty or "2" gives
            // the warning classes. Otherwise the inactive count chooses between the green or plain
            // classes (count 0) and the orange classes (count above 0).
            statusw = statuswarning.Text;
            pan0 = new Panel();
            pan0.ID = "pan0";
            if (statusw.Length > 0 && statusw != "2")
            {
                VGglobal.global_log_to_file("user", "Statuswarning is on", 557, 4);

                if ((wheelmode == "pan0") ||
                    (oldit == 0))
                {
                    pan0.CssClass = "backcolorstatuswarningfocus , leftblock , height3 , width153 , plaatje";
                }
                else
                {
                    pan0.CssClass = "backcolorstatuswarningnofocus , leftblock , height3 , width153 , plaatje";
                }
            }
            else
            {
                VGglobal.global_log_to_file("user", "Statuswarning is off", 557, 4);
                string tmpstatw = string.Empty;

                // get_inactive_count_for_user is consulted only when statuswarning is empty or
                // "2".
                long useridt = get_userid();
                int cnt = get_inactive_count_for_user(useridt);

                VGglobal.global_log_to_file("user", "Statuswarning is off", 557, 4);

                if (cnt == 0)
                {
                    if ((wheelmode == "pan0") ||
                        (oldit == 0))
                    {
                        pan0.CssClass = "backcolorgreenfocus , leftblock , height3 , width153 , plaatje";
                    }
                    else
                    {
                        pan0.CssClass = "leftblock , height3 , width153 , plaatje";
                    }
                    // "2" marks the orange state set below, and it is cleared once the count
                    // returns to 0. Example: a load with count 2 turns "" into "2"; a later load
                    // with count 0 turns "2" back into "".
                    if (statusw == "2")
                    {
                        statuswarning.Text = "";
                    }
                }
                else
                {
                    if ((wheelmode == "pan0") ||
                        (oldit == 0))
                    {
                        pan0.CssClass = "backcolorstatusorangewarningfocus , leftblock , height3 , width153 , plaatje";
                    }
                    else
                    {
                        pan0.CssClass = "backcolorstatusorangewarningnofocus , leftblock , height3 , width153 , plaatje";
                    }
                    // Only an empty value is promoted to "2"; it stays "2" on later loads while
                    // the count remains above zero.
                    if (statusw == "")
                    {
                        statuswarning.Text = "2";
                    }
                }
            }
            UpdatePanel1.ContentTemplateContainer.Controls.Add(pan0);

            pan10 = new Panel();
            pan10.ID = "pan10";
            // pan10 gets the focus colour when wheelmode points at it or when function 10 or 11 is
            // focused.
            if ((wheelmode == "pan10") || ((oldit == 10)) || (oldit == 11))
            {
                pan10.CssClass = "backcolorgreenfocus , normalblock , height3 , width72 , plaatje";
            }
            else
            {
                pan10.CssClass = "normalblock , height3 , width72 , plaatje";
            }

            UpdatePanel1.ContentTemplateContainer.Controls.Add(pan10);

            pan3 = new Panel();
            pan3.ID = "pan3";
            pan3.EnableViewState = false;
            if ((wheelmode == "pan3") || (oldit == 3))
            {
                pan3.CssClass = "normalblock , backcolorgreenfocus , height3 , width72";
            }
            else
            {
                pan3.CssClass = "normalblock , height3 , width72";
            }
            UpdatePanel1.ContentTemplateContainer.Controls.Add(pan3);

            pan4 = new Panel();
            if ((wheelmode == "pan4") || (oldit == 4))
            {
                pan4.CssClass = "rightblock , backcolorgreenfocus , height3 , width72";
            }
            else
            {
                pan4.CssClass = "rightblock , height3 , width72";
            }
            pan4.ID = "pan4";
            pan4.EnableViewState = false;
            UpdatePanel1.ContentTemplateContainer.Controls.Add(pan4);

            pan9 = new Panel();
            pan9.CssClass = "bothblock , height0 , width0";
            pan9.EnableViewState = false;
            UpdatePanel1.ContentTemplateContainer.Controls.Add(pan9);

        }
        // new dashboard requested
        else
        {

            // Dashboard layout: a Statistieken tab with its picture, a Gemist tab with its
            // picture, a date label, then the pan8 and pan10 indicators.
            Label tesje;

            tesje = new Label();
            tesje.Text = "";
            tesje.ID = "tesje";
            tesje.EnableViewState = false;
            tesje.CssClass = "colorwhite  ,  width0 , height18 , backcolortabfocus , normalblocknomargin";
            UpdatePanel1.ContentTemplateContainer.Controls.Add(tesje);


            ImageButton Queuepic;

            Label tesje2;

            ImageButton Statpic;
            Button Statistieken;
            Button Gemist;


            Label Datetime;

            Panel pan5;

            Panel pan10;
            Panel pan8;

            Queuepic = new ImageButton();
            // Here the first picture goes grey for function 8. It runs its count only for function
            // "9" or an empty function, counting this user's rows with dashboard = 0.
            if (HiddenFieldfunction.Text == "8")
            {
                Queuepic.ImageUrl = "images\\Filter_GRIJS_500.png";
            }
            else
            {
                Queuepic.ImageUrl = "images\\Filter_WIT_500.png";

                if (HiddenFieldfunction.Text == "9" || HiddenFieldfunction.Text == "")
                {
                    int cnt = 0;
                    string qwery = string.Empty;
                    try
                    {

                        string SQLconnectionstring = VGglobal.get_registry_generalconnectionstring("user");
                        qwery = string.Format("select count(*) from svg_ta_queuemembers where userid = {0} and dashboard = 0", get_userid());

                        using (SqlConnection sqlconn = new SqlConnection(SQLconnectionstring))
                        {
                            sqlconn.Open();
                            using (SqlCommand sqlcom = new SqlCommand(qwery, sqlconn))
                            {
                                cnt = Convert.ToInt32(sqlcom.ExecuteScalar());
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        VGglobal.global_log_to_file("user", qwery, 67, 0);
                        VGglobal.global_log_to_file("user", String.Format("Error in determining filter active in missed {0}", ex.Message), 67, 0);
                    }

                    if (cnt > 0)
                    {
                        Queuepic.ImageUrl = "images\\Filter_ORANJE_500.png";
                    }

                }
            }
            Queuepic.ID = "Statpic";
            // Focused for every function except 10 and 11, including an empty one.
            if (HiddenFieldfunction.Text != "10" &&
                HiddenFieldfunction.Text != "11")
            {
                Queuepic.CssClass = "colorwhite  ,  width15 , height18 , backcolortabfocus , normalblocknomargin , plaatje";
            }
            else
            {
                Queuepic.CssClass = "colorwhite  ,  width15 , height18 , backcolortabnofocus , normalblocknomargin , plaatje";
            }

            if (!catpopup)
            {
                Queuepic.Attributes.Add("onclick", "return func(8);");
                Queuepic.Attributes.Add("onmouseover", "return divcolor('pan8', 0);");
                Queuepic.Attributes.Add("onmouseout", "return divcolor('pan8', 1);");
            }
            UpdatePanel1.ContentTemplateContainer.Controls.Add(Queuepic);




            Statistieken = new Button();
            Statistieken.ID = "Statistieken";
            Statistieken.Text = get_tekst(9);
            if (!catpopup)
            {
                Statistieken.Attributes.Add("onclick", "return func(9);");
                Statistieken.Attributes.Add("onmouseover", "return divcolor('pan8', 0);");
                Statistieken.Attributes.Add("onmouseout", "return divcolor('pan8', 1);");
            }

            if (HiddenFieldfunction.Text != "10" && HiddenFieldfunction.Text != "11")
            {
                Statistieken.CssClass = "colorwhite  ,  width138 , height18 , backcolortabfocus , normalblocknomargin";
                
                // oldit becomes 8 for function 8 and 9 for any other function outside 10 and 11,
                // so pan8 is highlighted in both cases.
                if (HiddenFieldfunction.Text == "8")
                {
                    oldit = 8;
                }
                else
                {
                    oldit = 9;
                }
            }
            else
            {
                Statistieken.CssClass = "colorwhite  ,  width138 , height18 , backcolortabnofocus , normalblocknomargin";
            }
            UpdatePanel1.ContentTemplateContainer.Controls.Add(Statistieken);



            tesje2 = new Label();
            tesje2.Text = "";
            tesje2.ID = "tesje2";
            tesje2.EnableViewState = false;
            tesje2.CssClass = "colorwhite  ,  width0 , height18 , backcolortabfocus , normalblock";
            UpdatePanel1.ContentTemplateContainer.Controls.Add(tesje2);




            // Same picture and count logic as the old layout's Satpic, including the missedcalls =
            // 0 count for function 11.
            Statpic = new ImageButton();
            if (HiddenFieldfunction.Text == "10")
            {
                Statpic.ImageUrl = "images\\Filter_GRIJS_500.png";
            }
            else
            {
                Statpic.ImageUrl = "images\\Filter_WIT_500.png";
            }
            Statpic.ID = "Statpic2";
            if (HiddenFieldfunction.Text == "10" ||
                HiddenFieldfunction.Text == "11")
            {
                Statpic.CssClass = "colorwhite  ,  width15 , height18 , backcolortabfocus , normalblocknomargin , plaatje";
                if (HiddenFieldfunction.Text == "10")
                {
                    oldit = 10;
                }
                else
                {
                    oldit = 11;
                    int cnt = 0;
                    string qwery = string.Empty;
                    try
                    {

                        string SQLconnectionstring = VGglobal.get_registry_generalconnectionstring("user");
                        qwery = string.Format("select count(*) from svg_ta_queuemembers where userid = {0} and missedcalls = 0", get_userid());

                        using (SqlConnection sqlconn = new SqlConnection(SQLconnectionstring))
                        {
                            sqlconn.Open();
                            using (SqlCommand sqlcom = new SqlCommand(qwery, sqlconn))
                            {
                                cnt = Convert.ToInt32(sqlcom.ExecuteScalar());
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        VGglobal.global_log_to_file("user", qwery, 67, 0);
                        VGglobal.global_log_to_file("user", String.Format("Error in determining filter active in missed {0}", ex.Message), 67, 0);
                    }

                    if (cnt > 0)
                    {
                        Statpic.ImageUrl = "images\\Filter_ORANJE_500.png";
                    }
                }
            }
            else
            {
                Statpic.CssClass = "colorwhite  ,  width15 , height18 , backcolortabnofocus , normalblocknomargin , plaatje";
            }

            if (!catpopup)
            {
                Statpic.Attributes.Add("onclick", "return func(10);");
                Statpic.Attributes.Add("onmouseover", "return divcolor('pan10', 0);");
                Statpic.Attributes.Add("onmouseout", "return divcolor('pan10', 1);");
            }
            UpdatePanel1.ContentTemplateContainer.Controls.Add(Statpic);

            Gemist = new Button();
            Gemist.ID = "Gemist";
            Gemist.Text = get_tekst(10);
            if (!catpopup)
            {
                Gemist.Attributes.Add("onclick", "return func(11);");
                Gemist.Attributes.Add("onmouseover", "return divcolor('pan10', 0);");
                Gemist.Attributes.Add("onmouseout", "return divcolor('pan10', 1);");
            }
            if (HiddenFieldfunction.Text == "10" ||
                HiddenFieldfunction.Text == "11")
            {
                Gemist.CssClass = "colorwhite  ,  width57 , height18 , backcolortabfocus , normalblocknomargin";
            }
            else
            {
                Gemist.CssClass = "colorwhite  ,  width57 , height18 , backcolortabnofocus , normalblocknomargin";
            }
            UpdatePanel1.ContentTemplateContainer.Controls.Add(Gemist);

 
            Datetime = new Label();
            // The text comes from getdatetime() on each load, and view state is off for the label.
            Datetime.Text = getdatetime();
            Datetime.EnableViewState = false;
            Datetime.CssClass = "normalblock , height18 , width153 , colortijdletter";
            UpdatePanel1.ContentTemplateContainer.Controls.Add(Datetime);

 
            pan5 = new Panel();
            pan5.CssClass = "bothblock , height0 , width0";
            pan5.EnableViewState = false;
            UpdatePanel1.ContentTemplateContainer.Controls.Add(pan5);

            pan8 = new Panel();
            pan8.ID = "pan8";
            if ((wheelmode == "pan8") || ((oldit == 8)) || (oldit == 9))
            {
                pan8.CssClass = "backcolorgreenfocus , leftblock , height3 , width153 , plaatje";
            }
            else
            {
                pan8.CssClass = "leftblock , height3 , width153 , plaatje";
            }
            UpdatePanel1.ContentTemplateContainer.Controls.Add(pan8);

            pan10 = new Panel();
            pan10.ID = "pan10";
            // One specific CSS file gets the normalblockcor variants for pan10, and that choice is
            // logged; every other CSS file uses normalblock.
            if (get_cssfile() == "css\\uservg100Sw14_StandardVCDB.css")
            {
                if ((wheelmode == "pan10") || ((oldit == 10)) || (oldit == 11))
                {
                    pan10.CssClass = "backcolorgreenfocus , normalblockcor , height3 , width72 , plaatje";
                }
                else
                {
                    pan10.CssClass = "normalblockcor , height3 , width72 , plaatje";
                }
                VGglobal.global_log_to_file("user", String.Format("selecting normalblockcor, isdashboard {0}", isdashboard()), 2267, 4);
            }
            else
            {
                if ((wheelmode == "pan10") || ((oldit == 10)) || (oldit == 11))
                {
                    pan10.CssClass = "backcolorgreenfocus , normalblock , height3 , width72 , plaatje";
                }
                else
                {
                    pan10.CssClass = "normalblock , height3 , width72 , plaatje";
                }
            }
            UpdatePanel1.ContentTemplateContainer.Controls.Add(pan10);


            // A second clearing panel closes the indicator row; it is a new instance assigned to
            // the same pan5 variable.
            pan5 = new Panel();
            pan5.CssClass = "bothblock , height0 , width0";
            pan5.EnableViewState = false;
            UpdatePanel1.ContentTemplateContainer.Controls.Add(pan5);

        }

        // Both layouts end here. The panel held in pan6a carries the ID pan6, and the one held in
        // pan6 has no ID.
        pan6a = new Panel();
        pan6a.CssClass = "normalblock , height6 , width72, backcolorredeven ";
        pan6a.ID = "pan6";
        pan6a.EnableViewState = false;
        UpdatePanel1.ContentTemplateContainer.Controls.Add(pan6a);

        pan6 = new Panel();
        pan6.CssClass = "bothblock , height0 , width0";
        pan6.EnableViewState = false;


        UpdatePanel1.ContentTemplateContainer.Controls.Add(pan6);


        // When logged out, the timer is turned on at its current interval and no content is
        // loaded.
        if (isloggedout())
        {
             Timer1.Enabled = true;
        }
        else if (!(HiddenField0A.Text.Length > 0 && HiddenField0B.Text.Length > 0) ||
            !(HiddenField0C.Text.Length > 0))
        {
            // Reached when any of HiddenField0A, 0B or 0C is empty. The 1000 ms timer makes the
            // page poll until all three are filled.
            VGglobal.global_log_to_file("user", String.Format("Empty: HidA {0} HidB {1} HidC {2}", HiddenField0A.Text, HiddenField0B.Text, HiddenField0C.Text), 1002, 4);

          Timer1.Interval = 1000;
          Timer1.Enabled = true;

        }
        else
        {

            userid = -1;

            // A HiddenField0D value other than empty, "0" or "-1" uses get_userid(). Otherwise
            // get_sqlenvironment() decides: a non-negative result continues and a negative one
            // stops.
            if (HiddenField0D.Text.Length > 0 && HiddenField0D.Text != "0" &&
                HiddenField0D.Text != "-1")
            {
                userid = get_userid();
            }
            else
            {
                long tempuserid = get_sqlenvironment();

                VGglobal.global_log_to_file("user", String.Format("get_sqlenvironment() returning {0}", tempuserid) , 998, 4);


                // On a non-negative result the user comes from get_userid_special(), and
                // create_statuspulldown is called with the layout flag.
                if(tempuserid >= 0)
                {
                    userid = get_userid_special();

                    VGglobal.global_log_to_file("user", String.Format("agentid = {0}, agentname = {1}", userid, get_username()), 0, 4);


                    create_statuspulldown(firstload);


                }
                else
                {
                    // A negative result stops polling and ends the method. -1000 ends it without
                    // output; any other negative value is shown and logged as the reason.
                    Timer1.Enabled = false;
                    if(tempuserid != -1000)
                    {
                        string sqlservername;
                        try
                        {
                            sqlservername = HiddenField0B.Text;

                            // The auto1server2 query value replaces the server name when present.
                            // When it is absent, temp2 is null, the Length access throws, and the
                            // catch falls back to HiddenField0B.
                            string temp2 = Request.QueryString["auto1server2"];

                            if(temp2.Length > 0)
                            {
                                sqlservername = temp2;
                            }

                        }
                        catch(Exception)
                        {
                            sqlservername = HiddenField0B.Text;
                        }

                        // The server name is HTML-encoded because it can come from the query
                        // string and is written into the page through a Literal.
                        logstring = String.Format("<h4>Swyx server {0} not registered in visible queue environment or invalid session reason {1}.</h4>", HttpUtility.HtmlEncode(sqlservername), tempuserid);

                        VGglobal.global_log_to_file("user", logstring, 1002, 4);


                        Literal tlit = new Literal();
                        tlit.Text = logstring;
                        UpdatePanel1.ContentTemplateContainer.Controls.Add(tlit);
                        // An explicit Update is required because UpdatePanel1 is conditional.
                        UpdatePanel1.Update();
                    }
                    Timer1.Enabled = false;
                    // Returning here skips the interval, the license check and all content loading
                    // below.
                    return;
                }
            }

            // Default poll interval from get_interval_registry(). The function blocks below may
            // overwrite it, and the last assignment wins.
            Timer1.Interval = get_interval_registry();

            // userid stays -1 only when the lookup above returned -1. The timer is still off from
            // the start of the method, so this message stays without further polling.
            if (userid == -1)
            {
                Literal ltr;

                ltr = new Literal();
                ltr.Text = "<h4>No visible queue agent.</h4>";

                UpdatePanel1.ContentTemplateContainer.Controls.Add(ltr);
                UpdatePanel1.Update();
            }
            else
            {

                int detailded;
                VGglobal.global_log_to_file("user", String.Format("checking licenses for userid {0} dashboardmode {1}  first {2}", userid, firstload, firstservice), 6288, 4);

                // testlicense receives the inverted layout flag, the first-service flag and the
                // user id cast to int. On failure, detailded carries the code passed to the
                // license screen.
                if (VGglobal.testlicense("user", !firstload, firstservice,(int) get_userid(), 0, out detailded) == false)
                {
                    // The dashboard layout only shows its license screen. The old layout first
                    // deletes the user's svg_ta_queuewaitingusers rows. Both stop the timer, empty
                    // Stati1 and refresh UpdatePanel3.
                    if (firstload)
                    {
                        show_nodashboardlicensescreen();
                        Timer1.Enabled = false;
                        Stati1.Items.Clear();
                        UpdatePanel3.Update();
                    }
                    else
                    {
                        string SQLconnectionstring;
                        string queryString = string.Empty;

                        try
                        {
                            SQLconnectionstring = VGglobal.get_registry_generalconnectionstring("user");

                            queryString = String.Format("delete from svg_ta_queuewaitingusers where userid = {0}", userid);
                            using (SqlConnection con = new SqlConnection(SQLconnectionstring))
                            {
                                con.Open();
                                using (SqlCommand cmd = new SqlCommand(queryString, con))
                                {
                                    cmd.ExecuteNonQuery();
                                }
                            }

                        }
                        catch (Exception exp1)
                        {
                            // A failed delete is only logged; the license screen is still shown
                            // afterwards.
                            VGglobal.global_log_to_file("user", String.Format("Error {0} executing {1}", exp1.Message, queryString), 188, 0);
                        }






                        show_novglicensescreen(detailded);
                        Timer1.Enabled = false;
                        Stati1.Items.Clear();
                        UpdatePanel3.Update();
                    }
                }
                else
                {

                    // The blocks below are not exclusive. Example: with firstload true and
                    // function "4", both get_statistics and show_agents_in_queue run, and 5000 ms
                    // replaces the earlier 20000 ms.
                    if (HiddenFieldfunction.Text == "5")
                    {
                        Timer1.Interval = 5000;
                        get_queue_details();
                    }

                    if (HiddenFieldfunction.Text == "8")
                    {
                        get_statistics_details();
                        Timer1.Enabled = true;
                    }

                    // In the dashboard layout, every function except 8, 10 and 11 (including empty
                    // and 9) loads get_statistics. The first service polls after 1 second, later
                    // loads every 20 seconds.
                    if (HiddenFieldfunction.Text != "8" 
                        && HiddenFieldfunction.Text != "10" && HiddenFieldfunction.Text != "11" && firstload)
                    {
                        get_statistics();
                        if (firstservice)
                        {
                            Timer1.Interval = 1000;
                        }
                        else
                        {
                            Timer1.Interval = 20000;
                        }
                        Timer1.Enabled = true;
                    }

                    // Functions 10 and 11 each load their own view and both poll every 20 seconds.
                    if (HiddenFieldfunction.Text == "10")
                    {
                        get_gemist_details();
                        Timer1.Interval = 20000;
                        Timer1.Enabled = true;
                    }

                    if (HiddenFieldfunction.Text == "11")
                    {
                        get_gemist();
                        Timer1.Interval = 20000;
                        Timer1.Enabled = true;
                    }

                    // Old-layout default: an empty function, or any function outside 1–5, 10 and
                    // 11 with fun below 1000, shows the visible queue. Example: "0" qualifies;
                    // "1001" does not.
                    if (HiddenFieldfunction.Text != "1" &&
                        HiddenFieldfunction.Text != "2" &&
                        HiddenFieldfunction.Text != "3" &&
                        HiddenFieldfunction.Text != "4" &&
                        HiddenFieldfunction.Text != "5" &&
                        HiddenFieldfunction.Text != "10" &&
                        HiddenFieldfunction.Text != "11" &&
                        fun < 1000 &&
                        firstload == false)
                    {

                        
                        // debug only writes timestamped status text into Message; it does not
                        // change what is loaded.
                        if (debug == true)
                        {
                            Message.InnerHtml = "<font color=\"blue\">Web2Agent Queue Status (" + Convert.ToString(DateTime.Now) + ")</font>";
                        }
                        Timer1.Enabled = true;
                        get_visible_queue();
                    }



                    if (HiddenFieldfunction.Text == "2")
                    {
                        if (debug == true)
                        {
                            Message.InnerHtml = "<font color=\"blue\">Web2Agent Report (" + Convert.ToString(DateTime.Now) + ")</font>";
                        }
                        Timer1.Interval = 5000;
                    }

                    if (HiddenFieldfunction.Text == "3")
                    {
                        if (debug == true)
                        {
                            Message.InnerHtml = "<font color=\"blue\">Web2Agent Settings (" + Convert.ToString(DateTime.Now) + ")</font>";
                        }
                        // An empty Voorkeurchoice loads get_voorkeur_details; any other value
                        // calls create_coupled_campaigns instead.
                        if (Voorkeurchoice.Text == "")
                        {
                            get_voorkeur_details();
                        }
                        else
                        {
                            create_coupled_campaigns();
                        }
                        Timer1.Interval = 5000;
                    }

                    if (HiddenFieldfunction.Text == "4")
                    {
                        if (debug == true)
                        {
                            Message.InnerHtml = "<font color=\"blue\">Web2Agent Who (" + Convert.ToString(DateTime.Now) + ")</font>";
                        }
                        Timer1.Interval = 5000;
                        show_agents_in_queue();
                    }



                    // get_notifications runs only in the old layout, and its result can open the
                    // category popup below.
                    bool todisplay = false;

                    if (!firstload)
                    {
                        todisplay = get_notifications();
                    }
                    
                    // Integer division picks the sub-view from the thousands: fun 2005 gives 2 and
                    // create_tijd, fun 999 gives 0 and none. Values of 6000 or more match none of
                    // these.
                    if (fun / 1000 == 1)
                    {
                        create_wachtenden(1);
                    }
                    if (fun / 1000 == 2)
                    {
                        create_tijd();
                    }
                    if (fun / 1000 == 3)
                    {
                        create_wachtenden(3);
                    }
                    if (fun / 1000 == 4)
                    {
                        create_priority();
                    }
                    if (fun / 1000 == 5)
                    {
                        create_visualpriority();
                    }
                    if (debug == true)
                    {
                        Div3.InnerHtml = "<font color=\"blue\">Page reload (" + Convert.ToString(DateTime.Now) + ") </font>";
                    }

                    // The category popup is sent only in the old layout, on the first service or
                    // when notifications returned true, and only once Stati1 has items.
                    if ((!firstload) && ((firstservice) || (todisplay)))
                    {
                        if (Stati1.Items.Count > 0)
                        {
                            // The category string comes from checkcategory with HiddenField0D and
                            // is logged before it is embedded.
                            string categoryString = checkcategory(HiddenField0D.Text);

                            VGglobal.global_log_to_file("user", String.Format("categorystring = {0}", categoryString), 553,4);

                            // Each double quote in the category string is doubled before it goes
                            // inside the quoted argument to createcatpopup.
                            string logstring2 = String.Format("<script language=\"'javascript'\">createcatpopup(\"{0}\");</script>", categoryString.Replace("\"", "\"\""));

                            VGglobal.global_log_to_file("user", logstring2, 554,4);

                            // addScriptTags is false because the string already contains its own
                            // script element; the key catfilldir with type float identifies this
                            // registration.
                            ScriptManager.RegisterStartupScript(this.Page, typeof(float),
"catfilldir", logstring2, false);

                            VGglobal.global_log_to_file("user", String.Format("after executing popupscreen categories"), 555,4);
                        }
                    }
                    // Emptying wheel makes the step counted at the start apply to this request
                    // only.
                    wheel.Text = "";
                    // UpdatePanel1 is refreshed explicitly, and polling resumes at whatever
                    // interval the blocks above left, for example 5000 ms for function 3.
                    UpdatePanel1.Update();
                    Timer1.Enabled = true;

                }

            }

        }
    }
}
