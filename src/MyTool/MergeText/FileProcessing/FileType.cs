namespace MyTool.MergeText.FileProcessing
{
    /// <summary>
    /// 文件类型枚举
    /// </summary>
    public enum FileType
    {
        /// <summary>
        /// 未知文件类型
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// 启明星文件
        /// </summary>
        Qimingxing = 1,

        /// <summary>
        /// 理正计算文件
        /// </summary>
        Milevel = 2
    }
}
