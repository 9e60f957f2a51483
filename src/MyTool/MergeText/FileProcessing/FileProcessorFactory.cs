using System;
using System.Collections.Generic;
using System.Linq;

namespace MyTool.MergeText.FileProcessing
{
    /// <summary>
    /// 文件处理器工厂，负责文件类型识别和处理器分发
    /// </summary>
    public class FileProcessorFactory
    {
        /// <summary>
        /// Lazy&lt;T&gt; builds the instance thread-safely by default, so the built-in processors
        /// are registered exactly once.
        /// </summary>
        private static readonly Lazy<FileProcessorFactory> _instance =
            new Lazy<FileProcessorFactory>(() => new FileProcessorFactory());
        private readonly List<IFileProcessor> _processors;
        private readonly Logger _logger = Logger.Instance;

        /// <summary>
        /// 获取单例实例
        /// </summary>
        public static FileProcessorFactory Instance => _instance.Value;

        private FileProcessorFactory()
        {
            _processors = new List<IFileProcessor>();
            // The built-ins are added without sorting. GetProcessor sorts again on every call.
            RegisterProcessors();
        }

        /// <summary>
        /// 注册所有文件处理器
        /// </summary>
        private void RegisterProcessors()
        {
            // 注册启明星文件处理器
            _processors.Add(new QimingxingFileProcessor());

            // 注册理正文件处理器
            _processors.Add(new MilevelFileProcessor());

            _logger.Info($"已注册 {_processors.Count} 个文件处理器");
        }

        /// <summary>
        /// 注册自定义处理器
        /// </summary>
        /// <param name="processor">处理器实例</param>
        public void RegisterProcessor(IFileProcessor processor)
        {
            if (processor == null)
            {
                throw new ArgumentNullException(nameof(processor));
            }

            _processors.Add(processor);
            // 按优先级降序排序
            _processors.Sort((a, b) => b.Priority.CompareTo(a.Priority));
            _logger.Info($"注册处理器: {processor.GetProcessorName()}, 优先级: {processor.Priority}");
        }

        /// <summary>
        /// 根据文件路径获取合适的处理器
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns>处理器实例，如果未找到返回null</returns>
        public IFileProcessor GetProcessor(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                _logger.Warning("文件路径为空，无法识别处理器");
                return null;
            }

            // 按优先级降序遍历所有处理器
            var sortedProcessors = _processors.OrderByDescending(p => p.Priority).ToList();

            // OrderByDescending is stable, so equal priorities are tried in list order. Qimingxing
            // (100) is tried before Milevel (90), so a file that matches both keyword sets is
            // treated as Qimingxing.
            foreach (var processor in sortedProcessors)
            {
                try
                {
                    // Each CanProcess call loads the whole file. A Milevel file is loaded twice
                    // here and once more in Process.
                    if (processor.CanProcess(filePath))
                    {
                        _logger.Info($"识别文件类型: {filePath} -> {processor.GetProcessorName()}");
                        return processor;
                    }
                }
                catch (Exception ex)
                {
                    // A processor that throws is logged and skipped, and the next one still gets
                    // its chance.
                    _logger.Error($"处理器 {processor.GetProcessorName()} 检测文件时发生错误", ex);
                }
            }

            _logger.Warning($"无法识别文件类型: {filePath}");
            return null;
        }

        /// <summary>
        /// 处理文件（自动识别类型）
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns>处理结果</returns>
        public ProcessingResult ProcessFile(string filePath)
        {
            // A null path, no match, or every processor failing all end as a failure result here,
            // never as an exception.
            var processor = GetProcessor(filePath);
            if (processor == null)
            {
                string errorMsg = $"无法识别文件类型: {filePath}";
                _logger.Error(errorMsg);
                return ProcessingResult.CreateFailure(errorMsg);
            }

            return processor.Process(filePath);
        }

        /// <summary>
        /// 获取所有已注册的处理器
        /// </summary>
        /// <returns>处理器列表</returns>
        public IEnumerable<IFileProcessor> GetAllProcessors()
        {
            return _processors.OrderByDescending(p => p.Priority).ToList();
        }

        /// <summary>
        /// 获取指定类型的处理器
        /// </summary>
        /// <param name="fileType">文件类型</param>
        /// <returns>处理器实例</returns>
        public IFileProcessor GetProcessorByType(FileType fileType)
        {
            // Uses the current list order without a fresh sort. Returns null when no processor has
            // this type.
            return _processors.FirstOrDefault(p => p.FileType == fileType);
        }
    }
}
