/*
 * Recognises a document when any top-level paragraph contains one of its keywords. It prepares the
 * document by deleting the first 32 paragraphs of the first section and returns the same modified
 * document as a success. Detection and processing each run on a separate load made by
 * BaseFileProcessor. Its removal logic mirrors the Milevel processor's, with a different count and
 * different log text.
 */
using System;
using Spire.Doc;
using Spire.Doc.Documents;

namespace MyTool.MergeText.FileProcessing
{
    /// <summary>
    /// 启明星文件处理器
    /// </summary>
    public class QimingxingFileProcessor : BaseFileProcessor
    {
        /// <summary>
        /// This means 32 paragraphs of the first section's body. Page layout is never consulted, so
        /// it matches the first page only when those paragraphs happen to fill it.
        /// </summary>
        private const int FirstPageLinesToRemove = 32;

        /// <summary>
        /// 获取文件类型
        /// </summary>
        public override FileType FileType => FileType.Qimingxing;

        /// <summary>
        /// 获取优先级（启明星处理器默认优先级较高）
        /// </summary>
        public override int Priority => 100;

        /// <summary>
        /// 获取处理器名称
        /// </summary>
        /// <returns>处理器名称</returns>
        public override string GetProcessorName()
        {
            return "启明星文件处理器";
        }

        /// <summary>
        /// 识别启明星文件
        /// </summary>
        /// <param name="document">文档对象</param>
        /// <returns>是否为启明星文件</returns>
        protected override bool IdentifyFileType(Document document)
        {
            // A document with no sections cannot match, and the factory leaves it to
            // lower-priority processors.
            if (document.Sections.Count == 0)
                return false;

            // 检查文档内容是否包含启明星相关的关键标识
            foreach (Section section in document.Sections)
            {
                foreach (DocumentObject docObj in section.Body.ChildObjects)
                {
                    // Only direct body paragraphs are tested; table contents are not reached.
                    if (docObj is Paragraph paragraph)
                    {
                        // Ordinal, case-sensitive search across all sections. Priority 100 puts
                        // this check ahead of Milevel, so a file that mentions both packages is
                        // handled here.
                        string text = paragraph.Text;
                        // 启明星相关的关键词识别
                        if (text.Contains("启明星") || text.Contains("QMX") || 
                            text.Contains("启明星软件") || text.Contains("启明星科技"))
                        {
                            _logger.Debug($"识别到启明星文件: {text}");
                            // Returning on the first hit means later paragraphs are never read.
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 处理文档：仅处理第一页，删除前32行
        /// </summary>
        /// <param name="document">文档对象</param>
        /// <returns>处理结果</returns>
        protected override ProcessingResult ProcessDocument(Document document)
        {
            try
            {
                // 只处理第一页，删除前32行
                RemoveFirstNLines(document, FirstPageLinesToRemove);

                _logger.Info("启明星文件处理完成");
                // The document returned is the one Process loaded, modified in place. Removal
                // errors are swallowed inside RemoveFirstNLines, so this line is reached even if
                // nothing was removed.
                return ProcessingResult.CreateSuccess(document);
            }
            catch (Exception ex)
            {
                _logger.Error("处理启明星文件失败", ex);
                return ProcessingResult.CreateFailure($"处理启明星文件失败: {ex.Message}");
            }
        }

        /// <summary>
        /// 删除前N行内容（仅第一页）
        /// </summary>
        /// <param name="document">文档对象</param>
        /// <param name="linesToRemove">要删除的行数</param>
        protected virtual void RemoveFirstNLines(Document document, int linesToRemove)
        {
            try
            {
                if (document.Sections.Count == 0)
                {
                    _logger.Warning("文档没有节，无法删除前N行");
                    return;
                }

                // Later sections are left untouched, whatever their length.
                Section firstSection = document.Sections[0];
                int removedCount = 0;
                int currentLine = 0;

                // 收集要删除的段落
                var paragraphsToRemove = new System.Collections.Generic.List<DocumentObject>();

                // Collecting first and removing afterwards keeps ChildObjects unchanged while it
                // is being enumerated.
                foreach (DocumentObject docObj in firstSection.Body.ChildObjects)
                {
                    if (currentLine >= linesToRemove)
                        break;

                    // Example: 40 body paragraphs give 32 removed and 8 kept. With 20 paragraphs,
                    // all 20 are removed, and the log below shows 32 requested and 20 removed.
                    if (docObj is Paragraph paragraph)
                    {
                        paragraphsToRemove.Add(paragraph);
                        currentLine++;
                    }
                }

                // 删除收集到的段落
                foreach (DocumentObject docObj in paragraphsToRemove)
                {
                    firstSection.Body.ChildObjects.Remove(docObj);
                    removedCount++;
                }

                _logger.Info($"已删除前 {linesToRemove} 行内容（第一页），实际删除 {removedCount} 个对象");
            }
            catch (Exception ex)
            {
                _logger.Warning($"删除前N行时发生错误", ex);
            }
        }
    }
}
