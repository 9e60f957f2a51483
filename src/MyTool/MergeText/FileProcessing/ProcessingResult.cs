using System.Collections.Generic;
using Spire.Doc;

namespace MyTool.MergeText.FileProcessing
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
        /// 错误信息（如果处理失败）
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// 处理过程中的警告信息
        /// </summary>
        public List<string> Warnings { get; set; } = new List<string>();

        /// <summary>
        /// 创建成功的处理结果
        /// </summary>
        /// <param name="document">处理后的文档</param>
        /// <returns>处理结果</returns>
        public static ProcessingResult CreateSuccess(Document document)
        {
            // ErrorMessage stays null on success. Warnings starts as an empty list, so Count can
            // be read without a null check.
            return new ProcessingResult
            {
                Success = true,
                ProcessedDocument = document
            };
        }

        /// <summary>
        /// 创建失败的处理结果
        /// </summary>
        /// <param name="errorMessage">错误信息</param>
        /// <returns>处理结果</returns>
        public static ProcessingResult CreateFailure(string errorMessage)
        {
            // ProcessedDocument stays null on failure, so callers must check Success before using
            // it.
            return new ProcessingResult
            {
                Success = false,
                ErrorMessage = errorMessage
            };
        }
    }
}
