/*
 * Plain data holder for one supporting-structure record: ids linking it to a profile, depth,
 * elevation, support type, concrete grade, section and steel sizes and a count, with no logic of
 * its own.
 */
using System;

namespace MyTool.sub_GravityDamInfo
{
    // 支护信息额外数据
    public class ExtendedSupportingInfo
    {
        // 属性定义
        public int SupportingId { get; set; }
        public int ProfileId { get; set; }
        public DateTime CreatedTime { get; set; }
        public double SupportingDepth { get; set; }
        public double SupportingElevation { get; set; }
        public string SupportType { get; set; }
        public string ConcreteGrade { get; set; }
        public int SectionHeight { get; set; }
        public int SectionWidth { get; set; }
        public int SteelDiameter { get; set; }
        public int SteelWallThickness { get; set; }
        public int Count { get; set; }

        // 默认构造函数
        public ExtendedSupportingInfo()
        {
        }

        // 带参数构造函数（用于创建新支护）
        public ExtendedSupportingInfo(double supportingDepth, double supportingElevation,
                                     string supportType)
        {
            // Only depth, elevation and type are set here. Ids, CreatedTime, grade, sizes and
            // Count keep their type defaults (0, null or default DateTime) until assigned.
            SupportingDepth = supportingDepth;
            SupportingElevation = supportingElevation;
            SupportType = supportType;
        }
    }
}
