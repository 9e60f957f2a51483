/*
 * Builds a summary table of bored-pile blocks from the user's selection. It keeps only block
 * references whose name starts with "GZZ", counts them per block name, and reads each one's
 * spacing and top and bottom elevation attributes, plus a diameter taken from the first circle in
 * its definition. Everything runs in one command: prompts for the selection and table sizes, then
 * one transaction that scans, groups, sorts, asks for the insertion point, builds the table in the
 * current space and commits. A cancelled prompt ends the command with nothing written, and any
 * exception is reported on the command line.
 */
using System;
using System.Collections.Generic;
using System.Linq; // Required for ToList() and OrderBy()
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry; // Required for Point3d
using Autodesk.AutoCAD.Runtime;

namespace MyTool.CADMainView
{
    internal partial class CadUnits
    {
        /// <summary>
        /// Prompts run in a fixed order: selection, column count, row height, column width, then
        /// insertion point. Every early return before the commit leaves the drawing unchanged,
        /// because the transaction is disposed without committing.
        /// </summary>
        public static void SummarizeBoredPileBlocks(Document doc, Database db, Editor ed)
        {
            try
            {
                ed.WriteMessage("\n=== 灌注桩块汇总 ===");

                // 1. 提示用户选择钻孔桩块
                PromptSelectionOptions pso = new PromptSelectionOptions();
                pso.MessageForAdding = "\n请选择钻孔桩块";
                // A cancelled or empty selection returns a status other than OK, so the command
                // stops here.
                PromptSelectionResult psr = ed.GetSelection(pso);
                if (psr.Status != PromptStatus.OK)
                {
                    ed.WriteMessage("\n未选择任何块。");
                    return;
                }

                // Object ids are copied out of the selection set so the transaction below can open
                // them. Entities that are not block references are filtered out later by the
                // BlockReference cast.
                List<ObjectId> allSelectedEntityIds = new List<ObjectId>();
                foreach (SelectedObject so in psr.Value)
                {
                    if (so != null)
                    {
                        allSelectedEntityIds.Add(so.ObjectId);
                    }
                }

                // Only columns 0 to 6 are filled below, which is why 7 is the minimum. Any extra
                // columns stay empty.
                PromptIntegerOptions pioCols = new PromptIntegerOptions("\n请输入表格列数 (至少7列)");
                pioCols.AllowNegative = false;
                pioCols.AllowZero = false;
                pioCols.DefaultValue = 7; // Suggest a default
                PromptIntegerResult pirCols = ed.GetInteger(pioCols);
                // The prompt already rejects zero and negatives, so this check only catches
                // answers from 1 to 6, or a cancel.
                if (pirCols.Status != PromptStatus.OK || pirCols.Value < 7)
                {
                    ed.WriteMessage("\n表格列数必须至少为7列。");
                    return;
                }
                int numColumns = pirCols.Value;

                // Row height also drives text height (0.8 of the row) and the legend scale, so it
                // must be positive.
                PromptDoubleOptions pdoHeight = new PromptDoubleOptions("\n请输入表格行高");
                pdoHeight.AllowNegative = false;
                pdoHeight.AllowZero = false;
                pdoHeight.DefaultValue = 375.0;
                PromptDoubleResult pdrHeight = ed.GetDouble(pdoHeight);
                // On cancel the command ends at this point.
                if (pdrHeight.Status != PromptStatus.OK)
                {
                    ed.WriteMessage("\n未输入有效的表格行高，使用默认行高375。");
                    return;
                }
                double rowHeight = pdrHeight.Value;

                // The command ends here on cancel as well.
                PromptDoubleOptions pdoWidth = new PromptDoubleOptions("\n请输入表格行宽");
                pdoWidth.AllowNegative = false;
                pdoWidth.AllowZero = false;
                pdoWidth.DefaultValue = 2500.0;
                PromptDoubleResult pdrWidth = ed.GetDouble(pdoWidth);
                if (pdrWidth.Status != PromptStatus.OK)
                {
                    ed.WriteMessage("\n未输入有效的表格行宽，使用默认行宽2500。");
                    return;
                }
                // This value is later given to each column individually rather than divided among
                // them, so a table with 7 columns is seven times this wide.
                double totalTableWidth = pdrWidth.Value;

                // The selected references, the block table and the current space are all read and
                // written in this one transaction. If an exception escapes, the using block
                // disposes it uncommitted and rolls back any block records already added.
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    // 创建字典用于存储每种块型的数量和第一次遇到的属性
                    Dictionary<string, int> blockCounts = new Dictionary<string, int>();
                    // Initialize blockAttributes with the Tuple type
                    List<Tuple<string, string, string, string, double>> blockAttributes = new List<Tuple<string, string, string, string, double>>(); // Stores (Name, Spacing, Elevation, ExcavationDepth, Diameter)
                    // maxDiameter starts at 0 and only grows. It stays 0 when no accepted block
                    // contains a circle.
                    double maxDiameter = 0;
                    int totalBlockCount = 0; // 总块数

                    // 处理每个选中的块
                    foreach (var blkId in allSelectedEntityIds)
                    {
                        // The `as` cast gives null for non-block entities, and those are skipped
                        // without a message.
                        BlockReference blkRef = trans.GetObject(blkId, OpenMode.ForRead) as BlockReference;
                        if (blkRef != null)
                        {
                            // The block's name is the grouping key for counts, table rows and the
                            // legend lookup.
                            string blockName = blkRef.Name;

                            // 只处理灌注桩块
                            if (!blockName.StartsWith("GZZ", StringComparison.OrdinalIgnoreCase))
                            {
                                ed.WriteMessage("\n跳过非灌注桩块: " + blockName);
                                continue;
                            }

                            // totalBlockCount counts every accepted reference, duplicates
                            // included, and is shown in the count header.
                            totalBlockCount++; // 统计总块数
                            // 更新块计数
                            if (!blockCounts.ContainsKey(blockName))
                            {
                                blockCounts[blockName] = 0;
                            }
                            blockCounts[blockName]++;

                            // 提取块内所有属性
                            string spacing = "0.00"; // 总是从块本身提取
                            // Values that are missing or blank stay "0.00", which later parses as
                            // 0 in the pile length.
                            string elevation = "0.00";
                            string excavationDepth = "0.00";
                            double diameter = 0;

                            // 检查所有必需属性是否已找到
                            bool spacingFound = false;
                            // These flags exist only to print the warnings below. They do not stop
                            // the block from being recorded.
                            bool elevationFound = false;
                            bool excavationDepthFound = false;

                            // 首先，从块定义（块模型）中获取直径
                            // 这些将是块的固定设计值，与分解状态无关
                            BlockTableRecord btr_def_for_geom = trans.GetObject(blkRef.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
                            // Diameter comes from the definition, not the reference, so every
                            // reference to the same definition gets the same diameter whatever its
                            // own scale. Only the first Circle found while enumerating the
                            // definition counts. With no circle the diameter stays 0.
                            if (btr_def_for_geom != null) {
                                foreach (ObjectId entityId in btr_def_for_geom) {
                                    Circle circle = trans.GetObject(entityId, OpenMode.ForRead) as Circle;
                                    if (circle != null) {
                                        // Assuming diameter is defined by a circle entity within the block definition
                                        diameter = circle.Diameter;
                                        break; // Found diameter, no need to check other entities in block for this
                                    }
                                }
                            }

                            ed.WriteMessage("\n=== 处理块: " + blockName + " ===");
                            // The attribute count and each tag and value are echoed to help trace
                            // why an attribute was or was not matched.
                            ed.WriteMessage(string.Format("块属性数量: {0}", blkRef.AttributeCollection.Count));

                            // Then, from block attributes
                            foreach (ObjectId attRefId in blkRef.AttributeCollection)
                            {
                                AttributeReference attRef = trans.GetObject(attRefId, OpenMode.ForRead) as AttributeReference;
                                if (attRef != null)
                                {
                                    // Tags and values are trimmed before comparison, so a tag
                                    // carrying a trailing space still matches the plain form.
                                    string tag = attRef.Tag?.Trim() ?? "";
                                    string value = attRef.TextString?.Trim() ?? "";
                                    ed.WriteMessage("  属性标签: [" + tag + "], 值: [" + value + "]"); // Debug输出
                                    
                                    // Spacing is accepted under either tag spelling, with or
                                    // without the "(mm)" suffix. If an attribute appears more than
                                    // once, the last one wins.
                                    if (tag == "桩间距" || tag == "桩间距 " || tag == "桩间距(mm)" || tag == "桩间距(mm) ")
                                    {
                                        spacing = string.IsNullOrEmpty(value) ? "0.00" : value;
                                        spacingFound = true;
                                        ed.WriteMessage("  ✓ 找到桩间距: " + spacing); // 添加成功标识
                                    }
                                    // The top and bottom elevation are kept as strings, so the
                                    // table shows them exactly as typed. They are parsed only to
                                    // compute the length.
                                    if (tag == "桩顶标高" || tag == "桩顶标高 ")
                                    {
                                        elevation = string.IsNullOrEmpty(value) ? "0.00" : value;
                                        elevationFound = true;
                                    }
                                    if (tag == "桩底标高" || tag == "桩底标高 ")
                                    {
                                        excavationDepth = string.IsNullOrEmpty(value) ? "0.00" : value;
                                        excavationDepthFound = true;
                                    }
                                }
                            }
                            
                            // 如果未找到属性，则记录警告
                            if (!spacingFound) {
                                // Each missing attribute is reported per reference, so a block
                                // name selected five times warns five times.
                                ed.WriteMessage($"\n警告: 块 '{blockName}' 未找到桩间距属性，使用默认值0.00");
                            }
                            if (!elevationFound) {
                                ed.WriteMessage($"\n警告: 块 '{blockName}' 未找到桩顶标高属性，使用默认值0.00");
                            }
                            if (!excavationDepthFound) {
                                ed.WriteMessage($"\n警告: 块 '{blockName}' 未找到桩底标高属性，使用默认值0.00");
                            }
                            
                            ed.WriteMessage("最终提取值 - 桩间距: " + spacing + ", 桩顶标高: " + elevation + ", 桩底标高: " + excavationDepth);

                            // 存储属性
                            var attr = new Tuple<string, string, string, string, double>(blockName, spacing, elevation, excavationDepth, diameter);
                            // One tuple is stored per reference, not per name. Grouping happens
                            // after the loop.
                            blockAttributes.Add(attr);

                            // 更新最大直径（在这里处理以供缩放计算）
                            if (diameter > maxDiameter)
                            {
                                // maxDiameter is the largest diameter across all accepted
                                // references. It sets the common legend scale below.
                                maxDiameter = diameter;
                            }
                        }
                    }

                    // 根据块名称分组并排序，以创建唯一的块属性列表
                    // 排序时使用桩径从小到大 (Item5 是直径)
                    var uniqueBlockAttributes = blockAttributes.GroupBy(attr => attr.Item1)
                                                               .Select(g => g.First())
                                                               .OrderBy(attr => attr.Item5) // Order by diameter (Item5)
                                                               .ToList();

                    // 提示用户插入点
                    PromptPointOptions ppo = new PromptPointOptions("\n选择插入点");
                    // The insertion point is asked for inside the open transaction. Up to this
                    // point nothing has been modified, so a cancel here discards nothing.
                    PromptPointResult ppr = ed.GetPoint(ppo);
                    if (ppr.Status != PromptStatus.OK)
                    {
                        return;
                    }
                    Point3d insertionPoint = ppr.Value;

                    // Create a table
                    var table = new Autodesk.AutoCAD.DatabaseServices.Table();
                    // The table uses the drawing's current table style.
                    table.TableStyle = db.Tablestyle;
                    // There is one data row per distinct block name, plus a title row and a header
                    // row. Example: three pile types give 5 rows.
                    table.NumRows = uniqueBlockAttributes.Count + 2; // +2 for title and headers
                    table.NumColumns = numColumns;
                    // The row height is used both as the cell height and, through the 0.8 factor,
                    // as the text height in every cell.
                    table.SetRowHeight(rowHeight); // Uniform row height for all rows
                    // Every column gets the full entered width.
                    table.SetColumnWidth(totalTableWidth); // Uniform column width for all columns

                    // Set table title row (row 0)
                    table.Cells[0, 0].TextString = "信息汇总";
                    table.Cells[0, 0].Alignment = CellAlignment.MiddleCenter;
                    // Example: a 375 row height gives 300-unit text.
                    table.Cells[0, 0].TextHeight = rowHeight * 0.8; // Adjust text height relative to row height

                    // Set column headers (row 1)
                    table.Cells[1, 0].TextString = "类型";
                    table.Cells[1, 0].Alignment = CellAlignment.MiddleCenter;
                    table.Cells[1, 0].TextHeight = rowHeight * 0.8;

                    table.Cells[1, 1].TextString = "图例";
                    table.Cells[1, 1].Alignment = CellAlignment.MiddleCenter;
                    table.Cells[1, 1].TextHeight = rowHeight * 0.8;

                    table.Cells[1, 2].TextString = "桩型";
                    table.Cells[1, 2].Alignment = CellAlignment.MiddleCenter;
                    table.Cells[1, 2].TextHeight = rowHeight * 0.8;

                    table.Cells[1, 3].TextString = "桩顶标高";
                    table.Cells[1, 3].Alignment = CellAlignment.MiddleCenter;
                    table.Cells[1, 3].TextHeight = rowHeight * 0.8;

                    table.Cells[1, 4].TextString = "桩底标高";
                    table.Cells[1, 4].Alignment = CellAlignment.MiddleCenter;
                    table.Cells[1, 4].TextHeight = rowHeight * 0.8;

                    table.Cells[1, 5].TextString = "桩长";
                    table.Cells[1, 5].Alignment = CellAlignment.MiddleCenter;
                    table.Cells[1, 5].TextHeight = rowHeight * 0.8;

                    // The header shows the grand total. Example: 12 references of two types give
                    // "桩数 (12)".
                    table.Cells[1, 6].TextString = "桩数 (" + totalBlockCount.ToString() + ")";
                    table.Cells[1, 6].Alignment = CellAlignment.MiddleCenter;
                    table.Cells[1, 6].TextHeight = rowHeight * 0.8;
                    // Fill the table with data
                    // Iterator starts from row 2
                    int currentRow = 2;
                    // currentRow starts at 2 to skip the title and header rows. It advances once
                    // per distinct block name, so it ends at NumRows.
                    foreach (var blockInfo in uniqueBlockAttributes)
                    {
                        string blockName = blockInfo.Item1;
                        string spacing = blockInfo.Item2;
                        string elevation = blockInfo.Item3;
                        string excavationDepth = blockInfo.Item4;
                        // The diameter is written into the pile type text after "%%c", AutoCAD's
                        // diameter-symbol code. Example: 800 and 1500 give "%%c800@1500钻孔灌注桩".
                        double diameter = blockInfo.Item5;

                        // 计算 桩长
                        double elevationValue, excavationDepthValue;
                        double pileLength = 0;
                        // Both strings must parse as doubles, using the current culture. Otherwise
                        // the pile length stays 0 and prints as "0.00".
                        if (double.TryParse(elevation, out elevationValue) && double.TryParse(excavationDepth, out excavationDepthValue))
                        {
                            // The length is top minus bottom elevation. Example: top 5.00 and
                            // bottom -20.00 give 25.00.
                            pileLength = elevationValue - excavationDepthValue;
                        }

                        // 在设置表格单元格之前，添加详细的调试信息确认循环中的变量值
                        ed.WriteMessage(string.Format("\n填充表格行 {0}: 块名={1}, 桩间距={2}, 桩顶={3}, 桩底={4}",
                                                      currentRow, blockName, spacing, elevation, excavationDepth));

                        // 桩例列 (列 0)
                        table.Cells[currentRow, 0].TextString = blockName;
                        table.Cells[currentRow, 0].Alignment = CellAlignment.MiddleCenter;
                        table.Cells[currentRow, 0].TextHeight = rowHeight * 0.8;

                        // 图例列 (列 1)
                        // 计算缩放因子
                        double scaleFactor = (diameter / maxDiameter * rowHeight / diameter);

                        // The lookup uses the block name, so a reference whose Name differs from a
                        // BlockTable key falls back to "N/A".
                        BlockTable bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                        if (bt != null && bt.Has(blockName)) { // 使用'blockName'是桩类型名称
                            ObjectId btrId = bt[blockName]; // 获取特定块定义的ObjectId
                            // Each row creates its own block record holding one reference to the
                            // pile definition at the origin. The table cell displays that record,
                            // so the legend stays linked to the pile definition.
                            BlockTableRecord newBtr = new BlockTableRecord();
                            // 块表在首行升级为可写后保持可写，之后各行不再升级
                            if (!bt.IsWriteEnabled)
                            {
                                // The block table is upgraded to write only once. It stays
                                // writable for later rows.
                                bt.UpgradeOpen();
                            }
                            bt.Add(newBtr);
                            trans.AddNewlyCreatedDBObject(newBtr, true);
                            BlockReference blockRef = new BlockReference(Point3d.Origin, btrId);
                            newBtr.AppendEntity(blockRef);
                            trans.AddNewlyCreatedDBObject(blockRef, true);
                            
                            // With the last argument false, the cell does not resize itself to the
                            // block. Size is controlled by the scale set next.
                            table.SetBlockTableRecordId(currentRow, 1, newBtr.ObjectId, false);
                            table.Cells[currentRow, 1].Alignment = CellAlignment.MiddleCenter;
                            // 应用计算出的比例
                            if (diameter > 0)
                            {
                                // The scale simplifies to rowHeight / maxDiameter, so every legend
                                // uses the same scale and the largest pile fills one row height.
                                // Example: a 375 row height and a 1000 maximum diameter give
                                // 0.375, drawing an 800 circle 300 units across. The diameter > 0
                                // guard also means maxDiameter > 0, so the division is defined.
                                table.SetBlockScale(currentRow, 1, scaleFactor);
                            }
                            // The legend rotation is fixed at 0 regardless of how the pile
                            // references were rotated in the drawing.
                            table.SetBlockRotation(currentRow, 1, 0.0);
                        } else {
                            // 可选-如果找不到块定义，则不填写或填写占位符
                            table.Cells[currentRow, 1].TextString = "N/A";
                        }

                        // 桩型列 (列 2)
                        table.Cells[currentRow, 2].TextString = "%%c" + diameter + "@" + spacing + "钻孔灌注桩";
                        table.Cells[currentRow, 2].Alignment = CellAlignment.MiddleCenter;
                        table.Cells[currentRow, 2].TextHeight = rowHeight * 0.8;

                        // 桩顶标高列 (列 3)
                        table.Cells[currentRow, 3].TextString = elevation;
                        table.Cells[currentRow, 3].Alignment = CellAlignment.MiddleCenter;
                        table.Cells[currentRow, 3].TextHeight = rowHeight * 0.8;

                        // 桩底标高列 (列 4)
                        table.Cells[currentRow, 4].TextString = excavationDepth;
                        table.Cells[currentRow, 4].Alignment = CellAlignment.MiddleCenter;
                        table.Cells[currentRow, 4].TextHeight = rowHeight * 0.8;

                        // 桩长列 (列 5)
                        table.Cells[currentRow, 5].TextString = pileLength.ToString("F2");
                        // The length is always shown with two decimals, unlike the elevation
                        // columns, which keep their typed text.
                        table.Cells[currentRow, 5].Alignment = CellAlignment.MiddleCenter;
                        table.Cells[currentRow, 5].TextHeight = rowHeight * 0.8;

                        // 桩数
                        table.Cells[currentRow, 6].TextString = blockCounts[blockName].ToString();
                        table.Cells[currentRow, 6].Alignment = CellAlignment.MiddleCenter;
                        table.Cells[currentRow, 6].TextHeight = rowHeight * 0.8;

                        // blockCounts always has this name, because every stored tuple was counted
                        // under the same key.
                        currentRow++;
                    }

                    // 设定表格位置
                    table.Position = insertionPoint;

                    // 将表格添加到模型空间
                    BlockTableRecord modelSpace = trans.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
                    // The table goes into the current space from CurrentSpaceId, which is model
                    // space or the active layout.
                    if (modelSpace != null)
                    {
                        modelSpace.AppendEntity(table);
                        trans.AddNewlyCreatedDBObject(table, true);
                    }
                    // The columns are adjusted after the table is added to the space, so the table
                    // is already database-resident when AdjustTableColumnWidths receives it.
                    AdjustTableColumnWidths(table);
                    // 删除第0行（标题行）
                    table.DeleteRows(0, 1);
                    // 最终提交表
                    trans.Commit();
                    // The reported count is the number of distinct block names, not the total
                    // number of references.
                    ed.WriteMessage(string.Format("\n灌注桩块汇总完成！共汇总 {0} 种类型的桩块。", uniqueBlockAttributes.Count));
                }
            }
            catch (System.Exception ex)
            {
                // Only the exception message is shown. The using block has already rolled back the
                // transaction by the time this runs.
                ed.WriteMessage("\n错误: 汇总灌注桩块时发生错误 - " + ex.Message);
            }
        }
    }
}
