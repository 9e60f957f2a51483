/*
 * Collects formatted text into one WPF Paragraph through chained calls, then places it in a
 * RichTextBox. Each Append method adds one or more Run inlines to that same paragraph and returns
 * the builder, so calls can be chained in display order. EnableControls and DisableControls only
 * toggle IsEnabled on other controls and leave the text alone. Nothing reaches the RichTextBox
 * until Build, which clears it, adds the paragraph as a block and enables the box.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;  // 需要引用这个命名空间才能使用 Run

namespace MyTool.Utils
{
    public class RichTextBoxBuilder
    {
        private readonly RichTextBox _richTextBox;
        /// <summary>
        /// Created once per builder and never replaced, so every Append call adds to it and its
        /// content keeps growing across repeated Build calls.
        /// </summary>
        private readonly Paragraph _currentParagraph;

        public RichTextBoxBuilder(RichTextBox richTextBox)
        {
            // A null box is rejected here, at construction, rather than later at Build, where the
            // document is first touched.
            _richTextBox = richTextBox ?? throw new ArgumentNullException(nameof(richTextBox));
            _currentParagraph = new Paragraph();
        }

        /// <summary>
        /// 添加普通文本
        /// </summary>
        public RichTextBoxBuilder AppendText(string text, RichTextBoxStyle style = null)
        {
            // The run comes from RichTextBoxHelper; when no style is passed, null is handed on to
            // it.
            var run = RichTextBoxHelper.CreateRun(text, style);
            _currentParagraph.Inlines.Add(run);
            return this;
        }

        /// <summary>
        /// 添加粗体文本
        /// </summary>
        public RichTextBoxBuilder AppendBoldText(string text)
        {
            var run = RichTextBoxHelper.CreateBoldRun(text);
            _currentParagraph.Inlines.Add(run);
            return this;
        }

        /// <summary>
        /// 添加带颜色的文本
        /// </summary>
        public RichTextBoxBuilder AppendColoredText(string text, Color color)
        {
            var run = RichTextBoxHelper.CreateColoredRun(text, color);
            _currentParagraph.Inlines.Add(run);
            return this;
        }

        /// <summary>
        /// 添加换行
        /// </summary>
        public RichTextBoxBuilder AppendLine(string text = "")
        {
            // The newline is part of the run text rather than a separate line-break element, so
            // AppendLine() with the default adds only a newline, and AppendLine("a") adds "a"
            // followed by a newline.
            _currentParagraph.Inlines.Add(new Run(text + "\n"));
            return this;
        }

        /// <summary>
        /// 添加分隔线
        /// </summary>
        public RichTextBoxBuilder AppendSeparator(string separator = "---")
        {
            // The separator gets a newline on both sides, so it starts on a fresh line even when
            // the previous text did not end with one.
            _currentParagraph.Inlines.Add(new Run("\n" + separator + "\n"));
            return this;
        }

        /// <summary>
        /// 添加属性行（key: value）
        /// </summary>
        public RichTextBoxBuilder AppendKeyValue(string key, string value)
        {
            // Key and value are joined by a full-width colon, so Depth and 5 give Depth：5 followed
            // by a newline.
            _currentParagraph.Inlines.Add(new Run($"{key}：{value}\n"));
            return this;
        }

        /// <summary>
        /// 添加属性行（带单位）
        /// </summary>
        public RichTextBoxBuilder AppendKeyValue(string key, string value, string unit)
        {
            // A space separates the value from the unit, so Depth, 5 and m give Depth：5 m.
            _currentParagraph.Inlines.Add(new Run($"{key}：{value} {unit}\n"));
            return this;
        }

        /// <summary>
        /// 添加剖面信息
        /// </summary>
        public RichTextBoxBuilder AppendProfileHeader(string profileName, string wallType,
            double foundationDepth, double groundElevation)
        {
            _currentParagraph.Inlines.Add(new Run($"剖面名称：{profileName}\n"));
            _currentParagraph.Inlines.Add(new Run($"围护类型：{wallType}\n"));
            // F2 keeps two decimals, so a depth of 8.5 is shown as 8.50 m.
            _currentParagraph.Inlines.Add(new Run($"基坑深度：{foundationDepth:F2} m\n"));
            _currentParagraph.Inlines.Add(new Run($"地面标高：{groundElevation:F2} m\n"));
            return this;
        }

        /// <summary>
        /// 添加长度参数（自动根据设置的单位转换并显示）
        /// 参数输入假设为米制，输出根据传入的单位转换
        /// </summary>
        /// <param name="paramName">参数名称</param>
        /// <param name="valueInMeters">参数值（米）</param>
        /// <param name="displayUnit">要显示的单位（默认公制）</param>
        /// <returns>Builder实例</returns>
        public RichTextBoxBuilder AppendLengthParameter(string paramName, double valueInMeters, LengthUnit displayUnit = LengthUnit.Meter)
        {
            // The conversion and the unit text come from UnitStandard.FormatLength; this method
            // only fixes two decimals and adds the labelled line.
            string valueWithUnit = UnitStandard.FormatLength(valueInMeters, displayUnit, 2);
            _currentParagraph.Inlines.Add(new Run($"{paramName}：{valueWithUnit}\n"));
            return this;
        }

        /// <summary>
        /// 添加参数（自定义单位和小数位）
        /// </summary>
        public RichTextBoxBuilder AppendParameter(string paramName, double value, string unit, int decimals = 2)
        {
            // The format string is built from decimals, so 3.14159 becomes 3.14 with the default
            // of 2 and 3 with 0; digits follow the current culture.
            string formattedValue = value.ToString($"F{decimals}");
            _currentParagraph.Inlines.Add(new Run($"{paramName}：{formattedValue} {unit}\n"));
            return this;
        }

        /// <summary>
        /// 添加参数列表（字典）
        /// </summary>
        public RichTextBoxBuilder AppendParameters(Dictionary<string, string> parameters)
        {
            // A null dictionary adds nothing and still returns the builder, so the chain
            // continues.
            if (parameters != null)
            {
                foreach (var param in parameters)
                {
                    _currentParagraph.Inlines.Add(new Run($"{param.Key}：{param.Value}\n"));
                }
            }
            return this;
        }

        /// <summary>
        /// 设置控件启用状态
        /// </summary>
        public RichTextBoxBuilder EnableControls(params Control[] controls)
        {
            foreach (var control in controls)
            {
                // Null entries are skipped, so callers can pass controls that may not exist.
                if (control != null)
                    control.IsEnabled = true;
            }
            return this;
        }

        /// <summary>
        /// 设置控件禁用状态
        /// </summary>
        public RichTextBoxBuilder DisableControls(params Control[] controls)
        {
            foreach (var control in controls)
            {
                if (control != null)
                    control.IsEnabled = false;
            }
            return this;
        }

        /// <summary>
        /// 完成构建并附加到 RichTextBox
        /// </summary>
        public void Build()
        {
            // Clearing first means Build replaces whatever the box showed instead of appending
            // below it.
            RichTextBoxHelper.Clear(_richTextBox);
            _richTextBox.Document.Blocks.Add(_currentParagraph);
            _richTextBox.IsEnabled = true;
        }

        /// <summary>
        /// 构建并启用 RichTextBox
        /// </summary>
        public void BuildAndShowSuccess()
        {
            Build();
            _richTextBox.IsEnabled = true;
        }
    }
}
