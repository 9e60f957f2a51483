/*
 * Recognises a document when any top-level paragraph in any section contains one of its keywords,
 * and prepares it by deleting the first 11 paragraphs of the first section. BaseFileProcessor
 * calls IdentifyFileType from CanProcess and ProcessDocument from Process, each on a freshly
 * loaded document. Its priority of 90 places it after the Qimingxing processor in the factory's
 * priority order.
 */
using System;
using Spire.Doc;
using Spire.Doc.Documents;

namespace MyTool.MergeText.FileProcessing
{
    /// <summary>
    /// 理正计算文件处理器
    /// </summary>
    public class MilevelFileProcessor : BaseFileProcessor
    {
        /// <summary>
        /// This counts Paragraph objects among the first section's direct body children, not
        /// rendered lines; tables between them are skipped and not counted.
        /// </summary>
        private const int LinesToRemove = 11;

        /// <summary>
        /// 获取文件类型
        /// </summary>
        public override FileType FileType => FileType.Milevel;

        /// <summary>
        /// 获取优先级
        /// </summary>
        public override int Priority => 90;

        /// <summary>
        /// 获取处理器名称
        /// </summary>
        /// <returns>处理器名称</returns>
        public override string GetProcessorName()
        {
            return "理正计算文件处理器";
        }

        /// <summary>
        /// 识别理正计算文件
        /// </summary>
        /// <param name="document">文档对象</param>
        /// <returns>是否为理正文件</returns>
        protected override bool IdentifyFileType(Document document)
        {
            if (document.Sections.Count == 0)
                return false;

            // 检查文档内容是否包含理正相关的关键标识
            foreach (Section section in document.Sections)
            {
                // Only direct children of each body are checked, so paragraphs inside tables are
                // never scanned. The first matching paragraph ends the scan.
                foreach (DocumentObject docObj in section.Body.ChildObjects)
                {
                    if (docObj is Paragraph paragraph)
                    {
                        string text = paragraph.Text;
                        // 理正相关的关键词识别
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

        /// <summary>
        /// 处理文档：删除前11行
        /// </summary>
        /// <param name="document">文档对象</param>
        /// <returns>处理结果</returns>
        protected override ProcessingResult ProcessDocument(Document document)
        {
            try
            {
                // 删除前11行
                RemoveFirstNLines(document, LinesToRemove);

                _logger.Info("理正计算文件处理完成");
                // RemoveFirstNLines catches its own exceptions, so a failed removal still reaches
                // this success result, with only a warning logged.
                return ProcessingResult.CreateSuccess(document);
            }
            catch (Exception ex)
            {
                _logger.Error("处理理正计算文件失败", ex);
                return ProcessingResult.CreateFailure($"处理理正计算文件失败: {ex.Message}");
            }
        }

        /// <summary>
        /// 删除前N行内容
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

                Section firstSection = document.Sections[0];
                int removedCount = 0;
                int currentLine = 0;

                // 收集要删除的段落
                var paragraphsToRemove = new System.Collections.Generic.List<DocumentObject>();

                // Paragraphs are collected first and removed afterwards, because removing from
                // ChildObjects while this foreach walks it would change the collection
                // mid-enumeration.
                foreach (DocumentObject docObj in firstSection.Body.ChildObjects)
                {
                    if (currentLine >= linesToRemove)
                        break;

                    // Example: a body of 3 paragraphs, a table and then 20 paragraphs, with N =
                    // 11, collects the first 3 and the next 8; the table stays.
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

                // removedCount equals the number collected, so it falls below linesToRemove only
                // when the section has fewer paragraphs, e.g. 11 requested and 7 removed.
                _logger.Info($"已删除前 {linesToRemove} 行内容，实际删除 {removedCount} 个对象");
            }
            catch (Exception ex)
            {
                _logger.Warning($"删除前N行时发生错误", ex);
            }
        }
    }
}
