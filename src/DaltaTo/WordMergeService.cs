/*
 * Builds one merged Word report from several input files using Spire.Doc. MergeAndFormatFiles
 * starts a new document with a centred single-column title page, then for each input either
 * imports the file through FileImportService and copies every resulting section into a fresh A3
 * landscape two-column section under a numbered profile heading, or, when the path is empty or
 * missing, adds such a section holding placeholder text. After all inputs are added,
 * ApplyFinalFormatting walks every top-level paragraph and table to unify line spacing, sizes,
 * fonts, picture widths and table layout, and ResetCalculationBookTitleFontSize then restores the
 * title and heading styles that pass overwrote. Picture and table widths come from
 * CalculateColumnWidth, which uses the constants declared at the top.
 */
using System;
using System.IO;
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using MyTool.MergeText.FileProcessing;

namespace DaltaTo
{
    /// <summary>
    /// Word文档合并服务类
    /// </summary>
    public static class WordMergeService
    {
        // A3尺寸
        private const float A3WidthMm = 297f;
        /// <summary>
        /// In landscape the 420 mm side is the page width, which is how CalculateColumnWidth uses
        /// this value.
        /// </summary>
        private const float A3HeightMm = 420f;
        
        // 双栏参数
        private const float ColumnSpacing = 20f;
        /// <summary>
        /// ColumnCount sets the number of columns in every profile section and is also the divisor
        /// in CalculateColumnWidth, which subtracts ColumnCount − 1 gaps before dividing.
        /// </summary>
        private const int ColumnCount = 2;
        
        // 页边距（25.4mm = 1英寸）
        private const float MarginMm = 25.4f;
        
        // 1mm = 2.83465点
        private const float PointsPerMm = 2.83465f;

        /// <summary>
        /// 合并文件并应用格式设置（使用新的文件处理架构）
        /// </summary>
        /// <param name="filePaths">文件路径数组</param>
        /// <param name="profileNames">剖面名数组</param>
        /// <param name="fileTypes">文件种类数组</param>
        /// <param name="outputFilePath">输出文件路径</param>
        public static void MergeAndFormatFiles(string[] filePaths, string[] profileNames, FileType[] fileTypes, string outputFilePath)
        {
            // Any exception during the whole merge is logged and rethrown wrapped in a new
            // Exception whose message starts with the merge-failed text; the output file is
            // written only if every step before SaveToFile succeeds.
            try
            {
                // 1. 创建新文档
                Document mergedDocument = new Document();
                
                // 2. 创建计算书首页（标题）
                AddCalculationBookHeader(mergedDocument);
                
                // 3. 创建文件导入服务
                FileImportService importService = new FileImportService();
                
                // 4. 添加每个文件（带剖面名）- 使用新的架构处理
                int profileIndex = 1; // 剖面序号，从1开始
                // profileIndex counts headings, not inputs: it grows once per copied section and
                // once per placeholder, while a failed import adds nothing. For example, a
                // two-section file, then a missing path, then a one-section file give headings
                // 1.1, 1.2, 1.3 and 1.4.
                for (int i = 0; i < filePaths.Length; i++)
                {
                    string filePath = filePaths[i];
                    // profileNames may be shorter than filePaths; a missing entry becomes empty,
                    // which AddProfileNameHeader turns into a generated name.
                    string profileName = i < profileNames.Length ? profileNames[i] : "";
                    // A missing fileTypes entry falls back to Qimingxing; the value goes through
                    // int and back, so an existing entry arrives unchanged. It is used only for
                    // the placeholder label.
                    FileType fileType = (FileType)(i < fileTypes.Length ? (int)fileTypes[i] : (int)FileType.Qimingxing);
                    
                    // Only an existing file is imported; an empty path or one that does not exist
                    // gets a placeholder section instead, so it still takes a heading number.
                    if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                    {
                        // 使用新的架构处理文件（自动表格转图片、识别处理等）
                        ProcessingResult result = importService.ImportFile(filePath);
                        // Every section of the processed document gets its own new section and its
                        // own numbered heading, all carrying the same profileName.
                        if (result.Success)
                        {
                            // 将处理后的文档内容添加到合并文档中
                            foreach (Section section in result.ProcessedDocument.Sections)
                            {
                                // 创建新节
                                Section newSection = mergedDocument.AddSection();
                                
                                // 设置A3横向双栏布局
                                newSection.PageSetup.PageSize = PageSize.A3;
                                // Every profile section gets A3 landscape, two columns and 70.875
                                // pt margins on all sides, about 25 mm, set as point literals
                                // rather than from MarginMm; the placeholder branch below repeats
                                // the same setup so all profile pages share one layout.
                                newSection.PageSetup.Orientation = PageOrientation.Landscape;
                                
                                // 设置双栏布局，列间距20pt
                                newSection.Columns.Populate(ColumnCount, ColumnSpacing);
                                
                                // 设置页边距（约25mm）
                                newSection.PageSetup.Margins.Top = 70.875f;
                                newSection.PageSetup.Margins.Bottom = 70.875f;
                                newSection.PageSetup.Margins.Left = 70.875f;
                                newSection.PageSetup.Margins.Right = 70.875f;
                                
                                // 添加剖面名作为标题
                                AddProfileNameHeader(newSection, profileName, profileIndex);
                                
                                // 复制section内容（使用克隆保留所有格式）
                                foreach (DocumentObject obj in section.Body.ChildObjects)
                                {
                                    // Each body object is cloned into the new section after the
                                    // heading paragraph, so the imported document's own objects
                                    // stay where they are.
                                    newSection.Body.ChildObjects.Add(obj.Clone());
                                }
                                
                                profileIndex++; // 增加剖面序号
                            }
                        }
                        else
                        {
                            // 处理失败，记录警告并跳过
                            Logger.Instance.Warning($"文件导入失败，跳过: {filePath}, 原因: {result.ErrorMessage}");
                        }
                    }
                    else
                    {
                        // 添加占位段落（如果文件路径为空或文件不存在）
                        Section section = mergedDocument.AddSection();
                        section.PageSetup.PageSize = PageSize.A3;
                        section.PageSetup.Orientation = PageOrientation.Landscape;
                        section.Columns.Populate(ColumnCount, ColumnSpacing);
                        section.PageSetup.Margins.Top = 70.875f;
                        section.PageSetup.Margins.Bottom = 70.875f;
                        section.PageSetup.Margins.Left = 70.875f;
                        section.PageSetup.Margins.Right = 70.875f;
                        
                        // 添加剖面名
                        AddProfileNameHeader(section, profileName, profileIndex);
                        
                        AddPlaceholderContent(section, fileType);
                        
                        profileIndex++;
                    }
                }
                
                // 5. 应用格式标准化（统一字体字号、调整表格与图片大小等）
                ApplyFinalFormatting(mergedDocument);
                
                // 6. 保存文件
                mergedDocument.SaveToFile(outputFilePath, FileFormat.Docx);
                
                Logger.Instance.Info($"文档合并成功: {outputFilePath}");
            }
            catch (System.Exception ex)
            {
                Logger.Instance.Error($"合并文档失败", ex);
                throw new Exception($"合并文档失败: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// 添加占位内容（保留功能，但主要使用新架构处理文件）
        /// </summary>
        private static void AddPlaceholderContent(Section section, FileType fileType)
        {
            // 添加标题段落
            Paragraph titlePara = section.Body.AddParagraph();
            // Any type other than Qimingxing gets the second label; there is no unknown case here.
            string fileTypeName = fileType == FileType.Qimingxing ? "启明星" : "理正";
            TextRange titleRange = titlePara.AppendText($"【{fileTypeName}计算书】");
            titleRange.CharacterFormat.Bold = true;
            titleRange.CharacterFormat.FontSize = 12f;
            titleRange.CharacterFormat.FontNameAscii = "Times New Roman";
            titleRange.CharacterFormat.FontNameFarEast = "SimSun";
            titlePara.Format.LineSpacing = 15f;
            titlePara.Format.LineSpacingRule = LineSpacingRule.Multiple;
            titlePara.Format.AfterSpacing = 10f;
            
            // 添加内容段落
            Paragraph contentPara = section.Body.AddParagraph();
            TextRange contentRange = contentPara.AppendText("此计算书内容待补充。");
            contentRange.CharacterFormat.FontSize = 10.5f; // 顶级标题之下的正文：10.5pt
            contentRange.CharacterFormat.FontNameAscii = "Times New Roman";
            contentRange.CharacterFormat.FontNameFarEast = "SimSun";
            contentPara.Format.LineSpacing = 15f;
            contentPara.Format.LineSpacingRule = LineSpacingRule.Multiple;
        }

        /// <summary>
        /// 添加计算书首页（标题）
        /// </summary>
        private static void AddCalculationBookHeader(Document document)
        {
            // 创建首页section
            Section section = document.AddSection();
            
            // 设置A3横向布局
            section.PageSetup.PageSize = PageSize.A3;
            // Unlike the profile sections, the title section uses one column, and the Middle
            // vertical alignment set at the end centres the title on its page.
            section.PageSetup.Orientation = PageOrientation.Landscape;
            
            // 单栏布局
            section.Columns.Populate(1, 0f);
            
            // 设置页边距
            section.PageSetup.Margins.Top = 70.875f;
            section.PageSetup.Margins.Bottom = 70.875f;
            section.PageSetup.Margins.Left = 70.875f;
            section.PageSetup.Margins.Right = 70.875f;
            
            // 添加"计算书"标题（宋体，14pt，加粗）
            Paragraph titlePara = section.Body.AddParagraph();
            TextRange titleRange = titlePara.AppendText("计算书");
            titleRange.CharacterFormat.Bold = true;
            titleRange.CharacterFormat.FontNameAscii = "Times New Roman";
            titleRange.CharacterFormat.FontNameFarEast = "SimSun";
            titleRange.CharacterFormat.FontSize = 14f; // 14pt加粗
            titlePara.Format.HorizontalAlignment = HorizontalAlignment.Center;
            
            // 固定行距14磅
            titlePara.Format.LineSpacing = 14f;
            // The Exactly rule keeps the line at 14 pt and the 50 pt after-spacing leaves a gap
            // below; ApplyFinalFormatting later replaces this line spacing with 12 Multiple, and
            // the reset step restores only the character formatting, not the spacing.
            titlePara.Format.LineSpacingRule = LineSpacingRule.Exactly;
            titlePara.Format.AfterSpacing = 50f; // 50磅间距
            
            // 页面垂直居中（标题部分）
            section.PageSetup.VerticalAlignment = PageAlignment.Middle;
        }
        
        /// <summary>
        /// 添加剖面名标题
        /// </summary>
        /// <param name="section">文档节</param>
        /// <param name="profileName">剖面名</param>
        /// <param name="profileIndex">剖面序号（从1开始）</param>
        private static void AddProfileNameHeader(Section section, string profileName, int profileIndex)
        {
            // The number always begins with "1." followed by profileIndex, so with profileIndex 3
            // an empty name gives "1.3 剖面3" and the name "A-A" gives "1.3 A-A";
            // ResetCalculationBookTitleFontSize later finds these headings by that "1." prefix.
            Spire.Doc.Documents.Paragraph paragraph = section.Body.AddParagraph();
            
            // 格式：[序号] [剖面名]，例如 "1.1 剖面1"
            // 使用 profileIndex 来确保序号连续，而不是从 profileName 中提取
            string displayName = string.Format("1.{0} {1}", profileIndex, 
                string.IsNullOrEmpty(profileName) ? $"剖面{profileIndex}" : profileName);
            
            Spire.Doc.Fields.TextRange textRange = paragraph.AppendText(displayName);
            textRange.CharacterFormat.FontSize = 12f; // 12pt
            textRange.CharacterFormat.Bold = true; // 加粗
            textRange.CharacterFormat.FontNameAscii = "Times New Roman";
            textRange.CharacterFormat.FontNameFarEast = "SimSun";
            // These heading values hold until ApplyFinalFormatting sets every top-level paragraph
            // to 10.5 pt and line spacing 12; the reset step then restores 12 pt bold and the
            // fonts but not the line spacing, while the 10 pt after-spacing is never touched.
            paragraph.Format.LineSpacing = 15f; // 多倍行距15
            paragraph.Format.LineSpacingRule = Spire.Doc.LineSpacingRule.Multiple;
            paragraph.Format.AfterSpacing = 10f; // 段后10磅
        }

        /// <summary>
        /// 调整图片大小（保持宽高比，最大宽度为单栏宽度）
        /// </summary>
        private static void AdjustImageSizes(Document document)
        {
            try
            {
                // Only top-level body objects are visited: pictures in paragraphs and in tables
                // directly in each section body are resized, while nested content such as tables
                // inside table cells is not searched.
                float maxWidthPt = CalculateColumnWidth();
                
                foreach (var section in document.Sections)
                {
                    // 遍历段落中的图片
                    foreach (var obj in ((Section)section).Body.ChildObjects)
                    {
                        if (obj is Paragraph paragraph)
                        {
                            foreach (var para_obj in paragraph.ChildObjects)
                            {
                                if (para_obj is DocPicture picture)
                                {
                                    ResizePicture(picture, maxWidthPt);
                                }
                            }
                        }
                        else if (obj is Table table)
                        {
                            // 表格中的图片也要调整
                            AdjustTableImageSizes(table, maxWidthPt);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors in the walk itself are rethrown wrapped, but failures inside a table or a
                // single picture are swallowed by the inner helpers and never reach this catch.
                throw new Exception($"调整图片大小失败: {ex.Message}", ex);
            }
        }
        
        /// <summary>
        /// 调整表格中的图片大小
        /// </summary>
        private static void AdjustTableImageSizes(Table table, float targetWidth)
        {
            try
            {
                // Rows, cells and paragraphs are enumerated as objects and filtered by type, so
                // anything else in those collections is skipped; each picture directly inside a
                // cell paragraph is limited to the column width.
                foreach (var tableRow_obj in table.Rows)
                {
                    if (tableRow_obj is TableRow tableRow)
                    {
                        foreach (var cell_obj in tableRow.Cells)
                        {
                            if (cell_obj is TableCell cell)
                            {
                                foreach (var para_obj in cell.Paragraphs)
                                {
                                    if (para_obj is Paragraph paragraph)
                                    {
                                        foreach (var para_obj2 in paragraph.ChildObjects)
                                        {
                                            if (para_obj2 is DocPicture picture)
                                            {
                                                ResizePicture(picture, targetWidth);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // 表格中的图片处理失败，忽略
            }
        }
        
        /// <summary>
        /// 计算单栏宽度（双栏，去除页边距和列间距）
        /// </summary>
        private static float CalculateColumnWidth()
        {
            // 页面宽度：A3横向，按420mm计算
            float pageWidthPt = A3HeightMm * PointsPerMm;
            
            // 页边距：25.4mm
            float marginPt = MarginMm * PointsPerMm;
            
            // 列间距：按毫米换算
            float spacingMmPt = ColumnSpacing * PointsPerMm;
            
            // 栏宽 = (页面宽度 - 页边距 - 列间距) / 2
            float availableWidthPt = pageWidthPt - 2f * marginPt;
            // Worked numbers: the page is 420 × 2.83465 = 1190.6 pt, margins are 2 × 72.0 = 144.0
            // pt, and the spacing is 20 × 2.83465 = 56.7 pt. That gives (1046.6 − 56.7) / 2 ≈ 494.9
            // pt per column. ColumnSpacing is read as millimetres here.
            float spacingPt = spacingMmPt * (ColumnCount - 1);
            // The same result feeds picture resizing and table cell widths, so changing the page
            // constants changes both.
            return (availableWidthPt - spacingPt) / ColumnCount;
        }

        /// <summary>
        /// 调整单个图片大小
        /// </summary>
        private static void ResizePicture(DocPicture picture, float targetWidth)
        {
            // Pictures are only shrunk, never enlarged, and the height keeps the original ratio:
            // an 800 × 600 pt picture with a 494.9 pt target becomes 494.9 × 371.2 pt, while a 300
            // pt wide picture is left alone.
            try
            {
                // 获取原始尺寸
                float originalWidth = picture.Width;
                float originalHeight = picture.Height;
                
                // A zero or negative width or height gives no usable ratio, so such a picture is
                // left unchanged.
                if (originalWidth <= 0 || originalHeight <= 0)
                {
                    return; // 尺寸无效，跳过
                }
                
                // 如果宽度大于目标宽度，按比例缩放
                if (originalWidth > targetWidth)
                {
                    float aspectRatio = originalHeight / originalWidth;
                    float newHeight = targetWidth * aspectRatio;
                    
                    picture.Width = targetWidth;
                    picture.Height = newHeight;
                }
            }
            catch (Exception)
            {
                // 图片处理失败，忽略
            }
        }

        /// <summary>
        /// 统一基本文字的字号与字体
        /// </summary>
        private static void StandardizeFontSize(Document document)
        {
            // Text runs in top-level body paragraphs and in top-level tables are set to 10.5 pt
            // with fonts chosen by SetFontByLanguage; the title paragraph is recognised by its
            // trimmed text alone.
            try
            {
                float fontSize = 10.5f; // 基本文字和表格文字统一为10.5磅
                
                foreach (var section in document.Sections)
                {
                    foreach (var obj in ((Section)section).Body.ChildObjects)
                    {
                        if (obj is Paragraph paragraph)
                        {
                            // 跳过"计算书"标题（保持原字号）
                            string paraText = paragraph.Text.Trim();
                            // The match is exact after trimming, so a paragraph with any extra
                            // character beside the title text is resized like the rest.
                            if (paraText == "计算书")
                            {
                                continue;
                            }
                            
                            // 标准化所有文本的字体大小
                            foreach (var textObj in paragraph.ChildObjects)
                            {
                                if (textObj is TextRange textRange)
                                {
                                    // 标准化字号
                                    textRange.CharacterFormat.FontSize = fontSize;
                                    
                                    // 统一字体：数字和英文用Times New Roman，中文用宋体
                                    SetFontByLanguage(textRange);
                                }
                            }
                        }
                        else if (obj is Table table)
                        {
                            // 设置表格中的字体大小
                            StandardizeTableFontSize(table, fontSize);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"标准化字体大小失败: {ex.Message}", ex);
            }
        }
        
        /// <summary>
        /// 根据语言类型设置字体（数字/英文：Times New Roman，中文：宋体）
        /// </summary>
        private static void SetFontByLanguage(TextRange textRange)
        {
            // The ASCII font is always Times New Roman and the East Asian font always SimSun; only
            // the general FontName depends on content. For example, "坡比" or "H=5 高" get SimSun,
            // "Load" gets Times New Roman, and "3.5" matches neither test, so its FontName is left
            // as it was.
            try
            {
                string text = textRange.Text;
                // Null or empty text returns before any font is changed.
                if (string.IsNullOrEmpty(text))
                    return;
                
                // 检查是否包含中文、数字或英文
                bool hasChinese = ContainsChinese(text);
                bool hasEnglish = ContainsEnglish(text);
                
                // 设置ASCII字符（数字、英文）字体
                textRange.CharacterFormat.FontNameAscii = "Times New Roman";
                
                // 设置远东文本（中文）字体
                textRange.CharacterFormat.FontNameFarEast = "SimSun";
                
                // 如果文本主要是中文，设置主字体为中文
                if (hasChinese && !hasEnglish)
                {
                    textRange.CharacterFormat.FontName = "SimSun";
                }
                else if (!hasChinese && hasEnglish)
                {
                    // 纯英文
                    textRange.CharacterFormat.FontName = "Times New Roman";
                }
                else if (hasChinese && hasEnglish)
                {
                    // 混合文本，主字体设为中文
                    textRange.CharacterFormat.FontName = "SimSun";
                }
            }
            catch (Exception)
            {
                // 字体设置失败，忽略
            }
        }
        
        /// <summary>
        /// 检查文本是否包含中文
        /// </summary>
        private static bool ContainsChinese(string text)
        {
            foreach (char c in text)
            {
                // Only the CJK Unified Ideographs range 0x4E00–0x9FFF counts, so full-width
                // punctuation or ideographs from the extension blocks do not make text Chinese
                // here.
                if (c >= 0x4E00 && c <= 0x9FFF)
                    return true;
            }
            return false;
        }
        
        /// <summary>
        /// 检查文本是否包含英文
        /// </summary>
        private static bool ContainsEnglish(string text)
        {
            foreach (char c in text)
            {
                // Only unaccented ASCII letters count; digits and symbols are neither English nor
                // Chinese for these tests.
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z'))
                    return true;
            }
            return false;
        }
        
        /// <summary>
        /// 标准化表格中的字体大小
        /// </summary>
        private static void StandardizeTableFontSize(Table table, float fontSize)
        {
            try
            {
                // Each text run directly inside a cell paragraph gets the given size and the
                // language-based fonts; any exception silently ends work on the rest of this table
                // and the caller is not told.
                foreach (var tableRow_obj in table.Rows)
                {
                    if (tableRow_obj is TableRow tableRow)
                    {
                        foreach (var cell_obj in tableRow.Cells)
                        {
                            if (cell_obj is TableCell cell)
                            {
                                foreach (var para_obj in cell.Paragraphs)
                                {
                                    if (para_obj is Paragraph paragraph)
                                    {
                                        foreach (var para_obj2 in paragraph.ChildObjects)
                                        {
                                            if (para_obj2 is TextRange textRange)
                                            {
                                                // 设置表格中文字大小
                                                textRange.CharacterFormat.FontSize = fontSize;
                                                // 统一字体
                                                SetFontByLanguage(textRange);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // 表格处理失败，忽略
            }
        }

        /// <summary>
        /// 删除首页（单节文档删除分页符之前的首页段落和表格，多节文档删除第一节）
        /// </summary>
        private static void RemoveFirstPage(Document document)
        {
            try
            {
                // A document with no sections is left untouched.
                if (document.Sections.Count == 0)
                    return;
                
                // 如果只有一个section，删除第一个分页符之前的段落和表格
                if (document.Sections.Count == 1)
                {
                    Section firstSection = document.Sections[0];
                    // Kept objects are collected as clones in a section of a separate Document, so
                    // the original section's children are not changed while they are being
                    // enumerated.
                    Section newSection = new Document().AddSection(); // 创建临时section用于保存需要保留的内容
                    
                    // foundHeading becomes true at the first paragraph that has PageBreakBefore or
                    // contains a page break; that paragraph itself is dropped and every object
                    // after it is kept.
                    bool foundHeading = false;
                    
                    foreach (DocumentObject obj in firstSection.Body.ChildObjects)
                    {
                        if (!foundHeading)
                        {
                            if (obj is Paragraph paragraph)
                            {
                                // 检查是否有分页符（通常分页符表示首页结束）
                                if (paragraph.Format.PageBreakBefore || IsPageBreak(paragraph))
                                {
                                    foundHeading = true;
                                    continue; // 跳过分页符本身
                                }
                                
                                // Before that point every paragraph and table is dropped, and any
                                // other kind of body object is kept; if no page break exists at
                                // all, no paragraph or table survives.
                                continue; // 跳过首页段落
                            }
                            else if (obj is Table)
                            {
                                continue; // 跳过首页表格
                            }
                        }
                        
                        // 添加内容到新section
                        newSection.Body.ChildObjects.Add(obj.Clone());
                    }
                    
                    // 清除原始内容并使用新内容
                    document.Sections.Clear();
                    // The rebuilt document holds one new section with the kept content cloned
                    // again; the original section's page setup is not copied to it.
                    Section finalSection = document.AddSection();
                    foreach (DocumentObject obj in newSection.Body.ChildObjects)
                    {
                        finalSection.Body.ChildObjects.Add(obj.Clone());
                    }
                }
                else
                {
                    // 多个section：删除第一个section
                    document.Sections.RemoveAt(0);
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"删除第一页失败: {ex.Message}", ex);
            }
        }
        
        /// <summary>
        /// 检查段落是否包含分页符
        /// </summary>
        private static bool IsPageBreak(Paragraph paragraph)
        {
            // Only a Break among the paragraph's direct children whose type is PageBreak counts;
            // line or column breaks do not.
            foreach (var para_obj in paragraph.ChildObjects)
            {
                if (para_obj is Spire.Doc.Break breakObj)
                {
                    if (breakObj.BreakType == BreakType.PageBreak)
                        return true;
                }
            }
            return false;
        }


        /// <summary>
        /// 统一表格线粗（0.5磅）、行距、表格宽度
        /// </summary>
        private static void FormatTables(Document document)
        {
            try
            {
                // Only tables at the top level of each section body are formatted, with the same
                // values ApplyFinalFormatting passes: 9 pt text, an 18 pt minimum row height and 5
                // pt padding.
                float maxWidth = CalculateColumnWidth();
                float tableFontSize = 9f; // 顶级标题之下的表格：9pt
                float rowHeight = 18f;
                float cellPadding = 5f;
                
                foreach (var section in document.Sections)
                {
                    foreach (var obj in ((Section)section).Body.ChildObjects)
                    {
                        if (obj is Table table)
                        {
                            FormatTable(table, maxWidth, tableFontSize, rowHeight, cellPadding);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"格式化表格失败: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// 格式化单个表格
        /// </summary>
        private static void FormatTable(Table table, float maxWidth, float fontSize, 
            float rowHeight, float cellPadding)
        {
            // Any failure in one table is swallowed, possibly leaving that table partly formatted,
            // and the caller moves on to the next table.
            try
            {
                // 计算列宽（根据实际列数调整）
                if (table.Rows.Count == 0)
                    return;
                
                // The column count comes from the first row, and every cell in every row gets
                // maxWidth divided by it. For example, 4 cells give 494.9 / 4 ≈ 123.7 pt each.
                int columnCount = table.Rows[0].Cells.Count;
                float columnWidth = maxWidth / columnCount;
                
                // 设置表格宽度
                table.PreferredWidth = new Spire.Doc.PreferredWidth(Spire.Doc.WidthType.Percentage, 100);
                
                // 设置行高
                foreach (TableRow row in table.Rows)
                {
                    // Both callers pass 18 pt; with the AtLeast type taller content still expands
                    // a row, but no row falls below this height.
                    row.Height = rowHeight;
                    // 设置为最小高度
                    row.HeightType = TableRowHeightType.AtLeast;
                    
                    // 设置单元格
                    foreach (TableCell cell in row.Cells)
                    {
                        // 设置垂直对齐为居中
                        cell.CellFormat.VerticalAlignment = VerticalAlignment.Middle;
                        
                        // 边框设置
                        cell.CellFormat.Borders.BorderType = Spire.Doc.Documents.BorderStyle.Single;
                        // Each cell's borders become single 0.5 pt lines; the table-level borders
                        // set after the loop use 1 pt.
                        cell.CellFormat.Borders.LineWidth = 0.5f; // 0.5磅表格线粗
                        
                        // 设置单元格内边距
                        cell.CellFormat.Paddings.Top = cellPadding;
                        cell.CellFormat.Paddings.Bottom = cellPadding;
                        cell.CellFormat.Paddings.Left = cellPadding;
                        cell.CellFormat.Paddings.Right = cellPadding;
                        
                        // 设置固定宽度
                        cell.SetCellWidth(columnWidth, Spire.Doc.CellWidthType.Point);
                        
                        // 设置行距
                        foreach (Paragraph paragraph in cell.Paragraphs)
                        {
                            // Cell paragraphs get line spacing 12 with the Multiple rule, the same
                            // as ApplyFinalFormatting gives body paragraphs, and each text run
                            // gets the table font size and the language-based fonts.
                            paragraph.Format.LineSpacing = 12f;
                            paragraph.Format.LineSpacingRule = Spire.Doc.LineSpacingRule.Multiple;
                            
                            // 设置表格中文字大小
                            foreach (var para_obj in paragraph.ChildObjects)
                            {
                                if (para_obj is TextRange textRange)
                                {
                                    textRange.CharacterFormat.FontSize = fontSize;
                                    SetFontByLanguage(textRange);
                                }
                            }
                        }
                    }
                }
                
                // 设置表格整体边框
                if (table.TableFormat.Borders != null)
                {
                    table.TableFormat.Borders.BorderType = Spire.Doc.Documents.BorderStyle.Single;
                    table.TableFormat.Borders.LineWidth = 1f;
                }
            }
            catch (Exception)
            {
                // 单个表格处理失败，跳过
            }
        }

        /// <summary>
        /// 统一文档列表（如"1.2.3"、"(a)(2)"）文字字号（10.5磅）及编号位置
        /// </summary>
        private static void StandardizeListNumbering(Document document)
        {
            // Every top-level paragraph, listed or not, has its text runs set to 10.5 pt with
            // language-based fonts; list paragraphs also get their current level's number position
            // set to ColumnSpacing, 20.
            try
            {
                float listFontSize = 10.5f; // 顶级标题之下的正文：10.5pt
                
                foreach (var section in document.Sections)
                {
                    foreach (var obj in ((Section)section).Body.ChildObjects)
                    {
                        if (obj is Paragraph paragraph)
                        {
                            // 检查是否有编号列表
                            if (paragraph.ListFormat != null && 
                                paragraph.ListFormat.CurrentListLevel != null)
                            {
                                // 设置编号位置
                                paragraph.ListFormat.CurrentListLevel.NumberPosition = ColumnSpacing;
                            }
                            
                            // 设置所有文本的字体大小
                            foreach (var textObj in paragraph.ChildObjects)
                            {
                                if (textObj is TextRange textRange)
                                {
                                    textRange.CharacterFormat.FontSize = listFontSize;
                                    SetFontByLanguage(textRange);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"标准化编号字体大小失败: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// 应用最终格式设置
        /// </summary>
        private static void ApplyFinalFormatting(Document document)
        {
            // Makes one pass over the top-level body objects of every section: paragraphs get line
            // spacing 12 with the Multiple rule, 10.5 pt text and language-based fonts, their
            // current list level gets the same size and fonts, and inline pictures are shrunk to
            // the column width; tables go to FormatTable with 9 pt text.
            try
            {
                // 统一字体大小设置
                float normalFontSize = 10.5f; // 顶级标题之下的正文：10.5pt
                float tableFontSize = 9f; // 顶级标题之下的表格：9pt
                float lineSpacing = 12f; // 单倍行距
                
                float maxWidth = CalculateColumnWidth();
                
                foreach (var section in document.Sections)
                {
                    // The title and profile heading paragraphs are caught by this pass too, which
                    // is why ResetCalculationBookTitleFontSize runs after the loop and not before
                    // it.
                    foreach (var obj in ((Section)section).Body.ChildObjects)
                    {
                        if (obj is Paragraph paragraph)
                        {
                            // 设置段落行距为单倍行距
                            paragraph.Format.LineSpacing = lineSpacing;
                            paragraph.Format.LineSpacingRule = LineSpacingRule.Multiple;
                            
                            // 标准化列表编号的字体大小
                            if (paragraph.ListFormat != null && 
                                paragraph.ListFormat.CurrentListLevel != null)
                            {
                                // These settings go on the list level's own character format,
                                // which is separate from the text runs handled in the next loop.
                                paragraph.ListFormat.CurrentListLevel.CharacterFormat.FontSize = normalFontSize;
                                paragraph.ListFormat.CurrentListLevel.CharacterFormat.FontNameAscii = "Times New Roman";
                                paragraph.ListFormat.CurrentListLevel.CharacterFormat.FontNameFarEast = "SimSun";
                            }
                            
                            // 设置所有文本的字号（应用统一字号）和字体
                            foreach (var textObj in paragraph.ChildObjects)
                            {
                                if (textObj is TextRange textRange)
                                {
                                    textRange.CharacterFormat.FontSize = normalFontSize;
                                    SetFontByLanguage(textRange);
                                }
                                else if (textObj is DocPicture picture)
                                {
                                    // 调整图片大小（保持宽高比，最大宽度为单栏宽度）
                                    ResizePicture(picture, maxWidth);
                                }
                            }
                        }
                        else if (obj is Table table)
                        {
                            // Pictures inside tables are not resized by this pass; only pictures
                            // directly in body paragraphs are.
                            FormatTable(table, maxWidth, tableFontSize, 18f, 5f);
                        }
                    }
                }
                
                // 计算书标题的字体大小保持14磅（在统一字号后重新设置）
                ResetCalculationBookTitleFontSize(document);
            }
            catch (Exception ex)
            {
                throw new Exception($"应用最终格式失败: {ex.Message}", ex);
            }
        }
        
        /// <summary>
        /// 重置计算书标题的字体大小为14磅（确保不被覆盖）
        /// </summary>
        private static void ResetCalculationBookTitleFontSize(Document document)
        {
            try
            {
                // Every section is scanned, not just the first, so the title is found wherever it
                // ends up.
                if (document.Sections.Count == 0)
                    return;
                
                // 遍历所有section，找到"计算书"标题段落
                foreach (var section in document.Sections)
                {
                    foreach (var obj in ((Section)section).Body.ChildObjects)
                    {
                        if (obj is Paragraph paragraph)
                        {
                            // Matching is by trimmed paragraph text: text exactly equal to the
                            // title gets 14 pt bold back, and text starting with "1." that
                            // contains the profile word or at least one space gets 12 pt bold
                            // back.
                            string paraText = paragraph.Text.Trim();
                            
                            // 识别计算书标题段落
                            if (paraText == "计算书")
                            {
                                // 遍历段落中的文本，确保字号为14磅
                                foreach (var textObj in paragraph.ChildObjects)
                                {
                                    if (textObj is TextRange textRange)
                                    {
                                        textRange.CharacterFormat.FontSize = 14f;
                                        textRange.CharacterFormat.Bold = true;
                                        textRange.CharacterFormat.FontNameAscii = "Times New Roman";
                                        textRange.CharacterFormat.FontNameFarEast = "SimSun";
                                    }
                                }
                            }
                            // 识别剖面标题段落
                            else if (paraText.StartsWith("1."))
                            {
                                // 这是剖面标题行（如"1.1 剖面1"）
                                // 检查段落中是否有文本包含"剖面"
                                if (paraText.Contains("剖面") || paraText.Split(' ').Length > 1)
                                {
                                    // 设置字体：12磅，加粗
                                    foreach (var textObj in paragraph.ChildObjects)
                                    {
                                        // This test also accepts any body paragraph such as "1.2
                                        // Soil parameters", since it starts with "1." and splits
                                        // into more than one part on spaces, so such text is
                                        // styled as a heading too.
                                        if (textObj is TextRange textRange)
                                        {
                                            textRange.CharacterFormat.FontSize = 12f;
                                            textRange.CharacterFormat.Bold = true;
                                            textRange.CharacterFormat.FontNameAscii = "Times New Roman";
                                            textRange.CharacterFormat.FontNameFarEast = "SimSun";
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"重置计算书标题字体大小失败: {ex.Message}", ex);
            }
        }
    }
}
