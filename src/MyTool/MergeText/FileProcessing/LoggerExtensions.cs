/*
 * Adds a Logger extension that writes one summary entry for a ProcessingResult, plus one entry per
 * warning when the result succeeded.
 */
namespace MyTool.MergeText.FileProcessing
{
    /// <summary>
    /// 日志扩展方法
    /// </summary>
    public static class LoggerExtensions
    {
        /// <summary>
        /// 记录文件处理结果
        /// </summary>
        /// <param name="logger">日志记录器</param>
        /// <param name="result">处理结果</param>
        /// <param name="filePath">文件路径</param>
        public static void LogProcessingResult(this Logger logger, ProcessingResult result, string filePath)
        {
            // A null result is logged as an error, and nothing else is read.
            if (result == null)
            {
                logger.Error($"处理结果为空: {filePath}");
                return;
            }

            if (result.Success)
            {
                logger.Info($"文件处理成功: {filePath}");
                
                // Warnings starts as an empty list in ProcessingResult, so it needs no null check
                // unless a caller assigns null. Warnings on a failed result are not logged.
                if (result.Warnings.Count > 0)
                {
                    logger.Warning($"文件处理包含 {result.Warnings.Count} 个警告: {filePath}");
                    foreach (var warning in result.Warnings)
                    {
                        logger.Warning($"  - {warning}");
                    }
                }
            }
            else
            {
                logger.Error($"文件处理失败: {filePath}, 原因: {result.ErrorMessage}");
            }
        }
    }
}
