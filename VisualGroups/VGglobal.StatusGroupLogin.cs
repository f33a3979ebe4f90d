/*
 * Couples a user's login and logout to membership of the "VisualGroups_Status" group held by the
 * configuration service reached through SWConfigDataClientLib, and records the login state in the
 * SQL database. On login, the add method resolves the active database user, requires queue
 * membership and a pass from testlicense, makes sure the group, a presence signal relation and the
 * user's membership exist, then calls svg_sp_registerlogin. On logout, the delete method removes
 * the membership unless a wallboardtrace setting turns that off, then calls
 * svg_sp_updateuserucloginstatus. Both methods log failures instead of throwing, and both end with
 * check_groupmembers_VisualGroups_Status unless they returned early. testlicense usually answers
 * true without any query unless told to always check, and uploadsoundfiles_VG_login_user_static
 * pushes the .wav files of the install folder's ecr\VG_Login_user directory to one user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;

public partial class VGglobal
{

    /// <summary>
    /// Returns -1 when swyxvguserid has no active svg_ta_users row or no svg_ta_queuemembers rows,
    /// -2 when testlicense refuses, and 0 otherwise, including after a caught and logged exception.
    /// The early returns sit inside the try, so they skip check_groupmembers_VisualGroups_Status at
    /// the end. swyxvguserid is used both as the database key and as the member id added to the
    /// group.
    /// </summary>
    public static int add_swyxuserid_to_VisualGroups_Status_and_login(string callingmodule, int swyxvguserid, string ipaddress)
    {
        int res = 0;
        // -1 means "group not found yet"; the create branch below depends on this value being left
        // unchanged when the name scan finds nothing.
        int swyxgroupidstatus = -1;

        string swyx_groupname = "VisualGroups_Status";

        // Set before risky steps so the catch blocks can log roughly where a failure happened.
        // Some values (800, 801, 102, 103) are assigned in more than one place, so a logged value
        // can point to several spots.
        int checkpoint = 0;
        global_log_to_file(callingmodule, String.Format("Trying to add swyxuserid {0} to  VisualGroups_Status ", swyxvguserid), 200, 4);

        string swyxusername = string.Empty;
        string swyxpassword = string.Empty;
        int swyxid = 0;
        string swyxusername_confirmed = string.Empty;
        string swyxpassword_status = string.Empty;
        int swyxid_status = 0;

        int usercount;
        bool alreadyfound = false;
        int vguserid = 0;

        // Stays true when the status user already exists. It becomes false only if creating that
        // user fails, which skips all group and signal work but still lets the database login
        // below go ahead.
        bool createuser_status = true;

        try
        {
            string generalConnectionString = get_registry_generalconnectionstring(callingmodule);
            // Closed in the finally block rather than by a using, so the early returns further
            // down still release it.
            SqlConnection cn = new SqlConnection(generalConnectionString);
            try
            {
                cn.Open();
                //get vguserid from the swyxid
                string commandstring = String.Format("select count(*) from svg_ta_users where swyxuserid = {0} and active = 1", swyxvguserid);

                using (SqlCommand comm = new SqlCommand(commandstring, cn))
                {
                    checkpoint = 702;
                    // The count comes first so the userid query runs only when an active row
                    // exists; with no row, vguserid stays 0 and the next check returns -1.
                    usercount = (int)comm.ExecuteScalar();
                    checkpoint = 703;
                }
                if (usercount > 0)
                {
                    commandstring = String.Format("select isnull(userid, 0) from svg_ta_users where swyxuserid = {0} and active = 1", swyxvguserid);
                    checkpoint = 800;
                    checkpoint = 801;
                    using (SqlCommand comm = new SqlCommand(commandstring, cn))
                    {
                        checkpoint = 802;
                        // isnull maps a null userid to 0, which then counts as an unknown user. If
                        // several active rows share the swyx id, ExecuteScalar takes the first
                        // row's value.
                        vguserid = (int)comm.ExecuteScalar();
                        checkpoint = 803;
                    }
                }
                checkpoint = 100;
                global_log_to_file(callingmodule, String.Format("vguserid = {0}",vguserid), 38, 4);
                checkpoint = 101;
                if (vguserid == 0)
                    //if not a VisualGroups user simply return
                {
                    checkpoint = 102;
                    global_log_to_file(callingmodule, String.Format("Not a VG user or not coupled to any campaigns."), 32, 4);
                    checkpoint = 103;
                    res = -1;
                    return res;
                }
                // The user must belong to at least one queue before a license is spent. For
                // example, a known user with zero queuemembers rows returns -1 here.
                commandstring = string.Format("select count(*) from svg_ta_queuemembers where userid = {0}", vguserid);

                using (SqlCommand comm = new SqlCommand(commandstring, cn))
                {
                    checkpoint = 1802;
                    usercount = (int)comm.ExecuteScalar();
                    checkpoint = 1803;
                }
                checkpoint = 800;
                if (usercount == 0)
                    //if not coupled to any campaigns simply return
                {
                    checkpoint = 102;
                    global_log_to_file(callingmodule, String.Format("Not coupled to any campaigns."), 32, 4);
                    checkpoint = 103;
                    res = -1;
                    return res;
                }
                checkpoint = 801;

                // check if we have an appropriate license
                checkpoint = 200;
                int numberofviewinguserlicenses;
                // alwayscheck is true, so testlicense never takes its random shortcut here. The
                // swyxuserid argument of 0 is not used because vguserid is positive at this point.
                bool licenseavailable = testlicense(callingmodule, true, true, vguserid, 0, out numberofviewinguserlicenses);

                if (licenseavailable == false)
                {
                    global_log_to_file(callingmodule, String.Format("No more userlicenses available."), 32, 0);
                    return -2;
                    // no more licenses available
                }
                // Any failure in the configuration-service part is logged by the catch below, and
                // the method still continues to the database login.
                try
                {
                    // The call with the flag set to true supplies the credentials for Basic
                    // authentication. The call with false fills swyxid_status, the user that
                    // receives presence signals. When that call reports false, the status user is
                    // created, and swyxid_status is passed by ref so the creation can set it.
                    if (get_swyxuserinfo(callingmodule, ref swyxid, ref swyxusername, ref swyxpassword, true))
                    {
                        if (!get_swyxuserinfo(callingmodule, ref swyxid_status, ref swyxusername_confirmed, ref swyxpassword_status, false))
                        {
                            using (SWConfigDataClientLib.LibManager libManager = new SWConfigDataClientLib.LibManager())
                            {
                                // This manager is used only for the creation step and is disposed
                                // before the group work, which opens its own manager with the same
                                // settings.
                                libManager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.Basic;
                                libManager.Username = swyxusername;
                                libManager.Password = swyxpassword;
                                libManager.WSBaseUrl = get_registry_swyxadmin(callingmodule);
                                // create user if not already done so or password is not correctly yet in the Confirm table
                                if (!create_swyxuser_and_swyxpassword_choice("admin", libManager, ref swyxid_status, swyxusername, swyxpassword, false, 44))
                                {
                                    global_log_to_file(callingmodule, String.Format("Error creating VG_Status_user"), 133, 0);
                                    createuser_status = false;
                                }
                            }
                        }
                        if (createuser_status)
                        {
                            using (SWConfigDataClientLib.LibManager libManager = new SWConfigDataClientLib.LibManager())
                            {

                                libManager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.Basic;
                                libManager.Username = swyxusername;
                                libManager.Password = swyxpassword;
                                libManager.WSBaseUrl = get_registry_swyxadmin(callingmodule);

                                SWConfigDataClientLib.Proxies.Admin.AdminFacade adminFacade = libManager.GetAdminFacade();

                                SWConfigDataClientLib.Proxies.Admin.GroupAdminView1PrimaryCollection groupAdminViewPrimaryCollection = adminFacade.GetGroupAdminView1();
                                // Matches the name without regard to case, and the first match
                                // wins. No match leaves swyxgroupidstatus at -1.
                                foreach (SWConfigDataClientLib.Proxies.Admin.GroupAdminView1Entry groupEntry in groupAdminViewPrimaryCollection)
                                {
                                    if (String.Compare(groupEntry.Name, swyx_groupname, true) == 0)
                                    {
                                        swyxgroupidstatus = groupEntry.GroupID;
                                        break;
                                    }
                                }

                                SWConfigDataClientLib.Proxies.Groups.GroupEnum groupEnum = libManager.GetGroupEnum();


                                if (swyxgroupidstatus == -1)
                                {
                                    // not found, create it
                                    SWConfigDataClientLib.Proxies.Groups.GroupEntry newGroupEntry = new SWConfigDataClientLib.Proxies.Groups.GroupEntry();
                                    // Defaults are applied before the name and comment are set.
                                    // Update then commits the new group; its id is not read here
                                    // but found again by the name filter below.
                                    newGroupEntry.SetDefaultValues();

                                    newGroupEntry.Name = swyx_groupname;
                                    newGroupEntry.Comment = "Group used for signalling status to VisualGroups, please don't remove";

                                    groupEnum.PrimaryCollection.Add(newGroupEntry);
                                    groupEnum.Update();
                                }

                                // re-open with active groups to find the correct id
                                groupEnum.ExecuteNameFilter(swyx_groupname);
                                // Every entry returned by the name filter is handled in full, so
                                // each matching group gets the signal relation and the membership.
                                // swyxgroupidstatus ends up holding the last entry's id.
                                foreach (SWConfigDataClientLib.Proxies.Groups.GroupEntry ge in groupEnum.PrimaryCollection)
                                {

                                    swyxgroupidstatus = ge.GroupID;

                                    //just a check
                                    SWConfigDataClientLib.Proxies.Admin.SignalRelationPrimaryCollection sigprim = adminFacade.GetAllSignalRelations();

                                    global_log_to_file(callingmodule, String.Format("Analysing  signal relation of groupid {0}, number of relations {1}...", swyxgroupidstatus, sigprim.Count), 155, 4);

                                    alreadyfound = false;
                                    if (sigprim.Count > 0)
                                    {
                                        for (int i = 0; i < sigprim.Count; i++)
                                        {
                                            // Relations with a null group, target or type are
                                            // skipped, so only fully set presence relations from
                                            // this group to swyxid_status count as already
                                            // present.
                                            if (!(sigprim[i].IsGroupIdNull || sigprim[i].IsSignalToUserIdNull || sigprim[i].IsTypeNull))
                                            {
                                                if (sigprim[i].Type == SWConfigDataClientLib.Proxies.Admin.SignalType.Presence)
                                                {
                                                    if (sigprim[i].SignalToUserId == swyxid_status && sigprim[i].GroupId == swyxgroupidstatus)
                                                    {
                                                        //signal relation already exist
                                                        alreadyfound = true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // If adding the relation fails, the error is logged with the
                                    // checkpoint and the membership step below still runs.
                                    if (!alreadyfound)
                                    {
                                        SWConfigDataClientLib.Proxies.Admin.SignalRelationEntry relationEntry;

                                        try
                                        {
                                            global_log_to_file(callingmodule, String.Format("Adding signal relation to groupid {0}", swyxgroupidstatus), 155, 4);
                                            relationEntry = new SWConfigDataClientLib.Proxies.Admin.SignalRelationEntry();
                                            relationEntry.SetDefaultValues();
                                            checkpoint = 800;
                                            checkpoint = 900;
                                            relationEntry.GroupId = swyxgroupidstatus;
                                            relationEntry.Type = SWConfigDataClientLib.Proxies.Admin.SignalType.Presence;
                                            relationEntry.SignalToUserId = swyxid_status;
                                            checkpoint = 888;
                                            adminFacade.AddSignalRelation(relationEntry);
                                        }
                                        catch (Exception exb)
                                        {
                                            global_log_to_file(callingmodule, String.Format("Error ({1}) in add_swyxuserid_to_VisualGroups_Status_and_login add signal relation, swyx part {0}", exb.Message, checkpoint), 5433, 0);
                                        }
                                    }

                                    // The key is checked as (user id, group id), so a user who is
                                    // already a member is not added twice.
                                    if (!ge.MembershipEntryCollection.ContainsObjectByPrimaryKey(swyxvguserid, swyxgroupidstatus))
                                    {
                                        global_log_to_file(callingmodule,String.Format("Before adding swyxuserid {0} to groupid {1}", swyxvguserid, swyxgroupidstatus), 55, 4);
                                        SWConfigDataClientLib.Proxies.Groups.MembershipEntry memberEntry = new SWConfigDataClientLib.Proxies.Groups.MembershipEntry();
                                        memberEntry.SetDefaultValues();

                                        memberEntry.GroupID = swyxgroupidstatus;
                                        memberEntry.UserID = swyxvguserid;
                                        // New members are added with Position 1 and the default
                                        // values for everything else.
                                        memberEntry.Position = 1;
                                        ge.MembershipEntryCollection.Add(memberEntry);
                                        global_log_to_file(callingmodule,String.Format("ge.MembershipEntryCollection.Add groupid {0} swyxuserid {1}", swyxgroupidstatus, swyxvguserid), 55558, 3);
                                        // The entry is updated first and then the whole
                                        // enumeration, which commits the new membership.
                                        ge.Update(true);
                                        groupEnum.Update();
                                        global_log_to_file(callingmodule,String.Format("After adding swyxuserid to groupid", swyxvguserid, swyxgroupidstatus), 55, 4); 


                                    }
                                    else
                                    {
                                        global_log_to_file(callingmodule,String.Format("Already in group swyxuserid {0} to groupid {1}", swyxvguserid, swyxgroupidstatus), 55, 4);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception exa)
                {
                    global_log_to_file(callingmodule, String.Format("Error ({1}) in add_swyxuserid_to_VisualGroups_Status_and_login, swyx part {0}", exa.Message, checkpoint), 433, 0);
                }
                // Login user, actually store numbers so that they can be matched to the correct user
                commandstring = string.Format("select name from svg_ta_users where swyxuserid = {0}", swyxvguserid);
                // This query has no active filter. Convert.ToString turns a missing row or NULL
                // into an empty string. It also overwrites swyxusername, which held the login
                // credential until now, so code placed after this line gets the stored name, not
                // the credential.
                using (SqlCommand comm = new SqlCommand(commandstring, cn))
                {
                    swyxusername = Convert.ToString(comm.ExecuteScalar());
                }

                // Parameters are addressed by index after each AddWithValue, so the order in which
                // they are added must stay userid, swyxusername, ipaddress, loginorigin to match
                // indexes 0 to 3.
                using (SqlCommand cm = new SqlCommand("svg_sp_registerlogin", cn))
                {
                    cm.CommandType = System.Data.CommandType.StoredProcedure;

                    // userid
                    cm.Parameters.AddWithValue("@userid", vguserid);
                    cm.Parameters[0].SqlDbType = System.Data.SqlDbType.Int;
                    cm.Parameters[0].Direction = System.Data.ParameterDirection.Input;
                    // username
                    cm.Parameters.AddWithValue("@swyxusername", swyxusername);
                    cm.Parameters[1].SqlDbType = System.Data.SqlDbType.VarChar;
                    // Both string parameters are sent as varchar with size 50.
                    cm.Parameters[1].Size = 50;
                    cm.Parameters[1].Direction = System.Data.ParameterDirection.Input;
                    // ipaddress
                    cm.Parameters.AddWithValue("@ipaddress", ipaddress);
                    cm.Parameters[2].SqlDbType = System.Data.SqlDbType.VarChar;
                    cm.Parameters[2].Size = 50;
                    cm.Parameters[2].Direction = System.Data.ParameterDirection.Input;
                    // loginorigin
                    cm.Parameters.AddWithValue("@loginorigin", 2);
                    cm.Parameters[3].SqlDbType = System.Data.SqlDbType.Int;
                    cm.Parameters[3].Direction = System.Data.ParameterDirection.Input;

                    cm.ExecuteNonQuery();
                }

            }
            finally
            {
                if (cn != null) cn.Dispose();
            }
        }
        catch (Exception exm)
        {
            global_log_to_file(callingmodule, String.Format("Error ({1}) in add_swyxuserid_to_VisualGroups_Status_and_login {0}", exm.Message, checkpoint), 533, 0);
        }
        // Reached after success and after a caught exception. If the failure came before the user
        // lookup finished, vguserid is still 0 when passed here.
        check_groupmembers_VisualGroups_Status(callingmodule, false, 0, -1, -1, -1, vguserid);
        return res;
    }

    /// <summary>
    /// Returns 0 on every path. An unknown or inactive swyx id returns right after the lookup, so
    /// neither the stored procedure nor check_groupmembers_VisualGroups_Status runs for it.
    /// </summary>
    public static int delete_swyxuserid_from_VisualGroups_Status_and_logout(string callingmodule, int swyxvguserid)
    {
        int res = 0;
        string swyx_groupname = "VisualGroups_Status";
        int checkpoint = 0;
        global_log_to_file(callingmodule, String.Format("Trying to delete swyxuserid {0} to  VisualGroups_Status ", swyxvguserid), 200, 4);

        string swyxusername = string.Empty;
        string swyxpassword = string.Empty;

        int checknoof;
        int vguserid = 0;

        // Set only when exactly one wallboardtrace row carries one of the listed values. For
        // example, a count of 0 or 2 leaves group removal on.
        bool signalcompareisoff = false;

        try
        {
            string generalConnectionString = get_registry_generalconnectionstring(callingmodule);
            using (SqlConnection cn = new SqlConnection(generalConnectionString))
            {
                cn.Open();
                //get vguserid from the swyxid
                string commandstring = String.Format("select count(*) from svg_ta_users where swyxuserid = {0} and active = 1", swyxvguserid);

                using (SqlCommand comm = new SqlCommand(commandstring, cn))
                {
                    checkpoint = 702;
                    checknoof = (int)comm.ExecuteScalar();
                    checkpoint = 703;
                }
                if (checknoof > 0)
                {
                    commandstring = String.Format("select isnull(userid, 0) from svg_ta_users where swyxuserid = {0} and active = 1", swyxvguserid);
                    using (SqlCommand comm = new SqlCommand(commandstring, cn))
                    {
                        vguserid = (int)comm.ExecuteScalar();
                    }
                }
                if (vguserid == 0)
                    //if not a VisualGroups user simply return
                {
                    res = 0;
                    return res;
                }

                checknoof = 0;
                commandstring = "select count(*) from svg_ta_globalsettings where settingname = 'wallboardtrace' and (settingvalue = '1' or settingvalue = '2' or settingvalue = '4' or settingvalue = '5' or settingvalue = '6')";
                using (SqlCommand comm = new SqlCommand(commandstring, cn))
                {
                    comm.CommandType = System.Data.CommandType.Text;
                    // Convert.ToInt32 is used instead of a cast to read the count.
                    checknoof = Convert.ToInt32(comm.ExecuteScalar());
                }
                if (checknoof == 1) { signalcompareisoff = true; }
                if (!signalcompareisoff)
                {
                    try
                    {
                        // Unlike the add method, this manager signs in with an OAuth2 token from
                        // get_accesstoken rather than Basic user credentials.
                        using (SWConfigDataClientLib.LibManager libManager = new SWConfigDataClientLib.LibManager())
                        {
                            libManager.WSBaseUrl = get_registry_swyxadmin(callingmodule);
                            libManager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.OAuth2;
                            libManager.EncodedJasonWebToken = get_accesstoken(callingmodule, null);

                            SWConfigDataClientLib.Proxies.Groups.GroupEnum groupEnum = libManager.GetGroupEnum();
                            groupEnum.ExecuteNameFilter(swyx_groupname);
                            foreach (SWConfigDataClientLib.Proxies.Groups.GroupEntry ge in groupEnum.PrimaryCollection)
                            {
                                int count = ge.MembershipEntryCollection.Count;
                                // Walks the members from the last one back and stops after the
                                // first match. At most one membership per matching group is
                                // removed per call, and each removal is committed at once by
                                // groupEnum.Update.
                                for (int i = count - 1; i >= 0; i--)
                                {

                                    SWConfigDataClientLib.Proxies.Groups.MembershipEntry me = ge.MembershipEntryCollection[i];
                                    if (me.UserID == swyxvguserid)
                                    {
                                        ge.MembershipEntryCollection.Remove(me);
                                        global_log_to_file(callingmodule, String.Format("ge.MembershipEntryCollection.Add groupid {0} swyxuserid {1}", ge.GroupID, swyxvguserid), 55560, 3);
                                        groupEnum.Update();
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception exb)
                    {
                        global_log_to_file(callingmodule, String.Format("Error ({1}) in delete_swyxuserid_from_VisualGroups_Status_and_logout (swyxpart) {0}", exb.Message, checkpoint), 33, 0);
                    }
                }
                // Runs even when group removal was skipped by the setting or failed inside its own
                // try. It sets ucloginstatus to 0 for the swyx id.
                using (SqlCommand cm = new SqlCommand("svg_sp_updateuserucloginstatus", cn))
                {
                    cm.CommandType = System.Data.CommandType.StoredProcedure;

                    // swyxid
                    cm.Parameters.AddWithValue("@swyxuserid", swyxvguserid);
                    // Parameters are addressed by index, so the order swyxuserid, ucloginstatus,
                    // result must match indexes 0 to 2.
                    cm.Parameters[0].SqlDbType = System.Data.SqlDbType.Int;
                    cm.Parameters[0].Direction = System.Data.ParameterDirection.Input;
                    // ucloginstatus
                    cm.Parameters.AddWithValue("@ucloginstatus", 0);
                    cm.Parameters[1].SqlDbType = System.Data.SqlDbType.Int;
                    cm.Parameters[1].Direction = System.Data.ParameterDirection.Input;
                    cm.Parameters.AddWithValue("@result", "");
                    cm.Parameters[2].SqlDbType = System.Data.SqlDbType.Int;
                    cm.Parameters[2].Direction = System.Data.ParameterDirection.Output;

                    cm.ExecuteNonQuery();
                }
            }



        }
        catch (Exception exm)
        {
            global_log_to_file(callingmodule, String.Format("Error ({1}) in delete_swyxuserid_from_VisualGroups_Status_and_logout {0}", exm.Message, checkpoint), 33, 0);
        }
        check_groupmembers_VisualGroups_Status(callingmodule, false, 0, -1, -1, -1, vguserid); // make sure we have emptied the bean to refresh the status
        return res;
    }

    /// <summary>
    /// Decides whether a user may take a license. primaryscreen picks queue/user licensing and
    /// alwayscheck turns off the random shortcut. vguserid is used when positive; otherwise
    /// cur_userid comes from a query keyed by swyxuserid. licensesystem returns the system reported
    /// by get_licenses_glob, or -1 when no check ran.
    /// </summary>
    public static bool testlicense(string callingmodule, bool primaryscreen, bool alwayscheck, int vguserid, int swyxuserid, out int licensesystem)
    {
        int cur_userid = -1;
        int max_vg_enhanced_license = 0;
        int max_vg_standard_license = 0;
        int max_vg_supervisor_license = 0;
        licensesystem = -1;

        bool enhancedisset = false;

        bool result = false;
        bool licensechecked = false;
        global_log_to_file(callingmodule, String.Format("testlicense"), 33, 4);

        // Without alwayscheck, the full check runs only when the current millisecond (0 to 999)
        // modulo 900 is 37, which happens at 37 and 937. Every other call returns true without any
        // query or license lookup.
        if (((DateTime.Now).Millisecond % 900 != 37) && (alwayscheck == false))
        {
            result = true;
        }
        else
        {

            if (vguserid > 0)
            {
                cur_userid = vguserid;
            }
            else
            {
                string generalConnectionString = get_registry_generalconnectionstring(callingmodule);
                using (SqlConnection cn = new SqlConnection(generalConnectionString))
                {
                    cn.Open();

                    string commandstring = string.Format("select count(*) from svg_ta_users where swyxuserid = {0}", swyxuserid);
                    using (SqlCommand comm = new SqlCommand(commandstring, cn))
                    {
                        global_log_to_file(callingmodule, commandstring, 344, 4);
                        cur_userid = (int)comm.ExecuteScalar();
                    }
                }
            }
            // Fills enhancedisset, the enhanced, standard and supervisor limits, and licensesystem
            // for cur_userid. Everything below decides only from these values and the database
            // counts.
            get_licenses_glob(callingmodule, 1, cur_userid, ref enhancedisset, ref max_vg_enhanced_license, ref max_vg_standard_license, ref licensesystem, ref max_vg_supervisor_license, 1);
            global_log_to_file(callingmodule, String.Format("userid = {4} Licensesystem = {0} , enhanced = {1} numberenhanced = {2} numberstandard = {3} number supervisor {4}", licensesystem, enhancedisset, max_vg_enhanced_license, max_vg_standard_license, cur_userid, max_vg_supervisor_license), 344, 3);
            licensechecked = true;
            if (primaryscreen)
            {
                // For license systems 0 and 1, any nonzero enhanced or standard limit is enough,
                // without counting users.
                if (licensesystem == 0)
                {
                    if ((max_vg_enhanced_license > 0) || (max_vg_standard_license > 0))
                    {
                        result = true;
                    }
                }
                if (licensesystem == 1)
                {
                    if ((max_vg_enhanced_license > 0) || (max_vg_standard_license > 0))
                    {
                        result = true;
                    }
                }
                // For systems 2 to 4, the user passes only when the number of other counted users
                // stays below enhanced plus standard. Any other licensesystem value with
                // primaryscreen leaves the result false.
                if ((licensesystem == 2) || (licensesystem == 3) || (licensesystem == 4))
                {
                    // in this case the total number of accounts 
                    int itotalaccounts = max_vg_standard_license + max_vg_enhanced_license + 2;
                    string executestring = string.Empty;
                    if ((max_vg_enhanced_license > 0) || (max_vg_standard_license > 0))
                    {
                        string generalConnectionString = get_registry_generalconnectionstring(callingmodule);
                        try
                        {
                            using (SqlConnection cn = new SqlConnection(generalConnectionString))
                            {
                                cn.Open();
                                if (max_vg_supervisor_license == 0)
                                {
                                    // Counts joined rows of active users other than cur_userid
                                    // that are logged in with a nonzero ucstatus, or whose
                                    // heartbeat is less than one minute old.
                                    executestring = string.Format("select count(*) from svg_ta_queuewaitingusers inner join svg_ta_users on svg_ta_queuewaitingusers.userid = svg_ta_users.userid where svg_ta_users.active = 1 and svg_ta_users.userid <> {0} and ((ucloginstatus = 1 and ucstatus != 0) or dateadd(minute, 1, heartbeat) > getdate())", cur_userid);
                                    global_log_to_file(callingmodule, executestring, 14344, 3);
                                    using (SqlCommand comm = new SqlCommand(executestring, cn))
                                    {
                                        global_log_to_file(callingmodule, executestring, 1344, 3);
                                        itotalaccounts = (int)comm.ExecuteScalar();
                                    }
                                }
                                else
                                {
                                    // With supervisor licenses, the active users with role 2 are
                                    // counted first to compare them with the supervisor limit.
                                    itotalaccounts = 0;
                                    executestring = string.Format("select count(*) from svg_ta_users where svg_ta_users.active = 1 and role = 2 ");
                                    global_log_to_file(callingmodule, executestring, 24344, 3);
                                    using (SqlCommand comm = new SqlCommand(executestring, cn))
                                    {
                                        global_log_to_file(callingmodule, executestring, 31344, 3);
                                        itotalaccounts = (int)comm.ExecuteScalar();
                                    }
                                    // When role 2 users outnumber supervisor licenses, all active
                                    // users count, supervisors included, as in the branch without
                                    // supervisor licenses.
                                    if (itotalaccounts > max_vg_supervisor_license)
                                    {
                                        // we have connected supervisors so we need them for sure
                                        executestring = string.Format("select count(*) from svg_ta_queuewaitingusers inner join svg_ta_users on svg_ta_queuewaitingusers.userid = svg_ta_users.userid where svg_ta_users.active = 1 and svg_ta_users.userid <> {0} and ((ucloginstatus = 1 and ucstatus != 0) or dateadd(minute, 1, heartbeat) > getdate())", cur_userid);
                                        global_log_to_file(callingmodule, executestring, 44344, 3);
                                        using (SqlCommand comm = new SqlCommand(executestring, cn))
                                        {
                                            global_log_to_file(callingmodule, executestring, 51344, 3);
                                            itotalaccounts = (int)comm.ExecuteScalar();
                                        }
                                    }
                                    else
                                    {
                                        itotalaccounts = 0;
                                        executestring = string.Format("select count(*) from svg_ta_users where svg_ta_users.active = 1 and svg_ta_users.userid = {0} and role = 2", cur_userid);
                                        global_log_to_file(callingmodule, executestring, 64344, 3);
                                        using (SqlCommand comm = new SqlCommand(executestring, cn))
                                        {
                                            global_log_to_file(callingmodule, executestring, 71344, 3);
                                            itotalaccounts = (int)comm.ExecuteScalar();
                                        }
                                        // A supervisor within the supervisor limit passes at once.
                                        // This return skips the final result log.
                                        if (itotalaccounts == 1)
                                        {
                                            result = true; //user has supervisor role
                                            global_log_to_file(callingmodule, String.Format("user {0} has role supervisor and thus also VG license", cur_userid), 4344, 3);  
                                            return result;
                                        }
                                        else
                                        {
                                            // The same count as above, but users with role 2 are
                                            // left out, because they are covered by the supervisor
                                            // limit.
                                            executestring = string.Format("select count(*) from svg_ta_queuewaitingusers inner join svg_ta_users on svg_ta_queuewaitingusers.userid = svg_ta_users.userid where svg_ta_users.active = 1 and svg_ta_users.userid <> {0} and role != 2 and ((ucloginstatus = 1 and ucstatus != 0) or dateadd(minute, 1, heartbeat) > getdate())", cur_userid);
                                            global_log_to_file(callingmodule, executestring, 84344, 3);
                                            using (SqlCommand comm = new SqlCommand(executestring, cn))
                                            {
                                                global_log_to_file(callingmodule, executestring, 91344, 3);
                                                itotalaccounts = (int)comm.ExecuteScalar();
                                            }
                                        }


                                    }
                                }
                            }
                        }
                        catch (Exception fl)
                        {
                            global_log_to_file(callingmodule, string.Format("Error in testlicense, executestring = {0}, error = {1}", executestring, fl.Message), 93440, 0);
                        }
                        global_log_to_file(callingmodule, String.Format("count = {0} versus licenses {1}", itotalaccounts, max_vg_standard_license + max_vg_enhanced_license), 4344, 3);
                        // Strictly below the limit is required. For example, with 5 licenses, 4
                        // other active users give true and 5 give false.
                        if (itotalaccounts < (max_vg_standard_license + max_vg_enhanced_license))
                        {
                            result = true;
                        }
                    }
                    else
                    {
                        result = false;
                        // no signals or queue people
                    }
                }

            }
            else
            {
                // Outside the primary screen, the answer depends only on the enhanced flag from
                // get_licenses_glob.
                if (enhancedisset)
                {
                    result = true; // for the time being
                }

            }
        }
        global_log_to_file(callingmodule, String.Format("Result testlicense {0} (queue/userlicensing {1} always check {2} checked {3} cur_userid {4}", result, primaryscreen, alwayscheck, licensechecked, cur_userid), 1064, 4);
        return result;
    }

    /// <summary>
    /// Uploads to user curuserid, through the caller's libManager, the .wav files found in the
    /// install folder's ecr\VG_Login_user directory. The caller keeps ownership of libManager,
    /// which is not disposed here. Returns 0 on success or when nothing is done, and -3 for a
    /// non-positive user or any exception.
    /// </summary>
    public static int uploadsoundfiles_VG_login_user_static(SWConfigDataClientLib.LibManager libManager, int curuserid, bool updatescriptversion, string sessionusername, string sessionpassword)
    {
        int res = 0;
        global_log_to_file("admin", String.Format("uploadsoundfiles_VG_login_user_static"), 78, 4);

        string execution_error = string.Empty;
        // When the call only updates the script version, no files are uploaded and 0 is returned.
        if (updatescriptversion)
        {
            return res;
        }
        string installationpath = string.Empty;
        try
        {
            installationpath = get_registry_installationpath_static();
            // An empty install path from the registry skips the upload and returns 0.
            if (installationpath.Length > 0)
            {
                // The separator check builds the same folder either way, for example "C:\App" and
                // "C:\App\" both become "C:\App\ecr\VG_Login_user".
                if (installationpath.EndsWith(@"\"))
                {
                    installationpath = installationpath + @"ecr\VG_Login_user";
                }
                else
                {
                    installationpath = installationpath + @"\ecr\VG_Login_user";
                }
                // The user check happens only after the path is built, so the log line can name
                // the folder that was not uploaded.
                if (curuserid <= 0)
                {
                    global_log_to_file("admin", String.Format("Not uploading soundfiles VG_Login_user (uploadsoundfiles_VG_login_user_static) from map: {0}, because curuserid = {1}", installationpath, curuserid), 276, 0);
                    return -3;
                }
                SWConfigDataClientLib.Proxies.Files.FilesFacade filesFacade = libManager.GetFilesFacade();
                // Only files directly in the folder are listed. A missing folder throws and is
                // turned into -3 by the catch.
                foreach (string filenamesoundfile in System.IO.Directory.EnumerateFiles(installationpath))
                {
                    // The name after the last backslash is used as the file name on the server.
                    // For example, "...\VG_Login_user\hello.wav" gives "hello.wav".
                    int lastslash = filenamesoundfile.LastIndexOf(@"\") + 1;
                    global_log_to_file("admin", String.Format("Try uploaded {0} to swyuserid {1}", filenamesoundfile, curuserid), 773, 4);
                    // Every file is read in full before its extension is checked, but only .wav
                    // files, in any case, are uploaded.
                    Byte[] fileData = System.IO.File.ReadAllBytes(filenamesoundfile);
                    if (filenamesoundfile.EndsWith(".wav", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Each file is stored in the user-local scope, in the voice file category,
                        // for curuserid.
                        filesFacade.AddIpPbxFile(filenamesoundfile.Substring(lastslash), SWConfigDataClientLib.Proxies.Files.FileScope.UserLocal, SWConfigDataClientLib.Proxies.Files.PreDefinedFileCategory.VoiceFile, curuserid, true, false, "soundfile", false, false, "", fileData, true);
                        global_log_to_file("admin", String.Format("Uploaded {0} to swyuserid {1}", filenamesoundfile, curuserid), 773, 4);
                    }
                }
            }
        }
        catch (Exception exd)
        {
            // Files uploaded before the failure stay on the server, and the method reports -3.
            execution_error = string.Format("Error in uploading uploadsoundfiles_VG_login_user_static: {0}.", exd.Message);
            global_log_to_file("admin", execution_error, 5521, 0);
            res = -3;
        }
        return res;

    }


}
