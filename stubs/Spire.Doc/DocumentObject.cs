// Replacement for Spire.Doc written for this project on DocumentFormat.OpenXml (not the vendor's library):
// body objects (paragraphs, tables, runs) as thin wrappers that read and write the OpenXML elements.
using System;
using System.Linq;
using DocumentFormat.OpenXml;
using Spire.Doc.Collections;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using Spire.Doc.Formatting;
using Spire.Doc.Interface;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Spire.Doc
{
    public enum LineSpacingRule { AtLeast, Exactly, Multiple }
    public enum WidthType { Auto, Percentage, Twip }
    public enum CellWidthType { Auto, Percentage, Point }
    public enum TableRowHeightType { AtLeast, Exactly, Auto }

    public abstract class DocumentObject : IDocumentObject
    {
        internal readonly OpenXmlElement Element;
        internal Document Owner;

        internal DocumentObject(OpenXmlElement element, Document owner)
        {
            Element = element;
            Owner = owner;
        }

        /// <summary>A deep copy; it keeps referring to this document's parts until it is added elsewhere.</summary>
        public DocumentObject Clone() => Wrap(Element.CloneNode(true), Owner);

        /// <summary>The text an element inside a run stands for: a tab as '\t', a line break (w:br that is not a page or column break, w:cr) as '\n'.</summary>
        internal static string TextOf(OpenXmlElement e)
        {
            if (e is W.Text t) return t.Text;
            if (e is W.TabChar) return "\t";
            if (e is W.CarriageReturn) return "\n";
            if (e is W.Break br && br.Type?.Value != W.BreakValues.Page && br.Type?.Value != W.BreakValues.Column) return "\n";
            return "";
        }

        internal static DocumentObject Wrap(OpenXmlElement element, Document owner)
        {
            switch (element)
            {
                case W.Paragraph p: return new Paragraph(p, owner);
                case W.Table t: return new Table(t, owner);
                case W.Run r when r.Descendants<W.Drawing>().Any(): return new DocPicture(r, owner);
                case W.Run r when r.Elements<W.Break>().Any() && !r.Elements<W.Text>().Any(): return new Break(r, owner);
                case W.Run r: return new TextRange(r, owner);
                default: return new OtherObject(element, owner);
            }
        }
    }

    /// <summary>Any other body or paragraph element (bookmarks, content controls, ...), carried as it is.</summary>
    internal class OtherObject : DocumentObject
    {
        internal OtherObject(OpenXmlElement element, Document owner) : base(element, owner) { }
    }

    public class Break : DocumentObject
    {
        internal Break(W.Run run, Document owner) : base(run, owner) { }

        public BreakType BreakType
        {
            get
            {
                var type = Element.Elements<W.Break>().First().Type?.Value;
                return type == W.BreakValues.Page ? BreakType.PageBreak
                    : type == W.BreakValues.Column ? BreakType.ColumnBreak : BreakType.LineBreak;
            }
        }
    }

    public class PreferredWidth
    {
        public PreferredWidth(WidthType type, short value)
        {
            Type = type;
            Value = value;
        }

        public WidthType Type { get; }
        public short Value { get; }
    }

    public class Table : DocumentObject
    {
        internal Table(W.Table table, Document owner) : base(table, owner) { }

        private W.TableProperties Props =>
            Element.GetFirstChild<W.TableProperties>() ?? Element.PrependChild(new W.TableProperties());

        public RowCollection Rows => new RowCollection(Element.Elements<W.TableRow>().Select(r => new TableRow(r, Owner)));

        /// <summary>
        /// Write-only in this stub, unlike Spire.Doc, whose Table.PreferredWidth can also be read.
        /// </summary>
        public PreferredWidth PreferredWidth
        {
            set => Xml.Put(Props, new W.TableWidth
            {
                Type = value.Type == WidthType.Percentage ? W.TableWidthUnitValues.Pct
                    : value.Type == WidthType.Twip ? W.TableWidthUnitValues.Dxa : W.TableWidthUnitValues.Auto,
                Width = (value.Type == WidthType.Percentage ? value.Value * 50 : value.Value).ToString()
            });
        }

        public TableFormat TableFormat => new TableFormat(Props);
    }

    public class TableRow : DocumentObject
    {
        internal TableRow(W.TableRow row, Document owner) : base(row, owner) { }

        private W.TableRowHeight RowHeight
        {
            get
            {
                var row = (W.TableRow)Element;
                var props = row.TableRowProperties ?? (row.TableRowProperties = new W.TableRowProperties());
                return Xml.Get<W.TableRowHeight>(props);
            }
        }

        public CellCollection Cells => new CellCollection(Element.Elements<W.TableCell>().Select(c => new TableCell(c, Owner)));

        public float Height
        {
            get => (RowHeight.Val?.Value ?? 0) / 20f;
            set => RowHeight.Val = (uint)Math.Round(value * 20);
        }

        public TableRowHeightType HeightType
        {
            get => RowHeight.HeightType?.Value == W.HeightRuleValues.Exact ? TableRowHeightType.Exactly
                : RowHeight.HeightType?.Value == W.HeightRuleValues.Auto ? TableRowHeightType.Auto : TableRowHeightType.AtLeast;
            set => RowHeight.HeightType = value == TableRowHeightType.Exactly ? W.HeightRuleValues.Exact
                : value == TableRowHeightType.Auto ? W.HeightRuleValues.Auto : W.HeightRuleValues.AtLeast;
        }
    }

    public class TableCell : DocumentObject
    {
        internal TableCell(W.TableCell cell, Document owner) : base(cell, owner) { }

        private W.TableCellProperties Props
        {
            get
            {
                var cell = (W.TableCell)Element;
                return cell.TableCellProperties ?? (cell.TableCellProperties = new W.TableCellProperties());
            }
        }

        public ParagraphCollection Paragraphs => new ParagraphCollection(Element.Elements<W.Paragraph>().Select(p => new Paragraph(p, Owner)));

        public DocumentObjectCollection ChildObjects => new DocumentObjectCollection(Owner,
            Element.ChildElements.Where(e => !(e is W.TableCellProperties)).Select(e => Wrap(e, Owner)), Element);

        public CellFormat CellFormat => new CellFormat(Props);

        public void SetCellWidth(float width, CellWidthType type)
        {
            Xml.Put(Props, new W.TableCellWidth
            {
                Type = type == CellWidthType.Point ? W.TableWidthUnitValues.Dxa
                    : type == CellWidthType.Percentage ? W.TableWidthUnitValues.Pct : W.TableWidthUnitValues.Auto,
                Width = ((int)Math.Round(type == CellWidthType.Point ? width * 20 : type == CellWidthType.Percentage ? width * 50 : 0)).ToString()
            });
        }
    }

    /// <summary>Helpers for writing child elements in their schema order.</summary>
    internal static class Xml
    {
        internal static T Put<T>(OpenXmlCompositeElement parent, T child) where T : OpenXmlElement
        {
            parent.RemoveAllChildren<T>();
            parent.AddChild(child);
            return child;
        }

        internal static T Get<T>(OpenXmlCompositeElement parent) where T : OpenXmlElement, new()
        {
            T child = parent.GetFirstChild<T>();
            if (child == null)
                parent.AddChild(child = new T());
            return child;
        }
    }
}
