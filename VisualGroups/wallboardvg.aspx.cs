/*
 * Runs a queue wallboard page. It loads one wallboard's figures as a JSON string, shows the
 * content block that matches the wallboard type, and starts the client-side getdata() refresh.
 * Every request also copies each user's avatar file from the configuration service (reached
 * through SWConfigDataClientLib) into a local folder and writes the file name to svg_ta_users.
 * getwallboarddata calls a stored procedure, turns its thresholds into warning levels per figure
 * and appends captions in the chosen language. It is also a page method, so client script can call
 * it. When the license check fails or the wallboard requires authorisation, Page_Load builds a
 * login panel instead, and its button runs cdslogin, which checks the entered credentials against
 * service roles before revealing the content.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Data;
using System.Web.Services;
using System.Runtime.InteropServices;
using System.Web.Configuration;
using System.IO;

public partial class wallboardvg : System.Web.UI.Page
{

      // variables
      public static String[] english = { "longest waiting", "service level", "waiting time", "waiting", "busy", "speaking time", "missed", "answered", "total calls",
                                         "available",  
                                        "Welcome to VisualGroups", "Please log in with your SwyxWare login data", 
                                        "Username", "Password", 
                                        "The login data provided is invalid or the user account does not have sufficient rights to access VisualGroups wallboards. Please verify your login data and try again.",
                                        "You are not sufficiently licensed to use this Swyx VisualGroups functionality. Please upgrade to the Enhanced license and try again.",
                                        "Login", 
										"queues",
										"summary"};

      /// <summary>
      /// get_tekst reads each language array by position, so all five must keep the English order
      /// and length of 19 entries. Entries 0–9 go out as blocktext1–10. Entries 10–13 are the login
      /// heading, prompt and field placeholders, 14 is the invalid-login text, 15 the licensing
      /// text and 16 the button caption. Entries 17 and 18 go out as blocktext11 and blocktext12.
      /// French is language 3.
      /// </summary>
      public static String[] french = { "temps d'attente maximal",  "niveau de service", "temps d'attente",  "appels en attente", "en conversation", "temps de communication", "manqué",  "appels reçus", "tous les appels",
                                           "disponible",  "Bienvenue à VisualGroups",
                                                "Veuillez vous connecter avec vos données d'accès SwyxWare.", "Nom d'utilisateur", "Mot de passe",                                            
                                                "Les informations de connexion ne sont pas valides ou le compte utilisateur n'a pas suffisamment de privilèges pour accéder aux Wallboards. Veuillez vérifier vos informations de connexion et réessayer.",
                                              "La fonction Wallboard n'est disponible que dans la version 'VisualGroups Enhanced'.  Passez à la licence 'Enhanced' et réessayez.",
                                        "Connexion",
										"files d'attente",
										"aperçu"};

    /// <summary>
    /// German is language 0, which getwallboarddata and Page_Load end up with when no language
    /// value can be read; get_tekst itself uses English for unknown numbers.
    /// </summary>
    public static String[] german = { "max. Wartezeit",  "Service Level", "Wartezeit",  "wartende Anrufe", "im Gespräch", "Sprechzeit", "verpasst",  "angenommen", "alle Anrufe",
                                           "verfügbar",  "Willkommen bei VisualGroups", 
                                                "Bitte melden Sie sich mit Ihren SwyxWare Anmeldedaten an.", "Benutzername", "Passwort", 
                                                "Die angegebenen Anmeldaten sind ungültig oder das Benutzerkonto verfügt nicht über ausreichende Rechte, um auf Wallboards zugreifen zu können. Bitte überprüfen Sie Ihre Anmeldedaten und versuchen Sie es erneut.",
                                              "Die Wallboard-Funktion ist nur in der 'VisualGroups Enhanced'-Version verfügbar.  Aktualisieren Sie auf die 'Enhanced'-Lizenz und versuchen Sie es erneut.",
                                        "Anmeldung",
										"Warteschlangen",
										"Übersicht"};

      /// <summary>
      /// Italian is language 4 in get_tekst.
      /// </summary>
      public static String[] italian = { "tempo massimo di attesa",  "livello di servizio", "tempo di attesa",  "chiamate in attesa", "in conversazione", "tempo di conversazione", "perse",  "registrato", "tutte le chiamate",
                                           "disponibile",  "Benvenuto a VisualGroups",
                                                "Effettua il login con i dati di accesso a SwyxWare.", "Nome utente", "Password", 
                                                "Le dati di accesso non sono valide o l'account utente non dispone di privilegi sufficienti per accedere ai Wallboards. Si prega di verificare le dati di accesso e riprovare.",
                                              "La funzione 'Wallboard' è disponibile solo nella versione 'VisualGroups Enhanced'.  Passa alla licenza migliorata e riprova.",
                                        "Connessione",
										"code",
										"quadro"};

         /// <summary>
         /// Dutch is language 2 in get_tekst.
         /// </summary>
         public static String[] dutch = { "max. wachttijd",  "service level", "wachttijd", "wachtenden", "bezet",  "spreektijd", "gemist", "aangenomen", "totaal",
                                           "beschikbaar",  "Welkom bij VisualGroups", 
                                                "Log in met uw SwyxWare aanmeldgegevens.", "Gebruikersnaam", "Wachtwoord",                                                  
											"De inloggegevens zijn onjuist of dit account heeft geen toegangsrechten tot het VisualGroups wallboard. Controleer uw inloggegevens en probeer opnieuw.", 
											"Uw Swyx VisualGroups omgeving is onvoldoende gelicenseerd om gebruik te maken van deze functionaliteit. Upgrade naar een 'Enhanced' licentie, en probeer het opnieuw.",
                                        "Inloggen",
										"wachtrijen",
										"overzicht"};

    /// <summary>
    /// Runs on the first request and on every postback, since nothing checks IsPostBack. This
    /// matters because the login panel and its Click handler are created here, and the button's
    /// click only reaches cdslogin if this call rebuilt the same controls first. Order: license
    /// lookup, avatar refresh, wallboard data, choice of content block, then either the login panel
    /// or the client refresh script.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Defaults used if get_licenses_glob does not set them; an unlicensed page shows the
        // licensing message without login fields.
        bool licensed = false;
        int licensesystem = 0;
        int updevery = 0;
        int company_id = -1;
        int tenant_id = 0;
        int wallboardid = -1;

        // With the timer off and the UpdatePanel set to Conditional without child triggers, a
        // partial postback redraws the panel only where UpdatePanel1.Update() is called
        // explicitly. Periodic refresh is left to the client-side getdata() script.
        Timer1.Enabled = false;
        UpdatePanel1.UpdateMode = UpdatePanelUpdateMode.Conditional;
        UpdatePanel1.ChildrenAsTriggers = false;
        // Of the values filled by reference, only licensed and company_id are used below: licensed
        // decides whether login fields appear, and company_id is handed on as create_login_panel's
        // last argument, which cdslogin compares with 3.
        VGglobal.get_licenses_glob("wallboard", 3, -1, ref licensed, ref licensesystem, ref updevery, ref company_id,
            ref tenant_id, 3000);

        // Avatar files are refreshed before the wallboard data on every request, login postbacks
        // included; get_avatarbitmaps logs its own failures and does not stop the page.
        get_avatarbitmaps();
        
    try
    {
      // Convert.ToInt32 returns 0 for a missing query value, and non-numeric text throws, which
      // the catch also turns into 0. getwallboarddata treats any id of 0 or less as a request for
      // the lowest configured wallboard.
      wallboardid = Convert.ToInt32(Request.QueryString["wallboardid"]);
      }
      catch
      {
      wallboardid = 0;
      }
      // panes is the JSON text built by getwallboarddata, or whatever that method returns after an
      // error, usually an empty string.
      string panes = getwallboarddata(wallboardid);
      VGglobal.global_log_to_file("wallboard", panes, 8888, 4);
      // These stay in force when panes is empty or lacks the keys: German captions, no
      // authorisation and wallboard type 0.
      int language = 0;
      int authorisation = 0;
      int wallboardtype = 0;

      try
      {
        var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();

          // JavaScriptSerializer turns the JSON object into a string-keyed dictionary.
          // getwallboarddata quotes every value it formats, so Convert.ToInt32 parses strings such
          // as "1". Empty or malformed text throws, and the empty catch keeps the defaults above.
          dynamic data_items = serializer.Deserialize<Object>(panes);
          language = Convert.ToInt32(data_items["language"]);
          authorisation = Convert.ToInt32(data_items["authorisation"]);
          wallboardtype = Convert.ToInt32(data_items["wallboardtype"]);
      }
      catch (Exception e2)
      {
      }
      // Hiding the other two blocks leaves exactly one layout visible: type 0 keeps
      // Wallboardcontent0, type 1 keeps Wallboardcontent1 and type 2 keeps Wallboardcontent2. Any
      // other type hides none. Each lookup is null-checked, so an element that is not found is
      // simply skipped.
      if (wallboardtype == 1)
      {

        System.Web.UI.HtmlControls.HtmlGenericControl Bottom2 =
                       (System.Web.UI.HtmlControls.HtmlGenericControl)
                       this.Page.FindControl("Wallboardcontent0");
        if (Bottom2 != null) { Bottom2.Style.Add("display", "none"); }
        System.Web.UI.HtmlControls.HtmlGenericControl Bottom3 =
                     (System.Web.UI.HtmlControls.HtmlGenericControl)
                     this.Page.FindControl("Wallboardcontent2");

        if (Bottom3 != null) { Bottom3.Style.Add("display", "none"); }

      }
      if (wallboardtype == 0)
      {
        System.Web.UI.HtmlControls.HtmlGenericControl Bottom2 =
                       (System.Web.UI.HtmlControls.HtmlGenericControl)
                       this.Page.FindControl("Wallboardcontent1");
        if (Bottom2 != null) { Bottom2.Style.Add("display", "none"); }
        System.Web.UI.HtmlControls.HtmlGenericControl Bottom3 =
                     (System.Web.UI.HtmlControls.HtmlGenericControl)
                     this.Page.FindControl("Wallboardcontent2");

        if (Bottom3 != null) { Bottom3.Style.Add("display", "none"); }

      }

      if (wallboardtype == 2)
      {
        System.Web.UI.HtmlControls.HtmlGenericControl Bottom2 =
                       (System.Web.UI.HtmlControls.HtmlGenericControl)
                       this.Page.FindControl("Wallboardcontent0");
        if (Bottom2 != null) { Bottom2.Style.Add("display", "none"); }
        System.Web.UI.HtmlControls.HtmlGenericControl Bottom3 =
                     (System.Web.UI.HtmlControls.HtmlGenericControl)
                     this.Page.FindControl("Wallboardcontent1");

        if (Bottom3 != null) { Bottom3.Style.Add("display", "none"); }

      }





      // The login panel replaces the content when the license check failed or the wallboard
      // requires authorisation (any value above 0). The early return skips the getdata() script,
      // so no figures load before a login. If Wallboardcontent is not found, the code falls
      // through and starts the refresh anyway.
      if (licensed == false || authorisation > 0)
        {
            System.Web.UI.HtmlControls.HtmlGenericControl Bottom =
               (System.Web.UI.HtmlControls.HtmlGenericControl)
               this.Page.FindControl("Wallboardcontent");
            if (Bottom != null)
            {
                Bottom.Style.Add("display", "none");
                // Rebuilt on every request that reaches here, including the postback raised by the
                // login button, so ASP.NET can route that click to cdslogin.
                create_login_panel(language, authorisation, wallboardtype, licensed, company_id);
                return;
            }
        }

            // Refreh all wallboard panels
            String script_text = String.Format("getdata();");
            // Registers a one-off startup call to the client function getdata(). cdslogin
            // registers the same call under the same key after a successful login.
            ScriptManager.RegisterStartupScript(this.Page, typeof(long), "clientScriptLength", script_text, true);
     }

    /// <summary>
    /// Copies each user's first avatar file from the configuration service into the installation's
    /// iisfiles\avatars folder and stores the file name in svg_ta_users.avatar. When a user has no
    /// avatar, the column is set to null. A failure for one user is logged and the loop continues.
    /// Failures in setup (authentication, connections, query) are logged by the outer catch and end
    /// the method quietly.
    /// </summary>
    protected void get_avatarbitmaps()
  {
    int userid;
    int swyxuserid;
    String username = string.Empty;
    String password = string.Empty;
    int swyxuserid2 = 0;
    string svg_installationpath;
    // Target folder. Each file is saved as swyxuserid_filename; for example, user 42 with file
    // pic.png becomes ...\iisfiles\avatars\42_pic.png.
    svg_installationpath = VGglobal.get_registry_installationpath("wallboard") + "\\iisfiles\\avatars\\";
    try
  {
    // The manager is disposed in the finally block below whether or not the copy loop succeeds.
    SWConfigDataClientLib.LibManager Manager = new SWConfigDataClientLib.LibManager();
    try
      {
        //authentication using windows user
        if (VGglobal.check_usewindowsuser_in_cds("wallboard"))
          {
        // A configuration switch picks the authentication mode: the process's Windows identity, or
        // the user name and password returned by VGglobal.get_swyxuserinfo.
        VGglobal.global_log_to_file("wallboard", string.Format("Going to cds windowstrusted "), 0, 4);
        Manager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.WindowsTrusted;
      }
      // authentication using swyx user
      else
      {
        VGglobal.global_log_to_file("wallboard", string.Format("Going to cds Swyx user "), 0, 4);
            VGglobal.get_swyxuserinfo("wallboard", ref swyxuserid2, ref username, ref password, true);
        Manager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.Swyx;
        Manager.Username = username;
        Manager.Password = password;
      }
      //get from registry
      Manager.WSBaseUrl = VGglobal.get_registry_swyxadmin("user");

      // get the files facade
      SWConfigDataClientLib.Proxies.Files.FilesFacade fileFacade = Manager.GetFilesFacade();

      // Put these in a specific category
      String[] fileCategories = { SWConfigDataClientLib.Proxies.Files.PreDefinedFileCategory.AvatarBinaryDataForwardLib.ToString() };

      // reader is declared outside the using so the loop can close it explicitly; the using also
      // disposes it.
      SqlDataReader reader;
      String connectionString_users = VGglobal.get_registry_generalconnectionstring("admin");
      using (SqlConnection eventc_users = new SqlConnection(connectionString_users))
    {
      eventc_users.Open();
      // A second connection is needed because the first one is occupied by the open data reader.
      // Without multiple active result sets, one SqlConnection cannot run the UPDATE while that
      // reader is open.
      using (SqlConnection eventc_users2 = new SqlConnection(connectionString_users))
      {
        eventc_users2.Open();
      // Every row of svg_ta_users is scanned.
      String queryString = "select userid, swyxuserid, name from  [dbo].[svg_ta_users]";

      using (SqlCommand command_users = new SqlCommand(queryString, eventc_users))
      {
        command_users.CommandType = CommandType.Text;
        using (reader = command_users.ExecuteReader())
              {
          // Read followed by do/while behaves like a plain while (reader.Read()) loop; an empty
          // table does nothing.
          if (reader.Read())
            {
              do
              {
                  // Rows with a null userid, swyxuserid or name are skipped entirely, so their
                  // avatar column keeps its old value.
                  if (reader.IsDBNull(0) == false && reader.IsDBNull(1) == false &&
                      reader.IsDBNull(2) == false)
                    {
                      userid = reader.GetInt32(0);
                    swyxuserid = reader.GetInt32(1);
                    String knownname = reader.GetString(2);
                    String avatarname = null;
                  // fetch the content
                  try
                    {
                      // Lists the user's files in the avatar category with the "%" name pattern;
                      // only the first entry returned is used.
                      var fileListEntries = fileFacade.GetFileList("%", SWConfigDataClientLib.Proxies.Files.FileScope.Current, fileCategories, swyxuserid, false);

                      // if no result
                      if (fileListEntries.Count == 0)
                        {
                        VGglobal.global_log_to_file("wallboard", string.Format("No avatar bitmap for {0}", userid), 100, 4);
                        // With no avatar, the column is cleared by a statement that has no
                        // parameter. That is why avatarname stays null and no @avatar value is
                        // added below.
                        queryString = string.Format("Update [dbo].[svg_ta_users] set avatar = null where userid = {0}", userid);
                    }
                    else
                    {
                          VGglobal.global_log_to_file("wallboard", string.Format("Avatar bitmap for {0}: {1}", userid, fileListEntries[0].Name, fileListEntries[0]), 100, 4);
                          // take the first result in the returned object 
                          SWConfigDataClientLib.Proxies.Files.FileListEntry fileInformation = fileListEntries[0];

                          // Sign up for reading the source file
                          using (FileStream SourceStream = File.OpenRead(fileFacade.GetIpPbxFile(fileInformation)))
                            {
                              // Copies in 1 KB chunks until Read returns 0 at the end of the
                              // stream. File.Create overwrites an earlier copy with the same name,
                              // so repeated loads keep one file per user and name.
                              byte[] buffer = new byte[1024];
                              int bytesread;

                              // Open the destination file for write
                              using (FileStream DestinationStream = File.Create(svg_installationpath + Convert.ToString(swyxuserid) + "_" + fileInformation.Name))
                              {
                                  // while there is still data in the source stream, write it to the destination stream
                                  while ((bytesread = SourceStream.Read(buffer, 0, buffer.Length)) > 0)
                                  {
                                      DestinationStream.Write(buffer, 0, bytesread);
                                  }

                              }
                            }

                    // The name is stored only after the copy finishes. If the download or write
                    // throws, the catch skips the UPDATE and the column keeps its old value.
                    avatarname = Convert.ToString(swyxuserid) + "_" + fileInformation.Name;
                    queryString = string.Format("Update [dbo].[svg_ta_users] set avatar = @avatar where userid = {0}", userid);
                      }
                      // Runs on the second connection while the reader on the first connection is
                      // still open.
                      using (SqlCommand command_users2 = new SqlCommand(queryString, eventc_users2))
                      {
                        if (avatarname != null)
                        {
                          command_users2.Parameters.AddWithValue("@avatar", avatarname);
                        }
                        command_users2.ExecuteNonQuery();
                      }
                    }
                    // Catch content fetch errors
                    catch (Exception e)
                    {
             // A per-user failure is logged and the loop moves on to the next row.
             VGglobal.global_log_to_file("wallboard", string.Format("Error in get_avatarbitmaps inner function {0} for userid {1}", e.Message, userid), 1200, 0);
                    }
                  }
                  }
                  while (reader.Read());
                  }
                reader.Close();
              }
            } // end command
          } // end connection
        }
        }   // end connection
      finally
      {
          // Releases the configuration client even when the database work throws; that exception
          // then reaches the outer catch.
          Manager.Dispose();
      }
    }   // end global try 
  catch (Exception e)
  {
    VGglobal.global_log_to_file("wallboard", string.Format("Error in get_avatarbitmaps {0}", e.Message), 1200, 0);
    }
  }



    /// <summary>
    /// Builds the login card inside UpdatePanel1. When licensed, it holds a heading, prompt, user
    /// name and password boxes and a button wired to cdslogin. When unlicensed, it holds only the
    /// heading and the licensing message. cdslogin finds these controls with FindControl by the IDs
    /// username, password, login30 and laberror, so those IDs must stay as they are. The last
    /// argument arrives as licensesystem and is forwarded to cdslogin.
    /// </summary>
    protected void create_login_panel(int language, int authorisation, int wallboardtype, bool licensed, int licensesystem)
    {
      bool emm2 = false;
        Panel login30 = new Panel();
        login30.CssClass = "trans";
        login30.ID = "login30";

        Panel pan0 = new Panel();

        pan0.HorizontalAlign = HorizontalAlign.Center;
        pan0.ID = "pan0";
        pan0.BorderWidth = 0;
        pan0.CssClass = "centered";

        // Vertical spacing is added as literal <br /> runs through add_breaks.
        add_breaks(pan0, 2);

        Label lab0 = new Label();
        // Entry 10 is the welcome heading; language numbers outside 0–4 get English from
        // get_tekst.
        lab0.Text = string.Format("<h1>{0}</h1>", get_tekst(language, 10));
        lab0.ID = "lab0";
        pan0.Controls.Add(lab0);

        add_breaks(pan0, 2);

        if (licensed)
        {
            Label lab00 = new Label();
            lab00.Text = get_tekst(language, 11);
            lab00.ID = "lab00";
            pan0.Controls.Add(lab00);

            add_breaks(pan0, 2);

            TextBox username = new TextBox();
            username.ID = "username";
            if (!emm2)
            {
                username.CssClass = "username";
            }
            else
            {
                username.CssClass = "usernameserver";
            }
            username.Attributes["placeholder"] = get_tekst(language, 12);
            // Each key press calls the client function buttonclick with the ID but0, so this
            // string must match the button's ID set below.
            username.Attributes.Add("onkeypress", "buttonclick('but0');");
            pan0.Controls.Add(username);

            add_breaks(pan0, 1);

            TextBox password = new TextBox();
            password.ID = "password";
            password.CssClass = "password";
            // Password mode renders a password input, so the typed value is not echoed and is not
            // written back after a postback.
            password.TextMode = TextBoxMode.Password;
            password.Attributes["placeholder"] = get_tekst(language, 13);
            password.Attributes.Add("onkeypress", "buttonclick('but0');");
            pan0.Controls.Add(password);

            add_breaks(pan0, 2);

            Button but0 = new Button();
            but0.Text = get_tekst(language, 16);
            but0.ID = "but0";
            but0.CssClass = "navbuttons";
          // The lambda captures the language, authorisation, wallboard type and licensesystem
          // values of the request that built the panel. On the login postback, that is the
          // Page_Load of the postback itself.
          but0.Click += (s, e) => cdslogin(s, e, language, authorisation, wallboardtype,licensesystem);
            pan0.Controls.Add(but0);

            add_breaks(pan0, 2);
        }
        // laberror is always added, so cdslogin can later write the invalid-login text into it. It
        // starts empty when licensed and holds entry 15 when unlicensed, in which case there is no
        // button.
        Label laberror = new Label();
        if (licensed)
        {
            laberror.Text = "";
        }
        else
        {
            laberror.Text = get_tekst(language, 15);
        }
        laberror.CssClass = "errormessage";
        laberror.ID = "laberror";
        pan0.Controls.Add(laberror);

        login30.Controls.Add(pan0);

        // Because the panel is Conditional without child triggers, this explicit Update() is what
        // sends the new card to the browser during a partial postback.
        UpdatePanel1.ContentTemplateContainer.Controls.Add(login30);
        UpdatePanel1.Update();
      }




    /// <summary>
    /// Appends one Literal holding number line breaks; for example, 2 gives "&lt;br /&gt;&lt;br
    /// /&gt;". A negative number adds nothing, and zero adds an empty literal.
    /// </summary>
    private void add_breaks(Panel pan, int number)
    {
        String breaks = String.Empty;
        if (number < 0)
        {
            return;
        }
        for (int i = 0; i < number; i++)
        {
            breaks = breaks + "<br />";
        }
        var lit = new Literal();
        lit.Text = breaks;
        pan.Controls.Add(lit);

    }

    /// <summary>
    /// Does nothing; Page_Load disables Timer1, so refreshes come from the client script.
    /// </summary>
    protected void UpdateTimer_Tick(object sender, EventArgs e)
    {
        return;
      }


    /// <summary>
    /// Builds the wallboard JSON for one id by calling svg_sp_wallboardinfo and reading its output
    /// parameters. Being static and marked WebMethod, it can be called from client script as a page
    /// method; Page_Load also calls it directly. On any exception it logs the error and returns
    /// what answer held, normally an empty string.
    /// </summary>
    [WebMethod]
    public static string getwallboarddata(int wallboardid)
    {
        int i;
        String answer = String.Empty;
      int waiting = 0;
      int agentsbusy = 0;
      int agentsavailable = 0;
      int servicelevel = 0;
      int missed = 0;
      int averagewaitingtime = 0;
      int waiting_parameter = 0;
      int agentsbusy_parameter = 0;
      int agav_parameter = 0;
      int avwait_parameter = 0;
      int sele_parameter = 0;
      int missed_parameter = 0;
      // Warning levels: 2 means at or past the threshold, 1 inside the early band before it, and 0
      // below that band. -1 means the threshold was flagged unavailable with -9999. Each level
      // starts at 0.
      int waiting_war = 0;
      int agentsbusy_war = 0;
      int agav_war = 0;
      int avwait_war = 0;
      int sele_war = 0;
      int missed_war = 0;
      // language picks the caption set; if the procedure's value cannot be converted, it stays 0,
      // which is German.
      int language = 0;

      VGglobal.global_log_to_file("wallboard", string.Format("Getwallboarddata for {0}", wallboardid), 100, 4);
        try
        {
            string connectionString = VGglobal.get_registry_generalconnectionstring("wallboard");
            using (SqlConnection eventc = new SqlConnection(connectionString))
            {
                eventc.Open();
        // only take the first wallboard...
        if (wallboardid <= 0)
        {
          // An id of 0 or less selects the lowest configured wallboard id. isnull makes an empty
          // table yield 0, which is then passed to the procedure unchanged.
          string queryString_wallboard2 = string.Format("select isnull(min(wallboardid) , 0) from svg_ta_wallboardconfigurations ");
          using (SqlCommand command1 = new SqlCommand(queryString_wallboard2, eventc))
          {
            command1.CommandType = CommandType.Text;
            wallboardid = (int)command1.ExecuteScalar();
          }
        }

        // Get values via stored procedure
            using (SqlCommand command1 = new SqlCommand("svg_sp_wallboardinfo", eventc))
            {
              // Parameters are added in a fixed order and read back by index: 5–10 are the
              // thresholds, 12 missed, 13 service level, 14 average waiting time, 16 waiting, 18
              // available, 19 busy and 22 subqueue. Inserting or reordering one shifts every index
              // below. Only @wallboardid is an input; the empty start values of the outputs are
              // ignored.
              command1.CommandType = CommandType.StoredProcedure;
          command1.Parameters.AddWithValue("@wallboardid", (int)wallboardid);
          command1.Parameters[0].SqlDbType = System.Data.SqlDbType.Int;
          command1.Parameters[0].Direction = System.Data.ParameterDirection.Input;

          command1.Parameters.AddWithValue("@displayname", "");
                    command1.Parameters[1].SqlDbType = System.Data.SqlDbType.VarChar;
                    // String outputs need an explicit size, and 255 caps the display name that can
                    // come back.
                    command1.Parameters[1].Size = 255;
                    command1.Parameters[1].Direction = System.Data.ParameterDirection.Output;

          command1.Parameters.AddWithValue("@design", "");
                    command1.Parameters[2].SqlDbType = System.Data.SqlDbType.Int;

                    command1.Parameters[2].Direction = System.Data.ParameterDirection.Output;

          command1.Parameters.AddWithValue("@language", "");
                    command1.Parameters[3].SqlDbType = System.Data.SqlDbType.Int;
                    command1.Parameters[3].Direction = System.Data.ParameterDirection.Output;

          command1.Parameters.AddWithValue("@refreshinseconds", "");
                    command1.Parameters[4].SqlDbType = System.Data.SqlDbType.Int;
                    command1.Parameters[4].Direction = System.Data.ParameterDirection.Output;

          command1.Parameters.AddWithValue("@waiting_parameter", "");
                    command1.Parameters[5].SqlDbType = System.Data.SqlDbType.Int;
                    command1.Parameters[5].Direction = System.Data.ParameterDirection.Output;

          command1.Parameters.AddWithValue("@agentsbusy_parameter", "");
                    command1.Parameters[6].SqlDbType = System.Data.SqlDbType.Int;
                    command1.Parameters[6].Direction = System.Data.ParameterDirection.Output;

          command1.Parameters.AddWithValue("@agentsavailable_parameter", "");
                    command1.Parameters[7].SqlDbType = System.Data.SqlDbType.Int;
                    command1.Parameters[7].Direction = System.Data.ParameterDirection.Output;

          command1.Parameters.AddWithValue("@avgwaitingtime_parameter", "");
                    command1.Parameters[8].SqlDbType = System.Data.SqlDbType.Int;
                    command1.Parameters[8].Direction = System.Data.ParameterDirection.Output;

          command1.Parameters.AddWithValue("@servicelevel_parameter", "");
                    command1.Parameters[9].SqlDbType = System.Data.SqlDbType.Int;
                    command1.Parameters[9].Direction = System.Data.ParameterDirection.Output;

          command1.Parameters.AddWithValue("@missed_parameter", "");
                    command1.Parameters[10].SqlDbType = System.Data.SqlDbType.Int;
                    command1.Parameters[10].Direction = System.Data.ParameterDirection.Output;

          command1.Parameters.AddWithValue("@answered", "");
                    command1.Parameters[11].SqlDbType = System.Data.SqlDbType.Int;
                    command1.Parameters[11].Direction = System.Data.ParameterDirection.Output;

          command1.Parameters.AddWithValue("@missed", "");
                    command1.Parameters[12].SqlDbType = System.Data.SqlDbType.Int;
                    command1.Parameters[12].Direction = System.Data.ParameterDirection.Output;

          command1.Parameters.AddWithValue("@servicelevel", "");
                    command1.Parameters[13].SqlDbType = System.Data.SqlDbType.Int;
                    command1.Parameters[13].Direction = System.Data.ParameterDirection.Output;

          command1.Parameters.AddWithValue("@avwaitingtime", "");
                    command1.Parameters[14].SqlDbType = System.Data.SqlDbType.Int;
                    command1.Parameters[14].Direction = System.Data.ParameterDirection.Output;

          command1.Parameters.AddWithValue("@avspeakingtime", "");
                    command1.Parameters[15].SqlDbType = System.Data.SqlDbType.Int;
                    command1.Parameters[15].Direction = System.Data.ParameterDirection.Output;

          command1.Parameters.AddWithValue("@waiting", "");
                    command1.Parameters[16].SqlDbType = System.Data.SqlDbType.Int;
                    command1.Parameters[16].Direction = System.Data.ParameterDirection.Output;

          command1.Parameters.AddWithValue("@longestwaiting", "");
                    command1.Parameters[17].SqlDbType = System.Data.SqlDbType.Int;
                    command1.Parameters[17].Direction = System.Data.ParameterDirection.Output;

          command1.Parameters.AddWithValue("@available", "");
                    command1.Parameters[18].SqlDbType = System.Data.SqlDbType.Int;
                    command1.Parameters[18].Direction = System.Data.ParameterDirection.Output;

          command1.Parameters.AddWithValue("@busy", "");
                    command1.Parameters[19].SqlDbType = System.Data.SqlDbType.Int;
                    command1.Parameters[19].Direction = System.Data.ParameterDirection.Output;

          command1.Parameters.AddWithValue("@wallboardtype", "");
                    command1.Parameters[20].SqlDbType = System.Data.SqlDbType.Int;
                    command1.Parameters[20].Direction = System.Data.ParameterDirection.Output;

          command1.Parameters.AddWithValue("@authorisation", "");
                    command1.Parameters[21].SqlDbType = System.Data.SqlDbType.Int;
                    command1.Parameters[21].Direction = System.Data.ParameterDirection.Output;

          command1.Parameters.AddWithValue("@subqueue", "");
                    command1.Parameters[22].SqlDbType = System.Data.SqlDbType.VarChar;
                    // Size -1 maps to varchar(max), so the subqueue text has no length cap.
                    command1.Parameters[22].Size = -1;
                    command1.Parameters[22].Direction = System.Data.ParameterDirection.Output;

          // Output parameter values can be read once ExecuteNonQuery has returned.
          command1.ExecuteNonQuery();

                    // -9999 marks a threshold as unavailable, and the warning code below maps it
                    // to level -1. Convert.ToInt32 throws on a DBNull output, which ends the
                    // method through the outer catch.
                    if (command1.Parameters[0] != null)
                    {
                        if (command1.Parameters[5] != null)
                        {
                            waiting_parameter = Convert.ToInt32(command1.Parameters[5].Value);
                        }
                        else
                        {
                            waiting_parameter = -9999;
                        }
                        if (command1.Parameters[6] != null)
                        {
                            agentsbusy_parameter = Convert.ToInt32(command1.Parameters[6].Value);
                        }
                        else
                        {
                            agentsbusy_parameter = -9999;
                        }
                        if (command1.Parameters[6] != null)
                        {
                            agav_parameter = Convert.ToInt32(command1.Parameters[7].Value);
                        }
                        else
                        {
                            agav_parameter = -9999;
                        }
                        if (command1.Parameters[8] != null)
                        {
                            avwait_parameter = Convert.ToInt32(command1.Parameters[8].Value);
                        }
                        else
                        {
                            avwait_parameter = -9999;
                        }
                        if (command1.Parameters[9] != null)
                        {
                            sele_parameter = Convert.ToInt32(command1.Parameters[9].Value);
                        }
                        else
                        {
                            sele_parameter = -9999;
                        }
                        if (command1.Parameters[10] != null)
                        {
                            missed_parameter = Convert.ToInt32(command1.Parameters[10].Value);
                        }
                        else
                        {
                            missed_parameter = -9999;
                        }

                        // These current figures are compared with the thresholds below. A null
                        // among them likewise ends in the outer catch.
                        waiting = Convert.ToInt32(command1.Parameters[16].Value);
                        agentsbusy = Convert.ToInt32(command1.Parameters[19].Value);
                        agentsavailable = Convert.ToInt32(command1.Parameters[18].Value);
                        averagewaitingtime = Convert.ToInt32(command1.Parameters[14].Value);
                        servicelevel = Convert.ToInt32(command1.Parameters[13].Value);
                        missed = Convert.ToInt32(command1.Parameters[12].Value);
            try
            {
              language = Convert.ToInt32(command1.Parameters[3].Value);
            }
            catch (Exception e)
            {
              language = 0;
            }
                        // Waiting calls reach level 2 at or above the threshold and level 1 from
                        // half the threshold, rounded up. For example, threshold 5 gives 2 for 5
                        // or more, 1 for 3 or 4 since (5+1)/2 = 3, and 0 for fewer.
                        if (waiting_parameter == -9999)
                        {
                            waiting_war = -1;
                        }
                        else
                        {
                            if (waiting >= waiting_parameter)
                            {
                                waiting_war = 2;
                            }
                            else
                            {

                                if (waiting >= (waiting_parameter + 1) / 2)
                                {
                                    waiting_war = 1;
                                }
                            }
                        }
                        // Busy agents are compared as a rounded percentage of available agents:
                        // (100*busy + available/2) / available. For example, 3 busy and 4
                        // available give (300+2)/4 = 75. With threshold 80 that is level 1 (75 >=
                        // 60); with threshold 70 it is level 2. With no available agents the level
                        // stays 0 and no division happens.
                        if (agentsbusy_parameter == -9999)
                        {
                            agentsbusy_war = -1;
                        }
                        else
                        {
                            if (agentsavailable > 0)
                            {
                                if ((100 * agentsbusy + agentsavailable / 2) / agentsavailable >= agentsbusy_parameter)
                                {
                                    agentsbusy_war = 2;
                                }
                                else
                                {

                                    if ((100 * agentsbusy + agentsavailable / 2) / agentsavailable >= agentsbusy_parameter - 20)
                                    {
                                        agentsbusy_war = 1;
                                    }
                                }
                            }
                        }

                        // Available agents warn when there are too few. Level 2 applies at or
                        // below the threshold. Level 1 applies up to a bound of 1 for threshold 0,
                        // 2 for threshold 1, and threshold*1.3+0.5 otherwise. For example,
                        // threshold 4 gives 5.7, so 4 or fewer is 2, 5 is 1 and 6 or more is 0.
                        if (agav_parameter == -9999)
                        {
                            agav_war = -1;
                        }
                        else
                        {
                            if (agentsavailable <= agav_parameter)
                            {
                                agav_war = 2;
                            }
                            else
                            {
                                double dvalofsel1;
                                switch (agav_parameter)
                                {
                                    case 0: { dvalofsel1 = 1; } break;
                                    case 1: { dvalofsel1 = 2; } break;
                                    default: { dvalofsel1 = (agav_parameter) * 1.3 + 0.5; }
                                            break;
                                }
                                if (agentsavailable <= dvalofsel1)
                                {
                                    agav_war = 1;
                                }
                            }
                        }

                        // Average waiting time reaches level 2 at or above the threshold and level
                        // 1 from 75% of it plus 0.5. For example, threshold 60 gives 45.5, so
                        // 46–59 is 1, 60 or more is 2, and 45 or less is 0.
                        if (avwait_parameter == -9999)
                        {
                            avwait_war = -1;
                        }
                        else
                        {
                            if (averagewaitingtime >= avwait_parameter)
                            {
                                avwait_war = 2;
                            }
                            else
                            {
                                if (averagewaitingtime >= avwait_parameter * (0.75) + 0.5)
                                {
                                    avwait_war = 1;
                                }
                            }
                        }
                        // Service level warns when it is low. Level 2 applies at or below the
                        // threshold, and level 1 up to halfway between the threshold and 101,
                        // using integer division. For example, threshold 80 gives 80 + 21/2 = 90,
                        // so 80 or less is 2, 81–90 is 1 and 91 or more is 0.
                        if (sele_parameter == -9999)
                        {
                            sele_war = -1;
                        }
                        else
                        {
                            if (servicelevel <= sele_parameter)
                            {
                                sele_war = 2;
                            }
                            else
                            {
                                if (servicelevel <= sele_parameter + (101 - sele_parameter) / 2)
                                {
                                    sele_war = 1;
                                }
                            }
                        }

                        // Missed calls use the same rule as waiting calls: threshold 4 gives 2 for
                        // 4 or more and 1 for 2 or 3, since (4+1)/2 = 2.
                        if (missed_parameter == -9999)
                        {
                            missed_war = -1;
                        }
                        else
                        {
                            if (missed >= missed_parameter)
                            {
                                missed_war = 2;
                            }
                            else
                            {
                                if (missed >= (missed_parameter + 1) / 2)
                                {
                                    missed_war = 1;
                                }
                            }
                        }
                        // A threshold of -100, -101 or -102 sets the level to 0, 1 or 2 through
                        // (p+100)*-1; for example, -102 gives 2. These run after the comparisons,
                        // so they override whatever those computed.
                        if (waiting_parameter >= -102 && waiting_parameter <= -100)
                        {
                            waiting_war = (waiting_parameter + 100) * -1;
                        }
                        if (agentsbusy_parameter >= -102 && agentsbusy_parameter <= -100)
                        {
                            agentsbusy_war = (agentsbusy_parameter + 100) * -1;
                        }
                        if (agav_parameter >= -102 && agav_parameter <= -100)
                        {
                            agav_war = (agav_parameter + 100) * -1;
                        }
                        if (avwait_parameter >= -102 && avwait_parameter <= -100)
                        {
                            avwait_war = (avwait_parameter + 100) * -1;
                        }
                        if (sele_parameter >= -102 && sele_parameter <= -100)
                        {
                            sele_war = (sele_parameter + 100) * -1;
                        }
                        if (missed_parameter >= -102 && missed_parameter <= -100)
                        {
                            missed_war = (missed_parameter + 100) * -1;
                        }

                       // The display name is HTML-decoded and passed through
                       // VGglobal.adjust_string_for_json before it is placed inside quotes.
                       string displayname = System.Web.HttpUtility.HtmlDecode(Convert.ToString(command1.Parameters[1].Value));
                       displayname = VGglobal.adjust_string_for_json(displayname);

                       // The JSON is assembled by hand. {{ is a literal brace, and every value is
                       // quoted. Service level and the warning levels come from the locals, while
                       // the other figures are the raw output values. The subqueue text {27} goes
                       // in unquoted after a space, so for the result to parse it must be empty or
                       // begin with a comma and more members. The key is spelled avwati_war, and
                       // readers must use that spelling.
                       answer = string.Format("{{\"displayname\":\"{0}\",\"design\":\"{1}\",\"language\":\"{2}\",\"refreshinseconds\":\"{3}\",\"waiting_parameter\":\"{4}\",\"agentsbusy_parameter\":\"{5}\",\"agentsavailable_parameter\":\"{6}\",\"averagewaitingtime_parameter\":\"{7}\",\"servicelevel_parameter\":\"{8}\",\"missed_parameter\":\"{9}\",\"answered\":\"{10}\",\"missed\":\"{11}\",\"servicelevel\":\"{12}\",\"avwaitingtime\":\"{13}\",\"avspeakingtime\":\"{14}\",\"waiting\":\"{15}\",\"longestwaiting\":\"{16}\",\"available\":\"{17}\",\"busy\":\"{18}\",\"waiting_war\":\"{19}\",\"agentsbusy_war\":\"{20}\",\"agav_war\":\"{21}\",\"avwati_war\":\"{22}\",\"sele_war\":\"{23}\",\"missed_war\":\"{24}\",\"wallboardtype\":\"{25}\",\"authorisation\":\"{26}\" {27}",
                            displayname, command1.Parameters[2].Value, command1.Parameters[3].Value, command1.Parameters[4].Value, command1.Parameters[5].Value,
                            command1.Parameters[6].Value, command1.Parameters[7].Value, command1.Parameters[8].Value, command1.Parameters[9].Value, command1.Parameters[10].Value,
                            command1.Parameters[11].Value, command1.Parameters[12].Value, servicelevel, command1.Parameters[14].Value, command1.Parameters[15].Value,
                            command1.Parameters[16].Value, command1.Parameters[17].Value, command1.Parameters[18].Value, command1.Parameters[19].Value, waiting_war,
                            agentsbusy_war, agav_war, avwait_war, sele_war, missed_war,command1.Parameters[20].Value, command1.Parameters[21].Value, command1.Parameters[22].Value);

            // Captions 0–9 become blocktext1–blocktext10, then entries 17 and 18 become
            // blocktext11 and blocktext12. Only after these does the closing brace end the object
            // left open by the format string.
            for (i = 0; i < 10; i++)
            {
               answer += string.Format(", \"blocktext{0}\":\"{1}\"", i + 1, get_tekst(language, i));
            }
            answer += string.Format(", \"blocktext{0}\":\"{1}\"", 11, get_tekst(language, 17));
            answer += string.Format(", \"blocktext{0}\":\"{1}\"", 12, get_tekst(language, 18));

            answer += "}";

                        // Parameters[0] holds the id actually used, after the lowest-id lookup.
                        String displayprint = string.Format("Getting information for wallboardid {0}:  {1}  ", command1.Parameters[0].Value, answer);

            VGglobal.global_log_to_file("wallboard", displayprint,
                        200, 4); 
            }
                    else
                    {

                        // Fixed reply that carries none of the keys Page_Load reads, so Page_Load
                        // keeps its defaults.
                        answer = "{ \"wallboardinfo:\" { \"noinfo\":\"1\" } }";
                    }
                
                }
            }
        }
        catch (Exception e)
        {
      // Any exception, such as a failed connection or a null output, is logged here, and the
      // method returns whatever answer held at that point.
      VGglobal.global_log_to_file("wallboard", string.Format("Error in svg_sp_wallboardinfo {0}", e.Message), 1200, 0);
        }
        return answer;
    }
    /// <summary>
    /// Maps language 0 to German, 1 English, 2 Dutch, 3 French and 4 Italian, and any other number
    /// to English, then returns entry nr. nr is not range-checked, so a value of 19 or more throws
    /// IndexOutOfRangeException.
    /// </summary>
    private static string get_tekst(int language, int nr)
    {

        switch (language)
        {
            case 0:
                {
                    return german[nr];
                }
            case 1:
                {
                    return english[nr];
                }
            case 2:
                {
                    return dutch[nr];
                }
            case 3:
                {
                    return french[nr];
                }
            case 4:
                {
                    return italian[nr];
                }

            default:

                {
                    return english[nr];
                }
        }
    }

  /// <summary>
  /// Handles the login button. It reads the typed user name and password and asks the configuration
  /// service whether that user holds the required roles. Unless the wallboard needs authorisation 2
  /// and the checks failed, it hides login30, shows Wallboardcontent and starts getdata(). If a
  /// service call throws, authorisation 1 gets a second try through VGglobal.check_swyx_userlogin;
  /// otherwise the invalid-login text (entry 14) appears.
  /// </summary>
  protected virtual void cdslogin(object sender22, EventArgs e, int language, int authorisation, int wallboardtype, int licensesystem)
      {
    VGglobal.global_log_to_file("wallboard", "cdslogin handler", 66, 4);
    // step records how far the role lookup got, and the catch logs it with the exception message.
    int step = 1;

    String password = string.Empty;
      String username = string.Empty;
      String token = string.Empty;
      Boolean userok = true;
      try
      {
        try
        {
        Boolean swyxwallboard_ok = true;
        VGglobal.global_log_to_file("wallboard", string.Format("swyx server: {0}", VGglobal.get_registry_swyxadmin("wallboard")), 44, 4);
        SWConfigDataClientLib.LibManager Manager = new SWConfigDataClientLib.LibManager();
          Manager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.Swyx;
          Manager.WSBaseUrl = VGglobal.get_registry_swyxadmin("wallboard");

          // These are the IDs create_login_panel assigns. The controls exist on this postback
          // because Page_Load rebuilt the panel before the click event runs, and their Text holds
          // the posted values.
          TextBox us = (TextBox)this.Page.FindControl("username");
          TextBox pa = (TextBox)this.Page.FindControl("password");
          if (us != null)
          {
            username = us.Text;
          }
          else
          {
            VGglobal.global_log_to_file("wallboard", string.Format("no username found"), 44, 0);
          }

          if (pa != null)
          {
            password = pa.Text;
          }
          else
          {
            VGglobal.global_log_to_file("wallboard", string.Format("no password found"), 44, 0);
          }
          // authentication using the swyx username
        
            Manager.Username = username;
            // Only the user name goes to the log; the password is masked as ****.
            Manager.Password = password;
          VGglobal.global_log_to_file("wallboard", string.Format("swyx server: {0} username {1} password = ****", VGglobal.get_registry_swyxadmin("wallboard"), username), 44, 4);

          // userok needs both the WallboardUser and AdminRO roles. If either call throws, control
          // goes to the outer catch.
          if (Manager.HasCurrentUserRole(SWConfigDataClientLib.WSConfigManager.BuildInRoles.WallboardUser) &&  Manager.HasCurrentUserRole(SWConfigDataClientLib.WSConfigManager.BuildInRoles.AdminRO) )
          {
            userok = true;
          }
          else
          {
            userok = false;
          }

          // check for tenants....
               if (licensesystem == 3)
          {
								// When licensesystem is 3 and the wallboard requires authorisation
								// 2, the tenant role check replaces the result above. A super
								// admin or manager is admitted, and anyone else is refused.
								// role22, portal_access22 and tenant_adm22 are read but do not
								// affect the decision.
								if  ((authorisation == 2))
											{
													VGglobal.global_log_to_file("wallboard", string.Format("Checking tenant admiitance", 55), 1144, 4);
													SWConfigDataClientLib.Proxies.Admin.AdminFacade adminFacade = Manager.GetAdminFacade();
													string role22;
													Boolean manager22;
													Boolean portal_access22;
													Boolean tenant_adm22;  // not used
													Boolean superadm22;
													adminFacade.GetCurrentUserRoles(out role22, out manager22, out portal_access22, out tenant_adm22, out superadm22);
													if ((superadm22  || manager22))
													{
														VGglobal.global_log_to_file("wallboard", string.Format("Checking tenant admittance user_ok=true", 55), 11144, 4);
														userok = true;
													}
													else
													{
														VGglobal.global_log_to_file("wallboard", string.Format("Checking tenant admittance user_ok=false", 55), 21144, 4);
														userok = false;
													}
											}	 
            }// licencesystem 3



													// security:check if user is member of USeradmin
          step = 10;

            VGglobal.global_log_to_file("wallboard", string.Format("after getgroupenum: {0}", 55), 44, 4);
            // get the role name of userAdmin
        step = 100;
        // Finds the ID of the role named UserAdminRW, compared case-insensitively, and only logs
        // it; userok is not changed. Steps 100–106 mark each stage for the error log.
        SWConfigDataClientLib.Proxies.Security.RoleEnum roleEnum = Manager.GetRoleEnum();
        step = 101;
          roleEnum.ExecuteAllFilter(new SWConfigDataClientLib.Data.OrderByList());
        step = 102;
          int Useradminprofileid = 0;
        step = 103;
        foreach (SWConfigDataClientLib.Proxies.Security.RoleEntry  i22 in roleEnum.PrimaryCollection)
          {
            step = 104;
            if (String.Compare(i22.Name, "UserAdminRW", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
              step = 105;
              Useradminprofileid = i22.RoleID;
              break;
            }
          }
          step = 106;
          VGglobal.global_log_to_file("wallboard", string.Format("Useradminprofileid = {0} for user {1}", Useradminprofileid, username), 2233, 4);
          // Only authorisation 2 can be refused here. For any other value the content is shown
          // even when userok is false, because no further check follows.
          if ((authorisation == 2) && (userok == false))
          {
            Label labelerror = (Label)this.Page.FindControl("laberror");
            if (labelerror != null)
            {
              labelerror.Text = get_tekst(language, 14);
              // The panel is Conditional, so without Update() the error text would not reach the
              // browser in the partial postback.
              UpdatePanel1.Update();
            }
            else
            {
              VGglobal.global_log_to_file("wallboard", "laberror not found", 8, 0);
            }
            return;

          }

         
            // Success path: hides the login card, shows the content block and starts the client
            // refresh, all within the same partial update.
            Panel login30 =
                    (Panel)this.Page.FindControl("login30");
            if (login30 != null)
            {
                login30.Style.Add("display", "none");
            }

            System.Web.UI.HtmlControls.HtmlGenericControl Wallboardcontent =
               (System.Web.UI.HtmlControls.HtmlGenericControl)
               this.Page.FindControl("Wallboardcontent");
            if (Wallboardcontent != null) { Wallboardcontent.Style.Add("display", "block"); }
           
            UpdatePanel1.Update();
            String script_text = String.Format("getdata();");
            ScriptManager.RegisterStartupScript(this.Page, typeof(long), "clientScriptLength", script_text, true);
            
        }
      catch (Exception v)
      {
        // check if the error is because it is a normal swyx user and authorisation = 1
        if (authorisation == 1)
        {
                // Fallback for authorisation 1 after a configuration-service call threw. A
                // successful login through VGglobal.check_swyx_userlogin shows the content the
                // same way as the success path and returns.
                try
                {
                    if (VGglobal.check_swyx_userlogin("wallboard", username, password) == true)
                    {
                        Panel login30 =
                       (Panel)this.Page.FindControl("login30");
                        if (login30 != null)
                        {
                            login30.Style.Add("display", "none");
                        }

                        System.Web.UI.HtmlControls.HtmlGenericControl Wallboardcontent =
                           (System.Web.UI.HtmlControls.HtmlGenericControl)
                           this.Page.FindControl("Wallboardcontent");
                        if (Wallboardcontent != null) { Wallboardcontent.Style.Add("display", "block"); }

                        UpdatePanel1.Update();
                        String script_text = String.Format("getdata();");
                        ScriptManager.RegisterStartupScript(this.Page, typeof(long), "clientScriptLength", script_text, true);
                        return;
                    }

                }
                catch (Exception e3)
                {
                    VGglobal.global_log_to_file("wallboard", string.Format("Error in checking normal user with {0}", e3.Message), 775, 0);
                }
            }       
        // Reached when the fallback does not apply, returns false or throws: the invalid-login
        // text is shown and the failure is logged together with the step value.
        Label labelerrio = (Label)this.Page.FindControl("laberror");
        if (labelerrio != null)
        {
          labelerrio.Text = get_tekst(language, 14);
          UpdatePanel1.Update();
        }
        else
        {
            VGglobal.global_log_to_file("wallboard", "laberror not found", 8, 0);
            }
            VGglobal.global_log_to_file("wallboard", string.Format("{1} Error in cds routine {0}, logging in not succesful", v.Message, step), 8, 4);
      }
    }
    finally
    {
       // Logged on every exit from the handler, including the early returns.
       VGglobal.global_log_to_file("wallboard", "setting userreaction 2 before setting timer", 88888, 4);

    }

      }

  /// <summary>
  /// Page method that lets client script write to the same wallboard log with a log level it
  /// chooses.
  /// </summary>
  [WebMethod]
  public static void log_to_file(string message, int loglevel)
    {
      VGglobal.global_log_to_file("wallboard", message,  99999, loglevel);

    }
}
