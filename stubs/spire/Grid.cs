// Replaces Spire.Pdf (namespace Spire.Pdf.Grid): tables laid out row by row and cell by cell on a page canvas
// (column widths, row heights, padding, backgrounds, wrapped text, borders); the caller breaks pages itself.
using System.Collections.Generic;
using System.Drawing;
using Spire.Pdf.Graphics;

namespace Spire.Pdf.Grid
{
    public class PdfGridStyleBase
    {
        public PdfBrush BackgroundBrush { get; set; }
        public PdfBrush TextBrush { get; set; }
        public PdfPen TextPen { get; set; }
        public PdfFontBase Font { get; set; }
    }

    public class PdfGridStyle : PdfGridStyleBase
    {
        public PdfPaddings CellPadding { get; set; } = new PdfPaddings(0.5f, 0.5f, 0.5f, 0.5f);
    }

    public class PdfGridRowStyle : PdfGridStyleBase { }

    public class PdfGridCellStyle : PdfGridStyleBase
    {
        public PdfBorders Borders { get; set; } = new PdfBorders();
    }

    public class PdfBorders
    {
        public PdfPen Left { get; set; } = new PdfPen(Color.Black, 1f);
        public PdfPen Right { get; set; } = new PdfPen(Color.Black, 1f);
        public PdfPen Top { get; set; } = new PdfPen(Color.Black, 1f);
        public PdfPen Bottom { get; set; } = new PdfPen(Color.Black, 1f);
        public PdfPen All { set { Left = Right = Top = Bottom = value; } }
    }

    public class PdfGridColumn { public float Width { get; set; } }

    public class PdfGridColumnCollection
    {
        internal readonly List<PdfGridColumn> list = new List<PdfGridColumn>();
        public PdfGridColumn this[int index] => list[index];
        public void Add(int count) { for (int i = 0; i < count; i++) list.Add(new PdfGridColumn()); }
    }

    public class PdfGridCell
    {
        public object Value { get; set; }
        public PdfStringFormat StringFormat { get; set; }
        public PdfGridCellStyle Style { get; set; } = new PdfGridCellStyle();
    }

    public class PdfGridCellCollection
    {
        internal readonly List<PdfGridCell> list = new List<PdfGridCell>();
        public PdfGridCell this[int index]
        {
            get { while (list.Count <= index) list.Add(new PdfGridCell()); return list[index]; }
        }
    }

    public class PdfGridRow
    {
        public PdfGridCellCollection Cells { get; } = new PdfGridCellCollection();
        public PdfGridRowStyle Style { get; set; } = new PdfGridRowStyle();
        public float Height { get; set; }
    }

    public class PdfGridRowCollection
    {
        private readonly PdfGrid grid;
        internal readonly List<PdfGridRow> list = new List<PdfGridRow>();
        internal PdfGridRowCollection(PdfGrid grid) { this.grid = grid; }
        public PdfGridRow this[int index] => list[index];
        public PdfGridRow Add()
        {
            PdfGridRow row = new PdfGridRow();
            if (grid.Columns.list.Count > 0) _ = row.Cells[grid.Columns.list.Count - 1];
            list.Add(row);
            return row;
        }
    }

    public class PdfGrid
    {
        private static PdfFontBase default_font;
        public PdfGridColumnCollection Columns { get; } = new PdfGridColumnCollection();
        public PdfGridRowCollection Rows { get; }
        public PdfGridStyle Style { get; set; } = new PdfGridStyle();

        public PdfGrid() { Rows = new PdfGridRowCollection(this); }

        /// <summary>
        /// Rows are drawn one after another down from location, even past the bottom of the page,
        /// whereas Spire.Pdf's grid by default continues onto new pages. The result is a plain
        /// PdfLayoutResult holding the drawn bounds, not Spire's PdfGridLayoutResult.
        /// </summary>
        public PdfLayoutResult Draw(PdfPageBase page, PointF location)
        {
            PdfCanvas canvas = page.Canvas;
            if (default_font == null) default_font = new PdfTrueTypeFont(new Font("Helvetica", 8f));
            PdfPaddings pad = Style.CellPadding ?? new PdfPaddings(0, 0, 0, 0);

            int ncol = Columns.list.Count;
            foreach (PdfGridRow row in Rows.list) if (row.Cells.list.Count > ncol) ncol = row.Cells.list.Count;
            float[] widths = new float[ncol];
            float fixedw = 0; int nfree = 0;
            for (int i = 0; i < ncol; i++)
            {
                widths[i] = i < Columns.list.Count ? Columns.list[i].Width : 0;
                if (widths[i] > 0) fixedw += widths[i]; else nfree++;
            }
            for (int i = 0; i < ncol; i++)
                if (widths[i] <= 0) widths[i] = System.Math.Max(0, canvas.ClientSize.Width - location.X - fixedw) / nfree;
            float totalw = 0;
            foreach (float w in widths) totalw += w;

            float y = location.Y;
            foreach (PdfGridRow row in Rows.list)
            {
                float h = row.Height;
                if (h <= 0)
                {
                    for (int i = 0; i < ncol; i++)
                    {
                        PdfGridCell cell = row.Cells[i];
                        PdfFontBase f = cell.Style.Font ?? row.Style.Font ?? Style.Font ?? default_font;
                        float ch = f.lines(cell.Value?.ToString(), widths[i] - pad.Left - pad.Right).Count * f.Height + pad.Top + pad.Bottom;
                        if (ch > h) h = ch;
                    }
                }
                float x = location.X;
                for (int i = 0; i < ncol; i++)
                {
                    PdfGridCell cell = row.Cells[i];
                    PdfBrush back = cell.Style.BackgroundBrush ?? row.Style.BackgroundBrush ?? Style.BackgroundBrush;
                    if (back != null) canvas.gfx.DrawRectangle(back.x, x, y, widths[i], h);
                    string text = cell.Value?.ToString();
                    if (!string.IsNullOrEmpty(text))
                    {
                        PdfFontBase f = cell.Style.Font ?? row.Style.Font ?? Style.Font ?? default_font;
                        PdfBrush tb = cell.Style.TextBrush ?? row.Style.TextBrush ?? Style.TextBrush ?? PdfBrushes.Black;
                        canvas.draw_text(text, f, tb, new RectangleF(x + pad.Left, y + pad.Top, widths[i] - pad.Left - pad.Right, h - pad.Top - pad.Bottom), cell.StringFormat);
                    }
                    PdfBorders b = cell.Style.Borders;
                    if (b != null)
                    {
                        if (b.Top != null) canvas.gfx.DrawLine(b.Top.x, x, y, x + widths[i], y);
                        if (b.Bottom != null) canvas.gfx.DrawLine(b.Bottom.x, x, y + h, x + widths[i], y + h);
                        if (b.Left != null) canvas.gfx.DrawLine(b.Left.x, x, y, x, y + h);
                        if (b.Right != null) canvas.gfx.DrawLine(b.Right.x, x + widths[i], y, x + widths[i], y + h);
                    }
                    x += widths[i];
                }
                y += h;
            }
            return new PdfLayoutResult(new RectangleF(location.X, location.Y, totalw, y - location.Y));
        }
    }
}
