/*
 * Builds and handles the visual-priority picker on the user page. One method reads the user's
 * queues through a stored procedure and adds up to ten numbered priority rows to UpdatePanel1 for
 * the queue id held in subfuncinfo; the rows are paged by wheelsum1 and sized by urlrows. Each row
 * has a button and a check image, both wired to handlers. The handlers take the priority from the
 * clicked control's ID, save it with a second stored procedure, trim HiddenFieldfunction and arm
 * Timer1. The remaining members are small helpers: counting a user's priority-zero queue
 * memberships, page methods for client logging, stylesheet choice kept in session, and logout.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.Configuration;
using System.Web.UI.WebControls.WebParts;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Security.Principal;

public partial class uservg : System.Web.UI.Page
{
    public bool debug = false;

    #region oude code
    /// <summary>
    /// Adds the priority rows for the current queue to UpdatePanel1 as dynamic controls with view
    /// state off. Any exception, such as non-numeric text in subfuncinfo, is caught by the outer
    /// catch without logging, leaving whatever controls were already added.
    /// </summary>
    private void create_visualpriority()
    {
        int i = 0;
        int found = -1;
        // These start at 1, 2 and 3 and are overwritten only from the first result row, with a
        // NULL column giving 0.
        long queuenameidlogin = (long)1;
        long agentlogin = (long)2;
        long activelogin = (long)3;

        SqlDataReader sqlReader;
        int dowheelsum1 = 0;
        int pagenrsum = 0;
        int maxpages;
        int activecampaignid;

        String sqlConnectString = VGglobal.get_registry_generalconnectionstring("user");
        // Rows per page start at 7 and fall back to 7 when get_urlrows throws or returns less than
        // 5, so the page size is always at least 5.
        int urlrowscolcount = 7;
        try
        {
            urlrowscolcount = get_urlrows();
        }
        catch (Exception ex)
        {
            urlrowscolcount = 7;
        }

        if (urlrowscolcount < 5)
        {
            urlrowscolcount = 7;
        }
        try
        {
            #region fill campaign array
            // Collects every result row after the first, in reader order.
            List<FULLCRITERIA> interstrings = new List<FULLCRITERIA>();
            using (SqlConnection sqlCon = new SqlConnection(sqlConnectString))
            {
                sqlCon.Open();
                using (SqlCommand sqlcmd = new SqlCommand("svg_sp_getqueuesforusers", sqlCon))
                {
                    sqlcmd.CommandType = CommandType.StoredProcedure;
                    // The user id is sent as an Int input parameter.
                    sqlcmd.Parameters.AddWithValue("@userid", get_userid());
                    sqlcmd.Parameters[0].SqlDbType = System.Data.SqlDbType.Int;
                    sqlcmd.Parameters[0].Direction = System.Data.ParameterDirection.Input;
                    sqlReader = sqlcmd.ExecuteReader();
                    // The first Read doubles as the empty check. The do-while then handles each
                    // row, and i == 0 sends the first row to the three login values instead of the
                    // list.
                    if (sqlReader.Read())
                    {
                        do
                        {
                            if (i == 0)
                            {
                                if (sqlReader.IsDBNull(0))
                                {
                                    queuenameidlogin = 0;
                                }
                                else
                                {
                                    queuenameidlogin = sqlReader.GetInt32(0);
                                }

                                if (sqlReader.IsDBNull(2))
                                {
                                    agentlogin = 0;
                                }
                                else
                                {
                                    agentlogin = sqlReader.GetInt32(2);
                                }

                                if (sqlReader.IsDBNull(3))
                                {
                                    activelogin = 0;
                                }
                                else
                                {
                                    activelogin = sqlReader.GetInt32(3);
                                }
                            }
                            else
                            {
                                FULLCRITERIA actual;
                                actual = new FULLCRITERIA();
                                if (sqlReader.IsDBNull(0))
                                {
                                    actual.campaignid = 0;
                                }
                                else
                                {
                                    actual.campaignid = sqlReader.GetInt32(0);
                                }

                                if (sqlReader.IsDBNull(1))
                                {
                                    actual.campaignname = string.Empty;
                                }
                                else
                                {
                                    actual.campaignname = sqlReader.GetString(1);
                                }
                                // Visual priority comes from column 15 and defaults to 5 when that
                                // column is NULL.
                                if (sqlReader.IsDBNull(15))
                                {
                                    actual.visualpriority = 5;
                                }
                                else
                                {
                                    actual.visualpriority = sqlReader.GetInt32(15);
                                }
                                interstrings.Add(actual);
                            }
                            i++;
                        } while (sqlReader.Read());
                    }
                    sqlReader.Close();
                }
                #endregion
                #region on current queue
                pagenrsum = 0;
                found = -1;
                // An id of 0 is its own case below: it gets a fixed header text and leaves visprio
                // at -1.
                activecampaignid = System.Convert.ToInt32(subfuncinfo.Text);

                i = 0;
                // The scan never breaks, so with duplicate ids found ends on the last match; it
                // stays -1 when nothing matches.
                for (; i < interstrings.Count; i++)
                {
                    if (activecampaignid == interstrings[i].campaignid)
                    {
                        found = i;
                    }
                }
                int visprio = -1;
                // visprio stays -1 for id 0 or an unknown id, so no row gets the checked image.
                if ((activecampaignid != 0) && (found >= 0))
                {
                    visprio = interstrings[found].visualpriority;
                }
                // Adds an empty header label, the title label, a clear panel, a red bar panel and
                // another clear panel, in that order, ahead of the rows.
                Label lLabelqueueheader = new System.Web.UI.WebControls.Label();
                lLabelqueueheader.Text = "";
                lLabelqueueheader.EnableViewState = false;
                lLabelqueueheader.CssClass = "leftblock , height18pad , padwidthtotal2init , backcolorheader";
                UpdatePanel1.ContentTemplateContainer.Controls.Add(lLabelqueueheader);

                Label lLabelqueueheader2 = new System.Web.UI.WebControls.Label();
                // A nonzero id that is not in the list leaves this label with no text.
                if (activecampaignid == 0)
                {
                    lLabelqueueheader2.Text = get_tekst(23) + " - " + get_tekst(96);
                }
                else if (found >= 0)
                {
                    lLabelqueueheader2.Text = interstrings[found].campaignname + " - " + get_tekst(96);
                }
                lLabelqueueheader2.EnableViewState = false;
                lLabelqueueheader2.CssClass = "leftblock , height18pad , padwidthtotal2 , backcolorheader";

                UpdatePanel1.ContentTemplateContainer.Controls.Add(lLabelqueueheader2);
                Panel lpanel = new Panel();
                lpanel.CssClass = "bothblock , height0 , width0";
                lpanel.EnableViewState = false;
                UpdatePanel1.ContentTemplateContainer.Controls.Add(lpanel);

                Panel lpanel1 = new Panel();
                lpanel1.CssClass = "normalblock , height9 , width72, backcolorredeven ";
                lpanel1.EnableViewState = false;
                UpdatePanel1.ContentTemplateContainer.Controls.Add(lpanel1);

                Panel lpanel2 = new Panel();
                lpanel2.CssClass = "bothblock , height0 , width0";
                lpanel2.EnableViewState = false;
                UpdatePanel1.ContentTemplateContainer.Controls.Add(lpanel2);
                #endregion
                // maxpages is fixed at 0, so the clamp below limits the page index to at most 1,
                // giving pages 0 and 1.
                maxpages = 0;
                // A nonzero id missing from the list stops here: only the header and bar are
                // shown, with no rows.
                if ((found >= 0) || (activecampaignid == 0))
                {
                    #region doorblader
                    // A page index stored in wheelsum1 takes precedence. Values above 1 are cut to
                    // 1 and written back, and unparsable text is ignored, leaving page 0.
                    if (wheelsum1.Text.Length > 0)
                    {
                        try
                        {
                            int localwheelsum1 = System.Convert.ToInt32(wheelsum1.Text);
                            if (localwheelsum1 > maxpages + 1)
                            {
                                localwheelsum1 = maxpages + 1;
                                wheelsum1.Text = System.Convert.ToString(localwheelsum1);
                                dowheelsum1 = localwheelsum1;
                            }
                            else
                            {
                                dowheelsum1 = localwheelsum1;
                            }
                        }
                        catch (Exception ex) { }
                    }
                    else
                    {
                        // With no stored page, a saved priority past the first page jumps to page
                        // 1. For example, urlrows 7 and visprio 9 select page 1, so row 9 is
                        // shown.
                        if (activecampaignid != 0)
                        {
                            if (visprio > urlrowscolcount)
                            {
                                dowheelsum1 = 1;
                            }
                        }
                    }
                    #endregion

                    #region maak rijen
                    // Page 0 covers indexes 0 to urlrows-1 and page 1 covers urlrows to 9. With
                    // urlrows 7 that is priorities 1–7 and 8–10; with urlrows 10 or more, page 1
                    // gets no rows.
                    for (i = (dowheelsum1 == 0 ? 0 : urlrowscolcount); i < (dowheelsum1 == 0 ? urlrowscolcount : 10); i++)
                    {
                        #region prioriteit
                        Label lLabelprioreal = new System.Web.UI.WebControls.Label();
                        lLabelprioreal.Text = "";
                        lLabelprioreal.EnableViewState = false;
                        // Colours cycle on i % 7, so index 7 reuses backcolor1.
                        switch (i % 7)
                        {
                            case 0:
                                lLabelprioreal.CssClass = "leftblock , height18 , padwidthtotalinit , backcolor1";
                                break;
                            case 1:
                                lLabelprioreal.CssClass = "leftblock , height18 , padwidthtotalinit , backcolor2";
                                break;
                            case 2:
                                lLabelprioreal.CssClass = "leftblock , height18 , padwidthtotalinit , backcolor3";
                                break;
                            case 3:
                                lLabelprioreal.CssClass = "leftblock , height18 , padwidthtotalinit , backcolor4";
                                break;
                            case 4:
                                lLabelprioreal.CssClass = "leftblock , height18 , padwidthtotalinit , backcolor5";
                                break;
                            case 5:
                                lLabelprioreal.CssClass = "leftblock , height18 , padwidthtotalinit , backcolor6";
                                break;
                            case 6:
                                lLabelprioreal.CssClass = "leftblock , height18 , padwidthtotalinit , backcolor7";
                                break;
                        }
                        UpdatePanel1.ContentTemplateContainer.Controls.Add(lLabelprioreal);
                        #endregion

                        #region prioriteit en knop
                        Button ltxtprioknop = new System.Web.UI.WebControls.Button();
                        // The caption and the ID both use i + 1, so rows are numbered from 1 and
                        // the ID suffix is the priority the handlers save.
                        ltxtprioknop.Text = get_tekst(97) + " " + System.Convert.ToString(i + 1);
                        ltxtprioknop.EnableViewState = false;
                        switch (i % 7)
                        {
                            case 0:
                                ltxtprioknop.CssClass = "leftblock , height18 , padwidthtotal , backcolor1";
                                break;
                            case 1:
                                ltxtprioknop.CssClass = "leftblock , height18 , padwidthtotal , backcolor2";
                                break;
                            case 2:
                                ltxtprioknop.CssClass = "leftblock , height18 , padwidthtotal ,  backcolor3";
                                break;
                            case 3:
                                ltxtprioknop.CssClass = "leftblock , height18 , padwidthtotal , backcolor4";
                                break;
                            case 4:
                                ltxtprioknop.CssClass = "leftblock , height18 , padwidthtotal , backcolor5";
                                break;
                            case 5:
                                ltxtprioknop.CssClass = "leftblock , height18 , padwidthtotal , backcolor6";
                                break;
                            case 6:
                                ltxtprioknop.CssClass = "leftblock , height18 , padwidthtotal , backcolor7";
                                break;
                        }
                        // The prefix "vprl_" has five characters, which matches Substring(5) in
                        // update_visprio_button.
                        ltxtprioknop.ID = "vprl_" + System.Convert.ToString(i + 1);
                        ltxtprioknop.Click += new System.EventHandler(update_visprio_button);
                        UpdatePanel1.ContentTemplateContainer.Controls.Add(ltxtprioknop);
                        #endregion

                        #region vinkje
                        ImageButton lLabelpriocheck = new System.Web.UI.WebControls.ImageButton();
                        // Only the row whose number equals the saved priority gets the "on" image.
                        if ((i + 1) == visprio)
                        {
                            lLabelpriocheck.ImageUrl = "images\\Vink_AAN_500.png";
                        }
                        else
                        {
                            lLabelpriocheck.ImageUrl = "images\\Vink_UIT_500.png";
                        }
                        // The prefix "vpri_" also has five characters, which matches Substring(5)
                        // in update_visprio.
                        lLabelpriocheck.ID = "vpri_" + System.Convert.ToString(i + 1);

                        switch (i % 7)
                        {
                            case 0:
                                lLabelpriocheck.CssClass = "leftblock , height18 , padwidthtotalvinkje , backcolor1";
                                break;
                            case 1:
                                lLabelpriocheck.CssClass = "leftblock , height18 , padwidthtotalvinkje , backcolor2";
                                break;
                            case 2:
                                lLabelpriocheck.CssClass = "leftblock , height18 , padwidthtotalvinkje , backcolor3";
                                break;
                            case 3:
                                lLabelpriocheck.CssClass = "leftblock , height18 , padwidthtotalvinkje , backcolor4";
                                break;
                            case 4:
                                lLabelpriocheck.CssClass = "leftblock , height18 , padwidthtotalvinkje , backcolor5";
                                break;
                            case 5:
                                lLabelpriocheck.CssClass = "leftblock , height18 , padwidthtotalvinkje , backcolor6";
                                break;
                            case 6:
                                lLabelpriocheck.CssClass = "leftblock , height18 , padwidthtotalvinkje , backcolor7";
                                break;
                        }
                        lLabelpriocheck.Click += new ImageClickEventHandler(update_visprio);
                        UpdatePanel1.ContentTemplateContainer.Controls.Add(lLabelpriocheck);
                        #endregion

                        #region separator
                        Panel lpanel_seperator = new Panel();
                        lpanel_seperator.CssClass = "bothblock , height0 , width0";
                        lpanel_seperator.EnableViewState = false;
                        UpdatePanel1.ContentTemplateContainer.Controls.Add(lpanel_seperator);
                        #endregion

                    }
                    #endregion
                    #region lege rijen

                    // Passes a count to create_empty_longrows. On page 0 it is 0 when urlrows is
                    // under 10, otherwise urlrows-10; on page 1 it is 2*urlrows-10. With urlrows
                    // 7, page 1 shows 3 rows and passes 4, which adds up to 7.
                    if (dowheelsum1 == 0)
                    {
                        if (urlrowscolcount < 10)
                        {
                            create_empty_longrows(0, false, true, -1L, true, urlrowscolcount);
                        }
                        else
                        {
                            create_empty_longrows(urlrowscolcount - 10, false, false, -1L, true, urlrowscolcount);
                        }
                    }
                    else
                    {
                        create_empty_longrows(2 * urlrowscolcount - 10, true, false, -1L, true, urlrowscolcount);
                    }
                    #endregion
                }
            }
        }
        catch (Exception ex) { }
    }

    /// <summary>
    /// Click handler for the check images. It takes the priority after the five-character prefix
    /// ("vpri_3" gives 3) and saves it for the current user and the queue id in subfuncinfo through
    /// svg_sp_setvisualpriority.
    /// </summary>
    private void update_visprio(Object sender, EventArgs e)
    {
        string slogString;
        int lfunction;
        int queuenameid;
        int vispriority;
        String sqlConnectString = VGglobal.get_registry_generalconnectionstring("user");
        ImageButton control = (ImageButton)sender;
        try
        {
            queuenameid = System.Convert.ToInt32(subfuncinfo.Text);
            vispriority = System.Convert.ToInt32(control.ID.Substring(5));
            VGglobal.global_log_to_file("user", string.Format("update_visprio queuenameid {0} and vispriority {1} and user {2} ", queuenameid, vispriority, get_userid()), 99989, 4);
            using (SqlConnection sqlCon = new SqlConnection(sqlConnectString))
            {
                sqlCon.Open();
                using (SqlCommand sqlcmd = new SqlCommand("svg_sp_setvisualpriority", sqlCon))
                {
                    sqlcmd.CommandType = CommandType.StoredProcedure;
                    sqlcmd.Parameters.AddWithValue("@userid", get_userid());
                    sqlcmd.Parameters[0].SqlDbType = System.Data.SqlDbType.Int;
                    sqlcmd.Parameters[0].Direction = System.Data.ParameterDirection.Input;
                    sqlcmd.Parameters.AddWithValue("@queuenameid", queuenameid);
                    sqlcmd.Parameters[1].SqlDbType = System.Data.SqlDbType.Int;
                    sqlcmd.Parameters[1].Direction = System.Data.ParameterDirection.Input;
                    sqlcmd.Parameters.AddWithValue("@value", vispriority);
                    sqlcmd.Parameters[2].SqlDbType = System.Data.SqlDbType.Int;
                    sqlcmd.Parameters[2].Direction = System.Data.ParameterDirection.Input;
                    sqlcmd.ExecuteNonQuery();
                }
            }
            // After saving, HiddenFieldfunction keeps only its last three digits, so 1042 becomes
            // 42.
            lfunction = System.Convert.ToInt32(HiddenFieldfunction.Text);
            lfunction = lfunction % 1000;
            HiddenFieldfunction.Text = System.Convert.ToString(lfunction);
            lfunction = lfunction % 1000;
            // UpdatePanel4 is refreshed and Timer1 is enabled with a 100 ms interval, so its tick
            // follows shortly after this postback.
            UpdatePanel4.Update();
            Timer1.Interval = 100;
            Timer1.Enabled = true;
        }
        catch (Exception ex1)
        {
            // A parse failure before the stored procedure call leaves the priority unchanged.
            // Every failure is logged with code 1058.
            slogString = string.Format("error in update_visprio: {0} ", ex1.Message);
            VGglobal.global_log_to_file("user", slogString, 1058, 0);
        }
    }

    /// <summary>
    /// Performs the same steps as update_visprio for the numbered Button, reading the "vprl_" ID
    /// and logging with codes 99988 and 1059. The two handlers differ only in the sender's control
    /// type.
    /// </summary>
    private void update_visprio_button(Object sender, EventArgs e)
    {
        string slogString;
        int lfunction;
        int queuenameid;
        int vispriority;
        String sqlConnectString = VGglobal.get_registry_generalconnectionstring("user");
        Button control = (Button)sender;
        try
        {
            queuenameid = System.Convert.ToInt32(subfuncinfo.Text);
            vispriority = System.Convert.ToInt32(control.ID.Substring(5));
            VGglobal.global_log_to_file("user", string.Format("update_visprio_button queuenameid {0} and vispriority {1} and user {2} ", queuenameid, vispriority, get_userid()), 99988, 4);
            using (SqlConnection sqlCon = new SqlConnection(sqlConnectString))
            {
                sqlCon.Open();
                using (SqlCommand sqlcmd = new SqlCommand("svg_sp_setvisualpriority", sqlCon))
                {
                    sqlcmd.CommandType = CommandType.StoredProcedure;
                    sqlcmd.Parameters.AddWithValue("@userid", get_userid());
                    sqlcmd.Parameters[0].SqlDbType = System.Data.SqlDbType.Int;
                    sqlcmd.Parameters[0].Direction = System.Data.ParameterDirection.Input;
                    sqlcmd.Parameters.AddWithValue("@queuenameid", queuenameid);
                    sqlcmd.Parameters[1].SqlDbType = System.Data.SqlDbType.Int;
                    sqlcmd.Parameters[1].Direction = System.Data.ParameterDirection.Input;
                    sqlcmd.Parameters.AddWithValue("@value", vispriority);
                    sqlcmd.Parameters[2].SqlDbType = System.Data.SqlDbType.Int;
                    sqlcmd.Parameters[2].Direction = System.Data.ParameterDirection.Input;
                    sqlcmd.ExecuteNonQuery();
                }
            }
            lfunction = System.Convert.ToInt32(HiddenFieldfunction.Text);
            lfunction = lfunction % 1000;
            HiddenFieldfunction.Text = System.Convert.ToString(lfunction);
            lfunction = lfunction % 1000;
            UpdatePanel4.Update();
            Timer1.Interval = 100;
            Timer1.Enabled = true;
        }
        catch (Exception ex1)
        {
            slogString = string.Format("error in update_visprio_button: {0} ", ex1.Message);
            VGglobal.global_log_to_file("user", slogString, 1059, 0);
        }
    }

    /// <summary>
    /// Counts svg_ta_queuemembers rows with priority 0 for the user. It returns 0 without querying
    /// unless HiddenField0A to 0D all hold text and 0D is neither "0" nor "-1", and it also returns
    /// 0 on any query error.
    /// </summary>
    private int get_inactive_count_for_user(long userid)
    {
        int inactivecount = 0;
        string sqlstring = string.Empty;
        if ((HiddenField0A.Text.Length > 0) && (HiddenField0B.Text.Length > 0) && (HiddenField0C.Text.Length > 0)
           && (HiddenField0D.Text.Length > 0) && (HiddenField0D.Text != @"0") && (HiddenField0D.Text != @"-1"))
        {

            try
            {
                string sqlConnectstring = VGglobal.get_registry_generalconnectionstring("user");
                // The user id is bound as a parameter, not concatenated into the SQL text.
                sqlstring = "select count(*) from svg_ta_queuemembers where " +
                            " [priority] = 0 and " +
                            " [userid] = @userid";
                VGglobal.global_log_to_file("user", string.Format("Executestring: {0}", sqlstring), 557, 4);
                using (SqlConnection sqlCon = new SqlConnection(sqlConnectstring))
                {
                    sqlCon.Open();
                    using (SqlCommand sqlcmd = new SqlCommand(sqlstring, sqlCon))
                    {
                        sqlcmd.Parameters.AddWithValue("@userid", userid);
                        inactivecount = System.Convert.ToInt32(sqlcmd.ExecuteScalar());
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure, both the query text and the error message are logged under code 67.
                VGglobal.global_log_to_file("user", sqlstring, 67, 0);
                VGglobal.global_log_to_file("user", string.Format("Error in determining priority = 0:  {0}", ex.Message), 67, 0);
            }
        }
        return inactivecount;
    }

    public static void add_category_buttons()
    {
    }

    /// <summary>
    /// Page method callable from client script. It writes the message to the user log with the
    /// fixed code 99999 at the given level.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static void log_to_file(string message, int loglevel)
    {
        VGglobal.global_log_to_file("user", message, 99999, loglevel);
    }
    /// <summary>
    /// Stores the chosen stylesheet in session: dashboard 1 writes "dbcssfile" and any other value
    /// writes "cssfile". get_cssfile reads the matching key back.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static void update_css(int dashboard, string cssfile)
    {
        // The placeholders are in swapped order, so {1} prints the dashboard value and {0} the
        // file name.
        VGglobal.global_log_to_file("user", string.Format("update_css dashboard = {1} to {0}", cssfile, dashboard), 20000, 4);

        if (dashboard == 1)
        {
            HttpContext.Current.Session["dbcssfile"] = cssfile;
        }
        else
        {
            HttpContext.Current.Session["cssfile"] = cssfile;
        }
    }
    /// <summary>
    /// Chooses the session key by isdashboard(). A key that was never set yields an empty string,
    /// because Convert.ToString of null returns String.Empty.
    /// </summary>
    public string get_cssfile()
    {
        if (!isdashboard())
        {
            return System.Convert.ToString(Session["cssfile"]);
        }
        else
        {
            return System.Convert.ToString(Session["dbcssfile"]);
        }
    }
    /// <summary>
    /// Parses urlrows.Text. Empty text keeps 7, unparsable text is logged and gives 7, and any
    /// other number is returned unchecked; create_visualpriority then raises values under 5 to 7.
    /// </summary>
    public int get_urlrows()
    {
        int urlrowscount = 7;
        try
        {
            string lstring = urlrows.Text;
            if (lstring.Length > 0)
            {
                urlrowscount = System.Convert.ToInt32(lstring);
            }
        }
        catch (Exception ex)
        {
            urlrowscount = 7;
            VGglobal.global_log_to_file("user", string.Format("Error in get_urlrows: {0} ", ex.Message), 11824, 4);
        }
        VGglobal.global_log_to_file("user", string.Format("Get_urlrows: {0} ", urlrowscount), 11827, 4);
        return urlrowscount;
    }
    /// <summary>
    /// Page method that records a logout for the user id passed from the client, using
    /// svg_ta_userslog and svg_ta_queuewaitingusers on a single connection.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static void logout(string useridstring)
    {
        string constring;
        int userfound = 0;
        VGglobal.global_log_to_file("user", string.Format("logout: {0}", useridstring), 11823, 0);
        try
        {
            constring = VGglobal.get_registry_generalconnectionstring("user");
            string sqlstring;
            using (SqlConnection sqlCon = new SqlConnection(constring))
            {
                sqlCon.Open();
                // ExecuteScalar returns null when no row matches, and Convert.ToInt32(null) is 0,
                // so a missing row is treated the same as a status of 0.
                sqlstring = "select ucloginstatus from svg_ta_queuewaitingusers where userid = @userid";
                using (SqlCommand sqlcmd = new SqlCommand(sqlstring, sqlCon))
                {
                    sqlcmd.Parameters.AddWithValue("@userid", useridstring);
                    userfound = System.Convert.ToInt32(sqlcmd.ExecuteScalar());
                }
                // For status 0, every open userslog row for the user is closed with the current
                // time, and a zero-length entry with queuenameid -1 is added.
                if (userfound == 0)
                {
                    sqlstring = "update  svg_ta_userslog set logout = getdate()  where userid = @userid and logout is null";
                    using (SqlCommand sqlcmd = new SqlCommand(sqlstring, sqlCon))
                    {
                        sqlcmd.Parameters.AddWithValue("@userid", useridstring);
                        sqlcmd.ExecuteNonQuery();
                    }
                    sqlstring = "insert into svg_ta_userslog (login, logout, queuenameid , userid) values (getdate(), getdate(), -1 , @userid)";
                    using (SqlCommand sqlcmd = new SqlCommand(sqlstring, sqlCon))
                    {
                        sqlcmd.Parameters.AddWithValue("@userid", useridstring);
                        sqlcmd.ExecuteNonQuery();
                    }
                }
                // Moves heartbeat two minutes into the past. userfound now holds the number of
                // rows updated instead of the login status.
                sqlstring = @"Update svg_ta_queuewaitingusers set heartbeat = dateadd(minute, -2, getdate()) where userid = @userid";
                using (SqlCommand sqlcmd = new SqlCommand(sqlstring, sqlCon))
                {
                    sqlcmd.Parameters.AddWithValue("@userid", useridstring.Trim());
                    userfound = sqlcmd.ExecuteNonQuery();
                }
            }
            // The group status check runs only when exactly one waiting-user row was updated. The
            // id must parse as an integer here, or the error goes to the catch.
            if (userfound == 1)
            {
                VGglobal.check_groupmembers_VisualGroups_Status("user", false, 0, -1, -1, -1, System.Convert.ToInt32(useridstring.Trim()));
            }

        }
        catch (Exception ex)
        {
            // Errors are logged with code 18008. No transaction is used, so statements that
            // already ran stay applied.
            VGglobal.global_log_to_file("user", string.Format("Error in logout: {0}", ex.Message), 18008, 0);
        }
    }
    #endregion
}
