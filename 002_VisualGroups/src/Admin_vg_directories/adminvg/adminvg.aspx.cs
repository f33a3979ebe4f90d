using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class adminvg : System.Web.UI.Page
{
    private void create_admin_edit(Panel panadmincontenttop, int admintype, int recordid)
    {
        Label lab = new Label();

        VGglobal.global_log_to_file("admin", string.Format("Creating admin_edit for admintype {0} and recordid {1} ", admintype, recordid), 2255, 4);

        if (admintype != (int)VGglobal.vgadmintypes.adminusers_vg &&
            admintype != (int)VGglobal.vgadmintypes.adminqueues_vg &&
            admintype != (int)VGglobal.vgadmintypes.adminreports_vg &&
            admintype != (int)VGglobal.vgadmintypes.adminwallboards_vg &&
            admintype != (int)VGglobal.vgadmintypes.adminskills_vg &&
            admintype != (int)VGglobal.vgadmintypes.admincallcats_vg)
        {
            if (admintype == (int)VGglobal.vgadmintypes.adminusers_vg)
                lab.Text = "<h1>Edit User - edit</h1>";
            if (admintype == (int)VGglobal.vgadmintypes.adminqueues_vg)
                lab.Text = "<h1>Edit Queue - edit</h1>";
            if (admintype == (int)VGglobal.vgadmintypes.adminreports_vg)
                lab.Text = "<h1>Edit Report - edit</h1>";
            if (admintype == (int)VGglobal.vgadmintypes.adminwallboards_vg)
                lab.Text = "<h1>Edit Wallboard - edit</h1>";
            if (admintype == (int)VGglobal.vgadmintypes.admincallcats_vg)
                lab.Text = "<h1>Edit callcategory - edit</h1>";
            if (admintype == (int)VGglobal.vgadmintypes.adminskills_vg)
                lab.Text = "<h1>Edit skill - edit</h1>";

            lab.ID = "601";
            lab.EnableViewState = false;
            panadmincontenttop.Controls.Add(lab);    // add Edit or Add + type name
        }

        // next is done in constructor of edit user, queue, report or wallboard
        if (admintype == (int)VGglobal.vgadmintypes.adminusers_vg)
        {
            if (recordid == -1)
                add_users_from_swyx(panadmincontenttop, (int)VGglobal.vgadmintypes.adminusers_swyx);
            else
                create_edit_user(panadmincontenttop, recordid);
        }

        if (admintype == (int)VGglobal.vgadmintypes.adminqueues_vg)
            create_edit_queue(panadmincontenttop, recordid);

        if (admintype == (int)VGglobal.vgadmintypes.adminreports_vg)
            create_edit_report(panadmincontenttop, recordid);

        if (admintype == (int)VGglobal.vgadmintypes.adminwallboards_vg)
            create_edit_wallboard(panadmincontenttop, recordid);

        if (admintype == (int)VGglobal.vgadmintypes.admincallcats_vg)
            create_edit_callcategory(panadmincontenttop, recordid);

        if (admintype == (int)VGglobal.vgadmintypes.adminskills_vg)
            create_edit_skill(panadmincontenttop, recordid);

        if (admintype == (int)VGglobal.vgadmintypes.adminsupers_vg)
        {
            if (recordid == -1)
            {
                add_supervisors_from_vg(panadmincontenttop, (int)VGglobal.vgadmintypes.adminsupers_vgfromswyx);
                admintype = (int)VGglobal.vgadmintypes.adminsupers_vgfromswyx;
            }
            else
                create_edit_supervisor(panadmincontenttop, recordid);
        }

        add_breaks(panadmincontenttop, 1);

        Literal lit3 = new Literal();
        lit3.Text = "<div class=\"savecanceldiv\">";
        panadmincontenttop.Controls.Add(lit3);

        // create cancel button
        Button canceledit = new Button();
        canceledit.Text = get_tekst(90);    // Cancel
        canceledit.ID = String.Format("canceledit{0}", admintype);
        canceledit.CssClass = "navbuttons";
        canceledit.Click += new EventHandler((s, e) => Cancel_Edit(s, e, admintype));
        canceledit.EnableViewState = false;
        panadmincontenttop.Controls.Add(canceledit);

        // create save button
        Button saveedit = new Button();
        if (get_language() == (int)VGglobal.languagetypes.Danish)
        {
            saveedit.Text = " " + get_tekst(91) + " ";      // Save changes
        }
        else
            saveedit.Text = get_tekst(91);                  // Save changes

        saveedit.ID = String.Format("saveedit{0}", admintype);
        saveedit.CssClass = "navbuttons";

        if (admintype == (int)VGglobal.vgadmintypes.adminsupers_vg && recordid == -1)
        {
            // save as new supervisor
            saveedit.OnClientClick = String.Format("return write_doublepaneldata({0},0);", (int)VGglobal.vgadmintypes.adminsupers_vg);
            saveedit.Click += new EventHandler((s, e) => Save_Edit(s, e, (int)VGglobal.vgadmintypes.adminsupers_vg));
        }

        else if (admintype == (int)VGglobal.vgadmintypes.adminusers_vg && recordid == -1)
        {
            // save as new user from swyx
            saveedit.OnClientClick = String.Format("return write_doublepaneldata({0},0);", (int)VGglobal.vgadmintypes.adminusers_swyx);    // 11
            saveedit.Click += new EventHandler((s, e) => Save_Edit(s, e, (int)VGglobal.vgadmintypes.adminusers_swyx));
        }
        else if (admintype == (int)VGglobal.vgadmintypes.adminqueues_vg)        // queues
        {
            saveedit.OnClientClick = String.Format("return write_queuedata({0},0);", admintype);
        }
        else if (admintype == (int)VGglobal.vgadmintypes.adminwallboards_vg)       // wallboards
        {
            saveedit.OnClientClick = String.Format("return write_wallboarddata({0},0);", admintype);
        }
        else if (admintype == (int)VGglobal.vgadmintypes.adminreports_vg)       // reports
        {
            saveedit.OnClientClick = String.Format("return write_reportdata({0},0);", admintype);
            saveedit.Click += new EventHandler((s, e) => Save_Edit(s, e, admintype));
        }
        else if (admintype == (int)VGglobal.vgadmintypes.admincallcats_vg)       // callcats
        {
            saveedit.OnClientClick = String.Format("return write_callcatdata({0},0);", admintype);
        }
        else if (admintype == (int)VGglobal.vgadmintypes.adminskills_vg)       // skills
        {
            saveedit.OnClientClick = String.Format("return write_skilldata({0},0);", admintype);
        }
        else if (admintype == (int)VGglobal.vgadmintypes.adminusers_vg)       // users
        {
            saveedit.OnClientClick = String.Format("return addorsaveuser({0});", admintype);
        }
        else if (admintype == (int)VGglobal.vgadmintypes.adminsupers_vg)       // supervisors
        {
            saveedit.OnClientClick = String.Format("return addorsavesupervisor({0});", admintype);
        }
        else if (admintype == (int)VGglobal.vgadmintypes.adminsupers_vgfromswyx)
        {
            // Supervisors/Users' roles

            // Check for logged in users for supervisors
            bool more = false;
            int seats = 0;
            int seatsused = 0;
            int maximum = 0;
            int lappar = -1;
            int loggedinsupers = 0;

            try
            {
                get_licenses_loc(3, -1, ref more, ref seats, ref seatsused, ref lappar, ref maximum, 10);

                using (SqlConnection con = new SqlConnection(VGglobal.get_registry_generalconnectionstring("admin")))
                {
                    con.Open();
                    using (SqlCommand com = new SqlCommand("select count(*) from dbo.svg_ta_users where active = 1 and role = 2", con))
                    {
                        loggedinsupers = Convert.ToInt32(com.ExecuteScalar());
                    }
                }
            }
            catch (Exception ex)
            {
                VGglobal.global_log_to_file("admin", String.Format("Error ({2}) in creating admin_edit for admintype {0} and recordid {1} ", admintype, recordid, ex.Message), 2255, 4);
            }

            VGglobal.global_log_to_file("admin", String.Format("return sulic_write_doublepaneldata({0},0, {1}, {2});", admintype, maximum, loggedinsupers), 2255, 4);
            saveedit.OnClientClick = String.Format("return sulic_write_doublepaneldata({0},0, {1}, {2});", admintype, maximum, loggedinsupers);
        }
        else
        {
            saveedit.OnClientClick = String.Format("return write_doublepaneldata({0},0);", admintype);
        }

        saveedit.EnableViewState = false;
        panadmincontenttop.Controls.Add(saveedit);

        Literal lit4 = new Literal();
        lit4.Text = "</div>";
        panadmincontenttop.Controls.Add(lit4);
    }

    public void CancelRef_Click(Object sender, EventArgs e)
    {
    }

    private void Cancel_Edit(Object sender, EventArgs e, int admintype)
    {
        if (admintype == (int)VGglobal.vgadmintypes.adminreports_vg)  // if were coming from report edit option
        {
            try
            {
                Session.Remove("reporttypevar");
            }
            catch (Exception ex)
            {
                VGglobal.global_log_to_file("admin", String.Format("error removing session {0}", ex.Message), 123, 4);
            }
        }

        VGglobal.global_log_to_file("admin", String.Format("cancel edit for admintype {0}", admintype), 97, 4);
        hiddenrecordid.Text = "";   // Unlocks user and reinitialize global vars
        Timer1.Interval = 300;
        Timer1.Enabled = true;
        VGglobal.global_log_to_file("admin", String.Format("Enabling Timer1 to {0}", 300), 2288, 4);
    }

    private void Save_Edit(Object sender, EventArgs e, int admintype)
    {
        int userid = 0;

        VGglobal.global_log_to_file("admin", String.Format("Save edit for admintype {0}", admintype), 96, 4);

        try
        {
            userid = Convert.ToInt32(hiddenrecordid.Text);
        }
        catch (Exception)
        {
            userid = 0;
        }

        if (admintype == (int)VGglobal.vgadmintypes.adminusers_swyx || admintype == (int)VGglobal.vgadmintypes.adminusers_vg)      // users to save for
        {
            save_skin_for_user(userid);     // save skin/language
            save_doublepanel(admintype, userid);
        }
        else if (admintype == (int)VGglobal.vgadmintypes.adminqueues_vg)       // queues to save for
        {
            if ((userid = save_queue_vars(admintype, userid)) < 1)
                return;

            save_doublepanel(admintype, userid);
        }
        else if (admintype == (int)VGglobal.vgadmintypes.adminreports_vg)       // reports for
        {
            try
            {
                Session.Remove("reporttypevar");
            }
            catch (Exception ex)
            {
                VGglobal.global_log_to_file("admin", String.Format("error removing session {0}", ex.Message), 123, 4);
            }

            if (save_report_admin(userid) < 0)
                return;
        }

        hiddenrecordid.Text = "";     // Unlocks user and reinitialize global vars
        Timer1.Interval = 300;
        Timer1.Enabled = true;
        VGglobal.global_log_to_file("admin", String.Format("Enabling Timer1 to {0}", 300), 2288, 4);
    }

    private void create_edit_user(Panel panadmincontenttop, int recordid)
    {
        String connectionString;
        String sql;
        SqlDataReader myReader;
        int ret = 0;
        int swyxid = -1;
        int skin = 0;
        int skillcount = 0;
        int recordscount = 1;

        try
        {
            connectionString = VGglobal.get_registry_generalconnectionstring("admin");

            using (SqlConnection sqlConnection1 = new SqlConnection(connectionString))
            {
                sqlConnection1.Open();

                sql = String.Format("select dbo.svg_ta_users.name, dbo.svg_ta_users.swyxuserid , dbo.svg_ta_users.aftercalltimemode, dbo.svg_ta_users.role from dbo.svg_ta_users where userid = {0}", recordid);
                VGglobal.global_log_to_file("admin", String.Format("Executing {0} in create_edit_user {1} ", sql, recordid), 8943, 4);

                using (SqlCommand myCommand = new SqlCommand(sql, sqlConnection1))
                {
                    ret = 1034; // a step that might thrown an exception

                    myCommand.CommandType = CommandType.Text;
                    myReader = myCommand.ExecuteReader();

                    ret = 2000; // a step that might thrown an exception

                    if (myReader.Read())
                    {
                        Label lab2 = new Label();        // Label containing user name
                        if (!myReader.IsDBNull(0))
                        {
                            // replace [Name] with username
                            lab2.Text = String.Format("<h1>{0}</h1>", get_tekst(92).Replace("[Name]", String.Format("{0}", myReader.GetString(0))));     // Edit user [Name]
                        }
                        else
                            lab2.Text = String.Format("<h1>Edit User '{0}'</h1>", "");

                        lab2.ID = "edit31";
                        lab2.EnableViewState = false;
                        panadmincontenttop.Controls.Add(lab2);    // add Edit or Add + type name
                        add_breaks(panadmincontenttop, 2);
                        // Skin label
                        Label lab3 = new Label();
                        lab3.Text = get_tekst(93);                  // Designated skin
                        lab3.ID = "edit32";
                        panadmincontenttop.Controls.Add(lab3);
                        add_breaks(panadmincontenttop, 2);

                        int too = 0;
                        try
                        {
                            too = Convert.ToInt32(Session["queuecreator"]);
                        }
                        catch (Exception ex)
                        {
                            VGglobal.global_log_to_file("admin", String.Format("Error getting queuecreator {0}", ex.Message), 733, 0);
                            too = 0;
                        }

                        // Drop list for skins
                        DropDownList drop2 = new DropDownList();

                        // skins
                        Label lab6 = new Label();
                        lab6.Text = get_tekst(30);          // skins
                        lab6.ID = "edit33";
                        lab6.Width = 250;
                        lab6.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");    // alter the lables position
                        lab6.EnableViewState = false;
                        if (too == -1)   // not displaying stand-alone admin tools
                            lab6.Style.Add("display", "none");
                        panadmincontenttop.Controls.Add(lab6);

                        if (!myReader.IsDBNull(1))
                            swyxid = myReader.GetInt32(1);

                        if (!myReader.IsDBNull(2))
                            skin = myReader.GetInt32(2);

                        if (!myReader.IsDBNull(3))
                            recordscount = myReader.GetInt32(3);

                        if (!(too == -1))   // not displaying stand-alone admin tools
                            fill_drop_with_skins(drop2, swyxid, 8000);

                        drop2.ID = "skinedit3";
                        drop2.EnableViewState = false;
                        if (too == -1)   // not displaying stand-alone admin tools
                            drop2.Style.Add("display", "none");

                        panadmincontenttop.Controls.Add(drop2);
                        add_breaks(panadmincontenttop, 2);

                        // Aftercall mode label
                        Label lab4 = new Label();
                        lab4.Text = get_tekst(456);                 // aftercall label
                        lab4.ID = "aflab33";
                        lab4.Width = 250;
                        lab4.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");    // alter the lables position
                        lab4.EnableViewState = false;
                        panadmincontenttop.Controls.Add(lab4);

                        // Drop list for aftercall modes
                        DropDownList drop4 = new DropDownList();
                        drop4.ID = "aftercalledit3";

                        ListItem listi0 = new ListItem();
                        listi0.Text = get_tekst(457);
                        listi0.Value = "0";
                        drop4.Items.Add(listi0);

                        ListItem listi1 = new ListItem();
                        listi1.Text = get_tekst(458);
                        listi1.Value = "1";
                        drop4.Items.Add(listi1);

                        ListItem listi2 = new ListItem();
                        listi2.Text = get_tekst(459);
                        listi2.Value = "2";
                        drop4.Items.Add(listi2);

                        ListItem listi3 = new ListItem();
                        listi3.Text = get_tekst(498);
                        listi3.Value = "3";
                        drop4.Items.Add(listi3);

                        if (recordid > 0)     // if recordid is 0 the we're creating a new record
                        {
                            drop4.SelectedValue = Convert.ToString(skin);
                        }

                        panadmincontenttop.Controls.Add(drop4);

                        // role label and dropdown for role (supervisor or user)
                        bool more = false;
                        int noseats = 0;
                        int usedseats = 0;
                        int maxapp = 0;
                        int lappar = -1;

                        get_licenses_loc(3, -1, ref more, ref noseats, ref usedseats, ref lappar, ref maxapp, 11);

                        Literal lit3 = new Literal();           // div for wrapping items to be hidden / displayed
                        if (maxapp == 0 && recordscount == 1)    // no supervisor licence on this server
                            lit3.Text = "<div id=\"rolediv\" style=\"display:none;\">";
                        else
                            lit3.Text = "<div id=\"rolediv\" style=\"display:block;\">";

                        panadmincontenttop.Controls.Add(lit3);

                        Label lab5 = new Label();       // label role
                        lab5.Text = get_tekst(610);          // role
                        lab5.ID = "roleusertxt";
                        lab5.Width = 250;
                        lab5.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");    // alter the lables position
                        lab5.Style.Add(HtmlTextWriterStyle.Display, "none");    // hide user role for a while
                        lab5.EnableViewState = false;
                        panadmincontenttop.Controls.Add(lab5);

                        DropDownList drop5 = new DropDownList();        // drop for role
                        drop5.ID = "roleuserdrop";
                        drop5.Style.Add(HtmlTextWriterStyle.Display, "none");    // hide user role for a while

                        ListItem listi4 = new ListItem();       // user
                        listi4.Text = get_tekst(611);
                        listi4.Value = "1";
                        drop5.Items.Add(listi4);

                        ListItem listi5 = new ListItem();       // supervisor
                        listi5.Text = get_tekst(612);
                        listi5.Value = "2";
                        drop5.Items.Add(listi5);

                        if (recordid > 0)     // if recordid is 0 the we're creating a new record
                        {
                            drop5.SelectedValue = Convert.ToString(recordscount);
                        }

                        panadmincontenttop.Controls.Add(drop5);
                    }

                    myReader.Close();
                }

                Literal lit4 = new Literal();   // end of div for wrapping items to be hidden / displayed
                lit4.Text = "</div>";
                panadmincontenttop.Controls.Add(lit4);

                sql = String.Format("select count(*) from {0} where active = 1", VGglobal.VGTable.svg_ta_skills.ToString());

                using (SqlCommand myCommand2 = new SqlCommand(sql, sqlConnection1))
                {
                    myCommand2.CommandType = CommandType.Text;
                    skillcount = Convert.ToInt32(myCommand2.ExecuteScalar());
                }
            }

            if (skillcount > 0)
            {
                add_breaks(panadmincontenttop, 2);
                create_doublepanel(panadmincontenttop, 103, recordid);
            }

            add_breaks(panadmincontenttop, 2);

            create_doublepanel(panadmincontenttop, (int)VGglobal.vgadmintypes.adminusers_vg, recordid);

            string batch = String.Format("adjustdrops_{0}();", (int)VGglobal.vgadmintypes.adminusers_vg);

            System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, typeof(float), "critenab", batch, true);
        }
        catch (Exception ex)
        {
            VGglobal.global_log_to_file("admin", String.Format("{1} exception error in create_edit_user: {0}", ex.Message, ret), 55532, 0);
        }
    }
}
