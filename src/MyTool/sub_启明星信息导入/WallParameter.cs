using System;

namespace MyTool.sub_启明星信息导入
{
    /// <summary>
    /// 墙参数类
    /// </summary>
    public class WallParameter
    {
        /// <summary>
        /// 参数ID
        /// </summary>
        public int ParameterId { get; set; }

        /// <summary>
        /// 剖面ID
        /// </summary>
        public int ProfileId { get; set; }

        /// <summary>
        /// 参数键
        /// </summary>
        public string ParamKey { get; set; }

        /// <summary>
        /// 参数值
        /// </summary>
        public string ParamValue { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreatedTime { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime ModifiedTime { get; set; }
    }
}
