/*
 * Saves settings changes made on the user page to the database, driven by postback events from
 * controls that are built per queue or per campaign. Each control ID is a five-character prefix
 * followed by a numeric id. A handler reads that id from the sender's ID, finds related controls
 * that share the id but use another prefix, and folds their states into one integer. Changes to a
 * queue's checkbox, radio list or dropdowns all go through update_inbound, which calls
 * svg_sp_setuserinboundmode. Notification changes call svg_sp_setagentnotifyvalue with an item
 * code that says which setting changed.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;
using System.Data.SqlClient;
using System.Data;

public partial class uservg : System.Web.UI.Page
{
    /// <summary>
    /// Does nothing except stamp the time into Div5 when debug is set.
    /// </summary>
    private void check_CheckedChanged(object sender, EventArgs e)
    {

        if (debug)
        {
            Div5.InnerHtml = Convert.ToString(DateTime.Now) + " Eventhandler !!!!check_CheckedChanged";
        }
    }

    /// <summary>
    /// Only shows a debug timestamp. UpdatePanel2.Update() forces that panel to re-render during a
    /// partial postback, so the stamp becomes visible.
    /// </summary>
    private void Save_settings(object sender, System.EventArgs e)
    {
        if (debug)
        {
            Div5.InnerHtml = Convert.ToString(DateTime.Now) + " Save settings";
            UpdatePanel2.Update();
        }
    }

    /// <summary>
    /// The queue's visibility checkbox changed. The inbound mode is rebuilt from all three of the
    /// queue's controls, because one stored value holds them all.
    /// </summary>
    private void change_visible_queue(object sender, System.EventArgs e)
    {
        int selectedvalue = 0;
        long queuename = 0;
        CheckBox changedCheckBox = (CheckBox)sender;

        // An ID of five or fewer characters leaves queuename at 0, so the related lookups below
        // then use the suffix "0". A suffix that is not numeric makes Convert.ToInt64 throw, and
        // this handler does not catch it.
        if (changedCheckBox.ID.Length > 5)
        {
            queuename = Convert.ToInt64(changedCheckBox.ID.Substring(5));
        }

        string drop1 = "Drppp" + queuename.ToString();

        string dropid = "Dropp" + queuename.ToString();

        DropDownList changedDrop1 = (DropDownList)this.Page.FindControl(drop1);
        DropDownList changedDrop2 = (DropDownList)this.Page.FindControl(dropid);

        // The encoding is (Drppp index + 1) * 100 + Dropp index * 2, plus 1 if the box is
        // unchecked. For example, Drppp index 1, Dropp index 3 and unchecked give 200 + 6 + 1 =
        // 207. The Dropp part stays below 100 only while its index is under 50.
        selectedvalue = (changedDrop1.SelectedIndex + 1) * 100 + changedDrop2.SelectedIndex * 2;

        if (!changedCheckBox.Checked)
            selectedvalue++;
        update_inbound(queuename, selectedvalue);

    }
    /// <summary>
    /// The radio list for a queue changed. The sender's own index fills the hundreds slot, and the
    /// Check and Dropp controls with the same id supply the other parts.
    /// </summary>
    private void change_inboundmode(object sender, System.EventArgs e)
    {
        long selectedvalue = 0; ;
        long queuename = 0;
        RadioButtonList changedCheckBox = (RadioButtonList)sender;

        if (changedCheckBox.ID.Length > 5)
        {
            queuename = Convert.ToInt64(changedCheckBox.ID.Substring(5));
        }
        string checkid = "Check" + queuename.ToString();
        string dropid = "Dropp" + queuename.ToString();

        CheckBox changedCheck = (CheckBox)this.Page.FindControl(checkid);
        DropDownList changedDrop = (DropDownList)this.Page.FindControl(dropid);

        VGglobal.global_log_to_file("user", string.Format("Werst radio change drop {0} radio {1} check {2}", changedDrop.SelectedIndex, changedCheckBox.SelectedIndex, changedCheck.Checked), 1016, 4L);

        // Same layout as change_visible_queue. The radio index plus one gives the hundreds, for
        // example index 0 gives 100 and index 2 gives 300.
        selectedvalue = (changedCheckBox.SelectedIndex + 1) * 100 + changedDrop.SelectedIndex * 2;
        if (!changedCheck.Checked)
            selectedvalue++;

        update_inbound(queuename, selectedvalue);
    }
    /// <summary>
    /// Handles a dropdown whose index fills the doubled slot. The hundreds come from the Drppp
    /// control with the same id, so this dropdown is the Dropp one.
    /// </summary>
    private void change_inboundmodedrop(object sender, System.EventArgs e)
    {
        long selectedvalue = 0;
        long queuename = 0;
        DropDownList changedCheckBox = (DropDownList)sender;

        if (changedCheckBox.ID.Length > 5)
        {
            queuename = Convert.ToInt64(changedCheckBox.ID.Substring(5));
        }
        string checkid = "Check" + queuename.ToString();
        string dropid = "Drppp" + queuename.ToString();

        CheckBox changedCheck = (CheckBox)this.Page.FindControl(checkid);
        DropDownList changedDrop = (DropDownList)this.Page.FindControl(dropid);

        VGglobal.global_log_to_file("user", string.Format("Werst drop change drop {0} radio {1} check {2}", changedCheckBox.SelectedIndex, changedDrop.SelectedIndex, changedCheck.Checked), 1017, 4L);

        // The sender and the looked-up dropdown swap roles here compared with
        // change_inboundmodedrop2: the looked-up Drppp gives the hundreds, and the sender gives
        // the doubled part.
        selectedvalue = (changedDrop.SelectedIndex + 1) * 100 + changedCheckBox.SelectedIndex * 2;
        if (!changedCheck.Checked)
            selectedvalue++;
        update_inbound(queuename, selectedvalue);
    }
    /// <summary>
    /// Handles a dropdown whose index fills the hundreds slot, which is the Drppp position. The
    /// doubled part is read from the Dropp control with the same id.
    /// </summary>
    private void change_inboundmodedrop2(object sender, System.EventArgs e)
    {
        long selectedvalue = 0; ;
        long queuename = 0;
        DropDownList changedCheckBox = (DropDownList)sender;

        if (changedCheckBox.ID.Length > 5)
        {
            queuename = Convert.ToInt64(changedCheckBox.ID.Substring(5));
        }
        string checkid = "Check" + queuename.ToString();
        string dropid = "Dropp" + queuename.ToString();

        CheckBox changedCheck = (CheckBox)this.Page.FindControl(checkid);
        DropDownList changedDrop = (DropDownList)this.Page.FindControl(dropid);

        VGglobal.global_log_to_file("user", string.Format("Werst drop2 radio change drop {0} radio {1} check {2}", changedDrop.SelectedIndex, changedCheckBox.SelectedIndex, changedCheck.Checked), 1018, 4L);

        selectedvalue = (changedCheckBox.SelectedIndex + 1) * 100 + changedDrop.SelectedIndex * 2;
        if (!changedCheck.Checked)
            selectedvalue++;
        update_inbound(queuename, selectedvalue);
    }

    /// <summary>
    /// Stores the selected notification option for a campaign as item 1. The value is the raw
    /// SelectedIndex, not the selected item's value.
    /// </summary>
    private void change_notifydrop(object sender, System.EventArgs e)
    {
        long campaignid = 0;
        DropDownList changedCheckBox = (DropDownList)sender;

        if (changedCheckBox.ID.Length > 5)
        {
            campaignid = Convert.ToInt64(changedCheckBox.ID.Substring(5));
        }

        VGglobal.global_log_to_file("user", string.Format("change_notifydrop {0} value {1}",changedCheckBox.ID,changedCheckBox.SelectedIndex), 1019, 4L);
        string generalconnectionstring = VGglobal.get_registry_generalconnectionstring("user");
        try
        {
            using (SqlConnection connection = new SqlConnection(generalconnectionstring))
            {
                connection.Open();

                using (SqlCommand command = new SqlCommand("svg_sp_setagentnotifyvalue", connection))
                {
                    command.CommandType = CommandType.StoredProcedure;

                    // Setting SqlDbType after AddWithValue overrides the inferred type, so the
                    // long campaign id is sent as an Int. The same applies to every parameter
                    // below.
                    command.Parameters.AddWithValue("@userid", get_userid());
                    command.Parameters[0].SqlDbType = System.Data.SqlDbType.Int;
                    command.Parameters[0].Direction = System.Data.ParameterDirection.Input;

                    command.Parameters.AddWithValue("@campaignid", campaignid);
                    command.Parameters[1].SqlDbType = System.Data.SqlDbType.Int;
                    command.Parameters[1].Direction = System.Data.ParameterDirection.Input;

                    command.Parameters.AddWithValue("@item", 1);
                    command.Parameters[2].SqlDbType = System.Data.SqlDbType.Int;
                    command.Parameters[2].Direction = System.Data.ParameterDirection.Input;

                    command.Parameters.AddWithValue("@value", changedCheckBox.SelectedIndex);
                    command.Parameters[3].SqlDbType = System.Data.SqlDbType.Int;
                    command.Parameters[3].Direction = System.Data.ParameterDirection.Input;

                    command.ExecuteNonQuery();
                }

            }
        }
        catch (Exception ee)
        {
            string logstring = string.Format("Error in change_notifydrop {0}", ee.Message);
            VGglobal.global_log_to_file("user", logstring, 1020, 0L);
        }
    }
    /// <summary>
    /// Stores one notification setting from a text box. The first four characters of the ID pick
    /// the setting, and everything after the fifth character is the campaign id. For example,
    /// "neuig12" gives ch "neui" and campaign 12.
    /// </summary>
    private void change_notifytext(object sender, System.EventArgs e)
    {
        int campaignid=0;
        string ch;
        long item = 0;
        TextBox red, green, blue;
        int value = 0;
        int valr, valg, valb;
        string generalconnectionstring = VGglobal.get_registry_generalconnectionstring("user");
        string tbname;
        TextBox changedTextbox = (TextBox)sender;
        try
        {
            if (changedTextbox.ID.Length > 5)
            {
                campaignid = Convert.ToInt32(changedTextbox.ID.Substring(5));

                ch = changedTextbox.ID.Substring(0, 4);
                // The icon setting (item 2) takes the box's text as an integer directly.
                if (ch == "icon")
                {
                    value = Convert.ToInt32(changedTextbox.Text);
                    item = 2;
                }
                // For a colour setting, the red, green and blue boxes for the campaign are all
                // read, whichever of the three raised the event, so the stored colour is always
                // complete.
                if (ch == "neui")
                {
                    tbname = "neuir" + Convert.ToString(campaignid);
                    red = (TextBox)this.Page.FindControl(tbname);
                    tbname = "neuig" + (Convert.ToInt32(campaignid)).ToString();
                    green = (TextBox)this.Page.FindControl(tbname);
                    tbname = "neuib" + (Convert.ToInt32(campaignid)).ToString();
                    blue = (TextBox)this.Page.FindControl(tbname);
                    valr = Convert.ToInt32(red.Text);
                    valg = Convert.ToInt32(green.Text);
                    valb = Convert.ToInt32(blue.Text);
                    // The colour is packed in decimal as r * 1000000 + g * 1000 + b. For example,
                    // 255, 128, 0 becomes 255128000. Each component needs three digits for this to
                    // decode unambiguously.
                    value = valr * 1000000 + valg * 1000 + valb;

                    item = 3;
                }
                if (ch == "neut")
                {
                    tbname = "neutr" + Convert.ToString(campaignid);
                    red = (TextBox)this.Page.FindControl(tbname);
                    tbname = "neutg" + (Convert.ToInt32(campaignid)).ToString();
                    green = (TextBox)this.Page.FindControl(tbname);
                    tbname = "neutb" + (Convert.ToInt32(campaignid)).ToString();
                    blue = (TextBox)this.Page.FindControl(tbname);
                    valr = Convert.ToInt32(red.Text);
                    valg = Convert.ToInt32(green.Text);
                    valb = Convert.ToInt32(blue.Text);
                    value = valr * 1000000 + valg * 1000 + valb;
                    item = 4;
                }
                if (ch == "redi")
                {
                    tbname = "redir" + Convert.ToString(campaignid);
                    red = (TextBox)this.Page.FindControl(tbname);
                    tbname = "redig" + (Convert.ToInt32(campaignid)).ToString();
                    green = (TextBox)this.Page.FindControl(tbname);
                    tbname = "redib" + (Convert.ToInt32(campaignid)).ToString();
                    blue = (TextBox)this.Page.FindControl(tbname);
                    valr = Convert.ToInt32(red.Text);
                    valg = Convert.ToInt32(green.Text);
                    valb = Convert.ToInt32(blue.Text);
                    value = valr * 1000000 + valg * 1000 + valb;
                    item = 5;
                }
                if (ch == "redt")
                {
                    tbname = "redtr" + Convert.ToString(campaignid);
                    red = (TextBox)this.Page.FindControl(tbname);
                    tbname = "redtg" + (Convert.ToInt32(campaignid)).ToString();
                    green = (TextBox)this.Page.FindControl(tbname);
                    tbname = "redtb" + (Convert.ToInt32(campaignid)).ToString();
                    blue = (TextBox)this.Page.FindControl(tbname);
                    valr = Convert.ToInt32(red.Text);
                    valg = Convert.ToInt32(green.Text);
                    valb = Convert.ToInt32(blue.Text);
                    value = valr * 1000000 + valg * 1000 + valb;
                    item = 6;
                }
            }


            // This step runs even when no prefix matched or the ID was too short. In that case
            // item and value are still 0, and campaign 0 is sent for a short ID.
            using (SqlConnection connection = new SqlConnection(generalconnectionstring))
            {
                connection.Open();

                using (SqlCommand command = new SqlCommand("svg_sp_setagentnotifyvalue", connection))
                {
                    command.CommandType = CommandType.StoredProcedure;

                    command.Parameters.AddWithValue("@userid", get_userid());
                    command.Parameters[0].SqlDbType = System.Data.SqlDbType.Int;
                    command.Parameters[0].Direction = System.Data.ParameterDirection.Input;

                    command.Parameters.AddWithValue("@campaignid", campaignid);
                    command.Parameters[1].SqlDbType = System.Data.SqlDbType.Int;
                    command.Parameters[1].Direction = System.Data.ParameterDirection.Input;

                    command.Parameters.AddWithValue("@item", item);
                    command.Parameters[2].SqlDbType = System.Data.SqlDbType.Int;
                    command.Parameters[2].Direction = System.Data.ParameterDirection.Input;

                    command.Parameters.AddWithValue("@value", value);
                    command.Parameters[3].SqlDbType = System.Data.SqlDbType.Int;
                    command.Parameters[3].Direction = System.Data.ParameterDirection.Input;

                    command.ExecuteNonQuery();
                }

            }
        }
        catch (Exception ee)
        {
            string logstring = string.Format("Error in change_notifytext {0}", ee.Message);
            VGglobal.global_log_to_file("user", logstring, 1021, 0L);
        }


    }

    /// <summary>
    /// Writes one combined inbound-mode value for the current user and queue. All four inbound
    /// handlers call this method.
    /// </summary>
    private void update_inbound(long campaignid, long inboundmode)
    {
        string logstring;

        long userid = get_userid();

        string generalconnectionstring = VGglobal.get_registry_generalconnectionstring("user");
        // The intended call is logged before the connection opens, so the log shows the attempt
        // even if the database call then fails.
        logstring = string.Format("update_inbound svg_sp_setuserinboundmode userid {0}  queuenameid {1} inboundmode {2}",userid,campaignid,inboundmode);
        VGglobal.global_log_to_file("user", logstring, 1022, 4L);
        try
        {
            using (SqlConnection connection = new SqlConnection(generalconnectionstring))
            {
                connection.Open();

                using (SqlCommand command = new SqlCommand("svg_sp_setuserinboundmode", connection))
                {
                    command.CommandType = CommandType.StoredProcedure;

                    // get_userid() is called again here rather than reusing userid, so the value
                    // sent is the one returned by this second call.
                    command.Parameters.AddWithValue("@userid", get_userid());
                    command.Parameters[0].SqlDbType = System.Data.SqlDbType.Int;
                    command.Parameters[0].Direction = System.Data.ParameterDirection.Input;

                    command.Parameters.AddWithValue("@queuenameid", campaignid);
                    command.Parameters[1].SqlDbType = System.Data.SqlDbType.Int;
                    command.Parameters[1].Direction = System.Data.ParameterDirection.Input;

                    command.Parameters.AddWithValue("@inboundmode", inboundmode);
                    command.Parameters[2].SqlDbType = System.Data.SqlDbType.Int;
                    command.Parameters[2].Direction = System.Data.ParameterDirection.Input;

                    command.ExecuteNonQuery();
                }

            }

        }
        catch (Exception)
        {

        }

    }
}
