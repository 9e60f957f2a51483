/*
 * Shows the licence activation dialog: when loaded it displays the machine fingerprint, pre-fills
 * any stored key and sets the status area and trial button from the current licence status.
 * Activation trims the typed key, saves it and then re-runs CheckLicense. The dialog closes with
 * DialogResult true on success or false when the user picks the trial. Every licence call goes
 * through the static LicenseManager, so the dialog keeps no licence state of its own apart from
 * IsActivated.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace MyTool
{
    public partial class ActivationWindow : Window
    {
        /// <summary>
        /// Becomes true only in DoActivate, after CheckLicense reports Valid for the newly saved
        /// key, and is never reset afterwards.
        /// </summary>
        public bool IsActivated { get; private set; } = false;

        public ActivationWindow()
        {
            InitializeComponent();
            // The status is read in Loaded rather than in the constructor, so each time the window
            // is shown it reflects the licence state at that moment.
            this.Loaded += ActivationWindow_Loaded;
        }

        private void ActivationWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // 显示机器码
            string machineCode = LicenseManager.GetMachineFingerprint();
            FingerprintText.Text = machineCode;

            // 加载已有密钥
            string existingKey = LicenseManager.GetStoredLicenseKey();
            // An empty stored key leaves the key box with its initial content.
            if (!string.IsNullOrEmpty(existingKey))
            {
                KeyBox.Text = existingKey;
            }

            // 检查当前状态
            string statusDetail;
            // The detail text from CheckLicense is shown as-is for Valid, Expired,
            // HardwareMismatch and Invalid. The Trial branch and the default branch build their
            // own text from trialDays instead.
            var status = LicenseManager.CheckLicense(out statusDetail);
            // The remaining trial days are fetched whatever the status is, because several
            // branches decide whether to offer the trial button from this value.
            int trialDays = LicenseManager.GetTrialRemainingDays();
            string licenseType = LicenseManager.GetLicenseType();

            switch (status)
            {
                case LicenseManager.LicenseStatus.Valid:
                    // 已激活
                    TrialBtn.Visibility = Visibility.Collapsed;
                    StatusIcon.Text = "OK";
                    StatusIcon.Foreground = new SolidColorBrush(Color.FromRgb(5, 150, 105));
                    // The licence type is appended in brackets only when it is non-empty, so an
                    // empty type shows just the base label.
                    StatusText.Text = "已授权" + (string.IsNullOrEmpty(licenseType) ? "" : $"（{licenseType}）");
                    StatusDetail.Text = statusDetail;
                    break;

                case LicenseManager.LicenseStatus.Trial:
                    // 试用中
                    TrialBtn.Content = $"继续试用（剩余 {trialDays} 天）";
                    TrialBtn.Visibility = Visibility.Visible;
                    StatusIcon.Text = "?";
                    StatusIcon.Foreground = new SolidColorBrush(Color.FromRgb(245, 158, 11));
                    StatusText.Text = "请输入授权密钥或继续试用";
                    StatusDetail.Text = $"试用期剩余 {trialDays} 天";
                    break;

                case LicenseManager.LicenseStatus.Expired:
                    // An expired licence never offers the trial, even if trialDays is above zero.
                    TrialBtn.Visibility = Visibility.Collapsed;
                    StatusIcon.Text = "!";
                    StatusIcon.Foreground = new SolidColorBrush(Color.FromRgb(239, 68, 68));
                    StatusText.Text = "授权已过期，请重新输入密钥";
                    StatusDetail.Text = statusDetail;
                    break;

                case LicenseManager.LicenseStatus.HardwareMismatch:
                    // The trial is offered only while days remain. For example, 3 shows the button
                    // with "3" in its caption, while 0 collapses it and leaves its caption
                    // untouched.
                    TrialBtn.Visibility = trialDays > 0 ? Visibility.Visible : Visibility.Collapsed;
                    if (trialDays > 0) TrialBtn.Content = $"继续试用（剩余 {trialDays} 天）";
                    StatusIcon.Text = "!";
                    StatusIcon.Foreground = new SolidColorBrush(Color.FromRgb(239, 68, 68));
                    StatusText.Text = "机器码不匹配，密钥已绑定其他电脑";
                    StatusDetail.Text = statusDetail;
                    break;

                case LicenseManager.LicenseStatus.Invalid:
                    TrialBtn.Visibility = trialDays > 0 ? Visibility.Visible : Visibility.Collapsed;
                    if (trialDays > 0) TrialBtn.Content = $"继续试用（剩余 {trialDays} 天）";
                    StatusIcon.Text = "!";
                    StatusIcon.Foreground = new SolidColorBrush(Color.FromRgb(239, 68, 68));
                    StatusText.Text = "密钥无效，请检查后重新输入";
                    StatusDetail.Text = statusDetail;
                    break;

                // Any status not listed above lands here. Its icon and message depend only on
                // whether trial days remain, not on the status detail.
                default:
                    TrialBtn.Visibility = trialDays > 0 ? Visibility.Visible : Visibility.Collapsed;
                    if (trialDays > 0)
                    {
                        TrialBtn.Content = $"继续试用（剩余 {trialDays} 天）";
                        StatusIcon.Text = "?";
                        StatusIcon.Foreground = new SolidColorBrush(Color.FromRgb(245, 158, 11));
                        StatusText.Text = "请输入授权密钥或继续试用";
                        StatusDetail.Text = $"试用期剩余 {trialDays} 天";
                    }
                    else
                    {
                        StatusIcon.Text = "!";
                        StatusIcon.Foreground = new SolidColorBrush(Color.FromRgb(239, 68, 68));
                        StatusText.Text = "试用已过期，请输入授权密钥";
                        StatusDetail.Text = "";
                    }
                    break;
            }
        }

        private void ActivateBtn_Click(object sender, RoutedEventArgs e)
        {
            DoActivate();
        }

        private void KeyBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                DoActivate();
            }
        }

        private void DoActivate()
        {
            // Trimming makes a whitespace-only entry count as empty, so "   " triggers the warning
            // and nothing is saved.
            string key = KeyBox.Text.Trim();
            if (string.IsNullOrEmpty(key))
            {
                MessageBox.Show("请输入授权密钥", "提示",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            ActivateBtn.Content = "验证中...";
            // Disabling the button stops a second click from starting another activation while
            // this one runs.
            ActivateBtn.IsEnabled = false;

            // 强制刷新 UI 以显示"验证中..."
            this.UpdateLayout();
            // CheckLicense runs synchronously on the UI thread, so the WinForms message pump is
            // run once here to paint the "verifying" caption first.
            System.Windows.Forms.Application.DoEvents();

            try
            {
                // CheckLicense takes no key argument, so the key must be stored before it is
                // checked.
                LicenseManager.SaveLicenseKey(key);

                string errMsg;
                var status = LicenseManager.CheckLicense(out errMsg);

                if (status == LicenseManager.LicenseStatus.Valid)
                {
                    IsActivated = true;
                    MessageBox.Show($"激活成功！\n{errMsg}", "成功",
                        MessageBoxButton.OK, MessageBoxImage.Information);
                    // Setting DialogResult to true reports success to the code that called
                    // ShowDialog.
                    this.DialogResult = true;
                    this.Close();
                }
                else
                {
                    MessageBox.Show($"激活失败：\n{errMsg}", "失败",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    // On failure the button is restored so the user can correct the key and try
                    // again. The catch block does the same.
                    ActivateBtn.Content = "激活";
                    ActivateBtn.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"激活异常：\n{ex.Message}", "错误",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                ActivateBtn.Content = "激活";
                ActivateBtn.IsEnabled = true;
            }
        }

        private void TrialBtn_Click(object sender, RoutedEventArgs e)
        {
            // Callers that need to tell a trial choice apart from other closes can also read
            // IsActivated, which stays false on this path.
            this.DialogResult = false; // false = 用户选择试用
            this.Close();
        }

        private void CopyBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clipboard errors are swallowed silently, so no confirmation appears when copying
                // fails.
                System.Windows.Clipboard.SetText(FingerprintText.Text);
                MessageBox.Show("机器码已复制到剪贴板", "提示",
                    MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch { }
        }
    }
}
