/*
 * Builds an agent's view of waiting calls as rows of controls inside UpdatePanel1 and handles
 * clicks that take a call from that view. get_visible_queue reads the after-call settings, loads
 * the calls and the per-campaign notification criteria from stored procedures, and picks the page
 * of rows to show from the number held in wheelsum. It colours each row and pads the list with
 * create_empty_callinfo_rows. Every row button carries an ID of a four-character prefix plus the
 * call id, which link_Click strips off to tell the database which call to hand to the agent.
 * get_userid only returns a real id after get_userid_special has stored it in HiddenField0D. The
 * agent name always comes from HiddenField0A.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;


public partial class uservg : System.Web.UI.Page
{
    /// <summary>
    /// Rebuilds the whole queue display on every call, since all controls are created with view
    /// state off. The steps run in order: header, after-call lookup, spacer panels, queue rows,
    /// criteria counts, paging window, row rendering, then padding. One connection serves every
    /// query. Any exception that reaches the outer catch shows its message and the last pos value
    /// in Div4, and logs them.
    /// </summary>
    public void get_visible_queue()
    {
        string logstring = "Start routine server:";
        // Counts rows read from the queue reader. The criteria loop reuses it as a row counter and
        // the render loop reuses it as its index.
        int i = 1;
        // Time snapshot. It is refreshed after the queue rows are read so that all criteria
        // compare against one instant. The empty-queue branch prints it as a clock.
        DateTime nu = System.DateTime.Now;
        string connectionstring = VGglobal.get_registry_generalconnectionstring("user");
        double elapsed;
        // Row style per rendered call: 0 uses the plain even/oneven classes, 1 the orange classes
        // and 2 the red classes.
        int active_at_top = 0;
        int teller1 = 0;
        int teller2 = 0;
        string querytext = string.Empty;
        int aftercallmode = 1;
        int aftercalltime = 8;
        // Progress marker for the column being read. It is reported in the error text, so a
        // failure while reading a column shows which step it reached.
        long pos = 0;
        int rows = 7;
        // Row count comes from the URL. A failed read or a value below 5 falls back to 7, so 3
        // becomes 7 and 10 stays 10.
        try { rows = get_urlrows(); } catch (Exception) { rows = 7; }
        if (rows < 5) { rows = 7; }
        int offset = 0;
        // Index of the last call rendered. It is recomputed once the call count is known.
        int last = rows - 1;
        logstring = "Start routine server:";


        // Header row of three labels: queue, waiting time and waiting-for. Their texts come from
        // get_tekst. Controls render in the order they are added, so this row must be added before
        // any call rows.
        Label queue = new Label();
        queue.Text = get_tekst(4);
        queue.ID = "Wachtrij";
        queue.EnableViewState = false;
        queue.CssClass = "leftblock , height18pad , width72 , colorwhite , backcolortabfocus , colorwhite ";
        UpdatePanel1.ContentTemplateContainer.Controls.Add(queue);

        Label timewaiting = new Label();
        timewaiting.Text = get_tekst(5);
        timewaiting.ID = "Wachttijd";
        timewaiting.EnableViewState = false;
        timewaiting.CssClass = "normalblock , height18pad , width72 , colorwhite , backcolortabfocus , colorwhite";
        UpdatePanel1.ContentTemplateContainer.Controls.Add(timewaiting);

        Label waitingfor = new Label();
        waitingfor.Text = get_tekst(81);
        waitingfor.EnableViewState = false;
        waitingfor.CssClass = "normalblock , height18pad , width234 , colorwhite , backcolortabfocus , colorwhite";
        UpdatePanel1.ContentTemplateContainer.Controls.Add(waitingfor);

        try
        {
            // The using block closes this connection even when an exception escapes to the outer
            // catch.
            using (SqlConnection conn = new SqlConnection(connectionstring))
            {
                conn.Open();

                // fetch aftercalltimemode and aftercalltime
                try
                {
                    // The user id is a number from get_userid, formatted straight into the query
                    // text. isnull turns a NULL setting into 0.
                    querytext = string.Format("select isnull(aftercalltimemode,0) from svg_ta_users where userid = {0}", get_userid());

                    using (SqlCommand hulp = new SqlCommand(querytext, conn))
                    {
                        VGglobal.global_log_to_file("user", querytext, 22344, 4);
                        // Unboxing with (int) needs an int column and a row to exist. When no row
                        // matches, for example with user id -1, ExecuteScalar returns null, the
                        // unboxing throws, and the catch below sets both values to 0.
                        aftercallmode = (int)hulp.ExecuteScalar();
                    }
                    // Seconds from now until suspendtime, or 0 when suspendtime is NULL. A
                    // suspendtime 30 seconds ahead gives 30.
                    querytext = string.Format("select datediff(second, getdate(), isnull(suspendtime, getdate())) from svg_ta_queuewaitingusers where userid = {0}", get_userid());

                    using (SqlCommand hulp = new SqlCommand(querytext, conn))
                    {
                        VGglobal.global_log_to_file("user", querytext, 22344, 4);
                        aftercalltime = (int)hulp.ExecuteScalar();
                        // A suspendtime in the past gives a negative difference. It is clamped to
                        // 0 here.
                        if (aftercalltime < 0) { aftercalltime = 0; }
                    }
                }
                catch (Exception error)
                {
                    // Logs the query that failed, then falls back to mode 0 and time 0 so
                    // rendering can go on.
                    VGglobal.global_log_to_file("user", querytext, 42344, 0);
                    aftercallmode = 0;
                    aftercalltime = 0;
                    querytext = string.Format("Error in aftercallmode/time routine {0}", error.Message);
                    VGglobal.global_log_to_file("user", querytext, 32344, 0);
                }
                VGglobal.global_log_to_file("user", string.Format("Aftercalltime = {0}, aftercallmode = {1}", aftercalltime,aftercallmode), 32344, 4);

                // More than an hour of remaining after-call time forces mode 3. For example, 3700
                // seconds becomes mode 3 whatever the stored mode was.
                if (aftercalltime > 3600) { aftercallmode = 3; ; }
                // Both branches add the same three panels: a clearing block, a 72-wide block with
                // the red-even class, and another clearing block. The after-call mode only matters
                // later, when it is passed to create_empty_callinfo_rows.
                if (aftercallmode == 0)
                {
                    Panel Panel1 = new Panel();
                    Panel1.CssClass = "bothblock , height0 , width0";
                    Panel1.EnableViewState = false;
                    UpdatePanel1.ContentTemplateContainer.Controls.Add(Panel1);
                    Panel Panel2 = new Panel();
                    Panel2.CssClass = "normalblock , height9 , width72, backcolorredeven ";
                    Panel2.EnableViewState = false;
                    UpdatePanel1.ContentTemplateContainer.Controls.Add(Panel2);
                    Panel Panel3 = new Panel();
                    Panel3.CssClass = "bothblock , height0 , width0";
                    Panel3.EnableViewState = false;
                    UpdatePanel1.ContentTemplateContainer.Controls.Add(Panel3);
                }
                else
                {
                    Panel Panel1 = new Panel();
                    Panel1.CssClass = "bothblock , height0 , width0";
                    Panel1.EnableViewState = false;
                    UpdatePanel1.ContentTemplateContainer.Controls.Add(Panel1);
                    Panel Panel2 = new Panel();
                    Panel2.CssClass = "normalblock , height9 , width72, backcolorredeven ";
                    Panel2.EnableViewState = false;
                    UpdatePanel1.ContentTemplateContainer.Controls.Add(Panel2);
                    Panel Panel3 = new Panel();
                    Panel3.CssClass = "bothblock , height0 , width0";
                    Panel3.EnableViewState = false;
                    UpdatePanel1.ContentTemplateContainer.Controls.Add(Panel3);
                }
                // This command is not in a using block. The finally below disposes it whether the
                // rows render or an exception escapes.
                SqlCommand cmd = new SqlCommand("svg_sp_visiblequeue", conn);
                try
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    // The long user id is sent as a SQL int, so its value has to fit in 32 bits.
                    cmd.Parameters.AddWithValue("@userid", get_userid());
                    cmd.Parameters[0].SqlDbType = SqlDbType.Int;
                    cmd.Parameters[0].Direction = ParameterDirection.Input;

                    logstring = "Data from server for agent: " + get_username();
                    // This reader must be closed before cmd2 runs on the same connection, because
                    // a connection allows only one open reader unless multiple active result sets
                    // are enabled. Each branch below closes it first.
                    SqlDataReader myReader11 = cmd.ExecuteReader();
                    // The first Read chooses between the call list and the "no calls" row. The
                    // do-while then handles that already-read row before reading the next one.
                    if (myReader11.Read())
                    {
                        logstring = " ";
                        // Calls are kept in the order the procedure returns them. That order
                        // matters, because highlighting counts the earlier calls of the same
                        // campaign.
                        List<VISQUEUE> TelFromQStats = new List<VISQUEUE>();
                        TelFromQStats.Clear();
                        do
                        {
                            pos = 1;
                            VISQUEUE toegevoegd = new VISQUEUE();
                            // Columns 0 to 9 are queueid, callid, result, phone, starttime,
                            // queuenameid, queuename, calling, callingname and campaignid. Each
                            // NULL becomes 0, an empty string, or the current time.
                            if (myReader11.IsDBNull(0)) { toegevoegd.queueid = 0; }
                            else
                            { toegevoegd.queueid = myReader11.GetInt32(0); logstring = logstring + "-" + System.Convert.ToString(toegevoegd.queueid); }

                            pos = 2;
                            if (myReader11.IsDBNull(1)) { toegevoegd.callid = 0; }
                            else
                            { toegevoegd.callid = myReader11.GetInt32(1); }

                            pos = 3;
                            if (myReader11.IsDBNull(2)) { toegevoegd.result = (int)0; }
                            else { toegevoegd.result = myReader11.GetInt32(2); }

                            pos = 4;
                            if (myReader11.IsDBNull(3)) { toegevoegd.phone = string.Empty; }
                            else { toegevoegd.phone = myReader11.GetString(3); }

                            pos = 5;
                            // A NULL start time is set to now, so that call shows a waiting time
                            // of about 0:00.
                            if (myReader11.IsDBNull(4)) { toegevoegd.starttime = DateTime.Now; }
                            else { toegevoegd.starttime = myReader11.GetDateTime(4); }

                            pos = 6;
                            if (myReader11.IsDBNull(5)) { toegevoegd.queuenameid = 0; }
                            else { toegevoegd.queuenameid = myReader11.GetInt32(5); }

                            pos = 7;
                            if (myReader11.IsDBNull(6)) { toegevoegd.queuename = string.Empty; }
                            else { toegevoegd.queuename = myReader11.GetString(6); }

                            pos = 8;
                            if (myReader11.IsDBNull(7)) { toegevoegd.calling = string.Empty; }
                            else { toegevoegd.calling = myReader11.GetString(7); }

                            pos = 9;
                            if (myReader11.IsDBNull(8)) { toegevoegd.callingname = string.Empty; }
                            else { toegevoegd.callingname = myReader11.GetString(8); }

                            // pos is not advanced before this column, so a failure reading
                            // campaignid is reported as pos 9.
                            if (myReader11.IsDBNull(9)) { toegevoegd.campaignid = (int)0; }
                            else { toegevoegd.campaignid = myReader11.GetInt32(9); }

                            pos = 10;
                            // Seconds waited so far for this call, used only for the log text in
                            // this loop.
                            elapsed = (System.DateTime.Now - toegevoegd.starttime).TotalSeconds;

                            pos = 11;
                            // Convert.ToInt64 rounds the seconds before they are split into
                            // minutes and seconds. For example, 125.6 seconds gives 126 and the
                            // text "2.06".
                            logstring = string.Format("{0}.{1:00} {2}", System.Convert.ToInt64(elapsed) / 60, System.Convert.ToInt64(elapsed) % 60, toegevoegd.queuename);

                            querytext = string.Format("{0}.{1:00}", System.Convert.ToInt64(elapsed) / 60, System.Convert.ToInt64(elapsed) % 60);

                            // The log text gets the caller name and number, or just the number, or
                            // the get_tekst(59) text when neither is known. Only the last row's
                            // text is kept, because each iteration reassigns logstring.
                            if (toegevoegd.callingname.Length > 0)
                            { logstring += string.Format(" {0} {1}", toegevoegd.callingname, toegevoegd.calling); }
                            else
                            {
                                if (toegevoegd.calling.Length > 0)
                                {
                                    logstring += string.Format(" {0}", toegevoegd.calling);
                                }
                                else { logstring += string.Format(" {0}", get_tekst(59)); }
                            }

                            // A result of 1 marks a call that carries a phone number. The log
                            // shows that number after "=>".
                            if (toegevoegd.result == 1)
                            { logstring += string.Format(" =>{0}", toegevoegd.phone); }

                            pos = 12;
                            TelFromQStats.Add(toegevoegd);
                            i = i + 1;

                        } while (myReader11.Read());
                        myReader11.Close();

                        // All time criteria below compare against this single moment.
                        nu = System.DateTime.Now;

                        // do it for the critteller system
                        List<CRITERIA> KritStats = new List<CRITERIA>();
                        // Loads the notification criteria for the queues of this user, on the same
                        // connection now that the first reader is closed.
                        using (SqlCommand cmd2 = new SqlCommand("svg_sp_getqueuesforusers", conn))
                        {
                            cmd2.CommandType = CommandType.StoredProcedure;
                            cmd2.Parameters.AddWithValue("@userid", get_userid());
                            cmd2.Parameters[0].SqlDbType = SqlDbType.Int;
                            cmd2.Parameters[0].Direction = ParameterDirection.Input;
                            SqlDataReader myReader2 = cmd2.ExecuteReader();
                            if (myReader2.Read())
                            {
                                KritStats.Clear();
                                logstring = string.Empty;
                                // i restarts at 0 so the test below skips the first row this
                                // procedure returns. Only the second and later rows become
                                // CRITERIA entries.
                                i = 0;
                                do
                                {
                                    if (i > 0)
                                    {
                                        CRITERIA toegevoegdK = new CRITERIA();
                                        // Only columns 0, 4 and 5 are read: campaign id, the
                                        // number criterion and the time criterion. A NULL
                                        // criterion becomes 0, which disables it.
                                        if (myReader2.IsDBNull(0)) { toegevoegdK.campaignid = (int)0; }
                                        else { toegevoegdK.campaignid = myReader2.GetInt32(0); }
                                        if (myReader2.IsDBNull(4)) { toegevoegdK.notifynrcrit = (int)0; }
                                        else { toegevoegdK.notifynrcrit = myReader2.GetInt32(4); }
                                        if (myReader2.IsDBNull(5)) { toegevoegdK.notifytimecrit = (int)0; }
                                        else { toegevoegdK.notifytimecrit = myReader2.GetInt32(5); }

                                        teller1 = 0;
                                        teller2 = 0;

                                        // With both criteria at 0 nothing is counted and
                                        // critteller ends at 0, so that campaign's calls are never
                                        // highlighted.
                                        if (toegevoegdK.notifynrcrit > 0 || toegevoegdK.notifytimecrit > 0)
                                        {
                                            for (int j = 0; j < TelFromQStats.Count; j++)
                                            {
                                                // teller1 counts calls of this campaign that have
                                                // waited longer than notifytimecrit seconds. Because
                                                // of the else-if, a call counted here is not also
                                                // counted in teller2.
                                                if ((TelFromQStats[j].campaignid == toegevoegdK.campaignid) && (toegevoegdK.notifytimecrit > 0) && (TelFromQStats[j].starttime.AddSeconds(toegevoegdK.notifytimecrit) < nu))
                                                {
                                                    teller1++;
                                                }
                                                else if (TelFromQStats[j].campaignid == toegevoegdK.campaignid)
                                                {
                                                    // teller2 counts the remaining calls of this
                                                    // campaign, but only when a number criterion is set.
                                                    if (toegevoegdK.notifynrcrit > 0)
                                                    {
                                                        teller2++;
                                                    }
                                                }
                                            }
                                        }
                                        // teller2 becomes teller2 + 1 − notifynrcrit when it is
                                        // positive. Four calls with a criterion of 3 give 4 + 1 −
                                        // 3 = 2. One call with a criterion of 5 gives −3. A count
                                        // of 0 stays 0.
                                        if (toegevoegdK.notifynrcrit > 0)
                                        { if (teller2 > 0) { teller2++; teller2 -= toegevoegdK.notifynrcrit; } }
                                        // critteller is the larger of the two counts. With teller1
                                        // = 1 and teller2 = 2 it is 2, which means the first two
                                        // calls of that campaign get highlighted.
                                        if (teller1 > teller2) { toegevoegdK.critteller = teller1; }
                                        else { toegevoegdK.critteller = teller2; }

                                        KritStats.Add(toegevoegdK);
                                    }
                                    i = i + 1;
                                } while (myReader2.Read());
                            }
                            // Closed before the paging and rendering steps; the using block around
                            // it disposes only the command.
                            myReader2.Close();
                        }

                        // finished criteria gathering


                        offset = 0;
                        // Shows the first page by default: the last index is min(rows, count) − 1.
                        // For example, 4 calls with 7 rows give last = 3.
                        last = (TelFromQStats.Count > rows) ? rows - 1 : TelFromQStats.Count - 1;
                        int rr;

                        rr = TelFromQStats.Count;
                        if (rr <= rows)
                        {
                            // When every call fits on one page, the stored page number is cleared,
                            // so the view returns to the first page once the queue shrinks.
                            wheelsum.Text = "";
                        }
                        else
                        {
                            if (wheelsum.Text.Length > 0)
                            {
                                try
                                {
                                    // wheelsum holds a zero-based page number, and the page starts
                                    // at offset page × rows. Text that is not a number throws, the
                                    // empty catch swallows it, and the first page stays in place.
                                    int sesit = System.Convert.ToInt32(wheelsum.Text);
                                    // A page past the end is moved back to the last page. With
                                    // rows 7, 15 calls and page 3: 15 ≤ 21, so the page becomes
                                    // (15 − 1) / 7 = 2, offset 14 and last 14. The corrected page
                                    // is written back to wheelsum.
                                    if (rr <= (sesit * rows))
                                    { sesit = (rr - 1) / rows; wheelsum.Text = System.Convert.ToString(sesit); offset = sesit * rows; last = TelFromQStats.Count - 1; }
                                    else
                                    {
                                        // An in-range page, such as page 1 with rows 7 and 15
                                        // calls, gives offset 7 and last 13. Last is cut down to
                                        // count − 1 when the page is only partly filled.
                                        offset = sesit * rows;
                                        last = offset + rows - 1;
                                        if (!(last < TelFromQStats.Count)) { last = TelFromQStats.Count - 1; }
                                    }
                                }
                                catch (Exception) { }
                            }
                        }

                        active_at_top = 0;
                        rr = 0;
                        // Renders one row per call in the window. Each row has a spacer label, the
                        // queue button, a spacer or arrow image, the wait button, another spacer
                        // label and the caller button, followed by a clearing panel.
                        for (i = offset; i <= last; i++)
                        {
                            active_at_top = 0;
                            // Only the first criteria entry with a matching campaign is used,
                            // because the break leaves the loop whether or not that entry has a
                            // positive count.
                            for (int j = 0; j < KritStats.Count; j++)
                            {
                                if (TelFromQStats[i].campaignid == KritStats[j].campaignid)
                                {
                                    if (KritStats[j].critteller > 0)
                                    {
                                        teller1 = 0;
                                        teller2 = 0;
                                        // teller1 counts the calls of this campaign that come
                                        // before this one in the full list, not just on this page.
                                        // teller2 serves only as the loop index here.
                                        for (teller2 = 0; teller2 < i; teller2++)
                                        {
                                            if (TelFromQStats[teller2].campaignid == KritStats[j].campaignid)
                                            { teller1++; }
                                        }
                                        // With critteller 3, the campaign's first call is red
                                        // (nothing before it). The second and third calls are
                                        // orange (3 − 1 and 3 − 2 are still positive). The fourth
                                        // is plain (3 − 3 = 0). With critteller 1, only the first
                                        // call is orange.
                                        if ((teller1 == 0) && (KritStats[j].critteller == 1))
                                        { active_at_top = 1; }
                                        if ((teller1 == 0) && (KritStats[j].critteller > 1))
                                        { active_at_top = 2; }
                                        if ((teller1 > 0) && (KritStats[j].critteller - teller1 > 0))
                                        { active_at_top = 1; }
                                    }
                                    break;
                                }
                            }

                            Label Wachttijd = new Label();
                            Wachttijd.Text = "";
                            Wachttijd.EnableViewState = false;
                            if (active_at_top == 0)
                            {
                                // Stripes alternate by position within the page, (i − offset) % 2.
                                // That way every page starts with the "oneven" classes whatever
                                // the absolute index is.
                                if ((i - offset) % 2 == 1)
                                { Wachttijd.CssClass = "leftblock , height18 , padwidthshortinit ,  backcoloreven , colorletterl"; }
                                else
                                { Wachttijd.CssClass = "leftblock , height18 , padwidthshortinit ,  backcoloroneven , colorletterl"; }
                            }
                           
                            if (active_at_top == 1)
                            {
                                if ((i - offset) % 2 == 1)
                                { Wachttijd.CssClass = "leftblock , height18 , padwidthshortinit ,  backcolororangeeven , colorletterl"; }
                                else
                                { Wachttijd.CssClass = "leftblock , height18 , padwidthshortinit ,  backcolororangeoneven , colorletterl"; }
                            }
                            if (active_at_top == 2)
                            {
                                if ((i - offset) % 2 == 1)
                                { Wachttijd.CssClass = "leftblock , height18 , padwidthshortinit ,  backcolorredeven , colorletterl"; }
                                else
                                { Wachttijd.CssClass = "leftblock , height18 , padwidthshortinit ,  backcolorredoneven , colorletterl"; }
                            }
                            UpdatePanel1.ContentTemplateContainer.Controls.Add(Wachttijd);

                            Button Wachtrij = new Button();
                            // Each ID is a four-character prefix plus the call id. link_Click
                            // relies on the prefix length to read the call id back with
                            // Substring(4).
                            Wachtrij.ID = "trij" + System.Convert.ToString(TelFromQStats[i].callid);
                            Wachtrij.Text = TelFromQStats[i].queuename;
                            Wachtrij.EnableViewState = false;
                            if (active_at_top == 0)
                            {
                                if ((i - offset) % 2 == 1)
                                { Wachtrij.CssClass = "normalblocknomargin , height18 , padwidthshort ,  backcoloreven , colorletterl"; }
                                else
                                { Wachtrij.CssClass = "normalblocknomargin , height18 , padwidthshort ,  backcoloroneven , colorletterl"; }
                            }
                            if (active_at_top == 1)
                            {
                                if ((i - offset) % 2 == 1)
                                { Wachtrij.CssClass = "normalblocknomargin , height18 , padwidthshort ,  backcolororangeeven , colorletterlwhite"; }
                                else
                                { Wachtrij.CssClass = "normalblocknomargin , height18 , padwidthshort ,  backcolororangeoneven , colorletterlwhite"; }
                            }
                            if (active_at_top == 2)
                            {
                                if ((i - offset) % 2 == 1)
                                { Wachtrij.CssClass = "normalblocknomargin , height18 , padwidthshort ,  backcolorredeven , colorletterlwhite"; }
                                else
                                { Wachtrij.CssClass = "normalblocknomargin , height18 , padwidthshort ,  backcolorredoneven , colorletterlwhite"; }
                            }
                            // A result of 0 runs the browser script autoa with the call id. Any
                            // other result runs krijgen with the phone number and call id. In both
                            // cases the browser runs the script before the postback that raises
                            // link_Click.
                            if (TelFromQStats[i].result == 0)
                            {
                                Wachtrij.Click += new EventHandler(link_Click);
                                querytext = string.Format("autoa(\"{0}\")", TelFromQStats[i].callid);
                                Wachtrij.OnClientClick = querytext;
                            }
                            else
                            {
                                Wachtrij.Click += new EventHandler(link_Click);
                                querytext = string.Format("krijgen(\"{0}\",\"{1}\")", TelFromQStats[i].phone, TelFromQStats[i].callid);
                                Wachtrij.OnClientClick = querytext;
                            }
                            UpdatePanel1.ContentTemplateContainer.Controls.Add(Wachtrij);

                            // Recomputed with the current time and formatted as minutes:seconds,
                            // so 65 seconds shows as "1:05". This text becomes the wait button's
                            // label below.
                            elapsed = (System.DateTime.Now - TelFromQStats[i].starttime).TotalSeconds;
                            querytext = string.Format("{0}:{1:00}", System.Convert.ToInt64(elapsed) / 60, System.Convert.ToInt64(elapsed) % 60);

                            // Calls with result 0 get a blank spacer. Other calls get an arrow
                            // image button, which has no click handler attached; its "pijlr"
                            // prefix is five characters long.
                            if (TelFromQStats[i].result == 0)
                            {
                                Label TijdLabel = new Label();
                                TijdLabel.Text = "";
                                TijdLabel.EnableViewState = false;
                                TijdLabel.CssClass = "leftblock , height18 , width9 , backcolorwhite , colorgreen";
                                UpdatePanel1.ContentTemplateContainer.Controls.Add(TijdLabel);
                            }
                            else
                            {
                                ImageButton Image1 = new ImageButton();
                                Image1.ImageUrl = "images\\Gesprek_aanbieden_500.png";
                                Image1.ID = "pijlr" + System.Convert.ToString(TelFromQStats[i].callid);
                                Image1.EnableViewState = false;
                                Image1.CssClass = "leftblock , height18pic , width9 , backcolorwhite, colorgreen";
                                UpdatePanel1.ContentTemplateContainer.Controls.Add(Image1);
                            }

                            Button Wachttijd2 = new Button();
                            Wachttijd2.ID = "wach" + System.Convert.ToString(TelFromQStats[i].callid);
                            // Must be assigned before querytext is reused below for the click
                            // script.
                            Wachttijd2.Text = querytext;
                            Wachttijd2.EnableViewState = false;
                            if (active_at_top == 0)
                            {
                                if ((i - offset) % 2 == 1)
                                { Wachttijd2.CssClass = "leftblock , height18 , width72 ,  backcoloreven , colorletter"; }
                                else
                                { Wachttijd2.CssClass = "leftblock , height18 , width72 ,  backcoloroneven , colorletter"; }
                            }
                            if (active_at_top == 1)
                            {
                                if ((i - offset) % 2 == 1)
                                { Wachttijd2.CssClass = "leftblock , height18 , width72 ,  backcolororangeeven , colorletterwhite"; }
                                else
                                { Wachttijd2.CssClass = "leftblock , height18 , width72 ,  backcolororangeoneven , colorletterwhite"; }
                            }
                            if (active_at_top == 2)
                            {
                                if ((i - offset) % 2 == 1)
                                { Wachttijd2.CssClass = "leftblock , height18 , width72 ,  backcolorredeven , colorletterwhite"; }
                                else
                                { Wachttijd2.CssClass = "leftblock , height18 , width72 ,  backcolorredoneven , colorletterwhite"; }
                            }
                            if (TelFromQStats[i].result == 0)
                            {
                                Wachttijd2.Click += new EventHandler(link_Click);
                                querytext = string.Format("autoa(\"{0}\")", TelFromQStats[i].callid);
                                Wachttijd2.OnClientClick = querytext;
                            }
                            else
                            {
                                Wachttijd2.Click += new EventHandler(link_Click);
                                querytext = string.Format("krijgen(\"{0}\",\"{1}\")", TelFromQStats[i].phone, TelFromQStats[i].callid);
                                Wachttijd2.OnClientClick = querytext;
                            }
                            UpdatePanel1.ContentTemplateContainer.Controls.Add(Wachttijd2);

                            Label TijdLabel1 = new Label();
                            TijdLabel1.Text = "";
                            TijdLabel1.EnableViewState = false;
                            if (active_at_top == 0)
                            {
                                if ((i - offset) % 2 == 1)
                                { TijdLabel1.CssClass = "normalblock , height18 , padwidthtripleinit ,  backcoloreven , colorletterl"; }
                                else
                                { TijdLabel1.CssClass = "normalblock , height18 , padwidthtripleinit ,  backcoloroneven , colorletterl"; }
                            }
                            if (active_at_top == 1)
                            {
                                if ((i - offset) % 2 == 1)
                                { TijdLabel1.CssClass = "normalblock , height18 , padwidthtripleinit ,  backcolororangeeven , colorletterl"; }
                                else
                                { TijdLabel1.CssClass = "normalblock , height18 , padwidthtripleinit ,  backcolororangeoneven , colorletterl"; }
                            }
                            if (active_at_top == 2)
                            {
                                if ((i - offset) % 2 == 1)
                                { TijdLabel1.CssClass = "normalblock , height18 , padwidthtripleinit ,  backcolorredeven , colorletterl"; }
                                else
                                { TijdLabel1.CssClass = "normalblock , height18 , padwidthtripleinit ,  backcolorredoneven , colorletterl"; }
                            }
                            UpdatePanel1.ContentTemplateContainer.Controls.Add(TijdLabel1);

                            string querytext3 = string.Empty;

                            Button Tijdslabel2 = new Button();
                            Tijdslabel2.ID = "cont" + System.Convert.ToString(TelFromQStats[i].callid);
                            // Caller text: the get_tekst(59) text when both fields are empty,
                            // otherwise the name alone, the number alone, or "name - number".
                            if (TelFromQStats[i].calling.Length == 0 && TelFromQStats[i].callingname.Length == 0)
                            { querytext3 = get_tekst(59); }
                            else
                                if (TelFromQStats[i].calling.Length == 0 && TelFromQStats[i].callingname.Length > 0)
                            { querytext3 = TelFromQStats[i].callingname; }
                            else
                                    if (TelFromQStats[i].calling.Length > 0 && TelFromQStats[i].callingname.Length == 0)
                            { querytext3 = TelFromQStats[i].calling; }
                            else
                            { querytext3 = TelFromQStats[i].callingname + " - " + TelFromQStats[i].calling; }
                            Tijdslabel2.Text = querytext3;
                            // The tooltip repeats the caller text, so the full value can be read
                            // when the button uses the no-wrap style.
                            Tijdslabel2.ToolTip = querytext3;
                            Tijdslabel2.EnableViewState = false;
                            if (active_at_top == 0)
                            {
                                if ((i - offset) % 2 == 1)
                                { Tijdslabel2.CssClass = "normalblocknomargin , height18 , padwidthtriple ,  backcoloreven , colorletterl , nowrapstyle"; }
                                else
                                { Tijdslabel2.CssClass = "normalblocknomargin , height18 , padwidthtriple ,  backcoloroneven , colorletterl , nowrapstyle"; }
                            }
                            if (active_at_top == 1)
                            {
                                if ((i - offset) % 2 == 1)
                                { Tijdslabel2.CssClass = "normalblocknomargin , height18 , padwidthtriple ,  backcolororangeeven , colorletterlwhite , nowrapstyle"; }
                                else
                                { Tijdslabel2.CssClass = "normalblocknomargin , height18 , padwidthtriple ,  backcolororangeoneven , colorletterlwhite , nowrapstyle"; }
                            }
                            if (active_at_top == 2)
                            {
                                if ((i - offset) % 2 == 1)
                                { Tijdslabel2.CssClass = "normalblocknomargin , height18 , padwidthtriple ,  backcolorredeven , colorletterlwhite , nowrapstyle"; }
                                else
                                { Tijdslabel2.CssClass = "normalblocknomargin , height18 , padwidthtriple ,  backcolorredoneven , colorletterlwhite , nowrapstyle"; }
                            }
                            if (TelFromQStats[i].result == 0)
                            {
                                Tijdslabel2.Click += new EventHandler(link_Click);
                                querytext = string.Format("autoa(\"{0}\")", TelFromQStats[i].callid);
                                Tijdslabel2.OnClientClick = querytext;
                            }
                            else
                            {
                                Tijdslabel2.Click += new EventHandler(link_Click);
                                querytext = string.Format("krijgen(\"{0}\",\"{1}\")", TelFromQStats[i].phone, TelFromQStats[i].callid);
                                Tijdslabel2.OnClientClick = querytext;
                            }
                            UpdatePanel1.ContentTemplateContainer.Controls.Add(Tijdslabel2);

                            // The clearing panel ends this row, so the next row's controls start
                            // on a new line.
                            Panel container1 = new Panel();
                            container1.CssClass = "bothblock , height0 , width0";
                            container1.EnableViewState = false;
                            UpdatePanel1.ContentTemplateContainer.Controls.Add(container1);
                        }
                        // When all calls fit, rows − count empty rows are added and both flags are
                        // false. With rows 7, 15 calls and page 1 (offset 7, last 13), the call is
                        // 7 − 1 − 6 = 0 rows with both flags true. On page 2 (offset 14, last 14)
                        // it is 6 rows with only the first flag true.
                        if (!(TelFromQStats.Count > rows))
                        { create_empty_callinfo_rows(rows - TelFromQStats.Count, false, false, TelFromQStats.Count, aftercallmode, aftercalltime, rows); }
                        else
                        {
                            create_empty_callinfo_rows(rows - 1 - (last - offset), (offset > 0) ? true : false, (last < (TelFromQStats.Count - 1)) ? true : false, TelFromQStats.Count, aftercallmode, aftercalltime, rows);
                        }
                    }
                    else
                    {
                        // No calls were returned: the reader is closed and a green row with "-",
                        // the current time and get_tekst(8) is shown, followed by rows − 1 empty
                        // rows.
                        myReader11.Close();
                        Label Wachttijd = new Label();
                        Wachttijd.Text = "-";
                        Wachttijd.EnableViewState = false;
                        Wachttijd.CssClass = "normalblocknomargin , height18pad , width72 , colorwhite , backcolorgreen , colorwhite";
                        UpdatePanel1.ContentTemplateContainer.Controls.Add(Wachttijd);

                        // Minutes and seconds are zero-padded to two digits and the hour is not,
                        // for example "9:05:03".
                        string querytext1 = string.Format("{0}:{1,2:00}:{2,2:00}", nu.Hour, nu.Minute, nu.Second);
                        Label Wachtrij = new Label();
                        Wachtrij.Text = querytext1;
                        Wachtrij.EnableViewState = false;
                        Wachtrij.CssClass = "normalblock , height18pad , width72 , colorwhite , backcolorgreen , colorwhite";
                        UpdatePanel1.ContentTemplateContainer.Controls.Add(Wachtrij);

                        Label Queue = new Label();
                        Queue.Text = get_tekst(8);
                        Queue.EnableViewState = false;
                        Queue.CssClass = "normalblock , height18pad , width234 , colorwhite , backcolorgreen ";
                        UpdatePanel1.ContentTemplateContainer.Controls.Add(Queue);

                        Panel container = new Panel();
                        container.CssClass = "bothblock , height0 , width0";
                        container.EnableViewState = false;
                        UpdatePanel1.ContentTemplateContainer.Controls.Add(container);
                        create_empty_callinfo_rows(rows - 1, false, false, 0, aftercallmode, aftercalltime, rows);
                    }
                }
                finally
                {
                    // Runs even when rendering throws; the exception then continues to the outer
                    // catch.
                    if (cmd != null) cmd.Dispose();
                }
            }
            // In debug mode, Div4 shows the last log text with a timestamp, and UpdatePanel2 is
            // refreshed so the text reaches the browser.
            if (debug) { logstring = System.Convert.ToString(System.DateTime.Now) + " " + logstring; Div4.InnerHtml = logstring; UpdatePanel2.Update(); }

        }
        catch (Exception teller)
        {
            // Controls already added to UpdatePanel1 before the failure stay on the page. Only the
            // error text is added here.
            Div4.InnerHtml = teller.Message + " pos = " + System.Convert.ToString(pos);
            UpdatePanel2.Update();
            string FoutBericht = string.Format("{0} on pos {1}", teller.Message, pos);
            VGglobal.global_log_to_file("user", FoutBericht, 1023, 0);
        }
    }
    
    /// <summary>
    /// Handles a click on a call row's button by asking svg_sp_getcallfromvisiblequeue to give that
    /// call to this agent. The click is raised only when get_visible_queue has recreated a button
    /// with the same ID during the postback.
    /// </summary>
    private void link_Click(object sender, EventArgs e)
    {
        long id = 0;
        string connectionstring = VGglobal.get_registry_generalconnectionstring("user");

        Button o = (Button)sender;
        // The characters after the four-character prefix are the call id; for example, "wach1234"
        // gives 1234.
        id = System.Convert.ToInt64(o.ID.Substring(4));
        try
        {
            id = System.Convert.ToInt64(o.ID.Substring(4));
            using (SqlConnection conn = new SqlConnection(connectionstring))
            {
                conn.Open();
                using (SqlCommand cmd = new SqlCommand("svg_sp_getcallfromvisiblequeue", conn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@username", get_username());
                    cmd.Parameters[0].SqlDbType = SqlDbType.VarChar;
                    cmd.Parameters[0].Size = 256;
                    cmd.Parameters[0].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@callid", id);
                    cmd.Parameters[1].SqlDbType = SqlDbType.Int;
                    cmd.Parameters[1].Direction = ParameterDirection.Input;
                    // Any failure while opening the connection or running the procedure is
                    // swallowed with no log entry, so the page does not change.
                    cmd.ExecuteNonQuery();
                }
            }
        }
            catch (Exception) { }
    }

    private string get_username()
    {
        // Returns the posted agent name as it is, without trimming.
        return HiddenField0A.Text;
    }
    /// <summary>
    /// Looks up the user id for the agent name through the output parameter of
    /// svg_sp_getqueueuserid. It caches the id in HiddenField0D, where get_userid reads it, and
    /// refreshes UpdatePanel4 so the browser keeps the value. It returns -1 on any failure.
    /// </summary>
    private long get_userid_special()
    {
        long result = -1;
        string agentname = HiddenField0A.Text;

        string sqlconnectstr = VGglobal.get_registry_generalconnectionstring("user");
        try
        {
            using (SqlConnection conn = new SqlConnection(sqlconnectstr))
            {
                // get the userid from the name
                VGglobal.global_log_to_file("user", string.Format("svg_sp_getqueueuserid with agentname: {0}", agentname), 4, 4);
                conn.Open();
                using (SqlCommand cmd = new SqlCommand("svg_sp_getqueueuserid", conn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@username", agentname);
                    cmd.Parameters[0].SqlDbType = SqlDbType.VarChar;
                    cmd.Parameters[0].Size = 255;
                    cmd.Parameters[0].Direction = ParameterDirection.Input;
                    // The value is read back from this output parameter after the call; its type
                    // is forced to int.
                    cmd.Parameters.AddWithValue("@userid", "");
                    cmd.Parameters[1].SqlDbType = SqlDbType.Int;
                    cmd.Parameters[1].Direction = ParameterDirection.Output;
                    cmd.ExecuteNonQuery();
                    // A NULL output turns into an empty string. HiddenField0D is then cleared
                    // before the conversion below throws, so the method returns -1 and later
                    // get_userid calls also return -1.
                    string uitv = string.Format("{0}", cmd.Parameters[1].Value);
                    HiddenField0D.Text = uitv;
                    UpdatePanel4.Update();
                    result = System.Convert.ToInt64(uitv);
                }
            }
        }
        catch (Exception error)
        {
            VGglobal.global_log_to_file("user", string.Format("Error in get_userid_special() {0} ", error.Message), 1026, 0);
        }
        return result;
    }

    /// <summary>
    /// Reads the cached id without a database call. An empty field or "0" gives -1, text that is
    /// not a number gives 0, and "42" gives 42. Callers pass this value into SQL, where -1 and 0
    /// match no user.
    /// </summary>
    private long get_userid()
    {
        long result = -1;

        if ((HiddenField0D.Text.Length > 0) && (HiddenField0D.Text != "0"))
        {
            try
            {
                result = System.Convert.ToInt64(HiddenField0D.Text);
                VGglobal.global_log_to_file("user", string.Format("get_userid 2 returning {0}", result), 4, 4);
            }
            catch (Exception error)
            {
                result = 0;
                VGglobal.global_log_to_file("user", string.Format("Error in get_userid 2 {0}", error.Message), 4, 0);
            }
        }
        return result;
    }

    /// <summary>
    /// Runs its work only while Stati1 has no items. Adding the "default 1" item at the end makes
    /// later calls skip everything, as long as the list keeps its items.
    /// </summary>
    private void create_statuspulldown(bool dashboardmode)
    {
        if (Stati1.Items.Count == 0)
        {
            // Outside dashboard mode, the login is registered and the group membership check runs
            // before the list is filled.
            if (!dashboardmode)
            {
                string connectionstring = VGglobal.get_registry_generalconnectionstring("user");
                using (SqlConnection conn = new SqlConnection(connectionstring))
                {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand("svg_sp_registerlogin", conn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@userid", get_userid());
                        cmd.Parameters[0].SqlDbType = SqlDbType.Int;
                        cmd.Parameters[0].Direction = ParameterDirection.Input;
                        cmd.Parameters.AddWithValue("@swyxusername", get_username());
                        cmd.Parameters[1].SqlDbType = SqlDbType.VarChar;
                        cmd.Parameters[1].Size = 50;
                        cmd.Parameters[1].Direction = ParameterDirection.Input;
                        // The client address as the web server sees it, passed as text.
                        cmd.Parameters.AddWithValue("@ipaddress", System.Convert.ToString(Request.ServerVariables["REMOTE_ADDR"]));
                        cmd.Parameters[2].SqlDbType = SqlDbType.VarChar;
                        cmd.Parameters[2].Size = 50;
                        cmd.Parameters[2].Direction = ParameterDirection.Input;
                        cmd.Parameters.AddWithValue("@loginorigin", (int)1);
                        cmd.Parameters[3].SqlDbType = SqlDbType.Int;
                        cmd.Parameters[3].Direction = ParameterDirection.Input;
                        cmd.ExecuteNonQuery();
                    }
                }

                // The user id is narrowed to int for this check, so an id of -1 is passed as -1.
                VGglobal.check_groupmembers_VisualGroups_Status("user", false, 0, -1, -1, -1, System.Convert.ToInt32(get_userid()));
            }
            ListItem agentlist_item = new ListItem();
            agentlist_item.Text = "default 1";
            agentlist_item.Value = "default 1";
            Stati1.Items.Add(agentlist_item);
        }
    }

    // identity check of the agent page: the SwyxIt! client control posts the user name (HiddenField0A), the name of the
    // Swyx server it is logged on to (HiddenField0B) and a checksum over both (HiddenField0C): the sum of the character codes
    // of the lower-case user name followed by the lower-case server name, modulo 100.
    // 0 = the server is the one of this VisualGroups environment (registry swyxserver) and the checksum matches,
    // -1 = another Swyx server, -2 = the checksum does not match (invalid session),
    // -1000 = the environment (database) cannot be reached: nothing is shown, the client retries.
    private long get_sqlenvironment()
    {
        long result = 0;
        long checksum = 0;
        string username = HiddenField0A.Text.Trim();
        string servername = HiddenField0B.Text.Trim();
        try
        {
            // Each character adds its character code. For the user "ab" and server "x", that is 97
            // + 98 + 120 = 315, and 315 % 100 gives 15.
            foreach (char c in (username + servername).ToLowerInvariant())
            {
                checksum = checksum + c;
            }
            checksum = checksum % 100;
            long posted = -1;
            // A posted checksum that is missing or not a number also returns -2.
            if (!long.TryParse(HiddenField0C.Text.Trim(), out posted) || posted != checksum)
            {
                VGglobal.global_log_to_file("user", string.Format("get_sqlenvironment: checksum {0} does not match for user {1} server {2}", HiddenField0C.Text, username, servername), 1027, 0);
                return -2;
            }

            string registered = VGglobal.get_registry_swyxadmin("user").Trim();
            // Names match when they are equal ignoring case, or when their parts before the first
            // dot are equal. This lets "host" match "host.domain".
            if (string.Compare(registered, servername, true) != 0 &&
                string.Compare(registered.Split('.')[0], servername.Split('.')[0], true) != 0)
            {
                VGglobal.global_log_to_file("user", string.Format("get_sqlenvironment: server {0} is not the registered server {1}", servername, registered), 1028, 0);
                return -1;
            }

            // The connection is opened only to check that the database can be reached, and it is
            // closed again right away.
            using (SqlConnection conn = new SqlConnection(VGglobal.get_registry_generalconnectionstring("user")))
            {
                conn.Open();
            }
        }
        catch (Exception error)
        {
            // Any exception inside the try, not only a failed connection, gives -1000.
            VGglobal.global_log_to_file("user", string.Format("Error in get_sqlenvironment() {0} ", error.Message), 1029, 0);
            result = -1000;
        }
        return result;
    }
}
