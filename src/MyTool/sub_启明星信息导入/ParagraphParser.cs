/*
 * Reads engineering input from paragraph strings and from Word files. The Extract methods pull a
 * number, a number with its unit, or trailing text that follows a key phrase, and write it through
 * ref parameters. They leave those parameters unchanged when nothing is found. The ReadFromWord
 * methods open a file with Spire.Doc, walk every section body in order, find a paragraph
 * containing a heading word and parse the table after it into the caller's list, which they clear
 * first. They return the number of rows added. ParseDouble and ParseMeasurementToMm turn cell text
 * into numbers for these readers.
 */
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;

namespace MyTool.sub_启明星信息导入
{
    /// <summary>
    /// Holds no state; every method works only on its arguments and the file it loads, so calls may
    /// be made in any order.
    /// </summary>
    public static class ParagraphParser
    {
        /// <summary>
        /// Finds the first occurrence of searchText and stores in number the occurrence-th number
        /// (1-based) found anywhere after it. number keeps the caller's value when the key is
        /// missing, does not start a word, or too few numbers follow. Example: for "深度 12.5 m，宽 30"
        /// with searchText "深度", occurrence 1 gives 12.5 and occurrence 2 gives 30.
        /// </summary>
        public static void ExtractNumberFromParagraph(string paragraphText, string searchText, ref double number,int occurrence = 1)
        {
            if (string.IsNullOrEmpty(paragraphText) || string.IsNullOrEmpty(searchText))
            {
                return;
            }

            int startIndex = paragraphText.IndexOf(searchText);
            if (startIndex == -1)
            {
                return;
            }

            // The key must start the text or follow whitespace, and only its first occurrence is
            // tested. In "总深度 5 深度 8" the match inside "总深度" fails this check, so the later
            // standalone "深度" is never tried.
            if (startIndex > 0 && !char.IsWhiteSpace(paragraphText[startIndex - 1]))
            {
                return;
            }

            string subText = paragraphText.Substring(startIndex + searchText.Length);
            // Numbers are collected from the whole rest of the paragraph with no limit on
            // distance, so digits inside later words count too; "C30" contributes 30.
            MatchCollection matches = Regex.Matches(subText, @"-?\d+(\.\d+)?");
            int currentOccurrence = 0;
            foreach (Match match in matches)
            {
                if (double.TryParse(match.Value, out double potentialNumber))
                {
                    // Matches that fail to parse are not counted. An occurrence of 0 or less never
                    // matches and leaves number unchanged.
                    currentOccurrence++;
                    if (currentOccurrence == occurrence)
                    {
                        number = potentialNumber;
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Copies into wallType the text after searchText up to the end of its line, trimmed and
        /// with every ';' removed; wallType keeps its value when searchText is absent. Example:
        /// "墙型：地下连续墙;" with searchText "墙型：" gives "地下连续墙". Both strings must be non-null.
        /// </summary>
        public static void ExtractTextFromParagraph(string paragraphText, string searchText,ref string wallType)
        {
            if (paragraphText.Contains(searchText ))
            {
                string text = string.Empty;
                // searchText is used as a regex pattern without escaping, so characters such as
                // '(' or '.' keep their regex meaning; '.*' stops at a line break.
                Match match = Regex.Match(paragraphText, searchText + @"\s*(.*)");
                  // On a failed match Groups[1].Value is an empty string, and the result is stored
                  // only when the match succeeded. The full-width '；' is not removed.
                  text = match.Groups[1].Value.Trim().Replace(";", "");
                if (match.Success)
                {
                    wallType = text;
                }
            }
        }
        /// <summary>
        /// Reads the number directly after searchText, skipping any mix of whitespace and half- or
        /// full-width colons, commas and semicolons, with the letters or CJK characters right after
        /// it as the unit. Example: "桩长：12.5m；" with searchText "桩长" gives 12.5 and "m". "桩长 约12m"
        /// leaves both outputs unchanged because the remaining text must start with the number.
        /// </summary>
        public static void ExtractNumberWithUnitFromParagraph(string paragraphText, string searchText, ref double number,ref string unit,int occurrence=1)
        {
            if (string.IsNullOrEmpty(paragraphText) || string.IsNullOrEmpty(searchText))
            {
                return;
            }

            int startIndex = paragraphText.IndexOf(searchText);
            if (startIndex == -1)
            {
                return;
            }

            // Same word-start rule as ExtractNumberFromParagraph: the first occurrence of the key
            // must begin the text or follow whitespace, otherwise nothing is written.
            if (startIndex > 0 && !char.IsWhiteSpace(paragraphText[startIndex - 1]))
            {
                return;
            }

            string subText = paragraphText.Substring(startIndex + searchText.Length);

            subText = subText.TrimStart();

            // 去掉开头的分隔符 (支持全角/半角: 冒号、空格、分号、逗号)
            while (subText.Length > 0 &&
                  (subText[0] == ':' || subText[0] == '：' ||
                   subText[0] == ' ' || subText[0] == '\t' ||
                   subText[0] == ',' || subText[0] == '，' ||
                   subText[0] == ';' || subText[0] == '；'))
            {
                // Repeats until a non-separator is reached, so ": ，12" reduces to "12".
                subText = subText.Substring(1).TrimStart();
            }

            // 正则: 捕获数字 + 可能紧跟的单位字母(英文单位如g,m,cm,mm,kPa 或 中文单位如厘米,米,千牛)
            Match match = Regex.Match(subText, @"^(-?\d+(?:\.\d+)?)\s*([a-zA-Z\u4e00-\u9fa5]+)?");

            if (match.Success)
            {
                if (double.TryParse(match.Groups[1].Value, out double potentialNumber))
                {
                    string capturedUnit = "";

                    // When no unit follows, unit is overwritten with an empty string rather than
                    // kept; "：300" gives 300 and "".
                    if (match.Groups[2].Success)
                    {
                        capturedUnit = match.Groups[2].Value.Trim();
                    }

                    number = potentialNumber;
                    unit = capturedUnit;
                }
            }
        }


        /// <summary>
        /// 从 Word 文档中读取土层参数表，将结果写入 soilDataList 中。
        /// </summary>
        /// <param name="filePath">Word 文件路径。</param>
        /// <param name="soilDataList">用于存放土层数据的集合。</param>
        /// <returns>处理的记录数量。</returns>
        public static int ReadFromWordGetSoilInf(string filePath,ObservableCollection<SoilLayer> soilDataList)
        {
            int recordProcessed = 0;
            // A null list is reported to the user and yields 0 without opening the file.
            if (soilDataList == null)
            {
                MessageBox.Show("数据容器未初始化，无法读取数据。");
                return 0;
            }
            // The list is emptied before the file is opened. After a load error it holds only the
            // rows added before the failure, and the returned count matches them.
            soilDataList.Clear();

            try
            {
                using (Document doc = new Document())
                {
                    doc.LoadFromFile(filePath);

                    foreach (Section section in doc.Sections)
                    {
                        foreach (var childObj in section.Body.ChildObjects)
                        {
                            // The heading test is a substring match, so the first paragraph in a
                            // section that mentions the word starts the search, even one that is
                            // not a heading. The break below leaves only this section; matching
                            // paragraphs in later sections append their tables too.
                            if (childObj is Paragraph paragraph && paragraph.Text.Contains("土层参数"))
                            {
                                // Scans the body items after the heading. Blank paragraphs and
                                // items that are neither tables nor paragraphs are skipped, and
                                // the first table is parsed. A non-blank paragraph met before any
                                // table ends the search with no rows read.
                                for (int i = section.Body.ChildObjects.IndexOf(paragraph) + 1; i < section.Body.ChildObjects.Count; i++)
                                {
                                    var nextChild = section.Body.ChildObjects[i];

                                    if (nextChild is Spire.Doc.Table table)
                                    {
                                        // Row 0 is taken as the header and skipped.
                                        for (int rowIndex = 1; rowIndex < table.Rows.Count; rowIndex++)
                                        {
                                            TableRow row = table.Rows[rowIndex];
                                            // Rows with fewer than six cells are skipped and extra
                                            // cells are ignored. Only the first paragraph of each
                                            // cell is read, and numeric columns without a number
                                            // become 0 through ParseDouble.
                                            if (row.Cells.Count >= 6)
                                            {
                                                SoilLayer layer = new SoilLayer
                                                {
                                                    LayerNo = row.Cells[0].Paragraphs[0].Text.Trim(),
                                                    SoilType = row.Cells[1].Paragraphs[0].Text.Trim(),
                                                    SoilThickness = ParseDouble(row.Cells[2].Paragraphs[0].Text.Trim()),
                                                    SoilDensity = ParseDouble(row.Cells[3].Paragraphs[0].Text.Trim()),
                                                    Soil_C = ParseDouble(row.Cells[4].Paragraphs[0].Text.Trim()),
                                                    Soil_fai = ParseDouble(row.Cells[5].Paragraphs[0].Text.Trim())
                                                };
                                                soilDataList.Add(layer);
                                                recordProcessed++;
                                            }
                                        }
                                        // Only the first table after the heading is read.
                                        break;
                                    }
                                    else if (nextChild is Paragraph p && !string.IsNullOrWhiteSpace(p.Text))
                                    {
                                        break;
                                    }
                                }
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from loading or reading is shown to the user instead of thrown,
                // and the count reached so far is returned.
                MessageBox.Show($"读取 Word 文档时发生错误：{ex.Message}");
            }

            return recordProcessed;
        }
        /// <summary>
        /// Converts cell text to a number, falling back to the first numeric run when the whole
        /// string does not parse, and to 0 when there is none. Example: "18.5" parses directly to
        /// 18.5; "约20kPa" fails the direct parse and the pattern finds "20"; "—" gives 0.
        /// double.TryParse uses the current culture.
        /// </summary>
        private static double ParseDouble(string v)
        {
            if (string.IsNullOrWhiteSpace(v)) return 0d;
            v = v.Trim();
            if (double.TryParse(v, out double d)) return d;
            // The pattern accepts a leading sign and a bare fraction such as ".5". Only the first
            // match is used, so "3~5" gives 3.
            var m = System.Text.RegularExpressions.Regex.Match(v, @"[-+]?\d*\.?\d+");
            if (m.Success && double.TryParse(m.Value, out d)) return d;
            return 0d;

        }
        /// <summary>
        /// Converts a length with an optional unit to whole millimetres. m or 米 multiply by 1000,
        /// cm or 厘米 by 10, and any other unit or none counts as millimetres. Example: "1.2m" gives
        /// 1200, "25 cm" gives 250, "800" gives 800. Math.Round rounds halves to even, so "12.5mm"
        /// gives 12 and "13.5mm" gives 14.
        /// </summary>
        public static int ParseMeasurementToMm(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return 0;
            text = text.Trim();
            // The number must start the text, and letters or CJK characters right after it, with
            // optional spaces between, form the unit. "2kN" is therefore taken as 2 mm.
            var match = System.Text.RegularExpressions.Regex.Match(text, @"^(-?\d+(?:\.\d+)?)\s*([a-zA-Z\u4e00-\u9fa5]+)?");
            if (match.Success && double.TryParse(match.Groups[1].Value, out double num))
            {
                string unit = match.Groups[2].Success ? match.Groups[2].Value.Trim() : "";
                if (unit.Equals("m", StringComparison.OrdinalIgnoreCase) || unit == "米")
                    num *= 1000;
                else if (unit.Equals("cm", StringComparison.OrdinalIgnoreCase) || unit == "厘米")
                    num *= 10;
                // mm / 毫米 / 无单位 按 mm
                return (int)Math.Round(num);
            }
            // Text that does not start with a number, such as "Φ609", falls back to the first
            // number found anywhere, with no unit conversion: 609.
            return (int)Math.Round(ParseDouble(text));
        }
        /// <summary>
        /// Same heading-then-table search as the soil reader, keyed on a paragraph containing "放坡".
        /// Each data row with at least three cells gives height, width and platform width from
        /// columns 0 to 2.
        /// </summary>
        public static int ReadFromWordGetSlopeInf(string filePath,IList<SlopeInfo> slopeDataList)
        {
            int recordProcessed = 0;
            if (slopeDataList == null)
            {
                MessageBox.Show("放坡数据容器未初始化。");
                return 0;
            }
            slopeDataList.Clear();

            try
            {
                using (Document doc = new Document())
                {
                    doc.LoadFromFile(filePath);
                    foreach (Section section in doc.Sections)
                    {
                        foreach (var childObj in section.Body.ChildObjects)
                        {
                            if (childObj is Paragraph paragraph && paragraph.Text.Contains("放坡"))
                            {
                                for (int i = section.Body.ChildObjects.IndexOf(paragraph) + 1; i < section.Body.ChildObjects.Count; i++)
                                {
                                    var nextChild = section.Body.ChildObjects[i];

                                    if (nextChild is Spire.Doc.Table table)
                                    {
                                        for (int rowIndex = 1; rowIndex < table.Rows.Count; rowIndex++)
                                        {
                                            TableRow row = table.Rows[rowIndex];
                                            if (row.Cells.Count >= 3)
                                            {
                                                SlopeInfo layer = new SlopeInfo
                                                {
                                                    SlopeHeight = ParseDouble(row.Cells[0].Paragraphs[0].Text.Trim()),
                                                    SlopeWidth = ParseDouble(row.Cells[1].Paragraphs[0].Text.Trim()),
                                                    PlatformWidth = ParseDouble(row.Cells[2].Paragraphs[0].Text.Trim())
                                                };
                                                slopeDataList.Add(layer);
                                                recordProcessed++;
                                            }
                                        }
                                        break;
                                    }
                                    else if (nextChild is Paragraph p && !string.IsNullOrWhiteSpace(p.Text))
                                    {
                                        break;
                                    }
                                }
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"读取 Word 文档时发生错误：{ex.Message}");
            }

            return recordProcessed;
        }
        /// <summary>
        /// Same heading-then-table search keyed on "坑内加固". Column 0 of each data row is not read
        /// and columns 1 to 3 give depth, thickness and width, so rows need at least four cells.
        /// </summary>
        public static int ReadFromWordGetRFInf(string filePath,IList<ReinforcementInfo> reinforcementDataList)
        {
            int recordProcessed = 0;
            if (reinforcementDataList == null)
            {
                MessageBox.Show("加固数据容器未初始化。");
                return 0;
            }
            reinforcementDataList.Clear();

            try
            {
                using (Document doc = new Document())
                {
                    doc.LoadFromFile(filePath);

                    foreach (Section section in doc.Sections)
                    {
                        foreach (var childObj in section.Body.ChildObjects)
                        {
                            if (childObj is Paragraph paragraph && paragraph.Text.Contains("坑内加固"))
                            {
                                for (int i = section.Body.ChildObjects.IndexOf(paragraph) + 1; i < section.Body.ChildObjects.Count; i++)
                                {
                                    var nextChild = section.Body.ChildObjects[i];
                                    
                                    if (nextChild is Spire.Doc.Table table)
                                    {
                                        for (int rowIndex = 1; rowIndex < table.Rows.Count; rowIndex++)
                                        {
                                            TableRow row = table.Rows[rowIndex];
                                            if (row.Cells.Count >= 4)
                                            {
                                                ReinforcementInfo layer = new ReinforcementInfo
                                                {
                                                    ReinforcementDepth = ParseDouble(row.Cells[1].Paragraphs[0].Text.Trim()),
                                                    ReinforcementThickness = ParseDouble(row.Cells[2].Paragraphs[0].Text.Trim()),
                                                    ReinforcementWidth = ParseDouble(row.Cells[3].Paragraphs[0].Text.Trim())
                                                };
                                                reinforcementDataList.Add(layer);
                                                recordProcessed++;
                                            }
                                        }
                                        break;
                                    }
                                    else if (nextChild is Paragraph p && !string.IsNullOrWhiteSpace(p.Text))
                                    {
                                        break;
                                    }
                                }
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"读取 Word 文档时发生错误：{ex.Message}");
            }

            return recordProcessed;
        }
        /// <summary>
        /// Reads the support list under the first paragraph containing "支撑和锚杆"; columns 1 and 2
        /// give depth and elevation, and column 0 is not read. It then scans the document again for
        /// member detail tables and matches them to support rows in order. That sets each support's
        /// SupportType and appends to the optional concrete and steel parameter lists. Those lists
        /// are cleared up front even when no support list is found. The return value counts support
        /// rows only.
        /// </summary>
        public static int ReadFromWordGetSupportInf(string filePath,IList<SupportingInfo> supportingDataList,IList<ConcreteSupportParams> concreteSupportParamsList=null,IList<CircularSteelSupportParams> circularSteelSupportParamsList=null)
        {
            int recordProcessed = 0;
            if (supportingDataList == null)
            {
                MessageBox.Show("支撑数据容器未初始化。");
                return 0;
            }
            supportingDataList.Clear();

            if (concreteSupportParamsList != null)
                concreteSupportParamsList.Clear();
            if (circularSteelSupportParamsList != null)
                circularSteelSupportParamsList.Clear();

            try
            {
                using (Document doc = new Document())
                {
                    doc.LoadFromFile(filePath);

                    foreach (Section section in doc.Sections)
                    {
                        foreach (var childObj in section.Body.ChildObjects)
                        {
                            if (childObj is Paragraph paragraph && paragraph.Text.Contains("支撑和锚杆"))
                            {
                                for (int i = section.Body.ChildObjects.IndexOf(paragraph) + 1; i < section.Body.ChildObjects.Count; i++)
                                {
                                    var nextChild = section.Body.ChildObjects[i];

                                    if (nextChild is Spire.Doc.Table table)
                                    {
                                        for (int rowIndex = 1; rowIndex < table.Rows.Count; rowIndex++)
                                        {
                                            TableRow row = table.Rows[rowIndex];
                                            if (row.Cells.Count >= 3)
                                            {
                                                SupportingInfo layer = new SupportingInfo
                                                {
                                                    SupportingDepth = ParseDouble(row.Cells[1].Paragraphs[0].Text.Trim()),
                                                    SupportingElevation = ParseDouble(row.Cells[2].Paragraphs[0].Text.Trim())
                                                };
                                                supportingDataList.Add(layer);
                                                recordProcessed++;
                                            }
                                        }
                                        // 继续查找支撑构件详细信息表
                                        if (supportingDataList != null)
                                        {
                                            // supIdx is the index of the next support row to
                                            // receive a detail table and starts at 0 for each
                                            // support list handled. pastSupportList turns true
                                            // once the scan reaches that list table.
                                            int supIdx = 0;
                                            bool pastSupportList = false;
                                            // This scan restarts from the first section and covers
                                            // the whole document, apart from where the outer loops
                                            // stand.
                                            foreach (Section sec2 in doc.Sections)
                                            {
                                                foreach (var child in sec2.Body.ChildObjects)
                                                {
                                                    if (child is Spire.Doc.Table tab)
                                                    {
                                                        if (tab == table)
                                                        {
                                                            pastSupportList = true;
                                                            continue;
                                                        }
                                                        if (!pastSupportList) continue;
                                                        // Stops at the first cell whose first paragraph is
                                                        // exactly "序号", so the rest of the table is not
                                                        // searched after a hit.
                                                        bool hasHeaderSeq = false;
                                                        foreach (TableRow r in tab.Rows)
                                                        {
                                                            foreach (TableCell c in r.Cells)
                                                            {
                                                                if (c.Paragraphs[0].Text.Trim() == "序号")
                                                                {
                                                                    hasHeaderSeq = true;
                                                                    break;
                                                                }
                                                            }
                                                            if (hasHeaderSeq) break;
                                                        }
                                                        // Any table in the document counts as a member
                                                        // detail table if some cell reads exactly "序号" and
                                                        // it has at least 10 rows. Tables are taken in
                                                        // document order across all sections. Only tables
                                                        // after the support list table are considered;
                                                        // that table and those before it are passed over. The nth such
                                                        // table applies to the nth support row, and tables
                                                        // beyond the support count are ignored.
                                                        if (hasHeaderSeq && tab.Rows.Count >= 10 && supIdx < supportingDataList.Count)
                                                        {
                                                            // Row positions are fixed: the second cell of row 6
                                                            // (0-based) names the type, and rows 7 to 9 hold the
                                                            // type-specific values. An exception here is
                                                            // swallowed before supIdx is advanced, so the next
                                                            // qualifying table applies to the same support row
                                                            // again.
                                                            try
                                                            {
                                                                string supType = string.Empty;
                                                                if (tab.Rows.Count >= 7 && tab.Rows[6].Cells.Count >= 2)
                                                                    supType = tab.Rows[6].Cells[1].Paragraphs[0].Text.Trim();
                                                                var support = supportingDataList[supIdx];
                                                                // A type containing "混凝土" is stored as concrete. Row
                                                                // 7 gives the grade text, and rows 8 and 9 give
                                                                // height and width in millimetres; "0.8m" and "800"
                                                                // both become 800.
                                                                if (supType.Contains("混凝土"))
                                                                {
                                                                    support.SupportType = "混凝土";
                                                                    string grade = string.Empty;
                                                                    if (tab.Rows.Count >= 8 && tab.Rows[7].Cells.Count >= 2)
                                                                        grade = tab.Rows[7].Cells[1].Paragraphs[0].Text.Trim();
                                                                    int len = 0;
                                                                    if (tab.Rows.Count >= 9 && tab.Rows[8].Cells.Count >= 2)
                                                                        len = ParseMeasurementToMm(tab.Rows[8].Cells[1].Paragraphs[0].Text.Trim());
                                                                    int wid = 0;
                                                                    if (tab.Rows.Count >= 10 && tab.Rows[9].Cells.Count >= 2)
                                                                        wid = ParseMeasurementToMm(tab.Rows[9].Cells[1].Paragraphs[0].Text.Trim());
                                                                    // 写入砼支撑参数列表（若提供）
                                                                    if (concreteSupportParamsList != null)
                                                                    {
                                                                        // Entries are appended per concrete table. The nth
                                                                        // entry belongs to the nth concrete table, which
                                                                        // matches the nth support only when no other type
                                                                        // comes before it.
                                                                        var cp = new ConcreteSupportParams { Height = len, Width = wid, ConcreteGrade = grade };
                                                                        concreteSupportParamsList.Add(cp);
                                                                    }
                                                                }
                                                                else if (supType.Contains("钢管"))
                                                                {
                                                                    // A type containing "钢管" is stored as "钢支撑". Row 7
                                                                    // holds the diameter text, row 8 the wall thickness
                                                                    // in millimetres and row 9 the member count.
                                                                    support.SupportType = "钢支撑";
                                                                    string diaRaw = string.Empty;
                                                                    if (tab.Rows.Count >= 8 && tab.Rows[7].Cells.Count >= 2)
                                                                        diaRaw = tab.Rows[7].Cells[1].Paragraphs[0].Text.Trim();
                                                                    int wall = 0;
                                                                    if (tab.Rows.Count >= 9 && tab.Rows[8].Cells.Count >= 2)
                                                                        wall = ParseMeasurementToMm(tab.Rows[8].Cells[1].Paragraphs[0].Text.Trim());
                                                                    // Count stays 1 unless row 9 is a plain integer from
                                                                    // 1 to 9999; "2根" does not parse and gives 1.
                                                                    int cnt = 1;
                                                                    if (tab.Rows.Count >= 10 && tab.Rows[9].Cells.Count >= 2)
                                                                    {
                                                                        if (int.TryParse(tab.Rows[9].Cells[1].Paragraphs[0].Text.Trim(), out int tmpCnt) && tmpCnt >= 1 && tmpCnt <= 9999)
                                                                            cnt = tmpCnt;
                                                                    }
                                                                    if (circularSteelSupportParamsList != null)
                                                                    {
                                                                        var sp = new CircularSteelSupportParams
                                                                        {
                                                                            WallThickness = wall,
                                                                            Count = cnt
                                                                        };
                                                                        if (!string.IsNullOrEmpty(diaRaw))
                                                                        {
                                                                            // Diameter is the first run of digits in the raw
                                                                            // text with no unit conversion, so "Φ609×16" gives
                                                                            // 609. Text with no digit leaves Diameter at its
                                                                            // default.
                                                                            var dmMatch = System.Text.RegularExpressions.Regex.Match(diaRaw, @"\d+");
                                                                            if (dmMatch.Success)
                                                                                sp.Diameter = int.Parse(dmMatch.Value);
                                                                        }
                                                                        circularSteelSupportParamsList.Add(sp);
                                                                    }
                                                                }
                                                                // Tables whose type cell matches neither keyword
                                                                // still use up a support row. That support's
                                                                // SupportType stays unchanged and neither parameter
                                                                // list grows.
                                                                supIdx++;
                                                            }
                                                            catch (Exception) { }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // Only the first table after the heading is treated as the
                                        // support list.
                                        break;

                                    }
                                    else if (nextChild is Paragraph p && !string.IsNullOrWhiteSpace(p.Text))
                                    {
                                        break;
                                    }
                                }
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"读取 Word 文档时发生错误：{ex.Message}");
            }

            return recordProcessed;
        }
        public static int ReadFromWordGetSupportInf(string filePath,IList<SupportingInfo> supportingDataList)
        {
            // Reads the support list and sets support types from the detail tables, but passes no
            // parameter lists, so no concrete or steel parameters are collected.
            return ReadFromWordGetSupportInf(filePath, supportingDataList, null, null);
        }

    }
}
