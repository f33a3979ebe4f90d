/*
 * Saves the assignments edited on a two-panel admin page, where each table row is one record that
 * is either assigned or not and can be moved between the panels. is_genrowvisible reads a row's
 * checkboxes to decide whether it belongs in panel 0 or panel 1 and passes that panel's filters.
 * show_genrows turns that answer into CSS display on each row, and cleanup_vars resets the filter
 * controls. save_doublepanel walks the rows of the panel-0 table and writes the pending moves that
 * pass the filters to the queue-member table, creating or reactivating user rows and, for some
 * panel types, adding users to a status group on the remote configuration service; it then resets
 * the filters and redraws both panels. All state lives in page controls found by composed ids such
 * as genassigned{type}_{row}, so the methods rely on those id patterns matching the generated
 * markup.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using System.Data.SqlClient;
using SWConfigDataClientLib;
using Proxies = SWConfigDataClientLib.Proxies;
public partial class adminvg : System.Web.UI.Page
{
    /// <summary>
    /// Parses a time typed on screen into a 24-hour hour and a minute, written through the ref
    /// arguments only when it returns true. The first part is always the hour; an "am" or "pm" part
    /// converts it from 12-hour form, and any other later part becomes the minute. Failures are
    /// logged and return false, leaving selhour and selminute as the caller passed them.
    /// </summary>
    private bool analyse_time_onscreen(String toanalyse, ref int selhour , ref int selminute)
    {
        // -1 marks "not read yet": while hour is -1 the current part is taken as the hour, and min
        // keeps -1 if the string has no minute part.
        int hour = -1;
        int min = -1;
        
        try
        {
            // An exact empty string returns false without logging. A null string passes this test,
            // then throws at Trim, and the catch below logs it and returns false.
            if (toanalyse == String.Empty)
            {
                return false;
            }

            // Colons and spaces both separate parts, so "9:30 pm" becomes ["9", "30", "pm"]. Two
            // separators side by side produce an empty part, which makes Convert.ToInt32 throw and
            // sends the call to the catch.
            String[] numbers = toanalyse.Trim().Split(new char[] { ':', ' ' });

            foreach (String element in numbers)
            {
                if (hour == -1)
                {
                    hour = Convert.ToInt32(element);
                }
                else
                {
                    // The comparison ignores case, so "PM", "Pm" and "pm" are handled the same
                    // way.
                    if (String.Compare(element, "pm", true) == 0 || String.Compare(element, "am", true) == 0 )
                    {
                        // 12-hour conversion: "9:30 pm" gives 9 % 12 = 9, plus 12 = 21. "12:15 am"
                        // gives 12 % 12 = 0, and "12:15 pm" gives 0 + 12 = 12.
                        hour = hour % 12;
                        if (String.Compare(element, "pm", true) == 0)
                        {
                            hour = hour + 12;
                        }
                    }
                    else
                    {
                        // Any part that is not am or pm becomes the minute, and no range check is
                        // made, so "9:75" returns minute 75.
                        min = Convert.ToInt32(element);
                    }

                }
            }

            // The final % 24 wraps hours typed in 24-hour form past the day: "25:00" gives 1, and
            // "14:05" stays 14 with minute 5.
            selhour = hour % 24 ;
            selminute = min;
            
            return true;
        }
        catch (Exception eError)
        {
            // Any exception from Trim or Convert lands here and is logged with event code 76
            // together with the input text.
            VGglobal.global_log_to_file("admin", String.Format("Could not transform time {0} in Datetime error: {1}", toanalyse, eError.Message), 76, 0);
            return false;
        }
    }

    /// <summary>
    /// Sets the CSS display of every generated row in one panel, where mode 0 or 1 picks the panel
    /// and paneltype picks the admin screen. The table's row count is the number of rows to visit.
    /// Rows are looked up by id with a 1-based number rather than through table.Rows, so a row
    /// whose id does not match is logged and skipped.
    /// </summary>
    private void show_genrows(int mode , int paneltype)
    {
        String id;
        int i;
        int rowcount;
        // The table id has the form gentab{mode}_{paneltype}, for example gentab1_3 for panel 1 of
        // panel type 3.
        id = String.Format("gentab{0}_{1}", mode, paneltype);
        Table table0_0 = (Table)Page.FindControl(id);
        if (table0_0 != null)
        {
            rowcount = table0_0.Rows.Count;
            // Rows are numbered from 1 up to and including the table's row count, which matches
            // the genrow ids the lookup below expects.
            for (i = 1; i <= rowcount; i++)
            {
                id = String.Format("genrow{0}_{1}_{2}", mode, paneltype, i);
                TableRow row = (TableRow)Page.FindControl(id);
                if (row != null)
                {
                    // The visibility rule lives entirely in is_genrowvisible; "show rows" is
                    // passed only as a label for its log lines.
                    if (is_genrowvisible(mode, paneltype, i, "show rows") == true)
                    {
                        // Rows stay in the control tree and are only hidden with display:none, so
                        // their checkboxes still post back and save_doublepanel can read them.
                        row.Style.Add("display", "table-row");
                    }
                    else
                    {
                        row.Style.Add("display", "none");
                    }
                }
                else
                {
                    // Log code 2001 marks a missing row inside a table that was found.
                    VGglobal.global_log_to_file("admin", String.Format("show_genrows {0} not found", id), 2001, 0);
                }
            }
        }
        else
        {
            // Code 2008 marks a missing table; in that case no row of the panel is touched.
            VGglobal.global_log_to_file("admin", String.Format("show_genrows {0} not found", id), 2008, 0);
        }
        return;
    }

    /// <summary>
    /// Decides whether a row should be shown in panel `mode` (0 or 1). Four flags are computed:
    /// showok (the row's effective assigned state matches the panel), checkedok (its gencheck box
    /// is ticked), textok (its gensel{mode} box is not ticked) and grouptype23ok (its gensel2 box
    /// is not ticked, or always true in mode 1). The row is visible when showok holds and either
    /// checkedok or both textok and grouptype23ok hold. save_doublepanel also calls this to decide
    /// whether a pending move is applied; orgprocess is used only in log text.
    /// </summary>
    public bool is_genrowvisible(int mode, int paneltype, int rownumber, String orgprocess)
    {
        bool checkedok = false;
        bool grouptype23ok = false;
        bool textok = false;
        bool showok = false;

        String id;


        // In mode 1 the gensel2 box is not consulted at all, so only the gensel1 and gencheck
        // boxes can hide a row of that panel.
        if (mode == 1) // mode = 1 is for unassigned users possibillity 
        {
            grouptype23ok = true;
        }
        else
        {
            // A missing gensel2 box leaves grouptype23ok false, which hides the row unless its
            // gencheck box is ticked.
            id = String.Format("gensel2_{0}_{1}", paneltype , rownumber);
            CheckBox gensel = (CheckBox)Page.FindControl(id);
            if (gensel != null)
            {
                if (gensel.Checked == false)
                {
                    grouptype23ok = true;
                }
            }
            else
            {
                VGglobal.global_log_to_file("admin", String.Format("show_genrows {0} not found", id), 2001, 0);
            }
        }

        // textok uses the box of this panel only: gensel0 for mode 0, gensel1 for mode 1.
        id = String.Format("gensel{0}_{1}_{2}", mode , paneltype , rownumber);
        CheckBox genselmode = (CheckBox)Page.FindControl(id);
        if (genselmode != null)
        {
            if (genselmode.Checked == false)
            {
                textok = true;
            }
        }
        else
        {
            VGglobal.global_log_to_file("admin", String.Format("show_genrows {0} not found", id), 2004, 0);
        }
        
        bool bCmpValue;

        // genassigned holds the saved state, genassignedvis the state the user has moved the row
        // to, and genassignedvischange says whether that move is still pending. All three are
        // needed to decide showok.
        id = String.Format("genassigned{0}_{1}", paneltype, rownumber);
        CheckBox genassigned = (CheckBox)Page.FindControl(id);

        id = String.Format("genassignedvis{0}_{1}", paneltype, rownumber);
        CheckBox genassignedvis = (CheckBox)Page.FindControl(id);

        id = String.Format("genassignedvischange{0}_{1}", paneltype, rownumber);
        CheckBox genassignedvischange = (CheckBox)Page.FindControl(id);

        if (genassigned != null && genassignedvis != null && genassignedvischange != null)
        {
            // Panel 0 shows rows whose effective state is false and panel 1 shows rows whose
            // effective state is true.
            if (mode == 0)
            {
                bCmpValue = false;
            }
            else
            {
                bCmpValue = true;
            }
            // The effective state is genassignedvis while a change is pending and genassigned
            // otherwise. Example: saved true, moved to false and pending, so in mode 0 the row
            // gives showok = true.
            if ((genassignedvischange.Checked == false && genassigned.Checked == bCmpValue) ||
                (genassignedvischange.Checked == true && genassignedvis.Checked == bCmpValue))
            {
                 showok = true;
            }
            
        }
        else
        {
            // If any of the three boxes is missing, showok stays false and the row is never
            // visible. The log shows only the last id that was built.
            VGglobal.global_log_to_file("admin", String.Format("show_genrows {0} not found", id), 2005, 0);
        }
        

        // A ticked gencheck box overrides the gensel filters but not showok, so it cannot pull a
        // row into the wrong panel.
        id = String.Format("gencheck{0}_{1}_{2}", mode, paneltype, rownumber);
        CheckBox gencheck = (CheckBox)Page.FindControl(id);
        if (gencheck != null)
        {
            if (gencheck.Checked == true)
            {
                checkedok = true;
            }
            VGglobal.global_log_to_file("admin", String.Format("checkedok =  {0} from id {1}", checkedok, id), 2001, 8);
        }
        else
        {
            VGglobal.global_log_to_file("admin", String.Format("gencheck {0} not found", id), 2001, 0);
        }

        bool chkVisibleStr = false;
        
        // The row control must also exist. Without it the method returns false even when all the
        // flags are true.
        id = String.Format("genrow{0}_{1}_{2}", mode, paneltype, rownumber);
        TableRow row = (TableRow)Page.FindControl(id);
        if (row != null)
        {
            // Example: showok true, gencheck unticked, gensel2 unticked and gensel0 ticked gives
            // textok false, so the row is hidden in mode 0. Ticking its gencheck box would make it
            // visible.
            if ((showok) &&
                ((checkedok) ||
                 ((grouptype23ok == true) &&
                  (textok == true))))
            {
                VGglobal.global_log_to_file("admin", String.Format("{5} :Visible:  row {0} with id ({1} on basis: positionok = {2}, textok ={3} groupok={4} checkok={6}", rownumber , id, showok , textok, grouptype23ok, orgprocess , checkedok), 234, 8);
                chkVisibleStr = true;
            }
            else
            {
                VGglobal.global_log_to_file("admin", String.Format("{5} :Not visible: row {0} with id ({1} on basis: positionok = {2}, textok ={3} groupok={4} checkok={6}", rownumber, id, showok, textok, grouptype23ok, orgprocess , checkedok), 235, 8);
                chkVisibleStr = false;
            }
        }
        else
        {
            VGglobal.global_log_to_file("admin", String.Format("show_genrows {0} not found", id), 2010, 0);
        }

        // chkVisibleStr keeps its initial false on every path except the visible branch above.
        return chkVisibleStr;
    }
    
    /// <summary>
    /// Clears the filter state of one panel type: per-row gencheck and gensel boxes for both
    /// panels, both search text boxes, the group dropdown and both check-all boxes. Each control is
    /// looked up by id and silently skipped when absent. It does not touch the genassigned boxes,
    /// so saved assignments are unaffected.
    /// </summary>
    private void cleanup_vars(int paneltype, int rowcount)
    {
        int i;

        String id;
        // rowcount comes from the caller, so rows numbered above it keep their ticks.
        for (i = 1; i <= rowcount; i++)
        {
            id = String.Format("gencheck0_{0}_{1}", paneltype, i);
            CheckBox gencheckmode0 = (CheckBox)Page.FindControl(id);
            if (gencheckmode0 != null)
            {
                gencheckmode0.Checked = false;
            }

            id = String.Format("gencheck1_{0}_{1}", paneltype, i);
            CheckBox gencheckmode1 = (CheckBox)Page.FindControl(id);
            if (gencheckmode1 != null)
            {
                gencheckmode1.Checked = false;
            }

            id = String.Format("gensel0_{0}_{1}", paneltype, i);
            CheckBox gensel0 = (CheckBox)Page.FindControl(id);
            if (gensel0 != null)
            {
                gensel0.Checked = false;
            }

            id = String.Format("gensel1_{0}_{1}", paneltype, i);
            CheckBox gensel1 = (CheckBox)Page.FindControl(id);
            if (gensel1 != null)
            {
                gensel1.Checked = false;
            }

            id = String.Format("gensel2_{0}_{1}", paneltype, i);
            CheckBox gensel2 = (CheckBox)Page.FindControl(id);
            if (gensel2 != null)
            {
                gensel2.Checked = false;
            }

        }

        // gensearch0 and gensearch1 are the search boxes of panel 0 and panel 1 for this panel
        // type.
        id = String.Format("gensearch0_{0}", paneltype);
        TextBox gentext0 = (TextBox)Page.FindControl(id);
        if (gentext0 != null)
        {
            gentext0.Text = "";
        }

        id = String.Format("gensearch1_{0}", paneltype);
        TextBox gentext1 = (TextBox)Page.FindControl(id);
        if (gentext1 != null)
        {
            gentext1.Text = "";
        }

        id = String.Format("gengroup{0}", paneltype);
        DropDownList gencombo0 = (DropDownList)Page.FindControl(id);
        if (gencombo0 != null)
        {
            // An empty dropdown is left alone, because SelectedIndex = 0 needs at least one item.
            if (gencombo0.Items.Count > 0)
            {
                gencombo0.SelectedIndex = 0;
            }
        }

        // checkall0 and checkall1 are reset together with the row boxes, so no header box stays
        // ticked over cleared rows.
        id = String.Format("checkall0_{0}", paneltype);
        CheckBox checkall0 = (CheckBox)Page.FindControl(id);
        if (checkall0 != null)
        {
            checkall0.Checked = false;
        }
        
        id = String.Format("checkall1_{0}", paneltype);
        CheckBox checkall1 = (CheckBox)Page.FindControl(id);
        if (checkall1 != null)
        {
            checkall1.Checked = false;
        }
        
    }
    /// <summary>
    /// Applies the pending moves of one admin panel type to the database; recordid is the record
    /// the panel is edited for. It opens a LibManager session with the user's session credentials
    /// and a SQL connection, then loops over the rows of the gentab0 table. A row with a pending
    /// move is deleted from or inserted into svg_ta_queuemembers when is_genrowvisible allows it;
    /// otherwise the move is undone on screen. For queue and group panels it then updates mode and
    /// priority of every assigned row. Errors are logged and not rethrown, and statements run
    /// without a transaction, so rows handled before an error keep their changes.
    /// </summary>
    private void save_doublepanel(int admintype, int recordid)
    {
        
        String id, id2, id3, sqlcom;

        Int64 recordsubid, existingsubid;

        int rownumber;
        // typing is only a fixed prefix in the error messages built below.
        int typing = 1000;
        int i ;
        String szName, szMessage;
        int itchuserid;
        
        try
        {
            VGglobal.global_log_to_file("admin", String.Format("save_doublepanel for admintype = {0} and recordid = {1} ",admintype,recordid), 55, 0);
            
            SqlConnection myconn;
            String myconnectionstring;
            LibManager mylibmanager = new LibManager();
            try
            {
                // The remote configuration service is reached with Windows login against a base
                // URL from the registry, using the username and password stored in the session.
                mylibmanager.AuthenticationMode = SProxyObject.AuthenticationMode.WindowsLogin;
                mylibmanager.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");

                mylibmanager.Username = Convert.ToString(Session["Username"]);
                mylibmanager.Password = Convert.ToString(Session["Password"]);

                Proxies.Users.UserEnum myusers = null;
                
                // Only the panel-0 table is used to get the row count; the per-row ids below serve
                // both panels because they carry no mode number.
                id = String.Format("gentab0_{0}" , admintype);
                Table table0_0 = (Table)Page.FindControl(id);
                if (table0_0 != null)
                {
                    try
                    {
                        // The database connection string is also read from the registry. The
                        // connection is opened once and reused for every statement of all rows.
                        myconnectionstring = VGglobal.get_registry_generalconnectionstring("admin");
                        myconn = new SqlConnection(myconnectionstring);
                        try
                        {
                            myconn.Open();

                            // The loop covers rows 1 to the row count, the same numbering that
                            // show_genrows uses.
                            rownumber = table0_0.Rows.Count;
                            for (i = 1; i <= rownumber; i++)
                            {
                                id = String.Format("genassigned{0}_{1}", admintype, i);
                                id2 = String.Format("genassignedvis{0}_{1}", admintype, i);
                                id3 = String.Format("genassignedvischange{0}_{1}", admintype, i);

                                CheckBox genassigned = (CheckBox)Page.FindControl(id);
                                CheckBox genassignedvis = (CheckBox)Page.FindControl(id2);
                                CheckBox genassignedvischange = (CheckBox)Page.FindControl(id3);

                                if (genassigned != null && genassignedvis != null && genassignedvischange != null)
                                {
                                    // Despite its name, sqlcom holds only log text at this point;
                                    // it is overwritten with real SQL before any command runs.
                                    sqlcom = string.Format("Checking row {0} assigned = {1} genassigned = {2}", i , genassigned.Checked, genassignedvis.Checked);
                                    VGglobal.global_log_to_file("admin", sqlcom, 5290, 4);

                                    // A move is pending only when the shown state differs from the
                                    // saved state and the change box is ticked. Rows without one
                                    // skip straight to the mode and priority update further down.
                                    if (genassigned.Checked !=  genassignedvis.Checked && genassignedvischange.Checked == true)
                                    {
                                        // genassignedvis false means the row was moved to
                                        // not-assigned, so its queue membership is removed; true
                                        // means it was moved to assigned.
                                        if (genassignedvis.Checked == false)
                                        {
                                            // The move is applied only when the row would be
                                            // visible in panel 0, the panel it was moved to, under
                                            // the current filters.
                                            if (is_genrowvisible(0, admintype, i, "remove from queue?") == true)
                                            {
                                                recordsubid = -1;

                                                // genrecid2 holds the local user id of the row as
                                                // text. Empty text leaves -1, and the id check below
                                                // then skips the delete.
                                                id = String.Format("genrecid2_{0}_{1}", admintype, i);
                                                TextBox genrecid2 = (TextBox)Page.FindControl(id);
                                                if (genrecid2 != null)
                                                {
                                                    if (genrecid2.Text.Length > 0)
                                                    {
                                                        recordsubid = Convert.ToInt32(genrecid2.Text);
                                                    }
                                                }
                                                // Both ids must be positive before anything is
                                                // deleted from the database.
                                                if (recordid > 0 && recordsubid > 0)
                                                {

                                                    // For agent, usergroups and pcuser panels
                                                    // recordsubid is the member id and recordid the
                                                    // queue id. Other panel types put the same two
                                                    // values in the opposite columns.
                                                    if (admintype == (int)VGglobal.enum_admintype.agent || admintype == (int)VGglobal.enum_admintype.usergroups || admintype == (int)VGglobal.enum_admintype.pcuser)
                                                    {
                                                        sqlcom = string.Format("delete from svg_ta_queuemembers where userid = {0} and queuenameid = {1}", recordsubid, recordid);
                                                    }
                                                    else
                                                    {
                                                        //Team and Site one to many is an exception
                                                        sqlcom = string.Format("delete from svg_ta_queuemembers where userid = {1} and queuenameid = {0}", recordsubid, recordid);
                                                    }
                                                    VGglobal.global_log_to_file("admin", sqlcom, 881, 4);

                                                    using (SqlCommand mycommand = new SqlCommand(sqlcom, myconn))
                                                    {
                                                        mycommand.CommandType = CommandType.Text;
                                                        mycommand.ExecuteNonQuery();
                                                    }

                                                   
                                                }
                                                // The saved state follows the move, so on the next
                                                // postback the row no longer counts as pending.
                                                genassigned.Checked = false;
                                            }
                                            else
                                            {
                                                // A move into a panel whose filters would hide the
                                                // row is undone by setting the shown state back to
                                                // assigned.
                                                genassignedvis.Checked = true;
                                                VGglobal.global_log_to_file("admin", String.Format("Not deleted from queue, visible back to assigned"), 88, 4);
                                            }
                                        }
                                        else
                                        {
                                            // The same visibility test as for removal, but against
                                            // panel 1, the assigned side.
                                            if (is_genrowvisible(1, admintype, i, "add to queue?") == true)
                                            {
                                                
                                                recordsubid = -1;

                                                id = String.Format("genrecid2_{0}_{1}", admintype, i);
                                                TextBox genrecid2 = (TextBox)Page.FindControl(id);
                                                if (genrecid2 != null)
                                                {
                                                    if (genrecid2.Text.Length > 0)
                                                    {
                                                        recordsubid = Convert.ToInt32(genrecid2.Text);
                                                    }
                                                }
                                                // A row without a local user id must first get one
                                                // in svg_ta_users before it can join a queue.
                                                if (recordsubid <= 0)
                                                {
                                                    itchuserid = -1;
                                                    // genrecid1 holds the external user id as text, and
                                                    // the user's name is read from the third cell (index
                                                    // 2) of the panel-0 row.
                                                    id = String.Format("genrecid1_{0}_{1}", admintype, i);
                                                    TextBox genrecid1 = (TextBox)Page.FindControl(id);
                                                    if (genrecid1 != null)
                                                    {
                                                        if (genrecid1.Text.Length > 0)
                                                        {
                                                            itchuserid = Convert.ToInt32(genrecid1.Text);
                                                        }
                                                    }
                                                    szName = String.Empty;
                                                    if (itchuserid >= 1)
                                                    {
                                                        id = String.Format("gencell0_{0}_{1}_{2}", admintype, i , 2);
                                                        TableCell mycell = (TableCell)Page.FindControl(id);
                                                        if (mycell != null)
                                                        {
                                                            szName = mycell.Text;
                                                        }
                                                        else
                                                        {
                                                            VGglobal.global_log_to_file("admin", String.Format("could not find cell {1} for user  {0}", itchuserid, id), 555, 0);
                                                        }
                                                    }
                                                    VGglobal.global_log_to_file("admin", String.Format("trying to create user {0} with name {1}", itchuserid, szName), 554, 4);
                                                    // A user row is created or reactivated only when
                                                    // there is both a positive external id and a
                                                    // non-empty name. Otherwise recordsubid stays -1 and
                                                    // the queue insert below is skipped.
                                                    if (itchuserid >0 && szName.Length > 0)
                                                    {
                                                        // A result of 0 is taken to mean no row exists for
                                                        // this external user. Any other value is that row's
                                                        // local id, which is then reactivated rather than
                                                        // duplicated.
                                                        existingsubid = check_user_already_in_usertabel(myconn, itchuserid);
                                                        if (existingsubid == 0)
                                                        {
                                                            // The name is passed as the @name parameter. The
                                                            // update branch has no such placeholder, so the
                                                            // parameter added below is simply not used there.
                                                            sqlcom = string.Format(@"insert into svg_ta_users ([swyxuserid], [name]) values  ( '{0}' , @name)", itchuserid);
                                                        }
                                                        else
                                                        {
                                                            sqlcom = string.Format(@"update svg_ta_users set [active] = 1 where [userid] = '{0}'", existingsubid);
                                                        }
                                                        
                                                        VGglobal.global_log_to_file("admin", sqlcom, 3456, 4);

                                                        using (SqlCommand mycommand = new SqlCommand(sqlcom, myconn))
                                                        {
                                                            mycommand.Parameters.AddWithValue("@name", szName);
                                                            mycommand.ExecuteNonQuery();
                                                        }

                                                        if (existingsubid == 0)
                                                        {
                                                            // @@IDENTITY is scoped to the connection's session,
                                                            // so this query must run on the same open connection
                                                            // directly after the insert to return the new user's
                                                            // id.
                                                            sqlcom = string.Format(@"SELECT CAST(@@IDENTITY AS INT)");
                                                            VGglobal.global_log_to_file("admin", sqlcom, 8888, 4);

                                                            using (SqlCommand mycommand = new SqlCommand(sqlcom, myconn))
                                                            {
                                                                recordsubid = Convert.ToInt32(mycommand.ExecuteScalar());
                                                            }
                                                        }
                                                        else
                                                        {
                                                            recordsubid = existingsubid;
                                                        }

                                                        // The new id is written back into the row, so later
                                                        // saves find recordsubid set and skip the creation
                                                        // step.
                                                        id = String.Format("genrecid2_{0}_{1}", admintype, i);
                                                        TextBox genrecid2b = (TextBox)Page.FindControl(id);
                                                        if (genrecid2b != null)
                                                        {
                                                            genrecid2b.Text = Convert.ToString(recordsubid);
                                                        }
                                                        
                                                        //admintype == 1 is agent
                                                        if (admintype == (int)VGglobal.enum_admintype.agent || admintype == (int)VGglobal.enum_admintype.pcuser)
                                                        {
                                                            DropDownList skin0 = (DropDownList)Page.FindControl(String.Format("skin{0}", admintype));

                                                            if (skin0 != null)
                                                            {
                                                                if (skin0.SelectedValue != "")
                                                                {
                                                                    if (myusers != null)
                                                                    {
                                                                        try
                                                                        {
                                                                            myusers.ExecuteIDFilter(itchuserid);

                                                                            foreach (Proxies.Users.UserEntry Userdatabatch in myusers.PrimaryCollection)
                                                                            {
                                                                                byte[] bConfigData = Userdatabatch.GetUserConfigData();
                                                                                IpPbxBLOB.UserSettings LongUserSettings = new IpPbxBLOB.UserSettings();
                                                                                LongUserSettings.SetBLOB(bConfigData);

                                                                                VGglobal.global_log_to_file("admin", String.Format("userid {0} name {1} skin {2}", Userdatabatch.UserID, Userdatabatch.Name, LongUserSettings.m_szSkinName), 2033, 4);

                                                                                LongUserSettings.m_szSkinName = skin0.SelectedValue;
                                                                                Userdatabatch.SetUserConfigData(LongUserSettings.GetBLOB());
                                                                            }
                                                                        }
                                                                        catch (Exception errorwrite)
                                                                        {
                                                                            szMessage = string.Format("{1} Error in setting skin ({2}) on  CDS  error {0}", errorwrite.Message, typing, itchuserid);
                                                                            VGglobal.global_log_to_file("admin", szMessage, 1041, 0);
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            //special very old feature add old users to Visualgroup_Status group
                                                            VGglobal.global_log_to_file("admin", String.Format("Going to special add user to VisualGroups_Status"), 1841, 0);

                                                            // The status group is found by scanning every group
                                                            // of the admin view for a case-insensitive name
                                                            // match. iAdminGroupStatusId stays -1 when no group
                                                            // has that name, and the step is then skipped.
                                                            Proxies.Admin.AdminFacade MyAdminFacade = mylibmanager.GetAdminFacade();
                                                            int iAdminGroupStatusId = -1;

                                                            string szStatusGroupName = "VisualGroups_Status";
                                                            Proxies.Admin.GroupAdminView1PrimaryCollection FullGroupColl = MyAdminFacade.GetGroupAdminView1();

                                                            foreach (Proxies.Admin.GroupAdminView1Entry adminEntry in FullGroupColl)
                                                            {
                                                                if (String.Compare(adminEntry.Name, szStatusGroupName, true) == 0)
                                                                {
                                                                    iAdminGroupStatusId = adminEntry.GroupID;
                                                                    break;
                                                                }
                                                            }

                                                            if (iAdminGroupStatusId >= 0)
                                                            {
                                                                // The group enumeration is filtered to the single
                                                                // group id found above before its entries are
                                                                // walked.
                                                                Proxies.Groups.GroupEnum mygroups = mylibmanager.GetGroupEnum();
                                                                mygroups.ExecuteIDFilter(iAdminGroupStatusId);

                                                                foreach (Proxies.Groups.GroupEntry groupEntry in mygroups.PrimaryCollection)
                                                                {

                                                                    // Every active user in svg_ta_users is checked, not
                                                                    // only the user just created, so this also adds
                                                                    // earlier users that are missing from the group.
                                                                    sqlcom = "select  swyxuserid from [dbo].[svg_ta_users] where [active] = 1";

                                                                    using (SqlCommand mycommand = new SqlCommand(sqlcom, myconn))
                                                                    {
                                                                        mycommand.CommandType = CommandType.Text;
                                                                        SqlDataReader myreader = mycommand.ExecuteReader();
                                                                        while (myreader.Read())
                                                                        {
                                                                            if (!(myreader.IsDBNull(0)))
                                                                            {
                                                                                int swyxuserid = myreader.GetInt32(0);

                                                                                // Existing members are skipped by checking the
                                                                                // membership collection for the pair of user id and
                                                                                // group id.
                                                                                if (groupEntry.MembershipEntryCollection.ContainsObjectByPrimaryKey(swyxuserid, iAdminGroupStatusId) == false)
                                                                                {
                                                                                    VGglobal.global_log_to_file("admin", String.Format("Before adding swyxuserid {0} to groupid {1}", swyxuserid, iAdminGroupStatusId), 55, 4);

                                                                                    Proxies.Groups.MembershipEntry myentry = new Proxies.Groups.MembershipEntry();
                                                                                    myentry.SetDefaultValues();
                                                                                    myentry.GroupID = iAdminGroupStatusId;
                                                                                    myentry.UserID = swyxuserid;
                                                                                    // New members get position 1. Each addition is sent
                                                                                    // at once with groupEntry.Update and mygroups.Update
                                                                                    // instead of in a single batch at the end.
                                                                                    myentry.Position = 1;
                                                                                    groupEntry.MembershipEntryCollection.Add(myentry);
                                                                                    groupEntry.Update(true);
                                                                                    mygroups.Update();
                                                                                    VGglobal.global_log_to_file("admin", String.Format("After adding swyxuserid {0} to groupid {1}", swyxuserid, iAdminGroupStatusId), 55, 4);

                                                                                }
                                                                                else
                                                                                {
                                                                                    VGglobal.global_log_to_file("admin", String.Format("Already in group swyxuserid {0} to groupid {1}", swyxuserid, iAdminGroupStatusId), 55, 4);
                                                                                }
                                                                            }
                                                                        }
                                                                        myreader.Close();
                                                                    }
                                                                }


                                                            }
                                                        }
                                                    }
                                                }
                                                //add (update) queuemembers: one to many
                                                //do it for admintype 1 (agents to queues)
                                                
                                                
                                                if (admintype == 1)
                                                {
                                                    // For admintype 1 the queue comes from the page
                                                    // rather than the parameter. hiddenrecordsubid is
                                                    // used when it holds text, otherwise the first item
                                                    // of the queue1 dropdown. The new recordid stays in
                                                    // effect for the later rows of this loop.
                                                    DropDownList queue1 = (DropDownList)Page.FindControl("queue1");
                                                    if (queue1 != null)
                                                    {
                                                        try
                                                        {
                                                            if (hiddenrecordsubid.Text.Length == 0)
                                                            {
                                                                // Items[0] throws on an empty dropdown. The catch
                                                                // then sets recordid to -1, which blocks the insert
                                                                // below.
                                                                recordid = Convert.ToInt32(queue1.Items[0].Value);
                                                            }
                                                            else
                                                            {
                                                                recordid = Convert.ToInt32(hiddenrecordsubid.Text);
                                                            }
                                                        }
                                                        catch (Exception it)
                                                        {
                                                            VGglobal.global_log_to_file("admin", String.Format("Error converting queuenumber: {0}", it.Message), 21, 0);
                                                            recordid = -1;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        VGglobal.global_log_to_file("admin", String.Format("Could not find decision dropdownbox queue1"), 34778, 0);
                                                    }
                                                }
                                                // The log calls recordsubid the "other record" id;
                                                // both values must be positive for the insert to
                                                // run.
                                                VGglobal.global_log_to_file("admin", string.Format("decision to add user to group curotherrecordid = {0}, recordid = {1}", recordsubid, recordid), 34777, 4);

                                                if (recordsubid > 0 && recordid > 0)
                                                {

                                                    // New memberships get skilllevel -1, and the id
                                                    // columns are swapped for the same panel types as in
                                                    // the delete above.
                                                    if (admintype == (int)VGglobal.enum_admintype.agent || admintype == (int)VGglobal.enum_admintype.usergroups || admintype == (int)VGglobal.enum_admintype.pcuser)
                                                    {
                                                        sqlcom = string.Format(@"insert into svg_ta_queuemembers  (userid , queuenameid, skilllevel) values  ('{0}' , '{1}' , '-1')", recordsubid, recordid );
                                                    }
                                                    else
                                                    {
                                                        //Team and Site one to many is an exception
                                                        sqlcom = string.Format(@"insert into svg_ta_queuemembers  (userid , queuenameid, skilllevel) values  ('{1}' , '{0}', '-1')", recordsubid, recordid );
                                                    }
                                                    VGglobal.global_log_to_file("admin", sqlcom, 883, 4);

                                                    using (SqlCommand mycommand = new SqlCommand(sqlcom, myconn))
                                                    {
                                                        mycommand.CommandType = CommandType.Text;
                                                        mycommand.ExecuteNonQuery();
                                                    }


                                                }
                                                // Marks the row as saved assigned, even if one of
                                                // the ids was missing and no insert ran.
                                                genassigned.Checked = true;
                                            }
                                            else
                                            {
                                                // A move that the panel-1 filters would hide is
                                                // undone by setting the shown state back to
                                                // not-assigned.
                                                genassignedvis.Checked = false;
                                                VGglobal.global_log_to_file("admin", String.Format("Not added to queue, visible back to non assigned"), 88, 4);
                                            }
                                        }
                                    }
                                    // This step runs for every row of userqueues and usergroups
                                    // panels that ends up assigned, whether or not it was moved in
                                    // this save.
                                    if (admintype == (int)VGglobal.enum_admintype.userqueues || admintype == (int)VGglobal.enum_admintype.usergroups) //UserQueues or UserGroups
                                    {

                                        // Uses the same effective-state rule as is_genrowvisible:
                                        // the shown state while a change is pending, otherwise the
                                        // saved state.
                                        if ((genassignedvis.Checked == true && genassignedvischange.Checked == true) ||
                                            (genassigned.Checked == true && genassignedvischange.Checked == false))
                                        {
                                            // Defaults are used when no dropdown selection matches
                                            // a case below: priority 5, and mode is always
                                            // recomputed from the dropdowns.
                                            int prio = 5;
                                            int mode = 100;

                                            // The last number in each id is the column index of
                                            // the cell that holds the dropdown: 3 for wait, 4 for
                                            // time and 5 for priority.
                                            id = String.Format("dropwait_{0}_{1}_{2}", admintype, i, 3);
                                            DropDownList dropwait = (DropDownList)Page.FindControl(id);
                                            id = String.Format("droptime_{0}_{1}_{2}", admintype, i, 4);
                                            DropDownList droptime = (DropDownList)Page.FindControl(id);
                                            id = String.Format("dropprior_{0}_{1}_{2}", admintype, i, 5);
                                            DropDownList dropprior = (DropDownList)Page.FindControl(id);
                                            if (dropwait != null && droptime != null && dropprior != null)
                                            {
                                                recordsubid = -1;

                                                id = String.Format("genrecid2_{0}_{1}", admintype, i);
                                                TextBox genrecid2 = (TextBox)Page.FindControl(id);
                                                if (genrecid2 != null)
                                                {
                                                    if (genrecid2.Text.Length > 0)
                                                    {
                                                        recordsubid = Convert.ToInt32(genrecid2.Text);
                                                    }
                                                }
                                                // The priority dropdown index maps to stored values
                                                // 0→5, 1→3, 2→7 and 3→0. Any other index keeps the
                                                // default 5.
                                                switch (dropprior.SelectedIndex)
                                                {
                                                    case 0:
                                                        prio = 5;
                                                        break;
                                                    case 1:
                                                        prio = 3;
                                                        break;
                                                    case 2:
                                                        prio = 7;
                                                        break;
                                                    case 3:
                                                        prio = 0;
                                                        break;
                                                    default:
                                                        break;
                                                }
                                                // Mode packs both dropdowns into one number.
                                                // Example: time index 2 and wait index 3 give 2 *
                                                // 100 + 3 * 2 = 206.
                                                mode = droptime.SelectedIndex * 100 + dropwait.SelectedIndex * 2;

                                                // The id columns are swapped here too. Only
                                                // usergroups puts recordsubid in userid; userqueues
                                                // puts it in queuenameid.
                                                if (admintype == (int)VGglobal.enum_admintype.usergroups)
                                                {
                                                    sqlcom = string.Format(@"update svg_ta_queuemembers  set mode = {2} , priority = {3} where userid = {0} and  queuenameid= {1}", recordsubid, recordid, mode, prio);
                                                }
                                                else
                                                {
                                                    sqlcom = string.Format(@"update svg_ta_queuemembers  set mode = {2} , priority = {3} where userid = {1} and  queuenameid= {0}", recordsubid, recordid, mode, prio);
                                                }
                                                VGglobal.global_log_to_file("admin", sqlcom, 883, 4);

                                                using (SqlCommand mycommand = new SqlCommand(sqlcom, myconn))
                                                {
                                                    mycommand.CommandType = CommandType.Text;
                                                    mycommand.ExecuteNonQuery();
                                                }


                                            }
                                            else
                                            {
                                                // A missing dropdown is logged first as a combined
                                                // message and then once for each control that was
                                                // not found, and the update is skipped.
                                                VGglobal.global_log_to_file("admin", String.Format("Item dropwait_{0}_{1}_3 or item droptime_{0}_{1}_3 or item dropprior_{0}_{1}_5 not found", admintype, i), 883, 0);
                                                if (dropwait == null)
                                                {
                                                    VGglobal.global_log_to_file("admin", String.Format("Item dropwait_{0}_{1}_3 not found", admintype, i), 883, 0);
                                                }
                                                if (droptime == null)
                                                {
                                                    VGglobal.global_log_to_file("admin", String.Format("Item droptime_{0}_{1}_4 not found", admintype, i), 883, 0);
                                                }
                                                if (dropprior == null)
                                                {
                                                    VGglobal.global_log_to_file("admin", String.Format("Item dropprior_{0}_{1}_5 not found", admintype, i), 883, 0);
                                                }
                                            }
                                        }
                                    }

                                }
                                else
                                {
                                    // These logs run when any of the three checkboxes is missing.
                                    // genassignedvischange being the only missing one produces no
                                    // log.
                                    if (genassigned == null)
                                    {
                                        VGglobal.global_log_to_file("admin", String.Format("id {0} not found", id), 99, 0);
                                    }
                                    if (genassignedvis == null)
                                    {
                                        VGglobal.global_log_to_file("admin", String.Format("id {0} not found", id2), 99, 0);
                                    }
                                }
                            }
                        }
                        finally
                        {
                            // The connection is always closed, even when a row throws. The
                            // exception then passes to the catch below, which skips the reset and
                            // redraw.
                            if (myconn != null)
                            {
                                myconn.Close();
                                myconn.Dispose();
                                myconn = null;
                            }
                        }
                        // The filters are cleared and both panels redrawn only after every row was
                        // processed, so the display reflects the new assigned states.
                        cleanup_vars(admintype, rownumber);
                        show_genrows(0 , admintype);
                        show_genrows(1, admintype);
                    }
                    catch (Exception error)
                    {
                        // Any database or control error in the loop ends here, and the remaining
                        // rows are not processed.
                        szMessage = string.Format("{1} Error in Butsaveclick   error {0}", error.Message, typing);
                        VGglobal.global_log_to_file("admin", szMessage, 1041, 0);
                    }
                }
                else
                {
                    VGglobal.global_log_to_file("admin", String.Format("Table with id {0} not found", id), 688, 0);
                }

            }
            finally
            {
                // The LibManager is disposed whether or not the table was found or the save
                // failed.
                if (mylibmanager != null)
                {
                    mylibmanager.Dispose();
                    mylibmanager = null;
                }
            }

        }
        catch (Exception eError)
        {
            // Catches errors from setting up the LibManager and anything the inner handlers
            // rethrow; the page itself gets no error, only the log entry.
            szMessage = string.Format("Error in save_doublepanel   error {0}", eError.Message);
            VGglobal.global_log_to_file("admin", szMessage, 1041, 0);
        }
    }
}
