/*
 * Builds a two-table drag-and-drop user editor for an admin page. One SQL query, picked by
 * admintype, returns every candidate user with a column 3 that is non-null when the user is
 * already linked to the selected item through a queue-member, wallboard-user or supervisor-user
 * row. For each user a row with matching IDs and hidden state labels is added to both the left and
 * the right Table, and only one of the pair is displayed, so client script can move a user by
 * swapping visibility. admintype 4 adds per-user skill data and three dropdowns to the right row.
 * A hidden trailer row closes both tables as a drop target, and any exception is only logged.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Text;
using System.Security.Cryptography;

/// <summary>
/// Interface do panelu administracyjnego.
/// </summary>
public partial class adminvg : System.Web.UI.Page
{
	/// <summary>
	/// Fills the left and right tables of a double panel with users.
	/// </summary>
	/// <param name="curtableft">Left table (users not assigned).</param>
	/// <param name="curtabright">Right table (assigned users).</param>
	/// <param name="admintype">Type of the admin panel.</param>
	/// <param name="curselitem">Id of the selected item.</param>
	private void fill_doublepanel_with_users(Table curtableft, Table curtabright, int admintype, int curselitem)
	{
		// teksti holds the connection string and is reused for the per-user skill connections;
		// prmquery is overwritten by each query built below.
		string teksti, prmquery;
		SqlDataReader reader;
		// j numbers rows from 1 and goes into every control ID; it advances for each reader row,
		// even skipped ones, so after the loop it is one past the last number used and names the
		// trailer row.
		int j = 1;
		bool sessionobject;
		bool firstUse = false;
		int userid;
		int swyxuserid;
		// sa holds the skill level shown next to a right-panel name; -1 means none was found,
		// which leaves the name plain.
		int sa;
		// topskilllevel holds the queue's callstrategy for admintype 4 and stays 0 for other
		// types; 4 turns on the queue-skill query, and 4 or more locks the priority and mode
		// dropdowns.
		int topskilllevel = 0;

		// firstUse is true only when both hidden sort fields are empty; it goes into the log line
		// below and nothing else here reads it.
		if ((HiddenDoubleSort0.Text == "" && HiddenDoubleSort1.Text == ""))
		{
			firstUse = true;
		}

		VGglobal.global_log_to_file("admin", string.Format("FIRSTUSE = {0}, sort2 = {1} sort3 = {2}", firstUse, HiddenDoubleSort0.Text, HiddenDoubleSort1.Text), 3535);

		VGglobal.global_log_to_file("admin", string.Format("fill_double_panel_with_users for admintype X{0}X group value {1}", admintype, curselitem), 91);

		try
		{
			// Everything up to the trailer rows runs inside the try, so a failure at any point
			// leaves the tables with the rows already added and skips the trailer rows.
			teksti = VGglobal.get_registry_generalconnectionstring("admin");
			using (SqlConnection vasporlogis = new SqlConnection(teksti))
			{
				vasporlogis.Open();

				// For admintype 4 the queue's callstrategy is read first because every row's skill
				// handling and dropdown state depend on it; a queue id with no row makes
				// ExecuteScalar return null, which Convert.ToInt32 turns into 0.
				if (admintype == 4)
				{
					prmquery = String.Format("select callstrategy from svg_ta_queuenames where queuenameid = {0}", curselitem);
					using (SqlCommand queuecommand = new SqlCommand(prmquery, vasporlogis))
					{
						topskilllevel = Convert.ToInt32(queuecommand.ExecuteScalar());
					}
				}

				// Every query yields column 0 swyxuserid, column 1 display name, column 2 userid
				// and column 3, which is null when the user is not assigned to curselitem; the
				// loop reads by position, so column order must stay. Type 4 and the default also
				// return mode, priority and skilllevel as columns 4 to 6.
				switch (admintype)
				{
					// Type 1 lists all swyxusers through a left join, so users without an
					// svg_ta_users row still appear; column 3 is the queue id when the user is a
					// member of queue curselitem.
					case 1:
						prmquery = String.Format(@"select dbo.svg_ta_swyxusers.swyxuserid, dbo.svg_ta_swyxusers.swyxusername, dbo.svg_ta_users.userid , (select dbo.svg_ta_queuemembers.queuenameid from  dbo.svg_ta_queuemembers where dbo.svg_ta_queuemembers.userid = dbo.svg_ta_users.userid and dbo.svg_ta_queuemembers.queuenameid = {0}) from dbo.svg_ta_swyxusers left join dbo.svg_ta_users on svg_ta_users.swyxuserid = svg_ta_swyxusers.swyxuserid  order by dbo.svg_ta_swyxusers.swyxusername", curselitem);
						break;
					// Type 11 keeps only swyxusers with no svg_ta_users row or an inactive one,
					// and nulls column 2 for the inactive ones.
					case 11:
						prmquery = String.Format(@"select dbo.svg_ta_swyxusers.swyxuserid, dbo.svg_ta_swyxusers.swyxusername, case when dbo.svg_ta_users.active = 0 then null else dbo.svg_ta_users.userid end , (select dbo.svg_ta_queuemembers.queuenameid from  dbo.svg_ta_queuemembers where dbo.svg_ta_queuemembers.userid = dbo.svg_ta_users.userid and dbo.svg_ta_queuemembers.queuenameid = {0}) from dbo.svg_ta_swyxusers left join dbo.svg_ta_users on svg_ta_users.swyxuserid = svg_ta_swyxusers.swyxuserid where dbo.svg_ta_users.userid is null or dbo.svg_ta_users.active = 0 order by dbo.svg_ta_swyxusers.swyxusername", curselitem);
						break;
					// Type 109 fills column 3 from the wallboard sequence; ordering by it puts
					// unassigned users (null) first in SQL Server ascending order, then assigned
					// ones by sequence.
					case 109:
						prmquery = String.Format(@"select dbo.svg_ta_swyxusers.swyxuserid, dbo.svg_ta_users.name, dbo.svg_ta_users.userid , (select dbo.svg_ta_wallboardusers.sequence from  dbo.svg_ta_wallboardusers where dbo.svg_ta_wallboardusers.userid = dbo.svg_ta_users.userid and dbo.svg_ta_wallboardusers.wallboardid = {0} ) as [sequence] from dbo.svg_ta_users inner join dbo.svg_ta_swyxusers on svg_ta_users.swyxuserid = svg_ta_swyxusers.swyxuserid order by [sequence]", curselitem);
						break;
					// Type 4 matches the default query but orders by the member's skilllevel
					// before the name; only active users are listed.
					case 4:  //laiendatud
						prmquery = String.Format(@"select dbo.svg_ta_swyxusers.swyxuserid, dbo.svg_ta_swyxusers.swyxusername, dbo.svg_ta_users.userid , (select dbo.svg_ta_queuemembers.queuenameid from  dbo.svg_ta_queuemembers where dbo.svg_ta_queuemembers.userid = dbo.svg_ta_users.userid and dbo.svg_ta_queuemembers.queuenameid = {0}) ,(select dbo.svg_ta_queuemembers.mode from dbo.svg_ta_queuemembers where dbo.svg_ta_queuemembers.userid = dbo.svg_ta_users.userid and dbo.svg_ta_queuemembers.queuenameid = {0}),(select dbo.svg_ta_queuemembers.[priority] from dbo.svg_ta_queuemembers where dbo.svg_ta_queuemembers.userid = dbo.svg_ta_users.userid and dbo.svg_ta_queuemembers.queuenameid = {0}), (select dbo.svg_ta_queuemembers.skilllevel from dbo.svg_ta_queuemembers where dbo.svg_ta_queuemembers.userid = dbo.svg_ta_users.userid and dbo.svg_ta_queuemembers.queuenameid = {0}) as skilllevel from dbo.svg_ta_swyxusers inner join dbo.svg_ta_users on svg_ta_users.swyxuserid = svg_ta_swyxusers.swyxuserid where dbo.svg_ta_users.active = 1  order by skilllevel, dbo.svg_ta_swyxusers.swyxusername", curselitem, curselitem, curselitem);
						break;
					// Type 121 sets column 3 to 1 when a supervisor-user row links the user to
					// supervisor curselitem.
					case 121:
						prmquery = String.Format(@"select dbo.svg_ta_swyxusers.swyxuserid, dbo.svg_ta_users.name, dbo.svg_ta_users.userid , (select 1 from  dbo.svg_ta_supervisorusers where dbo.svg_ta_supervisorusers.userid = dbo.svg_ta_users.userid and dbo.svg_ta_supervisorusers.supervisorid = {0} ) as [sequence] from dbo.svg_ta_users inner join dbo.svg_ta_swyxusers on svg_ta_users.swyxuserid = svg_ta_swyxusers.swyxuserid order by dbo.svg_ta_users.name", curselitem);
						break;
					// Type 31 returns NULL for column 3 on every row, so all users except role 2
					// start in the left panel; curselitem is not used.
					case 31:
						prmquery = String.Format(@"select dbo.svg_ta_swyxusers.swyxuserid, dbo.svg_ta_users.name, dbo.svg_ta_users.userid , NULL as [sequence] from dbo.svg_ta_users inner join dbo.svg_ta_swyxusers on svg_ta_users.swyxuserid = svg_ta_swyxusers.swyxuserid where role <> 2 order by [sequence]");
						break;
					// Any other admintype uses the queue-member query with mode, priority and
					// skilllevel columns, ordered by name.
					default:
						prmquery = String.Format(@"select dbo.svg_ta_swyxusers.swyxuserid, dbo.svg_ta_swyxusers.swyxusername, dbo.svg_ta_users.userid , (select dbo.svg_ta_queuemembers.queuenameid from  dbo.svg_ta_queuemembers where dbo.svg_ta_queuemembers.userid = dbo.svg_ta_users.userid and dbo.svg_ta_queuemembers.queuenameid = {0}) ,(select dbo.svg_ta_queuemembers.mode from dbo.svg_ta_queuemembers where dbo.svg_ta_queuemembers.userid = dbo.svg_ta_users.userid and dbo.svg_ta_queuemembers.queuenameid = {0}),(select dbo.svg_ta_queuemembers.[priority] from dbo.svg_ta_queuemembers where dbo.svg_ta_queuemembers.userid = dbo.svg_ta_users.userid and dbo.svg_ta_queuemembers.queuenameid = {0}), (select dbo.svg_ta_queuemembers.skilllevel from dbo.svg_ta_queuemembers where dbo.svg_ta_queuemembers.userid = dbo.svg_ta_users.userid and dbo.svg_ta_queuemembers.queuenameid = {0}) from dbo.svg_ta_swyxusers inner join dbo.svg_ta_users on svg_ta_users.swyxuserid = svg_ta_swyxusers.swyxuserid where dbo.svg_ta_users.active = 1  order by dbo.svg_ta_swyxusers.swyxusername", curselitem, curselitem, curselitem);
						break;
				};

				VGglobal.global_log_to_file("admin", string.Format("Left panel from double sorted with {0}, admintype = {1} hiddensort2 {2} ", prmquery, admintype, HiddenDoubleSort0.Text), 772);

				using (SqlCommand vasplgcmd = new SqlCommand(prmquery, vasporlogis))
				{
					vasplgcmd.CommandType = CommandType.Text;
					reader = vasplgcmd.ExecuteReader();
					// Reading before the do-while means an empty result adds no user rows; the
					// trailer rows are still added afterwards.
					if (reader.Read())
					{
						do
						{
							// Per-row values are reset so nothing carries over from the previous
							// user.
							swyxuserid = 0;
							userid = 0;
							sa = -1;
							string skilltooltiptext = string.Empty;
							// A row with null swyxuserid gets no table rows, but j still advances
							// at the end of the loop body.
							if (!reader.IsDBNull(0))
							{
								swyxuserid = reader.GetInt32(0);
								sessionobject = false;
								TableRow tabrowl;
								tabrowl = new TableRow();
								// Both rows get the same draggable attribute and handlers, since a
								// user can be dragged from either panel.
								tabrowl.Attributes.Add("draggable", "true");
								tabrowl.Attributes.Add("ondragstart", "dragstart_handler(event)");
								tabrowl.Attributes.Add("ondragend", "dragend_handler(event)");

								TableRow tabrowr;
								tabrowr = new TableRow();
								tabrowr.Attributes.Add("draggable", "true");
								tabrowr.Attributes.Add("ondragstart", "dragstart_handler(event)");
								tabrowr.Attributes.Add("ondragend", "dragend_handler(event)");

								TableCell tabcell1;
								TableCell tabcell2;
								tabcell1 = new TableCell();
								tabcell2 = new TableCell();

								tabcell1.CssClass = "cellinfo";
								tabcell2.CssClass = "cellinfo";
								// IDs follow gen{l|r}tab..._{admintype}_{j}, l for the left table
								// and r for the right, so a user's two controls differ only by
								// that letter; for admintype 4 and j 3 the first cells are
								// genltabdatacell_4_3_1 and genrtabdatacell_4_3_1.
								tabcell1.ID = string.Format("genltabdatacell_{0}_{1}_{2}", admintype, j, 1);
								tabcell2.ID = string.Format("genrtabdatacell_{0}_{1}_{2}", admintype, j, 1);

								CheckBox tabcheck1;
								CheckBox tabcheck2;
								tabcheck2 = new CheckBox();
								tabcheck1 = new CheckBox();
								tabcheck2.ID = String.Format("genrtabdatacheck_{0}_{1}", admintype, j);
								tabcheck1.ID = String.Format("genltabdatacheck_{0}_{1}", admintype, j);

								// The checkbox cell takes 5.37% and the name cell 94.63%, together
								// 100% of a two-column row; for admintype 4 the right checkbox
								// cell is sized by CSS classes instead, because that row has three
								// more cells.
								tabcell1.Width = new Unit(5.370843989769821, UnitType.Percentage);
								if (!(admintype == 4))
								{
									tabcell2.Width = new Unit(5.370843989769821, UnitType.Percentage);
								}
								else
								{
									tabcell2.CssClass = "cellinfo , tablerightcriteria1";
								}

								tabcell1.Controls.Add(tabcheck1);
								tabcell2.Controls.Add(tabcheck2);

								//hidden labels
								Label label;
								// Hidden labels carry per-row state for client script; they use
								// display:none rather than Visible=false so they are still
								// rendered, and view state is off so their text always comes from
								// this rebuild.
								label = new Label();
								label.ID = String.Format("genltabdatavarsearch_{0}_{1}", admintype, j);
								label.Style.Add("display", "none");
								label.Text = "1";
								label.EnableViewState = false;
								tabcell1.Controls.Add(label);

								Label label2;
								label2 = new Label();
								label2.ID = String.Format("genrtabdatavarsearch_{0}_{1}", admintype, j);
								label2.Style.Add("display", "none");
								label2.Text = "1";
								label2.EnableViewState = false;
								tabcell2.Controls.Add(label2);

								//hidden labels
								Label label3;
								label3 = new Label();
								label3.ID = String.Format("genltabdatavargroup_{0}_{1}", admintype, j);
								label3.Style.Add("display", "none");
								label3.Text = "1";
								label3.EnableViewState = false;
								tabcell1.Controls.Add(label3);

								Label label4;
								label4 = new Label();

								// Left id1 holds swyxuserid; the right table copies it in label7.
								label4.ID = String.Format("genltabdatavarid1_{0}_{1}", admintype, j);
								label4.Style.Add("display", "none");
								label4.Text = Convert.ToString(swyxuserid);
								label4.EnableViewState = false;
								tabcell1.Controls.Add(label4);

								Label label6;
								label6 = new Label();
								label6.ID = String.Format("genltabdatavarid2_{0}_{1}", admintype, j);
								label6.Style.Add("display", "none");
								// For types 1 and 11, id2 repeats swyxuserid and userid stays 0;
								// other types put userid there, or an empty string when column 2
								// is null.
								if (admintype != 11 && admintype != 1)
								{
									if (reader.IsDBNull(2))
									{
										userid = 0;
										label6.Text = "";
									}
									else
									{
										userid = reader.GetInt32(2);
										label6.Text = Convert.ToString(userid);
									}
								}
								else
								{
									label6.Text = label4.Text;
								}
								label6.EnableViewState = false;
								tabcell1.Controls.Add(label6);

								Label label7;
								label7 = new Label();
								label7.ID = String.Format("genrtabdatavarid1_{0}_{1}", admintype, j);
								label7.Style.Add("display", "none");
								label7.Text = label4.Text;
								label7.EnableViewState = false;
								tabcell2.Controls.Add(label7);

								Label label8;
								label8 = new Label();
								label8.ID = String.Format("genrtabdatavarid2_{0}_{1}", admintype, j);
								label8.Style.Add("display", "none");
								// Right id2 mirrors whatever the left id2 received.
								label8.Text = label6.Text;
								label8.EnableViewState = false;
								tabcell2.Controls.Add(label8);

								//aktiivne hidden label
								Label label9;
								// The active, visible and new labels come in left/right pairs
								// whose values are set further down from column 3.
								label9 = new Label();
								label9.ID = String.Format("genltabdatavaractive_{0}_{1}", admintype, j);
								label9.Style.Add("display", "none");

								Label label10;
								label10 = new Label();
								label10.ID = String.Format("genrtabdatavaractive_{0}_{1}", admintype, j);
								label10.Style.Add("display", "none");

								Label label11;
								label11 = new Label();
								label11.ID = String.Format("genltabdatavarvisible_{0}_{1}", admintype, j);
								label11.Style.Add("display", "none");

								Label label12;
								label12 = new Label();
								label12.ID = String.Format("genrtabdatavarvisible_{0}_{1}", admintype, j);
								label12.Style.Add("display", "none");

								Label label13;
								label13 = new Label();
								label13.ID = String.Format("genltabdatavarnew_{0}_{1}", admintype, j);
								label13.Style.Add("display", "none");

								Label label14;
								label14 = new Label();
								label14.ID = String.Format("genrtabdatavarnew_{0}_{1}", admintype, j);
								label14.Style.Add("display", "none");

								// admintype 4 adds skill data: all of the user's skills go into a
								// left label, and when topskilllevel is 4 the skills the queue
								// uses also set sa and a tooltip.
								if (admintype == 4)
								{
									int skillcnt = 0;
									int skillid = 0;
									int skilllevel = 0;
									SqlDataReader skillreader;
									string skillids = string.Empty;
									// A second connection is opened because reader still holds an
									// open result on vasporlogis while these skill queries run; it
									// is disposed after each user.
									using (SqlConnection skillsqlconn = new SqlConnection(teksti))
									{
										skillsqlconn.Open();
										// With a null column 2, userid is 0 here and the query
										// looks up userid 0.
										prmquery = String.Format(@"select [skillid], [skilllevel] from [dbo].[svg_ta_userskills] where [userid] = {0} ", userid);
										VGglobal.global_log_to_file("admin", string.Format("userskillquery({1}) {0}",
											prmquery, admintype), 8772);
										using (SqlCommand skillcommand = new SqlCommand(prmquery, skillsqlconn))
										{
											skillcommand.CommandType = CommandType.Text;
											skillreader = skillcommand.ExecuteReader();
											if (skillreader.Read())
											{
												do
												{
													skillid = 0;
													skilllevel = 0;
													if (!skillreader.IsDBNull(0))
													{
														skillid = skillreader.GetInt32(0);
													}
													if (!skillreader.IsDBNull(1))
													{
														skilllevel = skillreader.GetInt32(1);
													}
													// skillids gains skillid_level_ for each skill row,
													// with nulls read as 0; skills (3,2) and (7,1) give
													// 3_2_7_1_.
													skillids += string.Format("{0}_{1}_",
															skillid, skilllevel);
													skillcnt++;
												} while (skillreader.Read());
											}
											skillreader.Close();
											// Only a callstrategy of exactly 4 runs the
											// queue-skill query; otherwise sa stays -1 and no
											// tooltip is built.
											if (topskilllevel == 4)
											{
												// Joins the user's skills to those attached to queue
												// curselitem and to their names, ordered by
												// sequence, so the first row decides sa.
												prmquery = String.Format(@"select [svg_ta_userskills].[skillid], [skilllevel], [name] from [dbo].[svg_ta_userskills] inner join [dbo].[svg_ta_queueskills] on [dbo].[svg_ta_userskills].[skillid] = [dbo].[svg_ta_queueskills].[skillid] inner join [dbo].[svg_ta_skills] on [dbo].[svg_ta_userskills].[skillid] = [dbo].[svg_ta_skills].[skillid] where [userid] = {0} and queuenameid = {1} order by sequence", userid, curselitem);
												VGglobal.global_log_to_file("admin", string.Format("userskillquery({1}, topskilllevel {2}) {0}",
													prmquery, admintype, sa), 18772);
												using (SqlCommand queueskillcommand = new SqlCommand(prmquery, skillsqlconn))
												{
													queueskillcommand.CommandType = CommandType.Text;
													skillreader = queueskillcommand.ExecuteReader();
													if (skillreader.Read())
													{
														do
														{
															skilllevel = 0;
															if (!skillreader.IsDBNull(1))
															{
																skilllevel = skillreader.GetInt32(1);
															}
															// Only the first row's level sets sa; later rows
															// only add tooltip lines.
															if (sa == -1) //-1 means no level yet, so the first one is taken
															{
																sa = skilllevel;
															}
															// Rows whose skill name is null add nothing to the
															// tooltip but can still set sa.
															if (!skillreader.IsDBNull(2))
															{
																// Tooltip lines read name: level text, joined by
																// newlines; levels 1, 2 and 3 use texts 523, 524 and
																// 525, and any other level, including 0 from a null,
																// uses 526.
																if (skilltooltiptext == string.Empty)
																{
																	skilltooltiptext = string.Format("{0}: {1}", skillreader.GetString(2),
																	skilllevel == 1 ? get_tekst_static(523) : skilllevel == 2 ?
																	get_tekst_static(524) : skilllevel == 3 ?
																	get_tekst_static(525) : get_tekst_static(526));
																}
																else
																{
																	skilltooltiptext = skilltooltiptext + string.Format("\n{0}: {1}", skillreader.GetString(2),
																	skilllevel == 1 ? get_tekst_static(523) : skilllevel == 2 ?
																	get_tekst_static(524) : skilllevel == 3 ?
																	get_tekst_static(525) : get_tekst_static(526));
																}
															}
														} while (skillreader.Read());
													}
													skillreader.Close();
												}
												VGglobal.global_log_to_file("admin", string.Format(" topskilllevel {0} for user id {1}", sa, userid), 28772);
											}
										}
										// The left label holds the skill count followed by the
										// list, for example 2_3_2_7_1_ for the two skills above,
										// or 0_ when there are none.
										Label ltablabascnt = new Label();
										ltablabascnt.ID = string.Format("genltabdatavarlabskillcnt_{0}_{1}",
											admintype, j);
										ltablabascnt.Style.Add("display", "none");
										ltablabascnt.Text = string.Format("{0}_{1}", skillcnt, skillids);
										Label rtablabascnt = new Label();
										rtablabascnt.ID = string.Format("genrtabdatavarlabskilllevel_{0}_{1}",
											admintype, j);
										rtablabascnt.Style.Add("display", "none");
										// The right label holds column 6, the member's skilllevel
										// for this queue, or -1 when it is null, as for users not
										// in the queue.
										if (reader.IsDBNull(6))
										{
											rtablabascnt.Text = "-1";
										}
										else
										{
											rtablabascnt.Text = string.Format("{0}", reader.GetInt32(6));
										}
										tabcell1.Controls.Add(ltablabascnt);
										tabcell2.Controls.Add(rtablabascnt);
									}
								}

								// Column 3 decides which side owns the user: null means
								// unassigned, so the left labels get active 1, visible 1, new 0
								// and the right labels the opposite, while non-null flips every
								// pair; sessionobject records the same choice for display text and
								// row visibility.
								if (reader.IsDBNull(3))
								{
									sessionobject = false;
									label9.Text = "1";
									label10.Text = "0";
									label11.Text = "1";
									label12.Text = "0";
									label13.Text = "0";
									label14.Text = "1";
								}
								else
								{
									sessionobject = true;
									label9.Text = "0";
									label10.Text = "1";
									label11.Text = "0";
									label12.Text = "1";
									label13.Text = "1";
									label14.Text = "0";

								};
								tabcell1.Controls.Add(label9);
								tabcell2.Controls.Add(label10);

								tabcell1.Controls.Add(label11);
								tabcell2.Controls.Add(label12);

								tabcell1.Controls.Add(label13);
								tabcell2.Controls.Add(label14);

								// The right table's update flag starts at 0 for every row.
								Label visiblelabel;
								visiblelabel = new Label();
								visiblelabel.ID = String.Format("genrtabdatavarupdate_{0}_{1}", admintype, j);
								visiblelabel.Style.Add("display", "none");
								visiblelabel.Text = "0";

								tabcell2.Controls.Add(visiblelabel);

								tabrowl.Cells.Add(tabcell1);
								tabrowr.Cells.Add(tabcell2);

								TableCell tabcell11;
								TableCell tabcell22;
								tabcell11 = new TableCell();
								tabcell22 = new TableCell();

								tabcell11.ID = string.Format("genltabdatacell_{0}_{1}_{2}", admintype, j, 2);
								tabcell22.ID = string.Format("genrtabdatacell_{0}_{1}_{2}", admintype, j, 2);
								// The name is HTML-encoded once and copied, so the right cell text
								// is encoded too; a null name shows Unknown in both cells.
								if (!reader.IsDBNull(1))
								{
									tabcell11.Text = HttpUtility.HtmlEncode(reader.GetString(1));
									// Only assigned users get a level suffix, and only when sa was
									// found: sa 2 gives name (text 524), while sa 0 or above 4
									// leaves the name plain even though the tooltip is still set.
									if (sessionobject)
									{
										if (sa < 0)
										{
											tabcell22.Text = tabcell11.Text;
										}
										else
										{
											if (skilltooltiptext != string.Empty)
											{
												tabcell22.ToolTip = skilltooltiptext;
											}
											switch (sa)
											{
												case 1:
													tabcell22.Text = tabcell11.Text + string.Format(" ({0})", get_tekst_static(523));
													break;
												case 2:
													tabcell22.Text = tabcell11.Text + string.Format(" ({0})", get_tekst_static(524));
													break;
												case 3:
													tabcell22.Text = tabcell11.Text + string.Format(" ({0})", get_tekst_static(525));
													break;
												case 4:
													tabcell22.Text = tabcell11.Text + string.Format(" ({0})", get_tekst_static(526));
													break;
												default:
													tabcell22.Text = tabcell11.Text;
													break;
											}
										}
									}
									else
									{
										tabcell22.Text = tabcell11.Text;
									}
								}
								else
								{
									tabcell11.Text = "Unknown";
									tabcell22.Text = tabcell11.Text;
								}
								// Rows for other types mirror the left widths; for admintype 4 the
								// right name cell shrinks to 29.16%, the priority and mode cells
								// take 20.46% each, and the status cell has no width.
								tabcell11.Width = new Unit(94.62915601023018, UnitType.Percentage);
								tabcell11.EnableViewState = false;
								tabrowl.Cells.Add(tabcell11);

								if (!(admintype == 4))
								{
									tabcell22.Width = new Unit(94.62915601023018, UnitType.Percentage);
									tabrowr.Cells.Add(tabcell22);
								}
								else
								{
									tabcell22.Width = new Unit(29.156010230179028, UnitType.Percentage);
									tabcell22.CssClass = "tablerightcriteria2";
									tabrowr.Cells.Add(tabcell22);


									TableCell tabcell33 = new TableCell();
									tabcell33.ID = string.Format("genrtabdatacell_{0}_{1}_{2}", admintype, j, 3);
									tabcell33.Width = new Unit(20.460358056265985, UnitType.Percentage);
									tabcell33.CssClass = "tablerightcriteria3";
									// The priority list holds value 0 (text 314) and then values 2
									// to 10.
									DropDownList prioritydrop = new DropDownList();
									prioritydrop.ID = String.Format("genrtabdatadrop_{0}_{1}_{2}", admintype, j, 3);
									prioritydrop.Attributes.Add("onchange", String.Format("return dropchange({0},{1},{2},1)", admintype, j, 3));

									ListItem skillitem1 = new ListItem();
									skillitem1.Text = get_tekst(314);
									skillitem1.Value = "0";
									prioritydrop.Items.Add(skillitem1);
									for (int i = 2; i <= 10; i++)
									{
										ListItem skillitem = new ListItem();
										skillitem.Text = get_tekst(315) + string.Format(" {0} ", i) + get_tekst(316);
										skillitem.Value = Convert.ToString(i);
										prioritydrop.Items.Add(skillitem);
									}

									// Column 4 packs two settings: value % 100 / 2 picks the
									// priority, and value / 100 picks the mode below. For 306, 6 /
									// 2 = 3 selects priority 3 and 306 / 100 = 3 selects mode
									// index 2. Integer division maps remainders 2 and 3 to 1,
									// which has no list entry, so they select 0.
									if (!reader.IsDBNull(4))
									{
										prioritydrop.SelectedValue =
											reader.GetInt32(4) % 100 / 2 == 1 ? "0" :
											Convert.ToString(reader.GetInt32(4) % 100 / 2);
									}

									tabcell33.Controls.Add(prioritydrop);
									tabrowr.Cells.Add(tabcell33);

									TableCell tabcell44 = new TableCell();
									tabcell44.ID = string.Format("genrtabdatacell_{0}_{1}_{2}", admintype, j, 4);
									tabcell44.Width = new Unit(20.460358056265985, UnitType.Percentage);
									tabcell44.CssClass = "tablerightcriteria4";

									// Mode options are values 1 to 6 at indexes 0 to 5, then value
									// 0 at index 6.
									DropDownList mode = new DropDownList();
									mode.ID = string.Format("genrtabdatadrop_{0}_{1}_{2}", admintype, j, 4);
									mode.Attributes.Add("onchange", String.Format("return dropchange({0},{1},{2},1)", admintype, j, 4));

									ListItem modep1 = new ListItem();
									modep1.Text = get_tekst(318); modep1.Value = "1";
									mode.Items.Add(modep1);
									ListItem modep2 = new ListItem();
									modep2.Text = get_tekst(319) + " 6 " + get_tekst(321); modep2.Value = "2";
									mode.Items.Add(modep2);
									ListItem modep3 = new ListItem();
									modep3.Text = get_tekst(319) + " 30 " + get_tekst(321); modep3.Value = "3";
									mode.Items.Add(modep3);
									ListItem modep4 = new ListItem();
									modep4.Text = get_tekst(319) + " 60 " + get_tekst(321); modep4.Value = "4";
									mode.Items.Add(modep4);
									ListItem modep5 = new ListItem();
									modep5.Text = get_tekst(319) + " 120 " + get_tekst(321); modep5.Value = "5";
									mode.Items.Add(modep5);
									ListItem modep6 = new ListItem();
									modep6.Text = get_tekst(319) + " 180 " + get_tekst(321); modep6.Value = "6";
									mode.Items.Add(modep6);
									ListItem modep0 = new ListItem();
									modep0.Text = get_tekst(314); modep0.Value = "0";
									mode.Items.Add(modep0);

									// Hundreds 1 to 6 select index hundreds minus 1, and 0 or 7
									// select the value-0 item at index 6; other values set no
									// index, and a null column selects index 0.
									if (!reader.IsDBNull(4))
									{
										switch (reader.GetInt32(4) / 100)
										{
											case 0:
											case 7:
												mode.SelectedIndex = 6;
												break;
											case 1:
												mode.SelectedIndex = 0;
												break;
											case 2:
												mode.SelectedIndex = 1;
												break;
											case 3:
												mode.SelectedIndex = 2;
												break;
											case 4:
												mode.SelectedIndex = 3;
												break;
											case 5:
												mode.SelectedIndex = 4;
												break;
											case 6:
												mode.SelectedIndex = 5;
												break;
										}
									}
									else
									{
										mode.SelectedIndex = 0;
									}

									TableCell tabcell55;

									tabcell55 = new TableCell();
									tabcell55.ID = string.Format("genrtabdatacell_{0}_{1}_{2}", admintype, j, 5);
									tabcell55.CssClass = "tablerightcriteria5";

									// Status options in index order have values 5, 3, 7 and 0.
									DropDownList status = new DropDownList();
									status.EnableViewState = true;
									status.ID = string.Format("genrtabdatadrop_{0}_{1}_{2}", admintype, j, 5);
									status.Attributes.Add("onchange", String.Format("return dropchange({0},{1},{2},1)", admintype, j, 5));

									ListItem statusp1 = new ListItem();
									statusp1.Text = get_tekst(310); statusp1.Value = "5";
									status.Items.Add(statusp1);
									ListItem statusp2 = new ListItem();
									statusp2.Text = get_tekst(311); statusp2.Value = "3";
									status.Items.Add(statusp2);
									ListItem statusp3 = new ListItem();
									statusp3.Text = get_tekst(312); statusp3.Value = "7";
									status.Items.Add(statusp3);
									ListItem statusp0 = new ListItem();
									statusp0.Text = get_tekst(313); statusp0.Value = "0";
									status.Items.Add(statusp0);

									// Column 5 selects the status: exactly 5 gives index 0, 1 to 4
									// index 1, above 5 index 2 and 0 index 3; a negative value
									// matches no branch and sets no index.
									if (!reader.IsDBNull(5))
									{
										int status_temp = reader.GetInt32(5);
										if (status_temp == 5)
										{
											status.SelectedIndex = 0;
										}

										if ((status_temp > 0) && (status_temp < 5))
										{
											status.SelectedIndex = 1;
										}

										if ((status_temp > 5))
										{
											status.SelectedIndex = 2;
										}

										if (status_temp == 0)
										{
											status.SelectedIndex = 3;
										}
										// Priority and mode are disabled when the status is 0 or
										// the queue callstrategy is 4 or more; with a null column
										// 5 neither enabled state is touched.
										if ((status_temp == 0) || (topskilllevel >= 4))
										{
											prioritydrop.Enabled = false;
											mode.Enabled = false;

										}
										else
										{
											prioritydrop.Enabled = true;
											mode.Enabled = true;

										};
									}
									// The dropdown cells follow the name cell, so the right row
									// reads checkbox, name, priority, mode and status.
									tabcell33.Controls.Add(prioritydrop);
									tabrowr.Cells.Add(tabcell33);

									tabcell44.Controls.Add(mode);
									tabrowr.Cells.Add(tabcell44);

									tabcell55.Controls.Add(status);
									tabrowr.Cells.Add(tabcell55);
								}

								// Row IDs share the admintype and j numbering of their cells.
								tabrowl.ID = String.Format("genltabdatarow_{0}_{1}", admintype, j);
								tabrowr.ID = String.Format("genrtabdatarow_{0}_{1}", admintype, j);

								// Each user has a row in both tables, but only one is displayed:
								// assigned users in the right table, the others in the left.
								if (!sessionobject)
								{
									tabrowr.Style.Add("display", "none");
								}
								else
								{
									tabrowl.Style.Add("display", "none");
								};
								curtableft.Rows.Add(tabrowl);
								curtabright.Rows.Add(tabrowr);
							}
							j++;
						} while (reader.Read());
					};

					reader.Close();
				}
			}

			//empty row so it's possible to move user all to the bottom of session list with DnD
			TableRow tabrowlast = new TableRow();
			// The trailer pair uses j, one past the last user row; three users give rows 1 to 3
			// and trailer 4.
			tabrowlast.ID = String.Format("genltabdatarow_{0}_{1}", admintype, j);
			curtableft.Rows.Add(tabrowlast);

			TableRow tabrowlast2 = new TableRow();
			tabrowlast2.ID = String.Format("genrtabdatarow_{0}_{1}", admintype, j);
			// Only the right trailer gets the Dragizone class and text 494, italic and centered.
			tabrowlast2.CssClass = "Dragizone";

			TableCell tabcelllast1 = new TableCell();
			TableCell tabcelllast2 = new TableCell();
			tabcelllast1.CssClass = "cellinfo";
			tabcelllast2.CssClass = "cellinfo";

			tabcelllast1.ID = string.Format("genltabdatacell_{0}_{1}_{2}", admintype, j, 1);
			tabcelllast2.ID = string.Format("genrtabdatacell_{0}_{1}_{2}", admintype, j, 1);

			// The span matches the widest user row: 5 cells (checkbox, name and three dropdowns)
			// for admintype 4, otherwise 2.
			if (admintype == 4)
			{
				tabcelllast1.ColumnSpan = 5;
				tabcelllast2.ColumnSpan = 5;
			}
			else
			{
				tabcelllast1.ColumnSpan = 2;
				tabcelllast2.ColumnSpan = 2;
			}

			Label plablast;
			plablast = new Label();
			plablast.ID = String.Format("genrtabpasterow_{0}_{1}", admintype, j);
			plablast.Text = get_tekst(494);
			plablast.Style.Add("font-style", "italic");
			tabcelllast2.Controls.Add(plablast);

			tabcelllast2.Style.Add("text-align", "center");
			tabrowlast.Cells.Add(tabcelllast1);
			tabrowlast2.Cells.Add(tabcelllast2);

			// Both trailers start hidden.
			tabrowlast.Style.Add("display", "none");
			tabrowlast2.Cells.Add(tabcelllast2);
			tabrowlast2.Style.Add("display", "none");
			curtableft.Rows.Add(tabrowlast);
			curtabright.Rows.Add(tabrowlast2);


		}
		catch (Exception e)
		{
			// The exception message is logged and not rethrown, so callers see no error, and the
			// tables keep any rows added before the failure.
			string str1A = String.Format("Error in fill_doublepanel_with_users   error {0}", e.Message);
			VGglobal.global_log_to_file("admin", str1A, 1041, 0);
		};


	}
}
