/*
 * Pairs an integer index with a block name for one list row, without validation.
 */
using System.Windows;
using System.Windows.Controls;

namespace MyTool.sub_DrawQuabeTixInfo
{
    /// <summary>
    /// 钢护筒图块名称信息类，用于在ListView中显示和选择
    /// </summary>
    public class SteelPileBlockNameInfo
    {
        public int Index { get; set; }
        public string BlockName { get; set; }
    }
}
