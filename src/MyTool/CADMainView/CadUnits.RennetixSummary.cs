/*
 * Builds a pile summary table in the drawing from a user selection of block references.
 * SummarizeRENNETIXBlocks prompts for the selection, column count, row height and column width.
 * Inside one transaction it reads each block whose name starts with RENNETIX into a
 * RENNETIXPileBlockInfo record holding its elevations, spacing and section texts. The records are
 * grouped into rows, with sub-blocks grouped under the name from GetMainBlockName, and written
 * into a new Table at a picked point in the current space. AdjustTableColumnWidths then sizes each
 * column from MeasureTextWidth estimates, after which the title row is deleted and the transaction
 * committed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;

namespace MyTool.CADMainView
{
    partial class CadUnits
    {
        /// <summary>
        /// 汇总HUW桩块信息到表格
        /// 限制：只汇总选择的HUW桩块的参数信息，不计算同一基坑的所有桩
        /// </summary>
        public static void SummarizeRENNETIXBlocks(Document doc, Database db, Editor ed)
        {
            // Any exception below is caught at the end and only reported on the command line. The
            // transaction sits in a using block, so an exception or an early return before Commit
            // leaves the drawing unchanged.
            try
            {
                ed.WriteMessage("\n=== HUW桩块汇总 ===");

                // 选择桩块
                PromptSelectionOptions selOpts = new PromptSelectionOptions();
                selOpts.MessageForAdding = "\n请选择HUW桩块";
                // The selection has no filter, so any entity type can be picked. Entities that are
                // not block references are dropped later, when the cast to BlockReference yields
                // null.
                PromptSelectionResult selRes = ed.GetSelection(selOpts);

                if (selRes.Status != PromptStatus.OK)
                {
                    ed.WriteMessage("\n未选择任何块。");
                    return;
                }

                // 获取选中的对象ID
                List<ObjectId> pileObjectIds = new List<ObjectId>();
                foreach (SelectedObject selObj in selRes.Value)
                {
                    if (selObj != null)
                    {
                        pileObjectIds.Add(selObj.ObjectId);
                    }
                }

                // 询问表格列数
                PromptIntegerOptions pio = new PromptIntegerOptions("\n请输入表格列数 (至少8列)")
                {
                    AllowNegative = false,
                    AllowZero = false,
                    DefaultValue = 8
                };
                PromptIntegerResult pir = ed.GetInteger(pio);

                // The prompt already rejects zero and negatives. This check adds the minimum of
                // eight because fixed content is written into columns 0 through 7 and the header
                // array has eight entries; any columns beyond the eighth stay empty.
                if (pir.Status != PromptStatus.OK || pir.Value < 8)
                {
                    ed.WriteMessage("\n表格列数必须至少为8列。");
                    return;
                }
                int columnCount = pir.Value;

                // 读取表格行高和列宽
                PromptDoubleOptions pdo = new PromptDoubleOptions("\n请输入表格行高")
                {
                    AllowNegative = false,
                    AllowZero = false,
                    DefaultValue = 375.0
                };
                PromptDoubleResult pdr = ed.GetDouble(pdo);

                // A cancelled or otherwise non-OK prompt ends the command here, before any
                // transaction is started, so nothing is drawn.
                if (pdr.Status != PromptStatus.OK)
                {
                    ed.WriteMessage("\n未输入有效的表格行高，使用默认行高375。");
                    return;
                }
                double rowHeight = pdr.Value;

                PromptDoubleOptions pdo2 = new PromptDoubleOptions("\n请输入表格列宽")
                {
                    AllowNegative = false,
                    AllowZero = false,
                    DefaultValue = 2500.0
                };
                PromptDoubleResult pdr2 = ed.GetDouble(pdo2);

                // Handled the same way as the row height: a non-OK status returns with the drawing
                // untouched.
                if (pdr2.Status != PromptStatus.OK)
                {
                    ed.WriteMessage("\n未输入有效的表格列宽，使用默认列宽2500。");
                    return;
                }
                double columnWidth = pdr2.Value;

                // 开始事务
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // 统计每种类型的桩块数量
                    Dictionary<string, int> pileTypeCounts = new Dictionary<string, int>();
                    
                    // 存储每个桩块的信息
                    List<RENNETIXPileBlockInfo> pileBlockInfos = new List<RENNETIXPileBlockInfo>();

                    // This counts only blocks whose names start with "RENNETIX", ignoring case. Non-RENNETIX
                    // selections are reported and skipped.
                    int pileBlockCount = 0;

                    // 读取每个桩块的信息（only selected blocks）
                    foreach (ObjectId objId in pileObjectIds)
                    {
                        // Opened read-only. The as-cast returns null for entities that are not
                        // block references, and these are skipped silently, unlike blocks with
                        // other names, which get a message.
                        BlockReference br = tr.GetObject(objId, OpenMode.ForRead) as BlockReference;
                        if (br == null) continue;

                        string blockName = br.Name;
                        // The prefix test ignores case, so names starting with rennetix or
                        // Rennetix also pass. Only blocks that pass are counted and summarized.
                        if (!blockName.StartsWith("RENNETIX", StringComparison.OrdinalIgnoreCase))
                        {
                            ed.WriteMessage($"\n跳过非HUW桩块: {blockName}");
                            continue; // 只处理以HUW开头的桩块
                        }

                        pileBlockCount++;

                        // 统计类型数量
                        if (!pileTypeCounts.ContainsKey(blockName))
                        {
                            pileTypeCounts[blockName] = 0;
                        }
                        pileTypeCounts[blockName]++;

                        // 检查是否为副块
                        bool isSubBlock = IsSubBlock(blockName);
                        // A sub-block records the main block name it belongs to, so that it can be
                        // grouped under that name later; for a main block the field simply repeats
                        // its own name.
                        string mainBlockName = isSubBlock ? GetMainBlockName(blockName) : blockName;

                        // Elevations start at 0.0 and the text fields at N/A. An elevation of
                        // exactly 0.0 is later treated as not read, both when computing the length
                        // and when filling the elevation columns.
                        RENNETIXPileBlockInfo pileInfo = new RENNETIXPileBlockInfo
                        {
                            BlockName = blockName,
                            PileTopElevation = 0.0,
                            PileBottomElevation = 0.0,
                            PileLength = "N/A",
                            Spacing = "N/A",
                            HTypeText = "N/A",
                            UTypeText = "N/A",
                            IsSubBlock = isSubBlock,
                            MainBlockName = mainBlockName
                        };

                        // 读取属性
                        foreach (ObjectId attId in br.AttributeCollection)
                        {
                            AttributeReference attRef = tr.GetObject(attId, OpenMode.ForRead) as AttributeReference;
                            if (attRef == null) continue;

                            // A null tag or value becomes an empty string, so the Trim calls below
                            // never run on null.
                            string tag = attRef.Tag ?? "";
                            string textValue = attRef.TextString ?? "";
                            // Tags are trimmed before comparison, so surrounding spaces still
                            // match. The comparison itself is exact and case-sensitive, and if a
                            // block carries two matching tag variants, the later attribute in the
                            // collection wins.
                            string t = tag.Trim();
                            string s = textValue.Trim();

                            // 读取桩顶标高
                            if (t == "桩顶标高" || t == "顶标高")
                            {
                                // TryParse uses the current culture. A value that fails to parse
                                // leaves the elevation at 0.0 and prints no message.
                                if (double.TryParse(s, out double topEl))
                                {
                                    pileInfo.PileTopElevation = topEl;
                                    ed.WriteMessage($"\n  ✓ 解析桩顶标高成功: {topEl}");
                                }
                            }
                            // 读取桩底标高
                            if (t == "桩底标高" || t == "底标高")
                            {
                                if (double.TryParse(s, out double bottomEl))
                                {
                                    pileInfo.PileBottomElevation = bottomEl;
                                    ed.WriteMessage($"\n  ✓ 解析桩底标高成功: {bottomEl}");
                                }
                            }
                            // 读取间距
                            if (t == "桩间距" || t == "间距" || t == "间距(mm)")
                            {
                                // An empty value keeps N/A, so empty and missing attributes end up
                                // in the same group.
                                pileInfo.Spacing = string.IsNullOrEmpty(s) ? "N/A" : s;
                                ed.WriteMessage($"\n  ✓ 解析间距: {pileInfo.Spacing}");
                            }
                            // 读取H型钢类型
                            if (t == "H型钢类型" || t == "H型钢")
                            {
                                pileInfo.HTypeText = string.IsNullOrEmpty(s) ? "N/A" : s;
                                ed.WriteMessage($"\n  ✓ 解析H型钢类型: {pileInfo.HTypeText}");
                            }
                            // 读取U型板桩类型
                            if (t == "U型板桩类型" || t == "U型板桩" || t == "U型桩")
                            {
                                pileInfo.UTypeText = string.IsNullOrEmpty(s) ? "N/A" : s;
                                ed.WriteMessage($"\n  ✓ 解析U型板桩类型: {pileInfo.UTypeText}");
                            }
                        }
                        
                        // 计算桩长
                        if (pileInfo.PileTopElevation != 0.0 && pileInfo.PileBottomElevation != 0.0)
                        {
                            // Worked example: top 10.5 and bottom -8.25 give 18.75, stored as the
                            // text "18.75". The length is kept as text so it can serve directly as
                            // a grouping key. If either elevation is 0.0, the length stays N/A.
                            double length = pileInfo.PileTopElevation - pileInfo.PileBottomElevation;
                            pileInfo.PileLength = length.ToString("F2");
                        }

                        // Every block that passes the name test is added, even one with no
                        // recognized attributes; such blocks form a group whose text fields are
                        // all N/A.
                        pileBlockInfos.Add(pileInfo);
                    }

                    // 只统计选择的HUW桩块，不计算其他未选择的桩
                    if (pileBlockCount == 0)
                    {
                        // Returning here disposes the transaction without Commit; nothing has been
                        // written yet.
                        ed.WriteMessage("\n未找到有效的HUW桩块。");
                        return;
                    }
                    
                    // 按类型分组统计（区分主块和副块）
                    // 先分离主块和副块
                    var mainBlocks = pileBlockInfos.Where(b => !b.IsSubBlock).ToList();
                    // Main blocks are grouped by their own name and sub-blocks by their main block
                    // name, each together with length, spacing and both section texts. Two piles
                    // with the same length but different elevations, say 10/2 and 12/4, fall into
                    // one row whose elevation columns show the first pile read.
                    var subBlocks = pileBlockInfos.Where(b => b.IsSubBlock).ToList();
                    
                    // 按照指定分组属性对主块进行分组：桩长、间距、H型钢类型、U型板桩类型
                    var mainBlockGroups = mainBlocks.GroupBy(attr => new 
                    { 
                        BlockName = attr.BlockName, 
                        PileLength = attr.PileLength, 
                        Spacing = attr.Spacing,
                        HTypeText = attr.HTypeText,
                        UTypeText = attr.UTypeText
                    })
                    .Select(g => new
                    {
                        BlockName = g.Key.BlockName,
                        PileLength = g.Key.PileLength,
                        Spacing = g.Key.Spacing,
                        HTypeText = g.Key.HTypeText,
                        UTypeText = g.Key.UTypeText,
                        Count = g.Count(),
                        TopElevation = g.First().PileTopElevation,
                        BottomElevation = g.First().PileBottomElevation,
                        IsSubBlock = false,
                        RepresentativeBlockName = g.Key.BlockName
                    })
                    .ToList();
                    
                    // 按照指定分组属性对副块进行分组：桩长、间距、H型钢类型、U型板桩类型
                    var subBlockGroups = subBlocks.GroupBy(attr => new 
                    { 
                        MainBlockName = attr.MainBlockName, 
                        PileLength = attr.PileLength, 
                        Spacing = attr.Spacing,
                        HTypeText = attr.HTypeText,
                        UTypeText = attr.UTypeText
                    })
                    .Select(g => new
                    {
                        BlockName = g.Key.MainBlockName,
                        PileLength = g.Key.PileLength,
                        Spacing = g.Key.Spacing,
                        HTypeText = g.Key.HTypeText,
                        UTypeText = g.Key.UTypeText,
                        Count = g.Count(),
                        TopElevation = g.First().PileTopElevation,
                        BottomElevation = g.First().PileBottomElevation,
                        IsSubBlock = true,
                        RepresentativeBlockName = g.OrderBy(x => x.BlockName).First().BlockName // 使用字母顺序第一个
                    })
                    .ToList();
                    
                    // 合并主块和副块组
                    var typeSummary = mainBlockGroups.Concat(subBlockGroups)
                        .OrderBy(x => x.BlockName) // 先按名称排序
                        .ToList();

                    // 提示用户选择插入点
                    PromptPointOptions ppo = new PromptPointOptions("\n选择插入点");
                    // The point is requested while the transaction is open. Cancelling returns
                    // before the table or any block record is created, and the transaction is
                    // discarded.
                    PromptPointResult ppr = ed.GetPoint(ppo);
                    if (ppr.Status != PromptStatus.OK)
                        return;

                    Point3d insertionPoint = ppr.Value;

                    // 创建表格
                    Autodesk.AutoCAD.DatabaseServices.Table table = new Autodesk.AutoCAD.DatabaseServices.Table();
                    // The table uses the drawing's current table style. The entered row height and
                    // column width are applied uniformly here, but the column widths are
                    // recalculated later by AdjustTableColumnWidths.
                    table.TableStyle = db.Tablestyle;
                    
                    // 设置表格大小
                    table.NumRows = typeSummary.Count + 2; // +2 为标题行和表头行
                    // Row 0 holds the title, row 1 the headers, and data starts at row 2, so three
                    // summary groups give five rows.
                    table.NumColumns = columnCount;
                    table.SetRowHeight(rowHeight);
                    table.SetColumnWidth(columnWidth);

                    // 填充数据（从第3行开始，前两行为标题和表头）
                    int currentRow = 2;
                    // Summed from group counts and shown in the last header, so a total of 5
                    // appears as 数量(5).
                    double totalPiles = 0;

                    // 已显示过的U型桩规格
                    HashSet<string> usedUTypes = new HashSet<string>();

                    // 填充数据行
                    foreach (var summaryItem in typeSummary)
                    {
                        // Rows follow typeSummary order, which is sorted by group name. OrderBy is
                        // stable, so for an equal name the main-block row comes before the
                        // sub-block rows, because the main groups were concatenated first.
                        string blockName = summaryItem.BlockName; // 分组用的块名
                        string representativeBlockName = summaryItem.RepresentativeBlockName; // 用于显示图例的代表性块名

                        // Column 0: 桩类型
                        table.Cells[currentRow, 0].TextString = blockName;
                        table.Cells[currentRow, 0].Alignment = CellAlignment.MiddleCenter;
                        // Text height is 80 percent of the row height, so the default of 375 gives
                        // 300.
                        table.Cells[currentRow, 0].TextHeight = rowHeight * 0.8; // 行高的80%

                        // Column 1: 桩代表符号（使用代表性块名）
                        BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                        // The legend comes from the representative block: for main groups this is
                        // the block's own name, for sub-block groups the alphabetically first
                        // block name in the group. If no definition with that name exists, the
                        // cell shows N/A.
                        if (bt != null && bt.Has(representativeBlockName))
                        {
                            ObjectId blockTableRecordId = bt[representativeBlockName];
                            
                            // 创建副本
                            BlockTableRecord newBlockDef = new BlockTableRecord();
                            // A new block table record is created for every row with a legend. It
                            // holds a single reference to the representative definition at the
                            // origin, and this record, not the original definition, is what the
                            // cell displays.
                            if (!bt.IsWriteEnabled)
                                bt.UpgradeOpen();
                            bt.Add(newBlockDef);
                            tr.AddNewlyCreatedDBObject(newBlockDef, true);
                            
                            // 在副本中创建 BlockReference
                            BlockReference copiedBlockRef = new BlockReference(
                                Point3d.Origin,
                                blockTableRecordId
                            );
                            newBlockDef.AppendEntity(copiedBlockRef);
                            tr.AddNewlyCreatedDBObject(copiedBlockRef, true);
                            
                            // 将副本设置到表格单元格中
                            table.SetBlockTableRecordId(currentRow, 1, newBlockDef.ObjectId, false);
                            table.Cells[currentRow, 1].Alignment = CellAlignment.MiddleCenter;
                            // 设置合理的缩放比例
                            table.SetBlockScale(currentRow, 1, 1.0);
                            table.SetBlockRotation(currentRow, 1, 0);
                        }
                        else
                        {
                            table.Cells[currentRow, 1].TextString = "N/A";
                        }

                        // Column 2: 构件类型（读取H型钢类型或U型板桩类型）
                        // 确定最终显示的型钢规格 - 重点是取实际的型钢规格
                        string constructionType = "N/A";
                        // The H section text takes precedence: if a group has both H and U texts,
                        // the row is treated as an H pile and the U text is ignored.
                        bool isUPileType = false;
                        bool isHPileType = false;
                        
                        // 优先检查H型钢类型（对于H桩来说这是实际的型钢规格）
                        if (summaryItem.HTypeText != null && summaryItem.HTypeText != "N/A" && !string.IsNullOrEmpty(summaryItem.HTypeText))
                        {
                            constructionType = summaryItem.HTypeText;
                            isHPileType = true;
                        }
                        // 然后检查U型板桩类型（必须要有实际数据）
                        else if (summaryItem.UTypeText != null && summaryItem.UTypeText != "N/A" && !string.IsNullOrEmpty(summaryItem.UTypeText))
                        {
                            constructionType = summaryItem.UTypeText;
                            isUPileType = true;
                        }
                        
                        // 如果这是U桩类型，强制只显示型钢规格部分（如果包含重复的A*A格式）
                        if (isUPileType && constructionType.Contains("/"))
                        {
                            // This applies only to U texts. A text with more than one slash, or
                            // with two unequal halves, is left unchanged.
                            string[] parts = constructionType.Split('/');
                            if (parts.Length == 2 && parts[0].Trim() == parts[1].Trim())
                            {
                                // 如果两个部分相同（如 "A*A / A*A"），只保留一个
                                constructionType = parts[0].Trim();
                            }
                        }
                        
                        // 确保H桩规格带有H前缀
                        if (isHPileType && !constructionType.StartsWith("H") && constructionType.Contains("*"))
                        {
                            // 如果H桩数据不是以H开头但包含星号（如 "A*B"），转换为H型格式
                            constructionType = "H" + constructionType;
                        }
                        else if (isUPileType && !constructionType.StartsWith("U") && constructionType.Contains("*"))
                        {
                            // 如果U桩数据不是以U开头但包含星号（如 "A*B"），转换为U型格式  
                            constructionType = "U" + constructionType;
                        }
                        
                        // 对于U板桩，只在第一次出现时显示，避免重复
                        if (isUPileType && usedUTypes.Contains(constructionType))
                        {
                            // usedUTypes persists across all rows, so only the first row in sorted
                            // order shows a given normalized U text, checked after prefixing.
                            // Later rows with the same text get an empty cell. H texts are never
                            // suppressed.
                            table.Cells[currentRow, 2].TextString = ""; // 重复的U型桩规格留空
                        }
                        else
                        {
                            table.Cells[currentRow, 2].TextString = constructionType;
                            if (isUPileType)
                            {
                                usedUTypes.Add(constructionType);
                            }
                        }
                        table.Cells[currentRow, 2].Alignment = CellAlignment.MiddleCenter;
                        table.Cells[currentRow, 2].TextHeight = rowHeight * 0.8;

                        // Column 3: 桩顶标高 (取组内第一个块)
                        table.Cells[currentRow, 3].TextString = summaryItem.TopElevation != 0.0 ? summaryItem.TopElevation.ToString("F2") : "N/A";
                        table.Cells[currentRow, 3].Alignment = CellAlignment.MiddleCenter;
                        table.Cells[currentRow, 3].TextHeight = rowHeight * 0.8;

                        // Column 4: 桩底标高 (取组内第一个块)
                        table.Cells[currentRow, 4].TextString = summaryItem.BottomElevation != 0.0 ? summaryItem.BottomElevation.ToString("F2") : "N/A";
                        table.Cells[currentRow, 4].Alignment = CellAlignment.MiddleCenter;
                        table.Cells[currentRow, 4].TextHeight = rowHeight * 0.8;

                        // Column 5: 桩长
                        table.Cells[currentRow, 5].TextString = summaryItem.PileLength ?? "N/A";
                        table.Cells[currentRow, 5].Alignment = CellAlignment.MiddleCenter;
                        table.Cells[currentRow, 5].TextHeight = rowHeight * 0.8;

                        // Column 6: 间距
                        table.Cells[currentRow, 6].TextString = summaryItem.Spacing ?? "N/A";
                        table.Cells[currentRow, 6].Alignment = CellAlignment.MiddleCenter;
                        table.Cells[currentRow, 6].TextHeight = rowHeight * 0.8;

                        // Column 7: 数量
                        table.Cells[currentRow, 7].TextString = summaryItem.Count.ToString();
                        table.Cells[currentRow, 7].Alignment = CellAlignment.MiddleCenter;
                        table.Cells[currentRow, 7].TextHeight = rowHeight * 0.8;

                        // Every group adds its member count, so the total equals the number of
                        // RENNETIX blocks read.
                        totalPiles += summaryItem.Count;
                        currentRow++;
                    }

                    // 填充标题行（第1行）
                    table.Cells[0, 0].TextString = "HUW桩汇总";
                    table.Cells[0, 0].Alignment = CellAlignment.MiddleCenter;
                    table.Cells[0, 0].TextHeight = rowHeight * 0.8;

                    // 填充表头（第2行）
                    string[] headers = { "类型", "图例", "构件类型", "桩顶标高", "桩底标高", "桩长", "间距(mm)", $"数量({totalPiles})" };
                    // headers has eight entries and columnCount is at least 8, so every index used
                    // here exists in row 1.
                    for (int i = 0; i < headers.Length; i++)
                    {
                        table.Cells[1, i].TextString = headers[i];
                        table.Cells[1, i].Alignment = CellAlignment.MiddleCenter;
                        table.Cells[1, i].TextHeight = rowHeight * 0.8;
                    }

                    // 设置表格插入点
                    table.Position = insertionPoint;

                    // 添加表格到当前空间
                    BlockTableRecord ms = tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
                    // db.CurrentSpaceId is used, so the table lands in whichever space is active,
                    // model space or a layout.
                    if (ms != null)
                    {
                        ms.AppendEntity(table);
                        tr.AddNewlyCreatedDBObject(table, true);
                    }

                    // 调整表格列宽以适应内容
                    AdjustTableColumnWidths(table);

                    // 删除第一行（标题行）
                    table.DeleteRows(0, 1);

                    // Column widths were computed while the title row still existed, so the title
                    // text also counted toward the width of column 0, even though that row is
                    // deleted just before committing. The committed table starts with the header
                    // row.
                    tr.Commit();

                    // These figures count groups, not blocks. The main and sub-block group counts
                    // add up to the number of data rows.
                    ed.WriteMessage($"\nHUW桩汇总完成！共汇总 {typeSummary.Count} 种规格，总计 {totalPiles} 根桩。");
                    ed.WriteMessage($"\n  - 主块: {mainBlockGroups.Count} 种");
                    ed.WriteMessage($"\n  - 副块组: {subBlockGroups.Count} 种");
                }
            }
            catch (System.Exception ex)
            {
                // Only the message is shown. The using block has already disposed the transaction,
                // rolling back any objects added before the exception.
                ed.WriteMessage($"\n错误: 汇总HUW桩块时发生错误 - {ex.Message}");
            }
        }

        /// <summary>
        /// 自动调整表格列宽以适应内容
        /// </summary>
        private static void AdjustTableColumnWidths(Autodesk.AutoCAD.DatabaseServices.Table table)
        {
            if (table == null)
                return;

            // Each column is set to its widest estimated text plus 300 units of margin, with 1500
            // as the floor. Worked example: a widest cell of five half-width characters at text
            // height 300 measures 5 × 0.6 × 300 = 900, plus 300 gives 1200, which is raised to
            // 1500.
            for (int c = 0; c < table.NumColumns; c++)
            {
                double maxColWidth = 0.0;

                for (int r = 0; r < table.NumRows; r++)
                {
                    // Null text counts as empty. A cell without its own text height yields 0,
                    // which MeasureTextWidth turns into a width of 0.
                    string text = table.Cells[r, c].TextString ?? "";

                    // 获取文字高度
                    double textHeight = table.Cells[r, c].TextHeight ?? 0;

                    // 计算文字宽度
                    double textWidth = MeasureTextWidth(text, textHeight);

                    if (textWidth > maxColWidth)
                        maxColWidth = textWidth;
                }

                // 添加左右边距
                double requiredWidth = maxColWidth + 300;

                // 设置最小列宽
                double minWidth = 1500;
                if (requiredWidth < minWidth)
                    requiredWidth = minWidth;

                table.SetColumnWidth(c, requiredWidth);
            }
        }

        /// <summary>
        /// 测量文字宽度（中文按全角计算）
        /// </summary>
        private static double MeasureTextWidth(string text, double textHeight)
        {
            // Empty text or a non-positive height measures 0, so such cells never widen a column.
            if (string.IsNullOrEmpty(text) || textHeight <= 0)
                return 0;

            // 计算加权字符数
            double weightedCharCount = 0;
            // Width is estimated without font metrics. A character classified by
            // IsChineseCharacter or IsFullWidthCharacter counts as one text height wide; every
            // other character counts as 0.6.
            foreach (char c in text)
            {
                if (IsChineseCharacter(c))
                {
                    // 中文字符计为1个字高宽度
                    weightedCharCount += 1.0;
                }
                else if (IsFullWidthCharacter(c))
                {
                    // 全角字符也计为1个字高宽度
                    weightedCharCount += 1.0;
                }
                else
                {
                    // 半角字母、数字和英文符号计为0.6个字高宽度
                    weightedCharCount += 0.6;
                }
            }

            // 文字宽度 = 加权字符数 * 文字高度
            return weightedCharCount * textHeight;
        }



    }
}
