namespace MyTool
{
    /// <summary>
    /// Milevel构件信息类
    /// </summary>
    public class MilevelComponentInfo
    {
        /// <summary>
        /// 构件ID（主键）
        /// </summary>
        public int ComponentId { get; set; }

        /// <summary>
        /// 关联项目ID
        /// </summary>
        public int ProjectId { get; set; }

        /// <summary>
        /// 构件名称
        /// </summary>
        public string ComponentName { get; set; }

        /// <summary>
        /// 构件类型
        /// </summary>
        public string ComponentType { get; set; }

        /// <summary>
        /// 构件排序
        /// </summary>
        public int ComponentIndex { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreatedTime { get; set; }
    }
}
