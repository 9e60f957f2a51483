/*
 * Gives each concrete file processor a shared load-and-delegate routine for Word files read with
 * Spire.Doc. CanProcess and Process both check the path, load the file into a Document and hand it
 * to the subclass: IdentifyFileType answers whether the processor recognizes the file, and
 * ProcessDocument does the work and returns a ProcessingResult. Both turn exceptions into a false
 * answer or a failure result instead of letting them escape, and logging goes through the shared
 * Logger instance. CanProcess and Process each load the file on their own, so calling both reads
 * it twice.
 */
using System;
using System.IO;
using Spire.Doc;
using Spire.Doc.Documents;

namespace DaltaTo.FileProcessing
{
    /// <summary>
    /// 基础文件处理器抽象类，实现IFileProcessor接口的通用功能
    /// </summary>
    public abstract class BaseFileProcessor : IFileProcessor
    {
        /// <summary>
        /// 日志记录器
        /// </summary>
        protected readonly Logger _logger = Logger.Instance;

        /// <summary>
        /// 文件种类
        /// </summary>
        public abstract FileType FileType { get; }

        /// <summary>
        /// 优先级
        /// </summary>
        public abstract int Priority { get; }

        /// <summary>
        /// 获取处理器名称
        /// </summary>
        public abstract string GetProcessorName();

        /// <summary>
        /// 识别文件类型（由子类实现）
        /// </summary>
        protected abstract bool IdentifyFileType(Document document);

        /// <summary>
        /// 处理文档（由子类实现）
        /// </summary>
        protected abstract ProcessingResult ProcessDocument(Document document);

        /// <summary>
        /// 检查是否可以处理指定文件
        /// </summary>
        public virtual bool CanProcess(string filePath)
        {
            // A missing file yields false with only a warning, while Process treats the same case
            // as an error.
            if (!File.Exists(filePath))
            {
                _logger.Warning($"文件不存在: {filePath}");
                return false;
            }

            // Any load or identification exception, such as an unreadable or non-Word file, is
            // logged and reported as not processable rather than thrown.
            try
            {
                using (Document document = new Document())
                {
                    document.LoadFromFile(filePath);
                    return IdentifyFileType(document);
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"检查文件类型时发生错误: {filePath}", ex);
                return false;
            }
        }

        /// <summary>
        /// 处理文件
        /// </summary>
        public virtual ProcessingResult Process(string filePath)
        {
            try
            {
                // The missing-file case becomes a failure result, so callers see it through
                // Success and ErrorMessage rather than as an exception.
                if (!File.Exists(filePath))
                {
                    string errorMessage = $"文件不存在: {filePath}";
                    _logger.Error(errorMessage);
                    return ProcessingResult.CreateFailure(errorMessage);
                }

                _logger.Info($"开始处理文件: {filePath}, 处理器: {GetProcessorName()}");

                // 加载文档
                Document document = new Document();
                document.LoadFromFile(filePath);

                // 处理文档
                ProcessingResult result = ProcessDocument(document);

                // The subclass decides success; this method only logs which outcome occurred and
                // passes the result on unchanged.
                if (result.Success)
                {
                    _logger.Info($"成功处理文件: {filePath}, 处理器: {GetProcessorName()}");
                }
                else
                {
                    _logger.Error($"处理文件失败: {filePath}, 错误: {result.ErrorMessage}");
                }

                return result;
            }
            catch (Exception ex)
            {
                // Exceptions from loading or from the subclass's ProcessDocument end up here, with
                // the exception message carried into the failure result.
                string errorMessage = $"处理文件时发生异常: {ex.Message}";
                _logger.Error(errorMessage, ex);
                return ProcessingResult.CreateFailure(errorMessage);
            }
        }

        /// <summary>
        /// 删除首页（基础实现不做处理，由子类重写）
        /// </summary>
        protected virtual void RemoveFirstPage(Document document)
        {
        }

        /// <summary>
        /// 记录处理日志
        /// </summary>
        protected virtual void LogInfo(string message)
        {
            _logger.Info(message);
        }

        /// <summary>
        /// 记录警告日志
        /// </summary>
        protected virtual void LogWarning(string message)
        {
            _logger.Warning(message);
        }

        /// <summary>
        /// 记录错误日志
        /// </summary>
        protected virtual void LogError(string message)
        {
            _logger.Error(message);
        }
    }
}
