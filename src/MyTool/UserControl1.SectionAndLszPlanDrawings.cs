/*
 * Draws retaining-wall drawings in the active AutoCAD document. There are three section drawings
 * (mixing-pile wall with H-steel, HUW, PLC/P-C) and one steel sheet pile plan detail. Each Perform
 * method locks the document and rejects duplicate block names and bad sizes before anything is
 * drawn. It then asks the user for an insert point and builds the pile block through CadUnits. The
 * three section methods share ReadSectionLevels for the level inputs and DrawSectionSurroundings
 * for what goes around the pile. Elevations are entered in metres and drawn in millimetres, so
 * level differences are multiplied by 1000 before they become Y offsets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using MyTool.CADMainView;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace MyTool
{
    public partial class UserControl1
    {
        /// <summary>
        /// H型钢宽度（mm）：按 CadUnits.ParseHSteelModel 读型号"高*宽*腹板厚*翼缘厚"（可带 H/HW 前缀，分隔符 * 或 ×）的第一项，
        /// 如 "H500×300×11×18" 为 500；无法识别时按 CreateRENNETIXPileBlock 绘制的 700 型截面取 700
        /// </summary>
        private static double ParseHSteelWidth(string hType)
        {
            // A null result means the model text was not recognised; otherwise only index 0, the
            // first dimension, is used and the other parsed values are ignored.
            double[] size = CadUnits.ParseHSteelModel(hType);
            return size != null ? size[0] : 700;
        }

        /// <summary>
        /// U型板桩截面高度（mm），与 CreateRENNETIXPileBlock 中的截面轮廓一致：1268 型 369，865 型 219；其他类型为 0
        /// </summary>
        private static double ParseUPileHeight(string uType)
        {
            // The null check comes first so Contains is never called on null.
            if (uType == null) return 0;
            // These are substring tests in this order, so a type text containing both "1268" and
            // "865" gets 369.
            if (uType.Contains("1268")) return 369;
            if (uType.Contains("865")) return 219;
            return 0;
        }

        /// <summary>
        /// 型钢水泥土搅拌墙剖面：搅拌桩剖面块自地面线向下（同 PerformGzzJbzDrawing），桩底画标高；
        /// 插在其中的H型钢剖面块插在桩顶；再画标高、支撑、放坡和土层
        /// </summary>
        private void PerformJbzHxgDrawing(sub_JbzHxgInfo.JbzHxgInfo window)
        {
            Database db = CadUnits.CurDB();
            Editor ed = CadUnits.CurEditor();
            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            // Focus moves to the drawing window before GetInsertPoint prompts for a point.
            SetFocus(doc.Window.Handle);

            // The lock starts as null so the finally block's null-conditional Dispose still works
            // if LockDocument throws.
            DocumentLock docLock = null;
            try
            {
                docLock = AcadApp.DocumentManager.MdiActiveDocument.LockDocument();

                string jbBlockName = window.JBBlockName;
                // Both block names are checked before anything is created, so a clash on either
                // leaves the drawing untouched; the early returns still pass through finally and
                // release the lock.
                if (CadUnits.IsBlockNameExists(ed, db, jbBlockName))
                {
                    ed.WriteMessage($"搅拌桩块名称重复，请修改块名！ {jbBlockName}");
                    return;
                }
                string hxgBlockName = window.BlockName;
                if (CadUnits.IsBlockNameExists(ed, db, hxgBlockName))
                {
                    ed.WriteMessage($"H型钢块名称重复，请修改块名！ {hxgBlockName}");
                    return;
                }

                // Diameter and lengths are in millimetres, unlike the elevations, which are in
                // metres.
                double jbPileDiameter = window.JBPileDiameter;
                if (jbPileDiameter <= 0) { ed.WriteMessage("搅拌桩径值无效，请检查输入！ "); return; }
                double jbPileLength = window.JBPileLength;
                if (jbPileLength <= 0) { ed.WriteMessage("搅拌桩长值无效，请检查输入！ "); return; }
                double pileLength = window.PileLength;
                if (pileLength <= 0) { ed.WriteMessage("H型钢桩长值无效，请检查输入！ "); return; }

                double pileTopElevation = window.PileTopElevation;
                // On failure ReadSectionLevels has already written the message, so this only
                // returns.
                if (!ReadSectionLevels(ed, window.GroundElevation, window.FoundationDepth, pileTopElevation, out double groundElevation))
                    return;

                // The picked point is the pile top: the H-steel block goes here and the other Y
                // positions are offsets from it.
                Point3d insertPoint = CadUnits.GetInsertPoint(ed, "请点击要插入块的位置");

                // Worked example: ground 5.00 m, pile top 4.50 m, picked Y = 0 gives groundLineY =
                // 500, so the ground line sits 500 mm above the pile top.
                double groundLineY = insertPoint.Y + (groundElevation - pileTopElevation) * 1000.0;
                // The mixing pile block is inserted on the ground line, not at the pile top.
                CadUnits.CreateJBZSecPileBlock(ed, db, jbBlockName, new Point3d(insertPoint.X, groundLineY, insertPoint.Z), window.JBBlockCenterText,
                    pileTopElevation, jbPileLength, jbPileDiameter);

                // 搅拌桩底标高：自搅拌桩左边线向左1500的直线，左端画标高（同 PerformGzzJbzDrawing）
                double jbLeftX = insertPoint.X - jbPileDiameter / 2.0;
                // Worked example: X = 0, diameter 850 gives jbLeftX = -425; the line runs from X =
                // -1925 to -425 at groundLineY minus the pile length.
                Point3d jbBottomStart = new Point3d(jbLeftX - 1500.0, groundLineY - jbPileLength, insertPoint.Z);
                // The line is committed in its own transaction before CreateElevation runs.
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    BlockTable bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord btr = trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                    Line line = new Line(jbBottomStart, new Point3d(jbLeftX, jbBottomStart.Y, insertPoint.Z));
                    line.Layer = "0";
                    btr.AppendEntity(line);
                    trans.AddNewlyCreatedDBObject(line, true);
                    trans.Commit();
                }
                // The length is converted back to metres for the label: ground 5.00 and length
                // 12000 give "-7.00".
                CadUnits.CreateElevation(doc, db, ed, jbBottomStart, (groundElevation - jbPileLength / 1000.0).ToString("F2"));

                // 型号 "700*300*13*24" 的剖面按 "700" 型绘制（与平面大样取法相同）
                double steelWidth = ParseHSteelWidth(window.SteelModel);
                // The width is passed as text, so 700 becomes "700"; the block is inserted at the
                // pile top.
                CadUnits.CreateHxgSecPileBlock(doc, db, ed, hxgBlockName, steelWidth.ToString(), pileLength, pileTopElevation, insertPoint);

                // The wall outline takes the wider member: diameter 850 and steel 700 give 850, so
                // leftX = X - 425 and rightX = X + 425.
                double wallWidth = Math.Max(jbPileDiameter, steelWidth);
                double leftX = insertPoint.X - wallWidth / 2.0;
                double rightX = insertPoint.X + wallWidth / 2.0;
                // Diameter carries the wall width, while ActualPileDiameter and
                // ActualPileRightEdge describe the H-steel alone; the JB fields and
                // DrawJBPileDimension add the mixing pile's own dimensions.
                DrawSectionSurroundings(doc, ed, hxgBlockName,
                    new CadUnits.ElevationDrawingParams
                    {
                        Db = db,
                        InsertPoint = insertPoint,
                        PileTopElevation = pileTopElevation,
                        GroundElevation = groundElevation,
                        FoundationDepth = window.FoundationDepth,
                        Diameter = wallWidth,
                        PileLength = pileLength,
                        ActualPileDiameter = steelWidth,
                        DrawJBPileDimension = true,
                        JBPileDiameter = jbPileDiameter,
                        JBPileLength = jbPileLength,
                        JBLeftEdge = jbLeftX,
                        JBRightEdge = insertPoint.X + jbPileDiameter / 2.0,
                        ActualPileRightEdge = insertPoint.X + steelWidth / 2.0
                    },
                    leftX, rightX, window.SelectedProfileId,
                    window.SlopeInfoList?.Select(s => new CadUnits.SlopeData { SlopeHeight = s.SlopeHeight * 1000.0, SlopeWidth = s.SlopeWidth * 1000.0, PlatformWidth = s.PlatformWidth * 1000.0 }).ToList(),
                    window.SoilLayers?.Select(l => new sub_GzzJbzInfo.SoilLayer(l.LayerId, l.ProfileId, l.LayerNo, l.SoilType, l.SoilThickness, l.SoilDensity, l.Soil_C, l.Soil_fai)).ToList(),
                    window.SoilBlockName);

                // This message is reached even if steps inside DrawSectionSurroundings failed,
                // because that method reports its own errors and does not throw them on.
                ed.WriteMessage("\n型钢水泥土搅拌墙剖面绘制完成");
            }
            catch (Exception ex)
            {
                // Any exception thrown by the steps above ends the method here with a message;
                // lines and blocks already committed stay in the drawing.
                ed.WriteMessage($"绘制过程中发生错误: {ex.Message}");
            }
            finally
            {
                docLock?.Dispose();
            }
        }

        /// <summary>
        /// 钢板桩平面大样：插入钢板桩平面块；勾选组合钢板桩时，向左一个桩宽处再插入同一块的镜像参照
        /// </summary>
        private void PerformLszPlanDrawing(sub_LszInfo.LszInfo window)
        {
            Database db = CadUnits.CurDB();
            Editor ed = CadUnits.CurEditor();
            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            SetFocus(doc.Window.Handle);

            DocumentLock docLock = null;
            try
            {
                docLock = AcadApp.DocumentManager.MdiActiveDocument.LockDocument();

                string blockName = window.BlockName;
                if (CadUnits.IsBlockNameExists(ed, db, blockName))
                {
                    ed.WriteMessage("块名称重复，请修改块名！ " + blockName);
                    return;
                }
                // These checks run before the point prompt, so an invalid input never asks for a
                // location.
                if (window.PileLength <= 0) { ed.WriteMessage("桩长值无效，请检查输入！ "); return; }
                if (window.PileHeight <= 0) { ed.WriteMessage("钢板桩截面高度值无效，请检查输入！ "); return; }
                if (window.PileSpacing <= 0) { ed.WriteMessage("桩间距值无效，请检查输入！ "); return; }

                Point3d insertPoint = CadUnits.GetInsertPoint(ed, "请点击要插入钢板桩平面大样的位置");

                string pileType = window.SelectedPileType;
                // The first call creates the block definition and inserts it at the picked point.
                CadUnits.CreateLsPileBlock(doc, db, ed, insertPoint, blockName, window.BlockCenterText, pileType,
                    window.PileTopElevation, window.PileLength, window.PileSpacing);

                // 只有 400×170、600×210 两种类型给出桩宽，其他类型不画组合桩
                double pileWidth = pileType == "400×170" ? 400.0 : pileType == "600×210" ? 600.0 : 0.0;
                // A group is drawn only when it is ticked and the type has a known width.
                if (window.DrawPileGroup && pileWidth > 0)
                {
                    // 块定义已存在，此次调用只插入一个上下镜像的参照
                    Point3d mirroredPoint = new Point3d(insertPoint.X - pileWidth, insertPoint.Y, insertPoint.Z);
                    // The trailing true selects the mirrored insertion; the name check earlier ran
                    // only once, before the first call.
                    CadUnits.CreateLsPileBlock(doc, db, ed, mirroredPoint, blockName, window.BlockCenterText, pileType,
                        window.PileTopElevation, window.PileLength, window.PileSpacing, true);
                }

                ed.WriteMessage("\n钢板桩平面大样绘制完成。块名: " + blockName);
            }
            catch (Exception ex)
            {
                ed.WriteMessage("绘制过程中发生错误: " + ex.Message);
            }
            finally
            {
                docLock?.Dispose();
            }
        }

        /// <summary>
        /// HUW工法剖面：H型钢剖面块（含U型板桩投影），再画标高、支撑、放坡和土层
        /// </summary>
        private void PerformRennetixDrawing(sub_RennetixInfo.RennetixInfo window)
        {
            Database db = CadUnits.CurDB();
            Editor ed = CadUnits.CurEditor();
            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            SetFocus(doc.Window.Handle);

            DocumentLock docLock = null;
            try
            {
                docLock = AcadApp.DocumentManager.MdiActiveDocument.LockDocument();

                string blockName = window.HBlockName;
                if (CadUnits.IsBlockNameExists(ed, db, blockName))
                {
                    ed.WriteMessage("块名称重复，请修改块名！ " + blockName);
                    return;
                }
                double pileLength = window.PileLength;
                // The U-pile inputs passed to the block are not checked here.
                if (pileLength <= 0) { ed.WriteMessage("桩长值必须大于0，请检查输入！ "); return; }
                string hType = window.HTypeText;
                // An empty or null H-steel type stops the drawing here, before the point prompt.
                if (string.IsNullOrEmpty(hType)) { ed.WriteMessage("未选择H型钢类型！ "); return; }

                double pileTopElevation = window.PileTopElevation;
                if (!ReadSectionLevels(ed, window.GroundElevation, window.FoundationDepth, pileTopElevation, out double groundElevation))
                    return;

                Point3d insertPoint = CadUnits.GetInsertPoint(ed, "请点击要插入块的位置");

                // 块与其周围的线和标注用同一个由 ParseHSteelWidth 读出的截面宽度
                double steelWidth = ParseHSteelWidth(hType);
                CadUnits.CreatRENNETIXSecPileBlock(doc, db, ed, blockName, steelWidth.ToString(), pileLength, pileTopElevation, insertPoint,
                    window.UType1Text, window.UType2Text, window.UTypePileLength);

                // The H-steel is centred on the picked point, so the outline is symmetric about
                // it.
                double leftX = insertPoint.X - steelWidth / 2.0;
                double rightX = insertPoint.X + steelWidth / 2.0;
                DrawSectionSurroundings(doc, ed, blockName,
                    new CadUnits.ElevationDrawingParams
                    {
                        Db = db,
                        InsertPoint = insertPoint,
                        PileTopElevation = pileTopElevation,
                        GroundElevation = groundElevation,
                        FoundationDepth = window.FoundationDepth,
                        Diameter = steelWidth,
                        PileLength = pileLength,
                        ActualPileDiameter = steelWidth,
                        ActualPileRightEdge = rightX
                    },
                    leftX, rightX, window.SelectedProfileId,
                    window.SlopeInfoList?.Select(s => new CadUnits.SlopeData { SlopeHeight = s.SlopeHeight * 1000.0, SlopeWidth = s.SlopeWidth * 1000.0, PlatformWidth = s.PlatformWidth * 1000.0 }).ToList(),
                    window.SoilLayers?.Select(l => new sub_GzzJbzInfo.SoilLayer(l.LayerId, l.ProfileId, l.LayerNo, l.SoilType, l.SoilThickness, l.SoilDensity, l.Soil_C, l.Soil_fai)).ToList(),
                    window.SoilBlockName);

                ed.WriteMessage("\nHUW工法剖面绘制完成");
            }
            catch (Exception ex)
            {
                ed.WriteMessage($"绘制过程中发生错误: {ex.Message}");
            }
            finally
            {
                docLock?.Dispose();
            }
        }

        /// <summary>
        /// PLC/P-C工法剖面：钢管桩与其左侧钢板桩的剖面块，再画标高、支撑、放坡和土层
        /// </summary>
        private void PerformQuabeTixDrawing(sub_QuabeTixInfo.QuabeTixInfo window)
        {
            Database db = CadUnits.CurDB();
            Editor ed = CadUnits.CurEditor();
            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            SetFocus(doc.Window.Handle);

            DocumentLock docLock = null;
            try
            {
                docLock = AcadApp.DocumentManager.MdiActiveDocument.LockDocument();

                string blockName = window.BlockName;
                if (CadUnits.IsBlockNameExists(ed, db, blockName))
                {
                    ed.WriteMessage("块名称重复，请修改块名！ " + blockName);
                    return;
                }
                double pileDiameter = window.SteelPileDiameterValue;
                if (pileDiameter <= 0) { ed.WriteMessage("钢板桩直径值无效，请检查输入！ "); return; }
                double pileLength = window.PileLengthValue;
                if (pileLength <= 0) { ed.WriteMessage("桩长值无效，请检查输入！"); return; }

                double pileTopElevation = window.PileTopElevation;
                if (!ReadSectionLevels(ed, window.GroundElevation, window.FoundationDepth, pileTopElevation, out double groundElevation))
                    return;

                Point3d insertPoint = CadUnits.GetInsertPoint(ed, "请点击要插入块的位置");

                // The sheet pile height, length and type are passed through without checks here.
                CadUnits.CreatePCPSecPileBlock(doc, ed, db, blockName, insertPoint, window.BlockCenterText, pileTopElevation,
                    pileLength, pileDiameter, window.SteelPileHeightValue, window.SteelPileLengthValue, window.SelectedPileType);

                // 钢板桩在桩中心线左侧，宽为钢板桩截面高度；钢管桩右边线为右边界
                double leftX = insertPoint.X - window.SteelPileHeightValue;
                // Worked example: sheet pile height 400, diameter 800, X = 0 give leftX = -400 and
                // rightX = 400, so the outline is not centred on the pile axis.
                double rightX = insertPoint.X + pileDiameter / 2.0;
                DrawSectionSurroundings(doc, ed, blockName,
                    new CadUnits.ElevationDrawingParams
                    {
                        Db = db,
                        InsertPoint = insertPoint,
                        PileTopElevation = pileTopElevation,
                        GroundElevation = groundElevation,
                        FoundationDepth = window.FoundationDepth,
                        Diameter = pileDiameter,
                        PileLength = pileLength,
                        ActualPileDiameter = pileDiameter,
                        ActualPileRightEdge = rightX
                    },
                    leftX, rightX, window.SelectedProfileId,
                    window.SlopeInfoList?.Select(s => new CadUnits.SlopeData { SlopeHeight = s.SlopeHeight * 1000.0, SlopeWidth = s.SlopeWidth * 1000.0, PlatformWidth = s.PlatformWidth * 1000.0 }).ToList(),
                    window.SoilLayers?.Select(l => new sub_GzzJbzInfo.SoilLayer(l.LayerId, l.ProfileId, l.LayerNo, l.SoilType, l.SoilThickness, l.SoilDensity, l.Soil_C, l.Soil_fai)).ToList(),
                    window.SoilBlockName);

                ed.WriteMessage("\nPLC/P-C工法剖面绘制完成");
            }
            catch (Exception ex)
            {
                ed.WriteMessage($"绘制过程中发生错误: {ex.Message}");
            }
            finally
            {
                docLock?.Dispose();
            }
        }

        /// <summary>
        /// 剖面的标高输入：地面标高须为数字，基坑深度不能为负；地面与桩顶同高只提示，照常绘制
        /// </summary>
        private static bool ReadSectionLevels(Editor ed, string groundText, double foundationDepth, double pileTopElevation, out double groundElevation)
        {
            // If parsing fails the out value is 0 and false is returned; parsing follows the
            // current culture's number format.
            if (!double.TryParse(groundText, out groundElevation))
            {
                ed.WriteMessage("地面标高值无效，请检查输入！");
                return false;
            }
            // A depth of 0 is accepted and later turns off the pit-bottom line, symbol and text.
            if (foundationDepth < 0)
            {
                ed.WriteMessage("基坑深度值不能为负数，请检查输入！");
                return false;
            }
            // Levels within 0.0001 m are treated as equal; this only warns and still returns true.
            if (Math.Abs(groundElevation - pileTopElevation) < 0.0001)
            {
                ed.WriteMessage($"警告：地面标高({groundElevation}m)与桩顶标高({pileTopElevation}m)相同，直线将绘制在桩顶标高位置！");
            }
            return true;
        }

        /// <summary>
        /// 剖面桩块之后的共同部分，各步单独报错、互不影响：标高直线与符号，支撑（自桩右边线、桩顶高度起），
        /// 放坡与土层（自桩左边线、地面线起）。elevation 由调用者给出位置、标高和桩的尺寸，这里补上符号块名和开关
        /// </summary>
        private void DrawSectionSurroundings(Document doc, Editor ed, string blockName, CadUnits.ElevationDrawingParams elevation,
            double leftX, double rightX, int profileId, List<CadUnits.SlopeData> slopes,
            List<sub_GzzJbzInfo.SoilLayer> soilLayers, string soilBlockName)
        {
            Database db = elevation.Db;
            Point3d insertPoint = elevation.InsertPoint;
            // This uses the same pile-top-relative conversion as the callers: the level difference
            // in metres times 1000 gives the Y offset in millimetres.
            double groundLineY = insertPoint.Y + (elevation.GroundElevation - elevation.PileTopElevation) * 1000.0;

            // Each of the four steps has its own try, so a failure is reported and the next step
            // still runs.
            try
            {
                // The pit depth alone switches the three pit-bottom items on or off together.
                bool hasPit = elevation.FoundationDepth > 0;
                // The symbol block names are built from the pile block name, so each section gets
                // its own symbol blocks.
                elevation.GroundSymbolBlockName = "GroundSymbol_" + blockName;
                elevation.PitBottomSymbolBlockName = "PitBottomSymbol_" + blockName;
                elevation.DrawPitBottomLine = hasPit;
                elevation.DrawPitBottomSymbol = hasPit;
                elevation.DrawPitBottomElevationText = hasPit;
                // The pile-bottom symbol is always off for these sections; the mixing-pile caller
                // draws its own bottom elevation.
                elevation.DrawPileBottomSymbol = false;
                elevation.EnableDebug = true;
                // A false return is reported as a failure, but the remaining steps still run.
                if (!CadUnits.DrawElevationLinesAndSymbolsModular(elevation))
                {
                    ed.WriteMessage("绘制标高直线和符号失败！");
                }
            }
            catch (Exception ex)
            {
                ed.WriteMessage($"绘制标高系统时发生错误: {ex.Message}");
            }

            try
            {
                // -1 marks that no profile is selected; only the support is skipped, and slopes
                // and soil layers still draw.
                if (profileId == -1)
                {
                    ed.WriteMessage("\n错误: 未选择剖面！");
                }
                else
                {
                    // Supports start at the right edge of the outline at pile-top height, and the
                    // databaseManager field is passed through for the profile lookup.
                    CadUnits.CreateSupportBeam(doc, db, ed, new Point3d(rightX, insertPoint.Y, insertPoint.Z), profileId,
                        elevation.GroundElevation, elevation.PileTopElevation, databaseManager);
                }
            }
            catch (Exception ex)
            {
                ed.WriteMessage($"绘制支撑时发生错误: {ex.Message}");
            }

            try
            {
                // A null or empty list, including one from a missing slope list in the caller,
                // draws no slope.
                if (slopes != null && slopes.Count > 0)
                {
                    // Slopes start at the left edge on the ground line, in millimetres, because
                    // the callers scaled the heights and widths by 1000.
                    CadUnits.DrawSlope(db, slopes, new Point3d(leftX, groundLineY, 0), true, 800.0, 3, rightX);
                    ed.WriteMessage($"\n放坡绘制完成，共{slopes.Count}级放坡");
                }
            }
            catch (Exception ex)
            {
                ed.WriteMessage($"绘制放坡时发生错误: {ex.Message}");
            }

            try
            {
                // Soil layers need both a non-empty list and a soil block name; if either is
                // missing, the step is skipped silently.
                if (soilLayers != null && soilLayers.Count > 0 && !string.IsNullOrEmpty(soilBlockName))
                {
                    // Layers are drawn from the left edge on the ground line, and the ground
                    // elevation in metres is passed for the layer levels.
                    CadUnits.DrawSoilLayersForGzzJbz(db, ed, soilBlockName, new Point3d(leftX, groundLineY, 0), elevation.GroundElevation, soilLayers);
                }
            }
            catch (Exception ex)
            {
                ed.WriteMessage($"绘制土层时发生错误: {ex.Message}");
            }
        }
    }
}
