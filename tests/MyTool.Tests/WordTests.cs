/*
 * Builds small Word files with the Open XML SDK and checks report merging, report-type recognition
 * and label parsing against them. Docx writes each file into a per-instance temp directory, and P,
 * T, Cover and Picture supply the content. The merge tests pass these files to
 * WordMergeService.MergeAndFormatFiles, then reopen the output to validate it and inspect its
 * paragraphs, sections, picture and numbering. The remaining tests call FileImportService and
 * ParagraphParser directly; one of them loads its file through Spire.Doc to get the paragraph
 * text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DaltaTo;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Validation;
using MyTool.MergeText.FileProcessing;
using MyTool.sub_启明星信息导入;
using Xunit;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace MyTool.Tests
{
    public class WordTests
    {
        /// <summary>
        /// A random name under the temp path gives each instance its own directory. Because xUnit
        /// makes a new instance per test, fixed names such as out.docx never meet files from
        /// another test.
        /// </summary>
        private readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        private static W.Paragraph P(string text) => new W.Paragraph(new W.Run(new W.Text(text)));

        /// <summary>
        /// The grid gets one GridColumn per cell of rows[0], so at least one row is required.
        /// </summary>
        private static W.Table T(params string[][] rows) =>
            new W.Table(new OpenXmlElement[] { new W.TableProperties(), new W.TableGrid(rows[0].Select(c => new W.GridColumn())) }
                .Concat(rows.Select(r => new W.TableRow(r.Select(c => new W.TableCell(P(c)))))));

        /// <summary>
        /// Enumerable.Range(2, count - 1) numbers the rest from 2 to count. For example, Cover(x,
        /// 32) yields 32 paragraphs: x, then 封面2 through 封面32.
        /// </summary>
        private static IEnumerable<W.Paragraph> Cover(string first, int count) =>
            new[] { P(first) }.Concat(Enumerable.Range(2, count - 1).Select(i => P("封面" + i)));

        /// <summary>
        /// The main part exists before the builder runs, so any parts the builder adds get
        /// relationship ids in this document. Disposing the WordprocessingDocument writes the file.
        /// </summary>
        private string Docx(string name, Func<MainDocumentPart, IEnumerable<OpenXmlElement>> body)
        {
            string path = Path.Combine(_dir, name);
            using (var doc = WordprocessingDocument.Create(path, WordprocessingDocumentType.Document))
            {
                MainDocumentPart main = doc.AddMainDocumentPart();
                main.Document = new W.Document(new W.Body(body(main)));
            }
            return path;
        }

        // An 800 × 400 pt picture in its own paragraph.
        private static W.Paragraph Picture(MainDocumentPart main)
        {
            ImagePart image = main.AddImagePart(ImagePartType.Png);
            image.FeedData(new MemoryStream(Convert.FromBase64String(
                "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==")));
            string ext = "<wp:extent cx=\"10160000\" cy=\"5080000\"/>";
            // The run is parsed from raw XML. Its r:embed takes the id that GetIdOfPart returned,
            // which ties the drawing to the image part just added.
            return new W.Paragraph(new W.Run("<w:r xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:drawing>" +
                "<wp:inline xmlns:wp=\"http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing\">" + ext +
                "<wp:docPr id=\"7\" name=\"p\"/><a:graphic xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\">" +
                "<a:graphicData uri=\"http://schemas.openxmlformats.org/drawingml/2006/picture\"><pic:pic xmlns:pic=\"http://schemas.openxmlformats.org/drawingml/2006/picture\">" +
                "<pic:nvPicPr><pic:cNvPr id=\"0\" name=\"p\"/><pic:cNvPicPr/></pic:nvPicPr><pic:blipFill>" +
                "<a:blip r:embed=\"" + main.GetIdOfPart(image) + "\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"/>" +
                "<a:stretch><a:fillRect/></a:stretch></pic:blipFill><pic:spPr><a:xfrm><a:off x=\"0\" y=\"0\"/><a:ext cx=\"10160000\" cy=\"5080000\"/></a:xfrm>" +
                "<a:prstGeom prst=\"rect\"/></pic:spPr></pic:pic></a:graphicData></a:graphic></wp:inline></w:drawing></w:r>"));
        }

        [Fact]
        public void MergeGivesOneCalculationBook()
        {
            // The 32 cover paragraphs, the body text and the picture paragraph make the 34
            // paragraphs counted below; the table is not a paragraph.
            string qmx = Docx("qmx.docx", m => Cover("启明星 计算书", 32).Cast<OpenXmlElement>()
                .Concat(new OpenXmlElement[] { P("QMX正文"), Picture(m), T(new[] { "a", "b" }) }));
            string lz = Docx("lz.docx", m => Cover("理正 深基坑", 11).Concat(new[] { P("理正正文") }));
            string output = Path.Combine(_dir, "out.docx");

            // The third path does not exist and has an empty section name, yet it still gets a
            // section headed 1.3 剖面3 with a placeholder text.
            WordMergeService.MergeAndFormatFiles(new[] { qmx, lz, Path.Combine(_dir, "missing.docx") },
                new[] { "A-A", "B-B", "" }, new[] { FileType.Qimingxing, FileType.Milevel, FileType.Milevel }, output);

            // The source must still hold its 34 paragraphs, so the merge leaves its inputs as they
            // were.
            using (var source = WordprocessingDocument.Open(qmx, false))
                Assert.Equal(34, source.MainDocumentPart.Document.Body.Elements<W.Paragraph>().Count());
            using (var doc = WordprocessingDocument.Open(output, false))
            {
                Assert.Empty(new OpenXmlValidator().Validate(doc));
                W.Body body = doc.MainDocumentPart.Document.Body;
                // No cover paragraph from either report survives. Each section starts with a
                // heading numbered 1.1, 1.2 or 1.3 that carries the given name.
                Assert.Equal(new[] { "计算书", "1.1 A-A", "QMX正文", "", "", "1.2 B-B", "理正正文", "1.3 剖面3", "【理正计算书】", "此计算书内容待补充。" },
                    body.Elements<W.Paragraph>().Select(p => p.InnerText));
                Assert.Equal("a", body.Elements<W.Table>().Single().Descendants<W.TableCell>().First().InnerText);
                Assert.Equal("28", body.Descendants<W.FontSize>().First().Val.Value);
                var sections = body.Descendants<W.SectionProperties>().ToList();
                Assert.Equal(4, sections.Count);
                Assert.All(sections.Skip(1), s => Assert.Equal(2, (int)s.GetFirstChild<W.Columns>().ColumnCount.Value));
                Assert.All(sections, s => Assert.Equal(23811U, s.GetFirstChild<W.PageSize>().Width.Value));

                // The picture came along with its image part and was shrunk to the column width (about 494.9 pt).
                var blip = body.Descendants<DocumentFormat.OpenXml.Drawing.Blip>().Single();
                // GetPartById resolves the embed id in the output's own main part, so the image
                // part itself must have been copied along with the reference.
                Assert.IsAssignableFrom<ImagePart>(doc.MainDocumentPart.GetPartById(blip.Embed));
                var extent = body.Descendants<DocumentFormat.OpenXml.Drawing.Wordprocessing.Extent>().Single();
                // Dividing EMUs by 12700 gives points, so 10160000 EMU is 800 pt. Shrunk to about
                // 494.9 pt wide, the 2:1 picture keeps about 247.4 pt of height.
                Assert.InRange(extent.Cx.Value / 12700.0, 494, 496);
                Assert.InRange(extent.Cy.Value / 12700.0, 247, 248);
            }
        }

        // A 理正 report with one numbered item and one heading numbered through its style, both on its list 1.
        private string NumberedReport(string name, W.NumberFormatValues format) => Docx(name, m =>
        {
            // Both reports get the same ids, numId 1 over abstractNumId 0, and differ only in the
            // level format. Merging two of them therefore makes the ids collide.
            m.AddNewPart<NumberingDefinitionsPart>().Numbering = new W.Numbering(
                new W.AbstractNum(new W.Level(new W.NumberingFormat { Val = format }) { LevelIndex = 0 }) { AbstractNumberId = 0 },
                new W.NumberingInstance(new W.AbstractNumId { Val = 0 }) { NumberID = 1 });
            // The style id carries the report name, so the two styles differ by id, but each style
            // points at numId 1 of its own report.
            m.AddNewPart<StyleDefinitionsPart>().Styles = new W.Styles(new W.Style(new W.StyleParagraphProperties(
                new W.NumberingProperties(new W.NumberingId { Val = 1 }))) { Type = W.StyleValues.Paragraph, StyleId = "H" + name });
            return Cover("理正 深基坑", 11).Concat(new[]
            {
                new W.Paragraph(new W.ParagraphProperties(new W.NumberingProperties(new W.NumberingLevelReference { Val = 0 }, new W.NumberingId { Val = 1 })), new W.Run(new W.Text("项"))),
                new W.Paragraph(new W.ParagraphProperties(new W.ParagraphStyleId { Val = "H" + name }), new W.Run(new W.Text("标题"))),
            });
        });

        [Fact]
        public void MergeKeepsEachReportsNumbering()
        {
            string output = Path.Combine(_dir, "out.docx");
            // Report a uses decimal numbering and report b upper letters, so each item's numId
            // must lead to its own report's format.
            WordMergeService.MergeAndFormatFiles(new[] { NumberedReport("a", W.NumberFormatValues.Decimal), NumberedReport("b", W.NumberFormatValues.UpperLetter) },
                new[] { "A-A", "B-B" }, new[] { FileType.Milevel, FileType.Milevel }, output);

            using (var doc = WordprocessingDocument.Open(output, false))
            {
                Assert.Empty(new OpenXmlValidator().Validate(doc));
                W.Numbering numbering = doc.MainDocumentPart.NumberingDefinitionsPart.Numbering;
                // Single fails for a numId or abstractNumId that is not defined.
                W.NumberFormatValues FormatOf(W.NumberingId id)
                {
                    // Follows the numId to its NumberingInstance, then the abstractNumId to its
                    // AbstractNum, and returns that list's single format.
                    W.NumberingInstance num = numbering.Elements<W.NumberingInstance>().Single(n => n.NumberID.Value == id.Val.Value);
                    return numbering.Elements<W.AbstractNum>().Single(a => a.AbstractNumberId.Value == num.AbstractNumId.Val.Value)
                        .Descendants<W.NumberingFormat>().Single().Val.Value;
                }
                var expected = new[] { W.NumberFormatValues.Decimal, W.NumberFormatValues.UpperLetter };
                // In the body, only each report's directly numbered paragraph has a numId, while
                // the headings keep theirs in the styles. Each query therefore yields one format
                // per report, in merge order.
                Assert.Equal(expected, doc.MainDocumentPart.Document.Body.Descendants<W.NumberingId>().Select(FormatOf));
                Assert.Equal(expected, doc.MainDocumentPart.StyleDefinitionsPart.Styles.Descendants<W.NumberingId>().Select(FormatOf));
            }
        }

        [Fact]
        public void ImportRecognisesReportType()
        {
            var service = new FileImportService();
            string doc = Path.Combine(_dir, "old.doc");
            // Seven raw bytes under a .doc name give a file that both IdentifyFileType and
            // ImportFile must turn down.
            File.WriteAllBytes(doc, new byte[] { 0xD0, 0xCF, 0x11, 0xE0, 1, 2, 3 });

            // The QMX 启明星 marker sits in the second paragraph, so recognition looks past the first
            // paragraph.
            Assert.Equal(FileType.Qimingxing, service.IdentifyFileType(Docx("a.docx", m => new[] { P("x"), P("QMX 启明星") })));
            Assert.Equal(FileType.Milevel, service.IdentifyFileType(Docx("b.docx", m => new[] { P("理正软件") })));
            Assert.Equal(FileType.Unknown, service.IdentifyFileType(Docx("c.docx", m => new[] { P("普通文档") })));
            Assert.Equal(FileType.Unknown, service.IdentifyFileType(doc));
            Assert.False(service.ImportFile(doc).Success);
        }

        // The 启明星 import (AddProfileInformation) reads its labelled values with these rules.
        [Fact]
        public void ReportLabelsGiveTheirValues()
        {
            double depth = -1;
            string unit = "";
            // A full-width colon follows the label, and the number and its unit after it fill both
            // ref values.
            ParagraphParser.ExtractNumberWithUnitFromParagraph("基坑设计深度：12.5m", "基坑设计深度", ref depth, ref unit);
            Assert.Equal((12.5, "m"), (depth, unit));

            // a label inside a longer word, or no number right after the label, leaves the values as they were
            ParagraphParser.ExtractNumberWithUnitFromParagraph("设计地面标高：3", "地面标高", ref depth, ref unit);
            ParagraphParser.ExtractNumberWithUnitFromParagraph("地面标高 约3m", "地面标高", ref depth, ref unit);
            Assert.Equal((12.5, "m"), (depth, unit));

            string wallType = "";
            // The label includes its ASCII colon. The value keeps neither the leading space nor
            // the closing semicolon.
            ParagraphParser.ExtractTextFromParagraph("挡墙类型: 排桩;", "挡墙类型:", ref wallType);
            Assert.Equal("排桩", wallType);
        }

        // AddProfileInformation reads each paragraph's Text; two labels on two lines of one paragraph keep their own values.
        [Fact]
        public void LabelsOnTwoLinesGiveTheirOwnValues()
        {
            string path = Docx("two.docx", m => new[] { new W.Paragraph(new W.Run(new W.Text("挡墙类型: 灌注桩"), new W.Break(), new W.Text("桩长: 18.00m"))) });
            // Loading through Spire.Doc gives the same paragraph Text the import parses, whatever
            // the Break becomes in it.
            var doc = new Spire.Doc.Document();
            doc.LoadFromFile(path);
            string text = ((Spire.Doc.Documents.Paragraph)doc.Sections[0].Body.ChildObjects[0]).Text;

            string wallType = "";
            double length = 0;
            string unit = "";
            // The wall type must end at the line, giving 灌注桩 without the 桩长 text that follows.
            ParagraphParser.ExtractTextFromParagraph(text, "挡墙类型:", ref wallType);
            ParagraphParser.ExtractNumberWithUnitFromParagraph(text, "桩长: ", ref length, ref unit);
            Assert.Equal(("灌注桩", 18.0, "m"), (wallType, length, unit));
        }
    }
}
