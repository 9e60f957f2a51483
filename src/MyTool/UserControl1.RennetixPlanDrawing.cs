/*
 * Draws a plan-view detail of a steel pile wall into the active drawing's model space, using
 * values read from a RennetixInfo form. PerformRennetixPlanDrawing first checks that the three
 * block names are free and that the pile numbers parse, then asks for a base point. Inside one
 * transaction it lays out a 6000-unit beam, five pile positions spaced by rules chosen from the
 * two U sheet-pile type strings, the U sheet piles, spacing dimensions and MText leaders. The
 * first pile's blocks come from CadUnits.CreateRENNETIXPileBlock, and later piles reuse the H and
 * U1 definitions by ObjectId with copied attributes. The document stays locked for the whole run,
 * and the lock is released in finally, including on early returns and errors.
 */
using MyTool.sub_RennetixInfo;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using MyTool.CADMainView;
using System.Windows.Forms;
using System.Windows;

namespace MyTool
{
    /// <summary>
    /// UserControl1.xaml 的交互逻辑
    /// </summary>
    public partial class UserControl1 : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Validates the form values, asks for a point, then draws the RENNETIX plan detail: a 6000 mm
        /// beam line, five H-pile blocks, U sheet-pile blocks, spacing dimensions and MText
        /// leaders. Lengths are in drawing units treated as mm.
        /// </summary>
        private void PerformRennetixPlanDrawing(RennetixInfo window)
        {
            Autodesk.AutoCAD.DatabaseServices.Database db = CadUnits.CurDB();
            Autodesk.AutoCAD.EditorInput.Editor ed = CadUnits.CurEditor();

            // 获取当前活动文档
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // 重点设置用户交互界面焦点
            SetFocus(doc.Window.Handle);

            // Declared outside try so the finally block can release it; it stays null if
            // LockDocument throws, which the null-conditional Dispose below handles.
            Autodesk.AutoCAD.ApplicationServices.DocumentLock docLock = null;

            // Every early return inside this block exits through finally, so the lock is released.
            // No entity exists yet at those returns, because drawing starts only after the point
            // prompt.
            try
            {
                // 锁定文档以进行修改
                docLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument();

                // 获取块名
                string hBlockName = window.HBlockName;
                string u1BlockName = window.U1BlockName;
                string u2BlockName = window.U2BlockName;
                // Passed unchanged to every CreateRENNETIXPileBlock call below; it is not
                // validated here.
                string blockCenterText = window.BlockCenterText;

                // 检查块名是否存在
                if (CadUnits.IsBlockNameExists(ed, db, hBlockName))
                {
                    // The name checks run before any drawing, so a clash on any of the H, U1 or U2
                    // names stops the command with nothing added to the drawing.
                    ed.WriteMessage("H型钢块名称重复，请修改块名！ " + hBlockName);
                    return;
                }

                if (CadUnits.IsBlockNameExists(ed, db, u1BlockName))
                {
                    ed.WriteMessage("U1块名称重复，请修改块名！ " + u1BlockName);
                    return;
                }

                if (CadUnits.IsBlockNameExists(ed, db, u2BlockName))
                {
                    ed.WriteMessage("U2块名称重复，请修改块名！ " + u2BlockName);
                    return;
                }

                // 获取桩顶标高和桩长
                if (!double.TryParse(window.PileTopElevation.ToString(), out double pileTopElevation))
                {
                    // The elevation is only parsed, not range-checked: zero and negative values
                    // pass and go straight into the block creation calls.
                    ed.WriteMessage("桩顶标高值无效，请检查输入！ ");
                    return;
                }

                // Unlike the elevation, the pile length must be strictly positive. It feeds the
                // block data and, divided by 1000, the H leader label, so 18000 becomes 18.00m.
                if (!double.TryParse(window.PileLength.ToString(), out double pileLength) || pileLength <= 0)
                {
                    ed.WriteMessage("桩长值无效，请检查输入！ ");
                    return;
                }

                // 获取U型板桩桩长（单位：mm），若无或无效则使用默认值
                if (!double.TryParse(window.UTypePileLength.ToString(), out double uTypePileLength) || uTypePileLength <= 0)
                {
                    // A missing, unparsable, zero or negative value falls back to 16000 without
                    // any message, so the U leader labels then read 16.00m.
                    uTypePileLength = 16000; // 默认16m
                }

                // 获取桩间距（单位：mm，0表示未设置，使用默认值）
                double pileSpacing = window.PileSpacing;

                // 获取H型钢和U型板桩类型
                string hType = window.HTypeText;
                // If either type text is null, the Contains calls below throw, and the catch block
                // reports the exception with nothing drawn.
                string u1Type = window.UType1Text;
                string u2Type = window.UType2Text;

                // 判断U型板桩类型：1268 和 865
                bool u1Is1268 = u1Type.Contains("1268");
                // Detection is a plain substring test, so any text containing 1268 or 865 counts.
                // A text containing neither leaves both flags false for that side.
                bool u1Is865 = u1Type.Contains("865");
                bool u2Is1268 = u2Type.Contains("1268");
                bool u2Is865 = u2Type.Contains("865");

                // 判断模式
                bool isAlternating = (u1Is1268 && u2Is1268);
                // isAlternating means both sides are 1268 and isAlternating865 means both are 865.
                // These pair modes drive the spacing, the U offsets, which U blocks are placed and
                // the right-hand leader. A mixed 865/1268 combination sets neither flag.
                bool isAlternating865 = (u1Is865 && u2Is865);

                // 计算H型钢宽度
                double hSteelWidth = ParseHSteelWidth(hType);

                // 计算U型板桩高度
                double u1PileHeight = ParseUPileHeight(u1Type);
                double u2PileHeight = ParseUPileHeight(u2Type);

                // 获取插入点
                Autodesk.AutoCAD.Geometry.Point3d insertPoint = CadUnits.GetInsertPoint(ed, "请点击要插入HUW工法平面大样的位置");

                // 布置参数
                double totalWidth = 6000.0; // 总宽度6.0m
                // All geometry is placed relative to this picked point, including the fixed -170
                // pile offsets and the fixed X values of the mixed U blocks.
                double startX = insertPoint.X;
                // endX bounds only the beam. Pile positions come from the spacing list and can run
                // past it: with an H width of 400 and four 1600 gaps, the last pile lands at
                // startX + 6430.
                double endX = insertPoint.X + totalWidth;
                double startY = insertPoint.Y;

                // Everything added through tr is discarded if an exception escapes before Commit,
                // because disposing an uncommitted transaction aborts it.
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    // Model space is opened for write once, and every entity created below is
                    // appended to it.
                    BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                    // 绘制横梁（长边）
                    Point3d lineStart = new Point3d(startX, startY, 0);
                    Point3d lineEnd = new Point3d(endX, startY, 0);
                    Line beam = new Line(lineStart, lineEnd);
                    // The beam goes on layer 0, not on the C-W-TEXT layer that the dimensions and
                    // leaders use.
                    beam.Layer = "0";
                    btr.AppendEntity(beam);
                    tr.AddNewlyCreatedDBObject(beam, true);

                    // 在插入点绘制小正方形标记
                    double circleRadius = 50.0;
                    Point3d circleCenter = new Point3d(startX, startY, 0);

                    // 创建一个 PolyLine 来绘制正方形
                    Polyline square = new Polyline();
                    square.Closed = true; // 设置为闭合
                    // Each vertex is offset by circleRadius/2 = 25 in X and Y, so the marker is a
                    // 50 x 50 square centred on the picked point.
                    square.AddVertexAt(0, new Point2d(circleCenter.X - circleRadius / 2, circleCenter.Y - circleRadius / 2), 0, 0, 0); // 左下
                    square.AddVertexAt(1, new Point2d(circleCenter.X + circleRadius / 2, circleCenter.Y - circleRadius / 2), 0, 0, 0); // 右下
                    square.AddVertexAt(2, new Point2d(circleCenter.X + circleRadius / 2, circleCenter.Y + circleRadius / 2), 0, 0, 0); // 右上
                    square.AddVertexAt(3, new Point2d(circleCenter.X - circleRadius / 2, circleCenter.Y + circleRadius / 2), 0, 0, 0); // 左上

                    // 设置正方形的颜色属性
                    square.ColorIndex = 1; // 1 表示红色，2 表示黄色

                    btr.AppendEntity(square);
                    tr.AddNewlyCreatedDBObject(square, true);

                    // 桩数量：5根
                    int pileCount = 5;

                    // 根据U型板桩类型设置默认桩间距：1268为1600mm，865为1200mm，其他为1400mm
                    double defaultSpacing;

                    // 如果用户手动设置了桩间距，优先使用用户设置的值
                    if (pileSpacing > 0)
                    {
                        // Only a positive value counts as set; zero or a negative value falls
                        // through to the type-based defaults.
                        defaultSpacing = pileSpacing;
                    }
                    else if (isAlternating)
                    {
                        defaultSpacing = 1600; // 1268交叉布置的标准间距
                    }
                    else if (isAlternating865)
                    {
                        defaultSpacing = 1200; // 865交叉布置的标准间距
                    }
                    else
                    {
                        // For single or mixed types the two checks run in order and the U2 check
                        // overwrites the U1 result. U1 865 with U2 1268 gives 1600, U1 1268 with
                        // U2 865 gives 1200, and when neither type is recognised the value stays
                        // 1400.
                        defaultSpacing = 1400; // 默认
                        if (u1Is1268)
                        {
                            defaultSpacing = 1600; // 1268类型的标准间距
                        }
                        else if (u1Is865)
                        {
                            defaultSpacing = 1200; // 865类型的标准间距
                        }

                        if (u2Is1268)
                        {
                            defaultSpacing = 1600;
                        }
                        else if (u2Is865)
                        {
                            defaultSpacing = 1200;
                        }
                    }

                    // H型钢对齐点基准Y坐标
                    double hPileAlignY = startY + hSteelWidth / 2;
                    // H型钢插入点Y坐标：基准上移半个H型钢宽度
                    double hPileRowY = hPileAlignY + hSteelWidth * 0.5;
                    // U型板桩插入点Y坐标：基准上移半个H型钢宽度
                    double uPileRowY = hPileAlignY + hSteelWidth * 0.5;
                    // 第1根桩的X坐标
                    double firstPileX = startX - 170 + hSteelWidth / 2;

                    // 存储H型钢块和U1型板桩块的ObjectId，用于后续插入块参照
                    ObjectId hSteelBlockId = ObjectId.Null;
                    // Both stay ObjectId.Null unless the name is found in the block table after
                    // the first pile's blocks are created. A Null H id means piles 2 to 5 get no H
                    // reference, and a Null U1 id means no further U references.
                    ObjectId u1PileBlockId = ObjectId.Null;

                    // 生成桩间距数组
                    // 865交叉布置：桩距均为1200mm
                    // 1268交叉布置：桩距均为1600mm
                    // 865与1268混合布置：桩距按 1200mm 和 1600mm 交替
                    // 其他布置：桩距为 defaultSpacing 或用户设置值
                    List<double> pileSpacings = new List<double>();
                    // The pair and mixed branches use fixed numbers and ignore both the user
                    // spacing and defaultSpacing; only the last branch uses them. Every branch
                    // adds pileCount - 1 = 4 gaps.
                    if (isAlternating865)
                    {
                        for (int i = 0; i < pileCount - 1; i++)
                        {
                            pileSpacings.Add(1200.0);
                        }
                    }
                    else if (isAlternating)
                    {
                        for (int i = 0; i < pileCount - 1; i++)
                        {
                            pileSpacings.Add(1600.0);
                        }
                    }
                    else if (u1Is865 && u2Is1268)
                    {
                        for (int i = 0; i < pileCount - 1; i++)
                        {
                            // Gaps alternate starting with 1200, giving 1200, 1600, 1200, 1600, a
                            // total of 5600 from the first pile to the last.
                            pileSpacings.Add(i % 2 == 0 ? 1200.0 : 1600.0);
                        }
                    }
                    else if (u1Is1268 && u2Is865)
                    {
                        for (int i = 0; i < pileCount - 1; i++)
                        {
                            // Mirror of the branch above: 1600, 1200, 1600, 1200.
                            pileSpacings.Add(i % 2 == 0 ? 1600.0 : 1200.0);
                        }
                    }
                    else
                    {
                        // 统一使用用户设置的桩间距或默认值
                        for (int i = 0; i < pileCount - 1; i++)
                        {
                            // Here every gap is defaultSpacing, meaning the user's positive
                            // spacing or the type-based default, e.g. 1400 four times when no
                            // known type is found.
                            pileSpacings.Add(defaultSpacing);
                        }
                    }

                    // 计算每根桩的X坐标（从左向右累加桩间距）
                    List<double> pileXPositions = new List<double>();
                    // With H width w, firstPileX is startX - 170 + w/2. hPileAlignY is startY +
                    // w/2, and both the H and U insertion rows sit at startY + w; for w = 400 the
                    // first pile is at startX + 30 and the rows at startY + 400.
                    pileXPositions.Add(firstPileX);
                    for (int i = 0; i < pileSpacings.Count; i++)
                    {
                        // Positions accumulate the gaps from the first pile. With w = 400 and four
                        // 1600 gaps, the five X values are startX + 30, 1630, 3230, 4830 and 6430.
                        double nextPileX = pileXPositions[i] + pileSpacings[i];
                        pileXPositions.Add(nextPileX);
                    }

                    // Pile 0 creates the block definitions through CadUnits and places the first
                    // instances. Piles 1 to 4 insert references to those definitions by ObjectId.
                    for (int i = 0; i < pileCount; i++)
                    {
                        // 获取第i根桩的X坐标
                        double pileX = pileXPositions[i];

                        Point3d hPilePos = new Point3d(pileX, hPileRowY, 0);

                        // U型板桩相对H型钢的X偏移
                        double uPileOffsetX = 0;
                        if (!isAlternating && !isAlternating865)
                        {
                            uPileOffsetX = 170;
                        }
                        else if (isAlternating865)
                        {
                            uPileOffsetX = 850;
                        }
                        else if (isAlternating)
                        {
                            uPileOffsetX = 1250;
                        }
                        // The U X is pileX + w/2 plus 170 outside the pair modes, 850 for an 865
                        // pair or 1250 for a 1268 pair. A 1268 pair with w = 400 puts each U 1450
                        // to the right of its pile.
                        double uPileX = pileX + hSteelWidth / 2 + uPileOffsetX;
                        Point3d uPilePos = new Point3d(uPileX, uPileRowY, 0);

                        // 第1根桩需要创建块定义
                        if (i == 0)
                        {
                            // 创建H型钢块定义并插入
                            CadUnits.CreateRENNETIXPileBlock(doc, db, ed, hPilePos, hBlockName, blockCenterText,
                                "700", pileTopElevation, pileLength,
                                defaultSpacing, uTypePileLength, hType, "", double.NaN);

                            // 获取刚创建的块ID
                            BlockTable btTemp = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                            // After CreateRENNETIXPileBlock returns, the H definition is looked up
                            // by name in the block table read through tr; if the name is not
                            // there, hSteelBlockId stays Null.
                            if (btTemp.Has(hBlockName))
                            {
                                hSteelBlockId = btTemp[hBlockName];
                            }

                            if (isAlternating || isAlternating865)
                            {
                                // 交叉布置：创建U1型板桩块定义并插入
                                string u1SheetPileType = u1Is1268 ? "1268" : "865";
                                // For a pair, the U1 block receives the single type code (1268 or
                                // 865) plus the combined U1/U2 text, and is placed at the first
                                // pile's uPilePos.
                                string u1SheetPileCombo = u1Type + "/" + u2Type;
                                CadUnits.CreateRENNETIXPileBlock(doc, db, ed, uPilePos, u1BlockName, blockCenterText,
                                    u1SheetPileType, pileTopElevation, pileLength,
                                    defaultSpacing, uTypePileLength, "", u1SheetPileCombo, double.NaN);
                            }
                            else
                            {
                                // 非交叉布置：根据类型1和类型2交替布置U1和U2型板桩
                                if (u1Is865 && u2Is1268)
                                {
                                    // U1为865，U2为1268
                                    Point3d u1PilePos1 = new Point3d(startX - 170 + 1380 + 170, uPileRowY, 0);
                                    // The mixed layouts place four U blocks at fixed X offsets
                                    // from startX, where the -170 and +170 cancel. Here U1 sits at
                                    // startX + 1380 and startX + 4180, and U2 at startX + 2980 and
                                    // startX + 5780, none derived from the pile positions or the H
                                    // width.
                                    CadUnits.CreateRENNETIXPileBlock(doc, db, ed, u1PilePos1, u1BlockName, blockCenterText,
                                        "865", pileTopElevation, pileLength,
                                        defaultSpacing, uTypePileLength, "", u1Type, double.NaN);
                                    Point3d u2PilePos1 = new Point3d(startX - 170 + 2980 + 170, uPileRowY, 0);
                                    CadUnits.CreateRENNETIXPileBlock(doc, db, ed, u2PilePos1, u2BlockName, blockCenterText,
                                        "1268", pileTopElevation, pileLength,
                                        defaultSpacing, uTypePileLength, "", u2Type, double.NaN);
                                    Point3d u1PilePos2 = new Point3d(u1PilePos1.X + 2800, u1PilePos1.Y, 0);
                                    CadUnits.CreateRENNETIXPileBlock(doc, db, ed, u1PilePos2, u1BlockName, blockCenterText,
                                        "865", pileTopElevation, pileLength,
                                        defaultSpacing, uTypePileLength, "", u1Type, double.NaN);
                                    Point3d u2PilePos2 = new Point3d(u2PilePos1.X + 2800, u2PilePos1.Y, 0);
                                    CadUnits.CreateRENNETIXPileBlock(doc, db, ed, u2PilePos2, u2BlockName, blockCenterText,
                                        "1268", pileTopElevation, pileLength,
                                        defaultSpacing, uTypePileLength, "", u2Type, double.NaN);
                                }
                                else if (u1Is1268 && u2Is865)
                                {
                                    // U1为1268，U2为865
                                    Point3d u1PilePos1 = new Point3d(startX - 170 + 1780 + 170, uPileRowY, 0);
                                    // Same pattern with U1 moved to startX + 1780 and startX +
                                    // 4580, while U2 stays at startX + 2980 and startX + 5780.
                                    CadUnits.CreateRENNETIXPileBlock(doc, db, ed, u1PilePos1, u1BlockName, blockCenterText,
                                        "1268", pileTopElevation, pileLength,
                                        defaultSpacing, uTypePileLength, "", u1Type, double.NaN);
                                    Point3d u2PilePos1 = new Point3d(startX - 170 + 2980 + 170, uPileRowY, 0);
                                    CadUnits.CreateRENNETIXPileBlock(doc, db, ed, u2PilePos1, u2BlockName, blockCenterText,
                                        "865", pileTopElevation, pileLength,
                                        defaultSpacing, uTypePileLength, "", u2Type, double.NaN);
                                    Point3d u1PilePos2 = new Point3d(u1PilePos1.X + 2800, u1PilePos1.Y, 0);
                                    CadUnits.CreateRENNETIXPileBlock(doc, db, ed, u1PilePos2, u1BlockName, blockCenterText,
                                        "1268", pileTopElevation, pileLength,
                                        defaultSpacing, uTypePileLength, "", u1Type, double.NaN);
                                    Point3d u2PilePos2 = new Point3d(u2PilePos1.X + 2800, u2PilePos1.Y, 0);
                                    CadUnits.CreateRENNETIXPileBlock(doc, db, ed, u2PilePos2, u2BlockName, blockCenterText,
                                        "865", pileTopElevation, pileLength,
                                        defaultSpacing, uTypePileLength, "", u2Type, double.NaN);
                                }
                            }

                            // The U1 id is looked up in every mode, but later iterations use it
                            // only in the pair modes. A mixed layout therefore keeps exactly its
                            // four U blocks, and a combination that is neither pair nor mixed gets
                            // none.
                            if (btTemp.Has(u1BlockName))
                            {
                                u1PileBlockId = btTemp[u1BlockName];
                            }
                        }
                        else
                        {
                            // 使用ObjectId引入块定义插入
                            if (hSteelBlockId != ObjectId.Null)
                            {
                                // The reference reuses the definition created for pile 0 at this
                                // pile's position. It is appended to model space and registered
                                // with tr before its attributes are added.
                                BlockReference br = new BlockReference(hPilePos, hSteelBlockId);
                                btr.AppendEntity(br);
                                tr.AddNewlyCreatedDBObject(br, true);

                                BlockTableRecord btrHSteel = tr.GetObject(hSteelBlockId, OpenMode.ForRead) as BlockTableRecord;
                                // Each attribute definition in the block gets a matching attribute
                                // reference built with SetAttributeFromBlock and the reference's
                                // BlockTransform. The attributes take the definitions' values at
                                // this pile's position, and the as-cast null check skips entities
                                // that are not attribute definitions.
                                foreach (ObjectId id in btrHSteel)
                                {
                                    AttributeDefinition attDef = tr.GetObject(id, OpenMode.ForRead) as AttributeDefinition;
                                    if (attDef != null)
                                    {
                                        using (AttributeReference attRef = new AttributeReference())
                                        {
                                            attRef.SetAttributeFromBlock(attDef, br.BlockTransform);
                                            br.AttributeCollection.AppendAttribute(attRef);
                                            tr.AddNewlyCreatedDBObject(attRef, true);
                                        }
                                    }
                                }
                            }

                            // 布置U型板桩（仅在交叉布置模式下，且i<4）
                            if ((isAlternating || isAlternating865) && u1PileBlockId != ObjectId.Null && i < 4)
                            {
                                // With i limited to 1..3 here and one U placed for pile 0, a pair
                                // layout gets four U blocks, one to the right of each of the first
                                // four piles; the fifth pile has none.
                                BlockReference uBlock = new BlockReference(uPilePos, u1PileBlockId);
                                btr.AppendEntity(uBlock);
                                tr.AddNewlyCreatedDBObject(uBlock, true);

                                BlockTableRecord btrU = tr.GetObject(u1PileBlockId, OpenMode.ForRead) as BlockTableRecord;
                                // Attributes are copied exactly as for the H references above.
                                foreach (ObjectId id in btrU)
                                {
                                    AttributeDefinition attDef = tr.GetObject(id, OpenMode.ForRead) as AttributeDefinition;
                                    if (attDef != null)
                                    {
                                        using (AttributeReference attRef = new AttributeReference())
                                        {
                                            attRef.SetAttributeFromBlock(attDef, uBlock.BlockTransform);
                                            uBlock.AttributeCollection.AppendAttribute(attRef);
                                            tr.AddNewlyCreatedDBObject(attRef, true);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // 添加桩间距标注（横梁下方）
                    string dimensionLayerName = "C-W-TEXT";
                    // CadUnits.CreateLayer is given tr and colour index 7; the dimensions and all
                    // leaders go on this same layer.
                    CadUnits.CreateLayer(tr, dimensionLayerName, 7);

                    // 在横梁下方相隔300mm标注桩间距
                    double beamYCoord = startY - 300; // 横梁下方300mm
                    // Adds one horizontal dimension per gap, four in all. The extension points sit
                    // at startY - 300 under each pair of piles, and the dimension line sits at
                    // startY - 600, midway between the two piles.
                    for (int i = 0; i < pileCount - 1; i++)
                    {
                        double pileX1 = pileXPositions[i];
                        double pileX2 = pileXPositions[i + 1];
                        double spacing = pileSpacings[i];

                        // 创建桩间距标注
                        Point3d textStart = new Point3d(pileX1, beamYCoord, 0);
                        Point3d textEnd = new Point3d(pileX2, beamYCoord, 0);
                        // 尺寸线再向下偏移300mm
                        Point3d textPosition = new Point3d((pileX1 + pileX2) / 2, beamYCoord - 300, 0);

                        RotatedDimension spacingDim = new RotatedDimension();
                        spacingDim.XLine1Point = textStart;
                        spacingDim.XLine2Point = textEnd;
                        spacingDim.DimLinePoint = textPosition;
                        spacingDim.Rotation = 0;
                        // RotatedDimension with Rotation 0 measures along X, but the displayed
                        // text is overridden with the gap from pileSpacings formatted with no
                        // decimals, e.g. 1600.
                        spacingDim.DimensionText = string.Format("{0:F0}", spacing);
                        // Uses the drawing's current dimension style, so arrow and text sizes come
                        // from that style.
                        spacingDim.DimensionStyle = db.Dimstyle;
                        spacingDim.Layer = dimensionLayerName;

                        btr.AppendEntity(spacingDim);
                        tr.AddNewlyCreatedDBObject(spacingDim, true);
                    }

                    // 创建引线标注，表示型钢类型和桩长
                    string annotationLayerName = "C-W-TEXT";
                    CadUnits.CreateLayer(tr, annotationLayerName, 7);

                    // 获取文本样式
                    TextStyleTable ts = tr.GetObject(db.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;
                    ObjectId textStyleId = ObjectId.Null;
                    // Falls back to the database's current text style when no style named Standard
                    // exists.
                    if (ts.Has("Standard"))
                    {
                        textStyleId = ts["Standard"];
                    }
                    else
                    {
                        textStyleId = db.Textstyle;
                    }

                    // 设置标注参数
                    double textHeight = 350; // 文字高度
                    // landingGap serves as the dogleg length of every leader; the MLeader
                    // LandingGap property itself is set to 100.
                    double landingGap = 500; // 引线折线长度
                    double leaderOriginX = firstPileX; // 引线原点X坐标（第1根桩的X坐标）

                    // 左侧标识（H型钢）
                    Point3d leaderPoint1 = new Point3d(leaderOriginX, hPileAlignY, 0);
                    // 文字位置：向右偏移500，向下偏移1750
                    Point3d textPoint1 = new Point3d(leaderOriginX + 500, hPileAlignY - 1750, 0);

                    // The H leader's arrow sits at the first pile's X on hPileAlignY, and its text
                    // end is 500 to the right and 1750 below that point.
                    MLeader leftLeader = new MLeader();
                    leftLeader.SetDatabaseDefaults(db);
                    leftLeader.ContentType = ContentType.MTextContent;
                    int leftLeaderIndex = leftLeader.AddLeader();
                    int leftLeaderLine = leftLeader.AddLeaderLine(leftLeaderIndex);
                    leftLeader.AddFirstVertex(leftLeaderLine, leaderPoint1);
                    leftLeader.AddLastVertex(leftLeaderLine, textPoint1);
                    leftLeader.LandingGap = 100;
                    leftLeader.EnableLanding = true;
                    leftLeader.EnableDogleg = true;
                    leftLeader.DoglegLength = landingGap;
                    leftLeader.ArrowSize = 100;
                    leftLeader.TextAttachmentType = TextAttachmentType.AttachmentBottomOfBottom;

                    // 设置引线箭头类型
                    if (bt.Has("_Dot"))
                    {
                        // _Dot is looked up as a block in the drawing's block table, and the
                        // leader keeps its default arrow when no such block exists. The same check
                        // is repeated for every leader.
                        leftLeader.ArrowSymbolId = bt["_Dot"];
                    }

                    // 创建文本内容
                    MText leftText = new MText();
                    // \\P is the MText paragraph break, so type and length appear on two lines.
                    // The length is divided by 1000 and shown with two decimals, e.g. 18000
                    // becomes 18.00m.
                    leftText.Contents = hType + " H型钢\\P桩长=" + (pileLength / 1000.0).ToString("F2") + "m";
                    leftText.TextHeight = textHeight;
                    // TopCenter attachment hangs the text below the leader end, while the U labels
                    // use BottomCenter and sit above theirs.
                    leftText.Attachment = AttachmentPoint.TopCenter;
                    leftText.TextStyleId = textStyleId;
                    leftLeader.MText = leftText;
                    leftLeader.Layer = annotationLayerName;

                    btr.AppendEntity(leftLeader);
                    tr.AddNewlyCreatedDBObject(leftLeader, true);

                    // 右侧标识（U型板桩）
                    if (!isAlternating && !isAlternating865)
                    {
                        // 非交叉布置：分别标注U1和U2型板桩
                        double u1LabelX;
                        // This branch covers the mixed layouts and any combination that is neither
                        // both 1268 nor both 865.
                        double u2LabelX;
                        string u1LabelType;
                        string u2LabelType;

                        if (u1Is865 && u2Is1268)
                        {
                            // These X values match the first U1 and U2 blocks placed for the
                            // 865/1268 layout.
                            u1LabelX = startX - 170 + 1380 + 170;
                            u2LabelX = startX - 170 + 2980 + 170;
                            u1LabelType = u1Type;
                            u2LabelType = u2Type;
                        }
                        else
                        {
                            // Used for the 1268/865 layout and also for every other non-pair
                            // combination, in which no U blocks were drawn.
                            u1LabelX = startX - 170 + 1780 + 170;
                            u2LabelX = startX - 170 + 2980 + 170;
                            u1LabelType = u1Type;
                            u2LabelType = u2Type;
                        }

                        // U1引线箭头位置
                        double u1ArrowX = u1LabelX;
                        double u1ArrowY = uPileRowY;
                        // The arrow is moved left and down from the label X by a type-dependent
                        // amount: 600 and 219 for 865, 800 and 369 for 1268. An unrecognised type
                        // leaves it on the label X at row height.
                        if (u1Is865)
                        {
                            u1ArrowX -= 600;
                            u1ArrowY -= 219;
                        }
                        else if (u1Is1268)
                        {
                            u1ArrowX -= 800;
                            u1ArrowY -= 369;
                        }

                        Point3d u1ArrowPoint = new Point3d(u1ArrowX, u1ArrowY, 0);
                        // The U1 text sits 2000 above the row and the U2 text 1000 above it, so
                        // the two labels end at different heights.
                        Point3d u1TextPoint = new Point3d(u1LabelX, uPileRowY + 2000, 0);

                        MLeader u1Leader = new MLeader();
                        u1Leader.SetDatabaseDefaults(db);
                        u1Leader.ContentType = ContentType.MTextContent;
                        int u1LeaderIndex = u1Leader.AddLeader();
                        int u1LeaderLine = u1Leader.AddLeaderLine(u1LeaderIndex);
                        u1Leader.AddFirstVertex(u1LeaderLine, u1ArrowPoint);
                        u1Leader.AddLastVertex(u1LeaderLine, u1TextPoint);
                        u1Leader.LandingGap = 100;
                        u1Leader.EnableLanding = true;
                        u1Leader.EnableDogleg = true;
                        u1Leader.DoglegLength = landingGap;
                        u1Leader.ArrowSize = 100;
                        u1Leader.TextAttachmentType = TextAttachmentType.AttachmentBottomOfBottom;

                        if (bt.Has("_Dot"))
                        {
                            u1Leader.ArrowSymbolId = bt["_Dot"];
                        }

                        MText u1Text = new MText();
                        // Both U labels use the single uTypePileLength, so U1 and U2 always show
                        // the same length.
                        u1Text.Contents = u1LabelType + " U型板桩\\P桩长=" + (uTypePileLength / 1000.0).ToString("F2") + "m";
                        u1Text.TextHeight = textHeight;
                        u1Text.Attachment = AttachmentPoint.BottomCenter;
                        u1Text.TextStyleId = textStyleId;
                        u1Leader.MText = u1Text;
                        u1Leader.Layer = annotationLayerName;

                        btr.AppendEntity(u1Leader);
                        tr.AddNewlyCreatedDBObject(u1Leader, true);

                        // U2引线箭头位置
                        double u2ArrowX = u2LabelX;
                        double u2ArrowY = uPileRowY;
                        if (u2Is865)
                        {
                            u2ArrowX -= 600;
                            u2ArrowY -= 219;
                        }
                        else if (u2Is1268)
                        {
                            u2ArrowX -= 800;
                            u2ArrowY -= 369;
                        }

                        Point3d u2ArrowPoint = new Point3d(u2ArrowX, u2ArrowY, 0);
                        Point3d u2TextPoint = new Point3d(u2LabelX, uPileRowY + 1000, 0);

                        MLeader u2Leader = new MLeader();
                        u2Leader.SetDatabaseDefaults(db);
                        u2Leader.ContentType = ContentType.MTextContent;
                        int u2LeaderIndex = u2Leader.AddLeader();
                        int u2LeaderLine = u2Leader.AddLeaderLine(u2LeaderIndex);
                        u2Leader.AddFirstVertex(u2LeaderLine, u2ArrowPoint);
                        u2Leader.AddLastVertex(u2LeaderLine, u2TextPoint);
                        u2Leader.LandingGap = 100;
                        u2Leader.EnableLanding = true;
                        u2Leader.EnableDogleg = true;
                        u2Leader.DoglegLength = landingGap;
                        u2Leader.ArrowSize = 100;
                        u2Leader.TextAttachmentType = TextAttachmentType.AttachmentBottomOfBottom;

                        if (bt.Has("_Dot"))
                        {
                            u2Leader.ArrowSymbolId = bt["_Dot"];
                        }

                        MText u2Text = new MText();
                        u2Text.Contents = u2LabelType + " U型板桩\\P桩长=" + (uTypePileLength / 1000.0).ToString("F2") + "m";
                        u2Text.TextHeight = textHeight;
                        u2Text.Attachment = AttachmentPoint.BottomCenter;
                        u2Text.TextStyleId = textStyleId;
                        u2Leader.MText = u2Text;
                        u2Leader.Layer = annotationLayerName;

                        btr.AppendEntity(u2Leader);
                        tr.AddNewlyCreatedDBObject(u2Leader, true);
                    }
                    else
                    {
                        // 交叉布置时，标注第1根U型板桩
                        double u1PileOffsetX = 0;
                        // In the pair modes only the first U block is labelled, using the same
                        // offset that placed that block: 850 or 1250 past the first pile's half
                        // width.
                        if (isAlternating865)
                        {
                            u1PileOffsetX = 850;
                        }
                        else if (isAlternating)
                        {
                            u1PileOffsetX = 1250;
                        }

                        double rightTextX = firstPileX + hSteelWidth / 2 + u1PileOffsetX;
                        double rightTextY = uPileRowY;

                        // The arrow is pulled back the same way as the mixed labels: 600 and 219
                        // for an 865 pair, 800 and 369 for a 1268 pair.
                        if (isAlternating865)
                        {
                            rightTextX -= 600;
                            rightTextY -= 219;
                        }
                        else if (isAlternating)
                        {
                            rightTextX -= 800;
                            rightTextY -= 369;
                        }

                        // 创建MLeader
                        Point3d textPoint2 = new Point3d(rightTextX, rightTextY, 0); // 引线箭头起点（箭头位置）
                        // The text end lies 1000 above the U row, directly over the first U
                        // block's X.
                        Point3d leaderPoint2 = new Point3d(firstPileX + hSteelWidth / 2 + u1PileOffsetX, uPileRowY + 1000, 0); // 文本插入点

                        MLeader rightLeader = new MLeader();
                        rightLeader.SetDatabaseDefaults(db);
                        rightLeader.ContentType = ContentType.MTextContent;
                        int rightLeaderIndex = rightLeader.AddLeader();
                        int rightLeaderLine = rightLeader.AddLeaderLine(rightLeaderIndex);
                        rightLeader.AddFirstVertex(rightLeaderLine, textPoint2);
                        rightLeader.AddLastVertex(rightLeaderLine, leaderPoint2);
                        rightLeader.LandingGap = 100;
                        rightLeader.EnableLanding = true;
                        rightLeader.EnableDogleg = true;
                        rightLeader.DoglegLength = landingGap;
                        rightLeader.ArrowSize = 100;
                        rightLeader.TextAttachmentType = TextAttachmentType.AttachmentBottomOfBottom;

                        // 设置引线箭头类型
                        if (bt.Has("_Dot"))
                        {
                            rightLeader.ArrowSymbolId = bt["_Dot"];
                        }

                        // 创建文本内容
                        MText rightText = new MText();
                        // Inside this branch one of the pair flags is always true, so the label is
                        // always the combined U1/U2 text.
                        string u1PileType = (isAlternating || isAlternating865) ? u1Type + "/" + u2Type : u1Type;
                        rightText.Contents = u1PileType + " U型板桩\\P桩长=" + (uTypePileLength / 1000.0).ToString("F2") + "m";
                        rightText.TextHeight = textHeight;
                        rightText.Attachment = AttachmentPoint.BottomCenter;
                        rightText.TextStyleId = textStyleId;
                        rightLeader.MText = rightText;
                        rightLeader.Layer = annotationLayerName;

                        btr.AppendEntity(rightLeader);
                        tr.AddNewlyCreatedDBObject(rightLeader, true);
                    }

                    // Commit makes all entities added through tr permanent; the completion message
                    // follows only after it succeeds.
                    tr.Commit();

                    // pileCount is reported even when fewer H references were inserted because a
                    // block id was not found.
                    ed.WriteMessage(string.Format("\nHUW工法平面大样绘制完成，共{0}个单元", pileCount));
                }
            }
            catch (System.Exception e)
            {
                // Any exception thrown in the try block ends here, and only its message is
                // printed. By this point the using block has disposed the uncommitted transaction,
                // so its entities are gone.
                ed.WriteMessage("绘制过程中发生错误: " + e.Message);
            }
            finally
            {
                // Runs after early returns and exceptions as well, so the document lock is
                // released before the method returns.
                docLock?.Dispose();
                docLock = null;
            }
        }
    }
}
