namespace MyTool.sub_DrawHxgInfo
{
    /// <summary>
    /// 坡体信息类，存储边坡的几何尺寸参数
    /// </summary>
    public class SlopeInfo
    {
        /// <summary>
        /// 获取或设置边坡高度（单位：米）
        /// </summary>
        public double SlopeHeight { get; set; }
        
        /// <summary>
        /// 获取或设置坡长（单位：米）
        /// </summary>
        public double SlopeWidth { get; set; }
        
        /// <summary>
        /// 获取或设置坡台宽度（单位：米）
        /// </summary>
        public double PlatformWidth { get; set; }
    }
    
    /// <summary>
    /// 锚固信息类，存储锚固桩或抗滑桩的参数
    /// </summary>
    public class ReinforcementInfo
    {
        /// <summary>
        /// 获取或设置埋深（单位：米）
        /// </summary>
        public double ReinforcementDepth { get; set; }
        
        /// <summary>
        /// 获取或设置厚度（单位：米）
        /// </summary>
        public double ReinforcementThickness { get; set; }
        
        /// <summary>
        /// 获取或设置宽度（单位：米）
        /// </summary>
        public double ReinforcementWidth { get; set; }
    }

    /// <summary>
    /// 扩展支护信息类，继承自SupportingInfo并添加更多详细参数
    /// </summary>
    public class ExtendedSupportingInfo : MyTool.sub_启明星信息导入.SupportingInfo
    {
        /// <summary>
        /// 获取或设置混凝土等级
        /// </summary>
        public string ConcreteGrade { get; set; }
        
        /// <summary>
        /// 获取或设置截面高度（单位：毫米）
        /// </summary>
        public int SectionHeight { get; set; }
        
        /// <summary>
        /// 获取或设置截面宽度（单位：毫米）
        /// </summary>
        public int SectionWidth { get; set; }
        
        /// <summary>
        /// 获取或设置钢筋直径（单位：毫米）
        /// </summary>
        public int SteelDiameter { get; set; }
        
        /// <summary>
        /// 获取或设置钢筋壁厚（单位：毫米）
        /// </summary>
        public int SteelWallThickness { get; set; }
        
        /// <summary>
        /// 获取或设置钢筋数量
        /// </summary>
        public int Count { get; set; }
    }
}
