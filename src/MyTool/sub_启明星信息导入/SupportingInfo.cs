using System;

namespace MyTool.sub_启明星信息导入
{
    /// <summary>
    /// 支护信息类
    /// </summary>
    public class SupportingInfo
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
        /// 支护类型
        /// </summary>
        public string SupportType { get; set; }

        /// <summary>
        /// 支护深度
        /// </summary>
        public double SupportingDepth { get; set; }

        /// <summary>
        /// 支护标高
        /// </summary>
        public double SupportingElevation { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreatedTime { get; set; }
    }
}
