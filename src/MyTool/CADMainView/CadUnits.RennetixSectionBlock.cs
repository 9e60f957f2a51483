/*
 * Creates a named block definition for a sheet-pile section, inserts one reference to it into
 * model space at the given point, and attaches top and bottom elevation attributes to that
 * reference. The block holds a closed outline whose width comes from the leading number of
 * steelType and whose depth is length, plus a small circle above it. When both uType strings and a
 * positive uTypeLength are given, it also holds a narrower rectangle on the right edge, and a
 * dashed line when the two types differ. All work happens in one transaction, and nothing is
 * written unless the final Commit is reached.
 */
#region

using System;
using System.Drawing;
using System.Linq;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;


using Color = System.Drawing.Color;
using Exception = System.Exception;
using Point2d = Autodesk.AutoCAD.Geometry.Point2d;
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;

#endregion

namespace MyTool.CADMainView
{
    internal partial class CadUnits
    {
        /// <summary>
        /// 插钢板桩图块
        /// 绘制图形元素：
        /// 外接圆 + 矩形概略轮廓
        /// 
        /// </summary>
        /// <param name="blockName"></param>
        /// <param name="doc"></param>
        /// <param name="db"></param>
        /// <param name="ed"></param>
        public static void CreatRENNETIXSecPileBlock(Document doc, Database db, Editor ed, string blockName,
                                                 string steelType, double length, double pileTopElevation,
                                                 Point3d insertPoint, string uType1 = "", string uType2 = "",
                                                 double uTypeLength = 0)
        {
            // An existing block of the same name stops the method after a message, so the drawing
            // is left unchanged.
            if (IsBlockNameExists(ed, db, blockName))
            {
                ed.WriteMessage("块名称重复，请修改块名！ " + blockName);
                return;
            }

            // If anything throws before Commit, disposing the transaction discards every object
            // added below.
            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                BlockTable blockTable = (BlockTable) transaction.GetObject(db.BlockTableId, OpenMode.ForRead);

                //创建一个块
                BlockTableRecord btr = new BlockTableRecord();

                // The record is built in memory and only joins the block table after all its
                // entities have been appended.
                btr.Name = blockName;

                string layerName = "C-W-XingGang";
                // Every entity drawn below is put on this layer; the 3 is passed through to
                // CreateLayer.
                CreateLayer(transaction, layerName, 3);

                //形成标高
                double pileBottomElevation = pileTopElevation - length / 1000;


                //基础尺寸
                Point3d leftTopPoint_road, rightBottomPoint_road;
                Polyline pl_Road = new Polyline(4);

                //钢板桩间距(700)
                double steelWay = 700;
                //从钢材型号中解析截面尺寸
                if (!string.IsNullOrEmpty(steelType))
                {
                    // 格式如 "800×180" 或 "800*180"，取 "*" 或 "×" 前的值
                    string[] Result = steelType.Split(new char[] {'*', '×'});
                    // The first split segment is the width: "800×180" gives 800. Text such as
                    // "abc" fails to parse and leaves the 700 default.
                    if (Result != null && Result.Length > 0)
                    {
                        double stsedPilewidth;
                        if (double.TryParse(Result[0], out stsedPilewidth))
                        {
                            steelWay = stsedPilewidth;
                        }
                    }
                }

                // The outline spans x = ±steelWay/2 around the block origin and runs from y = 500
                // down to y = -length. For example, 800 and 12000 give the corners (-400, 500) and
                // (400, -12000).
                leftTopPoint_road = new Point3d(Point3d.Origin.X - 0.5 * steelWay, Point3d.Origin.Y + 500,
                                                Point3d.Origin.Z);
                rightBottomPoint_road = new Point3d(Point3d.Origin.X + 0.5 * steelWay,
                                                    Point3d.Origin.Y - length, Point3d.Origin.Z);


                // Vertices go top-left, bottom-left, bottom-right, top-right, so Closed joins the
                // last one back to the first.
                pl_Road.AddVertexAt(0, new Point2d(leftTopPoint_road.X, leftTopPoint_road.Y), 0, 0, 0);
                pl_Road.AddVertexAt(1, new Point2d(leftTopPoint_road.X, rightBottomPoint_road.Y), 0, 0, 0);
                pl_Road.AddVertexAt(2, new Point2d(rightBottomPoint_road.X, rightBottomPoint_road.Y), 0, 0, 0);
                pl_Road.AddVertexAt(3, new Point2d(rightBottomPoint_road.X, leftTopPoint_road.Y), 0, 0, 0);

                pl_Road.Closed = true;

                pl_Road.Layer = layerName;

                // 读取UType1和UType2参数，解析板桩类型值并绘制投影虚线矩形
                WriteLog($"=== 板桩矩形绘制参数 ===");
                WriteLog($"uType1: '{uType1}', uType2: '{uType2}', uTypeLength: {uTypeLength}");

                // 只有当uTypeLength大于0时才绘制矩形
                if (!string.IsNullOrEmpty(uType1) && !string.IsNullOrEmpty(uType2) && uTypeLength > 0)
                {
                    // Any exception in this optional part is only logged, so the outline, circle
                    // and attributes are still created.
                    try
                    {
                        // 解析板桩类型值：1268 或 865
                        int uType1Value = 0;
                        int uType2Value = 0;

                        // 从字符串中提取主要类型值（取"*"前的部分）
                        string cleanUType1 = uType1.Contains("*") ? uType1.Split('*')[0] : uType1;
                        string cleanUType2 = uType2.Contains("*") ? uType2.Split('*')[0] : uType2;

                        if (!int.TryParse(cleanUType1, out uType1Value))
                        {
                            WriteLog($"警告：板桩1类型参数异常: {uType1}，使用默认值1268");
                            uType1Value = 1268;
                        }

                        if (!int.TryParse(cleanUType2, out uType2Value))
                        {
                            WriteLog($"警告：板桩2类型参数异常: {uType2}，使用默认值1268");
                            uType2Value = 1268;
                        }

                        WriteLog($"解析后的板桩类型值: uType1Value={uType1Value}, uType2Value={uType2Value}");

                        // 依据板桩类型值区分板桩厚度
                        double pileThickness = 369; // 默认厚度
                        
                        // Only an exact 865 and 865 pair gives 219; every other pair, including
                        // unknown values, uses 369.
                        if (uType1Value == 1268 && uType2Value == 1268)
                        {
                            pileThickness = 369;
                            WriteLog($"板桩类型: {uType1Value} + {uType2Value}，宽度: {pileThickness}");
                        }
                        else if (uType1Value == 865 && uType2Value == 865)
                        {
                            pileThickness = 219;
                            WriteLog($"板桩类型: {uType1Value} + {uType2Value}，宽度: {pileThickness}");
                        }
                        else
                        {
                            // 混合类型使用1268厚度
                            pileThickness = 369;
                            WriteLog($"板桩类型: {uType1Value} + {uType2Value}，宽度: {pileThickness} (混合类型或未知类型)");
                        }

                        // 板桩矩形：右边与截面右边对齐，宽度为板桩厚度，高度为uTypeLength
                        double halfWidth = steelWay / 2.0;
                        // The right edge sits on the outline's right edge and the width is the
                        // thickness. With steelWay 700 and thickness 369, leftX = 350 - 369 = -19,
                        // so the rectangle can extend past the centre line.
                        double leftX = halfWidth - pileThickness;
                        double topY = Point3d.Origin.Y;
                        double bottomY = Point3d.Origin.Y - uTypeLength;

                        // This rectangle starts at y = 0, not at the outline's top of 500, and
                        // reaches down to -uTypeLength.
                        Polyline uTypePolyline = new Polyline(4);
                        uTypePolyline.AddVertexAt(0, new Point2d(leftX, topY), 0, 0, 0);
                        uTypePolyline.AddVertexAt(1, new Point2d(leftX, bottomY), 0, 0, 0);
                        uTypePolyline.AddVertexAt(2, new Point2d(halfWidth, bottomY), 0, 0, 0);

                        uTypePolyline.AddVertexAt(3, new Point2d(halfWidth, topY), 0, 0, 0);
                        uTypePolyline.Closed = true;
                        uTypePolyline.Layer = layerName;
                        btr.AppendEntity(uTypePolyline);

                        WriteLog($"板桩矩形绘制成功: 左X={leftX}, 右X={halfWidth}, 顶Y={topY}, 底Y={bottomY}");

                        // 短虚线作为厚度投影线
                        LoadLinetype(db, transaction, "DASHED");

                        // The linetype is loaded before this point so that the "DASHED" name
                        // assigned below resolves in the database.
                        if (uType1Value != uType2Value)
                        {
                            // The dashed line sits 219 in from the right edge, the 865 thickness.
                            // With steelWay 700 it lands at x = 131.
                            double verticalLineX = halfWidth - 219.0;
                            // 虚线顶部和底部对齐到矩形最顶部和最底部
                            Line dashVerticalLine = new Line(
                                new Point3d(verticalLineX, topY, 0),
                                new Point3d(verticalLineX, bottomY, 0)
                            );
                            dashVerticalLine.Layer = layerName;
                            dashVerticalLine.Linetype = "DASHED";
                            // The small scale shortens the dash pattern to suit the block's large
                            // coordinate values.
                            dashVerticalLine.LinetypeScale = 0.01;

                            // 设置短虚线为灰色
                            Autodesk.AutoCAD.Colors.Color grayColor = Autodesk.AutoCAD.Colors.Color.FromRgb(102, 102, 102);
                            dashVerticalLine.Color = grayColor;

                            btr.AppendEntity(dashVerticalLine);
                            WriteLog($"投影虚线绘制成功: X={verticalLineX}, 顶Y={topY}, 底Y={bottomY}");
                        }
                        else
                        {
                            WriteLog($"板桩类型相同（{uType1Value}），不绘制虚线");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Only the message and stack trace are logged. Entities appended before
                        // the failure stay in the block.
                        WriteLog($"绘制板桩矩形时发生异常: {ex.Message}");
                        WriteLog($"异常堆栈: {ex.StackTrace}");
                    }
                }

                //创建桩顶小半径圆
                Circle pileCircle =
                    new Circle(
                        new Point3d(Point3d.Origin.X, Point3d.Origin.Y + 300, Point3d.Origin.Z),
                        Vector3d.ZAxis, 80);

                // The circle has radius 80 and is centred 300 above the origin, so it lies inside
                // the outline's top band, which ends at 500.
                pileCircle.Layer = layerName;
                btr.AppendEntity(pileCircle);

                //添加图元到块表记录
                btr.AppendEntity(pl_Road);

                // 添加属性定义  桩顶标高

                AttributeDefinition attDef_TopEL = new AttributeDefinition(
                    Point3d.Origin,
                    pileTopElevation.ToString("F2"), "桩顶标高",
                    "请输入标高",
                    ObjectId.Null);
                // Both attribute definitions sit at the block origin with height 350 and are
                // hidden. The default value is the elevation formatted to two decimals, e.g. 5
                // becomes "5.00".
                attDef_TopEL.Invisible = true;
                attDef_TopEL.Height = 350;
                btr.AppendEntity(attDef_TopEL);

                //2
                AttributeDefinition attDef_BottomEL = new AttributeDefinition(
                    Point3d.Origin,
                    pileBottomElevation.ToString("F2"),
                    "桩底标高",
                    "请输入标高",
                    ObjectId.Null);
                // The bottom value is pileTopElevation minus length/1000. For example, top 5.00
                // and length 12000 give -7.00, while the outline uses length unscaled.
                attDef_BottomEL.Invisible = true;

                attDef_BottomEL.Height = 350;
                btr.AppendEntity(attDef_BottomEL);


                //添加块表记录，创建块
                blockTable.UpgradeOpen();
                //块定义
                ObjectId btrId = blockTable.Add(btr);
                // The record must be registered with the transaction here, before a reference can
                // be built from btrId.
                transaction.AddNewlyCreatedDBObject(btr, true);

                //将块插入到图中
                //block insert
                BlockReference br = new BlockReference(insertPoint, btrId);

                (transaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as
                    BlockTableRecord).AppendEntity(br);
                // The reference is registered before the attributes are added, so they are created
                // against a database-resident reference.
                transaction.AddNewlyCreatedDBObject(br, true);

                //属性引用
                using (AttributeReference topEL = new AttributeReference())
                {
                    // Each attribute takes the definition's tag and default value, and its
                    // position is moved by the reference's transform. This makes the text follow
                    // insertPoint rather than stay at the block origin.
                    topEL.SetAttributeFromBlock(attDef_TopEL, br.BlockTransform);

                    //添加属性引用到块参照中
                    br.AttributeCollection.AppendAttribute(topEL);

                    transaction.AddNewlyCreatedDBObject(topEL, true);
                }

                using (AttributeReference bottomEL = new AttributeReference())
                {
                    bottomEL.SetAttributeFromBlock(attDef_BottomEL, br.BlockTransform);

                    //添加属性引用到块参照中
                    br.AttributeCollection.AppendAttribute(bottomEL);

                    transaction.AddNewlyCreatedDBObject(bottomEL, true);
                }

                // Committing keeps the block definition, the model-space reference and both
                // attribute references together.
                transaction.Commit();
            }
        }
    }
}
