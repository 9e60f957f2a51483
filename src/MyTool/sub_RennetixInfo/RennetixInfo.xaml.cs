/*
 * Edits HUW method parameters for one profile or plan detail: an H-steel block, two U-type blocks
 * with their type labels, lengths, spacing and elevations. SetProfileInfo reads named columns from
 * the first row of GetRennetixDataByProfile into text boxes and binds the slope and soil grids.
 * OkButton_Click parses six numbers and copies all inputs into the public properties. It then
 * writes both the method parameters and the depth and ground elevation inside a single Try call.
 */
using MyTool.Utils;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using static MyTool.Utils.ProfileDialogs;

namespace MyTool.sub_RennetixInfo
{
    /// <summary>
    /// HUW工法剖面/平面大样参数编辑窗口
    /// </summary>
    public partial class RennetixInfo : Window
    {
        /// <summary>
        /// Set by the constructor and used by the load query and both update calls.
        /// </summary>
        private SQLiteDatabaseManager databaseManager;

        public string HBlockName { get; private set; }
        public string U1BlockName { get; private set; }
        public string U2BlockName { get; private set; }
        public string BlockCenterText { get; private set; }
        /// <summary>
        /// Free text from a text box; no combo restricts the H or U type labels.
        /// </summary>
        public string HTypeText { get; private set; }
        public string UType1Text { get; private set; }
        public string UType2Text { get; private set; }
        public double PileTopElevation { get; private set; }
        public double PileLength { get; private set; }
        public double UTypePileLength { get; private set; }
        public double PileSpacing { get; private set; }
        /// <summary>
        /// Typed text kept as is, while the parsed double goes to UpdateProfileElevationInfo.
        /// </summary>
        public string GroundElevation { get; private set; }
        public double FoundationDepth { get; private set; }
        public string SoilBlockName { get; private set; }
        /// <summary>
        /// Stays -1 unless SetProfileInfo was called first, and both updates use it.
        /// </summary>
        public int SelectedProfileId { get; private set; } = -1;
        public List<SlopeInfo> SlopeInfoList { get; private set; } = new List<SlopeInfo>();
        public List<SoilLayer> SoilLayers { get; private set; } = new List<SoilLayer>();

        public RennetixInfo(SQLiteDatabaseManager dbManager, int projectId)
        {
            InitializeComponent();
            databaseManager = dbManager;
        }

        /// <summary>
        /// 设置剖面信息，并从数据库读取该剖面的HUW工法参数、放坡和土层
        /// </summary>
        public void SetProfileInfo(ProfileInfo profile)
        {
            SelectedProfileId = profile.ProfileId;
            // Any DrawingType other than "Plan" gives the profile-view title.
            Title = (profile.DrawingType == "Plan" ? "HUW工法平面大样 - " : "HUW工法剖面 - ") + profile.ProfileName;
            SoilBlockNameTextBox.Text = "SI" + profile.ProfileName;
            Try("加载剖面数据失败", () =>
            {
                // Each column name read below has to exist in this table, or the DataRow indexer
                // throws.
                DataTable dt = databaseManager.GetRennetixDataByProfile(profile.ProfileId);
                // With no rows the boxes keep their XAML values; the grids still load.
                if (dt.Rows.Count > 0)
                {
                    DataRow row = dt.Rows[0];
                    // F3 applies when the cell is numeric, so 1.2 becomes "1.200".
                    GroundElevationTextBox.Text = $"{row["GroundElevation"]:F3}";
                    FoundationDepthTextBox.Text = row["FoundationDepth"].ToString();
                    HBlockNameTextBox.Text = row["HBlockName"].ToString();
                    U1BlockNameTextBox.Text = row["U1BlockName"].ToString();
                    U2BlockNameTextBox.Text = row["U2BlockName"].ToString();
                    BlockCenterTextTextBox.Text = row["BlockCenterText"].ToString();
                    HTypeTextTextBox.Text = row["HTypeText"].ToString();
                    UType1TextTextBox.Text = row["UType1Text"].ToString();
                    UType2TextTextBox.Text = row["UType2Text"].ToString();
                    PileTopElevationTextBox.Text = row["PileTopElevation"].ToString();
                    PileLengthTextBox.Text = row["PileLength"].ToString();
                    UTypePileLengthTextBox.Text = row["UTypePileLength"].ToString();
                    PileSpacingTextBox.Text = row["PileSpacing"].ToString();
                }
                // Replaces both lists with ones loaded for this profile id.
                SlopeGrid.ItemsSource = SlopeInfoList = ProfileRows.ToList<SlopeInfo>(databaseManager.GetSlopeInfoByProfileId(profile.ProfileId));
                SoilGrid.ItemsSource = SoilLayers = ProfileRows.ToList<SoilLayer>(databaseManager.GetSoilLayersByProfileId(profile.ProfileId));
            });
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Parsing stops at the first bad box, before any property is assigned.
            if (!ReadNumber(PileTopElevationTextBox, "桩顶标高", out double pileTopElevation)) return;
            if (!ReadNumber(PileLengthTextBox, "H型钢桩长", out double pileLength)) return;
            if (!ReadNumber(UTypePileLengthTextBox, "U型板桩桩长", out double uTypePileLength)) return;
            if (!ReadNumber(PileSpacingTextBox, "桩间距", out double pileSpacing)) return;
            if (!ReadNumber(GroundElevationTextBox, "地面标高", out double groundElevation)) return;
            if (!ReadNumber(FoundationDepthTextBox, "基坑深度", out double foundationDepth)) return;

            // Assigned before the save, because UpdateRennetixParams reads these properties. If
            // Try returns false, they keep the new input and the window stays open.
            HBlockName = HBlockNameTextBox.Text;
            U1BlockName = U1BlockNameTextBox.Text;
            U2BlockName = U2BlockNameTextBox.Text;
            BlockCenterText = BlockCenterTextTextBox.Text;
            HTypeText = HTypeTextTextBox.Text;
            UType1Text = UType1TextTextBox.Text;
            UType2Text = UType2TextTextBox.Text;
            PileTopElevation = pileTopElevation;
            PileLength = pileLength;
            UTypePileLength = uTypePileLength;
            PileSpacing = pileSpacing;
            GroundElevation = GroundElevationTextBox.Text;
            FoundationDepth = foundationDepth;
            SoilBlockName = SoilBlockNameTextBox.Text;

            // 保存修改后的HUW工法参数、基坑深度和地面标高
            if (Try("保存剖面数据失败", () =>
            {
                // Text fields are passed exactly as typed, empty strings included. The parameters
                // are written before the elevations.
                databaseManager.UpdateRennetixParams(SelectedProfileId, PileTopElevation, PileLength,
                    HTypeText, UType1Text, UType2Text, PileSpacing, UTypePileLength,
                    HBlockName, BlockCenterText, U1BlockName, U2BlockName);
                // Uses the parsed locals, while the GroundElevation property keeps the text form.
                databaseManager.UpdateProfileElevationInfo(SelectedProfileId, foundationDepth, groundElevation);
            }))
                DialogResult = true;
        }

        /// <summary>
        /// Closes with false and writes nothing.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e) => DialogResult = false;
    }
}
