/*
 * Builds and saves administration settings for LDAP, SMTP and the missed-calls period, all kept in
 * SQL Server tables reached through the general connection string from VGglobal. The page-building
 * methods add controls with fixed IDs to the given panel and wire buttons to click handlers, and a
 * handler such as Settingmisssed_Click1 later locates those controls with Page.FindControl by the
 * same ID, so builder and handler IDs must match. Each save writes one named row of
 * svg_ta_globalsettings at a time: it counts rows with that name, then runs an insert when none
 * exist or an update otherwise. The SMTP form decodes a combined authorisation number into two
 * checkboxes, and the LDAP save builds that same kind of number.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class adminvg : Page
{
    /// <summary>
    /// Validates and stores the LDAP form. All nine controls are looked up first, and nothing is
    /// written unless every one of them is found. Field checks run only when LDAP is enabled, in
    /// this order: server, port present, port numeric, username, password, node. Each failed check
    /// shows one error and returns before the database is touched. When LDAP is disabled, no checks
    /// run, but every setting below is still written from whatever the boxes hold.
    /// </summary>
    private void Adminldapsave_Click1(object sender, System.EventArgs e)
    {
        // Records the handler entry in the log before any work, so a run that fails later can
        // still be traced.
        VGglobal.global_log_to_file("admin", "Adminldapsave_Click1", 556, 4);
        string csSql = string.Empty;
        int counted;
        bool enableldap = false;
        string connectionStringa;
        // Placeholder buffer; it is replaced by the array returned from encrypt_password when
        // authentication is on, and is otherwise never written.
        byte[] secpw = new byte[512];
        try
        {
            CheckBox ldapenableldap = (CheckBox)Page.FindControl("ldapenableldap");
            TextBox ldapserver = (TextBox)Page.FindControl("ldapserver");
            TextBox ldapport = (TextBox)Page.FindControl("ldapport");
            TextBox ldapusername = (TextBox)Page.FindControl("ldapusername");
            TextBox ldappassword = (TextBox)Page.FindControl("ldappassword");
            CheckBox ldapusetls = (CheckBox)Page.FindControl("ldapusetls");
            CheckBox enableauth = (CheckBox)Page.FindControl("ldapenableauth");
            CheckBox anothernode = (CheckBox)Page.FindControl("ldapanothernode");
            TextBox ldapnode = (TextBox)Page.FindControl("ldapnode");
            // A missing control would otherwise give a NullReferenceException further down; here
            // it sends control to the else branch, which shows a generic error and logs which IDs
            // were absent.
            if (ldapenableldap != null && ldapserver != null && ldapport != null && ldapusername != null && ldappassword != null && ldapusetls != null && enableauth != null && anothernode != null && ldapnode != null)

            {
                enableldap = ldapenableldap.Checked;
                if (enableldap)
                {
                    // Trim first, so a server box holding only spaces counts as empty.
                    if (ldapserver.Text.Trim().Length == 0)
                    {
                        create_adminerrormessage(get_tekst(347));   // Server name or address missing
                        return;
                    }
                    if (ldapport.Text.Trim().Length == 0)
                    {
                        create_adminerrormessage(get_tekst(348));   // port number and communication type missing
                        return;
                    }
                    // A port that is present but fails isint_ok is rejected here, so a non-numeric
                    // port never reaches the database while LDAP is enabled.
                    if (!isint_ok(ldapport.Text.Trim(), false))
                    {
                        create_adminerrormessage(get_tekst(349));   // port number not valid

                        return;
                    }

                    // The username is checked before the password, so when both are blank only the
                    // username message (350) is shown.
                    if (enableauth.Checked)
                    {
                        if (ldapusername.Text.Trim().Length == 0)
                        {
                            create_adminerrormessage(get_tekst(350));   // username required but missing


                            return;
                        }
                    }
                    if (enableauth.Checked)
                    {
                        if (ldappassword.Text.Trim().Length == 0)
                        {
                            create_adminerrormessage(get_tekst(351));   // password required but missing

                            return;
                        }
                    }
                    // A separate node is optional, but once its checkbox is ticked the node text
                    // becomes required, because that text is what gets stored as the search string
                    // below.
                    if (anothernode.Checked && ldapnode.Text.Trim().Length == 0)
                    {
                        create_adminerrormessage(get_tekst(426));
                        return;
                    }
                }

                // One connection is opened and used for every statement that follows. Each
                // statement runs on its own, so an exception partway through leaves the settings
                // written before it in place.
                connectionStringa = VGglobal.get_registry_generalconnectionstring("admin");
                using (SqlConnection myConnection = new SqlConnection(connectionStringa))
                {
                    myConnection.Open();

                    // Upsert step for the enable flag: the count decides between insert and
                    // update. The flag is stored as the text "1" or "0", not as a boolean.
                    csSql = "select count(*) from svg_ta_globalsettings where settingname = 'ldapenableldap'";
                    using (SqlCommand myCommand = new SqlCommand(csSql, myConnection))
                    {
                        VGglobal.global_log_to_file("admin", csSql, 344, 4);
                        // count(*) returns a SQL int, so the direct cast to int matches the
                        // scalar's type.
                        counted = (int)myCommand.ExecuteScalar();
                    }
                    if (counted == 0)
                    {
                        csSql = string.Format("Insert into svg_ta_globalsettings ([settingname], [settingvalue]) values ('ldapenableldap', '{0}')", (enableldap) ? "1" : "0" );
                    }
                    else
                    {
                        csSql = string.Format("update svg_ta_globalsettings set [settingvalue] = '{0}' where  [settingname] = 'ldapenableldap'",
                                                (enableldap) ? "1" : "0");

                    }

                    VGglobal.global_log_to_file("admin", csSql, 551, 4);
                    using (SqlCommand myCommand = new SqlCommand(csSql, myConnection))
                    {
                        myCommand.ExecuteNonQuery();
                    }
                    csSql = "select count(*) from svg_ta_globalsettings where settingname = 'ldapserver'";
                    using (SqlCommand myCommand = new SqlCommand(csSql, myConnection))
                    {
                        VGglobal.global_log_to_file("admin", csSql, 344, 4);
                        counted = (int)myCommand.ExecuteScalar();
                    }
                    if (counted == 0)
                    {
                        // Server and port go through the @parvalue parameter, so the typed text is
                        // passed as a value rather than pasted into the SQL.
                        csSql = "Insert into svg_ta_globalsettings ([settingname], [settingvalue]) values ('ldapserver', @parvalue)";
                    }
                    else
                    {
                        csSql = "update svg_ta_globalsettings set [settingvalue] = @parvalue where  [settingname] = 'ldapserver'";

                    }

                    VGglobal.global_log_to_file("admin", csSql, 551, 4);
                    using (SqlCommand myCommand = new SqlCommand(csSql, myConnection))
                    {
                        myCommand.Parameters.AddWithValue("@parvalue", ldapserver.Text.Trim());
                        myCommand.ExecuteNonQuery();
                    }
                    csSql = "select count(*) from svg_ta_globalsettings where settingname = 'ldapport'";
                    using (SqlCommand myCommand = new SqlCommand(csSql, myConnection))
                    {
                        VGglobal.global_log_to_file("admin", csSql, 344, 4);
                        counted = (int)myCommand.ExecuteScalar();
                    }
                    if (counted == 0)
                    {
                        csSql = "Insert into svg_ta_globalsettings ([settingname], [settingvalue]) values ('ldapport', @parvalue)";
                    }
                    else
                    {
                        csSql = "update svg_ta_globalsettings set [settingvalue] = @parvalue where  [settingname] = 'ldapport'";

                    }

                    VGglobal.global_log_to_file("admin", csSql, 552, 4);
                    using (SqlCommand myCommand = new SqlCommand(csSql, myConnection))
                    {
                        myCommand.Parameters.AddWithValue("@parvalue", ldapport.Text.Trim());
                        myCommand.ExecuteNonQuery();
                    }


                    // Authentication and TLS are packed into one ldapauthorisation number:
                    // enableauth gives 2 and TLS gives 1. For example, authentication on with TLS
                    // off stores 2, and both on store 3. create_admin_smtp reads the SMTP
                    // equivalent with the same bit meanings (1 or 3 means SSL, 2 or 3 means
                    // authentication).
                    csSql = "select count(*) from svg_ta_globalsettings where settingname = 'ldapauthorisation'";
                    using (SqlCommand myCommand = new SqlCommand(csSql, myConnection))
                    {
                        VGglobal.global_log_to_file("admin", csSql, 344, 4);
                        counted = (int)myCommand.ExecuteScalar();
                    }

                    // Logs both checkbox states next to the computed number, so a stored value can
                    // be checked against the form that produced it.
                    VGglobal.global_log_to_file("admin", 
                        string.Format("Enable auth {0} SSL {1}  calc auth {2}", enableauth.Checked, ldapusetls.Checked, (enableauth.Checked ? 1 : 0 )*2 +  (ldapusetls.Checked ? 1 : 0 )), 777, 4);
                    if (counted == 0)
                    {


                        csSql = string.Format("Insert into svg_ta_globalsettings ([settingname], [settingvalue]) values ('ldapauthorisation', '{0}')",
                                                ((enableauth.Checked ? 1 : 0) * 2 + (ldapusetls.Checked ? 1 : 0)));
                    }
                    else
                    {
                        csSql = string.Format("update svg_ta_globalsettings set [settingvalue] = '{0}' where  [settingname] = 'ldapauthorisation'",
                                                ((enableauth.Checked ? 1 : 0) * 2 + (ldapusetls.Checked ? 1 : 0)));

                    }


                    VGglobal.global_log_to_file("admin", csSql, 553, 4);
                    using (SqlCommand myCommand = new SqlCommand(csSql, myConnection))
                    {
                        myCommand.ExecuteNonQuery();
                    }
                    // Username and password rows are written only when authentication is ticked.
                    // With it unticked, any values saved earlier stay in the table untouched.
                    if (enableauth.Checked)
                    {
                        csSql = "select count(*) from svg_ta_globalsettings where settingname = 'ldapusername'";
                        using (SqlCommand myCommand = new SqlCommand(csSql, myConnection))
                        {
                            VGglobal.global_log_to_file("admin", csSql, 344, 4);
                            counted = (int)myCommand.ExecuteScalar();
                        }
                        if (counted == 0)
                        {
                            csSql = "Insert into svg_ta_globalsettings ([settingname], [settingvalue]) values ('ldapusername', @parvalue)";
                        }
                        else
                        {
                            csSql = "update svg_ta_globalsettings set [settingvalue] = @parvalue where  [settingname] = 'ldapusername'";

                        }

                        VGglobal.global_log_to_file("admin", csSql, 555, 4);
                        using (SqlCommand myCommand = new SqlCommand(csSql, myConnection))
                        {
                            myCommand.Parameters.AddWithValue("@parvalue", ldapusername.Text.Trim());
                            myCommand.ExecuteNonQuery();
                        }





                        // The password is trimmed and encrypted before storage, and the resulting
                        // bytes go into the binary column settingbinvalue rather than the text
                        // column settingvalue used by the other settings.
                        secpw = VGglobal.encrypt_password("admin", myConnection, ldappassword.Text.Trim().ToString(), 2, 7);


                        csSql = "select count(*) from svg_ta_globalsettings where settingname = 'ldappassword'";
                        using (SqlCommand myCommand = new SqlCommand(csSql, myConnection))
                        {
                            VGglobal.global_log_to_file("admin", csSql, 344, 4);
                            counted = (int)myCommand.ExecuteScalar();
                        }
                        if (counted == 0)
                        {
                            // string.Format has no arguments here, so the text passes through
                            // unchanged, and the byte array is bound through @parpw.
                            csSql = string.Format("Insert into svg_ta_globalsettings ([settingname], [settingbinvalue]) values ('ldappassword', @parpw)");
                        }
                        else
                        {
                            csSql = string.Format("update svg_ta_globalsettings set [settingbinvalue] =  @parpw where  [settingname] = 'ldappassword'");

                        }

                        using (SqlCommand myCommand = new SqlCommand(csSql, myConnection))
                        {
                            myCommand.CommandType = CommandType.Text;
                            myCommand.Parameters.AddWithValue("@parpw", secpw);
                            myCommand.ExecuteNonQuery();
                        }


                    }

                    // The search string is written in every run. Without a separate node it is a
                    // fixed pattern; with one, it is the node text. The count decides insert or
                    // update, and the node checkbox decides which of the two values is used.
                    csSql = "select count(*) from svg_ta_globalsettings where settingname = 'ldapsearchstring'";
                    using (SqlCommand myCommand = new SqlCommand(csSql, myConnection))
                    {
                        VGglobal.global_log_to_file("admin", csSql, 344, 4);
                        counted = (int)myCommand.ExecuteScalar();
                    }
                    csSql = string.Empty;
                    if (counted == 0)
                    {
                        if (!anothernode.Checked)
                        {
                            // Because string.Format gets no arguments, the doubled braces {{0}}
                            // come out as a single {0} in the stored pattern.
                            csSql = string.Format("Insert into svg_ta_globalsettings ([settingname], [settingvalue]) values ('ldapsearchstring', '(searchNumber={{0}})')");
                        }
                        else
                        {
                            csSql = "Insert into svg_ta_globalsettings ([settingname], [settingvalue]) values ('ldapsearchstring', @parvalue)";
                        }
                    }
                    else
                    {
                        if (anothernode.Checked)
                        {
                            csSql = "update svg_ta_globalsettings set [settingvalue] = @parvalue where  [settingname] = 'ldapsearchstring'";
                        }
                        else
                        {
                            csSql = string.Format("update svg_ta_globalsettings set [settingvalue] = '(searchNumber={{0}})' where  [settingname] = 'ldapsearchstring'");
                        }
                    }

                    VGglobal.global_log_to_file("admin", csSql, 556, 4);

                    if (csSql != string.Empty)
                    {
                        using (SqlCommand myCommand = new SqlCommand(csSql, myConnection))
                        {
                            // The @parvalue parameter is added only on the node-checked paths,
                            // which are exactly the statements that contain @parvalue. The
                            // fixed-pattern statements carry no parameter.
                            if (anothernode.Checked)
                            {
                                myCommand.Parameters.AddWithValue("@parvalue", ldapnode.Text.Trim());
                            }
                            myCommand.ExecuteNonQuery();
                        }
                    }

                }
                // The success message is shown only after the using block has closed the
                // connection and every write has completed without an exception.
                create_adminsavemessage(get_tekst(352));

            }
            else
            {
                // Logs the general failure and then one line for each control that was not found,
                // to show which ID is absent from the page.
                VGglobal.global_log_to_file("admin", "Internal error ID not found", 33, 0);
                create_adminerrormessage(get_tekst(265));
                if (ldapenableldap == null)
                {
                    VGglobal.global_log_to_file("admin", "id ldapenableldap not found", 1_001, 0);
                }
                if (ldapserver == null)
                {
                    VGglobal.global_log_to_file("admin", "id ldapserver not found", 1_001, 0);
                }
                if (ldapport == null)
                {
                    VGglobal.global_log_to_file("admin", "id ldapport not found", 1_001, 0);
                }
                if (ldapusername == null)
                {
                    VGglobal.global_log_to_file("admin", "id ldapusername not found", 1_001, 0);
                }
                if (ldappassword == null)
                {
                    VGglobal.global_log_to_file("admin", "id ldappassword not found", 1_001, 0);
                }
                if (enableauth == null)
                {
                    VGglobal.global_log_to_file("admin", "id enableauth not found", 1_001, 0);
                }
                if (ldapusetls == null)
                {
                    VGglobal.global_log_to_file("admin", "id ldapusetls not found", 1_001, 0);
                }

            }

        }
        catch (System.Exception ex)
        {
            // On any exception the last SQL text is logged along with the message. The user sees
            // no message from this path.
            VGglobal.global_log_to_file("admin", csSql, 77, 0);
            VGglobal.global_log_to_file("admin", string.Format("Error in updating LDAP configuration: {0} ", ex.Message), 1_039, 0);

        }
    }

    /// <summary>
    /// Builds the SMTP settings form in the given panel, prefilled from the stored configuration
    /// when get_smtpsconfigurationid returns an id above zero. With no configuration, the boxes
    /// start empty, the port box is blank and both checkboxes are unticked. The password is read as
    /// bytes and decrypted, but the password box is left empty. posx records how far the method got
    /// and is written to the log if it fails.
    /// </summary>
    private void create_admin_smtp(Panel panadmincontenttop)
    {
        string connectionStringa;
        string sqtxt = string.Empty;
        SqlDataReader ldrSql;
        string aserver = string.Empty;
        int aport = 0;
        int aauthorisation = 0;
        string ausername = string.Empty;
        string apassword = string.Empty;
        string afrom = string.Empty;

        int smtpid = 0;
        bool istrue = false;
        // Progress marker included in the error log: 100 while reading the database, values from
        // 101 to 105 inside the password read, and 200 once the controls are being built.
        int posx = 100;
        bool pwok = false;
        int passwordlength = 0;

        try
        {
             connectionStringa = VGglobal.get_registry_generalconnectionstring("admin");

            using (SqlConnection myConnection = new SqlConnection(connectionStringa))
            {
                myConnection.Open();

                smtpid = get_smtpsconfigurationid(myConnection, ref istrue);
                if (smtpid > 0)
                {
                    // The byte length of the stored password is read first so the buffer below can
                    // be sized to exactly that length. isnull turns a NULL password into length 0.
                    sqtxt = string.Format("select isnull(Datalength(password), 0) from svg_ta_smtpconfigurations where smtpconfigurationid = {0}", smtpid);
                    using (SqlCommand myCommand = new SqlCommand(sqtxt, myConnection))
                    {
                        myCommand.CommandType = CommandType.Text;
                        passwordlength = (int)myCommand.ExecuteScalar();
                    }
                    // For example, a stored password of 48 bytes gives a 48-byte buffer, which
                    // GetBytes then fills from offset 0.
                    byte[] tmpbuffer = new byte[passwordlength];

                    sqtxt = string.Format("select [server], [port], [authorisation],[username],[password], [from] from svg_ta_smtpconfigurations where smtpconfigurationid = {0}", smtpid);
                    using (SqlCommand myCommand = new SqlCommand(sqtxt, myConnection))
                    {
                        myCommand.CommandType = CommandType.Text;
                        // Column order in this select fixes the ordinal positions read below: 0
                        // server, 1 port, 2 authorisation, 3 username, 4 password, 5 from. Each
                        // column is checked for DBNull so that a NULL leaves its default value in
                        // place.
                        ldrSql = myCommand.ExecuteReader();
                        if (ldrSql.Read())
                        {
                            if (!ldrSql.IsDBNull(0))
                            {
                                aserver = ldrSql.GetString(0);
                            }
                            if (!ldrSql.IsDBNull(1))
                            {
                                aport = ldrSql.GetInt32(1);
                            }
                            if (!ldrSql.IsDBNull(2))
                            {
                                aauthorisation = ldrSql.GetInt32(2);
                            }
                            if (!ldrSql.IsDBNull(3))
                            {
                                ausername = ldrSql.GetString(3);
                            }
                            if (!ldrSql.IsDBNull(4))
                            {
                                posx = 101;
                                posx = 102;
                                // Copies passwordlength bytes of the binary column into tmpbuffer;
                                // pwok marks that there is something to decrypt.
                                ldrSql.GetBytes(4, 0, tmpbuffer, 0, passwordlength);
                                posx = 103;
                                pwok = true;
                                posx = 104;
                                posx = 105;
                            }
                            if (!ldrSql.IsDBNull(5))
                            {
                                afrom = ldrSql.GetString(5);
                            }


                        }
                    }
                    // The reader is closed before decrypt_password, which receives the same
                    // connection and may run its own commands on it.
                    ldrSql.Close();
                    if (pwok)
                    {
                        // The decrypted text is trimmed so that padding around it is removed.
                        apassword = VGglobal.decrypt_password("admin", myConnection, tmpbuffer, 1, 15);
                        apassword = apassword.Trim();
                    }

                }
            }
            posx = 200;

            Label lbl701 = new Label();
            // Every control below is added to the panel in order, so the order of these Add calls
            // is the order of the rendered form.
            lbl701.Text = string.Format("<h1>{0}</h1>",get_tekst(247));   // SMTP server for sending emails
            lbl701.ID = "701";
            panadmincontenttop.Controls.Add(lbl701);

            Literal lit6011 = new Literal();
            lit6011.Text = "<br /><br />";
            panadmincontenttop.Controls.Add(lit6011);

            Label lbl702 = new Label();
            lbl702.Text = get_tekst(248);   // First enter server name(DNS or IP address) and then the corresponding port number for email service.
            lbl702.ID = "lab702";
            panadmincontenttop.Controls.Add(lbl702);

            Literal lit601 = new Literal();
            lit601.Text = "<br />";
            panadmincontenttop.Controls.Add(lit601);

            add_breaks(panadmincontenttop, 2);

            Label lbl63 = new Label();
            lbl63.Text = get_tekst(249);    // Server name or IP										
            lbl63.Width = 200;
            lbl63.ID = "lab63";
            lbl63.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(lbl63);


            Label lbl64 = new Label();
            lbl64.Text = get_tekst(250);    // port number
            lbl64.ID = "lab64";
            lbl64.Width = 100;
            lbl64.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            lbl64.Style.Add(HtmlTextWriterStyle.MarginLeft, "36px");
            panadmincontenttop.Controls.Add(lbl64);

            Literal lit601a = new Literal();
            lit601a.Text = "<br />";
            panadmincontenttop.Controls.Add(lit601a);

            TextBox txtnaddress = new TextBox();
            txtnaddress.ID = "mailserver";
            txtnaddress.Width = 200;
            txtnaddress.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            txtnaddress.Text = aserver;
            panadmincontenttop.Controls.Add(txtnaddress);

            TextBox txtportadress = new TextBox();
            txtportadress.ID = "smtpport";
            txtportadress.Width = 200;
            txtportadress.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            txtportadress.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            // A port of 0, which is also the value when none was stored or no configuration
            // exists, shows an empty box instead of "0".
            if (aport > 0)
            {
                txtportadress.Text = Convert.ToString(aport);
            }
            else
            {
                txtportadress.Text = "";
            }
            panadmincontenttop.Controls.Add(txtportadress);

            Literal lit601aa = new Literal();
            lit601aa.Text = "<br /><br />";
            panadmincontenttop.Controls.Add(lit601aa);

            Label lbl65 = new Label();
            lbl65.Text = get_tekst(251);    // Email address used as sender/from
            lbl65.ID = "lab65";
            lbl65.Style.Add(HtmlTextWriterStyle.MarginTop, "20px");
            panadmincontenttop.Controls.Add(lbl65);

            Literal lit602 = new Literal();
            lit602.Text = "<br />";
            panadmincontenttop.Controls.Add(lit602);

            TextBox txtemail = new TextBox();
            txtemail.ID = "orgadr";
            txtemail.Width = 200;
            txtemail.Style.Add(HtmlTextWriterStyle.MarginBottom, "10px");
            txtemail.Text = afrom;
            panadmincontenttop.Controls.Add(txtemail);

            CheckBox chkssl = new CheckBox();
            chkssl.Text = get_tekst(252);   // Use SSL
            chkssl.Style.Add(HtmlTextWriterStyle.MarginLeft, "28px");
            chkssl.ID = "usessl";
            // Decodes the authorisation number: the value 1 (for example 3 = 2 + 1) means SSL is
            // on.
            if (aauthorisation == 1 || aauthorisation == 3)
            {
                chkssl.Checked = true;
            }
            else
            {
                chkssl.Checked = false;
            }
            panadmincontenttop.Controls.Add(chkssl);

            Literal lit6021 = new Literal();
            lit6021.Text = "<br /><br />";
            panadmincontenttop.Controls.Add(lit6021);


            // The checkbox does not post back. Its onchange attribute returns the result of the
            // client-side autchange() call, so switching it is handled in the browser.
            CheckBox  chkautho = new CheckBox();
            chkautho.Text = get_tekst(253);   // Smpt server requires authorisation for sending emails
            chkautho.ID = "enableauth";
            chkautho.AutoPostBack = false;
            chkautho.Attributes.Add("onchange", string.Format("return autchange();"));
            // The value 2 means authentication is required, which also decides below whether the
            // username and password boxes are enabled. For example, a stored 1 ticks SSL only and
            // leaves both boxes disabled.
            if (aauthorisation == 2 || aauthorisation == 3)
            {
                chkautho.Checked = true;
            }
            else
            {
                chkautho.Checked = false;
            }
            panadmincontenttop.Controls.Add(chkautho);

            Literal lit603 = new Literal();
            lit603.Text = "<br /><br>";
            panadmincontenttop.Controls.Add(lit603);
            
            Label lbl66 = new Label();
            lbl66.Text = get_tekst(254);    // Username
            lbl66.ID = "lab66";
            lbl66.Width = 150;
            lbl66.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(lbl66);

            TextBox smtpusername = new TextBox();
            smtpusername.ID = "smtpusername";
            smtpusername.Width = 200;
            smtpusername.Style.Add(HtmlTextWriterStyle.MarginBottom, "10px");
            smtpusername.Text = ausername;
            if (aauthorisation == 2 || aauthorisation == 3)
            {
                smtpusername.Enabled = true;
            }
            else
            {
                smtpusername.Enabled = false;
            }
            panadmincontenttop.Controls.Add(smtpusername);

            Literal lit604 = new Literal();
            lit604.Text = "<br />";
            panadmincontenttop.Controls.Add(lit604);

            Label lbl67 = new Label();
            lbl67.Text = get_tekst(255);    // Password
            lbl67.ID = "lab67";
            lbl67.Width = 150;
            lbl67.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(lbl67);

            TextBox smtppassword = new TextBox();
            smtppassword.ID = "smtppassword";
            smtppassword.Width = 200;
            // Password mode masks the input. No Text is assigned, so the box renders empty even
            // when a password is stored.
            smtppassword.TextMode = TextBoxMode.Password;
            smtppassword.CssClass = "smtppassword";
            smtppassword.Style.Add(HtmlTextWriterStyle.MarginBottom, "10px");
            if (aauthorisation == 2 || aauthorisation == 3)
            {
                smtppassword.Enabled = true;
            }
            else
            {
                smtppassword.Enabled = false;
            }
            panadmincontenttop.Controls.Add(smtppassword);



            Literal lit6041 = new Literal();
            lit6041.Text = "<br />";
            panadmincontenttop.Controls.Add(lit6041);
            

            Button myButton8 = new Button();
            myButton8.Text = get_tekst(256);   // Save settings
            myButton8.ID = "savesmtp";
            myButton8.Style.Add("float", "right");
            // The save button is wired to Adminsmtptsave_Click1, which looks up the fields by the
            // IDs given above.
            myButton8.Click += new EventHandler(Adminsmtptsave_Click1);
            myButton8.CssClass = "navbuttons";
            panadmincontenttop.Controls.Add(myButton8);


        }
        catch (System.Exception e)
        {
            create_adminerrormessage(e.Message);
            VGglobal.global_log_to_file("admin", sqtxt, 45, 0);
            VGglobal.global_log_to_file("admin", string.Format("create_admin_smtp on pos {0} message {1} ", posx, e.Message), 44, 0);

        }

    }

    /// <summary>
    /// Builds the missed-calls period form: a heading, explanatory labels, a drop-down list of
    /// three period types and a save button wired to Settingmisssed_Click1. The stored value is
    /// read first so that it can preselect the list; a failed read is only logged, and the form is
    /// still built with the value 0.
    /// </summary>
    private void create_settings_missedcalls(Panel panadmincontenttop)
    {

         string connectionStringa;
        int extramissedcallsdays = 0;
        string sqlquery = string.Empty;

        // The heading is created before the database read but added after it, so it appears
        // whether or not the read succeeds.
        Label lbl1800 = new Label();
        lbl1800.Text = string.Format("<h1>{0}</h1>", get_tekst(579));   // Show extra missed calls
        lbl1800.ID = "1801";

        try
        {
            connectionStringa = VGglobal.get_registry_generalconnectionstring("admin");
            using (SqlConnection myConnection = new SqlConnection(connectionStringa))
            {
                myConnection.Open();
                // isnull maps a NULL settingvalue to '0'. When the row does not exist at all,
                // ExecuteScalar returns null and Convert.ToInt32 turns that into 0, so both cases
                // preselect the first item.
                sqlquery = @"select isnull(settingvalue, '0') from [dbo].[svg_ta_globalsettings] where settingname = 'extramissedcallsdays'";
                VGglobal.global_log_to_file("admin", sqlquery, 8888, 4);
                using (SqlCommand myCommand = new SqlCommand(sqlquery, myConnection))
                {
                    extramissedcallsdays = Convert.ToInt32(myCommand.ExecuteScalar());
                }
            }

        }
        catch (Exception e)
        {
            VGglobal.global_log_to_file("admin", string.Format("Error in create_settings_missedcalls {0} message  ", e.Message), 4_418, 0);
        }

        panadmincontenttop.Controls.Add(lbl1800);

        Literal lit1601 = new Literal();
        lit1601.Text = "<br /><br />";
        panadmincontenttop.Controls.Add(lit1601);

        Label lbl1601 = new Label();
        lbl1601.Text = get_tekst(580); // Select count of days to show older missed calls

        lbl1601.ID = "lab1802";
        panadmincontenttop.Controls.Add(lbl1601);

        Literal lit161 = new Literal();
        lit161.Text = "<br /><br /><br />";
        panadmincontenttop.Controls.Add(lit161);

        Label lbl1602 = new Label();
        lbl1602.Text = get_tekst(581);  // Select time period

        lbl1602.Width = 150;
        lbl1602.ID = "lab1703";
        lbl1602.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
        panadmincontenttop.Controls.Add(lbl1602);

        DropDownList myDropList1 = new DropDownList();
        myDropList1.ID = "timeframe18";
        // The onchange attribute returns the result of the client-side missedcallstimechanged()
        // call.
        myDropList1.Attributes.Add("onchange", string.Format("return missedcallstimechanged();"));
        ListItem newitem1 = new ListItem();
        newitem1.Text = get_tekst(582);     // Number of days ago
        // The item values 0, 1 and 7 are what gets stored in extramissedcallsdays and what the
        // stored setting is matched against below.
        newitem1.Value = "0";
        myDropList1.Items.Add(newitem1);

        ListItem newitem2 = new ListItem();
        newitem2.Text = get_tekst(583);     // Number of weeks ago
        newitem2.Value = "1";
        myDropList1.Items.Add(newitem2);         // this for weeks ago

        ListItem newitem3 = new ListItem();
        newitem3.Text = get_tekst(584);     // Number of months ago
        newitem3.Value = "7";
        myDropList1.Items.Add(newitem3);

        // Preselects the item whose value equals the stored number; for example, a stored 7
        // selects the third item.
        myDropList1.SelectedValue = Convert.ToString(extramissedcallsdays);
        panadmincontenttop.Controls.Add(myDropList1);

        Literal lit638 = new Literal();
        lit638.Text = "<br /><br />";
        panadmincontenttop.Controls.Add(lit638);

        Button myButton6011 = new Button();
        myButton6011.Text = get_tekst(585);   // Set period
        myButton6011.ID = "setmisbut";
        myButton6011.Enabled = true;
        myButton6011.Style.Add("float", "right");
        // The button's Click event is wired to Settingmisssed_Click1, which reads the list back by
        // the ID timeframe18.
        myButton6011.Click += new EventHandler(Settingmisssed_Click1);
        myButton6011.CssClass = "navbuttons";
        panadmincontenttop.Controls.Add(myButton6011);

    }
    /// <summary>
    /// Saves the selected value of the timeframe18 list as extramissedcallsdays, using the same
    /// count-then-insert-or-update pattern as the other settings. If the list is not found, an
    /// error is shown and nothing is written. An exception is logged together with the last SQL
    /// text and also shown to the user as the same error.
    /// </summary>
    private void Settingmisssed_Click1(object sender, System.EventArgs e)
    {
        VGglobal.global_log_to_file("admin", "Settingmisssed_Click1", 556, 4);
        string csSql = string.Empty;

        try
        {
            int counted;
            DropDownList myDrpList = (DropDownList)Page.FindControl("timeframe18");

            if (myDrpList != null)
            {
                string connectionStringa;
                VGglobal.global_log_to_file("admin", "Timeframe element found", 556, 4);
                connectionStringa = VGglobal.get_registry_generalconnectionstring("admin");
                using (SqlConnection myConnection = new SqlConnection(connectionStringa))
                {
                    myConnection.Open();
                    csSql = string.Format("select count(*) from [svg_ta_globalsettings] where [settingname] = 'extramissedcallsdays'");
                    VGglobal.global_log_to_file("admin",
                        string.Format("requestreport: {0}", csSql), 68, 4);
                    VGglobal.global_log_to_file("admin",
                        csSql, 99999, 4);
                    using (SqlCommand myCommand = new SqlCommand(csSql, myConnection))
                    {

                        // Convert.ToInt32 turns the count scalar into an int; any count above zero
                        // leads to an update.
                        counted = Convert.ToInt32(myCommand.ExecuteScalar());
                    }

                    if (counted == 0)
                    {
                        csSql = "insert into [dbo].[svg_ta_globalsettings] ([settingname], [settingvalue]) values ('extramissedcallsdays', @parvalue)";
                    }
                    else
                    {
                        csSql = "update [dbo].[svg_ta_globalsettings] set  [settingvalue] = @parvalue where settingname = 'extramissedcallsdays'";
                    }

                    using (SqlCommand myCommand = new SqlCommand(csSql, myConnection))
                    {
                        // The stored text is the item's value ("0", "1" or "7"), not its displayed
                        // text, so it matches what create_settings_missedcalls preselects.
                        myCommand.Parameters.AddWithValue("@parvalue", myDrpList.SelectedValue);

                        myCommand.ExecuteNonQuery();
                    }
                }

                // The success message is shown only after the connection block has completed the
                // write without an exception.
                create_adminsavemessage(get_tekst(586));   // Time period successfully set
            }
            else
            {
                create_adminerrormessage(get_tekst(587));  // Error in save time period
            }

        }
        catch (System.Exception ex)
        {
            VGglobal.global_log_to_file("admin", csSql, 77, 0);
            VGglobal.global_log_to_file("admin", string.Format("Error in updating retention settings: {0} ", ex.Message), 1_039, 0);
            create_adminerrormessage(get_tekst(587));  // Error in save time period
        }
    }
}
