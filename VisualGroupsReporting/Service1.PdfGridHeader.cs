/*
 * Appends one header row to a Spire.Pdf grid and styles it according to a numeric report type. The
 * header texts come from the STATQUEUE fields, with each "<br>" turned into a line break, and only
 * the first repcolumns cells are filled. Report type 6 takes its own branch and returns early.
 * Every other type first fills the cells and sets centred, top-aligned text, then runs one
 * per-type block that sets a bold 10pt Calibri font, text colours, backgrounds and borders. Any
 * exception is logged and swallowed, so the caller keeps going with whatever the row had received
 * by then.
 */
using Spire.Pdf;
using Spire.Pdf.Graphics;
using System;
using System.ServiceProcess;
using System.Drawing;
using Spire.Pdf.Grid;

namespace EvvaNia
{
    public partial class Service1 : ServiceBase
    {
        /// <summary>
        /// Cells are addressed by fixed index, so the grid must already have at least as many
        /// columns as the chosen branch touches. The three pens passed in are used only by the
        /// eight-column generic layout; every other layout draws borders with the thin pens built
        /// locally.
        /// </summary>
        private void create_gridhead(Spire.Pdf.Grid.PdfGrid grid, int repcolumns, STATQUEUE head, PdfPen thinborder, PdfPen thickborder, PdfPen doublethickborder, int reporttype)
            {
            try
            {
                // Records the column count and report type on entry so a badly formed header can
                // be traced back to its inputs.
                global_log_to_file(string.Format("create_gridhead: {0} columns, reporttype = {1}", repcolumns, reporttype), 55, 4);
                PdfTrueTypeFont font = new PdfTrueTypeFont(new Font("Calibri", 28, FontStyle.Bold));
                // Every pen below is 0.2 wide. Most colours come as a brush and pen pair, so a
                // cell can be filled with one colour and bordered in the same colour, which makes
                // its outline merge with its background.
                PdfPen WhitePen = new PdfPen((PdfRGBColor)System.Drawing.Color.White, 0.2f);
                PdfPen BlackPen = new PdfPen((PdfRGBColor)System.Drawing.Color.Black, 0.2f);
                PdfPen DGrayPen = new PdfPen((PdfRGBColor)System.Drawing.Color.DarkGray, 0.2f);
                PdfRGBColor greenColor = new PdfRGBColor(107, 176, 54);
                PdfSolidBrush greenbrush = new PdfSolidBrush(greenColor);
                PdfPen greenpen = new PdfPen(greenColor, 0.2f);
                PdfRGBColor redColor = new PdfRGBColor(244, 28, 84);
                PdfSolidBrush redbrush = new PdfSolidBrush(redColor);
                PdfPen redpen = new PdfPen(redColor, 0.2f);
                PdfRGBColor pyellowColor = new PdfRGBColor(168, 191, 18);
                PdfSolidBrush ggreenbrush = new PdfSolidBrush(pyellowColor);
                PdfPen ggreenpen = new PdfPen(pyellowColor, 0.2f);
                PdfRGBColor yellowColor = new PdfRGBColor(255, 194, 0);
                PdfSolidBrush yellowbrush = new PdfSolidBrush(yellowColor);
                PdfPen yellowpen = new PdfPen(yellowColor, 0.2f);
                PdfRGBColor lavenderColor = new PdfRGBColor(229, 227, 233);
                PdfSolidBrush lavenderbrush = new PdfSolidBrush(lavenderColor);
                PdfPen lavenderpen = new PdfPen(lavenderColor, 0.2f);
                PdfRGBColor lighterlavenderColor = new PdfRGBColor(239, 237, 243);
                PdfSolidBrush lighterlavenderbrush = new PdfSolidBrush(lighterlavenderColor);
                PdfPen lighterlavenderpen = new PdfPen(lighterlavenderColor, 0.2f);
                PdfRGBColor lightlavenderColor = new PdfRGBColor(249, 249, 249);
                PdfSolidBrush lightlavenderbrush = new PdfSolidBrush(lightlavenderColor);
                PdfPen lightlavenderpen = new PdfPen(lightlavenderColor, 0.2f);
                PdfRGBColor blueColor = new PdfRGBColor(0, 191, 255);
                PdfSolidBrush bluebrush = new PdfSolidBrush(blueColor);
                PdfPen bluepen = new PdfPen(blueColor, 0.2f);
                // Rows.Add appends at the current end of the grid, so this becomes the header only
                // if it is called before any data rows are added.
                PdfGridRow gridrow5 = grid.Rows.Add();
                // Report type 5 fills only three cells, and it gets a lower row. Every other type
                // uses 35.
                if(reporttype == 5)
                    {
                    gridrow5.Height = 22;
                    }
                else
                    {
                    gridrow5.Height = 35;
                    }
                // Turning "<br>" into "\n" makes a long caption wrap onto several lines inside the
                // cell, and the 35-high row leaves room for that. A null header string throws here
                // and lands in the catch below, leaving a row that is added but has no values.
                gridrow5.Cells[0].Value = head.statqueuestring0.Replace("<br>", "\n");
                gridrow5.Cells[1].Value = head.statqueuestring1.Replace("<br>", "\n");
                gridrow5.Cells[2].Value = head.statqueuestring2.Replace("<br>", "\n");
                // Report type 6 returns before the generic column filling, so its layout covers
                // three cells, or four when repcolumns is exactly 4.
                if(reporttype == 6)
                    {
                    // The format string puts repcolumns in placeholder {6}, which is also the last
                    // argument. The order of the printed values therefore follows the
                    // placeholders, not the order in which the arguments are listed.
                    global_log_to_file(string.Format("create_gridhead:  reporttype = {0} repcolumns {6} header {1} {2} {3} {4} {5}", reporttype, head.statqueuestring0,
                                                                                                                     head.statqueuestring1,
                                                                                                                     head.statqueuestring2,
                                                                                                                     head.statqueuestring3,
                                                                                                                     head.statqueuestring4,
                                                                                                                    repcolumns), 55, 0);
                    // Centred horizontally and top-aligned vertically, so multi-line captions line
                    // up at the top edge of the row.
                    gridrow5.Cells[0].StringFormat = new PdfStringFormat(PdfTextAlignment.Center, PdfVerticalAlignment.Top);
                    gridrow5.Cells[1].StringFormat = new PdfStringFormat(PdfTextAlignment.Center, PdfVerticalAlignment.Top);
                    gridrow5.Cells[2].StringFormat = new PdfStringFormat(PdfTextAlignment.Center, PdfVerticalAlignment.Top);
                    // The same bold 10pt font object is shared by every styled cell in this
                    // branch.
                    PdfTrueTypeFont bfont = new PdfTrueTypeFont(new System.Drawing.Font("Calibri", 10, FontStyle.Bold));
                    gridrow5.Cells[0].Style.Font = bfont;
                    // In this branch the first two cells use white text on a coloured fill and the
                    // third uses black text on lavender. Each border is drawn in the cell's own
                    // fill colour.
                    gridrow5.Cells[0].Style.TextPen = WhitePen;
                    gridrow5.Cells[0].Style.TextBrush = PdfBrushes.White;
                    gridrow5.Cells[0].Style.BackgroundBrush = PdfBrushes.DarkGray;
                    gridrow5.Cells[1].Style.Font = bfont;
                    gridrow5.Cells[1].Style.TextPen = WhitePen;
                    gridrow5.Cells[1].Style.TextBrush = PdfBrushes.White;
                    gridrow5.Cells[1].Style.BackgroundBrush = bluebrush;
                    gridrow5.Cells[2].Style.Font = bfont;
                    gridrow5.Cells[2].Style.TextPen = BlackPen;
                    gridrow5.Cells[2].Style.TextBrush = PdfBrushes.Black;
                    gridrow5.Cells[2].Style.BackgroundBrush = lavenderbrush;
                    gridrow5.Cells[0].Style.Borders.All = DGrayPen;
                    gridrow5.Cells[1].Style.Borders.All = bluepen;
                    gridrow5.Cells[2].Style.Borders.All = lavenderpen;
                    // Only a count of exactly 4 gets a fourth cell, styled with a paler lavender
                    // fill and border. Any other count leaves cells past index 2 unfilled and
                    // unstyled.
                    if(repcolumns == 4)
                        {
                        gridrow5.Cells[3].Value = head.statqueuestring3.Replace("<br>", "\n");
                        gridrow5.Cells[3].StringFormat = new PdfStringFormat(PdfTextAlignment.Center, PdfVerticalAlignment.Top);
                        gridrow5.Cells[3].Style.Font = bfont;
                        gridrow5.Cells[3].Style.TextPen = BlackPen;
                        gridrow5.Cells[3].Style.TextBrush = PdfBrushes.Black;
                        gridrow5.Cells[3].Style.BackgroundBrush = lighterlavenderbrush;
                        gridrow5.Cells[3].Style.Borders.All = lighterlavenderpen;
                        }
                // Leaving here keeps the generic filling and the per-type blocks below from
                // overwriting the type 6 styling.
                return;
                    }
                // Cells 3 to 5 are filled together, so any count above 3 needs at least six
                // columns. For example, repcolumns 7 fills cells 0 to 6 and repcolumns 8 fills
                // cells 0 to 7. A count of 4 or 5 still writes up to cell 5.
                if(repcolumns > 3)
                {
                    gridrow5.Cells[3].Value = head.statqueuestring3.Replace("<br>", "\n");
                    gridrow5.Cells[4].Value = head.statqueuestring4.Replace("<br>", "\n");
                    gridrow5.Cells[5].Value = head.statqueuestring5.Replace("<br>", "\n");
                    // Cell 6 is filled only for counts above 6, and cell 7 only when the count is
                    // exactly 8.
                    if (repcolumns > 6)
                    {
                        gridrow5.Cells[6].Value = head.statqueuestring6.Replace("<br>", "\n");
                        if (repcolumns == 8)
                        {
                            gridrow5.Cells[7].Value = head.statqueuestring7.Replace("<br>", "\n");
                        }
                    }
                }
                // The first three cells are always aligned here, and the higher cells are aligned
                // only under the same count checks used for filling them.
                gridrow5.Cells[0].StringFormat = new PdfStringFormat(PdfTextAlignment.Center, PdfVerticalAlignment.Top);
                gridrow5.Cells[1].StringFormat = new PdfStringFormat(PdfTextAlignment.Center, PdfVerticalAlignment.Top);
                gridrow5.Cells[2].StringFormat = new PdfStringFormat(PdfTextAlignment.Center, PdfVerticalAlignment.Top);
                if (repcolumns > 3)
                {
                    gridrow5.Cells[3].StringFormat = new PdfStringFormat(PdfTextAlignment.Center, PdfVerticalAlignment.Top);
                    gridrow5.Cells[4].StringFormat = new PdfStringFormat(PdfTextAlignment.Center, PdfVerticalAlignment.Top);
                    gridrow5.Cells[5].StringFormat = new PdfStringFormat(PdfTextAlignment.Center, PdfVerticalAlignment.Top);
                    if (repcolumns > 6)
                    {
                        gridrow5.Cells[6].StringFormat = new PdfStringFormat(PdfTextAlignment.Center, PdfVerticalAlignment.Top);
                        // In the eight-column layout the last column is framed with the borders
                        // passed in: thin on its left, thick on top and bottom, and double-thick
                        // on the right edge of the table. Cell 6 gets thin left and right borders
                        // next to it.
                        if (repcolumns == 8)
                        {
                            gridrow5.Cells[6].Style.Borders.Left = thinborder;
                            gridrow5.Cells[6].Style.Borders.Right = thinborder;
                            gridrow5.Cells[7].Style.Borders.Top = thickborder;
                            gridrow5.Cells[7].Style.Borders.Bottom = thickborder;
                            gridrow5.Cells[7].Style.Borders.Left = thinborder;
                            gridrow5.Cells[7].Style.Borders.Right = doublethickborder;
                            gridrow5.Cells[7].StringFormat = new PdfStringFormat(PdfTextAlignment.Center, PdfVerticalAlignment.Top);
                        }
                        else
                            {
                            // With exactly seven columns, the last cell gets a lavender border
                            // that blends with a lavender background.
                            gridrow5.Cells[6].Style.Borders.All = lavenderpen;
                            }
                    }
                }
                else
                {
                    // With three or fewer columns, cell 2 is the last cell and gets the lavender
                    // border here instead.
                    gridrow5.Cells[2].Style.Borders.All = lavenderpen;
                }
                // The per-type blocks run after the column-count borders, so any border they
                // assign replaces the one set above. For example, with eight columns, report type
                // 1 overwrites the thin borders on cell 6 with lavender. This block styles cells 0
                // to 6, so it needs at least seven columns whatever repcolumns is.
                if (reporttype == 1 || reporttype == 2)
                {
                    PdfTrueTypeFont bfont = new PdfTrueTypeFont(new System.Drawing.Font("Calibri", 10, FontStyle.Bold));
                    gridrow5.Cells[0].Style.Font = bfont;
                    // Cells with saturated fills (dark grey, blue, green, red, the second green
                    // and yellow) use white text. The lavender cell 6 uses black text so it stays
                    // readable.
                    gridrow5.Cells[0].Style.TextPen = WhitePen;
                    gridrow5.Cells[0].Style.TextBrush = PdfBrushes.White;
                    gridrow5.Cells[0].Style.BackgroundBrush = PdfBrushes.DarkGray;
                    gridrow5.Cells[1].Style.Font = bfont;
                    gridrow5.Cells[1].Style.TextPen = WhitePen;
                    gridrow5.Cells[1].Style.TextBrush = PdfBrushes.White;
                    gridrow5.Cells[1].Style.BackgroundBrush = bluebrush;
                    gridrow5.Cells[2].Style.Font = bfont;
                    gridrow5.Cells[2].Style.TextPen = WhitePen;
                    gridrow5.Cells[2].Style.TextBrush = PdfBrushes.White;
                    gridrow5.Cells[2].Style.BackgroundBrush = greenbrush;
                    gridrow5.Cells[3].Style.Font = bfont;
                    gridrow5.Cells[3].Style.TextPen = WhitePen;
                    gridrow5.Cells[3].Style.TextBrush = PdfBrushes.White;
                    gridrow5.Cells[3].Style.BackgroundBrush = redbrush;
                    gridrow5.Cells[4].Style.Font = bfont;
                    gridrow5.Cells[4].Style.TextPen = WhitePen;
                    gridrow5.Cells[4].Style.TextBrush = PdfBrushes.White;
                    gridrow5.Cells[4].Style.BackgroundBrush = ggreenbrush;
                    gridrow5.Cells[5].Style.Font = bfont;
                    gridrow5.Cells[5].Style.TextPen = WhitePen;
                    gridrow5.Cells[5].Style.TextBrush = PdfBrushes.White;
                    gridrow5.Cells[5].Style.BackgroundBrush = yellowbrush;
                    gridrow5.Cells[6].Style.Font = bfont;
                    gridrow5.Cells[6].Style.TextPen = BlackPen;
                    gridrow5.Cells[6].Style.TextBrush = PdfBrushes.Black;
                    gridrow5.Cells[6].Style.BackgroundBrush = lavenderbrush;
                    // Each border matches its cell's fill, so the header appears as solid coloured
                    // blocks with no visible grid lines between them.
                    gridrow5.Cells[0].Style.Borders.All = DGrayPen;
                    gridrow5.Cells[1].Style.Borders.All = bluepen;
                    gridrow5.Cells[2].Style.Borders.All = greenpen;
                    gridrow5.Cells[3].Style.Borders.All = redpen;
                    gridrow5.Cells[4].Style.Borders.All = ggreenpen;
                    gridrow5.Cells[5].Style.Borders.All = yellowpen;
                    gridrow5.Cells[6].Style.Borders.All = lavenderpen;
                }
                // Report type 3 styles six cells, with lavender cells 2 and 4 set between the
                // coloured ones. It needs at least six columns.
                if (reporttype == 3)
                {
                    PdfTrueTypeFont bfont = new PdfTrueTypeFont(new System.Drawing.Font("Calibri", 10, FontStyle.Bold));
                    gridrow5.Cells[0].Style.Font = bfont;
                    gridrow5.Cells[0].Style.TextPen = WhitePen;
                    gridrow5.Cells[0].Style.TextBrush = PdfBrushes.White;
                    gridrow5.Cells[0].Style.BackgroundBrush = PdfBrushes.DarkGray;
                    gridrow5.Cells[1].Style.Font = bfont;
                    gridrow5.Cells[1].Style.TextPen = WhitePen;
                    gridrow5.Cells[1].Style.TextBrush = PdfBrushes.White;
                    gridrow5.Cells[1].Style.BackgroundBrush = greenbrush;
                    gridrow5.Cells[2].Style.Font = bfont;
                    gridrow5.Cells[2].Style.TextPen = BlackPen;
                    gridrow5.Cells[2].Style.TextBrush = PdfBrushes.Black;
                    gridrow5.Cells[2].Style.BackgroundBrush = lavenderbrush;
                    gridrow5.Cells[3].Style.Font = bfont;
                    gridrow5.Cells[3].Style.TextPen = WhitePen;
                    gridrow5.Cells[3].Style.TextBrush = PdfBrushes.White;
                    gridrow5.Cells[3].Style.BackgroundBrush = redbrush;
                    gridrow5.Cells[4].Style.Font = bfont;
                    gridrow5.Cells[4].Style.TextPen = BlackPen;
                    gridrow5.Cells[4].Style.TextBrush = PdfBrushes.Black;
                    gridrow5.Cells[4].Style.BackgroundBrush = lavenderbrush;
                    gridrow5.Cells[5].Style.Font = bfont;
                    gridrow5.Cells[5].Style.TextPen = WhitePen;
                    gridrow5.Cells[5].Style.TextBrush = PdfBrushes.White;
                    gridrow5.Cells[5].Style.BackgroundBrush = ggreenbrush;
                    gridrow5.Cells[0].Style.Borders.All = DGrayPen;
                    gridrow5.Cells[1].Style.Borders.All = greenpen;
                    gridrow5.Cells[2].Style.Borders.All = lavenderpen;
                    gridrow5.Cells[3].Style.Borders.All = redpen;
                    gridrow5.Cells[4].Style.Borders.All = lavenderpen;
                    gridrow5.Cells[5].Style.Borders.All = ggreenpen;
                }
                // Report type 4 styles cells 0 to 6, so it needs seven columns. Most cells get
                // lavender on the top, bottom and outer sides, with a dark grey line on chosen
                // sides.
                if (reporttype == 4)
                {
                    PdfTrueTypeFont bfont = new PdfTrueTypeFont(new System.Drawing.Font("Calibri", 10, FontStyle.Bold));
                    gridrow5.Cells[0].Style.Font = bfont;
                    gridrow5.Cells[0].Style.TextPen = WhitePen;
                    gridrow5.Cells[0].Style.TextBrush = PdfBrushes.White;
                    gridrow5.Cells[0].Style.BackgroundBrush = PdfBrushes.DarkGray;
                    gridrow5.Cells[1].Style.Font = bfont;
                    gridrow5.Cells[1].Style.TextPen = BlackPen;
                    gridrow5.Cells[1].Style.TextBrush = PdfBrushes.Black;
                    gridrow5.Cells[1].Style.BackgroundBrush = lavenderbrush;
                    gridrow5.Cells[2].Style.Font = bfont;
                    gridrow5.Cells[2].Style.TextPen = BlackPen;
                    gridrow5.Cells[2].Style.TextBrush = PdfBrushes.Black;
                    gridrow5.Cells[2].Style.BackgroundBrush = lavenderbrush;
                    gridrow5.Cells[3].Style.Font = bfont;
                    gridrow5.Cells[3].Style.TextPen = WhitePen;
                    gridrow5.Cells[3].Style.TextBrush = PdfBrushes.White;
                    gridrow5.Cells[3].Style.BackgroundBrush = redbrush;
                    gridrow5.Cells[4].Style.Font = bfont;
                    gridrow5.Cells[4].Style.TextPen = BlackPen;
                    gridrow5.Cells[4].Style.TextBrush = PdfBrushes.Black;
                    gridrow5.Cells[4].Style.BackgroundBrush = lavenderbrush;
                    gridrow5.Cells[5].Style.Font = bfont;
                    gridrow5.Cells[5].Style.TextPen = BlackPen;
                    gridrow5.Cells[5].Style.TextBrush = PdfBrushes.Black;
                    gridrow5.Cells[5].Style.BackgroundBrush = lavenderbrush;
                    gridrow5.Cells[6].Style.Font = bfont;
                    gridrow5.Cells[6].Style.TextPen = BlackPen;
                    gridrow5.Cells[6].Style.TextBrush = PdfBrushes.Black;
                    gridrow5.Cells[6].Style.BackgroundBrush = lavenderbrush;
                    gridrow5.Cells[0].Style.Borders.All = DGrayPen;
                    // Dark grey appears only on the edge shared by cells 1 and 2, on cell 4's
                    // right, on both sides of cell 5 and on cell 6's left. Each of those shared
                    // edges gets dark grey from both neighbours, so the line shows between those
                    // columns while the other edges blend into the lavender fill.
                    gridrow5.Cells[1].Style.Borders.Left = lavenderpen;
                    gridrow5.Cells[1].Style.Borders.Top = lavenderpen;
                    gridrow5.Cells[1].Style.Borders.Bottom = lavenderpen;
                    gridrow5.Cells[1].Style.Borders.Right = DGrayPen;
                    gridrow5.Cells[2].Style.Borders.Left = DGrayPen;
                    gridrow5.Cells[2].Style.Borders.Top = lavenderpen;
                    gridrow5.Cells[2].Style.Borders.Bottom = lavenderpen;
                    gridrow5.Cells[2].Style.Borders.Right = lavenderpen;
                    gridrow5.Cells[3].Style.Borders.All = redpen;
                    gridrow5.Cells[4].Style.Borders.Left = lavenderpen;
                    gridrow5.Cells[4].Style.Borders.Top = lavenderpen;
                    gridrow5.Cells[4].Style.Borders.Bottom = lavenderpen;
                    gridrow5.Cells[4].Style.Borders.Right = DGrayPen;
                    gridrow5.Cells[5].Style.Borders.Left = DGrayPen;
                    gridrow5.Cells[5].Style.Borders.Top = lavenderpen;
                    gridrow5.Cells[5].Style.Borders.Bottom = lavenderpen;
                    gridrow5.Cells[5].Style.Borders.Right = DGrayPen;
                    gridrow5.Cells[6].Style.Borders.Left = DGrayPen;
                    gridrow5.Cells[6].Style.Borders.Top = lavenderpen;
                    gridrow5.Cells[6].Style.Borders.Bottom = lavenderpen;
                    gridrow5.Cells[6].Style.Borders.Right = lavenderpen;
                }
                // Report type 5 matches the shorter row set above. Only the three filled cells are
                // styled: dark grey, green, then lavender.
                if (reporttype == 5)
                {
                    PdfTrueTypeFont bfont = new PdfTrueTypeFont(new System.Drawing.Font("Calibri", 10, FontStyle.Bold));
                    gridrow5.Cells[0].Style.Font = bfont;
                    gridrow5.Cells[0].Style.TextPen = WhitePen;
                    gridrow5.Cells[0].Style.TextBrush = PdfBrushes.White;
                    gridrow5.Cells[0].Style.BackgroundBrush = PdfBrushes.DarkGray;
                    gridrow5.Cells[1].Style.Font = bfont;
                    gridrow5.Cells[1].Style.TextPen = WhitePen;
                    gridrow5.Cells[1].Style.TextBrush = PdfBrushes.White;
                    gridrow5.Cells[1].Style.BackgroundBrush = greenbrush;
                    gridrow5.Cells[2].Style.Font = bfont;
                    gridrow5.Cells[2].Style.TextPen = BlackPen;
                    gridrow5.Cells[2].Style.TextBrush = PdfBrushes.Black;
                    gridrow5.Cells[2].Style.BackgroundBrush = lavenderbrush;
                    gridrow5.Cells[0].Style.Borders.All = DGrayPen;
                    gridrow5.Cells[1].Style.Borders.All = greenpen;
                    gridrow5.Cells[2].Style.Borders.All = lavenderpen;
                }
            }
            catch (Exception er)
            {
                // Only the message is logged and the exception is not rethrown. The caller carries
                // on with a header row that may be partly filled or partly styled.
                global_log_to_file(string.Format("Error in create_gridhead {0}", er.Message), 120, 0);
            }
        }
    }
}
