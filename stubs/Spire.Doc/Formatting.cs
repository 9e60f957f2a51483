// Replacement for Spire.Doc written for this project on DocumentFormat.OpenXml (not the vendor's library):
// character, paragraph, table, cell and page formatting, written straight into the OpenXML properties.
// Sizes are in points; OpenXML stores twentieths (twips), half points and eighths of a point.
using System;
using System.Drawing;
using System.Linq;
using DocumentFormat.OpenXml;
using Spire.Doc.Documents;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Spire.Doc.Formatting
{
    /// <summary>Run properties (w:rPr of a run, or of a list level's number).</summary>
    public class CharacterFormat
    {
        private readonly OpenXmlCompositeElement _props;

        internal CharacterFormat(OpenXmlCompositeElement props) => _props = props;

        private W.RunFonts Fonts => Xml.Get<W.RunFonts>(_props);

        public bool Bold
        {
            get { var b = _props.GetFirstChild<W.Bold>(); return b != null && (b.Val == null || b.Val.Value); }
            set => Xml.Put(_props, value ? new W.Bold() : new W.Bold { Val = false });
        }

        public float FontSize
        {
            get => float.TryParse(_props.GetFirstChild<W.FontSize>()?.Val?.Value, out float half) ? half / 2 : 0f;
            set
            {
                string half = ((int)Math.Round(value * 2)).ToString();
                Xml.Put(_props, new W.FontSize { Val = half });
                Xml.Put(_props, new W.FontSizeComplexScript { Val = half });
            }
        }

        /// <summary>Font of Latin text (ascii and high-ANSI).</summary>
        public string FontNameAscii
        {
            get => Fonts.Ascii?.Value;
            set { Fonts.Ascii = value; Fonts.HighAnsi = value; }
        }

        /// <summary>Font of East Asian text.</summary>
        public string FontNameFarEast
        {
            get => Fonts.EastAsia?.Value;
            set => Fonts.EastAsia = value;
        }

        /// <summary>The range's font: it fills every script whose font has not been named on its own.</summary>
        public string FontName
        {
            get => Fonts.Ascii?.Value;
            set
            {
                W.RunFonts f = Fonts;
                if (f.Ascii == null) f.Ascii = value;
                if (f.HighAnsi == null) f.HighAnsi = value;
                if (f.EastAsia == null) f.EastAsia = value;
                if (f.ComplexScript == null) f.ComplexScript = value;
            }
        }
    }

    public class ParagraphFormat
    {
        private readonly Paragraph _paragraph;

        internal ParagraphFormat(Paragraph paragraph) => _paragraph = paragraph;

        private W.SpacingBetweenLines Spacing => Xml.Get<W.SpacingBetweenLines>(_paragraph.Props);

        /// <summary>Points; with the Multiple rule 12 means single spacing.</summary>
        public float LineSpacing
        {
            get => float.TryParse(Spacing.Line?.Value, out float twips) ? twips / 20 : 12f;
            set => Spacing.Line = ((int)Math.Round(value * 20)).ToString();
        }

        public LineSpacingRule LineSpacingRule
        {
            get => Spacing.LineRule?.Value == W.LineSpacingRuleValues.Exact ? LineSpacingRule.Exactly
                : Spacing.LineRule?.Value == W.LineSpacingRuleValues.AtLeast ? LineSpacingRule.AtLeast : LineSpacingRule.Multiple;
            set => Spacing.LineRule = value == LineSpacingRule.Exactly ? W.LineSpacingRuleValues.Exact
                : value == LineSpacingRule.AtLeast ? W.LineSpacingRuleValues.AtLeast : W.LineSpacingRuleValues.Auto;
        }

        public float AfterSpacing
        {
            get => float.TryParse(Spacing.After?.Value, out float twips) ? twips / 20 : 0f;
            set => Spacing.After = ((int)Math.Round(value * 20)).ToString();
        }

        /// <summary>
        /// Write-only in this stub, unlike Spire.Doc, where ParagraphFormat.HorizontalAlignment can
        /// also be read.
        /// </summary>
        public HorizontalAlignment HorizontalAlignment
        {
            set => Xml.Put(_paragraph.Props, new W.Justification
            {
                Val = value == HorizontalAlignment.Center ? W.JustificationValues.Center
                    : value == HorizontalAlignment.Right ? W.JustificationValues.Right
                    : value == HorizontalAlignment.Justify ? W.JustificationValues.Both : W.JustificationValues.Left
            });
        }

        public bool PageBreakBefore
        {
            get { var b = _paragraph.P.ParagraphProperties?.PageBreakBefore; return b != null && (b.Val == null || b.Val.Value); }
            set => Xml.Put(_paragraph.Props, new W.PageBreakBefore { Val = value });
        }
    }

    /// <summary>The list a paragraph is numbered in (w:numPr), looked up in the numbering part.</summary>
    public class ListFormat
    {
        private readonly Paragraph _paragraph;

        internal ListFormat(Paragraph paragraph) => _paragraph = paragraph;

        public ListLevel CurrentListLevel
        {
            get
            {
                W.NumberingProperties numPr = _paragraph.P.ParagraphProperties?.NumberingProperties;
                int? numId = numPr?.NumberingId?.Val?.Value;
                int level = numPr?.NumberingLevelReference?.Val?.Value ?? 0;
                W.Numbering numbering = numId == null ? null : _paragraph.Owner?.Main.NumberingDefinitionsPart?.Numbering;
                W.NumberingInstance num = numbering?.Elements<W.NumberingInstance>().FirstOrDefault(n => n.NumberID?.Value == numId);
                W.AbstractNum abs = numbering?.Elements<W.AbstractNum>().FirstOrDefault(a => a.AbstractNumberId?.Value == num?.AbstractNumId?.Val?.Value);
                W.Level lvl = abs?.Elements<W.Level>().FirstOrDefault(l => l.LevelIndex?.Value == level);
                return lvl == null ? null : new ListLevel(lvl);
            }
        }
    }

    public class ListLevel
    {
        private readonly W.Level _level;

        internal ListLevel(W.Level level) => _level = level;

        public CharacterFormat CharacterFormat =>
            new CharacterFormat(_level.NumberingSymbolRunProperties ?? (_level.NumberingSymbolRunProperties = new W.NumberingSymbolRunProperties()));

        /// <summary>Indent of the number in points.</summary>
        public float NumberPosition
        {
            get => float.TryParse(_level.PreviousParagraphProperties?.Indentation?.Left?.Value, out float twips) ? twips / 20 : 0f;
            set
            {
                var props = _level.PreviousParagraphProperties ?? (_level.PreviousParagraphProperties = new W.PreviousParagraphProperties());
                Xml.Get<W.Indentation>(props).Left = ((int)Math.Round(value * 20)).ToString();
            }
        }
    }

    public class TableFormat
    {
        private readonly W.TableProperties _props;

        internal TableFormat(W.TableProperties props) => _props = props;

        public Borders Borders => new Borders(Xml.Get<W.TableBorders>(_props));
    }

    public class CellFormat
    {
        private readonly W.TableCellProperties _props;

        internal CellFormat(W.TableCellProperties props) => _props = props;

        /// <summary>
        /// Write-only in this stub, unlike Spire.Doc, where CellFormat.VerticalAlignment can also
        /// be read.
        /// </summary>
        public VerticalAlignment VerticalAlignment
        {
            set => Xml.Put(_props, new W.TableCellVerticalAlignment
            {
                Val = value == VerticalAlignment.Middle ? W.TableVerticalAlignmentValues.Center
                    : value == VerticalAlignment.Bottom ? W.TableVerticalAlignmentValues.Bottom : W.TableVerticalAlignmentValues.Top
            });
        }

        public Borders Borders => new Borders(Xml.Get<W.TableCellBorders>(_props));

        public Paddings Paddings => new Paddings(Xml.Get<W.TableCellMargin>(_props));
    }

    /// <summary>The four outer and two inner borders of a table or cell.</summary>
    public class Borders
    {
        private readonly OpenXmlCompositeElement _borders;

        internal Borders(OpenXmlCompositeElement borders) => _borders = borders;

        private W.BorderType[] All => new W.BorderType[]
        {
            Xml.Get<W.TopBorder>(_borders), Xml.Get<W.LeftBorder>(_borders), Xml.Get<W.BottomBorder>(_borders),
            Xml.Get<W.RightBorder>(_borders), Xml.Get<W.InsideHorizontalBorder>(_borders), Xml.Get<W.InsideVerticalBorder>(_borders)
        };

        /// <summary>
        /// BorderType and LineWidth are write-only in this stub, unlike Spire.Doc, where a border's
        /// style and width can also be read.
        /// </summary>
        public BorderStyle BorderType
        {
            set
            {
                foreach (W.BorderType b in All)
                    b.Val = value == BorderStyle.Single ? W.BorderValues.Single : value == BorderStyle.Double ? W.BorderValues.Double
                        : value == BorderStyle.Dot ? W.BorderValues.Dotted : W.BorderValues.None;
            }
        }

        /// <summary>Points (stored in eighths of a point).</summary>
        public float LineWidth
        {
            set { foreach (W.BorderType b in All) b.Size = (uint)Math.Round(value * 8); }
        }
    }

    /// <summary>Cell margins (w:tcMar) in points.</summary>
    public class Paddings
    {
        private readonly W.TableCellMargin _margin;

        internal Paddings(W.TableCellMargin margin) => _margin = margin;

        private static void Set(W.TableWidthType width, float points)
        {
            width.Width = ((int)Math.Round(points * 20)).ToString();
            width.Type = W.TableWidthUnitValues.Dxa;
        }

        /// <summary>
        /// All four paddings are write-only in this stub, unlike Spire.Doc, where they can also be
        /// read.
        /// </summary>
        public float Top { set => Set(Xml.Get<W.TopMargin>(_margin), value); }
        public float Bottom { set => Set(Xml.Get<W.BottomMargin>(_margin), value); }
        public float Left { set => Set(Xml.Get<W.LeftMargin>(_margin), value); }
        public float Right { set => Set(Xml.Get<W.RightMargin>(_margin), value); }
    }

    /// <summary>Page margins (w:pgMar) in points.</summary>
    public class Margins
    {
        private readonly W.SectionProperties _props;

        internal Margins(W.SectionProperties props) => _props = props;

        private W.PageMargin Margin
        {
            get
            {
                W.PageMargin m = _props.GetFirstChild<W.PageMargin>();
                if (m == null)
                    _props.AddChild(m = new W.PageMargin { Top = 1440, Bottom = 1440, Left = 1800U, Right = 1800U, Header = 851U, Footer = 992U, Gutter = 0U });
                return m;
            }
        }

        private static int Twips(float points) => (int)Math.Round(points * 20);

        public float Top { get => Margin.Top.Value / 20f; set => Margin.Top = Twips(value); }
        public float Bottom { get => Margin.Bottom.Value / 20f; set => Margin.Bottom = Twips(value); }
        public float Left { get => Margin.Left.Value / 20f; set => Margin.Left = (uint)Twips(value); }
        public float Right { get => Margin.Right.Value / 20f; set => Margin.Right = (uint)Twips(value); }
    }

    /// <summary>Page size, orientation, margins and vertical alignment of a section (w:sectPr).</summary>
    public class PageSetup
    {
        private readonly W.SectionProperties _props;

        internal PageSetup(W.SectionProperties props)
        {
            _props = props;
            Margins = new Margins(props);
        }

        private W.PageSize Size => Xml.Get<W.PageSize>(_props);

        public Margins Margins { get; }

        /// <summary>Points, as given; landscape pages are stored wider than high.</summary>
        public SizeF PageSize
        {
            get => new SizeF((Size.Width?.Value ?? 0) / 20f, (Size.Height?.Value ?? 0) / 20f);
            set
            {
                Size.Width = (uint)Math.Round(value.Width * 20);
                Size.Height = (uint)Math.Round(value.Height * 20);
                if (Size.Orient?.Value == W.PageOrientationValues.Landscape)
                    Orientation = PageOrientation.Landscape;
            }
        }

        public PageOrientation Orientation
        {
            get => Size.Orient?.Value == W.PageOrientationValues.Landscape ? PageOrientation.Landscape : PageOrientation.Portrait;
            set
            {
                W.PageSize size = Size;
                bool landscape = value == PageOrientation.Landscape;
                size.Orient = landscape ? W.PageOrientationValues.Landscape : W.PageOrientationValues.Portrait;
                uint w = size.Width?.Value ?? 0, h = size.Height?.Value ?? 0;
                if (landscape == (w < h))
                {
                    size.Width = h;
                    size.Height = w;
                }
            }
        }

        /// <summary>
        /// Write-only in this stub, unlike Spire.Doc, where PageSetup.VerticalAlignment can also be
        /// read.
        /// </summary>
        public PageAlignment VerticalAlignment
        {
            set => Xml.Put(_props, new W.VerticalTextAlignmentOnPage
            {
                Val = value == PageAlignment.Middle ? W.VerticalJustificationValues.Center
                    : value == PageAlignment.Bottom ? W.VerticalJustificationValues.Bottom
                    : value == PageAlignment.Justified ? W.VerticalJustificationValues.Both : W.VerticalJustificationValues.Top
            });
        }
    }
}
