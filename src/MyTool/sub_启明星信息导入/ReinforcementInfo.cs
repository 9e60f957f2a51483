namespace MyTool.sub_启明星信息导入
{
    /// <summary>
    /// 土钉墙信息类
    /// </summary>
    public class ReinforcementInfo
    {
        /// <summary>
        /// 土钉墙深度
        /// </summary>
        public double ReinforcementDepth { get; set; }

        /// <summary>
        /// 土钉墙厚度
        /// </summary>
        public double ReinforcementThickness { get; set; }

        /// <summary>
        /// 土钉墙宽度
        /// </summary>
        public double ReinforcementWidth { get; set; }
    }
}
