/*
 * Builds the PDF statistics reports for one scheduled report and collects their paths. create_pdfs
 * fetches several numbered data sets through create_data: a type 1 list, then types 2 to 6. It
 * writes one combined PDF and one PDF per queue row with a non-"0" statqueuestring1, and joins the
 * saved file names with ";" in the ref attachments string. Each table goes through
 * create_proptable_page, which checks the remaining page height and splits the rows across new A4
 * pages, each with its own header. create_proptable then draws one PdfGrid slice and moves the
 * shared y cursor below it.
 */
using System;
using Spire.Pdf;
using Spire.Pdf.Grid;
using Spire.Pdf.Graphics;

using System.Collections.Generic;

using System.Drawing;
using System.Security.Policy;

namespace EvvaNia
{
    public partial class Service1
    {

        /// <summary>
        /// Writes the combined report when the type 1 list qualifies, then one report per queue
        /// row. Any exception is logged and ends the method. Files already saved stay listed in
        /// attachments, and a document still open at that moment is not saved.
        /// </summary>
        private void create_pdfs(REPORTSTRUCT schedstr, DateTime startdatetime_report, DateTime enddatetime_report, ref string attachments, string database, string connectionstring, bool schedulemode)
        {
            string filename = string.Empty;
            int queues = 0;
            int calcend_fase3 = 0;
            // These two values are passed as startrow/endrow and get clamped later. Startrow 0
            // fails the "> 1" test, so drawing starts at row 1. Endrow 4096 is not below Count for
            // shorter lists, so it becomes Count - 1. The effect is every row except row 0.
            int calcmax_fase3 = 4096;
            

            filename = string.Empty;
            // Cleared first so the result lists only files produced by this call.
            attachments = string.Empty;

            try
            {
                string bedrijfslogo = string.Empty;
                float zoom_bedrijfslogo = 1;
                float y_bedrijfslogo = .2f;
                // When the logo lookup fails, no PDF is made and attachments stays empty.
                if (get_bedrijfslogo(database, ref bedrijfslogo, ref zoom_bedrijfslogo, ref y_bedrijfslogo) == false)
                    return;

                // get_bedrijfslogo fills the logo string and may change the zoom and y offset,
                // whose defaults are 1 and 0.2. All three go to every header.
                global_log_to_file(string.Format("get_bedrijfslogo returned {0}", bedrijfslogo), 11, 4);

                PdfDocument doc;
                PdfPageBase page;
                PdfMargins margin;
                PdfUnitConvertor unitCvtr;


                float y, html_y, y_row0;
                unitCvtr = new PdfUnitConvertor();
                margin = new PdfMargins();
                // Each margin is 1 cm converted to PDF points, about 28.35 pt at 72 points per
                // inch.
                margin.Top = unitCvtr.ConvertUnits((float)(1.0), PdfGraphicsUnit.Centimeter, PdfGraphicsUnit.Point);
                margin.Bottom = margin.Top;
                margin.Left = unitCvtr.ConvertUnits((float)(1.0), PdfGraphicsUnit.Centimeter, PdfGraphicsUnit.Point);
                margin.Right = unitCvtr.ConvertUnits((float)(1.0), PdfGraphicsUnit.Centimeter, PdfGraphicsUnit.Point);
                y = (float)0;
                html_y = (float)0;
                y_row0 = (float)0;

                List<STATQUEUE> livi = new List<STATQUEUE>();

                // Type 1 data for all queues (queue id -1). Row 0 is passed on as the table
                // heading row. Rows 1 to Count-2 are the per-queue rows. The last row is passed
                // where a total row is expected. The ref queues value may be updated and is later
                // used as the column count.
                create_data(schedstr, ref livi, 1, startdatetime_report, enddatetime_report, -1, ref queues, connectionstring);

                global_log_to_file(string.Format("create_data returns {0} records.", livi.Count), 100, 4);

                // With no type 1 rows, neither the combined nor the per-queue reports are
                // produced.
                if (livi.Count <= 0)
                    return;


                // The combined report is made when there are more than three rows, or exactly
                // three with a last row whose statqueuestring1 is "0". For example, Count 3 with a
                // last-row value "5" skips straight to the per-queue part, which then yields a
                // single file for row 1.
                if ((livi.Count == 3 && livi[livi.Count - 1].statqueuestring1 == "0") || livi.Count > 3)
                {
                    // A false result here returns from the whole method, so the per-queue files
                    // are not produced either.
                    if (create_filename(schedstr.m_frequencytype, startdatetime_report, enddatetime_report, get_tekst(43), ref filename, schedstr.m_reportid) == false)
                    {
                        global_log_to_file(string.Format("create_filename returned false.", new object[] { }), 101, 0);
                        return;
                    }

                    // On success, filename now holds the target path for the combined report.
                    global_log_to_file(filename, 102, 4);


                    // Each report is a new document whose first page uses the 1 cm margins. Later
                    // pages are added by the table methods with the same margins.
                    doc = new PdfDocument();
                    page = doc.Pages.Add(PdfPageSize.A4, margin);


                    // Draws the first-page header and sets y, the vertical cursor used by every
                    // following table. It also sets html_y and y_row0, which are handed to
                    // create_pagenumbering at the end.
                    create_header(page, margin, ref y, ref html_y, ref y_row0, startdatetime_report, enddatetime_report, schedstr.m_frequencytype, get_tekst(11),
                                  livi[livi.Count - 1], livi[0], bedrijfslogo, zoom_bedrijfslogo, y_bedrijfslogo, -1, schedulemode);

                    // Type 1 table over rows 1 to Count-2, so both row 0 and the last row stay out
                    // of the body. The page and y refs come back pointing at the last page used
                    // and the position below the table.
                    create_proptable_page(doc, ref page, ref y, margin, 1, queues, livi, 1, (livi.Count - 2),
                                                  startdatetime_report, 
                                                  enddatetime_report,  
                                                  schedstr.m_frequencytype, 
                                                  get_tekst(11),  
                                                  livi[livi.Count - 1], 
                                                  livi[0], 
                                                  bedrijfslogo, 
                                                  zoom_bedrijfslogo, 
                                                  y_bedrijfslogo, 
                                                  -1, 
                                                  101,
                                                  schedulemode

                                                  );


                    // The type 4 list is only drawn when it has more than one row, because row 0
                    // only supplies the grid heading. The source numbers passed last (101 to 109)
                    // appear only in log lines.
                    List<STATQUEUE> fase3 = new List<STATQUEUE>();
                    create_data(schedstr, ref fase3, 4, startdatetime_report, enddatetime_report, -1, ref queues, connectionstring);
                    if (fase3.Count > 1)
                    {
                        // The column count is whatever the preceding create_data call left in
                        // queues.
                        create_proptable_page(doc, ref page, ref y, margin, 4, queues, fase3,
                                                      calcend_fase3,
                                                      calcmax_fase3,
                                                      startdatetime_report,
                                                      enddatetime_report,  
                                                      schedstr.m_frequencytype,  
                                                      get_tekst(11),  
                                                      livi[livi.Count - 1], 
                                                      livi[0], 
                                                      bedrijfslogo, 
                                                      zoom_bedrijfslogo, 
                                                      y_bedrijfslogo, 
                                                      -1, 
                                                      105,
                                                      schedulemode

                                                     );

                    }


                    // The type 2 table appears only when the last type 1 row has a
                    // statqueuestring1 other than "0". Unlike the other sections, its row count is
                    // not checked before drawing.
                    if (livi[livi.Count - 1].statqueuestring1 != "0")
                    {
                        List<STATQUEUE> fase2 = new List<STATQUEUE>();
                        create_data(schedstr, ref fase2, 2, startdatetime_report, enddatetime_report, -1, ref queues, connectionstring);
                        create_proptable_page(doc, ref page, ref y, margin, 2, queues, fase2, calcend_fase3, calcmax_fase3,
                                                      startdatetime_report, enddatetime_report,
                                                      schedstr.m_frequencytype, get_tekst(11),
                                                      livi[livi.Count - 1], livi[0],
                                                      bedrijfslogo, zoom_bedrijfslogo, y_bedrijfslogo, -1, 102, schedulemode);
                    }

                    // The type 3 list is drawn as a table. It is also the list handed to
                    // create_extrainfo and create_lastinfo further down.
                    List<STATQUEUE> fase3temp = new List<STATQUEUE>();
                    create_data(schedstr, ref fase3temp, 3, startdatetime_report, enddatetime_report, -1, ref queues, connectionstring);
                    if (fase3temp.Count > 1)
                    {
                        create_proptable_page(doc, ref page, ref y, margin, 3, queues, fase3temp, calcend_fase3, calcmax_fase3,
                                                      startdatetime_report, enddatetime_report,
                                                      schedstr.m_frequencytype, get_tekst(11),
                                                      livi[livi.Count - 1], livi[0],
                                                      bedrijfslogo, zoom_bedrijfslogo, y_bedrijfslogo, -1, 103, schedulemode);
                    }

                    List<STATQUEUE> fase5 = new List<STATQUEUE>();
                    // The type 5 list decides between two layouts. With more than one row, an info
                    // block and a table are drawn. With only a heading row, just the info block is
                    // drawn, and only if its statqueuestring6 is not "0".
                    create_data(schedstr, ref fase5, 5, startdatetime_report, enddatetime_report, -1, ref queues, connectionstring);
                    if (fase5.Count > 1)
                    {
                        // The info text is get_tekst(50) followed by statqueuestring6 of the type
                        // 5 heading row.
                        create_extrainfo(doc, ref page, ref y, margin, 5, queues, fase3temp,
                                                    calcend_fase3, calcmax_fase3,
                                                    startdatetime_report, enddatetime_report,
                                                    schedstr.m_frequencytype, get_tekst(11),
                                                    livi[livi.Count - 1], livi[0],
                                                    bedrijfslogo, zoom_bedrijfslogo, y_bedrijfslogo, -1,
                                                   string.Format("{0} {1}", get_tekst(50), fase5[0].statqueuestring6),
                                                    false, schedulemode);

                        // The type 5 table always uses three columns. This overrides the count set
                        // by the type 5 create_data call, and the value stays 3 until the next
                        // create_data call may change it.
                        queues = 3;
                        create_proptable_page(doc, ref page, ref y, margin, 5, queues, fase5,
                                                      calcend_fase3, calcmax_fase3,
                                                      startdatetime_report, 
                                                      enddatetime_report,  
                                                      schedstr.m_frequencytype,  
                                                      get_tekst(11),  
                                                      livi[livi.Count - 1], 
                                                      livi[0], 
                                                      bedrijfslogo, 
                                                      zoom_bedrijfslogo, 
                                                      y_bedrijfslogo, 
                                                      -1, 
                                                      104,
                                                      schedulemode

                                                    );
                    }
                    else if (fase5[0].statqueuestring6 != "0")
                    {
                        // Heading-row-only case: the same info block as above, without a table.
                        create_extrainfo(doc, ref page, ref y, margin, 5, queues, fase3temp,
                                                    calcend_fase3, calcmax_fase3,
                                                    startdatetime_report, enddatetime_report,
                                                    schedstr.m_frequencytype, get_tekst(11),
                                                    livi[livi.Count - 1], livi[0],
                                                    bedrijfslogo, zoom_bedrijfslogo, y_bedrijfslogo, -1,
                                                   string.Format("{0} {1}", get_tekst(50), fase5[0].statqueuestring6),
                                                    false, schedulemode);

                    }


                    // The type 6 table, drawn only when it has rows beyond its heading row.
                    List<STATQUEUE> fase6 = new List<STATQUEUE>();
                    create_data(schedstr, ref fase6, 6, startdatetime_report, enddatetime_report, -1, ref queues, connectionstring);
                    if (fase6.Count > 1)
                    {
                        create_proptable_page(doc, ref page, ref y, margin, 6, queues, fase6, calcend_fase3, calcmax_fase3,
                                                      startdatetime_report, enddatetime_report,
                                                      schedstr.m_frequencytype, get_tekst(11),
                                                      livi[livi.Count - 1], livi[0],
                                                      bedrijfslogo, zoom_bedrijfslogo, y_bedrijfslogo, -1, 103, schedulemode);
                    }

                    // The closing block carries get_tekst(44). It writes at the current y on the
                    // current page, which is why it comes after all the tables.
                    create_lastinfo(doc, ref page, ref y, margin, 5, queues, fase3temp, calcend_fase3, calcmax_fase3,
                                                startdatetime_report, enddatetime_report,
                                                schedstr.m_frequencytype, get_tekst(11),
                                                livi[livi.Count - 1], livi[0],
                                                bedrijfslogo, zoom_bedrijfslogo, y_bedrijfslogo, -1, get_tekst(44), true, schedulemode);

                    // Numbering runs once every page exists, so it can see the final page count.
                    create_pagenumbering(doc, margin, y_row0, html_y, schedstr.m_frequencytype);

                    fase3.Clear();
                    fase3temp.Clear();
                    fase5.Clear();
                    fase6.Clear();

                    // The document is written and closed before its name is added to attachments.
                    doc.SaveToFile(filename);
                    doc.Close();

                    // The attachment list is ";"-separated with no leading separator. For example,
                    // "a.pdf" becomes "a.pdf;b.pdf".
                    if (attachments.Length == 0)
                    {
                        attachments = filename;
                    }
                    else
                    {
                        attachments = attachments + ";" + filename;
                    }

                    global_log_to_file(string.Format("filename = {0}", filename), 105, 4);
                }

                //per queue
                if (livi.Count > 2)
                {
                    // Because Count > 2 here, the ternary always picks Count - 1. The loop visits
                    // rows 1 to Count-2, skipping row 0 and the last row. With Count 5 that is
                    // rows 1, 2 and 3.
                    for (int x = 1; x < (livi.Count > 2 ? livi.Count - 1 : livi.Count); x++)
                    {
                        // Queue rows whose statqueuestring1 is "0" get no file.
                        if (livi[x].statqueuestring1 != "0")
                        {
                            // The file name is built from the queue's statqueuestring0 instead of
                            // the fixed text used for the combined report.
                            create_filename(schedstr.m_frequencytype, startdatetime_report, enddatetime_report, livi[x].statqueuestring0, ref filename, schedstr.m_reportid);
                            global_log_to_file(filename, 1003, 4);

                            doc = new PdfDocument();
                            page = doc.Pages.Add(PdfPageSize.A4, margin);
                            // The header text is "get_tekst(10): queue name". The queue's own row
                            // and queuenameid take the places the combined report fills with the
                            // last row and -1.
                            create_header(page, margin, ref y, ref html_y, ref y_row0, startdatetime_report, enddatetime_report,
                                          schedstr.m_frequencytype, string.Format("{1}: {0}", livi[x].statqueuestring0, get_tekst(10)),
                                          livi[x], livi[0], bedrijfslogo, zoom_bedrijfslogo, y_bedrijfslogo, livi[x].queuenameid, schedulemode);

                            // Type 2 is fetched before type 4 but drawn after it. Since queues is
                            // passed by ref, the type 2 table uses whatever the type 4 fetch left
                            // in queues.
                            List<STATQUEUE> fase2 = new List<STATQUEUE>();
                            create_data(schedstr, ref fase2, 2, startdatetime_report, enddatetime_report, livi[x].queuenameid, ref queues, connectionstring);

                            List<STATQUEUE> fase3q = new List<STATQUEUE>();
                            create_data(schedstr, ref fase3q, 4, startdatetime_report, enddatetime_report, livi[x].queuenameid, ref queues, connectionstring);
                            if (fase3q.Count > 1)
                            {
                                // Any continuation page of this type 4 table gets the combined
                                // report's heading text and last row, not the queue's.
                                create_proptable_page(doc, ref page, ref y, margin, 4, queues, fase3q, calcend_fase3, calcmax_fase3,
                                                      startdatetime_report, enddatetime_report,
                                                      schedstr.m_frequencytype, get_tekst(11),
                                                      livi[livi.Count - 1], livi[0],
                                                      bedrijfslogo, zoom_bedrijfslogo, y_bedrijfslogo, -1, 109, schedulemode);
                            }

                            // The queue's type 2 table carries queue-specific header values, so
                            // its continuation pages repeat the queue heading.
                            create_proptable_page(doc, ref page, ref y, margin, 2, queues, fase2, calcend_fase3, calcmax_fase3,
                                                      startdatetime_report, enddatetime_report,
                                                      schedstr.m_frequencytype, string.Format("{1}: {0}", livi[x].statqueuestring0, get_tekst(10)),
                                                      livi[x], livi[0],
                                                      bedrijfslogo, zoom_bedrijfslogo, y_bedrijfslogo, livi[x].queuenameid, 106, schedulemode);
                            fase2.Clear();

                            List<STATQUEUE> fase3 = new List<STATQUEUE>();
                            create_data(schedstr, ref fase3, 3, startdatetime_report, enddatetime_report, livi[x].queuenameid, ref queues, connectionstring);
                            // Logs the loop index, the row count of the queue's type 3 list, the
                            // queue id and the queue name.
                            global_log_to_file(string.Format("{2}: Livi 3 returned: {0} for queueid {1} - name {3}", fase3.Count, livi[x].queuenameid, x, livi[x].statqueuestring0 ), 1002, 4);

                            if (fase3.Count > 1)
                            {
                                // The type 3 table is drawn only when there are rows beyond the
                                // heading row.
                                create_proptable_page(doc, ref page, ref y, margin, 3, queues, fase3,
                                                      calcend_fase3, calcmax_fase3,
                                                      startdatetime_report, 
                                                      enddatetime_report,  
                                                      schedstr.m_frequencytype,  
                                                      string.Format("{1}: {0}", livi[x].statqueuestring0, get_tekst(10)),
                                                      livi[x], 
                                                      livi[0], 
                                                      bedrijfslogo, 
                                                      zoom_bedrijfslogo, 
                                                      y_bedrijfslogo, 
                                                      livi[x].queuenameid, 
                                                      107,
                                                      schedulemode

                                                     );
                            }

                            List<STATQUEUE> fase5 = new List<STATQUEUE>();
                            create_data(schedstr, ref fase5, 5, startdatetime_report, enddatetime_report, livi[x].queuenameid, ref queues, connectionstring);
                            global_log_to_file(string.Format("{2}: Livi 5 returned: {0} for queueid {1} - name {3}", fase5.Count, livi[x].queuenameid, x, livi[x].statqueuestring0), 1002, 4);

                            if (fase5.Count > 1)
                            {
                                // The queue's type 3 list is passed here, mirroring how the
                                // combined report passes fase3temp. The heading text is the bare
                                // queue name.
                                create_extrainfo(doc, ref page, ref y, margin, 5, queues, fase3,
                                                    calcend_fase3, calcmax_fase3,
                                                    startdatetime_report, enddatetime_report,
                                                    schedstr.m_frequencytype, livi[x].statqueuestring0,
                                                    livi[livi.Count - 1], livi[0],
                                                    bedrijfslogo, zoom_bedrijfslogo, y_bedrijfslogo, livi[x].queuenameid,
                                                   string.Format("{0} {1}", get_tekst(50), fase5[0].statqueuestring6),
                                                    false, schedulemode);

                                // As in the combined report, the type 5 table is forced to three
                                // columns.
                                queues = 3;
                                create_proptable_page(doc, ref page, ref y, margin, 5, queues, fase5,
                                                      calcend_fase3, calcmax_fase3,
                                                      startdatetime_report, enddatetime_report,
                                                      schedstr.m_frequencytype, string.Format("{1}: {0}", livi[x].statqueuestring0, get_tekst(10)),
                                                      livi[x], livi[0],
                                                      bedrijfslogo, zoom_bedrijfslogo, y_bedrijfslogo, livi[x].queuenameid, 108, schedulemode);
                            }
                            else if (fase5[0].statqueuestring6 != "0")
                            {
                                // Heading-row-only type 5 case: just the info block, and only when
                                // its statqueuestring6 is not "0".
                                create_extrainfo(doc, ref page, ref y, margin, 5, queues, fase3,
                                                    calcend_fase3, calcmax_fase3,
                                                    startdatetime_report, enddatetime_report,
                                                    schedstr.m_frequencytype, livi[x].statqueuestring0,
                                                    livi[livi.Count - 1], livi[0],
                                                    bedrijfslogo, zoom_bedrijfslogo, y_bedrijfslogo, livi[x].queuenameid,
                                                   string.Format("{0} {1}", get_tekst(50), fase5[0].statqueuestring6),
                                                    false, schedulemode);

                            }

                            List<STATQUEUE> fase6 = new List<STATQUEUE>();
                            create_data(schedstr, ref fase6, 6, startdatetime_report, enddatetime_report, livi[x].queuenameid, ref queues, connectionstring);

                            global_log_to_file(string.Format("{2}: Livi 6 returned: {0} for queueid {1} - name {3}", fase6.Count, livi[x].queuenameid, x, livi[x].statqueuestring0), 1002, 4);

                            // The type 6 table is drawn only when rows beyond the heading row
                            // exist.
                            if (fase6.Count > 1)
                            {
                                create_proptable_page(doc, ref page, ref y, margin, 6, queues, fase6,
                                                      calcend_fase3, calcmax_fase3,
                                                      startdatetime_report, enddatetime_report,
                                                      schedstr.m_frequencytype, string.Format("{1}: {0}", livi[x].statqueuestring0, get_tekst(10)),
                                                      livi[x], livi[0],
                                                      bedrijfslogo, zoom_bedrijfslogo, y_bedrijfslogo, livi[x].queuenameid, 107, schedulemode);
                            }
                            fase6.Clear();

                            // The queue closing block uses report type 3 and the queue's type 3
                            // list, where the combined report uses 5 and fase3temp.
                            create_lastinfo(doc, ref page, ref y, margin, 3, queues, fase3, calcend_fase3, calcmax_fase3,
                                                startdatetime_report, enddatetime_report,
                                                schedstr.m_frequencytype, livi[x].statqueuestring0,
                                                livi[x], livi[0],
                                                bedrijfslogo, zoom_bedrijfslogo, y_bedrijfslogo, livi[x].queuenameid, get_tekst(44), true, schedulemode);

                            // Each queue document is numbered, saved and closed before the next
                            // loop pass creates a new one.
                            create_pagenumbering(doc, margin, y_row0, html_y, schedstr.m_frequencytype);
                            doc.SaveToFile(filename);
                            doc.Close();

                            // Same ";" joining rule as for the combined report.
                            if (attachments.Length == 0)
                            {
                                attachments = filename;
                            }
                            else
                            {
                                attachments = attachments + ";" + filename;
                            }
                            fase3.Clear();
                            fase3q.Clear();
                            fase5.Clear();
                            fase6.Clear();
                        }
                    }
                }

                // Releases the type 1 rows once every report has been written.
                livi.Clear();

            }
            catch (Exception ex)
            {
                // Errors are only logged, so the caller gets back whatever attachments held at
                // that point.
                global_log_to_file(string.Format("Error in create_pdfs {0}", ex.Message), 120, 0);
            }

        }


        /// <summary>
        /// Draws rows startrow to endrow of one list as a table. If the table does not fit below y,
        /// it continues on new pages, each with its own header. The page and y refs return the last
        /// page used and the position after the table. Callers pass the logo zoom before the logo
        /// y, the reverse of these parameter names. Both are forwarded in the same positions to
        /// create_header, so the header gets them in the callers' order.
        /// </summary>
        private void create_proptable_page(PdfDocument doc, ref PdfPageBase page, ref float y, PdfMargins margin, int reporttype, int repcolumns,
                                                 List<STATQUEUE> livi, int startrow, int endrow, DateTime starttime, DateTime endtime,
                                                 int frequency, string headtext, STATQUEUE stattotal, STATQUEUE metroblockheader,
                                                 string bedrijfslogo, float y_bedrijfslogo, float zoom_bedrijfslogo, int queuenameid, int source, bool schedulemode)
        {
            global_log_to_file(string.Format("create_proptable_page reporttype {0} from {1} to {2}, repcolumns {3} source {4}", reporttype, startrow, endrow, repcolumns, source), 450, 4);
            float tablesize = 0;
            int a, i;
            // htmly and ypagerow0 only receive the header outputs on pages added here and are then
            // discarded.
            float maxheight = 0, htmly = 0, ypagerow0=0;
            try
            {
                // Type 3 tables are drawn with one column fewer than repcolumns. A value of 0 is
                // left as is.
                i = repcolumns;
                if (i > 0 && reporttype == 3)
                {
                    i--;
                }
                // Clamps the range. A startrow of 0 or 1, or one past the list, starts at row 1.
                // An endrow below 1 or not below Count ends at Count - 1. Example: Count 10,
                // startrow 0, endrow 4096 gives rows 1 to 9.
                a = startrow > 1 && startrow < livi.Count ? startrow : 1;
                int calcend = endrow >= 1 && endrow < livi.Count ? endrow : livi.Count - 1;


                // The usable height on the current page, using the page's client area minus the
                // bottom margin.
                maxheight = page.Canvas.ClientSize.Height - margin.Bottom;
                // Fit estimate: 15 pt per row beyond the first plus a fixed 36.42 pt allowance.
                // Example: y 100 and 20 rows gives 100 + 285 + 36.42 = 421.42, which fits on a
                // page whose limit is above that.
                if ((y + (15 * (calcend - a)) + 36.42f) < maxheight)
                {
                    //1 print volledige tabel of deel

                    create_proptable(doc, page, ref y, margin, reporttype, i, livi, a, calcend, ref tablesize, 1);
                }
                else
                {

                    // If the table does not fit and the cursor is past three quarters of the page,
                    // a new page and header are started first. Otherwise the table starts on the
                    // current page and is split.
                    if (y >  ((maxheight)*0.75f))
                    {
                        page = doc.Pages.Add(PdfPageSize.A4, margin);
                        create_header(page, margin, ref y, ref htmly, ref ypagerow0, starttime, endtime,
                                      frequency, headtext,
                                      stattotal, metroblockheader, bedrijfslogo, y_bedrijfslogo, zoom_bedrijfslogo, queuenameid, schedulemode);
                    }
                    // Checked again after a possible page break. The whole table is drawn when it
                    // now fits (source 3).
                    if ((y + (15 * (calcend - a)) + 36.42f) < maxheight)
                    {
                        //probeer op nieuwe pagina alle rows te passen
                        create_proptable(doc, page, ref y, margin, reporttype, i, livi, a, calcend, ref tablesize, 3);

                    }
                    else
                    {
                        //print stuk tabel
                        int lastrow = a;
                        // The loop grows lastrow until the estimate no longer fits, steps back one
                        // row, and draws that slice. Example: y 100, limit 800. 100 + 15k + 36.42
                        // < 800 holds up to k = 44, so lastrow climbs to a + 45, falls back to a +
                        // 44, and 45 rows are drawn.
                        while (true)
                        {
                            // Stepping back does not continue the loop; it falls through to draw
                            // the slice ending at the reduced lastrow.
                            if (!((y + (15 * (lastrow - a)) + 36.42f) < maxheight))
                            {
                                lastrow--;
                            }
                            else if (lastrow != calcend)
                            {
                                // The loop only climbs while rows fit and the end has not been
                                // reached. Once lastrow equals calcend and still fits, it falls
                                // through to draw the rest.
                                lastrow++;
                                continue;
                            }
                            string spaceuitvulling = string.Format("2 create_proptable from {0} till {1} calcend {2} startrow {3} endrow {4} reporttype {5}", a, lastrow, calcend, startrow, endrow, reporttype);
                            global_log_to_file(spaceuitvulling, 200, 4);
                            // Each slice is its own grid with its own heading row, so every page
                            // repeats the column heads.
                            create_proptable(doc, page, ref y, margin, reporttype, i, livi, a, lastrow, ref tablesize, 2);
                            // The loop ends only after the slice that includes calcend has been
                            // drawn.
                            if (lastrow == calcend)
                            {
                                break;
                            }

                            // Remaining rows go onto a fresh page whose header resets y.
                            page = doc.Pages.Add(PdfPageSize.A4, margin);
                            create_header(page, margin, ref y, ref htmly, ref ypagerow0, starttime, endtime,
                                          frequency, headtext,
                                          stattotal, metroblockheader, bedrijfslogo, y_bedrijfslogo, zoom_bedrijfslogo, queuenameid, schedulemode);

                            // The next slice starts right after the last drawn row, and the
                            // estimate restarts from one row.
                            a = lastrow + 1;
                            lastrow = a;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure is logged and leaves y and page as they were at that moment.
                global_log_to_file(string.Format("Error in create_proptable_page {0}", ex.Message), 120, 0);
            }
        }

        /// <summary>
        /// Draws livi rows startrow to endrow (clamped like the caller) as one PdfGrid at y. Row 0
        /// supplies the heading through create_gridhead. The drawn height goes back in tablesize,
        /// and y is moved below the table plus a 15 pt gap. Cells 0 to 2 are always filled, so
        /// repcolumns is expected to be at least 3.
        /// </summary>
        private void create_proptable(PdfDocument doc, PdfPageBase page, ref float y, PdfMargins margin, int reporttype, int repcolumns,
                                                 List<STATQUEUE> livi, int startrow, int endrow, ref float tablesize, int source)
        {

            global_log_to_file(string.Format("create_proptable reporttype {0} from {1} to {2}, source {3}, repcolumns {4}", reporttype, startrow, endrow, source, repcolumns), 130, 4);
            int j = 0;

            try
            {

                // The same clamping as in create_proptable_page, so the range is corrected even
                // when called with a raw range.
                int a = startrow > 1 && startrow < livi.Count ? startrow : 1;
                int calcend = endrow >= 1 && endrow < livi.Count ? endrow : livi.Count - 1;
                float columnwidth, lastcolumnwidth;

                // White pens on inner right and bottom edges blend those lines into the page.
                // Medium pens draw left and top edges and the outer frame. greypen and rightpen go
                // only to the heading.
                PdfPen whitepen = new PdfPen(Color.White, 0.2f);
                PdfPen greypen = new PdfPen(Color.DarkGray, 0.1f);
                PdfPen rightpen = new PdfPen(Color.DarkGray, 0.2f);
                PdfPen mediumpen = new PdfPen(Color.DarkGray, 0.4f);

                // Eight columns share the width as 7 + 1.75 = 8.75 units, and other counts use 6 +
                // 1.75 = 7.75, fitting seven columns exactly. For example, a 540 pt client width
                // with 8 columns gives about 61.7 pt per column and 108 pt for the wide one.
                if (repcolumns == 8)
                {
                    columnwidth = page.Canvas.ClientSize.Width / 8.75f;
                }
                else
                {
                    columnwidth = page.Canvas.ClientSize.Width / 7.75f;
                }
                // The wider width is handed to create_griddefaults next to the regular width.
                lastcolumnwidth = 1.75f * columnwidth;

                PdfGrid pdfGrid = new PdfGrid();
                create_griddefaults(pdfGrid, repcolumns, columnwidth, lastcolumnwidth);
                // Heading cells come from livi[0], which is why body rows start at index 1 or
                // later.
                create_gridhead(pdfGrid, repcolumns, livi[0], greypen, rightpen, mediumpen, reporttype);
                //4 maak de gridrows
                j = a;
                while (j <= calcend)
                {
                    PdfGridRow gridrow1 = pdfGrid.Rows.Add();
                    // A fixed row height of 15 pt, the same figure create_proptable_page uses to
                    // estimate whether rows fit.
                    gridrow1.Height = 15f;
                    // The first column holds left-aligned text. The other columns are centered.
                    gridrow1.Cells[0].StringFormat = new PdfStringFormat(PdfTextAlignment.Left, PdfVerticalAlignment.Top);
                    gridrow1.Cells[1].StringFormat = new PdfStringFormat(PdfTextAlignment.Center, PdfVerticalAlignment.Top);
                    gridrow1.Cells[2].StringFormat = new PdfStringFormat(PdfTextAlignment.Center, PdfVerticalAlignment.Top);

                    gridrow1.Cells[0].Value = livi[j].statqueuestring0;
                    gridrow1.Cells[1].Value = livi[j].statqueuestring1;
                    gridrow1.Cells[2].Value = livi[j].statqueuestring2;
                    // Every cell gets a medium left and top border and a white right border. The
                    // neighbour's medium left edge then forms the visible divider.
                    gridrow1.Cells[0].Style.Borders.Left = mediumpen;
                    gridrow1.Cells[0].Style.Borders.Right = whitepen;
                    gridrow1.Cells[0].Style.Borders.Top = mediumpen;
                    gridrow1.Cells[1].Style.Borders.Left = mediumpen;
                    gridrow1.Cells[1].Style.Borders.Right = whitepen;
                    gridrow1.Cells[1].Style.Borders.Top = mediumpen;
                    gridrow1.Cells[2].Style.Borders.Left = mediumpen;
                    // With only three columns, cell 2 is the last column, so its right edge is set
                    // to medium further down instead of white.
                    if (repcolumns > 3)
                    {
                        gridrow1.Cells[2].Style.Borders.Right = whitepen;
                    }
                    gridrow1.Cells[2].Style.Borders.Top = mediumpen;

                    // Each optional column from 3 to 6 is filled only when repcolumns exceeds its
                    // index. It gets a white right edge only when another column follows it.
                    if (repcolumns > 3)
                    {
                        gridrow1.Cells[3].StringFormat = new PdfStringFormat(PdfTextAlignment.Center, PdfVerticalAlignment.Top);
                        gridrow1.Cells[3].Value = livi[j].statqueuestring3;

                        gridrow1.Cells[3].Style.Borders.Left = mediumpen;
                        if (repcolumns > 4)
                        {
                            gridrow1.Cells[3].Style.Borders.Right = whitepen;
                        }
                        gridrow1.Cells[3].Style.Borders.Top = mediumpen;
                    }
                    if (repcolumns > 4)
                    {
                        gridrow1.Cells[4].StringFormat = new PdfStringFormat(PdfTextAlignment.Center, PdfVerticalAlignment.Top);
                        gridrow1.Cells[4].Value = livi[j].statqueuestring4;
                        gridrow1.Cells[4].Style.Borders.Left = mediumpen;
                        if (repcolumns > 5)
                        {
                            gridrow1.Cells[4].Style.Borders.Right = whitepen;
                        }
                        gridrow1.Cells[4].Style.Borders.Top = mediumpen;
                    }
                    if (repcolumns > 5)
                    {
                        gridrow1.Cells[5].StringFormat = new PdfStringFormat(PdfTextAlignment.Center, PdfVerticalAlignment.Top);
                        gridrow1.Cells[5].Value = livi[j].statqueuestring5;
                        gridrow1.Cells[5].Style.Borders.Left = mediumpen;
                        if (repcolumns > 6)
                        {
                            gridrow1.Cells[5].Style.Borders.Right = whitepen;
                        }
                        gridrow1.Cells[5].Style.Borders.Top = mediumpen;
                    }
                    if (repcolumns > 6)
                    {
                        gridrow1.Cells[6].StringFormat = new PdfStringFormat(PdfTextAlignment.Center, PdfVerticalAlignment.Top);
                        gridrow1.Cells[6].Value = livi[j].statqueuestring6;
                        gridrow1.Cells[6].Style.Borders.Left = mediumpen;
                        gridrow1.Cells[6].Style.Borders.Top = mediumpen;
                        if (repcolumns > 7)
                        {
                            gridrow1.Cells[6].Style.Borders.Right = whitepen;
                        }

                    }
                    // The right edge of the last column gets the medium pen to close the outer
                    // frame. Only one of these checks matches for a given repcolumns.
                    if (repcolumns == 3)
                    {
                        gridrow1.Cells[2].Style.Borders.Right = mediumpen;
                    }
                    if (repcolumns == 4)
                    {
                        gridrow1.Cells[3].Style.Borders.Right = mediumpen;
                    }
                    if (repcolumns == 5)
                    {
                        gridrow1.Cells[4].Style.Borders.Right = mediumpen;
                    }
                    if (repcolumns == 6)
                    {
                        gridrow1.Cells[5].Style.Borders.Right = mediumpen;
                    }
                    if (repcolumns == 7)
                    {
                        gridrow1.Cells[6].Style.Borders.Right = mediumpen;
                    }
                    // Column 7 exists only for eight-column tables. No string format is set, so it
                    // keeps the grid's default alignment.
                    if (repcolumns == 8)
                    {
                        gridrow1.Cells[7].Style.Borders.Left = mediumpen;
                        gridrow1.Cells[7].Value = livi[j].statqueuestring7;
                        gridrow1.Cells[7].Style.Borders.Right = mediumpen;
                        gridrow1.Cells[7].Style.Borders.Top = mediumpen;
                        gridrow1.Cells[7].Style.Borders.Right = mediumpen;
                    }
                    // The last row of the slice gets a medium bottom edge to close the table.
                    // Earlier rows get white bottoms so only vertical dividers show between rows.
                    if (j == calcend)
                    {
                        gridrow1.Cells[0].Style.Borders.Bottom = mediumpen;
                        gridrow1.Cells[1].Style.Borders.Bottom = mediumpen;
                        gridrow1.Cells[2].Style.Borders.Bottom = mediumpen;
                        if (repcolumns > 3)
                        {
                            gridrow1.Cells[3].Style.Borders.Bottom = mediumpen;
                        }
                        if (repcolumns > 4)
                        {
                            gridrow1.Cells[4].Style.Borders.Bottom = mediumpen;
                        }
                        if (repcolumns > 5)
                        {
                            gridrow1.Cells[5].Style.Borders.Bottom = mediumpen;
                        }
                        if (repcolumns > 6)
                        {
                            gridrow1.Cells[6].Style.Borders.Bottom = mediumpen;
                        }
                        if (repcolumns > 7)
                        {
                            gridrow1.Cells[7].Style.Borders.Bottom = mediumpen;
                        }
                    }
                    else
                    {
                        gridrow1.Cells[0].Style.Borders.Bottom = whitepen;
                        gridrow1.Cells[1].Style.Borders.Bottom = whitepen;
                        gridrow1.Cells[2].Style.Borders.Bottom = whitepen;
                        if (repcolumns > 3)
                        {
                            gridrow1.Cells[3].Style.Borders.Bottom = whitepen;
                        }
                        if (repcolumns > 4)
                        {
                            gridrow1.Cells[4].Style.Borders.Bottom = whitepen;
                        }
                        if (repcolumns > 5)
                        {
                            gridrow1.Cells[5].Style.Borders.Bottom = whitepen;
                        }
                        if (repcolumns > 6)
                        {
                            gridrow1.Cells[6].Style.Borders.Bottom = whitepen;
                        }
                        if (repcolumns > 7)
                        {
                            gridrow1.Cells[7].Style.Borders.Bottom = whitepen;
                        }

                    }
                    j++;
                }

                // The grid is drawn at x 0 of the page's client area, at the current y.
                PdfLayoutResult result_gridlayout = pdfGrid.Draw(page, new PointF(0, y));
                // The actual drawn height replaces the 15 pt-per-row estimate when moving y,
                // leaving a 15 pt gap before the next block.
                tablesize = result_gridlayout.Bounds.Height;
                y = y + result_gridlayout.Bounds.Height + 15;
            }
            catch (Exception ex)
            {
                // After an exception, y and tablesize keep their incoming values, so the next
                // block is placed as if nothing was drawn.
                global_log_to_file(string.Format("Error in create_proptable {0}", ex.Message), 120, 0);
            }
        }
    }
}
