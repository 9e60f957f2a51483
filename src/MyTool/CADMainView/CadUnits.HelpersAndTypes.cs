/*
 * Shared drawing helpers and plain record types for the pile drawing code. The helpers are a
 * three-point arc builder, a linetype loader, a point comparer that matches coordinates after
 * rounding, and a ray-casting point-in-polygon test on polylines. The helpers keep no state, and
 * each call stands alone.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace MyTool.CADMainView
{
    internal partial class CadUnits
    {
        /// <summary>
        /// 过三点生成圆弧（起点、终点、弧上一点），用于块定义中的弧线
        /// </summary>
        /// <param name="startPoint">起点</param>
        /// <param name="endPoint">终点</param>
        /// <param name="pointOnArc">弧上第三点，决定圆弧凸向</param>
        /// <param name="layerName">图层名</param>
        public static Entity GetArcFromCircularArc3d(Point3d startPoint, Point3d endPoint, Point3d pointOnArc, string layerName)
        {
            // The arc is fit through start, pointOnArc and end in that order, so the sign of its
            // normal's Z shows which way the three points turn.
            CircularArc3d arc3d = new CircularArc3d(startPoint, pointOnArc, endPoint);
            // Angles are taken from the fitted center with Atan2. For start (1,0), middle (0,1)
            // and end (-1,0), the center is the origin, the start angle is 0 and the end angle is
            // π. The points turn counterclockwise, so the arc runs from 0 to π through (0,1).
            double startAngle = Math.Atan2(startPoint.Y - arc3d.Center.Y, startPoint.X - arc3d.Center.X);
            double endAngle = Math.Atan2(endPoint.Y - arc3d.Center.Y, endPoint.X - arc3d.Center.X);

            // Arc 总是逆时针从起始角到终止角；三点顺时针时交换起止角
            Arc arc = arc3d.Normal.Z > 0
                ? new Arc(arc3d.Center, Vector3d.ZAxis, arc3d.Radius, startAngle, endAngle)
                : new Arc(arc3d.Center, Vector3d.ZAxis, arc3d.Radius, endAngle, startAngle);
            arc.Layer = layerName;
            return arc;
        }

        /// <summary>
        /// 加载线型（已存在则跳过）
        /// </summary>
        public static void LoadLinetype(Database db, Transaction tr, string linetypeName)
        {
            LinetypeTable ltTable = (LinetypeTable)tr.GetObject(db.LinetypeTableId, OpenMode.ForRead);
            // Only the name is checked, so a linetype already in the table is never reloaded from
            // acadiso.lin.
            if (!ltTable.Has(linetypeName))
            {
                db.LoadLineTypeFile(linetypeName, "acadiso.lin");
            }
        }

        /// <summary>
        /// 放坡数据（单位：mm）
        /// </summary>
        public class SlopeData
        {
            public double SlopeHeight { get; set; }
            public double SlopeWidth { get; set; }
            public double PlatformWidth { get; set; }
        }

        /// <summary>
        /// 打印模板（预留）
        /// </summary>
        public class PlotTemplate
        {
        }

        /// <summary>
        /// 按取整后的坐标比较点
        /// </summary>
        public class RoundedPoint3dComparer : IEqualityComparer<Point3d>
        {
            public bool Equals(Point3d a, Point3d b)
            {
                // Math.Round uses banker's rounding by default, so 2.5 becomes 2 and 3.5 becomes
                // 4. (1.4, 2.6, 0) and (0.6, 3.4, 0) both become (1, 3, 0) and are equal, but 1.49
                // and 1.51 round to 1 and 2 and are not.
                return Math.Round(a.X) == Math.Round(b.X) && Math.Round(a.Y) == Math.Round(b.Y) && Math.Round(a.Z) == Math.Round(b.Z);
            }

            public int GetHashCode(Point3d p)
            {
                // The hash is built from the same rounded values as Equals, so points that compare
                // equal always hash equal.
                return Math.Round(p.X).GetHashCode() ^ (Math.Round(p.Y).GetHashCode() * 397) ^ (Math.Round(p.Z).GetHashCode() * 17);
            }
        }

        [Serializable]
        public partial class MixingPileBlockInfo
        {
            public string BlockName { get; set; }
            public string Spacing { get; set; }
            public string TopElevation { get; set; }
            public string BottomElevation { get; set; }
            public string WeakDepth { get; set; }
            public string StrongDepth { get; set; }
            public string PileLength { get; set; }
            public int UniqueCenterCount { get; set; }
            public double Diameter { get; set; }
            public string WeakReinforcementElevation { get; set; }
            public string StrongReinforcementElevation { get; set; }
        }

        [Serializable]
        public partial class PCPileBlockInfo
        {
            public string BlockName { get; set; }
            public string PileType { get; set; }
            public double PileTopElevation { get; set; }
            public double PileBottomElevation { get; set; }
            public string PileLength { get; set; }
            public string Spacing { get; set; }
            public double SteelPileDiameter { get; set; }
            public bool IsSubBlock { get; set; }
            public string MainBlockName { get; set; }
        }

        [Serializable]
        public partial class RENNETIXPileBlockInfo
        {
            public string BlockName { get; set; }
            public double PileTopElevation { get; set; }
            public double PileBottomElevation { get; set; }
            public string PileLength { get; set; }
            public string Spacing { get; set; }
            public string HTypeText { get; set; }
            public string UTypeText { get; set; }
            public bool IsSubBlock { get; set; }
            public string MainBlockName { get; set; }
        }

        [Serializable]
        public partial class LsPileBlockInfo
        {
            public string BlockName { get; set; }
            public string PileType { get; set; }
            public double PileTopElevation { get; set; }
            public double PileBottomElevation { get; set; }
            public string PileLength { get; set; }
            public string Spacing { get; set; }
        }
    }

    internal static class PolylineExtensions
    {
        /// <summary>
        /// 判断点是否在闭合多段线围成的区域内（射线法，按直线段计算）
        /// </summary>
        public static bool IsPointInsidePolygon(this Polyline pline, Point3d point)
        {
            // Each edge crossed by a ray from the point toward +X flips the flag, so an odd count
            // leaves it true. A polyline with no vertices skips the loop and gives false.
            bool inside = false;
            int count = pline.NumberOfVertices;
            // j trails i by one vertex and starts at the last one, so the pairs cover every edge,
            // including the closing edge from the last vertex back to the first.
            for (int i = 0, j = count - 1; i < count; j = i++)
            {
                Point2d a = pline.GetPoint2dAt(i);
                Point2d b = pline.GetPoint2dAt(j);
                // The first test needs the edge ends on opposite sides of the point's Y, which
                // excludes horizontal edges and so any division by zero. For a square from 0 to 10
                // and the point (5,5), only the edges at x=0 and x=10 qualify. Only 5 < 10 holds,
                // so one flip gives inside.
                if ((a.Y > point.Y) != (b.Y > point.Y) &&
                    point.X < (b.X - a.X) * (point.Y - a.Y) / (b.Y - a.Y) + a.X)
                {
                    inside = !inside;
                }
            }
            return inside;
        }
    }
}
