using MyTool.sub_启明星信息导入;

namespace MyTool
{
    /// <summary>
    /// 扩展的支撑体系信息类（添加新属性）
    /// </summary>
    public class ExtendedSupportingInfo : SupportingInfo
    {
        /// <summary>
        /// 立柱混凝土强度等级
        /// </summary>
        public string ConcreteGrade { get; set; }

        /// <summary>
        /// 截面高度（mm）
        /// </summary>
        public int SectionHeight { get; set; }

        /// <summary>
        /// 截面宽度（mm）
        /// </summary>
        public int SectionWidth { get; set; }

        /// <summary>
        /// 钢管直径（mm）
        /// </summary>
        public int SteelDiameter { get; set; }

        /// <summary>
        /// 钢管壁厚（mm）
        /// </summary>
        public int SteelWallThickness { get; set; }

        /// <summary>
        /// 数量（根）
        /// </summary>
        public int Count { get; set; }
    }
}
