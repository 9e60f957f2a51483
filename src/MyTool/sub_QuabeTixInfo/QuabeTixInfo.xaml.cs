/*
 * Edits the parameters of a combined steel-pipe and steel sheet pile wall for one profile or plan
 * detail. SetProfileInfo reads named columns from the first row of GetProfileInfo into the pipe
 * and sheet pile boxes and binds the slope and soil grids. OkButton_Click first checks an integer
 * sheet pile count, then nine numbers in a fixed order. It copies every input into the public
 * properties and saves only foundation depth and ground elevation. Several boxes are never loaded,
 * so their starting values come from the XAML.
 */
using MyTool.Utils;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using static MyTool.Utils.ProfileDialogs;

namespace MyTool.sub_QuabeTixInfo
{
    /// <summary>
    /// PLC/P-C工法剖面/平面大样参数编辑窗口
    /// </summary>
    public partial class QuabeTixInfo : Window
    {
        /// <summary>
        /// Set by the constructor and used for the named-column load and the elevation save.
        /// </summary>
        private SQLiteDatabaseManager databaseManager;

        public string BlockName { get; private set; }
        public string BlockCenterText { get; private set; }
        /// <summary>
        /// Loaded from the generic PileDiameter column into SteelPileDiameterTextBox.
        /// </summary>
        public double SteelPileDiameterValue { get; private set; }
        public double PileLengthValue { get; private set; }
        public double PileSpacingValue { get; private set; }
        public double PileLapLengthValue { get; private set; }
        public double PileTopElevation { get; private set; }
        public string SelectedPileType { get; private set; }
        public string SteelPileBlockName { get; private set; }
        /// <summary>
        /// Checked as an integer before any other field; it has no loaded value.
        /// </summary>
        public int SteelPileCountValue { get; private set; }
        public double SteelPileLengthValue { get; private set; }
        public double SteelPileHeightValue { get; private set; }
        /// <summary>
        /// Raw typed text; the database receives the parsed double.
        /// </summary>
        public string GroundElevation { get; private set; }
        public double FoundationDepth { get; private set; }
        public string SoilBlockName { get; private set; }
        /// <summary>
        /// Remains -1 unless SetProfileInfo ran first, and the save passes it unchanged.
        /// </summary>
        public int SelectedProfileId { get; private set; } = -1;
        public List<SlopeInfo> SlopeInfoList { get; private set; } = new List<SlopeInfo>();
        public List<SoilLayer> SoilLayers { get; private set; } = new List<SoilLayer>();

        public QuabeTixInfo(SQLiteDatabaseManager dbManager, int projectId)
        {
            InitializeComponent();
            databaseManager = dbManager;
        }

        /// <summary>
        /// 设置剖面信息，并从数据库读取该剖面的桩参数、放坡和土层（搭接与钢板桩数量无库字段，由用户填写）
        /// </summary>
        public void SetProfileInfo(ProfileInfo profile)
        {
            SelectedProfileId = profile.ProfileId;
            // Any DrawingType other than "Plan" selects the profile-view title.
            Title = (profile.DrawingType == "Plan" ? "PLC/P-C工法平面大样 - " : "PLC/P-C工法剖面 - ") + profile.ProfileName;
            SoilBlockNameTextBox.Text = "SI" + profile.ProfileName;
            Try("加载剖面数据失败", () =>
            {
                // Every column name read below has to exist in this table, or the DataRow indexer
                // throws.
                DataTable dt = databaseManager.GetProfileInfo(profile.ProfileId);
                // With no rows the boxes keep their XAML values, but the grids still load.
                if (dt.Rows.Count > 0)
                {
                    DataRow row = dt.Rows[0];
                    // F3 applies when the cell is numeric, so 2.5 becomes "2.500".
                    GroundElevationTextBox.Text = $"{row["GroundElevation"]:F3}";
                    FoundationDepthTextBox.Text = row["FoundationDepth"].ToString();
                    BlockNameTextBox.Text = row["BlockName"].ToString();
                    BlockCenterTextTextBox.Text = row["BlockCenterText"].ToString();
                    // The generic PileDiameter and PileHeight columns feed the pipe diameter and
                    // sheet pile section height boxes.
                    SteelPileDiameterTextBox.Text = row["PileDiameter"].ToString();
                    PileLengthTextBox.Text = row["PileLength"].ToString();
                    PileSpacingTextBox.Text = row["PileSpacing"].ToString();
                    PileTopElevationTextBox.Text = row["PileTopElevation"].ToString();
                    SteelPileHeightTextBox.Text = row["PileHeight"].ToString();
                    string pileType = row["PileType"].ToString();
                    // Selected by content, the same property OK reads back.
                    SelectByContent(PileTypeComboBox, pileType);
                }
                SlopeGrid.ItemsSource = SlopeInfoList = ProfileRows.ToList<SlopeInfo>(databaseManager.GetSlopeInfoByProfileId(profile.ProfileId));
                SoilGrid.ItemsSource = SoilLayers = ProfileRows.ToList<SoilLayer>(databaseManager.GetSoilLayersByProfileId(profile.ProfileId));
            });
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // A value such as "3.5", or an empty box, shows the warning and returns focus to the
            // count box.
            if (!int.TryParse(SteelPileCountTextBox.Text, out int steelPileCount))
            {
                MessageBox.Show("钢板桩数量输入无效，请输入整数！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                SteelPileCountTextBox.Focus();
                return;
            }
            // The first failed parse returns, so no property changes until all ten inputs are
            // valid.
            if (!ReadNumber(SteelPileDiameterTextBox, "钢管直径", out double steelPileDiameter)) return;
            if (!ReadNumber(PileLengthTextBox, "钢管桩长", out double pileLength)) return;
            if (!ReadNumber(PileSpacingTextBox, "钢管桩间距", out double pileSpacing)) return;
            // Lap length has no database value and starts from whatever the XAML gives.
            if (!ReadNumber(PileLapLengthTextBox, "钢管桩搭接长度", out double pileLapLength)) return;
            if (!ReadNumber(PileTopElevationTextBox, "桩顶标高", out double pileTopElevation)) return;
            if (!ReadNumber(SteelPileLengthTextBox, "钢板桩长", out double steelPileLength)) return;
            if (!ReadNumber(SteelPileHeightTextBox, "钢板桩截面高度", out double steelPileHeight)) return;
            if (!ReadNumber(GroundElevationTextBox, "地面标高", out double groundElevation)) return;
            if (!ReadNumber(FoundationDepthTextBox, "基坑深度", out double foundationDepth)) return;

            // Properties are set before the save. When Try returns false, they keep the new input
            // and the window stays open.
            BlockName = BlockNameTextBox.Text;
            BlockCenterText = BlockCenterTextTextBox.Text;
            SteelPileDiameterValue = steelPileDiameter;
            PileLengthValue = pileLength;
            PileSpacingValue = pileSpacing;
            PileLapLengthValue = pileLapLength;
            PileTopElevation = pileTopElevation;
            SelectedPileType = (PileTypeComboBox.SelectedItem as ComboBoxItem)?.Content as string;
            // SteelPileBlockName and SteelPileLength come from boxes that SetProfileInfo leaves
            // untouched.
            SteelPileBlockName = SteelPileBlockNameTextBox.Text;
            SteelPileCountValue = steelPileCount;
            SteelPileLengthValue = steelPileLength;
            SteelPileHeightValue = steelPileHeight;
            GroundElevation = GroundElevationTextBox.Text;
            FoundationDepth = foundationDepth;
            SoilBlockName = SoilBlockNameTextBox.Text;

            // 保存修改后的基坑深度和地面标高
            if (Try("保存剖面数据失败", () => databaseManager.UpdateProfileElevationInfo(SelectedProfileId, foundationDepth, groundElevation)))
                DialogResult = true;
        }

        /// <summary>
        /// Closes with false and saves nothing.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e) => DialogResult = false;
    }
}
