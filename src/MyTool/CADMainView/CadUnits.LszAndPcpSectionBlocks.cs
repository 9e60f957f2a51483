/*
 * Both methods build a named pile block from temporary geometry and insert one reference of it
 * with hidden top and bottom elevation attributes. Each method first draws its outlines and hatch
 * in model space so they get ObjectIds that the hatch loop can use. It then clones them into a new
 * block definition and erases the model-space originals. If the name already exists, the method
 * returns before any change is committed. The LSZ variant also passes two derived names to
 * CreateLsPileBlock below the pile and then rotates every reference with those names by 90 degrees
 * in a nested transaction.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.BoundaryRepresentation;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Spire.Doc.Interface;
using static MyTool.CADMainView.CadUnits;

namespace MyTool.CADMainView
{
    internal partial class CadUnits
    {

        #region 生成桩基数据
        /// <summary>
        /// 创建拉森钢板桩 块定义
        /// </summary>
        public static void CreateLSZSecPileBlock(Document doc, Editor ed, Database db, string name, Point3d insertPoint, string centerText, double pileTopElevation, double length, double steelPileHeight, string lsPileType = "400×170")
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForWrite) as BlockTable;
                // Returning here disposes the transaction without Commit, so nothing in the
                // drawing changes when a block of this name already exists.
                if (bt.Has(name))
                    return;

                // Model space works as a scratch area: the outline and hatch are appended here
                // first and erased again once the block definition holds copies of them.
                BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                //创建障碍圈
                Point3d p3dStart1 = new Point3d(Point3d.Origin.X - 0.5 * steelPileHeight, Point3d.Origin.Y, Point3d.Origin.Z);
                // The outline's base point is the top centre. For example, steelPileHeight 170 and
                // length 12000 give x from -85 to 85 and y from 0 down to -12000.
                Point3d p3dEnd1 = new Point3d(Point3d.Origin.X + 0.5 * steelPileHeight, Point3d.Origin.Y - length, Point3d.Origin.Z);
                Polyline polyline = new Polyline(4);
                polyline.AddVertexAt(0, new Point2d(p3dStart1.X, p3dStart1.Y), 0, 0, 0);
                polyline.AddVertexAt(1, new Point2d(p3dStart1.X, p3dEnd1.Y), 0, 0, 0);
                polyline.AddVertexAt(2, new Point2d(p3dEnd1.X, p3dEnd1.Y), 0, 0, 0);
                polyline.AddVertexAt(3, new Point2d(p3dEnd1.X, p3dStart1.Y), 0, 0, 0);
                // Closing the polyline lets it serve as a closed hatch boundary.
                polyline.Closed = true;
                btr.AppendEntity(polyline);
                tr.AddNewlyCreatedDBObject(polyline, true);


                //给矩形添加阴影
                Hatch hatch = new Hatch();
                ObjectIdCollection collectionOfObjectIds = new ObjectIdCollection();
                collectionOfObjectIds.Add(polyline.ObjectId);
                hatch.PatternScale = 50;//图案缩放比例
                hatch.SetHatchPattern(HatchPatternType.PreDefined, "ANSI31");
                // The loop refers to the polyline by ObjectId, so this must come after the
                // polyline was appended to model space and added to the transaction.
                hatch.AppendLoop(HatchLoopTypes.Default, collectionOfObjectIds);
                hatch.EvaluateHatch(true);
                btr.AppendEntity(hatch);
                tr.AddNewlyCreatedDBObject(hatch, true);

                //创建块
                BlockTableRecord btrobject = new BlockTableRecord();
                btrobject.Name = name;
                // The block gets clones rather than the originals, because the originals are
                // already owned by model space and an entity has a single owner.
                btrobject.AppendEntity(polyline.Clone() as Entity);
                btrobject.AppendEntity(hatch.Clone() as Entity);
                // The bottom elevation is the top elevation minus length/1000. For example, a top
                // of 3.50 and a length of 12000 give -8.50, and both are stored as two-decimal
                // default attribute values.
                double pin = pileTopElevation - length / 1000;
                AttributeDefinition att1 = new AttributeDefinition(Point3d.Origin, pileTopElevation.ToString("F2"), "桩顶标高", "请输入标高", ObjectId.Null);
                // Both attribute definitions sit at the block origin, are hidden and have a text
                // height of 350.
                att1.Invisible = true;
                att1.Height = 350;

                btrobject.AppendEntity(att1);
                AttributeDefinition att2 = new AttributeDefinition(Point3d.Origin, pin.ToString("F2"), "桩底标高", "请输入标高", ObjectId.Null);
                att2.Invisible = true;
                att2.Height = 350;

                btrobject.AppendEntity(att2);
                // The ObjectId returned here is what the block reference below is built from.
                ObjectId blockId = bt.Add(btrobject);
                tr.AddNewlyCreatedDBObject(btrobject, true);

                // Every model-space entity is scanned, but only the two scratch entities, matched
                // by ObjectId, are erased, so the block definition keeps the only copies.
                foreach (ObjectId entId in btr)
                {
                    Entity ent = tr.GetObject(entId, OpenMode.ForWrite) as Entity;
                    if (entId == polyline.ObjectId || entId == hatch.ObjectId)
                    {
                        ent.Erase();
                    }
                }

                // The reference puts the block's top centre at insertPoint, with no scaling or
                // rotation.
                BlockReference blockRef = new BlockReference(insertPoint, blockId);
                blockRef.ScaleFactors = new Scale3d(1.0);
                blockRef.Rotation = 0.0;
                btr.AppendEntity(blockRef);
                tr.AddNewlyCreatedDBObject(blockRef, true);

                // Attribute definitions do not appear on a reference by themselves. Each one is
                // copied into an AttributeReference, moved by BlockTransform and appended in the
                // same order as the definitions.
                using (AttributeReference attRef = new AttributeReference())
                {
                    attRef.SetAttributeFromBlock(att1, blockRef.BlockTransform);
                    blockRef.AttributeCollection.AppendAttribute(attRef);
                    tr.AddNewlyCreatedDBObject(attRef, true);
                }

                using (AttributeReference attRef = new AttributeReference())
                {
                    attRef.SetAttributeFromBlock(att2, blockRef.BlockTransform);
                    blockRef.AttributeCollection.AppendAttribute(attRef);
                    tr.AddNewlyCreatedDBObject(attRef, true);
                }

                // 新点位置
                var blockPos = new Point3d(insertPoint.X, insertPoint.Y - length - steelPileHeight - 700, insertPoint.Z);
                // 插入容器块
                // 拉森钢板桩图纸类型编号
                string templateNumber_Origin = name + "_LS";
                // The first call uses the name plus "_LS" and a position below the pile by length
                // + steelPileHeight + 700. For example, an insert Y of 0, a length of 12000 and a
                // height of 170 give Y = -12870. The length is passed divided by 1000, as in the
                // elevation step.
                CreateLsPileBlock(doc, db, ed, blockPos, templateNumber_Origin, centerText, lsPileType, pileTopElevation, length / 1000, 0);

                // 镜像拉森钢板桩类型编号
                // 拉森钢板桩翻转
                var lsDistance = lsPileType == "400×170" ? 400d : 600d;
                // The offset is 400 only for the exact string "400×170" and 600 for any other
                // type. The second position is shifted left by that amount from insertPoint.X.
                var blockPos_mirror = new Point3d(insertPoint.X-lsDistance, insertPoint.Y - length - steelPileHeight - 700, insertPoint.Z);
                // 插入容器块
                // 拉森钢板桩图纸类型编号
                string templateNumber_mirror = name + "_LS_Mirror";
                // This call differs from the first only in the "_LS_Mirror" name, the shifted
                // position and the extra true argument.
                CreateLsPileBlock(doc, db, ed, blockPos_mirror, templateNumber_mirror, centerText, lsPileType, pileTopElevation, length / 1000, 0,true);

                //将桩块进行旋转 90 度
                using (Transaction ts = db.TransactionManager.StartTransaction())
                {
                    // This nested transaction only takes effect when the outer transaction
                    // commits. If an error occurs, the message goes to the editor and the rotation
                    // is discarded, while the pile block is still committed.
                    try
                    {
                        var btTs = ts.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                        var btrTs = ts.GetObject(btTs[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                        Point3d insertPointTs = new Point3d(blockPos.X, blockPos.Y, blockPos.Z);
                        foreach (ObjectId btrTsId in btrTs)
                        {
                            var selectedEntityTs = ts.GetObject(btrTsId, OpenMode.ForWrite) as Entity;
                            if(selectedEntityTs is BlockReference blockRefTs )
                            {
                                // Matching is by block name, so every model-space reference named
                                // either way is rotated, not just the two placed by this call.
                                if (blockRefTs.Name == templateNumber_Origin || blockRefTs.Name == templateNumber_mirror)
                                {
                                    //将块进行旋转 90 度
                                    Matrix3d matrix = Matrix3d.Rotation(90 * (Math.PI / 180), Vector3d.ZAxis, insertPointTs);
                                    // Both references turn 90 degrees counter-clockwise about the
                                    // first position. A reference offset by (-400, 0) therefore
                                    // ends up at (0, -400), directly below the first one.
                                    blockRefTs.TransformBy(matrix);
                                }
                            }
                            
                        }
                        ts.Commit();
                    }
                    catch (System.Exception ex)
                    {
                        ed.WriteMessage("\n旋转拉森钢板桩块时出错: " + ex.Message);
                    }
                }
                // Committing here persists the block, its reference, its attributes and the nested
                // rotation.
                tr.Commit();
            }
        }

        /// <summary>
        /// This variant follows the same pattern with two outlines, one for the pile and one for
        /// the steel pile, and does not create or rotate extra blocks.
        /// </summary>
        public static void CreatePCPSecPileBlock(Document doc, Editor ed, Database db, string name, Point3d insertPoint, string centerText, double pileTopElevation, double length, double diameter, double steelPileHeight, double steelPileLength, string lsPileType = "400×170")
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForWrite) as BlockTable;
                if (bt.Has(name))
                    return;

                BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                //创建障碍圈
                Point3d p3dStart1 = new Point3d(Point3d.Origin.X - 0.5 * diameter, Point3d.Origin.Y, Point3d.Origin.Z);
                // The pile outline spans x from -diameter/2 to +diameter/2 and y from 0 down to
                // -length, and it uses colour index 1.
                Point3d p3dEnd1 = new Point3d(Point3d.Origin.X + 0.5 * diameter, Point3d.Origin.Y - length, Point3d.Origin.Z);
                Polyline polyline = new Polyline(4);
                polyline.AddVertexAt(0, new Point2d(p3dStart1.X, p3dStart1.Y), 0, 0, 0);
                polyline.AddVertexAt(1, new Point2d(p3dStart1.X, p3dEnd1.Y), 0, 0, 0);
                polyline.AddVertexAt(2, new Point2d(p3dEnd1.X, p3dEnd1.Y), 0, 0, 0);
                polyline.AddVertexAt(3, new Point2d(p3dEnd1.X, p3dStart1.Y), 0, 0, 0);
                polyline.Closed = true;
                polyline.ColorIndex = 1;
                btr.AppendEntity(polyline);
                tr.AddNewlyCreatedDBObject(polyline, true);

                double _x = 0;
                // The steel-pile outline spans x from -steelPileHeight to 0 and y from 0 down to
                // -steelPileLength, so it lies left of the block's centre line. For example, 170
                // and 9000 give x from -170 to 0 and y from 0 to -9000, drawn with colour index 3.
                double Px = _x - steelPileHeight;
                // 创建钢板桩障碍圈
                Point3d p3dStart2 = new Point3d(Px, Point3d.Origin.Y, Point3d.Origin.Z);
                Point3d p3dEnd2 = new Point3d(_x, Point3d.Origin.Y - steelPileLength, Point3d.Origin.Z);
                Polyline polyline2 = new Polyline(4);
                polyline2.AddVertexAt(0, new Point2d(p3dStart2.X, p3dStart2.Y), 0, 0, 0);
                polyline2.AddVertexAt(1, new Point2d(p3dStart2.X, p3dEnd2.Y), 0, 0, 0);
                polyline2.AddVertexAt(2, new Point2d(p3dEnd2.X, p3dEnd2.Y), 0, 0, 0);
                polyline2.AddVertexAt(3, new Point2d(p3dEnd2.X, p3dStart2.Y), 0, 0, 0);
                polyline2.Closed = true;
                polyline2.ColorIndex = 3;
                btr.AppendEntity(polyline2);
                tr.AddNewlyCreatedDBObject(polyline2, true);

                //原有给矩形添加阴影
                Hatch hatch1 = new Hatch();
                ObjectIdCollection collectionOfObjectIds = new ObjectIdCollection();
                // Only the pile outline is hatched, so the steel-pile outline stays unfilled.
                collectionOfObjectIds.Add(polyline.ObjectId);
                hatch1.PatternScale = 50;//图案缩放比例
                hatch1.SetHatchPattern(HatchPatternType.PreDefined, "ANSI31");
                hatch1.AppendLoop(HatchLoopTypes.Default, collectionOfObjectIds);
                hatch1.EvaluateHatch(true);
                btr.AppendEntity(hatch1);
                tr.AddNewlyCreatedDBObject(hatch1, true);

                //创建块
                BlockTableRecord btrobject = new BlockTableRecord();
                btrobject.Name = name;
                btrobject.AppendEntity(polyline.Clone() as Entity);
                btrobject.AppendEntity(polyline2.Clone() as Entity);
                btrobject.AppendEntity(hatch1.Clone() as Entity);
                // The bottom elevation uses the pile length, not steelPileLength.
                double pin = pileTopElevation - length / 1000;
                AttributeDefinition att1 = new AttributeDefinition(Point3d.Origin, pileTopElevation.ToString("F2"), "桩顶标高", "请输入标高", ObjectId.Null);
                att1.Invisible = true;
                att1.Height = 350;

                btrobject.AppendEntity(att1);
                AttributeDefinition att2 = new AttributeDefinition(Point3d.Origin, pin.ToString("F2"), "桩底标高", "请输入标高", ObjectId.Null);
                att2.Invisible = true;
                att2.Height = 350;

                btrobject.AppendEntity(att2);
                ObjectId blockId = bt.Add(btrobject);
                tr.AddNewlyCreatedDBObject(btrobject, true);

                // All three scratch entities are erased from model space, so only the block's
                // copies remain.
                foreach (ObjectId entId in btr)
                {
                    Entity ent = tr.GetObject(entId, OpenMode.ForWrite) as Entity;
                    if (entId == polyline.ObjectId || entId == polyline2.ObjectId || entId == hatch1.ObjectId)
                    {
                        ent.Erase();
                    }
                }


                BlockReference blockRef = new BlockReference(insertPoint, blockId);
                blockRef.ScaleFactors = new Scale3d(1.0);
                blockRef.Rotation = 0.0;
                btr.AppendEntity(blockRef);
                tr.AddNewlyCreatedDBObject(blockRef, true);

                // The attributes are attached exactly as in the LSZ variant: transformed by
                // BlockTransform and in definition order.
                using (AttributeReference attRef = new AttributeReference())
                {
                    attRef.SetAttributeFromBlock(att1, blockRef.BlockTransform);
                    blockRef.AttributeCollection.AppendAttribute(attRef);
                    tr.AddNewlyCreatedDBObject(attRef, true);
                }

                using (AttributeReference attRef = new AttributeReference())
                {
                    attRef.SetAttributeFromBlock(att2, blockRef.BlockTransform);
                    blockRef.AttributeCollection.AppendAttribute(attRef);
                    tr.AddNewlyCreatedDBObject(attRef, true);
                }
                // The block, its reference and the attributes are committed together, with no
                // rotation step.
                tr.Commit();
            }
        }
        #endregion
    }
}
