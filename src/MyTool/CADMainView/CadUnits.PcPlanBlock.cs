/*
 * Builds a named block that draws a circular pile symbol and inserts one reference of it into
 * model space, all in one transaction, returning early with nothing inserted if the name already
 * exists. A diameter option, or a positive steel diameter that overrides it, is snapped to 750,
 * 915 or 820 to pick a drawing branch, while the radius uses the unsnapped value. Sized branches
 * draw two circles, cross lines and a mirrored pair of joint outlines shifted to that radius;
 * unmatched text gets a fixed 375 drawing. Centre text and four hidden attributes follow and are
 * copied onto the reference.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data.SQLite;
using System.Management;
using System.Runtime.Serialization.Json;

namespace MyTool.CADMainView
{
    partial class CadUnits
    {
        /// <summary>
        /// Takes the block name, the text shown at the centre, a diameter option that may be a
        /// number or free text, and three values that are only written into attributes, plus a
        /// steel diameter whose positive values override the option for both the branch and the
        /// radius. Nothing is returned and nothing is thrown: success shows as a new reference in
        /// model space, and failure shows only as a message on the editor.
        /// </summary>
        public static void CreatePCPileBlock(Document doc, Database db, Editor ed, Point3d coordinate, string name, string centerText,
            string selectedOption, double pileTopElevation, double pileLength, double pileSpacing, double steelPileDiameter)
        {
            // One transaction covers the block record, its entities, the reference and its
            // attributes, so when the catch aborts it, none of them stays in the drawing.
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                try
                {
                    // 打开图块表
                    BlockTable bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    // 图块存在
                    if (bt.Has(name))
                    {
                        // An existing definition with this name is left as it is, and no reference
                        // is inserted, so every argument of this call is dropped. Committing here
                        // ends a transaction that has only read the block table.
                        trans.Commit();
                        return;
                    }

                    // 创建圆圈块表记录
                    BlockTableRecord btrCircle = new BlockTableRecord();
                    // The new record takes the caller's name unchanged; the Has check above is
                    // what keeps bt.Add from receiving a duplicate name.
                    btrCircle.Name = name;
                    // 创建工法桩桩层
                    string piles = "PC工法桩";
                    // The layer is requested by name and colour number before anything is placed
                    // on it, and CreateLayer is handed the same transaction as the rest of this
                    // work.
                    CreateLayer(trans, piles, 3);
                    // 开启写入权限
                    bt.UpgradeOpen();
                    // 添加到块表并获取ID，附加到事务
                    ObjectId btrCircleId = bt.Add(btrCircle);
                    // The record is added to the block table and registered with the transaction
                    // before any entity is appended, so each AppendEntity call below lands in a
                    // record that already belongs to this database.
                    trans.AddNewlyCreatedDBObject(btrCircle, true);

                    // 定义钢管直径的备选列表
                    List<double> availableDiameters = new List<double> { 750.0, 915.0, 820.0 };
                    // The order of this list matters twice: OrderBy is stable, so on a tie the
                    // earlier entry wins, and the text search below stops at the first entry it
                    // finds. Both therefore prefer 750, then 915, then 820.
                    double selectedDiameter;
                    // 选项为数值时取最接近的备选钢管直径
                    if (double.TryParse(selectedOption, out selectedDiameter))
                    {
                        // Numeric input snaps to the nearest candidate. 800 gives 820 (20 away,
                        // against 50 and 115); 785 is 35 from both 750 and 820 and resolves to
                        // 750, the earlier entry. Any number, however large or negative, ends up
                        // as one of the three strings.
                        double closestOption = availableDiameters.OrderBy(d => Math.Abs(d - selectedDiameter)).First();
                        selectedOption = closestOption.ToString();
                    }
                    else
                    {
                        // Text input is matched by substring in list order, so an option such as
                        // "Φ915 steel" becomes "915". Text that contains none of the three keeps
                        // its value and later reaches the default branch. A null option fails
                        // TryParse and then throws at Contains, which the catch below reports.
                        foreach (double candidate in availableDiameters)
                        {
                            if (selectedOption.Contains(candidate.ToString()))
                            {
                                selectedOption = candidate.ToString();
                                break; // 找到匹配的选项后停止搜索
                            }
                        }
                    }

                    double numericDiameter = 0;
                    // Only a snapped or matched option parses here. Unmatched text falls back to
                    // 750 for the radius, while the switch still sees the unmatched text and so
                    // takes the default branch.
                    if (!double.TryParse(selectedOption, out numericDiameter))
                    {
                        // With this fallback, numericDiameter is always a positive value, so the
                        // radius is positive whenever the steel diameter is zero or less.
                        numericDiameter = 750; // 默认最小值
                    }

                    // 使用处理后的选项
                    string diameter = selectedOption;
                    // 组合桩判断逻辑
                    if (steelPileDiameter > 0)
                    {
                        // A positive steel diameter replaces the option when choosing the branch;
                        // zero or a negative value leaves the option in charge. The snap here only
                        // picks the branch, and the radius below takes the raw steel value.
                        double closestDiameter = availableDiameters.OrderBy(d => Math.Abs(d - steelPileDiameter)).First();
                        diameter = closestDiameter.ToString();
                    }
                    
                    // 计算半径
                    double radius;
                    // 组合桩判断逻辑（同上）
                    if (steelPileDiameter > 0)
                    {
                        // The radius uses the steel diameter exactly as given, so 900 draws the
                        // 915 branch's shapes on a radius of 450. Each branch's joint shift makes
                        // up the difference between this radius and its nominal one.
                        radius = (steelPileDiameter / 2.0);
                    }
                    else
                    {
                        radius = numericDiameter / 2.0;
                    }
                    // The inner circle and both cross lines sit a fixed 13.1147541 inside the
                    // outer circle. Radius 375 gives 361.8852459, the same figure the default
                    // branch writes out directly.
                    double hideRadius = radius - 13.1147541;
                    // 绘制主体图形
                    switch (diameter)
                    {
                        // Each of the three numbered branches draws the same set: a horizontal
                        // polyline and a vertical line across the inner circle, the outer and
                        // inner circles, and a joint outline on the left edge with a mirrored copy
                        // on the right edge.
                        case "750":
                            // 创建PC工法桩图层
                            string layerName1 = "wh-ggz2";
                            CreateLayer(trans, layerName1, 6);

                            #region 绘制主体圆形和线段
                            // 创建水平直线
                            Polyline pl750 = new Polyline();
                            // 设置第1个顶点坐标
                            pl750.AddVertexAt(0, new Point2d(hideRadius, 0), 0, 0, 0);
                            // 设置第2个顶点坐标
                            pl750.AddVertexAt(1, new Point2d(-hideRadius, 0), 0, 0, 0);
                            // 设置线段的图层
                            pl750.Layer = layerName1;
                            // 将新对象添加到事务管理器
                            btrCircle.AppendEntity(pl750);
                            trans.AddNewlyCreatedDBObject(pl750, true);
                            // 创建外层圆形
                            Circle outerCircle750 = new Circle(Point3d.Origin, Vector3d.ZAxis, radius);
                            // 设置外层圆形的图层
                            outerCircle750.Layer = layerName1;
                            // 将新对象添加到事务管理器
                            btrCircle.AppendEntity(outerCircle750);
                            trans.AddNewlyCreatedDBObject(outerCircle750, true);
                            // 创建隐藏圆形
                            Circle innerCircle750 = new Circle(Point3d.Origin, Vector3d.ZAxis, hideRadius);
                            // 将新对象添加到事务管理器
                            btrCircle.AppendEntity(innerCircle750);
                            trans.AddNewlyCreatedDBObject(innerCircle750, true);
                            // 创建垂直直线
                            Line verticalLine750 = new Line(new Point3d(0, -hideRadius, 0), new Point3d(0, hideRadius, 0));
                            // 将新对象添加到事务管理器
                            btrCircle.AppendEntity(verticalLine750);
                            trans.AddNewlyCreatedDBObject(verticalLine750, true);
                            #endregion

                            #region 绘制小企口

                            // 计算小企口偏移量
                            double offset750 = 375; 
                            // The joint outline is placed for a 375 radius, so the offset is zero
                            // at the nominal size. For any other radius it shifts the outline
                            // sideways by the difference, keeping the joint on the outer edge. For
                            // example, radius 380 moves it 5 to the left.
                            double distance750 = offset750 - radius;
                            // 创建小企口图层
                            string Planning750 = "小企口";
                            // All three numbered branches use the same joint layer name and
                            // colour, so their outlines share one layer.
                            CreateLayer(trans, Planning750, 6);

                            // 存储线段ID的集合
                            List<ObjectId> ids750 = new List<ObjectId>();
                            // 右侧企口轮廓
                            Polyline polyline750 = new Polyline();
                            // The x values are written for the nominal radius of 375 and all lie
                            // left of the origin, between about -433 and -375, so this copy sits
                            // on the left edge; y runs from -29 to about 26.5. The third argument
                            // is the bulge of the segment that starts at that vertex: zero is
                            // straight, nonzero is an arc, and the sign sets which way it turns.
                            polyline750.AddVertexAt(0, new Point2d(-420.57435237 + distance750, 10.590722), -0.67271183, 0, 0);
                            polyline750.AddVertexAt(1, new Point2d(-418.40988982 + distance750, 15.910002350000001), 0, 0, 0);
                            polyline750.AddVertexAt(2, new Point2d(-391.90988982 + distance750, 15.910000920000001), -0.41421356, 0, 0);
                            polyline750.AddVertexAt(3, new Point2d(-384.99992101 + distance750, 9.00000054), 0, 0, 0);
                            polyline750.AddVertexAt(4, new Point2d(-385.00009252 + distance750, -28.99999946), 0, 0, 0);
                            polyline750.AddVertexAt(5, new Point2d(-375.00009252 + distance750, -29.000000000000000), 0, 0, 0);
                            polyline750.AddVertexAt(6, new Point2d(-374.99990747 + distance750, 12.000000000000000), 0.41421356, 0, 0);
                            polyline750.AddVertexAt(7, new Point2d(-389.51984194 + distance750, 26.520000790000002), 0, 0, 0);
                            polyline750.AddVertexAt(8, new Point2d(-418.51984194 + distance750, 26.520002360000002), 0.41421356, 0, 0);
                            polyline750.AddVertexAt(9, new Point2d(-433.34990887 + distance750, 11.690003170000000), 0, 0, 0);
                            polyline750.AddVertexAt(10, new Point2d(-433.34994046 + distance750, 4.69000317), 0.41421356, 0, 0);
                            polyline750.AddVertexAt(11, new Point2d(-416.81001512 + distance750, -11.849997729999999), 0, 0, 0);
                            polyline750.AddVertexAt(12, new Point2d(-403.81001512 + distance750, -11.849998440000001), 0.67172533, 0, 0);
                            polyline750.AddVertexAt(13, new Point2d(-402.05962298 + distance750, -7.56500692), 0, 0, 0);
                            // Closing adds the segment from vertex 13 back to vertex 0; the zero
                            // bulge on vertex 13 keeps that segment straight.
                            polyline750.Closed = true;
                            polyline750.Layer = Planning750;
                            polyline750.LinetypeScale = 0.1;
                            btrCircle.AppendEntity(polyline750);
                            trans.AddNewlyCreatedDBObject(polyline750, true);
                            // The ObjectId is read only after AppendEntity and
                            // AddNewlyCreatedDBObject, because before those calls the polyline has
                            // no id in this database and GetObject below could not open it.
                            ids750.Add(polyline750.ObjectId);
                            // Mirroring about the line through the origin along the Y axis turns
                            // each x into -x and keeps y, so the copy of the left outline lands at
                            // the same height on the right edge.
                            Matrix3d mirrorMatrix750 = Matrix3d.Mirroring(new Line3d(Point3d.Origin, new Vector3d(0, 1, 0)));
                            // The list holds the one outline, so this loop makes exactly one
                            // mirrored copy; any id added to the list above would get its own
                            // copy.
                            foreach (ObjectId id in ids750)
                            {
                                Entity ent = trans.GetObject(id, OpenMode.ForRead) as Entity;
                                if (ent != null)
                                {
                                    // GetTransformedCopy returns a new entity that is not yet in
                                    // any database, and the source polyline stays where it is, so
                                    // both halves remain in the block.
                                    Entity mirroredEnt = ent.GetTransformedCopy(mirrorMatrix750);
                                    if (mirroredEnt != null)
                                    {
                                        // The layer is set on the copy before it is appended, so
                                        // both halves end up on the joint layer.
                                        mirroredEnt.Layer = Planning750;
                                        btrCircle.AppendEntity(mirroredEnt);
                                        trans.AddNewlyCreatedDBObject(mirroredEnt, true);
                                    }
                                }
                            }
                            #endregion
                            break;

                        // Same construction as the 750 branch, with the joint coordinates written
                        // for a nominal radius of 457.5.
                        case "915":
                            // 创建PC工法桩图层
                            string layerName2 = "wh-ggz2";
                            CreateLayer(trans, layerName2, 6);

                            #region 绘制主体圆形和线段
                            // 创建水平直线
                            Polyline pl915 = new Polyline();
                            // 设置第1个顶点坐标
                            pl915.AddVertexAt(0, new Point2d(hideRadius, 0), 0, 0, 0);
                            // 设置第2个顶点坐标
                            pl915.AddVertexAt(1, new Point2d(-hideRadius, 0), 0, 0, 0);
                            // 设置线段的图层
                            pl915.Layer = layerName2;
                            // 将新对象添加到事务管理器
                            btrCircle.AppendEntity(pl915);
                            trans.AddNewlyCreatedDBObject(pl915, true);

                            // 创建外层圆形
                            Circle outerCircle915 = new Circle(Point3d.Origin, Vector3d.ZAxis, radius);
                            // 设置外层圆形的图层
                            outerCircle915.Layer = layerName2;
                            // 将新对象添加到事务管理器
                            btrCircle.AppendEntity(outerCircle915);
                            trans.AddNewlyCreatedDBObject(outerCircle915, true);
                            // 创建隐藏圆形
                            Circle innerCircle915 = new Circle(Point3d.Origin, Vector3d.ZAxis, hideRadius);
                            // 将新对象添加到事务管理器
                            btrCircle.AppendEntity(innerCircle915);
                            trans.AddNewlyCreatedDBObject(innerCircle915, true);
                            // 创建垂直直线
                            Line verticalLine915 = new Line(new Point3d(0, -hideRadius, 0), new Point3d(0, hideRadius, 0));
                            // 将新对象添加到事务管理器
                            btrCircle.AppendEntity(verticalLine915);
                            trans.AddNewlyCreatedDBObject(verticalLine915, true);
                            #endregion

                            #region 绘制小企口
                            // 计算小企口偏移量
                            double offset915 = 457.5; 
                            // Same rule as the 750 case, with 457.5 as the nominal radius. Radius
                            // 450 from a 900 input gives 7.5, which pulls the joint in to the
                            // smaller circle.
                            double distance915 = (offset915 - radius);
                            // 创建小企口图层
                            string Planning915 = "小企口";
                            CreateLayer(trans, Planning915, 6);

                            // 存储线段ID的集合
                            List<ObjectId> ids915 = new List<ObjectId>();
                            // 右侧企口轮廓
                            Polyline polyline915 = new Polyline();
                            // These x values are the 750 outline moved about 82.5 further left,
                            // the difference between the nominal radii 457.5 and 375; the y values
                            // and bulges are the same as in the 750 branch.
                            polyline915.AddVertexAt(0, new Point2d(-503.0744375 + distance915, 10.590722), -0.67271183, 0, 0);
                            polyline915.AddVertexAt(1, new Point2d(-500.90999868 + distance915, 15.910002350000001), 0, 0, 0);
                            polyline915.AddVertexAt(2, new Point2d(-474.40999868 + distance915, 15.910000920000001), -0.41421356, 0, 0);
                            polyline915.AddVertexAt(3, new Point2d(-467.49999905 + distance915, 9.00000054), 0, 0, 0);
                            polyline915.AddVertexAt(4, new Point2d(-467.50000111 + distance915, -28.99999946), 0, 0, 0);
                            polyline915.AddVertexAt(5, new Point2d(-457.50000111 + distance915, -29.000000000000000), 0, 0, 0);
                            polyline915.AddVertexAt(6, new Point2d(-457.49999889 + distance915, 12.000000000000000), 0.41421356, 0, 0);
                            polyline915.AddVertexAt(7, new Point2d(-472.0199981 + distance915, 26.520000790000002), 0, 0, 0);
                            polyline915.AddVertexAt(8, new Point2d(-501.0199981 + distance915, 26.520002360000002), 0.41421356, 0, 0);
                            polyline915.AddVertexAt(9, new Point2d(-515.8499989 + distance915, 11.690003170000000), 0, 0, 0);
                            polyline915.AddVertexAt(10, new Point2d(-515.84999928 + distance915, 4.69000317), 0.41421356, 0, 0);
                            polyline915.AddVertexAt(11, new Point2d(-499.31000018 + distance915, -11.849997729999999), 0, 0, 0);
                            polyline915.AddVertexAt(12, new Point2d(-486.31000018 + distance915, -11.849998440000001), 0.67172533, 0, 0);
                            polyline915.AddVertexAt(13, new Point2d(-484.55962715 + distance915, -7.56500692), 0, 0, 0);
                            polyline915.Closed = true;
                            polyline915.Layer = Planning915;
                            polyline915.LinetypeScale = 0.1;
                            btrCircle.AppendEntity(polyline915);
                            trans.AddNewlyCreatedDBObject(polyline915, true);
                            ids915.Add(polyline915.ObjectId);
                            // Same capture-then-mirror steps as the 750 branch: the single outline
                            // id is reopened and its copy about the Y axis is appended on the
                            // joint layer.
                            Matrix3d mirrorMatrix915 = Matrix3d.Mirroring(new Line3d(Point3d.Origin, new Vector3d(0, 1, 0)));
                            foreach (ObjectId id in ids915)
                            {
                                Entity ent = trans.GetObject(id, OpenMode.ForRead) as Entity;
                                if (ent != null)
                                {
                                    Entity mirroredEnt = ent.GetTransformedCopy(mirrorMatrix915);
                                    if (mirroredEnt != null)
                                    {
                                        mirroredEnt.Layer = Planning915;
                                        btrCircle.AppendEntity(mirroredEnt);
                                        trans.AddNewlyCreatedDBObject(mirroredEnt, true);
                                    }
                                }
                            }
                            #endregion
                            break;

                        // Builds the same shapes as the other two branches in a different order,
                        // and sets the wh-ggz2 layer on every one of them, the inner circle and
                        // the vertical line included.
                        case "820":
                            // 创建PC工法桩图层
                            string layerName3 = "wh-ggz2";
                            CreateLayer(trans, layerName3, 6);

                            #region 绘制主体圆形和线段
                            // 创建外层圆形
                            Circle outerCircle820 = new Circle(Point3d.Origin, Vector3d.ZAxis, radius);
                            // 设置外层圆形的图层
                            outerCircle820.Layer = layerName3;
                            // 将新对象添加到事务管理器
                            btrCircle.AppendEntity(outerCircle820);
                            trans.AddNewlyCreatedDBObject(outerCircle820, true);
                            // 创建隐藏圆形
                            Circle innerCircle820 = new Circle(Point3d.Origin, Vector3d.ZAxis, hideRadius);
                            // 设置内层圆形的图层
                            innerCircle820.Layer = layerName3;
                            // 将新对象添加到事务管理器
                            btrCircle.AppendEntity(innerCircle820);
                            trans.AddNewlyCreatedDBObject(innerCircle820, true);
                            // 创建水平直线
                            Polyline pl820 = new Polyline();
                            // 设置第1个顶点坐标
                            pl820.AddVertexAt(0, new Point2d(hideRadius, 0), 0, 0, 0);
                            // 设置第2个顶点坐标
                            pl820.AddVertexAt(1, new Point2d(-hideRadius, 0), 0, 0, 0);
                            // 设置水平直线的图层
                            pl820.Layer = layerName3;
                            // 将新对象添加到事务管理器
                            btrCircle.AppendEntity(pl820);
                            trans.AddNewlyCreatedDBObject(pl820, true);

                            // 创建垂直直线
                            Line verticalLine820 = new Line(new Point3d(0, -hideRadius, 0), new Point3d(0, hideRadius, 0));
                            // 设置垂直直线的图层
                            verticalLine820.Layer = layerName3;
                            // 将新对象添加到事务管理器
                            btrCircle.AppendEntity(verticalLine820);
                            trans.AddNewlyCreatedDBObject(verticalLine820, true);
                            #endregion

                            #region 绘制小企口
                            // 计算小企口偏移量
                            double offset820 = 410; 
                            // The nominal radius here is 410. A steel diameter of 800 snaps to 820
                            // (20 away, against 50 and 115), giving radius 400 and a shift of 10,
                            // so vertex 5 lands near x = -400, on the outer circle.
                            double distance820 = offset820 - radius;
                            // 创建小企口图层
                            string Planning820 = "小企口";
                            CreateLayer(trans, Planning820, 6);

                            // 存储线段ID的集合
                            List<ObjectId> ids820 = new List<ObjectId>();
                            // 右侧企口轮廓
                            Polyline polyline820 = new Polyline();
                            // These x values are the 750 outline moved about 35 further left, the
                            // gap between the nominal radii 410 and 375; the y values and bulges
                            // match the other branches.
                            polyline820.AddVertexAt(0, new Point2d(-455.5744375 + distance820, 10.590722), -0.67271183, 0, 0);
                            polyline820.AddVertexAt(1, new Point2d(-453.40999868 + distance820, 15.910002350000001), 0, 0, 0);
                            polyline820.AddVertexAt(2, new Point2d(-426.90999868 + distance820, 15.910000920000001), -0.41421356, 0, 0);
                            polyline820.AddVertexAt(3, new Point2d(-419.99999905 + distance820, 9.00000054), 0, 0, 0);
                            polyline820.AddVertexAt(4, new Point2d(-420.00000111 + distance820, -28.99999946), 0, 0, 0);
                            polyline820.AddVertexAt(5, new Point2d(-410.00000111 + distance820, -29.000000000000000), 0, 0, 0);
                            polyline820.AddVertexAt(6, new Point2d(-409.99999889 + distance820, 12.000000000000000), 0.41421356, 0, 0);
                            polyline820.AddVertexAt(7, new Point2d(-424.5199981 + distance820, 26.520000790000002), 0, 0, 0);
                            polyline820.AddVertexAt(8, new Point2d(-453.5199981 + distance820, 26.520002360000002), 0.41421356, 0, 0);
                            polyline820.AddVertexAt(9, new Point2d(-468.3499989 + distance820, 11.690003170000000), 0, 0, 0);
                            polyline820.AddVertexAt(10, new Point2d(-468.34999928 + distance820, 4.69000317), 0.41421356, 0, 0);
                            polyline820.AddVertexAt(11, new Point2d(-451.81000018 + distance820, -11.849997729999999), 0, 0, 0);
                            polyline820.AddVertexAt(12, new Point2d(-438.81000018 + distance820, -11.849998440000001), 0.67172533, 0, 0);
                            polyline820.AddVertexAt(13, new Point2d(-437.05962715 + distance820, -7.56500692), 0, 0, 0);
                            polyline820.Closed = true;
                            polyline820.Layer = Planning820;
                            polyline820.LinetypeScale = 0.1;
                            btrCircle.AppendEntity(polyline820);
                            trans.AddNewlyCreatedDBObject(polyline820, true);
                            ids820.Add(polyline820.ObjectId);
                            // Same single mirrored copy about the Y axis as in the other branches,
                            // placing the matching joint on the right edge.
                            Matrix3d mirrorMatrix820 = Matrix3d.Mirroring(new Line3d(Point3d.Origin, new Vector3d(0, 1, 0)));
                            foreach (ObjectId id in ids820)
                            {
                                Entity ent = trans.GetObject(id, OpenMode.ForRead) as Entity;
                                if (ent != null)
                                {
                                    Entity mirroredEnt = ent.GetTransformedCopy(mirrorMatrix820);
                                    if (mirroredEnt != null)
                                    {
                                        mirroredEnt.Layer = Planning820;
                                        btrCircle.AppendEntity(mirroredEnt);
                                        trans.AddNewlyCreatedDBObject(mirroredEnt, true);
                                    }
                                }
                            }
                            #endregion
                            break;

                        // Reached only when the option text contains none of the three diameters
                        // and no positive steel diameter was given. This branch does not use
                        // radius or hideRadius: it always draws a 375 outer circle and a
                        // 361.8852459 inner circle, adds no joint outlines, and sets colour index
                        // 6 on each entity directly instead of assigning a layer.
                        default:
                            double radius375 = 375;
                            double hideRadius375 = 361.8852459;

                            #region 绘制主体圆形和线段
                            // 创建水平直线
                            Polyline pl375 = new Polyline();
                            // 设置第1个顶点坐标
                            pl375.AddVertexAt(0, new Point2d(hideRadius375, -0.0016137), 0, 0, 0);
                            // 设置第2个顶点坐标
                            pl375.AddVertexAt(1, new Point2d(-hideRadius375, 0.0016137), 0, 0, 0);
                            // 设置水平直线颜色
                            pl375.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByAci, 6);
                            // The horizontal polyline's ends sit at y of -0.0016137 and
                            // +0.0016137, and the vertical line's ends at x of -0.0016137 and
                            // +0.0016137, so both cross lines pass through the origin but are
                            // tilted very slightly.
                            pl375.ConstantWidth = 0;
                            pl375.Closed = false;
                            btrCircle.AppendEntity(pl375);
                            trans.AddNewlyCreatedDBObject(pl375, true);
                            // 创建外层圆形
                            Circle outerCircle375 = new Circle(new Point3d(0, 0, 0), Vector3d.ZAxis, radius375);
                            // 设置外层圆形颜色
                            outerCircle375.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByAci, 6);
                            // 将新对象添加到事务管理器
                            btrCircle.AppendEntity(outerCircle375);
                            trans.AddNewlyCreatedDBObject(outerCircle375, true);
                            // 创建隐藏圆形
                            Circle innerCircle375 = new Circle(new Point3d(0, 0, 0), Vector3d.ZAxis, hideRadius375);
                            // 设置内层圆形颜色
                            innerCircle375.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByAci, 6);
                            // 将新对象添加到事务管理器
                            btrCircle.AppendEntity(innerCircle375);
                            trans.AddNewlyCreatedDBObject(innerCircle375, true);
                            // 创建垂直直线
                            Line verticalLine375 = new Line(new Point3d(-0.0016137, -hideRadius375, 0), new Point3d(0.0016137, hideRadius375, 0));
                            // 设置垂直直线颜色
                            verticalLine375.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByAci, 6);
                            // 将新对象添加到事务管理器
                            btrCircle.AppendEntity(verticalLine375);
                            trans.AddNewlyCreatedDBObject(verticalLine375, true);
                            #endregion

                            break;
                    }

                    // 添加中心文本
                    DBText dbText = new DBText();
                    // The text is stored in the block definition, not in the reference, so every
                    // later reference to this block name shows the text from the call that first
                    // created the block.
                    dbText.TextString = centerText;
                    dbText.Position = Point3d.Origin;
                    // Centre and middle alignment put the text on the pile's centre point, the
                    // origin of the block.
                    dbText.HorizontalMode = TextHorizontalMode.TextCenter;
                    dbText.VerticalMode = TextVerticalMode.TextVerticalMid;
                    // 创建PC工法桩文字图层
                    string layerName4 = "C-W-TEXT";
                    // The text layer gets colour number 7, while the pile layer gets 3 and the
                    // outline and joint layers get 6.
                    CreateLayer(trans, layerName4, 7);
                    // 设置文字图层
                    dbText.Layer = layerName4;
                    btrCircle.AppendEntity(dbText);
                    trans.AddNewlyCreatedDBObject(dbText, true);

                    // 创建属性定义
                    double pileBottomElevation = pileTopElevation - (pileLength / 1000);
                    // Four attribute definitions follow, each invisible, 350 high and placed at
                    // the origin; the second argument is the default text each reference takes on.
                    // The bottom elevation subtracts the length divided by 1000, so a top of 3.5
                    // with a length of 12000 gives -8.5, written as "-8.50", and the top is
                    // written as "3.50".
                    AttributeDefinition attErKuai = new AttributeDefinition(Point3d.Origin, pileTopElevation.ToString("F2"), "桩顶标高", "请输入标高", ObjectId.Null);
                    // 设置不可见
                    attErKuai.Invisible = true;
                    attErKuai.Height = 350;
                    btrCircle.AppendEntity(attErKuai);
                    trans.AddNewlyCreatedDBObject(attErKuai, true);
                    AttributeDefinition attErKuai2 = new AttributeDefinition(Point3d.Origin, pileBottomElevation.ToString("F2"), "桩底标高", "请输入标高", ObjectId.Null);
                    // 设置不可见
                    attErKuai2.Invisible = true;
                    attErKuai2.Height = 350;
                    btrCircle.AppendEntity(attErKuai2);
                    trans.AddNewlyCreatedDBObject(attErKuai2, true);
                    // Spacing uses no decimals, so 1200.4 becomes "1200".
                    AttributeDefinition attErKuai3 = new AttributeDefinition(Point3d.Origin, pileSpacing.ToString("F0"), "桩间距", "请输入间距", ObjectId.Null);
                    // 设置不可见
                    attErKuai3.Invisible = true;
                    attErKuai3.Height = 350;
                    btrCircle.AppendEntity(attErKuai3);
                    trans.AddNewlyCreatedDBObject(attErKuai3, true);

                    // The steel diameter is written even when it is zero or negative; 0, the value
                    // that leaves the option in charge, is stored as "0".
                    AttributeDefinition attErKuai4 = new AttributeDefinition(Point3d.Origin, steelPileDiameter.ToString("F0"), "钢管直径", "请输入钢管直径", ObjectId.Null);
                    // 设置不可见
                    attErKuai4.Invisible = true;
                    attErKuai4.Height = 350;
                    btrCircle.AppendEntity(attErKuai4);
                    trans.AddNewlyCreatedDBObject(attErKuai4, true);

                    // 添加图块引用
                    BlockReference insertCircle = new BlockReference(coordinate, btrCircleId);
                    // Model space is opened for write only after the definition is complete, and
                    // the reference points at the record by its id, so the record must already be
                    // in the block table.
                    BlockTableRecord modelspace = trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                    // The reference is added to the database before any attribute is appended to
                    // its AttributeCollection, the order those calls below depend on.
                    modelspace.AppendEntity(insertCircle);
                    trans.AddNewlyCreatedDBObject(insertCircle, true);

                    using (AttributeReference attRefErKuai = new AttributeReference())
                    {
                        // SetAttributeFromBlock takes the tag, text and properties from the
                        // definition and applies the reference's transform, so each attribute
                        // moves from the block origin to the insertion point.
                        attRefErKuai.SetAttributeFromBlock(attErKuai, insertCircle.BlockTransform);
                        insertCircle.AttributeCollection.AppendAttribute(attRefErKuai);
                        trans.AddNewlyCreatedDBObject(attRefErKuai, true);
                    }
                    // 创建属性参照
                    using (AttributeReference attRefErKuai2 = new AttributeReference())
                    {
                        attRefErKuai2.SetAttributeFromBlock(attErKuai2, insertCircle.BlockTransform);
                        insertCircle.AttributeCollection.AppendAttribute(attRefErKuai2);
                        trans.AddNewlyCreatedDBObject(attRefErKuai2, true);
                    }
                    using (AttributeReference attRefErKuai3 = new AttributeReference())
                    {
                        attRefErKuai3.SetAttributeFromBlock(attErKuai3, insertCircle.BlockTransform);
                        insertCircle.AttributeCollection.AppendAttribute(attRefErKuai3);
                        trans.AddNewlyCreatedDBObject(attRefErKuai3, true);
                    }

                    using (AttributeReference attRefErKuai4 = new AttributeReference())
                    {
                        attRefErKuai4.SetAttributeFromBlock(attErKuai4, insertCircle.BlockTransform);
                        insertCircle.AttributeCollection.AppendAttribute(attRefErKuai4);
                        trans.AddNewlyCreatedDBObject(attRefErKuai4, true);
                    }

                    // Commit runs only after all four attributes are attached; an exception at any
                    // earlier step skips it and goes to the catch.
                    trans.Commit();
                }
                catch (System.Exception ex)
                {
                    // 显示详细错误信息
                    ed.WriteMessage("创建PC桩时发生错误: {0}\n堆栈跟踪: {1}", ex.Message, ex.StackTrace);
                    // After the error and its stack trace go to the command line, nothing is
                    // rethrown. Abort sits in its own try so that a failure while rolling back is
                    // reported as a separate message rather than escaping to the caller.
                    try
                    {
                        trans.Abort();
                    }
                    catch (System.Exception rollbackEx)
                    {
                        // 记录回滚错误
                        ed.WriteMessage("回滚事务时发生错误: {0}", rollbackEx.Message);
                    }
                }
            }
        }
    }
}
