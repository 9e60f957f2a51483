/*
 * Mutable data holder for a soil-nail wall's depth, thickness and width, each a double with no
 * units, checks or calculations; callers fill it through either constructor or the setters.
 */
namespace MyTool.sub_QuabeTixInfo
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

        /// <summary>
        /// All three sizes stay at the default 0.0 until set later.
        /// </summary>
        public ReinforcementInfo()
        {
        }

        /// <summary>
        /// Argument order is depth, thickness, width, copied as given, so zero or negative values
        /// are kept.
        /// </summary>
        public ReinforcementInfo(double reinforcementDepth, double reinforcementThickness, double reinforcementWidth)
        {
            ReinforcementDepth = reinforcementDepth;
            ReinforcementThickness = reinforcementThickness;
            ReinforcementWidth = reinforcementWidth;
        }
    }
}
