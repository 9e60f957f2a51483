/*
 * Two drawing routines on the UserControl1 partial class take values from a dialog object and
 * write geometry into the active AutoCAD drawing. PerformQuabeTixPlanDrawing lays out a plan
 * detail inside one transaction: a 6000 mm base line, a red marker square, three pipe piles with
 * optional sheet pile blocks, spacing dimensions and one or two multileaders. PerformLszDrawing
 * draws a sheet pile section, then hands off to CadUnits helpers for elevation lines, a support
 * beam, slopes and soil layers, each stage in its own try block. Both lock the document, report
 * problems through Editor.WriteMessage, and release the lock in finally, including on early
 * returns.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Windows;
using WpfApp=Autodesk.AutoCAD.ApplicationServices;
using DocumentLock = Autodesk.AutoCAD.ApplicationServices.DocumentLock;

using MyTool.CADMainView;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;

namespace MyTool
{
    /// <summary>
    /// Interaction logic for UserControl1.xaml
    /// </summary>
    public partial class UserControl1 : UserControl
    {
        /// <summary>
        /// Reads and checks the dialog values, asks the user for an insert point, then builds the
        /// whole plan in one transaction. A failed check writes a message and returns before
        /// anything is drawn. If an exception is thrown inside the using block, the transaction is
        /// disposed without Commit, so none of its entities are kept. Lengths are handled in
        /// millimetres; the labels divide pile lengths by 1000 to show metres.
        /// </summary>
        private void PerformQuabeTixPlanDrawing(sub_QuabeTixInfo.QuabeTixInfo window)
        {
            // 获取当前文档和数据库
            Database db = CadUnits.CurDB();
            Editor ed = CadUnits.CurEditor();
            var doc = WpfApp.Core.Application.DocumentManager.MdiActiveDocument;

            // 将焦点设置给Cad
            IntPtr intPtr = doc.Window.Handle;
            // Hands focus to the document window before the point prompt below; the return value
            // is discarded.
            _ = SetFocus(intPtr);

            // 锁定文档
            DocumentLock docLock = null;
            try
            {
                // Writing to the database from this UserControl needs the document lock. It is
                // released in finally, so every return below still unlocks the document.
                docLock = WpfApp.Core.Application.DocumentManager.MdiActiveDocument.LockDocument();

                // 获取参数
                string blockName = window.BlockName;
                string steelPileBlockName = window.SteelPileBlockName;
                string blockCenterText = window.BlockCenterText;

                // 检查块名是否重复
                if (CadUnits.IsBlockNameExists(ed, db, blockName))
                {
                    // Block names are checked before any numeric input, so a duplicate name is
                    // reported first. A blank steelPileBlockName skips its own check and later
                    // skips all sheet piles and their leader.
                    ed.WriteMessage("块名称重复，请修改块名！ " + blockName);
                    return;
                }

                if (!string.IsNullOrWhiteSpace(steelPileBlockName))
                {
                    if (CadUnits.IsBlockNameExists(ed, db, steelPileBlockName))
                    {
                        ed.WriteMessage("钢板桩块名称重复，请修改块名！ " + steelPileBlockName);
                        return;
                    }
                }


                // Only pileLength, diameter and lapLength are rejected when not positive. A
                // pileSpacing of 0 or less is replaced by 800 mm further down, and a
                // steelPileCount of 0 or less draws no sheet piles.
                double pileTopElevation = window.PileTopElevation;
                double pileLength = window.PileLengthValue;
                double diameter = window.SteelPileDiameterValue;
                double lapLength = window.PileLapLengthValue;
                double pileSpacing = window.PileSpacingValue;
                double steelPileLength = window.SteelPileLengthValue;
                double steelPileHeight = window.SteelPileHeightValue;
                int steelPileCount = window.SteelPileCountValue;
                string pileType = window.SelectedPileType;

                // 验证桩长值
                if (pileLength <= 0)
                {
                    ed.WriteMessage("桩长值无效，请检查输入！ ");
                    return;
                }

                // 验证钢管直径值
                if (diameter <= 0)
                {
                    ed.WriteMessage("钢管直径值无效，请检查输入！ ");
                    return;
                }

                // 验证钢管桩搭接长度
                if (lapLength <= 0)
                {
                    ed.WriteMessage("钢管桩搭接长度值无效，请检查输入！ ");
                    return;
                }

                // 获取插入点
                Point3d insertPoint = CadUnits.GetInsertPoint(ed, "请点击要插入PLC/P-C工法平面大样的位置");

                // 设置基准地坪距离为6000mm
                double baseFloorDistance = 6000; // mm

                // 使用画直线的X坐标作为基准线（左边界）
                double leftBoundaryX = insertPoint.X;
                // The base line runs 6000 mm right of the picked point at the picked Y. Every
                // later position is measured from leftBoundaryX and lineY.
                double rightBoundaryX = insertPoint.X + baseFloorDistance; // 基准线右侧6000mm
                double lineY = insertPoint.Y;

                // 开始事务
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    // 打开块表
                    BlockTable bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    // Model space is opened for write once and reused for every entity appended in
                    // this transaction.
                    BlockTableRecord btrModelSpace = trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                    // 绘制6000mm直线放置在模型空间
                    Point3d p1 = new Point3d(leftBoundaryX, lineY, 0);
                    Point3d p2 = new Point3d(rightBoundaryX, lineY, 0);
                    Line baseLine = new Line(p1, p2);
                    baseLine.Layer = "0";
                    btrModelSpace.AppendEntity(baseLine);
                    trans.AddNewlyCreatedDBObject(baseLine, true);

                    // 绘制50mm正方形
                    double squareSize = 50; // mm
                    // The 50 mm square is centred on the picked point, so its corners sit 25 mm
                    // away on each axis. A pick at (0,0) gives corners from (-25,-25) to (25,25).
                    Point3d squareCenter = new Point3d(leftBoundaryX, lineY, 0);
                    Polyline square = new Polyline();
                    square.Closed = true;

                    // 添加4个顶点（正方形）
                    square.AddVertexAt(0, new Point2d(squareCenter.X - squareSize / 2, squareCenter.Y - squareSize / 2), 0, 0, 0);
                    square.AddVertexAt(1, new Point2d(squareCenter.X + squareSize / 2, squareCenter.Y - squareSize / 2), 0, 0, 0);
                    square.AddVertexAt(2, new Point2d(squareCenter.X + squareSize / 2, squareCenter.Y + squareSize / 2), 0, 0, 0);
                    square.AddVertexAt(3, new Point2d(squareCenter.X - squareSize / 2, squareCenter.Y + squareSize / 2), 0, 0, 0);

                    // 设置颜色
                    square.ColorIndex = 1; // 红色

                    // 添加到模型空间
                    btrModelSpace.AppendEntity(square);
                    trans.AddNewlyCreatedDBObject(square, true);

                    // 创建桩块和钢板桩块
                    int pileCount = 3; // 固定绘制3个桩（符合PLC工法要求）
                    // The pile count is fixed at three, which gives two spacing dimensions.
                    double defaultPileSpacing = pileSpacing > 0 ? pileSpacing : 800;

                    // 根据选择的桩类型确定钢板桩宽度
                    double pileWidth = 400; // 默认值
                    // Exact matches are tried before substring matches. Any type containing "600"
                    // gets a 600 mm sheet pile width; every other type keeps 400.
                    if (pileType == "600×210") pileWidth = 600;
                    else if (pileType == "400×170") pileWidth = 400;
                    else if (pileType.Contains("600")) pileWidth = 600;
                    else if (pileType.Contains("400")) pileWidth = 400;

                    // 计算钢管桩中心偏移（0.5*D + 0.5*搭接长度）
                    double pileCenterX = 0.5 * diameter + 0.5 * lapLength;
                    // pileCenterX is an X offset, not a coordinate: half the diameter plus half
                    // the lap. For example, D=600 and lap=200 give 400. The pile centre line sits
                    // half a diameter above the base line.
                    double pileCenterY = lineY + diameter / 2;
                    //已经绘制的钢管桩中心距离左边
                    double pileleft = 418.75;
                    //如果是600*210则 往外边拓展钢板桩宽度的一半
                    if (pileType == "600×210" || pileType.Contains("600"))
                    {
                        // For 600-type sheet piles the first pipe pile moves 200 mm further right.
                        // With D=600 and lap=200 it lands at leftBoundaryX + 618.75 + 400 =
                        // leftBoundaryX + 1018.75.
                        pileleft = 418.75 + 200;
                    }
                    //实时计算钢管桩以及钢板桩的放置位置
                    double DiameterPileRight = leftBoundaryX + pileleft + pileCenterX;

                    // 绘制PC/PLC桩
                    ObjectId steelPileBlockId = ObjectId.Null;
                    List<double> pileCenterXPositions = new List<double>();
                    //注意第一根钢管桩中心距离左侧是418.75+0.5*D+0.5*lapLength
                    pileCenterXPositions.Add(DiameterPileRight);
                    // The remaining centres step right by the spacing. With 800 mm and the example
                    // above, the three centres are +1018.75, +1818.75 and +2618.75 from the left
                    // boundary.
                    for (int i = 1; i < pileCount; i++)
                    {
                        double nextCenterX = pileCenterXPositions[i - 1] + defaultPileSpacing;
                        pileCenterXPositions.Add(nextCenterX);
                    }

                    for (int j = 0; j < pileCount; j++)
                    {
                        double pileX = pileCenterXPositions[j];
                        Point3d pileCenter = new Point3d(pileX, pileCenterY, 0);

                        // The first position is handed to the CadUnits creators together with the
                        // block names. The second and third positions get plain BlockReferences to
                        // definitions looked up by name in the block table.
                        if (j == 0)
                        {
                            // 创建第一个桩作为模板（调用公用方法创建块定义，但不创建插入块）
                            CadUnits.CreatePCPileBlock(doc, db, ed, pileCenter, blockName, 
                                blockCenterText, pileType, pileTopElevation, pileLength, pileSpacing, diameter);

                            // 创建钢板桩块（交错角度：偶数个为0°，奇数个为180°）
                            if (steelPileCount > 0 && !string.IsNullOrWhiteSpace(steelPileBlockName))
                            {

                                // Sheet piles run leftwards from the pile: the i-th centre is pile
                                // X - pileCenterX - i*pileWidth. In the example (pile at +1018.75,
                                // offset 400, width 600) they fall at +618.75, +18.75 and -581.25.
                                // isOdd alternates the orientation passed to the creator.
                                for (int i = 0; i < steelPileCount; i++)
                                {
                                    // 第i个钢板桩中心X = 钢管桩中心X - (0.5*D + 0.5*搭接长度) - i*钢板桩宽度
                                    double currentCenterX = pileCenter.X - pileCenterX - (i * pileWidth);

                                    Point3d steelPileCenter = new Point3d(currentCenterX, pileCenterY, 0);
                                    // 交错角度：偶数个(0, 2, 4...)为0°，奇数个(1, 3, 5...)为180°
                                    bool isOdd = (i % 2 == 1);
                                    CadUnits.CreateLsPileBlock(doc, db, ed, steelPileCenter, steelPileBlockName, blockCenterText,
                                        pileType, pileTopElevation, steelPileLength, pileSpacing, isOdd);
                                }

                                // 获取钢板桩块定义ID
                                BlockTable btBlk = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                                // The sheet pile definition is looked up after the creator calls.
                                // If the name is not in the table, steelPileBlockId stays Null and
                                // the second and third piles get no sheet piles.
                                if (btBlk.Has(steelPileBlockName))
                                {
                                    steelPileBlockId = btBlk[steelPileBlockName];
                                }
                            }
                        }
                        else
                        {
                            // 创建PC/PLC桩
                            BlockTable btBlk = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                            // If blockName is not in the table, no reference is added for this
                            // pile, but its spacing dimension below is still drawn.
                            if (btBlk.Has(blockName))
                            {
                                ObjectId pileBlockId = btBlk[blockName];
                                BlockReference pileRef = new BlockReference(pileCenter, pileBlockId);
                                btrModelSpace.AppendEntity(pileRef);
                                trans.AddNewlyCreatedDBObject(pileRef, true);
                            }

                            // 创建钢板桩块（交错角度：偶数个为0°，奇数个为180°，原点为块定义中心）
                            if (steelPileBlockId != ObjectId.Null && steelPileCount > 0)
                            {
                                // Uses the same leftward spacing formula as the first pile,
                                // measured from this pile's centre.
                                for (int i = 0; i < steelPileCount; i++)
                                {
                                    // 第i个钢板桩中心X = 钢管桩中心X - (0.5*D + 0.5*搭接长度) - i*钢板桩宽度
                                    double currentCenterX = pileCenter.X - pileCenterX - (i * pileWidth);


                                    Point3d steelPileCenter = new Point3d(currentCenterX, pileCenterY, 0);
                                    BlockReference steelPileRef = new BlockReference(steelPileCenter, steelPileBlockId);

                                    // 交错角度：偶数个(0, 2, 4...)为0°，奇数个(1, 3, 5...)为180°
                                    bool isOdd = (i % 2 == 1);
                                    if (isOdd)
                                    {
                                        // A Y scale of -1 mirrors odd-indexed sheet piles across
                                        // the horizontal axis through their insertion point. This
                                        // gives the alternating orientation from the single
                                        // definition.
                                        steelPileRef.ScaleFactors = new Scale3d(1, -1, 1);
                                    }
                                    btrModelSpace.AppendEntity(steelPileRef);
                                    trans.AddNewlyCreatedDBObject(steelPileRef, true);
                                }
                            }
                        }
                    }



                    // 创建标注图层
                    string dimensionLayerName = "C-W-TEXT";
                    // The layer is created with colour index 7 before any entity is placed on
                    // C-W-TEXT. The leader section calls CreateLayer again with the same name.
                    CadUnits.CreateLayer(trans, dimensionLayerName, 7); // 白色标注线

                    // 添加相邻桩之间的间距标注
                    for (int i = 0; i < pileCount - 1; i++)
                    {
                        // 计算相邻两个桩的X坐标
                        double x1 = pileCenterXPositions[i];
                        // Each dimension spans two adjacent pile centres on the pile centre line.
                        // The dimension line sits 600 mm below the base line at the midpoint X.
                        double x2 = pileCenterXPositions[i + 1];

                        // P1和P2为相邻两桩的中心点
                        Point3d dimP1 = new Point3d(x1, pileCenterY, 0);       // 左侧桩中心
                        Point3d dimP2 = new Point3d(x2, pileCenterY, 0);       // 右侧桩中心
                        
                        // 尺寸线位置在下方 -600
                        Point3d dimPoint = new Point3d((x1 + x2) / 2, lineY - 600, 0);

                        // 创建旋转标注
                        RotatedDimension rotatedDim = new RotatedDimension();
                        rotatedDim.XLine1Point = dimP1; // 左侧桩中心
                        rotatedDim.XLine2Point = dimP2; // 右侧桩中心
                        rotatedDim.DimLinePoint = dimPoint; // 尺寸线位置（下方）
                        rotatedDim.Rotation = 0; // 水平标注
                        // The text is overridden with the rounded spacing, e.g. 800 gives "800".
                        // It always matches the measured distance, because each centre was placed
                        // exactly defaultPileSpacing from the previous one.
                        rotatedDim.DimensionText = string.Format("{0:F0}", defaultPileSpacing); // 标注文本
                        // Uses the drawing's current dimension style.
                        rotatedDim.DimensionStyle = db.Dimstyle;

                        // 设置标注图层
                        rotatedDim.Layer = dimensionLayerName;

                        // 添加到模型空间
                        btrModelSpace.AppendEntity(rotatedDim);
                        trans.AddNewlyCreatedDBObject(rotatedDim, true);
                    }

                    // 创建引线标注
                    string leaderLayerName = "C-W-TEXT";
                    CadUnits.CreateLayer(trans, leaderLayerName, 7); // 白色文本

                    // 从桩中心坐标开始引线标注
                    double firstPileX = pileCenterXPositions[0];

                    // 获取文字样式
                    TextStyleTable textStyleTable = trans.GetObject(db.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;
                    // Uses the "Standard" text style when it exists and falls back to the current
                    // text style otherwise.
                    ObjectId textStyleId = ObjectId.Null;
                    string textStyleName = "Standard";
                    if (textStyleTable.Has(textStyleName))
                    {
                        textStyleId = textStyleTable[textStyleName];
                    }
                    else
                    {
                        textStyleId = db.Textstyle;
                    }

                    // 文本高度为350mm
                    double textHeight = 350; // mm
                    double doglegLength = 500; // 引线转折长度

                    //创建钢管桩引线标注
                    Point3d leaderStart1 = new Point3d(firstPileX, pileCenterY, 0);
                    // The pipe pile leader starts at the first pile centre and ends 500 mm right
                    // and 1750 mm down from it.
                    Point3d leaderEnd1 = new Point3d(firstPileX + 500, pileCenterY - 1750, 0);

                    MLeader leader1 = new MLeader();
                    // Database defaults are applied first, so the explicit settings below are not
                    // overwritten by them.
                    leader1.SetDatabaseDefaults(db);
                    leader1.ContentType = ContentType.MTextContent; // 设置为多行文本类型

                    // A leader cluster has to exist before a leader line can be added to it. The
                    // first and last vertices then run from the pile centre to the landing.
                    int leaderIndex1 = leader1.AddLeader();
                    int leaderLineIndex1 = leader1.AddLeaderLine(leaderIndex1);
                    leader1.AddFirstVertex(leaderLineIndex1, leaderStart1);
                    leader1.AddLastVertex(leaderLineIndex1, leaderEnd1);

                    leader1.LandingGap = 100; // 引线与文本的间距为100mm
                    leader1.EnableLanding = true; // 启用水平转折线
                    leader1.EnableDogleg = true; // 启用引线转折
                    leader1.DoglegLength = doglegLength; // 设置转折线长度

                    leader1.ArrowSize = 100; // 箭头大小（100mm）
                    leader1.TextAttachmentType = TextAttachmentType.AttachmentBottomOfBottom; // 文字底部对齐水平转折线

                    // 使用圆点箭头块
                    if (btrModelSpace != null)
                    {
                        // The _Dot arrowhead is used only if a block of that name already exists
                        // in the drawing; otherwise the default arrowhead stays.
                        BlockTable btLeader = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                        if (btLeader.Has("_Dot"))
                        {
                            leader1.ArrowSymbolId = btLeader["_Dot"];
                        }
                    }

                    // 创建文本内容
                    MText mtext1 = new MText();
                    // \\P is the MText paragraph break, so the length goes on a second line. With
                    // D=600 and pileLength 12000 the text reads "Φ600 钢管桩" over "桩长=12.00m".
                    mtext1.Contents = string.Format("Φ{0:F0} 钢管桩\\P桩长={1:F2}m", diameter, pileLength / 1000);
                    mtext1.TextHeight = textHeight;
                    mtext1.Attachment = AttachmentPoint.TopCenter;
                    mtext1.TextStyleId = textStyleId;

                    leader1.MText = mtext1;
                    leader1.Layer = leaderLayerName;

                    btrModelSpace.AppendEntity(leader1);
                    trans.AddNewlyCreatedDBObject(leader1, true);

                    // 创建钢板桩引线标注（如果有钢板桩）
                    if (steelPileCount > 0 && !string.IsNullOrWhiteSpace(steelPileBlockName))
                    {
                        // 计算第一个钢板桩引线起点的偏移
                        double yOffset = -200;

                        // The sheet pile leader uses the same condition as sheet pile creation, so
                        // it appears only when sheet piles were requested.
                        if (pileType == "600×210" || pileType.Contains("600"))
                        {
                            yOffset = -300;
                        }
                        double steelPileY = 170; // 钢板桩原点Y坐标
                        //第一根钢板桩x往左边移动0.5*钢管桩
                        if (pileType == "600×210" || pileType.Contains("600"))
                        {
                            steelPileY = 210; // 钢板桩原点Y坐标
                        }
                        // The start point shifts left of the first pile by pileCenterX and then by
                        // yOffset along X. With the 600 example it lies at leftBoundaryX + 1018.75
                        // - 400 - 300 = leftBoundaryX + 318.75, and 210 mm above the pile centre
                        // line.
                        double steelPileX1 = DiameterPileRight - pileCenterX + yOffset; // 第一个钢板桩X坐标（第一根钢管桩中心 - (0.5*D + 0.5*搭接长度) + 偏移量）
                        double steelPileY1 = pileCenterY + steelPileY;

                        Point3d leaderStart2 = new Point3d(steelPileX1, steelPileY1, 0);
                        // This leader ends 100 mm right and 1000 mm up, so it rises while the pipe
                        // pile leader falls.
                        Point3d leaderEnd2 = new Point3d(steelPileX1 + 100, steelPileY1 + 1000, 0);
                        MLeader leader2 = new MLeader();
                        leader2.SetDatabaseDefaults(db);
                        leader2.ContentType = ContentType.MTextContent;

                        int leaderIndex2 = leader2.AddLeader();
                        int leaderLineIndex2 = leader2.AddLeaderLine(leaderIndex2);
                        leader2.AddFirstVertex(leaderLineIndex2, leaderStart2);
                        leader2.AddLastVertex(leaderLineIndex2, leaderEnd2);

                        leader2.LandingGap = 100;
                        leader2.EnableLanding = true;
                        leader2.EnableDogleg = true;
                        leader2.DoglegLength = doglegLength;

                        leader2.ArrowSize = 100;
                        leader2.TextAttachmentType = TextAttachmentType.AttachmentBottomOfBottom;

                        // 使用圆点箭头块
                        if (btrModelSpace != null)
                        {
                            BlockTable btLeader = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                            if (btLeader.Has("_Dot"))
                            {
                                leader2.ArrowSymbolId = btLeader["_Dot"];
                            }
                        }

                        MText mtext2 = new MText();
                        // The label shows the pile type string as selected and the sheet pile
                        // length in metres; for example, 9000 gives "桩长=9.00m".
                        mtext2.Contents = string.Format("{0} 拉森钢板桩\\P桩长={1:F2}m", pileType, steelPileLength / 1000);
                        mtext2.TextHeight = textHeight;
                        mtext2.Attachment = AttachmentPoint.BottomCenter;
                        mtext2.TextStyleId = textStyleId;

                        leader2.MText = mtext2;
                        leader2.Layer = leaderLayerName;

                        btrModelSpace.AppendEntity(leader2);
                        trans.AddNewlyCreatedDBObject(leader2, true);
                    }

                
                    // 提交事务
                    trans.Commit();

                    // Commit runs only after every entity has been appended. The message reports
                    // the fixed count of three.
                    ed.WriteMessage($"\nPLC/P-C工法平面大样绘制完成，共{pileCount}个单元");
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions are reported, not rethrown.
                ed.WriteMessage("绘制过程中发生错误: " + ex.Message);
            }
            finally
            {
                // 释放文档锁
                if (docLock != null)
                {
                    docLock.Dispose();
                }
            }
        }


        /// <summary>
        /// Checks the dialog values, asks for an insert point and creates the sheet pile section
        /// block. It then draws elevation lines, a support beam, slopes and soil layers. If the
        /// section block fails, the method ends; failures in later stages are reported and the next
        /// stage still runs. Elevations are in metres and drawing distances in millimetres.
        /// </summary>
        private void PerformLszDrawing(sub_LszInfo.LszInfo window)
        {
            Database db = CadUnits.CurDB();
            Editor ed = CadUnits.CurEditor();
            var doc = WpfApp.Core.Application.DocumentManager.MdiActiveDocument;

            // 确保AutoCAD主窗口获得焦点
            IntPtr intPtr = doc.Window.Handle;
            _ = SetFocus(intPtr);

            DocumentLock docLock = null;
            try
            {
                docLock = WpfApp.Core.Application.DocumentManager.MdiActiveDocument.LockDocument();

                // 检查块名是否重复
                string newBlockName = window.BlockName;
                // The section block name is checked before any numeric input, so a duplicate name
                // is reported first.
                if (CadUnits.IsBlockNameExists(ed, db, newBlockName))
                {
                    ed.WriteMessage("钢板桩块名称重复，请修改块名！ " + newBlockName);
                    return;
                }

                // 验证：外露段长度必须大于0
                double exposedLength = window.PileLength;
                // Length and section height must both be positive; the height later sets the
                // section width.
                if (exposedLength <= 0)
                {
                    ed.WriteMessage("拉森桩长必须大于0！");
                    return;
                }

                // 验证：外露段截面高度必须大于0
                double exposedHeight = window.PileHeight;
                if (exposedHeight <= 0)
                {
                    ed.WriteMessage("钢板桩截面高度必须大于0！");
                    return;
                }

                if (window.PileSpacing <= 0)
                {
                    ed.WriteMessage("桩间距必须大于0！");
                    return;
                }

                double pileTopElevation = window.PileTopElevation;
                double groundElevation;
                // GroundElevation arrives as text and is parsed with the current culture. Text
                // that does not parse stops the method before anything is drawn.
                bool parseSuccess = double.TryParse(window.GroundElevation, out groundElevation);
                if (!parseSuccess)
                {
                    ed.WriteMessage("地面标高值无效，请检查输入！");
                    return;
                }
                // 解析基坑深度
                double foundationDepth = window.FoundationDepth;
                // A depth of zero is allowed and switches off the pit bottom line, symbol and text
                // below; only negative depths are rejected.
                if (foundationDepth < 0)
                {
                    ed.WriteMessage("基坑深度值不能为负数，请检查输入！");
                    return;
                }
                string blockCenterText = window.BlockCenterText;
                string selectedPileType = window.SelectedPileType;

                // Equal elevations only produce a warning; drawing continues with the ground line
                // at the pile top.
                if (Math.Abs(groundElevation - pileTopElevation) < 0.0001)
                {
                    ed.WriteMessage($"警告：地面标高({groundElevation}m)与桩顶标高({pileTopElevation}m)相同，直线将绘制在桩顶标高位置！");
                }
              
                // 获取插入点
                Point3d insertPoint = CadUnits.GetInsertPoint(ed, "请点击要插入钢板桩剖面的位置");

                //实际的钢板桩宽度
                double pileWidth = exposedHeight;
                // The section width is the entered section height, centred on the picked point. A
                // height of 400 picked at X=0 gives edges at -200 and 200. The support starts at
                // the right edge; slopes and soil start at the left edge.
                double actualPileLeft = insertPoint.X - pileWidth / 2;
                double actualPileRight = insertPoint.X + pileWidth / 2;


                //绘制直线的左右边界为直线与钢板桩的重合位置
                double leftBoundaryX = actualPileLeft;
                double rightBoundaryX = actualPileRight;


                double elevationDiff = groundElevation - pileTopElevation;
                // The ground line is offset from the pick by the elevation difference converted
                // from metres to mm. Ground at 5.0 m and pile top at 4.5 m put it 500 mm above the
                // pick.
                double lineY = insertPoint.Y + elevationDiff * 1000;

                // 创建钢板桩剖面
                try
                {
                    // A failure here returns at once, so no elevation lines or later stages are
                    // drawn.
                    CadUnits.CreateLSZSecPileBlock(doc, ed, db, newBlockName, insertPoint, blockCenterText, pileTopElevation,
                        exposedLength, exposedHeight, selectedPileType);
                  
                }
                catch (System.Exception ex)
                {
                    ed.WriteMessage("绘制钢板桩时发生错误: " + ex.Message);
                    return;
                }

                // 绘制直线、标高符号，左右侧标注
                double diameter = rightBoundaryX - leftBoundaryX;
                // diameter equals the section width, so Diameter and ActualPileDiameter carry the
                // same value. Symbol block names are built from the new block name, and the pit
                // bottom items follow foundationDepth > 0. A false return only prints a message;
                // the later stages still run.
                if (!CadUnits.DrawElevationLinesAndSymbolsModular(
                        new CADMainView.CadUnits.ElevationDrawingParams
                        {
                            Db = db,
                            InsertPoint = insertPoint,
                            PileTopElevation = pileTopElevation,
                            GroundElevation = groundElevation,
                            FoundationDepth = foundationDepth,
                            Diameter = diameter,
                            PileLength = exposedLength,
                            LineLength = 5000,
                            // 按功能分离的块名参数
                            GroundSymbolBlockName = "GroundSymbol_" + newBlockName,      // 顶部标高符号块名
                            PitBottomSymbolBlockName = "PitBottomSymbol_" + newBlockName,  // 基坑底标高符号块名
                            // 直线参数
                            LayerName = "0",
                            // 功能开关：右侧绘制顶部直线和符号、基坑底直线和符号、顶部和基坑底标高文本、桩底部符号和标高文本
                            DrawGroundLine = true,  // 顶部直线
                            DrawGroundSymbol = true,
                            DrawPitBottomLine = foundationDepth > 0,     // 基坑底直线
                            DrawPitBottomSymbol = foundationDepth > 0,   // 基坑底符号
                            DrawGroundElevationText = true,     // 顶部标高文本
                            DrawPitBottomElevationText = (foundationDepth > 0), // 基坑底标高文本
                            DrawPileBottomSymbol = false,  // 桩底部符号
                            DrawPileBottomElevationText = true,  // 桩底部标高文本
                            DrawDimensions = true,  // 绘制标注
                            EnableDebug = true,
                            ActualPileDiameter = pileWidth,
                            DrawJBPileDimension = false, // 桩基专用标注
                            ActualPileRightEdge = actualPileRight
                        }))
                {
                    ed.WriteMessage("绘制标高直线和符号失败！");
                }


                // 绘制支撑
                try
                {

                    int selectedProfileId = window.SelectedProfileId;

                    // -1 means no profile was selected. The support is then skipped with an error
                    // message, while slopes and soil are still drawn.
                    if (selectedProfileId == -1)
                    {
                        ed.WriteMessage("\n错误: 未选择剖面！");
                    }
                    else
                    {
                        // 支撑起点为桩右侧，桩中心为 insertPoint.X，右侧为 insertPoint.X + h/2
                        double pileRightX = rightBoundaryX;
                        // The support starts at the section's right edge at the picked Y, not at
                        // the ground line.
                        Point3d pileRightEdge = new Point3d(pileRightX, insertPoint.Y, insertPoint.Z);

                        // 绘制支撑
                        CadUnits.CreateSupportBeam(doc, db, ed, pileRightEdge, selectedProfileId,
                            groundElevation, pileTopElevation, databaseManager);
                    }
                }
                catch (System.Exception ex)
                {
                    ed.WriteMessage($"绘制支撑时发生错误: {ex.Message}");
                }

                // 绘制放坡
                try
                {
                    List<sub_LszInfo.SlopeInfo> slopeInfoList = window.SlopeInfoList;
                    if (slopeInfoList != null && slopeInfoList.Count > 0)
                    {
                        // 放坡起点：桩左侧X坐标，地面线Y坐标
                        double slopeOutsideTopX = leftBoundaryX;
                        // Slopes start at the section's left edge on the ground line and are drawn
                        // leftwards; the right edge is passed as well.
                        double slopeOutsideTopY = lineY;
                        Point3d startPoint = new Point3d(slopeOutsideTopX, slopeOutsideTopY, 0);

                        // 将SlopeInfo转换为SlopeData，并转换为mm（供CadUnits.DrawSlope使用）
                        List<CadUnits.SlopeData> cadSlopeDataList = new List<CadUnits.SlopeData>();
                        foreach (var item in slopeInfoList)
                        {
                            // Dialog slope values are in metres and are scaled to mm; for example,
                            // a height of 1.5 becomes 1500.
                            cadSlopeDataList.Add(new CadUnits.SlopeData
                            {
                                SlopeHeight = item.SlopeHeight * 1000,
                                SlopeWidth = item.SlopeWidth * 1000,
                                PlatformWidth = item.PlatformWidth * 1000
                            });
                        }

                        // 调用CadUnits.DrawSlope进行绘制
                        // direction: true = 向左绘制
                        // platformSpace: 800mm (默认平台间隔)
                        // colorIndex: 3 (绿色)
                        CadUnits.DrawSlope(db, cadSlopeDataList, startPoint, true, 800, 3, rightBoundaryX);

                        ed.WriteMessage($"\n放坡绘制完成，共{cadSlopeDataList.Count}级放坡");
                    }
                }
                catch (System.Exception ex)
                {
                    ed.WriteMessage($"绘制放坡时发生错误: {ex.Message}");
                }

                // 绘制土层（桩与土之间无间距）
                try
                {
                    List<sub_LszInfo.SoilLayer> soilLayers = window.SoilLayers;
                    string soilBlockName = window.SoilBlockName;
                    // This stage needs at least one layer and a non-empty block name; otherwise it
                    // is skipped without a message.
                    if (soilLayers != null && soilLayers.Count > 0 && !string.IsNullOrEmpty(soilBlockName))
                    {
                        // 土层绘制起点：桩左侧X坐标，地面线Y坐标
                        double soilStartY = lineY;
                        Point3d soilStartPoint = new Point3d(leftBoundaryX, soilStartY, 0);

                        // 将SoilLayer转换为绘制土层所需的SoilLayer
                        List<sub_GzzJbzInfo.SoilLayer> cadSoilLayers = new List<sub_GzzJbzInfo.SoilLayer>();
                        foreach (var item in soilLayers)
                        {
                            // Copies each field into the SoilLayer type that
                            // DrawSoilLayersForGzzJbz accepts. A field added to either type must
                            // be copied here too.
                            cadSoilLayers.Add(new sub_GzzJbzInfo.SoilLayer
                            {
                                LayerId = item.LayerId,
                                ProfileId = item.ProfileId,
                                LayerNo = item.LayerNo,
                                SoilType = item.SoilType,
                                SoilThickness = item.SoilThickness,
                                SoilDensity = item.SoilDensity,
                                Soil_C = item.Soil_C,
                                Soil_fai = item.Soil_fai
                            });
                        }

                        // 调用CadUnits.DrawSoilLayersForGzzJbz进行绘制
                        CadUnits.DrawSoilLayersForGzzJbz(db, ed, soilBlockName, soilStartPoint, groundElevation, cadSoilLayers);
                    }
                }
                catch (System.Exception ex)
                {
                    ed.WriteMessage($"绘制土层时发生错误: {ex.Message}");
                }

                // This message is printed even if the support, slope or soil stages reported
                // errors.
                ed.WriteMessage("\n钢板桩剖面绘制完成。块名: " + newBlockName);
            }
            catch (System.Exception ex)
            {
                ed.WriteMessage("绘制过程中发生错误: " + ex.Message);
            }
            finally
            {
                // 释放文档锁
                if (docLock != null)
                {
                    // Runs on every exit path, including the early returns from the checks.
                    docLock.Dispose();
                }
            }
        }



    }
}
