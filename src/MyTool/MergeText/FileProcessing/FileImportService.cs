/*
 * Gives callers a thin layer over the singleton processor factory for importing files. A path goes
 * to the factory, which picks the highest-priority processor whose CanProcess accepts the file and
 * runs its Process. Batch import and type detection reuse the single-file paths. Failures come
 * back as a ProcessingResult or FileType.Unknown rather than as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MyTool.MergeText.FileProcessing
{
    /// <summary>
    /// 文件导入服务，负责文件上传、导入和处理
    /// </summary>
    public class FileImportService
    {
        private readonly FileProcessorFactory _processorFactory;
        private readonly Logger _logger = Logger.Instance;

        /// <summary>
        /// 初始化文件导入服务
        /// </summary>
        public FileImportService()
        {
            _processorFactory = FileProcessorFactory.Instance;
        }

        /// <summary>
        /// 导入并处理文件
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns>处理结果</returns>
        public ProcessingResult ImportFile(string filePath)
        {
            try
            {
                _logger.Info("开始导入文件: " + filePath);

                // The factory tries processors by priority and calls Process on the first one that
                // accepts the file; an unrecognised file arrives here as a failure result, not
                // null.
                ProcessingResult result = _processorFactory.ProcessFile(filePath);

                if (result.Success)
                {
                    _logger.Info("文件导入成功: " + filePath);
                }
                else
                {
                    _logger.Error("文件导入失败: " + filePath + ", 原因: " + result.ErrorMessage);
                }

                return result;
            }
            catch (Exception ex)
            {
                // Exceptions are caught so that one bad path cannot stop a batch.
                string errorMsg = "导入文件时发生异常: " + ex.Message;
                _logger.Error(errorMsg, ex);
                return ProcessingResult.CreateFailure(errorMsg);
            }
        }

        /// <summary>
        /// 批量导入并处理文件
        /// </summary>
        /// <param name="filePaths">文件路径列表</param>
        /// <returns>处理结果列表</returns>
        public List<ProcessingResult> ImportFiles(string[] filePaths)
        {
            var results = new List<ProcessingResult>();

            // filePaths must not be null, because Length is read before any per-file error
            // handling.
            _logger.Info($"开始批量导入 {filePaths.Length} 个文件");

            foreach (string filePath in filePaths)
            {
                // Files are handled one after another in input order, and ImportFile catches its
                // own exceptions, so results holds one entry per path at the same index.
                ProcessingResult result = ImportFile(filePath);
                results.Add(result);
            }

            // Example: three paths where one file matches no processor give successCount 2 and
            // failureCount 1.
            int successCount = results.Count(r => r.Success);
            int failureCount = results.Count(r => !r.Success);

            _logger.Info($"批量导入完成: 成功 {successCount} 个, 失败 {failureCount} 个");

            return results;
        }

        /// <summary>
        /// 识别文件类型
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns>文件类型</returns>
        public FileType IdentifyFileType(string filePath)
        {
            try
            {
                var processor = _processorFactory.GetProcessor(filePath);
                // A null processor, from an empty path or from content that matches nothing, maps
                // to Unknown. Detection loads the file, so calling this and then ImportFile reads
                // the file again.
                return processor?.FileType ?? FileType.Unknown;
            }
            catch (Exception ex)
            {
                _logger.Error("识别文件类型时发生错误", ex);
                return FileType.Unknown;
            }
        }

        /// <summary>
        /// 识别多个文件的类型
        /// </summary>
        /// <param name="filePaths">文件路径列表</param>
        /// <returns>文件类型列表</returns>
        public List<FileType> IdentifyFileTypes(string[] filePaths)
        {
            return filePaths.Select(IdentifyFileType).ToList();
        }

        /// <summary>
        /// 获取文件处理器
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns>文件处理器</returns>
        public IFileProcessor GetProcessor(string filePath)
        {
            return _processorFactory.GetProcessor(filePath);
        }

        /// <summary>
        /// 注册文件处理器
        /// </summary>
        /// <param name="processor">文件处理器</param>
        public void RegisterProcessor(IFileProcessor processor)
        {
            // The factory is a singleton, so a processor registered through any service instance
            // is used by every other instance.
            _processorFactory.RegisterProcessor(processor);
        }

        /// <summary>
        /// 获取所有已注册的处理器
        /// </summary>
        /// <returns>处理器列表</returns>
        public IEnumerable<IFileProcessor> GetAllProcessors()
        {
            return _processorFactory.GetAllProcessors();
        }
    }
}
