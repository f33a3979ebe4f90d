/*
 * Keeps phone-system groups named "VisualGroups parallel {queue id}" in step with the database's
 * queue and user tables, and recalculates skill-based queue membership, for the adminvg page.
 * check_pargroup reads a queue's call strategy and linked user ids from SQL, then creates, fills,
 * prunes or deletes the matching group through SWConfigDataClientLib, committing changes with
 * GroupEnum.Update. delete_parallel_group removes that group by the same name.
 * recalculate_queues_for_skillchange_user walks the active strategy-4 queues and inserts, updates
 * or deletes the user's svg_ta_queuemembers row depending on whether the user holds all the
 * queue's skills, taking level and text from get_skilldescription. The remaining methods save
 * supervisor settings, forward a wallboard status check, probe a wallboard URL over HTTP and add
 * supervisor controls to a panel. Id lists travel as dash-terminated strings such as "3-12-", and
 * every membership test depends on that format.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Data;
using System.Security.Principal;
using System.Web.Security;
using System.Web.Script.Services;
using System.Web.Services;
using System.Collections;
using System.IO;
using System.Web.UI.HtmlControls;
using Microsoft.Win32;
using System.Net;


public partial class adminvg : System.Web.UI.Page
{
    /// <summary>
    /// Page method that reconciles parallel groups after an edit. For paneltype 4, id is a
    /// queuenameid and groupmembers lists the queue's user ids. For paneltype 3, id is a userid and
    /// groupmembers lists the queue ids the user belongs to. Any other paneltype does nothing after
    /// the connection is opened. The reply is "0:{id}:{text 100}" in every case, including missing
    /// credentials or a logged exception, so it carries no success flag.
    /// </summary>
    [WebMethod]
    public static string check_pargroup(int paneltype, int id, string groupmembers)
    {
        VGglobal.global_log_to_file("admin",string.Format("check_pargroup {0} {1} {2}",paneltype,id,groupmembers), 19123, 4);
        // Everything runs under this one try, so the first exception stops all remaining work for
        // the call.
        try
        {
            string queuename;
            int callstrategy = 0;
            string sql;
            int swyxuserid = 0;
            string swyxusername = string.Empty;
            string swyxuserpwd = string.Empty;
            bool group_already_exists = false;
            int founded_Groupid=0;
            string generalConnectionString = VGglobal.get_registry_generalconnectionstring("admin");
            // If the account details cannot be read, nothing is changed and no connection is
            // opened; only the else branch at the end logs.
            if (VGglobal.get_swyxuserinfo("admin",ref swyxuserid, ref swyxusername, ref swyxuserpwd,true))
            {
                // The LibManager is given its authentication mode, service URL from the registry,
                // user name and password before any facade or enumeration is requested from it,
                // and is disposed when the block ends.
                using (SWConfigDataClientLib.LibManager libManager = new SWConfigDataClientLib.LibManager())
                {
                    libManager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.Windows;
                    libManager.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
                    libManager.Username = swyxusername;
                    libManager.Password = swyxuserpwd;


                    // The SQL connection stays open for the whole reconciliation, because each
                    // member is translated between database user id and phone-system user id by a
                    // separate query on it.
                    using (SqlConnection conn = new SqlConnection(generalConnectionString))
                    {
                        conn.Open();

                        if (paneltype == 4)
                        {
                            // The group is tied to the queue only through this name. The existence
                            // check, the delete path and delete_parallel_group all rebuild it the
                            // same way, so the format has to change everywhere at once.
                            queuename = string.Format("VisualGroups parallel {0}", id);
                            VGglobal.global_log_to_file("admin",string.Format("Queue {0}", id), 19123, 4);
                            sql = string.Format("select isnull(callstrategy, '0') from svg_ta_queuenames where queuenameid = {0}", id);
                            using (SqlCommand cmd = new SqlCommand(sql, conn))
                            {
                                VGglobal.global_log_to_file("admin", sql, 344, 4);
                                // If the queue id has no row, ExecuteScalar returns null and the
                                // (int) cast throws, which ends the whole call in the outer catch.
                                // Only strategy 5 keeps a group; any other value deletes an
                                // existing one below.
                                callstrategy = (int)cmd.ExecuteScalar();
                            }
                            VGglobal.global_log_to_file("admin",string.Format("call strategy {0}", callstrategy), 19123, 4);
                            SWConfigDataClientLib.Proxies.Admin.AdminFacade adf = libManager.GetAdminFacade();
                            // The admin view is scanned only to learn whether a group of this name
                            // exists, comparing without regard to case. The later steps find the
                            // group again by name through GroupEnum, not through the stored id.
                            SWConfigDataClientLib.Proxies.Admin.GroupAdminView1PrimaryCollection gadv = adf.GetGroupAdminView1();
                            foreach (SWConfigDataClientLib.Proxies.Admin.GroupAdminView1Entry ga in gadv)
                            {
                                if (string.Compare(ga.Name, queuename, true) == 0)
                                {
                                    founded_Groupid = ga.GroupID;
                                    group_already_exists = true;
                                    break;
                                }
                            }
                            // One GroupEnum serves every branch below. Changes go into its
                            // PrimaryCollection or into a group's MembershipEntryCollection and
                            // are then committed with ge.Update().
                            SWConfigDataClientLib.Proxies.Groups.GroupEnum ge = libManager.GetGroupEnum();

                            if (callstrategy == 5)
                            {
                                if (!group_already_exists)
                                {
                                    // A new group gets library defaults, the queue-derived name,
                                    // and a comment carrying the queue's own name read from
                                    // svg_ta_queuenames.
                                    SWConfigDataClientLib.Proxies.Groups.GroupEntry ge2 = (SWConfigDataClientLib.Proxies.Groups.GroupEntry)new SWConfigDataClientLib.Proxies.Groups.GroupEntry();
                                    ge2.SetDefaultValues();
                                    ge2.Name = queuename;
                                    sql = string.Format("select isnull(queuename, '0') from svg_ta_queuenames where queuenameid = {0}", id);
                                    using (SqlCommand cmd = new SqlCommand(sql, conn))
                                    {
                                        VGglobal.global_log_to_file("admin", sql, 344, 4);
                                        ge2.Comment = string.Format("Users for queue {0}, please don't remove", (string)cmd.ExecuteScalar());
                                    }
                                    ge.PrimaryCollection.Add(ge2);
                                    // The group is saved before any members are added. It is then
                                    // reloaded by name filter so that each MembershipEntry takes
                                    // its GroupID from the group as the filter returns it.
                                    ge.Update();
                                    VGglobal.global_log_to_file("admin", string.Format("GroupEnum.Update() ",  new object[0]), 344, 4);
                                    // Members are added only when the list holds at least one
                                    // dash, that is at least one id. An empty list leaves the new
                                    // group empty after the first Update.
                                    if (groupmembers.IndexOf("-") >= 0)
                                    {
                                        VGglobal.global_log_to_file("admin",string.Format("group members in new group {0}", queuename), 19123, 4);
                                        ge.ExecuteNameFilter(queuename);
                                        // The list is reparsed from position 0 for each group the
                                        // filter returns, so every returned group receives the
                                        // same members.
                                        foreach (SWConfigDataClientLib.Proxies.Groups.GroupEntry ge3 in ge.PrimaryCollection)
                                        {
                                            VGglobal.global_log_to_file("admin", string.Format("group found {0}", queuename), 19123, 4);
                                            int pos1 = 0; int pos2 = 0;
                                            pos2 = groupmembers.IndexOf("-", pos1);
                                            VGglobal.global_log_to_file("admin",string.Format("pos1 {0} pos2 {1}", pos1, pos2), 19123, 4);
                                            if (pos2 >= 0)
                                            {
                                                // Each pass takes the text between pos1 and the next
                                                // dash as a user id. For "3-12-": pass one reads 3
                                                // (pos2 1, pos1 becomes 2), pass two reads 12 (pos2
                                                // 4, pos1 5), pass three finds no dash and commits.
                                                // Text after the last dash is ignored. An empty
                                                // piece, as in "3--", makes Convert.ToInt32 throw
                                                // into the outer catch.
                                                for (; ; )
                                                {
                                                    pos2 = groupmembers.IndexOf("-", pos1);
                                                    if (pos2 >= 0)
                                                    {
                                                        int userperpos = Convert.ToInt32(groupmembers.Substring(pos1, (pos2-pos1)));
                                                        int swyxuserperpos = 0;
                                                        sql = string.Format("select isnull(swyxuserid, '0') from svg_ta_users where userid = {0}", userperpos);
                                                        using (SqlCommand cmd = new SqlCommand(sql, conn))
                                                        {
                                                            VGglobal.global_log_to_file("admin", sql, 344, 4);
                                                            // A userid with no row makes this cast of null
                                                            // throw. A row without a linked phone-system user
                                                            // yields 0 through isnull.
                                                            swyxuserperpos = (int)cmd.ExecuteScalar();
                                                        }
                                                        VGglobal.global_log_to_file("admin",string.Format("adding user {0} swyxuser {1}", userperpos, swyxuserperpos), 19123, 4);
                                                        // Users that map to 0 are skipped, so the group can
                                                        // end up with fewer members than the list names.
                                                        if (swyxuserperpos > 0)
                                                        {
                                                            SWConfigDataClientLib.Proxies.Groups.MembershipEntry me = (SWConfigDataClientLib.Proxies.Groups.MembershipEntry)new SWConfigDataClientLib.Proxies.Groups.MembershipEntry();
                                                            me.SetDefaultValues();
                                                            me.GroupID = ge3.GroupID;
                                                            me.UserID = swyxuserperpos;
                                                            me.Position = 1;
                                                            ge3.MembershipEntryCollection.Add(me);
                                                        }
                                                        pos1 = pos2 + 1;
                                                    }
                                                    else
                                                    {
                                                        // Reaching the end of the list commits all added
                                                        // memberships in one Update before the loop is left.
                                                        ge.Update();
                                                        VGglobal.global_log_to_file("admin", string.Format("GroupEnum.Update() ", new object[0]), 344, 4);
                                                        VGglobal.global_log_to_file("admin",string.Format("ge.MembershipEntryCollection.Count {0} ", ge3.MembershipEntryCollection.Count), 19123, 4);
                                                        break;
                                                    }
                                                }
                                            }
                                        }

                                    }   // parallel group Keep Users up to date
                                } //new
                                else
                                {
                                    // group already exist, keep users updated
                                    VGglobal.global_log_to_file("admin", string.Format("Existing group check members", new object[0]), 1912, 4);
                                    // Membership is reconciled in two passes. First, members no
                                    // longer listed in groupmembers are removed and the kept ones
                                    // are recorded in usersingroup. Then ids in groupmembers that
                                    // were not recorded are looked up and added.
                                    ge.ExecuteNameFilter(queuename);
                                    foreach (SWConfigDataClientLib.Proxies.Groups.GroupEntry ge3 in ge.PrimaryCollection)
                                    {
                                        string lookstring;
                                        string lookstring2;
                                        string usersingroup = string.Empty;
                                        int userperpos = 0;
                                        int pos1 = 0; int pos2 = 0;
                                        int activeSwyx = ge3.MembershipEntryCollection.Count;
                                        // Walking the collection from the end lets Remove drop the
                                        // current entry without shifting the entries still to be
                                        // visited.
                                        for (int i = (activeSwyx - 1); i >= 0; i--)
                                        {
                                            SWConfigDataClientLib.Proxies.Groups.MembershipEntry arraygroup = ge3.MembershipEntryCollection[i];
                                            userperpos = 0;
                                            sql = string.Format("select isnull(userid, '0') from svg_ta_users where swyxuserid = {0}", arraygroup.UserID);
                                            using (SqlCommand cmd = new SqlCommand(sql, conn))
                                            {
                                                VGglobal.global_log_to_file("admin", sql, 344, 4);
                                                // Convert.ToInt32 turns a missing row (null) into 0,
                                                // so members unknown to svg_ta_users are left in the
                                                // group untouched.
                                                userperpos = Convert.ToInt32(cmd.ExecuteScalar());
                                            }
                                            if (userperpos > 0)
                                            {
                                                lookstring = string.Format("{0}-", userperpos);
                                                lookstring2 = string.Format("-{0}-", userperpos);
                                                // An id counts as listed if "n-" starts the list or
                                                // "-n-" appears anywhere; the leading dash prevents
                                                // partial matches. With groupmembers "3-12-", user 2
                                                // finds "2-" only inside "12-" at index 3, not 0,
                                                // and finds no "-2-", so it is removed. User 12
                                                // matches "-12-" and is kept.
                                                if (groupmembers.IndexOf(lookstring) != 0 && groupmembers.IndexOf(lookstring2) < 0)
                                                {
                                                    ge3.MembershipEntryCollection.Remove(arraygroup);
                                                }
                                                else
                                                {
                                                    // user where already in group
                                                    if (usersingroup == string.Empty)
                                                    {
                                                        // usersingroup is built in the same dash-terminated
                                                        // form, so the second pass can test it with the same
                                                        // two lookups.
                                                        usersingroup = string.Format("{0}-", userperpos);
                                                    }
                                                    else
                                                    {
                                                        usersingroup += string.Format("{0}-", userperpos);
                                                    }
                                                }
                                            }
                                        }
                                        //find new users:
                                        pos1 = 0; pos2 = 0;
                                        // The dash scan restarts at the beginning of groupmembers
                                        // for the second pass, reusing pos1 and pos2 from the
                                        // first.
                                        pos2 = groupmembers.IndexOf("-", pos1);
                                        VGglobal.global_log_to_file("admin", string.Format("pos1 {0} pos2 {1}", pos1, pos2), 19123, 4);
                                        pos1 = 0; pos2 = 0;
                                        pos2 = groupmembers.IndexOf("-", pos1);
                                        VGglobal.global_log_to_file("admin", string.Format("pos1 {0} pos2 {1}", pos1, pos2), 19123, 4);
                                        if (pos2 >= 0)
                                        {
                                            for (; ; )
                                            {
                                                pos2 = groupmembers.IndexOf("-", pos1);
                                                if (pos2 >= 0)
                                                {
                                                    userperpos = Convert.ToInt32(groupmembers.Substring(pos1, (pos2 - pos1)));
                                                    lookstring = string.Format("{0}-", userperpos);
                                                    lookstring2 = string.Format("-{0}-", userperpos);
                                                    // Only ids missing from usersingroup are looked up
                                                    // and added, so members that were kept are not added
                                                    // twice.
                                                    if (usersingroup.IndexOf(lookstring) != 0 && usersingroup.IndexOf(lookstring2) < 0)
                                                    {
                                                        int swyxuserperpos = 0;
                                                        sql = string.Format("select isnull(swyxuserid, '0') from svg_ta_users where userid = {0}", userperpos);
                                                        using (SqlCommand cmd = new SqlCommand(sql, conn))
                                                        {
                                                            VGglobal.global_log_to_file("admin", sql, 344, 4);
                                                            swyxuserperpos = (int)cmd.ExecuteScalar();
                                                        }
                                                        VGglobal.global_log_to_file("admin",string.Format("adding user {0} swyxuser {1}", userperpos, swyxuserperpos), 19123, 4);
                                                        if (swyxuserperpos > 0)
                                                        {
                                                            SWConfigDataClientLib.Proxies.Groups.MembershipEntry me = (SWConfigDataClientLib.Proxies.Groups.MembershipEntry)new SWConfigDataClientLib.Proxies.Groups.MembershipEntry();
                                                            me.SetDefaultValues();
                                                            me.GroupID = ge3.GroupID;
                                                            me.UserID = swyxuserperpos;
                                                            me.Position = 1;
                                                            ge3.MembershipEntryCollection.Add(me);
                                                        }
                                                    }
                                                    pos1 = pos2 + 1;
                                                }
                                                else
                                                {                                                                                       
                                                    break;
                                                }
                                            }
                                        }
                                        
                                        
                                    }
                                }
                                // This Update commits either the new group's members or the
                                // removals and additions made to the existing group.
                                ge.Update();
                                VGglobal.global_log_to_file("admin", string.Format("GroupEnum.Update() ", new object[0]), 344, 4);


                            }
                            else
                            {
                                // no parallel queue TA, check if group exist if so delete it!
                                if (group_already_exists)
                                {
                                    // The group is fetched again by name filter. Only a
                                    // case-insensitive exact match is removed, and break leaves
                                    // the foreach at once because the collection being enumerated
                                    // has just changed. The following Update commits the removal.
                                    VGglobal.global_log_to_file("admin", string.Format("deleting group {0}", queuename), 19123, 4);
                                    ge.ExecuteNameFilter(queuename);
                                    foreach (SWConfigDataClientLib.Proxies.Groups.GroupEntry ge3 in ge.PrimaryCollection)
                                    {
                                        VGglobal.global_log_to_file("admin", string.Format("deleting group {0} in for each", queuename), 19123, 4);
                                        VGglobal.global_log_to_file("admin", string.Format("checking group {0}", ge3.Name), 19123, 4);
                                        if (string.Compare(ge3.Name, queuename, true) == 0)
                                        {
                                            VGglobal.global_log_to_file("admin", string.Format("Group found going to remove {0}", queuename), 19123, 4);
                                            ge.PrimaryCollection.Remove(ge3);
                                            break;
                                        }
                                    }

                                    ge.Update();
                                    VGglobal.global_log_to_file("admin", string.Format("GroupEnum.Update() ", new object[0]), 344, 4);

                                }


                            }
                        }   // paneltype for parallel groups/queues
                        // For a user panel, every active strategy-5 queue's group is checked. The
                        // user is added to the groups of queues in the list and removed from the
                        // others.
                        if (paneltype == 3) // users
                        {
                            int swyxuserperpos = 0;
                            sql = string.Format("select isnull(swyxuserid, '0') from svg_ta_users where userid = {0}", id);
                            using (SqlCommand cmd = new SqlCommand(sql, conn))
                            {
                                VGglobal.global_log_to_file("admin", sql, 344, 4);
                                // A userid with no row makes this cast of null throw into the
                                // outer catch.
                                swyxuserperpos = (int)cmd.ExecuteScalar();
                            }
                            string groupname;
                            sql = String.Format("select queuenameid from svg_ta_queuenames where active = 1 and callstrategy = 5");
                            using (SqlCommand cmd = new SqlCommand(sql, conn))
                            {

                                SqlDataReader reader;
                                VGglobal.global_log_to_file("admin", sql, 344, 4);
                                // While this reader is open, only LibManager calls run inside the
                                // loop. No other command is issued on conn, which an ordinary
                                // connection refuses while a reader is still open.
                                reader = cmd.ExecuteReader();
                                if (reader.Read())
                                {
                                    // The GroupEnum is fetched once and re-filtered by each
                                    // queue's group name, so each pass works on that queue's
                                    // group.
                                    SWConfigDataClientLib.Proxies.Groups.GroupEnum ge = libManager.GetGroupEnum();
                                    do
                                    {
                                        // No group is created from this panel; a queue whose group
                                        // the filter does not return is passed over.
                                        if (!reader.IsDBNull(0))
                                        {
                                            int queuenameid = reader.GetInt32(0);

                                             groupname = string.Format("VisualGroups parallel {0}", queuenameid);
                                            ge.ExecuteNameFilter(groupname);
                                            VGglobal.global_log_to_file("admin", string.Format("checking groupname {0}", groupname), 344, 4);
                                            foreach (SWConfigDataClientLib.Proxies.Groups.GroupEntry ge3 in ge.PrimaryCollection)
                                            {
                                                string lookstring = string.Format("{0}-", queuenameid);
                                                string lookstring2 = string.Format("-{0}-", queuenameid);
                                                bool inQueue;
                                                // Here the list holds queue ids. The same test (n-
                                                // at the start or -n- anywhere) decides whether the
                                                // user belongs in this queue's group.
                                                if (groupmembers.IndexOf(lookstring) != 0 && groupmembers.IndexOf(lookstring2) < 0)
                                                {
                                                    inQueue = false;
                                                }
                                                else
                                                {
                                                    inQueue = true;
                                                }
                                                VGglobal.global_log_to_file("admin", string.Format("user in groupname {0} in VG {1} ", groupname, inQueue), 344, 4);

                                                // Membership is looked up by the pair of
                                                // phone-system user id and group id. Each add or
                                                // remove is committed at once with its own Update,
                                                // so queues handled earlier stay changed if a later
                                                // one throws.
                                                if (ge3.MembershipEntryCollection.ContainsObjectByPrimaryKey(swyxuserperpos, ge3.GroupID)) 
                                                 {
                                                    VGglobal.global_log_to_file("admin", string.Format("user in groupname {0} in Swyx ", groupname), 344, 4);
                                                     // User in group, remove if not longer needed
                                                     if (!inQueue)
                                                     {
                                                         ge3.MembershipEntryCollection.Remove(ge3.MembershipEntryCollection.GetObjectByPrimaryKey(swyxuserperpos, ge3.GroupID));
                                                         ge.Update();
                                                         VGglobal.global_log_to_file("admin", string.Format("removing user swyxuserid {2} in groupname {0} in VG {1} from groupid {3} ", groupname, inQueue, swyxuserperpos, ge3.GroupID), 344, 4);
                                                     }
                                                 }
                                                 else
                                                 {
                                                    VGglobal.global_log_to_file("admin", string.Format("user not in groupname {0} in Swyx ", groupname), 344, 4);
                                                     // User not in group, add if needed
                                                     if (inQueue)
                                                     {
                                                         SWConfigDataClientLib.Proxies.Groups.MembershipEntry me = (SWConfigDataClientLib.Proxies.Groups.MembershipEntry)new SWConfigDataClientLib.Proxies.Groups.MembershipEntry();
                                                         me.SetDefaultValues();
                                                         me.GroupID = ge3.GroupID;
                                                         me.UserID = swyxuserperpos;
                                                         me.Position = 1;
                                                         ge3.MembershipEntryCollection.Add(me);
                                                         ge.Update();
                                                         VGglobal.global_log_to_file("admin", string.Format("adding user in groupname {0} in VG {1} ", groupname, inQueue), 344, 4);
                                                     }
                                                 }

                                            }

                                        }
                                    } while (reader.Read());
                                }
                                reader.Close();
                            }

                        }   // paneltype for users
                    }
                }
            }
            else
            {
                // Reached only when the account details could not be read; nothing has been
                // changed.
                VGglobal.global_log_to_file("admin", string.Format("Could not extract VG_License_user info in check_parallel",
                      callstrategy), 19123, 0);
            }
        }
        catch (Exception ex)
        {
            // Any failure ends here, including a bad id in groupmembers or a missing database row.
            // Changes already committed with Update stay in place, and the method still returns
            // its normal reply.
            VGglobal.global_log_to_file("admin", string.Format("Error in check_parallel: {0}", ex.Message), 19123, 0);
        }
        return string.Format("0:{0}:{1}", id, get_tekst_static(100));
    }
    /// <summary>
    /// Removes the group tied to queue id through the same name and credentials as check_pargroup.
    /// It has no WebMethod attribute, so it is not exposed as a page method. If no returned group
    /// matches, Update runs with nothing changed. When the credentials cannot be read, it returns
    /// without logging.
    /// </summary>
    public static void delete_parallel_group(int id)
    {
        VGglobal.global_log_to_file("admin",string.Format("delete_parallel_group {0}", id), 19123, 4);
        try
        {
            int swyxuserid = 0;
            string swyxusername = string.Empty;
            string swyxuserpwd = string.Empty;
            string queuename = string.Format("VisualGroups parallel {0}", id);
            if (VGglobal.get_swyxuserinfo("admin",ref swyxuserid, ref swyxusername, ref swyxuserpwd,true))
            {
                using (SWConfigDataClientLib.LibManager libManager = new SWConfigDataClientLib.LibManager())
                {
                    libManager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.Windows;
                    libManager.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
                    libManager.Username = swyxusername;
                    libManager.Password = swyxuserpwd;

                    SWConfigDataClientLib.Proxies.Groups.GroupEnum ge = libManager.GetGroupEnum();
                    ge.ExecuteNameFilter(queuename);
                    VGglobal.global_log_to_file("admin",string.Format("deleting group {0} in for each", queuename), 19123, 4);
                    foreach (SWConfigDataClientLib.Proxies.Groups.GroupEntry ge3 in ge.PrimaryCollection)
                    {
                        VGglobal.global_log_to_file("admin",string.Format("checking group {0}", ge3.Name), 19123, 4);
                        // The filter result is checked again with a case-insensitive exact
                        // comparison. Only the first match is removed, and break stops the
                        // enumeration right after the collection changed.
                        if (string.Compare(ge3.Name, queuename, true) == 0)
                        {
                            VGglobal.global_log_to_file("admin",string.Format("Group found going to remove {0}", queuename), 19123, 4);
                            ge.PrimaryCollection.Remove(ge3);
                            break;
                        }
                    }

                    ge.Update();
                }
            }
        }
        catch (Exception ex)
        {
            VGglobal.global_log_to_file("admin", string.Format("Error in delete_parallel_group: {0}", ex.Message), 19123, 0);
        }
    }
    /// <summary>
    /// Re-evaluates the user's row in each active callstrategy 4 queue after a skill change. The
    /// caller owns con and must pass it open; it is not closed here. A user holding every skill the
    /// queue requires gets a svg_ta_queuemembers row, inserted with fixed defaults or updated with
    /// a fresh level and description. A user missing any required skill has the row deleted.
    /// </summary>
    public static void recalculate_queues_for_skillchange_user(SqlConnection con, int userid)
    {
        SqlDataReader reader;
        string queuenrs = string.Empty;
        // Only active queues with callstrategy 4 are re-evaluated; rows for other queues are not
        // touched.
        string sql = "select queuenameid from svg_ta_queuenames where callstrategy = 4 and active = 1";

        try
        {
            VGglobal.global_log_to_file("admin",string.Format("Entering recalculate_queues_for_skillchange_user: userid {0}", userid), 191241, 4);
            using (SqlCommand cmd = new SqlCommand(sql, con))
            {
                VGglobal.global_log_to_file("admin", sql, 344, 4);
                // Queue ids are first collected into a dash-terminated string and the reader is
                // closed. The per-queue queries below run on the same connection, which cannot
                // take a second command while a reader is open.
                reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    do
                    {
                        if (!reader.IsDBNull(0))
                        {
                            if (queuenrs == string.Empty)
                            {
                                queuenrs = string.Format("{0}-", reader.GetInt32(0));
                            }
                            else
                            {
                                queuenrs += string.Format("{0}-", reader.GetInt32(0));
                            }
                        }

                    } while (reader.Read());
                }
                reader.Close();
            }

            // With no active queues of this strategy, nothing further runs.
            if (queuenrs != string.Empty)
            {
                int queues;
                int pos1 = 0;
                int pos2 = 0;
                int queueid = 0;
                int queueskills = 0;
                int userskills = 0;
                int skilllevelfactor = 0;
                string skilldescription = string.Empty;

                for (; ; )
                {
                    pos2 = queuenrs.IndexOf("-", pos1);
                    if (pos2 >= 0)
                    {
                        queueid = Convert.ToInt32(queuenrs.Substring(pos1, (pos2-pos1)));

                        // queues is the count of existing rows for this queue and user: 0 leads to
                        // an insert, anything more to an update or delete.
                        sql = string.Format("select count(*) from svg_ta_queuemembers where queuenameid = {0} and userid = {1}", queueid, userid);
                        VGglobal.global_log_to_file("admin", string.Format("counting queuemembers in recalculate_queues_for_skillchange_user: {0}", sql),191245,4);
                        using (SqlCommand cmd = new SqlCommand(sql, con))
                        {
                            queues = Convert.ToInt32(cmd.ExecuteScalar());
                        }

                        sql = string.Format("select count(*) from svg_ta_queueskills where queuenameid = {0}", queueid);
                        using (SqlCommand cmd = new SqlCommand(sql, con))
                        {
                            queueskills = Convert.ToInt32(cmd.ExecuteScalar());
                         }
                        // userskills counts the queue's skills the user holds, through the join on
                        // skillid. For example, a queue needing 3 skills and a user holding 2 of
                        // them gives 3 against 2, so the user's row is deleted.
                        sql = string.Format("select count(*) from svg_ta_queueskills inner join svg_ta_userskills on svg_ta_queueskills.skillid =  svg_ta_userskills.skillid where queuenameid = {0} and userid = {1}", queueid, userid);
                        using (SqlCommand cmd = new SqlCommand(sql, con))
                        {
                            userskills = Convert.ToInt32(cmd.ExecuteScalar());
                        }

                        VGglobal.global_log_to_file("admin",string.Format("recalculate_queues_for_skillchange_user: {0} queueskills {1} userskills {2}",
                            userid, queueskills, userskills), 191244, 4);
                        // A queue with no skills gives 0 equal to 0, so every user qualifies, with
                        // level 0 and an empty description.
                        if (userskills == queueskills)
                        {
                            skilllevelfactor = 0;
                            skilldescription = queueskills > 0 ? get_skilldescription(con, userid, queueid, queueskills, ref skilllevelfactor) : string.Empty;

                            if (queues == 0)
                            {
                                // New rows get fixed values for the other columns; only skilllevel
                                // and skilldescription come from the skill data.
                                sql =
                                    "insert svg_ta_queuemembers ([queuenameid],[userid],[mode],[waitingnrcrit], [waitingtimecrit], [notifytimecrit], [dashboard],[missedcalls],[priority],[visualpriority],[skilllevel],[skilldescription])";
                                sql +=
                                    string.Format(
                                        "VALUES ('{0}','{1}','100','1','2','30','1', '1','5', '5','{2}',@skilldescription)",
                                        queueid, userid, skilllevelfactor);
                                VGglobal.global_log_to_file("admin", string.Format("Recalculate_queues_for_skillchange_user: {0}", sql),191242,4);

                            }
                            else
                            {
                                // An existing row keeps its other settings; only the skill level
                                // and description are refreshed.
                                sql =
                                        string.Format( "update svg_ta_queuemembers set skilllevel = '{2}' , skilldescription = @skilldescription   where queuenameid = {0} and userid = {1}",
                                       queueid, userid, skilllevelfactor);
                                VGglobal.global_log_to_file("admin", string.Format("Recalculate_queues_for_skillchange_user: {0}", sql), 191243, 4);
                            }

                            using (SqlCommand cmd = new SqlCommand(sql, con))
                            {
                                // The description is passed as a parameter, and an empty one is
                                // stored as NULL rather than as an empty string.
                                cmd.Parameters.AddWithValue("@skilldescription", skilldescription.Length == 0 ? (object)DBNull.Value : skilldescription);
                                cmd.ExecuteScalar();
                            }
                        }
                        else
                        {
                            if (queues > 0)
                            {
                                sql =
                                    string.Format(
                                        "delete from svg_ta_queuemembers where queuenameid = {0} and userid = {1}", queueid, userid);
                                VGglobal.global_log_to_file("admin", string.Format("Recalculate_queues_for_skillchange_user: {0}", sql), 191240, 4);
                                using (SqlCommand cmd = new SqlCommand(sql, con))
                                {
                                    cmd.ExecuteScalar();
                                }
                            }
                        }
                        // Step past the dash to the next queue id; the loop ends when no dash
                        // remains.
                        pos1 = pos2 + 1;
                    }
                    else
                    {
                        break;
                    }
                }
            }

        }

        catch (Exception ex)
        {
            // Rows already written for earlier queues stay. The second line logs sql as it was
            // last assigned, which identifies the statement being built or run when the error
            // occurred.
            VGglobal.global_log_to_file("admin",string.Format("Error in recalculate_queues_for_skillchange_user: {0}", ex.Message), 191237, 0);
            VGglobal.global_log_to_file("admin",string.Format("Error in recalculate_queues_for_skillchange_user execute: {0}", sql), 191238, 0);
        }

    }
    /// <summary>
    /// Page method that forwards its arguments to VGglobal.check_groupmembers_VisualGroups_Status,
    /// with "admin", false and 0 as the leading arguments. It returns "Method executed" whether or
    /// not that call threw; failures appear only in the log.
    /// </summary>
    [WebMethod]

    public static string wallboardtrace(int queuenameid, int callstrategy, int ignore_away ,int userid)
    {
        string r = "Method executed";

        try
        {
            VGglobal.global_log_to_file("admin",  string.Format("Page Method walltrace."),191238, 3);
            VGglobal.check_groupmembers_VisualGroups_Status("admin", false, 0, queuenameid, callstrategy, ignore_away, userid);
            VGglobal.global_log_to_file("admin",string.Format("Finish Page Method walltrace."), 191239, 3);
        }
        catch (Exception ex)
        {
            VGglobal.global_log_to_file("admin",string.Format("Error in Page Method walltrace: {0}", ex.Message), 191240, 0);
        }
        return r;
    }
    /// <summary>
    /// Writes the three supervisor settings into the svg_ta_users row for curuserid. A userid
    /// without a row updates nothing and raises no error. Errors are only logged, so the
    /// "0:{curuserid}:{text 100}" reply is the same in every case.
    /// </summary>
    [WebMethod]
    public static string savesupervisorinfo(int curuserid, int supervisor_refreshseconds, int supervisor_allqueues, int supervisor_allusers)
    {
        string sql = String.Empty;
        VGglobal.global_log_to_file("admin", string.Format("Saving supervirosinfo for {0}: supervisor_refreshseconds {1}, supervisor_allqueues {2}, supervisor_allusers {3}",
                      curuserid, supervisor_refreshseconds, supervisor_allqueues, supervisor_allusers), 888, 4);
        try
        {
            string generalConnectionString = VGglobal.get_registry_generalconnectionstring("admin");
            // The connection is opened for this call alone and closed by the using block.
            using (SqlConnection conn = new SqlConnection(generalConnectionString))
            {
                conn.Open();
                sql = string.Format("update dbo.svg_ta_users set supervisor_refreshseconds = {1}, supervisor_allqueues = {2}, supervisor_allusers = {3} where userid = {0}",
                    curuserid, supervisor_refreshseconds, supervisor_allqueues, supervisor_allusers);
                using (SqlCommand cmd = new SqlCommand(sql, conn))
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();
                }
            }
        }
        catch (Exception ex)
        {
            string procesinfo = string.Format("Error in setting   supervisor_refreshseconds to {2}, supervisor_allqueues to {3}, supervisor_allusers to {4} (user nr {1}) on  CDS  error {0}",
                  ex.Message, curuserid, supervisor_refreshseconds, supervisor_allqueues, supervisor_allusers);
            VGglobal.global_log_to_file("admin", procesinfo, 11041, 0);
        }

        return string.Format("0:{0}:{1}", curuserid, get_tekst_static(100));
    }

    /// <summary>
    /// Decides whether testurl serves the wallboard. The result is true only when a GET returns 200
    /// with a body longer than 10 characters that contains one of two marker texts; every failure,
    /// timeout or other status leaves it false.
    /// </summary>
    public bool is_wallboard_available_on_this_port(string testurl)
    {
        bool wallboard_is_available = false;

        VGlogging.global_log_to_file("admin", string.Format("is_wallboard_available_on_this_port:  {0}", testurl), 3333, 4);


        string dummy;
        try
        {
            // For a scheme other than http or https, WebRequest.Create returns a different request
            // type, so the as-cast gives null and the next line throws into the outer catch. An
            // unparsable URL also ends there.
            HttpWebRequest request = WebRequest.Create(testurl) as HttpWebRequest;
            // The wallboard runs with its own certificate, accepted for this request only
            request.ServerCertificateValidationCallback = delegate(object sender1, System.Security.Cryptography.X509Certificates.X509Certificate certificate,System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors) { return true; };
            request.Method = "GET";
            // Timeout is in milliseconds, so an unresponsive host is given up after 8 seconds.
            request.Timeout = 8000;
            try
            {
              // GetResponse throws for error status codes and timeouts, which the inner catch
              // logs; the OK check below therefore only filters the remaining non-error codes.
              using (  HttpWebResponse response = request.GetResponse() as HttpWebResponse)
              {
               using (   StreamReader sr = new StreamReader(response.GetResponseStream()))
               {
                dummy = sr.ReadToEnd();
                sr.Close();
                VGglobal.global_log_to_file("admin ", string.Format("after closinhg stream, len = {0}, testurl = {1}", dummy.Length, testurl), 8890, 4);
                if (dummy.Length > 10)
                {
                    // At most the first 256 characters of the body are logged.
                    VGglobal.global_log_to_file("admin ", string.Format("Result = {0}, http Response = {1}", dummy.Substring(0, Math.Min(256, dummy.Length)), response.StatusCode), 8891, 4);
                }

                if (response.StatusCode == HttpStatusCode.OK && dummy.Length > 10)
                {
                    // Either marker is enough; the search is a plain case-sensitive substring
                    // search of the whole body.
                    if (dummy.IndexOf("Swyx VisualGroups") >= 0 || dummy.IndexOf("VisualGroups Supervisor") >= 0)
                    {
                        wallboard_is_available = true;
                    }
                }
               }
              }
                VGglobal.global_log_to_file("admin ", string.Format("Checkurl {0}, wallboard available = {1}", testurl, wallboard_is_available), 8891, 4);

            }
            catch (Exception ex1)
            {
                VGglobal.global_log_to_file("admin", string.Format("Error catch checking wallboard url = {0} is {1}",testurl, ex1.Message), 8893, 0);
            }
        }
        catch (Exception ex)
        {
            VGglobal.global_log_to_file("admin", string.Format("Error catch checking wallboard url =  is {0} error is {1}",testurl, ex.Message), 8894, 0);
        }
        return wallboard_is_available;
    }
    /// <summary>
    /// Adds a heading from text 635 and an explanation from text 636 to pan0, followed by the
    /// double list panel that create_doublepanel builds with addusermode and -1. The label IDs are
    /// fixed, so they must stay unique within the panel's naming container; this means one call per
    /// page build.
    /// </summary>
    private void add_supervisors_from_vg(Panel pan0, int addusermode)
    {
        Label laba = new Label();
        laba.Text = string.Format("<h1>{0}</h1>", get_tekst(635));
        laba.ID = "lab241";
        pan0.Controls.Add(laba);
        add_breaks(pan0, 2);
        Label labb = new Label();
        labb.Text = get_tekst(636);
        labb.ID = "lab2411";
        pan0.Controls.Add(labb);
        add_breaks(pan0, 1);
        add_breaks(pan0, 2);
        // add listboxes
        create_doublepanel(pan0, addusermode, -1);

    }

    /// <summary>
    /// Returns the description and sets skilllevelfactor through the ref. Example with queueskills
    /// 3 and rows at sequence 1, 2, 3 with levels 2, 1, 3: (2-1)*16 + (1-1)*4 + (3-1)*1 = 18. The
    /// description is "A 2, B 1, C 3" for skills named A, B and C.
    /// </summary>
    public static string get_skilldescription(SqlConnection con, int userid, int queueid, int queueskills, ref int skilllevelfactor)
    {
        // the user's levels in the queue's skills (in the queue's skill sequence): skilllevel = sum((level - 1) * 4^(queueskills - sequence))
        // as update_skilllevel computes it, and the description "skill level, skill level, ..."
        string skilldescription = string.Empty;
        string sql = string.Format("select svg_ta_skills.name, svg_ta_userskills.skilllevel, svg_ta_queueskills.sequence from svg_ta_queueskills inner join svg_ta_userskills on svg_ta_queueskills.skillid = svg_ta_userskills.skillid inner join svg_ta_skills on svg_ta_skills.skillid = svg_ta_queueskills.skillid where svg_ta_queueskills.queuenameid = {0} and svg_ta_userskills.userid = {1} order by svg_ta_queueskills.sequence", queueid, userid);
        // The ref value is reset first, so a failing query leaves either 0 or the sum of the rows
        // read before the error, alongside the partial description.
        skilllevelfactor = 0;
        try
        {
            VGglobal.global_log_to_file("admin", sql, 191246, 4);
            using (SqlCommand cmd = new SqlCommand(sql, con))
            {
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // A NULL level counts as 1 and adds nothing, and a NULL sequence counts as
                        // queueskills, giving weight 4^0 = 1. A sequence above queueskills gives a
                        // fractional power that the int cast turns into 0.
                        int level = reader.IsDBNull(1) ? 1 : reader.GetInt32(1);
                        int sequence = reader.IsDBNull(2) ? queueskills : reader.GetInt32(2);
                        skilllevelfactor += (level - 1) * (int)Math.Pow(4, queueskills - sequence);
                        if (skilldescription.Length > 0) skilldescription += ", ";
                        // Names go through HtmlDecode so that entity text such as &amp; ends up as
                        // the plain character in the description.
                        skilldescription += string.Format("{0} {1}", HttpUtility.HtmlDecode(reader.IsDBNull(0) ? string.Empty : reader.GetString(0)), level);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            VGglobal.global_log_to_file("admin", string.Format("Error in get_skilldescription: {0}", ex.Message), 191247, 0);
        }
        // The description is cut to 255 characters, which can end it in the middle of a name.
        return skilldescription.Length > 255 ? skilldescription.Substring(0, 255) : skilldescription;
    }
}
