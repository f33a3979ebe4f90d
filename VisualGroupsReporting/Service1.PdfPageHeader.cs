/*
 * Draws the top header of a PDF report page with Spire.Pdf. A left column stacks localized labels
 * from get_tekst with their values: the report frequency, the mode text, and the start, end and
 * generation times. A large title and the metro blocks go in a right-hand column, followed by a
 * full-width dark gray rule. The caller passes y by reference and reads it back as the vertical
 * position where body content may start. Any exception is logged and swallowed, so y can come back
 * at a partial position.
 */
using System;
using System.ServiceProcess;
using System.Net.Sockets;
using System.Configuration.Install;
using System.Xml; // XmlDocument voor Language
using System.IO.Compression;
#region spirebegin
using Spire.Pdf;
using Spire.Pdf.Graphics;
using System.Drawing;
using System.Net.Mail;
using System.Net.NetworkInformation;
#endregion spirebegin

namespace EvvaNia
{
    public partial class Service1 : ServiceBase
    {
        private void create_header(PdfPageBase page, PdfMargins margin, ref float y, ref float pageindheight, ref float pageindwidth, DateTime starttime, DateTime endtime, int frequency, string headtext, STATQUEUE stattotal, STATQUEUE metroblockheader, string bedrijfslogo, float y_bedrijfslogo, float zoom_bedrijfslogo, int queuenameid, bool schedulemode)
        {
            try
            {
                // The incoming y is overwritten, so only the value written back matters to the
                // caller.
                y = 10;
                // This column sits 1.75/7.75 of the page width in; a 595-point-wide client area
                // gives about 134.4, clearing the label column drawn at x 0.
                float x = page.Canvas.ClientSize.Width * 1.75f / 7.75f;
                string freqtekst;
                // Frequency 4 selects text 3 and 1 selects text 2; every other value, including 0
                // and negatives, falls through to text 1.
                if (frequency == 4)
                {
                    // YEAR
                    freqtekst = get_tekst(3);
                }
                else if (frequency == 1)
                {
                    // DAY
                    freqtekst = get_tekst(2);
                }
                else
                {
                    freqtekst = get_tekst(1);
                }
                // Shared gray brush for all small underlined labels in the left column.
                PdfRGBColor blue = new PdfRGBColor(157, 156, 156);
                PdfSolidBrush brush = new PdfSolidBrush(blue);
                PdfPen pen = new PdfPen(blue, 0.2f);
                PdfTrueTypeFont font3 = new PdfTrueTypeFont(new System.Drawing.Font("Calibri Light", 10, System.Drawing.FontStyle.Underline));
                PdfStringFormat format_header = new PdfStringFormat(PdfTextAlignment.Left);
                // Each draw advances y by the measured height of the string just drawn, so labels
                // and values stack without overlap whatever their length.
                page.Canvas.DrawString(get_tekst(4), font3, brush, 0, y, format_header); y += font3.MeasureString(get_tekst(4), format_header).Height;
                PdfTrueTypeFont font4 = new PdfTrueTypeFont(new System.Drawing.Font("Calibri", 11, System.Drawing.FontStyle.Bold));
                page.Canvas.DrawString(freqtekst, font4, PdfBrushes.Black, 0, y, format_header); // header!
                // Records the top and width of the frequency heading before y moves past it, for
                // the caller to place content beside it.
                pageindheight = y;
                pageindwidth = font4.MeasureString(freqtekst, format_header).Width;
                y += font4.MeasureString(freqtekst, format_header).Height + 4;
                page.Canvas.DrawString(get_tekst(5), font3, brush, 0, y, format_header); y += font3.MeasureString(get_tekst(5), format_header).Height;
                PdfTrueTypeFont font1 = new PdfTrueTypeFont(new System.Drawing.Font("Calibri", 11, System.Drawing.FontStyle.Bold));
                PdfTrueTypeFont font2 = new PdfTrueTypeFont(new System.Drawing.Font("Calibri", 11, System.Drawing.FontStyle.Regular));
                {
                    // Only the mode text differs between the two branches: text 6 when
                    // schedulemode is set, text 54 otherwise; both add the same 4-point gap.
                    if (schedulemode) // use the scheduler report config
                    {
                        page.Canvas.DrawString(get_tekst(6), font2, PdfBrushes.Black, 0, y, format_header);
                        y += font2.MeasureString(get_tekst(6), format_header).Height + 4;
                    }
                    else
                    {
                        page.Canvas.DrawString(get_tekst(54), font2, PdfBrushes.Black, 0, y, format_header);
                        y += font2.MeasureString(get_tekst(54), format_header).Height + 4;
                    }
                }
                page.Canvas.DrawString(get_tekst(7), font3, brush, 0, y, format_header); y += font3.MeasureString(get_tekst(7), format_header).Height;
                // Day, month, hour and minute are zero-padded to two digits and the year is
                // unpadded, with a bar between date and time.
                string tijd = string.Format("{0:00}-{1:00}-{2} | {3:00}:{4:00}", starttime.Day, starttime.Month, starttime.Year, starttime.Hour, starttime.Minute);
                page.Canvas.DrawString(tijd, font2, PdfBrushes.Black, 0, y, format_header); // start
                y += font2.MeasureString(tijd, format_header).Height + 4;
                page.Canvas.DrawString(get_tekst(8), font3, brush, 0, y, format_header); y += font3.MeasureString(get_tekst(8), format_header).Height;
                tijd = string.Format("{0:00}-{1:00}-{2} | {3:00}:{4:00}", endtime.Day, endtime.Month, endtime.Year, endtime.Hour, endtime.Minute);
                page.Canvas.DrawString(tijd, font2, PdfBrushes.Black, 0, y, format_header); // end
                y += font2.MeasureString(tijd, format_header).Height + 4;            
                page.Canvas.DrawString(get_tekst(9), font3, brush, 0, y, format_header); y += font3.MeasureString(get_tekst(9), format_header).Height;
                // The generation time is read from the local clock at the moment the header is
                // drawn.
                var now = DateTime.Now;
                tijd = string.Format("{0:00}-{1:00}-{2} | {3:00}:{4:00}", now.Day, now.Month, now.Year, now.Hour, now.Minute);
                page.Canvas.DrawString(tijd, font2, PdfBrushes.Black, 0, y, format_header); // now
                y += font2.MeasureString(tijd, format_header).Height;
                y += font1.MeasureString(get_tekst(4), format_header).Height;
                string vglogo = string.Empty;
                float thumb_height_proc = 1;
                float thumb_width_proc = 1;
                // get_vglogo fills in the image path and the width and height scale factors; if
                // the file cannot be loaded, FromFile throws and the catch below handles it.
                get_vglogo(ref vglogo,ref thumb_height_proc,ref thumb_width_proc);
                PdfImage image4 = PdfImage.FromFile(vglogo);
                int img_width = (int)(image4.Width * thumb_width_proc);
                int img_height = (int)(image4.Height * thumb_height_proc);
                tijd = "Swyx VisualGroups";
                PdfPen pen2 = new PdfPen(Color.Black, 0.2f);
                PdfTrueTypeFont font23 = new PdfTrueTypeFont(new Font("Calibri", 24, FontStyle.Bold));
                // The title is placed at the right column and a fixed y of 12, not at the running
                // y of the left stack.
                page.Canvas.DrawString(tijd, font23, PdfBrushes.Black, x, 12, format_header);
                // The right column restarts at a fixed y of 50 whatever height the left stack
                // reached; create_metroblocks advances y past the blocks it draws.
                y = 50;
                create_metroblocks(page, headtext, stattotal, metroblockheader, ref y, x, queuenameid);  // metro blocks
                // draw a line
                float xx_start = 0;
                float xx_einde = page.Canvas.ClientSize.Width;
                // The rule spans the full client width at the y left by the metro blocks.
                PointF[] points = { new PointF(xx_start, y), new PointF(xx_einde, y) };
                PdfPath path = new PdfPath();
                path.AddLine(points[0], points[1]);
                // Save and Restore bracket the path drawing so its canvas state does not carry
                // over to later drawing on the same page.
                PdfGraphicsState graphicsState = page.Canvas.Save();
                PdfPen mypen = new PdfPen(Color.DarkGray, 2);
                PdfBrush mybrush = new PdfSolidBrush(Color.DarkGray);
                page.Canvas.DrawPath(mypen, mybrush, path);
                // graphics context terugzetten
                page.Canvas.Restore(graphicsState);
                // Adds a 10-point gap below the rule; this is the y the caller receives.
                y += 10;
            }
            catch (Exception exception)
            {
                // The error is written to the log instead of being rethrown, so report generation
                // carries on even if this page header is incomplete.
                global_log_to_file(string.Format("Error in create_header {0}", exception.Message), 120, 0);
            }
        }
    }
}
