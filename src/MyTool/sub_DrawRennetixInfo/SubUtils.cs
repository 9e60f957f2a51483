/*
 * Plain property containers for slope dimensions, reinforcement dimensions, and extra section and
 * steel-pipe data added to the imported supporting record. None of them holds logic or validation.
 */
namespace MyTool.sub_DrawRennetixInfo
{
    public class SlopeInfo
    {
        // 坡高
        public double SlopeHeight { get; set; }

        // 坡宽
        public double SlopeWidth { get; set; }

        // 坡台宽
        public double PlatformWidth { get; set; }
    }
    public class ReinforcementInfo
    {
        public double ReinforcementDepth { get; set; }
        public double ReinforcementThickness { get; set; }
        public double ReinforcementWidth { get; set; }
    }
    /// <summary>
    /// Inherits every member of SupportingInfo, so an instance can be passed wherever that base
    /// type is expected.
    /// </summary>
    public class ExtendedSupportingInfo : MyTool.sub_启明星信息导入.SupportingInfo
    {
            public string ConcreteGrade { get; set; } //  混凝土标号
            public int SectionHeight { get; set; }  // 截面高度
            public int SectionWidth { get; set; }   // 截面宽度
            public int SteelDiameter { get; set; } // 钢管直径
            public int SteelWallThickness { get; set; } // 钢管壁厚
            public int Count { get; set; }  // 数量
    }
}
