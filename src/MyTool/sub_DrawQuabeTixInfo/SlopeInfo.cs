/*
 * Plain data holder for one slope row: slope height, slope width and platform width, without
 * validation.
 */
using System.Windows;
using System.Windows.Controls;

namespace MyTool.sub_DrawQuabeTixInfo
{
    /// <summary>
    /// 放坡信息类，用于在ListView中显示和选择
    /// </summary>
    public class SlopeInfo
    {
        public double SlopeHeight { get; set; }
        public double SlopeWidth { get; set; }
        public double PlatformWidth { get; set; }
    }
}
