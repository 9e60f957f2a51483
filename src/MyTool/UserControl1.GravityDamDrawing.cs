/*
 * Draws a gravity cement-soil wall into the active AutoCAD drawing in two forms, a cross-section
 * and a plan detail, using the inputs of the window passed in. Each routine locks the active
 * document, checks its inputs, asks the user for an insertion point, and then writes entities into
 * model space. The cross-section routine works out its boundary coordinates once and passes them
 * through separate stages: slope, pile blocks, pile-bottom mark, elevation system, support and
 * soil layers. Each stage has its own try/catch, so when one stage fails it only writes a message
 * and the later stages still run. The plan routine draws everything in one transaction, so nothing
 * is kept if an exception occurs before the commit. Both routines release the document lock in
 * their finally block.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Interop;
using MyTool.sub_GravityDamInfo;
using MyTool.CADMainView;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using DocumentLock = Autodesk.AutoCAD.ApplicationServices.DocumentLock;
using BlockTable = Autodesk.AutoCAD.DatabaseServices.BlockTable;
using OpenMode = Autodesk.AutoCAD.DatabaseServices.OpenMode;
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;
using Autodesk.AutoCAD.Colors;
using Line = Autodesk.AutoCAD.DatabaseServices.Line;
using AttributeDefinition = Autodesk.AutoCAD.DatabaseServices.AttributeDefinition;
using AttributeReference = Autodesk.AutoCAD.DatabaseServices.AttributeReference;
using RotatedDimension = Autodesk.AutoCAD.DatabaseServices.RotatedDimension;
using PlotSettingsValidator = Autodesk.AutoCAD.DatabaseServices.PlotSettingsValidator;
using PlotSettings = Autodesk.AutoCAD.DatabaseServices.PlotSettings;
using PlotTemplate = MyTool.CADMainView.CadUnits.PlotTemplate;
using Layout = Autodesk.AutoCAD.DatabaseServices.Layout;
using LayoutManager = Autodesk.AutoCAD.DatabaseServices.LayoutManager;
using Xrecord = Autodesk.AutoCAD.DatabaseServices.Xrecord;
using DBDictionary = Autodesk.AutoCAD.DatabaseServices.DBDictionary;
using Table = Autodesk.AutoCAD.DatabaseServices.Table;
using CellAlignment = Autodesk.AutoCAD.DatabaseServices.CellAlignment;
using Polyline3d = Autodesk.AutoCAD.DatabaseServices.Polyline3d;
using Spire.Doc;
using Spire.Doc.Fields;

namespace MyTool
{
    public partial class UserControl1
    {
        #region 重力式水泥土墙

        /// <summary>
        /// 执行重力式水泥土墙绘制的方法
        /// </summary>
        /// <param name="window">重力式水泥土墙信息窗口</param>
        private void PerformGDDrawing(GravityDamInfo window)
        {
            // 获取AutoCAD数据库、编辑器和文档对象
            var acCurDb = CadUnits.CurDB();
            var ed = CadUnits.CurEditor();
            var doc = Application.DocumentManager.MdiActiveDocument;
            // 将焦点设置到AutoCAD窗口，确保能接收用户点击
            SetFocus(doc.Window.Handle);

            // Starts as null so that the finally block disposes the lock only if LockDocument
            // returned one.
            DocumentLock docLock = null;
            try
            {
                // 锁定文档，防止并发操作
                docLock = Application.DocumentManager.MdiActiveDocument.LockDocument();

                // 验证输入参数
                string blockName = window.JBBlockName;
                // A duplicate name stops the run before the user is asked for a point. Each early
                // return below passes through finally, so the lock is still released.
                if (CadUnits.IsBlockNameExists(ed, acCurDb, blockName))
                {
                    ed.WriteMessage($"搅拌桩块名称重复，请修改块名！ {blockName}");
                    return;
                }

                // 验证搅拌桩长值是否有效
                double pileLength = window.JBPileLength; // 已经是毫米单位
                // This length is treated as millimetres. Later it is subtracted directly from
                // drawing Y values and divided by 1000 to give metres for elevations.
                if (pileLength <= 0)
                {
                    ed.WriteMessage("搅拌桩长值无效，请检查输入！ ");
                    return;
                }

                // 验证搅拌桩径值是否有效
                double pileDiameter = window.JBPileDiameter; // 已经是毫米单位
                if (pileDiameter <= 0)
                {
                    ed.WriteMessage("搅拌桩径值无效，请检查输入！ ");
                    return;
                }

                // 验证桩顶标高和地面标高值是否有效
                double pileTopElevation = window.PileTopElevation;
                double groundElevation;
                // Ground elevation is the only input that arrives as text. TryParse without a
                // culture argument uses the current culture, so the accepted decimal separator
                // follows the system settings.
                if (!double.TryParse(window.GroundElevation, out groundElevation))
                {
                    ed.WriteMessage("地面标高值无效，请检查输入！");
                    return;
                }

                // 验证基坑深度值是否有效
                double foundationDepth = window.FoundationDepth;
                // Zero is accepted and later turns off every pit-bottom item of the elevation
                // system. Only negative depths are rejected.
                if (foundationDepth < 0)
                {
                    ed.WriteMessage("基坑深度值不能为负数，请检查输入！");
                    return;
                }

                // 验证排数值是否有效
                int row = window.RowofPile;
                // At least one row is required because deepWidth and the extra-row loop both count
                // from row - 1.
                if (row <= 0)
                {
                    ed.WriteMessage("排数值无效，请检查输入！ ");
                    return;
                }

                // 获取参数值
                double pileSpacing = window.JBPileSpacing;
                double pileSpacingValue = window.PileSpacingValue;
                string centerText = window.JBBlockCenterText;

                // 获取插入点
                var insertPoint = CadUnits.GetInsertPoint(ed, "请点击要插入块的位置");

                // 计算尺寸
                double md = groundElevation - pileTopElevation;
                // Elevations are in metres and drawing units in millimetres. For example, ground
                // 5.0 and pile top 4.0 give md = 1.0, so mb lies 1000 above the clicked Y.
                double mb = insertPoint.Y + md * 1000;
                // The diameter minus the pile spacing is the centre-to-centre step between rows.
                // With diameter 700 and spacing 200 the step is 500.
                double jbSpace = pileDiameter - pileSpacing;
                // Full wall width is one diameter plus one step per extra row. With 700, step 500
                // and 3 rows this gives 700 + 2 × 500 = 1700, so mg = X − 850 and nl = X + 850
                // about the clicked X.
                double deepWidth = pileDiameter + (row - 1) * jbSpace;
                double ol = insertPoint.X;
                double mg = ol - deepWidth / 2;
                double nl = ol + deepWidth / 2;
                // mf is the top level used by the piles, bottom mark and soil layers. It stays at
                // mb unless a slope is drawn and returns a lower point.
                double mf = mb;

                // 绘制放坡
                Point3d slope = Point3d.Origin;
                // A slope failure is reported and the run goes on. In that case mf keeps the value
                // mb.
                try
                {
                    var slopeInfos = window.SlopeInfoList;
                    // With no slope rows, the slope drawing is skipped completely and mf is not
                    // changed.
                    if (slopeInfos != null && slopeInfos.Count > 0)
                    {
                        Point3d platformPoint = new Point3d(mg, mb, 0);
                        var slopes = new List<CadUnits.SlopeData>();

                        foreach (var slople in slopeInfos)
                        {
                            // Slope heights and widths are taken as metres and scaled by 1000 into
                            // the millimetre drawing units used for the piles.
                            slopes.Add(new CadUnits.SlopeData
                            {
                                SlopeHeight = slople.SlopeHeight * 1000,
                                SlopeWidth = slople.SlopeWidth * 1000,
                                PlatformWidth = slople.PlatformWidth * 1000
                            });
                        }

                        // 使用新的支持两级放坡的方法
                        slope = CadUnits.DrawSlope(acCurDb, slopes, platformPoint, true, 800, 3, nl);
                        // The Y of the point returned by DrawSlope becomes the top level for the
                        // pile block, the pile-bottom line and the soil-layer insertion.
                        mf = slope.Y;
                        ed.WriteMessage($"\n放坡绘制完成，共{slopes.Count}级放坡");
                    }
                }
                catch (System.Exception ex)
                {
                    ed.WriteMessage($"绘制放坡时发生错误: {ex.Message}");
                }

                // Stays Null if the block table does not contain the name after creation. In that
                // case the extra-row loop is skipped.
                ObjectId blockDefId = ObjectId.Null;
                try
                {
                    // Centre of the first pile: the left boundary plus one radius. With mg = X −
                    // 850 and diameter 700, ml = X − 500.
                    double ml = mg + pileDiameter / 2;
                    double nf = mf;

                    //绘制纵断面模块
                    Point3d blockInsertPoint = new Point3d(ml, nf, insertPoint.Z);
                    // The row loop below starts at i = 1, so the position at ml is covered by this
                    // call and not by the loop.
                    CadUnits.CreateJBZSecPileBlock(ed, acCurDb, blockName, blockInsertPoint, centerText,
                               pileTopElevation, pileLength, pileDiameter);

                    // 获取块定义ID
                    using (var trans = acCurDb.TransactionManager.StartTransaction())
                    {
                        // The definition id is looked up in a new transaction after the helper
                        // returns, and only if the name is present.
                        var bt = trans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                        if (bt.Has(blockName))
                        {
                            blockDefId = bt[blockName];
                        }
                        trans.Commit();
                    }

                    // 如果排数大于1，需要绘制额外的块
                    if (row > 1 && blockDefId != ObjectId.Null)
                    {
                        // All extra rows are added in one transaction. An exception inside it
                        // skips the Commit, so none of the extra rows are kept and the outer catch
                        // reports the error.
                        using (var trans = acCurDb.TransactionManager.StartTransaction())
                        {
                            var bt = trans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                            var btr = trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                            // 绘制第二行及以后的块
                            for (int i = 1; i < row; i++)
                            {
                                // Rows step right by jbSpace. In the example, ml = X − 500 and
                                // step 500 give centres at X and X + 500. The last centre plus
                                // radius 350 equals nl = X + 850.
                                double currentX = ml + i * jbSpace;
                                Point3d currentInsertPoint = new Point3d(currentX, nf, insertPoint.Z);

                                // 插入块参照
                                BlockReference blkRef = new BlockReference(currentInsertPoint, blockDefId);
                                // Unit scale and zero rotation keep each copy the same size and
                                // orientation as the definition.
                                blkRef.ScaleFactors = new Scale3d(1.0);
                                blkRef.Rotation = 0.0;
                                btr.AppendEntity(blkRef);
                                trans.AddNewlyCreatedDBObject(blkRef, true);

                                // 更新块中的属性
                                BlockTableRecord blockDef = trans.GetObject(blockDefId, OpenMode.ForRead) as BlockTableRecord;
                                foreach (ObjectId attId in blockDef)
                                {
                                    // Entities of the definition that are not attribute
                                    // definitions give null here and are skipped.
                                    AttributeDefinition attDef = trans.GetObject(attId, OpenMode.ForRead) as AttributeDefinition;
                                    if (attDef != null)
                                    {
                                        using (AttributeReference attRef = new AttributeReference())
                                        {
                                            attRef.SetAttributeFromBlock(attDef, blkRef.BlockTransform);
                                            blkRef.AttributeCollection.AppendAttribute(attRef);
                                            trans.AddNewlyCreatedDBObject(attRef, true);
                                        }
                                    }
                                }
                            }

                            trans.Commit();
                        }
                    }

                    // 添加桩底标高标记
                    if (pileLength > 0)
                    {
                        // Errors while drawing the bottom mark are caught and ignored, so the
                        // elevation and later stages still run.
                        try
                        {
                            // 标高线位于桩底，从左边界向左1.5m绘制
                            double elevationLineY = mf - pileLength;
                            // The line sits pileLength below mf in drawing units, while the label
                            // is in metres. For example, top 4.0 and length 12000 give −8.00 after
                            // F2 formatting.
                            double pileBottomElevation = pileTopElevation - pileLength / 1000;
                            // The mark runs horizontally from 1500 left of the wall's left edge to
                            // the edge itself.
                            double elevationLineStartX = mg - 1500;
                            Point3d elevationLineStart = new Point3d(elevationLineStartX, elevationLineY, insertPoint.Z);

                            // 标高线终点位于左边界
                            double elevationLineEndX = mg;
                            Point3d elevationLineEnd = new Point3d(elevationLineEndX, elevationLineY, insertPoint.Z);

                            using (var trans = acCurDb.TransactionManager.StartTransaction())
                            {
                                var bt = trans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                                var btr = trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                                // 绘制水平直线
                                Line elevationLine = new Line(elevationLineStart, elevationLineEnd);
                                elevationLine.Layer = "0";

                                btr.AppendEntity(elevationLine);
                                trans.AddNewlyCreatedDBObject(elevationLine, true);

                                trans.Commit();
                            }

                            // 添加T字形三角号和桩底高程标注
                            // 1. 将桩底高程值转换为字符串
                            string pileBottomElevationText = pileBottomElevation.ToString("F2");
                            // 2. 调用CreateElevation方法，在直线左端点处绘制T字形三角号
                            Point3d elevationInsertPoint = new Point3d(elevationLineStartX, elevationLineY, insertPoint.Z);
                            // The elevation symbol is placed at the left end of the line, carrying
                            // the text with two decimals.
                            CadUnits.CreateElevation(doc, acCurDb, ed, elevationInsertPoint, pileBottomElevationText);
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // Catches failures from block creation and the extra rows. Errors from the
                    // bottom mark are handled in their own catch above.
                    ed.WriteMessage($"绘制搅拌桩时发生错误: {ex.Message}");
                }

                // 绘制标高直线和符号
                try
                {                    // 使用新的模块化方法绘制标高系统
                    // Diameter receives the whole wall width deepWidth and not one pile. The
                    // symbol block names get the pile block name as a suffix, so they differ
                    // between runs whose pile block names differ. Pit-bottom line, symbol and text
                    // depend only on foundationDepth > 0.
                    var result = CadUnits.DrawElevationLinesAndSymbolsModular(
                        new CadUnits.ElevationDrawingParams
                        {
                            Db = acCurDb,
                            InsertPoint = insertPoint,
                            PileTopElevation = pileTopElevation,
                            GroundElevation = groundElevation,
                            FoundationDepth = foundationDepth,
                            Diameter = deepWidth,
                            PileLength = pileLength,
                            LineLength = 5000.0, // 直线长度5000mm
                            GroundSymbolBlockName = $"GroundSymbol_{blockName}", // 地面符号块名
                            PitBottomSymbolBlockName = $"PitBottomSymbol_{blockName}", // 基坑底面符号块名
                            LayerName = "0",
                            DrawGroundLine = true,
                            DrawGroundSymbol = true,
                            DrawPitBottomLine = foundationDepth > 0.0,
                            DrawPitBottomSymbol = foundationDepth > 0.0,
                            DrawGroundElevationText = true,
                            DrawPitBottomElevationText = foundationDepth > 0.0,
                            DrawPileBottomSymbol = false,  // 不绘制桩尖标高符号，桩底标高已由CreateElevation处理
                            DrawPileBottomElevationText = true,
                            DrawDimensions = true,
                            EnableDebug = true,
                            ActualPileDiameter = pileDiameter, // 保存实际钻孔桩径到对象字典
                            // 竖向尺寸标注相关参数
                            DrawShortSideDimension = false, // 不绘制短边尺寸标注
                            // 方形尺寸标注相关参数
                            DrawJBPileDimension = true, // 绘制搅拌桩尺寸标注
                            DrawJBPileVerticalDimension = false, // 不绘制搅拌桩垂直尺寸标注
                            JBPileDiameter = pileDiameter, // 搅拌桩宽度
                            JBPileLength = pileLength, // 搅拌桩长度
                            JBLeftEdge = mg, // 矩形区域左边界X坐标
                            JBRightEdge = nl, // 矩形区域右边界X坐标
                            ActualPileRightEdge = nl // 实际桩的轮廓线右边界X坐标
                        }
                    );

                    // A false result only writes a message and does not stop the later stages.
                    if (!result)
                    {
                        ed.WriteMessage("绘制标高直线和符号失败！");
                    }
                }
                catch (System.Exception ex)
                {
                    ed.WriteMessage($"绘制标高系统时发生错误: {ex.Message}");
                }

                // 绘制支撑
                try
                {
                    int profileId = window.SelectedProfileId;
                    // −1 is the value for no selected profile. The support is then skipped with a
                    // message and soil layers are still drawn.
                    if (profileId == -1)
                    {
                        ed.WriteMessage("\n错误: 未选择剖面！");
                    }
                    else
                    {
                        // 支撑插入点：右边界nl处，与插入点同高
                        Point3d supportInsertPoint = new Point3d(nl, insertPoint.Y, insertPoint.Z);
                        // The support goes at the right boundary nl, at the clicked Y and not at
                        // mb or mf.
                        CadUnits.CreateSupportBeam(doc, acCurDb, ed, supportInsertPoint, profileId, groundElevation, pileTopElevation, databaseManager);
                    }
                }
                catch (System.Exception ex)
                {
                    ed.WriteMessage($"绘制支撑时发生错误: {ex.Message}");
                }

                // 绘制土层
                try
                {
                    var layers = window.SoilLayers;
                    string soilBlockName = window.SoilBlockName;
                    // Soil drawing needs both a non-empty layer list and a block name. Otherwise
                    // this stage does nothing and writes no message.
                    if (layers != null && layers.Count > 0 && !string.IsNullOrEmpty(soilBlockName))
                    {
                        // The soil layers start at the wall's left edge and at the same top level
                        // mf as the piles.
                        Point3d soilInsertPoint = new Point3d(mg, mf, 0);
                        var gzzLayers = new List<MyTool.sub_GzzJbzInfo.SoilLayer>();
                        foreach (var layer in layers)
                        {
                            // Each layer is copied field by field into the SoilLayer type that
                            // DrawSoilLayersForGzzJbz accepts.
                            gzzLayers.Add(new MyTool.sub_GzzJbzInfo.SoilLayer
                            {
                                LayerId = layer.LayerId,
                                ProfileId = layer.ProfileId,
                                LayerNo = layer.LayerNo,
                                SoilType = layer.SoilType,
                                SoilThickness = layer.SoilThickness,
                                SoilDensity = layer.SoilDensity,
                                Soil_C = layer.Soil_C,
                                Soil_fai = layer.Soil_fai
                            });
                        }

                        CadUnits.DrawSoilLayersForGzzJbz(acCurDb, ed, soilBlockName, soilInsertPoint, groundElevation, gzzLayers);
                    }
                }
                catch (System.Exception ex)
                {
                    ed.WriteMessage($"绘制土层时发生错误: {ex.Message}");
                }

                // This message is written once every stage has run, whether or not a stage
                // reported an error.
                ed.WriteMessage("\n重力式水泥土墙剖面绘制完成");
            }
            catch (System.Exception ex)
            {
                // Reached by exceptions from validation or from picking the insertion point, which
                // are outside the per-stage catches.
                ed.WriteMessage($"绘制过程中发生错误: {ex.Message}");
            }
            finally
            {
                // The lock is released on every path, including the early returns after failed
                // validation.
                docLock?.Dispose();
            }
        }

        #endregion

        #region 重力式水泥土墙平面大样

        /// <summary>
        /// 执行重力式水泥土墙平面大样绘制的方法
        /// </summary>
        /// <param name="window">重力式水泥土墙信息窗口</param>
        private void PerformGDPlanDrawing(GravityDamInfo window)
        {
            // 获取AutoCAD数据库、编辑器和文档对象
            var acCurDb = CadUnits.CurDB();
            var ed = CadUnits.CurEditor();
            var doc = Application.DocumentManager.MdiActiveDocument;
            // 将焦点设置到AutoCAD窗口，确保能接收用户点击
            SetFocus(doc.Window.Handle);

            // The lock is held until finally, which also covers the early return when the block
            // definition is missing.
            DocumentLock docLock = null;
            try
            {
                // 锁定文档，防止并发操作
                docLock = Application.DocumentManager.MdiActiveDocument.LockDocument();

                // 验证输入参数
                double pileDiameter = window.JBPileDiameter; // 搅拌桩径（从界面获取）
                if (pileDiameter <= 0)
                {
                    ed.WriteMessage("搅拌桩径值无效，请检查输入！");
                    return;
                }

                double pileLength = window.JBPileLength;    // 已经是毫米单位
                if (pileLength <= 0)
                {
                    ed.WriteMessage("搅拌桩长值无效，请检查输入！");
                    return;
                }

                double pileSpacingValue = window.PileSpacingValue; // 从界面获取搅拌桩间距（用户修改后的值）
                // The spacing must be positive because it sets the pile labels and the width of
                // each horizontal dimension.
                if (pileSpacingValue <= 0)
                {
                    ed.WriteMessage("桩间距值无效，请检查输入！");
                    return;
                }

                int row = window.RowofPile;
                if (row <= 0)
                {
                    ed.WriteMessage("排数值无效，请检查输入！");
                    return;
                }

                // 获取插入点
                var insertPoint = CadUnits.GetInsertPoint(ed, "请点击要插入重力式水泥土墙平面大样的位置");

                // Each row has a fixed grid of 10 columns. Columns may then be left out by the
                // skip modulus.
                int numColumns = 10; // 每一排列数

                // Every plan entity is added in this one transaction. An exception before Commit
                // discards them all, and the catch below reports it.
                using (var trans = acCurDb.TransactionManager.StartTransaction())
                {
                    var bt = trans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                    var btr = trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                    // 绘制工作区0层的直线
                    Point3d workLineStart = new Point3d(insertPoint.X, insertPoint.Y, 0);
                    // A 10000-unit horizontal line on layer 0 runs right from the clicked point.
                    Point3d workLineEnd = new Point3d(insertPoint.X + 10000, insertPoint.Y, 0);
                    Line workLine = new Line(workLineStart, workLineEnd);
                    workLine.Layer = "0"; // 工作区0层
                    btr.AppendEntity(workLine);
                    trans.AddNewlyCreatedDBObject(workLine, true);


                    // 获取搅拌桩块名（已定义）
                    string jBlockName = window.JBBlockName;
                    string pileCenterText = window.JBBlockCenterText;
                    double pileTopElevation = window.PileTopElevation;
                    string selectedOption = window.SelectedOption; // 移到这里

                    // 定义搅拌桩块 - 使用第一个搅拌桩的位置作为定义点，并应用相应的偏移
                    // 定义基准块（通过组合前置偏移 + Option 偏移）
                    const double defDx = 0.0;
                    // The first row's centres lie half a diameter above the clicked Y. For
                    // diameter 700 that is Y + 350.
                    double defDy = pileDiameter / 2; // 向上偏移半个桩径
                    // The option-dependent X offset from GetJBZPileFirstArcCenterOffset is applied
                    // to the definition point, the grid, the leader and the dimensions. They all
                    // share 350 as the extra X offset.
                    double optLeft = GetJBZPileFirstArcCenterOffset(selectedOption);
                    double defFirstX = insertPoint.X + optLeft + 350.0;
                    double defFirstY = insertPoint.Y + defDy;
                    Point3d firstPileInsertPoint = new Point3d(defFirstX, defFirstY, insertPoint.Z);

                    // 创建搅拌桩块定义
                    CadUnits.CreateJBZPileBlock(doc, acCurDb, ed, firstPileInsertPoint, jBlockName, pileCenterText, selectedOption, pileTopElevation, pileLength, pileSpacingValue, defDx);

                    // 获取块定义ID
                    if (!bt.Has(jBlockName))
                    {
                        // Returning here skips Commit, so the work line added above is discarded
                        // when the transaction is disposed.
                        ed.WriteMessage("搅拌桩块定义创建失败！");
                        return;
                    }
                    var jBlockDefId = bt[jBlockName];

                    // Starts at 1 for the first pile at the definition point. The grid loop never
                    // places that position itself.
                    int blockCount = 1; // 计数器：首桩是第1个

                    // 按行/列对块进行偏移
                    for (int rowIndex = 0; rowIndex < row; rowIndex++)
                    {
                        // 按层数计算横向间距调整模数（越多层越紧密）
                        int blockSkip = CadUnits.GetSkipModulus(row, rowIndex);
                        // The skip modulus and the X base depend on the row count and the row
                        // index, and are worked out by CadUnits helpers.
                        double xBase = CadUnits.GetXOffsetBase(rowIndex, row);

                        for (int j = 0; j < numColumns; j++)
                        {
                            // 跳过块定义位置（第一排的第一个）
                            if (rowIndex == 0 && j == 0)
                            {
                                // Row 0, column 0 is the definition position and gets no reference
                                // here.
                                continue; // 块定义位置已经存在一个块
                            }
                            // 按多层调整间距模数进行过滤；基准块不受影响
                            if ((j + 1) % blockSkip != 0)
                            {
                                // Only columns where (j + 1) is a multiple of blockSkip are kept.
                                // For example, blockSkip 2 keeps j = 1, 3, 5, 7 and 9, and
                                // blockSkip 1 keeps every column.
                                continue; // 不满足调整间距模数的，不放置实体
                            }

                            // 计算X方向偏移量：从插入点开始计算，加上350的偏移
                            double xOffset = xBase + j * 1000 + 350;
                            // Columns are 1000 apart and rows 500 apart. With xBase 0, column j =
                            // 3 in row 2 sits at X + optLeft + 3350 and Y + d/2 + 1000.
                            double yOffset = rowIndex * 500;

                            // 首桩已按 defFirstX/defFirstY 放置（第一行第一桩即定义基准块）
                            double pileX = insertPoint.X + optLeft + xOffset;
                            double pileY = insertPoint.Y + defDy + yOffset;

                            // 创建块参照
                            BlockReference blkRef = new BlockReference(
                                new Point3d(pileX, pileY, insertPoint.Z),
                                jBlockDefId
                            );
                            btr.AppendEntity(blkRef);
                            trans.AddNewlyCreatedDBObject(blkRef, true);

                            // Counts only references actually placed, so the final message gives
                            // the first pile plus the kept grid positions.
                            blockCount++;
                        }
                    }

                    // 绘制水平和垂直尺寸标注
                    string dimension_layer_name = "C-W-TEXT";
                    // The C-W-TEXT layer is requested with colour 7 through CadUnits.CreateLayer.
                    // The same name is requested again before each dimension group.
                    CadUnits.CreateLayer(trans, dimension_layer_name, 7); // 使用C-W-TEXT图层
                    // 添加搅拌桩说明文本
                    var textStyleTable = trans.GetObject(acCurDb.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;
                    ObjectId textStyleId = ObjectId.Null;
                    string textStyleName = "Standard";
                    // Uses the Standard style if the drawing has one, and otherwise the database's
                    // current text style.
                    if (textStyleTable.Has(textStyleName))
                    {
                        textStyleId = textStyleTable[textStyleName];
                    }
                    else
                    {
                        textStyleId = acCurDb.Textstyle;
                    }
                    double mTextHeight = 350;
                    // Despite its name, this value only lifts the leader end above the top row.
                    // The label's actual height is mTextHeight.
                    double textHeight = 2000;
                    double doglegLength = 500;
                    // 根据 selectedOption 显示搅拌桩类型描述
                    string maglipileDescription = GetJBZPileTypeDescription(selectedOption);
                    // 使用Option方向指引线
                    // 计算引出线终点坐标
                    double secondArcXOffset = optLeft;
                    // The leader starts at the same X as the first pile column, pileStartX.
                    double rightToJBZPileXOffset = insertPoint.X + secondArcXOffset + 350; // 使用指引线起点的X坐标

                    // 引线起点X坐标
                    double baseX = rightToJBZPileXOffset;
                    // 首排桩的中心坐标
                    double maglipileCenterY = insertPoint.Y + defDy;
                    Point3d leaderStartPoint = new Point3d(baseX, maglipileCenterY, 0);
                    // Equals one diameter plus 500 per extra row. For diameter 700 and 3 rows, the
                    // leader runs from Y + 350 up to Y + 1700 + 2000 = Y + 3700.
                    double maxMagLiPileY = defDy + (row - 1) * 500 + defDy;
                    Point3d leaderEndPoint = new Point3d(baseX, insertPoint.Y + maxMagLiPileY + textHeight, 0);

                    // 创建MLeader对象
                    MLeader mLeader = new MLeader();
                    mLeader.SetDatabaseDefaults(acCurDb);
                    mLeader.ContentType = ContentType.MTextContent;

                    // 添加引出线
                    int leaderIndex = mLeader.AddLeader(); // 利用返回值获取当前默认Leader索引
                    // One leader with a single line of two vertices, running vertically from the
                    // first row's centre up to the text.
                    int leaderLineIndex = mLeader.AddLeaderLine(leaderIndex);
                    mLeader.AddFirstVertex(leaderLineIndex, leaderStartPoint);
                    mLeader.AddLastVertex(leaderLineIndex, leaderEndPoint);
                    // 设置引线属性，使引线在文本下方延伸500，并增大间隙    
                    mLeader.LandingGap = 100; // 设置基线间隙
                    mLeader.EnableLanding = true; // 启用基线    
                    mLeader.EnableDogleg = true; // 启用基线长度    
                    mLeader.DoglegLength = doglegLength; // 基线长度D设为500，使引线向右延伸
                    mLeader.ArrowSize = 100;

                    // The text is attached by its bottom line, so it sits on top of the landing.
                    mLeader.TextAttachmentType = TextAttachmentType.AttachmentBottomOfBottom;

                    // 设置标注箭头（这里为圆点，根据需要更改为其他类型，如'_ArchTick' 或 '_ClosedFilled'）
                    var BlockTable = trans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                    // The dot arrow is used only if a block with that name already exists in the
                    // drawing. Otherwise the MLeader keeps the database default arrow.
                    if (BlockTable.Has("_Dot"))
                    {
                        mLeader.ArrowSymbolId = BlockTable["_Dot"];
                    }

                    // 添加文字
                    MText mText = new MText();
                    // \P is an MText paragraph break, so the label has three lines. For example,
                    // diameter 700, spacing 450, length 12000 and 3 rows show ∅700@450 with the
                    // type text, then the length as 12.00m, then the row count 3.
                    mText.Contents = $"∅{pileDiameter}@{pileSpacingValue}{maglipileDescription}搅拌桩\\P桩长={pileLength / 1000:F2}m\\P排数={row}";
                    mText.TextHeight = mTextHeight;
                    mText.Attachment = AttachmentPoint.TopCenter;
                    mText.TextStyleId = textStyleId;
                    mLeader.MText = mText;
                    mLeader.Layer = dimension_layer_name;

                    // 添加到模型空间
                    btr.AppendEntity(mLeader);
                    trans.AddNewlyCreatedDBObject(mLeader, true);

                    // 绘制桩与桩之间的水平尺寸标注
                    string dimension_layer_name2 = "C-W-TEXT";
                    CadUnits.CreateLayer(trans, dimension_layer_name2, 7); // 使用C-W-TEXT图层
                    // Horizontal dimensions are drawn 1000 below the clicked point. They are
                    // measured at the clicked Y itself.
                    double baseY = insertPoint.Y - 1000; // 桩底部下方放置标注
                    double pileStartX = insertPoint.X + secondArcXOffset + 350;

                    // 绘制桩与桩外侧之间的水平尺寸标注
                    int maxBetweenPiles = System.Math.Min(numColumns - 1, 5); // 限制标注数量
                    for (int i = 0; i < maxBetweenPiles; i++)
                    {
                        double dimStartX = pileStartX + i * pileSpacingValue; // GL点（桩外侧）
                        double dimEndX = pileStartX + (i + 1) * pileSpacingValue; // 下一个桩外侧

                        Point3d dimStartPoint = new Point3d(dimStartX, insertPoint.Y, 0);
                        Point3d dimEndPoint = new Point3d(dimEndX, insertPoint.Y, 0);

                        // The dimension line point is at the middle of each span, on the baseline
                        // baseY.
                        Point3d dimPoint = new Point3d((dimStartX + dimEndX) / 2, baseY, 0);

                        RotatedDimension dim = new RotatedDimension();
                        dim.XLine1Point = dimStartPoint;
                        dim.XLine2Point = dimEndPoint;
                        dim.DimLinePoint = dimPoint;
                        dim.Rotation = 0; // 水平标注
                        dim.DimensionStyle = acCurDb.Dimstyle;
                        dim.Layer = dimension_layer_name2;

                        btr.AppendEntity(dim);
                        trans.AddNewlyCreatedDBObject(dim, true);
                    }

                    // 绘制桩排垂直尺寸标注（标注的是实际桩排外侧之间的距离）
                    string dimension_layer_name3 = "C-W-TEXT";
                    CadUnits.CreateLayer(trans, dimension_layer_name3, 7); // 使用C-W-TEXT图层
                    double totalPileWidth = pileDiameter; // 使用实际桩径

                    // 计算桩排中心位置
                    double pileRowCenterY = insertPoint.Y + defDy; // 第一排桩的中心

                    // 计算标注位置（在桩左侧偏移500）
                    double leftDimX = pileStartX - totalPileWidth / 2 - 500;

                    // 绘制垂直标注线
                    RotatedDimension verticalDim = new RotatedDimension();
                    // 先计算实际桩排外侧的位置（桩中心 ± pileDiameter/2）
                    double left = pileRowCenterY - totalPileWidth / 2; // 实际桩排外侧下边缘
                    // This dimension spans one diameter centred on the first row. For 700 it runs
                    // from Y + 0 to Y + 700 at X = pileStartX.
                    double right = pileRowCenterY + totalPileWidth / 2; // 实际桩排外侧上边缘

                    verticalDim.XLine1Point = new Point3d(pileStartX, left, 0); // 实际桩排外侧下边缘
                    verticalDim.XLine2Point = new Point3d(pileStartX, right, 0); // 实际桩排外侧上边缘
                    // The dimension line is 500 left of the pile's left edge: pileStartX − 350 −
                    // 500 for diameter 700.
                    verticalDim.DimLinePoint = new Point3d(leftDimX, pileRowCenterY, 0); // 垂直标注线
                    verticalDim.Rotation = Math.PI / 2; // 垂直标注 (90度)
                    verticalDim.DimensionStyle = acCurDb.Dimstyle;
                    verticalDim.Layer = dimension_layer_name3;

                    btr.AppendEntity(verticalDim);
                    trans.AddNewlyCreatedDBObject(verticalDim, true);

                    // 绘制搅拌桩间距垂直尺寸标注
                    if (row > 1)
                    {
                        // The overall-width dimension appears only for more than one row and sits
                        // 1350 further left than the single-pile dimension.
                        double pileSpacingLeftDimX = leftDimX - 1350; // 放在桩间距左侧1.35m
                        // 计算标注点位置（从插入点开始，垂直方向标注桩排总宽度）
                        double pileCenterY = insertPoint.Y;
                        RotatedDimension pileSpacingDim = new RotatedDimension();
                        pileSpacingDim.XLine1Point = new Point3d(pileStartX, pileCenterY, 0);
                        // The overall width is (row − 1) × 500 + diameter, measured up from the
                        // clicked Y. For 3 rows of 700 it is 1700, the same top as the leader's
                        // maxMagLiPileY.
                        pileSpacingDim.XLine2Point = new Point3d(pileStartX, pileCenterY + (row - 1) * 500 + pileDiameter, 0); // 标注桩排总宽度
                        pileSpacingDim.DimLinePoint = new Point3d(pileSpacingLeftDimX, (pileCenterY + pileCenterY + (row - 1) * 500 + pileDiameter) / 2, 0);
                        pileSpacingDim.Rotation = Math.PI / 2; // 垂直标注
                        pileSpacingDim.DimensionStyle = acCurDb.Dimstyle;
                        pileSpacingDim.Layer = dimension_layer_name3;
                        btr.AppendEntity(pileSpacingDim);
                        trans.AddNewlyCreatedDBObject(pileSpacingDim, true);
                    }

                    // The commit keeps the work line, the pile references, the leader and all
                    // dimensions together. The count message follows it.
                    trans.Commit();
                    ed.WriteMessage($"\n重力式水泥土墙平面大样绘制成功！共绘制 {blockCount} 个搅拌桩块");
                }
            }
            catch (System.Exception ex)
            {
                // An error is shown both in a WPF message box and on the AutoCAD command line.
                MessageBox.Show($"绘制重力式水泥土墙平面大样时发生错误: {ex.Message}", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                ed.WriteMessage($"\n绘制重力式水泥土墙平面大样时发生错误: {ex.Message}");
            }
            finally
            {
                docLock?.Dispose();
            }
        }

        #endregion
    }
}
