// Replacement for Spire.Doc written for this project on DocumentFormat.OpenXml (not the vendor's library):
// text runs and pictures inside a paragraph.
using System;
using System.Linq;
using DocumentFormat.OpenXml;
using Spire.Doc.Formatting;
using A = DocumentFormat.OpenXml.Drawing;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Spire.Doc.Fields
{
    /// <summary>A run of text (w:r).</summary>
    public class TextRange : DocumentObject
    {
        internal TextRange(W.Run run, Document owner) : base(run, owner) { }

        private W.Run Run => (W.Run)Element;

        public string Text
        {
            get => string.Concat(Run.Elements().Select(TextOf));
            set
            {
                Run.RemoveAllChildren<W.Text>();
                Run.AppendChild(new W.Text(value) { Space = SpaceProcessingModeValues.Preserve });
            }
        }

        public CharacterFormat CharacterFormat => new CharacterFormat(Run.RunProperties ?? (Run.RunProperties = new W.RunProperties()));
    }

    /// <summary>A field result run; listed here only so the name exists.</summary>
    public class Field : TextRange
    {
        internal Field(W.Run run, Document owner) : base(run, owner) { }
    }

    /// <summary>A run holding a DrawingML picture; its size is read and written in points.</summary>
    public class DocPicture : DocumentObject
    {
        private const float EmuPerPoint = 12700f;

        internal DocPicture(W.Run run, Document owner) : base(run, owner) { }

        private DW.Extent Extent => Element.Descendants<DW.Extent>().FirstOrDefault();

        public float Width
        {
            get => (Extent?.Cx?.Value ?? 0) / EmuPerPoint;
            set
            {
                long emu = (long)Math.Round(value * EmuPerPoint);
                if (Extent != null) Extent.Cx = emu;
                foreach (A.Extents ext in Element.Descendants<A.Extents>()) ext.Cx = emu;
            }
        }

        public float Height
        {
            get => (Extent?.Cy?.Value ?? 0) / EmuPerPoint;
            set
            {
                long emu = (long)Math.Round(value * EmuPerPoint);
                if (Extent != null) Extent.Cy = emu;
                foreach (A.Extents ext in Element.Descendants<A.Extents>()) ext.Cy = emu;
            }
        }
    }
}
