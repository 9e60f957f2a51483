/*
 * Carries the outcome of one import. The two factories set either a success with the processed
 * document or a failure with a message, leaving the other field null. Warnings starts as an empty
 * list, so readers such as LogProcessingResult can take its Count without a null check; neither
 * factory adds to it.
 */
using Spire.Doc;
using System.Collections.Generic;

namespace DaltaTo.FileProcessing
{
    /// <summary>
    /// 处理结果类
    /// </summary>
    public class ProcessingResult
    {
        /// <summary>
        /// 处理是否成功
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// 处理后的文档对象
        /// </summary>
        public Document ProcessedDocument { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// 警告信息列表
        /// </summary>
        public List<string> Warnings { get; set; } = new List<string>();

        /// <summary>
        /// 创建成功结果
        /// </summary>
        public static ProcessingResult CreateSuccess(Document document)
        {
            return new ProcessingResult
            {
                Success = true,
                ProcessedDocument = document
            };
        }

        /// <summary>
        /// 创建失败结果
        /// </summary>
        public static ProcessingResult CreateFailure(string errorMessage)
        {
            return new ProcessingResult
            {
                Success = false,
                ErrorMessage = errorMessage
            };
        }
    }
}
