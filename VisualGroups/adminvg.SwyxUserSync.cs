/*
 * Copies SwyxWare users, groups and group memberships from the Swyx admin web service into local
 * SQL tables, and fills page drop-down lists from database tables. get_users_and_groups_for_queue
 * does the sync in one pass on one connection. It empties the three svg_ta_swyx* tables, reloads
 * users, cascades removals for VisualGroups users whose Swyx account is gone, purges
 * long-deactivated users, reloads groups and members, and then walks the active queue names.
 * fill_drop_with_groups reads the group table filled by that sync. Every method catches exceptions
 * and logs them instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using System.Security.Cryptography;
using System.Net.Mail;
using SWConfigDataClientLib;





using System.Data.SqlClient;
using SWConfigDataClientLib.Proxies;
using SWConfigDataClientLib.Proxies.Groups;
using SWConfigDataClientLib.Proxies.Admin;




using Microsoft.Win32;


public partial class adminvg : System.Web.UI.Page
{

    /// <summary>
    /// Logs in to the Swyx web service with NT authentication, using the username and password kept
    /// in Session. The statements run one after another without a transaction. An exception stops
    /// the remaining steps, is logged with the last SQL text by the outer catch, and can leave the
    /// mirror tables partly filled. licenseuserid names the Swyx user whose name is written to the
    /// 'swyxusername' global setting.
    /// </summary>
    private void get_users_and_groups_for_queue(int licenseuserid)
    {
        string connstring;
        SqlConnection cn;
        SqlDataReader dr;
        // Declared outside the try so the outer catch can log whichever statement was being
        // prepared when the failure happened.
        string executestring = string.Empty;
        bool errortest;
        string qname;
        int userid;
        string qname2;

        try
        {


            // The connection string is read from the registry through VGglobal. The same open
            // connection serves every statement below.
            connstring = VGglobal.get_registry_generalconnectionstring("admin");

            using (cn = new SqlConnection(connstring))
            {
                cn.Open();

                using (SWConfigDataClientLib.LibManager lm = new SWConfigDataClientLib.LibManager())
                {
                    lm.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.NT;
                    lm.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
                    // Convert.ToString turns a missing session value into an empty string rather
                    // than null.
                    lm.Username = Convert.ToString(Session["username"]);
                    lm.Password = Convert.ToString(Session["password"]);

                    SWConfigDataClientLib.Proxies.Admin.AdminFacade adminfacade = lm.GetAdminFacade();

                    UserDeviceSmallMap devicemap;

                    UserAdminView1PrimaryCollection users = adminfacade.GetUserAdminView1(false, out devicemap);

                    // The three mirror tables are rebuilt from scratch on each call. Members are
                    // cleared first, then groups, then users; the inserts below assume the tables
                    // start empty.
                    executestring = "delete from svg_ta_swyxgroupmembers";
                    using (SqlCommand cmd = new SqlCommand(executestring, cn))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }

                    executestring = "delete from svg_ta_swyxgroups";
                    using (SqlCommand cmd = new SqlCommand(executestring, cn))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }

                    executestring = "delete from svg_ta_swyxusers";
                    using (SqlCommand cmd = new SqlCommand(executestring, cn))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }


                    foreach (UserAdminView1Entry userentry in users)
                    {

                        // Every user returned by the service is logged, including the ones the
                        // filter below skips.
                        VGglobal.global_log_to_file("admin", string.Format("User {0}, userid = {1} locked = {2} comment = {3} email = {4} internalnumbers {5} public numbers {6}", userentry.Name, userentry.UserID, userentry.Locked, userentry.Comment, userentry.UserEmailAddress, userentry.InternalNumbers , userentry.PublicNumbers), 662233, 4);

                        // Keeps a user only if the lock flag is null or false and the name matches
                        // none of the listed service accounts. The match ignores case, so "fax" is
                        // excluded like "Fax". Skipped users never reach svg_ta_swyxusers, so the
                        // later steps treat their VisualGroups rows as removed.
                        if (((userentry.IsLockedNull) || (userentry.Locked == false))
                            && (String.Compare(userentry.Name, "MobileExtensionManager", true) != 0)
                            && (String.Compare(userentry.Name, "CTI+", true) != 0)
                            && (String.Compare(userentry.Name, "Conference", true) != 0)
                            && (String.Compare(userentry.Name, "Fax", true) != 0)
                            && (String.Compare(userentry.Name, "Operator", true) != 0)
                            && (String.Compare(userentry.Name, "VisualGroups Service", true) != 0)
                            && (String.Compare(userentry.Name, "VG_License_user", true) != 0)
                            && (String.Compare(userentry.Name, "VG_Login_user", true) != 0)
                            && (String.Compare(userentry.Name, "VG_Status_user", true) != 0))
                        {
                            executestring = "insert into svg_ta_swyxusers (swyxuserid, swyxusername) values (@swyxuserid, @swyxusername)";
                            using (SqlCommand cmd = new SqlCommand(executestring, cn))
                            {
                                cmd.CommandType = System.Data.CommandType.Text;
                                cmd.Parameters.AddWithValue("@swyxuserid", userentry.UserID);
                                cmd.Parameters.AddWithValue("@swyxusername", userentry.Name);
                                cmd.ExecuteNonQuery();
                            }

                            VGglobal.global_log_to_file("admin", string.Format("This user {0} {1} in list", userentry.Name , userentry.UserID), 77, 4);

                            // The global setting changes only when the license user passes the
                            // filter above; otherwise it keeps its previous value.
                            if (userentry.UserID == licenseuserid)
                            { // we found the licenseuserid, make it available in globalsettings table
                                // Wrapped in its own try so a failed settings update is logged and
                                // the rest of the user loop continues.
                                try
                                {
                                    executestring = "update svg_ta_globalsettings set settingvalue = @settingvalue where settingname = 'swyxusername'";
                                    using (SqlCommand cmd = new SqlCommand(executestring, cn))
                                    {
                                        cmd.CommandType = System.Data.CommandType.Text;
                                        cmd.Parameters.AddWithValue("@settingvalue", userentry.Name);
                                        cmd.ExecuteNonQuery();
                                    }

                                }
                                catch (Exception lex)
                                {
                                    VGglobal.global_log_to_file("admin", string.Format("Error updating VG_licenseusername {0}", lex.Message), 239, 0);
                                }
                            }

                            try
                            {
                                // Refreshes contact details only on existing svg_ta_users rows
                                // with this swyxuserid; a Swyx user without such a row affects
                                // zero rows. Null fields are sent as DBNull because a parameter
                                // whose value is plain null is not sent to the server.
                                executestring = "update svg_ta_users set Comment=@comment , UserEmailAddress=@useremailaddress , PublicNumbers=@publicnumbers , InternalNumbers=@internalnumbers where swyxuserid = @swyxuserid";
                                using (SqlCommand cmd = new SqlCommand(executestring, cn))
                                {
                                    cmd.CommandType = System.Data.CommandType.Text;
                                    cmd.Parameters.AddWithValue("@comment", userentry.IsCommentNull ? (object)DBNull.Value : userentry.Comment);
                                    cmd.Parameters.AddWithValue("@useremailaddress", userentry.IsUserEmailAddressNull ? (object)DBNull.Value : userentry.UserEmailAddress);
                                    cmd.Parameters.AddWithValue("@publicnumbers", userentry.IsPublicNumbersNull ? (object)DBNull.Value : userentry.PublicNumbers);
                                    cmd.Parameters.AddWithValue("@internalnumbers", userentry.IsInternalNumbersNull ? (object)DBNull.Value : userentry.InternalNumbers);
                                    cmd.Parameters.AddWithValue("@swyxuserid", userentry.UserID);
                                    cmd.ExecuteNonQuery();
                                }
                            }
                            catch (Exception lex)
                            {
                                VGglobal.global_log_to_file("admin", string.Format("Error updating userinfo {0} with query {1}", lex.Message,executestring), 239, 0);
                            }
                        }

                    }

                    VGglobal.global_log_to_file("admin", "going to remove queue users", 7776, 4);

                    // Users tied to a queue name are taken out of the mirror after the loop. As a
                    // result, svg_ta_users rows with those swyxuserids count as missing in the
                    // statements that follow.
                    executestring = "delete from svg_ta_swyxusers where swyxuserid in (select swyxuserid from svg_ta_queuenames)";
                    using (SqlCommand cmd = new SqlCommand(executestring, cn))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                 
                    VGglobal.global_log_to_file("admin", "deactivate removed Swyxware users", 7776, 4);
                    // Each of the following subqueries left-joins svg_ta_users to the fresh
                    // mirror. A row with no match is a user whose Swyx account was filtered out or
                    // no longer exists, and this includes rows with a null swyxuserid. Waiting,
                    // membership, skill and wallboard rows for those users are deleted before the
                    // users are deactivated.
                    executestring = "delete from svg_ta_queuewaitingusers  where userid in (SELECT  [userid] FROM [svg_ta_users] left join [svg_ta_swyxusers] on [svg_ta_users] .swyxuserid = [svg_ta_swyxusers].swyxuserid where [svg_ta_swyxusers].swyxuserid is null)";
                    using (SqlCommand cmd = new SqlCommand(executestring, cn))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                    executestring = "delete from svg_ta_queuemembers  where userid in (SELECT  [userid] FROM [svg_ta_users] left join [svg_ta_swyxusers] on [svg_ta_users] .swyxuserid = [svg_ta_swyxusers].swyxuserid where [svg_ta_swyxusers].swyxuserid is null)";
                    using (SqlCommand cmd = new SqlCommand(executestring, cn))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }

                    VGglobal.global_log_to_file("admin", "remove users from skills", 7776, 4);
                    executestring = "delete from svg_ta_userskills  where userid in (SELECT  [userid] FROM [svg_ta_users] left join [svg_ta_swyxusers] on [svg_ta_users] .swyxuserid = [svg_ta_swyxusers].swyxuserid where [svg_ta_swyxusers].swyxuserid is null)";
                    using (SqlCommand cmd = new SqlCommand(executestring, cn))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }

                    VGglobal.global_log_to_file("admin", "remove users from wallboard", 7776, 4);
                    executestring = "delete from svg_ta_wallboardusers   where userid in (SELECT  [userid] FROM [svg_ta_users] left join [svg_ta_swyxusers] on [svg_ta_users] .swyxuserid = [svg_ta_swyxusers].swyxuserid where [svg_ta_swyxusers].swyxuserid is null)";
                    using (SqlCommand cmd = new SqlCommand(executestring, cn))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }

                    VGglobal.global_log_to_file("admin", "deactivate removed Swyxware users", 7776, 4);
                    // Only rows still active are stamped, so deactivationdate keeps the time of
                    // the first deactivation across repeated syncs. The 65-day purge below counts
                    // from that time.
                    executestring = "update svg_ta_users set active = 0, deactivationdate = getdate()  where active = 1 and userid in (SELECT  [userid] FROM [svg_ta_users] left join [svg_ta_swyxusers] on [svg_ta_users] .swyxuserid = [svg_ta_swyxusers].swyxuserid where [svg_ta_swyxusers].swyxuserid is null)";
                    using (SqlCommand cmd = new SqlCommand(executestring, cn))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }

                    VGglobal.global_log_to_file("admin", "remove users from wallboard", 7776, 4);
                    executestring = "delete from svg_ta_wallboardusers   where userid in (SELECT  [userid] FROM [svg_ta_users] left join [svg_ta_swyxusers] on [svg_ta_users] .swyxuserid = [svg_ta_swyxusers].swyxuserid where [svg_ta_swyxusers].swyxuserid is null)";
                    using (SqlCommand cmd = new SqlCommand(executestring, cn))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }

                    VGglobal.global_log_to_file("admin", "remove users from svg_ta_usercalldaysummaries", 7776, 4);
                    // Call summaries go first because their userids are found through
                    // svg_ta_users, and the next statement deletes those rows. Example: a user
                    // deactivated on day 1 is purged by the first sync after day 66. A null
                    // deactivationdate makes dateadd return null, so the comparison is never true
                    // and that row is never purged.
                    executestring = "delete from svg_ta_usercalldaysummaries   where userid in (SELECT  [userid] from svg_ta_users where (active = 0 or active is null) and dateadd(day, 65, deactivationdate) < getdate())";
                    using (SqlCommand cmd = new SqlCommand(executestring, cn))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }

                    executestring = "delete from svg_ta_users where (active = 0 or active is null) and dateadd(day, 65, deactivationdate) < getdate()";
                    using (SqlCommand cmd = new SqlCommand(executestring, cn))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }

                    VGglobal.global_log_to_file("admin", "getting swyxgroups", 7776, 4);
                    // sync swyx groups into VG
                    SWConfigDataClientLib.Proxies.Admin.GroupAdminView1PrimaryCollection groups = adminfacade.GetGroupAdminView1();

                    foreach (GroupAdminView1Entry groupentry in groups)
                    {
                        executestring = "insert into svg_ta_swyxgroups (swyxgroupid, swyxgroupname) values (@swyxgroupid, @swyxgroupname)";
                        using (SqlCommand cmd = new SqlCommand(executestring, cn))
                        {
                            cmd.CommandType = System.Data.CommandType.Text;
                            cmd.Parameters.AddWithValue("@swyxgroupid", groupentry.GroupID);
                            cmd.Parameters.AddWithValue("@swyxgroupname", groupentry.Name);
                            cmd.ExecuteNonQuery();
                        }
                        VGglobal.global_log_to_file("admin", string.Format("swyxgroup {0}, swyxgroupdid = {1} internalname = {2}", groupentry.Name, groupentry.GroupID, groupentry.InternalName), 42233, 4);

                        // sync swyx group members
                        GroupEnum ge = lm.GetGroupEnum();

                        // PrimaryCollection[0] needs the filter to return a row. If it returns
                        // none, the index throws, the outer catch logs it, and the remaining
                        // groups and all later steps are skipped.
                        ge.ExecuteIDFilter(groupentry.GroupID);

                        foreach(MembershipEntry member in ge.PrimaryCollection[0].MembershipEntryCollection)
                        {
                            VGglobal.global_log_to_file("admin", string.Format("group {0}, user = {1} ", groupentry.Name, member.UserID), 52233, 4);
                            // Members are inserted as returned by the service, without checking
                            // them against svg_ta_swyxusers. Locked and service accounts can
                            // therefore appear in svg_ta_swyxgroupmembers.
                            executestring = string.Format("insert into svg_ta_swyxgroupmembers (swyxgroupid, swyxuserid) values ('{0}', '{1}')", groupentry.GroupID, member.UserID) ;
                            using (SqlCommand cmd = new SqlCommand(executestring, cn))
                            {
                                cmd.CommandType = System.Data.CommandType.Text;
                                cmd.ExecuteNonQuery();
                            }
                        }
                    }

                    VGglobal.global_log_to_file("admin", "going to sync swyxusernames", 7776, 4);
                    // Overwrites each VisualGroups user's name with the Swyx name for the same
                    // swyxuserid. Rows with no mirror match keep their name.
                    executestring = @"update ag set ag.name = sw.swyxusername from dbo.svg_ta_users ag inner join dbo.svg_ta_swyxusers sw on ag.swyxuserid = sw.swyxuserid  ";
                    using (SqlCommand cmd = new SqlCommand(executestring, cn))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }

                    VGglobal.global_log_to_file("admin", "Going to sync queuenames from VG to CDS", 7777, 4);

                    // Only active queues are read. A row with a null name or null user id is
                    // logged and skipped. Each other row is passed with the open LibManager to
                    // swyx_currentqueueuser_newname_static.
                    executestring = "select queuename , swyxuserid from svg_ta_queuenames where active = 1";

                    using (SqlCommand cmd = new SqlCommand(executestring, cn))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        dr = cmd.ExecuteReader();
                        // The first Read followed by do/while visits every row once, the same as a
                        // plain while loop over Read.
                        if (dr.Read())
                        {
                            do
                            {
                                errortest = true;

                                if (!dr.IsDBNull(0))
                                { qname = dr.GetString(0); }
                                else
                                {
                                    errortest  = false;
                                    qname = String.Empty;
                                };
                                if (!dr.IsDBNull(1))
                                { userid = dr.GetInt32(1); }
                                else
                                {
                                    errortest = false;
                                    userid = -1;
                                };

                                if (errortest)
                                {
                                    qname2 = string.Empty;
                                    swyx_currentqueueuser_newname_static(lm, qname, ref qname2, userid);
                                }
                                else
                                {
                                    VGglobal.global_log_to_file("admin", "Incorrect record in queuenames", 556, 0);
                                }
                            }
                            while (dr.Read());
                        }
                        // Closed before the command is disposed, because the connection cannot
                        // open another reader while this one is open.
                        dr.Close();
                    }

                
                    VGglobal.global_log_to_file("admin", "Going to sync queuenames from VG to CDS, done", 7777, 4);
                }
            }
        }
        catch (Exception ex)
        {
            VGglobal.global_log_to_file("admin", string.Format("Error in loading users and groups from Swyx master {0}, executestring = {1}", ex.Message, executestring), 118,0 );
        }
    }


    /// <summary>
    /// Reads installationpath under HKLM\SOFTWARE\Swyx\VisualGroups, defaulting to an empty string
    /// when the value is absent. If the key itself is missing, OpenSubKey returns null and GetValue
    /// throws. The catch logs this and the method returns the empty string.
    /// </summary>
    private string get_registry_installationpath()
    {
        string errorstring;
        string result = string.Empty;

        try
        {
            RegistryKey local = Registry.LocalMachine;
            RegistryKey key = local.OpenSubKey(@"SOFTWARE\Swyx\VisualGroups", RegistryKeyPermissionCheck.ReadSubTree);
            object test = key.GetValue("installationpath", string.Empty);
            result = test.ToString();
            key.Close();
            local.Close();
        }
        catch (Exception ex)
        {
            errorstring = String.Format("Error in getting registryvalue installationpath error {0}", ex.Message);
            VGglobal.global_log_to_file("admin", errorstring, 1039, 0);
        }

        return result;
    }

    /// <summary>
    /// Appends to the list's existing items. First comes a placeholder with value "-1" and text
    /// from get_tekst(34), then one item per mirrored Swyx group, ordered by group id. Rows with a
    /// null id or name are skipped. On error, the items added so far stay in the list.
    /// </summary>
    private void fill_drop_with_groups(DropDownList dropgroup)
    {
        VGglobal.global_log_to_file("admin", "fill_drop_with_groups", 587, 4);

        try
        {
            string connstring;
            SqlConnection cn;
            SqlDataReader dr;
            string executestring;
            ListItem item = new ListItem();

            item.Value = "-1";
            dropgroup.Width = 150;
            item.Text = get_tekst(34);
            dropgroup.Items.Add(item);

            connstring = VGglobal.get_registry_generalconnectionstring("admin");

            using (cn = new SqlConnection(connstring))
            {
                cn.Open();

                executestring = string.Format("select dbo.svg_ta_swyxgroups.swyxgroupid, dbo.svg_ta_swyxgroups.swyxgroupname from svg_ta_swyxgroups order by swyxgroupid");

                using (SqlCommand cmd = new SqlCommand(executestring, cn))
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    dr = cmd.ExecuteReader();
                    if (dr.Read())
                    {
                        do
                        {

                            if ((!dr.IsDBNull(0)) && (!dr.IsDBNull(1)))
                            {
                                item = new ListItem();
                                item.Value = Convert.ToString(dr.GetInt32(0));
                                item.Text = dr.GetString(1);
                                dropgroup.Items.Add(item);
                            }
                        }
                        while (dr.Read());
                    }
                    dr.Close();
                }
            }

        }
        catch (Exception ex)
        {
            string errorstring = String.Format("Error in fill_drop_with_groups  error {0}", ex.Message);
            VGglobal.global_log_to_file("admin", errorstring, 1041, 0);
        }


    }
    /// <summary>
    /// Adds every active queue to curdrop as "Queue id - name", marks one as selected, and returns
    /// that queue's id. The wanted id comes from hiddenrecordsubid; when that text is empty the
    /// first row is chosen instead. If the wanted id is not among the active queues, or the text is
    /// not a number, the method returns 0 and no item is selected.
    /// </summary>
    private int fill_drop_with_queues(DropDownList curdrop)
    {
        string connstring;
        SqlConnection cn;
        SqlDataReader dr;
        string executestring;
        int subqueueid = -1;
        int cnt = 1;
        int newsubqueueid = 0;


        VGglobal.global_log_to_file("admin", "fill_drop_with_queues", 587, 4);

        try
        {

            // Without a stored id, subqueueid stays -1, which the loop reads as "choose the first
            // queue".
            if (hiddenrecordsubid.Text.Length > 0)
            {
                subqueueid = Convert.ToInt32(hiddenrecordsubid.Text);
            }

            connstring = VGglobal.get_registry_generalconnectionstring("admin");

            using (cn = new SqlConnection(connstring))
            {
                cn.Open();

                executestring = string.Format("select dbo.svg_ta_queuenames.queuenameid, dbo.svg_ta_queuenames.queuename from svg_ta_queuenames where svg_ta_queuenames.active = 1 order by queuenameid");

                using (SqlCommand cmd = new SqlCommand(executestring, cn))
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    dr = cmd.ExecuteReader();
                    if (dr.Read())
                    {
                        do
                        {

                            if ((!dr.IsDBNull(0)) && (!dr.IsDBNull(1)))
                            {
                                int notloginqueueid = dr.GetInt32(0);
                                // Example: active queue ids 3 and 5. With hiddenrecordsubid empty,
                                // row 3 has cnt 1 and subqueueid -1, so 3 is selected and
                                // returned. With hiddenrecordsubid "5", row 3 fails both tests and
                                // row 5 matches, so 5 is returned. cnt also counts null rows, so a
                                // null first row means no default is chosen.
                                if  (((cnt == 1) && (subqueueid == -1)) || (notloginqueueid == subqueueid))
                                { 
                                    newsubqueueid = notloginqueueid;
                                }

                                ListItem item = new ListItem();
                                item.Value = Convert.ToString(dr.GetInt32(0));
                                item.Text = string.Format("Queue {0} - {1}", dr.GetInt32(0), dr.GetString(1));
                                // newsubqueueid is set before this line on the matching row, so
                                // only that item is marked. Earlier rows compared against the
                                // value at their own time, which was 0.
                                item.Selected = (notloginqueueid == newsubqueueid);
                                curdrop.Items.Add(item);
                            }
                            cnt = cnt + 1;

                        }
                        while (dr.Read());
                    }
                }
            }

        }
        catch (Exception ex)
        {
            string errorstring = String.Format("Error in fill_drop_with_queues  error {0}", ex.Message);
            VGglobal.global_log_to_file("admin", errorstring, 1041, 0);
        }
        return newsubqueueid;
    }

}
