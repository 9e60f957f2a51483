namespace MyTool.MergeText.FileProcessing
{
    /// <summary>
    /// 文件处理器接口
    /// </summary>
    public interface IFileProcessor
    {
        /// <summary>
        /// 文件类型
        /// </summary>
        FileType FileType { get; }

        /// <summary>
        /// 处理器优先级
        /// </summary>
        int Priority { get; }

        /// <summary>
        /// 检查是否可以处理指定文件
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns>是否可以处理</returns>
        bool CanProcess(string filePath);

        /// <summary>
        /// 处理文件
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns>处理结果</returns>
        ProcessingResult Process(string filePath);

        /// <summary>
        /// 获取处理器名称
        /// </summary>
        /// <returns>处理器名称</returns>
        string GetProcessorName();
    }
}
