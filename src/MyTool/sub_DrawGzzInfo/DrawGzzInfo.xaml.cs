/*
 * Dialog that collects parameters for a pile block drawing. The two-argument constructor loads the
 * project's profiles into ProfileListView once the window has loaded. Choosing a profile records
 * its id, fills the elevation and pile boxes from the database and loads its slope rows. The
 * caller sets the prefix with SetBlockNamePrefix before SetDefaultBlockName, and reads the
 * properties once the dialog is closed with OK. Numeric properties parse the box text on every
 * read.
 */
using MyTool.Utils;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using static MyTool.Utils.ProfileDialogs;

namespace MyTool.sub_DrawGzzInfo
{
    /// <summary>
    /// 灌注桩平面/剖面绘制信息窗口：平面和剖面共用，只是块名前缀不同（GzzP / GzzS）
    /// </summary>
    public partial class DrawGzzInfo : Window
    {
        /// <summary>
        /// Set only by the two-argument constructor; the selection handler queries through it.
        /// </summary>
        private SQLiteDatabaseManager databaseManager;

        // 图块名称前缀
        private string blockNamePrefix = "Gzz";

        public string BlockName => BlockNameTextBox.Text;
        public string BlockCenterText => BlockCenterTextTextBox.Text;
        /// <summary>
        /// 桩间距，文本由调用方解析
        /// </summary>
        public string PileSpacing => PileSpacingTextBox.Text;
        /// <summary>
        /// 地面标高(m)，文本由调用方解析
        /// </summary>
        public string GroundElevation => GroundElevationTextBox.Text;

        // 以下数值同 DrawQLWLInfo 的 Width、Height：无法解析时为0，由调用方检查
        public double PileDiameter => double.TryParse(PileDiameterTextBox.Text, out double value) ? value : 0;
        /// <summary>
        /// Example: text "3.5" reads as 3.5, while "" or "abc" read as 0, so a real zero and an
        /// invalid entry look the same to the caller.
        /// </summary>
        public double PileTopElevation => double.TryParse(PileTopElevationTextBox.Text, out double value) ? value : 0;
        /// <summary>
        /// 桩长(mm)，平面绘制时调用方除以1000
        /// </summary>
        public double PileLengthValue => double.TryParse(PileLengthTextBox.Text, out double value) ? value : 0;
        public double FoundationDepth => double.TryParse(FoundationDepthTextBox.Text, out double value) ? value : 0;

        /// <summary>
        /// 选中的剖面ID，-1表示未选择剖面
        /// </summary>
        public int SelectedProfileId { get; private set; } = -1;

        /// <summary>
        /// 选中剖面的放坡信息（单位：米），未选择剖面时为空列表
        /// </summary>
        public List<sub_GzzJbzInfo.SlopeInfo> SlopeInfoList { get; private set; } = new List<sub_GzzJbzInfo.SlopeInfo>();

        public DrawGzzInfo() => InitializeComponent();

        public DrawGzzInfo(SQLiteDatabaseManager dbManager, int projectId) : this()
        {
            databaseManager = dbManager;
            // projectId is captured by this lambda and kept in no field, so the list is loaded
            // only once per window.
            this.Loaded += (s, e) => LoadProfiles(ProfileListView, dbManager, projectId);
        }

        // 设置图块名称前缀
        public void SetBlockNamePrefix(string prefix) => blockNamePrefix = prefix;

        // 设置默认的图块名称：前缀 + 选中剖面名称，未选择剖面时使用前缀 + "1"
        public void SetDefaultBlockName() => BlockNameTextBox.Text = DefaultBlockName(blockNamePrefix, ProfileListView);

        /// <summary>
        /// 选择剖面：记录剖面ID，带出该剖面的标高、桩参数和放坡信息
        /// </summary>
        private void ProfileListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Returns early when the selection is cleared or the item is not a ProfileInfo.
            if (!(ProfileListView.SelectedItem is ProfileInfo profile))
                return;
            Try("加载剖面信息失败", () =>
            {
                SelectedProfileId = profile.ProfileId;
                // Cleared before any query, so if a later query throws the caller sees an empty
                // list rather than the previous profile's slopes.
                SlopeInfoList = new List<sub_GzzJbzInfo.SlopeInfo>();
                // Renames the block after the new profile, which replaces any name the user typed.
                SetDefaultBlockName();
                GroundElevationTextBox.Text = profile.GroundElevation.ToString();
                FoundationDepthTextBox.Text = profile.FoundationDepth.ToString();

                DataTable dtData = databaseManager.GetGzzJbzDataByProfile(profile.ProfileId);
                // Only the first row is used. When the profile has no row, the pile boxes keep
                // whatever text they already held.
                if (dtData.Rows.Count > 0)
                {
                    DataRow row = dtData.Rows[0];
                    PileTopElevationTextBox.Text = row["PileTopElevation"].ToString();
                    PileLengthTextBox.Text = row["PileLength"].ToString();
                    PileDiameterTextBox.Text = row["PileDiameter"].ToString();
                    PileSpacingTextBox.Text = row["PileSpacing"].ToString();
                    BlockCenterTextTextBox.Text = row["BlockCenterText"].ToString();
                }

                // The property and the ListView share this same list instance.
                SlopeInfoList = ProfileRows.ToList<sub_GzzJbzInfo.SlopeInfo>(databaseManager.GetSlopeInfoByProfileId(profile.ProfileId));
                SlopeListView.ItemsSource = SlopeInfoList;
            });
        }

        // 同 DrawQLWLInfo：按输入的内容关闭
        private void OkButton_Click(object sender, RoutedEventArgs e) => DialogResult = true;

        /// <summary>
        /// Setting DialogResult closes a window opened with ShowDialog, and ShowDialog returns that
        /// value to the caller.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e) => DialogResult = false;
    }
}
