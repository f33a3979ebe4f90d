/*
 * Builds three admin forms, for LDAP settings, data retention and report requests, by reading
 * stored settings from the svg_ta_globalsettings table and adding dynamically created controls to
 * the panel passed in. It also provides a helper that fills a report drop-down and one that
 * formats a time for display. Each form method opens its own connection, reads every matching row
 * into local variables, and only then builds the controls, so a read failure leaves the panel
 * without the form. Errors are caught per method, logged together with the last query and, except
 * for the drop-down helper, shown through create_adminerrormessage.
 */
using System;
using System.Web;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Security.Cryptography;

public partial class adminvg : System.Web.UI.Page
{
    /// <summary>
    /// Renders the LDAP settings form into the given panel, pre-filled from every global setting
    /// whose name starts with "ldap". The enable checkbox drives the enabled state of every other
    /// input, and the stored authorisation number drives both the TLS and authentication
    /// checkboxes. The save button is wired to Adminldapsave_Click1.
    /// </summary>
    private void create_admin_ldap(Panel panadmincontenttop)
    {
        String connectionString;
        string locquery = String.Empty;
        SqlDataReader locsqlr;
        string locldapserver = string.Empty;
        int locldapport = 0;
        int locldapauthorisation = 0;
        string locldapusername = string.Empty;
        string locldappassword = string.Empty;
        string locldapsearchstring = string.Empty;
        // Fixed 512-byte buffer that receives the encrypted password bytes from the
        // settingbinvalue column.
        byte[] locencrypthash = new byte[512];
        bool locpasswordfilled = false;
        bool locldapenabled = false;

        // Progress marker that is changed at several points so the error log at the end shows
        // roughly how far the method got before an exception.
        int locpos = 100;

        try
        {
            connectionString = VGglobal.get_registry_generalconnectionstring("admin");
            using (SqlConnection locconnection = new SqlConnection(connectionString))
            {
                locconnection.Open();
                locpos = 1000;
                // The LIKE filter returns every setting starting with "ldap"; names not handled by
                // the switch below are read and ignored. If a name appears more than once, the row
                // read last wins.
                locquery = String.Format("select [settingname], [settingvalue], [settingbinvalue] from svg_ta_globalsettings where settingname like 'ldap%'");
                using (SqlCommand locsqlc = new SqlCommand(locquery, locconnection))
                {
                    locsqlc.CommandType = CommandType.Text;
                    locsqlr = locsqlc.ExecuteReader();

                    // Read-then-do/while loop: the first Read checks for any rows at all, and with
                    // none every value keeps its default (empty strings, 0, false).
                    if (locsqlr.Read())
                    {
                        do
                        {
                            // Rows with a NULL setting name are skipped because GetString would
                            // throw on them.
                            if (locsqlr.IsDBNull(0) == false)
                            {
                                locpos = 1010;
                                VGglobal.global_log_to_file("admin", String.Format("Before looking to {0}.", locsqlr.GetString(0)), 55, 4);
                                switch (locsqlr.GetString(0))
                                {
                                    case "ldapserver":
                                        if (locsqlr.IsDBNull(1) == false)
                                        {
                                            locldapserver = locsqlr.GetString(1);
                                        }
                                        break;
                                    case "ldapport":
                                        if (locsqlr.IsDBNull(1) == false)
                                        {
                                            try
                                            {
                                                // A non-numeric port such as "abc" makes Convert
                                                // throw and falls back to 0; a NULL string is
                                                // skipped before this point. A port of 0 later
                                                // renders as an empty port box.
                                                locldapport = Convert.ToInt32(locsqlr.GetString(1));
                                            }
                                            catch (Exception)
                                            {
                                                locldapport = 0;
                                            }
                                        }
                                        break;
                                    case "ldapauthorisation":
                                        if (locsqlr.IsDBNull(1) == false)
                                        {
                                            VGglobal.global_log_to_file("admin", String.Format("Authorisation ldap = {0}", locsqlr.GetString(1)), 444, 4);
                                            try
                                            {
                                                // The authorisation value is treated as two flags
                                                // further down: 1 checks the TLS box, 2 checks the
                                                // authentication box, 3 checks both, and 0 or any
                                                // other number checks neither. Non-numeric text
                                                // falls back to 0.
                                                locldapauthorisation = Convert.ToInt32(locsqlr.GetString(1));
                                            }
                                            catch (Exception)
                                            {
                                                locldapauthorisation = 0;
                                            }
                                        }
                                        break;
                                    case "ldapsearchstring":
                                        if (locsqlr.IsDBNull(1) == false)
                                        {
                                            locldapsearchstring = locsqlr.GetString(1);
                                        }
                                        break;
                                    case "ldapusername":
                                        if (locsqlr.IsDBNull(1) == false)
                                        {
                                            locldapusername = locsqlr.GetString(1);
                                        }
                                        break;
                                    case "ldappassword":
                                        // The password is the only setting taken from the binary
                                        // column (index 2) instead of the text column.
                                        if (locsqlr.IsDBNull(2) == false)
                                        {
                                            locpos = 1020;
                                            locpasswordfilled = true;
                                            locpos = 102;
                                            // Copies at most 512 bytes from offset 0 into the
                                            // buffer; the decryption itself is deferred until the
                                            // reader is closed.
                                            locsqlr.GetBytes(2, 0, locencrypthash, 0, 512);
                                            locpos = 103;
                                            locpos = 104;
                                            locpos = 105;
                                            locpos = 1030;
                                        }
                                        break;
                                    case "ldapenableldap":
                                        if (locsqlr.IsDBNull(1) == false)
                                        {
                                            //Convert to a more readible form
                                            if (locsqlr.GetString(1) == "1")
                                            {
                                                locldapenabled = true;
                                            }
                                        }
                                        break;
                                }
                            }
                        } while (locsqlr.Read());
                    }
                    // The reader must be closed before the same connection is handed to
                    // decrypt_password below, because a SqlConnection cannot run another command
                    // while a data reader is still open on it.
                    locsqlr.Close();
                }
                // Decryption runs only when a non-NULL password row was seen; otherwise the
                // password stays an empty string.
                if (locpasswordfilled)
                {
                    locldappassword = VGglobal.decrypt_password("admin", locconnection, locencrypthash, 2, 17);
                    // Surrounding whitespace is stripped from the decrypted text before it is
                    // placed in the form.
                    locldappassword = locldappassword.Trim();
                }
                // The password itself is never written to the log; only eight asterisks appear
                // when one exists, and nothing when it does not.
                VGglobal.global_log_to_file("admin", String.Format("Collecting LDAP  {0} {1} {2} {3} {4}", locldapserver, locldapport, locldapauthorisation, locldapusername, locpasswordfilled ? "********" : string.Empty), 9923, 4);
                // From here on the settings have been read and only controls are built; an
                // exception past this point can leave a partly built form in the panel.
                locpos = 200;
                Label lablaback = new Label();
                lablaback.Text = String.Format("<h1>{0}</h1>", get_tekst(327));
                lablaback.ID = "701";
                panadmincontenttop.Controls.Add(lablaback);
                Literal literalli = new Literal();
                literalli.Text = "<br /><br />";
                panadmincontenttop.Controls.Add(literalli);
                Label lablaretentionexpl = new Label();
                lablaretentionexpl.Text = get_tekst(340);
                lablaretentionexpl.ID = "lab702";
                panadmincontenttop.Controls.Add(lablaretentionexpl);
                Literal literalexpl = new Literal();
                literalexpl.Text = "<br />";
                panadmincontenttop.Controls.Add(literalexpl);
                //CheckBox
                add_breaks(panadmincontenttop, 2);
                // The checkbox does not post back; its onchange calls the client function
                // ldapenablechange() instead. Its checked state mirrors the stored enable flag.
                CheckBox checkldapenableldap = new CheckBox();
                checkldapenableldap.Text = get_tekst(417);
                checkldapenableldap.ID = "ldapenableldap";
                checkldapenableldap.AutoPostBack = false;
                checkldapenableldap.Attributes.Add("onchange", String.Format("return ldapenablechange();"));
                if (locldapenabled == true)
                {
                    checkldapenableldap.Checked = true;
                }
                else
                {
                    checkldapenableldap.Checked = false;
                }
                panadmincontenttop.Controls.Add(checkldapenableldap);

                //Now here are the fields;
                add_breaks(panadmincontenttop, 2);
                Label labl233 = new Label();
                labl233.Text = get_tekst(341);
                labl233.Width = 200;
                labl233.ID = "lab63";
                labl233.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                panadmincontenttop.Controls.Add(labl233);

                Label lablserverport = new Label();
                lablserverport.Text = get_tekst(342);
                lablserverport.ID = "lab64";
                lablserverport.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                lablserverport.Style.Add(HtmlTextWriterStyle.MarginLeft, "36px");
                panadmincontenttop.Controls.Add(lablserverport);

                Literal literalserver = new Literal();
                literalserver.Text = "<br />";
                panadmincontenttop.Controls.Add(literalserver);

                TextBox textserver = new TextBox();
                textserver.ID = "ldapserver";
                textserver.Width = 200;
                textserver.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                textserver.Text = locldapserver;
                // Disabled text boxes render with the HTML disabled attribute, and browsers do not
                // submit disabled inputs, so while LDAP is off these values are only posted if the
                // client script enables the fields again.
                if (locldapenabled == true)
                {
                    textserver.Enabled = true;
                }
                else
                {
                    textserver.Enabled = false;
                }
                panadmincontenttop.Controls.Add(textserver);
                TextBox textport = new TextBox();
                textport.ID = "ldapport";
                textport.Width = 200;
                textport.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                textport.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                // Zero, which also stands for a missing or unparsable port, is shown as an empty
                // box instead of "0"; for example a stored "389" shows as 389.
                if (locldapport > 0)
                {
                    textport.Text = Convert.ToString(locldapport);
                }
                else
                {
                    textport.Text = "";
                }
                if (locldapenabled == true)
                {
                    textport.Enabled = true;
                }
                else
                {
                    textport.Enabled = false;
                }
                panadmincontenttop.Controls.Add(textport);
                add_breaks(panadmincontenttop, 2);


                // Checked only when a custom search string is stored, meaning one that is neither
                // empty nor the default "(searchNumber={0})"; its onchange calls the client
                // function ldapnodechange().
                CheckBox checkldaporganisationleaf = new CheckBox();
                checkldaporganisationleaf.Text = get_tekst(424);
                checkldaporganisationleaf.ID = "ldapanothernode";
                checkldaporganisationleaf.AutoPostBack = false;
                checkldaporganisationleaf.Attributes.Add("onchange", String.Format("return ldapnodechange();"));
                if ((locldapsearchstring != string.Empty) && (locldapsearchstring != "(searchNumber={0})"))
                {
                    checkldaporganisationleaf.Checked = true;
                }
                else
                {
                    checkldaporganisationleaf.Checked = false;
                }
                if (locldapenabled == true)
                {
                    checkldaporganisationleaf.Enabled = true;
                }
                else
                {
                    checkldaporganisationleaf.Enabled = false;
                }
                panadmincontenttop.Controls.Add(checkldaporganisationleaf);
                TextBox textorganisationleaf = new TextBox();
                textorganisationleaf.ID = "ldapnode";
                textorganisationleaf.Width = 200;
                textorganisationleaf.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                textorganisationleaf.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                // An empty stored search string is shown as the default pattern
                // "(searchNumber={0})", so the box is never blank.
                if (locldapsearchstring != string.Empty)
                {
                    textorganisationleaf.Text = locldapsearchstring;
                }
                else
                {
                    textorganisationleaf.Text = "(searchNumber={0})";
                }
               
                // The search box is editable only when LDAP is enabled and a custom search string
                // is stored; with the default pattern it stays read-only until the client script
                // changes it.
                if ((locldapenabled == true) && (locldapsearchstring != string.Empty)&& (locldapsearchstring != "(searchNumber={0})"))
                {
                    textorganisationleaf.Enabled = true;
                }
                else
                {
                    textorganisationleaf.Enabled = false;
                }
                panadmincontenttop.Controls.Add(textorganisationleaf);

                Literal literalldapser = new Literal();
                literalldapser.Text = "<br /><br />";
                panadmincontenttop.Controls.Add(literalldapser);


                CheckBox checkldapusetls = new CheckBox();
                checkldapusetls.Text = get_tekst(554);
                checkldapusetls.ID = "ldapusetls";
                // Values 1 and 3 both carry the TLS flag; for example 3 checks this box and the
                // authentication box below.
                if ((locldapauthorisation == 1) || (locldapauthorisation == 3))
                {
                    checkldapusetls.Checked = true;
                }
                else
                {
                    checkldapusetls.Checked = false;
                }
                if (locldapenabled == true)
                {
                    checkldapusetls.Enabled = true;
                }
                else
                {
                    checkldapusetls.Enabled = false;
                }
                panadmincontenttop.Controls.Add(checkldapusetls);

                Literal literalldaptls = new Literal();
                literalldaptls.Text = "<br /><br />";
                panadmincontenttop.Controls.Add(literalldaptls);


                // Authentication checkbox whose onchange calls the client function
                // ldapautchange(). Values 2 and 3 both carry the authentication flag.
                CheckBox checkldapAutch = new CheckBox();
                checkldapAutch.Text = get_tekst(344);
                checkldapAutch.ID = "ldapenableauth";
                checkldapAutch.AutoPostBack = false;
                checkldapAutch.Attributes.Add("onchange", String.Format("return ldapautchange();"));
                if ((locldapauthorisation == 2) || (locldapauthorisation == 3))
                {
                    checkldapAutch.Checked = true;
                }
                else
                {
                    checkldapAutch.Checked = false;
                }
                if (locldapenabled == true)
                {
                    checkldapAutch.Enabled = true;
                }
                else
                {
                    checkldapAutch.Enabled = false;
                }
                panadmincontenttop.Controls.Add(checkldapAutch);

                Literal literalldapAutch = new Literal();
                literalldapAutch.Text = "<br /><br>";
                panadmincontenttop.Controls.Add(literalldapAutch);


                Label LablUsername = new Label();
                LablUsername.Text = get_tekst(345);
                LablUsername.ID = "lab66";
                LablUsername.Width = 150;
                LablUsername.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                panadmincontenttop.Controls.Add(LablUsername);

                TextBox TexUsername = new TextBox();
                TexUsername.ID = "ldapusername";
                TexUsername.Width = 200;
                TexUsername.Style.Add(HtmlTextWriterStyle.MarginBottom, "10px");
                TexUsername.Text = locldapusername;

                // The user name box is editable only when LDAP is enabled and the authentication
                // flag (2 or 3) is set; for example authorisation 1 with LDAP on leaves it
                // disabled.
                if (((locldapauthorisation == 2) || (locldapauthorisation == 3)) && (locldapenabled == true))
                {
                    TexUsername.Enabled = true;
                }
                else
                {
                    TexUsername.Enabled = false;
                }
                panadmincontenttop.Controls.Add(TexUsername);

                Literal literalusername = new Literal();
                literalusername.Text = "<br />";
                panadmincontenttop.Controls.Add(literalusername);



                Label Lablpassword = new Label();
                Lablpassword.Text = get_tekst(346);
                Lablpassword.ID = "lab67";
                Lablpassword.Width = 150;
                Lablpassword.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                panadmincontenttop.Controls.Add(Lablpassword);

                // Password input; in Password mode ASP.NET does not write the Text property into
                // the rendered markup, so the decrypted value assigned below stays on the server
                // and the browser box starts empty.
                TextBox Texpassword = new TextBox();
                Texpassword.ID = "ldappassword";
                Texpassword.Width = 200;
                Texpassword.TextMode = TextBoxMode.Password;
                Texpassword.CssClass = "ldappassword";

                Texpassword.Style.Add(HtmlTextWriterStyle.MarginBottom, "10px");

                if (((locldapauthorisation == 2) || (locldapauthorisation == 3)) && (locldapenabled == true))
                {
                }
                // Same enabling rule as the user name box: LDAP enabled and authorisation 2 or 3.
                if (((locldapauthorisation == 2) || (locldapauthorisation == 3)) && (locldapenabled == true))
                {
                    Texpassword.Enabled = true;
                }
                else
                {
                    Texpassword.Enabled = false;
                }

                Texpassword.Text = locldappassword;
                panadmincontenttop.Controls.Add(Texpassword);

                Literal literalldappassword = new Literal();
                literalldappassword.Text = "<br />";
                panadmincontenttop.Controls.Add(literalldappassword);




                // Because the button is created in code, its Click handler only fires on a
                // postback when this form is built again with the same ID "saveldap" before
                // control events are raised.
                Button butsaveldap = new Button();
                butsaveldap.Text = get_tekst(256);
                butsaveldap.ID = "saveldap";
                butsaveldap.Style.Add("float", "right");
                butsaveldap.Click += new System.EventHandler(this.Adminldapsave_Click1);
                butsaveldap.CssClass = "navbuttons";
                panadmincontenttop.Controls.Add(butsaveldap);
            }
        }
        catch (Exception locexc)
        {
            create_adminerrormessage(locexc.Message);
            VGglobal.global_log_to_file("admin", locquery, 45, 0);
            VGglobal.global_log_to_file("admin", String.Format("Create_admin_ldap  pos {0} message {1} ", locpos, locexc.Message), 44, 0);
        }
    }

    /// <summary>
    /// Renders the retention form with three day counts, for caller, mail and user information,
    /// each in its own text box followed by a days label, and a save button wired to
    /// Adminretentionsave_Click1.
    /// </summary>
    private void create_admin_retention(Panel panadmincontenttop)
    {
        String connectionString;
        string locquery = String.Empty;
        SqlDataReader locsqlr;
        // Defaults used when a setting row is missing or NULL: 7 days for caller and mail
        // information, 62 days for user information.
        int locdayscallerinformation = 7;
        int locdaysmailinformation = 7;
        int locdaysuserinformation = 62;

        int locpos = 100;

        try
        {
            connectionString = VGglobal.get_registry_generalconnectionstring("admin");
            using (SqlConnection locconnection = new SqlConnection(connectionString))
            {
                locconnection.Open();
                // Fetches exactly the three named retention settings; any row order works because
                // the switch below matches by name.
                locquery = String.Format("select [settingname], [settingvalue] from svg_ta_globalsettings where settingname = 'callerinformationretentiondays' or  settingname = 'mailinformationretentiondays' or  settingname =  'userinformationretentiondays'");
                using (SqlCommand locsqlc = new SqlCommand(locquery, locconnection))
                {
                    locsqlc.CommandType = CommandType.Text;
                    locsqlr = locsqlc.ExecuteReader();

                    if (locsqlr.Read())
                    {
                        do
                        {
                            if (locsqlr.IsDBNull(0) == false)
                            {
                                if (locsqlr.IsDBNull(1) == false)
                                {
                                    switch (locsqlr.GetString(0))
                                    {
                                        case "callerinformationretentiondays":
                                            // Convert throws on non-numeric text such as "seven";
                                            // the outer catch then shows an error and the form is
                                            // not built, because no control has been added yet.
                                            locdayscallerinformation = Convert.ToInt32(locsqlr.GetString(1));
                                            break;
                                        case "mailinformationretentiondays":
                                            locdaysmailinformation = Convert.ToInt32(locsqlr.GetString(1));
                                            break;
                                        case "userinformationretentiondays":
                                            locdaysuserinformation = Convert.ToInt32(locsqlr.GetString(1));
                                            break;
                                    }
                                }
                            }
                        } while (locsqlr.Read());
                        // The reader is closed here, inside the branch that runs when at least one
                        // row was read.
                        locsqlr.Close();
                    }
                }
                // Settings are read; everything below only builds controls, reusing text 332 for
                // all three "days" labels.
                locpos = 200;
                Label lablaback = new Label();
                lablaback.Text = String.Format("<h1>{0}</h1>", get_tekst(326));
                lablaback.ID = "701";
                panadmincontenttop.Controls.Add(lablaback);
                Literal literalli = new Literal();
                literalli.Text = "<br /><br />";
                panadmincontenttop.Controls.Add(literalli);
                Label lablaretentionexpl = new Label();
                lablaretentionexpl.Text = get_tekst(328);
                lablaretentionexpl.ID = "lab702";
                panadmincontenttop.Controls.Add(lablaretentionexpl);
                Literal literalexpl = new Literal();
                literalexpl.Text = "<br />";
                panadmincontenttop.Controls.Add(literalexpl);

                add_breaks(panadmincontenttop, 2);
                Label lablcallerretention = new Label();
                lablcallerretention.Text = get_tekst(329);
                lablcallerretention.Width = 150;
                lablcallerretention.ID = "lab63r";
                lablcallerretention.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                panadmincontenttop.Controls.Add(lablcallerretention);

                TextBox textcallerretention = new TextBox();
                textcallerretention.ID = "callerinfo";
                textcallerretention.Width = 50;
                textcallerretention.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                // The day count is written as plain text, so the box shows for example "62" when
                // the setting is missing.
                textcallerretention.Text = String.Format("{0}", locdayscallerinformation);
                panadmincontenttop.Controls.Add(textcallerretention);

                Label lablrdays = new Label();
                lablrdays.Text = get_tekst(332);
                lablrdays.ID = "lab64r";
                lablrdays.Width = 100;
                lablrdays.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                lablrdays.Style.Add(HtmlTextWriterStyle.MarginLeft, "36px");
                panadmincontenttop.Controls.Add(lablrdays);

                Literal literalcalleretention = new Literal();
                literalcalleretention.Text = "<br />";
                panadmincontenttop.Controls.Add(literalcalleretention);

                Literal literalclrmcll = new Literal();
                literalclrmcll.Text = "<br />";
                panadmincontenttop.Controls.Add(literalclrmcll);


                Label lablmailretention = new Label();
                lablmailretention.Text = get_tekst(330);
                lablmailretention.Width = 150;
                lablmailretention.ID = "lab631r";
                lablmailretention.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                panadmincontenttop.Controls.Add(lablmailretention);

                TextBox textmailretention = new TextBox();
                textmailretention.ID = "mailinfo";
                textmailretention.Width = 50;
                textmailretention.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                textmailretention.Text = String.Format("{0}", locdaysmailinformation);
                panadmincontenttop.Controls.Add(textmailretention);

                Label lablrdays1 = new Label();
                lablrdays1.Text = get_tekst(332);
                lablrdays1.ID = "lab641r";
                lablrdays1.Width = 100;
                lablrdays1.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                lablrdays1.Style.Add(HtmlTextWriterStyle.MarginLeft, "36px");
                panadmincontenttop.Controls.Add(lablrdays1);

                Literal literalmailretention = new Literal();
                literalmailretention.Text = "<br />";
                panadmincontenttop.Controls.Add(literalmailretention);
                Literal literalclrmclr = new Literal();
                literalclrmclr.Text = "<br />";
                panadmincontenttop.Controls.Add(literalclrmclr);


                Label lablretention = new Label();
                lablretention.Text = get_tekst(331);
                lablretention.Width = 150;
                lablretention.ID = "lab632r";
                lablretention.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                panadmincontenttop.Controls.Add(lablretention);

                TextBox textretention = new TextBox();
                textretention.ID = "userinfo";
                textretention.Width = 50;
                textretention.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                textretention.Text = String.Format("{0}", locdaysuserinformation);
                panadmincontenttop.Controls.Add(textretention);

                Label lablrdays2 = new Label();
                lablrdays2.Text = get_tekst(332);
                lablrdays2.ID = "lab642r";
                lablrdays2.Width = 100;
                lablrdays2.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                lablrdays2.Style.Add(HtmlTextWriterStyle.MarginLeft, "36px");
                panadmincontenttop.Controls.Add(lablrdays2);

                Literal literalretention = new Literal();
                literalretention.Text = "<br />";
                panadmincontenttop.Controls.Add(literalretention);
                Literal literalclr1r = new Literal();
                literalclr1r.Text = "<br /><br />";
                panadmincontenttop.Controls.Add(literalclr1r);



                Button retionsavebut = new Button();
                retionsavebut.Text = get_tekst(256);
                retionsavebut.ID = "saveretention";
                retionsavebut.Style.Add("float", "right");
                retionsavebut.Click += new System.EventHandler(this.Adminretentionsave_Click1);
                retionsavebut.CssClass = "navbuttons";
                panadmincontenttop.Controls.Add(retionsavebut);
            }
        }
        catch (Exception locexc)
        {
            create_adminerrormessage(locexc.Message);
            VGglobal.global_log_to_file("admin", locquery, 45, 0);
            VGglobal.global_log_to_file("admin", String.Format("On pos {0} message {1} ", locpos, locexc.Message), 44, 0);
        }
    }


    /// <summary>
    /// Appends one item per report definition to the given drop-down, ordered by name, with the
    /// report id as value and the decoded name as text. Items already in the list are kept, so a
    /// caller can add a default entry first.
    /// </summary>
    private void fill_drop_with_reports(DropDownList droprep)
    {
        String connectionString = string.Empty;
        string locquery = String.Empty;
        string locreportid = string.Empty;
        string locname = string.Empty;
        string locanchor = string.Empty;
        string locdescription = string.Empty;
        string locreportformat = string.Empty;
        string loccategory=string.Empty;

        try
        {
            connectionString = VGglobal.get_registry_generalconnectionstring("admin");
            using (SqlConnection locconnection = new SqlConnection(connectionString))
            {
                locconnection.Open();
                locquery = String.Format("select [reportid], [name] from svg_ta_reportdefinitions order by name");
                using (SqlCommand locsqlc = new SqlCommand(locquery, locconnection))
                {
                    locsqlc.CommandType = CommandType.Text;
                    SqlDataReader locsqlr = locsqlc.ExecuteReader();

                    if (locsqlr.Read())
                    {
                        do
                        {
                            // Rows where either the id or the name is NULL are skipped instead of
                            // throwing.
                            if (locsqlr.IsDBNull(0) == false && locsqlr.IsDBNull(1) == false)
                            {
                                ListItem newitem = new ListItem();
                                // The reportid column is read as a 32-bit integer; any other
                                // column type makes GetInt32 throw, which is caught below.
                                newitem.Value = Convert.ToString(locsqlr.GetInt32(0));
                                // Names are HTML-decoded before being used as item text; for
                                // example a stored "R&amp;D" appears as "R&D".
                                newitem.Text = HttpUtility.HtmlDecode(locsqlr.GetString(1));
                                droprep.Items.Add(newitem);
                            }
                        } while (locsqlr.Read());
                        locsqlr.Close();
                    }
                }
            }
        }
        catch (Exception locexc)
        {
            // Failures are only logged and no error message is shown, so the drop-down simply
            // keeps whatever items were added before the failure.
            VGglobal.global_log_to_file("admin", locquery, 45, 0);
            VGglobal.global_log_to_file("admin", String.Format("fill_drop_with_reports {0} ", locexc.Message), 44, 0);
        }
    }
    //'droprep8', 'timeframe8', 'dorequest'
    private void create_admin_requestreport(Panel panadmincontenttop)
    {
        String connectionString;
        string locquery = String.Empty;
        SqlDataReader locsqlr;
        int locdayscallerinformation = 7;
        int locdaysmailinformation = 7;
        int locdaysuserinformation = 62;

        int locpos = 100;

        try
        {
            connectionString = VGglobal.get_registry_generalconnectionstring("admin");
            // Opens a connection and reads the same three retention settings, with the same
            // defaults, as create_admin_retention; a non-numeric value throws and skips building
            // the form.
            using (SqlConnection locconnection = new SqlConnection(connectionString))
            {
                locconnection.Open();
                locquery = String.Format("select [settingname], [settingvalue] from svg_ta_globalsettings where settingname = 'callerinformationretentiondays' or  settingname = 'mailinformationretentiondays' or  settingname =  'userinformationretentiondays'");
                using (SqlCommand locsqlc = new SqlCommand(locquery, locconnection))
                {
                    locsqlc.CommandType = CommandType.Text;
                    locsqlr = locsqlc.ExecuteReader();

                    if (locsqlr.Read())
                    {
                        do
                        {
                            if (locsqlr.IsDBNull(0) == false)
                            {
                                if (locsqlr.IsDBNull(1) == false)
                                {
                                    switch (locsqlr.GetString(0))
                                    {
                                        case "callerinformationretentiondays":
                                            locdayscallerinformation = Convert.ToInt32(locsqlr.GetString(1));
                                            break;
                                        case "mailinformationretentiondays":
                                            locdaysmailinformation = Convert.ToInt32(locsqlr.GetString(1));
                                            break;
                                        case "userinformationretentiondays":
                                            locdaysuserinformation = Convert.ToInt32(locsqlr.GetString(1));
                                            break;
                                    }
                                }
                            }
                        } while (locsqlr.Read());
                        locsqlr.Close();
                    }
                }
                locpos = 200;
                Label lablaback = new Label();
                lablaback.Text = String.Format("<h1>{0}</h1>", get_tekst(400));
                lablaback.ID = "701";
                panadmincontenttop.Controls.Add(lablaback);
                Literal literalli = new Literal();
                literalli.Text = "<br /><br />";
                panadmincontenttop.Controls.Add(literalli);
                Label lablaretentionexpl = new Label();
                lablaretentionexpl.Text = get_tekst(401);
                lablaretentionexpl.ID = "lab702";
                panadmincontenttop.Controls.Add(lablaretentionexpl);
                Literal literalexpl = new Literal();
                literalexpl.Text = "<br />";
                panadmincontenttop.Controls.Add(literalexpl);

                add_breaks(panadmincontenttop, 2);
                Label lablcallerretention = new Label();
                lablcallerretention.Text = get_tekst(402);
                lablcallerretention.Width = 150;
                lablcallerretention.ID = "lab80";
                lablcallerretention.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                panadmincontenttop.Controls.Add(lablcallerretention);

                // The report list starts with a placeholder item with value "-1", followed by the
                // reports loaded by fill_drop_with_reports; its onchange calls the client function
                // requestreportchanged().
                DropDownList droprep8 = new DropDownList();
                droprep8.ID = "droprep8";
                droprep8.Attributes.Add("onchange", String.Format("return requestreportchanged();"));
                ListItem defitem = new ListItem();
                defitem.Text = get_tekst(403);
                defitem.Value = "-1";
                droprep8.Items.Add(defitem);
                fill_drop_with_reports(droprep8);
                panadmincontenttop.Controls.Add(droprep8);

                add_breaks(panadmincontenttop, 2);
                Label lablrdays = new Label();
                lablrdays.Text = get_tekst(404);
                lablrdays.ID = "lab81";
                lablrdays.Width = 150;
                lablrdays.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                panadmincontenttop.Controls.Add(lablrdays);

                // The time-frame list holds only its "-1" placeholder and starts disabled; its
                // onchange calls the client function requesttimechanged().
                DropDownList timeframe8 = new DropDownList();
                timeframe8.ID = "timeframe8";
                timeframe8.Attributes.Add("onchange", String.Format("return requesttimechanged();"));
                ListItem defitem1 = new ListItem();
                defitem1.Text = get_tekst(405);
                defitem1.Value = "-1";
                timeframe8.Items.Add(defitem1);
                timeframe8.Enabled = false;
                panadmincontenttop.Controls.Add(timeframe8);

                Literal literalclrmclr = new Literal();
                literalclrmclr.Text = "<br /><br />";
                panadmincontenttop.Controls.Add(literalclrmclr);

                Button retionsavebut = new Button();
                retionsavebut.Text = get_tekst(407);
                retionsavebut.ID = "dorequest";
                // The request button starts disabled and has no server Click handler; its onclick
                // returns the result of the client function requestreport(), and a false return
                // stops the browser from submitting the form.
                retionsavebut.Enabled = false;
                retionsavebut.Style.Add("float", "right");
                string locsaverequest = String.Format("return requestreport();");
                retionsavebut.Attributes.Add("onclick", locsaverequest);
                retionsavebut.CssClass = "navbuttons";
                panadmincontenttop.Controls.Add(retionsavebut);
            }
        }
        catch (Exception locexc)
        {
            create_adminerrormessage(locexc.Message);
            VGglobal.global_log_to_file("admin", locquery, 45, 0);
            VGglobal.global_log_to_file("admin", String.Format("On pos {0} message {1} ", locpos, locexc.Message), 44, 0);
        }
    }

    /// <summary>
    /// Formats only the hour and minute of the given time, using a 12-hour clock with AM/PM when
    /// the session language is "En" in any letter case, and a 24-hour clock otherwise.
    /// </summary>
    private string place_time_onscreen(System.DateTime databasetime)
    {
        string locresultstring = string.Empty;

        try
        {
            bool locuseAMPM = false;
            // A missing session language converts to an empty string and therefore takes the
            // 24-hour branch, as does any other language code.
            if (String.Compare(Convert.ToString(Session["language"]), "En", true) == 0)
            {
                // Hour 0 maps to 12 through the modulo check: 00:05 gives "12:05 AM", 12:00 gives
                // "12:00 PM" and 13:30 gives "01:30 PM", since hours are padded to two digits.
                locresultstring = String.Format("{0:00}:{1:00} {2}", databasetime.Hour % 12 == 0 ? 12 : databasetime.Hour % 12, databasetime.Minute, databasetime.Hour < 12 ? "AM" : "PM");
            }
            else
            {
                // 24-hour form with two-digit padding; for example 09:07 gives "09:07" and 13:30
                // gives "13:30".
                locresultstring = String.Format("{0:00}:{1:00}", databasetime.Hour, databasetime.Minute);
            }
        }
        catch (Exception locexc)
        {
            VGglobal.global_log_to_file("admin", String.Format("Error converting Datetime {0} in place_time_onscreen: {1}", databasetime, locexc.Message), 289, 0);
        }
        // If formatting throws, the error is logged and an empty string is returned instead of a
        // time.
        return locresultstring;
    }








}
