/*
 * Handles the admin page's SMTP and data-retention settings. Checkbox handlers switch credential
 * textboxes on or off. The SMTP save handler opens one SqlConnection and uses it for three steps
 * in order. get_smtpsconfigurationid finds or seeds the configuration row, check_passwd reports
 * whether that row already stores a password, and the handler then updates or inserts the row. The
 * retention save handler writes three day counts into svg_ta_globalsettings, one setting at a
 * time. Problems are written through VGglobal.global_log_to_file, and the user sees localized
 * texts from get_tekst.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using System.Web.Security;

using System.Data.SqlClient;
using System.Net.Mail;
using SWConfigDataClientLib;

public partial class adminvg : System.Web.UI.Page {
    #region Other events

    /// <summary>
    /// Checking the box enables the smtpusername and smtppassword textboxes, and unchecking it
    /// disables them. Nothing changes if sender is null, because the cast then yields null.
    /// </summary>
    private void Enabauth_CheckedChanged(object sender, System.EventArgs e) {
        
	
		CheckBox currentcheckbox = ((CheckBox)(sender));
		VGglobal.global_log_to_file("admin","Enabauth_CheckedChanged",7134,4);
		if ( currentcheckbox != null ) {
			TextBox currentusername;
			TextBox currentpassword;
			// Page.FindControl looks the IDs up on the page. If either textbox is missing, neither
			// is touched and a level-0 log entry is written instead.
			currentusername = (TextBox)(Page.FindControl("smtpusername"));
			currentpassword = (TextBox)(Page.FindControl("smtppassword"));
			
			if (currentusername != null && currentpassword != null) {
				if (currentcheckbox.Checked == true) {
					VGglobal.global_log_to_file("admin","Enabauth_CheckedChanged: enabled",7135,4);
					currentusername.Enabled = true;
					currentpassword.Enabled = true;
				} else {
					VGglobal.global_log_to_file("admin","Enabauth_CheckedChanged: disabled",7135,4);
					currentusername.Enabled = false;
					currentpassword.Enabled = false;
				}
			} else {
				VGglobal.global_log_to_file("admin",
		 "Enabauth_CheckedChanged: textboxes not found",7134,0);
			}
		}
    }

  

    /// <summary>
    /// Works like Enabauth_CheckedChanged but for the ldapusername and ldappassword textboxes. Its
    /// log texts are the same as Enabauth's, so the log text alone does not tell which handler ran.
    /// </summary>
    private void ldapEnabauth_CheckedChanged(object sender, System.EventArgs e) {
        
	
		CheckBox currentcheckbox = ((CheckBox)(sender));
		VGglobal.global_log_to_file("admin","ldapEnabauth_CheckedChanged",7134,4);
		if ( currentcheckbox != null ) {
			TextBox currentusername;
			TextBox currentpassword;
			currentusername = (TextBox)(Page.FindControl("ldapusername"));
			currentpassword = (TextBox)(Page.FindControl("ldappassword"));
			
			if (currentusername != null && currentpassword != null) {
				if (currentcheckbox.Checked == true) {
					VGglobal.global_log_to_file("admin","Enabauth_CheckedChanged: enabled",7135,4);
					currentusername.Enabled = true;
					currentpassword.Enabled = true;
				} else {
					VGglobal.global_log_to_file("admin","Enabauth_CheckedChanged: disabled",7135,4);
					currentusername.Enabled = false;
					currentpassword.Enabled = false;
				}
			} else {
				VGglobal.global_log_to_file("admin",
		 "Enabauth_CheckedChanged: textboxes not found",7134,0);
			}
		}
    }
   
   #endregion

    #region Admin SMTP events
    /// <summary>
    /// Returns the id of the SMTP configuration row to edit, and sets newone when it had to insert
    /// a row. If the table is empty, it seeds a 'default configuration' row from the global config
    /// entry. On any failure it returns whatever id it last held: -1 if the table was empty and the
    /// insert failed, or 0 if the first query threw.
    /// </summary>
    private int get_smtpsconfigurationid(System.Data.SqlClient.SqlConnection con, ref bool newone) {
		string SqlCommand;
		string insValues;
		
		int smtpconfigurationid = 0;
		string mailserver = String.Empty;
		int port = 0;
		bool portisNull = true;
		bool mailserverisnull = true;
		bool usesslisnull = true;
		bool enableauthisnull = true;
		bool orgadrisnull = true;
		// Holds the UseSMTPAuthentication flag read from the global config entry, not a user name.
		bool username = false;
		bool usessl = false;
		bool smtpusernameisnull = true;
		string smtpusername = String.Empty;
		string orgadr = String.Empty;

		

		try {
			newone = false;
			// min() over an empty table yields NULL, and the CASE turns it into -1 so
			// Convert.ToInt32 always gets a number.
			SqlCommand = "select case when min(smtpconfigurationid) is null then -1 else min(smtpconfigurationid) end from dbo.svg_ta_smtpconfigurations";
			using (System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(SqlCommand, con)) {
				cmd.CommandType = System.Data.CommandType.Text;
				smtpconfigurationid = Convert.ToInt32(cmd.ExecuteScalar());
			}
			// Only a positive id counts as an existing row. For example, -1 from an empty table
			// falls through to seeding.
			if (smtpconfigurationid > 0) {
				VGglobal.global_log_to_file("admin", String.Format("get_smtpsconfigurationid smtp id found = {0} ", smtpconfigurationid), 22, 4);
				return smtpconfigurationid;
			}

			// A failure here is only logged and the insert still runs. Every isnull flag starts
			// true, so if GetGlobalConfigEntry throws, the row gets just its name.
			try {
				using (SWConfigDataClientLib.LibManager cm = new SWConfigDataClientLib.LibManager()) {
					cm.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.forceCurrentUser;
					cm.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
					// The service is called with the credentials kept in the session under
					// "username" and "password".
					cm.Username = Convert.ToString(Session["username"]);
					cm.Password = Convert.ToString(Session["password"]);

					
					SWConfigDataClientLib.Proxies.GlobalConfig.GlobalConfigEntry entry = cm.GetGlobalConfigEntry();
					mailserverisnull = entry.IsMailServerNull;
					if (mailserverisnull != true) {
						mailserver = entry.MailServer;
					}
					portisNull = entry.IsSmtpPortNull;
					if (portisNull == true) {
						port = 0;
					} else {
						port = entry.SmtpPort;
					}
					smtpusernameisnull = entry.IsSMTPUserNull;
					if (smtpusernameisnull != true) {
						smtpusername = entry.SMTPUser;
					}
					enableauthisnull = entry.IsUseSMTPAuthenticationNull;
					if (enableauthisnull != true) {
						username = entry.UseSMTPAuthentication;
					}
					usesslisnull = entry.IsSmtpWithTlsNull;
					if (usesslisnull != true) {
						usessl = entry.SmtpWithTls;
					}
					orgadrisnull = entry.IsVoiceMailSenderAddressNull;
					if (orgadrisnull != true) {
						orgadr = entry.VoiceMailSenderAddress;
					}
				}
			} catch (Exception e) {
				VGglobal.global_log_to_file("admin", String.Format("Error in retrieving SMTP information from Swyxware: {0}", e.Message), 4581, 0);
			}
			// newone is set before the insert runs, so the caller sees true even if the insert
			// below throws.
			newone = true;
			// The column list and the values list are built side by side. Each optional field
			// appends its column and its value in the same step, which keeps the two lists
			// aligned.
			SqlCommand = "insert into svg_ta_smtpconfigurations ([name]";
			insValues = String.Format("values ('default configuration'");
			
			if (mailserverisnull != true) {
				SqlCommand += ", [server]";
				insValues += ", @server";
			}
			if (portisNull != true) {
				SqlCommand += ", [port]";
				insValues += String.Format(", '{0}'", port);
			}
			if (enableauthisnull != true) {
				SqlCommand += ", [authorisation]";
				// authorisation packs the authentication flag times 2 plus the TLS flag. For
				// example, auth on with TLS off gives 2, both on give 3, and auth off with TLS on
				// gives 1. The whole value is left out when the auth flag is null, even if TLS was
				// read.
				insValues += String.Format(", '{0}'", (username ? 1 : 0) * 2 + (usessl ? 1 : 0));
			}
			if (smtpusernameisnull != true) {
				SqlCommand += ", [username]";
				insValues += ", @username";
			}
			if (orgadrisnull != true) {
				SqlCommand += ", [from]";
				insValues += ", @from";
			}
			
			// Example: with only the server and sender known, this gives "insert into
			// svg_ta_smtpconfigurations ([name], [server], [from]) values ('default
			// configuration', @server, @from)".
			SqlCommand = SqlCommand + ") " + insValues + ")";
			using (System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(SqlCommand, con)) {
				cmd.CommandType = System.Data.CommandType.Text;
				if (mailserverisnull != true) {
					cmd.Parameters.AddWithValue("@server", mailserver.Trim());
				}
				if (smtpusernameisnull != true) {
					cmd.Parameters.AddWithValue("@username", smtpusername.Trim());
				}
				if (orgadrisnull != true) {
					cmd.Parameters.AddWithValue("@from", orgadr.Trim());
				}
				cmd.ExecuteNonQuery();
			}
			// This runs on the same connection right after the insert, so @@IDENTITY refers to the
			// identity generated in this session.
			SqlCommand = String.Format("SELECT CAST(@@IDENTITY AS INT)");
			VGglobal.global_log_to_file("admin", SqlCommand, 8888, 4);
			using (System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(SqlCommand, con)) {
				smtpconfigurationid = Convert.ToInt32(cmd.ExecuteScalar());
			}
		} catch (Exception e) {
			// The message goes to the wizard error display as well as the log. The id is then
			// returned as it stood when the exception hit.
			create_wizarderrormessage(e.Message);
			VGglobal.global_log_to_file("admin", String.Format("Error in creating smtp configuration: {0} ", e.Message), 1039, 0);
		}
		VGglobal.global_log_to_file("admin", String.Format("get_smtpsconfigurationid smtp created with id  = {0} ", smtpconfigurationid), 22, 4);
		return smtpconfigurationid;

    }

    /// <summary>
    /// Returns true only when the row with cursmtpid has a non-null password. If no row matches,
    /// ExecuteScalar returns null and Convert.ToInt32 turns that into 0, so the result is false.
    /// Any exception also leaves it false.
    /// </summary>
    private bool check_passwd(System.Data.SqlClient.SqlConnection con, int cursmtpid) {
        string SqlCommand = string.Empty;
        bool pwordpresent = false;
        int nüll = 0;

		try {
			// cursmtpid is an int, so formatting it into the SQL text inserts only digits.
			SqlCommand = String.Format("select case when password is null then 0 else 1 end from svg_ta_smtpconfigurations where smtpconfigurationid = {0} ",cursmtpid);
			VGglobal.global_log_to_file("admin", SqlCommand, 8888, 4);
			using (System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(SqlCommand, con)) {
				nüll = Convert.ToInt32(cmd.ExecuteScalar());
				if (nüll == 0) {
					pwordpresent = false;
					VGglobal.global_log_to_file("admin",String.Format("checkpasswd returning false for id {0}",cursmtpid),55,4);
				} else {
					pwordpresent = true;
					VGglobal.global_log_to_file("admin",String.Format("checkpasswd returning true for id {0}",cursmtpid),55,4);
				}

			}


		}
		catch ( Exception e ) {
			create_wizarderrormessage(e.Message);
			VGglobal.global_log_to_file("admin", e.Message, 45, 0);
            VGglobal.global_log_to_file("admin", SqlCommand, 44, 0);

      }


        return pwordpresent;
    }

    /// <summary>
    /// Checks the form in this order: server, port, sender address, then address format. It then
    /// opens a connection and gets or creates the configuration row before checking the username
    /// and password. As a result, a default row can be seeded even when the save is then rejected.
    /// Finally it encrypts any entered password and updates or inserts the row.
    /// </summary>
    private void Adminsmtptsave_Click1(object sender, System.EventArgs e) {
       
		VGglobal.global_log_to_file("admin", "Adminsmtptsave_Click1", 556, 4);

        string SqlCommand = String.Empty;
		string insvalues = String.Empty;
		
		int smtpconfigurationid = 0;
		bool newone = false;
		// This buffer is replaced by the result of encrypt_password only when a password was
		// typed. Otherwise it is never bound.
		byte[] password = new byte[512];
		bool pwordpresent = false;
		
        try {

            TextBox smtpmailserver;
			TextBox smtpport;
			TextBox orgadr;
			TextBox smtpusername;
			TextBox smtppassword;
			CheckBox usessl;
			CheckBox enableauth;

			smtpmailserver = (TextBox)(Page.FindControl("mailserver"));
			smtpport = (TextBox)(Page.FindControl("smtpport"));
			orgadr = (TextBox)(Page.FindControl("orgadr"));
			smtpusername = (TextBox)(Page.FindControl("smtpusername"));
			smtppassword = (TextBox)(Page.FindControl("smtppassword"));
			usessl = (CheckBox)(Page.FindControl("usessl"));
			enableauth = (CheckBox)(Page.FindControl("enableauth"));


			if (smtpmailserver != null &&
				smtpport != null &&
				orgadr != null &&
				smtpusername != null &&
				smtppassword != null &&
				usessl != null &&
				enableauth != null) {
				VGglobal.global_log_to_file("admin", "ID's found", 556, 4);
				// Each failed check shows a get_tekst message and returns before any database
				// work.
				if (smtpmailserver.Text.Trim().Length == 0) {
					create_adminerrormessage(get_tekst(260));
					return;
				}
				if (smtpport.Text.Trim().Length == 0) {
					create_adminerrormessage(get_tekst(261));
					return;
				}
				if (orgadr.Text.Trim().Length == 0) {
					create_adminerrormessage(get_tekst(262));
					return;
				}
				string tocheck = orgadr.Text.Trim();
				
				if (ismailaddress_ok(tocheck) == false) {
					// Text 272 carries a {0} placeholder, which is replaced with the rejected
					// address.
					create_adminerrormessage(get_tekst(272).Replace("{0}",tocheck));
					return;
				}
				
				string connectionString = VGglobal.get_registry_generalconnectionstring("admin");
				using (System.Data.SqlClient.SqlConnection con = new System.Data.SqlClient.SqlConnection(connectionString)) {
					con.Open();
					newone = false;
					smtpconfigurationid = get_smtpsconfigurationid(con, ref newone);
					if (enableauth.Checked == true ) {
						if (smtpusername.Text.Trim().Length == 0 ) {
							create_adminerrormessage(get_tekst(263));
							return;
						}
					}
					// A password is required only when authentication is checked and the row has
					// no stored one. If the box is left empty, the password column is left out of
					// the statement, so the stored password stays.
					if (enableauth.Checked == true ) {
						if (check_passwd(con, smtpconfigurationid) == false) {
							if (smtppassword.Text.Trim().Length == 0) {
								create_adminerrormessage(get_tekst(264));
								return;
							}
						}
					}
					// A typed password is encrypted and saved even when authentication is
					// unchecked.
					if (smtppassword.Text.Trim().Length > 0) {
						password = VGglobal.encrypt_password("admin", con, smtppassword.Text.Trim(),1,6);
						pwordpresent = true;
					}
					// The insert path is taken only when the helper returned less than 1, meaning
					// seeding failed. For example, it returns -1 when the table was empty and the
					// seed insert threw.
					if (smtpconfigurationid < 1) {
						SqlCommand = String.Format("insert into svg_ta_smtpconfigurations ([server], [port], [from],[authorisation] ");
						// Same packing as in the seed row. With enableauth checked and usessl
						// unchecked, the value is '2'.
						insvalues = String.Format(" values (@server, @port, @from, '{0}'",
							 (enableauth.Checked ? 1 : 0) * 2 + (usessl.Checked ? 1 : 0));

						if (smtpusername.Text.Trim().Length > 0) {
							SqlCommand += ", [username]";
							insvalues += ", @username";
						}
						if (pwordpresent == true ) {
							SqlCommand += ", [password]";
							insvalues += ", @parpw";
						}
						SqlCommand = SqlCommand + ")" +  insvalues + ")";
					}
					else {
						SqlCommand = "update svg_ta_smtpconfigurations set ";
						SqlCommand += "[server] = @server ";
						SqlCommand += ", [port] = @port ";
						SqlCommand += ", [from] = @from ";
						SqlCommand += String.Format(", [authorisation] = '{0}' ",
							 (enableauth.Checked ? 1 : 0) * 2 + (usessl.Checked ? 1 : 0));
						// The update path tests the untrimmed username length and binds untrimmed
						// server, sender and username values. The insert path tests and binds
						// trimmed ones.
						if (smtpusername.Text.Length > 0 ) {
							SqlCommand += ", [username] = @username ";
						}
						if (pwordpresent == true) {
							SqlCommand += String.Format(", [password] = @parpw ");
						}
						// The id is an int formatted into the text, and the WHERE clause restricts
						// the update to that configuration row.
						SqlCommand += String.Format(" where smtpconfigurationid = {0}", smtpconfigurationid);
					}
						using (System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(SqlCommand, con)) {
							VGglobal.global_log_to_file("admin", SqlCommand, 344, 4);
							bool isinsert = smtpconfigurationid < 1;
							// isinsert repeats the branch test above, so each statement gets the
							// trimmed or untrimmed values that match its path.
							cmd.Parameters.AddWithValue("@server", isinsert ? smtpmailserver.Text.Trim() : smtpmailserver.Text);
							cmd.Parameters.AddWithValue("@port", smtpport.Text);
							cmd.Parameters.AddWithValue("@from", isinsert ? orgadr.Text.Trim() : orgadr.Text);
							cmd.Parameters.AddWithValue("@username", isinsert ? smtpusername.Text.Trim() : smtpusername.Text);
							if (pwordpresent == true) {
								// add the password converted to blob
								cmd.CommandType = CommandType.Text;
								// The encrypted bytes are bound as a byte array, so they are sent
								// as binary data for the password column.
								cmd.Parameters.AddWithValue("@parpw", password);
							}
							cmd.ExecuteNonQuery();
							// The success text appears only if ExecuteNonQuery returned without an
							// exception.
							create_adminsavemessage(get_tekst(294));
						}
				}
			} else {
				// The user gets one generic message, and each missing control ID is logged
				// separately.
				VGglobal.global_log_to_file("admin", "Internal error ID not found", 33, 0);
				create_adminerrormessage(get_tekst(265));
				if (smtpmailserver == null) {
					VGglobal.global_log_to_file("admin", "id mailserver not found", 1001, 0);
                }
				if (smtpport == null) {
					VGglobal.global_log_to_file("admin", "id smtpport not found", 1001, 0);
				}
				if (orgadr == null) {
					VGglobal.global_log_to_file("admin", "id orgadr not found", 1001, 0);
				}
				if (smtpusername == null) {
					VGglobal.global_log_to_file("admin", "id smtpusername not found", 1001, 0);
				}
				if (smtppassword == null) {
					VGglobal.global_log_to_file("admin", "id smtppassword not found", 1001, 0);
				}
				if (enableauth == null) {
					VGglobal.global_log_to_file("admin", "id enableauth not found", 1001, 0);
				}
				if (usessl == null) {
					VGglobal.global_log_to_file("admin", "id usessl not found", 1001, 0);
				}

			}
		}
		catch ( Exception ex ) {
			// The failing SQL text is logged, but no error text is shown to the user on this path.
			VGglobal.global_log_to_file("admin", SqlCommand, 77, 0);
			VGglobal.global_log_to_file("admin", String.Format("Error in updating smtp configuration: {0} ",ex.Message), 1039, 0);

		}
	}
    #endregion

    # region miscellanious administration
    /// <summary>
    /// Each of the three retention fields must be non-empty and pass isint_ok with false before
    /// anything is written. Each value is then stored as trimmed text under its own settingname. A
    /// setting is inserted when no row for it exists and updated otherwise.
    /// </summary>
    private void Adminretentionsave_Click1(object sender, System.EventArgs e) {

		VGglobal.global_log_to_file("admin", "Adminretentionsave_Click1", 556, 4);
		string SqlCommand = String.Empty;
		try {

				TextBox callerinfo;
				TextBox mailinfo;
				TextBox userinfo;

				callerinfo = (TextBox)(Page.FindControl("callerinfo"));
				mailinfo = (TextBox)(Page.FindControl("mailinfo"));
				userinfo = (TextBox)(Page.FindControl("userinfo"));


				if (callerinfo != null &&
					mailinfo != null &&
					userinfo != null) {
					VGglobal.global_log_to_file("admin", "ID's found", 556, 4);
					if (callerinfo.Text.Trim().Length == 0) {
						create_adminerrormessage(get_tekst(333));
						return;
					}
					// The emptiness test comes first, so an empty field gets its own message (333,
					// 335, 337) rather than the not-a-number message.
					if (isint_ok(callerinfo.Text.Trim(),false) == false ) {
						create_adminerrormessage(get_tekst(334));
						VGglobal.global_log_to_file("admin", "Callerinfo is not a number", 954, 4);
						return;
					}
					if (mailinfo.Text.Trim().Length == 0) {
						create_adminerrormessage(get_tekst(335));
						return;
					}
					if (isint_ok(mailinfo.Text.Trim(), false) == false) {
						create_adminerrormessage(get_tekst(336));
						VGglobal.global_log_to_file("admin", "Callerinfo is not a number", 954, 4);
						return;
					}
					if (userinfo.Text.Trim().Length == 0) {
						create_adminerrormessage(get_tekst(337));
						return;
					}
					if (isint_ok(userinfo.Text.Trim(), false) == false) {
						create_adminerrormessage(get_tekst(338));
						VGglobal.global_log_to_file("admin", "Userinfo is not a number", 954, 4);
						return;
					}

					string connectionString = VGglobal.get_registry_generalconnectionstring("admin");
					using (System.Data.SqlClient.SqlConnection con = new System.Data.SqlClient.SqlConnection(connectionString)) {
						con.Open();

						int count = 0;
						SqlCommand = "select count(*) from svg_ta_globalsettings where settingname = 'callerinformationretentiondays'";
						using (System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(SqlCommand, con)) {
							VGglobal.global_log_to_file("admin", SqlCommand, 344, 4);
							// count(*) returns an int, so the direct cast succeeds. With 0 rows
							// the setting is inserted; with 1 or more, every matching row is
							// updated.
							count = (int)cmd.ExecuteScalar();
						}
						if ( count == 0 ) {
							SqlCommand = "Insert into svg_ta_globalsettings ([settingname], [settingvalue]) values ('callerinformationretentiondays', @value)";
                        } else {
							SqlCommand = "update svg_ta_globalsettings set [settingvalue] = @value where  [settingname] = 'callerinformationretentiondays'";
                        }
						using (System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(SqlCommand, con)) {
							cmd.Parameters.AddWithValue("@value", callerinfo.Text.Trim());
							cmd.ExecuteNonQuery();
						}
						// Resetting count keeps a failed read from reusing the previous setting's
						// result.
						count = 0;
						SqlCommand = "select count(*) from svg_ta_globalsettings where settingname = 'mailinformationretentiondays'";
						using (System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(SqlCommand, con)) {
							VGglobal.global_log_to_file("admin", SqlCommand, 344, 4);
							count = (int)cmd.ExecuteScalar();
						}
						if (count == 0) {
							SqlCommand = "Insert into svg_ta_globalsettings ([settingname], [settingvalue]) values ('mailinformationretentiondays', @value)";
						} else {
							SqlCommand = "update svg_ta_globalsettings set [settingvalue] = @value where  [settingname] = 'mailinformationretentiondays'";
						}
						using (System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(SqlCommand, con)) {
							cmd.Parameters.AddWithValue("@value", mailinfo.Text.Trim());
							cmd.ExecuteNonQuery();
						}
						count = 0;
						SqlCommand = "select count(*) from svg_ta_globalsettings where settingname = 'userinformationretentiondays'";
						using (System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(SqlCommand, con)) {
							VGglobal.global_log_to_file("admin", SqlCommand, 344, 4);
							count = (int)cmd.ExecuteScalar();
						}
						if (count == 0) {
							SqlCommand = "Insert into svg_ta_globalsettings ([settingname], [settingvalue]) values ('userinformationretentiondays', @value)";
						} else {
							SqlCommand = "update svg_ta_globalsettings set [settingvalue] = @value where  [settingname] = 'userinformationretentiondays'";
						}
						using (System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(SqlCommand, con)) {
							cmd.Parameters.AddWithValue("@value", userinfo.Text.Trim());
							cmd.ExecuteNonQuery();
						}
						

					}
					// Reached only after all three writes succeed, because any exception skips
					// straight to the catch. Settings written before a failure stay saved.
					create_adminsavemessage(get_tekst(339));
				} else {
					VGglobal.global_log_to_file("admin", "Internal error ID not found", 33, 0);
					create_adminerrormessage(get_tekst(265));
					if (callerinfo == null) {
						VGglobal.global_log_to_file("admin", "id callerinfo not found", 1001, 0);
					}
					if (mailinfo == null) {
						VGglobal.global_log_to_file("admin", "id mailinfo not found", 1001, 0);
					}
					if (userinfo == null) {
						VGglobal.global_log_to_file("admin", "id userinfo not found", 1001, 0);
					}

				}
			}
		catch (Exception ex) {
			// SqlCommand still holds the last statement text that was set, so the log shows which
			// setting's step failed.
			VGglobal.global_log_to_file("admin", SqlCommand, 77, 0);
			VGglobal.global_log_to_file("admin", String.Format("Error in updating retention settings: {0} ", ex.Message), 1039, 0);

		}
	}
    #endregion

}
