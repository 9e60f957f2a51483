/*
 * Draws a concrete-hatched pile section and its label as a named block, then places one reference
 * to it in model space with pile top and bottom elevation attributes. The rectangle, hatch and
 * text are first added to model space, because the hatch boundary is built from the rectangle's
 * ObjectId. Clones of these entities, plus the circle, go into a new block record. The model-space
 * originals are then erased, so only the block reference remains. All changes are made in one
 * transaction, which takes effect only at Commit.
 */
#pragma warning disable CS8632
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace MyTool.CADMainView
{
    internal partial class CadUnits
    {
        /// <summary>
        /// 添加桩
        /// </summary>
        public static void CreateZKZSecPileBlock(Editor ed, Database db, string name, Point3d insertPoint, string centerText, double pileTopElevation, double length, double diameter)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {

                BlockTable blockTable = tr.GetObject(db.BlockTableId, OpenMode.ForWrite) as BlockTable;
                // If a block with this name exists, the method returns before Commit, so nothing
                // is drawn, not even a reference at insertPoint.
                if (blockTable.Has(name))
                {
                    return;
                }

                BlockTableRecord ms = tr.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                // The circle centre lies diameter + 700 below the pile bottom edge; for example,
                // length 15000 and diameter 800 give y = -16500.
                Point3d endPoint1 = new Point3d(Point3d.Origin.X, Point3d.Origin.Y - length - diameter - 700, Point3d.Origin.Z);
                // The circle is never added to model space; only its clone ends up in the block.
                Circle distPointCircle = new Circle(endPoint1, Vector3d.ZAxis, diameter / 2);
                distPointCircle.ColorIndex = 1;

                DBText dBTextNumber = new DBText();
                dBTextNumber.TextString = centerText;
                dBTextNumber.HorizontalMode = TextHorizontalMode.TextCenter;
                dBTextNumber.VerticalMode = TextVerticalMode.TextVerticalMid;
                // The text is centred on the circle centre, so the label sits inside the circle.
                dBTextNumber.AlignmentPoint = new Point3d(Point3d.Origin.X, Point3d.Origin.Y - length - diameter - 700, Point3d.Origin.Z);
                dBTextNumber.ColorIndex = 2;
                ms.AppendEntity(dBTextNumber);
                tr.AddNewlyCreatedDBObject(dBTextNumber, true);
                //创建一个矩形桩
                Point3d square1 = new Point3d(Point3d.Origin.X - 0.5 * diameter, Point3d.Origin.Y, Point3d.Origin.Z);
                // The rectangle is one diameter wide and runs from y = 0 down to -length, so the
                // top centre of the pile is the block origin.
                Point3d square2 = new Point3d(Point3d.Origin.X + 0.5 * diameter, Point3d.Origin.Y - length, Point3d.Origin.Z);
                Polyline dBPolyline = new Polyline(4);
                dBPolyline.AddVertexAt(0, new Point2d(square1.X, square1.Y), 0, 0, 0);
                dBPolyline.AddVertexAt(1, new Point2d(square1.X, square2.Y), 0, 0, 0);
                dBPolyline.AddVertexAt(2, new Point2d(square2.X, square2.Y), 0, 0, 0);
                dBPolyline.AddVertexAt(3, new Point2d(square2.X, square1.Y), 0, 0, 0);
                dBPolyline.Closed = true;
                dBPolyline.ColorIndex = 1;
                // The polyline must be in the database before its ObjectId can serve as the hatch
                // boundary.
                ms.AppendEntity(dBPolyline);
                tr.AddNewlyCreatedDBObject(dBPolyline, true);

                ObjectIdCollection ids = new ObjectIdCollection();
                ids.Add(dBPolyline.ObjectId);

                Hatch hatch = new Hatch();
                hatch.PatternScale = 5;
                hatch.SetHatchPattern(HatchPatternType.PreDefined, "AR-CONC");
                hatch.AppendLoop(HatchLoopTypes.Default, ids);
                hatch.EvaluateHatch(true);
                ms.AppendEntity(hatch);
                tr.AddNewlyCreatedDBObject(hatch, true);

                BlockTableRecord record = new BlockTableRecord();
                record.Name = name;
                // Clones go into the block record because the originals belong to model space and
                // are erased below.
                record.AppendEntity(dBPolyline.Clone() as Entity);
                record.AppendEntity(hatch.Clone() as Entity);
                record.AppendEntity(dBTextNumber.Clone() as Entity);
                record.AppendEntity(distPointCircle.Clone() as Entity);

                // For example, a pile top elevation of 12.50 and a length of 15000 give a bottom
                // elevation of 12.50 - 15 = -2.50.
                double pileBottomElevation = pileTopElevation - length / 1000;

                // The default value is the elevation rounded to two decimals, such as "12.50".
                AttributeDefinition pileTopDef = new AttributeDefinition(Point3d.Origin, pileTopElevation.ToString("F2"), "桩顶标高", "请输入标高", ObjectId.Null);
                pileTopDef.Invisible = true;
                pileTopDef.Height = 350;
                record.AppendEntity(pileTopDef);

                AttributeDefinition pileBottomDef = new AttributeDefinition(Point3d.Origin, pileBottomElevation.ToString("F2"), "桩底标高", "请输入标高", ObjectId.Null);
                pileBottomDef.Invisible = true;
                pileBottomDef.Height = 350;
                record.AppendEntity(pileBottomDef);

                ObjectId id = blockTable.Add(record);
                tr.AddNewlyCreatedDBObject(record, true);

                //删除原始线条
                foreach (ObjectId id1 in ms)
                {
                    // This erases the three temporary model-space entities, leaving the block
                    // reference as the only visible result.
                    if (id1 == dBPolyline.ObjectId || id1 == hatch.ObjectId || id1 == dBTextNumber.ObjectId)
                    {
                        Entity e = tr.GetObject(id1, OpenMode.ForWrite) as Entity;
                        e.Erase();
                    }
                }

                //将属性打包到块参照中
                BlockReference block = new BlockReference(insertPoint, id);
                block.ScaleFactors = new Scale3d(1);
                block.Rotation = 0;
                ms.AppendEntity(block);
                tr.AddNewlyCreatedDBObject(block, true);

                using (AttributeReference attref = new AttributeReference())
                {
                    // A block reference does not create attribute values from the definitions by
                    // itself; each one is built here and positioned through the reference's
                    // transform.
                    attref.SetAttributeFromBlock(pileTopDef, block.BlockTransform);
                    block.AttributeCollection.AppendAttribute(attref);
                    tr.AddNewlyCreatedDBObject(attref, true);
                }

                using (AttributeReference attref = new AttributeReference())
                {
                    attref.SetAttributeFromBlock(pileBottomDef, block.BlockTransform);
                    block.AttributeCollection.AppendAttribute(attref);
                    tr.AddNewlyCreatedDBObject(attref, true);
                }
                tr.Commit();
            }

        }
    }
}
