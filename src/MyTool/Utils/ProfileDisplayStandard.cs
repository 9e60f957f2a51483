namespace MyTool.Utils
{
    /// <summary>
    /// 剖面显示标准化工具类
    /// 提供统一的剖面信息显示格式
    /// </summary>
    public class ProfileDisplayStandard
    {
        /// <summary>
        /// 格式化基本信息头部
        /// </summary>
        /// <param name="profileName">剖面名称</param>
        /// <param name="wallType">围护类型</param>
        /// <param name="foundationDepth">基坑深度</param>
        /// <param name="groundElevation">地面标高</param>
        /// <returns>格式化后的文本</returns>
        public static string FormatProfileHeader(
            string profileName,
            string wallType,
            double foundationDepth,
            double groundElevation)
        {
            // Four lines with no trailing newline, unlike ShowProfileInfo, which ends every line
            // with one. Depth and elevation always show two decimals with the current culture's
            // separator, e.g. 12.5 gives "12.50 m".
            string text = $"剖面名称：{profileName}\n";
            text += $"围护类型：{wallType}\n";
            text += $"基坑深度：{foundationDepth:F2} m\n";
            text += $"地面标高：{groundElevation:F2} m";
            return text;
        }

        /// <summary>
        /// 格式化参数行
        /// </summary>
        /// <param name="paramName">参数名</param>
        /// <param name="value">参数值</param>
        /// <param name="unit">单位</param>
        /// <returns>格式化后的文本</returns>
        public static string FormatParameter(string paramName, string value, string unit)
        {
            // Value and unit are inserted as given. An empty unit leaves a trailing space.
            return $"{paramName}：{value} {unit}";
        }

        /// <summary>
        /// 格式化参数行（带数值格式化）
        /// </summary>
        /// <param name="paramName">参数名</param>
        /// <param name="value">参数值</param>
        /// <param name="unit">单位</param>
        /// <param name="decimals">小数位数</param>
        /// <returns>格式化后的文本</returns>
        public static string FormatParameter(string paramName, double value, string unit, int decimals = 2)
        {
            // A negative decimals value makes an invalid format string and throws.
            return $"{paramName}：{value.ToString($"F{decimals}")} {unit}";
        }
    }
}
