/*
 * Collects the parameters for a gravity cement-soil wall profile or plan detail. The caller passes
 * a profile to SetProfileInfo, which fills the text boxes from the first stored pile-data row and
 * binds the slope and soil grids to lists loaded for the same profile id. When the user presses
 * OK, OkButton_Click parses every numeric box in a fixed order and then copies all inputs into the
 * read-only properties. It writes only foundation depth and ground elevation back to the database.
 * The caller reads the properties after the dialog returns true.
 */
using MyTool.sub_GzzJbzInfo;
using MyTool.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using static MyTool.Utils.ProfileDialogs;

namespace MyTool.sub_GravityDamInfo
{
    /// <summary>
    /// 重力式水泥土墙剖面/平面大样参数编辑窗口
    /// </summary>
    public partial class GravityDamInfo : Window
    {
        /// <summary>
        /// Set once by the constructor and used both for loading in SetProfileInfo and for the save
        /// in OkButton_Click.
        /// </summary>
        private SQLiteDatabaseManager databaseManager;

        public string JBBlockName { get; private set; }
        public string JBBlockCenterText { get; private set; }
        public string SelectedOption { get; private set; }
        public int RowofPile { get; private set; }
        public double JBPileDiameter { get; private set; }
        public double JBPileLength { get; private set; }
        public double JBPileSpacing { get; private set; }
        public double PileSpacingValue { get; private set; }
        public double PileTopElevation { get; private set; }
        /// <summary>
        /// Holds the text as typed, for example "12.500", not the parsed number; only the database
        /// receives the parsed double.
        /// </summary>
        public string GroundElevation { get; private set; }
        public double FoundationDepth { get; private set; }
        public string SoilBlockName { get; private set; }
        /// <summary>
        /// Stays -1 until SetProfileInfo runs, and the save passes whatever is here, so
        /// SetProfileInfo has to be called before the dialog is shown.
        /// </summary>
        public int SelectedProfileId { get; private set; } = -1;
        /// <summary>
        /// SetProfileInfo replaces this with a new list, which is the same object the slope grid
        /// shows.
        /// </summary>
        public List<SlopeInfo> SlopeInfoList { get; private set; } = new List<SlopeInfo>();
        public List<SoilLayer> SoilLayers { get; private set; } = new List<SoilLayer>();

        public GravityDamInfo(SQLiteDatabaseManager dbManager, int projectId)
        {
            InitializeComponent();
            databaseManager = dbManager;
        }

        /// <summary>
        /// 设置剖面信息，并从数据库读取该剖面的搅拌桩参数、放坡和土层
        /// </summary>
        public void SetProfileInfo(MyTool.ProfileInfo profile)
        {
            SelectedProfileId = profile.ProfileId;
            // Any DrawingType other than "Plan" gives the profile-view title.
            Title = (profile.DrawingType == "Plan" ? "重力式水泥土墙平面大样 - " : "重力式水泥土墙剖面 - ") + profile.ProfileName;
            // Filled before the database reads; for a profile named "A1" this becomes "SIA1".
            SoilBlockNameTextBox.Text = "SI" + profile.ProfileName;
            Try("加载剖面数据失败", () =>
            {
                // Only the first row is used. With no rows, data is null and the boxes keep their
                // XAML values.
                GzzJbzData data = ProfileRows.ToList<GzzJbzData>(databaseManager.GetGzzJbzDataByProfile(profile.ProfileId)).FirstOrDefault();
                if (data != null)
                {
                    // F3 always shows three decimals, so 5.2 becomes "5.200"; the other numbers
                    // use default formatting.
                    GroundElevationTextBox.Text = data.GroundElevation.ToString("F3");
                    FoundationDepthTextBox.Text = data.FoundationDepth.ToString();
                    JBBlockNameTextBox.Text = data.JBBlockName;
                    JBBlockCenterTextTextBox.Text = data.JBBlockCenterText;
                    RowofPileTextBox.Text = data.RowofPile.ToString();
                    JBPileDiameterTextBox.Text = data.JBPileDiameter.ToString();
                    JBPileLengthTextBox.Text = data.JBPileLength.ToString();
                    JBPileSpacingTextBox.Text = data.JBPileSpacing.ToString();
                    PileSpacingValueTextBox.Text = data.PileSpacingValue.ToString();
                    PileTopElevationTextBox.Text = data.PileTopElevation.ToString();
                    // Matches the stored kind against each item's content, while OK later reads
                    // the item's Tag.
                    SelectByContent(SelectedOptionComboBox, data.JbzKind);
                }
                // Runs whether or not a pile row was found, so the grids still load for this
                // profile.
                SlopeGrid.ItemsSource = SlopeInfoList = ProfileRows.ToList<SlopeInfo>(databaseManager.GetSlopeInfoByProfileId(profile.ProfileId));
                SoilGrid.ItemsSource = SoilLayers = ProfileRows.ToList<SoilLayer>(databaseManager.GetSoilLayersByProfileId(profile.ProfileId));
            });
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // The row count has to be a whole number, so "2.5" or an empty box stops here with a
            // warning and moves focus to the box. It is checked before any other field.
            if (!int.TryParse(RowofPileTextBox.Text, out int rowofPile))
            {
                MessageBox.Show("排数输入无效，请输入整数！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                RowofPileTextBox.Focus();
                return;
            }
            // A false result from ReadNumber ends the click before any property is written, so a
            // bad entry leaves the previous results unchanged.
            if (!ReadNumber(JBPileDiameterTextBox, "搅拌桩径", out double jbPileDiameter)) return;
            if (!ReadNumber(JBPileLengthTextBox, "搅拌桩长", out double jbPileLength)) return;
            if (!ReadNumber(JBPileSpacingTextBox, "排间搭接", out double jbPileSpacing)) return;
            if (!ReadNumber(PileSpacingValueTextBox, "搅拌桩间距", out double pileSpacingValue)) return;
            if (!ReadNumber(PileTopElevationTextBox, "桩顶标高", out double pileTopElevation)) return;
            if (!ReadNumber(GroundElevationTextBox, "地面标高", out double groundElevation)) return;
            if (!ReadNumber(FoundationDepthTextBox, "基坑深度", out double foundationDepth)) return;

            // Properties are assigned before the save. If Try returns false, they already hold the
            // new input, but DialogResult stays unset and the window remains open.
            JBBlockName = JBBlockNameTextBox.Text;
            JBBlockCenterText = JBBlockCenterTextTextBox.Text;
            // Null when nothing is selected or when the Tag is not a string.
            SelectedOption = (SelectedOptionComboBox.SelectedItem as ComboBoxItem)?.Tag as string;
            RowofPile = rowofPile;
            JBPileDiameter = jbPileDiameter;
            JBPileLength = jbPileLength;
            JBPileSpacing = jbPileSpacing;
            PileSpacingValue = pileSpacingValue;
            PileTopElevation = pileTopElevation;
            GroundElevation = GroundElevationTextBox.Text;
            FoundationDepth = foundationDepth;
            SoilBlockName = SoilBlockNameTextBox.Text;

            // 保存修改后的基坑深度和地面标高
            if (Try("保存剖面数据失败", () => databaseManager.UpdateProfileElevationInfo(SelectedProfileId, foundationDepth, groundElevation)))
                DialogResult = true;
        }

        /// <summary>
        /// Closes the modal dialog with false. Neither the properties nor the database are touched.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e) => DialogResult = false;
    }
}
