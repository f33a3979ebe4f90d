/*
 * Brings a status group, held in the configuration service reached through SWConfigDataClientLib,
 * into line with the active users in the svg_ta_ tables, then sets per-user call delivery flags on
 * the parallel groups of call-strategy-5 queues. The method picks the users to collect from the
 * wallboardtrace setting or from newwallboardsetting, and registers a queuewaitingusers row for
 * any user that lacks one. It makes sure the VisualGroups_Status group and its signal relation
 * exist, adds missing users to that group, and copies their initial status from the phone book.
 * When queuenameid and callstrategy name a parallel queue, or when userid is set, stored status
 * and login state decide whether each user's group call delivery is blocked or allowed. One SQL
 * connection serves every step, and Exceptionno records the step reached so the error logs show
 * it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using SWConfigDataClientLib;
using SWConfigDataClientLib.Proxies.Groups;

public partial class VGglobal
{
    //----------------------------------------------------------------------------------------------------------------------------------------------------
    public static void check_groupmembers_VisualGroups_Status(string callingmodule, bool fromwallboardsettings, int newwallboardsetting, int queuenameid, int callstrategy, int ignore_away, Int32 userid)
    {
        // The format string puts the literal text "newwallboardsetting" and its value into the log
        // only when fromwallboardsettings is true. Otherwise both slots are empty strings.
        global_log_to_file(callingmodule, string.Format("check_groupmembers_VisualGroups_Status fromwallboardsettings {0} {1} {2} queuenameid {3} callstrategy {4} ignore_away {5}",
            fromwallboardsettings, fromwallboardsettings ? "newwallboardsetting" : "", fromwallboardsettings? newwallboardsetting.ToString() : "", queuenameid, callstrategy, ignore_away),
            15500, 3);
        // The "admin" connection string is used for every query and stored procedure call below,
        // through the single connection opened further down.
        string connectionString = VGglobal.get_registry_generalconnectionstring("admin");
        string sqlStatement;
        // num1 holds the wallboardtrace value. When it is greater than zero, the user query below
        // covers members of every active queue; at zero or below, it covers only members of active
        // call-strategy-5 queues.
        int num1 = 0;
        int Result;
        // MyArray001 collects the users read from the database. MyArray002 holds the users already
        // in the status group, MyArray003 the users newly added to it, and MyArray004 the members
        // of one parallel queue together with their stored status.
        List<VGglobal.VGUSERST> MyArray001 = new List<VGglobal.VGUSERST>();
        List<VGglobal.SWUSERST> MyArray002 = new List<VGglobal.SWUSERST>();
        List<VGglobal.CHECKUSERS> MyArray003 = new List<VGglobal.CHECKUSERS>();
        List<VGglobal.CHECKUSERS> MyArray004 = new List<VGglobal.CHECKUSERS>();
        string sSwyxusername = string.Empty, sSwyxuserpwd = string.Empty;
        int VG_Status_userid = 0;
        // The name of the status group that is looked up or created. The same variable is later
        // reassigned to "VisualGroups parallel {queuenameid}" names when the parallel groups are
        // handled.
        string myswyxadmin = "VisualGroups_Status";   // "Visual Groups status";
        Boolean pFound;
        // -1 means the status group has not been found yet. A real GroupID replaces it after the
        // admin view is searched or the name filter runs.
        int iGroupID = -1;
        bool Ok = true;
        string sStatusUsername = string.Empty; string sStatusUserpwd = string.Empty;
        // Exceptionno is bumped before each risky step and printed by the catch blocks. A logged
        // error therefore shows how far the method got, for example 1050 around group creation or
        // 3400 while reading the combined status.
        int Exceptionno = 1000;
        try
        {
            Int32 swyxuserid, wc_userid, waiting_cnt;
            Boolean waitingrec;
            SqlConnection sqlConnection = new SqlConnection(connectionString);
            // The using block disposes the connection on every exit path, including the early
            // return when wallboardtrace is missing and any exception caught by the outer handler.
            using (sqlConnection)
            {
                sqlConnection.Open();
                // A call from the wallboard settings passes the new value directly, which skips
                // the database lookup of wallboardtrace.
                if (!fromwallboardsettings)
                {   // Check if wallboardtrace is set
                    sqlStatement = "select count(*) from svg_ta_globalsettings where settingname = 'wallboardtrace'";
                    using (SqlCommand MyCommand = new SqlCommand(sqlStatement, sqlConnection))
                    {
                        MyCommand.CommandType = CommandType.Text;
                        // ExecuteScalar returns the row count. Only exactly one wallboardtrace row
                        // lets the method go on; zero rows or duplicate rows lead to the early
                        // return in the else branch.
                        Result = Convert.ToInt32(MyCommand.ExecuteScalar());
                    }
                    if (Result == 1)
                    {
                        sqlStatement = "select isnull(settingvalue, '0') from svg_ta_globalsettings where settingname = 'wallboardtrace'";
                        using (SqlCommand MyCommand = new SqlCommand(sqlStatement, sqlConnection))
                        {
                            MyCommand.CommandType = CommandType.Text;
                            // isnull turns a NULL setting into '0'. A value that Convert.ToInt32
                            // cannot turn into an integer throws, and the exception is logged by
                            // the outermost catch with Exceptionno still at 1000.
                            num1 = Convert.ToInt32(MyCommand.ExecuteScalar());
                        }
                    }
                    else
                    {
                        global_log_to_file(callingmodule, string.Format("Returning without checking (by purpose)"), 15501, 4);
                        // Nothing else runs on this path: no users are collected, no groups are
                        // touched and no status is updated. The lists are not cleared, because
                        // none have been filled yet.
                        return;
                    }
                }
                else
                {
                    num1 = newwallboardsetting;
                }
                if (num1 > 0)   // voor alle users//  
                {   // take all active users assigned to active queuenames and take all users logged in
                    // The query takes active users who belong to any active queue, plus active
                    // users whose waiting record has ucloginstatus above zero. The third column
                    // counts each user's waiting records so the loop can tell whether one must be
                    // created. Rows are ordered by swyxuserid.
                    sqlStatement = "select userid, swyxuserid, " +
                            "(select count(*) from svg_ta_queuewaitingusers where svg_ta_queuewaitingusers.userid = svg_ta_users.userid), name , " +
                            "(select count(*) from svg_ta_queuemembers  inner join svg_ta_queuenames on svg_ta_queuemembers.queuenameid = svg_ta_queuenames.queuenameid where svg_ta_queuemembers.userid = svg_ta_users.userid and callstrategy = 5 and active = 1)" +
                           " from svg_ta_users " +
                           " where " +
                        // Access is also granted to logged in users that are not members of a queue
                           " svg_ta_users.active = 1 and " +
                           "((svg_ta_users.userid in (select userid from svg_ta_queuemembers inner join svg_ta_queuenames on svg_ta_queuemembers.queuenameid = svg_ta_queuenames.queuenameid where active = 1)) " +
                           "or ((svg_ta_users.userid in (select userid from svg_ta_queuewaitingusers where ucloginstatus > 0)))) " +
                           "order by swyxuserid ASC";
                }
                else
                {   // voor users die in queue zitten is de call strategy access bepaald
                    // This query differs from the one above only in the membership subquery, which
                    // also requires callstrategy = 5. Users in other queues are collected only if
                    // their waiting record shows ucloginstatus above zero.
                    sqlStatement = "select userid, swyxuserid, " +
                            "(select count(*) from svg_ta_queuewaitingusers where svg_ta_queuewaitingusers.userid = svg_ta_users.userid), name, " +
                            "(select count(*) from svg_ta_queuemembers  inner join svg_ta_queuenames on svg_ta_queuemembers.queuenameid = svg_ta_queuenames.queuenameid where svg_ta_queuemembers.userid = svg_ta_users.userid and callstrategy = 5 and active = 1)" +
                           " from svg_ta_users " +
                           " where " +
                        // Access is also granted to logged in users that are not members of a queue
                           " svg_ta_users.active = 1 and " +
                           "((svg_ta_users.userid in (select userid from svg_ta_queuemembers inner join svg_ta_queuenames on svg_ta_queuemembers.queuenameid = svg_ta_queuenames.queuenameid where active = 1 and callstrategy = 5 )) " +
                           "or ((svg_ta_users.userid in (select userid from svg_ta_queuewaitingusers where ucloginstatus > 0)))) " +
                           "order by swyxuserid ASC";
                }
                Exceptionno = 1010;
                global_log_to_file(callingmodule, sqlStatement, 15502, 3); // for wallboard only login_status evaluation
                using (SqlCommand MyUserCommand = new SqlCommand(sqlStatement, sqlConnection))
                {
                    Exceptionno = 1011;
                    // The reader is closed by hand before the stored procedure calls below reuse
                    // sqlConnection. Unless the connection string enables multiple active result
                    // sets, a connection allows only one open reader at a time.
                    SqlDataReader MyUserReader = MyUserCommand.ExecuteReader();
                    if (MyUserReader.Read())
                    {
                        do
                        {
                            // Each value is reset to its default for every row, so a NULL column
                            // gives 0, false or an empty name and never a value left over from the
                            // previous row.
                            swyxuserid = 0; wc_userid = 0; waitingrec = false; waiting_cnt = 0;
                            string myname = string.Empty;
                            if (!MyUserReader.IsDBNull(0)) { wc_userid = MyUserReader.GetInt32(0); }
                            if (!MyUserReader.IsDBNull(1)) { swyxuserid = MyUserReader.GetInt32(1); }
                            // Any count above zero means the user already has a
                            // svg_ta_queuewaitingusers row; waitingrec decides whether
                            // svg_sp_registerlogin is called below.
                            if (!MyUserReader.IsDBNull(2)) { waiting_cnt = MyUserReader.GetInt32(2); if (waiting_cnt > 0) { waitingrec = true; } }
                            if (!MyUserReader.IsDBNull(3)) { myname = MyUserReader.GetString(3); }
                            global_log_to_file(callingmodule, string.Format("userid {0} swyxuserid {1} queuewaitingcount {2} boolean {3} ", wc_userid, swyxuserid, waiting_cnt, waitingrec), 15503, 3);
                            VGglobal.VGUSERST VGMyUser = new VGglobal.VGUSERST();
                            VGMyUser.userid = wc_userid;
                            VGMyUser.swyxuserid = swyxuserid;
                            VGMyUser.waitingrec = waitingrec;
                            VGMyUser.name = myname;
                            // Users are kept in swyxuserid order, as the query returns them. The
                            // later membership checks do not rely on that order, because they
                            // search the list linearly.
                            MyArray001.Add(VGMyUser);
                        } while (MyUserReader.Read()); // repeat until satisfied 
                    }
                    MyUserReader.Close();
                    Exceptionno = 1020;
                    // toevoegen van benodigde records in qawaitingrecords
                    for (int VGX001 = 0; VGX001 < MyArray001.Count; VGX001++)
                    {
                        // Only users without a waiting record are registered. Running this again
                        // for the same user therefore makes no second call once the record exists
                        // and is counted by the query.
                        if (!MyArray001[VGX001].waitingrec)
                        {   // create waitingrecord
                            global_log_to_file(callingmodule, string.Format("check_groupmembers_VisualGroups_Status creating svg_ta_queuewaitingusers record for userid {0} and name {1} ",
                                MyArray001[VGX001].userid, MyArray001[VGX001].name), 15500, 3);
                            // svg_sp_registerlogin receives the user id and name with the fixed
                            // values "administrator" and 3 for @ipaddress and @loginorigin. Each
                            // parameter is typed and sized explicitly after AddWithValue, so the
                            // type inferred from the .NET value is replaced.
                            using (SqlCommand MyCommand = new SqlCommand("svg_sp_registerlogin", sqlConnection))
                            {
                                MyCommand.CommandType = CommandType.StoredProcedure;
                                MyCommand.Parameters.AddWithValue("@userid", MyArray001[VGX001].userid);
                                MyCommand.Parameters[0].SqlDbType = SqlDbType.Int;
                                MyCommand.Parameters[0].Direction = ParameterDirection.Input;
                                MyCommand.Parameters.AddWithValue("@swyxusername", MyArray001[VGX001].name);
                                MyCommand.Parameters[1].SqlDbType = SqlDbType.VarChar;
                                MyCommand.Parameters[1].Size = 50;
                                MyCommand.Parameters[1].Direction = ParameterDirection.Input;
                                MyCommand.Parameters.AddWithValue("@ipaddress", "administrator");
                                MyCommand.Parameters[2].SqlDbType = SqlDbType.VarChar;
                                MyCommand.Parameters[2].Size = 50;
                                MyCommand.Parameters[2].Direction = ParameterDirection.Input;
                                MyCommand.Parameters.AddWithValue("@loginorigin", 3);
                                MyCommand.Parameters[3].SqlDbType = SqlDbType.Int;
                                MyCommand.Parameters[3].Direction = ParameterDirection.Input;
                                MyCommand.ExecuteNonQuery();
                            }
                        }
                    }
                    // now we have added all records, we can use AddUserxx method where status is determined
                    // get swyx access
                    Exceptionno = 1030;
                    // Everything that touches the configuration service sits inside this try. A
                    // failure at any step is logged with the Exceptionno and last SQL statement,
                    // and the steps after it are skipped, but the collected lists are still
                    // cleared afterwards.
                    try
                    {
                        // get_swyxuserinfo fills VG_Status_userid, sStatusUsername and
                        // sStatusUserpwd by reference. Only when it returns false is a new status
                        // user created through a token-authenticated LibManager.
                        if (!get_swyxuserinfo(callingmodule, ref VG_Status_userid, ref sStatusUsername, ref sStatusUserpwd, false))
                        {   // create VG_Status_user with config rights to query tam
                            using (LibManager myMng = new LibManager())
                            {
                                myMng.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.JsonWebToken;
                                myMng.EncodedJasonWebToken = VGglobal.get_accesstoken(callingmodule, (SqlConnection)null);
                                myMng.WSBaseUrl = VGglobal.get_registry_swyxadmin(callingmodule);
                                // VG_Status_userid is passed by reference, so the id set by
                                // create_swyxuser_and_swyxpassword_choice is the one used later
                                // when the signal relation is looked up and added.
                                if (!VGglobal.create_swyxuser_and_swyxpassword_choice("admin", myMng, ref VG_Status_userid, sSwyxusername, sSwyxuserpwd, false, 45)) // 45 = config and ucsstatus
                                {
                                    global_log_to_file(callingmodule, string.Format("Error creating VG_Status_user"), 133, 0);
                                    Ok = false;
                                }
                            }
                        }
                        // When the status user could not be created, Ok stays false. The group
                        // sync, the phone book status copy and both call delivery passes are then
                        // all skipped.
                        if (Ok)
                        {
                            Exceptionno = 1040;

                            // This LibManager authenticates with a JSON Web Token from
                            // get_accesstoken and the base URL from the registry. It serves the
                            // admin facade lookups and the group enumeration for the status group.
                            using (SWConfigDataClientLib.LibManager MyMngLibrary = new SWConfigDataClientLib.LibManager())
                            {
                                MyMngLibrary.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.JsonWebToken;
                                MyMngLibrary.EncodedJasonWebToken = VGglobal.get_accesstoken(callingmodule, (SqlConnection)null);
                                MyMngLibrary.WSBaseUrl = VGglobal.get_registry_swyxadmin(callingmodule);
                                SWConfigDataClientLib.Proxies.Admin.AdminFacade MyAdminFacade = MyMngLibrary.GetAdminFacade();
                                // The name comparison ignores case, and the loop stops at the
                                // first match. If no group matches, iGroupID stays -1.
                                foreach (SWConfigDataClientLib.Proxies.Admin.GroupAdminView1Entry Ged1 in MyAdminFacade.GetGroupAdminView1())
                                {
                                    if (string.Compare(Ged1.Name, myswyxadmin, true) == 0)
                                    {
                                        iGroupID = Ged1.GroupID; break;
                                    }
                                }
                                // The same GroupEnum is used to add a missing group and then to
                                // filter by name, so a group created here is found by
                                // ExecuteNameFilter in the next step.
                                SWConfigDataClientLib.Proxies.Groups.GroupEnum Genum = MyMngLibrary.GetGroupEnum();
                                Exceptionno = 1050;
                                if (iGroupID == -1)
                                {
                                    // SetDefaultValues prepares the new entry before its name and
                                    // comment are set. Genum.Update commits the addition before
                                    // the name filter reloads the collection.
                                    SWConfigDataClientLib.Proxies.Groups.GroupEntry supgroup = new SWConfigDataClientLib.Proxies.Groups.GroupEntry();
                                    supgroup.SetDefaultValues();
                                    supgroup.Name = myswyxadmin;
                                    supgroup.Comment = "Group used for signalling status to VisualGroups, please don't remove";
                                    Genum.PrimaryCollection.Add(supgroup);
                                    Genum.Update();
                                    global_log_to_file(callingmodule, string.Format("check_groupmembers_VisualGroups_Status Group  {0} added", myswyxadmin), 155, 3);
                                }
                                // add relation from VisualGroups_status to group VisualGroups_status 
                                Genum.ExecuteNameFilter(myswyxadmin);

                                foreach (SWConfigDataClientLib.Proxies.Groups.GroupEntry VGGE in Genum.PrimaryCollection)
                                {   
                                    iGroupID = VGGE.GroupID;

                                    // changes for 2.30 and 2.70
                                    SWConfigDataClientLib.Proxies.Admin.SignalRelationPrimaryCollection srpc = MyAdminFacade.GetAllSignalRelations();
                                    global_log_to_file(callingmodule, string.Format("check_groupmembers_VisualGroups_Status Analysing  signal relation of groupid {0}, number of relations {1}...", iGroupID, srpc.Count), 155, 3);
                                    pFound = false;
                                    if (srpc.Count > 0)
                                    {
                                        for (int i = 0; i < srpc.Count; i++)
                                        {
                                            if (!srpc[i].IsGroupIdNull && !srpc[i].IsSignalToUserIdNull && !srpc[i].IsTypeNull && srpc[i].Type == SWConfigDataClientLib.Proxies.Admin.SignalType.Group)
                                            {
                                                if (srpc[i].SignalToUserId == VG_Status_userid && srpc[i].GroupId == iGroupID)
                                                    pFound = true;
                                            }
                                        }
                                    }
                                    // A missing relation is created with the group id, the Group
                                    // type and the status user. If AddSignalRelation throws, the
                                    // error is logged and the membership steps still run for this
                                    // group.
                                    if (!pFound)
                                    {
                                        try
                                        {
                                            global_log_to_file(callingmodule, string.Format("check_groupmembers_VisualGroups_Status Adding signal relation to groupid {0} groupname {1}", iGroupID, myswyxadmin), 155, 3);
                                            SWConfigDataClientLib.Proxies.Admin.SignalRelationEntry sre = new SWConfigDataClientLib.Proxies.Admin.SignalRelationEntry();
                                            sre.SetDefaultValues();
                                            Exceptionno = 800;
                                            Exceptionno = 900;
                                            sre.GroupId = iGroupID;
                                            sre.Type = SWConfigDataClientLib.Proxies.Admin.SignalType.Group;
                                            sre.SignalToUserId = VG_Status_userid;
                                            Exceptionno = 888;
                                            MyAdminFacade.AddSignalRelation(sre);                                  
                                        }
                                        catch (Exception ex)
                                        {
                                            global_log_to_file(callingmodule, string.Format("check_groupmembers_VisualGroups_Status Error ({1}) in add_swyxuserid_to_VisualGroups_Status_and_login add signal relation, swyx part {0}", ex.Message, Exceptionno), 5433, 0);
                                        }
                                    }
                                    Exceptionno = 1060;
                                    int cnt = VGGE.MembershipEntryCollection.Count; Exceptionno = 1080;
                                    // The membership list is walked from the end. A member whose
                                    // UserID matches the swyxuserid of a collected user is
                                    // recorded in MyArray002; every other member is left
                                    // untouched, as the else branch explains.
                                    for (int i = cnt - 1; i >= 0; i--)
                                    {
                                        Exceptionno = 1081;
                                        SWConfigDataClientLib.Proxies.Groups.MembershipEntry met = VGGE.MembershipEntryCollection[i];
                                        Exceptionno = 1082;
                                        pFound = false;
                                        for (int j = 0; j < MyArray001.Count; j++)
                                        {
                                            Exceptionno = 1083;
                                            // The match uses swyxuserid, not the svg_ta_users
                                            // userid. A collected user whose swyxuserid column was
                                            // NULL has 0 here and matches only a member with
                                            // UserID 0.
                                            if (MyArray001[j].swyxuserid == met.UserID)
                                            {
                                                Exceptionno = 1084;
                                                pFound = true; break;
                                            }
                                            Exceptionno = 1085;
                                        }
                                        if (pFound)
                                        {
                                            Exceptionno = 1086;
                                            global_log_to_file(callingmodule, string.Format("check_groupmembers_VisualGroups_Status Found and not removing: {0}", met.UserID), 34779, 3);
                                            VGglobal.SWUSERST SWMyUser = new VGglobal.SWUSERST();
                                            SWMyUser.swyxuserid = met.UserID;
                                            MyArray002.Add(SWMyUser);
                                        }
                                        else
                                        {
                                            Exceptionno = 1087;
                                            // users are not removed as they may have explicit call delivery state.  The qawaitingusers table will prevent from deliveries
                                        }
                                        Exceptionno = 1088;
                                    }
                                    Exceptionno = 1090;
                                    // Every collected user whose swyxuserid is not yet in
                                    // MyArray002 is queued in MyArray003 for the status copy and
                                    // added to the group. Example: collected swyxuserids 10, 11
                                    // and 12 with group members 10 and 12 gives one addition, 11.
                                    for (int i = 0; i < MyArray001.Count; i++)
                                    {  // if VG user is not a swyx user, we add it to wallboardstatus 
                                        pFound = false;
                                        for (int j = 0; j < MyArray002.Count; j++)
                                        {
                                            if (MyArray002[j].swyxuserid == MyArray001[i].swyxuserid) { pFound = true; break; }
                                        }
                                        if (!pFound)
                                        {
                                            VGglobal.CHECKUSERS chk = new VGglobal.CHECKUSERS();
                                            chk.swyxuserid = MyArray001[i].swyxuserid;
                                            chk.userid = MyArray001[i].userid;
                                            // A value of -1 fills each status field of the new
                                            // entry. Only swyxuserid and userid of MyArray003
                                            // entries are read later, by the phone book lookup.
                                            chk.ucstatus = -1;
                                            chk.persistentucstatus = -1;
                                            chk.vglogin = -1;
                                            // The entry is queued before the membership add is
                                            // attempted. A user whose add fails below still has
                                            // their phone book status copied.
                                            MyArray003.Add(chk);
                                            try
                                            {
                                                MembershipEntry me = new MembershipEntry();
                                                me.SetDefaultValues();
                                                me.GroupID = iGroupID;
                                                me.UserID = MyArray001[i].swyxuserid;
                                                me.Position = 1;
                                                VGGE.MembershipEntryCollection.Add(me);
                                                global_log_to_file(callingmodule, string.Format("ge.MembershipEntryCollection.Add groupid {0} swyxuserid {1}", iGroupID, MyArray001[i].swyxuserid), 55555, 3);
                                                // Every addition is committed on its own through
                                                // VGGE.Update(true) and Genum.Update. A failure for
                                                // one user is logged under the current Exceptionno,
                                                // and the users before it stay added.
                                                VGGE.Update(true);
                                                Genum.Update();
                                            }
                                            catch (Exception MyException)
                                            {
                                                global_log_to_file(callingmodule, string.Format("Error ({1}) in check_groupmembers_VisualGroups_Status (adding userid {2}) {0}", MyException.Message, Exceptionno, 
                                                    MyArray001[i].swyxuserid), 233, 3);
                                            }
                                            global_log_to_file(callingmodule, string.Format("check_groupmembers_VisualGroups_Status Adding : userid {0} swyxuserid {1} name {2}",
                                                MyArray001[i].userid, MyArray001[i].swyxuserid, MyArray001[i].name), 34781, 3);
                                        }
                                    }
                                }
                            }
                            global_log_to_file(callingmodule, string.Format("Going to check the teamstatusupdate for : {0}", MyArray003.Count), 3498, 3);
                            // The phone book pass runs only when at least one user was newly added
                            // to the status group; otherwise the configuration service is not
                            // contacted for status.
                            if (MyArray003.Count > 0)
                            {
                                int ldVG_Status_userid = -1;
                                string ldsSwyxusername = string.Empty, ldsSwyxuserpwd = string.Empty;
                                // These credentials come from get_swyxuserinfo with the "report"
                                // key. They are used for username and password authentication
                                // rather than the token used above. If that lookup fails, the
                                // status copy is skipped silently.
                                if (get_swyxuserinfo("report", ref ldVG_Status_userid, ref ldsSwyxusername, ref ldsSwyxuserpwd, false))
                                {
                                    global_log_to_file(callingmodule, string.Format("check_groupmembers_VisualGroups_Status checkstatus with user {0}", sSwyxusername), 5601, 3);
                                    int index;
                                    using (SWConfigDataClientLib.LibManager myMng = new SWConfigDataClientLib.LibManager())
                                    {
                                        myMng.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.Authenticated;
                                        myMng.WSBaseUrl = "127.0.0.1";
                                        myMng.Username = ldsSwyxusername;
                                        myMng.Password = ldsSwyxuserpwd;
                                        SWConfigDataClientLib.Proxies.UserPhoneBook.UserPhoneBookEnum UB = myMng.GetUserPhoneBookEnum();
                                        // The returned collection covers phone book entries. Each
                                        // one is matched against the new users by UserID, and
                                        // entries with UserID 0 are ignored.
                                        SWConfigDataClientLib.Proxies.UserPhoneBook.PBXPhoneBookPrimaryCollection id = UB.GetPBXPhoneBook("", false, true);
                                        global_log_to_file(callingmodule, string.Format("check_groupmembers_VisualGroups_Status Get initial state for PB user(s): {0}", id.Count), 2052, 3);
                                        foreach (SWConfigDataClientLib.Proxies.UserPhoneBook.PBXPhoneBookEntry branch in id)
                                        {
                                            if (branch.UserID != 0)
                                            {
                                                index = -1;
                                                // A linear search finds the first new user with this
                                                // swyxuserid. The index stays -1 when the entry
                                                // belongs to someone who was not just added.
                                                for (int i = 0; i < MyArray003.Count; i++)
                                                {
                                                    if (MyArray003[i].swyxuserid == branch.UserID)
                                                    {
                                                        index = i;
                                                        break;
                                                    }
                                                }
                                                global_log_to_file(callingmodule, string.Format("check_groupmembers_VisualGroups_StatusUpdate swyxuser{0} userid {1} status {2} ",
                                                    branch.UserID, index >= 0 ? MyArray003[index].userid : -1, branch.UserStatus), 2052, 3);
                                                if (index >= 0)
                                                {
                                                    try
                                                    {
                                                        // svg_sp_updateuserucstatus is called with the
                                                        // entry's UserStatus as @ucstatus and @frominit set
                                                        // to 0. A failure is logged per user, and the loop
                                                        // goes on with the next phone book entry.
                                                        using (SqlCommand MyCommand = new SqlCommand("svg_sp_updateuserucstatus", sqlConnection))
                                                        {
                                                            MyCommand.CommandType = CommandType.StoredProcedure;
                                                            MyCommand.Parameters.AddWithValue("@swyxuserid", branch.UserID);
                                                            MyCommand.Parameters[0].SqlDbType = SqlDbType.Int;
                                                            MyCommand.Parameters[0].Direction = ParameterDirection.Input;
                                                            MyCommand.Parameters.AddWithValue("@ucstatus", branch.UserStatus);
                                                            MyCommand.Parameters[1].SqlDbType = SqlDbType.Int;
                                                            MyCommand.Parameters[1].Direction = ParameterDirection.Input;
                                                            MyCommand.Parameters.AddWithValue("@frominit", 0);
                                                            MyCommand.Parameters[2].SqlDbType = SqlDbType.Bit;
                                                            MyCommand.Parameters[2].Direction = ParameterDirection.Input;
                                                            MyCommand.Parameters.AddWithValue("@result", "");
                                                            MyCommand.Parameters[3].SqlDbType = SqlDbType.Int;
                                                            MyCommand.Parameters[3].Direction = ParameterDirection.Output;
                                                            MyCommand.ExecuteNonQuery();
                                                        }
                                                    }
                                                    catch (Exception MyException)
                                                    {
                                                        global_log_to_file(callingmodule, string.Format("Error in check_groupmembers_VisualGroups_Status, update ucstatus: {0}",MyException.Message),3481,0);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // Next is done to determine call deliveries into VG_parallel_xx
                            // Calls from stafftels siting on a particular queue will only be delivered into parallel group if 
                            // - the status is not DND  and not a PP status
                            // - ignore away is active, status is not DND  and not a PP status
                            if (queuenameid > 0 && callstrategy == 5)
                            {   // we just have been in "addparallelstatus"
                                global_log_to_file(callingmodule, string.Format("check_groupmembers_VisualGroups_StatusUpdate quenameid > 0 && callstrategy = 5 "), 2058, 3);
                                Exceptionno = 1200;
                                //access was determined in all previous arrays, lets continue where we create a new array to add parallel statusses
                                sqlStatement = string.Format("select svg_ta_users.userid, swyxuserid, ucstatus, persistentucstatus, " +
                                        "case when ucloginstatus = 1 or dateadd(minute, 1, heartbeat) > getdate() then 1 else 0 end" +
                                       " from svg_ta_users" +
                                         " inner join svg_ta_queuewaitingusers on svg_ta_users.userid = svg_ta_queuewaitingusers.userid " +
                                       " where svg_ta_users.active = 1 and svg_ta_users.userid in (select userid from svg_ta_queuemembers where queuenameid = {0})" +
                                       " order by swyxuserid ASC", queuenameid);
                                using (SqlCommand MyCommand = new SqlCommand(sqlStatement, sqlConnection))
                                {
                                    SqlDataReader MyReader = MyCommand.ExecuteReader();
                                    if (MyReader.Read())
                                    {
                                        do
                                        {
                                            // Each NULL column becomes 0. A NULL login flag cannot
                                            // occur because the case expression always yields 0 or
                                            // 1, but ucstatus or persistentucstatus may be NULL
                                            // and then read as 0.
                                            swyxuserid = 0; wc_userid = 0;
                                            int my_ucstatus = 0, my_persistentucstatus = 0, my_loginstatus = 0;
                                            if (!MyReader.IsDBNull(0)) { wc_userid = MyReader.GetInt32(0); }
                                            if (!MyReader.IsDBNull(1)) { swyxuserid = MyReader.GetInt32(1); }
                                            if (!MyReader.IsDBNull(2)) { my_ucstatus = MyReader.GetInt32(2); }
                                            if (!MyReader.IsDBNull(3)) { my_persistentucstatus = MyReader.GetInt32(3); }
                                            if (!MyReader.IsDBNull(4)) { my_loginstatus = MyReader.GetInt32(4); }
                                            VGglobal.CHECKUSERS chk = new VGglobal.CHECKUSERS();
                                            chk.userid = wc_userid;
                                            chk.swyxuserid = swyxuserid;
                                            chk.ucstatus = my_ucstatus;
                                            chk.persistentucstatus = my_persistentucstatus;
                                            chk.vglogin = my_loginstatus;
                                            MyArray004.Add(chk);
                                        } while (MyReader.Read()); // repeat until satisfied 
                                    }
                                    MyReader.Close();
                                }
                                global_log_to_file(callingmodule, string.Format("check_groupmembers_VisualGroups_StatusUpdate checking {0} users in parallel group ", MyArray004.Count), 2059, 3);
                                // No parallel group is touched when the queue has no active
                                // members with waiting records.
                                if (MyArray004.Count > 0)
                                {
                                    // This LibManager uses the status user's name and password
                                    // from get_swyxuserinfo together with the registry base URL,
                                    // not a token.
                                    using (SWConfigDataClientLib.LibManager myMng = new SWConfigDataClientLib.LibManager())
                                    {
                                        myMng.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.Authenticated;
                                        myMng.Username = sStatusUsername;
                                        myMng.Password = sStatusUserpwd;
                                        myMng.WSBaseUrl = VGglobal.get_registry_swyxadmin(callingmodule);
                                        myswyxadmin = string.Format("VisualGroups parallel {0}", queuenameid);
                                        SWConfigDataClientLib.Proxies.Groups.GroupEnum Genum = myMng.GetGroupEnum();
                                        // The group name is built from the queue id, for example
                                        // queuenameid 7 gives "VisualGroups parallel 7". Each
                                        // group matching that filter is handled, and every queue
                                        // member is checked against it.
                                        Genum.ExecuteNameFilter(myswyxadmin);
                                        foreach (SWConfigDataClientLib.Proxies.Groups.GroupEntry VGGE in Genum.PrimaryCollection)
                                        {
                                            for (int i = 0; i < MyArray004.Count; i++)
                                            {
                                                global_log_to_file(callingmodule, string.Format("check_groupmembers_VisualGroups_Status call delivery check for swyxuserid {0}  status {1} group {2}",
                                                    MyArray004[i].swyxuserid, MyArray004[i].ucstatus, myswyxadmin), 2030, 3);
                                                try
                                                {
                                                    // Since && binds tighter than ||, delivery is
                                                    // blocked when ucstatus is 5, or ucstatus is 4 with
                                                    // ignore_away 0, or persistentucstatus is 5, or
                                                    // persistentucstatus is 4 with ignore_away 0, or
                                                    // vglogin is 0.
                                                    if (MyArray004[i].ucstatus == 5 || (MyArray004[i].ucstatus == 4 && ignore_away == 0 || (MyArray004[i].persistentucstatus == 5 || (MyArray004[i].persistentucstatus == 4 && ignore_away == 0 || MyArray004[i].vglogin == 0))))
                                                    {   // Disable calldelivery on group
                                                        Genum.SetGroupCallDeliveryDisabledFlag(VGGE.GroupID, MyArray004[i].swyxuserid, true);
                                                        global_log_to_file(callingmodule, string.Format("check_groupmembers_VisualGroups_Status call delivery blocked for swyxuserid {0}  status {1} group {2}",
                                                            MyArray004[i].swyxuserid, MyArray004[i].ucstatus, myswyxadmin), 2030, 3);
                                                    }
                                                    else if (MyArray004[i].ucstatus == 1 || (MyArray004[i].ucstatus == 4 && ignore_away == 1 ||
                                                        (MyArray004[i].persistentucstatus == 1 || (MyArray004[i].persistentucstatus == 4 && ignore_away == 1))))
                                                    {   // Enable calldelivery on visual group (2 options ... 
                                                        // vglogin must be 1 for delivery to be enabled. A
                                                        // user matching the enable rule while logged out was
                                                        // already blocked by the vglogin == 0 test above.
                                                        if (MyArray004[i].vglogin == 1)
                                                        {   // No DND and Central and loggedin 
                                                            Genum.SetGroupCallDeliveryDisabledFlag(VGGE.GroupID, MyArray004[i].swyxuserid, false);
                                                            global_log_to_file(callingmodule, string.Format("check_groupmembers_VisualGroups_Status call delivery allowed for swyxuserid {0}  status {1} group {2}",
                                                                MyArray004[i].swyxuserid, MyArray004[i].ucstatus, myswyxadmin), 2031, 3);
                                                        }
                                                    }
                                                }
                                                catch (Exception MyException)
                                                {
                                                    // Each user's flag change has its own try, so one
                                                    // failed call to SetGroupCallDeliveryDisabledFlag is
                                                    // logged and the remaining members are still
                                                    // handled.
                                                    global_log_to_file(callingmodule, string.Format("Error ({1}) in check_groupmembers_VisualGroups_Status (setting call delivery blocked) {0}", MyException.Message, Exceptionno), 333, 3);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // This second pass works on a single user and re-evaluates every
                            // active call-strategy-5 queue that user belongs to, each with its own
                            // ignore_away setting. It runs whether or not the queuenameid pass
                            // above ran.
                            if (userid > 0)
                            {   // call delivery check if we have parallel groups to set
                                Exceptionno = 3200;
                                int cnt_cs;
                                // Both this count and the query below filter on active queues with
                                // callstrategy 5 that contain the user. A count of zero skips the
                                // whole pass without looking up the user's swyxuserid.
                                sqlStatement = string.Format("select count(*) from svg_ta_queuenames where svg_ta_queuenames.active = 1 and svg_ta_queuenames.callstrategy = 5 and queuenameid in (select queuenameid from svg_ta_queuemembers where userid = {0})",
                                    userid);
                                using (SqlCommand MyCommand = new SqlCommand(sqlStatement, sqlConnection))
                                {
                                    MyCommand.CommandType = CommandType.Text;
                                    cnt_cs = Convert.ToInt32(MyCommand.ExecuteScalar());
                                }
                                if (cnt_cs > 0)
                                {
                                    Exceptionno = 3300;
                                    swyxuserid = 0; wc_userid = 0;
                                    int my_queuenameid, my_ignoreaway;
                                    sqlStatement = string.Format("select swyxuserid from svg_ta_users where userid = {0}", userid);
                                    using (SqlCommand MyCommand = new SqlCommand(sqlStatement, sqlConnection))
                                    {
                                        MyCommand.CommandType = CommandType.Text;
                                        // ExecuteScalar returns null when no user row exists, and
                                        // Convert.ToInt32 turns null into 0. A missing or zero
                                        // swyxuserid therefore skips the flag updates.
                                        swyxuserid = Convert.ToInt32(MyCommand.ExecuteScalar());
                                    }
                                    if (swyxuserid > 0)
                                    {
                                        int my_totstat = 0, my_totstatunmodified = 0;
                                        // take status and combine
                                        Exceptionno = 3400;
                                        // Status parts are packed into one number as ucstatus *
                                        // 100 + persistentucstatus, plus 10000 when the user is
                                        // logged in or the heartbeat is under a minute old.
                                        // Example: ucstatus 1, persistentucstatus 1, logged in
                                        // gives 10101. Decoding only separates the parts while
                                        // each status stays below 100.
                                        sqlStatement = string.Format("select ucstatus * 100 + persistentucstatus + case when ucloginstatus = 1 or dateadd(minute, 1, heartbeat) > getdate() then 10000 else 0 end " +
                                            " from svg_ta_queuewaitingusers where userid = {0}", userid);
                                        using (SqlCommand MyCommand = new SqlCommand(sqlStatement, sqlConnection))
                                        {
                                            MyCommand.CommandType = CommandType.Text;
                                           // With no waiting record the scalar is null and
                                           // my_totstat becomes 0. That value decodes as logged
                                           // out, so every group the user belongs to is then
                                           // blocked.
                                           my_totstat = Convert.ToInt32(MyCommand.ExecuteScalar());
                                           // my_totstat is never changed after this, so the two
                                           // checks below work on the same value under two names.
                                           my_totstatunmodified = my_totstat;
                                        }
                                        using (SWConfigDataClientLib.LibManager myMng = new SWConfigDataClientLib.LibManager())
                                        {
                                            myMng.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.Authenticated;
                                            myMng.Username = sSwyxusername;
                                            myMng.Password = sSwyxuserpwd;
                                            myMng.WSBaseUrl = VGglobal.get_registry_swyxadmin(callingmodule);
                                            Exceptionno = 3500;
                                            // Each row gives one parallel queue of the user.
                                            // ignore_away is read with GetBoolean, so that column
                                            // must be a bit; NULL counts as 0.
                                            sqlStatement = string.Format("select queuenameid,  ignore_away from svg_ta_queuenames where svg_ta_queuenames.active = 1 and svg_ta_queuenames.callstrategy = 5 " +
                                                    "and queuenameid in (select queuenameid from svg_ta_queuemembers where userid = {0})", userid);
                                            using (SqlCommand MyCommand = new SqlCommand(sqlStatement, sqlConnection))
                                            {
                                                SqlDataReader MyReader = MyCommand.ExecuteReader();
                                                if (MyReader.Read())
                                                {
                                                    do
                                                    {
                                                        my_queuenameid = 0; my_ignoreaway = 0;
                                                        if (!MyReader.IsDBNull(0)) { my_queuenameid = MyReader.GetInt32(0); }
                                                        if (!MyReader.IsDBNull(1)) { my_ignoreaway = MyReader.GetBoolean(1) ? 1 : 0; }
                                                        // A new name filter runs for every queue row, so
                                                        // each queue's "VisualGroups parallel {id}" group is
                                                        // found and updated with that queue's own
                                                        // ignore_away.
                                                        myswyxadmin = string.Format("VisualGroups parallel {0}", my_queuenameid);
                                                        SWConfigDataClientLib.Proxies.Groups.GroupEnum Genum = myMng.GetGroupEnum();
                                                        Genum.ExecuteNameFilter(myswyxadmin);
                                                        foreach (SWConfigDataClientLib.Proxies.Groups.GroupEntry VGGE in Genum.PrimaryCollection)
                                                        {

                                                            global_log_to_file(callingmodule, string.Format("check_groupmembers_VisualGroups_Status call delivery check for swyxuserid {0}  status {1} group {2} tmpignore_away {3} status1 {4} status2 {5} ",
                                                                swyxuserid, my_totstat, myswyxadmin, my_ignoreaway, my_totstatunmodified % 100, Convert.ToInt32(my_totstatunmodified / 100)), 2030, 3);
                                                            try
                                                            {
                                                                // my_totstat % 100 is persistentucstatus,
                                                                // (my_totstat % 10000) / 100 is ucstatus, and
                                                                // my_totstat / 10000 is the login flag. Blocking
                                                                // happens when either status is 5, when either is 4
                                                                // with ignore_away 0, or when the login flag is 0.
                                                                // Example: 101, logged out, is blocked.
                                                                if (my_totstat % 100 == 5 || Convert.ToInt32((my_totstat % 10000) / 100) == 5 || ((my_totstat % 100 == 4 || Convert.ToInt32((my_totstat % 10000) / 100) == 4) 
                                                                    && my_ignoreaway == 0) || my_totstat / 10000 == 0)
                                                                {
                                                                    Genum.SetGroupCallDeliveryDisabledFlag(VGGE.GroupID, swyxuserid, true);
                                                                    global_log_to_file(callingmodule, string.Format("check_groupmembers_VisualGroups_Status call delivery blocked for swyxuserid {0}  status {1} group {2}",
                                                                        swyxuserid, my_totstat, myswyxadmin), 2030, 3);
                                                                }
                                                                // This is a separate if, not an else, so it is
                                                                // always evaluated after the block check. Either
                                                                // status equal to 1, or either equal to 4 with
                                                                // ignore_away 1, enables delivery, but only when the
                                                                // login flag is 1. Example: 10101 passes both
                                                                // conditions and is allowed.
                                                                if (my_totstatunmodified % 100 == 1 || Convert.ToInt32((my_totstatunmodified % 10000) / 100) == 1 || (my_totstatunmodified % 100 == 4 || Convert.ToInt32((my_totstatunmodified % 10000) / 100) == 4)
                                                                        && my_ignoreaway == 1)
                                                                {
                                                                    if (my_totstatunmodified / 10000 == 1)
                                                                    {
                                                                        Genum.SetGroupCallDeliveryDisabledFlag(VGGE.GroupID, swyxuserid, false);
                                                                        global_log_to_file(callingmodule, string.Format("check_groupmembers_VisualGroups_Status call delivery allowed for swyxuserid {0}  status {1} group {2}",
                                                                            swyxuserid, my_totstat, myswyxadmin), 2030, 3);
                                                                    }
                                                                }
                                                            }
                                                            catch (Exception MyException)
                                                            {
                                                                // The error text is split across two string literals
                                                                // that join into one message. Failures are logged
                                                                // per group, and the remaining groups and queues are
                                                                // still processed.
                                                                global_log_to_file(callingmodule, string.Format("Error ({1}) in check_groupmembers_VisualGroups_Status (setting SetGroupCallDeliveryDisabledF" +
                                                                    "lag) {0}", MyException.Message, Exceptionno), 633, 3);
                                                            }
                                                        }
                                                    } while (MyReader.Read()); // repeat until satisfied 
                                                }
                                                // The reader is closed after all queue rows are
                                                // handled. The flag changes inside the loop go to
                                                // the configuration service and do not use the SQL
                                                // connection.
                                                MyReader.Close();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception MyException)
                    {
                        global_log_to_file(callingmodule, string.Format("Error ({1}) in check_groupmembers_VisualGroups_Status (swyxpart) {0}, executestring {2}", MyException.Message, 
                            Exceptionno, sqlStatement), 33, 0);
                    }
                }
            }
            // The lists are cleared only on the paths that get past the wallboardtrace check.
            // Errors caught in the inner try also reach this point, because that catch does not
            // rethrow.
            MyArray001.Clear(); MyArray002.Clear(); MyArray003.Clear(); MyArray004.Clear();
        }
        catch (Exception MyException)
        {
            // The outer catch covers failures outside the configuration service block, such as
            // opening the connection, the wallboardtrace and user queries, or
            // svg_sp_registerlogin. The exception is logged twice, with Exceptionno and with
            // Exceptionno + 2000.
            global_log_to_file(callingmodule, string.Format("Error {1} in check_groupmembers_VisualGroups_Status: {0}", MyException.Message, Exceptionno), 3479, 0);
            MyArray001.Clear(); MyArray002.Clear(); MyArray003.Clear(); MyArray004.Clear();
            global_log_to_file(callingmodule, string.Format("Error {1} in check_groupmembers_VisualGroups_Status: {0}", MyException.Message, (Exceptionno + 2000)), 13479, 0);
        }
        // The method reports nothing to its caller: every outcome, including partial failures, is
        // visible only in the log written through global_log_to_file.
        return;
    }  // check_groupmembers_VisualGroups_Status

    //----------------------------------------------------------------------------------------------------------------------------------------------------
}
