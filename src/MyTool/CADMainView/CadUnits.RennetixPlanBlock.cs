/*
 * Builds the HUW pile block definition in the drawing's block table and places references to it in
 * model space. CreateRENNETIXPileBlock reuses a definition that already has the given name.
 * Otherwise it draws the outline chosen by selectedOption ("700", "1268" or "865"), then adds a
 * centred label and hidden attribute definitions for top elevation, bottom elevation, spacing and
 * the optional steel types. CopyRENNETIXPileBlock only inserts another reference to an existing
 * definition and overwrites three attribute values, so the named block must already be defined.
 * Each method does all of its work in one transaction, which is committed at the end or aborted
 * after an error is written to the editor.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using DBObject = Autodesk.AutoCAD.DatabaseServices.DBObject;
using Line = Autodesk.AutoCAD.DatabaseServices.Line;

using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Exception = System.Exception;
using TextBox = System.Windows.Forms.TextBox;


namespace MyTool.CADMainView
{
    /// <summary>
    /// 提供CAD绘图操作的静态工具类，包含创建和管理CAD图形块（围檩、栈桥、钢板桩等）的方法
    /// </summary>
    /// <remarks>
    /// 本类主要处理：
    /// 1. CAD图层的创建与管理
    /// 2. 图形实体的创建与配置
    /// 3. 属性块的定义与填充
    /// 4. AutoCAD事务处理机制
    /// </remarks>
    internal partial class CadUnits
    {
        #region HUW钢板桩绘图

        /// <summary>
        /// 创建HUW钢板桩图形（块定义和图纸实据）
        /// </summary>
        /// <param name="doc">当前CAD文档</param>
        /// <param name="db">数据库</param>
        /// <param name="ed">命令行编辑器</param>
        /// <param name="coordinate">插入坐标</param>
        /// <param name="name">块名</param>
        /// <param name="centerText">块中心文字</param>
        /// <param name="selectedOption">选定方案类型（700/1268/865）</param>
        /// <param name="pileTopElevation">桩顶标高</param>
        /// <param name="pileLength">桩长</param>
        /// <param name="pileSpacing">桩间距</param>
        /// <param name="uTypePileLength">U型板桩长度</param>
        /// <param name="hTypeText">H型钢类型（可选）</param>
        /// <param name="uTypeText">U型板桩类型（可选）</param>
        /// <param name="mirrorLineY">镜像线Y坐标（可选）</param>
        public static void CreateRENNETIXPileBlock(Document doc, Database db, Editor ed, Point3d coordinate, string name,
            string centerText, string selectedOption, double pileTopElevation, double pileLength, double pileSpacing,
            double uTypePileLength, string hTypeText = "", string uTypeText = "", double mirrorLineY = double.NaN)
        {
            // One transaction covers the whole method, so the definition, its entities and the
            // inserted reference are committed together or not at all.
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                try
                {
                    // The block table is opened for read and is upgraded only if a new definition
                    // has to be added.
                    BlockTable acBlkTbl = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    ObjectId blkDefId = ObjectId.Null;
                    // An existing definition with this name is reused as it stands. Its geometry
                    // and default attribute values are not rebuilt from the current arguments.
                    if (acBlkTbl.Has(name))
                        blkDefId = acBlkTbl[name];
                    else
                    {
                        // The new record gets its name before it is added, because the block table
                        // indexes records by name.
                        BlockTableRecord btr = new BlockTableRecord();
                        btr.Name = name;
                        string layerNamePile = "HUW桩";
                        // The pile layer is created before any entity is assigned to it. Every
                        // outline entity below goes on this layer.
                        CreateLayer(trans, layerNamePile, 3);
                        // Adding a record changes the block table, so the table must be open for
                        // write first.
                        acBlkTbl.UpgradeOpen();
                        blkDefId = acBlkTbl.Add(btr);
                        trans.AddNewlyCreatedDBObject(btr, true);
                        var originalIds = new List<ObjectId>();
                        #region Module_HW构件块

                        // HUW桩
                        switch (selectedOption)
                        {
                            // The variables addLine and addArc are declared here, but every switch
                            // section shares one scope. The other cases assign them again instead
                            // of declaring them, because this assignment does not run when "1268"
                            // or "865" is selected. A value matching no case draws no outline, but
                            // the label and attributes are still added.
                            case "700":
                                // 本地 helper：使用当前 btr 与 trans（与其他处保持一致）
                                Action<double, double, double, double> addLine = (x1, y1, x2, y2) =>
                                {
                                    var l = new Line(new Point3d(x1, y1, 0), new Point3d(x2, y2, 0));
                                    l.Layer = layerNamePile;
                                    btr.AppendEntity(l);
                                    trans.AddNewlyCreatedDBObject(l, true);
                                    originalIds.Add(l.ObjectId);
                                };

                                // Angles are given in degrees and converted to radians for Arc.
                                // The arc runs counterclockwise from start to end, so a start
                                // larger than the end gives an arc that passes through 0°.
                                Action<double, double, double, double, double> addArc = (cx, cy, r, startDeg, endDeg) =>
                                {
                                    var a = new Arc(new Point3d(cx, cy, 0), Vector3d.ZAxis, r, startDeg * Math.PI / 180.0, endDeg * Math.PI / 180.0);
                                    a.Layer = layerNamePile;
                                    btr.AppendEntity(a);
                                    trans.AddNewlyCreatedDBObject(a, true);
                                    originalIds.Add(a.ObjectId);
                                };

                                // 腹板轮廓
                                var polyline = new Polyline();
                                // The profile is one closed polyline: flanges 300 wide (x from
                                // -150 to 150) and 24 thick, a web 13 thick (x from -6.5 to 6.5),
                                // and a total depth of 700.
                                polyline.Layer = layerNamePile;
                                polyline.Closed = true;
                                int pIdx = 0;
                                // The vertices run clockwise from the lower-left corner. The bulge
                                // on a vertex shapes the segment that leads to the next vertex.
                                polyline.AddVertexAt(pIdx++, new Point2d(-150, -676), 0, 0, 0);
                                // A bulge of 0.41421356 is tan(22.5°), which makes a 90° arc. From
                                // (-34.5,-676) to (-6.5,-648) that is a quarter-circle fillet of
                                // radius 28 between flange and web.
                                polyline.AddVertexAt(pIdx++, new Point2d(-34.5, -676), 0.41421356, 0, 0);
                                polyline.AddVertexAt(pIdx++, new Point2d(-6.5, -648), 0, 0, 0);
                                polyline.AddVertexAt(pIdx++, new Point2d(-6.5, -52), 0.41421356, 0, 0);
                                polyline.AddVertexAt(pIdx++, new Point2d(-34.5, -24), 0, 0, 0);
                                polyline.AddVertexAt(pIdx++, new Point2d(-150, -24), 0, 0, 0);
                                polyline.AddVertexAt(pIdx++, new Point2d(-150, 0), 0, 0, 0);
                                polyline.AddVertexAt(pIdx++, new Point2d(150, 0), 0, 0, 0);
                                polyline.AddVertexAt(pIdx++, new Point2d(150, -24), 0, 0, 0);
                                polyline.AddVertexAt(pIdx++, new Point2d(34.5, -24), 0.41421356, 0, 0);
                                polyline.AddVertexAt(pIdx++, new Point2d(6.5, -52), 0, 0, 0);
                                polyline.AddVertexAt(pIdx++, new Point2d(6.5, -648), 0.41421356, 0, 0);
                                polyline.AddVertexAt(pIdx++, new Point2d(34.5, -676), 0, 0, 0);
                                polyline.AddVertexAt(pIdx++, new Point2d(150, -676), 0, 0, 0);
                                polyline.AddVertexAt(pIdx++, new Point2d(150, -700), 0, 0, 0);
                                polyline.AddVertexAt(pIdx++, new Point2d(-150, -700), 0, 0, 0);
                                btr.AppendEntity(polyline);
                                trans.AddNewlyCreatedDBObject(polyline, true);
                                originalIds.Add(polyline.ObjectId);

                                // 左右锁口及端部
                                addArc(-180, -12, 20, 213, 147);
                                // These lines join the r=20 and r=30 lock arcs at y=-23. With the
                                // centre at y=-12, dy=-11, so x = -180 - sqrt(400-121) = -196.70
                                // and x = -180 - sqrt(900-121) = -207.91.
                                addLine(-196.70329309, -23, -207.91057147, -23);
                                // With the arcs at 213→147 and 202→158, the gap around 180° leaves
                                // the left lock open toward -x.
                                addArc(-180, -12, 30, 202, 158);
                                addLine(-207.91057147, -1, -196.70329309, -1);
                                // The right lock mirrors the left one. The arcs run 33→327 and
                                // 22→338, so the opening faces +x.
                                addArc(180, -12, 20, 33, 327);
                                addLine(196.70329309, -23, 207.91057147, -23);
                                addArc(180, -12, 30, 22, 338);
                                addLine(207.91057147, -1, 196.70329309, -1);
                                break;

                            // Case "1268" draws only lines and arcs. It has no filled polyline
                            // outline like case "700".
                            case "1268":
                                // The reassigned helpers keep the layer assignment, so the
                                // "1268" and "865" entities also go on "HUW桩".
                                addLine = (x1, y1, x2, y2) =>
                                {
                                    var l = new Line(new Point3d(x1, y1, 0), new Point3d(x2, y2, 0));
                                    l.Layer = layerNamePile;
                                    btr.AppendEntity(l);
                                    trans.AddNewlyCreatedDBObject(l, true);
                                    originalIds.Add(l.ObjectId);
                                };

                                addArc = (cx, cy, r, startDeg, endDeg) =>
                                {
                                    var a = new Arc(new Point3d(cx, cy, 0), Vector3d.ZAxis, r, startDeg * Math.PI / 180.0, endDeg * Math.PI / 180.0);
                                    a.Layer = layerNamePile;
                                    btr.AppendEntity(a);
                                    trans.AddNewlyCreatedDBObject(a, true);
                                    originalIds.Add(a.ObjectId);
                                };
                                // The lock at x=-180 (r=14, 210→150) opens toward -x. The lock at
                                // x=-1420 (30→330) opens toward +x, so both face into the section.
                                addArc(-180, -12, 14, 210, 150);
                                addLine(-192.12435565, -5, -283.12104701, -5);
                                addLine(-192.12435565, -19, -277.02883334, -19);

                                // Each inclined side is a pair of parallel lines. This pair runs
                                // down from the left lock toward the bottom plate.
                                addLine(-1298.58519953, -12.96067535, -987.41480047, -347.03932465);
                                addLine(-1304.6774132, -26.96067535, -993.50701414, -361.03932465);

                                addLine(-1407.87564435, -5, -1316.87895299, -5);
                                addLine(-1407.87564435, -19, -1322.97116666, -19);
                                // The arc at 165 ends at 90°, which is the point (-1316.88,
                                // -30+25) = (-1316.88, -5). That is exactly the end of the y=-5
                                // line above, so the bend meets the straight part without a gap.
                                addArc(-1420, -12, 14, 30, 330);
                                addArc(-1316.87895299, -30, 25, 43, 90);
                                addArc(-1322.97116666, -44, 25, 43, 90);

                                addLine(-301.41480047, -12.96067535, -612.58519953, -347.03932465);
                                addLine(-295.3225868, -26.96067535, -606.49298586, -361.03932465);

                                // The outer bottom edge at y=-369 is drawn as two segments that
                                // meet at x=-800. The inner edge at y=-355 is drawn as one
                                // segment.
                                addLine(-624.78673931, -369, -800, -369);
                                addLine(-969.12104701, -355, -630.87895299, -355);
                                addLine(-975.21326069, -369, -800, -369);
                                // These four r=25 arcs round the corners where the inclined sides
                                // meet the bottom edges. Their 270° end points sit on y=-355 and
                                // y=-369.
                                addArc(-969.12104701, -330, 25, 223, 270);
                                addArc(-975.21326069, -344, 25, 223, 270);
                                addArc(-624.78673931, -344, 25, 270, 317);
                                addArc(-630.87895299, -330, 25, 270, 317);

                                addArc(-283.12104701, -30, 25, 90, 137);
                                addArc(-277.02883334, -44, 25, 90, 137);
                                break;

                            // Case "865" follows the same scheme as "1268" with a shallower bottom
                            // plate (y about -207 to -219). Its fillet arcs are drawn in pairs of
                            // radius 20 and 32 (or 8 and 20) around a shared centre.
                            case "865":
                                addLine = (x1, y1, x2, y2) =>
                                {
                                    var l = new Line(new Point3d(x1, y1, 0), new Point3d(x2, y2, 0));
                                    l.Layer = layerNamePile;
                                    btr.AppendEntity(l);
                                    trans.AddNewlyCreatedDBObject(l, true);
                                    originalIds.Add(l.ObjectId);
                                };

                                addArc = (cx, cy, r, startDeg, endDeg) =>
                                {
                                    var a = new Arc(new Point3d(cx, cy, 0), Vector3d.ZAxis, r, startDeg * Math.PI / 180.0, endDeg * Math.PI / 180.0);
                                    a.Layer = layerNamePile;
                                    btr.AppendEntity(a);
                                    trans.AddNewlyCreatedDBObject(a, true);
                                    originalIds.Add(a.ObjectId);
                                };
                                // Two parallel inclined lines run from the left lock area down to
                                // the bottom plate. The pair at 204 mirrors them about x=-600.
                                addLine(-911.62814712, -12.98113208, -751.10065288, -200.18732967);
                                addLine(-920.73766237, -20.79245283, -760.21016813, -207.99865042);

                                addLine(-288.37187767, -12.98113208, -448.89937192, -200.18732967);
                                addLine(-279.26236242, -20.79245283, -439.78985667, -207.99865042);

                                addLine(-735.91812746, -207.16846174, -464.08189733, -207.16846174);
                                addLine(-735.91812746, -219.16846174, -464.08189733, -219.16846174);
                                addArc(-735.91812746, -187.16846174, 20, 221, 270);
                                addArc(-735.91812746, -187.16846174, 32, 221, 270);
                                addArc(-464.08189733, -187.16846174, 20, 270, 319);
                                addArc(-464.08189733, -187.16846174, 32, 270, 319);

                                // Concentric r=20 and r=8 arcs from 41° to 90° bend the inclined
                                // side into the horizontal lines at y=-6 and y=-18.
                                addArc(-926.81067254, -26, 20, 41, 90);
                                addArc(-926.81067254, -26, 8, 41, 90);

                                addLine(-1009.0341439, -6, -926.81067254, -6);
                                addLine(-1009.0341439, -18, -926.81067254, -18);
                                // The lock at x=-1020 sweeps 29→331, which leaves its opening
                                // around 0°, facing +x.
                                addArc(-1020, -12, 12.5, 29, 331);

                                addLine(-190.9658561, -18, -273.18935226, -18);
                                addLine(-190.9658561, -6, -273.18935226, -6);
                                addArc(-273.18935226, -26, 20, 90, 139);
                                addArc(-273.18935226, -26, 8, 90, 139);

                                // The lock at x=-180 sweeps counterclockwise from 209° to 151°,
                                // which is 302°. Its opening around 180° faces -x.
                                addArc(-180, -12, 12.5, 209, 151);
                                break;
                        }

                        // 块名
                        DBText txt = new DBText();
                        // The label sits at the block origin and is centred both ways on it,
                        // because of the horizontal and vertical modes set below.
                        txt.TextString = centerText;
                        txt.Position = Point3d.Origin;
                        txt.HorizontalMode = TextHorizontalMode.TextCenter;
                        txt.VerticalMode = TextVerticalMode.TextVerticalMid;

                        // The text layer is created before the label is assigned to it, as with
                        // the pile layer.
                        string layerName1 = "C-W-TEXT";
                        CreateLayer(trans, layerName1, 7);
                        txt.Layer = layerName1;

                        btr.AppendEntity(txt);
                        trans.AddNewlyCreatedDBObject(txt, true);

                        // 桩底标高
                        double pileBottomElevation;
                        // Case "700" measures depth with pileLength and every other option uses
                        // uTypePileLength. The length is divided by 1000: a top of 3.5 with a
                        // length of 12000 gives -8.50.
                        if (selectedOption == "700")
                        {
                            pileBottomElevation = pileTopElevation - pileLength / 1000;
                        }
                        else
                        {
                            pileBottomElevation = pileTopElevation - uTypePileLength / 1000;
                        }
                        // Each attribute definition stores a formatted default: elevations with
                        // two decimals ("F2") and spacing with none ("F0"). The second and third
                        // constructor arguments are the tag and the prompt.
                        AttributeDefinition attDef1 = new AttributeDefinition(Point3d.Origin,
                        pileTopElevation.ToString("F2"), "桩顶标高", "请输入标高", ObjectId.Null);
                        // The attributes are hidden so they carry data without showing on the
                        // drawing. A height of 350 is still set for each one.
                        attDef1.Invisible = true;
                        attDef1.Height = 350;
                        btr.AppendEntity(attDef1);
                        trans.AddNewlyCreatedDBObject(attDef1, true);
                        AttributeDefinition attDef2 = new AttributeDefinition(Point3d.Origin,
                        pileBottomElevation.ToString("F2"), "桩底标高", "请输入标高", ObjectId.Null);
                        attDef2.Invisible = true;
                        attDef2.Height = 350;
                        btr.AppendEntity(attDef2);
                        trans.AddNewlyCreatedDBObject(attDef2, true);
                        AttributeDefinition attDef3 = new AttributeDefinition(Point3d.Origin,
                        pileSpacing.ToString("F0"), "桩间距", "请输入间距", ObjectId.Null);
                        attDef3.Invisible = true;
                        attDef3.Height = 350;
                        btr.AppendEntity(attDef3);
                        trans.AddNewlyCreatedDBObject(attDef3, true);
                        // H型钢类型
                        AttributeDefinition attDef4 = null;
                        AttributeDefinition attDef5 = null;

                        // The optional type attributes are added only for non-empty text, so
                        // definitions built with blank types have no such tags.
                        if (!string.IsNullOrEmpty(hTypeText))
                        {
                            attDef4 = new AttributeDefinition(Point3d.Origin,
                                hTypeText, "H型钢类型", "请输入H型钢类型", ObjectId.Null);
                            attDef4.Invisible = true;
                            attDef4.Height = 350;
                            btr.AppendEntity(attDef4);
                            trans.AddNewlyCreatedDBObject(attDef4, true);
                        }

                        // U型板桩类型
                        if (!string.IsNullOrEmpty(uTypeText))
                        {
                            attDef5 = new AttributeDefinition(Point3d.Origin,
                                uTypeText, "U型板桩类型", "请输入U型板桩类型", ObjectId.Null);
                            attDef5.Invisible = true;
                            attDef5.Height = 350;
                            btr.AppendEntity(attDef5);
                            trans.AddNewlyCreatedDBObject(attDef5, true);
                        }
                        #endregion
                    }
                    // A reference is inserted whether the definition was just built or reused.
                    BlockReference blkRef = new BlockReference(coordinate, blkDefId);
                    (trans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord).AppendEntity(blkRef);
                    trans.AddNewlyCreatedDBObject(blkRef, true);

                    // 遍历块定义中的属性定义
                    foreach (ObjectId id in (BlockTableRecord)trans.GetObject(blkDefId, OpenMode.ForRead))
                    {
                        // 将属性定义和属性参照放到BlockReference中
                        AttributeDefinition attDef = trans.GetObject(id, OpenMode.ForRead) as AttributeDefinition;
                        // The block record holds lines, arcs, text and attribute definitions. Only
                        // attribute definitions pass this cast, and each one gets a matching
                        // attribute reference.
                        if (attDef != null)
                        {
                            // 创建属性参照对象
                            using (AttributeReference attRef = new AttributeReference())
                            {
                                // SetAttributeFromBlock copies the definition's properties and
                                // default text, and moves its position by the reference's block
                                // transform.
                                attRef.SetAttributeFromBlock(attDef, blkRef.BlockTransform);
                                // The attribute is appended to the reference before it is
                                // registered with the transaction. Its values come from the
                                // definition's stored defaults, not from this call's arguments.
                                blkRef.AttributeCollection.AppendAttribute(attRef);
                                trans.AddNewlyCreatedDBObject(attRef, true);
                            }
                        }
                    }
                    // Nothing is saved until this commit. An exception before it skips the commit
                    // and goes to the handler.
                    trans.Commit();
                }
                catch (Exception ex)
                {
                    // The message and stack trace are written to the command line and are not
                    // rethrown, so callers get no failure signal.
                    ed.WriteMessage("创建HUW桩时发生错误: {0}\n堆栈跟踪: {1}", ex.Message, ex.StackTrace);
                    // Abort is wrapped in its own try so that a failed rollback is reported too,
                    // and does not escape from the handler.
                    try
                    {
                        trans.Abort();
                    }
                    catch (Exception abortEx)
                    {
                        ed.WriteMessage("回滚事务时发生错误: {0}", abortEx.Message);
                    }
                }
            }
        }

        /// <summary>
        /// 复制并插入已存在的HUW钢板桩块
        /// </summary>
        public static void CopyRENNETIXPileBlock(Document doc, Database db, Editor ed, Point3d coordinate,
            string sourceBlockName, string centerText,string selectedOption, double pileTopElevation, double pileLength, double pileSpacing,
            double uTypePileLength)
        {
            // This method draws no geometry and creates no definition. It only adds a reference
            // and its attributes in one transaction.
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                try
                {
                    BlockTable acBlkTbl = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;

                    // 确保源块存在
                    if (!acBlkTbl.Has(sourceBlockName))
                    {
                        // No changes have been made at this point, so committing and returning
                        // leaves the drawing as it was. The using block still disposes the
                        // transaction.
                        ed.WriteMessage("源块不存在: {0}", sourceBlockName);
                        // Nothing was changed, so this commit writes nothing to the drawing.
                        trans.Commit();
                        return;
                    }

                    // 获取源块定义
                    ObjectId blkDefId = acBlkTbl[sourceBlockName];
                    // The new reference points to the existing definition, so every copy shares
                    // the same geometry and label.
                    BlockReference newBlkRef = new BlockReference(coordinate, blkDefId);

                    // 添加到模型空间
                    (trans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord)
                        .AppendEntity(newBlkRef);
                    trans.AddNewlyCreatedDBObject(newBlkRef, true);

                    // 复制属性到新的BlockReference
                    BlockTableRecord sourceBlkDef = (BlockTableRecord)trans.GetObject(blkDefId, OpenMode.ForRead);

                    // This uses the same rule as CreateRENNETIXPileBlock, so both methods give the
                    // same bottom elevation for the same inputs.
                    double pileBottomElevation;
                    if (selectedOption == "700")
                    {
                        pileBottomElevation = pileTopElevation - pileLength / 1000;
                    }
                    else
                    {
                        pileBottomElevation = pileTopElevation - uTypePileLength / 1000;
                    }
                    // 遍历块定义中的属性定义
                    foreach (ObjectId id in sourceBlkDef)
                    {
                        AttributeDefinition attDef = trans.GetObject(id, OpenMode.ForRead) as AttributeDefinition;
                        if (attDef != null)
                        {
                            // 创建属性参照对象
                            AttributeReference attRef = new AttributeReference();
                            // The matching below compares tags exactly. Only the three tags listed
                            // are overwritten; the type attributes and any other tag keep the
                            // definition's default text.
                            attRef.SetAttributeFromBlock(attDef, newBlkRef.BlockTransform);

                            // 设置默认值
                            if (attDef.Tag == "桩顶标高")
                                attRef.TextString = pileTopElevation.ToString("F2");
                            else if (attDef.Tag == "桩底标高")
                                attRef.TextString = pileBottomElevation.ToString("F2");
                            else if (attDef.Tag == "桩间距")
                                attRef.TextString = pileSpacing.ToString("F0");

                            // The attribute is appended to the reference's collection before the
                            // transaction registers it, in the same order as in
                            // CreateRENNETIXPileBlock.
                            newBlkRef.AttributeCollection.AppendAttribute(attRef);
                            trans.AddNewlyCreatedDBObject(attRef, true);
                        }
                    }

                    // The commit saves the reference and all of its attributes together.
                    trans.Commit();
                }
                catch (Exception ex)
                {
                    // Errors are handled as in CreateRENNETIXPileBlock: the message and stack
                    // trace go to the editor, then a guarded abort runs.
                    ed.WriteMessage("复制HUW桩时发生错误: {0}\n堆栈跟踪: {1}", ex.Message, ex.StackTrace);
                    try
                    {
                        trans.Abort();
                    }
                    catch (Exception abortEx)
                    {
                        ed.WriteMessage("回滚事务时发生错误: {0}", abortEx.Message);
                    }
                }
            }
        }

        #endregion
    }
}
