/*
 * Imports Word documents by path. Each call goes to the shared processor factory singleton, which
 * picks a processor by the document's content and returns a ProcessingResult. Exceptions become
 * failure results, so one bad file never stops a batch. Start, success and failure are written to
 * the shared log. Processor registration and lookup pass straight through to the factory, so a
 * registration made here is seen by every other user of the factory.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DaltaTo.FileProcessing
{
    public class FileImportService
    {
        private readonly FileProcessorFactory _processorFactory;
        private readonly Logger _logger = Logger.Instance;

        public FileImportService()
        {
            // Every service instance shares the one factory, so registrations are global rather
            // than per service.
            _processorFactory = FileProcessorFactory.Instance;
        }

        public ProcessingResult ImportFile(string filePath)
        {
            try
            {
                _logger.Info($"开始导入文件: {filePath}");

                // Returns a failure result, not null, when no processor matches. Exceptions thrown
                // inside the chosen processor reach the catch below.
                var result = _processorFactory.ProcessFile(filePath);
                
                if (result.Success)
                {
                    _logger.Info($"文件导入成功: {filePath}");
                }
                else
                {
                    _logger.Error($"文件导入失败: {filePath}, 原因: {result.ErrorMessage}");
                }

                return result;
            }
            catch (Exception ex)
            {
                var errorMessage = $"导入文件时发生异常: {ex.Message}";
                _logger.Error(errorMessage, ex);
                return ProcessingResult.CreateFailure(errorMessage);
            }
        }

        public List<ProcessingResult> ImportFiles(string[] filePaths)
        {
            var results = new List<ProcessingResult>();
            
            _logger.Info($"开始批量导入 {filePaths.Length} 个文件");

            foreach (var filePath in filePaths)
            {
                // Results keep input order, one per path. A null array throws at the count log
                // above before any file is read.
                var result = ImportFile(filePath);
                results.Add(result);
            }

            var successCount = results.Count(r => r.Success);
            var failureCount = results.Count(r => !r.Success);

            _logger.Info($"批量导入完成: 成功 {successCount} 个, 失败 {failureCount} 个");

            return results;
        }

        public FileType IdentifyFileType(string filePath)
        {
            try
            {
                var processor = _processorFactory.GetProcessor(filePath);
                // Null from the factory, for an empty path or no match, maps to Unknown.
                return processor?.FileType ?? FileType.Unknown;
            }
            catch (Exception ex)
            {
                _logger.Error("识别文件类型时发生错误", ex);
                return FileType.Unknown;
            }
        }

        public List<FileType> IdentifyFileTypes(string[] filePaths)
        {
            return filePaths.Select(IdentifyFileType).ToList();
        }

        public IFileProcessor GetProcessor(string filePath)
        {
            return _processorFactory.GetProcessor(filePath);
        }

        public void RegisterProcessor(IFileProcessor processor)
        {
            _processorFactory.RegisterProcessor(processor);
        }

        public IEnumerable<IFileProcessor> GetAllProcessors()
        {
            return _processorFactory.GetAllProcessors();
        }
    }
}
