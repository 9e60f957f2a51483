/*
 * Edits bored-pile parameters, together with the parameters of the accompanying mixing piles, for
 * one profile or plan detail. SetProfileInfo loads the first stored pile row into the text boxes
 * and binds the slope and soil grids to lists read for the same profile id. OkButton_Click
 * validates ten numeric boxes in order, stopping at the first bad one. It then copies every input
 * into the public read-only properties and saves only foundation depth and ground elevation. The
 * properties carry the rest of the input back to whoever opened the dialog once it returns true.
 */
using MyTool.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using static MyTool.Utils.ProfileDialogs;

namespace MyTool.sub_GzzJbzInfo
{
    /// <summary>
    /// 灌注桩（含搅拌桩）剖面/平面大样参数编辑窗口
    /// </summary>
    public partial class GzzJbzInfo : Window
    {
        /// <summary>
        /// Set once by the constructor and used for both the loading queries and the elevation
        /// save.
        /// </summary>
        private SQLiteDatabaseManager databaseManager;

        public string BlockName { get; private set; }
        public string BlockCenterText { get; private set; }
        public double PileDiameter { get; private set; }
        public double PileLengthValue { get; private set; }
        public double PileSpacing { get; private set; }
        public double PileTopElevation { get; private set; }
        /// <summary>
        /// Keeps the raw text from the box, for example "8.250", while the parsed value goes only
        /// to the database.
        /// </summary>
        public string GroundElevation { get; private set; }
        public double FoundationDepth { get; private set; }
        public string JBBlockName { get; private set; }
        public string JBBlockCenterText { get; private set; }
        public string SelectedOption { get; private set; }
        public double JBPileDiameter { get; private set; }
        public double JBPileLengthValue { get; private set; }
        public double PileSpacingValue { get; private set; }
        /// <summary>
        /// Filled only on OK from PilePileGapTextBox. SetProfileInfo never loads this box, so it
        /// starts from its XAML value.
        /// </summary>
        public double PilePileGap { get; private set; }
        public string SoilBlockName { get; private set; }
        /// <summary>
        /// Remains -1 unless SetProfileInfo ran first, and that value is what the save passes to
        /// UpdateProfileElevationInfo.
        /// </summary>
        public int SelectedProfileId { get; private set; } = -1;
        /// <summary>
        /// Replaced by SetProfileInfo with the list that the slope grid displays.
        /// </summary>
        public List<SlopeInfo> SlopeInfoList { get; private set; } = new List<SlopeInfo>();
        public List<SoilLayer> SoilLayers { get; private set; } = new List<SoilLayer>();

        public GzzJbzInfo(SQLiteDatabaseManager dbManager, int projectId)
        {
            InitializeComponent();
            databaseManager = dbManager;
        }

        /// <summary>
        /// 设置剖面信息，并从数据库读取该剖面的桩参数、放坡和土层
        /// </summary>
        public void SetProfileInfo(ProfileInfo profile)
        {
            SelectedProfileId = profile.ProfileId;
            // Every DrawingType except "Plan" produces the profile-view title.
            Title = (profile.DrawingType == "Plan" ? "灌注桩平面大样 - " : "灌注桩剖面 - ") + profile.ProfileName;
            // Derived before any database call; a profile named "B2" gives "SIB2".
            SoilBlockNameTextBox.Text = "SI" + profile.ProfileName;
            Try("加载剖面数据失败", () =>
            {
                // Only the first row counts. When there are none, data is null and the boxes stay
                // at their XAML defaults.
                GzzJbzData data = ProfileRows.ToList<GzzJbzData>(databaseManager.GetGzzJbzDataByProfile(profile.ProfileId)).FirstOrDefault();
                if (data != null)
                {
                    // Three fixed decimals, so 3.1 becomes "3.100". The other numbers use the
                    // default ToString.
                    GroundElevationTextBox.Text = data.GroundElevation.ToString("F3");
                    FoundationDepthTextBox.Text = data.FoundationDepth.ToString();
                    BlockNameTextBox.Text = data.BlockName;
                    BlockCenterTextTextBox.Text = data.BlockCenterText;
                    PileDiameterTextBox.Text = data.PileDiameter.ToString();
                    PileLengthTextBox.Text = data.PileLength.ToString();
                    PileSpacingTextBox.Text = data.PileSpacing.ToString();
                    PileTopElevationTextBox.Text = data.PileTopElevation.ToString();
                    JBBlockNameTextBox.Text = data.JBBlockName;
                    JBBlockCenterTextTextBox.Text = data.JBBlockCenterText;
                    JBPileDiameterTextBox.Text = data.JBPileDiameter.ToString();
                    JBPileLengthTextBox.Text = data.JBPileLength.ToString();
                    PileSpacingValueTextBox.Text = data.PileSpacingValue.ToString();
                    // Selects by item content, whereas OK reads the selected item's Tag.
                    SelectByContent(SelectedOptionComboBox, data.JbzKind);
                }
                // Loaded even without a pile row, so both grids still show this profile's slopes
                // and soil layers.
                SlopeGrid.ItemsSource = SlopeInfoList = ProfileRows.ToList<SlopeInfo>(databaseManager.GetSlopeInfoByProfileId(profile.ProfileId));
                SoilGrid.ItemsSource = SoilLayers = ProfileRows.ToList<SoilLayer>(databaseManager.GetSoilLayersByProfileId(profile.ProfileId));
            });
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Boxes are parsed in this order and the first failure returns at once. No property
            // changes until all ten values parse.
            if (!ReadNumber(PileDiameterTextBox, "桩径", out double pileDiameter)) return;
            if (!ReadNumber(PileLengthTextBox, "桩长", out double pileLength)) return;
            if (!ReadNumber(PileSpacingTextBox, "桩间距", out double pileSpacing)) return;
            if (!ReadNumber(PileTopElevationTextBox, "桩顶标高", out double pileTopElevation)) return;
            if (!ReadNumber(GroundElevationTextBox, "地面标高", out double groundElevation)) return;
            if (!ReadNumber(FoundationDepthTextBox, "基坑深度", out double foundationDepth)) return;
            if (!ReadNumber(JBPileDiameterTextBox, "搅拌桩径", out double jbPileDiameter)) return;
            if (!ReadNumber(JBPileLengthTextBox, "搅拌桩长", out double jbPileLength)) return;
            if (!ReadNumber(PileSpacingValueTextBox, "搅拌桩间距", out double pileSpacingValue)) return;
            // This is the only numeric box here with no loaded starting value.
            if (!ReadNumber(PilePileGapTextBox, "搅拌桩与灌注桩净距", out double pilePileGap)) return;

            // Assignments happen before the save. When Try returns false, the properties already
            // hold the new values, but DialogResult is not set and the window stays open.
            BlockName = BlockNameTextBox.Text;
            BlockCenterText = BlockCenterTextTextBox.Text;
            PileDiameter = pileDiameter;
            PileLengthValue = pileLength;
            PileSpacing = pileSpacing;
            PileTopElevation = pileTopElevation;
            GroundElevation = GroundElevationTextBox.Text;
            FoundationDepth = foundationDepth;
            JBBlockName = JBBlockNameTextBox.Text;
            JBBlockCenterText = JBBlockCenterTextTextBox.Text;
            // Null if no item is selected or its Tag is not a string.
            SelectedOption = (SelectedOptionComboBox.SelectedItem as ComboBoxItem)?.Tag as string;
            JBPileDiameter = jbPileDiameter;
            JBPileLengthValue = jbPileLength;
            PileSpacingValue = pileSpacingValue;
            PilePileGap = pilePileGap;
            SoilBlockName = SoilBlockNameTextBox.Text;

            // 保存修改后的基坑深度和地面标高
            if (Try("保存剖面数据失败", () => databaseManager.UpdateProfileElevationInfo(SelectedProfileId, foundationDepth, groundElevation)))
                DialogResult = true;
        }

        /// <summary>
        /// Closes the dialog with false and leaves the properties and database unchanged.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e) => DialogResult = false;
    }
}
