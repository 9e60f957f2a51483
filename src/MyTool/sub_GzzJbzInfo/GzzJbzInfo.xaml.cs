using MyTool.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MyTool.sub_GzzJbzInfo
{
    /// <summary>
    /// 灌注桩（含搅拌桩）剖面/平面大样参数编辑窗口
    /// </summary>
    public partial class GzzJbzInfo : Window
    {
        private SQLiteDatabaseManager databaseManager;
        private int currentProjectId;

        public string BlockName { get; private set; }
        public string BlockCenterText { get; private set; }
        public double PileDiameter { get; private set; }
        public double PileLengthValue { get; private set; }
        public double PileSpacing { get; private set; }
        public double PileTopElevation { get; private set; }
        public string GroundElevation { get; private set; }
        public double FoundationDepth { get; private set; }
        public string JBBlockName { get; private set; }
        public string JBBlockCenterText { get; private set; }
        public string SelectedOption { get; private set; }
        public double JBPileDiameter { get; private set; }
        public double JBPileLengthValue { get; private set; }
        public double PileSpacingValue { get; private set; }
        public double PilePileGap { get; private set; }
        public string SoilBlockName { get; private set; }
        public int SelectedProfileId { get; private set; } = -1;
        public List<SlopeInfo> SlopeInfoList { get; private set; } = new List<SlopeInfo>();
        public List<SoilLayer> SoilLayers { get; private set; } = new List<SoilLayer>();

        public GzzJbzInfo(SQLiteDatabaseManager dbManager, int projectId)
        {
            InitializeComponent();
            databaseManager = dbManager;
            currentProjectId = projectId;
        }

        /// <summary>
        /// 设置剖面信息，并从数据库读取该剖面的桩参数、放坡和土层
        /// </summary>
        public void SetProfileInfo(ProfileInfo profile)
        {
            SelectedProfileId = profile.ProfileId;
            Title = (profile.DrawingType == "Plan" ? "灌注桩平面大样 - " : "灌注桩剖面 - ") + profile.ProfileName;
            GroundElevationTextBox.Text = profile.GroundElevation.ToString("F3");
            FoundationDepthTextBox.Text = profile.FoundationDepth.ToString();
            SoilBlockNameTextBox.Text = "SI" + profile.ProfileName;
            try
            {
                GzzJbzData data = ProfileRows.ToList<GzzJbzData>(databaseManager.GetGzzJbzDataByProfile(profile.ProfileId)).FirstOrDefault();
                if (data != null)
                {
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
                    SelectedOptionComboBox.SelectedItem = SelectedOptionComboBox.Items.Cast<ComboBoxItem>()
                        .FirstOrDefault(i => (string)i.Content == data.JbzKind) ?? SelectedOptionComboBox.Items[0];
                }
                SlopeInfoList = ProfileRows.ToList<SlopeInfo>(databaseManager.GetSlopeInfoByProfileId(profile.ProfileId));
                SoilLayers = ProfileRows.ToList<SoilLayer>(databaseManager.GetSoilLayersByProfileId(profile.ProfileId));
                SlopeGrid.ItemsSource = SlopeInfoList;
                SoilGrid.ItemsSource = SoilLayers;
            }
            catch (Exception ex)
            {
                MessageBox.Show("加载剖面数据失败: " + ex.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private bool ReadNumber(TextBox box, string label, out double value)
        {
            if (double.TryParse(box.Text, out value))
                return true;
            MessageBox.Show(label + "输入无效，请输入数字！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            box.Focus();
            return false;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            if (!ReadNumber(PileDiameterTextBox, "桩径", out double pileDiameter)
                || !ReadNumber(PileLengthTextBox, "桩长", out double pileLength)
                || !ReadNumber(PileSpacingTextBox, "桩间距", out double pileSpacing)
                || !ReadNumber(PileTopElevationTextBox, "桩顶标高", out double pileTopElevation)
                || !ReadNumber(GroundElevationTextBox, "地面标高", out double groundElevation)
                || !ReadNumber(FoundationDepthTextBox, "基坑深度", out double foundationDepth)
                || !ReadNumber(JBPileDiameterTextBox, "搅拌桩径", out double jbPileDiameter)
                || !ReadNumber(JBPileLengthTextBox, "搅拌桩长", out double jbPileLength)
                || !ReadNumber(PileSpacingValueTextBox, "搅拌桩间距", out double pileSpacingValue)
                || !ReadNumber(PilePileGapTextBox, "搅拌桩与灌注桩净距", out double pilePileGap))
                return;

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
            SelectedOption = (SelectedOptionComboBox.SelectedItem as ComboBoxItem)?.Tag as string;
            JBPileDiameter = jbPileDiameter;
            JBPileLengthValue = jbPileLength;
            PileSpacingValue = pileSpacingValue;
            PilePileGap = pilePileGap;
            SoilBlockName = SoilBlockNameTextBox.Text;

            try
            {
                // 保存修改后的基坑深度和地面标高
                databaseManager.UpdateProfileElevationInfo(SelectedProfileId, foundationDepth, groundElevation);
            }
            catch (Exception ex)
            {
                MessageBox.Show("保存剖面数据失败: " + ex.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
