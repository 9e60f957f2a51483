namespace MyTool.sub_启明星信息导入
{
    /// <summary>
    /// 圆钢管参数类
    /// </summary>
    public class CircularSteelSupportParams
    {
        /// <summary>
        /// Accepts any integer as is. Zero or an unmatched id is not checked here.
        /// </summary>
        public int SupportingId { get; set; }

        /// <summary>
        /// 圆钢管直径, mm
        /// </summary>
        public int Diameter { get; set; }

        /// <summary>
        /// 圆钢管壁厚, mm
        /// </summary>
        public int WallThickness { get; set; }

        /// <summary>
        /// 圆钢管数量： 根
        /// </summary>
        public int Count { get; set; }
    }
}
