/*
 * Shared helpers for the profile editing and drawing-info windows. They read a number from a text
 * box and warn on bad input, select a combo item by its text, and run an action that turns any
 * exception into an error box and a false result. They also fill a profile list for a project and
 * build default block names. LoadProfiles sends its query through Try, so a failed load shows a
 * message instead of escaping the caller's event handler. SelectByContent falls back to Items[0]
 * and casts every item to ComboBoxItem, so the box needs at least one item and only ComboBoxItem
 * entries.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace MyTool.Utils
{
    /// <summary>
    /// 剖面编辑窗口和绘制信息窗口共用的数字读取、剖面列表加载和出错提示
    /// </summary>
    public static class ProfileDialogs
    {
        /// <summary>
        /// 剖面编辑窗口：解析文本框中的数字；不是数字时提示、把焦点放回输入框并返回false
        /// </summary>
        public static bool ReadNumber(TextBox box, string label, out double value)
        {
            // Parsing follows the current culture's number format. On failure value is 0, and
            // focus goes back to the box so the user can correct it before retrying.
            if (!double.TryParse(box.Text, out value))
            {
                MessageBox.Show(label + "输入无效，请输入数字！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                box.Focus();
                return false;
            }
            return true;
        }

        /// <summary>
        /// 选中内容为content的下拉项，没有时选第一项
        /// </summary>
        public static void SelectByContent(ComboBox box, string content)
            => box.SelectedItem = box.Items.Cast<ComboBoxItem>().FirstOrDefault(i => (string)i.Content == content) ?? box.Items[0];

        /// <summary>
        /// 执行数据库操作，出错时提示"失败说明: 错误信息"并返回false
        /// </summary>
        public static bool Try(string failure, Action action)
        {
            // Exceptions of every type are caught here. Anything the action changed before it
            // threw stays changed, so callers order their steps with that in mind.
            try
            {
                action();
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(failure + ": " + ex.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// 加载当前项目的剖面列表；未打开项目时列表为空，平面绘制不需要剖面
        /// </summary>
        public static void LoadProfiles(ItemsControl list, SQLiteDatabaseManager databaseManager, int projectId)
        {
            // With no database manager, or with project id -1, the list's ItemsSource is left as
            // it was.
            if (databaseManager != null && projectId != -1)
                Try("加载剖面数据失败", () => list.ItemsSource = ProfileRows.ToList<ProfileInfo>(databaseManager.GetProfilesByProject(projectId)));
        }

        /// <summary>
        /// 默认的图块名称：前缀 + 选中剖面名称，未选择剖面时使用前缀 + "1"
        /// </summary>
        public static string DefaultBlockName(string prefix, Selector profiles)
            => prefix + (profiles.SelectedItem is ProfileInfo profile ? profile.ProfileName : "1");
    }
}
