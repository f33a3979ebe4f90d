/*
 * Adds two private helpers to the admin page. One fills a drop-down list with the active call
 * categories read from the database. The other builds one day's opening-hours editor into a panel.
 * In that editor, an outer literal div wraps the open/close time boxes and the pause section, and
 * an inner literal div wraps the pause times. The checkboxes call the client-side chg_dop
 * function, and the server sets each div's starting CSS class.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.WebControls;

public partial class adminvg : System.Web.UI.Page
{
    /// <summary>
    /// Reads active categories ordered by name and adds one ListItem per usable row to the given
    /// list. Any exception is logged and not rethrown, so the list keeps whatever items were added
    /// before the failure.
    /// </summary>
    private void fill_combo_with_categories(DropDownList defaultcategories)
    {
        string sql = VGglobal.get_registry_generalconnectionstring("admin");
        string sqlstring = "select callcategoryid, name from svg_ta_callcategories where active = 1 order by name";

        try
        {
            SqlDataReader sqlDataReader;
            int callcategoryid;
            string name;

            using (SqlConnection myConnection = new SqlConnection(sql))
            {
                myConnection.Open();
                using (SqlCommand myCommand = new SqlCommand(sqlstring, myConnection))
                {
                    myCommand.CommandType = CommandType.Text;
                    sqlDataReader = myCommand.ExecuteReader();
                    // Read followed by do/while visits every row once. An empty result adds
                    // nothing to the list.
                    if (sqlDataReader.Read())
                    {
                        do
                        {
                            // Reset for each row so that a NULL column cannot carry the previous
                            // row's value into this item.
                            callcategoryid = 0;
                            name = string.Empty;

                            if (!sqlDataReader.IsDBNull(0))
                            {
                                callcategoryid = sqlDataReader.GetInt32(0);
                            }
                            if (!sqlDataReader.IsDBNull(1))
                            {
                                name = sqlDataReader.GetString(1);
                            }

                            // Rows with a NULL or non-positive id, or a NULL or empty name, are
                            // skipped.
                            if ((callcategoryid > 0) && (name != string.Empty))
                            {
                                var li = new ListItem();
                                // The stored name is HTML-decoded for display, so "&amp;" becomes
                                // "&".
                                li.Text = System.Web.HttpUtility.HtmlDecode(name);
                                // Logs every added category, showing both the raw and the decoded
                                // name.
                                VGglobal.global_log_to_file("admin", $"fill_combo_with_categories {name} to {System.Web.HttpUtility.HtmlDecode(name)}");

                                // The item value is the id as text, so id 7 gives "7".
                                li.Value = Convert.ToString(callcategoryid);
                                defaultcategories.Items.Add(li);
                            }
                        }
                        while (sqlDataReader.Read());
                    }
                    sqlDataReader.Close();

                }
            }

        }
        catch (Exception ex)
        {
            VGglobal.global_log_to_file("admin", $"Error in fill_combo_with_categories: {ex.Message} ");
        }

    }


    /// <summary>
    /// Times are integers in hhmm form. The open and pause flags set both the checkbox states and
    /// the starting visibility of the divs. Control IDs are built from dow, so calling this twice
    /// with the same dow on one panel gives duplicate IDs.
    /// </summary>
    private void create_opening_dow(Panel panadmincontenttop, int dow, bool day_open_close, int day_open, int day_close, bool pause_open_close, int pause_open, int pause_close)
    {
        // Create labels
        Label labday = new Label();
        // The day label's text number is 40 plus dow, so dow 3 reads text 43.
        labday.Text = get_tekst(40 + dow);
        labday.ID = $"lab153_{dow}";
        labday.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
        labday.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "0px");
        labday.Style.Add(System.Web.UI.HtmlTextWriterStyle.Width, "200px");
        labday.Style.Add(System.Web.UI.HtmlTextWriterStyle.Display, "inline-block");
        panadmincontenttop.Controls.Add(labday);

        // create checkbox
        CheckBox checkbox_opening = new CheckBox();
        checkbox_opening.Text = get_tekst(528);
        checkbox_opening.TextAlign = TextAlign.Left;
        // The ID carries dow, so each day's checkbox is distinct, for example "3_open_check".
        checkbox_opening.ID = $"{dow}_open_check";
        if (day_open_close == true)
        {
            checkbox_opening.Checked = true;
        }
        else
        {
            checkbox_opening.Checked = false;
        }
        // Passes the day and 0 to chg_dop. The handler's return value decides whether the click
        // goes on.
        checkbox_opening.Attributes.Add("onclick", $"return chg_dop({dow},0);");
        panadmincontenttop.Controls.Add(checkbox_opening);

        // literal id = "opcl{dow}div"
        Literal litdiv = new Literal();
        // A closed day starts with the "unseenh" class, and an open day starts with
        // "inlineblockh".
        if (checkbox_opening.Checked == false)
        {
            litdiv.Text = $"<div id=\"opcl{dow}div\" class=\"unseenh\">";
        }
        else
        {
            litdiv.Text = $"<div id=\"opcl{dow}div\" class=\"inlineblockh\">";
        }
        panadmincontenttop.Controls.Add(litdiv);

        // opentexbox
        TextBox tb_open = new TextBox();
        tb_open.ID = $"{dow}_open";
        tb_open.Width = 50;
        // Splits hhmm into hours and two-digit minutes: 830 gives "8:30" and 1705 gives "17:05".
        tb_open.Text = $"{day_open / 100}:{day_open % 100:00}";
        tb_open.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginBottom, "0px");
        tb_open.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "32px");
        // View state is off for the time boxes, so the Text set here is what each rendering starts
        // from.
        tb_open.EnableViewState = false;
        panadmincontenttop.Controls.Add(tb_open);

        Label labday_to = new Label();
        labday_to.Text = get_tekst(56);
        labday_to.ID = $"lab571_{dow}";
        labday_to.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
        labday_to.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "32px");
        labday_to.EnableViewState = false;
        panadmincontenttop.Controls.Add(labday_to);

        // closetexbox
        TextBox tb_close = new TextBox();
        tb_close.ID = $"{dow}_close";
        tb_close.Width = 50;
        tb_close.Text = $"{day_close / 100}:{day_close % 100:00}";
        tb_close.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginBottom, "0px");
        tb_close.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "32px");
        tb_close.EnableViewState = false;
        panadmincontenttop.Controls.Add(tb_close);

        // create checkbox pause
        CheckBox checkbox_opening_pause = new CheckBox();
        checkbox_opening_pause.Text = get_tekst(529);
        checkbox_opening_pause.TextAlign = TextAlign.Left;
        checkbox_opening_pause.ID = $"{dow}_pause_open_check";
        checkbox_opening_pause.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "32px");
        if (pause_open_close == true)
        {
            checkbox_opening_pause.Checked = true;
        }
        else
        {
            checkbox_opening_pause.Checked = false;
        }
        // Same handler as the opening checkbox, but 1 selects the pause section.
        checkbox_opening_pause.Attributes.Add("onclick", $"return chg_dop({dow},1);");
        panadmincontenttop.Controls.Add(checkbox_opening_pause);

        // literal id = "opclp{dow}div"
        Literal litdiv2 = new Literal();
        // The pause div starts visible only when both the day and its pause are checked, so a
        // pause on a closed day stays hidden.
        if ((checkbox_opening_pause.Checked == false) || (checkbox_opening.Checked == false))
        {
            litdiv2.Text = $"<div id=\"opclp{dow}div\" class=\"unseenh\">";
        }
        else
        {
            litdiv2.Text = $"<div id=\"opclp{dow}div\" class=\"inlineblockh\">";
        }
        panadmincontenttop.Controls.Add(litdiv2);

        // pauseopentexbox
        TextBox tb_open2 = new TextBox();
        tb_open2.ID = $"{dow}_pause_open";
        tb_open2.Width = 50;
        // Pause times use the same hhmm to H:MM conversion, so 1230 gives "12:30".
        tb_open2.Text = $"{pause_open / 100}:{pause_open % 100:00}";
        tb_open2.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginBottom, "0px");
        tb_open2.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "32px");
        tb_open2.EnableViewState = false;
        panadmincontenttop.Controls.Add(tb_open2);

        Label labday_to2 = new Label();
        labday_to2.Text = get_tekst(56);
        labday_to2.ID = $"lab5712_{dow}";
        labday_to2.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
        labday_to2.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "32px");
        labday_to2.EnableViewState = false;
        panadmincontenttop.Controls.Add(labday_to2);

        // closepausetexbox
        TextBox tb_close2 = new TextBox();
        tb_close2.ID = $"{dow}_pause_close";
        tb_close2.Width = 50;
        tb_close2.Text = $"{pause_close / 100}:{pause_close % 100:00}";
        tb_close2.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginBottom, "0px");
        tb_close2.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "32px");
        tb_close2.EnableViewState = false;
        panadmincontenttop.Controls.Add(tb_close2);

        // div end
        Literal litdiv2end = new Literal();
        // Closes the inner pause div first and then the outer day div. This order must mirror the
        // two opening literals for the markup to nest correctly.
        litdiv2end.Text = "</div>";
        panadmincontenttop.Controls.Add(litdiv2end);

        // div end
        Literal litdivend = new Literal();
        litdivend.Text = "</div>";
        panadmincontenttop.Controls.Add(litdivend);

    }
}
