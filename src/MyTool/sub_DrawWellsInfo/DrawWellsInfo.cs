/*
 * Dialog window that collects well-drawing settings: an area per block, a pattern code, a text
 * label, a colour code and a line-type scale. The constructor fills the controls with defaults.
 * The public properties read the controls on every access and fall back to those same defaults
 * when the text does not parse or no tagged item is selected. OK checks the values against ranges
 * and closes with DialogResult true only if every check passes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MyTool.sub_DrawWellsInfo
{
    /// <summary>
    /// 绘制钻孔信息窗口
    /// </summary>
    public partial class DrawWellsInfo : Window
    {
        public DrawWellsInfo()
        {
            InitializeComponent();
            // Must run after InitializeComponent, because it writes to the named controls that
            // call creates.
            SetDefaultValues();
        }

        /// <summary>
        /// 设置默认值
        /// </summary>
        private void SetDefaultValues()
        {
            // 设置默认值
            this.AreaPerBlockTextBox.Text = "200";
            // Index 0 selects the first item; Pattern later returns that item's Tag, not its
            // displayed text.
            this.PatternComboBox.SelectedIndex = 0;
            this.TextLabelTextBox.Text = "井";
            this.ColorComboBox.SelectedIndex = 0;
            this.LineTypeScaleTextBox.Text = "0.1";
        }

        /// <summary>
        /// 占地面积
        /// </summary>
        public double AreaPerBlockSquareMeters
        {
            get
            {
                double value;
                // Empty text, a null control or text like "1.2.3" all fall back to 200, so a blank
                // box still passes the range check in OKButton_Click.
                if (double.TryParse(this.AreaPerBlockTextBox?.Text, out value))
                {
                    return value;
                }
                return 200.0; // 默认值
            }
        }

        /// <summary>
        /// 钻孔表达方式
        /// </summary>
        public string Pattern
        {
            get
            {
                // Returns "S" when nothing is selected, the selection is not a ComboBoxItem, or
                // its Tag is null.
                if (PatternComboBox.SelectedItem is ComboBoxItem item && item.Tag != null)
                {
                    return item.Tag.ToString();
                }
                return "S"; // 默认值
            }
        }

        /// <summary>
        /// 文字标签
        /// </summary>
        public string TextLabel
        {
            // The default is used only when the control is null; an empty box yields "", which
            // OKButton_Click then rejects.
            get { return this.TextLabelTextBox?.Text ?? "井"; }
        }

        /// <summary>
        /// 颜色代码
        /// </summary>
        public string ColorCode
        {
            get
            {
                if (ColorComboBox.SelectedItem is ComboBoxItem item && item.Tag != null)
                {
                    return item.Tag.ToString();
                }
                return "R"; // 默认值
            }
        }

        /// <summary>
        /// 线型比例
        /// </summary>
        public double LineTypeScale
        {
            get
            {
                double value;
                if (double.TryParse(this.LineTypeScaleTextBox?.Text, out value))
                {
                    return value;
                }
                return 0.1; // 默认值
            }
        }

        /// <summary>
        /// 数字输入验证
        /// </summary>
        private void NumericOnlyTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (string.IsNullOrEmpty(e.Text)) return;

            string text = e.Text;
            // Blocks the whole input if any character is neither a digit nor a dot, so a minus
            // sign can't be typed; repeated dots still pass and later parse-fail to the default.
            foreach (char c in text)
            {
                if (!char.IsDigit(c) && c != '.')
                {
                    e.Handled = true;
                    break;
                }
            }
        }

        /// <summary>
        /// 确定按钮点击事件
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // 验证输入值
            if (AreaPerBlockSquareMeters < 200 || AreaPerBlockSquareMeters > 1000)
            {
                // Bounds are inclusive: 200 and 1000 pass, 199.9 fails; the property reparses the
                // text on each read.
                MessageBox.Show("占地面积必须在200到1000平方米之间！", "输入错误", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (string.IsNullOrWhiteSpace(TextLabel))
            {
                MessageBox.Show("请输入文字标签！", "输入错误", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Inclusive bounds; a blank box parses to the 0.1 default and passes.
            if (LineTypeScale < 0.01 || LineTypeScale > 10.0)
            {
                MessageBox.Show("线型比例必须在0.01到10.0之间！", "输入错误", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Reached only after all three checks pass; the caller then reads the properties for
            // the accepted values.
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// 取消按钮点击事件
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // False signals cancellation, so the caller should not use the entered values.
            this.DialogResult = false;
            this.Close();
        }

    }
}
