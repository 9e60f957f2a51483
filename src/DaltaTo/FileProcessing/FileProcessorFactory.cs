/*
 * Holds one lazily built list of file processors and routes a file path to the first processor
 * that claims it. The constructor seeds two built-in processors, and later registrations re-sort
 * the list by descending priority. Lookup, processing and listing all read that same list. A path
 * that no processor claims yields null or a failure result instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace DaltaTo.FileProcessing
{
    public class FileProcessorFactory
    {
        private static readonly Lazy<FileProcessorFactory> _instance = 
            new Lazy<FileProcessorFactory>(() => new FileProcessorFactory());
        
        public static FileProcessorFactory Instance => _instance.Value;

        private readonly List<IFileProcessor> _processors;
        /// <summary>
        /// Field initializers run before the constructor body, so the logger is ready when the
        /// built-in processors are registered.
        /// </summary>
        private readonly Logger _logger = Logger.Instance;

        private FileProcessorFactory()
        {
            _processors = new List<IFileProcessor>();
            RegisterProcessors();
        }

        private void RegisterProcessors()
        {
            _processors.Add(new QimingxingFileProcessor());
            _processors.Add(new MilevelFileProcessor());
            
            _logger.Info($"已注册 {_processors.Count} 个文件处理器");
        }

        public void RegisterProcessor(IFileProcessor processor)
        {
            if (processor == null)
                throw new ArgumentNullException(nameof(processor));
            
            // There is no duplicate check, so registering the same instance twice makes it appear
            // twice.
            _processors.Add(processor);
            
            // List.Sort is not stable, so processors with equal priority may change relative order
            // here. GetProcessor's stable ordering then keeps whatever tie order this leaves.
            _processors.Sort((a, b) => b.Priority.CompareTo(a.Priority));
            
            _logger.Info($"注册处理器: {processor.GetProcessorName()}, 优先级: {processor.Priority}");
        }

        public IFileProcessor GetProcessor(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                _logger.Warning("文件路径为空，无法识别处理器");
                return null;
            }

            // Highest priority is asked first, so a document carrying markers of both programs
            // goes to Qimingxing (100) before Milevel (90). If a processor's check throws, the
            // error is logged and the next processor is tried.
            foreach (var processor in _processors.OrderByDescending(p => p.Priority).ToList())
            {
                try
                {
                    if (processor.CanProcess(filePath))
                    {
                        _logger.Info($"识别文件类型: {filePath} -> {processor.GetProcessorName()}");
                        return processor;
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error($"处理器 {processor.GetProcessorName()} 检测文件时发生错误", ex);
                }
            }

            _logger.Warning($"无法识别文件类型: {filePath}");
            return null;
        }

        public ProcessingResult ProcessFile(string filePath)
        {
            var processor = GetProcessor(filePath);
            
            if (processor == null)
            {
                var errorMessage = $"无法识别文件类型: {filePath}";
                _logger.Error(errorMessage);
                return ProcessingResult.CreateFailure(errorMessage);
            }

            // Exceptions from Process are not caught here and propagate to the caller.
            return processor.Process(filePath);
        }

        public IEnumerable<IFileProcessor> GetAllProcessors()
        {
            // Returns a new list, so callers cannot change the registry through it.
            return _processors.OrderByDescending(p => p.Priority).ToList();
        }

        public IFileProcessor GetProcessorByType(FileType fileType)
        {
            // Takes the first match in list order and returns null when no processor has the type.
            return _processors.FirstOrDefault(p => p.FileType == fileType);
        }
    }
}
