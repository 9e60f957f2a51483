/*
 * Draws an SMW-method plan detail into model space of the active drawing from the values on a
 * JbzHxgInfo window. The drawing has a 6000 mm baseline with a red start marker, five mixing-pile
 * block references, six H-steel block references, two multileaders and linear dimensions.
 * PerformSmwPlanDrawing does all of this inside one document lock and one transaction, so either
 * everything is committed together or, on an early return or exception, nothing is kept. The
 * switch helpers map the pile-type option string to fixed offsets, axle spacings and labels.
 * CalculateHxgPositionsByMode turns an arrangement name into x-offsets for the H-steel. The block
 * definitions come from CreateJBZPileBlock and CreateHxgPileBlock, which must run before
 * references to those block names are added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Windows;
using MyTool.sub_JbzHxgInfo;

namespace MyTool
{
    public partial class UserControl1 : UserControl
    {
        /// <summary>
        /// Reads pile diameter, length and spacing from the window and stops with an editor message
        /// if any is zero or negative. It then asks the user for an insertion point and builds all
        /// geometry relative to it. Items sit either on the baseline at the picked y or one pile
        /// radius above it (pile and H-steel rows), and x grows to the right from the picked point.
        /// </summary>
        private void PerformSmwPlanDrawing(JbzHxgInfo window)
        {
            
            var db = CADMainView.CadUnits.CurDB();
            var ed = CADMainView.CadUnits.CurEditor();
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // Hands focus to the drawing window's handle before the lock and the point prompt.
            SetFocus(doc.Window.Handle);
            // Declared outside the try so the finally block can release it whether the method
            // returns early, completes or throws.
            Autodesk.AutoCAD.ApplicationServices.DocumentLock docLock = null;

            try
            {
                // 锁定文档
                docLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument();

                // 获取用户输入的搅拌桩参数
                double pileDiameter = window.JBPileDiameter;
                // Zero and negative values are rejected; these returns happen before any
                // transaction starts, so nothing has been drawn yet.
                if (pileDiameter <= 0)
                {
                    ed.WriteMessage("搅拌桩径值无效，请检查输入！");
                    return;
                }

                double pileLength = window.JBPileLength;
                if (pileLength <= 0)
                {
                    ed.WriteMessage("搅拌桩长值无效，请检查输入！");
                    return;
                }

                double pileSpacing = window.PileSpacingValue;
                if (pileSpacing <= 0)
                {
                    ed.WriteMessage("桩间距值无效，请检查输入！");
                    return;
                }

                // 使用CadUnits.GetInsertPoint确定插入点
                Point3d insertPoint = CADMainView.CadUnits.GetInsertPoint(ed, "请点击要插入SMW工法平面大样的位置");

                // 计算SMW工法平面大样的参数
                double measuringLineLength = 6000.0; // 测量线长度6000mm                
                // The baseline runs 6000 mm to the right of the picked point, e.g. a pick at x =
                // 10000 gives a line from 10000 to 16000 at the pick's y.
                double startX = insertPoint.X;
                double endX = insertPoint.X + measuringLineLength;
                double pileY = insertPoint.Y; // 桩的Y坐标就是插入点的Y坐标

                // Every entity below is added through this one transaction; the early returns
                // inside it leave the using block without Commit, which discards the baseline,
                // marker and references added before them.
                using (var transaction = db.TransactionManager.StartTransaction())
                {
                    // 获取当前空间
                    var blockTable = transaction.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    // Model space is opened for write because every entity is appended to it.
                    var modelSpace = transaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                    // 创建测量线
                    var measuringLine = new Line(
                        new Point3d(startX, pileY, 0),
                        new Point3d(endX, pileY, 0)
                    );
                    measuringLine.Layer = "0";
                    modelSpace.AppendEntity(measuringLine);
                    transaction.AddNewlyCreatedDBObject(measuringLine, true);

                    // 计算桩的中心位置（桩中心线的Y坐标）
                    double pileRadius = pileDiameter / 2;
                    // Pile centres sit one radius above the baseline, e.g. diameter 850 puts them
                    // 425 above the picked point.
                    double pileCenterY = pileY + pileRadius; // 桩中心线的Y坐标

                    // 计算桩的总数（从起点开始间隔）
                    int pileCount = 5; // 固定5个桩
                    
                    // 固定的块定义参数（用于创建块定义）
                    string jbzBlockName = window.JBBlockName;
                    string jbzCenterText = window.JBBlockCenterText;
                    double jbzPileTopElevation = window.PileTopElevation;
                    string jbzSelectedOption = window.SelectedOption;
                    double jbzActualPileSpacing = window.JBPileSpacing;
                    // Passed as the last argument of CreateJBZPileBlock as a fixed zero.
                    double jbzSpacingBetweenPiles = 0; // 桩间距固定为0
                    
                    // 计算第一个插入点的位置
                    double jbzFirstArcCenterOffset = GetJBZPileFirstArcCenterOffset(jbzSelectedOption);
                    // The first pile x is the pick x plus the per-type offset, e.g. option "3850"
                    // gives startX + 1025; an unrecognised option falls back to 600.
                    double insertX = startX + jbzFirstArcCenterOffset;
                    Point3d pileInsertPoint = new Point3d(insertX, pileCenterY, 0);

                    // 绘制标记点（红色小方块）- 在测量线起点
                    double markerSize = 50; // 标记点大小
                    // The 50 mm closed square is centred on the baseline start, with its corners
                    // at ±25 in x and y; colour index 1 is red in the AutoCAD colour index.
                    Point3d markerPoint = new Point3d(startX, pileY, 0);
                    
                    // 创建红色标记点
                    var marker = new Polyline();
                    marker.Closed = true;
                    marker.AddVertexAt(0, new Point2d(markerPoint.X - markerSize/2, markerPoint.Y - markerSize/2), 0, 0, 0);
                    marker.AddVertexAt(1, new Point2d(markerPoint.X + markerSize/2, markerPoint.Y - markerSize/2), 0, 0, 0);
                    marker.AddVertexAt(2, new Point2d(markerPoint.X + markerSize/2, markerPoint.Y + markerSize/2), 0, 0, 0);
                    marker.AddVertexAt(3, new Point2d(markerPoint.X - markerSize/2, markerPoint.Y + markerSize/2), 0, 0, 0);
                    
                    // 设置为红色
                    marker.ColorIndex = 1;
                    modelSpace.AppendEntity(marker);
                    transaction.AddNewlyCreatedDBObject(marker, true);
                    
                    // 创建搅拌桩块定义
                    CADMainView.CadUnits.CreateJBZPileBlock(
                        doc, db, ed, 
                        pileInsertPoint,
                        jbzBlockName,
                        jbzCenterText,
                        jbzSelectedOption,
                        jbzPileTopElevation,
                        pileLength,
                        pileSpacing,
                        jbzSpacingBetweenPiles);

                    // 检查块是否创建成功
                    if (!blockTable.Has(jbzBlockName))
                    {
                        // The block table is checked for the window's block name after
                        // CreateJBZPileBlock; if the name is absent the method returns and the
                        // transaction is disposed uncommitted.
                        ed.WriteMessage("搅拌桩块定义创建失败！");
                        return;
                    }

                    // 获取搅拌桩块的ObjectId
                    ObjectId jbzBlockId = blockTable[jbzBlockName];

                    // 在测量线上添加其余搅拌桩块的引用
                    for (int i = 1; i < pileCount; i++)
                    {
                        // The loop starts at 1 because position 0 is pileInsertPoint, the point
                        // given to CreateJBZPileBlock. With startX 0, offset 1025 and spacing
                        // 1200, the references go at 2225, 3425, 4625 and 5825.
                        double currentX = startX + jbzFirstArcCenterOffset + (i * pileSpacing);
                        Point3d currentInsertPoint = new Point3d(currentX, pileCenterY, 0);

                        var pileRef = new BlockReference(currentInsertPoint, jbzBlockId);
                        modelSpace.AppendEntity(pileRef);
                        transaction.AddNewlyCreatedDBObject(pileRef, true);
                    }

                    // 获取H型钢参数
                    string hxgBlockName = window.BlockName;
                    string hxgCenterText = window.BlockCenterText;
                    string steelArrangement = window.SteelArrangement;
                    string steelModel = window.SteelModel;
                    double pileLength_hxg = window.PileLength;
                    // Axle spacing comes from the mixing-pile option, not from any H-steel value,
                    // and drives both the H-steel offsets and the H-steel block creation below.
                    double axleSpacing = GetAxleSpacingByPileType(jbzSelectedOption);
                    // 固定的块定义参数（用于创建块定义）
                    string hxgSelectedOption = "700"; // 从SteelModel中取默认直径作为SelectedOption
                    // hxgSelectedOption stays "700" unless the text before the first '*' in
                    // steelModel parses as an integer; "700*300*13*24" yields "700", while a
                    // non-numeric first part keeps the default.
                    if (!string.IsNullOrEmpty(steelModel))
                    {
                        // steelModel格式类似于"700*300*13*24"，提取第一个数字作为桩径
                        string[] steelParts = steelModel.Split('*');
                        if (steelParts.Length > 0 && int.TryParse(steelParts[0], out int steelDiameter))
                        {
                            hxgSelectedOption = steelDiameter.ToString();
                        }
                    }
                    
                    // 起点x轴线网格数（H型钢插入点位置计算参数）
                    int gridCount = 6;
                    
                    // 根据钢材布置计算位置偏移列表（数据：从0开始递增）
                    var hxgPositions = CalculateHxgPositionsByMode(steelArrangement, axleSpacing, gridCount);           
                    // 计算第一个插入点的位置
                    double hxgFirstArcCenterOffset = window.GetJBPileDiameterByAxleType();
                    // The first H-steel sits at the pick x plus half of
                    // GetJBPileDiameterByAxleType's result, at the pile-centre y; every later one
                    // is this x plus an entry of hxgPositions.
                    double hxgInsertX = startX+0.5 * hxgFirstArcCenterOffset;
                    double hxgInsertY = pileCenterY;
                    Point3d hxgPileInsertPoint = new Point3d(hxgInsertX, hxgInsertY, 0);
                    
                    // 创建H型钢块定义
                    CADMainView.CadUnits.CreateHxgPileBlock(
                        doc, db, ed, 
                        hxgPileInsertPoint,
                        hxgBlockName,
                        hxgCenterText,
                        hxgSelectedOption,
                        jbzPileTopElevation,
                        pileLength_hxg,
                        axleSpacing,
                        steelModel
                    );

                    // 检查H型钢块是否创建成功
                    if (!blockTable.Has(hxgBlockName))
                    {
                        ed.WriteMessage("H型钢块定义创建失败！");
                        return;
                    }
                    // 1. 先创建字体和标注样式
                    string mleaderLayer = "C-W-TEXT";
                    // Leader text goes on layer C-W-TEXT, which is created via CreateLayer with
                    // colour 7 before it is assigned to the MLeader.
                    CADMainView.CadUnits.CreateLayer(transaction, mleaderLayer, 7); // 7=白色 
                    var textStyleTable = transaction.GetObject(db.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;
                    ObjectId textStyleId = ObjectId.Null;
                    string styleName = "Standard";
                    // Prefers the "Standard" text style and otherwise uses the drawing's current
                    // text style.
                    if (textStyleTable.Has(styleName))
                        textStyleId = textStyleTable[styleName];
                    else
                        textStyleId = db.Textstyle;
                    double textHeight = 350.0;
                    double leaderLineLength = 2000.0;
                    double doglegLength = 500.0;
                    // 2. 先定义指引线终点坐标
                    Point3d leaderEndPoint = new Point3d(hxgPileInsertPoint.X, hxgPileInsertPoint.Y - leaderLineLength, 0);
                    // 3. 创建多重引线
                    MLeader mleader = new MLeader();
                    // Applied first, because calling it after the property settings would reset
                    // entity defaults such as the layer assigned further down.
                    mleader.SetDatabaseDefaults(db);
                    mleader.ContentType = ContentType.MTextContent;
                    int leaderIndex = mleader.AddLeader();
                    int lineIndex = mleader.AddLeaderLine(leaderIndex);
                    // The leader runs from the first H-steel insertion point straight down 2000 mm
                    // to leaderEndPoint, where the dogleg and text attach.
                    mleader.AddFirstVertex(lineIndex, hxgPileInsertPoint);
                    mleader.AddLastVertex(lineIndex, leaderEndPoint);
                    mleader.LandingGap = 100.0;
                    mleader.EnableLanding = true;
                    mleader.EnableDogleg = true;
                    mleader.DoglegLength = doglegLength;
                    mleader.ArrowSize = 100.0;
                    mleader.TextAttachmentType = TextAttachmentType.AttachmentBottomOfBottom;
                    var btl = transaction.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    // The _Dot arrowhead is used only if a block of that name already exists in
                    // the drawing; otherwise the arrow from the defaults stays.
                    if (btl.Has("_Dot"))
                        mleader.ArrowSymbolId = btl["_Dot"];
                    MText mtext = new MText();
                    // \\P is an MText paragraph break, and the length is shown in metres to two
                    // decimals, e.g. PileLength 18000 gives "桩长=18.00m".
                    mtext.Contents = $"{steelModel} H型钢（{steelArrangement}）\\P桩长={pileLength_hxg / 1000:F2}m";
                    mtext.TextHeight = textHeight;
                    mtext.Attachment = AttachmentPoint.TopCenter;
                    mtext.TextStyleId = textStyleId;
                    mleader.MText = mtext;
                    mleader.Layer = mleaderLayer;
                    modelSpace.AppendEntity(mleader);
                    transaction.AddNewlyCreatedDBObject(mleader, true);

                    // 获取H型钢块的ObjectId
                    ObjectId hxgBlockId = blockTable[hxgBlockName];

                    // 批量插入其余H型钢
                    for (int i = 1; i < gridCount; i++)
                    {
                        double hxgCurrentX = hxgInsertX + hxgPositions[i];
                        double hxgCurrentY = hxgInsertY;
                        Point3d hxgCurrentInsertPoint = new Point3d(hxgCurrentX, hxgCurrentY, 0);

                        var hxgPileRef = new BlockReference(hxgCurrentInsertPoint, hxgBlockId);
                        modelSpace.AppendEntity(hxgPileRef);
                        transaction.AddNewlyCreatedDBObject(hxgPileRef, true);
                    }

                    // 轴线间距标注
                    string dimensionLayer = "C-W-TEXT";
                    CADMainView.CadUnits.CreateLayer(transaction, dimensionLayer, 7);
                    
                    double dimY = hxgInsertY - 1225;//标注lineY
                    // Adds gridCount - 1 dimensions, each between consecutive H-steel points i and
                    // i+1, so six points give five dimensions. With "插二跳一" and axle spacing 600
                    // they read 600, 1200, 600, 1200, 600.
                    for (int i = 0; i < gridCount - 1; i++)
                    {
                        double hxgCurrentX = hxgInsertX + hxgPositions[i];
                        double hxgCurrentY = hxgInsertY;
                        Point3d hxgCurrentInsertPoint = new Point3d(hxgCurrentX, hxgCurrentY, 0);

                        double hxgCurrentXNext = hxgInsertX + hxgPositions[i+1];
                        double hxgCurrentYNext = hxgInsertY;
                        Point3d hxgCurrentInsertPoint1 = new Point3d(hxgCurrentXNext, hxgCurrentYNext, 0);

                        // 创建标注线
                        var dimension = new RotatedDimension();
                        dimension.XLine1Point = hxgCurrentInsertPoint;
                        dimension.XLine2Point = hxgCurrentInsertPoint1;
                        // The text is placed midway between the two points, on the shared line at
                        // dimY.
                        dimension.DimLinePoint = new Point3d(
                            (hxgCurrentInsertPoint.X + hxgCurrentInsertPoint1.X) / 2,
                            dimY,
                            0
                        );
                        dimension.Rotation = 0;
                        // Uses the drawing's current dimension style, so arrow and text sizes
                        // follow that style.
                        dimension.DimensionStyle = db.Dimstyle;
                        dimension.Layer = dimensionLayer;
                        
                        modelSpace.AppendEntity(dimension);
                        transaction.AddNewlyCreatedDBObject(dimension, true);
                    }

                    // 1. 创建字体和标注样式
                    string textLayer = "C-W-TEXT";
                    CADMainView.CadUnits.CreateLayer(transaction, textLayer, 7); // 7=白色                   
                    // Repeats the Standard-or-current style lookup used for the H-steel leader.
                    var textStyleTable2 = transaction.GetObject(db.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;
                    ObjectId textStyleId2 = ObjectId.Null;
                    string styleName2 = "Standard";                    
                    if (textStyleTable2.Has(styleName2))
                        textStyleId2 = textStyleTable2[styleName2];
                    else
                        textStyleId2 = db.Textstyle;                    
                    double textHeight2 = 350.0;
                    double leaderLineLength2 = 2000.0;
                    double doglegLength2 = 500.0;

                    // 2. 先定义指引线起点和终点坐标
                    string jbzPileTypeDescription = GetJBZPileTypeDescription(jbzSelectedOption);
                    // pileCenterX - pileRadius equals startX, so this leader starts at the
                    // baseline's start x at pile-centre height. It ends 2000 mm above the pile's
                    // top edge, one radius to the right.
                    double pileCenterX = startX + pileRadius;
                    Point3d leaderStartPoint = new Point3d(pileCenterX - pileRadius, pileCenterY, 0);
                    Point3d leaderEndPoint2 = new Point3d(pileCenterX, pileCenterY + pileRadius + leaderLineLength2, 0);

                    // 3. 创建多重引线
                    MLeader mleader2 = new MLeader();
                    mleader2.SetDatabaseDefaults(db);
                    mleader2.ContentType = ContentType.MTextContent;
                    int leaderIndex2 = mleader2.AddLeader();
                    int lineIndex2 = mleader2.AddLeaderLine(leaderIndex2);
                    mleader2.AddFirstVertex(lineIndex2, leaderStartPoint);
                    mleader2.AddLastVertex(lineIndex2, leaderEndPoint2);
                    mleader2.LandingGap = 100.0;
                    mleader2.EnableLanding = true;
                    mleader2.EnableDogleg = true;
                    mleader2.DoglegLength = doglegLength2;
                    mleader2.ArrowSize = 100.0;
                    mleader2.TextAttachmentType = TextAttachmentType.AttachmentBottomOfBottom;
                    var btl2 = transaction.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    if (btl2.Has("_Dot"))
                        mleader2.ArrowSymbolId = btl2["_Dot"];
                    MText mtext2 = new MText();
                    // An unrecognised option leaves the type description empty. E.g. diameter 850,
                    // spacing 1200, option "3850" and length 18000 give "∅850@1200三轴搅拌桩" with
                    // "桩长=18.00m" on a second line.
                    mtext2.Contents = $"∅{pileDiameter}@{pileSpacing}{jbzPileTypeDescription}搅拌桩\\P桩长={pileLength / 1000:F2}m";
                    mtext2.TextHeight = textHeight2;
                    mtext2.Attachment = AttachmentPoint.TopCenter;
                    mtext2.TextStyleId = textStyleId2;
                    mleader2.MText = mtext2;
                    mleader2.Layer = textLayer;
                    modelSpace.AppendEntity(mleader2);
                    transaction.AddNewlyCreatedDBObject(mleader2, true);
                    
                    // 搅拌桩桩间距标注
                    string pileDimensionLayer = "C-W-TEXT";
                    CADMainView.CadUnits.CreateLayer(transaction, pileDimensionLayer, 7);
                    
                    // 计算第一个弧的中心位置偏移
                    double firstArcCenterOffset = GetJBZPileFirstArcCenterOffset(jbzSelectedOption);
                    double dimensionOffset = 800.0;
                    
                    // 标注线Y坐标 = 桩顶边线向上800mm
                    double pileDimLineY = pileCenterY + pileRadius + dimensionOffset;
                    
                    // 为每对相邻的桩创建标注
                    for (int i = 0; i < pileCount - 1; i++)
                    {
                        // 计算第i个和第i+1个桩中心的X坐标
                        double currentPileCenterX = startX + pileRadius + (i * pileSpacing) + firstArcCenterOffset - pileRadius;
                        // The +pileRadius and -pileRadius cancel, so each x equals startX + offset
                        // + i·spacing, the same x as the pile references. With five piles this
                        // gives four dimensions of pileSpacing each.
                        double nextPileCenterX = startX + pileRadius + ((i + 1) * pileSpacing) + firstArcCenterOffset - pileRadius;
                        
                        // 创建标注的起点和终点
                        Point3d dimPoint1 = new Point3d(currentPileCenterX, pileCenterY, 0);
                        Point3d dimPoint2 = new Point3d(nextPileCenterX, pileCenterY, 0);
                        
                        // 标注线位置
                        Point3d dimLinePoint = new Point3d((currentPileCenterX + nextPileCenterX) / 2, pileDimLineY, 0);
                        
                        // 创建标注
                        var dimension2 = new RotatedDimension();
                        dimension2.XLine1Point = dimPoint1;
                        dimension2.XLine2Point = dimPoint2;
                        dimension2.DimLinePoint = dimLinePoint;
                        dimension2.Rotation = 0; // 水平标注
                        dimension2.DimensionStyle = db.Dimstyle;
                        dimension2.Layer = pileDimensionLayer;

                        // 添加到模型空间
                        modelSpace.AppendEntity(dimension2);
                        transaction.AddNewlyCreatedDBObject(dimension2, true);
                    }

                    // 桩径标注
                    double dimOffset = 2000.0;
                    // The diameter dimension line sits at startX - 650 (−2000 + 1350), left of the
                    // first pile.
                    double dimX = startX - dimOffset + 1350;

                    // 计算标注线起点和终点
                    double dimLineStartY = pileCenterY - pileRadius;
                    double dimLineEndY = pileCenterY + pileRadius;

                    // 创建桩径标注
                    var dimension22 = new RotatedDimension();
                    // Both extension points share x = startX + radius and span from one radius
                    // below to one radius above the pile centre, so the vertical (π/2) dimension
                    // measures the diameter.
                    dimension22.XLine1Point = new Point3d(startX + pileRadius, dimLineStartY, 0);
                    dimension22.XLine2Point = new Point3d(startX + pileRadius, dimLineEndY, 0);
                    dimension22.DimLinePoint = new Point3d(dimX, pileCenterY, 0);
                    dimension22.Rotation = Math.PI/2; // 垂直标注
                    dimension22.DimensionStyle = db.Dimstyle;
                    dimension22.Layer = pileDimensionLayer;

                    // 添加到模型空间
                    modelSpace.AppendEntity(dimension22);
                    transaction.AddNewlyCreatedDBObject(dimension22, true);

                    // Commit happens only here, and all appended entities become permanent
                    // together.
                    transaction.Commit();

                    // The count in the message is the fixed pileCount of 5, which includes the
                    // position handed to CreateJBZPileBlock.
                    ed.WriteMessage($"\nSMW工法平面大样绘制完成，共{pileCount}个搅拌桩块引用");
                }
            }
            catch (System.Exception ex)
            {
                // An exception unwinds the using block before Commit, so nothing from this run is
                // kept; the error is shown in a WPF message box rather than in the editor.
                System.Windows.MessageBox.Show($"绘制SMW工法平面大样时发生错误: {ex.Message}", "错误", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            finally
            {
                // 释放文档锁
                if (docLock != null)
                {
                    // Released on every exit path, including the validation returns that happen
                    // before any transaction.
                    docLock.Dispose();
                }
            }
        }

        /// <summary>
        /// 根据钢材布置方式计算H型钢位置
        /// </summary>
        private List<int> CalculateHxgPositions(string steelArrangement, int pileCount, double axleSpacing, double pileSpacing)
        {
            // Returns pile indices rather than distances; a non-positive pileCount yields an empty
            // list.
            List<int> positions = new List<int>();
            
            if (pileCount <= 0)
                return positions;

            // Matching on the arrangement string is exact; any other value, including null, takes
            // the default branch, which repeats "插二跳一". With pileCount 7, "密插" gives 0–6, "插二跳一"
            // gives 0,1,3,4,6 and "插一跳一" gives 0,2,4,6.
            switch (steelArrangement)
            {
                // 密插（每根桩都插入）
                case "密插":
                    for (int i = 0; i < pileCount; i++)
                    {
                        positions.Add(i);
                    }
                    break;

                // 插二跳一（每三根桩插入两根）
                case "插二跳一":
                    for (int i = 0; i < pileCount; i++)
                    {
                        if (i % 3 != 2)
                            positions.Add(i);
                    }
                    break;
                                
                // 插一跳一（每隔一根桩插入一根）
                case "插一跳一":
                    for (int i = 0; i < pileCount; i += 2)
                    {
                        positions.Add(i);
                    }
                    break;

                default:
                    // 默认插二跳一
                    for (int i = 0; i < pileCount; i ++)
                    {
                        if (i % 3 != 2)
                            positions.Add(i);
                    }
                    break;
            }

            return positions;
        }

        /// <summary>
        /// 计算H型钢统计数据
        /// </summary>
        private string CalculateHxgStatistics(string steelArrangement, int totalPiles, int hxgCount, double axleSpacing)
        {
            // The rate is hxgCount as a percentage of totalPiles, and zero piles give 0 instead of
            // a division by zero; e.g. 5 of 7 prints "71.4%".
            double arrangementRate = totalPiles > 0 ? (double)hxgCount / totalPiles * 100 : 0;
            
            return $"布置方式: {steelArrangement}, 搅拌桩总数: {totalPiles}, " +
                   $"H型钢数量: {hxgCount}, 布置率: {arrangementRate:F1}%, " +
                   $"轴距: {axleSpacing}mm";
        }

        

        /// <summary>
        /// 获取搅拌桩桩型一半高度（根据选择的桩型）
        /// </summary>
        private double GetJBZPileHalfHeight(string selectedOption)
        {
            // Unknown options fall back to 250, the "2700" value; "3850", "4850" and "5850" share
            // 425.
            switch (selectedOption)
            {
                case "2700":
                    return 250.0;
                case "3650":
                    return 325.0;
                case "3850":
                    return 425.0;
                case "4850":
                    return 425.0;
                case "5850":
                    return 425.0;
                default:
                    return 250.0;
            }
        }

        /// <summary>
        /// 获取搅拌桩桩型类型描述
        /// </summary>
        private string GetJBZPileTypeDescription(string selectedOption)
        {
            // "3650" and "3850" share the label "三轴"; unknown options give an empty string, which
            // drops the type word from the pile leader text.
            switch (selectedOption)
            {
                case "2700":
                    return "双轴";
                case "3650":
                case "3850":
                    return "三轴";
                case "4850":
                    return "四轴";
                case "5850":
                    return "五轴";
                default:
                    return "";
            }
        }

        /// <summary>
        /// 获取搅拌桩块偏移量（根据选择的桩型）
        /// </summary>
        private double GetJBZPileFirstArcCenterOffset(string selectedOption)
        {
            // This offset positions both the first pile reference and the start of the
            // pile-spacing dimensions, so changing a value here moves both together. Unknown
            // options fall back to the "2700" value, 600.
            switch (selectedOption)
            {
                case "2700":
                    return 600.0;
                case "3650":
                    return 775.0;
                case "3850":
                    return 1025.0;
                case "4850":
                    return 1400.0;
                case "5850":
                    return 1625.0;
                default:
                    return 600.0;
            }
        }

        /// <summary>
        /// 根据桩型选项获取轴距
        /// </summary>
        private double GetAxleSpacingByPileType(string selectedOption)
        {
            // Unknown options fall back to 500, the "2700" value; the result is the step between
            // H-steel offsets and is also passed to CreateHxgPileBlock.
            switch (selectedOption)
            {
                case "2700":
                    return 500.0;
                case "3650":
                    return 450.0;
                case "3850":
                    return 600.0;
                case "4850":
                    return 650.0;
                case "5850":
                    return 600.0;
                default:
                    return 500.0;
            }
        }

        /// <summary>
        /// Returns exactly count x-offsets, the first always 0, which are added to the first
        /// H-steel x. With axleSpacing 600 and count 6, "密插" and any unmatched name give 0, 600, …,
        /// 3000, while "插一跳一" gives 0, 1200, …, 6000. "插二跳一" gives 0, 600, 1800, 2400, 3600, 4200.
        /// </summary>
        private List<double> CalculateHxgPositionsByMode(string steelArrangement, double axleSpacing, int count)
        {
            var positions = new List<double>();
            
            if (count <= 0)
                return positions;

            switch (steelArrangement)
            {
                case "密插":
                    for (int i = 0; i < count; i++)
                        positions.Add(i * axleSpacing);
                    break;
                    
                case "插二跳一":{
                    double currentPosition = 0.0;
                    int index = 0;
                    
                    // The loop runs until count offsets are collected; every third step (index % 3
                    // == 2) advances the position without adding it, which leaves a double-width
                    // gap.
                    while (positions.Count < count)
                    {
                        // 插入一组H型钢
                        if (index % 3 < 2) // 只在前两个位置插入
                            positions.Add(currentPosition);
                        
                        currentPosition += axleSpacing;
                        index++;
                    }
                    break;
                }
                case "插一跳一":
                    for (int i = 0; i < count; i++)
                        positions.Add(i * 2 * axleSpacing);
                    break;
                    
                default:
                    for (int i = 0; i < count; i++)
                        positions.Add(i * axleSpacing);
                    break;
            }

            return positions;
        }
    }
}
