namespace MyTool
{
    /// <summary>
    /// 企口信息类
    /// </summary>
    public class ProfileInfo
    {
        /// <summary>
        /// 企口ID（主键）
        /// </summary>
        public int ProfileId { get; set; }

        /// <summary>
        /// 企口索引
        /// </summary>
        public int ProfileIndex { get; set; }

        /// <summary>
        /// 企口名称
        /// </summary>
        public string ProfileName { get; set; }

        /// <summary>
        /// 连墙纸类型
        /// </summary>
        public string WallType { get; set; }

        /// <summary>
        /// 基础埋深
        /// </summary>
        public double FoundationDepth { get; set; }

        /// <summary>
        /// 自然地面高程
        /// </summary>
        public double GroundElevation { get; set; }

        /// <summary>
        /// 成图样式
        /// </summary>
        public string DrawingType { get; set; }
    }
}
