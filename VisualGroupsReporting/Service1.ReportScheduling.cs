/*
 * Decides which stored report definitions are due, works out each one's reporting period, and
 * drives PDF creation, mailing and logging for every due report. init_task runs scheduling,
 * requests and actual_send_email in turn. scheduling loads the rows of svg_ta_reportdefinitions
 * and asks get_last_schedule whether a due moment exists that is newer than the reportdate last
 * written to svg_ta_reportlogs; if so, it builds the period, calls create_pdfs and the mail
 * sender, then writes a new log row. That log row is the state carried between passes: its
 * reportdate becomes lastrepmoment next time, so a logged due moment is not produced again.
 * create_data turns stored-procedure rows into STATQUEUE entries plus a column count,
 * create_pagenumbering stamps page numbers once all pages exist, and most methods log failures
 * with a numeric position code instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.ServiceProcess;
using System.Text;
using System.Timers;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Win32;

using Spire.Pdf;
using Spire.Pdf.Graphics;
using System.Drawing;

using Microsoft.IdentityModel.Tokens;

namespace EvvaNia
{
    public partial class Service1 : ServiceBase
    {
        /// <summary>
        /// Runs svg_sp_queuepdfreport for one report and period and fills livi with one STATQUEUE
        /// per returned row. It also sets repcolumns from the first row only. livi is cleared only
        /// when at least one row comes back, so an empty result leaves the caller's list and
        /// repcolumns as they were. Any exception is logged with the last reached pos and
        /// swallowed, which can leave livi partly filled.
        /// </summary>
        private void create_data(REPORTSTRUCT schedstr, ref List<STATQUEUE> livi, int reporttype, DateTime startdatetime_report, DateTime enddatetime_report, int queuenameid, ref int repcolumns, string connectionstring)
        {
            SqlDataReader dread;
            // Row counter; only its value 0 matters, because it marks the first row, which alone
            // decides repcolumns.
            int i = 0;
            // Progress marker written before each step, so the error log shows how far the method
            // got (for example, pos 3 means opening the connection failed).
            int pos = 0;

            try
            {
                pos = 2;
                using (SqlConnection conn = new SqlConnection(connectionstring))
                {
                pos = 3;
                conn.Open();
                pos = 4;
                using (SqlCommand cmdEta2 = new SqlCommand("svg_sp_queuepdfreport", conn))
                {
                pos = 5;
                // 7200 seconds is a two-hour limit, allowing a long-running aggregation over a
                // large period.
                cmdEta2.CommandTimeout = 7200;
                cmdEta2.CommandType = CommandType.StoredProcedure;
                // The ten parameters are addressed by index as well as name, so they must be added
                // in exactly this order for Parameters[n] to refer to the parameter just added.
                cmdEta2.Parameters.AddWithValue("@reporttype", reporttype); cmdEta2.Parameters[0].SqlDbType = System.Data.SqlDbType.Int; cmdEta2.Parameters[0].Direction = ParameterDirection.Input;
                cmdEta2.Parameters.AddWithValue("@frequencytype", schedstr.m_frequencytype); cmdEta2.Parameters[1].SqlDbType = System.Data.SqlDbType.Int; cmdEta2.Parameters[1].Direction = ParameterDirection.Input;
                cmdEta2.Parameters.AddWithValue("@interval", schedstr.m_interval_in_minutes); cmdEta2.Parameters[2].SqlDbType = System.Data.SqlDbType.Int; cmdEta2.Parameters[2].Direction = ParameterDirection.Input;
                cmdEta2.Parameters.AddWithValue("@startdatetime_report ", startdatetime_report); cmdEta2.Parameters[3].SqlDbType = System.Data.SqlDbType.DateTime; cmdEta2.Parameters[3].Direction = ParameterDirection.Input;
                cmdEta2.Parameters.AddWithValue("@enddatetime_report", enddatetime_report); cmdEta2.Parameters[4].SqlDbType = System.Data.SqlDbType.DateTime; cmdEta2.Parameters[4].Direction = ParameterDirection.Input;
                cmdEta2.Parameters.AddWithValue("@starttime_officehours ", schedstr.m_starttime_officehours); cmdEta2.Parameters[5].SqlDbType = System.Data.SqlDbType.DateTime; cmdEta2.Parameters[5].Direction = ParameterDirection.Input;
                cmdEta2.Parameters.AddWithValue("@endtime_officehours", schedstr.m_endtime_officehours); cmdEta2.Parameters[6].SqlDbType = System.Data.SqlDbType.DateTime; cmdEta2.Parameters[6].Direction = ParameterDirection.Input;
                cmdEta2.Parameters.AddWithValue("@queuenameid", queuenameid); cmdEta2.Parameters[7].SqlDbType = System.Data.SqlDbType.Int; cmdEta2.Parameters[7].Direction = ParameterDirection.Input;
                cmdEta2.Parameters.AddWithValue("@reportid", schedstr.m_reportid); cmdEta2.Parameters[8].SqlDbType = System.Data.SqlDbType.Int; cmdEta2.Parameters[8].Direction = ParameterDirection.Input;
                cmdEta2.Parameters.AddWithValue("@language", schedstr.m_language); cmdEta2.Parameters[9].SqlDbType = System.Data.SqlDbType.Int; cmdEta2.Parameters[9].Direction = ParameterDirection.Input;

                pos = 6;
                // The reader is not in a using block; it is closed explicitly after the loop
                // below.
                dread = cmdEta2.ExecuteReader(); pos = 7;
                // The first Read is done outside the loop so livi is cleared only once data has
                // actually arrived.
                if (dread.Read())
                {
                    pos = 8;
                    livi.Clear();
                    do
                    {
                        // Report type 1 carries an extra leading integer column (queuenameid), so
                        // its text columns start at index 1; every other type starts its texts at
                        // index 0 and stores queuenameid as 0.
                        if (reporttype != 1)
                        {
                            STATQUEUE stat1;
                            stat1 = new STATQUEUE();
                            stat1.queuenameid = 0;
                            // Null columns become empty strings. Every text passes through
                            // replace_svgtag, and for report type 6 the first column is
                            // HTML-decoded afterwards as well.
                            if (dread.IsDBNull(0)) stat1.statqueuestring0 = string.Empty; else
                                if (reporttype == 6) stat1.statqueuestring0 = WebUtility.HtmlDecode(replace_svgtag(dread.GetString(0))); else
                                stat1.statqueuestring0 = replace_svgtag(dread.GetString(0));

                            if (dread.IsDBNull(1)) stat1.statqueuestring1 = string.Empty; else stat1.statqueuestring1 = replace_svgtag(dread.GetString(1));
                            if (dread.IsDBNull(2)) stat1.statqueuestring2 = string.Empty; else stat1.statqueuestring2 = replace_svgtag(dread.GetString(2));
                            if (dread.IsDBNull(3)) stat1.statqueuestring3 = string.Empty; else stat1.statqueuestring3 = replace_svgtag(dread.GetString(3));
                            if (dread.IsDBNull(4)) stat1.statqueuestring4 = string.Empty; else stat1.statqueuestring4 = replace_svgtag(dread.GetString(4));
                            if (dread.IsDBNull(5)) stat1.statqueuestring5 = string.Empty; else stat1.statqueuestring5 = replace_svgtag(dread.GetString(5));
                            if (dread.IsDBNull(6)) stat1.statqueuestring6 = string.Empty; else stat1.statqueuestring6 = replace_svgtag(dread.GetString(6));
                            // The eighth text column may be absent or not a string for some report
                            // types; any read failure here just leaves it empty, which the column
                            // count below then treats as a 7-column report.
                            try
                            {
                                if (dread.IsDBNull(7)) stat1.statqueuestring7 = string.Empty; else stat1.statqueuestring7 = replace_svgtag(dread.GetString(7));
                            }
                            catch (Exception)
                            {
                                stat1.statqueuestring7 = string.Empty;
                            }
                            // The column count is fixed by the first row and applies to the whole
                            // result, so later rows with different content do not change it.
                            if (i == 0)
                            {
                                //indien reporttype 3 : enkel twee eerste kolommen: teller_in_tijd en nietopgenomen en laatste kolom, statcounter7 is leeg!, of inkomend credit op percentage (type 3)
                                // anders als type 4, maakt ook niet uit
                                // anders: wel vijf kolommen, zou nu afhankelijk van report 3,4 of 6 gedaan moeten worden...

                                if (reporttype != 6)
                                {
                                    // Outside type 6: an empty last column, or the marker text
                                    // EMPTY in any letter case, means 7 columns; anything else
                                    // means 8.
                                    if (stat1.statqueuestring7.ToUpper() == "EMPTY" || stat1.statqueuestring7 == string.Empty)
                                        repcolumns = 7;
                                    else
                                        repcolumns = 8;
                                }
                                else
                                {
                                    // Type 6 decides on the fifth text column instead: the marker
                                    // noncat (case-insensitive) gives 4 columns, any other value
                                    // gives 3.
                                    if (string.Compare(stat1.statqueuestring4, "noncat", true) == 0)
                                    {
                                        repcolumns = 4;
                                    }
                                    else
                                    {
                                        repcolumns = 3;
                                    }
                                }
                            }
                            i++;
                            livi.Add(stat1);
                        }
                        else
                        {
                            STATQUEUE stat1;
                            stat1 = new STATQUEUE();

                            // Type 1 rows: a null queuenameid becomes 0, and the texts that follow
                            // are shifted one column to the right compared with the branch above.
                            if (dread.IsDBNull(0)) stat1.queuenameid = 0; else stat1.queuenameid = dread.GetInt32(0);
                            if (dread.IsDBNull(1)) stat1.statqueuestring0 = string.Empty; else stat1.statqueuestring0 = replace_svgtag(dread.GetString(1));
                            if (dread.IsDBNull(2)) stat1.statqueuestring1 = string.Empty; else stat1.statqueuestring1 = replace_svgtag(dread.GetString(2));
                            if (dread.IsDBNull(3)) stat1.statqueuestring2 = string.Empty; else stat1.statqueuestring2 = replace_svgtag(dread.GetString(3));
                            if (dread.IsDBNull(4)) stat1.statqueuestring3 = string.Empty; else stat1.statqueuestring3 = replace_svgtag(dread.GetString(4));
                            if (dread.IsDBNull(5)) stat1.statqueuestring4 = string.Empty; else stat1.statqueuestring4 = replace_svgtag(dread.GetString(5));
                            if (dread.IsDBNull(6)) stat1.statqueuestring5 = string.Empty; else stat1.statqueuestring5 = replace_svgtag(dread.GetString(6));
                            if (dread.IsDBNull(7)) stat1.statqueuestring6 = string.Empty; else stat1.statqueuestring6 = replace_svgtag(dread.GetString(7));
                            // Same tolerance as the other branch, but at index 8 because of the
                            // leading queuenameid column.
                            try
                            {
                                if (dread.IsDBNull(8)) stat1.statqueuestring7 = string.Empty; else stat1.statqueuestring7 = replace_svgtag(dread.GetString(8));
                            }
                            catch (Exception)
                            {
                                stat1.statqueuestring7 = string.Empty;
                            }
                            if (i == 0)
                            {
                                //indien reporttype 3 : enkel twee eerste kolommen: teller_in_tijd en nietopgenomen en laatste kolom, statcounter7 is leeg!, of inkomend credit op percentage (type 3)
                                // anders als type 4, maakt ook niet uit
                                // anders: wel vijf kolommen, zou nu afhankelijk van report 3,4 of 6 gedaan moeten worden...

                                if (reporttype != 6)
                                {
                                    if (stat1.statqueuestring7.ToUpper() == "EMPTY" || stat1.statqueuestring7 == string.Empty)
                                        repcolumns = 7;
                                    else
                                        repcolumns = 8;
                                }
                                else
                                {
                                    if (string.Compare(stat1.statqueuestring4, "noncat", true) == 0)
                                    {
                                        repcolumns = 4;
                                    }
                                    else
                                    {
                                        repcolumns = 3;
                                    }
                                }
                            }
                            i++;
                            livi.Add(stat1);
                        }

                    } while (dread.Read());
                    dread.Close();
                }

                }

                }
            }
            catch (Exception exc)
            {
                // Error code 202 together with pos identifies the failing step; the exception is
                // not rethrown.
                global_log_to_file(string.Format("Error in create_data pos {1} : {0}", exc.Message, pos), 202);
            }
        }

        /// <summary>
        /// Writes two labels on every page of an already complete document: a short "n/total"
        /// marker at the given offset inside the margins, and a centered footer near the bottom. It
        /// has to run after the last page is added, because the total is read once at the start.
        /// </summary>
        private void create_pagenumbering(PdfDocument doc, PdfMargins margin, float pageindwidth, float pageindheight, int frequency)
        {
            long i = 1;
            // Read once; pages added after this call would be stamped with an outdated total.
            long iTotal = doc.Pages.Count;

            string typestr = string.Empty;
            // The footer label depends on the frequency: monthly and weekly each get their own
            // text, and every other frequency type falls back to text 1.
            if (frequency == (int)Constants.freqtypeEnum.freqMaand)
            {
                typestr = get_tekst(3);
            }
            else
                if (frequency == (int)Constants.freqtypeEnum.freqWeek)
            {
                typestr = get_tekst(2);
            }
            else
            {
                typestr = get_tekst(1);
            }

            PdfTrueTypeFont font = new PdfTrueTypeFont(new System.Drawing.Font("Calibri Light", 11, System.Drawing.FontStyle.Regular));
            PdfBrush brush = PdfBrushes.Black;
            PdfStringFormat drawFormat = new PdfStringFormat(PdfTextAlignment.Left);
            PdfStringFormat drawFormat2 = new PdfStringFormat(PdfTextAlignment.Center);

            foreach (PdfPageBase page in doc.Pages)
            {
                // With a 5-page document, the third page gets " 3/5"; the footer repeats the same
                // numbers inside localized texts 19 and 20.
                string wstr = string.Format(" {0}/{1}", i, iTotal);
                string str = string.Format("Swyx VisualGroups {2} | {3} {0} {4} {1}", i, iTotal, typestr, get_tekst(19), get_tekst(20));
                i++;

                // Position is the caller's offset plus the page margins, drawn left-aligned.
                page.Canvas.DrawString(wstr, font, brush, pageindwidth + margin.Left, pageindheight + margin.Top, drawFormat);
                // Centered horizontally at half the client width, 30 units above the bottom edge
                // of the client area.
                page.Canvas.DrawString(str, font, brush, page.Canvas.ClientSize.Width / 2, page.Canvas.ClientSize.Height - 30, drawFormat2);
            }
        }

        /// <summary>
        /// Forwards to the shared VGlogging logger under the reporting category; pos is a numeric
        /// code locating the call site, and the level defaults to Information unless the caller
        /// passes another one.
        /// </summary>
        private static void global_log_to_file(string message, int pos, long messageloglevel = (long)Constants.logEnum.Information)
        {
            VGlogging.global_log_to_file("reporting", message, pos, messageloglevel);
        }

        /// <summary>
        /// Decides whether a scheduled report is due and sets repmoment to the due moment it found.
        /// Monthly reports use a calendar-month gap. Other types walk back from today through the
        /// weekdays in the freqdef bit mask to the most recent selected day whose execution time
        /// has passed, then compare that day with lastrepmoment to the minute. Only the first
        /// matching day is considered. lastrepmoment is the reportdate from the last log row, or
        /// year 2000 when none exists. When freqdef is 0 or no bit matches, the result is false and
        /// repmoment is left unchanged.
        /// </summary>
        private bool get_last_schedule(ref DateTime repmoment, ref DateTime lastexecutiondate, ref DateTime lastrepmoment, int freqtype, int freqdef, DateTime freqtime)
        {
            //---this method returns false if a standard subscription must NOT be generated
            //---and true if a standard subscription MUST BE generated
            bool mustdo = false;

            // All decisions are made against the local clock at the moment of the call.
            DateTime dtt = DateTime.Now;

            int curday;
            int j, d;
            int i;

            TimeSpan ts;

            // Monthly: lastrepmoment is the stored end of the previous period, which is the last
            // second of a month. If it is the last second of month 4, a run in month 5 gives a gap
            // of 1 and nothing happens, while a run in month 6 gives 2 and triggers.
            if (freqtype == (int)Constants.freqtypeEnum.freqMaand)
            {
                if ((dtt.Year - lastrepmoment.Year) * 12 + (dtt.Month - lastrepmoment.Month) > 1)
                {
                    // One second before the first of the current month, which is the last second
                    // of the previous month; scheduling later derives the month's start from this.
                    repmoment = new DateTime(dtt.Year, dtt.Month, 1, 0, 0, 0).AddSeconds(-1);
                    return true;
                }
                return mustdo;
            }

            // DayOfWeek counts Sunday as 0, so bit 0 of freqdef is Sunday, bit 1 Monday, up to bit
            // 6 Saturday.
            curday = (int)dtt.DayOfWeek;
            // freqdef 0 means no weekday is selected, so a non-monthly report is never due.
            if (freqdef > 0)
            {
                d = freqdef;
                // i is how many days back from today: 0 is today and 6 is the same weekday last
                // week.
                for (i = 0; i <= 6; i++)
                {
                    // Wraps around the start of the week: on Tuesday (2), i = 3 gives -1, which
                    // becomes 6 (Saturday).
                    j = curday - i;
                    if (j < 0) j = j + 7;

                    // Example: freqdef 2 (only Monday) on a Wednesday skips i = 0 and i = 1 and
                    // matches at i = 2, two days ago.
                    if (((d & (1 << j)) > 0))
                    {
                        // Past days are always eligible; today is eligible only once its execution
                        // time has passed.
                        if (i > 0)
                        {
                            // Moves the current timestamp back i days and shifts hour, minute and
                            // second onto the execution time, giving that day at freqtime.
                            repmoment = dtt.AddDays(i * -1).AddHours(freqtime.Hour - dtt.Hour).AddMinutes(freqtime.Minute - dtt.Minute).AddSeconds(freqtime.Second - dtt.Second);
                        }
                        else
                        {
                            {
                                // Compared at minute precision: with freqtime 08:30, today counts
                                // from 08:30 onward.
                                if ((dtt.Hour > freqtime.Hour) || (dtt.Hour == freqtime.Hour && dtt.Minute >= freqtime.Minute))
                                {
                                    // bij weekly: vandaag op goede tijd
                                    repmoment = dtt.AddHours(freqtime.Hour - dtt.Hour).AddMinutes(freqtime.Minute - dtt.Minute).AddSeconds(freqtime.Second - dtt.Second);
                                }
                                else
                                {
                                    // Before today's execution time, the search goes on to earlier
                                    // selected days instead of stopping.
                                    continue;
                                }
                            }
                        }

                        // Field-by-field comparison down to the minute: the candidate is new only
                        // if it is strictly later than the last logged moment, so seconds are
                        // ignored and a moment that is already logged never triggers again.
                        if ((lastrepmoment.Year < repmoment.Year) ||
                            (lastrepmoment.Year == repmoment.Year && lastrepmoment.Month < repmoment.Month) ||
                            (lastrepmoment.Year == repmoment.Year && lastrepmoment.Month == repmoment.Month && lastrepmoment.Day < repmoment.Day) ||
                            (lastrepmoment.Year == repmoment.Year && lastrepmoment.Month == repmoment.Month && lastrepmoment.Day == repmoment.Day && lastrepmoment.Hour < repmoment.Hour) ||
                            (lastrepmoment.Year == repmoment.Year && lastrepmoment.Month == repmoment.Month && lastrepmoment.Day == repmoment.Day && lastrepmoment.Hour == repmoment.Hour && lastrepmoment.Minute < repmoment.Minute)
                            )
                        {
                            // repmoment in the past
                            if (freqtype == (int)Constants.freqtypeEnum.freqXWeek)
                            {
                                // Every-X-weeks reports need more than 7 whole days since the last
                                // logged moment, so a weekday matching in the off week is skipped.
                                ts = repmoment - lastrepmoment;

                                // TimeSpan.Days counts whole days only, so exactly 7 days plus a
                                // few hours still gives 7 and does not trigger.
                                if (ts.Days > 7)
                                    mustdo = true;
                                else
                                    mustdo = false;
                            }
                            else
                                if (freqtype == (int)Constants.freqtypeEnum.freq4Week)
                            {
                                ts = repmoment - lastrepmoment;

                                // Four-weekly reports need more than 21 whole days since the last
                                // run.
                                if (ts.Days > 21)
                                    mustdo = true;
                                else
                                    mustdo = false;
                            }
                            else
                            {
                                // Daily, weekly and any other non-monthly type are due as soon as
                                // the candidate is newer than the last logged moment.
                                mustdo = true;
                            }
                        }
                        else
                            mustdo = false;

                        // Only the most recent selected day is judged; older selected days are
                        // never tried, even when this one is not due.
                        break;
                    }
                }
            }
            // repmoment keeps whatever was last assigned, even when the result is false, and
            // scheduling logs it either way.
            return mustdo;
        }

        /// <summary>
        /// One processing pass on the fixed VisualGroups database. Scheduled reports come first,
        /// then requests, then actual_send_email. Each step has its own try block, so a failure in
        /// one is logged with code 202 and the next step still runs.
        /// </summary>
        private void init_task()
        {
            string generalconnectionstring = get_registry_generalconnectionstring();

            try
            {
                // Produces and logs the due scheduled reports.
                scheduling(generalconnectionstring, "VisualGroups");
            }
            catch (Exception exc)
            {
                global_log_to_file(string.Format("Error in schedule in subscriptiontype {2} for database {0}: {1}", "VisualGroups", exc.Message, (int)Constants.subsEnum.eStandard), 202);
            }

            try
            {
                // Runs second, after scheduled reports have been produced in this pass.
                requests(generalconnectionstring, "VisualGroups");
            }
            catch (Exception exc)
            {
                global_log_to_file(string.Format("Error in schedule in subscriptiontype {2} for database {0}: {1}", "VisualGroups", exc.Message, (int)Constants.subsEnum.eStandard), 202);
            }

            try
            {
                // Runs last in the pass.
                actual_send_email(generalconnectionstring, "VisualGroups");
            }
            catch (Exception exc)
            {
                global_log_to_file(string.Format("Error in schedule in subscriptiontype {2} for database {0}: {1}", "VisualGroups", exc.Message, (int)Constants.subsEnum.eStandard), 202);
            }
        }

        /// <summary>
        /// Replaces livi's contents with each distinct non-null database name found in
        /// svg_ta_queueowners. On failure the error is logged with code 401, and livi may be empty
        /// or partly filled.
        /// </summary>
        private void get_all_clients(ref List<string> livi)
        {
            string generalconnectionstring = get_registry_generalconnectionstring();
            string str;

            // Cleared before querying, so a failed query leaves an empty or partial list rather
            // than stale entries.
            livi.Clear();

            try
            {
                using (SqlConnection conn1 = new SqlConnection(generalconnectionstring))
                {
                    conn1.Open();
                    using (SqlCommand cmdEta = new SqlCommand("select distinct [database] from svg_ta_queueowners", conn1))
                    {
                        cmdEta.CommandType = System.Data.CommandType.Text;

                        // The reader is closed explicitly below after the loop, not through a
                        // using block.
                        SqlDataReader dread = cmdEta.ExecuteReader();

                        if (dread.Read())
                        {
                            do
                            {
                                // Null database names are skipped and never added.
                                if (dread.IsDBNull(0))
                                    str = string.Empty;
                                else
                                {
                                    str = dread.GetString(0);
                                    livi.Add(str);
                                }
                            } while (dread.Read());
                        }
                        dread.Close();
                    }
                }
            }
            catch (Exception exc)
            {
                global_log_to_file(string.Format("Error in get_all_clients (svg_ta_queueowners) : {0}", exc.Message), 401);
            }
        }

        /// <summary>
        /// Reads the datasource value from the VisualGroups key under HKEY_LOCAL_MACHINE, returning
        /// an empty string if the value is missing or anything fails. OpenSubKey returns null for a
        /// missing key, so the next call throws and the error is logged with pos 3.
        /// </summary>
        private string get_registry_datasource()
        {
            long pos = 0;
            string str = string.Empty;

            try
            {
                pos = 1;
                RegistryKey rk = Registry.LocalMachine;
                pos = 2;
                // Opened read-only; only this subkey is closed below, and the hive root object is
                // closed too.
                RegistryKey sk1 = rk.OpenSubKey("SOFTWARE\\Swyx\\VisualGroups", RegistryKeyPermissionCheck.ReadSubTree);
                pos = 3;
                // The default argument makes a missing value come back as an empty string instead
                // of null.
                object o1 = sk1.GetValue("datasource", string.Empty);
                pos = 4;
                str = o1.ToString();
                pos = 5;
                sk1.Close();
                pos = 6;
                rk.Close();
                pos = 7;
            }
            catch (Exception exc)
            {
                // Code 500 marks this reader; 600 and 601 mark the two readers below.
                global_log_to_file(string.Format("Error in getting registryvalue datasource pos {0} error {1}", pos, exc.Message), 500);
            }

            return str;
        }

        /// <summary>
        /// Same pattern as get_registry_datasource, reading installationpath; any failure yields an
        /// empty string and is logged with code 600.
        /// </summary>
        private string get_registry_installationpath()
        {
            long pos = 0;
            string str = string.Empty;

            try
            {
                pos = 1;
                RegistryKey rk = Registry.LocalMachine;
                pos = 2;
                RegistryKey sk1 = rk.OpenSubKey("SOFTWARE\\Swyx\\VisualGroups", RegistryKeyPermissionCheck.ReadSubTree);
                pos = 3;
                object o1 = sk1.GetValue("installationpath", string.Empty);
                pos = 4;
                str = o1.ToString();
                pos = 5;
                sk1.Close();
                pos = 6;
                rk.Close();
                pos = 7;
            }
            catch (Exception exc)
            {
                global_log_to_file(string.Format("Error in getting registryvalue installationpath pos {0} error {1}", pos, exc.Message), 600);
            }

            return str;
        }

        /// <summary>
        /// Same pattern again, reading queuespecialcon; failures yield an empty string and are
        /// logged with code 601.
        /// </summary>
        private string get_registry_specialconnectionstring()
        {
            long pos = 0;
            string str = string.Empty;

            try
            {
                pos = 1;
                RegistryKey rk = Registry.LocalMachine;
                pos = 2;
                RegistryKey sk1 = rk.OpenSubKey("SOFTWARE\\Swyx\\VisualGroups", RegistryKeyPermissionCheck.ReadSubTree);
                pos = 3;
                object o1 = sk1.GetValue("queuespecialcon", string.Empty);
                pos = 4;
                str = o1.ToString();
                pos = 5;
                sk1.Close();
                pos = 6;
                rk.Close();
                pos = 7;
            }
            catch (Exception exc)
            {
                global_log_to_file(string.Format("Error in getting registryvalue queuespecialcon pos {0} error {1}", pos, exc.Message), 601);
            }

            return str;
        }

        /// <summary>
        /// Handles every scheduled report definition in one pass over one open connection. It loads
        /// all definitions, and for each one reads the latest log row, lets get_last_schedule
        /// decide, then builds the period, creates PDFs, sends mail and inserts a new log row. The
        /// first due report requires license_enhanced and triggers update_hanging_lines once. An
        /// exception anywhere after the connection opens ends the whole pass, logged with code 820,
        /// and connection failures are logged with code 890.
        /// </summary>
        private void scheduling(string connectionstring, string database)
        {
            DateTime dt;
            DateTime endtime_report;
            DateTime lastrepmoment;
            DateTime repmoment;

            string attachments;

            List<REPORTSTRUCT> livireport;

            int i;

            bool mustdo;
            bool licens = false;

            try
            {
                using (SqlConnection conn1 = new SqlConnection(connectionstring))
                {
                    conn1.Open();
                    try
                    {
                        // All definitions are read into memory first, so the same connection can
                        // be reused for the per-report queries and inserts below.
                        livireport = new List<REPORTSTRUCT>();

                        // The column order in this SELECT fixes the reader indexes 0 to 20 used
                        // below; reordering it requires renumbering every GetXxx call.
                        using (SqlCommand cmdEta = new SqlCommand("SELECT [reportid],[name],[frequencytype],[frequencydaysofweek],[frequencyexecutiontime],[reportdatetype], [torecipients]  ,[ccrecipients]" +
                                                                                                            " ,[subject] ,[body]    ,[htmllayout] ,[importance]   ,[readconfirmation] ,[attachments]    ,[hiddenattachments]  ,[smtpconfigurationid]" +
                                                                                                            "  ,[language]    ,[starttime_officehours]  ,[endtime_officehours]     ,[interval_in_minutes]   ,[bccrecipients]     " +
                                                                    "FROM [dbo].[svg_ta_reportdefinitions]", conn1))
                        {
                            cmdEta.CommandType = System.Data.CommandType.Text;

                            SqlDataReader dread = cmdEta.ExecuteReader();

                            if (dread.Read())
                            {
                                // lees alle te verwerken reports
                                do
                                {
                                    REPORTSTRUCT reportstr;
                                    reportstr = new REPORTSTRUCT();

                                    // Each NULL gets a neutral default: 0 for numbers, an empty
                                    // string for texts, false for flags.
                                    if (dread.IsDBNull(0))
                                        reportstr.m_reportid = 0;
                                    else
                                        reportstr.m_reportid = dread.GetInt32(0);

                                    if (dread.IsDBNull(1))
                                        reportstr.m_name = string.Empty;
                                    else
                                        reportstr.m_name = dread.GetString(1);

                                    if (dread.IsDBNull(2))
                                        reportstr.m_frequencytype = 0;
                                    else
                                        reportstr.m_frequencytype = dread.GetInt32(2);

                                    if (dread.IsDBNull(3))
                                        reportstr.m_frequencydaysofweek = 0;
                                    else
                                        reportstr.m_frequencydaysofweek = dread.GetInt32(3);

                                    // A missing execution time or office-hours bound defaults to
                                    // the time of reading, not to midnight.
                                    if (dread.IsDBNull(4))
                                        reportstr.m_frequencyexecutiontime = DateTime.Now;
                                    else
                                        reportstr.m_frequencyexecutiontime = dread.GetDateTime(4);

                                    if (dread.IsDBNull(5))
                                        reportstr.m_reportdatetype = 0;
                                    else
                                        reportstr.m_reportdatetype = dread.GetInt32(5);

                                    if (dread.IsDBNull(6))
                                        reportstr.m_torecipients = string.Empty;
                                    else
                                        reportstr.m_torecipients = dread.GetString(6);

                                    if (dread.IsDBNull(7))
                                        reportstr.m_ccrecipients = string.Empty;
                                    else
                                        reportstr.m_ccrecipients = dread.GetString(7);

                                    if (dread.IsDBNull(8))
                                        reportstr.m_subject = string.Empty;
                                    else
                                        reportstr.m_subject = dread.GetString(8);

                                    if (dread.IsDBNull(9))
                                        reportstr.m_body = string.Empty;
                                    else
                                        reportstr.m_body = dread.GetString(9);

                                    if (dread.IsDBNull(10))
                                        reportstr.m_htmllayout = false;
                                    else
                                        reportstr.m_htmllayout = dread.GetBoolean(10);

                                    if (dread.IsDBNull(11))
                                        reportstr.m_importance = false;
                                    else
                                        reportstr.m_importance = dread.GetBoolean(11);

                                    if (dread.IsDBNull(12))
                                        reportstr.m_readconfirmation = false;
                                    else
                                        reportstr.m_readconfirmation = dread.GetBoolean(12);

                                    if (dread.IsDBNull(13))
                                        reportstr.m_attachments = string.Empty;
                                    else
                                        reportstr.m_attachments = dread.GetString(13);

                                    if (dread.IsDBNull(14))
                                        reportstr.m_hiddenattachments = string.Empty;
                                    else
                                        reportstr.m_hiddenattachments = dread.GetString(14);

                                    if (dread.IsDBNull(15))
                                        reportstr.m_smtpconfigurationid = 0;
                                    else
                                        reportstr.m_smtpconfigurationid = dread.GetInt32(15);

                                    if (dread.IsDBNull(16))
                                        reportstr.m_language = 0;
                                    else
                                        reportstr.m_language = dread.GetInt32(16);

                                    if (dread.IsDBNull(17))
                                        reportstr.m_starttime_officehours = DateTime.Now;
                                    else
                                        reportstr.m_starttime_officehours = dread.GetDateTime(17);

                                    if (dread.IsDBNull(18))
                                        reportstr.m_endtime_officehours = DateTime.Now;
                                    else
                                        reportstr.m_endtime_officehours = dread.GetDateTime(18);

                                    if (dread.IsDBNull(19))
                                        reportstr.m_interval_in_minutes = 0;
                                    else
                                        reportstr.m_interval_in_minutes = dread.GetInt32(19);

                                    if (dread.IsDBNull(20))
                                        reportstr.m_bccrecipients = string.Empty;
                                    else
                                        reportstr.m_bccrecipients = dread.GetString(20);

                                    // Empty request and id -1 mark a scheduled run, not one from a
                                    // report request.
                                    reportstr.m_request = string.Empty;
                                    reportstr.m_requestid = -1;
                                    livireport.Add(reportstr);

                                } while (dread.Read());
                            }
                            dread.Close();

                            // The loop walks the definitions in the order the SELECT returned
                            // them.
                            if (livireport.Count > 0)
                            {
                                // voor ieder report nagaan of hij moet worden uitgebracht
                                for (i = 0; i < livireport.Count; i++)
                                {
                                    // Shared field set per report before any localized text is
                                    // produced for it.
                                    globlanguage = livireport[i].m_language;

                                    global_log_to_file(string.Format("Language = {0}", globlanguage), 2712, (int)Constants.logEnum.Insert);

                                    // Year-2000 defaults stand for "never run": if no log row
                                    // exists, any candidate moment is newer, and the monthly gap
                                    // is far above 1.
                                    DateTime lastexecutiondate = new DateTime(2000, 1, 1, 01, 01, 01);
                                    repmoment = new DateTime(2000, 1, 1, 01, 01, 01);
                                    lastrepmoment = new DateTime(2000, 1, 1, 01, 01, 01);

                                    // bepaal datum laatste export voor desbetreffende report

                                    using (SqlCommand cmdEta2 = new SqlCommand("select top 1 [executiondatetime] , [reportdate] from dbo.svg_ta_reportlogs where [reportid] = @reportid order by [executiondatetime] DESC", conn1))
                                    {
                                        // Only the newest log row by execution time is read; its
                                        // reportdate is the due moment that was last handled.
                                        cmdEta2.CommandType = System.Data.CommandType.Text;
                                        cmdEta2.Parameters.AddWithValue("@reportid", livireport[i].m_reportid);

                                        dread = cmdEta2.ExecuteReader();

                                        if (dread.Read())
                                        {
                                            if (!dread.IsDBNull(0))
                                                lastexecutiondate = dread.GetDateTime(0);

                                            // A NULL reportdate keeps the year-2000 default, so
                                            // the report is treated as never produced.
                                            if (!dread.IsDBNull(1))
                                                lastrepmoment = dread.GetDateTime(1);
                                        }
                                    }
                                    dread.Close();

                                    global_log_to_file(string.Format("last date {0} {1} lastrepmoment {2} {3}", lastexecutiondate.ToShortDateString(), lastexecutiondate.ToShortTimeString(),
                                        lastrepmoment.ToShortDateString(), lastrepmoment.ToShortTimeString()), 800, (int)Constants.logEnum.Insert);

                                    // bepaal de laatste mogelijk executie-moment van het report, de repmoment

                                    mustdo = get_last_schedule(ref repmoment, ref lastexecutiondate, ref lastrepmoment,
                                        livireport[i].m_frequencytype, livireport[i].m_frequencydaysofweek, livireport[i].m_frequencyexecutiontime);

                                    // Logged whether or not the report is due, together with the
                                    // repmoment that was found.
                                    global_log_to_file(string.Format("get_last_schedule: rep moment {0} {1} must do {2}", repmoment.ToShortDateString(), repmoment.ToShortTimeString(), mustdo), 801, (int)Constants.logEnum.Insert);

                                    global_log_to_file(string.Format("mustdo = {0}", mustdo), 802, (int)Constants.logEnum.Insert);

                                    // als mustdo dan een rapport genereren

                                    if (mustdo)
                                    {
                                        // pin licenties op eerste event
                                        if (licens == false)
                                        {
                                            // A missing license stops the whole loop at the first
                                            // due report, so no later definition is produced in
                                            // this pass either.
                                            if (!license_enhanced)
                                                break;

                                            // Runs at most once per pass, before the first due
                                            // report is produced.
                                            update_hanging_lines();

                                            licens = true;
                                        }

                                        // Start-of-period fallback; it stays this fixed value only
                                        // for frequency types that none of the branches below
                                        // handle.
                                        dt = new DateTime(2011, 10, 1, 00, 00, 00);
                                        endtime_report = repmoment;


                                        // Monthly: repmoment is the last second of the previous
                                        // month, so the period runs from that month's first day at
                                        // 00:00:00 to its last second.
                                        if (livireport[i].m_frequencytype == (int)Constants.freqtypeEnum.freqMaand)
                                        {
                                            dt = new DateTime(endtime_report.Year, endtime_report.Month, 1, 0, 0, 0);
                                        }
                                        else
                                        {

                                            // Report date type 1 moves the end back to the last
                                            // second of the day before repmoment: 08:30:00 minus 8
                                            // hours, 30 minutes and 1 second gives 23:59:59 of the
                                            // previous day.
                                            if (livireport[i].m_reportdatetype == 1)
                                            {
                                                // "previous day" ?
                                                endtime_report = repmoment.AddHours(-1 * repmoment.Hour).AddMinutes(-1 * repmoment.Minute).AddSeconds(-1 * (repmoment.Second + 1));
                                            }

                                            // Daily: the start is midnight of the end's day. With
                                            // type 1 that covers the whole previous day; otherwise
                                            // it runs from today's midnight up to repmoment.
                                            if (livireport[i].m_frequencytype == (int)Constants.freqtypeEnum.freqDag)
                                            {
                                                // daily
                                                dt = endtime_report.AddHours(-1 * endtime_report.Hour).AddMinutes(-1 * endtime_report.Minute).AddSeconds(-1 * endtime_report.Second);
                                            }

                                            // Weekly: an end of 23:59:59 minus 7 days plus 1
                                            // second gives 00:00:00 six days earlier, seven full
                                            // days in total.
                                            if (livireport[i].m_frequencytype == (int)Constants.freqtypeEnum.freqWeek)
                                            {
                                                // weekly: een week
                                                dt = endtime_report.AddDays(-7).AddSeconds(+1);
                                            }

                                            // Same rule over 14 days.
                                            if (livireport[i].m_frequencytype == (int)Constants.freqtypeEnum.freqXWeek)
                                            {
                                                // laatste twee weken
                                                dt = endtime_report.AddDays(-14).AddSeconds(+1);
                                            }

                                            // Same rule over 28 days.
                                            if (livireport[i].m_frequencytype == (int)Constants.freqtypeEnum.freq4Week)
                                            {
                                                // laatste vier weken
                                                dt = endtime_report.AddDays(-28).AddSeconds(+1);
                                            }
                                        }

                                        global_log_to_file(string.Format("Reporting time from {0}-{1}-{2} {3}:{4}:{5} till {6}-{7}-{8} {9}:{10}:{11} \n based on repmoment {12}-{13}-{14} {15}:{16}:{17} reportdatedefinition {18} frequency {19}.",
                                            dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second,
                                            endtime_report.Year, endtime_report.Month, endtime_report.Day, endtime_report.Hour, endtime_report.Minute, endtime_report.Second,
                                            repmoment.Year, repmoment.Month, repmoment.Day, repmoment.Hour, repmoment.Minute, repmoment.Second,
                                            livireport[i].m_reportdatetype, livireport[i].m_frequencytype), 805, (int)Constants.logEnum.Insert);

                                        // Reset per report; create_pdfs appends the generated file
                                        // names to it, and the mail sender takes them as
                                        // attachments.
                                        attachments = string.Empty;

                                        // maak pdfdocument(s) en zet in attachment-string

                                        create_pdfs(livireport[i], dt, endtime_report, ref attachments, database, connectionstring, true);

                                        // stuur mail
                                        send_email_via_w2asmtpserver_new(conn1, livireport[i], attachments, connectionstring, database, dt, endtime_report);

                                        // log dat rapport verstuurd is
                                        try
                                        {
                                            // This row is what the next pass reads back, so it is
                                            // written only after the PDFs and mail calls return.
                                            using (SqlCommand cmdLog = new SqlCommand("insert into [svg_ta_reportlogs] (reportid, executiondatetime, reportdate) VALUES (@reportid, getdate(), @reportdate)", conn1))
                                            {
                                                cmdLog.CommandType = System.Data.CommandType.Text;
                                                cmdLog.Parameters.AddWithValue("@reportid", livireport[i].m_reportid);
                                                // Rebuilt from its parts so fractions of a second
                                                // are dropped; the stored value is repmoment, the
                                                // due moment, not the period end.
                                                cmdLog.Parameters.AddWithValue("@reportdate", new DateTime(repmoment.Year, repmoment.Month, repmoment.Day, repmoment.Hour, repmoment.Minute, repmoment.Second));
                                                cmdLog.ExecuteNonQuery();
                                            }
                                        }
                                        catch (Exception exc)
                                        {
                                            // A failed insert is only logged; the next pass then
                                            // reads the older log row again and get_last_schedule
                                            // decides from that.
                                            global_log_to_file(string.Format("Execute error in inserting reportlog: {0} ", exc.Message), 810);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        // Catches failures from reading, PDF creation or mailing; the remaining
                        // definitions are then skipped for this pass.
                        global_log_to_file(string.Format("Exception: Problem in report part 1: {0} ", exc.Message), 820);
                    }
                }
            }
            catch (Exception exc)
            {
                // Reached mainly when the connection cannot be opened.
                global_log_to_file(string.Format("Exception: Problem with report: {0} ", exc.Message), 890);
            }
        }

        // one row of svg_sp_queuepdfreport: col 0 queuenameid (report type 1 only), then the texts of the columns
        public struct STATQUEUE
        {
            /// <summary>
            /// Filled from the first result column for report type 1 and set to 0 for all other
            /// types.
            /// </summary>
            public int queuenameid;
            /// <summary>
            /// Text columns in result order after replace_svgtag; NULLs become empty strings, and
            /// statqueuestring7 is empty when that column is missing or unreadable.
            /// </summary>
            public string statqueuestring0, statqueuestring1, statqueuestring2, statqueuestring3, statqueuestring4, statqueuestring5, statqueuestring6, statqueuestring7;
        }

        // one row of svg_ta_reportdefinitions (+ svg_ta_reportrequests for requests)
        public struct REPORTSTRUCT
        {
            /// <summary>
            /// Key used to find and insert svg_ta_reportlogs rows for this definition.
            /// </summary>
            public int m_reportid;
            public string m_name;
            /// <summary>
            /// Compared against Constants.freqtypeEnum to pick the scheduling rule and the period
            /// length.
            /// </summary>
            public int m_frequencytype;
            /// <summary>
            /// Weekday bit mask, with bit 0 for Sunday through bit 6 for Saturday; 0 means no
            /// non-monthly run is ever due.
            /// </summary>
            public int m_frequencydaysofweek;
            /// <summary>
            /// Only hour, minute and second are used; the date part is ignored.
            /// </summary>
            public DateTime m_frequencyexecutiontime;
            /// <summary>
            /// Value 1 moves the period end to the last second of the day before the due moment.
            /// </summary>
            public int m_reportdatetype;
            /// <summary>
            /// Mail addressing and content fields, empty when NULL in the table.
            /// </summary>
            public string m_torecipients, m_ccrecipients, m_bccrecipients, m_subject, m_body;
            /// <summary>
            /// Mail flags, false when NULL.
            /// </summary>
            public bool m_htmllayout, m_importance, m_readconfirmation;
            /// <summary>
            /// Attachment texts read from the definition row; the generated PDF names are collected
            /// separately by create_pdfs.
            /// </summary>
            public string m_attachments, m_hiddenattachments;
            /// <summary>
            /// Selects the outgoing mail configuration; 0 when NULL.
            /// </summary>
            public int m_smtpconfigurationid;
            /// <summary>
            /// Copied into the shared language field before the report is processed and passed on
            /// to the stored procedure.
            /// </summary>
            public int m_language;
            /// <summary>
            /// Office-hours bounds passed to the stored procedure; they default to the reading time
            /// when NULL.
            /// </summary>
            public DateTime m_starttime_officehours, m_endtime_officehours;
            public int m_interval_in_minutes;
            /// <summary>
            /// Empty for scheduled reports.
            /// </summary>
            public string m_request;
            /// <summary>
            /// -1 for scheduled reports.
            /// </summary>
            public int m_requestid;
        }
    }
}
