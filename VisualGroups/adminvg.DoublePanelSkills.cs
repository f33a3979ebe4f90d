/*
 * Builds the two side-by-side HTML tables of a drag-and-drop assignment editor. Every active
 * record read from the database is rendered twice, once in the left table and once in the right,
 * under IDs that differ only in their genl/genr prefix, and only one copy is shown: left if the
 * record has no assignment value for the selected item, right if it has one. One method fills the
 * tables with call categories for a queue. The other fills them with users for a skill, or with
 * skills for a user or a queue, and adds a level drop-down in the user and skill cases. Both end
 * each table with a hidden paste row, and two helpers append runs of line breaks to a panel.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Configuration;
using System.Web.Services;
using System.Web.Script.Serialization;
using System.Linq;
using System.Security.Cryptography;


public partial class adminvg : System.Web.UI.Page
{

    /// <summary>
    /// Appends one left/right row pair per active call category, using the category's sequence in
    /// queue curselitem to pick the visible side. admintype is used only in control IDs and to pick
    /// the trailing row's column span. Rows are added after whatever the two tables already hold,
    /// because nothing here clears them.
    /// </summary>
    private void fill_doublepanel_with_callcategories(System.Web.UI.WebControls.Table curtableft
           , System.Web.UI.WebControls.Table curtabright
           , int admintype
           , int curselitem)
    {
        string myconnection;
        string myselect = string.Empty;
        SqlDataReader r;

        // 1-based row index shared by each left/right pair and all their cells and labels. It
        // advances for every reader row, so after the loop it is one past the last index and
        // becomes the index of the trailing hidden row. Example: three categories give rows 1, 2
        // and 3, and the hidden row gets 4.
        int curcount = 1;

        VGglobal.global_log_to_file("admin", "fill_doublepanel_with_callcategories", 1041, 4);

        try
        {
            // Set for each record from whether column 2 is NULL, and used after the cells are
            // built to hide the copy on the other side.
            bool row_is_on_right_side; // true => right side

            myconnection = VGglobal.get_registry_generalconnectionstring("admin");

            using (SqlConnection myconn = new SqlConnection(myconnection))
            {
                // The connection is opened before the command runs; both using blocks dispose the
                // connection and the command when control leaves them, whether by normal exit or
                // by an exception.
                myconn.Open();

                // The correlated subquery returns the category's sequence for this queue, or NULL
                // when the category is not linked to it. SQL Server sorts NULLs first in ascending
                // order, so unlinked categories come first and linked ones follow in sequence
                // order. curselitem is an int, so only a number is formatted into the text.
                myselect = string.Format("select dbo.svg_ta_callcategories.callcategoryid, dbo.svg_ta_callcategories.name, (select dbo.svg_ta_queuecallcategories.sequence from " +
                    " dbo.svg_ta_queuecallcategories where dbo.svg_ta_queuecallcategories.callcategoryid = dbo.svg_ta_callcategories.callcategoryid and " +
                    "dbo.svg_ta_queuecallcategories.queuenameid = {0} ) as [sequence] from dbo.svg_ta_callcategories where active = 1 order by [sequence]", curselitem);

                // Logs the full SQL text before it runs.
                VGglobal.global_log_to_file("admin", myselect, 104111, 4);
                using (SqlCommand mycom = new SqlCommand(myselect, myconn))
                {
                    mycom.CommandType = CommandType.Text;
                    r = mycom.ExecuteReader();

                    // Read-then-do/while visits each result row exactly once. With an empty result
                    // no pair is added, curcount stays 1, and only the hidden row with index 1 is
                    // appended.
                    if (r.Read())
                    {
                        do
                        {
                            // Records with a NULL key get no rows, but curcount still advances
                            // below, so row indices can have gaps, e.g. 1, 3, 4.
                            if (!r.IsDBNull(0))
                            {
                                row_is_on_right_side = false;

                                // Both copies of the pair are draggable and call the client-side
                                // functions dragstart_handler and dragend_handler, so either side
                                // can be moved by drag and drop in the browser.
                                TableRow t1left = new TableRow();
                                t1left.Attributes.Add("draggable", "true");
                                t1left.Attributes.Add("ondragstart", "dragstart_handler(event)");
                                t1left.Attributes.Add("ondragend", "dragend_handler(event)");

                                TableRow t1right = new TableRow();
                                t1right.Attributes.Add("draggable", "true");
                                t1right.Attributes.Add("ondragstart", "dragstart_handler(event)");
                                t1right.Attributes.Add("ondragend", "dragend_handler(event)");

                                // the checkbox cells

                                TableCell c1leftcheck = new TableCell();
                                TableCell c1rightcheck = new TableCell();

                                c1leftcheck.CssClass = "cellinfo";
                                // The 5.37% check cell and the 94.63% name cell set on the left
                                // row add up to 100%.
                                c1rightcheck.Width = new Unit(5.370843989769821, UnitType.Percentage);

                                // IDs follow prefix_admintype_index, with a trailing column number
                                // for cells (1 = check cell, 2 = name cell). The genl/genr prefix
                                // keeps the two copies distinct, and the index pairs them up, so
                                // client code can find a row's twin by swapping the prefix.
                                c1leftcheck.ID = string.Format("genltabdatacell_{0}_{1}_{2}", admintype, curcount, 1);
                                c1rightcheck.ID = string.Format("genrtabdatacell_{0}_{1}_{2}", admintype, curcount, 1);

                                CheckBox i1lefts = new CheckBox();
                                CheckBox i1rights = new CheckBox();

                                i1lefts.ID = string.Format("genltabdatacheck_{0}_{1}", admintype, curcount);
                                i1rights.ID = string.Format("genrtabdatacheck_{0}_{1}", admintype, curcount);


                                c1leftcheck.Width = new Unit(5.370843989769821, UnitType.Percentage);
                                c1leftcheck.Controls.Add(i1lefts);
                                c1rightcheck.Controls.Add(i1rights);

                                // The hidden labels in the check cells carry per-row values to
                                // client script via display:none. With view state off, these
                                // labels keep only what is rendered here and are not restored from
                                // view state on postback.
                                Label c1leftcheckhid = new Label();
                                c1leftcheckhid.ID = string.Format("genltabdatavarsearch_{0}_{1}", admintype, curcount);
                                c1leftcheckhid.Style.Add("display", "none");
                                c1leftcheckhid.Text = "1";
                                c1leftcheckhid.EnableViewState = false;

                                c1leftcheck.Controls.Add(c1leftcheckhid);

                                Label c1rightcheckhid = new Label();
                                c1rightcheckhid.ID = string.Format("genrtabdatavarsearch_{0}_{1}", admintype, curcount);
                                c1rightcheckhid.Style.Add("display", "none");
                                c1rightcheckhid.Text = "1";
                                c1rightcheckhid.EnableViewState = false;

                                c1rightcheck.Controls.Add(c1rightcheckhid);

                                Label c1leftarrowlefthid = new Label();
                                c1leftarrowlefthid.ID = string.Format("genltabdatavargroup_{0}_{1}", admintype, curcount);
                                c1leftarrowlefthid.Style.Add("display", "none");
                                c1leftarrowlefthid.Text = "1";
                                c1leftarrowlefthid.EnableViewState = false;

                                c1leftcheck.Controls.Add(c1leftarrowlefthid);


                                Label c1leftid = new Label();
                                c1leftid.ID = string.Format("genltabdatavarid1_{0}_{1}", admintype, curcount);
                                c1leftid.Style.Add("display", "none");
                                // Column 0 is read as an Int32, so the key column must be an int.
                                c1leftid.Text = Convert.ToString(r.GetInt32(0));
                                c1leftid.EnableViewState = false;
                                c1leftcheck.Controls.Add(c1leftid);

                                Label c1left2id = new Label();
                                c1left2id.ID = string.Format("genltabdatavarid2_{0}_{1}", admintype, curcount);
                                c1left2id.Style.Add("display", "none");

                                // Both id labels on each side start with the same key, so all four
                                // id labels of a pair hold one value at render time.
                                c1left2id.Text = c1leftid.Text;
                                c1left2id.EnableViewState = false;
                                c1leftcheck.Controls.Add(c1left2id);


                                Label c1rightid = new Label();
                                c1rightid.ID = string.Format("genrtabdatavarid1_{0}_{1}", admintype, curcount);
                                c1rightid.Style.Add("display", "none");
                                c1rightid.Text = c1leftid.Text;
                                c1rightid.EnableViewState = false;
                                c1rightcheck.Controls.Add(c1rightid);

                                Label c1right2id = new Label();
                                c1right2id.ID = string.Format("genrtabdatavarid2_{0}_{1}", admintype, curcount);
                                c1right2id.Style.Add("display", "none");
                                c1right2id.Text = c1left2id.Text;
                                c1right2id.EnableViewState = false;
                                c1rightcheck.Controls.Add(c1right2id);

                                // Active, visible and new flag labels for both sides; their texts
                                // are set below from the assignment state. Unlike the labels
                                // above, they keep the default view-state setting.
                                Label kolskillleftvarhide = new Label();
                                kolskillleftvarhide.ID = string.Format("genltabdatavaractive_{0}_{1}", admintype, curcount);
                                kolskillleftvarhide.Style.Add("display", "none");

                                Label kolskillrightvarhide = new Label();
                                kolskillrightvarhide.ID = string.Format("genrtabdatavaractive_{0}_{1}", admintype, curcount);
                                kolskillrightvarhide.Style.Add("display", "none");

                                Label kolskillleftvarhidevisible = new Label();
                                kolskillleftvarhidevisible.ID = string.Format("genltabdatavarvisible_{0}_{1}", admintype, curcount);
                                kolskillleftvarhidevisible.Style.Add("display", "none");

                                Label kolskillrightvarhidevisible = new Label();
                                kolskillrightvarhidevisible.ID = string.Format("genrtabdatavarvisible_{0}_{1}", admintype, curcount);
                                kolskillrightvarhidevisible.Style.Add("display", "none");

                                Label kolskillleftvarhidenew = new Label();
                                kolskillleftvarhidenew.ID = string.Format("genltabdatavarnew_{0}_{1}", admintype, curcount);
                                kolskillleftvarhidenew.Style.Add("display", "none");

                                Label kolskillrightvarhidenew = new Label();
                                kolskillrightvarhidenew.ID = string.Format("genrtabdatavarnew_{0}_{1}", admintype, curcount);
                                kolskillrightvarhidenew.Style.Add("display", "none");

                                t1left.Cells.Add(c1leftcheck);
                                t1right.Cells.Add(c1rightcheck);

                                // A NULL in column 2 means the category has no sequence in this
                                // queue. Left active and visible become "1", right become "0", and
                                // the new flags are set the other way round. Example: an unlinked
                                // category gets left 1/1/0 and right 0/0/1, while a category with
                                // sequence 2 gets left 0/0/1 and right 1/1/0.
                                if (r.IsDBNull(2))
                                {
                                    row_is_on_right_side = false;
                                    kolskillleftvarhide.Text = "1";
                                    kolskillrightvarhide.Text = "0";
                                    kolskillleftvarhidevisible.Text = "1";
                                    kolskillrightvarhidevisible.Text = "0";
                                    kolskillleftvarhidenew.Text = "0";
                                    kolskillrightvarhidenew.Text = "1";
                                }
                                else
                                {
                                    row_is_on_right_side = true;
                                    kolskillleftvarhide.Text = "0";
                                    kolskillrightvarhide.Text = "1";
                                    kolskillleftvarhidevisible.Text = "0";
                                    kolskillrightvarhidevisible.Text = "1";
                                    kolskillleftvarhidenew.Text = "1";
                                    kolskillrightvarhidenew.Text = "0";
                                }
                                c1leftcheck.Controls.Add(kolskillleftvarhide);
                                c1rightcheck.Controls.Add(kolskillrightvarhide);

                                c1leftcheck.Controls.Add(kolskillleftvarhidevisible);
                                c1rightcheck.Controls.Add(kolskillrightvarhidevisible);

                                c1leftcheck.Controls.Add(kolskillleftvarhidenew);
                                c1rightcheck.Controls.Add(kolskillrightvarhidenew);


                                // The update flag exists only on the right copy and always starts
                                // at "0".
                                Label c1rightcheckhidenew = new Label();
                                c1rightcheckhidenew.ID = string.Format("genrtabdatavarupdate_{0}_{1}", admintype, curcount);
                                c1rightcheckhidenew.Style.Add("display", "none");
                                c1rightcheckhidenew.Text = "0";
                                c1rightcheck.Controls.Add(c1rightcheckhidenew);


                                TableCell c1left = new TableCell();
                                TableCell c1right = new TableCell();

                                c1left.ID = string.Format("genltabdatacell_{0}_{1}_{2}", admintype, curcount, 2);
                                c1right.ID = string.Format("genrtabdatacell_{0}_{1}_{2}", admintype, curcount, 2);

                                if (!r.IsDBNull(1))
                                {
                                    // Decoding before encoding avoids double encoding. Stored "A
                                    // &amp; B" decodes to "A & B" and encodes back to "A &amp; B";
                                    // stored "A & B" also ends up as "A &amp; B".
                                    c1left.Text = HttpUtility.HtmlEncode(HttpUtility.HtmlDecode(r.GetString(1)));
                                    c1right.Text = HttpUtility.HtmlEncode(HttpUtility.HtmlDecode(r.GetString(1)));
                                }
                                else
                                {
                                    // A NULL name is shown as the literal text "Unknown" on both
                                    // sides.
                                    c1left.Text = "Unknown";
                                    c1right.Text = "Unknown";
                                }

                                c1left.Width = new Unit(94.62915601023018, UnitType.Percentage);
                                t1left.Cells.Add(c1left);
                                // The right name cell gets a CSS class instead of the explicit
                                // percentage width used on the left.
                                c1right.CssClass = "tablerightcriteria2u"; // je nachdem ob dd oder checkbox
                                t1right.Cells.Add(c1right);

                                t1left.ID = string.Format("genltabdatarow_{0}_{1}", admintype, curcount);
                                t1right.ID = string.Format("genrtabdatarow_{0}_{1}", admintype, curcount);

                                // Exactly one copy of each pair is displayed. The other is
                                // rendered with display:none, so moving a record between sides can
                                // be done by switching styles on the client.
                                if (row_is_on_right_side == false)
                                {
                                    t1right.Style.Add("display", "none");
                                }
                                else
                                {
                                    t1left.Style.Add("display", "none");
                                }

                                // Both copies are always appended, so each table has one row per
                                // non-NULL key in the same order.
                                curtableft.Rows.Add(t1left);
                                curtabright.Rows.Add(t1right);

                            }
                            curcount++;
                        }
                        while (r.Read());
                    }
                    r.Close();
                } // using (SqlCommand mycom = new SqlCommand(myselect, myconn))
            } // using (SqlConnection myconn = new SqlConnection(myconnection))


            // first hidden row for new entries

            TableRow hiddenleft = new TableRow();
            // The trailing row takes the index one past the last record, so its IDs follow the
            // same pattern and never collide with a data row.
            hiddenleft.ID = string.Format("genltabdatarow_{0}_{1}", admintype, curcount);
            curtableft.Rows.Add(hiddenleft);

            TableRow hiddenright = new TableRow();
            hiddenright.ID = string.Format("genrtabdatarow_{0}_{1}", admintype, curcount);
            // The right trailing row is marked with the Dragizone class, unlike the data rows.
            hiddenright.CssClass = "Dragizone";


            TableCell hiddenlefttd = new TableCell();
            TableCell hiddenrighttd = new TableCell();

            hiddenlefttd.CssClass = "cellinfo";
            hiddenrighttd.CssClass = "cellinfo";

            hiddenlefttd.ID = string.Format("genltabdatacell_{0}_{1}_{2}", admintype, curcount, 1);
            hiddenrighttd.ID = string.Format("genrtabdatacell_{0}_{1}_{2}", admintype, curcount, 1);

            // admintype 3 makes the trailing cells span 5 columns; every other value gives 2.
            if (admintype == 3)
            {
                hiddenlefttd.ColumnSpan = 5;
                hiddenrighttd.ColumnSpan = 5;
            }
            else
            {
                hiddenlefttd.ColumnSpan = 2;
                hiddenrighttd.ColumnSpan = 2;
            }


            // Italic label in the right trailing cell whose text comes from get_tekst(494); it is
            // centred by the style added below.
            Label curpaste = new Label();
            curpaste.ID = string.Format("genrtabpasterow_{0}_{1}", admintype, curcount);
            curpaste.Text = get_tekst(494);
            curpaste.Style.Add("font-style", "italic");

            hiddenrighttd.Controls.Add(curpaste);




            hiddenrighttd.Style.Add("text-align", "center");
            hiddenleft.Cells.Add(hiddenlefttd);
            hiddenright.Cells.Add(hiddenrighttd);

            // Both trailing rows start hidden and are not shown by anything in this method.
            hiddenleft.Style.Add("display", "none");
            hiddenright.Cells.Add(hiddenrighttd);
            hiddenright.Style.Add("display", "none");

            curtableft.Rows.Add(hiddenleft);
            curtabright.Rows.Add(hiddenright);
        }
        catch (Exception exc)
        {

            // Only the exception message is logged. The method returns normally without
            // rethrowing, and the tables keep whatever rows were added before the failure.
            string curstr = string.Format("Error in fill_doublepanel_with_callcategories   error {0}", exc.Message);
            VGglobal.global_log_to_file("admin", curstr, 1041);
        }
    }


    /// <summary>
    /// Same double-panel layout as the call-category method, but admintype selects one of three
    /// queries, and for 103 and 15 each right row gains a skill-level drop-down in a third cell.
    /// The keys in column 0 are user IDs for 15 and skill IDs otherwise.
    /// </summary>
    private void fill_doublepanel_with_user_or_queueskills(System.Web.UI.WebControls.Table curtableft
       , System.Web.UI.WebControls.Table curtabright
       , int admintype
       , int curselitem)
    {
        string myconnection;
        string myselect = string.Empty;
        SqlDataReader r;

        int curcount = 1;

        // Logs entry together with admintype, which decides the query and the layout below.
        VGglobal.global_log_to_file("admin", string.Format("fill_doublepanel_with_user_or_queueskills admintype {0}", admintype), 1041, 4);
        try
        {
            bool row_is_on_right_side; // true => right side

            myconnection = VGglobal.get_registry_generalconnectionstring("admin");


            using (SqlConnection myconn = new SqlConnection(myconnection))
            {
                myconn.Open();


                // admintype 15 lists active users with their level for skill curselitem (NULL when
                // the user lacks the skill). Ordering is by name, so assigned and unassigned users
                // are interleaved in name order.
                if (admintype == 15)
                {
                    myselect = string.Format("select dbo.svg_ta_users.userid, dbo.svg_ta_users.name, (select dbo.svg_ta_userskills.skilllevel from " +
                        " dbo.svg_ta_userskills where dbo.svg_ta_userskills.skillid = {0} and dbo.svg_ta_userskills.userid = svg_ta_users.userid ) as [skilllevel] from dbo.svg_ta_users where active = 1 order by [name]", curselitem);
                }

                else
                {

                    // admintype 103 lists active skills with their level for user curselitem.
                    // Ordering by level puts skills the user lacks (NULL) first, then the others
                    // by rising level.
                    if (admintype == 103)
                    {
                        myselect = string.Format("select dbo.svg_ta_skills.skillid, dbo.svg_ta_skills.name, (select dbo.svg_ta_userskills.skilllevel from " +
                            " dbo.svg_ta_userskills where dbo.svg_ta_userskills.skillid = dbo.svg_ta_skills.skillid and dbo.svg_ta_userskills.userid = {0} ) as [skilllevel] from dbo.svg_ta_skills where active = 1 order by [skilllevel]", curselitem);
                    }
                    else
                    {
                        // Every other admintype lists active skills with their sequence in queue
                        // curselitem, with unlinked (NULL) skills sorted first.
                        myselect = string.Format("select dbo.svg_ta_skills.skillid, dbo.svg_ta_skills.name, (select dbo.svg_ta_queueskills.sequence from " +
                            " dbo.svg_ta_queueskills where dbo.svg_ta_queueskills.skillid = dbo.svg_ta_skills.skillid and dbo.svg_ta_queueskills.queuenameid = {0} ) as [sequence] from dbo.svg_ta_skills where active = 1 order by [sequence]", curselitem);
                    }
                }
                VGglobal.global_log_to_file("admin", myselect, 104111, 4);
                using (SqlCommand mycom = new SqlCommand(myselect, myconn))
                {
                    mycom.CommandType = CommandType.Text;
                    r = mycom.ExecuteReader();

                    // An empty result adds no pairs, only the trailing hidden row with index 1.
                    if (r.Read())
                    {
                        do
                        {
                            // A NULL key skips the record but still advances curcount, so indices
                            // can skip numbers.
                            if (!r.IsDBNull(0))
                            {
                                row_is_on_right_side = false;

                                TableRow t1left = new TableRow();
                                t1left.Attributes.Add("draggable", "true");
                                t1left.Attributes.Add("ondragstart", "dragstart_handler(event)");
                                t1left.Attributes.Add("ondragend", "dragend_handler(event)");

                                TableRow t1right = new TableRow();
                                t1right.Attributes.Add("draggable", "true");
                                t1right.Attributes.Add("ondragstart", "dragstart_handler(event)");
                                t1right.Attributes.Add("ondragend", "dragend_handler(event)");

                                // the checkbox cells

                                TableCell c1leftcheck = new TableCell();
                                TableCell c1rightcheck = new TableCell();

                                c1leftcheck.CssClass = "cellinfo";
                                // Check cell 5.37% plus left name cell 94.63% gives the full 100%
                                // on the left.
                                c1rightcheck.Width = new Unit(5.370843989769821, UnitType.Percentage);

                                c1leftcheck.ID = string.Format("genltabdatacell_{0}_{1}_{2}", admintype, curcount, 1);
                                c1rightcheck.ID = string.Format("genrtabdatacell_{0}_{1}_{2}", admintype, curcount, 1);

                                CheckBox i1lefts = new CheckBox();
                                CheckBox i1rights = new CheckBox();

                                i1lefts.ID = string.Format("genltabdatacheck_{0}_{1}", admintype, curcount);
                                i1rights.ID = string.Format("genrtabdatacheck_{0}_{1}", admintype, curcount);


                                c1leftcheck.Width = new Unit(5.370843989769821, UnitType.Percentage);
                                c1leftcheck.Controls.Add(i1lefts);
                                c1rightcheck.Controls.Add(i1rights);

                                // Hidden per-row labels read by client script. view state is off
                                // for these, so on postback they are not restored and must be
                                // rebuilt by calling this method again.
                                Label c1leftcheckhid = new Label();
                                c1leftcheckhid.ID = string.Format("genltabdatavarsearch_{0}_{1}", admintype, curcount);
                                c1leftcheckhid.Style.Add("display", "none");
                                c1leftcheckhid.Text = "1";
                                c1leftcheckhid.EnableViewState = false;

                                c1leftcheck.Controls.Add(c1leftcheckhid);

                                Label c1rightcheckhid = new Label();
                                c1rightcheckhid.ID = string.Format("genrtabdatavarsearch_{0}_{1}", admintype, curcount);
                                c1rightcheckhid.Style.Add("display", "none");
                                c1rightcheckhid.Text = "1";
                                c1rightcheckhid.EnableViewState = false;

                                c1rightcheck.Controls.Add(c1rightcheckhid);

                                Label c1leftarrowlefthid = new Label();
                                c1leftarrowlefthid.ID = string.Format("genltabdatavargroup_{0}_{1}", admintype, curcount);
                                c1leftarrowlefthid.Style.Add("display", "none");
                                c1leftarrowlefthid.Text = "1";
                                c1leftarrowlefthid.EnableViewState = false;

                                c1leftcheck.Controls.Add(c1leftarrowlefthid);


                                Label c1leftid = new Label();
                                c1leftid.ID = string.Format("genltabdatavarid1_{0}_{1}", admintype, curcount);
                                c1leftid.Style.Add("display", "none");
                                // Column 0 must be an int column for GetInt32; this holds for both
                                // the user key and the skill key.
                                c1leftid.Text = Convert.ToString(r.GetInt32(0));
                                c1leftid.EnableViewState = false;
                                c1leftcheck.Controls.Add(c1leftid);

                                Label c1left2id = new Label();
                                c1left2id.ID = string.Format("genltabdatavarid2_{0}_{1}", admintype, curcount);
                                c1left2id.Style.Add("display", "none");
                                c1left2id.Text = c1leftid.Text;
                                c1left2id.EnableViewState = false;
                                c1leftcheck.Controls.Add(c1left2id);


                                Label c1rightid = new Label();
                                c1rightid.ID = string.Format("genrtabdatavarid1_{0}_{1}", admintype, curcount);
                                c1rightid.Style.Add("display", "none");
                                c1rightid.Text = c1leftid.Text;
                                c1rightid.EnableViewState = false;
                                c1rightcheck.Controls.Add(c1rightid);

                                Label c1right2id = new Label();
                                c1right2id.ID = string.Format("genrtabdatavarid2_{0}_{1}", admintype, curcount);
                                c1right2id.Style.Add("display", "none");
                                c1right2id.Text = c1left2id.Text;
                                c1right2id.EnableViewState = false;

                                c1rightcheck.Controls.Add(c1right2id);

                                // Flag labels whose "1"/"0" texts are chosen below from whether
                                // column 2 is NULL.
                                Label kolskillleftvarhide = new Label();
                                kolskillleftvarhide.ID = string.Format("genltabdatavaractive_{0}_{1}", admintype, curcount);
                                kolskillleftvarhide.Style.Add("display", "none");

                                Label kolskillrightvarhide = new Label();
                                kolskillrightvarhide.ID = string.Format("genrtabdatavaractive_{0}_{1}", admintype, curcount);
                                kolskillrightvarhide.Style.Add("display", "none");

                                Label kolskillleftvarhidevisible = new Label();
                                kolskillleftvarhidevisible.ID = string.Format("genltabdatavarvisible_{0}_{1}", admintype, curcount);
                                kolskillleftvarhidevisible.Style.Add("display", "none");

                                Label kolskillrightvarhidevisible = new Label();
                                kolskillrightvarhidevisible.ID = string.Format("genrtabdatavarvisible_{0}_{1}", admintype, curcount);
                                kolskillrightvarhidevisible.Style.Add("display", "none");

                                Label kolskillleftvarhidenew = new Label();
                                kolskillleftvarhidenew.ID = string.Format("genltabdatavarnew_{0}_{1}", admintype, curcount);
                                kolskillleftvarhidenew.Style.Add("display", "none");

                                Label kolskillrightvarhidenew = new Label();
                                kolskillrightvarhidenew.ID = string.Format("genrtabdatavarnew_{0}_{1}", admintype, curcount);
                                kolskillrightvarhidenew.Style.Add("display", "none");

                                t1left.Cells.Add(c1leftcheck);
                                t1right.Cells.Add(c1rightcheck);

                                // Column 2 is the skill level for admintype 15 and 103 and the
                                // queue sequence otherwise. NULL means not assigned, so the left
                                // copy is active and visible and the right one is flagged new; a
                                // non-NULL value flips every flag and shows the right copy.
                                if (r.IsDBNull(2))
                                {
                                    row_is_on_right_side = false;
                                    kolskillleftvarhide.Text = "1";
                                    kolskillrightvarhide.Text = "0";
                                    kolskillleftvarhidevisible.Text = "1";
                                    kolskillrightvarhidevisible.Text = "0";
                                    kolskillleftvarhidenew.Text = "0";
                                    kolskillrightvarhidenew.Text = "1";
                                }
                                else
                                {
                                    row_is_on_right_side = true;
                                    kolskillleftvarhide.Text = "0";
                                    kolskillrightvarhide.Text = "1";
                                    kolskillleftvarhidevisible.Text = "0";
                                    kolskillrightvarhidevisible.Text = "1";
                                    kolskillleftvarhidenew.Text = "1";
                                    kolskillrightvarhidenew.Text = "0";
                                }
                                c1leftcheck.Controls.Add(kolskillleftvarhide);
                                c1rightcheck.Controls.Add(kolskillrightvarhide);

                                c1leftcheck.Controls.Add(kolskillleftvarhidevisible);
                                c1rightcheck.Controls.Add(kolskillrightvarhidevisible);

                                c1leftcheck.Controls.Add(kolskillleftvarhidenew);
                                c1rightcheck.Controls.Add(kolskillrightvarhidenew);


                                // Right-only update flag, always rendered as "0".
                                Label c1rightcheckhidenew = new Label();
                                c1rightcheckhidenew.ID = string.Format("genrtabdatavarupdate_{0}_{1}", admintype, curcount);
                                c1rightcheckhidenew.Style.Add("display", "none");
                                c1rightcheckhidenew.Text = "0";
                                c1rightcheck.Controls.Add(c1rightcheckhidenew);


                                TableCell c1left = new TableCell();
                                TableCell c1right = new TableCell();

                                c1left.ID = string.Format("genltabdatacell_{0}_{1}_{2}", admintype, curcount, 2);
                                c1right.ID = string.Format("genrtabdatacell_{0}_{1}_{2}", admintype, curcount, 2);

                                if (!r.IsDBNull(1))
                                {
                                    // Decode then encode, so stored names that are already encoded
                                    // are not encoded twice.
                                    c1left.Text = HttpUtility.HtmlEncode(HttpUtility.HtmlDecode(r.GetString(1)));
                                    c1right.Text = HttpUtility.HtmlEncode(HttpUtility.HtmlDecode(r.GetString(1)));
                                }
                                else
                                {
                                    c1left.Text = "Unknown";
                                    c1right.Text = "Unknown";
                                }

                                c1left.Width = new Unit(94.62915601023018, UnitType.Percentage);
                                t1left.Cells.Add(c1left);

                                // With a drop-down, the right name cell gets a 45.27% width
                                // instead of the CSS class; the drop-down cell below gets the same
                                // width.
                                if ((admintype == 103) || (admintype == 15))
                                {
                                    c1right.Width = new Unit(45.26854219948849, UnitType.Percentage);
                                }
                                else
                                {
                                    c1right.CssClass = "tablerightcriteria2u"; // je nachdem ob dd oder checkbox

                                }
                                t1right.Cells.Add(c1right);

                                // there is a problem when only adding the drop down to the right side => it is not showing any items except the first two checkboxes
                                // when adding add addditional empty cell (even initial set width to 45%) then shows the dd
                                // with admintype = 103 or 15 there needs to be another td because of dd
                                if ((admintype == 103) || (admintype == 15))
                                {
                                    TableCell c2right = new TableCell();
                                    // Column number 3 marks the drop-down cell in the ID pattern,
                                    // after the check cell (1) and the name cell (2).
                                    c2right.ID = string.Format("genrtabdatacell_{0}_{1}_{2}", admintype, curcount, 3);
                                    c2right.Width = new Unit(45.26854219948849, UnitType.Percentage);
                                    c2right.CssClass = "tablerightcriteria3";

                                    DropDownList MyDropDown1 = new DropDownList();

                                    MyDropDown1.ID = string.Format("genrskillleveldrop_{0}_{1}", admintype, curcount);

                                    // Changing the level calls the client function dropskillchange
                                    // with the panel's admintype.
                                    MyDropDown1.Attributes.Add("onchange", string.Format("return dropskillchange({0});", admintype));

                                    // Adds four items with values "1" to "4" and texts from
                                    // get_tekst(523) to get_tekst(526); for example, y = 1 uses
                                    // 523 and y = 4 uses 526.
                                    for (int y = 1; y <= 4; y++)
                                    {
                                        ListItem inst1 = new ListItem();
                                        inst1.Text = get_tekst(522 + y);
                                        inst1.Value = Convert.ToString(y);
                                        MyDropDown1.Items.Add(inst1);
                                    }

                                    // A stored level is preselected by its number. When column 2
                                    // is NULL nothing is set, so the drop-down shows its first
                                    // item, value "1".
                                    if (!r.IsDBNull(2))
                                    {
                                        MyDropDown1.SelectedValue = Convert.ToString(r.GetInt32(2));
                                    }

                                    c2right.Controls.Add(MyDropDown1);
                                    t1right.Cells.Add(c2right);

                                }

                                t1left.ID = string.Format("genltabdatarow_{0}_{1}", admintype, curcount);
                                t1right.ID = string.Format("genrtabdatarow_{0}_{1}", admintype, curcount);

                                // Only one copy of the pair is visible, chosen from column 2
                                // above.
                                if (row_is_on_right_side == false)
                                {
                                    t1right.Style.Add("display", "none");
                                }
                                else
                                {
                                    t1left.Style.Add("display", "none");
                                }


                                curtableft.Rows.Add(t1left);
                                curtabright.Rows.Add(t1right);


                            }
                            curcount++;
                        }
                        while (r.Read());
                    }
                    r.Close();
                } // using (SqlCommand mycom = new SqlCommand(myselect, myconn))
            } // using (SqlConnection myconn = new SqlConnection(myconnection))


            // first hidden row for new entries

            TableRow hiddenleft = new TableRow();
            // The trailing row's index is curcount after the loop, one past the last data row.
            hiddenleft.ID = string.Format("genltabdatarow_{0}_{1}", admintype, curcount);
            curtableft.Rows.Add(hiddenleft);

            TableRow hiddenright = new TableRow();
            hiddenright.ID = string.Format("genrtabdatarow_{0}_{1}", admintype, curcount);
            hiddenright.CssClass = "Dragizone";

            TableCell hiddenlefttd = new TableCell();
            TableCell hiddenrighttd = new TableCell();

            hiddenlefttd.CssClass = "cellinfo";
            hiddenrighttd.CssClass = "cellinfo";

            hiddenlefttd.ID = string.Format("genltabdatacell_{0}_{1}_{2}", admintype, curcount, 1);
            hiddenrighttd.ID = string.Format("genrtabdatacell_{0}_{1}_{2}", admintype, curcount, 1);

            // For 103 and 15, the right data rows have three cells (check, name, drop-down), so
            // the right trailing cell spans 3 while the left still spans 2.
            if ((admintype == 103) || (admintype == 15))
            {
                hiddenlefttd.ColumnSpan = 2;
                hiddenrighttd.ColumnSpan = 3;
            }
            else
            {
                hiddenlefttd.ColumnSpan = 2;
                hiddenrighttd.ColumnSpan = 2;
            }


            // Italic paste label from get_tekst(494), placed only in the right trailing cell.
            Label curpaste = new Label();
            curpaste.ID = string.Format("genrtabpasterow_{0}_{1}", admintype, curcount);
            curpaste.Text = get_tekst(494);
            curpaste.Style.Add("font-style", "italic");

            hiddenrighttd.Controls.Add(curpaste);




            hiddenrighttd.Style.Add("text-align", "center");
            hiddenleft.Cells.Add(hiddenlefttd);
            hiddenright.Cells.Add(hiddenrighttd);

            // Both trailing rows start hidden.
            hiddenleft.Style.Add("display", "none");
            hiddenright.Cells.Add(hiddenrighttd);
            hiddenright.Style.Add("display", "none");


            curtableft.Rows.Add(hiddenleft);
            curtabright.Rows.Add(hiddenright);
        }
        catch (Exception exc)
        {

            // The failure is logged with its message and not rethrown; rows added before the error
            // stay in the tables.
            string curstr = string.Format("Error in fill_doublepanel_with_user_or_queueskills   error {0}", exc.Message);
            VGglobal.global_log_to_file("admin", curstr, 1041);
        }
    }



    /// <summary>
    /// Appends a single Literal holding number consecutive "&lt;br /&gt;" tags to the panel. For
    /// example, number 3 gives "&lt;br /&gt;&lt;br /&gt;&lt;br /&gt;". A number of 0 still adds an
    /// empty Literal; a negative number adds nothing.
    /// </summary>
    private void add_breaks(System.Web.UI.WebControls.Panel pan, int number)
    {
        string mystr = string.Empty;

        if (number < 0) return;
        Literal curline;

        // Builds the markup by repeated string concatenation, one tag per iteration.
        for (int i = 0; i < number; i++)
        {
            mystr += "<br />";
        }

        curline = new Literal();
        curline.Text = mystr;
        pan.Controls.Add(curline);
    }

    /// <summary>
    /// Works like add_breaks, but special is inserted as-is, without encoding, inside each tag
    /// before "/&gt;". For example, number 2 with special "style=\"clear:both\" " gives "&lt;br
    /// style=\"clear:both\" /&gt;&lt;br style=\"clear:both\" /&gt;".
    /// </summary>
    private void add_breaks_special(System.Web.UI.WebControls.Panel pan, int number, string special)
    {
        string mystr = string.Empty;

        // Negative counts return before any control is added; 0 adds an empty Literal.
        if (number < 0) return;
        Literal curline;

        for (int i = 0; i < number; i++)
        {
            mystr += string.Format("<br {0}/>", special);
        }

        curline = new Literal();
        curline.Text = mystr;
        pan.Controls.Add(curline);
    }
}
