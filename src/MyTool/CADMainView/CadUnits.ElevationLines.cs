/*
 * Draws the elevation annotation for a single pile into the AutoCAD model space. It adds a ground
 * line, a pit-bottom line and a pile-bottom line, their symbol blocks, formatted elevation texts
 * and rotated dimensions for depths and pile width. Elevations and foundation depth are in metres
 * and are multiplied by 1000 into drawing units, while diameter, pile length and line lengths are
 * already in millimetres. The public method does all the work in one transaction, with the pile
 * top at the insert point. The private helpers repeat the same geometry in stages:
 * CalculateElevationParameters first fills an ElevationDrawingResult, then each Draw…Elements
 * method appends entities to a caller-owned transaction and model-space record, which the caller
 * must commit.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;

namespace MyTool.CADMainView
{
    partial class CadUnits
    {
        #region AutoCAD标高绘制函数
        /// <summary>
        /// 绘制标高直线和符号
        /// </summary>
        /// <param name="db">AutoCAD Database对象</param>
        /// <param name="insertPoint">图块插入点</param>
        /// <param name="pileTopElevation">桩头标高(米)</param>
        /// <param name="groundElevation">地面标高(米)</param>
        /// <param name="foundationDepth">基坑深度(米)</param>
        /// <param name="diameter">桩直径(毫米)</param>
        /// <param name="pileLength">桩长(毫米)</param>
        /// <param name="lineLength">直线长度(毫米)，默认为5000</param>
        /// <param name="groundSymbolBlockName">地面符号块名称</param>
        /// <param name="pitBottomSymbolBlockName">坑底符号块名称</param>
        /// <param name="layerName">图层名称，默认为"0"</param>
        /// <param name="drawGroundLine">是否绘制地面线</param>
        /// <param name="drawGroundSymbol">是否绘制地面符号</param>
        /// <param name="drawPitBottomLine">是否绘制坑底线</param>
        /// <param name="drawPitBottomSymbol">是否绘制坑底符号</param>
        /// <param name="drawGroundElevationText">是否绘制地面标高文本</param>
        /// <param name="drawPitBottomElevationText">是否绘制坑底标高文本</param>
        /// <param name="drawPileBottomSymbol">是否绘制桩底线</param>
        /// <param name="drawPileBottomElevationText">是否绘制桩底标高文本</param>
        /// <param name="drawDimensions">是否绘制标注</param>
        /// <param name="enableDebug">启用调试模式</param>
        /// <returns>是否成功</returns>
        public static bool DrawElevationLinesAndSymbols(Database db, Point3d insertPoint,
            double pileTopElevation, double groundElevation, double foundationDepth,
            double diameter, double pileLength, double lineLength = 5000.0,
            string groundSymbolBlockName = "GroundSymbol", string pitBottomSymbolBlockName = "PitBottomSymbol", string layerName = "0",
            bool drawGroundLine = true, bool drawGroundSymbol = true, bool drawPitBottomLine = true, bool drawPitBottomSymbol = true,
            bool drawGroundElevationText = true, bool drawPitBottomElevationText = true, bool drawPileBottomSymbol = true, bool drawPileBottomElevationText = true,
            bool drawDimensions = true, bool enableDebug = false)
        {
            try
            {
                // 获取编辑器
                Editor ed = CurEditor();


                // 计算高程符号的Y坐标偏移量
                // 桩头符号在插入点，地面符号的位置基于桩头标高计算
                double elevationDifference = (groundElevation - pileTopElevation) * 1000; // 标高之差（毫米）

                // 计算地面线的Y坐标（相对于桩头）
                double groundLineY = insertPoint.Y + elevationDifference;

                // 计算线条的一半长度
                double halfLineLength = lineLength / 2;

                // 计算桩的左右边界
                double pileLeftBoundary = insertPoint.X - 0.5 * diameter;
                // With insert X = 0 and diameter 800 the pile spans X −400 to 400; the ground line
                // is hung off the left edge and the pit line off the right edge.
                double pileRightBoundary = insertPoint.X + 0.5 * diameter;

                // 开始事务处理
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    // An exception thrown while building lines or dimensions lands in this catch
                    // and aborts the whole transaction. Failures inside the symbol and text calls
                    // are caught locally, so they do not stop the rest from being committed.
                    try
                    {
                        // 获取块表
                        BlockTable bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                        // 获取模型空间
                        BlockTableRecord ms = trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                        // 1. 绘制地面线（上方）
                        if (drawGroundLine)
                        {
                            // 计算地面线的水平位置偏移（线右端对齐桩的左边界）
                            double groundShiftDistance = pileLeftBoundary - (insertPoint.X + halfLineLength);

                            // Shift example with lineLength 5000: shift = −400 − (0 + 2500) =
                            // −2900, so the line runs from −5400 to −400 and its right end touches
                            // the pile's left edge.
                            double groundLineStartX = insertPoint.X - halfLineLength + groundShiftDistance;
                            double groundLineEndX = insertPoint.X + halfLineLength + groundShiftDistance;

                            Point3d groundLineStart = new Point3d(groundLineStartX, groundLineY, insertPoint.Z);
                            Point3d groundLineEnd = new Point3d(groundLineEndX, groundLineY, insertPoint.Z);

                            // Each entity is appended to model space and then registered with the
                            // transaction so that Commit keeps it and Abort discards it.
                            Line groundLine = new Line(groundLineStart, groundLineEnd);
                            groundLine.Layer = layerName;
                            ms.AppendEntity(groundLine);
                            trans.AddNewlyCreatedDBObject(groundLine, true);

                            // 插入地面符号
                            if (drawGroundSymbol)
                            {
                                // Before the shift the line was centred on insert X, so insert X +
                                // shift is the shifted line's midpoint (−2900 in the example).
                                Point3d groundSymbolPoint = new Point3d(insertPoint.X + groundShiftDistance, groundLineY, insertPoint.Z);

                                // The symbol gets its own try so that a missing or failing block
                                // only prints a message; the ground line already added stays in
                                // the transaction.
                                try
                                {
                                    CreateGroundSymbol(db, groundSymbolBlockName, groundSymbolPoint);
                                }
                                catch (System.Exception ex)
                                {
                                    ed.WriteMessage($"绘制地面符号失败: {ex.Message}");
                                }

                                // 插入地面标高文本（地面符号右侧1米处）
                                if (drawGroundElevationText)
                                {
                                    try
                                    {
                                        Document doc = CurDoc();
                                        // "F2" rounds to two decimals using the current culture,
                                        // so 3.5 becomes "3.50".
                                        string groundElevationText = groundElevation.ToString("F2"); // 不添加DG-前缀，因为块中已经包含
                                        // The text anchor sits 1000 to the right of the symbol on
                                        // the ground line (X −1900 in the example).
                                        Point3d groundElevationPoint = new Point3d(
                                            insertPoint.X + groundShiftDistance + 1000, // 地面符号右侧1米
                                            groundLineY, insertPoint.Z);

                                        // The call is made while this method's transaction is
                                        // still open, and the document, database and editor are
                                        // passed in separately.
                                        CreateElevation(doc, db, ed, groundElevationPoint, groundElevationText);
                                    }
                                    catch (System.Exception ex)
                                    {
                                        ed.WriteMessage($"绘制地面标高文本失败: {ex.Message}");
                                    }
                                }
                            }
                        }

                        // 2. 绘制坑底线（下方）- 如果深度为0则不绘制
                        if (foundationDepth > 0 && (drawPitBottomLine || drawPitBottomSymbol))
                        {
                            // 计算坑底线的Y坐标
                            double foundationDepthInMm = foundationDepth * 1000; // 基坑深度转换为毫米
                            // Pit Y is measured down from the ground line, not from the pile top.
                            // With a depth of 2.5 m and the ground line at insert.Y + 1500, the
                            // pit line lands at insert.Y − 1000. A depth of zero or less skips the
                            // line, the symbol and the text.
                            double pitBottomLineY = groundLineY - foundationDepthInMm;

                            // 计算坑底线的水平位置偏移（线左端对齐桩的右边界）
                            double pitBottomShiftDistance = pileRightBoundary - (insertPoint.X - halfLineLength);

                            // Mirror of the ground shift: 400 − (0 − 2500) = 2900, so the line
                            // spans 400 to 5400 and its left end sits on the pile's right edge.
                            double pitBottomLineStartX = insertPoint.X - halfLineLength + pitBottomShiftDistance;
                            double pitBottomLineEndX = insertPoint.X + halfLineLength + pitBottomShiftDistance;

                            // The line and the symbol are switched independently here, but the pit
                            // elevation text is only reached through the symbol flag.
                            if (drawPitBottomLine)
                            {
                                Point3d pitBottomLineStart = new Point3d(pitBottomLineStartX, pitBottomLineY, insertPoint.Z);
                                Point3d pitBottomLineEnd = new Point3d(pitBottomLineEndX, pitBottomLineY, insertPoint.Z);

                                Line pitBottomLine = new Line(pitBottomLineStart, pitBottomLineEnd);
                                pitBottomLine.Layer = layerName;
                                ms.AppendEntity(pitBottomLine);
                                trans.AddNewlyCreatedDBObject(pitBottomLine, true);
                            }

                            // 插入坑底符号
                            if (drawPitBottomSymbol)
                            {
                                // The symbol goes at the line's midpoint (X 2900), and its text
                                // goes 1000 further right (X 3900).
                                Point3d pitBottomSymbolPoint = new Point3d(insertPoint.X + pitBottomShiftDistance, pitBottomLineY, insertPoint.Z);

                                try
                                {
                                    CreateGroundSymbol(db, pitBottomSymbolBlockName, pitBottomSymbolPoint);
                                }
                                catch (System.Exception ex)
                                {
                                    ed.WriteMessage($"绘制坑底符号失败: {ex.Message}");
                                }

                                // 插入坑底标高文本（坑底符号右侧1米处）
                                if (drawPitBottomElevationText)
                                {
                                    try
                                    {
                                        Document doc = CurDoc();
                                        // This uses the same depth as pitBottomLineY, so the text
                                        // matches the line: 3.50 − 2.50 gives "1.00".
                                        double pitBottomElevation = groundElevation - foundationDepth; // 坑底标高 = 地面标高 - 基坑深度
                                        string pitBottomElevationText = pitBottomElevation.ToString("F2"); // 不添加JDG-前缀，因为块中已经包含
                                        Point3d pitBottomElevationPoint = new Point3d(
                                            insertPoint.X + pitBottomShiftDistance + 1000, // 坑底符号右侧1米
                                            pitBottomLineY, insertPoint.Z);

                                        CreateElevation(doc, db, ed, pitBottomElevationPoint, pitBottomElevationText);
                                    }
                                    catch (System.Exception ex)
                                    {
                                        ed.WriteMessage($"绘制坑底标高文本失败: {ex.Message}");
                                    }
                                }
                            }
                        }

                        // 3. 绘制桩底线（从桩的右边缘向右1米）
                        // 桩底标高计算：桩头标高 - 桩长/1000
                        if (pileLength > 0 && (drawPileBottomSymbol || drawPileBottomElevationText))
                        {
                            // 计算桩底线的Y坐标
                            double pileLengthInMm = pileLength; // 桩长已经是毫米单位
                            // Pile length is already in millimetres and is measured down from the
                            // insert point (pile top), not from the ground line: 12000 puts the
                            // bottom at insert.Y − 12000.
                            double pileBottomLineY = insertPoint.Y - pileLengthInMm;

                            // 计算桩底标高：桩头标高减去桩长/1000
                            double pileBottomElevation = pileTopElevation - (pileLength / 1000.0);

                            // The elevation is 2.00 − 12000/1000 = −10.00. The line runs from the
                            // pile's right edge (400) to 1400, and it is drawn whenever either
                            // pile-bottom flag is set, so asking only for the text still produces
                            // the line.
                            double pileBottomLineStartX = pileRightBoundary;
                            double pileBottomLineEndX = pileRightBoundary + 1000; // 1米长度

                            Point3d pileBottomLineStart = new Point3d(pileBottomLineStartX, pileBottomLineY, insertPoint.Z);
                            Point3d pileBottomLineEnd = new Point3d(pileBottomLineEndX, pileBottomLineY, insertPoint.Z);

                            Line pileBottomLine = new Line(pileBottomLineStart, pileBottomLineEnd);
                            pileBottomLine.Layer = layerName;
                            ms.AppendEntity(pileBottomLine);
                            trans.AddNewlyCreatedDBObject(pileBottomLine, true);

                            // 绘制桩底标高文本（桩底线右端）
                            if (drawPileBottomElevationText)
                            {
                                try
                                {
                                    Document doc = CurDoc();
                                    string pileBottomElevationText = pileBottomElevation.ToString("F2"); // 不添加桩底-前缀，因为块中已经包含
                                    // The text anchor is the right end of the pile-bottom line.
                                    Point3d pileBottomElevationPoint = new Point3d(
                                        pileRightBoundary + 1000, // 桩右边缘+1米
                                        pileBottomLineY,
                                        insertPoint.Z);

                                    CreateElevation(doc, db, ed, pileBottomElevationPoint, pileBottomElevationText);
                                }
                                catch (System.Exception ex)
                                {
                                    ed.WriteMessage($"绘制桩底标高文本失败: {ex.Message}");
                                }
                            }
                        }

                        // 4. 绘制标注
                        if (drawDimensions)
                        {
                            // Offset, arrow and extension scale with the diameter while the text
                            // height stays fixed at 350. For D = 800 that gives offset 1200, arrow
                            // 120 and extension 80; for D = 0 all three are zero.
                            double dimOffset = diameter * 1.5; // 标注偏移量，1.5D
                            double dimTextHeight = 350; // 文本大小
                            double dimLineArrowSize = diameter * 0.15; // 尺寸线箭头大小为0.15D
                            double dimExtExtension = diameter * 0.1; // 标注线延长线大小为0.1D

                            // 深度标注（位于桩左侧）
                            if (foundationDepth > 0 && pileLength > 0)
                            {
                                // 计算坑底线的Y坐标
                                double foundationDepthInMm = foundationDepth * 1000; // 基坑深度转换为毫米
                                // The pit Y is recomputed here because the earlier one is local to
                                // the pit block, which is skipped when both pit flags are off,
                                // while these dimensions depend only on depth and length.
                                double pitBottomLineY = groundLineY - foundationDepthInMm;

                                // 计算桩底的Y坐标
                                double pileBottomY = insertPoint.Y - pileLength;

                                // 标注线位于桩左边缘外1.5D处
                                double dimLineX = pileLeftBoundary - dimOffset;

                                // All extension-line origins sit on the pile's left edge, so the
                                // vertical dimensions measure only the Y differences between
                                // levels.
                                Point3d groundDimPoint = new Point3d(pileLeftBoundary, groundLineY, insertPoint.Z); // 地面线处
                                Point3d pitBottomDimPoint = new Point3d(pileLeftBoundary, pitBottomLineY, insertPoint.Z); // 坑底线处
                                Point3d pileBottomDimPoint = new Point3d(pileLeftBoundary, pileBottomY, insertPoint.Z); // 桩底处

                                // 基坑深度标注（从地面线到坑底线的垂直距离）
                                Point3d foundationDimLocation = new Point3d(
                                    dimLineX,
                                    (groundLineY + pitBottomLineY) / 2, // 在两点中间
                                    insertPoint.Z);

                                // With Rotation π/2 the dimension measures along Y. Ground to pit
                                // in the example is 1500 − (−1000) = 2500, and the dimension line
                                // sits at X = −400 − 1200 = −1600.
                                var foundationDim = new RotatedDimension();
                                foundationDim.XLine1Point = groundDimPoint;
                                foundationDim.XLine2Point = pitBottomDimPoint;
                                foundationDim.DimLinePoint = foundationDimLocation;
                                foundationDim.Rotation = Math.PI / 2; // 90度旋转，垂直方向标注

                                // The database's current dimension style is the base, and the
                                // properties set after it override that style for this one entity
                                // only.
                                foundationDim.DimensionStyle = db.Dimstyle;
                                foundationDim.Dimtxt = dimTextHeight; // 文本大小
                                foundationDim.Dimasz = dimLineArrowSize; // 箭头大小0.15D
                                foundationDim.Dimexe = dimExtExtension; // 延长线大小0.1D
                                foundationDim.Dimexo = dimExtExtension; // 延长线大小0.1D
                                foundationDim.Dimdle = 0; // 基线间距为0，防止重叠
                                foundationDim.Layer = layerName;
                                ms.AppendEntity(foundationDim);
                                trans.AddNewlyCreatedDBObject(foundationDim, true);

                                // 坑底到桩底标注（从坑底线到桩底的垂直距离）
                                Point3d pitToPileBottomDimLocation = new Point3d(
                                    dimLineX,
                                    (pitBottomLineY + pileBottomY) / 2, // 在两点中间
                                    insertPoint.Z);

                                // Pit to pile bottom shares the same column as the ground-to-pit
                                // dimension: from −1000 to −12000, showing 11000.
                                var pitToPileBottomDim = new RotatedDimension();
                                pitToPileBottomDim.XLine1Point = pitBottomDimPoint;
                                pitToPileBottomDim.XLine2Point = pileBottomDimPoint;
                                pitToPileBottomDim.DimLinePoint = pitToPileBottomDimLocation;
                                pitToPileBottomDim.Rotation = Math.PI / 2; // 90度旋转，垂直方向标注

                                pitToPileBottomDim.DimensionStyle = db.Dimstyle;
                                pitToPileBottomDim.Dimtxt = dimTextHeight; // 文本大小
                                pitToPileBottomDim.Dimasz = dimLineArrowSize; // 箭头大小0.15D
                                pitToPileBottomDim.Dimexe = dimExtExtension; // 延长线大小0.1D
                                pitToPileBottomDim.Dimexo = dimExtExtension; // 延长线大小0.1D
                                pitToPileBottomDim.Dimdle = 0; // 基线间距为0，防止重叠
                                pitToPileBottomDim.Layer = layerName;
                                ms.AppendEntity(pitToPileBottomDim);
                                trans.AddNewlyCreatedDBObject(pitToPileBottomDim, true);

                                // 地面到桩底总深度标注（再向外偏移1.5D）
                                Point3d totalDepthDimLocation = new Point3d(
                                    dimLineX - dimOffset,
                                    (groundLineY + pileBottomY) / 2, // 在两点中间
                                    insertPoint.Z);

                                // This dimension is pushed one more offset outward (X −2800) so it
                                // does not collide with the other two, and it spans 1500 to
                                // −12000, which is 13500 = 2500 + 11000.
                                var totalDepthDim = new RotatedDimension();
                                totalDepthDim.XLine1Point = groundDimPoint;
                                totalDepthDim.XLine2Point = pileBottomDimPoint;
                                totalDepthDim.DimLinePoint = totalDepthDimLocation;
                                totalDepthDim.Rotation = Math.PI / 2; // 90度旋转，垂直方向标注

                                totalDepthDim.DimensionStyle = db.Dimstyle;
                                totalDepthDim.Dimtxt = dimTextHeight; // 文本大小
                                totalDepthDim.Dimasz = dimLineArrowSize; // 箭头大小0.15D
                                totalDepthDim.Dimexe = dimExtExtension; // 延长线大小0.1D
                                totalDepthDim.Dimexo = dimExtExtension; // 延长线大小0.1D
                                totalDepthDim.Dimdle = 0; // 基线间距为0，防止重叠
                                totalDepthDim.Layer = layerName;
                                ms.AppendEntity(totalDepthDim);
                                trans.AddNewlyCreatedDBObject(totalDepthDim, true);
                            }
                            else if (pileLength > 0)
                            {
                                // 计算桩底的Y坐标
                                double pileBottomY = insertPoint.Y - pileLength;

                                // 标注线位于桩左边缘外1.5D处
                                double dimLineX = pileLeftBoundary - dimOffset;

                                // 地面线到桩底的深度标注
                                Point3d pileLengthDimStart = new Point3d(pileLeftBoundary, groundLineY, insertPoint.Z);
                                // With no pit depth there is one vertical dimension in the first
                                // column, from the ground line straight to the pile bottom.
                                Point3d pileLengthDimEnd = new Point3d(pileLeftBoundary, pileBottomY, insertPoint.Z);
                                Point3d pileLengthDimLocation = new Point3d(
                                    dimLineX,
                                    (groundLineY + pileBottomY) / 2, // 在两点中间
                                    insertPoint.Z);

                                // Same settings as the three-part case; in the example it shows
                                // 13500 at X −1600.
                                var pileLengthDim = new RotatedDimension();
                                pileLengthDim.XLine1Point = pileLengthDimStart;
                                pileLengthDim.XLine2Point = pileLengthDimEnd;
                                pileLengthDim.DimLinePoint = pileLengthDimLocation;
                                pileLengthDim.Rotation = Math.PI / 2; // 90度旋转，垂直方向标注

                                pileLengthDim.DimensionStyle = db.Dimstyle;
                                pileLengthDim.Dimtxt = dimTextHeight; // 文本大小
                                pileLengthDim.Dimasz = dimLineArrowSize; // 箭头大小0.15D
                                pileLengthDim.Dimexe = dimExtExtension; // 延长线大小0.1D
                                pileLengthDim.Dimexo = dimExtExtension; // 延长线大小0.1D
                                pileLengthDim.Dimdle = 0; // 基线间距为0，防止重叠
                                pileLengthDim.Layer = layerName;
                                ms.AppendEntity(pileLengthDim);
                                trans.AddNewlyCreatedDBObject(pileLengthDim, true);
                            }

                            // 水平标注（桩的宽度）
                            if (pileLength > 0)
                            {
                                // 计算桩底的Y坐标
                                double pileBottomY = insertPoint.Y - pileLength;

                                // 横向标注：桩底下方0.7米处的水平标注，显示桩的宽度
                                double pileWidthDimY = pileBottomY - 700; // 桩底下方0.7米处（700毫米）

                                // 横向标注的起点：桩左侧
                                Point3d pileWidthDimStart = new Point3d(pileLeftBoundary, pileBottomY, insertPoint.Z);
                                // 横向标注的终点：桩右侧
                                Point3d pileWidthDimEnd = new Point3d(pileRightBoundary, pileBottomY, insertPoint.Z);
                                // 标注文本位置：桩底下方0.7米处的垂直中心点
                                Point3d pileWidthDimLocation = new Point3d(
                                    insertPoint.X, // 桩的X中心坐标
                                    pileWidthDimY, // 桩底下方0.7米处
                                    insertPoint.Z);

                                // Rotation 0 measures along X between the pile edges, so the value
                                // equals the diameter (800). Its line sits 700 below the pile
                                // bottom (−12700) and is centred on insert X, and it is drawn
                                // whenever the pile length is positive, whatever the depth.
                                var pileWidthDim = new RotatedDimension();
                                pileWidthDim.XLine1Point = pileWidthDimStart;
                                pileWidthDim.XLine2Point = pileWidthDimEnd;
                                pileWidthDim.DimLinePoint = pileWidthDimLocation;
                                pileWidthDim.Rotation = 0; // 0度旋转，水平标注

                                pileWidthDim.DimensionStyle = db.Dimstyle;
                                pileWidthDim.Dimtxt = dimTextHeight; // 文本大小
                                pileWidthDim.Dimasz = dimLineArrowSize; // 箭头大小0.15D
                                pileWidthDim.Dimexe = dimExtExtension; // 延长线大小0.1D
                                pileWidthDim.Dimexo = dimExtExtension; // 延长线大小0.1D
                                pileWidthDim.Dimdle = 0; // 基线间距为0，防止重叠
                                pileWidthDim.Layer = layerName;
                                ms.AppendEntity(pileWidthDim);
                                trans.AddNewlyCreatedDBObject(pileWidthDim, true);
                            }
                        }

                        // 提交事务
                        trans.Commit();

                        // Leaving the using block disposes the committed transaction.
                        return true;
                    }
                    catch (System.Exception ex)
                    {
                        // The caught message is written before the abort.
                        ed.WriteMessage($"绘制标高直线和符号失败: {ex.Message}");
                        // Aborting discards every entity appended in this call, including those
                        // added before the failure.
                        trans.Abort();
                        return false;
                    }
                }
            }
            catch (System.Exception ex)
            {
                // This handles failures outside the transaction, such as obtaining the editor or
                // starting the transaction, and fetches the editor again because `ed` may never
                // have been set.
                CurEditor().WriteMessage($"绘制标高直线和符号时发生错误: {ex.Message}");
                return false;
            }
        }

        #region 辅助方法

        /// <summary>
        /// 计算标高参数
        /// </summary>
        private static ElevationDrawingResult CalculateElevationParameters(ElevationDrawingParams param)
        {
            // This holds the geometry the Draw…Elements helpers read; errors are reported through
            // Success and ErrorMessage instead of being thrown.
            var result = new ElevationDrawingResult();

            try
            {
                // 计算高程差
                result.ElevationDifference = param.GroundElevation - param.PileTopElevation;
                // The difference is kept in metres and also converted to millimetres for
                // positioning.
                result.ElevationDifferenceMm = result.ElevationDifference * 1000;
                // This is the same rule as the main method: 1.5 m → 1500 above the insert point.
                result.GroundLineY = param.InsertPoint.Y + result.ElevationDifferenceMm;

                // 计算线条参数
                result.HalfLineLength = param.LineLength / 2;
                // The pile edges are half the diameter either side of insert X.
                result.PileLeftBoundary = param.InsertPoint.X - 0.5 * param.Diameter;
                result.PileRightBoundary = param.InsertPoint.X + 0.5 * param.Diameter;

                // 计算偏移距离
                result.GroundShiftDistance = result.PileLeftBoundary - (param.InsertPoint.X + result.HalfLineLength);

                // The pit fields are only assigned when the depth is positive and otherwise keep
                // their initial values; DrawPitBottomElevationElements returns early on the same
                // condition before reading them.
                if (param.FoundationDepth > 0)
                {
                    // 计算基坑深度毫米值
                    double foundationDepthInMm = param.FoundationDepth * 1000;
                    // 计算坑底线Y坐标（地面线Y坐标 - 基坑深度）
                    result.PitBottomLineY = result.GroundLineY - foundationDepthInMm;
                    result.PitBottomShiftDistance = result.PileRightBoundary - (param.InsertPoint.X - result.HalfLineLength);
                }

                // 计算桩底信息
                if (param.PileLength > 0)
                {
                    // The pile bottom Y comes from the insert point in millimetres, while its
                    // elevation is in metres from the pile top. These fields are assigned only for
                    // a positive length, which matches the guard in
                    // DrawPileBottomElevationElements.
                    result.PileBottomLineY = param.InsertPoint.Y - param.PileLength;
                    result.PileBottomElevation = param.PileTopElevation - (param.PileLength / 1000.0);
                }

                // This is reached only when every assignment above has completed.
                result.Success = true;
            }
            catch (System.Exception ex)
            {
                // On failure, the fields filled before the exception keep their values, so callers
                // should check Success first.
                result.Success = false;
                result.ErrorMessage = $"计算标高参数失败: {ex.Message}";
            }

            return result;
        }

        /// <summary>
        /// 绘制地面标高元素(地面线和地面符号)
        /// </summary>
        private static bool DrawGroundElevationElements(Database db, BlockTableRecord ms, Transaction trans,
            ElevationDrawingParams param, ElevationDrawingResult calcResult)
        {
            // Skipping by flag counts as success. Because the symbol and its text are nested under
            // the line flag, turning the line off suppresses all three.
            if (!param.DrawGroundLine)
            {
                return true;
            }

            // The caller owns `trans` and a model-space record opened for write; nothing here
            // commits or aborts.
            Editor ed = CurEditor();

            try
            {
                // 计算地面线的水平位置
                double groundLineStartX = param.InsertPoint.X - calcResult.HalfLineLength + calcResult.GroundShiftDistance;
                // Same arithmetic as the main method: with insert X 0, D 800 and line length 5000,
                // the line runs from −5400 to −400.
                double groundLineEndX = param.InsertPoint.X + calcResult.HalfLineLength + calcResult.GroundShiftDistance;

                Point3d groundLineStart = new Point3d(groundLineStartX, calcResult.GroundLineY, param.InsertPoint.Z);
                Point3d groundLineEnd = new Point3d(groundLineEndX, calcResult.GroundLineY, param.InsertPoint.Z);

                Line groundLine = new Line(groundLineStart, groundLineEnd);
                groundLine.Layer = param.LayerName;
                ms.AppendEntity(groundLine);
                trans.AddNewlyCreatedDBObject(groundLine, true);

                // 绘制地面符号和文本
                if (param.DrawGroundSymbol)
                {
                    // The symbol sits at the line's midpoint, insert X + shift.
                    Point3d groundSymbolPoint = new Point3d(param.InsertPoint.X + calcResult.GroundShiftDistance, calcResult.GroundLineY, param.InsertPoint.Z);

                    try
                    {
                        CreateGroundSymbol(db, param.GroundSymbolBlockName, groundSymbolPoint);
                    }
                    catch (System.Exception ex)
                    {
                        ed.WriteMessage($"绘制地面符号失败: {ex.Message}");
                    }

                    // The text is drawn only together with the symbol, 1000 to the right of it.
                    if (param.DrawGroundElevationText)
                    {
                        try
                        {
                            Document doc = CurDoc();
                            string groundElevationText = param.GroundElevation.ToString("F2");
                            Point3d groundElevationPoint = new Point3d(
                                param.InsertPoint.X + calcResult.GroundShiftDistance + 1000,
                                calcResult.GroundLineY,
                                param.InsertPoint.Z);

                            CreateElevation(doc, db, ed, groundElevationPoint, groundElevationText);
                        }
                        catch (System.Exception ex)
                        {
                            ed.WriteMessage($"绘制地面标高文本失败: {ex.Message}");
                        }
                    }
                }

                // Symbol or text failures are only reported and the method still returns true.
                return true;
            }
            catch (System.Exception ex)
            {
                // False means the line itself could not be built or appended.
                ed.WriteMessage($"绘制地面标高元素失败: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// 绘制坑底标高元素(坑底线和坑底符号)
        /// </summary>
        private static bool DrawPitBottomElevationElements(Database db, BlockTableRecord ms, Transaction trans,
            ElevationDrawingParams param, ElevationDrawingResult calcResult)
        {
            // The guard matches the `FoundationDepth > 0` branch that sets PitBottomLineY, so the
            // Y read below has been assigned.
            if (param.FoundationDepth <= 0 || (!param.DrawPitBottomLine && !param.DrawPitBottomSymbol))
            {
                return true;
            }

            Editor ed = CurEditor();

            // An explicit edge wins only when it is greater than zero, so an edge at X ≤ 0 falls
            // back to the computed boundary.
            try
            {
                // 优先使用传入的实际桩右边缘坐标，fallback到计算值
                double actualPileRightBoundary = param.ActualPileRightEdge > 0 ?
                                               param.ActualPileRightEdge :
                                               calcResult.PileRightBoundary;

                // 基于PileRightBoundary设置坑底线和坑底符号的X坐标
                double pitBottomLineStartX = actualPileRightBoundary;  // 这样坑底标高会从桩右侧开始
                // The length is fixed at 5000 whatever LineLength is: an edge of 400 gives a line
                // from 400 to 5400.
                double pitBottomLineEndX = actualPileRightBoundary + 5000; // 5米长度

                // 绘制坑底线
                if (param.DrawPitBottomLine)
                {
                    Point3d pitBottomLineStart = new Point3d(pitBottomLineStartX, calcResult.PitBottomLineY, param.InsertPoint.Z);
                    Point3d pitBottomLineEnd = new Point3d(pitBottomLineEndX, calcResult.PitBottomLineY, param.InsertPoint.Z);

                    Line pitBottomLine = new Line(pitBottomLineStart, pitBottomLineEnd);
                    pitBottomLine.Layer = param.LayerName;
                    ms.AppendEntity(pitBottomLine);
                    trans.AddNewlyCreatedDBObject(pitBottomLine, true);
                }

                // 绘制坑底符号和文本
                if (param.DrawPitBottomSymbol)
                {
                    // Adding 2500 is half of the fixed 5000, which puts the symbol at the line's
                    // midpoint (2900 in the example).
                    Point3d pitBottomSymbolPoint = new Point3d(pitBottomLineStartX + 2500, calcResult.PitBottomLineY, param.InsertPoint.Z); // 坑底符号位于中点

                    try
                    {
                        CreateGroundSymbol(db, param.PitBottomSymbolBlockName, pitBottomSymbolPoint);
                    }
                    catch (System.Exception ex)
                    {
                        ed.WriteMessage($"绘制坑底符号失败: {ex.Message}");
                    }

                    if (param.DrawPitBottomElevationText)
                    {
                        try
                        {
                            Document doc = CurDoc();
                            // Ground 3.50 minus a depth of 2.50 gives "1.00".
                            double pitBottomElevation = param.GroundElevation - param.FoundationDepth;
                            string pitBottomElevationText = pitBottomElevation.ToString("F2");
                            // Here the text sits at the line's right end (5400), not 1000 right of
                            // the symbol as in the main method.
                            Point3d pitBottomElevationPoint = new Point3d(
                                actualPileRightBoundary + 5000,  // 基于桩右边缘+5米
                                calcResult.PitBottomLineY,
                                param.InsertPoint.Z);

                            CreateElevation(doc, db, ed, pitBottomElevationPoint, pitBottomElevationText);
                        }
                        catch (System.Exception ex)
                        {
                            ed.WriteMessage($"绘制坑底标高文本失败: {ex.Message}");
                        }
                    }
                }

                // As in the ground helper, a failed symbol or text does not make this return
                // false.
                return true;
            }
            catch (System.Exception ex)
            {
                ed.WriteMessage($"绘制坑底标高元素失败: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// 绘制桩底标高元素(桩底线和桩底标高文本)
        /// </summary>
        private static bool DrawPileBottomElevationElements(Database db, BlockTableRecord ms, Transaction trans,
            ElevationDrawingParams param, ElevationDrawingResult calcResult)
        {
            // The guard matches the `PileLength > 0` branch that sets PileBottomLineY and
            // PileBottomElevation.
            if (param.PileLength <= 0 || (!param.DrawPileBottomSymbol && !param.DrawPileBottomElevationText))
            {
                return true;
            }

            Editor ed = CurEditor();

            try
            {
                // 优先使用传入的实际桩右边缘坐标，fallback到计算值
                double actualPileRightBoundary = param.ActualPileRightEdge > 0 ?
                                               param.ActualPileRightEdge :
                                               calcResult.PileRightBoundary;

                // 基于PileRightBoundary设置桩底线坐标，确保从桩右侧开始绘制
                double pileBottomLineStartX = actualPileRightBoundary;  // 这样桩底线将从桩右侧开始
                // The line is fixed at 1500 long: an edge of 400 gives a line from 400 to 1900.
                double pileBottomLineEndX = actualPileRightBoundary + 1500; // 1.5米长度

                // 绘制桩底线 - 这是桩底标高的基础线
                Point3d pileBottomLineStart = new Point3d(pileBottomLineStartX, calcResult.PileBottomLineY, param.InsertPoint.Z);
                Point3d pileBottomLineEnd = new Point3d(pileBottomLineEndX, calcResult.PileBottomLineY, param.InsertPoint.Z);

                // Once past the guard the line is always drawn, even when only the text flag is
                // set.
                Line pileBottomLine = new Line(pileBottomLineStart, pileBottomLineEnd);
                pileBottomLine.Layer = param.LayerName;
                ms.AppendEntity(pileBottomLine);
                trans.AddNewlyCreatedDBObject(pileBottomLine, true);

                // 绘制桩底标高文本
                if (param.DrawPileBottomElevationText)
                {
                    try
                    {
                        Document doc = CurDoc();
                        // The elevation is taken from the precomputed result: 2.00 − 12 gives
                        // "-10.00".
                        string pileBottomElevationText = calcResult.PileBottomElevation.ToString("F2");
                        // The text anchor is the right end of the 1500 line.
                        Point3d pileBottomElevationPoint = new Point3d(
                            actualPileRightBoundary + 1500,  // 基于桩右边缘+1.5米
                            calcResult.PileBottomLineY,
                            param.InsertPoint.Z);

                        CreateElevation(doc, db, ed, pileBottomElevationPoint, pileBottomElevationText);
                    }
                    catch (System.Exception ex)
                    {
                        ed.WriteMessage($"绘制桩底标高文本失败: {ex.Message}");
                    }
                }

                return true;
            }
            catch (System.Exception ex)
            {
                // False means the line itself failed; the text failure above is only reported.
                ed.WriteMessage($"绘制桩底标高元素失败: {ex.Message}");
                return false;
            }
        }
        #endregion
        #endregion
    }
}
