using System;

namespace MyTool.sub_QuabeTixInfo
{
    /// <summary>
    /// 支护信息类
    /// </summary>
    public class SupportingInfo
    {
        /// <summary>
        /// 支护深度
        /// </summary>
        public double SupportingDepth { get; set; }

        /// <summary>
        /// 支护标高
        /// </summary>
        public double SupportingElevation { get; set; }

        /// <summary>
        /// 支护类型
        /// </summary>
        public string SupportType { get; set; }
    }

    /// <summary>
    /// 支护信息类
    /// </summary>
    public class ExtendedSupportingInfo : SupportingInfo
    {
        /// <summary>
        /// 支护ID
        /// </summary>
        public int SupportingId { get; set; }

        /// <summary>
        /// 剖面ID
        /// </summary>
        public int ProfileId { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreatedTime { get; set; }

        /// <summary>
        /// 混凝土强度等级
        /// </summary>
        public string ConcreteGrade { get; set; }

        /// <summary>
        /// 混凝土截面高度 (mm)
        /// </summary>
        public int SectionHeight { get; set; }

        /// <summary>
        /// 混凝土截面宽度 (mm)
        /// </summary>
        public int SectionWidth { get; set; }

        /// <summary>
        /// 圆钢管直径, mm
        /// </summary>
        public int SteelDiameter { get; set; }

        /// <summary>
        /// 圆钢管壁厚, mm
        /// </summary>
        public int SteelWallThickness { get; set; }

        /// <summary>
        /// 圆钢管数量： 根
        /// </summary>
        public int Count { get; set; }
    }
}
