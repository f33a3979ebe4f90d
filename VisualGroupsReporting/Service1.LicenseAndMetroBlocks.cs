/*
 * Lays out PDF tables for a report and checks the report license against a web page.
 * create_griddefaults sets up the column widths of a caller's grid. checklicense reads a license
 * URL from the settings table, downloads the page and compares the value it returns with a SHA-1
 * hash built from today's date. create_metroblocks draws a coloured headline bar and then a
 * two-row strip of six square tiles onto a page. It advances the caller's y by reference so the
 * next block is drawn below it. Errors go to global_log_to_file with numeric codes, and the
 * database connection string comes from get_registry_generalconnectionstring.
 */
using System;
using System.Data;
using System.Linq;
using System.ServiceProcess;
using System.Text;
using System.Data.SqlClient;
using System.Drawing;
using System.Net.Mail;
using System.Net;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Sockets = System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Net.Security;
using Spire.Pdf;
using Spire.Pdf.Grid;
using Spire.Pdf.Graphics;
using System.Drawing.Drawing2D;
using PdfGraphicsUnit = Spire.Pdf.Graphics.PdfGraphicsUnit;
using System.Net.Http;
using System.Windows.Forms.DataVisualization.Charting;

namespace EvvaNia
{
    public partial class Service1 : ServiceBase
    {
        /// <summary>
        /// Adds repcolumns columns: the first is 1.75 × gridwidth wide, the rest are 2 × gridwidth
        /// for 3 or 4 columns and 1 × gridwidth otherwise. For example, 4 columns with gridwidth 50
        /// give 87.5, 100, 100 and 100.
        /// </summary>
        private void create_griddefaults(PdfGrid grid, int repcolumns, float gridwidth, float gridwidth1)
        {
            try
            {
                grid.Columns.Add(repcolumns);
                grid.Style.CellPadding = new PdfPaddings(4, 0, 4, 0);
                for (int i = 0; (i < repcolumns); i++)
                {
                    // The 3- and 4-column branches set the same widths, and the third branch
                    // catches every other count, so exactly one branch applies to each column.
                    if (repcolumns == 3)
                    {
                        if (i == 0)
                        {
                            grid.Columns[i].Width = (gridwidth * 1.75f);
                        }
                        else
                        {
                            grid.Columns[i].Width = (gridwidth * 2f);
                        }
                    }
                    if (repcolumns == 4)
                    {
                        if (i == 0)
                        {
                            grid.Columns[i].Width = (gridwidth * 1.75f);
                        }
                        else
                        {
                            grid.Columns[i].Width = (gridwidth * 2f);
                        }
                    }

                    if ((repcolumns != 4) && (repcolumns != 3))
                    {
                        if (i == 0)
                        {
                            grid.Columns[i].Width = gridwidth * 1.75f;
                        }
                        else
                        {
                            grid.Columns[i].Width = gridwidth;
                        }
                    }
                }//for
            }
            catch (Exception ex)
            {
                // Any failure, for example a zero or negative repcolumns rejected by Columns.Add,
                // is only logged, and the grid is left partly set up.
                global_log_to_file(string.Format("Error in create_griddefaults {0}", ex.Message), 120, 0);
            }
        }

        /// <summary>
        /// Returns true only when the downloaded page has the marker text and its &lt;crypt&gt;
        /// value equals the lowercase hex SHA-1 of today's date string; every other outcome,
        /// including any exception, returns false.
        /// </summary>
        private bool checklicense()
        {
            global_log_to_file("Start check license via aspx", 9623, 4);
            SqlDataReader owncrypt;
            string SqlStrlicenseurl = string.Empty;
            try
            {
                int wismocount = 0;
                string sqlstrconnection = get_registry_generalconnectionstring();
                try
                {
                    using (SqlConnection sqlconnection = new SqlConnection(sqlstrconnection))
                    {
                        sqlconnection.Open();
                        // The license URL is only read when at least one setting row with this
                        // name exists; otherwise SqlStrlicenseurl stays empty and the default URL
                        // below is used.
                        using (SqlCommand sqlcommand = new SqlCommand(((string)("select count(*) from svg_ta_globalsettings where settingname= \'swyxusername\'")),
                                sqlconnection))
                        {
                            sqlcommand.CommandType = CommandType.Text;
                            wismocount = Convert.ToInt32(sqlcommand.ExecuteScalar());
                        }

                        if (wismocount > 0)
                        {
                            SqlCommand sqlcommand1 = new SqlCommand(((string)("select settingvalue from svg_ta_globalsettings where settingname= \'reportlicenseurl\'")),
                                sqlconnection);
                            using (sqlcommand1)
                            {
                                sqlcommand1.CommandType = CommandType.Text;
                                owncrypt = sqlcommand1.ExecuteReader();
                                // A missing row or a NULL value leaves the URL empty, which also
                                // leads to the default URL.
                                if (owncrypt.Read() && !owncrypt.IsDBNull(0))
                                {
                                    SqlStrlicenseurl = owncrypt.GetString(0);
                                }
                            }
                        }
                        sqlconnection.Close();
                    }//using

                }
                catch (Exception ex)
                {
                    // Database errors are logged but not rethrown, so the check still goes on with
                    // the default URL.
                    global_log_to_file(string.Format("Select error in svg_ta_globalsettings: {0} ", ex.Message), 6001, 0);
                }
                // The stored URL gets the query string appended with a leading '?', so it must not
                // already contain a query. In both cases the registry data source is passed as a
                // parameter.
                if (SqlStrlicenseurl == string.Empty)
                {
                    SqlStrlicenseurl = String.Format("http://localhost/visualgroups/ecrvg.aspx?rid=9398517249&function=100&datasource={0}", get_registry_datasource());
                }
                else
                {
                    SqlStrlicenseurl = SqlStrlicenseurl + String.Format("?rid=9398517249&function=100&datasource={0}", get_registry_datasource());
                }                

                global_log_to_file(SqlStrlicenseurl, 6002, 4);
                using (WebClient wc = new WebClient())
                {
                    // A download failure throws into the outer catch, so the method returns false.
                    string result = wc.DownloadString(SqlStrlicenseurl);
                    global_log_to_file(result, 9624, 4);
                    // Without the marker text the response is ignored and the method falls through
                    // to return false.
                    if (result.IndexOf("Validenhancedlicense") >= 0)
                    {
                        int start = result.IndexOf("<crypt>");
                        int end = result.IndexOf("</crypt>");
                        // Both tags are seven characters long, so start + 7 is the first character
                        // of the content. Requiring end > start + 7 rejects a missing closing tag
                        // and an empty value.
                        if ((start >= 0) && (end > (start + 7)))
                        {
                            string backecrvgstring = result.Substring(start + 7, end - start - 7);
                            byte[] result1;
                            DateTime iDT = DateTime.Now;
                            ;
                            // The string uses DateTime.Now, so the local month, year and day (no
                            // zero padding) enter the hash. The server's value therefore matches
                            // only on the same calendar day.
                            string checkstring = string.Format("LICENSE_SECRET_A{0}LICENSE_SECRET_B{1}LICENSE_SECRET_C{2}LICENSE_SECRET_D", iDT.Month, iDT.Year, iDT.Day);
                            SHA1CryptoServiceProvider testsha = new SHA1CryptoServiceProvider();
                            result1 = testsha.ComputeHash(Encoding.UTF8.GetBytes(checkstring));
                            StringBuilder sb = new StringBuilder();
                            for (int i = 0; (i < result1.Length); i++)
                            {
                                // "x2" writes each of the 20 hash bytes as two lowercase hex
                                // digits, giving a 40-character string. The comparison below is
                                // case-sensitive, so an uppercase reply would not match.
                                sb.Append(result1[i].ToString("x2"));
                            }
                            
                            global_log_to_file(string.Format("owncrypt X{0}X backform ecrvg X{1}X", sb.ToString(), backecrvgstring), 6003, 4);
                            if (sb.ToString() == backecrvgstring)
                            {
                                global_log_to_file("End check license via aspx valid!", 9625, 4);
                                return true;
                            }
                        }
                    }
                }
                global_log_to_file("End check license via aspx", 9625, 4);
            }
            catch (Exception ex)
            {
                global_log_to_file(string.Format("Exception in checklicense {0}", ex.Message), 9626, 0);
            }
            // Reached after any failed comparison, a missing marker or tags, or a caught
            // exception.
            return false;
        }
        /// <summary>
        /// Draws at x = block_w_col1, the width of the 1.75 share out of 7.75 of the page. This
        /// lines the block up with grids whose first column uses the same 1.75 ratio. On return, y
        /// has moved down by 35 for the headline plus one tile height plus 10.
        /// </summary>
        private void create_metroblocks(PdfPageBase page, string headtext, STATQUEUE stattotal, STATQUEUE metroblockheader, ref float y, float x, int queuenameid)
        {
            PdfBrush greenbrush = PdfBrushes.Black;

            SizeF ss = page.Canvas.ClientSize;
            PdfTrueTypeFont trueTypeFont2 = new PdfTrueTypeFont(new Font("Calibri", 24, FontStyle.Bold));

            PdfTrueTypeFont trueTypeFont3 = new PdfTrueTypeFont(new Font("Calibri", 14, System.Drawing.FontStyle.Bold));

            // For example, a client width of 515 gives block_w_col1 ≈ 116.3, and the headline
            // width below is 515 × 6 / 7.75 ≈ 398.7.
            float block_w_col1 = ss.Width * 1.75f / (1.75f + 6);
            float block_h;
            float block_w;

            PdfPen pen = new PdfPen(PdfRGBColor.White, 0.2f);//weißer "Strich" innen bei block-Headline
            PdfPen pen2 = new PdfPen(PdfRGBColor.DarkGray, 0.2f);//Rand um block-Headline

            //Headline 
            PdfGrid grid2 = new PdfGrid();
            grid2.Style.CellPadding = new PdfPaddings(0, 0, 0, 0);
            grid2.Columns.Add(1);
            grid2.Columns[0].Width = (ss.Width * 6 / (1.75f + 6));
            PdfGridRow row2 = grid2.Rows.Add();
            grid2.Rows[0].Height = (35);
            row2.Style.BackgroundBrush = PdfBrushes.DarkGray;
            row2.Style.TextPen = pen;
            row2.Style.TextBrush = PdfBrushes.White;
            // A queuenameid of -1 means no queue colour lookup is done, and the headline stays
            // dark grey.
            if (queuenameid == -1)
            {
                row2.Cells[0].Style.BackgroundBrush = row2.Style.BackgroundBrush = PdfBrushes.DarkGray; //unknown
            }
            else
            {
                PdfSolidBrush brshColorBg;
                string queuename = string.Empty;
                string sqlstrconnection = get_registry_generalconnectionstring();
                using (SqlConnection sqlconnection = new SqlConnection(sqlstrconnection))
                {
                    sqlconnection.Open();
                    using (SqlCommand sqlcommand = new SqlCommand("SELECT queuecolorbg from svg_ta_queuenames where queuenameid = @queuenameid",
                        sqlconnection))
                    {
                        sqlcommand.Parameters.AddWithValue("@queuenameid", queuenameid);
                        // The colour is stored as one decimal number RRRGGGBBB. For example,
                        // 107176054 gives R = 107, G = 176 and B = 54. If no row matches,
                        // ExecuteScalar returns null, which Convert turns into 0, giving black.
                        long queueiconcolor= Convert.ToInt32(sqlcommand.ExecuteScalar());
                        brshColorBg = new PdfSolidBrush(new PdfRGBColor((byte)(queueiconcolor / 1000000), (byte)((queueiconcolor / 1000) % 1000), (byte)(queueiconcolor % 1000)));
                        row2.Cells[0].Style.BackgroundBrush = row2.Style.BackgroundBrush = brshColorBg;
                    }
                }
            }

            row2.Cells[0].StringFormat = new PdfStringFormat(PdfTextAlignment.Center);
            row2.Cells[0].Style.Borders.All = pen2;
            row2.Cells[0].Value = headtext;
            row2.Cells[0].Style.Font = trueTypeFont2;
            grid2.Draw(page, new PointF((block_w_col1), (y)));
            // Moves y below the fixed 35-point headline so the tiles start right under it.
            y = y + 35;


            //Header

            ss = page.Canvas.ClientSize;

            // 46.5 is 6 × 7.75, so six tiles of this width add up exactly to the headline width.
            // With width 515, each tile is ≈ 66.45.
            block_w = ss.Width * 6 / 46.5f;
            block_h = block_w; //das quadrat

            PdfPen greenpen = new PdfPen(PdfRGBColor.Black, 0.2f);
            PdfTrueTypeFont trueTypeFont4 = new PdfTrueTypeFont(new Font("Calibri", 24, FontStyle.Bold));
            
            //grün
            PdfRGBColor pdfcolor2 = new PdfRGBColor(107, 176, 54);
            PdfSolidBrush brush2 = new PdfSolidBrush(pdfcolor2);
            PdfPen pen6 = new PdfPen(pdfcolor2, 0.2f);

            //rot
            PdfRGBColor pdfcolorred = new PdfRGBColor(244, 28, 84);
            PdfSolidBrush brushred = new PdfSolidBrush(pdfcolorred);
            PdfPen penred = new PdfPen(pdfcolorred, 0.2f);

            //olivgrün
            PdfRGBColor pdfcolororive = new PdfRGBColor(168, 191, 18);
            PdfSolidBrush brusholive = new PdfSolidBrush(pdfcolororive);
            PdfPen penolive = new PdfPen(pdfcolororive, 0.2f);


            //orange
            PdfRGBColor pdfcolor3 = new PdfRGBColor(255, 194, 0);
            PdfSolidBrush brush3 = new PdfSolidBrush(pdfcolor3);
            PdfPen pen7 = new PdfPen(pdfcolor3, 0.2f);

            //lila
            PdfRGBColor pdfcolor4 = new PdfRGBColor(229, 227, 233);
            PdfSolidBrush brush4 = new PdfSolidBrush(pdfcolor4);
            PdfPen pen8 = new PdfPen(pdfcolor4, 0.2f);

            //weiß
            PdfRGBColor pdfcolor5 = new PdfRGBColor(249, 249, 249);
            PdfSolidBrush brush5 = new PdfSolidBrush(pdfcolor5);
            PdfPen pen9 = new PdfPen(pdfcolor5, 0.2f);

            //blau
            PdfRGBColor pdfcolor6 = new PdfRGBColor(0, 191, 255);
            PdfSolidBrush brush6 = new PdfSolidBrush(pdfcolor6);
            PdfPen pen10 = new PdfPen(pdfcolor6, 0.2f);
            
            block_w = ss.Width * 6 / 46.5f;
            float quadratline = block_w;

            PdfGrid grid = new PdfGrid();
            grid.Columns.Add(6);
            grid.Columns[0].Width = block_w;
            grid.Columns[1].Width = block_w;
            grid.Columns[2].Width = block_w;
            grid.Columns[3].Width = block_w;
            grid.Columns[4].Width = block_w;
            grid.Columns[5].Width = block_w;

            
            PdfGridRow row = grid.Rows.Add();
            // The two rows have heights of 24/54 and 30/54 of the tile width. These add up to one
            // full width, so each column forms a square.
            grid.Rows[0].Height = quadratline * 24 / 54;
            row.Style.BackgroundBrush = PdfBrushes.White;
            row.Style.TextPen = pen;
            row.Style.TextBrush = PdfBrushes.White;

            row.Cells[0].Style.BackgroundBrush = brush2;
            row.Cells[0].Value = $"{stattotal.statqueuestring1}";
            row.Cells[0].StringFormat = new PdfStringFormat(PdfTextAlignment.Center, PdfVerticalAlignment.Middle);
            // This later assignment wins, so the first tile ends up blue, not green.
            row.Cells[0].Style.BackgroundBrush = brush6;
            row.Cells[0].Style.Borders.All = pen10;
            row.Cells[0].Style.Font = trueTypeFont4;

            row.Cells[1].Style.BackgroundBrush = brush2;
            row.Cells[1].Value = $"{stattotal.statqueuestring2}";
            row.Cells[1].StringFormat = new PdfStringFormat(PdfTextAlignment.Center, PdfVerticalAlignment.Middle);
            row.Cells[1].Style.BackgroundBrush = brush2;
            row.Cells[1].Style.Borders.All = pen6;
            row.Cells[1].Style.Font = trueTypeFont4;

            row.Cells[2].Style.BackgroundBrush = brushred;
            row.Cells[2].Value = $"{stattotal.statqueuestring3}";
            row.Cells[2].StringFormat = new PdfStringFormat(PdfTextAlignment.Center, PdfVerticalAlignment.Middle);
            row.Cells[2].Style.BackgroundBrush = brushred;
            row.Cells[2].Style.Borders.All = penred;
            row.Cells[2].Style.Font = trueTypeFont4;

            row.Cells[3].Style.BackgroundBrush = brusholive;
            row.Cells[3].Value = $"{stattotal.statqueuestring4}";
            row.Cells[3].StringFormat = new PdfStringFormat(PdfTextAlignment.Center, PdfVerticalAlignment.Middle);
            row.Cells[3].Style.BackgroundBrush = brusholive;
            row.Cells[3].Style.Borders.All = penolive;
            row.Cells[3].Style.Font = trueTypeFont4;

            row.Cells[4].Style.BackgroundBrush = brush3;
            row.Cells[4].Value = $"{stattotal.statqueuestring5}";
            row.Cells[4].StringFormat = new PdfStringFormat(PdfTextAlignment.Center, PdfVerticalAlignment.Middle);
            row.Cells[4].Style.BackgroundBrush = brush3;
            row.Cells[4].Style.Borders.All = pen7;
            row.Cells[4].Style.Font = trueTypeFont4;

            row.Cells[5].Style.BackgroundBrush = brush4;
            row.Cells[5].Value = $"{stattotal.statqueuestring6}";
            row.Cells[5].StringFormat = new PdfStringFormat(PdfTextAlignment.Center, PdfVerticalAlignment.Middle);
            row.Cells[5].Style.BackgroundBrush = brush4;
            row.Cells[5].Style.Borders.All = pen8;
            // The sixth tile has a pale background, so its text is drawn black, not white like the
            // others.
            row.Cells[5].Style.TextPen = greenpen;
            row.Cells[5].Style.TextBrush = PdfBrushes.Black;
            row.Cells[5].Style.Font = trueTypeFont4;


            // Drawn at the same y as the top row of the squares; the second grid below is offset
            // by the top row's height.
            grid.Draw(page, new PointF((block_w_col1), (y)));


            //Inhalte
            PdfGrid grid1 = new PdfGrid();
            grid1.Columns.Add(6);
            grid1.Columns[0].Width = block_w;
            grid1.Columns[1].Width = block_w;
            grid1.Columns[2].Width = block_w;
            grid1.Columns[3].Width = block_w;
            grid1.Columns[4].Width = block_w;
            grid1.Columns[5].Width = block_w;

            PdfGridRow row11 = grid1.Rows.Add();
            // The lower row takes the remaining 30/54 of the square and holds the smaller 10-point
            // captions.
            grid1.Rows[0].Height = quadratline * 30 / 54;

            PdfTrueTypeFont trueTypeFont = new PdfTrueTypeFont(new Font("Calibri", 10, System.Drawing.FontStyle.Regular));
            row11.Style.Font = trueTypeFont;
            row11.Style.TextPen = pen;
            row11.Style.TextBrush = PdfBrushes.White;
            // "<br>" markers in the captions are turned into line breaks so a caption can span
            // several lines. A null caption would throw here.
            row11.Cells[0].Value = $"{metroblockheader.statqueuestring1.Replace("<br>", "\n")}";
            row11.Cells[0].StringFormat = new PdfStringFormat(PdfTextAlignment.Center, PdfVerticalAlignment.Top);
            row11.Cells[0].Style.BackgroundBrush = brush6;
            row11.Cells[0].Style.Borders.All = pen10;

            row11.Cells[1].Value = $"{metroblockheader.statqueuestring2.Replace("<br>", "\n")}";
            row11.Cells[1].StringFormat = new PdfStringFormat(PdfTextAlignment.Center, PdfVerticalAlignment.Top);
            row11.Cells[1].Style.BackgroundBrush = brush2;
            row11.Cells[1].Style.Borders.All = pen6;

            row11.Cells[2].Style.BackgroundBrush = brushred;
            row11.Cells[2].Value = $"{metroblockheader.statqueuestring3.Replace("<br>", "\n")}";
            row11.Cells[2].StringFormat = new PdfStringFormat(PdfTextAlignment.Center, PdfVerticalAlignment.Top);
            row11.Cells[2].Style.BackgroundBrush = brushred;
            row11.Cells[2].Style.Borders.All = penred;

            row11.Cells[3].Style.BackgroundBrush = brusholive;
            row11.Cells[3].Value = $"{metroblockheader.statqueuestring4.Replace("<br>", "\n")}";
            row11.Cells[3].StringFormat = new PdfStringFormat(PdfTextAlignment.Center, PdfVerticalAlignment.Top);
            row11.Cells[3].Style.BackgroundBrush = brusholive;
            row11.Cells[3].Style.Borders.All = penolive;

            row11.Cells[4].Style.BackgroundBrush = brush3;
            row11.Cells[4].Value = $"{metroblockheader.statqueuestring5.Replace("<br>", "\n")}";
            row11.Cells[4].StringFormat = new PdfStringFormat(PdfTextAlignment.Center, PdfVerticalAlignment.Top);
            row11.Cells[4].Style.BackgroundBrush = brush3;
            row11.Cells[4].Style.Borders.All = pen7;

            row11.Cells[5].Style.BackgroundBrush = brush4;
            row11.Cells[5].Value = $"{metroblockheader.statqueuestring6.Replace("<br>", "\n")}";
            row11.Cells[5].StringFormat = new PdfStringFormat(PdfTextAlignment.Center, PdfVerticalAlignment.Top);
            row11.Cells[5].Style.BackgroundBrush = brush4;
            row11.Cells[5].Style.Borders.All = pen8;
            row11.Cells[5].Style.TextPen = greenpen;
            row11.Cells[5].Style.TextBrush = PdfBrushes.Black;
            // The offset y + quadratline × 24 / 54 puts this row right under the number row,
            // matching its height.
            grid1.Draw(page, new PointF((block_w_col1), (y + quadratline * 24 / 54)));


            // Moves y past the full square plus a 10-point gap, so the caller can stack the next
            // block or table below.
            y = y + block_w + 10;

        }
    }
}
