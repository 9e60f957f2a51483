/*
 * Gathers static helpers that AutoCAD command code uses to reach the active document, ask the user
 * for input and build drawing content. CurDB, CurEditor and StartTransaction all chain from
 * CurDoc, so they act on whichever document is active when called. The prompt wrappers turn a
 * non-OK prompt status into a fallback value (empty string, 0.0, origin or null) instead of
 * throwing. Each of the three block builders runs in its own transaction on the given database: it
 * defines the block only when the name is absent, adds a BlockReference to model space, and
 * commits. CreateZKZPileBlock passes its transaction to CreateLayer, so new layers and the pile
 * block are committed together.
 */
using System;
using System.IO;
using System.Text;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Acap = Autodesk.AutoCAD.ApplicationServices.Application;

namespace MyTool.CADMainView
{
    partial class CadUnits
    {
        /// <summary>
        /// 获取当前文档对象（MDI模式）
        /// </summary>
        /// <returns> 返回当前激活的文档对象</returns>
        public static Document CurDoc()
        {
            // The other accessors reach the document through this call, so they follow the
            // document active at the moment of the call rather than one captured earlier.
            return Acap.DocumentManager.MdiActiveDocument;
        }

        /// <summary>
        /// 简易日志写入（静默执行，不阻塞主流程）
        /// </summary>
        public static void WriteLog(string message)
        {
            try
            {
                // Each line starts with a bracketed local timestamp in yyyy-MM-dd HH:mm:ss.fff
                // form (milliseconds included), then a space and the message.
                string logLine = $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}] {message}";
                // AppendAllText creates the file at LogFilePath if needed and appends one UTF-8
                // line per call; any exception, such as an unwritable path, is swallowed by the
                // catch below so logging never interrupts a command.
                File.AppendAllText(LogFilePath, logLine + Environment.NewLine, Encoding.UTF8);
            }
            catch (Exception) { /* 日志写入失败不影响核心逻辑 */ }
        }
        /// <summary>
        /// 获取当前数据库
        /// </summary>
        /// <returns> 返回当前打开的文档所关联的数据库</returns>
        public static Database CurDB()
        {
            // The database belongs to the active document, so objects created through it land in
            // the drawing the user is working in.
            return CurDoc().Database;
        }

        /// <summary>
        /// 获取当前文档的编辑器
        /// </summary>
        /// <returns> 返回当前文档的编辑器实例</returns>
        public static Editor CurEditor()
        {
            return CurDoc().Editor;
        }

        /// <summary>
        /// 开始一个事务
        /// </summary>
        /// <returns> 返回一个新的事务对象</returns>
        public static Transaction StartTransaction()
        {
            // The caller owns the returned transaction and must commit and dispose it; disposing
            // it without Commit discards its changes.
            return CurDB().TransactionManager.StartTransaction();
        }

        /// <summary>
        /// 返回用户输入字符串
        /// </summary>
        /// <param name="ed"> CAD编辑器实例（用于发送命令和交互）</param>
        /// <param name="prompt"> 显示给用户的提示文本</param>
        /// <returns> 返回用户输入的字符串（若输入无效则返回空字符串）</returns>
        public static string GetStringBack(Editor ed,string prompt)
        {
            PromptStringOptions pso=new PromptStringOptions(prompt);
            PromptResult pr=ed.GetString(pso);
            // Any status other than OK, such as a cancel, prints a message and yields
            // string.Empty, so callers that need to detect a cancel must check for an empty
            // result.
            if (pr.Status==PromptStatus.OK)
            {
                return pr.StringResult;
            }
            else
            {
                ed.WriteMessage("无效的输入");
                return string.Empty;
            }
        }

        /// <summary>
        /// 返回用户输入数字字符
        /// </summary>
        /// <param name="ed"> CAD编辑器实例（用于发送命令和交互）</param>
        /// <param name="prompt"> 显示给用户的提示文本</param>
        /// <returns> 返回用户输入的数字（若输入无效则返回0）</returns>
        public static double GetDoubleBack(Editor ed,string prompt)
        {
            PromptDoubleOptions pdo=new PromptDoubleOptions(prompt); 
            PromptDoubleResult pdr=ed.GetDouble(pdo);
            // A non-OK status prints a message and returns 0.0, the same value a typed 0 gives;
            // CreateZKZPileBlock, for one, rejects a diameter or pile length of 0 or less.
            if (pdr.Status!=PromptStatus.OK)
            {
                ed.WriteMessage("无效的输入");
                return 0.0;
            }
            else
            {
                return pdr.Value;
            }
        }
        /// <summary>
        /// 检查是否存在指定名称的块
        /// </summary>
        /// <param name="editor"> CAD编辑器实例（用于发送命令和交互）</param>
        /// <param name="database"> CAD数据库实例（用于图元操作）</param>
        /// <param name="blockName"> 要输入的块定义名称</param>
        /// <returns></returns>        
        public static bool IsBlockNameExists(Editor editor, Database database, string blockName)
        {
            // 开启事务
            using (Transaction trans = database.TransactionManager.StartTransaction())
            {
                // 打开块表
                BlockTable bt = trans.GetObject(database.BlockTableId, OpenMode.ForRead) as BlockTable;
                // Only the name lookup is needed; both branches commit the read-only transaction,
                // which ends it without changing the drawing.
                if (bt.Has(blockName))
                {
                    trans.Commit();
                    return true;
                }
                else
                {
                    trans.Commit();
                    return false;
                }
            }
        }

        /// <summary>
        /// 返回一个CAD坐标系中的坐标
        /// </summary>
        /// <param name="ed"> CAD编辑器实例（用于发送命令和交互）</param>
        /// <param name="prompt"> 显示给用户的提示文本</param>
        /// <returns> 返回用户选择的坐标（若输入无效则返回原点）</returns>
        public static Point3d GetInsertPoint(Editor ed,string prompt)
        {
            PromptPointOptions ppo=new PromptPointOptions(prompt);
            PromptPointResult pdr=ed.GetPoint(ppo);
            // On cancel or any other non-OK status the method returns Point3d.Origin (0,0,0), so a
            // caller that uses the point directly places its content at the origin.
            if (pdr.Status!=PromptStatus.OK)
            {
                ed.WriteMessage("无效的输入");
                return Point3d.Origin;
            }
            else
            {
                return pdr.Value ;
            }
        }

        /// <summary>
        /// 创建图层
        /// </summary>
        /// <param name="ts"> 事务对象（用于添加图元到数据库）</param>
        /// <param name="layName"> 图层的名字</param>
        /// <param name="nColour"> 图层的颜色</param>
        /// <returns></returns>
        public static bool CreateLayer(Transaction ts, string layName, int nColour = 7)
        {
            // A null transaction or null name returns false before the layer table is opened.
            if (ts == null || layName == null) return false;

            //创建图层之前，首先判断是否已经有图层的名称了
            LayerTable lt = ts.GetObject(CurDB().LayerTableId, OpenMode.ForWrite) as LayerTable;
            // An existing layer counts as success and is left unchanged, including its colour, so
            // nColour only applies to newly created layers.
            if (lt.Has(layName)) return true;
            //如果没有该图层，则创建改新的图层
            try
            {
                LayerTableRecord ltr = new LayerTableRecord();
                ltr.Name = layName;//图层的名称
                ltr.Color
                    = Color.FromColorIndex(ColorMethod.ByAci, (short)nColour);//图层的颜色
                //将新的图层生成到数据库中
                lt.Add(ltr);
                // The new record is registered with the caller's transaction after Add, so it is
                // kept or discarded with the caller's other changes when ts is committed or
                // disposed.
                ts.AddNewlyCreatedDBObject(ltr, true);
            }
            catch (Exception e)
            {
                // A failure while creating the layer is reported on the command line with its
                // message and full exception text, and execution still reaches return true.
                CurDoc().Editor.WriteMessage("\n 你好！" + "{0}" + "," + "{1}", e.Message, e.ToString());
            }
            return true;
        }


        /// <summary>
        /// 获取用户选择的选项
        /// </summary>
        /// <param name="editor"> 当前文档的编辑器实例</param>
        /// <param name="message"> 显示给用户的提示信息</param>
        /// <param name="keywords"> 可选关键词列表</param>
        /// <returns></returns>
        public static string GetSelectedOption(
             Editor editor,
             string message,
             string[] keywords)
        {
            // Each keyword string becomes an allowed choice; a null keywords array throws
            // NullReferenceException in the foreach.
            PromptKeywordOptions pko = new PromptKeywordOptions(message);
            foreach (string keyword in keywords)
            {
                pko.Keywords.Add(keyword);
            }
            // With AllowNone false a bare Enter isn't accepted as an answer.
            pko.AllowNone = false;
            PromptResult pr=editor.GetKeywords(pko);
            if (pr.Status!=PromptStatus.OK)
            {
                // Unlike the other prompt helpers here, a non-OK status returns null and prints
                // nothing.
                return null;
            }
            else
            {
                return pr.StringResult;
            }
        }

        /// <summary>
        /// 获取跳列计算的模数（从第一行开始到第(rowCount-1)行循环）
        /// </summary>
        /// <param name="rowCount"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        public static int GetSkipModulus(int rowCount, int row)
        {
            // Entry k of this table holds k + 2 values and is chosen by rowCount - 2, so rowCount
            // must lie between 2 and 10; any other value makes the lookup below throw
            // IndexOutOfRangeException.
            int[][] calculations = new int[][]
            {
                new int[] {1,1},
                new int[] {1,3,1},
                new int[] {1,1,3,1},
                new int[] {1,1,3,3,1},
                new int[] {1,1,3,3,1,1},
                new int[] {1,1,3,3,3,1,1},
                new int[] {1,1,3,3,3,3,1,1},
                new int[] {1,1,3,3,1,3,3,1,1},
                new int[] {1,1,3,3,1,1,3,3,1,1}
            };
            // Example: rowCount 4 selects {1,1,3,1}, so row 2 returns 3 and row 3 returns 1.
            int[] rowModulus = calculations[rowCount - 2];

            // A row outside 0..rowCount-1 returns 0 instead of throwing.
            if (row >= 0 && row < rowModulus.Length)
            {
                return rowModulus[row];
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// 获取X偏移的基础量
        /// </summary>
        /// <param name="row"></param>
        /// <param name="rowCount"></param>
        /// <returns></returns>
        public static double GetXOffsetBase(int row, int rowCount)
        {
            // Parameters come in the opposite order to GetSkipModulus (row first); entry k is an
            // array of length k + 2, so rowCount must be 2 to 10 or the lookup below throws
            // IndexOutOfRangeException.
            int[][] calculations = new int[][]
            {
                new int[2],
                new int[3],
                new int[4],
                new int[5],
                new int[6],
                new int[7],
                new int[8],
                new int[9],
                new int[10],
            };
            int[] result = calculations[rowCount - 2];

            if (row >= 0 && row < result.Length)
            {
                return result[row];
            }
            else
            {
                // The int -1 is converted to the double return type.
                return -1; // 如果 row 超出范围，返回 -1 作为异常指示
            }
        }


        /// <summary>
        /// 创建标高块（特定样式：图形+插入点+属性）
        /// </summary>
        /// <param name="doc">当前CAD文档（用于获取数据库、编辑器）</param>
        /// <param name="db">CAD数据库（存储图元、块定义）</param>
        /// <param name="ed">编辑器（用于命令交互如点选、输入）</param>
        /// <param name="insertpoint">块插入点（用户选取的位置）</param>
        /// <param name="inserttext">属性文本（如接土地面标高）</param>
        public static void CreateElevation(Document doc, Database db, Editor ed, Point3d insertpoint, string inserttext)
        {
            // One transaction covers the whole method; the block named 标高 is defined on the first
            // call per drawing, and later calls reuse the stored definition and only add a new
            // reference carrying inserttext.
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // 1. 获取核心对象
                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                // Model space is opened for write up front because both branches append a
                // reference to it.
                BlockTableRecord modelSpace = tr.GetObject(
                    bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                // 获取Standard文本样式
                TextStyleTable ts = tr.GetObject(db.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;
                // The Standard text style is read so its id can be given to the attribute
                // definition when the definition is constructed.
                TextStyleTableRecord standardStyle = tr.GetObject(
                    ts["Standard"], OpenMode.ForRead) as TextStyleTableRecord; // Standard样式ID

                // 2. 检查块是否存在，不存在则创建
                if (!bt.Has("标高"))
                {
                    // A new definition holds one attribute definition and one polyline, both in
                    // block coordinates with the origin as the insertion base point.
                    BlockTableRecord btr = new BlockTableRecord();
                    btr.Name = "标高";
                    // 用Standard样式ID初始化属性（确保样式从块创建时就正确）
                    AttributeDefinition atdef = new AttributeDefinition(
                        new Point3d(0, 360, 0), "标高", "标高", "", standardStyle.ObjectId);
                    atdef.HorizontalMode = TextHorizontalMode.TextMid; // 属性文本水平居中
                    atdef.VerticalMode = TextVerticalMode.TextVerticalMid;
                    atdef.WidthFactor = 0.75; // 显式设置宽度系数

                    // 调整文本位置到（600,500）
                    atdef.AlignmentPoint = new Point3d(600, 500, 0);

                    // With middle horizontal and vertical modes, the text is placed by
                    // AlignmentPoint (600,500) rather than by the (0,360) position given to the
                    // constructor.
                    btr.AppendEntity(atdef);

                    // 绘制块内图形
                    Point3d pt1 = Point3d.Origin + new Vector3d(300, 300, 0);
                    // Taken in order the points run (300,300) → (0,0) → (-300,300) → (1250,300): a
                    // V with its tip at the insertion point, closed on top by a horizontal line at
                    // y = 300 that runs right to x = 1250.
                    Point3d pt2 = Point3d.Origin;
                    Point3d pt3 = Point3d.Origin + new Vector3d(-300, 300, 0);
                    Point3d pt4 = Point3d.Origin + new Vector3d(1250, 300, 0);

                    // Four vertices are added at indices 0–3 with zero bulge and zero widths, so
                    // every segment is straight.
                    Polyline plVertice = new Polyline(3);
                    plVertice.AddVertexAt(0, new Point2d(pt1.X, pt1.Y), 0, 0, 0);
                    plVertice.AddVertexAt(1, new Point2d(pt2.X, pt2.Y), 0, 0, 0);
                    plVertice.AddVertexAt(2, new Point2d(pt3.X, pt3.Y), 0, 0, 0);
                    plVertice.AddVertexAt(3, new Point2d(pt4.X, pt4.Y), 0, 0, 0);
                    btr.AppendEntity(plVertice);

                    // 添加块定义到数据库
                    bt.UpgradeOpen();
                    // The block table, read-only until now, is upgraded just above because adding
                    // a record needs write access.
                    bt.Add(btr);
                    tr.AddNewlyCreatedDBObject(btr, true);

                    // 插入块引用
                    BlockReference blkRef = new BlockReference(insertpoint, btr.ObjectId);
                    // The reference is appended to model space and registered before attributes
                    // are attached to it.
                    modelSpace.AppendEntity(blkRef);
                    tr.AddNewlyCreatedDBObject(blkRef, true);

                    // 关联属性引用（设置属性文本）
                    using (AttributeReference attRef = new AttributeReference())
                    {
                        // 从属性定义继承位置与文本样式
                        attRef.SetAttributeFromBlock(atdef, blkRef.BlockTransform);
                        // SetAttributeFromBlock places the attribute using the definition
                        // transformed by the reference's BlockTransform; the text is then set to
                        // inserttext.
                        attRef.TextString = inserttext;
                        blkRef.AttributeCollection.AppendAttribute(attRef);
                        tr.AddNewlyCreatedDBObject(attRef, true);
                    }
                }
                else
                {
                    // 块已存在：直接插入引用并关联属性
                    BlockTableRecord btr = tr.GetObject(bt["标高"], OpenMode.ForRead) as BlockTableRecord;
                    ObjectId btrId = btr.ObjectId;
                    // Only the stored definition's id is needed for the reference, so the record
                    // stays open for read.
                    BlockReference blkRef = new BlockReference(insertpoint, btrId);
                    modelSpace.AppendEntity(blkRef);
                    tr.AddNewlyCreatedDBObject(blkRef, true);

                    // 关联属性
                    foreach (ObjectId attId in btr)
                    {
                        // Every entity of the definition is visited; the as-cast gives null for
                        // non-attribute entities such as the polyline, which are skipped along
                        // with constant attributes, so each remaining attribute receives the same
                        // inserttext.
                        AttributeDefinition attDef = tr.GetObject(attId, OpenMode.ForRead) as AttributeDefinition;
                        if (attDef != null && !attDef.Constant)
                        {
                            using (AttributeReference attRef = new AttributeReference())
                            {
                                attRef.SetAttributeFromBlock(attDef, blkRef.BlockTransform);
                                attRef.TextString = inserttext;
                                blkRef.AttributeCollection.AppendAttribute(attRef);
                                tr.AddNewlyCreatedDBObject(attRef, true);
                            }
                        }
                    }
                }

                // This single Commit stores the definition (when new), the reference and its
                // attributes; an exception before it leaves the drawing unchanged once the
                // transaction is disposed.
                tr.Commit();
            }
        }
        /// <summary>
        /// 创建地面符号块（截面标高图）
        /// </summary>
        /// <param name="db">数据库对象（所有图形创建的基础）</param>
        /// <param name="blockName">地面符号块的名称</param>
        /// <param name="insertPoint">插入块参照的基点</param>
        public static void CreateGroundSymbol(Database db, string blockName, Point3d insertPoint)
        {
            // 1. 地面符号核心路径点（左侧原始符号应绘制的顶点）
            Point3d[] leftLineVertices = new Point3d[]
            {
                new Point3d(0, 0, 0),
                new Point3d(-225.5898585, -254.58372014, 0),
                new Point3d(63.25967205, -37.40263125, 0),
                new Point3d(-129.18724122, -254.58372014, 0),
                new Point3d(111.38825212, -91.71692108, 0),
                new Point3d(-32.9300811, -254.58372014, 0),
                new Point3d(30.11672683, 0, 0),
                new Point3d(255.70658533, -254.58372014, 0),
                new Point3d(126.37388695, 0, 0),
                new Point3d(351.96374546, -254.58372014, 0),
                new Point3d(222.77650424, 0, 0),
                new Point3d(448.36636274, -254.58372014, 0)
            };

            // The 12 points are read in pairs (0-1, 2-3, … 10-11), giving 6 segments, and each
            // segment is also copied 750 units along +X, so a new definition holds 12 lines.
            using (Transaction ts = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = ts.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                ObjectId blkId;

                // 2. 判断块是否存在，不存在则创建
                if (bt.Has(blockName))
                {
                    // An existing definition is reused unchanged, whatever it contains, and the
                    // points above are not drawn.
                    blkId = bt[blockName];
                }
                else
                {
                    // Write access is taken for Add and returned by DowngradeOpen once the lines
                    // are drawn; the record is registered before its lines are appended, so each
                    // line can be registered with the transaction as it is created.
                    bt.UpgradeOpen();
                    BlockTableRecord blockRecord = new BlockTableRecord();
                    blockRecord.Name = blockName;
                    blkId = bt.Add(blockRecord);
                    ts.AddNewlyCreatedDBObject(blockRecord, true);

                    // 3. 绘制块内的线（左侧原始符号直线 + 右侧复制直线）
                    for (int i = 0; i < leftLineVertices.Length - 1; i += 2)
                    {
                        // 创建左侧原始直线
                        Line currentLeftLine = new Line(leftLineVertices[i], leftLineVertices[i + 1]);
                        blockRecord.AppendEntity(currentLeftLine);
                        ts.AddNewlyCreatedDBObject(currentLeftLine, true);

                        // 复制并向右偏移750个单位，创建右侧复制直线
                        Line copiedFromLeftLine = currentLeftLine.Clone() as Line;
                        // Clone gives a separate Line that is not yet stored; the displacement
                        // moves both endpoints, e.g. the start point (0,0,0) becomes (750,0,0).
                        copiedFromLeftLine.TransformBy(Matrix3d.Displacement(new Vector3d(750, 0, 0)));
                        blockRecord.AppendEntity(copiedFromLeftLine);
                        ts.AddNewlyCreatedDBObject(copiedFromLeftLine, true);
                    }
                    bt.DowngradeOpen();
                }

                // 4. 将块参照插入到当前图形（模型空间）
                BlockTableRecord ms = ts.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                BlockReference blkRef = new BlockReference(insertPoint, blkId);
                // Scale 1 on every axis and zero rotation show the definition at its drawn size
                // and orientation.
                blkRef.ScaleFactors = new Scale3d(1.0); // 缩放比例（1:1:1，不缩放）
                blkRef.Rotation = 0; // 无旋转
                ms.AppendEntity(blkRef);
                ts.AddNewlyCreatedDBObject(blkRef, true);

                // Commit stores the definition (when new) and the reference together.
                ts.Commit(); // 提交事务，完成块创建和插入
            }
        }

        /// <summary>
        /// Defines and inserts a pile block named name: a circle of the given diameter with centred
        /// text, plus three invisible attributes holding top elevation, bottom elevation and
        /// spacing. Nothing is drawn when diameter or pileLength is 0 or less, or when a block
        /// called name already exists.
        /// </summary>
        public static void CreateZKZPileBlock(Document doc,
                                                Database db,
                                                Editor ed,
                                                Point3d insertPoint,
                                                string name,
                                                double diameter,
                                                string centerText,
                                                double pileTopElevation,
                                                double pileLength,
                                                double pileSpacing)
        {
            // 验证桩径值是否有效
            if (diameter <= 0)
            {
                // Both checks run before any transaction starts, so rejected input leaves the
                // drawing untouched.
                ed.WriteMessage("桩径值无效，请检查输入！ ");
                return;
            }

            // 验证桩长值是否有效
            if (pileLength <= 0)
            {
                ed.WriteMessage("桩长值无效，请检查输入！ ");
                return;
            }

            using (Transaction ts = db.TransactionManager.StartTransaction())
            {
                // 获取块表
                BlockTable bt = ts.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                if (bt.Has(name))
                {
                    // Returning here leaves the using block, which disposes the transaction
                    // without Commit; no layer or block is added and no reference is inserted for
                    // this insertPoint.
                    return;
                }

                // 计算桩底标高
                double pileBottomElevation = pileTopElevation - pileLength;

                // 创建块定义
                BlockTableRecord btr = new BlockTableRecord();
                btr.Name = name;

                // 创建圆对象，并设置桩图层
                Circle circle = new Circle(Point3d.Origin, Vector3d.ZAxis, diameter / 2);
                // The radius is half the diameter (800 gives 400), centred on the block origin.
                string pileLayerName = "C-Zhuang-2-ZhongCu";   // 目标图层名称
                // CreateLayer shares this transaction, so the layer persists only when this block
                // is committed; a layer that already exists keeps its current colour.
                CreateLayer(ts, pileLayerName, 2);             // 自动创建图层若不存在
                circle.Layer = pileLayerName;                  // 分配到指定图层

                // 创建中心文字，并设置文字图层
                DBText centerTextEntity = new DBText();
                // The text sits at the block origin, which is also the circle's centre.
                centerTextEntity.Position = Point3d.Origin;
                centerTextEntity.TextString = centerText;
                centerTextEntity.HorizontalMode = TextHorizontalMode.TextCenter;
                centerTextEntity.VerticalMode = TextVerticalMode.TextVerticalMid;
                // 设置文字图层
                string textLayerName = "C-W-TEXT";
                CreateLayer(ts, textLayerName, 7);
                centerTextEntity.Layer = textLayerName;

                // 添加图形实体到块中
                btr.AppendEntity(circle);
                // The circle and text are appended to the definition before the definition is
                // added to the block table below, so they enter the database with it.
                btr.AppendEntity(centerTextEntity);

                // 添加属性定义：桩顶标高
                AttributeDefinition pileTopAttDef = new AttributeDefinition(
                    Point3d.Origin,
                    pileTopElevation.ToString("F2"), // 用桩顶标高初始化默认值
                    "桩顶标高",
                    "请输入标高",
                    ObjectId.Null);
                // All three attribute definitions sit at the block origin with height 350 and are
                // invisible, so they hold values without being displayed.
                pileTopAttDef.Invisible = true;

                pileTopAttDef.Height = 350;
                btr.AppendEntity(pileTopAttDef);

                // 添加属性定义：桩底标高
                AttributeDefinition pileBottomAttDef = new AttributeDefinition(
                    Point3d.Origin,
                    pileBottomElevation.ToString("F2"), // 用桩底标高初始化默认值
                    "桩底标高",
                    "请输入标高",
                    ObjectId.Null);
                // Its default text is pileBottomElevation in F2 format; e.g. top 3.5 and length 20
                // give -16.5, stored as "-16.50".
                pileBottomAttDef.Invisible = true;

                pileBottomAttDef.Height = 350;
                btr.AppendEntity(pileBottomAttDef);

                // 添加属性定义：桩间距
                AttributeDefinition pileSpacingAttDef = new AttributeDefinition(
                    Point3d.Origin,
                    pileSpacing.ToString("F0"), // 用桩间距初始化默认值
                    "桩间距(mm)",
                    "请输入间距",
                    ObjectId.Null);
                // Spacing is formatted with F0, which rounds to a whole number, e.g. 1499.6
                // becomes "1500".
                pileSpacingAttDef.Invisible = true; ;

                pileSpacingAttDef.Height = 350;
                btr.AppendEntity(pileSpacingAttDef);



                bt.UpgradeOpen();
                // Add returns the new definition's id, which the reference below uses.
                ObjectId btrId = bt.Add(btr);
                ts.AddNewlyCreatedDBObject(btr, true);

                // 创建块引用并插入到当前图形
                BlockReference blkRef = new BlockReference(insertPoint, btrId);
                BlockTableRecord ms = ts.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                ms.AppendEntity(blkRef);
                ts.AddNewlyCreatedDBObject(blkRef, true);



                // 关联属性到块引用
                // 关联桩顶标高属性
                using (AttributeReference attRef1 = new AttributeReference())
                {
                    // No TextString is set on these references, so each keeps the text
                    // SetAttributeFromBlock takes from its definition: the formatted top, bottom
                    // and spacing values.
                    attRef1.SetAttributeFromBlock(pileTopAttDef, blkRef.BlockTransform);
                    blkRef.AttributeCollection.AppendAttribute(attRef1);
                    ts.AddNewlyCreatedDBObject(attRef1, true);
                }

                // 关联桩底标高属性
                using (AttributeReference attRef2 = new AttributeReference())
                {
                    attRef2.SetAttributeFromBlock(pileBottomAttDef, blkRef.BlockTransform);
                    blkRef.AttributeCollection.AppendAttribute(attRef2);
                    ts.AddNewlyCreatedDBObject(attRef2, true);
                }

                // 关联桩间距属性
                using (AttributeReference attRef3 = new AttributeReference())
                {
                    // The three references are appended in the same order as their definitions:
                    // top, bottom, spacing.
                    attRef3.SetAttributeFromBlock(pileSpacingAttDef, blkRef.BlockTransform);
                    blkRef.AttributeCollection.AppendAttribute(attRef3);
                    ts.AddNewlyCreatedDBObject(attRef3, true);
                }

                // Commit makes the layers, definition, reference and attributes permanent
                // together.
                ts.Commit();
            }
        }
    }
}
