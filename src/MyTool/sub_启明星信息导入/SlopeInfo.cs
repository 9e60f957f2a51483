namespace MyTool.sub_启明星信息导入
{
    /// <summary>
    /// 放坡信息类
    /// </summary>
    public class SlopeInfo
    {
        /// <summary>
        /// 坡高
        /// </summary>
        public double SlopeHeight { get; set; }

        /// <summary>
        /// 坡宽
        /// </summary>
        public double SlopeWidth { get; set; }

        /// <summary>
        /// 平台宽
        /// </summary>
        public double PlatformWidth { get; set; }
    }
}
