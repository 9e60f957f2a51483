/*
 * Plain data holders with no logic: slope geometry, frame-beam reinforcement sizes, and a support
 * record that extends SupportingInfo with concrete grade, section, steel tube and count fields.
 */
namespace MyTool.sub_DrawJbzInfo
{
    public class SlopeInfo
    {
        public double SlopeHeight { get; set; }  // 坡高
        public double SlopeWidth { get; set; }  // 坡宽
        public double PlatformWidth { get; set; } // 平台宽
    }

    public class ReinforcementInfo
    {
        public double ReinforcementDepth { get; set; }  // 框架梁嵌入深度
        public double ReinforcementThickness { get; set; }  // 坡表框架梁厚度
        public double ReinforcementWidth { get; set; }  // 坡表框架梁宽度
    }

    /// <summary>
    /// Adds fields only; members inherited from SupportingInfo are left as they are.
    /// </summary>
    public class ExtendedSupportingInfo : sub_启明星信息导入.SupportingInfo
    {
        public string ConcreteGrade { get; set; }
        /// <summary>
        /// These sizes are integers, unlike the double dimensions of the two classes above.
        /// </summary>
        public int SectionHeight { get; set; }  // 截面尺寸（高）
        public int SectionWidth { get; set; }  // 截面尺寸（宽）
        public int SteelDiameter { get; set; }  // 钢管内(外)直径 
        public int SteelWallThickness { get; set; }  // 钢管壁厚
        public int Count { get; set; } // 根数
    }
}
