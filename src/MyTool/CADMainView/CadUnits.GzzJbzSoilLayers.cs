/*
 * Builds a soil-profile block from a list of soil layers and inserts one reference to it into
 * model space. The layers are stacked downward from Y = 0, each scaled by 1000. For each layer it
 * draws a bottom line, a circled layer number, the soil type, unit weight and c/φ text, a vertical
 * thickness dimension, and an elevation marker at the right end of the bottom line. Everything is
 * first drawn in model space and its ObjectIds are collected. The entities are then cloned into a
 * new block definition, the model-space originals are erased, and the block is inserted left of
 * the given ground point, all in one transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;

namespace MyTool.CADMainView
{
    internal partial class CadUnits
    {
        /// <summary>
        /// 绘制土层
        /// </summary>
        public static void DrawSoilLayersForGzzJbz(Database db, Editor ed, string blockName, Point3d groundLineLeftPoint, double groundElevation, List<sub_GzzJbzInfo.SoilLayer> soilLayers)
        {
            // Each guard writes a message and returns before a transaction is opened, so nothing
            // is added to the drawing. An empty layer list is checked before the database.
            if (soilLayers == null || soilLayers.Count == 0)
            {
                ed.WriteMessage("\n无土层数据，跳过土层绘制");
                return;
            }

            if (db == null)
            {
                ed.WriteMessage("\n错误: 数据库对象为空");
                return;
            }

            if (string.IsNullOrEmpty(blockName))
            {
                ed.WriteMessage("\n错误: 土层块名为空");
                return;
            }

            // 检查块名是否已经存在
            if (IsBlockNameExists(ed, db, blockName))
            {
                ed.WriteMessage("\n土层块名称重复，跳过土层绘制: " + blockName);
                return;
            }

            // All drawing, block creation and erasing share this transaction. If an exception
            // escapes before Commit, disposing the transaction discards every change.
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // The block table is opened for write because the new block definition is added to
                // it later in this method.
                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForWrite) as BlockTable;
                BlockTableRecord blockTableRecord = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                // 存储块内实体ID
                ObjectIdCollection blockEntityIds = new ObjectIdCollection();

                // 初始化当前Y坐标
                double currentY = 0;
                Point3d initialStart = new Point3d(0, 0, 0);
                // 6025 is the fixed X extent of every horizontal line in the profile, and the
                // insertion offset below subtracts it. This top line at Y = 0 is the ground line
                // of the block.
                Point3d initialEnd = new Point3d(6025, 0, 0); // 默认长度
                Line initialLine = new Line(initialStart, initialEnd);
                ObjectId initialLineId = blockTableRecord.AppendEntity(initialLine);
                blockEntityIds.Add(initialLineId);
                tr.AddNewlyCreatedDBObject(initialLine, true);

                // 上一层的底线起点和终点
                Point3d previousBottomLineStart = initialStart;
                // Each layer's top edge is taken from the previous layer's bottom start point,
                // starting from the top line's start at (0, 0).
                Point3d previousBottomLineEnd;

                // 创建土层
                for (int i = 0; i < soilLayers.Count; i++)
                {
                    sub_GzzJbzInfo.SoilLayer layer = soilLayers[i];
                    double thickness = layer.SoilThickness;

                    // 创建带圆圈的土层编号文本
                    string circledNumbers = "①②③④⑤⑥⑦⑧⑨⑩";
                    // The map pairs each circled digit with 1 to 10, so ① becomes 1. It is rebuilt
                    // on every layer pass.
                    Dictionary<char, int> numberMap = new Dictionary<char, int>();
                    for (int j = 0; j < circledNumbers.Length; j++)
                    {
                        numberMap.Add(circledNumbers[j], j + 1);
                    }

                    // 转换带圆圈的数字为普通数字
                    string convertedNumber = "";
                    // Only the first character of LayerNo is converted. For "③a" the circle shows
                    // "3", and a first character that is not in the map is kept as it is.
                    if (!string.IsNullOrEmpty(layer.LayerNo) && layer.LayerNo.Length > 0)
                    {
                        char firstChar = layer.LayerNo[0];
                        foreach (char c in firstChar.ToString())
                        {
                            if (numberMap.ContainsKey(c))
                            {
                                convertedNumber += numberMap[c].ToString();
                            }
                            else
                            {
                                convertedNumber += c.ToString();
                            }
                        }
                    }

                    DBText numberText = new DBText();
                    numberText.TextString = convertedNumber;
                    numberText.HorizontalMode = TextHorizontalMode.TextCenter;
                    numberText.VerticalMode = TextVerticalMode.TextVerticalMid;
                    numberText.Height = 350;
                    numberText.WidthFactor = 0.75;

                    // 创建土层类型文本（去掉编号后的部分）
                    DBText numberText1 = new DBText();
                    // The label drawn right of the circle is the rest of LayerNo after its first
                    // character. For a one-character or empty LayerNo this text stays empty but is
                    // still added.
                    if (!string.IsNullOrEmpty(layer.LayerNo) && layer.LayerNo.Length > 1)
                    {
                        string typePart = layer.LayerNo.Substring(1);
                        numberText1.TextString = typePart;
                    }

                    numberText1.HorizontalMode = TextHorizontalMode.TextLeft;
                    numberText1.VerticalMode = TextVerticalMode.TextTop;
                    numberText1.Height = 190;
                    numberText1.WidthFactor = 0.75;


                    DBText typeText = new DBText();
                    typeText.TextString = layer.SoilType ?? "";
                    typeText.HorizontalMode = TextHorizontalMode.TextLeft;
                    typeText.VerticalMode = TextVerticalMode.TextVerticalMid;
                    typeText.Height = 350;
                    typeText.WidthFactor = 0.75;

                    //创建土的力学参数文本
                    DBText densityText = new DBText();
                    // Values are fixed to one decimal, so a density of 18.25 is shown as
                    // "γ=18.2kN/m3" or "γ=18.3kN/m3", depending on .NET rounding.
                    densityText.TextString = "γ=" + layer.SoilDensity.ToString("F1") + "kN/m3";
                    densityText.HorizontalMode = TextHorizontalMode.TextLeft;
                    densityText.VerticalMode = TextVerticalMode.TextVerticalMid;
                    densityText.Height = 350;
                    densityText.WidthFactor = 0.75;

                    DBText cohesionText = new DBText();
                    // Cohesion and friction angle share one line, for example "c=12.0kPa,φ=18.5°".
                    cohesionText.TextString = "c=" + layer.Soil_C.ToString("F1") + "kPa,φ=" + layer.Soil_fai.ToString("F1") + "°";
                    cohesionText.HorizontalMode = TextHorizontalMode.TextLeft;
                    cohesionText.VerticalMode = TextVerticalMode.TextVerticalMid;
                    cohesionText.Height = 350;
                    cohesionText.WidthFactor = 0.75;

                    // 计算土层边界
                    currentY += thickness;

                    // 计算当前土层的底线起点和终点
                    Point3d currentBottomLineStart = new Point3d(0, -(currentY * 1000), 0);
                    // currentY is the running total of thicknesses. With thicknesses 2.0 and 1.5,
                    // the bottoms are at Y = -2000 and Y = -3500.
                    Point3d currentBottomLineEnd = new Point3d(6025, -(currentY * 1000), 0);

                    // 创建底线（从左向右）
                    Line bottomLine = new Line(currentBottomLineStart, currentBottomLineEnd);

                    // This is set to the current bottom's start point, not its end, so the top and
                    // bottom points both lie on X = 0.
                    previousBottomLineEnd = currentBottomLineStart;

                    // 计算土层的关键点：左上角、左下角
                    Point3d leftTopPoint = previousBottomLineStart;
                    // The two points form the layer's left edge. The text, circle and dimension
                    // are all placed from its midpoint Y, for example (0 + -2000) / 2 = -1000 for
                    // a first layer 2.0 thick.
                    Point3d rightBottomPoint = previousBottomLineEnd;

                    // 调整文本位置
                    numberText.AlignmentPoint = new Point3d(leftTopPoint.X, (leftTopPoint.Y + rightBottomPoint.Y) * 0.5, leftTopPoint.Z);
                    numberText1.AlignmentPoint = new Point3d(leftTopPoint.X + 260, (leftTopPoint.Y + rightBottomPoint.Y) * 0.5, leftTopPoint.Z);

                    // 创建圆形
                    Circle typeCircle = new Circle(new Point3d(leftTopPoint.X, (leftTopPoint.Y + rightBottomPoint.Y) * 0.5, leftTopPoint.Z), Vector3d.ZAxis, 230);

                    // The X offsets of 0, 260, 650 and 2650 from the left edge lay out the circle
                    // and number, the LayerNo suffix, the soil type, and the two parameter lines
                    // as columns.
                    typeText.AlignmentPoint = new Point3d(leftTopPoint.X + 650, (leftTopPoint.Y + rightBottomPoint.Y) * 0.5, leftTopPoint.Z);
                    densityText.AlignmentPoint = new Point3d(leftTopPoint.X + 2650, (leftTopPoint.Y + rightBottomPoint.Y) * 0.5 + 200, leftTopPoint.Z);
                    cohesionText.AlignmentPoint = new Point3d(leftTopPoint.X + 2650, (leftTopPoint.Y + rightBottomPoint.Y) * 0.5 - 200, leftTopPoint.Z);

                    // 添加图形到块定义
                    ObjectId id1 = blockTableRecord.AppendEntity(numberText);
                    blockEntityIds.Add(id1);
                    tr.AddNewlyCreatedDBObject(numberText, true);

                    ObjectId id3 = blockTableRecord.AppendEntity(numberText1);
                    blockEntityIds.Add(id3);
                    tr.AddNewlyCreatedDBObject(numberText1, true);

                    ObjectId id33 = blockTableRecord.AppendEntity(typeCircle);
                    blockEntityIds.Add(id33);
                    tr.AddNewlyCreatedDBObject(typeCircle, true);

                    ObjectId id5 = blockTableRecord.AppendEntity(typeText);
                    blockEntityIds.Add(id5);
                    tr.AddNewlyCreatedDBObject(typeText, true);

                    ObjectId id6 = blockTableRecord.AppendEntity(densityText);
                    blockEntityIds.Add(id6);
                    tr.AddNewlyCreatedDBObject(densityText, true);

                    ObjectId id7 = blockTableRecord.AppendEntity(cohesionText);
                    blockEntityIds.Add(id7);
                    tr.AddNewlyCreatedDBObject(cohesionText, true);

                    // 创建土层编号的左侧标高标注
                    RotatedDimension mDimension = new RotatedDimension();
                    // A rotation of π/2 makes this a vertical dimension. It measures the distance
                    // between the layer's top and bottom on X = 0, which is thickness × 1000.
                    mDimension.Rotation = Math.PI / 2;
                    mDimension.XLine1Point = leftTopPoint;
                    mDimension.XLine2Point = rightBottomPoint;
                    // The dimension line is placed 800 left of the layer's left edge.
                    mDimension.DimLinePoint = new Point3d(currentBottomLineStart.X - 800, currentBottomLineEnd.Y, 0);
                    ObjectId id28 = blockTableRecord.AppendEntity(mDimension);
                    blockEntityIds.Add(id28);
                    tr.AddNewlyCreatedDBObject(mDimension, true);

                    // 更新下一条底线的起点  
                    previousBottomLineStart = rightBottomPoint;

                    // The bottom line is appended after the layer's labels. The next pass uses it
                    // as its top edge through previousBottomLineStart.
                    ObjectId id37 = blockTableRecord.AppendEntity(bottomLine);
                    blockEntityIds.Add(id37);
                    tr.AddNewlyCreatedDBObject(bottomLine, true);


                    if (i >= 0)
                    {
                        // Failures while building the elevation marker are caught per layer, so
                        // the remaining layers and the block are still created.
                        try
                        {
                            // 计算当前层的标高
                            double currentElevation = groundElevation - currentY;


                            // 格式化标高值，确保与用户输入格式一致
                            string elevationText;
                            // The elevation is ground elevation minus the unscaled depth. With
                            // ground 5.0 and a depth of 2.0 the text is "+3.000". With a depth of
                            // 5.5 it is "-0.500".
                            if (currentElevation >= 0)
                            {
                                elevationText = String.Format("+{0:F3}", currentElevation);
                            }
                            else
                            {
                                elevationText = currentElevation.ToString("F3");
                            }

                            // The marker is anchored at the right end of the layer's bottom line.
                            Point3d basePoint = new Point3d(currentBottomLineEnd.X, currentBottomLineEnd.Y, 0);

                            // 创建标高文本，作为块定义的一部分
                            DBText elevationText1 = new DBText();
                            elevationText1.TextString = elevationText;
                            elevationText1.HorizontalMode = TextHorizontalMode.TextRight;
                            elevationText1.VerticalMode = TextVerticalMode.TextVerticalMid;
                            elevationText1.Height = 350;
                            elevationText1.WidthFactor = 0.75;
                            // The right-aligned text ends 600 right of and 500 above the anchor,
                            // which puts it above the marker's horizontal leader.
                            elevationText1.AlignmentPoint = basePoint + new Vector3d(600, 500, 0);

                            // 定义其他点
                            Point3d startPoint = basePoint;
                            Point3d dimLinePoint = startPoint + new Vector3d(300, 300, 0);
                            Point3d block1Point = startPoint + new Vector3d(-300, 300, 0);
                            Point3d endPoint = startPoint + new Vector3d(1250, 300, 0);

                            // 创建标高线（作为块定义的一部分）
                            Polyline dimensionLine = new Polyline(4);
                            // The four vertices (300,300), (0,0), (-300,300) and (1250,300),
                            // relative to the anchor, trace a V whose tip touches the bottom line.
                            // The path then runs back along Y = +300 to form a leader to the
                            // right.
                            dimensionLine.AddVertexAt(0, new Point2d(dimLinePoint.X, dimLinePoint.Y), 0, 0, 0);
                            dimensionLine.AddVertexAt(1, new Point2d(startPoint.X, startPoint.Y), 0, 0, 0);
                            dimensionLine.AddVertexAt(2, new Point2d(block1Point.X, block1Point.Y), 0, 0, 0);
                            dimensionLine.AddVertexAt(3, new Point2d(endPoint.X, endPoint.Y), 0, 0, 0);

                            // 将标高文本和线添加到块定义中
                            ObjectId textId = blockTableRecord.AppendEntity(elevationText1);
                            blockEntityIds.Add(textId);
                            tr.AddNewlyCreatedDBObject(elevationText1, true);

                            ObjectId lineId = blockTableRecord.AppendEntity(dimensionLine);
                            blockEntityIds.Add(lineId);
                            tr.AddNewlyCreatedDBObject(dimensionLine, true);

                        }
                        catch (System.Exception ex)
                        {
                            // The reported layer number is 1-based.
                            ed.WriteMessage(string.Format("\n创建第{0}层标高标注时出错: {1}", i + 1, ex.Message));
                            // 忽略标高标注错误，继续绘制土层
                        }
                    }
                }

                // 创建块定义
                BlockTableRecord blockDef = new BlockTableRecord();
                // This name was checked for duplicates before the transaction opened, so adding it
                // to the block table will not collide with a name that IsBlockNameExists reported.
                blockDef.Name = blockName;

                // 将块内实体添加到块定义
                if (blockEntityIds.Count > 0)
                {
                    // Every entity added above is a Line, DBText, RotatedDimension, Circle or
                    // Polyline, so each one is cloned into the definition. Block coordinates keep
                    // the model-space coordinates, so the block origin is the top line's left end.
                    foreach (ObjectId id in blockEntityIds)
                    {
                        Entity entity = tr.GetObject(id, OpenMode.ForRead) as Entity;
                        if (entity is Line)
                        {
                            Line line = entity as Line;
                            blockDef.AppendEntity(line.Clone() as Line);
                        }
                        else if (entity is DBText)
                        {
                            DBText text = entity as DBText;
                            blockDef.AppendEntity(text.Clone() as DBText);
                        }
                        else if (entity is RotatedDimension)
                        {
                            RotatedDimension dim = entity as RotatedDimension;
                            blockDef.AppendEntity(dim.Clone() as RotatedDimension);
                        }
                        else if (entity is Circle)
                        {
                            Circle circle = entity as Circle;
                            blockDef.AppendEntity(circle.Clone() as Circle);
                        }
                        else if (entity is Polyline)
                        {
                            Polyline polyline = entity as Polyline;
                            blockDef.AppendEntity(polyline.Clone() as Polyline);
                        }
                    }
                }

                // 将块定义添加到块表
                ObjectId blockDefId = bt.Add(blockDef);
                tr.AddNewlyCreatedDBObject(blockDef, true);

                // The originals were only scaffolding for the clones, so they are erased from
                // model space after the definition exists.
                if (blockEntityIds.Count > 0)
                {
                    // 删除原始实体
                    foreach (ObjectId id in blockEntityIds)
                    {
                        Entity entity = tr.GetObject(id, OpenMode.ForWrite) as Entity;
                        entity.Erase();
                    }
                }

                // 插入块实例
                BlockReference blockRef = new BlockReference(new Point3d(groundLineLeftPoint.X - initialEnd.X - 5500, groundLineLeftPoint.Y - initialEnd.Y, groundLineLeftPoint.Z - initialEnd.Z), blockDefId);
                // The block is inserted at groundLineLeftPoint shifted left by 6025 + 5500.
                // Because the block's top line lies at Y = 0, the block's right end sits 5500 left
                // of that point and its top line level with it.
                blockRef.ScaleFactors = new Scale3d(1);
                blockRef.Rotation = 0;
                blockTableRecord.AppendEntity(blockRef);
                tr.AddNewlyCreatedDBObject(blockRef, true);

                // 提交事务
                tr.Commit();

                // Reaching this line means the transaction has committed. The reported count
                // includes layers whose elevation marker failed.
                ed.WriteMessage(String.Format("\n土层绘制完成，共{0}层", soilLayers.Count));
            }
        }


    }
}
