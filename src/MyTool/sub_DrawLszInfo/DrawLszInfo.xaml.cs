/*
 * Dialog that gathers parameters for a sheet pile block drawing, including the pile model and
 * whether a mirrored group is drawn. The two-argument constructor loads the profile list once the
 * window has loaded. Choosing a profile stores its id, renames the block and copies elevations,
 * pile values, the group flag and the model from the database, then its slope rows. Spacing,
 * ground elevation and foundation depth are handed back as raw text for the caller to parse. The
 * caller sets the prefix first and reads the properties after OK.
 */
using MyTool.Utils;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using static MyTool.Utils.ProfileDialogs;

namespace MyTool.sub_DrawLszInfo
{
    /// <summary>
    /// 拉森钢板桩平面/剖面绘制信息窗口：平面和剖面共用，只是块名前缀不同（LszP / LszS）
    /// </summary>
    public partial class DrawLszInfo : Window
    {
        /// <summary>
        /// Set by the two-argument constructor and used by the selection handler for its queries.
        /// </summary>
        private SQLiteDatabaseManager databaseManager;

        // 图块名称前缀
        private string blockNamePrefix = "Lsz";

        public string BlockName => BlockNameTextBox.Text;
        public string BlockCenterText => BlockCenterTextTextBox.Text;
        /// <summary>
        /// 钢板桩型号（400×170 / 600×210）
        /// </summary>
        public string SelectedPileType => PileTypeComboBox.Text;
        /// <summary>
        /// 是否绘制组合钢板桩（镜像块）
        /// </summary>
        public bool DrawPileGroup => DrawPileGroupCheckBox.IsChecked == true;
        // 以下三项为文本，由调用方解析
        public string PileSpacing => PileSpacingTextBox.Text;
        public string GroundElevation => GroundElevationTextBox.Text;
        public string FoundationDepth => FoundationDepthTextBox.Text;

        // 以下数值同 DrawQLWLInfo 的 Width、Height：无法解析时为0，由调用方检查
        public double PileTopElevation => double.TryParse(PileTopElevationTextBox.Text, out double value) ? value : 0;
        public double PileLengthValue => double.TryParse(PileLengthTextBox.Text, out double value) ? value : 0;
        /// <summary>
        /// Example: "600" reads as 600, while "600mm" fails to parse and reads as 0.
        /// </summary>
        public double PileHeightValue => double.TryParse(PileHeightTextBox.Text, out double value) ? value : 0;

        /// <summary>
        /// 选中的剖面ID，-1表示未选择剖面
        /// </summary>
        public int SelectedProfileId { get; private set; } = -1;

        /// <summary>
        /// 选中剖面的放坡信息（单位：米），未选择剖面时为空列表
        /// </summary>
        public List<SlopeInfo> SlopeInfoList { get; private set; } = new List<SlopeInfo>();

        public DrawLszInfo() => InitializeComponent();

        public DrawLszInfo(SQLiteDatabaseManager dbManager, int projectId) : this()
        {
            databaseManager = dbManager;
            // The profile list fills when the window loads; projectId is captured here only.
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
            // A cleared or non-ProfileInfo selection is ignored.
            if (!(ProfileListView.SelectedItem is ProfileInfo profile))
                return;
            Try("加载剖面信息失败", () =>
            {
                SelectedProfileId = profile.ProfileId;
                // Cleared first so an exception later in this block leaves an empty slope list,
                // not the last profile's.
                SlopeInfoList = new List<SlopeInfo>();
                // Overwrites the block name with prefix plus the profile name.
                SetDefaultBlockName();
                GroundElevationTextBox.Text = profile.GroundElevation.ToString();
                FoundationDepthTextBox.Text = profile.FoundationDepth.ToString();

                DataTable dtData = databaseManager.GetLszDataByProfile(profile.ProfileId);
                // Only the first row is read. When the profile has none, every pile field, the
                // checkbox and the model keep their earlier state.
                if (dtData.Rows.Count > 0)
                {
                    DataRow row = dtData.Rows[0];
                    PileTopElevationTextBox.Text = row["PileTopElevation"].ToString();
                    PileLengthTextBox.Text = row["PileLength"].ToString();
                    PileHeightTextBox.Text = row["PileHeight"].ToString();
                    PileSpacingTextBox.Text = row["PileSpacing"].ToString();
                    BlockCenterTextTextBox.Text = row["BlockCenterText"].ToString();
                    // Only the exact text "1" checks the box; "0", "true" or an empty value all
                    // uncheck it.
                    DrawPileGroupCheckBox.IsChecked = row["DrawPileGroup"].ToString() == "1";
                    // 只有列表中的型号才会被选中
                    foreach (ComboBoxItem item in PileTypeComboBox.Items)
                    {
                        // Items must be ComboBoxItems with string content. The loop does not stop
                        // early, so the last matching item wins.
                        if ((string)item.Content == row["PileType"].ToString())
                        {
                            PileTypeComboBox.SelectedItem = item;
                        }
                    }
                }

                // The ListView and the property share this new list instance.
                SlopeInfoList = ProfileRows.ToList<SlopeInfo>(databaseManager.GetSlopeInfoByProfileId(profile.ProfileId));
                SlopeListView.ItemsSource = SlopeInfoList;
            });
        }

        // 同 DrawQLWLInfo：按输入的内容关闭
        private void OkButton_Click(object sender, RoutedEventArgs e) => DialogResult = true;

        /// <summary>
        /// A false DialogResult ends the modal dialog, and ShowDialog returns false.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e) => DialogResult = false;
    }
}
