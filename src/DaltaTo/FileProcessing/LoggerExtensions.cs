/*
 * Writes one ProcessingResult to the log. A null result becomes an error. A success becomes an
 * info line plus a warning count and one warning line per item. A failure becomes an error
 * carrying its message.
 */
namespace DaltaTo.FileProcessing
{
    public static class LoggerExtensions
    {
        public static void LogProcessingResult(this Logger logger, ProcessingResult result, string filePath)
        {
            if (result == null)
            {
                logger.Error($"处理结果为空: {filePath}");
                return;
            }

            if (result.Success)
            {
                logger.Info($"文件处理成功: {filePath}");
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
