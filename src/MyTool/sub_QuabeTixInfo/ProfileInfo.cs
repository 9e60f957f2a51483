namespace MyTool.sub_QuabeTixInfo
{
    /// <summary>
    /// Data record for one excavation section; it holds values only, with no validation.
    /// </summary>
    public class ProfileInfo
    {
        /// <summary>
        /// 剖面标识 Id
        /// </summary>
        public int ProfileId { get; set; }

        /// <summary>
        /// 剖面索引 index
        /// </summary>
        public int ProfileIndex { get; set; }

        /// <summary>
        /// 剖面名称
        /// </summary>
        public string ProfileName { get; set; }

        /// <summary>
        /// 围护类型
        /// </summary>
        public string WallType { get; set; }

        /// <summary>
        /// 基坑深度（米）
        /// </summary>
        public double FoundationDepth { get; set; }

        /// <summary>
        /// 地面标高（米）
        /// </summary>
        public double GroundElevation { get; set; }

        /// <summary>
        /// 图纸类型
        /// </summary>
        public string DrawingType { get; set; }
    }
}
