/*
 * Builds a named block definition on first use and inserts a reference to it into model space at a
 * given point, optionally flipped. The definition holds lines and arcs on one layer, a centred
 * text on a second layer, and four hidden attribute definitions. Everything runs inside one
 * transaction: the block table is read and extended only when the name is absent, and then model
 * space is opened for writing. Attribute references for the new insert are copied from whatever
 * attribute definitions the block record holds, so a reused block supplies the defaults it was
 * first built with. Any exception is written to the editor and the transaction is aborted.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace MyTool.CADMainView
{
    partial class CadUnits
    {
        /// <summary>
        /// The name is the key. Geometry, text and attribute defaults come from the other arguments
        /// only when no block of that name exists yet. Later calls with the same name insert the
        /// existing definition and ignore centerText, selectedOption, the elevations and the
        /// spacing.
        /// </summary>
        public static void CreateLsPileBlock(Document doc, Database db, Editor ed, Point3d coordinate, string name, string centerText, string selectedOption, double pileTopElevation, double pileLength, double pileSpacing, bool isMirror = false)
        {
            // All database changes go through this transaction and persist only when Commit is
            // reached. If the using block ends without a commit, the transaction is disposed and
            // its work is discarded.
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                try
                {
                    BlockTable bt;
                    bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    ObjectId existingBtrId = ObjectId.Null;

                    // An existing definition is reused as it is, so the geometry and attribute
                    // defaults from an earlier call win over the current arguments.
                    if (bt.Has(name))
                    {
                        existingBtrId = bt[name];

                    }
                    else
                    {
                        // The record is not part of the database until bt.Add below. The lambdas
                        // that follow capture it and append entities to it.
                        BlockTableRecord btr = new BlockTableRecord();
                        btr.Name = name;


                        // 确保图层存在并配置图层属性
                        string layerNamePile = "拉森钢板桩";
                        // This runs before the line and arc helpers assign this layer name to each
                        // entity they create.
                        CreateLayer(trans, layerNamePile, 3);

                        // 切换图块表记录到写入模式
                        bt.UpgradeOpen();

                        // 将块定义添加到图块表中
                        existingBtrId = bt.Add(btr);
                        // The table was upgraded to write mode just above, because Add fails on a
                        // table opened for read. Registering the new record right after Add lets
                        // it be committed or rolled back with everything else.
                        trans.AddNewlyCreatedDBObject(btr, true);

                        List<ObjectId> originalIds = new List<ObjectId>();

                        // ---------- 内部工具函数，用来生成带图层的线 / 圆弧 ----------
                        Action<double, double, double, double> AddLine = (x1, y1, x2, y2) =>
                        {
                            // Every line lies at Z = 0 in the block's own coordinates. The
                            // insertion point and scale of the reference place it in the drawing.
                            var l = new Line(new Point3d(x1, y1, 0), new Point3d(x2, y2, 0));
                            l.Layer = layerNamePile;
                            // The entity is appended to the block record before the transaction
                            // takes it over, so it already has an owner. AddArc keeps the same
                            // order.
                            btr.AppendEntity(l);
                            trans.AddNewlyCreatedDBObject(l, true);
                            originalIds.Add(l.ObjectId);
                        };

                        Action<double, double, double, double, double> AddArc = (cx, cy, r, startDeg, endDeg) =>
                        {
                            // Angles arrive in degrees and are converted to radians. The arc runs
                            // counterclockwise about the Z axis from start to end. For example,
                            // start 312 and end 90 sweep 360 − 312 + 90 = 138 degrees through 0,
                            // not 222 degrees.
                            var a = new Arc(new Point3d(cx, cy, 0), Vector3d.ZAxis, r,
                                            startDeg * Math.PI / 180, endDeg * Math.PI / 180);
                            a.Layer = layerNamePile;
                            btr.AppendEntity(a);
                            trans.AddNewlyCreatedDBObject(a, true);
                            originalIds.Add(a.ObjectId);
                        };

                        // Only the three labels below draw geometry, and the match is exact. Any
                        // other string, or null, matches no case and draws no outline. The text
                        // and attributes are still added, and the block is still created under
                        // this name.
                        switch (selectedOption)
                        {
                            #region 已更新图层代码400  170  的板桩

                            // Each case draws an upper part plus two end details that mirror each
                            // other. Here they mirror about x = −200. The line at x = 18.75 pairs
                            // with x = −418.75. The arc centred at x = 7.69 spanning 9 to 46
                            // degrees pairs with the one at −407.69 spanning 180 − 46 = 134 to 180
                            // − 9 = 171 degrees.
                            case "400×170":

                                // ---------- 直线 ----------
                                AddLine(-5.12000002 , 10.49999999 , 0.00000000      , 10.49999999);  
                                // The top horizontal line sits at y = 170, the same figure as the
                                // second number in the case label. The 400×125 case places it at y
                                // = 125.
                                AddLine(-306.33016532 , 169.99999999 , -93.66983468 , 170.00000001);
                                AddLine(-294.40677802 , 157.50000001 , -105.59322198 , 157.50000003);
                                // The slanted lines join the upper part to the end details. One
                                // pair leans left and the other leans right, and the pairs mirror
                                // each other about x = −200.
                                AddLine(-317.6039589 , 140.65555019 , -358.01747673 , -11.72129034);
                                AddLine(-325.6611494 , 155.12962518 , -366.19698993 , 2.37037487);
                                AddLine(-82.39604109 , 140.65555021 , -41.98252327 , -11.72129031);
                                AddLine(-74.3388506  , 155.12962519 , -33.80301004 , 2.37037489);
                                AddLine(-373.60458673 , -25.00000001 , -405.24999998 ,-25.00000001);
                                AddLine(-385.52797403 , -12.5        , -405.24999999 , -12.5);
                                AddLine(-418.75       , -3.18038768  , -418.75 , -11.50000001);
                                AddLine(-409.24999998 , -9.5         , -409.24999998 , -7.87028585);
                                AddLine(-407.25739181 , -5.05380252  , -393.45475179 , 6.78710152);
                                AddLine(-394.87999998 , 10.49999999  , -400.00000000 , 10.49999999);

                                AddLine(  -26.39541327 ,       -25.00000001  , 5.24999998  ,   -25.00000001);
                                AddLine(  -14.47202597 ,       -12.5   , 5.24999999  ,    -12.5);
                                AddLine(    18.75      ,        -3.18038768    , 18.75     ,        -11.50000001);
                                AddLine(     9.24999998 ,       -9.5   , 9.24999998  ,        -7.87028585);
                                AddLine(     7.25739181 ,       -5.05380252  , -6.54524821  ,           6.78710152);

                                // ---------- 圆弧 ----------
                                AddArc(-93.66983468 , 150.00000002 , 20 , 15         , 90);
                                AddArc(-107.0912406 , 131.04189903 , 26.50047486 , 21 , 87);
                                AddArc(-292.90875939 , 131.04189901 , 26.50047486 , 93 , 159);
                                AddArc(-306.33016532 , 150.00000001 , 20 , 90 , 165);

                                // Start 312 is greater than end 90, so this small arc wraps
                                // counterclockwise through 0 degrees. Its mirror at x = −5.12 runs
                                // from 90 to 228.
                                AddArc(-394.87999998 , 8.37000001    , 2.13 , 312        , 90);
                                AddArc(-385.52797402 , 7.49999999    , 20 , 270        , 345);
                                AddArc(-376.00810056 , -6.3908953    , 18.76367919 , 277 , 343);
                                AddArc(-405.37972041 , -8.5062939   , 3.99581229 , 194 , 272);
                                AddArc(-403.67641762 , -9.70038116   , 5.86635059  , 128        , 162);
                                AddArc(-402.02143127 , -8.27143127  , 17.03727289 , 191 , 259);
                                AddArc(-400.00000000 , -9.5          , 20 , 90          , 141);
                                AddArc(-407.69178832 , -4.87181861   , 11.18682188 , 134        , 171);
                                AddArc(7.69178832 , -4.87181861    , 11.18682188 , 9          , 46);

                                AddArc(2.02143127 , -8.27143127    , 17.03727289 , 281        , 349);
                                AddArc(5.37972041  , -8.5062939     , 3.99581229  , 268        , 346);
                                AddArc(-23.99189944 , -6.39089527    , 18.76367919 , 197   , 263);
                                AddArc(3.67641762 , -9.70038116   , 5.86635059 , 18    , 52);
                                AddArc(-5.12000002, 8.37000001       , 2.13       ,   90        , 228);
                                AddArc(0.00000000 , -9.5             , 20.00000000 ,   39    , 90);
                                AddArc(-14.47202595, 7.50000002      , 20.00000000 ,   195         , 270);

                                break;



                            #endregion

                            #region 已更新图层代码600  210  的板桩

                            // This case uses the same construction over a wider span. Its end
                            // details mirror about x = −300, so 18.75 pairs with −618.75. The top
                            // line runs at y = 210.
                            case "600×210":

                                // ---------- 直线 ----------
                                AddLine(-506.33016532, 209.99999999, -93.66983468, 210.00000001);
                                AddLine(-486.48849387, 191.99999999, -113.58925906, 192.00000001);
                                AddLine(-525.6611494, 195.12962518, -566.19698993, 2.37037487);
                                AddLine(-512.64908585, 175.03453227, -555.06430491, -11.87686417);
                                AddLine(-609.24999998, -9.5, -609.24999998, -7.87028585);
                                AddLine(-618.75, -3.18038768, -618.75, -11.50000001);
                                AddLine(-585.52797403, -12.5, -605.24999999, -12.5);
                                AddLine(-570.7213833, -25.01471287, -605.24999998, -25.00000001);
                                AddLine(-607.25739181, -5.05380252, -593.45475179, 6.78710152);
                                AddLine(-594.87999998, 10.49999999, -600.00000000, 10.49999999);
                                AddLine(-74.3388506, 195.12962519, -33.80301004, 2.37037489);
                                AddLine(-87.35091598, 175.03881985, -44.93569509, -11.87686414);
                                AddLine(-29.2786167, -25.01471284, 5.24999998, -25.00000001);
                                AddLine(-14.47202597, -12.5, 5.24999999, -12.5);
                                AddLine(18.75, -3.18038768, 18.75, -11.50000001);
                                AddLine(9.24999998, -9.5, 9.24999998, -7.87028585);
                                AddLine(7.25739181, -5.05380252, -6.54524821, 6.78710152);
                                AddLine(-5.12000002, 10.49999999, 0, 10.49999999);

                                // ---------- 圆弧 ----------
                                AddArc(-506.33016532, 190.00000001, 20, 90, 165);
                                AddArc(-487.90876123, 165.53761143, 26.50047486, 87, 159);
                                AddArc(-112.0912406, 165.54189901, 26.50047486, 21, 93);
                                AddArc(-93.66983468, 190.00000002, 20, 15, 90);

                                // These are the right-hand end details. They use the same
                                // coordinates as in the 400 cases, apart from the arc centred at x
                                // = −26.99.
                                AddArc(7.69178832, -4.87181861, 11.18682188, 9, 46);
                                AddArc(2.02143127, -8.27143127, 17.03727289, 281, 349);
                                AddArc(5.37972041, -8.5062939, 3.99581229, 268, 346);
                                AddArc(3.67641762, -9.70038116, 5.86635059, 18, 52);
                                AddArc(-26.99189944, -6.39089527, 18.76367919, 197, 263);
                                AddArc(-5.12000002, 8.37000001, 2.13, 90, 228);
                                AddArc(0, -9.5, 20, 39, 90);
                                AddArc(-14.47202595, 7.50000002, 20, 195, 270);

                                // These are the left-hand end details. Each one is the x = −300
                                // mirror of a right-hand item, with its angles replaced by 180
                                // minus the original angles.
                                AddArc(-585.52797402, 7.49999999, 20, 270, 345);
                                AddArc(-573.00810056, -6.3908953, 18.76367919, 277, 343);
                                AddArc(-602.02143127, -8.27143127, 17.03727289, 191, 259);
                                AddArc(-605.37972041, -8.5062939, 3.99581229, 194, 272);
                                AddArc(-603.67641762, -9.70038116, 5.86635059, 128, 162);
                                AddArc(-594.87999998, 8.37000001, 2.13, 312, 90);
                                AddArc(-600, -9.5, 20, 90, 141);
                                AddArc(-607.69178832, -4.87181861, 11.18682188, 134, 171);

                                break;

                            #endregion
                          

                            #region 已更新图层代码400  125  的板桩

                            // This is the upper part of the 400×170 case moved down by 45. The top
                            // line is at 125 instead of 170, and the corner arcs are centred at
                            // 105 and 86.04 instead of 150 and 131.04. The slanted lines start at
                            // 95.66 and 110.13 instead of 140.66 and 155.13. The end details near
                            // y = 0 keep their coordinates.
                            case "400×125":

                                // ---------- 直线 ----------
                                AddLine(-306.33016532 , 124.99999999 , -93.66983468 , 125.00000001);
                                AddLine(-294.40677802 , 112.50000001 , -105.59322198 , 112.50000003);
                                AddLine(-325.6611494 , 110.12962518 , -366.19698993 , 2.37037487);

                                AddLine(-385.52797403 , -12.5        , -405.24999999 , -12.5);
                                AddLine(-373.60458673 , -25.00000001 , -405.24999998 , -25.00000001);
                                AddLine(-394.87999998 , 10.49999999  , -400.00000000 , 10.49999999);
                                AddLine(-407.25739181 , -5.05380252  , -393.45475179 , 6.78710152);
                                AddLine(-409.24999998 , -9.5         , -409.24999998 , -7.87028585);
                                AddLine(-418.75       , -3.18038768  , -418.75 , -11.50000001);
                                AddLine(-317.6039589  , 95.65555019  , -358.01747673 , -11.72129034);
                                AddLine(-74.3388506   , 110.12962519 , -33.80301004 , 2.37037489);

                                AddLine(18.75      , -3.18038768   , 18.75 , -11.50000001);
                                AddLine(7.25739181 , -5.05380252   , -6.54524821 , 6.78710152);
                                AddLine(-5.12000002, 10.49999999   , 0 , 10.49999999);
                                AddLine(9.24999998 , -9.5          , 9.24999998 , -7.87028585);
                                AddLine(-14.47202597, -12.5        , 5.24999999 , -12.5);
                                AddLine(-26.39541327 , -25.00000001 , 5.24999998 , -25.00000001);
                                AddLine(-82.39604109 , 95.65555021 , -41.98252327 ,-11.72129031);

                                // ---------- 圆弧 ----------
                                AddArc(-93.66983468 , 105.00000002 , 20 , 15         , 90);
                                AddArc(-107.0912406 , 86.04189903 , 26.50047486 , 21 , 87);
                                AddArc(-292.90875939 , 86.04189901 , 26.50047486 , 93 , 159);
                                AddArc(-306.33016532 , 105.00000001 , 20 , 90 , 165);

                                AddArc(-394.87999998 , 8.37000001    , 2.13 , 312        , 90);
                                AddArc(-385.52797402 , 7.49999999    , 20 , 270        , 345);
                                AddArc(-376.00810056 , -6.3908953    , 18.76367919 , 277 , 343);
                                AddArc(-405.37972041 , -8.5062939   , 3.99581229 , 194 , 272);
                                AddArc(-403.67641762 , -9.70038116   , 5.86635059  , 128        , 162);
                                AddArc(-402.02143127 , -8.27143127  , 17.03727289 , 191 , 259);
                                AddArc(-400.00000000 , -9.5          , 20 , 90          , 141);
                                AddArc(-407.69178832 , -4.87181861   , 11.18682188 , 134        , 171);
                                AddArc(7.69178832 , -4.87181861    , 11.18682188 , 9          , 46);

                                AddArc(2.02143127 , -8.27143127    , 17.03727289 , 281        , 349);
                                AddArc(5.37972041  , -8.5062939     , 3.99581229  , 268        , 346);
                                AddArc(-23.99189944 , -6.39089527    , 18.76367919 , 197   , 263);
                                AddArc(3.67641762 , -9.70038116   , 5.86635059 , 18    , 52);
                                AddArc(-5.12000002, 8.37000001       , 2.13       ,   90        , 228);
                                AddArc(0.00000000 , -9.5             , 20.00000000 ,   39    , 90);
                                AddArc(-14.47202595, 7.50000002      , 20.00000000 ,   195         , 270);

                                break;

                            #endregion


                        }
                        // ==================================================
                        // 后续附加内容（文本 & 属性定义）
                        // ==================================================

                        // 文本
                        var txt = new DBText();
                        // The text sits at the block origin, so it appears at the insertion point
                        // of every reference. Its content is fixed in the definition, not set per
                        // insert.
                        txt.TextString = centerText;
                        txt.Position = Point3d.Origin;
                        // The text is centred horizontally and aligned by its bottom, relative to
                        // the block origin.
                        txt.HorizontalMode = TextHorizontalMode.TextCenter;
                        txt.VerticalMode = TextVerticalMode.TextBottom;
                        var layerNameCW = "C-W-TEXT";
                        // The text goes on its own layer, separate from the outline geometry.
                        CreateLayer(trans, layerNameCW, 7);
                        txt.Layer = layerNameCW;
                        btr.AppendEntity(txt);
                        trans.AddNewlyCreatedDBObject(txt, true);

                        // 计算桩底标高
                        double pileBottomElevation = pileTopElevation - pileLength / 1000.0;

                        // 属性 1 桩顶标高
                        var attDef1 = new AttributeDefinition(
                            Point3d.Origin,
                            pileTopElevation.ToString("F2"),
                            "桩顶标高",
                            "请输入标高",
                            ObjectId.Null);
                        // All four attributes are hidden, have height 350 and sit at the block
                        // origin. Each has a distinct tag, so each value stays separate in the
                        // references. The F2 format turns 3.456 into "3.46", and the output
                        // follows the current culture's decimal separator.
                        attDef1.Invisible = true;
                        attDef1.Height = 350;
                        btr.AppendEntity(attDef1);
                        trans.AddNewlyCreatedDBObject(attDef1, true);

                        // 属性 2 桩底标高
                        var attDef2 = new AttributeDefinition(
                            Point3d.Origin,
                            pileBottomElevation.ToString("F2"),
                            "桩底标高",
                            "请输入标高",
                            ObjectId.Null);
                        // The default is pileTopElevation minus pileLength / 1000, shown with two
                        // decimals. For example, a top of 3.5 and a length of 12000 give 3.5 − 12
                        // = −8.5, stored as "-8.50".
                        attDef2.Invisible = true;
                        attDef2.Height = 350;
                        btr.AppendEntity(attDef2);
                        trans.AddNewlyCreatedDBObject(attDef2, true);

                        // 属性 3 桩间距
                        var attDef3 = new AttributeDefinition(
                            Point3d.Origin,
                            pileSpacing.ToString("F0"),
                            "桩间距",
                            "请输入间距",
                            ObjectId.Null);
                        // The F0 format rounds to a whole number, so a spacing of 399.6 is stored
                        // as "400" and 1200 as "1200".
                        attDef3.Invisible = true;
                        attDef3.Height = 350;
                        btr.AppendEntity(attDef3);
                        trans.AddNewlyCreatedDBObject(attDef3, true);

                        // 属性 4 钢板桩类型
                        var attDef4 = new AttributeDefinition(
                            Point3d.Origin,
                            selectedOption,
                            "钢板桩类型",
                            "钢板桩类型",
                            ObjectId.Null);
                        // The default here is the selectedOption string itself. It is recorded
                        // even when no case above matched it.
                        attDef4.Invisible = true;
                        attDef4.Height = 350;
                        btr.AppendEntity(attDef4);
                        trans.AddNewlyCreatedDBObject(attDef4, true);
                    }
                    // 创建块参照并插入到模型空间
                    BlockReference br = new BlockReference(coordinate, existingBtrId);
                    // Scaling Y by −1 mirrors the whole reference, geometry and attributes alike,
                    // across the horizontal line through the insertion point. X is unchanged, so
                    // left and right keep their order.
                    if (isMirror)
                    {
                        br.ScaleFactors = new Scale3d(1, -1, 1);
                    }
                    // The block table indexer works whether the table is still open for read or
                    // was upgraded above.
                    BlockTableRecord modelSpace = (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                    // The reference is appended and registered first because attribute references
                    // can only be added to a block reference that is already in the database.
                    modelSpace.AppendEntity(br);
                    trans.AddNewlyCreatedDBObject(br, true);
                    BlockTableRecord existingBtr = (BlockTableRecord)trans.GetObject(existingBtrId, OpenMode.ForRead);
                    // This walks every entity the block record owns. Lines, arcs and text make the
                    // as-cast yield null and are skipped, so only attribute definitions produce
                    // references. For a reused block, these are the definitions it already holds.
                    foreach (ObjectId entId in existingBtr)
                    {
                        AttributeDefinition attDef = trans.GetObject(entId, OpenMode.ForRead) as AttributeDefinition;
                        if (attDef != null)
                        {
                            using (AttributeReference attRef = new AttributeReference())
                            {
                                // SetAttributeFromBlock copies the tag, default value and
                                // properties from the definition. It also places the attribute
                                // through the reference's block transform, so the attribute
                                // follows both the insertion point and the mirror scale.
                                attRef.SetAttributeFromBlock(attDef, br.BlockTransform);
                                br.AttributeCollection.AppendAttribute(attRef);
                                trans.AddNewlyCreatedDBObject(attRef, true);
                            }
                        }
                    }
                    // Commit makes the new definition, the layer assignments, the reference and
                    // its attributes permanent together.
                    trans.Commit();
                }
                catch (System.Exception ex)
                {
                    // Any failure ends up here, including AutoCAD runtime exceptions, since they
                    // derive from System.Exception. The message and stack trace go to the command
                    // line, and the method then returns normally without rethrowing.
                    ed.WriteMessage("创建拉森钢板桩时发生错误: {0}\n堆栈跟踪: {1}", ex.Message, ex.StackTrace);
                    try
                    {
                        // Abort discards every object added through this transaction, including a
                        // block definition created during this call and the reference.
                        trans.Abort();
                    }
                    catch (System.Exception abortEx)
                    {
                        // A failure during the abort is also reported and swallowed, so the catch
                        // block itself never throws.
                        ed.WriteMessage("回滚事务时发生错误: {0}", abortEx.Message);
                    }
                }
            }

        }
    }
}
