/*
 * Mutable data holder for one slope step's height, width and platform width as plain doubles, with
 * no validation or derived values.
 */
namespace MyTool.sub_QuabeTixInfo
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

        /// <summary>
        /// Leaves every size at 0.0 for callers that assign properties afterwards.
        /// </summary>
        public SlopeInfo()
        {
        }

        /// <summary>
        /// Argument order is height, width, platform width; values are stored unchanged.
        /// </summary>
        public SlopeInfo(double slopeHeight, double slopeWidth, double platformWidth)
        {
            SlopeHeight = slopeHeight;
            SlopeWidth = slopeWidth;
            PlatformWidth = platformWidth;
        }
    }
}
