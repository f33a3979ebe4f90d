// Replaces Spire.Pdf (namespace Spire.Pdf.Graphics): canvas, fonts, brushes, pens, colours, formats, paths, images,
// drawn by PDFsharp; the fonts come from Debian's DejaVu fonts (fonts-dejavu-core) through a font resolver.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Fonts;

namespace Spire.Pdf.Graphics
{
    /// <summary>
    /// Only points and centimetres exist here, whereas Spire.Pdf's PdfGraphicsUnit also has units
    /// such as inch, millimetre and pixel.
    /// </summary>
    public enum PdfGraphicsUnit { Point, Centimeter }
    /// <summary>
    /// Only left and centre exist here; Spire.Pdf also offers right and justified alignment.
    /// </summary>
    public enum PdfTextAlignment { Left, Center }
    /// <summary>
    /// There is no bottom alignment here, unlike Spire.Pdf.
    /// </summary>
    public enum PdfVerticalAlignment { Top, Middle }

    public class PdfUnitConvertor
    {
        public float ConvertUnits(float value, PdfGraphicsUnit from, PdfGraphicsUnit to) => value * points(from) / points(to);
        private static float points(PdfGraphicsUnit u) => u == PdfGraphicsUnit.Centimeter ? 72f / 2.54f : 1f;
    }

    public class PdfMargins
    {
        public float Left { get; set; }
        public float Top { get; set; }
        public float Right { get; set; }
        public float Bottom { get; set; }
    }

    public class PdfPaddings
    {
        internal float Left, Right, Top, Bottom;
        public PdfPaddings(float left, float right, float top, float bottom) { Left = left; Right = right; Top = top; Bottom = bottom; }
    }

    public struct PdfRGBColor
    {
        internal byte R, G, B;
        public PdfRGBColor(byte red, byte green, byte blue) { R = red; G = green; B = blue; }
        public static PdfRGBColor Black => Color.Black;
        public static PdfRGBColor DarkGray => Color.DarkGray;
        public static PdfRGBColor White => Color.White;
        public static implicit operator PdfRGBColor(Color c) => new PdfRGBColor(c.R, c.G, c.B);
        internal XColor x => XColor.FromArgb(R, G, B);
    }

    public abstract class PdfBrush { internal abstract XBrush x { get; } }

    public class PdfSolidBrush : PdfBrush
    {
        private readonly XSolidBrush brush;
        public PdfSolidBrush(PdfRGBColor color) { brush = new XSolidBrush(color.x); }
        internal override XBrush x => brush;
    }

    public static class PdfBrushes
    {
        public static PdfBrush Black { get; } = new PdfSolidBrush(Color.Black);
        public static PdfBrush DarkGray { get; } = new PdfSolidBrush(Color.DarkGray);
        public static PdfBrush White { get; } = new PdfSolidBrush(Color.White);
    }

    public class PdfPen
    {
        internal readonly XPen x;
        public PdfPen(PdfRGBColor color, float width) { x = new XPen(color.x, width); }
    }

    public class PdfStringFormat
    {
        internal PdfTextAlignment align;
        internal PdfVerticalAlignment valign;
        public PdfStringFormat(PdfTextAlignment alignment) { align = alignment; }
        public PdfStringFormat(PdfTextAlignment alignment, PdfVerticalAlignment lineAlignment) { align = alignment; valign = lineAlignment; }
    }

    public abstract class PdfFontBase
    {
        private static readonly object init_lock = new object();
        private static XGraphics measure;
        internal XFont x;

        // Font files: Debian's DejaVu (fonts-dejavu-core); any family the code names maps to DejaVu Sans, Serif or Sans Mono.
        private class DejaVuResolver : IFontResolver
        {
            public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
            {
                string f = familyName.ToLowerInvariant();
                string face = f.Contains("mono") || f.Contains("courier") || f.Contains("consol") ? "DejaVuSansMono"
                    : (f.Contains("serif") && !f.Contains("sans")) || f.Contains("times") || f.Contains("georgia") || f.Contains("cambria") ? "DejaVuSerif"
                    : "DejaVuSans";
                return new FontResolverInfo(bold ? face + "-Bold" : face, false, italic);
            }
            public byte[] GetFont(string faceName) => File.ReadAllBytes(Path.Combine("/usr/share/fonts/truetype/dejavu", faceName + ".ttf"));
        }

        internal static void init_fonts()
        {
            lock (init_lock)
            {
                if (measure != null) return;
                if (GlobalFontSettings.FontResolver == null) GlobalFontSettings.FontResolver = new DejaVuResolver();
                measure = XGraphics.CreateMeasureContext(new XSize(2000, 2000), XGraphicsUnit.Point, XPageDirection.Downwards);
            }
        }

        public float Height => (float)x.GetHeight();

        internal float width(string s) { lock (init_lock) return (float)measure.MeasureString(s, x).Width; }

        public SizeF MeasureString(string text, PdfStringFormat format)
        {
            string[] lines = (text ?? "").Split('\n');
            float w = 0;
            foreach (string l in lines) w = Math.Max(w, width(l));
            return new SizeF(w, lines.Length * Height);
        }

        // Lines of s, broken at '\n' and, when maxwidth > 0, wrapped at spaces to fit maxwidth.
        internal List<string> lines(string s, float maxwidth)
        {
            List<string> result = new List<string>();
            foreach (string para in (s ?? "").Replace("\r", "").Split('\n'))
            {
                string line = "";
                foreach (string word in para.Split(' '))
                {
                    string trial = line.Length == 0 ? word : line + " " + word;
                    if (maxwidth > 0 && line.Length > 0 && width(trial) > maxwidth) { result.Add(line); line = word; }
                    else line = trial;
                }
                result.Add(line);
            }
            return result;
        }
    }

    public class PdfTrueTypeFont : PdfFontBase
    {
        public PdfTrueTypeFont(Font font)
        {
            init_fonts();
            XFontStyleEx style = (font.Bold ? XFontStyleEx.Bold : 0) | (font.Italic ? XFontStyleEx.Italic : 0)
                | (font.Underline ? XFontStyleEx.Underline : 0) | (font.Strikeout ? XFontStyleEx.Strikeout : 0);
            string name = string.IsNullOrEmpty(font.OriginalFontName) ? font.Name : font.OriginalFontName;
            x = new XFont(name, font.SizeInPoints, style);
        }
    }

    public class PdfGraphicsState { internal XGraphicsState x; }

    public class PdfPath
    {
        internal readonly XGraphicsPath x = new XGraphicsPath();
        public void AddLine(PointF point1, PointF point2) { x.AddLine(point1.X, point1.Y, point2.X, point2.Y); }
    }

    public class PdfImage
    {
        private XImage x;
        public static PdfImage FromFile(string path) => new PdfImage { x = XImage.FromFile(path) };
        public int Width => x.PixelWidth;
        public int Height => x.PixelHeight;
    }

    public class PdfLayoutResult
    {
        public RectangleF Bounds { get; }
        internal PdfLayoutResult(RectangleF bounds) { Bounds = bounds; }
    }

    // Drawing surface of one page; coordinates start at the top left of the area inside the margins.
    public class PdfCanvas
    {
        private readonly PdfSharp.Pdf.PdfPage page;
        private readonly float left, top;
        private XGraphics xgfx;
        public SizeF ClientSize { get; }

        internal PdfCanvas(PdfSharp.Pdf.PdfPage page, SizeF client, float left, float top)
        {
            this.page = page; ClientSize = client; this.left = left; this.top = top;
        }

        internal XGraphics gfx
        {
            get
            {
                if (xgfx == null)
                {
                    xgfx = XGraphics.FromPdfPage(page);
                    xgfx.TranslateTransform(left, top);
                }
                return xgfx;
            }
        }

        internal void end()
        {
            xgfx?.Dispose();
            xgfx = null;
        }

        public PdfGraphicsState Save() => new PdfGraphicsState { x = gfx.Save() };
        public void Restore(PdfGraphicsState state) { gfx.Restore(state.x); }
        public void DrawPath(PdfPen pen, PdfBrush brush, PdfPath path) { gfx.DrawPath(pen?.x, brush?.x, path.x); }

        /// <summary>
        /// Each line's top is placed at y and only the horizontal alignment of the format is used.
        /// Spire.Pdf also positions the text vertically by the format's line alignment.
        /// </summary>
        public void DrawString(string s, PdfFontBase font, PdfBrush brush, float x, float y, PdfStringFormat format)
        {
            foreach (string line in font.lines(s, 0))
            {
                float w = font.width(line);
                float xl = format != null && format.align == PdfTextAlignment.Center ? x - w / 2 : x;
                gfx.DrawString(line, font.x, brush.x, xl, y, XStringFormats.TopLeft);
                y += font.Height;
            }
        }

        // Text lines inside a box (grid cells): wrapped to the box width, aligned as format says.
        internal void draw_text(string s, PdfFontBase font, PdfBrush brush, RectangleF box, PdfStringFormat format)
        {
            List<string> lines = font.lines(s, box.Width);
            float y = box.Y;
            if (format != null && format.valign == PdfVerticalAlignment.Middle) y += (box.Height - lines.Count * font.Height) / 2;
            foreach (string line in lines)
            {
                float w = font.width(line);
                float xl = format != null && format.align == PdfTextAlignment.Center ? box.X + (box.Width - w) / 2 : box.X;
                gfx.DrawString(line, font.x, brush.x, xl, y, XStringFormats.TopLeft);
                y += font.Height;
            }
        }
    }
}
