/*
 * Handles the admin login of the page. cdslogin reads the entered server, user name and password,
 * authenticates through a LibManager set to web-service authentication, and judges from the user's
 * PBX roles and several counts in svg_ta_globalsettings whether the user may enter and may create
 * queues. The verdict goes into session keys: userstate "3" for allowed or "2" for refused,
 * queuecreator "1", "0", "-1" or "-2", and InvalidUser. Timer1 is then armed so a timed postback
 * follows. On a first setup it also registers the account the pages run under as PBX administrator
 * and records that in the settings table. loginfunc sends a field value either to a login reset or
 * to cdslogin, and the other handlers only log field changes.
 */
using System;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Xml.Serialization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Drawing.Imaging;
using System.Web.Hosting;


 using SWConfigDataClientLib;      //gör referens och skapa ett clientobject
 using SWConfigDataClientLib.WSConfigManager;
 using SWConfigDataClientLib.Proxies.Admin;

using static SWConfigDataClientLib.SProxyObject;


public partial class adminvg : System.Web.UI.Page
{
    // log levels of the login page
    public class LogLevels
    {
        public const long logERROR = 0;
        public const long logINFO = 1;
    }
 
    /// <summary>
    /// Returns nothing; every outcome goes through the finally block, which sets userstate from
    /// userok and arms Timer1. That holds for the early return and for any exception too. sender
    /// and e are never read, so loginfunc can call it with nulls.
    /// </summary>
    protected virtual void cdslogin(object sender, EventArgs e)
    {
        VGglobal.global_log_to_file("admin", "cdslogin handler", 66,LogLevels.logINFO);
        // retcode is only written into the error log lines as a marker of how far the method got.
        int retcode = 1;
        string password = string.Empty;
        string username = string.Empty;
        string logstring = string.Empty; 
        bool userok = false;
        try {
            bool queuecreator;
            // localusergood only matters in the first-setup branch. There it is set false and goes
            // back to true when registering the page account fails, which blocks the
            // AppPoolUserCreated insert.
            bool localusergood = true;
            int strtcount =0;
            // The same general connection string serves both the pre-check connection and the
            // permission connection below.
            string connectstring2 = VGglobal.get_registry_generalconnectionstring("admin");
            using(SqlConnection connection = new SqlConnection(connectstring2)){
                connection.Open();  
                // Counts rows named SwyxOnMask. Any such row turns on the rule that the user name
                // must contain "@".
                using (SqlCommand command = new SqlCommand("select count(*) from svg_ta_globalsettings where [settingname] = 'SwyxOnMask'", connection))
                {
                     strtcount = (int)Convert.ToInt32(command.ExecuteScalar());
                }
            }
            if(strtcount > 0){
                TextBox UserName = (TextBox)Page.FindControl("username");
                if (UserName != null)
                {
                    // A non-empty name without "@" is refused before any PBX contact. InvalidUser
                    // "2" keeps this case apart from "1" for a wrong password. An empty name
                    // passes here and goes on to authentication. The return still runs the finally
                    // block, which sets userstate "2" and arms the timer again.
                    if (UserName.Text.Length > 0 && UserName.Text.IndexOf("@") < 0)
                    {
                        Session["InvalidUser"] = "2";
                        Session["userstate"] = "2";
                        VGglobal.global_log_to_file("admin", "setting userstate to 2.", 30030, LogLevels.logINFO );
    
                        Session["userreaction"] = "1";
                        Timer1.Interval = 100;
                        Timer1.Enabled = true;
                        VGglobal.global_log_to_file("admin", String.Format("Enabling Timer1 to {0}", (int)100), 2288, LogLevels.logINFO);
                        return;
                    }
            }
            }
            VGglobal.global_log_to_file("admin", String.Format("swyx server: {0}", VGglobal.get_registry_swyxadmin("admin")), 44,LogLevels.logINFO);
            // The LibManager is disposed when this block ends, so all role queries and admin
            // facade calls below must stay inside it.
            using (LibManager lib = new LibManager()) {
                lib.AuthenticationMode = AuthenticationMode.usingCDSWSAPI;
                TextBox ServerString = (TextBox)Page.FindControl("servername");
                
                
#region cds authentication

/* Get CDS authentication */
                if (ServerString != null) {
                    // A servername box on the page overrides the configured server. Without the
                    // box, the value logged above from VGglobal.get_registry_swyxadmin is used.
                    lib.WSBaseUrl = ServerString.Text;
                }
                else {
                    lib.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
                }
               // A missing box leaves username or password as an empty string, which is then
               // passed on to authentication.
               TextBox UserName = (TextBox)Page.FindControl("username"); TextBox Password = (TextBox)Page.FindControl("password");
                if (UserName != null) { username = UserName.Text; }
                if (Password != null) { password = Password.Text; }

                lib.Username = username; lib.Password = password;
                // The entered credentials are kept in session state, not only in the LibManager
                // used for this request.
                Session["Username"] = username;
                Session["password"] = password;
                // The password is never written to the log; a fixed mask takes its place.
                VGglobal.global_log_to_file("admin", String.Format("Login credentials username {0} password {1} swyxserver = {2}",username , "******", lib.WSBaseUrl) ,30001,LogLevels.logINFO);
                retcode = 3;
                retcode = 4;
                retcode = 5;
                retcode = 6;

                // InvalidUser is reset to "0" only once this point is reached. If an exception
                // occurs earlier, the value from a previous attempt in this session stays.
                Session["InvalidUser"] = "0";


/* Check the permissions */
                strtcount = 0;
                int queuecount = 0;
                int updatescriptcount = 0;
                int vg_login_user_created_count = 0;
                int vg_login_user_updatescriptcount = 0;
                int parallel_checkcount = 0;
                int swyxwarelua;
                bool exchangePBXPATH = false;
                // Seven counts are read on one connection. It stays open through the role checks
                // because the first-setup branch writes to the same table over it. Queries testing
                // "settingvalue is null" count a row that exists with a null value; a missing row
                // counts 0.
                using(SqlConnection connection = new SqlConnection(connectstring2)){
                  connection.Open();
                    // Counts the first-setup markers: an AppPoolUserCreated row, a
                    // SwyxVGUserCreated row, or usewindowsuser set to '0'. Zero selects the
                    // first-setup branch at the strtcount == 0 test; any marker selects the
                    // regular role check.
                    logstring = String.Format("SELECT count(*) from svg_ta_globalsettings where settingname = 'AppPoolUserCreated' or settingname = 'SwyxVGUserCreated' or (settingname = 'usewindowsuser' and settingvalue = '0')");

                    VGglobal.global_log_to_file("admin", logstring, 30002, LogLevels.logINFO);
                    using (SqlCommand command = new SqlCommand(logstring, connection))
                    {
                         strtcount = (int)Convert.ToInt32(command.ExecuteScalar());
                    }
                    // queuecount is the number of active queues. At the end it refuses entry to a
                    // user who can't create queues when none exist.
                    logstring = String.Format("SELECT count(*) from svg_ta_queuenames where active = 1");
                    VGglobal.global_log_to_file("admin", logstring, 30003, LogLevels.logINFO);
                    using (SqlCommand command = new SqlCommand(logstring, connection))
                    {
                         queuecount = (int)Convert.ToInt32(command.ExecuteScalar());
                    }
                    // updatescriptcount, vg_login_user_created_count and
                    // vg_login_user_updatescriptcount must all be 0 for a user without both
                    // userAdministratorRW and serverPropertyAdministratorRW to be admitted.
                    logstring = String.Format("SELECT count(*) from svg_ta_globalsettings where settingname = 'upgrade_script_1_0' and settingvalue is null");
                    VGglobal.global_log_to_file("admin", logstring, 30004, LogLevels.logINFO);
                    using (SqlCommand command = new SqlCommand(logstring, connection))
                    {
                         updatescriptcount = (int)Convert.ToInt32(command.ExecuteScalar());
                    }
                    // swyxwarelua counts Lua_ecrscripts rows and only decides whether the Lua
                    // compliance call below is made.
                    logstring = String.Format("SELECT count(*) from svg_ta_globalsettings where settingname =  'Lua_ecrscripts'");
                    VGglobal.global_log_to_file("admin", logstring, 8888, LogLevels.logINFO);
                    using (SqlCommand command = new SqlCommand(logstring, connection))
                    {
                        swyxwarelua = (int)Convert.ToInt32(command.ExecuteScalar());
                    }

                    logstring = String.Format("SELECT count(*) from svg_ta_globalsettings where settingname ='vg_login_user_created' and settingvalue is null");
                    VGglobal.global_log_to_file("admin", logstring, 8888, LogLevels.logINFO);
                    using (SqlCommand command = new SqlCommand(logstring, connection))
                    {
                        vg_login_user_created_count = (int)Convert.ToInt32(command.ExecuteScalar());
                    }
                    logstring = String.Format("SELECT count(*) from svg_ta_globalsettings where settingname ='vg_login_user_updatescript' and settingvalue is null");
                    VGglobal.global_log_to_file("admin", logstring, 8888, LogLevels.logINFO);
                    using (SqlCommand command = new SqlCommand(logstring, connection))
                    {
                        vg_login_user_updatescriptcount = (int)Convert.ToInt32(command.ExecuteScalar());
                    }
                    // parallel_checkcount is only written to the log in this method.
                    logstring = String.Format("SELECT count(*) from svg_ta_globalsettings where settingname ='parallelcheckdone' and settingvalue is null");
                    VGglobal.global_log_to_file("admin", logstring, 8888, LogLevels.logINFO);
                    using (SqlCommand command = new SqlCommand(logstring, connection))
                    {
                        parallel_checkcount = (int)Convert.ToInt32(command.ExecuteScalar());
                    }
                    // The compliance call is made only when both counts are 0. A true answer sets
                    // upgrade_script_1_0 to null and forces updatescriptcount to 1, so the
                    // lower-privileged path below is refused in this request. The count is set to
                    // 1 even if the update matched no row. A failing update is only logged.
                    if (swyxwarelua == 0 && updatescriptcount == 0)
                    {
                        /* If no luascript support, we may have confused with an upgrade. Try to execute an lua that should run
                        * on all svg's                              */
                        exchangePBXPATH = VGglobal.swyxwareluacompliant(lib);
                        if (exchangePBXPATH)
                        {
                            try
                            {
                                logstring = String.Format("update svg_ta_globalsettings set settingvalue = null where settingname = 'upgrade_script_1_0'");
                                VGglobal.global_log_to_file("admin", logstring, 30004, LogLevels.logINFO);
                                using (SqlCommand command = new SqlCommand(logstring, connection))
                                {
                                    command.ExecuteNonQuery(); updatescriptcount = 1;
                                }
                            }
                            catch (Exception)
                            {
                                VGglobal.global_log_to_file("admin", String.Format("Error executing  {0}", logstring), 30005, LogLevels.logINFO);
                            }
                        }
                    }
                   
                    VGglobal.global_log_to_file("admin", String.Format("start count = {0} queuecount ={1} updatescriptcount = {2} vg_login_user_created_count = {3} vg_login_user_updatescriptcount = {4} parallel_checkcount = {5}",
                        strtcount, queuecount, updatescriptcount, vg_login_user_created_count, vg_login_user_updatescriptcount, parallel_checkcount),
                        30005, LogLevels.logINFO);
                    // First-setup branch. It registers the page account, writes the marker, and
                    // admits only users who hold all three roles checked at its end.
                    if (strtcount == 0) {
                        VGglobal.global_log_to_file("admin", string.Format("start count = 0"), 30006, LogLevels.logINFO);
                        AdminProfilePrimaryCollection adminstratorC = lib.GetAdminFacade().GetAdminProfilesView();
                        int Profileid = 0;
                        VGglobal.global_log_to_file("admin", string.Format("start login 200"), 30007, LogLevels.logINFO);
                        // Profile choice: "User Administrator" wins and ends the loop. "Customer
                        // Administrator" is kept only if no User Administrator entry follows it.
                        // With neither name present, Profileid stays 0 and is still passed on when
                        // the account is added.
                        foreach (AdminProfileEntry admin in adminstratorC) {
                            VGglobal.global_log_to_file("admin", string.Format("checking admin name {0}", admin.Name), 30008, LogLevels.logINFO);
                            if (String.Compare(admin.Name, "Customer Administrator", StringComparison.InvariantCultureIgnoreCase) == 0) {
                                Profileid = admin.AdminProfileID;
                            }
                            if (String.Compare(admin.Name, "User Administrator", StringComparison.InvariantCultureIgnoreCase) == 0) {
                                Profileid = admin.AdminProfileID;
                                break;
                            }
                        }
                        localusergood = false;
                       
                        // When the process doesn't run as the application pool account, its own
                        // account is added. A result below 0 means the add failed, so no marker is
                        // written.
                        if (!use_appooluser_to_cds()) {
                            VGglobal.global_log_to_file("admin", string.Format("use_appooluser_to_cds() == false"), 30009, LogLevels.logINFO);
                            if (add_swyxuser_for_aspxpages(lib, Profileid) < 0) {
                                VGglobal.global_log_to_file("admin", string.Format("addusererror = true"), 30010, LogLevels.logINFO);
                                localusergood = true;
                            }
                        }
                        else {
                            VGglobal.global_log_to_file("admin", string.Format("adding user  \"IIS APPPOOL\\SwyxPLUSVisualGroupsAppPool\" to {0}", Profileid), 30011, LogLevels.logINFO);
                            AdminFacade admin = lib.GetAdminFacade();
                            try
                            {
                              // strtcount is reused here to count only usewindowsuser = '0'. A
                              // non-zero result skips AddAdminUser and also blocks the marker
                              // insert further down.
                              strtcount = 0;
                              logstring = String.Format("SELECT count(*) from svg_ta_globalsettings where settingname = 'usewindowsuser' and settingvalue = '0'");
                              VGglobal.global_log_to_file("admin", logstring, 30104, LogLevels.logINFO);
                              using (SqlCommand command = new SqlCommand(logstring, connection))
                              {
                                   strtcount = (int)Convert.ToInt32(command.ExecuteScalar());
                               }
                                if(strtcount == 0){
                                    admin.AddAdminUser("IIS APPPOOL\\SwyxPLUSVisualGroupsAppPool", Profileid);
                                    VGglobal.global_log_to_file("admin", string.Format("adding user  \"IIS APPPOOL\\SwyxPLUSVisualGroupsAppPool\" to {0}", Profileid), 30012, LogLevels.logINFO);
                                 }
                            }
                            catch(Exception ex) {
                              // When adding the pool account throws, usewindowsuser is set to '0',
                              // by insert if no such row exists and by update otherwise. That row
                              // makes the first count non-zero on later logins, so this branch is
                              // not entered again. A failure of this write is only logged.
                              localusergood = true;
                                VGglobal.global_log_to_file("admin", String.Format("{1} Error adding apppooluser {0}", ex.Message, retcode), 9, LogLevels.logERROR);
                                try{
                                  int scdscount;
                                   logstring = String.Format("SELECT count(*) from svg_ta_globalsettings where settingname = 'usewindowsuser'");
                                  VGglobal.global_log_to_file("admin", logstring, 30104, LogLevels.logINFO);
                                  using (SqlCommand command = new SqlCommand(logstring, connection))
                                  {
                                       scdscount = (int)Convert.ToInt32(command.ExecuteScalar());
                                   }
                                  if(scdscount == 0){
                                      logstring = String.Format("insert into svg_ta_globalsettings  (settingname, settingvalue) values ('usewindowsuser', '0')");
                                  }
                                  else{
                                      logstring = String.Format("update svg_ta_globalsettings set  settingvalue = '0' where settingname = 'usewindowsuser'");
                              }
                                  VGglobal.global_log_to_file("admin", logstring, 30014, LogLevels.logINFO);
                                  using (SqlCommand command = new SqlCommand(logstring, connection))
                                  {
                                      command.ExecuteNonQuery();
                                  }
                                }catch (Exception ex2){
                                            VGglobal.global_log_to_file("admin", String.Format("{1} Error in setting usewindowsuser {0}. Executestring: {2}.", ex2.Message, retcode, logstring), 40015, LogLevels.logERROR);
                                        }
                            }
                        }
                        try
                        {
                          DateTime myDateTime = DateTime.Now;
                          // The marker is written only after a successful registration in this
                          // request. The time parts are padded to two digits and joined by
                          // hyphens, so 9:05:07 is stored as 09-05-07 after the date.
                          if(strtcount == 0 && !localusergood){
                             logstring = String.Format("insert into svg_ta_globalsettings  (settingname, settingvalue) values ('AppPoolUserCreated', '{0}-{1:00}-{2:00} {3:00}-{4:00}-{5:00}')",
                                myDateTime.Year, myDateTime.Month, myDateTime.Day, myDateTime.Hour,
                                myDateTime.Minute, myDateTime.Second);
                            VGglobal.global_log_to_file("admin", logstring, 30014, LogLevels.logINFO);
                            using (SqlCommand command = new SqlCommand(logstring, connection))
                            {
                                command.ExecuteNonQuery();
                            }
                          }
                        }catch(Exception ex3){
                            VGglobal.global_log_to_file("admin", String.Format("{1} Error adding apppooluser {0}", ex3.Message, retcode), 30015, LogLevels.logERROR);
                        }
// The three role values are logged before the decision that uses them.
VGglobal.global_log_to_file("admin", String.Format("buildinroles 1: CDSClient.WSConfigManager.BuildInRoles.UserAdminRW:{0}, LicenseAdminRO:{1}, ServerPropertyAdminRW:{2}",
lib.HasCurrentUserRole(BuildInRoles.userAdministratorRW), lib.HasCurrentUserRole(BuildInRoles.licenseAdministratorRO), lib.HasCurrentUserRole(BuildInRoles.serverPropertyAdministratorRW)), 30016, LogLevels.logINFO);

                        // Entry on first setup needs userAdministratorRW, licenseAdministratorRO
                        // and serverPropertyAdministratorRW together, and then also allows queue
                        // creation. On refusal queuecreator is not written to the session, so an
                        // earlier value there stays.
                        if (lib.HasCurrentUserRole(BuildInRoles.userAdministratorRW) && lib.HasCurrentUserRole(BuildInRoles.licenseAdministratorRO) && lib.HasCurrentUserRole(BuildInRoles.serverPropertyAdministratorRW)) {
                            Session["queuecreator"] = "1";
                            userok = true;
                            queuecreator = true;
                            VGglobal.global_log_to_file("admin", "userok=true", 30017, LogLevels.logINFO);
                        }
                        else {
                            userok = false;
                            queuecreator = false;
                            VGglobal.global_log_to_file("admin", "userok=false", 30018, LogLevels.logINFO);
                        }
                      
                    }
                    else {
VGglobal.global_log_to_file("admin", String.Format("buildinroles 2: CDSClient.WSConfigManager.BuildInRoles.UserAdminRW:{0}, LicenseAdminRO:{1}, SecurityAdminLevel5:{2}",
lib.HasCurrentUserRole(BuildInRoles.userAdministratorRW), lib.HasCurrentUserRole(BuildInRoles.licenseAdministratorRO), lib.HasCurrentUserRole(BuildInRoles.securityAdministratorLevel5)), 30019, LogLevels.logINFO);

                        // Regular path: licenseAdministratorRO plus either userAdministratorRW or
                        // securityAdministratorLevel5 admits the user. The level of queue rights
                        // is then chosen below.
                        if ((lib.HasCurrentUserRole(BuildInRoles.userAdministratorRW) || lib.HasCurrentUserRole(BuildInRoles.securityAdministratorLevel5)) &&
                          lib.HasCurrentUserRole(BuildInRoles.licenseAdministratorRO))
                        {
                            userok= true;
                            VGglobal.global_log_to_file("admin", String.Format("buildinroles 3: CDSClient.WSConfigManager.BuildInRoles.UserAdminRW:{0}, ServerPropertyAdminRW:{1}",
                            lib.HasCurrentUserRole(BuildInRoles.userAdministratorRW), lib.HasCurrentUserRole(BuildInRoles.serverPropertyAdministratorRW)), 30020, LogLevels.logINFO);
                            // Both serverPropertyAdministratorRW and userAdministratorRW give
                            // queue creation ("1"), whatever the three setting counts are.
                            if (lib.HasCurrentUserRole(BuildInRoles.serverPropertyAdministratorRW) && lib.HasCurrentUserRole(BuildInRoles.userAdministratorRW)) {
                                VGglobal.global_log_to_file("admin", "userok = true, queuecreator = 1", 30021, LogLevels.logINFO);
                                Session["queuecreator"] = "1";
                                queuecreator = true;
                            }
                            else {
                              // Example: a user with securityAdministratorLevel5 and
                              // licenseAdministratorRO but without userAdministratorRW, with all
                              // three counts 0, is admitted with queuecreator "-2". If any count
                              // is non-zero, the same user is refused.
                              if(updatescriptcount == 0 && vg_login_user_created_count == 0 && vg_login_user_updatescriptcount == 0){
                                  if (lib.HasCurrentUserRole(BuildInRoles.userAdministratorRW))
                                  {
                                      VGglobal.global_log_to_file("admin", "userok = true, queuecreator = 0", 30022, LogLevels.logINFO);
                                      Session["queuecreator"] = "0";
                                      queuecreator = false;
                                  }
                                  else
                                  {
                                    VGglobal.global_log_to_file("admin", "userok = true, queuecreator = -2", 30023, LogLevels.logINFO);
                                    Session["queuecreator"] = "-2";
                                    queuecreator = false;
                                  }
                              }
                              else {
                                  VGglobal.global_log_to_file("admin", "userok = false, updatescriptcount != 0 vg_login_user_created_count != 0 vg_login_user_updatescriptcount != 0", 30024, LogLevels.logINFO);
                                  userok = false;
                                  queuecreator = false;
                              }
                            }
                        }
                        else {
                          // Reached when the license role or both user-level roles are missing.
                          // activeCallsAdministratorRO alone still admits the user, with
                          // queuecreator "-1".
                          if (lib.HasCurrentUserRole(BuildInRoles.activeCallsAdministratorRO)) {
                              VGglobal.global_log_to_file("admin", "userok = true, ActiveCallsAdminRO = true, queuecreator = -1", 30025, LogLevels.logINFO);
                              Session["queuecreator"] = "-1";
                              userok = true;
                              queuecreator = false;
                          }
                          else {
VGglobal.global_log_to_file("admin", "userok = false, ActiveCallsAdminRO = false", 30026, LogLevels.logINFO);
                                userok = false;
                                queuecreator = false;
                          }
                        }
                    }
                    /* Check if we have any queues */
                    if (queuecount == 0 && !queuecreator) {
                        // No active queue and no right to create one refuses entry even after a
                        // role check allowed it. For example, a "-1" user with queuecount 0 ends
                        // with userstate "2", while the session value of queuecreator stays "-1".
                        VGglobal.global_log_to_file("admin", "queuecount == 0 && queuecreator == false", 30027, LogLevels.logINFO);
                        userok = false;
                    }
                }
#endregion    

                // The server is stored only when it was typed into a box and the login ended with
                // the user admitted.
                if (ServerString != null && userok)
                {
                    set_swyxserver_registry(ServerString.Text);
                }             
            }
        }
        catch (Exception ex) {
            // Any exception ends here, a failed authentication among them. Only the message text
            // marks a wrong password: InvalidUser becomes "1", and otherwise it keeps its last
            // value.
            VGglobal.global_log_to_file("admin", String.Format("{1} Error in cds routine {0}", ex.Message, retcode), 30028, LogLevels.logERROR);
            if (ex.Message.IndexOf("Username or password is incorrect",StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
               Session["InvalidUser"] = "1";
            }           
        }
        finally {
            // userok is false unless a role check set it and nothing reset it afterwards, so an
            // exception always ends with userstate "2".
            if(userok){
                Session["userstate"] = "3";
                VGglobal.global_log_to_file("admin", "setting userstate to 3.", 30029, LogLevels.logINFO);
            }
            else{
                Session["userstate"] = "2";
                VGglobal.global_log_to_file("admin", "setting userstate to 2.", 30030, LogLevels.logINFO);
            }
            Session["userreaction"] = "1";
            VGglobal.global_log_to_file("admin", "setting userreaction 2 before setting timer", 30031, LogLevels.logINFO);
            // The Interval of an ASP.NET AJAX Timer is in milliseconds, so the tick comes about
            // 100 ms after this response.
            Timer1.Interval = 100;
            Timer1.Enabled = true;
            VGglobal.global_log_to_file("admin", String.Format("Enabling Timer1 to {0}", (int)100), 2288, LogLevels.logINFO);
        }
    }

    protected void UpdateTimer_Tick(object sender, EventArgs e)
    {
    }


    /// <summary>
    /// The cast assumes the sender is a TextBox; any other control throws InvalidCastException. The
    /// new text is only logged.
    /// </summary>
    protected virtual void onvalchang3(Object sender, EventArgs e)
    {
        TextBox ValueH = (TextBox)sender;
        String saafi = ValueH.Text;
        VGglobal.global_log_to_file("admin", saafi, 4, LogLevels.logINFO);

    }

    /// <summary>
    /// Logs the new blocking value from the sending TextBox without acting on it.
    /// </summary>
    protected virtual void onblock(Object sender, EventArgs e)
    {
        TextBox ValueH = (TextBox)sender;
        String saafi = String.Format("Set blocking function to {0}", ValueH.Text);
        VGglobal.global_log_to_file("admin", saafi, 10020, LogLevels.logINFO);
    }
 
    /// <summary>
    /// Logs the changed hidden field's text together with its ID.
    /// </summary>
    protected virtual void onvalchang4(Object sender, EventArgs e)
    {
        TextBox ValueH = (TextBox)sender;
        String saafi = ValueH.Text;
        VGglobal.global_log_to_file("admin", String.Format("Hidden text hidid {1} change to {0}", saafi, ValueH.ID), 324, LogLevels.logINFO);
    }

    /// <summary>
    /// After logging the new sort value, Timer1 is armed at 200 ms so a timed postback follows the
    /// change.
    /// </summary>
    protected virtual void sortchanged(Object sender, EventArgs e)
    {
        VGglobal.global_log_to_file("admin", "sortchanged", 16000, LogLevels.logINFO);
        TextBox ValueH = (TextBox)sender;
        String saafi = String.Format("Sort changed to  {0} from {1}", ValueH.Text, ValueH.ID);
        VGglobal.global_log_to_file("admin", saafi, 13020, LogLevels.logINFO);
        Timer1.Interval = 200;
        Timer1.Enabled = true;
        VGglobal.global_log_to_file("admin", String.Format("Enabling Timer1 to {0}", (int)200), 2288, LogLevels.logINFO);
    }

    /// <summary>
    /// The sending TextBox's text decides the action. "1" resets the login state to 1 and arms the
    /// timer at 200 ms. Any other value, empty included, runs the full cdslogin check.
    /// </summary>
    protected virtual void loginfunc(object sender, EventArgs e)
    {
        TextBox ValueH = (TextBox)sender;
        String saafi = ValueH.Text;
        VGglobal.global_log_to_file("admin", String.Format("value received {0}", saafi), 556, LogLevels.logINFO);
        if (saafi == "1") {
            Session["Userreaction"] = "1";
            Session["Userstate"] = "1";
            Timer1.Interval = 200;
            Timer1.Enabled = true;
            VGglobal.global_log_to_file("admin", String.Format("Enabling Timer1 to {0}", (int)200), 2288, LogLevels.logINFO);
        }
        else {
            VGglobal.global_log_to_file("admin", "Calling cdslogin from loginfunc", 555, LogLevels.logINFO);
            cdslogin(null, null);
        }
    }


    private bool use_appooluser_to_cds()
    {
        // the pages run as the IIS application pool account (IIS APPPOOL\SwyxPLUSVisualGroupsAppPool), which the login adds as PBX
        // administrator; under another account that account is added (add_swyxuser_for_aspxpages) and the PBX server is asked for
        string account = string.Format("{0}\\{1}", Environment.UserDomainName, Environment.UserName);
        return String.Compare(account, "IIS APPPOOL\\SwyxPLUSVisualGroupsAppPool", StringComparison.InvariantCultureIgnoreCase) == 0;
    }

    /// <summary>
    /// Returns 0 after a successful add and -1 after any exception. cdslogin only tests for a
    /// result below 0.
    /// </summary>
    private int add_swyxuser_for_aspxpages(LibManager lib, int profileid)
    {
        // add the account the pages run under as PBX administrator with the given admin profile
        string account = string.Format("{0}\\{1}", Environment.UserDomainName, Environment.UserName);
        try
        {
            lib.GetAdminFacade().AddAdminUser(account, profileid);
            VGglobal.global_log_to_file("admin", string.Format("adding user {0} to {1}", account, profileid), 30031, LogLevels.logINFO);
            return 0;
        }
        catch (Exception ex)
        {
            VGglobal.global_log_to_file("admin", string.Format("Error adding user {0} for the pages: {1}", account, ex.Message), 30032, LogLevels.logERROR);
            return -1;
        }
    }

    /// <summary>
    /// CreateSubKey opens the key if it exists and creates it otherwise. Any failure is only
    /// logged, so storing the server never changes the login result.
    /// </summary>
    private void set_swyxserver_registry(string server)
    {
        // the PBX server entered at the login is kept for later logins (HKCU, read by VGglobal.get_swyxserver_registry_cu)
        try
        {
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("SOFTWARE\\Swyx\\VisualGroups"))
            {
                key.SetValue("swyxserver", server);
            }
            VGglobal.global_log_to_file("admin", string.Format("swyxserver {0} stored", server), 30033, LogLevels.logINFO);
        }
        catch (Exception ex)
        {
            VGglobal.global_log_to_file("admin", string.Format("Error storing swyxserver {0}: {1}", server, ex.Message), 30034, LogLevels.logERROR);
        }
    }
}
