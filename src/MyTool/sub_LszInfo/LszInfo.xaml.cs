/*
 * Edits steel sheet pile parameters for one profile or plan detail. SetProfileInfo reads columns
 * by name from the first DataRow of GetLszDataByProfile. From that row it fills the text boxes,
 * the pile-type combo and the pile-group check box, then binds the slope and soil grids.
 * OkButton_Click parses six numbers and copies every input, including the check box state, into
 * the public properties. It then saves only foundation depth and ground elevation.
 */
using MyTool.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using static MyTool.Utils.ProfileDialogs;

namespace MyTool.sub_LszInfo
{
    /// <summary>
    /// 钢板桩剖面/平面大样参数编辑窗口
    /// </summary>
    public partial class LszInfo : Window
    {
        /// <summary>
        /// Set by the constructor and used for the named-column load and the elevation save.
        /// </summary>
        private SQLiteDatabaseManager databaseManager;

        public string BlockName { get; private set; }
        public string BlockCenterText { get; private set; }
        public string SelectedPileType { get; private set; }
        public double PileLength { get; private set; }
        public double PileHeight { get; private set; }
        public double PileSpacing { get; private set; }
        public double PileTopElevation { get; private set; }
        /// <summary>
        /// Typed text kept as is, for example "4.500"; only the parsed double is saved.
        /// </summary>
        public string GroundElevation { get; private set; }
        public double FoundationDepth { get; private set; }
        public string SoilBlockName { get; private set; }
        /// <summary>
        /// Returned to the caller only; the save here writes just depth and elevation.
        /// </summary>
        public bool DrawPileGroup { get; private set; }
        /// <summary>
        /// Stays -1 unless SetProfileInfo was called before the dialog opened.
        /// </summary>
        public int SelectedProfileId { get; private set; } = -1;
        public List<SlopeInfo> SlopeInfoList { get; private set; } = new List<SlopeInfo>();
        public List<SoilLayer> SoilLayers { get; private set; } = new List<SoilLayer>();

        public LszInfo(SQLiteDatabaseManager dbManager, int projectId)
        {
            InitializeComponent();
            databaseManager = dbManager;
        }

        /// <summary>
        /// 设置剖面信息，并从数据库读取该剖面的钢板桩参数、放坡和土层
        /// </summary>
        public void SetProfileInfo(ProfileInfo profile)
        {
            SelectedProfileId = profile.ProfileId;
            // Any DrawingType other than "Plan" selects the profile-view title.
            Title = (profile.DrawingType == "Plan" ? "钢板桩平面大样 - " : "钢板桩剖面 - ") + profile.ProfileName;
            SoilBlockNameTextBox.Text = "SI" + profile.ProfileName;
            Try("加载剖面数据失败", () =>
            {
                // Columns are read by name below, so each name used has to exist in the returned
                // table or the DataRow indexer throws.
                DataTable dt = databaseManager.GetLszDataByProfile(profile.ProfileId);
                // With no rows the boxes keep their XAML values, while the grids still load.
                if (dt.Rows.Count > 0)
                {
                    DataRow row = dt.Rows[0];
                    // The F3 format applies when the cell holds a number, so 7.25 becomes "7.250".
                    GroundElevationTextBox.Text = $"{row["GroundElevation"]:F3}";
                    // A DBNull cell turns into empty text in the box.
                    FoundationDepthTextBox.Text = row["FoundationDepth"].ToString();
                    BlockNameTextBox.Text = row["BlockName"].ToString();
                    BlockCenterTextTextBox.Text = row["BlockCenterText"].ToString();
                    PileLengthTextBox.Text = row["PileLength"].ToString();
                    PileHeightTextBox.Text = row["PileHeight"].ToString();
                    PileSpacingTextBox.Text = row["PileSpacing"].ToString();
                    PileTopElevationTextBox.Text = row["PileTopElevation"].ToString();
                    // DBNull or 0 leaves the box unchecked, while any other integer, such as 1,
                    // checks it.
                    DrawPileGroupCheckBox.IsChecked = row["DrawPileGroup"] != DBNull.Value && Convert.ToInt32(row["DrawPileGroup"]) != 0;
                    string pileType = row["PileType"].ToString();
                    // Matched by item content, which is the same property OK reads back.
                    SelectByContent(PileTypeComboBox, pileType);
                }
                SlopeGrid.ItemsSource = SlopeInfoList = ProfileRows.ToList<SlopeInfo>(databaseManager.GetSlopeInfoByProfileId(profile.ProfileId));
                SoilGrid.ItemsSource = SoilLayers = ProfileRows.ToList<SoilLayer>(databaseManager.GetSoilLayersByProfileId(profile.ProfileId));
            });
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Parsing stops at the first bad box, before any property is touched.
            if (!ReadNumber(PileLengthTextBox, "桩长", out double pileLength)) return;
            if (!ReadNumber(PileHeightTextBox, "截面高度", out double pileHeight)) return;
            if (!ReadNumber(PileSpacingTextBox, "桩间距", out double pileSpacing)) return;
            if (!ReadNumber(PileTopElevationTextBox, "桩顶标高", out double pileTopElevation)) return;
            if (!ReadNumber(GroundElevationTextBox, "地面标高", out double groundElevation)) return;
            if (!ReadNumber(FoundationDepthTextBox, "基坑深度", out double foundationDepth)) return;

            // Assigned before the save. If Try returns false, the properties hold the new input
            // but the window stays open without a DialogResult.
            BlockName = BlockNameTextBox.Text;
            BlockCenterText = BlockCenterTextTextBox.Text;
            SelectedPileType = (PileTypeComboBox.SelectedItem as ComboBoxItem)?.Content as string;
            PileLength = pileLength;
            PileHeight = pileHeight;
            PileSpacing = pileSpacing;
            PileTopElevation = pileTopElevation;
            GroundElevation = GroundElevationTextBox.Text;
            FoundationDepth = foundationDepth;
            SoilBlockName = SoilBlockNameTextBox.Text;
            // IsChecked can be null for a three-state box; only true counts here.
            DrawPileGroup = DrawPileGroupCheckBox.IsChecked == true;

            // 保存修改后的基坑深度和地面标高
            if (Try("保存剖面数据失败", () => databaseManager.UpdateProfileElevationInfo(SelectedProfileId, foundationDepth, groundElevation)))
                DialogResult = true;
        }

        /// <summary>
        /// Closes with false and changes nothing.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e) => DialogResult = false;
    }
}
