/*
 * Builds a user's queue dashboard inside UpdatePanel1 from stored-procedure results.
 * get_statistics_details lists the user's queues as rows made of a coloured cell, a name button
 * and a check image button. It shows only a window of limitsrows rows, chosen by the page index
 * kept in wheelsum, and pads the list with create_empty_longrows. get_statistics reads one set of
 * figures through output parameters and lays them out as two rows of five values, each with
 * captions from get_tekst. update_queue_dashboard handles clicks on the check buttons: it takes
 * the queue id from the button ID and the new mode from the button's current image, stores that
 * mode through a stored procedure, and then arms Timer1.
 */
using System;
using System.Data.SqlClient;
using System.Web.UI;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Drawing;

public partial class uservg : System.Web.UI.Page
{
    /// <summary>
    /// Renders the queue list as a header row, then one row per queue in the current page window,
    /// then filler rows from create_empty_longrows. An exception stops rendering partway and is
    /// logged under code 1063; any controls already added stay in the panel. UpdatePanel1.Update
    /// runs after either success or failure.
    /// </summary>
    public void get_statistics_details() {
        string routinename;

        // pos1 has two uses: it first counts result rows while reading, then holds the first index
        // of the visible window. pos2 holds the last index of that window, inclusive. anyfalse
        // starts true and turns false once any queue is not visible.
        int pos=0;
        int pos1 = 0;
        int pos2 = 6;
        int rowswon,rowscount;
        bool anyfalse=true;

        string connectionstring = "";
        Color correct_color;
    
         // The same "user" connection string is fetched in each of the three methods, and every
         // one opens its own connection.
         connectionstring = VGglobal.get_registry_generalconnectionstring("user");
        
        routinename = "Start routine server:";
        // Rows per page come from get_urlrows. The value falls back to 7 when the call throws or
        // returns less than 5, so 3 becomes 7 while 10 stays 10.
        int limitsrows = 7;
        try {
            limitsrows = get_urlrows();
        }
        catch (Exception ex)
        {
          limitsrows = 7;
        }
        if (limitsrows < 5)
        {
            limitsrows = 7;
        }

        try
        {
            SqlDataReader totalreader;
            // totals collects one SCREENQUEUE per queue. Its order is the reader's row order,
            // which is the order used for display and paging.
            List<SCREENQUEUE> totals = new List<SCREENQUEUE>();
            using (SqlConnection totalconnection = new SqlConnection(connectionstring))
            {
                totalconnection.Open();
                using (SqlCommand totalcmd = new SqlCommand("svg_sp_getqueuesforusers", totalconnection))
                {
                totalcmd.CommandType = System.Data.CommandType.StoredProcedure;
                totalcmd.Parameters.AddWithValue("@userid", get_userid());
                totalcmd.Parameters[0].SqlDbType = System.Data.SqlDbType.Int;
                totalcmd.Parameters[0].Direction = System.Data.ParameterDirection.Input;

                totalreader = totalcmd.ExecuteReader();
                // The first result row is read but skipped, because pos1 is still 0 on it. Only
                // rows from the second one onwards become entries. The columns read are 0 for the
                // id, 1 for the name, 10 for the visible flag and 12 for the colour. A NULL id or
                // colour becomes 0, and a NULL name becomes "".
                if (totalreader.Read()) {
                       totals.Clear();
                        routinename = "";
                    pos1 = 0;
                    do {

                        if (pos1>0) {
  
                           SCREENQUEUE LIJN = default(SCREENQUEUE);
                            if (totalreader.IsDBNull(0))
                            {
                                LIJN.campaignid = 0;
                            }
                            else
                            {
                                LIJN.campaignid = totalreader.GetInt32(0);
                            }
                            if (totalreader.IsDBNull(1))
                            {
                                LIJN.campaignname = "";
                            }
                            else
                            {
                                LIJN.campaignname = totalreader.GetString(1);
                            }
                            // A NULL or 0 in column 10 marks the queue as hidden and clears
                            // anyfalse. One hidden queue is therefore enough for the header check
                            // to show as off.
                            if (totalreader.IsDBNull(10))
                            {
                                LIJN.visible = false;
                                anyfalse = false;
                            }
                            else
                            {
                                if (totalreader.GetInt32(10) == 0)
                                {
                                    LIJN.visible = false;
                                    anyfalse = false;
                                }
                                else
                                {
                                    LIJN.visible = true;
                                }
                            }
                            if (totalreader.IsDBNull(12))
                            {
                                LIJN.rgbcolor = 0;
                            }
                            else
                            {
                                LIJN.rgbcolor = totalreader.GetInt32(12);
                            }

                            totals.Add(LIJN);
                        }
                        pos1++;
                    } while (totalreader.Read());
                }
                }
            }

            // Header row: a blank colour cell, a button titled get_tekst(23) with ID potstati_0,
            // and a check image button with ID totstati_0. The click handler reads that ID as
            // queue id 0.
            Label totallabel0 = new System.Web.UI.WebControls.Label();
            totallabel0.Text = "";
            totallabel0.EnableViewState = false;
            totallabel0.CssClass = "leftblock , colorwhitel , height18 , padwidthtotalinit , backcolordarkgreen";
            UpdatePanel1.ContentTemplateContainer.Controls.Add(totallabel0);

            Button totalqueue0 = new System.Web.UI.WebControls.Button();
            totalqueue0.Text = get_tekst(23);
            totalqueue0.EnableViewState = false;
            totalqueue0.CssClass = "leftblock , colorwhitel , height18 , padwidthtotal , backcolordarkgreen";
            totalqueue0.ID = "potstati_" + Convert.ToString(0);
            totalqueue0.Click += update_queue_dashboard_button;
            UpdatePanel1.ContentTemplateContainer.Controls.Add(totalqueue0);

            ImageButton totalcheck0 = new System.Web.UI.WebControls.ImageButton();
            // The header shows the unchecked image when at least one queue is hidden. It shows the
            // checked image when every queue is visible, and also when the list is empty.
            if (anyfalse == false)
            {
                totalcheck0.ImageUrl = "images\\Vink_UIT_500.png";
            }
            else
            {
                totalcheck0.ImageUrl = "images\\Vink_AAN_500.png";
            }
            totalcheck0.CssClass = "leftblock , colorwhitel , height18 , padwidthtotalvinkje , backcolordarkgreen";
            totalcheck0.ID = "totstati_" + Convert.ToString(0);
            totalcheck0.Click += update_queue_dashboard;
            UpdatePanel1.ContentTemplateContainer.Controls.Add(totalcheck0);

            // The zero-size "bothblock" panels work as line breaks between rows. panel2 is the
            // separator bar between the header and the list.
            Panel panel1 = new System.Web.UI.WebControls.Panel();
            panel1.CssClass = "bothblock , height0 , width0";
            panel1.EnableViewState = false;
            UpdatePanel1.ContentTemplateContainer.Controls.Add(panel1);

            Panel panel2 = new Panel();
            panel2.CssClass = "normalblock , height9 , width72, backcolorredeven ";
            panel2.EnableViewState = false;
            UpdatePanel1.ContentTemplateContainer.Controls.Add(panel2);

            Panel panel3 = new Panel();
            panel3.CssClass = "bothblock , height0 , width0";
            panel3.EnableViewState = false;
            UpdatePanel1.ContentTemplateContainer.Controls.Add(panel3);

            // By default the window is the first page, indices 0 through min(count, limitsrows) -
            // 1. With 20 queues and 7 per page that is 0..6. With an empty list pos2 is -1, so the
            // loop below adds nothing.
            pos1 = 0;
            pos2 = totals.Count > limitsrows ? limitsrows-1 : totals.Count - 1;

            rowscount = totals.Count;
            // wheelsum carries the page index across requests. It is cleared whenever all queues
            // fit on one page, so a later growth of the list starts again at page 0.
            if (rowscount <= limitsrows)
            {
                this.wheelsum.Text = "";
            }
            else {
                // An empty wheelsum keeps the first-page window. A non-numeric value throws inside
                // the try and is ignored, which also leaves the first page.
                if (wheelsum.Text.Length > 0)
                {
                    try
                    {
                        rowswon = Convert.ToInt32(wheelsum.Text);
                        // A page index past the end is clamped to the last page. Example: 20
                        // queues, 7 per page, stored index 5. Since 20 < 35, the index becomes (20
                        // - 1) / 7 = 2, the window is 14..19, and wheelsum is rewritten as "2".
                        if (rowscount < (rowswon * limitsrows))
                        {
                            rowswon = (rowscount - 1) / limitsrows;
                            wheelsum.Text = Convert.ToString(rowswon);
                            pos1 = rowswon * limitsrows;
                            pos2 = totals.Count - 1;
                        }
                        else
                        {
                            // Otherwise the window starts at index * limitsrows and spans
                            // limitsrows entries, cut off at the last queue. With 20 queues, index
                            // 1 gives 7..13 and index 2 gives 14..20, which is cut to 14..19.
                            pos1 = rowswon * limitsrows;  // neem eerste queue 
                            pos2 = pos1 + limitsrows - 1;        // neem aantal queues zichtbaar te zien
                            if (pos2 >= totals.Count)
                            {
                                pos2 = totals.Count - 1;
                            }
                        }
                    }
                    catch (Exception ex1) {
                    }
                }
            }
            // The stylesheet name is fetched once, outside the loop, and passed with every colour
            // conversion.
            string urlstyle = get_cssfile();

            for (pos = pos1; pos <= pos2; pos++)
            {
                // rgbcolor packs a colour as R*1000000 + G*1000 + B. For example, 255128064 splits
                // into 255, 128 and 64, which go to VGglobal.get_correct_color along with the
                // stylesheet name. Values that check_rgb rejects are drawn black.
                if (check_rgb(totals[pos].rgbcolor))
                {
                    correct_color = VGglobal.get_correct_color(totals[pos].rgbcolor / 1000000, (totals[pos].rgbcolor % 1000000) / 1000, (totals[pos].rgbcolor % 1000), urlstyle);
                }
                else
                {
                    correct_color = System.Drawing.Color.FromArgb(0, 0, 0);
                }
                Label totallabel = new System.Web.UI.WebControls.Label();
                totallabel.Text = "";
                totallabel.EnableViewState = false;
                totallabel.CssClass = "leftblock , colorwhitel , height18 , padwidthtotalinit ";
                totallabel.BackColor = correct_color;
                UpdatePanel1.ContentTemplateContainer.Controls.Add(totallabel);

                // The name button and the check button both carry the campaign id after their
                // potstati_ or totstati_ prefix. The click handlers identify the queue through
                // that suffix.
                Button totalqueue = new System.Web.UI.WebControls.Button();
                totalqueue.Text = totals[pos].campaignname;
                totalqueue.EnableViewState = false;
                totalqueue.CssClass = "leftblock , colorwhitel , height18 , padwidthtotal ";
                totalqueue.BackColor = correct_color;
                totalqueue.ID = "potstati_" + Convert.ToString(totals[pos].campaignid);
                totalqueue.Click += update_queue_dashboard_button;
                UpdatePanel1.ContentTemplateContainer.Controls.Add(totalqueue);

                ImageButton totalcheck = new System.Web.UI.WebControls.ImageButton();
                // The check image shows the queue's visible flag. update_queue_dashboard compares
                // this image URL to decide which mode to send, so the two path strings must stay
                // identical in both places.
                if (totals[pos].visible)
                {
                    totalcheck.ImageUrl = "images\\Vink_AAN_500.png";
                }
                else
                {
                    totalcheck.ImageUrl = "images\\Vink_UIT_500.png";
                }
                totalcheck.ID = "totstati_" + Convert.ToString(totals[pos].campaignid);
                totalcheck.CssClass = "leftblock , colorwhitel , height18 , padwidthtotalvinkje ";
                totalcheck.BackColor = correct_color;
                totalcheck.Click += update_queue_dashboard;
                UpdatePanel1.ContentTemplateContainer.Controls.Add(totalcheck);

                Panel panel1a = new System.Web.UI.WebControls.Panel();
                panel1a.CssClass = "bothblock , height0 , width0";
                panel1a.EnableViewState = false;
                UpdatePanel1.ContentTemplateContainer.Controls.Add(panel1a);

            }

            // On a single page, the filler count is limitsrows minus the number of queues: 4
            // queues at 7 per page gives 3. No before or after flags are set.
            if (totals.Count <= limitsrows)
            { create_empty_longrows(limitsrows - totals.Count, false, false, -1, true, limitsrows); }
            else {
                // With several pages, the filler count is the shortfall of the window, limitsrows
                // - 1 - (pos2 - pos1). A full page gives 7 - 1 - 6 = 0, and the window 14..19
                // gives 1. The two flags are true when queues lie before the window and after it.
                create_empty_longrows(limitsrows -1 - (pos2 - pos1), pos1>0 ? true : false, pos2 < totals.Count-1 ? true : false, -1, true, limitsrows);
            }
            

        }
        catch (Exception ex) {
            {
                // Only the exception message is logged, under code 1063. The routinename text set
                // earlier is replaced.
                routinename = string.Format("Error in statistics details: {0}", ex.Message);
                VGglobal.global_log_to_file("user", routinename, 1063);
            }
        }

        // This refresh runs after both success and failure, so the panel shows whatever controls
        // were added before any error.
        this.UpdatePanel1.Update();

    }
    /// <summary>
    /// Renders one set of queue statistics. svg_sp_getuserqueuestatistics returns them through
    /// output parameters, not a result set. position records the last checkpoint reached, so the
    /// catch block can report where reading or rendering stopped. Unlike the list method, the
    /// refresh is skipped when an exception occurs.
    /// </summary>
    public void get_statistics()
    {
        long position = 0;
        string routinename;

        string connectionstring = "";


        string urlstyle = get_cssfile();


        routinename = "Start routine server:";
        // Same row-limit fallback as the list: failures or values below 5 become 7. Here
        // limitsrows only goes to create_empty_longrows.
        int limitsrows = 7;
        connectionstring = VGglobal.get_registry_generalconnectionstring("user");



        try
        {
            limitsrows = get_urlrows();
        }
        catch (Exception ex)
        {
           limitsrows = 7;

        }
        if (limitsrows < 5)
        {
            limitsrows = 7;
        }

        try
        {
            using (SqlConnection conn = new SqlConnection(connectionstring))
            {
                conn.Open();
                using (SqlCommand queuecmd = new SqlCommand("svg_sp_getuserqueuestatistics", conn))
                {
                queuecmd.CommandType = System.Data.CommandType.StoredProcedure;
                // Only @userid is an input. The other fifteen parameters are outputs: AddWithValue
                // seeds them with "", then each is retyped as Int, except @name, which is VarChar
                // of size 255. The reads below address them by index, so adding or reordering
                // parameters shifts every Parameters[n] read.
                queuecmd.Parameters.AddWithValue("@userid", get_userid());
                queuecmd.Parameters[0].SqlDbType = System.Data.SqlDbType.Int;
                queuecmd.Parameters[0].Direction = System.Data.ParameterDirection.Input;
                queuecmd.Parameters.AddWithValue("@queuenameid", "");
                queuecmd.Parameters[1].SqlDbType = System.Data.SqlDbType.Int;
                queuecmd.Parameters[1].Direction = System.Data.ParameterDirection.Output;
                queuecmd.Parameters.AddWithValue("@queuecolorfg", "");
                queuecmd.Parameters[2].SqlDbType = System.Data.SqlDbType.Int;
                queuecmd.Parameters[2].Direction = System.Data.ParameterDirection.Output;
                queuecmd.Parameters.AddWithValue("@queuecolorbg", "");
                queuecmd.Parameters[3].SqlDbType = System.Data.SqlDbType.Int;
                queuecmd.Parameters[3].Direction = System.Data.ParameterDirection.Output;
                queuecmd.Parameters.AddWithValue("@name", "");
                queuecmd.Parameters[4].SqlDbType = System.Data.SqlDbType.VarChar;
                queuecmd.Parameters[4].Size = 255;
                queuecmd.Parameters[4].Direction = System.Data.ParameterDirection.Output;
                queuecmd.Parameters.AddWithValue("@answeredcalls", "");
                queuecmd.Parameters[5].SqlDbType = System.Data.SqlDbType.Int;
                queuecmd.Parameters[5].Direction = System.Data.ParameterDirection.Output;
                queuecmd.Parameters.AddWithValue("@ownansweredcalls", "");
                queuecmd.Parameters[6].SqlDbType = System.Data.SqlDbType.Int;
                queuecmd.Parameters[6].Direction = System.Data.ParameterDirection.Output;
                queuecmd.Parameters.AddWithValue("@missed", "");
                queuecmd.Parameters[7].SqlDbType = System.Data.SqlDbType.Int;
                queuecmd.Parameters[7].Direction = System.Data.ParameterDirection.Output;
                queuecmd.Parameters.AddWithValue("@ownmissed", "");
                queuecmd.Parameters[8].SqlDbType = System.Data.SqlDbType.Int;
                queuecmd.Parameters[8].Direction = System.Data.ParameterDirection.Output;
                queuecmd.Parameters.AddWithValue("@callingtime", "");
                queuecmd.Parameters[9].SqlDbType = System.Data.SqlDbType.Int;
                queuecmd.Parameters[9].Direction = System.Data.ParameterDirection.Output;
                queuecmd.Parameters.AddWithValue("@owncallingtime", "");
                queuecmd.Parameters[10].SqlDbType = System.Data.SqlDbType.Int;
                queuecmd.Parameters[10].Direction = System.Data.ParameterDirection.Output;
                queuecmd.Parameters.AddWithValue("@waitingtime", "");
                queuecmd.Parameters[11].SqlDbType = System.Data.SqlDbType.Int;
                queuecmd.Parameters[11].Direction = System.Data.ParameterDirection.Output;
                queuecmd.Parameters.AddWithValue("@waiting", "");
                queuecmd.Parameters[12].SqlDbType = System.Data.SqlDbType.Int;
                queuecmd.Parameters[12].Direction = System.Data.ParameterDirection.Output;
                queuecmd.Parameters.AddWithValue("@loggedin", "");
                queuecmd.Parameters[13].SqlDbType = System.Data.SqlDbType.Int;
                queuecmd.Parameters[13].Direction = System.Data.ParameterDirection.Output;
                queuecmd.Parameters.AddWithValue("@servicelevel", "");
                queuecmd.Parameters[14].SqlDbType = System.Data.SqlDbType.Int;
                queuecmd.Parameters[14].Direction = System.Data.ParameterDirection.Output;
                queuecmd.Parameters.AddWithValue("@verbroken", "");
                queuecmd.Parameters[15].SqlDbType = System.Data.SqlDbType.Int;
                queuecmd.Parameters[15].Direction = System.Data.ParameterDirection.Output;
                queuecmd.ExecuteNonQuery();
                position = 1200;
                int queueid;
                int queuergb;
                String queuename;
                // The queue id and colour fall back to 0 when their output is NULL or not numeric,
                // because a NULL becomes "" and Convert.ToInt32 of "" throws. The colour comes
                // from @queuecolorbg, at index 3.
                try
                {
                    queueid = Convert.ToInt32(queuecmd.Parameters[1].Value.ToString());
                }
                catch (Exception ex1)
                {
                    queueid = 0;
                }
                try
                {
                    queuergb = Convert.ToInt32(queuecmd.Parameters[3].Value.ToString());
                }
                catch (Exception ex1)
                {
                    queuergb = 0;
                }
                position = 1201;
                // A NULL name becomes "" here instead of throwing.
                queuename = queuecmd.Parameters[4].Value.ToString();

                // Ids -3, -2 and -1 are special selections. Their title comes from get_tekst(50),
                // (51) or (52) instead of the returned name, and each gets its own CSS class
                // below.
                if (queueid == -3) {
                    queuename = get_tekst(50);
                }
                if (queueid == -2)
                {
                    queuename = get_tekst(51);
                }
                if (queueid == -1)
                {
                    queuename = get_tekst(52);
                }
                // These four counts have no fallback. A NULL output becomes "" and throws, which
                // sends the method to the catch while position is still 1201.
                long answeredcalls = Convert.ToInt32(queuecmd.Parameters[5].Value.ToString());
                long ownansweredcalls = Convert.ToInt32(queuecmd.Parameters[6].Value.ToString());
                long missed = Convert.ToInt32(queuecmd.Parameters[7].Value.ToString());
                long ownmissed = Convert.ToInt32(queuecmd.Parameters[8].Value.ToString());
                position = 1205;
                // callingtime, owncallingtime and waitingtime each fall back to 0 when their
                // output cannot be parsed, so a missing time shows as 0:00.
                long callingtime;
                try
                {
                    callingtime = Convert.ToInt32(queuecmd.Parameters[9].Value.ToString());
                }
                catch (Exception ex1)
                {
                    callingtime = 0;
                }
                position = 1206;
                long owncallingtime;
                try
                {
                    owncallingtime = Convert.ToInt32(queuecmd.Parameters[10].Value.ToString());
                }
                catch (Exception ex1)
                {
                    owncallingtime = 0;
                }
                position = 12061;
                long waitingtime;
                try
                {
                    waitingtime = Convert.ToInt32(queuecmd.Parameters[11].Value.ToString());
                }
                catch (Exception ex1)
                {
                    waitingtime = 0;
                }
                // Each remaining figure is read right after its own checkpoint is set. A failure
                // therefore names the figure: 12062 is waiting, 12063 is logged in, 1207 is
                // service level and 1208 is verbroken.
                position = 12062;
                long waiting = Convert.ToInt32(queuecmd.Parameters[12].Value.ToString());
                position = 12063;
                long loggedin = Convert.ToInt32(queuecmd.Parameters[13].Value.ToString());
                position = 1207;
                long servicelevel = Convert.ToInt32(queuecmd.Parameters[14].Value.ToString());
                position = 1208;
                long verbroken = Convert.ToInt32(queuecmd.Parameters[15].Value.ToString());

                position = 1210;

                System.Web.UI.WebControls.Label txtlabell = new System.Web.UI.WebControls.Label();
                txtlabell.Text = queuename;
                txtlabell.EnableViewState = false;
                if (queueid == -3)
                {
                    txtlabell.CssClass = "leftblock , height18pad , width396 , colorwhite , statbackcolorgeensel";
                }
                if (queueid == -2)
                {
                    txtlabell.CssClass = "leftblock , height18pad , width396 , colorwhite , statbackcolorsel";
                }
                if (queueid == -1)
                {
                    txtlabell.CssClass = "leftblock , height18pad , width396 , colorwhite , statbackcolorallsel";
                }
                // A queue id of 0 or more uses the plain class plus a background decoded from the
                // packed R*1000000 + G*1000 + B value. Invalid values give black.
                if (queueid >= 0)
                {
                    txtlabell.CssClass = "leftblock , height18pad , width396 , colorwhite ";
                    if (check_rgb(queuergb))
                    {
                        txtlabell.BackColor = VGglobal.get_correct_color(queuergb / 1000000, (queuergb % 1000000) / 1000, (queuergb % 1000), urlstyle);
                    }
                    else
                    {
                        txtlabell.BackColor = System.Drawing.Color.FromArgb(0, 0, 0);
                    }
                }
                UpdatePanel1.ContentTemplateContainer.Controls.Add(txtlabell);

                // The title row is followed by a line break, a separator bar and another break,
                // before the first row of figures.
                Panel panelaah = new System.Web.UI.WebControls.Panel();
                panelaah.CssClass = "bothblock , height0 , width0";
                panelaah.EnableViewState = false;
                UpdatePanel1.ContentTemplateContainer.Controls.Add(panelaah);

                Panel panelaei = new System.Web.UI.WebControls.Panel();
                panelaei.CssClass = "normalblock , height9 , width72, backcolorredeven ";
                panelaei.EnableViewState = false;
                UpdatePanel1.ContentTemplateContainer.Controls.Add(panelaei);

                Panel panelkah2 = new System.Web.UI.WebControls.Panel();
                panelkah2.CssClass = "bothblock , height0 , width0";
                panelkah2.EnableViewState = false;
                UpdatePanel1.ContentTemplateContainer.Controls.Add(panelkah2);

                // Layout of the first row: answered, verbroken, average call time, waiting and
                // logged in. The first figure is leftblock and the rest are normalblock, each
                // followed by a break and a caption row.
                System.Web.UI.WebControls.Label txtlabelhfd = new System.Web.UI.WebControls.Label();
                txtlabelhfd.Text = System.Convert.ToString(answeredcalls);
                txtlabelhfd.EnableViewState = false;
                txtlabelhfd.CssClass = "leftblock , heightstatup , width72 , dashcolor1 , dashletter24 ";
                UpdatePanel1.ContentTemplateContainer.Controls.Add(txtlabelhfd);

                // Totals become rounded averages by adding half the divisor before the integer
                // division. For example, a callingtime of 250 over 4 answered calls gives (250 +
                // 2) / 4 = 63. Waiting time is also divided by answeredcalls. With 0 or 1 calls
                // the totals are shown unchanged, which also avoids dividing by zero.
                if (answeredcalls > 1)
                {
                    callingtime = Convert.ToInt32((callingtime + ((answeredcalls / 2))) / answeredcalls);
                    waitingtime = Convert.ToInt32((waitingtime + (answeredcalls / 2)) / answeredcalls);
                }
                if (ownansweredcalls > 1)
                {

                    // Own call time is averaged over ownansweredcalls in the same rounded way. For
                    // example, 100 seconds over 3 calls gives (100 + 1) / 3 = 33.
                    owncallingtime = Convert.ToInt32((owncallingtime + (ownansweredcalls / 2)) / ownansweredcalls);
                }


                System.Web.UI.WebControls.Label txtlabeleeee = new System.Web.UI.WebControls.Label();
                txtlabeleeee.Text = System.Convert.ToString(verbroken);
                txtlabeleeee.EnableViewState = false;
                txtlabeleeee.CssClass = "normalblock , heightstatup , width72 , dashcolor2 , dashletter24 ";
                UpdatePanel1.ContentTemplateContainer.Controls.Add(txtlabeleeee);

                System.Web.UI.WebControls.Label txtlabeleeeeg = new System.Web.UI.WebControls.Label();
                // Seconds are formatted as m:ss, padding single-digit seconds with a zero. For
                // example, 63 gives "1:03" and 600 gives "10:00". Minutes are not capped, so 3700
                // gives "61:40".
                txtlabeleeeeg.Text = String.Format("{0}:{1}{2}", callingtime / 60, callingtime % 60 < 10 ? "0" : "", callingtime % 60);
                txtlabeleeeeg.EnableViewState = false;
                txtlabeleeeeg.CssClass = "normalblock , heightstatup , width72 , dashcolor3 , dashletter24 ";
                UpdatePanel1.ContentTemplateContainer.Controls.Add(txtlabeleeeeg);

                System.Web.UI.WebControls.Label txtlabeleeeegg = new System.Web.UI.WebControls.Label();
                txtlabeleeeegg.Text = System.Convert.ToString(waiting);
                txtlabeleeeegg.EnableViewState = false;
                txtlabeleeeegg.CssClass = "normalblock , heightstatup , width72 , dashcolor4 , dashletter24 ";
                UpdatePanel1.ContentTemplateContainer.Controls.Add(txtlabeleeeegg);

                System.Web.UI.WebControls.Label txtlabeleeeeggg = new System.Web.UI.WebControls.Label();
                txtlabeleeeeggg.Text = System.Convert.ToString(loggedin);
                txtlabeleeeeggg.EnableViewState = false;
                txtlabeleeeeggg.CssClass = "normalblock , heightstatup , width72 , dashcolor5 , dashletter24 ";
                UpdatePanel1.ContentTemplateContainer.Controls.Add(txtlabeleeeeggg);

                Panel panelkah3 = new System.Web.UI.WebControls.Panel();
                panelkah3.CssClass = "bothblock , height0 , width0";
                panelkah3.EnableViewState = false;
                UpdatePanel1.ContentTemplateContainer.Controls.Add(panelkah3);

                System.Web.UI.WebControls.Label txtlabelhfd1 = new System.Web.UI.WebControls.Label();
                // The caption depends on whether answeredcalls is exactly 1: get_tekst(11) if so,
                // otherwise (12). verbroken chooses between 14 and 15 the same way, so 0 uses the
                // second text.
                if (answeredcalls == 1)
                {
                    txtlabelhfd1.Text = get_tekst(11);
                }
                else
                {
                    txtlabelhfd1.Text = get_tekst(12);
                }
                txtlabelhfd1.EnableViewState = false;
                txtlabelhfd1.CssClass = "leftblock , heightstatdown , width72 , dashcolor1 , dashletter12 ";
                UpdatePanel1.ContentTemplateContainer.Controls.Add(txtlabelhfd1);



                System.Web.UI.WebControls.Label txtlabelg = new System.Web.UI.WebControls.Label();
                if (verbroken == 1)
                {
                    txtlabelg.Text = get_tekst(14);
                }
                else
                {
                    txtlabelg.Text = get_tekst(15);
                }
                txtlabelg.EnableViewState = false;
                txtlabelg.CssClass = "normalblock , heightstatdown , width72 , dashcolor2 , dashletter12 ";
                UpdatePanel1.ContentTemplateContainer.Controls.Add(txtlabelg);

                System.Web.UI.WebControls.Label txtlabelba = new System.Web.UI.WebControls.Label();
                txtlabelba.Text = get_tekst(17);
                txtlabelba.EnableViewState = false;
                txtlabelba.CssClass = "normalblock , heightstatdown , width72 , dashcolor3 , dashletter12 ";
                UpdatePanel1.ContentTemplateContainer.Controls.Add(txtlabelba);

                System.Web.UI.WebControls.Label txtlabelgg = new System.Web.UI.WebControls.Label();
                txtlabelgg.Text = get_tekst(19);
                txtlabelgg.EnableViewState = false;
                txtlabelgg.CssClass = "normalblock , heightstatdown , width72 , dashcolor4 , dashletter12 ";
                UpdatePanel1.ContentTemplateContainer.Controls.Add(txtlabelgg);


                System.Web.UI.WebControls.Label txtlabelhaa = new System.Web.UI.WebControls.Label();
                txtlabelhaa.Text = get_tekst(21);
                txtlabelhaa.EnableViewState = false;
                txtlabelhaa.CssClass = "normalblock , heightstatdown , width72 , dashcolor5 , dashletter12 ";
                UpdatePanel1.ContentTemplateContainer.Controls.Add(txtlabelhaa);


                Panel panelkah4 = new System.Web.UI.WebControls.Panel();
                panelkah4.CssClass = "bothblock , height0 , width0";
                panelkah4.EnableViewState = false;
                UpdatePanel1.ContentTemplateContainer.Controls.Add(panelkah4);





                Panel panelaea = new System.Web.UI.WebControls.Panel();
                panelaea.CssClass = "normalblock , height9 , width72, backcolorredeven ";
                panelaea.EnableViewState = false;
                UpdatePanel1.ContentTemplateContainer.Controls.Add(panelaea);

                Panel panelkah2a = new System.Web.UI.WebControls.Panel();
                panelkah2a.CssClass = "bothblock , height0 , width0";
                panelkah2a.EnableViewState = false;
                UpdatePanel1.ContentTemplateContainer.Controls.Add(panelkah2a);

                // Layout of the second row: own answered, own missed, own average call time,
                // average waiting time and service level. The last figure uses the "1r" height
                // classes.
                System.Web.UI.WebControls.Label txtlabeldffff = new System.Web.UI.WebControls.Label();
                txtlabeldffff.Text = System.Convert.ToString(ownansweredcalls);
                txtlabeldffff.EnableViewState = false;
                txtlabeldffff.CssClass = "leftblock , heightstatup , width72 , dashcolor6 , dashletter24 ";
                UpdatePanel1.ContentTemplateContainer.Controls.Add(txtlabeldffff);

                System.Web.UI.WebControls.Label txtlabelshs = new System.Web.UI.WebControls.Label();
                txtlabelshs.Text = System.Convert.ToString(ownmissed);
                txtlabelshs.EnableViewState = false;
                txtlabelshs.CssClass = "normalblock , heightstatup , width72 , dashcolor7 , dashletter24 ";
                UpdatePanel1.ContentTemplateContainer.Controls.Add(txtlabelshs);

                System.Web.UI.WebControls.Label txtlabelshhhhs = new System.Web.UI.WebControls.Label();
                txtlabelshhhhs.Text = String.Format("{0}:{1}{2}", owncallingtime / 60, owncallingtime % 60 < 10 ? "0" : "", owncallingtime % 60);
                txtlabelshhhhs.EnableViewState = false;
                txtlabelshhhhs.CssClass = "normalblock , heightstatup , width72 , dashcolor8 , dashletter24 ";
                UpdatePanel1.ContentTemplateContainer.Controls.Add(txtlabelshhhhs);

                System.Web.UI.WebControls.Label txtlabelshhhhss = new System.Web.UI.WebControls.Label();
                // waitingtime is averaged before this point, so it is shown as m:ss per answered
                // call, not as a total.
                txtlabelshhhhss.Text = String.Format("{0}:{1}{2}", waitingtime / 60, waitingtime % 60 < 10 ? "0" : "", waitingtime % 60);
                txtlabelshhhhss.EnableViewState = false;
                txtlabelshhhhss.CssClass = "normalblock , heightstatup , width72 , dashcolor9 , dashletter24 ";
                UpdatePanel1.ContentTemplateContainer.Controls.Add(txtlabelshhhhss);

                System.Web.UI.WebControls.Label txtlabelshhss = new System.Web.UI.WebControls.Label();
                // Service level is the integer from the output with a percent sign appended, so 87
                // becomes "87%". No rounding or scaling is done here.
                txtlabelshhss.Text = String.Format("{0}%", servicelevel);
                txtlabelshhss.EnableViewState = false;
                txtlabelshhss.CssClass = "normalblock , heightstatup1r , width72 , dashcolor10 , dashletter24 ";
                UpdatePanel1.ContentTemplateContainer.Controls.Add(txtlabelshhss);

                Panel panelkah3a = new System.Web.UI.WebControls.Panel();
                panelkah3a.CssClass = "bothblock , height0 , width0";
                panelkah3a.EnableViewState = false;
                UpdatePanel1.ContentTemplateContainer.Controls.Add(panelkah3a);

                System.Web.UI.WebControls.Label txtlabelhfdq1 = new System.Web.UI.WebControls.Label();
                if (ownansweredcalls == 1)
                {
                    txtlabelhfdq1.Text = get_tekst(13);
                }
                else
                {
                    txtlabelhfdq1.Text = get_tekst(13);
                }
                txtlabelhfdq1.EnableViewState = false;
                txtlabelhfdq1.CssClass = "leftblock , heightstatdown , width72 , dashcolor6 , dashletter12 ";
                UpdatePanel1.ContentTemplateContainer.Controls.Add(txtlabelhfdq1);

                System.Web.UI.WebControls.Label txtlabelgq = new System.Web.UI.WebControls.Label();
                if (ownmissed == 1)
                {
                    txtlabelgq.Text = get_tekst(16);
                }
                else
                {
                    txtlabelgq.Text = get_tekst(16);
                }
                txtlabelgq.EnableViewState = false;
                txtlabelgq.CssClass = "normalblock , heightstatdown , width72 , dashcolor7 , dashletter12 ";
                UpdatePanel1.ContentTemplateContainer.Controls.Add(txtlabelgq);

                System.Web.UI.WebControls.Label txtlabelbaq = new System.Web.UI.WebControls.Label();
                txtlabelbaq.Text = get_tekst(18);
                txtlabelbaq.EnableViewState = false;
                txtlabelbaq.CssClass = "normalblock , heightstatdown , width72 , dashcolor8 , dashletter12 ";
                UpdatePanel1.ContentTemplateContainer.Controls.Add(txtlabelbaq);

                System.Web.UI.WebControls.Label txtlabelggq = new System.Web.UI.WebControls.Label();
                txtlabelggq.Text = get_tekst(20);
                txtlabelggq.EnableViewState = false;
                txtlabelggq.CssClass = "normalblock , heightstatdown , width72 , dashcolor9 , dashletter12 ";
                UpdatePanel1.ContentTemplateContainer.Controls.Add(txtlabelggq);

                System.Web.UI.WebControls.Label txtlabelhaaq = new System.Web.UI.WebControls.Label();
                txtlabelhaaq.Text = get_tekst(22);
                txtlabelhaaq.EnableViewState = false;
                txtlabelhaaq.CssClass = "normalblock , heightstatdown1r , width72 , dashcolor10 , dashletter12 ";
                UpdatePanel1.ContentTemplateContainer.Controls.Add(txtlabelhaaq);

                Panel panelkah4a = new System.Web.UI.WebControls.Panel();
                panelkah4a.CssClass = "bothblock , height0 , width0";
                panelkah4a.EnableViewState = false;
                UpdatePanel1.ContentTemplateContainer.Controls.Add(panelkah4a);

                Panel panelaeaq = new System.Web.UI.WebControls.Panel();
                panelaeaq.CssClass = "normalblock , height9 , width72, backcolorredeven ";
                panelaeaq.EnableViewState = false;
                UpdatePanel1.ContentTemplateContainer.Controls.Add(panelaeaq);

                Panel panelkah4q = new System.Web.UI.WebControls.Panel();
                panelkah4q.CssClass = "bothblock , height0 , width0";
                panelkah4q.EnableViewState = false;
                UpdatePanel1.ContentTemplateContainer.Controls.Add(panelkah4q);


                // The filler call passes 0 rows and false as its fifth argument, whereas the list
                // passes true.
                create_empty_longrows(0, false, false, -1, false, limitsrows);
                }




                // With debug set, Div4 shows the current time followed by routinename, which at
                // this point is still "Start routine server:".
                if (debug)
                {
                    routinename = System.Convert.ToString(System.DateTime.Now) + " " + routinename;
                    this.Div4.InnerHtml =  routinename;
                 }

                this.UpdatePanel1.Update();
            }
        }
        catch (Exception ex)
        {
            // Div4 and the log both carry the message plus the last checkpoint. For example, "pos
            // = 1201" means the failure came while reading the name or one of the four call
            // counts. "pos = 0" means it happened before the procedure returned.
            this.Div4.InnerHtml = ex.Message + " pos = " + System.Convert.ToString(position);
            string debug1 = string.Format("{0} on pos {1}", ex.Message, position);
            VGglobal.global_log_to_file("user", debug1, 1064);
        }
    }
    /// <summary>
    /// Click handler for the check image buttons, both the header totstati_0 and each queue's
    /// totstati_ id. It stores an inbound mode for the user and the queue through
    /// svg_sp_setuserinboundmode.
    /// </summary>
    private void update_queue_dashboard(Object sender , EventArgs e) {
        int queueid = 0;
        int option = 0;

        // The cast assumes the sender is an ImageButton. This handler is only attached to
        // ImageButtons above.
        System.Web.UI.WebControls.ImageButton clicked = (System.Web.UI.WebControls.ImageButton)sender;
        
       
        // The image currently shown picks the mode: the unchecked image sends 9001 and the checked
        // one sends 9000. Any other URL also sends 9000.
        if (clicked.ImageUrl == "images\\Vink_UIT_500.png")
        {
            option = 9001;
        }
        else
        {
            option = 9000;
        }

            try
        {
            // The queue id is the text after the 9-character "totstati_" prefix: "totstati_42"
            // gives 42, and the header's "totstati_0" gives 0. An ID of 9 characters or fewer
            // leaves 0. A non-numeric suffix throws, is logged with code 1065, and the procedure
            // is not called.
            if (clicked.ID.Length > 9)
            {
                queueid = Convert.ToInt32(clicked.ID.Substring(9));
            }
            string connectionstring = null;
            connectionstring = VGglobal.get_registry_generalconnectionstring("user");
            using (SqlConnection conn = new SqlConnection(connectionstring))
            {
            conn.Open();
            using (SqlCommand updatecmd = new SqlCommand("svg_sp_setuserinboundmode", conn))
            {
            updatecmd.CommandType = System.Data.CommandType.StoredProcedure;
            // Three Int inputs are sent: the user, the queue id and the mode chosen above.
            updatecmd.Parameters.AddWithValue("@userid", get_userid());
            updatecmd.Parameters[0].SqlDbType = System.Data.SqlDbType.Int;
            updatecmd.Parameters[0].Direction = System.Data.ParameterDirection.Input;
            updatecmd.Parameters.AddWithValue("@queuenameid", queueid);
            updatecmd.Parameters[1].SqlDbType = System.Data.SqlDbType.Int;
            updatecmd.Parameters[1].Direction = System.Data.ParameterDirection.Input;
            updatecmd.Parameters.AddWithValue("@inboundmode", option);
            updatecmd.Parameters[2].SqlDbType = System.Data.SqlDbType.Int;
            updatecmd.Parameters[2].Direction = System.Data.ParameterDirection.Input;
            updatecmd.ExecuteNonQuery();
            }
            }
        }
        catch (Exception ex)
        {

            // Failures are logged under code 1065 only. Nothing on the page shows the error.
            VGglobal.global_log_to_file("user", ex.Message, 1065);
        }
         // Timer1 is armed with a 100 millisecond interval whether or not the stored procedure
         // succeeded.
         Timer1.Interval = 100;
            Timer1.Enabled = true;

    }
}
