/*
 * Builds a summary table of PC pile block references that the user selects and places it in the
 * drawing's current space. The user picks the blocks and then enters a column count of at least
 * eight, a row height and a column width. One transaction then reads each block whose name starts
 * with "PC" or "QuabeTixP" and collects its attributes into PCPileBlockInfo records. Records with
 * the same specification are grouped, one table row per group, and each row's legend cell shows a
 * copy of a representative block. Exceptions are caught and reported on the command line instead
 * of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace MyTool.CADMainView
{
    /// <summary>
    /// CAD工程单位模块 - 包含PC工法桩块汇总功能
    /// </summary>
    internal partial class CadUnits
    {
        /// <summary>
        /// 汇总PC工法桩块信息，生成表格
        /// </summary>
        public static void SummarizePCPileBlocks(Document doc, Database db, Editor ed)
        {
            // An exception anywhere below is caught at the end, and the transaction's using block
            // then disposes it uncommitted, so nothing created during a failed run stays in the
            // drawing.
            try
            {
                ed.WriteMessage("\n=== PC工法桩块汇总 ===");
                
                // 选择要处理的PC工法桩块对象
                PromptSelectionOptions pso = new PromptSelectionOptions();
                pso.MessageForAdding = "\n请选择PC工法桩块";
                PromptSelectionResult acSSPrompt = ed.GetSelection(pso);

                // Any status other than OK, such as a cancel or an empty pick, ends the command
                // before any other prompt is shown.
                if (acSSPrompt.Status != PromptStatus.OK)
                {
                    ed.WriteMessage("\n未选择任何块。");
                    return;
                }

                // 获取选择集中的所有对象
                List<ObjectId> objectIds = new List<ObjectId>();
                // The ObjectIds are copied out of the selection set so they can be opened later
                // inside the transaction; null entries are skipped.
                foreach (SelectedObject acSSObj in acSSPrompt.Value)
                {
                    if (acSSObj != null)
                    {
                        objectIds.Add(acSSObj.ObjectId);
                    }
                }

                // 获取表格列数
                PromptIntegerOptions pio = new PromptIntegerOptions("\n请输入表格列数 (至少8列)");
                // With negatives and zero disallowed, the prompt itself rejects values below 1.
                // Values from 1 to 7 get through it and are refused by the check below, because
                // every data row writes cells 0 through 7.
                pio.AllowNegative = false;
                pio.AllowZero = false;
                pio.DefaultValue = 8;
                PromptIntegerResult pir = ed.GetInteger(pio);
                // Example: entering 5 ends the command with the message; entering 10 builds the
                // table, and columns 8 and 9 are left empty.
                if (pir.Status != PromptStatus.OK || pir.Value < 8)
                {
                    ed.WriteMessage("\n表格列数必须至少为8列。");
                    return;
                }
                int numColumns = pir.Value;
                
                // 获取表格行高
                PromptDoubleOptions pdo = new PromptDoubleOptions("\n请输入表格行高");
                pdo.AllowNegative = false;
                pdo.AllowZero = false;
                pdo.DefaultValue = 375.0;
                PromptDoubleResult pdr = ed.GetDouble(pdo);
                // A cancelled or invalid entry ends the command here, before any transaction is
                // started.
                if (pdr.Status != PromptStatus.OK)
                {
                    ed.WriteMessage("\n未输入有效的表格行高，使用默认行高375。");
                    return;
                }
                double rowHeight = pdr.Value;

                // 获取表格列宽
                PromptDoubleOptions pco = new PromptDoubleOptions("\n请输入表格列宽");
                pco.AllowNegative = false;
                pco.AllowZero = false;
                pco.DefaultValue = 2500.0;
                PromptDoubleResult pcr = ed.GetDouble(pco);
                // As with the row height, any status other than OK stops the command at this
                // point.
                if (pcr.Status != PromptStatus.OK)
                {
                    ed.WriteMessage("\n未输入有效的表格列宽，使用默认列宽2500。");
                    return;
                }
                double columnWidth = pcr.Value;

                // Reading the blocks, grouping, creating helper block records and adding the table
                // all happen in this one transaction. An early return inside it, such as no PC
                // blocks or a cancelled point prompt, skips Commit and discards everything created
                // so far.
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // 收集所有PC工法桩信息
                    Dictionary<string, int> blockNameCount = new Dictionary<string, int>();
                    List<PCPileBlockInfo> pilesInfo = new List<PCPileBlockInfo>();
                    int pcBlockCount = 0;

                    // 处理每个选中的块
                    foreach (ObjectId acObjId in objectIds)
                    {
                        // The as-cast gives null for entities that are not block references, such
                        // as lines or text. These are skipped silently, while non-PC blocks below
                        // get a message.
                        BlockReference acBlkRef = tr.GetObject(acObjId, OpenMode.ForRead) as BlockReference;
                        if (acBlkRef == null) continue;

                        string blockName = acBlkRef.Name;
                        
                        // 检查块名是否以PC或PC桩平面绘制的默认前缀QuabeTixP开头
                        if (!blockName.StartsWith("PC", StringComparison.OrdinalIgnoreCase) &&
                            !blockName.StartsWith("QuabeTixP", StringComparison.OrdinalIgnoreCase))
                        {
                            ed.WriteMessage($"\n跳过非PC工法桩块: {blockName}");
                            continue;
                        }

                        // This counts only references whose names start with "PC" or "QuabeTixP",
                        // ignoring case; all other references were skipped above.
                        pcBlockCount++;
                        
                        // 统计块名出现次数
                        if (!blockNameCount.ContainsKey(blockName))
                        {
                            blockNameCount[blockName] = 0;
                        }
                        blockNameCount[blockName]++;

                        // 判断是主块还是副块
                        bool isSubBlock = IsSubBlock(blockName);
                        // Main blocks use their own name for both BlockName and MainBlockName.
                        // Sub-blocks keep their own name and also record the name from
                        // GetMainBlockName, so the grouping step can merge sub-block variants
                        // under one name.
                        string mainBlockName = isSubBlock ? GetMainBlockName(blockName) : blockName;

                        // 初始化块属性
                        PCPileBlockInfo pileInfo = new PCPileBlockInfo
                        {
                            BlockName = blockName,
                            PileType = "N/A",
                            PileTopElevation = 0.0,
                            PileBottomElevation = 0.0,
                            PileLength = "N/A",
                            Spacing = "N/A",
                            SteelPileDiameter = 0.0,
                            IsSubBlock = isSubBlock,
                            MainBlockName = mainBlockName
                        };

                        // 读取属性
                        foreach (ObjectId attId in acBlkRef.AttributeCollection)
                        {
                            // Each attribute is matched by its trimmed tag with exact,
                            // case-sensitive comparison, and unknown tags are ignored. If two tags
                            // map to the same field, the later one in the collection overwrites
                            // the earlier.
                            AttributeReference attRef = tr.GetObject(attId, OpenMode.ForRead) as AttributeReference;
                            if (attRef != null)
                            {
                                // Null tag or text becomes an empty string, so the Trim calls that
                                // follow cannot throw.
                                string tag = attRef.Tag ?? "";
                                string value = attRef.TextString ?? "";
                                string cleanTag = tag.Trim();
                                string cleanValue = value.Trim();

                                // PC工法桩专用属性映射
                                if (cleanTag == "钢板桩类型" || cleanTag == "桩类型" || cleanTag == "类型")
                                {
                                    // Blank text keeps "N/A", so a missing attribute and an empty
                                    // one fall into the same group later.
                                    pileInfo.PileType = string.IsNullOrEmpty(cleanValue) ? "N/A" : cleanValue;
                                    ed.WriteMessage($"\n  ✓ 解析钢板桩类型: {pileInfo.PileType}");
                                }
                                else if (cleanTag == "桩顶标高" || cleanTag == "顶标高")
                                {
                                    // TryParse uses the current culture. If parsing fails, the
                                    // default 0.0 stays, and later steps treat zero as "no value".
                                    if (double.TryParse(cleanValue, out double val))
                                    {
                                        pileInfo.PileTopElevation = val;
                                        ed.WriteMessage($"\n  ✓ 解析桩顶标高成功: {val}");
                                    }
                                }
                                else if (cleanTag == "桩底标高" || cleanTag == "底标高")
                                {
                                    if (double.TryParse(cleanValue, out double val))
                                    {
                                        pileInfo.PileBottomElevation = val;
                                        ed.WriteMessage($"\n  ✓ 解析桩底标高成功: {val}");
                                    }
                                }
                                else if (cleanTag == "桩间距" || cleanTag == "间距" || cleanTag == "间距(mm)")
                                {
                                    // Spacing is kept as text and not parsed, so "1200" and
                                    // "1200.0" end up in separate groups.
                                    pileInfo.Spacing = string.IsNullOrEmpty(cleanValue) ? "N/A" : cleanValue;
                                    ed.WriteMessage($"\n  ✓ 解析间距: {pileInfo.Spacing}");
                                }
                                else if (cleanTag == "钢管直径")
                                {
                                    // The diameter defaults to 0.0. A nonzero value later replaces
                                    // the pile type in the table's third column.
                                    if (double.TryParse(cleanValue, out double val))
                                    {
                                        pileInfo.SteelPileDiameter = val;
                                        ed.WriteMessage($"\n  ✓ 解析钢管直径成功: {val}");
                                    }
                                }
                            }
                        }

                        // 计算桩长 = 桩顶标高 - 桩底标高
                        if (pileInfo.PileTopElevation != 0 && pileInfo.PileBottomElevation != 0)
                        {
                            // Both elevations must be nonzero. A pile whose top is exactly at 0.00
                            // therefore keeps "N/A" as its length.
                            double length = pileInfo.PileTopElevation - pileInfo.PileBottomElevation;
                            // Example: top 3.50 and bottom -12.00 give 15.5, stored as "15.50".
                            // Because grouping compares this text, 15.5 and 15.504 fall into the
                            // same group.
                            pileInfo.PileLength = length.ToString("F2");
                        }

                        pilesInfo.Add(pileInfo);
                    }

                    // The method stops here if no selected reference passed the name check, before
                    // the insertion point is asked for.
                    if (pcBlockCount == 0)
                    {
                        ed.WriteMessage("\n未找到有效的PC工法桩块。");
                        return;
                    }

                    // 按主块和副块分离
                    var mainBlocks = pilesInfo.Where(b => !b.IsSubBlock).ToList();
                    // Main blocks are grouped by their own name, sub-blocks by MainBlockName, and
                    // both also by type, length text, spacing and diameter. Elevations are not
                    // part of the key, so each row shows the first member's top and bottom values.
                    // A sub-block group's legend uses its alphabetically first block name. All
                    // rows are then sorted by display name, type and diameter.
                    var subBlocks = pilesInfo.Where(b => b.IsSubBlock).ToList();

                    // 按主块分组
                    var mainBlockGroups = mainBlocks
                        .GroupBy(attr => new { attr.BlockName, attr.PileType, attr.PileLength, 
                                              attr.Spacing, attr.SteelPileDiameter })
                        .Select(g => (
                            BlockName: g.Key.BlockName,
                            PileType: g.Key.PileType,
                            PileLength: g.Key.PileLength,
                            Spacing: g.Key.Spacing,
                            SteelPileDiameter: g.Key.SteelPileDiameter,
                            Count: g.Count(),
                            TopElevation: g.First().PileTopElevation,
                            BottomElevation: g.First().PileBottomElevation,
                            IsSubBlock: false,
                            RepresentativeBlockName: g.Key.BlockName  // 表格显示原始块名
                        ))
                        .ToList();

                    // 按副块组分组（使用MainBlockName统计，确保相同副块组的所有变体合并）
                    var subBlockGroups = subBlocks
                        .GroupBy(attr => new { attr.MainBlockName, attr.PileType, attr.PileLength, 
                                              attr.Spacing, attr.SteelPileDiameter })
                        .Select(g => (
                            BlockName: g.Key.MainBlockName,
                            PileType: g.Key.PileType,
                            PileLength: g.Key.PileLength,
                            Spacing: g.Key.Spacing,
                            SteelPileDiameter: g.Key.SteelPileDiameter,
                            Count: g.Count(),
                            TopElevation: g.First().PileTopElevation,
                            BottomElevation: g.First().PileBottomElevation,
                            IsSubBlock: true,
                            RepresentativeBlockName: g.OrderBy(x => x.BlockName).First().BlockName
                        ))
                        .ToList();

                    // 合并主块和副块组，按主块名、桩类型、钢管直径排序
                    var allGroupsList = mainBlockGroups.Concat(subBlockGroups)
                        .OrderBy(x => x.BlockName)
                        .ThenBy(x => x.PileType)
                        .ThenBy(x => x.SteelPileDiameter)
                        .ToList();

                    // 选择插入点
                    PromptPointOptions ppo = new PromptPointOptions("\n选择插入点");
                    // The point is asked for only after all data has been gathered, while the
                    // transaction is still open. Cancelling here returns without committing.
                    PromptPointResult ppr = ed.GetPoint(ppo);
                    if (ppr.Status != PromptStatus.OK) return;
                    Point3d insertionPoint = ppr.Value;

                    // 创建表格
                    var acTable = new Autodesk.AutoCAD.DatabaseServices.Table();
                    // The table takes the database's current table style.
                    acTable.TableStyle = db.Tablestyle;

                    // 设置表格行数和列数
                    acTable.NumRows = allGroupsList.Count + 2; // 标题行 + 表头行 + 数据行
                    // Two extra rows hold the title and the header. Example: three groups give
                    // five rows, with index 0 for the title, 1 for the header and 2 to 4 for data.
                    acTable.NumColumns = numColumns;

                    // 设置行高和列宽
                    acTable.SetRowHeight(rowHeight);
                    // These overloads apply the single height and width to every row and column.
                    // The text heights below are derived from the same row height.
                    acTable.SetColumnWidth(columnWidth);

                    // 数据行从第三行开始
                    int rowIndex = 2;

                    // 总计统计
                    double totalCount = 0;

                    // 处理每种规格的桩
                    foreach (var groupInfo in allGroupsList)
                    {
                        // 使用元组元素
                        string blockName = groupInfo.BlockName;
                        // The representative name is used only to find the legend block. Column 0
                        // shows BlockName, which for sub-block groups is the main block name.
                        string representativeBlockName = groupInfo.RepresentativeBlockName;
                        
                        // 第一列：块名 (实际显示的块名)
                        acTable.Cells[rowIndex, 0].TextString = blockName;
                        acTable.Cells[rowIndex, 0].Alignment = CellAlignment.MiddleCenter;
                        // The text height is 80% of the row height; for example, the default 375
                        // gives 300.
                        acTable.Cells[rowIndex, 0].TextHeight = rowHeight * 0.8;

                        // 第二列：图例（复制桩块）- 使用代表性块来显示
                        BlockTable acBlkTbl = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                        // If the representative name has no definition in this drawing's block
                        // table, the legend cell shows "N/A" instead.
                        if (acBlkTbl != null && acBlkTbl.Has(representativeBlockName))
                        {
                            ObjectId pileBlockId = acBlkTbl[representativeBlockName];

                            // 直接使用表格的SetBlockTableRecordId方法来插入块
                            // 创建一个临时的块表记录来存储块引用
                            BlockTableRecord tempBlockDef = new BlockTableRecord();
                            // The block table was opened read-only above and must be upgraded to
                            // write before Add. It is fetched again on each loop pass, so the
                            // upgrade happens only while it is not yet open for write.
                            if (!acBlkTbl.IsWriteEnabled) acBlkTbl.UpgradeOpen();
                            // Each row with a legend adds a new block table record to the drawing,
                            // and that record holds one reference to the pile block.
                            acBlkTbl.Add(tempBlockDef);
                            // Registering the record with the transaction means it is committed or
                            // discarded together with the table.
                            tr.AddNewlyCreatedDBObject(tempBlockDef, true);
                            
                            // The nested reference sits at the origin with default scale and
                            // rotation. The cell's own scale and rotation are set just below.
                            BlockReference blockRefForTable = new BlockReference(Point3d.Origin, pileBlockId);
                            tempBlockDef.AppendEntity(blockRefForTable);
                            tr.AddNewlyCreatedDBObject(blockRefForTable, true);
                            
                            // The cell points at the wrapper record, not at the pile block
                            // definition itself.
                            acTable.SetBlockTableRecordId(rowIndex, 1, tempBlockDef.ObjectId, false);
                            acTable.Cells[rowIndex, 1].Alignment = CellAlignment.MiddleCenter;
                            acTable.SetBlockScale(rowIndex, 1, 1.0);
                            acTable.SetBlockRotation(rowIndex, 1, 0);
                        }
                        else
                        {
                            acTable.Cells[rowIndex, 1].TextString = "N/A";
                        }

                        // 第三列：桩类型/钢管直径
                        acTable.Cells[rowIndex, 2].TextString = groupInfo.SteelPileDiameter == 0
                            ? groupInfo.PileType ?? "N/A"
                            : groupInfo.SteelPileDiameter.ToString("F0");
                        // The text set above shows the diameter with no decimals when it is
                        // nonzero, for example 850 becomes "850", and the pile type only when the
                        // diameter is 0.
                        acTable.Cells[rowIndex, 2].Alignment = CellAlignment.MiddleCenter;
                        acTable.Cells[rowIndex, 2].TextHeight = rowHeight * 0.8;

                        // 第四列：桩顶标高
                        acTable.Cells[rowIndex, 3].TextString = groupInfo.TopElevation != 0
                            ? groupInfo.TopElevation.ToString("F2")
                            : "N/A";
                        // An elevation of exactly zero is shown as "N/A", matching the rule that
                        // zero means no value was parsed.
                        acTable.Cells[rowIndex, 3].Alignment = CellAlignment.MiddleCenter;
                        acTable.Cells[rowIndex, 3].TextHeight = rowHeight * 0.8;
                        
                        // 第五列：桩底标高
                        acTable.Cells[rowIndex, 4].TextString = groupInfo.BottomElevation != 0
                            ? groupInfo.BottomElevation.ToString("F2")
                            : "N/A";
                        acTable.Cells[rowIndex, 4].Alignment = CellAlignment.MiddleCenter;
                        acTable.Cells[rowIndex, 4].TextHeight = rowHeight * 0.8;
                        
                        // 第六列：桩长
                        acTable.Cells[rowIndex, 5].TextString = groupInfo.PileLength ?? "N/A";
                        // The length text was already formatted earlier and is "N/A" when either
                        // elevation was zero.
                        acTable.Cells[rowIndex, 5].Alignment = CellAlignment.MiddleCenter;
                        acTable.Cells[rowIndex, 5].TextHeight = rowHeight * 0.8;

                        // 第七列：间距
                        acTable.Cells[rowIndex, 6].TextString = groupInfo.Spacing ?? "N/A";
                        acTable.Cells[rowIndex, 6].Alignment = CellAlignment.MiddleCenter;
                        acTable.Cells[rowIndex, 6].TextHeight = rowHeight * 0.8;
                        
                        // 第八列：数量
                        acTable.Cells[rowIndex, 7].TextString = groupInfo.Count.ToString();
                        acTable.Cells[rowIndex, 7].Alignment = CellAlignment.MiddleCenter;
                        acTable.Cells[rowIndex, 7].TextHeight = rowHeight * 0.8;

                        // The sum over all groups equals the number of accepted references,
                        // because each reference belongs to exactly one group.
                        totalCount += groupInfo.Count; // 直接添加数值
                        // The index ends at NumRows after the last group, so every data row is
                        // filled.
                        rowIndex++;
                    }

                    // 第一行：标题
                    acTable.Cells[0, 0].TextString = "PC工法桩汇总";
                    // Only cell (0,0) of the title row gets text; the other cells of that row stay
                    // empty.
                    acTable.Cells[0, 0].Alignment = CellAlignment.MiddleCenter;
                    acTable.Cells[0, 0].TextHeight = rowHeight * 0.8;

                    // 第二行：表头
                    acTable.Cells[1, 0].TextString = "类型";
                    acTable.Cells[1, 0].Alignment = CellAlignment.MiddleCenter;
                    acTable.Cells[1, 0].TextHeight = rowHeight * 0.8;
                    
                    acTable.Cells[1, 1].TextString = "图例";
                    acTable.Cells[1, 1].Alignment = CellAlignment.MiddleCenter;
                    acTable.Cells[1, 1].TextHeight = rowHeight * 0.8;

                    acTable.Cells[1, 2].TextString = "桩类型";
                    acTable.Cells[1, 2].Alignment = CellAlignment.MiddleCenter;
                    acTable.Cells[1, 2].TextHeight = rowHeight * 0.8;

                    acTable.Cells[1, 3].TextString = "桩顶标高";
                    acTable.Cells[1, 3].Alignment = CellAlignment.MiddleCenter;
                    acTable.Cells[1, 3].TextHeight = rowHeight * 0.8;
                    
                    acTable.Cells[1, 4].TextString = "桩底标高";
                    acTable.Cells[1, 4].Alignment = CellAlignment.MiddleCenter;
                    acTable.Cells[1, 4].TextHeight = rowHeight * 0.8;
                    
                    acTable.Cells[1, 5].TextString = "桩长(m)";
                    acTable.Cells[1, 5].Alignment = CellAlignment.MiddleCenter;
                    acTable.Cells[1, 5].TextHeight = rowHeight * 0.8;
                    
                    acTable.Cells[1, 6].TextString = "间距(mm)";
                    acTable.Cells[1, 6].Alignment = CellAlignment.MiddleCenter;
                    acTable.Cells[1, 6].TextHeight = rowHeight * 0.8;

                    // The header row is written after the data loop because this cell needs
                    // totalCount, which is known only after every group has been processed.
                    acTable.Cells[1, 7].TextString = $"数量({totalCount})";
                    acTable.Cells[1, 7].Alignment = CellAlignment.MiddleCenter;
                    acTable.Cells[1, 7].TextHeight = rowHeight * 0.8;

                    // 设置表格位置
                    acTable.Position = insertionPoint;

                    // 将表格插入到块表记录中
                    BlockTableRecord acCurSpaceBlkRec = tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
                    // The table becomes part of the drawing only when it is appended here to the
                    // current space, which is the active model or layout space.
                    if (acCurSpaceBlkRec != null)
                    {
                        acCurSpaceBlkRec.AppendEntity(acTable);
                        tr.AddNewlyCreatedDBObject(acTable, true);
                    }

                    // 根据内容自动调整所有列宽，确保每一列都能容纳完整的内容
                    AdjustTableColumnWidths(acTable);

                    // 删除多余的第一行
                    acTable.DeleteRows(0, 1);

                    // Committing keeps the table and the legend helper records. Because row 0 was
                    // deleted after column fitting, the rows have shifted up and the header row is
                    // now the first row.
                    tr.Commit();
                    // The group count and totalCount were computed before the row deletion, so
                    // these totals are not affected by it.
                    ed.WriteMessage($"\nPC工法桩汇总完成！共汇总 {allGroupsList.Count} 种规格，总计 {totalCount} 根桩。");
                    ed.WriteMessage($"\n  - 主块: {mainBlockGroups.Count} 种");
                    ed.WriteMessage($"\n  - 副块组: {subBlockGroups.Count} 种");
                }
            }
            catch (System.Exception ex)
            {
                // Only the exception message is printed; the command returns normally after
                // reporting it.
                ed.WriteMessage("\n错误: 汇总PC工法桩块时发生错误 - " + ex.Message);
            }
        }
    }
}
