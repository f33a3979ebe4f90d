
	public partial class adminvg : System.Web.UI.Page
	{  // begin class adminvg 

		/// <summary>
		/// Builds one pair of table rows per active queue, so that each queue appears once in
		/// curtableft and once in curtabright and exactly one of the pair is shown. admintype picks
		/// one of four queries: call route, report, wallboard or supervisor. curselitem is the id
		/// that every query tests each queue against. Queues linked to curselitem show on the right
		/// and the rest on the left. A hidden trailing row pair is appended after the data rows,
		/// and any exception is logged instead of being rethrown.
		/// </summary>
		private void fill_doublepanel_with_queues( System.Web.UI.WebControls.Table curtableft, System.Web.UI.WebControls.Table curtabright,
	                                              int admintype, int curselitem )
	    {  // begin fill_doublepanel_with_queues private void fill_doublepanel_with_queues

			 
			// Read once and reused for the outer queue query and for every per-queue skill query
			// inside the loop.
			string              curconnstring;
			// Holds the SQL text of the outer query. It stays empty when admintype matches none of
			// the four constants. It is overwritten by the skill query later, which is harmless
			// because the outer command has already been built from it by then.
			string              lstr = string.Empty;

	
			// Reader over the outer queue query. Its column layout differs by admintype, so
			// columns above 2 are only read in call-route mode, where the select list has seven
			// columns.
			System.Data.SqlClient.SqlDataReader curdatareader;
			// One-based counter that goes into every control ID of a row pair. After the loop it
			// is one past the last reader row and also numbers the trailing drop row.
			int                 rownum = 1;
			// True when column 2 of the current row is non-NULL, meaning the queue is linked to
			// curselitem. It decides which side of the pair is hidden.
			bool                activequeue;
			// Only read from the database in call-route mode and reset to 0 for each row. In
			// report, wallboard and supervisor mode every row therefore takes the draggable
			// branch, unless the constant enqueuecallstrategy3 is itself 0.
			int                 callstrategy = 0;
			// Queue id from column 0, written into the hidden id labels of both rows and used as
			// the key of the skill query.
			int                 queueid = 0;

            try
			{  // begin try	

				// Any exception raised while reading the connection string, like every later step,
				// is caught by the catch below, and then no rows are added to either table.
				curconnstring  = VGglobal.get_registry_generalconnectionstring("admin");
	        	// add rows to be dragged to table, set attributes to dragable for not no answer
				
				// link dragstart and dragend events
					
				System.Web.UI.WebControls.TableRow leftrow, rightrow;
				System.Web.UI.WebControls.TableCell leftcell, rightcell;

				System.Web.UI.WebControls.Label label;

				  
				// The connection is disposed when the data rows are done; the trailing drop row
				// built after this block needs no database access.
				using ( System.Data.SqlClient.SqlConnection sqlCon = new System.Data.SqlClient.SqlConnection(curconnstring))
				{  // begin 

					sqlCon.Open();    
					// The four admintype checks are separate ifs, not else-ifs, so each constant
					// is expected to match at most one. If none matches, lstr stays empty,
					// executing an empty command text fails, and the catch logs it with no rows
					// added.
					if (admintype == (int)VGglobal.gencallrouteid_query)
					{  // begin if name or number 

						// Call-route query with columns 0 queue id, 1 name, 2 user id, 3 mode, 4
						// priority, 5 the queue's callstrategy and 6 skilllevel. Columns 2, 3, 4
						// and 6 come from scalar subqueries on the selected user's membership row,
						// so they are NULL when the user is not a member. Each subquery must
						// return at most one row per queue and user, or SQL Server raises an
						// error. Only queues with active = 1 are listed, ordered by name.
						lstr = string.Format(@"select dbo.svg_ta_queuenames.queuenameid, 
						                                    dbo.svg_ta_queuenames.queuename, 
						                                    (select dbo.svg_ta_queuemembers.userid 
						                                        from  dbo.svg_ta_queuemembers 
						                                        where dbo.svg_ta_queuemembers.queuenameid = dbo.svg_ta_queuenames.queuenameid 
						                                        and dbo.svg_ta_queuemembers.userid = {0} ),										
						                                    (select dbo.svg_ta_queuemembers.mode
						                                        from  dbo.svg_ta_queuemembers 
						                                        where dbo.svg_ta_queuemembers.queuenameid = dbo.svg_ta_queuenames.queuenameid 
						                                        and dbo.svg_ta_queuemembers.userid = {0} ),
						                                    (select dbo.svg_ta_queuemembers.priority 
						                                        from  dbo.svg_ta_queuemembers 
						                                        where dbo.svg_ta_queuemembers.queuenameid = dbo.svg_ta_queuenames.queuenameid 
						                                        and dbo.svg_ta_queuemembers.userid = {0} ),
						                                    dbo.svg_ta_queuenames.callstrategy , 
						                                    (select dbo.svg_ta_queuemembers.skilllevel 
						                                        from  dbo.svg_ta_queuemembers 
						                                        where dbo.svg_ta_queuemembers.queuenameid = dbo.svg_ta_queuenames.queuenameid 
						                                        and dbo.svg_ta_queuemembers.userid = {0} ) 									
											        from dbo.svg_ta_queuenames
											        where svg_ta_queuenames.active = 1 
											        order by dbo.svg_ta_queuenames.queuename", curselitem);

					}  // end if name or number

					// Report mode: column 2 is the queue id again when the queue is linked to
					// report curselitem and NULL otherwise. That NULL test is all the loop needs
					// from this query.
					if (admintype == (int)VGglobal.genreportid_query)
					{  // begin if report

						// Three columns only, so the loop must not read column 3 or higher here;
						// the call-route guards around those reads ensure that.
						lstr = string.Format(@"select dbo.svg_ta_queuenames.queuenameid, 
						                                    dbo.svg_ta_queuenames.queuename, 
						                                    (select dbo.svg_ta_reportqueues.queuenameid 
										                        from  dbo.svg_ta_reportqueues 
										                        where dbo.svg_ta_reportqueues.queuenameid = dbo.svg_ta_queuenames.queuenameid 
										                        and dbo.svg_ta_reportqueues.reportid = {0} )
							                                from dbo.svg_ta_queuenames
							                                where svg_ta_queuenames.active = 1 
							                                order by dbo.svg_ta_queuenames.queuename", curselitem);
					}  // end if report
					// Wallboard mode: column 2 marks the link to wallboard curselitem, and column
					// 3 is the link's sequence.
					if (admintype == (int)VGglobal.genwallboardid_query)
					{  // begin if wallboard 

						// The sequence column is aliased so ORDER BY can use it. SQL Server sorts
						// NULLs first in ascending order, so unlinked queues come first by name,
						// followed by linked ones in sequence order. Row numbers in the IDs follow
						// this order.
						lstr = string.Format(@"select dbo.svg_ta_queuenames.queuenameid, 
						                                    dbo.svg_ta_queuenames.queuename, 
						                                    (select dbo.svg_ta_wallboardqueues.queuenameid 
										                        from  dbo.svg_ta_wallboardqueues 
										                        where dbo.svg_ta_wallboardqueues.queuenameid = dbo.svg_ta_queuenames.queuenameid 
										                        and dbo.svg_ta_wallboardqueues.wallboardid = {0} ), 
                                                            (select dbo.svg_ta_wallboardqueues.sequence
										                        from  dbo.svg_ta_wallboardqueues 
										                        where dbo.svg_ta_wallboardqueues.queuenameid = dbo.svg_ta_queuenames.queuenameid 
										                        and dbo.svg_ta_wallboardqueues.wallboardid = {0} ) as sequence
										                     from dbo.svg_ta_queuenames 
										                     where svg_ta_queuenames.active = 1 
										                     order by sequence , dbo.svg_ta_queuenames.queuename", curselitem);

					}  // end if wallboard 


					// Supervisor mode mirrors the wallboard query: column 2 marks the link to
					// supervisor curselitem and column 3 is its sequence.
					if (admintype == (int)VGglobal.gensupervisorid_query)
					{  // begin if supervisor

						// Same ordering as the wallboard query: unlinked queues with a NULL
						// sequence sort first, then linked ones by sequence and name.
						lstr = string.Format(@"select dbo.svg_ta_queuenames.queuenameid, 
						                dbo.svg_ta_queuenames.queuename, 
						                (select dbo.svg_ta_supervisorqueues.queuenameid 
										    from  dbo.svg_ta_supervisorqueues 
										    where dbo.svg_ta_supervisorqueues.queuenameid = dbo.svg_ta_queuenames.queuenameid 
										    and dbo.svg_ta_supervisorqueues.supervisorid = {0} ), 
                                        (select dbo.svg_ta_supervisorqueues.sequence
						                    from  dbo.svg_ta_supervisorqueues 
						                    where dbo.svg_ta_supervisorqueues.queuenameid = dbo.svg_ta_queuenames.queuenameid 
						                    and dbo.svg_ta_supervisorqueues.supervisorid = {0} )as sequence
										    from dbo.svg_ta_queuenames 
										    where svg_ta_queuenames.active = 1 
										    order by sequence , dbo.svg_ta_queuenames.queuename", curselitem);	
					}  // end if supervisorid

                    // The command and its reader use sqlCon. The reader stays open for the whole
                    // loop, which is why the skill lookup below opens a connection of its own
                    // rather than reusing sqlCon.
                    using ( System.Data.SqlClient.SqlCommand dbCommand = new System.Data.SqlClient.SqlCommand( lstr, sqlCon ))
                    {

                        dbCommand.CommandType             = System.Data.CommandType.Text;
                        // Columns are read by position throughout the loop, so the select lists
                        // above fix every index used below. Reordering a select list means
                        // changing those indexes too.
                        curdatareader                     = dbCommand.ExecuteReader();

                        // if there are queue names
                        if (curdatareader.Read())
                        {  // begin if reply

                            // The Read above already moved to the first row, so a do-while handles
                            // it before reading further. With no rows at all the loop body never
                            // runs, and only the trailing drop row pair is added.
                            do
                            {  // begin while rows

                                // Rows with a NULL queue id are skipped entirely, but rownum still
                                // advances at the bottom of the loop, so the IDs keep a gap where
                                // the skipped row would have been.
                                if (curdatareader.IsDBNull(0) != true)
                                {  // begin is not null then show row

                                    // Reset for every row, so a strategy read for an earlier queue
                                    // cannot carry over to a queue whose column 5 is NULL.
                                    callstrategy =  0;
                                    // Read only after the NULL check above, since GetInt32 cannot
                                    // read a NULL value.
                                    queueid      = curdatareader.GetInt32(0);

                                    activequeue = false;
                                    // Column 5 exists only in the call-route select list; the
                                    // other queries return three or four columns.
                                    if (admintype == (int)VGglobal.gencallrouteid_query)
                                    {
                                        if (curdatareader.IsDBNull(5) != true)
                                        {
                                            callstrategy = curdatareader.GetInt32(5);
                                        }
                                    }

                                    // Both rows of a pair are always built and added to their
                                    // tables. Only the display style set near the end decides
                                    // which side actually shows the queue.
                                    leftrow = new System.Web.UI.WebControls.TableRow();
                                    rightrow = new System.Web.UI.WebControls.TableRow();

                                    // Queues whose strategy equals enqueuecallstrategy3 get
                                    // draggable false, and all others get true. The same dragstart
                                    // and dragend handlers are attached in both branches; only the
                                    // draggable value differs.
                                    if (callstrategy != (int)VGglobal.enqueuecallstrategy3)
                                    {  // begin if callstrategy not no answer then add dragable attributes 

                                        leftrow.Attributes.Add("draggable", "true");
                                        leftrow.Attributes.Add("ondragstart", "dragstart_handler(event)");
                                        leftrow.Attributes.Add("ondragend", "dragend_handler(event)");

                                        rightrow.Attributes.Add("draggable", "true");
                                        rightrow.Attributes.Add("ondragstart", "dragstart_handler(event)");
                                        rightrow.Attributes.Add("ondragend", "dragend_handler(event)");
                                    }  // end if callstrategy not no answer then add dragable attributes 
                                    else
                                    {

                                        // Same attributes as the draggable branch apart from the
                                        // draggable value, on both the left and the right row.
                                        leftrow.Attributes.Add("draggable", "false");
                                        leftrow.Attributes.Add("ondragstart", "dragstart_handler(event)");
                                        leftrow.Attributes.Add("ondragend", "dragend_handler(event)");

                                        rightrow.Attributes.Add("draggable", "false");
                                        rightrow.Attributes.Add("ondragstart", "dragstart_handler(event)");
                                        rightrow.Attributes.Add("ondragend", "dragend_handler(event)");
                                    }

                                    // Cell 1 of each row holds the checkbox and all hidden per-row
                                    // variables; cell 2 holds the queue name.
                                    leftcell = new System.Web.UI.WebControls.TableCell();
                                    rightcell = new System.Web.UI.WebControls.TableCell();


                                    leftcell.CssClass = "cellinfo";
                                    rightcell.CssClass = "cellinfo , tablerightcriteria1u";


                                    // Cell IDs end with the column number: "1" here, "2" for the
                                    // name cells and "3" to "5" for the call-route dropdown cells.
                                    // For admintype 4 and rownum 7, for example, this left cell is
                                    // genltabdatacell_4_7_1.
                                    leftcell.ID = string.Format("genltabdatacell_{0}_{1}_{2}", admintype.ToString(), rownum.ToString(), "1");
                                    rightcell.ID = string.Format("genrtabdatacell_{0}_{1}_{2}", admintype.ToString(), rownum.ToString(), "1");

                                    // if call route then add div to componint to display or hide
                                    if (admintype == (int)VGglobal.gencallrouteid_query)
                                    {
                                        // In call-route mode the checkbox is wrapped in a div. It
                                        // is opened by this literal and closed by the literals
                                        // added after the checkbox, so the order of the opening
                                        // literal, the checkbox and the closing literal must be
                                        // kept.
                                        System.Web.UI.WebControls.Literal literalcheck = new System.Web.UI.WebControls.Literal();
                                        System.Web.UI.WebControls.Literal literalcheckr = new System.Web.UI.WebControls.Literal();

                                        // if queue is directly alloted to no answer then hide queue in row
                                        if (callstrategy == (int)VGglobal.enqueuecallstrategy3)
                                        {
                                            // For queues with strategy enqueuecallstrategy3 the
                                            // wrapper divs get class unseen instead of
                                            // inlineblock; their div IDs use the checkl and checkr
                                            // prefixes with the shared admintype_rownum suffix.
                                            literalcheck.Text = string.Format("<div id=\"checkl_{0}_{1}\" class=\"unseen\">", admintype.ToString(), rownum.ToString());
                                            literalcheckr.Text = string.Format("<div id=\"checkr_{0}_{1}\" class=\"unseen\">", admintype.ToString(), rownum.ToString());
                                        }
                                        else
                                        {
                                            // Every other strategy, including 0 when column 5 was
                                            // NULL, gets the inlineblock class.
                                            literalcheck.Text = string.Format("<div id=\"checkl_{0}_{1}\" class=\"inlineblock\">", admintype.ToString(), rownum.ToString());
                                            literalcheckr.Text = string.Format("<div id=\"checkr_{0}_{1}\" class=\"inlineblock\">", admintype.ToString(), rownum.ToString());
                                        }

                                        leftcell.Controls.Add(literalcheck);
                                        rightcell.Controls.Add(literalcheckr);



                                    }
                                    // add checkbox to cell
                                    System.Web.UI.WebControls.CheckBox checkboxhist, checkboxcurrent;

                                    // The two checkboxes are separate controls: checkboxhist goes
                                    // into the left cell and checkboxcurrent into the right cell.
                                    checkboxhist = new System.Web.UI.WebControls.CheckBox();
                                    checkboxcurrent = new System.Web.UI.WebControls.CheckBox();


                                    // The checkbox IDs carry the same admintype_rownum suffix as
                                    // the row and cell IDs, so the left and right controls of one
                                    // queue can be paired by that suffix.
                                    checkboxhist.ID = string.Format("genltabdatacheck_{0}_{1}", admintype.ToString(), rownum.ToString());
                                    checkboxcurrent.ID = string.Format("genrtabdatacheck_{0}_{1}", admintype.ToString(), rownum.ToString());

                                    // This left width plus the left name cell width set later add
                                    // up to 100 percent. The right cells get their sizing from CSS
                                    // classes instead.
                                    leftcell.Width = new System.Web.UI.WebControls.Unit(5.370843989769821d, System.Web.UI.WebControls.UnitType.Percentage);


                                    leftcell.Controls.Add(checkboxhist);
                                    rightcell.Controls.Add(checkboxcurrent);

                                    // Closes the divs opened above. It runs under the same
                                    // call-route condition, so an opening literal is never left
                                    // without its closing one.
                                    if (admintype == (int)VGglobal.gencallrouteid_query)
                                    {
                                        // close div

                                        System.Web.UI.WebControls.Literal literalcheck = new System.Web.UI.WebControls.Literal();
                                        literalcheck.Text = string.Format("</div>");

                                        leftcell.Controls.Add(literalcheck);

                                        System.Web.UI.WebControls.Literal literalcheckr = new System.Web.UI.WebControls.Literal();
                                        literalcheckr.Text = string.Format("</div>");

                                        rightcell.Controls.Add(literalcheckr);
                                    }

                                    // add label with invisible variables in cell

                                    label = new System.Web.UI.WebControls.Label();
                                    // Hidden variable labels are styled display none, so they are
                                    // in the markup but not shown. With EnableViewState false they
                                    // are rebuilt on every fill rather than carried in view state.
                                    // The search labels on both sides start at "1".
                                    label.ID = string.Format("genltabdatavarsearch_{0}_{1}", admintype.ToString(), rownum.ToString());
                                    label.Style.Add("display", "none");
                                    label.Text = "1";
                                    label.EnableViewState = false;
                                    leftcell.Controls.Add(label);

                                    label = new System.Web.UI.WebControls.Label();
                                    label.ID = string.Format("genrtabdatavarsearch_{0}_{1}", admintype.ToString(), rownum.ToString());
                                    label.Style.Add("display", "none");
                                    label.Text = "1";
                                    label.EnableViewState = false;
                                    rightcell.Controls.Add(label);



                                    // A group label is created only for the left side; the right
                                    // cell never gets a genrtabdatavargroup label.
                                    label = new System.Web.UI.WebControls.Label();
                                    label.ID = string.Format("genltabdatavargroup_{0}_{1}", admintype.ToString(), rownum.ToString());
                                    label.Style.Add("display", "none");
                                    label.Text = "1";
                                    label.EnableViewState = false;

                                   
                                    leftcell.Controls.Add(label);

                                    label = new System.Web.UI.WebControls.Label();
                                    // The queue id is written into four labels, id1 and id2 on
                                    // each side, all holding the same value from column 0.
                                    label.ID = string.Format("genltabdatavarid1_{0}_{1}", admintype.ToString(), rownum.ToString());
                                    label.Style.Add("display", "none");
                                    label.Text = System.Convert.ToString(queueid);
                                    label.EnableViewState = false;

                                    leftcell.Controls.Add(label);

                                    label = new System.Web.UI.WebControls.Label();
                                    label.ID = string.Format("genltabdatavarid2_{0}_{1}", admintype.ToString(), rownum.ToString());
                                    label.Style.Add("display", "none");
                                    label.Text = System.Convert.ToString(queueid);
                                    label.EnableViewState = false;

                                    leftcell.Controls.Add(label);

                                    label = new System.Web.UI.WebControls.Label();
                                    label.ID = string.Format("genrtabdatavarid1_{0}_{1}", admintype.ToString(), rownum.ToString());
                                    label.Style.Add("display", "none");
                                    label.Text = System.Convert.ToString(queueid);
                                    label.EnableViewState = false;

                                    rightcell.Controls.Add(label);

                                    label = new System.Web.UI.WebControls.Label();
                                    label.ID = string.Format("genrtabdatavarid2_{0}_{1}", admintype.ToString(), rownum.ToString());
                                    label.Style.Add("display", "none");
                                    label.Text = System.Convert.ToString(queueid);
                                    label.EnableViewState = false;

                                    rightcell.Controls.Add(label);


                                    // The active, visible and new flag labels are created here but
                                    // filled only after the call-route block, once column 2
                                    // decides membership. Unlike most other hidden labels, they
                                    // leave view state enabled.
                                    System.Web.UI.WebControls.Label labelltabactive;
                                    System.Web.UI.WebControls.Label labelrtabactive;
                                    labelltabactive = new System.Web.UI.WebControls.Label();
                                    // These flags share the admintype_rownum suffix with the row,
                                    // so the left and right copies of each flag belong to the same
                                    // queue.
                                    labelltabactive.ID = string.Format("genltabdatavaractive_{0}_{1}", admintype.ToString(), rownum.ToString());
                                    labelltabactive.Style.Add("display", "none");

                                    labelrtabactive = new System.Web.UI.WebControls.Label();
                                    labelrtabactive.ID = string.Format("genrtabdatavaractive_{0}_{1}", admintype.ToString(), rownum.ToString());
                                    labelrtabactive.Style.Add("display", "none");

                                    System.Web.UI.WebControls.Label labelltabvisible, labelrtabvisible;
                                    labelltabvisible = new System.Web.UI.WebControls.Label();
                                    // The visible flags are filled with the same values as the
                                    // active flags in both membership branches below.
                                    labelltabvisible.ID = string.Format("genltabdatavarvisible_{0}_{1}", admintype.ToString(), rownum.ToString());
                                    labelltabvisible.Style.Add("display", "none");

                                    labelrtabvisible = new System.Web.UI.WebControls.Label();
                                    labelrtabvisible.ID = string.Format("genrtabdatavarvisible_{0}_{1}", admintype.ToString(), rownum.ToString());
                                    labelrtabvisible.Style.Add("display", "none");

                                    System.Web.UI.WebControls.Label labelltabnew, labelrtabnew;
                                    labelltabnew = new System.Web.UI.WebControls.Label();
                                    // The new flags hold the opposite values of the active flags
                                    // on the same side.
                                    labelltabnew.ID = string.Format("genltabdatavarnew_{0}_{1}", admintype.ToString(), rownum.ToString());
                                    labelltabnew.Style.Add("display", "none");

                                    labelrtabnew = new System.Web.UI.WebControls.Label();
                                    labelrtabnew.ID = string.Format("genrtabdatavarnew_{0}_{1}", admintype.ToString(), rownum.ToString());
                                    labelrtabnew.Style.Add("display", "none");

                                    // Cells are added to their rows before they are finished.
                                    // Controls added to them afterwards, the call-route labels and
                                    // the flag labels, still end up in the rendered cells because
                                    // the same cell objects are used.
                                    leftrow.Cells.Add(leftcell);
                                    rightrow.Cells.Add(rightcell);

                                    // if callrouteque, then add hidden variables could be used to set priority etc. on the queues
                                    if (admintype == (int)VGglobal.gencallrouteid_query)
                                    {

                                        // Call-route only: the queue's strategy is copied into a
                                        // hidden label on each side. It reads "0" when column 5
                                        // was NULL.
                                        System.Web.UI.WebControls.Label labelltabcallstrat, labelrtabcallstrat;
                                        labelltabcallstrat = new System.Web.UI.WebControls.Label();
                                        labelltabcallstrat.ID = string.Format("genltabdatavarcallstrat_{0}_{1}", admintype.ToString(), rownum.ToString());
                                        labelltabcallstrat.Style.Add("display", "none");
                                        // Converted from the per-row callstrategy, which was reset
                                        // to 0 at the top of the row, so the label never shows a
                                        // previous queue's value.
                                        labelltabcallstrat.Text = System.Convert.ToString(callstrategy);

                                        labelrtabcallstrat = new System.Web.UI.WebControls.Label();
                                        labelrtabcallstrat.ID = string.Format("genrtabdatavarcallstrat_{0}_{1}", admintype.ToString(), rownum.ToString());
                                        labelrtabcallstrat.Style.Add("display", "none");
                                        labelrtabcallstrat.Text = System.Convert.ToString(callstrategy);

                                        leftcell.Controls.Add(labelltabcallstrat);
                                        rightcell.Controls.Add(labelrtabcallstrat);


                                        // added for skilllevels
                                        //               try to read local queueskills
                                        // Possible inneffective because quequeskills are in quequenames
                                        // ballancing is not possible as this function is used by other sections also
                                        // keep as is
                                        int localqueueskillcount = 0;
                                        // Reset per row and only changed for queues with strategy
                                        // enqueuecallstrategy3. For every other queue the count
                                        // stays 0 and the text stays empty, so the count label
                                        // below reads "0_".
                                        int localqueueskillid = 0;
                                        string localqueueskilltext = string.Empty;
                                        // The skill list is loaded only for queues whose strategy
                                        // equals enqueuecallstrategy3, with one extra query per
                                        // such queue.
                                        if (callstrategy == (int)VGglobal.enqueuecallstrategy3)
                                        {

                                            // A second connection is required because the outer
                                            // reader is still open on sqlCon. It is opened and
                                            // disposed once per qualifying queue.
                                            using (System.Data.SqlClient.SqlConnection sqlCon2 = new System.Data.SqlClient.SqlConnection(curconnstring))
                                            {

                                                sqlCon2.Open();

                                                // Skills are read in sequence order, so the position
                                                // recorded beside each skill id follows that order
                                                // and starts at 0.
                                                lstr = string.Format(@"select [skillid], [sequence] from [dbo].[svg_ta_queueskills] where [queuenameid] = {0} order by [sequence]", queueid);

                                                using (System.Data.SqlClient.SqlCommand dbCommand2 = new System.Data.SqlClient.SqlCommand(lstr, sqlCon2))
                                                {
                                                    dbCommand2.CommandType = System.Data.CommandType.Text;
                                                    System.Data.SqlClient.SqlDataReader curlocalqueuedatareader;
                                                    curlocalqueuedatareader = dbCommand2.ExecuteReader();

                                                    // if there are queue skills
                                                    if (curlocalqueuedatareader.Read())
                                                    {  // begin if reply


                                                        // add skillid with sequence count to text
                                                        do
                                                        {
                                                            // Reset before each read; a NULL skill id is
                                                            // recorded as 0 rather than skipped, so it still
                                                            // takes a position in the count.
                                                            localqueueskillid = 0;
                                                            if (curlocalqueuedatareader.IsDBNull(0) != true)
                                                            {
                                                                localqueueskillid = curlocalqueuedatareader.GetInt32(0);
                                                            }
                                                            // localskillcnt_skillid
                                                            localqueueskilltext += string.Format("{0}_{1}_", localqueueskillid, localqueueskillcount);
                                                            // Each row appends "skillid_position_". For skill
                                                            // ids 12 and then 40, the text becomes "12_0_40_1_"
                                                            // and the count ends at 2.
                                                            localqueueskillcount += 1;


                                                        } while (curlocalqueuedatareader.Read());
                                                    }  // end if reply

                                                    // The skill reader is closed explicitly before its
                                                    // command and connection are disposed by the using
                                                    // blocks.
                                                    curlocalqueuedatareader.Close();
                                                }
                                            }

                                        }

                                        // The skill count label goes into the left cell only; the
                                        // right cell gets the skill level label instead.
                                        System.Web.UI.WebControls.Label labelltabskillcnt;
                                        labelltabskillcnt = new System.Web.UI.WebControls.Label();
                                        labelltabskillcnt.ID = string.Format("genltabdatavarlabskillcnt_{0}_{1}", admintype.ToString(), rownum.ToString());
                                        labelltabskillcnt.Style.Add("display", "none");
                                        // The final format is the count, an underscore, then the
                                        // pairs. Continuing the example gives "2_12_0_40_1_"; a
                                        // queue without skills gives "0_".
                                        labelltabskillcnt.Text = string.Format("{0}_{1}", localqueueskillcount, localqueueskilltext);

                                        System.Web.UI.WebControls.Label labelrtabskilllevel;
                                        labelrtabskilllevel = new System.Web.UI.WebControls.Label();
                                        labelrtabskilllevel.ID = string.Format("genrtabdatavarlabskilllevel_{0}_{1}", admintype.ToString(), rownum.ToString());
                                        labelrtabskilllevel.Style.Add("display", "none");
                                        // Skill level comes from column 6. "-1" stands for a NULL
                                        // value, which is the case when the user has no membership
                                        // row for this queue.
                                        if (curdatareader.IsDBNull(6) == true)
                                        {
                                            labelrtabskilllevel.Text = "-1";
                                        }
                                        else
                                        {
                                            // Formatted as a plain integer string, for example
                                            // "3".
                                            labelrtabskilllevel.Text = string.Format("{0}", curdatareader.GetInt32(6));
                                        }

                                        leftcell.Controls.Add(labelltabskillcnt);
                                        rightcell.Controls.Add(labelrtabskilllevel);

                                    }

                                    // if not a member, then add gone
                                    if (curdatareader.IsDBNull(2) == true)
                                    {
                                        // Unlinked queue: on the left, active and visible read "1"
                                        // and new reads "0"; the right side holds the opposite
                                        // values. This matches the left row being the one left
                                        // visible later.
                                        activequeue = false;
                                        labelltabactive.Text = "1";
                                        labelrtabactive.Text = "0";
                                        labelltabvisible.Text = "1";
                                        labelrtabvisible.Text = "0";
                                        labelltabnew.Text = "0";
                                        labelrtabnew.Text = "1";
                                    }
                                    else
                                    {
                                        // Linked queue: every flag is swapped, so the right side
                                        // reads active 1, visible 1 and new 0, matching the
                                        // visible right row.
                                        activequeue = true;
                                        labelltabactive.Text = "0";
                                        labelrtabactive.Text = "1";
                                        labelltabvisible.Text = "0";
                                        labelrtabvisible.Text = "1";
                                        labelltabnew.Text = "1";
                                        labelrtabnew.Text = "0";
                                    }
                                    // labelltabactive
                                    leftcell.Controls.Add(labelltabactive);

                                    rightcell.Controls.Add(labelrtabactive);

                                    // labelltabvisible
                                    leftcell.Controls.Add(labelltabvisible);
                                    rightcell.Controls.Add(labelrtabvisible);

                                    //  labelltabnew
                                    leftcell.Controls.Add(labelltabnew);
                                    rightcell.Controls.Add(labelrtabnew);

                                    // A right-side update flag starts at "0" for every queue. Like
                                    // the flag labels, it leaves view state enabled.
                                    label = new System.Web.UI.WebControls.Label();
                                    label.ID = string.Format("genrtabdatavarupdate_{0}_{1}", admintype.ToString(), rownum.ToString());
                                    label.Style.Add("display", "none");
                                    label.Text = "0";

                                    rightcell.Controls.Add(label);

                                    // add queuename to second table cell

                                    System.Web.UI.WebControls.TableCell cell2tab, cell2rtab;
                                    // The second cells carry the queue name on both sides, with
                                    // IDs ending in "2".
                                    cell2tab = new System.Web.UI.WebControls.TableCell();
                                    cell2rtab = new System.Web.UI.WebControls.TableCell();

                                    cell2tab.ID = string.Format("genltabdatacell_{0}_{1}_{2}", admintype.ToString(), rownum.ToString(), "2");
                                    cell2rtab.ID = string.Format("genrtabdatacell_{0}_{1}_{2}", admintype.ToString(), rownum.ToString(), "2");

                                    // The name is HTML-encoded, so markup characters in a queue
                                    // name are shown as text rather than rendered.
                                    if (curdatareader.IsDBNull(1) != true)
                                    {
                                        cell2tab.Text = System.Web.HttpUtility.HtmlEncode(curdatareader.GetString(1));
                                        cell2rtab.Text = System.Web.HttpUtility.HtmlEncode(curdatareader.GetString(1));
                                    }
                                    else
                                    {
                                        // A NULL queue name is shown as the fixed text "Unknown"
                                        // on both sides.
                                        cell2tab.Text = "Unknown";
                                        cell2rtab.Text = "Unknown";
                                    }

                                    // width hérover skulle sikkert ha kunna göras i class i css .. 
                                    cell2tab.Width = new System.Web.UI.WebControls.Unit(94.62915601023018d, System.Web.UI.WebControls.UnitType.Percentage);
                                    // The 94.63 percent width complements the 5.37 percent of the
                                    // left checkbox cell, so together they fill the whole row
                                    // width.
                                    leftrow.Cells.Add(cell2tab);

                                    cell2rtab.CssClass = "tablerightcriteria2u";
                                    rightrow.Cells.Add(cell2rtab);


                                    // if call route then add select boxes
                                    // altså callstrategi, taletid, tilldelningstimmaxåtertillös

                                    if (admintype == (int)VGglobal.gencallrouteid_query)
                                    {
                                        // In call-route mode the right row gets three more cells,
                                        // numbered 3 to 5. They hold dropdowns filled from the
                                        // membership mode (column 3) and priority (column 4). The
                                        // left row gets no matching cells.
                                        System.Web.UI.WebControls.TableCell cell3rtab = new System.Web.UI.WebControls.TableCell();
                                        cell3rtab.ID = string.Format("genrtabdatacell_{0}_{1}_{2}", admintype.ToString(), rownum.ToString(), "3");
                                        cell3rtab.CssClass = "tablerightcriteria3u";

                                        // Call-time dropdown in cell 3. Its ID reuses the cell
                                        // number as the last part, for example
                                        // genrtabdatadrop_4_7_3.
                                        System.Web.UI.WebControls.DropDownList calltimedrop = new System.Web.UI.WebControls.DropDownList();
                                        calltimedrop.ID = string.Format("genrtabdatadrop_{0}_{1}_{2}", admintype.ToString(), rownum.ToString(), "3");
                                        // Each dropdown's onchange calls dropchange with
                                        // admintype, rownum, the cell number and 1 as literal
                                        // arguments, for example dropchange(4,7,3,1).
                                        calltimedrop.Attributes.Add("onchange", string.Format("return dropchange({0},{1},{2},1)", admintype.ToString(), rownum.ToString(), "3"));

                                        // The first item has value "0" and text from
                                        // get_tekst(314). The loop then adds values 2 to 10, so no
                                        // item has value 1.
                                        System.Web.UI.WebControls.ListItem calltimedrop_listitem = new System.Web.UI.WebControls.ListItem();
                                        calltimedrop_listitem.Text = get_tekst(314); // -
                                        calltimedrop_listitem.Value = "0";
                                        calltimedrop.Items.Add(calltimedrop_listitem);

                                        // Nine items, with values 2 to 10 inclusive. Each text is
                                        // get_tekst(315), the number between spaces, then
                                        // get_tekst(316).
                                        for (int i = 2; i <= 10; i++)
                                        {
                                            System.Web.UI.WebControls.ListItem listitem = new System.Web.UI.WebControls.ListItem();
                                            listitem.Text = get_tekst(315) + string.Format(" {0} ", i) + get_tekst(316); // Ruff gang
                                            listitem.Value = System.Convert.ToString(i);
                                            calltimedrop.Items.Add(listitem);

                                        }
                                        // Separate skill and taletid
                                        if (curdatareader.IsDBNull(3) != true)
                                        {
                                            // Only the last two digits of mode are used, halved by
                                            // integer division, and a result of 1 maps to "0". For
                                            // example, mode 308 gives 8 / 2 = 4 and selects "4",
                                            // while mode 203 gives 3 / 2 = 1 and selects "0".
                                            // Results of 0 and 2 to 10 match an item. With a NULL
                                            // mode the first item stays selected.
                                            calltimedrop.SelectedValue = (((curdatareader.GetInt32(3) % 100) / 2) == 1) ? "0" : System.Convert.ToString(((curdatareader.GetInt32(3) % 100) / 2));
                                        }

                                        System.Web.UI.WebControls.TableCell cell4rtab = new System.Web.UI.WebControls.TableCell();
                                        cell4rtab.ID = string.Format("genrtabdatacell_{0}_{1}_{2}", admintype.ToString(), rownum.ToString(), "4");
                                        cell4rtab.CssClass = "tablerightcriteria4u";

                                        // Jump-time dropdown in cell 4. Its items are added with
                                        // values 1 to 6 first and value 0 last, so item index and
                                        // value differ: index 6 holds value "0".
                                        System.Web.UI.WebControls.DropDownList jumptimedrop = new System.Web.UI.WebControls.DropDownList();
                                        jumptimedrop.ID = string.Format("genrtabdatadrop_{0}_{1}_{2}", admintype.ToString(), rownum.ToString(), "4");
                                        jumptimedrop.Attributes.Add("onchange", string.Format("return dropchange({0},{1},{2},1)", admintype.ToString(), rownum.ToString(), "4"));

                                        // Index 0, value "1", text from get_tekst(318). The
                                        // following items combine get_tekst(319), a number of
                                        // seconds and get_tekst(321).
                                        System.Web.UI.WebControls.ListItem jumptimedrop_listitem_1 = new System.Web.UI.WebControls.ListItem();

                                        jumptimedrop_listitem_1.Text = get_tekst(318); // Alltid
                                        jumptimedrop_listitem_1.Value = "1";
                                        jumptimedrop.Items.Add(jumptimedrop_listitem_1);


                                        System.Web.UI.WebControls.ListItem jumptimedrop_listitem_2 = new System.Web.UI.WebControls.ListItem();

                                        jumptimedrop_listitem_2.Text = get_tekst(319) + " 6 " + get_tekst(321); // Efter 6 sekunder
                                        jumptimedrop_listitem_2.Value = "2";
                                        jumptimedrop.Items.Add(jumptimedrop_listitem_2);

                                        System.Web.UI.WebControls.ListItem jumptimedrop_listitem_3 = new System.Web.UI.WebControls.ListItem();

                                        jumptimedrop_listitem_3.Text = get_tekst(319) + " 30 " + get_tekst(321); // Efter 30 sekunder
                                        jumptimedrop_listitem_3.Value = "3";
                                        jumptimedrop.Items.Add(jumptimedrop_listitem_3);
                                        System.Web.UI.WebControls.ListItem jumptimedrop_listitem_4 = new System.Web.UI.WebControls.ListItem();

                                        jumptimedrop_listitem_4.Text = get_tekst(319) + " 60 " + get_tekst(321); // Efter 60 sekunder
                                        jumptimedrop_listitem_4.Value = "4";
                                        jumptimedrop.Items.Add(jumptimedrop_listitem_4);
                                        System.Web.UI.WebControls.ListItem jumptimedrop_listitem_5 = new System.Web.UI.WebControls.ListItem();

                                        jumptimedrop_listitem_5.Text = get_tekst(319) + " 120 " + get_tekst(321); // Efter 120 sekunder
                                        jumptimedrop_listitem_5.Value = "5";
                                        jumptimedrop.Items.Add(jumptimedrop_listitem_5);
                                        System.Web.UI.WebControls.ListItem jumptimedrop_listitem_6 = new System.Web.UI.WebControls.ListItem();

                                        jumptimedrop_listitem_6.Text = get_tekst(319) + " 180 " + get_tekst(321); // Efter 180 sekunder
                                        jumptimedrop_listitem_6.Value = "6";
                                        jumptimedrop.Items.Add(jumptimedrop_listitem_6);

                                        System.Web.UI.WebControls.ListItem jumptimedrop_listitem_0 = new System.Web.UI.WebControls.ListItem();
                                        jumptimedrop_listitem_0.Text = get_tekst(314); // -
                                        jumptimedrop_listitem_0.Value = "0";
                                        jumptimedrop.Items.Add(jumptimedrop_listitem_0);

                                        // Separate skill and taletid
                                        if (curdatareader.IsDBNull(3) != true)
                                        {
                                            // The hundreds part of mode chooses the item. For
                                            // example, mode 308 gives 3, which is matched against
                                            // the VGglobal jump-time constants. A quotient
                                            // matching no case leaves the first item selected.
                                            switch ((curdatareader.GetInt32(3) / 100))
                                            {
                                                // Two constants share one item, the last one (index
                                                // 6, value "0").
                                                case ((int)VGglobal.genjumptime_none): // 0
                                                case ((int)VGglobal.genjumptime_backtoqueue): //7
                                                    jumptimedrop.SelectedIndex = 6;
                                                    break;
                                                case ((int)VGglobal.genjumptime_always): //1
                                                    jumptimedrop.SelectedIndex = 0;
                                                    break;
                                                case ((int)VGglobal.genjumptime_6sec): //2
                                                    jumptimedrop.SelectedIndex = 1;
                                                    break;
                                                case ((int)VGglobal.genjumptime_30sec): //3
                                                    jumptimedrop.SelectedIndex = 2;
                                                    break;
                                                case ((int)VGglobal.genjumptime_60sec): //4
                                                    jumptimedrop.SelectedIndex = 3;
                                                    break;
                                                case ((int)VGglobal.genjumptime_120sec): //5
                                                    jumptimedrop.SelectedIndex = 4;
                                                    break;
                                                case ((int)VGglobal.genjumptime_180sec): //6
                                                    jumptimedrop.SelectedIndex = 5;
                                                    break;
                                            }

                                        }
                                        //Default Endless ruffgang
                                        else
                                        {
                                            // With a NULL mode, meaning no membership row, the
                                            // first item (value "1") is selected explicitly.
                                            jumptimedrop.SelectedIndex = 0;
                                        }

                                        // Cell 5 holds the call-back dropdown, whose items are
                                        // added in the value order 5, 3, 7, 0.
                                        System.Web.UI.WebControls.TableCell cell5rtab = new System.Web.UI.WebControls.TableCell();
                                        cell5rtab.ID = string.Format("genrtabdatacell_{0}_{1}_{2}", admintype.ToString(), rownum.ToString(), "5");
                                        cell5rtab.CssClass = "tablerightcriteria5u";
                                        System.Web.UI.WebControls.DropDownList backcalldrop = new System.Web.UI.WebControls.DropDownList();
                                        backcalldrop.ID = string.Format("genrtabdatadrop_{0}_{1}_{2}", admintype.ToString(), rownum.ToString(), "5");




                                        // Passes cell number 5, so dropchange gets the same
                                        // argument pattern as the other two dropdowns of the row.
                                        backcalldrop.Attributes.Add("onchange", string.Format("return dropchange({0},{1},{2},1)", admintype.ToString(), rownum.ToString(), "5"));

                                        System.Web.UI.WebControls.ListItem backcalldrop_listitem_5 = new System.Web.UI.WebControls.ListItem();

                                        backcalldrop_listitem_5.Text = get_tekst(310); // Tillbakaringning tillåten
                                        backcalldrop_listitem_5.Value = "5";
                                        backcalldrop.Items.Add(backcalldrop_listitem_5);

                                        System.Web.UI.WebControls.ListItem backcalldrop_listitem_3 = new System.Web.UI.WebControls.ListItem();

                                        backcalldrop_listitem_3.Text = get_tekst(311); // Ställ mig på käll först på grund av automatisk tillbakaringning
                                        backcalldrop_listitem_3.Value = "3";
                                        backcalldrop.Items.Add(backcalldrop_listitem_3);

                                        System.Web.UI.WebControls.ListItem backcalldrop_listitem_7 = new System.Web.UI.WebControls.ListItem();

                                        backcalldrop_listitem_7.Text = get_tekst(312); // Ställ mig på call back först på grund av automatisk tillbakaringning
                                        backcalldrop_listitem_7.Value = "7";
                                        backcalldrop.Items.Add(backcalldrop_listitem_7);

                                        System.Web.UI.WebControls.ListItem backcalldrop_listitem_0 = new System.Web.UI.WebControls.ListItem();

                                        backcalldrop_listitem_0.Text = get_tekst(313); // Ingen återtillbakacallback
                                        backcalldrop_listitem_0.Value = "0";
                                        backcalldrop.Items.Add(backcalldrop_listitem_0);
                                        // Priority (column 4) picks the item by range, not by
                                        // exact value: 5 selects index 0, 1 to 4 index 1, above 5
                                        // index 2, and 0 index 3. For example, priority 2 selects
                                        // the item with value "3" and priority 9 the item with
                                        // value "7". A negative priority matches no branch and
                                        // leaves the first item selected.
                                        if (curdatareader.IsDBNull(4) != true)
                                        {
                                            int backcallactionint = curdatareader.GetInt32(4);

                                            if (backcallactionint == 5)
                                            {
                                                backcalldrop.SelectedIndex = 0;
                                            }

                                            if ((backcallactionint > 0) && (backcallactionint < 5))
                                            {
                                                backcalldrop.SelectedIndex = 1;
                                            }
                                            if (backcallactionint > 5)
                                            {
                                                backcalldrop.SelectedIndex = 2;
                                            }
                                            if (backcallactionint == 0)
                                            {
                                                backcalldrop.SelectedIndex = 3;
                                            }
                                            // A priority of 0, or a strategy equal to
                                            // enqueuecallstrategy3, disables the call-time and
                                            // jump-time dropdowns. This check runs only when
                                            // column 4 is non-NULL, so queues the user is not a
                                            // member of keep both dropdowns at their default
                                            // enabled state.
                                            if ((backcallactionint == 0) || (callstrategy == (int)VGglobal.enqueuecallstrategy3))
                                            {
                                                // disable other var
                                                calltimedrop.Enabled = false;
                                                jumptimedrop.Enabled = false;
                                            }
                                            else
                                            {
                                                // enable other var
                                                calltimedrop.Enabled = true;
                                                jumptimedrop.Enabled = true;
                                            }

                                        }

                                        // The dropdown cells are appended after the name cell. A
                                        // call-route right row thus has five cells, while the left
                                        // row has two.
                                        cell3rtab.Controls.Add(calltimedrop);
                                        rightrow.Cells.Add(cell3rtab);

                                        cell4rtab.Controls.Add(jumptimedrop);
                                        rightrow.Cells.Add(cell4rtab);

                                        cell5rtab.Controls.Add(backcalldrop);
                                        rightrow.Cells.Add(cell5rtab);



                                    }  // kompletera callstrategi og taletid



                                    // add rows to tableleft, tableright

                                    leftrow.ID = string.Format("genltabdatarow_{0}_{1}", admintype.ToString(), rownum.ToString());
                                    // Row IDs are set last, with the same admintype_rownum suffix
                                    // as every control inside the row.
                                    rightrow.ID = string.Format("genrtabdatarow_{0}_{1}", admintype.ToString(), rownum.ToString());

                                    // Exactly one row of each pair is hidden: unlinked queues show
                                    // on the left and linked queues on the right.
                                    if (activequeue == false)
                                    {
                                        rightrow.Style.Add("display", "none");
                                    }
                                    else
                                    {
                                        leftrow.Style.Add("display", "none");
                                    }

                                    // Rows are appended in reader order, so both tables keep the
                                    // query's ordering and the same row positions, with hidden
                                    // rows in between.
                                    curtableft.Rows.Add(leftrow);
                                    curtabright.Rows.Add(rightrow);

                                }  // end is not null then show row

                                // Advances for every reader row, including skipped NULL-id rows,
                                // so the IDs follow the reader position rather than the count of
                                // added rows.
                                rownum += 1;

                            } while (curdatareader.Read());  // end while rows
                        }  // end if reply

                        // Closed once the loop ends; the command and connection are then disposed
                        // by their using blocks.
                        curdatareader.Close();
                    }


				}  // end

				// add row 

				// new cell to row

				leftrow               = new System.Web.UI.WebControls.TableRow();
				// The trailing row pair uses the rownum left after the loop, which is one past the
				// last reader row, or 1 when the query returned no rows.
				leftrow.ID            = string.Format("genltabdatarow_{0}_{1}", admintype.ToString(), rownum.ToString());
				curtableft.Rows.Add(leftrow);


				rightrow        = new System.Web.UI.WebControls.TableRow();
				rightrow.ID     = string.Format("genrtabdatarow_{0}_{1}", admintype.ToString(), rownum.ToString());
				// The right trailing row gets class Dragizone. Its cell holds a label with text
				// from get_tekst(494), shown centred and in italics.
				rightrow.CssClass = "Dragizone";

				leftcell        = new System.Web.UI.WebControls.TableCell();
				rightcell       = new System.Web.UI.WebControls.TableCell();

				leftcell.CssClass = "cellinfo";
				rightcell.CssClass  = "cellinfo";

				leftcell.ID     = string.Format("genltabdatacell_{0}_{1}_{2}", admintype.ToString(), rownum.ToString(), "1");
				rightcell.ID    = string.Format("genrtabdatacell_{0}_{1}_{2}", admintype.ToString(), rownum.ToString(), "1");

				// In call-route mode the trailing cells span 5 columns, matching the five cells of
				// a call-route right row; other modes have two cells per row, so they span 2.
				if (admintype == (int)VGglobal.gencallrouteid_query)
				{  // begin add full width call route cell ..

					leftcell.ColumnSpan  = 5;
					rightcell.ColumnSpan  = 5;
				}  // end add full width call route cell ..
				else  // everyone else full width only 2 cols
				{

					leftcell.ColumnSpan  = 2;
					rightcell.ColumnSpan  = 2;
				}

				// add label with paste here message

				label = new System.Web.UI.WebControls.Label();

				// Its ID uses the genrtabpasterow prefix with the same admintype_rownum suffix as
				// the trailing row.
				label.ID = string.Format("genrtabpasterow_{0}_{1}", admintype.ToString(), rownum.ToString());
				label.Text = get_tekst(494);
				label.Style.Add("font-style", "italic");
				rightcell.Controls.Add(label);
				rightcell.Style.Add("text-align", "center");

				
				leftrow.Cells.Add(leftcell);
				rightrow.Cells.Add(rightcell);

				// Both trailing rows start hidden, so the drop area only appears once its display
				// style is changed.
				leftrow.Style.Add("display", "none");
				rightrow.Cells.Add(rightcell);

				rightrow.Style.Add("display", "none");
				// add to curtable
				curtableft.Rows.Add(leftrow);
				curtabright.Rows.Add(rightrow);
			}  // end try	

			catch( System.Exception caughtterr )
			{  // begin catch 

		        // Every exception from the connection, the queries or the control building ends
		        // here. Only its message is logged, to the "admin" log at level errorexit, and
		        // nothing is rethrown. Rows added before the failure stay in both tables.
		        string logstring = string.Format("Error in fill_doublepanel_with_queues   error {0}", caughtterr.Message);
				VGglobal.global_log_to_file("admin",logstring, (int)VGglobal.logserver.errorexit, 0);
		 
			}  // end catch 		
	
		} // end fill_doublepanel_with_queues private void fill_doublepanel_with_queues


	}  // end class adminvg
 
