/*
 * Gives each file processor a shared two-stage flow built on Spire.Doc. CanProcess checks the
 * path, loads the document and asks the subclass's IdentifyFileType whether the content matches.
 * Process checks the path again, loads a fresh copy and hands it to the subclass's
 * ProcessDocument. Subclasses supply only the type, priority, name, detection and transformation.
 * Both stages turn a missing file or any exception into false or a failure result, logged through
 * the shared Logger singleton, instead of throwing.
 */
using System;
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Fields;

namespace MyTool.MergeText.FileProcessing
{
    /// <summary>
    /// 文件处理器基类，提供通用的文件处理功能
    /// </summary>
    public abstract class BaseFileProcessor : IFileProcessor
    {
        /// <summary>
        /// 日志记录器
        /// </summary>
        protected readonly Logger _logger = Logger.Instance;

        /// <summary>
        /// 文件类型
        /// </summary>
        public abstract FileType FileType { get; }

        /// <summary>
        /// 处理器优先级
        /// </summary>
        public abstract int Priority { get; }

        /// <summary>
        /// 检查是否可以处理指定文件
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns>是否可以处理</returns>
        public virtual bool CanProcess(string filePath)
        {
            // A missing file is rejected before any load, so the factory moves on to the next
            // processor with only a warning logged.
            if (!System.IO.File.Exists(filePath))
            {
                _logger.Warning("文件不存在: " + filePath);
                return false;
            }

            try
            {
                // The document is loaded only to test its content and is disposed by the using
                // block, so Process must load the file again from disk.
                using (Document document = new Document())
                {
                    document.LoadFromFile(filePath);
                    return IdentifyFileType(document);
                }
            }
            catch (Exception ex)
            {
                // Load or detection errors return false instead of throwing, so an unreadable file
                // simply matches no processor.
                _logger.Error("检查文件类型时发生错误: " + filePath, ex);
                return false;
            }
        }

        /// <summary>
        /// 处理文件
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns>处理结果</returns>
        public virtual ProcessingResult Process(string filePath)
        {
            try
            {
                if (!System.IO.File.Exists(filePath))
                {
                    string errorMsg = "文件不存在: " + filePath;
                    _logger.Error(errorMsg);
                    return ProcessingResult.CreateFailure(errorMsg);
                }

                _logger.Info("开始处理文件: " + filePath + ", 处理器: " + GetProcessorName());

                // Not wrapped in using, because ProcessDocument may hand this same instance back
                // inside the result for the caller to use.
                Document document = new Document();
                document.LoadFromFile(filePath);
                ProcessingResult result = ProcessDocument(document);

                if (result.Success)
                {
                    _logger.Info("成功处理文件: " + filePath + ", 处理器: " + GetProcessorName());
                }
                else
                {
                    _logger.Error("处理文件失败: " + filePath + ", 错误: " + result.ErrorMessage);
                }

                return result;
            }
            catch (Exception ex)
            {
                // Any exception from loading or from the subclass becomes a failure result
                // carrying the exception message.
                string errorMsg = "处理文件时发生异常: " + ex.Message;
                _logger.Error(errorMsg, ex);
                return ProcessingResult.CreateFailure(errorMsg);
            }
        }

        /// <summary>
        /// 获取处理器名称
        /// </summary>
        /// <returns>处理器名称</returns>
        public abstract string GetProcessorName();

        /// <summary>
        /// 识别文件类型（由子类实现）
        /// </summary>
        /// <param name="document">文档对象</param>
        /// <returns>是否为目标文件类型</returns>
        protected abstract bool IdentifyFileType(Document document);

        /// <summary>
        /// 处理文档（由子类实现）
        /// </summary>
        /// <param name="document">文档对象</param>
        /// <returns>处理结果</returns>
        protected abstract ProcessingResult ProcessDocument(Document document);

        /// <summary>
        /// 删除文档第一页（删除前N行）
        /// </summary>
        /// <param name="document">文档对象</param>
        protected virtual void RemoveFirstPage(Document document)
        {
            // 默认实现，子类可以重写
        }

        /// <summary>
        /// 记录日志信息
        /// </summary>
        /// <param name="message">日志消息</param>
        protected virtual void LogInfo(string message)
        {
            // These helpers forward to the shared Logger singleton, so overriding one redirects
            // only the subclass's own calls; the base methods above call _logger directly.
            _logger.Info(message);
        }

        /// <summary>
        /// 记录警告信息
        /// </summary>
        /// <param name="message">警告消息</param>
        protected virtual void LogWarning(string message)
        {
            _logger.Warning(message);
        }

        /// <summary>
        /// 记录错误信息
        /// </summary>
        /// <param name="message">错误消息</param>
        protected virtual void LogError(string message)
        {
            _logger.Error(message);
        }
    }
}
