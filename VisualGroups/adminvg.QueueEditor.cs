/*
 * Builds the admin form for creating or editing one queue. It reads the queue's settings from SQL
 * Server and adds matching Web Forms controls to a panel. create_edit_queue first gathers license
 * flags, two global settings and the queue row (or, for a new queue, only the default language),
 * plus the counts of active skills and call categories. All of these reads use one connection,
 * which is closed before the first control is created. The method then appends labels, text boxes,
 * drop-down lists and raw HTML div and span literals in display order, so every opening div
 * literal needs a matching closing literal further on. Initial visibility of dependent sections is
 * fixed server-side from the loaded values, three startup scripts are registered last, and any
 * exception is logged and swallowed.
 */
using System;

public partial class adminvg : System.Web.UI.Page
{
    /// <summary>
    /// Fills panadmincontenttop with the queue form and returns nothing; it saves nothing. A
    /// recordid above zero selects edit mode, where the stored row is loaded and most controls show
    /// its values. Zero or below selects create mode, where many controls ignore the loaded locals
    /// and show their own literal defaults, such as 120 for the waiting time and 10 for the wrap-up
    /// seconds.
    /// </summary>
    private void create_edit_queue(System.Web.UI.WebControls.Panel panadmincontenttop, int recordid)
    {
        // These five locals are filled by reference through get_licenses_loc below, so their
        // starting values only matter if that call leaves them unchanged. Later in this method
        // only can_handle_overq and sb are read: the first gates the categorize section and the
        // second the indices section.
        bool can_handle_overq = false;
        int ignore_away_license = 0;
        int skill_based_license = 0;
        int sb = 0;
        int overflow_queue_id = -1;

        // Must run before any control is built, because can_handle_overq and sb decide whether the
        // categorize and indices sections are wrapped in hidden divs and whether the categorize
        // selections are forced to 0.
        get_licenses_loc(3, -1, ref can_handle_overq, ref ignore_away_license, ref skill_based_license, ref overflow_queue_id, ref sb, 12);

        // Declared outside the using blocks but assigned, read and closed only inside the
        // edit-mode query; the create-mode path never touches it.
        System.Data.SqlClient.SqlDataReader rdr;

        // Each setting starts at the value the form shows when the queue row has NULL in that
        // column, or when no row is read at all. The reader overwrites a local only for a non-NULL
        // column, so, for example, a NULL ringtime column leaves ringtime at 15.
        int wrapuptime = 0;
        string forwardnoansw = "";
        string note = "";
        int timetowaitconnectinseconds = 0;
        string queuename = "";
        int language = 0;
        int ringtime = 15;
        bool allowusers = true;
        string holdmusic = "";
        int callstrat = 0;
        int lastusermode = 0;
        int lastusercallwithinseconds = 0;
        int lastuserwaitforuserseconds = 0;
        int mode_of_wait_changer = 0;
        int categorizemode = 0;
        // Default 1 matches the value the announcement list selects in create mode, so a NULL
        // column and a new queue start the same way.
        int rangemodeannoucement = 1;
        int offercallback = 0;
        int callvalidminseconds = 0;
        int skillcount = 0;
        bool openclosemode = false;
        // A block of six values per weekday, repeated from Monday to Sunday. They hold the day's
        // _open_close flag, its _open and _close values, its _pause_open_close flag (kept in the
        // _mandatory local), and its _pause_open and _pause_close values. Monday to Friday start
        // with the flag true and Saturday and Sunday with it false. These values reach the page
        // only through create_opening_dow.
        int monopentime = 800;
        int monclosetime = 1630;
        int monopenminutes = 1200;
        int monclosedminutes = 1300;
        bool allowusersopenclosemon = true;
        bool allowusersopenclosemon_mandatory = false;
        int tueopentime = 800;
        int tueclosetime = 1630;
        int tueopenminutes = 1200;
        int tueclosedminutes = 1300;
        bool allowusersopenclosetue = true;
        bool allowusersopenclosetue_mandatory = false;
        int wedopentime = 800;
        int wedclosetime = 1630;
        int wedopenminutes = 1200;
        int wedclosedminutes = 1300;
        bool allowusersopenclosewed = true;
        bool allowusersopenclosewed_mandatory = false;
        int thuopentime = 800;
        int thuclosetime = 1630;
        int thuopenminutes = 1200;
        int thuclosedminutes = 1300;
        bool allowusersopenclosethu = true;
        bool allowusersopenclosethu_mandatory = false;
        int friopentime = 800;
        int friclosetime = 1630;
        int friopenminutes = 1200;
        int friclosedminutes = 1300;
        bool allowusersopenclosefri = true;
        bool allowusersopenclosefri_mandatory = false;
        int satopentime = 800;
        int satclosetime = 1630;
        int satopenminutes = 1200;
        int satclosedminutes = 1300;
        bool allowusersopenclosesat = false;
        bool allowusersopenclosesat_mandatory = false;
        int sunopentime = 800;
        int sunclosetime = 1630;
        int sunopenminutes = 1200;
        int sunclosedminutes = 1300;
        bool allowusersopenclosesun = false;
        bool allowusersopenclosesun_mandatory = false;
        string closed_number = "";
        // -9999 acts as a sentinel. The maximum-waiting text box is filled only when this value is
        // zero or more, so a NULL column and a stored -9999 both leave the box empty.
        int maxnumberwaiting = -9999;
        string forwardmaxnumberwaiting = "";
        bool ignore_away = false;
        bool auto_logoff = false;
        // Matches the literal "90" that the interval box shows in create mode.
        int callbackinterval = 90;
        string callbackconnectto = "";
        // Used only when the column is NULL in edit mode; create mode sets no selection on the
        // callback announcement list at all.
        string callbackannouncement = "default soundfile";
        // -1 stands for no default category. The default-category controls select anything only
        // when this is zero or more.
        int defaultcategory = -1;
        // Starts true and becomes false only when categorizemode is 0 and no active category
        // exists. When false, the categorize label and drop-down are still rendered but hidden
        // with display:none.
        bool categories_exist = true;

        int categorycount = 0;
        string welcome_VF_opened = "";
        string welcome_VF_closed = "";
        string rankannouncementvf = "";
        int maxwaitingtimenumbermode = 0;
        int waiting_parameter = 0;
        int agentsbusy_parameter = 0;
        int agentsavailable_parameter = 0;
        int avgwaitingtime_parameter = 0;
        int servicelevel_parameter = 0;
        int missed_parameter = 0;
        // Pixel widths for the indices section: labelformwidth for row labels, textboxformwwith
        // for each editable value box, and inputboxformwidth for the three disabled coloured boxes
        // in each row.
        int inputboxformwidth = 65;
        int textboxformwwith = 40;
        int labelformwidth = 150;
        // Shown in the minimum warning time box in create mode, and also in edit mode when the
        // stored value is -9999.
        int warning_timeoutseconds = 60;
        // Receives the number of global settings rows named Lua_ecrscripts. The two
        // intelligent-wait divs are shown only when this equals exactly 1, so zero rows or
        // duplicate rows both leave them hidden.
        int intelligentwait = 0;
        // These defaults equal the literals that create mode shows ("20" and "45"), so a NULL
        // column and a new queue display the same numbers.
        int ca_gap = 20;
        int ra_timeout = 45;
        int agent_by_name = 0;

        // Logs the requested record id before any database work, so the log shows which queue was
        // being opened even if a later step fails.
        VGglobal.global_log_to_file("admin", string.Format("create_edit_queue {0}", recordid), 888, 4);
        // One try block covers the database reads and the whole control build. The catch at the
        // end only logs, so a failure midway returns normally and leaves a partly built form in
        // the panel; the exception does not propagate.
        try
        {
            // The connection string comes from VGglobal for the admin context. sqlstring is then
            // reused to hold each query text in turn.
            string sqlstring = VGglobal.get_registry_generalconnectionstring("admin");

            // The using block disposes the connection whether the reads finish or throw. No query
            // runs after this block, so the connection is already closed while controls are
            // created.
            using (System.Data.SqlClient.SqlConnection sqlconnection = new System.Data.SqlClient.SqlConnection(sqlstring))
            {
                sqlconnection.Open();

                // Only the row count matters here, not the setting's value. ExecuteScalar returns
                // the single count, and Convert.ToInt32 turns it into an int.
                sqlstring = "select count(*) from svg_ta_globalsettings where settingname = 'Lua_ecrscripts'";
                using (System.Data.SqlClient.SqlCommand sqlcommand = new System.Data.SqlClient.SqlCommand(sqlstring, sqlconnection))
                    intelligentwait = Convert.ToInt32(sqlcommand.ExecuteScalar());

                // Counts the rows where this setting is '1'. A result of exactly 1 adds the option
                // with value 1 to the last-user drop-down, which is also added when the queue
                // already stores that mode.
                sqlstring = "select count(*) from svg_ta_globalsettings where settingname = 'addroutingoptionwithoutprio' and settingvalue = '1'";
                using (System.Data.SqlClient.SqlCommand sqlcommand = new System.Data.SqlClient.SqlCommand(sqlstring, sqlconnection))
                    mode_of_wait_changer = Convert.ToInt32(sqlcommand.ExecuteScalar());
                // Edit mode reads the full queue row. Create mode needs only the default language,
                // because the other controls fall back to their own literal defaults.
                if (recordid > 0)
                {
                    // The order of columns in this SELECT fixes the reader indices used below, so
                    // adding, removing or reordering a column means renumbering every later getter
                    // call. The first 18 columns are indices 0 to 17, and each weekday then takes
                    // six (Monday 18 to 23, Sunday 54 to 59). The next twenty columns are 60 to
                    // 79, and the last three are 80 to 82.
                    sqlstring = "select maxwaitingtime, maxwaitingtimenumber, forward_nousernumber, wrapuptime, queuename, language, ringtime , allowuserstochangepreferences, holdmusic, callstrategy, lastusermode, lastusercallwithinseconds , lastuserwaitforuserseconds ,[categorizemode]  ,[rangmodeannouncement],[offercallback],[callvalidminseconds],[open_close_times]";
                    sqlstring = sqlstring + ",[monday_open_close] ,[monday_open]   ,[monday_close]     ,[monday_pause_open_close]     ,[monday_pause_open]     ,[monday_pause_close] ";
                    sqlstring = sqlstring + ",[tuesday_open_close] ,[tuesday_open]  ,[tuesday_close]   ,[tuesday_pause_open_close]  ,[tuesday_pause_open]     ,[tuesday_pause_close]  ";
                    sqlstring = sqlstring + ",[wednesday_open_close]   ,[wednesday_open] ,[wednesday_close]  ,[wednesday_pause_open_close],[wednesday_pause_open],[wednesday_pause_close] ";
                    sqlstring = sqlstring + ",[thursday_open_close],[thursday_open],[thursday_close],[thursday_pause_open_close],[thursday_pause_open],[thursday_pause_close]  ";
                    sqlstring = sqlstring + ",[friday_open_close],[friday_open],[friday_close],[friday_pause_open_close],[friday_pause_open],[friday_pause_close]  ";
                    sqlstring = sqlstring + ",[saturday_open_close],[saturday_open],[saturday_close],[saturday_pause_open_close],[saturday_pause_open],[saturday_pause_close]  ";
                    sqlstring = sqlstring + ",[sunday_open_close],[sunday_open],[sunday_close],[sunday_pause_open_close],[sunday_pause_open],[sunday_pause_close]   ";
                    sqlstring = sqlstring + ",[closed_number],[maxnumberwaiting] ,[forwardmaxnumberwaiting],[ignore_away],[auto_logoff],[callbackinterval],[callbackconnectto],[callbackannouncement],[defaultcategory],[welcome_VF_opened],[welcome_VF_closed], [rankannouncementvf], [maxwaitingtimenumbermode],[waiting_parameter],[agentsbusy_parameter],[agentsavailable_parameter],[avgwaitingtime_parameter],[servicelevel_parameter],[missed_parameter], [warning_timeoutseconds]";
                    sqlstring = sqlstring + ",[Ca_Gap],[Ra_Timeout],[Agent_by_Name]";

                    // Only an active row with this id is read, and recordid is an int, so the
                    // formatted id is always a plain number. If the row is inactive or absent,
                    // Read returns false and every local keeps its default while the form still
                    // runs in edit mode, with an empty name in the heading.
                    sqlstring = sqlstring + string.Format(" from  dbo.svg_ta_queuenames where svg_ta_queuenames.active = 1 and queuenameid = {0}", recordid);
                    using (System.Data.SqlClient.SqlCommand sqlcommand = new System.Data.SqlClient.SqlCommand(sqlstring, sqlconnection))
                    {
                        sqlcommand.CommandType = System.Data.CommandType.Text;
                        // The reader runs on the same connection and is closed explicitly after
                        // the single Read, before the skill count command uses the connection
                        // again.
                        rdr = sqlcommand.ExecuteReader();
                        // Only the first row is consumed; any further rows with the same id are
                        // never read.
                        if (rdr.Read())
                        {
                            // Each field is copied only when it is not NULL, otherwise the default
                            // stays. The typed getters need the SQL type to match: GetInt32 on a
                            // column of another type throws InvalidCastException, and the outer
                            // catch then ends the whole build.
                            if (!rdr.IsDBNull(0)) timetowaitconnectinseconds = rdr.GetInt32(0);
                            // Column 1, maxwaitingtimenumber, goes into the local note, and column
                            // 2, forward_nousernumber, into forwardnoansw. These two locals feed
                            // the waitingtimeexc and forwardnoagent text boxes.
                            if (!rdr.IsDBNull(1)) note = rdr.GetString(1);
                            if (!rdr.IsDBNull(2)) forwardnoansw = rdr.GetString(2);
                            if (!rdr.IsDBNull(3)) wrapuptime = rdr.GetInt32(3);
                            if (!rdr.IsDBNull(4)) queuename = rdr.GetString(4);
                            if (!rdr.IsDBNull(5)) language = rdr.GetInt32(5);
                            if (!rdr.IsDBNull(6)) ringtime = rdr.GetInt32(6);
                            if (!rdr.IsDBNull(7)) allowusers = rdr.GetBoolean(7);
                            if (!rdr.IsDBNull(8)) holdmusic = rdr.GetString(8);
                            if (!rdr.IsDBNull(9)) callstrat = rdr.GetInt32(9);
                            if (!rdr.IsDBNull(10)) lastusermode = rdr.GetInt32(10);
                            if (!rdr.IsDBNull(11)) lastusercallwithinseconds = rdr.GetInt32(11);
                            if (!rdr.IsDBNull(12)) lastuserwaitforuserseconds = rdr.GetInt32(12);
                            if (!rdr.IsDBNull(13)) categorizemode = rdr.GetInt32(13);
                            if (!rdr.IsDBNull(14)) rangemodeannoucement = rdr.GetInt32(14);
                            if (!rdr.IsDBNull(15)) offercallback = rdr.GetInt32(15);
                            if (!rdr.IsDBNull(16)) callvalidminseconds = rdr.GetInt32(16);
                            if (!rdr.IsDBNull(17)) openclosemode = rdr.GetBoolean(17);
                            // Monday shows the pattern every day follows. Index 18
                            // (monday_open_close) goes to allowusersopenclosemon, 19 and 20 to
                            // monopentime and monclosetime, and 21 (monday_pause_open_close) to
                            // the _mandatory flag. Indices 22 and 23 (monday_pause_open and
                            // monday_pause_close) go to monopenminutes and monclosedminutes.
                            if (!rdr.IsDBNull(18)) allowusersopenclosemon = rdr.GetBoolean(18);
                            if (!rdr.IsDBNull(19)) monopentime = rdr.GetInt32(19);
                            if (!rdr.IsDBNull(20)) monclosetime = rdr.GetInt32(20);
                            if (!rdr.IsDBNull(21)) allowusersopenclosemon_mandatory = rdr.GetBoolean(21);
                            if (!rdr.IsDBNull(22)) monopenminutes = rdr.GetInt32(22);
                            if (!rdr.IsDBNull(23)) monclosedminutes = rdr.GetInt32(23);
                            if (!rdr.IsDBNull(24)) allowusersopenclosetue = rdr.GetBoolean(24);
                            if (!rdr.IsDBNull(25)) tueopentime = rdr.GetInt32(25);
                            if (!rdr.IsDBNull(26)) tueclosetime = rdr.GetInt32(26);
                            if (!rdr.IsDBNull(27)) allowusersopenclosetue_mandatory = rdr.GetBoolean(27);
                            if (!rdr.IsDBNull(28)) tueopenminutes = rdr.GetInt32(28);
                            if (!rdr.IsDBNull(29)) tueclosedminutes = rdr.GetInt32(29);
                            if (!rdr.IsDBNull(30)) allowusersopenclosewed = rdr.GetBoolean(30);
                            if (!rdr.IsDBNull(31)) wedopentime = rdr.GetInt32(31);
                            if (!rdr.IsDBNull(32)) wedclosetime = rdr.GetInt32(32);
                            if (!rdr.IsDBNull(33)) allowusersopenclosewed_mandatory = rdr.GetBoolean(33);
                            if (!rdr.IsDBNull(34)) wedopenminutes = rdr.GetInt32(34);
                            if (!rdr.IsDBNull(35)) wedclosedminutes = rdr.GetInt32(35);
                            if (!rdr.IsDBNull(36)) allowusersopenclosethu = rdr.GetBoolean(36);
                            if (!rdr.IsDBNull(37)) thuopentime = rdr.GetInt32(37);
                            if (!rdr.IsDBNull(38)) thuclosetime = rdr.GetInt32(38);
                            if (!rdr.IsDBNull(39)) allowusersopenclosethu_mandatory = rdr.GetBoolean(39);
                            if (!rdr.IsDBNull(40)) thuopenminutes = rdr.GetInt32(40);
                            if (!rdr.IsDBNull(41)) thuclosedminutes = rdr.GetInt32(41);
                            if (!rdr.IsDBNull(42)) allowusersopenclosefri = rdr.GetBoolean(42);
                            if (!rdr.IsDBNull(43)) friopentime = rdr.GetInt32(43);
                            if (!rdr.IsDBNull(44)) friclosetime = rdr.GetInt32(44);
                            if (!rdr.IsDBNull(45)) allowusersopenclosefri_mandatory = rdr.GetBoolean(45);
                            if (!rdr.IsDBNull(46)) friopenminutes = rdr.GetInt32(46);
                            if (!rdr.IsDBNull(47)) friclosedminutes = rdr.GetInt32(47);
                            if (!rdr.IsDBNull(48)) allowusersopenclosesat = rdr.GetBoolean(48);
                            if (!rdr.IsDBNull(49)) satopentime = rdr.GetInt32(49);
                            if (!rdr.IsDBNull(50)) satclosetime = rdr.GetInt32(50);
                            if (!rdr.IsDBNull(51)) allowusersopenclosesat_mandatory = rdr.GetBoolean(51);
                            if (!rdr.IsDBNull(52)) satopenminutes = rdr.GetInt32(52);
                            if (!rdr.IsDBNull(53)) satclosedminutes = rdr.GetInt32(53);
                            if (!rdr.IsDBNull(54)) allowusersopenclosesun = rdr.GetBoolean(54);
                            if (!rdr.IsDBNull(55)) sunopentime = rdr.GetInt32(55);
                            if (!rdr.IsDBNull(56)) sunclosetime = rdr.GetInt32(56);
                            if (!rdr.IsDBNull(57)) allowusersopenclosesun_mandatory = rdr.GetBoolean(57);
                            if (!rdr.IsDBNull(58)) sunopenminutes = rdr.GetInt32(58);
                            if (!rdr.IsDBNull(59)) sunclosedminutes = rdr.GetInt32(59);
                            // From index 60 on, the reads follow the list added in the last long
                            // part of the query; for example, maxnumberwaiting is index 61 and
                            // defaultcategory is index 68.
                            if (!rdr.IsDBNull(60)) closed_number = rdr.GetString(60);
                            if (!rdr.IsDBNull(61)) maxnumberwaiting = rdr.GetInt32(61);
                            if (!rdr.IsDBNull(62)) forwardmaxnumberwaiting = rdr.GetString(62);
                            if (!rdr.IsDBNull(63)) ignore_away = rdr.GetBoolean(63);
                            if (!rdr.IsDBNull(64)) auto_logoff = rdr.GetBoolean(64);
                            if (!rdr.IsDBNull(65)) callbackinterval = rdr.GetInt32(65);
                            if (!rdr.IsDBNull(66)) callbackconnectto = rdr.GetString(66);
                            if (!rdr.IsDBNull(67)) callbackannouncement = rdr.GetString(67);
                            if (!rdr.IsDBNull(68)) defaultcategory = rdr.GetInt32(68);

                            if (!rdr.IsDBNull(69)) welcome_VF_opened = rdr.GetString(69);
                            if (!rdr.IsDBNull(70)) welcome_VF_closed = rdr.GetString(70);
                            if (!rdr.IsDBNull(71)) rankannouncementvf = rdr.GetString(71);
                            if (!rdr.IsDBNull(72)) maxwaitingtimenumbermode = rdr.GetInt32(72);
                            if (!rdr.IsDBNull(73)) waiting_parameter = rdr.GetInt32(73);
                            if (!rdr.IsDBNull(74)) agentsbusy_parameter = rdr.GetInt32(74);
                            if (!rdr.IsDBNull(75)) agentsavailable_parameter = rdr.GetInt32(75);
                            if (!rdr.IsDBNull(76)) avgwaitingtime_parameter = rdr.GetInt32(76);
                            if (!rdr.IsDBNull(77)) servicelevel_parameter = rdr.GetInt32(77);
                            if (!rdr.IsDBNull(78)) missed_parameter = rdr.GetInt32(78);
                            if (!rdr.IsDBNull(79)) warning_timeoutseconds = rdr.GetInt32(79);
                            // Indices 80 to 82 match the final three columns appended to the
                            // query: Ca_Gap, Ra_Timeout and Agent_by_Name.
                            if (!rdr.IsDBNull(80)) ca_gap = rdr.GetInt32(80);
                            if (!rdr.IsDBNull(81)) ra_timeout = rdr.GetInt32(81);
                            if (!rdr.IsDBNull(82)) agent_by_name = rdr.GetInt32(82);
                        }
                        // Closing here releases the reader before the same connection runs the
                        // skill count.
                        rdr.Close();
                    }
                }
                else
                {
                    // The CASE turns a NULL settingvalue into '0'. If no default_vg_language row
                    // exists, ExecuteScalar returns null and Convert.ToInt32 maps null to 0, so
                    // language is 0 in both cases. A non-numeric value throws FormatException,
                    // which reaches the outer catch.
                    sqlstring = string.Format("select case when [settingvalue] is null then '0' else [settingvalue] end from svg_ta_globalsettings where settingname = 'default_vg_language'");
                    using (System.Data.SqlClient.SqlCommand sqlcommand = new System.Data.SqlClient.SqlCommand(sqlstring, sqlconnection))
                    {
                        sqlcommand.CommandType = System.Data.CommandType.Text;
                        language = Convert.ToInt32(sqlcommand.ExecuteScalar());
                    }
                }

                // Runs in both modes. Any active skill makes the call strategy drop-down offer the
                // option with value 4.
                sqlstring = string.Format("select count(*) from svg_ta_skills where active = 1");
                using (System.Data.SqlClient.SqlCommand sqlcommand = new System.Data.SqlClient.SqlCommand(sqlstring, sqlconnection))
                {
                    sqlcommand.CommandType = System.Data.CommandType.Text;
                    skillcount = Convert.ToInt32(sqlcommand.ExecuteScalar());
                }

                // categorizemode is still 0 for a new queue, for a missing row, and for a row
                // whose column is NULL or 0, so only those cases count categories. A stored
                // nonzero mode skips the query, and categories_exist stays true.
                if (categorizemode == 0)
                {
                    sqlstring = string.Format("select count(*) from svg_ta_callcategories where active = 1");
                    using (System.Data.SqlClient.SqlCommand sqlcommand = new System.Data.SqlClient.SqlCommand(sqlstring, sqlconnection))
                    {
                        sqlcommand.CommandType = System.Data.CommandType.Text;
                        categorycount = Convert.ToInt32(sqlcommand.ExecuteScalar());
                    }
                    // With no active categories, the categorize label and drop-down are later
                    // hidden with display:none rather than left out.
                    if (categorycount == 0) categories_exist = false;
                }
            }

            // Heading text comes from get_tekst: 135 with its [Name] placeholder replaced in edit
            // mode, and 111 in create mode.
            System.Web.UI.WebControls.Label labheading = new System.Web.UI.WebControls.Label();
            if (recordid > 0)
            {
                // The name is HTML-encoded before it is substituted, so characters such as < or &
                // in a queue name appear as text instead of being read as markup inside the h1.
                labheading.Text = string.Format("<h1>{0}</h1>", get_tekst(135).Replace("[Name]", System.Web.HttpUtility.HtmlEncode(queuename)));
            }
            else
            {
                labheading.Text = string.Format("<h1>{0}</h1>", get_tekst(111));
            }
            // With view state off, the heading text is not carried between requests; each request
            // shows only what this build sets.
            labheading.ID = "lab10000";
            labheading.EnableViewState = false;
            panadmincontenttop.Controls.Add(labheading);
            add_breaks(panadmincontenttop, 2);
            // The subheading follows the same mode split: get_tekst 136 in edit mode and 112 in
            // create mode, also without view state.
            System.Web.UI.WebControls.Label labheading2 = new System.Web.UI.WebControls.Label();
            if (recordid > 0)
            {
                labheading2.Text = get_tekst(136);
            }
            else
            {
                labheading2.Text = get_tekst(112);
            }
            labheading2.ID = "lab10001";
            labheading2.EnableViewState = false;
            panadmincontenttop.Controls.Add(labheading2);
            add_breaks(panadmincontenttop, 2);    
           
            // The queue name field shows the stored name in edit mode and starts empty in create
            // mode.
            System.Web.UI.WebControls.Label labnn1 = new System.Web.UI.WebControls.Label();
            labnn1.Text = get_tekst(113);
            labnn1.ID = "lab1000";
            labnn1.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");      
            panadmincontenttop.Controls.Add(labnn1);
            System.Web.UI.WebControls.TextBox tnn1 = new System.Web.UI.WebControls.TextBox();
            tnn1.ID = "queuename";
            tnn1.Width = System.Web.UI.WebControls.Unit.Pixel(90);
            tnn1.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginBottom, "0px");
            tnn1.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            if (recordid > 0) tnn1.Text = queuename;
            // Read from the session key queuecreator. A missing key gives null, which
            // Convert.ToInt32 turns into 0. A value that cannot be converted throws, is logged
            // below, and also yields 0.
            int queuecreatorgroup = 0;
            try
            {
                queuecreatorgroup = Convert.ToInt32(System.Web.HttpContext.Current.Session["queuecreator"]);
            }
            catch (Exception qj)
            {
                // The form carries on with queuecreatorgroup set to 0, which leaves the name box
                // enabled.
                VGglobal.global_log_to_file("admin", string.Format("Error defining rights to create queue {0}", qj.Message), 733, 0);
                queuecreatorgroup = 0;
            }

            // Session values -1 and -2 disable the name box, so the stored name is shown but
            // cannot be edited. The value 0, and any other value, leaves it editable.
            if (queuecreatorgroup == -2 || queuecreatorgroup == -1) tnn1.Enabled = false;

            panadmincontenttop.Controls.Add(tnn1);
            System.Web.UI.WebControls.Label labln12 = new System.Web.UI.WebControls.Label();
            labln12.Text = get_tekst(115);
            labln12.ID = "lab52";
            labln12.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "20px");
            panadmincontenttop.Controls.Add(labln12);
            // Language list with the fixed values 0 to 4. The stored language, or in create mode
            // the global default, is selected after all five items exist.
            System.Web.UI.WebControls.DropDownList lanmlin = new System.Web.UI.WebControls.DropDownList();
            lanmlin.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            lanmlin.ID = "langqueue";
            System.Web.UI.WebControls.ListItem lmllm1 = new System.Web.UI.WebControls.ListItem();
            lmllm1.Text = get_tekst(116);
            lmllm1.Value = "0";
            lanmlin.Items.Add(lmllm1);
            System.Web.UI.WebControls.ListItem lmllm2 = new System.Web.UI.WebControls.ListItem();
            lmllm2.Text = get_tekst(117);
            lmllm2.Value = "1";
            lanmlin.Items.Add(lmllm2);
            System.Web.UI.WebControls.ListItem lmllm3 = new System.Web.UI.WebControls.ListItem();
            lmllm3.Text = get_tekst(118);
            lmllm3.Value = "2";
            lanmlin.Items.Add(lmllm3);
            System.Web.UI.WebControls.ListItem lmllm4 = new System.Web.UI.WebControls.ListItem();
            lmllm4.Text = get_tekst(119);
            lmllm4.Value = "3";
            lanmlin.Items.Add(lmllm4);
            System.Web.UI.WebControls.ListItem lmllm5 = new System.Web.UI.WebControls.ListItem();
            lmllm5.Text = get_tekst(120); 
            lmllm5.Value = "4";
            lanmlin.Items.Add(lmllm5);
            lanmlin.SelectedValue = Convert.ToString(language);
            panadmincontenttop.Controls.Add(lanmlin);
            System.Web.UI.WebControls.Label labn1n = new System.Web.UI.WebControls.Label();
            labn1n.Text = get_tekst(127);
            labn1n.ID = "lab1004";
            labn1n.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            labn1n.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "20px");
            panadmincontenttop.Controls.Add(labn1n);
            // Wrap-up mode has the values 1 and 2. Edit mode selects 2 only when the stored
            // wrapuptime is the sentinel -9999. Otherwise the first item, 1, stays selected as the
            // list's default. The browser calls chg_wrap on each change.
            System.Web.UI.WebControls.DropDownList lan1nm = new System.Web.UI.WebControls.DropDownList();
            lan1nm.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            lan1nm.ID = "wrapupmode";
            System.Web.UI.WebControls.ListItem lm1nm1 = new System.Web.UI.WebControls.ListItem();
            lm1nm1.Text = get_tekst(502);
            lm1nm1.Value = "1";
            lan1nm.Items.Add(lm1nm1);
            System.Web.UI.WebControls.ListItem lm1nm2 = new System.Web.UI.WebControls.ListItem();
            lm1nm2.Text = get_tekst(503);
            lm1nm2.Value = "2";
            lan1nm.Items.Add(lm1nm2);
            lan1nm.Attributes.Add("onchange", string.Format("return chg_wrap();"));
            if (recordid > 0)
            {
                if (wrapuptime == -9999)
                {
                    lan1nm.SelectedValue = "2";
                }
            }
            panadmincontenttop.Controls.Add(lan1nm);
            // The seconds box sits in the wrapsecdiv div, whose class depends on wrapuptime. A
            // value of -9999 gives class unseen, and any other value gives inlineblock; that
            // includes create mode, where the local is still 0. The closing literal comes after
            // the label that follows the two boxes.
            System.Web.UI.WebControls.Literal lnn1n = new System.Web.UI.WebControls.Literal();
            if (wrapuptime == -9999)
            {
                lnn1n.Text = "<div id=\"wrapsecdiv\" class=\"unseen\">";
             }
            else
            {
                lnn1n.Text = "<div id=\"wrapsecdiv\" class=\"inlineblock\">";
            }
            panadmincontenttop.Controls.Add(lnn1n);
            System.Web.UI.WebControls.TextBox tanm1 = new System.Web.UI.WebControls.TextBox();
            tanm1.ID = "wrapuptime";
            tanm1.Width = System.Web.UI.WebControls.Unit.Pixel(50);
            tanm1.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginBottom, "0px");
            tanm1.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            // The visible seconds box shows the stored number in edit mode, even -9999 when mode 2
            // is selected, and 10 in create mode.
            if (recordid > 0) tanm1.Text = Convert.ToString(wrapuptime);
            else tanm1.Text = Convert.ToString(10);
            panadmincontenttop.Controls.Add(tanm1);
            // A second box, wrapuptimebu, is always hidden with class unseen. It holds 10 when the
            // stored value is -9999 or in create mode, and the stored value otherwise. With a
            // stored 45 both boxes show 45; with a stored -9999 the visible box shows -9999 and
            // this one shows 10.
            System.Web.UI.WebControls.TextBox tanm10 = new System.Web.UI.WebControls.TextBox();
            tanm10.ID = "wrapuptimebu";
            tanm10.Width = System.Web.UI.WebControls.Unit.Pixel(50);
            tanm10.CssClass = "unseen";
            if (recordid > 0)
            {
                if (wrapuptime == -9999)
                {
                    tanm10.Text = Convert.ToString(10);
                }
                else
                {
                    tanm10.Text = Convert.ToString(wrapuptime);
                }
             }
            else tanm10.Text = Convert.ToString(10);
            panadmincontenttop.Controls.Add(tanm10);
            System.Web.UI.WebControls.Label labln13 = new System.Web.UI.WebControls.Label();
            labln13.Text = get_tekst(129) +".";
            labln13.ID = "lab1005";
            labln13.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            labln13.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            panadmincontenttop.Controls.Add(labln13);
            System.Web.UI.WebControls.Literal nanna3 = new System.Web.UI.WebControls.Literal();
            nanna3.Text = "</div>";
            panadmincontenttop.Controls.Add(nanna3);
            System.Web.UI.WebControls.Label labll1n = new System.Web.UI.WebControls.Label();
            labll1n.Text = get_tekst(302);
            labll1n.ID = "lab10041";
            labll1n.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            labll1n.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "20px");
            panadmincontenttop.Controls.Add(labll1n);
            // The ring time box shows the stored value in edit mode and 15 in create mode. The
            // local default is also 15, so a NULL column shows the same number.
            System.Web.UI.WebControls.TextBox tll11 = new System.Web.UI.WebControls.TextBox();
            tll11.ID = "ringtime";
            tll11.Width = System.Web.UI.WebControls.Unit.Pixel(50);
            tll11.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginBottom, "0px");
            tll11.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            if (recordid > 0) tll11.Text = Convert.ToString(ringtime);
            else tll11.Text = Convert.ToString(15);
            panadmincontenttop.Controls.Add(tll11);
            System.Web.UI.WebControls.Label lanml1 = new System.Web.UI.WebControls.Label();
            lanml1.Text = get_tekst(129) +".";
            lanml1.ID = "lab11005";
            lanml1.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            lanml1.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            panadmincontenttop.Controls.Add(lanml1);
            add_breaks(panadmincontenttop, 1);
            System.Web.UI.WebControls.Label labln1l = new System.Web.UI.WebControls.Label();
            labln1l.Text = get_tekst(356);
            labln1l.ID = "lab20042";
            labln1l.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(labln1l);
            System.Web.UI.WebControls.DropDownList lanllm = new System.Web.UI.WebControls.DropDownList();
            lanllm.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            lanllm.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "5px");
            // Unlike most lists here, no SelectedValue is set afterwards. The current holdmusic
            // value is passed into fill_drop_with_holdmusic together with true and 1, and the ID
            // is assigned only after the fill.
            fill_drop_with_holdmusic(lanllm, holdmusic, true, 1);
            lanllm.ID = string.Format("holdmusic");
            panadmincontenttop.Controls.Add(lanllm);

            System.Web.UI.WebControls.Label labl1n1 = new System.Web.UI.WebControls.Label();
            labl1n1.Text = get_tekst(305);
            labl1n1.ID = "lab20041";
            labl1n1.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            labl1n1.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "20px");
            panadmincontenttop.Controls.Add(labl1n1);
            // The allowusers checkbox is ticked in create mode. In edit mode it is ticked only
            // when the flag is true, and a NULL column keeps the true default, so it is ticked
            // then too. The single-space Text gives the checkbox a blank caption.
            System.Web.UI.WebControls.CheckBox canl1n = new System.Web.UI.WebControls.CheckBox();
            canl1n.Text = " ";
            canl1n.ID = "allowusers";  
           
            if (recordid > 0)
            {
                if (allowusers) canl1n.Checked = true;
             }
            else canl1n.Checked = true;       
            panadmincontenttop.Controls.Add(canl1n);
            
            add_breaks(panadmincontenttop, 2);
            System.Web.UI.WebControls.Label labln1m = new System.Web.UI.WebControls.Label();
            labln1m.Text = get_tekst(420);
            labln1m.ID = "lab200411";
            labln1m.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            labln1m.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "0px");
            panadmincontenttop.Controls.Add(labln1m);
            // Call strategy list. Items are added in the order 3, 0, 1, 2, then optionally 4, then
            // 5, so the item with value 3 is the first one rendered.
            System.Web.UI.WebControls.DropDownList lanmm = new System.Web.UI.WebControls.DropDownList();
            lanmm.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            lanmm.ID = "callstrat";
            System.Web.UI.WebControls.ListItem lanmmm1 = new System.Web.UI.WebControls.ListItem();
            lanmmm1.Text = get_tekst(460);
            lanmmm1.Value = "3";
            lanmm.Items.Add(lanmmm1);
            System.Web.UI.WebControls.ListItem lanmmm2 = new System.Web.UI.WebControls.ListItem();
            lanmmm2.Text = get_tekst(421);
            lanmmm2.Value = "0";
            lanmm.Items.Add(lanmmm2);
            System.Web.UI.WebControls.ListItem lanmmm3 = new System.Web.UI.WebControls.ListItem();
            lanmmm3.Text = get_tekst(422);
            lanmmm3.Value = "1";
            lanmm.Items.Add(lanmmm3);
            System.Web.UI.WebControls.ListItem lanmmm4 = new System.Web.UI.WebControls.ListItem();
            lanmmm4.Text = get_tekst(423);
            lanmmm4.Value = "2";
            lanmm.Items.Add(lanmmm4);
            // Option 4 appears when at least one active skill exists, or when the queue already
            // stores 4. A stored 4 therefore still has an item to select with a skill count of 0.
            if (callstrat == 4 || skillcount > 0)
            {
                System.Web.UI.WebControls.ListItem lanmmm44 = new System.Web.UI.WebControls.ListItem();
                lanmmm44.Text = get_tekst(518);
                lanmmm44.Value = "4";
                lanmm.Items.Add(lanmmm44);
            }

            System.Web.UI.WebControls.ListItem lanmmm5 = new System.Web.UI.WebControls.ListItem();
            lanmmm5.Text = get_tekst(538);
            lanmmm5.Value = "5";
            lanmm.Items.Add(lanmmm5);

            lanmm.Attributes.Add("onchange", string.Format("return chg_strat(1);"));
            // Create mode selects 0 explicitly; without this, the list would show its first item,
            // whose value is 3.
            if (recordid > 0) { lanmm.SelectedValue = Convert.ToString(callstrat); }
            else lanmm.SelectedValue = "0";
            panadmincontenttop.Controls.Add(lanmm);
            // The explanation label beside the list depends on the stored strategy in edit mode:
            // the values 2, 1, 3, 4 and 5 each pick their own get_tekst number. Strategy 0, any
            // other value, and create mode all use 441.
            System.Web.UI.WebControls.Label labln1n = new System.Web.UI.WebControls.Label();
            if (recordid > 0 && callstrat == 2)  labln1n.Text = get_tekst(443);
            else if (recordid > 0 && callstrat == 1) labln1n.Text = get_tekst(442);
            else if (recordid > 0 && callstrat == 3) labln1n.Text = get_tekst(461);
            else if (recordid > 0 && callstrat == 4) labln1n.Text = get_tekst(519);
            else if (recordid > 0 && callstrat == 5) labln1n.Text = get_tekst(539);
            else labln1n.Text = get_tekst(441);
            labln1n.ID = "labcallexpla";
            labln1n.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            labln1n.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "8px");
            panadmincontenttop.Controls.Add(labln1n);
            add_breaks(panadmincontenttop, 2);

            // The skills div, skillsecdiv, gets class inlineblock only when the stored strategy is
            // 4, and class unseen otherwise. The create_doublepanel call with 204 and recordid is
            // placed inside it, and the literal after the breaks closes it.
            System.Web.UI.WebControls.Literal lnanna = new System.Web.UI.WebControls.Literal();
            if (callstrat == 4)
            {
                lnanna.Text = "<div id=\"skillsecdiv\" class=\"inlineblock\">";
            }
            else
            {
                lnanna.Text = "<div id=\"skillsecdiv\" class=\"unseen\">";
            }
            panadmincontenttop.Controls.Add(lnanna);
            create_doublepanel(panadmincontenttop, 204, recordid);
            add_breaks(panadmincontenttop, 2);
            System.Web.UI.WebControls.Literal lnanna17 = new System.Web.UI.WebControls.Literal();
            lnanna17.Text = "</div>";
            panadmincontenttop.Controls.Add(lnanna17);
            add_breaks(panadmincontenttop, 2);

            System.Web.UI.WebControls.Label labill = new System.Web.UI.WebControls.Label();
            labill.Text = get_tekst(121);
            labill.ID = "lab1001";
            labill.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
           
            panadmincontenttop.Controls.Add(labill);
            // The waiting time box shows column 0 (maxwaitingtime) in edit mode and 120 in create
            // mode. The two boxes after it show the locals from columns 1 and 2, and stay empty in
            // create mode.
            System.Web.UI.WebControls.TextBox tipl = new System.Web.UI.WebControls.TextBox();
            tipl.ID = "waitingtime";
            tipl.Width = System.Web.UI.WebControls.Unit.Pixel(50);
            tipl.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            if (recordid > 0) tipl.Text = Convert.ToString(timetowaitconnectinseconds);
            else tipl.Text = Convert.ToString(120);
            panadmincontenttop.Controls.Add(tipl);
            System.Web.UI.WebControls.Label labi1l = new System.Web.UI.WebControls.Label();
            labi1l.Text = get_tekst(123);
            labi1l.ID = "lab1002";
            labi1l.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            panadmincontenttop.Controls.Add(labi1l);
            System.Web.UI.WebControls.TextBox tipl1 = new System.Web.UI.WebControls.TextBox();
            tipl1.ID = "waitingtimeexc";
            tipl1.Width = System.Web.UI.WebControls.Unit.Pixel(150);
            tipl1.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            if (recordid > 0) tipl1.Text = note;
            panadmincontenttop.Controls.Add(tipl1); 
            add_breaks(panadmincontenttop, 1);
            System.Web.UI.WebControls.Label labm1l = new System.Web.UI.WebControls.Label();
            labm1l.Text = get_tekst(125);
            labm1l.ID = "lab1003";
            labm1l.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(labm1l);
            System.Web.UI.WebControls.TextBox tipm = new System.Web.UI.WebControls.TextBox();
            tipm.ID = "forwardnoagent";
            tipm.Width = System.Web.UI.WebControls.Unit.Pixel(150);
            tipm.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            if (recordid > 0) tipm.Text = forwardnoansw;
            panadmincontenttop.Controls.Add(tipm);
            add_breaks(panadmincontenttop, 1);
            System.Web.UI.WebControls.Label labmywm = new System.Web.UI.WebControls.Label();
            labmywm.Text = get_tekst(607);
            labmywm.ID = "lab10011";
            labmywm.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");        
            panadmincontenttop.Controls.Add(labmywm);
            System.Web.UI.WebControls.DropDownList lanmlmin = new System.Web.UI.WebControls.DropDownList();
            lanmlmin.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            lanmlmin.ID = "maxmode";
            System.Web.UI.WebControls.ListItem lmlmlm1 = new System.Web.UI.WebControls.ListItem();
            lmlmlm1.Text = get_tekst(605);
            lmlmlm1.Value = "0";
            lanmlmin.Items.Add(lmlmlm1);
            System.Web.UI.WebControls.ListItem lmlmlm2 = new System.Web.UI.WebControls.ListItem();
            lmlmlm2.Text = get_tekst(606);
            lmlmlm2.Value = "1";
            lanmlmin.Items.Add(lmlmlm2);
            // Edit mode selects the stored maxwaitingtimenumbermode among the values 0 and 1;
            // create mode selects 0.
            if (recordid > 0)
            {
              lanmlmin.SelectedValue = Convert.ToString(maxwaitingtimenumbermode);
            }
            else lanmlmin.SelectedValue = "0";
            panadmincontenttop.Controls.Add(lanmlmin);
            System.Web.UI.WebControls.Label labmnwm = new System.Web.UI.WebControls.Label();
            labmnwm.Text = get_tekst(608);
            labmnwm.ID = "lab100111";
            labmnwm.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(labmnwm);
            System.Web.UI.WebControls.TextBox tmwm = new System.Web.UI.WebControls.TextBox();
            tmwm.ID = "maxwaiting";
            tmwm.Width = System.Web.UI.WebControls.Unit.Pixel(50);
            tmwm.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            // The maximum waiting count is shown only when it is zero or more. The -9999 default
            // from a NULL column, or any negative stored value, leaves the box empty. The forward
            // box beside it shows the stored text only in edit mode.
            if (recordid > 0) { if (maxnumberwaiting >= 0) tmwm.Text = Convert.ToString(maxnumberwaiting); }
            panadmincontenttop.Controls.Add(tmwm);
            System.Web.UI.WebControls.Label labwmw = new System.Web.UI.WebControls.Label();
            labwmw.Text = get_tekst(609);
            labwmw.ID = "lab10021";
            labwmw.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            panadmincontenttop.Controls.Add(labwmw);
            System.Web.UI.WebControls.TextBox twmw = new System.Web.UI.WebControls.TextBox();
            twmw.ID = "forwardmaxwaiting";
            twmw.Width = System.Web.UI.WebControls.Unit.Pixel(150);
            twmw.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            if (recordid > 0) twmw.Text = Convert.ToString(forwardmaxnumberwaiting);
            panadmincontenttop.Controls.Add(twmw);
            add_breaks(panadmincontenttop, 2);
            System.Web.UI.WebControls.Label labml2 = new System.Web.UI.WebControls.Label();
            labml2.Text = get_tekst(444);
            labml2.ID = "lab10050";
            labml2.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(labml2);
            // The last-user mode list always offers the values 0 and 2. It offers 1 only when the
            // addroutingoptionwithoutprio count is exactly 1 or the queue already stores 1, so a
            // stored 1 always has an item. The browser calls chg_lur on each change.
            System.Web.UI.WebControls.DropDownList lmlmosin = new System.Web.UI.WebControls.DropDownList();
            lmlmosin.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            lmlmosin.ID = "lastusermode";        
            System.Web.UI.WebControls.ListItem lm1m = new System.Web.UI.WebControls.ListItem();
            lm1m.Text = get_tekst(445);
            lm1m.Value = "0";
            lmlmosin.Items.Add(lm1m);
            if (mode_of_wait_changer == 1 || lastusermode == 1)
            {
                System.Web.UI.WebControls.ListItem lm2m = new System.Web.UI.WebControls.ListItem();
                lm2m.Text = get_tekst(446);
                lm2m.Value = "1";
                lmlmosin.Items.Add(lm2m);
            }
            System.Web.UI.WebControls.ListItem lm3m = new System.Web.UI.WebControls.ListItem();
            lm3m.Text = get_tekst(447);
            lm3m.Value = "2";
            lmlmosin.Items.Add(lm3m);
            lmlmosin.Attributes.Add("onchange", string.Format("return chg_lur();"));
            // Create mode also resets the local lastusermode to 0, because the display:none checks
            // below read the local, not the drop-down.
            if (recordid > 0) { lmlmosin.SelectedValue = Convert.ToString(lastusermode); }
            else
            {
                lmlmosin.SelectedValue = "0";
                lastusermode = 0;
            }
            
            panadmincontenttop.Controls.Add(lmlmosin);
            System.Web.UI.WebControls.Label labl1l = new System.Web.UI.WebControls.Label();
            labl1l.Text = get_tekst(448);
            labl1l.ID = "lab10051";
            labl1l.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            labl1l.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            // The four labels and two text boxes of this mode get inline display:none whenever
            // lastusermode is 0. They start hidden in create mode and for a stored 0, and visible
            // for a stored 1 or 2.
            if (lastusermode == 0) labl1l.Style.Add("display", "none");
            panadmincontenttop.Controls.Add(labl1l);
            System.Web.UI.WebControls.TextBox tl1l = new System.Web.UI.WebControls.TextBox();
            tl1l.ID = "callwithinseconds";
            tl1l.Width = System.Web.UI.WebControls.Unit.Pixel(50);
            tl1l.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            if (recordid > 0)
            {
                tl1l.Text = Convert.ToString(lastusercallwithinseconds);

            }
            else
            {
                // In create mode the callwithinseconds box is filled from the class member
                // screentimeout_inseconds instead of from a literal.
                tl1l.Text = Convert.ToString(screentimeout_inseconds);
            }
            if (lastusermode == 0) tl1l.Style.Add("display", "none");
            panadmincontenttop.Controls.Add(tl1l);
            System.Web.UI.WebControls.Label labl1ll = new System.Web.UI.WebControls.Label();
            labl1ll.Text = get_tekst(449);
            labl1ll.ID = "lab10052";
            labl1ll.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            labl1ll.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            if (lastusermode == 0) labl1ll.Style.Add("display", "none");
            panadmincontenttop.Controls.Add(labl1ll);
            System.Web.UI.WebControls.Label labl1l1 = new System.Web.UI.WebControls.Label();
            labl1l1.Text = get_tekst(450);
            labl1l1.ID = "lab10053";
            labl1l1.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            labl1l1.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            if (lastusermode == 0) labl1l1.Style.Add("display", "none");
            panadmincontenttop.Controls.Add(labl1l1);
            System.Web.UI.WebControls.TextBox tl1l1 = new System.Web.UI.WebControls.TextBox();
            tl1l1.ID = "waitforuserseconds";
            tl1l1.Width = System.Web.UI.WebControls.Unit.Pixel(50);
            tl1l1.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            // The waitforuserseconds box shows the stored value in edit mode and 30 in create
            // mode.
            if (recordid > 0) tl1l1.Text = Convert.ToString(lastuserwaitforuserseconds);
            else tl1l1.Text = Convert.ToString(30);       
            if (lastusermode == 0) tl1l1.Style.Add("display", "none");
            panadmincontenttop.Controls.Add(tl1l1);
            System.Web.UI.WebControls.Label labl1l11 = new System.Web.UI.WebControls.Label();
            labl1l11.Text = get_tekst(451);
            labl1l11.ID = "lab10054";
            labl1l11.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            labl1l11.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            if (lastusermode == 0) labl1l11.Style.Add("display", "none");
            panadmincontenttop.Controls.Add(labl1l11);
            add_breaks(panadmincontenttop, 1);
            System.Web.UI.WebControls.Label label98h = new System.Web.UI.WebControls.Label();
            label98h.Text = get_tekst(476); 
            label98h.ID = "lab20053";
            label98h.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            label98h.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "0px");
            panadmincontenttop.Controls.Add(label98h);
            // Announcement mode list with the values 0 and 1. Create mode selects 1 and also sets
            // the local to 1. Edit mode uses the stored rangmodeannouncement, whose NULL default
            // is already 1.
            System.Web.UI.WebControls.DropDownList anhgm = new System.Web.UI.WebControls.DropDownList();
            anhgm.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            anhgm.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "5px");
            anhgm.ID = "announcemode";
            System.Web.UI.WebControls.ListItem mh1 = new System.Web.UI.WebControls.ListItem();
            mh1.Text = get_tekst(478);
            mh1.Value = "0";
            anhgm.Items.Add(mh1);
            System.Web.UI.WebControls.ListItem mh2 = new System.Web.UI.WebControls.ListItem();
            mh2.Text = get_tekst(479);
            mh2.Value = "1";
            anhgm.Items.Add(mh2);
            if (recordid > 0) { anhgm.SelectedValue = Convert.ToString(rangemodeannoucement); }
            else
            {
                anhgm.SelectedValue = "1";
                rangemodeannoucement = 1;
            }
            anhgm.Attributes.Add("onchange", string.Format("return chg_ann();"));
            panadmincontenttop.Controls.Add(anhgm);

            // Two divs depend on intelligentwait: this inline-block div around ra_timeout, and a
            // later block div around rankannouncementvf, ca_gap and agent_by_name. With any count
            // other than 1, both get class unseen, although their controls are still rendered.
            // Each opening literal is matched by a closing div literal further on.
            System.Web.UI.WebControls.Literal lanann = new System.Web.UI.WebControls.Literal();
            if (intelligentwait == 1) lanann.Text = "<div style=\"display:inline-block\">";
            else lanann.Text = "<div class=unseen>";
            panadmincontenttop.Controls.Add(lanann);
            System.Web.UI.WebControls.Label label6n = new System.Web.UI.WebControls.Label();
            label6n.Text = get_tekst(649);
            label6n.ID = "lab61";
            label6n.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            label6n.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "8px");
            panadmincontenttop.Controls.Add(label6n);
            System.Web.UI.WebControls.TextBox tan = new System.Web.UI.WebControls.TextBox();
            tan.ID = "ra_timeout";
            tan.Width = System.Web.UI.WebControls.Unit.Pixel(50);
            tan.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            // ra_timeout shows the stored value in edit mode and the literal 45 in create mode,
            // which equals the local default.
            if (recordid > 0) tan.Text = Convert.ToString(ra_timeout);
            else tan.Text = "45";
            panadmincontenttop.Controls.Add(tan);
            System.Web.UI.WebControls.Label label6nn = new System.Web.UI.WebControls.Label();
            label6nn.Text = get_tekst(650);
            label6nn.ID = "lab61111";
            label6nn.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            label6nn.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "0px");
            panadmincontenttop.Controls.Add(label6nn);
            System.Web.UI.WebControls.Literal hqw = new System.Web.UI.WebControls.Literal();
            hqw.Text = "</div>";
            panadmincontenttop.Controls.Add(hqw);
            add_breaks(panadmincontenttop, 1);
            System.Web.UI.WebControls.Literal lanv52 = new System.Web.UI.WebControls.Literal();
            if (intelligentwait == 1) lanv52.Text = "<div style=\"display:block\">";
            else lanv52.Text = "<div class=unseen>";
            panadmincontenttop.Controls.Add(lanv52);
            System.Web.UI.WebControls.Label labe9l = new System.Web.UI.WebControls.Label();
            labe9l.Text = get_tekst(604);
            labe9l.ID = "lab200531";
            labe9l.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            labe9l.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "0px");
            panadmincontenttop.Controls.Add(labe9l);
            System.Web.UI.WebControls.DropDownList lab9l = new System.Web.UI.WebControls.DropDownList();
            lab9l.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            lab9l.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "5px");
            // The current rankannouncementvf is passed into the fill. In edit mode the same value
            // is also set as SelectedValue after the fill; create mode sets no selection here.
            fill_drop_with_holdmusic(lab9l, rankannouncementvf, false, 4);
            lab9l.ID = string.Format("rankannouncementvf");
            if (recordid > 0) lab9l.SelectedValue = rankannouncementvf;
            panadmincontenttop.Controls.Add(lab9l);
            add_breaks(panadmincontenttop, 1);
            System.Web.UI.WebControls.Label labe98l = new System.Web.UI.WebControls.Label();
            labe98l.Text = get_tekst(648);
            labe98l.ID = "lab51";
            labe98l.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            labe98l.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "0px");
            panadmincontenttop.Controls.Add(labe98l);
            System.Web.UI.WebControls.TextBox ts = new System.Web.UI.WebControls.TextBox();
            ts.ID = "ca_gap";
            ts.Width = System.Web.UI.WebControls.Unit.Pixel(50);
            ts.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            // ca_gap shows the stored value in edit mode and "20" in create mode, matching the
            // local default.
            if (recordid > 0) ts.Text = Convert.ToString(ca_gap);
            else ts.Text = "20";
            panadmincontenttop.Controls.Add(ts);
            add_breaks(panadmincontenttop, 1);
            add_breaks(panadmincontenttop, 1);
            System.Web.UI.WebControls.Label labe7l = new System.Web.UI.WebControls.Label();
            labe7l.Text = get_tekst(651);
            labe7l.ID = "lab71";
            labe7l.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            labe7l.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "0px");
            panadmincontenttop.Controls.Add(labe7l);
            System.Web.UI.WebControls.DropDownList jt = new System.Web.UI.WebControls.DropDownList();
            jt.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            jt.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "5px");
            jt.ID = "agent_by_name";
            System.Web.UI.WebControls.ListItem jn1 = new System.Web.UI.WebControls.ListItem();
            jn1.Text = get_tekst(652);
            jn1.Value = "0";
            jt.Items.Add(jn1);
            System.Web.UI.WebControls.ListItem jn2 = new System.Web.UI.WebControls.ListItem();
            jn2.Text = get_tekst(653);
            jn2.Value = "1";
            jt.Items.Add(jn2);
            // agent_by_name has the values 0 and 1. Edit mode selects the stored value; create
            // mode keeps the first item, 0.
            if (recordid > 0) jt.SelectedValue = Convert.ToString(agent_by_name);
            panadmincontenttop.Controls.Add(jt);
            // Closes the block div opened before rankannouncementvf.
            System.Web.UI.WebControls.Literal nnaws = new System.Web.UI.WebControls.Literal();
            nnaws.Text = "</div>";
            panadmincontenttop.Controls.Add(nnaws);
            add_breaks(panadmincontenttop, 1);        
            System.Web.UI.WebControls.Label laboky = new System.Web.UI.WebControls.Label();
            laboky.Text = get_tekst(546);
            laboky.ID = "lab120053";
            laboky.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            laboky.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "0px");
            panadmincontenttop.Controls.Add(laboky);
            System.Web.UI.WebControls.DropDownList anhgmky = new System.Web.UI.WebControls.DropDownList();
            anhgmky.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            anhgmky.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "5px");
            anhgmky.ID = "ignoreawaydrop";
            System.Web.UI.WebControls.ListItem mhkyd1 = new System.Web.UI.WebControls.ListItem();
            mhkyd1.Text = get_tekst(478);
            mhkyd1.Value = "0";
            anhgmky.Items.Add(mhkyd1);
            System.Web.UI.WebControls.ListItem mhtyd2 = new System.Web.UI.WebControls.ListItem();
            mhtyd2.Text = get_tekst(479);
            mhtyd2.Value = "1";
            anhgmky.Items.Add(mhtyd2);
            panadmincontenttop.Controls.Add(anhgmky);
            // The stored boolean maps to "1" for true and "0" for false; create mode selects "0".
            // The selection is set after the list joins the panel, which still takes effect
            // because rendering happens later in the page lifecycle.
            if (recordid > 0)  anhgmky.SelectedValue = (ignore_away) ? "1" : "0";
            else  anhgmky.SelectedValue = "0";
            add_breaks(panadmincontenttop, 1);
            System.Web.UI.WebControls.Label Labnnh = new System.Web.UI.WebControls.Label();
            Labnnh.Text = get_tekst(547);
            Labnnh.ID = "lab220053";
            Labnnh.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            Labnnh.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "0px");
            panadmincontenttop.Controls.Add(Labnnh);
            System.Web.UI.WebControls.DropDownList hgkmm = new System.Web.UI.WebControls.DropDownList();
            hgkmm.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            hgkmm.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "5px");
            hgkmm.ID = "autologoffdrop";
            System.Web.UI.WebControls.ListItem op1 = new System.Web.UI.WebControls.ListItem();
            op1.Text = get_tekst(478);
            op1.Value = "0";
            hgkmm.Items.Add(op1);
            System.Web.UI.WebControls.ListItem op2 = new System.Web.UI.WebControls.ListItem();
            op2.Text = get_tekst(479);
            op2.Value = "1";
            hgkmm.Items.Add(op2);
            // Auto log-off uses the same boolean-to-"1"/"0" mapping as ignore-away, with "0" in
            // create mode.
            if (recordid > 0) hgkmm.SelectedValue = (auto_logoff) ? "1" : "0";
            else hgkmm.SelectedValue = "0";
            panadmincontenttop.Controls.Add(hgkmm);
            add_breaks(panadmincontenttop, 1);
            System.Web.UI.WebControls.Label labk = new System.Web.UI.WebControls.Label();
            labk.Text = get_tekst(477);
            labk.ID = "lab30053";
            labk.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            labk.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "0px");
            panadmincontenttop.Controls.Add(labk);
            System.Web.UI.WebControls.DropDownList anygm = new System.Web.UI.WebControls.DropDownList();
            anygm.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            anygm.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "5px");
            anygm.ID = "offercallback";
            System.Web.UI.WebControls.ListItem ygm1 = new System.Web.UI.WebControls.ListItem();
            ygm1.Text = get_tekst(478);
            ygm1.Value = "0";
            anygm.Items.Add(ygm1);
            System.Web.UI.WebControls.ListItem ygm2 = new System.Web.UI.WebControls.ListItem();
            ygm2.Text = get_tekst(479);
            ygm2.Value = "1";
            anygm.Items.Add(ygm2);
            System.Web.UI.WebControls.ListItem zyn3 = new System.Web.UI.WebControls.ListItem();
            zyn3.Text = get_tekst(548);
            zyn3.Value = "2";
            anygm.Items.Add(zyn3);
            // The offer-callback list has the values 0, 1 and 2. Only edit mode sets a selection;
            // create mode keeps the first item, 0, which matches the local that the visibility
            // checks below use. The browser calls chg_cab on each change.
            if (recordid > 0) { anygm.SelectedValue = Convert.ToString(offercallback); }
            anygm.Attributes.Add("onchange", string.Format("return chg_cab();"));
            panadmincontenttop.Controls.Add(anygm);

            System.Web.UI.WebControls.Label labk11 = new System.Web.UI.WebControls.Label();
            labk11.Text = get_tekst(549);
            labk11.ID = "lab130053";
            labk11.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            labk11.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            // The interval label and box, and the connect-to label and box, get display:none
            // unless offercallback is 2. In create mode offercallback stays 0, so they always
            // start hidden there.
            if (offercallback != 2) labk11.Style.Add("display", "none");
            panadmincontenttop.Controls.Add(labk11);
            System.Web.UI.WebControls.TextBox tgh2 = new System.Web.UI.WebControls.TextBox();
            tgh2.ID = "cbinterval";
            tgh2.Width = System.Web.UI.WebControls.Unit.Pixel(50);
            tgh2.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            if (recordid > 0) { tgh2.Text = Convert.ToString(callbackinterval); }
            else { tgh2.Text = "90"; }
            if (offercallback != 2) tgh2.Style.Add("display", "none");
            panadmincontenttop.Controls.Add(tgh2);
            System.Web.UI.WebControls.Label label7k11 = new System.Web.UI.WebControls.Label();
            label7k11.Text = get_tekst(550);
            label7k11.ID = "lab230053";
            label7k11.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            label7k11.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            if (offercallback != 2) label7k11.Style.Add("display", "none");
            panadmincontenttop.Controls.Add(label7k11);
            System.Web.UI.WebControls.TextBox t33k = new System.Web.UI.WebControls.TextBox();
            t33k.ID = "cbconnectto";
            t33k.Width = System.Web.UI.WebControls.Unit.Pixel(50);
            t33k.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            if (recordid > 0) { t33k.Text = Convert.ToString(callbackconnectto); }
            else { t33k.Text = ""; }
            if (offercallback != 2) t33k.Style.Add("display", "none");
            // The connect-to box starts empty in create mode. Its onkeyup handler calls the same
            // chg_cab that the offer-callback list uses on change.
            t33k.Attributes.Add("onkeyup", string.Format("return chg_cab();"));        
            panadmincontenttop.Controls.Add(t33k);
            System.Web.UI.WebControls.Label ll33k = new System.Web.UI.WebControls.Label();
            ll33k.Text = get_tekst(551);
            ll33k.ID = "lab330053";
            ll33k.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            ll33k.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            // The label after connect-to and the announcement list are hidden when offercallback
            // is not 2 or when the connect-to box is empty. For example, offercallback 2 with an
            // empty stored callbackconnectto shows the interval and connect-to fields but hides
            // these two.
            if (offercallback != 2 || t33k.Text == "") ll33k.Style.Add("display", "none");
            panadmincontenttop.Controls.Add(ll33k);
            System.Web.UI.WebControls.DropDownList aynm11 = new System.Web.UI.WebControls.DropDownList();
            aynm11.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            aynm11.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "5px");
            // The announcement list is filled by fill_drop_with_holdmusic with holdmusic, false
            // and 2. Then, in edit mode only, the stored callbackannouncement is selected; that
            // local holds "default soundfile" when the column is NULL.
            fill_drop_with_holdmusic(aynm11, holdmusic,false,2);
            aynm11.ID = string.Format("cbannouncement");
            if (recordid > 0) aynm11.SelectedValue = callbackannouncement;
            if (offercallback != 2 || t33k.Text == "") aynm11.Style.Add("display", "none");
            panadmincontenttop.Controls.Add(aynm11);

            add_breaks(panadmincontenttop, 1);
            System.Web.UI.WebControls.Label l12 = new System.Web.UI.WebControls.Label();
            l12.Text = get_tekst(490);
            l12.ID = "lab40054";
            l12.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            l12.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "0px");
            panadmincontenttop.Controls.Add(l12);
            System.Web.UI.WebControls.TextBox t12 = new System.Web.UI.WebControls.TextBox();
            t12.ID = "callvalidminseconds";
            t12.Width = System.Web.UI.WebControls.Unit.Pixel(50);
            t12.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            // callvalidminseconds shows the stored value in edit mode and 0 in create mode.
            if (recordid > 0) { t12.Text = Convert.ToString(callvalidminseconds); }
            else { t12.Text = "0"; }
            panadmincontenttop.Controls.Add(t12);
            System.Web.UI.WebControls.Label l122 = new System.Web.UI.WebControls.Label();
            l122.Text = get_tekst(491);
            l122.ID = "lab40055";
            l122.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            l122.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "0px");
            panadmincontenttop.Controls.Add(l122);        
            add_breaks(panadmincontenttop, 2);
            // create_doublepanel is called three times on this form, with 204, 4 and 104, and the
            // same recordid each time. This call sits between the call-valid setting and the
            // open/close section.
            create_doublepanel(panadmincontenttop, 4, recordid);
            add_breaks(panadmincontenttop, 2);
            System.Web.UI.WebControls.Label l1 = new System.Web.UI.WebControls.Label();
            l1.Text = get_tekst(527);
            l1.ID = "lab50053";
            l1.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            l1.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "0px");
            panadmincontenttop.Controls.Add(l1);
            System.Web.UI.WebControls.DropDownList l2 = new System.Web.UI.WebControls.DropDownList();
            l2.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            l2.ID = "openclosemode";
            System.Web.UI.WebControls.ListItem l21 = new System.Web.UI.WebControls.ListItem();
            l21.Text = get_tekst(478);
            l21.Value = "0";
            l2.Items.Add(l21);
            System.Web.UI.WebControls.ListItem l22 = new System.Web.UI.WebControls.ListItem();
            l22.Text = get_tekst(479);
            l22.Value = "1";
            l2.Items.Add(l22);
            // Unlike most lists, the selection is set in both modes straight from openclosemode.
            // That local is false in create mode, so "0" is selected. The browser calls chg_opcl
            // on each change.
            l2.SelectedValue = (openclosemode) ? "1" : "0";
            l2.Attributes.Add("onchange", string.Format("return chg_opcl();"));
            panadmincontenttop.Controls.Add(l2);
            add_breaks(panadmincontenttop, 1);

            // Two sibling divs switch on openclosemode. nonopclsecdiv holds the single welcome
            // list and is shown when the mode is off. opclsecdiv holds the seven day rows, the
            // opened and closed lists and the closed forward number, and is shown when the mode is
            // on. One starts with class inlineblock and the other with unseen.
            System.Web.UI.WebControls.Literal l21f = new System.Web.UI.WebControls.Literal();
            if (openclosemode)
            {
                l21f.Text = "<div id=\"nonopclsecdiv\" class=\"unseen\">";
            }
            else
            {
                l21f.Text = "<div id=\"nonopclsecdiv\" class=\"inlineblock\">";
            }
            panadmincontenttop.Controls.Add(l21f);

            add_breaks(panadmincontenttop, 1);
            System.Web.UI.WebControls.Label l182 = new System.Web.UI.WebControls.Label();
            l182.Text = get_tekst(555);
            l182.ID = "lab3300531";
            l182.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(l182);
            System.Web.UI.WebControls.DropDownList l13 = new System.Web.UI.WebControls.DropDownList();
            l13.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            l13.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "5px");
            fill_drop_with_holdmusic(l13, welcome_VF_opened, false, 3);
            l13.ID = string.Format("welcomeannouncement");
            // In edit mode this welcome list selects the stored welcome_VF_opened, the same value
            // used by welcomeopenedannouncement inside opclsecdiv.
            if (recordid > 0) l13.SelectedValue = welcome_VF_opened;
            panadmincontenttop.Controls.Add(l13);
            System.Web.UI.WebControls.Literal l14 = new System.Web.UI.WebControls.Literal();
            l14.Text = "</div>";
            panadmincontenttop.Controls.Add(l14);
            System.Web.UI.WebControls.Literal l23f = new System.Web.UI.WebControls.Literal();
            if (!openclosemode)
            {
                l23f.Text = "<div id=\"opclsecdiv\" class=\"unseen\">";
            }
            else
            {
                l23f.Text = "<div id=\"opclsecdiv\" class=\"inlineblock\">";
            }
            panadmincontenttop.Controls.Add(l23f);
            add_breaks(panadmincontenttop, 1);
            // create_opening_dow receives the day number (1 for Monday through 7 for Sunday),
            // followed by that day's six values in the order they were declared and read.
            create_opening_dow(panadmincontenttop, 1, allowusersopenclosemon, monopentime, monclosetime, allowusersopenclosemon_mandatory,
                monopenminutes, monclosedminutes);
            add_breaks(panadmincontenttop, 1);
            create_opening_dow(panadmincontenttop, 2, allowusersopenclosetue, tueopentime, tueclosetime, allowusersopenclosetue_mandatory,
                tueopenminutes, tueclosedminutes);
            add_breaks(panadmincontenttop, 1);
            create_opening_dow(panadmincontenttop, 3, allowusersopenclosewed, wedopentime, wedclosetime, allowusersopenclosewed_mandatory,
                wedopenminutes, wedclosedminutes);
            add_breaks(panadmincontenttop, 1);
            create_opening_dow(panadmincontenttop, 4, allowusersopenclosethu, thuopentime, thuclosetime, allowusersopenclosethu_mandatory,
                thuopenminutes, thuclosedminutes);
            add_breaks(panadmincontenttop, 1);
            create_opening_dow(panadmincontenttop, 5, allowusersopenclosefri, friopentime, friclosetime, allowusersopenclosefri_mandatory,
                friopenminutes, friclosedminutes);
            add_breaks(panadmincontenttop, 1);
            create_opening_dow(panadmincontenttop, 6, allowusersopenclosesat, satopentime, satclosetime, allowusersopenclosesat_mandatory,
                satopenminutes, satclosedminutes);
            add_breaks(panadmincontenttop, 1);
            create_opening_dow(panadmincontenttop, 7, allowusersopenclosesun, sunopentime, sunclosetime, allowusersopenclosesun_mandatory,
                sunopenminutes, sunclosedminutes);
           
            add_breaks(panadmincontenttop, 2);
            System.Web.UI.WebControls.Label l19 = new System.Web.UI.WebControls.Label();
            l19.Text = get_tekst(556);
            l19.ID = "lab33005311";
            l19.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(l19);
            System.Web.UI.WebControls.DropDownList l110 = new System.Web.UI.WebControls.DropDownList();
            l110.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            l110.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "5px");
            fill_drop_with_holdmusic(l110, welcome_VF_opened, false, 3);
            l110.ID = string.Format("welcomeopenedannouncement");
            // In edit mode this selects welcome_VF_opened, the same value the welcome list in
            // nonopclsecdiv shows, so both layouts start with the stored announcement.
            if (recordid > 0) l110.SelectedValue = welcome_VF_opened;
            panadmincontenttop.Controls.Add(l110);        
            add_breaks(panadmincontenttop, 2);
            System.Web.UI.WebControls.Label l112 = new System.Web.UI.WebControls.Label();
            l112.Text = get_tekst(557);
            l112.ID = "lab33005312";
            l112.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(l112);
            System.Web.UI.WebControls.DropDownList l113 = new System.Web.UI.WebControls.DropDownList();
            l113.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            l113.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "5px");
            fill_drop_with_holdmusic(l113, welcome_VF_opened, false, 3);
            l113.ID = string.Format("welcomeclosedannouncement");
            // This list is filled with the same call and arguments as the opened list above; then,
            // in edit mode, the stored welcome_VF_closed is selected.
            if (recordid > 0) l113.SelectedValue = welcome_VF_closed;
            panadmincontenttop.Controls.Add(l113);
            add_breaks(panadmincontenttop, 1);
            System.Web.UI.WebControls.Label l181 = new System.Web.UI.WebControls.Label();
            l181.Text = get_tekst(530);
            l181.ID = "lab1008";
            l181.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(l181);
            System.Web.UI.WebControls.TextBox l185 = new System.Web.UI.WebControls.TextBox();
            l185.ID = "forwardclosed";
            l185.Width = System.Web.UI.WebControls.Unit.Pixel(150);
            l185.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            // The closed forward box shows closed_number (column 60) only in edit mode.
            if (recordid > 0) l185.Text = closed_number;
            panadmincontenttop.Controls.Add(l185);

            // Closes opclsecdiv.
            System.Web.UI.WebControls.Literal lbottom = new System.Web.UI.WebControls.Literal();
            lbottom.Text = "</div>";
            panadmincontenttop.Controls.Add(lbottom);

            /*  KATEGORIZE  */
            add_breaks(panadmincontenttop, 2);
            // Without can_handle_overq, the whole categorize section, including the
            // create_doublepanel call with 104, is wrapped in a div styled display:none. The
            // matching conditional literal closes it after catsecdiv ends.
            if (!can_handle_overq)
            {
                System.Web.UI.WebControls.Literal lcatmain = new System.Web.UI.WebControls.Literal();
                lcatmain.Text = "<div id=\"enhancediv\" style=\"display:none;\">";
                panadmincontenttop.Controls.Add(lcatmain);
            }

            System.Web.UI.WebControls.Label l20 = new System.Web.UI.WebControls.Label();
            l20.Text = get_tekst(482);
            l20.ID = "lab40053";
            l20.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            l20.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "0px");
            // The label and list are hidden, not left out, when no active categories exist, so the
            // categorizemode control is still in the page.
            if (!categories_exist) { l20.Style.Add("display", "none"); }
            panadmincontenttop.Controls.Add(l20);
            System.Web.UI.WebControls.DropDownList l21d = new System.Web.UI.WebControls.DropDownList();
            l21d.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            l21d.ID = "categorizemode";
            System.Web.UI.WebControls.ListItem l211 = new System.Web.UI.WebControls.ListItem();
            l211.Text = get_tekst(478);
            l211.Value = "0";
            l21d.Items.Add(l211);
            System.Web.UI.WebControls.ListItem l221 = new System.Web.UI.WebControls.ListItem();
            l221.Text = get_tekst(479);
            l221.Value = "1";
            l21d.Items.Add(l221);
            if (recordid > 0) l21d.SelectedValue = Convert.ToString(categorizemode);
            // When can_handle_overq is false, this overrides the edit-mode selection with "0". The
            // catsecdiv class below is chosen from this final selection, not from the stored
            // column.
            if (!can_handle_overq) l21d.SelectedValue = "0";
            l21d.Attributes.Add("onchange", string.Format("return chg_cat();"));
            if (!categories_exist) { l21d.Style.Add("display", "none"); }
            panadmincontenttop.Controls.Add(l21d);

            // catsecdiv is shown when the effective categorize selection is 1 and hidden
            // otherwise. It contains the default-category choice, its catdefdiv, and the third
            // create_doublepanel call, and is closed by the literal after that call.
            System.Web.UI.WebControls.Literal lsubmain = new System.Web.UI.WebControls.Literal();
            if (l21d.SelectedValue == "0")
            {
                lsubmain.Text = "<div id=\"catsecdiv\" class=\"unseen\">";
            }
            else
            {
                lsubmain.Text = "<div id=\"catsecdiv\" class=\"inlineblock\">";
            }
            panadmincontenttop.Controls.Add(lsubmain);

            add_breaks(panadmincontenttop, 2);
            System.Web.UI.WebControls.Label l171 = new System.Web.UI.WebControls.Label();
            l171.Text = get_tekst(543);
            l171.ID = "lab70053";
            l171.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            l171.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "0px");
            panadmincontenttop.Controls.Add(l171);
            System.Web.UI.WebControls.DropDownList dc2 = new System.Web.UI.WebControls.DropDownList();
            dc2.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            dc2.ID = "defaultcategorizemode";
            System.Web.UI.WebControls.ListItem dc21 = new System.Web.UI.WebControls.ListItem();
            dc21.Text = get_tekst(478);
            dc21.Value = "0";
            dc2.Items.Add(dc21);
            System.Web.UI.WebControls.ListItem dc22 = new System.Web.UI.WebControls.ListItem();
            dc22.Text = get_tekst(479);
            dc22.Value = "1";
            dc2.Items.Add(dc22);
            // The default-category flag is selected as 1 when the stored defaultcategory is zero
            // or more; -1, the NULL default, keeps 0. A false can_handle_overq then forces 0.
            // Example: a stored defaultcategory of 3 selects 1 here and later the category item
            // whose value is 3.
            if (recordid > 0 && defaultcategory >= 0) dc2.SelectedValue = Convert.ToString(1);
            if (!can_handle_overq) dc2.SelectedValue = "0";
            dc2.Attributes.Add("onchange", string.Format("return chg_dcat();"));
            panadmincontenttop.Controls.Add(dc2);
            add_breaks(panadmincontenttop, 1);
            // catdefdiv follows the same rule, using the final selection of the default-category
            // flag, and holds the category list.
            System.Web.UI.WebControls.Literal lsubmain2 = new System.Web.UI.WebControls.Literal();
            if (dc2.SelectedValue == "0")
            {
                lsubmain2.Text = "<div id=\"catdefdiv\" class=\"unseen\">";
            }
            else
            {
                lsubmain2.Text = "<div id=\"catdefdiv\" class=\"inlineblock\">";
            }
            panadmincontenttop.Controls.Add(lsubmain2);
            add_breaks(panadmincontenttop, 1);
            System.Web.UI.WebControls.Label l1711 = new System.Web.UI.WebControls.Label();
            l1711.Text = get_tekst(545);
            l1711.ID = "lab70055";
            l1711.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            l1711.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "0px");
            panadmincontenttop.Controls.Add(l1711);
            System.Web.UI.WebControls.DropDownList dd2 = new System.Web.UI.WebControls.DropDownList();
            dd2.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            dd2.ID = "defaultcategories";
            fill_combo_with_categories(dd2);
            // fill_combo_with_categories runs before the stored defaultcategory is selected, so
            // the selection applies to the items that call added.
            if (recordid > 0 && defaultcategory >= 0) dd2.SelectedValue = Convert.ToString(defaultcategory);
            panadmincontenttop.Controls.Add(dd2);
            add_breaks(panadmincontenttop, 1);
            System.Web.UI.WebControls.Literal lsubmain3 = new System.Web.UI.WebControls.Literal();
            lsubmain3.Text = "</div>";
            panadmincontenttop.Controls.Add(lsubmain3);

            add_breaks(panadmincontenttop, 2);
            // The third create_doublepanel call, with 104, is placed inside catsecdiv.
            create_doublepanel(panadmincontenttop, 104, recordid);
            System.Web.UI.WebControls.Literal lsubmain5 = new System.Web.UI.WebControls.Literal();
            lsubmain5.Text = "</div>";
            panadmincontenttop.Controls.Add(lsubmain5);
            // Uses the same condition as the opening wrapper, so the tags stay paired in both
            // cases.
            if (!can_handle_overq)
            {
                System.Web.UI.WebControls.Literal lcatmain2 = new System.Web.UI.WebControls.Literal();
                lcatmain2.Text = "</div>";
                panadmincontenttop.Controls.Add(lcatmain2);
            }
            /*  KATEGORY END  */


            /* INDICES  */
            add_breaks(panadmincontenttop, 2);
            // For the indices section: when sb is not above zero, everything up to the matching
            // conditional closing literal sits in a div with class unseen. The controls are
            // rendered in either case.
            if (!(sb > 0))
            {
                System.Web.UI.WebControls.Literal htmlstring = new System.Web.UI.WebControls.Literal();
                htmlstring.Text = "<div class=\"unseen\">";
                panadmincontenttop.Controls.Add(htmlstring);
            }
            add_breaks(panadmincontenttop, 1);

            System.Web.UI.WebControls.Label l18 = new System.Web.UI.WebControls.Label();
            l18.Text = get_tekst(614);
            l18.ID = "lab1514A";
            l18.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(l18);
            System.Web.UI.WebControls.TextBox t18 = new System.Web.UI.WebControls.TextBox();
            t18.ID = "minwarningtime";
            t18.Width = System.Web.UI.WebControls.Unit.Pixel(textboxformwwith);
            t18.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginBottom, "0px");
            t18.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "32px");
            // The minimum warning time shows the stored warning_timeoutseconds in edit mode unless
            // it is -9999. Create mode and a stored -9999 both show 60.
            if (recordid > 0 && warning_timeoutseconds != -9999) t18.Text = Convert.ToString(warning_timeoutseconds);
            else t18.Text = "60";
            panadmincontenttop.Controls.Add(t18);

            add_breaks(panadmincontenttop, 2);
            // Each indices row has one editable value box followed by three disabled boxes with
            // green, orange and red borders. The editable box is filled only in edit mode with a
            // stored value other than -9999. A NULL column leaves the local at 0 and shows 0,
            // while a stored -9999 shows an empty box.
            System.Web.UI.WebControls.Label l11 = new System.Web.UI.WebControls.Label();
            l11.Text = get_tekst(378);
            l11.ID = "lab1514";
            l11.Width = System.Web.UI.WebControls.Unit.Pixel(labelformwidth);
            l11.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(l11);
            System.Web.UI.WebControls.TextBox t11 = new System.Web.UI.WebControls.TextBox();
            t11.ID = "waiting";
            t11.Width = System.Web.UI.WebControls.Unit.Pixel(textboxformwwith);
            t11.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginBottom, "0px");
            t11.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "32px");
            // Each editable box calls check_all_formulae on key-up with its row number: waiting 0,
            // agentsbusy 1, agav 2, avwa 3, sele 4, missed 5.
            t11.Attributes.Add("onkeyup", string.Format("return check_all_formulae(0);"));
            if (recordid > 0 && waiting_parameter != -9999) t11.Text = Convert.ToString(waiting_parameter);
            panadmincontenttop.Controls.Add(t11);
            // The three coloured boxes are disabled and get no text from the server here.
            System.Web.UI.WebControls.TextBox t11g = new System.Web.UI.WebControls.TextBox();
            t11g.ID = "waitinggr";
            t11g.Width = System.Web.UI.WebControls.Unit.Pixel(inputboxformwidth);
            t11g.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginBottom, "0px");
            t11g.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            t11g.BorderColor = System.Drawing.Color.Green;
            t11g.Enabled = false;
            panadmincontenttop.Controls.Add(t11g);
            System.Web.UI.WebControls.TextBox t11o = new System.Web.UI.WebControls.TextBox();
            t11o.ID = "waitingor";
            t11o.Width = System.Web.UI.WebControls.Unit.Pixel(inputboxformwidth);
            t11o.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginBottom, "0px");
            t11o.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            t11o.BorderColor = System.Drawing.Color.Orange;
            t11o.Enabled = false;
            panadmincontenttop.Controls.Add(t11o);
            System.Web.UI.WebControls.TextBox t11r = new System.Web.UI.WebControls.TextBox();
            t11r.ID = "waitingre";
            t11r.Width = System.Web.UI.WebControls.Unit.Pixel(inputboxformwidth);
            t11r.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginBottom, "0px");
            t11r.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            t11r.BorderColor = System.Drawing.Color.Red;
            t11r.Enabled = false;
            panadmincontenttop.Controls.Add(t11r);

            // The span formex holds the agents busy and agents available rows, formex21 the
            // average waiting time row, and formex22 the missed row. The waiting and service level
            // rows are outside these spans.
            System.Web.UI.WebControls.Literal tog = new System.Web.UI.WebControls.Literal();
            tog.Text = "<span id=\"formex\">";
            panadmincontenttop.Controls.Add(tog);

            System.Web.UI.WebControls.Label l12g = new System.Web.UI.WebControls.Label();
            l12g.Text = get_tekst(379);
            l12g.ID = "lab1515";
            l12g.Width = System.Web.UI.WebControls.Unit.Pixel(labelformwidth);
            l12g.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            l12g.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "60px");
            panadmincontenttop.Controls.Add(l12g);
            // No break separates the waiting row from this one. With its 60px left margin, agents
            // busy sits on the same line, after the waiting boxes.
            System.Web.UI.WebControls.TextBox t12g = new System.Web.UI.WebControls.TextBox();
            t12g.ID = "agentsbusy";
            t12g.Width = System.Web.UI.WebControls.Unit.Pixel(textboxformwwith);
            t12g.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginBottom, "0px");
            t12g.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "32px");
            if (recordid > 0 && agentsbusy_parameter != -9999) t12g.Text = Convert.ToString(agentsbusy_parameter);
            t12g.Attributes.Add("onkeyup", string.Format("return check_all_formulae(1);"));
            panadmincontenttop.Controls.Add(t12g);
            System.Web.UI.WebControls.TextBox t12gg = new System.Web.UI.WebControls.TextBox();
            t12gg.ID = "agentsbusygr";
            t12gg.Width = System.Web.UI.WebControls.Unit.Pixel(inputboxformwidth);
            t12gg.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginBottom, "0px");
            t12gg.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            t12gg.BorderColor = System.Drawing.Color.Green;
            t12gg.Enabled = false;
            panadmincontenttop.Controls.Add(t12gg);
            System.Web.UI.WebControls.TextBox t12go = new System.Web.UI.WebControls.TextBox();
            t12go.ID = "agentsbusyor";
            t12go.Width = System.Web.UI.WebControls.Unit.Pixel(inputboxformwidth);
            t12go.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginBottom, "0px");
            t12go.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            t12go.BorderColor = System.Drawing.Color.Orange;
            t12go.Enabled = false;
            panadmincontenttop.Controls.Add(t12go);
            System.Web.UI.WebControls.TextBox t12gr = new System.Web.UI.WebControls.TextBox();
            t12gr.ID = "agentsbusyre";
            t12gr.Width = System.Web.UI.WebControls.Unit.Pixel(inputboxformwidth);
            t12gr.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginBottom, "0px");
            t12gr.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            t12gr.BorderColor = System.Drawing.Color.Red;
            t12gr.Enabled = false;
            panadmincontenttop.Controls.Add(t12gr);

            // This break starts the second line: agents available on the left, then average
            // waiting time on the right, again joined by a 60px margin.
            add_breaks(panadmincontenttop, 1);
            System.Web.UI.WebControls.Label l13g = new System.Web.UI.WebControls.Label();
            l13g.Text = get_tekst(380);
            l13g.ID = "lab1516";
            l13g.Width = System.Web.UI.WebControls.Unit.Pixel(labelformwidth);
            l13g.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(l13g);
            System.Web.UI.WebControls.TextBox t13g = new System.Web.UI.WebControls.TextBox();
            t13g.ID = "agav";
            t13g.Width = System.Web.UI.WebControls.Unit.Pixel(textboxformwwith);
            t13g.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginBottom, "0px");
            t13g.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "32px");
            if (recordid > 0 && agentsavailable_parameter != -9999) t13g.Text = Convert.ToString(agentsavailable_parameter);
            t13g.Attributes.Add("onkeyup", string.Format("return check_all_formulae(2);"));
            panadmincontenttop.Controls.Add(t13g);
            System.Web.UI.WebControls.TextBox t13gg = new System.Web.UI.WebControls.TextBox();
            t13gg.ID = "agavgr";
            t13gg.Width = System.Web.UI.WebControls.Unit.Pixel(inputboxformwidth);
            t13gg.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginBottom, "0px");
            t13gg.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            t13gg.BorderColor = System.Drawing.Color.Green;
            t13gg.Enabled = false;
            panadmincontenttop.Controls.Add(t13gg);
            System.Web.UI.WebControls.TextBox t13go = new System.Web.UI.WebControls.TextBox();
            t13go.ID = "agavor";
            t13go.Width = System.Web.UI.WebControls.Unit.Pixel(inputboxformwidth);
            t13go.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginBottom, "0px");
            t13go.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            t13go.BorderColor = System.Drawing.Color.Orange;
            t13go.Enabled = false;
            panadmincontenttop.Controls.Add(t13go);
            System.Web.UI.WebControls.TextBox t13gr = new System.Web.UI.WebControls.TextBox();
            t13gr.ID = "agavre";
            t13gr.Width = System.Web.UI.WebControls.Unit.Pixel(inputboxformwidth);
            t13gr.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginBottom, "0px");
            t13gr.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            t13gr.BorderColor = System.Drawing.Color.Red;
            t13gr.Enabled = false;
            panadmincontenttop.Controls.Add(t13gr);

            System.Web.UI.WebControls.Literal tyg = new System.Web.UI.WebControls.Literal();
            tyg.Text = "</span>";
            panadmincontenttop.Controls.Add(tyg);
            System.Web.UI.WebControls.Literal tog21 = new System.Web.UI.WebControls.Literal();
            tog21.Text = "<span id=\"formex21\">";
            panadmincontenttop.Controls.Add(tog21);

            System.Web.UI.WebControls.Label l14l = new System.Web.UI.WebControls.Label();
            l14l.Text = get_tekst(381);
            l14l.ID = "lab1517";
            l14l.Width = System.Web.UI.WebControls.Unit.Pixel(labelformwidth);
            l14l.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            l14l.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "60px");
            panadmincontenttop.Controls.Add(l14l);
            System.Web.UI.WebControls.TextBox t14g = new System.Web.UI.WebControls.TextBox();
            t14g.ID = "avwa";
            t14g.Width = System.Web.UI.WebControls.Unit.Pixel(textboxformwwith);
            t14g.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginBottom, "0px");
            t14g.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "32px");
            if (recordid > 0 && avgwaitingtime_parameter != -9999) t14g.Text = Convert.ToString(avgwaitingtime_parameter);
            t14g.Attributes.Add("onkeyup", string.Format("return check_all_formulae(3);"));
            panadmincontenttop.Controls.Add(t14g);
            System.Web.UI.WebControls.TextBox t14gg = new System.Web.UI.WebControls.TextBox();
            t14gg.ID = "avwagr";
            t14gg.Width = System.Web.UI.WebControls.Unit.Pixel(inputboxformwidth);
            t14gg.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginBottom, "0px");
            t14gg.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            t14gg.BorderColor = System.Drawing.Color.Green;
            t14gg.Enabled = false;
            panadmincontenttop.Controls.Add(t14gg);
            System.Web.UI.WebControls.TextBox t14go = new System.Web.UI.WebControls.TextBox();
            t14go.ID = "avwaor";
            t14go.Width = System.Web.UI.WebControls.Unit.Pixel(inputboxformwidth);
            t14go.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginBottom, "0px");
            t14go.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            t14go.BorderColor = System.Drawing.Color.Orange;
            t14go.Enabled = false;
            panadmincontenttop.Controls.Add(t14go);
            System.Web.UI.WebControls.TextBox t14gr = new System.Web.UI.WebControls.TextBox();
            t14gr.ID = "avware";
            t14gr.Width = System.Web.UI.WebControls.Unit.Pixel(inputboxformwidth);
            t14gr.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginBottom, "0px");
            t14gr.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            t14gr.BorderColor = System.Drawing.Color.Red;
            t14gr.Enabled = false;
            panadmincontenttop.Controls.Add(t14gr);
            add_breaks(panadmincontenttop, 1);
            // The span closes after the break that ends the second line. The service level row
            // then starts the third line, paired with the missed row.
            System.Web.UI.WebControls.Literal tyg21 = new System.Web.UI.WebControls.Literal();
            tyg21.Text = "</span>";
            panadmincontenttop.Controls.Add(tyg21);
            System.Web.UI.WebControls.Label l15 = new System.Web.UI.WebControls.Label();
            l15.Text = get_tekst(382);
            l15.ID = "lab1518";
            l15.Width = System.Web.UI.WebControls.Unit.Pixel(labelformwidth);
            l15.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(l15);
            System.Web.UI.WebControls.TextBox t15g = new System.Web.UI.WebControls.TextBox();
            t15g.ID = "sele";
            t15g.Width = System.Web.UI.WebControls.Unit.Pixel(textboxformwwith);
            t15g.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginBottom, "0px");
            t15g.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "32px");
            if (recordid > 0 && servicelevel_parameter != -9999) t15g.Text = Convert.ToString(servicelevel_parameter);
            t15g.Attributes.Add("onkeyup", string.Format("return check_all_formulae(4);"));
            panadmincontenttop.Controls.Add(t15g);
            System.Web.UI.WebControls.TextBox t15gg = new System.Web.UI.WebControls.TextBox();
            t15gg.ID = "selegr";
            t15gg.Width = System.Web.UI.WebControls.Unit.Pixel(inputboxformwidth);
            t15gg.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginBottom, "0px");
            t15gg.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            t15gg.BorderColor = System.Drawing.Color.Green;
            t15gg.Enabled = false;
            panadmincontenttop.Controls.Add(t15gg);
            System.Web.UI.WebControls.TextBox t15go = new System.Web.UI.WebControls.TextBox();
            t15go.ID = "seleor";
            t15go.Width = System.Web.UI.WebControls.Unit.Pixel(inputboxformwidth);
            t15go.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginBottom, "0px");
            t15go.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            t15go.BorderColor = System.Drawing.Color.Orange;
            t15go.Enabled = false;
            panadmincontenttop.Controls.Add(t15go);
            System.Web.UI.WebControls.TextBox t15gr = new System.Web.UI.WebControls.TextBox();
            t15gr.ID = "selere";
            t15gr.Width = System.Web.UI.WebControls.Unit.Pixel(inputboxformwidth);
            t15gr.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginBottom, "0px");
            t15gr.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            t15gr.BorderColor = System.Drawing.Color.Red;
            t15gr.Enabled = false;
            panadmincontenttop.Controls.Add(t15gr);

            System.Web.UI.WebControls.Literal tyg22 = new System.Web.UI.WebControls.Literal();
            tyg22.Text = "<span id=\"formex22\">";
            panadmincontenttop.Controls.Add(tyg22);

            // The missed row is always inside a div with class unseen, whatever the value of sb.
            // It is rendered but never shown at first, and its value still follows the -9999 rule.
            System.Web.UI.WebControls.Literal tyg223 = new System.Web.UI.WebControls.Literal();
            tyg223.Text = "<div class=\"unseen\">";
            panadmincontenttop.Controls.Add(tyg223);

            System.Web.UI.WebControls.Label l16 = new System.Web.UI.WebControls.Label();
            l16.Text = get_tekst(383);
            l16.ID = "lab1519";
            l16.Width = System.Web.UI.WebControls.Unit.Pixel(labelformwidth);
            l16.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
            l16.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "60px");
            panadmincontenttop.Controls.Add(l16);
            System.Web.UI.WebControls.TextBox t16g = new System.Web.UI.WebControls.TextBox();
            t16g.ID = "missed";
            t16g.Width = System.Web.UI.WebControls.Unit.Pixel(textboxformwwith);
            t16g.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginBottom, "0px");
            t16g.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "32px");
            if (recordid > 0 && missed_parameter != -9999) t16g.Text = Convert.ToString(missed_parameter);
            t16g.Attributes.Add("onkeyup", string.Format("return check_all_formulae(5);"));
            panadmincontenttop.Controls.Add(t16g);
            System.Web.UI.WebControls.TextBox t16gg = new System.Web.UI.WebControls.TextBox();
            t16gg.ID = "missedgr";
            t16gg.Width = System.Web.UI.WebControls.Unit.Pixel(inputboxformwidth);
            t16gg.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginBottom, "0px");
            t16gg.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            t16gg.BorderColor = System.Drawing.Color.Green;
            t16gg.Enabled = false;
            panadmincontenttop.Controls.Add(t16gg);
            System.Web.UI.WebControls.TextBox t16go = new System.Web.UI.WebControls.TextBox();
            t16go.ID = "missedor";
            t16go.Width = System.Web.UI.WebControls.Unit.Pixel(inputboxformwidth);
            t16go.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginBottom, "0px");
            t16go.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            t16go.BorderColor = System.Drawing.Color.Orange;
            t16go.Enabled = false;
            panadmincontenttop.Controls.Add(t16go);
            System.Web.UI.WebControls.TextBox t16gr = new System.Web.UI.WebControls.TextBox();
            t16gr.ID = "missedre";
            t16gr.Width = System.Web.UI.WebControls.Unit.Pixel(inputboxformwidth);
            t16gr.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginBottom, "0px");
            t16gr.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5px");
            t16gr.BorderColor = System.Drawing.Color.Red;
            t16gr.Enabled = false;
            panadmincontenttop.Controls.Add(t16gr);

            System.Web.UI.WebControls.Literal tyg237 = new System.Web.UI.WebControls.Literal();
            tyg237.Text = "</div>";
            panadmincontenttop.Controls.Add(tyg237);

            add_breaks(panadmincontenttop, 1);

            System.Web.UI.WebControls.Literal tyg218 = new System.Web.UI.WebControls.Literal();
            tyg218.Text = "</span>";
            panadmincontenttop.Controls.Add(tyg218);

            // Closes the unseen wrapper opened for an sb that is not above zero. Both checks use
            // the same condition, so the tags stay paired.
            if (!(sb > 0))
            {
                System.Web.UI.WebControls.Literal htmlstring2 = new System.Web.UI.WebControls.Literal();
                htmlstring2.Text = "</div>";
                panadmincontenttop.Controls.Add(htmlstring2);
            }
            /* INDICES END   */
            add_breaks(panadmincontenttop, 3);

            // These startup scripts run in the browser after the page loads: chg_strat with 0,
            // check_queue_formulae, and chg_ann. Each registration has its own type and key, so
            // none replaces another; a second registration with the same type and key would be
            // ignored.
            System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, typeof(int), "call_strategy",
           "chg_strat(0);", true);

            System.String csname24 = string.Format("check_queue_formulae();");
            System.Web.UI.ScriptManager.RegisterStartupScript(Page, typeof(ulong), "formulae_queue_calc", csname24, true);
            System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, typeof(uint), "every", "chg_ann();", true);
        }
        catch (Exception eq)
        {
            // Any failure in the reads or the build ends up here. Only the message is logged,
            // nothing is rethrown, and the controls already added stay in the panel.
            VGglobal.global_log_to_file("admin", string.Format("Error in edit queue : {0}", eq.Message), 672, 0);
        }
    }
}
