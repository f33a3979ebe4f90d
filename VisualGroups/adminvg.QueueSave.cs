/*
 * Saves an admin form's queue definition into svg_ta_queuenames and keeps the matching PBX users
 * in the configuration service, which it reaches through LibManager with the login held in
 * Session. save_queue_vars validates the main fields, creates or renames the queue's PBX user, and
 * inserts, updates or reactivates the row, returning its queuenameid; save_queue_settings writes
 * the remaining controls to the row with a given id. Other helpers fill the hold-music list, edit
 * the skin in a PBX user's configuration blob, delete PBX users, upload sound files and turn the
 * wizard's selection into queue members. Texts follow a language id cached in Session and stored
 * in svg_ta_globalsettings.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Services;
using System.Data;
using System.Data.SqlClient;
using System.IO;

using SWConfigDataClientLib;
using SWConfigDataClientLib.Proxies;
using SWConfigDataClientLib.Data;
using SWConfigDataClientLib.Proxies.Users;
using System.Web.UI.WebControls;

public partial class adminvg : System.Web.UI.Page
{
    /// <summary>
    /// Fills curdrop with a leading empty-value entry, then adds the names of the Copper-scope
    /// files in the Holdmusic category, or in the Greeting category when isholdmusic is false, and
    /// then tries to select holdmusic. Items are appended to whatever curdrop already holds; the
    /// list is not cleared first. Returns false only when the LibManager or file-list calls throw.
    /// A holdmusic value that matches no entry is only logged and leaves the default selection.
    /// </summary>
    private bool fill_drop_with_holdmusic(DropDownList curdrop, string holdmusic, bool isholdmusic, int origin)
    {
        bool returnbool = true;
        string msg = string.Empty;
        VGglobal.global_log_to_file("admin", string.Format("Getting holdmusic"), 522, 4);
        try
        {
            // Each LibManager in this class is set up the same way: Windows authentication, the
            // admin web-service URL from the registry, and the credentials kept in Session. It is
            // disposed at the end of its using block, so the facades taken from it are used only
            // inside that block.
            using (LibManager libManager = new LibManager())
            {
                libManager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.Windows;
                libManager.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
                libManager.Username = Convert.ToString(Session["username"]);
                libManager.Password = Convert.ToString(Session["password"]);
                ListItem li = new ListItem();
                // The first entry's text is text 558 for origin 3 or 4 and text 357 for any other
                // origin; its value "" is what an unset holdmusic selects.
                if (origin == 3 || origin == 4)
                {
                    li.Text = get_tekst(558);
                }
                else
                {
                    li.Text = get_tekst(357);
                }
                li.Value = "";
                curdrop.Items.Add(li);
                SWConfigDataClientLib.Proxies.Files.FilesFacade FilesFacade = libManager.GetFilesFacade();
                // Lists files matching "%" in the Copper scope, with the category chosen by
                // isholdmusic and 0 and true as the remaining arguments. Each file's name is both
                // text and value, so the stored setting is the plain file name.
                SWConfigDataClientLib.Proxies.Files.FileListPrimaryCollection FileCollection = FilesFacade.GetFileList("%", SWConfigDataClientLib.Proxies.Files.FileScope.Copper, (isholdmusic ? SWConfigDataClientLib.Proxies.Files.PreDefinedFileCategory.Holdmusic : SWConfigDataClientLib.Proxies.Files.PreDefinedFileCategory.Greeting), 0, true);
                foreach (SWConfigDataClientLib.Proxies.Files.FileListEntry File in FileCollection)
                {
                    ListItem pli = new ListItem();
                    pli.Text = File.Name;
                    pli.Value = File.Name;
                    curdrop.Items.Add(pli);
                }
                VGglobal.global_log_to_file("admin", string.Format("Getting holdmusic"), 1522, 4);
                try
                {
                    // In Web Forms, setting SelectedValue to a value that is not in Items throws
                    // ArgumentOutOfRangeException. The inner catch logs it, so the filled list is
                    // still returned with true. Example: holdmusic "" selects the leading entry,
                    // while the name of a file no longer listed throws and the first entry stays
                    // selected.
                    curdrop.SelectedValue = holdmusic;
                }
                catch (Exception ex)
                {
                    VGglobal.global_log_to_file("admin", string.Format("Error in setting holdmusic {0}", ex.Message), 75, 0);
                }
                VGglobal.global_log_to_file("admin", string.Format("End getting holdmusic"), 522, 4);
            }
        }
        catch (Exception ex)
        {
            // A failure in connecting or listing leaves curdrop with whatever was added up to that
            // point and returns false.
            VGglobal.global_log_to_file("admin", string.Format("error in fill_drop_with_holdmusic: {0}", ex.Message, 0), 1241, 0);
            returnbool = false;
        }
        return returnbool;
    }
    /// <summary>
    /// Returns the skin name from the configuration blob of the PBX user whose ID is curuserid.
    /// Here curuserid goes straight to ExecuteIDFilter, unlike save_skin_for_user, which first maps
    /// a svg_ta_users userid. With no matching entry the result is ""; with several, the last one
    /// enumerated wins.
    /// </summary>
    private string get_skin_for(int curuserid)
    {
        string returnstring = string.Empty;
        try
        {
            using (LibManager libManager = new LibManager())
            {
                libManager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.Windows;
                libManager.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
                libManager.Username = Convert.ToString(Session["Username"]);
                libManager.Password = Convert.ToString(Session["Password"]);
                SWConfigDataClientLib.Proxies.Users.UserEnum userenum = libManager.GetUserEnum();
                userenum.ExecuteIDFilter(curuserid);
                foreach (SWConfigDataClientLib.Proxies.Users.UserEntry userentry in userenum.PrimaryCollection)
                {
                    byte[] bts = userentry.GetUserConfigData();
                    IpPbxBLOB.UserSettings curuser = new IpPbxBLOB.UserSettings();
                    curuser.SetBLOB(bts);
                    VGglobal.global_log_to_file("admin", string.Format("userid {0} name {1} skin {2}", userentry.UserID, userentry.Name, curuser.m_szSkinName), 2033, 4);
                    returnstring = curuser.m_szSkinName;
                }
            }
        }
        catch (Exception ex)
        {
            string msg = string.Format("Error in getting skin ({1}) on  CDS  error {0}", ex.Message, curuserid);
            VGglobal.global_log_to_file("admin", msg, 11041, 0);
            // On any failure a fixed placeholder text is returned instead of a skin name, so
            // callers see this string and never the exception.
            returnstring = "Hier komt de skin online";
        }
        return returnstring;
    }
    /// <summary>
    /// Writes the skin chosen in control skinedit3 into the PBX user linked to the svg_ta_users row
    /// curuserid. The first query maps curuserid to swyxuserid, and only a positive id, an existing
    /// control and a non-empty selection lead to a write. Every failure is logged and swallowed, so
    /// the caller cannot tell whether the skin changed.
    /// </summary>
    private void save_skin_for_user(int curuserid)
    {

        int swyxuserid = -1;
        string sqlString = string.Empty;
        VGglobal.global_log_to_file("admin", string.Format("Saving skin for {0}", curuserid), 888, 4);
        try
        {
            string formvar = "skinedit3";
            string connectionstring = VGglobal.get_registry_generalconnectionstring("admin");
            using (SqlConnection vgconnection = new SqlConnection(connectionstring))
            {
                vgconnection.Open();
                // Only the first returned row is read; a NULL swyxuserid or no row at all leaves
                // swyxuserid at -1.
                sqlString = string.Format("select swyxuserid from  dbo.svg_ta_users where userid = {0}", curuserid);
                using (SqlCommand cmd = new SqlCommand(sqlString, vgconnection))
                {
                    cmd.CommandType = CommandType.Text;
                    SqlDataReader reader = cmd.ExecuteReader();
                    if (reader.Read())
                    {
                        if (!reader.IsDBNull(0))
                        {
                            swyxuserid = reader.GetInt32(0);
                        }
                    }
                    reader.Close();
                }
            }
            if (swyxuserid > 0)
            {
                DropDownList skinlist = (DropDownList)Page.FindControl(formvar);
                if (skinlist != null)
                {
                    // An empty selected value means no skin was chosen, and nothing is written.
                    if (skinlist.SelectedValue != "")
                    {
                        using (LibManager libManager = new LibManager())
                        {
                            libManager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.Windows;
                            libManager.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
                            libManager.Username = Convert.ToString(Session["Username"]);
                            libManager.Password = Convert.ToString(Session["Password"]);
                            SWConfigDataClientLib.Proxies.Users.UserEnum userenum = libManager.GetUserEnum();
                            userenum.ExecuteIDFilter(swyxuserid);
                            foreach (SWConfigDataClientLib.Proxies.Users.UserEntry userentry in userenum.PrimaryCollection)
                            {
                                // Reads the whole blob, changes only the skin name and writes the
                                // blob back, so the other settings are written back as SetBLOB
                                // parsed them.
                                byte[] bts = userentry.GetUserConfigData();
                                IpPbxBLOB.UserSettings curuser = new IpPbxBLOB.UserSettings();
                                curuser.SetBLOB(bts);
                                curuser.m_szSkinName = skinlist.SelectedValue;
                                userentry.SetUserConfigData(curuser.GetBLOB());
                            }
                        }
                    }
                }
            }
            else
            {
                // Reached when svg_ta_users gave no row, a NULL or a non-positive swyxuserid for
                // curuserid; the PBX user is left untouched.
                string msg = string.Format("Error in setting  skin element {0} not found for swyxuserid {1}", formvar, swyxuserid);
                VGglobal.global_log_to_file("admin", msg, 11041, 0);
            }
        }
        catch (Exception ex)
        {
            string msg = string.Format("Error in setting  skin (swyxuser nr {1}) on  CDS  error {0}", ex.Message, swyxuserid);
            VGglobal.global_log_to_file("admin", msg, 11041, 0);
        }

    }
    /// <summary>
    /// Validates the queue form, then creates the queue's PBX user (recordid below 0) or renames
    /// it, and inserts or updates its svg_ta_queuenames row. Returns -1 after a validation error or
    /// a known PBX error, both already shown through create_adminerrormessage. Otherwise it returns
    /// the queuenameid: the new identity after an insert, the reused id after a reactivation, or
    /// recordid unchanged for a plain edit. With a control missing, recordid comes back as passed;
    /// a caught exception returns whatever rvalue holds by then.
    /// </summary>
    private int save_queue_vars(int admintype, int recordid)
    {
        string sqlString = string.Empty;
        string connectionstring = string.Empty;
        int countrecords = 0;
        int retvalue = 0;
        string errmessage = string.Empty;
        int swyxuserid = -1;
        // rvalue carries the result, because recordid itself may be replaced later by the id of a
        // reactivated row.
        int rvalue = recordid;
        int intringtime = 0;
        bool reactivated = false;
        try
        {
            VGglobal.global_log_to_file("admin", string.Format("Saving queue vars for queueid {0}", recordid), 886, 4);
            TextBox queuename = (TextBox)Page.FindControl("queuename");
            TextBox waitingtime = (TextBox)Page.FindControl("waitingtime");
            TextBox waitingtimeexc = (TextBox)Page.FindControl("waitingtimeexc");
            TextBox forwardnoagent = (TextBox)Page.FindControl("forwardnoagent");
            TextBox wrapuptime = (TextBox)Page.FindControl("wrapuptime");
            DropDownList langqueue = (DropDownList)Page.FindControl("langqueue");
            TextBox ringtime = (TextBox)Page.FindControl("ringtime");
            CheckBox allowusers = (CheckBox)Page.FindControl("allowusers");
            // All eight controls must exist; otherwise nothing is validated or saved, and the else
            // branch only logs.
            if (queuename != null && waitingtime != null && waitingtimeexc != null && forwardnoagent != null && wrapuptime != null && langqueue != null && ringtime != null && allowusers != null)
            {

                // Each check below stops at the first failure, shows its text and returns -1
                // before any database or PBX work is done.
                if (queuename.Text.Trim().Length == 0)
                {
                    create_adminerrormessage(get_tekst(278));
                    VGglobal.global_log_to_file("admin", "Queuename is not filled in", 954, 4);
                    return -1;
                }
                if (waitingtime.Text.Trim().Length == 0)
                {
                    create_adminerrormessage(get_tekst(279));
                    VGglobal.global_log_to_file("admin", "Waitingtime is not filled in", 954, 4);
                    return -1;
                }

                if (!isint_ok(waitingtime.Text.Trim(), false))
                {
                    create_adminerrormessage(get_tekst(280));
                    VGglobal.global_log_to_file("admin", "Waitingtime is not a number", 954, 4);
                    return -1;
                }
                // waitingtimeexc and forwardnoagent get no emptiness check; an empty value is
                // written as NULL instead of an empty string in the save below.
                if (!isint_ok(waitingtimeexc.Text.Trim(), true))
                {
                    create_adminerrormessage(get_tekst(282));
                    VGglobal.global_log_to_file("admin", "Waitingtimenumber is not a number", 954, 4);
                    return -1;
                }
                if (!isint_ok(forwardnoagent.Text.Trim(), true))
                {
                    create_adminerrormessage(get_tekst(284));
                    VGglobal.global_log_to_file("admin", "Forwardnoagent is not a number", 954, 4);
                    return -1;
                }
                if (wrapuptime.Text.Trim().Length == 0)
                {
                    create_adminerrormessage(get_tekst(285));
                    VGglobal.global_log_to_file("admin", "Wrapuptime is not filled in", 954, 4);
                    return -1;

                }
                if (!isint_ok(wrapuptime.Text.Trim(), false))
                {
                    create_adminerrormessage(get_tekst(286));
                    VGglobal.global_log_to_file("admin", "Wrapuptime is not filled in", 954, 4);
                    return -1;
                }
                if (ringtime.Text.Trim().Length == 0)
                {
                    create_adminerrormessage(get_tekst(303));
                    VGglobal.global_log_to_file("admin", "Ringtime is not filled in", 954, 4);
                    return -1;
                }
                if (!isint_ok(ringtime.Text.Trim(), false))
                {
                    create_adminerrormessage(get_tekst(304));
                    VGglobal.global_log_to_file("admin", "Ringtime is not a number", 954, 4);
                    return -1;
                }
                // isint_ok has already accepted the text. The catch still maps a failed conversion
                // to 0, which the range check below then rejects.
                try
                {
                    intringtime = Convert.ToInt32(ringtime.Text.Trim());
                }
                catch (Exception)
                {
                    intringtime = 0;
                }
                // Ring time must be 5 to 180 inclusive. Out of range, the text box is set to the
                // nearer bound so the next postback carries a valid value, but this save still
                // returns -1. Example: "200" becomes "180" and "3" becomes "5".
                if (intringtime < 5 || intringtime > 180)
                {
                    create_adminerrormessage(get_tekst(324));
                    VGglobal.global_log_to_file("admin", "Ringtime is not a number", 954, 4);
                    if (intringtime < 5)
                    {
                        ringtime.Text = "5";
                    }
                    if (intringtime > 180)
                    {
                        ringtime.Text = "180";
                    }
                    return -1;
                }
                connectionstring = VGglobal.get_registry_generalconnectionstring("admin");
                using (SqlConnection vgconnection = new SqlConnection(connectionstring))
                {
                    vgconnection.Open();
                    // A negative recordid means a new queue: a PBX user named after the queue is
                    // created first, and swyxuserid is filled through ref.
                    if (recordid < 0)
                    {
                        using (LibManager libManager = new LibManager())
                        {
                            libManager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.Windows;
                            libManager.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
                            libManager.Username = Convert.ToString(HttpContext.Current.Session["Username"]);
                            libManager.Password = Convert.ToString(HttpContext.Current.Session["Password"]);
                            retvalue = create_swyx_queueuser(libManager, queuename.Text.Trim(), ref errmessage, ref swyxuserid);
                            if (retvalue < 0)
                            {

                                VGglobal.global_log_to_file("admin", string.Format("create_swyx_user returned error {0} : message {1}", retvalue, errmessage), 239, 4);
                                // -4 shows text 258 with the queue name in place of {0}, and -6
                                // shows text 259. Any other negative result falls through, skips
                                // the insert and is reported later with errmessage.
                                if (retvalue == -4)
                                {
                                    create_adminerrormessage(get_tekst(258).Replace("{0}", queuename.Text.Trim()));
                                    return -1;
                                }
                                if (retvalue == -6)
                                {
                                    create_adminerrormessage(get_tekst(259));
                                    return -1;
                                }

                            }
                        }
                    }
                    else
                    {
                        // An existing queue keeps its PBX user: the swyxuserid is read from its
                        // row and that user is renamed to the new queue name.
                        sqlString = string.Format("SELECT swyxuserid from svg_ta_queuenames where queuenameid = {0} ", recordid);
                        VGglobal.global_log_to_file("admin", sqlString, 8888, 4);
                        using (SqlCommand cmd = new SqlCommand(sqlString, vgconnection))
                        {

                            // Convert.ToInt32 turns a missing row (null) into 0. A NULL column
                            // arrives as DBNull and throws InvalidCastException, which ends the
                            // save in the outer catch.
                            swyxuserid = Convert.ToInt32(cmd.ExecuteScalar());
                            VGglobal.global_log_to_file("admin", string.Format("Found swyxuserid {0}", swyxuserid), 239, 4);
                        }
                        using (LibManager libManager = new LibManager())
                        {
                            libManager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.Windows;
                            libManager.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
                            libManager.Username = Convert.ToString(HttpContext.Current.Session["Username"]);
                            libManager.Password = Convert.ToString(HttpContext.Current.Session["Password"]);
                            retvalue = swyx_currentqueueuser_newname_static(libManager, queuename.Text.Trim(), ref errmessage, swyxuserid);
                        }
                        // For an edit, a negative result other than -4 or -6 does not stop the
                        // save; the row is still updated below because recordid is positive.
                        if (retvalue < 0)
                        {

                            VGglobal.global_log_to_file("admin", string.Format("create_swyx_user returned error {0} : message {1}", retvalue, errmessage), 239, 4);
                            if (retvalue == -4)
                            {
                                create_adminerrormessage(get_tekst(258).Replace("{0}", queuename.Text.Trim()));
                                return -1;
                            }
                            if (retvalue == -6)
                            {
                                create_adminerrormessage(get_tekst(259));
                                return -1;
                            }

                        }
                    }
                    // The row work runs when the new PBX user was created with result 0, or for
                    // any existing queue; a creation with any other result skips it.
                    if (retvalue == 0 || recordid > 0)
                    {
                        countrecords = 0;
                        // Looks for exactly one inactive row with the same name so it can be
                        // reused instead of inserting a duplicate. Example: renaming queue 7 to
                        // the name held by inactive row 3 updates and reactivates row 3, gives it
                        // queue 7's swyxuserid and leaves row 7 as it was.
                        sqlString = "SELECT count(*) from svg_ta_queuenames where queuename = @queuename and active = 0 ";
                        VGglobal.global_log_to_file("admin", sqlString, 8888, 4);
                        using (SqlCommand cmd = new SqlCommand(sqlString, vgconnection))
                        {
                            cmd.Parameters.AddWithValue("@queuename", queuename.Text);
                            countrecords = Convert.ToInt32(cmd.ExecuteScalar());
                        }
                        // With two or more inactive matches none is chosen, and the normal insert
                        // or update runs.
                        if (countrecords == 1)
                        {
                            sqlString = "SELECT queuenameid from svg_ta_queuenames where queuename = @queuename and active = 0 ";
                            VGglobal.global_log_to_file("admin", sqlString, 8888, 4);
                            using (SqlCommand cmd = new SqlCommand(sqlString, vgconnection))
                            {
                                cmd.Parameters.AddWithValue("@queuename", queuename.Text);
                                recordid = Convert.ToInt32(cmd.ExecuteScalar());
                                reactivated = true;
                            }
                        }
                        // A recordid below 1 inserts a new row; otherwise the row is updated and
                        // set active. Only the reactivation update also writes swyxuserid, because
                        // the reused row must point at the PBX user of this save; a plain edit
                        // keeps the stored one.
                        if (recordid < 1)
                        {
                            sqlString = "Insert into svg_ta_queuenames ([queuename] ,[swyxuserid],[maxwaitingtime], [maxwaitingtimenumber],[forward_nousernumber],[wrapuptime],[language], [ringtime], [allowuserstochangepreferences]) values (@queuename,@swyxuserid,@maxwaitingtime,@maxwaitingtimenumber,@forward_nousernumber,@wrapuptime,@language,@ringtime, @allowusers)";
                        }
                        else
                        {
                            if (reactivated)
                            {
                                sqlString = "update svg_ta_queuenames set [queuename] = @queuename ,[maxwaitingtime] = @maxwaitingtime,[maxwaitingtimenumber] = @maxwaitingtimenumber ,[forward_nousernumber] = @forward_nousernumber ,[wrapuptime] = @wrapuptime ,[language] = @language, active = '1' , [swyxuserid] = @swyxuserid, [ringtime] = @ringtime, [allowuserstochangepreferences]= @allowusers where queuenameid = @queuenameid ";
                            }
                            else
                            {
                                sqlString = "update svg_ta_queuenames set [queuename] = @queuename ,[maxwaitingtime] = @maxwaitingtime,[maxwaitingtimenumber] = @maxwaitingtimenumber ,[forward_nousernumber] = @forward_nousernumber ,[wrapuptime] = @wrapuptime ,[language] = @language, active = '1', [ringtime] = @ringtime, [allowuserstochangepreferences]= @allowusers  where queuenameid = @queuenameid ";
                            }
                        }
                        VGglobal.global_log_to_file("admin", sqlString, 953, 4);
                        using (SqlCommand cmd = new SqlCommand(sqlString, vgconnection))
                        {
                            cmd.CommandType = CommandType.Text;
                            cmd.Parameters.AddWithValue("@queuename", queuename.Text.Trim());
                            cmd.Parameters.AddWithValue("@swyxuserid", swyxuserid);
                            cmd.Parameters.AddWithValue("@maxwaitingtime", waitingtime.Text.Trim());
                            cmd.Parameters.AddWithValue("@maxwaitingtimenumber", (waitingtimeexc.Text.Trim().Length > 0) ? (object)waitingtimeexc.Text.Trim() : DBNull.Value);
                            cmd.Parameters.AddWithValue("@forward_nousernumber", (forwardnoagent.Text.Trim().Length > 0) ? (object)forwardnoagent.Text.Trim() : DBNull.Value);
                            cmd.Parameters.AddWithValue("@wrapuptime", wrapuptime.Text.Trim());
                            cmd.Parameters.AddWithValue("@language", langqueue.SelectedValue);
                            cmd.Parameters.AddWithValue("@ringtime", ringtime.Text.Trim());
                            cmd.Parameters.AddWithValue("@allowusers", (allowusers.Checked) ? 1 : 0);
                            cmd.Parameters.AddWithValue("@queuenameid", recordid);
                            cmd.ExecuteNonQuery();
                        }
                    }

                    // Only new and reactivated rows need their id worked out and their values
                    // pushed with write_queuevars_to_cds; a plain edit returns recordid as passed.
                    if (recordid < 0 || reactivated)
                    {
                        if (retvalue == 0)
                        {
                            if (reactivated)
                            {
                                rvalue = recordid;
                            }
                            else
                            {
                                // @@IDENTITY is read on the same open connection right after the
                                // insert, because it holds the last identity created in that
                                // connection's session.
                                sqlString = string.Format("SELECT CAST(@@IDENTITY AS INT)");
                                VGglobal.global_log_to_file("admin", sqlString, 8888, 4);
                                using (SqlCommand cmd = new SqlCommand(sqlString, vgconnection))
                                {
                                    rvalue = Convert.ToInt32(cmd.ExecuteScalar());
                                }
                            }
                            write_queuevars_to_cds(swyxuserid, rvalue);
                        }
                        else
                        {
                            // Here retvalue is non-zero: either a creation result not handled as
                            // -4 or -6, or the rename result of an edit that reactivated a row.
                            // The errmessage from the PBX call is shown and -1 returned.
                            create_adminerrormessage(errmessage);
                            return -1;
                        }
                    }
                }
            }
            else
            {
                VGglobal.global_log_to_file("admin", string.Format("Internal error in save_queue_vars, id not found"), 203, 0);
            }
        }
        catch (Exception ex)
        {
            string msg = string.Format("Error in save_queue_vars for recordid {0}  error: {1}", recordid, ex.Message);
            VGglobal.global_log_to_file("admin", msg, 11041, 0);

        }
        return rvalue;
    }

    // The queue settings of the edit form beyond those save_queue_vars writes: the columns create_edit_queue shows, by control
    private void save_queue_settings(int queuenameid)
    {
        string sqlString = string.Empty;
        // days[dow - 1] gives the column prefix for day number dow, with 1 being monday.
        string[] days = { "monday", "tuesday", "wednesday", "thursday", "friday", "saturday", "sunday" };
        // column, control, kind: i number (0 when empty), n number (-9999 = not set when empty), s text, t time h:mm as hmm
        List<string[]> fields = new List<string[]> {
            new[] { "callstrategy", "callstrat", "i" }, new[] { "holdmusic", "holdmusic", "s" }, new[] { "maxwaitingtimenumbermode", "maxmode", "i" },
            new[] { "maxnumberwaiting", "maxwaiting", "n" }, new[] { "forwardmaxnumberwaiting", "forwardmaxwaiting", "s" },
            new[] { "lastusermode", "lastusermode", "i" }, new[] { "lastusercallwithinseconds", "callwithinseconds", "i" },
            new[] { "lastuserwaitforuserseconds", "waitforuserseconds", "i" }, new[] { "rangmodeannouncement", "announcemode", "i" },
            new[] { "ra_timeout", "ra_timeout", "i" }, new[] { "rankannouncementvf", "rankannouncementvf", "s" }, new[] { "ca_gap", "ca_gap", "i" },
            new[] { "agent_by_name", "agent_by_name", "i" }, new[] { "ignore_away", "ignoreawaydrop", "i" }, new[] { "auto_logoff", "autologoffdrop", "i" },
            new[] { "offercallback", "offercallback", "i" }, new[] { "callbackinterval", "cbinterval", "i" }, new[] { "callbackconnectto", "cbconnectto", "s" },
            new[] { "callbackannouncement", "cbannouncement", "s" }, new[] { "callvalidminseconds", "callvalidminseconds", "i" },
            new[] { "open_close_times", "openclosemode", "i" }, new[] { "welcome_vf_closed", "welcomeclosedannouncement", "s" },
            new[] { "closed_number", "forwardclosed", "s" }, new[] { "categorizemode", "categorizemode", "i" },
            new[] { "warning_timeoutseconds", "minwarningtime", "n" }, new[] { "waiting_parameter", "waiting", "n" },
            new[] { "agentsbusy_parameter", "agentsbusy", "n" }, new[] { "agentsavailable_parameter", "agav", "n" },
            new[] { "avgwaitingtime_parameter", "avwa", "n" }, new[] { "servicelevel_parameter", "sele", "n" }, new[] { "missed_parameter", "missed", "n" } };
        // Adds six entries per day. For example, day 1 maps check box 1_open_check to
        // monday_open_close and text box 1_open to monday_open.
        for (int dow = 1; dow <= 7; dow++)
        {
            fields.Add(new[] { days[dow - 1] + "_open_close", dow + "_open_check", "i" });
            fields.Add(new[] { days[dow - 1] + "_open", dow + "_open", "t" });
            fields.Add(new[] { days[dow - 1] + "_close", dow + "_close", "t" });
            fields.Add(new[] { days[dow - 1] + "_pause_open_close", dow + "_pause_open_check", "i" });
            fields.Add(new[] { days[dow - 1] + "_pause_open", dow + "_pause_open", "t" });
            fields.Add(new[] { days[dow - 1] + "_pause_close", dow + "_pause_close", "t" });
        }
        try
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            int number = 0;
            foreach (string[] field in fields)
            {
                // A control missing from the form gives null, and its column is left out of the
                // update, so settings the current form does not show keep their stored values.
                string value = form_value(field[1]);
                int hour = -1, minute = -1;
                if (value == null)
                    continue;
                // Kind s stores the text as is. Kinds i and n store the parsed number; one that
                // fails to parse becomes 0 for i and -9999 for n. For example, an empty maxwaiting
                // stores -9999 and an empty ca_gap stores 0.
                if (field[2] == "s")
                    values[field[0]] = value;
                else if (field[2] == "t")
                {
                    // A time is stored only when analyse_time_onscreen accepts it with a minute of
                    // 0 or more: hour 8 and minute 30 give 8 * 100 + 30 = 830. A time it rejects
                    // leaves the column unchanged.
                    if (analyse_time_onscreen(value, ref hour, ref minute) && minute >= 0)
                        values[field[0]] = hour * 100 + minute;
                }
                else
                    values[field[0]] = int.TryParse(value, out number) ? number : (field[2] == "n" ? -9999 : 0);
            }
            // save_queue_vars also writes wrapuptime. This overrides it only when wrapupmode is 2,
            // and whichever of the two updates runs later decides the stored value.
            if (form_value("wrapupmode") == "2")
                values["wrapuptime"] = -9999;       // wrap-up time not limited
            // welcome_vf_opened is taken from welcomeopenedannouncement when openclosemode is 1
            // and from welcomeannouncement otherwise.
            if (form_value("openclosemode") != null)
                values["welcome_vf_opened"] = form_value(form_value("openclosemode") == "1" ? "welcomeopenedannouncement" : "welcomeannouncement");
            // defaultcategory gets the parsed defaultcategories only when defaultcategorizemode is
            // 1; mode 0 or an unparsable category stores -1.
            if (form_value("defaultcategorizemode") != null)
                values["defaultcategory"] = form_value("defaultcategorizemode") == "1" && int.TryParse(form_value("defaultcategories"), out number) ? number : -1;
            // When the form shows none of these controls, no statement is sent.
            if (values.Count == 0)
                return;
            List<string> assignments = new List<string>();
            // Column names come only from the fixed list and the literal keys above, and every
            // value, queuenameid included, is passed as a parameter named after its column.
            foreach (string column in values.Keys)
                assignments.Add(String.Format("[{0}] = @{0}", column));
            sqlString = "update svg_ta_queuenames set " + String.Join(", ", assignments) + " where queuenameid = @queuenameid";
            VGglobal.global_log_to_file("admin", sqlString, 957, 4);
            using (SqlConnection vgconnection = new SqlConnection(VGglobal.get_registry_generalconnectionstring("admin")))
            {
                vgconnection.Open();
                using (SqlCommand cmd = new SqlCommand(sqlString, vgconnection))
                {
                    foreach (KeyValuePair<string, object> value in values)
                        cmd.Parameters.AddWithValue("@" + value.Key, value.Value);
                    cmd.Parameters.AddWithValue("@queuenameid", queuenameid);
                    cmd.ExecuteNonQuery();
                }
            }
        }
        catch (Exception ex)
        {
            // Failures are logged with the SQL text and not rethrown, so the caller cannot tell
            // whether the settings were saved.
            VGglobal.global_log_to_file("admin", string.Format("Error in save_queue_settings for queuenameid {0} error: {1} executing {2}", queuenameid, ex.Message, sqlString), 11042, 0);
        }
    }

    // The posted value of an edit-form control: text, selected value, or "1"/"0" for a check box; null when the form has no such control
    private string form_value(string id)
    {
        // RadioButton derives from CheckBox, so radio buttons also give "1" or "0". Only text
        // boxes are trimmed, and a control of any other type counts as absent.
        System.Web.UI.Control control = Page.FindControl(id);
        if (control is TextBox)
            return ((TextBox)control).Text.Trim();
        if (control is DropDownList)
            return ((DropDownList)control).SelectedValue;
        if (control is CheckBox)
            return ((CheckBox)control).Checked ? "1" : "0";
        return null;
    }

    /// <summary>
    /// Returns the datasource value of the key opened below HKEY_LOCAL_MACHINE, or "" when the
    /// value is missing or the read fails. pos records the last step reached so the log shows where
    /// it stopped; a missing key makes OpenSubKey return null, and the read fails at step 3.
    /// </summary>
    private string getdatasourcefromregistry()
    {
        string msg;
        long pos = 0;
        string data_source = string.Empty;

        try
        {
            pos = 1;
            Microsoft.Win32.RegistryKey hKLM = Microsoft.Win32.Registry.LocalMachine;
            pos = 2;
            Microsoft.Win32.RegistryKey swxsubKeyvgs = hKLM.OpenSubKey("SOFTWARE\\Swyx\\VisualGroups", Microsoft.Win32.RegistryKeyPermissionCheck.ReadSubTree);
            pos = 3;
            object data_sourceobject = swxsubKeyvgs.GetValue("datasource", string.Empty);
            pos = 4;
            data_source = data_sourceobject.ToString();
            pos = 5;
            swxsubKeyvgs.Close();
            pos = 6;
            hKLM.Close();
            pos = 7;
            
        }
        catch (Exception ex)
        {
            msg = string.Format("Error in getting registryvalue queuegeneralcon pos {0} error {1}", pos, ex.Message);
            VGglobal.global_log_to_file("admin", msg, 1039, 0);
        }
        return data_source;
    }

    /// <summary>
    /// Resets the skin of PBX user curswyxuserid to a fixed literal skin name using the caller's
    /// LibManager, which must already carry its authentication and URL. The blob is read, only the
    /// skin field is changed, and the blob is written back; errors are logged and swallowed.
    /// </summary>
    private static void set_swyx_skin_to_systemdefault(SWConfigDataClientLib.LibManager libManager, int curswyxuserid)
    {

        int msgnr = 5;
        string errmsg = string.Empty;
        try
        {
            SWConfigDataClientLib.Proxies.Users.UserEnum userenum = libManager.GetUserEnum();
            userenum.ExecuteIDFilter(curswyxuserid);
            foreach (SWConfigDataClientLib.Proxies.Users.UserEntry userentry in userenum.PrimaryCollection)
            {
                byte[] bts = userentry.GetUserConfigData();
                IpPbxBLOB.UserSettings curuser = new IpPbxBLOB.UserSettings();
                curuser.SetBLOB(bts);
                VGglobal.global_log_to_file("admin", string.Format("userid {0} name {1} skin {2}", userentry.UserID, userentry.Name, curuser.m_szSkinName), 2033, 4);
                curuser.m_szSkinName = "<Use SwyxServer default>";
                userentry.SetUserConfigData(curuser.GetBLOB());
            }
        }
        catch (Exception ex)
        {
            errmsg = string.Format("{1} Error in GetUserEnum on CDS  error {0}", ex.Message, msgnr);
            VGglobal.global_log_to_file("admin", errmsg, 1041, 0);
        }
    }
    /// <summary>
    /// Returns the svg_ta_users userid linked to curswyxuserid. It returns 0 when no row exists
    /// (ExecuteScalar gives null, which Convert turns into 0), when the userid is NULL, or when the
    /// query fails. con must already be open, and it is neither opened nor closed here.
    /// save_queueusers_wizard reads 0 as "no svg_ta_users row yet".
    /// </summary>
    private long check_user_already_in_usertabel(SqlConnection con, int curswyxuserid)

    {
        VGglobal.global_log_to_file("admin", "check_user_already_in_usertabel", 555, 4);
        int userid = 0;
        string sqlstr = string.Empty;
        try
        {
            sqlstr = string.Format("SELECT isnull(userid, 0) from svg_ta_users where swyxuserid = {0}", curswyxuserid);
            VGglobal.global_log_to_file("admin", sqlstr, 555, 4);
            using (SqlCommand cmd = new SqlCommand(sqlstr, con))
            {
                userid = Convert.ToInt32(cmd.ExecuteScalar());
            }
        }
        catch (Exception ex)
        {
            VGglobal.global_log_to_file("admin", string.Format("Error in sql", ex.Message), 1043, 0);
        }
        return userid;
    }
    /// <summary>
    /// Deletes PBX user curswyxuserid through a new UserEnum and commits with Update. Returns true
    /// unless either call throws; then the error is logged and false is returned.
    /// </summary>
    private static bool remove_script_user_from_swyx(SWConfigDataClientLib.LibManager libManager, int curswyxuserid)
    {
        int msgnr = 5;
        string errmsg = string.Format("remove_script_user_from_swyx for user {0}", curswyxuserid);
        VGglobal.global_log_to_file("admin", errmsg, 1042, 4);
        try
        {
            SWConfigDataClientLib.Proxies.Users.UserEnum userenum = libManager.GetUserEnum();
            userenum.DeleteUserEntry(curswyxuserid);
            userenum.Update();
        }
        catch (Exception ex)
        {
            errmsg = string.Format("{1} Error in remove_Swyx_user_from_swyx on CDS  error {0}", ex.Message, msgnr);
            VGglobal.global_log_to_file("admin", errmsg, 1041, 0);
            return false;
        }
        return true;
    }
    /// <summary>
    /// Deletes every PBX user that ExecuteNameFilter returns for username, using an empty
    /// OrderByList, and calls Update after each deletion. Returns false at the first exception,
    /// after deletions already committed by earlier Update calls.
    /// </summary>
    private static bool remove_script_user_from_swyx(SWConfigDataClientLib.LibManager libManager, string username)
    {
        int msgnr = 5;
        string errmsg = string.Format("remove_script_user_from_swyx for user {0}", username);
        VGglobal.global_log_to_file("admin", errmsg, 1042, 4);
        try
        {
            SWConfigDataClientLib.Proxies.Users.UserEnum userenum = libManager.GetUserEnum();
            OrderByList orderbylist = new OrderByList();
            userenum.ExecuteNameFilter(username, orderbylist);
            foreach (SWConfigDataClientLib.Proxies.Users.UserEntry userentry in userenum.PrimaryCollection)
            {
                userenum.DeleteUserEntry(userentry.UserID);
                userenum.Update();
            }
        }
        catch (Exception ex)
        {
            errmsg = string.Format("{1} Error in remove_Swyx_user_from_swyx on CDS  error {0}", ex.Message, msgnr);
            VGglobal.global_log_to_file("admin", errmsg, 1041, 0);
            return false;
        }
        return true;
    }
    /// <summary>
    /// Uploads each file in the Soundfiles folder of the installation path as a user-scope Greeting
    /// file of PBX user curuserid. Returns 0 without doing anything when updatescriptversion is
    /// true or the installation path is empty. Returns -3 when curuserid is not positive or when
    /// any read or upload throws.
    /// </summary>
    private int uploadsoundfiles(SWConfigDataClientLib.LibManager libManager, int curuserid, bool updatescriptversion)
    {
        int retvalue = 0;
        int pos = 0;
        string errmsg = string.Empty;
        string packagedir = string.Empty;
        if (updatescriptversion)
        {
            return retvalue;
        }
        try
        {
            packagedir = get_registry_installationpath();
            if (packagedir.Length > 0)
            {
                // Appends the folder name with exactly one backslash, whether or not the registry
                // path already ends in one.
                if (packagedir.EndsWith("\\"))
                {
                    packagedir += "Soundfiles";
                }
                else
                {
                    packagedir += "\\Soundfiles";
                }
                if (curuserid > 0)
                {
                    SWConfigDataClientLib.Proxies.Files.FilesFacade FilesFacade = libManager.GetFilesFacade();
                    // EnumerateFiles lists only the folder's top level. The name passed to
                    // AddIpPbxFile is the part after the last separator, or the whole path when
                    // there is none, since LastIndexOf's -1 plus 1 is 0.
                    foreach (string file in System.IO.Directory.EnumerateFiles(packagedir))
                    {
                        pos = file.LastIndexOf(Path.DirectorySeparatorChar) + 1;
                        byte[] fileOnDisk = System.IO.File.ReadAllBytes(file);
                        FilesFacade.AddIpPbxFile(file.Substring(pos), SWConfigDataClientLib.Proxies.Files.FileScope.User, SWConfigDataClientLib.Proxies.Files.PreDefinedFileCategory.Greeting, curuserid, true, false, "soundfile", false, false, "", fileOnDisk, true);
                    }
                }
                else
                {
                    VGglobal.global_log_to_file("admin", string.Format("Not uploading soundfiles (uploadsoundfiles_static) from map: {0}, because curuserid = {1}", packagedir, curuserid), 77, 0);
                    return -3;
                }
            }
        }
        catch (Exception ex)
        {
            errmsg = string.Format("Error in uploading soundfiles: {0}.", ex.Message);
            VGglobal.global_log_to_file("admin", errmsg, 5521, 0);
            retvalue = -3;
        }
        return retvalue;
    }
    /// <summary>
    /// Works out which queue the wizard panel shows and saves its members with
    /// save_queueusers_wizard. The id comes from hiddenrecordsubid when it holds text, otherwise
    /// from the first entry of dropdown queue{paneltype}. A missing dropdown leaves 0 and an
    /// unparsable first entry gives -1, and save_queueusers_wizard ignores both. Non-numeric
    /// hiddenrecordsubid text throws, and the save is skipped with a log.
    /// </summary>
    private void savequeueuserwizard(int paneltype)
    {
        string dropvar;
        int useridvalue = 0;


        try
        {
            VGglobal.global_log_to_file("admin", string.Format("saving  for  paneltype {0}", paneltype), 555, 4);

            dropvar = string.Format("queue{0}", paneltype);
            DropDownList userdropvar = (DropDownList)Page.FindControl(dropvar);
            if (userdropvar != null)
            {
                if (hiddenrecordsubid.Text.Length > 0)
                {
                    useridvalue = Convert.ToInt32(hiddenrecordsubid.Text);
                }
                else
                {
                    try
                    {
                        useridvalue = Convert.ToInt32(userdropvar.Items[0].Value);
                    }
                    catch (Exception)
                    {
                        useridvalue = -1;
                    }
                }
            }
            else
            {
                VGglobal.global_log_to_file("admin", string.Format("Could not find htmlelement with id {0}", dropvar), 77, 0);
            }
            save_queueusers_wizard(useridvalue);
        }
        catch (Exception ex)
        {
            VGglobal.global_log_to_file("admin", string.Format("Error in savequeueuserwizard {0}", ex.Message), 556, 0);
        }
    }
    private void save_queueusers_wizard(int queuenameid)
    {
        // the wizard's panel (type 1) shows queue <queuenameid> (hiddenrecordsubid, the queue queue1 shows); its assigned rows are PBX users
        // (id1 = swyxuserid): they become VisualGroups users with the chosen skin and the queue's members, the others leave the queue
        string sqlstr = string.Empty;
        try
        {
            // Each row's first element is a swyxuserid. A null row list or a non-positive queue id
            // ends the method with nothing changed.
            List<int[]> rows = get_doublepanel_rows(1);
            if (rows == null || queuenameid <= 0)
            {
                return;
            }
            List<int> swyxuserids = new List<int>();
            foreach (int[] row in rows)
            {
                swyxuserids.Add(row[0]);
            }
            DropDownList skin = (DropDownList)Page.FindControl("skin1");
            // The statements run one by one without a transaction, so an exception leaves the ones
            // already executed in place.
            using (SqlConnection con = new SqlConnection(VGglobal.get_registry_generalconnectionstring("admin")))
            {
                con.Open();
                // Removes this queue's members whose user is not among the selected PBX users. IN
                // () is not valid SQL, so an empty selection uses 0, which removes the members of
                // every user except any with swyxuserid 0.
                sqlstr = string.Format("delete from svg_ta_queuemembers where queuenameid = {0} and userid not in (select userid from svg_ta_users where swyxuserid in ({1}))",
                    queuenameid, swyxuserids.Count > 0 ? string.Join(",", swyxuserids) : "0");
                VGglobal.global_log_to_file("admin", sqlstr, 557, 4);
                using (SqlCommand cmd = new SqlCommand(sqlstr, con))
                {
                    cmd.ExecuteNonQuery();
                }
                foreach (int swyxuserid in swyxuserids)
                {
                    // A selected PBX user with no svg_ta_users row gets one copied from
                    // svg_ta_swyxusers, and its new userid is read back; an existing user is set
                    // active again.
                    int userid = Convert.ToInt32(check_user_already_in_usertabel(con, swyxuserid));
                    if (userid == 0)
                    {
                        sqlstr = string.Format("insert into svg_ta_users ([swyxuserid], [name]) select swyxuserid, swyxusername from svg_ta_swyxusers where swyxuserid = {0}", swyxuserid);
                        VGglobal.global_log_to_file("admin", sqlstr, 557, 4);
                        using (SqlCommand cmd = new SqlCommand(sqlstr, con))
                        {
                            cmd.ExecuteNonQuery();
                        }
                        userid = Convert.ToInt32(check_user_already_in_usertabel(con, swyxuserid));
                    }
                    else
                    {
                        sqlstr = string.Format("update svg_ta_users set [active] = 1 where [userid] = {0}", userid);
                        VGglobal.global_log_to_file("admin", sqlstr, 557, 4);
                        using (SqlCommand cmd = new SqlCommand(sqlstr, con))
                        {
                            cmd.ExecuteNonQuery();
                        }
                    }
                    // The NOT EXISTS guard adds each membership only once, with skill level -1 for
                    // new members, so existing members keep their skill level.
                    sqlstr = string.Format("insert into svg_ta_queuemembers (userid, queuenameid, skilllevel) select {0}, {1}, -1 where not exists (select 1 from svg_ta_queuemembers where userid = {0} and queuenameid = {1})", userid, queuenameid);
                    VGglobal.global_log_to_file("admin", sqlstr, 557, 4);
                    using (SqlCommand cmd = new SqlCommand(sqlstr, con))
                    {
                        cmd.ExecuteNonQuery();
                    }
                    // The skin chosen in skin1 is applied to every selected user, new or existing,
                    // whenever one is chosen.
                    if (skin != null && skin.SelectedValue != "")
                    {
                        saveskinforuser(userid, skin.SelectedValue);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            VGglobal.global_log_to_file("admin", string.Format("Error in save_queueusers_wizard {0} executing {1}", ex.Message, sqlstr), 558, 0);
        }
    }


    /// <summary>
    /// Returns text nr in the current language: 1 reads english, while 0 and any other value read
    /// deutsch. An nr above MAX_TEXT gets a fixed "no text" string instead, German for language 0
    /// and English otherwise. When the lookup fails, the German entry is tried.
    /// </summary>
    public string get_tekst(long nr)
    {

        string returnvalue = string.Empty;
        if (nr > MAX_TEXT)
        {
            returnvalue = "Geen tekst";
            try
            {
                switch (get_language())
                {
                    case 1:
                        returnvalue = "No text";
                        break;
                    case 0:
                        returnvalue = "Keine text";
                        break;
                    default:
                        return returnvalue = "No text";
                }
                return returnvalue;
            }
            catch (Exception)
            {
                return returnvalue;
            }
        }
        try
        {
            switch (get_language())
            {
                case 1:
                    return adminvg.english[nr];
                case 0:
                    return adminvg.deutsch[nr];
                default:
                    return adminvg.deutsch[nr];
            }
        }
        catch (Exception)
        {
            VGglobal.global_log_to_file("admin", string.Format("Error in get_tekst {0} max nr {1} language {2}", nr, MAX_TEXT, get_language()), 518, 0);
            return adminvg.deutsch[nr];
        }
    }
    /// <summary>
    /// Reads the language id from Session. When it is absent (ToString on null throws) or not a
    /// number, it is read from the database and cached in Session as a string, so later calls in
    /// that session skip the query. Example: a new session with stored setting "1" gives 1 and sets
    /// Session["language"] to "1".
    /// </summary>
    private static int get_language()
    {
        int langid = 0;
        try
        {
            langid = System.Convert.ToInt32(HttpContext.Current.Session["language"].ToString());
        }
        catch (Exception)
        {
            langid = 0;
            langid = get_language_database();
            HttpContext.Current.Session["language"] = System.Convert.ToString(langid);
        }
        return langid;
    }
    /// <summary>
    /// Returns the adminlanguage setting from svg_ta_globalsettings, or 0 (German) when the row is
    /// missing, its value is not a number, or a query fails.
    /// </summary>
    private static int get_language_database()
    {
        int countrows = 0;
        int pos = 100;
        string sqlstring = string.Empty;
        int iretvalue = 0;
        try
        {
            string general_connectionstring = VGglobal.get_registry_generalconnectionstring("admin");
            using (SqlConnection vgconnection = new SqlConnection(general_connectionstring))
            {
                vgconnection.Open();
                pos = 101;
                sqlstring = string.Format("select count(*) from svg_ta_globalsettings where settingname = 'adminlanguage'", countrows);
                using (SqlCommand cmd = new SqlCommand(sqlstring, vgconnection))
                {
                    VGglobal.global_log_to_file("admin", sqlstring, 344, 4);
                    countrows = (int)cmd.ExecuteScalar();
                }
                pos = 102;
                // The value is read only when the count finds at least one row; with several rows,
                // the first value returned is used.
                if (countrows > 0)
                {
                    pos = 103;
                    sqlstring = string.Format("select settingvalue from svg_ta_globalsettings where settingname = 'adminlanguage'");
                    using (SqlCommand cmd = new SqlCommand(sqlstring, vgconnection))
                    {
                        pos = 104;
                        VGglobal.global_log_to_file("admin", sqlstring, 344, 4);
                        iretvalue = Convert.ToInt32(cmd.ExecuteScalar());
                        pos = 105;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            iretvalue = 0;
            VGglobal.global_log_to_file("admin", string.Format("Error in getting language on pos {1}: {0}", ex.Message, pos), 9123, 0);
        }
        return iretvalue;
    }
    /// <summary>
    /// Switches the portal to English only when the image was clicked at positive coordinates; a
    /// click reported at 0 or below changes nothing. Session is set before get_tekst so the warning
    /// tooltip is already in English. The choice is also stored in the database, the wizard error
    /// kept in Session is dropped, and Timer1 is started with a 200 ms interval.
    /// </summary>
    protected virtual void English_Click(object sender, System.Web.UI.ImageClickEventArgs e)
    {

        VGglobal.global_log_to_file("admin", string.Format("setting langguage to english, clicked {0},{1}", e.X.ToString(), e.Y.ToString()), 3001, 4);
        if (e.X > 0 && e.Y > 0)
        {
            englishflag.ImageUrl = "images/english_selected.png";
            germanflag.ImageUrl = "images/german_unselected.png";
            Session["language"] = System.Convert.ToString("1");
            set_language_database(1);
            warningsign.ToolTip = get_tekst(323);
            try
            {
                Session.Remove("wizardqueueerror");
                VGglobal.global_log_to_file("admin", string.Format("Removing session var"), 8523, 4);
            }
            catch (Exception)
            {
            }
            Timer1.Interval = 200;
            Timer1.Enabled = true;
            VGglobal.global_log_to_file("admin", string.Format("Enabling Timer1 to {0}", 200), 2288, 4);
        }
    }

    public static string get_tekst_static(long nr)
    {
        // get_tekst for the static WebMethods: the language of the session (Session / svg_ta_globalsettings.adminlanguage)
        if (nr < 0 || nr > MAX_TEXT)
        {
            // Negative and too-large numbers both get the fallback text, German for language 0 and
            // English for any other value; within range, language 1 reads english and every other
            // value reads deutsch.
            return (get_language() == 0) ? "Keine text" : "No text";
        }
        try
        {
            switch (get_language())
            {
                case 1:
                    return adminvg.english[nr];
                default:
                    return adminvg.deutsch[nr];
            }
        }
        catch (Exception ex)
        {
            VGglobal.global_log_to_file("admin", string.Format("Error in get_tekst_static {0} max nr {1}: {2}", nr, MAX_TEXT, ex.Message), 519, 0);
            return adminvg.deutsch[nr];
        }
    }
    private void set_language_database(int language)
    {
        // the portal language (0 German, 1 English) is kept in svg_ta_globalsettings.adminlanguage
        int countrows = 0;
        string sqlstring = string.Empty;
        try
        {
            using (SqlConnection vgconnection = new SqlConnection(VGglobal.get_registry_generalconnectionstring("admin")))
            {
                vgconnection.Open();
                sqlstring = "select count(*) from svg_ta_globalsettings where settingname = 'adminlanguage'";
                using (SqlCommand cmd = new SqlCommand(sqlstring, vgconnection))
                {
                    VGglobal.global_log_to_file("admin", sqlstring, 345, 4);
                    countrows = Convert.ToInt32(cmd.ExecuteScalar());
                }
                // Inserts the setting row when the count finds none and updates it otherwise; the
                // value is stored as text, so 1 becomes "1". Errors are only logged, so the
                // Session value the caller set can differ from the stored one.
                if (countrows == 0)
                {
                    sqlstring = "insert into svg_ta_globalsettings (settingname, settingvalue) values ('adminlanguage', @language)";
                }
                else
                {
                    sqlstring = "update svg_ta_globalsettings set settingvalue = @language where settingname = 'adminlanguage'";
                }
                using (SqlCommand cmd = new SqlCommand(sqlstring, vgconnection))
                {
                    cmd.Parameters.AddWithValue("@language", Convert.ToString(language));
                    VGglobal.global_log_to_file("admin", sqlstring, 345, 4);
                    cmd.ExecuteNonQuery();
                }
            }
        }
        catch (Exception ex)
        {
            VGglobal.global_log_to_file("admin", string.Format("Error in set_language_database {0} executing {1}", ex.Message, sqlstring), 9124, 0);
        }
    }
    /// <summary>
    /// Mirror of English_Click for German: the flags are swapped, Session and the database are set
    /// to 0 before the tooltip text is read, the wizard error is dropped, and Timer1 is started at
    /// 200 ms.
    /// </summary>
    protected virtual void German_Click(object sender, System.Web.UI.ImageClickEventArgs e)
    {

        VGglobal.global_log_to_file("admin", string.Format("setting langguage to german, clicked {0},{1}", e.X.ToString(), e.Y.ToString()), 3002, 4);
        if (e.X > 0 && e.Y > 0)
        {
            englishflag.ImageUrl = "images/english_unselected.png";
            germanflag.ImageUrl = "images/german_selected.png";
            Session["language"] = System.Convert.ToString("0");
            set_language_database(0);
            warningsign.ToolTip = get_tekst(323);
            try
            {
                Session.Remove("wizardqueueerror");
                VGglobal.global_log_to_file("admin", string.Format("Removing session var"), 8524, 4);
            }
            catch (Exception)
            {
            }
            Timer1.Interval = 200;
            Timer1.Enabled = true;
            VGglobal.global_log_to_file("admin", string.Format("Enabling Timer1 to {0}", 200), 2288, 4);
        }
    }
}
