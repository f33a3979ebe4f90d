/*
 * Handles the server-side events of the queue setup wizard on the admin page: changing the queue
 * or group dropdowns, moving rows between two member lists, saving a panel, building the
 * queue-name table and moving between wizard steps. Per-row controls are found by composed IDs
 * built from a prefix, the panel type and a row index, and the panel type is parsed out of the
 * sender's ID. A control that cannot be found under its composed ID is usually logged and skipped.
 * The dropdown and move handlers rewrite checkbox states and row visibility, and then call
 * savequeueuserwizard, cleanup_vars or show_genrows. Nextwizard creates queues through an external
 * call and the database, then sets HiddenFieldfunction and Timer1 so the client changes step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using System.Web;
using System.Web.Compilation;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Sql;
using System.Data;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Web.Security;

public partial class adminvg : System.Web.UI.Page
{
    /// <summary>
    /// Runs when a queue is picked in a panel's dropdown. It records the choice, then marks each
    /// row of the panel as a member or non-member of the chosen queue by switching which of its two
    /// rows is displayed and by setting its two assigned checkboxes. Only panel type 1 gets this
    /// treatment; other types only save and store the selection.
    /// </summary>
    private void genqueuechanged(object sender, EventArgs e)
    {
        VGglobal.global_log_to_file("admin", string.Format("GENQUEUECHANGED called"), 333, VGglobal.logging_log_function_in_called);

        string connectionstring = "", sqlstring;
        SqlDataReader dreader;
        int i, userid;
        string recordname, actrecordname;
        int maxrecords;
        bool toset;
        // Userids that belong to the selected queue. The list is filled only for panel type 1 and
        // is compared against each row's userid.
        List<int> queueusers = new List<int>();

        try
        {
            DropDownList dropdown = (DropDownList)sender;

            VGglobal.global_log_to_file("admin", string.Format("genqueuechanged selected value = {0} sender = {1} ", dropdown.SelectedValue, dropdown.ID), 333, VGglobal.logging_log_function_in);
            // The panel type is the single character at index 5 of the dropdown ID, so only types
            // 0 to 9 fit here. A non-digit at that position throws and lands in the catch below.
            int paneltype = Convert.ToInt32(dropdown.ID.Substring(5, 1));

            // Called before any control is rewritten, so it works on the values as posted for the
            // previous selection, not on the membership this method loads.
            savequeueuserwizard(paneltype);

            
            hiddenrecordsubid.Text = dropdown.SelectedValue;

            VGglobal.global_log_to_file("admin", string.Format("paneltype == {0}", paneltype), 88, VGglobal.logging_log_function_in);

            if (paneltype == 1)
            {
                connectionstring = VGglobal.get_registry_generalconnectionstring("admin");
                using (SqlConnection connection = new SqlConnection(connectionstring))
                {
                    connection.Open();

                    // The selected value is passed as a parameter. Rows with a null userid are
                    // skipped, so the list holds only real ids.
                    sqlstring = "select userid from  dbo.svg_ta_queuemembers where queuenameid = @queuenameid";
                    using (SqlCommand command = new SqlCommand(sqlstring, connection))
                    {
                        command.CommandType = System.Data.CommandType.Text;
                        command.Parameters.AddWithValue("@queuenameid", dropdown.SelectedValue);
                        dreader = command.ExecuteReader();
                        // The Read-then-do-while pattern visits every row. An empty result leaves
                        // queueusers empty, which later puts every row on the non-member side.
                        if (dreader.Read())
                        {
                            do
                            {
                                if (!(dreader.IsDBNull(0)))
                                {
                                    queueusers.Add(dreader.GetInt32(0));
                                }

                            } while (dreader.Read());
                        }
                        dreader.Close();
                    }
                }

                // gentab0_{paneltype} is used only to learn how many rows to visit. Rows are
                // addressed as 1 to Rows.Count in the control names below.
                recordname = string.Format("gentab0_{0}", paneltype);
                Table curtab = (Table)(this.Page.FindControl(recordname));

                if (curtab != null)
                {
                    maxrecords = curtab.Rows.Count;

                    // Resets the panel's state before the rows are reassigned, using the same row
                    // count as the loop.
                    cleanup_vars(paneltype, maxrecords);

                    for (i = 1; i <= maxrecords; i++)
                    {
                        toset = false;
                        // The userid for row i sits in textbox genrecid2_{panel}_{i}. An empty or
                        // missing box leaves toset false. Text that is not an integer throws and
                        // abandons the remaining rows through the catch.
                        recordname = string.Format("genrecid2_{0}_{1}", paneltype, i);
                        TextBox recordtext = (TextBox)this.Page.FindControl(recordname);
                        if (recordtext != null)
                        {
                            if (recordtext.Text.Length > 0)
                            {
                                userid = Convert.ToInt32(recordtext.Text);
                                // Linear search of the member list that stops at the first match.
                                // Example: with members [5, 9], a row with text "9" gives toset
                                // true.
                                for (int j = 0; j < queueusers.Count; j++)
                                {
                                    if (userid == queueusers[j])
                                    {
                                        toset = true;
                                        break;
                                    }
                                }
                            }
                        }

                        // Each row exists twice: genrow0 for the non-member list and genrow1 for
                        // the member list. When both exist, exactly one is displayed. For toset
                        // true, genrow0 gets display none and genrow1 gets table-row; for false it
                        // is the reverse.
                        actrecordname = string.Format("genrow{0}_{1}_{2}", 0, paneltype, i);
                        string actrecordname2 = string.Format("genrow{0}_{1}_{2}", 1, paneltype, i);
                        TableRow actrow = (TableRow)(this.Page.FindControl(actrecordname));
                        TableRow actrow2 = (TableRow)(this.Page.FindControl(actrecordname2));
                        // A missing row control is only logged; the partner row and the checkboxes
                        // are still handled.
                        if (actrow != null)
                        {
                            if (!toset)
                            {
                                actrow.Style.Add("display", "table-row");

                            }
                            else
                            {
                                actrow.Style.Add("display", "none");
                            }
                        }
                        else
                        {
                            VGglobal.global_log_to_file("admin", string.Format("id {0} not found", actrecordname), 99, 0);
                        }
                        if (actrow2 != null)
                        {
                            if (!toset)
                            {
                                actrow2.Style.Add("display", "none");

                            }
                            else
                            {
                                actrow2.Style.Add("display", "table-row");
                            }
                        }
                        else
                        {
                            VGglobal.global_log_to_file("admin", string.Format("id {0} not found", actrecordname2), 100, 0);
                        }

                        // Both checkboxes start equal to the loaded membership. nextwiz55 later
                        // changes only genassignedvis (and genassignedvischange), so genassigned
                        // keeps the state loaded here while genassignedvis follows the user's
                        // moves.
                        actrecordname = string.Format("genassigned{0}_{1}", paneltype, i);
                        actrecordname2 = string.Format("genassignedvis{0}_{1}", paneltype, i);
                        CheckBox actcheckbox = (CheckBox)this.Page.FindControl(actrecordname);
                        CheckBox actcheckbox2 = (CheckBox)this.Page.FindControl(actrecordname2);
                        if (actcheckbox != null)
                        {
                            actcheckbox.Checked = toset;
                        }
                        else
                        {
                            VGglobal.global_log_to_file("admin", string.Format("id {0} not found", actrecordname), 99, 0);
                        }
                        if (actcheckbox2 != null)
                        {
                            actcheckbox2.Checked = toset;
                        }
                        else
                        {
                            VGglobal.global_log_to_file("admin", string.Format("id {0} not found", actrecordname2), 100, 0);
                        }
                    }
                }
                else
                {
                    VGglobal.global_log_to_file("admin", string.Format("id {0} not found", recordname), 100, 0);
                }
            }

        }
        catch (Exception ex)
        {
            string errstr = string.Format("Error in genqueuechanged   error {0}", ex.Message);
            VGglobal.global_log_to_file("admin", errstr , 1041, 0);
        }
        // These lines sit outside the try, so the timer is started even when the handler failed,
        // and its Tick runs about 100 ms later.
        Timer1.Interval = 100;
        Timer1.Enabled = true;
        VGglobal.global_log_to_file("admin", string.Format("Enabling Timer1 to {0}", 100), 2288, 4);

    }

    /// <summary>
    /// Runs when a group is picked in a panel's group dropdown. For panel types 1, 4 and 11 it
    /// unchecks each member row's gensel2 checkbox and checks it for every other row, then
    /// refreshes list 0. A selected value of 0 or less means no group, and then every row's gensel2
    /// is unchecked.
    /// </summary>
    private void gengroupschanged(object sender, EventArgs e)
    {
        string connectionstring = "", sqlstring;
        SqlDataReader dreader;
        int i, userid;
        string recordname, actrecordname;
        int maxrecords, paneltype;
        bool toset;
        List<int> queueusers = new List<int>();
        int id1;

        try
        {
            DropDownList dropdown = (DropDownList)sender;

            VGglobal.global_log_to_file("admin", string.Format("gengroupschanged changed selected value = {0} sender = {1} ", dropdown.SelectedValue, dropdown.ID), 333, VGglobal.logging_log_function_in);
            // Unlike genqueuechanged, the panel type is all text from index 8 onward, so two-digit
            // types such as 11 can be parsed.
            paneltype = Convert.ToInt32(dropdown.ID.Substring(8));
            // Parsed before any query runs, so a non-integer selection throws here and is logged
            // by the catch.
            id1 = Convert.ToInt32(dropdown.SelectedValue);

            VGglobal.global_log_to_file("admin", string.Format("paneltype = {0}", paneltype), 88, VGglobal.logging_log_function_in);

            if (paneltype == 1  || paneltype == 4 || paneltype == 11)
            {
                // The member list is loaded only for a positive group id; for id1 <= 0 the loop
                // below never consults it.
                if (id1 > 0)
                {
                    connectionstring = VGglobal.get_registry_generalconnectionstring("admin");

                    using (SqlConnection connection = new SqlConnection(connectionstring))
                    {
                        connection.Open();

                        // Loads the member userids of the selected group, skipping null ids.
                        sqlstring = string.Format("select swyxuserid from  dbo.svg_ta_swyxgroupmembers where swyxgroupid = {0}", dropdown.SelectedValue);
                        using (SqlCommand command = new SqlCommand(sqlstring, connection))
                        {
                            command.CommandType = System.Data.CommandType.Text;
                            dreader = command.ExecuteReader();
                            if (dreader.Read())
                            {
                                do
                                {
                                    if (!(dreader.IsDBNull(0)))
                                    {
                                        queueusers.Add(dreader.GetInt32(0));
                                    }

                                } while (dreader.Read());
                            }
                            dreader.Close();
                        }
                    }
                }


                recordname = string.Format("gentab0_{0}", paneltype);
                Table curtab = (Table)(this.Page.FindControl(recordname));

                if (curtab != null)
                {
                    VGglobal.global_log_to_file("admin", string.Format("tab {0} found", recordname), 88, VGglobal.logging_log_function_in);
                    maxrecords = curtab.Rows.Count;

                    for (i = 1; i <= maxrecords; i++)
                    {
                        // toset means "member, or no group chosen", and gensel2 receives its
                        // negation. Example: with members [5], a row whose genrecid1 text is "7"
                        // ends up checked and a row with "5" ends up unchecked.
                        if (id1 <= 0)
                        {
                            toset = true;
                        }
                        else
                        {
                            toset = false;
                            // Here the row's userid comes from genrecid1, not from genrecid2 as in
                            // genqueuechanged.
                            recordname = string.Format("genrecid1_{0}_{1}", paneltype, i);
                            TextBox recordtext = (TextBox)this.Page.FindControl(recordname);
                            if (recordtext != null)
                            {
                                if (recordtext.Text.Length > 0)
                                {
                                    userid = Convert.ToInt32(recordtext.Text);
                                    for (int j = 0; j < queueusers.Count; j++)
                                    {
                                        if (userid == queueusers[j])
                                        {
                                            toset = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                VGglobal.global_log_to_file("admin", string.Format("id {0} not found", recordname), 299, 0);
                            }
                        }

                        actrecordname = string.Format("gensel2_{0}_{1}", paneltype, i);
                        CheckBox actcheckbox = (CheckBox)this.Page.FindControl(actrecordname);
                        if (actcheckbox != null)
                        {
                            actcheckbox.Checked = !toset;
                        }
                        else
                        {
                            VGglobal.global_log_to_file("admin", string.Format("id {0} not found", actrecordname), 299, 0);
                        }
                    }
                    
                    // Only list 0 is redrawn after the checkboxes change; list 1 is left as it is.
                    show_genrows(0, paneltype);

                }
            }



        }
        catch (Exception ex)
        {
            string errstr = string.Format("Error in gengroupschanged   error {0}", ex.Message);
            VGglobal.global_log_to_file("admin", errstr , 1041, 0);

        }

    }
    /// <summary>
    /// Moves rows between the two lists of a panel; the first six characters of the button ID pick
    /// the action. right1 and leftt1 move the rows whose gencheck0 or gencheck1 box is ticked;
    /// right2 and leftt2 move every row currently visible in list 0 or list 1. A move sets
    /// genassignedvis to the target side and sets genassignedvischange. Afterwards the panel is
    /// cleaned up, both lists are redrawn and UpdatePanel1 is refreshed.
    /// </summary>
    protected virtual void nextwiz55(object sender, EventArgs e)
    {
        VGglobal.global_log_to_file("admin", "NEXTWIZ55", 33000, VGglobal.logging_log_function_in);
        try
        {
            int i, maxrec;
            string recordname, paneltype_string;
            int paneltype;
            string complete_name;

            WebControl rec = (WebControl)sender;

            VGglobal.global_log_to_file("admin", string.Format("Object sending {0}", rec.ID), 11000, VGglobal.logging_log_function_in);

            // A sender whose ID contains "search" is treated as a TextBox and only logged. Every
            // other sender must be a Button, or the cast throws into the catch.
            if(rec.ID.IndexOf("search") < 0)
            {
                Button button = (Button)sender;
                // The panel type is the text from index 7 on. For example, an ID "right1_4" gives
                // the action "right1" and panel type 4.
                paneltype_string = button.ID.Substring(7);
                paneltype = Convert.ToInt32(paneltype_string);

                VGglobal.global_log_to_file("admin", string.Format("nextwiz for sender {0} and paneltype {1}", button.ID, paneltype), 555, VGglobal.logging_log_function_in);
                recordname = string.Format("gentab0_{0}", paneltype);
                Table actt = (Table)(this.Page.FindControl(recordname));

                if (actt != null)
                {
                    maxrec = actt.Rows.Count;

                    // A logging-only pass. Each row must have its genrecid3 label, because its
                    // Text is read without a null check; an exception here skips all the moves
                    // below.
                    for (i = 1; i <= maxrec; i++)
                    {
                        complete_name = string.Format("genrecid3_{0}_{1}", paneltype, i);
                        Label recordtext = (Label)this.Page.FindControl(complete_name);
                        VGglobal.global_log_to_file("admin", string.Format("IMPSORTSWYXBATUSERID = {0}, teller{1} ", recordtext.Text, i), 3322, VGglobal.logging_log_function_in);
                    }

                    for (i = 1; i <= maxrec; i++)
                    {
                        // The four action tests are separate ifs, but a six-character prefix can
                        // equal only one of the four strings, so at most one branch runs per row.
                        if (button.ID.Substring(0, 6) == "right1")
                        {
                            complete_name = string.Format("gencheck0_{0}_{1}", paneltype, i);
                            CheckBox curcheck = (CheckBox)this.Page.FindControl(complete_name);
                            if (curcheck != null)
                            {
                                if (curcheck.Checked)
                                {
                                    complete_name = string.Format("genassignedvis{0}_{1}", paneltype, i);
                                    CheckBox actcheck = (CheckBox)this.Page.FindControl(complete_name);
                                    if (actcheck != null)
                                    {
                                        actcheck.Checked = true;
                                    }
                                    // genassignedvischange marks a row as touched. It is only ever
                                    // set to true in this method, including when a row is moved
                                    // back, so a row moved right and then left stays marked.
                                    complete_name = string.Format("genassignedvischange{0}_{1}", paneltype, i);
                                    CheckBox actcheck44 = (CheckBox)this.Page.FindControl(complete_name);
                                    if (actcheck44 != null)
                                    {
                                        actcheck44.Checked = true;
                                    }

                                }
                                else
                                {
                                    VGglobal.global_log_to_file("admin", string.Format("checkbox not checked {0}", complete_name), 15557, VGglobal.logging_log_function_in);
                                }

                            }
                            else
                            {
                                VGglobal.global_log_to_file("admin", string.Format("checkbox not found {0}", complete_name), 5557, 0);
                            }

                        }


                        // Mirror of right1: ticked rows in the right-hand list (gencheck1) are
                        // moved back by clearing genassignedvis.
                        if (button.ID.Substring(0, 6) == "leftt1")
                        {
                            complete_name = string.Format("gencheck1_{0}_{1}", paneltype, i);
                            CheckBox curcheck = (CheckBox)this.Page.FindControl(complete_name);
                            if (curcheck != null)
                            {
                                if (curcheck.Checked)
                                {
                                    VGglobal.global_log_to_file("admin", string.Format("Moving {0} to left",  i), 443, VGglobal.logging_log_function_in);

                                    complete_name = string.Format("genassignedvis{0}_{1}", paneltype, i);
                                    CheckBox actcheck = (CheckBox)this.Page.FindControl(complete_name);
                                    if (actcheck != null)
                                    {
                                        actcheck.Checked = false;
                                    }
                                    complete_name = string.Format("genassignedvischange{0}_{1}", paneltype, i);
                                    CheckBox actcheck44 = (CheckBox)this.Page.FindControl(complete_name);
                                    if (actcheck44 != null)
                                    {
                                        actcheck44.Checked = true;
                                    }
                                }
                                else
                                {
                                    VGglobal.global_log_to_file("admin", string.Format("checkbox not checked {0}", complete_name), 25557, VGglobal.logging_log_function_in);
                                }

                            }
                            else
                            {
                                VGglobal.global_log_to_file("admin", string.Format("checkbox not checked {0}", complete_name), 5557, 0);
                            }

                        }
                        if (button.ID.Substring(0, 6) == "right2")
                        {
                            // Moves every row that is_genrowvisible reports as visible in list 0,
                            // whatever the state of its tick box.
                            if (is_genrowvisible(0, paneltype, i, "right2"))
                            {
                                complete_name = string.Format("genassignedvis{0}_{1}", paneltype, i);
                                CheckBox actcheck = (CheckBox)this.Page.FindControl(complete_name);
                                if (actcheck != null)
                                {
                                    actcheck.Checked = true;
                                }
                                complete_name = string.Format("genassignedvischange{0}_{1}", paneltype, i);
                                CheckBox actcheck44 = (CheckBox)this.Page.FindControl(complete_name);
                                if (actcheck44 != null)
                                {
                                    actcheck44.Checked = true;
                                }
                            }
                        }
                        if (button.ID.Substring(0, 6) == "leftt2")
                        {
                            // Moves every row visible in list 1 back to the left side, again
                            // without regard to tick boxes.
                            if (is_genrowvisible(1, paneltype, i, "left2"))
                            {
                                complete_name = string.Format("genassignedvis{0}_{1}", paneltype, i);
                                CheckBox actcheck = (CheckBox)this.Page.FindControl(complete_name);
                                if (actcheck != null)
                                {
                                    actcheck.Checked = false;
                                }
                                complete_name = string.Format("genassignedvischange{0}_{1}", paneltype, i);
                                CheckBox actcheck44 = (CheckBox)this.Page.FindControl(complete_name);
                                if (actcheck44 != null)
                                {
                                    actcheck44.Checked = true;
                                }
                            }
                        }
                    }

                    // Runs only after all rows are flagged, so the cleanup and the redraw of both
                    // lists see the complete set of moves.
                    cleanup_vars(paneltype, maxrec);

                    show_genrows(0, paneltype);
                    show_genrows(1, paneltype);

                    Hiddenblock.Text = "";

                    VGglobal.global_log_to_file("admin", "After button action: UpdatePanel1.Update()", 10006, VGglobal.logging_log_detailed);
                    // Forces UpdatePanel1 to re-render its content in this partial postback.
                    UpdatePanel1.Update();
                }
                else
                {
                    VGglobal.global_log_to_file("admin", string.Format("Table with id {0} not found", recordname), 666, 0);
                }
            }
            else // search
            {
                // Search textboxes reach this handler too, but they trigger no move.
                TextBox search = (TextBox)sender;
                VGglobal.global_log_to_file("admin", string.Format("Textbox with {0}", search.ID), 11003, VGglobal.logging_log_function_in);
            }
            VGglobal.global_log_to_file("admin", "ending nextwiz55", 555, VGglobal.logging_log_function_in);

        }
        catch (Exception ex)
        {
            VGglobal.global_log_to_file("admin", string.Format("Nextwiz 55 error {0}", ex.Message), 556, 0);
        }
    }
    /// <summary>
    /// Saves a panel when its save button is pressed. The panel type is the ID text from index 4
    /// on; for example, an ID "save7" gives 7. A non-numeric remainder throws and is only logged.
    /// </summary>
    private void Butsave_Click(object sender, EventArgs e)
    {
        string paneltype_string;
        int paneltype;

        Button button = (Button)sender;
        try
        {
            paneltype_string = button.ID.Substring(4);
            paneltype = Convert.ToInt32(paneltype_string);
            VGglobal.global_log_to_file("admin", string.Format("saving  for sender {0} and paneltype {1}", button.ID, paneltype), 555, VGglobal.logging_log_function_in);
            savequeueuserwizard(paneltype);
        }
        catch (Exception ex)
        {
            VGglobal.global_log_to_file("admin", string.Format("Butsave click {0}", ex.Message), 556, 0);
        }


    }
    /// <summary>
    /// Fills curtab with maxqueue rows, each holding a row number and a textbox textqueue{n}.
    /// Existing active queue names come first, in queuenameid order, as disabled textboxes; empty
    /// editable textboxes fill the rest. Example: maxqueue 10 with three active queues gives
    /// disabled rows 1 to 3 and empty rows 4 to 10. Nextwizard later acts only on the enabled,
    /// non-blank textboxes.
    /// </summary>
    private void fill_queuetext_already_existing(Table curtab, int maxqueue)
    {
        string connectionstring, sqlstring;
        SqlDataReader reader;
        int i = 1;
        // i follows the reader position and names the controls, while actrow counts only the rows
        // actually added. The two differ once a row with a null id or name is skipped.
        int actrow = 0;
        try
        {
            connectionstring = VGglobal.get_registry_generalconnectionstring("admin");

            using (SqlConnection connection2 = new SqlConnection(connectionstring))
            {
                connection2.Open();

                sqlstring = string.Format("select dbo.svg_ta_queuenames.queuenameid, dbo.svg_ta_queuenames.queuename from svg_ta_queuenames where svg_ta_queuenames.active = 1 order by dbo.svg_ta_queuenames.queuenameid");
                using (SqlCommand command = new SqlCommand(sqlstring, connection2))
                {
                    command.CommandType = System.Data.CommandType.Text;
                    reader = command.ExecuteReader();
                    if (reader.Read())
                    {
                        do
                        {
                            if (!(reader.IsDBNull(0)) && !(reader.IsDBNull(1)))
                            {
                                actrow++;
                                TableRow trCur = new TableRow();
                                // View state is off for every created control. A disabled textbox
                                // is not posted by the browser, so its text comes only from this
                                // rebuild.
                                trCur.EnableViewState = false;

                                TableCell tcCur = new TableCell();
                                tcCur.Text = System.Convert.ToString(i);
                                tcCur.Width = 40;
                                tcCur.EnableViewState = false;
                                trCur.Cells.Add(tcCur);

                                TableCell tcCur2 = new TableCell();
                                tcCur2.Width = 250;
                                tcCur2.EnableViewState = false;

                                TextBox textqueue = new TextBox();
                                textqueue.ID = string.Format("textqueue{0}", i);
                                textqueue.Width = 120;
                                textqueue.Text = reader.GetString(1);
                                textqueue.Enabled = false;
                                textqueue.EnableViewState = false;

                                tcCur2.Controls.Add(textqueue);

                                trCur.Cells.Add(tcCur2);

                                curtab.Rows.Add(trCur);

                            }
                            i++;
                            // Stops after maxqueue reader rows, so active queues beyond that count
                            // get no row.
                            if (i > maxqueue)
                            {
                                break;

                            }

                        } while (reader.Read());
                    }
                    reader.Close();
                }
            }
            // Pads the table with empty, enabled textboxes from actrow + 1 up to maxqueue so new
            // names can be typed. If actrow already equals maxqueue, nothing is added.
            if (actrow < maxqueue)
            {
                i = actrow + 1;
                for (i = actrow + 1; i <= maxqueue; i++)
                {
                    TableRow trCur = new TableRow();
                    trCur.EnableViewState = false;

                    TableCell tcCur = new TableCell();
                    tcCur.Text = System.Convert.ToString(i);
                    tcCur.Width = 40;
                    tcCur.EnableViewState = false;
                    trCur.Cells.Add(tcCur);

                    TableCell tcCur2 = new TableCell();
                    tcCur2.Width = 250;
                    tcCur2.EnableViewState = false;

                    TextBox textqueue = new TextBox();
                    textqueue.ID = string.Format("textqueue{0}", i);
                    textqueue.Width = 120;
                    textqueue.EnableViewState = false;
                    tcCur2.Controls.Add(textqueue);

                    trCur.Cells.Add(tcCur2);

                    curtab.Rows.Add(trCur);
                }
            }
        }
        catch (Exception ex)
        {
            string errstr = string.Format("Error fill_queuetext_already_existin {0}", ex.Message);
            VGglobal.global_log_to_file("admin", errstr, 10411, 0);
        }
    }

    /// <summary>
    /// Handles the wizard's next step for the step named by the seventh character of the button ID
    /// (tag). Step 3 checks each newly typed queue name, creates it externally and inserts it into
    /// svg_ta_queuenames. Step 4 saves queue members, step 5 report data and step 6 SMTP data. The
    /// outcome reaches the client through HiddenFieldfunction and a 200 ms Timer1 tick.
    /// </summary>
    private void Nextwizard(object sender, EventArgs e)
    {
        int maxqueue, i, actusers;
        int queuecount = 0;
        int returncode = 0;
        int new_queueid;
        int new_queuenameid;
        // Set when an external queue creation fails. The loop still goes on with the next names,
        // and at the end the flag sends the wizard back one step.
        bool errorstopping = false;

        string tag, connectionstring, sqlstring, recordname;
        string UserPass = string.Empty;

        try
        {
            Button but = (Button)sender;
            // tag is a single character, so only steps 0 to 9 fit. An ID shorter than seven
            // characters throws into the catch.
            tag = but.ID.Substring(6, 1);
            connectionstring = VGglobal.get_registry_generalconnectionstring("admin");

            using (SqlConnection connection = new SqlConnection(connectionstring))
            {
                // The client gets the session's username and password for every tag, though only
                // the tag 3 branch uses it. Both the client and the connection are disposed on
                // each early return below.
                using (var loc_resturl = new SWConfigDataClientLib.LibManager())
                {
                    loc_resturl.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.password;
                    loc_resturl.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
                    loc_resturl.Username = Convert.ToString(Session["username"]);
                    loc_resturl.Password = Convert.ToString(Session["password"]);

                    connection.Open();

                    if (tag == "3")
                    {
                        Table curtab = (Table)this.Page.FindControl("tablequeue");
                        if (curtab != null)
                        {
                            int lang = 0;
                            // The CASE turns a null setting value into '0'. A missing setting row
                            // makes ExecuteScalar return null, which Convert.ToInt32 turns into 0,
                            // so lang defaults to 0 either way.
                            sqlstring = string.Format("select case when [settingvalue] is null then '0' else [settingvalue] end from svg_ta_globalsettings where settingname = 'default_vg_language'");
                            using (SqlCommand command4 = new SqlCommand(sqlstring, connection))
                            {
                                command4.CommandType = System.Data.CommandType.Text;
                                lang = Convert.ToInt32(command4.ExecuteScalar());
                            }

                            // Only textqueue1 to textqueue(Rows.Count - 1) are read, one fewer
                            // than the table's row count.
                            maxqueue = curtab.Rows.Count - 1;
                            for (i = 1; i <= maxqueue; i++)
                            {
                                recordname = string.Format("textqueue{0}", i);
                                TextBox reccontrol = (TextBox)this.Page.FindControl(recordname);
                                // Disabled boxes hold queues that already exist and blank boxes
                                // are unused, so only newly typed names are processed.
                                if (reccontrol.Enabled && reccontrol.Text.Trim().Length > 0)
                                {
                                    // A name containing any of \ / : * ? " < > | @ is rejected.
                                    // The message goes to the page and to
                                    // Session["wizardqueueerror"]. The return skips the step
                                    // signal and the timer, and any queues created for earlier
                                    // rows stay in place.
                                    if (reccontrol.Text.IndexOf('\\') >= 0 || reccontrol.Text.IndexOf('/') >= 0 || reccontrol.Text.IndexOf(':') >= 0 || reccontrol.Text.IndexOf('*') >= 0 || reccontrol.Text.IndexOf('?') >= 0 || reccontrol.Text.IndexOf('\"') >= 0
                                        || reccontrol.Text.IndexOf('<') >= 0 || reccontrol.Text.IndexOf('>') >= 0 || reccontrol.Text.IndexOf('|') >= 0 || reccontrol.Text.IndexOf('@') >= 0)
                                    {
                                        create_wizarderrormessage(get_tekst(598).Replace("{0}", reccontrol.Text));
                                        Session["wizardqueueerror"] = get_tekst(598).Replace("{0}", reccontrol.Text);
                                        VGglobal.global_log_to_file("admin", string.Format("Queuename {0} has invalid characters + session", reccontrol.Text.Trim()), 955, 4);
                                        return;
                                    }

                                    // first check if queuename already exists
                                    actusers = 0;
                                    // Single quotes are doubled so the name can sit inside the SQL
                                    // literal. A clash with an active queue name stops the wizard
                                    // in the same way as an invalid character.
                                    sqlstring = string.Format("SELECT count(*) from svg_ta_queuenames where queuename = '{0}' and active = 1", reccontrol.Text.Replace("'", "''"));
                                    VGglobal.global_log_to_file("admin", sqlstring, 8888, VGglobal.logging_log_function_in);
                                    using (SqlCommand command = new SqlCommand(sqlstring, connection))
                                    {
                                        actusers = Convert.ToInt32(command.ExecuteScalar());
                                    }
                                    if (actusers > 0)
                                    {
                                        create_wizarderrormessage(get_tekst(257).Replace("{0}", reccontrol.Text));
                                        Session["wizardqueueerror"] = get_tekst(257).Replace("{0}", reccontrol.Text);
                                        VGglobal.global_log_to_file("admin", "Queuename already existing: queuename + session", 955, 4);
                                        return;
                                    }

                                    // The name also must not already exist as a user name or a
                                    // group name; both of these clashes show the same text.
                                    sqlstring = string.Format("SELECT count(*) from svg_ta_swyxusers where swyxusername = '{0}'", reccontrol.Text.Replace("'", "''"));
                                    VGglobal.global_log_to_file("admin", sqlstring, 8888, VGglobal.logging_log_function_in);
                                    using (SqlCommand command = new SqlCommand(sqlstring, connection))
                                    {
                                        actusers = Convert.ToInt32(command.ExecuteScalar());
                                    }
                                    if (actusers > 0)
                                    {
                                        create_wizarderrormessage(get_tekst(258).Replace("{0}", reccontrol.Text));
                                        Session["wizardqueueerror"] = get_tekst(258).Replace("{0}", reccontrol.Text);
                                        VGglobal.global_log_to_file("admin", "Queuename already existing: swyxuser + session", 955, 4);
                                        return;
                                    }

                                    sqlstring = string.Format("SELECT count(*) from svg_ta_swyxgroups where swyxgroupname = '{0}'", reccontrol.Text.Replace("'", "''"));
                                    VGglobal.global_log_to_file("admin", sqlstring, 8888, VGglobal.logging_log_function_in);
                                    using (SqlCommand command = new SqlCommand(sqlstring, connection))
                                    {
                                        actusers = Convert.ToInt32(command.ExecuteScalar());
                                    }
                                    if (actusers > 0)
                                    {
                                        create_wizarderrormessage(get_tekst(258).Replace("{0}", reccontrol.Text));
                                        Session["wizardqueueerror"] = get_tekst(258).Replace("{0}", reccontrol.Text);
                                        VGglobal.global_log_to_file("admin", "Queuename already existing: swyxgroup + session", 956, 4);
                                        return;
                                    }
                                    // check end

                                    new_queueid = 0;

                                    int swyxbatrestpbxserversid = 0;
                                    bool limit_for_swyxbat4_is_reached = false;
                                    int number_of_cti_users = 0;
                                    int number_of_cti_users_restapi = 0;
                                    int swx_number_of_cti_lines_licensed = 0;
                                    get_licenses_loc(3, -1, ref limit_for_swyxbat4_is_reached, ref number_of_cti_users, ref number_of_cti_users_restapi, ref swyxbatrestpbxserversid, ref swx_number_of_cti_lines_licensed, 14);

                                    string user = string.Empty;
                                    string pass = string.Empty;
                                    user = Convert.ToString(System.Web.HttpContext.Current.Session["username"]);
                                    pass = Convert.ToString(System.Web.HttpContext.Current.Session["password"]);
                                    // Of the values filled by get_licenses_loc, only
                                    // swyxbatrestpbxserversid is used below. The value 3 selects
                                    // the static REST creation with the session credentials; any
                                    // other value uses create_swyx_queueuser through the client.
                                    if (swyxbatrestpbxserversid != 3)
                                    {
                                        VGglobal.global_log_to_file("admin", "create_swyx_queueuser_static", 1956, 4);
                                        returncode = create_swyx_queueuser(loc_resturl, reccontrol.Text.Trim(), ref UserPass, ref new_queueid);
                                    }
                                    else
                                    {
                                        VGglobal.global_log_to_file("admin", "create_swyx_queueuser_via_restapi_static", 1956, 4);
                                        returncode = VGglobal.create_velvodex_queueuser_via_restapi_static("admin", reccontrol.Text.Trim(), ref UserPass, ref new_queueid, user, pass, true);
                                    }

                                    // A returncode of 0 means the external user was created with
                                    // id new_queueid. Only then is the queue row inserted,
                                    // carrying that id and the default language.
                                    if (returncode == 0)
                                    {
                                        sqlstring = string.Format("insert into svg_ta_queuenames (queuename, swyxuserid, language) values ('{0}', '{1}', '{2}')", reccontrol.Text.Replace("'", "''"), new_queueid, lang);

                                        using (SqlCommand command2 = new SqlCommand(sqlstring, connection))
                                        {
                                            command2.CommandType = System.Data.CommandType.Text;
                                            queuecount += 1;
                                            command2.ExecuteNonQuery();
                                        }

                                        // Read on the same open connection right after the insert.
                                        // The result is the new queuenameid, which is passed
                                        // together with the external id to write_queuevars_to_cds.
                                        sqlstring = string.Format("SELECT CAST(@@IDENTITY AS INT)");
                                        VGglobal.global_log_to_file("admin", sqlstring, 8888, VGglobal.logging_log_function_in);
                                        using (SqlCommand command = new SqlCommand(sqlstring, connection))
                                        {
                                            new_queuenameid = Convert.ToInt32(command.ExecuteScalar());
                                        }
                                        write_queuevars_to_cds(new_queueid, new_queuenameid);
                                    }
                                    else
                                    {
                                        // -4 reuses the name-taken text and -6 has its own. Any
                                        // other non-zero code shows no message here but still sets
                                        // errorstopping.
                                        if (returncode == -4)
                                        {
                                            create_wizarderrormessage(get_tekst(258).Replace("{0}", reccontrol.Text));
                                            Session["wizardqueueerror"] = get_tekst(258).Replace("{0}", reccontrol.Text);
                                        }
                                        if (returncode == -6)
                                        {
                                            create_wizarderrormessage(get_tekst(259));
                                            Session["wizardqueueerror"] = get_tekst(259);
                                        }

                                        errorstopping = true;
                                    }

                                }
                            }
                        }

                    }
                    if (tag == "4")
                    {
                        // Step 4 saves the members of panel type 1 and always counts as success.
                        savequeueuserwizard(1);
                        returncode = 0;
                    }
                    if (tag == "6")
                    {
                        // Steps 5 and 6 pass their return code through. A non-zero code matches
                        // neither branch below, so no step change is signalled and the wizard
                        // stays where it is.
                        returncode = check_and_save_smtp_data(connection);
                    }
                    if (tag == "5")
                    {
                        returncode = check_and_save_report_data(connection);
                    }


                }
            }
            if (errorstopping)
            {
                // On failure the client is sent to the previous step; for example, tag "3" becomes
                // "2+".
                HiddenFieldfunction.Text = System.Convert.ToString(Convert.ToInt32(tag) - 1) + "+";
                UpdatePanel1.Update();
                Timer1.Interval = 200;
                Timer1.Enabled = true;
                VGglobal.global_log_to_file("admin", string.Format("Enabling Timer1 to {0}", 200), 2288, VGglobal.logging_log_function_in);

                return;
            }
            if (queuecount > 0 || returncode == 0)
            {
                // On success the client moves on; tag "3" becomes "3+". returncode holds only the
                // last creation result and stays 0 when no new name was typed, so an empty step 3
                // still moves on.
                HiddenFieldfunction.Text = System.Convert.ToString(Convert.ToInt32(tag)) + "+";
                UpdatePanel1.Update();
                Timer1.Interval = 200;
                Timer1.Enabled = true;
                VGglobal.global_log_to_file("admin", string.Format("Enabling Timer1 to {0}", 200), 2288, VGglobal.logging_log_function_in);

            }

        }
        catch (Exception ex)
        {
            // Any exception, including a failed cast of sender or an unparsable tag, is only
            // logged, and no step change is signalled.
            string errstr = string.Format("Error Nextwizard {0}", ex.Message);
            VGglobal.global_log_to_file("admin", errstr, 10412, 0);
        }


    }
}
