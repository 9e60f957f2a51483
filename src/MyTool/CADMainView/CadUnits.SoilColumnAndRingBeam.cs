/*
 * Builds two kinds of named AutoCAD block definitions and inserts one reference to each new block
 * into model space, all inside a single transaction per call. The soil-column routine reads layer
 * rows from a table and draws a ground line, layer divider lines, numbered circles, name and
 * property labels, vertical thickness dimensions and optional elevation markers. It draws them
 * first in model space and tracks their ids, then clones them into a new block record, erases the
 * originals and inserts a reference positioned by the ground line's right end. The ring-beam
 * routine builds a rectangle with crossed diagonals, a leader and two labels directly inside a new
 * block record, then inserts a reference at the given point.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Runtime;
using System.Data;

namespace MyTool.CADMainView
{
    partial class CadUnits
    {
        /// <summary>
        /// Row 0 of the table is skipped; each later row is one layer, with column 0 a label whose
        /// first character is a circled numeral, column 1 the name, column 2 the thickness, and
        /// columns 3 to 5 the γ, c and φ values.
        /// </summary>
        public static void DrawSoilColumInformation(Document doc, Database db, Editor ed, String name, Table datatable, Point3d insertpoint,
            double groundElevation = 0.0, bool createGroundElevation = false)
        {
            // A table with fewer than two rows has no layer rows after row 0, so nothing is drawn.
            if (datatable == null || datatable.Rows == null || datatable.Rows.Count < 2)
            {
                ed.WriteMessage("\n错误: 数据表为空或数据不足");
                return;
            }

            if (db == null)
            {
                ed.WriteMessage("\n错误: 数据库对象为空");
                return;
            }

            // 验证地面标高值
            if (groundElevation < -1000 || groundElevation > 10000)
            {
                // Out-of-range ground elevations only produce a warning; drawing continues with
                // the given value.
                ed.WriteMessage($"\n警告: 地面标高值 {groundElevation} 超出合理范围，请确认数据正确性");
            }

            // Any exception not caught by the inner try blocks leaves this method before Commit,
            // so disposing the transaction discards everything drawn so far.
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                // Opened for write because the new block definition is added to this table near
                // the end.
                BlockTable blockTable = trans.GetObject(db.BlockTableId, OpenMode.ForWrite) as BlockTable;
                BlockTableRecord btr = trans.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                // 创建ObjectIdCollection用于存储添加到块表中的实体
                ObjectIdCollection entityIds = new ObjectIdCollection();
                //定义组成块的实体并添加到块
                //绘制地面线（确保在最左边）
                double depth = 0;

                // 确保地面线在左侧，且比土柱宽
                Point3d G1 = new Point3d(0, 0, 0);
                // The ground line runs from the origin to x=5000; G2 is reused as the anchor for
                // the ground elevation marker and for the final insertion offset.
                Point3d G2 = new Point3d(5000, 0, 0);
                Line ground = new Line(G1, G2);
                // Each entity goes into model space only temporarily; its id is kept in entityIds
                // so it can be cloned into the block and erased afterwards.
                ObjectId groundId = btr.AppendEntity(ground);
                entityIds.Add(groundId);

                trans.AddNewlyCreatedDBObject(ground, true);

                // 在循环前创建地面标高标注（标注在右侧）
                if (createGroundElevation)
                {
                    // A failure while building the ground marker is reported and skipped, and the
                    // layer loop still runs.
                    try
                    {
                        // 格式化地面标高值
                        string elevationText = groundElevation > 0
                            ? $"+{groundElevation:F3}"
                            : groundElevation.ToString("F3");

                        // 地面标高文本位置 - 标注在右侧
                        Point3d gEText = new Point3d(G2.X, G2.Y, 0);

                        // 创建地面标高文本
                        DBText groundElevText = new DBText();
                        // Positive values get an explicit plus sign, so 3.5 becomes "+3.500",
                        // while 0 gives "0.000" and -1.2 gives "-1.200".
                        groundElevText.TextString = elevationText;
                        groundElevText.HorizontalMode = TextHorizontalMode.TextMid;
                        groundElevText.VerticalMode = TextVerticalMode.TextVerticalMid;
                        groundElevText.Height = 350;
                        groundElevText.WidthFactor = 0.75;

                        //设置文本偏移
                        groundElevText.AlignmentPoint = gEText + new Vector3d(600, 500, 0);

                        //绘制地面标高标注三角形 - 标注在右侧
                        // 标注线 - 从地面线端点向右侧
                        Point3d TriP = gEText;
                        // With TriP at (5000,0) the vertices are (5300,300), (5000,0), (4700,300)
                        // and (6250,300), giving an open triangle with its apex on the line whose
                        // top edge extends right as a leader under the label.
                        Point3d Tri_LineS = TriP + new Vector3d(300, 300, 0);
                        Point3d Tri_LineE = TriP + new Vector3d(-300, 300, 0); //引出线
                        Point3d Tri_lineE = TriP + new Vector3d(1250, 300, 0); //引出

                        // 绘制地面线的标高线
                        Polyline polyline = new Polyline(3);
                        // The constructor's capacity of 3 is not a limit; four vertices are added.
                        polyline.AddVertexAt(0, new Point2d(Tri_LineS.X, Tri_LineS.Y), 0, 0, 0);
                        polyline.AddVertexAt(1, new Point2d(TriP.X, TriP.Y), 0, 0, 0);
                        polyline.AddVertexAt(2, new Point2d(Tri_LineE.X, Tri_LineE.Y), 0, 0, 0);
                        polyline.AddVertexAt(3, new Point2d(Tri_lineE.X, Tri_lineE.Y), 0, 0, 0);
                        // 添加到块表和事务中
                        ObjectId text1Id = btr.AppendEntity(groundElevText);
                        entityIds.Add(text1Id);
                        trans.AddNewlyCreatedDBObject(groundElevText, true);

                        ObjectId pId = btr.AppendEntity(polyline);
                        entityIds.Add(pId);
                        trans.AddNewlyCreatedDBObject(polyline, true);
                    }
                    catch (System.Exception ex)
                    {
                        ed.WriteMessage("\n创建地面标高时出错: " + ex.Message);
                    }
                }
                
                //循环板块封装
                //初始化坐标
                Point3d D1 = G1;
                // Starts at 1 to skip the first row; each pass draws one layer below the previous
                // one.
                for (int j = 1; j < datatable.Rows.Count; j++)
                {
                    double dephtem = 0;//分层厚度

                    // A thickness that cannot be converted to a double throws out of the method
                    // and the whole drawing is discarded.
                    dephtem = Convert.ToDouble(datatable.GetValue(j, 2));
                    // depth is the cumulative bottom depth of the current layer, e.g. thicknesses
                    // 1.5 then 2.0 give 1.5 and then 3.5.
                    depth += dephtem;

                    //编号文字

                    //将①②③编号转换为数字
                    string circleUnion = "①②③④⑤⑥⑦⑧⑨⑩";

                    // Rebuilt on every row; maps ① to 1 through ⑩ to 10.
                    Dictionary<char, int> circleTrans = new Dictionary<char, int>();

                    for (int i = 0; i < circleUnion.Length; i++)
                    {
                        circleTrans.Add(circleUnion[i], i + 1);
                    }

                    string circleStr = "";

                    DBText layTextT = new DBText();
                    string layTextS = datatable.GetValue(j, 0).ToString();

                    // Only the first character of the label is converted, so the foreach runs
                    // once; an empty label, or a first character outside ① to ⑩, throws and aborts
                    // the transaction.
                    string fStr = layTextS[0].ToString();

                    // 根据字符标志转换
                    foreach (char CH in fStr)
                    {
                        circleStr += circleTrans[CH].ToString();
                    }

                    // For a label "②7.20" the circle text is "2" and the small text from the
                    // remainder is "7.20".
                    layTextT.TextString = circleStr;
                    layTextT.HorizontalMode = TextHorizontalMode.TextCenter;
                    layTextT.VerticalMode = TextVerticalMode.TextVerticalMid;
                    layTextT.Height = 350;
                    layTextT.WidthFactor = 0.75;

                    //土层深度（如7.20）
                    DBText layTextD = new DBText();

                    // Everything after the first character is drawn at the smaller height 190,
                    // just right of the circle.
                    string layTextC = layTextS.Substring(1);
                    layTextD.TextString = layTextC;
                    layTextD.HorizontalMode = TextHorizontalMode.TextLeft;
                    layTextD.VerticalMode = TextVerticalMode.TextTop;
                    layTextD.Height = 190;
                    layTextD.WidthFactor = 0.75;

                    //土层名称（如素填土）
                    DBText layTextN = new DBText();
                    layTextN.TextString = datatable.GetValue(j, 1).ToString();
                    layTextN.HorizontalMode = TextHorizontalMode.TextLeft;
                    layTextN.VerticalMode = TextVerticalMode.TextVerticalMid;
                    layTextN.Height = 350;
                    layTextN.WidthFactor = 0.75;

                    //土层性质（如γ=17.9 kN/m3）
                    DBText layTextP1 = new DBText();
                    layTextP1.TextString = "γ=" + datatable.GetValue(j, 3).ToString() + "kN/m3";
                    layTextP1.HorizontalMode = TextHorizontalMode.TextLeft;
                    layTextP1.VerticalMode = TextVerticalMode.TextVerticalMid;
                    layTextP1.Height = 350;
                    layTextP1.WidthFactor = 0.75;

                    //土层性质（如c=41.9 kN，φ=18.0°）
                    DBText layTextP2 = new DBText();
                    // With c=41.9 and φ=18.0 the text reads "c=41.9kPa,φ=18.0°".
                    layTextP2.TextString = "c=" + datatable.GetValue(j, 4).ToString() + "kPa," + "φ=" + datatable.GetValue(j, 5).ToString() + "°";
                    layTextP2.HorizontalMode = TextHorizontalMode.TextLeft;
                    layTextP2.VerticalMode = TextVerticalMode.TextVerticalMid;
                    layTextP2.Height = 350;
                    layTextP2.WidthFactor = 0.75;


                    //绘制分层横线

                    Point3d Up = new Point3d(0, -1000 * depth, 0);
                    // Each unit of table thickness becomes 1000 drawing units downward, so a depth
                    // of 3.5 puts the divider at y=-3500.
                    Point3d Down = new Point3d(5000, -1000 * depth, 0);
                    Line upline = new Line(Up, Down);
                    // D1 is the top-left corner of the current layer and downPoint its bottom-left
                    // corner; labels are centred vertically between them.
                    Point3d downPoint = Up;

                    //设置文本偏移
                    layTextT.AlignmentPoint = new Point3d(D1.X, (D1.Y + downPoint.Y) * 0.5, D1.Z);
                    // Horizontal layout from the column's left edge: circle of radius 230 centred
                    // at x=0, remainder text at 260, name at 650, and the two property lines at
                    // 2650, stacked 200 above and below the middle.
                    layTextD.AlignmentPoint = new Point3d(D1.X + 260, (D1.Y + downPoint.Y) * 0.5, D1.Z);

                    //绘制标记编号
                    Circle layCircle = new Circle(new Point3d(D1.X, (D1.Y + downPoint.Y) * 0.5, D1.Z), Vector3d.ZAxis, 230);

                    layTextN.AlignmentPoint = new Point3d(D1.X + 650, (D1.Y + downPoint.Y) * 0.5, D1.Z);
                    layTextP1.AlignmentPoint = new Point3d(D1.X + 2650, (D1.Y + downPoint.Y) * 0.5 + 200, D1.Z);
                    layTextP2.AlignmentPoint = new Point3d(D1.X + 2650, (D1.Y + downPoint.Y) * 0.5 - 200, D1.Z);

                    // 添加到块表和事务中
                    ObjectId text1Id = btr.AppendEntity(layTextT);
                    entityIds.Add(text1Id);
                    trans.AddNewlyCreatedDBObject(layTextT, true);

                    ObjectId text2Id = btr.AppendEntity(layTextD);
                    entityIds.Add(text2Id);
                    trans.AddNewlyCreatedDBObject(layTextD, true);

                    ObjectId circleId = btr.AppendEntity(layCircle);
                    entityIds.Add(circleId);
                    trans.AddNewlyCreatedDBObject(layCircle, true);

                    ObjectId text3Id = btr.AppendEntity(layTextN);
                    entityIds.Add(text3Id);
                    trans.AddNewlyCreatedDBObject(layTextN, true);

                    ObjectId text4Id = btr.AppendEntity(layTextP1);
                    entityIds.Add(text4Id);
                    trans.AddNewlyCreatedDBObject(layTextP1, true);

                    ObjectId text5Id = btr.AppendEntity(layTextP2);
                    entityIds.Add(text5Id);
                    trans.AddNewlyCreatedDBObject(layTextP2, true);

                    //层厚竖向标注
                    RotatedDimension dimVertical = new RotatedDimension();
                    dimVertical.Rotation = (Math.PI) / 2;
                    dimVertical.XLine1Point = D1;
                    dimVertical.XLine2Point = downPoint;
                    dimVertical.DimLinePoint = new Point3d(Up.X - 800, Down.Y, 0);
                    ObjectId vId = btr.AppendEntity(dimVertical);
                    entityIds.Add(vId);
                    trans.AddNewlyCreatedDBObject(dimVertical, true);

                    // Must follow the dimension, which still needs the old top point; the next
                    // layer then starts at this layer's bottom.
                    D1 = downPoint;

                    //绘制分层线
                    ObjectId dourceHId = btr.AppendEntity(upline);
                    entityIds.Add(dourceHId);
                    trans.AddNewlyCreatedDBObject(upline, true);

                    // 在每层绘制后添加深度标高标注
                    if (createGroundElevation)
                    {
                        // As with the ground marker, a failure here is reported and the loop moves
                        // on to the next row.
                        try
                        {
                            // 计算当前层顶标高 = 地面标高 - 累计深度
                            double currentElevation = groundElevation - depth;

                            // 格式化文本
                            string elevationText = currentElevation > 0
                                ? $"+{currentElevation:F3}"
                                : currentElevation.ToString("F3");

                            // 设置标注位置，与地面标高在同一侧（右侧）
                            Point3d textPos = new Point3d(Down.X, Down.Y, 0);

                            // 创建标高文本
                            DBText depthElevText = new DBText();
                            depthElevText.TextString = elevationText;
                            depthElevText.HorizontalMode = TextHorizontalMode.TextMid;
                            depthElevText.VerticalMode = TextVerticalMode.TextVerticalMid;
                            depthElevText.Height = 350;
                            depthElevText.WidthFactor = 0.75;
                            depthElevText.AlignmentPoint = textPos + new Vector3d(600, 500, 0);

                            //绘制地面标高标注三角形 - 标注在右侧
                            // 标注线 - 从地面线端点向右侧
                            Point3d TriP = textPos;
                            Point3d Tri_LineS = TriP + new Vector3d(300, 300, 0);
                            Point3d Tri_LineE = TriP + new Vector3d(-300, 300, 0); //引出线
                            Point3d Tri_lineE = TriP + new Vector3d(1250, 300, 0); //引出

                            // 绘制地面线的标高线
                            Polyline polyline = new Polyline(3);
                            polyline.AddVertexAt(0, new Point2d(Tri_LineS.X, Tri_LineS.Y), 0, 0, 0);
                            polyline.AddVertexAt(1, new Point2d(TriP.X, TriP.Y), 0, 0, 0);
                            polyline.AddVertexAt(2, new Point2d(Tri_LineE.X, Tri_LineE.Y), 0, 0, 0);
                            polyline.AddVertexAt(3, new Point2d(Tri_lineE.X, Tri_lineE.Y), 0, 0, 0);

                            // 添加到块表和事务中
                            ObjectId heightId = btr.AppendEntity(depthElevText);
                            entityIds.Add(heightId);
                            trans.AddNewlyCreatedDBObject(depthElevText, true);

                            ObjectId heighptId = btr.AppendEntity(polyline);
                            entityIds.Add(heighptId);
                            trans.AddNewlyCreatedDBObject(polyline, true);
                        }
                        catch (System.Exception ex)
                        {
                            // j is the table row index, which starts at 1 for the first layer.
                            ed.WriteMessage($"\n创建第{j}层标高时出错: {ex.Message}");
                        }
                    }
                }

                // 创建块定义
                BlockTableRecord detailRecord = new BlockTableRecord();
                // The caller's name becomes the block definition name.
                detailRecord.Name = name;

                // 将实体添加到块定义中（需要复制，因为之前实体已添加到了模型空间）
                if (entityIds.Count > 0)
                {
                    // Clones every tracked entity into the new block record; the type checks cover
                    // each entity type created above, namely lines, texts, dimensions, circles and
                    // polylines.
                    foreach (ObjectId id in entityIds)
                    {
                        Entity ent = trans.GetObject(id, OpenMode.ForRead) as Entity;
                        if (ent is Line line)
                        {
                            detailRecord.AppendEntity(line.Clone() as Entity);
                        }
                        else if (ent is DBText text)
                        {
                            detailRecord.AppendEntity(text.Clone() as Entity);
                        }
                        else if (ent is RotatedDimension dim)
                        {
                            detailRecord.AppendEntity(dim.Clone() as Entity);
                        }
                        else if (ent is Circle circle)
                        {
                            detailRecord.AppendEntity(circle.Clone() as Entity);
                        }
                        else if (ent is Polyline polyline)
                        {
                            detailRecord.AppendEntity(polyline.Clone() as Entity);
                        }
                    }
                }

                // 添加块定义到块表
                ObjectId detailId = blockTable.Add(detailRecord);
                trans.AddNewlyCreatedDBObject(detailRecord, true);

                // 从模型空间中删除之前添加的实体(因为已经在块定义中复制了)
                if (entityIds.Count > 0)
                {
                    // The originals are erased in the same transaction, leaving only the block
                    // reference in model space after the commit.
                    foreach (ObjectId id in entityIds)
                    {
                        Entity ent = trans.GetObject(id, OpenMode.ForWrite) as Entity;
                        if (ent is Line)
                        {
                            ent.Erase();
                        }
                        else if (ent is DBText)
                        {
                            ent.Erase();
                        }
                        else if (ent is RotatedDimension)
                        {
                            ent.Erase();
                        }
                        else if (ent is Circle)
                        {
                            ent.Erase();
                        }
                        else if (ent is Polyline)
                        {
                            ent.Erase();
                        }
                    }
                }

                // 创建块引用并插入到模型空间
                BlockReference brVera = new BlockReference(new Point3d(insertpoint.X - G2.X, insertpoint.Y - G2.Y, insertpoint.Z - G2.Z), detailId);
                brVera.ScaleFactors = new Scale3d(1);
                brVera.Rotation = 0;
                btr.AppendEntity(brVera);
                trans.AddNewlyCreatedDBObject(brVera, true);

                trans.Commit();
            }
        }

        /// <summary>
        /// 绘制矩形圈梁块
        /// </summary>
        /// <param name="doc">当前CAD文档对象，由AutoCAD环境提供</param>
        /// <param name="db">数据库对象，表示当前图形数据库</param>
        /// <param name="ed">编辑器对象，用于命令行输出和交互</param>
        /// <param name="insertPoint">插入点，圈梁在图形中的基准位置</param>
        /// <param name="width">圈梁宽度，即矩形的水平尺寸</param>
        /// <param name="height">圈梁高度，即矩形的垂直尺寸</param>
        /// <param name="name">圈梁名称，用于标识和生成块定义的名称</param>
        public static void CreateQLWLBeam(Document doc, Database db, Editor ed, Point3d insertPoint, double width, double height, string name)
        {
            // 使用using块确保事务在使用后被正确释放
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                // 定义中心线图层
                string CenterLayer = "C-W-TongZhiCheng";
                // Layers are requested in the same transaction before any entity refers to them by
                // name.
                CreateLayer(trans, CenterLayer, 4);   // 青色中心线层

                // 定义文字图层
                string TextLayer = "C-W-TEXT";
                CreateLayer(trans, TextLayer, 7);       // 白色文字层

                // 获取块表（引用数据库中的所有块定义）
                BlockTable bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);

                // 创建一个新的块定义
                BlockTableRecord detailRecord = new BlockTableRecord();
                detailRecord.Name = name;

                // 直接创建图形元素，不添加到数据库
                Point3d start = new Point3d(Point3d.Origin.X - 0.5 * width, Point3d.Origin.Y, Point3d.Origin.Z);
                Point3d end = new Point3d(Point3d.Origin.X + 0.5 * width, Point3d.Origin.Y - height, Point3d.Origin.Z);

                // 直接创建轮廓线（矩形）
                Polyline polyline = new Polyline(4);

                // 添加四个顶点
                polyline.AddVertexAt(0, new Point2d(start.X, start.Y), 0, 0, 0);
                // Vertices go down the left side, across the bottom and up the right, and Closed
                // supplies the top edge.
                polyline.AddVertexAt(1, new Point2d(start.X, end.Y), 0, 0, 0);
                polyline.AddVertexAt(2, new Point2d(end.X, end.Y), 0, 0, 0);
                polyline.AddVertexAt(3, new Point2d(end.X, start.Y), 0, 0, 0);

                // 闭合
                polyline.Closed = true;

                // 设置图层
                polyline.Layer = CenterLayer;

                // 绘制两根斜交叉着的中心线
                Line center1 = new Line(start, end);

                // 直接创建第二个中心线
                Point3d start2 = new Point3d(Point3d.Origin.X + 0.5 * width, Point3d.Origin.Y, Point3d.Origin.Z);
                Point3d end2 = new Point3d(Point3d.Origin.X - 0.5 * width, Point3d.Origin.Y - height, Point3d.Origin.Z);
                // Together with center1 this connects opposite corners, forming an X across the
                // rectangle.
                Line center2 = new Line(start2, end2);

                // 设置中心线图层
                center1.Layer = CenterLayer;
                center2.Layer = CenterLayer;

                // 绘制文字，命名+尺寸
                DBText textName = new DBText();
                textName.TextString = $"砼圈梁（{name}）";
                textName.HorizontalMode = TextHorizontalMode.TextLeft;
                textName.VerticalMode = TextVerticalMode.TextBottom;
                textName.Height = 350;
                textName.WidthFactor = 0.75;
                // The labels sit at x=0.6·width and 227.5 above and below y=0.5·height; for height
                // 300 the name's bottom is at 377.5 and the size text's bottom at -77.5,
                // straddling the leader at y=150.
                textName.AlignmentPoint = new Point3d(Point3d.Origin.X + 0.6 * width, Point3d.Origin.Y + 0.5 * height + 227.5, Point3d.Origin.Z);
                textName.ColorIndex = 2;
                textName.Layer = TextLayer;

                DBText textSize = new DBText();
                // Uses default number formatting, so width 240 and height 300 give "240X300".
                textSize.TextString = $"{width.ToString()}X{height.ToString()}";
                textSize.HorizontalMode = TextHorizontalMode.TextLeft;
                textSize.VerticalMode = TextVerticalMode.TextBottom;
                textSize.Height = 350;
                textSize.WidthFactor = 0.75;
                textSize.AlignmentPoint = new Point3d(Point3d.Origin.X + 0.6 * width, Point3d.Origin.Y + 0.5 * height - 227.5, Point3d.Origin.Z);
                textSize.ColorIndex = 2;
                textSize.Layer = TextLayer;

                // 设置横标线及其转角

                Polyline crossline = new Polyline(3);
                //右向横线建立
                crossline.AddVertexAt(0, new Point2d(Point3d.Origin.X, Point3d.Origin.Y - 0.5 * height), 0, 0, 0);
                // The leader runs from the rectangle centre (0,-h/2) up to (w/2,h/2) and then
                // horizontally to (2w,h/2); for 240 by 300 that is (0,-150), (120,150), (480,150).
                crossline.AddVertexAt(1, new Point2d(Point3d.Origin.X + 0.5 * width, Point3d.Origin.Y + 0.5 * height), 0, 0, 0);
                crossline.AddVertexAt(2, new Point2d(Point3d.Origin.X + 2 * width, Point3d.Origin.Y + 0.5 * height), 0, 0, 0);
                crossline.Layer = TextLayer;

                // 添加实体到块定义中
                detailRecord.AppendEntity(polyline);
                detailRecord.AppendEntity(center1);
                detailRecord.AppendEntity(center2);
                detailRecord.AppendEntity(crossline); // 添加横标实体
                detailRecord.AppendEntity(textName);
                detailRecord.AppendEntity(textSize);

                // 添加块定义到块表
                bt.UpgradeOpen();
                ObjectId blockId = bt.Add(detailRecord);
                trans.AddNewlyCreatedDBObject(detailRecord, true);

                // 在模型空间中创建块引用并插入
                BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                // The reference places the top-edge midpoint of the rectangle at insertPoint, with
                // default scale and rotation.
                BlockReference blockRef = new BlockReference(insertPoint, blockId);
                btr.AppendEntity(blockRef);
                trans.AddNewlyCreatedDBObject(blockRef, true);

                // 提交事务，完成所有更改
                trans.Commit();
            }
        }
    }
}
