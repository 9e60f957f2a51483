/*
 * Builds a summary table of H-section steel blocks from a user selection in the drawing. The
 * command first prompts for a selection and three table settings, and any non-OK prompt ends it.
 * Inside one transaction, it keeps only block references whose names start with "Hxg", reads their
 * tag-matched attributes into SteelProfileBlockInfo objects, and groups them by block name. It
 * then asks for an insertion point and builds a Table with a header row and one row per block
 * name, each with a legend block, spec, elevations, length, spacing and count. The table is added
 * to the current space before the transaction is committed.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MyTool.CADMainView
{
    internal partial class CadUnits
    {
        /// <summary>
        /// 汇总型钢块信息到表格中
        /// </summary>
        /// <param name="doc">当前文档</param>
        /// <param name="db">当前数据库</param>
        /// <param name="ed">命令行编辑器</param>
        public static void SummarizeSteelProfileBlocks(Document doc, Database db, Editor ed)
        {
            // Any exception thrown below is reported on the command line. Once the transaction has
            // started, leaving its using block without Commit discards everything it created.
            try
            {
                // Every later message starts with a line break, so each one prints on its own
                // command-line line.
                ed.WriteMessage("\n=== 型钢块汇总 ===");

                // 选择型钢块
                PromptSelectionOptions pso = new PromptSelectionOptions();
                pso.MessageForAdding = "\n请选择型钢块";
                PromptSelectionResult psr = ed.GetSelection(pso);

                if (psr.Status != PromptStatus.OK)
                {
                    ed.WriteMessage("\n未选择任何块。");
                    return;
                }

                // 获取用户选择的块
                List<ObjectId> blockIds = new List<ObjectId>();
                // Only non-null entries are kept. Filtering by entity type and block name happens
                // later, inside the transaction.
                foreach (SelectedObject so in psr.Value)
                {
                    if (so != null)
                    {
                        blockIds.Add(so.ObjectId);
                    }
                }

                // 获取表格配置参数
                PromptIntegerOptions pio = new PromptIntegerOptions("\n请输入表格列数 (至少8列)");
                pio.AllowNegative = false;
                pio.AllowZero = false;
                pio.DefaultValue = 8;
                PromptIntegerResult pir = ed.GetInteger(pio);
                // The prompt itself rejects zero and negative numbers, so this check only catches
                // 1 to 7. Those are too small because the data rows write to column indices 0
                // through 7, which needs eight columns.
                if (pir.Status != PromptStatus.OK || pir.Value < 8)
                {
                    ed.WriteMessage("\n表格列数必须至少为8列。");
                    return;
                }
                // Columns beyond index 7 are created with the table but never filled.
                int columns = pir.Value;

                // 获取行高
                PromptDoubleOptions pdo = new PromptDoubleOptions("\n请输入表格行高");
                pdo.AllowNegative = false;
                pdo.AllowZero = false;
                pdo.DefaultValue = 375.0;
                PromptDoubleResult pdr = ed.GetDouble(pdo);
                // A cancelled or failed prompt ends the command here, before anything is opened or
                // drawn.
                if (pdr.Status != PromptStatus.OK)
                {
                    ed.WriteMessage("\n未输入有效的表格行高，使用默认行高375。");
                    return;
                }
                // Used for every row height. Eight tenths of it is the text height, so the default
                // of 375 gives text 300 high.
                double rowHeight = pdr.Value;

                // 获取行宽
                PromptDoubleOptions pdo2 = new PromptDoubleOptions("\n请输入表格行宽");
                pdo2.AllowNegative = false;
                pdo2.AllowZero = false;
                pdo2.DefaultValue = 2500.0;
                PromptDoubleResult pdr2 = ed.GetDouble(pdo2);
                if (pdr2.Status != PromptStatus.OK)
                {
                    ed.WriteMessage("\n未输入有效的表格行宽，使用默认行宽2500。");
                    return;
                }
                // Applied as the width of every column. AdjustTableColumnWidths later receives the
                // finished table.
                double columnWidth = pdr2.Value;

                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    Dictionary<string, int> blockTypeCount = new Dictionary<string, int>();
                    List<SteelProfileBlockInfo> steelProfileBlockInfos = new List<SteelProfileBlockInfo>();
                    // 存储原始选择集中的型钢块数量
                    int originalSelectedCount = 0;

                    // 提取每个块的属性
                    foreach (ObjectId blockId in blockIds)
                    {
                        // The cast gives null for any selected entity that is not a block
                        // reference. Such entities are skipped without a message and are not
                        // counted.
                        BlockReference blockRef = trans.GetObject(blockId, OpenMode.ForRead) as BlockReference;
                        if (blockRef != null)
                        {
                            string blockName = blockRef.Name;
                            
                            // 过滤：只处理块名以"Hxg"开头的块（型钢块）
                            if (!blockName.StartsWith("Hxg", StringComparison.OrdinalIgnoreCase))
                            {
                                // Block references whose names do not start with "Hxg" in any
                                // letter case are reported and left out of the table.
                                ed.WriteMessage($"\n跳过非型钢块: {blockName}");
                                continue;
                            }
                            
                            // 增加原始选择集计数
                            originalSelectedCount++;

                            // 统计块类型
                            if (!blockTypeCount.ContainsKey(blockName))
                            {
                                blockTypeCount[blockName] = 0;
                            }
                            blockTypeCount[blockName]++;

                            // 创建型钢块信息对象
                            SteelProfileBlockInfo info = new SteelProfileBlockInfo
                            {
                                BlockName = blockName,
                                SteelType = "N/A",
                                HTypeText = "N/A",
                                PileTopElevation = 0.0,
                                PileBottomElevation = 0.0,
                                HTypeTopElevation = "N/A",
                                HTypeBottomElevation = "N/A",
                                HTypeLength = "N/A",
                                Spacing = "N/A"
                            };

                            ed.WriteMessage($"\n=== 处理块: {blockName} ===");
                            // The messages from here to the final summary are a per-block trace
                            // for checking which attribute tags and values were found.
                            ed.WriteMessage($"块属性数量: {blockRef.AttributeCollection.Count}");

                            // 遍历块的属性
                            foreach (ObjectId attRef in blockRef.AttributeCollection)
                            {
                                AttributeReference attRef2 = trans.GetObject(attRef, OpenMode.ForRead) as AttributeReference;
                                if (attRef2 != null)
                                {
                                    // A null tag or text string becomes an empty string, so the
                                    // Trim and comparisons below never see null.
                                    string rawTag = attRef2.Tag ?? "";
                                    string rawValue = attRef2.TextString ?? "";
                                    
                                    ed.WriteMessage($"\n  原始属性标签: [{rawTag}], 长度: {rawTag.Length}");
                                    ed.WriteMessage($"  原始属性值: [{rawValue}], 长度: {rawValue.Length}");

                                    // 标准化标签（去除首尾空格）
                                    string tag = rawTag.Trim();
                                    string value = rawValue.Trim();
                                    
                                    // Matching uses the trimmed tag and value, so a tag padded
                                    // with spaces still matches one of the exact names below.
                                    ed.WriteMessage($"  标准化标签: [{tag}], 长度: {tag.Length}");
                                    ed.WriteMessage($"  标准化值: [{value}]");

                                    // 匹配H型钢规格的属性标签
                                    if (tag == "H型钢" || tag == "H型钢规格")
                                    {
                                        // The tag checks are separate if statements, not an
                                        // else-if chain. If a block carries two aliases of the
                                        // same field, for example both 桩顶标高 and 顶标高, the alias
                                        // that comes later in the attribute collection wins. An
                                        // empty value is stored as "N/A".
                                        info.HTypeText = string.IsNullOrEmpty(value) ? "N/A" : value;
                                        ed.WriteMessage($"  ✓ 解析H型钢: {info.HTypeText}");
                                    }
                                    // 匹配桩顶标高
                                    if (tag == "桩顶标高" || tag == "H型钢顶标高" || tag == "顶标高")
                                    {
                                        ed.WriteMessage($"  尝试解析桩顶标高值: [{value}]");
                                        // Parsing uses the current culture. A value that fails to
                                        // parse leaves the elevation at 0.0, which the code below
                                        // treats the same as "not found".
                                        if (double.TryParse(value, out double topElevation))
                                        {
                                            info.PileTopElevation = topElevation;
                                            ed.WriteMessage($"  ✓ 解析桩顶标高成功: {topElevation}");
                                        }
                                        else
                                        {
                                            ed.WriteMessage($"  ✗ 桩顶标高解析失败: [{value}]");
                                        }
                                    }
                                    // 匹配桩底标高
                                    if (tag == "桩底标高" || tag == "H型钢底标高" || tag == "底标高")
                                    {
                                        ed.WriteMessage($"  尝试解析桩底标高值: [{value}]");
                                        // Same rule as the top elevation: on failure the field
                                        // keeps 0.0 and its table cell shows "N/A".
                                        if (double.TryParse(value, out double bottomElevation))
                                        {
                                            info.PileBottomElevation = bottomElevation;
                                            ed.WriteMessage($"  ✓ 解析桩底标高成功: {bottomElevation}");
                                        }
                                        else
                                        {
                                            ed.WriteMessage($"  ✗ 桩底标高解析失败: [{value}]");
                                        }
                                    }
                                    // 匹配间距
                                    if (tag == "间距" || tag == "桩间距" || tag == "间距(mm)")
                                    {
                                        // Spacing is copied as text without parsing, so units or
                                        // other characters in the attribute appear unchanged in
                                        // the table.
                                        info.Spacing = string.IsNullOrEmpty(value) ? "N/A" : value;
                                        ed.WriteMessage($"  ✓ 解析间距: {info.Spacing}");
                                    }
                                }
                            }

                            // 添加属性提取总结调试信息
                            ed.WriteMessage($"\n=== 属性提取总结 ===");
                            // Prints the raw doubles before they are formatted as strings.
                            ed.WriteMessage($"  桩顶标高值: {info.PileTopElevation}");
                            ed.WriteMessage($"  桩底标高值: {info.PileBottomElevation}");
                            ed.WriteMessage($"  间距值: {info.Spacing}");
                            ed.WriteMessage($"  H型钢规格: {info.HTypeText}");
                            
                            // 填充表格中的新字段
                            // H型钢顶标高
                            info.HTypeTopElevation = info.PileTopElevation != 0.0 ? info.PileTopElevation.ToString("F2") : "N/A";
                            
                            // H型钢底标高
                            info.HTypeBottomElevation = info.PileBottomElevation != 0.0 ? info.PileBottomElevation.ToString("F2") : "N/A";
                            
                            // H型钢长度（桩顶标高-桩底标高）
                            if (info.PileTopElevation != 0.0 && info.PileBottomElevation != 0.0)
                            {
                                // This is only computed when both elevations are non-zero. For
                                // example, top 3.5 and bottom -12.0 give 15.50. If either
                                // elevation is missing or exactly 0.0, the length stays "N/A".
                                double length = info.PileTopElevation - info.PileBottomElevation;
                                info.HTypeLength = length.ToString("F2");
                            }
                            
                            ed.WriteMessage($"\n最终提取值 - H型钢规格: {info.HTypeText}, 桩顶标高: {info.PileTopElevation}, 桩底标高: {info.PileBottomElevation}, H型钢顶标高: {info.HTypeTopElevation}, H型钢底标高: {info.HTypeBottomElevation}, H型钢长: {info.HTypeLength}, 间距: {info.Spacing}");

                            // One entry is added per qualifying block reference. Duplicates are
                            // merged in the grouping step below.
                            steelProfileBlockInfos.Add(info);
                        }
                    }

                    // 按块类型分组，统计数量
                    var groupedInfos = steelProfileBlockInfos.GroupBy(attr => attr.BlockName)
                        .Select(g => {
                            // Each group is represented by its first element in selection order,
                            // with Count set to the group size. The table therefore shows the
                            // attribute values of the first block of each name, and the values of
                            // the other blocks with that name are not shown. Rows are sorted by
                            // block name.
                            var first = g.First();
                            first.Count = g.Count();
                            return first;
                        })
                        .OrderBy(attr => attr.BlockName)
                        .ToList();

                    // 选择插入点
                    PromptPointOptions ppo = new PromptPointOptions("\n选择插入点");
                    // A cancelled point prompt returns inside the using block, so the transaction
                    // is disposed without commit and the drawing is not changed.
                    PromptPointResult ppr = ed.GetPoint(ppo);

                    if (ppr.Status != PromptStatus.OK)
                    {
                        return;
                    }

                    Point3d insertPoint = ppr.Value;

                    // 使用用户输入的表格配置参数
                    // 列数：原型钢块符号列、H型钢列、H型钢顶标高、H型钢底标高、H型钢长、间距、数量列（已符合要求，直接使用用户输入）

                    // 创建表格：每种类型种的型钢符号唯一，记录该型钢块数量
                    var table = new Autodesk.AutoCAD.DatabaseServices.Table();
                    // The table takes the drawing's current table style. The explicit heights,
                    // widths and alignments below override its layout.
                    table.TableStyle = db.Tablestyle;
                    // Row 0 is the title and row 1 is the header, so data rows run from index 2 to
                    // groups + 1. For example, three block names give five rows.
                    table.NumRows = groupedInfos.Count + 2; // 加上标题行和表头
                    table.NumColumns = columns;
                    // 使用统一行高和列宽
                    table.SetRowHeight(rowHeight);
                    table.SetColumnWidth(columnWidth);

                    // 填充标题行（水平垂直居中）
                    table.Cells[0, 0].TextString = "信息汇总";
                    table.Cells[0, 0].Alignment = CellAlignment.MiddleCenter;
                    // Every cell written in this method gets the same alignment and a text height
                    // of 0.8 times the row height.
                    table.Cells[0, 0].TextHeight = rowHeight * 0.8;

                    // 填充表头（水平垂直居中）
                    table.Cells[1, 0].TextString = "类型";
                    table.Cells[1, 0].Alignment = CellAlignment.MiddleCenter;
                    table.Cells[1, 0].TextHeight = rowHeight * 0.8;

                    // The 图例 column is filled per row with a block reference instead of text.
                    table.Cells[1, 1].TextString = "图例";
                    table.Cells[1, 1].Alignment = CellAlignment.MiddleCenter;
                    table.Cells[1, 1].TextHeight = rowHeight * 0.8;

                    table.Cells[1, 2].TextString = "H型钢规格";
                    table.Cells[1, 2].Alignment = CellAlignment.MiddleCenter;
                    table.Cells[1, 2].TextHeight = rowHeight * 0.8;



                    table.Cells[1, 3].TextString = "H型钢顶标高";
                    table.Cells[1, 3].Alignment = CellAlignment.MiddleCenter;
                    table.Cells[1, 3].TextHeight = rowHeight * 0.8;

                    table.Cells[1, 4].TextString = "H型钢底标高";
                    table.Cells[1, 4].Alignment = CellAlignment.MiddleCenter;
                    table.Cells[1, 4].TextHeight = rowHeight * 0.8;

                    table.Cells[1, 5].TextString = "H型钢长";
                    table.Cells[1, 5].Alignment = CellAlignment.MiddleCenter;
                    table.Cells[1, 5].TextHeight = rowHeight * 0.8;

                    // The header of column 7 is written after the data loop, because its text
                    // includes the total count.
                    table.Cells[1, 6].TextString = "间距(mm)";
                    table.Cells[1, 6].Alignment = CellAlignment.MiddleCenter;
                    table.Cells[1, 6].TextHeight = rowHeight * 0.8;

                    

                    // 填充数据行（水平垂直居中）
                    int row = 2;
                    // Accumulates the group counts, so it ends equal to the number of Hxg block
                    // references that were processed.
                    double totalSelectedCount = 0;
                    foreach (SteelProfileBlockInfo info in groupedInfos)
                    {
                        // 获取型钢符号
                        string blockSymbol = info.BlockName;

                        // 图例列设置统一比例为1
                        double blockScale = 1.0;
                        
                        // 填充类型列（水平垂直居中）
                        ed.WriteMessage($"\n填充表格行 {row}: 块名={blockSymbol}");
                        // The type column shows the block name itself, such as the full "Hxg..."
                        // name.
                        table.Cells[row, 0].TextString = blockSymbol;
                        table.Cells[row, 0].Alignment = CellAlignment.MiddleCenter;
                        table.Cells[row, 0].TextHeight = rowHeight * 0.8;

                        // 添加块到表格中（水平垂直居中）
                        // 从数据库的块表中获取对应的块定义
                        BlockTable blockTable = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                        // The legend is only drawn when the drawing's block table contains a
                        // definition with this name. Otherwise the cell gets "N/A".
                        if (blockTable != null && blockTable.Has(blockSymbol))
                        {
                            // 获取块定义
                            ObjectId blockDefinitionId = blockTable[blockSymbol];
                            
                            // 创建块参照记录
                            BlockTableRecord blockTableRecord = new BlockTableRecord();
                            // The block table must be open for write before Add; once upgraded it
                            // stays open for write for the rest of the transaction, so only the
                            // first row upgrades it.
                            if (!blockTable.IsWriteEnabled)
                            {
                                blockTable.UpgradeOpen();
                            }
                            // A new block table record is created for every data row. Its single
                            // entity is a reference to the steel block definition at the origin,
                            // and that record is what the legend cell displays.
                            blockTable.Add(blockTableRecord);
                            trans.AddNewlyCreatedDBObject(blockTableRecord, true);
                            
                            // 创建块参照
                            BlockReference blockReference = new BlockReference(Point3d.Origin, blockDefinitionId);
                            // The reference must be appended to its owner record before the
                            // transaction can register it as newly created.
                            blockTableRecord.AppendEntity(blockReference);
                            trans.AddNewlyCreatedDBObject(blockReference, true);
                            
                            // 设置块到单元格
                            table.SetBlockTableRecordId(row, 1, blockTableRecord.ObjectId, false);
                            table.Cells[row, 1].Alignment = CellAlignment.MiddleCenter;
                            // blockScale is fixed at 1.0 and rotation at 0, so each legend draws
                            // the block at its definition size.
                            table.SetBlockScale(row, 1, blockScale);
                            table.SetBlockRotation(row, 1, 0.0);
                        }
                        else
                        {
                            table.Cells[row, 1].TextString = "N/A";
                        }

                        // 处理H型钢规格，确保以'H'开头
                        string hTypeText = info.HTypeText ?? "N/A";
                        if (!string.IsNullOrEmpty(info.HTypeText) && info.HTypeText != "N/A")
                        {
                            // A spec without a leading uppercase H gets one added. "300x300"
                            // becomes "H300x300", while "H300x300" and "N/A" are kept as they are.
                            hTypeText = info.HTypeText.StartsWith("H") ? info.HTypeText : "H" + info.HTypeText;
                        }
                        table.Cells[row, 2].TextString = hTypeText;
                        table.Cells[row, 2].Alignment = CellAlignment.MiddleCenter;
                        table.Cells[row, 2].TextHeight = rowHeight * 0.8;

                        // The elevation and length fields were already formatted with two decimals
                        // or set to "N/A" during extraction. The null fallbacks only apply if they
                        // were left unset.
                        table.Cells[row, 3].TextString = info.HTypeTopElevation ?? "N/A";
                        table.Cells[row, 3].Alignment = CellAlignment.MiddleCenter;
                        table.Cells[row, 3].TextHeight = rowHeight * 0.8;



                        table.Cells[row, 4].TextString = info.HTypeBottomElevation ?? "N/A";
                        table.Cells[row, 4].Alignment = CellAlignment.MiddleCenter;
                        table.Cells[row, 4].TextHeight = rowHeight * 0.8;

                        table.Cells[row, 5].TextString = info.HTypeLength ?? "N/A";
                        table.Cells[row, 5].Alignment = CellAlignment.MiddleCenter;
                        table.Cells[row, 5].TextHeight = rowHeight * 0.8;

                        table.Cells[row, 6].TextString = info.Spacing ?? "N/A";
                        table.Cells[row, 6].Alignment = CellAlignment.MiddleCenter;
                        table.Cells[row, 6].TextHeight = rowHeight * 0.8;

                        
                        // 填充数量列（水平垂直居中）
                        table.Cells[row, 7].TextString = info.Count.ToString();
                        // The count cell shows how many selected blocks share this row's block
                        // name.
                        table.Cells[row, 7].Alignment = CellAlignment.MiddleCenter;
                        table.Cells[row, 7].TextHeight = rowHeight * 0.8;

                        // The count is added before row advances, so the total matches the rows
                        // written so far.
                        totalSelectedCount += info.Count;
                        row++;
                    }

                    // 更新数量列标题，显示总数
                    table.Cells[1, 7].TextString = $"数量({totalSelectedCount})";
                    // For example, three HxgA blocks and two HxgB blocks give a header of 数量(5).
                    table.Cells[1, 7].Alignment = CellAlignment.MiddleCenter;
                    table.Cells[1, 7].TextHeight = rowHeight * 0.8;

                    // 设置表格插入点
                    table.Position = insertPoint;

                    // 添加表格到当前空间
                    BlockTableRecord currentSpace = trans.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
                    // The current space is opened for write so the table can be appended to it. If
                    // the cast fails, the table is not added.
                    if (currentSpace != null)
                    {
                        currentSpace.AppendEntity(table);
                        trans.AddNewlyCreatedDBObject(table, true);
                    }

                    // 调整列宽以适应内容
                    AdjustTableColumnWidths(table);

                    // 删除第一行
                    table.DeleteRows(0, 1);

                    // 提交事务
                    trans.Commit();

                    // By this point the title row has been deleted, so the committed table starts
                    // with the header row. The reported number is the count of distinct block
                    // names, not of block references.
                    ed.WriteMessage($"\n型钢块汇总完成！共汇总 {groupedInfos.Count} 种类型的型钢块。");
                }
            }
            catch (System.Exception ex)
            {
                // Only the exception message is shown. Because the exception leaves the using
                // block before Commit, nothing from this run stays in the drawing.
                ed.WriteMessage($"\n错误: 汇总型钢块时发生错误 - {ex.Message}");
            }
        }


    }
}
