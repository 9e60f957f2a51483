/*
 * Draws two pile details into the active AutoCAD drawing from values read off a GzzJbzInfo dialog.
 * The plan detail has a base line, a row of bored piles, a row of mixing piles above it, two
 * leader labels and dimensions. The section detail has both piles, elevation lines and symbols,
 * supports, slopes and soil layers. Both methods lock the active document for their whole run,
 * release the lock in finally, validate inputs and only then ask the user to pick a point. The
 * plan method commits everything in one transaction at the end, while the section method hands
 * each stage to a CadUnits helper inside its own try, so one failing stage is reported and the
 * later ones still run.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using MyTool.sub_GzzJbzInfo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MessageBox = System.Windows.MessageBox;
using Size = System.Windows.Size;

// 使用using别名来避免Application类型冲突
using ACadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using ACadCore = Autodesk.AutoCAD.ApplicationServices.Core.Application;
namespace MyTool
{
    public partial class UserControl1 : UserControl
    {
        /// <summary>
        /// Builds the plan detail relative to one picked point. Diameter, length and spacing must
        /// each be above zero, otherwise a message is written and nothing is drawn or prompted. The
        /// bored-pile and mixing-pile block definitions come from CadUnits create calls; the two
        /// loops below add block references at indices 1 to 4 of each row. Labels, dimensions and
        /// the base line are added to model space in the same transaction.
        /// </summary>
        private void PerformGzzPlanDrawing(sub_GzzJbzInfo.GzzJbzInfo window)
        {
            // 直接CAD操作代码，不创建新线程
            Database db = CADMainView.CadUnits.CurDB();
            Editor ed = CADMainView.CadUnits.CurEditor();
            // Both the document lock below and the window handle come from this active document,
            // so the drawing happens in whichever drawing is active when the command runs.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            // Hands the drawing window's handle to SetFocus before the point prompt further down.
            SetFocus(doc.Window.Handle);//设置当前界面的焦点

            // Declared outside the try so that finally can dispose it on every exit path,
            // including the early returns after failed validation.
            DocumentLock acLckDoc = null;

            // Any exception in here, including one from the point prompt or the CadUnits calls,
            // ends up in the message box below, and the lock is still released in finally.
            try
            {
                // 锁定文档，确保线程安全的方式访问CAD
                acLckDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument();

                // 获取参数值
                double pileDiameter = window.PileDiameter; // 桩径
                // Zero is rejected as well as negative values, and the check runs before the point
                // prompt, so a bad input never asks the user to click.
                if (pileDiameter <= 0)
                {
                    ed.WriteMessage("桩径值无效，请检查输入！");
                    return;
                }
                double pileLength = window.PileLengthValue; // 桩长
                if (pileLength <= 0)
                {
                    ed.WriteMessage("桩长值无效，请检查输入！");
                    return;
                }
                double pileSpacing = window.PileSpacing; // 桩间距
                if (pileSpacing <= 0)
                {
                    ed.WriteMessage("桩间距值无效，请检查输入！");
                    return;
                }

                // 让用户点击插入点，设置平面大样的左边起点
                Point3d insertPoint = CADMainView.CadUnits.GetInsertPoint(ed, "请点击要插入平面大样的位置");

                // 计算平面大样的起始和结束点
                double planLength = 6000;
                // The base line always runs 6000 drawing units to the right of the picked point,
                // whatever the pile count, diameter or spacing.
                double startX = insertPoint.X;
                double endX = insertPoint.X + planLength;
                // Every Y coordinate in the plan is derived from this base line, and the
                // bored-pile row is placed above it.
                double baseY = insertPoint.Y; // 基准Y坐标设为插入点Y

                // 绘制平面大样的直线 - 使用事务保存到图形数据库
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    // The block table is only read here; model space is opened for write because
                    // every new entity in this method is appended to it.
                    BlockTable bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord btr = trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                    // 绘制平面大样的直线
                    Point3d lineStart = new Point3d(startX, baseY, 0);
                    Point3d lineEnd = new Point3d(endX, baseY, 0);
                    // The base line is a plain Line on layer "0", not part of any pile block.
                    Line line = new Line(lineStart, lineEnd);
                    line.Layer = "0"; // 使用默认图层
                    btr.AppendEntity(line);
                    // AddNewlyCreatedDBObject hands the new entity to the transaction, so it is
                    // kept on Commit and discarded if the using block exits without one.
                    trans.AddNewlyCreatedDBObject(line, true);



                    // 打桩位置从左边线向右边移动桩直径的一半
                    double firstPileCenterX = startX + pileDiameter / 2;

                    // 桩的中心Y坐标位于基准线上方半个桩径处
                    double pileY = baseY + pileDiameter / 2;

                    // 桩数固定为5根
                    int pileCount = 5;

                    // 创建灌注桩块
                    string blockName = window.BlockName;
                    string centerText = window.BlockCenterText;
                    // The diameter, centre text and this top elevation go to the block creation
                    // call together with the length converted to metres and the spacing.
                    double pileTopElevation = window.PileTopElevation;

                    // 在当前位置插入块
                    // 从左边线的偏移点开始放置桩，确保桩的中心正确对应
                    double firstPileX = firstPileCenterX;
                    double firstPileY = pileY;
                    // The first centre sits half a diameter right of the picked X and half a
                    // diameter above the base line. For example, a pick at (0, 0) with diameter
                    // 800 gives (400, 400).
                    Point3d pileInsertPoint1 = new Point3d(firstPileX, firstPileY, 0);

                    // 先创建块定义（块的桩长以米计，pileLength 为毫米）
                    CADMainView.CadUnits.CreateZKZPileBlock(doc, db, ed, pileInsertPoint1, blockName, pileDiameter, centerText, pileTopElevation,
                                                           pileLength / 1000.0, pileSpacing);

                    // CreateZKZPileBlock is expected to add the definition and place the first
                    // pile itself; the loop below starts at 1 for that reason. If the definition
                    // is missing, this return leaves the using block without Commit, so the base
                    // line drawn above is discarded as well.
                    if (!bt.Has(blockName))
                    {
                        ed.WriteMessage("灌注桩块定义创建失败！");
                        return;
                    }

                    // 获取创建的灌注桩块定义
                    ObjectId blockId = bt[blockName];

                    // 使用块引用插入剩余4个桩
                    for (int i = 1; i < pileCount; i++)
                    {
                        // Pile centres step by pileSpacing from the first centre. Example: startX
                        // 0, diameter 800, spacing 1000 puts centres at 400, 1400, 2400, 3400 and
                        // 4400. With five piles and a spacing above about 1400 the row runs past
                        // the 6000 base line.
                        double pileX = firstPileCenterX + i * pileSpacing;
                        // All references share pileY, so the bored piles form one horizontal row
                        // resting on the base line.
                        Point3d blockInsertPoint = new Point3d(pileX, pileY, 0);

                        // 创建块引用
                        BlockReference blockRef = new BlockReference(blockInsertPoint, blockId);
                        btr.AppendEntity(blockRef);
                        // Each reference is appended and registered like the base line, so it is
                        // only saved by the single Commit at the end.
                        trans.AddNewlyCreatedDBObject(blockRef, true);
                    }
                    // 绘制搅拌桩平面大样
                    // 获取搅拌桩参数
                    double jbPilePileGap = window.PilePileGap; // 搅拌桩与灌注桩之间的间距值
                    string selectedOption = window.SelectedOption;
                    string jbBlockName = window.JBBlockName;
                    string jbBlockCenterText = window.JBBlockCenterText;
                    double jbPileLengthValue = window.JBPileLengthValue; // 搅拌桩长度
                    double jbPileDiameter = window.JBPileDiameter; // 搅拌桩直径
                    // The mixing-pile spacing comes from PileSpacingValue, a different window
                    // property from the PileSpacing used for the bored piles.
                    double jbPileSpacingValue = window.PileSpacingValue; // 搅拌桩间距

                    // 计算搅拌桩偏移距离：根据option参数
                    double jbPlanPileHalfDistance = GetJBZPileHalfHeight(selectedOption);
                    // 与截面大样保持完全一致的位置计算
                    double gPileBottomY = baseY + pileDiameter;     // 与截面大样一致
                    double gPileBottomYOffset = baseY + pileDiameter + jbPilePileGap;  // 与截面大样一致
                    // The mixing-pile row sits above the bored-pile row: bored-pile top edge at
                    // baseY + pileDiameter, then the gap, then half the mixing-pile plan height.
                    // Example: diameter 800, gap 200 and half height 425 give a centre 1425 above
                    // baseY. The section method lays the two piles out with the same gap, so
                    // changing one layout without the other makes the details disagree.
                    double jbPileCenterY = gPileBottomYOffset + jbPlanPileHalfDistance;  // 与截面大样一致
                    // The mixing piles reuse the bored-pile top elevation, so both rows are
                    // created with the same top level.
                    double jbPileTopElevation = window.PileTopElevation; // 桩顶标高
                    double jbPileBottomElevation = 0.0; // 桩底标高

                    // 计算搅拌桩位置（形成平面大样的第二行搅拌桩）
                    double jbFirstPileCenterX = startX + pileDiameter / 2; // 与灌注桩对应的X坐标


                    // 创建搅拌桩块 - 使用与灌注桩相同的方法
                    Point3d jbPileInsertPoint = new Point3d(jbFirstPileCenterX, jbPileCenterY, 0);

                    // 使用专门的搅拌桩平面图块创建方法，确保只创建平面图
                    CADMainView.CadUnits.CreateJBZPileBlock(doc, db, ed, jbPileInsertPoint, jbBlockName,
                                                           jbBlockCenterText, selectedOption, jbPileTopElevation,
                                                           jbPileLengthValue, jbPileSpacingValue, jbPileBottomElevation);

                    // Same rule as the bored piles: the create call places the first mixing pile
                    // and the loop adds the other four. A missing definition returns before
                    // Commit, so nothing from this plan is kept.
                    if (!bt.Has(jbBlockName))
                    {
                        ed.WriteMessage("搅拌桩块定义创建失败！");
                        return;
                    }

                    // 获取创建的搅拌桩块定义
                    ObjectId jbBlockId = bt[jbBlockName];

                    // 使用块引用插入剩余4个搅拌桩
                    for (int i = 1; i < pileCount; i++)
                    {
                        // The mixing piles step by their own spacing, not the bored-pile spacing,
                        // so the two rows line up only when both spacings are equal.
                        double jbPileX = jbFirstPileCenterX + i * jbPileSpacingValue;
                        // Every mixing pile uses the same jbPileCenterY, so the second row is also
                        // horizontal.
                        Point3d jbBlockInsertPoint = new Point3d(jbPileX, jbPileCenterY, 0);

                        // 创建搅拌桩块引用
                        BlockReference jbBlockRef = new BlockReference(jbBlockInsertPoint, jbBlockId);
                        btr.AppendEntity(jbBlockRef);
                        // Registered in the same transaction, so these references are lost
                        // together with everything else if a later step throws before Commit.
                        trans.AddNewlyCreatedDBObject(jbBlockRef, true);
                    }

                    // 创建图层并添加线条
                    string layerName = "C-W-TEXT"; // 设置图层名为C-W-TEXT
                    // The label leaders and all dimensions below are put on this layer, with
                    // colour index 7.
                    CADMainView.CadUnits.CreateLayer(trans, layerName, 7);//创建图层，白色


                    // 灌注桩--创建MLeader标注（第1个桩）
                    // 获取文本样式
                    TextStyleTable textStyleTable = trans.GetObject(db.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;
                    ObjectId textStyleId = ObjectId.Null;
                    string textStyleName = "Standard"; // 可以根据需要修改文本样式名称

                    // Falls back to the database's current text style when "Standard" is absent,
                    // so the text style id is never left null.
                    if (textStyleTable.Has(textStyleName))
                    {
                        // The style id found here is shared by both leader texts.
                        textStyleId = textStyleTable[textStyleName];
                    }
                    else
                    {
                        // 如果没有指定的文本样式，使用默认的
                        textStyleId = db.Textstyle;
                    }

                    // MLeader参数设置
                    double mleaderTextHeight = 350; // 文本高度
                    // The bored-pile leader ends this far below the base line, which is also below
                    // the 800 offset used for the bored-pile dimensions.
                    double mleaderHorizontalOffset = 1500; // 引线终点在基准线下方的距离
                    double mleaderDoglegLength = 500; // 折弯长度

                    // 第1个灌注桩的中心X坐标
                    double mleaderPileX = startX + pileDiameter / 2;

                    // MLeader引线：起点在第1个灌注桩左边缘，终点在基准线下方
                    Point3d mleaderStartPoint = new Point3d(mleaderPileX - pileDiameter / 2, pileY, 0);
                    // The leader starts at the left edge of the first pile, at its centre height,
                    // and ends below the base line under the pile centre. For example, a pick at
                    // (0, 0) with diameter 800 gives a start at (0, 400) and an end at (400,
                    // -1500).
                    Point3d mleaderEndPoint = new Point3d(mleaderPileX, baseY - mleaderHorizontalOffset, 0);

                    // 创建MLeader
                    MLeader pileLeader = new MLeader();
                    // Called before the explicit settings so that the layer, arrow and landing
                    // values set below are not replaced by database defaults.
                    pileLeader.SetDatabaseDefaults(db);
                    pileLeader.ContentType = ContentType.MTextContent;

                    // 添加引线
                    int pileLeaderIdx = pileLeader.AddLeader();
                    int pileLeaderLineIdx = pileLeader.AddLeaderLine(pileLeaderIdx);
                    pileLeader.AddFirstVertex(pileLeaderLineIdx, mleaderStartPoint);
                    // One leader with one line of two vertices: the first vertex is where the
                    // arrow points, the last is where the dogleg and text attach.
                    pileLeader.AddLastVertex(pileLeaderLineIdx, mleaderEndPoint);

                    // 设置折弯（短短线）
                    pileLeader.LandingGap = 100;
                    pileLeader.EnableLanding = true;
                    pileLeader.EnableDogleg = true;
                    // The landing gap is 100 and the dogleg is 500; the mixing-pile leader uses
                    // the same values.
                    pileLeader.DoglegLength = mleaderDoglegLength;

                    // 设置箭头
                    pileLeader.ArrowSize = 100;
                    // AttachmentBottomOfBottom is the text attachment type set on both leaders.
                    pileLeader.TextAttachmentType = TextAttachmentType.AttachmentBottomOfBottom;

                    // 设置箭头样式为单圆点
                    BlockTable arrowBlockTable = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    // The dot arrow is used only when the "_Dot" block already exists in the
                    // drawing; otherwise the default arrow stays.
                    if (arrowBlockTable.Has("_Dot"))
                    {
                        pileLeader.ArrowSymbolId = arrowBlockTable["_Dot"];
                    }

                    // 创建MText标注文本
                    MText pileText = new MText();
                    // The text is in metres while the inputs are in millimetres: 12000 becomes
                    // "桩长=12.00m". Diameter and spacing are printed as entered.
                    pileText.Contents = $"∅{pileDiameter}@{pileSpacing}钻孔灌注桩\\P桩长={pileLength / 1000:F2}m";
                    pileText.TextHeight = mleaderTextHeight;
                    pileText.Attachment = AttachmentPoint.TopCenter;
                    // The height is 350 and the attachment is top centre; the mixing-pile text
                    // repeats these settings.
                    pileText.TextStyleId = textStyleId; // 设置文本样式

                    // The MText is fully set up before it is assigned, so the leader receives the
                    // finished contents and style.
                    pileLeader.MText = pileText;

                    // 设置MLeader图层为C-W-TEXT
                    pileLeader.Layer = layerName;

                    // 将MLeader添加到模型空间
                    btr.AppendEntity(pileLeader);
                    // The bored-pile leader is registered outside the try below, so only the
                    // mixing-pile label can fail on its own without stopping the plan.
                    trans.AddNewlyCreatedDBObject(pileLeader, true);

                    // A failure while building the mixing-pile label is only reported; the
                    // transaction continues so the blocks and dimensions are still committed.
                    try
                    {
                        // 搅拌桩--创建搅拌桩的 MLeader 标注（第1个桩）
                        // 获取搅拌桩类型描述
                        string jbPileTypeDesc = GetJBZPileTypeDescription(selectedOption);

                        // Unlike the bored-pile leader, which points downward, this one rises 2000
                        // above the top edge of the mixing-pile row.
                        double jbMleaderRiseLength = 2000; // 引线终点在搅拌桩上方的距离
                        double jbMleaderDoglegLength = 500; // 折弯长度

                        // The X matches the first bored-pile centre; it is not adjusted by any
                        // mixing-pile offset.
                        double jbMleaderPileX = startX + pileDiameter / 2;

                        // MLeader起点：搅拌桩左边缘
                        Point3d jbMleaderStartPoint = new Point3d(jbMleaderPileX - jbPileDiameter / 2, jbPileCenterY, 0);

                        // MLeader引线终点：搅拌桩上方
                        Point3d jbMleaderEndPoint = new Point3d(jbMleaderPileX, jbPileCenterY + jbPlanPileHalfDistance + jbMleaderRiseLength, 0);

                        MLeader jbLeader = new MLeader();
                        jbLeader.SetDatabaseDefaults(db);
                        jbLeader.ContentType = ContentType.MTextContent;

                        // 添加引线
                        int jbLeaderIdx = jbLeader.AddLeader();
                        int jbLeaderLineIdx = jbLeader.AddLeaderLine(jbLeaderIdx);
                        jbLeader.AddFirstVertex(jbLeaderLineIdx, jbMleaderStartPoint);
                        // It runs from the left edge of the first mixing pile to a point above the
                        // row. For example, a centre Y of 1425 with half height 425 puts the end
                        // at 1425 + 425 + 2000 = 3850.
                        jbLeader.AddLastVertex(jbLeaderLineIdx, jbMleaderEndPoint);

                        // 设置折弯（短短线）
                        jbLeader.LandingGap = 100;
                        jbLeader.EnableLanding = true;
                        jbLeader.EnableDogleg = true;
                        jbLeader.DoglegLength = jbMleaderDoglegLength;

                        // 设置箭头
                        jbLeader.ArrowSize = 100;
                        jbLeader.TextAttachmentType = TextAttachmentType.AttachmentBottomOfBottom;

                        // 设置箭头样式为单圆点
                        if (arrowBlockTable.Has("_Dot"))
                        {
                            jbLeader.ArrowSymbolId = arrowBlockTable["_Dot"];
                        }

                        // 创建MText标注文本
                        MText jbText = new MText();
                        // The type text from GetJBZPileTypeDescription is placed between the
                        // spacing and the pile name. The length is treated as millimetres and
                        // printed in metres with two decimals.
                        jbText.Contents = $"∅{jbPileDiameter}@{jbPileSpacingValue}{jbPileTypeDesc}搅拌桩\\P桩长={jbPileLengthValue / 1000:F2}m";
                        jbText.TextHeight = mleaderTextHeight;
                        jbText.Attachment = AttachmentPoint.TopCenter;
                        // The text style is the same one the bored-pile label uses, whether it is
                        // "Standard" or the database's current style.
                        jbText.TextStyleId = textStyleId;

                        jbLeader.MText = jbText;
                        jbLeader.Layer = layerName; // 设置MLeader图层为C-W-TEXT
                        btr.AppendEntity(jbLeader);
                        trans.AddNewlyCreatedDBObject(jbLeader, true);
                    }
                    catch (System.Exception exMLabel)
                    {
                        // The error is only written to the editor; the dimensions below and the
                        // final Commit still run.
                        ed.WriteMessage($"\n搅拌桩MLeader标注创建失败: {exMLabel.Message}");
                    }

                    // 创建图层
                    string layerNameDim = "C-W-TEXT"; // 设置图层名为C-W-TEXT
                    CADMainView.CadUnits.CreateLayer(trans, layerNameDim, 7);//创建图层，白色

                    // 绘制灌注桩间距标注（水平标注，在灌注桩下方）
                    double jbPileDimensionOffset = 800; // 标注线与桩的距离
                    // Bored-pile dimensions sit 800 below the base line; the leader endpoint is
                    // 1500 below it, so label and dimensions do not overlap.
                    double pileDimensionY = baseY-jbPileDimensionOffset;
                    // 创建水平方向的线性标注
                    for (int i = 0; i < pileCount - 1; i++)
                    {
                        // 灌注桩间距标注
                        double pileLeftX = startX + pileDiameter / 2 + i * pileSpacing;
                        // Each bored-pile dimension spans two neighbouring centres, giving four
                        // dimensions for five piles. For example, pick X 0, diameter 800 and
                        // spacing 1000 give 400–1400 up to 3400–4400, each reading 1000.
                        double pileRightX = startX + pileDiameter / 2 + (i + 1) * pileSpacing;

                        Point3d pileDimXLine1Point = new Point3d(pileLeftX, pileY, 0);
                        Point3d pileDimXLine2Point = new Point3d(pileRightX, pileY, 0);
                        // The dimension line sits midway between the two centres at baseY - 800.
                        Point3d pileDimLinePoint = new Point3d((pileLeftX + pileRightX) / 2, pileDimensionY, 0);

                        // 创建线性标注
                        RotatedDimension pileDimension = new RotatedDimension();
                        pileDimension.XLine1Point = pileDimXLine1Point;
                        pileDimension.XLine2Point = pileDimXLine2Point;
                        pileDimension.DimLinePoint = pileDimLinePoint;
                        pileDimension.Rotation = 0; // 水平方向
                        // Dimensions use the drawing's current dimension style, so text size and
                        // arrows depend on the open drawing.
                        pileDimension.DimensionStyle = db.Dimstyle;
                        pileDimension.Layer = layerNameDim;

                        // 将标注添加到模型空间
                        btr.AppendEntity(pileDimension);
                        // Every dimension is registered in the transaction, so it is kept or lost
                        // together with the piles.
                        trans.AddNewlyCreatedDBObject(pileDimension, true);
                    }

                    // 绘制搅拌桩间距标注（水平标注，在搅拌桩上方）
                    double jbDimensionY = jbPileCenterY + jbPlanPileHalfDistance + jbPileDimensionOffset;
                    // The helper's offset is chosen by the selected option. The dimension line
                    // above sits 800 above the top edge of the mixing row, at jbPileCenterY + half
                    // height + 800.
                    double jbFirstPileOffset = GetJBZPileFirstArcCenterOffset(selectedOption); // 搅拌桩第一锅弧中心偏移

                    // 创建水平方向的线性标注
                    for (int i = 0; i < pileCount - 1; i++)
                    {
                        // 搅拌桩间距标注
                        double jbPileLeftCenterX = startX + pileDiameter / 2 + i * jbPileSpacingValue + jbFirstPileOffset-jbPileDiameter/2;
                        // The offset and the half diameter are added to both ends, so they only
                        // shift where the extension lines sit; the measured value is always
                        // jbPileSpacingValue. For example, offset 300, mixing diameter 850,
                        // spacing 600 and first centre 400 give 275–875.
                        double jbPileRightCenterX = startX + pileDiameter / 2 + (i + 1) * jbPileSpacingValue + jbFirstPileOffset-jbPileDiameter/2;

                        Point3d jbPileDimXLine1Point = new Point3d(jbPileLeftCenterX, jbPileCenterY, 0);
                        Point3d jbPileDimXLine2Point = new Point3d(jbPileRightCenterX, jbPileCenterY, 0);
                        // The extension points lie on the mixing-pile centre line, and the
                        // dimension line is above the row.
                        Point3d jbPileDimLinePoint = new Point3d((jbPileLeftCenterX + jbPileRightCenterX) / 2, jbDimensionY, 0);

                        // 创建线性标注
                        RotatedDimension jbPileDimension = new RotatedDimension();
                        jbPileDimension.XLine1Point = jbPileDimXLine1Point;
                        jbPileDimension.XLine2Point = jbPileDimXLine2Point;
                        jbPileDimension.DimLinePoint = jbPileDimLinePoint;
                        jbPileDimension.Rotation = 0; // 水平方向
                        jbPileDimension.DimensionStyle = db.Dimstyle;
                        jbPileDimension.Layer = layerNameDim;

                        // 将标注添加到模型空间
                        btr.AppendEntity(jbPileDimension);
                        trans.AddNewlyCreatedDBObject(jbPileDimension, true);
                    }

                    // 绘制垂直方向的尺寸标注（在左侧）
                    double dimensionOffset = 2000; // 标注线与桩的距离
                    double dimensionX = startX - dimensionOffset;

                    // 绘制灌注桩直径标注
                    {
                        // Measures the pile diameter from pileY ± pileDiameter/2, i.e. from baseY
                        // up to baseY + pileDiameter.
                        Point3d lengthDimXLine1Point = new Point3d(startX + pileDiameter / 2, pileY - pileDiameter / 2, 0);
                        Point3d lengthDimXLine2Point = new Point3d(startX + pileDiameter / 2, pileY + pileDiameter / 2, 0);
                        // Placed at startX - 650, beside the first bored pile.
                        Point3d lengthDimLinePoint = new Point3d(dimensionX + 1350, pileY, 0);

                        // 创建垂直方向的线性标注
                        RotatedDimension lengthDimension = new RotatedDimension();
                        lengthDimension.XLine1Point = lengthDimXLine1Point;
                        lengthDimension.XLine2Point = lengthDimXLine2Point;
                        lengthDimension.DimLinePoint = lengthDimLinePoint;
                        // A rotation of π/2 measures along Y, so these three dimensions report
                        // vertical distances.
                        lengthDimension.Rotation = Math.PI / 2; // 垂直方向（90度）
                        lengthDimension.DimensionStyle = db.Dimstyle;
                        lengthDimension.Layer = layerNameDim;

                        // 将标注添加到模型空间
                        btr.AppendEntity(lengthDimension);
                        trans.AddNewlyCreatedDBObject(lengthDimension, true);
                    }

                    // 绘制灌注桩与搅拌桩之间的间距标注
                    {
                        // From the top edge of the bored pile to the bottom edge of the
                        // mixing-pile row; this equals jbPilePileGap.
                        Point3d lengthDimXLine1Point = new Point3d(startX + pileDiameter / 2, baseY + pileDiameter, 0); // 灌注桩边线标注行参考线
                        Point3d lengthDimXLine2Point = new Point3d(startX + pileDiameter / 2, baseY + pileDiameter + jbPilePileGap, 0); // 搅拌桩边线标注行参考线
                        // Placed at startX - 1000 and halfway between the two edges, so it stands
                        // apart from the diameter and width dimensions at startX - 650.
                        Point3d lengthDimLinePoint = new Point3d(dimensionX + 1000, (baseY + pileDiameter + baseY + pileDiameter + jbPilePileGap) / 2, 0);

                        // 创建垂直方向的线性标注
                        RotatedDimension lengthDimension = new RotatedDimension();
                        lengthDimension.XLine1Point = lengthDimXLine1Point;
                        lengthDimension.XLine2Point = lengthDimXLine2Point;
                        lengthDimension.DimLinePoint = lengthDimLinePoint;
                        lengthDimension.Rotation = Math.PI / 2; // 垂直方向（90度）
                        lengthDimension.DimensionStyle = db.Dimstyle;
                        lengthDimension.Layer = layerNameDim;

                        // 将标注添加到模型空间
                        btr.AppendEntity(lengthDimension);
                        trans.AddNewlyCreatedDBObject(lengthDimension, true);
                    }

                    // 绘制搅拌桩宽度标注
                    {
                        Point3d lengthDimXLine1Point = new Point3d(startX + pileDiameter / 2, jbPileCenterY - jbPlanPileHalfDistance, 0); // 搅拌桩下边线标注行参考线
                        // The span is twice GetJBZPileHalfHeight for the selected option, i.e. the
                        // plan height of the mixing-pile row measured about its centre.
                        Point3d lengthDimXLine2Point = new Point3d(startX + pileDiameter / 2, jbPileCenterY + jbPlanPileHalfDistance, 0); // 搅拌桩上边线标注行参考线
                        Point3d lengthDimLinePoint = new Point3d(dimensionX + 1350, jbPileCenterY, 0);

                        // 创建垂直方向的线性标注
                        RotatedDimension lengthDimension = new RotatedDimension();
                        lengthDimension.XLine1Point = lengthDimXLine1Point;
                        lengthDimension.XLine2Point = lengthDimXLine2Point;
                        lengthDimension.DimLinePoint = lengthDimLinePoint;
                        lengthDimension.Rotation = Math.PI / 2; // 垂直方向（90度）
                        lengthDimension.DimensionStyle = db.Dimstyle;
                        lengthDimension.Layer = layerNameDim;

                        // 将标注添加到模型空间
                        btr.AppendEntity(lengthDimension);
                        trans.AddNewlyCreatedDBObject(lengthDimension, true);
                    }

                    // Everything above is saved in one commit; any exception before this point
                    // discards the whole plan.
                    trans.Commit();

                    // The count printed is the fixed pileCount, not a count of references actually
                    // added.
                    ed.WriteMessage($"\n灌注桩及搅拌桩平面大样绘制完成，共{pileCount}个灌注桩块引用，{pileCount}个搅拌桩块引用");
                }
            }
            catch (Exception ex)
            {
                // Errors from the whole plan end up in a WPF message box rather than the command
                // line.
                System.Windows.MessageBox.Show("绘制灌注桩平面大样时发生错误: " + ex.Message, "错误",
                                                System.Windows.MessageBoxButton.OK,
                                                System.Windows.MessageBoxImage.Error);
            }
            finally
            {
                // The lock is taken inside the try, so it can still be null if LockDocument threw.
                if (acLckDoc != null)
                {
                    // Disposing the lock hands the document back; it runs for returns and
                    // exceptions alike.
                    acLckDoc.Dispose();
                }
            }
        }



        /// <summary>
        /// Builds the section detail at a picked point, which is the centre of the bored pile at
        /// pile-top height. Input checks come first: both block names must be new, the diameter and
        /// length must be positive, the ground elevation must parse and the pit depth must not be
        /// negative. Then come the pile block, the mixing pile with its bottom marker, elevation
        /// lines, supports, slopes and soil layers, each stage inside its own try.
        /// </summary>
        private void PerformGzzJbzDrawing(sub_GzzJbzInfo.GzzJbzInfo window)
        {
            Database db = CADMainView.CadUnits.CurDB();
            Editor ed = CADMainView.CadUnits.CurEditor();
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            // As in the plan method, the drawing window's handle is passed to SetFocus before the
            // point prompt.
            SetFocus(doc.Window.Handle);

            DocumentLock acLckDoc = null;

            try
            {
                // Taken inside the try; the null-conditional dispose in finally covers the case
                // where this call throws.
                acLckDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument();

                string blockName = window.BlockName;
                // 1.0 参数校验
                if (CADMainView.CadUnits.IsBlockNameExists(ed, db, blockName))
                {
                    // A name that the helper reports as existing stops the whole method before any
                    // input is checked or any point is picked.
                    ed.WriteMessage($"块名称重复，请修改块名！ {blockName}");
                    return;
                }
                if (CADMainView.CadUnits.IsBlockNameExists(ed, db, window.JBBlockName))
                {
                    // The mixing-pile name is checked the same way, so both names must be new
                    // before anything is drawn.
                    ed.WriteMessage($"搅拌桩块名称重复，请修改块名！ {window.JBBlockName}");
                    return;
                }

                double pileDiameter = window.PileDiameter;
                if (pileDiameter <= 0) { ed.WriteMessage("桩径值无效，请检查输入！ "); return; }

                double pileTopElevation = window.PileTopElevation;
                double pileLength = window.PileLengthValue;

                double groundElevation;
                // GroundElevation is text; double.TryParse uses the current culture, and any value
                // that fails to parse ends the method with a message.
                if (!double.TryParse(window.GroundElevation, out groundElevation))
                {
                    ed.WriteMessage("地面标高值无效，请检查输入！");
                    return;
                }

                double foundationDepth = window.FoundationDepth;
                // Zero is allowed; the elevation stage below then leaves out the pit-bottom line,
                // symbol and text.
                if (foundationDepth < 0) { ed.WriteMessage("基坑深度值不能为负数，请检查输入！"); return; }

                // Equal elevations are only warned about; drawing goes on.
                if (Math.Abs(groundElevation - pileTopElevation) < 0.0001)
                {
                    // Equal elevations make totalOffset zero, so the ground line and the
                    // mixing-pile centre fall at the picked Y.
                    ed.WriteMessage($"警告：地面标高({groundElevation}m)与桩顶标高({pileTopElevation}m)相同，直线将绘制在桩顶标高位置！");
                }

                // Pile length is only validated here, after the elevation checks, but still before
                // the point prompt.
                if (pileLength <= 0) { ed.WriteMessage("桩长值无效，请检查输入！"); return; }

                string blockCenterText = window.BlockCenterText;
                Point3d insertPoint = CADMainView.CadUnits.GetInsertPoint(ed, "请点击要插入块的位置");

                // 灌注桩按绝对坐标插入
                CADMainView.CadUnits.CreateZKZSecPileBlock(ed, db, blockName, insertPoint, blockCenterText, pileTopElevation, pileLength, pileDiameter);

                // 3.0 锚定高程基准（与生成逻辑一致）
                double zkzBtmLeft = insertPoint.X - pileDiameter / 2.0;
                double zkzBtmRight = insertPoint.X + pileDiameter / 2.0;
                // The mixing pile lies left of the bored pile with the gap between them. For
                // example, pick X 0, diameter 800, gap 200 and mixing diameter 850 give bored
                // edges -400 and 400, mixing right edge -600 and left edge -1450.
                double jbPileRight = zkzBtmLeft - window.PilePileGap;      // 搅拌桩右边线
                double jbPileLeft = jbPileRight - window.JBPileDiameter;   // 搅拌桩左边线
                // This left edge anchors the elevation lines, slopes and soil layers below.
                double baseLeftX = jbPileLeft;
                // Math.Max keeps the right end on the bored pile even if inputs would place the
                // mixing pile further right.
                double baseRightX = Math.Max(zkzBtmRight, jbPileRight);    // 高程线基准右端

                // 统一高程基准Y位置
                double totalOffset = groundElevation - pileTopElevation;
                // Elevations are in metres and drawing lengths in millimetres, hence the factor
                // 1000. For example, ground 5.0 and pile top 3.5 put the ground level 1500 above
                // the picked Y.
                double targetYForDrawing = insertPoint.Y + totalOffset * 1000.0;

                // ==========================================================================
                // 【阶段1】绘制搅拌桩
                // ==========================================================================
                try
                {
                    string jbBlockName = window.JBBlockName;

                    double jbPileDiameter = window.JBPileDiameter;
                    // A return here leaves the whole method: the bored pile stays, stages 2 to 5
                    // and the final message are skipped, and finally still releases the lock.
                    if (jbPileDiameter <= 0) { ed.WriteMessage("搅拌桩径值无效，请检查输入！ "); return; }

                    double jbPileLength = window.JBPileLengthValue;
                    // The same applies to a mixing-pile length of zero or below.
                    if (jbPileLength <= 0) { ed.WriteMessage("搅拌桩长值无效，请检查输入！ "); return; }

                    string jbBlockCenterText = window.JBBlockCenterText;
                    double pilePileGap = window.PilePileGap;

                    // --------------------------------------------------
                    // 搅拌桩以灌注桩左边线为几何基准计算绝对坐标
                    // --------------------------------------------------

                    // 1. 左侧坐标轴（X）
                    double jbCenterX = jbPileLeft + jbPileDiameter / 2.0;

                    // 2. Y 轴坐标
                    double jbCenterY = targetYForDrawing;

                    // 插入点 = 搅拌桩中心
                    Point3d jbPileInsertPoint = new Point3d(jbCenterX, jbCenterY, insertPoint.Z);

                    // --------------------------------------------------
                    // 绘图
                    // --------------------------------------------------
                    CADMainView.CadUnits.CreateJBZSecPileBlock(
                        ed,
                        db,
                        jbBlockName,
                        jbPileInsertPoint,
                        jbBlockCenterText,
                        pileTopElevation,
                        jbPileLength,
                        jbPileDiameter
                    );

                    // --------------------------------------------------
                    // 绘制搅拌桩底标高标识线 + 数值
                    // --------------------------------------------------
                    if (jbPileLength > 0)
                    {
                        try
                        {
                            // Y = 中心 - 长度
                            double pileBottomY = jbCenterY - jbPileLength;

                            // 计算标高数值：地面标高 - 桩长(mm→m)
                            double bottomValue = groundElevation - (jbPileLength / 1000.0);

                            // 直线范围：从搅拌桩左边线开始向左延伸1500mm
                            double lineStartX = jbPileLeft - 1500.0;
                            double lineEndX = jbPileLeft;

                            Point3d lineStart = new Point3d(lineStartX, pileBottomY, insertPoint.Z);
                            // Both points use the picked Z, unlike the slope and soil insert
                            // points, which use 0.
                            Point3d lineEnd = new Point3d(lineEndX, pileBottomY, insertPoint.Z);

                            // 绘制直线
                            using (Transaction trans = db.TransactionManager.StartTransaction())
                            {
                                BlockTable bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                                BlockTableRecord btr = trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                                Line line = new Line(lineStart, lineEnd);
                                line.Layer = "0";

                                btr.AppendEntity(line);
                                trans.AddNewlyCreatedDBObject(line, true);
                                // This line has its own transaction and is committed at once, so
                                // it stays even if the elevation marker below throws.
                                trans.Commit();
                            }

                            // 以直线左端点作为标高数值插入点
                            string elevationText = bottomValue.ToString("F2");
                            Point3d elevInsertPoint = new Point3d(lineStartX, pileBottomY, insertPoint.Z);

                            // 创建标高标识
                            CADMainView.CadUnits.CreateElevation(doc, db, ed, elevInsertPoint, elevationText);
                        }
                        catch (Exception ex)
                        {
                            // A failure in the marker is caught here, so the mixing pile itself is
                            // not reported as failed.
                            ed.WriteMessage($"绘制搅拌桩底标高标识时发生错误: {ex.Message}");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any other mixing-pile error is caught here; control then moves on to the
                    // elevation stage.
                    ed.WriteMessage($"绘制搅拌桩时发生错误: {ex.Message}");
                }

                // ==========================================================================
                // 【阶段2】绘制高程直线与标高符号
                // ==========================================================================
                double spitelength = baseRightX - baseLeftX;

                // Diameter receives the combined width from the mixing-pile left edge to the
                // bored-pile right edge, while ActualPileDiameter carries the real bored-pile
                // diameter. In the example above the width is 400 - (-1450) = 1850. The symbol
                // block names are built from the bored-pile name, and a false result is only
                // reported.
                if (!CADMainView.CadUnits.DrawElevationLinesAndSymbolsModular(
                    new CADMainView.CadUnits.ElevationDrawingParams
                    {
                        Db = db,
                        InsertPoint = insertPoint,
                        PileTopElevation = pileTopElevation,
                        GroundElevation = groundElevation,
                        FoundationDepth = foundationDepth,
                        Diameter = spitelength,
                        PileLength = pileLength,
                        LineLength = 5000.0,
                        GroundSymbolBlockName = "GroundSymbol_" + blockName,
                        PitBottomSymbolBlockName = "PitBottomSymbol_" + blockName,
                        LayerName = "0",
                        DrawGroundLine = true,
                        DrawGroundSymbol = true,
                        DrawPitBottomLine = foundationDepth > 0,
                        DrawPitBottomSymbol = foundationDepth > 0,
                        DrawGroundElevationText = true,
                        DrawPitBottomElevationText = foundationDepth > 0,
                        DrawPileBottomSymbol = false,
                        DrawPileBottomElevationText = true,
                        DrawDimensions = true,
                        EnableDebug = true,
                        ActualPileDiameter = pileDiameter,
                        DrawJBPileDimension = true,
                        JBPileDiameter = window.JBPileDiameter,
                        JBPileLength = window.JBPileLengthValue,
                        JBLeftEdge = baseLeftX,
                        JBRightEdge = jbPileRight,
                        ActualPileRightEdge = zkzBtmRight
                    }))
                {
                    // Only a message is written; supports, slopes and soil layers are still drawn.
                    ed.WriteMessage("绘制标高直线和符号失败！");
                }

                // ==========================================================================
                // 【阶段3】绘制支撑
                // ==========================================================================
                try
                {
                    int selectedProfileId = window.SelectedProfileId;
                    // -1 means no profile was selected; only the support stage is skipped.
                    if (selectedProfileId == -1)
                    {
                        // The missing profile is only reported; the slope and soil stages still
                        // run.
                        ed.WriteMessage("\n错误: 未选择剖面！");
                    }
                    else
                    {
                        // Supports start at the right edge of the bored pile at pile-top height.
                        Point3d supportInsertPoint = new Point3d(zkzBtmRight, insertPoint.Y, insertPoint.Z);
                        // databaseManager is handed straight to the helper along with the selected
                        // profile and both elevations.
                        CADMainView.CadUnits.CreateSupportBeam(
                            doc,
                            db,
                            ed,
                            supportInsertPoint,
                            selectedProfileId,
                            groundElevation,
                            pileTopElevation,
                            databaseManager
                        );
                    }
                }
                catch (Exception ex)
                {
                    // A support failure is reported without stopping the later stages.
                    ed.WriteMessage($"绘制支撑时发生错误: {ex.Message}");
                }

                // ==========================================================================
                // 【阶段4】绘制放坡
                // ==========================================================================
                try
                {
                    List<SlopeInfo> slopeInfoList = window.SlopeInfoList;
                    // A null or empty slope list skips this stage with no message.
                    if (slopeInfoList != null && slopeInfoList.Count > 0)
                    {
                        double slopeStartX = baseLeftX;                  // 搅拌桩左边线
                        // The slopes start at the ground level and at the left edge of the mixing
                        // pile, the same anchor the elevation stage uses.
                        double slopeStartY = targetYForDrawing;          // 与高程线同 Y 基准

                        Point3d slopeStartPoint = new Point3d(slopeStartX, slopeStartY, 0);

                        List<CADMainView.CadUnits.SlopeData> slopeDatas = new List<CADMainView.CadUnits.SlopeData>();
                        foreach (var s in slopeInfoList)
                        {
                            // Slope sizes come in metres and are converted to millimetres for
                            // drawing.
                            slopeDatas.Add(new CADMainView.CadUnits.SlopeData
                            {
                                SlopeHeight = s.SlopeHeight * 1000.0,
                                SlopeWidth = s.SlopeWidth * 1000.0,
                                PlatformWidth = s.PlatformWidth * 1000.0
                            });
                        }

                        // baseRightX is passed along with the start point, so the slope helper
                        // receives the bored-pile right edge as well.
                        CADMainView.CadUnits.DrawSlope(db, slopeDatas, slopeStartPoint, true, 800.0, 3, baseRightX);
                        // The count reports the number of SlopeData entries passed in, one per
                        // input row.
                        ed.WriteMessage($"\n放坡绘制完成，共{slopeDatas.Count}级放坡");
                    }
                }
                catch (Exception ex)
                {
                    ed.WriteMessage($"绘制放坡时发生错误: {ex.Message}");
                }

                // ==========================================================================
                // 【阶段5】绘制土层
                // ==========================================================================
                try
                {
                    List<SoilLayer> soilLayers = window.SoilLayers;
                    string soilBlockName = window.SoilBlockName;

                    // Soil layers need both a non-empty list and a block name; otherwise the stage
                    // is silently skipped.
                    if (soilLayers != null && soilLayers.Count > 0 && !string.IsNullOrEmpty(soilBlockName))
                    {
                        // Soil layers share the slope anchor: the mixing-pile left edge at
                        // ground-level Y.
                        Point3d soilInsertPoint = new Point3d(baseLeftX, targetYForDrawing, 0);

                        // The ground elevation is passed in metres alongside the drawing anchor.
                        CADMainView.CadUnits.DrawSoilLayersForGzzJbz(
                            db,
                            ed,
                            soilBlockName,
                            soilInsertPoint,
                            groundElevation,
                            soilLayers
                        );
                    }
                }
                catch (Exception ex)
                {
                    // As with the other stages, a soil failure is only reported.
                    ed.WriteMessage($"绘制土层时发生错误: {ex.Message}");
                }

                // Printed after every stage that was reached, even when some of them reported
                // errors; the early returns skip it.
                ed.WriteMessage("\n灌注桩和搅拌桩绘制完成");
            }
            catch (Exception ex)
            {
                // Errors thrown outside the stage blocks are caught here, including ones from the
                // block creation call and the point prompt.
                ed.WriteMessage($"绘制过程中发生错误: {ex.Message}");
            }
            finally
            {
                // The lock is released on every path, including the early returns inside the
                // stages.
                acLckDoc?.Dispose();
            }
        }
    }
}
