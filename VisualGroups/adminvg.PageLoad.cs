/*
 * Handles each request of the admin page and drives its login flow and administrative screens from
 * the session key "userstate". An empty value or 1 shows the login panel. A value of 2 shows a
 * denied panel once and then falls back to 1. A value of 3 is the logged-in state: it ensures the
 * VG_License_user and optional VG_Status_user accounts through SWConfigDataClientLib, enforces the
 * inactivity timeout and sets the licence warning sign. It then decodes HiddenFieldfunction into
 * either a wizard part or an administrative tool. Because UpdatePanel1 is conditional, every
 * branch that shows something calls UpdatePanel1.Update() itself. The log-off and warning-sign
 * handlers only change session keys and hidden fields, then start Timer1, so that its tick posts
 * back and the next Page_Load acts on the new state.
 */
using System; 
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Diagnostics;
using System.Xml.Serialization;

public partial class adminvg : System.Web.UI.Page
{
    /// <summary>
    /// Stylesheet link; Page_Load appends versionstring as a query string so browsers fetch the
    /// stylesheet again when that string changes.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlLink cssStyle;
    protected System.Web.UI.HtmlControls.HtmlGenericControl bodyid;
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    protected System.Web.UI.ScriptManager ScriptManager1;
    protected System.Web.UI.UpdatePanel UpdatePanel1;
    protected System.Web.UI.WebControls.ImageButton warningsign;
    protected System.Web.UI.WebControls.ImageButton englishflag;
    protected System.Web.UI.WebControls.ImageButton germanflag;
    protected System.Web.UI.WebControls.ImageButton logoff;
    /// <summary>
    /// Disabled at the start of every load and re-enabled by whichever branch needs a later
    /// postback: 100 ms after log-off, 2000 ms after a bad step value, 1801000 ms while logged in.
    /// </summary>
    protected System.Web.UI.Timer Timer1;
    /// <summary>
    /// Holds the next screen as a number followed by '+' or '-', or the special value "7+"; empty
    /// (or one character) means the start screen right after login.
    /// </summary>
    protected System.Web.UI.WebControls.TextBox HiddenFieldfunction;
    protected System.Web.UI.WebControls.TextBox hiddenrecordid;
    protected System.Web.UI.WebControls.TextBox hiddendeleterecordid;
    protected System.Web.UI.WebControls.TextBox hiddenrecordsubid;
    protected System.Web.UI.WebControls.TextBox hiddendelete;
    /// <summary>
    /// Cleared just before each UpdatePanel1.Update() in Page_Load.
    /// </summary>
    protected System.Web.UI.WebControls.TextBox Hiddenblock;
    protected System.Web.UI.WebControls.TextBox HiddenCheckfunction;
    protected System.Web.UI.WebControls.TextBox HiddenAdminSort0;
    protected System.Web.UI.WebControls.TextBox HiddenDoubleSort0;
    protected System.Web.UI.WebControls.TextBox HiddenDoubleSort1;
    protected System.Web.UI.WebControls.Button CancelRef;
    /// <summary>
    /// When this is "1" on a postback, Page_Load returns at once and leaves the panels as they are.
    /// </summary>
    protected System.Web.UI.WebControls.TextBox Hiddenexport;
    // the generated page sets ValidateRequestMode, which Mono's System.Web.UI.Control lacks (request validation is off in web.config)
    protected new System.Web.UI.ValidateRequestMode ValidateRequestMode { get; set; }
    // Mono keeps in the view state what the code set on a control before adding it (.NET does not), and hands it by position to
    // whatever control the next request builds there: the panels are rebuilt every request, so their view state stays off
    protected void Page_Init(object sender, System.EventArgs e)
    {
        UpdatePanel1.ContentTemplateContainer.EnableViewState = false;
    }

    private const string backgroundcolor_light = "#f6ecfc";
    private const string color_dark = "#58099d";
    /// <summary>
    /// Inactivity limit of 30 minutes, compared with the gap between two readings of the seconds
    /// counter stored in Session["Secondslast"].
    /// </summary>
    private const int screentimeout_inseconds = 1800;

    protected void Page_Load(object sender, System.EventArgs e)
    {
        // Every request is logged before any branch runs, including requests that return early.
        VGglobal.global_log_to_file("admin", "Generic pageload ", 1);

        int init;
        string msg;
        bool forward;
        int language;

        // The postback part only logs the event fields and checks for a running export; any
        // exception is logged and the normal flow below still runs.
        if (IsPostBack == true)
        {
            VGglobal.global_log_to_file("admin", "page load postback", 1);
            try
            {

                string eventtarget = String.Empty;
                string eventargument = String.Empty;


                // The posted event target and argument are read only for logging and do not steer
                // anything later in the method.
                if (!String.IsNullOrEmpty(Request[postEventSourceID]))
                {
                    eventtarget = Request[postEventSourceID];
                    VGglobal.global_log_to_file("admin", String.Format("page load postback eventtarget {0} and eventargument {1}", eventtarget, eventargument), 1);
                }
                if (!String.IsNullOrEmpty(Request[postEventArgumentID]))
                {
                    eventargument = Request[postEventArgumentID];
                    VGglobal.global_log_to_file("admin", String.Format("page load postback eventtarget {0} and eventargument {1}", eventtarget, eventargument), 1);
                }
                if ((eventtarget == String.Empty) && (eventargument == String.Empty))
                {
                    VGglobal.global_log_to_file("admin", String.Format("page load postback eventtarget no info and eventargument no info", new object[] { }), 1);

                }
                else
                {
                    VGglobal.global_log_to_file("admin", String.Format("page load postback eventtarget {0} and eventargument {1}", eventtarget, eventargument), 1);
                }

                // Download has started
                if (Hiddenexport.Text == "1")
                {
                    VGglobal.global_log_to_file("admin", String.Format("Returning because hiddenexport = 1", new object[] { }), 1);
                    return;
                }
            }
            catch (Exception error)
            {
                VGglobal.global_log_to_file("admin", String.Format("Error in page_load {0}", error.Message), 98);
            }
        }
        else
        {
            VGglobal.global_log_to_file("admin", "page load non postback", 1);

        }


        // Defaults: forward stays true unless the step value ends in '-', and language stays 0
        // unless get_language is called.
        forward = true;
        language = 0;
        // Turned off on every request, so the page never keeps a tick from an earlier response
        // unless the branch taken below enables it again.
        Timer1.Enabled = false;
        VGglobal.global_log_to_file("admin", String.Format("Disabling Timer1 to {0}", 200), 2288);
        // For example, a versionstring of 12 gives the href css\adminvg.css?v=12.
        cssStyle.Href = "css\\adminvg.css?v=" + versionstring;

        // Both flags are unselected only on the first load and after a log-off, which resets them;
        // the language is looked up then. A result other than 0 or 1 leaves both unselected, so
        // the check repeats on the next load.
        if ((englishflag.ImageUrl == "images/english_unselected.png") && (germanflag.ImageUrl == "images/german_unselected.png"))
        {
            language = get_language();
            VGglobal.global_log_to_file("admin", "setting language flags", 3);

            if (language == 0)
            {
                germanflag.ImageUrl = "images/german_selected.png";
            }
            if (language == 1)
            {
                englishflag.ImageUrl = "images/english_selected.png";
            }
        }
        // With these two settings the panel refreshes only when the code calls
        // UpdatePanel1.Update(), not on every postback from a child control.
        UpdatePanel1.UpdateMode = UpdatePanelUpdateMode.Conditional;
        UpdatePanel1.ChildrenAsTriggers = false;

        // Convert.ToString of a missing session key gives an empty string, which marks a fresh
        // session.
        msg = Convert.ToString(Session["userstate"]);
        if (msg == string.Empty)
        {
            VGglobal.global_log_to_file("admin", "beforecreating logpanel", 667);
            create_login_panel();
            // Stored as 1 so that the next request takes the init == 1 branch and shows the login
            // panel again.
            Session["userstate"] = 1;
            Hiddenblock.Text = "";
            UpdatePanel1.Update();
            VGglobal.global_log_to_file("admin", "UpdatePanel1.Update()", 10001);

        }
        else
        {
            // Only numbers are ever stored in this key here, so the conversion is expected to
            // succeed; values other than 1, 2 or 3 render nothing new.
            init = Convert.ToInt32(msg);

            if (init == 1)
            {
                Session["userstate"] = 1;
                Session.Remove("Userreaction");
                VGglobal.global_log_to_file("admin", "User reaction removed", 112);
                create_login_panel();
                Hiddenblock.Text = "";
                VGglobal.global_log_to_file("admin", "UpdatePanel1.Update()", 10002);
                UpdatePanel1.Update();
            }
            else
                if (init == 2)
                {
                    // The state is 2 while create_login_denied runs and is reset to 1 afterwards,
                    // so the denied panel shows once and the next request shows the login panel.
                    Session["userstate"] = 2;
                    create_login_denied(false);
                    Hiddenblock.Text = "";
                    Session["userstate"] = 1;
                    VGglobal.global_log_to_file("admin", "UpdatePanel1.Update()", 10003);
                    UpdatePanel1.Update();
                }
                else
                {
                    if (init == 3)
                    {

                        // userid is filled by get_swyxuserinfo and later passed to
                        // get_users_and_groups_for_queue; it stays 0 when HiddenFieldfunction
                        // already holds a step, because the account checks below run only on the
                        // first logged-in request.
                        int userid = 0;
                        string extensie = string.Empty;
                        string sipsig = string.Empty;

                        msg = HiddenFieldfunction.Text;
                        string SwyxClient_accountname = Convert.ToString(Session["Username"]);
                        string SwyxClient_password = Convert.ToString(Session["password"]);

                        // see if user needs to be created
                        if (msg == string.Empty)
                        {
                            bool result;
                            VGglobal.global_log_to_file("admin", "Checking VG_License_user (VGglobal.get_swyxuserinfo)", 222);

                            // Looks up VG_License_user (the true argument). When it is not found,
                            // any leftover account of that name is deleted and a new one is
                            // created with the logged-in user's credentials.
                            result = VGglobal.get_swyxuserinfo("admin", ref userid, ref extensie, ref sipsig, true);
                            VGglobal.global_log_to_file("admin", String.Format("VGglobal.get_swyxuserinfo returning {0}", result), 222);
                            if (result == false)
                            {
                                // Each use builds its own LibManager with NTLM, the service URL
                                // from the registry and the session credentials; the using block
                                // disposes it before the code moves on.
                                using (SWConfigDataClientLib.LibManager libmanager = new SWConfigDataClientLib.LibManager())
                                {
                                    libmanager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.NTLM;
                                    libmanager.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
                                    libmanager.Username = Convert.ToString(System.Web.HttpContext.Current.Session["Username"]);
                                    libmanager.Password = Convert.ToString(System.Web.HttpContext.Current.Session["Password"]);

                                    // delete users
                                    delete_user_from_swyx(libmanager, "VG_License_user");

                                    // done here after problems with user in apps... 15-7-2019
                                    // create VG_License_user (or not)
                                    if (VGglobal.create_swyxuser_and_swyxpassword_choice("admin", libmanager, ref userid, SwyxClient_accountname, SwyxClient_password, true, 41) == false)
                                    {
                                        // Creation failed: the denied panel is shown with the true
                                        // flag and the method returns before the timeout check, so
                                        // Session["Secondslast"] is not updated on this request.
                                        VGglobal.global_log_to_file("admin", String.Format("create_swyxuser_and_swyxpassword_choice not succesfull, system error denying login", new object[] { }), 226, 0);
                                        Session["userstate"] = 2;
                                        create_login_denied(true);
                                        Hiddenblock.Text = "";
                                        Session["userstate"] = 1;
                                        VGglobal.global_log_to_file("admin", "UpdatePanel1.Update()", 10003);
                                        UpdatePanel1.Update();
                                        return;
                                    }
                                }
                            }
                            else // VG license user found
                            {
                                string xmlresult = string.Empty;
                                int groupid = 0;
                                VGglobal.global_log_to_file("admin", "Before get_groupinfo", 227);

                                using (SWConfigDataClientLib.LibManager libmanager = new SWConfigDataClientLib.LibManager())
                                {
                                    libmanager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.NTLM;
                                    libmanager.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
                                    libmanager.Username = Convert.ToString(System.Web.HttpContext.Current.Session["Username"]);
                                    libmanager.Password = Convert.ToString(System.Web.HttpContext.Current.Session["Password"]);

                                    // get_groupinfo returns 0 on success and -1 when the account
                                    // must be recreated; -2 is set below when recreation fails,
                                    // and -2 or -3 deny the login. A -1 followed by a successful
                                    // creation matches none of the checks below, so the login
                                    // continues.
                                    groupid = VGglobal.get_groupinfo("admin", libmanager, ref xmlresult, true);
                                    VGglobal.global_log_to_file("admin", String.Format("After get_groupinfo {0}", groupid), 227);

                                    if (groupid == -1)
                                    {
                                        VGglobal.global_log_to_file("admin", "Get groupinfo not succesfull, creating new swyxuser", 226, 0);
                                        // The script user is removed first; the account itself is
                                        // deleted only when the extension found is not literally
                                        // VG_License_user (compared case-insensitively).
                                        remove_script_user_from_swyx(libmanager, "VG_License_user");

                                        // extra for 'smart' users as used since 31-5-2018 '
                                        if (String.Compare(extensie, "VG_License_user", true) != 0)
                                        {
                                            delete_user_from_swyx(libmanager, "VG_License_user");
                                        }

                                        // done here after problems with user in apps... 15-7-2019
                                        // create VG_License_user (or not)
                                        if (VGglobal.create_swyxuser_and_swyxpassword_choice("admin", libmanager, ref userid, SwyxClient_accountname, SwyxClient_password, true, 42) == false)
                                        {
                                            // Marks the creation failure so that it is handled by
                                            // the same deny branch as a -3 from get_groupinfo.
                                            groupid = -2;
                                        }
                                    }
                                }
                                if (groupid == 0)
                                {
                                    VGglobal.global_log_to_file("admin", "Get groupinfo succesfull", 227);
                                }
                                // Both failure codes lead to the denied panel and an early return,
                                // again without refreshing Session["Secondslast"].
                                if ((groupid == -2) || (groupid == -3))
                                {
                                    VGglobal.global_log_to_file("admin", String.Format("Get groupinfo not succesfull, system error denying login {0}", groupid), 226, 0);
                                    Session["userstate"] = 2;
                                    create_login_denied(true);
                                    Hiddenblock.Text = "";
                                    Session["userstate"] = 1;
                                    VGglobal.global_log_to_file("admin", "UpdatePanel1.Update()", 10003);
                                    UpdatePanel1.Update();
                                    return;
                                }
                            }
                            VGglobal.global_log_to_file("admin", "Ending checking VG_License_user ", 222);
                            // Read again so that userid and extensie describe the account as it is
                            // after any deletion and re-creation above.
                            result = VGglobal.get_swyxuserinfo("admin", ref userid, ref extensie, ref sipsig, true);
                            VGglobal.global_log_to_file("admin", String.Format("VGglobal.get_swyxuserinfo before doing licensecheck returning {0}, before sleeping.", result), 222);

                            VGglobal.global_log_to_file("admin", "Checking VG_Status_user ", 222);
                            // The status user is needed only when exactly one row has
                            // nonswyxitsupport set to '1'; zero rows, or more than one, skip it.
                            string select_nonswyxitsupport = string.Format("select  count(*) from [dbo].[svg_ta_globalsettings] where [settingname] = 'nonswyxitsupport' and [settingvalue] = '1'", new object[] { });
                            int count = 0;
                            int statususerid = 0;
                            string statusextensie = string.Empty;
                            string statussipsig = string.Empty;
                            // Progress marker: it records how far the block got, so that the error
                            // log below can show where an exception was thrown.
                            int position = 0;
                            // Any exception here, from SQL or from the service, is only logged and
                            // the login continues without the status user.
                            try
                            {
                                using (SqlConnection con = new SqlConnection(VGglobal.get_registry_generalconnectionstring("admin")))
                                {
                                    con.Open();
                                    using (SqlCommand com = new SqlCommand(select_nonswyxitsupport, con))
                                    {
                                        count = Convert.ToInt32(com.ExecuteScalar());
                                    }
                                    position = 50;
                                    VGglobal.global_log_to_file("admin", string.Format("First check count = {0} query = {1}.", count, select_nonswyxitsupport), 1);
                                    position = 51;
                                    if (count == 1)
                                    {
                                        position = 100;
                                        // The false argument selects VG_Status_user instead of
                                        // VG_License_user for the lookup and for the creation
                                        // below.
                                        if (VGglobal.get_swyxuserinfo("admin", ref statususerid, ref statusextensie, ref statussipsig, false) == false)
                                        {
                                            using (SWConfigDataClientLib.LibManager libmanager = new SWConfigDataClientLib.LibManager())
                                            {
                                                libmanager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.NTLM;
                                                libmanager.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
                                                libmanager.Username = Convert.ToString(System.Web.HttpContext.Current.Session["Username"]);
                                                libmanager.Password = Convert.ToString(System.Web.HttpContext.Current.Session["Password"]);
                                                position = 500;
                                                // Deleting any leftover account before creating it
                                                // keeps the creation from meeting an existing user
                                                // of the same name.
                                                delete_user_from_swyx(libmanager, "VG_Status_user");
                                                position = 200;
                                                // Failure here denies the login exactly like a
                                                // licence-user failure; the return leaves both using
                                                // blocks, so the connection and the LibManager are
                                                // disposed.
                                                if (VGglobal.create_swyxuser_and_swyxpassword_choice("admin", libmanager, ref statususerid, SwyxClient_accountname, SwyxClient_password, false, 43) == false)
                                                {
                                                    position = 201;
                                                    VGglobal.global_log_to_file("admin", String.Format("create_swyxuser_and_swyxpassword_choice not succesfull for VG_Status_user, system error denying login", new object[] { }), 226, 0);
                                                    position = 202;
                                                    Session["userstate"] = 2;
                                                    position = 203;
                                                    create_login_denied(true);
                                                    position = 204;
                                                    Hiddenblock.Text = "";
                                                    Session["userstate"] = 1;
                                                    position = 205;
                                                    VGglobal.global_log_to_file("admin", "UpdatePanel1.Update()", 10003, 0);
                                                    position = 206;
                                                    UpdatePanel1.Update();
                                                    position = 207;
                                                    return;
                                                }
                                            }
                                            position = 300;
                                        }
                                    }
                                }
                            }
                            catch (Exception error)
                            {
                                // The position value shows which step failed, for example 500 for
                                // the delete and 200 for the create.
                                VGglobal.global_log_to_file("admin", string.Format("Error (on position {1} in VG_Status_user {0}", error.Message, position), 222, 0);
                            }

                            VGglobal.global_log_to_file("admin", "Ending VG_Status_user ", 222);
                        }
                        // Seconds since a fixed epoch, cast to int; only the difference between
                        // two readings matters.
                        DateTime dt = DateTime.UtcNow;

                        TimeSpan t = dt - new System.DateTime(2017, 1, 1);
                        int time = (int)t.TotalSeconds;
                        // Empty on the first logged-in request after login or log-off; that case
                        // skips the timeout check and goes to the else branch below.
                        msg = Convert.ToString(Session["Secondslast"]);
                        if (msg != string.Empty)
                        {
                            int lasttime = Convert.ToInt32(msg);
                            VGglobal.global_log_to_file("admin", string.Format("Lastactive {0}", lasttime), 2288);

                            // For example, a stored value of 1000 with time 2801 gives 1801 > 1800
                            // and logs off; time 2800 gives exactly 1800 and stays logged in.
                            if (time - lasttime > screentimeout_inseconds)
                            {
                                logoff.Style.Add(HtmlTextWriterStyle.Visibility, "hidden");
                                warningsign.Style.Add(HtmlTextWriterStyle.Visibility, "hidden");
                                // Removes the same session keys as Logoff_Click, so the next
                                // request finds "userstate" empty and builds the login panel.
                                Session.Remove("userstate");
                                Session.Remove("userreaction");


                                Session.Remove("queuecreator");
                                Session.Remove("Secondslast");
                                Session.Remove("invaliduser");
                                Session.Remove("licenseenhanced");
                                Session.Remove("licensenumber");
                                Session.Remove("wizardqueueerror");
                                Session.Remove("reporttypevar");
                                englishflag.ImageUrl = "images/english_unselected.png";
                                germanflag.ImageUrl = "images/german_unselected.png";
                                HiddenFieldfunction.Text = "";
                                // The 100 ms tick makes the client post back almost at once, which
                                // brings up the login panel without any user action.
                                UpdatePanel1.Update();
                                Timer1.Interval = 100;
                                Timer1.Enabled = true;
                                VGglobal.global_log_to_file("admin", string.Format("Enabling Timer1 to {0}", 500), 2288);
                                return;
                            }
                            else
                            {
                                // 1801000 ms is 1801 s, one second past screentimeout_inseconds,
                                // so an idle page ticks just after the limit and the check above
                                // logs it off.
                                Timer1.Interval = 1801000;
                                Timer1.Enabled = true;
                                VGglobal.global_log_to_file("admin", string.Format("Enabling Timer1 to {0}", 61000), 2288);
                                logoff.Style.Add(HtmlTextWriterStyle.Visibility, "visible");
                                bool licen = false;
                                int licentyp = 0;
                                int licenloc = 0;
                                int account = 0;
                                int total = 0;
                                int errorvar1 = -1;
                                // When errorvar1 is 0, the warning shows if there are no licences
                                // or more active queues than licences. For example, licentyp 2
                                // plus licenloc 3 gives 5, and 6 active queues shows the sign.
                                // Otherwise the sign shows only when both counts are positive,
                                // with text 440.
                                get_licenses_loc(3, -1, ref licen, ref licentyp, ref licenloc, ref errorvar1, ref account, 1);
                                total = licentyp + licenloc;
                                if (errorvar1 == 0)
                                {
                                    if ((total == 0) || (get_number_of_active_queues() > total))
                                    {
                                        warningsign.Style.Add(HtmlTextWriterStyle.Visibility, "visible");
                                        warningsign.ToolTip = get_tekst(323);
                                    }
                                    else
                                    {
                                        warningsign.Style.Add(HtmlTextWriterStyle.Visibility, "hidden");
                                        // The tooltip is set even when the sign is hidden, so it
                                        // is ready if a later request shows the sign.
                                        warningsign.ToolTip = get_tekst(323);
                                    }
                                }
                                else
                                {
                                    if ((licentyp > 0) && (licenloc > 0))
                                    {
                                        warningsign.Style.Add(HtmlTextWriterStyle.Visibility, "visible");
                                        warningsign.ToolTip = get_tekst(440);
                                    }
                                    else
                                    {
                                        warningsign.Style.Add(HtmlTextWriterStyle.Visibility, "hidden");
                                        warningsign.ToolTip = get_tekst(440);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // needed!!!
                            logoff.Style.Add(HtmlTextWriterStyle.Visibility, "visible");
                            bool licen = false;
                            int licentyp = 0;
                            int licenloc = 0;
                            int account = 0;
                            int total = 0;
                            int errorvar1 = -1;
                            // Same licence check as in the timeout branch; only the last argument
                            // passed to get_licenses_loc differs.
                            get_licenses_loc(3, -1, ref licen, ref licentyp, ref licenloc, ref errorvar1, ref account, 2);
                            total = licentyp + licenloc;
                            if (errorvar1 == 0)
                            {
                                if ((total == 0) || (get_number_of_active_queues() > total))
                                {
                                    warningsign.Style.Add(HtmlTextWriterStyle.Visibility, "visible");
                                    warningsign.ToolTip = get_tekst(323);
                                }
                                else
                                {
                                    warningsign.Style.Add(HtmlTextWriterStyle.Visibility, "hidden");
                                    warningsign.ToolTip = get_tekst(323);
                                }
                            }
                            else
                            {
                                if ((licentyp > 0) && (licenloc > 0))
                                {
                                    warningsign.Style.Add(HtmlTextWriterStyle.Visibility, "visible");
                                    warningsign.ToolTip = get_tekst(440);
                                }
                                else
                                {
                                    warningsign.Style.Add(HtmlTextWriterStyle.Visibility, "hidden");
                                    warningsign.ToolTip = get_tekst(440);
                                } 
                            }
                            // Starts the inactivity timer on the first logged-in request, the same
                            // way as a request that is within the limit.
                            Timer1.Interval = 1801000;
                            Timer1.Enabled = true;
                            VGglobal.global_log_to_file("admin", string.Format("Enabling Timer1 to {0}", 61000), 2288);
                        }
                        // Refreshed on every logged-in request that gets this far, so any postback
                        // restarts the 30-minute window; the early returns above leave it
                        // unchanged.
                        Session["Secondslast"] = Convert.ToString(time);
                        VGglobal.global_log_to_file("admin", string.Format("Epoch seconds are {0}", time), 1000);

                        // Read again because the branches above do not clear it; it now decides
                        // which screen is built.
                        msg = HiddenFieldfunction.Text;
                        VGglobal.global_log_to_file("admin", string.Format("HiddenFieldfunction.Text = {0} hiddenrecordid = {1} hiddendeleterecordid {2}", msg, hiddenrecordid.Text, hiddendeleterecordid.Text), 6612);
                        // Empty or single-character values mean the start screen: load queue data,
                        // then open wizard part 1 if no active queue exists, otherwise the
                        // administrative view 80001.
                        if (msg.Length < 2)
                        {
                            int active_queues;
                            int queuecreator = 0;
                            try
                            {
                                // Convert.ToInt32 of a missing key gives 0; a value that cannot be
                                // converted is logged and also treated as 0.
                                queuecreator = Convert.ToInt32(Session["queuecreator"]);
                            }
                            catch (Exception error)
                            {
                                VGglobal.global_log_to_file("admin", String.Format("Error defining rights to create queue {0}", error.Message), 733, 0);
                                queuecreator = 0;
                            }
                            // Queue users and groups are loaded for every value except -2; the
                            // script upgrade runs only for the value 1.
                            if (queuecreator != -2)
                            {
                                get_users_and_groups_for_queue(userid);
                            }
                            if (queuecreator == 1)
                            {
                                update_scripts_from_version_1_0();
                            }

                            active_queues = 0;
                            VGglobal.check_parallel_alreadyexisting("admin");
                            active_queues = get_number_of_active_queues();
                            // With no active queue the wizard starts at part 1; otherwise 80001 is
                            // used, the same value that "7+" maps to below.
                            if (active_queues == 0)
                            {
                                init = 1;
                                hiddenrecordid.Text = "";
                                hiddendeleterecordid.Text = "";
                            }
                            else
                            {
                                init = 80001;
                                hiddenrecordid.Text = "";
                                hiddendeleterecordid.Text = "";
                                // Runs the client function checklengths after the partial update;
                                // the fixed key registers it once per request.
                                string script = string.Format("checklengths(0);");
                                ScriptManager.RegisterStartupScript(this.Page, typeof(System.Int64), "clientScriptLength", script, true);
                            }
                        }
                        else
                        {
                            try
                            {
                                // "7+" would otherwise become wizard part 8, so it is mapped
                                // straight to 80001 instead.
                                if (msg == "7+")
                                {
                                    init = 80001;
                                }
                                else
                                {
                                    // All but the last character is the number, and the last
                                    // character gives the direction. For example, "3+" gives 4
                                    // going forward and "3-" gives 2 going back; "1234" with no
                                    // sign gives 123.
                                    init = Convert.ToInt32(msg.Substring(0, msg.Length - 1));
                                    if (msg.EndsWith("+") == true)
                                    {
                                        init = init + 1;
                                        forward = true;
                                    }
                                    if (msg.EndsWith("-") == true)
                                    {
                                        init = init - 1;
                                        forward = false;
                                    }
                                }
                            }
                            catch (Exception error)
                            {
                                // A non-numeric prefix ends the request without a panel update;
                                // the 2-second timer posts back again.
                                VGglobal.global_log_to_file("admin", string.Format("error in initvar {0}", error.Message), 13, 0);
                                Timer1.Interval = 2000;
                                Timer1.Enabled = true;
                                VGglobal.global_log_to_file("admin", string.Format("Enabling Timer1 to {0}", 2000), 2288);
                                return;
                            }
                        }

                        VGglobal.global_log_to_file("admin", string.Format("25maartcalculate in pageload with string {0} int {1}", msg, init), 90);
                        // Values 1 to 7 are wizard parts, and forward tells the part whether it
                        // was reached by going on or going back.
                        if ((init >= 1) && (init <= 7))
                        {
                            VGglobal.global_log_to_file("admin", string.Format("wizard method for part {0}.", init), 1001);
                            create_wizard_part(init, forward);
                            VGglobal.global_log_to_file("admin", String.Format("end wizard method"), 1001);
                        }
                        else
                        {
                            VGglobal.global_log_to_file("admin", string.Format("Extreem initvar {0} init {1}", msg, init), 83);
                            // For values 100 to 100000 the whole field is parsed again. For
                            // example, "1234" gives 1234 * 100 + 1234 / 1000 = 123401. For "7+",
                            // "12345+" or an empty field, parsing throws, the catch logs it and
                            // init keeps its earlier value, such as 80001 or 12346.
                            if ((init >= 100) && (init <= 100000))
                            {
                                try
                                {
                                    VGglobal.global_log_to_file("admin", string.Format(string.Format("init {0}", init), new object[] { }), 88);
                                    init = Convert.ToInt32(msg);
                                    int global1 = init * 100 + (init / 1000);
                                    init = global1;
                                    VGglobal.global_log_to_file("admin", string.Format(string.Format("25maartCalculated init {0}", init), new object[] { }), 89);
                                }
                                catch (Exception error)
                                {
                                    VGglobal.global_log_to_file("admin", string.Format("Error in init recalc {0}", error.Message), 666);
                                }
                            }

                            // Every value outside 1 to 7, recalculated or not, is handed to
                            // create_administrative_tool.
                            create_administrative_tool(init);

                            string script = string.Format("checklengths(0);");
                            ScriptManager.RegisterStartupScript(this.Page, typeof(System.Int64), "clientScriptLength", script, true);
                        }
                        // Reached by both the wizard and the administrative path, so each
                        // successful logged-in request ends with a panel update.
                        Hiddenblock.Text = "";
                        VGglobal.global_log_to_file("admin", "UpdatePanel1.Update()", 10004);
                        UpdatePanel1.Update();
                    }
                }
                // Logged for every request that does not return early, whatever userstate was.
                VGglobal.global_log_to_file("admin", "Ending page load", 999);
            }
        }

    /// <summary>
    /// Counts queues marked active; on any error it logs and returns 0. Callers then treat the
    /// error like "no queues": the start screen opens wizard part 1, and the licence warning shows
    /// only when the licence total is 0.
    /// </summary>
    private int get_number_of_active_queues()
    {
        int active_queues = 0;
        string queryString = "select count(*) from svg_ta_queuenames where active = 1";
        try
        {
            using (SqlConnection con = new SqlConnection(VGglobal.get_registry_generalconnectionstring("admin")))
            {
                con.Open();
                using (SqlCommand cmd = new SqlCommand(queryString, con))
                {
                    VGglobal.global_log_to_file("admin", queryString, 8889, 4);
                    active_queues = Convert.ToInt32(cmd.ExecuteScalar());
                }
            }
        }
        catch (Exception ex)
        {
            VGglobal.global_log_to_file("admin", string.Format("Error in get_number_of_active_queues {0}", ex.Message), 8890, 0);
        }
        return active_queues;
    }

    private void update_scripts_from_version_1_0()
    {
        // while svg_ta_globalsettings 'upgrade_script_1_0' is pending (row without value) the call-routing scripts
        // of every active queue user are uploaded again (the current version from the installation folder), then it is marked done
        string queryString = string.Empty;
        // The count of rows for upgrade_script_1_0 whose value is still null; any positive count
        // means the upload is pending.
        int pending = 0;
        List<int> queueusers = new List<int>();
        try
        {
            using (SqlConnection con = new SqlConnection(VGglobal.get_registry_generalconnectionstring("admin")))
            {
                con.Open();
                queryString = "select count(*) from svg_ta_globalsettings where settingname = 'upgrade_script_1_0' and settingvalue is null";
                using (SqlCommand cmd = new SqlCommand(queryString, con))
                {
                    VGglobal.global_log_to_file("admin", queryString, 4651, 4);
                    pending = Convert.ToInt32(cmd.ExecuteScalar());
                }
                if (pending == 0)
                {
                    // A missing row or a row that already has a value both return here, so the
                    // uploads run at most once until the value is cleared again.
                    return;
                }
                // Only active queues with a positive user id are uploaded; null ids are skipped
                // while reading.
                queryString = "select swyxuserid from svg_ta_queuenames where active = 1 and swyxuserid > 0";
                using (SqlCommand cmd = new SqlCommand(queryString, con))
                {
                    VGglobal.global_log_to_file("admin", queryString, 4652, 4);
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // All ids are read and the reader is closed before the service calls
                            // start, so the connection is free for the update command that
                            // follows.
                            if (!reader.IsDBNull(0)) queueusers.Add(reader.GetInt32(0));
                        }
                    }
                }
                using (SWConfigDataClientLib.LibManager libManager = new SWConfigDataClientLib.LibManager())
                {
                    // This LibManager uses usingCDSWSAPI authentication and reads the session key
                    // "password", unlike the NTLM managers in Page_Load.
                    libManager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.usingCDSWSAPI;
                    libManager.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
                    libManager.Username = Convert.ToString(Session["Username"]);
                    libManager.Password = Convert.ToString(Session["password"]);
                    foreach (int swyxuserid in queueusers)
                    {
                        string errormessage = string.Empty;
                        // A negative result is logged and the loop moves on to the next user; the
                        // setting is still marked done after the loop even if some uploads failed.
                        if (uploadfiles(libManager, swyxuserid, ref errormessage, true) < 0)
                        {
                            VGglobal.global_log_to_file("admin", string.Format("update_scripts_from_version_1_0: scripts of swyxuserid {0} not updated: {1}", swyxuserid, errormessage), 4653, 0);
                        }
                    }
                }
                DateTime now = DateTime.Now;
                // Stores the local time as text, for example 2-digit month, day, hour, minute and
                // second after the year; after this the value is no longer null, so later checks
                // return early.
                queryString = string.Format("update svg_ta_globalsettings set settingvalue = '{0}-{1:00}-{2:00} {3:00}-{4:00}-{5:00}' where settingname = 'upgrade_script_1_0'",
                    now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
                using (SqlCommand cmd = new SqlCommand(queryString, con))
                {
                    VGglobal.global_log_to_file("admin", queryString, 4654, 4);
                    cmd.ExecuteNonQuery();
                }
            }
        }
        catch (Exception ex)
        {
            // When an exception occurs before the update, the setting stays null and the whole
            // upload runs again the next time a queue creator starts a session.
            VGglobal.global_log_to_file("admin", string.Format("Error in update_scripts_from_version_1_0 {0} executing {1}", ex.Message, queryString), 4655, 0);
        }
    }

    protected void Logoff_Click(object sender, System.Web.UI.ImageClickEventArgs e)
    {
        // log off with the log-off button: the same as the automatic log-off after screentimeout_inseconds
        VGglobal.global_log_to_file("admin", string.Format("Logoff clicked {0},{1}", e.X.ToString(), e.Y.ToString()), 3003, 4);
        // Acts only when both click coordinates are positive; a click reported at 0 on either axis
        // changes nothing.
        if (e.X > 0 && e.Y > 0)
        {
            logoff.Style.Add(HtmlTextWriterStyle.Visibility, "hidden");
            warningsign.Style.Add(HtmlTextWriterStyle.Visibility, "hidden");
            Session.Remove("userstate");
            Session.Remove("userreaction");
            Session.Remove("queuecreator");
            Session.Remove("Secondslast");
            Session.Remove("invaliduser");
            Session.Remove("licenseenhanced");
            Session.Remove("licensenumber");
            Session.Remove("wizardqueueerror");
            Session.Remove("reporttypevar");
            englishflag.ImageUrl = "images/english_unselected.png";
            germanflag.ImageUrl = "images/german_unselected.png";
            // Unlike the timeout branch in Page_Load, this also clears the record ids, so the next
            // login starts without a selected record.
            HiddenFieldfunction.Text = "";
            hiddenrecordid.Text = "";
            hiddendeleterecordid.Text = "";
            UpdatePanel1.Update();
            // The 100 ms tick posts back, Page_Load finds "userstate" empty and shows the login
            // panel.
            Timer1.Interval = 100;
            Timer1.Enabled = true;
            VGglobal.global_log_to_file("admin", string.Format("Enabling Timer1 to {0}", 100), 2288, 4);
        }
    }

    protected void Warning_Click(object sender, System.Web.UI.ImageClickEventArgs e)
    {
        // the licence warning sign leads to the home page, which shows the licence status
        VGglobal.global_log_to_file("admin", string.Format("Warning sign clicked {0},{1}", e.X.ToString(), e.Y.ToString()), 3004, 4);
        // Acts only for a logged-in session (userstate "3"); in any other state the click is
        // ignored.
        if (Convert.ToString(Session["userstate"]) == "3")
        {
            // Page_Load turns "7+" into 80001 and passes it to create_administrative_tool on the
            // postback started by the timer below.
            HiddenFieldfunction.Text = "7+";
            hiddenrecordid.Text = "";
            hiddendeleterecordid.Text = "";
            UpdatePanel1.Update();
            Timer1.Interval = 100;
            Timer1.Enabled = true;
            VGglobal.global_log_to_file("admin", string.Format("Enabling Timer1 to {0}", 100), 2288, 4);
        }
    }
}
