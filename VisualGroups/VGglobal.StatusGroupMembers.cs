/*
 * Reconciles the active VisualGroups users stored in SQL Server with groups and signal relations
 * in the configuration service reached through SWConfigDataClientLib, and moves status data
 * between the two. A trace setting, read from svg_ta_globalsettings or passed in, decides which
 * users count. Users lacking a svg_ta_queuewaitingusers row are registered through
 * svg_sp_registerlogin, and users missing from the group VisualGroups_Status are added to it;
 * newly added users then get their phone-book status written back through
 * svg_sp_updateuserucstatus. For one strategy-5 queue, and for every strategy-5 queue of one user,
 * call delivery in the matching "VisualGroups parallel" groups is switched on or off from the
 * stored status and login state. All steps share one open connection, and failures inside the main
 * try are logged with the step marker initqueueid instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

public partial class VGglobal
{
    /// <summary>
    /// callingmodule is only passed on to logging and the registry and credential helpers.
    /// fromwallboardsettings and newwallboardsetting choose where the trace value comes from.
    /// queuenameid, callstrategy and ignore_away drive the parallel-group step for one queue, which
    /// runs only for queuenameid &gt; 0 and callstrategy 5. userid drives the per-user step, which
    /// is skipped when userid &lt;= 0.
    /// </summary>
    public static void check_groupmembers_VisualGroups_Status(string callingmodule, bool fromwallboardsettings, int newwallboardsetting, int queuenameid, int callstrategy, int ignore_away, int userid)
    {

        string generalconnectionstring;
        
        // Every SQL command in this method runs on a connection built from this string, read under
        // the "admin" key.
        generalconnectionstring = get_registry_generalconnectionstring("admin");

        string s = String.Empty;
        int trace_VisualGroups_Status;

        int n_trace;

        SqlDataReader rd;

        // vgurst holds the users selected from the database, swurst those of them already in the
        // group, checkusers those added to the group on this run, and queuemembers the members of
        // the queue given by queuenameid.
        List<VGUSERST> vgurst = new List<VGUSERST>();
        List<SWUSERST> swurst = new List<SWUSERST>();
        List<CHECKUSERS> checkusers = new List<CHECKUSERS>();
        List<CHECKUSERS> queuemembers = new List<CHECKUSERS>();

        // csuser and cpwd stay empty until the credentials from get_swyxuserinfo are copied in;
        // the later UsernameToken logins for the parallel groups use them.
        string cpwd = String.Empty;
        string csuser = String.Empty;
        int userswyxuserid = 0;
        string groupname = "VisualGroups_Status";
        // -1 means the group VisualGroups_Status has not been found yet; it is replaced by the
        // real GroupID once a group is found or created.
        int newgroupid = -1;
        bool found;
        int swyxuserid = 0;
        // Cleared only when the service user cannot be found or created; the group and status-sync
        // steps are then skipped, but the queue and per-user steps still run.
        bool checkstatus = true;
        string tmpcuser = String.Empty;
        string tmpcpass = String.Empty;

        // Step marker, overwritten as the method moves through its stages and included in every
        // error log, so a logged number shows which stage threw.
        int initqueueid = 1000;

        int userid_tmp;
        int swyxuserid_tmp;
        bool queuewaiting_tmp;
        string name_tmp;

        int queueuserindex;

        int queuewaitingcount = 0;

        int tmpqueuenameid;

        int tmpexistingstate;

        int tmpignore_away;

        global_log_to_file(callingmodule, String.Format("check_groupmembers_VisualGroups_Status fromwallboardsettings {0} {1} {2} queuenameid {3} callstrategy {4} ignore_away {5}", fromwallboardsettings, fromwallboardsettings ? "newwallboardsetting" : "", fromwallboardsettings ? newwallboardsetting.ToString() : "", queuenameid, callstrategy, ignore_away), 15500, 3);

        try
        {
        using (SqlConnection mycon = new SqlConnection(generalconnectionstring))
          {
            
              mycon.Open();

              // When not called from the wallboard settings, the trace value is read from the
              // database, and a missing setting stops the whole method.
              if (!fromwallboardsettings)
              {
                s = "select count(*) from svg_ta_globalsettings where settingname = 'wallboardtrace'";
                using (SqlCommand mycomA = new SqlCommand(s, mycon))
                {
                    mycomA.CommandType = CommandType.Text;
                    // Counts the rows named 'wallboardtrace' first, so the value query below never
                    // runs against zero or several rows.
                    n_trace = Convert.ToInt32(mycomA.ExecuteScalar());
                }
                // Only exactly one row continues; with 0 rows, or with 2 duplicate rows, the
                // method logs and returns before anything is read or changed.
                if (n_trace == 1)
                {
                    s = "select isnull(settingvalue, '0') from svg_ta_globalsettings where settingname = 'wallboardtrace'";
                    using (SqlCommand mycomA = new SqlCommand(s, mycon))
                    {
                        mycomA.CommandType = CommandType.Text;
                        // isnull turns a NULL value into '0', which converts to 0; text that is
                        // not a whole number throws and ends up in the outer catch.
                        trace_VisualGroups_Status = Convert.ToInt32(mycomA.ExecuteScalar());
                    }
                }
                else  // default Trace off
                {
                    global_log_to_file(callingmodule, String.Format("Returning without checking (by purpose)"), 15501, 4);
                    // Returning inside the using disposes the connection; the lists are still
                    // empty, so skipping the clearing at the end loses nothing.
                    return;
                }
            }
              else
              {
                // The caller's new setting is used as is, without reading svg_ta_globalsettings.
                trace_VisualGroups_Status = newwallboardsetting;

            }
              // A positive trace value selects active users in any active queue, while 0 or less
              // keeps only users in active queues with callstrategy 5; in both cases users with a
              // waiting row whose ucloginstatus > 0 are added. Rows come ordered by swyxuserid.
              if (trace_VisualGroups_Status > 0)
              {
                s = "select userid, swyxuserid, (select count(*) from svg_ta_queuewaitingusers where svg_ta_queuewaitingusers.userid = svg_ta_users.userid), name " +
                            ", (select count(*) from svg_ta_queuemembers " +
                            " inner join svg_ta_queuenames on svg_ta_queuemembers.queuenameid = svg_ta_queuenames.queuenameid " +
                            "where svg_ta_queuemembers.userid = svg_ta_users.userid and callstrategy = 5 and active = 1) " +
                            "from svg_ta_users  where  svg_ta_users.active = 1 and ((svg_ta_users.userid in (select userid from svg_ta_queuemembers inner join svg_ta_queuenames on svg_ta_queuemembers.queuenameid = svg_ta_queuenames.queuenameid where active = 1)) or ((svg_ta_users.userid in (select userid from svg_ta_queuewaitingusers where ucloginstatus > 0)))) order by swyxuserid ASC";
             }
             else
             {
                s = "select userid, swyxuserid, (select count(*) from svg_ta_queuewaitingusers where svg_ta_queuewaitingusers.userid = svg_ta_users.userid), name" +
                        ", (select count(*) from svg_ta_queuemembers " +
                        " inner join svg_ta_queuenames on svg_ta_queuemembers.queuenameid = svg_ta_queuenames.queuenameid " +
                        "where svg_ta_queuemembers.userid = svg_ta_users.userid and callstrategy = 5 and active = 1) " +
                        "from svg_ta_users  where  svg_ta_users.active = 1 and ((svg_ta_users.userid in (select userid from svg_ta_queuemembers inner join svg_ta_queuenames on svg_ta_queuemembers.queuenameid = svg_ta_queuenames.queuenameid where active = 1 and callstrategy = 5 )) or ((svg_ta_users.userid in (select userid from svg_ta_queuewaitingusers where ucloginstatus > 0)))) order by swyxuserid ASC";
            }

            // The markers 1010 and 1011 separate a failure in building or logging the query from a
            // failure while executing and reading it.
            initqueueid = 1010;
            global_log_to_file(callingmodule, s, 15502, 3);

            using (SqlCommand mycom = new SqlCommand(s, mycon))
            {
              initqueueid = 1011;
              // The reader is closed right after the loop, because the same connection carries
              // every command that follows.
              rd = mycom.ExecuteReader();
              // Read before the do-while so that an empty result skips the loop; together they
              // behave like a plain while over rd.Read().
              if (rd.Read())
              {
                  do
                  {
                  // Reset on every row so that a NULL column yields 0, false or an empty name
                  // instead of the previous row's value.
                  userid_tmp = 0;
                  swyxuserid_tmp = 0;
                  queuewaiting_tmp = false;
                  queuewaitingcount = 0;
                  name_tmp = String.Empty;
                  if (!rd.IsDBNull(0)) { userid_tmp = rd.GetInt32(0); }
                  if (!rd.IsDBNull(1)) { swyxuserid_tmp = rd.GetInt32(1); }
                  if (!rd.IsDBNull(2)) 
                  { 
                      // Column 2 counts this user's svg_ta_queuewaitingusers rows; any count above
                      // 0, for example 2, sets waitingrec, so only users with 0 rows are
                      // registered below.
                      queuewaitingcount = rd.GetInt32(2);
                      if (queuewaitingcount > 0) { queuewaiting_tmp = true; }
                      
                  }
                  if (!rd.IsDBNull(3)) { name_tmp = rd.GetString(3); }
                      global_log_to_file(callingmodule, String.Format("userid {0} swyxuserid {1} queuewaitingcount {2} boolean {3} ", userid_tmp, swyxuserid_tmp, queuewaitingcount, queuewaiting_tmp), 15503, 3);
                      VGUSERST tmpst = new VGUSERST();
                      tmpst.userid = userid_tmp;
                      tmpst.swyxuserid = swyxuserid_tmp;
                      tmpst.waitingrec = queuewaiting_tmp;
                      tmpst.name = name_tmp;
                      vgurst.Add(tmpst);
                  } while (rd.Read());
              }
              rd.Close();
            }
              
            initqueueid = 1020;

            // Each selected user without a waiting row is registered once here; waitingrec in
            // vgurst is not updated afterwards.
            for (int i = 0; i < vgurst.Count; i++)
            {
                if (!vgurst[i].waitingrec)
                {

                    global_log_to_file(callingmodule, String.Format("check_groupmembers_VisualGroups_Status creating svg_ta_queuewaitingusers record for userid {0} and name {1} ", vgurst[i].userid, vgurst[i].name), 15500, 3);

                    // Parameters are added in the order the index-based SqlDbType, Size and
                    // Direction settings below expect, so adding or reordering one shifts those
                    // indexes.
                    using (SqlCommand mycomC = new SqlCommand("svg_sp_registerlogin", mycon))
                    {
                        mycomC.CommandType = CommandType.StoredProcedure;
                        mycomC.Parameters.AddWithValue("@userid", vgurst[i].userid);
                        mycomC.Parameters[0].SqlDbType = SqlDbType.Int;
                        mycomC.Parameters[0].Direction = ParameterDirection.Input;
                        mycomC.Parameters.AddWithValue("@swyxusername", vgurst[i].name);
                        mycomC.Parameters[1].SqlDbType = SqlDbType.VarChar;
                        // With Size 50, an input string longer than 50 characters is truncated by
                        // SqlClient before it is sent.
                        mycomC.Parameters[1].Size = 50;
                        mycomC.Parameters[1].Direction = ParameterDirection.Input;
                        // @ipaddress and @loginorigin are passed as fixed literals for every user
                        // registered here.
                        mycomC.Parameters.AddWithValue("@ipaddress", "administrator");
                        mycomC.Parameters[2].SqlDbType = SqlDbType.VarChar;
                        mycomC.Parameters[2].Size = 50;
                        mycomC.Parameters[2].Direction = ParameterDirection.Input;
                        mycomC.Parameters.AddWithValue("@loginorigin", 3);
                        mycomC.Parameters[3].SqlDbType = SqlDbType.Int;
                        mycomC.Parameters[3].Direction = ParameterDirection.Input;
                        mycomC.ExecuteNonQuery();
                    }

                }
            }

            initqueueid = 1030;

            // Failures from here to the end of the connection block are caught by the catch that
            // logs initqueueid together with the last SQL text in s, after which the connection is
            // closed.
            try
            {
            // get_swyxuserinfo fills swyxuserid and the credential strings by reference; only when
            // it returns false is the user created through a token-authenticated LibManager.
            if (!get_swyxuserinfo(callingmodule, ref swyxuserid, ref tmpcuser, ref tmpcpass, false))
            {
                using (var libManager = new SWConfigDataClientLib.LibManager())
                {
                    libManager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.JasonWebToken;
                    libManager.EncodedJasonWebToken = get_accesstoken(callingmodule, null);
                    libManager.WSBaseUrl = get_registry_swyxadmin(callingmodule);
                    // swyxuserid is passed by reference so the created user's id can be used for
                    // the signal relation check below; a false result disables the group and
                    // status-sync steps.
                    if (!create_swyxuser_and_swyxpassword_choice("admin", libManager, ref swyxuserid, csuser, cpwd, false, 45))
                    {
                        global_log_to_file(callingmodule, String.Format("Error creating VG_Status_user"), 133, 0);
                        checkstatus = false;
                    }

                }
            }
            // Copied whichever path was taken above, so csuser and cpwd hold whatever
            // get_swyxuserinfo returned.
            csuser = tmpcuser;
            cpwd = tmpcpass;
            if (checkstatus)
            {
            initqueueid = 1040;

            using (var libManager = new SWConfigDataClientLib.LibManager())
            {
                    libManager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.JasonWebToken;
                    libManager.EncodedJasonWebToken = get_accesstoken(callingmodule, null);
                    libManager.WSBaseUrl = get_registry_swyxadmin(callingmodule);

                // Scans all groups for a case-insensitive name match and keeps the first match's
                // id; -1 stays only when no group has that name.
                SWConfigDataClientLib.Proxies.Admin.AdminFacade adminFacade = libManager.GetAdminFacade();
                SWConfigDataClientLib.Proxies.Admin.GroupAdminView1PrimaryCollection groupInfoColl = adminFacade.GetGroupAdminView1();
                foreach (SWConfigDataClientLib.Proxies.Admin.GroupAdminView1Entry group in groupInfoColl)
                {
                    if (String.Compare(group.Name, groupname, true) == 0)
                    {
                        newgroupid = group.GroupID;
                        break;
                    }
                }
                SWConfigDataClientLib.Proxies.Groups.GroupEnum ge = libManager.GetGroupEnum();
                
                initqueueid = 1050;
                // A missing group is created with default values, the fixed name and a comment,
                // and saved through ge.Update().
                if (newgroupid == -1)
                    {

                        SWConfigDataClientLib.Proxies.Groups.GroupEntry ge_entry = new SWConfigDataClientLib.Proxies.Groups.GroupEntry();
                        ge_entry.SetDefaultValues();
                        ge_entry.Name = groupname;
                        ge_entry.Comment = "Group used for signalling status to VisualGroups, please don't remove";
                        ge.PrimaryCollection.Add(ge_entry);
                        ge.Update();

                        global_log_to_file(callingmodule, String.Format("check_groupmembers_VisualGroups_Status Group  {0} added", groupname), 155, 3);

                    }


                    // Filters the group enumeration by name so the loop below works on the stored
                    // entries; it takes its id from each entry returned, which also yields the id
                    // of a group created just above.
                    ge.ExecuteNameFilter(groupname);

                    foreach (SWConfigDataClientLib.Proxies.Groups.GroupEntry grpent in ge.PrimaryCollection)
                    {                            
                        
                            newgroupid = grpent.GroupID;
                            // All signal relations are fetched again for each group entry returned
                            // by the filter.
                            SWConfigDataClientLib.Proxies.Admin.SignalRelationPrimaryCollection collber = adminFacade.GetAllSignalRelations();
                            global_log_to_file(callingmodule, String.Format("check_groupmembers_VisualGroups_Status Analysing  signal relation of groupid {0}, number of relations {1}...", newgroupid, collber.Count), 155, 3);
                            found = false;
                            if (collber.Count > 0)
                            {
                                for (int isignalrelation = 0; isignalrelation < collber.Count; isignalrelation++)
                                {
                                    // Relations with a NULL group, target user or type are skipped
                                    // before their values are compared.
                                    if (!collber[isignalrelation].IsGroupIdNull && !collber[isignalrelation].IsSignalToUserIdNull && !collber[isignalrelation].IsTypeNull)
                                    {
                                        // A relation counts only if all three match: type
                                        // GroupFullScreen, target swyxuserid and this group's id,
                                        // so one matching relation is enough to skip the add.
                                        if (collber[isignalrelation].Type == SWConfigDataClientLib.Proxies.Admin.SignalType.GroupFullScreen && collber[isignalrelation].SignalToUserId == swyxuserid && collber[isignalrelation].GroupId == newgroupid)
                                        {
                                            found = true;
                                        }
                                    }
                                }
                            }
                            if (!found)
                            {
                                try {



                                // Uses callingmodule as the format text.
                                global_log_to_file(callingmodule, String.Format(callingmodule, "check_groupmembers_VisualGroups_Status Adding signal relation to groupid groupname", newgroupid), 155, 3);

                                    SWConfigDataClientLib.Proxies.Admin.SignalRelationEntry sre = new SWConfigDataClientLib.Proxies.Admin.SignalRelationEntry();
                                    sre.SetDefaultValues();

                                    // The markers 800, 900 and 888 show in the error log below how
                                    // far building the relation got before an exception.
                                    initqueueid = 800;

                                    initqueueid = 900;
                                    sre.GroupId = newgroupid;
                                    sre.Type = SWConfigDataClientLib.Proxies.Admin.SignalType.GroupFullScreen;
                                    sre.SignalToUserId = swyxuserid;
                                    initqueueid = 888;

                                    adminFacade.AddSignalRelation(sre);
                                }
                                catch (Exception e)
                                {
                                    // Errors while adding the relation are only logged; the member
                                    // checks for the group still run afterwards.
                                    global_log_to_file(callingmodule, String.Format("check_groupmembers_VisualGroups_Status Error ({1}) in add_swyxuserid_to_VisualGroups_Status_and_login add signal relation, swyx part {0}", e.Message, initqueueid), 5433, 0);
                                }

                            }

                            initqueueid = 1060;
                            // Walks the existing group members from last to first.
                            queueuserindex = grpent.MembershipEntryCollection.Count;
                            initqueueid = 1080;
                            for (int iuser = queueuserindex - 1; iuser >= 0; iuser--)
                            {
                                initqueueid = 1081;
                                SWConfigDataClientLib.Proxies.Groups.MembershipEntry me = grpent.MembershipEntryCollection[iuser];
                                initqueueid = 1082;
                                found = false;
                                // Linear search of the database users by swyxuserid; a member
                                // matches if any selected user carries its UserID.
                                for (int j = 0; j < vgurst.Count; j++)
                                {
                                    initqueueid = 1083;
                                    if (vgurst[j].swyxuserid == me.UserID)
                                    {
                                        initqueueid = 1084;
                                        found = true;
                                        break;
                                    }
                                    initqueueid = 1085;
                                }
                                // Matching members are recorded in swurst; a member without a
                                // match only moves the step marker and is left in the group.
                                if (found)
                                {
                                    initqueueid = 1086;
                                    global_log_to_file(callingmodule, String.Format("check_groupmembers_VisualGroups_Status Found and not removing: {0}", me.UserID), 34779, 3);
                                    SWUSERST swtmp = new SWUSERST();
                                    swtmp.swyxuserid = me.UserID;
                                    swurst.Add(swtmp);
                                }
                                else
                                {
                                    initqueueid = 1087;
                                }
                                initqueueid = 1088;
                            }
                            initqueueid = 1090;
                            // Every selected user whose swyxuserid is not in swurst is added to
                            // the group and queued in checkusers for the status sync.
                            for (int i = 0; i < vgurst.Count; i++)
                            {
                                found = false;
                                for (int j = 0; j < swurst.Count; j++)
                                {
                                    if (swurst[j].swyxuserid == vgurst[i].swyxuserid)
                                    {
                                        found = true;
                                        break;
                                    }
                                }
                                if (!found)
                                {
                                    // The entry goes into checkusers before the add is tried, so
                                    // the user's status is synced even when adding it to the group
                                    // fails; of its fields, only swyxuserid and userid are read
                                    // later.
                                    CHECKUSERS ctmp = new CHECKUSERS();
                                    ctmp.swyxuserid = vgurst[i].swyxuserid;
                                    ctmp.userid = vgurst[i].userid;
                                    ctmp.ucstatus = -1;
                                    ctmp.persistentucstatus = -1;
                                    ctmp.vglogin = -1;
                                    checkusers.Add(ctmp);
                                    try
                                    {
                                        SWConfigDataClientLib.Proxies.Groups.MembershipEntry me = new SWConfigDataClientLib.Proxies.Groups.MembershipEntry();
                                        me.SetDefaultValues();
                                        me.GroupID = newgroupid;
                                        me.UserID = vgurst[i].swyxuserid;
                                        // Each new member is created with Position 1 in the group
                                        // identified by newgroupid.
                                        me.Position = 1;
                                        grpent.MembershipEntryCollection.Add(me);
                                        global_log_to_file(callingmodule, String.Format("ge.MembershipEntryCollection.Add groupid {0} swyxuserid {1}", newgroupid, vgurst[i].swyxuserid), 55555, 3);
                                        // Each addition is saved right away inside its own try, so
                                        // an exception is logged for that user and the loop moves
                                        // on to the next user.
                                        grpent.Update(true);
                                        ge.Update();

                                    }
                                    catch (Exception e)
                                    {
                                        global_log_to_file(callingmodule, String.Format("Error ({1}) in check_groupmembers_VisualGroups_Status (adding userid {2}) {0}", e.Message, initqueueid, vgurst[i].swyxuserid), 233, 3);
                                    }
                                    global_log_to_file(callingmodule, String.Format("check_groupmembers_VisualGroups_Status Adding : userid {0} swyxuserid {1} name {2}", vgurst[i].userid, vgurst[i].swyxuserid, vgurst[i].name), 34781, 3);
                                }
                            }
                        }
                    
            }
            // checkusers can only be non-empty when the group step above ran and added at least
            // one user.
            global_log_to_file(callingmodule, String.Format("Going to check the teamstatusupdate for : {0}", checkusers.Count), 3498, 3);
            if (checkusers.Count > 0)
            {
                int csuserindex = -1;
                int checkuserindex;
                string tmpuser = String.Empty;
                string tmppass = String.Empty;
                
                
                  // Separate credentials are fetched under "report"; the status sync runs only
                  // when this lookup succeeds.
                  if (get_swyxuserinfo("report", ref csuserindex, ref tmpuser, ref tmppass, false))
                {
                    
                        global_log_to_file(callingmodule, String.Format("check_groupmembers_VisualGroups_Status checkstatus with user {0}", csuser), 5601, 3);
                        SWConfigDataClientLib.Proxies.UserPhoneBook.UserPhoneBookEnum phbe;

                        using (var libManager = new SWConfigDataClientLib.LibManager())
                        {
                            // Logs in with username and password against a fixed local base URL,
                            // not the registry URL used elsewhere.
                            libManager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.UsernameToken;
                            libManager.WSBaseUrl = "127.0.0.1";
                            libManager.Username = tmpuser;
                            libManager.Password = tmppass;

                            phbe = libManager.GetUserPhoneBookEnum();

                        SWConfigDataClientLib.Proxies.UserPhoneBook.PBXPhoneBookPrimaryCollection colPhoneBookInfo;
                        // The whole PBX phone book is fetched once and matched against checkusers
                        // in memory.
                        colPhoneBookInfo = phbe.GetPBXPhoneBook("", false, true);
                        global_log_to_file(callingmodule, String.Format("check_groupmembers_VisualGroups_Status Get initial state for PB user(s): {0}", colPhoneBookInfo.Count), 2052, 3);
                        foreach (SWConfigDataClientLib.Proxies.UserPhoneBook.PBXPhoneBookEntry pbentry in colPhoneBookInfo)
                        {
                            // Entries with UserID 0 are skipped.
                            if (pbentry.UserID != 0)
                            {

                                checkuserindex = -1;
                                // Linear search of checkusers; checkuserindex stays -1 when the
                                // phone-book user was not added on this run.
                                for (int icheckuserindex = 0; icheckuserindex < checkusers.Count; icheckuserindex++)
                                {
                                    if (checkusers[icheckuserindex].swyxuserid == pbentry.UserID)
                                    {
                                        checkuserindex = icheckuserindex;
                                        break;
                                    }

                                }
                                global_log_to_file(callingmodule, String.Format("check_groupmembers_VisualGroups_StatusUpdate swyxuser{0} userid {1} status {2} ", pbentry.UserID, checkuserindex >= 0 ? checkusers[checkuserindex].userid : -1, pbentry.UserStatus), 2052, 3);

                                // Only users added to the group on this run get their status
                                // written, taken from the phone-book entry's UserStatus.
                                if (checkuserindex >= 0)
                                {
                                try
                                {
                                    // Parameters are added in the order the index-based settings
                                    // below expect; @result is an int output parameter whose value
                                    // is not read afterwards.
                                    using (SqlCommand mycom = new SqlCommand("svg_sp_updateuserucstatus", mycon))
                                    {
                                        mycom.CommandType = CommandType.StoredProcedure;
                                        mycom.Parameters.AddWithValue("@swyxuserid", pbentry.UserID);
                                        mycom.Parameters[0].SqlDbType = SqlDbType.Int;
                                        mycom.Parameters[0].Direction = ParameterDirection.Input;
                                        mycom.Parameters.AddWithValue("@ucstatus", pbentry.UserStatus);
                                        mycom.Parameters[1].SqlDbType = SqlDbType.Int;
                                        mycom.Parameters[1].Direction = ParameterDirection.Input;
                                        // frominit is sent as bit 0.
                                        mycom.Parameters.AddWithValue("@frominit", 0);
                                        mycom.Parameters[2].SqlDbType = SqlDbType.Bit;
                                        mycom.Parameters[2].Direction = ParameterDirection.Input;
                                        mycom.Parameters.AddWithValue("@result", "");
                                        mycom.Parameters[3].SqlDbType = SqlDbType.Int;
                                        mycom.Parameters[3].Direction = ParameterDirection.Output;
                                        mycom.ExecuteNonQuery();
                                    }
                                }
                                catch (Exception e)
                                {
                                    // A failed status update is only logged, and the loop moves on
                                    // to the next phone-book entry.
                                    global_log_to_file(callingmodule, String.Format("Error in check_groupmembers_VisualGroups_Status, update ucstatus: {0}", e.Message), 3481, 0);
                                }
                                }

                            }
                        }

                    }
                }
            }

            // Runs only for a positive queue id with call strategy 5, whether or not the group
            // step above ran.
            if (queuenameid > 0 && callstrategy == 5)
            {
                
                global_log_to_file(callingmodule, String.Format("check_groupmembers_VisualGroups_StatusUpdate quenameid > 0 && callstrategy = 5 "), 2058, 3);

                initqueueid = 1200;
                    // The inner join leaves out queue members without a waiting row; the last
                    // column is 1 when ucloginstatus is 1 or the heartbeat is less than one minute
                    // old, else 0.
                    s = "select svg_ta_users.userid, swyxuserid, ucstatus, persistentucstatus, case when ucloginstatus = 1 or dateadd(minute, 1, heartbeat) > getdate() then 1 else 0 end from svg_ta_users inner join svg_ta_queuewaitingusers on svg_ta_users.userid = svg_ta_queuewaitingusers.userid  where svg_ta_users.active = 1 and svg_ta_users.userid in (select userid from svg_ta_queuemembers where queuenameid = @queuenameid) order by swyxuserid ASC";
                    using (SqlCommand mycom = new SqlCommand(s, mycon))
                    {
                        mycom.Parameters.AddWithValue("@queuenameid", queuenameid);
                        rd = mycom.ExecuteReader();
                        if (rd.Read())
                        {
                            do
                            {
                                // Reset on every row so that a NULL column yields 0 rather than
                                // the previous row's value.
                                userid_tmp = 0;
                                swyxuserid_tmp = 0;
                                int tmpucstatus = 0;
                                int tmppersucstatus = 0;
                                int tmpvglogin = 0;

                                if (!rd.IsDBNull(0)) { userid_tmp = rd.GetInt32(0); }
                                if (!rd.IsDBNull(1)) { swyxuserid_tmp = rd.GetInt32(1); }
                                if (!rd.IsDBNull(2)) { tmpucstatus = rd.GetInt32(2); }
                                if (!rd.IsDBNull(3)) { tmppersucstatus = rd.GetInt32(3); }
                                if (!rd.IsDBNull(4)) { tmpvglogin = rd.GetInt32(4); }
                                CHECKUSERS tmp = new CHECKUSERS();
                                tmp.userid = userid_tmp;
                                tmp.swyxuserid = swyxuserid_tmp;
                                tmp.ucstatus = tmpucstatus;
                                tmp.persistentucstatus = tmppersucstatus;
                                tmp.vglogin = tmpvglogin;
                                queuemembers.Add(tmp);
                            } while (rd.Read());
                        }
                        rd.Close();
                    

                    }

                // queuemembers is empty when no active member of this queue has a waiting row, and
                // the delivery step below is then skipped.
                global_log_to_file(callingmodule, String.Format("check_groupmembers_VisualGroups_StatusUpdate checking {0} users in parallel group ", queuemembers.Count), 2059, 3);
                       
                    if (queuemembers.Count > 0)
                    {
                                    using (var libManager = new SWConfigDataClientLib.LibManager())
                                    {
                                        libManager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.UsernameToken;
                                        // Logs in with the credentials copied from
                                        // get_swyxuserinfo; when they are empty, the calls here
                                        // may throw and end up in the outer catch.
                                        libManager.Username = csuser;
                                        libManager.Password = cpwd;
                                        libManager.WSBaseUrl = get_registry_swyxadmin(callingmodule);

                                        // groupname is overwritten here, so from now on it names
                                        // the parallel group of this queue.
                                        groupname = String.Format("VisualGroups parallel {0}", queuenameid);

                                        SWConfigDataClientLib.Proxies.Groups.GroupEnum ge = libManager.GetGroupEnum();
                                        // Every group the name filter returns gets the flag
                                        // updates for all queue members.
                                        ge.ExecuteNameFilter(groupname);
                                        foreach (SWConfigDataClientLib.Proxies.Groups.GroupEntry grpent in ge.PrimaryCollection)
                                        {

                                            for (int iqueueuser = 0; iqueueuser < queuemembers.Count; iqueueuser++)
                                            {
                                            global_log_to_file(callingmodule, String.Format("check_groupmembers_VisualGroups_Status call delivery check for swyxuserid {0}  status {1} group {2}", queuemembers[iqueueuser].swyxuserid, queuemembers[iqueueuser].ucstatus, groupname), 2030, 3);
                                            try
                                            {
                                                // Blocks delivery when ucstatus or
                                                // persistentucstatus is 5, when either is 4 and
                                                // ignore_away is 0, or when vglogin is 0. For
                                                // example ucstatus 4, persistentucstatus 1,
                                                // ignore_away 0 and vglogin 1 is blocked.
                                                if (!(queuemembers[iqueueuser].ucstatus != 5 && (queuemembers[iqueueuser].ucstatus != 4 || ignore_away != 0) && (queuemembers[iqueueuser].persistentucstatus != 5) && (queuemembers[iqueueuser].persistentucstatus != 4 || ignore_away != 0)) || queuemembers[iqueueuser].vglogin == 0)
                                                {
                                                            ge.SetGroupCallDeliveryDisabledFlag(grpent.GroupID, queuemembers[iqueueuser].swyxuserid, true);
                                                    global_log_to_file(callingmodule, String.Format("check_groupmembers_VisualGroups_Status call delivery blocked for swyxuserid {0}  status {1} group {2}", queuemembers[iqueueuser].swyxuserid, queuemembers[iqueueuser].ucstatus, groupname), 2030, 3);
                                                }
                                                // The two conditions are separate ifs, not if/else:
                                                // delivery is allowed when ucstatus is 1, or
                                                // ucstatus is 4 with ignore_away exactly 1, and
                                                // vglogin is 1. For ucstatus 1, persistentucstatus 5
                                                // and vglogin 1, both branches run, and the enabling
                                                // call comes after the disabling one; when neither
                                                // holds, the flag is left unchanged.
                                                if (((queuemembers[iqueueuser].ucstatus == 1 || (queuemembers[iqueueuser].ucstatus == 4 && ignore_away == 1)) || queuemembers[iqueueuser].ucstatus == 1 || (queuemembers[iqueueuser].ucstatus == 4 && ignore_away == 1)) && (queuemembers[iqueueuser].vglogin == 1))
                                                    {
                                                        ge.SetGroupCallDeliveryDisabledFlag(grpent.GroupID, queuemembers[iqueueuser].swyxuserid, false);
                                                    global_log_to_file(callingmodule, String.Format("check_groupmembers_VisualGroups_Status call delivery allowed for swyxuserid {0}  status {1} group {2}", queuemembers[iqueueuser].swyxuserid, queuemembers[iqueueuser].ucstatus, groupname), 2031, 3);

                                                }

                                            }
                                            catch (Exception e)
                                            {
                                                // A failure for one member is logged and the loop
                                                // moves on to the next member.
                                                global_log_to_file(callingmodule, String.Format("Error ({1}) in check_groupmembers_VisualGroups_Status (setting call delivery blocked) {0}", e.Message, initqueueid), 333, 3);
                                            }
                                        }
                                    }
                                }
                            }
                        }
            // The per-user step runs only for a positive userid and rechecks every active
            // strategy-5 queue of that user.
            if (userid > 0)
            {

                initqueueid = 3200;
                // trace_VisualGroups_Status is reused here to hold the number of active strategy-5
                // queues the user belongs to.
                trace_VisualGroups_Status = 0;
                queuewaitingcount = 0;
                s = "select count(*) from svg_ta_queuenames where svg_ta_queuenames.active = 1 and svg_ta_queuenames.callstrategy = 5 and queuenameid in (select queuenameid from svg_ta_queuemembers where userid = @userid)";
                using (SqlCommand mycomt = new SqlCommand(s, mycon))
                {
                    mycomt.CommandType = CommandType.Text;
                    mycomt.Parameters.AddWithValue("@userid", userid);
                    trace_VisualGroups_Status = Convert.ToInt32(mycomt.ExecuteScalar());
                }
                if (trace_VisualGroups_Status > 0)
                {
                    initqueueid = 3300;
                    userswyxuserid = 0;
                    s = "select swyxuserid from svg_ta_users where userid = @userid";
                    using (SqlCommand mycomt = new SqlCommand(s, mycon))
                    {
                        mycomt.CommandType = CommandType.Text;
                        mycomt.Parameters.AddWithValue("@userid", userid);
                        // When no user row exists, ExecuteScalar returns null, which
                        // Convert.ToInt32 turns into 0, and the check below skips the step.
                        userswyxuserid = Convert.ToInt32(mycomt.ExecuteScalar());
                    }
                    if (userswyxuserid > 0)
                    {
                    initqueueid = 3400;
                    // Packs three values into one int: ucstatus * 100 + persistentucstatus, plus
                    // 10000 when logged in or the heartbeat is under a minute old. For example
                    // ucstatus 1, persistentucstatus 4 and logged in give 10104; the decoding
                    // assumes both statuses lie between 0 and 99.
                    s = "select ucstatus * 100 + persistentucstatus + case when ucloginstatus = 1 or dateadd(minute, 1, heartbeat) > getdate() then 10000 else 0 end  from svg_ta_queuewaitingusers where userid = @userid";
                    tmpexistingstate = 0;

                    using (SqlCommand mycomt = new SqlCommand(s, mycon))
                    {
                        mycomt.CommandType = CommandType.Text;
                        mycomt.Parameters.AddWithValue("@userid", userid);
                        // With no waiting row the result is 0, so the login digit is 0 and every
                        // group below is blocked.
                        tmpexistingstate = Convert.ToInt32(mycomt.ExecuteScalar());
                    }
                    using (var libManager = new SWConfigDataClientLib.LibManager())
                    {
                        libManager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.UsernameToken;
                        libManager.Username = csuser;
                        libManager.Password = cpwd;
                        libManager.WSBaseUrl = get_registry_swyxadmin(callingmodule);

                        initqueueid = 3500;
                        // Lists the queue id and ignore_away of each active strategy-5 queue the
                        // user is in; the call-delivery rule is applied per queue with that
                        // queue's own ignore_away.
                        s = "select queuenameid,  ignore_away from svg_ta_queuenames where svg_ta_queuenames.active = 1 and svg_ta_queuenames.callstrategy = 5 and queuenameid in (select queuenameid from svg_ta_queuemembers where userid = @userid)";
                        using (SqlCommand mycomt = new SqlCommand(s, mycon))
                        {
                            mycomt.Parameters.AddWithValue("@userid", userid);
                            rd = mycomt.ExecuteReader();
                            if (rd.Read())
                            {
                                do
                                {
                                    tmpqueuenameid = 0;
                                    tmpignore_away = 0;
                                    if (!rd.IsDBNull(0)) { tmpqueuenameid = rd.GetInt32(0); }
                                    // ignore_away is read as a bit and mapped to 1 or 0.
                                    if (!rd.IsDBNull(1)) { tmpignore_away = rd.GetBoolean(1) ? 1 : 0; }

                                    // Each queue maps to its parallel group by name; a queue
                                    // without such a group produces no flag change.
                                    groupname = String.Format("VisualGroups parallel {0}", tmpqueuenameid);

                                    SWConfigDataClientLib.Proxies.Groups.GroupEnum ge = libManager.GetGroupEnum();
                                    ge.ExecuteNameFilter(groupname);
                                    foreach (SWConfigDataClientLib.Proxies.Groups.GroupEntry grpent in ge.PrimaryCollection)
                                    {
                                        global_log_to_file(callingmodule, String.Format("check_groupmembers_VisualGroups_Status call delivery check for swyxuserid {0}  status {1} group {2} tmpignore_away {3} status1 {4} status2 {5} ", userswyxuserid, tmpexistingstate, groupname, tmpignore_away, tmpexistingstate % 100, Convert.ToInt32(tmpexistingstate / 100)), 2030, 3);
                                        try
                                        {

                                            // Decodes persistentucstatus as state % 100, ucstatus
                                            // as (state % 10000) / 100 and login as state / 10000.
                                            // Delivery is blocked when either status is 5, when
                                            // either is 4 and ignore_away is 0, or when not logged
                                            // in. For 10104 with ignore_away 0 this is blocked,
                                            // because the persistent status is 4.
                                            if (!(tmpexistingstate % 100 != 5 && Convert.ToInt32(((tmpexistingstate % 10000) / 100)) != 5 && (tmpexistingstate % 100 != 4 && Convert.ToInt32(((tmpexistingstate % 10000) / 100)) != 4 || tmpignore_away != 0)) || (tmpexistingstate / 10000) == 0)
                                            {
                                                ge.SetGroupCallDeliveryDisabledFlag(grpent.GroupID, userswyxuserid, true);
                                                global_log_to_file(callingmodule, String.Format("check_groupmembers_VisualGroups_Status call delivery blocked for swyxuserid {0}  status {1} group {2}", userswyxuserid, tmpexistingstate, groupname), 2030, 3);
                                            }
                                            else if ( ( (tmpexistingstate % 100 == 1 || Convert.ToInt32(((tmpexistingstate % 10000) / 100)) == 1 || (tmpexistingstate % 100 == 4 || Convert.ToInt32(((tmpexistingstate % 10000) / 100)) == 4) && tmpignore_away == 1)) && (tmpexistingstate / 10000) == 1 )
                                            {
                                                // Reached only when not blocked: delivery is enabled
                                                // when either status is 1, or either is 4 with
                                                // ignore_away 1, and the login digit is 1. For 10104
                                                // with ignore_away 1 it is enabled; for any other
                                                // state the flag is left as it is.
                                                ge.SetGroupCallDeliveryDisabledFlag(grpent.GroupID, userswyxuserid, false);
                                                global_log_to_file(callingmodule, String.Format("check_groupmembers_VisualGroups_Status call delivery allowed for swyxuserid {0}  status {1} group {2}", userswyxuserid, tmpexistingstate, groupname), 2030, 3);
                                            }

                                        }
                                        catch (Exception e)
                                        {
                                            // A failure for one group is logged and the loop moves
                                            // on to the next group or queue.
                                            global_log_to_file(callingmodule, String.Format("Error ({1}) in check_groupmembers_VisualGroups_Status (setting SetGroupCallDeliveryDisabledFlag) {0}", e.Message, initqueueid), 633, 3);
                                        }
                                    }
                                } while (rd.Read());
                            }
                            // Closed after all of the user's queues are processed, with the
                            // LibManager still in scope.
                            rd.Close();


                        }
                



                    }
                    }
                }
            }
            }
    } catch (Exception e)
            {
                // Logs the step marker and the last SQL text held in s, which narrows down which
                // stage and query were active when the exception came.
                global_log_to_file(callingmodule, String.Format("Error ({1}) in check_groupmembers_VisualGroups_Status (swyxpart) {0}, executestring {2}", e.Message, initqueueid, s), 33, 0);
            }
          // Closed explicitly after the inner catch; leaving the using disposes the connection as
          // well.
          mycon.Close();



        }

      // The lists are local, so clearing them affects nothing after the method returns.
      vgurst.Clear();
      swurst.Clear();
      checkusers.Clear();
      queuemembers.Clear();
    }
    catch (Exception e)
    {
        // Reached for failures outside the inner try, such as opening the connection, reading the
        // trace setting, selecting the users or registering logins, and also for exceptions raised
        // inside the inner catch.
        global_log_to_file(callingmodule, String.Format("Error {1} in check_groupmembers_VisualGroups_Status: {0}", e.Message, initqueueid), 3479, 0);
        vgurst.Clear();
        swurst.Clear();
        checkusers.Clear();
        queuemembers.Clear();
        // A second entry logs the same message with the step marker raised by 2000 and its own log
        // code.
        global_log_to_file(callingmodule, String.Format("Error {1} in check_groupmembers_VisualGroups_Status: {0}", e.Message, (initqueueid + 2000)), 13479, 0);

    }
}
}
