/*
 * Styles and fills a WPF RichTextBox for status messages, parameter lists, tables and images, and
 * wires standard clipboard commands to it. The Show methods replace the whole document through
 * SetContent, which is Clear followed by one paragraph. Message styles come from one static
 * per-level dictionary that every box in the process shares, and SetDefaultStyle changes it for
 * all later calls. ShowLoading disables the box; every other Show method enables it again, so a
 * loading display must be followed by one of them. The Append and Create methods add to existing
 * content without clearing it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace MyTool.Utils
{
    /// <summary>
    /// RichTextBox样式配置类
    /// </summary>
    public class RichTextBoxStyle
    {
        /// <summary>
        /// Defaults for anything an initializer leaves unset; e.g. the Loading entry sets four
        /// properties and still gets this font family and the white background.
        /// </summary>
        public FontFamily FontFamily { get; set; } = new FontFamily("Microsoft YaHei");
        public double FontSize { get; set; } = 12;
        public FontWeight FontWeight { get; set; } = FontWeights.Normal;
        public FontStyle FontStyle { get; set; } = FontStyles.Normal;
        public Brush Foreground { get; set; } = Brushes.Black;
        public Brush Background { get; set; } = Brushes.White;
    }

    /// <summary>
    /// RichTextBox操作工具类
    /// </summary>
    public static class RichTextBoxHelper
    {
        /// <summary>
        /// 默认样式配置
        /// </summary>
        private static readonly Dictionary<MessageLevel, RichTextBoxStyle> _defaultStyles = new Dictionary<MessageLevel, RichTextBoxStyle>
        {
            {
                MessageLevel.Info,
                new RichTextBoxStyle
                {
                    Foreground = Brushes.Black,
                    FontSize = 12,
                    FontWeight = FontWeights.Normal
                }
            },
            {
                MessageLevel.Success,
                new RichTextBoxStyle
                {
                    Foreground = new SolidColorBrush(Color.FromRgb(0, 128, 0)), // Green
                    FontSize = 12,
                    FontWeight = FontWeights.Bold
                }
            },
            {
                MessageLevel.Warning,
                new RichTextBoxStyle
                {
                    Foreground = new SolidColorBrush(Color.FromRgb(255, 140, 0)), // DarkOrange
                    FontSize = 12,
                    FontWeight = FontWeights.Bold
                }
            },
            {
                MessageLevel.Error,
                new RichTextBoxStyle
                {
                    Foreground = Brushes.Red,
                    FontSize = 12,
                    FontWeight = FontWeights.Bold
                }
            },
            {
                MessageLevel.Loading,
                new RichTextBoxStyle
                {
                    Foreground = Brushes.Gray,
                    FontSize = 12,
                    FontWeight = FontWeights.Normal,
                    FontStyle = FontStyles.Italic
                }
            }
        };

        /// <summary>
        /// 清空内容
        /// </summary>
        /// <param name="richTextBox">RichTextBox控件</param>
        public static void Clear(RichTextBox richTextBox)
        {
            // Calls on a null control are ignored here and in every public method below.
            if (richTextBox == null)
                return;

            // Removes every block type: text paragraphs, tables and image containers.
            richTextBox.Document.Blocks.Clear();
        }

        /// <summary>
        /// 全选内容
        /// </summary>
        /// <param name="richTextBox">RichTextBox控件</param>
        public static void SelectAll(RichTextBox richTextBox)
        {
            if (richTextBox == null)
                return;

            richTextBox.SelectAll();
        }

        /// <summary>
        /// 复制全部内容
        /// </summary>
        /// <param name="richTextBox">RichTextBox控件</param>
        public static void Copy(RichTextBox richTextBox)
        {
            if (richTextBox == null)
                return;

            // Selects everything first, so the whole document is copied whatever the user had
            // selected; the full selection remains afterwards.
            richTextBox.SelectAll();
            richTextBox.Copy();
        }

        /// <summary>
        /// 剪切全部内容
        /// </summary>
        /// <param name="richTextBox">RichTextBox控件</param>
        public static void Cut(RichTextBox richTextBox)
        {
            if (richTextBox == null)
                return;

            // Likewise cuts the entire document to the clipboard, not just the current selection.
            richTextBox.SelectAll();
            richTextBox.Cut();
        }

        /// <summary>
        /// 粘贴内容
        /// </summary>
        /// <param name="richTextBox">RichTextBox控件</param>
        public static void Paste(RichTextBox richTextBox)
        {
            if (richTextBox == null)
                return;

            // Unlike Copy and Cut, the current selection is left as is, so pasted content replaces
            // whatever is selected at that moment.
            richTextBox.Paste();
        }

        /// <summary>
        /// 追加文本（带样式）
        /// </summary>
        /// <param name="richTextBox">RichTextBox控件</param>
        /// <param name="text">文本内容</param>
        /// <param name="style">样式配置</param>
        public static void AppendText(RichTextBox richTextBox, string text, RichTextBoxStyle style = null)
        {
            // Empty or null text adds nothing, so SetContent with empty text leaves an empty box.
            if (richTextBox == null || string.IsNullOrEmpty(text))
                return;

            // Each call adds its own paragraph, so successive appends appear as separate
            // paragraphs rather than continuing the last line.
            var paragraph = CreateParagraph(text, style);
            richTextBox.Document.Blocks.Add(paragraph);
        }

        /// <summary>
        /// 追加段落
        /// </summary>
        /// <param name="richTextBox">RichTextBox控件</param>
        /// <param name="paragraph">段落内容</param>
        public static void AppendParagraph(RichTextBox richTextBox, Paragraph paragraph)
        {
            if (richTextBox == null || paragraph == null)
                return;

            richTextBox.Document.Blocks.Add(paragraph);
        }

        /// <summary>
        /// 设置内容（替换所有内容）
        /// </summary>
        /// <param name="richTextBox">RichTextBox控件</param>
        /// <param name="text">文本内容</param>
        /// <param name="style">样式配置</param>
        public static void SetContent(RichTextBox richTextBox, string text, RichTextBoxStyle style = null)
        {
            if (richTextBox == null)
                return;

            // Clearing comes first even when text is empty, so the old content is always removed.
            Clear(richTextBox);
            AppendText(richTextBox, text, style);
        }

        /// <summary>
        /// 设置段落内容
        /// </summary>
        /// <param name="richTextBox">RichTextBox控件</param>
        /// <param name="paragraph">段落内容</param>
        public static void SetContent(RichTextBox richTextBox, Paragraph paragraph)
        {
            if (richTextBox == null)
                return;

            // A null paragraph still clears the box, because AppendParagraph then adds nothing.
            Clear(richTextBox);
            AppendParagraph(richTextBox, paragraph);
        }

        /// <summary>
        /// 显示加载状态
        /// </summary>
        /// <param name="richTextBox">RichTextBox控件</param>
        /// <param name="message">加载消息</param>
        public static void ShowLoading(RichTextBox richTextBox, string message = "正在加载数据，请稍候...")
        {
            if (richTextBox == null)
                return;

            // Looks up the shared Loading style, gray italic unless SetDefaultStyle replaced it.
            // If it was replaced with null, the text is shown unstyled.
            SetContent(richTextBox, message, _defaultStyles[MessageLevel.Loading]);
            // The box stays disabled until another Show method sets IsEnabled back to true.
            richTextBox.IsEnabled = false;
        }

        /// <summary>
        /// 显示空状态
        /// </summary>
        /// <param name="richTextBox">RichTextBox控件</param>
        /// <param name="message">空状态消息</param>
        public static void ShowEmpty(RichTextBox richTextBox, string message = "暂无数据")
        {
            if (richTextBox == null)
                return;

            // Uses the Info style, the same one GetMessageStyle falls back to.
            SetContent(richTextBox, message, _defaultStyles[MessageLevel.Info]);
            richTextBox.IsEnabled = true;
        }

        /// <summary>
        /// 显示成功消息
        /// </summary>
        /// <param name="richTextBox">RichTextBox控件</param>
        /// <param name="message">成功消息</param>
        public static void ShowSuccess(RichTextBox richTextBox, string message)
        {
            if (richTextBox == null)
                return;

            // Green bold by default.
            SetContent(richTextBox, message, _defaultStyles[MessageLevel.Success]);
            richTextBox.IsEnabled = true;
        }

        /// <summary>
        /// 显示警告消息
        /// </summary>
        /// <param name="richTextBox">RichTextBox控件</param>
        /// <param name="message">警告消息</param>
        public static void ShowWarning(RichTextBox richTextBox, string message)
        {
            if (richTextBox == null)
                return;

            // Dark orange bold by default.
            SetContent(richTextBox, message, _defaultStyles[MessageLevel.Warning]);
            richTextBox.IsEnabled = true;
        }

        /// <summary>
        /// 显示错误消息
        /// </summary>
        /// <param name="richTextBox">RichTextBox控件</param>
        /// <param name="message">错误消息</param>
        public static void ShowError(RichTextBox richTextBox, string message)
        {
            if (richTextBox == null)
                return;

            // Red bold by default.
            SetContent(richTextBox, message, _defaultStyles[MessageLevel.Error]);
            richTextBox.IsEnabled = true;
        }

        /// <summary>
        /// 显示详细信息（格式化显示）
        /// </summary>
        /// <param name="richTextBox">RichTextBox控件</param>
        /// <param name="parameters">参数字典</param>
        /// <param name="title">标题</param>
        public static void ShowDetailInfo(RichTextBox richTextBox, Dictionary<string, string> parameters, string title = null)
        {
            if (richTextBox == null)
                return;

            // All content goes into one paragraph, with line breaks made by "\n" inside runs
            // rather than by separate paragraphs.
            var paragraph = new Paragraph();

            // 添加标题
            if (!string.IsNullOrEmpty(title))
            {
                // The title is 14 pt bold; the extra "\n" run below leaves a blank line before the
                // parameters. Parameter runs inherit the box's own formatting.
                var titleRun = new Run(title + "\n")
                {
                    FontWeight = FontWeights.Bold,
                    FontSize = 14
                };
                paragraph.Inlines.Add(titleRun);
                paragraph.Inlines.Add(new Run("\n"));
            }

            // 添加参数
            if (parameters != null && parameters.Count > 0)
            {
                // One "key：value" line per entry, in the dictionary's enumeration order; the
                // trailing "\n" leaves an empty last line.
                foreach (var param in parameters)
                {
                    paragraph.Inlines.Add(new Run($"{param.Key}：{param.Value}\n"));
                }
            }

            // Even with no title and no parameters, an empty paragraph replaces the previous
            // content.
            SetContent(richTextBox, paragraph);
            richTextBox.IsEnabled = true;
        }

        /// <summary>
        /// 显示剖面信息（格式化显示）
        /// </summary>
        /// <param name="richTextBox">RichTextBox控件</param>
        /// <param name="profileName">剖面名称</param>
        /// <param name="wallType">围护类型</param>
        /// <param name="foundationDepth">基坑深度</param>
        /// <param name="groundElevation">地面标高</param>
        /// <param name="detailParams">详细参数</param>
        public static void ShowProfileInfo(
            RichTextBox richTextBox,
            string profileName,
            string wallType,
            double foundationDepth,
            double groundElevation,
            Dictionary<string, string> detailParams = null)
        {
            if (richTextBox == null)
                return;

            // Depth and elevation print with two decimals and a fixed " m", so callers pass
            // metres; e.g. 12.5 shows as "12.50 m".
            var paragraph = new Paragraph();

            // 基本信息
            paragraph.Inlines.Add(new Run($"剖面名称：{profileName}\n"));
            paragraph.Inlines.Add(new Run($"围护类型：{wallType}\n"));
            paragraph.Inlines.Add(new Run($"基坑深度：{foundationDepth:F2} m\n"));
            paragraph.Inlines.Add(new Run($"地面标高：{groundElevation:F2} m\n"));

            // 详细参数
            if (detailParams != null && detailParams.Count > 0)
            {
                // The separator line appears only when there is at least one detail parameter.
                paragraph.Inlines.Add(new Run("\n--- 详细参数 ---\n"));
                foreach (var param in detailParams)
                {
                    paragraph.Inlines.Add(new Run($"{param.Key}：{param.Value}\n"));
                }
            }

            SetContent(richTextBox, paragraph);
            richTextBox.IsEnabled = true;
        }

        /// <summary>
        /// 创建段落（带样式）
        /// </summary>
        /// <param name="text">文本内容</param>
        /// <param name="style">样式配置</param>
        /// <returns>段落对象</returns>
        public static Paragraph CreateParagraph(string text, RichTextBoxStyle style = null)
        {
            var paragraph = new Paragraph();
            var run = new Run(text);

            // Without a style the run keeps the document's inherited formatting.
            if (style != null)
            {
                ApplyStyle(run, style);
            }

            paragraph.Inlines.Add(run);
            return paragraph;
        }

        /// <summary>
        /// 创建运行块（带样式）
        /// </summary>
        /// <param name="text">文本内容</param>
        /// <param name="style">样式配置</param>
        /// <returns>运行块对象</returns>
        public static Run CreateRun(string text, RichTextBoxStyle style = null)
        {
            var run = new Run(text);

            if (style != null)
            {
                // Same styling rule as CreateParagraph, but the run is returned bare so callers
                // can put several into one paragraph.
                ApplyStyle(run, style);
            }

            return run;
        }

        /// <summary>
        /// 创建粗体运行块
        /// </summary>
        /// <param name="text">文本内容</param>
        /// <returns>运行块对象</returns>
        public static Run CreateBoldRun(string text)
        {
            // Only the weight is set; font, size and colour come from the containing paragraph.
            return new Run(text)
            {
                FontWeight = FontWeights.Bold
            };
        }

        /// <summary>
        /// 创建带颜色的运行块
        /// </summary>
        /// <param name="text">文本内容</param>
        /// <param name="color">颜色</param>
        /// <returns>运行块对象</returns>
        public static Run CreateColoredRun(string text, Color color)
        {
            // Builds a new brush on every call.
            return new Run(text)
            {
                Foreground = new SolidColorBrush(color)
            };
        }

        /// <summary>
        /// 插入表格
        /// </summary>
        /// <param name="richTextBox">RichTextBox控件</param>
        /// <param name="headers">表头</param>
        /// <param name="rows">数据行</param>
        public static void AppendTable(RichTextBox richTextBox, string[] headers, List<string[]> rows)
        {
            if (richTextBox == null || headers == null || rows == null)
                return;

            var table = new Table();
            table.Columns.Clear();

            // 创建列
            foreach (var header in headers)
            {
                // One column per header, so the header count fixes the table width.
                table.Columns.Add(new TableColumn());
            }

            // 添加表头行
            var headerRowGroup = new TableRowGroup();
            var headerRow = new TableRow();

            foreach (var header in headers)
            {
                // Bold is set on the cell's paragraph, which makes header text bold while data
                // cells stay normal.
                var cell = new TableCell(new Paragraph(new Run(header))
                {
                    FontWeight = FontWeights.Bold
                });
                headerRow.Cells.Add(cell);
            }
            headerRowGroup.Rows.Add(headerRow);

            // 添加数据行
            foreach (var row in rows)
            {
                var tableRow = new TableRow();
                // Cells are cut to the header count: with 3 headers a 5-value row gives 3 cells
                // and a 2-value row gives 2, leaving the last column empty.
                for (int i = 0; i < Math.Min(headers.Length, row.Length); i++)
                {
                    var cell = new TableCell(new Paragraph(new Run(row[i])));
                    tableRow.Cells.Add(cell);
                }
                // Data rows go into the same row group as the header row, so the table holds a
                // single group.
                headerRowGroup.Rows.Add(tableRow);
            }

            table.RowGroups.Add(headerRowGroup);
            // Appended after existing content; an empty rows list gives a header-only table.
            richTextBox.Document.Blocks.Add(table);
        }

        /// <summary>
        /// 插入图片
        /// </summary>
        /// <param name="richTextBox">RichTextBox控件</param>
        /// <param name="imagePath">图片路径</param>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        public static void AppendImage(RichTextBox richTextBox, string imagePath, double width = 200, double height = 150)
        {
            if (richTextBox == null || string.IsNullOrEmpty(imagePath))
                return;

            try
            {
                var bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                bitmapImage.BeginInit();
                // new Uri needs an absolute path or URI; a relative string throws here and is
                // swallowed by the catch below.
                bitmapImage.UriSource = new Uri(imagePath);
                // Any failure from here to the Add call leaves the document unchanged, because the
                // block is added only after the image is built.
                bitmapImage.EndInit();

                // Uniform keeps the aspect ratio inside the width × height box; a 400×100 bitmap
                // in the default 200×150 box is drawn at 200×50.
                var image = new System.Windows.Controls.Image
                {
                    Source = bitmapImage,
                    Width = width,
                    Height = height,
                    Stretch = Stretch.Uniform
                };

                // BlockUIContainer is what lets a UI element such as Image sit in the FlowDocument
                // as a block.
                var blockUIContainer = new BlockUIContainer(image);
                richTextBox.Document.Blocks.Add(blockUIContainer);
            }
            catch (Exception)
            {
                // 图片加载失败，跳过
            }
        }

        /// <summary>
        /// 插入图片（使用BitmapImage对象）
        /// </summary>
        /// <param name="richTextBox">RichTextBox控件</param>
        /// <param name="bitmapImage">BitmapImage对象</param>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        public static void AppendImage(RichTextBox richTextBox, System.Windows.Media.Imaging.BitmapImage bitmapImage, double width = 200, double height = 150)
        {
            // No try block here: the caller supplies an already built bitmap, and only null
            // arguments are skipped.
            if (richTextBox == null || bitmapImage == null)
                return;

            var image = new System.Windows.Controls.Image
            {
                Source = bitmapImage,
                Width = width,
                Height = height,
                Stretch = Stretch.Uniform
            };

            var blockUIContainer = new BlockUIContainer(image);
            richTextBox.Document.Blocks.Add(blockUIContainer);
        }

        /// <summary>
        /// 应用样式到Run
        /// </summary>
        /// <param name="run">运行块</param>
        /// <param name="style">样式配置</param>
        public static void ApplyStyle(Run run, RichTextBoxStyle style)
        {
            if (run == null || style == null)
                return;

            if (style.FontFamily != null)
                run.FontFamily = style.FontFamily;

            // Zero or negative sizes are skipped so the run keeps its inherited size; weight and
            // font style below are always overwritten.
            if (style.FontSize > 0)
                run.FontSize = style.FontSize;

            run.FontWeight = style.FontWeight;
            run.FontStyle = style.FontStyle;

            // Background is not copied onto runs; only the paragraph overload applies it.
            if (style.Foreground != null)
                run.Foreground = style.Foreground;
        }

        /// <summary>
        /// 应用样式到段落
        /// </summary>
        /// <param name="paragraph">段落</param>
        /// <param name="style">样式配置</param>
        public static void ApplyStyle(Paragraph paragraph, RichTextBoxStyle style)
        {
            if (paragraph == null || style == null)
                return;

            if (style.FontFamily != null)
                paragraph.FontFamily = style.FontFamily;

            if (style.FontSize > 0)
                paragraph.FontSize = style.FontSize;

            paragraph.FontWeight = style.FontWeight;
            paragraph.FontStyle = style.FontStyle;

            if (style.Foreground != null)
                paragraph.Foreground = style.Foreground;

            // With a default-constructed style this sets a white paragraph background.
            if (style.Background != null)
                paragraph.Background = style.Background;
        }

        /// <summary>
        /// 获取消息级别对应的样式
        /// </summary>
        /// <param name="level">消息级别</param>
        /// <returns>样式配置</returns>
        public static RichTextBoxStyle GetMessageStyle(MessageLevel level)
        {
            // Levels missing from the dictionary fall back to Info. The shared instance is
            // returned, so editing it changes the default for all later Show calls.
            return _defaultStyles.ContainsKey(level) ? _defaultStyles[level] : _defaultStyles[MessageLevel.Info];
        }

        /// <summary>
        /// 设置消息级别样式
        /// </summary>
        /// <param name="level">消息级别</param>
        /// <param name="style">样式配置</param>
        public static void SetDefaultStyle(MessageLevel level, RichTextBoxStyle style)
        {
            // Adds or replaces the entry for every box that uses this helper, since the dictionary
            // is static. Storing null makes the Show methods render that level unstyled.
            _defaultStyles[level] = style;
        }

        /// <summary>
        /// 注册键盘快捷键（Ctrl+C, Ctrl+X, Ctrl+V, Ctrl+A）
        /// </summary>
        /// <param name="richTextBox">RichTextBox控件</param>
        public static void RegisterKeyboardShortcuts(RichTextBox richTextBox)
        {
            if (richTextBox == null)
                return;

            // These bindings handle the commands on this box, so Ctrl+C and Ctrl+X act on the
            // whole document through Copy and Cut, not just the selection.
            richTextBox.CommandBindings.Add(new CommandBinding(
                ApplicationCommands.Copy,
                (sender, e) => Copy(richTextBox)));

            richTextBox.CommandBindings.Add(new CommandBinding(
                ApplicationCommands.Paste,
                (sender, e) => Paste(richTextBox)));

            richTextBox.CommandBindings.Add(new CommandBinding(
                ApplicationCommands.Cut,
                (sender, e) => Cut(richTextBox)));

            richTextBox.CommandBindings.Add(new CommandBinding(
                ApplicationCommands.SelectAll,
                (sender, e) => SelectAll(richTextBox)));
        }

        /// <summary>
        /// 创建默认右键菜单
        /// </summary>
        /// <param name="richTextBox">RichTextBox控件</param>
        /// <returns>右键菜单</returns>
        public static ContextMenu CreateDefaultContextMenu(RichTextBox richTextBox)
        {
            if (richTextBox == null)
                return null;

            // Each item calls the same helpers as the keyboard bindings, so menu and shortcuts
            // behave alike.
            var contextMenu = new ContextMenu();

            var copyItem = new MenuItem { Header = "复制" };
            copyItem.Click += (s, e) => Copy(richTextBox);
            contextMenu.Items.Add(copyItem);

            var cutItem = new MenuItem { Header = "剪切" };
            cutItem.Click += (s, e) => Cut(richTextBox);
            contextMenu.Items.Add(cutItem);

            var pasteItem = new MenuItem { Header = "粘贴" };
            pasteItem.Click += (s, e) => Paste(richTextBox);
            contextMenu.Items.Add(pasteItem);

            contextMenu.Items.Add(new Separator());

            var selectAllItem = new MenuItem { Header = "全选" };
            selectAllItem.Click += (s, e) => SelectAll(richTextBox);
            contextMenu.Items.Add(selectAllItem);

            contextMenu.Items.Add(new Separator());

            var clearItem = new MenuItem { Header = "清除" };
            clearItem.Click += (s, e) =>
            {
                // Clearing asks for confirmation because it removes every block and cannot be
                // undone from this menu.
                if (MessageBox.Show("确定要清除所有内容吗？", "确认",
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    Clear(richTextBox);
                }
            };
            contextMenu.Items.Add(clearItem);

            return contextMenu;
        }

        /// <summary>
        /// 附加默认右键菜单
        /// </summary>
        /// <param name="richTextBox">RichTextBox控件</param>
        public static void AttachContextMenu(RichTextBox richTextBox)
        {
            if (richTextBox == null)
                return;

            // Replaces any context menu already assigned to the control.
            richTextBox.ContextMenu = CreateDefaultContextMenu(richTextBox);
        }

        /// <summary>
        /// 获取参数值（安全获取）
        /// </summary>
        /// <param name="parameters">参数字典</param>
        /// <param name="key">参数键</param>
        /// <param name="defaultValue">默认值</param>
        /// <returns>参数值</returns>
        public static string GetParameterValue(Dictionary<string, string> parameters, string key, string defaultValue = "")
        {
            if (parameters == null || string.IsNullOrEmpty(key))
                return defaultValue;

            // Same rules as DataImportHelper.GetParameter: a missing key yields the default, and a
            // stored null is returned unchanged.
            return parameters.ContainsKey(key) ? parameters[key] : defaultValue;
        }

        /// <summary>
        /// 获取参数值（安全获取，转换为double）
        /// </summary>
        /// <param name="parameters">参数字典</param>
        /// <param name="key">参数键</param>
        /// <param name="defaultValue">默认值</param>
        /// <returns>参数值</returns>
        public static double GetParameterAsDouble(Dictionary<string, string> parameters, string key, double defaultValue = 0)
        {
            // A missing key round-trips the default through ToString and TryParse; a present value
            // like "abc" returns the default.
            var value = GetParameterValue(parameters, key, defaultValue.ToString());
            return double.TryParse(value, out double result) ? result : defaultValue;
        }

        /// <summary>
        /// 获取参数值（安全获取，转换为int）
        /// </summary>
        /// <param name="parameters">参数字典</param>
        /// <param name="key">参数键</param>
        /// <param name="defaultValue">默认值</param>
        /// <returns>参数值</returns>
        public static int GetParameterAsInt(Dictionary<string, string> parameters, string key, int defaultValue = 0)
        {
            var value = GetParameterValue(parameters, key, defaultValue.ToString());
            // "3.7" is not a valid int, so it also yields the default.
            return int.TryParse(value, out int result) ? result : defaultValue;
        }
    }
}
