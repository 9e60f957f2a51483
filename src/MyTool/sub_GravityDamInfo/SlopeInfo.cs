/*
 * Stores one slope step as height, slope width and platform width; the constructor copies the
 * three values in argument order, and the empty one leaves them at 0.
 */
namespace MyTool.sub_GravityDamInfo
{
    // 土层降坡信息
    public class SlopeInfo
    {
        // 属性定义
        public double SlopeHeight { get; set; }
        public double SlopeWidth { get; set; }
        public double PlatformWidth { get; set; }

        // 默认构造函数
        public SlopeInfo()
        {
        }

        // 带参数构造函数
        public SlopeInfo(double slopeHeight, double slopeWidth, double platformWidth)
        {
            SlopeHeight = slopeHeight;
            SlopeWidth = slopeWidth;
            PlatformWidth = platformWidth;
        }
    }
}
