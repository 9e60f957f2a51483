/*
 * Helpers for an AutoCAD drawing tool that read and write drawing objects inside transactions.
 * Small checks read the arcs of a block definition to list their diameters, count distinct centres
 * and test whether the diameters agree within a tolerance. DrawSlope turns a list of segments into
 * a descending staircase of slope and platform lines in model space, optionally adds dimensions,
 * and returns the end point; an array overload packs its three arrays into that list and delegates
 * to it. AutoPlaceWells asks the user to pick a polyline, builds or reuses a well block
 * definition, then fills the outline with numbered block references on a square or staggered grid,
 * all within one transaction. Plain data classes for elevation drawing, tables and steel profiles
 * follow.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;


namespace MyTool.CADMainView
{
    internal partial class CadUnits
    {
        /// <summary>
        /// 判断字符是否为中文字符
        /// </summary>
        private static bool IsChineseCharacter(char c)
        {
            // The result is an OR of inclusive range tests on one UTF-16 code unit, so the
            // character only has to fall inside any one of the listed ranges.
            return (c >= '\u4E00' && c <= '\u9FFF') ||   // CJK Unified Ideographs
                   (c >= '\u3400' && c <= '\u4DBF') ||   // CJK Unified Ideographs Extension A
                   (c >= 0x20000 && c <= 0x2A6DF) || // CJK Unified Ideographs Extension B
                   (c >= 0x2A700 && c <= 0x2B73F) || // CJK Unified Ideographs Extension C
                   (c >= 0x2B740 && c <= 0x2B81F) || // CJK Unified Ideographs Extension D
                   (c >= 0x2B820 && c <= 0x2CEAF) || // CJK Unified Ideographs Extension E
                   (c >= '\uF900' && c <= '\uFAFF') ||   // CJK Compatibility Ideographs
                   (c >= 0x2F800 && c <= 0x2FA1F);     // CJK Compatibility Ideographs Supplement
        }
 
        
        /// <summary>
        /// 判断字符是否为全角字符
        /// </summary>
        private static bool IsFullWidthCharacter(char c)
        {
            // Inclusive range tests on one code unit; for example U+3000, the ideographic space,
            // and U+FF01, the full-width exclamation mark, both return true.
            return (c >= '\uFF00' && c <= '\uFFEF') ||   // Halfwidth and Fullwidth Forms
                   (c >= '\u3000' && c <= '\u303F') ||   // CJK Symbols and Punctuation
                   (c >= '\uFF01' && c <= '\uFF5E');     // Fullwidth ASCII variants
        }
 
        /// <summary>
        /// 从块中获取圆弧直径列表
        /// </summary>
        private static List<double> GetArcDiameters(BlockTableRecord blockTableRecord, Transaction tr)
        {
            // Builds one diameter per arc in the definition, in the record's enumeration order, so
            // a block with three arcs of radius 50 gives [100, 100, 100].
            List<double> diameters = new List<double>();
            
            // A null record yields an empty list rather than an exception, and
            // CheckDiametersConsistency reports an empty list as consistent.
            if (blockTableRecord == null)
            {
                return diameters;
            }
 
            // 遍历块中的所有实体
            foreach (ObjectId objectId in blockTableRecord)
            {
                // 如果实体是圆弧
                Arc arc = tr.GetObject(objectId, OpenMode.ForRead) as Entity as Arc;
                
                // The chained as-casts give null for any object that is not an Arc, so lines,
                // circles, text and other entities in the block are skipped without error.
                if (arc != null)
                {
                    // 获取圆弧直径并添加到列表中
                    diameters.Add(arc.Radius * 2);
                }
            }
            
            return diameters;
        }
 
        /// <summary>
        /// 从块中获取圆弧中心点的唯一数量
        /// </summary>
        private static int GetUniqueArcCenters(BlockTableRecord blockTableRecord, Transaction tr)
        {
            // Counts distinct arc centres after rounding each coordinate to the nearest whole
            // unit; a null record counts as zero arcs.
            if (blockTableRecord == null)
            {
                return 0;
            }
            
            // 使用HashSet存储唯一的圆心点
            HashSet<Point3d> uniqueCenters = new HashSet<Point3d>(new RoundedPoint3dComparer());
 
            // 遍历块中的所有实体
            foreach (ObjectId objectId in blockTableRecord)
            {
                // 如果实体是圆弧
                Arc arc = tr.GetObject(objectId, OpenMode.ForRead) as Entity as Arc;
                
                // Centres are rounded before they enter the set, so arcs whose centres differ only
                // by fractions collapse into one entry: (10.4, 5.0, 0) and (9.6, 5.2, 0) both
                // become (10, 5, 0). Math.Round uses banker's rounding by default, so 2.5 becomes
                // 2 while 3.5 becomes 4.
                if (arc != null)
                {
                    // 获取圆弧中心点并添加到HashSet中
                    Point3d roundedCenter = new Point3d(
                        Math.Round(arc.Center.X), 
                        Math.Round(arc.Center.Y), 
                        Math.Round(arc.Center.Z));
                    // Add leaves the set unchanged when its comparer already holds an equal point,
                    // so the final Count is the number of distinct rounded centres.
                    uniqueCenters.Add(roundedCenter);
                }
            }
            
            return uniqueCenters.Count;
        }
 
        /// <summary>
        /// 检查直径列表是否一致
        /// </summary>
        private static bool CheckDiametersConsistency(List<double> diameters)
        {
            // Null, empty and single-item lists have nothing to disagree with and are reported as
            // consistent.
            if (diameters == null || diameters.Count <= 1)
            {
                return true;
            }
 
            // 取初始值
            double firstDiameter = diameters[0];
            
            // 检查所有值与第一个值的差异
            foreach (var diameter in diameters)
            {
                // Every value is compared only with the first, using an absolute tolerance of
                // 0.001: [100, 100.0005, 100.0009] passes, [100, 100.002] fails. Because the
                // reference is the first value, the smallest and largest may differ by up to
                // 0.002, as in 99.9991 and 100.0009.
                if (Math.Abs(diameter - firstDiameter) > 0.001)
                {
                    return false;
                }
            }
            
            return true;
        }

        /// <summary>
        /// 使用矩形生成工具的参数绘制放坡图
        /// </summary>
        /// <param name="db">数据库对象</param>
        /// <param name="slopeDataList">坡度数据列表，每项包含坡高、坡宽和平台宽度</param>
        /// <param name="startPoint">起始绘制点</param>
        /// <param name="drawDimension">是否绘制标注</param>
        /// <param name="dimensionOffset">标注线偏移量</param>
        /// <param name="colorIndex">线条颜色索引，默认为3(绿色)</param>
        /// <param name="blockRightEdgeX">块的右侧底边线X坐标，如果指定，则图形右侧对齐到此位置</param>
        /// <returns>图形绘制完成后的最后一点</returns>
        public static Point3d DrawSlope(
            Database db,
            List<SlopeData> slopeDataList,
            Point3d startPoint,
            bool drawDimension = true,
            double dimensionOffset = 800,
            short colorIndex = 3,
            double blockRightEdgeX = 0)
        {
            // 如果坡度数据为空，直接返回起始点
            if (slopeDataList == null || slopeDataList.Count == 0)
            {
                // With no segments nothing is drawn and no transaction is opened; the caller gets
                // the start point back unchanged as the end point.
                return startPoint;
            }
            
            // 默认返回起始点
            Point3d finalPoint = startPoint;
 
            // 启动事务
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // 获取块表
                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                
                // 打开模型空间块表记录，用于写入新实体
                BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
 
                // 初始化绘制坐标
                double currentX = startPoint.X;
                double currentY = startPoint.Y;
 
                // 计算总宽度
                double totalWidth = 0;
                // The total horizontal run is the sum of every slope width and platform width;
                // segments (slope 2000, platform 1000) and (slope 1500, platform 500) give 5000.
                for (int i = 0; i < slopeDataList.Count; i++)
                {
                    totalWidth += slopeDataList[i].SlopeWidth + slopeDataList[i].PlatformWidth;
                }
 
                // 计算偏移量，以右侧边为对齐标准
                double offsetX = 0;
                // A non-zero blockRightEdgeX shifts the whole figure horizontally so the last
                // platform ends at that X. With start X 0, total width 5000 and blockRightEdgeX
                // 12000, offsetX is 7000 and drawing begins at X 7000. Zero means no alignment,
                // and Y is never shifted.
                if (blockRightEdgeX != 0)
                {
                    // 计算图形最右侧点的位置（平台右侧点）
                    double rightmostPoint = startPoint.X + totalWidth;
                    // 计算需要偏移的距离，将右侧边对齐到blockRightEdgeX
                    offsetX = blockRightEdgeX - rightmostPoint;
                }
                
                // 应用偏移量到起始X坐标
                currentX += offsetX;
 
                // 绘制斜坡和平台
                for (int i = 0; i < slopeDataList.Count; i++)
                {
                    // 获取当前坡高、坡宽和平台数据
                    SlopeData currentData = slopeDataList[i];
                    double height = currentData.SlopeHeight;
                    double slopeWidth = currentData.SlopeWidth;
                    double platformWidth = currentData.PlatformWidth;
                    
                    // 斜坡线(矩形的右边线，从上往下)
                    Point3d slopeStart = new Point3d(currentX, currentY, 0);
                    // Each segment first drops: the slope line runs from the current point right
                    // by slopeWidth and down by height. From (0, 0) a segment of height 1000 and
                    // slope width 2000 ends at (2000, -1000).
                    Point3d slopeEnd = new Point3d(currentX + slopeWidth, currentY - height, 0);
                    Line slopeLine = new Line(slopeStart, slopeEnd);
                    // 设置线条颜色
                    slopeLine.Color = Color.FromColorIndex(ColorMethod.ByAci, colorIndex);
                    // AppendEntity adds the line to model space and AddNewlyCreatedDBObject hands
                    // it to the transaction, so the line is written to the drawing when the
                    // transaction commits.
                    btr.AppendEntity(slopeLine);
                    tr.AddNewlyCreatedDBObject(slopeLine, true);
 
                    // 更新X坐标
                    currentX += slopeWidth;
                    // 更新Y坐标
                    currentY -= height;
 
                    // 平台线(矩形的底边线，向右延长)
                    Point3d platformStart = new Point3d(currentX, currentY, 0);
                    // The platform starts where the slope ended, at the lowered Y, and only
                    // advances X; continuing the example, a platform width of 1000 runs from
                    // (2000, -1000) to (3000, -1000), which becomes the start of the next slope.
                    Point3d platformEnd = new Point3d(currentX + platformWidth, currentY, 0);
                    Line platformLine = new Line(platformStart, platformEnd);
                    // 设置线条颜色
                    platformLine.Color = Color.FromColorIndex(ColorMethod.ByAci, colorIndex);
                    btr.AppendEntity(platformLine);
                    tr.AddNewlyCreatedDBObject(platformLine, true);
 
                    // 更新X坐标到下一个位置
                    currentX += platformWidth;
                }
 
                // 绘制标注
                if (drawDimension)
                {
                    // 计算垂直标注位置(距离图形左边dimensionOffset的距离)
                    double verticalDimX = startPoint.X + offsetX - dimensionOffset;
                    // Vertical dimensions measure points on the figure's shifted left edge at X
                    // startPoint.X + offsetX, not on the slope lines, and their dimension line
                    // sits dimensionOffset further left.
                    double verticalDimStartY = startPoint.Y;
 
                    // 绘制垂直标注(显示每一段的坡高)
                    for (int i = 0; i < slopeDataList.Count; i++)
                    {
                        double height = slopeDataList[i].SlopeHeight;
                        
                        // 标注起点和终点
                        Point3d dimStart = new Point3d(startPoint.X + offsetX, verticalDimStartY, 0);
                        // Each height becomes its own interval running down from the current top
                        // Y, so the stacked dimensions chain together and their sum equals the
                        // total drop of the staircase.
                        Point3d dimEnd = new Point3d(startPoint.X + offsetX, verticalDimStartY - height, 0);
 
                        // 创建垂直标注
                        RotatedDimension verticalDim = new RotatedDimension();
                        // A rotation of π/2 makes the dimension measure the vertical distance
                        // between its two extension points.
                        verticalDim.Rotation = Math.PI / 2; // 垂直标注,旋转90度(π/2弧度)
                        verticalDim.XLine1Point = dimStart;
                        verticalDim.XLine2Point = dimEnd;
                        // DimLinePoint decides where the dimension line is drawn; using
                        // verticalDimX keeps the whole column of height dimensions to the left of
                        // the figure.
                        verticalDim.DimLinePoint = new Point3d(verticalDimX, dimEnd.Y, 0);
 
                        // Unlike the slope and platform lines, the dimensions are not given
                        // colorIndex.
                        btr.AppendEntity(verticalDim);
                        tr.AddNewlyCreatedDBObject(verticalDim, true);
 
                        // 更新Y坐标
                        verticalDimStartY -= height;
                    }
                    
                    // 绘制水平标注(显示每一段的坡宽和平台宽度)
                    double horizontalDimStartX = startPoint.X + offsetX;
                    // Horizontal dimensions measure points on a line dimensionOffset above the
                    // start point rather than on the drawn lines; with the default 800 these
                    // points lie at start Y + 800.
                    double horizontalDimY = startPoint.Y + dimensionOffset;
 
                    for (int i = 0; i < slopeDataList.Count; i++)
                    {
                        double slopeWidth = slopeDataList[i].SlopeWidth;
                        double platformWidth = slopeDataList[i].PlatformWidth;
                        
                        // 坡宽标注点
                        Point3d slopeDimStart = new Point3d(horizontalDimStartX, horizontalDimY, 0);
                        Point3d slopeDimEnd = new Point3d(horizontalDimStartX + slopeWidth, horizontalDimY, 0);
 
                        // 创建坡宽标注
                        RotatedDimension slopeDim = new RotatedDimension();
                        slopeDim.Rotation = 0; // 水平标注
                        slopeDim.XLine1Point = slopeDimStart;
                        slopeDim.XLine2Point = slopeDimEnd;
                        // The dimension line sits a further dimensionOffset higher, so with 800
                        // the measured points are at start Y + 800 and the line itself at start Y
                        // + 1600.
                        slopeDim.DimLinePoint = new Point3d(slopeDimStart.X, horizontalDimY + dimensionOffset, 0);
 
                        btr.AppendEntity(slopeDim);
                        tr.AddNewlyCreatedDBObject(slopeDim, true);
                        // The running X advances by the slope width before the platform dimension
                        // is built, so the slope and platform dimensions abut and together span
                        // exactly one segment.
                        horizontalDimStartX += slopeWidth;
 
                        // 平台宽度标注点
                        Point3d platformDimStart = new Point3d(horizontalDimStartX, horizontalDimY, 0);
                        Point3d platformDimEnd = new Point3d(horizontalDimStartX + platformWidth, horizontalDimY, 0);
 
                        // 创建平台宽度标注
                        RotatedDimension platformDim = new RotatedDimension();
                        platformDim.Rotation = 0; // 水平标注
                        platformDim.XLine1Point = platformDimStart;
                        platformDim.XLine2Point = platformDimEnd;
                        platformDim.DimLinePoint = new Point3d(platformDimStart.X, horizontalDimY + dimensionOffset, 0);
 
                        btr.AppendEntity(platformDim);
                        tr.AddNewlyCreatedDBObject(platformDim, true);
 
                        // 更新X坐标到下一个位置
                        horizontalDimStartX += platformWidth;
                    }
                }
 
                // 计算最后的点
                finalPoint = new Point3d(currentX, currentY, 0);
 
                // 提交事务
                tr.Commit();
            }
 
            // 返回绘制完成后的最后一点
            return finalPoint;
        }
 
        /// <summary>
        /// 使用数组参数绘制放坡图（兼容旧版本）
        /// </summary>
        /// <param name="db">数据库对象</param>
        /// <param name="slopeHeights">坡高数组</param>
        /// <param name="slopeWidths">坡宽数组</param>
        /// <param name="platformWidths">平台宽度数组</param>
        /// <param name="startPoint">起始绘制点</param>
        /// <param name="drawDimension">是否绘制标注</param>
        /// <param name="dimensionOffset">标注线偏移量</param>
        /// <param name="colorIndex">线条颜色索引，默认为3(绿色)</param>
        /// <param name="blockRightEdgeX">块的右侧底边线X坐标，如果指定，则图形右侧对齐到此位置</param>
        /// <returns>图形绘制完成后的最后一点</returns>
        public static Point3d DrawSlope(
            Database db,
            double[] slopeHeights,
            double[] slopeWidths,
            double[] platformWidths,
            Point3d startPoint,
            bool drawDimension = true,
            double dimensionOffset = 800,
            short colorIndex = 3,
            double blockRightEdgeX = 0)
        {
            // 检查参数是否有效
            if (slopeHeights == null || slopeWidths == null || platformWidths == null)
            {
                // A null array returns the start point without drawing anything, just like an
                // empty list in the list overload.
                return startPoint;
            }
 
            // Element i of each of the three arrays describes segment i, so unequal lengths throw
            // ArgumentException instead of silently pairing values from different segments.
            if (slopeHeights.Length != slopeWidths.Length || slopeHeights.Length != platformWidths.Length)
            {
                throw new ArgumentException("放坡高度、宽度和平台宽度数组长度必须相同");
            }
 
            // 将数组参数转换为SlopeData列表
            List<SlopeData> slopeDataList = new List<SlopeData>();
            // Heights [1000, 500], widths [2000, 1000] and platforms [1000, 0] become two
            // segments, the second ending in a zero-length platform line; equal-length empty
            // arrays produce an empty list, which draws nothing.
            for (int i = 0; i < slopeHeights.Length; i++)
            {
                slopeDataList.Add(new SlopeData
                {
                    SlopeHeight = slopeHeights[i],
                    SlopeWidth = slopeWidths[i],
                    PlatformWidth = platformWidths[i]
                });
            }
 
            // 调用新方法
            return DrawSlope(db, slopeDataList, startPoint, drawDimension, dimensionOffset, colorIndex, blockRightEdgeX);
        }
        //绘制放坡图
        #region
        /// <summary>
        /// 深桩井绘制函数
        /// </summary>
        /// <param name="areaPerBlockSquareMeters">每个深井占地面积，单位为平方米</param>
        /// <param name="pattern">摆放形式："方形" 或 "交错"</param>
        /// <param name="textLabel">文本标签，例如 "XJ" 或 "DJ"</param>
        /// <param name="colorCode">颜色代码，例如 "红"，"黄"，"绿"，"青"，"蓝","洋红","白","黑"</param>
        /// <param name="lineTypeScale">线型比例</param>
        public static void AutoPlaceWells(
            Document doc,
            Database db,
            Editor ed,
            double areaPerBlockSquareMeters,
            string pattern,
            string textLabel,
            string colorCode,
            double lineTypeScale = 0.1)
        {
            // Exceptions are caught, shown on the command line and passed to WriteLog, so the
            // command never throws to its caller; a failure before Commit leaves the transaction
            // uncommitted, and its changes are discarded when it is disposed.
            try
            {
                ed.WriteMessage("\n=== 自动绘制深井 ===");
 
                // 提示用户选择闭合多段线
                PromptEntityOptions entityOptions = new PromptEntityOptions("\n请选择一个闭合多段线: ");
                // SetRejectMessage has to be set before AddAllowedClass, which throws otherwise;
                // passing false as exactMatch lets classes derived from Polyline through as well.
                entityOptions.SetRejectMessage("\n实体必须是闭合多段线。");
                entityOptions.AddAllowedClass(typeof(Polyline), false);
                PromptEntityResult entityResult = ed.GetEntity(entityOptions);
                // Cancelling the prompt, or any status other than OK, ends the command before any
                // transaction is opened.
                if (entityResult.Status != PromptStatus.OK)
                {
                    ed.WriteMessage("\n未选择多段线。");
                    return;
                }
                ObjectId plineId = entityResult.ObjectId;
 
                // The area is validated only after the user has picked an entity; accepted values
                // run from 200 to 1000 square metres inclusive.
                if (areaPerBlockSquareMeters < 200 || areaPerBlockSquareMeters > 1000)
                {
                    ed.WriteMessage("\n每个深井的占地面积必须在200到1000平方米之间。");
                    return;
                }
 
                // 将面积从平方米转换为平方毫米
                double areaPerBlock = areaPerBlockSquareMeters * 1000000; // 1平方米 = 1,000,000平方毫米
 
                // 计算块的半径
                double radius = Math.Sqrt(areaPerBlock / Math.PI);
 
                // 获取颜色索引
                int colorIndex = GetColorIndex(colorCode);
 
                // The outer circle's radius is the radius of a circle with the given area: 500 m²
                // becomes 500,000,000 mm², and sqrt(500,000,000 / π) is about 12,616. BlockSize is
                // used only halved, giving the inner circle a radius of 136.5.
                double BlockSize = 273;
 
                // 创建一个新的事务
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
 
                    // 加载虚线线型
                    LoadLinetype(db, tr, "DASHED");
 
                    // LoadLinetype runs before the block is built so that the DASHED linetype
                    // already exists when the circles refer to it by name.
                    BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
 
                    BlockTableRecord wellBlock;
 
                    // 创建块定义（只创建一次，以后引用）
                    string blockName = $"WellBlock_{textLabel}_{colorCode}_{radius}_{lineTypeScale}";
                    // The name combines label, colour code, computed radius and linetype scale, so
                    // repeated calls with identical inputs reuse the existing definition
                    // unchanged, while any difference, even "R" instead of "红" for the same
                    // colour, creates a new definition.
                    if (!bt.Has(blockName))
                    {
                        // 以写模式打开块表
                        bt.UpgradeOpen();
 
                        // Adding a record requires the block table to be open for write, which is
                        // why UpgradeOpen runs just before; the new record is added to the table
                        // and registered with the transaction before any entity is appended to it.
                        wellBlock = new BlockTableRecord();
                        wellBlock.Name = blockName;
 
                        bt.Add(wellBlock);
                        tr.AddNewlyCreatedDBObject(wellBlock, true);
 
 
                        // 绘制圆形，在块的中心位置绘制
                        Circle circle = new Circle
                        {
                            Center = Point3d.Origin, // 使用绝对坐标
                            Normal = Vector3d.ZAxis,
                            Radius = radius,
                            Linetype = "DASHED",
                            ColorIndex = colorIndex,
                            LinetypeScale = lineTypeScale
                        };
                        // Both circles are centred on the block origin, so each inserted reference
                        // is centred on its insertion point.
                        wellBlock.AppendEntity(circle);
                        tr.AddNewlyCreatedDBObject(circle, true);


                        // 绘制井位小圆，在块的中心位置绘制
                        Circle square = new Circle
                        {
                            Center = Point3d.Origin, // 使用绝对坐标
                            Normal = Vector3d.ZAxis,
                            Radius = BlockSize/2,
                            Linetype = "DASHED",
                            ColorIndex = colorIndex,
                            LinetypeScale = lineTypeScale
                        };
                        wellBlock.AppendEntity(square);
                        tr.AddNewlyCreatedDBObject(square, true);
 

                        // 创建属性定义（文本）
                        AttributeDefinition attDef = new AttributeDefinition
                        {
                            Position = new Point3d(0, 350, 0), // 置于圆形上方
                            Height = 350,
                            Tag = "WELL_NUMBER",
                            Prompt = "请输入井位编号: ",
                            TextString = $"{textLabel} 1", // 默认值
                            Justify = AttachmentPoint.MiddleCenter,
                            Invisible = false,
                            Constant = false,
                            Verifiable = false,
                            Preset = false
                        };
                        // The attribute definition sits 350 units above the origin, with height
                        // 350 and middle-centre justification; InsertWellBlock looks for its tag
                        // WELL_NUMBER to write each well's running number.
                        wellBlock.AppendEntity(attDef);
                        tr.AddNewlyCreatedDBObject(attDef, true);
                    }
                    else
                    {
                        // 引用已有的块定义
                        wellBlock = tr.GetObject(bt[blockName], OpenMode.ForRead) as BlockTableRecord;
                    }
 
                    // 获取 pline 多段线对象
                    Polyline pline = tr.GetObject(plineId, OpenMode.ForRead) as Polyline;
 
                    // 计算面积
                    double totalArea = pline.Area;
                    // The count is the polyline's area divided by one well's area, truncated:
                    // 12,000 m² at 500 m² each gives 24. The spacing is the side of a square of
                    // one well's area, about 22,361 for 500 m².
                    int blockCount = (int)(totalArea / areaPerBlock);
 
                    // 计算间距
                    double spacing = Math.Sqrt(areaPerBlock);
 
                    // 根据摆放形式选择放置算法
                    if (pattern == "方形")
                    {
                        // The pattern must match 方形 or 交错 exactly; any other value places no
                        // wells, but the transaction still commits, so a newly created block
                        // definition is kept.
                        PlaceBlocksSquarePattern(tr, pline, blockCount, spacing, wellBlock.ObjectId, textLabel);
                    }
                    else if (pattern == "交错")
                    {
                        PlaceBlocksMeanderPattern(tr, pline, blockCount, spacing, wellBlock.ObjectId, textLabel);
                    }
 
                    // 提交事务
                    tr.Commit();
                }
 
 
            }
            catch (System.Exception ex)
            {
                ed.WriteMessage("\n自动绘制深井时发生错误: " + ex.Message);
                WriteLog("AutoPlaceWells错误: " + ex.Message + "\n" + ex.StackTrace);
            }
        }
 
        /// <summary>
        /// 方形摆放算法
        /// </summary>
        private static void PlaceBlocksSquarePattern(
            Transaction tr,
            Polyline pline,
            int blockCount,
            double spacing,
            ObjectId blockId,
            string textLabel)
        {
            // The database and editor come from the active document rather than from the caller,
            // so the passed transaction has to belong to that same database for the inserts to
            // land in it.
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            // 获取多段线的包围盒
            Extents3d extents = pline.GeometricExtents;
 
            // 计算 X 和 Y 方向的放置点数量
            int xCount = (int)((extents.MaxPoint.X - extents.MinPoint.X) / spacing);
            // Each count is the number of whole spacings that fit in the bounding box, and the
            // loops run from 0 to that count inclusive: a 50,000 by 30,000 box at spacing 22,361
            // gives xCount 2 and yCount 1, so there are 3 × 2 = 6 candidate points.
            int yCount = (int)((extents.MaxPoint.Y - extents.MinPoint.Y) / spacing);
 
 
 
            // 方形摆放点
            int wellNumber = 1;
            for (int i = 0; i <= xCount; i++)
            {
                for (int j = 0; j <= yCount; j++)
                {
                    Point3d insertPoint = new Point3d(
                        extents.MinPoint.X + i * spacing,
                        extents.MinPoint.Y + j * spacing,
                        0);
 
                    // Candidates start at the box's lower-left corner, and only points the polygon
                    // test accepts receive a well; wellNumber advances only on insertion, so well
                    // numbers stay consecutive with no gaps.
                    if (pline.IsPointInsidePolygon(insertPoint))
                    {
                        InsertWellBlock(tr, db, blockId, insertPoint, wellNumber++, textLabel);
                    }
                }
            }
 
            // wellNumber starts at 1 and is post-incremented on each insert, so wellNumber - 1 is
            // the number of wells actually placed.
            ed.WriteMessage($"\n总共放置深井: {wellNumber - 1}");
        }
 
        /// <summary>
        /// 梅花状摆放算法
        /// </summary>
        private static void PlaceBlocksMeanderPattern(
            Transaction tr,
            Polyline pline,
            int blockCount,
            double spacing,
            ObjectId blockId,
            string textLabel)
        {
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            // 获取多段线的包围盒
            Extents3d extents = pline.GeometricExtents;
 
            // 计算 X 和 Y 方向的放置点数量
            int xCount = (int)((extents.MaxPoint.X - extents.MinPoint.X) / spacing);
            // The grid bounds are computed exactly as in the square pattern; only the odd-row
            // shift below differs.
            int yCount = (int)((extents.MaxPoint.Y - extents.MinPoint.Y) / spacing);
 
            // 梅花状摆放点
            int wellNumber = 1;
            for (int i = 0; i <= xCount; i++)
            {
                for (int j = 0; j <= yCount; j++)
                {
                    // 每隔一行偏移半个格子
                    double offset = (j % 2 == 0) ? 0 : spacing / 2;
                    // Odd rows shift right by half a spacing, which staggers the layout: at
                    // spacing 22,361, row 1 begins about 11,180 to the right of the box edge. The
                    // last points of shifted rows can fall past the box's right edge, where the
                    // inside test rejects them.
                    Point3d insertPoint = new Point3d(
                        extents.MinPoint.X + i * spacing + offset,
                        extents.MinPoint.Y + j * spacing,
                        0);
 
                    if (pline.IsPointInsidePolygon(insertPoint))
                    {
                        InsertWellBlock(tr, db, blockId, insertPoint, wellNumber++, textLabel);
                    }
                }
            }
 
            ed.WriteMessage($"\n总共放置深井: {wellNumber - 1}");
        }
 
        /// <summary>
        /// 在指定位置插入井位块，并更新井位编号
        /// </summary>
        private static void InsertWellBlock(
            Transaction tr,
            Database db,
            ObjectId blockId,
            Point3d position,
            int wellNumber,
            string textLabel)
        {
            // 打开当前空间以写入
            BlockTableRecord currentSpace = tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
 
            // 创建块参照
            BlockReference blockRef = new BlockReference(position, blockId);
 
            // 将块参照添加到当前空间
            currentSpace.AppendEntity(blockRef);
            // The reference is added to the space and registered with the transaction before its
            // attributes are created, because attribute references can only be appended to a
            // reference that is already in the database.
            tr.AddNewlyCreatedDBObject(blockRef, true);
 
            // 获取块定义
            BlockTableRecord blockDef = tr.GetObject(blockId, OpenMode.ForRead) as BlockTableRecord;
 
            // 获取圆的半径以确定偏移量
            double radius = 0.0;
            foreach (ObjectId entId in blockDef)
            {
                Circle circle = tr.GetObject(entId, OpenMode.ForRead) as Circle;
                // Takes twice the radius of the first circle smaller than 100 as the label offset.
                // For blocks built by AutoPlaceWells the radii are 136.5 and at least about 7,979,
                // so no circle qualifies and radius stays 0.
                if (circle != null && circle.Radius < 100)
                {
                    radius = circle.Radius * 2;
                    break;
                }
            }
 
 
 
            // 处理块中的属性定义
            foreach (ObjectId id in blockDef)
            {
                // A new BlockReference carries no attribute references of its own, so one is
                // created here for each AttributeDefinition in the definition.
                if (tr.GetObject(id, OpenMode.ForRead) is AttributeDefinition attDef)
                {
                    // 创建新的属性引用
                    AttributeReference attRef = new AttributeReference();
 
                    if (attDef.Tag == "WELL_NUMBER")
                    {
                        // 对于井位编号属性，将其位置设为圆的正上方
                        attRef.Position = new Point3d(position.X, position.Y + radius * 3, position.Z);
                        attRef.SetAttributeFromBlock(attDef, blockRef.BlockTransform);
                        // SetAttributeFromBlock places the attribute from the definition
                        // transformed by BlockTransform, which for the definition above means 350
                        // above the insertion point; Position is therefore set again afterwards to
                        // position.Y + radius * 3, so the first assignment has no lasting effect.
                        attRef.Position = new Point3d(position.X, position.Y + radius * 3, position.Z);
                        // The definition's default text is replaced by label and number, so label
                        // XJ with well number 7 gives "XJ 7".
                        attRef.TextString = $"{textLabel} {wellNumber}";
                    }
                    else
                    {
                        // 其他属性保持默认位置
                        attRef.SetAttributeFromBlock(attDef, blockRef.BlockTransform);
                    }
 
                    // 添加属性到块参照
                    blockRef.AttributeCollection.AppendAttribute(attRef);
                    tr.AddNewlyCreatedDBObject(attRef, true);
                }
            }
        }
 
        /// <summary>
        /// 根据颜色名称获取 AutoCAD 颜色索引
        /// </summary>
        /// <param name="colorName">颜色名称</param>
        /// <returns>颜色索引</returns>
        private static int GetColorIndex(string colorName)
        {
            // ToUpper makes the English names and letters case-insensitive and leaves the Chinese
            // names unchanged; a null name throws here, which AutoPlaceWells catches and reports.
            switch (colorName.ToUpper())
            {
                case "RED":
                case "R":
                case "红":
                    return 1;
                case "YELLOW":
                case "Y":
                case "黄":
                    return 2;
                case "GREEN":
                case "G":
                case "绿":
                    return 3;
                case "CYAN":
                case "C":
                case "青":
                    return 4;
                case "BLUE":
                case "B":
                case "蓝":
                    return 5;
                case "洋红":
                case "MAGENTA":
                case "M":
                    return 6;
                case "WHITE":
                case "W":
                case "白":
                    return 7;
                case "BLACK":
                // Black is matched by K because B already stands for blue.
                case "K":
                case "黑":
                    return 0; // Special index for ByBlock
                default:
                    // Any unrecognised name falls back to index 1, so a misspelt colour still
                    // produces red wells instead of an error.
                    return 1; // Default to red
            }
        }
        #endregion

        /// <summary>
        /// 日志文件路径
        /// </summary>
        private static readonly string LogFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RENNETIX_DrawLog.txt");

        /// <summary>
        /// 标高绘制参数
        /// </summary>
        public class ElevationDrawingParams
        {
            /// <summary>
            /// Properties without an initializer start at their type defaults: a null Db, an insert
            /// point at the origin, zero for every elevation, diameter, length and edge, and false
            /// for EnableDebug and DrawJBPileDimension. The properties that do have initializers
            /// default to a 5000-long line on layer 0, every one of their draw flags true, a
            /// short-side offset of 700, text height 350, arrow size 150 and extension 50.
            /// </summary>
            public Database Db { get; set; }
            public Point3d InsertPoint { get; set; }
            public double PileTopElevation { get; set; }
            public double GroundElevation { get; set; }
            public double FoundationDepth { get; set; }
            public double Diameter { get; set; }
            public double PileLength { get; set; }
            public bool EnableDebug { get; set; }
            public double ActualPileDiameter { get; set; }
            public bool DrawJBPileDimension { get; set; }
            public double JBPileDiameter { get; set; }
            public double JBPileLength { get; set; }
            public double JBLeftEdge { get; set; }
            public double JBRightEdge { get; set; }
            public double ActualPileRightEdge { get; set; }
            public double LineLength { get; set; } = 5000;
            public string GroundSymbolBlockName { get; set; } = "GroundSymbol";
            public string PitBottomSymbolBlockName { get; set; } = "PitBottomSymbol";
            public string LayerName { get; set; } = "0";
            public bool DrawGroundLine { get; set; } = true;
            public bool DrawGroundSymbol { get; set; } = true;
            public bool DrawPitBottomLine { get; set; } = true;
            public bool DrawPitBottomSymbol { get; set; } = true;
            public bool DrawGroundElevationText { get; set; } = true;
            public bool DrawPitBottomElevationText { get; set; } = true;
            public bool DrawPileBottomSymbol { get; set; } = true;
            public bool DrawPileBottomElevationText { get; set; } = true;
            public bool DrawDimensions { get; set; } = true;
            public bool DrawShortSideDimension { get; set; } = true;
            public double ShortSideDimensionOffset { get; set; } = 700;
            public double DimensionTextHeight { get; set; } = 350;
            public double DimensionArrowSize { get; set; } = 150;
            public double DimensionExtension { get; set; } = 50;
            public bool DrawJBPileVerticalDimension { get; set; } = true;
        }

        /// <summary>
        /// 标高绘制结果
        /// </summary>
        public class ElevationDrawingResult
        {
            /// <summary>
            /// A new result starts with Success false, every number zero and ErrorMessage null
            /// until it is filled in.
            /// </summary>
            public bool Success { get; set; }
            public double ElevationDifference { get; set; }
            public double ElevationDifferenceMm { get; set; }
            public double GroundLineY { get; set; }
            public double HalfLineLength { get; set; }
            public double PileLeftBoundary { get; set; }
            public double PileRightBoundary { get; set; }
            public double GroundShiftDistance { get; set; }
            public double PitBottomLineY { get; set; }
            public double PitBottomShiftDistance { get; set; }
            public double PileBottomLineY { get; set; }
            public double PileBottomElevation { get; set; }
            public string ErrorMessage { get; set; }
        }

        /// <summary>
        /// 表格数据类
        /// </summary>
        public class Table
        {
            /// <summary>
            /// 列名列表
            /// </summary>
            public List<string> Columns { get; set; }

            /// <summary>
            /// 行数据列表
            /// </summary>
            public List<List<object>> Rows { get; set; }

            /// <summary>
            /// 构造函数
            /// </summary>
            public Table()
            {
                // Both lists start empty, so AddRow rejects any values until Columns is filled,
                // while a call with no arguments matches zero columns and adds an empty row.
                Columns = new List<string>();
                Rows = new List<List<object>>();
            }

            /// <summary>
            /// 添加一行数据
            /// </summary>
            public void AddRow(params object[] values)
            {
                // A row's width has to equal the column count at the moment it is added: with
                // three columns, AddRow("A", 1, 2.5) succeeds and a call with two values throws.
                if (values.Length != Columns.Count)
                    throw new ArgumentException("Number of values is different from the number of columns.");

                // The values are copied into a new list, so later changes to the caller's array do
                // not alter the stored row.
                Rows.Add(new List<object>(values));
            }

            /// <summary>
            /// 设置单元格的值
            /// </summary>
            public void SetValue(int rowIndex, int columnIndex, object value)
            {
                // Both indexes are zero-based and must be below their counts; the column bound is
                // taken from Columns, which matches the width of every row added through AddRow.
                if (rowIndex < 0 || rowIndex >= Rows.Count)
                    throw new ArgumentOutOfRangeException("rowIndex", "Invalid row index.");
                if (columnIndex < 0 || columnIndex >= Columns.Count)
                    throw new ArgumentOutOfRangeException("columnIndex", "Invalid column index.");

                Rows[rowIndex][columnIndex] = value;
            }

            /// <summary>
            /// 获取单元格的值
            /// </summary>
            public object GetValue(int rowIndex, int columnIndex)
            {
                // Applies the same bounds as SetValue, so an out-of-range index throws
                // ArgumentOutOfRangeException naming the parameter instead of returning null.
                if (rowIndex < 0 || rowIndex >= Rows.Count)
                    throw new ArgumentOutOfRangeException("rowIndex", "Invalid row index.");
                if (columnIndex < 0 || columnIndex >= Columns.Count)
                    throw new ArgumentOutOfRangeException("columnIndex", "Invalid column index.");

                return Rows[rowIndex][columnIndex];
            }
        }

        [Serializable]
        public partial class SteelProfileBlockInfo
        {
            /// <summary>
            /// The pile elevations are stored as numbers, while the H-section elevations, the
            /// length and the spacing are kept as text.
            /// </summary>
            public string BlockName { get; set; }
            public string SteelType { get; set; }
            public string HTypeText { get; set; } // 用于分析的H型钢文本
            public double PileTopElevation { get; set; }
            public double PileBottomElevation { get; set; }
            public string HTypeTopElevation { get; set; }
            public string HTypeBottomElevation { get; set; }
            public string HTypeLength { get; set; }
            public string Spacing { get; set; }
            public int Count { get; set; }
        }
    }
}
