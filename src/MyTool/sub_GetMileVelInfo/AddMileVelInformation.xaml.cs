/*
 * Imports a .docx calculation report into a WPF window, sorts it into one of three component
 * kinds, pulls a few parameters out of its text, and saves a component record with them to the
 * project database. Button_Click walks the document's top-level paragraphs in order. It counts the
 * non-blank ones and passes them to a kind-specific extractor; for the compression kind it then
 * also scans tables. Along the way it writes a trace log to the temp folder, and at the end it
 * calls DisplayExtractedInfo. componentType and componentParams are the shared state: an import
 * fills them, the display and save handlers read them, and cancel clears them. Saving needs a
 * prior import plus the database manager and project id passed to the second constructor.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Fields;

namespace MyTool.sub_GetMileVelInfo
{
    /// <summary>
    /// AddMileVelInformation.xaml 的交互逻辑
    /// </summary>
    public partial class AddMileVelInformation : Window
    {
        /// <summary>
        /// Both stay at their defaults (null and 0) when the parameterless constructor is used; the
        /// save handlers refuse to write when the manager is null or the project id is -1.
        /// </summary>
        private SQLiteDatabaseManager databaseManager;
        private int currentProjectId;
        
        // 保存状态
        public bool IsProfileSaved { get; private set; } = false;

        // 用于存储当前识别的理正组件类型
        private string componentType = "";
        // 用于存储提取的参数
        private Dictionary<string, string> componentParams = new Dictionary<string, string>();
        // 用于存储文件路径
        private string currentFilePath = "";

        /// <summary>
        /// Only builds the XAML tree; the database constructor chains to it, so controls exist
        /// before its fields are assigned.
        /// </summary>
        public AddMileVelInformation()
        {
            InitializeComponent();
        }

        // 接收数据库连接的构造函数
        public AddMileVelInformation(SQLiteDatabaseManager dbManager, int projectId) : this()
        {
            // Nothing is validated here, so a null manager or a -1 project id is only rejected
            // when a save is attempted.
            databaseManager = dbManager;
            currentProjectId = projectId;
        }

        /// <summary>
        /// Runs an import: asks for one .docx and parses it into componentType and componentParams.
        /// It writes a trace log, then refreshes the summary and the name box. Earlier results are
        /// cleared before parsing, so a second import never mixes with the first.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // 创建一个新的OpenFileDialog对象。
            OpenFileDialog openFileDialog = new OpenFileDialog();
            // 设置OpenFileDialog，只允许用户选择单个文件
            openFileDialog.Multiselect = false;
            // 设置OpenFileDialog的筛选器，使得用户只能看到Word文件
            openFileDialog.Filter = "Word Files|*.docx";
            // 显示OpenFileDialog对话框，并将用户的选择存储在result变量中。
            bool? result = openFileDialog.ShowDialog();
            // 检查用户是否选择了文件。
            if (result == true)
            {
                // 获取用户选择的文件路径。
                string fileName = openFileDialog.FileName;

                // 保存文件路径以便后续使用
                currentFilePath = fileName;

                // 检查文件是否是.docx格式。
                if (!fileName.EndsWith(".docx", StringComparison.OrdinalIgnoreCase))
                {
                    // 文件不是.docx格式。
                    MessageBox.Show("只支持.docx格式文件", "文件格式错误",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    // Returning here leaves the type, parameters and display from any earlier
                    // import as they were, although currentFilePath already holds this path.
                    return;
                }

                // 清空之前的识别结果
                componentType = "";
                // The reset happens before the try, so a document that fails to load leaves no
                // earlier type or parameters behind.
                componentParams.Clear();

                // The name has one-second resolution, giving MilevelImport_ plus a yyyyMMdd_HHmmss
                // stamp in the temp folder. Two imports within the same second share a name, and
                // the second replaces the first because the writer opens with append set to false.
                string logPath = System.IO.Path.Combine(
                    System.IO.Path.GetTempPath(),
                    "MilevelImport_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".log");



                int contentLineIndex = 0; // 内容行计数器

                try
                {
                    // The document is disposed when this block ends; everything needed afterwards
                    // has been copied into componentParams by then.
                    using (Document document = new Document())
                    {
                        document.LoadFromFile(fileName);

                        // The writer is disposed before DisplayExtractedInfo and the final
                        // message, so the log is complete when its path is shown.
                        using (var logWriter = new StreamWriter(logPath, false, Encoding.UTF8))
                        {
                            logWriter.WriteLine($"=== 理正文件导入日志 ===");
                            logWriter.WriteLine($"时间: {DateTime.Now:yyyy-MM-dd HH:mm:ss}");
                            logWriter.WriteLine($"文件路径: {fileName}");
                            logWriter.WriteLine();

                            foreach (Section section in document.Sections)
                            {
                                // Only direct children of the section body are visited, so text
                                // inside table cells never reaches this pass; the compression kind
                                // gets a separate table pass below.
                                foreach (DocumentObject element in section.Body.ChildObjects)
                                {
                                    if (element is Paragraph paragraph)
                                    {
                                        string paragraphText = paragraph.Text;
                                        // Blank or whitespace-only paragraphs are neither counted
                                        // nor logged.
                                        if (!string.IsNullOrWhiteSpace(paragraphText))
                                        {
                                            contentLineIndex++;
                                            logWriter.WriteLine($"内容行{contentLineIndex}: {paragraphText}");

                                            // 识别组件类型
                                            if (string.IsNullOrEmpty(componentType))
                                            {
                                                // Detection runs only while no type is known, so the
                                                // first paragraph that mentions any of the three
                                                // titles fixes the type for the rest of the
                                                // document. If one paragraph holds two titles, the
                                                // order of these checks decides.
                                                if (paragraphText.Contains("柱截面设计"))
                                                {
                                                    componentType = "柱截面设计";
                                                    logWriter.WriteLine($"  → 识别到组件类型: {componentType}");
                                                }
                                                else if (paragraphText.Contains("连续梁设计"))
                                                {
                                                    componentType = "连续梁设计";
                                                    logWriter.WriteLine($"  → 识别到组件类型: {componentType}");
                                                }
                                                else if (paragraphText.Contains("压弯构件强度与稳定计算"))
                                                {
                                                    componentType = "压弯构件强度与稳定计算";
                                                    logWriter.WriteLine($"  → 识别到组件类型: {componentType}");
                                                }
                                            }

                                            // 深入检查第13行（柱截面设计）
                                            try
                                            {
                                                if (componentType == "柱截面设计" && contentLineIndex == 13)
                                                {
                                                    logWriter.WriteLine($"  → 第13行，开始提取柱截面参数");
                                                    logWriter.WriteLine($"  → 文本内容: {paragraphText}");
                                                    ExtractColumnParameters(paragraphText, null, logWriter);
                                                }
                                                // 检查第16行（柱截面设计）
                                                else if (componentType == "柱截面设计" && contentLineIndex == 16)
                                                {
                                                    logWriter.WriteLine($"  → 第16行，开始提取砼强度等级");
                                                    logWriter.WriteLine($"  → 文本内容: {paragraphText}");
                                                    ExtractConcreteStrengthGrade(paragraphText, logWriter);
                                                }
                                                else if (componentType == "连续梁设计")
                                                {
                                                    // The beam and compression extractors see every
                                                    // later paragraph and overwrite their keys on each
                                                    // hit, so the last matching paragraph wins.
                                                    ExtractBeamParameters(paragraphText, null, logWriter);
                                                }
                                                else if (componentType == "压弯构件强度与稳定计算")
                                                {
                                                    ExtractCompressionBendingParameters(paragraphText, null, logWriter);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                // A paragraph that throws is logged and skipped, and
                                                // the loop continues; contentLineIndex has already
                                                // advanced past it.
                                                logWriter.WriteLine($"  ❌ 段落解析错误: {ex.Message}");
                                                logWriter.WriteLine($"  ❌ 堆栈: {ex.StackTrace}");
                                            }
                                        }
                                    }
                                }
                            }

                            // 处理压弯构件的表格参数
                            if (componentType == "压弯构件强度与稳定计算")
                            {
                                // Runs after the paragraph pass. ExtractTableParameters only fills
                                // keys that are still missing, so paragraph values take precedence
                                // over table values.
                                foreach (Section section in document.Sections)
                                {
                                    ExtractTableParameters(section, logWriter);
                                }
                            }

                            // The summary block lists the final dictionary in insertion order; for
                            // a column report that is b, b_单位, h, h_单位, then the grade, depending
                            // on which steps succeeded.
                            logWriter.WriteLine();
                            logWriter.WriteLine($"=== 数据提取完成 ===");
                            logWriter.WriteLine($"组件类型: {componentType}");
                            logWriter.WriteLine($"提取的参数数量: {componentParams.Count}");
                            logWriter.WriteLine();
                            logWriter.WriteLine($"=== 提取的参数详情 ===");
                            foreach (var param in componentParams)
                            {
                                logWriter.WriteLine($"{param.Key}: {param.Value}");
                            }
                        }
                    }

                    // Reads the state filled above; it runs after both using blocks have closed.
                    DisplayExtractedInfo();

                    // 更新组件名称
                    if (!string.IsNullOrEmpty(componentType))
                    {
                        // The name box takes the type only when one was detected; otherwise it
                        // keeps whatever text it held.
                        MileVelComponentName.Text = componentType;
                    }

                    // 设置保存状态为未保存
                    IsProfileSaved = false;

                    // IsProfileSaved is reset before this message, so a window closed after an
                    // import without saving reports false.
                    MessageBox.Show($"文件导入完成！\n日志文件已保存到:\n{logPath}",
                        "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (Exception ex)
                {
                    // Reached when loading or log writing fails, since per-paragraph errors are
                    // caught inside. componentType and componentParams may still hold values found
                    // before the failure.
                    MileVelComponentInfo.Document.Blocks.Clear();
                    MileVelComponentInfo.AppendText("读取文件时发生错误: " + ex.Message);
                    MessageBox.Show("读取文件时发生错误: " + ex.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        // 显示提取的信息
        private void DisplayExtractedInfo()
        {
            // Renders a plain-text summary of componentType and componentParams into the info box;
            // it only reads the dictionary.
            StringBuilder info = new StringBuilder();

            if (string.IsNullOrEmpty(componentType))
            {
                info.AppendLine("未识别到组件类型");
            }
            else
            {
                info.AppendLine($"组件类型: {componentType}");
                info.AppendLine();

                switch (componentType)
                {
                    case "柱截面设计":
                        // The unit keys are read without a check because both column extraction
                        // paths write them together with b and h. For example, b="850.00" with
                        // b_单位="mm" shows "  b = 850.00mm", and an empty unit shows just the
                        // number.
                        if (componentParams.ContainsKey("b") && componentParams.ContainsKey("h"))
                        {
                            info.AppendLine($"矩形柱参数:");
                            info.AppendLine($"  b = {componentParams["b"]}{componentParams["b_单位"]}");
                            info.AppendLine($"  h = {componentParams["h"]}{componentParams["h_单位"]}");
                        }
                        else
                        {
                            info.AppendLine($"未提取到完整的矩形柱参数");
                        }

                        // 显示砼强度等级
                        if (componentParams.ContainsKey("砼强度等级"))
                        {
                            // The grade line is added whether or not b and h were complete, so it
                            // can appear below the "not complete" message.
                            info.AppendLine($"砼强度等级: {componentParams["砼强度等级"]}");
                        }
                        break;

                    case "连续梁设计":
                        if (componentParams.ContainsKey("梁号"))
                        {
                            info.AppendLine($"梁号: {componentParams["梁号"]}");
                        }
                        if (componentParams.ContainsKey("截面尺寸"))
                        {
                            info.AppendLine($"截面尺寸: {componentParams["截面尺寸"]}");
                        }
                        // The fallback message appears only when neither key exists; a single
                        // present key is shown on its own. The compression case follows the same
                        // rule.
                        if (!componentParams.ContainsKey("梁号") && !componentParams.ContainsKey("截面尺寸"))
                        {
                            info.AppendLine($"未提取到梁参数");
                        }
                        break;

                    case "压弯构件强度与稳定计算":
                        if (componentParams.ContainsKey("xh(型号)"))
                        {
                            info.AppendLine($"xh(型号): {componentParams["xh(型号)"]}");
                        }
                        if (componentParams.ContainsKey("w(mm)"))
                        {
                            info.AppendLine($"w(mm): {componentParams["w(mm)"]}");
                        }
                        if (!componentParams.ContainsKey("xh(型号)") && !componentParams.ContainsKey("w(mm)"))
                        {
                            info.AppendLine($"未提取到压弯构件参数");
                        }
                        break;
                }
            }

            // Clearing first means the box shows only this summary, not text from an earlier
            // import or error.
            MileVelComponentInfo.Document.Blocks.Clear();
            MileVelComponentInfo.AppendText(info.ToString());
        }

        // 保存按钮
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // This handler is not connected in the XAML; the save button uses
            // SaveMileVelInfo_Click.
            if (string.IsNullOrEmpty(componentType))
            {
                MessageBox.Show("请先导入理正文件！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // -1 marks "no project". The parameterless constructor leaves the id at 0 but the
            // manager null, so the null test covers that case.
            if (databaseManager == null || currentProjectId == -1)
            {
                MessageBox.Show("数据库连接无效！", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            try
            {
                string componentName = MileVelComponentName.Text.Trim();
                if (string.IsNullOrEmpty(componentName))
                {
                    MessageBox.Show("请输入组件编号！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // This path stores no source file path and no componentParams, and it does not
                // update the project's modified time.
                int componentIndex = databaseManager.GetNextMilevelComponentIndex(currentProjectId);
                string createdTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                databaseManager.InsertMilevelComponent(currentProjectId, componentName, componentType, componentIndex, createdTime);

                IsProfileSaved = true;
                MessageBox.Show("理正组件保存成功！", "成功", MessageBoxButton.OK, MessageBoxImage.Information);
                // The window closes only after a successful insert; on an exception it stays open
                // for another try.
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("保存理正组件失败：" + ex.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Reads b and h from one paragraph. It first uses the exact "b="/"h=" scanner, then falls
        /// back to the regex scan when either value is still 0.
        /// </summary>
        private void ExtractColumnParameters(string paragraphText, StringBuilder debugInfo, StreamWriter logWriter)
        {
            logWriter.WriteLine($"    开始提取柱截面参数");
            logWriter.WriteLine($"    文本内容: {paragraphText}");

            // 0 doubles as "not found", so a parsed value of 0 also triggers the fallback. The
            // fallback then skips any key already stored.
            double b = 0, h = 0;
            string bUnit = "", hUnit = "";

            // 尝试匹配b=850 mm这种格式（带空格和单位）
            if (ExtractNumberWithUnit(paragraphText, "b=", ref b, ref bUnit, logWriter))
            {
                // Stored with two decimals. Trace for "b=850 mm, h=700 mm": the text after "b=" is
                // "850 mm, h=700 mm", and the space at index 3 ends the number, giving "850.00".
                // The rest, "mm, h=700 mm", is longer than 5 characters, so b_单位 is stored empty.
                componentParams["b"] = b.ToString("F2");
                componentParams["b_单位"] = bUnit;
                logWriter.WriteLine($"    ✓ 提取到b: {b} {bUnit}");
            }
            else
            {
                logWriter.WriteLine($"    ✗ 未能提取b参数");
            }

            // 尝试匹配h=850 mm这种格式（带空格和单位）
            if (ExtractNumberWithUnit(paragraphText, "h=", ref h, ref hUnit, logWriter))
            {
                componentParams["h"] = h.ToString("F2");
                componentParams["h_单位"] = hUnit;
                logWriter.WriteLine($"    ✓ 提取到h: {h} {hUnit}");
            }
            else
            {
                logWriter.WriteLine($"    ✗ 未能提取h参数");
            }

            // 如果上面的方法失败，尝试灵活模式
            if (b == 0 || h == 0)
            {
                // Example: "b=850mm" yields "850mm" before the first delimiter, which does not
                // parse, so b stays 0 and the regex pass picks up 850 with unit mm.
                logWriter.WriteLine($"    尝试使用灵活模式提取");
                ExtractColumnParametersFlexible(paragraphText, logWriter);
            }
        }

        // 辅助方法：灵活提取柱截面参数
        private void ExtractColumnParametersFlexible(string text, StreamWriter logWriter)
        {
            // Values found here are stored as matched text, not reformatted to two decimals, so a
            // column read this way can show "850" where the exact path would show "850.00".
            logWriter.WriteLine($"    使用灵活模式提取柱截面参数");

            // 匹配b=数字 单位、h=数字 单位等格式
            string[] patterns = {
                @"b\s*[:=]\s*(\d+(?:\.\d+)?)\s*(mm|m|cm)?",
                @"h\s*[:=]\s*(\d+(?:\.\d+)?)\s*(mm|m|cm)?",
                @"b\s*(\d+(?:\.\d+)?)\s*(mm|m|cm)?",
                @"h\s*(\d+(?:\.\d+)?)\s*(mm|m|cm)?"
            };

            // The patterns run in order, and the two forms with ':' or '=' come first. Because
            // keys already present are skipped, the first pattern that matches for each letter
            // wins. Matching ignores case and takes the first hit in the text.
            foreach (string pattern in patterns)
            {
                var match = System.Text.RegularExpressions.Regex.Match(text, pattern,
                    System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    string number = match.Groups[1].Value;
                    string unit = match.Groups[2].Value;

                    // The target key is chosen from the pattern's first letter: patterns 1 and 3
                    // feed b, and patterns 2 and 4 feed h.
                    if (pattern.StartsWith("b") && !componentParams.ContainsKey("b"))
                    {
                        componentParams["b"] = number;
                        // Example: "h: 700" matches with an empty unit group, which is stored as
                        // "mm" while the log line shows the raw empty unit.
                        componentParams["b_单位"] = string.IsNullOrEmpty(unit) ? "mm" : unit;
                        logWriter.WriteLine($"    ✓ 灵活模式提取到b: {number} {unit}");
                    }
                    else if (pattern.StartsWith("h") && !componentParams.ContainsKey("h"))
                    {
                        componentParams["h"] = number;
                        componentParams["h_单位"] = string.IsNullOrEmpty(unit) ? "mm" : unit;
                        logWriter.WriteLine($"    ✓ 灵活模式提取到h: {number} {unit}");
                    }
                }
            }
        }

        // 提取梁参数
        private void ExtractBeamParameters(string paragraphText, StringBuilder debugInfo, StreamWriter logWriter)
        {
            // 提取梁号
            if (paragraphText.Contains("梁号"))
            {
                // This returns the token after the first "梁号" and any leading colon, up to the
                // next whitespace or separator.
                string beamNo = ExtractTextAfterKeyword(paragraphText, "梁号");
                // Trace for "梁号: KL1 跨数: 3": stripping the colon and spaces leaves "KL1 跨数: 3",
                // and the first space ends the token, so "KL1" is stored.
                if (!string.IsNullOrEmpty(beamNo))
                {
                    componentParams["梁号"] = beamNo;
                    logWriter.WriteLine($"    ✓ 提取到梁号: {beamNo}");
                }
            }

            // 提取截面尺寸
            if (paragraphText.Contains("B×H") || paragraphText.Contains("B*H"))
            {
                // ExtractSectionSize returns empty when no "=" follows the label, and nothing is
                // stored then.
                string sectionSize = ExtractSectionSize(paragraphText);
                if (!string.IsNullOrEmpty(sectionSize))
                {
                    componentParams["截面尺寸"] = sectionSize;
                    logWriter.WriteLine($"    ✓ 提取到截面尺寸: {sectionSize}");
                }
            }
        }

        // 提取压弯构件参数
        private void ExtractCompressionBendingParameters(string paragraphText, StringBuilder debugInfo, StreamWriter logWriter)
        {
            // 提取xh(型号)
            if (paragraphText.Contains("xh(型号)") || paragraphText.Contains("xh"))
            {
                // Any paragraph containing "xh" qualifies. A value found here blocks the later
                // table pass for this key, because that pass only fills missing keys.
                string xhValue = ExtractTextAfterKeyword(paragraphText, "xh");
                if (!string.IsNullOrEmpty(xhValue))
                {
                    componentParams["xh(型号)"] = xhValue;
                    logWriter.WriteLine($"    ✓ 提取到xh(型号): {xhValue}");
                }
            }

            // 提取w(mm)
            if (paragraphText.Contains("w(mm)"))
            {
                // Any paragraph containing "w(mm)" passes this check. The token after its
                // first "w(mm)" overwrites the earlier value each time, so the last such paragraph
                // wins.
                string wValue = ExtractTextAfterKeyword(paragraphText, "w(mm)");
                if (!string.IsNullOrEmpty(wValue))
                {
                    componentParams["w(mm)"] = wValue;
                    logWriter.WriteLine($"    ✓ 提取到w(mm): {wValue}");
                }
            }
        }

        // 提取表格参数
        private void ExtractTableParameters(Section section, StreamWriter logWriter)
        {
            // Scans only tables directly under the section body, row by row and left to right. A
            // cell whose text contains "xh" or "w" is treated as a label, and the next cell in the
            // same row as its value. The first qualifying pair in document order fills each
            // missing key, and later pairs are ignored.
            logWriter.WriteLine($"    开始提取表格参数");

            foreach (DocumentObject element in section.Body.ChildObjects)
            {
                if (element is Table table)
                {
                    logWriter.WriteLine($"    找到表格，行数: {table.Rows.Count}");

                    // 查找xh(型号)和w(mm)参数
                    for (int row = 0; row < table.Rows.Count; row++)
                    {
                        // The cell count is read per row, so rows with fewer cells are handled; a
                        // label in the last cell has no value cell and is passed over.
                        for (int col = 0; col < table.Rows[row].Cells.Count; col++)
                        {
                            string cellText = GetCellText(table.Rows[row].Cells[col]);

                            // 检查xh(型号)
                            if (cellText.Contains("xh") && !componentParams.ContainsKey("xh(型号)"))
                            {
                                // 尝试获取同一行下一个单元格的值
                                if (col + 1 < table.Rows[row].Cells.Count)
                                {
                                    string valueText = GetCellText(table.Rows[row].Cells[col + 1]);
                                    // The value cell must be non-empty and must not contain the
                                    // label text itself. If it fails, the search continues with
                                    // later cells and rows.
                                    if (!string.IsNullOrEmpty(valueText) && !valueText.Contains("xh"))
                                    {
                                        componentParams["xh(型号)"] = valueText;
                                        logWriter.WriteLine($"    ✓ 从表格提取到xh(型号): {valueText} (行{row}, 列{col})");
                                    }
                                }
                            }

                            // 检查w(mm)
                            if (cellText.Contains("w") && !componentParams.ContainsKey("w(mm)"))
                            {
                                if (col + 1 < table.Rows[row].Cells.Count)
                                {
                                    string valueText = GetCellText(table.Rows[row].Cells[col + 1]);
                                    // Both checks run independently on every cell, and the "w"
                                    // test is a case-sensitive substring match on the whole cell
                                    // text.
                                    if (!string.IsNullOrEmpty(valueText) && !valueText.Contains("w"))
                                    {
                                        componentParams["w(mm)"] = valueText;
                                        logWriter.WriteLine($"    ✓ 从表格提取到w(mm): {valueText} (行{row}, 列{col})");
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // 辅助方法：获取单元格文本
        private string GetCellText(TableCell cell)
        {
            // Joins the text of a cell's direct paragraphs with no separator, then trims;
            // paragraphs "w" and "(mm)" read as "w(mm)". Other child objects add nothing.
            StringBuilder cellText = new StringBuilder();
            foreach (DocumentObject content in cell.ChildObjects)
            {
                if (content is Paragraph paragraph)
                {
                    cellText.Append(paragraph.Text);
                }
            }
            return cellText.ToString().Trim();
        }

        // 辅助方法：精确提取带单位的数字
        private bool ExtractNumberWithUnit(string text, string keyword, ref double number, ref string unit,
            StreamWriter logWriter = null)
        {
            // Returns true only when the text after the first occurrence of the keyword parses as
            // a double. On false, number and unit keep the values passed in.
            int index = text.IndexOf(keyword);
            if (index < 0)
            {
                if (logWriter != null)
                {
                    logWriter.WriteLine($"      未找到关键词 '{keyword}'");
                }
                return false;
            }

            string after = text.Substring(index + keyword.Length).Trim();
            if (logWriter != null)
            {
                logWriter.WriteLine($"      找到关键词 '{keyword}'，后续文本: '{after}'");
            }

            // 提取数字和单位
            char[] delimiters = new char[] { ' ', '\t', ',', ';', '，', '；', '、' };
            int delimiterIndex = after.IndexOfAny(delimiters);
            string numStr;

            // Because after is trimmed, whitespace cannot sit at index 0, but a leading comma or
            // semicolon gives index 0. In that case the whole remainder is parsed, and the parse
            // fails.
            if (delimiterIndex > 0)
            {
                numStr = after.Substring(0, delimiterIndex);
            }
            else
            {
                numStr = after;
            }

            // TryParse uses the current culture's number format.
            if (double.TryParse(numStr, out double parsedNumber))
            {
                number = parsedNumber;
                // 提取单位（如果有）
                if (delimiterIndex > 0 && delimiterIndex + 1 < after.Length)
                {
                    string possibleUnit = after.Substring(delimiterIndex + 1).Trim();
                    // Only a short tail becomes the unit: "850 mm" gives "mm", while a tail such
                    // as "mm, h=700 mm" is too long and leaves unit unchanged.
                    if (possibleUnit.Length <= 5)
                    {
                        unit = possibleUnit;
                    }
                }
                if (logWriter != null)
                {
                    logWriter.WriteLine($"      成功提取数值: {number}, 单位: {unit}");
                }
                return true;
            }

            if (logWriter != null)
            {
                logWriter.WriteLine($"      无法解析数值: '{numStr}'");
            }
            return false;
        }

        // 辅助方法：提取关键词后的文本
        private string ExtractTextAfterKeyword(string text, string keyword)
        {
            // This returns an empty string when the keyword is missing. A leading ":" and the
            // whitespace after it are skipped before the value.
            int index = text.IndexOf(keyword);
            if (index < 0) return "";

            string after = text.Substring(index + keyword.Length).Trim().TrimStart(':', '：').Trim();
            // 提取到分隔符为止
            char[] delimiters = new char[] { ' ', '\t', ',', ';', '，', '；', '\r', '\n' };
            // Unlike ExtractNumberWithUnit, '、' is not a delimiter here, but CR and LF are.
            int delimiterIndex = after.IndexOfAny(delimiters);

            // Without a delimiter the whole remainder is returned; a delimiter at index 0 also
            // returns the whole remainder.
            if (delimiterIndex > 0)
            {
                return after.Substring(0, delimiterIndex);
            }

            return after;
        }

        // 辅助方法：提取截面尺寸
        private string ExtractSectionSize(string text)
        {
            // 格式: B×H = 300 × 700
            int bhIndex = text.IndexOf("B×H");
            // "B*H" is looked up only when "B×H" is absent, so with both present the first form is
            // used.
            if (bhIndex < 0)
            {
                bhIndex = text.IndexOf("B*H");
            }

            if (bhIndex < 0) return "";

            string after = text.Substring(bhIndex).Trim();
            // '=' is searched from the label onward, so an '=' earlier in the paragraph is
            // ignored; without one the result is empty.
            int equalIndex = after.IndexOf("=");
            if (equalIndex < 0) return "";

            string sizePart = after.Substring(equalIndex + 1).Trim();
            // 清理格式，只保留数字和×
            string[] parts = sizePart.Split(new char[] { '×', '*', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);

            // Trace: "B×H = 300 × 700" gives sizePart "300 × 700", parts ["300","700"] and the
            // result "300 × 700". "B*H=300*700mm" gives "300 × 700mm". Parts after the second are
            // dropped, and with fewer than two parts the untrimmed remainder is returned as is.
            if (parts.Length >= 2)
            {
                return parts[0].Trim() + " × " + parts[1].Trim();
            }

            return sizePart;
        }

        // 提取砼强度等级（通用方法）
        private void ExtractConcreteStrengthGrade(string paragraphText, StreamWriter logWriter)
        {
            // Tries to read a grade after each keyword in turn, accepting only a token of the form
            // C plus digits. If none is accepted, it takes the first C-plus-digits anywhere in the
            // paragraph. Errors are logged and never propagate.
            logWriter.WriteLine($"    开始提取砼强度等级");
            logWriter.WriteLine($"    文本内容: {paragraphText}");

            try
            {
                // 常见的砼强度等级关键词
                string[] keywords = { "砼强度等级", "混凝土强度等级", "强度等级", "砼等级", "混凝土等级" };

                // 尝试匹配不同的模式
                string concreteGrade = string.Empty;

                // 模式1：查找关键词后的文本（格式为"清水混凝土   C40"，需要精确到"C40"）
                foreach (string keyword in keywords)
                {
                    // Later keywords are checked even after an earlier one matched, because "强度等级"
                    // is also inside "砼强度等级" and "混凝土强度等级". A rejected candidate therefore does
                    // not end the loop.
                    if (paragraphText.Contains(keyword))
                    {
                        logWriter.WriteLine($"    ✓ 找到关键词: {keyword}");
                        int keywordIndex = paragraphText.IndexOf(keyword);
                        string afterKeyword = paragraphText.Substring(keywordIndex + keyword.Length).Trim();
                        logWriter.WriteLine($"    关键词后文本: {afterKeyword}");

                        if (!string.IsNullOrEmpty(afterKeyword))
                        {
                            // 尝试提取到下一个空格或其他分隔符为止
                            char[] delimiters = new char[] { ' ', '\t', ',', ';', '，', '；', '、', ':', '：' };
                            int delimiterIndex = afterKeyword.IndexOfAny(delimiters);

                            if (delimiterIndex > 0)
                            {
                                // The candidate is the first token after the keyword: "砼强度等级 C40"
                                // gives "C40". The ^C\d+$ check ignores case, so "c30" also
                                // passes.
                                concreteGrade = afterKeyword.Substring(0, delimiterIndex).Trim();
                            }
                            else
                            {
                                concreteGrade = afterKeyword.Trim();
                            }

                            // 验证是否是C开头的格式
                            if (System.Text.RegularExpressions.Regex.IsMatch(concreteGrade, @"^C\d+$", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                            {
                                componentParams["砼强度等级"] = concreteGrade;
                                logWriter.WriteLine($"    ✓ 提取到砼强度等级: {concreteGrade}");
                                return;
                            }
                            else
                            {
                                // With text like "清水混凝土   C40" after the keyword, the candidate
                                // "清水混凝土" is rejected here and the regex fallback below runs.
                                logWriter.WriteLine($"    ✗ 提取到的强度等级格式不正确: {concreteGrade}");
                            }
                        }
                    }
                }

                // 模式2：尝试使用正则表达式匹配C+数字格式
                System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(
                    paragraphText,
                    @"C\d+",
                    System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                // The fallback takes the first C followed by digits anywhere in the paragraph,
                // keeping its original case; "清水混凝土   C40" yields "C40".
                if (match.Success)
                {
                    concreteGrade = match.Value;
                    componentParams["砼强度等级"] = concreteGrade;
                    logWriter.WriteLine($"    ✓ 通过正则表达式提取到砼强度等级: {concreteGrade}");
                }
                else
                {
                    logWriter.WriteLine($"    ✗ 未能提取砼强度等级");
                }
            }
            catch (Exception ex)
            {
                // Only logged, so a failure here never interrupts the import loop.
                logWriter.WriteLine($"    ✗ 提取砼强度等级时发生错误: {ex.Message}");
            }
        }

        // 取消操作
        private void CancelMileVelInfo_Click(object sender, RoutedEventArgs e)
        {
            // 清空理正组件信息
            componentType = "";
            // Clears the parsed state and the two controls only. currentFilePath and
            // IsProfileSaved keep their values, the window stays open, and saving is refused until
            // another import sets componentType.
            componentParams.Clear();
            MileVelComponentName.Clear();
            MileVelComponentInfo.Document.Blocks.Clear();

            MessageBox.Show("已清空所有信息！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        // 保存理正组件信息
        private void SaveMileVelInfo_Click(object sender, RoutedEventArgs e)
        {
            // Checks run in the order type, name, database, and each failure shows a message and
            // returns before anything is written. An empty name is reported before a missing
            // project.
            try
            {
                // 检查是否有理正组件数据
                if (string.IsNullOrEmpty(componentType))
                {
                    MessageBox.Show("请先导入理正文件以识别组件类型！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // 获取组件名称
                string MileVelComponentName1 = MileVelComponentName.Text.Trim();

                // 验证组件名称不能为空
                if (string.IsNullOrWhiteSpace(MileVelComponentName1))
                {
                    MessageBox.Show("组件编号不能为空！", "验证错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    // Focus is moved to the name box so the user can type a name right away.
                    MileVelComponentName.Focus();
                    return;
                }

                // 确保有效的数据库连接和项目ID
                if (databaseManager == null || currentProjectId == -1)
                {
                    MessageBox.Show("没有有效的工程信息，无法存储理正组件信息！", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // 获取当前项目的下一个理正组件序号
                int milevelComponentIndex = databaseManager.GetNextMilevelComponentIndex(currentProjectId) - 1 + 1;

                // 获取当前时间作为创建时间
                string createdTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                // 保存理正组件主记录
                int milevelId = databaseManager.InsertMilevelComponent(
                    currentProjectId,
                    MileVelComponentName1,
                    componentType,
                    milevelComponentIndex,
                    createdTime,
                    currentFilePath);

                // 保存组件参数
                if (componentParams.Count > 0)
                {
                    // Rows go under the id returned by the insert and are written only when at
                    // least one parameter was extracted. A failure here is swallowed, so the
                    // component record stays and the success message still appears.
                    try
                    {
                        databaseManager.SaveMilevelComponentParams(milevelId, componentParams);
                    }
                    catch (Exception)
                    {
                        // 保存参数失败，继续执行
                    }
                }

                // 更新项目修改时间
                databaseManager.UpdateProjectModifiedTime(currentProjectId);

                // 提示保存成功
                MessageBox.Show($"成功存储理正组件 '{MileVelComponentName1}' (类型: {componentType})！", "成功",
                    MessageBoxButton.OK, MessageBoxImage.Information);

                // 设置保存状态为成功
                IsProfileSaved = true;

                // 关闭窗口
                Close();
            }
            catch (Exception ex)
            {
                // Any other database failure ends here. The window stays open and IsProfileSaved
                // keeps its previous value.
                MessageBox.Show("存储理正组件信息时发生错误：\n" + ex.Message, "错误",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
