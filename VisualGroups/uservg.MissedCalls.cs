/*
 * Builds the dynamic, paged control rows of a page section inside UpdatePanel1 and handles their
 * clicks. Three row builders each add a header row and then one row per visible entry: queue
 * preferences and per-queue missed-call visibility are read through a stored procedure, and the
 * missed calls are read through a direct query. Paging state lives in the wheelsum text control as
 * a page number. A builder reads it, clamps it and writes it back, and the click handlers
 * overwrite it, along with Voorkeurchoice and wheel. Each handler takes a numeric id from the part
 * of the clicked control's ID after its 9-character prefix, writes the change, and then re-arms
 * Timer1 at 100 ms.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using Microsoft.Win32;

public partial class uservg : System.Web.UI.Page
{
// =============================================================================

// -----------------------------------------------------------------------------
// sets the inbound mode of the user for the queue of the pressed button

private void update_queue_dashboard_button(object sender, EventArgs e)
{
  int queueid = 0;
  int inboundmode = 0;
  Button butt;

  // The cast is outside the try block, so a sender that is not a Button throws here instead of
  // being logged.
  butt = (Button)sender;
// update server
  try
  {
    // IDs are a 9-character prefix followed by a queue number, so "potstati_12" gives queue 12. An
    // ID of exactly 9 characters leaves queueid at 0.
    if (butt.ID.Length > 9)
    {
      queueid = Convert.ToInt32(butt.ID.Substring(9));
    }
    // The queue-name button and its tick image share the numeric suffix, so the tick is found as
    // "totstati_" plus that suffix. If no such control exists, the null dereference below is
    // caught and logged with code 1066.
    string stati = "totstati_" + butt.ID.Substring(9);
    ImageButton totstati = (ImageButton)Page.FindControl(stati);
    // The mode sent is the opposite of the tick's current state: an unticked image sends 9001, and
    // any other image sends 9000.
    if (totstati.ImageUrl == "images\\Vink_UIT_500.png")
    {
      inboundmode = 9001;
    }
    else
    {
      inboundmode = 9000;
    }
    string connectionString = VGglobal.get_registry_generalconnectionstring("user");
    using (SqlConnection conn = new SqlConnection(connectionString))	
    {
      conn.Open();
      // svg_sp_setuserinboundmode stores the mode for this user and queue. The connection is
      // opened from the "user" connection string read from the registry.
      using (SqlCommand comm = new SqlCommand("svg_sp_setuserinboundmode", conn))	
      {
        comm.CommandType = CommandType.StoredProcedure;
        // Parameters are typed and directed by position (0, 1, 2), so inserting or reordering an
        // AddWithValue call shifts which parameter each of the following lines changes.
        comm.Parameters.AddWithValue("@userid", get_userid());
        comm.Parameters[0].SqlDbType = SqlDbType.Int;
        comm.Parameters[0].Direction = ParameterDirection.Input;
        comm.Parameters.AddWithValue("@queuenameid", queueid);
        comm.Parameters[1].SqlDbType = SqlDbType.Int;
        comm.Parameters[1].Direction = ParameterDirection.Input;
        comm.Parameters.AddWithValue("@inboundmode", inboundmode);
        comm.Parameters[2].SqlDbType = SqlDbType.Int;
        comm.Parameters[2].Direction = ParameterDirection.Input;
				comm.ExecuteNonQuery();
      }
    }
  }
  catch (Exception ex)
  {
    // Any failure, from parsing the ID through executing the procedure, only writes a log entry
    // with code 1066. The page is not told about it.
    VGglobal.global_log_to_file("user", ex.Message, 1066, 0);
  }
  // Timer1 is re-armed whether or not the update succeeded.
  Timer1.Interval = 100;
  Timer1.Enabled = true;
}


// =============================================================================

// -----------------------------------------------------------------------------
// returns the current date and time as html text

public string getdatetime()
{
	string months = string.Empty;
	string datetimestring = string.Empty;
	DateTime currentdatetime = DateTime.Now;
	
  // Month names come from text ids 63 to 74, so January maps to 63 and December to 74. They are
  // fetched in the current page language through get_tekst.
  switch(currentdatetime.Month)
  {
   case 1:
	  months = get_tekst(63);
	  break;
	case 2:
	  months = get_tekst(64);
	  break;
	case 3:
	  months = get_tekst(65);
	  break;
	case 4:
	  months = get_tekst(66);
	  break;
	case 5:
	  months = get_tekst(67);
	  break;
	case 6:
	  months = get_tekst(68);
	  break;
	case 7:
	  months = get_tekst(69);
	  break;
	case 8:
	  months = get_tekst(70);
	  break;
	case 9:
	  months = get_tekst(71);
	  break;
	case 10:
	  months = get_tekst(72);
	  break;
	case 11:
	  months = get_tekst(73);
	  break;
	case 12:
	  months = get_tekst(74);
	  break;
	}
	// Language 2 adds a period after the day number. Only the minute is zero-padded to two digits,
	// so hour 9 and minute 7 render as <b>9:07</b>. The Second argument is not referenced by
	// either format string.
	if (get_language() == 2)
	{
    datetimestring = string.Format("{0}. {1} {2}&nbsp;&nbsp;<b>{3}:{4,2:00}</b>", currentdatetime.Day,
						 	  months, currentdatetime.Year, currentdatetime.Hour, currentdatetime.Minute, currentdatetime.Second);
	}
	else
	{
    datetimestring = string.Format("{0} {1} {2}&nbsp;&nbsp;<b>{3}:{4,2:00}</b>", currentdatetime.Day,
						 	  months, currentdatetime.Year, currentdatetime.Hour, currentdatetime.Minute, currentdatetime.Second);
	}
  return datetimestring;
}


// -----------------------------------------------------------------------------
// queries url for dashboard

public bool isdashboard()
{
	string addressCommunicator;
	addressCommunicator = Convert.ToString(Request.Url);
	// The search runs case-insensitively over the whole URL, query string included, so "dashboard"
	// anywhere in it counts.
	if (addressCommunicator.IndexOf("dashboard", StringComparison.CurrentCultureIgnoreCase) >= 0)
	{
	   return true;
	}
	else return false;
}

// -----------------------------------------------------------------------------
// queries url for loggedout

public bool isloggedout()
{
	string addressCommunicator;
	addressCommunicator = Convert.ToString(Request.Url);
	// This is a plain substring test, so any URL containing "loggedout=1", including a longer
	// value that starts with 1, returns true.
	if (addressCommunicator.IndexOf("loggedout=1", StringComparison.CurrentCultureIgnoreCase) >= 0)
	{
	   return true;
	}
	else return false;
}


/// <summary>
/// Renders the queue-preference list. It adds a header row, one row per queue on the current page,
/// and blank filler rows. Clicks on a row send its 1-based position on the page through wheelsum.
/// </summary>
public void get_voorkeur_details()
{
  string result;
  int counter_rows, count_numberofprefs, voorkeur_offset;
  bool allowstochange = false;

	Color array_color;

	string connectionString = VGglobal.get_registry_generalconnectionstring("user");
     // arbitrary start
  result = "Start routine server:";
	SqlDataReader reader;
  
  // The row count comes from get_urlrows. It falls back to 7 when that call throws or returns
  // fewer than 5 rows, so with 3 requested, 7 rows are drawn.
  int number_of_rows = 7;
  try
  {
    number_of_rows = get_urlrows();
  }
  catch (Exception)
  {
    number_of_rows = 7;
  }
  if (number_of_rows < 5)
  {
     number_of_rows = 7;
  }
  voorkeur_offset = 0;
  int idx_max = number_of_rows - 1;

  {
    try
    {
        // queue-names
      List<SCREENQUEUE> queue_list = new List<SCREENQUEUE>();
      Label label_aantal;
      Button button_voorkeur;
      ImageButton button_vinkje;
      Panel Panel1, Panel2, Panel3;
      string cssfile;

      using (SqlConnection conn = new SqlConnection(connectionString))
      {
        conn.Open();

        using (SqlCommand comm = new SqlCommand("svg_sp_getqueuesforusers", conn))
        {
          comm.CommandType = CommandType.StoredProcedure;
          comm.Parameters.AddWithValue("@userid", get_userid());
          comm.Parameters[0].SqlDbType = SqlDbType.Int;
          comm.Parameters[0].Direction = ParameterDirection.Input;
	        // The reader is read inside the using block of the connection. Disposing that
	        // connection at the end of the block also closes the reader.
	        reader = comm.ExecuteReader();
	        if (reader.Read())
	        {
            queue_list.Clear();
            result = string.Empty;
            counter_rows = 0;
            do
            {
              // The first row returned by svg_sp_getqueuesforusers is always skipped, and only
              // rows after it become entries in queue_list.
              if (counter_rows > 0)
              {
                SCREENQUEUE screenqueue = default(SCREENQUEUE);
                // get record from queue-names as stored in database
                if (reader.IsDBNull(0) != true)
                {
                  screenqueue.campaignid = (int)reader.GetInt32(0);
                }
                else
                {
                  screenqueue.campaignid = 0;
                }
                if (reader.IsDBNull(1) != true)
                {
                  screenqueue.campaignname = (string)reader.GetString(1);
                }
                else
                {
                  screenqueue.campaignname = string.Empty;
                }
                if (reader.IsDBNull(2) != true)
                {
                  // Column 2 drives visibility by parity: an odd value such as 3 hides the queue,
                  // an even value such as 4 shows it, and NULL hides it.
                  if (reader.GetInt32(2) % 2 == 1)   // odd dummy
                  {
                    screenqueue.visible = false;
                  }
                  else
                  {
                    screenqueue.visible = true;
                  }
                }
                else
                {
                  screenqueue.visible = false;
                }
                // Column 12 holds the colour packed as R*1000000 + G*1000 + B. NULL becomes 0,
                // which decodes to black.
                if (reader.IsDBNull(12) != true)
                {
                  screenqueue.rgbcolor = (int)reader.GetInt32(12);
                }
                else
                {
                  screenqueue.rgbcolor = 0;
                }
                // added: if explicitly allowed for use to change preferences, then we can.
                if (reader.IsDBNull(14) == true)
                {
				    // A NULL in column 14 means users may change preferences. allowstochange
				    // becomes true as soon as any single queue allows it, and it is used only for
				    // the header row.
				    screenqueue.allowuserstochangepreferences = true;
				    allowstochange = true;
					}
				    else
				    {
		          screenqueue.allowuserstochangepreferences = reader.GetBoolean(14);
		          if (screenqueue.allowuserstochangepreferences == true)
		          {
		            allowstochange = true;
		          }
		        }

                queue_list.Add(screenqueue);
              }
              counter_rows++;
            } while (reader.Read());
          }
        }
      }
// when wheelsum contains a 1, 2, 3, ..., the next or previous page needs to be shown.
      if (queue_list.Count == 0) // nothing found, show at least the popup queues
      {
        // With no queues, the header row gets no click handlers and no image. The remaining height
        // is then filled with number_of_rows blank rows, and the method returns early, before the
        // UpdatePanel1.Update call at the end.
        label_aantal = new Label();
        label_aantal.Text = "";
        label_aantal.EnableViewState = false;
        label_aantal.CssClass = "leftblock , colorwhitel , height18 , padwidthtotalinit , backcolordarkgreen";
        UpdatePanel1.ContentTemplateContainer.Controls.Add(label_aantal);

        button_voorkeur = new Button();
        button_voorkeur.Text = get_tekst(23);
        button_voorkeur.ID = "ppuqueue_" + Convert.ToString(0);
        button_voorkeur.EnableViewState = false;
        button_voorkeur.CssClass = "leftblock , colorwhitel , height18 , padwidthtotal , backcolordarkgreen";
        UpdatePanel1.ContentTemplateContainer.Controls.Add(button_voorkeur);
        button_vinkje = new ImageButton();
        button_vinkje.ImageUrl = "";
        button_vinkje.CssClass = "leftblock , colorwhitel , height18 , padwidthtotalvinkje , backcolordarkgreen";
        button_vinkje.ID = "tpuqueue_" + Convert.ToString(0);

        UpdatePanel1.ContentTemplateContainer.Controls.Add(button_vinkje);

        Panel1 = new Panel();
        Panel1.CssClass = "bothblock , height0 , width0";
        Panel1.EnableViewState = false;
        UpdatePanel1.ContentTemplateContainer.Controls.Add(Panel1);

        create_empty_longrows(number_of_rows - queue_list.Count, false, false, -1, true, number_of_rows);
        return;
      }
        // call popup
      label_aantal = new Label();
      label_aantal.Text = "";
      label_aantal.EnableViewState = false;
      label_aantal.CssClass = "leftblock , colorwhitel , height18 , padwidthtotalinit , backcolordarkgreen";
      UpdatePanel1.ContentTemplateContainer.Controls.Add(label_aantal);
      button_voorkeur = new Button();
      button_voorkeur.Text = get_tekst(23);
      button_voorkeur.ID = "ppuqueue_" + Convert.ToString(0);
      button_voorkeur.EnableViewState = false;
      button_voorkeur.CssClass = "leftblock , colorwhitel , height18 , padwidthtotal , backcolordarkgreen";
      // The header button gets the preference handler. Its ID "ppuqueue_0" makes wheelsum become
      // "0" when it is clicked.
      button_voorkeur.Click += new System.EventHandler(update_voorkeur_button);
      UpdatePanel1.ContentTemplateContainer.Controls.Add(button_voorkeur);
      button_vinkje = new ImageButton();
      // The header's stripes image and its click handler are attached only when at least one queue
      // allowed changes. Otherwise the image has no URL and does nothing when clicked.
      if (allowstochange==true)
      {
        button_vinkje.ImageUrl = "images\\Streepjes_WIT_500.png";
      }
      else
      {
        button_vinkje.ImageUrl = "";
      }
      button_vinkje.CssClass = "leftblock , colorwhitel , height18 , padwidthtotalstreepje , backcolordarkgreen";
      button_vinkje.ID = "tpuqueue_" + Convert.ToString(0);
      if (allowstochange==true)
      {
        button_vinkje.Click += new ImageClickEventHandler(update_voorkeur);
      }
      UpdatePanel1.ContentTemplateContainer.Controls.Add(button_vinkje);

      Panel1 = new Panel();
      Panel1.CssClass = "bothblock , height0 , width0";
      Panel1.EnableViewState = false;
      UpdatePanel1.ContentTemplateContainer.Controls.Add(Panel1);
      // Panel2 draws a 9-pixel separator band under the header, and Panel3 clears the float after
      // it.
      Panel2 = new Panel();
      Panel2.CssClass = "normalblock , height9 , width72, backcolorredeven ";
      Panel2.EnableViewState = false;
      UpdatePanel1.ContentTemplateContainer.Controls.Add(Panel2);
      Panel3 = new Panel();
      Panel3.CssClass = "bothblock , height0 , width0";
      Panel3.EnableViewState = false;
      UpdatePanel1.ContentTemplateContainer.Controls.Add(Panel3);


       // which ones to check
      voorkeur_offset = 0;
      // By default the first page is shown: indexes 0 up to min(count, rows) - 1. For example, 4
      // queues and 7 rows give indexes 0 to 3.
      idx_max = queue_list.Count > number_of_rows ? number_of_rows - 1 : queue_list.Count - 1;
      int count_from_database = queue_list.Count;

      // When everything fits on one page, the stored page number is cleared, so a later, longer
      // list starts again on page 0.
      if (count_from_database <= number_of_rows)
      {
          wheelsum.Text = "";
      }
      else
      {
          if (wheelsum.Text.Length > 0)
          {
              try
              {
                  count_numberofprefs = Convert.ToInt32(wheelsum.Text);
                  // A page past the end is clamped to the last page. For example, 20 queues, 7
                  // rows and page 5: 20 < 35, so the page becomes 19/7 = 2, the offset 14, and
                  // rows 14 to 19 are shown.
                  if (count_from_database < (count_numberofprefs * number_of_rows))
                  {
                      count_numberofprefs = (count_from_database - 1) / number_of_rows;
                      wheelsum.Text = Convert.ToString(count_numberofprefs);
                      voorkeur_offset = (count_numberofprefs) * number_of_rows;
                      idx_max = queue_list.Count - 1;
                  }
                  else
                  {
                      voorkeur_offset = (count_numberofprefs) * number_of_rows;
                      // A page that fits shows rows offset to offset+rows-1, cut to the last
                      // index. For example, page 2 of 20 gives 14 to 20, which is cut to 19.
                      idx_max = voorkeur_offset + number_of_rows - 1;
// ID-numbers run from 0 .. count_from_db-1, so idx_max must be value and not another number_cursor number
                      if (idx_max >= queue_list.Count)
                      {
                          idx_max = queue_list.Count - 1;
                      }
                  }
              }
              catch (Exception)
              {
              }
          }
      }     // check which lines
        // add campaignname 
      cssfile = get_cssfile();
      // A wheelsum value that is not a number is swallowed by the empty catch, which leaves the
      // first-page window from above in place.
      for (counter_rows = voorkeur_offset; counter_rows <= idx_max; counter_rows++)
      {
          if (check_rgb(queue_list[counter_rows].rgbcolor) == true)
          {
              // Decodes the packed colour. For example, 255128000 gives R = 255, G = 128, B = 0,
              // which are passed on with the current css file. A value that fails check_rgb falls
              // back to black.
              array_color = VGglobal.get_correct_color(queue_list[counter_rows].rgbcolor / (1000 * 1000),
                  (queue_list[counter_rows].rgbcolor % (1000 * 1000)) / 1000,
                  queue_list[counter_rows].rgbcolor % 1000, cssfile);
          }
          else
          {
              array_color = Color.FromArgb(0, 0, 0);
          }
          label_aantal = new Label();
          label_aantal.Text = "";
          label_aantal.EnableViewState = false;
          label_aantal.CssClass = "leftblock , colorwhitel , height18 , padwidthtotalinit ";
          label_aantal.BackColor = array_color;
          UpdatePanel1.ContentTemplateContainer.Controls.Add(label_aantal);
          button_voorkeur = new Button();
          button_voorkeur.Text = queue_list[counter_rows].campaignname;
          // This ID numbers rows by 1-based position in queue_list, not by campaign id. The
          // update_voorkeur handlers therefore write a position into wheelsum.
          button_voorkeur.ID = "ppuqueue_" + Convert.ToString((counter_rows + 1));
          button_voorkeur.EnableViewState = false;
          button_voorkeur.CssClass = "leftblock , colorwhitel , height18 , padwidthtotal";
          button_voorkeur.BackColor = array_color;
          button_voorkeur.Click += new System.EventHandler(update_voorkeur_button);
          UpdatePanel1.ContentTemplateContainer.Controls.Add(button_voorkeur);

          button_vinkje = new ImageButton();
          if (queue_list[counter_rows].visible == true)
          {
              button_vinkje.ImageUrl = "images\\Vink_AAN_500.png";
          }
          else
          {
              button_vinkje.ImageUrl = "images\\Vink_UIT_500.png";
          }
          if (queue_list[counter_rows].allowuserstochangepreferences == true)
          {
            button_vinkje.ImageUrl = "images\\Streepjes_WIT_500.png";
          }
          else
          {
            button_vinkje.ImageUrl = "images\\Streepjes_WIT_500.png";
          }
          button_vinkje.ID = "tpuqueue_" + Convert.ToString((counter_rows + 1));
          button_vinkje.CssClass = "leftblock , colorwhitel , height18 , padwidthtotalstreepje";
          button_vinkje.BackColor = array_color;
          // Every queue row's image gets the preference handler, regardless of its
          // allowuserstochangepreferences value.
          button_vinkje.Click += new System.Web.UI.ImageClickEventHandler(update_voorkeur);
          UpdatePanel1.ContentTemplateContainer.Controls.Add(button_vinkje);

          Panel2 = new Panel();
          Panel2.CssClass = "bothblock , height0 , width0";
          Panel2.EnableViewState = false;
          UpdatePanel1.ContentTemplateContainer.Controls.Add(Panel2);
      }
      if (queue_list.Count <= number_of_rows)  // take height available
      {
          create_empty_longrows(number_of_rows - queue_list.Count, false, false, -1, true, number_of_rows);
      }
      else
      {
          // In the paged case, the filler count is rows - 1 - (rows shown - 1). A full page of 7
          // gets 0 blank rows, and a last page of 6 gets 1. The two flags tell
          // create_empty_longrows whether an earlier page (offset > 0) or a later page exists.
          create_empty_longrows(number_of_rows - 1 - (idx_max - voorkeur_offset), 
              voorkeur_offset > 0 ? true : false, idx_max < queue_list.Count - 1 ? true : false,
              -1, true, number_of_rows);
      }
    }
    catch (Exception)
    {
    }
  }
  UpdatePanel1.Update();
}

/// <summary>
/// Handles a click on a queue row's image. It marks a preference choice in Voorkeurchoice and
/// stores the row's ID suffix in wheelsum, so "tpuqueue_3" writes "3".
/// </summary>
private void update_voorkeur(object sender, EventArgs e)
{
	int campaignid = 0;
  ImageButton image_button;

	image_button = (ImageButton)sender;
// update server
  try
  {
    if (image_button.ID.Length > 9)
    {
      campaignid = Convert.ToInt32(image_button.ID.Substring(9));
    }
    Voorkeurchoice.Text = "1";
    // wheelsum is the same field the list builders read as a page number, so this click also
    // decides which page the next build shows.
    wheelsum.Text = image_button.ID.Substring(9);
    wheel.Text = "";

	UpdatePanel1.Update();
  }
  catch (Exception ex)
  {
    VGglobal.global_log_to_file("user", ex.Message, 1067, 0);
  }
  Timer1.Interval = 100;
  Timer1.Enabled = true;
}

/// <summary>
/// This is the same as update_voorkeur, but for the queue-name Button. Its failures are logged with
/// code 1068.
/// </summary>
private void update_voorkeur_button(object sender, EventArgs e)
{
	int campaignid = 0;
  Button image_button;

	image_button = (Button)sender;
// update server
  try
  {
    if (image_button.ID.Length > 9)
    {
      campaignid = Convert.ToInt32(image_button.ID.Substring(9));
    }
    Voorkeurchoice.Text = "1";
    wheelsum.Text = image_button.ID.Substring(9);
    wheel.Text = "";

	UpdatePanel1.Update();
  }
  catch (Exception ex)
  {
    VGglobal.global_log_to_file("user", ex.Message, 1068, 0);
  }
  Timer1.Interval = 100;
  Timer1.Enabled = true;
}

/// <summary>
/// Clears all three state fields, so the next build starts on page 0 with no preference choice.
/// </summary>
private void update_voorkeur_leeg(object sender, EventArgs e)
{
  try
  {
    Voorkeurchoice.Text = "";
    wheelsum.Text = "";
    wheel.Text = "";
    UpdatePanel1.Update();
  }
  catch (Exception ex)
  {
    VGglobal.global_log_to_file("user", ex.Message, 1069, 0);
  }
  Timer1.Interval = 100;
  Timer1.Enabled = true;
}

/// <summary>
/// Renders the per-queue missed-call switches: a header tick for all queues and one tick per queue
/// on the current page. Paging works the same way as in get_voorkeur_details.
/// </summary>
public void get_gemist_details()
{
  string result;
  Color array_color;
  int counter_rows, count_numberofprefs, voorkeur_offset;
  bool allvisible = true;
  
  result = "Start routine server:";

  SqlDataReader reader;
  string connectionString = VGglobal.get_registry_generalconnectionstring("user");
  int number_of_rows = 7;
  try
  {
    number_of_rows = get_urlrows();
  }
  catch (Exception)
  {
    number_of_rows = 7;
  }
  if (number_of_rows < 5)
  {
     number_of_rows = 7;
  }
  voorkeur_offset = 0;
  int idx_max = number_of_rows - 1;

  {
    try
    {
        // queue-names
      List<SCREENQUEUE> queue_list = new List<SCREENQUEUE>();
      Label label_aantal;
      Button button_voorkeur;
      ImageButton button_vinkje;
      Panel Panel1, Panel2, Panel3;
      string cssfile;

      using (SqlConnection conn = new SqlConnection(connectionString))
      {
        conn.Open();

        using (SqlCommand comm = new SqlCommand("svg_sp_getqueuesforusers", conn))
        {
          comm.CommandType = CommandType.StoredProcedure;
          comm.Parameters.AddWithValue("@userid", get_userid());
          comm.Parameters[0].SqlDbType = SqlDbType.Int;
          comm.Parameters[0].Direction = ParameterDirection.Input;
	        reader = comm.ExecuteReader();
	        if (reader.Read())
	        {
            queue_list.Clear();
            result = string.Empty;
            counter_rows = 0;
            do
            {
              if (counter_rows > 0)
              {
                SCREENQUEUE screenqueue = default(SCREENQUEUE);
                // get record from queue-names as stored in database
                if (reader.IsDBNull(0) != true)
                {
                  screenqueue.campaignid = (int)reader.GetInt32(0);
                }
                else
                {
                  screenqueue.campaignid = 0;
                }
                if (reader.IsDBNull(1) != true)
                {
                  screenqueue.campaignname = (string)reader.GetString(1);
                }
                else
                {
                  screenqueue.campaignname = string.Empty;
                }
                // Visibility here comes from column 11. Zero or NULL means the queue's missed
                // calls are hidden, and either one also clears allvisible for the header tick.
                if (reader.IsDBNull(11) != true)
                {
                  if (reader.GetInt32(11) == 0)   // pauserester dummy
                  {
                    screenqueue.visible = false;
                    allvisible = false;
                  }
                  else
                  {
                    screenqueue.visible = true;
                  }
                }
                else
                {
                  screenqueue.visible = false;
                  allvisible = false;
                }
                if (reader.IsDBNull(12) != true)
                {
                  screenqueue.rgbcolor = (int)reader.GetInt32(12);
                }
                else
                {
                  screenqueue.rgbcolor = 0;
                }
                queue_list.Add(screenqueue);
              }
              counter_rows++;
            } while (reader.Read());
          }
        }
      }     // fill screenqueue
      label_aantal = new Label();
      label_aantal.Text = "";
      label_aantal.EnableViewState = false;
      label_aantal.CssClass = "leftblock , colorwhitel , height18 , padwidthtotalinit , backcolordarkgreen";
      UpdatePanel1.ContentTemplateContainer.Controls.Add(label_aantal);

      button_voorkeur = new Button();
      button_voorkeur.Text = get_tekst(23);
      button_voorkeur.EnableViewState = false;
      button_voorkeur.CssClass = "leftblock , colorwhitel , height18 , padwidthtotal , backcolordarkgreen";
      // The header pair uses suffix "0", so clicking it updates queue 0. Convert.ToString("0") is
      // just "0".
      button_voorkeur.ID = "potstati_" + Convert.ToString("0");
      button_voorkeur.Click += new System.EventHandler(update_queue_missedcalls_button);
      UpdatePanel1.ContentTemplateContainer.Controls.Add(button_voorkeur);
      button_vinkje = new ImageButton();
      // The header tick shows as on only when every queue read is visible. An empty list leaves
      // allvisible true and shows it ticked.
      if (allvisible == false)
      {
        button_vinkje.ImageUrl = "images\\Vink_UIT_500.png";
      }
      else
      {
        button_vinkje.ImageUrl = "images\\Vink_AAN_500.png";
      }
      button_vinkje.CssClass = "leftblock , colorwhitel , height18 , padwidthtotalvinkje , backcolordarkgreen";
      button_vinkje.ID = "totstati_" + Convert.ToString("0");
      button_vinkje.Click += new ImageClickEventHandler(update_queue_missedcalls);
      UpdatePanel1.ContentTemplateContainer.Controls.Add(button_vinkje);

      Panel1 = new Panel();
      Panel1.CssClass = "bothblock , height0 , width0";
      Panel1.EnableViewState = false;
      UpdatePanel1.ContentTemplateContainer.Controls.Add(Panel1);
      Panel2 = new Panel();
      Panel2.CssClass = "normalblock , height9 , width72, backcolorredeven ";
      Panel2.EnableViewState = false;
      UpdatePanel1.ContentTemplateContainer.Controls.Add(Panel2);
      Panel3 = new Panel();
      Panel3.CssClass = "bothblock , height0 , width0";
      Panel3.EnableViewState = false;
      UpdatePanel1.ContentTemplateContainer.Controls.Add(Panel3);
      voorkeur_offset = 0;
      idx_max = queue_list.Count > number_of_rows ? number_of_rows - 1 : queue_list.Count - 1;
      int count_from_database = queue_list.Count;

      if (count_from_database <= number_of_rows)
      {
          wheelsum.Text = "";
      }
      else
      {
          if (wheelsum.Text.Length > 0)
          {
              try
              {
                  count_numberofprefs = Convert.ToInt32(wheelsum.Text);
                  if (count_from_database < (count_numberofprefs * number_of_rows))
                  {
                      count_numberofprefs = (count_from_database - 1) / number_of_rows;
                      wheelsum.Text = Convert.ToString(count_numberofprefs);
                      voorkeur_offset = (count_numberofprefs) * number_of_rows;
                      idx_max = queue_list.Count - 1;
                  }
                  else
                  {
                      voorkeur_offset = (count_numberofprefs) * number_of_rows;
                      idx_max = voorkeur_offset + number_of_rows - 1;
// ID-numbers run from 0 .. count_from_db-1, so idx_max must be value and not another number_cursor number
                      if (idx_max >= queue_list.Count)
                      {
                          idx_max = queue_list.Count - 1;
                      }
                  }
              }
              catch (Exception)
              {
              }
          }
      }     // check which lines
        // add campaignname
      cssfile = get_cssfile();
      for (counter_rows = voorkeur_offset; counter_rows <= idx_max; counter_rows++)
      {
          if (check_rgb(queue_list[counter_rows].rgbcolor) == true)
          {
              array_color = VGglobal.get_correct_color(queue_list[counter_rows].rgbcolor / (1000 * 1000),
                  (queue_list[counter_rows].rgbcolor % (1000 * 1000)) / 1000,
                  queue_list[counter_rows].rgbcolor % 1000, cssfile);
          }
          else
          {
              array_color = Color.FromArgb(0, 0, 0);
          }
          label_aantal = new Label();
          label_aantal.Text = "";
          label_aantal.EnableViewState = false;
          label_aantal.CssClass = "leftblock , colorwhitel , height18 , padwidthtotalinit";
          label_aantal.BackColor = array_color;
          UpdatePanel1.ContentTemplateContainer.Controls.Add(label_aantal);
          button_voorkeur = new Button();
          button_voorkeur.Text = queue_list[counter_rows].campaignname;
          button_voorkeur.EnableViewState = false;
          button_voorkeur.CssClass = "leftblock , colorwhitel , height18 , padwidthtotal";
          button_voorkeur.BackColor = array_color;
          // Unlike in the preference list, these IDs carry the campaign id, so the handlers send
          // that id straight to update_inbound.
          button_voorkeur.ID = "potstati_" + Convert.ToString(queue_list[counter_rows].campaignid);
          button_voorkeur.Click += new System.EventHandler(update_queue_missedcalls_button);
          UpdatePanel1.ContentTemplateContainer.Controls.Add(button_voorkeur);
          button_vinkje = new ImageButton();
          if (queue_list[counter_rows].visible == true)
          {
              button_vinkje.ImageUrl = "images\\Vink_AAN_500.png";
          }
          else
          {
              button_vinkje.ImageUrl = "images\\Vink_UIT_500.png";
          }
          button_vinkje.ID = "totstati_" + Convert.ToString(queue_list[counter_rows].campaignid);
          button_vinkje.CssClass = "leftblock , colorwhitel , height18 , padwidthtotalvinkje ";
          button_vinkje.BackColor = array_color;
          button_vinkje.Click += new System.Web.UI.ImageClickEventHandler(update_queue_missedcalls);
          UpdatePanel1.ContentTemplateContainer.Controls.Add(button_vinkje);

          Panel2 = new Panel();
          Panel2.CssClass = "bothblock , height0 , width0";
          Panel2.EnableViewState = false;
          UpdatePanel1.ContentTemplateContainer.Controls.Add(Panel2);
      }
      // When all entries fit on one page, filler rows make up the difference. For example, 4
      // queues in 7 rows get 3 blank rows with no paging arrows.
      if (queue_list.Count <= number_of_rows)  // take height available
      {
          create_empty_longrows(number_of_rows - queue_list.Count, false, false, -1, true, number_of_rows);
      }
      else
      {
          create_empty_longrows(number_of_rows - 1 - (idx_max - voorkeur_offset), 
              voorkeur_offset > 0 ? true : false, idx_max < queue_list.Count - 1 ? true : false,
              -1, true, number_of_rows);
      }
    }
    catch (Exception e)
    {
      // Errors here are logged with their message under code 1091. The panel is still updated with
      // whatever controls were added before the failure.
      result = string.Format("Error in statistics details: {0}", e.Message);
      VGglobal.global_log_to_file("user", result, 1091, 0);
    }
  }
  UpdatePanel1.Update();
}

// =============================================================================

// -----------------------------------------------------------------------------
// colours are stored as R * 1000000 + G * 1000 + B; true when the value is such a colour

private bool check_rgb(int rgbcolor)
{
  // Rejects negative values outright. Otherwise each decoded part must be at most 255, so
  // 300000000 (R = 300) fails.
  if (rgbcolor < 0)
  {
    return false;
  }
  return (rgbcolor / 1000000) <= 255 && ((rgbcolor % 1000000) / 1000) <= 255 && (rgbcolor % 1000) <= 255;
}

// -----------------------------------------------------------------------------
// shows or hides the missed calls of the queue of the pressed tick (queue 0 = all queues)

private void update_queue_missedcalls(object sender, ImageClickEventArgs e)
{
  int inboundmode = 0;
  ImageButton clicked = (ImageButton)sender;

  // As in the dashboard handler, the mode is the opposite of the tick's current image: unticked
  // sends 8001, otherwise 8000.
  if (clicked.ImageUrl == "images\\Vink_UIT_500.png")
  {
    inboundmode = 8001;
  }
  else
  {
    inboundmode = 8000;
  }
  update_missedcalls_inboundmode(clicked.ID, inboundmode);
}

// -----------------------------------------------------------------------------
// shows or hides the missed calls of the queue of the pressed queue name

private void update_queue_missedcalls_button(object sender, EventArgs e)
{
  int inboundmode = 0;
  Button butt = (Button)sender;

  // The queue-name button looks up the tick that shares its suffix. If that tick is missing, the
  // mode defaults to 8000.
  ImageButton totstati = (ImageButton)Page.FindControl("totstati_" + butt.ID.Substring(9));
  if (totstati != null && totstati.ImageUrl == "images\\Vink_UIT_500.png")
  {
    inboundmode = 8001;
  }
  else
  {
    inboundmode = 8000;
  }
  update_missedcalls_inboundmode(butt.ID, inboundmode);
}

/// <summary>
/// Shared by both missed-call handlers. It takes the queue id after the 9-character prefix, logs
/// the change at level 4, and hands it to update_inbound.
/// </summary>
private void update_missedcalls_inboundmode(string controlid, int inboundmode)
{
  int queueid = 0;
  try
  {
    // An ID of 9 characters or fewer yields queue 0. A non-numeric suffix throws, is logged with
    // code 1071, and skips update_inbound.
    if (controlid.Length > 9)
    {
      queueid = Convert.ToInt32(controlid.Substring(9));
    }
    VGglobal.global_log_to_file("user", string.Format("update missed calls for queueid {0} to {1}", queueid, inboundmode), 1070, 4);
    update_inbound(queueid, inboundmode);
  }
  catch (Exception ex)
  {
    VGglobal.global_log_to_file("user", ex.Message, 1071, 0);
  }
  // Timer1 is re-armed even when the update failed.
  Timer1.Interval = 100;
  Timer1.Enabled = true;
}

// -----------------------------------------------------------------------------
// the rows of a list shown on the page that wheelsum (0, 1, 2, ...) asks for: from offset up to the returned last index
private int page_window(int count, int rows, ref int offset)
{
  // Returns the last index to show and moves offset to the page's first index. offset is written
  // only on the paging path, so callers must start it at 0.
  int last = (count > rows) ? rows - 1 : count - 1;
  if (count <= rows)
  {
    wheelsum.Text = "";
  }
  else if (wheelsum.Text.Length > 0)
  {
    try
    {
      // The page number is read from wheelsum. For example, 30 entries, 7 rows and page 1 give
      // offset 7 and last 13. Page 9 is clamped to 29/7 = 4, which gives 28 to 29.
      int page = Convert.ToInt32(wheelsum.Text);
      if (count < (page * rows))
      {
        page = (count - 1) / rows;
        wheelsum.Text = Convert.ToString(page);
      }
      // A non-numeric wheelsum throws before offset is set, and the empty catch keeps the
      // first-page window.
      offset = page * rows;
      last = offset + rows - 1;
      if (last >= count) last = count - 1;
    }
    catch (Exception) { }
  }
  return last;
}

// the missed calls of my queues (those whose missed calls I show) since today minus the extra days
// the administrator set (svg_ta_globalsettings extramissedcallsdays); a click calls the caller back
public void get_gemist()
{
  // The row count follows the same rule as the other builders: get_urlrows, or 7 when that throws
  // or returns fewer than 5.
  int number_of_rows = 7;
  int offset = 0;
  int last;
  string querytext = string.Empty;
  List<MISQUEUE> missedlist = new List<MISQUEUE>();
  try
  {
    number_of_rows = get_urlrows();
  }
  catch (Exception)
  {
    number_of_rows = 7;
  }
  if (number_of_rows < 5)
  {
    number_of_rows = 7;
  }

  // Three header labels are shown: time (width 72), queue (72) and caller (234). A clearing panel
  // follows them. They are added before the query, so they appear even if it fails.
  Label header1 = new Label();
  header1.Text = get_tekst(45);
  header1.EnableViewState = false;
  header1.CssClass = "leftblock , height18pad , width72 , colorwhite , backcolortabfocus , colorwhite ";
  UpdatePanel1.ContentTemplateContainer.Controls.Add(header1);
  Label header2 = new Label();
  header2.Text = get_tekst(4);
  header2.EnableViewState = false;
  header2.CssClass = "normalblock , height18pad , width72 , colorwhite , backcolortabfocus , colorwhite";
  UpdatePanel1.ContentTemplateContainer.Controls.Add(header2);
  Label header3 = new Label();
  header3.Text = get_tekst(49);
  header3.EnableViewState = false;
  header3.CssClass = "normalblock , height18pad , width234 , colorwhite , backcolortabfocus , colorwhite";
  UpdatePanel1.ContentTemplateContainer.Controls.Add(header3);
  Panel headerpanel = new Panel();
  headerpanel.CssClass = "bothblock , height0 , width0";
  headerpanel.EnableViewState = false;
  UpdatePanel1.ContentTemplateContainer.Controls.Add(headerpanel);

  try
  {
    using (SqlConnection conn = new SqlConnection(VGglobal.get_registry_generalconnectionstring("user")))
    {
      conn.Open();
      int extradays = 0;
      // Reads the extra-days setting. A missing row makes ExecuteScalar return null, and extradays
      // stays 0. A non-numeric value throws and ends the method in the outer catch.
      querytext = "select isnull(settingvalue, '0') from svg_ta_globalsettings where settingname = 'extramissedcallsdays'";
      using (SqlCommand cmd = new SqlCommand(querytext, conn))
      {
        VGglobal.global_log_to_file("user", querytext, 1072, 4);
        object value = cmd.ExecuteScalar();
        if (value != null && value != DBNull.Value) extradays = Convert.ToInt32(value);
      }
      // Selects calls with result codes 10 to 14 inclusive, in active queues where this user's
      // membership has missedcalls set, starting at or after @since. Newest calls come first.
      querytext = "select svg_ta_queue.queueid, svg_ta_queue.callid, svg_ta_queue.result, svg_ta_queue.phone, svg_ta_queue.starttime, " +
        "svg_ta_queue.queuenameid, svg_ta_queuenames.queuename, svg_ta_queue.calling, svg_ta_queue.callingname, svg_ta_queue.disconnectiontime " +
        "from svg_ta_queue inner join svg_ta_queuenames on svg_ta_queuenames.queuenameid = svg_ta_queue.queuenameid " +
        "inner join svg_ta_queuemembers on svg_ta_queuemembers.queuenameid = svg_ta_queue.queuenameid " +
        "where svg_ta_queuemembers.userid = @userid and svg_ta_queuemembers.missedcalls <> 0 and svg_ta_queuenames.active = 1 " +
        "and svg_ta_queue.result >= 10 and svg_ta_queue.result <= 14 and svg_ta_queue.starttime >= @since " +
        "order by svg_ta_queue.starttime desc";
      using (SqlCommand cmd = new SqlCommand(querytext, conn))
      {
        cmd.Parameters.AddWithValue("@userid", (int)get_userid());
        // @since is midnight today minus the extra days. For example, with 2 extra days it is
        // midnight two days ago, so calls from today and the two previous days are listed.
        cmd.Parameters.AddWithValue("@since", DateTime.Today.AddDays(-extradays));
        VGglobal.global_log_to_file("user", querytext, 1073, 4);
        using (SqlDataReader reader = cmd.ExecuteReader())
        {
          while (reader.Read())
          {
            MISQUEUE missed = new MISQUEUE();
            missed.queueid = reader.IsDBNull(0) ? 0 : reader.GetInt32(0);
            missed.callid = reader.IsDBNull(1) ? 0 : reader.GetInt32(1);
            missed.result = reader.IsDBNull(2) ? 0 : reader.GetInt32(2);
            missed.phone = reader.IsDBNull(3) ? string.Empty : reader.GetString(3);
            // A NULL start time is shown as the current time. A NULL disconnection time falls back
            // to the start time, and campaignid simply repeats queuenameid.
            missed.starttime = reader.IsDBNull(4) ? DateTime.Now : reader.GetDateTime(4);
            missed.queuenameid = reader.IsDBNull(5) ? 0 : reader.GetInt32(5);
            missed.queuename = reader.IsDBNull(6) ? string.Empty : reader.GetString(6);
            missed.calling = reader.IsDBNull(7) ? string.Empty : reader.GetString(7);
            missed.callingname = reader.IsDBNull(8) ? string.Empty : reader.GetString(8);
            missed.campaignid = missed.queuenameid;
            missed.disconnectiontime = reader.IsDBNull(9) ? missed.starttime : reader.GetDateTime(9);
            missedlist.Add(missed);
          }
        }
      }
    }

    // The window is computed before the empty check. With 0 calls it clears wheelsum and returns
    // -1, so no row loop runs.
    last = page_window(missedlist.Count, number_of_rows, ref offset);

    // With no calls, text 46 takes one row and number_of_rows - 1 blank rows fill the rest.
    if (missedlist.Count == 0)
    {
      Label nomissed = new Label();
      nomissed.Text = get_tekst(46);
      nomissed.EnableViewState = false;
      nomissed.CssClass = "leftblock , height18pad , width396 , colorwhite , backcolorgreen , colorwhite";
      UpdatePanel1.ContentTemplateContainer.Controls.Add(nomissed);
      Panel nomissedpanel = new Panel();
      nomissedpanel.CssClass = "bothblock , height0 , width0";
      nomissedpanel.EnableViewState = false;
      UpdatePanel1.ContentTemplateContainer.Controls.Add(nomissedpanel);
      create_empty_callinfo_rows(number_of_rows - 1, false, false, 0, 0, 0, number_of_rows);
      return;
    }

    for (int i = offset; i <= last; i++)
    {
      // Striping is relative to the page offset, so every page starts with a "backcoloroneven" row
      // whatever its absolute index.
      string evenodd = ((i - offset) % 2 == 1) ? "backcoloreven" : "backcoloroneven";
      // The click runs the client-side bellen function with the caller number, with double quotes
      // stripped so they cannot end the string literal. It then returns false, so no postback
      // happens. A call without a number only returns false.
      string callback = missedlist[i].calling.Length > 0 ? string.Format("bellen(\"{0}\"); return false;", missedlist[i].calling.Replace("\"", "")) : "return false;";

      Button missedtime = new Button();
      missedtime.ID = "mist" + Convert.ToString(missedlist[i].queueid);
      // Calls from today show only "H:MM". Older calls show "D.MM H:MM", so day 3, month 4, 9:05
      // gives "3.04 9:05".
      missedtime.Text = (missedlist[i].starttime.Date == DateTime.Today) ?
        string.Format("{0}:{1:00}", missedlist[i].starttime.Hour, missedlist[i].starttime.Minute) :
        string.Format("{0}.{1:00} {2}:{3:00}", missedlist[i].starttime.Day, missedlist[i].starttime.Month, missedlist[i].starttime.Hour, missedlist[i].starttime.Minute);
      missedtime.EnableViewState = false;
      missedtime.CssClass = "leftblock , height18 , width72 , " + evenodd + " , colorletter";
      missedtime.OnClientClick = callback;
      UpdatePanel1.ContentTemplateContainer.Controls.Add(missedtime);

      Button missedqueue = new Button();
      missedqueue.ID = "misq" + Convert.ToString(missedlist[i].queueid);
      missedqueue.Text = missedlist[i].queuename;
      missedqueue.EnableViewState = false;
      missedqueue.CssClass = "normalblock , height18 , width72 , " + evenodd + " , colorletterl";
      missedqueue.OnClientClick = callback;
      UpdatePanel1.ContentTemplateContainer.Controls.Add(missedqueue);

      string caller;
      // The caller text prefers "name - number". It falls back to whichever part exists, and to
      // text 59 when both are empty.
      if (missedlist[i].calling.Length == 0 && missedlist[i].callingname.Length == 0)
      { caller = get_tekst(59); }
      else if (missedlist[i].calling.Length == 0)
      { caller = missedlist[i].callingname; }
      else if (missedlist[i].callingname.Length == 0)
      { caller = missedlist[i].calling; }
      else
      { caller = missedlist[i].callingname + " - " + missedlist[i].calling; }
      Button missedcaller = new Button();
      missedcaller.ID = "misc" + Convert.ToString(missedlist[i].queueid);
      missedcaller.Text = caller;
      // The tooltip repeats the full caller text because the nowrapstyle cell can cut it off.
      missedcaller.ToolTip = caller;
      missedcaller.EnableViewState = false;
      missedcaller.CssClass = "normalblocknomargin , height18 , padwidthtriple , " + evenodd + " , colorletterl , nowrapstyle";
      missedcaller.OnClientClick = callback;
      UpdatePanel1.ContentTemplateContainer.Controls.Add(missedcaller);

      Panel rowpanel = new Panel();
      rowpanel.CssClass = "bothblock , height0 , width0";
      rowpanel.EnableViewState = false;
      UpdatePanel1.ContentTemplateContainer.Controls.Add(rowpanel);
    }
    // Filler rows follow the same arithmetic as the other builders. The missed-call count is also
    // passed to create_empty_callinfo_rows.
    if (missedlist.Count <= number_of_rows)
    {
      create_empty_callinfo_rows(number_of_rows - missedlist.Count, false, false, missedlist.Count, 0, 0, number_of_rows);
    }
    else
    {
      // The two flags signal an earlier page when offset > 0 and a later page when last < count -
      // 1. For example, offset 7 and last 13 of 30 sets both.
      create_empty_callinfo_rows(number_of_rows - 1 - (last - offset), offset > 0, last < (missedlist.Count - 1), missedlist.Count, 0, 0, number_of_rows);
    }
  }
  catch (Exception ex)
  {
    // The log entry includes the query text that was running, which is empty if the failure came
    // before the first query was assigned.
    VGglobal.global_log_to_file("user", string.Format("Error in get_gemist: {0} executing {1}", ex.Message, querytext), 1074, 0);
  }
  // The panel is refreshed on success and after a logged failure, but not after the early return
  // for an empty list.
  UpdatePanel1.Update();
}
}
