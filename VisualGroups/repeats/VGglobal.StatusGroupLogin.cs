/*
 * Logs a Swyx user into VisualGroups and out again, and checks license capacity on login. On
 * login, the Swyx user id is mapped to an active svg_ta_users row that must have queue memberships
 * and pass testlicense. The Swyx configuration library then makes sure the VisualGroups_Status
 * group exists, gives it a login signal relation aimed at the status user, and adds the user as a
 * member; finally svg_sp_registerlogin records the login. Logout resolves the same id, removes the
 * group membership unless the wallboardtrace setting matches, and calls
 * svg_sp_updateuserucloginstatus. When they get past the early returns, login and logout both
 * finish with check_groupmembers_VisualGroups_Status; uploadsoundfiles_VG_login_user_static pushes
 * .wav files from the installation folder to one Swyx user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using SWConfigDataClientLib;
using SWConfigDataClientLib.Proxies.Admin;
using SWConfigDataClientLib.Proxies.Calls;
using SWConfigDataClientLib.Proxies.Files;
using SWConfigDataClientLib.Proxies.Groups;
using SWConfigDataClientLib.TypedConditions;

namespace VisualGroupsReporting
{
    public partial class VGglobal
    {
        /// <summary>
        /// Returns -1 when swyxvguserid has no active svg user, or that user is in no queue, and -2
        /// when testlicense refuses. It returns 0 otherwise, even when a SQL or Swyx step throws,
        /// because those exceptions are logged and not rethrown. The -1 and -2 returns happen
        /// inside the try and using blocks, so they skip check_groupmembers_VisualGroups_Status at
        /// the end. A caught exception still reaches that call.
        /// </summary>
        public static int add_swyxuserid_to_VisualGroups_Status_and_login(string callingmodule, int swyxvguserid, string ipaddress)
        {
            // Only the early -1 returns change this before it is returned; the -2 case returns a
            // literal.
            int result = 0;
            int status_group_groupid = -1;
            // Holds the name of the Swyx group, not of a user. It is used for the case-insensitive
            // lookup in the admin view and for the name filter on the group enum.
            string status_user_name = "VisualGroups_Status";
            // Progress marker put into the error log messages, so that a logged failure shows
            // roughly which step was running; the same values are set at more than one step.
            int curstatement = 0;

            global_log_to_file(callingmodule, String.Format("Trying to add swyxuserid {0} to  VisualGroups_Status ", swyxvguserid), 200, 4);

            string swyxusername = String.Empty;
            string swyxpasswrod = String.Empty;
            // Filled either by the lookup at the second get_swyxuserinfo call or by
            // create_swyxuser_and_swyxpassword_choice. It becomes the SignalToUserId of the login
            // signal relation.
            int swyxvgstatususerid = 0;
            string hub_swyxusername = String.Empty;
            string hub_swyxpasword = String.Empty;
            int hub_swyxvgstatususerid = 0;
            int curid = 0;
            // Set to true when a matching login signal relation already exists on the group, and
            // that suppresses adding another one.
            bool deletegroupmember = false;
            int vguserid = 0;
            // Goes false only when creating the status user fails, which skips all group and
            // signal work.
            bool addualogingroup = true;

            try
            {
                // The whole method shares one connection, which the using block closes on every
                // return path.
                using (SqlConnection myconnection = new SqlConnection(get_registry_generalconnectionstring(callingmodule)))
                {
                    myconnection.Open();

                    // get usercount
                    using (SqlCommand comm_mysqlselect = new SqlCommand(String.Format("select count(*) from svg_ta_users where swyxuserid = {0} and active = 1", swyxvguserid), myconnection))
                    {
                        curstatement = 702;
                        // Counting first matters because ExecuteScalar on a select with no rows
                        // returns null, and the (int) cast of null would throw. The later userid
                        // select therefore only runs once a row is known to exist.
                        curid = (int)comm_mysqlselect.ExecuteScalar();
                        curstatement = 703;
                    }

                    //svg user found
                    if (curid > 0)
                    {
                        // get userid
                        string sqlstringselect = String.Format("select isnull(userid, 0) from svg_ta_users where swyxuserid = {0} and active = 1", swyxvguserid);

                        curstatement = 800;

                        curstatement = 801;
                        using (SqlCommand comm_myqinsert = new SqlCommand(sqlstringselect, myconnection))
                        {
                            curstatement = 802;
                            vguserid = (int)comm_myqinsert.ExecuteScalar();
                            curstatement = 803;
                        }
                    }

                    curstatement = 100;
                    global_log_to_file(callingmodule, String.Format("vguserid = {0}", vguserid), 38, 4);
                    curstatement = 101;
                    // vguserid is still 0 here either because no active row matched or because the
                    // row's userid was NULL.
                    if (vguserid == 0)
                    {
                        curstatement = 102;
                        global_log_to_file(callingmodule, String.Format("Not a VG user or not coupled to any campaigns."), 32, 4);
                        curstatement = 103;
                        result = -1;
                        return result;
                    }

                    // Counts the queue memberships of the resolved user; a user with zero
                    // memberships is turned away below.
                    using (SqlCommand myupdatecommand = new SqlCommand(String.Format("select count(*) from svg_ta_queuemembers where userid = {0}", vguserid), myconnection))
                    {
                        curstatement = 1802;
                        curid = (int)myupdatecommand.ExecuteScalar();
                        curstatement = 1803;
                    }

                    curstatement = 800;
                    // Returns the same -1 as "not a VG user", so callers can tell the two cases
                    // apart only through the log text.
                    if (curid == 0)
                    {
                        curstatement = 102;
                        global_log_to_file(callingmodule, String.Format("Not coupled to any campaigns."), 32, 4);
                        curstatement = 103;
                        result = -1;
                        return result;
                    }
                    curstatement = 801;

                    // Check licentie status
                    curstatement = 200;

                    int licensesystem2;
                    // alwayscheck is true, so the millisecond throttle in testlicense is bypassed
                    // and a full check runs. swyxuserid is passed as 0 because vguserid is already
                    // known to be above 0.
                    if (!testlicense(callingmodule, true, true, vguserid, 0, out licensesystem2))
                    {
                        global_log_to_file(callingmodule, String.Format("No more userlicenses available."), 32, 0);
                        // Returning here skips the Swyx group work, the svg_sp_registerlogin call
                        // and the trailing group-member check.
                        return -2;
                    
                    }


                    //swyx part;
                    try
                    {
                        // The call with true fills the hub credentials that authenticate every
                        // library call below. If it returns false, the whole Swyx part is skipped,
                        // but the login is still registered in SQL.
                        if (get_swyxuserinfo(callingmodule, ref hub_swyxvgstatususerid, ref hub_swyxusername, ref hub_swyxpasword, true))
                        {
                            // if the user could not be found then create a new user

                            if (!get_swyxuserinfo(callingmodule, ref swyxvgstatususerid, ref swyxusername, ref swyxpasswrod, false))
                            {
                                // Runs only when the status user lookup with false failed; the new
                                // user's id comes back by ref in swyxvgstatususerid.
                                using (SWConfigDataClientLib.LibManager libManager = new SWConfigDataClientLib.LibManager())
                                {
                                    libManager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.BasicAuthentication;

                                    libManager.Username = hub_swyxusername;
                                    libManager.Password = hub_swyxpasword;

                                    libManager.WSBaseUrl = get_registry_swyxadmin(callingmodule);


                                    curstatement = 100;
                                    // The literal "admin" is passed as the calling module here
                                    // instead of callingmodule. A false return only logs and turns
                                    // off the group step; it does not abort the login.
                                    if (!create_swyxuser_and_swyxpassword_choice("admin", libManager, ref swyxvgstatususerid, hub_swyxusername, hub_swyxpasword, false, 44))
                                    {
                                        global_log_to_file(callingmodule, String.Format("Error creating VG_Status_user"), 133, 0);
                                        addualogingroup = false;
                                    }
                                }
                            }

                            if (addualogingroup)
                            {
                                // A separate LibManager, with the same hub basic-auth settings,
                                // serves the group and signal work.
                                using (SWConfigDataClientLib.LibManager libManager = new SWConfigDataClientLib.LibManager())
                                {
                                    libManager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.BasicAuthentication;
                                    libManager.Username = hub_swyxusername;
                                    libManager.Password = hub_swyxpasword;
                                    libManager.WSBaseUrl = get_registry_swyxadmin(callingmodule);

                                    SWConfigDataClientLib.Proxies.Admin.AdminFacade adminfacade = libManager.GetAdminFacade();

                                    // get groupid of the VisualGroups_Status group;

                                    foreach (GroupAdminView1Entry curentry in adminfacade.GetGroupAdminView1())
                                    {
                                        // The comparison ignores case, and the first group whose
                                        // name matches wins.
                                        if (String.Compare(curentry.Name, status_user_name, true) == 0)
                                        {
                                            status_group_groupid = curentry.GroupID;
                                            break;
                                        }
                                    }

                                    //create groupentry
                                    GroupEnum ge = libManager.GetGroupEnum();

                                    // The group is created only when the admin view had no match.
                                    // ge.Update sends the new entry, so the name filter below can
                                    // find it.
                                    if (status_group_groupid == -1)
                                    {
                                        GroupEntry curentry = new GroupEntry();

                                        curentry.SetDefaultValues();
                                        curentry.Name = status_user_name;
                                        curentry.Comment = "Group used for signalling status to VisualGroups, please don't remove";
                                        ge.PrimaryCollection.Add(curentry);
                                        ge.Update();
                                    }

                                    // group is now created, we can add users;

                                    // get group to which we need to add a member.
                                    ge.ExecuteNameFilter(status_user_name);

                                    // Each group returned by the name filter gets a signal
                                    // relation check and membership insert; status_group_groupid
                                    // ends up holding the id of the last one.
                                    foreach (GroupEntry curentry in ge.PrimaryCollection)
                                    {
                                        status_group_groupid = curentry.GroupID;

                                        // Get Signalrelations
                                        SignalRelationPrimaryCollection allSignalRelations = adminfacade.GetAllSignalRelations();
                                        // All signal relations on the system are fetched again on
                                        // every pass of the loop and scanned linearly.
                                        global_log_to_file(callingmodule, String.Format("Analysing  signal relation of groupid {0}, number of relations {1}...", status_group_groupid, allSignalRelations.Count), 155, 4);
                                        deletegroupmember = false;
                                        if (allSignalRelations.Count > 0)
                                        {
                                            for (int i = 0; i < allSignalRelations.Count; ++i)
                                            {
                                                // The null checks run before the values are
                                                // compared. A match needs the login type, the status
                                                // user as target and this group.
                                                if (!allSignalRelations[i].IsGroupIdNull
                                                    && !allSignalRelations[i].IsSignalToUserIdNull
                                                    && !allSignalRelations[i].IsTypeNull
                                                    && allSignalRelations[i].Type == SWConfigDataClientLib.Proxies.Admin.SignalType.SIGNAL_TYPE_LOGIN
                                                    && allSignalRelations[i].SignalToUserId == swyxvgstatususerid
                                                    && allSignalRelations[i].GroupId == status_group_groupid)
                                                {
                                                    deletegroupmember = true;
                                                }
                                            }
                                        }

                                        // A failure while adding the relation is logged by the
                                        // inner catch, so the membership step below still runs.
                                        if (!deletegroupmember)
                                        {
                                            try
                                            {
                                                global_log_to_file(callingmodule, String.Format("Adding signal relation to groupid {0}", status_group_groupid), 155, 4);
                                                SWConfigDataClientLib.Proxies.Admin.SignalRelationEntry curentrysignal = new SWConfigDataClientLib.Proxies.Admin.SignalRelationEntry();

                                                curentrysignal.SetDefaultValues();

                                                curstatement = 800;
                                                curstatement = 900;
                                                curentrysignal.GroupId = status_group_groupid;
                                                curentrysignal.Type = SWConfigDataClientLib.Proxies.Admin.SignalType.SIGNAL_TYPE_LOGIN;
                                                curentrysignal.SignalToUserId = swyxvgstatususerid;
                                                curstatement = 888;
                                                adminfacade.AddSignalRelation(curentrysignal);
                                            }
                                            catch (System.Exception exc)
                                            {
                                                global_log_to_file(callingmodule, String.Format("Error ({1}) in add_swyxuserid_to_VisualGroups_Status_and_login add signal relation, swyx part {0}", exc.Message, curstatement), 5433, 0);
                                            }
                                        }

                                        // Looks the membership up by the (user, group) key, so
                                        // calling login twice does not add a duplicate member.
                                        if (!curentry.MembershipEntryCollection.ContainsObjectByPrimaryKey(swyxvguserid, status_group_groupid))
                                        {
                                            global_log_to_file(callingmodule, String.Format("Before adding swyxuserid {0} to groupid {1}", swyxvguserid, status_group_groupid), 55, 4);
                                            MembershipEntry me = new MembershipEntry();
                                            me.SetDefaultValues();
                                            me.GroupID = status_group_groupid;
                                            me.UserID = swyxvguserid;
                                            me.Position = 1;

                                            curentry.MembershipEntryCollection.Add(me);
                                            global_log_to_file(callingmodule, String.Format("ge.MembershipEntryCollection.Add groupid {0} swyxuserid {1}", status_group_groupid, swyxvguserid), 55558, 3);
                                            // The entry update is followed by the enum update.
                                            curentry.Update(true);
                                            ge.Update();

                                            global_log_to_file(callingmodule, String.Format("After adding swyxuserid {0} to groupid {1}", swyxvguserid, status_group_groupid), 55, 4);
                                        }
                                        else
                                        {
                                            global_log_to_file(callingmodule, String.Format("Already in group swyxuserid {0} to groupid {1}", swyxvguserid, status_group_groupid), 55, 4);
                                        }
                                    }
                                }

                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        global_log_to_file(callingmodule, String.Format("Error ({1}) in add_swyxuserid_to_VisualGroups_Status_and_login, swyx part {0}", exc.Message, curstatement), 433, 0);
                    }



                    // This query has no active filter. Convert.ToString turns a missing row or a
                    // NULL name into an empty string, and the result replaces the status user name
                    // that was held in this variable.
                    using (SqlCommand comm_mysqlselect = new SqlCommand(String.Format("select name from svg_ta_users where swyxuserid = {0}", swyxvguserid), myconnection))
                    {
                        swyxusername = Convert.ToString(comm_mysqlselect.ExecuteScalar());
                    }

                    // Records the login even if the Swyx part above failed. The varchar parameters
                    // have Size 50, so the username and IP address are sent with at most 50
                    // characters.
                    using (SqlCommand comm_myqinsert = new SqlCommand("svg_sp_registerlogin", myconnection))
                    {
                        comm_myqinsert.CommandType = System.Data.CommandType.StoredProcedure;

                        comm_myqinsert.Parameters.AddWithValue("@userid", vguserid);
                        comm_myqinsert.Parameters[0].SqlDbType = System.Data.SqlDbType.Int;
                        comm_myqinsert.Parameters[0].Direction = System.Data.ParameterDirection.Input;

                        comm_myqinsert.Parameters.AddWithValue("@swyxusername", swyxusername);
                        comm_myqinsert.Parameters[1].SqlDbType = System.Data.SqlDbType.VarChar;
                        comm_myqinsert.Parameters[1].Size = 50;
                        comm_myqinsert.Parameters[1].Direction = System.Data.ParameterDirection.Input;

                        comm_myqinsert.Parameters.AddWithValue("@ipaddress", ipaddress);
                        comm_myqinsert.Parameters[2].SqlDbType = System.Data.SqlDbType.VarChar;
                        comm_myqinsert.Parameters[2].Size = 50;
                        comm_myqinsert.Parameters[2].Direction = System.Data.ParameterDirection.Input;

                        comm_myqinsert.Parameters.AddWithValue("@loginorigin", 2);
                        comm_myqinsert.Parameters[3].SqlDbType = System.Data.SqlDbType.Int;
                        comm_myqinsert.Parameters[3].Direction = System.Data.ParameterDirection.Input;
                        comm_myqinsert.ExecuteNonQuery();
                    }

                }
            }
            catch (Exception ex)
            {
                // SQL failures land here and leave result at 0; only the marker and the message
                // are logged.
                global_log_to_file(callingmodule, String.Format("Error ({1}) in add_swyxuserid_to_VisualGroups_Status_and_login {0}", ex.Message, curstatement), 533, 0);
            }

            // Also runs after a caught exception, when vguserid may still be 0 if the failure came
            // before the lookup.
            check_groupmembers_VisualGroups_Status(callingmodule, false, 0, -1, -1, -1, vguserid);

            return result;
        }

        /// <summary>
        /// Always returns 0, also when the user is not found. That early return sits inside the
        /// try, so it skips the trailing group-member check. Swyx failures and SQL failures are
        /// logged separately and do not change the result.
        /// </summary>
        public static int delete_swyxuserid_from_VisualGroups_Status_and_logout(string callingmodule, int swyxvguserid)
        {
            int result = 0;

            string status_user_name = "VisualGroups_Status";
            int curstatement = 0;
            global_log_to_file(callingmodule, String.Format("Trying to delete swyxuserid {0} to  VisualGroups_Status ", swyxvguserid), 200, 4);


            string swyxusername = String.Empty;
            string swyxpasswrod = String.Empty;
            int curid = 0;
            // Set only when exactly one wallboardtrace row has one of the listed values. In that
            // case the Swyx membership is kept and only the SQL status update runs.
            bool traceMode = false;
            int vguserid = 0;

            //update for users became offline, also remove from swyx group when necessary;
            //setting ucloginstatus at 0 based on swyxvg status users
            try
            {
                using (SqlConnection myconnection = new SqlConnection(get_registry_generalconnectionstring(callingmodule)))
                {
                    myconnection.Open();

                    // get usercount
                    SqlCommand comm_mysqlselect;

                    // Uses the same count-first guard as login, so that the userid select never
                    // casts a null scalar.
                    comm_mysqlselect = new SqlCommand(String.Format("select count(*) from svg_ta_users where swyxuserid = {0} and active = 1", swyxvguserid), myconnection);
                    curstatement = 702;
                    curid = (int)comm_mysqlselect.ExecuteScalar();
                    curstatement = 703;

                    //svg user found
                    if (curid > 0)
                    {
                        // get userid
                        string sqlstringselect = String.Format("select isnull(userid, 0) from svg_ta_users where swyxuserid = {0} and active = 1", swyxvguserid);
                        using (SqlCommand mymyselectcommand = new SqlCommand(sqlstringselect, myconnection))
                        {
                            vguserid = (int)mymyselectcommand.ExecuteScalar();
                        }
                    }

                    // No active user with a nonzero userid means there is nothing to log out.
                    if (vguserid == 0)
                    {
                        result = 0;
                        return result;
                    }

                    curid = 0;
                    // Convert.ToInt32 handles the scalar without a direct unboxing cast. With zero
                    // rows, or with more than one matching row, the count is not 1 and traceMode
                    // stays false.
                    comm_mysqlselect = new SqlCommand("select count(*) from svg_ta_globalsettings where settingname = 'wallboardtrace' and (settingvalue = '1' or settingvalue = '2' or settingvalue = '4' or settingvalue = '5' or settingvalue = '6')", myconnection);
                    comm_mysqlselect.CommandType = CommandType.Text;
                    curid = Convert.ToInt32(comm_mysqlselect.ExecuteScalar());
                    if (curid == 1)
                    {
                        traceMode = true;
                    }

                    // A failure in the removal is logged by the inner catch, so the ucloginstatus
                    // update below still runs.
                    if (!traceMode)
                    {
                        // if not in trace mode then remove
                        try
                        {
                            using (SWConfigDataClientLib.LibManager libManager = new SWConfigDataClientLib.LibManager())
                            {
                                libManager.WSBaseUrl = get_registry_swyxadmin(callingmodule);

                                // Authenticates with a token from get_accesstoken, unlike login,
                                // which uses basic auth with the hub credentials.
                                libManager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.BasicAuthenticationTokenBased;
                                libManager.EncodedJasonWebToken = get_accesstoken(callingmodule, null);

                                GroupEnum ge = libManager.GetGroupEnum();

                                ge.ExecuteNameFilter(status_user_name);

                                foreach (GroupEntry curentry in ge.PrimaryCollection)
                                {
                                    // Iterates backwards so that removing an entry does not shift
                                    // the entries still to be visited.
                                    for (int i = curentry.MembershipEntryCollection.Count - 1; i >= 0; i--)
                                    {
                                        MembershipEntry curmager = curentry.MembershipEntryCollection[i];

                                        // The break after the first match removes at most one
                                        // membership per group, and ge.Update sends each removal
                                        // right away.
                                        if (curmager.UserID == swyxvguserid)
                                        {
                                            curentry.MembershipEntryCollection.Remove(curmager);
                                            global_log_to_file(callingmodule, String.Format("ge.MembershipEntryCollection.Add groupid {0} swyxuserid {1}", curentry.GroupID, swyxvguserid), 55560, 3);
                                            ge.Update();
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        catch (System.Exception exc)
                        {
                            global_log_to_file(callingmodule, String.Format("Error ({1}) in delete_swyxuserid_from_VisualGroups_Status_and_logout (swyxpart) {0}", exc.Message, curstatement), 33, 0);
                        }
                    }

                    //then update ucloginstatus.
                    using (SqlCommand comm_myqinsert = new SqlCommand("svg_sp_updateuserucloginstatus", myconnection))
                    {
                        // Runs after the Swyx step whether it succeeded, failed or was skipped in
                        // trace mode; it passes the Swyx user id and 0 as @ucloginstatus.
                        comm_myqinsert.CommandType = System.Data.CommandType.StoredProcedure;

                        comm_myqinsert.Parameters.AddWithValue("@swyxuserid", swyxvguserid);
                        comm_myqinsert.Parameters[0].SqlDbType = System.Data.SqlDbType.Int;
                        comm_myqinsert.Parameters[0].Direction = System.Data.ParameterDirection.Input;

                        comm_myqinsert.Parameters.AddWithValue("@ucloginstatus", 0);
                        comm_myqinsert.Parameters[1].SqlDbType = System.Data.SqlDbType.Int;
                        comm_myqinsert.Parameters[1].Direction = System.Data.ParameterDirection.Input;

                        // Declared as an Int output, with an empty string as its initial value.
                        comm_myqinsert.Parameters.AddWithValue("@result", "");
                        comm_myqinsert.Parameters[2].SqlDbType = System.Data.SqlDbType.Int;
                        comm_myqinsert.Parameters[2].Direction = System.Data.ParameterDirection.Output;
                        comm_myqinsert.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                global_log_to_file(callingmodule, String.Format("Error ({1}) in delete_swyxuserid_from_VisualGroups_Status_and_logout {0}", ex.Message, curstatement), 33, 0);
            }



            // Gets the vguserid resolved above, or 0 if the SQL part failed before the lookup.
            check_groupmembers_VisualGroups_Status(callingmodule, false, 0, -1, -1, -1, vguserid);

            return result;
        }



        /// <summary>
        /// Decides whether a VisualGroups license is available. When alwayscheck is false, most
        /// calls return true without any database access. A full check gets the license figures
        /// from get_licenses_glob. With primaryscreen true, it then compares the figures against
        /// the number of other users who are active right now; otherwise only the enhanced flag
        /// counts.
        /// </summary>
        public static bool testlicense(string callingmodule, bool primaryscreen, bool alwayscheck, int vguserid, int swyxuserid, out int licensesystem)
        {
            int cur_userid = -1;
            int licencestotal = 0;
            int licensestandard = 0;
            int licensessupervisor = 0;
            licensesystem = -1;
            bool result = false;
            bool checked_ = false;
            bool enhanced = false;

            // try not to do this every call, to much cpu usage

            global_log_to_file(callingmodule, String.Format("testlicense"), 33, 4);
            // Millisecond is 0 to 999, so the remainder is 37 only at milliseconds 37 and 937.
            // With alwayscheck false, about 2 calls in 1000 run the full check, and the rest
            // return true.
            if (DateTime.Now.Millisecond % 900 != 37 && !alwayscheck)
            {
                result = true;
            }
            else
            {
                // A positive vguserid is used as it is; otherwise the value comes from a query on
                // svg_ta_users by swyxuserid, using a connection of its own.
                if (vguserid > 0)
                {
                    cur_userid = vguserid;
                }
                else
                {
                    using (SqlConnection myconnection = new SqlConnection(get_registry_generalconnectionstring(callingmodule)))
                    {
                        myconnection.Open();
                        string sqlstringinsert = String.Format("select count(*) from svg_ta_users where swyxuserid = {0}", swyxuserid);
                        using (SqlCommand myinsertcommand = new SqlCommand(sqlstringinsert, myconnection))
                        {
                            global_log_to_file(callingmodule, sqlstringinsert, 344, 4);
                            cur_userid = (int)myinsertcommand.ExecuteScalar();
                        }
                    }
                }


                // Fills enhanced, licencestotal, licensestandard, licensesystem and
                // licensessupervisor through ref arguments; all the branches below depend on them.
                get_licenses_glob(callingmodule, 1, cur_userid, ref enhanced, ref licencestotal, ref licensestandard, ref licensesystem, ref licensessupervisor, 1);

                global_log_to_file(callingmodule, String.Format("userid = {4} Licensesystem = {0} , enhanced = {1} numberenhanced = {2} numberstandard = {3} number supervisor {5}", licensesystem, enhanced, licencestotal, licensestandard, cur_userid, licensessupervisor), 344, 3);

                // Only reported in the final log line, to show that the full check ran.
                checked_ = true;

                // licensesystem values 0 and 1 pass on any nonzero license count. Values 2 to 4
                // compare the counts against live usage. Any other value leaves result false.
                if (primaryscreen)
                {
                    if (licensesystem == 0)
                    {
                        if (licencestotal > 0 || licensestandard > 0)
                        {
                            result = true;
                        }
                    }

                    if (licensesystem == 1)
                    {
                        if (licencestotal > 0 || licensestandard > 0)
                        {
                            result = true;
                        }
                    }

                    // Counts the other users in use and allows the login only while that count
                    // stays below licensestandard plus licencestotal.
                    if (licensesystem == 2 || licensesystem == 3 || licensesystem == 4)
                    {
                        int numberenhanceds = licensestandard + licencestotal + 2;
                        string sqlstringcmd = string.Empty;

                        // counter number enhanced users

                        if (licencestotal > 0 || licensestandard > 0)
                        {
                            string curconnform = get_registry_generalconnectionstring(callingmodule);
                            try
                            {
                                using (SqlConnection myinsertconnection = new SqlConnection(curconnform))
                                {
                                    myinsertconnection.Open();
                                    // No supervisor licenses: count the other active waiting-user
                                    // rows that are logged in with a nonzero ucstatus or have a
                                    // heartbeat within the last minute.
                                    if (licensessupervisor == 0)
                                    {
                                        sqlstringcmd = String.Format("select count(*) from svg_ta_queuewaitingusers inner join svg_ta_users on svg_ta_queuewaitingusers.userid = svg_ta_users.userid where svg_ta_users.active = 1 and svg_ta_users.userid <> {0} and ((ucloginstatus = 1 and ucstatus != 0) or dateadd(minute, 1, heartbeat) > getdate())", cur_userid);
                                        global_log_to_file(callingmodule, sqlstringcmd, 14344, 3);
                                        using (SqlCommand comm_myqinsert = new SqlCommand(sqlstringcmd, myinsertconnection))
                                        {
                                            global_log_to_file(callingmodule, sqlstringcmd, 1344, 3);
                                            numberenhanceds = (int)comm_myqinsert.ExecuteScalar();
                                        }
                                    }
                                    else
                                    {
                                        // Supervisor model: the active users with role 2 are
                                        // counted first and compared with licensessupervisor.
                                        numberenhanceds = 0;
                                        // test for supervisor licensing model
                                        // count supervisors first;
                                        sqlstringcmd = String.Format("select count(*) from svg_ta_users where svg_ta_users.active = 1 and role = 2 ");
                                        global_log_to_file(callingmodule, sqlstringcmd, 24344, 3);
                                        using (SqlCommand comm_myqinsert = new SqlCommand(sqlstringcmd, myinsertconnection))
                                        {
                                            global_log_to_file(callingmodule, sqlstringcmd, 31344, 3);
                                            numberenhanceds = (int)comm_myqinsert.ExecuteScalar();
                                        }

                                        // More supervisors than supervisor licenses: supervisors
                                        // then also use normal licenses, so all other live users
                                        // are counted, the same as in the branch without
                                        // supervisors.
                                        if (numberenhanceds > licensessupervisor)
                                        {
                                            sqlstringcmd = String.Format("select count(*) from svg_ta_queuewaitingusers inner join svg_ta_users on svg_ta_queuewaitingusers.userid = svg_ta_users.userid where svg_ta_users.active = 1 and svg_ta_users.userid <> {0} and ((ucloginstatus = 1 and ucstatus != 0) or dateadd(minute, 1, heartbeat) > getdate())", cur_userid);
                                            global_log_to_file(callingmodule, sqlstringcmd, 44344, 3);
                                            using (SqlCommand comm_myqinsert = new SqlCommand(sqlstringcmd, myinsertconnection))
                                            {
                                                global_log_to_file(callingmodule, sqlstringcmd, 51344, 3);
                                                numberenhanceds = (int)comm_myqinsert.ExecuteScalar();
                                            }
                                        }
                                        else
                                        {
                                            // Supervisors fit within their licenses, so the user's
                                            // own role decides the next step.
                                            numberenhanceds = 0;
                                            sqlstringcmd = String.Format("select count(*) from svg_ta_users where svg_ta_users.active = 1 and svg_ta_users.userid = {0} and role = 2", cur_userid);
                                            global_log_to_file(callingmodule, sqlstringcmd, 64344, 3);
                                            using (SqlCommand comm_myqinsert = new SqlCommand(sqlstringcmd, myinsertconnection))
                                            {
                                                global_log_to_file(callingmodule, sqlstringcmd, 71344, 3);
                                                numberenhanceds = (int)comm_myqinsert.ExecuteScalar();
                                            }

                                            // A supervisor passes straight away. This return also
                                            // skips the final "Result testlicense" log line.
                                            if (numberenhanceds == 1)
                                            {
                                                result = true;
                                                global_log_to_file(callingmodule, String.Format("user {0} has role supervisor and thus also VG license", cur_userid), 4344, 3);
                                                return result;
                                            }
                                            else
                                            {
                                                // For a non-supervisor, only other live
                                                // non-supervisors use normal licenses. For example,
                                                // with 2 supervisor licenses, 2 supervisors and 4
                                                // other live agents against 5 licenses, 4 < 5 allows
                                                // the login.
                                                sqlstringcmd = String.Format("select count(*) from svg_ta_queuewaitingusers inner join svg_ta_users on svg_ta_queuewaitingusers.userid = svg_ta_users.userid where svg_ta_users.active = 1 and svg_ta_users.userid <> {0} and role != 2 and ((ucloginstatus = 1 and ucstatus != 0) or dateadd(minute, 1, heartbeat) > getdate())", cur_userid);
                                                global_log_to_file(callingmodule, sqlstringcmd, 84344, 3);
                                                using (SqlCommand comm_myqinsert = new SqlCommand(sqlstringcmd, myinsertconnection))
                                                {
                                                    global_log_to_file(callingmodule, sqlstringcmd, 91344, 3);
                                                    numberenhanceds = (int)comm_myqinsert.ExecuteScalar();
                                                }
                                            }                                            
                                        }
                                    }
                                }
                            }
                            catch (System.Exception exc)
                            {
                                // A failed query is logged, and the comparison below then runs
                                // with whatever numberenhanceds holds.
                                global_log_to_file(callingmodule, String.Format("Error in testlicense, executestring = {0}, error = {1}", sqlstringcmd, exc.Message), 93440, 0);
                            }

                            global_log_to_file(callingmodule, String.Format("count = {0} versus licenses {1}", numberenhanceds, licensestandard + licencestotal), 4344, 3);
                            // Strict less-than works because the counts exclude cur_userid. With 5
                            // licenses and 4 others live, this user is the fifth and passes, and a
                            // sixth would not.
                            if (numberenhanceds < (licensestandard + licencestotal))
                            {
                                result = true;
                            }
                        }
                        else
                        {
                            // No normal licenses of either kind means a refusal, whatever the
                            // usage.
                            result = false;
                        }
                    }
                }
                else
                {
                    // 'Enhanced also licenced to view callbacks and agents
                    if (enhanced)
                    {
                        // When primaryscreen is false, the enhanced flag from get_licenses_glob
                        // decides; otherwise result stays false.
                        result = true;
                    }
                }
            }

            global_log_to_file(callingmodule, String.Format("Result testlicense {0} (queue/userlicensing {1} always check {2} checked {3} cur_userid {4}", result, primaryscreen, alwayscheck, checked_, cur_userid), 1064, 4);

            return result;
        }


        /// <summary>
        /// Uploads the .wav files from the VG_Login_user folder as user-scoped sound files for
        /// curuserid. It returns 0 when updatescriptversion is true or when the installation path
        /// is empty, -3 when curuserid is not positive or any step throws, and 0 after a normal
        /// run.
        /// </summary>
        public static int uploadsoundfiles_VG_login_user_static(SWConfigDataClientLib.LibManager libManager, int curuserid, bool updatescriptversion, string sessionusername, string sessionpassword)
        {
            int result = 0;
            int curpos = 0;
            string curstring = string.Empty;
            global_log_to_file("admin", String.Format("uploadsoundfiles_VG_login_user_static"), 78, 4);

            string foldertouploadand_sound = String.Empty;

            // Returns before reading the registry or touching the file service.
            if (updatescriptversion)
            {
                return result;
            }

            try
            {
                // read map with sound files
                foldertouploadand_sound = get_registry_installationpath_static();

                // An empty installation path skips the upload and returns 0.
                if (foldertouploadand_sound.Length > 0)
                {
                    // Makes sure there is exactly one separator, so that "X:\app\" and "X:\app"
                    // both become "X:\app\ecr\VG_Login_user".
                    if (foldertouploadand_sound.EndsWith(@"\"))
                    {
                        foldertouploadand_sound = foldertouploadand_sound + @"ecr\VG_Login_user";
                    }
                    else
                    {
                        foldertouploadand_sound = foldertouploadand_sound + @"\ecr\VG_Login_user";
                    }

                    // Checked after the path is built so that the log message can show the folder
                    // it would have used.
                    if (curuserid <= 0)
                    {
                        global_log_to_file("admin", String.Format("Not uploading soundfiles VG_Login_user (uploadsoundfiles_VG_login_user_static) from map: {0}, because curuserid = {1}", foldertouploadand_sound, curuserid), 276, 0);
                        return -3;
                    }


                    SWConfigDataClientLib.Proxies.Files.FilesFacade filesfacade = libManager.GetFilesFacade();

                    // Only the files directly in the folder are listed, not the files in
                    // subfolders.
                    foreach (string curfile in Directory.EnumerateFiles(foldertouploadand_sound))
                    {
                        // Points just past the last backslash, so Substring yields the bare file
                        // name. Without a backslash, LastIndexOf gives -1 and the whole string is
                        // used.
                        curpos = curfile.LastIndexOf("\\") + 1;

                        global_log_to_file("admin", String.Format("Try uploaded {0} to swyuserid {1}", curfile, curuserid), 773, 4);

                        byte[] contentFile = File.ReadAllBytes(curfile);

                        // The extension test ignores case, so "A.WAV" is uploaded as well.
                        if (curfile.EndsWith(".wav", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // The upload uses user scope and the sound category for curuserid. An
                            // exception on any file ends the loop; the files uploaded before it
                            // stay, and the method returns -3.
                            filesfacade.AddIpPbxFile(curfile.Substring(curpos), SWConfigDataClientLib.Proxies.Files.FileScope.SCOPE_USER, SWConfigDataClientLib.Proxies.Files.PreDefinedFileCategory.CATEGORY_SOUND, curuserid, true, false, "soundfile", false, false, "", contentFile, true);
                            global_log_to_file("admin", String.Format("Uploaded {0} to swyuserid {1}", curfile, curuserid), 773, 4);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Every exception, whether from the folder listing, a file read or an upload, ends
                // up here and is logged.
                curstring = String.Format("Error in uploading uploadsoundfiles_VG_login_user_static: {0}.", exc.Message);

                global_log_to_file("admin", curstring, 5521, 0);
                result = -3;
            }

            return result;
        }
    }
}
