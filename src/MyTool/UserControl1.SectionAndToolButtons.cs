/*
 * Runs the control's drawing and list buttons. Each drawing handler except the wells one opens a
 * dialog built from databaseManager and currentProjectId, and stops unless ShowDialog returns
 * true. It then takes the active AutoCAD database, editor and document, focuses the document
 * window and locks the document. It checks the dialog values, writing each problem to the command
 * line and returning, asks for an insertion point, and calls CadUnits helpers to build the block,
 * elevation lines, support beams and slopes. The list handlers need an open project
 * (databaseManager set and currentProjectId not -1), and the delete handler keeps the shown list
 * and the stored order in step.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System.Windows.Controls;
using System.Windows.Input;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace MyTool
{
    /// <summary>
    ///  WPF 用户控件
    /// </summary>
    public partial class UserControl1 : UserControl
    {
        /// <summary>
        /// 插入土层信息块
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SoilInfoDrawButton_Click(object sender, RoutedEventArgs e)
        {
            // 创建并显示用户控件
            sub_DrawSoilInfo.DrawSoilInfo soilInfoControl = new sub_DrawSoilInfo.DrawSoilInfo(databaseManager, currentProjectId);

            // 在新窗口中展示用户控件
            bool? result = soilInfoControl.ShowDialog();

            // ShowDialog returns bool?, so comparing with true treats both false and null as a
            // cancel, and nothing is drawn or locked in either case.
            if (result == true)
            {
                // 使用CAD的单位（适用于AutoCAD 2008及以上版本）
                Database db = CADMainView.CadUnits.CurDB();
                // The database and editor are fetched only after the dialog has closed, so they
                // belong to whichever drawing is active at that moment.
                Editor editor = CADMainView.CadUnits.CurEditor();

                // 获取当前 AutoCAD 文档
                Document doc = Application.DocumentManager.MdiActiveDocument;
                // The window handle of the active document is passed to SetFocus before any editor
                // prompt, because the insert-point prompt further down runs after the modal dialog
                // has taken focus away from the drawing.
                SetFocus(doc.Window.Handle);

                // 关键：锁定文档，防止编辑器被暂时禁用
                DocumentLock docLock = Application.DocumentManager.MdiActiveDocument.LockDocument();
                // This try has no finally. The catch below releases the lock and rethrows, so
                // exceptions still reach the caller.
                try
                {

                // 创建土层表格实例
                CADMainView.CadUnits.Table table = new CADMainView.CadUnits.Table();

                // 添加土层信息表头（9列）
                table.Columns.Add("");     // 列1：土层编号
                table.Columns.Add("");    // 列2：土类名称
                table.Columns.Add("");    // 列3：层厚(m)
                table.Columns.Add("");  // 列4：重力密度(kN/m3)
                table.Columns.Add("");            // 列5：粘聚力(kPa)
                table.Columns.Add("");             // 列6：内摩擦角(°)
                table.Columns.Add("");    // 列7
                table.Columns.Add("");    // 列8
                // Nine columns are added, all with empty header text. Every row array built below
                // also holds nine values (six layer values padded with three empty strings), so
                // keep the column count and the row length in step when changing either.
                table.Columns.Add("");   // 列9

                // The selected layers are read from the dialog after it has closed. The list may
                // be null, and that case is handled together with an empty list.
                List<sub_DrawSoilInfo.SoilLayer> selectedSoilLayers = soilInfoControl.SelectedSoilLayers;

                // A null or empty selection ends the handler before the block-name check, the
                // elevation parse and the insert prompt, so the user is never asked for a point
                // without data.
                if (selectedSoilLayers != null && selectedSoilLayers.Count > 0)
                {
                    // 2. 添加表格内容数据
                    table.AddRow(new object[] { "", "", "", "", "", "", "", "", "" });

                    // 添加土层数据行
                    for (int i = 0; i < selectedSoilLayers.Count ; i++)
                    {
                        // The loop runs after one all-empty row has been added, so layer i is the
                        // (i + 2)th AddRow call. For example, three selected layers give four rows
                        // in total: the blank row plus one row per layer.
                        var layer = selectedSoilLayers[i];

                        // The six layer values go in the same order as the column comments above:
                        // layer number, soil type, thickness, density, C and fai. The last three
                        // cells stay empty.
                        table.AddRow(new object[] {
                           layer.LayerNo,                    // 土层的编号
                           layer.SoilType,                   // 土的名称 
                           layer.SoilThickness,              // 土的厚度(m)
                           layer.SoilDensity,                    // 土的容重(kN/m3)
                           layer.Soil_C,                // 土的内聚力(kPa)
                           layer.Soil_fai,                // 土的内摩擦角(°)
                            "",
                            "",
                            "",
                       });

                    }
                }
                else
                {
                    // The lock must be released here by hand, because this return does not pass
                    // through the catch below.
                    editor.WriteMessage("\n未选择土层数据");
                    docLock.Dispose();
                    // Returning here leaves the drawing unchanged, since nothing has been written
                    // to the database yet.
                    return;
                }
                // 3. 设置插入块参数    
                string blockName = soilInfoControl.BlockName;

                // 验证块名称是否存在且不重复
                if (CADMainView.CadUnits.IsBlockNameExists(editor, db, blockName))
                {
                    // A duplicate name is detected before the insert prompt, so the user is told
                    // to rename the block without having picked a point. The lock is released just
                    // as in the empty-selection branch.
                    editor.WriteMessage("块名称重复，请修改块名！ " + blockName);
                    docLock.Dispose();
                    return;
                }

                // This message is reached only when the name is not already in use.
                editor.WriteMessage("\n使用块名: " + blockName);

                // 4. 获取标高值用于块显示
                double siteDesignElevation = 0.0;
                // siteDesignElevation stays 0.0 when the text is empty or cannot be parsed, so
                // this flag is what tells that case apart from an entered elevation of 0. Both
                // values are passed to DrawSoilColumInformation.
                bool hasSiteElevation = false;

                // 使用输入的地面标高值
                if (!string.IsNullOrEmpty(soilInfoControl.GroundElevation))
                {
                    // TryParse uses the current culture. For example, "12.5" gives 12.5 and sets
                    // the flag. On failure, TryParse leaves siteDesignElevation at 0 and the flag
                    // stays false.
                    if (double.TryParse(soilInfoControl.GroundElevation, out siteDesignElevation))
                    {
                        hasSiteElevation = true;
                        // The F3 format shows three decimals, so an entered 12.5 is echoed as
                        // "12.500m".
                        editor.WriteMessage($"\n地面标高: {siteDesignElevation:F3}m");
                    }
                    else
                    {
                        // A badly formatted elevation only produces a warning. The drawing still
                        // goes ahead, with hasSiteElevation false.
                        editor.WriteMessage($"\n警告: 地面标高格式不正确: {soilInfoControl.GroundElevation}");
                    }
                }

                // 5. 选择插入位置
                Point3d insertPoint = CADMainView.CadUnits.GetInsertPoint(editor, "\n请点击要插入块的位置");

                // 6. 创建块定义（包含标高属性）
                CADMainView.CadUnits.DrawSoilColumInformation(doc, db, editor, blockName, table, insertPoint, siteDesignElevation, hasSiteElevation);
                // Success path: the block has been drawn, so the lock is released here.
                docLock.Dispose();
                }
                catch
                {
                    // The lock is released before rethrowing. The bare throw keeps the original
                    // stack trace and lets the exception leave the handler unhandled at this
                    // level.
                    docLock.Dispose();
                    throw;
                }
            }
        }
 
        /// <summary>
        /// 绘制理正计算书LSZ截面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LszSectionDrawButton_Click(object sender, RoutedEventArgs e)
        {
            // The dialog is built from the current database manager and project id, which the
            // handlers below also pass on to CreateSupportBeam.
            var mileVelCalculationBook = new sub_DrawLszInfo.DrawLszInfo(databaseManager, currentProjectId);
            // 设置块名字前缀为"LszS"
            mileVelCalculationBook.SetBlockNamePrefix("LszS");
            // SetDefaultBlockName is called after SetBlockNamePrefix, so the default name shown in
            // the dialog carries the "LszS" prefix.
            mileVelCalculationBook.SetDefaultBlockName(); // 重新设置默认块名字
            // The dialog is modal. Everything below reads its properties only after it has closed.
            bool? result = mileVelCalculationBook.ShowDialog();

            if (result == true)
            {
                // 使用CAD的单位（适用于AutoCAD 2008及以上版本）
                Database db = CADMainView.CadUnits.CurDB();
                Editor editor = CADMainView.CadUnits.CurEditor();

                // 获取当前 AutoCAD 文档
                Document doc = Application.DocumentManager.MdiActiveDocument;
                // As in the soil handler, the drawing window gets focus before the insert-point
                // prompt below.
                SetFocus(doc.Window.Handle);

                
                // 锁定文档，防止编辑器被暂时禁用
                DocumentLock docLock = null;
                // docLock starts as null and is assigned inside the try, so the finally's
                // null-conditional Dispose also covers a failing LockDocument call. Each early
                // return below passes through the finally and releases the lock.
                try
                {
                    docLock = Application.DocumentManager.MdiActiveDocument.LockDocument();

                    // 验证块名称是否存在且不重复
                    string blockName = mileVelCalculationBook.BlockName;
                    // The duplicate-name check runs before any value check, so a name clash is
                    // reported first even when other inputs are also invalid.
                    if (CADMainView.CadUnits.IsBlockNameExists(editor, db, blockName))
                    {
                        editor.WriteMessage("块名称重复，请修改块名！ " + blockName);
                        return;
                    }

                    // 验证桩径
                    double pileDiameter = mileVelCalculationBook.PileHeightValue;
                    // The value checked here comes from the dialog's PileHeightValue. It is used
                    // below as pileDiameter for the block, the elevation lines and the slope start
                    // point. Zero or a negative value ends the handler before any prompt.
                    if (pileDiameter <= 0)
                    {
                        editor.WriteMessage("桩径值无效，请检查输入！ ");
                        return;
                    }

                    // 获取桩顶标高，无需转换为米
                    double pileTopElevation = mileVelCalculationBook.PileTopElevation;

                    // 获取桩长值，无需转换为米
                    double pileLength = mileVelCalculationBook.PileLengthValue;

                    // 获取地面标高值(m)，用于绘制支撑直线
                    if (!double.TryParse(mileVelCalculationBook.GroundElevation, out double groundElevation))
                    {
                        // Ground elevation and foundation depth arrive as text and are parsed
                        // here, while pile top elevation and pile length already arrive as doubles
                        // from the dialog.
                        editor.WriteMessage("地面标高值无效，请检查输入！");
                        return;
                    }

                    // 获取基坑深度值，并验证有效性
                    if (!double.TryParse(mileVelCalculationBook.FoundationDepth, out double foundationDepth))
                    {
                        // TryParse failure means the text is empty or not a number. The handler
                        // stops without drawing.
                        editor.WriteMessage("基坑深度值无效，请检查输入！");
                        return;
                    }
                    // 验证基坑深度不能为负数
                    if (foundationDepth < 0)
                    {
                        // A depth of exactly 0 is accepted. It turns off the three arguments
                        // computed as foundationDepth > 0 in the elevation call below.
                        editor.WriteMessage("基坑深度值不能为负数，请检查输入！");
                        return;
                    }
                    // Values closer than 0.0001 count as equal. For example, a ground elevation of
                    // 3.00005 and a pile top of 3.0 differ by 0.00005, which gives the warning.
                    // This is only a warning, and drawing continues.
                    if (Math.Abs(groundElevation - pileTopElevation) < 0.0001) // 使用0.0001精度比较
                    {
                        editor.WriteMessage($"警告：地面标高({groundElevation}m)与桩顶标高({pileTopElevation}m)相同，直线将绘制在桩顶标高位置！");
                    }

                    // 桩长验证
                    if (pileLength <= 0)
                    {
                        // Pile length is checked last, but still before the insert prompt, so
                        // every validation failure returns without asking the user for a point.
                        editor.WriteMessage("桩长值无效，请检查输入！");
                        return;
                    }

                    // 获取LSZ截面文本
                    string lszSectionText = mileVelCalculationBook.BlockCenterText;

                    // 选择插入位置
                    Point3d insertPoint = CADMainView.CadUnits.GetInsertPoint(editor, "请点击要插入块的位置");

                    // 创建或获取LSZSecPile块定义,渲染块内部，但不插入图纸
                    CADMainView.CadUnits.CreateLSZSecPileBlock(
                  
                        doc,
                        editor,
                        db,
                        blockName,
                        insertPoint,  // 使用插入点作为基点
                        lszSectionText,  // LSZ截面文本
                        pileTopElevation,  // 桩顶标高
                        pileLength,  // 桩长
                        pileDiameter,  // 桩径
 
                        mileVelCalculationBook.SelectedPileType
                    );

                    // 直线绘制长度设置为5000（单位：毫米）
                    double drawingLineLength = 5000; // 单位：毫米

                    // 调用DrawElevationLinesAndSymbols函数，绘制标高
                    if (!CADMainView.CadUnits.DrawElevationLinesAndSymbols(
                        db,
                        insertPoint,
                        pileTopElevation,
                        groundElevation,
                        foundationDepth,
                        pileDiameter,
                        pileLength,
                        drawingLineLength, // 直线长度参数
                        $"GroundSymbol_{blockName}",
                        $"PitBottomSymbol_{blockName}",
                        "0",
                        true,
                        true,
                        foundationDepth > 0,
                        foundationDepth > 0,
                        true,
                        foundationDepth > 0,
                        false,
                        true,
                        true,
                        true
                        )) {
                        // A false result from DrawElevationLinesAndSymbols is only reported.
                        // Support beams and slopes are still drawn afterwards.
                        editor.WriteMessage("绘制标高直线和符号失败！");
                    }

                    // 事后绘制支撑
                    try
                    {
                        // Support drawing has its own try, so an exception here is reported and
                        // slope drawing still runs.
                        int selectedProfileId = mileVelCalculationBook.SelectedProfileId;
                        if (selectedProfileId == -1)
                        {
                            // A profile id of -1 means no profile is selected. Only the support
                            // step is skipped, and the slope step still runs.
                            editor.WriteMessage("\n错误: 未选择剖面！");
                        }
                        else
                        {
                            CADMainView.CadUnits.CreateSupportBeam(doc, db, editor, insertPoint, selectedProfileId, groundElevation, pileTopElevation, databaseManager);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // The exception message goes to the command line and the exception is not
                        // rethrown.
                        editor.WriteMessage($"绘制支撑时发生错误: {ex.Message}");
                    }

                    // 最后绘制放坡
                    try
                    {
                        // A null or empty slope list skips slope drawing with no message.
                        var slopeInfoList = mileVelCalculationBook.SlopeInfoList;
                        if (slopeInfoList != null && slopeInfoList.Count > 0)
                        {
                            // 放坡起点：水平方向（X轴）= 插入点X轴 - 桩径/2（向左）；垂直方向（Y轴）= 插入点.Y轴 + 高度差（地面标高 - 桩顶标高）
                            double baseX = insertPoint.X - pileDiameter/2.0; // 毫米，X坐标（向左）
                            // Insert-point coordinates are in drawing millimetres while elevations
                            // are in metres, hence the factor 1000 on the elevation difference.
                            double elevationDiff = groundElevation - pileTopElevation; // 米，高度差
                            double baseY = insertPoint.Y + elevationDiff * 1000.0; // 米转换为毫米，Y坐标
                            // Example: insert point (10000, 20000), pile diameter 800, ground
                            // elevation 5.0 and pile top 3.5 give baseX = 10000 - 400 = 9600 and
                            // baseY = 20000 + 1.5 × 1000 = 21500.
                            Point3d baseStartPoint = new Point3d(baseX, baseY, 0);

                            // 转换SlopeInfo为SlopeData
                            List<CADMainView.CadUnits.SlopeData> slopeDataList = new List<CADMainView.CadUnits.SlopeData>();
                            // Each SlopeInfo becomes one SlopeData in the same order, with its
                            // three sizes scaled from metres to millimetres; for example, a 2.5 m
                            // slope height becomes 2500. The count reported after drawing is
                            // therefore the count of entries in the dialog list.
                            foreach (var slope in slopeInfoList)
                            {
                                slopeDataList.Add(new CADMainView.CadUnits.SlopeData
                                {
                                    SlopeHeight = slope.SlopeHeight * 1000.0,    // 米转换为毫米
                                    SlopeWidth = slope.SlopeWidth * 1000.0,      // 米转换为毫米
                                    PlatformWidth = slope.PlatformWidth * 1000.0  // 米转换为毫米
                                });
                            }

                            // 调用DrawSlope函数绘制放坡
                            // startPointAdjustValue值传入插入点X轴+桩径/2，用于调整起始点的X坐标
                            double adjustValue = insertPoint.X + pileDiameter / 2.0;
                            // adjustValue mirrors baseX on the other face of the pile. With the
                            // example above it is 10000 + 400 = 10400.
                            CADMainView.CadUnits.DrawSlope(db, slopeDataList, baseStartPoint, true, 800.0, 3, adjustValue);
                            // The message comes after DrawSlope returns, so it is shown only when
                            // that call did not throw.
                            editor.WriteMessage($"\n放坡绘制完成，共{slopeDataList.Count}级放坡");

                        }
                    }
                    catch (System.Exception ex)
                    {
                        // Slope errors are reported but not rethrown, so the outer catch never
                        // sees them.
                        editor.WriteMessage($"绘制放坡时发生错误: {ex.Message}");
                    }

                   
                }
                catch (System.Exception ex)
                {
                    // This catch takes exceptions from the block creation, the elevation call and
                    // the prompt. They are reported on the command line and not rethrown.
                    editor.WriteMessage($"绘制过程中发生错误: {ex.Message}");
                }
                finally
                {
                    // The finally runs on normal completion, on each early return and after the
                    // catch, so the lock is never left held.
                    docLock?.Dispose();
                }
            }
        }
 
        /// <summary>
        /// 绘制理正计算书支护桩截面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void QuabetixSectionDrawButton_Click(object sender, RoutedEventArgs e)
        {
            // Same flow as the LSZ handler, with the steel pile diameter, height and length taken
            // from this dialog.
            var quabetixInfo = new sub_DrawQuabeTixInfo.DrawQuabetixInfo(databaseManager, currentProjectId);
            // 设置块名字前缀为"QuabetixS"
            quabetixInfo.SetBlockNamePrefix("QuabetixS");
            // The default name is rebuilt after the prefix is set, so that it carries the "QuabetixS"
            // prefix.
            quabetixInfo.SetDefaultBlockName(); // 重新设置默认块名字
            // A result other than true leaves the drawing untouched.
            bool? result = quabetixInfo.ShowDialog();

            if (result == true)
            {
                // 使用CAD的单位（适用于AutoCAD 2008及以上版本）
                Database db = CADMainView.CadUnits.CurDB();
                Editor editor = CADMainView.CadUnits.CurEditor();

                // 获取当前 AutoCAD 文档
                Document doc = Application.DocumentManager.MdiActiveDocument;
                // The drawing window gets focus before the insert-point prompt below.
                SetFocus(doc.Window.Handle);

                
                // 锁定文档，防止编辑器被暂时禁用
                DocumentLock docLock = null;
                // Lock handling is the same as in the LSZ handler: the lock is assigned inside the
                // try and released in the finally.
                try
                {
                    docLock = Application.DocumentManager.MdiActiveDocument.LockDocument();

                    // 验证块名称是否存在且不重复
                    string blockName = quabetixInfo.BlockName;
                    // The name is checked before the values, so a clash is reported first.
                    if (CADMainView.CadUnits.IsBlockNameExists(editor, db, blockName))
                    {
                        editor.WriteMessage("块名称重复，请修改块名！ " + blockName);
                        return;
                    }


                    // 验证钢板桩直径（在钢板桩直径框输入）
                    double pileDiameter = quabetixInfo.SteelPileDiameterValue;
                    // The diameter is read again below as steelPileDiameter for the block. This
                    // first read is the one passed to the elevation lines.
                    if (pileDiameter <= 0)
                    {
                        editor.WriteMessage("钢板桩直径值无效，请检查输入！ ");
                        return;
                    }

                    // 获取桩顶标高
                    double pileTopElevation = quabetixInfo.PileTopElevation;

                    // 获取桩长值
                    double pileLength = quabetixInfo.PileLengthValue;

                    // 获取地面标高值(m)，用于绘制支撑直线
                    if (!double.TryParse(quabetixInfo.GroundElevation, out double groundElevation))
                    {
                        // Only the ground elevation and foundation depth are text here. The pile
                        // top and length come in as doubles.
                        editor.WriteMessage("地面标高值无效，请检查输入！");
                        return;
                    }

                    // 获取基坑深度值，并验证有效性
                    if (!double.TryParse(quabetixInfo.FoundationDepth, out double foundationDepth))
                    {
                        // An empty or non-numeric depth stops the handler before any prompt.
                        editor.WriteMessage("基坑深度值无效，请检查输入！");
                        return;
                    }
                    // 验证基坑深度不能为负数
                    if (foundationDepth < 0)
                    {
                        // A depth of 0 passes this check and disables the three arguments computed
                        // as foundationDepth > 0 below.
                        editor.WriteMessage("基坑深度值不能为负数，请检查输入！");
                        return;
                    }
                    // Values within 0.0001 count as equal and only trigger the warning. Drawing
                    // goes on.
                    if (Math.Abs(groundElevation - pileTopElevation) < 0.0001) // 使用0.0001精度比较
                    {
                        editor.WriteMessage($"警告：地面标高({groundElevation}m)与桩顶标高({pileTopElevation}m)相同，直线将绘制在桩顶标高位置！");
                    }

                    // 桩长验证
                    if (pileLength <= 0)
                    {
                        // Pile length is validated after the ground and depth checks, but still
                        // before the insert prompt.
                        editor.WriteMessage("桩长值无效，请检查输入！");
                        return;
                    }

                    // 获取PCZSecPile截面文本
                    string szSectionText = quabetixInfo.BlockCenterText;

                    // 选择插入位置
                    Point3d insertPoint = CADMainView.CadUnits.GetInsertPoint(editor, "请点击要插入块的位置");

                    // -------------------使用 CreatePCPSecPileBlock 方法单独提取块数据并创建块定义 ----------------
                   
                    double steelPileDiameter = quabetixInfo.SteelPileDiameterValue;
                    // The steel pile height and length are read from the dialog and passed to
                    // CreatePCPSecPileBlock together with the diameter. The height also sets the
                    // slope start below.
                    double steelPileHeight = quabetixInfo.SteelPileHeightValue;
                    // Together with the diameter and height, this length completes the steel pile
                    // dimensions sent to the block helper.
                    double steelPileLength = quabetixInfo.SteelPileLengthValue;
                  

                    // 创建或获取PCPSecPile块定义,渲染块内部，但不插入图纸
                    CADMainView.CadUnits.CreatePCPSecPileBlock(

                        doc,
                        editor,
                        db,
                        blockName,
                        insertPoint,  // 使用插入点作为基点
                        szSectionText,  // 截面文本
                        pileTopElevation,  // 桩顶标高
                        pileLength,  // 桩长
                        steelPileDiameter,  // 钢板桩直径
                        steelPileHeight,  // 钢板桩高度H
                        steelPileLength,  // 钢板桩长度L


                        quabetixInfo.SelectedPileType
                    );
                   
                    // 直线绘制长度设置为5000（单位：毫米）
                    double drawingLineLength = 5000; // 单位：毫米

                    // 调用DrawElevationLinesAndSymbols函数，绘制标高
                    if (!CADMainView.CadUnits.DrawElevationLinesAndSymbols(
                        db,
                        insertPoint,
                        pileTopElevation,
                        groundElevation,
                        foundationDepth,
                        pileDiameter,
                        pileLength,
                        drawingLineLength, // 直线长度参数
                        $"GroundSymbol_{blockName}",
                        $"PitBottomSymbol_{blockName}",
                        "0",
                        true,
                        true,
                        foundationDepth > 0,
                        foundationDepth > 0,
                        true,
                        foundationDepth > 0,
                        false,
                        true,
                        true,
                        true
                        ))
                    {
                        // An elevation failure is only reported. Supports and slopes are still
                        // attempted.
                        editor.WriteMessage("绘制标高直线和符号失败！");
                    }

                    // 放坡起点的水平偏移 = 负的钢板桩高度（向左）
                    double yHeight = -quabetixInfo.SteelPileHeightValue;
                    // yHeight is the negated steel pile height and is added to insertPoint.X, so
                    // the slope starts one pile height to the left. xWidth is half the diameter
                    // and moves adjustValue to the right.
                    double xWidth = steelPileDiameter / 2.0;


                    // 事后绘制支撑
                    try
                    {
                        // Support drawing sits in its own try so that its failure does not stop
                        // the slope step.
                        int selectedProfileId = quabetixInfo.SelectedProfileId;
                        if (selectedProfileId == -1)
                        {
                            // With no profile selected (-1), only the support beam is skipped.
                            editor.WriteMessage("\n错误: 未选择剖面！");
                        }
                        else
                        {
                            // The same support call as in the LSZ handler, using the ground and
                            // pile top elevations parsed above.
                            CADMainView.CadUnits.CreateSupportBeam(doc, db, editor, insertPoint, selectedProfileId, groundElevation, pileTopElevation, databaseManager);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // The error is reported and not rethrown.
                        editor.WriteMessage($"绘制支撑时发生错误: {ex.Message}");
                    }

                    // 最后绘制放坡
                    try
                    {
                        var slopeInfoList = quabetixInfo.SlopeInfoList;
                        // A null or empty slope list means no slope is drawn.
                        if (slopeInfoList != null && slopeInfoList.Count > 0)
                        {
                            // 放坡起点：水平方向（X轴）= 插入点X轴 - 钢板桩高度；垂直方向（Y轴）= 插入点.Y轴 + 高度差（地面标高 - 桩顶标高）
                            double baseX = insertPoint.X + yHeight; // 毫米，X坐标
                            double elevationDiff = groundElevation - pileTopElevation; // 米，高度差
                            // The elevation difference in metres is scaled to millimetres before
                            // it is added to the insert-point Y.
                            double baseY = insertPoint.Y + elevationDiff * 1000.0; // 米转换为毫米，Y坐标
                            // Example: insert point (10000, 20000), steel pile height 400, ground
                            // 5.0 and pile top 3.5 give baseX = 9600 and baseY = 21500. With a
                            // diameter of 600, adjustValue below is 10300.
                            Point3d baseStartPoint = new Point3d(baseX, baseY, 0);

                            // 转换SlopeInfo为SlopeData
                            List<CADMainView.CadUnits.SlopeData> slopeDataList = new List<CADMainView.CadUnits.SlopeData>();
                            // The sizes are converted from metres to millimetres one entry at a
                            // time, keeping the dialog order.
                            foreach (var slope in slopeInfoList)
                            {
                                slopeDataList.Add(new CADMainView.CadUnits.SlopeData
                                {
                                    SlopeHeight = slope.SlopeHeight * 1000.0,    // 米转换为毫米
                                    SlopeWidth = slope.SlopeWidth * 1000.0,      // 米转换为毫米
                                    PlatformWidth = slope.PlatformWidth * 1000.0  // 米转换为毫米
                                });
                            }

                            // 调用DrawSlope函数绘制放坡（适用于钢板桩等的事后绘制）
                            // 传入adjustValue：插入点X轴 + 钢板桩直径一半，用于调整起始点的X坐标
                            double adjustValue = insertPoint.X + xWidth;
                            // The constant arguments 800.0 and 3 are the same in every handler
                            // that calls DrawSlope.
                            CADMainView.CadUnits.DrawSlope(db, slopeDataList, baseStartPoint, true, 800.0, 3, adjustValue);
                            editor.WriteMessage($"\n放坡绘制完成，共{slopeDataList.Count}级放坡");

                        }
                    }
                    catch (System.Exception ex)
                    {
                        // A slope error is shown on the command line and not rethrown.
                        editor.WriteMessage($"绘制放坡时发生错误: {ex.Message}");
                    }
                }
                catch (System.Exception ex)
                {
                    // Exceptions from validation, the prompt, block creation or the elevation call
                    // end up here and are not rethrown.
                    editor.WriteMessage($"绘制过程中发生错误: {ex.Message}");
                }
                finally
                {
                    // This releases the lock on every path out of the try.
                    docLock?.Dispose();
                }
            }
        }
  
        /// <summary>
        /// 绘制理正计算书HUWSec截面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RENNETIXSectionDrawButton_Click(object sender, RoutedEventArgs e)
        {
            // Same flow again, but the pile top elevation and pile length are text here, and the
            // section size comes from an H-steel specification string.
            var rennetixInfo = new sub_DrawRennetixInfo.DrawRennetixInfo(databaseManager, currentProjectId);
            // 设置块名字前缀为"RennetixS"
            rennetixInfo.SetBlockNamePrefix("RennetixS");
            // The default name is rebuilt after the prefix is set, so that it carries the "RennetixS"
            // prefix.
            rennetixInfo.SetDefaultBlockName(); // 重新设置默认块名字
            // Drawing continues only on a true result.
            bool? result = rennetixInfo.ShowDialog();

            if (result == true)
            {
                // 使用CAD的单位（适用于AutoCAD 2008及以上版本）
                Database db = CADMainView.CadUnits.CurDB();
                Editor editor = CADMainView.CadUnits.CurEditor();

                // 获取当前 AutoCAD 文档
                Document doc = Application.DocumentManager.MdiActiveDocument;
                // The drawing window gets focus before the insert-point prompt.
                SetFocus(doc.Window.Handle);
                
                // 锁定文档，防止编辑器被暂时禁用
                DocumentLock docLock = null;
                try
                {
                    // The lock is taken inside the try so that the finally can release it on every
                    // exit.
                    docLock = Application.DocumentManager.MdiActiveDocument.LockDocument();

                    // 验证块名称是否存在且不重复
                    string blockName = rennetixInfo.BlockName;
                    // A clashing block name ends the handler before any parsing.
                    if (CADMainView.CadUnits.IsBlockNameExists(editor, db, blockName))
                    {
                        editor.WriteMessage("块名称重复，请修改块名！ " + blockName);
                        return;
                    }

                    // 获取桩顶标高
                    if (!double.TryParse(rennetixInfo.PileTopElevation, out double pileTopElevation))
                    {
                        // Unlike the other dialogs, this one supplies the pile top elevation as
                        // text, so it is parsed and can fail here.
                        editor.WriteMessage("桩顶标高值无效，请检查输入！");
                        return;
                    }

                    // 获取桩长值
                    if (!double.TryParse(rennetixInfo.PileLength, out double pileLength))
                    {
                        // The pile length is parsed first, and the separate check below then
                        // requires it to be above 0.
                        editor.WriteMessage("桩长值无效，请检查输入！ ");
                        return;
                    }
                    // A parsed length of 0 or less is rejected with its own message.
                    if (pileLength <= 0)
                    {
                        editor.WriteMessage("桩长值必须大于0，请检查输入！ ");
                        return;
                    }

                    // 获取H型钢规格（HTypeText框里的文本）
                    string invUBendSpec = rennetixInfo.HTypeText;
                    // An empty or null specification stops the handler, since steelCode and
                    // steelHeight are derived from it.
                    if (string.IsNullOrEmpty(invUBendSpec))
                    {
                        editor.WriteMessage("未选择H型钢类型！ ");
                        return;
                    }
                    string steelCode = invUBendSpec;
                    // Only these two exact specifications are shortened to "700" and "500". Any
                    // other text is passed on unchanged as steelCode, and the comparison is exact
                    // and case-sensitive.
                    switch (invUBendSpec)
                    {
                        case "700*300*13*24":
                            steelCode = "700"; // HW700*300*13*24对应的值是700
                            break;
                        case "500*300*13*18":
                            steelCode = "500"; // HW500*300*13*18对应的值是500
                            break;
                        default:
                            steelCode = invUBendSpec; // 其他值保持原样
                            break;
                    }
                

                // 获取地面标高值(m)，用于绘制支撑直线
                if (!double.TryParse(rennetixInfo.GroundElevation, out double groundElevation))
                    {
                        // The ground elevation is parsed after the H-steel checks and before the
                        // depth.
                        editor.WriteMessage("地面标高值无效，请检查输入！");
                        return;
                    }

                    // 获取基坑深度值，并验证有效性
                    if (!double.TryParse(rennetixInfo.FoundationDepth, out double foundationDepth))
                    {
                        // An unparsable depth ends the handler before the insert prompt.
                        editor.WriteMessage("基坑深度值无效，请检查输入！");
                        return;
                    }
                    // 验证基坑深度不能为负数
                    if (foundationDepth < 0)
                    {
                        // A depth of 0 is allowed and switches off the depth-dependent elevation
                        // options.
                        editor.WriteMessage("基坑深度值不能为负数，请检查输入！");
                        return;
                    }
                    // A difference under 0.0001 only gives a warning. Drawing continues.
                    if (Math.Abs(groundElevation - pileTopElevation) < 0.0001) // 使用0.0001精度比较
                    {
                        editor.WriteMessage($"警告：地面标高({groundElevation}m)与桩顶标高({pileTopElevation}m)相同，直线将绘制在桩顶标高位置！");
                    }


                    // 选择插入位置
                    Point3d insertPoint = CADMainView.CadUnits.GetInsertPoint(editor, "请点击要插入块的位置");

                    // ------------------- 使用 CreatRENNETIXSecPileBlock 方法单独提取块数据并创建块定义 ----------------
                    double steelHeight = 700; // 默认高度
                    // steelHeight starts at 700 and changes only for code "500". For example,
                    // "500*300*13*18" gives steelCode "500" and steelHeight 500, while any
                    // unmapped specification keeps 700.
                    if (steelCode == "700")
                    {
                        steelHeight = 700; // 钢板高度与型号700对应为700
                    }
                    else if (steelCode == "500")
                    {
                        steelHeight = 500; // 钢板高度与型号500对应为500
                    }

                    // 调试日志：记录传递给CreatRENNETIXSecPileBlock的参数
                    CADMainView.CadUnits.WriteLog($"=== 调用CreatRENNETIXSecPileBlock ===");
                    // These log lines are written before CreatRENNETIXSecPileBlock runs, so the
                    // arguments are recorded even if that call throws.
                    CADMainView.CadUnits.WriteLog($"blockName: {blockName}, steelType: {steelCode}, pileLength: {pileLength}");
                    CADMainView.CadUnits.WriteLog($"pileTopElevation: {pileTopElevation}");
                    CADMainView.CadUnits.WriteLog($"UType1Text: '{rennetixInfo.UType1Text}', UType2Text: '{rennetixInfo.UType2Text}'");
                    // UType1Text, UType2Text and UTypePileLengthValue are logged here exactly as
                    // they are then passed to the block helper.
                    CADMainView.CadUnits.WriteLog($"UTypePileLengthValue: {rennetixInfo.UTypePileLengthValue}");

                    // 创建或获取块定义
                    CADMainView.CadUnits.CreatRENNETIXSecPileBlock(
                        doc ,             // doc
                        db,             // db
                        editor,         // editor
                        blockName,      // blockName
                        steelCode,      // steelType
                        pileLength,     // PileLength
                        pileTopElevation,             // pileTopElevation
                        insertPoint,       // insertPoint
                        rennetixInfo.UType1Text,             // underTiltingUType1 - 底腱倒U型梁1
                        rennetixInfo.UType2Text,              // underTiltingUType2 - 底腱倒U型梁2
                        rennetixInfo.UTypePileLengthValue // UType_Pile_LengthValue
                    );


                    // 直线绘制长度设置为5000（单位：毫米）
                    double drawingLineLength = 5000; // 单位：毫米

                    // 调用DrawElevationLinesAndSymbols函数，绘制标高
                    if (!CADMainView.CadUnits.DrawElevationLinesAndSymbols(
                        db,
                        insertPoint,
                        pileTopElevation,
                        groundElevation,
                        foundationDepth,
                        steelHeight,
                        pileLength,
                        drawingLineLength, // 直线长度参数
                        $"GroundSymbol_{blockName}",
                        $"PitBottomSymbol_{blockName}",
                        "0",
                        true,
                        true,
                        foundationDepth > 0,
                        foundationDepth > 0,
                        true,
                        foundationDepth > 0,
                        false,
                        true,
                        true,
                        true
                        )) {
                        // This handler passes steelHeight to the elevation call where the others
                        // pass a pile diameter. A false result is only reported.
                        editor.WriteMessage("绘制标高直线和符号失败！");
                    }

                    // 事后绘制支撑
                    try
                    {
                        // Support drawing has its own try and does not stop the slope step when it
                        // fails.
                        int selectedProfileId = rennetixInfo.SelectedProfileId;
                        if (selectedProfileId == -1)
                        {
                            // No profile selected (-1) skips only the supports.
                            editor.WriteMessage("\n错误: 未选择剖面！");
                        }
                        else
                        {
                            // The support call takes the same elevations as the other handlers.
                            CADMainView.CadUnits.CreateSupportBeam(doc, db, editor, insertPoint, selectedProfileId, groundElevation, pileTopElevation, databaseManager);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // The error is reported and not rethrown.
                        editor.WriteMessage($"绘制支撑时发生错误: {ex.Message}");
                    }

                    // 最后绘制放坡
                    try
                    {
                        // A null or empty slope list skips slope drawing.
                        var slopeInfoList = rennetixInfo.SlopeInfoList;
                        if (slopeInfoList != null && slopeInfoList.Count > 0)
                        {
                            // 放坡起点：水平方向（X轴）= 插入点X轴 - 钢板桩高度/2；垂直方向（Y轴）= 插入点.Y轴 + 高度差（地面标高 - 桩顶标高）
                            double baseX = insertPoint.X - steelHeight / 2.0; // 毫米，X坐标
                            double elevationDiff = groundElevation - pileTopElevation; // 米，高度差
                            // The metre difference is scaled by 1000 to match the millimetre
                            // insert coordinates.
                            double baseY = insertPoint.Y + elevationDiff * 1000.0; // 米转换为毫米，Y坐标
                            // Example: insert point (10000, 20000), steelHeight 700, ground 5.0
                            // and pile top 3.5 give baseX = 9650 and baseY = 21500. adjustValue
                            // below is 10350.
                            Point3d baseStartPoint = new Point3d(baseX, baseY, 0);

                            // 转换SlopeInfo为SlopeData
                            List<CADMainView.CadUnits.SlopeData> slopeDataList = new List<CADMainView.CadUnits.SlopeData>();
                            // Each entry is converted from metres to millimetres, keeping the
                            // dialog order.
                            foreach (var slope in slopeInfoList)
                            {
                                slopeDataList.Add(new CADMainView.CadUnits.SlopeData
                                {
                                    SlopeHeight = slope.SlopeHeight * 1000.0,    // 米转换为毫米
                                    SlopeWidth = slope.SlopeWidth * 1000.0,      // 米转换为毫米
                                    PlatformWidth = slope.PlatformWidth * 1000.0  // 米转换为毫米
                                });
                            }

                            // 调用DrawSlope函数绘制放坡（适用于钢板桩等的事后绘制）
                            // startPointAdjustValue值传入插入点X轴+steelHeight/2，用于调整起始点的X坐标
                            double adjustValue = insertPoint.X + steelHeight / 2.0;
                            // The slope is drawn on both sides of the section, at half the steel
                            // height to the left and to the right.
                            CADMainView.CadUnits.DrawSlope(db, slopeDataList, baseStartPoint, true, 800.0, 3, adjustValue);
                            editor.WriteMessage($"\n放坡绘制完成，共{slopeDataList.Count}级放坡");
                            
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // Slope errors stay local and are only reported.
                        editor.WriteMessage($"绘制放坡时发生错误: {ex.Message}");
                    }
                }
                catch (System.Exception ex)
                {
                    // Any other exception in the drawing steps is reported on the command line.
                    editor.WriteMessage($"绘制过程中发生错误: {ex.Message}");
                }
                finally
                {
                    // The lock is released on every path out of the try.
                    docLock?.Dispose();
                }
            }
        }

        /// <summary>
        /// 添加理正按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddMileVelButton_Click(object sender, RoutedEventArgs e)
        {
            // A currentProjectId of -1 means no project is open. Both conditions are checked
            // before a dialog that needs the database is created.
            if (databaseManager == null || currentProjectId == -1)
            {
                MessageBox.Show("请先创建或打开一个工程！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // 创建并显示添加理正信息窗口
            var addMileVelDialog = new sub_GetMileVelInfo.AddMileVelInformation(databaseManager, currentProjectId);
            // The dialog result is not used. Whether to reload is decided only by IsProfileSaved,
            // which is read after the dialog has closed.
            addMileVelDialog.ShowDialog();

            // 检查是否保存了剖面，如果是则刷新理正组件列表
            try
            {
                // The component list is reloaded only when the dialog reports a saved profile.
                // Otherwise the list is left as it was.
                if (addMileVelDialog.IsProfileSaved)
                {
                    
                    // 从数据库重新加载理正组件数据
                    LoadMilevelComponentsFromDatabase();
                }
            }
            catch (Exception ex)
            {
                // Only reload failures are caught here. The dialog itself runs outside this try.
                MessageBox.Show($"刷新理正组件信息失败：{ex.Message}", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


        /// <summary>
        /// 删除理正按钮点击事件（删除选中的理正组件）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeleteMileVelButton_Click(object sender, RoutedEventArgs e)
        {
            // The same open-project guard as in the add handler.
            if (databaseManager == null || currentProjectId == -1)
            {
                MessageBox.Show("请先创建或打开一个工程！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // 获取选中的项
            var selectedItems = MileVelListView.SelectedItems.Cast<MilevelComponentInfo>().ToList();
            // ToList copies the selection first, so removing items from milevelComponentList below
            // does not change the collection being iterated. An empty selection ends the handler
            // before the confirmation box.
            if (selectedItems.Count == 0)
            {
                MessageBox.Show("请先选择要删除的项！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // 确认删除
            if (MessageBox.Show($"确定要删除选中的 {selectedItems.Count} 个理正组件吗？\n\n此操作无法恢复。", "确认删除", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                // The order is: database delete, in-memory removal, renumbering, stored order,
                // modified time. If the database delete throws, the shown list is left unchanged.
                try
                {
                    // 先从数据库删除
                    var componentIdsToDelete = selectedItems.Select(c => c.ComponentId).ToList();
                    // All selected ids go to the database in one call, before anything is removed
                    // from the list.
                    databaseManager.DeleteMilevelComponents(componentIdsToDelete);

                    // 从集合中移除
                    foreach (var item in selectedItems)
                    {
                        // Items are removed by reference, from the copy taken above.
                        milevelComponentList.Remove(item);
                    }

                    // 重新设置序号
                    ReindexMilevelComponents();

                    // 更新数据库中的显示顺序
                    var idList = milevelComponentList.Select(c => c.ComponentId).ToList();
                    // The ids are taken from the list after renumbering, so the stored order
                    // matches the order now shown.
                    databaseManager.UpdateMilevelComponentIndices(currentProjectId, idList);

                    // 更新项目修改时间
                    databaseManager.UpdateProjectModifiedTime(currentProjectId);

                    // The count comes from the copied selection, so it equals the number of items
                    // removed.
                    MessageBox.Show($"成功删除 {selectedItems.Count} 个理正组件！", "成功", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (Exception ex)
                {
                    // An exception after the database delete leaves the earlier steps applied.
                    // Only the message is shown.
                    MessageBox.Show($"删除理正组件失败：\n{ex.Message}", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// 合并理正文本按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MergeTextButton_Click(object sender, RoutedEventArgs e)
        {

            // Here the project guard sits inside the try, so errors in the guard and in building
            // the window both end up in the same message box.
            try
                {
                    if (databaseManager == null || currentProjectId == -1)
                    {
                        MessageBox.Show("请先创建或打开一个工程！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    // The window receives the same database manager and project id. It is shown
                    // modally and its result is not used.
                    var daltaToMainWindow = new DaltaTo.MainWindow(databaseManager, currentProjectId); 
                    daltaToMainWindow.ShowDialog();
                
            }
            catch (Exception ex)
            {
                // Errors from creating or showing the window are shown in a message box instead of
                // on the command line.
                MessageBox.Show($"打开文档合并工具时发生错误：\n{ex.Message}", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
            }

    }
        #region 线围檩和圈梁绘制

        /// <summary>
        /// Follows the same dialog, lock, validation and prompt flow as the pile handlers, with
        /// width and height both required to be greater than 0.
        /// </summary>
        private void QLWLSectionDrawButton_Click(object sender, RoutedEventArgs e)
        {
            // 使用DrawQLWLInfo窗口获取输入参数（宽度和高度）
            var qlwlInfo = new sub_DrawQlWlInfo.DrawQLWLInfo(databaseManager, currentProjectId);
            // 设置块名字前缀为"QLWL"
            qlwlInfo.SetBlockNamePrefix("QLWL");
            // The default name is rebuilt after the prefix is set, so it starts with "QLWL".
            qlwlInfo.SetDefaultBlockName(); // 重新设置默认块名字
            // Drawing continues only on a true result.
            bool? result = qlwlInfo.ShowDialog();

            if (result == true)
            {
                // 使用CAD的单位（适用于AutoCAD 2008及以上版本）
                Database db = CADMainView.CadUnits.CurDB();
                Editor editor = CADMainView.CadUnits.CurEditor();

                // 获取当前 AutoCAD 文档
                Document doc = Application.DocumentManager.MdiActiveDocument;
                // The drawing window gets focus before the insert prompt.
                SetFocus(doc.Window.Handle);

                // 锁定文档，防止编辑器被暂时禁用
                DocumentLock docLock = null;
                try
                {
                    // The lock is taken inside the try and released in the finally.
                    docLock = Application.DocumentManager.MdiActiveDocument.LockDocument();

                    // 验证块名称是否存在且不重复
                    string blockName = qlwlInfo.BlockName;
                    // A clashing name ends the handler before the size checks.
                    if (CADMainView.CadUnits.IsBlockNameExists(editor, db, blockName))
                    {
                        editor.WriteMessage("块名称重复，请修改块名！ " + blockName);
                        return;
                    }

                    // 验证宽度值
                    double width = qlwlInfo.Width;
                    // A width of 0 or less ends the handler before any prompt.
                    if (width <= 0)
                    {
                        editor.WriteMessage("宽度值无效或必须大于0，请检查输入！");
                        return;
                    }

                    // 验证高度值
                    double height = qlwlInfo.Height;
                    // The height is checked after the width, with the same rule.
                    if (height <= 0)
                    {
                        editor.WriteMessage("高度值无效或必须大于0，请检查输入！");
                        return;
                    }

                    // 选择插入位置
                    Point3d insertPoint = CADMainView.CadUnits.GetInsertPoint(editor, "请点击要插入块的位置");

                    // 添加调试日志，记录传递给CreateQLWLBeam的参数
                    CADMainView.CadUnits.WriteLog($"=== 调用CreateQLWLBeam ===");
                    // The width, height, grade and point are logged before CreateQLWLBeam runs, so
                    // they are recorded even if the call throws.
                    CADMainView.CadUnits.WriteLog($"blockName: {blockName}, width: {width}, height: {height}");
                    // ConcreteGrade is only logged. It is not among the arguments passed to
                    // CreateQLWLBeam below.
                    CADMainView.CadUnits.WriteLog($"concreteGrade: {qlwlInfo.ConcreteGrade}");
                    CADMainView.CadUnits.WriteLog($"insertPoint: ({insertPoint.X}, {insertPoint.Y}, {insertPoint.Z})");

                    // The beam takes the picked point, the two validated sizes and the block name.
                    CADMainView.CadUnits.CreateQLWLBeam(doc, db, editor, insertPoint, width, height, blockName);

                    // The success message appears only when CreateQLWLBeam returns without
                    // throwing.
                    editor.WriteMessage($"圈梁围檩绘制成功！块名: {blockName}");
                }
                catch (System.Exception ex)
                {
                    // Errors are reported on the command line and not rethrown.
                    editor.WriteMessage($"绘制过程中发生错误: {ex.Message}");
                }
                finally
                {
                    // The lock is released on every exit from the try.
                    docLock?.Dispose();
                }
            }
        }

        #endregion


        #region 绘制井
        /// <summary>
        /// 绘制深井
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WellsPlaneDrawButton_Click(object sender, RoutedEventArgs e)
        {
            // The outer try reports any failure, from building the dialog onward, in a message
            // box.
            try
            {
                // 自动绘制深井位置
                var wellsInfo = new sub_DrawWellsInfo.DrawWellsInfo();
                // This dialog is built without the database manager or project id.
                bool? result = wellsInfo.ShowDialog();
                if (result == true)
                {

                    // 使用CAD的单位（适用于AutoCAD 2008及以上版本）
                    Database db = CADMainView.CadUnits.CurDB();
                    Editor editor = CADMainView.CadUnits.CurEditor();

                    // 获取当前 AutoCAD 文档
                    Document doc = Application.DocumentManager.MdiActiveDocument;
                    // The drawing window gets focus before AutoPlaceWells runs.
                    SetFocus(doc.Window.Handle);

                    // 锁定文档，防止编辑器被暂时禁用
                    DocumentLock docLock = Application.DocumentManager.MdiActiveDocument.LockDocument();
                    // try/finally with no catch: the lock is released first, and the exception
                    // then reaches the outer catch.
                    try
                    {
                    var areaPerBlockSquareMeters = wellsInfo.AreaPerBlockSquareMeters;
                    // Only a Pattern of exactly "S" maps to "方形". Any other value, null included,
                    // maps to "交错", and this mapped text is what AutoPlaceWells receives.
                    var patternName = wellsInfo.Pattern == "S" ? "方形" : "交错";
                    var textLabel = wellsInfo.TextLabel;
                    var colorCode = wellsInfo.ColorCode;
                    var lineTypeScale = wellsInfo.LineTypeScale;

                    // All five dialog values are read before this call and passed through
                    // unchanged, apart from the pattern.
                    CADMainView.CadUnits.AutoPlaceWells(doc, db, editor,
                 areaPerBlockSquareMeters,
                 patternName,
                 textLabel,
                 colorCode,
                 lineTypeScale);
                    }
                    finally
                    {
                        // 释放对文档的锁定
                        docLock.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including from inside AutoPlaceWells, ends here after the lock has
                // been released.
                MessageBox.Show($"自动绘制深井时发生错误: {ex.Message}", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion

        /// <summary>
        /// ProfileListView右键菜单打开事件（UserControl1界面的ProfileListView）
        /// </summary>
        private void ProfileListView_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // PlacementTarget需要显式设置为ListView控件
            try
            {
                // The as-cast gives null when the sender is not a ListView, and the check below
                // then skips the menu.
                var listView = sender as ListView;
                // The menu opens only when the list has a selected item, so the menu actions have
                // an item to act on.
                if (listView != null && listView.SelectedItem != null)
                {
                    // The menu is placed relative to the list view that raised the event.
                    ProfileContextMenu.PlacementTarget = listView;
                    ProfileContextMenu.IsOpen = true;
                    // Marking the routed event as handled stops it from bubbling on to parent
                    // handlers.
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                // An error while opening the menu is shown in a message box and not rethrown.
                MessageBox.Show("显示右键菜单时发生错误: " + ex.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

    }
}
