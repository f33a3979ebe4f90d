/*
 * Keeps the admin page's database tables in step with administrator changes: it rebuilds queue
 * membership and a per-member skill score, writes wallboard threshold values, and stores the
 * default language chosen in a panel built at run time. Each database routine opens its own
 * connection from the registry connection string, runs plain SQL statements in a fixed order, and
 * logs failures instead of throwing them to the caller. License counts are read from session state
 * and, when they are absent or unreadable, fetched through VGglobal and cached back into the
 * session. A separate helper finds a user by name through the SWConfigDataClientLib admin facade
 * and deletes that entry. create_admin_language and Language_Save are tied together only by the
 * control ID "deflan" and the save button's Click handler.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;


public partial class adminvg : System.Web.UI.Page
{

     /// <summary>
     /// Recomputes membership and skilllevel either for one queue or for one user across all
     /// queues. A positive queuenameid takes precedence and userid is then ignored; when both are
     /// zero or negative nothing is changed. Any database error is logged and swallowed, so the
     /// client gets no result either way.
     /// </summary>
     [WebMethod]
    public static void update_skilllevel(int queuenameid, int userid)
    {
        try
        {
            VGglobal.global_log_to_file("admin", String.Format("update_skillevel queuenameid {0} userid {1}", queuenameid,
               userid), 19223, (Int64)VGglobal.log_level.DETAILED);

            int calls_strategy = 0;
            string strsql = string.Empty;
            int skillcounttotal = 0;

            string generalconnectionstring = VGglobal.get_registry_generalconnectionstring("admin");
            SqlConnection cn = new SqlConnection(generalconnectionstring);
            using (cn)
            {
                cn.Open();

                // Queue branch: every member row of this one queue is rebuilt according to the
                // queue's call strategy and skill list.
                if (queuenameid > 0)
                {
                    calls_strategy = 0;
                    strsql = String.Format("select callstrategy from svg_ta_queuenames where queuenameid = {0} ",
                        queuenameid);
                    using (SqlCommand cmd = new SqlCommand(strsql, cn))
                    {
                        cmd.CommandType = CommandType.Text;
                        // If no queue row matches, ExecuteScalar returns null and the unboxing
                        // cast throws, which ends in the catch block below and is only logged.
                        calls_strategy = (int)cmd.ExecuteScalar();
                    }
                    VGglobal.global_log_to_file("admin", String.Format("Call strategy {0} for queuenameid {1} ", calls_strategy,
                     queuenameid), 7329, (Int64)VGglobal.log_level.DETAILED);

                    // Queues with a call strategy below 4 get no skill scoring: each member is
                    // marked with skilllevel -1 and membership is left as it is.
                    if (calls_strategy < 4)
                    {
                        strsql = String.Format("update svg_ta_queuemembers set skilllevel = -1 where queuenameid = {0} ",
                           queuenameid);
                        using (SqlCommand cmd = new SqlCommand(strsql, cn))
                        {
                            cmd.CommandType = CommandType.Text;
                            cmd.ExecuteNonQuery();
                        }
                    }
                    else
                    {
                        skillcounttotal = 0;
                        strsql = String.Format("select count(*) from svg_ta_queueskills where queuenameid = {0} ",
                            queuenameid);
                        using (SqlCommand cmd = new SqlCommand(strsql, cn))
                        {
                            cmd.CommandType = CommandType.Text;
                            // The number of skills the queue requires drives the choice below and
                            // is the target count in the membership tests.
                            skillcounttotal = (int)cmd.ExecuteScalar();
                        }

                        // A queue with strategy 4 or higher but no required skills accepts every
                        // active user, and every member scores 0 because there is nothing to
                        // weight.
                        if (skillcounttotal == 0)
                        {
                            // The quoted literals are the default settings for a new member row.
                            // The NOT IN subquery keeps users who are already members from getting
                            // a second row, so running this again only adds users who became
                            // active since.
                            strsql = String.Format("insert into  svg_ta_queuemembers ([queuenameid],[userid],[mode],[waitingnrcrit],[waitingtimecrit],[notifynrcrit],[notifytimecrit],[dashboard],[missedcalls],[priority],[visualpriority], [skilllevel]) select '{0}', userid, '100' , '0' , '1', '2', '30', '1', '1', '5', '5', '0' from svg_ta_users  where active = 1 and  userid not in (select userid from svg_ta_queuemembers where queuenameid = {0}) ",
                                queuenameid);
                            VGglobal.global_log_to_file("admin", strsql, 11048,
                             (Int64)VGglobal.log_level.ERROR);
                            using (SqlCommand cmd = new SqlCommand(strsql, cn))
                            {
                                cmd.CommandType = CommandType.Text;
                                cmd.ExecuteNonQuery();
                            }

                            strsql = String.Format("update  svg_ta_queuemembers set skilllevel = 0 where queuenameid = {0}",
                                queuenameid);
                            VGglobal.global_log_to_file("admin", strsql, 11049,
                             (Int64)VGglobal.log_level.ERROR);
                            using (SqlCommand cmd = new SqlCommand(strsql, cn))
                            {
                                cmd.CommandType = CommandType.Text;
                                cmd.ExecuteNonQuery();
                            }

                        }
                        else
                        {
                            // Removes members whose count of held skills that match this queue
                            // differs from the queue's total, and members who have no skill rows
                            // at all. Example: the queue requires 3 skills and the user holds 2 of
                            // them, so the count is 2, which differs from 3, and the row is
                            // deleted.
                            strsql = String.Format("delete from svg_ta_queuemembers where  queuenameid = {0}  and (userid in (select userid from svg_ta_userskills where   ((select count(*) from svg_ta_userskills inner join svg_ta_queueskills on svg_ta_userskills.skillid = svg_ta_queueskills.skillid where svg_ta_userskills.userid = svg_ta_queuemembers.userid and  svg_ta_queueskills.queuenameid = {0}) <> {1})) or userid not in (select userid from svg_ta_userskills))",
                            queuenameid, skillcounttotal);
                            string debuginfo = String.Format("delete query: {0}", strsql);
                            VGglobal.global_log_to_file("admin", debuginfo, 11042,
                             (Int64)VGglobal.log_level.ERROR);
                            using (SqlCommand cmd = new SqlCommand(strsql, cn))
                            {
                                cmd.CommandType = CommandType.Text;
                                cmd.ExecuteNonQuery();
                            }

                            // Adds users who hold every required skill and are not yet members;
                            // unlike the zero-skill case, the active flag is not checked here.
                            // Together with the delete above, membership ends up as exactly the
                            // users whose matching count equals the total. Example: a user holding
                            // all 3 required skills has a count of 3, which equals 3, so the user
                            // is added.
                            strsql = String.Format("insert into svg_ta_queuemembers ([queuenameid],[userid],[mode],[waitingnrcrit],[waitingtimecrit],[notifynrcrit],[notifytimecrit],[dashboard],[missedcalls],[priority],[visualpriority], [skilllevel]) select '{0}', userid, '100' , '0' , '1', '2', '30', '1', '1', '5', '5', '0' from svg_ta_users where   ((select count(*) from svg_ta_userskills inner join svg_ta_queueskills on svg_ta_userskills.skillid = svg_ta_queueskills.skillid where svg_ta_userskills.userid = svg_ta_users.userid and svg_ta_queueskills.queuenameid = {0}) = {1}) and userid not in (select userid from svg_ta_queuemembers where queuenameid = {0})",
                               queuenameid, skillcounttotal);
                            debuginfo = String.Format("insert query: {0}", strsql);
                            VGglobal.global_log_to_file("admin", debuginfo, 11043,
                             (Int64)VGglobal.log_level.ERROR);
                            using (SqlCommand cmd = new SqlCommand(strsql, cn))
                            {
                                cmd.CommandType = CommandType.Text;
                                cmd.ExecuteNonQuery();
                            }

                            // Each member's score is the sum of (user level − 1) × 4^(total −
                            // sequence) over the queue's skills the member holds, so a skill with
                            // a lower sequence carries more weight. Example: two skills with
                            // sequences 1 and 2, and user levels 3 and 2, give (3−1)×4^1 +
                            // (2−1)×4^0 = 8 + 1 = 9. A member with no matching rows gets 0 through
                            // isnull.
                            strsql = String.Format("update svg_ta_queuemembers set skilllevel = (select isnull(sum((svg_ta_userskills.skilllevel -1) * power (4, {1} - svg_ta_queueskills.sequence)),0) from svg_ta_queueskills inner join svg_ta_userskills on svg_ta_queueskills.skillid = svg_ta_userskills.skillid where svg_ta_queueskills.queuenameid = svg_ta_queuemembers.queuenameid and svg_ta_userskills.userid =  svg_ta_queuemembers.userid) where svg_ta_queuemembers.queuenameid = {0}",
                                 queuenameid, skillcounttotal);
                            debuginfo = String.Format("update query: {0}", strsql);
                            VGglobal.global_log_to_file("admin", debuginfo, 11043,
                             (Int64)VGglobal.log_level.ERROR);
                            using (SqlCommand cmd = new SqlCommand(strsql, cn))
                            {
                                cmd.CommandType = CommandType.Text;
                                cmd.ExecuteNonQuery();
                            }

                        }

                    }


                }
                else
                {
                    // User branch: applies the same rules as the queue branch, but only to this
                    // user's rows, across every queue.
                    if (userid > 0)
                    {
                        // On every queue with a strategy below 4, this user's membership is kept
                        // and the score is set to -1.
                        strsql = String.Format("update svg_ta_queuemembers set skilllevel =-1 where userid = {0} and queuenameid in (select queuenameid from svg_ta_queuenames where callstrategy < 4)",
                             userid);

                        string debuginfo = String.Format("update query non skill based: {0}", strsql);
                        VGglobal.global_log_to_file("admin", debuginfo, 11043,
                         (Int64)VGglobal.log_level.ERROR);
                        using (SqlCommand cmd = new SqlCommand(strsql, cn))
                        {
                            cmd.CommandType = CommandType.Text;
                            cmd.ExecuteNonQuery();
                        }

                   

                        // Deletes the user from queues with strategy 4 or higher when the user's
                        // matching skill count differs from that queue's own skill count. The
                        // outer IN clause only matches when the user has at least one skill row,
                        // so a user with no skills is not removed here, unlike in the queue
                        // branch. A queue with no skills compares 0 with 0 and keeps the user.
                        strsql = String.Format("delete from svg_ta_queuemembers where  queuenameid in (select queuenameid from svg_ta_queuenames where callstrategy >= 4) and userid = {0}  and (userid in (select userid from svg_ta_userskills where   ((select count(*) from svg_ta_userskills inner join svg_ta_queueskills on svg_ta_userskills.skillid = svg_ta_queueskills.skillid where svg_ta_userskills.userid = svg_ta_queuemembers.userid and  svg_ta_queueskills.queuenameid = svg_ta_queuemembers.queuenameid) <> (select count(*) from svg_ta_queueskills where svg_ta_queueskills.queuenameid = svg_ta_queuemembers.queuenameid))))",
                        userid);
                        debuginfo = String.Format("delete query: {0}", strsql);
                        VGglobal.global_log_to_file("admin", debuginfo, 11042,
                         (Int64)VGglobal.log_level.ERROR);
                        using (SqlCommand cmd = new SqlCommand(strsql, cn))
                        {
                            cmd.CommandType = CommandType.Text;
                            cmd.ExecuteNonQuery();
                        }

                        // Adds the user to every queue with strategy 4 or higher that the user is
                        // not already in, when the user holds all of that queue's skills or the
                        // queue requires none. Example: a queue with zero skills always gets the
                        // user as a member.
                        strsql = String.Format("insert into svg_ta_queuemembers ([queuenameid],[userid],[mode],[waitingnrcrit],[waitingtimecrit],[notifynrcrit],[notifytimecrit],[dashboard],[missedcalls],[priority],[visualpriority], [skilllevel]) select queuenameid, '{0}', '100' , '0' , '1', '2', '30', '1', '1', '5', '5', '0' from svg_ta_queuenames where callstrategy >= 4 and (select count(*) from svg_ta_queuemembers where userid = {0} and queuenameid = svg_ta_queuenames.queuenameid) = 0 and (((select count(*) from svg_ta_userskills inner join svg_ta_queueskills on svg_ta_userskills.skillid = svg_ta_queueskills.skillid where svg_ta_userskills.userid = {0} and  svg_ta_queueskills.queuenameid = svg_ta_queuenames.queuenameid) = (select count(*) from svg_ta_queueskills where svg_ta_queueskills.queuenameid = svg_ta_queuenames.queuenameid))or (select count(*) from svg_ta_queueskills where svg_ta_queueskills.queuenameid = svg_ta_queuenames.queuenameid) = 0)",
                           userid);
                        debuginfo = String.Format("insert query: {0}", strsql);
                        VGglobal.global_log_to_file("admin", debuginfo, 11043,
                         (Int64)VGglobal.log_level.ERROR);
                        using (SqlCommand cmd = new SqlCommand(strsql, cn))
                        {
                            cmd.CommandType = CommandType.Text;
                            cmd.ExecuteNonQuery();
                        }

                        // Queues differ in skill count, so the derived table qc supplies each
                        // queue's own total in place of a single count. The weighting is the same
                        // as in the queue branch, and a queue with no skills yields no joined rows
                        // and a score of 0.
                        strsql = String.Format("update svg_ta_queuemembers set skilllevel = (select isnull(sum((svg_ta_userskills.skilllevel -1) * power (4, qc.cnt - svg_ta_queueskills.sequence)),0) from svg_ta_queueskills inner join svg_ta_userskills on svg_ta_queueskills.skillid = svg_ta_userskills.skillid inner join (select queuenameid, count(*) as cnt from svg_ta_queueskills group by queuenameid) qc on qc.queuenameid = svg_ta_queueskills.queuenameid where svg_ta_queueskills.queuenameid = svg_ta_queuemembers.queuenameid and svg_ta_userskills.userid =  svg_ta_queuemembers.userid) where svg_ta_queuemembers.userid = {0} and svg_ta_queuemembers.queuenameid in (select queuenameid from svg_ta_queuenames where callstrategy >= 4)",
                           userid);
                        debuginfo = String.Format("update query: {0}", strsql);
                        VGglobal.global_log_to_file("admin", debuginfo, 11043,
                         (Int64)VGglobal.log_level.ERROR);
                        using (SqlCommand cmd = new SqlCommand(strsql, cn))
                        {
                            cmd.CommandType = CommandType.Text;
                            cmd.ExecuteNonQuery();
                        }
                    }
              }
            }

        }//try
        catch (Exception ex)
        {
            // The message is built from the caught exception so the failing IDs appear in the log.
            // Nothing is returned to the client.
            string message = string.Format("Error in  update_skilllevel for queuenameid {0} and useridid {2} error: {1}", queuenameid, userid,
                ex.Message);
            VGglobal.global_log_to_file("admin", message, 11041,
             (Int64)VGglobal.log_level.ERROR);


        }
    }
        /// <summary>
        /// Writes six wallboard threshold values for a queue. With changeall equal to 1, every
        /// wallboard row of that queue is changed; otherwise only the row for this wallboard and
        /// queue is changed. Returns "0:&lt;wallboardid&gt;:&lt;text&gt;" on success and a string
        /// starting with "-1:" on failure.
        /// </summary>
        [WebMethod]
    public static string update_wallboard_subsettings(int wallboardid, int queuenameid, int waiting, int agentsbusy, int agav, int avwa, int sele, int missed, int changeall)
    {

        string returnstring = string.Empty;
        string strsql = string.Empty;
        // The original wallboard ID is kept for the return value and the error log.
        int wbid = wallboardid;
        try
        {
            VGglobal.global_log_to_file("admin", String.Format("12 update_wallboard_subsettings {0} {1} {2} {3} {4} {5} {6} {7} {8}",
             wallboardid, queuenameid, waiting, agentsbusy, agav, avwa, sele, missed, changeall), 19123,
              (Int64)VGglobal.log_level.DETAILED);

            
            string generalconnectionstring = VGglobal.get_registry_generalconnectionstring("admin");
            SqlConnection cn = new SqlConnection(generalconnectionstring);
            using (cn)
            {
                cn.Open();
  
              

                 
                if (changeall == 1)
                {
                 
                     // Each value is paired with a delimiter argument: -9999 is written between
                     // spaces as a bare number, and any other value is written in single quotes.
                     // Example: waiting = 5 gives [waiting_parameter]= '5' and waiting = -9999
                     // gives [waiting_parameter]=  -9999 . This form matches on queuenameid only,
                     // so it changes every wallboard that shows the queue.
                     strsql = String.Format("Update [dbo].[svg_ta_wallboardqueues] set [waiting_parameter]= {1}{0}{1} ,[agentsbusy_parameter]= {3}{2}{3} , [agentsavailable_parameter]= {5}{4}{5} , [avgwaitingtime_parameter] = {7}{6}{7} ,[servicelevel_parameter] = {9}{8}{9} ,[missed_parameter]= {11}{10}{11} where  queuenameid = {12}",
                    waiting, waiting == -9999 ? " " : "'", agentsbusy, agentsbusy == -9999 ? " " : "'", agav, agav == -9999 ? " " : "'", avwa, avwa == -9999 ? " " : "'", sele, sele == -9999 ? " " : "'",
                    missed, missed == -9999 ? " " : "'", queuenameid);
                }
                else
                {
                    
                      // Same value and delimiter pairs as above, but restricted to one wallboard
                      // through the extra wallboardid condition.
                      strsql = String.Format("Update [dbo].[svg_ta_wallboardqueues] set [waiting_parameter]= {1}{0}{1} ,[agentsbusy_parameter]= {3}{2}{3} , [agentsavailable_parameter]= {5}{4}{5} , [avgwaitingtime_parameter] = {7}{6}{7} ,[servicelevel_parameter] = {9}{8}{9} ,[missed_parameter]= {11}{10}{11} where wallboardid = {12} and queuenameid = {13}",
                     waiting, waiting == -9999 ? " " : "'", agentsbusy, agentsbusy == -9999 ? " " : "'", agav, agav == -9999 ? " " : "'", avwa, avwa == -9999 ? " " : "'", sele, sele == -9999 ? " " : "'",
                     missed, missed == -9999 ? " " : "'", wallboardid, queuenameid);
                }
                 VGglobal.global_log_to_file("admin", strsql, 953,
                       (Int64)VGglobal.log_level.DETAILED);
                  using (SqlCommand cmd = new SqlCommand(strsql, cn))
                  {
                      cmd.CommandType = CommandType.Text;
                      cmd.ExecuteNonQuery();
                  }
            }

            // The third field is the text returned by get_tekst_static(100), after the wallboard
            // ID.
            return  String.Format("0:{0}:{1}",wbid,get_tekst_static(100)) ;

        }//try
        catch (Exception ex)
        {
            string message = string.Format("Error in  update_wallboard_subsettings for wallboardid {0} and queuenameid {2} error: {1}", wbid, ex.Message, queuenameid);
            VGglobal.global_log_to_file("admin", message, 11041,
             (Int64)VGglobal.log_level.ERROR);

            // returnstring is never assigned, so the failure reply is just "-1:".
            return String.Format("-1:{0}", returnstring);
        }
    }

    /// <summary>
    /// Fills the ref arguments with license data, preferring the copy in session state. A missing
    /// session key throws on ToString and a non-numeric value throws in Convert, and either one
    /// sends the method to the VGglobal lookup. org is used only in the log line.
    /// </summary>
    protected void get_licenses_loc(int question, int userid, ref bool enhanced, ref int licensenumberenhanced, ref int licensenumberstandard, ref int licensesystem, ref int licensenumbersupervisor, int org)
    {
        bool bremovesession = false;
        try
        {
            VGglobal.global_log_to_file("admin", String.Format("get_licenses_loc called from {0}", org), 19042,
                  (Int64)VGglobal.log_level.DETAILED);

            //licenseenhanced 
            if (Session["licenseenhanced"].ToString() == "1")
            {
                // Only the exact string "1" counts as an enhanced license; any other stored value
                // gives false.
                enhanced = true;
            }
            else
            {
                enhanced = false;
            }
            licensenumberenhanced = Convert.ToInt32(Session["licensenumberenhanced"].ToString());
            licensenumberstandard = Convert.ToInt32(Session["licensenumberstandard"].ToString());
            licensenumbersupervisor = Convert.ToInt32(Session["licensenumbersupervisor"].ToString());
            licensesystem = Convert.ToInt32(Session["licensesystem"].ToString());
        }
        catch (Exception)
        {
            // A flag is set so that the fallback runs after the try block instead of inside the
            // catch.
            bremovesession = true;

        }

        if (bremovesession)
        {
            VGglobal.global_log_to_file("admin", "going to get VGglobal.get_licenses_glob", 29042,
                  (Int64)VGglobal.log_level.DETAILED);
            // The fallback receives the same ref variables, so its results become the caller's
            // outputs.
            VGglobal.get_licenses_glob("admin", question, userid, ref enhanced,
                ref licensenumberenhanced, ref licensenumberstandard, ref licensesystem, ref licensenumbersupervisor, 1005);

            // Values are cached only when at least one of the enhanced, standard or supervisor
            // counts is positive; licensesystem alone does not count. Example: if all three come
            // back 0, the session stays empty and the next call queries again.
            if (licensenumberenhanced > 0 || licensenumberstandard > 0 || licensenumbersupervisor > 0)
            {

                
                Session["licenseenhanced"] = enhanced ? "1" : "0";
                Session["licensenumberenhanced"] = Convert.ToString(licensenumberenhanced);
                Session["licensenumberstandard"] = Convert.ToString(licensenumberstandard);
                Session["licensenumbersupervisor"] = Convert.ToString(licensenumbersupervisor);
                Session["licensesystem"] = Convert.ToString(licensesystem);

            }
        }
    }
      /// <summary>
      /// Looks up a user by name in the configuration service and deletes the matching entry.
      /// Returns true both after a deletion and when no name matched, and returns false only when
      /// an exception occurs.
      /// </summary>
      private static bool delete_user_from_swyx(SWConfigDataClientLib.LibManager libManager, string curswyxusername )
    {
        int errorstep = 5;
        int swyex_userid = -1;
        string resultmsg = String.Format(" delete_defaultlicense_user_from_swyx for user {0}",
            curswyxusername);
        VGglobal.global_log_to_file("admin", resultmsg, 1042,
             (Int64)VGglobal.log_level.DETAILED);
        try
        {

        

            SWConfigDataClientLib.Proxies.Admin.AdminFacade _facade = libManager.GetAdminFacade();
            SWConfigDataClientLib.Proxies.Admin.UserDeviceSmallMap _DeviceSmallMap;
            // Fetches the admin view of all users. The device map output is not used afterwards.
            SWConfigDataClientLib.Proxies.Admin.UserAdminView1PrimaryCollection _UA1Collection = _facade.GetUserAdminView1(false, out _DeviceSmallMap);

            foreach (SWConfigDataClientLib.Proxies.Admin.UserAdminView1Entry entry in _UA1Collection)
            {
                VGglobal.global_log_to_file("admin", string.Format("User {0}, userid = {1} locked = {2} comment = {3} email = {4} internalnumbers {5} public numbers {6}",
                entry.Name, entry.UserID, entry.Locked, entry.Comment, entry.UserEmailAddress, entry.InternalNumbers, entry.PublicNumbers), 772233, (long)VGglobal.log_level.DETAILED);
                // The name comparison ignores case, and the loop stops at the first match.
                if (String.Compare(entry.Name, curswyxusername, true) == 0)
                { swyex_userid = entry.UserID; break; }
            }



            // An ID of 0 or less, including the initial -1, is treated as not found, and nothing
            // is deleted.
            if (swyex_userid > 0)
            {
                SWConfigDataClientLib.Proxies.Users.UserEnum _userEnum = libManager.GetUserEnum();
                _userEnum.DeleteUserEntry(swyex_userid);
            }
           
        }
        catch (Exception ex)
        {
            // errorstep is always 5, so it does not show which call failed.
            resultmsg = String.Format("{1} Error in delete_defaultlicense_user_from_swyx on CDS  error {0}",
                        ex.Message, errorstep);
            VGglobal.global_log_to_file("admin", resultmsg, 1041,
                       (Int64)VGglobal.log_level.ERROR);
            return false;
        }
        return true;
    }
    /// <summary>
    /// Builds the default-language settings section in the given panel, with a heading, a
    /// description, a radio list of five languages preset from the stored setting, and a save
    /// button. Database or control errors are shown as an admin error message and logged together
    /// with the last SQL text and step.
    /// </summary>
    private void create_admin_language(Panel panadmincontenttop)
    {
      
        string strsql = string.Empty;
        int langset = 0;
        int step = 100;
        try
        {
            string generalconnectionstring = VGglobal.get_registry_generalconnectionstring("admin");
            SqlConnection cn = new SqlConnection(generalconnectionstring);
            using (cn)
            {
                cn.Open();

                // The CASE turns a null settingvalue into '0'. When no row exists, ExecuteScalar
                // returns null and Convert.ToInt32(null) gives 0, so the first language is
                // selected.
                strsql = String.Format("select case when [settingvalue] is null then '0' else [settingvalue] end from svg_ta_globalsettings where settingname = 'default_vg_language'");
                using (SqlCommand cmd = new SqlCommand(strsql, cn))
                {
                    cmd.CommandType = CommandType.Text;
                    langset = Convert.ToInt32(cmd.ExecuteScalar());
                }

                // step tells the error log where a failure happened: 100 while reading the setting
                // and 200 while building the controls.
                step = 200;

                Label lab63 = new Label();
                lab63.Text = string.Format("<h1>{0}</h1>", get_tekst(462));
                lab63.ID = "701";
                panadmincontenttop.Controls.Add(lab63);

                Literal lit63 = new Literal();
                lit63.Text = "<br /><br />";
                panadmincontenttop.Controls.Add(lit63);


                Label lab632 = new Label();
                lab632.Text = get_tekst(464);
                lab632.ID = "lab702";
               
                panadmincontenttop.Controls.Add(lab632);

                add_breaks(panadmincontenttop, 2);
                Label lab63r = new Label();
                lab63r.Text = get_tekst(462) + ":";
                lab63r.Width = 150;
                lab63r.ID = "lab63r";
                lab63r.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                panadmincontenttop.Controls.Add(lab63r);



                add_breaks(panadmincontenttop, 2);
                RadioButtonList rdl2 = new RadioButtonList();
                rdl2.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                // Language_Save finds the list by this exact ID. With view state off, the
                // selection after a postback comes from the posted form value.
                rdl2.ID = "deflan";
                rdl2.EnableViewState = false;

                ListItem rdl2i = new ListItem();
                rdl2i.Text = get_tekst(49);
                rdl2i.Value = "0";
                // Preselects the first item; the assignment of SelectedValue below replaces this
                // choice.
                rdl2i.Selected = true;
                rdl2.Items.Add(rdl2i);

                ListItem rdl1i = new ListItem();
                rdl1i.Text = get_tekst(50);
                rdl1i.Value = "1";
                rdl2.Items.Add(rdl1i);

                ListItem rdl3i = new ListItem();
                rdl3i.Text = get_tekst(51);
                rdl3i.Value = "2";
                rdl2.Items.Add(rdl3i);

                ListItem rdl4i = new ListItem();
                rdl4i.Text = get_tekst(52);
                rdl4i.Value = "3";
                rdl2.Items.Add(rdl4i);

                ListItem rdl5i = new ListItem();
                rdl5i.Text = get_tekst(53);
                rdl5i.Value = "4";
                rdl2.Items.Add(rdl5i);
                // The stored number is matched against the item values "0" to "4".
                rdl2.SelectedValue = Convert.ToString(langset);
                panadmincontenttop.Controls.Add(rdl2);


               
                 add_breaks(panadmincontenttop, 3);
                Button savebutton = new Button();
                savebutton.Text = get_tekst(256);
                savebutton.ID = "savelanguage";
                savebutton.Style.Add("float", "right");
                // The list and the button are created in code, so they must be created again with
                // the same IDs on postback before the Click event can reach Language_Save and find
                // "deflan".
                savebutton.Click += new System.EventHandler(this.Language_Save);
                savebutton.CssClass = "navbuttons";
                panadmincontenttop.Controls.Add(savebutton);
             }
        }//try
        catch (Exception ex)
        {
            // The error is shown to the administrator first and then logged with the SQL text and
            // the step value.
            create_adminerrormessage(ex.Message);
            VGglobal.global_log_to_file("admin", strsql, 45,
                  (Int64)VGglobal.log_level.ERROR);
            VGglobal.global_log_to_file("admin", string.Format("On pos {0} message {1} ", step, ex.Message), 44,
                 (Int64)VGglobal.log_level.ERROR);
        }
    }

    /// <summary>
    /// Saves the chosen default language, then sets default_vg_language_set to '1'. Each setting is
    /// written with an insert when its row is missing and an update otherwise. Exceptions are only
    /// logged, and no message is shown to the administrator in that case.
    /// </summary>
    private void Language_Save(object sender, EventArgs e)
    {
        VGglobal.global_log_to_file("admin", "Adminretentionsave_Click1", 556,
         (Int64)VGglobal.log_level.DETAILED);
        string sqlstr = string.Empty;
        try
        {

            // Returns null when the list has not been recreated under the ID "deflan", which leads
            // to the error text in the else branch.
            RadioButtonList langpostlev = (RadioButtonList)Page.FindControl("deflan");

            if (langpostlev != null)
            {
                VGglobal.global_log_to_file("admin", "Def language element found", 556,
          (Int64)VGglobal.log_level.DETAILED);

                int result;
                string generalconnectionstring = VGglobal.get_registry_generalconnectionstring("admin");
                SqlConnection cn = new SqlConnection(generalconnectionstring);
                using (cn)
                {
                    cn.Open();
                    sqlstr = "select count(*) from svg_ta_globalsettings where settingname = 'default_vg_language'";
                    using (SqlCommand cmd = new SqlCommand(sqlstr, cn))
                    {
                        VGglobal.global_log_to_file("admin", sqlstr, 344,
                         (Int64)VGglobal.log_level.DETAILED);
                        result = (int)cmd.ExecuteScalar();
                    }
                    // Checking the row count first chooses between insert and update, so an
                    // existing setting row is not given a second row.
                    if (result == 0)
                    {
                       sqlstr = "Insert into svg_ta_globalsettings ([settingname], [settingvalue]) values ('default_vg_language', @settingvalue)";
                    } 
                    else
                    {
                        sqlstr = "update svg_ta_globalsettings set [settingvalue] = @settingvalue where  [settingname] = 'default_vg_language'";
                    }
                    using (SqlCommand cmd = new SqlCommand(sqlstr, cn))
                    {
                        // The selected item's value goes in as a parameter rather than being
                        // pasted into the SQL text.
                        cmd.Parameters.AddWithValue("@settingvalue", langpostlev.SelectedValue);
                        cmd.ExecuteNonQuery();
                    }

                    sqlstr = "select count(*) from svg_ta_globalsettings where settingname = 'default_vg_language_set'";
                    using (SqlCommand cmd = new SqlCommand(sqlstr, cn))
                    {
                        VGglobal.global_log_to_file("admin", sqlstr, 344,
                         (Int64)VGglobal.log_level.DETAILED);
                        result = (int)cmd.ExecuteScalar();
                    }
                    if (result == 0)
                    {
                        // The flag is written as '1' on every save, whatever language was chosen.
                        sqlstr = String.Format("Insert into svg_ta_globalsettings ([settingname], [settingvalue]) values ('default_vg_language_set', '{0}')",
                            1);
                    } 
                    else
                    {
                        sqlstr = String.Format("update svg_ta_globalsettings set [settingvalue] = '{0}' where  [settingname] = 'default_vg_language_set'",
                       1);
                    }
                    using (SqlCommand cmd = new SqlCommand(sqlstr, cn))
                    {
                        cmd.ExecuteNonQuery();
                    }
                }

                // The success message appears only after both settings have been written.
                create_adminsavemessage(get_tekst(465));
            }
            else
            {
                VGglobal.global_log_to_file("admin", "Internal error ID not found", 33,
                 (Int64)VGglobal.log_level.ERROR);
                create_adminerrormessage(get_tekst(265));
            }

        }//try
        catch (Exception ex)
        {
            // The last SQL text is logged so the failing statement can be identified.
            VGglobal.global_log_to_file("admin", sqlstr, 77,
                  (Int64)VGglobal.log_level.ERROR);

            VGglobal.global_log_to_file("admin", String.Format("Error in updating retention settings: {0} ",
                                  ex.Message), 1039,
                 (Int64)VGglobal.log_level.ERROR);
        }
    }

}
