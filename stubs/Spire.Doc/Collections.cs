// Replacement for Spire.Doc written for this project on DocumentFormat.OpenXml (not the vendor's library):
// the collections behind Sections, Body.ChildObjects, Rows, Cells, Paragraphs and Columns.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using Spire.Doc.Documents;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Spire.Doc.Collections
{
    /// <summary>
    /// Each collection copies its items into a list. When a DocumentObjectCollection has an XML
    /// container, adding or removing an object also moves its element into or out of that
    /// container. An object owned by another document is first passed through Document.Import.
    /// </summary>
    public abstract class ObjectList<T> : IEnumerable<T>
    {
        internal readonly List<T> Items;

        internal ObjectList(IEnumerable<T> items) => Items = items.ToList();

        public int Count => Items.Count;
        public T this[int index] => Items[index];
        public IEnumerator<T> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class SectionCollection : ObjectList<Section>
    {
        internal SectionCollection() : base(new Section[0]) { }

        internal void Add(Section section) => Items.Add(section);
        public void Clear() => Items.Clear();
        public void RemoveAt(int index) => Items.RemoveAt(index);
    }

    public class RowCollection : ObjectList<TableRow>
    {
        internal RowCollection(IEnumerable<TableRow> rows) : base(rows) { }
    }

    public class CellCollection : ObjectList<TableCell>
    {
        internal CellCollection(IEnumerable<TableCell> cells) : base(cells) { }
    }

    public class ParagraphCollection : ObjectList<Paragraph>
    {
        internal ParagraphCollection(IEnumerable<Paragraph> paragraphs) : base(paragraphs) { }
    }

    /// <summary>
    /// Child objects of a body, paragraph or cell. Inside a paragraph or cell, adding and removing also
    /// change the XML; a section body is written out from this list when the document is saved.
    /// </summary>
    public class DocumentObjectCollection : ObjectList<DocumentObject>
    {
        private readonly Document _owner;
        private readonly OpenXmlElement _container;

        internal DocumentObjectCollection(Document owner, IEnumerable<DocumentObject> items, OpenXmlElement container)
            : base(items)
        {
            _owner = owner;
            _container = container;
        }

        public int IndexOf(DocumentObject obj) => Items.IndexOf(obj);

        public int Add(DocumentObject obj)
        {
            if (obj.Owner != _owner)
            {
                if (obj.Owner != null)
                    _owner.Import(obj.Element, obj.Owner);
                obj.Owner = _owner;
            }
            if (_container != null)
            {
                obj.Element.Remove();
                _container.AppendChild(obj.Element);
            }
            Items.Add(obj);
            return Items.Count - 1;
        }

        public void Remove(DocumentObject obj)
        {
            if (Items.Remove(obj) && _container != null)
                obj.Element.Remove();
        }
    }

    public class Body
    {
        private readonly Document _document;

        internal Body(Document document, IEnumerable<DocumentObject> items)
        {
            _document = document;
            ChildObjects = new DocumentObjectCollection(document, items, null);
        }

        public DocumentObjectCollection ChildObjects { get; }

        public Paragraph AddParagraph()
        {
            var paragraph = new Paragraph(new W.Paragraph(), _document);
            ChildObjects.Add(paragraph);
            return paragraph;
        }
    }

    /// <summary>The text columns of a section (w:cols).</summary>
    public class ColumnCollection
    {
        private readonly W.SectionProperties _props;

        internal ColumnCollection(W.SectionProperties props) => _props = props;

        public int Count => _props.GetFirstChild<W.Columns>()?.ColumnCount?.Value ?? 1;

        public void Populate(int count, float spacing)
        {
            Xml.Put(_props, new W.Columns
            {
                ColumnCount = (short)count,
                Space = ((int)System.Math.Round(spacing * 20)).ToString(),
                EqualWidth = true
            });
        }
    }
}
