/*
 * Builds and maintains a user's queue list and client notifications inside UpdatePanel1 of the
 * uservg page. get_queue_details reads the user's queues from svg_sp_getqueuesforusers, pages them
 * by the index held in wheelsum, and adds per queue a colour bar, a name Button (potqueue_{id})
 * and a tick ImageButton (totqueue_{id}). Both controls post back to handlers that call
 * svg_sp_setuserinboundmode with mode 1000 or 1001 and then arm Timer1. create_empty_longrows pads
 * the page to a fixed row count and draws the scroll arrows. get_notifications collects
 * notification, cancellation and category data and registers startup scripts calling client.notify
 * and client.cancelcallids.
 */
using System;
using System.Collections.Generic;
using System.Data;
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
    /// Logs the reason, empties the whole session and redirects the browser to the current URL, so
    /// the page starts again with no session values.
    /// </summary>
    public void refreshpage(int pos, string reason)
    {
        string dum = string.Format("Refreshing page from position {0} reason {1} ", pos, reason);
        // Position 106 is the one caller that is not logged; every other position writes an
        // EXTENSIVE log line with the reason.
        if (pos != 106) VGglobal.global_log_to_file("user", dum, 1045, VGglobal.EXTENSIVE);
        // The session is cleared before the redirect, so the reloaded request starts without any
        // of the previous session values.
        Session.Clear();
        Response.Redirect(Convert.ToString(Request.Url));
    }

    /// <summary>
    /// Reads a session value as a string; if it is missing or empty, refreshpage(0, varname) clears
    /// the session and reloads the page instead of carrying on.
    /// </summary>
    public String getsessionvar(string varname)
    {
        string dummy = string.Empty;
        // Convert.ToString on a null object gives string.Empty, so an absent key and a key holding
        // an empty string both lead to the refresh below.
        dummy = Convert.ToString(Session[varname]);
        if (dummy == string.Empty)
        {
            refreshpage(0, varname);
        }
        return dummy;
    }
    
    /// <summary>
    /// Runs up to three stored procedures on one connection and registers the resulting JavaScript
    /// as startup scripts. Returns true only when svg_sp_getcategoryindication reports exactly one.
    /// Each procedure has its own try block, so a failure in one is logged and the others still
    /// run. The combined script is registered even after errors, using whatever parts were built.
    /// </summary>
    public bool get_notifications()
    {
        string dummy, combinedscript, combinedscript1;
        int numrows;

        // of een web full notificatie moet worden gestuurd
        string scriptString = string.Empty;
        // er zijn aanroepen die de client moet afmelden
        string scriptString1 = string.Empty;
        string connectionstr = VGglobal.get_registry_generalconnectionstring("user");

        bool categoryindication = false;
        bool useclientnotifications = false;

        // The @Sw14 flag passed to svg_sp_getnotifications is set only when the current stylesheet
        // name contains "Sw14".
        if (get_cssfile().IndexOf("Sw14") >= 0)
        {
            useclientnotifications = true;
        }
        long userid = get_userid();

        // This outer catch covers failures to build or open the connection. In that case none of
        // the procedures run, categoryindication stays false, and an empty script block is still
        // registered below.
        try
        {
            using (SqlConnection conn = new SqlConnection(connectionstr))
            {
                conn.Open();
                try
                {
                    // with javascripts messages via a combinedscript
                    using (SqlCommand comma = new SqlCommand("svg_sp_getnotifications", conn))
                    {
                        comma.CommandType = CommandType.StoredProcedure;

                        comma.Parameters.AddWithValue("@userid", userid);
                        comma.Parameters[0].SqlDbType = SqlDbType.Int;
                        comma.Parameters[0].Direction = ParameterDirection.Input;

                        comma.Parameters.AddWithValue("@Sw14", useclientnotifications ? 1 : 0);
                        comma.Parameters[1].SqlDbType = SqlDbType.Bit;
                        comma.Parameters[1].Direction = ParameterDirection.Input;

                        // @info is an output parameter of up to 4096 characters. The empty string
                        // only seeds AddWithValue and is replaced by the procedure's value.
                        comma.Parameters.AddWithValue("@info", "");
                        comma.Parameters[2].SqlDbType = SqlDbType.VarChar;
                        comma.Parameters[2].Size = 4096;
                        comma.Parameters[2].Direction = ParameterDirection.Output;

                        comma.ExecuteNonQuery();

                        dummy = comma.Parameters[2].Value.ToString();
                        // The returned text is JavaScript-string-encoded before it goes inside the
                        // single-quoted client.notify argument. If this procedure fails,
                        // scriptString stays empty and no notify call is emitted.
                        scriptString = string.Format("client.notify('{0}');", HttpUtility.JavaScriptStringEncode(dummy));
                    }
                }
                catch (Exception eerst)
                {
                    dummy = string.Format("Error in svg_sp_getnotifications {0}", eerst.Message);
                    VGglobal.global_log_to_file("user", dummy, 1042, VGglobal.DEBUG);
                }
                try
                {
                    // met aanroepen die moeten worden afgemeld
                    using (SqlCommand comma1 = new SqlCommand("svg_sp_getcancellations", conn))
                    {
                        comma1.CommandType = CommandType.StoredProcedure;

                        comma1.Parameters.AddWithValue("@userid", userid);
                        comma1.Parameters[0].SqlDbType = SqlDbType.Int;
                        comma1.Parameters[0].Direction = ParameterDirection.Input;

                        comma1.Parameters.AddWithValue("@info", "");
                        comma1.Parameters[1].SqlDbType = SqlDbType.VarChar;
                        comma1.Parameters[1].Size = 4096;
                        comma1.Parameters[1].Direction = ParameterDirection.Output;

                        // @count is seeded with a string but retyped to Int as an output
                        // parameter. If the procedure leaves it NULL, DBNull's ToString gives "",
                        // Convert.ToInt32 throws, and the catch below logs it.
                        comma1.Parameters.AddWithValue("@count", "");
                        comma1.Parameters[2].SqlDbType = SqlDbType.Int;
                        comma1.Parameters[2].Direction = ParameterDirection.Output;


                        comma1.ExecuteNonQuery();

                        dummy = comma1.Parameters[1].Value.ToString();
                        numrows = Convert.ToInt32(comma1.Parameters[2].Value.ToString());
                        // The cancellation call is only built when the procedure reports at least
                        // one row. The ids string is inserted as returned into the
                        // client.cancelcallids argument.
                        if (numrows > 0)
                        {
                            combinedscript = string.Format("client.cancelcallids('{0}');", dummy);
                            scriptString1 = combinedscript;
                            combinedscript1 = string.Format("<script language=\"'javascript'\">client.cancelcallids('{0}');</script>", dummy);
                            VGglobal.global_log_to_file("user", combinedscript1, 553, VGglobal.EXTENSIVE);
                            // The cancellation script is registered here under the key
                            // "cancelScript". The same call is also kept in scriptString1, so it
                            // appears again in the combined "clientScript" block below.
                            ScriptManager.RegisterStartupScript(this.Page, typeof(string), "cancelScript", combinedscript1, false);
                        }
                    }
                }
                catch (Exception tweede)
                {
                    dummy = string.Format("Error in svg_sp_getcancellations {0}", tweede.Message);
                    VGglobal.global_log_to_file("user", dummy, 1043, VGglobal.DEBUG);
                }
                // The category indication is only queried when client user call logging is
                // switched off; otherwise the method returns false.
                if (!VGglobal.get_clientusercalllogging())
                {
                    try
                    {
                        using (SqlCommand comma1 = new SqlCommand("svg_sp_getcategoryindication", conn))
                        {
                            comma1.CommandType = CommandType.StoredProcedure;

                            comma1.Parameters.AddWithValue("@userid", userid);
                            comma1.Parameters[0].SqlDbType = SqlDbType.Int;
                            comma1.Parameters[0].Direction = ParameterDirection.Input;

                            comma1.Parameters.AddWithValue("@count", "");
                            comma1.Parameters[1].SqlDbType = SqlDbType.Int;
                            comma1.Parameters[1].Direction = ParameterDirection.Output;

                            comma1.ExecuteNonQuery();

                            // Only a count of exactly 1 sets the indication. Zero, or any value
                            // above one, leaves it false.
                            numrows = Convert.ToInt32(comma1.Parameters[1].Value.ToString());
                            if (numrows == 1)
                            {
                                categoryindication = true;
                            }
                        }
                    }
                    catch (Exception tweede)
                    {
                        dummy = string.Format("Error in svg_sp_getcategoryindication {0}", tweede.Message);
                        VGglobal.global_log_to_file("user", dummy, 1043, VGglobal.DEBUG);
                    }
                }
            }
        }
        catch (Exception eerst)
        {
            dummy = string.Format("Global error in svg_sp_getnotifications {0}", eerst.Message);
            VGglobal.global_log_to_file("user", dummy, 1042, VGglobal.DEBUG);
        }
        try
        {
            // Joins the notify call and the cancellation call into one script element. Either part
            // may be empty, for example when its procedure failed or returned no cancellations.
            combinedscript = string.Format("<script language=\"'javascript'\">{0}{1}</script>", scriptString, scriptString1);
            ScriptManager.RegisterStartupScript(this.Page, typeof(string), "clientScript", combinedscript, false);
        }
        catch (Exception gg)
        {
            dummy = string.Format("Error in combined svg_sp_getcancellations {0}", gg.Message);
            VGglobal.global_log_to_file("user", dummy, 1044, VGglobal.DEBUG);
        }
        return categoryindication;
    }
    
    /// <summary>
    /// Click handler for a tick ImageButton named totqueue_{id}. It reads the current tick image to
    /// choose the new inbound mode, stores it for the user and queue, and then arms Timer1.
    /// </summary>
    void update_queue_visible(object sender, EventArgs e)
    {
        // the users actions brought us to this point
        // the inboundmode might have changed
        // the queupname can be retrieved from the sender 

        string dummy;
        int rowid = 0;
        long userid = get_userid();
        int inboundmode = 0;
        string connectionstr = VGglobal.get_registry_generalconnectionstring("user");

        // First look if we have to enable or disable a queue
        ImageButton tocall = (ImageButton)sender;
        // The mode is the inverse of the current image. An unticked image gives 1000 and a ticked
        // one gives 1001. get_queue_details treats an even mode value as visible and an odd one as
        // hidden, so the click flips the queue's state.
        if (tocall.ImageUrl == "images\\Vink_UIT_500.png")
        {
            inboundmode = 1000;
        }
        else
        {
            inboundmode = 1001;
        }
        try
        {
            // "totqueue_" is nine characters, so Substring(9) is the queue id. For example,
            // "totqueue_42" gives 42, and the header toggle "totqueue_0" gives 0. A non-numeric
            // suffix throws, and the catch logs it without calling the procedure.
            if (tocall.ID.Length > 9) rowid = Convert.ToInt32(tocall.ID.Substring(9));
            dummy = string.Format("update_queue_visible svg_sp_setuserinboundmode userid {0}  queuenameid {1} inboundmode {2}", userid, rowid, inboundmode);
            VGglobal.global_log_to_file("user", dummy, 1023, VGglobal.EXTENSIVE);

            using (SqlConnection conn = new SqlConnection(connectionstr))
            {
                conn.Open();

                using (SqlCommand comma = new SqlCommand("svg_sp_setuserinboundmode", conn))
                {
                    comma.CommandType = CommandType.StoredProcedure;

                    comma.Parameters.AddWithValue("@userid", userid);
                    comma.Parameters[0].SqlDbType = SqlDbType.Int;
                    comma.Parameters[0].Direction = ParameterDirection.Input;

                    comma.Parameters.AddWithValue("@queuenameid", rowid);
                    comma.Parameters[1].SqlDbType = SqlDbType.Int;
                    comma.Parameters[1].Direction = ParameterDirection.Input;

                    comma.Parameters.AddWithValue("@inboundmode", inboundmode);
                    comma.Parameters[2].SqlDbType = SqlDbType.Int;
                    comma.Parameters[2].Direction = ParameterDirection.Input;

                    comma.ExecuteNonQuery();
                }
            }
        }
        catch (Exception e1)
        {
            VGglobal.global_log_to_file("user", e1.Message, 1056, VGglobal.DEBUG);
        }

        // Timer1 is set to 100 ms and enabled whether or not the update succeeded.
        Timer1.Interval = 100;
        Timer1.Enabled = true;

    }

    /// <summary>
    /// Rebuilds the queue list inside UpdatePanel1. It adds a header row, then one row for each
    /// queue on the current page, then filler rows and scroll arrows from create_empty_longrows.
    /// Page size comes from get_urlrows, and the page index is kept in wheelsum. Any exception is
    /// logged, and UpdatePanel1.Update still runs with whatever controls were already added.
    /// </summary>
    public void get_queue_details()
    {
        string dummy;
        System.Drawing.Color dev_color;
        int i, l, d;
        bool visi = true; // if all is visible... main button becomes approved

        string connectionstr = VGglobal.get_registry_generalconnectionstring("user");

        int urlrows = 7;
        try
        {
            urlrows = get_urlrows();
        }
        catch (Exception dag)
        {
            urlrows = 7;
        }
        // The page size falls back to 7 when get_urlrows throws or returns less than 5. For
        // example, a result of 4 becomes 7.
        if (urlrows < 5) urlrows = 7;

        int tonr = 0;
        int fromnr = urlrows - 1;
        dummy = "Start routine server:";
        try
        {
            SqlDataReader sdr;
            List<SCREENQUEUE> dummylist = new List<SCREENQUEUE>();
            Label maincol;
            Button toppanel;
            ImageButton maintog;
            Panel toplineone;
            Panel botlineone;
            Panel botline;
            string dcss;

            using (SqlConnection conn = new SqlConnection(connectionstr))
            {
                conn.Open();

                using (SqlCommand comma = new SqlCommand("svg_sp_getqueuesforusers", conn))
                {
                    comma.CommandType = CommandType.StoredProcedure;

                    comma.Parameters.AddWithValue("@userid", get_userid());
                    comma.Parameters[0].SqlDbType = SqlDbType.Int;
                    comma.Parameters[0].Direction = ParameterDirection.Input;

                    sdr = comma.ExecuteReader();

                    // The reader is advanced once before the loop, and the do-while then visits
                    // every row. The counter i skips the first row returned, so only rows after it
                    // become SCREENQUEUE entries.
                    if (sdr.Read())
                    {
                        dummylist.Clear();
                        dummy = string.Empty;
                        i = 0;
                        do
                        {
                            if (i > 0)
                            {
                                // lees alle fields uit het profile
                                SCREENQUEUE workrec = new SCREENQUEUE();

                                if (sdr.IsDBNull(0))
                                {
                                    workrec.campaignid = 0;
                                }
                                else
                                {
                                    workrec.campaignid = sdr.GetInt32(0);
                                }
                                if (sdr.IsDBNull(1))
                                {
                                    workrec.campaignname = string.Empty;
                                }
                                else
                                {
                                    workrec.campaignname = sdr.GetString(1);
                                }
                                // Column 2 holds the inbound mode. NULL or an odd value, such as
                                // 1001, marks the queue hidden; an even value, such as 1000, marks
                                // it visible. Any hidden queue also clears visi, so the header
                                // toggle shows unticked.
                                if (sdr.IsDBNull(2))
                                {
                                    workrec.visible = false;
                                    visi = false;
                                }
                                else
                                {
                                    if ((sdr.GetInt32(2) % 2) == 1)
                                    {
                                        workrec.visible = false;
                                        visi = false;
                                    }
                                    else
                                    {
                                        workrec.visible = true;
                                    }
                                }
                                // Column 12 is a packed colour that is decoded later when the rows
                                // are drawn. NULL becomes 0.
                                if (sdr.IsDBNull(12))
                                {
                                    workrec.rgbcolor = 0;
                                }
                                else
                                {
                                    workrec.rgbcolor = sdr.GetInt32(12);
                                }
                                dummylist.Add(workrec);
                            }
                            i++;
                        }
                        while (sdr.Read());
                    }
                }
            }
            // The header row uses id 0 for both controls. Its button and toggle post back to the
            // same handlers as the queue rows, which therefore send queuenameid 0.
            maincol = new Label();
            maincol.Text = "";
            maincol.EnableViewState = false;
            maincol.CssClass = "leftblock , colorwhitel , height18 , padwidthtotalinit , backcolordarkgreen";
            UpdatePanel1.ContentTemplateContainer.Controls.Add(maincol);

            toppanel = new Button();
            toppanel.Text = get_tekst(23);
            toppanel.ID = "potqueue_" + Convert.ToString("0");
            toppanel.EnableViewState = false;
            toppanel.CssClass = "leftblock , colorwhitel , height18 , padwidthtotal , backcolordarkgreen";
            toppanel.Click += new EventHandler(update_queue_visible_button);
            UpdatePanel1.ContentTemplateContainer.Controls.Add(toppanel);

            // The header toggle is ticked only when no queue read above was hidden or NULL. An
            // empty list also leaves it ticked.
            maintog = new ImageButton();
            if (visi == false)
            {
                maintog.ImageUrl = "images\\Vink_UIT_500.png";
            }
            else
            {
                maintog.ImageUrl = "images\\Vink_AAN_500.png";
            }
            maintog.CssClass = "leftblock , colorwhitel , height18 , padwidthtotalvinkje , backcolordarkgreen";
            maintog.ID = "totqueue_" + Convert.ToString("0");
            maintog.Click += new ImageClickEventHandler(update_queue_visible);
            UpdatePanel1.ContentTemplateContainer.Controls.Add(maintog);

            // Panels with class bothblock and zero size are added after each row to separate it
            // from the next. Their placement in the control sequence sets the layout.
            toplineone = new Panel();
            toplineone.CssClass = "bothblock , height0 , width0";
            toplineone.EnableViewState = false;
            UpdatePanel1.ContentTemplateContainer.Controls.Add(toplineone);

            botlineone = new Panel();
            botlineone.CssClass = "normalblock , height9 , width72, backcolorredeven ";
            botlineone.EnableViewState = false;
            UpdatePanel1.ContentTemplateContainer.Controls.Add(botlineone);

            botline = new Panel();
            botline.CssClass = "bothblock , height0 , width0";
            botline.EnableViewState = false;
            UpdatePanel1.ContentTemplateContainer.Controls.Add(botline);

            tonr = 0;
            // tonr and fromnr are the first and last list indexes to draw, both inclusive. By
            // default they cover the first page. An empty list gives fromnr = -1, so the row loop
            // does not run.
            if (dummylist.Count > urlrows) fromnr = urlrows - 1; else fromnr = dummylist.Count - 1;

            l = dummylist.Count;
            // With no more queues than fit on one page, the stored page index is cleared so the
            // list opens on its first page.
            if (l <= urlrows)
            {
                wheelsum.Text = "";
            }
            else
            {
                // wheelsum holds a zero-based page index. When it is empty, or its text is not a
                // number (the exception is swallowed), the first page is shown.
                if (wheelsum.Text.Length > 0)
                {
                    try
                    {
                        d = Convert.ToInt32(wheelsum.Text);
                        // If the requested page starts beyond the list, the last page is used
                        // instead. For example, with urlrows 7 and 17 queues, page 3 fails 17 <
                        // 21, so d becomes 16/7 = 2, wheelsum becomes "2", and rows 14 to 16 are
                        // shown.
                        if (l < d * urlrows)
                        {
                            d = (l - 1) / urlrows;
                            wheelsum.Text = Convert.ToString(d);
                            tonr = d * urlrows;
                            fromnr = dummylist.Count - 1;
                        }
                        else
                        {
                            // In range, the page starts at d*urlrows and is clamped to the last
                            // element. With 17 queues, page 2 gives tonr 14 and fromnr 20, which
                            // is clamped to 16.
                            tonr = d * urlrows;
                            fromnr = tonr + urlrows - 1;
                            if (fromnr >= dummylist.Count)
                            {
                                fromnr = dummylist.Count - 1;
                            }
                        }
                    }
                    catch (Exception gg)
                    {
                    }
                }
            }
            dcss = get_cssfile();
            for (i = tonr; i <= fromnr; i++)
            {
                // The packed value is split as R*1000000 + G*1000 + B. For example, 255128000
                // gives 255, 128 and 0. get_correct_color also receives the stylesheet. When
                // check_rgb rejects the value, the row is drawn black.
                if (check_rgb(dummylist[i].rgbcolor))
                {
                    dev_color = VGglobal.get_correct_color(dummylist[i].rgbcolor / 1000000, (dummylist[i].rgbcolor % 1000000) / 1000, dummylist[i].rgbcolor % 1000, dcss);
                }
                else
                {
                    dev_color = System.Drawing.Color.FromArgb(0, 0, 0);
                }
                maincol = new Label();
                maincol.Text = "";
                maincol.EnableViewState = false;
                maincol.CssClass = "leftblock , colorwhitel , height18 , padwidthtotalinit ";
                maincol.BackColor = dev_color;
                UpdatePanel1.ContentTemplateContainer.Controls.Add(maincol);

                // The name button and the tick image share the suffix {campaignid}.
                // update_queue_visible_button depends on this to find the matching totqueue_ image
                // from a potqueue_ button.
                toppanel = new Button();
                toppanel.Text = dummylist[i].campaignname;
                toppanel.ID = "potqueue_" + Convert.ToString(dummylist[i].campaignid);
                toppanel.EnableViewState = false;
                toppanel.CssClass = "leftblock , colorwhitel , height18 , padwidthtotal";
                toppanel.BackColor = dev_color;
                toppanel.Click += new EventHandler(update_queue_visible_button);
                UpdatePanel1.ContentTemplateContainer.Controls.Add(toppanel);

                // A visible queue shows the ticked image. The click handlers choose the new mode
                // by comparing against the unticked image path, so these paths must stay identical
                // there.
                maintog = new ImageButton();
                if (dummylist[i].visible)
                {
                    maintog.ImageUrl = "images\\Vink_AAN_500.png";
                }
                else
                {
                    maintog.ImageUrl = "images\\Vink_UIT_500.png";
                }
                maintog.ID = "totqueue_" + Convert.ToString(dummylist[i].campaignid);
                maintog.CssClass = "leftblock , colorwhitel , height18 , padwidthtotalvinkje";
                maintog.BackColor = dev_color;
                maintog.Click += new ImageClickEventHandler(update_queue_visible);
                UpdatePanel1.ContentTemplateContainer.Controls.Add(maintog);

                toplineone = new Panel();
                toplineone.CssClass = "bothblock , height0 , width0";
                toplineone.EnableViewState = false;
                UpdatePanel1.ContentTemplateContainer.Controls.Add(toplineone);
            }
            // A short list is padded with urlrows - count empty rows, and no scrolling is offered.
            if (dummylist.Count <= urlrows)
            {
                create_empty_longrows(urlrows - dummylist.Count, false, false, -1, true, urlrows);

            }
            else
            {
                // A longer list shows one row fewer than urlrows. With 17 queues on page 2 (rows
                // 14 to 16) this gives 6 - 2 = 4 filler rows. scrollup is set because tonr > 0,
                // and scrolldown is not, because 16 is the last index.
                create_empty_longrows((urlrows - 1) - (fromnr - tonr), tonr > 0, fromnr < dummylist.Count - 1, -1, true, urlrows);
            }

        }
        catch (Exception er)
        {
            VGglobal.global_log_to_file("user", string.Format("error in showing queuedetails: {0}", er.Message), 806, VGglobal.DEBUG);
        }

        // Runs after the catch as well, so a partly built list is still sent to the browser.
        UpdatePanel1.Update();

    }


    /// <summary>
    /// Click handler for a name button potqueue_{id}. It toggles the same queue as the tick image
    /// by finding the image's state through the shared id suffix.
    /// </summary>
    private void update_queue_visible_button(object sender, EventArgs e)
    {
        // the users actions brought us to this point
        // the inboundmode might have changed
        // the queupname can be retrieved from the sender 

        string dummy;
        int rowid = 0;
        int inboundmode = 0;
        string connectionstr = VGglobal.get_registry_generalconnectionstring("user");
        string c3;

        // First look if we have to enable or disable a queue
        Button tocall = (Button)sender;
        // The button's nine-character prefix is swapped for "totqueue_". A control with that id
        // must exist, which get_queue_details creates for every listed queue and for the header
        // (id 0).
        c3 = "totqueue_" + tocall.ID.Substring(9);
        ImageButton toqueue = (ImageButton)this.Page.FindControl(c3);

        // Uses the same mapping as the tick handler: unticked gives 1000 and ticked gives 1001, so
        // pressing the name or the tick has the same effect.
        if (toqueue.ImageUrl == "images\\Vink_UIT_500.png")
        {
            inboundmode = 1000;
        }
        else
        {
            inboundmode = 1001;
        }
        try
        {
            // Parses the id from the button's own suffix. "potqueue_" is also nine characters, so
            // "potqueue_42" gives 42.
            if (tocall.ID.Length > 9) rowid = Convert.ToInt32(tocall.ID.Substring(9));
            dummy = string.Format("Update queuevisible buttonfor queueid {0} to {1}.", rowid, inboundmode);
            VGglobal.global_log_to_file("user", dummy, 44, VGglobal.EXTENSIVE);

            using (SqlConnection conn = new SqlConnection(connectionstr))
            {
                conn.Open();

                using (SqlCommand comma = new SqlCommand("svg_sp_setuserinboundmode", conn))
                {
                    comma.CommandType = CommandType.StoredProcedure;

                    comma.Parameters.AddWithValue("@userid", get_userid());
                    comma.Parameters[0].SqlDbType = SqlDbType.Int;
                    comma.Parameters[0].Direction = ParameterDirection.Input;

                    comma.Parameters.AddWithValue("@queuenameid", rowid);
                    comma.Parameters[1].SqlDbType = SqlDbType.Int;
                    comma.Parameters[1].Direction = ParameterDirection.Input;

                    comma.Parameters.AddWithValue("@inboundmode", inboundmode);
                    comma.Parameters[2].SqlDbType = SqlDbType.Int;
                    comma.Parameters[2].Direction = ParameterDirection.Input;

                    comma.ExecuteNonQuery();
                }
            }
        }
        catch (Exception e1)
        {
            VGglobal.global_log_to_file("user", e1.Message, 1057, VGglobal.DEBUG);
        }

        // Timer1 is armed after every click, including a failed update, in the same way as the
        // tick handler.
        Timer1.Interval = 100;
        Timer1.Enabled = true;
    }

    /// <summary>
    /// Appends numrows striped filler rows, a 3-pixel scroll-state bar and, when showarrows is set,
    /// an up arrow, an item-number label and a down arrow. It also records the scroll state in
    /// wheelenable. rowcount is the page size, so the filler rows are numbered as the last rows of
    /// the page.
    /// </summary>
    public void create_empty_longrows(int numrows, bool scrollup, bool scrolldown, long itemnumber, bool showarrows, int rowcount)
    {
        int i;
        Label dummylbl;
        Panel dummypanel;
        Label dummylblten;
        Label dummylbltwenty;
        string upurl;
        string downurl;
        if (numrows > 0)
        {
            // The filler rows take the positions rowcount+1-numrows to rowcount. With rowcount 7
            // and numrows 4, i runs from 4 to 7, and rows 4 and 6 get the even stripe. The
            // striping therefore follows the row's position on the page, not the number of filler
            // rows.
            for (i = rowcount + 1 - numrows; i <= rowcount; i++)
            {
                dummylbl = new Label();
                dummylbl.Text = "";
                dummylbl.EnableViewState = false;
                if (i % 2 == 0)
                {
                    dummylbl.CssClass = "leftblock , height18 , width396 , colorwhite , backcoloreven , colorwhitel";
                }
                else
                {
                    dummylbl.CssClass = "leftblock , height18 , width396 , colorwhite , backcoloroneven , colorwhitel";
                }
                UpdatePanel1.ContentTemplateContainer.Controls.Add(dummylbl);

                dummypanel = new Panel();
                dummypanel.CssClass = "bothblock , height0 , width0";
                dummypanel.EnableViewState = false;
                UpdatePanel1.ContentTemplateContainer.Controls.Add(dummypanel);
            }
        }
        dummylbl = new Label();
        dummylbl.Text = "";
        dummylbl.EnableViewState = false;
        // scrolldown takes priority: when both directions are possible, the bar uses the
        // scrolldown class. Only when scrolling up alone is possible does it get noscrolldown.
        if (!scrollup && !scrolldown)
        {
            dummylbl.CssClass = "leftblock , height3 , width396 ,  backcolornoscroll , colorwhitel";
        }
        else if (scrolldown)
        {
            dummylbl.CssClass = "leftblock , height3 , width396 ,  backcolorscrolldown , colorwhitel";
        }
        else
        {
            dummylbl.CssClass = "leftblock , height3 , width396 ,  backcolornoscrolldown , colorwhitel";
        }
        UpdatePanel1.ContentTemplateContainer.Controls.Add(dummylbl);

        dummypanel = new Panel();
        dummypanel.CssClass = "bothblock , height0 , width0";
        dummypanel.EnableViewState = false;
        UpdatePanel1.ContentTemplateContainer.Controls.Add(dummypanel);

        // aan de rechterkant
        if (showarrows == false) return;
        // An itemnumber below 10 selects the arrow classes, and 10 or more selects arrowdn. The
        // value -1 used by get_queue_details selects arrow and shows an empty number label.
        dummylblten = new Label();
        dummylblten.Text = "";
        dummylblten.EnableViewState = false;
        if (itemnumber < 10)
        {
            dummylblten.CssClass = "leftblock , height6 , arrow0 , colorwhite , backcolorwhite , colorwhitel";
        }
        else
        {
            dummylblten.CssClass = "leftblock , height6 , arrowdn0 , colorwhite , backcolorwhite , colorwhitel";
        }
        UpdatePanel1.ContentTemplateContainer.Controls.Add(dummylblten);

        // When neither direction is possible, both arrows use the neutral images. Otherwise each
        // arrow is shown on or off according to its own flag.
        if (!scrollup && !scrolldown)
        {
            upurl = "images\\Omhoog_NEUTRAAL_500.png";
            downurl = "images\\Omlaag_NEUTRAAL_500.png";
        }
        else
        {
            upurl = scrollup ? "images\\Omhoog_AAN_500.png" : "images\\Omhoog_UIT_500.png";
            downurl = scrolldown ? "images\\Omlaag_AAN_500.png" : "images\\Omlaag_UIT_500.png";
        }

        // A direction that cannot scroll gets a plain Image, which does not post back. Only a
        // scrollable direction gets a clickable ImageButton.
        if (scrollup == false)
        {
            Image upimage = new Image();
            upimage.ImageUrl = upurl;
            if (itemnumber < 10)
            {
                upimage.CssClass = "normalblocknomargin , height8 , arrow1 , colorwhite , backcolorwhite , colorwhite";
            }
            else
            {
                upimage.CssClass = "normalblocknomargin , height8 , arrowdn1 , colorwhite , backcolorwhite , colorwhite";
            }
            UpdatePanel1.ContentTemplateContainer.Controls.Add(upimage);
        }
        else
        {
            ImageButton upbutton = new ImageButton();
            upbutton.ID = "omhoog";
            upbutton.ImageUrl = upurl;
            if (itemnumber < 10)
            {
                upbutton.CssClass = "normalblocknomargin , height8 , arrow1 , colorwhite , backcolorwhite , colorwhite";
            }
            else
            {
                upbutton.CssClass = "normalblocknomargin , height8 , arrowdn1 , colorwhite , backcolorwhite , colorwhite";
            }
            // The client function's return value is returned from onclick, so it decides whether
            // the ImageButton's own postback goes ahead. Up passes 1 and down passes 2.
            upbutton.Attributes.Add("onclick", "return scrollfunc(1);");
            UpdatePanel1.ContentTemplateContainer.Controls.Add(upbutton);
        }

        dummylbltwenty = new Label();
        // The number label shows itemnumber only when it is zero or more.
        if (itemnumber >= 0)
        {
            dummylbltwenty.Text = Convert.ToString(itemnumber);
        }
        else
        {
            dummylbltwenty.Text = "";
        }
        dummylbltwenty.EnableViewState = false;
        if (itemnumber < 10)
        {
            dummylbltwenty.CssClass = "normalblocknomargin , height18 , arrow2 ,  backcolorwhite , colorletter";
        }
        else
        {
            dummylbltwenty.CssClass = "normalblocknomargin , height18 , arrowdn2 ,  backcolorwhite , colorletter";
        }
        UpdatePanel1.ContentTemplateContainer.Controls.Add(dummylbltwenty);

        if (scrolldown == false)
        {
            Image downimage = new Image();
            downimage.ImageUrl = downurl;
            if (itemnumber < 10)
            {
                downimage.CssClass = "normalblocknomargin , height8 , arrow3 , colorwhite , backcolorwhite , colorwhite";
            }
            else
            {
                downimage.CssClass = "normalblocknomargin , height8 , arrowdn3 , colorwhite , backcolorwhite , colorwhite";
            }
            UpdatePanel1.ContentTemplateContainer.Controls.Add(downimage);
        }
        else
        {
            ImageButton downbutton = new ImageButton();
            downbutton.ID = "omlaag";
            downbutton.ImageUrl = downurl;
            if (itemnumber < 10)
            {
                downbutton.CssClass = "normalblocknomargin , height8 , arrow3 , colorwhite , backcolorwhite , colorwhite";
            }
            else
            {
                downbutton.CssClass = "normalblocknomargin , height8 , arrowdn3 , colorwhite , backcolorwhite , colorwhite";
            }
            downbutton.Attributes.Add("onclick", "return scrollfunc(2);");
            UpdatePanel1.ContentTemplateContainer.Controls.Add(downbutton);
        }

        // wheelenable records the scroll state: "1" for up only, "2" for down only and "3" for
        // both. When neither is possible, none of these branches run and the previous text is
        // kept.
        if ((scrollup == true) && (scrolldown == false))
        {
            wheelenable.Text = "1";
        }
        if ((scrollup == false) && (scrolldown == true))
        {
            wheelenable.Text = "2";
        }
        if ((scrollup == true) && (scrolldown == true))
        {
            wheelenable.Text = "3";
        }
    }
}
