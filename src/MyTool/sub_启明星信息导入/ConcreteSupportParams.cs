namespace MyTool.sub_启明星信息导入
{
    /// <summary>
    /// 混凝土参数类
    /// </summary>
    public class ConcreteSupportParams
    {
        /// <summary>
        /// Accepts any integer as is. Zero or an unmatched id is not checked here.
        /// </summary>
        public int SupportingId { get; set; }

        /// <summary>
        /// 混凝土强度等级
        /// </summary>
        public string ConcreteGrade { get; set; }

        /// <summary>
        /// 混凝土截面高度 (mm)
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// 混凝土截面宽度 (mm)
        /// </summary>
        public int Width { get; set; }
    }
}
