/*
 * Holds the supported wall-type name lists that callers pass to ImportProfileData as
 * supportedWallTypes. It also has two consumers of an ImportResult: one shows a message box and
 * one inspects the result. Each array's matching is case-insensitive, as done by
 * DataImportValidator.
 */
using System.Windows;

namespace MyTool.Utils
{
    /// <summary>
    /// 数据导入标准类
    /// 定义统一的RiskInitService数据导入流程
    /// </summary>
    public static class DataImportStandard
    {
        #region 支持的围护类型

        /// <summary>
        /// 灌注桩（支持灌注桩和钻孔灌注桩）
        /// </summary>
        public static readonly string[] SupportedWallTypes_Gzz = { "灌注桩", "钻孔灌注桩" };

        /// <summary>
        /// SMW工法
        /// </summary>
        public static readonly string[] SupportedWallTypes_SMW = { "型钢水泥土搅拌墙", "SMW工法" };

        /// <summary>
        /// HUW工法
        /// </summary>
        public static readonly string[] SupportedWallTypes_RENNETIX = { "HUW工法" };

        /// <summary>
        /// 重力式水泥土墙
        /// </summary>
        public static readonly string[] SupportedWallTypes_Lsz = { "重力式水泥土墙" };

        /// <summary>
        /// 排桩+预应力锚杆（钢管桩）
        /// </summary>
        public static readonly string[] SupportedWallTypes_Quabetix = { "钢管桩" };

        /// <summary>
        /// 搅拌桩
        /// </summary>
        public static readonly string[] SupportedWallTypes_Jbz = { "搅拌桩" };

        #endregion

        #region 工具方法

        /// <summary>
        /// 显示导入结果
        /// </summary>
        /// <param name="result">导入结果</param>
        /// <param name="showMessage">是否显示消息框</param>
        public static void ShowImportResult(ImportResult result, bool showMessage = true)
        {
            // A null result is ignored, with no box shown.
            if (result == null)
            {
                return;
            }

            // With showMessage false nothing is displayed, so callers can keep one call site and
            // switch the box off.
            if (showMessage)
            {
                if (result.Success)
                {
                    // The Success flag alone picks the Information or Error icon and the caption;
                    // Message is shown as-is.
                    System.Windows.MessageBox.Show(result.Message, "成功", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    System.Windows.MessageBox.Show(result.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// 记录导入结果
        /// </summary>
        /// <param name="result">导入结果</param>
        public static void LogImportResult(ImportResult result)
        {
            // A null result returns immediately.
            if (result == null)
            {
                return;
            }

            // Only successful results are examined further.
            if (result.Success)
            {
                // 成功时不输出日志
                if (result.Data != null)
                {
                    foreach (var kvp in result.Data)
                    {
                    }
                }

                // Warnings is set by the ImportResult constructor, so Count is safe unless a
                // caller assigned null.
                if (result.Warnings.Count > 0)
                {
                    foreach (var warning in result.Warnings)
                    {
                    }
                }
            }
        }

        #endregion
    }
}
