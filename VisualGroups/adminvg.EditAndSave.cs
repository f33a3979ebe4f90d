/*
 * Builds the edit form for one admin record type (users, queues, reports, wallboards, call
 * categories, skills and supervisors) and handles its Save and Cancel postbacks. create_admin_edit
 * has a per-type builder add the form body, then appends Cancel and Save buttons. The Save
 * button's client script runs first, and its server handler, Save_Edit, fires only if that script
 * returns true. Save_Edit reads the record id from hiddenrecordid, saves the type's own settings
 * and, for most types, calls save_doublepanel_data. That method parses the panel assignments in
 * hiddendelete with get_doublepanel_rows and brings each relation table in line with them through
 * save_doublepanel_relation. Cancel_Edit and a successful Save_Edit both end by clearing
 * hiddenrecordid and arming Timer1 for 300 ms.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class adminvg : System.Web.UI.Page
{
    /// <summary>
    /// Fills panadmincontenttop with the form for admintype and recordid, then a savecanceldiv
    /// holding Cancel and Save. A recordid of -1 selects the add path for users and supervisors.
    /// For a new supervisor, admintype is switched to adminsupers_vgfromswyx before the buttons are
    /// built, so their IDs and handlers use that type.
    /// </summary>
    private void create_admin_edit(Panel panadmincontenttop, int admintype, int recordid)
    {
        Label lab = new Label();

        VGglobal.global_log_to_file("admin", string.Format("Creating admin_edit for admintype {0} and recordid {1} ", admintype, recordid), 2255, 4);

        if (admintype != (int)VGglobal.vgadmintypes.adminusers_vg &&
            admintype != (int)VGglobal.vgadmintypes.adminqueues_vg &&
            admintype != (int)VGglobal.vgadmintypes.adminreports_vg &&
            admintype != (int)VGglobal.vgadmintypes.adminwallboards_vg &&
            admintype != (int)VGglobal.vgadmintypes.adminskills_vg &&
            admintype != (int)VGglobal.vgadmintypes.admincallcats_vg)
        {
            if (admintype == (int)VGglobal.vgadmintypes.adminusers_vg)
                lab.Text = "<h1>Edit User - edit</h1>";
            if (admintype == (int)VGglobal.vgadmintypes.adminqueues_vg)
                lab.Text = "<h1>Edit Queue - edit</h1>";
            if (admintype == (int)VGglobal.vgadmintypes.adminreports_vg)
                lab.Text = "<h1>Edit Report - edit</h1>";
            if (admintype == (int)VGglobal.vgadmintypes.adminwallboards_vg)
                lab.Text = "<h1>Edit Wallboard - edit</h1>";
            if (admintype == (int)VGglobal.vgadmintypes.admincallcats_vg)
                lab.Text = "<h1>Edit callcategory - edit</h1>";
            if (admintype == (int)VGglobal.vgadmintypes.adminskills_vg)
                lab.Text = "<h1>Edit skill - edit</h1>";

            lab.ID = "601";
            lab.EnableViewState = false;
            panadmincontenttop.Controls.Add(lab);    // add Edit or Add + type name
        }

        // next is done in constructor of edit user, queue, report or wallboard
        if (admintype == (int)VGglobal.vgadmintypes.adminusers_vg)
        {
            // A recordid of -1 means a new user, so the form lists PBX users to pick from instead
            // of loading one user's settings.
            if (recordid == -1)
                add_users_from_swyx(panadmincontenttop, (int)VGglobal.vgadmintypes.adminusers_swyx);
            else
                create_edit_user(panadmincontenttop, recordid);
        }

        if (admintype == (int)VGglobal.vgadmintypes.adminqueues_vg)
            create_edit_queue(panadmincontenttop, recordid);

        if (admintype == (int)VGglobal.vgadmintypes.adminreports_vg)
            create_edit_report(panadmincontenttop, recordid);

        if (admintype == (int)VGglobal.vgadmintypes.adminwallboards_vg)
            create_edit_wallboard(panadmincontenttop, recordid);

        if (admintype == (int)VGglobal.vgadmintypes.admincallcats_vg)
            create_edit_callcategory(panadmincontenttop, recordid);

        if (admintype == (int)VGglobal.vgadmintypes.adminskills_vg)
            create_edit_skill(panadmincontenttop, recordid);

        if (admintype == (int)VGglobal.vgadmintypes.adminsupers_vg)
        {
            if (recordid == -1)
            {
                // A new supervisor is chosen from existing users, and the list is built with the
                // from-PBX supervisor type.
                add_supervisors_from_vg(panadmincontenttop, (int)VGglobal.vgadmintypes.adminsupers_vgfromswyx);
                // Reassigning admintype here sends the Save branch below to the licence-checking
                // case. The Cancel and Save lambdas capture this variable, so they pass the new
                // value too.
                admintype = (int)VGglobal.vgadmintypes.adminsupers_vgfromswyx;
            }
            else
                create_edit_supervisor(panadmincontenttop, recordid);
        }

        add_breaks(panadmincontenttop, 1);

        Literal lit3 = new Literal();
        // Cancel and Save sit in one wrapper div, which is closed after the Save button is added.
        lit3.Text = "<div class=\"savecanceldiv\">";
        panadmincontenttop.Controls.Add(lit3);

        // create cancel button
        Button canceledit = new Button();
        canceledit.Text = get_tekst(90);    // Cancel
        // A dynamically created button fires its Click on postback only if a control with the same
        // ID exists then, so the ID is derived from admintype to stay stable for each form type.
        canceledit.ID = String.Format("canceledit{0}", admintype);
        canceledit.CssClass = "navbuttons";
        // The lambda carries admintype into Cancel_Edit, which needs it only to tell report forms
        // apart.
        canceledit.Click += new EventHandler((s, e) => Cancel_Edit(s, e, admintype));
        canceledit.EnableViewState = false;
        panadmincontenttop.Controls.Add(canceledit);

        // create save button
        Button saveedit = new Button();
        // In Danish the Save caption is padded with a space on each side; other languages use the
        // text as is.
        if (get_language() == (int)VGglobal.languagetypes.Danish)
        {
            saveedit.Text = " " + get_tekst(91) + " ";      // Save changes
        }
        else
            saveedit.Text = get_tekst(91);                  // Save changes

        saveedit.ID = String.Format("saveedit{0}", admintype);
        saveedit.CssClass = "navbuttons";

        // OnClientClick returns the script function's result, so the script can stop the postback
        // by returning false. The server Click handler runs only when it returns true.
        if (admintype == (int)VGglobal.vgadmintypes.adminsupers_vg && recordid == -1)
        {
            // save as new supervisor
            saveedit.OnClientClick = String.Format("return write_doublepaneldata({0},0);", (int)VGglobal.vgadmintypes.adminsupers_vg);
            saveedit.Click += new EventHandler((s, e) => Save_Edit(s, e, (int)VGglobal.vgadmintypes.adminsupers_vg));
        }

        else if (admintype == (int)VGglobal.vgadmintypes.adminusers_vg && recordid == -1)
        {
            // save as new user from swyx
            saveedit.OnClientClick = String.Format("return write_doublepaneldata({0},0);", (int)VGglobal.vgadmintypes.adminusers_swyx);    // 11
            // A new user's selection is saved as the PBX user type, which save_doublepanel_data
            // handles by creating or reactivating users from the PBX list.
            saveedit.Click += new EventHandler((s, e) => Save_Edit(s, e, (int)VGglobal.vgadmintypes.adminusers_swyx));
        }
        else if (admintype == (int)VGglobal.vgadmintypes.adminqueues_vg)        // queues
        {
            // Each type has its own script that writes its form into the hidden fields before
            // posting. The trailing 0 is passed unchanged to every writer.
            saveedit.OnClientClick = String.Format("return write_queuedata({0},0);", admintype);
            saveedit.Click += new EventHandler((s, e) => Save_Edit(s, e, admintype));
        }
        else if (admintype == (int)VGglobal.vgadmintypes.adminwallboards_vg)       // wallboards
        {
            saveedit.OnClientClick = String.Format("return write_wallboarddata({0},0);", admintype);
            saveedit.Click += new EventHandler((s, e) => Save_Edit(s, e, admintype));
        }
        else if (admintype == (int)VGglobal.vgadmintypes.adminreports_vg)       // reports
        {
            saveedit.OnClientClick = String.Format("return write_reportdata({0},0);", admintype);
            saveedit.Click += new EventHandler((s, e) => Save_Edit(s, e, admintype));
        }
        else if (admintype == (int)VGglobal.vgadmintypes.admincallcats_vg)       // callcats
        {
            saveedit.OnClientClick = String.Format("return write_callcatdata({0},0);", admintype);
        }
        else if (admintype == (int)VGglobal.vgadmintypes.adminskills_vg)       // skills
        {
            saveedit.OnClientClick = String.Format("return write_skilldata({0},0);", admintype);
            saveedit.Click += new EventHandler((s, e) => Save_Edit(s, e, admintype));
        }
        else if (admintype == (int)VGglobal.vgadmintypes.adminusers_vg)       // users
        {
            saveedit.OnClientClick = String.Format("return addorsaveuser({0});", admintype);
            saveedit.Click += new EventHandler((s, e) => Save_Edit(s, e, admintype));
        }
        else if (admintype == (int)VGglobal.vgadmintypes.adminsupers_vg)       // supervisors
        {
            saveedit.OnClientClick = String.Format("return addorsavesupervisor({0});", admintype);
            saveedit.Click += new EventHandler((s, e) => Save_Edit(s, e, admintype));
        }
        else if (admintype == (int)VGglobal.vgadmintypes.adminsupers_vgfromswyx)
        {
            // Supervisors/Users' roles

            // Check for logged in users for supervisors
            bool more = false;
            // These are ref outputs of get_licenses_loc. If the lookup throws, maximum and
            // loggedinsupers stay 0 and are still passed to the script.
            int seats = 0;
            int seatsused = 0;
            int maximum = 0;
            int lappar = -1;
            int loggedinsupers = 0;

            try
            {
                get_licenses_loc(3, -1, ref more, ref seats, ref seatsused, ref lappar, ref maximum, 10);

                using (SqlConnection con = new SqlConnection(VGglobal.get_registry_generalconnectionstring("admin")))
                {
                    con.Open();
                    // Counts active users with role 2, the value create_edit_user's role drop-down
                    // gives to its supervisor item.
                    using (SqlCommand com = new SqlCommand("select count(*) from dbo.svg_ta_users where active = 1 and role = 2", con))
                    {
                        loggedinsupers = Convert.ToInt32(com.ExecuteScalar());
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure is only logged, and the button is still built with whatever values
                // were set before it.
                VGglobal.global_log_to_file("admin", String.Format("Error ({2}) in creating admin_edit for admintype {0} and recordid {1} ", admintype, recordid, ex.Message), 2255, 4);
            }

            VGglobal.global_log_to_file("admin", String.Format("return sulic_write_doublepaneldata({0},0, {1}, {2});", admintype, maximum, loggedinsupers), 2255, 4);
            // The script gets the type, the licence maximum and the current supervisor count, e.g.
            // "return sulic_write_doublepaneldata(<type>,0, 5, 3);" for a maximum of 5 and 3
            // active supervisors.
            saveedit.OnClientClick = String.Format("return sulic_write_doublepaneldata({0},0, {1}, {2});", admintype, maximum, loggedinsupers);
            saveedit.Click += new EventHandler((s, e) => Save_Edit(s, e, admintype));
        }
        else
        {
            saveedit.OnClientClick = String.Format("return write_doublepaneldata({0},0);", admintype);
        }

        saveedit.EnableViewState = false;
        panadmincontenttop.Controls.Add(saveedit);

        Literal lit4 = new Literal();
        lit4.Text = "</div>";
        panadmincontenttop.Controls.Add(lit4);
    }

    public void CancelRef_Click(Object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Leaves the form without saving. For a report form it first drops the report type kept in
    /// session, then clears hiddenrecordid and arms Timer1 to fire after 300 ms.
    /// </summary>
    private void Cancel_Edit(Object sender, EventArgs e, int admintype)
    {
        if (admintype == (int)VGglobal.vgadmintypes.adminreports_vg)  // if were coming from report edit option
        {
            try
            {
                Session.Remove("reporttypevar");
            }
            catch (Exception ex)
            {
                VGglobal.global_log_to_file("admin", String.Format("error removing session {0}", ex.Message), 123, 4);
            }
        }

        VGglobal.global_log_to_file("admin", String.Format("cancel edit for admintype {0}", admintype), 97, 4);
        hiddenrecordid.Text = "";   // Unlocks user and reinitialize global vars
        Timer1.Interval = 300;
        Timer1.Enabled = true;
        VGglobal.global_log_to_file("admin", String.Format("Enabling Timer1 to {0}", 300), 2288, 4);
    }

    /// <summary>
    /// Dispatches the save by admintype. When a step reports failure it returns early, without
    /// clearing hiddenrecordid or arming Timer1, so the form stays as it was.
    /// </summary>
    private void Save_Edit(Object sender, EventArgs e, int admintype)
    {
        int userid = 0;

        VGglobal.global_log_to_file("admin", String.Format("Save edit for admintype {0}", admintype), 96, 4);

        try
        {
            // hiddenrecordid holds the id of the record being edited; empty or non-numeric text
            // falls back to 0.
            userid = Convert.ToInt32(hiddenrecordid.Text);
        }
        catch (Exception)
        {
            userid = 0;
        }

        if (admintype == (int)VGglobal.vgadmintypes.adminusers_swyx || admintype == (int)VGglobal.vgadmintypes.adminusers_vg)      // users to save for
        {
            save_skin_for_user(userid);     // save skin/language
            save_doublepanel(admintype, userid);
            save_doublepanel_data(admintype, userid);
        }
        else if (admintype == (int)VGglobal.vgadmintypes.adminqueues_vg)       // queues to save for
        {
            // userid is replaced by the result of save_queue_vars, so the panels and settings
            // below are saved under the id it returns. A result below 1 stops the save here.
            if ((userid = save_queue_vars(admintype, userid)) < 1)
                return;

            save_doublepanel(admintype, userid);
            save_queue_settings(userid);
            save_doublepanel_data(admintype, userid);
        }
        else if (admintype == (int)VGglobal.vgadmintypes.adminwallboards_vg)       // wallboards
        {
            // As for queues, the wallboard is saved first and its returned id is used for the
            // panel data and sub-settings. Below 1 stops the save.
            if ((userid = save_wallboard_vars(userid)) < 1)
                return;

            save_doublepanel_data(admintype, userid);
            save_wallboard_subsettings(userid);
        }
        else if (admintype == (int)VGglobal.vgadmintypes.adminskills_vg || admintype == (int)VGglobal.vgadmintypes.adminsupers_vg ||
            admintype == (int)VGglobal.vgadmintypes.adminsupers_vgfromswyx)       // users of a skill, queues and users of a supervisor, new supervisors
        {
            // These types store only panel assignments. A false result, such as a refused
            // supervisor role, ends the save before the timer is armed.
            if (!save_doublepanel_data(admintype, userid))
                return;
        }
        else if (admintype == (int)VGglobal.vgadmintypes.adminreports_vg)       // reports for
        {
            try
            {
                // The report type kept in session is dropped before saving, in the same way as
                // Cancel_Edit does.
                Session.Remove("reporttypevar");
            }
            catch (Exception ex)
            {
                VGglobal.global_log_to_file("admin", String.Format("error removing session {0}", ex.Message), 123, 4);
            }

            // A negative result from save_report_admin keeps the form open.
            if (save_report_admin(userid) < 0)
                return;
        }

        hiddenrecordid.Text = "";     // Unlocks user and reinitialize global vars
        Timer1.Interval = 300;
        Timer1.Enabled = true;
        VGglobal.global_log_to_file("admin", String.Format("Enabling Timer1 to {0}", 300), 2288, 4);
    }

    // The assigned (right) side of a double panel as the page's script wrote it into hiddendelete:
    // "<type>:<owner>:<row>;<row>..." joined by "|", row = "<id1>,<id2>[,<value of each drop-down>]". null: the form has no such panel
    private List<int[]> get_doublepanel_rows(int paneltype)
    {
        // Example: with hiddendelete "3:12:5,7,2,1,0;8,7,0,0,0|103:12:4,0,3" and paneltype 3, the
        // first part matches and yields rows {5,7,2,1,0} and {8,7,0,0,0}. The 103 part is never
        // looked at.
        foreach (string panel in hiddendelete.Text.Split('|'))
        {
            string[] parts = panel.Split(':');
            // Only the first part with exactly three fields and a matching type is used. The owner
            // field, parts[1], is not read; callers pass the owner themselves.
            if (parts.Length == 3 && parts[0] == Convert.ToString(paneltype))
            {
                List<int[]> rows = new List<int[]>();
                foreach (string row in parts[2].Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] values = row.Split(',');
                    int[] ids = new int[values.Length];
                    for (int i = 0; i < values.Length; i++)
                        int.TryParse(values[i], out ids[i]);
                    rows.Add(ids);
                }
                // A panel that is present but has no rows returns an empty list, not null.
                // save_doublepanel_relation then deletes every row of that owner.
                return rows;
            }
        }
        VGglobal.global_log_to_file("admin", String.Format("Double panel {0} not found in hiddendelete", paneltype), 5291, 4);
        return null;
    }

    // Keeps the relation table of a double panel as the form shows it: rows no longer assigned are deleted, new ones inserted,
    // the others get the values of their drop-downs or their place in the list (sequence)
    private void save_doublepanel_relation(SqlConnection con, int paneltype, string table, string ownercolumn, int owner, string membercolumn, int idindex)
    {
        // A null result (panel not in the form) or an owner below 1 (record not saved) leaves the
        // table untouched.
        List<int[]> rows = get_doublepanel_rows(paneltype);
        if (rows == null || owner < 1)
            return;
        // members starts with "0" so the final "not in" list is never empty. Each kept member id
        // is appended to it.
        string members = "0";
        int sequence = 0;
        foreach (int[] row in rows)
        {
            // idindex picks the member id within the row: 0 when it is the first value, 1 when it
            // is the second, as for the user id in queue panel 4 rows.
            if (row.Length <= idindex || row[idindex] < 1)
                continue;
            members += "," + Convert.ToString(row[idindex]);
            // sequence counts only kept rows, so it is the 1-based position of the row among the
            // valid rows, in form order.
            sequence++;
            List<string> columns = new List<string>();
            List<string> values = new List<string>();
            if ((paneltype == 3 || paneltype == 4) && row.Length >= 5)
            {
                // drop-downs: calls before moving on (mode % 100 / 2), jump time (mode / 100), call-back priority
                columns.Add("mode"); values.Add(Convert.ToString(row[3] * 100 + row[2] * 2));
                columns.Add("priority"); values.Add(Convert.ToString(row[4]));
            }
            else if ((paneltype == 103 || paneltype == 15) && row.Length >= 3)
            {
                // For skill panels the third value is the skill level, e.g. row {4,0,3} stores
                // skilllevel 3.
                columns.Add("skilllevel"); values.Add(Convert.ToString(row[2]));
            }
            else if (paneltype != 121)
            {
                // Panel 121 gets neither values nor a sequence. Its existing rows are skipped by
                // the continue below, and only new members are inserted.
                columns.Add("sequence"); values.Add(Convert.ToString(sequence));
            }
            // Existence of this owner/member pair decides between insert and update.
            string sql = String.Format("select count(*) from {0} where {1} = {2} and {3} = {4}", table, ownercolumn, owner, membercolumn, row[idindex]);
            int found;
            using (SqlCommand cmd = new SqlCommand(sql, con))
                found = Convert.ToInt32(cmd.ExecuteScalar());
            if (found == 0)
                sql = String.Format("insert into {0} ({1}, {2}{3}) values ({4}, {5}{6})", table, ownercolumn, membercolumn,
                    columns.Count > 0 ? ", " + String.Join(", ", columns) : "", owner, row[idindex], values.Count > 0 ? ", " + String.Join(", ", values) : "");
            else if (columns.Count > 0)
                sql = String.Format("update {0} set {1} where {2} = {3} and {4} = {5}", table,
                    String.Join(", ", columns.Select((c, i) => c + " = " + values[i])), ownercolumn, owner, membercolumn, row[idindex]);
            else
                continue;
            VGglobal.global_log_to_file("admin", sql, 5292, 4);
            using (SqlCommand cmd = new SqlCommand(sql, con))
                cmd.ExecuteNonQuery();
        }
        // Rows of this owner whose member is no longer in the form are removed. For example,
        // members "0,5,8" for user 12 on panel 3 deletes every queue membership of that user
        // except queues 5 and 8.
        string delete = String.Format("delete from {0} where {1} = {2} and {3} not in ({4})", table, ownercolumn, owner, membercolumn, members);
        VGglobal.global_log_to_file("admin", delete, 5293, 4);
        using (SqlCommand cmd = new SqlCommand(delete, con))
            cmd.ExecuteNonQuery();
    }

    // Saves the double panels of an edit form (hiddendelete) for the record saved (recordid), and what follows from them:
    // new VisualGroups users from the PBX, skill-based queue members, the PBX parallel group of a queue, new supervisors
    private bool save_doublepanel_data(int admintype, int recordid)
    {
        // sql is declared outside the try so the catch can log the statement that was running when
        // a failure happened.
        string sql = string.Empty;
        List<int> skillqueues = new List<int>();
        int callstrategy = 0;
        int ignore_away = 0;
        VGglobal.global_log_to_file("admin", String.Format("save_doublepanel_data for admintype {0} and recordid {1}: {2}", admintype, recordid, hiddendelete.Text), 5294, 4);
        try
        {
            using (SqlConnection con = new SqlConnection(VGglobal.get_registry_generalconnectionstring("admin")))
            {
                con.Open();
                if (admintype == (int)VGglobal.vgadmintypes.adminusers_swyx)
                {
                    // users from the PBX become (again) active VisualGroups users with the chosen wrap-up time mode and skin
                    DropDownList aftercall = (DropDownList)Page.FindControl("aftercall11");
                    DropDownList skin = (DropDownList)Page.FindControl("skin11");
                    // Here row[0] is the PBX user id. A missing panel gives an empty list, so no
                    // users are added.
                    foreach (int[] row in get_doublepanel_rows(admintype) ?? new List<int[]>())
                    {
                        // A result of 0 means the PBX user has no VisualGroups user yet and
                        // selects the insert. Any other value is that user's id, which is
                        // reactivated.
                        int userid = (int)check_user_already_in_usertabel(con, row[0]);
                        if (userid == 0)
                            sql = "insert into svg_ta_users (swyxuserid, name, aftercalltimemode) select swyxuserid, swyxusername, @aftercall from svg_ta_swyxusers where swyxuserid = @swyxuserid";
                        else
                            sql = "update svg_ta_users set active = 1, deactivationdate = null, aftercalltimemode = @aftercall where userid = @userid";
                        VGglobal.global_log_to_file("admin", sql, 5295, 4);
                        using (SqlCommand cmd = new SqlCommand(sql, con))
                        {
                            cmd.Parameters.AddWithValue("@aftercall", aftercall != null ? Convert.ToInt32(aftercall.SelectedValue) : 1);
                            cmd.Parameters.AddWithValue("@swyxuserid", row[0]);
                            // All three parameters are added for both statements; each statement
                            // uses only the ones it names.
                            cmd.Parameters.AddWithValue("@userid", userid);
                            cmd.ExecuteNonQuery();
                        }
                        if (userid == 0)
                        {
                            // After an insert the new user's id is read back, so the skin below is
                            // saved for that new user.
                            using (SqlCommand cmd = new SqlCommand("SELECT CAST(@@IDENTITY AS INT)", con))
                                userid = Convert.ToInt32(cmd.ExecuteScalar());
                        }
                        if (skin != null && skin.SelectedValue != "")
                            saveskinforuser(userid, skin.SelectedValue);
                    }
                }
                if (admintype == (int)VGglobal.vgadmintypes.adminusers_vg)
                {
                    // Each call maps a panel type to its relation table, owner column and member
                    // position. A user's queues (3) and skills (103) are stored with recordid as
                    // the owner.
                    save_doublepanel_relation(con, 3, "svg_ta_queuemembers", "userid", recordid, "queuenameid", 0);
                    save_doublepanel_relation(con, 103, "svg_ta_userskills", "userid", recordid, "skillid", 0);
                }
                if (admintype == (int)VGglobal.vgadmintypes.adminqueues_vg)
                {
                    // Queue panel 4 rows carry the user id second, which is why idindex is 1.
                    // Their later values become mode and priority.
                    save_doublepanel_relation(con, 4, "svg_ta_queuemembers", "queuenameid", recordid, "userid", 1);
                    save_doublepanel_relation(con, 204, "svg_ta_queueskills", "queuenameid", recordid, "skillid", 0);
                    save_doublepanel_relation(con, 104, "svg_ta_queuecallcategories", "queuenameid", recordid, "callcategoryid", 0);
                }
                if (admintype == (int)VGglobal.vgadmintypes.adminwallboards_vg)
                {
                    save_doublepanel_relation(con, 9, "svg_ta_wallboardqueues", "wallboardid", recordid, "queuenameid", 0);
                    save_doublepanel_relation(con, 109, "svg_ta_wallboardusers", "wallboardid", recordid, "userid", 1);
                }
                if (admintype == (int)VGglobal.vgadmintypes.adminskills_vg)
                    save_doublepanel_relation(con, 15, "svg_ta_userskills", "skillid", recordid, "userid", 0);
                if (admintype == (int)VGglobal.vgadmintypes.adminsupers_vg)
                {
                    save_doublepanel_relation(con, 21, "svg_ta_supervisorqueues", "supervisorid", recordid, "queuenameid", 0);
                    save_doublepanel_relation(con, 121, "svg_ta_supervisorusers", "supervisorid", recordid, "userid", 1);
                }
                if (admintype == (int)VGglobal.vgadmintypes.adminsupers_vgfromswyx)
                {
                    // the supervisor role, as far as the supervisor licence allows (saveuserinforole refuses beyond it)
                    foreach (int[] row in get_doublepanel_rows(admintype) ?? new List<int[]>())
                    {
                        // row[1] is the user id. The user's current wrap-up mode is read so it is
                        // passed unchanged to saveuserinforole.
                        sql = String.Format("select aftercalltimemode from svg_ta_users where userid = {0}", row[1]);
                        int aftercallmode;
                        using (SqlCommand cmd = new SqlCommand(sql, con))
                            aftercallmode = Convert.ToInt32(cmd.ExecuteScalar());
                        string answer = saveuserinforole(row[1], aftercallmode, false, (int)VGglobal.VG_roletype.SWYX_SPEC_ROLE_LEADER);
                        // A "-1:" prefix marks a refusal. The text after it is shown to the admin
                        // and the remaining rows are not processed, but roles already given to
                        // earlier rows stay saved.
                        if (answer.StartsWith("-1:"))
                        {
                            create_adminerrormessage(answer.Substring(3));
                            return false;
                        }
                    }
                }
                // members of skill-based queues follow the skills of queues and users
                sql = "select queuenameid from svg_ta_queuenames where active = 1 and callstrategy >= 4";
                // Active queues with callstrategy 4 or higher are collected for every type, but
                // only user and skill saves use the list below.
                using (SqlCommand cmd = new SqlCommand(sql, con))
                using (SqlDataReader reader = cmd.ExecuteReader())
                    while (reader.Read())
                        skillqueues.Add(reader.GetInt32(0));
                // This query runs for every type, with recordid as the queue id, but its values
                // are read only for queue saves.
                sql = String.Format("select callstrategy, case when ignore_away = 1 then 1 else 0 end from svg_ta_queuenames where queuenameid = {0}", recordid);
                using (SqlCommand cmd = new SqlCommand(sql, con))
                using (SqlDataReader reader = cmd.ExecuteReader())
                    if (admintype == (int)VGglobal.vgadmintypes.adminqueues_vg && reader.Read())
                    {
                        callstrategy = reader.GetInt32(0);
                        ignore_away = reader.GetInt32(1);
                    }
            }
            // After a user's or a skill's assignments change, each collected skill-based queue is
            // passed to update_skilllevel.
            if (admintype == (int)VGglobal.vgadmintypes.adminusers_vg || admintype == (int)VGglobal.vgadmintypes.adminskills_vg)
                foreach (int queuenameid in skillqueues)
                    update_skilllevel(queuenameid, 0);
            if (admintype == (int)VGglobal.vgadmintypes.adminqueues_vg)
            {
                update_skilllevel(recordid, 0);
                // the PBX group "VisualGroups parallel <id>" of a queue with strategy 5 (parallel) follows its members
                string groupmembers = string.Empty;
                // Builds an "id-id-" string from the user ids in panel 4, e.g. rows {x,5,...} and
                // {x,9,...} give "5-9-". A missing panel gives an empty string.
                foreach (int[] row in get_doublepanel_rows(4) ?? new List<int[]>())
                    groupmembers += String.Format("{0}-", row[1]);
                check_pargroup(4, recordid, groupmembers);
                // callstrategy and ignore_away stay 0 when the queue row was not read, and then
                // wallboardtrace is skipped.
                if (callstrategy == 5)
                    wallboardtrace(recordid, callstrategy, ignore_away, 0);
            }
        }
        catch (Exception ex)
        {
            // The failure is logged with the last statement and returned as false. Statements that
            // ran before it stay in effect, since no transaction is used.
            VGglobal.global_log_to_file("admin", String.Format("Error in save_doublepanel_data for admintype {0} and recordid {1}: {2} executing {3}", admintype, recordid, ex.Message, sql), 5296, 0);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Reads the user's name, PBX id, wrap-up mode and role, and adds the heading, skin and wrap-up
    /// drop-downs and a role block. It then adds the skills panel (103) if active skills exist,
    /// followed by the user's queue panel. If no user row is found, only the closing div and the
    /// panels are added.
    /// </summary>
    private void create_edit_user(Panel panadmincontenttop, int recordid)
    {
        String connectionString;
        String sql;
        SqlDataReader myReader;
        // ret records how far the method got, so the log in the catch shows the step that failed.
        int ret = 0;
        int swyxid = -1;
        int skin = 0;
        int skillcount = 0;
        // recordscount starts at 1 and is set to the user's role. In the role drop-down, 1 is user
        // and 2 is supervisor.
        int recordscount = 1;

        try
        {
            connectionString = VGglobal.get_registry_generalconnectionstring("admin");

            using (SqlConnection sqlConnection1 = new SqlConnection(connectionString))
            {
                sqlConnection1.Open();

                sql = String.Format("select dbo.svg_ta_users.name, dbo.svg_ta_users.swyxuserid , dbo.svg_ta_users.aftercalltimemode, dbo.svg_ta_users.role from dbo.svg_ta_users where userid = {0}", recordid);
                VGglobal.global_log_to_file("admin", String.Format("Executing {0} in create_edit_user {1} ", sql, recordid), 8943, 4);

                using (SqlCommand myCommand = new SqlCommand(sql, sqlConnection1))
                {
                    ret = 1034; // a step that might thrown an exception

                    myCommand.CommandType = CommandType.Text;
                    myReader = myCommand.ExecuteReader();

                    ret = 2000; // a step that might thrown an exception

                    if (myReader.Read())
                    {
                        Label lab2 = new Label();        // Label containing user name
                        if (!myReader.IsDBNull(0))
                        {
                            // replace [Name] with username
                            lab2.Text = String.Format("<h1>{0}</h1>", get_tekst(92).Replace("[Name]", String.Format("{0}", myReader.GetString(0))));     // Edit user [Name]
                        }
                        else
                            lab2.Text = String.Format("<h1>Edit User '{0}'</h1>", "");

                        lab2.ID = "edit31";
                        lab2.EnableViewState = false;
                        panadmincontenttop.Controls.Add(lab2);    // add Edit or Add + type name
                        add_breaks(panadmincontenttop, 2);
                        // Skin label
                        Label lab3 = new Label();
                        lab3.Text = get_tekst(93);                  // Designated skin
                        lab3.ID = "edit32";
                        panadmincontenttop.Controls.Add(lab3);
                        add_breaks(panadmincontenttop, 2);

                        int too = 0;
                        try
                        {
                            // The session value decides whether the skin controls are shown. A
                            // missing value converts to 0, and -1 hides the skin label and
                            // drop-down and skips filling them.
                            too = Convert.ToInt32(Session["queuecreator"]);
                        }
                        catch (Exception ex)
                        {
                            VGglobal.global_log_to_file("admin", String.Format("Error getting queuecreator {0}", ex.Message), 733, 0);
                            too = 0;
                        }

                        // Drop list for skins
                        DropDownList drop2 = new DropDownList();

                        // skins
                        Label lab6 = new Label();
                        lab6.Text = get_tekst(30);          // skins
                        lab6.ID = "edit33";
                        lab6.Width = 250;
                        lab6.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");    // alter the lables position
                        lab6.EnableViewState = false;
                        if (too == -1)   // not displaying stand-alone admin tools
                            lab6.Style.Add("display", "none");
                        panadmincontenttop.Controls.Add(lab6);

                        if (!myReader.IsDBNull(1))
                            swyxid = myReader.GetInt32(1);

                        if (!myReader.IsDBNull(2))
                            skin = myReader.GetInt32(2);

                        if (!myReader.IsDBNull(3))
                            recordscount = myReader.GetInt32(3);

                        if (!(too == -1))   // not displaying stand-alone admin tools
                            fill_drop_with_skins(drop2, swyxid, 8000);

                        drop2.ID = "skinedit3";
                        drop2.EnableViewState = false;
                        if (too == -1)   // not displaying stand-alone admin tools
                            drop2.Style.Add("display", "none");

                        panadmincontenttop.Controls.Add(drop2);
                        add_breaks(panadmincontenttop, 2);

                        // Aftercall mode label
                        Label lab4 = new Label();
                        lab4.Text = get_tekst(456);                 // aftercall label
                        lab4.ID = "aflab33";
                        lab4.Width = 250;
                        lab4.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");    // alter the lables position
                        lab4.EnableViewState = false;
                        panadmincontenttop.Controls.Add(lab4);

                        // Drop list for aftercall modes
                        DropDownList drop4 = new DropDownList();
                        drop4.ID = "aftercalledit3";

                        ListItem listi0 = new ListItem();
                        listi0.Text = get_tekst(457);
                        listi0.Value = "0";
                        drop4.Items.Add(listi0);

                        ListItem listi1 = new ListItem();
                        listi1.Text = get_tekst(458);
                        listi1.Value = "1";
                        drop4.Items.Add(listi1);

                        ListItem listi2 = new ListItem();
                        listi2.Text = get_tekst(459);
                        listi2.Value = "2";
                        drop4.Items.Add(listi2);

                        ListItem listi3 = new ListItem();
                        listi3.Text = get_tekst(498);
                        listi3.Value = "3";
                        drop4.Items.Add(listi3);

                        if (recordid > 0)     // if recordid is 0 the we're creating a new record
                        {
                            // SelectedValue has to match an item, 0 to 3. Any other stored mode
                            // makes the setter throw, which ends in the catch with the form only
                            // partly built.
                            drop4.SelectedValue = Convert.ToString(skin);
                        }

                        panadmincontenttop.Controls.Add(drop4);

                        // role label and dropdown for role (supervisor or user)
                        bool more = false;
                        int noseats = 0;
                        int usedseats = 0;
                        int maxapp = 0;
                        int lappar = -1;

                        get_licenses_loc(3, -1, ref more, ref noseats, ref usedseats, ref lappar, ref maxapp, 11);

                        Literal lit3 = new Literal();           // div for wrapping items to be hidden / displayed
                        // The role block is hidden only when there is no supervisor licence
                        // maximum and the user has role 1. For example, maxapp 0 with role 2 still
                        // shows it.
                        if (maxapp == 0 && recordscount == 1)    // no supervisor licence on this server
                            lit3.Text = "<div id=\"rolediv\" style=\"display:none;\">";
                        else
                            lit3.Text = "<div id=\"rolediv\" style=\"display:block;\">";

                        panadmincontenttop.Controls.Add(lit3);

                        Label lab5 = new Label();       // label role
                        lab5.Text = get_tekst(610);          // role
                        lab5.ID = "roleusertxt";
                        lab5.Width = 250;
                        lab5.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");    // alter the lables position
                        lab5.Style.Add(HtmlTextWriterStyle.Display, "none");    // hide user role for a while
                        lab5.EnableViewState = false;
                        panadmincontenttop.Controls.Add(lab5);

                        DropDownList drop5 = new DropDownList();        // drop for role
                        drop5.ID = "roleuserdrop";
                        drop5.Style.Add(HtmlTextWriterStyle.Display, "none");    // hide user role for a while

                        ListItem listi4 = new ListItem();       // user
                        listi4.Text = get_tekst(611);
                        listi4.Value = "1";
                        drop5.Items.Add(listi4);

                        ListItem listi5 = new ListItem();       // supervisor
                        listi5.Text = get_tekst(612);
                        listi5.Value = "2";
                        drop5.Items.Add(listi5);

                        if (recordid > 0)     // if recordid is 0 the we're creating a new record
                        {
                            // The stored role preselects the drop-down. A role other than 1 or 2
                            // throws in the same way as the wrap-up drop-down above.
                            drop5.SelectedValue = Convert.ToString(recordscount);
                        }

                        panadmincontenttop.Controls.Add(drop5);
                    }

                    // The rolediv opened above is closed after the reader, even when no user row
                    // was read; in that case a lone "</div>" is emitted.
                    myReader.Close();
                }

                Literal lit4 = new Literal();   // end of div for wrapping items to be hidden / displayed
                lit4.Text = "</div>";
                panadmincontenttop.Controls.Add(lit4);

                // The count decides whether the skills panel is shown: it appears only when at
                // least one active skill exists.
                sql = String.Format("select count(*) from {0} where active = 1", VGglobal.VGTable.svg_ta_skills.ToString());

                using (SqlCommand myCommand2 = new SqlCommand(sql, sqlConnection1))
                {
                    myCommand2.CommandType = CommandType.Text;
                    skillcount = Convert.ToInt32(myCommand2.ExecuteScalar());
                }
            }

            if (skillcount > 0)
            {
                add_breaks(panadmincontenttop, 2);
                // Panel 103 holds the user's skills, which save_doublepanel_data stores in
                // svg_ta_userskills.
                create_doublepanel(panadmincontenttop, 103, recordid);
            }

            add_breaks(panadmincontenttop, 2);

            create_doublepanel(panadmincontenttop, (int)VGglobal.vgadmintypes.adminusers_vg, recordid);

            // The script name carries the admin type, giving a call such as
            // "adjustdrops_<type>();".
            string batch = String.Format("adjustdrops_{0}();", (int)VGglobal.vgadmintypes.adminusers_vg);

            // Runs the script when the page loads. A second registration with the same type and
            // key ("critenab") in one request is ignored.
            System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, typeof(float), "critenab", batch, true);
        }
        catch (Exception ex)
        {
            // ret shows the stage: 0 means the failure came before the user query ran, 1034 means
            // it came while that query executed, and 2000 means any later step.
            VGglobal.global_log_to_file("admin", String.Format("{1} exception error in create_edit_user: {0}", ex.Message, ret), 55532, 0);
        }
    }
}
