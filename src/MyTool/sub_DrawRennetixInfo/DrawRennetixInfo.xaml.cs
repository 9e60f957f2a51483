/*
 * Dialog that gathers parameters for a combined H-section and U-section pile drawing, with one
 * main block and two U block names. The two-argument constructor loads the profile list once the
 * window has loaded. Selecting a profile stores its id, derives all three block names and copies
 * elevations, lengths, spacing, section types and center text from the database, then its slope
 * rows. Elevations and lengths go back as raw text; spacing and U length are parsed, with 0 for
 * bad input. The prefix must be set before SetDefaultBlockName runs.
 */
using MyTool.Utils;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using static MyTool.Utils.ProfileDialogs;

namespace MyTool.sub_DrawRennetixInfo
{
    /// <summary>
    /// H型钢与U型钢组合桩平面/剖面绘制信息窗口：平面和剖面共用，只是块名前缀不同（RennetixP / RennetixS）
    /// </summary>
    public partial class DrawRennetixInfo : Window
    {
        private SQLiteDatabaseManager databaseManager;

        // 图块名称前缀
        private string blockNamePrefix = "Rennetix";

        /// <summary>
        /// H型钢块名
        /// </summary>
        public string BlockName => BlockNameTextBox.Text;
        /// <summary>
        /// Defaults to the main block name plus "_U1", and U2 to "_U2", each time
        /// SetDefaultBlockName runs.
        /// </summary>
        public string U1BlockName => U1BlockNameTextBox.Text;
        public string U2BlockName => U2BlockNameTextBox.Text;
        public string BlockCenterText => BlockCenterTextTextBox.Text;
        /// <summary>
        /// H型钢规格，如 700*300*13*24
        /// </summary>
        public string HTypeText => HTypeComboBox.Text;
        /// <summary>
        /// U型板桩型号，调用方按是否含 1268 / 865 区分宽度
        /// </summary>
        public string UType1Text => UType1ComboBox.Text;
        public string UType2Text => UType2ComboBox.Text;
        // 以下四项为文本，由调用方解析
        public string PileTopElevation => PileTopElevationTextBox.Text;
        public string PileLength => PileLengthTextBox.Text;
        public string GroundElevation => GroundElevationTextBox.Text;
        public string FoundationDepth => FoundationDepthTextBox.Text;

        // 以下数值同 DrawQLWLInfo 的 Width、Height：无法解析时为0，由调用方检查
        public double PileSpacingValue => double.TryParse(PileSpacingTextBox.Text, out double value) ? value : 0;
        /// <summary>
        /// Example: "9" reads as 9, while an empty box reads as 0, the same as an explicit zero.
        /// </summary>
        public double UTypePileLengthValue => double.TryParse(UTypePileLengthTextBox.Text, out double value) ? value : 0;

        /// <summary>
        /// 选中的剖面ID，-1表示未选择剖面
        /// </summary>
        public int SelectedProfileId { get; private set; } = -1;

        /// <summary>
        /// 选中剖面的放坡信息（单位：米），未选择剖面时为空列表
        /// </summary>
        public List<SlopeInfo> SlopeInfoList { get; private set; } = new List<SlopeInfo>();

        public DrawRennetixInfo() => InitializeComponent();

        public DrawRennetixInfo(SQLiteDatabaseManager dbManager, int projectId) : this()
        {
            databaseManager = dbManager;
            // projectId is captured by this Loaded handler, which loads the profile list once.
            this.Loaded += (s, e) => LoadProfiles(ProfileListView, dbManager, projectId);
        }

        // 设置图块名称前缀
        public void SetBlockNamePrefix(string prefix) => blockNamePrefix = prefix;

        // 设置默认的图块名称：前缀 + 选中剖面名称，未选择剖面时使用前缀 + "1"；两个U型钢块名在其后加 "_U1" / "_U2"
        public void SetDefaultBlockName()
        {
            // The main name is written first because both U names are built from the box text.
            // Example: prefix "RennetixP" and profile "A" give "RennetixPA", "RennetixPA_U1" and
            // "RennetixPA_U2".
            BlockNameTextBox.Text = DefaultBlockName(blockNamePrefix, ProfileListView);
            U1BlockNameTextBox.Text = BlockNameTextBox.Text + "_U1";
            U2BlockNameTextBox.Text = BlockNameTextBox.Text + "_U2";
        }

        /// <summary>
        /// 选择剖面：记录剖面ID，带出该剖面的标高、桩参数和放坡信息
        /// </summary>
        private void ProfileListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores a cleared or non-ProfileInfo selection.
            if (!(ProfileListView.SelectedItem is ProfileInfo profile))
                return;
            Try("加载剖面信息失败", () =>
            {
                SelectedProfileId = profile.ProfileId;
                // Emptied before any query, so a failure below cannot leave slopes from the
                // previously selected profile.
                SlopeInfoList = new List<SlopeInfo>();
                // Regenerates all three block names, replacing any the user edited.
                SetDefaultBlockName();
                GroundElevationTextBox.Text = profile.GroundElevation.ToString();
                FoundationDepthTextBox.Text = profile.FoundationDepth.ToString();

                // Only the first returned row is used. With no row, every pile box and combo keeps
                // its current value.
                DataTable dtData = databaseManager.GetRennetixDataByProfile(profile.ProfileId);
                if (dtData.Rows.Count > 0)
                {
                    DataRow row = dtData.Rows[0];
                    PileTopElevationTextBox.Text = row["PileTopElevation"].ToString();
                    PileLengthTextBox.Text = row["PileLength"].ToString();
                    PileSpacingTextBox.Text = row["PileSpacing"].ToString();
                    UTypePileLengthTextBox.Text = row["UTypePileLength"].ToString();
                    // 'H型钢'、'U型桩' 只是列的默认值（RennetixInfo 未保存过该剖面），此时保留下拉框的型号
                    if (row["HTypeText"].ToString() != "H型钢")
                        HTypeComboBox.Text = row["HTypeText"].ToString();
                    // Each combo is tested on its own, so a saved H type with unsaved U types
                    // updates only the H combo.
                    if (row["UType1Text"].ToString() != "U型桩")
                        UType1ComboBox.Text = row["UType1Text"].ToString();
                    if (row["UType2Text"].ToString() != "U型桩")
                        UType2ComboBox.Text = row["UType2Text"].ToString();
                    // Center text is copied even when all three types still hold their default
                    // text.
                    BlockCenterTextTextBox.Text = row["BlockCenterText"].ToString();
                }

                // This new list becomes both the property value and the ListView's items.
                SlopeInfoList = ProfileRows.ToList<SlopeInfo>(databaseManager.GetSlopeInfoByProfileId(profile.ProfileId));
                SlopeListView.ItemsSource = SlopeInfoList;
            });
        }

        // 同 DrawQLWLInfo：按输入的内容关闭
        private void OkButton_Click(object sender, RoutedEventArgs e) => DialogResult = true;

        /// <summary>
        /// A false DialogResult closes the modal window and makes ShowDialog return false.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e) => DialogResult = false;
    }
}
