/*
 * Builds and handles the time-criterion section of the uservg page. create_tijd reads the user's
 * queue data through the stored procedure svg_sp_getqueuesforusers. It keeps five threshold
 * numbers from the first result row and builds one FULLCRITERIA entry from every later row, then
 * adds a header and seven clickable rows (a coloured label, a text button and a check image) to
 * UpdatePanel1. A click on a row's button or image reaches update_tijd_button or update_tijd,
 * which read the row number from the control ID and store it, offset by 3000, through
 * svg_sp_setuserinboundmode for the queue whose id sits in subfuncinfo.Text. update_wachtenden and
 * update_wachtenden_button handle IDs starting with gedr_/icod_ or bedr_/bcod_, either adding 2000
 * or calling svg_sp_setagentnotifyvalue. After each of these handlers runs, HiddenFieldfunction is
 * cut to its last three digits, UpdatePanel4 is refreshed and Timer1 is armed for 100 ms.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Collections.Generic;

/// <summary>
/// Summary description for uservg
/// </summary>
public partial class uservg : System.Web.UI.Page
{
    /// <summary>
    /// Draws the time-criterion block for the queue whose id is in subfuncinfo.Text. Everything
    /// after the row-count lookup sits inside one try with an empty catch, so any failure stops the
    /// drawing silently and leaves only the controls that were added before it.
    /// </summary>
    private void create_tijd()
    {
        // q counts result rows while reading, with 0 marking the first row. It is then reused as
        // the index for the list search and for the seven drawn rows.
        int q = 0;
        int s;

        // aa to ee hold the five numbers shown on button rows 1 to 5. The preset values 1 to 5
        // only remain when the procedure returns no rows. Otherwise the first row overwrites each
        // one, using 0 for a null column.
        long aa = 1;
        long bb = 2;
        long cc = 3;
        long dd = 4;
        long ee = 5;

        string connstr = VGglobal.get_registry_generalconnectionstring("user");

        SqlDataReader myReader;
        // urlcurrent is set back to 0 before each use. urlnext receives the parsed wheelsum1
        // value.
        int urlcurrent = 0;
        int urlnext;
        int noofurlrows;

        // controle of er wel iets in de config is opgegeven
        noofurlrows = 7;
        // The row count falls back to 7 both when get_urlrows throws and when it returns less than
        // 5, so create_empty_longrows always gets at least 5. For example, 3 becomes 7 and 5 stays
        // 5.
        try
        {
            noofurlrows = get_urlrows();
        }
        catch (Exception)
        {
            noofurlrows = 7;
        }
        if (noofurlrows < 5)
        {
            noofurlrows = 7;
        }

        try
        {
            // Holds one entry per result row after the first. The first row only supplies the
            // threshold numbers aa to ee.
            List<FULLCRITERIA> full_crit_list = new List<FULLCRITERIA>();

            using (SqlConnection Conn = new SqlConnection(connstr))
            {
                Conn.Open();
                using (SqlCommand Comm = new SqlCommand("svg_sp_getqueuesforusers", Conn))
                {
                    Comm.CommandType = CommandType.StoredProcedure;
                    // The user id from get_userid is sent typed as an SQL int input parameter.
                    Comm.Parameters.AddWithValue("@userid", get_userid());
                    Comm.Parameters[0].SqlDbType = SqlDbType.Int;
                    Comm.Parameters[0].Direction = ParameterDirection.Input;
                    myReader = Comm.ExecuteReader();

                    // Read is called once before the do/while, so an empty result skips the body
                    // entirely. In that case aa to ee stay at 1 to 5 and the list stays empty.
                    if (myReader.Read())
                    {
                        do
                        {
                            // The first row supplies the thresholds from columns 0, 2, 3, 4 and 5.
                            // Column 1 is not read for this row.
                            if (q == 0)
                            {
                                // het eerste record
                                if (myReader.IsDBNull(0))
                                {
                                    aa = 0;
                                }
                                else
                                {
                                    aa = myReader.GetInt32(0);
                                }
                                if (myReader.IsDBNull(2))
                                {
                                    bb = 0;
                                }
                                else
                                {
                                    bb = myReader.GetInt32(2);
                                }
                                if (myReader.IsDBNull(3))
                                {
                                    cc = 0;
                                }
                                else
                                {
                                    cc = myReader.GetInt32(3);
                                }
                                if (myReader.IsDBNull(4))
                                {
                                    dd = 0;
                                }
                                else
                                {
                                    dd = myReader.GetInt32(4);
                                }
                                if (myReader.IsDBNull(5))
                                {
                                    ee = 0;
                                }
                                else
                                {
                                    ee = myReader.GetInt32(5);
                                }
                                
                            }
                            else
                            {
                                // Later rows map column 0 to the campaign id, 1 to the name, 2 to
                                // Mode, 4 and 5 to the notify values, and 6 to 9 to the colours.
                                // Column 3 is skipped. Null numbers become 0 and a null name
                                // becomes an empty string.
                                FULLCRITERIA tempfullcrit = new FULLCRITERIA();

                                if (myReader.IsDBNull(0))
                                {
                                    tempfullcrit.campaignid = 0;
                                }
                                else
                                {
                                    tempfullcrit.campaignid = myReader.GetInt32(0);
                                }

                                if (myReader.IsDBNull(1))
                                {
                                    tempfullcrit.campaignname = string.Empty;
                                }
                                else
                                {
                                    tempfullcrit.campaignname = myReader.GetString(1);
                                }

                                // A null Mode defaults to 2, not 0. After the later division by
                                // 100 it still gives 0, which checks the last row.
                                if (myReader.IsDBNull(2))
                                {
                                    tempfullcrit.Mode = 2;
                                }
                                else
                                {
                                    tempfullcrit.Mode = myReader.GetInt32(2);
                                }

                                if (myReader.IsDBNull(4))
                                {
                                    tempfullcrit.notifynrcrit = 0;
                                }
                                else
                                {
                                    tempfullcrit.notifynrcrit = myReader.GetInt32(4);
                                }

                                if (myReader.IsDBNull(5))
                                {
                                    tempfullcrit.notifytimecrit = 0;
                                }
                                else
                                {
                                    tempfullcrit.notifytimecrit = myReader.GetInt32(5);
                                }

                                if (myReader.IsDBNull(6))
                                {
                                    tempfullcrit.greencolourbg = 0;
                                }
                                else
                                {
                                    tempfullcrit.greencolourbg = myReader.GetInt32(6);
                                }

                                if (myReader.IsDBNull(7))
                                {
                                    tempfullcrit.greencolourfg = 0;
                                }
                                else
                                {
                                    tempfullcrit.greencolourfg = myReader.GetInt32(7);
                                }

                                if (myReader.IsDBNull(8))
                                {
                                    tempfullcrit.redcolourbg = 0;
                                }
                                else
                                {
                                    tempfullcrit.redcolourbg = myReader.GetInt32(8);
                                }

                                if (myReader.IsDBNull(9))
                                {
                                    tempfullcrit.redcolourfg = 0;
                                }
                                else
                                {
                                    tempfullcrit.redcolourfg = myReader.GetInt32(9);
                                }

                                full_crit_list.Add(tempfullcrit);
                            }
                            q++;
                        }
                        while (myReader.Read());
                    }

                    // The reader is closed here, but the connection stays open until its using
                    // block ends after the controls are built.
                    myReader.Close();
                }

                urlcurrent = 0;
                s = -1;
                // subfuncinfo.Text must hold an integer. Otherwise the conversion throws into the
                // outer catch before any control is added.
                int curnamequeue = Convert.ToInt32(subfuncinfo.Text);
                q = 0;
                // The search does not stop at a match, so with duplicate campaign ids s ends at
                // the last match. With no match, s stays -1.
                for (; q < full_crit_list.Count; q++)
                {
                    if (curnamequeue == full_crit_list[q].campaignid)
                    {
                        s = q;
                    }
                }

                // For queue 0 the mode stays -1. It then satisfies neither check-image test,
                // because those need 0, 7 or q+1 in the range 1 to 7, so every box shows
                // unchecked.
                int curinboundmode = -1;
                if (curnamequeue != 0)
                {
                    curinboundmode = full_crit_list[s].Mode;
                    // Integer division keeps only the hundreds and above. For example, Mode 304
                    // gives 3, which checks the row with q = 2 (ID tijd_3), and Mode 45 gives 0,
                    // which checks the last row.
                    curinboundmode /= 100;
                }
                // create first row

                Label Title0 = new Label();
                // Empty left header cell. Controls render in the order they are added, so it comes
                // before the heading.
                Title0.Text = "";
                Title0.EnableViewState = false;
                Title0.CssClass = "leftblock , height18pad , padwidthtotal2init , backcolorheader";
                UpdatePanel1.ContentTemplateContainer.Controls.Add(Title0);

                Label Title1 = new Label();
                // Queue 0 uses get_tekst(23) as the heading, and any other queue uses the matched
                // campaign name. Both are followed by " - " and get_tekst(25).
                if (curnamequeue == 0)
                {
                    Title1.Text = get_tekst(23) + " - " + get_tekst(25);
                }
                else
                {
                    Title1.Text = full_crit_list[s].campaignname + " - " + get_tekst(25);
                }
                Title1.EnableViewState = false;
                Title1.CssClass = "leftblock , height18pad , padwidthtotal2 , backcolorheader , verticalalign";
                UpdatePanel1.ContentTemplateContainer.Controls.Add(Title1);

                // The two zero-size "bothblock" panels surround the coloured bar panel and
                // separate the header from the criterion rows.
                Panel beginempty0 = new Panel();
                beginempty0.CssClass = "bothblock , height0 , width0";
                beginempty0.EnableViewState = false;
                UpdatePanel1.ContentTemplateContainer.Controls.Add(beginempty0);

                Panel nextbutton0 = new Panel();
                nextbutton0.CssClass = "normalblock , height9 , width72, backcolorredeven ";
                nextbutton0.EnableViewState = false;
                UpdatePanel1.ContentTemplateContainer.Controls.Add(nextbutton0);

                Panel endempty0 = new Panel();
                endempty0.CssClass = "bothblock , height0 , width0";
                endempty0.EnableViewState = false;
                UpdatePanel1.ContentTemplateContainer.Controls.Add(endempty0);

                urlcurrent = 0;

                // The rows are drawn only for queue 0 or when a matching campaign entry was found.
                if ((s >= 0) || curnamequeue == 0)
                {
                    // urlcurrent is 0 here, so any value above 1 is clamped to 1 and written back.
                    // For example, "5" becomes "1", while "1", "0" or negative values are kept.
                    // Non-numeric text throws, the exception is ignored, and urlcurrent stays 0
                    // with the text unchanged.
                    if (wheelsum1.Text.Length > 0)
                    {
                        try
                        {
                            urlnext = Convert.ToInt32(wheelsum1.Text);
                            if (urlnext > urlcurrent + 1)
                            {
                                urlnext = urlcurrent + 1;
                                wheelsum1.Text = Convert.ToString(urlnext);
                                urlcurrent = urlnext;
                            }
                            else
                            {
                                urlcurrent = urlnext;
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                    else
                    {
                        // With an empty wheelsum1 and a real queue, a mode of 7 or more sets
                        // urlcurrent to 1. Otherwise it stays 0.
                        if (curnamequeue != 0)
                        {
                            if (curinboundmode > 6)
                            {
                                urlcurrent = 1;
                            }
                        }
                    }

                    q = 0;
                    // Exactly seven rows are drawn. Because q never reaches 7, q % 7 equals q, so
                    // row q always gets colour class backcolor(q+1) in all three switches.
                    for (; q < 7; q++)
                    {
                        // a rows name tijdcriterium
                        Label Title2 = new Label();
                        Title2.Text = "";
                        Title2.EnableViewState = false;
                        switch (q % 7)
                        {
                            case 0:
                                Title2.CssClass = "leftblock ,height18 , padwidthtotalinit , backcolor1";
                                break;
                            case 1:
                                Title2.CssClass = "leftblock , height18 , padwidthtotalinit , backcolor2";
                                break;
                            case 2:
                                Title2.CssClass = "leftblock , height18 , padwidthtotalinit , backcolor3";
                                break;
                            case 3:
                                Title2.CssClass = "leftblock ,height18 , padwidthtotalinit , backcolor4";
                                break;
                            case 4:
                                Title2.CssClass = "leftblock , height18 , padwidthtotalinit , backcolor5";
                                break;
                            case 5:
                                Title2.CssClass = "leftblock , height18 , padwidthtotalinit , backcolor6";
                                break;
                            case 6:
                                Title2.CssClass = "leftblock , height18 , padwidthtotalinit , backcolor7";
                                break;
                        }
                        UpdatePanel1.ContentTemplateContainer.Controls.Add(Title2);

                        // b rows name tijdcriterium
                        Button Title3 = new Button();

                        // Row 0 shows get_tekst(32) and row 6 shows get_tekst(57). Rows 1 to 5
                        // show get_tekst(33), the matching threshold and get_tekst(35). For
                        // example, bb = 30 on row 2 gives text33, then 30, then text35, separated
                        // by spaces.
                        if (q == 0)
                        {
                            Title3.Text = get_tekst(32);
                        }
                        else
                        {
                            if (q == 1)
                            {
                                Title3.Text = string.Format("{0} {1} {2}", get_tekst(33), aa, get_tekst(35) );
                            }
                            if (q == 2)
                            {
                                Title3.Text = string.Format("{0} {1} {2}", get_tekst(33), bb, get_tekst(35));
                            }
                            if (q == 3)
                            {
                                Title3.Text = string.Format("{0} {1} {2}", get_tekst(33), cc, get_tekst(35));
                            }
                            if (q == 4)
                            {
                                Title3.Text = string.Format("{0} {1} {2}", get_tekst(33), dd, get_tekst(35));
                            }
                            if (q == 5)
                            {
                                Title3.Text = string.Format("{0} {1} {2}", get_tekst(33), ee, get_tekst(35));
                            }
                            if (q == 6)
                            {
                                Title3.Text = get_tekst(57);
                            }

                        }

                        Title3.EnableViewState = false;

                        switch (q % 7)
                        {
                            case 0:
                                Title3.CssClass = "leftblock , height18 , padwidthtotal , backcolor1";
                                break;
                            case 1:
                                Title3.CssClass = "leftblock , height18 , padwidthtotal , backcolor2";
                                break;
                            case 2:
                                Title3.CssClass = "leftblock , height18 , padwidthtotal ,  backcolor3";
                                break;
                            case 3:
                                Title3.CssClass = "leftblock , height18 , padwidthtotal , backcolor4";
                                break;
                            case 4:
                                Title3.CssClass = "leftblock , height18 , padwidthtotal , backcolor5";
                                break;
                            case 5:
                                Title3.CssClass = "leftblock , height18 , padwidthtotal , backcolor6";
                                break;
                            case 6:
                                Title3.CssClass = "leftblock , height18 , padwidthtotal , backcolor7";
                                break;
                        }

                        // ASP.NET only delivers this click if the same button is rebuilt with the
                        // same ID on the postback. The handler is therefore wired each time the
                        // block is drawn.
                        Title3.Click += new EventHandler(update_tijd_button);
                        // Rows 0 to 5 get IDs bijd_1 to bijd_6 and row 6 gets bijd_0.
                        // update_tijd_button reads the number after the five-character prefix.
                        if (q == 6)
                        {
                            Title3.ID = "bijd_" + Convert.ToString(0);
                        }
                        else
                        {
                            Title3.ID = "bijd_" + Convert.ToString(q + 1);
                        }
                        UpdatePanel1.ContentTemplateContainer.Controls.Add(Title3);

                        // c rows with ckeckboxes
                        ImageButton Titlecheck = new ImageButton();

                        // The last row is checked when the mode is 0 or 7, and any other row is
                        // checked when the mode equals q+1. For example, mode 3 checks only the
                        // row with q = 2.
                        if( (curinboundmode == 0 || curinboundmode == 7) &&(q == 6))
                        {
                            // alles uitgezet
                            Titlecheck.ImageUrl = "images\\Vink_AAN_500.png";
                        }
                        else
                        {
                            if (curinboundmode == q + 1)
                            {
                                Titlecheck.ImageUrl = "images\\Vink_AAN_500.png";
                            }
                            else
                            {
                                Titlecheck.ImageUrl = "images\\Vink_UIT_500.png";
                            }
                        }

                        // Image IDs mirror the button IDs: tijd_1 to tijd_6 for rows 0 to 5 and
                        // tijd_0 for the last row. update_tijd parses the same suffix.
                        if (q == 6)
                        {
                            Titlecheck.ID = "tijd_" + Convert.ToString(0);
                        }
                        else
                        {
                            Titlecheck.ID = "tijd_" + Convert.ToString(q + 1);
                        }

                        switch (q % 7)
                        {
                            case 0:
                                Titlecheck.CssClass = "leftblock , height18 , padwidthtotalvinkje , backcolor1";
                                break;
                            case 1:
                                Titlecheck.CssClass = "leftblock , height18 , padwidthtotalvinkje , backcolor2";
                                break;
                            case 2:
                                Titlecheck.CssClass = "leftblock , height18 , padwidthtotalvinkje , backcolor3";
                                break;
                            case 3:
                                Titlecheck.CssClass = "leftblock , height18 , padwidthtotalvinkje , backcolor4";
                                break;
                            case 4:
                                Titlecheck.CssClass = "leftblock , height18 , padwidthtotalvinkje , backcolor5";
                                break;
                            case 5:
                                Titlecheck.CssClass = "leftblock , height18 , padwidthtotalvinkje , backcolor6";
                                break;
                            case 6:
                                Titlecheck.CssClass = "leftblock , height18 , padwidthtotalvinkje , backcolor7";
                                break;
                        }

                        // Clicking the image stores the same value as clicking the row's button,
                        // just through update_tijd instead of update_tijd_button.
                        Titlecheck.Click += new ImageClickEventHandler(update_tijd);

                        UpdatePanel1.ContentTemplateContainer.Controls.Add(Titlecheck);

                        // d rows empty row as a seperator
                        Panel dtitle = new Panel();
                        dtitle.CssClass = "bothblock , height0 , width0";

                        dtitle.EnableViewState = false;
                        UpdatePanel1.ContentTemplateContainer.Controls.Add(dtitle);
                    }

                    // After the seven rows, filler rows are added through create_empty_longrows,
                    // passing the row count checked above (at least 5).
                    create_empty_longrows(0, false, false, -1, true, noofurlrows);
                }
            }

        }
        catch (Exception  )
        {

        }
    }
     
    /// <summary>
    /// Handles clicks on image buttons whose IDs are a five-character prefix (gedr_ or icod_) plus
    /// a number. The sender cast sits before the try, so a sender of another type raises an
    /// exception this catch does not see.
    /// </summary>
    private void update_wachtenden(object sender, System.EventArgs e)
    {
        string temp_info;

        long curuser = get_userid();

        string connstr = VGglobal.get_registry_generalconnectionstring("user");

        ImageButton tempbox = (ImageButton)sender;        

        try
        {
            // Both the queue id and the ID suffix are parsed before any prefix test. A non-numeric
            // value, or an ID shorter than five characters, lands in the catch before anything is
            // written.
            int checkqueue = Convert.ToInt32(subfuncinfo.Text);
            int checknr = Convert.ToInt32(tempbox.ID.Substring(5));

            // gedr_ stores the number plus 2000 as the inbound mode. For example, gedr_4 sends
            // 2004 for the current queue.
            if (tempbox.ID.Substring(0, 5) == "gedr_")
            {
                temp_info = string.Format(" update_wachtenden gedr svg_sp_setuserinboundmode userid {0}  queuenameid {1} inboundmode {2}", curuser, checkqueue, checknr + 2000);
                VGglobal.global_log_to_file("user", temp_info, 1023, 4);

                using (SqlConnection Conn = new SqlConnection(connstr))
                {
                    Conn.Open();
                    using (SqlCommand Comm = new SqlCommand("svg_sp_setuserinboundmode", Conn))
                    {
                        Comm.CommandType = CommandType.StoredProcedure;
                        Comm.Parameters.AddWithValue("@userid", curuser);
                        Comm.Parameters[0].SqlDbType = SqlDbType.Int;
                        Comm.Parameters[0].Direction = ParameterDirection.Input;
                        Comm.Parameters.AddWithValue("@queuenameid", checkqueue);
                        Comm.Parameters[1].SqlDbType = SqlDbType.Int;
                        Comm.Parameters[1].Direction = ParameterDirection.Input;
                        Comm.Parameters.AddWithValue("@inboundmode", checknr + 2000);
                        Comm.Parameters[2].SqlDbType = SqlDbType.Int;
                        Comm.Parameters[2].Direction = ParameterDirection.Input;
                        Comm.ExecuteNonQuery();
                    }
                }
            }

            // icod_ sends the raw number as the value of item 1 for this campaign through
            // svg_sp_setagentnotifyvalue. For example, icod_15 sends 15.
            if (tempbox.ID.Substring(0, 5) == "icod_")
            {
                temp_info = string.Format(" update_wachtenden icod svg_sp_setuserinboundmode userid {0}  queuenameid {1} inboundmode {2}", curuser, checkqueue, checknr);
                VGglobal.global_log_to_file("user", temp_info, 1024, 4);

                using (SqlConnection Conn = new SqlConnection(connstr))
                {
                    Conn.Open();
                    using (SqlCommand Comm = new SqlCommand("svg_sp_setagentnotifyvalue", Conn))
                    {
                        Comm.CommandType = CommandType.StoredProcedure;
                        Comm.Parameters.AddWithValue("@userid", curuser);
                        Comm.Parameters[0].SqlDbType = SqlDbType.Int;
                        Comm.Parameters[0].Direction = ParameterDirection.Input;
                        Comm.Parameters.AddWithValue("@campaignid", checkqueue);
                        Comm.Parameters[1].SqlDbType = SqlDbType.Int;
                        Comm.Parameters[1].Direction = ParameterDirection.Input;
                        Comm.Parameters.AddWithValue("@item", 1);
                        Comm.Parameters[2].SqlDbType = SqlDbType.Int;
                        Comm.Parameters[2].Direction = ParameterDirection.Input;
                        Comm.Parameters.AddWithValue("@value", checknr);
                        Comm.Parameters[3].SqlDbType = SqlDbType.Int;
                        Comm.Parameters[3].Direction = ParameterDirection.Input;
                        Comm.ExecuteNonQuery();
                    }
                }
            }

            // HiddenFieldfunction must hold an integer. It is reduced to its last three digits
            // (for example, 2015 becomes 15), and this step runs even when the ID matched neither
            // prefix.
            int newposition = Convert.ToInt32(HiddenFieldfunction.Text);
            newposition %= 1000;
            HiddenFieldfunction.Text = Convert.ToString(newposition);

            newposition %= 1000;
            // UpdatePanel4 is refreshed, and Timer1 is re-armed at 100 ms so a tick follows
            // shortly after this postback.
            UpdatePanel4.Update();

            Timer1.Interval = 100;
            Timer1.Enabled = true;
        }
        catch(Exception ex)
        {
            // Errors are only logged, with code 1058, and not rethrown. A database write that
            // already finished stays in place even if a later step fails.
            temp_info = string.Format( "error in update wachtenden {0} ", ex.Message);

            VGglobal.global_log_to_file("user", temp_info, 1058, 0);
        }
    }
    /// <summary>
    /// Handles the Button version of the previous handler for IDs starting with bedr_ or bcod_. It
    /// applies the same parsing, offsets, trimming and timer steps, but logs with codes 1025, 1026
    /// and 1059.
    /// </summary>
    private void update_wachtenden_button(object sender, System.EventArgs e)
    {
        string temp_info;

        long curuser = get_userid();

        string connstr = VGglobal.get_registry_generalconnectionstring("user");

        Button tempbox = (Button)sender;

        try
        {
            int checkqueue = Convert.ToInt32(subfuncinfo.Text);
            int checknr = Convert.ToInt32(tempbox.ID.Substring(5));

            // bedr_ stores the number plus 2000. For example, bedr_2 sends 2002. The user id
            // parameter comes from a fresh call to get_userid rather than from curuser.
            if (tempbox.ID.Substring(0, 5) == "bedr_")
            {
                temp_info = string.Format(" update_wachtenden_button bedr svg_sp_setuserinboundmode userid {0}  queuenameid {1} inboundmode {2}", curuser, checkqueue, checknr + 2000);
                VGglobal.global_log_to_file("user", temp_info, 1025, 4);

                using (SqlConnection Conn = new SqlConnection(connstr))
                {
                    Conn.Open();
                    using (SqlCommand Comm = new SqlCommand("svg_sp_setuserinboundmode", Conn))
                    {
                        Comm.CommandType = CommandType.StoredProcedure;
                        Comm.Parameters.AddWithValue("@userid", get_userid());
                        Comm.Parameters[0].SqlDbType = SqlDbType.Int;
                        Comm.Parameters[0].Direction = ParameterDirection.Input;
                        Comm.Parameters.AddWithValue("@queuenameid", checkqueue);
                        Comm.Parameters[1].SqlDbType = SqlDbType.Int;
                        Comm.Parameters[1].Direction = ParameterDirection.Input;
                        Comm.Parameters.AddWithValue("@inboundmode", checknr + 2000);
                        Comm.Parameters[2].SqlDbType = SqlDbType.Int;
                        Comm.Parameters[2].Direction = ParameterDirection.Input;
                        Comm.ExecuteNonQuery();
                    }
                }
            }

            // bcod_ sends the raw number as item 1 through svg_sp_setagentnotifyvalue, as icod_
            // does in update_wachtenden.
            if (tempbox.ID.Substring(0, 5) == "bcod_")
            {
                temp_info = string.Format(" update_wachtenden_button bcod svg_sp_setuserinboundmode userid {0}  queuenameid {1} inboundmode {2}", curuser, checkqueue, checknr);
                VGglobal.global_log_to_file("user", temp_info, 1026, 4);

                using (SqlConnection Conn = new SqlConnection(connstr))
                {
                    Conn.Open();
                    using (SqlCommand Comm = new SqlCommand("svg_sp_setagentnotifyvalue", Conn))
                    {
                        Comm.CommandType = CommandType.StoredProcedure;
                        Comm.Parameters.AddWithValue("@userid", get_userid());
                        Comm.Parameters[0].SqlDbType = SqlDbType.Int;
                        Comm.Parameters[0].Direction = ParameterDirection.Input;
                        Comm.Parameters.AddWithValue("@campaignid", checkqueue);
                        Comm.Parameters[1].SqlDbType = SqlDbType.Int;
                        Comm.Parameters[1].Direction = ParameterDirection.Input;
                        Comm.Parameters.AddWithValue("@item", 1);
                        Comm.Parameters[2].SqlDbType = SqlDbType.Int;
                        Comm.Parameters[2].Direction = ParameterDirection.Input;
                        Comm.Parameters.AddWithValue("@value", checknr);
                        Comm.Parameters[3].SqlDbType = SqlDbType.Int;
                        Comm.Parameters[3].Direction = ParameterDirection.Input;
                        Comm.ExecuteNonQuery();
                    }
                }
            }

            // As in the other handlers, only the last three digits of HiddenFieldfunction are kept
            // before UpdatePanel4 refreshes and Timer1 fires after 100 ms.
            int newposition = Convert.ToInt32(HiddenFieldfunction.Text);
            newposition %= 1000;
            HiddenFieldfunction.Text = Convert.ToString(newposition);

            newposition %= 1000;
            UpdatePanel4.Update();

            Timer1.Interval = 100;
            Timer1.Enabled = true;
        }
        catch (Exception ex)
        {
            temp_info = string.Format("error in update wachtenden {0} ", ex.Message);

            VGglobal.global_log_to_file("user", temp_info, 1059, 0);
        }
    }

    /// <summary>
    /// Handles clicks on the check images that create_tijd gives IDs tijd_0 to tijd_6. It stores
    /// the chosen row number for the current queue through svg_sp_setuserinboundmode.
    /// </summary>
    private void update_tijd(object sender, System.EventArgs e)
    {
        string temp_info;

        long curuser = get_userid();

        string connstr = VGglobal.get_registry_generalconnectionstring("user");

        ImageButton tempbox = (ImageButton)sender;

        try
        {
            int checkqueue = Convert.ToInt32(subfuncinfo.Text);
            int checknr = Convert.ToInt32(tempbox.ID.Substring(5));

            // A suffix of 7 is folded to 0, so tijd_7 and tijd_0 both store 3000.
            if (checknr == 7)
            {
                checknr = 0;
            }

            // The stored mode is the number plus 3000. For example, tijd_3 (the row with q = 2)
            // sends 3003, and tijd_0 (the last row) sends 3000.
            if (tempbox.ID.Substring(0, 5) == "tijd_")
            {
                temp_info = string.Format(" update_tijd tijd_ svg_sp_setuserinboundmode userid {0}  queuenameid {1} inboundmode {2}", curuser, checkqueue, checknr + 3000);
                VGglobal.global_log_to_file("user", temp_info, 1027, 4);

                using (SqlConnection Conn = new SqlConnection(connstr))
                {
                    Conn.Open();
                    using (SqlCommand Comm = new SqlCommand("svg_sp_setuserinboundmode", Conn))
                    {
                        Comm.CommandType = CommandType.StoredProcedure;
                        Comm.Parameters.AddWithValue("@userid", get_userid());
                        Comm.Parameters[0].SqlDbType = SqlDbType.Int;
                        Comm.Parameters[0].Direction = ParameterDirection.Input;
                        Comm.Parameters.AddWithValue("@queuenameid", checkqueue);
                        Comm.Parameters[1].SqlDbType = SqlDbType.Int;
                        Comm.Parameters[1].Direction = ParameterDirection.Input;
                        Comm.Parameters.AddWithValue("@inboundmode", checknr + 3000);
                        Comm.Parameters[2].SqlDbType = SqlDbType.Int;
                        Comm.Parameters[2].Direction = ParameterDirection.Input;
                        Comm.ExecuteNonQuery();
                    }
                }
            }

            // This runs whether or not the prefix matched, and cuts HiddenFieldfunction to its
            // last three digits. For example, 3012 becomes 12.
            int newposition = Convert.ToInt32(HiddenFieldfunction.Text);
            newposition %= 1000;
            HiddenFieldfunction.Text = Convert.ToString(newposition);

            newposition %= 1000;
            UpdatePanel4.Update();

            Timer1.Interval = 100;
            Timer1.Enabled = true;
        }
        catch (Exception ex)
        {
            // Errors are logged with code 1060 and swallowed.
            temp_info = string.Format("error in update wachtenden {0} ", ex.Message);

            VGglobal.global_log_to_file("user", temp_info, 1060, 0);
        }
    }

    /// <summary>
    /// Handles clicks on the row buttons with IDs bijd_0 to bijd_6. It does the same write as
    /// update_tijd, and both handlers log the attempt with code 1027.
    /// </summary>
    private void update_tijd_button(object sender, System.EventArgs e)
    {
        string temp_info;

        long curuser = get_userid();

        string connstr = VGglobal.get_registry_generalconnectionstring("user");

        Button tempbox = (Button)sender;

        try
        {
            int checkqueue = Convert.ToInt32(subfuncinfo.Text);
            int checknr = Convert.ToInt32(tempbox.ID.Substring(5));

            string temp1 = string.Format("Update tijdscriterium {0}campaign {1} curvalue {2}", tempbox.ID.Substring(0, 5), checkqueue, checknr);

            // A suffix of 7 is treated like 0, matching update_tijd.
            if (checknr == 7)
            {
                checknr = 0;
            }

            // bijd_5 (the row with q = 4) sends inbound mode 3005, and bijd_0 sends 3000.
            if (tempbox.ID.Substring(0, 5) == "bijd_")
            {
                temp_info = string.Format(" update_tijd_button bijd_ svg_sp_setuserinboundmode userid {0}  queuenameid {1} inboundmode {2}", curuser, checkqueue, checknr + 3000);
                VGglobal.global_log_to_file("user", temp_info, 1027, 4);

                using (SqlConnection Conn = new SqlConnection(connstr))
                {
                    Conn.Open();
                    using (SqlCommand Comm = new SqlCommand("svg_sp_setuserinboundmode", Conn))
                    {
                        Comm.CommandType = CommandType.StoredProcedure;
                        Comm.Parameters.AddWithValue("@userid", curuser);
                        Comm.Parameters[0].SqlDbType = SqlDbType.Int;
                        Comm.Parameters[0].Direction = ParameterDirection.Input;
                        Comm.Parameters.AddWithValue("@queuenameid", checkqueue);
                        Comm.Parameters[1].SqlDbType = SqlDbType.Int;
                        Comm.Parameters[1].Direction = ParameterDirection.Input;
                        Comm.Parameters.AddWithValue("@inboundmode", checknr + 3000);
                        Comm.Parameters[2].SqlDbType = SqlDbType.Int;
                        Comm.Parameters[2].Direction = ParameterDirection.Input;
                        Comm.ExecuteNonQuery();
                    }
                }
            }

            // HiddenFieldfunction keeps only its last three digits, then UpdatePanel4 refreshes
            // and Timer1 is armed for 100 ms, as in the other handlers.
            int newposition = Convert.ToInt32(HiddenFieldfunction.Text);
            newposition %= 1000;
            HiddenFieldfunction.Text = Convert.ToString(newposition);

            newposition %= 1000;
            UpdatePanel4.Update();

            Timer1.Interval = 100;
            Timer1.Enabled = true;
        }
        catch (Exception ex)
        {
            // Errors are logged with code 1061 and swallowed.
            temp_info = string.Format("error in update wachtenden {0} ", ex.Message);

            VGglobal.global_log_to_file("user", temp_info, 1061, 0);
        }
    }
}
