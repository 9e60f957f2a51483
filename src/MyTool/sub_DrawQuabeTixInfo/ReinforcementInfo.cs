/*
 * Plain data holder for one reinforcement row of depth, thickness and width, with no logic or
 * validation.
 */
using System.Windows;
using System.Windows.Controls;

namespace MyTool.sub_DrawQuabeTixInfo
{
    /// <summary>
    /// 加固部分信息类，用于在ListView中显示和选择
    /// </summary>
    public class ReinforcementInfo
    {
        public double ReinforcementDepth { get; set; }
        public double ReinforcementThickness { get; set; }
        public double ReinforcementWidth { get; set; }
    }
}
