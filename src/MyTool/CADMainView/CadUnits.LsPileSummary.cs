/*
 * Builds a quantity table of sheet pile blocks from a user selection. After prompting for the
 * selection, a column count, a row height and a column width, one transaction reads each
 * qualifying block reference's attributes into records. The records are grouped by block name,
 * pile type, length and spacing, and each group becomes one table row whose legend cell shows the
 * block. The insertion point is requested only after grouping; the table is then appended to the
 * current space, its title row is deleted and the transaction is committed. A cancelled prompt or
 * an empty result returns before any commit, and any exception is only reported on the command
 * line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;

namespace MyTool.CADMainView
{
    internal partial class CadUnits
    {
        
        /// <summary>
        /// 拉森钢板桩块汇总功能
        /// </summary>
        /// <param name="doc">文档对象</param>
        /// <param name="db">数据库对象</param>
        /// <param name="ed">编辑器对象</param>
        public static void SummarizeLsPileBlocks(Document doc, Database db, Editor ed)
        {
            // Every exception raised inside, including those from table or database calls, is
            // caught below and only printed; an uncommitted transaction is then discarded by its
            // using block, so the drawing stays unchanged.
            try
            {
                ed.WriteMessage("\n=== 拉森钢板桩块汇总 ===");

                // 1. 选择同名（拉森）钢板桩块
                PromptSelectionOptions pso = new PromptSelectionOptions();
                // No selection filter is set, so any entity type can be picked; non-block entities
                // drop out later when the cast to BlockReference yields null.
                pso.MessageForAdding = "\n请选择拉森钢板桩块";
                PromptSelectionResult psr = ed.GetSelection(pso);

                // Cancel or an empty pick ends the command before any table setting is asked for.
                if (psr.Status != PromptStatus.OK)
                {
                    ed.WriteMessage("\n未选择任何块。");
                    return;
                }

                // Only ids are kept here because the entities are opened later, inside the
                // transaction.
                List<ObjectId> blockIds = new List<ObjectId>();
                foreach (SelectedObject so in psr.Value)
                {
                    if (so != null)
                    {
                        blockIds.Add(so.ObjectId);
                    }
                }

                // 2. 输入表格参数
                PromptIntegerOptions pioCols = new PromptIntegerOptions("\n请输入表格列数 (至少8列)");
                pioCols.AllowNegative = false;
                pioCols.AllowZero = false;
                pioCols.DefaultValue = 8;
                PromptIntegerResult resultCols = ed.GetInteger(pioCols);
                // Eight is the minimum because columns 0 through 7 are all filled below; a count
                // of 10 leaves columns 8 and 9 empty. The prompt itself only blocks zero and
                // negatives, so 1 to 7 are rejected here.
                if (resultCols.Status != PromptStatus.OK || resultCols.Value < 8)
                {
                    ed.WriteMessage("\n表格列数必须至少为8列。");
                    return;
                }
                int numCols = resultCols.Value;

                PromptDoubleOptions pdoRowHeight = new PromptDoubleOptions("\n请输入表格行高");
                pdoRowHeight.AllowNegative = false;
                pdoRowHeight.AllowZero = false;
                pdoRowHeight.DefaultValue = 375;
                PromptDoubleResult resultRowHeight = ed.GetDouble(pdoRowHeight);
                // Pressing Enter accepts the default 375; any other non-OK status ends the
                // command. The row height also drives every text height as 0.8 times its value, so
                // 375 gives 300.
                if (resultRowHeight.Status != PromptStatus.OK)
                {
                    ed.WriteMessage("\n未输入有效的表格行高，使用默认行高375。");
                    return;
                }
                double rowHeight = resultRowHeight.Value;

                PromptDoubleOptions pdoColWidth = new PromptDoubleOptions("\n请输入表格列宽");
                pdoColWidth.AllowNegative = false;
                pdoColWidth.AllowZero = false;
                pdoColWidth.DefaultValue = 2500;
                PromptDoubleResult resultColWidth = ed.GetDouble(pdoColWidth);
                // The width given here, 2500 by default, is applied to every column before
                // AdjustTableColumnWidths runs.
                if (resultColWidth.Status != PromptStatus.OK)
                {
                    ed.WriteMessage("\n未输入有效的表格列宽，使用默认列宽2500。");
                    return;
                }
                double colWidth = resultColWidth.Value;

                // All reading and writing happen in this single transaction; the early returns
                // below leave it uncommitted, so nothing is added to the drawing.
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    // 按块名统计数量的字典
                    Dictionary<string, int> blockTypeCount = new Dictionary<string, int>();

                    // 收集所有拉森钢板桩块的属性信息
                    List<LsPileBlockInfo> lsPileBlocks = new List<LsPileBlockInfo>();
                    // Counts qualifying blocks only; it serves to detect that none qualified.
                    int totalPileCount = 0;

                    foreach (ObjectId blockId in blockIds)
                    {
                        BlockReference blockRef = trans.GetObject(blockId, OpenMode.ForRead) as BlockReference;
                        if (blockRef != null)
                        {
                            // A name qualifies if it starts with Ls in any letter case or contains
                            // 拉森 anywhere, so "lsPU400" passes while "SP-1" is reported and
                            // skipped.
                            string blockName = blockRef.Name;
                            
                            // 检查是否是拉森钢板桩（名称以Ls开头或包含拉森）
                            if (!blockName.StartsWith("Ls", StringComparison.OrdinalIgnoreCase) && 
                                !blockName.StartsWith("LS", StringComparison.OrdinalIgnoreCase) &&
                                !blockName.Contains("拉森"))
                            {
                                ed.WriteMessage($"\n跳过非拉森钢板桩块: {blockName}");
                                continue;
                            }

                            // 统计数量
                            totalPileCount++;
                            if (!blockTypeCount.ContainsKey(blockName))
                            {
                                blockTypeCount[blockName] = 0;
                            }
                            blockTypeCount[blockName]++;

                            // 解析块属性
                            LsPileBlockInfo info = new LsPileBlockInfo
                            {
                                BlockName = blockName,
                                PileType = "N/A",
                                PileTopElevation = 0,  // 0表示未提取到数值
                                PileBottomElevation = 0,  // 0表示未提取到数值
                                PileLength = "N/A",
                                Spacing = "N/A"
                            };

                            // Each attribute is tested against every tag group independently, with
                            // the trimmed tag compared exactly, so "桩顶标高 " matches but "桩顶标高:"
                            // does not. When two attributes fall in the same group, the later one
                            // overwrites the earlier, except that an unparsable elevation never
                            // overwrites.
                            foreach (ObjectId attId in blockRef.AttributeCollection)
                            {
                                AttributeReference attRef = trans.GetObject(attId, OpenMode.ForRead) as AttributeReference;
                                if (attRef != null)
                                {
                                    // Null tags or texts become empty strings so Trim cannot
                                    // throw.
                                    string tag = attRef.Tag ?? "";
                                    string value = attRef.TextString ?? "";
                                    string tagTrimmed = tag.Trim();
                                    string valueTrimmed = value.Trim();

                                    // 钢板桩类型
                                    if (tagTrimmed == "钢板桩类型" || tagTrimmed == "桩类型")
                                    {
                                        // A blank value keeps the "N/A" marker, so grouping and
                                        // the table cell use the same text.
                                        info.PileType = string.IsNullOrEmpty(valueTrimmed) ? "N/A" : valueTrimmed;
                                        ed.WriteMessage($"\n  ✓ 解析钢板桩类型: {info.PileType}");
                                    }

                                    // 钢板桩顶标高
                                    if (tagTrimmed == "桩顶标高" || tagTrimmed == "顶标高")
                                    {
                                        // Parsing uses the current culture; text that fails leaves
                                        // the elevation at 0, which later code reads as missing,
                                        // so an attribute that really reads 0 is handled the same
                                        // way.
                                        if (double.TryParse(valueTrimmed, out var topVal))
                                        {
                                            info.PileTopElevation = topVal;
                                            ed.WriteMessage($"\n  ✓ 解析桩顶标高成功: {topVal}");
                                        }
                                    }

                                    // 钢板桩底标高
                                    if (tagTrimmed == "桩底标高" || tagTrimmed == "底标高")
                                    {
                                        if (double.TryParse(valueTrimmed, out var bottomVal))
                                        {
                                            info.PileBottomElevation = bottomVal;
                                            ed.WriteMessage($"\n  ✓ 解析桩底标高成功: {bottomVal}");
                                        }
                                    }

                                    // 间距
                                    if (tagTrimmed == "间距" || tagTrimmed == "桩间距" || tagTrimmed == "间距(mm)")
                                    {
                                        // Spacing stays raw text, so "600" and "600.0" form
                                        // separate groups.
                                        info.Spacing = string.IsNullOrEmpty(valueTrimmed) ? "N/A" : valueTrimmed;
                                        ed.WriteMessage($"\n  ✓ 解析间距: {info.Spacing}");
                                    }
                                }
                            }

                            // 根据标高计算桩长
                            if (info.PileTopElevation != 0 && info.PileBottomElevation != 0)
                            {
                                // Both elevations must be nonzero; top 3.5 and bottom -8.5 give
                                // 12, stored as "12.00". Otherwise the length stays "N/A".
                                double length = info.PileTopElevation - info.PileBottomElevation;
                                info.PileLength = length.ToString("F2");
                            }

                            // Every qualifying block is kept, even one with no recognised
                            // attribute. The grouping that follows keys on name, type, length text
                            // and spacing text but not on elevations: blocks with 3.5/-8.5 and
                            // 2.0/-10.0 both yield "12.00" and merge into one row of count 2 that
                            // shows the first block's 3.50 and -8.50. Rows are then ordered by
                            // block name, then by type.
                            lsPileBlocks.Add(info);
                        }
                    }

                    // Reached when every picked object was a non-block or had a non-matching name;
                    // returning inside the using discards the transaction.
                    if (totalPileCount == 0)
                    {
                        ed.WriteMessage("\n未找到有效的拉森钢板桩块。");
                        return;
                    }

                    // 按块名聚合统计
                    var groupedData = lsPileBlocks
                        .GroupBy(attr => new { 
                            attr.BlockName, 
                            attr.PileType, 
                            attr.PileLength, 
                            attr.Spacing
                        })
                        .Select(g => new { 
                            g.Key.BlockName,
                            g.Key.PileType,
                            g.Key.PileLength,
                            g.Key.Spacing,
                            Count = g.Count(),
                            // 取第一个记录的标高作为代表值
                            TopElevation = g.First().PileTopElevation,
                            BottomElevation = g.First().PileBottomElevation
                        })
                        .OrderBy(x => x.BlockName)
                        .ThenBy(x => x.PileType)
                        .ToList();

                    // 3. 指定表格插入点
                    PromptPointOptions ppoCenter = new PromptPointOptions("\n选择插入点");
                    PromptPointResult pprCenter = ed.GetPoint(ppoCenter);
                    // Cancelling here also returns with the transaction uncommitted, so no table
                    // or legend definition is created.
                    if (pprCenter.Status != PromptStatus.OK) return;
                    Point3d center = pprCenter.Value;

                    // 4. 创建Cad数据表对象
                    var cadTable = new Autodesk.AutoCAD.DatabaseServices.Table();
                    cadTable.TableStyle = db.Tablestyle;
                    // Two extra rows are added because row 0 holds the title and row 1 the
                    // headers, so data starts at index 2; three groups give five rows.
                    cadTable.NumRows = groupedData.Count + 2;
                    cadTable.NumColumns = numCols;
                    cadTable.SetRowHeight(rowHeight);
                    cadTable.SetColumnWidth(colWidth);

                    // 填充表格数据
                    int rowIndex = 2;
                    // Sum of group counts, which equals the number of qualifying blocks; it
                    // appears in the quantity header and in the final message.
                    double totalCount = 0;

                    foreach (var item in groupedData)
                    {
                        string blockName = item.BlockName;

                        cadTable.Cells[rowIndex, 0].TextString = blockName;
                        cadTable.Cells[rowIndex, 0].Alignment = CellAlignment.MiddleCenter;
                        // Column 0 holds the block name. Every text cell uses 0.8 of the row
                        // height.
                        cadTable.Cells[rowIndex, 0].TextHeight = rowHeight * 0.8;

                        // 图例：获取块表记录
                        BlockTable listBlockTable = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                        // The legend needs a definition with that name in the block table; without
                        // one the cell gets "N/A" text.
                        if (listBlockTable != null && listBlockTable.Has(blockName))
                        {
                            ObjectId listBlockId = listBlockTable[blockName];

                            // A new block definition is created for every group and holds a single
                            // reference to the pile block at the origin. The cell displays that
                            // definition, so each data row adds one more definition to the
                            // drawing.
                            BlockTableRecord listCopyBlockTbr = new BlockTableRecord();
                            // The block table was opened for read above; it must be writable
                            // before a definition can be added. Later groups get the table already
                            // writable, so it is upgraded only when still read-only.
                            if (!listBlockTable.IsWriteEnabled) listBlockTable.UpgradeOpen();
                            listBlockTable.Add(listCopyBlockTbr);
                            trans.AddNewlyCreatedDBObject(listCopyBlockTbr, true);

                            BlockReference listBlockReference = new BlockReference(Point3d.Origin, listBlockId);
                            listCopyBlockTbr.AppendEntity(listBlockReference);
                            trans.AddNewlyCreatedDBObject(listBlockReference, true);

                            // The legend goes in column 1, centred, at scale 1 and rotation 0.
                            cadTable.SetBlockTableRecordId(rowIndex, 1, listCopyBlockTbr.ObjectId, false);
                            cadTable.Cells[rowIndex, 1].Alignment = CellAlignment.MiddleCenter;
                            cadTable.SetBlockScale(rowIndex, 1, 1.0);
                            cadTable.SetBlockRotation(rowIndex, 1, 0);
                        }
                        else
                        {
                            cadTable.Cells[rowIndex, 1].TextString = "N/A";
                        }

                        // 钢板桩类型
                        cadTable.Cells[rowIndex, 2].TextString = item.PileType ?? "N/A";
                        cadTable.Cells[rowIndex, 2].Alignment = CellAlignment.MiddleCenter;
                        cadTable.Cells[rowIndex, 2].TextHeight = rowHeight * 0.8;

                        // 钢板桩顶标高
                        cadTable.Cells[rowIndex, 3].TextString = item.TopElevation != 0 ? item.TopElevation.ToString("F2") : "N/A";
                        cadTable.Cells[rowIndex, 3].Alignment = CellAlignment.MiddleCenter;
                        cadTable.Cells[rowIndex, 3].TextHeight = rowHeight * 0.8;

                        // 钢板桩底标高
                        cadTable.Cells[rowIndex, 4].TextString = item.BottomElevation != 0 ? item.BottomElevation.ToString("F2") : "N/A";
                        cadTable.Cells[rowIndex, 4].Alignment = CellAlignment.MiddleCenter;
                        cadTable.Cells[rowIndex, 4].TextHeight = rowHeight * 0.8;

                        // 钢板桩长
                        cadTable.Cells[rowIndex, 5].TextString = item.PileLength ?? "N/A";
                        cadTable.Cells[rowIndex, 5].Alignment = CellAlignment.MiddleCenter;
                        cadTable.Cells[rowIndex, 5].TextHeight = rowHeight * 0.8;

                        // 间距(mm)
                        cadTable.Cells[rowIndex, 6].TextString = item.Spacing ?? "N/A";
                        cadTable.Cells[rowIndex, 6].Alignment = CellAlignment.MiddleCenter;
                        cadTable.Cells[rowIndex, 6].TextHeight = rowHeight * 0.8;

                        // 数量
                        cadTable.Cells[rowIndex, 7].TextString = item.Count.ToString();
                        cadTable.Cells[rowIndex, 7].Alignment = CellAlignment.MiddleCenter;
                        cadTable.Cells[rowIndex, 7].TextHeight = rowHeight * 0.8;
                        // The per-group count feeds the running total that the header and the
                        // final message use.
                        totalCount += item.Count;

                        rowIndex++;
                    }

                    // 设置表头
                    cadTable.Cells[0, 0].TextString = "拉森钢板桩汇总";
                    cadTable.Cells[0, 0].Alignment = CellAlignment.MiddleCenter;
                    cadTable.Cells[0, 0].TextHeight = rowHeight * 0.8;

                    cadTable.Cells[1, 0].TextString = "类型";
                    cadTable.Cells[1, 0].Alignment = CellAlignment.MiddleCenter;
                    cadTable.Cells[1, 0].TextHeight = rowHeight * 0.8;
                    cadTable.Cells[1, 1].TextString = "图例";
                    cadTable.Cells[1, 1].Alignment = CellAlignment.MiddleCenter;
                    cadTable.Cells[1, 1].TextHeight = rowHeight * 0.8;
                    cadTable.Cells[1, 2].TextString = "钢板桩规格";
                    cadTable.Cells[1, 2].Alignment = CellAlignment.MiddleCenter;
                    cadTable.Cells[1, 2].TextHeight = rowHeight * 0.8;
                    cadTable.Cells[1, 3].TextString = "钢板桩顶标高";
                    cadTable.Cells[1, 3].Alignment = CellAlignment.MiddleCenter;
                    cadTable.Cells[1, 3].TextHeight = rowHeight * 0.8;
                    cadTable.Cells[1, 4].TextString = "钢板桩底标高";
                    cadTable.Cells[1, 4].Alignment = CellAlignment.MiddleCenter;
                    cadTable.Cells[1, 4].TextHeight = rowHeight * 0.8;
                    cadTable.Cells[1, 5].TextString = "钢板桩长";
                    cadTable.Cells[1, 5].Alignment = CellAlignment.MiddleCenter;
                    cadTable.Cells[1, 5].TextHeight = rowHeight * 0.8;
                    cadTable.Cells[1, 6].TextString = "间距(mm)";
                    cadTable.Cells[1, 6].Alignment = CellAlignment.MiddleCenter;
                    cadTable.Cells[1, 6].TextHeight = rowHeight * 0.8;
                    // Five qualifying blocks give "数量(5)".
                    cadTable.Cells[1, 7].TextString = $"数量({totalCount})";
                    cadTable.Cells[1, 7].Alignment = CellAlignment.MiddleCenter;
                    cadTable.Cells[1, 7].TextHeight = rowHeight * 0.8;


                    // The picked point becomes the table's position.
                    cadTable.Position = center;

                    // The current space is whichever space is active, model or layout, and is
                    // opened for write to append the table.
                    BlockTableRecord blockTbr = trans.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
                    if (blockTbr != null)
                    {
                        blockTbr.AppendEntity(cadTable);
                        trans.AddNewlyCreatedDBObject(cadTable, true);
                    }

                    // Runs after the table is in the database and before the title row is removed.
                    AdjustTableColumnWidths(cadTable);
                    // Deletes row 0, the title row, so the header row becomes the first row and
                    // the title text set above does not remain.
                    cadTable.DeleteRows(0, 1);

                    // Committing makes the table and every legend definition part of the drawing.
                    trans.Commit();
                    // groupedData.Count is the number of distinct rows, not the number of piles.
                    ed.WriteMessage($"\n拉森钢板桩汇总完成！共汇总 {groupedData.Count} 种规格，总计 {totalCount} 根桩。");
                }

            }
            catch (Exception ex)
            {
                // Only the exception message is printed; the using block has already discarded the
                // uncommitted transaction by the time this runs.
                ed.WriteMessage($"\n错误: 汇总拉森钢板桩块时发生错误 - {ex.Message}");
            }
        }
    }
}
