using MyTool.sub_启明星信息导入;

namespace MyTool.sub_DrawQuabeTixInfo
{
    /// <summary>
    /// 扩展的支护信息类，在 SupportingInfo 基础上添加混凝土强度和截面参数
    /// </summary>
    public class ExtendedSupportingInfo : SupportingInfo
    {
        /// <summary>
        /// 混凝土强度
        /// </summary>
        public string ConcreteGrade { get; set; }

        /// <summary>
        /// 截面高度
        /// </summary>
        public int SectionHeight { get; set; }

        /// <summary>
        /// 截面宽度
        /// </summary>
        public int SectionWidth { get; set; }

        /// <summary>
        /// 钢筋直径
        /// </summary>
        public int SteelDiameter { get; set; }

        /// <summary>
        /// 钢板壁厚
        /// </summary>
        public int SteelWallThickness { get; set; }

        /// <summary>
        /// 支护数量
        /// </summary>
        public int Count { get; set; }
    }
}
