/*
 * Button handlers for a WPF control that draw retaining-pile plan and section blocks in the active
 * AutoCAD drawing. Each handler opens a modal parameter dialog, built from the shared
 * databaseManager and currentProjectId and given a block-name prefix. Only when the dialog returns
 * true does it get the drawing, editor and document, lock the document, check the dialog values,
 * ask for an insertion point and call a block-creation helper. Section handlers also draw ground
 * and pit-bottom elevation lines, support beams found by profile id, and slope steps. The lock is
 * held until drawing ends: plan handlers dispose it on each exit, section handlers in a finally
 * block.
 */
using System;
using System.Windows.Controls;
using static MyTool.CADMainView.CadUnits;
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Colors;
using Spire.Doc.Fields;
using System.Windows.Documents;
using MyTool.CADMainView;
using System.Windows;
using static MyTool.UserControl1;
using System.Xml.Linq;
using System.Linq;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.Runtime;

using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.ApplicationServices;

using System.Windows.Media.Media3D;
using System.Windows.Automation;
using Autodesk.AutoCAD.DatabaseServices.Filters;
using Autodesk.AutoCAD.ApplicationServices.Core;



using System.Data.SQLite;
using Spire.Doc.Documents;
using System.ComponentModel;
using Autodesk.AutoCAD.Windows;
using Field = Spire.Doc.Fields.Field;
using Autodesk.AutoCAD.Windows.Data;

namespace MyTool
{
    /// <summary>
    /// UserControl1.xaml 的交互逻辑
    /// </summary>
    /// 
    public partial class UserControl1 : System.Windows.Controls.UserControl
    {

        /// <summary>
        /// 钻孔灌注桩平面绘制命令处理程序，调用项目类型设置对话框，绘制钻孔灌注桩平面
        /// </summary>
        private void JbzPlaneDrawButton_Click(object sender, RoutedEventArgs e)

        {
            // 创建DrawJbzInfo窗口实例，传递数据库管理器
            var drawJbzInfoWindow = new MyTool.sub_DrawJbzInfo.DrawJbzInfo(databaseManager, currentProjectId);
            // Plan and section drawing use the same dialog class; the prefix ("JbzP" here, "JbzS"
            // in the section handler) is what tells the two apart. It is set ahead of
            // SetDefaultBlockName, which every handler here calls right after it.
            drawJbzInfoWindow.SetBlockNamePrefix("JbzP"); // 默认表示平面绘图
            drawJbzInfoWindow.SetDefaultBlockName(); // 设置默认块名
            // 以模态方式显示窗口 ShowDialog()会阻塞当前线程，直到用户关闭该窗口。
            //这意味着在调用此 show 方法之前的所有内容都是在用户定义位置之前发生的
            if (drawJbzInfoWindow.ShowDialog() == true) //这里平面绘制和剖面绘制共用一个界面，只是传入的块名前缀不同，所以这里仍然应该取名为 DrawJbzInfo
            {
                // The drawing, editor and document are fetched only after the dialog returns true,
                // so cancelling the dialog leaves the drawing untouched.
                Database db = CurDB();
                Editor ed = CurEditor();
                Document doc = AcadApp.DocumentManager.MdiActiveDocument;
                // Focus moves to the drawing window before any editor prompt. Without this, the
                // insertion-point prompt later on would be issued while the dialog's window was
                // last active.
                SetFocus(doc.Window.Handle);

                // 锁定文档避免命令冲突
                DocumentLock docLock = AcadApp.DocumentManager.MdiActiveDocument.LockDocument();
                // 处理块名输入 只用更新块名
                string BLOCKNAME = drawJbzInfoWindow.BlockName; // 使用kr插入的块名。该控件已经在窗口类DrawJbzInfo中定义，直接获取即可
                // Every early return below disposes the lock itself; only the drawing call at the
                // end releases it in a finally block.
                if (IsBlockNameExists(ed, db, BLOCKNAME)) // 检查块名是否已存在
                {
                    // A block name that already exists stops the command before any geometry is
                    // created, so the user can rename it and run the command again.
                    ed.WriteMessage(@"块名称重复，请修改块名！ " + BLOCKNAME);
                    docLock.Dispose();
                    return;
                }

                // 桩径输入
                double pileDiameter = drawJbzInfoWindow.PileDiameter;
                // Zero is rejected as well as negative values. The diameter is checked here, but
                // this handler does not pass it to CreateJBZPileBlock.
                if (pileDiameter <= 0)
                {
                    ed.WriteMessage(@"桩径值无效，请检查输入！ ");
                    docLock.Dispose();
                    return;
                }

                // 从drawJbzInfoWindow.PileTopElevation获取值
                double pileTopElevation = drawJbzInfoWindow.PileTopElevation;

                // Pile length and spacing follow the same rule as the diameter: any value of zero
                // or less ends the command and releases the lock.
                var pileLength = drawJbzInfoWindow.PileLengthValue;
                if (pileLength <= 0)

                {
                    ed.WriteMessage(@"桩长值无效，请检查输入！ ");
                    docLock.Dispose();
                    return;
                }

                var pileSpacing = drawJbzInfoWindow.PileSpacingValue;
                if (pileSpacing <= 0)
                {
                    ed.WriteMessage(@"桩间距值无效，请检查输入！ ");
                    docLock.Dispose();
                    return;
                }

                // The centre text is not checked, so null or empty text is passed to the block
                // helper as it is.
                var blockCenterText = drawJbzInfoWindow.BlockCenterText;//块中心文字

                // A null or empty option means no drawing type was chosen in the dialog.
                var pileType = drawJbzInfoWindow.SelectedOption;
                if (string.IsNullOrEmpty(pileType))
                {
                    ed.WriteMessage("未选择绘制类型！ ");
                    docLock.Dispose();
                    return;
                }

                // 取点块插入点
                Point3d insertPoint = GetInsertPoint(ed, "请点击要插入块的位置");
                // A depth of zero is accepted and only negative values are rejected. This check
                // runs after the point pick, so the user clicks a location before an invalid depth
                // is reported.
                double weakHardeningDepth = drawJbzInfoWindow.WeakHardeningDepth;
                if (weakHardeningDepth < 0)
                {
                    ed.WriteMessage(@"弱加固深度值无效，请检查输入！ ");
                    docLock.Dispose();
                    return;
                }
                // The finally block releases the lock after the drawing call. There is no catch,
                // so an exception from CreateJBZPileBlock leaves the handler after the lock is
                // disposed.
                try
                {
                    // 使用CreateJBZPileBlock方法
                    CreateJBZPileBlock(doc, db, ed, insertPoint, BLOCKNAME, blockCenterText, pileType, pileTopElevation, pileLength, pileSpacing, weakHardeningDepth); // 调用更新后的CreateJBZPileBlock方法
                }
                finally
                {
                    // 解除文档锁定
                    docLock.Dispose();
                }
            }
        }



        /// <summary>
        /// 型钢桩平面绘制命令处理程序，调用项目类型设置对话框，绘制型钢桩平面
        /// </summary>
        private void HxgPlaneDrawButton_Click(object sender, RoutedEventArgs e)
        {
            // 创建DrawHxgInfo窗口实例，传递数据库管理器
            var drawHxgInfoWindow = new MyTool.sub_DrawHxgInfo.DrawHxgInfo(databaseManager, currentProjectId);
            // The "HxgP" prefix marks the plan variant; the section handler gives the same dialog
            // class "HxgS".
            drawHxgInfoWindow.SetBlockNamePrefix("HxgP"); // 默认表示平面绘图
            drawHxgInfoWindow.SetDefaultBlockName(); // 设置默认块名
            
            // 以模态方式显示窗口，ShowDialog()会阻塞当前线程，直到用户关闭该窗口。这意味着在调用此show方法之前的所有内容都是在用户定义位置之前发生的
            if (drawHxgInfoWindow.ShowDialog() == true) //这里平面绘制和剖面绘制共用一个界面，只是传入的块名前缀不同
            {
                // As in the other plan handlers, the drawing objects are resolved only after the
                // user confirms the dialog.
                Database db = CurDB();
                Editor ed = CurEditor();
                Document doc = AcadApp.DocumentManager.MdiActiveDocument;
                SetFocus(doc.Window.Handle);

                // 锁定文档避免命令冲突
                DocumentLock docLock = AcadApp.DocumentManager.MdiActiveDocument.LockDocument();
                // 处理块名输入 只用更新块名
                string BLOCKNAME = drawHxgInfoWindow.BlockName; // 从窗口获取块名
                if (IsBlockNameExists(ed, db, BLOCKNAME)) // 检查块名是否已存在
                {
                    ed.WriteMessage(@"块名称重复，请修改块名！ " + BLOCKNAME);
                    docLock.Dispose();
                    return;
                }

                // 桩径输入
                double pileDiameter = drawHxgInfoWindow.PileDiameter;
                if (pileDiameter <= 0)
                {
                    ed.WriteMessage(@"桩径值无效，请检查输入！ ");
                    docLock.Dispose();
                    return;
                }

                // 从drawHxgInfoWindow.PileTopElevation获取值
                double pileTopElevation = drawHxgInfoWindow.PileTopElevation;

                var pileLength = drawHxgInfoWindow.PileLengthValue;
                if (pileLength <= 0)

                {
                    ed.WriteMessage(@"桩长值无效，请检查输入！ ");
                    docLock.Dispose();
                    return;
                }

                // 获取“行数”参数并验证（间距参数重用）
                // 灌注桩平面绘制时存在行数输入框
                var pileRowCount = 0.0;
                // The row count comes from a text field, parsed with double.TryParse. Text that
                // does not parse and values of zero or less both end the command with the same
                // message. The value then goes to CreateHxgPileBlock in the argument slot that the
                // Jbz plan handler uses for pile spacing.
                if (!double.TryParse(drawHxgInfoWindow.RowofPile, out pileRowCount))
                {
                    ed.WriteMessage(@"间距值无效，请检查输入！ ");
                    docLock.Dispose();
                    return;
                }
                if (pileRowCount <= 0)
                {
                    ed.WriteMessage(@"间距值无效，请检查输入！ ");
                    docLock.Dispose();
                    return;
                }

                // The centre text is taken as is. A missing H-section text (HTypeText) falls back
                // to "N/A" just before the point pick.
                var blockCenterText = drawHxgInfoWindow.BlockCenterText; // 块中心文字
                // 从 drawHxgInfoWindow 获取 SelectedOption 值
                var pileType = drawHxgInfoWindow.SelectedOption;
                if (string.IsNullOrEmpty(pileType))
                {
                    ed.WriteMessage("未选择型钢类型！ ");
                    docLock.Dispose();
                    return;
                }
                //获取h型钢长度
                var hType = drawHxgInfoWindow.HTypeText ?? "N/A";
                // 取点块插入点
                Point3d insertPoint = GetInsertPoint(ed, "请点击要插入块的位置");

                // 使用CreateHxgPileBlock方法，平面图与剖面图绘制的块不同，故调用不同函数
                CreateHxgPileBlock(doc, db, ed, insertPoint, BLOCKNAME, blockCenterText, pileType, pileTopElevation, pileLength, pileRowCount, hType);

                // 解除文档锁定
                docLock.Dispose();
            }
        }

        /// <summary>
        /// 钻孔灌注桩剖面绘制命令处理程序，调用项目类型设置对话框，绘制钻孔灌注桩剖面
        /// </summary>
        private void JbzSectionDrawButton_Click(object sender, RoutedEventArgs e)
        {
            // 创建DrawJbzInfo窗口实例，传递数据库管理器
            var drawJbzInfoWindow = new MyTool.sub_DrawJbzInfo.DrawJbzInfo(databaseManager, currentProjectId);
            // Same dialog as the Jbz plan handler; the "JbzS" prefix gives section-style default
            // block names.
            drawJbzInfoWindow.SetBlockNamePrefix("JbzS"); // 默认表示剖面绘图
            drawJbzInfoWindow.SetDefaultBlockName(); // 设置默认块名
            // 以模态方式显示窗口
            if (drawJbzInfoWindow.ShowDialog() == true)
            {
                // As in the plan handlers, the drawing objects are fetched only after the dialog
                // is confirmed.
                Database db = CurDB();
                Editor ed = CurEditor();
                Document doc = AcadApp.DocumentManager.MdiActiveDocument;
                SetFocus(doc.Window.Handle);

                // 锁定文档避免命令冲突
                DocumentLock docLock = null;
                // Lock acquisition is inside the try and docLock starts as null, so the finally
                // block's null-conditional dispose works even if LockDocument throws. Every return
                // below passes through that finally, so no branch disposes the lock itself.
                try
                {
                    docLock = AcadApp.DocumentManager.MdiActiveDocument.LockDocument();

                    // 块名验证
                    string BLOCKNAME = drawJbzInfoWindow.BlockName;
                    if (IsBlockNameExists(ed, db, BLOCKNAME))
                    {
                        ed.WriteMessage(@"块名称重复，请修改块名！ " + BLOCKNAME);
                        return;
                    }

                    // 桩径验证
                    double pileDiameter = drawJbzInfoWindow.PileDiameter;
                    if (pileDiameter <= 0)
                    {
                        ed.WriteMessage(@"桩径值无效，请检查输入！ ");
                        return;
                    }

                    // 桩顶标高
                    double pileTopElevation = drawJbzInfoWindow.PileTopElevation;

                    // 桩长验证
                    double pileLength = drawJbzInfoWindow.PileLengthValue;
                    if (pileLength <= 0)
                    {
                        ed.WriteMessage(@"桩长值无效，请检查输入！ ");
                        return;
                    }

                    // 地面标高
                    double groundElevation = 0.0;
                    // Ground elevation is read as text. Input that does not parse stops the
                    // command; any numeric value, negative included, is accepted.
                    if (!double.TryParse(drawJbzInfoWindow.GroundElevationLevel, out groundElevation))
                    {
                        ed.WriteMessage("地面标高值无效，请检查输入！");
                        return;
                    }

                    // 基坑深度
                    double foundationDepth = drawJbzInfoWindow.FoundationDepth;
                    // A depth of zero is allowed. It turns off the pit-bottom lines and symbol,
                    // because those flags below are foundationDepth > 0.
                    if (foundationDepth < 0)
                    {
                        ed.WriteMessage("基坑深度值不能为负数，请检查输入！");
                        return;
                    }

                    // 检查标高差值，防止绘制失败
                    if (Math.Abs(groundElevation - pileTopElevation) < 0.0001)
                    {
                        // Equal elevations (within 0.0001 m) only produce a warning, and drawing
                        // goes on with the lines placed at pile-top level.
                        ed.WriteMessage($@"警告：地面标高({groundElevation}m)与桩顶标高({pileTopElevation}m)相同，直线将绘制在桩顶标高位置！");
                    }

                    // 块中心文字
                    string blockCenterText = drawJbzInfoWindow.BlockCenterText;

                    // 取点块插入点
                    Point3d insertPoint = GetInsertPoint(ed, "请点击要插入块的位置");

                    // 创建剖面块
                    CreateJBZSecPileBlock(ed, db, BLOCKNAME, insertPoint, blockCenterText,
                        pileTopElevation, pileLength, pileDiameter);

                    // 绘制地面和坑底标高直线及符号
                    if (!DrawElevationLinesAndSymbols(
                        db,
                        insertPoint,
                        pileTopElevation,
                        groundElevation,
                        foundationDepth,
                        pileDiameter,
                        pileLength,
                        5000.0, // 地面符号位置：桩右侧5000
                        $"GroundSymbol_{BLOCKNAME}",
                        $"PitBottomSymbol_{BLOCKNAME}",
                        "0",
                        true, // 绘制左侧直线
                        true, // 绘制右侧直线
                        foundationDepth > 0, // 绘制左侧基坑直线
                        foundationDepth > 0, // 绘制右侧基坑直线
                        true, // 绘制右侧地面符号
                        foundationDepth > 0, // 绘制右侧坑底符号
                        false,
                        true,
                        true,
                        true))
                    {
                        // A false result from DrawElevationLinesAndSymbols is only reported.
                        // Support beams and slopes are still attempted after it.
                        ed.WriteMessage("绘制标高直线和符号失败！");
                    }

                    // 绘制支撑梁
                    try
                    {
                        // 从窗口获取支撑类型ID
                        int profileTypeId = drawJbzInfoWindow.SelectedProfileId;

                        // 检查是否有选择支撑类型
                        if (profileTypeId == -1) // 请选择支撑
                        {
                            // This return leaves through the outer finally, which releases the
                            // lock. It also skips the slope drawing below, so with no profile
                            // selected no slope is drawn even if slope rows were entered.
                            ed.WriteMessage($"\n错误: 未选择剖面！");
                            return;
                        }
                        else
                        {
                            // The helper gets both elevations and databaseManager, through which
                            // the selected profile id is resolved into beam data.
                            CreateSupportBeam(doc, db, ed, insertPoint, profileTypeId, groundElevation, pileTopElevation, databaseManager);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // Support errors are caught here rather than by the outer catch, so a
                        // failed beam does not stop the slope from being drawn.
                        ed.WriteMessage($"绘制支撑时发生错误: {ex.Message}");
                    }

                    // 绘制放坡
                    try
                    {
                        // A null or empty slope list skips this step without a message.
                        List<MyTool.sub_DrawJbzInfo.SlopeInfo> slopeInfoList = drawJbzInfoWindow.SlopeInfoList;
                        if (slopeInfoList != null && slopeInfoList.Count > 0)
                        {
                            // 计算放坡起点位置
                            double leftPileX = insertPoint.X - pileDiameter / 2.0;
                            // The slope starts at the left pile edge, raised by the
                            // ground-to-pile-top difference scaled by 1000. Example: ground 5.0,
                            // pile top 3.5 and insertion Y 0 give 1.5 × 1000 = 1500, so the start
                            // point is (insertX − D/2, 1500).
                            double leftPileTopY = groundElevation - pileTopElevation;
                            double surfaceStartY = insertPoint.Y + leftPileTopY * 1000.0;
                            Point3d startPoint = new Point3d(leftPileX, surfaceStartY, 0);

                            // 转换数据格式：sub_DrawJbzInfo.SlopeInfo -> CadUnits.SlopeData
                            List<CadUnits.SlopeData> cadSlopeList = new List<CadUnits.SlopeData>();
                            // Each slope height, slope width and platform width is multiplied by
                            // 1000, the same factor used for the elevation offset above, so the
                            // slope matches the pile geometry.
                            foreach (var slope in slopeInfoList)
                            {
                                cadSlopeList.Add(new CadUnits.SlopeData
                                {
                                    SlopeHeight = slope.SlopeHeight * 1000.0,
                                    SlopeWidth = slope.SlopeWidth * 1000.0,
                                    PlatformWidth = slope.PlatformWidth * 1000.0
                                });
                            }

                            // 调用绘制放坡方法
                            CadUnits.DrawSlope(
                                db,
                                cadSlopeList,
                                startPoint,
                                true,
                                800.0,
                                3,
                                insertPoint.X + pileDiameter / 2.0
                            );

                            // The count reported is the number of converted rows, one per dialog
                            // row.
                            ed.WriteMessage($"\n放坡绘制完成，共{cadSlopeList.Count}级放坡");
                        }
                    }
                    catch (System.Exception ex)
                    {
                        ed.WriteMessage($"绘制放坡时发生错误: {ex.Message}");
                    }
                }
                catch (System.Exception ex)
                {
                    // This catch reports any exception from the checks, block creation or
                    // elevation drawing that is not caught by the inner handlers. The lock is
                    // still released in finally.
                    ed.WriteMessage($"绘制过程中发生错误: {ex.Message}");
                }
                finally
                {
                    docLock?.Dispose();
                }
            }
        }

        /// <summary>
        ///型钢桩剖面绘制命令处理程序，调用项目类型设置对话框，绘制型钢桩剖面
        /// </summary>
        private void HxgSectionDrawButton_Click(object sender, RoutedEventArgs e)
        {
            // 创建DrawHxgInfo窗口实例，传递数据库管理器
            var drawHxgInfoWindow = new MyTool.sub_DrawHxgInfo.DrawHxgInfo(databaseManager, currentProjectId);
            // "HxgS" is the section prefix for the shared Hxg dialog; the plan handler passes
            // "HxgP".
            drawHxgInfoWindow.SetBlockNamePrefix("HxgS"); // 默认表示剖面绘图
            drawHxgInfoWindow.SetDefaultBlockName(); // 设置默认块名
            // 以模态方式显示窗口 ShowDialog()会阻塞当前线程，直到用户关闭该窗口。
            //这意味着在调用此 show 方法之前的所有内容都是在用户定义位置之前发生的
            if (drawHxgInfoWindow.ShowDialog() == true) //这里平面绘制和剖面绘制共用一个界面，只是传入的块名前缀不同
            {
                // As in the other handlers, the drawing objects are obtained only after the dialog
                // is confirmed.
                Database db = CurDB();
                Editor ed = CurEditor();
                Document doc = AcadApp.DocumentManager.MdiActiveDocument;
                SetFocus(doc.Window.Handle);

                // 锁定文档避免命令冲突
                DocumentLock docLock = null;
                try
                {
                    // Locking inside the try means a failed LockDocument leaves docLock null, and
                    // the finally block's ?. handles that case.
                    docLock = AcadApp.DocumentManager.MdiActiveDocument.LockDocument();
                    // 处理块名输入（与平面绘制一致）
                    string BLOCKNAME = drawHxgInfoWindow.BlockName; // 使用drawHxgInfoWindow的块名
                    if (IsBlockNameExists(ed, db, BLOCKNAME)) // 检查块名是否已存在
                    {
                        ed.WriteMessage($@"块名称重复，请修改块名！ " + BLOCKNAME);
                        return;
                    }

                    // 桩径输入（与平面绘制一致）
                    double pileDiameter = drawHxgInfoWindow.PileDiameter;
                    if (pileDiameter <= 0)
                    {
                        ed.WriteMessage(@"桩径值无效，请检查输入！ ");
                        return;
                    }

                    // Pile-top elevation is not range-checked. It is compared with the ground
                    // elevation further down.
                    double pileTopElevation = drawHxgInfoWindow.PileTopElevation;

                    var pileLength = drawHxgInfoWindow.PileLengthValue;
                    if (pileLength <= 0)
                    {
                        ed.WriteMessage(@"桩长值无效，请检查输入！ ");
                        return;
                    }

                    // The steel type string goes to CreateHxgSecPileBlock and also decides the
                    // diameter used for the elevation lines and slope below.
                    string pileType = drawHxgInfoWindow.SelectedOption;//获取型钢类型
                    if (string.IsNullOrEmpty(pileType))
                    {
                        ed.WriteMessage($"未选择型钢类型！ " );
                        return;
                    }

                    // Ground elevation is parsed from text. Only input that does not parse is
                    // rejected.
                    double groundElevation = 0.0;

                    //地面标高
                    if (!double.TryParse(drawHxgInfoWindow.GroundElevationLevel, out groundElevation))
                    {
                        ed.WriteMessage("地面标高值无效，请检查输入！");
                        return;
                    }

                    //基坑深度
                    double foundationDepth = drawHxgInfoWindow.FoundationDepth;
                    // Negative depth is rejected. Zero turns off the pit lines and pit symbol
                    // below.
                    if (foundationDepth < 0)
                    {
                        ed.WriteMessage("基坑深度值不能为负数，请检查输入！");
                        return;
                    }

                    // 检查标高差值，防止绘制失败
                    if (Math.Abs(groundElevation - pileTopElevation) < 0.0001)
                    {
                        // Matching elevations produce a warning only; drawing continues.
                        ed.WriteMessage($@"警告：地面标高({groundElevation}m)与桩顶标高({pileTopElevation}m)相同，直线将绘制在桩顶标高位置！");
                    }

                        // 取点块插入点
                        Point3d insertPoint = GetInsertPoint(ed, "请点击要插入块的位置");

                    // The section block is created with the type string, before the diameter
                    // override below, so the override affects only the elevation lines and the
                    // slope.
                    CreateHxgSecPileBlock(doc, db, ed, BLOCKNAME, pileType, pileLength, pileTopElevation, insertPoint);

                    // 根据型钢ID确定桩径
                    double newPileDiameter = pileDiameter; // 默认使用输入值
                    // Types "700" and "500" replace the typed diameter with 700.0 or 500.0; any
                    // other type keeps the dialog value. Example: type "700" with a typed 600
                    // draws the lines and slope using 700, so the slope starts 350 left of the
                    // insertion point.
                    if (pileType == "700")//700型钢
                    {
                        newPileDiameter = 700.0;
                    }
                    else if (pileType == "500")//500型 
                    {
                        newPileDiameter = 500.0;
                    }

                    // 绘制地面和坑底标高直线及符号
                    if (!DrawElevationLinesAndSymbols(
                        db,
                        insertPoint,
                        pileTopElevation,
                        groundElevation,
                        foundationDepth,
                        newPileDiameter,
                        pileLength,
                        5000.0, // 地面符号位置：桩右侧5000
                        $"GroundSymbol_{BLOCKNAME}",
                        $"PitBottomSymbol_{BLOCKNAME}",
                        "0",
                        true, // 绘制左侧直线
                        true, // 绘制右侧直线
                        foundationDepth > 0, // 绘制左侧基坑直线
                        foundationDepth > 0, // 绘制右侧基坑直线
                        true, // 绘制右侧地面符号
                        foundationDepth > 0, // 绘制右侧坑底符号
                        false,
                        true,
                        true,
                        true))
                    {
                        // As in the Jbz section handler, a false result from
                        // DrawElevationLinesAndSymbols is reported without ending the command.
                        ed.WriteMessage("绘制标高直线和符号失败！");
                    }

                    // 绘制支撑梁
                    try
                    {
                        // 从窗口获取支撑类型ID
                        int profileTypeId = drawHxgInfoWindow.SelectedProfileId;

                        // 检查是否有选择支撑类型
                        if (profileTypeId == -1) // 请选择支撑
                        {
                            // Returning here passes through the finally block that releases the
                            // lock, and it skips slope drawing.
                            ed.WriteMessage($"\n错误: 未选择剖面！");
                            return;
                        }
                        else
                        {
                            // The profile id is resolved through databaseManager inside
                            // CadUnits.CreateSupportBeam, together with both elevations.
                            CadUnits.CreateSupportBeam(doc, db, ed, insertPoint, profileTypeId, groundElevation, pileTopElevation, databaseManager);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // Catching here keeps a support failure from preventing the slope step.
                        ed.WriteMessage($"绘制支撑时发生错误: {ex.Message}");
                    }

                    // 绘制放坡
                    try
                    {
                        // Same slope step as the Jbz section handler, but it uses the Hxg dialog's
                        // SlopeInfo type and the overridden diameter.
                        List<MyTool.sub_DrawHxgInfo.SlopeInfo> slopeInfoList = drawHxgInfoWindow.SlopeInfoList;
                        if (slopeInfoList != null && slopeInfoList.Count > 0)
                        {
                            // 计算放坡起点位置
                            double leftPileX = insertPoint.X - newPileDiameter / 2.0;
                            double leftPileTopY = groundElevation - pileTopElevation;
                            double surfaceStartY = insertPoint.Y + leftPileTopY * 1000.0;
                            // The start point is the left edge (insertX − newD/2), raised by
                            // (ground − pile top) × 1000.
                            Point3d startPoint = new Point3d(leftPileX, surfaceStartY, 0);

                            // 转换数据格式
                            List<CadUnits.SlopeData> cadSlopeList = new List<CadUnits.SlopeData>();
                            foreach (var slope in slopeInfoList)
                            {
                                // Dialog slope values are scaled by 1000 to drawing units,
                                // matching the factor applied to elevations.
                                cadSlopeList.Add(new CadUnits.SlopeData
                                {
                                    SlopeHeight = slope.SlopeHeight * 1000.0,
                                    SlopeWidth = slope.SlopeWidth * 1000.0,
                                    PlatformWidth = slope.PlatformWidth * 1000.0
                                });
                            }

                            // 调用绘制放坡方法
                            CadUnits.DrawSlope(
                                db,
                                cadSlopeList,
                                startPoint,
                                true,
                                800.0,
                                3,
                                insertPoint.X + newPileDiameter / 2.0
                            );

                            // Reports how many slope steps were passed to DrawSlope.
                            ed.WriteMessage($"\n放坡绘制完成，共{cadSlopeList.Count}级放坡");
                        }
                    }
                    catch (System.Exception ex)
                    {
                        ed.WriteMessage($"绘制放坡时发生错误: {ex.Message}");
                    }
                }
                catch (System.Exception ex)
                {
                    // This catch reports errors that the inner handlers do not catch. The finally
                    // block still releases the lock.
                    ed.WriteMessage($"绘制过程中发生错误: {ex.Message}");
                }
                finally
                {
                    docLock?.Dispose();
                }

            }

        }

        /// <summary>
        /// 钢板桩平面绘制命令处理程序，调用项目类型设置对话框，绘制钢板桩平面
        /// </summary>
        private void LszPlaneDrawButton_Click(object sender, RoutedEventArgs e)
        {
            // 创建DrawLszInfo窗口实例，传递数据库管理器
            var drawLszInfoWindow = new MyTool.sub_DrawLszInfo.DrawLszInfo(databaseManager, currentProjectId);
            // "LszP" is the plan prefix for the sheet-pile dialog.
            drawLszInfoWindow.SetBlockNamePrefix("LszP"); // 默认表示平面绘图
            drawLszInfoWindow.SetDefaultBlockName(); // 设置默认块名
            // 以模态方式显示窗口 ShowDialog()会阻塞当前线程，直到用户关闭该窗口。
            //这意味着在调用此 show 方法之前的所有内容都是在用户定义位置之前发生的
            if (drawLszInfoWindow.ShowDialog() == true) //这里平面绘制和剖面绘制共用一个界面，只是传入的块名前缀不同
            {
                // As in the other handlers, nothing in the drawing is touched unless the dialog
                // returns true.
                Database db = CurDB();
                Editor ed = CurEditor();
                Document doc = AcadApp.DocumentManager.MdiActiveDocument;
                SetFocus(doc.Window.Handle);

                // 锁定文档以避免冲突
                DocumentLock docLock = AcadApp.DocumentManager.MdiActiveDocument.LockDocument();

                // 创建插入点之前必须先锁定文档，否则会出现报错无法创建！
                Point3d insertPoint = GetInsertPoint(ed, "请点击要插入块的位置");

                // 处理块名输入
                string BLOCKNAME = drawLszInfoWindow.BlockName; // 使用drawLszInfoWindow的块名
                // In this handler the duplicate-name check comes after the point pick, so the user
                // clicks a location before learning the name is taken.
                if (IsBlockNameExists(ed, db, BLOCKNAME))
                {
                    ed.WriteMessage(@"块名称重复，请修改块名！ " + BLOCKNAME);
                    docLock.Dispose();
                    return;
                }

                // 获取绘制LSZpile块所需的信息
                double pileTopElevation = drawLszInfoWindow.PileTopElevation;
                double pileLength = drawLszInfoWindow.PileLengthValue;
                double pileHeight = drawLszInfoWindow.PileHeightValue;

                // 从文本框获取桩间距
                double actualPileSpacing = 0.0;
                // When the text does not parse, spacing stays 0.0; the check at the spacing test
                // then rejects it with the spacing message.
                if (double.TryParse(drawLszInfoWindow.PileSpacing, out double rowValue))
                {
                    actualPileSpacing = rowValue;
                }
                // The group flag and pile type are read before validation; they matter only once
                // the single block has been created.
                bool drawGroup = drawLszInfoWindow.DrawPileGroup;
                string pileType = drawLszInfoWindow.SelectedPileType; // 获取选中的桩类型


                // 检查桩长和桩高的有效性
                if (pileLength <= 0)
                {
                    ed.WriteMessage(@"桩长值无效，请检查输入！ ");
                    docLock.Dispose();
                    return;
                }
                if (pileHeight <= 0)
                {
                    ed.WriteMessage(@"钢板桩截面高度值无效，请检查输入！ ");
                    docLock.Dispose();
                    return;
                }
                // Pile-top elevation is not checked; length, section height and spacing must each
                // be greater than zero.
                if (actualPileSpacing <= 0)
                {
                    ed.WriteMessage(@"桩间距值无效，请检查输入！ ");
                    docLock.Dispose();
                    return;
                }


                // 调用CreateLsPileBlock方法，平面图与剖面图绘制的块不同，故调用不同函数
                CreateLsPileBlock(doc, db, ed, insertPoint, BLOCKNAME, drawLszInfoWindow.BlockCenterText, pileType, pileTopElevation, pileLength, actualPileSpacing);

                // 绘制组合钢板桩：根据选中的类型绘制镜像块引用
                if (drawGroup)
                {
                    // Only the two exact type strings give a width. Any other type leaves diameter
                    // at 0, and no mirrored copy is drawn even when grouping is on.
                    double diameter = 0.0;
                    if (pileType == "400×170") diameter = 400.0;
                    else if (pileType == "600×210") diameter = 600.0;

                    if (diameter > 0)
                    {

                        // The mirrored copy sits one pile width to the left at the same Y.
                        // Example: "400×170" at (10000, 5000) gives (9600, 5000).
                        Point3d mirroredPoint = new Point3d(insertPoint.X - diameter, insertPoint.Y, insertPoint.Z);



                        // This transaction is separate from the one CreateLsPileBlock uses. It
                        // expects the definition named BLOCKNAME to exist already; any exception
                        // is reported in the catch and the transaction is aborted.
                        using (Transaction trans = db.TransactionManager.StartTransaction())
                        {
                            try
                            {
                                BlockTable bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                                BlockTableRecord originalBtr = trans.GetObject(bt[BLOCKNAME], OpenMode.ForRead) as BlockTableRecord;
                                ObjectId btrId = originalBtr.ObjectId;

                                // 创建镜像块引用

                                BlockReference mirroredRef = new BlockReference(mirroredPoint, btrId);
                                // The mirror axis is a horizontal line through the reference's own
                                // Y. Mirroring across it flips the block top to bottom and leaves
                                // its X in place, so the copy stays one width left of the
                                // original.
                                Point3d axisStart = new Point3d(-10000, mirroredRef.Position.Y, 0);
                                Point3d axisEnd = new Point3d(10000, mirroredRef.Position.Y, 0);
                                Matrix3d mirrorMatrix = Matrix3d.Mirroring(new Line3d(axisStart, axisEnd));
                                mirroredRef.TransformBy(mirrorMatrix);
                                // The mirrored reference is always added to model space, whatever
                                // space is current.
                                BlockTableRecord currentSpace = trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                                currentSpace.AppendEntity(mirroredRef);
                                trans.AddNewlyCreatedDBObject(mirroredRef, true);

                                // 添加属性引用（复制原始块的属性定义）
                                foreach (ObjectId id in originalBtr)
                                {
                                    // Only attribute definitions in the block definition produce
                                    // attribute references; other entities in it are skipped.
                                    AttributeDefinition attDef = trans.GetObject(id, OpenMode.ForRead) as AttributeDefinition;
                                    if (attDef != null)
                                    {
                                        using (AttributeReference attRef = new AttributeReference())
                                        {
                                            // The mirrored reference's BlockTransform is read
                                            // after TransformBy, so each attribute is placed with
                                            // the flipped geometry rather than the unmirrored
                                            // position.
                                            attRef.SetAttributeFromBlock(attDef, mirroredRef.BlockTransform);
                                            mirroredRef.AttributeCollection.AppendAttribute(attRef);
                                            trans.AddNewlyCreatedDBObject(attRef, true);
                                        }
                                    }
                                }

                                // Commit makes the mirrored reference and its attributes
                                // permanent; without it the transaction's Dispose would roll them
                                // back.
                                trans.Commit();
                            }
                            catch (System.Exception ex)
                            {
                                // WriteMessage is given a composite format string here, so {0} is
                                // replaced by the exception message.
                                ed.WriteMessage("创建镜像块引用时发生错误: {0}", ex.Message);
                                trans.Abort();
                            }
                        }

                    }
                }

                // 解除文档锁定
                docLock.Dispose();

            }
        }


        /// <summary>
        /// PC桩平面绘制命令处理程序，调用项目类型设置对话框，绘制PC桩平面及其间的钢板桩
        /// </summary>
        private void QuabeTixPlaneDrawButton_Click(object sender, RoutedEventArgs e)
        {
            // 创建DrawQuabetixInfo窗口实例，传递数据库管理器
            var drawQuabetixInfoWindow = new MyTool.sub_DrawQuabeTixInfo.DrawQuabetixInfo(databaseManager, currentProjectId);
            // "QuabeTixP" names the PC pile plan block; the sheet piles drawn between PC piles use a
            // separate name from the dialog.
            drawQuabetixInfoWindow.SetBlockNamePrefix("QuabeTixP"); // 默认表示平面绘图
            // The dialog also supplies a second name, SteelPileBlockName, for the sheet piles
            // drawn between the PC piles; only the PC pile name gets this prefix.
            drawQuabetixInfoWindow.SetDefaultBlockName(); // 设置默认块名
            // 以模态方式显示窗口
            if (drawQuabetixInfoWindow.ShowDialog() == true)
            {
                // As in the other handlers, the drawing is reached only after the dialog is
                // confirmed.
                Database db = CurDB();
                Editor ed = CurEditor();
                Document doc = AcadApp.DocumentManager.MdiActiveDocument;
                SetFocus(doc.Window.Handle);

                // 锁定文档以避免冲突
                DocumentLock docLock = AcadApp.DocumentManager.MdiActiveDocument.LockDocument();

                // 取点块插入点
                Point3d insertPoint = GetInsertPoint(ed, "请点击要插入块的位置");

                // 处理块名输入
                string BLOCKNAME = drawQuabetixInfoWindow.BlockName;
                // The PC pile name is checked after the point pick; the sheet-pile name is checked
                // separately below.
                if (IsBlockNameExists(ed, db, BLOCKNAME))
                {
                    ed.WriteMessage(@"块名称重复，请修改块名！ " + BLOCKNAME);
                    docLock.Dispose();
                    return;
                }

                // 获取绘制PC桩块所需的信息
                double pileTopElevation = drawQuabetixInfoWindow.PileTopElevation;
                double pileLength = drawQuabetixInfoWindow.PileLengthValue;
                double steelPileDiameter = drawQuabetixInfoWindow.SteelPileDiameterValue;
                double pileLapLength = drawQuabetixInfoWindow.PileLapLengthValue;
                // Pile spacing and sheet-pile length are passed on without a range check. Only
                // length, steel diameter and lap length must be greater than zero.
                double pileSpacing = drawQuabetixInfoWindow.PileSpacingValue;
                double steelPileLength = drawQuabetixInfoWindow.SteelPileLengthValue;

                if (pileLength <= 0)
                {
                    ed.WriteMessage(@"桩长值无效，请检查输入！ ");
                    docLock.Dispose();
                    return;
                }
                if (steelPileDiameter <= 0)
                {
                    ed.WriteMessage(@"钢管直径值无效，请检查输入！ ");
                    docLock.Dispose();
                    return;
                }
                if (pileLapLength <= 0)
                {
                    ed.WriteMessage(@"钢管桩搭接长度值无效，请检查输入！ ");
                    docLock.Dispose();
                    return;
                }

                // 绘制PC桩块
                CreatePCPileBlock(doc, db, ed, insertPoint, BLOCKNAME, drawQuabetixInfoWindow.BlockCenterText, drawQuabetixInfoWindow.SelectedPileType, pileTopElevation, pileLength, pileSpacing, steelPileDiameter);

                // 绘制钢板桩
                int steelPileCount = drawQuabetixInfoWindow.SteelPileCountValue;
                // A count of zero or less draws only the PC pile block.
                if (steelPileCount > 0)
                {
                    // 根据钢板桩型号确定单根宽度
                    string steelPileType = drawQuabetixInfoWindow.SelectedPileType;
                    // Width defaults to 400. Exact type strings are tested first, then substrings,
                    // in that order, so a type such as "SP-600" gives 600, and a string containing
                    // both "600" and "400" also gives 600.
                    double steelPileWidth = 400.0;
                    if (steelPileType == "600×210")
                    {
                        steelPileWidth = 600.0;
                    }
                    else if (steelPileType == "400×170")
                    {
                        steelPileWidth = 400.0;
                    }
                    else if (steelPileType.Contains("600"))
                    {
                        steelPileWidth = 600.0;
                    }
                    else if (steelPileType.Contains("400"))
                    {
                        steelPileWidth = 400.0;
                    }

                    // 第一根钢板桩相对插入点的偏移
                    double firstOffset = 0.5 * steelPileDiameter + 0.5 * pileLapLength;

                    string steelBlockName = drawQuabetixInfoWindow.SteelPileBlockName;
                    // The PC pile block has already been created when these checks run, so either
                    // return leaves the PC pile in the drawing with no sheet piles.
                    if (string.IsNullOrWhiteSpace(steelBlockName))
                    {
                        ed.WriteMessage(@"钢板桩块名称为空，跳过绘制！ ");
                        docLock.Dispose();
                        return;
                    }
                    if (IsBlockNameExists(ed, db, steelBlockName))
                    {
                        ed.WriteMessage(@"钢板桩块名称重复，跳过绘制：" + steelBlockName + " ");
                        docLock.Dispose();
                        return;
                    }

                    // All sheet piles share steelBlockName and are laid out leftward from the
                    // insertion point, one width apart.
                    for (int i = 0; i < steelPileCount; i++)
                    {
                        try
                        {
                            // X = insertX − (0.5·D + 0.5·lap) − i·width. Example: D 600, lap 200,
                            // width 600 and insertX 10000 give 9600, 9000 and 8400 for i = 0, 1
                            // and 2.
                            Point3d steelPilePoint = new Point3d(insertPoint.X - firstOffset - i * steelPileWidth, insertPoint.Y, insertPoint.Z);
                            // Odd positions (i = 1, 3, …) are drawn mirrored, so neighbouring
                            // sheet piles face opposite ways.
                            bool mirrored = i % 2 == 1; // 奇数根镜像绘制
                            CreateLsPileBlock(doc, db, ed, steelPilePoint, steelBlockName, drawQuabetixInfoWindow.BlockCenterText, drawQuabetixInfoWindow.SelectedPileType, pileTopElevation, steelPileLength, pileSpacing, mirrored);
                        }
                        catch (System.Exception ex)
                        {
                            // A failure on one pile is reported and the loop continues with the
                            // next.
                            ed.WriteMessage($"绘制钢板桩块 {steelBlockName} 第{i + 1}根时发生错误: {ex.Message} ");
                        }
                    }
                    // The count in this message is the requested count, even when some piles
                    // failed above.
                    ed.WriteMessage($"钢板桩绘制完成，块名: {steelBlockName}，共绘制 {steelPileCount} 根。 ");
                }

                // 解除文档锁定
                docLock.Dispose();
            }
        }


        /// <summary>
        ///H型钢与U型钢组合桩平面绘制命令处理程序，调用项目类型设置对话框，绘制组合桩平面
        /// </summary>
        private void RennetixPlaneDrawButton_Click(object sender, RoutedEventArgs e)
        {
            // 创建DrawRennetixInfo窗口实例，传递数据库管理器
            var drawRennetixInfoWindow = new MyTool.sub_DrawRennetixInfo.DrawRennetixInfo(databaseManager, currentProjectId);
            // "RennetixP" names the H-section block; the two U-section blocks take their names from the
            // dialog separately.
            drawRennetixInfoWindow.SetBlockNamePrefix("RennetixP"); // 默认表示平面绘图
            // The H-section block takes this prefix; the two U-section blocks use the names
            // U1BlockName and U2BlockName from the dialog.
            drawRennetixInfoWindow.SetDefaultBlockName(); // 设置默认块名
            // 以模态方式显示窗口 ShowDialog()会阻塞当前线程，直到用户关闭该窗口。
            //这意味着在调用此 show 方法之前的所有内容都是在用户定义位置之前发生的
            if (drawRennetixInfoWindow.ShowDialog() == true)
            {
                // As elsewhere, the drawing objects are fetched only after the dialog is
                // confirmed.
                Database db = CurDB();
                Editor ed = CurEditor();
                Document doc = AcadApp.DocumentManager.MdiActiveDocument;
                SetFocus(doc.Window.Handle);
                // 锁定文档以避免冲突
                DocumentLock docLock = AcadApp.DocumentManager.MdiActiveDocument.LockDocument();

                // H型钢块名检查
                string BLOCKNAME = drawRennetixInfoWindow.BlockName; // 使用drawRennetixInfoWindow的块名
                // All three names are checked before anything is drawn. BLOCKNAME2 is checked even
                // though it is used only when the two U types differ.
                if (IsBlockNameExists(ed, db, BLOCKNAME))
                {
                    ed.WriteMessage(@"H型钢块名称重复，请修改块名！ " + BLOCKNAME);
                    docLock.Dispose();
                    return;
                }

                // U1块名检查
                string BLOCKNAME1 = drawRennetixInfoWindow.U1BlockName;
                if (IsBlockNameExists(ed, db, BLOCKNAME1))
                {
                    ed.WriteMessage(@"U1块名称重复，请修改块名！ " + BLOCKNAME1);
                    docLock.Dispose();
                    return;
                }

                // U2块名检查
                string BLOCKNAME2 = drawRennetixInfoWindow.U2BlockName;
                // Any one duplicate name stops the whole command and releases the lock.
                if (IsBlockNameExists(ed, db, BLOCKNAME2))
                {
                    ed.WriteMessage(@"U2块名称重复，请修改块名！ " + BLOCKNAME2);
                    docLock.Dispose();
                    return;
                }

                // The GroundElevation text is parsed here. Any numeric value is accepted, and this
                // value is what every block call below receives.
                var groudElevaton = 0.0;

                // 获取桩顶标高
                if (double.TryParse(drawRennetixInfoWindow.GroundElevation, out double groudElevatonvalue))
                {
                    groudElevaton = groudElevatonvalue;
                }
                else
                {
                    ed.WriteMessage(@"桩顶标高值无效，请检查输入！ ");
                    docLock.Dispose();
                    return;
                }


                // 获取桩长
                var pileLength = 0.0;
                // The length text must parse and must be greater than zero; both failures give the
                // same message.
                if (double.TryParse(drawRennetixInfoWindow.PileLength, out double pileLengthResult))
                {
                    pileLength = pileLengthResult;
                    if (pileLength <= 0)
                    {
                        ed.WriteMessage(@"桩长值无效，请检查输入！ ");
                        docLock.Dispose();
                        return;
                    }
                }
                else
                {
                    ed.WriteMessage(@"桩长值无效，请检查输入！ ");
                    docLock.Dispose();
                    return;
                }

                // 获取H型钢桩的平面间距参数
                var pileSpacing = drawRennetixInfoWindow.PileSpacingValue;

                // 获取U型钢桩的平面间距参数
                var uTypePileSpacing = drawRennetixInfoWindow.UTypePileLengthValue;

                // 块中心文字
                var blockCenterText = drawRennetixInfoWindow.BlockCenterText;

                // 获取选择的型钢类型
                string HTYPE = drawRennetixInfoWindow.HTypeText;
                // The U type texts are searched for substrings just below, so they must be
                // non-null by this point.
                string U1TYPE = drawRennetixInfoWindow.UType1Text;
                string U2TYPE = drawRennetixInfoWindow.UType2Text;



                // 检查UType1和UType2的宽度是否相同
                bool u1Is1268 = U1TYPE.Contains("1268");
                // Each U type is classed by whether its text contains "1268" (wide) or "865"
                // (narrow); a text containing neither matches neither flag.
                bool u1Is865 = U1TYPE.Contains("865");
                bool u2Is1268 = U2TYPE.Contains("1268");
                bool u2Is865 = U2TYPE.Contains("865");

                // 判断两侧U型钢是否可合并为一个块
                bool isWide = (u1Is1268 && u2Is1268);
                bool isNarrow = (u1Is865 && u2Is865);
                // genSeparateBlocks is true only when both sides are 1268 or both are 865. In that
                // case a single combined U block is drawn under BLOCKNAME1; otherwise two U blocks
                // and a shifted copy of the H block are drawn.
                bool genSeparateBlocks = isWide || isNarrow;

                // 取点块插入点
                // 创建插入点之前必须先锁定文档，否则会出现报错无法创建！
                Point3d insertPoint = GetInsertPoint(ed, "请点击要插入块的位置");

                //创建H型钢块
                CreateRENNETIXPileBlock(doc, db, ed, insertPoint, BLOCKNAME, blockCenterText, "700", groudElevaton, pileLength, pileSpacing, uTypePileSpacing, HTYPE, "", double.NaN);

                // 两侧U型钢宽度相同时，使用U1块名绘制一个组合U型钢块
                if (genSeparateBlocks)

                {
                    // Both sides share one width in this branch, so the U1 flag alone picks "1268"
                    // or "865".
                    string shortenedType1 = u1Is1268 ? "1268" : "865";

                    // The combined label joins both full type texts, for example "U1 text/U2
                    // text", so the single block still records both U types.
                    string shortenedTypeCombined = $"{U1TYPE}/{U2TYPE}";
                    CreateRENNETIXPileBlock(doc, db, ed, insertPoint, BLOCKNAME1, blockCenterText, shortenedType1, groudElevaton, pileLength, pileSpacing, uTypePileSpacing, "", shortenedTypeCombined, double.NaN);
                }
                else
                {
                    // 宽度不同时分别绘制两侧U型钢块
                    double insideLength = 1400.0;
                    // 1400 is used for any side whose type matches neither 1268 nor 865; 1268
                    // gives 1600 and 865 gives 1200.
                    double outsideLength = 1400.0;
                    double defaultlength = 1400.0;

                    if (u1Is1268)
                    {
                        insideLength = 1600.0;
                    }
                    else if (u1Is865)
                    {
                        insideLength = 1200.0;
                    }

                    if (u2Is1268)
                    {
                        outsideLength = 1600.0;
                    }
                    else if (u2Is865)
                    {
                        outsideLength = 1200.0;
                    }

                    // 提取类型代码
                    string shortenedType1 = u1Is1268 ? "1268" : u1Is865 ? "865" : "700";
                    // A side that matches neither width falls back to the type code "700".
                    string shortenedType2 = u2Is1268 ? "1268" : u2Is865 ? "865" : "700";

                    // 创建U1块（使用第一个UType参数表示内侧钢型，间距为内侧长度）
                    CreateRENNETIXPileBlock(doc, db, ed, insertPoint, BLOCKNAME1, blockCenterText, shortenedType1, groudElevaton, pileLength, insideLength, uTypePileSpacing, "", U1TYPE, double.NaN);

                    // 平移插入点，复制H型钢块
                    Point3d insertPoint2 = new Point3d(insertPoint.X - insideLength, insertPoint.Y, insertPoint.Z);
                    // The H block is copied one inside length to the left, with the 1400 default
                    // spacing. Example: U1 1268 and insertX 10000 put the copy at X 8400.
                    CopyRENNETIXPileBlock(doc, db, ed, insertPoint2, BLOCKNAME, blockCenterText, "700", groudElevaton, pileLength, defaultlength, uTypePileSpacing);

                    // 创建U2块（使用第二个UType参数表示外侧钢型，间距为外侧长度）
                    Point3d insertPoint3 = new Point3d(insertPoint2.X, insertPoint2.Y, insertPoint2.Z);
                    // insertPoint3 is the same point as insertPoint2, so U2 starts where the
                    // copied H block sits and uses the outside length (1600, 1200 or 1400) as its
                    // spacing.
                    CreateRENNETIXPileBlock(doc, db, ed, insertPoint3, BLOCKNAME2, blockCenterText, shortenedType2, groudElevaton, pileLength, outsideLength, uTypePileSpacing, "", U2TYPE, double.NaN);
                }

                // 解除文档锁定
                docLock.Dispose();
            }
        }



    }

}
