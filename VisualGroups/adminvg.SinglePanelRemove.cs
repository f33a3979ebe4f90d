/*
 * Removes or deactivates one selected admin record for a given panel type, and saves a user's
 * after call mode, role or client skin. Each method opens its own SQL connection from the general
 * connection string and runs text commands built with string formatting. Most statements are
 * logged before they run, and the statement text is kept in Strsql so a catch can log it with the
 * error. When a record is tied to a telephony user, the method reads its swyxuserid first. It then
 * works through a LibManager that logs in with the credentials stored in the session, or with the
 * reporting account for the status group. The save methods answer with a colon-separated string
 * that starts with 0, or with -1 when saveuserinforole refuses a leader role.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Data;
using System.Web.UI.WebControls;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Text;
using System.Data.SqlClient;
using SWConfigDataClientLib.Proxies.Admin;
using SWConfigDataClientLib.Proxies.Groups;
using SWConfigDataClientLib;
using IpPbxBLOB;
using SWConfigDataClientLib.Proxies.Users;

using System.Web.Services;
using System.Security;



public partial class adminvg : System.Web.UI.Page
{
    /// <summary>
    /// Runs the removal for one panel type on a single open connection. Each panel type is tested
    /// with its own if, so the block whose enum value equals paneltype does the work. id1 is read
    /// as that panel's key: reportid, wallboardid, userid, queuenameid, callcategoryid, skillid, or
    /// userid again for special roles. Most steps catch and log their own errors, and the method
    /// returns nothing, so the caller cannot tell whether a step failed.
    /// </summary>
    [WebMethod]
    public static void remove_in_singlepanel(int paneltype, int id1 )
    {
        VGglobal.global_log_to_file("admin", String.Format("Starting remove_in_singlepanel  for admintype {0} and recordid {1}", paneltype, id1), 7325, 4);

        /* A specific record in the panel have been selected for delete. That is done here.
            Panel type defines which panel and the recordid specifies which record
            
            Here we have a special handling if it is a user which is deleted*/

        int swyx_id = 0;
        // Strsql is reassigned before each command so that each catch can log the statement that
        // was running when the error happened. swyx_id starts at 0 and stays 0 when its lookup
        // fails; the > 0 checks below then skip all work in the configuration library.
        string Strsql = string.Empty;
        string strConn = VGglobal.get_registry_generalconnectionstring("admin");
        // The using block disposes the connection when the method ends, including when an
        // exception leaves it from the status group code, which is not inside any try.
        using (SqlConnection connection = new SqlConnection(strConn))
        {
            connection.Open();

            // Both deletes share one try, so if deleting the report definition throws, the queue
            // links for that report are left in place.
            if (paneltype == (int)VGglobal.VG_admintype.ADMIN_REPORTS)
            {
                try
                {
                    Strsql = string.Format("delete from svg_ta_reportdefinitions where reportid = {0}", id1);
                    VGglobal.global_log_to_file("admin", Strsql, 224, 4);
                    using (SqlCommand cmd = new SqlCommand(Strsql, connection))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                    Strsql = string.Format("delete from svg_ta_reportqueues where reportid = {0}", id1);
                    VGglobal.global_log_to_file("admin", Strsql, 224, 4);
                    using (SqlCommand cmd2 = new SqlCommand(Strsql, connection))
                    {
                        cmd2.CommandType = System.Data.CommandType.Text;
                        cmd2.ExecuteNonQuery();
                    }

                }
                catch (Exception err)
                {
                    // The logged text pairs the statement that failed with the exception message,
                    // which is the only record of the failure because nothing is returned to the
                    // caller.
                    VGglobal.global_log_to_file("admin", string.Format("SQL: {0} error: {1}", Strsql, err.Message), 7324);
                }
            }
            // All three wallboard deletes share one try, so a failure on the configuration row
            // stops the queue and user links from being removed.
            if (paneltype == (int)VGglobal.VG_admintype.ADMIN_WALLBOARD)
            {
                try
                {
                    Strsql = string.Format("delete from svg_ta_wallboardconfigurations where wallboardid = {0}", id1);
                    VGglobal.global_log_to_file("admin", Strsql, 224, 4);
                    using (SqlCommand cmd = new SqlCommand(Strsql, connection))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                    Strsql = string.Format("delete from svg_ta_wallboardqueues where wallboardid = {0}", id1);
                    VGglobal.global_log_to_file("admin", Strsql, 224, 4);
                    using (SqlCommand cmd2 = new SqlCommand(Strsql, connection))
                    {
                        cmd2.CommandType = System.Data.CommandType.Text;
                        cmd2.ExecuteNonQuery();
                    }
                    Strsql = string.Format("delete from svg_ta_wallboardusers where wallboardid = {0}", id1);
                    VGglobal.global_log_to_file("admin", Strsql, 224, 4);
                    using (SqlCommand cmd3 = new SqlCommand(Strsql, connection))
                    {
                        cmd3.CommandType = System.Data.CommandType.Text;
                        cmd3.ExecuteNonQuery();
                    }

                }
                catch (Exception err)
                {
                    VGglobal.global_log_to_file("admin", string.Format("SQL: {0} error: {1}", Strsql, err.Message), 7324);
                }
            }

            // In the user branch each statement has its own try. A failure removing queue
            // memberships therefore does not stop the wallboard, skill and deactivation steps that
            // follow. The user row is kept and only marked inactive, so the later select can still
            // read its swyxuserid.
            if (paneltype == (int)VGglobal.VG_admintype.ADMIN_USER)
            {
                try
                {
                    Strsql = string.Format("delete from svg_ta_queuemembers where userid = {0}", id1);
                    VGglobal.global_log_to_file("admin", Strsql, 224, 4);
                    using (SqlCommand cmd = new SqlCommand(Strsql, connection))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception err)
                {
                    VGglobal.global_log_to_file("admin", string.Format("SQL: {0} error: {1}", Strsql, err.Message), 7324);
                }
                try
                {
                    // Clears this user from every wallboard's user list, matched by userid instead
                    // of wallboardid as in the wallboard branch.
                    Strsql = string.Format("delete from svg_ta_wallboardusers where userid = {0}", id1);
                    VGglobal.global_log_to_file("admin", Strsql, 224, 4);
                    using (SqlCommand cmd = new SqlCommand(Strsql, connection))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception err)
                {
                    VGglobal.global_log_to_file("admin", string.Format("SQL: {0} error: {1}", Strsql, err.Message), 17324);
                }
                try
                {
                    Strsql = string.Format("delete from svg_ta_userskills where userid = {0}", id1);
                    VGglobal.global_log_to_file("admin", Strsql, 224, 4);
                    using (SqlCommand cmd = new SqlCommand(Strsql, connection))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception err)
                {
                    VGglobal.global_log_to_file("admin", string.Format("SQL: {0} error: {1}", Strsql, err.Message), 17324);
                }
                try
                {
                    // Deactivation runs after the link tables are cleared and before the
                    // swyxuserid lookup; the lookup still finds the row because it is updated, not
                    // deleted.
                    Strsql = string.Format("update  svg_ta_users set active = '0' where userid = {0}", id1);
                    VGglobal.global_log_to_file("admin", Strsql, 224, 4);
                    using (SqlCommand cmd = new SqlCommand(Strsql, connection))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception err)
                {
                    VGglobal.global_log_to_file("admin", string.Format("SQL: {0} error: {1}", Strsql, err.Message), 7324);
                }

                try
                {
                    Strsql = string.Format("select swyxuserid from svg_ta_users where userid = {0}", id1);
                    VGglobal.global_log_to_file("admin", Strsql, 224, 4);
                    using (SqlCommand cmd = new SqlCommand(Strsql, connection))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        // The (int) cast of ExecuteScalar throws when no row matches (null) or the
                        // column is NULL (DBNull). The catch then logs the error and swyx_id keeps
                        // 0, so both the skin call and the status group removal are skipped.
                        swyx_id = (int)cmd.ExecuteScalar();
                        if (swyx_id > 0)
                        {
                            // This manager logs in with the admin credentials saved in the
                            // session. It is disposed as soon as set_swyx_skin_to_systemdefault
                            // returns with the manager and the telephony user id.
                            using (LibManager rootMgmtlibraryMgr = new SWConfigDataClientLib.LibManager())
                            {
                                rootMgmtlibraryMgr.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.Password;
                                rootMgmtlibraryMgr.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
                                rootMgmtlibraryMgr.Username = Convert.ToString(HttpContext.Current.Session["Username"]);
                                rootMgmtlibraryMgr.Password = Convert.ToString(HttpContext.Current.Session["Password"]);
                                set_swyx_skin_to_systemdefault(rootMgmtlibraryMgr, swyx_id);
                            }
                        }
                    }

                }
                catch (Exception err)
                {
                    VGglobal.global_log_to_file("admin", string.Format("SQL: {0} error: {1}", Strsql, err.Message), 7324);
                }





                // This line is logged before the swyx_id check, so it appears even when swyx_id is
                // 0 and nothing is removed.
                VGglobal.global_log_to_file("admin", string.Format("Remove userid {0} curswyxid {1} from status group ", id1, swyx_id), 7316);


                // This part is not inside any try. An exception from get_swyxuserinfo or the
                // configuration library leaves the method after the database changes above have
                // already been made.
                if (swyx_id > 0)
                {
                    int user_id = 0;
                    string login = string.Empty;
                    string password = string.Empty;
                    string group_name = "VisualGroups_Status";
                    int group_id = -1;
                    // Unlike the skin call, the group change logs in with the reporting account
                    // that get_swyxuserinfo returns through its ref parameters. When
                    // get_swyxuserinfo returns false, the user is not removed from the group.
                    bool b_ok = VGglobal.get_swyxuserinfo("reporting", ref user_id, ref login, ref password, true);
                    if (b_ok == true)
                    {
                        using (LibManager rootMgmtlibraryMgr = new SWConfigDataClientLib.LibManager())
                        {
                            rootMgmtlibraryMgr.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.Password;
                            rootMgmtlibraryMgr.Username = login;
                            rootMgmtlibraryMgr.Password = password;
                            rootMgmtlibraryMgr.WSBaseUrl = VGglobal.get_registry_swyxadmin("reporting");
                            AdminFacade objAdminFacade = rootMgmtlibraryMgr.GetAdminFacade();
                            GroupAdminView1PrimaryCollection oGroupAdminView1 = objAdminFacade.GetGroupAdminView1();
                            // Finds the status group by a case-insensitive name match and stops at
                            // the first hit. group_id stays -1 when no group has that name, and
                            // the check below then skips the membership change.
                            foreach (GroupAdminView1Entry group in oGroupAdminView1)
                            {
                                if (string.Compare(group.Name, group_name, true) == 0)
                                {
                                    group_id = group.GroupID;
                                    break;
                                }
                            }
                            // group_id is logged as -1 when the name was not found, which shows in
                            // the log why no membership was changed.
                            VGglobal.global_log_to_file("admin", string.Format("Remove userid {0} curswyxid {1} from status group groupid {2} name {3}", id1, swyx_id, group_id, group_name), 7316);
                            if (group_id >= 0)
                            {
                                // Loads the group enum filtered to the found group ID. From each
                                // returned entry it removes the membership keyed by the pair of
                                // telephony user id and group id, when that membership is present.
                                GroupEnum objGroupEnum = rootMgmtlibraryMgr.GetGroupEnum();
                                objGroupEnum.ExecuteIDFilter(group_id);
                                foreach (GroupEntry entry in objGroupEnum.PrimaryCollection)
                                {
                                    if (entry.MembershipEntryCollection.ContainsObjectByPrimaryKey(swyx_id, group_id))
                                    {
                                        entry.MembershipEntryCollection.Remove(entry.MembershipEntryCollection.GetObjectByPrimaryKey(swyx_id, entry.GroupID));
                                    }
                                }
                                // Update is called once after the loop, whether or not any
                                // membership entry was removed.
                                objGroupEnum.Update();
                            }
                        }

                    }


                }

            }
            // The queue row is deactivated, not deleted, and the tables that link to it are
            // cleared. All of these steps, delete_parallel_group included, share one try, so a
            // failure stops the remaining ones. The telephony cleanup below has its own try and
            // still runs after such a failure.
            if (paneltype == (int)VGglobal.VG_admintype.ADMIN_ACDQUEUES)
            {

                VGglobal.global_log_to_file("admin", string.Format("Deactivate  queuenameid {0} ", id1), 7316, 4);

                try
                {
                    // The deactivation comes first, so even if a later delete fails, the queue is
                    // already marked inactive.
                    Strsql = string.Format("update  svg_ta_queuenames set active = '0' where queuenameid = {0}", id1);
                    VGglobal.global_log_to_file("admin", Strsql, 224, 4);
                    using (SqlCommand cmd = new SqlCommand(Strsql, connection))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                    Strsql = string.Format("delete from  svg_ta_queuemembers where queuenameid = {0}", id1);
                    VGglobal.global_log_to_file("admin", Strsql, 225, 4);
                    using (SqlCommand cmd = new SqlCommand(Strsql, connection))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                    Strsql = string.Format("delete from  svg_ta_wallboardqueues where queuenameid = {0}", id1);
                    VGglobal.global_log_to_file("admin", Strsql, 225, 4);
                    using (SqlCommand cmd = new SqlCommand(Strsql, connection))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }

                    Strsql = string.Format("delete from  svg_ta_queuecallcategories where queuenameid = {0}", id1);
                    VGglobal.global_log_to_file("admin", Strsql, 225, 4);
                    using (SqlCommand cmd = new SqlCommand(Strsql, connection))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                    Strsql = string.Format("delete from  svg_ta_queueskills where queuenameid = {0}", id1);
                    VGglobal.global_log_to_file("admin", Strsql, 225, 4);
                    using (SqlCommand cmd = new SqlCommand(Strsql, connection))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                    // delete_parallel_group gets only the queue id and no connection. It runs
                    // after the link tables are cleared and before callstrategy is reset.
                    delete_parallel_group(id1);




                    // Only a queue whose callstrategy is 5 is set back to '0'; other strategies
                    // are left as they are.
                    Strsql = string.Format("update  svg_ta_queuenames set callstrategy = '0' where queuenameid = {0} and callstrategy = 5", id1);
                    VGglobal.global_log_to_file("admin", Strsql, 224, 4);
                    using (SqlCommand cmd = new SqlCommand(Strsql, connection))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }

                }
                catch (Exception err)
                {
                    VGglobal.global_log_to_file("admin", string.Format("SQL: {0} error: {1}", Strsql, err.Message), 7324);
                }
                try
                {
                    VGglobal.global_log_to_file("admin", string.Format("Preparations to remove Swyx user for queuenameid {0} ", id1), 7328, 4);
                    // This reuses swyx_id for the queue's own telephony user. The same cast rule
                    // applies: no row or a NULL column throws, the catch logs the error, and
                    // remove_script_user_from_swyx is skipped.
                    Strsql = string.Format("select swyxuserid from svg_ta_queuenames where queuenameid = {0}", id1);
                    VGglobal.global_log_to_file("admin", Strsql, 224, 4);
                    using (SqlCommand cmd = new SqlCommand(Strsql, connection))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        swyx_id = (int)cmd.ExecuteScalar();
                        // The value is logged before the > 0 test, so the log also shows 0 or
                        // negative ids for which no removal is attempted.
                        VGglobal.global_log_to_file("admin", string.Format("Nearly remove Swyx user for swyxuserid {0} ", swyx_id), 7329, 4);
                        if (swyx_id > 0)
                        {
                            // Session credentials are used here as in the user branch. A queue has
                            // no status group step, and remove_script_user_from_swyx receives only
                            // the manager and the telephony id.
                            using (LibManager rootMgmtlibraryMgr = new SWConfigDataClientLib.LibManager())
                            {
                                rootMgmtlibraryMgr.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.Password;
                                rootMgmtlibraryMgr.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
                                rootMgmtlibraryMgr.Username = Convert.ToString(HttpContext.Current.Session["Username"]);
                                rootMgmtlibraryMgr.Password = Convert.ToString(HttpContext.Current.Session["Password"]);
                                remove_script_user_from_swyx(rootMgmtlibraryMgr, swyx_id);
                            }
                        }
                    }

                }
                catch (Exception err)
                {
                    VGglobal.global_log_to_file("admin", string.Format("SQL: {0} error: {1}", Strsql, err.Message), 7324);
                }


            }

            // The call category is deactivated and then unlinked from every queue. Both statements
            // share one try, so if the update fails, the links remain. The log line carries the
            // call category id in id1.
            if (paneltype == (int)VGglobal.VG_admintype.ADMIN_CALLCATEGORIES)
            {

                VGglobal.global_log_to_file("admin", string.Format("Deactivate  queuenameid {0} ", id1), 7316, 4);

                try
                {
                    Strsql = string.Format("update  svg_ta_callcategories set active = '0' where callcategoryid = {0}", id1);
                    VGglobal.global_log_to_file("admin", Strsql, 224, 4);
                    using (SqlCommand cmd = new SqlCommand(Strsql, connection))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                    Strsql = string.Format("delete from  svg_ta_queuecallcategories where callcategoryid = {0}", id1);
                    VGglobal.global_log_to_file("admin", Strsql, 225, 4);
                    using (SqlCommand cmd = new SqlCommand(Strsql, connection))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }

                }
                catch (Exception err)
                {
                    VGglobal.global_log_to_file("admin", string.Format("SQL: {0} error: {1}", Strsql, err.Message), 7324);
                }

            }


            // The skill is deactivated and then removed from every user and queue that references
            // it. All three statements share one try, so a failure stops the later deletes.
            if (paneltype == (int)VGglobal.VG_admintype.ADMIN_SKILLS)
            {

                VGglobal.global_log_to_file("admin", string.Format("Deactivate  queuenameid {0} ", id1), 7316, 4);

                try
                {
                    Strsql = string.Format("update  svg_ta_skills set active = '0' where skillid = {0}", id1);
                    VGglobal.global_log_to_file("admin", Strsql, 224, 4);
                    using (SqlCommand cmd = new SqlCommand(Strsql, connection))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                    Strsql = string.Format("delete from  svg_ta_userskills where skillid = {0}", id1);
                    VGglobal.global_log_to_file("admin", Strsql, 225, 4);
                    using (SqlCommand cmd = new SqlCommand(Strsql, connection))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                    Strsql = string.Format("delete from  svg_ta_queueskills where skillid = {0}", id1);
                    VGglobal.global_log_to_file("admin", Strsql, 225, 4);
                    using (SqlCommand cmd = new SqlCommand(Strsql, connection))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception err)
                {
                    VGglobal.global_log_to_file("admin", string.Format("SQL: {0} error: {1}", Strsql, err.Message), 7324);
                }

            }


            /* Change the role of the user back to plain user */
            if (paneltype == (int)VGglobal.VG_admintype.ADMIN_SPECIALROLES)
            {

                // Only the role column changes; the user stays active and keeps its queue, skill
                // and wallboard links.
                VGglobal.global_log_to_file("admin", string.Format("Deactivate  queuenameid {0} ", id1), 7316, 4);

                try
                {
                    // This statement is not logged before it runs, so it reaches the log only
                    // through the catch when it fails.
                    Strsql = string.Format("update  svg_ta_users set role = 1 where userid = {0}", id1);
                    using (SqlCommand cmd = new SqlCommand(Strsql, connection))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }

                }
                catch (Exception err)
                {
                    VGglobal.global_log_to_file("admin", string.Format("SQL: {0} error: {1}", Strsql, err.Message), 7324);
                }


            }



        }

    }
    /* --------------------------------------------------------------------------- */
    [WebMethod]
    public static string saveuserinforole(int curuserid, int aftercallmode, Boolean swyxid, int role)
    {
        /* Handles the case when including the role in the saving of te user information like after call setting
         * Handles the role changing too */

        string Strsql = string.Empty;
        // Saves the after call mode and the role in one update. When the requested role is the
        // leader role, it first compares the number of other role-2 users with a licence figure
        // and may refuse. A refusal returns -1 with a message naming the current holders;
        // otherwise the method returns 0, curuserid and text 100. The catch logs the error and
        // then falls through to the same 0 reply.
        VGglobal.global_log_to_file("admin", string.Format("Saving aftercallmode {1} for {0}", curuserid, aftercallmode), 888, 4);
        try
        {
            string strConn = VGglobal.get_registry_generalconnectionstring("admin");
            using (SqlConnection Connection = new SqlConnection(strConn))
            {
                Connection.Open();
                if (role == (int)VGglobal.VG_roletype.SWYX_SPEC_ROLE_LEADER)
                {
                    bool bOK = false;
                    int count = 0;
                    int guaranteed = 0;
                    int additional = 0;
                    string leaderlist = string.Empty;
                    int antal = 0;
                    int licensetoget = -1;
                    int ret = 0;
                    SqlDataReader sqldr;
                    int limit = 0;
                    // get_licenses_glob fills bOK, count, guaranteed, licensetoget and additional
                    // through ref. Only additional is used below, as the cap on users holding role
                    // 2.
                    VGglobal.get_licenses_glob("admin", (int)VGglobal.VG_licensetype.LICENSE_REPORTING, -1, ref bOK, ref count, ref guaranteed, ref licensetoget, ref additional, 1002);
                    // Counts every other user with role 2, active or not, so the user being saved
                    // is never counted against the cap. For example, with additional 3 and two
                    // others holding role 2, limit is 2 and the update goes ahead; with three
                    // others, it is refused.
                    Strsql = string.Format("select count(*) from svg_ta_users where role = 2 and userid <> {0}", curuserid);
                    using (SqlCommand cmd = new SqlCommand(Strsql, Connection))
                    {
                        cmd.CommandType = CommandType.Text;
                        limit = Convert.ToInt32(cmd.ExecuteScalar());
                        if (limit >= additional)
                        {
                            // The {0} placeholder in text 623 is replaced with the allowed count,
                            // and the names of the current holders are appended after it.
                            string succesString = string.Format("{0}", get_tekst_static(623).Replace("{0}", additional.ToString()));
                            // Only active users are named here, while the count above also
                            // included inactive ones, so the list can have fewer names than limit.
                            Strsql = string.Format("select name from svg_ta_users where role = 2 and userid <> {0} and active = 1", curuserid);
                            using (SqlCommand cmd2 = new SqlCommand(Strsql, Connection))
                            {
                                cmd2.CommandType = CommandType.Text;
                                sqldr = cmd2.ExecuteReader();
                                if (sqldr.Read() == true)
                                {
                                    // Each name is kept in leaderlist and written one row late, so
                                    // the separator in front of it is known. The first row only
                                    // sets antal to 1. The second appends a space and the first
                                    // name and sets antal to 2. Later rows append ", " and the
                                    // previous name. A NULL name leaves leaderlist unchanged, so
                                    // the previous name is written again.
                                    do
                                    {
                                        if (antal > 0)
                                        {
                                            if (antal > 1) { succesString += ", "; } else
                                            {
                                                succesString += " "; antal = 2;
                                            }
                                            succesString += leaderlist;
                                        }
                                        else
                                        {
                                            antal = 1;
                                        }
                                        if (!sqldr.IsDBNull(0))
                                        {
                                            leaderlist = sqldr.GetString(0);
                                        }
                                    } while (sqldr.Read());
                                    sqldr.Close();
                                }
                                // This closes the list. With names A, B and C the loop has added "
                                // A, B", and these lines add " and  C.". With only A, antal is 1,
                                // so "A." follows the text with no space. With no rows, antal
                                // stays 0 and nothing is added.
                                if (antal > 0)
                                {
                                    if (antal > 1) { succesString += " and  "; }
                                    succesString += leaderlist;
                                    succesString += ".";
                                }
                            }
                            // The -1 prefix means nothing was saved: neither the role nor the
                            // after call mode is updated in this case.
                            return string.Format("-1:{0}", succesString);
                        }
                }
                }

                // swyxid chooses which column curuserid is matched against: userid when false,
                // swyxuserid when true. The role is written here together with aftercalltimemode
                // when there is no leader check or when the check passes.
                if (swyxid == false)
                {
                    Strsql = string.Format("update dbo.svg_ta_users set aftercalltimemode = {1} , role = {2} where userid = {0}", curuserid, aftercallmode, role);
                }
                else
                {
                    Strsql = string.Format("update dbo.svg_ta_users set aftercalltimemode = {1} , role = {2} where swyxuserid = {0}", curuserid, aftercallmode, role);
                }

                using (SqlCommand cmd = new SqlCommand(Strsql, Connection))
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();
                }
            }
        }
        catch (Exception err)
        {
            string resultstring = String.Format("Error in setting  aftercallmode to {2} (user nr {1}, role={3}) on  CDS  error {0}", err.Message, curuserid, aftercallmode, role);
            VGglobal.global_log_to_file("admin", resultstring, (long)11041);
           }
        // Text 100 follows curuserid after the 0 prefix. This reply is also returned after an
        // exception has been logged.
        return string.Format("0:{0}:{1}", curuserid, get_tekst_static(100) );

    }
    /* --------------------------------------------------------------------------- */
    [WebMethod]
    public static string saveuserinfo(int curuserid, int aftercallmode, Boolean swyxid)
    {
        /* Saves the after call setting of the user */

        string Strsql = string.Empty;
        // Performs the same update as saveuserinforole, but without the role column or the licence
        // check. swyxid picks the column for curuserid in the same way. After logging any
        // exception, it still returns the 0 reply with text 100.
        VGglobal.global_log_to_file("admin", string.Format("Saving aftercallmode {1} for {0}", curuserid, aftercallmode), 888, 4);
        try
        {
            string strConn = VGglobal.get_registry_generalconnectionstring("admin");
            using (SqlConnection Connection = new SqlConnection(strConn))
            {
                Connection.Open();


                if (swyxid == false)
                {
                    Strsql = string.Format("update dbo.svg_ta_users set aftercalltimemode = {1} where userid = {0}", curuserid, aftercallmode);
                }
                else
                {
                    Strsql = string.Format("update dbo.svg_ta_users set aftercalltimemode = {1} where swyxuserid = {0}", curuserid, aftercallmode);
                }

                using (SqlCommand cmd = new SqlCommand(Strsql, Connection))
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();
                }
            }
        }
        catch (Exception err)
        {
            string resultstring = String.Format("Error in setting  aftercallmode to {2} (user nr {1}) on  CDS  error {0}", err.Message, curuserid, aftercallmode);
            VGglobal.global_log_to_file("admin", resultstring, (long)11041);

        }
        return string.Format("0:{0}:{1}", curuserid, get_tekst_static(100));

    }

    /* --------------------------------------------------------------------------- */
    [WebMethod]
    public static string saveskinforuser(int curuserid, string skinname)
    {

        /* Sets the client skin in the user's configuration data */

        string Strsql = string.Empty;
        // -1 means no telephony id was found. It stays -1 when no row matches or the column is
        // NULL, and the > 0 test below then skips the library call.
        int swyx_id = -1;
        VGglobal.global_log_to_file("admin", string.Format("Saving skin {1} for {0}", curuserid, skinname), 888, 4);
        try
        {
            string strConn = VGglobal.get_registry_generalconnectionstring("admin");
            using (SqlConnection Connection = new SqlConnection(strConn))
            {
                Connection.Open();

                // The reader is closed and the connection disposed before the configuration
                // library is contacted, so no database connection stays open during that call.
                Strsql = string.Format("select swyxuserid from  dbo.svg_ta_users where userid = {0}", curuserid);
                using (SqlCommand cmd = new SqlCommand(Strsql, Connection))
                {
                    cmd.CommandType = CommandType.Text;
                    SqlDataReader sqldr = cmd.ExecuteReader();
                    if (sqldr.Read() == true)
                    {
                        // The IsDBNull guard keeps a NULL swyxuserid from throwing in GetInt32;
                        // the value simply stays -1.
                        if (!sqldr.IsDBNull(0)) { swyx_id = sqldr.GetInt32(0); }
                    }
                    sqldr.Close();
                }
            }
            if (swyx_id > 0)
            {
                // This manager logs in with the admin credentials from the session, as the removal
                // method does for skins and script users.
                using (LibManager rootMgmtlibraryMgr = new SWConfigDataClientLib.LibManager())
                {
                    rootMgmtlibraryMgr.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.Password;
                    rootMgmtlibraryMgr.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
                    rootMgmtlibraryMgr.Username = Convert.ToString(HttpContext.Current.Session["Username"]);
                    rootMgmtlibraryMgr.Password = Convert.ToString(HttpContext.Current.Session["Password"]);
                    // The user enum is filtered to the one telephony ID. For each returned entry,
                    // the stored configuration blob is read into UserSettings and only
                    // m_szSkinName is replaced. The blob rebuilt by GetBLOB is then written back
                    // with SetUserConfigData.
                    UserEnum oUserEnum = rootMgmtlibraryMgr.GetUserEnum();
                    oUserEnum.ExecuteIDFilter(swyx_id);
                    foreach (UserEntry oUserEntry in oUserEnum.PrimaryCollection)
                    {

                        /* Read the actual blob */
                        byte[] myBlob = oUserEntry.GetUserConfigData();
                        UserSettings mySettings = new UserSettings();
                        mySettings.SetBLOB(myBlob);
                        mySettings.m_szSkinName = skinname;
                        oUserEntry.SetUserConfigData(mySettings.GetBLOB());
                    }
                }
            }
        }
        catch (Exception err)
        {
            // The error text names swyx_id, which is still -1 when the failure happened before the
            // id was read.
            string resultstring = String.Format("Error in setting  skin (swyxuser nr {1}) on  CDS  error {0}", err.Message, swyx_id);
            VGglobal.global_log_to_file("admin", resultstring, (long)11041);
        }
        // The same 0 reply is returned on success, after a logged error, and when no telephony
        // user was found.
        return string.Format("0:{0}:{1}", curuserid, get_tekst_static(100));

    }



}
