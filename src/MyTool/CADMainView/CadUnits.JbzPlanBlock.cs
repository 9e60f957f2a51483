/*
 * Builds a block definition for one pile outline and places a single instance of it in model
 * space, all inside one transaction that is committed only at the end. The outline is a closed
 * chain of arcs picked by the selectedOption string and drawn around the block origin. The
 * definition also holds centred label text and five hidden attributes whose defaults come from the
 * pile values passed in. The inserted reference then gets one attribute reference per definition,
 * copied from those defaults, so it shows the same values. When the block name already exists,
 * nothing is created and nothing is inserted.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace MyTool.CADMainView
{
    internal partial class CadUnits
    {
        /// <summary>
        /// All geometry is built around the block origin, so coordinate becomes the centre of the
        /// symmetric outline once the reference is inserted. pileTopElevation, pileLength,
        /// pileSpacing and weakHardeningDepth reach the drawing only as attribute text. They do not
        /// change the outline, which depends on selectedOption alone.
        /// </summary>
        public static void CreateJBZPileBlock(Document doc, Database db, Editor ed, Point3d coordinate, string name, string centerText, string selectedOption, double pileTopElevation, double pileLength, double pileSpacing, double weakHardeningDepth)
        {
            // This value uses the same units as pileLength with no scaling. For example,
            // pileLength 12000 and weakHardeningDepth 4000 give 8000, later stored as "8000.00". A
            // weak depth larger than the pile length gives a negative value, which is kept as it
            // is.
            double strongHardeningDepth = pileLength - weakHardeningDepth;

            // Every change below is made through this one transaction. Leaving the block through
            // the early return or an exception disposes it without Commit, so nothing done through
            // trans is kept.
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;

                // 如果块定义已经存在，直接返回
                if (bt.Has(name))
                {
                    // The existing definition is left untouched and no reference is placed at
                    // coordinate either. A second call with the same name but different pile
                    // values therefore changes nothing in the drawing.
                    return;
                }

                //图层写死
                BlockTableRecord blockRecord = new BlockTableRecord();
                // The record is filled while it is still outside the database. Its entities become
                // part of the drawing only when the record is added to the block table further
                // down.
                blockRecord.Name = name;
                string layerName1 = "C-Zhuang-3-Xi";
                // The layer is prepared through the same transaction before any arc that uses
                // layerName1 is built.
                CreateLayer(trans, layerName1, 3);
                // Each case chains its arcs end to start, with the last arc ending where the first
                // began, so the outline is closed and mirrored about both block axes. 2700 uses
                // two arcs, 3850 and 3650 use four, 4850 uses six, and 5700 through 5950 use
                // eight. Any other string matches no case, and the block then holds only the text
                // and the attributes.
                switch (selectedOption)
                {
                    case "2700":
                        // The three points of this arc all lie on one circle of radius 350 centred
                        // at (250, 0): 250² + 244.94897428² = 62500 + 60000 = 122500 = 350², and
                        // 600 − 250 = 350. The second arc uses the mirror of that circle about the
                        // y axis.
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(0, -244.94897428, 0), new Point3d(0, 244.94897428, 0), new Point3d(600, 0, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(0, 244.94897428, 0), new Point3d(0, -244.94897428, 0), new Point3d(-600, 0, 0), layerName1));
                        break;
                    case "3850":
                        // The same check works here. The end arcs' points lie on circles of radius
                        // 425 centred at (±600, 0): 300² + 301.03986447² ≈ 90000 + 90625 = 180625
                        // = 425², and 1025 − 600 = 425. The top and bottom arcs' points lie on a
                        // radius-425 circle centred at the origin.
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(300, -301.03986447, 0), new Point3d(300, 301.03986447, 0), new Point3d(1025, 0, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(300, 301.03986447, 0), new Point3d(-300, 301.03986447, 0), new Point3d(0, 425, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(-300, 301.03986447, 0), new Point3d(-300, -301.03986447, 0), new Point3d(-1025, 0, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(-300, -301.03986447, 0), new Point3d(300, -301.03986447, 0), new Point3d(0, -425, 0), layerName1));
                        break;
                    case "3650":
                        // Here every arc's points lie on circles of radius 325, centred at the
                        // origin and at (±450, 0). For example, 225² + 234.52078799² ≈ 50625 +
                        // 55000 = 105625 = 325², and 775 − 450 = 325.
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(225, -234.52078799, 0), new Point3d(225, 234.52078799, 0), new Point3d(775, 0, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(225, 234.52078799, 0), new Point3d(-225, 234.52078799, 0), new Point3d(0, 325, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(-225, 234.52078799, 0), new Point3d(-225, -234.52078799, 0), new Point3d(-775, 0, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(-225, -234.52078799, 0), new Point3d(225, -234.52078799, 0), new Point3d(0, -325, 0), layerName1));
                        break;
                    case "4850":
                        // The points lie on radius-425 circles centred at x = −975, −325, 325 and
                        // 975, each 650 apart. For example, 325² + 273.86127875² ≈ 105625 + 75000
                        // = 180625 = 425², and 1400 − 975 = 425.
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(650, -273.86127875, 0), new Point3d(650, 273.86127875, 0), new Point3d(1400, 0, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(650, 273.86127875, 0), new Point3d(0, 273.86127875, 0), new Point3d(325, 425, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(0, 273.86127875, 0), new Point3d(-650, 273.86127875, 0), new Point3d(-325, 425, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(-650, 273.86127875, 0), new Point3d(-650, -273.86127875, 0), new Point3d(-1400, 0, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(-650, -273.86127875, 0), new Point3d(0, -273.86127875, 0), new Point3d(-325, -425, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(0, -273.86127875, 0), new Point3d(650, -273.86127875, 0), new Point3d(325, -425, 0), layerName1));
                        break;
                    case "5700":
                        // The points lie on radius-350 circles centred at x = 0, ±500 and ±1000.
                        // For example, (750 − 500)² + 244.94897428² = 62500 + 60000 = 350², and
                        // 1350 − 1000 = 350.
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(750, -244.94897428, 0), new Point3d(750, 244.94897428, 0), new Point3d(1350, 0, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(750, 244.94897428, 0), new Point3d(250, 244.94897428, 0), new Point3d(500, 350, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(250, 244.94897428, 0), new Point3d(-250, 244.94897428, 0), new Point3d(0, 350, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(-250, 244.94897428, 0), new Point3d(-750, 244.94897428, 0), new Point3d(-500, 350, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(-750, 244.94897428, 0), new Point3d(-750, -244.94897428, 0), new Point3d(-1350, 0, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(-750, -244.94897428, 0), new Point3d(-250, -244.94897428, 0), new Point3d(-500, -350, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(-250, -244.94897428, 0), new Point3d(250, -244.94897428, 0), new Point3d(0, -350, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(250, -244.94897428, 0), new Point3d(750, -244.94897428, 0), new Point3d(500, -350, 0), layerName1));
                        break;
                    case "5800":
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(750, -312.24989992, 0), new Point3d(750, 312.24989992, 0), new Point3d(1400, 0, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(750, 312.24989992, 0), new Point3d(250, 312.24989992, 0), new Point3d(500, 400, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(250, 312.24989992, 0), new Point3d(-250, 312.24989992, 0), new Point3d(0, 400, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(-250, 312.24989992, 0), new Point3d(-750, 312.24989992, 0), new Point3d(-500, 400, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(-750, 312.24989992, 0), new Point3d(-750, -312.24989992, 0), new Point3d(-1400, 0, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(-750, -312.24989992, 0), new Point3d(-250, -312.24989992, 0), new Point3d(-500, -400, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(-250, -312.24989992, 0), new Point3d(250, -312.24989992, 0), new Point3d(0, -400, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(250, -312.24989992, 0), new Point3d(750, -312.24989992, 0), new Point3d(500, -400, 0), layerName1));
                        break;
                    case "5850":
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(900, -301.03986447, 0), new Point3d(900, 301.03986447, 0), new Point3d(1625, 0, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(900, 301.03986447, 0), new Point3d(300, 301.03986447, 0), new Point3d(600, 425, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(300, 301.03986447, 0), new Point3d(-300, 301.03986447, 0), new Point3d(0, 425, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(-300, 301.03986447, 0), new Point3d(-900, 301.03986447, 0), new Point3d(-600, 425, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(-900, 301.03986447, 0), new Point3d(-900, -301.03986447, 0), new Point3d(-1625, 0, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(-900, -301.03986447, 0), new Point3d(-300, -301.03986447, 0), new Point3d(-600, -425, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(-300, -301.03986447, 0), new Point3d(300, -301.03986447, 0), new Point3d(0, -425, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(300, -301.03986447, 0), new Point3d(900, -301.03986447, 0), new Point3d(600, -425, 0), layerName1));
                        break;
                    case "5900":
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(900, -335.41019662, 0), new Point3d(900, 335.41019662, 0), new Point3d(1650, 0, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(900, 335.41019662, 0), new Point3d(300, 335.41019662, 0), new Point3d(600, 450, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(300, 335.41019662, 0), new Point3d(-300, 335.41019662, 0), new Point3d(0, 450, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(-300, 335.41019662, 0), new Point3d(-900, 335.41019662, 0), new Point3d(-600, 450, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(-900, 335.41019662, 0), new Point3d(-900, -335.41019662, 0), new Point3d(-1650, 0, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(-900, -335.41019662, 0), new Point3d(-300, -335.41019662, 0), new Point3d(-600, -450, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(-300, -335.41019662, 0), new Point3d(300, -335.41019662, 0), new Point3d(0, -450, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(300, -335.41019662, 0), new Point3d(900, -335.41019662, 0), new Point3d(600, -450, 0), layerName1));
                        break;
                    case "5950":
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(900, -368.27299656, 0), new Point3d(900, 368.27299656, 0), new Point3d(1675, 0, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(900, 368.27299656, 0), new Point3d(300, 368.27299656, 0), new Point3d(600, 475, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(300, 368.27299656, 0), new Point3d(-300, 368.27299656, 0), new Point3d(0, 475, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(-300, 368.27299656, 0), new Point3d(-900, 368.27299656, 0), new Point3d(-600, 475, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(-900, 368.27299656, 0), new Point3d(-900, -368.27299656, 0), new Point3d(-1675, 0, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(-900, -368.27299656, 0), new Point3d(-300, -368.27299656, 0), new Point3d(-600, -475, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(-300, -368.27299656, 0), new Point3d(300, -368.27299656, 0), new Point3d(0, -475, 0), layerName1));
                        blockRecord.AppendEntity(GetArcFromCircularArc3d(new Point3d(300, -368.27299656, 0), new Point3d(900, -368.27299656, 0), new Point3d(600, -475, 0), layerName1));
                        break;
                }
                // The label sits at the block origin with middle-centre justification, so it lands
                // in the middle of the outline, which is symmetric about the same origin. No text
                // height is set here.
                DBText text = new DBText();
                text.TextString = centerText;
                text.Position = Point3d.Origin;
                text.HorizontalMode = TextHorizontalMode.TextCenter;
                text.VerticalMode = TextVerticalMode.TextVerticalMid;

                string layerName2 = "C-W-TEXT";
                // As with the outline layer, this layer is prepared in the transaction before the
                // text's Layer property is set to its name.
                CreateLayer(trans, layerName2, 7);
                text.Layer = layerName2;
                blockRecord.AppendEntity(text);

                // The pile length is divided by 1000 before it is subtracted from the top
                // elevation. For example, top 3.50 and length 12000 give 3.50 − 12 = −8.50, stored
                // as "-8.50".
                double pileBottomElevation = pileTopElevation - (double)pileLength / 1000;
                // All five definitions share the origin as insertion point, height 350 and the
                // Invisible flag, so they carry data without showing over the outline. Their
                // default text is the only place the numeric inputs are kept. ToString without a
                // culture argument uses the current culture, so the decimal separator follows the
                // machine's settings.
                AttributeDefinition topElevationDef = new AttributeDefinition(
                    Point3d.Origin, // 插入点
                    pileTopElevation.ToString("F2"), // 默认值
                    "桩顶标高", // 标签
                    "请输入标高", // 提示
                    ObjectId.Null
                )
                {
                    Invisible = true,
                    Height = 350
                };
                blockRecord.AppendEntity(topElevationDef);

                AttributeDefinition bottomElevationDef = new AttributeDefinition(
                    Point3d.Origin, // 插入点
                    pileBottomElevation.ToString("F2"), // 默认值
                    "桩底标高", // 标签
                    "请输入标高", // 提示
                    ObjectId.Null
                )
                {
                    Invisible = true,
                    Height = 350
                };
                blockRecord.AppendEntity(bottomElevationDef);

                // F0 rounds the spacing to a whole number, for example 1499.6 becomes "1500". The
                // other four values keep two decimals.
                AttributeDefinition spacingDef = new AttributeDefinition(
                    Point3d.Origin, // 插入点
                    pileSpacing.ToString("F0"), // 默认值
                    "桩间距(mm)", // 标签
                    "请输入间距", // 提示
                    ObjectId.Null
                )
                {
                    Invisible = true,
                    Height = 350
                };
                blockRecord.AppendEntity(spacingDef);

                AttributeDefinition weakHardeningDepthDef = new AttributeDefinition(
                    Point3d.Origin, // 插入点
                    weakHardeningDepth.ToString("F2"), // 默认值
                    "弱加固深度", // 标签
                    "请输入弱加固深度", // 提示
                    ObjectId.Null
                )
                {
                    Invisible = true,
                    Height = 350
                };
                blockRecord.AppendEntity(weakHardeningDepthDef);

                // The strong depth comes from the subtraction at the start of the method and is
                // stored as plain text. Editing the weak-depth attribute in the drawing later
                // leaves this one unchanged.
                AttributeDefinition strongHardeningDepthDef = new AttributeDefinition(
                    Point3d.Origin, // 插入点
                    strongHardeningDepth.ToString("F2"), // 默认值
                    "强加固深度", // 标签
                    "请输入强加固深度", // 提示
                    ObjectId.Null
                )
                {
                    Invisible = true,
                    Height = 350
                };
                blockRecord.AppendEntity(strongHardeningDepthDef);

                // 将块定义添加到块表
                bt.UpgradeOpen();
                // The table was opened for read, so it is upgraded to write just before. Add
                // returns the new record's id, which the reference below needs.
                // AddNewlyCreatedDBObject registers the record with the transaction so that Commit
                // keeps it.
                ObjectId btrId = bt.Add(blockRecord);
                trans.AddNewlyCreatedDBObject(blockRecord, true);

                // The reference uses the default scale, rotation and normal, so the block-local
                // origin maps directly to coordinate.
                BlockReference blockRef = new BlockReference(coordinate, btrId);
                // The reference is appended to model space and registered before any attribute is
                // attached, so each attribute reference appended later has a database-resident
                // owner.
                BlockTableRecord space = trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                space.AppendEntity(blockRef);
                trans.AddNewlyCreatedDBObject(blockRef, true);

                // 添加属性到块参照
                using (AttributeReference attRefTop = new AttributeReference())
                {
                    // SetAttributeFromBlock copies the definition's tag, text, height and
                    // invisibility, and moves its position through BlockTransform so the attribute
                    // lands at coordinate. A reference created this way gets no attribute
                    // references from its definition by itself, which is why each of the five is
                    // appended here, in the same order as the definitions.
                    attRefTop.SetAttributeFromBlock(topElevationDef, blockRef.BlockTransform);
                    blockRef.AttributeCollection.AppendAttribute(attRefTop);
                    trans.AddNewlyCreatedDBObject(attRefTop, true);
                }

                using (AttributeReference attRefBottom = new AttributeReference())
                {
                    attRefBottom.SetAttributeFromBlock(bottomElevationDef, blockRef.BlockTransform);
                    blockRef.AttributeCollection.AppendAttribute(attRefBottom);
                    trans.AddNewlyCreatedDBObject(attRefBottom, true);
                }

                using (AttributeReference attRefSpacing = new AttributeReference())
                {
                    attRefSpacing.SetAttributeFromBlock(spacingDef, blockRef.BlockTransform);
                    blockRef.AttributeCollection.AppendAttribute(attRefSpacing);
                    trans.AddNewlyCreatedDBObject(attRefSpacing, true);
                }

                using (AttributeReference attRefWeakHardeningDepth = new AttributeReference())
                {
                    attRefWeakHardeningDepth.SetAttributeFromBlock(weakHardeningDepthDef, blockRef.BlockTransform);
                    blockRef.AttributeCollection.AppendAttribute(attRefWeakHardeningDepth);
                    trans.AddNewlyCreatedDBObject(attRefWeakHardeningDepth, true);
                }

                using (AttributeReference attRefStrongHardeningDepth = new AttributeReference())
                {
                    attRefStrongHardeningDepth.SetAttributeFromBlock(strongHardeningDepthDef, blockRef.BlockTransform);
                    blockRef.AttributeCollection.AppendAttribute(attRefStrongHardeningDepth);
                    trans.AddNewlyCreatedDBObject(attRefStrongHardeningDepth, true);
                }

                // Commit is the last step. An exception before it leaves the transaction to be
                // disposed uncommitted, which discards the definition, the reference and its
                // attributes together.
                trans.Commit();
            }
        }
    }
}
