/*
 * Recognises a loaded Word document by marker text in its paragraphs and, when chosen, strips the
 * leading paragraphs in place. With priority 100 it is consulted before the other built-in
 * processor. Processing removes the first 32 paragraphs of the first section's body and returns
 * the same Document in a success result. Detection and cleanup mirror the Milevel processor except
 * for the markers and the count.
 */
using Spire.Doc;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DaltaTo.FileProcessing
{
    /// <summary>
    /// 启明星文件处理器
    /// </summary>
    public class QimingxingFileProcessor : BaseFileProcessor
    {
        /// <summary>
        /// This counts body paragraphs in the first section, not rendered lines or a page.
        /// </summary>
        private const int FirstPageLinesToRemove = 32; // 第一页需要删除的行数

        public override FileType FileType => FileType.Qimingxing;

        /// <summary>
        /// Highest built-in priority, so this processor is asked before the Milevel one (90).
        /// </summary>
        public override int Priority => 100;

        public override string GetProcessorName() => "启明星文件处理器";

        protected override bool IdentifyFileType(Document document)
        {
            if (document.Sections.Count == 0)
                return false;

            foreach (Section section in document.Sections)
            {
                foreach (var obj in section.Body.ChildObjects)
                {
                    if (obj is Spire.Doc.Documents.Paragraph paragraph)
                    {
                        var text = paragraph.Text;
                        // These are case-sensitive substring tests, and the first paragraph
                        // containing any marker decides; QMX, for instance, matches anywhere in
                        // the text. Table contents are not scanned because only direct body
                        // children are tested.
                        if (text.Contains("启明星") || text.Contains("QMX") || 
                            text.Contains("启明星软件") || text.Contains("启明星科技"))
                        {
                            _logger.Debug($"识别到启明星文件: {text}");
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        protected override ProcessingResult ProcessDocument(Document document)
        {
            try
            {
                RemoveFirstNLines(document, FirstPageLinesToRemove);
                _logger.Info("启明星文件处理完成");
                return ProcessingResult.CreateSuccess(document);
            }
            catch (Exception ex)
            {
                _logger.Error("处理启明星文件失败", ex);
                // Only exceptions outside RemoveFirstNLines arrive here. Those raised inside it
                // are logged as warnings and still end in success.
                return ProcessingResult.CreateFailure($"处理启明星文件失败: {ex.Message}");
            }
        }

        /// <summary>
        /// 删除文档开头的N行内容
        /// </summary>
        protected virtual void RemoveFirstNLines(Document document, int linesToRemove)
        {
            try
            {
                if (document.Sections.Count == 0)
                {
                    _logger.Warning("文档没有节，无法删除前N行");
                    return;
                }

                var firstSection = document.Sections[0];
                int removedCount = 0;
                int currentLine = 0;

                var objectsToRemove = new List<Spire.Doc.DocumentObject>();

                // Example: with 40 paragraphs the loop stops after collecting 32, leaving 8. With
                // 20 it collects all 20 and reports 20 removed.
                foreach (var obj in firstSection.Body.ChildObjects)
                {
                    if (currentLine >= linesToRemove)
                        break;

                    if (obj is Spire.Doc.Documents.Paragraph paragraph)
                    {
                        objectsToRemove.Add(paragraph);
                        currentLine++;
                    }
                }

                // Objects are removed after the scan so the body's collection is not modified
                // mid-enumeration.
                foreach (var obj in objectsToRemove)
                {
                    firstSection.Body.ChildObjects.Remove(obj);
                    removedCount++;
                }

                _logger.Info($"已删除前 {linesToRemove} 行内容（第一页），实际删除 {removedCount} 个对象");
            }
            catch (Exception ex)
            {
                _logger.Warning("删除前N行时发生错误", ex);
            }
        }
    }
}
