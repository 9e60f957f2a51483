// Replacement for Spire.Doc written for this project on DocumentFormat.OpenXml (not the vendor's library):
// paragraphs, page sizes and the layout enums.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DocumentFormat.OpenXml;
using Spire.Doc.Collections;
using Spire.Doc.Fields;
using Spire.Doc.Formatting;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Spire.Doc.Documents
{
    public enum PageOrientation { Portrait, Landscape }
    public enum PageAlignment { Top, Middle, Bottom, Justified }
    public enum HorizontalAlignment { Left, Center, Right, Justify }
    public enum VerticalAlignment { Top, Middle, Bottom }
    public enum BorderStyle { None, Single, Double, Dot }
    public enum BreakType { PageBreak, ColumnBreak, LineBreak }

    /// <summary>Page sizes in points.</summary>
    public static class PageSize
    {
        public static readonly SizeF A3 = new SizeF(16838 / 20f, 23811 / 20f);
        public static readonly SizeF A4 = new SizeF(11906 / 20f, 16838 / 20f);
    }

    public class Paragraph : DocumentObject
    {
        internal Paragraph(W.Paragraph paragraph, Document owner) : base(paragraph, owner) { }

        internal W.Paragraph P => (W.Paragraph)Element;

        internal W.ParagraphProperties Props => P.ParagraphProperties ?? (P.ParagraphProperties = new W.ParagraphProperties());

        /// <summary>
        /// Read-only in this stub, unlike Spire.Doc, where Paragraph.Text can also be set.
        /// </summary>
        public string Text => string.Concat(P.Descendants().Select(TextOf));

        /// <summary>Runs, pictures and breaks; runs inside hyperlinks, fields and the like are listed in their place.</summary>
        public DocumentObjectCollection ChildObjects => new DocumentObjectCollection(Owner, Children(P).Select(e => Wrap(e, Owner)), P);

        private static IEnumerable<OpenXmlElement> Children(OpenXmlElement parent)
        {
            foreach (OpenXmlElement e in parent.ChildElements)
            {
                if (e is W.ParagraphProperties) continue;
                if (e is W.Hyperlink || e is W.SimpleField || e is W.InsertedRun || e is W.CustomXmlRun)
                    foreach (OpenXmlElement inner in Children(e)) yield return inner;
                else
                    yield return e;
            }
        }

        public TextRange AppendText(string text)
        {
            var run = P.AppendChild(new W.Run(new W.Text(text) { Space = SpaceProcessingModeValues.Preserve }));
            return new TextRange(run, Owner);
        }

        public ParagraphFormat Format => new ParagraphFormat(this);

        public ListFormat ListFormat => new ListFormat(this);
    }
}
