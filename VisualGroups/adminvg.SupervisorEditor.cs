/*
 * Builds the supervisor edit form for one user record. It reads the user's name, refresh interval
 * and the two "all" flags from dbo.svg_ta_users, then adds headings, a text box, two check boxes
 * and two double panels to the given panel. Each check box has a matching div whose starting
 * visibility comes from the same stored flag, and the client script suscreen runs on each click.
 * Any exception is logged rather than rethrown.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using System.Web.Security;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Util;
using System.Data.SqlClient;
using System.Web.Script.Services;
using System.Web.Services;


public partial class adminvg : System.Web.UI.Page
{
    /// <summary>
    /// Read once for each page instance from the running assembly's version number.
    /// </summary>
    private string versionstring = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

    /// <summary>
    /// A recordid of zero or less gives a new-record form: the text box stays empty and both check
    /// boxes start checked.
    /// </summary>
    void create_edit_supervisor(Panel panadmincontenttop, int recordid)
    {
        // Checkpoint written into the exception log. It is 0 if the failure came before the
        // command was built (for example while opening the connection), 1034 if it came during
        // ExecuteReader, and 2000 if it came after the query ran.
        int progressbynumber = 0;
        int xxx = -1;
        string name = string.Empty;

        // Defaults that stay in place when no row matches or a column is NULL: a refresh of 20
        // seconds and both "all" flags set to 1.
        int ttw = 20;
        int allqueues = 1;
        int allusers = 1;

        try
        {

            string sqlconnectionstring;
            sqlconnectionstring = VGglobal.get_registry_generalconnectionstring("admin");

            string sqlDB = sqlconnectionstring;
            string selectsql;
            SqlDataReader sqlDB_reader;

            // The using block disposes the connection before any control is built, so none of the
            // rendering below holds a database resource.
            using (SqlConnection connection = new SqlConnection(sqlDB))
            {
                connection.Open();

                selectsql = "select dbo.svg_ta_users.name, dbo.svg_ta_users.swyxuserid , dbo.svg_ta_users.supervisor_refreshseconds, dbo.svg_ta_users.supervisor_allqueues, dbo.svg_ta_users.supervisor_allusers from dbo.svg_ta_users where userid = @userid";

                VGglobal.global_log_to_file("admin", string.Format("Executing {0} in create_edit_user {1} ", selectsql, recordid), 8943, 4L);

                using (SqlCommand sqlDB_command = new SqlCommand(selectsql, connection))
                {
                    progressbynumber = 1034;
                    sqlDB_command.CommandType = System.Data.CommandType.Text;
                    sqlDB_command.Parameters.AddWithValue("@userid", recordid);
                    sqlDB_reader = sqlDB_command.ExecuteReader();
                    progressbynumber = 2000;

                    // Only the first matching row is read. If there is no row, the name stays
                    // empty, so the heading shows the placeholder replaced by nothing.
                    if (sqlDB_reader.Read())
                    {
                        if (!sqlDB_reader.IsDBNull(0))
                        {
                            name = sqlDB_reader.GetString(0);
                        }
                        if (!sqlDB_reader.IsDBNull(1))
                        {
                            xxx = sqlDB_reader.GetInt32(1);
                        }
                        if (!sqlDB_reader.IsDBNull(2))
                        {
                            ttw = sqlDB_reader.GetInt32(2);
                        }
                        if (!sqlDB_reader.IsDBNull(3))
                        {
                            allqueues = sqlDB_reader.GetInt32(3);
                        }
                        if (!sqlDB_reader.IsDBNull(4))
                        {
                            allusers = sqlDB_reader.GetInt32(4);
                        }
                    }
                    sqlDB_reader.Close();
                }
            }

            Label l0 = new Label();
            // The name is HTML-encoded before it replaces [Name], so markup stored in the user's
            // name is shown as text instead of being parsed into the heading.
            l0.Text = "<h1>" + get_tekst(630).Replace("[Name]", HttpUtility.HtmlEncode(name)) + "</h1>";
            l0.ID = "edit31";
            // View state is turned off, so this heading is rebuilt from the database on every
            // request rather than restored from a postback.
            l0.EnableViewState = false;
            panadmincontenttop.Controls.Add(l0);
            add_breaks(panadmincontenttop, 2);

            Label l5 = new Label();
            l5.Text = get_tekst(631);
            l5.ID = "edit32";
            panadmincontenttop.Controls.Add(l5);
            add_breaks(panadmincontenttop, 2);

            Label l = new Label();
            l.Text = get_tekst(632);
            l.ID = "lab15";
            l.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(l);

            TextBox tb = new TextBox();
            tb.ID = "supervisor_refreshseconds";
            tb.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            tb.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            // For an existing record with a NULL refresh column, this shows the default of 20, not
            // an empty box.
            if (recordid > 0)
            {
                tb.Text = Convert.ToString(ttw);
            }

            panadmincontenttop.Controls.Add(tb);
            add_breaks(panadmincontenttop, 2);


            Label l3 = new Label();
            l3.Text = get_tekst(633);
            l3.ID = "lab20041";
            l3.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            l3.Style.Add(HtmlTextWriterStyle.MarginLeft, "0px");
            panadmincontenttop.Controls.Add(l3);

            CheckBox cb3 = new CheckBox();
            cb3.Text = " ";
            cb3.ID = "supervisor_allqueues";
            // For an existing record, only a stored value of exactly 1 checks the box, so a value
            // such as 0 or 2 leaves it unchecked. A new record is always checked.
            if (recordid > 0)
            {
                if (allqueues == 1)
                {
                    cb3.Checked = true;
                }
            }
            else
            {
                cb3.Checked = true;
            }
            // The click returns whatever suscreen returns, so that client function decides whether
            // the toggle goes ahead.
            cb3.Attributes.Add("onclick", string.Format("return suscreen();"));
            panadmincontenttop.Controls.Add(cb3);
            add_breaks(panadmincontenttop, 2);

            Literal ll1 = new Literal();
            // Visibility depends only on the flag, not on recordid. A new record keeps the default
            // of 1, so the queue picker is hidden to match its checked box. A stored 0 shows it as
            // display:block.
            if (allqueues == 1)
            {
                ll1.Text = "<div id=\"suqueue\" style=\"display:none;\">";
            }
            else
            {
                ll1.Text = "<div id=\"suqueue\" style=\"display:block;\">";
            }
            panadmincontenttop.Controls.Add(ll1);

            // The div is opened and closed by separate Literals, so the panel's controls are added
            // between them and render inside the togglable div.
            create_doublepanel(panadmincontenttop, 21, recordid);
            add_breaks(panadmincontenttop, 2);

            Literal ll12 = new Literal();
            ll12.Text = "</div>";
            panadmincontenttop.Controls.Add(ll12);

            Label l35 = new Label();
            l35.Text = get_tekst(634);
            l35.ID = "lab200411";
            l35.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            l35.Style.Add(HtmlTextWriterStyle.MarginLeft, "0px");
            panadmincontenttop.Controls.Add(l35);

            CheckBox cb34 = new CheckBox();
            cb34.Text = " ";
            cb34.ID = "supervisor_allusers";
            // Same rule as the queue check box: an existing record is checked only when the stored
            // value is 1.
            if (recordid > 0)
            {
                if (allusers == 1)
                {
                    cb34.Checked = true;
                }
            }
            else
            {
                cb34.Checked = true;
            }
            cb34.Attributes.Add("onclick", string.Format("return suscreen();"));
            panadmincontenttop.Controls.Add(cb34);

            Literal ll11 = new Literal();
            // Same visibility rule as the queue div, driven by the users flag.
            if (allusers == 1)
            {
                ll11.Text = "<div id=\"suuser\" style=\"display:none;\">";
            }
            else
            {
                ll11.Text = "<div id=\"suuser\" style=\"display:block;\">";
            }
            panadmincontenttop.Controls.Add(ll11);
            add_breaks(panadmincontenttop, 2);

            // Adds the user selection panel inside the suuser div. It is built with key 121, while
            // the queue panel uses 21.
            create_doublepanel(panadmincontenttop, 121, recordid);

            Literal ll121 = new Literal();
            ll121.Text = "</div>";
            panadmincontenttop.Controls.Add(ll121);

        }
        catch (Exception ex1)
        {
            // Controls added before the failure stay in the panel, so the page can render a
            // partial form. The checkpoint helps locate where the failure happened.
            VGglobal.global_log_to_file("admin", string.Format("{1} exception error in create_edit_user: {0}", ex1.Message, progressbynumber), 55532, 0L);
        }

    }
}
