/*
 * Builds one of seven admin lists as an ASP.NET table and adds it to a given panel, either the
 * header row alone or the data rows. create_admintable picks a column count from admintype. In
 * header mode it emits a select-all checkbox cell plus labelled, sortable cells with percentage
 * widths. In body mode it reads a connection string, runs one query chosen by admintype, and turns
 * each row into a datacolsel holding up to four display strings, which it lays out one column
 * narrower than the header. Licence values from get_licenses_loc and the session key vgport decide
 * how wallboard links are rewritten.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.HtmlControls;
using System.Web.Services;
using System.Text;
using System.Security.Cryptography;

public partial class adminvg : System.Web.UI.Page
{
    // admin list types (menu numbers), licence question/origin, report frequency types and agent states used by the lists
    public class globalvar
    {
        /// <summary>
        /// These values arrive as the admintype argument and appear in every generated control ID
        /// and script call. Changing a number changes IDs such as admintable3 and admincheckall3.
        /// Any admintype outside this set leaves maxcol at 0 in create_admintable.
        /// </summary>
        public enum frmadmintables { ADMIN_AGENTS = 3, ADMIN_GROUPS = 4, ADMIN_REPORTS = 6, ADMIN_WALLBOARD = 9, ADMIN_CALLCATEGORIES = 14, ADMIN_SKILLS = 15, ADMIN_SUPERVISOR = 21 }
        /// <summary>
        /// Passed as the first argument to get_licenses_loc each time the body is built.
        /// </summary>
        public enum saccesslevels { sec_level_visualadmin = 3 }
        /// <summary>
        /// vg_3 is requested on every body build. vg_5 is requested a second time only for
        /// wallboards, and only when their query returned at least one row.
        /// </summary>
        public enum license_version_level { vg_3 = 3, vg_5 = 5 }
        /// <summary>
        /// Only these three frequency codes have a text; the body's frequency switch shows any
        /// other code literally.
        /// </summary>
        public enum reportfrequency { frequencyonce = 0, frequencyhourly = 1, frequencyadaily = 4 }
        /// <summary>
        /// Compared with the agent state column. The state is translated only when the agent's
        /// liveness flag is 1. A value outside 0–5, or a null state held as -1, falls to the same
        /// text as agentNotReady.
        /// </summary>
        public enum queueuserstatus { agentLogin = 0, agentLogout = 1, agentReady = 2, agentNotReady = 3, agentinCall = 4, agentWrapUp = 5 }
    }

    /// <summary>
    /// Fills pan with one table for the list named by admintype: a single header row when
    /// only_header is true, otherwise one row per record returned by the database. Nothing is
    /// returned. Any exception is caught at the bottom and logged with the SQL text and the
    /// caseswitch marker. In that case the panel gets no table, because the table is added only as
    /// the final step.
    /// </summary>
    void create_admintable(System.Web.UI.WebControls.Panel pan, bool only_header, int admintype)
    {
        // Column count for the header; the body later uses maxcol - 1 columns. For agents, the
        // header therefore has 6 cells and each data row has 5.
        Int64 maxcol = 0;
        // Progress marker written into the error log on failure. Its values, from 1000 to 3000,
        // show how far the build got. For example, 2020 means a row's id and name were read but
        // its second display column was not finished.
        int caseswitch = 1000;
        string cs;
        // Declared outside the try so the catch can log the last query text. That text is empty
        // when the failure happens in header mode.
        string strsql = string.Empty;

        try
        {
            SqlDataReader sqlReader;

            System.Web.UI.WebControls.Table tab = new System.Web.UI.WebControls.Table();

            // Intermediate rows: each datacolsel carries recordid plus column1–column4 as display
            // strings. They are filled while the reader is open and rendered after the connection
            // is closed.
            List<datacolsel> dcol = new List<datacolsel>();

            // Header column counts are one checkbox column, the data columns and, for most lists,
            // a trailing column with no label. Call categories and skills get 4 header cells,
            // reports 5, and the rest 6. An unlisted admintype keeps 0 and yields a header row
            // without cells.
            switch (admintype)
            {
                case ((int)globalvar.frmadmintables.ADMIN_AGENTS):
                    maxcol = 6;
                    break;
                case ((int)globalvar.frmadmintables.ADMIN_GROUPS):
                    maxcol = 6;
                    break;
                case ((int)globalvar.frmadmintables.ADMIN_REPORTS):
                    maxcol = 5;
                    break;
                case ((int)globalvar.frmadmintables.ADMIN_WALLBOARD):
                    maxcol = 6;
                    break;
                case ((int)globalvar.frmadmintables.ADMIN_CALLCATEGORIES):
                    maxcol = 4;
                    break;
                case ((int)globalvar.frmadmintables.ADMIN_SKILLS):
                    maxcol = 4;
                    break;
                case ((int)globalvar.frmadmintables.ADMIN_SUPERVISOR):
                    maxcol = 6;
                    break;
            }

            // Header and body tables get distinct IDs, so both can sit on one page; for groups
            // they are admintablehead4 and admintable4.
            tab.ID = string.Format("admintable{0}{1}", (only_header == true ? "head" : ""), admintype);
            tab.Width = new Unit(100, UnitType.Percentage);
            pan.BorderWidth = 1;

            if (only_header == true)
            {
                // The header panel drops its bottom border, while the table inside still draws the
                // 1px solid bottom line set just below.
                pan.Style.Add("border-bottom-width", "0px");
            }

            tab.Style.Add("margin-left", "0px");
            tab.Style.Add("margin-right", "0px");
            tab.Style.Add("border-width", "0px");
            tab.Style.Add("border-bottom-width", "1px");
            tab.Style.Add("border-bottom-style", "solid");
            tab.Style.Add("border-bottom-color", "#505050");
            // Horizontal grid lines separate the rows while the table's outer border width stays
            // 0.
            tab.GridLines = GridLines.Horizontal;

            if (only_header == true)
            {
                TableRow rowh = new TableRow();
                rowh.Width = new Unit(100, UnitType.Percentage);

                // Builds cells 1 to maxcol. The first switch sets each cell's width; the block
                // after it adds a label, sort images and a click handler to the data columns.
                for (int icol = 1; icol <= maxcol; icol++)
                {
                    TableCell cell = new TableCell();

                    switch (icol)
                    {
                        case 1:
                            {
                                // Select-all checkbox for this list. Its ID, admincheckall plus
                                // admintype, shares the prefix pattern of the per-row IDs
                                // admincheck{admintype}_{nr} built in body mode.
                                CheckBox chk = new CheckBox();
                                chk.ID = string.Format("admincheckall{0}", admintype);

                                int i1 = 0;

                                try
                                {
                                    // Convert.ToInt32 turns a missing session value (null) into 0.
                                    // A non-numeric value throws, and the catch also falls back to
                                    // 0, so the handler below always gets an integer.
                                    i1 = Convert.ToInt32(Session["queuecreator"]);
                                }
                                catch (Exception exc_write)
                                {
                                    VGglobal.global_log_to_file("admin", string.Format("Error defining rights to create queue {0}", exc_write.Message), 733);
                                    i1 = 0;
                                }

                                // The handler receives the list number and the queuecreator flag;
                                // for groups with the flag set to 1 it reads return
                                // admincheckall(4 , 1);. Returning the script's result lets it
                                // cancel the click.
                                chk.Attributes.Add("onclick", string.Format("return admincheckall({0} , {1});", admintype, i1));
                                cell.Controls.Add(chk);
                                // Only the last Width assignment takes effect, so header columns
                                // are sized by the final percentage while body cells later get
                                // pixel widths.
                                cell.Width = 21;
                                cell.Width = 21;
                                cell.Width = new Unit(2.488, UnitType.Percentage);
                            }
                            break;
                        case 2: // Naam                      
                            {
                                // Name column widths per list. Agents, groups and supervisors
                                // share one percentage, and reports get the widest name column of
                                // all the lists.
                                if (admintype == ((int)globalvar.frmadmintables.ADMIN_AGENTS))
                                {
                                    cell.Width = 175;
                                    cell.Width = 407;
                                    cell.Width = 317;
                                    cell.Width = new Unit(37.55924170616114, UnitType.Percentage);
                                }

                                if (admintype == ((int)globalvar.frmadmintables.ADMIN_GROUPS))
                                {
                                    cell.Width = 175;
                                    cell.Width = 407;
                                    cell.Width = 317;
                                    cell.Width = new Unit(37.55924170616114, UnitType.Percentage);
                                }

                                if (admintype == ((int)globalvar.frmadmintables.ADMIN_REPORTS))
                                {
                                    cell.Width = 211;
                                    cell.Width = 453;
                                    cell.Width = new Unit(53.67298578199052, UnitType.Percentage);
                                }

                                if (admintype == ((int)globalvar.frmadmintables.ADMIN_WALLBOARD))
                                {
                                    cell.Width = 175;
                                    cell.Width = 407;
                                    cell.Width = 317;
                                    cell.Width = new Unit(31.635071090047393, UnitType.Percentage);
                                }

                                if (admintype == ((int)globalvar.frmadmintables.ADMIN_CALLCATEGORIES) || admintype == ((int)globalvar.frmadmintables.ADMIN_SKILLS))
                                {
                                    cell.Width = new Unit(31.635071090047393, UnitType.Percentage);
                                }

                                if (admintype == ((int)globalvar.frmadmintables.ADMIN_SUPERVISOR))
                                {
                                    cell.Width = new Unit(37.55924170616114, UnitType.Percentage);
                                }


                                break;
                            }
                        // Status column widths. For agents, groups and reports the replaced pixel
                        // values equal the body's column 3 widths: 110, 180 and 177.
                        case 3: // Status
                            {
                                if (admintype == ((int)globalvar.frmadmintables.ADMIN_AGENTS))
                                {
                                    cell.Width = 110;
                                    cell.Width = new Unit(13.033175355450236, UnitType.Percentage);
                                }

                                if (admintype == ((int)globalvar.frmadmintables.ADMIN_GROUPS))
                                {
                                    cell.Width = 180;
                                    cell.Width = new Unit(21.327014218009477, UnitType.Percentage);
                                }

                                if (admintype == ((int)globalvar.frmadmintables.ADMIN_REPORTS))
                                {
                                    cell.Width = 177;
                                    cell.Width = new Unit(20.971563981042653, UnitType.Percentage);
                                }

                                if (admintype == ((int)globalvar.frmadmintables.ADMIN_WALLBOARD))
                                {
                                    cell.Width = 180;
                                    cell.Width = new Unit(11.848341232227488, UnitType.Percentage);
                                }

                                if (admintype == ((int)globalvar.frmadmintables.ADMIN_CALLCATEGORIES) || admintype == ((int)globalvar.frmadmintables.ADMIN_SKILLS))
                                {
                                    cell.Width = new Unit(11.848341232227488, UnitType.Percentage);
                                }

                                if (admintype == ((int)globalvar.frmadmintables.ADMIN_SUPERVISOR))
                                {
                                    cell.Width = new Unit(21.327014218009477, UnitType.Percentage);
                                }

                                break;
                            }
                        // Third data column. For call categories and skills this is the unlabelled
                        // trailing cell, so it gets the same narrow percentage used by the
                        // trailing cells of the other lists.
                        case 4: // wrapuptime, maxwaitingtime
                            {
                                if (admintype == ((int)globalvar.frmadmintables.ADMIN_AGENTS))
                                {
                                    cell.Width = 150;
                                    cell.Width = new Unit(17.77251184834123, UnitType.Percentage);
                                }

                                if (admintype == ((int)globalvar.frmadmintables.ADMIN_GROUPS))
                                {
                                    cell.Width = 130;
                                    cell.Width = new Unit(15.402843601895734, UnitType.Percentage);
                                }

                                if (admintype == ((int)globalvar.frmadmintables.ADMIN_REPORTS))
                                {
                                    cell.Width = 177;
                                    cell.Width = new Unit(20.971563981042653, UnitType.Percentage);
                                }

                                if (admintype == ((int)globalvar.frmadmintables.ADMIN_WALLBOARD))
                                {
                                    cell.Width = 130;
                                    cell.Width = new Unit(11.848341232227488, UnitType.Percentage);
                                }

                                if (admintype == ((int)globalvar.frmadmintables.ADMIN_CALLCATEGORIES) || admintype == ((int)globalvar.frmadmintables.ADMIN_SKILLS))
                                {
                                    cell.Width = new Unit(1.8957345971563981, UnitType.Percentage);
                                }

                                if (admintype ==  ((int)globalvar.frmadmintables.ADMIN_SUPERVISOR))
                                {
                                    cell.Width = new Unit(17.77251184834123, UnitType.Percentage);
                                }

                                break;
                            }
                        // Fourth data column. Reports have only five header cells, so here this is
                        // their unlabelled trailing cell and it takes the narrow width. Call
                        // categories and skills have no fifth cell.
                        case 5: // queues
                            {
                                if (admintype == ((int)globalvar.frmadmintables.ADMIN_AGENTS))
                                {
                                    cell.Width = 130;
                                    cell.Width = 230;
                                    cell.Width = new Unit(27.251184834123222, UnitType.Percentage);
                                }

                                if (admintype == ((int)globalvar.frmadmintables.ADMIN_GROUPS))
                                {
                                    cell.Width = 130;
                                    cell.Width = 180;
                                    cell.Width = new Unit(21.327014218009477, UnitType.Percentage);
                                }

                                if (admintype == ((int)globalvar.frmadmintables.ADMIN_REPORTS))
                                {
                                    cell.Width = 16;
                                    cell.Width = new Unit(1.8957345971563981, UnitType.Percentage);
                                }

                                if (admintype == ((int)globalvar.frmadmintables.ADMIN_WALLBOARD))
                                {
                                    cell.Width = 130;
                                    cell.Width = 180;
                                    cell.Width = new Unit(40.28436018957346, UnitType.Percentage);
                                }

                                if (admintype == ((int)globalvar.frmadmintables.ADMIN_SUPERVISOR))
                                {
                                    cell.Width = new Unit(17.77251184834123, UnitType.Percentage);
                                }

                                break;
                            }
                        // Trailing cell for the lists with six header columns; it never receives a
                        // label or sort images.
                        case 6: // user or groupmembers
                            {
                                if (admintype == ((int)globalvar.frmadmintables.ADMIN_AGENTS) || admintype == ((int)globalvar.frmadmintables.ADMIN_SUPERVISOR))
                                {
                                    cell.Width = 16;
                                    cell.Width = new Unit(1.8957345971563981, UnitType.Percentage);
                                }

                                if (admintype == ((int)globalvar.frmadmintables.ADMIN_GROUPS))
                                {
                                    cell.Width = 16;
                                    cell.Width = new Unit(1.8957345971563981, UnitType.Percentage);
                                }

                                if (admintype == ((int)globalvar.frmadmintables.ADMIN_WALLBOARD))
                                {
                                    cell.Width = 16;
                                    cell.Width = new Unit(1.8957345971563981, UnitType.Percentage);
                                }
                                break;
                            }

                    }



                    // Only data columns get a label, sort images and a click handler. For the five
                    // larger lists that means columns 2 to maxcol-1 (2–5 for agents, 2–4 for
                    // reports); for call categories and skills it means columns 2 and 3. Column 1
                    // holds the checkbox and the last column stays empty.
                    if (icol > 1 &&
                        (
                        (
                        (admintype == ((int)globalvar.frmadmintables.ADMIN_AGENTS) || admintype == ((int)globalvar.frmadmintables.ADMIN_GROUPS) || admintype == ((int)globalvar.frmadmintables.ADMIN_REPORTS) 
                        || admintype == ((int)globalvar.frmadmintables.ADMIN_WALLBOARD) || admintype == ((int)globalvar.frmadmintables.ADMIN_SUPERVISOR)
                        ) 
                        && icol <= (maxcol - 1)
                        )
                        || ( (admintype == ((int)globalvar.frmadmintables.ADMIN_CALLCATEGORIES) || admintype == ((int)globalvar.frmadmintables.ADMIN_SKILLS))  && icol <= 3)
                        ))
                    {
                        Label lab = new Label();
                        // Label IDs such as idvg_3_2 encode list and column. The text comes from
                        // get_tekst, using an id fixed per list and column.
                        lab.ID = string.Format("idvg_{0}_{1}", admintype, icol);

                        switch (icol)
                        {
                            case 2: // Naam
                                {
                                    if (admintype == ((int)globalvar.frmadmintables.ADMIN_AGENTS))
                                    {
                                        lab.Text = get_tekst(77);
                                    }

                                    if (admintype == ((int)globalvar.frmadmintables.ADMIN_GROUPS))
                                    {
                                        lab.Text = get_tekst(106);
                                    }

                                    if (admintype == ((int)globalvar.frmadmintables.ADMIN_REPORTS))
                                    {
                                        lab.Text = get_tekst(165);
                                    }

                                    if (admintype == ((int)globalvar.frmadmintables.ADMIN_WALLBOARD))
                                    {
                                        lab.Text = get_tekst(361);
                                    }

                                    if (admintype == ((int)globalvar.frmadmintables.ADMIN_CALLCATEGORIES))
                                    {
                                        lab.Text = get_tekst(468);
                                    }

                                    if (admintype == ((int)globalvar.frmadmintables.ADMIN_SKILLS))
                                    {
                                        lab.Text = get_tekst(509);
                                    }

                                    if (admintype == ((int)globalvar.frmadmintables.ADMIN_SUPERVISOR))
                                    {
                                        lab.Text = get_tekst(629);
                                    }

                                    break;
                                }

                            case 3: // Status
                                {
                                    if (admintype == ((int)globalvar.frmadmintables.ADMIN_AGENTS))
                                    {
                                        lab.Text = get_tekst(78);
                                    }

                                    if (admintype == ((int)globalvar.frmadmintables.ADMIN_GROUPS))
                                    {
                                        lab.Text = get_tekst(107);
                                    }

                                    if (admintype == ((int)globalvar.frmadmintables.ADMIN_REPORTS))
                                    {
                                        lab.Text = get_tekst(166);
                                    }

                                    if (admintype == ((int)globalvar.frmadmintables.ADMIN_WALLBOARD))
                                    {
                                        lab.Text = get_tekst(362);
                                    }

                                    if (admintype == ((int)globalvar.frmadmintables.ADMIN_CALLCATEGORIES))
                                    {
                                        lab.Text = get_tekst(469);
                                    }

                                    if (admintype == ((int)globalvar.frmadmintables.ADMIN_SKILLS))
                                    {
                                        lab.Text = get_tekst(510);
                                    }

                                    // Supervisors reuse text ids that other lists use: 79 here and
                                    // 80 in column 4 are the agents' ids for columns 4 and 5, and
                                    // 109 in column 5 is the groups' id.
                                    if (admintype == ((int)globalvar.frmadmintables.ADMIN_SUPERVISOR))
                                    {
                                        lab.Text = get_tekst(79);
                                    }
                                    break;
                                }

                            // Call categories and skills never reach this case, because the
                            // condition above stops them at column 3.
                            case 4:
                                {
                                    if (admintype == ((int)globalvar.frmadmintables.ADMIN_AGENTS))
                                    {
                                        lab.Text = get_tekst(79);
                                    }

                                    if (admintype == ((int)globalvar.frmadmintables.ADMIN_GROUPS))
                                    {
                                        lab.Text = get_tekst(108);
                                    }

                                    if (admintype == ((int)globalvar.frmadmintables.ADMIN_REPORTS))
                                    {
                                        lab.Text = get_tekst(167);
                                    }

                                    if (admintype == ((int)globalvar.frmadmintables.ADMIN_WALLBOARD))
                                    {
                                        lab.Text = get_tekst(363);
                                    }

                                    if (admintype == ((int)globalvar.frmadmintables.ADMIN_SUPERVISOR))
                                    {
                                        lab.Text = get_tekst(80);
                                    }

                                    break;
                                }

                            // Reports stop at column 4 in the condition above, so only four lists
                            // set a label in this case.
                            case 5:
                                {
                                    if (admintype == ((int)globalvar.frmadmintables.ADMIN_AGENTS))
                                    {
                                        lab.Text = get_tekst(80);
                                    }

                                    if (admintype == ((int)globalvar.frmadmintables.ADMIN_GROUPS))
                                    {
                                        lab.Text = get_tekst(109);
                                    }

                                    if (admintype == ((int)globalvar.frmadmintables.ADMIN_WALLBOARD))
                                    {
                                        lab.Text = get_tekst(410);
                                    }


                                    if (admintype == ((int)globalvar.frmadmintables.ADMIN_SUPERVISOR))
                                    {
                                        lab.Text = get_tekst(109);
                                    }


                                    break;
                                }

                        }

                        cell.Controls.Add(lab);

                        Image im = new Image();
                        // Each sortable header gets two neutral arrows, ascending first and then
                        // descending. Their IDs keep a fixed 0 between the list number and the
                        // column, as in admintabheaderimageasc_3_0_2.
                        im.ID = string.Format("admintabheaderimageasc_{0}_0_{1}", admintype, icol);
                        im.ImageUrl = "images\\Omhoog_NEUTRAAL_500.png";

                        // Only the name column's ascending arrow gets the headerimagerightvis
                        // class; every other arrow, including all descending ones, uses
                        // headerimageright.
                        if (icol == 2)
                        {
                            im.CssClass = "headerimagerightvis";
                        }
                        else
                        {
                            im.CssClass = "headerimageright";
                        }

                        cell.Controls.Add(im);

                        Image im1 = new Image();
                        im1.ID = string.Format("admintabheaderimagedesc_{0}_0_{1}", admintype, icol);
                        im1.ImageUrl = "images\\Omlaag_NEUTRAAL_500.png";
                        im1.CssClass = "headerimageright";
                        cell.Controls.Add(im1);

                        // A click anywhere in the header cell calls adminsort with the list and
                        // the column; the reports status column produces adminsort(6,3).
                        cell.Attributes.Add("onclick", string.Format("return adminsort({0},{1})", admintype, icol));
                    }

                    cell.Font.Bold = false;
                    // Padding is removed from every header cell, including the checkbox cell and
                    // the trailing cell.
                    cell.Style.Add("padding", "0px");

                    rowh.Cells.Add(cell);
                }

                tab.Rows.Add(rowh);
            }
            else
            {
                // body
                int iqstate;

                // Licence outputs are filled by reference through get_licenses_loc; licenseport is
                // the one the wallboard link code reads. It starts at -1, which does not match the
                // test for 3 if the lookup leaves it unchanged.
                Boolean license_security = false;
                int license_generic = 0, license_version = 0;
                int licenseport = -1;
                int license_enterprise = 0;

                // Port mode for wallboard links, read from Session["vgport"] for each row. Mode 1
                // leaves the link as built, mode 2 switches it to port 9980, and any other value
                // triggers a probe whose outcome is stored back as 1 or 2.
                int iport = 0;

                caseswitch = 1001;

                // The connection string is read before the licence lookup, and the connection
                // opens afterwards. A failure in either step is logged with caseswitch 1001 or
                // 1002.
                cs = VGglobal.get_registry_generalconnectionstring("admin");
                caseswitch = 1002;

                get_licenses_loc((int)globalvar.saccesslevels.sec_level_visualadmin, -1, ref license_security, ref license_generic,
                    ref license_version, ref licenseport, ref license_enterprise, (int)globalvar.license_version_level.vg_3);

                // The finally block closes the connection even if the query or the row loop
                // throws. The exception then continues to the outer catch.
                SqlConnection cn = new SqlConnection(cs);

                try
                {
                    caseswitch = 1003;
                    cn.Open();

                    caseswitch = 1004;

                    // Default query. One of the blocks below replaces it for each of the seven
                    // known lists, so it only runs when admintype matches none of them.
                    strsql = string.Format("select dbo.svg_ta_users.userid, dbo.svg_ta_users.name, dbo.svg_ta_queuewaitingusers.state " +
                        ", dbo.svg_ta_queuewaitingusers.waitingsince " +
                          "from  dbo.svg_ta_users left join dbo.svg_ta_queuewaitingusers on dbo.svg_ta_users.userid = dbo.svg_ta_queuewaitingusers.userid " +
                          "where dbo.svg_ta_users.active = 1 " +
                          "order by dbo.svg_ta_users.name");


                    if (admintype == ((int)globalvar.frmadmintables.ADMIN_AGENTS))
                    {
                        // Agent query columns: 0 userid, 1 name, 2 ucstatus as the state code, 3
                        // waitingsince, 4 number of queue memberships, 5 a 0/1 liveness flag, 6
                        // role. The flag is 1 when the last heartbeat is under 60 seconds old or
                        // ucloginstatus is 1. Without a queuewaitingusers row the left join gives
                        // nulls, both tests fail, and the flag is 0.
                        strsql = string.Format("select dbo.svg_ta_users.userid, dbo.svg_ta_users.name, ucstatus " +
                            ", dbo.svg_ta_queuewaitingusers.waitingsince, " +
                               "(select count(*) from svg_ta_queuemembers where svg_ta_queuemembers.userid = dbo.svg_ta_users.userid) " +
                               ", case when datediff(second, dbo.svg_ta_queuewaitingusers.heartbeat, getdate()) < 60 then 1 else " +
                               "case when dbo.svg_ta_queuewaitingusers.ucloginstatus = 1 then 1 else 0 end " +
                               "end, [role] " +
                               "from dbo.svg_ta_users left join dbo.svg_ta_queuewaitingusers on dbo.svg_ta_users.userid = dbo.svg_ta_queuewaitingusers.userid " +
                               "where dbo.svg_ta_users.active = 1 " +
                               "order by dbo.svg_ta_users.name");

                    }

                    if (admintype == ((int)globalvar.frmadmintables.ADMIN_GROUPS))
                    {
                        // Group query columns: 0 queuenameid, 1 queuename, 2 wrapuptime, 3
                        // maxwaitingtime, 4 member count from svg_ta_queuemembers. Inactive queues
                        // are excluded.
                        strsql = string.Format("select dbo.svg_ta_queuenames.queuenameid, dbo.svg_ta_queuenames.queuename, dbo.svg_ta_queuenames.wrapuptime " +
                            ", dbo.svg_ta_queuenames.maxwaitingtime, " +
                               "(select count(*) from svg_ta_queuemembers where svg_ta_queuemembers.queuenameid = svg_ta_queuenames.queuenameid) " +
                               "  from  dbo.svg_ta_queuenames " +
                                "where svg_ta_queuenames.active = 1 " +
                                "order by dbo.svg_ta_queuenames.queuename");
                    }

                    if (admintype == ((int)globalvar.frmadmintables.ADMIN_REPORTS))
                    {
                        // Report query: the fourth column is the latest executiondatetime in the
                        // report logs. For a report that never ran it is null and shows as an
                        // empty cell. This query has no active filter.
                        strsql = string.Format("select dbo.svg_ta_reportdefinitions.reportid, svg_ta_reportdefinitions.name, dbo.svg_ta_reportdefinitions.frequencytype " +
                            ", ( select max(executiondatetime) from  dbo.svg_ta_reportlogs where dbo.svg_ta_reportlogs.reportid = dbo.svg_ta_reportdefinitions.reportid ) " +
                            "from  dbo.svg_ta_reportdefinitions " +
                             "  order by dbo.svg_ta_reportdefinitions.name");
                    }

                    if (admintype == ((int)globalvar.frmadmintables.ADMIN_WALLBOARD))
                    {
                        // Wallboard query: language and design are numeric codes translated into
                        // texts below. The fourth display column holds a generated link rather
                        // than a value from this query.
                        strsql = string.Format("select wallboardid, wallboardname, language , design , refreshinseconds " +
                            "from  dbo.svg_ta_wallboardconfigurations " +
                            "  order by wallboardname" );
                    }

                    if (admintype == ((int)globalvar.frmadmintables.ADMIN_CALLCATEGORIES))
                    {
                        // Call categories and skills return only id and name; the id is also shown
                        // as the second display column.
                        strsql = string.Format("select callcategoryid, name from  dbo.svg_ta_callcategories where active = 1 " +
                            " order by name");
                    }

                    if (admintype == ((int)globalvar.frmadmintables.ADMIN_SKILLS))
                    {
                        strsql = string.Format("select skillid, name from  dbo.svg_ta_skills where active = 1 " +
                            " order by name");
                    }


                    if (admintype == ((int)globalvar.frmadmintables.ADMIN_SUPERVISOR))
                    {
                        // Supervisor query: only active users with role 2. Columns 3 and 4 are -1
                        // when supervisor_allqueues or supervisor_allusers is 1; otherwise they
                        // hold the count of assigned queues or users. Each -1 is later swapped for
                        // a text.
                        strsql = string.Format("select dbo.svg_ta_users.userid, dbo.svg_ta_users.name,  dbo.svg_ta_users.supervisor_lastactivity, " +
                   "case when dbo.svg_ta_users.supervisor_allqueues = 1 then -1 else " +
                "(select count(*) from svg_ta_supervisorqueues where svg_ta_supervisorqueues.supervisorid = dbo.svg_ta_users.userid) end, " +
                "case when dbo.svg_ta_users.supervisor_allusers = 1 then -1 else(select count(*) from svg_ta_supervisorusers where svg_ta_supervisorusers.supervisorid = dbo.svg_ta_users.userid) end " +
                "from dbo.svg_ta_users left join dbo.svg_ta_queuewaitingusers on dbo.svg_ta_users.userid = dbo.svg_ta_queuewaitingusers.userid " +
                "where dbo.svg_ta_users.role = 2 and dbo.svg_ta_users.active = 1 "+
                "order by dbo.svg_ta_users.name\r\n"
                );
                    }


                    caseswitch = 1033;

                    // The query text is logged before execution, so the log shows which statement
                    // ran even when it succeeds.
                    VGglobal.global_log_to_file("admin", strsql, 14099, 4);

                    SqlCommand cmd = new SqlCommand(strsql, cn);

                    caseswitch = 1034;

                    using (cmd)
                    {
                        cmd.CommandType = CommandType.Text;
                        // If ExecuteReader throws, caseswitch is still 1034, which identifies
                        // query execution in the error log.
                        sqlReader = cmd.ExecuteReader();

                        caseswitch = 2000;

                        // An empty result skips the loop and the second licence call. dcol stays
                        // empty, and the body table gets no rows.
                        if (sqlReader.Read())
                        {
                            if (admintype == ((int)globalvar.frmadmintables.ADMIN_WALLBOARD))
                            {
                                // For wallboards the licence values are fetched again with the
                                // vg_5 level, overwriting the vg_3 results. The licenseport from
                                // this second call decides the link rewriting further down.
                                get_licenses_loc((int)globalvar.saccesslevels.sec_level_visualadmin, -1, ref license_security, ref license_generic,
                                        ref license_version, ref licenseport, ref license_enterprise, (int)globalvar.license_version_level.vg_5);
                            }

                            do
                            {
                                // Reset for each row, so an agent whose state column is null keeps
                                // -1. The state switch then sends that value to its default text.
                                iqstate = -1;

                                // Rows with a null id add nothing, so the row number nr used in
                                // IDs counts only the rows that are kept.
                                if (!sqlReader.IsDBNull(0))
                                {
                                    caseswitch = 2010;
                                    datacolsel ds = new datacolsel();

                                    // GetInt32 requires the id column to be an int. Any other SQL
                                    // type throws and ends the whole build through the outer
                                    // catch.
                                    ds.recordid = sqlReader.GetInt32(0);

                                    if (!sqlReader.IsDBNull(1))
                                    {
                                        ds.column1 = sqlReader.GetString(1);
                                    }
                                    else
                                    {
                                        ds.column1 = "";
                                    }

                                    caseswitch = 2020;

                                    if (admintype == (int)globalvar.frmadmintables.ADMIN_CALLCATEGORIES || admintype == (int)globalvar.frmadmintables.ADMIN_SKILLS)
                                    {
                                        // Both lists show their own id as text in the second
                                        // column, so recordid 12 gives "12"; columns 3 and 4 are
                                        // empty strings.
                                        ds.column2 = Convert.ToString(ds.recordid);
                                        ds.column3 = string.Empty;
                                        ds.column4 = string.Empty;

                                    }
                                    else
                                    {
                                        // Index 2 means something different per list: frequency
                                        // for reports, state code for agents, last activity for
                                        // supervisors, language for wallboards and wrap-up time
                                        // for groups. A null value sets column2 to an empty
                                        // string; for agents the status block further down then
                                        // overwrites it.
                                        if (!sqlReader.IsDBNull(2))
                                        {
                                            if (admintype == ((int)globalvar.frmadmintables.ADMIN_REPORTS))
                                            {
                                                Int32 frequency = sqlReader.GetInt32(2);

                                                // Frequency codes 0, 1 and 4 map to text ids 37, 38
                                                // and 39. Code 2, for example, shows "Unknown 2".
                                                switch (frequency)
                                                {
                                                    case ((int)globalvar.reportfrequency.frequencyonce):
                                                        ds.column2 = get_tekst(37);
                                                        break;

                                                    case ((int)globalvar.reportfrequency.frequencyhourly):
                                                        ds.column2 = get_tekst(38);
                                                        break;

                                                    case ((int)globalvar.reportfrequency.frequencyadaily):
                                                        ds.column2 = get_tekst(39);
                                                        break;

                                                    default:
                                                        ds.column2 = string.Format("Unknown {0}", frequency);
                                                        break;
                                                }
                                            }
                                            else
                                            {
                                                if (admintype == ((int)globalvar.frmadmintables.ADMIN_AGENTS))
                                                {
                                                    // For agents the state is only stored here; the text
                                                    // is chosen later, once the liveness flag at index 5
                                                    // has been read.
                                                    iqstate = sqlReader.GetInt32(2);
                                                }
                                                else
                                                {
                                                    if (admintype == ((int)globalvar.frmadmintables.ADMIN_SUPERVISOR))
                                                    {
                                                        // Produces zero-padded month, day, hour, minute and
                                                        // second with a 24-hour hour. The dashes, space and
                                                        // colons are literal in the format string.
                                                        DateTime ndt = sqlReader.GetDateTime(2);

                                                        ds.column2 = string.Format("{0}-{1:00}-{2:00} {3:00}:{4:00}:{5:00}",
                                                            ndt.Year, ndt.Month, ndt.Day,
                                                            ndt.Hour, ndt.Minute, ndt.Second);

                                                    }
                                                    else
                                                    {

                                                        if (admintype == ((int)globalvar.frmadmintables.ADMIN_WALLBOARD))
                                                        {
                                                            // Language codes 0 to 4 map to text ids 49 to 53;
                                                            // any other code assigns nothing to column2.
                                                            switch (sqlReader.GetInt32(2))
                                                            {
                                                                case 0:
                                                                    ds.column2 = get_tekst(49);
                                                                    break;

                                                                case 1:
                                                                    ds.column2 = get_tekst(50);
                                                                    break;

                                                                case 2:
                                                                    ds.column2 = get_tekst(51);
                                                                    break;

                                                                case 3:
                                                                    ds.column2 = get_tekst(52);
                                                                    break;

                                                                case 4:
                                                                    ds.column2 = get_tekst(53);
                                                                    break;
                                                            }

                                                        }
                                                        else
                                                        {
                                                            if (admintype == ((int)globalvar.frmadmintables.ADMIN_GROUPS))
                                                            {
                                                                ds.column2 = Convert.ToString(sqlReader.GetInt32(2));

                                                                // A wrapuptime of -9999 is shown as a fixed text
                                                                // from get_tekst_static instead of the number. Any
                                                                // other value is shown as digits, so 30 becomes
                                                                // "30".
                                                                if (ds.column2 == "-9999")
                                                                {
                                                                    ds.column2 = get_tekst_static(503);
                                                                }

                                                            }
                                                            else
                                                            {
                                                                ds.column2 = Convert.ToString(sqlReader.GetInt32(2));
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            ds.column2 = "";
                                        }

                                        caseswitch = 2030;

                                        // For agents column3 is the waitingsince time, and for
                                        // reports it is the last run time. Both use the same date
                                        // format as the supervisor column, and null gives an empty
                                        // string.
                                        if (admintype == ((int)globalvar.frmadmintables.ADMIN_AGENTS) || admintype == ((int)globalvar.frmadmintables.ADMIN_REPORTS))
                                        {
                                            if (!sqlReader.IsDBNull(3))
                                            {
                                                DateTime ndt = sqlReader.GetDateTime(3);

                                                ds.column3 = string.Format("{0}-{1:00}-{2:00} {3:00}:{4:00}:{5:00}", 
                                                    ndt.Year, ndt.Month, ndt.Day, 
                                                    ndt.Hour, ndt.Minute, ndt.Second);
                                            }
                                            else
                                            {
                                                ds.column3 = "";
                                            }

                                        }
                                        else
                                        {
                                            if (!sqlReader.IsDBNull(3))
                                            {
                                                if (admintype == ((int)globalvar.frmadmintables.ADMIN_WALLBOARD))
                                                {
                                                    // Design codes 0 and 1 map to text ids 365 and 366;
                                                    // other codes assign nothing.
                                                    switch (sqlReader.GetInt32(3))
                                                    {
                                                        case 0:
                                                            ds.column3 = get_tekst(365);
                                                            break;

                                                        case 1:
                                                            ds.column3 = get_tekst(366);
                                                            break;
                                                    }

                                                }
                                                else
                                                {
                                                    if (admintype == ((int)globalvar.frmadmintables.ADMIN_SUPERVISOR))
                                                    {
                                                        Int32 nr = sqlReader.GetInt32(3);

                                                        // The query returns -1 when supervisor_allqueues is
                                                        // set, so the cell shows text 646 instead of a
                                                        // count.
                                                        if( nr == -1)
                                                        {
                                                            ds.column3 = get_tekst(646);
                                                        }
                                                        else
                                                        {
                                                            ds.column3 = Convert.ToString(nr);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        ds.column3 = Convert.ToString(sqlReader.GetInt32(3));
                                                    }

                                                }
                                            }
                                            else
                                            {
                                                ds.column3 = "";
                                            }
                                        }

                                        caseswitch = 2040;

                                        // Supervisors handle index 4 here: -1, which means all
                                        // users, becomes text 647 and any other number becomes
                                        // digits. A null value assigns nothing to column4.
                                        if (admintype == ((int)globalvar.frmadmintables.ADMIN_SUPERVISOR))
                                        {
                                            if (!sqlReader.IsDBNull(4))
                                            {
                                                Int32 nr = sqlReader.GetInt32(4);

                                                if (nr == -1)
                                                {
                                                    ds.column4 = get_tekst(647);
                                                }
                                                else
                                                {
                                                    ds.column4 = Convert.ToString(nr);
                                                }

                                            }
                                        }
                                        else
                                        {
                                            // For groups and agents, index 4 is a count (members
                                            // or queue memberships) shown as digits; null gives an
                                            // empty string.
                                            if (admintype == ((int)globalvar.frmadmintables.ADMIN_GROUPS) || admintype == ((int)globalvar.frmadmintables.ADMIN_AGENTS)
                                                || admintype == ((int)globalvar.frmadmintables.ADMIN_SUPERVISOR))
                                            {
                                                if (!sqlReader.IsDBNull(4))
                                                {
                                                    ds.column4 = Convert.ToString(sqlReader.GetInt32(4));
                                                }
                                                else
                                                {
                                                    ds.column4 = "";
                                                }
                                            }

                                            else
                                            {
                                                if (admintype == ((int)globalvar.frmadmintables.ADMIN_WALLBOARD))
                                                {
                                                    // The wallboard URL is derived from the current
                                                    // request URL by swapping the page name. For record
                                                    // 7, .../adminvg.aspx becomes
                                                    // .../wallboardvg.aspx?wallboardid=7, keeping the
                                                    // request's scheme, host and port.
                                                    string wallboardurl = Request.Url.OriginalString.Replace("adminvg.aspx", string.Format("wallboardvg.aspx?wallboardid={0}",
                                                        ds.recordid));

                                                    // The href value is attribute-encoded and the
                                                    // visible text HTML-encoded. The result is markup,
                                                    // and it is later written into the cell without
                                                    // further encoding.
                                                    string lnk = "<a href=\"" + HttpUtility.HtmlAttributeEncode(wallboardurl) + "\" target=\"_blank\">" +
                                                   HttpUtility.HtmlEncode(wallboardurl)
                                                   + "</a>";

                                                    // Port rewriting applies only when the licence
                                                    // lookup reported licenseport 3; otherwise the link
                                                    // keeps the request's own port.
                                                    if (licenseport == 3)
                                                    {
                                                        try
                                                        {
                                                            // The session holds the mode as a string written
                                                            // below. A missing entry converts to 0, which leads
                                                            // to the probe.
                                                            iport = Convert.ToInt32(Session["vgport"]);
                                                        }
                                                        catch (Exception exc_write)
                                                        {
                                                            VGglobal.global_log_to_file("admin", string.Format("Error getting value vgport from session {0}",
                                                                exc_write.Message), 733, 4);
                                                            iport = 0;
                                                        }

                                                        if (iport != 1)
                                                        {
                                                            int ix1, ix2;

                                                            ix1 = lnk.IndexOf(":");

                                                            if (ix1 >= 0)
                                                            {
                                                                ix1 = lnk.IndexOf(":", ix1 + 1);

                                                                if (ix1 >= 0)
                                                                {
                                                                    ix2 = lnk.IndexOf("/", ix1);

                                                                    if (ix2 > ix1)
                                                                    {
                                                                        // Mode 2 was already settled by an earlier probe
                                                                        // stored in the session, so the rewrite is done
                                                                        // without checking again.
                                                                        if (iport == 2)
                                                                        {
                                                                            lnk = lnk.Replace(lnk.Substring(ix1, ix2 + 1 - ix1), ":9980/");
                                                                        }
                                                                        else
                                                                        {
                                                                            try
                                                                            {
                                                                                int ix3;

                                                                                // For the probe, a candidate link with port 9980 is
                                                                                // built. Substring(9) drops the nine characters of
                                                                                // <a href=", and cutting at the target attribute
                                                                                // leaves only the encoded URL. HtmlDecode then turns
                                                                                // that back into a plain address.
                                                                                string lnk1 = lnk.Replace(lnk.Substring(ix1, ix2 + 1 - ix1), ":9980/");

                                                                                lnk1 = lnk1.Substring(9);
                                                                                ix3 = lnk1.IndexOf("\" target=\"_blank");

                                                                                if (ix3 >= 0)
                                                                                {
                                                                                    lnk1 = lnk1.Substring(0, ix3);
                                                                                }

                                                                                // If the wallboard answers on the rewritten address,
                                                                                // the mode becomes 2 and the real link is rewritten;
                                                                                // otherwise mode 1 keeps the original port. The
                                                                                // result is saved in the session, so later rows and
                                                                                // requests in the same session skip the probe.
                                                                                if (is_wallboard_available_on_this_port(HttpUtility.HtmlDecode(lnk1)))
                                                                                {
                                                                                    iport = 2;
                                                                                    lnk = lnk.Replace(lnk.Substring(ix1, ix2 + 1 - ix1), ":9980/");
                                                                                }
                                                                                else
                                                                                {
                                                                                    iport = 1;
                                                                                }

                                                                                Session["vgport"] = Convert.ToString(iport);
                                                                            }
                                                                            catch (Exception exc_write)
                                                                            {
                                                                                // A failure in the probe or the session write is
                                                                                // only logged, and the row is still added with the
                                                                                // link as it stood. Because the session was not
                                                                                // updated, the next row may probe again.
                                                                                VGglobal.global_log_to_file("admin", string.Format("Error writing vgport status to session {0}",
                                                                               exc_write.Message), 11733);
                                                                            }

                                                                        }
                                                                    }

                                                                }

                                                            }


                                                        }
                                                    }


                                                    // Every wallboard row stores the HTML link in
                                                    // column4, whether it was rewritten or not.
                                                    ds.column4 = lnk;
                                                }

                                                else
                                                {
                                                    ds.column4 = "";
                                                }
                                            }
                                        }

                                        // The agent status text is decided last, because it needs
                                        // both the state from index 2 and the liveness flag from
                                        // index 5.
                                        if (admintype == ((int)globalvar.frmadmintables.ADMIN_AGENTS))
                                        {
                                            int iheartbeat;

                                            if (sqlReader.IsDBNull(5))
                                            {
                                                iheartbeat = 0;
                                            }
                                            else
                                            {
                                                iheartbeat = sqlReader.GetInt32(5);
                                            }

                                            // Logs id, state and flag for every agent row, taking
                                            // the id straight from the reader.
                                            VGglobal.global_log_to_file("admin",
                                                string.Format("Userid {0} state = {1} heartbeat = {2}",
                                                sqlReader.GetInt32(0), iqstate, iheartbeat), 5888, 4);

                                            // Only live agents show their queue state. Flag 1 with
                                            // state 2 (agentReady) gives text 660, while flag 0
                                            // gives text 299 whatever the state.
                                            if (iheartbeat == 1)
                                            {
                                                switch (iqstate)
                                                {
                                                    case ((int)globalvar.queueuserstatus.agentLogin):
                                                        ds.column2 = get_tekst(658);
                                                        break;
                                                    case ((int)globalvar.queueuserstatus.agentLogout):
                                                        ds.column2 = get_tekst(659);
                                                        break;
                                                    case ((int)globalvar.queueuserstatus.agentReady):
                                                        ds.column2 = get_tekst(660);
                                                        break;
                                                    case ((int)globalvar.queueuserstatus.agentNotReady):
                                                        ds.column2 = get_tekst(661);
                                                        break;
                                                    case ((int)globalvar.queueuserstatus.agentinCall):
                                                        ds.column2 = get_tekst(662);
                                                        break;
                                                    case ((int)globalvar.queueuserstatus.agentWrapUp):
                                                        ds.column2 = get_tekst(663);
                                                        break;
                                                    default:
                                                        ds.column2 = get_tekst(661);
                                                        break;

                                                }
                                            }
                                            else
                                            {
                                                ds.column2 = get_tekst(299);            // Agent is not logged in
                                            }
                                        }
                                    }
                                    // Rows are added in the order the query sorted them by name,
                                    // so nr follows that position in the list.
                                    dcol.Add(ds);
                                }

                            } while (sqlReader.Read());
                        }

                        sqlReader.Close();
                        caseswitch = 3000;

                    }
                }
                finally
                {
                    cn.Close();
                }

                // Body rows have one column fewer than the header; the header's trailing
                // unlabelled cell has no counterpart here. For agents 6 becomes 5: checkbox, name,
                // column2, column3, column4. For call categories 4 becomes 3, so only checkbox,
                // name and id appear.
                maxcol = maxcol - 1;

                // nr is 1-based and becomes part of every ID in its row; adminrow3_1 is the row of
                // the first agent.
                for (int nr = 1; nr <= dcol.Count; nr++)
                {
                    TableRow r = new TableRow();

                    for (int teller = 1; teller <= maxcol; teller++)
                    {
                        // This log call runs once per cell, so each row's four values are written
                        // maxcol times.
                        VGglobal.global_log_to_file("admin", string.Format("Creating list for {0} {1} {2} {3}",
                            dcol[nr - 1].column1, dcol[nr - 1].column2, dcol[nr - 1].column3, dcol[nr - 1].column4), 557, 4);

                        TableCell cell = new TableCell();
                        // Cell IDs combine list, row and column; admincell6_2_3 holds the
                        // frequency of the second report.
                        cell.ID = string.Format("admincell{0}_{1}_{2}", admintype, nr, teller);
                        cell.CssClass = "cellinfo";

                        switch (teller)
                        {
                            case 1:
                                {
                                    // Per-row selection checkbox. Its handler gets the same list
                                    // number and queuecreator flag as the header's select-all box,
                                    // with the flag read again from the session for each row.
                                    CheckBox chk = new CheckBox();
                                    chk.ID = string.Format("admincheck{0}_{1}", admintype, nr);
                                    int i1 = 0;

                                    try
                                    {
                                        i1 = Convert.ToInt32(Session["queuecreator"]);
                                    }
                                    catch (Exception exc_write)
                                    {
                                        VGglobal.global_log_to_file("admin", string.Format("Error defining rights to create queue {0}", exc_write.Message), 733);
                                        i1 = 0;
                                    }

                                    chk.Attributes.Add("onclick", string.Format("return admincheckbuttonstates({0} , {1});", admintype, i1));

                                    cell.Width = 21;
                                    cell.Controls.Add(chk);

                                    // A hidden text box and a hidden label both carry the record
                                    // id as text. The label keeps view state enabled.
                                    TextBox chkt = new TextBox();
                                    chkt.ID = string.Format("admincheckt{0}_{1}", admintype, nr);
                                    chkt.Style.Add(HtmlTextWriterStyle.Display, "none");
                                    chkt.Text = Convert.ToString(dcol[nr - 1].recordid);

                                    cell.Controls.Add(chkt);

                                    // A hidden checkbox, initially checked, rendered with display
                                    // none.
                                    CheckBox chkl = new CheckBox();
                                    chkl.ID = string.Format("adminvis{0}_{1}", admintype, nr);
                                    chkl.Checked = true;
                                    chkl.Style.Add(HtmlTextWriterStyle.Display, "none");
                                    cell.Controls.Add(chkl);

                                    // recordid
                                    Label lab = new Label();
                                    lab.ID = string.Format("admintabdatavarid1_{0}_{1}", admintype, nr);
                                    lab.Style.Add("display", "none");
                                    lab.Text = Convert.ToString(dcol[nr - 1].recordid);
                                    lab.EnableViewState = true;
                                    cell.Controls.Add(lab);

                                    // zoek varib
                                    Label zoekvar = new Label();
                                    zoekvar.ID = string.Format("admintabdatavarsearch_{0}_{1}", admintype, nr);
                                    zoekvar.Style.Add("display", "none");
                                    // The search marker starts as "1" on every row and is not kept
                                    // in view state, so each rebuild resets it.
                                    zoekvar.Text = "1";
                                    zoekvar.EnableViewState = false;
                                    cell.Controls.Add(zoekvar);

                                    break;
                                }
                            case 2:
                                {
                                    // Pixel widths for the name column; call categories and skills
                                    // fall through to the default of 453.
                                    switch (admintype)
                                    {
                                        case ((int)globalvar.frmadmintables.ADMIN_AGENTS):
                                            cell.Width = 317;
                                            break;
                                        case ((int)globalvar.frmadmintables.ADMIN_GROUPS):
                                            cell.Width = 317;
                                            break;
                                        case ((int)globalvar.frmadmintables.ADMIN_REPORTS):
                                            cell.Width = 453;
                                            break;
                                        case ((int)globalvar.frmadmintables.ADMIN_WALLBOARD):
                                            cell.Width = 267;
                                            break;
                                        case ((int)globalvar.frmadmintables.ADMIN_SUPERVISOR):
                                            cell.Width = 317;
                                            break;
                                        default:
                                            cell.Width = 453;
                                            break;
                                    }

                                    // Decoding before encoding prevents double encoding: both a
                                    // stored "A &amp; B" and a stored "A & B" render as "A &amp;
                                    // B", which displays as A & B.
                                    cell.Text = HttpUtility.HtmlEncode(HttpUtility.HtmlDecode(dcol[nr - 1].column1));
                                    break;
                                }
                            case 3:
                                {

                                    switch (admintype)
                                    {
                                        case ((int)globalvar.frmadmintables.ADMIN_AGENTS):
                                            cell.Width = 110;
                                            break;
                                        case ((int)globalvar.frmadmintables.ADMIN_GROUPS):
                                            cell.Width = 180;
                                            break;
                                        case ((int)globalvar.frmadmintables.ADMIN_REPORTS):
                                            cell.Width = 177;
                                            break;
                                        case ((int)globalvar.frmadmintables.ADMIN_WALLBOARD):
                                            cell.Width = 100;
                                            break;
                                        case ((int)globalvar.frmadmintables.ADMIN_SUPERVISOR):
                                            cell.Width = 180;
                                            break;
                                        default:
                                            cell.Width = 177;
                                            break;

                                    }


                                    // Columns 3 to 5 take column2 to column4 as given, without
                                    // encoding. For wallboards, column4 is the link markup built
                                    // above.
                                    cell.Text = dcol[nr - 1].column2;
                                    break;
                                }

                            case 4:
                                {

                                    switch (admintype)
                                    {
                                        case ((int)globalvar.frmadmintables.ADMIN_AGENTS):
                                            cell.Width = 150;
                                            break;
                                        case ((int)globalvar.frmadmintables.ADMIN_GROUPS):
                                            cell.Width = 130;
                                            break;
                                        case ((int)globalvar.frmadmintables.ADMIN_REPORTS):
                                            cell.Width = 177;
                                            break;
                                        case ((int)globalvar.frmadmintables.ADMIN_WALLBOARD):
                                            cell.Width = 100;
                                            break;
                                        case ((int)globalvar.frmadmintables.ADMIN_SUPERVISOR):
                                            cell.Width = 150;
                                            break;
                                        default:
                                            cell.Width = 177;
                                            break;

                                    }
                                    cell.Text = dcol[nr - 1].column3;
                                    break;
                                }

                            // Only reached when maxcol after the decrement is at least 5, which
                            // holds for agents, groups, wallboards and supervisors; reports stop
                            // at column 4.
                            case 5:
                                {
                                    switch (admintype)
                                    {
                                        case ((int)globalvar.frmadmintables.ADMIN_AGENTS):
                                            cell.Width = 230;
                                            break;
                                        case ((int)globalvar.frmadmintables.ADMIN_GROUPS):
                                            cell.Width = 180;
                                            break;
                                        case ((int)globalvar.frmadmintables.ADMIN_REPORTS):
                                            cell.Width = 177;
                                            break;
                                        case ((int)globalvar.frmadmintables.ADMIN_WALLBOARD):
                                            cell.Width = 337;
                                            break;
                                        case ((int)globalvar.frmadmintables.ADMIN_SUPERVISOR):
                                            cell.Width = 150;
                                            break;
                                        default:
                                            cell.Width = 177;
                                            break;
                                    }


                                    cell.Text = dcol[nr - 1].column4;
                                    break;
                                }
                        }

                        cell.Style.Add("padding", "0px");
                        r.Cells.Add(cell);

                        // The row ID is set on each pass of the inner loop with the same value; a
                        // row built with zero columns gets no ID.
                        r.ID = string.Format("adminrow{0}_{1}", admintype, nr);
                    }

                    tab.Rows.Add(r);
                }
            }

            // The table reaches the panel only after all rows are built, so an exception anywhere
            // above leaves the panel without it.
            pan.Controls.Add(tab);
        }
        catch (Exception exc)
        {
            // Both the query text and a message prefixed with caseswitch are logged. The exception
            // is not rethrown, so the caller gets no signal that the table is missing.
            VGglobal.global_log_to_file("admin", strsql, 4233);
            VGglobal.global_log_to_file("admin", string.Format("{1} Error in create_admintable: {0}", exc.Message, caseswitch),4232);
        }
    }
}
