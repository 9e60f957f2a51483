// Replacement for Spire.Doc written for this project on DocumentFormat.OpenXml (not the vendor's library):
// the document, its sections and the copying of content between documents.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using Spire.Doc.Collections;
using Spire.Doc.Formatting;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Spire.Doc
{
    /// <summary>
    /// Holds a Word package in a memory stream, which is created empty on first use or opened from
    /// a copy of a file's bytes. Loading moves the body's elements into sections, cutting at each
    /// paragraph that carries section properties. Saving rebuilds one body from the sections, puts
    /// each non-last section's properties into its closing paragraph, numbers drawing ids from 1
    /// and writes a copy of the package to the file. Content taken from another document goes
    /// through Import, which caches mapped relationship and numbering ids per source document.
    /// </summary>
    public enum FileFormat { Doc, Docx }

    /// <summary>A Word document held in memory; a loaded file is read as a copy and never written back.</summary>
    public class Document : IDisposable
    {
        private const string RelNs = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        private MemoryStream _stream;
        private WordprocessingDocument _package;
        private readonly Dictionary<(Document, string), string> _relMap = new Dictionary<(Document, string), string>();
        private readonly Dictionary<(Document, int), int> _numMap = new Dictionary<(Document, int), int>();

        public SectionCollection Sections { get; } = new SectionCollection();

        internal MainDocumentPart Main => Package.MainDocumentPart;

        private WordprocessingDocument Package
        {
            get
            {
                if (_package == null)
                {
                    _stream = new MemoryStream();
                    _package = WordprocessingDocument.Create(_stream, WordprocessingDocumentType.Document);
                    _package.AddMainDocumentPart().Document = new W.Document(new W.Body());
                }
                return _package;
            }
        }

        /// <summary>
        /// Only Office Open XML is read here. A .doc or other file that Spire.Doc opens fails with
        /// NotSupportedException.
        /// </summary>
        public void LoadFromFile(string fileName)
        {
            byte[] bytes = File.ReadAllBytes(fileName);
            var stream = new MemoryStream();
            stream.Write(bytes, 0, bytes.Length);
            WordprocessingDocument package;
            try
            {
                package = WordprocessingDocument.Open(stream, true);
                if (package.MainDocumentPart?.Document?.Body == null)
                    throw new InvalidDataException("no document body");
            }
            catch (Exception ex)
            {
                throw new NotSupportedException("不支持的文件格式，只能读取 .docx（Office Open XML）文档: " + fileName, ex);
            }
            Dispose();
            _stream = stream;
            _package = package;
            Sections.Clear();

            // Body content is split at each paragraph that carries a section break.
            W.Body body = Main.Document.Body;
            var items = new List<OpenXmlElement>();
            W.SectionProperties last = null;
            foreach (OpenXmlElement element in body.ChildElements.ToList())
            {
                element.Remove();
                if (element is W.SectionProperties sp) { last = sp; continue; }
                items.Add(element);
                W.SectionProperties breakProps = (element as W.Paragraph)?.ParagraphProperties?.SectionProperties;
                if (breakProps != null)
                {
                    breakProps.Remove();
                    Sections.Add(new Section(this, breakProps, items));
                    items = new List<OpenXmlElement>();
                }
            }
            Sections.Add(new Section(this, last ?? new W.SectionProperties(), items));
        }

        public Section AddSection()
        {
            var props = new W.SectionProperties(
                new W.PageSize { Width = 11906U, Height = 16838U },
                new W.PageMargin { Top = 1440, Bottom = 1440, Left = 1800U, Right = 1800U, Header = 851U, Footer = 992U, Gutter = 0U },
                new W.Columns { Space = "425" });
            var section = new Section(this, props, new List<OpenXmlElement>());
            Sections.Add(section);
            return section;
        }

        public void SaveToFile(string fileName, FileFormat fileFormat)
        {
            // Saving as FileFormat.Doc throws here, whereas Spire.Doc writes the binary Word
            // format.
            if (fileFormat != FileFormat.Docx)
                throw new NotSupportedException("只能保存为 .docx 格式");
            var body = new W.Body();
            for (int i = 0; i < Sections.Count; i++)
            {
                Section section = Sections[i];
                var elements = section.Body.ChildObjects.Select(o => o.Element.CloneNode(true)).ToList();
                var props = (W.SectionProperties)section.Props.CloneNode(true);
                if (i < Sections.Count - 1)
                {
                    // A section other than the last ends with a paragraph holding its properties.
                    if (!(elements.LastOrDefault() is W.Paragraph carrier))
                        elements.Add(carrier = new W.Paragraph());
                    (carrier.ParagraphProperties ?? (carrier.ParagraphProperties = new W.ParagraphProperties())).SectionProperties = props;
                }
                else
                    elements.Add(props);
                body.Append(elements);
            }
            uint id = 1;
            foreach (var docPr in body.Descendants<DocumentFormat.OpenXml.Drawing.Wordprocessing.DocProperties>())
                docPr.Id = id++;
            Main.Document.Body = body;
            Main.Document.Save();
            using (Package.Clone(fileName, true)) { }
        }

        /// <summary>Brings an element copied from another document over with the parts, links, styles and lists it refers to.</summary>
        internal void Import(OpenXmlElement element, Document source)
        {
            foreach (OpenXmlElement e in new[] { element }.Concat(element.Descendants()))
            {
                foreach (OpenXmlAttribute a in e.GetAttributes().Where(a => a.NamespaceUri == RelNs))
                {
                    string id = MapRelationship(source, a.Value);
                    if (id != null)
                        e.SetAttribute(new OpenXmlAttribute(a.Prefix, a.LocalName, a.NamespaceUri, id));
                }
                if (e is W.ParagraphStyleId || e is W.RunStyle || e is W.TableStyle)
                    CopyStyle(source, e.GetAttributes().FirstOrDefault(a => a.LocalName == "val").Value);
                else if (e is W.NumberingId num && num.Val != null && num.Val.Value != 0)
                    num.Val = MapNumbering(source, num.Val.Value);
            }
        }

        private string MapRelationship(Document source, string id)
        {
            if (_relMap.TryGetValue((source, id), out string mapped))
                return mapped;
            MainDocumentPart from = source.Main, to = Main;
            OpenXmlPart part = from.Parts.Where(p => p.RelationshipId == id).Select(p => p.OpenXmlPart).FirstOrDefault();
            if (part != null)
                mapped = to.GetIdOfPart(to.AddPart(part));
            else if (from.HyperlinkRelationships.FirstOrDefault(r => r.Id == id) is HyperlinkRelationship link)
                mapped = to.AddHyperlinkRelationship(link.Uri, link.IsExternal).Id;
            else if (from.ExternalRelationships.FirstOrDefault(r => r.Id == id) is ExternalRelationship ext)
                mapped = to.AddExternalRelationship(ext.RelationshipType, ext.Uri).Id;
            return _relMap[(source, id)] = mapped;
        }

        private void CopyStyle(Document source, string styleId)
        {
            W.Styles from = source.Main.StyleDefinitionsPart?.Styles;
            if (styleId == null || from == null)
                return;
            StyleDefinitionsPart part = Main.StyleDefinitionsPart;
            if (part == null)
            {
                part = Main.AddNewPart<StyleDefinitionsPart>();
                part.Styles = new W.Styles();
                if (from.DocDefaults != null)
                    part.Styles.AddChild(from.DocDefaults.CloneNode(true));
            }
            if (part.Styles.Elements<W.Style>().Any(s => s.StyleId == styleId))
                return;
            W.Style style = from.Elements<W.Style>().FirstOrDefault(s => s.StyleId == styleId);
            if (style == null)
                return;
            var copy = (W.Style)style.CloneNode(true);
            Import(copy, source);
            part.Styles.Append(copy);
            CopyStyle(source, style.BasedOn?.Val?.Value);
            CopyStyle(source, style.LinkedStyle?.Val?.Value);
        }

        private int MapNumbering(Document source, int numId)
        {
            if (_numMap.TryGetValue((source, numId), out int mapped))
                return mapped;
            W.Numbering from = source.Main.NumberingDefinitionsPart?.Numbering;
            W.NumberingInstance num = from?.Elements<W.NumberingInstance>().FirstOrDefault(n => n.NumberID?.Value == numId);
            W.AbstractNum abs = from?.Elements<W.AbstractNum>().FirstOrDefault(a => a.AbstractNumberId?.Value == num?.AbstractNumId?.Val?.Value);
            if (abs == null)
                return numId;
            NumberingDefinitionsPart part = Main.NumberingDefinitionsPart;
            if (part == null)
                (part = Main.AddNewPart<NumberingDefinitionsPart>()).Numbering = new W.Numbering();
            W.Numbering to = part.Numbering;
            int absId = to.Elements<W.AbstractNum>().Select(a => a.AbstractNumberId.Value + 1).DefaultIfEmpty(0).Max();
            mapped = to.Elements<W.NumberingInstance>().Select(n => n.NumberID.Value + 1).DefaultIfEmpty(1).Max();
            var newAbs = (W.AbstractNum)abs.CloneNode(true);
            newAbs.AbstractNumberId = absId;
            var newNum = (W.NumberingInstance)num.CloneNode(true);
            newNum.NumberID = mapped;
            newNum.AbstractNumId = new W.AbstractNumId { Val = absId };
            // Every abstractNum goes before the first num; AddChild would replace the one already there.
            to.InsertBefore(newAbs, to.GetFirstChild<W.NumberingInstance>());
            to.Append(newNum);
            return _numMap[(source, numId)] = mapped;
        }

        public void Dispose()
        {
            _package?.Dispose();
            _stream?.Dispose();
            _package = null;
            _stream = null;
        }
    }

    /// <summary>One section: its body and its page properties (sectPr).</summary>
    public class Section
    {
        internal readonly W.SectionProperties Props;

        internal Section(Document document, W.SectionProperties props, IEnumerable<OpenXmlElement> elements)
        {
            Props = props;
            Body = new Body(document, elements.Select(e => DocumentObject.Wrap(e, document)));
            PageSetup = new PageSetup(props);
            Columns = new ColumnCollection(props);
        }

        public Body Body { get; }
        public PageSetup PageSetup { get; }
        public ColumnCollection Columns { get; }
    }
}
