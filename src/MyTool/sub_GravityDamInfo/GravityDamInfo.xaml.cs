using MyTool.sub_GzzJbzInfo;
using MyTool.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MyTool.sub_GravityDamInfo
{
    /// <summary>
    /// 重力式水泥土墙剖面/平面大样参数编辑窗口
    /// </summary>
    public partial class GravityDamInfo : Window
    {
        private SQLiteDatabaseManager databaseManager;
        private int currentProjectId;

        public string JBBlockName { get; private set; }
        public string JBBlockCenterText { get; private set; }
        public string SelectedOption { get; private set; }
        public int RowofPile { get; private set; }
        public double JBPileDiameter { get; private set; }
        public double JBPileLength { get; private set; }
        public double JBPileSpacing { get; private set; }
        public double PileSpacingValue { get; private set; }
        public double PileTopElevation { get; private set; }
        public string GroundElevation { get; private set; }
        public double FoundationDepth { get; private set; }
        public string SoilBlockName { get; private set; }
        public int SelectedProfileId { get; private set; } = -1;
        public List<SlopeInfo> SlopeInfoList { get; private set; } = new List<SlopeInfo>();
        public List<SoilLayer> SoilLayers { get; private set; } = new List<SoilLayer>();

        public GravityDamInfo(SQLiteDatabaseManager dbManager, int projectId)
        {
            InitializeComponent();
            databaseManager = dbManager;
            currentProjectId = projectId;
        }

        /// <summary>
        /// 设置剖面信息，并从数据库读取该剖面的搅拌桩参数、放坡和土层
        /// </summary>
        public void SetProfileInfo(MyTool.ProfileInfo profile)
        {
            SelectedProfileId = profile.ProfileId;
            Title = (profile.DrawingType == "Plan" ? "重力式水泥土墙平面大样 - " : "重力式水泥土墙剖面 - ") + profile.ProfileName;
            GroundElevationTextBox.Text = profile.GroundElevation.ToString("F3");
            FoundationDepthTextBox.Text = profile.FoundationDepth.ToString();
            SoilBlockNameTextBox.Text = "SI" + profile.ProfileName;
            try
            {
                GzzJbzData data = ProfileRows.ToList<GzzJbzData>(databaseManager.GetGzzJbzDataByProfile(profile.ProfileId)).FirstOrDefault();
                if (data != null)
                {
                    JBBlockNameTextBox.Text = data.JBBlockName;
                    JBBlockCenterTextTextBox.Text = data.JBBlockCenterText;
                    RowofPileTextBox.Text = data.RowofPile.ToString();
                    JBPileDiameterTextBox.Text = data.JBPileDiameter.ToString();
                    JBPileLengthTextBox.Text = data.JBPileLength.ToString();
                    JBPileSpacingTextBox.Text = data.JBPileSpacing.ToString();
                    PileSpacingValueTextBox.Text = data.PileSpacingValue.ToString();
                    PileTopElevationTextBox.Text = data.PileTopElevation.ToString();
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
            if (!int.TryParse(RowofPileTextBox.Text, out int rowofPile))
            {
                MessageBox.Show("排数输入无效，请输入整数！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                RowofPileTextBox.Focus();
                return;
            }
            if (!ReadNumber(JBPileDiameterTextBox, "搅拌桩径", out double jbPileDiameter)
                || !ReadNumber(JBPileLengthTextBox, "搅拌桩长", out double jbPileLength)
                || !ReadNumber(JBPileSpacingTextBox, "排间搭接", out double jbPileSpacing)
                || !ReadNumber(PileSpacingValueTextBox, "搅拌桩间距", out double pileSpacingValue)
                || !ReadNumber(PileTopElevationTextBox, "桩顶标高", out double pileTopElevation)
                || !ReadNumber(GroundElevationTextBox, "地面标高", out double groundElevation)
                || !ReadNumber(FoundationDepthTextBox, "基坑深度", out double foundationDepth))
                return;

            JBBlockName = JBBlockNameTextBox.Text;
            JBBlockCenterText = JBBlockCenterTextTextBox.Text;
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
