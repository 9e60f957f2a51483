using MyTool.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MyTool.sub_LszInfo
{
    /// <summary>
    /// 钢板桩剖面/平面大样参数编辑窗口
    /// </summary>
    public partial class LszInfo : Window
    {
        private SQLiteDatabaseManager databaseManager;
        private int currentProjectId;

        public string BlockName { get; private set; }
        public string BlockCenterText { get; private set; }
        public string SelectedPileType { get; private set; }
        public double PileLength { get; private set; }
        public double PileHeight { get; private set; }
        public double PileSpacing { get; private set; }
        public double PileTopElevation { get; private set; }
        public string GroundElevation { get; private set; }
        public double FoundationDepth { get; private set; }
        public string SoilBlockName { get; private set; }
        public bool DrawPileGroup { get; private set; }
        public int SelectedProfileId { get; private set; } = -1;
        public List<SlopeInfo> SlopeInfoList { get; private set; } = new List<SlopeInfo>();
        public List<SoilLayer> SoilLayers { get; private set; } = new List<SoilLayer>();

        public LszInfo(SQLiteDatabaseManager dbManager, int projectId)
        {
            InitializeComponent();
            databaseManager = dbManager;
            currentProjectId = projectId;
        }

        /// <summary>
        /// 设置剖面信息，并从数据库读取该剖面的钢板桩参数、放坡和土层
        /// </summary>
        public void SetProfileInfo(ProfileInfo profile)
        {
            SelectedProfileId = profile.ProfileId;
            Title = (profile.DrawingType == "Plan" ? "钢板桩平面大样 - " : "钢板桩剖面 - ") + profile.ProfileName;
            GroundElevationTextBox.Text = profile.GroundElevation.ToString("F3");
            FoundationDepthTextBox.Text = profile.FoundationDepth.ToString();
            SoilBlockNameTextBox.Text = "SI" + profile.ProfileName;
            try
            {
                DataTable dt = databaseManager.GetLszDataByProfile(profile.ProfileId);
                if (dt.Rows.Count > 0)
                {
                    DataRow row = dt.Rows[0];
                    BlockNameTextBox.Text = row["BlockName"].ToString();
                    BlockCenterTextTextBox.Text = row["BlockCenterText"].ToString();
                    PileLengthTextBox.Text = row["PileLength"].ToString();
                    PileHeightTextBox.Text = row["PileHeight"].ToString();
                    PileSpacingTextBox.Text = row["PileSpacing"].ToString();
                    PileTopElevationTextBox.Text = row["PileTopElevation"].ToString();
                    DrawPileGroupCheckBox.IsChecked = row["DrawPileGroup"] != DBNull.Value && Convert.ToInt32(row["DrawPileGroup"]) != 0;
                    string pileType = row["PileType"].ToString();
                    PileTypeComboBox.SelectedItem = PileTypeComboBox.Items.Cast<ComboBoxItem>()
                        .FirstOrDefault(i => (string)i.Content == pileType) ?? PileTypeComboBox.Items[0];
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
            if (!ReadNumber(PileLengthTextBox, "桩长", out double pileLength)
                || !ReadNumber(PileHeightTextBox, "截面高度", out double pileHeight)
                || !ReadNumber(PileSpacingTextBox, "桩间距", out double pileSpacing)
                || !ReadNumber(PileTopElevationTextBox, "桩顶标高", out double pileTopElevation)
                || !ReadNumber(GroundElevationTextBox, "地面标高", out double groundElevation)
                || !ReadNumber(FoundationDepthTextBox, "基坑深度", out double foundationDepth))
                return;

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
            DrawPileGroup = DrawPileGroupCheckBox.IsChecked == true;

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
