/*
 * Holds the depth, thickness and width of one reinforcement as settable doubles; the parameterless
 * constructor leaves all three at 0.
 */
namespace MyTool.sub_GravityDamInfo
{
    public class ReinforcementInfo
    {
        // 属性定义
        public double ReinforcementDepth { get; set; }
        public double ReinforcementThickness { get; set; }
        public double ReinforcementWidth { get; set; }

        // 默认构造函数
        public ReinforcementInfo()
        {
        }

        // 带参数构造函数
        public ReinforcementInfo(double reinforcementDepth, double reinforcementThickness, double reinforcementWidth)
        {
            // Arguments are copied in order with no range checks, so negative or zero sizes are
            // stored as given.
            ReinforcementDepth = reinforcementDepth;
            ReinforcementThickness = reinforcementThickness;
            ReinforcementWidth = reinforcementWidth;
        }
    }
}
