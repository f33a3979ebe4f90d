// Replaces Spire.Pdf (namespace Spire.Pdf): document, pages and page sizes, written by PDFsharp.
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using PdfSharp.Drawing;
using Spire.Pdf.Graphics;

namespace Spire.Pdf
{
    public class PdfDocument
    {
        internal readonly PdfSharp.Pdf.PdfDocument doc;
        public PdfPageCollection Pages { get; }

        public PdfDocument()
        {
            PdfFontBase.init_fonts();
            doc = new PdfSharp.Pdf.PdfDocument();
            Pages = new PdfPageCollection(this);
        }

        public void SaveToFile(string filename)
        {
            foreach (PdfPageBase page in Pages) page.Canvas.end();
            doc.Save(filename);
        }

        public void Close()
        {
            doc.Close();
            doc.Dispose();
        }
    }

    public class PdfPageCollection : IEnumerable
    {
        private readonly PdfDocument owner;
        private readonly List<PdfPageBase> pages = new List<PdfPageBase>();
        internal PdfPageCollection(PdfDocument owner) { this.owner = owner; }

        public int Count => pages.Count;

        public PdfPageBase Add(SizeF size, PdfMargins margins)
        {
            PdfSharp.Pdf.PdfPage p = owner.doc.AddPage();
            p.Width = XUnit.FromPoint(size.Width);
            p.Height = XUnit.FromPoint(size.Height);
            PdfPageBase page = new PdfPageBase(p, size, margins ?? new PdfMargins());
            pages.Add(page);
            return page;
        }

        public IEnumerator GetEnumerator() => pages.GetEnumerator();
    }

    public class PdfPageBase
    {
        public PdfCanvas Canvas { get; }
        internal PdfPageBase(PdfSharp.Pdf.PdfPage page, SizeF size, PdfMargins m)
        {
            Canvas = new PdfCanvas(page, new SizeF(size.Width - m.Left - m.Right, size.Height - m.Top - m.Bottom), m.Left, m.Top);
        }
    }

    public static class PdfPageSize
    {
        public static readonly SizeF A4 = new SizeF(595f, 842f);
    }
}
