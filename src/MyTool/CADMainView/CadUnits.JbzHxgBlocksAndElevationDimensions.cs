/*
 * Builds pile block definitions for a mixing pile section and an H-steel plan section, each with
 * hidden elevation attributes, and inserts one reference into model space. It also draws elevation
 * dimensions. Each block builder runs in one transaction and returns early when the name already
 * exists. It appends geometry, then attribute definitions through AppendHiddenAttribute, and only
 * then calls InsertBlockWithAttributes, which copies every attribute definition into the new
 * reference. ParseHSteelModel turns a size text into four numbers for the H outline. The elevation
 * routine computes its layout first, then draws three element groups and optional dimensions in
 * one transaction that is committed only when all groups succeed.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace MyTool.CADMainView
{
    internal partial class CadUnits
    {
        /// <summary>
        /// 添加搅拌桩剖面块：桩顶中心为基点，宽 diameter、向下长 length 的水泥土桩身（填充），
        /// 桩底下方编号圈与块中心文字（位置同 CreateZKZSecPileBlock），隐藏属性桩顶标高、桩底标高
        /// </summary>
        public static void CreateJBZSecPileBlock(Editor ed, Database db, string name, Point3d insertPoint, string centerText, double pileTopElevation, double length, double diameter)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                // 块名已存在：不画也不插入
                if (bt.Has(name))
                {
                    // Returning inside the using block disposes the transaction uncommitted.
                    // Nothing has been added yet, and the existing block gets no new reference.
                    return;
                }

                string layerName = "C-Zhuang-3-Xi";
                CreateLayer(tr, layerName, 3);
                BlockTableRecord record = new BlockTableRecord();
                record.Name = name;
                // The block table was opened for read and must be writable before a definition can
                // be added.
                bt.UpgradeOpen();
                ObjectId id = bt.Add(record);
                tr.AddNewlyCreatedDBObject(record, true);

                //桩身矩形
                Polyline outline = new Polyline(4);
                // The base point is the pile top center, so the rectangle spans x from -diameter/2
                // to +diameter/2 and y from 0 down to -length. Diameter 850 and length 12000 give
                // corners (±425, 0) and (±425, -12000).
                outline.AddVertexAt(0, new Point2d(-0.5 * diameter, 0), 0, 0, 0);
                outline.AddVertexAt(1, new Point2d(-0.5 * diameter, -length), 0, 0, 0);
                outline.AddVertexAt(2, new Point2d(0.5 * diameter, -length), 0, 0, 0);
                outline.AddVertexAt(3, new Point2d(0.5 * diameter, 0), 0, 0, 0);
                outline.Closed = true;
                outline.Layer = layerName;
                record.AppendEntity(outline);
                tr.AddNewlyCreatedDBObject(outline, true);

                //水泥土填充，边界为块内的桩身矩形
                Hatch hatch = new Hatch();
                hatch.PatternScale = 5;
                hatch.SetHatchPattern(HatchPatternType.PreDefined, "AR-SAND");
                // The loop refers to the outline by ObjectId, so the outline must already be
                // appended to the record and the transaction before this step.
                hatch.AppendLoop(HatchLoopTypes.Default, new ObjectIdCollection(new[] { outline.ObjectId }));
                hatch.EvaluateHatch(true);
                hatch.Layer = layerName;
                record.AppendEntity(hatch);
                tr.AddNewlyCreatedDBObject(hatch, true);

                //桩底下方的编号圈和文字
                Point3d labelPoint = new Point3d(0, -length - diameter - 700, 0);
                Circle circle = new Circle(labelPoint, Vector3d.ZAxis, diameter / 2);
                circle.ColorIndex = 1;
                record.AppendEntity(circle);
                tr.AddNewlyCreatedDBObject(circle, true);
                DBText text = new DBText();
                text.TextString = centerText;
                text.HorizontalMode = TextHorizontalMode.TextCenter;
                text.VerticalMode = TextVerticalMode.TextVerticalMid;
                text.AlignmentPoint = labelPoint;
                text.ColorIndex = 2;
                record.AppendEntity(text);
                tr.AddNewlyCreatedDBObject(text, true);

                // Length is in millimetres and elevations in metres, hence the division by 1000. A
                // top of 3.50 with length 12000 gives a bottom of -8.50.
                double pileBottomElevation = pileTopElevation - length / 1000;
                AppendHiddenAttribute(tr, record, "桩顶标高", pileTopElevation.ToString("F2"), "请输入标高");
                AppendHiddenAttribute(tr, record, "桩底标高", pileBottomElevation.ToString("F2"), "请输入标高");

                // Insertion comes last so that InsertBlockWithAttributes finds both attribute
                // definitions when it enumerates the record.
                InsertBlockWithAttributes(tr, bt, id, insertPoint);
                tr.Commit();
            }
        }

        /// <summary>
        /// 创建H型钢平面块：按规格 h*b*tw*tf（如 700*300*13*24）画工字形轮廓，腹板沿Y向、块基点在截面中心；
        /// 隐藏属性H型钢规格、桩顶标高、桩底标高、间距(mm)，即 SummarizeSteelProfileBlocks 读取的属性
        /// </summary>
        /// <param name="selectedOption">型钢类型（700/500）；规格无法识别时取该类型的标准规格</param>
        /// <param name="pileLength">桩长(毫米)</param>
        /// <param name="pileSpacing">间距（平面绘制时为排数，SMW工法为轴线间距）</param>
        /// <param name="hTypeText">H型钢规格</param>
        public static void CreateHxgPileBlock(Document doc, Database db, Editor ed, Point3d coordinate, string name, string centerText, string selectedOption, double pileTopElevation, double pileLength, double pileSpacing, string hTypeText)
        {
            double[] size = ParseHSteelModel(hTypeText);
            // An unreadable size falls back to the standard size for option 700 or 500. Any other
            // option keeps the text, which fails again and ends with the message before a
            // transaction opens.
            if (size == null)
            {
                // 同 DrawHxgInfo 的型钢类型与规格：700 对应 700*300*13*24，500 对应 500*300*13*18
                hTypeText = selectedOption == "700" ? "700*300*13*24" : selectedOption == "500" ? "500*300*13*18" : hTypeText;
                size = ParseHSteelModel(hTypeText);
            }
            if (size == null)
            {
                ed.WriteMessage("H型钢规格无效，请检查输入！ " + hTypeText);
                return;
            }

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                // 块名已存在：不画也不插入
                if (bt.Has(name))
                {
                    return;
                }

                string layerName = "C-W-XingGang";
                CreateLayer(trans, layerName, 3);
                BlockTableRecord record = new BlockTableRecord();
                record.Name = name;
                bt.UpgradeOpen();
                ObjectId id = bt.Add(record);
                trans.AddNewlyCreatedDBObject(record, true);

                // 工字形轮廓：翼缘宽 b 沿X，截面高 h 沿Y，腹板厚 tw，翼缘厚 tf
                double h = size[0] / 2, b = size[1] / 2, tw = size[2] / 2, y = h - size[3];
                // The twelve vertices run clockwise from the top-left corner: across the top
                // flange, in to the web, down the web, around the bottom flange and back up the
                // left side.
                double[,] vertices = { { -b, h }, { b, h }, { b, y }, { tw, y }, { tw, -y }, { b, -y },
                                       { b, -h }, { -b, -h }, { -b, -y }, { -tw, -y }, { -tw, y }, { -b, y } };
                Polyline outline = new Polyline(12);
                for (int i = 0; i < 12; i++)
                {
                    outline.AddVertexAt(i, new Point2d(vertices[i, 0], vertices[i, 1]), 0, 0, 0);
                }
                outline.Closed = true;
                outline.Layer = layerName;
                record.AppendEntity(outline);
                trans.AddNewlyCreatedDBObject(outline, true);

                DBText text = new DBText();
                text.TextString = centerText;
                text.Position = Point3d.Origin;
                text.HorizontalMode = TextHorizontalMode.TextCenter;
                text.VerticalMode = TextVerticalMode.TextVerticalMid;
                string textLayer = "C-W-TEXT";
                CreateLayer(trans, textLayer, 7);
                text.Layer = textLayer;
                record.AppendEntity(text);
                trans.AddNewlyCreatedDBObject(text, true);

                // This uses the same millimetre-to-metre conversion as the mixing pile block.
                double pileBottomElevation = pileTopElevation - pileLength / 1000;
                AppendHiddenAttribute(trans, record, "H型钢规格", hTypeText, "请输入H型钢规格");
                AppendHiddenAttribute(trans, record, "桩顶标高", pileTopElevation.ToString("F2"), "请输入标高");
                AppendHiddenAttribute(trans, record, "桩底标高", pileBottomElevation.ToString("F2"), "请输入标高");
                // F0 rounds the spacing to a whole number, so 1200.4 is stored as "1200".
                AppendHiddenAttribute(trans, record, "间距(mm)", pileSpacing.ToString("F0"), "请输入间距");

                InsertBlockWithAttributes(trans, bt, id, coordinate);
                trans.Commit();
            }
        }

        /// <summary>
        /// 创建H型钢剖面块：即不带U型板桩的 CreatRENNETIXSecPileBlock 剖面——宽度取型钢类型（700/500）、
        /// 露出桩顶500、顶部吊装孔，属性桩顶标高、桩底标高
        /// </summary>
        public static void CreateHxgSecPileBlock(Document doc, Database db, Editor ed, string name, string pileType, double pileLength, double pileTopElevation, Point3d insertPoint)
        {
            CreatRENNETIXSecPileBlock(doc, db, ed, name, pileType, pileLength, pileTopElevation, insertPoint);
        }

        /// <summary>
        /// 绘制标高直线和符号（参数对象版）：地面、坑底、桩底三组元素由各自的辅助方法在同一事务中绘制，
        /// 再按开关加尺寸标注；任一步失败则整体放弃，返回 false
        /// </summary>
        public static bool DrawElevationLinesAndSymbolsModular(ElevationDrawingParams param)
        {
            Editor ed = CurEditor();
            // Layout values are computed and checked before any transaction starts, so bad
            // parameters only print the error text and change nothing.
            ElevationDrawingResult calc = CalculateElevationParameters(param);
            if (!calc.Success)
            {
                ed.WriteMessage(calc.ErrorMessage);
                return false;
            }

            try
            {
                Database db = param.Db;
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    BlockTable bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord ms = trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                    if (param.EnableDebug)
                    {
                        ed.WriteMessage($"\n标高绘制：地面线Y={calc.GroundLineY:F0}，坑底线Y={calc.PitBottomLineY:F0}，桩底线Y={calc.PileBottomLineY:F0}");
                    }

                    // The || chain stops at the first helper that returns false, so later groups
                    // are not drawn. Abort then drops whatever the earlier helpers added.
                    if (!DrawGroundElevationElements(db, ms, trans, param, calc)
                        || !DrawPitBottomElevationElements(db, ms, trans, param, calc)
                        || !DrawPileBottomElevationElements(db, ms, trans, param, calc))
                    {
                        trans.Abort();
                        return false;
                    }

                    if (param.DrawDimensions)
                    {
                        // Dimensions are drawn only after all three groups succeed, and this call
                        // returns nothing to check.
                        DrawElevationDimensions(db, ms, trans, param, calc);
                    }

                    trans.Commit();
                    return true;
                }
            }
            catch (System.Exception ex)
            {
                // 事务未提交即被释放，已加的图元全部放弃
                ed.WriteMessage($"绘制标高直线和符号失败: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// 标高图的尺寸标注：左侧竖向（地面-坑底-桩底及总深，同 DrawElevationLinesAndSymbols，间隔1.5D），
        /// 桩底下方的桩宽（短边），以及搅拌桩的宽度和桩长
        /// </summary>
        private static void DrawElevationDimensions(Database db, BlockTableRecord ms, Transaction trans,
            ElevationDrawingParams param, ElevationDrawingResult calc)
        {
            double z = param.InsertPoint.Z;
            // Every dimension shares the drawing's current dimension style, the caller's text
            // height, arrow size and layer, and the insert point's Z. DimensionExtension sets both
            // the extension past the dimension line and the offset from the origin.
            Action<double, double, double, double, Point3d, double> addDim = (x1, y1, x2, y2, dimLinePoint, rotation) =>
            {
                var dim = new RotatedDimension();
                dim.XLine1Point = new Point3d(x1, y1, z);
                dim.XLine2Point = new Point3d(x2, y2, z);
                dim.DimLinePoint = dimLinePoint;
                dim.Rotation = rotation;
                dim.DimensionStyle = db.Dimstyle;
                dim.Dimtxt = param.DimensionTextHeight;
                dim.Dimasz = param.DimensionArrowSize;
                dim.Dimexe = param.DimensionExtension;
                dim.Dimexo = param.DimensionExtension;
                dim.Dimdle = 0;
                dim.Layer = param.LayerName;
                ms.AppendEntity(dim);
                trans.AddNewlyCreatedDBObject(dim, true);
            };

            // Dimension columns step left by 1.5 times the diameter. With diameter 800, the
            // segment dimensions sit 1200 left of leftX, the total sits 2400 left, and the mixing
            // pile length sits 3600 left.
            double offset = param.Diameter * 1.5;
            // 有搅拌桩时其左边线为最左边线
            double leftX = param.DrawJBPileDimension ? param.JBLeftEdge : calc.PileLeftBoundary;
            double ground = calc.GroundLineY, pit = calc.PitBottomLineY, bottom = calc.PileBottomLineY;
            // Without a positive pile length, no pile dimensions are drawn, but the mixing pile
            // dimensions below can still be.
            if (param.PileLength > 0)
            {
                // With a foundation depth, ground to pit and pit to bottom share the first column
                // and the total takes the second. Otherwise the total alone takes the first
                // column. A rotation of π/2 measures vertical distance.
                if (param.FoundationDepth > 0)
                {
                    addDim(leftX, ground, leftX, pit, new Point3d(leftX - offset, (ground + pit) / 2, z), Math.PI / 2);
                    addDim(leftX, pit, leftX, bottom, new Point3d(leftX - offset, (pit + bottom) / 2, z), Math.PI / 2);
                    addDim(leftX, ground, leftX, bottom, new Point3d(leftX - 2 * offset, (ground + bottom) / 2, z), Math.PI / 2);
                }
                else
                {
                    addDim(leftX, ground, leftX, bottom, new Point3d(leftX - offset, (ground + bottom) / 2, z), Math.PI / 2);
                }

                if (param.DrawShortSideDimension)
                {
                    // 实际桩的宽度（右边缘与桩径取实际值，没有时取计算值）
                    double right = param.ActualPileRightEdge > 0 ? param.ActualPileRightEdge : calc.PileRightBoundary;
                    // The width runs left from the right edge by the diameter. A right edge of
                    // 5000 and a diameter of 800 give 4200 to 5000, with the dimension line
                    // ShortSideDimensionOffset below the pile bottom.
                    double left = right - (param.ActualPileDiameter > 0 ? param.ActualPileDiameter : param.Diameter);
                    addDim(left, bottom, right, bottom, new Point3d((left + right) / 2, bottom - param.ShortSideDimensionOffset, z), 0);
                }
            }

            if (param.DrawJBPileDimension)
            {
                // 搅拌桩自地面线向下，桩长 JBPileLength
                double jbBottom = ground - param.JBPileLength;
                addDim(param.JBLeftEdge, jbBottom, param.JBRightEdge, jbBottom,
                    new Point3d((param.JBLeftEdge + param.JBRightEdge) / 2, jbBottom - param.ShortSideDimensionOffset, z), 0);
                if (param.DrawJBPileVerticalDimension)
                {
                    // The vertical mixing pile length takes the third column, left of the pile
                    // columns, while its extension points stay on the mixing pile's own left edge.
                    addDim(param.JBLeftEdge, ground, param.JBLeftEdge, jbBottom, new Point3d(leftX - 3 * offset, (ground + jbBottom) / 2, z), Math.PI / 2);
                }
            }
        }

        /// <summary>
        /// 解析H型钢规格 h*b*tw*tf（可带前缀 H/HW，分隔符 * 或 ×），四个正数，否则返回 null
        /// </summary>
        internal static double[] ParseHSteelModel(string model)
        {
            // A null model becomes empty text, which splits into one part and is rejected.
            // TrimStart drops any leading run of H and W letters, so "HW700*300*13*24" and
            // "H500×300×13×18" both leave four numeric parts.
            string[] parts = (model ?? "").Trim().TrimStart('H', 'W', 'h', 'w').Split('*', '×');
            if (parts.Length != 4)
            {
                return null;
            }
            double[] size = new double[4];
            for (int i = 0; i < 4; i++)
            {
                // Parts are parsed with the current culture. A zero or negative size rejects the
                // whole model, so callers get either four positive numbers or null.
                if (!double.TryParse(parts[i], out size[i]) || size[i] <= 0)
                {
                    return null;
                }
            }
            return size;
        }

        /// <summary>
        /// 在块定义中加入一个隐藏属性定义（原点处，字高350，同其他桩块）
        /// </summary>
        private static void AppendHiddenAttribute(Transaction tr, BlockTableRecord record, string tag, string value, string prompt)
        {
            // The definition sits at the block origin, and the passed value becomes its default
            // text.
            AttributeDefinition def = new AttributeDefinition(Point3d.Origin, value, tag, prompt, ObjectId.Null);
            def.Invisible = true;
            def.Height = 350;
            record.AppendEntity(def);
            tr.AddNewlyCreatedDBObject(def, true);
        }

        /// <summary>
        /// 在模型空间插入块参照，并为块定义中的每个属性定义加上属性参照
        /// </summary>
        private static void InsertBlockWithAttributes(Transaction tr, BlockTable bt, ObjectId blockId, Point3d position)
        {
            BlockReference block = new BlockReference(position, blockId);
            // The reference goes into model space whatever space is current.
            BlockTableRecord ms = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
            ms.AppendEntity(block);
            tr.AddNewlyCreatedDBObject(block, true);

            // Only attribute definitions in the record get a reference; geometry and text are
            // skipped.
            foreach (ObjectId id in (BlockTableRecord)tr.GetObject(blockId, OpenMode.ForRead))
            {
                if (tr.GetObject(id, OpenMode.ForRead) is AttributeDefinition def)
                {
                    using (AttributeReference attref = new AttributeReference())
                    {
                        // BlockTransform places each attribute relative to the reference's
                        // insertion point rather than the definition's origin.
                        attref.SetAttributeFromBlock(def, block.BlockTransform);
                        // The reference was appended to model space above, so each attribute is
                        // attached to a block that is already in the database.
                        block.AttributeCollection.AppendAttribute(attref);
                        tr.AddNewlyCreatedDBObject(attref, true);
                    }
                }
            }
        }
    }
}
