/*
 * Builds a summary table of mixing-pile blocks. The user selects objects, sets the column count,
 * row height and column width, and then picks an insertion point. Inside one transaction, each
 * selected block reference whose name starts with JBZ (in any case) is read for its arc diameter,
 * its number of distinct arc centres and its tagged attributes, and a count is kept for each name.
 * One row per distinct name, sorted by diameter, goes into a new table with a scaled legend block.
 * The table is appended to the current space and its title row is removed before commit.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Management;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using Table = Autodesk.AutoCAD.DatabaseServices.Table;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;

namespace MyTool.CADMainView
{
    internal partial class CadUnits
    {
        /// <summary>
        /// 汇总搅拌桩块信息
        /// </summary>
        public static void SummarizeMixingPileBlocks(Document doc, Database db, Editor ed)
        {
            // Any exception below is reported as a message. If it is thrown before Commit, the
            // using block disposes the open transaction and the drawing keeps none of the changes.
            try
            {
                ed.WriteMessage("\n=== 搅拌桩块汇总 ===");
                
                // 步骤1: 用户框选搅拌桩块
                PromptSelectionOptions selectionOptions = new PromptSelectionOptions();
                selectionOptions.MessageForAdding = "\n请选择搅拌桩块";
                // The selection accepts any object type. Filtering down to JBZ block references
                // happens later, inside the transaction.
                PromptSelectionResult selectionResult = ed.GetSelection(selectionOptions);
                
                if (selectionResult.Status != PromptStatus.OK)
                {
                    ed.WriteMessage("\n未选择任何块。");
                    return;
                }
                
                // 获取选择集中的块ID列表
                List<ObjectId> mixingPileBlocks = new List<ObjectId>();
                // Only ObjectIds are collected here, because objects can be opened only within a
                // transaction. Several references to the same block can appear, and every one of
                // them is counted later.
                foreach (SelectedObject selObj in selectionResult.Value)
                {
                    if (selObj != null)
                    {
                        // 在事务中再检查每个块的名称是否以"JBZ"开头
                        mixingPileBlocks.Add(selObj.ObjectId);
                    }
                }

                // 新增：用户自定义表格列数
                PromptIntegerOptions colOptions = new PromptIntegerOptions("\n请输入表格列数 (至少7列)");
                colOptions.AllowNegative = false;
                colOptions.AllowZero = false;
                colOptions.DefaultValue = 7;
                PromptIntegerResult colResult = ed.GetInteger(colOptions);
                
                // The prompt already rejects zero and negative numbers; this check also rejects 1
                // to 6. The header writes into columns 0 through 6, or 0 through 8 when the
                // reinforcement columns are added, so a smaller table would have no cells for
                // those headers.
                if (colResult.Status != PromptStatus.OK || colResult.Value < 7)
                {
                    ed.WriteMessage("\n表格列数必须至少为7列。");
                    return;
                }
                
                // This is the base count. It grows by two further down when any pile has a
                // positive weak depth, and any columns beyond those the headers use stay blank.
                int tableColumns = colResult.Value;

                PromptDoubleOptions rowOptions = new PromptDoubleOptions("\n请输入表格行高");
                rowOptions.AllowNegative = false;
                rowOptions.AllowZero = false;
                rowOptions.DefaultValue = 375;
                PromptDoubleResult rowResult = ed.GetDouble(rowOptions);
                // A cancelled or invalid entry ends the command here, before any transaction is
                // opened, so the drawing is not touched.
                if (rowResult.Status != PromptStatus.OK)
                {
                    ed.WriteMessage("\n未输入有效的表格行高，使用默认行高375。");
                    return;
                }

                // Row height also sets every cell's text height, at 0.8 times this value, and the
                // shared legend scale further down.
                double rowHeight = rowResult.Value;
                
                // 新增：用户自定义表格行宽
                PromptDoubleOptions widthOptions = new PromptDoubleOptions("\n请输入表格行宽");
                widthOptions.AllowNegative = false;
                widthOptions.AllowZero = false;
                widthOptions.DefaultValue = 2500;
                PromptDoubleResult widthResult = ed.GetDouble(widthOptions);
                if (widthResult.Status != PromptStatus.OK)
                {
                    ed.WriteMessage("\n未输入有效的表格行宽，使用默认行宽2500。");
                    return;
                }

                // This width is given to every column through SetColumnWidth before
                // AdjustTableColumnWidths runs on the inserted table.
                double columnWidth = widthResult.Value;

                
                // 步骤2: 遍历所有搅拌桩块，提取属性信息
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    // The dictionary is keyed by block name and counts every kept reference. The
                    // count column therefore reports all instances, even though only one row per
                    // name is shown.
                    Dictionary<string, int> blockCounts = new Dictionary<string, int>(); // 存储每种类型桩的数量
                    // This list holds one entry per kept reference, repeats of a name included.
                    // Deduplication happens after the loop.
                    List<MixingPileBlockInfo> blockAttributes = new List<MixingPileBlockInfo>();
                    // This is the largest diameter among kept blocks. It fixes the single legend
                    // scale used for every row.
                    double maxRowDiameter = 0; // 直径
                    // This counts all kept references across all names. It is shown in the count
                    // header, for example 桩数 (12).
                    int totalMixingPileBlocks = 0; // 桩块总数   
                    
                    foreach (ObjectId blockRefId in mixingPileBlocks)
                    {
                        // The as-cast gives null for selected objects that are not block
                        // references, so such objects are skipped without a message.
                        BlockReference blockRef = trans.GetObject(blockRefId, OpenMode.ForRead) as BlockReference;
                        if (blockRef != null)
                        {
                            // 检查块名是否以"JBZ"开头
                            string blockName = blockRef.Name;
                            // The comparison ignores case, so jbz and Jbz prefixes also pass.
                            // Other block references are reported and skipped, and they add
                            // nothing to the counts.
                            if (!blockName.StartsWith("JBZ", StringComparison.OrdinalIgnoreCase))
                            {
                                ed.WriteMessage($"\n跳过非搅拌桩块: {blockName}");
                                continue; // 跳过不符合条件的块
                            }
                            
                            totalMixingPileBlocks += 1; // 增加桩块总数
                            
                            // 统计该类型桩的数量
                            if (!blockCounts.ContainsKey(blockName))
                            {
                                blockCounts[blockName] = 0;
                            }
                            blockCounts[blockName]++;
                            
                            // 获取块属性
                            // 初始化属性变量
                            string spacing = "0.00";
                            string topElevation = "0.00";
                            string bottomElevation = "0.00";
                            string pileLength = "0.00";
                            string weakDepth = "0.00";
                            string strongDepth = "0.00";
                            // Diameter and centre count stay 0 if the definition cannot be opened.
                            // A centre count of 0 later shows as 未知.
                            double diameter = 0;
                            int centerCount = 0; // 新增：圆心数量
                            
                            // 初始化属性标记
                            bool spacingFound = false;
                            // These flags only decide which warnings are printed after the
                            // attribute loop. The values already default to 0.00.
                            bool topElevationFound = false;
                            bool bottomElevationFound = false;
                            bool weakDepthFound = false;
                            bool strongDepthFound = false;

                            // 在提取属性信息的部分添加弧线判断
                            BlockTableRecord blockDef = trans.GetObject(blockRef.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
                            if (blockDef != null)
                            {
                                // Diameters and centres come from the block definition, not from
                                // the reference. All references of one name therefore share the
                                // same diameter and pile type.
                                List<double> arcDiameters = GetArcDiameters(blockDef, trans);
                                centerCount = GetUniqueArcCenters(blockDef, trans); // 新增：获取圆心数量
                                // 检查所有弧线直径是否一致
                                if (CheckDiametersConsistency(arcDiameters) && arcDiameters.Count > 0)
                                {
                                    // When the consistency check passes and at least one diameter
                                    // is returned, the first diameter stands for the block.
                                    diameter = arcDiameters[0];
                                }
                                else
                                {
                                    // An empty list or a failed check ends the whole command.
                                    // Returning inside the using block discards the transaction,
                                    // so no table is produced for any block.
                                    ed.WriteMessage($"\n块中弧线直径不一致！");
                                    return;
                                }
                            }
                            ed.WriteMessage($"\n=== 处理块: {blockName} ===");
                            ed.WriteMessage($"块属性数量: {blockRef.AttributeCollection.Count}");
                            // 遍历块的属性
                            foreach (ObjectId attRefId in blockRef.AttributeCollection)
                            {
                                AttributeReference attRef = trans.GetObject(attRefId, OpenMode.ForRead) as AttributeReference;
                                if (attRef != null)
                                {
                                    // Tag and value are trimmed, and null becomes an empty string,
                                    // so the Contains tests below never see null.
                                    string tag = attRef.Tag?.Trim() ?? "";
                                    string value = attRef.TextString?.Trim() ?? "";
                                    
                                    ed.WriteMessage($"  属性标签: [{tag}], 值: [{value}]");
                                    
                                    // 根据属性标签提取对应值
                                    if (tag.Contains("桩间距"))
                                    {
                                        // The tests are separate ifs, not else-if, so a tag
                                        // containing several key phrases sets each matching field.
                                        // If two attributes match the same phrase, the later one
                                        // in the collection wins. An empty value falls back to
                                        // 0.00.
                                        spacing = string.IsNullOrEmpty(value) ? "0.00" : value;
                                        spacingFound = true;
                                        ed.WriteMessage($"  ✓ 找到桩间距: {spacing}");
                                    }
                                    if (tag.Contains("桩顶标高"))
                                    {
                                        topElevation = string.IsNullOrEmpty(value) ? "0.00" : value;
                                        topElevationFound = true;
                                        ed.WriteMessage($"  ✓ 找到桩顶标高: {topElevation}");
                                    }
                                    if (tag.Contains("桩底标高"))
                                    {
                                        bottomElevation = string.IsNullOrEmpty(value) ? "0.00" : value;
                                        bottomElevationFound = true;
                                        ed.WriteMessage($"  ✓ 找到桩底标高: {bottomElevation}");
                                    }
                                    // Any tag that contains 弱加固 matches, not only the full phrase
                                    // 弱加固深度. The strong test below works the same way.
                                    if (tag.Contains("弱加固深度") || tag.Contains("弱加固"))
                                    {
                                        weakDepth = string.IsNullOrEmpty(value) ? "0.00" : value;
                                        weakDepthFound = true;
                                        ed.WriteMessage($"  ✓ 找到弱加固深度: {weakDepth}");
                                    }
                                    if (tag.Contains("强加固深度") || tag.Contains("强加固"))
                                    {
                                        strongDepth = string.IsNullOrEmpty(value) ? "0.00" : value;
                                        strongDepthFound = true;
                                        ed.WriteMessage($"  ✓ 找到强加固深度: {strongDepth}");
                                    }
                                }
                            }

                            // Non-numeric attribute text counts as zero. A missing attribute keeps
                            // "0.00" and parses as zero too.
                            double weakDepthNumber, strongDepthNumber;
                            double.TryParse(weakDepth, out weakDepthNumber);
                            double.TryParse(strongDepth, out strongDepthNumber);
                            // Pile length is the plain sum of the two depth texts. For example, a
                            // weak depth of 2000 and a strong depth of 8000 give 10000.00.
                            double pileLengthNumber = weakDepthNumber + strongDepthNumber;
                            
                            pileLength = pileLengthNumber.ToString("F2");
                            
                            ed.WriteMessage($"最终提取值 - 桩间距: {spacing}, 桩顶标高: {topElevation}, 桩底标高: {bottomElevation}, 弱加固深度: {weakDepth}, 强加固深度: {strongDepth}, 桩长: {pileLength}");
                            
                            // These are warnings only. Missing attributes keep their defaults, and
                            // the block still produces a row.
                            if (!spacingFound) ed.WriteMessage($"\n警告: 块 '{blockName}' 未找到桩间距属性，使用默认值0.00");
                            if (!topElevationFound) ed.WriteMessage($"\n警告: 块 '{blockName}' 未找到桩顶标高属性，使用默认值0.00");
                            if (!bottomElevationFound) ed.WriteMessage($"\n警告: 块 '{blockName}' 未找到桩底标高属性，使用默认值0.00");
                            if (!weakDepthFound) ed.WriteMessage($"\n警告: 块 '{blockName}' 未找到弱加固深度属性，使用默认值0.00");
                            if (!strongDepthFound) ed.WriteMessage($"\n警告: 块 '{blockName}' 未找到强加固深度属性，使用默认值0.00");
                            
                            // One entry is added per reference. Only the first entry for each name
                            // survives the grouping below, so attribute values on later references
                            // of that name do not appear in the table.
                            blockAttributes.Add(new MixingPileBlockInfo
                            {
                                BlockName = blockName,
                                Spacing = spacing,
                                TopElevation = topElevation,
                                BottomElevation = bottomElevation,
                                WeakDepth = weakDepth,
                                StrongDepth = strongDepth,
                                PileLength = pileLength, // 新增：桩长
                                UniqueCenterCount = centerCount, // 新增：圆心数量
                                Diameter = diameter
                            });

                            if (diameter > maxRowDiameter)
                            {
                                maxRowDiameter = diameter;
                            }
                        }
                    }
                    
                    // 步骤2.5: 检查是否有弱加固信息，如果有，则增加表格列数
                    bool weakDepthNonZero = blockAttributes.Any(attr => double.TryParse(attr.WeakDepth, out double val) && val > 0);
                    // This is true when any kept reference, including ones later dropped by
                    // deduplication, has a weak depth that parses to a positive number. In that
                    // case every row uses the layout with two range columns.
                    if (weakDepthNonZero) 
                    {
                        tableColumns += 2; // 增加两列
                        ed.WriteMessage($"\n检测到弱加固信息，表格列数自动调整为 {tableColumns} 列（包含弱加固起止标高和强加固起止标高两列）。");

                        foreach (var attr in blockAttributes)
                        {
                            // An entry gets null ranges when any of its four values fails to parse
                            // or its weak depth is zero. The table shows null ranges as "-".
                            if (double.TryParse(attr.TopElevation, out double top) &&
                                double.TryParse(attr.BottomElevation, out double bottom) &&
                                double.TryParse(attr.WeakDepth, out double weak) &&
                                double.TryParse(attr.StrongDepth, out double strong))
                            {
                            
                                if (weak == 0)
                                {
                                    attr.WeakReinforcementElevation = null; // 设置为 null 表示不显示
                                    attr.StrongReinforcementElevation = null; // 设置为 null 表示不显示
                                    continue;
                                }
                                
                                //计算弱加固起止标高
                                double weakTotal = weak / 1000; //弱加固
                                double strongTotal = strong / 1000; //强加固
                                // Depths are divided by 1000 and subtracted downward from the top
                                // elevation. With a top of 3.50, weak 2000 and strong 8000, the
                                // weak range is 3.50~1.50.
                                double weakStart = top;
                                double weakEnd = top - weakTotal;
                                attr.WeakReinforcementElevation = string.Format("{0:F2}~{1:F2}", weakStart, weakEnd);

                                // The strong range starts where the weak range ends, so the two
                                // ranges join. The example continues as 1.50~-6.50.
                                double strongStart = weakEnd;
                                double strongEnd = strongStart - strongTotal;
                                attr.StrongReinforcementElevation = string.Format("{0:F2}~{1:F2}", strongStart, strongEnd);

                            }
                            else
                            {
                                attr.WeakReinforcementElevation = null; // 设置为 null 表示不显示
                                attr.StrongReinforcementElevation = null; // 设置为 null 表示不显示
                            }
                        }
                    }

                        // 按块名去重，并按直径排序
                        List<MixingPileBlockInfo> reorderedAttributes = blockAttributes
                        .GroupBy(attr => attr.BlockName)
                        .Select(g => g.First())
                        .OrderBy(attr => attr.Diameter)
                        .ToList();
                
                    // 步骤3: 创建表格
                    // 获取用户点击的插入点
                    PromptPointOptions pointOptions = new PromptPointOptions("\n选择插入点");
                    // The point is requested while the transaction is open. Cancelling returns
                    // without a commit, so nothing from the scan is kept.
                    PromptPointResult pointResult = ed.GetPoint(pointOptions);
                    
                    if (pointResult.Status != PromptStatus.OK)
                    {
                        return; // 用户取消了操作
                    }
                    
                    Point3d insertionPoint = pointResult.Value;
                    
                    // 使用用户自定义的表格行数和列数
                    var table = new Autodesk.AutoCAD.DatabaseServices.Table();
                    table.TableStyle = db.Tablestyle; // 设置表格样式
                    // reorderedAttributes has one row per distinct name, taken from its first
                    // reference and sorted by ascending diameter; OrderBy keeps selection order
                    // for equal diameters. With three names the table starts with five rows:
                    // title, header and three data rows.
                    table.NumRows = reorderedAttributes.Count + 2; // 表头 + 数据行
                    table.NumColumns = tableColumns; // 根据是否有加固信息动态调整列数
                    table.SetRowHeight(rowHeight); // 设置行高
                    table.SetColumnWidth(columnWidth); // 设置列宽
                    
                    // 设置表格标题
                    table.Cells[0, 0].TextString = "信息汇总";
                    // Row 0 holds a title that is deleted after insertion, so the final table
                    // begins with the header row.
                    table.Cells[0, 0].Alignment = CellAlignment.MiddleCenter;
                    table.Cells[0, 0].TextHeight = rowHeight * 0.8;
                    
                    // 设置表头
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

                    // Without range columns the header runs from 类型 to 桩数 in columns 0 to 6. With
                    // them, the ranges take columns 5 and 6, and length and count move to 7 and 8.
                    // The data rows below must follow the same column map.
                    if (weakDepthNonZero)
                    {
                        table.Cells[1, 5].TextString = "弱加固起止标高";
                        table.Cells[1, 5].Alignment = CellAlignment.MiddleCenter;
                        table.Cells[1, 5].TextHeight = rowHeight * 0.8;

                        table.Cells[1, 6].TextString = "强加固起止标高";
                        table.Cells[1, 6].Alignment = CellAlignment.MiddleCenter;
                        table.Cells[1, 6].TextHeight = rowHeight * 0.8;

                        table.Cells[1, 7].TextString = "桩长";
                        table.Cells[1, 7].Alignment = CellAlignment.MiddleCenter;
                        table.Cells[1, 7].TextHeight = rowHeight * 0.8;
                        
                        table.Cells[1, 8].TextString = "桩数 (" + totalMixingPileBlocks.ToString() + ")";
                        table.Cells[1, 8].Alignment = CellAlignment.MiddleCenter;
                        table.Cells[1, 8].TextHeight = rowHeight * 0.8;
                    }
                    else
                    {
                        table.Cells[1, 5].TextString = "桩长";
                        table.Cells[1, 5].Alignment = CellAlignment.MiddleCenter;
                        table.Cells[1, 5].TextHeight = rowHeight * 0.8;

                        table.Cells[1, 6].TextString = "桩数 (" + totalMixingPileBlocks.ToString() + ")";
                        table.Cells[1, 6].Alignment = CellAlignment.MiddleCenter;
                        table.Cells[1, 6].TextHeight = rowHeight * 0.8;
                    }
                    
                    // 填充数据行
                    int dataRow = 2;
                    foreach (var attr in reorderedAttributes)
                    {
                        string blockName = attr.BlockName;
                        string spacing = attr.Spacing;
                        string topElevation = attr.TopElevation;
                        string bottomElevation = attr.BottomElevation;
                        string weakDepth = attr.WeakDepth;
                        string strongDepth = attr.StrongDepth;
                        string pileLength = attr.PileLength;
                        int centerCount = attr.UniqueCenterCount; // 新增：圆心数量
                        double diameter = attr.Diameter;

                        // The expression reduces to rowHeight / maxRowDiameter, so every legend
                        // shares one factor and pile sizes stay in proportion to each other. With
                        // a row height of 375 and a largest diameter of 850, the factor is about
                        // 0.441, and an 850 arc is drawn 375 units across.
                        double scale = diameter / maxRowDiameter * rowHeight / diameter;

                        ed.WriteMessage($"\n填充表格行 {dataRow}: 块名={blockName}, 桩顶={topElevation}, 桩底={bottomElevation}, 弱加固={weakDepth}, 强加固={strongDepth}, 桩长={pileLength}");
                        
                        string pileType;

                        // Centre counts of 1 to 5 map to numerals, more than five gives 多, and 0
                        // gives 未知.
                        switch (centerCount)
                        {
                            case 1:
                                pileType = "单";
                                break;
                            case 2:
                                pileType = "双";
                                break;
                            case 3:
                                pileType = "三";
                                break;
                            case 4:
                                pileType = "四";
                                break;
                            case 5:
                                pileType = "五";
                                break;
                            default:
                                pileType = centerCount > 5 ? "多" : "未知";
                                break;
                        }
                        
                        // 类型
                        table.Cells[dataRow, 0].TextString = blockName;
                        table.Cells[dataRow, 0].Alignment = CellAlignment.MiddleCenter;
                        table.Cells[dataRow, 0].TextHeight = rowHeight * 0.8;
                            
                        // 图例 - 插入原始块图例
                        BlockTable bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                        // The lookup uses the block name of the deduplicated row, so each name
                        // gets exactly one legend.
                        if (bt != null && bt.Has(blockName))
                        {
                            ObjectId blockId = bt[blockName];
                            
                            // 创建一个包装块记录
                            BlockTableRecord wrapperRecord = new BlockTableRecord();
                            
                            // 临时解锁块表以添加新记录（首行升级后保持可写）
                            if (!bt.IsWriteEnabled)
                            {
                                // The first legend row upgrades the block table to write. It stays
                                // writable for the rest of the transaction, so later rows skip
                                // this step.
                                bt.UpgradeOpen();
                            }
                            // Each data row adds a new wrapper record that holds one reference to
                            // the pile block at the origin. These records are committed with the
                            // table and remain in the block table.
                            bt.Add(wrapperRecord);
                            trans.AddNewlyCreatedDBObject(wrapperRecord, true);
                            
                            // 添加原始块引用到包装块记录中
                            BlockReference origRef = new BlockReference(Point3d.Origin, blockId);
                            wrapperRecord.AppendEntity(origRef);
                            trans.AddNewlyCreatedDBObject(origRef, true);
                            
                            // 在单元格中插入包含原始块图例的包裹块
                            table.SetBlockTableRecordId(dataRow, 1, wrapperRecord.ObjectId, false);

                            // 设置插入到单元格中的块居中
                            table.Cells[dataRow, 1].Alignment = CellAlignment.MiddleCenter;
                            
                            // 缩放突出显示
                            table.SetBlockScale(dataRow, 1, scale);
                            // Together with the shared scale, a zero rotation shows the legend
                            // upright at rowHeight / maxRowDiameter of its drawn size.
                            table.SetBlockRotation(dataRow, 1, 0);
                        }
                        else
                        {
                            // A name that is missing from the block table gets a text placeholder
                            // instead of a legend.
                            table.Cells[dataRow, 1].TextString = "N/A";
                        }
                        
                        // 桩型
                        string spacingToDisplay = $"%%c{Math.Round(diameter)}@" + spacing + pileType + "轴搅拌桩";

                        // %%c is the AutoCAD diameter-symbol code. A diameter of 849.6, spacing
                        // 600 and three centres give %%c850@600三轴搅拌桩. Math.Round rounds to even by
                        // default, so 850.5 becomes 850.
                        table.Cells[dataRow, 2].TextString = spacingToDisplay;
                        table.Cells[dataRow, 2].Alignment = CellAlignment.MiddleCenter;
                        table.Cells[dataRow, 2].TextHeight = rowHeight * 0.8;
                        
                        table.Cells[dataRow, 3].TextString = topElevation;
                        table.Cells[dataRow, 3].Alignment = CellAlignment.MiddleCenter;
                        table.Cells[dataRow, 3].TextHeight = rowHeight * 0.8;
                            
                        table.Cells[dataRow, 4].TextString = bottomElevation;
                        table.Cells[dataRow, 4].Alignment = CellAlignment.MiddleCenter;
                        table.Cells[dataRow, 4].TextHeight = rowHeight * 0.8;

                        if (weakDepthNonZero)
                        {
                            // A null range, which means zero weak depth or unparsable values,
                            // shows as "-".
                            table.Cells[dataRow, 5].TextString = attr.WeakReinforcementElevation ?? "-";
                            table.Cells[dataRow, 5].Alignment = CellAlignment.MiddleCenter;
                            table.Cells[dataRow, 5].TextHeight = rowHeight * 0.8;

                            table.Cells[dataRow, 6].TextString = attr.StrongReinforcementElevation ?? "-";
                            table.Cells[dataRow, 6].Alignment = CellAlignment.MiddleCenter;
                            table.Cells[dataRow, 6].TextHeight = rowHeight * 0.8;

                            table.Cells[dataRow, 7].TextString = pileLength;
                            table.Cells[dataRow, 7].Alignment = CellAlignment.MiddleCenter;
                            table.Cells[dataRow, 7].TextHeight = rowHeight * 0.8;

                            // The count covers every kept reference of this name, not just the one
                            // whose attributes fill the row.
                            table.Cells[dataRow, 8].TextString = blockCounts[blockName].ToString();
                            table.Cells[dataRow, 8].Alignment = CellAlignment.MiddleCenter;
                            table.Cells[dataRow, 8].TextHeight = rowHeight * 0.8;
                        }
                        else
                        {
                            table.Cells[dataRow, 5].TextString = pileLength;
                            table.Cells[dataRow, 5].Alignment = CellAlignment.MiddleCenter;
                            table.Cells[dataRow, 5].TextHeight = rowHeight * 0.8;
                                
                            table.Cells[dataRow, 6].TextString = blockCounts[blockName].ToString();
                            table.Cells[dataRow, 6].Alignment = CellAlignment.MiddleCenter;
                            table.Cells[dataRow, 6].TextHeight = rowHeight * 0.8;
                        }
                        
                        dataRow++;
                    }

                    // 设置表格的插入点
                    table.Position = insertionPoint;
                    
                    // 步骤4: 插入表格到当前空间
                    BlockTableRecord currentSpace = trans.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
                    // CurrentSpaceId is whichever space is active, model or paper.
                    if (currentSpace != null)
                    {
                        currentSpace.AppendEntity(table);
                        // The table is made database-resident first. Column widths are then
                        // adjusted while the title row still exists, and only after that is row 0
                        // deleted and the transaction committed.
                        trans.AddNewlyCreatedDBObject(table, true);
                    }
                    
                    // 插入表格之后调整列宽
                    AdjustTableColumnWidths(table);

                    // 删除汇总表中第一行
                    table.DeleteRows(0, 1);
                    // 步骤5: 提交事务
                    trans.Commit();

                    // The reported figure is the number of distinct block names, not the number of
                    // references.
                    ed.WriteMessage($"\n搅拌桩块汇总完成！共汇总 {reorderedAttributes.Count} 种类型的桩块。");

                    
                }
            }
            catch (System.Exception ex)
            {
                // Only the exception message is shown. No part of the transaction is committed
                // when the exception comes before Commit.
                ed.WriteMessage($"\n错误: 汇总搅拌桩块时发生错误 - {ex.Message}");
            }
        }
        
        /// <summary>
        /// 判断是否为子块（名称末尾是否有两位数）
        /// </summary>
        private static bool IsSubBlock(string blockName)
        {
            // Null strings and strings shorter than two characters are never sub-blocks. JBZ-A01
            // counts as one; JBZ-A1 does not.
            if (string.IsNullOrEmpty(blockName) || blockName.Length < 2)
                return false;
            
            string endChars = blockName.Substring(blockName.Length - 2);
            // char.IsDigit accepts any Unicode decimal digit, so full-width digits also pass.
            return char.IsDigit(endChars[0]) && char.IsDigit(endChars[1]);
        }
        /// <summary>
        /// Strips the same two-digit suffix that IsSubBlock detects. JBZ-A01 becomes JBZ-A, and
        /// names without that suffix, null, or a single character are returned unchanged.
        /// </summary>
        private static string GetMainBlockName(string blockName)
        {
            if (string.IsNullOrEmpty(blockName) || blockName.Length < 2)
                return blockName;

            string endChars = blockName.Substring(blockName.Length - 2);
            if (char.IsDigit(endChars[0]) && char.IsDigit(endChars[1]))
            {
                return blockName.Substring(0, blockName.Length - 2);
            }

            return blockName;
        }
    }
}
