/*
 * Builds and handles the priority panel of the user page. create_priority reads the user's queues
 * through svg_sp_getqueuesforusers and works out which of four priority rows to tick, either for
 * the queue id in subfuncinfo or for all queues when that id is 0. It then adds a label, a text
 * button and a tick image per row to UpdatePanel1. A click on a row's tick image reaches
 * update_prio and a click on its button reaches update_prio_button; each maps the row index to a
 * mode, stores it with svg_sp_setuserinboundmode and, for callstrategy-5 queues, passes it to
 * VGglobal.update_velvodex_group_parallel before arming Timer1 at 100 ms. updateaftercalltime is a
 * page web method that extends a user's after-call time, getfielde and getdatee parse delimited
 * fields and fixed-width timestamps, and the two show_ methods put a licence notice into
 * UpdatePanel1 and stop Timer1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;



public partial class uservg : System.Web.UI.Page
{
    /// <summary>
    /// Called from client script as a page method; every path returns a "flag:text" string, "1:"
    /// followed by the seconds left until wrapupsuspendtime when categoryscreen is true, and "0:no
    /// categoryscreen" otherwise, including after any exception.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static string  updateaftercalltime(int incrementplus, string useridstring, bool categoryscreen)
    {
        int userid;
        // Starts as the current time, so when useridstring is empty and no database call is made,
        // the category-screen answer is a difference of roughly zero (slightly negative) seconds.
        DateTime wrapupsuspendtime = DateTime.Now;
        try
        {
            VGglobal.global_log_to_file("user", string.Format("updateaftercalltime incrementplus = {0}, useridstring = {1} , categoryscreen {2}", incrementplus, useridstring, categoryscreen), 18007, 4);
            string connectionString = VGglobal.get_registry_generalconnectionstring("user");
            // An empty useridstring skips the update entirely; a null one throws on Length and
            // ends in the catch, as does a non-numeric value passed to Convert.ToInt32.
            if (useridstring.Length > 0)
            {
                userid = System.Convert.ToInt32(useridstring);
                using (SqlConnection con = new SqlConnection(connectionString))
                {
                    con.Open();

                    // The stored procedure receives the user id and the increment and hands back
                    // the new suspend time through its third, output parameter.
                    using (SqlCommand cmd1 = new SqlCommand("svg_sp_updateuseraftercalltime", con))
                    {
                        cmd1.CommandType = CommandType.StoredProcedure;
                        cmd1.Parameters.AddWithValue("@userid", userid);
                        cmd1.Parameters[0].SqlDbType = System.Data.SqlDbType.Int;
                        cmd1.Parameters[0].Direction = System.Data.ParameterDirection.Input;

                        cmd1.Parameters.AddWithValue("@incrementplus", incrementplus);
                        cmd1.Parameters[1].SqlDbType = System.Data.SqlDbType.Int;
                        cmd1.Parameters[1].Direction = System.Data.ParameterDirection.Input;

                        // The empty-string value only creates the parameter; its type is then set
                        // to DateTime and its direction to Output, so the value read after
                        // ExecuteNonQuery is the one the procedure wrote.
                        cmd1.Parameters.AddWithValue("@wrapupsuspendtime", "");
                        cmd1.Parameters[2].SqlDbType = System.Data.SqlDbType.DateTime;
                        cmd1.Parameters[2].Direction = System.Data.ParameterDirection.Output;
                        cmd1.ExecuteNonQuery();
                        // If the procedure leaves the output as DBNull, Convert.ToDateTime throws
                        // and the caller gets the "0:" answer from the catch path.
                        wrapupsuspendtime = System.Convert.ToDateTime(cmd1.Parameters[2].Value);

                        VGglobal.global_log_to_file("user", string.Format("updateaftercalltime incrementplus = {0}, useridstring = {1} , categoryscreen {2} wrapupsuspendtime {3}", incrementplus, useridstring, categoryscreen, wrapupsuspendtime), 18007, 4);
                    }
                }
            }
            if (categoryscreen)
            {
                // Seconds from now until the suspend time; a suspend time 90 seconds ahead gives
                // "1:90" plus any fractional part, formatted with the current culture's decimal
                // separator.
                return string.Format("1:{0}", (wrapupsuspendtime - DateTime.Now).TotalSeconds);
            }
            return string.Format("0:no categoryscreen");
        }
        catch (Exception exc)
        {
            // Errors are only logged; the caller gets the same "0:no categoryscreen" answer as in
            // the no-category case and cannot tell the two apart.
            VGglobal.global_log_to_file("user", string.Format("Error in updateaftercalltime: {0} ", exc.Message), 8008, 0);
        }
        return string.Format("0:no categoryscreen");
    }

    /// <summary>
    /// Returns field number pos from text whose fields are separated by "]!-![": field 0 starts
    /// after the first "[", and every field, including the last, must be followed by "]!-![" or the
    /// result is empty. For "x[abc]!-![def]!-![", pos 0 gives "abc" (start 1, end 5), pos 1 gives
    /// "def" (start 5, end 13, text taken from 10), and pos 2 gives an empty string because no
    /// divider follows the third field.
    /// </summary>
    private static string getfielde(string input, long pos)
    {
        long i = -1;
        string divider = "[";
        string divider2 = "]!-![";
        string rc = string.Empty;
        int st = -1, end = -1;

        try
        {

            if (pos == 0)
            {
                // Field 0 is found by the first "[" alone; a "[" at index 0 still gives an empty
                // result because of the st <= 0 test below.
                st = input.IndexOf(divider);

            }
            else
            {
                st = 0;
                // Hops from divider to divider; the st++ moves past the divider just found so the
                // next search does not find it again, and it is skipped on the last hop so st
                // stays on the divider that opens the wanted field.
                for (i = 1; i <= pos; i++)
                {
                    st = input.IndexOf(divider2, st);
                    if (st < 0)
                    {
                        break;
                    }
                    if (i < pos)
                    {
                        st++;
                    }
                }
            }

            // Covers both a missing divider (-1) and a match at index 0.
            if (st <= 0)
            {
                rc = string.Empty;
            }
            else
            {
                // The search starts at st + 1, so a found end is always past st; -1 means the
                // field has no closing divider.
                end = input.IndexOf(divider2, st + 1);
                if (end >= st)
                {
                    if (pos == 0)
                    {
                        rc = input.Substring(st + 1, end - st - 1);
                    }
                    else
                    {
                        // Skips the five characters of "]!-![" for pos above 0, against the single
                        // "[" for pos 0.
                        rc = input.Substring(st + 5, end - st - 5);
                    }
                }
                else
                {
                    {
                        rc = string.Empty;
                    }
                }
            }


        }
        catch (Exception)
        {
            // Any exception, such as a null input, gives an empty string instead of propagating.
            rc = string.Empty;
        }

        return rc;

    }

    /// <summary>
    /// Parses a 19-character timestamp: a four-digit year at offset 0, then month, day, hour,
    /// minute and second as two digits each at offsets 5, 8, 11, 14 and 17. The characters at
    /// offsets 4, 7, 10, 13 and 16 are not checked. Any other length, a non-numeric part or an
    /// out-of-range value returns the fixed default date built below instead of throwing.
    /// </summary>
    private static DateTime getdatee(string info)
    {
        if (info.Length != 19)
        {
            DateTime defaultdate = new DateTime(1970, 1, 1, 0, 0, 0);
            return defaultdate;
        }

        try
        {
            DateTime rd = new DateTime(System.Convert.ToInt32(info.Substring(0, 4)), System.Convert.ToInt32(info.Substring(5, 2)), System.Convert.ToInt32(info.Substring(8, 2)), System.Convert.ToInt32(info.Substring(11, 2)), System.Convert.ToInt32(info.Substring(14, 2)), System.Convert.ToInt32(info.Substring(17, 2)));
            return rd;
        }
        catch (Exception)
        {
            DateTime defaultdate = new DateTime(1970, 1, 1, 0, 0, 0);
            return defaultdate;
        }


    }



    /// <summary>
    /// Adds an image and text 61 to UpdatePanel1 and disables Timer1 so it stops ticking; the
    /// Update call sends the new content with the current partial postback.
    /// </summary>
    private void show_nodashboardlicensescreen()
    {

        Image local3 = new Image();
        local3.ImageUrl = "images\\VG1000.png";
        local3.CssClass = "nostatimage";
        UpdatePanel1.ContentTemplateContainer.Controls.Add(local3);

        Label mytext = new Label();
        mytext.Text = get_tekst(61);
        mytext.EnableViewState = false;
        mytext.CssClass = "nostattext";
        Timer1.Enabled = false ;
        UpdatePanel1.ContentTemplateContainer.Controls.Add(mytext);
        UpdatePanel1.Update();
    }
    /// <summary>
    /// Same layout and timer stop as show_nodashboardlicensescreen; only the message depends on
    /// licensesystem: 1 selects text 89, 0 selects text 106 and any other value selects text 90.
    /// </summary>
    private void show_novglicensescreen(int licensesystem)
    {
        Image local3 = new Image();
        local3.ImageUrl = "images\\VG1000.png";
        local3.CssClass = "nostatimage";
        UpdatePanel1.ContentTemplateContainer.Controls.Add(local3);

        Label mytext = new Label();
        if (licensesystem == 1)
        {
            mytext.Text = get_tekst(89);
        }
        else
        {
            if (licensesystem == 0)
            {
                mytext.Text = get_tekst(106);
            }
            else
            {
                mytext.Text = get_tekst(90);
            }
        }
        mytext.EnableViewState = false;
        mytext.CssClass = "nostattext";
        Timer1.Enabled = false;
        UpdatePanel1.ContentTemplateContainer.Controls.Add(mytext);
        UpdatePanel1.Update();
    }
    /// <summary>
    /// Draws the priority block into UpdatePanel1. The row buttons are created here in code with
    /// fixed IDs and Click handlers, so ASP.NET can route a click to update_prio or
    /// update_prio_button only on a request where this method has built them again before events
    /// are raised.
    /// </summary>
    private void create_priority()
    {
        int statcounter = 0;
        long local1 = 1;
        long local2 = 2;
        long local3 = 3;
        string connectionString = VGglobal.get_registry_generalconnectionstring("user");
        SqlDataReader rdr;
        int wheelsumusefull = 0;
        int hp_ipr, wumod;
        // urlrows falls back to 7 when get_urlrows throws or returns less than 5, so it is at
        // least 5 from here on.
        int urlrows = 7;
        try
        {
            urlrows = get_urlrows();
        }
        catch (Exception)
        {
            urlrows = 7;
        }
        if (urlrows < 5)
        {
            urlrows = 7;
        }
        // Any failure while reading or drawing ends the method with no log entry, and controls
        // already added stay in UpdatePanel1.
        try
        {
            List<FULLCRITERIA> fullcritlst = new List<FULLCRITERIA>();

            using (SqlConnection con2 = new SqlConnection(connectionString))
            {
                con2.Open();

                using (SqlCommand cmd1 = new SqlCommand("svg_sp_getqueuesforusers", con2))
                {
                    cmd1.CommandType = CommandType.StoredProcedure;
                    // local1 first carries the user id for the parameter and is then overwritten
                    // by the first result row.
                    local1 = get_userid();
                    cmd1.Parameters.AddWithValue("@userid", local1);
                    cmd1.Parameters[0].SqlDbType = System.Data.SqlDbType.Int;
                    cmd1.Parameters[0].Direction = System.Data.ParameterDirection.Input;

                    rdr = cmd1.ExecuteReader();

                    if (rdr.Read())
                    {
                        do
                        {
                            // The first result row is a header whose columns 0, 2 and 3 go into
                            // local1 to local3; only the rows after it describe queues and become
                            // FULLCRITERIA entries.
                            if (statcounter == 0)
                            {
                                if (rdr.IsDBNull(0)) { local1 = 0; } else { local1 = rdr.GetInt32(0); }
                                if (rdr.IsDBNull(2)) { local2 = 0; } else { local2 = rdr.GetInt32(2); }
                                if (rdr.IsDBNull(3)) { local3 = 0; } else { local3 = rdr.GetInt32(3); }
                            }
                            else
                            {
                                FULLCRITERIA cr = new FULLCRITERIA();
                                if (rdr.IsDBNull(0)) { cr.campaignid = 0; } else { cr.campaignid = rdr.GetInt32(0); }
                                if (rdr.IsDBNull(1)) { cr.campaignname = string.Empty; } else { cr.campaignname = rdr.GetString(1); }
                                // A null Mode defaults to 2 and a null priority to 5, and priority
                                // 5 maps to row index 0 below.
                                if (rdr.IsDBNull(2)) { cr.Mode = 2; } else { cr.Mode = rdr.GetInt32(2); }
                                if (rdr.IsDBNull(3)) { cr.priority = 5; } else { cr.priority = rdr.GetInt32(3); }
                                if (rdr.IsDBNull(4)) { cr.notifynrcrit = 0; } else { cr.notifynrcrit = rdr.GetInt32(4); }
                                if (rdr.IsDBNull(5)) { cr.notifytimecrit = 0; } else { cr.notifytimecrit = rdr.GetInt32(5); }
                                if (rdr.IsDBNull(6)) { cr.greencolourbg = 0; } else { cr.greencolourbg = rdr.GetInt32(6); }
                                if (rdr.IsDBNull(7)) { cr.greencolourfg = 0; } else { cr.greencolourfg = rdr.GetInt32(7); }
                                if (rdr.IsDBNull(8)) { cr.redcolourbg = 0; } else { cr.redcolourbg = rdr.GetInt32(8); }
                                if (rdr.IsDBNull(9)) { cr.redcolourfg = 0; } else { cr.redcolourfg = rdr.GetInt32(9); }

                                fullcritlst.Add(cr);
                            }
                            statcounter++;
                        } while (rdr.Read());

                    }
                    rdr.Close();
                }
                wheelsumusefull = 0;
                int critpos = -1;
                // subfuncinfo holds the selected queue id, with 0 meaning all queues; a
                // non-numeric value throws and the outer catch ends drawing silently.
                int actualmode = System.Convert.ToInt32(subfuncinfo.Text);
                statcounter = 0;
                // There is no break, so if a campaignid appears more than once the last match
                // wins; critpos stays -1 when the queue is not in the list.
                while (statcounter < fullcritlst.Count)
                {
                    if (actualmode == fullcritlst[statcounter].campaignid)
                    {
                        critpos = statcounter;
                    }
                    statcounter++;
                }

                var actualprio = -1;
                // Maps a stored priority to a row index: 5 or any negative value gives 0, 1 to 4
                // gives 1, above 5 gives 2, and 0 gives 3. In update_prio, rows 0 to 3 send 5, 3,
                // 7 and 0, and each of these maps back to its own row here.
                if (actualmode != 0 && critpos >= 0)
                {
                    actualprio = 0;
                    if (fullcritlst[critpos].priority < 5 && fullcritlst[critpos].priority > 0)
                    {
                        actualprio = 1;
                    }
                    if (fullcritlst[critpos].priority > 5)
                    {
                        actualprio = 2;
                    }

                    if (fullcritlst[critpos].priority == 0)
                    {
                        actualprio = 3;
                    }
                }
                else if (actualmode == 0)
                {
                    // For all queues a row is ticked only when every queue has the same priority:
                    // 3, 3, 3 keeps minprio at 3 and ticks row 1, while 3, 5 sets minprio to -1
                    // and ticks none. An empty list also leaves minprio at -1.
                    int minprio = -1;
                    statcounter = 0;
                    while (statcounter < fullcritlst.Count)
                    {
                        if (statcounter == 0)
                        {
                            minprio = fullcritlst[statcounter].priority;
                        }
                        else
                        {
                            if (minprio != fullcritlst[statcounter].priority)
                            {
                                minprio = -1;
                            }
                        }
                        VGglobal.global_log_to_file("user", string.Format("campaignid {0} name {1} priority {2}", fullcritlst[statcounter].campaignid, fullcritlst[statcounter].campaignname, fullcritlst[statcounter].priority), 5003, 4);
                        statcounter++;
                    }
                    if (minprio >= 0)
                    {
                        actualprio = 0;
                        if (minprio < 5 && minprio > 0)
                        {
                            actualprio = 1;
                        }
                        if (minprio > 5)
                        {
                            actualprio = 2;
                        }

                        if (minprio == 0)
                        {
                            actualprio = 3;
                        }
                    }
                }




                // Header row: an empty lead-in label, then the queue name (or text 23 for all
                // queues) followed by text 76; when the selected queue is not found, the name part
                // is empty.
                Label mytext99 = new Label();
                mytext99.Text = "";
                mytext99.EnableViewState = false;
                mytext99.CssClass = "leftblock , height18pad , padwidthtotal2init , backcolorheader";
                UpdatePanel1.ContentTemplateContainer.Controls.Add(mytext99);

                Label mytext = new Label();
                if (actualmode == 0)
                {
                    mytext.Text = get_tekst(23) + " - " + get_tekst(76);
                }
                else
                {
                    mytext.Text = (critpos >= 0 ? fullcritlst[critpos].campaignname : string.Empty) + " - " + get_tekst(76);
                }

                mytext.EnableViewState = false;
                mytext.CssClass = "leftblock , height18pad , padwidthtotal2 , backcolorheader , verticalalign";
                UpdatePanel1.ContentTemplateContainer.Controls.Add(mytext);

                Panel mywhite11 = new Panel();
                mywhite11.CssClass = "bothblock , height0 , width0";
                mywhite11.EnableViewState = false;
                UpdatePanel1.ContentTemplateContainer.Controls.Add(mywhite11);

                Panel mywhite12 = new Panel();
                mywhite12.CssClass = "normalblock , height9 , width72, backcolorredeven ";
                mywhite12.EnableViewState = false;
                UpdatePanel1.ContentTemplateContainer.Controls.Add(mywhite12);

                Panel mywhite13 = new Panel();
                mywhite13.CssClass = "bothblock , height0 , width0";
                mywhite13.EnableViewState = false;
                UpdatePanel1.ContentTemplateContainer.Controls.Add(mywhite13);


                // hp_ipr is 0, so a wheelsum1 value above 1 is cut to 1 and written back to the
                // box (4 becomes 1); a non-numeric value is ignored and leaves wheelsumusefull at
                // 0.
                hp_ipr = 0;
                // Rows are drawn only for a queue found in the list or for all queues; an unknown
                // queue id gets only the header.
                if ((critpos >= 0) || (actualmode == 0))
                {
                    if (wheelsum1.Text.Length > 0)
                    {
                        try
                        {
                            wumod = System.Convert.ToInt32(wheelsum1.Text);
                            if (wumod > hp_ipr + 1)
                            {
                                wumod = hp_ipr + 1;
                                wheelsum1.Text = System.Convert.ToString(wumod);
                                wheelsumusefull = wumod;
                            }
                            else
                            {
                                wheelsumusefull = wumod;
                            }

                        }
                        catch (Exception)
                        {


                        }

                    }
                    else
                    {
                        if (actualmode != 0)
                        {
                            if (actualprio > (urlrows - 1))
                            {
                                wheelsumusefull = 1;

                            }
                        }
                    }

                    // Draws exactly four rows, index 0 to 3, each made of a coloured spacer label,
                    // a text button, a tick image and a zero-size panel; statcounter never reaches
                    // 4, so only the first four cases of each colour switch are used.
                    statcounter = 0;
                    while (statcounter < 4)
                    {

                        Label local77 = new Label();
                        local77.Text = "";
                        local77.EnableViewState = false;

                        switch (statcounter % 7)
                        {
                            case 0:
                                local77.CssClass = "leftblock ,height18 , padwidthtotalinit , backcolor1";
                                break;
                            case 1:
                                local77.CssClass = "leftblock , height18 , padwidthtotalinit , backcolor2";
                                break;
                            case 2:
                                local77.CssClass = "leftblock , height18 , padwidthtotalinit , backcolor3";
                                break;
                            case 3:
                                local77.CssClass = "leftblock ,height18 , padwidthtotalinit , backcolor4";
                                break;
                            case 4:
                                local77.CssClass = "leftblock , height18 , padwidthtotalinit , backcolor5";
                                break;
                            case 5:
                                local77.CssClass = "leftblock , height18 , padwidthtotalinit , backcolor6";
                                break;
                            case 6:
                                local77.CssClass = "leftblock , height18 , padwidthtotalinit , backcolor7";
                                break;
                        }

                        UpdatePanel1.ContentTemplateContainer.Controls.Add(local77);


                        global::System.Web.UI.WebControls.Button butt = new global::System.Web.UI.WebControls.Button();

                        // Row captions are texts 77 to 80.
                        butt.Text = get_tekst(77 + statcounter);
                        butt.EnableViewState = false;

                        switch (statcounter % 7)
                        {
                            case 0:
                                butt.CssClass = "leftblock , height18 , padwidthtotal , backcolor1";
                                break;
                            case 1:
                                butt.CssClass = "leftblock , height18 , padwidthtotal , backcolor2";
                                break;
                            case 2:
                                butt.CssClass = "leftblock , height18 , padwidthtotal ,  backcolor3";
                                break;
                            case 3:
                                butt.CssClass = "leftblock , height18 , padwidthtotal , backcolor4";
                                break;
                            case 4:
                                butt.CssClass = "leftblock , height18 , padwidthtotal , backcolor5";
                                break;
                            case 5:
                                butt.CssClass = "leftblock , height18 , padwidthtotal , backcolor6";
                                break;
                            case 6:
                                butt.CssClass = "leftblock , height18 , padwidthtotal , backcolor7";
                                break;
                        }


                        butt.Click += new EventHandler(update_prio_button);
                        // The IDs bpri_0 to bpri_3 and prio_0 to prio_3 are parsed by the click
                        // handlers: the five-character prefix selects the handler's database
                        // branch, and the digit after it gives the row index.
                        butt.ID = "bpri_" + System.Convert.ToString(statcounter);
                        UpdatePanel1.ContentTemplateContainer.Controls.Add(butt);

                        global::System.Web.UI.WebControls.ImageButton chartick = new global::System.Web.UI.WebControls.ImageButton();

                        // Only the row equal to actualprio shows the ticked image; with actualprio
                        // at -1 no row does.
                        if (statcounter == actualprio)
                        {
                            chartick.ImageUrl = "images\\Vink_AAN_500.png";
                        }
                        else
                        {
                            chartick.ImageUrl = "images\\Vink_UIT_500.png";
                        }
                        chartick.ID = "prio_" + System.Convert.ToString(statcounter);

                        // urlrows is at least 5 and statcounter at most 3, so this modulo equals
                        // statcounter and the tick image's colour matches the label and button of
                        // the same row.
                        switch (statcounter % urlrows)
                        {
                            case 0:
                                chartick.CssClass = "leftblock , height18 , padwidthtotalvinkje , backcolor1";
                                break;
                            case 1:
                                chartick.CssClass = "leftblock , height18 , padwidthtotalvinkje , backcolor2";
                                break;
                            case 2:
                                chartick.CssClass = "leftblock , height18 , padwidthtotalvinkje , backcolor3";
                                break;
                            case 3:
                                chartick.CssClass = "leftblock , height18 , padwidthtotalvinkje , backcolor4";
                                break;
                            case 4:
                                chartick.CssClass = "leftblock , height18 , padwidthtotalvinkje , backcolor5";
                                break;
                            case 5:
                                chartick.CssClass = "leftblock , height18 , padwidthtotalvinkje , backcolor6";
                                break;
                            case 6:
                                chartick.CssClass = "leftblock , height18 , padwidthtotalvinkje , backcolor7";
                                break;
                        }

                        chartick.Click += new System.Web.UI.ImageClickEventHandler(update_prio);
                        UpdatePanel1.ContentTemplateContainer.Controls.Add(chartick);

                        Panel mywhite = new Panel();
                        mywhite.CssClass = "bothblock , height0 , width0";
                        mywhite.EnableViewState = false;
                        UpdatePanel1.ContentTemplateContainer.Controls.Add(mywhite);



                        statcounter++;
                    }

                    // Runs only when rows were drawn, after the fourth row, with urlrows passed
                    // on.
                    create_empty_longrows(3, false, false, -1, true,urlrows);
                }

            }
        }
        catch (Exception)
        {


        }
    }

    /// <summary>
    /// Click handler for the tick images prio_0 to prio_3. It turns the row index into a mode (row
    /// 0 to 5, row 1 to 3, row 2 to 7, row 3 to 0) and stores mode + 10000 for the user and the
    /// selected queue through svg_sp_setuserinboundmode. It also sends the bare mode to
    /// VGglobal.update_velvodex_group_parallel for callstrategy-5 queues, with last argument 1 per
    /// queue for the all-queues case and 2 for a single queue.
    /// </summary>
    private void update_prio(object sender, System.EventArgs e)

    {
        string info;

        int newprioindex, campaignid, campaigncurvalue;
        int swyxsyteminboundmode = 0;
        int swyxuserid = 0;
        long userid = 0;
        int redrawscreen;
        string sqlcommand;
        string connectionString = VGglobal.get_registry_generalconnectionstring("user");
        ImageButton htmlButton = (ImageButton)sender;
        try
        {
            // Row 0 and any index outside 1 to 3 keep the default 5; for example prio_2 gives 7
            // and stores 10007.
            redrawscreen = 5;
            campaignid = System.Convert.ToInt32(subfuncinfo.Text);
            // Substring(5) drops the five-character prefix, so prio_2 gives 2; the prefix itself
            // goes into the log line.
            campaigncurvalue = System.Convert.ToInt32(htmlButton.ID.Substring(5));
            info = string.Format("Update tijdscriterium {0}campaign {1} curvalue {2}", htmlButton.ID.Substring(0, 5), campaignid, campaigncurvalue);
            VGglobal.global_log_to_file("user", info, 5003, 4L);
            if (campaigncurvalue == 1)
            {
                redrawscreen = 3;
            }
            if (campaigncurvalue == 2)
            {
                redrawscreen = 7;
            }
            if (campaigncurvalue == 3)
            {
                redrawscreen = 0;
            }
            // Only prio_ senders reach the database; the hidden-field and timer steps after this
            // block run for any sender whose ID parsed.
            if (htmlButton.ID.Substring(0, 5) == "prio_")
            {
                using (SqlConnection con2 = new SqlConnection(connectionString))
                {
                    con2.Open();
                    userid = get_userid();
                    if (campaignid > 0)
                    {
                        sqlcommand = "select callstrategy from svg_ta_queuenames where queuenameid = @queuenameid";
                        using (SqlCommand cmd = new SqlCommand(sqlcommand, con2))
                        {
                            cmd.Parameters.AddWithValue("@queuenameid", campaignid);
                            // The (int) cast throws when the queue id has no row, because
                            // ExecuteScalar then returns null; the catch logs it, and the mode is
                            // not stored because the stored procedure has not run yet.
                            swyxsyteminboundmode = (int)cmd.ExecuteScalar();
                        }
                        // swyxuserid is needed only for callstrategy-5 queues, for the group
                        // update after the connection is closed.
                        if (swyxsyteminboundmode == 5)
                        {
                            sqlcommand = "select isnull(swyxuserid, '0') from svg_ta_users where userid = @userid";
                            using (SqlCommand cmd = new SqlCommand(sqlcommand, con2))
                            {
                                cmd.Parameters.AddWithValue("@userid", userid);
                                swyxuserid = (int)cmd.ExecuteScalar();
                            }
                        }
                    }
                    // Runs for every selection, including campaignid 0, before any group update.
                    using (SqlCommand cmda = new SqlCommand("svg_sp_setuserinboundmode", con2))
                    {
                        cmda.CommandType = CommandType.StoredProcedure;
                        cmda.Parameters.AddWithValue("@userid", userid);
                        cmda.Parameters[0].SqlDbType = System.Data.SqlDbType.Int;
                        cmda.Parameters[0].Direction = System.Data.ParameterDirection.Input;

                        cmda.Parameters.AddWithValue("@queuenameid", campaignid);
                        cmda.Parameters[1].SqlDbType = System.Data.SqlDbType.Int;
                        cmda.Parameters[1].Direction = System.Data.ParameterDirection.Input;

                        cmda.Parameters.AddWithValue("@inboundmode", (redrawscreen + 10000));
                        cmda.Parameters[2].SqlDbType = System.Data.SqlDbType.Int;
                        cmda.Parameters[2].Direction = System.Data.ParameterDirection.Input;
                        cmda.ExecuteNonQuery();

                    }
                    // For all queues, the group update is repeated for each active callstrategy-5
                    // queue the user is a member of, and rows with a null queue id are skipped.
                    if (campaignid == 0)
                    {
                        sqlcommand = "select isnull(swyxuserid, '0') from svg_ta_users where userid = @userid";


                        using (SqlCommand cmd = new SqlCommand(sqlcommand, con2))
                        {
                            cmd.Parameters.AddWithValue("@userid", userid);
                            swyxuserid = (int)cmd.ExecuteScalar();
                        }

                        sqlcommand = "select svg_ta_queuenames.queuenameid from svg_ta_queuenames inner join svg_ta_queuemembers on svg_ta_queuenames.queuenameid = svg_ta_queuemembers.queuenameid where callstrategy = 5 and active = 1 and userid=@userid ";
                        using (SqlCommand cmd = new SqlCommand(sqlcommand, con2))
                        {
                            cmd.CommandType = CommandType.Text;
                            cmd.Parameters.AddWithValue("@userid", userid);
                            SqlDataReader rdrc = cmd.ExecuteReader();

                            if (rdrc.Read())
                            {
                                do
                                {
                                    if (!rdrc.IsDBNull(0))
                                    {
                                        VGglobal.update_velvodex_group_parallel("user", rdrc.GetInt32(0), swyxuserid, redrawscreen, 1);
                                    }
                                } while (rdrc.Read());

                            }
                            rdrc.Close();
                        }

                    }
                }
            }
            // HiddenFieldfunction keeps only its last three digits, so 2005 becomes 5; a
            // non-numeric value throws here, after the database work, and Timer1 is then not
            // re-armed.
            newprioindex = System.Convert.ToInt32(HiddenFieldfunction.Text);
            newprioindex = newprioindex % 1000;
            HiddenFieldfunction.Text = System.Convert.ToString(newprioindex);
            newprioindex = newprioindex % 1000;
            // A single callstrategy-5 queue gets its group update here, after the connection is
            // closed; for campaignid 0, swyxsyteminboundmode stays 0, so that case is handled only
            // inside the loop above.
            if (campaignid > 0 && swyxsyteminboundmode == 5)
            {
                VGglobal.update_velvodex_group_parallel("user", campaignid, swyxuserid, redrawscreen, 2);
            }
            // Refreshes UpdatePanel4 and arms Timer1 with a 100 ms interval, so its next tick
            // follows right after this postback.
            UpdatePanel4.Update();
            Timer1.Interval = 100;
            Timer1.Enabled = true;
        }
        catch (Exception exc)
        {
            info = string.Format("error in update priority {0} ", exc.Message);
            VGglobal.global_log_to_file("user", info, 1060, 0L);
        }


    }


    /// <summary>
    /// Click handler for the text buttons bpri_0 to bpri_3. It follows update_prio step for step,
    /// with the same row-to-mode mapping and the same database calls, but logs nothing on entry. It
    /// passes 3 and 4 as the last argument of VGglobal.update_velvodex_group_parallel where
    /// update_prio passes 1 and 2, which is the only difference in what reaches that method.
    /// </summary>
    private void update_prio_button(object sender, System.EventArgs e)

    {
        string info;

        int newprioindex, campaignid, campaigncurvalue;
        int swyxsyteminboundmode = 0
;
        int swyxuserid = 0;
        long userid = 0;
        int redrawscreen;
        string sqlcommand;
        string connectionString = VGglobal.get_registry_generalconnectionstring("user");
        Button htmlButton = (Button)sender;
        try
        {
            redrawscreen = 5;
            campaignid = System.Convert.ToInt32(subfuncinfo.Text);
            // Same mapping as update_prio: bpri_1 gives 3, bpri_2 gives 7, bpri_3 gives 0 and
            // anything else gives 5, stored as the value plus 10000.
            campaigncurvalue = System.Convert.ToInt32(htmlButton.ID.Substring(5));

            if (campaigncurvalue == 1)
            {
                redrawscreen = 3;
            }
            if (campaigncurvalue == 2)
            {
                redrawscreen = 7;
            }
            if (campaigncurvalue == 3)
            {
                redrawscreen = 0;
            }
            // Only bpri_ senders reach the database.
            if (htmlButton.ID.Substring(0, 5) == "bpri_")
            {
                using (SqlConnection con2 = new SqlConnection(connectionString))
                {
                    con2.Open();
                    userid = get_userid();
                    if (campaignid > 0)
                    {
                        sqlcommand = "select callstrategy from svg_ta_queuenames where queuenameid = @queuenameid";
                        using (SqlCommand cmd = new SqlCommand(sqlcommand, con2))
                        {
                            cmd.Parameters.AddWithValue("@queuenameid", campaignid);
                            // As in update_prio, a queue id with no row makes this cast throw
                            // before the mode is stored.
                            swyxsyteminboundmode = (int)cmd.ExecuteScalar();
                        }
                        if (swyxsyteminboundmode == 5)
                        {
                            sqlcommand = "select isnull(swyxuserid, '0') from svg_ta_users where userid = @userid";
                            using (SqlCommand cmd = new SqlCommand(sqlcommand, con2))
                            {
                                cmd.Parameters.AddWithValue("@userid", userid);
                                swyxuserid = (int)cmd.ExecuteScalar();
                            }
                        }
                    }
                    using (SqlCommand cmda = new SqlCommand("svg_sp_setuserinboundmode", con2))
                    {
                        cmda.CommandType = CommandType.StoredProcedure;
                        cmda.Parameters.AddWithValue("@userid", userid);
                        cmda.Parameters[0].SqlDbType = System.Data.SqlDbType.Int;
                        cmda.Parameters[0].Direction = System.Data.ParameterDirection.Input;

                        cmda.Parameters.AddWithValue("@queuenameid", campaignid);
                        cmda.Parameters[1].SqlDbType = System.Data.SqlDbType.Int;
                        cmda.Parameters[1].Direction = System.Data.ParameterDirection.Input;

                        cmda.Parameters.AddWithValue("@inboundmode", (redrawscreen + 10000));
                        cmda.Parameters[2].SqlDbType = System.Data.SqlDbType.Int;
                        cmda.Parameters[2].Direction = System.Data.ParameterDirection.Input;
                        cmda.ExecuteNonQuery();

                    }
                    // For all queues, each active callstrategy-5 membership is updated with last
                    // argument 3.
                    if (campaignid == 0)
                    {
                        sqlcommand = "select isnull(swyxuserid, '0') from svg_ta_users where userid = @userid";


                        using (SqlCommand cmd = new SqlCommand(sqlcommand, con2))
                        {
                            cmd.Parameters.AddWithValue("@userid", userid);
                            swyxuserid = (int)cmd.ExecuteScalar();
                        }

                        sqlcommand = "select svg_ta_queuenames.queuenameid from svg_ta_queuenames inner join svg_ta_queuemembers on svg_ta_queuenames.queuenameid = svg_ta_queuemembers.queuenameid where callstrategy = 5 and active = 1 and userid=@userid ";
                        using (SqlCommand cmd = new SqlCommand(sqlcommand, con2))
                        {
                            cmd.CommandType = CommandType.Text;
                            cmd.Parameters.AddWithValue("@userid", userid);
                            SqlDataReader rdrc = cmd.ExecuteReader();

                            if (rdrc.Read())
                            {
                                do
                                {
                                    if (!rdrc.IsDBNull(0))
                                    {
                                        VGglobal.update_velvodex_group_parallel("user", rdrc.GetInt32(0), swyxuserid, redrawscreen, 3);
                                    }
                                } while (rdrc.Read());

                            }
                            rdrc.Close();
                        }

                    }
                }
            }
            // Trimmed to its last three digits as in update_prio.
            newprioindex = System.Convert.ToInt32(HiddenFieldfunction.Text);
            newprioindex = newprioindex % 1000;
            HiddenFieldfunction.Text = System.Convert.ToString(newprioindex);
            newprioindex = newprioindex % 1000;
            // The single callstrategy-5 queue is updated with last argument 4, after the
            // connection is closed.
            if (campaignid > 0 && swyxsyteminboundmode == 5)
            {
                VGglobal.update_velvodex_group_parallel("user", campaignid, swyxuserid, redrawscreen, 4);
            }
            // Same 100 ms re-arm of Timer1 as in update_prio.
            UpdatePanel4.Update();
            Timer1.Interval = 100;
            Timer1.Enabled = true;
        }
        catch (Exception exc)
        {
            // Uses a log code different from update_prio's, so failures from the two handlers show
            // up separately in the log.
            info = string.Format("error in update priority button {0} ", exc.Message);
            VGglobal.global_log_to_file("user", info, 1061, 0L);
        }


    }
}
