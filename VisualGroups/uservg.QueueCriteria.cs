/*
 * Builds the queue-criteria panel of the user page. It reads the user's campaigns from the stored
 * procedure svg_sp_getqueuesforusers and works out, for each setting, whether all campaigns share
 * one value. It then adds rows of labels, buttons and image buttons to UpdatePanel1. The number in
 * wheelsum picks the view: 0 shows a summary over all campaigns, and n shows the nth campaign
 * read. Editable entries get client onclick script calling subfunc with a setting code, the
 * campaign id and the current value; the campaign permission flags decide whether that handler is
 * attached. voorkeurenlevel decides whether the notification rows are drawn, and
 * create_empty_voorkeurtotrows pads the remaining rows.
 */
using System;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using static VGglobal;

public partial class uservg
{
	/// <summary>
	/// Returns the number of result rows processed minus one, which is the number of campaign rows,
	/// because the first row only carries the inbound-second values. It returns -1 when the
	/// procedure yields no rows. After an exception it returns the count of rows fully processed
	/// before the failure, minus one.
	/// </summary>
	public long create_coupled_campaigns()
	{
		string s1;
		long i = 0;
		int uw = 0;
		string csssmall = get_cssfile();
		// These defaults survive only if the procedure returns no first row; otherwise that row
		// overwrites all five.
		long inboundsec1 = 1, inboundsec2 = 2, inboundsec3 = 3, inboundsec4 = 4, inboundsec5 = 5;
		// Stays 0 until the first row has been handled and is then 1. The catch block reports it
		// as "pos" to show whether the failure came before or after reading began.
		long fccounter = 0;
		s1 = "Start routine server:";
		// Each takeover value follows the same rule: -2 means no campaign seen yet, -1 means
		// campaigns differ or one had no value, and any other number is the value shared by every
		// campaign read so far.
		int modepreferencetakeover = -2;
		int prioritytakeover = -2;
		int visualpriorityincampaign = -2;
		int modestrategytakeover = -2;
		// Becomes true as soon as one campaign allows the user to change preferences, with a NULL
		// flag counting as allowed. The summary view uses it as its permission.
		bool isallowuserstochangepreferencesincampaign = false;
		int urlrows = 7;
		try
		{
			urlrows = get_urlrows();
		}
		catch (Exception e)
		{
			urlrows = 7;
		}
		// Values below 5 fall back to 7, so the padding counts urlrows - 3 and urlrows - 5 used at
		// the end can never go negative.
		if (urlrows < 5)
		{
			urlrows = 7;
		}
		string connectionString = VGglobal.get_registry_generalconnectionstring("user");
		try
		{
			Label T;
			Button T2;
			Label T4;
			ImageButton I;
			Panel p;
			Button T3;
			ImageButton I2;
			Button T5;
			Label T42;
			ImageButton I3;
			Panel p4;
			Panel p5;
			Label T6;
			Label T7;
			Label T8;
			Label T9;
			Label T10;
			Panel p6;
			Label T11;
			Button b7;
			ImageButton I7;
			Label T12;
			Label T13;
			Button b8;
			ImageButton I8;
			Panel p9;
			int ui;
			int convert = 0;
			string cs;
			SqlDataReader qsr;
			List<FULLCRITERIA> fulllist = new List<FULLCRITERIA>();
			using (SqlConnection connection = new SqlConnection(connectionString))
			{
				connection.Open();
				using (SqlCommand sqlc = new SqlCommand("svg_sp_getqueuesforusers", connection))
				{
					sqlc.CommandType = CommandType.StoredProcedure;

					sqlc.Parameters.AddWithValue("@userid", get_userid());
					sqlc.Parameters[0].SqlDbType = SqlDbType.Int;
					sqlc.Parameters[0].Direction = ParameterDirection.Input;
					qsr = sqlc.ExecuteReader();
					// The first row has a different layout from the rows after it; i tells them
					// apart.
					if (qsr.Read())
					{
						do
						{
							if (i == 0)
							{
								// The header row supplies five second values from columns 0, 2, 3,
								// 4 and 5. The strategy texts for codes 2 to 6 show them in that
								// order.
								inboundsec1 = qsr.IsDBNull(0) ? 0L : qsr.GetInt32(0);
								inboundsec2 = qsr.IsDBNull(2) ? 0L : qsr.GetInt32(2);
								inboundsec3 = qsr.IsDBNull(3) ? 0L : qsr.GetInt32(3);
								inboundsec4 = qsr.IsDBNull(4) ? 0L : qsr.GetInt32(4);
								inboundsec5 = qsr.IsDBNull(5) ? 0L : qsr.GetInt32(5);
							}
							else
							{
								// Every row after the first describes one campaign and becomes one
								// FULLCRITERIA entry. The list order sets the 1-based index that
								// wheelsum selects.
								FULLCRITERIA fullc = new FULLCRITERIA();
								fullc.campaignid = qsr.IsDBNull(0) ? 0 : qsr.GetInt32(0);
								fullc.campaignname = qsr.IsDBNull(1) ? "" : qsr.GetString(1);
								if (qsr.IsDBNull(2))
								{
									// A NULL mode counts as 0 and marks both mode summaries as
									// mixed. The != -1 guards below then skip all later
									// comparisons, so that state is permanent.
									fullc.Mode = 0;
									modepreferencetakeover = -1;
									modestrategytakeover = -1;
								}
								else
								{
									fullc.Mode = qsr.GetInt32(2);
									if (modepreferencetakeover != -1)
									{
										// Mode packs two values. The preference is (Mode % 100) /
										// 2 and the strategy is Mode / 100. For example, Mode 305
										// gives 305 % 100 = 5 and 5 / 2 = 2 for the preference,
										// and 305 / 100 = 3 for the strategy.
										convert = fullc.Mode % 100;
										convert = convert / 2;
										if (modepreferencetakeover == -2)
										{
											modepreferencetakeover = convert;
										}
										else
										{
											if (convert != modepreferencetakeover)
											{
												modepreferencetakeover = -1;
											}
										}
									}
									if (modestrategytakeover != -1)
									{
										convert = fullc.Mode / 100;
										if (modestrategytakeover == -2)
										{
											modestrategytakeover = convert;
										}
										else
										{
											if (convert != modestrategytakeover)
											{
												modestrategytakeover = -1;
											}
										}
									}
								}
								if (qsr.IsDBNull(3))
								{
									// A NULL priority defaults the campaign to 5 and makes the
									// summary mixed for good.
									prioritytakeover = -1;
									fullc.priority = 5;
								}
								else
								{
									fullc.priority = qsr.GetInt32(3);
									if (prioritytakeover == -2)
									{
										prioritytakeover = fullc.priority;
									}
									else
									{
										if (prioritytakeover != fullc.priority)
										{
											prioritytakeover = -1;
										}
									}
								}
								fullc.notifynrcrit = qsr.IsDBNull(4) ? 0 : qsr.GetInt32(4);
								fullc.notifytimecrit = qsr.IsDBNull(5) ? 0 : qsr.GetInt32(5);
								fullc.greencolourbg = qsr.IsDBNull(6) ? 0 : qsr.GetInt32(6);
								fullc.greencolourfg = qsr.IsDBNull(7) ? 0 : qsr.GetInt32(7);
								fullc.redcolourbg = qsr.IsDBNull(8) ? 0 : qsr.GetInt32(8);
								fullc.redcolourfg = qsr.IsDBNull(9) ? 0 : qsr.GetInt32(9);
								fullc.rgbcolor = qsr.IsDBNull(12) ? 0 : qsr.GetInt32(12);
								if (qsr.IsDBNull(14))
								{
									// A NULL permission flag is treated as allowing changes.
									fullc.allowuserstochangepreferences = true;
									isallowuserstochangepreferencesincampaign = true;
								}
								else
								{
									fullc.allowuserstochangepreferences = qsr.GetBoolean(14);
									if (fullc.allowuserstochangepreferences)
									{
										isallowuserstochangepreferencesincampaign = true;
									}
								}
								if (qsr.IsDBNull(15))
								{
									// A NULL visual priority defaults to 5 but, unlike priority,
									// does not mark the summary as mixed. The summary therefore
									// compares only the campaigns that have a value.
									fullc.visualpriority = 5;
								}
								else
								{
									fullc.visualpriority = qsr.GetInt32(15);
									if (visualpriorityincampaign == -2)
									{
										visualpriorityincampaign = fullc.visualpriority;
									}
									else
									{
										if (visualpriorityincampaign != fullc.visualpriority)
										{
											visualpriorityincampaign = -1;
										}
									}
								}
								if (qsr.IsDBNull(16))
								{
									// NULL skill level and call strategy become -1. The
									// editability test later requires skilllevel < 0 and
									// callstrategy < 4, so NULL passes both.
									fullc.skilllevel = -1;
								}
								else
								{
									fullc.skilllevel = qsr.GetInt32(16);
								}
								if (qsr.IsDBNull(17))
								{
									fullc.callstrategy = -1;
								}
								else
								{
									fullc.callstrategy = qsr.GetInt32(17);
								}
								fulllist.Add(fullc);
							}
							fccounter = 1;
							if (i == 1)
							{
								// Debug trace, appended once when the first campaign row (i == 1)
								// is processed.
								s1 = s1 + "<br /> inboundsec1 " + inboundsec1.ToString() + "  inboundsec1 " + inboundsec2.ToString() + "  inboundsec1 " + inboundsec3.ToString();
							}
							i = i + 1;
						}
						while (qsr.Read());
					}
					qsr.Close();
				}
				uw = 0;   // use of the wheel
				int act;
				act = fulllist.Count;
				// A wheelsum of "9" with 4 campaigns is clamped to 4 and written back into the
				// box. Text that is not a number throws, the catch swallows it, and uw stays 0,
				// the summary view.
				if (wheelsum.Text.Length > 0)
				{
					try
					{
						ui = Convert.ToInt32(wheelsum.Text);
						if (ui > act)
						{
							ui = act;
							wheelsum.Text = Convert.ToString(ui);
							uw = ui;
						}
						else
						{
							uw = ui;
						}
					}
					catch (Exception e99)
					{
					}
				}
				// Header row: heading text, then a coloured block, a button and a stripe icon
				// showing either the summary label or the selected campaign name.
				Label T1 = new Label();
				T1.Text = "";
				T1.EnableViewState = false;
				T1.CssClass = "leftblock , colorwhitel , height18pad , padwidthdoubleinit , backcolortabfocus ";
				UpdatePanel1.ContentTemplateContainer.Controls.Add(T1);
				T = new Label();
				T.Text = get_tekst(24);
				T.EnableViewState = false;
				T.CssClass = "leftblock , height18pad , padwidthdouble , colorwhitel , backcolortabfocus ";
				UpdatePanel1.ContentTemplateContainer.Controls.Add(T);
				Color um = Color.FromArgb(0, 0, 0);
				if (uw > 0)
				{
					if (check_rgb(fulllist[uw - 1].rgbcolor))
					{
						// rgbcolor packs three decimal components into one number. For example,
						// 255128064 gives 255128064 / 1000000 = 255, (255128064 % 1000000) / 1000
						// = 128 and 255128064 % 1000 = 64. Colours rejected by check_rgb fall back
						// to black.
						um = VGglobal.get_correct_color(fulllist[uw - 1].rgbcolor / 1000000, (fulllist[uw - 1].rgbcolor % 1000000) / 1000, fulllist[uw - 1].rgbcolor % 1000, csssmall);
					}
					else
					{
						um = Color.FromArgb(0, 0, 0);
					}
				}
				Label T20 = new Label();
				T20.Text = "";
				T20.EnableViewState = false;
				if (uw == 0)
				{
					T20.CssClass = "normalblock , colorwhitel , height18 , padwidth60init , backcolordarkgreen";
				}
				else
				{
					T20.CssClass = "normalblock ,  height18 , padwidth60init , backcolorheader ";
					T20.BackColor = um;
				}
				UpdatePanel1.ContentTemplateContainer.Controls.Add(T20);
				T2 = new Button();
				if (uw == 0)
				{
					T2.Text = get_tekst(23);
				}
				else
				{
					T2.Text = fulllist[uw - 1].campaignname;
				}
				T2.EnableViewState = false;
				if (uw == 0)
				{
					T2.CssClass = "leftblock , colorwhitel , height18 , padwidth60 , backcolordarkgreen";
				}
				else
				{
					T2.CssClass = "leftblock , colorwhitel , height18 , padwidth60";
					T2.BackColor = um;
				}
				// The name button and the stripe icon "vk" both post back to update_voorkeur_leeg.
				T2.Click += update_voorkeur_leeg;
				UpdatePanel1.ContentTemplateContainer.Controls.Add(T2);
				I = new ImageButton();
				I.ImageUrl = "images\\Streepjes_WIT_500.png";
				I.ID = "vk";
				if (uw == 0)
				{
					I.CssClass = "leftblock , colorwhitel , height18 , padwidth60streepje , backcolordarkgreen";
				}
				else
				{
					I.CssClass = "leftblock , colorwhitel , height18 , padwidth60streepje";
					I.BackColor = um;
				}
				I.Click += update_voorkeur_leeg;
				UpdatePanel1.ContentTemplateContainer.Controls.Add(I);
				// Zero-size "bothblock" panels like this one end a row of floated blocks; the same
				// pattern follows every row below.
				p = new Panel();
				p.CssClass = "bothblock , height0 , width0";
				p.EnableViewState = false;
				UpdatePanel1.ContentTemplateContainer.Controls.Add(p);
				Label T31 = new Label();
				T31.Text = "";
				T31.EnableViewState = false;
				T31.CssClass = "leftblock , colorwhitel , height18 , padwidthdouble3init , backcoloroneven";
				UpdatePanel1.ContentTemplateContainer.Controls.Add(T31);
				// Waiting-preference row. Preference 0 or 1 shows text 86, and higher values show
				// "text 29 + n + text 30". A mixed summary shows text 27.
				T3 = new Button();
				if (uw == 0)
				{
					if (modepreferencetakeover < 0)
					{
						T3.Text = get_tekst(27);
					}
					else
					{
						convert = modepreferencetakeover;
						if (convert == 0 || convert == 1)
						{
							T3.Text = get_tekst(86);
						}
						else
						{
							T3.Text = get_tekst(29) + " " + convert.ToString() + " " + get_tekst(30);
						}
					}
				}
				else
				{
					convert = fulllist[uw - 1].Mode;
					convert = convert % 100;
					convert = convert / 2;
					if (convert == 0 || convert == 1)
					{
						T3.Text = get_tekst(86);
					}
					else
					{
						T3.Text = get_tekst(29) + " " + convert.ToString() + " " + get_tekst(30);
					}
				}
				T3.ID = "gewachtpre";
				T3.EnableViewState = false;
				T3.CssClass = "leftblock , colorletterl , height18 , padwidthdouble3 , backcoloroneven";
				if (uw == 0)
				{
					// The format string has only {0}, so the summary produces "return
					// subfunc(1000,0);" and the second argument is not used.
					cs = string.Format("return subfunc(1000,{0});", 0, 0);
				}
				else
				{
					// Here convert still holds the preference just computed for the selected
					// campaign, so subfunc receives the campaign id and that value.
					cs = string.Format("return subfunc(1000,{0},{1});", fulllist[uw - 1].campaignid, convert);
				}
				// In the summary view this row is editable when any campaign allows changes and
				// the priority summary is not 0. For a single campaign it needs the permission
				// flag, priority > 0, no skill level (negative) and call strategy below 4. The
				// same test gates both the button and its icon.
				if ((uw == 0 && isallowuserstochangepreferencesincampaign && prioritytakeover != 0) || (uw > 0 && fulllist[uw == 0 ? 0 : uw - 1].allowuserstochangepreferences && fulllist[uw == 0 ? 0 : uw - 1].priority > 0 && fulllist[uw == 0 ? 0 : uw - 1].skilllevel < 0 && fulllist[uw == 0 ? 0 : uw - 1].callstrategy < 4))
				{
					T3.Attributes.Add("onclick", cs);
				}
				UpdatePanel1.ContentTemplateContainer.Controls.Add(T3);
				I2 = new ImageButton();
				if ((uw == 0 && isallowuserstochangepreferencesincampaign && prioritytakeover != 0) || (uw > 0 && fulllist[uw == 0 ? 0 : uw - 1].allowuserstochangepreferences && fulllist[uw == 0 ? 0 : uw - 1].priority > 0 && fulllist[uw == 0 ? 0 : uw - 1].skilllevel < 0 && fulllist[uw == 0 ? 0 : uw - 1].callstrategy < 4))
				{
					// The grey stripe icon appears only on editable entries; otherwise the image
					// URL is empty.
					I2.ImageUrl = "images\\Streepjes_GRIJS_500.png";
				}
				else
				{
					I2.ImageUrl = "";
				}
				I2.ID = "gewacht";
				I2.CssClass = "leftblock , colorwhitel , height18 , padwidthdouble3symbol , backcoloroneven";
				if (uw == 0)
				{
					cs = string.Format("return subfunc(1000,{0});", 0, 0);
				}
				else
				{
					cs = string.Format("return subfunc(1000,{0},{1});", fulllist[uw - 1].campaignid, convert);
				}
				if ((uw == 0 && isallowuserstochangepreferencesincampaign && prioritytakeover != 0) || (uw > 0 && fulllist[uw == 0 ? 0 : uw - 1].allowuserstochangepreferences && fulllist[uw == 0 ? 0 : uw - 1].priority > 0 && fulllist[uw == 0 ? 0 : uw - 1].skilllevel < 0 && fulllist[uw == 0 ? 0 : uw - 1].callstrategy < 4))
				{
					I2.Attributes.Add("onclick", cs);
				}
				UpdatePanel1.ContentTemplateContainer.Controls.Add(I2);
				T4 = new Label();
				T4.Text = get_tekst(31);
				T4.EnableViewState = false;
				T4.CssClass = "normalblock , height18padn , width72 , colorwhite , backcoloroneven , colorletter ";
				UpdatePanel1.ContentTemplateContainer.Controls.Add(T4);
				T42 = new Label();
				T42.Text = "";
				T42.EnableViewState = false;
				T42.CssClass = "normalblock , colorwhitel , height18 , padwidthdouble3init , backcoloroneven";
				UpdatePanel1.ContentTemplateContainer.Controls.Add(T42);
				// Strategy row. Codes 0 and 7 show text 57, code 1 shows text 87, and codes 2 to 6
				// show inboundsec1 to inboundsec5 between texts 33 and 35. A mixed summary shows
				// text 75.
				T5 = new Button();
				if (uw == 0)
				{
					if (modestrategytakeover < 0)
					{
						T5.Text = get_tekst(75);
					}
					else
					{
						convert = modestrategytakeover;
						if (convert == 0 || convert == 7)
						{
							T5.Text = get_tekst(57);
						}
						else
						{
							// Any other code matches none of these tests and leaves the button
							// text empty.
							if (convert == 1)
							{
								T5.Text = get_tekst(87);
							}
							if (convert == 2)
							{
								T5.Text = get_tekst(33) + " " + inboundsec1.ToString() + " " + get_tekst(35);
							}
							if (convert == 3)
							{
								T5.Text = get_tekst(33) + " " + inboundsec2.ToString() + " " + get_tekst(35);
							}
							if (convert == 4)
							{
								T5.Text = get_tekst(33) + " " + inboundsec3.ToString() + " " + get_tekst(35);
							}
							if (convert == 5)
							{
								T5.Text = get_tekst(33) + " " + inboundsec4.ToString() + " " + get_tekst(35);
							}
							if (convert == 6)
							{
								T5.Text = get_tekst(33) + " " + inboundsec5.ToString() + " " + get_tekst(35);
							}
						}
					}
				}
				else
				{
					// Mode 305 gives strategy 3, which shows inboundsec2.
					convert = fulllist[uw - 1].Mode;
					convert = convert / 100;
					if (convert == 0 || convert == 7)
					{
						T5.Text = get_tekst(57);
					}
					else
					{
						if (convert == 1)
						{
							T5.Text = get_tekst(87);
						}
						if (convert == 2)
						{
							T5.Text = get_tekst(33) + " " + inboundsec1.ToString() + " " + get_tekst(35);
						}
						if (convert == 3)
						{
							T5.Text = get_tekst(33) + " " + inboundsec2.ToString() + " " + get_tekst(35);
						}
						if (convert == 4)
						{
							T5.Text = get_tekst(33) + " " + inboundsec3.ToString() + " " + get_tekst(35);
						}
						if (convert == 5)
						{
							T5.Text = get_tekst(33) + " " + inboundsec4.ToString() + " " + get_tekst(35);
						}
						if (convert == 6)
						{
							T5.Text = get_tekst(33) + " " + inboundsec5.ToString() + " " + get_tekst(35);
						}
					}
				}
				T5.EnableViewState = false;
				T5.ID = "tijdpre";
				T5.CssClass = "leftblock , colorletterl , height18 , padwidthdouble3cor , backcoloroneven";
				if (uw == 0)
				{
					cs = string.Format("return subfunc(2000,{0},{1});", 0, 0);
				}
				else
				{
					// convert was overwritten in the strategy block above, so code 2000 passes the
					// strategy rather than the preference.
					cs = string.Format("return subfunc(2000,{0},{1});", fulllist[uw - 1].campaignid, convert);
				}
				if ((uw == 0 && isallowuserstochangepreferencesincampaign && prioritytakeover != 0) || (uw > 0 && fulllist[uw == 0 ? 0 : uw - 1].allowuserstochangepreferences && fulllist[uw == 0 ? 0 : uw - 1].priority > 0 && fulllist[uw == 0 ? 0 : uw - 1].skilllevel < 0 && fulllist[uw == 0 ? 0 : uw - 1].callstrategy < 4))
				{
					T5.Attributes.Add("onclick", cs);
				}
				UpdatePanel1.ContentTemplateContainer.Controls.Add(T5);
				I3 = new ImageButton();
				if ((uw == 0 && isallowuserstochangepreferencesincampaign && prioritytakeover != 0) || (uw > 0 && fulllist[uw == 0 ? 0 : uw - 1].allowuserstochangepreferences && fulllist[uw == 0 ? 0 : uw - 1].priority > 0 && fulllist[uw == 0 ? 0 : uw - 1].skilllevel < 0 && fulllist[uw == 0 ? 0 : uw - 1].callstrategy < 4))
				{
					I3.ImageUrl = "images\\Streepjes_GRIJS_500.png";
				}
				else
				{
					I3.ImageUrl = "";
				}
				I3.ID = "tijd";
				I3.CssClass = "leftblock , colorwhitel , height18 , padwidthdouble3symbol , backcoloroneven";
				if (uw == 0)
				{
					cs = string.Format("return subfunc(2000,{0},{1});", 0, 0);
				}
				else
				{
					cs = string.Format("return subfunc(2000,{0},{1});", fulllist[uw - 1].campaignid, convert);   // convert == strategy
				}
				if ((uw == 0 && isallowuserstochangepreferencesincampaign && prioritytakeover != 0) || (uw > 0 && fulllist[uw == 0 ? 0 : uw - 1].allowuserstochangepreferences && fulllist[uw == 0 ? 0 : uw - 1].priority > 0 && fulllist[uw == 0 ? 0 : uw - 1].skilllevel < 0 && fulllist[uw == 0 ? 0 : uw - 1].callstrategy < 4))
				{
					I3.Attributes.Add("onclick", cs);
				}
				UpdatePanel1.ContentTemplateContainer.Controls.Add(I3);
				p4 = new Panel();
				p4.CssClass = "bothblock , height0 , width0";
				p4.EnableViewState = false;
				UpdatePanel1.ContentTemplateContainer.Controls.Add(p4);
				// A thin coloured band, followed by a row break, separates the criteria rows from
				// the priority section.
				p5 = new Panel();
				p5.CssClass = "normalblock , height9 , width72, backcolorredeven ";
				p5.EnableViewState = false;
				UpdatePanel1.ContentTemplateContainer.Controls.Add(p5);
				p6 = new Panel();
				p6.CssClass = "bothblock , height0 , width0";
				p6.EnableViewState = false;
				UpdatePanel1.ContentTemplateContainer.Controls.Add(p6);
				T6 = new Label();
				T6.Text = "";
				T6.EnableViewState = false;
				T6.CssClass = "leftblock , colorwhitel , height18pad , padwidthdoubleinit , backcolortabfocus ";
				UpdatePanel1.ContentTemplateContainer.Controls.Add(T6);
				// Heading row of the priority section, with captions 76 and 96.
				T7 = new Label();
				T7.Text = get_tekst(76);
				T7.EnableViewState = false;
				T7.CssClass = "leftblock , height18pad , padwidthdouble , colorwhitel , backcolortabfocus ";
				UpdatePanel1.ContentTemplateContainer.Controls.Add(T7);
				T8 = new Label();
				T8.Text = "";
				T8.EnableViewState = false;
				T8.CssClass = "normalblock , height18 , width72 , colorwhite , backcoloreven , colorwhite";
				UpdatePanel1.ContentTemplateContainer.Controls.Add(T8);
				T9 = new Label();
				T9.Text = "";
				T9.EnableViewState = false;
				T9.CssClass = "normalblock , colorwhitel , height18pad , padwidthdoubleinit , backcolortabfocus ";
				UpdatePanel1.ContentTemplateContainer.Controls.Add(T9);
				T10 = new Label();
				T10.Text = get_tekst(96);
				T10.EnableViewState = false;
				T10.CssClass = "normalblock , height18 , width153 , colorwhite , backcoloreven , colorwhite";
				T10.CssClass = "leftblock , height18pad , padwidthdouble , colorwhitel , backcolortabfocus ";
				UpdatePanel1.ContentTemplateContainer.Controls.Add(T10);
				p = new Panel();
				p.CssClass = "bothblock , height0 , width0";
				p.EnableViewState = false;
				UpdatePanel1.ContentTemplateContainer.Controls.Add(p);
				T11 = new Label();
				T11.Text = "";
				T11.EnableViewState = false;
				T11.CssClass = "leftblock , colorwhitel , height18 , padwidthdouble3init , backcoloroneven";
				UpdatePanel1.ContentTemplateContainer.Controls.Add(T11);
				// Priority row. The values 5, 3, 7 and 0 map to texts 88, 78, 79 and 80. Any other
				// value leaves the text empty, and a mixed summary shows text 88.
				b7 = new Button();
				if (uw == 0)
				{
					if (prioritytakeover < 0)
					{
						b7.Text = get_tekst(88);
					}
					else
					{
						convert = prioritytakeover;
						if (convert == 5)
						{
							b7.Text = get_tekst(88);
						}
						if (convert == 3)
						{
							b7.Text = get_tekst(78);
						}
						if (convert == 7)
						{
							b7.Text = get_tekst(79);
						}
						if (convert == 0)
						{
							b7.Text = get_tekst(80);
						}
					}
				}
				else
				{
					convert = fulllist[uw - 1].priority;
					if (convert == 5)
					{
						b7.Text = get_tekst(88);
					}
					if (convert == 3)
					{
						b7.Text = get_tekst(78);
					}
					if (convert == 7)
					{
						b7.Text = get_tekst(79);
					}
					if (convert == 0)
					{
						b7.Text = get_tekst(80);
					}
				}
				b7.ID = "priorpre";
				b7.EnableViewState = false;
				b7.CssClass = "leftblock , colorletterl , height18 , padwidthdouble3 , backcoloroneven";
				if (uw == 0)
				{
					cs = string.Format("return subfunc(4000,{0});", 0, 0);
				}
				else
				{
					// convert now holds the selected campaign's priority.
					cs = string.Format("return subfunc(4000,{0},{1});", fulllist[uw - 1].campaignid, convert);
				}
				// Priority and visual priority are editable on the permission flag alone, without
				// the priority, skill-level or strategy checks used for the two rows above.
				if ((uw == 0 && isallowuserstochangepreferencesincampaign) || (uw > 0 && fulllist[uw == 0 ? 0 : uw - 1].allowuserstochangepreferences))
				{
					b7.Attributes.Add("onclick", cs);
				}
				UpdatePanel1.ContentTemplateContainer.Controls.Add(b7);
				I7 = new ImageButton();
				if ((uw == 0 && isallowuserstochangepreferencesincampaign) || (uw > 0 && fulllist[uw == 0 ? 0 : uw - 1].allowuserstochangepreferences))
				{
					I7.ImageUrl = "images\\Streepjes_GRIJS_500.png";
				}
				else
				{
					I7.ImageUrl = "";
				}
				I7.ID = "prior";
				I7.CssClass = "leftblock , colorwhitel , height18 , padwidthdouble3symbol , backcoloroneven";
				if (uw == 0)
				{
					cs = string.Format("return subfunc(4000,{0});", 0, 0);
				}
				else
				{
					cs = string.Format("return subfunc(4000,{0},{1});", fulllist[uw - 1].campaignid, convert);
				}
				if ((uw == 0 && isallowuserstochangepreferencesincampaign) || (uw > 0 && fulllist[uw == 0 ? 0 : uw - 1].allowuserstochangepreferences))
				{
					I7.Attributes.Add("onclick", cs);
				}
				UpdatePanel1.ContentTemplateContainer.Controls.Add(I7);
				T12 = new Label();
				T12.Text = "";
				T12.EnableViewState = false;
				T12.CssClass = "normalblock , height18 , width72 , colorwhite , backcoloroneven , colorwhite";
				UpdatePanel1.ContentTemplateContainer.Controls.Add(T12);
				T13 = new Label();
				T13.Text = "";
				T13.EnableViewState = false;
				T13.CssClass = "normalblock , colorwhitel , height18 , padwidthdouble3init , backcoloroneven";
				UpdatePanel1.ContentTemplateContainer.Controls.Add(T13);
				b8 = new Button();
				if (uw == 0)
				{
					// A summary of -2 (no campaign had a value) or -1 (values differ) shows text
					// 96; otherwise it shows text 97 followed by the shared value.
					if (visualpriorityincampaign < 0)
					{
						b8.Text = get_tekst(96);
					}
					else
					{
						b8.Text = get_tekst(97) + " " + Convert.ToString(visualpriorityincampaign); 
					}
				}
				else
				{						
					b8.Text = get_tekst(97) + " " + Convert.ToString(fulllist[uw - 1].visualpriority);
				}
				b8.ID = "vpriorpre";
				b8.EnableViewState = false;
				b8.CssClass = "leftblock , colorletterl , height18 , padwidthdouble3 , backcoloroneven";
				if (uw == 0)
				{
					cs = string.Format("return subfunc(5000,{0});", 0, 0);
				}
				else
				{
					// Code 5000 passes the stored visual priority, not convert.
					cs = string.Format("return subfunc(5000,{0},{1});", fulllist[uw - 1].campaignid, fulllist[uw - 1].visualpriority);
				}
				if ((uw == 0 && isallowuserstochangepreferencesincampaign) || (uw > 0 && fulllist[uw == 0 ? 0 : uw - 1].allowuserstochangepreferences))
				{
					b8.Attributes.Add("onclick", cs);
				}
				UpdatePanel1.ContentTemplateContainer.Controls.Add(b8);
				I8 = new ImageButton();
				if ((uw == 0 && isallowuserstochangepreferencesincampaign) || (uw > 0 && fulllist[uw == 0 ? 0 : uw - 1].allowuserstochangepreferences))
				{
					I8.ImageUrl = "images\\Streepjes_GRIJS_500.png";
				}
				else
				{
					I8.ImageUrl = "";
				}
				I8.ID = "vprior";
				I8.CssClass = "leftblock , colorwhitel , height18 , padwidthdouble3symbol , backcoloroneven";
				if (uw == 0)
				{
					cs = string.Format("return subfunc(5000,{0});", 0, 0);
				}
				else
				{
					cs = string.Format("return subfunc(5000,{0},{1});", fulllist[uw - 1].campaignid, fulllist[uw - 1].visualpriority);
				}
				if ((uw == 0 && isallowuserstochangepreferencesincampaign) || (uw > 0 && fulllist[uw == 0 ? 0 : uw - 1].allowuserstochangepreferences))
				{
					I8.Attributes.Add("onclick", cs);
				}
				UpdatePanel1.ContentTemplateContainer.Controls.Add(I8);
				p9 = new Panel();
				p9.CssClass = "bothblock , height0 , width0";
				p9.EnableViewState = false;
				UpdatePanel1.ContentTemplateContainer.Controls.Add(p9);
				// The summary view, or any permission level other than 0, fills the rest of the
				// panel with empty rows. Level 0 with one campaign selected adds the notification
				// rows instead.
				if (uw == 0 || voorkeurenlevel() > 0)
				{
					// The second argument is true when a campaign is selected and it is either not
					// the first one or some campaign allows changes. The third argument is true
					// when the selected campaign is not the last in the list. With uw 0, the third
					// argument is true whenever any campaign was read.
					create_empty_voorkeurtotrows((urlrows - 3), uw != 0 && (uw != 1 || isallowuserstochangepreferencesincampaign), uw < fulllist.Count, -1, urlrows);
				}
				else
				{
					// This branch runs only with uw > 0, so indexing fulllist[uw - 1] here cannot
					// hit the summary case.
					Label t1 = new Label();
					t1.Text = "";
					t1.EnableViewState = false;
					t1.CssClass = "leftblock , colorwhitel , height18 , padwidthtotal2init , backcolortabfocus";
					UpdatePanel1.ContentTemplateContainer.Controls.Add(t1);
					Label t2 = new Label();
					t2.Text = get_tekst(26);
					t2.EnableViewState = false;
					t2.CssClass = "leftblock , colorwhitel , height18pad , padwidthtotal2 , backcolortabfocus";
					UpdatePanel1.ContentTemplateContainer.Controls.Add(t2);
					Panel p1 = new Panel();
					p1.CssClass = "bothblock , height0 , width0";
					p1.EnableViewState = false;
					UpdatePanel1.ContentTemplateContainer.Controls.Add(p1);
					Label t3 = new Label();
					t3.Text = "";
					t3.EnableViewState = false;
					t3.CssClass = "leftblock , height18 , padwidthdouble3init , backcoloroneven";
					UpdatePanel1.ContentTemplateContainer.Controls.Add(t3);
					Button t4 = new Button();
					if (uw == 0)
					{
						t4.Text = get_tekst(27);
					}
					else
					{
						// A notification count of 0 shows text 86, and other counts show "text 29
						// + n + text 30".
						if (fulllist[uw - 1].notifynrcrit == 0)
						{
							t4.Text = get_tekst(86);
						}
						else
						{
							t4.Text = get_tekst(29) + " " + fulllist[uw - 1].notifynrcrit.ToString() + " " + get_tekst(30);
						}
					}
					t4.EnableViewState = false;
					t4.ID = "gewachticopre";
					t4.CssClass = "leftblock , colorletterl , height18 , padwidthdouble3 , backcoloroneven";
					// The onclick handler is attached without a permission test, because this
					// branch is reached only when voorkeurenlevel returned 0.
					cs = string.Format("return subfunc(3000,{0},{1});", fulllist[uw - 1].campaignid, fulllist[uw - 1].notifynrcrit);
					t4.Attributes.Add("onclick", cs);
					UpdatePanel1.ContentTemplateContainer.Controls.Add(t4);
					ImageButton t5 = new ImageButton();
					t5.ImageUrl = "images\\Streepjes_GRIJS_500.png";
					t5.ID = "gewachtico";
					t5.CssClass = "leftblock , colorwhitel , height18 , padwidthdouble3symbol , backcoloroneven";
					cs = string.Format("return subfunc(3000,{0},{1});", fulllist[uw - 1].campaignid, fulllist[uw - 1].notifynrcrit);
					t5.Attributes.Add("onclick", cs);
					UpdatePanel1.ContentTemplateContainer.Controls.Add(t5);
					Label t6 = new Label();
					t6.Text = get_tekst(36);
					t6.EnableViewState = false;
					t6.CssClass = "normalblock , height18padn , width72 , colorwhite , backcoloroneven , colorletter ";
					UpdatePanel1.ContentTemplateContainer.Controls.Add(t6);
					// The time criterion is edited in place. The ID carries the campaign id,
					// AutoPostBack posts as soon as the text changes, and change_notifytext
					// handles it.
					TextBox t7 = new TextBox();
					t7.Text = Convert.ToString(fulllist[uw - 1].notifytimecrit);
					t7.ID = "icont" + Convert.ToString(fulllist[uw - 1].campaignid);
					t7.AutoPostBack = true;
					t7.TextChanged += change_notifytext;
					t7.CssClass = "normalblock , height18txtbox , width153inputbox , colorwhite , backcoloroneven , colorletter ";
					UpdatePanel1.ContentTemplateContainer.Controls.Add(t7);
					Panel p2 = new Panel();
					p2.CssClass = "bothblock , height0 , width0";
					p2.EnableViewState = false;
					UpdatePanel1.ContentTemplateContainer.Controls.Add(p2);
					// Two fewer padding rows than in the other branch, because the notification
					// section drew two rows.
					create_empty_voorkeurtotrows((urlrows - 5), uw != 0 && (uw != 1 || isallowuserstochangepreferencesincampaign), uw < fulllist.Count, -1, urlrows);
				}
			}
			if (debug)
			{
				// In debug mode the trace, prefixed with the current time, replaces the contents
				// of Div4.
				s1 = Convert.ToString(System.DateTime.Now) + " " + s1;
				Div4.InnerHtml = s1;
			}
			// Pushes the rebuilt controls of UpdatePanel1 to the page.
			UpdatePanel1.Update();
		}
		catch (Exception m)
		{
			// Errors are shown in Div4 with fccounter, then logged with code 1015.
			Div4.InnerHtml = m.Message + " pos = " + Convert.ToString(fccounter);
			VGglobal.global_log_to_file("user", m.Message, 1015, 0);
		}
		return i - 1L;
	}


	// how far the agent may set his own queue preferences (svg_ta_queuenames.allowuserstochangepreferences of his active queues):
	// 0 = in all his queues (criteria and notification), 1 = only in some (no notification settings), 2 = in none (criteria tab not clickable)
	public int voorkeurenlevel()
	{
		// Both counts stay 0 when the query returns nothing, which leads to level 2 below.
		int queues = 0;
		int allowed = 0;
		// Counts the user's memberships in active queues and how many of those queues allow
		// changes. ISNULL turns the NULL that SUM yields over zero rows into 0.
		string sqlstring = "select count(*), isnull(sum(case when svg_ta_queuenames.allowuserstochangepreferences = 0 then 0 else 1 end), 0) " +
			"from svg_ta_queuemembers inner join svg_ta_queuenames on svg_ta_queuenames.queuenameid = svg_ta_queuemembers.queuenameid " +
			"where svg_ta_queuemembers.userid = @userid and svg_ta_queuenames.active = 1";
		long userid = get_userid();
		// Without a positive user id the query is skipped and the most restrictive level is
		// returned.
		if (userid <= 0)
		{
			return 2;
		}
		try
		{
			using (SqlConnection connection = new SqlConnection(VGglobal.get_registry_generalconnectionstring("user")))
			{
				connection.Open();
				using (SqlCommand sqlc = new SqlCommand(sqlstring, connection))
				{
					sqlc.Parameters.AddWithValue("@userid", (int)userid);
					// Writes the query text to the log with level 4 before running it.
					VGglobal.global_log_to_file("user", sqlstring, 1016, 4);
					using (SqlDataReader reader = sqlc.ExecuteReader())
					{
						if (reader.Read())
						{
							queues = reader.IsDBNull(0) ? 0 : Convert.ToInt32(reader.GetValue(0));
							allowed = reader.IsDBNull(1) ? 0 : Convert.ToInt32(reader.GetValue(1));
						}
					}
				}
			}
		}
		catch (Exception e)
		{
			VGglobal.global_log_to_file("user", string.Format("Error in voorkeurenlevel: {0}", e.Message), 1017, 0);
			// Any database failure is logged with code 1017 and falls back to level 2.
			return 2;
		}
		// For example, 3 active queues with 3 allowing gives 0, with 2 allowing gives 1, and with
		// 0 allowing gives 2.
		if (queues == 0 || allowed == 0)
		{
			return 2;
		}
		return (allowed == queues) ? 0 : 1;
	}
}
