/*
 * Recognises a loaded Word document by marker text in its paragraphs and, when chosen, strips the
 * leading paragraphs in place. Its priority of 90 places it after the built-in 100-priority
 * processor, which gets first claim on a document matching both. Processing deletes the first 11
 * body paragraphs of the first section and returns the same Document instance inside a success
 * result.
 */
using Spire.Doc;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DaltaTo.FileProcessing
{
    /// <summary>
    /// 理正计算文件处理器
    /// </summary>
    public class MilevelFileProcessor : BaseFileProcessor
    {
        private const int LinesToRemove = 11; // 需要删除的行数

        public override FileType FileType => FileType.Milevel;

        public override int Priority => 90;

        public override string GetProcessorName() => "理正计算文件处理器";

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
                        // These are case-sensitive substring tests on each body paragraph, and the
                        // first hit wins; a short token such as LZ matches anywhere in the text.
                        // Only direct body children are scanned, so text inside tables is never
                        // checked.
                        if (text.Contains("理正") || text.Contains("LZ") || 
                            text.Contains("理正软件") || text.Contains("理正科技"))
                        {
                            _logger.Debug($"识别到理正计算文件: {text}");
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
                // Errors inside RemoveFirstNLines are logged and swallowed there, so this still
                // returns success.
                RemoveFirstNLines(document, LinesToRemove);
                _logger.Info("理正计算文件处理完成");
                return ProcessingResult.CreateSuccess(document);
            }
            catch (Exception ex)
            {
                _logger.Error("处理理正计算文件失败", ex);
                return ProcessingResult.CreateFailure($"处理理正计算文件失败: {ex.Message}");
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

                // Only paragraphs are counted; tables and other body objects are skipped and left
                // in place. Example: with 3 paragraphs, a table, then 20 paragraphs, the first 3
                // and the next 8 paragraphs are taken and the table stays.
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

                // Removal runs after the scan so the child collection is not changed while being
                // enumerated. With fewer than N paragraphs, all of them are removed.
                foreach (var obj in objectsToRemove)
                {
                    firstSection.Body.ChildObjects.Remove(obj);
                    removedCount++;
                }

                _logger.Info($"已删除前 {linesToRemove} 行内容，实际删除 {removedCount} 个对象");
            }
            catch (Exception ex)
            {
                _logger.Warning("删除前N行时发生错误", ex);
            }
        }
    }
}
