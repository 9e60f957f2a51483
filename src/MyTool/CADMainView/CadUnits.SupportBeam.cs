using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.ApplicationServices;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using Autodesk.AutoCAD.Windows;

namespace MyTool.CADMainView
{
    partial class CadUnits
    {

        /// <summary>
        /// 绘制支撑示意图
        /// </summary>
        /// <param name="doc">文档对象</param>
        /// <param name="db">数据库对象</param>
        /// <param name="ed">编辑器对象</param>
        /// <param name="insertPoint">插入点（桩顶基坑开挖面中心点）</param>
        /// <param name="profileId">剖面ID</param>
        /// <param name="groundElevation">地面标高</param>
        /// <param name="pileTopElevation">桩顶标高</param>
        public static void CreateSupportBeam(Document doc, Database db, Editor ed, Point3d insertPoint, 
            int profileId, double groundElevation, double pileTopElevation, SQLiteDatabaseManager databaseManager)
        {
            // Errors from the query or from the transaction land in the outer catch; if one is
            // thrown inside the using block before Commit, disposing the transaction discards
            // everything drawn so far.
            try
            {
                ed.WriteMessage("\n开始绘制支撑...");

                // 获取该剖面的支撑信息
                DataTable supportingInfo = databaseManager.GetSupportingInfoByProfileId(profileId);
                // Returns before any transaction is opened, so an empty or null result leaves the
                // drawing untouched.
                if (supportingInfo == null || supportingInfo.Rows.Count == 0)
                {
                    ed.WriteMessage("\n错误: 未找到该剖面的支撑信息！");
                    return;
                }
                
                // 创建包含支撑顺序的列表
                var sortedSupports = new List<Dictionary<string, object>>();
                // Each row must expose SupportingId, SupportingElevation and SupportType columns;
                // a missing column throws and aborts the whole method through the outer catch.
                foreach (DataRow row in supportingInfo.Rows)
                {
                    var supportData = new Dictionary<string, object>();
                    supportData["SupportingId"] = row["SupportingId"];
                    supportData["SupportingElevation"] = row["SupportingElevation"];
                    supportData["SupportType"] = row["SupportType"];
                    sortedSupports.Add(supportData);
                }
                
                // 按支撑标高排序（从大到小）
                sortedSupports.Sort((a, b) => 
                {
                    // A null elevation is treated as 0 for ordering, matching the default used
                    // later in the loop; List.Sort is unstable, so supports with equal elevations
                    // have no guaranteed order.
                    double elevationA = a["SupportingElevation"] != DBNull.Value ? Convert.ToDouble(a["SupportingElevation"]) : 0;
                    double elevationB = b["SupportingElevation"] != DBNull.Value ? Convert.ToDouble(b["SupportingElevation"]) : 0;
                    return elevationB.CompareTo(elevationA);
                });
                
                // 开始事务
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // 加载虚线线型
                    LoadLinetype(db, tr, "DASHED");
                    
                    // 创建或获取支撑图层
                    string supportLayerName = "C-W-Support";
                    // The layer gets the same colour index 6 that is also set explicitly on each
                    // line below.
                    CreateLayer(tr, supportLayerName, 6); // 颜色6为洋红色
                    
                    // 遍历每个支撑，绘制相应的形状
                    int supportNumber = 1;
                    // supportNumber is only advanced after a support is fully drawn, so labels
                    // stay consecutive even when a support is skipped.
                    foreach (var supportData in sortedSupports)
                    {
                        try
                        {
                            // A null SupportingId throws here, and the catch below skips only this
                            // support.
                            int supportingId = Convert.ToInt32(supportData["SupportingId"]);
                            double supportingElevation = 0;
                            if (supportData["SupportingElevation"] != DBNull.Value)
                            {
                                supportingElevation = Convert.ToDouble(supportData["SupportingElevation"]);
                            }
                            // Types other than the two matched below, including this fallback, get
                            // only the centre line, elevation mark and label.
                            string supportType = supportData["SupportType"] != DBNull.Value ? supportData["SupportType"].ToString() : "未知";
                            
                            // 计算支撑位置
                            // Y坐标 = 插入点Y + 底层坑深(地面标高-桩顶标高) + (支撑标高 - 地面标高)

                            double excavationDepth = (groundElevation - pileTopElevation) * 1000; // 转换为毫米
                            // This reduces to insertPoint.Y + (supportingElevation -
                            // pileTopElevation) * 1000, so a support at pile-top elevation lies on
                            // the insertion point. Example: ground 5.0, pile top 3.0, support 2.0
                            // gives 0 + 2000 + (-3000) = -1000.
                            double supportY = insertPoint.Y + excavationDepth + (supportingElevation - groundElevation) * 1000; // 转换为毫米差值
                            
                            // 中心线两个点
                            Point3d startPoint = new Point3d(insertPoint.X, supportY, insertPoint.Z);
                            // Every support spans the same fixed 3000 units to the right of the
                            // insertion X, whatever its type.
                            Point3d endPoint = new Point3d(insertPoint.X + 3000, supportY, insertPoint.Z);
                            
                            
                            // 绘制支撑中心线（虚线，洋红色）
                            var blockTable = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                            Line centerLine = new Line(startPoint, endPoint);
                            centerLine.Layer = supportLayerName;
                            centerLine.ColorIndex = 6; // 洋红色
                            
                            // 设置虚线样式
                            centerLine.Linetype = "DASHED";
                            // Scales the DASHED pattern, which was loaded into this database
                            // earlier in the transaction.
                            centerLine.LinetypeScale = 0.25; // 线型比例
                            
                            // 绘制支撑轮廓线（实线，细线条）
                            // 根据不同支撑类型添加额外的轮廓线
                            double diameter =0;
                            // Outlines are drawn only when a parameter row was found and gave a
                            // positive size, so a missing or null value falls back to the centre
                            // line alone.
                            bool hasParams = false;
                            
                            // 混凝土支撑
                            if (supportType == "混凝土")
                            {
                                // A failing parameter query is silently ignored; the support is
                                // still drawn, just without outlines.
                                try
                                {
                                    DataTable concreteParams = databaseManager.GetConcreteSupportParams(supportingId);
                                    if (concreteParams != null && concreteParams.Rows.Count > 0)
                                    {
                                        DataRow row = concreteParams.Rows[0];
                                        // For concrete supports the Height column plays the role
                                        // of the diameter.
                                        diameter = row["Height"] != DBNull.Value ? Convert.ToDouble(row["Height"]) : 0;
                                        hasParams = true;
                                    }
                                }
                                catch (Exception) { }
                            }
                            // 钢支撑
                            else if (supportType == "钢支撑")
                            {
                                try
                                {
                                    DataTable steelParams = databaseManager.GetCircularSteelSupportParams(supportingId);
                                    if (steelParams != null && steelParams.Rows.Count > 0)
                                    {
                                        DataRow row = steelParams.Rows[0];
                                        diameter = row["Diameter"] != DBNull.Value ? Convert.ToDouble(row["Diameter"]) : 0;
                                        hasParams = true;
                                    }
                                }
                                catch (Exception) { }
                            }
                            
                            // 根据不同的支撑类型绘制轮廓线
                            if (hasParams && diameter > 0)
                            {
                                // 对于圆形支撑和钢支撑，绘制上下两条轮廓线来表示直径
                                double radius = diameter * 0.5; // 根据直径计算半径
                                Point3d upperStart = new Point3d(insertPoint.X, supportY+ radius*100, insertPoint.Z); // 根据厚度调整
                                Point3d upperEnd = new Point3d(insertPoint.X + 3000, supportY+ radius*100, insertPoint.Z);
                                
                                Line upperOutlineLine = new Line(upperStart, upperEnd);
                                upperOutlineLine.Layer = supportLayerName;
                                upperOutlineLine.ColorIndex = 6;
                                
                                Point3d lowerStart = new Point3d(insertPoint.X, supportY- radius*100, insertPoint.Z); // 根据厚度调整
                                Point3d lowerEnd = new Point3d(insertPoint.X + 3000, supportY- radius*100, insertPoint.Z);
                                
                                Line lowerOutlineLine = new Line(lowerStart, lowerEnd);
                                lowerOutlineLine.Layer = supportLayerName;
                                lowerOutlineLine.ColorIndex = 6;

                                // 添加上下两条轮廓线到数据库
                                blockTable.AppendEntity(upperOutlineLine);
                                // AddNewlyCreatedDBObject must follow AppendEntity so that the
                                // transaction owns the new line and commits or aborts it along
                                // with the rest.
                                tr.AddNewlyCreatedDBObject(upperOutlineLine, true);
                                
                                blockTable.AppendEntity(lowerOutlineLine);
                                tr.AddNewlyCreatedDBObject(lowerOutlineLine, true);
                            }

                            // 添加支撑顶标高
                            try
                            {
                                // 格式化标高值为2位小数
                                string formattedSpan = supportingElevation.ToString("F2");

                                // 添加标高符号
                                Point3d profilePoint = new Autodesk.AutoCAD.Geometry.Point3d((startPoint.X + endPoint.X) / 2 + 1000, supportY, insertPoint.Z);
                                // The mark sits 1000 to the right of the line midpoint (X + 2500)
                                // and shows the elevation with two decimals, for example 2 becomes
                                // "2.00"; any failure is swallowed so the support is still
                                // labelled.
                                CreateElevation(doc, db, ed, profilePoint, formattedSpan);

                            }
                            catch (Exception)
                            {
                                // 标高添加失败不影响主要绘制，跳过
                            }

                            // 添加支撑标注
                            DBText supportText = new DBText();
                            // The label combines the running support number with the type text, so
                            // supports are numbered top-down in sorted elevation order.
                            supportText.TextString = $"支撑 {supportNumber} ({supportType})";
                            supportText.HorizontalMode = TextHorizontalMode.TextCenter;
                            supportText.VerticalMode = TextVerticalMode.TextTop;
                            supportText.Height = 350; // 文字高度350mm
                            supportText.WidthFactor = 0.75;
                            // With TextTop and TextCenter, this point is the top-centre of the
                            // text, placed at the line midpoint (X + 1500) and 175 units (half the
                            // 350 text height) above the centre line Y.
                            supportText.AlignmentPoint = new Point3d((startPoint.X + endPoint.X) / 2, supportY + 175, insertPoint.Z); // 支撑上方
                            supportText.ColorIndex = 2; // 黄色
                            supportText.Layer = supportLayerName;
                            
                            // 添加到数据库
                            blockTable.AppendEntity(centerLine);
                            // The centre line and label reach the database only here; an exception
                            // earlier in this iteration leaves them unadded, while any outlines
                            // appended above stay in the transaction.
                            tr.AddNewlyCreatedDBObject(centerLine, true);
                            
                            blockTable.AppendEntity(supportText);
                            tr.AddNewlyCreatedDBObject(supportText, true);
                            
                            // Reported only when every append for this support succeeded.
                            ed.WriteMessage($"\n绘制支撑 {supportNumber} 成功！");
                            supportNumber++;
                        }
                        catch (Exception ex)
                        {
                            // Reports the failure and continues with the next support without
                            // advancing the number.
                            ed.WriteMessage("\n错误: 处理支撑数据时发生错误 - " + ex.Message);
                        }
                    }
                    
                    // 提交事务
                    tr.Commit();
                    // Commit runs even when some supports were skipped, so the drawing keeps every
                    // support that did succeed.
                    ed.WriteMessage("\n支撑绘制完成！");
                }
            }
            catch (Exception ex)
            {
                // Reached for query failures, missing columns or transaction errors; nothing
                // committed remains in that case.
                ed.WriteMessage("\n错误: 绘制支撑时发生错误 - " + ex.Message);
            }
        }

    }
}
